/*
 * Drives the upload screen from a worker thread. StartUpload connects through the device manager,
 * pulls records one at a time until the tester ends the list, stores each one and adds it to
 * TestDatas on the dispatcher, and reports progress through properties that raise PropertyChanged.
 * CancelUploading closes the port from another thread, which makes the pending read fail and ends
 * the session. Connection errors are published as messages, and each session end publishes
 * UploadedTestDataMessage so that the stored records are reloaded elsewhere. After a session,
 * AppendentImages fetches the photos of the shown records on a task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using AlcoholTestUploader.Core.Interfaces;
using AlcoholTestUploader.Core.Models;
using AlcoholTesterUploader.WPF.Annotations;
using Calroren.Common;
using MahApps.Metro.Controls.Dialogs;
using PubSub4;

namespace AlcoholTesterUploader.WPF.ViewModels
{
    /// <summary>
    /// The upload screen: reads the records of the tester on the chosen port, stores them, shows
    /// them and downloads their photos.
    /// </summary>
    public class DataUploadViewModel : INotifyPropertyChanged, IContext
    {
        /// <summary>
        /// The UI dispatcher passed in; Invoke runs work on it, which TestDatas needs because
        /// changes to a bound ObservableCollection must happen on the UI thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly IDialogCoordinator _dialogCoordinator;
        private readonly IDeviceManager _deviceManager;
        private readonly ITestDataManager _testDataManager;
        private bool _isUploading;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DataUploadViewModel(Dispatcher dispatcher, IDialogCoordinator dialogCoordinator)
        {
            _dispatcher = dispatcher;
            _dialogCoordinator = dialogCoordinator;
            _deviceManager = SampleInjectorContainerManager.Container.GetInstance<IDeviceManager>();
            _testDataManager = SampleInjectorContainerManager.Container.GetInstance<ITestDataManager>();
            RefreshAvliableComPorts();
            // The device manager reports each photo block it receives.
            this.Subscribe<ImageUploadStateChangedMessage>(message =>
            {
                // Procentage fills the {0} of the resource text.
                ProgressDetailText = string.Format(Text("DownLoadingImagesDetail"), message.Procentage);
                OnPropertyChanged(nameof(ProgressDetailText));
            });
        }

        public ObservableCollection<string> AvliableComPorts { get; } = new ObservableCollection<string>();

        public List<KeyValuePair<string, ProtocolType>> ProtocolTypes { get; } = EnumHelper.GetProtocolTypeNameValues();

        public string SelectedComPort { get; set; }

        public ProtocolType? SelectedProtocol { get; set; }

        /// <summary>
        /// The records of this upload.
        /// </summary>
        public ObservableCollection<TestData> TestDatas { get; } = new ObservableCollection<TestData>();

        /// <summary>
        /// The serial number of the tester the records came from.
        /// </summary>
        public string SerialNumber { get; private set; }

        public bool IsUploading
        {
            get { return _isUploading; }
            private set
            {
                _isUploading = value;
                OnPropertyChanged();
            }
        }

        public bool ProcessActive { get; private set; }

        public string ProgressText { get; private set; }

        public string ProgressDetailText { get; private set; }

        /// <summary>
        /// Never assigned here, so it stays false.
        /// </summary>
        public bool IsSynchronized { get; }

        public void Invoke(Action action)
        {
            _dispatcher.Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        public void RefreshAvliableComPorts()
        {
            ComPortNames.Refresh(AvliableComPorts);
        }

        /// <summary>
        /// Runs the whole upload session; called on a worker thread.
        /// </summary>
        public void StartUpload()
        {
            // Stays true until the finally block, whatever ends the session.
            IsUploading = true;
            // Invoke waits until the clear has run on the UI thread, so no record of the new
            // session is added before the old ones are gone.
            Invoke(() => TestDatas.Clear());
            ShowProcess(Text("ConnectingMessage"));
            try
            {
                // With no model chosen, Value throws InvalidOperationException, which neither
                // catch below handles; the finally block still runs.
                var protocol = SelectedProtocol.Value;
                // Null for models whose connect reply carries no count.
                var totalCount = _deviceManager.Connect(SelectedComPort, protocol);
                var count = 0;
                TestData testData;
                while ((testData = _deviceManager.GeTestData(protocol)) != null)
                {
                    _testDataManager.AddOrUpdate(testData);
                    // testData is declared outside the loop, but Invoke runs the lambda before it
                    // returns, so each lambda adds the record of its own pass.
                    Invoke(() => TestDatas.Add(testData));
                    count++;
                    // For the 5th record of 37 the total text gets 5 and 37; without a total only
                    // 5 is shown.
                    ShowProcess(Text("UploadingText"), totalCount.HasValue
                        ? string.Format(Text("ProgressDetailWithTotalText"), count, totalCount)
                        : string.Format(Text("ProgressDetailText"), count));
                }

                SerialNumber = _deviceManager.GetGetDataSerialNumber();
                OnPropertyChanged(nameof(SerialNumber));
                // Not awaited: the session ends while the dialog is still open; a count of 0 picks
                // the no-data texts.
                _dialogCoordinator.ShowMessageAsync(this,
                    Text(count == 0 ? "NoDataToBeTansferMessageTitle" : "UploadCompleteMessageTitle"),
                    Text(count == 0 ? "NoDataToBeTansferMessageContent" : "UploadCompleteMessageContent"));
            }
            catch (ProtocolErrorMessage)
            {
                _dialogCoordinator.ShowMessageAsync(this, Text("ProtocolErrorTitle"), Text("ProtocolErrorContent"));
            }
            catch (ConnectMessageException exception)
            {
                // Connection errors, including the one caused by CancelUploading, are handed to
                // subscribers rather than shown here.
                this.Publish(exception);
            }
            finally
            {
                // Runs on every exit, so the port is also closed after a session that failed
                // midway.
                _deviceManager.DisConnect();
                // The records read so far are stored, whatever ended the session.
                this.Publish(new UploadedTestDataMessage());
                HideProcess();
                IsUploading = false;
            }
        }

        /// <summary>
        /// Closing the port ends the session's reading.
        /// </summary>
        public void CancelUploading()
        {
            _deviceManager.DisConnect();
        }

        /// <summary>
        /// Downloads the photos of this upload's records, then shows them in the grid.
        /// </summary>
        public void AppendentImages()
        {
            // Read before the task starts, so choosing another port afterwards does not change
            // this download.
            var comPort = SelectedComPort;
            // Only records whose model has photos; ToList copies them so the task does not iterate
            // the bound collection.
            var testDatas = TestDatas.Where(item => item.ProtocolType.HasImages()).ToList();
            ShowProcess(Text("DownLoadingImages"));
            Task.Factory.StartNew(() =>
            {
                try
                {
                    foreach (var testData in testDatas)
                    {
                        foreach (var imageId in testData.Images)
                        {
                            // A photo that fails returns false and the loop goes on with the next
                            // one; only a connection error ends the whole download.
                            _deviceManager.GetImages(comPort, testData.DeviceNumber, testData.DeviceDataId, (byte) imageId);
                        }
                    }
                }
                catch (ConnectMessageException exception)
                {
                    this.Publish(exception);
                }
                finally
                {
                    HideProcess();
                    // New rows are made for the records, and their image cells load the photos.
                    Invoke(() => CollectionViewSource.GetDefaultView(TestDatas).Refresh());
                }
            });
        }

        private static string Text(string key)
        {
            return (string) Application.Current.Resources[key];
        }

        private void ShowProcess(string title, string detail = "")
        {
            ProgressText = title;
            ProgressDetailText = detail;
            // These are plain auto-properties, so each change is announced by its own
            // PropertyChanged call.
            ProcessActive = true;
            OnPropertyChanged(nameof(ProgressText));
            OnPropertyChanged(nameof(ProgressDetailText));
            OnPropertyChanged(nameof(ProcessActive));
        }

        private void HideProcess()
        {
            ProcessActive = false;
            OnPropertyChanged(nameof(ProcessActive));
        }
    }
}
