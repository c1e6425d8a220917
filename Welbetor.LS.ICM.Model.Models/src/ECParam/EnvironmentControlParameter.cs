/*
 * Holds the environment-control settings of one parameter file: a header of format, cover,
 * attachment and table type, a list of temperature tables, and the one table currently selected.
 * CreateInstance reads this from an XML element, and GetXElement writes the same attributes and
 * table elements back, using XMLUtil.GetName so attribute names match the property names on both
 * sides. After loading, SetDefaultParameter must pick SelectedTemperatureTable before any accessor
 * property is read, because every accessor reads that table. The accessor properties wrap the
 * selected table's values into setting items with captions and units for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Welbetor.LS.ICM.Model.Models.ECParam
{
	using System.Linq.Expressions;
	using System.Xml.Linq;
	using global::Welbetor.LS.ICM.Models.ModelData.Primitive;
	using global::Welbetor.LS.ICM.Util;

	/// <summary>
	/// Implements IEnvironmentControlParameterAccessor through the properties in the accessor
	/// region, all of which read SelectedTemperatureTable.
	/// </summary>
	public class EnvironmentControlParameter : IEnvironmentControlParameterAccessor
	{
		/// <summary>
		/// Current Version of EnvironmentControlParameterModel
		/// </summary>
		public const int current_version = 2;

		/// <summary>
		/// 第一個版本，若是第一版本則ParameterSettin不會有Version的屬性
		/// </summary>
		public const int version_1 = 1;

		#region public filed

		/// <summary>
		/// 每次有新的model被讀進來，就會自動回傳新的EnvironmentControlParameter物件
		/// </summary>
		public Action<EnvironmentControlParameter> EnvironmentControlParameterReloaded = arg => { };

		#endregion // End public field

		#region privte field

		/// <summary>
		/// EnvironmentControlParameter版本
		/// </summary>
		private int version = version_1;

		#endregion // End private field

		#region Serializeの対象として含めるパブリック プロパティ

		/// <summary>
		/// EnvironmentControlParameter版本
		/// </summary>
		public int Version
		{
			get { return version; }
			set { version = value; }
		}

		/// <summary>
		/// .cd33i或是.icmの存放路徑
		/// </summary>
		public string FilePath { get; set; }

		/// <summary>
		/// Beta or Release
		/// </summary>
		public EFormatType FormatType { get; set; }

		public ECoverType CoverType { get; set; }

		/// <summary>
		/// Theta Unit Type
		/// </summary>
		public int AttachmentType { get; set; }
		public int EnvironmentControlTableType { get; set; }

		private List<EnvironmentTable> temperatureTableList;

		/// <summary>
		/// 不包函其它防震台等顯微鏡本身固有的溫度控制table
		/// </summary>
		public List<EnvironmentTable> TemperatureTableList
		{
			get
			{
				// Created on first read, so readers such as SetDefaultParameter get an empty list
				// instead of null, even after the setter has stored null.
				if (temperatureTableList == null)
				{
					temperatureTableList = new List<EnvironmentTable>();
				}
				return temperatureTableList;
			}
			set { temperatureTableList = value; }
		}

		/// <summary>
		/// 現在選取的TemperatureTable，從ObjectiveLens 所以會即時 變動
		/// </summary>
		public EnvironmentTable SelectedTemperatureTable { get; set; }

		#endregion // End Serializeの対象として含めるパブリック プロパティ

		/// <summary>
		/// Temperature Control的table是否是屬於Incubator的版本
		/// </summary>
		public bool IsCQ1Incubator
		{
			get
			{
				// This check and IsSS2000Incubator both require cover type CQ1 and attachment type
				// 3000 or 3001. Only EnvironmentControlTableType tells them apart: it is 1 here
				// and 2 there.
				return (CoverType == ECoverType.CQ1
					&& (AttachmentType == 3000 || AttachmentType == 3001)
					&& EnvironmentControlTableType == 1);
			}
		}

		public bool IsSS2000Incubator
		{
			get
			{
				return (CoverType == ECoverType.CQ1
					&& (AttachmentType == 3000 || AttachmentType == 3001)
					&& EnvironmentControlTableType == 2);
			}
		}

		public bool IsSS2000Collection
		{
			get
			{
				// Unlike the two incubator checks, this one needs cover type SS2000 and attachment
				// type 1 or -1.
				return (CoverType == ECoverType.SS2000
				&& (AttachmentType == 1 || AttachmentType == -1)
				&& EnvironmentControlTableType == 1);
			}
		}

		public bool IsCQVIncubator
		{
			get
			{
				return (CoverType == ECoverType.CQ && AttachmentType == 4001 && EnvironmentControlTableType == 1);
			}
		}

		public void SetDefaultParameter()
		{
			// A single table is chosen whatever its stage-incubation flag.
			if (TemperatureTableList.Count == 1)
			{
				SelectedTemperatureTable = TemperatureTableList.Single();
			}
			else
			{
				// With several tables, a null IsStageIncubationEnabled counts as false, so the
				// chosen table is the one without stage incubation. Single throws if no table
				// qualifies (an empty list included) or if more than one does. For example, tables
				// flagged {true, null} select the null one.
				var stageIncubationEnabled = TemperatureTableList.Where(a => (a.IsStageIncubationEnabled ?? false) == false);
				SelectedTemperatureTable = stageIncubationEnabled.Single();
			}
		}
		#region Data IO

		/// <summary>
		/// Builds a minimal parameter with one table holding a default control board and empty
		/// calculator and estimator lists. Because the list has one entry, SetDefaultParameter
		/// selects it.
		/// </summary>
		public static EnvironmentControlParameter GenDefault()
		{
			var selectedTargetTemperatureCalculators = new List<TargetTemperatureCalculator>();
			var selectedSampleTemperatureEstimators = new List<SampleTemperatureEstimator>();
			var et = new EnvironmentTable()
			{
				TemperatureControllerBoard = TemperatureControlBoard.GenDefault(),
				TargetTemperatureCalculatorList = selectedTargetTemperatureCalculators,
				SampleTemperatureEstimatorList = selectedSampleTemperatureEstimators,
			};
			var temperatureTableList = new List<EnvironmentTable>();
			temperatureTableList.Add(et);
			return new EnvironmentControlParameter()
			{
				FormatType = EFormatType.Release,
				CoverType = ECoverType.BlueWhite,
				AttachmentType = -1,
				EnvironmentControlTableType = 0,//just has default table
				temperatureTableList = temperatureTableList
			};
		}

		public static EnvironmentControlParameter CreateInstance(XElement element, XNamespace ns)
		{
			EnvironmentControlParameter param = new EnvironmentControlParameter();
			XAttribute attribute = element.Attribute(ns + "Version");
			// Files without a Version attribute are read as version_1.
			param.Version = attribute != null ? (int)attribute : version_1;
			// Enum.Parse reads back the enum name that GetXElement writes. A missing attribute
			// makes .Value throw, and an unknown name makes Enum.Parse throw ArgumentException.
			param.FormatType = (EFormatType)Enum.Parse(typeof(EFormatType), element.Attribute(ns + XMLUtil.GetName(() => param.FormatType)).Value);
			param.CoverType = (ECoverType)Enum.Parse(typeof(ECoverType), element.Attribute(ns + XMLUtil.GetName(() => param.CoverType)).Value);
			// The explicit int conversion of XAttribute throws when the attribute is missing,
			// since here there is no fallback as there is for Version.
			param.AttachmentType = (int)element.Attribute(ns + XMLUtil.GetName(() => param.AttachmentType));
			param.EnvironmentControlTableType = (int)element.Attribute(ns + XMLUtil.GetName(() => param.EnvironmentControlTableType));

			var temperatureControlTableElements = element.Elements(ns + EnvironmentTable.ClassName);

			// Only child elements named EnvironmentTable.ClassName become tables.
			// SelectedTemperatureTable stays null until SetDefaultParameter runs.
			param.temperatureTableList = EnvironmentTable.CreateInstances(temperatureControlTableElements, ns);

			return param;
		}

		public XElement GetXElement(XNamespace ns)
		{
			var xe = new XElement(ns + "EnvironmentControlParameter");
			// Declares the icm prefix for the schema namespace, so the serialized XML uses that
			// prefix instead of a generated one.
			xe.SetAttributeValue(XNamespace.Xmlns + "icm", "http://www.icm-schema.example/LSC/ICMSchema/1.0");
			// Version is always written, so a file first read as version_1 without the attribute
			// is saved with Version set explicitly to 1.
			xe.SetAttributeValue(ns + XMLUtil.GetName(() => this.Version), this.Version);
			// SetAttributeValue writes the enum's name, which CreateInstance parses back with
			// Enum.Parse.
			xe.SetAttributeValue(ns + XMLUtil.GetName(() => this.FormatType), FormatType);
			xe.SetAttributeValue(ns + XMLUtil.GetName(() => this.CoverType), CoverType);
			xe.SetAttributeValue(ns + XMLUtil.GetName(() => this.AttachmentType), AttachmentType);
			xe.SetAttributeValue(ns + XMLUtil.GetName(() => this.EnvironmentControlTableType), EnvironmentControlTableType);

			foreach (var et in temperatureTableList)
			{
				xe.Add(et.GetXElement(ns));
			}

			return xe;
		}
		#endregion

		#region IEnvironmentControlParameterAccessor

		public BoolSettingItemBase IsTemperatureControlEnabled
		{
			get
			{
				// Every read converts the selected table's value again and then sets the item's
				// Attribute to a new caption.
				var bsitem = SelectedTemperatureTable.IsTemperatureControlEnabled.ConvertToBoolSettingItemBase();
				bsitem.Attribute = new ItemAttr() { Caption = "Temperature Control" };
				return bsitem;
			}
		}

		public NumericSettingItemBase<decimal> ChamberTemperature_degree
		{
			get
			{
				var tcitem = SelectedTemperatureTable.SettingChamberTemperature_degree.ConvertToNumericSettingItemBase();
				// The chamber labels are used only when a chamber is mounted and temperature
				// control is on. Otherwise the same setting is named and captioned as microscope
				// temperature.
				if (SelectedTemperatureTable.IsChamberMounted
					&& SelectedTemperatureTable.IsTemperatureControlEnabled.Value)
				{
					tcitem.Attribute = new ItemAttr() { Name = "ChamberTemperature", Caption = "Chamber Temperature", Unit = "℃" };
				}
				else
				{
					tcitem.Attribute = new ItemAttr() { Name = "MicroscopeTemperature", Caption = "Microscope Temperature", Unit = "℃" };
				}
				return tcitem;
			}
		}

		public BoolSettingItemBase IsCO2ControlEnabled
		{
			get
			{
				var bsitem = SelectedTemperatureTable.IsCO2ControlEnabled.ConvertToBoolSettingItemBase();
				bsitem.Attribute = new ItemAttr() { Caption = "CO2" };
				return bsitem;
			}
		}

		public BoolSettingItemBase IsFlowControlEnabled
		{
			get
			{
				var bsitem = SelectedTemperatureTable.IsFlowControlEnabled.ConvertToBoolSettingItemBase();
				bsitem.Attribute = new ItemAttr() { Caption = "Flow Control" };
				return bsitem;
			}
		}

		public BoolSettingItemBase IsCO2FlowControlVisible
		{
			get
			{
				// The null-conditional call makes a table with no CO2 flow visibility value return
				// null here instead of an item with a caption.
				BoolSettingItemBase item = SelectedTemperatureTable.IsCO2FlowControlVisible?.ConvertToBoolSettingItemBase();

				if (item == null)
				{
					return null;
				}

				item.Attribute = new ItemAttr()
				{
					Caption = "CO2 Flow Control"
				};
				return item;
			}
		}

		public NumericSettingItemBase<decimal> CO2Concentration_percent
		{
			get
			{
				var item = SelectedTemperatureTable.SettingCO2Concentration_percent.ConvertToNumericSettingItemBase();
				item.Attribute = new ItemAttr() { Name = "CO2Concentration_percent", Caption = "CO2 Concentration", Unit = "%" };
				return item;
			}
		}

		public NumericSettingItemBase<decimal> CO2Gasflow_mlPerMin
		{
			get
			{
				var item = SelectedTemperatureTable.SettingCO2Gasflow_mlPerMin.ConvertToNumericSettingItemBase();
				item.Attribute = new ItemAttr() { Name = "CO2GasFlow_mlmin_setting", Caption = "CO2 Gasflow", Unit = "ml/min" };
				return item;
			}
		}

		public bool IsVariableTemperatureSettingEnabled => SelectedTemperatureTable.IsVariableTemperatureSettingEnabled;

		public bool IsChamberMounted => SelectedTemperatureTable.IsChamberMounted;

		public bool IsTubePumpMounted => SelectedTemperatureTable.IsTubePumpMounted;

		/// <summary>
		/// A missing pump type falls back to ETubePumpType.Welbetor.
		/// </summary>
		public ETubePumpType TubePumpType => SelectedTemperatureTable.TubePumpType == null ? ETubePumpType.Welbetor : (ETubePumpType)SelectedTemperatureTable.TubePumpType;

		public BoolSettingItemBase IsWaterSupplyEnabled
		{
			get
			{
				var bsitem = SelectedTemperatureTable.IsWaterSupplyEnabled.ConvertToBoolSettingItemBase();
				bsitem.Attribute = new ItemAttr() { Caption = "Water Supply" };
				return bsitem;
			}
		}

		/// <summary>
		/// A null flag on the selected table reads as false.
		/// </summary>
		public bool IsWaterSupplySelectionEnabled => SelectedTemperatureTable.IsWaterSupplySelectionEnabled == null ? false : (bool)SelectedTemperatureTable.IsWaterSupplySelectionEnabled;

		public string CurrentTemperatureCaption
		{
			get
			{
				// Takes the first word of the chamber temperature caption, so the result is
				// "Chamber :" when a chamber is mounted with temperature control on, and
				// "Microscope :" otherwise.
				return this.ChamberTemperature_degree.Attribute.Caption.Split(' ').First() + " :";
			}
		}

		#endregion

		//EnvironmentControlParameter do not access model directly, call CopyNumeriSettingItem/CopyBoolSettingItem to upload setting stage by stage
		public void CopyNumeriSettingItem(NumericSettingItemBase<decimal> dst, NumericSettingItemBase<decimal> src)
		{
			// Copies value, default and limits from src into the existing dst object, so code
			// holding dst sees the new values without the item being replaced.
			dst.Value = src.Value;
			dst.Default = src.Default;
			dst.Maximum = src.Maximum;
			dst.Minimum = src.Minimum;
			dst.Attribute = src.Attribute; //decimal will clone value type, others just add reference
		}

		public void CopyBoolSettingItem(BoolSettingItemBase dst, BoolSettingItemBase src)
		{
			// Bool items carry no limits, so only value, default and attribute are copied.
			dst.Value = src.Value;
			dst.Default = src.Default;
			dst.Attribute = src.Attribute;
		}
	}
}
