/*
 * Holds login state for the main window and runs the login loop. Login shows a MahApps password
 * dialog and checks the entry against the admin password or the user password exposed by App. It
 * then sets IsLogined and AdminLogined, so bound views update through PropertyChanged. Cancelling
 * the dialog shuts the application down.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using AlcoholTesterUploader.WPF.Annotations;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace AlcoholTesterUploader.WPF
{
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        private bool _isLogined;
        private readonly Dispatcher _dispatcher;
        private IDialogCoordinator _dialogCoordinator;

        public bool IsLogined
        {
            get { return _isLogined; }
            set
            {
                _isLogined = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Derived from AdminLogined, which is why that setter also raises a notification for this
        /// name.
        /// </summary>
        public bool ShowLoginButton => !AdminLogined;

        private bool _adminLogined;

        public bool AdminLogined
        {
            get { return _adminLogined; }
            set
            {
                _adminLogined = value;
                OnPropertyChanged("ShowLoginButton");
                OnPropertyChanged();
            }
        }

        public MainWindowViewModel(Dispatcher dispatcher, IDialogCoordinator dialogCoordinator)
        {
            _dispatcher = dispatcher;          
            _dialogCoordinator = dialogCoordinator;
        }

        /// <summary>
        /// As async void it cannot be awaited, and exceptions after the first await surface through
        /// the dispatcher's unhandled-exception path.
        /// </summary>
        public async void Login()
        {
            do
            {
                var result = await _dialogCoordinator.ShowLoginAsync(this,
                    Application.Current.Resources["ApplicationTitle"] + "-" + Application.Current.Resources["LoginTitle"],
                    (string)Application.Current.Resources["PasswordTitle"],
                    new LoginDialogSettings
                    {
                        AffirmativeButtonText = (string)Application.Current.Resources["LoginTitle"],                      
                        NegativeButtonText = (string)Application.Current.Resources["CancelButton"],
                        ShouldHideUsername = true,
                        NegativeButtonVisibility = Visibility.Visible,
                        DefaultButtonFocus = MessageDialogResult.Affirmative,
                        EnablePasswordPreview = true,
                    });
                // A null result means the dialog was dismissed with the negative button, so
                // cancelling exits the whole app.
                if (result == null)
                {
                    Application.Current.Shutdown();
                    break;
                }

                // An entry is accepted if it matches a non-blank admin password, or the default
                // constant while no user password is stored, or the stored user password. For
                // example, with an empty setting 888888 passes; once a password is saved, 888888
                // works only if it is that password.
                if ((!string.IsNullOrWhiteSpace(result.Password) && result.Password == App.AdminPassword) ||
                    (string.IsNullOrWhiteSpace(App.UserPasswordOnSetting) && result.Password == App.UserDefaultPasswrod) ||
                    (!string.IsNullOrWhiteSpace(App.UserPasswordOnSetting) &&
                     result.Password == App.UserPasswordOnSetting))
                {
                    if (result.Password == App.AdminPassword)
                    {
                        // The setter already raises AdminLogined, so the next call sends the same
                        // notification a second time.
                        AdminLogined = true;
                        OnPropertyChanged("AdminLogined");
                    }
                    IsLogined = true;

                    break;
                }
                // After a wrong password, a failure message is shown and the loop reopens the
                // dialog.
                await
                _dialogCoordinator.ShowMessageAsync(this,
                    (string)Application.Current.Resources["LoginFailed"], "", MessageDialogStyle.Affirmative);

            } while (!IsLogined);


        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so derived names such as
        /// ShowLoginButton must be passed explicitly.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
