using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using AlcoholTestUploader.Core.Interfaces;
using AlcoholTestUploader.Core.Models;
using AlcoholTesterUploader.WPF.Annotations;
using Calroren.Common;
using PubSub4;

namespace AlcoholTesterUploader.WPF.ViewModels
{
    /// <summary>
    /// The history screen: the stored records of the chosen device.
    /// </summary>
    public class DataHistoryViewModel : INotifyPropertyChanged, IContext
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly ITestDataManager _testDataManager;
        private string _selectedSerialNumber;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DataHistoryViewModel()
        {
            _testDataManager = SampleInjectorContainerManager.Container.GetInstance<ITestDataManager>();
            RefreshSerialNumbers();
            // A finished upload may bring a new device and new records of the shown one.
            this.Subscribe<UploadedTestDataMessage>(message => RefreshSerialNumbers());
        }

        /// <summary>
        /// The device numbers of the stored records.
        /// </summary>
        public string[] SerialNumbers { get; private set; }

        public string SelectedSerialNumber
        {
            get { return _selectedSerialNumber; }
            set
            {
                _selectedSerialNumber = value;
                TestDatas = _testDataManager.GetDatasByDeviceNumber(value);
                SelectedProtocolType = _testDataManager.GetProtocolTypeBySerialNumber(value) ?? default(ProtocolType);
                OnPropertyChanged(nameof(TestDatas));
                OnPropertyChanged(nameof(SelectedProtocolType));
                OnPropertyChanged();
            }
        }

        public List<TestData> TestDatas { get; private set; } = new List<TestData>();

        /// <summary>
        /// The model of the chosen device's records; the columns and the exports follow it.
        /// </summary>
        public ProtocolType SelectedProtocolType { get; private set; }

        public bool IsSynchronized { get; }

        public void Invoke(Action action)
        {
            _dispatcher.Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Reloads the device list, and the chosen device's records.
        /// </summary>
        public void RefreshSerialNumbers()
        {
            var selectedSerialNumber = SelectedSerialNumber;
            SerialNumbers = _testDataManager.GetAllDeviceNumbers();
            OnPropertyChanged(nameof(SerialNumbers));
            SelectedSerialNumber = selectedSerialNumber;
        }
    }
}
