/*
 * Holds the firmware writing tool settings: one BoardData per board type (main, gas mixer and sub
 * boards), the write program and debug objects, and the port detection values. Load and Save both
 * go through Util.Serializer, and each first sets that serializer's static DefaultPath to the
 * given folder, so the folder is shared state between calls. A loaded or generated setting is
 * passed through SetDefault, which resets result text and program/parameter selections on the
 * board rows. GenDefault builds a complete starter setting with fixed file names for every board
 * row.
 */
using System;
using System.Linq;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    [Serializable]
    public class FirmWritingToolSetting
    {
        /// <summary>
        /// BOARDNAME is indexed by E_BoardType, so its order must match the enum from BDTYPE_Main
        /// up to BDTYPE_NUM. An enum member added without a name here makes the constructor throw
        /// IndexOutOfRangeException.
        /// </summary>
        private readonly string[] BOARDNAME = new string[] { "Main CPU", "GasMixer CPU", "SUB CPUs" };
        private FirmWriteProgram rfp;
        /// <summary>
        /// This is the default value of PortDetectKey until a setter or loaded data replaces it.
        /// </summary>
        private String portDetectKey = "RX USB Boot(CDC)";
        private int detectPortAlertMS = 3000;// ms
        /// <summary>
        /// Indexed by the int value of E_BoardType; MainBoard, GasBoard and SubBoard read and
        /// replace its elements.
        /// </summary>
        private BoardData[] board;

        public FirmWritingToolSetting()
        {
            // BDTYPE_NUM serves as the board count, so it must stay the last enum member, with
            // the values before it running from zero without gaps.
            board = new BoardData[(int)(E_BoardType.BDTYPE_NUM)];
            // Walks the enum by incrementing it, so every value from BDTYPE_Main up to just below
            // BDTYPE_NUM gets a BoardData named from BOARDNAME.
            for(E_BoardType boardtype=E_BoardType.BDTYPE_Main;boardtype< E_BoardType.BDTYPE_NUM;boardtype++)
            {
                // The BoardData constructor also gives each board an empty Data list, which
                // GenDefault later replaces.
                board[(int)boardtype] = new BoardData(boardtype, BOARDNAME[(int)boardtype]);
            }
            // RFP and FWDebug are therefore non-null on a new instance until a setter replaces
            // them.
            rfp = new FirmWriteProgram();
            this.FWDebug = new FWWriteDebug();
        }

        /// <summary>
        /// Returns null both when the serializer returns null and when it throws; a thrown
        /// exception is logged with the folder path first.
        /// </summary>
        public static FirmWritingToolSetting Load(string folderPath, bool isYMGMode)
        {
            // Load is static, so the folder must go into the serializer's static DefaultPath
            // before Load reads it.
            Util.Serializer<FirmWritingToolSetting>.DefaultPath = folderPath;
            FirmWritingToolSetting res = null;
            try
            {
                res = Util.Serializer<FirmWritingToolSetting>.Load();
                // SetDefault runs only after a successful load, so saved result text and
                // selections are never kept in a loaded setting.
                if (res != null) res.SetDefault(isYMGMode);
            }
            catch(Exception ex)
            {
                FrameWorkService.Provider.Current.WriteLog(new FrameWorkService.HandledException() { InnerException = ex, Information = "FirmWritingToolSettingのdeSerializeに失敗, "+ folderPath });
                return null;
            }
            return res;
        }
        /// <summary>
        /// Resets the first row of the main and gas boards and every sub-board row: results become
        /// "-", SelectedProgram becomes true, and SelectedParameter is true only for sub-board rows
        /// in YMG mode. A null or empty Data list is skipped, and main or gas rows after the first
        /// keep their values.
        /// </summary>
        public void SetDefault(bool isYMGMode)
        {
            
            if (MainBoard.Data!=null && 0<MainBoard.Data.Count)
            {
                MainBoard.Data[0].ResultProgram = "-";
                MainBoard.Data[0].ResultParameter = "-";
                MainBoard.Data[0].SelectedProgram = true;
                MainBoard.Data[0].SelectedParameter = false;
            }
            if (GasBoard.Data != null && 0 < GasBoard.Data.Count)
            {
                GasBoard.Data[0].ResultProgram = "-";
                GasBoard.Data[0].ResultParameter = "-";
                GasBoard.Data[0].SelectedProgram = true;
                GasBoard.Data[0].SelectedParameter = false;
            }
            if (SubBoard.Data != null)
            {
                for (int i=0; i < SubBoard.Data.Count; i++)
                {
                    SubBoard.Data[i].ResultProgram = "-";
                    SubBoard.Data[i].ResultParameter = "-";
                    SubBoard.Data[i].SelectedProgram = true;
                    SubBoard.Data[i].SelectedParameter = isYMGMode?true:false;
                }

            }


        }

        // 設定情報の保存.
        public void Save(string folderPath)
        {
            // subData is null when SubBoard.Data is null or empty.
            var subData = this.SubBoard.Data != null ? this.SubBoard.Data.FirstOrDefault() : null;

            // DefaultPath is static, so it must be set before the serializer is built, and it
            // stays set for any other user of Util.Serializer<FirmWritingToolSetting>.
            Util.Serializer<FirmWritingToolSetting>.DefaultPath = folderPath;

            Util.Serializer<FirmWritingToolSetting> serializer =
                new Util.Serializer<FirmWritingToolSetting>(this);

            // ファイルへ保存
            serializer.Save();

        }

        public FirmWriteProgram RFP
        {
            set { this.rfp = value; }
            get { return this.rfp; }
        }
        public String PortDetectKey
        {
            set { this.portDetectKey = value; }
            get { return this.portDetectKey; }
        }

        // ms
        public int DetectPortAlertMS
        {
            set { this.detectPortAlertMS = value; }
            get { return this.detectPortAlertMS; }
        }

        /// <summary>
        /// Each board property reads and writes the array slot for its enum value; a setter
        /// replaces the whole BoardData, including its BoardType and Name.
        /// </summary>
        public BoardData MainBoard
        {
            get { return board[(int)E_BoardType.BDTYPE_Main]; }
            set { this.board[(int)E_BoardType.BDTYPE_Main] = value; }
        }
        public BoardData GasBoard
        {
            get { return board[(int)E_BoardType.BDTYPE_Gas]; }
            set { this.board[(int)E_BoardType.BDTYPE_Gas] = value; }
        }
        public BoardData SubBoard
        {
            get { return board[(int)E_BoardType.BDTYPE_Sub]; }
            set { this.board[(int)E_BoardType.BDTYPE_Sub] = value; }
        }
        /// <summary>
        /// Any type other than Main or Gas, including BDTYPE_NUM, maps to SubBoard.
        /// </summary>
        public BoardData GetBoardData(E_BoardType boardType)
        {
            if (boardType == E_BoardType.BDTYPE_Main) return MainBoard;
            else if (E_BoardType.BDTYPE_Gas == boardType) return GasBoard;
            return SubBoard;
        }
        public FWWriteDebug FWDebug { get; set; }

        public static FirmWritingToolSetting GenDefault(bool isYMGMode)
        {
            // The nested MainBoard = { Data = ... } form sets Data on the BoardData the
            // constructor already created instead of replacing it, so the BoardType and Name set
            // by the constructor are kept.
            FirmWritingToolSetting self = new FirmWritingToolSetting
            {
                MainBoard = {
                Data =  new System.Collections.ObjectModel.ObservableCollection<ViewModel.BoardList>
                    {
                        new ViewModel.BoardList {
                            // The Main and GasMixer rows set only a program file; their
                            // MotParameterFile is null.
                            BoardName = "Main",
                            MotProgramFile = "CQMaster.mot",
                            MotParameterFile = null
                        },
                    }
                },
                GasBoard = {
                    Data = new System.Collections.ObjectModel.ObservableCollection<ViewModel.BoardList> {
                        new ViewModel.BoardList {
                            BoardName = "GasMixer",
                            MotProgramFile = "SS2KCO2.mot",
                            MotParameterFile = null
                        },
                    }
                },
                SubBoard = {
                    Data= new System.Collections.ObjectModel.ObservableCollection<ViewModel.BoardList>() { },
                }
                };
            #region motor
                // SubBoard rows are listed in channel order: seven motor controllers on channels 1
                // to 7 share one program file and each has its own parameter file, followed by
                // temperature controllers on channels 8 to 11 and 13.
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Motor 1",
                    MotProgramFile = "CQMotorController.mot",
                    MotParameterFile = @"CQMotorParameter\CQMotorParameter_MC01.mot",
                    Channel = 1,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Motor 2",
                    MotProgramFile = "CQMotorController.mot",
                    MotParameterFile = @"CQMotorParameter\CQMotorParameter_MC02.mot",
                    Channel = 2,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Motor 3",
                    MotProgramFile = "CQMotorController.mot",
                    MotParameterFile = @"CQMotorParameter\CQMotorParameter_MC03.mot",
                    Channel = 3,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Motor 4",
                    MotProgramFile = "CQMotorController.mot",
                    MotParameterFile = @"CQMotorParameter\CQMotorParameter_MC04.mot",
                    Channel = 4,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Motor 5",
                    MotProgramFile = "CQMotorController.mot",
                    MotParameterFile = @"CQMotorParameter\CQMotorParameter_MC05.mot",
                    Channel = 5,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Motor 6",
                    MotProgramFile = "CQMotorController.mot",
                    MotParameterFile = @"CQMotorParameter\CQMotorParameter_MC06.mot",
                    Channel = 6,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Motor 7",
                    MotProgramFile = "CQMotorController.mot",
                    MotParameterFile = @"CQMotorParameter\CQMotorParameter_MC07.mot",
                    Channel = 7,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Temperature 1",
                    MotProgramFile = "CQTemperatureController.mot",
                    MotParameterFile = @"CQTemperatureParameter\CQTemperatureParameter_TC01.mot",
                    Channel = 8,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Temperature 2",
                    MotProgramFile = "CQTemperatureController.mot",
                    MotParameterFile = @"CQTemperatureParameter\CQTemperatureParameter_TC02.mot",
                    Channel = 9,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Temperature 3",
                    MotProgramFile = "CQTemperatureController.mot",
                    MotParameterFile = @"CQTemperatureParameter\CQTemperatureParameter_TC03.mot",
                    Channel = 10,
                });
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Temperature 4",
                    MotProgramFile = "CQTemperatureController.mot",
                    MotParameterFile = @"CQTemperatureParameter\CQTemperatureParameter_TC04.mot",
                    Channel = 11,
                });
                // This row is named Temperature 6, uses the TC06 files and has channel 13; no row
                // uses channel 12.
                self.SubBoard.Data.Add(new ViewModel.BoardList
                {
                    BoardName = "Temperature 6",
                    MotProgramFile = "CQTemperatureController.mot",
                    MotParameterFile = @"CQTemperatureParameter\CQTemperatureParameter_TC06.mot",
                    Channel = 13,
                });
                #endregion

                // Applied last so the new rows get the same "-" results and selections as a loaded
                // setting.
                self.SetDefault(isYMGMode);
            return self;

        }
    }
}
