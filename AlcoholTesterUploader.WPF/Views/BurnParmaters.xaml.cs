/*
 * Code-behind of the tester's parameter screen: it creates its view model with the current
 * dispatcher and the MahApps dialog coordinator, makes it the DataContext, and hands each button
 * click, and each opening of the port list, straight to one view-model method.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using AlcoholTesterUploader.WPF.ViewModels;
using MahApps.Metro.Controls.Dialogs;

namespace AlcoholTesterUploader.WPF.Views
{
    /// <summary>
    /// BurnParmaters.xaml 的交互逻辑: the tester's parameters.
    /// </summary>
    public partial class BurnParmaters
    {
        private readonly BurnParmatersViewModel _vm;

        public BurnParmaters()
        {
            // Created before InitializeComponent; the DataContext is set only once the XAML is
            // loaded.
            _vm = new BurnParmatersViewModel(Dispatcher.CurrentDispatcher, DialogCoordinator.Instance);
            InitializeComponent();
            DataContext = _vm;
        }

        private void AvliableComPortsCombox_OnDropDownOpened(object sender, EventArgs e)
        {
            // Refreshed on each opening of the list, so ports plugged in since the last opening
            // are offered.
            _vm.RefreshAvliableComPorts();
        }

        private void LoadButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.LoadParamters();
        }

        private void SetSerialNumberButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.SetSerialNumber();
        }

        private void SetServerIpButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.SetServerIp();
        }

        private void SetServerPortButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.SetServerPort();
        }

        private void SetDeviceTimeButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.SetDeviceTime();
        }

        private void SetBlueToothMasterModeButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.SetBlueToothMasterMode();
        }
    }
}
