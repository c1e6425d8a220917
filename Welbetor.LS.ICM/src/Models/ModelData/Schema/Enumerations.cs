/*
 * Setting enumerations for analysis methods, imaging geometry, Z handling, observation method and
 * well handling. Several members are aliases that share a number with another member, so either
 * name compares equal.
 */
using System;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	#region General methods type settings
	public enum AnalysisMethodType
	{
		Unknown,
		BasicOperation,
		ImageOperation,
		ImageFilter,
		Binarization,
		BinarizeTransform,
		Labeling,
		LabelTransform,
		FeatureFilter,
		Link,
		BinaryOperation,
	}
	public enum AlgorithmType
	{
		Basic,
		Advance,
	}
	public enum DirectionType
	{
		None,
		LeftTop,
		LeftBottom,
		RightTop,
		RightBottom,
		/// <summary>
		/// Center shares the value 4 with RightBottom, so the two cannot be told apart once stored.
		/// </summary>
		Center = RightBottom,
	}

	public enum ImageCorrectionType
	{
		None,
		Dark,
		DarkAndShading,
	}
	public enum ImmersionType
	{
		Dry,
		Water,
		Oil,
		Glycerin,
		Silicone,
	}
	public enum PixelInterpolationType
	{
		NearestNeighbor,
		Bilinear,
	}
	public enum ZImageType
	{
		Slice,
		MIP,
		SUM,
	}
	public enum ZTargetType
	{
		AllData,
		CenterOne,
		MIP,
		/// <summary>
		/// Projection equals MIP (2) and SUM equals Sum (3), since implicit numbering continues
		/// from Projection; both spellings parse and compare to the same value.
		/// </summary>
		Projection = MIP,
		Sum,
		SUM = Sum,
	}

	public enum MethodType
	{
		ConfocalFluorescence,
		EpiFluorescence,
		PhaseContrast,
		BrightField,
		CEBrightField,
		/// <summary>
		/// DPC is another name for CEBrightField, value 4.
		/// </summary>
		DPC = CEBrightField,
	}
	public enum NodeType
	{
		Single,
		Link,
	}
	public enum PriorityMode
	{
		ZStakingPriority,
		ChannelPriority,
	}
	public enum PurposeType
	{
		Fluor,
		DIC,
		PH,
	}
	public enum RelationshipType
	{
		OneToOne,
		OneToMany,
	}
	public enum ShapeEnum
	{
		Rectangle,
		Circle,
	}
	public enum ShapeType
	{
		Round,
		Rectangle,
	}
	#endregion General Methods type settings

	#region WellHandlings
	// SubItemKey
	public enum ESubItemKeyMode
	{
		/// <summary>
		/// DontSplit is pinned to 0, so an unset ESubItemKeyMode means no splitting; Well is 1 and
		/// Area 2.
		/// </summary>
		DontSplit = 0,
		Well,
		Area
	}
	#endregion WellHandlings

	public enum LightSourceType
	{
		Laser,
		Lamp,
	}
	public enum MaterialType
	{
		Glass,
		Plastic,
	}
}
