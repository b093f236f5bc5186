/*
 * Hosts the main window's code-behind: it builds a view model tied to the window's dispatcher and
 * the dialog coordinator, binds the window to it, and turns published connection failures into
 * message dialogs. Login starts from the window's Initialized handler, which runs inside
 * InitializeComponent, so it happens before the connection subscription is registered. The
 * remaining handlers open dialogs for the about box and password changes, and reset the user's
 * password to the default after the user confirms. Dialog titles and texts are read from
 * application resources by key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AlcoholTestUploader.Core.Models;
using AlcoholTesterUploader.WPF.Views;
using Calroren.Common.Extensions;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using PubSub4;

namespace AlcoholTesterUploader.WPF
{
    /// <summary>
    /// Carries a title and a content string as a pair; both properties can only be set through the
    /// constructor, so an instance never changes after it is built.
    /// </summary>
    public class MessageBoxMessage
    {
        /// <summary>
        /// Stores both arguments as they are, so null or empty strings pass through unchanged.
        /// </summary>
        public MessageBoxMessage(string title, string content)
        {
            Title   = title;
            Content = content;
        }

        public string Title { get; private set; }

        public string Content { get; private set; }
    }

    /// <summary>
    ///     MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The field initializer runs while the window is being constructed, so
        /// Dispatcher.CurrentDispatcher is the dispatcher of the thread that creates the window,
        /// normally the UI thread. The view model also receives the shared DialogCoordinator
        /// instance rather than a reference to the window.
        /// </summary>
        private readonly MainWindowViewModel _vm = new MainWindowViewModel(Dispatcher.CurrentDispatcher,
                                                                           DialogCoordinator.Instance);

        /// <summary>
        /// The order of steps matters here. The icon and the DataContext are set first, then the
        /// XAML is loaded, and the connection subscription is registered last.
        /// </summary>
        public MainWindow()
        {
            // Reads the "IconPath" resource through EnumHelper. If that value is empty or
            // whitespace, the packaged icon's pack URI is used instead, so a theme can override
            // the icon without having to.
            string path =
                EnumHelper.GetString(Application.Current.Resources, "IconPath")
                          .DefaultIfEmptyOrWhiteSpace("pack://application:,,,/AlcoholTesterUploader.WPF;component/calroren.ico");
            // The Uri(string) constructor only accepts absolute URIs, so a relative path in the
            // IconPath resource would throw UriFormatException here and the window would not be
            // created.
            Icon = new BitmapImage(new Uri(path));
            // Assigned before InitializeComponent so that bindings created while the XAML loads
            // resolve against the view model from the start, instead of being re-evaluated once a
            // DataContext appears.
            DataContext = _vm;
            // Loading the XAML raises the Initialized event at its end. That event calls
            // MainWindow_OnInitialized, so _vm.Login() has already run by the time this call
            // returns.
            InitializeComponent();
            // Subscribes the window to ConnectMessageException messages. The handler does not show
            // a dialog directly; it queues the work on the window's dispatcher at Background
            // priority, so the dialog is shown through the UI dispatcher after higher-priority
            // work such as rendering and input.
            this.Subscribe<ConnectMessageException>(
                                                    exception => this.BeginInvoke(() =>
                                                                                  {
                                                                                      // Each handled ConnectType picks a title and detail
                                                                                      // resource pair. There is no default branch, so any
                                                                                      // other value shows nothing. ShowMessageAsync is not
                                                                                      // awaited, so the queued callback returns as soon as
                                                                                      // the dialog starts.
                                                                                      switch (exception.ConnectType)
                                                                                      {
                                                                                          // For ConnectType.超时, the "ConnectDeviceFailed"
                                                                                          // title is paired with the
                                                                                          // "ConnectDeviceTiemOutDetail" text. The keys are
                                                                                          // used exactly as they are spelled in the resources.
                                                                                          case ConnectType.超时:
                                                                                              DialogManager.ShowMessageAsync(
                                                                                                                             this,
                                                                                                                             (string)Application
                                                                                                                                 .Current
                                                                                                                                 .Resources
                                                                                                                                     [
                                                                                                                                         "ConnectDeviceFailed"
                                                                                                                                     ]
                                                                                                                           , (string)Application
                                                                                                                                 .Current
                                                                                                                                 .Resources
                                                                                                                                     [
                                                                                                                                         "ConnectDeviceTiemOutDetail"
                                                                                                                                     ]
                                                                                                                           , MessageDialogStyle
                                                                                                                                 .Affirmative);
                                                                                              break;
                                                                                          // For ConnectType.占用, the "ConnectDeviceOccpuy"
                                                                                          // title and detail keys are used. A cast to string
                                                                                          // of a missing resource key would fail here at
                                                                                          // runtime.
                                                                                          case ConnectType.占用:
                                                                                              DialogManager.ShowMessageAsync(
                                                                                                                             this,
                                                                                                                             (string)Application
                                                                                                                                 .Current
                                                                                                                                 .Resources
                                                                                                                                     [
                                                                                                                                         "ConnectDeviceOccpuy"
                                                                                                                                     ]
                                                                                                                           , (string)Application
                                                                                                                                 .Current
                                                                                                                                 .Resources
                                                                                                                                     [
                                                                                                                                         "ConnectDeviceOccpuyDetail"
                                                                                                                                     ]
                                                                                                                           , MessageDialogStyle
                                                                                                                                 .Affirmative);
                                                                                              break;
                                                                                          // For ConnectType.丢失连接, the
                                                                                          // "ConnectDeviceLostConnect" title and detail pair
                                                                                          // is used.
                                                                                          case ConnectType.丢失连接:
                                                                                              DialogManager.ShowMessageAsync(
                                                                                                                             this,
                                                                                                                             (string)Application
                                                                                                                                 .Current
                                                                                                                                 .Resources
                                                                                                                                     [
                                                                                                                                         "ConnectDeviceLostConnect"
                                                                                                                                     ]
                                                                                                                           , (string)Application
                                                                                                                                 .Current
                                                                                                                                 .Resources
                                                                                                                                     [
                                                                                                                                         "ConnectDeviceLostConnectDetail"
                                                                                                                                     ]
                                                                                                                           , MessageDialogStyle
                                                                                                                                 .Affirmative);
                                                                                              break;
                                                                                          // For ConnectType.手动关闭连接, the "ConnectDeviceClosed"
                                                                                          // title and detail pair is used.
                                                                                          case ConnectType.手动关闭连接:
                                                                                              DialogManager.ShowMessageAsync(
                                                                                                                             this,
                                                                                                                             (string)Application
                                                                                                                                 .Current
                                                                                                                                 .Resources
                                                                                                                                     [
                                                                                                                                         "ConnectDeviceClosed"
                                                                                                                                     ]
                                                                                                                           , (string)Application
                                                                                                                                 .Current
                                                                                                                                 .Resources
                                                                                                                                     [
                                                                                                                                         "ConnectDeviceClosedDetail"
                                                                                                                                     ]
                                                                                                                           , MessageDialogStyle
                                                                                                                                 .Affirmative);
                                                                                              break;
                                                                                      }
                                                                                  }, DispatcherPriority.Background));
        }

        /// <summary>
        /// Shows the about dialog as a Metro dialog inside this window; the await completes once
        /// the dialog is shown, not when it closes.
        /// </summary>
        private async void AboutButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The window is passed to the view so that it can call CloseAbout on this window to
            // hide itself again.
            var view = new AboutView(this);
            await DialogManager.ShowMetroDialogAsync(this, view);
        }

        /// <summary>
        /// Public so that a hosted custom dialog, such as the about view, can ask this window to
        /// remove it. The dialog passed in must be one that is currently shown in this window.
        /// </summary>
        public async void CloseAbout(CustomDialog customDialog)
        {
            await DialogManager.HideMetroDialogAsync(this, customDialog);
        }

        /// <summary>
        /// Handles the window's Initialized event, which fires while InitializeComponent runs.
        /// Login therefore runs before the constructor subscribes to connection messages.
        /// </summary>
        private void MainWindow_OnInitialized(object sender, EventArgs e)
        {
            // Login is started on the view model that is already the DataContext, so any state it
            // sets is visible to bindings.
            _vm.Login();
        }

        /// <summary>
        /// Unlike the about view, the password view gets no reference to this window, so closing it
        /// depends on the view itself.
        /// </summary>
        private async void ChangePasswodButton_OnClick(object sender, RoutedEventArgs e)
        {
            var view = new ChangePasswordView();
            await DialogManager.ShowMetroDialogAsync(this, view);
        }

        /// <summary>
        /// Resets the stored user password only after the user confirms. Nothing changes if the
        /// dialog is answered negatively.
        /// </summary>
        private async void ResetUserPasswodButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The question text is a format string whose placeholder is filled with
            // App.UserDefaultPasswrod, so the user sees the exact value that will be stored before
            // confirming.
            MessageDialogResult result =
                await
                DialogManager.ShowMessageAsync(this,
                                               (string)Application.Current.Resources["ResetUserPassword"],
                                               string.Format(
                                                             (string)Application.Current.Resources[
                                                                                 "ResetUserPasswordQuestionContent"],
                                                             App.UserDefaultPasswrod),
                                               MessageDialogStyle.AffirmativeAndNegative);
            // Only the affirmative button leads to the reset. MessageDialogResult.Negative, or any
            // other result, leaves App.UserPasswordOnSetting untouched.
            if (result == MessageDialogResult.Affirmative)
            {
                // The same default password as shown in the confirmation above is stored.
                App.UserPasswordOnSetting = App.UserDefaultPasswrod;
                // The "ResetUserPasswordSuccess" resource is used for both the title and the
                // message, so the same text appears twice. The await keeps the handler running
                // until the confirmation dialog is dismissed.
                await DialogManager.ShowMessageAsync(this,
                                                     (string)Application.Current.Resources["ResetUserPasswordSuccess"],
                                                     (string)Application.Current.Resources["ResetUserPasswordSuccess"],
                                                     MessageDialogStyle.Affirmative);
            }
        }
    }
}
