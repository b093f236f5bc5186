/*
 * Drives a WPF screen that reads and writes settings of a device on a serial port: its serial
 * number, server IP and port, clock and calibration date. The user picks a COM port and a
 * ProtocolType. CanOperate and the Support/Can flags are computed from that choice and decide
 * which actions are enabled, and UpdateCan re-raises all of them whenever the port, the protocol
 * or IsLoading changes. Each action runs its IDeviceManager calls on a worker task between
 * ShowProcess and HideProcess, so IsLoading disables other actions meanwhile, and it reports
 * failures in MahApps dialogs. LoadParamters reads the values in a fixed order with one-second
 * pauses, and the Set methods check and reformat the bound text before writing it.
 */
using System.Windows;
using AlcoholTestUploader.Core.Interfaces;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using AlcoholTestUploader.Core;
using AlcoholTestUploader.Core.Models;
using AlcoholTesterUploader.WPF.Annotations;
using Calroren.Common;
using Calroren.Common.Extensions;
using PubSub4;
using StringExtensions = Calroren.Common.Extensions.StringExtensions;

namespace AlcoholTesterUploader.WPF.ViewModels
{
    public partial class BurnParmatersViewModel : INotifyPropertyChanged, IContext
    {
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Used for every progress and error dialog, always with this view model as the dialog
        /// context.
        /// </summary>
        private IDialogCoordinator _dialogCoordinator;
        /// <summary>
        /// Stays null if resolving it in the constructor throws, because that exception is
        /// swallowed there.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        private string _selectedComPort;
        private bool _isLoading;
        /// <summary>
        /// Null means no model is chosen. That makes CanOperate false and every protocol-based
        /// Support flag false.
        /// </summary>
        private ProtocolType? _selectedProtocol;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raised for calculated properties as well, by UpdateCan, ShowProcess and HideProcess,
            // since those properties have no setters that could raise it themselves.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Bound list of port names. The constructor fills it through RefreshAvliableComPorts
        /// before anything else runs.
        /// </summary>
        public ObservableCollection<string> AvliableComPorts { get; set; }= new ObservableCollection<string>();

        public BurnParmatersViewModel(Dispatcher dispatcher, IDialogCoordinator dialogCoordinator)
        {
            _dispatcher = dispatcher;
            _dialogCoordinator = dialogCoordinator;
            // The port list is filled before the device manager is resolved, so it does not depend
            // on that lookup succeeding.
            RefreshAvliableComPorts();
            try
            {
                this._deviceManager =
                    SampleInjectorContainerManager.Container.GetInstance<IDeviceManager>();
            }
            catch (Exception)
            {
                
            }
            // Registers Handler for SetResultMessage objects published through PubSub, so results
            // that other code sends about set operations appear as dialogs on this screen.
            this.Subscribe<SetResultMessage>(Handler);
        }

        private void Handler(SetResultMessage  setResultMessage)
        {
            // The dialog title is the SetOperationSuccessed or SetOperationFailed resource, chosen
            // by Result, and the message text is empty. The returned task is not awaited, so
            // Handler returns as soon as the dialog is requested.
            _dialogCoordinator.ShowMessageAsync(this,setResultMessage.Result? (string)Application.Current.Resources["SetOperationSuccessed"]:(string) Application.Current.Resources["SetOperationFailed"],"");
        }

        #region 功能支持属性

        /// <summary>
        /// 支持获取和设置设备服务器IP地址
        /// </summary>
        public bool SupportSetServerIp
        {
            get
            {
                // Comparing a null SelectedProtocol with any enum value gives false, so this is
                // true only when one of Model1, Model3, Model4 or Model6 is selected.
                return SelectedProtocol == ProtocolType.Model4 ||
               SelectedProtocol == ProtocolType.Model3 || SelectedProtocol == ProtocolType.Model1 || SelectedProtocol == ProtocolType.Model6;
            }
        }
        /// <summary>
        /// 可设置服务器IP
        /// </summary>
        public bool CanSetServerIp
        {
            // Both parts must hold: the model supports it, and a port is set, a model is selected
            // and nothing is loading.
            get { return CanOperate&& SupportSetServerIp; }          
        }
        /// <summary>
        /// 支持获取和设置设备服务器端口
        /// </summary>
        public bool SupportSetServerPort
        {
            get
            {
                // Uses the same four models as SupportSetServerIp. LoadParamters reads the port
                // only for them.
                return SelectedProtocol == ProtocolType.Model4 ||
                       SelectedProtocol == ProtocolType.Model3 || SelectedProtocol == ProtocolType.Model1 || SelectedProtocol == ProtocolType.Model6;
            }
        }
        /// <summary>
        /// 可设置服务器端口
        /// </summary>
        public bool CanSetServerPort
        {
            get { return CanOperate && SupportSetServerPort; }
        }
        /// <summary>
        /// 支持修改设备时间
        /// </summary>
        public bool SupportSetDeviceTime
        {

            get
            {
                // Every model supports this, so CanSetDeviceTime depends only on CanOperate.
                return true;
            }
        }
        /// <summary>
        /// 能够修改设备时间
        /// </summary>
        public bool CanSetDeviceTime
        {
            get { return CanOperate && SupportSetDeviceTime; }
        }
        /// <summary>
        /// 支持设置蓝牙主从模式
        /// </summary>
        public bool SupportSetBlueRole
        {
            get
            {
                // Always false, so CanSetBlueRole is always false whatever CanOperate says.
                return false;
            }
        }
        /// <summary>
        /// 可设置蓝牙主从模式
        /// </summary>
        public bool CanSetBlueRole
        {
            get { return CanOperate&& SupportSetBlueRole; }
        }
        /// <summary>
        /// 支持获取校准时间
        /// </summary>
        public bool SupportGetCalDate
        {
            get {
                // Always true, so LoadParamters always ends by reading the calibration date unless
                // an earlier step stopped it.
                return true;               
            }
        }

        #endregion

        /// <summary>
        /// Setting IsLoading raises the Can flags through UpdateCan. The three progress properties
        /// are plain auto-properties, so their changes are raised here by hand. Calling this again
        /// while a process is shown just swaps the texts.
        /// </summary>
        private void ShowProcess(string title,string detail="")
        {
            IsLoading = true;
            this.ProgressText = title;
            this.ProgressDetailText = detail;
            this.ProcessActive = true;
            this.OnPropertyChanged(nameof(ProgressText));
            this.OnPropertyChanged(nameof(ProgressDetailText));
            this.OnPropertyChanged(nameof(ProcessActive));
        }

        private void HideProcess()
        {
            // Clears the loading state and the progress texts in a single pass. Several paths call
            // it twice in a row, which leaves the same final state.
            IsLoading = false;
            this.ProgressText = "";
            this.ProgressDetailText = "";
            this.ProcessActive = false;
            this.OnPropertyChanged(nameof(ProgressText));
            this.OnPropertyChanged(nameof(ProgressDetailText));
            this.OnPropertyChanged(nameof(ProcessActive));
        }

        #region 公共方法

        /// <summary>
        /// Not assigned by the shown constructor, so it reads false after construction.
        /// </summary>
        public bool IsSynchronized { get; }
        public void Invoke(Action action)
        {
            // Runs the action on the dispatcher supplied to the constructor and blocks until it
            // has finished.
            this._dispatcher.Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            // Queues the action on the same dispatcher and returns without waiting for it.
            this._dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// 设置蓝牙主模式
        /// </summary>
        public void SetBlueToothMasterMode()
        {

            // Shown on the calling thread before the worker starts. IsLoading is therefore already
            // true when the call returns, which disables the other buttons.
            ShowProcess((string)Application.Current.Resources["SetBlueToothMasterModeButtonTitle"],
                "");
            // The lambda is async, so the task from StartNew finishes at its first await. No
            // caller waits on it either way.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // SelectedProtocol.Value throws InvalidOperationException when no model is
                    // selected, and that case also reaches the first catch below.
                    _deviceManager.SetBlueToothRole(SelectedProtocol.Value, SelectedComPort);
                }
                catch (InvalidOperationException)
                {
                    await _dialogCoordinator.ShowMessageAsync(this,
                        (string)Application.Current.Resources["InvalidOperation"],
                        (string)Application.Current.Resources["NotSupportSetBlueToothMasterMode"]);

                }
                catch (Exception)
                {
                    await _dialogCoordinator.ShowMessageAsync(this,
                        (string)Application.Current.Resources["OperationFaild"],
                        (string)Application.Current.Resources["OperationFaild"]);
                }

                // Runs after success and after either catch, once the awaited dialog has closed.
                HideProcess();
            });
        }

        /// <summary>
        /// 获取机型参数
        /// </summary>
        public void LoadParamters()
        {
            // Set before the worker starts so that CanOperate turns false at once.
            this.IsLoading = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ShowProcess((string) Application.Current.Resources["LoadParamters"],
                        (string) Application.Current.Resources["LoadParamtersSerialNumber"]);
                    try
                    {
                        // Each read below follows the same pattern. A NoCommandException hides the
                        // progress and abandons the rest of the sequence, and values read before
                        // it stay in their properties.
                        this.SerialNumber = _deviceManager.GetSerialNumber(SelectedComPort);
                    }
                    catch (NoCommandException)
                    {
                        HideProcess();
                        return;
                    }
                    OnPropertyChanged(nameof(SerialNumber));
                    // Pauses between device commands. Serial number, port, time and calibration
                    // date are each separated by a one-second sleep, but the IP read follows
                    // straight after this one.
                    Thread.Sleep(1000);
                    // For a model outside Model1, Model3, Model4 and Model6, the IP and port reads
                    // are skipped, and only the serial number, time and calibration date are read.
                    if (SupportSetServerIp)
                    {
                        ShowProcess((string) Application.Current.Resources["LoadParamters"],
                            (string) Application.Current.Resources["LoadParamtersIpAddress"]);
                        try
                        {
                            this.ServerIp = _deviceManager.GetIpAddress(SelectedComPort);
                        }
                        catch (NoCommandException)
                        {
                            HideProcess();
                            return;
                        }
                        // The device properties are plain auto-properties, so each value read is
                        // announced by hand.
                        OnPropertyChanged(nameof(ServerIp));
                    }
                    if (SupportSetServerPort)
                    {
                        ShowProcess((string) Application.Current.Resources["LoadParamters"],
                            (string) Application.Current.Resources["LoadParamtersIpPort"]);
                        Thread.Sleep(1000);
                        try
                        {
                            this.ServerPort = _deviceManager.GetIpPort(SelectedComPort);
                        }
                        catch (NoCommandException)
                        {
                            HideProcess();
                            return;
                        }
                        OnPropertyChanged(nameof(ServerPort));
                    }
                    if (SupportSetDeviceTime)
                    {
                        ShowProcess((string) Application.Current.Resources["LoadParamters"],
                            (string) Application.Current.Resources["LoadParamtersDeviceTime"]);
                        Thread.Sleep(1000);
                        try
                        {
                            this.DeviceTime = _deviceManager.GetTime(SelectedComPort);
                        }
                        catch (NoCommandException)
                        {
                            HideProcess();
                            return;
                        }
                        OnPropertyChanged(nameof(DeviceTime));
                    }
                    if (SupportGetCalDate)
                    {
                        ShowProcess((string)Application.Current.Resources["LoadParamters"],
                            (string)Application.Current.Resources["LoadParamtersCalDate"]);
                        Thread.Sleep(1000);
                        try
                        {
                            this.DeviceCalTime = _deviceManager.GetCalDate(SelectedComPort);
                        }
                        catch (NoCommandException)
                        {
                            HideProcess();
                            return;
                        }
                        OnPropertyChanged(nameof(DeviceCalTime));
                    }
                    // Clears loading before the final HideProcess, which also clears it.
                    IsLoading = false;                   
                }
                catch (ConnectMessageException exception)
                {
                    // Forwards connection errors as a published message, so subscribers decide how
                    // to report them, and this view model shows no dialog for them.
                    this.Publish(exception);
                    IsLoading = false;
                    // The IsLoading setter raises only the Can flags, not IsLoading itself, so
                    // this is the only place in the code shown where IsLoading's own change is
                    // announced.
                    OnPropertyChanged(nameof(IsLoading));
                    HideProcess();
                }
                catch (Exception)
                {
                    // Not awaited, so the HideProcess below runs while the dialog is still open.
                    _dialogCoordinator.ShowMessageAsync(this,
                        (string)Application.Current.Resources["OperationFaild"],
                        (string)Application.Current.Resources["OperationFaild"]);
                }
                // Runs after a full load and after any exception of a read. The early returns
                // above call HideProcess themselves.
                HideProcess();
            });
        }

        #endregion

        #region 属性
        /// <summary>
        /// 正在加载中
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            // Has no equality check, so every assignment raises the whole UpdateCan set even when
            // the value does not change.
            set
            {
                _isLoading = value;
                UpdateCan();
            }
        }

        /// <summary>
        /// 选中的机型
        /// </summary>
        public ProtocolType? SelectedProtocol
        {
            get
            {
                return _selectedProtocol;
            }
            set
            {
                // Changing the model can enable or disable the IP and port flags, so all flags are
                // re-raised.
                _selectedProtocol = value;              
                UpdateCan();
            }
        }

        /// <summary>
        /// All the listed properties are computed from SelectedComPort, SelectedProtocol and
        /// IsLoading. Each setter of those three calls this so that the view re-reads them. A new
        /// flag that depends on them has to be added here as well.
        /// </summary>
        private void UpdateCan()
        {
            OnPropertyChanged(nameof(CanOperate));
            OnPropertyChanged(nameof(SupportSetServerIp));
            OnPropertyChanged(nameof(SupportSetDeviceTime));
            OnPropertyChanged(nameof(SupportSetServerPort));
            OnPropertyChanged(nameof(CanSetServerIp));
            OnPropertyChanged(nameof(CanSetDeviceTime));
            OnPropertyChanged(nameof(CanSetServerPort));
            OnPropertyChanged(nameof(SupportGetCalDate));
            OnPropertyChanged(nameof(SupportSetBlueRole));
            OnPropertyChanged(nameof(CanSetBlueRole));
        }

        /// <summary>
        /// 选中的串口
        /// </summary>
        public string SelectedComPort
        {
            get { return _selectedComPort; }
            set
            {
                // Setting the port also re-evaluates CanOperate.
                _selectedComPort = value;             
                UpdateCan();
            }
        }

        /// <summary>
        /// 可以进行任何操作
        /// </summary>
        public bool CanOperate
        {
            get
            {
                // Needs a port that passes the IsNullOrWhiteSpace check, a selected model and no
                // operation in progress. For example, port "COM3" with no model gives false.
                return SelectedComPort.IsNullOrWhiteSpace() == false && SelectedProtocol.HasValue &&
                       IsLoading == false;
            }
        }

        /// <summary>
        /// 当前执行任务的信息
        /// </summary>
        public string ProgressDetailText { get; set; }
        /// <summary>
        /// 当前执行任务名称
        /// </summary>
        public string ProgressText { get; set; }
        /// <summary>
        /// Set only by ShowProcess and HideProcess, which also raise its change.
        /// </summary>
        public bool ProcessActive { get; set; }

        #endregion

        #region 设备参数属性

        /// <summary>
        /// 产品序列号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 服务器IP
        /// </summary>
        public string ServerIp { get; set; }
        /// <summary>
        /// 服务器端口
        /// </summary>
        public string ServerPort { get; set; }
        /// <summary>
        /// 设备日期时间
        /// </summary>
        public string DeviceTime { get; set; }
        /// <summary>
        /// 设备校准时间
        /// </summary>
        public string DeviceCalTime { get; set; }

        #endregion

        #region 设置设备参数方法

        /// <summary>
        /// 设置序列号
        /// </summary>
        public void SetSerialNumber()
        {
            Task.Factory.StartNew(async () => 
            {
                ShowProcess((string)Application.Current.Resources["SetParamters"],
                    (string)Application.Current.Resources["SetParamtersSerialNumber"]);
                // The device takes a fixed twelve-character serial number.
                int serialNumberLength = 12;
                // On a blank entry, an invalid-parameter dialog is shown, nothing is sent to the
                // device, and the process is hidden without the one-second pause.
                if (SerialNumber.IsNullOrWhiteSpace())
                {
                    await _dialogCoordinator.ShowMessageAsync(this,
                        (string)Application.Current.Resources["ParmaterInvalid"],
                        (string)Application.Current.Resources["ParmaterInvalid"]);
                    HideProcess();
                }
                else
                {
                    // Pads with trailing spaces up to twelve characters. For example, "ABC123"
                    // becomes "ABC123" followed by six spaces. Truncate with the same length then
                    // limits longer entries to twelve characters.
                    this.SerialNumber = SerialNumber.PadRight(serialNumberLength);
                    this.SerialNumber = StringExtensions.Truncate(SerialNumber, serialNumberLength);
                    // The padded value is shown back to the user before it is sent, so the screen
                    // shows exactly what the device receives.
                    OnPropertyChanged(nameof(SerialNumber));
                    try
                    {
                        _deviceManager.SetSerialNumber(this.SelectedProtocol.Value, SelectedComPort, SerialNumber);
                    }
                    catch (Exception)
                    {
                        await _dialogCoordinator.ShowMessageAsync(this,
                            (string)Application.Current.Resources["OperationFaild"],
                            (string)Application.Current.Resources["OperationFaild"]);
                    }
                    // Waits a second after the write, whether or not it failed, before hiding the
                    // progress.
                    Thread.Sleep(1000);
                    HideProcess();
                }
            });
        }
        /// <summary>
        /// 设置服务器IP
        /// </summary>
        public void SetServerIp()
        {
            Task.Factory.StartNew(async () =>
            {
                ShowProcess((string)Application.Current.Resources["SetParamters"] ,
                    (string)Application.Current.Resources["SetParamtersIpAddress"]);
                if (!ServerIp.IsNullOrWhiteSpace() && new Regex(IpMask).IsMatch(ServerIp))
                {
                    try
                    {
                        this.ServerIp = ServerIp.Split('.').Select(item => int.Parse(item).ToString("000")).Aggregate((a, b) => a + "." + b).TrimEnd('.');
                        OnPropertyChanged(nameof(ServerIp));
                        _deviceManager.SetIpAddress(this.SelectedProtocol.Value, SelectedComPort, ServerIp);
                    }
                    catch (Exception)
                    {
                        await _dialogCoordinator.ShowMessageAsync(this, (string)Application.Current.Resources["OperationFaild"],
                            (string)Application.Current.Resources["OperationFaild"]);
                    }

                    Thread.Sleep(1000);
                    HideProcess();
                }
                else
                {
                    await _dialogCoordinator.ShowMessageAsync(this,
                        (string)Application.Current.Resources["ParmaterInvalid"],
                        (string)Application.Current.Resources["ParmaterInvalid"]);
                    HideProcess();
                }
            });
        }
        /// <summary>
        /// 设置服务器端口
        /// </summary>
        public void SetServerPort()
        {
            Task.Factory.StartNew(async () =>
            {
                ShowProcess((string)Application.Current.Resources["SetParamters"],
                    (string)Application.Current.Resources["SetParamtersIpPort"]);
                int port;
                // Accepts only whole numbers from 1 to 65535. For example, "8080" passes, while
                // "0", "70000" and "80a" show the invalid-parameter dialog.
                if (!ServerPort.IsNullOrWhiteSpace() && int.TryParse(ServerPort,out port)&&port>0&&port<65536)
                {
                    try
                    {
                       
                        // Parses the text a second time. It already passed TryParse above, so this
                        // gives the same value as port.
                        _deviceManager.SetIpPort(this.SelectedProtocol.Value, SelectedComPort, int.Parse(ServerPort));
                    }
                    catch (Exception)
                    {
                        await _dialogCoordinator.ShowMessageAsync(this, 
                            (string)Application.Current.Resources["OperationFaild"],
                            (string)Application.Current.Resources["OperationFaild"]);
                    }

                    Thread.Sleep(1000);
                    HideProcess();
                }
                else
                {
                    await _dialogCoordinator.ShowMessageAsync(this,
                        (string)Application.Current.Resources["ParmaterInvalid"],
                        (string)Application.Current.Resources["ParmaterInvalid"]);
                    HideProcess();
                }
            });
        }
        /// <summary>
        /// 设置设备时间
        /// </summary>
        public void SetDeviceTime()
        {
            Task.Factory.StartNew(async () =>
            {
                ShowProcess((string)Application.Current.Resources["SetParamters"],
                    (string)Application.Current.Resources["SetParamtersDeviceTime"]);
                try
                {
                  
                    // Only the model and the port are passed. No time value from this view model
                    // is sent, and the displayed DeviceTime is not updated here.
                    _deviceManager.SetTime(this.SelectedProtocol.Value, SelectedComPort);
                }
                catch (Exception)
                {
                    await _dialogCoordinator.ShowMessageAsync(this,
                        (string)Application.Current.Resources["OperationFaild"],
                        (string)Application.Current.Resources["OperationFaild"]);
                }
                // As in the other Set methods, the pause and the hide run after either success or
                // a failure dialog.
                Thread.Sleep(1000);
                HideProcess();
            });
        }

        /// <summary>
        /// Anchored at both ends, so surrounding text or a fifth octet fails. Each octet is matched
        /// by alternatives for 0 to 9, 10 to 99, 100 to 199, 200 to 249 and 250 to 255, with
        /// optional leading zeros.
        /// </summary>
        public const string IpMask = @"^((0?0?[0-9]|0?[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}(0?0?[0-9]|0?[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";

        #endregion
    }
}
