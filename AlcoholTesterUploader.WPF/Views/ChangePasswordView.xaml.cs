/*
 * A MahApps dialog shown over the main window: it checks the old password, checks that the new one
 * was typed the same twice, stores it in App.UserPasswordOnSetting, then hides itself and shows a
 * success message. Each failed check shows a message and leaves the dialog open.
 */
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace AlcoholTesterUploader.WPF.Views
{
    /// <summary>
    /// Changes the user password: the old one (the default one while none is stored), the new one
    /// and its confirmation.
    /// </summary>
    public partial class ChangePasswordView
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Application.Current.MainWindow is cast to MetroWindow, so the cast throws if the main
        /// window is not one.
        /// </summary>
        private static MetroWindow MainWindow => (MetroWindow) Application.Current.MainWindow;

        private async void ChangePasswordButton_OnClick(object sender, RoutedEventArgs e)
        {
            var oldPassword = OldPasswordBox.Password;
            // The same rule as the login: the default password counts only while none is stored.
            var oldPasswordIsRight = string.IsNullOrWhiteSpace(App.UserPasswordOnSetting)
                ? oldPassword == App.UserDefaultPasswrod
                : oldPassword == App.UserPasswordOnSetting;
            if (!oldPasswordIsRight)
            {
                await MainWindow.ShowMessageAsync((string) Application.Current.Resources["ChangePasswordFailedTitle"],
                                                  (string) Application.Current.Resources["ChangePasswordFailedOldPasswordError"]);
                return;
            }

            // Compared exactly as typed; a new password that is empty or only whitespace and
            // matches its confirmation is stored, and the old-password check then goes back to the
            // default password.
            if (NewPasswordBox.Password != ConfirmNewPasswordBox.Password)
            {
                await MainWindow.ShowMessageAsync((string) Application.Current.Resources["ChangePasswordFailedTitle"],
                                                  (string) Application.Current.Resources["ConfirmPasswordFailed"]);
                return;
            }

            App.UserPasswordOnSetting = NewPasswordBox.Password;
            // The dialog is hidden before the success message is shown, so the two never overlap.
            await MainWindow.HideMetroDialogAsync(this);
            await MainWindow.ShowMessageAsync((string) Application.Current.Resources["ChangePasswordSuccessTitle"], "");
        }

        private async void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            await MainWindow.HideMetroDialogAsync(this);
        }
    }
}
