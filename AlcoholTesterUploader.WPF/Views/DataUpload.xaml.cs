/*
 * Code-behind for the data upload view: it builds the view model with the UI thread's dispatcher
 * and the MahApps dialog coordinator, binds it as DataContext, and orders the grid columns from
 * application resources. The upload button starts an upload on a background task, or cancels it if
 * one is already running. The protocol combo box shows or hides protocol-specific columns. Image
 * cells load their picture from their Tag when initialized and open the file on double-click.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using AlcoholTestUploader.Core.Models;
using AlcoholTesterUploader.WPF.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using PubSub4;

namespace AlcoholTesterUploader.WPF.Views
{
    /// <summary>
    /// DataUpload.xaml 的交互逻辑
    /// </summary>
    public partial class DataUpload
    {
        private readonly DataUploadViewModel _vm;

        public DataUpload()
        {
            // Dispatcher.CurrentDispatcher returns the dispatcher of the constructing thread,
            // which is the UI thread here, so the view model can marshal work back to the UI from
            // the upload task.
            this._vm = new DataUploadViewModel(Dispatcher.CurrentDispatcher, DialogCoordinator.Instance);
            this.InitializeComponent();
            this.DataContext = this._vm;
            // A missing resource casts to a null int? and falls back to -1, while a resource that
            // is not an int makes the cast throw InvalidCastException.
            this.GridDeviceNumberColumn.DisplayIndex = (int?)Application.Current.Resources["GridDeviceNumberOrder"] ?? -1;
            this.GridDataIdColumn.DisplayIndex = (int?) Application.Current.Resources["GridDataIdOrder"] ?? -1;
            this.GridTestTimeColumn.DisplayIndex = (int?) Application.Current.Resources["GridTestTimeOrder"] ?? -1;
            this.GridTemperatureColumn.DisplayIndex = (int?) Application.Current.Resources["GridTemperatureOrder"] ?? -1;
            this.GridAlcoholLevelColumn.DisplayIndex = (int?) Application.Current.Resources["GridAlcoholLevelOrder"] ?? -1;
            this.GridTestResultColumn.DisplayIndex = (int?) Application.Current.Resources["GridTestResultOrder"] ?? -1;
            this.GridCarNumberColumn.DisplayIndex = (int?) Application.Current.Resources["GridCarNumberOrder"] ?? -1;
            this.GridUnitColumn.DisplayIndex = (int?) Application.Current.Resources["GridUnitOrder"] ?? -1;
            this.GridDrivingLicenseNumberColumn.DisplayIndex =
                (int?) Application.Current.Resources["GridDrivingLicenseNumberOrder"] ?? -1;
            this.GridPolicOfDutyColumn.DisplayIndex = (int?) Application.Current.Resources["GridPolicOfDutyOrder"] ?? -1;
            this.LatitudeColumn.DisplayIndex = (int?) Application.Current.Resources["GridLatitudeOrder"] ?? -1;
            this.LongitudeColumn.DisplayIndex = (int?) Application.Current.Resources["GridLongitudeOrder"] ?? -1;
            this.ImageColumn.DisplayIndex = (int?)Application.Current.Resources["GridImageOrder"] ?? -1;
            this.GridTestResultPassiveOrRejectedColumn.DisplayIndex = (int?)Application.Current.Resources["GridTestResult_PassiveOrRejected_Order"] ?? -1;
            // If the resource is missing, GetValueOrDefault yields default(Visibility), which is
            // Visible (enum value 0), so the column shows.
            this.GridTestResultPassiveOrRejectedColumn.Visibility = ((Visibility?)Application.Current.Resources["GridTestResult_InitiativeOrPassiveColumn_Visibility"]).GetValueOrDefault();
        }

        private void UploadButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The same button acts as a toggle: while an upload is in progress, a click cancels it
            // instead of starting a second one.
            if (this._vm.IsUploading)
            {
                this._vm.CancelUploading();
                return;
            }
            // StartUpload runs on a background task, so a long upload does not block the UI
            // thread.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    this._vm.StartUpload();
                }
                catch (Exception)
                {
                    // Any exception from the upload, whatever its type, is reported to subscribers
                    // as a lost connection.
                    this.Publish(ConnectMessageException.LostConnect());
                }
            });
        }

        private void ProtocolTypeCombox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (sender as ComboBox).SelectedItem;
            // Only KeyValuePair<string, ProtocolType> items are handled, so a null or other
            // selection leaves every column's visibility unchanged.
            if (selectedItem is KeyValuePair<string, ProtocolType>)
            {
                var item = (KeyValuePair<string, ProtocolType>) selectedItem;
                var protocol = item.Value;
                // Longitude and latitude are always shown or hidden together, and the next four
                // columns all follow IsIndiaColumn.
                this.LongitudeColumn.Visibility = protocol.HasLongitudeAnLatitudeColumns()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                this.LatitudeColumn.Visibility = protocol.HasLongitudeAnLatitudeColumns()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                this.CrewIdColumn.Visibility = protocol.IsIndiaColumn()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                this.InspectorColumn.Visibility = protocol.IsIndiaColumn()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                this.TestLocationColumn.Visibility = protocol.IsIndiaColumn()
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                this.DepartmentColumn.Visibility = protocol.IsIndiaColumn()
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                this.ImageColumn.Visibility = protocol.HasImages()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        private void AvliableComPortsCombox_OnDropDownOpened(object sender, EventArgs e)
        {
            // The port list is re-queried each time the drop-down opens, so ports that appeared
            // after startup become selectable.
            this._vm.RefreshAvliableComPorts();
        }

        private void UploadImagesButton_OnClick(object sender, RoutedEventArgs e)
        {
           this._vm.AppendentImages();
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The double-clicked element must be a ContentControl wrapping an Image, whose Tag
            // holds the file name relative to the image folder.
            var element = sender as ContentControl;
            if (element != null)
            {
                var image = element.Content as Image;
                if (image != null)
                {
                    try
                    {
                        // For example, base path C:\imgs and Tag a.jpg give C:\imgs\a.jpg.
                        var filepath =
                            $"{StaticHelper.GetImageFolderBasePath()}\\{image.Tag}";
                        var file = new FileInfo(filepath);
                        if (file.Exists)
                        {
                            // The file opens with its shell-associated application; a missing file
                            // is skipped silently, and a failure to start it shows the message
                            // box.
                            Process.Start(new ProcessStartInfo(filepath));
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("找不到图片", "打开失败！");
                    }
                }
            }
        }

        private void FrameworkElement_OnInitialized(object sender, EventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                // Initialized is raised once per Image element, and the helper fills in the
                // picture from the element's Tag.
                StaticHelper.UpdateImageElementByTag(image);
            }
        }
    }
}
