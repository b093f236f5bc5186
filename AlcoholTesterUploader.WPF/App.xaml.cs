/*
 * Starts the WPF application and holds its shared password settings. The constructor makes Entity
 * Framework drop and recreate the database whenever the model changes. Startup loads two XAML
 * resource dictionaries from disk, sets the thread and UI culture from the language dictionary,
 * attaches unhandled-exception handlers that write timestamped log files, and creates a data
 * folder under My Documents. It then registers three manager implementations in a container. The
 * admin password comes from app config and the user password from user settings; the login view
 * model checks entries against both.
 */
using System;
using System.Configuration;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Windows;
using AlcoholTestUploader.Application;
using AlcoholTestUploader.Core;
using Calroren.Common;
using System.Globalization;
using System.Threading;
using System.Windows.Markup;
using System.Windows.Threading;
using AlcoholTestUploader.Core.Interfaces;
using Environment = System.Environment;

namespace AlcoholTesterUploader.WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Read from appSettings on every access; if the key is absent this is null.
        /// </summary>
        public static string AdminPassword => ConfigurationManager.AppSettings["AdminPassword"];

        public const string UserDefaultPasswrod = "888888";

        public static string UserPasswordOnSetting
        {
            get { return AlcoholTesterUploader.WPF.Properties.Settings.Default.Password; }
            // Saving right away makes the new password persist across runs.
            set
            {
                AlcoholTesterUploader.WPF.Properties.Settings.Default.Password = value;
                AlcoholTesterUploader.WPF.Properties.Settings.Default.Save();
            }
        }

        public App()
        {
            // Runs before OnStartup, so the initializer is set before any context touches the
            // database; a model change deletes stored data.
            Database.SetInitializer(new DropCreateDatabaseIfModelChanges<AlcoholTestUploaderContext>());

        }



        public const bool MockAdminLogined = false;

        /// <summary>
        /// An empty or whitespace setting counts as default, just like an explicit match with the
        /// default constant.
        /// </summary>
        public static bool UserPasswordIsDefault => string.IsNullOrWhiteSpace(UserPasswordOnSetting) ||
                                                    UserPasswordOnSetting == UserDefaultPasswrod;

        protected override void OnStartup(StartupEventArgs e)
        {

           

            #region 设置语言包
            var languageFileName = "Resources/Language.xaml";
            var settingFileName = "Resources/Setting.xaml";

            // Both paths are relative to the working directory. A missing file throws here, before
            // the exception handlers below are attached.
            using (var languageStream = File.OpenRead(languageFileName))
            using (var settingStream = File.OpenRead(settingFileName))
            {
                var languageDictionary = (ResourceDictionary)XamlReader.Load(languageStream);
                var settingDictionary = (ResourceDictionary)XamlReader.Load(settingStream);

                Resources.MergedDictionaries.Add(languageDictionary);
                Resources.MergedDictionaries.Add(settingDictionary);
                // Falls back to zh-CN when there is no LanguageName key. The value must be a valid
                // culture name, or the CultureInfo constructor throws.
                this.ChangeCulture(languageDictionary.Contains("LanguageName")
                    ? languageDictionary["LanguageName"].ToString()
                    : "zh-CN");
            }
            #endregion



            AppDomain.CurrentDomain.UnhandledException += AppDomainUnhandledException;
            Current.DispatcherUnhandledException += CurrentOnDispatcherUnhandledException;


            #region 初始化参数文件夹
            var currentUserPath=System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var dataPath = currentUserPath + $"\\{ConstStrings.DataDirectoryFolderName}";
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }
            #endregion

            base.OnStartup(e);

            SampleInjectorContainerManager.Container.Register<IDeviceManager, DeviceManager>();
            SampleInjectorContainerManager.Container.Register<ITestDataManager, TestDataManager>();
            SampleInjectorContainerManager.Container.Register<IUsersManager, UsersManager>();

        }

        private void CurrentOnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs args)
        {
            WriteError(
                                    "未捕获的Dispatcher异常 ExceptionType:" + args.Exception.GetType().Name + Environment.NewLine +
                                    " Message:" + args.Exception.Message + " " + Environment.NewLine + " Trace: " +
                                    args.Exception.StackTrace + " " + Environment.NewLine,
                                    args.Exception);
            
            // Marking the exception handled keeps the application running after the error is
            // logged.
            args.Handled = true;
        }

        public static void WriteError(string message, Exception exception)
        {
            // The name has one-second resolution and WriteAllText replaces an existing file, so of
            // two errors logged in the same second only the later one remains.
            File.WriteAllText($"FatalError {DateTime.Now.ToString("yy-MM-dd HH-mm-ss")}.log", $"{message} {exception}");
        }

        void ChangeCulture(string cultureName)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureName);

            // Without this, WPF bindings format with en-US regardless of thread culture.
            // OverrideMetadata throws if called twice for the same type, so this can run only once
            // per process.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        private void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; then null is passed and only the prefix
            // text ends up in the file.
            WriteError("未捕获的异常：", e.ExceptionObject as Exception);
        }

        private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Unlike the dispatcher handler above, this leaves Handled unchanged.
            WriteError("未捕获的异常：", e.Exception);
        }
    }
}
