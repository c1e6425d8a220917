namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Xml.Serialization;

    /// <summary>
    /// emulator parameters
    /// </summary>
    [Serializable]
    public class ICMEmurateParams
    {
        /// <summary>
        /// Machine name for emurator
        /// </summary>
        private string machineName = "CQ1";

        /// <summary>
        /// gets or sets the machine name of Emurator.
        /// </summary>
        public string MachineName
        {
            get
            {
                return this.machineName;
            }

            set
            {
                this.machineName = value;
            }
        }

        /// <summary>
        /// Condition of PC to be right or left used.
        /// </summary>
        private bool isInterlocked = false;

        /// <summary>
        /// For environmental attachment not attached case with the attachment emulator of the advanced setting screen for debug
        /// </summary>
        private bool isAttachmentUnloaded = false;

        /// <summary>
        /// For non-environmental attachment attached the attachment emulator of the advanced setting screen for debug
        /// </summary>
        private bool isAdditionalAttachmentUnloaded = true;

        /// <summary>
        /// Condition of DoorOpen to be Open or Close.
        /// </summary>
        private bool isDoorOpened = false;

        /// <summary>
        /// Condition of First communication.
        /// </summary>
        private bool isDisConnected = false;

        /// <summary>
        /// AttachmentTypeNum for test S.I
        /// </summary>
        private int attachmentTypeNum = 0;

        /// <summary>
        /// AdditionalAttachmentTypeNum for test S.I
        /// </summary>
        private int additionalAttachmentTypeNum = 100000;

        /// <summary>
        /// offset of SI
        /// </summary>
        private double siOffset = 0.5;

        /// <summary>
        /// value of SI table type.
        /// </summary>
        private int siTblType = 1;

        /// <summary>
        /// Current X position of XY stage.
        /// </summary>
        private string stagePositionStrX = "680000";

        /// <summary>
        /// Current Y position of XY stage.
        /// </summary>
        private string stagePositionStrY = "490000";

        /// <summary>
        /// Current position of Z stage.
        /// </summary>
        private int zPosition_pulse = 0;

        /// <summary>
        /// The error pattern for exact failure test.
        /// </summary>
        private bool returnsError = false;

        /// <summary>
        /// the dummy error code for exact failure test.
        /// </summary>
        private int errorCode = 30108;

        /// <summary>
        /// the dummy AF result for exact failure test.
        /// </summary>
        private int afResultPulse = 240000;

        /// <summary>
        /// indicator color for test
        /// </summary>
        private IndicatorColor indicatorColor = IndicatorColor.Green;

        /// <summary>
        /// indicator glow pattern for test
        /// </summary>
        private IndicatorPattern indicatorPattern = IndicatorPattern.Blink2;

        /// <summary>
        /// command & response object.
        /// </summary>
        private Dictionary<string, ICmdResAct> commandDictionary = new Dictionary<string, ICmdResAct>();

        /// <summary>
        /// command ZMMove
        /// </summary>
        /// <param name="prm">param</param>
        public void ZMMove(string prm)
        {
            // int.Parse throws FormatException on a non-numeric parameter and OverflowException
            // outside the Int32 range, so a malformed command string aborts the move and leaves
            // the Z position unchanged.
            int pulse = int.Parse(prm);
            this.ZPosition_pulse = pulse;
        }

        /// <summary>
        /// command ZMMoveRel
        /// </summary>
        /// <param name="prm">param</param>
        public void ZMMoveRel(string prm)
        {
            int offset = int.Parse(prm);
            // Relative move adds the parsed offset to the current pulse; for example 1000 followed
            // by "-250" gives 750. The sum is unchecked, so it wraps if it exceeds the Int32
            // range.
            this.ZPosition_pulse += offset;
        }

        /// <summary>
        /// gets or sets and sets the state of InterLock.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is interlocked; otherwise, <c>false</c>.
        /// </value>
        public bool IsInterlocked
        {
            get
            {
                return this.isInterlocked;
            }

            set
            {
                this.isInterlocked = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is attachment unloaded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is attachment unloaded; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsAttachmentUnloaded
        {
            get
            {
                return this.isAttachmentUnloaded;
            }

            set
            {
                this.isAttachmentUnloaded = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is additional attachment unloaded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is attachment unloaded; otherwise, <c>false</c>.
        /// </value>
        public bool IsAdditionalAttachmentUnloaded
        {
            get
            {
                return this.isAdditionalAttachmentUnloaded;
            }

            set
            {
                this.isAdditionalAttachmentUnloaded = value;
            }
        }

        /// <summary>
        /// gets or sets and sets the state of Door Open.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is door open; otherwise, <c>false</c>.
        /// </value>
        public bool IsDoorOpened
        {
            get
            {
                return this.isDoorOpened;
            }

            set
            {
                this.isDoorOpened = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is disconnected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is disconnected; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisConnected
        {
            get
            {
                return this.isDisConnected;
            }

            set
            {
                this.isDisConnected = value;
            }
        }

        /// <summary>
        /// Gets or sets the S.I type number.
        /// </summary>
        /// <value>
        /// The Attachmenttype.
        /// </value>
        public int AttachmentTypeNum
        {
            get
            {
                return this.attachmentTypeNum;
            }

            set
            {
                this.attachmentTypeNum = value;
            }
        }

        /// <summary>
        /// Gets or sets the S.I type number.
        /// </summary>
        /// <value>
        /// The Additional Attachmenttype.
        /// </value>
        public int AdditionalAttachmentTypeNum
        {
            get { return this.additionalAttachmentTypeNum; }
            set { this.additionalAttachmentTypeNum = value; }
        }

        /// <summary>
        /// Get or set SI offset.
        /// </summary>
        /// <value>
        /// The si offset.
        /// </value>
        public double SIOffset
        {
            get { return this.siOffset; }
            set { this.siOffset = value; }
        }

        /// <summary>
        /// Get or set SI Table Type.
        /// </summary>
        /// <value>
        /// The si tblType.
        /// </value>
        public int SITblType
        {
            get { return this.siTblType; }
            set { this.siTblType = value; }
        }

        /// <summary>
        /// Gets or sets the current X position of XY stage.
        /// </summary>
        /// <value>
        /// The stage position STR X.
        /// </value>
        public string StagePositionStrX
        {
            get
            {
                return this.stagePositionStrX;
            }

            set
            {
                this.stagePositionStrX = value;
            }
        }

        /// <summary>
        /// Gets or sets the current Y position of XY stage.
        /// </summary>
        /// <value>
        /// The stage position STR Y.
        /// </value>
        public string StagePositionStrY
        {
            get
            {
                return this.stagePositionStrY;
            }

            set
            {
                this.stagePositionStrY = value;
            }
        }

        /// <summary>
        /// Gets or sets the x position pulse.
        /// </summary>
        /// <value>
        /// The stage position x pos.
        /// </value>
        public int StagePositionXPos { get; set; }

        /// <summary>
        /// Gets or sets the y position pulse.
        /// </summary>
        /// <value>
        /// The stage position y pos.
        /// </value>
        public int StagePositionYPos { get; set; }

        /// <summary>
        /// Current Z position pulse.
        /// </summary>
        public int ZPosition_pulse
        {
            get
            {
                return this.zPosition_pulse;
            }

            set
            {
                this.zPosition_pulse = value;
            }
        }

        /// <summary>
        /// Current Z position mm.
        /// </summary>
        public int ZPosition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [returns error].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [returns error]; otherwise, <c>false</c>.
        /// </value>
        public bool ReturnsError
        {
            get
            {
                return this.returnsError;
            }

            set
            {
                this.returnsError = value;
            }
        }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public int ErrorCode
        {
            get
            {
                return this.errorCode;
            }

            set
            {
                this.errorCode = value;
            }
        }

        /// <summary>
        /// Gets or sets the af result pulse.
        /// </summary>
        /// <value>
        /// The af result pulse.
        /// </value>
        public int AFResultPulse
        {
            get
            {
                return this.afResultPulse;
            }

            set
            {
                this.afResultPulse = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the indicator.
        /// </summary>
        /// <value>
        /// The color of the indicator.
        /// </value>
        public IndicatorColor IndicatorColor
        {
            get
            {
                return this.indicatorColor;
            }

            set
            {
                this.indicatorColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the indicator pattern.
        /// </summary>
        /// <value>
        /// The indicator pattern.
        /// </value>
        public IndicatorPattern IndicatorPattern
        {
            get
            {
                return this.indicatorPattern;
            }

            set
            {
                this.indicatorPattern = value;
            }
        }

        /// <summary>
        /// Gets or sets the command dictionary.
        /// </summary>
        /// <value>
        /// The command dictionary.
        /// </value>
        [XmlIgnore]
        public Dictionary<string, ICmdResAct> CommandDictionary
        {
            get
            {
                return this.commandDictionary;
            }

            set
            {
                this.commandDictionary = value;
            }
        }

        /// <summary>
        /// Gets or sets the commands.
        /// </summary>
        /// <value>
        /// The commands.
        /// </value>
        public List<CmdResAct> Commands { get; set; }

        /// <summary>
        /// Registers the commands.
        /// </summary>
        /// <param name="commands">The commands.</param>
        public void RegisterCommands(List<CmdResAct> commands)
        {
            // The list is kept as given so it can be serialized, while the dictionary serves
            // lookups and is marked XmlIgnore, so after deserialization it has to be rebuilt by
            // calling this method again.
            this.Commands = commands;
            // A fresh dictionary is created rather than cleared, so a caller still holding the old
            // one through CommandDictionary does not see the new registrations.
            this.commandDictionary = new Dictionary<string, ICmdResAct>();
            foreach (CmdResAct command in commands)
            {
                // Indexer assignment rather than Add, so entries with a duplicate MatchStr do not
                // throw; the last one in the list wins. A null MatchStr throws
                // ArgumentNullException.
                this.commandDictionary[command.MatchStr] = command;
            }
        }

        /// <summary>
        /// Gets or sets the attachment types.
        /// </summary>
        /// <value>
        /// The attachment types.
        /// </value>
        public List<SiType> AttachmentTypes { get; set; }

        /// <summary>
        /// Gets or sets the additional attachment types.
        /// </summary>
        /// <value>
        /// The additional attachment types.
        /// </value>
        public List<SiType> AdditionalAttachmentTypes { get; set; }

        /// <summary>
        /// Gets or sets the laser states.
        /// </summary>
        /// <value>
        /// The laser states.
        /// </value>
        public List<LaserState> LaserStates { get; set; }

        /// <summary>
        /// Gens the def laser states.
        /// </summary>
        /// <returns>default value of LaserState</returns>
        internal static List<LaserState> GenDefLaserStates()
        {
            List<LaserState> laserStates = new List<LaserState>();
            // Channels are numbered 1 to 4, and each channel number selects its own thresholds and
            // calibration file in GenDefLaserState.
            for (int channelNumber = 1; channelNumber <= 4; channelNumber++)
            {
                laserStates.Add(GenDefLaserState(channelNumber));
            }

            return laserStates;
        }

        /// <summary>
        /// Gens the def laser state.
        /// </summary>
        /// <param name="channelNumber">laser number.</param>
        /// <returns>default value of LaserState</returns>
        private static LaserState GenDefLaserState(int channelNumber)
        {
            // These thresholds are only the fallback for a channel number with no case below;
            // channels 1 to 4 overwrite them.
            LaserState laserState = new LaserState
            {
                ChannelNumber = channelNumber,
                Intensity_percent = 0,
                ThreshHi = 0xFFF,
                ThreshLo = 0,
                TestSamplingData = new List<LaserState.DacMonitor>()
            };
            Func<string, double[]> ts = path =>
            {
                // Every call reads the embedded resource again; nothing is cached between channels
                // or between calls.
                List<string> lines = GetStringFromUri(new Uri(MacroResourcesPath + path, UriKind.Relative));

                // The first non-empty line is treated as a header and skipped, so the array holds
                // one value per data line. A resource with no non-empty lines gives a length of -1
                // and throws OverflowException.
                double[] das = new double[lines.Count() - 1];

                for (int i = 1, j = 0; i < lines.Count(); i++, j++)
                {
                    double da = 0;
                    // The third comma-separated column is read as the power value. If that field
                    // does not parse, TryParse leaves 0 in the array and nothing fails. A line
                    // with fewer than three columns throws IndexOutOfRangeException.
                    double.TryParse(lines[i].Split(',')[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out da);
                    das[j] = da;
                }

                return das;
            };

            // Starts empty so a channel number outside 1 to 4 gets no sampling data rather than
            // failing.
            double[] tsdas = new double[] { };
            switch (channelNumber)
            {
                case 1:
                    ////37[mW@100%]
                    laserState.ThreshHi = 1303;
                    laserState.ThreshLo = 489;
                    tsdas = ts("20140331T103143_EngineeringTool_405nm.csv");
                    break;
                case 2:
                    ////30[mW@100%]
                    laserState.ThreshHi = 1553;
                    laserState.ThreshLo = 539;
                    tsdas = ts("20140331T103305_EngineeringTool_488nm.csv");
                    break;
                case 3:
                    ////50[mW@100%]
                    laserState.ThreshHi = 1966;
                    laserState.ThreshLo = 535;
                    tsdas = ts("20140331T103423_EngineeringTool_561nm.csv");
                    break;
                case 4:
                    ////50[mW@100%]
                    laserState.ThreshHi = 2187;
                    laserState.ThreshLo = 496;
                    tsdas = ts("20140331T103537_EngineeringTool_640nm.csv");
                    break;
                default:
                    break;
            }

            // The row index is used as the intensity percent, so row k of the file pairs with the
            // DAC value computed at k percent. A file with 101 data rows covers 0 to 100 percent.
            for (int pwr = 0; pwr < tsdas.Length; pwr++)
            {
                // CalcDacVal reads Intensity_percent, which is why the intensity is set before
                // each call rather than passed in.
                laserState.Intensity_percent = pwr;
                laserState.TestSamplingData.Add(new LaserState.DacMonitor
                {
                    Dac_adu = laserState.CalcDacVal(),
                    Power_mw = tsdas[pwr],
                });
            }

            // Restores the 0 percent start value that the loop overwrote, so the returned state
            // does not report the last sampled intensity.
            laserState.Intensity_percent = 0;
            return laserState;
        }

        /// <summary>
        /// Macro resources path.
        /// </summary>
        private static string MacroResourcesPath
        {
            get
            {
                string separator = "/";
                // The first comma-separated part of the assembly full name is the simple name,
                // which gives a pack-style path of the form "/Name;component/Resources/".
                string assemblyName = Assembly.GetExecutingAssembly().FullName.Split(',').First();
                return separator + assemblyName + ";component" + separator + "Resources" + separator;
            }
        }

        /// <summary>
        /// Gets the string from URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>the non-empty lines of the resource.</returns>
        private static List<string> GetStringFromUri(Uri uri)
        {
            List<string> lines = new List<string>();
            // Application.GetResourceStream returns null when the resource is not found, so a
            // missing file ends here in a NullReferenceException rather than an empty list.
            using (Stream stream = Application.GetResourceStream(uri).Stream)
            {
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Blank lines are dropped, so a trailing empty line in a file does not add
                        // a zero entry to the curve.
                        if (line.Length > 0)
                        {
                            lines.Add(line);
                        }
                    }
                }
            }

            return lines;
        }

        /// <summary>
        /// Gens the def attachment type.
        /// </summary>
        /// <returns>default value of SiType</returns>
        internal static List<SiType> GenDefAttachmentTypes()
        {
            return new List<SiType>
            {
                new SiType
                {
                    // The numbers act as keys that AttachmentTypeNum is expected to match; the
                    // default of 0 there corresponds to this first entry.
                    Num = 0,
                    Name = "Environmental Attachment",
                },

                new SiType
                {
                    Num = 1,
                    Name = "Non-environmental Attachment",
                },
            };
        }

        /// <summary>
        /// Gens the def additional attachment type.
        /// </summary>
        /// <returns>default value of SiType</returns>
        internal static List<SiType> GenDefAdditionalAttachmentTypes()
        {
            return new List<SiType>
            {
                new SiType
                {
                    // The default AdditionalAttachmentTypeNum of 100000 corresponds to this first
                    // entry. The numbers are not in ascending order; the last entry comes after
                    // its neighbours numerically.
                    Num = 100000,
                    Name = "3 Dish",
                },

                new SiType
                {
                    Num = 100001,
                    Name = "4 Slide",
                },

                new SiType
                {
                    Num = 100010,
                    Name = "CoverGlassChamber",
                },

                new SiType
                {
                    Num = 100011,
                    Name = "Dish60mm",
                },

                new SiType
                {
                    Num = 100100,
                    Name = "3 Dish (SS2000)",
                },

                new SiType
                {
                    Num = 100101,
                    Name = "Cleaning",
                },

                new SiType
                {
                    Num = 111101,
                    Name = "Calibration Jig",
                },

                new SiType
                {
                    Num = 111110,
                    Name = "Power Meter Jig",
                },

                new SiType
                {
                    Num = 111111,
                    Name = "Adjustment Jig",
                },

                new SiType
                {
                    Num = 111100,
                    Name = "Adjustment Jig (CQV)",
                },
            };
        }

        /// <summary>
        /// gets or sets MS revolver poisiton.
        /// </summary>
        /// <value>
        ///  The MS revolver position.
        /// </value>
        public int MSRevolverPos
        {
            get
            {
                return this.msRevolverPos;
            }

            set
            {
                this.msRevolverPos = value;
            }
        }

        /// <summary>
        /// Current MS revolver poisiton.
        /// </summary>
        private int msRevolverPos = 1; // 1 : A position, 2: B position, 3: Z position.

        /// <summary>
        /// gets or sets the CO2 concentration
        /// </summary>
        /// <value>
        /// The  CO2 concentration percentage.
        /// </value>
        public decimal Co2Concentration_pct
        {
            get
            {
                return this.co2Concentration_pct;
            }

            set
            {
                this.co2Concentration_pct = value;
            }
        }

        /// <summary>
        /// Current CO2 concentration
        /// </summary>
        private decimal co2Concentration_pct = 5.1m; // 5.1 default;
    }
}
