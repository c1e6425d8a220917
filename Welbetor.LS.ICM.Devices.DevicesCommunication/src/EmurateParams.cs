/*
 * Holds the mutable state of an emulated device so it can be read and changed through properties
 * and saved with XmlSerializer: status flags, stage and Z positions, an error switch and code, a
 * water level, autofocus results, a command table and a list of SI types. ZMMove and ZMMoveRel
 * update the Z position from text parameters. Commands is the serialized form of the command
 * table, and RegisterCommands rebuilds the keyed lookup from it, so it has to be called again
 * after loading. Reading WaterLevel_mv changes its value, so every read drifts it, including the
 * read the serializer makes.
 */
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;

	[Serializable]
	public class EmurateParams
	{
		private bool isInterlocked;
		private bool isAttachmentUnloaded;
		private bool isDoorOpened;
		private bool isDisConnected;

		private int siTypeNum;
		/// <summary>
		/// These initial values apply to every instance made by the constructor, including one made
		/// by XmlSerializer before it fills in the saved values.
		/// </summary>
		private double siOffset = 0.5;
		private int siTblType = 1;
		/// <summary>
		/// Stage positions are kept as text and are not parsed anywhere in this class.
		/// </summary>
		private string stagePositionStrX = "680000";
		private string stagePositionStrY = "490000";
		private int zPosition_pulse = 0;
		private bool returnsError;
		private int errorCode = 30108;
		private float waterLevel_mv = 2400;
		private bool isWaterSupplyMode;
		private int afPeakNum = 0;
		private int afResultPulse = 240000;
		private int afResultIntensity = 30000;
		/// <summary>
		/// Starts empty, so CommandDictionary is never null before RegisterCommands, while commands
		/// and siTypes stay null until something sets them.
		/// </summary>
		private Dictionary<string, ICmdResAct> commandDictionary = new Dictionary<string, ICmdResAct>();
		private List<CmdResAct> commands;
		private List<SiType> siTypes;
		private int msRevolverPos = 1;
		private decimal co2Concentration_pct = 5.1m;

		public EmurateParams() { }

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

		public int SITypeNum
		{
			get
			{
				return this.siTypeNum;
			}
			set
			{
				this.siTypeNum = value;
			}
		}
		public double SIOffset
		{
			get
			{
				return this.siOffset;
			}
			set
			{
				this.siOffset = value;
			}
		}
		public int SITblType
		{
			get
			{
				return this.siTblType;
			}
			set
			{
				this.siTblType = value;
			}
		}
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

		public void ZMMove(string prm)
		{
			// int.Parse throws on null or non-integer text, and then the position is left
			// unchanged.
			int i = int.Parse(prm);
			ZPosition_pulse = i;
		}
		public void ZMMoveRel(string prm)
		{
			int i = int.Parse(prm);
			// Relative move: with the position at 1000, a parameter of "-250" leaves it at 750.
			ZPosition_pulse += i;
		}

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

		public float WaterLevel_mv
		{
			get
			{
				// Each read moves the level by one before returning it: starting at 2400 and not
				// in supply mode, the first read returns 2399 and the second 2398.
				this.waterLevel_mv += this.isWaterSupplyMode ? 1 : -1;
				return this.waterLevel_mv;
			}
			set
			{
				this.waterLevel_mv = value;
			}
		}
		public bool IsWaterSupplyMode
		{
			get
			{
				return this.isWaterSupplyMode;
			}
			set
			{
				this.isWaterSupplyMode = value;
			}
		}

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
		public int AFResultIntensity
		{
			get
			{
				return this.afResultIntensity;
			}
			set
			{
				this.afResultIntensity = value;
			}
		}
		public int AFPeakNum
		{
			get
			{
				return this.afPeakNum;
			}
			set
			{
				this.afPeakNum = value;
			}
		}

		/// <summary>
		/// XmlSerializer cannot handle Dictionary, so only Commands is saved; after loading, this
		/// is the empty dictionary from the field initializer until RegisterCommands fills it.
		/// </summary>
		[XmlIgnore]
		public Dictionary<string, ICmdResAct> CommandDictionary
		{
			get
			{
				return this.commandDictionary;
			}
			// Replacing the dictionary here does not touch Commands, so the two can drift apart.
			set
			{
				this.commandDictionary = value;
			}
		}
		public List<CmdResAct> Commands
		{
			get
			{
				return this.commands;
			}
			set
			{
				this.commands = value;
			}
		}
		public void RegisterCommands(List<CmdResAct> commands)
		{
			// Keeps the same list reference the caller passed in, so later changes to that list
			// show through Commands but not in the dictionary.
			Commands = commands;
			// A fresh dictionary drops entries from any earlier registration.
			this.commandDictionary = new Dictionary<string, ICmdResAct>();
			foreach (var cr in commands)
			{
				// Keyed by MatchStr through the indexer, so when two entries share a MatchStr the
				// later one wins, and a null MatchStr throws.
				this.commandDictionary[cr.MatchStr] = cr;
			}
		}

		public List<SiType> SiTypes
		{
			get
			{
				return this.siTypes;
			}
			set
			{
				this.siTypes = value;
			}
		}
		/// <summary>
		/// Builds a new list on each call and does not assign SiTypes itself; numbers run 0 to 11,
		/// then 100 and 101, and some names span two lines through Environment.NewLine.
		/// </summary>
		internal static List<SiType> GenDefSiTypes()
		{
			return new List<SiType>
			{
				new SiType { Num = 0, Name = "Dish1" },
				new SiType { Num = 1, Name = "Dish3" },
				new SiType { Num = 2, Name = "PreparedSlide1" },
				new SiType { Num = 3, Name = "PreparedSlide3" },
				new SiType { Num = 4, Name = "WellPlate96" },
				new SiType { Num = 5, Name = "ChamberedSlide" },
				new SiType { Num = 6, Name = "ChamberedWellPlate" },
				new SiType { Num = 7, Name = "Dish1R2" },
				new SiType { Num = 8, Name = "PreparedSlide1R2;" + Environment.NewLine + "(Slide Length Adjustable)" },
				new SiType { Num = 9, Name = "LowTemperatureDish1" },
				new SiType { Num = 10, Name = "CoverGlassChamber" },
				new SiType { Num = 11, Name = "PreparedSlide1R3" },
				new SiType { Num = 100, Name = "JIG" + Environment.NewLine + "(XY Center Z Origin)" },
				new SiType { Num = 101, Name = "JIG" + Environment.NewLine + "(Shading Measurement)" },
			};
		}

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
	}
}
