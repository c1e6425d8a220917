/*
 * Runs a WPF serial console: it sends a script of text commands to one or two serial devices and
 * echoes each exchange into a send pane and a receive pane. The constructors open or adopt the
 * devices. Init or InitGmCommand then loads the command catalogue used for suggestions and builds
 * a CommandSender whose callback is SendReceiveCommand. StartCommand prepares throttled scrolling,
 * raises the device timeouts and hands CommandText to the sender. The sender feeds commands back
 * through SendReceiveCommand, which handles local directives such as CLEAR, WAIT, TIMESTAMP and
 * CAMERA_SNAP_SAVE, sends everything else to a device, and posts pane updates through the
 * Dispatcher. When the sender raises JobDone, ct_JobDone restores the saved timeouts, releases any
 * cameras and returns Status to Idle.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.EngineeringTool.Model;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Win32;
using System.Xml.Linq;
using Welbetor.LS.ICM.EngineeringTool.View;
using Welbetor.LS.ICM.Util;
using System.Windows;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media;
using System.Diagnostics;
using System.Text;
using System.Windows.Threading;


namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class SerialComToolViewModel : ViewModelBase, IComPortChangable
    {
        /// <summary>
        /// Timeout applied to both devices while a script runs; StartCommand saves the devices' own
        /// values first, and ct_JobDone puts them back.
        /// </summary>
        const int command_timeout = 300000;

        /// <summary>
        /// Port names and baud rates given at construction or read from an adopted device;
        /// PortOpenCommand passes them to PortSettingView. The second pair stays unset in the
        /// constructors that take a RemoteDeviceSerial.
        /// </summary>
        string port1;
        string port2;
        int baudRate1;
        int baudRate2;
        /// <summary>
        /// Snapshot of each device's read and write timeouts, taken by ReadRemotoDeviceTimeOut at
        /// start and written back by WriteBackRemotoDeviceTimeOut when the job ends.
        /// </summary>
        int remoto1ReadTimeout;
        int remoto1WriteTimeout;
        int remoto2ReadTimeout;
        int remoto2WriteTimeout;

        /// <summary>
        /// Set by StartCommand only when the script mentions CAMERA_SNAP_SAVE, so ct_JobDone
        /// releases the cameras only if they were taken; cleared again at job end.
        /// </summary>
        bool isCameraToolOccypy = false;



        /// <summary>
        /// Throttle the scroll-to-end calls of the panes during a run. Both are created anew by
        /// StartCommand, so AppendSendText, AppendReceiveText and ct_JobDone need a Start to have
        /// happened first.
        /// </summary>
        ActionRequestManager SendTextBoxScrollToEndMng = null;
        ActionRequestManager RecieveTextBoxScrollToEndMng = null;

        /// <summary>
        /// Dispatcher of the window's thread; SendReceiveCommand posts every pane update through it
        /// with BeginInvoke.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Remoto1 receives plain commands and Remoto2 receives commands prefixed with PEER:.
        /// Either may be null when its port could not be opened or was closed.
        /// </summary>
        public RemoteDeviceSerial Remoto1 { get; set; }
        public RemoteDeviceSerial Remoto2 { get; set; }
        /// <summary>
        /// Camera hooks supplied by the host: the Start actions run when a script uses
        /// CAMERA_SNAP_SAVE, and the Release actions run from ct_JobDone.
        /// </summary>
        public Action StartCameraOccypy { get; set; }
        public Action StartCameraOccypy2 { get; set; }
        /// <summary>
        /// Capture callbacks for camera 1 and camera 2. Each gets the sender's Count and a file
        /// path and returns whether the save succeeded, which becomes OK or NG in the reply.
        /// </summary>
        public Func<int, string, bool> CameraSnapSave { get; set; }
        public Func<int, string, bool> CameraSnapSave2 { get; set; }

        public Action ReleaseCameraOccypy { get; set; }
        public Action ReleaseCameraOccypy2 { get; set; }
        /// <summary>
        /// View callbacks: the scroll actions are called directly by the SendText and ReceiveText
        /// setters and through the throttling managers; the Append actions add a fragment to a pane
        /// without rebinding its whole content.
        /// </summary>
        public Action SendTextBoxScrollToEnd { get; set; }
        public Action RecieveTextBoxScrollToEnd { get; set; }

        public Action<string> AppendStrToSendTB { get; set; }
        public Action<string> AppendStrToRecvTB { get; set; }
        /// <summary>
        /// Called by the Lang setter whenever the language actually changes, so it must be assigned
        /// before Lang is changed.
        /// </summary>
        public Action ClosePopup { get; set; }



        private Status status;
        /// <summary>
        /// Every assignment also locks the main window's menu (Run) or releases it (any other
        /// value) through EngineeringToolViewModel.Current, even when the value is unchanged.
        /// StartCommand and StopCommand read it to decide which button is enabled.
        /// </summary>
        private Status Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.status = value;
                if (value == Model.Status.Run)
                {
                    EngineeringToolViewModel.Current.LockMenuItem();
                }
                else
                {
                    EngineeringToolViewModel.Current.ReleaseMenuItem();
                }
            }
        }
        /// <summary>
        /// When false, SendReceiveCommand still exchanges ordinary commands with the devices but
        /// writes nothing to the panes for them.
        /// </summary>
        bool isTool = true;
        bool isTraceable = false;

        // ============================================
        // Send command by this application code.
        // ============================================
        XElement root;
        public List<string> SendCommandList;
        /// <summary>
        /// Callback given to CommandSender: handles one command string and returns the reply, or
        /// null for CLEAR and WAIT. Directives are matched with Contains, so a word anywhere in the
        /// string selects the branch; any command containing CLEAR empties both panes and never
        /// reaches a device. Pane updates are queued with Dispatcher.BeginInvoke, so this method
        /// does not wait for the UI thread.
        /// </summary>
        public string SendReceiveCommand(string command)
        {
            string rev;
            if (command.Contains("CLEAR"))
            {
                // Both panes are cleared on the UI thread through the setters, which also scroll
                // and raise change notifications.
                var c = new Action(() =>
                {
                    SendText = string.Empty;
                    ReceiveText = string.Empty;

                });
                Dispatcher.BeginInvoke(c);
                return null;
            }
            else if (command.Contains("CAMERA_SNAP_SAVE"))
            {
                // This branch is taken only if at least one capture callback exists; otherwise the
                // command falls through and is sent to Remoto1 like any other text.
                if (CameraSnapSave != null || CameraSnapSave2 != null)
                {
                    var appendSent = new Action(() =>
                    {
                        AppendSendText(command + Environment.NewLine);
                    });
                    Dispatcher.BeginInvoke(appendSent);

                    // Worked example: CAMERA_SNAP_SAVE,2,D:\shots\a.bmp becomes 2,D:\shots\a.bmp
                    // and splits into camera number 2 and the path. A path that itself holds a
                    // comma yields more than two parts, and the reply is NG.
                    command = command.Replace("CAMERA_SNAP_SAVE,", "");
                    string[] parameter = command.Split(',');

                    bool isOk = false;
                    if (parameter.Count() == 2)//Number,FilePath
                    {
                        // A number other than 1 or 2, or a camera whose callback is null, leaves
                        // isOk false and the reply NG.
                        if (parameter[0] == "1" && CameraSnapSave != null)
                        {
                            isOk = CameraSnapSave(ct.Count, parameter[1]);
                        }
                        else if (parameter[0] == "2" && CameraSnapSave2 != null)
                        {
                            isOk = CameraSnapSave2(ct.Count, parameter[1]);
                        }
                    }

                    rev = isOk ? "CAMERA_SNAP_SAVE,OK" : "CAMERA_SNAP_SAVE,NG";
                    var appendReceived = new Action(() =>
                    {
                        AppendReceiveText(rev + Environment.NewLine);
                    });
                    Dispatcher.BeginInvoke(appendReceived);

                    return rev;
                }
            }

            //Wait command
            if (command.Contains("WAIT"))
            {
                // WAIT,500 leaves 500, and the calling thread sleeps that many milliseconds. The
                // directive is not echoed, and a non-numeric value makes int.Parse throw.
                command = command.Replace("WAIT,", "");
                Thread.Sleep(int.Parse(command));
                return null;
            }

            //
            //  Console内にタイムスタンプを表示するためのコード
            // 
            else if (command.Contains("TIMESTANP") || command.Contains("TIMESTAMP"))
            {
                // Both spellings are accepted. The stamp is local time on a 12-hour clock with the
                // AM/PM designator; the directive and the stamp are echoed as a send/receive pair,
                // and the stamp is returned as the reply.
                rev = DateTime.Now.ToString("yyyy/MM/dd/ tt hh:mm:ss.fff ");
                var appendSentAndReceived = new Action(() =>
                {
                    AppendSendText(command + Environment.NewLine);
                    AppendReceiveText(rev + Environment.NewLine);
                });
                Dispatcher.BeginInvoke(appendSentAndReceived);
                return rev;
            }
            else
            {
                // for sequencer class
                if (IsTool)
                {
                    // With IsTool set, the command is echoed before the device is asked, so the
                    // send pane shows it while the exchange is still waiting.
                    var appendSent = new Action(() =>
                    {
                        AppendSendText(command + Environment.NewLine);
                    });
                    Dispatcher.BeginInvoke(appendSent);
                }

                // Replace strips every PEER: in the text, not only the prefix. The reply is
                // prefixed again so the receive pane shows which device answered.
                if (command.Contains("PEER:"))
                {
                    command = command.Replace("PEER:", "");
                    rev = "PEER:" + Remoto2.TrySendBaseCommandFromSerialComTool(command);
                }
                else
                {
                    rev = Remoto1.TrySendBaseCommandFromSerialComTool(command);
                }

                if (IsTool)
                {
                    var appendReceived = new Action(() =>
                    {
                        AppendReceiveText(rev + Environment.NewLine);
                    });
                    Dispatcher.BeginInvoke(appendReceived);
                }

                return rev;
            }

        }


        /// <summary>
        /// Opens the first port, offering a port-selection dialog until it opens or the user gives
        /// up, then opens the second port only if the first succeeded. serialPortCaption1 is used
        /// only by that dialog. Ends with Init, so the command list and sender exist even when no
        /// device opened.
        /// </summary>
        public SerialComToolViewModel(string serialPort1, string serialPortCaption1, int baudRate1, string serialPort2, int baudRate2, bool isTool, bool isICMMachine, bool isTraceable, Dispatcher dispatcher, Lang lang, bool isTORREVIKMode)
        {
            this.Dispatcher = dispatcher;
            this.lang = lang;

            // This constructor always shows the OPTION menu; the language menu is shown only when
            // isTORREVIKMode is set.
            this.MenuOptionVisibility = Visibility.Visible;
            if (isTORREVIKMode)
            {
                this.MenuLanguageVisibility = Visibility.Visible;
            }

            //To prevent NG
            this.Remoto1 = null;
            this.Remoto2 = null;
            RemoteDeviceSerial rds1 = null;
            RemoteDeviceSerial rds2 = null;

            this.port1 = serialPort1;
            this.baudRate1 = baudRate1;
            this.port2 = serialPort2;
            this.baudRate2 = baudRate2;
            this.IsTool = isTool;
            this.IsTraceable = isTraceable;

            // Retry loop: a failed open asks the user. Yes, followed by OK in
            // ComPortSettingWindow, takes the chosen port name and tries again; No, or closing the
            // dialog without OK, leaves Remoto1 null.
            bool retry;
            do
            {
                retry = false;
                ShutdownMode smode = Application.Current.ShutdownMode;
                try
                {
                    rds1 = new RemoteDeviceSerial(serialPort1, baudRate1);
                    rds1.SerialClient.propIsTraceable = IsTraceable;
                }
                catch
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("This program can not open a serial port.");
                    sb.AppendLine("Port name: " + serialPort1);
                    sb.AppendLine("Do you want to try to connect another serial port?");

                    MessageBoxResult mbr = MessageBox.Show(sb.ToString(),
                                            "EngineeringTool",
                                            MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (mbr == MessageBoxResult.Yes)
                    {
                        // The shutdown mode is switched to explicit while the modal dialog is
                        // open, so closing it cannot end the application under the previous mode;
                        // the finally block restores the saved mode on every pass.
                        Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                        ComPortSettingWindow csw = new ComPortSettingWindow();

                        ComPortSettingWrapperViewModel vm = new ComPortSettingWrapperViewModel();
                        vm.SetSource(serialPort1, serialPortCaption1);
                        csw.DataContext = vm;

                        bool isOk = false;
                        csw.OkButtonPushed = () => { isOk = true; };
                        csw.ShowDialog();
                        if (isOk)
                        {
                            serialPort1 = vm.ComPortSettingViewModel.SelectComPort.Name;
                            retry = true;
                        }
                    }
                    else
                    {
                        rds1 = null;
                    }
                }
                finally
                {
                    // Runs on every pass, so Remoto1 always ends up holding the last result, which
                    // is null after a failure.
                    this.Remoto1 = rds1;
                    Application.Current.ShutdownMode = smode;
                }
            } while (retry);

            // The second device is tried only when the first opened. An open failure here is
            // silent and leaves Remoto2 null.
            if (rds1 != null)
            {
                try
                {
                    // The emulated test-site port names do not open a second port: Remoto2 becomes
                    // the same object as Remoto1, so PEER: commands go to the first device's
                    // client.
                    if (serialPort2 == TestSiteEmulatedSerialPort.SpecialPortName ||
                        serialPort2 == TestSiteEmulatedSerialPort.ICM_SpecialPortName ||
                        serialPort2 == TestSiteEmulatedSerialPort.CQV_SpecialPortName ||
                        serialPort2 == TestSiteEmulatedSerialPort.SS2K_SpecialPortName)
                    {
                        rds2 = rds1;
                    }
                    else
                    {
                        rds2 = new RemoteDeviceSerial(serialPort2, baudRate2);
                        rds2.SerialClient.propIsTraceable = IsTraceable;
                        // Peer is set only on a separately opened second port.
                        rds2.SerialClient.Peer = "PEER";
                    }
                    rds2.SerialClient.propIsTraceable = false;
                }
                catch
                {
                    rds2 = null;
                }
                finally
                {
                    this.Remoto2 = rds2;
                }
            }

            this.Init(isICMMachine);
        }


        /// <summary>
        /// Adopts an already created device as Remoto1 and loads the catalogue as Init does;
        /// Remoto2 is left null.
        /// </summary>
        public SerialComToolViewModel(RemoteDeviceSerial remoto, bool isTool, bool isICMMachine, Dispatcher dispatcher)
        {
            this.Dispatcher = dispatcher;
            this.port1 = remoto.SerialClient.propPortName;
            this.baudRate1 = remoto.SerialClient.propBaudRate;
            this.Remoto1 = remoto;
            this.IsTool = isTool;

            this.Init(isICMMachine);
        }

        /// <summary>
        /// Same adoption as above, but loads the built-in GM catalogue through InitGmCommand
        /// instead of reading or saving the settings file.
        /// </summary>
        public SerialComToolViewModel(RemoteDeviceSerial remote, bool isTool, Dispatcher dispatcher)
        {
            this.Dispatcher = dispatcher;
            this.port1 = remote.SerialClient.propPortName;
            this.baudRate1 = remote.SerialClient.propBaudRate;
            this.Remoto1 = remote;
            this.IsTool = isTool;


            this.InitGmCommand();
        }




        /// <summary> コマンドリストの初期化。
        /// </summary>
        private void Init(bool isICMMachine)
        {
            // Builds the suggestion collections, then reads the catalogue from the settings
            // folder. Only when nothing can be loaded is the default for the machine kind taken
            // and saved, so the next start reads the saved copy.
            ALLCommand = null;
            IntelliSenseCommnads = new ObservableCollection<ICMCommand>();
            IntelliSenseDetails = new ObservableCollection<ICMCommandDetail>();
            ALLCommand = ReadCommandList();

            if (ALLCommand == null)
            {
                if (isICMMachine)
                {
                    ALLCommand = MakeCommandManager.GetDefalutICM();
                }
                else
                {
                    ALLCommand = MakeCommandManager.GetDefalutCV1000();
                }
                SaveCommandList(ALLCommand);
            }

            // The combination defaults are requested on every start with the settings folder,
            // whether or not the catalogue was loaded from disk.
            if (isICMMachine)
            {
                MakeCombinationCommandManager.GetDefalutICM(GetSettingFolder());
            }
            else
            {
                MakeCombinationCommandManager.GetDefalutCV1000(GetSettingFolder());
            }

            // The sender calls back into SendReceiveCommand for commands and raises JobDone when
            // finished; each Init makes a new sender.
            ct = new CommandSender(this.SendReceiveCommand);
            ct.JobDone += ct_JobDone;
        }

        private void InitGmCommand()
        {
            // ALLCommand was just cleared, so the GM defaults are always used here and nothing is
            // written to the settings folder; the combination defaults requested are the ICM ones.
            ALLCommand = null;
            IntelliSenseCommnads = new ObservableCollection<ICMCommand>();
            IntelliSenseDetails = new ObservableCollection<ICMCommandDetail>();
            if (ALLCommand == null)
            {
                ALLCommand = MakeCommandManager.GetDefalutGM();
            }

            MakeCombinationCommandManager.GetDefalutICM(this.GetSettingFolder());

            ct = new CommandSender(this.SendReceiveCommand);
            ct.JobDone += ct_JobDone;
        }

        /// <summary>
        /// Both methods point the serializer's static DefaultPath at the settings folder before
        /// each call, because that path is shared by every use of Serializer&lt;CommandList&gt;.
        /// </summary>
        public CommandList ReadCommandList()
        {
            Serializer<CommandList>.DefaultPath = GetSettingFolder();
            return Serializer<CommandList>.Load();
        }

        public void SaveCommandList(CommandList list)
        {
            Serializer<CommandList>.DefaultPath = GetSettingFolder();
            Serializer<CommandList> sr = new Serializer<CommandList>(list);
            sr.Save();
        }
        /// <summary>
        /// Sets the read and write timeouts of each non-null device to the same value; when both
        /// fields hold one device, it is simply set twice.
        /// </summary>
        private void ChangeRemotoDeviceTimeOut(int timeout)
        {
            if (Remoto1 != null)
            {
                Remoto1.SerialClient.PropReadTimeout = timeout;
                Remoto1.SerialClient.PropWriteTimeout = timeout;
            }

            if (Remoto2 != null)
            {
                Remoto2.SerialClient.PropReadTimeout = timeout;
                Remoto2.SerialClient.PropWriteTimeout = timeout;
            }

        }
        /// <summary>
        /// Must run before ChangeRemotoDeviceTimeOut, or the raised value would be the one saved
        /// and later restored.
        /// </summary>
        private void ReadRemotoDeviceTimeOut()
        {
            if (Remoto1 != null)
            {
                remoto1ReadTimeout = Remoto1.SerialClient.PropReadTimeout;
                remoto1WriteTimeout = Remoto1.SerialClient.PropWriteTimeout;
            }

            if (Remoto2 != null)
            {
                remoto2ReadTimeout = Remoto2.SerialClient.PropReadTimeout;
                remoto2WriteTimeout = Remoto2.SerialClient.PropWriteTimeout;
            }
        }

        /// <summary>
        /// Restores the snapshot on whatever objects Remoto1 and Remoto2 hold now, which may differ
        /// from those snapshotted if a port was closed or another device selected during the run.
        /// </summary>
        private void WriteBackRemotoDeviceTimeOut()
        {
            if (Remoto1 != null)
            {
                Remoto1.SerialClient.PropReadTimeout = remoto1ReadTimeout;
                Remoto1.SerialClient.PropWriteTimeout = remoto1WriteTimeout;
            }

            if (Remoto2 != null)
            {
                Remoto2.SerialClient.PropReadTimeout = remoto2ReadTimeout;
                Remoto2.SerialClient.PropWriteTimeout = remoto2WriteTimeout;
            }
        }


        /// <summary>
        /// Job-end handler. It restores the timeouts first and lets both scroll managers make their
        /// last request. It releases the cameras only if Start took them, then sets Status to Idle,
        /// which also releases the menu, and refreshes the enabled state of Start and Stop.
        /// </summary>
        void ct_JobDone(object sender, EventArgs e)
        {
            WriteBackRemotoDeviceTimeOut();

            SendTextBoxScrollToEndMng.LastRequest();
            RecieveTextBoxScrollToEndMng.LastRequest();

            if (isCameraToolOccypy && ReleaseCameraOccypy != null)
            {
                ReleaseCameraOccypy();
            }
            if (isCameraToolOccypy && ReleaseCameraOccypy2 != null)
            {
                ReleaseCameraOccypy2();
            }
            Status = Status.Idle;
            isCameraToolOccypy = false;

            startCommand.RaiseCanExecuteChanged();
            stopCommand.RaiseCanExecuteChanged();
        }


        public bool IsTool
        {
            get
            {
                return this.isTool;
            }
            set
            {
                this.isTool = value;
                this.RaisePropertyChanged("IsTool");
            }
        }

        public bool IsTraceable
        {
            get
            {
                return this.isTraceable;
            }
            set
            {
                this.isTraceable = value;
                this.RaisePropertyChanged("IsTraceable");
            }
        }

        /// <summary>
        /// Change notification is raised even when the value is unchanged; ClosePopup runs only on
        /// an actual change.
        /// </summary>
        public Lang Lang
        {
            get
            {
                return this.lang;
            }
            set
            {
                if (value != this.lang)
                {
                    this.lang = value;
                    this.ClosePopup();
                }

                this.RaisePropertyChanged("Lang");
            }
        }

        Lang lang = Lang.JP;

        /// <summary>
        /// Setting a non-empty array that does not hold the current SelectedDevice selects its
        /// first element; for example, [A, B] with Remoto1 = C makes A the device. A null or empty
        /// array leaves the selection alone.
        /// </summary>
        public RemoteDeviceSerial[] RemoteDevices
        {
            get
            {
                return this._remoteDevices;
            }
            set
            {
                this._remoteDevices = value;
                this.RaisePropertyChanged("RemoteDevices");
                if (this.RemoteDevices?.Any() == true && !this.RemoteDevices.Contains(this.SelectedDevice))
                {
                    this.SelectedDevice = this.RemoteDevices.First();
                }
            }
        }
        RemoteDeviceSerial[] _remoteDevices = new RemoteDeviceSerial[0];


        /// <summary>
        /// Alias of Remoto1: selecting a device changes where plain commands are sent, but only
        /// SelectedDevice raises a change notification.
        /// </summary>
        public RemoteDeviceSerial SelectedDevice
        {
            get
            {
                return this.Remoto1;
            }
            set
            {
                this.Remoto1 = value;
                this.RaisePropertyChanged("SelectedDevice");
            }
        }


        public List<Lang> Languages { get; private set; }

        /// <summary>
        /// Command catalogue searched by SetIntelliSenseCommnad and IsIncludeCommand; replaced by
        /// Init, InitGmCommand and Initialize.
        /// </summary>
        public CommandList ALLCommand
        {
            get;
            set;
        }

        public ObservableCollection<ICMCommand> IntelliSenseCommnads
        {
            get;
            set;
        }

        public ObservableCollection<ICMCommandDetail> IntelliSenseDetails
        {
            get;
            set;
        }


        /// <summary>
        /// Creates the tool folder on first use, so callers can read or write in it without
        /// checking.
        /// </summary>
        public string GetSettingFolder()
        {
            string settingFolder = FolderUtil.GetTool();
            if (!Directory.Exists(settingFolder))
                Directory.CreateDirectory(settingFolder);
            return settingFolder;
        }

        string currentCommand;
        /// <summary>
        /// Each assignment re-filters IntelliSenseCommnads against the new text.
        /// </summary>
        public string CurrentCommand
        {
            get
            {
                return currentCommand;
            }
            set
            {
                currentCommand = value;
                RaisePropertyChanged("CurrentCommand");
                SetIntelliSenseCommnad();
            }
        }

        int caretIndex;

        /// <summary>
        /// Caret position in the command text, set from outside; GetCurrentWord reads the word that
        /// ends at it.
        /// </summary>
        public int CaretIndex
        {
            get { return caretIndex; }
            set { caretIndex = value; }
        }

        string commandText = "";
        /// <summary>
        /// Stored upper-cased, so a loaded or typed script reaches the devices in capitals,
        /// including paths in CAMERA_SNAP_SAVE; a null value throws.
        /// </summary>
        public string CommandText
        {
            get
            {
                return commandText;
            }
            set
            {
                commandText = value.ToUpper();
                RaisePropertyChanged("CommandText");
            }
        }

        /// <summary>
        /// Adds to the backing field without raising SendText's change notification. The view
        /// receives the fragment through AppendStrToSendTB, and the scroll is throttled by the
        /// manager that StartCommand created.
        /// </summary>
        public void AppendSendText(string str)
        {
            sendText += str;
            AppendStrToSendTB(str);
            SendTextBoxScrollToEndMng.Request();
        }

        public void AppendReceiveText(string str)
        {
            receiveText += str;
            AppendStrToRecvTB(str);
            RecieveTextBoxScrollToEndMng.Request();
        }

        string sendText;
        /// <summary>
        /// Assigning here scrolls immediately and raises change notification; the clear paths use
        /// it, while running output goes through AppendSendText.
        /// </summary>
        public string SendText
        {
            get { return sendText; }
            set
            {
                sendText = value;
                SendTextBoxScrollToEnd();
                RaisePropertyChanged("SendText");
            }
        }
        string receiveText;
        public string ReceiveText
        {
            get { return receiveText; }
            set
            {
                receiveText = value;
                RecieveTextBoxScrollToEnd();
                RaisePropertyChanged("ReceiveText");
            }
        }

        bool isContinuos;
        /// <summary>
        /// Passed with MaxCount to CommandSender.Start at each run; MaxCount defaults to 10.
        /// </summary>
        public bool IsContainous
        {
            get
            {
                return this.isContinuos;
            }
            set
            {
                this.isContinuos = value;
                this.RaisePropertyChanged("IsContainous");
            }
        }

        int maxCount = 10;
        public int MaxCount
        {
            get
            {
                return maxCount;
            }
            set
            {
                maxCount = value;
                RaisePropertyChanged("MaxCount");
            }
        }

        /// <summary>
        /// OPTIONメニューの表示
        /// </summary>
        private Visibility menuOptionVisibility = Visibility.Collapsed;
        /// <summary>
        /// Collapsed by default; the first constructor always makes it visible.
        /// </summary>
        public Visibility MenuOptionVisibility
        {
            get
            {
                return this.menuOptionVisibility;
            }
            set
            {
                this.menuOptionVisibility = value;
                this.RaisePropertyChanged("MenuOptionVisibility");
            }
        }

        /// <summary>
        /// 英語独和対応
        /// YMGのための独語対応
        /// </summary>
        private Visibility menuLanguageVisibility = Visibility.Collapsed;
        /// <summary>
        /// Collapsed by default; made visible only in the first constructor, and only when
        /// isTORREVIKMode is set.
        /// </summary>
        public Visibility MenuLanguageVisibility
        {
            get
            {
                return this.menuLanguageVisibility;
            }
            set
            {
                this.menuLanguageVisibility = value;
                this.RaisePropertyChanged("MenuLanguageVisibility");
            }
        }

        /// <summary>
        /// Clears the existing list in place before replacing it, so any holder of the old
        /// CommandList sees it emptied.
        /// </summary>
        public void Initialize(string fileName)
        {
            ALLCommand.Clear();
            ALLCommand = MakeCommandList(fileName);
        }

        /// <summary> コマンドリストの初期化。
        /// </summary>
        public CommandList MakeCommandList(string xmlFileName)
        {
            // Reads the CV1000Command elements under the root; each needs Name, Title_JP and
            // Title_EN, and each child of Details needs all five detail elements. A missing
            // element or unreadable file throws, which shows a message and returns the commands
            // completed before the failure.
            CommandList List = new CommandList();

            try
            {
                root = XElement.Load(xmlFileName);
                foreach (var v in root.Elements().Where(p => p.Name == "CV1000Command").ToList())
                {
                    ICMCommand item = new ICMCommand();

                    item.Name = v.Element("Name").Value;
                    item.Title_JP = v.Element("Title_JP").Value;
                    item.Title_EN = v.Element("Title_EN").Value;
                    item.Details = new List<ICMCommandDetail>();

                    foreach (var w in v.Elements("Details").Elements().ToList())
                    {
                        ICMCommandDetail d = new ICMCommandDetail();
                        d.Detail = w.Element("Detail").Value;
                        d.Function_JP = w.Element("Function_JP").Value;
                        d.Function_EN = w.Element("Function_EN").Value;
                        d.Comment_JP = w.Element("Comment_JP").Value;
                        d.Comment_EN = w.Element("Comment_EN").Value;

                        item.Details.Add(d);
                    }
                    List.Add(item);
                }
            }
            catch
            {
                MessageBox.Show("Don't Read");
            }

            return List;//リストを返す
        }

        ICommand loadCommandXML;
        /// <summary>
        /// Despite the name, reads a text file line by line as UTF-8 and joins the lines with
        /// Environment.NewLine. Line endings are therefore normalised and the result always ends
        /// with a newline; the text then goes into CommandText and is upper-cased.
        /// </summary>
        public ICommand LoadCommandXML
        {
            get
            {
                if (loadCommandXML == null)
                {
                    loadCommandXML = new RelayCommand(() =>
                    {
                        OpenFileDialog win = new OpenFileDialog();
                        win.Filter = "txt File|*.txt";
                        win.FilterIndex = 0;
                        win.InitialDirectory = MakeCombinationCommandManager.GetFolder(GetSettingFolder());
                        if (win.ShowDialog() == true)
                        {
                            string filename = win.FileName;
                            try
                            {
                                string curLineStr = "";
                                string All = "";
                                // FileShare.ReadWrite lets the file be read while another program
                                // still has it open for writing.
                                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("UTF-8")))
                                {
                                    while ((curLineStr = sr.ReadLine()) != null)
                                    {
                                        All += curLineStr + Environment.NewLine;
                                    }
                                }

                                CommandText = All;
                            }
                            catch
                            {
                                MessageBox.Show("Don't Read");
                            }
                        }
                    });
                }
                return loadCommandXML;
            }
        }

        ICommand saveCommandXML;
        /// <summary>
        /// Writes CommandText unchanged as UTF-8, replacing any existing content of the chosen
        /// file; a write failure only shows a message.
        /// </summary>
        public ICommand SaveCommandXML
        {
            get
            {
                if (saveCommandXML == null)
                {
                    saveCommandXML = new RelayCommand(() =>
                    {
                        SaveFileDialog win = new SaveFileDialog();
                        win.Filter = "txt File|*.txt";
                        win.FilterIndex = 0;
                        win.InitialDirectory = MakeCombinationCommandManager.GetFolder(GetSettingFolder());
                        if (win.ShowDialog() == true)
                        {
                            string filename = win.FileName;
                            try
                            {
                                using (StreamWriter a = new StreamWriter(filename, false, Encoding.GetEncoding("UTF-8")))
                                {
                                    a.Write(CommandText);
                                    a.Close();
                                }
                            }
                            catch
                            {
                                MessageBox.Show("Don't Write");
                            }
                        }
                    });
                }
                return saveCommandXML;
            }
        }

        /// <summary> 現在入力しているコマンド名を含むコマンドを表示する
        /// </summary>
        public void SetIntelliSenseCommnad()
        {
            // Clears the suggestions, then lists every catalogue command whose Name contains the
            // typed text, case-sensitively; typing MOV, for example, lists every name holding MOV.
            // An empty text leaves the list empty.
            IntelliSenseCommnads.Clear();
            if (this.CurrentCommand == "")
            {
                IntelliSenseCommnads.Clear();
                return;
            }
            ALLCommand.Where(c => c.Name.Contains(CurrentCommand)).ToList().
                 ForEach(c => IntelliSenseCommnads.Add(c));
        }

        /// <summary>
        /// Returns the command whose Name equals the text exactly. No match gives null, and because
        /// SingleOrDefault throws on two matches, a duplicated name also gives null.
        /// </summary>
        public ICMCommand IsIncludeCommand(string commnad)
        {
            ICMCommand command = null;
            try
            {
                //リストの全て文字列を比較して、一致したコマンドを取得
                command = ALLCommand.SingleOrDefault(item => item.Name == commnad);
            }
            catch
            {
                command = null;
            }
            return command;
        }

        /// <summary>
        /// Replaces the detail suggestions with the given command's details; command must not be
        /// null.
        /// </summary>
        public void SetDetails(ICMCommand command)
        {
            IntelliSenseDetails.Clear();
            command.Details.ForEach(d => IntelliSenseDetails.Add(d));
        }

        /// <summary>
        /// Returns the text between the caret and the last space, tab or line break before it.
        /// Example: for ABC DEF with the caret at 7, the search runs back from index 6 and finds
        /// the space at 3, so the word starts at 4 and DEF is returned. With no separator the
        /// search gives -1 and the word starts at 0.
        /// </summary>
        private string GetCurrentWord(string textBox)
        {
            if (string.IsNullOrEmpty(textBox))
            {
                return string.Empty;
            }

            if (this.CaretIndex == 0)
            {
                return string.Empty;
            }

            var SplitIndex = textBox.LastIndexOfAny(new[] { ' ', '\r', '\n', '\t' }, this.CaretIndex - 1) + 1;
            return textBox.Substring(SplitIndex, this.CaretIndex - SplitIndex);
        }

        ICommand openWorkFolderCommand;
        /// <summary>
        /// Shared by Init, the Start and Stop commands and SendReceiveCommand, which passes its
        /// Count to the capture callbacks.
        /// </summary>
        CommandSender ct;
        RelayCommand startCommand;
        RelayCommand stopCommand;
        ICommand clearCommand;
        ICommand clearCommandTextCommand;
        ICommand portOpenCommand;

        public ICommand OpenWorkFolderCommand
        {
            get
            {
                if (openWorkFolderCommand == null)
                {
                    openWorkFolderCommand = new RelayCommand(() =>
                    {
                        ExplorerLauncher.Launch(GetSettingFolder());
                    });
                }
                return openWorkFolderCommand;
            }
        }

        /// <summary>
        /// Enabled only while Idle. The order matters: the scroll managers exist before any output
        /// arrives, and Status goes to Run before the buttons refresh, so Start disables and Stop
        /// enables. Cameras are taken before the script can use them, the ports are opened, and the
        /// timeouts are saved before being raised so ct_JobDone can restore them.
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                if (startCommand == null)
                {
                    startCommand = new RelayCommand(() =>
                   {
                       //OtherToolsのスクロール処理設定  
                       TimeSpan interval = TimeSpan.FromMilliseconds(1000);
                       // The scroll managers act at most about once per second during a run.
                       SendTextBoxScrollToEndMng = new ActionRequestManager()
                       {
                           ActionInterval = interval,
                           RequestAction = this.SendTextBoxScrollToEnd,
                       };
                       RecieveTextBoxScrollToEndMng = new ActionRequestManager()
                       {
                           ActionInterval = interval,
                           RequestAction = this.RecieveTextBoxScrollToEnd,
                       };

                       this.Status = Status.Run;
                       startCommand.RaiseCanExecuteChanged();
                       stopCommand.RaiseCanExecuteChanged();

                       // Both cameras are taken if their actions exist, whatever camera numbers
                       // the script uses.
                       if (CommandText.Contains("CAMERA_SNAP_SAVE"))
                       {
                           isCameraToolOccypy = true;
                           if (StartCameraOccypy != null)
                           {
                               StartCameraOccypy();
                           }
                           if (StartCameraOccypy2 != null)
                           {
                               StartCameraOccypy2();
                           }
                       }
                       // Re-opens only devices that are present and closed.
                       Open();
                       //Timeout設定を変更
                       ReadRemotoDeviceTimeOut();
                       ChangeRemotoDeviceTimeOut(SerialComToolViewModel.command_timeout);
                       // The last argument is always 0 here.
                       ct.Start(CommandText, isContinuos, this.MaxCount, 0);
                   }, () =>
                   {
                       return Status == Model.Status.Idle;
                   });
                }
                return startCommand;
            }
        }

        /// <summary>
        /// Enabled only while running. Lowers both timeouts to 1000 before asking the sender to
        /// stop; ct_JobDone still restores the values saved at start.
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                if (stopCommand == null)
                {
                    stopCommand = new RelayCommand(() =>
                    {
                        //Timeout設定を戻す
                        ChangeRemotoDeviceTimeOut(1000);
                        ct.Stop();

                    }, () =>
                    {
                        return Status == Status.Run;
                    });
                }
                return stopCommand;
            }
        }

        public ICommand ClearCommand
        {
            get
            {
                if (clearCommand == null)
                {
                    // Empties both panes through the setters, which scroll and notify.
                    clearCommand = new RelayCommand(() =>
                    {
                        SendText = string.Empty;
                        ReceiveText = string.Empty;
                    });
                }
                return clearCommand;
            }
        }

        public ICommand ClearCommandTextCommand
        {
            get
            {
                if (clearCommandTextCommand == null)
                {
                    clearCommandTextCommand = new RelayCommand(() =>
                    {
                        // The setter upper-cases, which leaves the empty string unchanged.
                        CommandText = string.Empty;
                    });
                }
                return clearCommandTextCommand;
            }
        }

        public ICommand PortOpenCommand
        {
            get
            {
                if (portOpenCommand == null)
                {
                    // The parameter string 1 or 2 chooses which port's name, baud rate and device
                    // the modal PortSettingView receives; the view shares this view model as its
                    // DataContext.
                    portOpenCommand = new RelayCommand<string>((para) =>
                    {
                        int i = int.Parse(para.ToString());
                        PortSettingView v = null;
                        if (i == 1)
                        {
                            v = new PortSettingView(i, this.port1, this.baudRate1, this.Remoto1);
                        }
                        else if (i == 2)
                        {
                            v = new PortSettingView(i, this.port2, this.baudRate2, this.Remoto2);
                        }
                        v.DataContext = this;
                        v.ShowDialog();
                    }, (para) =>
                    {
                        return true;
                    });
                }
                return portOpenCommand;
            }
        }

        /// <summary>
        /// Copies the device held by a PortSettingView into Remoto1 or Remoto2 according to its
        /// Number, and unsubscribes itself from the view's Closed event.
        /// </summary>
        private void v_Closed(object sender, EventArgs e)
        {
            PortSettingView v = sender as PortSettingView;
            v.Closed -= v_Closed;
            if (v.Number == 1)
            {
                this.Remoto1 = v.Remoto;
            }
            else if (v.Number == 2)
            {
                this.Remoto2 = v.Remoto;
            }
        }

        ICommand portCloseCommand;
        /// <summary>
        /// Enabled only for a port whose device exists and is open. Executing closes it and sets
        /// the field to null, so Open and Start skip that port until a device is assigned again.
        /// When both fields hold one shared device, closing either closes the shared port.
        /// </summary>
        public ICommand PortCloseCommand
        {
            get
            {
                if (portCloseCommand == null)
                {
                    portCloseCommand = new RelayCommand<string>((para) =>
                    {
                        int i = int.Parse(para.ToString());

                        if (i == 1)
                        {
                            this.Remoto1.Close();
                            this.Remoto1 = null;
                        }
                        else if (i == 2)
                        {
                            this.Remoto2.Close();
                            this.Remoto2 = null;
                        }
                    }, (para) =>
                    {
                        int i = int.Parse(para.ToString());
                        if (i == 1)
                        {
                            return this.Remoto1 != null && this.Remoto1.IsOpened;
                        }
                        else if (i == 2)
                        {
                            return this.Remoto2 != null && this.Remoto2.IsOpened;
                        }
                        return false;
                    });
                }
                return portCloseCommand;
            }
        }

        private ICommand _selectDeviceCommand;
        /// <summary>
        /// Enabled only for a non-null device other than the current one; the selection replaces
        /// Remoto1.
        /// </summary>
        public ICommand SelectDeviceCommand
        {
            get
            {
                return this._selectDeviceCommand
                    ?? (this._selectDeviceCommand = new RelayCommand<RemoteDeviceSerial>(parameter =>
                           {
                               this.SelectedDevice = parameter;
                           }, parameter =>
                            {
                                return parameter != null && !parameter.Equals(this.SelectedDevice);
                            }));
            }
        }

        private ICommand _popoutWindowCommand;
        /// <summary>
        /// Opens a non-modal window for the selected device and copies this view's device list and
        /// language into the view model read from that window's DataContext.
        /// </summary>
        public ICommand PopoutWindowCommand
        {
            get
            {
                return this._popoutWindowCommand 
                    ?? (this._popoutWindowCommand = new RelayCommand(() =>
                       {
                           SerialComToolWindow w = new SerialComToolWindow(this.SelectedDevice, false)
                           {
                               Title = "SerialComTool",
                               Icon = GetCurrentIcon(),
                           };
                           SerialComToolViewModel vm = w.DataContext as SerialComToolViewModel;
                           vm.RemoteDevices = this.RemoteDevices; 
                           vm.Lang = this.Lang;
                           w.Show();
                       }, () =>
                       {
                           return true;
                       }));
            }
        }
        /// <summary>
        /// Builds a WPF image from the running executable's associated icon; the System.Drawing
        /// icon is disposed when the using block ends.
        /// </summary>
        private ImageSource GetCurrentIcon()
        {
            using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(Process.GetCurrentProcess().MainModule.FileName))
            {
                return Imaging.CreateBitmapSourceFromHIcon(
                                            icon.Handle,
                                            Int32Rect.Empty,
                                            BitmapSizeOptions.FromEmptyOptions());
            }
        }

        /// <summary>
        /// Re-opens each present device that is closed; StartCommand calls this before a run.
        /// </summary>
        public void Open()
        {
            if (Remoto1 != null && !Remoto1.IsOpened)
            {
                Remoto1.ReOpen();
            }

            if (Remoto2 != null && !Remoto2.IsOpened)
            {
                Remoto2.ReOpen();
            }
        }

        /// <summary>
        /// Closes each present device that is open but leaves the fields set, unlike
        /// PortCloseCommand.
        /// </summary>
        public void Close()
        {
            if (Remoto1 != null && Remoto1.IsOpened)
            {
                Remoto1.Close();
            }

            if (Remoto2 != null && Remoto2.IsOpened)
            {
                Remoto2.Close();
            }
        }


        /// <summary>
        /// Reports only on the first device; Remoto2's state is not considered.
        /// </summary>
        public bool CheckConnection()
        {
            bool isOpen = false;
            if (Remoto1 != null && Remoto1.IsOpened)
            {
                isOpen = true;
            }
            return isOpen;
        }

        private static readonly char DSC = Path.DirectorySeparatorChar;
    }
}
