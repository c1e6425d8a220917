/*
 * Enumerations for instrument and measurement settings: attachment and container kinds,
 * incubation, focus and well counting choices, measurement outcomes and grouping functions.
 * Several pin explicit numbers, so reordering their members keeps the stored values stable.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	public enum EAdminToolExitCode
	{
		NoError,
		Error,
		SilentNoError,
	}
	/// <summary>
	/// Dish1 is 0, so default(EAttachmentType) is Dish1, not UnknownType, which is -1.
	/// </summary>
	public enum EAttachmentType
	{
		UnknownType = -1,
		Dish1				= 0,
		Dish3				= 1,
		PreparedSlide1		= 2,
		PreparedSlide4		= 3,
		Microplate			= 4,
		ChamberedSlide		= 5,
		ChamberedMicroplate = 6,
		Dish1R2				= 7,
		PreparedSlide1R2	= 8,
		LowTempDish1		= 9,
		CoverGlassChamber	= 10,
		PreparedSlide1R3	= 11,

		/// <summary>
		/// Numbering jumps from 11 to 100, 101 and then 3000, leaving gaps that match no member.
		/// </summary>
		StageCenterAdjuster = 100,

		ShadingMeasurement = 101,

		/// <remarks>This value is not used with CQ1. Use on the other product.</remarks>
		ICMAttachment = 3000,
		/// <remarks>This value is not used with CQ1. Use on the other product.</remarks>
		ICMAttachmentEnviroment = 3001,
	}
	public enum ECellPosition
	{
		Top,
		Bottom,
	}
	public enum EChannelZStackMode
	{
		All,
		Center1,
		NSlices,
		CenterNSlices,
	}
	public enum EGasketType
	{
		CoverGlassType,
		SlideGlassType,
	}
	public enum EIncubationMode
	{
		HighTemperature,
		LowTemperature,
		NoCO2Control,
	}
	public enum EMachineType
	{
		CV1000,
		ICM,
		CQ,
	}
	/// <summary>
	/// Completed is 0, so an unset EMeasurementResult reads as Completed.
	/// </summary>
	public enum EMeasurementResult
	{
		Completed,
		Stopped,
		Aborted,
		UnexpectedAbort,
	}
	public enum EResourceFeature
	{
		RTF,
		AlmDef,
		MeasurementMode,
		Icon,
		AbtPict,
		LiPict,
	}
	public enum ESampleContainerType
	{
		/// <summary>
		/// Numbering starts at 1, so default(ESampleContainerType) is 0 and matches no member.
		/// </summary>
		Dish = 1,
		PreparedSlide = 2,
		Microplate = 3,
		CoverGlassChamber = 4,
		SlideChamber = 5,
		Dish60mm = 6,
	}
	public enum ESaveMemoryMode
	{
		LensTeachPosPulse,
		LaserThresh,
	}
	public enum ESoftFocusFrequency
	{
		FirstTime,
		EveryTime,
	}

	public enum EWellCountMethod
	{
		Single,
		HolderCount,
		ContainerWellCount,
	}
	public enum FiledAnalysisType
	{
		Single,
		TilingArea,
		SelectedSingle,
	}
	public enum FocusLocationType
	{
		EveryField,
		CenterArea,
		GridArea,
		EveryWell,
		GridWell,
	}
	public enum GroupFunctionType
	{
		Average,
		Median,
		StandardDeviation,
		Count,
		Sum,
		Min,
		Max,
	}
	/// <summary>
	/// Implicit numbering gives Dish 1 through Dish60mm 6, the same numbers as the matching
	/// ESampleContainerType members, with Unknown at 0.
	/// </summary>
	public enum HolderItemType
	{
		Unknown,
		Dish,
		PreparedSlide,
		Microplate,
		CoverGlassChamber,
		SlideChamber,
		Dish60mm,
	}
	/// <summary>
	/// Explicit values 0 to 2 fix each jig mode to its number.
	/// </summary>
	public enum JigModeType
	{
		Left_Dish = 0,
		Center_Slide = 1,
		Right_Slide = 2,
	}
	public enum RegionViewModeType
	{
		SingleColor = 0,
		MultiColor = 1,
	}
}
