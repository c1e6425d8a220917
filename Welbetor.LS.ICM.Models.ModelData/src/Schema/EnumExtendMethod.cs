/*
 * Provides extension predicates that classify CellSamplingMode, EMachineType and
 * EHandlingMachineType values. It also looks up sampling tip diameters and forms template image
 * file names. Each predicate is a fixed list of equality checks, so an enum member not named in a
 * list returns false until it is added.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Schema.SS2000Setting;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	public static class EnumExtendMethod
	{
		/// <summary>
		/// Among the ten sampling modes named in this file, none is both pool-enabled and an
		/// MS-option mode.
		/// </summary>
		public static bool IsPoolEnabled(this CellSamplingMode mode)
			=> mode == CellSamplingMode.AutomaticDischarge
			|| mode == CellSamplingMode.AutomaticExtractionDischarge
			|| mode == CellSamplingMode.AutoTissueSampling
			|| mode == CellSamplingMode.ManualSamplingAutoDischarge
			|| mode == CellSamplingMode.ManualTissueSampling;
		/// <summary>
		/// These five modes are exactly the ones outside IsPoolEnabled's list, among the modes
		/// named here.
		/// </summary>
		public static bool UseMsOption(this CellSamplingMode mode)
			=> mode == CellSamplingMode.AutomaticExtraction
			|| mode == CellSamplingMode.AutomaticPicking
			|| mode == CellSamplingMode.ManualSampling
			|| mode == CellSamplingMode.AutoTissueSamplingMS
			|| mode == CellSamplingMode.ManualTissueSamplingMS;
		/// <summary>
		/// Both the plain and the MS tissue variants count, in their automatic and manual forms.
		/// </summary>
		public static bool IsTissueMode(this CellSamplingMode mode)
				=> mode == CellSamplingMode.AutoTissueSampling
					|| mode == CellSamplingMode.ManualTissueSampling
					|| mode == CellSamplingMode.AutoTissueSamplingMS
					|| mode == CellSamplingMode.ManualTissueSamplingMS;
		/// <summary>
		/// ManualSamplingAutoDischarge counts as manual even though its discharge is automatic.
		/// </summary>
		public static bool IsManualMode(this CellSamplingMode mode)
			=> mode == CellSamplingMode.ManualSampling
			|| mode == CellSamplingMode.ManualSamplingAutoDischarge
			|| mode == CellSamplingMode.ManualTissueSampling
			|| mode == CellSamplingMode.ManualTissueSamplingMS;
		/// <summary>
		/// UseSyringePress and UseRegulatorPress do not overlap. Together they cover all ten modes
		/// named here: eight use the syringe and two use the regulator.
		/// </summary>
		public static bool UseSyringePress(this CellSamplingMode mode)
			=> mode == CellSamplingMode.AutomaticExtraction
			|| mode == CellSamplingMode.AutomaticExtractionDischarge
			|| mode == CellSamplingMode.AutomaticPicking
			|| mode == CellSamplingMode.ManualSampling
			|| mode == CellSamplingMode.AutoTissueSampling
			|| mode == CellSamplingMode.ManualTissueSampling
			|| mode == CellSamplingMode.AutoTissueSamplingMS
			|| mode == CellSamplingMode.ManualTissueSamplingMS;
		public static bool UseRegulatorPress(this CellSamplingMode mode)
			=> mode == CellSamplingMode.AutomaticDischarge || mode == CellSamplingMode.ManualSamplingAutoDischarge;
		/// <summary>
		/// AutoTissueSampling and ManualTissueSampling allow the buffer, but their MS variants do
		/// not.
		/// </summary>
		public static bool CanUseBuffer(this CellSamplingMode mode)
			=> mode == CellSamplingMode.AutomaticExtractionDischarge
			|| mode == CellSamplingMode.AutomaticDischarge
			|| mode == CellSamplingMode.ManualSamplingAutoDischarge
			|| mode == CellSamplingMode.AutoTissueSampling
			|| mode == CellSamplingMode.ManualTissueSampling;

		/// <summary>
		/// True for CQ, ICM and CQ2 (the instrument model sets the CQ2's pinhole speed among the CQ
		/// series). IsCQV is true only for CQ.
		/// </summary>
		public static bool IsCQSeries(this EMachineType machineType)
			=> machineType == EMachineType.CQ || machineType == EMachineType.ICM || machineType == EMachineType.CQ2;

		/// <summary>
		/// True only for SS2000.
		/// </summary>
		public static bool IsSS2000(this EHandlingMachineType handlingMachineType)
			=> handlingMachineType == EHandlingMachineType.SS2000;

		public static bool IsICM(this EMachineType machineType)
			=> machineType == EMachineType.ICM;

		public static bool IsCQV(this EMachineType machineType)
			=> machineType == EMachineType.CQ;

		public static double GetOuterDiameter(this SamplingTipType value)
		{
			// Item2 of the table entry is returned as the outer diameter, and Item1 as the inner.
			// A tip type with no entry gives 0 rather than throwing.
			return (SamplingTipInfo.Tip_Diameter_Dic.ContainsKey(value)) ? (Double)SamplingTipInfo.Tip_Diameter_Dic[value].Item2 : 0D;
		}
		public static double GetInnerDiameter(this SamplingTipType value)
		{
			// Reads Item1 of the same entry that GetOuterDiameter reads Item2 from.
			return (SamplingTipInfo.Tip_Diameter_Dic.ContainsKey(value)) ? (Double)SamplingTipInfo.Tip_Diameter_Dic[value].Item1 : 0D;
		}

		/// <summary>
		/// File name of a buffer template image in the user's buffer template folder, e.g. QRA.png.
		/// </summary>
		public static string GetFileName(this TemplateImage template)
			=> template.ToString() + ".png";

	}
}
