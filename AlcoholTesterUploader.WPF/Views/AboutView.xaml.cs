using System.Windows;

namespace AlcoholTesterUploader.WPF.Views
{
    /// <summary>
    /// The program's name and version, shown over the main window.
    /// </summary>
    public partial class AboutView
    {
        private readonly MainWindow _mainWindow;

        public AboutView(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            InitializeComponent();
            VersionText.Text = typeof(AboutView).Assembly.GetName().Version.ToString();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseAbout(this);
        }
    }
}
