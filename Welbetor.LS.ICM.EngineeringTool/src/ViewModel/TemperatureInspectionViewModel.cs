/*
 * Runs a temperature inspection through TemperatureInspectionModel and turns its result into the
 * Decision text shown by the view. The run happens on a thread-pool task while the UI thread keeps
 * the menus locked. The Stop command calls into the same model during a run, and the Read command
 * loads a saved CSV to redraw the chart and judge it. The view must assign InitChart before either
 * command runs, because both call it without a null check. Open, Close and CheckConnection manage
 * the serial device held by the model's device manager.
 */
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Threading.Tasks;

using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class TemperatureInspectionViewModel : ViewModelBase, IComPortChangable
    {

        /// <summary>
        /// Defaults to the user's desktop. The setter raises a change notification so that bound
        /// views pick up a new folder.
        /// </summary>
        private string saveAsDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        /// <summary>
        /// Shows "--" until the first run or read replaces it.
        /// </summary>
        private string decision = "--";

        private RelayCommand runTemperatureInspection;
        private RelayCommand stopTemperatureInspection;
        private RelayCommand readTemperatureInspection;

        /// <summary>
        /// Supplied by the view and invoked before each inspection run and each CSV read.
        /// </summary>
        public System.Action InitChart { get; set; }        
        public System.Action<System.Collections.Generic.List<System.Windows.Forms.DataVisualization.Charting.Series>> UpdateChartReadingCSV { get; set; }

        public TemperatureInspectionModel TemperatureInspectionModel { get; set; }
        public string SaveAsDirectory
        {
            get { return saveAsDirectory; }
            set
            {
                this.saveAsDirectory = value;
                this.RaisePropertyChanged("SaveAsDirectory");
            }
        }
        public string Decision
        {
            get { return decision; }
            set
            {
                this.decision = value;
                this.RaisePropertyChanged("Decision");
            }
        }

        /// <summary>
        /// Built on first access and cached, so every binding shares one command instance. Its
        /// CanExecute always returns true.
        /// </summary>
        public RelayCommand RunTemperatureInspection
        {
            get
            {
                if (runTemperatureInspection == null)
                {
                    runTemperatureInspection = new RelayCommand(async () =>
                    {
                        // Menus stay locked until the run finishes, and are released however it
                        // ends, also when InitChart or StartInspection throws.
                        EngineeringToolViewModel.Current.LockMenuItem();
                        try
                        {
                            // Set before the await so that the view shows the run as in progress
                            // while the model works.
                            this.Decision = "RUN";

                            this.InitChart();

                            // StartInspection runs on the thread pool to keep the UI responsive.
                            // The await resumes on the captured UI context, so the Decision
                            // assignments below update the view on its own thread.
                            var result = await Task.Run<TemperatureInspectionResult>(() => TemperatureInspectionModel.StartInspection());

                            // Each known result maps to its own message. Any value not listed here
                            // falls through to "NG ".
                            if (result == TemperatureInspectionResult.OK)
                            {
                                this.Decision = "OK";
                            }
                            else if (result == TemperatureInspectionResult.UserStop)
                            {
                                this.Decision = "USER STOP";
                            }
                            else if (result == TemperatureInspectionResult.NG_FIRST)
                            {
                                this.Decision = "NG FIRST STAGE";
                            }
                            else if (result == TemperatureInspectionResult.NG_SECOND)
                            {
                                this.Decision = "NG SECOND STAGE";
                            }
                            else if (result == TemperatureInspectionResult.Exception)
                            {
                                this.Decision = "NG Firmware Error";
                            }
                            else if (result == TemperatureInspectionResult.Error)
                            {
                                this.Decision = "NG Temperature Error";
                            }
                            else
                            {
                                this.Decision = "NG ";
                            }
                        }
                        finally
                        {
                            EngineeringToolViewModel.Current.ReleaseMenuItem();
                        }
                    }, () => true);
                }
                return runTemperatureInspection;
            }
        }

        /// <summary>
        /// Calls StopInspection directly on the UI thread, while StartInspection may still be
        /// running on the pool thread started by the Run command.
        /// </summary>
        public RelayCommand StopTemperatureInspection
        {
            get
            {
                if (stopTemperatureInspection == null)
                {
                    stopTemperatureInspection = new RelayCommand(
                        () =>
                        {
                            TemperatureInspectionModel.StopInspection();
                        }, () => true);
                }
                return stopTemperatureInspection;
            }
        }


        public RelayCommand ReadTemperatureInspection
        {
            get
            {
                if (readTemperatureInspection == null)
                {
                    readTemperatureInspection = new RelayCommand(
                        () =>
                        {
                            // csvファイルを開いて表示する
                            System.Windows.Forms.OpenFileDialog openFileDialog = new OpenFileDialog();
                            openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                            openFileDialog.Filter = "CSVファイル(*.CSV;*.csv)|*.CSVl;*.csv";

                            // A cancelled dialog leaves both the chart and Decision untouched.
                            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                try
                                {
                                    this.InitChart();

                                    // A true result from the model shows "OK" and a false result
                                    // shows "NG". An exception from InitChart or from reading the
                                    // file is caught below and shown as "Read_Error" instead of
                                    // propagating.
                                    if (TemperatureInspectionModel.ReadCSVAndShowDicision(openFileDialog.FileName))
                                    {
                                        this.Decision = "OK";
                                    }
                                    else
                                    {
                                        this.Decision = "NG";
                                    }
                                }
                                catch
                                {
                                    this.Decision = "Read_Error";
                                }
                            }
                        }, () => true);
                }
                return readTemperatureInspection;
            }
        }

        /// <summary>
        /// All device access in this class goes through the model's DeviceManager, built from the
        /// device passed here.
        /// </summary>
        public TemperatureInspectionViewModel(IDeviceManageable device)
        {
            TemperatureInspectionModel = new TemperatureInspectionModel(device);
        }

        /// <summary>
        /// Reopens the remote device only when it is not already open, so calling this again while
        /// connected does nothing.
        /// </summary>
        public void Open()
        {
            if (!TemperatureInspectionModel.DeviceManager.RemoteDevice.IsOpened)
            {
                TemperatureInspectionModel.DeviceManager.RemoteDevice.ReOpen();
            }
        }

        /// <summary>
        /// Closes only an open device, so repeated calls are harmless.
        /// </summary>
        public void Close()
        {
            if (TemperatureInspectionModel.DeviceManager.RemoteDevice.IsOpened)
            {
                TemperatureInspectionModel.DeviceManager.RemoteDevice.Close();
            }
        }

        /// <summary>
        /// Pairs the model's remote device with a GetSystemVersion request as the test exchange.
        /// The return value is exactly the checker's verdict on that attempt.
        /// </summary>
        public bool CheckConnection()
        {
            var comPortChecker = new ComPortChecker();

            comPortChecker.SerialDevice = TemperatureInspectionModel.DeviceManager.RemoteDevice;
            comPortChecker.TryCommunication = () => TemperatureInspectionModel.DeviceManager.DeviceUtility.GetSystemVersion();

            if (comPortChecker.CheckConnection())
            {
                return true;
            }
            return false;
        }
    }
}
