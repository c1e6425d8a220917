/*
 * Rewrites an analysis protocol into the form the image-analysis run executes, assigning every
 * result on the clone it returns. Feature descriptors are expanded into per-axis or per-dimension
 * entries, with units and captions taken from static tables chosen by the protocol's 2D or 3D
 * target. Each object-detection chain then runs through a fixed pipeline: defaults fill missing
 * outputs and inputs, placeholders and cross-setting references become names, unread intermediate
 * steps are dropped, classifier conversion runs, and release steps go after the last reader of
 * each intermediate result. Simple analysis also merges all chains into one and appends conversion
 * and feature steps. Most stages clone their input and rely on the names the previous stage left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Pure static converter. The tables below are built once by the type initializer, in textual
    /// order, and the methods here only read them.
    /// </summary>
    public class ProtocolConverter
    {
        /// <summary>
        /// Output object names given to the steps that simple analysis appends. FLOATIMAGE,
        /// BINARYIMAGE, BEFOREIMAGE and AFTERIMAGE come from the AddConvertIImageData handlers, and
        /// FEATUREVALUE and FEATUREFILTERREGION come from the feature-filter expansion.
        /// RenameMethodOutputName skips a setting whose last output equals AFTERIMAGE, so the
        /// appended final conversion keeps this name through the second renaming pass.
        /// </summary>
        public const string FLOATIMAGE = "FlaotImage";
        public const string BINARYIMAGE = "BinaryImage";
        public const string BEFOREIMAGE = "BeforeImage";
        public const string AFTERIMAGE = "AfterImage";
        public const string FEATUREVALUE = "FeatureValue";
        public const string FEATUREFILTERREGION = "FeatureFilterRegion";

        /// <summary>
        /// Keys are the method names a FeatureFilter step may carry, and values are the method
        /// names that CreateImagingMethodFromFeatureFilter gives the generated feature step. These
        /// entries are shared by the 2D and 3D tables below, which copy them and add the three
        /// distance methods. A filter name missing from the chosen table makes the expansion throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<AnalysisMethodName, AnalysisMethodName> FilterNameToFeatureName2D3DMap = new Dictionary<AnalysisMethodName, AnalysisMethodName>()
        {
            {AnalysisMethodName.Feature_AreaPolygon, AnalysisMethodName.FilterRegion_AreaPolygon},
            {AnalysisMethodName.Feature_Perimeter, AnalysisMethodName.FilterRegion_Perimeter},
            {AnalysisMethodName.Feature_Area, AnalysisMethodName.FilterRegion_Area},
            {AnalysisMethodName.Feature_CentroidX, AnalysisMethodName.FilterRegion_CentroidX},
            {AnalysisMethodName.Feature_CentroidY, AnalysisMethodName.FilterRegion_CentroidY},
            {AnalysisMethodName.Feature_FeretLongAxis, AnalysisMethodName.FilterRegion_FeretLongAxis},
            {AnalysisMethodName.Feature_FeretShortAxis, AnalysisMethodName.FilterRegion_FeretShortAxis},
            {AnalysisMethodName.Feature_FeretAngle, AnalysisMethodName.FilterRegion_FeretAngle},
            {AnalysisMethodName.Feature_FeretMaxDiameter, AnalysisMethodName.FilterRegion_FeretMaxDiameter},
            {AnalysisMethodName.Feature_FeretMaxDiameterAngle, AnalysisMethodName.FilterRegion_FeretMaxDiameterAngle},
            {AnalysisMethodName.Feature_FeretMinDiameter, AnalysisMethodName.FilterRegion_FeretMinDiameter},
            {AnalysisMethodName.Feature_FeretMinDiameterAngle, AnalysisMethodName.FilterRegion_FeretMinDiameterAngle},
            {AnalysisMethodName.Feature_EllipticityLongAxis, AnalysisMethodName.FilterRegion_EllipticityLongAxis},
            {AnalysisMethodName.Feature_EllipticityShortAxis, AnalysisMethodName.FilterRegion_EllipticityShortAxis},
            {AnalysisMethodName.Feature_EllipticityAngle, AnalysisMethodName.FilterRegion_EllipticityAngle},
            {AnalysisMethodName.Feature_SortComponentIndex, AnalysisMethodName.FilterRegion_SortComponentIndex},
            {AnalysisMethodName.Feature_SortBinarySequential, AnalysisMethodName.FilterRegion_SortBinarySequential},
            {AnalysisMethodName.Feature_SortBinaryRandom, AnalysisMethodName.FilterRegion_SortBinaryRandom},
            {AnalysisMethodName.Feature_SortValue, AnalysisMethodName.FilterRegion_SortValue},
            {AnalysisMethodName.Feature_SortBinaryValue, AnalysisMethodName.FilterRegion_SortBinaryValue},
            {AnalysisMethodName.Feature_SortAcceptedLargeValue, AnalysisMethodName.FilterRegion_SortAcceptedLargeValue},
            {AnalysisMethodName.Feature_SortAcceptedSmallValue, AnalysisMethodName.FilterRegion_SortAcceptedSmallValue},
            {AnalysisMethodName.Feature_MaxX, AnalysisMethodName.FilterRegion_MaxX},
            {AnalysisMethodName.Feature_MinX, AnalysisMethodName.FilterRegion_MinX},
            {AnalysisMethodName.Feature_MaxY, AnalysisMethodName.FilterRegion_MaxY},
            {AnalysisMethodName.Feature_MinY, AnalysisMethodName.FilterRegion_MinY},
            {AnalysisMethodName.Feature_MaxZ, AnalysisMethodName.FilterRegion_MaxZ},
            {AnalysisMethodName.Feature_MinZ, AnalysisMethodName.FilterRegion_MinZ},
            {AnalysisMethodName.Feature_MaxValue, AnalysisMethodName.FilterRegion_MaxValue},
            {AnalysisMethodName.Feature_MinValue, AnalysisMethodName.FilterRegion_MinValue},
            {AnalysisMethodName.Feature_MeanValue, AnalysisMethodName.FilterRegion_MeanValue},
            {AnalysisMethodName.Feature_StdDev, AnalysisMethodName.FilterRegion_StdDev},
            {AnalysisMethodName.Feature_VolumePerCompnent, AnalysisMethodName.FilterRegion_VolumePerCompnent},
            {AnalysisMethodName.Feature_TotalVolume, AnalysisMethodName.FilterRegion_TotalVolume},


        };
        /// <summary>
        /// Static field initializers run in textual order, so the shared table must stay declared
        /// above this one; otherwise the copy constructor receives null and the type initializer
        /// fails. The collection initializer calls Add after the copy, so none of the three added
        /// keys may also appear in the shared table, or Add throws on the duplicate.
        /// </summary>
        private static Dictionary<AnalysisMethodName, AnalysisMethodName> FilterNameToFeatureName2DMap = new Dictionary<AnalysisMethodName, AnalysisMethodName>(FilterNameToFeatureName2D3DMap)
        {
            {AnalysisMethodName.Feature_SortAndSelectDistance, AnalysisMethodName.FilterRegion_SortAndSelectDistance},
            {AnalysisMethodName.Feature_MaxDistanceBetween3Pixels, AnalysisMethodName.FilterRegion_MaxDistanceBetween3Pixels},
            {AnalysisMethodName.Feature_MinDistanceBetween3Pixels, AnalysisMethodName.FilterRegion_MinDistanceBetween3Pixels},
        
        };
        /// <summary>
        /// Holds the same three keys as the 2D table but maps them to their 3D variants. It is
        /// chosen when the protocol's ZTarget is ThreeD, and the 2D table is used for every other
        /// value.
        /// </summary>
        private static Dictionary<AnalysisMethodName, AnalysisMethodName> FilterNameToFeatureName3DMap = new Dictionary<AnalysisMethodName, AnalysisMethodName>(FilterNameToFeatureName2D3DMap)
        {
            {AnalysisMethodName.Feature_SortAndSelectDistance, AnalysisMethodName.FilterRegion_SortAndSelectDistance3D},
            {AnalysisMethodName.Feature_MaxDistanceBetween3Pixels, AnalysisMethodName.FilterRegion_MaxDistanceBetween3Pixels3D},
            {AnalysisMethodName.Feature_MinDistanceBetween3Pixels, AnalysisMethodName.FilterRegion_MinDistanceBetween3Pixels3D},
        
        };
        /// <summary>
        /// Each row gives, by position, the parameter names of the generated feature step. Entry 0
        /// names the label input copied from the filter's first parameter, entry 1 the second
        /// string parameter, and entries 2 and 3 the double and bool parameters. Entries beyond
        /// what the filter supplies are never read; a filter with two parameters, for example, uses
        /// only entry 0.
        /// </summary>
        private static Dictionary<AnalysisMethodName, string[]> FilterNameToArgumentName2D3DMap = new Dictionary<AnalysisMethodName, string[]>()
        {
            {AnalysisMethodName.Feature_AreaPolygon, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_Perimeter, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_Area, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_CentroidX, new string[]{"imgLabel", "centerPositionX", "", ""}},
            {AnalysisMethodName.Feature_CentroidY, new string[]{"imgLabel", "centerPositionY", "", ""}},
            {AnalysisMethodName.Feature_FeretLongAxis, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_FeretShortAxis, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_FeretAngle, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_FeretMaxDiameter, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_FeretMaxDiameterAngle, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_FeretMinDiameter, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_FeretMinDiameterAngle, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_EllipticityLongAxis, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_EllipticityShortAxis, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_EllipticityAngle, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_SortComponentIndex, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_SortBinarySequential, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_SortBinaryRandom, new string[]{"imgLabel", "img", "", ""}},
            {AnalysisMethodName.Feature_SortValue, new string[]{"imgLabel", "img", "", ""}},
            {AnalysisMethodName.Feature_SortBinaryValue, new string[]{"imgLabel", "img", "", ""}},
            {AnalysisMethodName.Feature_SortAcceptedLargeValue, new string[]{"imgLabel", "img", "", ""}},
            {AnalysisMethodName.Feature_SortAcceptedSmallValue, new string[]{"imgLabel", "img", "", ""}},
            {AnalysisMethodName.Feature_MaxX, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_MinX, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_MaxY, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_MinY, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_MaxZ, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_MinZ, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_MaxValue, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_MinValue, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_MeanValue, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_StdDev, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_VolumePerCompnent, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},
            {AnalysisMethodName.Feature_TotalVolume, new string[]{"imgLabel", "img", "maskSize", "isRoundZero"}},

        };
        /// <summary>
        /// The rows for the three distance methods are identical in this table and in the 3D
        /// argument table, so for these keys only the method-name tables differ between dimensions.
        /// </summary>
        private static Dictionary<AnalysisMethodName, string[]> FilterNameToArgumentName2DMap = new Dictionary<AnalysisMethodName, string[]>(FilterNameToArgumentName2D3DMap)
        {
            {AnalysisMethodName.Feature_SortAndSelectDistance, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_MaxDistanceBetween3Pixels, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_MinDistanceBetween3Pixels, new string[]{"imgLabel", "", "", ""}},
        };
        /// <summary>
        /// The declaration-order rule and the no-duplicate-key rule stated for the method-name
        /// tables apply to this copy as well.
        /// </summary>
        private static Dictionary<AnalysisMethodName, string[]> FilterNameToArgumentName3DMap = new Dictionary<AnalysisMethodName, string[]>(FilterNameToArgumentName2D3DMap)
        {
            {AnalysisMethodName.Feature_SortAndSelectDistance, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_MaxDistanceBetween3Pixels, new string[]{"imgLabel", "", "", ""}},
            {AnalysisMethodName.Feature_MinDistanceBetween3Pixels, new string[]{"imgLabel", "", "", ""}},
        };

        /// <summary>
        /// Each key maps to an item whose FeatureType is the key itself, so a direct lookup here
        /// only changes unit and caption in ConvertFeatureInfo. The same item objects are placed
        /// into the lists of FeatureInfoChangeItemDic, so this table must be declared above that
        /// one and must contain every key that table indexes. A null Unit clears the unit on the
        /// converted feature. Caption is used only when the incoming feature has no caption of its
        /// own.
        /// </summary>
        internal static readonly Dictionary<AnalysisFeatureType, FeatureInfoChangeItem> ChangeFeatureInfoDic = new Dictionary<AnalysisFeatureType, FeatureInfoChangeItem>()
            {
                {AnalysisFeatureType.DistanceComponent,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.DistanceComponent, Unit="um^2", Suffix="" } },
                {AnalysisFeatureType.VolumeComponent,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.VolumeComponent, Unit="um^3", Suffix="" } },
                {AnalysisFeatureType.CentroidX,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.CentroidX, Unit="um", Suffix="_X",Caption="X-Coordinate"} },
                {AnalysisFeatureType.CentroidY,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.CentroidY, Unit="um", Suffix="_Y",Caption="Y-Coordinate"} },
                {AnalysisFeatureType.CentroidZ,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.CentroidZ, Unit="um", Suffix="_Z",Caption="Z-Coordinate"} },
                {AnalysisFeatureType.CentroidInWellX,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.CentroidInWellX, Unit="um", Suffix="_X",Caption="X-CoordinateInWell"} },
                {AnalysisFeatureType.CentroidInWellY,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.CentroidInWellY, Unit="um", Suffix="_Y",Caption="Y-CoordinateInWell"} },
                {AnalysisFeatureType.MaxCircumscribedCircleX,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MaxCircumscribedCircleX, Unit="um", Suffix="_X"} },
                {AnalysisFeatureType.MinCircumscribedCircleX,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MinCircumscribedCircleX, Unit="um", Suffix="_X"} },
                {AnalysisFeatureType.MaxCircumscribedCircleY,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MaxCircumscribedCircleY, Unit="um", Suffix="_Y"} },
                {AnalysisFeatureType.MinCircumscribedCircleY,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MinCircumscribedCircleY, Unit="um", Suffix="_Y"} },
                {AnalysisFeatureType.MaxCircumscribedCircleZ,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MaxCircumscribedCircleZ, Unit="um", Suffix="_Z"} },
                {AnalysisFeatureType.MinCircumscribedCircleZ,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MinCircumscribedCircleZ, Unit="um", Suffix="_Z"} },
                {AnalysisFeatureType.Perimeter,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.Perimeter, Unit="um", Suffix="" } },
                {AnalysisFeatureType.OuterCircumferenceWithCise,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.OuterCircumferenceWithCise, Unit="um", Suffix="",Caption="Circumference" } },
                {AnalysisFeatureType.ProjectionArea,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.ProjectionArea, Unit="um^2", Suffix="" } },
                {AnalysisFeatureType.SurfaceArea,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.SurfaceArea, Unit="um^2", Suffix="" } },
                {AnalysisFeatureType.Stroke,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.Stroke, Unit=null, Suffix="" } },
                {AnalysisFeatureType.Depth,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.Depth, Unit=null, Suffix="" } },
                {AnalysisFeatureType.Volume,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.Volume, Unit=null, Suffix="" } },
                {AnalysisFeatureType.Stroke3D,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.Stroke3D, Unit=null, Suffix="" } },
                {AnalysisFeatureType.FeretLongAxis,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.FeretLongAxis, Unit="um", Suffix="" } },
                {AnalysisFeatureType.FeretShortAxis,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.FeretShortAxis, Unit=null, Suffix="" } },
                {AnalysisFeatureType.FeretAngle,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.FeretAngle, Unit=null, Suffix="" } },
                {AnalysisFeatureType.FeretMaxDiameter,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.FeretMaxDiameter, Unit=null, Suffix="" } },
                {AnalysisFeatureType.FeretMaxDiameterAngle,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.FeretMaxDiameterAngle, Unit=null, Suffix="" } },
                {AnalysisFeatureType.FeretMinDiameter,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.FeretMinDiameter, Unit=null, Suffix="" } },
                {AnalysisFeatureType.FeretMinDiameterAngle,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.FeretMinDiameterAngle, Unit=null, Suffix="" } },
                {AnalysisFeatureType.EllipticityLongAxis,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.EllipticityLongAxis, Unit=null, Suffix="" } },
                {AnalysisFeatureType.TotalPeak,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.TotalPeak, Unit=null, Suffix="",Caption="TotalPeak" } },
                {AnalysisFeatureType.TotalHole,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.TotalHole, Unit=null, Suffix="",Caption="TotalHole" } },
                {AnalysisFeatureType.TotalRidge,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.TotalRidge, Unit=null, Suffix="",Caption="TotalRidge" } },
                {AnalysisFeatureType.TotalValley,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.TotalValley, Unit=null, Suffix="",Caption="TotalValley" } },
                {AnalysisFeatureType.TotalEdge,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.TotalEdge, Unit=null, Suffix="",Caption="TotalEdge" } },
                {AnalysisFeatureType.TotalSaddle,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.TotalSaddle, Unit=null, Suffix="",Caption="TotalSaddle" } },
                {AnalysisFeatureType.MeanPeak,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MeanPeak, Unit=null, Suffix="",Caption="MeanPeak" } },
                {AnalysisFeatureType.MeanHole,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MeanHole, Unit=null, Suffix="",Caption="MeanHole" } },
                {AnalysisFeatureType.MeanRidge,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MeanRidge, Unit=null, Suffix="",Caption="MeanRidge" } },
                {AnalysisFeatureType.MeanValley,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MeanValley, Unit=null, Suffix="",Caption="MeanValley" } },
                {AnalysisFeatureType.MeanEdge,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MeanEdge, Unit=null, Suffix="",Caption="MeanEdge" } },
                {AnalysisFeatureType.MeanSaddle,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.MeanSaddle, Unit=null, Suffix="",Caption="MeanSaddle" } },
                // The 2D and 3D forms FeatureUtility switches between (feature3DTo2DDic, feature2DTo3DDic).
                {AnalysisFeatureType.ZInt2D,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.ZInt2D, Unit=null, Suffix="" } },
                {AnalysisFeatureType.ZInt3D,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.ZInt3D, Unit=null, Suffix="" } },
                {AnalysisFeatureType.InRange2D,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.InRange2D, Unit=null, Suffix="" } },
                {AnalysisFeatureType.InRange3D,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.InRange3D, Unit=null, Suffix="" } },
                {AnalysisFeatureType.Perimeter2D,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.Perimeter2D, Unit="um", Suffix="" } },
                {AnalysisFeatureType.Perimeter3D,new FeatureInfoChangeItem(){FeatureType=AnalysisFeatureType.Perimeter3D, Unit="um", Suffix="" } },
            };

        /// <summary>
        /// Template applied to a cloned FeatureInfo. FeatureType and Unit are copied over, Suffix
        /// is appended to a caller-given caption, and Caption replaces an empty caption.
        /// </summary>
        internal class FeatureInfoChangeItem
        {
            public AnalysisFeatureType FeatureType;
            public string Unit;
            public string Caption;
            public string Suffix;
        }

        /// <summary>
        /// Replacement items for one composite feature type, with one list per dimension.
        /// ConvertFeatureInfo emits one FeatureInfo for each item in the chosen list.
        /// </summary>
        internal class FeatureInfoChangeItemList
        {
            public List<FeatureInfoChangeItem> TwoD { get; set; }
            public List<FeatureInfoChangeItem> ThreeD { get; set; }
        }

        /// <summary>
        /// Composite feature types that expand into several features, with a different set per
        /// dimension. For example, CentroidPosition becomes CentroidX and CentroidY in 2D and gains
        /// CentroidZ in 3D. Circumference becomes OuterCircumferenceWithCise in 2D but SurfaceArea
        /// plus ProjectionArea in 3D. ConvertFeatureInfo consults this table before
        /// ChangeFeatureInfoDic, so an entry here takes precedence.
        /// </summary>
        internal static readonly Dictionary<AnalysisFeatureType, FeatureInfoChangeItemList> FeatureInfoChangeItemDic = new Dictionary<AnalysisFeatureType, FeatureInfoChangeItemList>()
        {
            {
                AnalysisFeatureType.PlaneArea,
                new FeatureInfoChangeItemList ()
                {
                    TwoD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.DistanceComponent]
                    },
                    ThreeD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.VolumeComponent]
                    }
                }
            },
            {
                AnalysisFeatureType.CentroidPosition,
                new FeatureInfoChangeItemList ()
                {
                    TwoD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidX],
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidY]
                    },
                    ThreeD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidX],
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidY],
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidZ]
                    }
                }
            },
            {
                AnalysisFeatureType.CentroidInWell,
                new FeatureInfoChangeItemList ()
                {
                    TwoD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidInWellX],
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidInWellY]
                    },
                    ThreeD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidInWellX],
                        ChangeFeatureInfoDic[AnalysisFeatureType.CentroidInWellY]
                    }
                }
            },
            {
                AnalysisFeatureType.MaxMinCircumscribedCircleCoordinate,
                new FeatureInfoChangeItemList ()
                {
                    TwoD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.MaxCircumscribedCircleX],
                        ChangeFeatureInfoDic[AnalysisFeatureType.MinCircumscribedCircleX],
                        ChangeFeatureInfoDic[AnalysisFeatureType.MaxCircumscribedCircleY],
                        ChangeFeatureInfoDic[AnalysisFeatureType.MinCircumscribedCircleY]

                    },
                    ThreeD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.MaxCircumscribedCircleX],
                        ChangeFeatureInfoDic[AnalysisFeatureType.MinCircumscribedCircleX],
                        ChangeFeatureInfoDic[AnalysisFeatureType.MaxCircumscribedCircleY],
                        ChangeFeatureInfoDic[AnalysisFeatureType.MinCircumscribedCircleY],
                        ChangeFeatureInfoDic[AnalysisFeatureType.MaxCircumscribedCircleZ],
                        ChangeFeatureInfoDic[AnalysisFeatureType.MinCircumscribedCircleZ]
                    }
                }
            },
            {
                AnalysisFeatureType.Circumference,
                new FeatureInfoChangeItemList ()
                {
                    TwoD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.OuterCircumferenceWithCise]
                    },
                    ThreeD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.SurfaceArea],
                        ChangeFeatureInfoDic[AnalysisFeatureType.ProjectionArea]
                    }
                }
            },
            {
                AnalysisFeatureType.GeometricDimension,
                new FeatureInfoChangeItemList ()
                {
                    TwoD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.Stroke],
                        ChangeFeatureInfoDic[AnalysisFeatureType.Depth],
                        ChangeFeatureInfoDic[AnalysisFeatureType.Volume]
                    },
                    ThreeD = new List<FeatureInfoChangeItem> ()
                    {
                        ChangeFeatureInfoDic[AnalysisFeatureType.Stroke3D]
                    }
                }
            }
        };

        /// <summary>
        /// The private constructor prevents instances, since every member is static.
        /// </summary>
        private ProtocolConverter()
        {

        }

        /// <summary>
        /// Feature lists are converted using the original protocol's ZTarget, and the
        /// object-detection list is replaced on the clone, which is what the method returns.
        /// simpleAnalysis selects the merged single-chain form with appended conversion and feature
        /// steps; the default keeps one chain per setting.
        /// </summary>
        public static AnalysisProtocol ConvertAnalysisProtocol(AnalysisProtocol protocol, bool simpleAnalysis = false)
        {
            // After this point the protocol argument is only read, and every assignment below goes
            // through cloneProt.
            AnalysisProtocol cloneProt = (AnalysisProtocol)protocol.Clone();

            ImagingAnalysisProtocol imagingProtocol = cloneProt.ImagingAnalysisProtocol;

            foreach (var featureSetting in imagingProtocol.FeatureSettingList)
            {
                // Each list is replaced by its expanded form, so one composite entry can become
                // two or three entries here.
                featureSetting.FeatureInfoList = ConvertListFeatureInfo(featureSetting.FeatureInfoList,protocol);
            }

            imagingProtocol.ObjectDetectSettingList = ConvertObjectDetectSettingList(imagingProtocol.ObjectDetectSettingList, simpleAnalysis,protocol);

            return cloneProt;
        }

        /// <summary>
        /// Each call returns a new list for the next stage. ChangeNullReference must run first,
        /// because renaming and pruning compare output names that stay null until they are
        /// defaulted. In simple mode the settings are merged only after the first rename, so every
        /// cross-setting reference is already a concrete name when the chains are joined, and
        /// AddConvertIImageData depends on that single setting. RenameMethod runs again on the
        /// chains that ConvertBasicToAdvance returns. AddReleaseMethod runs last so that its search
        /// for last readers sees the steps appended by the simple-mode stages.
        /// </summary>
        private static ObjectDetectSettingList ConvertObjectDetectSettingList(ObjectDetectSettingList listObjectDetectSetting, bool simpleAnalysis,AnalysisProtocol protocol)
        {
            ObjectDetectSettingList copyListObjectDetectSetting = RenameMethod(ChangeNullReference(listObjectDetectSetting));


            // Pruning runs after merging, so in simple mode JudgeDeleteMethod sees the joined
            // chain as a single setting and checks readers only within it.
            var removedListObjectDetectSetting = RemoveMethodForPerformance(simpleAnalysis ? ChangeToSingleObjectDetectSetting(copyListObjectDetectSetting) : copyListObjectDetectSetting);

            var convertedListObjectDetectSetting = RenameMethod(ConvertBasicToAdvance(simpleAnalysis ? AddConvertIImageData(removedListObjectDetectSetting, protocol) : removedListObjectDetectSetting));

            // AddFeatureMethod inserts its steps before AddReleaseMethod, so release placement
            // also accounts for the label these new steps read.
            return AddReleaseMethod(simpleAnalysis ? AddFeatureMethod(convertedListObjectDetectSetting, protocol) : convertedListObjectDetectSetting);
        }

        /// <summary>
        /// Clones the list and applies both renaming passes in place on the clone. Output names are
        /// settled first, because the placeholder pass copies each method's output name into the
        /// following method's input.
        /// </summary>
        private static ObjectDetectSettingList RenameMethod(ObjectDetectSettingList listObjectDetectSetting)
        {
            ObjectDetectSettingList copyListObjectDetectSetting = (ObjectDetectSettingList)listObjectDetectSetting.Clone();

            RenameMethodOutputName(copyListObjectDetectSetting);
            RenameMethodPreviousOutput(copyListObjectDetectSetting);

            return copyListObjectDetectSetting;
        }

        /// <summary>
        /// Gives each setting's final result the setting's Name. For a setting whose last method
        /// outputs a name other than null or AFTERIMAGE, each object-typed string parameter in a
        /// later setting that equals that name is rewritten to the setting's Name, and then the
        /// last output itself is renamed. Example: setting 0, named "Cell", ends with output "tmp1"
        /// and setting 1 reads "tmp1"; afterwards both write and read "Cell". Earlier settings, and
        /// non-object parameters holding the same text, are left as they are.
        /// </summary>
        private static void RenameMethodOutputName(ObjectDetectSettingList listObjectDetectSetting)
        {
            var MethodInfoDic = ImageAnalyzingInformation.MethodInfoDic;

            for (int i = 0; i < listObjectDetectSetting.Count; i++)
            {
                // A setting with no methods has no output to rename, and Last() would throw on it.
                if (0 < listObjectDetectSetting[i].ImagingAlgorithm.Count)
                {
                    string basename = listObjectDetectSetting[i].ImagingAlgorithm.Last().OutputObjectName;
                    string newname = listObjectDetectSetting[i].Name;

                    if (basename != null && basename != AFTERIMAGE)
                    {
                        for (int j = i + 1; j < listObjectDetectSetting.Count; j++)
                        {
                            ObjectDetectSetting currentObj = listObjectDetectSetting[j];
                            for (int k = 0; k < currentObj.ImagingAlgorithm.Count; k++)
                            {
                                // MethodInfoDic is keyed by the enum member name, so a method
                                // without an entry throws KeyNotFoundException here.
                                var methodInfo = MethodInfoDic[MethodNameToString(currentObj.ImagingAlgorithm[k].MethodName)];
                                foreach (var param in currentObj.ImagingAlgorithm[k].ParameterList)
                                {
                                    // The plain string comparison finds candidates, and the
                                    // method-info check below keeps only parameters declared as
                                    // analysis objects, so a text parameter that happens to equal
                                    // the name is not rewritten.
                                    if (param.ValueType == typeof(string) && (string)param.ValueObj == basename)
                                    {
                                        // Single requires exactly one declared parameter with this
                                        // name and throws InvalidOperationException when there is
                                        // none or more than one.
                                        var valueInfo = methodInfo.ParamValueAndInfos.Single((item) => { return item.ParametaName == param.Name; });
                                        if (valueInfo != null && valueInfo.ValueInfo is AnalysisObjectValueInfo)
                                        {
                                            ((ValueData<string>)param).Value = newname;
                                        }
                                    }
                                }
                            }
                        }
                        // The last output is renamed only after the later settings have been
                        // scanned, because that scan compares against the old name held in
                        // basename.
                        listObjectDetectSetting[i].ImagingAlgorithm.Last().OutputObjectName = newname;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the PREVIOUSOUTPUT placeholder in object-typed parameters to the output of the
        /// preceding method in the same setting, or, for the first method, to the source name built
        /// from SRCCH and ReferenceChannel. Example: with ReferenceChannel 2, a placeholder in
        /// method 0 becomes SRCCH + "2", and a placeholder in method 1 becomes method 0's
        /// OutputObjectName.
        /// </summary>
        private static void RenameMethodPreviousOutput(ObjectDetectSettingList listObjectDetectSetting)
        {
            var MethodInfoDic = ImageAnalyzingInformation.MethodInfoDic;

            var lastOutput = ImageAnalyzingInformation.PREVIOUSOUTPUT;

            for (int i = 0; i < listObjectDetectSetting.Count; i++)
            {
                var currentObj = listObjectDetectSetting[i];

                var prevOutput = ImageAnalyzingInformation.SRCCH + currentObj.ReferenceChannel.ToString();

                //  前処理のループ
                for (int j = 0; j < currentObj.ImagingAlgorithm.Count; j++)
                {
                    var methodInfo = MethodInfoDic[MethodNameToString(currentObj.ImagingAlgorithm[j].MethodName)];
                    foreach (var param in currentObj.ImagingAlgorithm[j].ParameterList)
                    {
                        if (param.ValueType == typeof(string) && (string)param.ValueObj == lastOutput)
                        {
                            var valueInfo = methodInfo.ParamValueAndInfos.Single((item) => { return item.ParametaName == param.Name; });
                            if (valueInfo != null && valueInfo.ValueInfo is AnalysisObjectValueInfo)
                            {
                                ((ValueData<string>)param).Value = prevOutput;
                            }
                        }
                    }

                    // prevOutput is updated after the parameters are rewritten, so each method
                    // receives its predecessor's output and never its own.
                    prevOutput = currentObj.ImagingAlgorithm[j].OutputObjectName;
                }
            }
        }

        #region for perfomance
        /// <summary>
        /// Drops intermediate methods whose outputs no later step reads; the last method of each
        /// setting is never considered, because its output is the setting's result. Settings and
        /// methods are walked backwards so that RemoveAt does not shift positions still to be
        /// visited, and so that a step already dropped no longer counts as a reader. Example: A
        /// writes x, B reads x and writes y, and C is last. If C does not read y, B goes first, and
        /// A then goes too because x has no reader left.
        /// </summary>
        private static ObjectDetectSettingList RemoveMethodForPerformance(ObjectDetectSettingList listObjectDetectSetting)
        {
            ObjectDetectSettingList copyListObjectDetectSetting = (ObjectDetectSettingList)listObjectDetectSetting.Clone();

            for (int i = copyListObjectDetectSetting.Count - 1; 0 <= i; i--)
            {
                ObjectDetectSetting objectDetectSetting = copyListObjectDetectSetting[i];
                // Starting at Count - 2 excludes the final method, so a setting with fewer than
                // two methods skips this loop entirely.
                for (int j = objectDetectSetting.ImagingAlgorithm.Count - 2; 0 <= j; j--)
                {
                    string outputName = objectDetectSetting.ImagingAlgorithm[j].OutputObjectName;

                    //中間出力の場合
                    if (outputName != null)
                    {
                        //使われていない場合は削除
                        if (JudgeDeleteMethod(copyListObjectDetectSetting, outputName, i, j))
                        {
                            objectDetectSetting.ImagingAlgorithm.RemoveAt(j);
                        }
                    }
                }
            }

            return copyListObjectDetectSetting;
        }

        /// <summary>
        /// Returns true only when no object-typed parameter holds outputName, neither after
        /// position cj in setting ci nor anywhere in a later setting. Matching uses the name alone,
        /// so when several steps write the same name, such as WORKINGDATA, a read anywhere later
        /// keeps every earlier writer of that name.
        /// </summary>
        private static bool JudgeDeleteMethod(List<ObjectDetectSetting> listObjectDetectSetting, string outputName, int ci, int cj)
        {
            var MethodInfoDic = ImageAnalyzingInformation.MethodInfoDic;

            ObjectDetectSetting currentObj = listObjectDetectSetting[ci];

            for (int i = cj + 1; i < currentObj.ImagingAlgorithm.Count; i++)
            {
                var methodInfo = MethodInfoDic[MethodNameToString(currentObj.ImagingAlgorithm[i].MethodName)];
                foreach (var param in currentObj.ImagingAlgorithm[i].ParameterList)
                {
                    if (param.ValueType == typeof(string) && (string)param.ValueObj == outputName)
                    {
                        var valueInfo = methodInfo.ParamValueAndInfos.Single((item) => { return item.ParametaName == param.Name; });
                        if (valueInfo != null && valueInfo.ValueInfo is AnalysisObjectValueInfo)
                        {
                            return false;
                        }
                    }
                }
            }

            // Later settings are scanned from their first method, because a setting may read
            // another setting's intermediate names.
            for (int i = ci + 1; i < listObjectDetectSetting.Count; i++)
            {
                ObjectDetectSetting targetObj = listObjectDetectSetting[i];
                for (int j = 0; j < targetObj.ImagingAlgorithm.Count; j++)
                {
                    var methodInfo = MethodInfoDic[MethodNameToString(targetObj.ImagingAlgorithm[j].MethodName)];
                    foreach (var param in targetObj.ImagingAlgorithm[j].ParameterList)
                    {
                        if (param.ValueType == typeof(string) && (string)param.ValueObj == outputName)
                        {
                            var valueInfo = methodInfo.ParamValueAndInfos.Single((item) => { return item.ParametaName == param.Name; });
                            if (valueInfo != null && valueInfo.ValueInfo is AnalysisObjectValueInfo)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Inserts a ReleaseIImageData step after the last reader of each intermediate output,
        /// meaning each non-null output of a method that is not its setting's last. The loops index
        /// listObjectDetectSetting, while the insertions are made through
        /// copyListObjectDetectSetting, which is what the method returns.
        /// </summary>
        private static ObjectDetectSettingList AddReleaseMethod(ObjectDetectSettingList listObjectDetectSetting)
        {
            var MethodInfoDic = ImageAnalyzingInformation.MethodInfoDic;

            ObjectDetectSettingList copyListObjectDetectSetting = (ObjectDetectSettingList)listObjectDetectSetting.Clone();

            for (int i = 0; i < listObjectDetectSetting.Count; i++)
            {
                ObjectDetectSetting objectDetectSetting = listObjectDetectSetting[i];
                for (int j = 0; j < objectDetectSetting.ImagingAlgorithm.Count - 1; j++)
                {
                    string outputName = objectDetectSetting.ImagingAlgorithm[j].OutputObjectName;

                    //中間出力の場合
                    if(outputName != null)
                    {
                        AddReleaseIImageData(ref copyListObjectDetectSetting, outputName);
                    }
                }
            }

            return copyListObjectDetectSetting;
        }

        /// <summary>
        /// Scans backwards from the last method of the last setting, so the first match is the
        /// final reader. If a ReleaseIImageData for the same name is met first, a release already
        /// follows the last read and nothing is added; this keeps one release per name even when
        /// several steps write it. If no step reads the name, nothing is inserted.
        /// </summary>
        private static void AddReleaseIImageData(ref ObjectDetectSettingList listObjectDetectSetting, string outputName)
        {
            var MethodInfoDic = ImageAnalyzingInformation.MethodInfoDic;

            for (int i = listObjectDetectSetting.Count - 1; 0 <= i; i--)
            {
                ObjectDetectSetting currentObj = listObjectDetectSetting[i];

                for (int j = currentObj.ImagingAlgorithm.Count - 1; 0 <= j; j--)
                {
                    // 開放メソッドが既にあるなら措置不要のためreturn
                    if (currentObj.ImagingAlgorithm[j].MethodName == AnalysisMethodName.ReleaseIImageData)
                    {
                        // Release steps built below carry one string parameter, so casting
                        // ValueObj to string matches them by the released name.
                        if(currentObj.ImagingAlgorithm[j].ParameterList.Exists(x => (string)x.ValueObj == outputName))
                        {
                            return;
                        }
                    }
                    else
                    {
                        var methodInfo = MethodInfoDic[MethodNameToString(currentObj.ImagingAlgorithm[j].MethodName)];
                        foreach (var param in currentObj.ImagingAlgorithm[j].ParameterList)
                        {
                            if (param.ValueType == typeof(string) && (string)param.ValueObj == outputName)
                            {
                                var valueInfo = methodInfo.ParamValueAndInfos.Single((item) => { return item.ParametaName == param.Name; });
                                if (valueInfo != null && valueInfo.ValueInfo is AnalysisObjectValueInfo)
                                {
                                    // The release is placed at j + 1, directly after the final
                                    // reader. Example: for the chain [A writes w, B reads w and
                                    // writes w2, C reads w2], the call for w passes C, finds B,
                                    // and produces A, B, Release(w), C; the call for w2 then adds
                                    // Release(w2) after C.
                                    currentObj.ImagingAlgorithm.Insert(j + 1, new ImagingMethod()
                                    {
                                        MethodName = AnalysisMethodName.ReleaseIImageData,
                                        MethodType = AnalysisMethodType.Special,
                                        OutputObjectName = null,
                                        ParameterList = new List<IValueData>()
                                    {
                                        new ValueData<string>()
                                        {
                                            // This parameter name is fixed in code, whereas the
                                            // conversion steps below read their parameter names by
                                            // reflection.
                                            Name="img",
                                            Value= outputName
                                        }
                                    }
                                    });

                                    // Returning immediately after the insert keeps the loop from
                                    // walking the shifted list, and each call places at most one
                                    // release.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region for multi parallel version
        /// <summary>
        /// Simple mode runs everything as one chain, and a single setting is returned as the same
        /// instance. Otherwise the methods of settings 0 through lastNo are concatenated in order
        /// into a clone of setting lastNo, which keeps that setting's other properties, such as
        /// ReferenceChannel. Settings after lastNo have no methods and are dropped. The earlier
        /// passes already wrote source-channel and cross-setting names into the parameters, so the
        /// joined methods keep reading the names those passes gave them.
        /// </summary>
        private static ObjectDetectSettingList ChangeToSingleObjectDetectSetting(ObjectDetectSettingList listObjectDetectSetting)
        {
			if(listObjectDetectSetting.Count == 1)
			{
				return listObjectDetectSetting;
			}

            // If the list is empty or no setting has any method, lastNo is -1, and the indexer
            // below throws ArgumentOutOfRangeException.
            int lastNo = listObjectDetectSetting.FindLastIndex(x => x.ImagingAlgorithm.Count > 0);

            ImagingAlgorithm newImgAlgo = new ImagingAlgorithm();
            for (int i = 0; i <= lastNo; i++)
            {
                newImgAlgo.AddRange((ImagingAlgorithm)listObjectDetectSetting[i].ImagingAlgorithm.Clone());
            }

            ObjectDetectSetting copyListObjectDetectSetting = (ObjectDetectSetting)listObjectDetectSetting[lastNo].Clone();
            copyListObjectDetectSetting.ImagingAlgorithm = newImgAlgo;
            // The last method's OutputObjectName is not changed here, so after the prefix it no
            // longer equals the setting's Name.
            copyListObjectDetectSetting.Name = FileUtil.InvalidCharsOfFile[0].ToString() + copyListObjectDetectSetting.Name;

            ObjectDetectSettingList newListObjectDetectSetting = new ObjectDetectSettingList();
            newListObjectDetectSetting.Add(copyListObjectDetectSetting);

            return newListObjectDetectSetting;
        }
        #endregion

        /// <summary>
        /// Normalises every method before renaming. The parameter list is rebuilt in the declared
        /// order of ParamValueAndInfos, and parameters the method info does not declare are
        /// dropped. Later code, such as CreateImagingMethodFromFeatureFilter, reads parameters by
        /// position and relies on this order.
        /// </summary>
        private static ObjectDetectSettingList ChangeNullReference(ObjectDetectSettingList listObjectDetectSetting)
        {
            var MethodInfoDic = ImageAnalyzingInformation.MethodInfoDic;

            ObjectDetectSettingList copyListObjectDetectSetting = (ObjectDetectSettingList)listObjectDetectSetting.Clone();

            for (int i = 0; i < copyListObjectDetectSetting.Count; i++)
            {
                ObjectDetectSetting objectDetectSetting = copyListObjectDetectSetting[i];
                for (int j = 0; j < objectDetectSetting.ImagingAlgorithm.Count; j++)
                {
                    // A missing output defaults to the setting's Name for the last method and to
                    // WORKINGDATA for every method before it.
                    string lastDefaultOutputName = (j == objectDetectSetting.ImagingAlgorithm.Count - 1 ? objectDetectSetting.Name : ImageAnalyzingInformation.WORKINGDATA);

                    if (objectDetectSetting.ImagingAlgorithm[j].OutputObjectName == null)
                    {
                        objectDetectSetting.ImagingAlgorithm[j].OutputObjectName = lastDefaultOutputName;
                    }

                    var newParameterList = new List<IValueData>();

                    // A missing object input defaults to the source-channel name for method 0 and
                    // to WORKINGDATA after it, which matches the defaulted output of the preceding
                    // step. Example: in a three-method chain where nothing is set, method 0 reads
                    // the source channel and writes WORKINGDATA, method 1 reads and writes
                    // WORKINGDATA, and method 2 reads WORKINGDATA and writes the setting's Name.
                    string firstDefaultInputName = (j == 0 ? ImageAnalyzingInformation.SRCCH + objectDetectSetting.ReferenceChannel.ToString() : ImageAnalyzingInformation.WORKINGDATA);

                    var methodInfo = MethodInfoDic[MethodNameToString(objectDetectSetting.ImagingAlgorithm[j].MethodName)];
                    foreach (var item in methodInfo.ParamValueAndInfos)
                    {
                        IValueData param = objectDetectSetting.ImagingAlgorithm[j].ParameterList.Find(x => x.Name == item.ParametaName);

                        if (param == null)
                        {
                            if (item.ValueInfo is AnalysisObjectValueInfo)
                            {
                                param = new ValueData<string>()
                                {
                                    Name = item.ParametaName,
                                    Value = firstDefaultInputName
                                };

                            }
                            else
                            {
                                // Combination methods may omit non-object parameters, which are
                                // then left out of the rebuilt list. For any other method type, a
                                // missing non-object parameter has no default, and the whole
                                // conversion throws ArgumentException.
                                if (objectDetectSetting.ImagingAlgorithm[j].MethodType == AnalysisMethodType.Combination)
                                {
                                    continue;
                                }
                                else
                                {
                                    throw new ArgumentException("Invalid Parameter", "listObjectDetectSetting");
                                }
                            }
                        }
                        newParameterList.Add(param);
                    }

                    objectDetectSetting.ImagingAlgorithm[j].ParameterList = newParameterList;
                }
            }

            return copyListObjectDetectSetting;
        }

        /// <summary>
        /// Used only in simple mode. The input and output object types of the last method pick one
        /// of nine handlers, and each handler appends conversion steps to the copy's chain. Pairs
        /// that produce an image from a binary or label input throw.
        /// </summary>
        private static ObjectDetectSettingList AddConvertIImageData(ObjectDetectSettingList listObjectDetectSetting, AnalysisProtocol protocol)
        {
            var dic = new Dictionary<Tuple<AnalysisObjectType, AnalysisObjectType>, Action<ImagingAlgorithm>>()
            {
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image, AnalysisObjectType.Image) ,
                    AddConvertIImageDataOfInImageOutImageCase
                },
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image, AnalysisObjectType.Binary),
                    AddConvertIImageDataOfInImageOutBinaryCase
                },
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Image, AnalysisObjectType.Label),
                    AddConvertIImageDataOfInImageOutLabelCase
                },
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary, AnalysisObjectType.Image),
                    AddConvertIImageDataOfInBinaryOutImageCase
                },
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary, AnalysisObjectType.Binary),
                    AddConvertIImageDataOfInBinaryOutBinaryCase
                },
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Binary, AnalysisObjectType.Label),
                    AddConvertIImageDataOfInBinaryOutLabelCase
                },
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label, AnalysisObjectType.Image),
                    AddConvertIImageDataOfInLabelOutImageCase
                },
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label, AnalysisObjectType.Binary),
                    AddConvertIImageDataOfInLabelOutBinaryCase
                },
                {
                    new Tuple<AnalysisObjectType, AnalysisObjectType>(AnalysisObjectType.Label, AnalysisObjectType.Label),
                    AddConvertIImageDataOfInLabelOutLabelCase
                },
            };

            // The single-setting requirement is checked before cloning. In the pipeline,
            // ChangeToSingleObjectDetectSetting has already reduced the list to one setting.
            if (listObjectDetectSetting.Count != 1)
            {
                throw new ArgumentException("Invalid Parameter", "listObjectDetectSetting");
            }

            ObjectDetectSettingList copyListObjectDetectSetting = (ObjectDetectSettingList)listObjectDetectSetting.Clone();

            AnalysisObjectType inType, outType;

            // The types come from the last method of the input list, and the handler changes the
            // copy's chain, re-reading that chain's last method for the names.
            GetInputAndOutputInfoOfImageingMethod(listObjectDetectSetting[0].ImagingAlgorithm.Last(), out inType, out outType);
            // Tuple compares its items by value, so a freshly built key finds its entry, while a
            // type pair not listed throws KeyNotFoundException.
            dic[new Tuple<AnalysisObjectType, AnalysisObjectType>(inType, outType)](copyListObjectDetectSetting[0].ImagingAlgorithm);

            return copyListObjectDetectSetting;
        }

        private static void GetInputAndOutputInfoOfImageingMethod(ImagingMethod method, out AnalysisObjectType inType, out AnalysisObjectType outType)
        {
            string inName;
            string outName;

            GetInputAndOutputInfoOfImageingMethod(method, out inType, out outType, out inName, out outName);
        }

        /// <summary>
        /// The output type comes from the method info's OutputInfo, and the output name from the
        /// method. The input type and name come from the first declared object-typed parameter
        /// only, so a method with several object inputs reports its first. If either part is
        /// missing from the method info, ArgumentException is thrown.
        /// </summary>
        private static void GetInputAndOutputInfoOfImageingMethod(ImagingMethod method, out AnalysisObjectType inType, out AnalysisObjectType outType, out string inName, out string outName)
        {
            var methodInfo = ImageAnalyzingInformation.MethodInfoDic[MethodNameToString(method.MethodName)];

            if (methodInfo.OutputInfo != null)
            {
                outType = methodInfo.OutputInfo.ObjectType;
                outName = method.OutputObjectName;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter");
            }

            var inputInfo = methodInfo.ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
            if (inputInfo != null)
            {
                inType = ((AnalysisObjectValueInfo)inputInfo.ValueInfo).ObjectType;
                inName = (string)method.ParameterList.Find(x => x.Name == inputInfo.ParametaName).ValueObj;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter");
            }
        }

        /// <summary>
        /// For image input and image output, both the last method's input and its result are
        /// converted with ConvertIImageDataToImageStackF32 at the end of the chain, written as
        /// BEFOREIMAGE and AFTERIMAGE.
        /// </summary>
        private static void AddConvertIImageDataOfInImageOutImageCase(ImagingAlgorithm imagingAlgorithm)
        {
            AnalysisMethodName newMethodName = AnalysisMethodName.ConvertIImageDataToImageStackF32;
            AnalysisMethodType newAnalysisMethodType = AnalysisMethodType.Special;
            // Parameter names are read by reflection from the ImageAnalyzingMethods method whose
            // name equals the enum member. If no such method exists, GetMethod returns null and
            // this line throws. Position 0 receives the object name and position 1 an empty
            // string.
            var paramInfo = typeof(ImageAnalyzingMethods).GetMethod(newMethodName.ToString()).GetParameters();

            AnalysisObjectType inType, outType;
            string inName, outName;
            GetInputAndOutputInfoOfImageingMethod(imagingAlgorithm.Last(), out inType, out outType, out inName, out outName);

            var newMethods = new ImagingMethod[2];

            newMethods[0] = CreateImagingMethod(
                        newMethodName,
                        newAnalysisMethodType,
                        BEFOREIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo[0].Name,
                                Value=inName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo[1].Name,
                                Value=""
                            }
                        });

            newMethods[1] = CreateImagingMethod(
                        newMethodName,
                        newAnalysisMethodType,
                        AFTERIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo[0].Name,
                                Value=outName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo[1].Name,
                                Value=""
                            }
                        });

            imagingAlgorithm.AddRange(newMethods);
        }

        /// <summary>
        /// For image input and binary output, the input is converted with
        /// ConvertIImageDataToImageStackF32 as BEFOREIMAGE, and the output with
        /// ConvertIImageDataToImageStackU8 as AFTERIMAGE.
        /// </summary>
        private static void AddConvertIImageDataOfInImageOutBinaryCase(ImagingAlgorithm imagingAlgorithm)
        {
            AnalysisMethodName newMethodName1 = AnalysisMethodName.ConvertIImageDataToImageStackF32;
            var paramInfo1 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName1.ToString()).GetParameters();
            AnalysisMethodName newMethodName2 = AnalysisMethodName.ConvertIImageDataToImageStackU8;
            var paramInfo2 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName2.ToString()).GetParameters();
            AnalysisMethodType newAnalysisMethodType = AnalysisMethodType.Special;

            AnalysisObjectType inType, outType;
            string inName, outName;
            GetInputAndOutputInfoOfImageingMethod(imagingAlgorithm.Last(), out inType, out outType, out inName, out outName);

            var newMethods = new ImagingMethod[2];

            newMethods[0] = CreateImagingMethod(
                        newMethodName1,
                        newAnalysisMethodType,
                        BEFOREIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo1[0].Name,
                                Value=inName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo1[1].Name,
                                Value=""
                            }
                        });

            newMethods[1] = CreateImagingMethod(
                        newMethodName2,
                        newAnalysisMethodType,
                        AFTERIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo2[0].Name,
                                Value=outName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo2[1].Name,
                                Value=""
                            }
                        });

            imagingAlgorithm.AddRange(newMethods);
        }

        /// <summary>
        /// For image input and label output, the input is converted with
        /// ConvertIImageDataToImageStackF32 as BEFOREIMAGE, and the output with
        /// ConvertIImageDataToYRegions as AFTERIMAGE.
        /// </summary>
        private static void AddConvertIImageDataOfInImageOutLabelCase(ImagingAlgorithm imagingAlgorithm)
        {
            AnalysisMethodName newMethodName1 = AnalysisMethodName.ConvertIImageDataToImageStackF32;
            var paramInfo1 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName1.ToString()).GetParameters();
            AnalysisMethodName newMethodName2 = AnalysisMethodName.ConvertIImageDataToYRegions;
            var paramInfo2 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName2.ToString()).GetParameters();
            AnalysisMethodType newAnalysisMethodType = AnalysisMethodType.Special;

            AnalysisObjectType inType, outType;
            string inName, outName;
            GetInputAndOutputInfoOfImageingMethod(imagingAlgorithm.Last(), out inType, out outType, out inName, out outName);

            var newMethods = new ImagingMethod[2];

            newMethods[0] = CreateImagingMethod(
                        newMethodName1,
                        newAnalysisMethodType,
                        BEFOREIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo1[0].Name,
                                Value=inName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo1[1].Name,
                                Value=""
                            }
                        });

            newMethods[1] = CreateImagingMethod(
                        newMethodName2,
                        newAnalysisMethodType,
                        AFTERIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo2[0].Name,
                                Value=outName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo2[1].Name,
                                Value=""
                            }
                        });

            imagingAlgorithm.AddRange(newMethods);
        }

        /// <summary>
        /// This pair is rejected, so ConvertAnalysisProtocol fails with ArgumentException for such
        /// a chain in simple mode.
        /// </summary>
        private static void AddConvertIImageDataOfInBinaryOutImageCase(ImagingAlgorithm imagingAlgorithm)
        {
            throw new ArgumentException("Invalid Case");
        }

        /// <summary>
        /// For binary input and binary output, both the input and the output are converted with
        /// ConvertIImageDataToImageStackU8. In addition, FindNameAndMethodID traces the binary
        /// input back through the chain to the image it was made from. If one is found, a
        /// ConvertIImageDataToImageStackF32 conversion of that image, written as FLOATIMAGE, is
        /// inserted directly after the step that produced it.
        /// </summary>
        private static void AddConvertIImageDataOfInBinaryOutBinaryCase(ImagingAlgorithm imagingAlgorithm)
        {
            AnalysisMethodName newMethodName1 = AnalysisMethodName.ConvertIImageDataToImageStackF32;
            var paramInfo1 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName1.ToString()).GetParameters();
            AnalysisMethodName newMethodName2 = AnalysisMethodName.ConvertIImageDataToImageStackU8;
            var paramInfo2 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName2.ToString()).GetParameters();
            AnalysisMethodType newAnalysisMethodType = AnalysisMethodType.Special;

            AnalysisObjectType inType, outType;
            string inName, outName;
            GetInputAndOutputInfoOfImageingMethod(imagingAlgorithm.Last(), out inType, out outType, out inName, out outName);

            var newMethods = new ImagingMethod[3];

            newMethods[0] = CreateImagingMethod(
                        newMethodName2,
                        newAnalysisMethodType,
                        BEFOREIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo2[0].Name,
                                Value=inName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo2[1].Name,
                                Value=""
                            }
                        });

            newMethods[1] = CreateImagingMethod(
                        newMethodName2,
                        newAnalysisMethodType,
                        AFTERIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo2[0].Name,
                                Value=outName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo2[1].Name,
                                Value=""
                            }
                        });


            string newOutputName;
            int index;
            // The search starts at Count - 2, the step before the last method, because the last
            // method reads inName rather than producing it.
            FindNameAndMethodID(imagingAlgorithm, imagingAlgorithm.Count - 2, inName, AnalysisObjectType.Image, out newOutputName, out index);

            if (newOutputName != null)
            {
                newMethods[2] = CreateImagingMethod(
                            newMethodName1,
                            newAnalysisMethodType,
                            FLOATIMAGE,
                            new List<IValueData>()
                            {
                                new ValueData<string>()
                                {
                                    Name=paramInfo1[0].Name,
                                    Value=newOutputName
                                },
                                new ValueData<string>()
                                {
                                    Name=paramInfo1[1].Name,
                                    Value=""
                                }
                            });
                // The insert happens before the two Add calls, so index + 1 is still a position in
                // the original chain.
                imagingAlgorithm.Insert(index + 1, newMethods[2]);
            }

            imagingAlgorithm.Add(newMethods[0]);
            imagingAlgorithm.Add(newMethods[1]);
        }

        /// <summary>
        /// For binary input and label output, the input is converted with
        /// ConvertIImageDataToImageStackU8 as BEFOREIMAGE and the output with
        /// ConvertIImageDataToYRegions as AFTERIMAGE, plus the same FLOATIMAGE conversion of the
        /// originating image as in the binary-to-binary case.
        /// </summary>
        private static void AddConvertIImageDataOfInBinaryOutLabelCase(ImagingAlgorithm imagingAlgorithm)
        {
            AnalysisMethodName newMethodName1 = AnalysisMethodName.ConvertIImageDataToImageStackF32;
            var paramInfo1 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName1.ToString()).GetParameters();
            AnalysisMethodName newMethodName2 = AnalysisMethodName.ConvertIImageDataToImageStackU8;
            var paramInfo2 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName2.ToString()).GetParameters();
            AnalysisMethodName newMethodName3 = AnalysisMethodName.ConvertIImageDataToYRegions;
            var paramInfo3 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName3.ToString()).GetParameters();
            AnalysisMethodType newAnalysisMethodType = AnalysisMethodType.Special;

            AnalysisObjectType inType, outType;
            string inName, outName;
            GetInputAndOutputInfoOfImageingMethod(imagingAlgorithm.Last(), out inType, out outType, out inName, out outName);

            var newMethods = new ImagingMethod[3];

            newMethods[0] = CreateImagingMethod(
                        newMethodName2,
                        newAnalysisMethodType,
                        BEFOREIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo2[0].Name,
                                Value=inName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo2[1].Name,
                                Value=""
                            }
                        });

            newMethods[1] = CreateImagingMethod(
                        newMethodName3,
                        newAnalysisMethodType,
                        AFTERIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo3[0].Name,
                                Value=outName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo3[1].Name,
                                Value=""
                            }
                        });


            string newOutputName;
            int index;
            FindNameAndMethodID(imagingAlgorithm, imagingAlgorithm.Count - 2, inName, AnalysisObjectType.Image, out newOutputName, out index);

            if (newOutputName != null)
            {
                newMethods[2] = CreateImagingMethod(
                            newMethodName1,
                            newAnalysisMethodType,
                            FLOATIMAGE,
                            new List<IValueData>()
                            {
                                new ValueData<string>()
                                {
                                    Name=paramInfo1[0].Name,
                                    Value=newOutputName
                                },
                                new ValueData<string>()
                                {
                                    Name=paramInfo1[1].Name,
                                    Value=""
                                }
                            });
                imagingAlgorithm.Insert(index + 1, newMethods[2]);
            }

            imagingAlgorithm.Add(newMethods[0]);
            imagingAlgorithm.Add(newMethods[1]);
        }

        /// <summary>
        /// This pair is rejected in the same way as binary input with image output.
        /// </summary>
        private static void AddConvertIImageDataOfInLabelOutImageCase(ImagingAlgorithm imagingAlgorithm)
        {
            throw new ArgumentException("Invalid Case");
        }

        /// <summary>
        /// outputType 1 makes the AFTERIMAGE conversion use ConvertIImageDataToImageStackU8,
        /// matching a binary result.
        /// </summary>
        private static void AddConvertIImageDataOfInLabelOutBinaryCase(ImagingAlgorithm imagingAlgorithm)
        {
            AddConvertIImageDataOfInLabelBase(imagingAlgorithm, 1);
        }

        /// <summary>
        /// outputType 0 keeps ConvertIImageDataToYRegions for the AFTERIMAGE conversion, matching a
        /// label result.
        /// </summary>
        private static void AddConvertIImageDataOfInLabelOutLabelCase(ImagingAlgorithm imagingAlgorithm)
        {
            AddConvertIImageDataOfInLabelBase(imagingAlgorithm, 0);
        }

        /// <summary>
        /// The input label is converted with ConvertIImageDataToYRegions as BEFOREIMAGE. The code
        /// then traces up to two sources: the binary the label came from, converted with
        /// ConvertIImageDataToImageStackU8 as BINARYIMAGE, and the image behind that binary,
        /// converted with ConvertIImageDataToImageStackF32 as FLOATIMAGE. Each conversion is
        /// inserted after its producer, so up to four methods are added.
        /// </summary>
        private static void AddConvertIImageDataOfInLabelBase(ImagingAlgorithm imagingAlgorithm, int outputType)
        {
            AnalysisMethodName newMethodName1 = AnalysisMethodName.ConvertIImageDataToImageStackF32;
            var paramInfo1 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName1.ToString()).GetParameters();
            AnalysisMethodName newMethodName2 = AnalysisMethodName.ConvertIImageDataToImageStackU8;
            var paramInfo2 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName2.ToString()).GetParameters();
            AnalysisMethodName newMethodName3 = AnalysisMethodName.ConvertIImageDataToYRegions;
            var paramInfo3 = typeof(ImageAnalyzingMethods).GetMethod(newMethodName3.ToString()).GetParameters();
            AnalysisMethodType newAnalysisMethodType = AnalysisMethodType.Special;

            AnalysisObjectType inType, outType;
            string inName, outName;
            GetInputAndOutputInfoOfImageingMethod(imagingAlgorithm.Last(), out inType, out outType, out inName, out outName);

            var newMethods = new ImagingMethod[4];

            newMethods[0] = CreateImagingMethod(
                        newMethodName3,
                        newAnalysisMethodType,
                        BEFOREIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo3[0].Name,
                                Value=inName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo3[1].Name,
                                Value=""
                            }
                        });
            newMethods[1] = outputType == 0 ? CreateImagingMethod(
                        newMethodName3,
                        newAnalysisMethodType,
                        AFTERIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo3[0].Name,
                                Value=outName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo3[1].Name,
                                Value=""
                            }
                        }) : CreateImagingMethod(
                        newMethodName2,
                        newAnalysisMethodType,
                        AFTERIMAGE,
                        new List<IValueData>()
                        {
                            new ValueData<string>()
                            {
                                Name=paramInfo2[0].Name,
                                Value=outName
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo2[1].Name,
                                Value=""
                            }
                        });


            string newOutputName1;
            int index1;
            // Example: with the chain [Smooth reads the source and writes W1 as an image,
            // Threshold writes W2 as binary, Label writes L, Erode reads L], the search from index
            // 2 passes Label, which outputs no binary, follows W2 to Threshold, and stops with
            // index1 = 1. The image search then stops at Smooth. The result is Smooth, F32(W1),
            // Threshold, U8(W2), Label, Erode, and then the two end conversions.
            FindNameAndMethodID(imagingAlgorithm, imagingAlgorithm.Count - 2, inName, AnalysisObjectType.Binary, out newOutputName1, out index1);

            if (newOutputName1 != null)
            {
                newMethods[2] = CreateImagingMethod(
                            newMethodName2,
                            newAnalysisMethodType,
                            BINARYIMAGE,
                            new List<IValueData>()
                            {
                                new ValueData<string>()
                                {
                                    Name=paramInfo2[0].Name,
                                    Value=newOutputName1
                                },
                                new ValueData<string>()
                                {
                                    Name=paramInfo2[1].Name,
                                    Value=""
                                }
                            });
                // Inserting at index1 + 1 leaves positions up to index1 unchanged, so
                // imagingAlgorithm[index1] below is still the binary producer.
                imagingAlgorithm.Insert(index1 + 1, newMethods[2]);
            }

            string newOutputName2;
            int index2;
            // 多値ならば多値化のImageを探す
            if (newOutputName1 != null)
            {
                var MethodInfoDic = ImageAnalyzingInformation.MethodInfoDic;

                // The binary producer's first declared object input names the data it was made
                // from; a producer without one throws ArgumentException.
                var inputInfo = MethodInfoDic[MethodNameToString(imagingAlgorithm[index1].MethodName)].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
                if (inputInfo == null)
                {
                    throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
                }

                string newInputName = (string)imagingAlgorithm[index1].ParameterList.Find(x => x.Name == inputInfo.ParametaName).ValueObj;

                // Starting at index1 - 1 with the producer's input makes the image search follow
                // the chain that fed the binary rather than the chain of the label.
                FindNameAndMethodID(imagingAlgorithm, index1 - 1, newInputName, AnalysisObjectType.Image, out newOutputName2, out index2);
            }
            else
            {
                // When no binary is found, the image is traced directly from the label input, as
                // in the binary-input handlers.
                FindNameAndMethodID(imagingAlgorithm, imagingAlgorithm.Count - 2, inName, AnalysisObjectType.Image, out newOutputName2, out index2);
            }

            if (newOutputName2 != null)
            {
                newMethods[3] = CreateImagingMethod(
                            newMethodName1,
                            newAnalysisMethodType,
                            FLOATIMAGE,
                            new List<IValueData>()
                            {
                                new ValueData<string>()
                                {
                                    Name=paramInfo1[0].Name,
                                    Value=newOutputName2
                                },
                                new ValueData<string>()
                                {
                                    Name=paramInfo1[1].Name,
                                    Value=""
                                }
                            });
                imagingAlgorithm.Insert(index2 + 1, newMethods[3]);
            }

            imagingAlgorithm.Add(newMethods[0]);
            imagingAlgorithm.Add(newMethods[1]);
        }


        private static ImagingMethod CreateImagingMethod(AnalysisMethodName methodName, AnalysisMethodType type, string outName, List<IValueData> paramList)
        {
            return new ImagingMethod()
            {
                MethodName = methodName,
                MethodType = type,
                OutputObjectName = outName,
                ParameterList = paramList
            };
        }


        /// <summary>
        /// Traces a data name backwards to the nearest step that produces it as type anaType.
        /// Moving from ID towards 0, a step writing inputName either has output type anaType, which
        /// ends the search, or has another type, in which case the search continues with that
        /// step's first object input. The name returned is the matching output; if the trace runs
        /// past step 0, it is the last traced name when step index declares its object input as
        /// anaType, and null otherwise. Callers insert their conversion right after methodID.
        /// </summary>
        private static void FindNameAndMethodID(ImagingAlgorithm imagingAlgorithm, int ID, string inputName, AnalysisObjectType anaType, out string name, out int methodID)
        {
            var MethodInfoDic = ImageAnalyzingInformation.MethodInfoDic;

            // If no step writes the name, index stays at ID + 1. With callers passing Count - 2,
            // that is the last method, whose declared input type then decides the result.
            int index = ID + 1;

            for (; 0 <= ID; ID--)
            {
                if (imagingAlgorithm[ID].OutputObjectName == inputName)
                {
                    index = ID;

                    // A method without OutputInfo is treated like a type mismatch and is traced
                    // through.
                    if (MethodInfoDic[MethodNameToString(imagingAlgorithm[ID].MethodName)].OutputInfo == null || MethodInfoDic[MethodNameToString(imagingAlgorithm[ID].MethodName)].OutputInfo.ObjectType != anaType)
                    {
                        var inputInfo = MethodInfoDic[MethodNameToString(imagingAlgorithm[ID].MethodName)].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);

                        if (inputInfo != null)
                        {
                            inputName = (string)imagingAlgorithm[ID].ParameterList.Find(x => x.Name == inputInfo.ParametaName).ValueObj;
                        }
                        else
                        {
                            throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
                        }
                    }
                    else
                    {
                        // This step produces anaType, so index and inputName now identify the
                        // producer.
                        break;
                    }
                }
            }

            // Example: searching [Threshold reads the source name and writes W as binary, Label
            // reads W] for Image from index 0: Threshold writes W but outputs binary, so the trace
            // moves on to the source name. The loop then ends, and since Threshold declares its
            // input as Image, the method returns that source name with methodID 0, and the
            // conversion is inserted right after Threshold.
            if (ID < 0)
            {
                var valueInfo = MethodInfoDic[MethodNameToString(imagingAlgorithm[index].MethodName)].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
                if (valueInfo != null && ((AnalysisObjectValueInfo)valueInfo.ValueInfo).ObjectType == anaType)
                {
                    name = inputName;
                }
                else
                {
                    name = null;
                }
            }
            else
            {
                // After the break, index equals ID, and that step's output is the traced name.
                name = imagingAlgorithm[index].OutputObjectName;
            }

            methodID = index;
        }

        #region Convert Basic To Advance
        /// <summary>
        /// For each classifier type that has classifier information, every setting's chain is
        /// passed to ConvertAdvanceMethod, and the output names are then remapped across the whole
        /// list by ConvertOutputObjectName, using the map those conversions filled. The map is
        /// cleared for each classifier, so one pass's renames are applied before the next pass
        /// begins.
        /// </summary>
        private static ObjectDetectSettingList ConvertBasicToAdvance(ObjectDetectSettingList listObjectDetectSetting)
        {
            // 解析区分ごとにメソッド名を変更する
            ObjectDetectSettingList copyListObjectDetectSetting = (ObjectDetectSettingList)listObjectDetectSetting.Clone();

            // 共通の出力名リストを用意しておく。
            var outputNameMap = new Dictionary<string, string>();

            // 解析区分ごとに変換
            foreach (ClassifierType classifierType in Enum.GetValues(typeof(ClassifierType)))
            {
                // UserDefined_2D/3D and LSTM_L2 are named by callers, but no classifier
                // information stands for them in this build.
                if (!ImageAnalyzingInformation.HasClassifierInformation(classifierType))
                {
                    continue;
                }
                outputNameMap.Clear();

                foreach (ObjectDetectSetting objDtl in copyListObjectDetectSetting)
                {
                    // This variable holds the chain as it was before conversion, and the converted
                    // chain is assigned back to objDtl.ImagingAlgorithm.
                    ImagingAlgorithm clonedList = objDtl.ImagingAlgorithm;
                    objDtl.ImagingAlgorithm = ImageAnalyzingInformation.ConvertAdvanceMethod(
                        objDtl.Name, objDtl.ReferenceChannel, classifierType, clonedList, outputNameMap);


                    if (classifierType == ClassifierType.UserDefined_2D || classifierType == ClassifierType.UserDefined_3D)
                    {
                        // For user-defined classifiers whose conversion changed the chain length,
                        // the converted steps are realigned against the chain from before
                        // conversion. Each CommonSpecial_Expand0_static step stands for four
                        // converted steps, of which the last two are kept; each
                        // CommonSpecial_Expand1_static step stands for two, of which the second is
                        // kept; any other step stands for one. Example: [Expand0, X] converted to
                        // [a, b, c, d, x] becomes [c, d, x].
                        if (clonedList.Count != objDtl.ImagingAlgorithm.Count)
                        {
                            // The clone is taken before Clear, because objDtl.ImagingAlgorithm is
                            // the converted list itself, and clearing it first would lose the
                            // entries about to be copied.
                            ImagingAlgorithm clonedList2 = (ImagingAlgorithm)objDtl.ImagingAlgorithm.Clone();
                            objDtl.ImagingAlgorithm.Clear();
                            int i = 0;
                            int j = 0;
                            while (i < clonedList.Count)
                            {
                                if (AnalysisMethodName.CommonSpecial_Expand0_static == clonedList[i].MethodName)
                                {
                                    j += 2; //　拡張する時は大きい順にSort後、小さい順にSortが必要。
                                    objDtl.ImagingAlgorithm.Add(clonedList2[j]);
                                    j++;
                                }
                                else if (AnalysisMethodName.CommonSpecial_Expand1_static == clonedList[i].MethodName)
                                {
                                    j++;
                                }

                                objDtl.ImagingAlgorithm.Add(clonedList2[j]);
                                i++;
                                j++;
                            }
                        }
                    }
                }
                // Remapping runs once per classifier, after every setting has been converted, so
                // references between settings are updated together.
                ImageAnalyzingInformation.ConvertOutputObjectName(copyListObjectDetectSetting, outputNameMap);
            }

            return copyListObjectDetectSetting;
        }
        #endregion

        #region Add Convert Feature method from Feature Filter method
        /// <summary>
        /// Used only in simple mode, on the first setting. The backward scan passes over Special
        /// steps, such as the appended conversions, and stops at the first step of any other type.
        /// If that step is a FeatureFilter, a feature step and a region conversion are inserted in
        /// front of it; any other type leaves the chain unchanged. Example: for [Threshold, Label,
        /// Filter, ConvBefore, ConvAfter], the scan stops at index 2, and the two new steps take
        /// positions 2 and 3, ahead of the filter.
        /// </summary>
        private static ObjectDetectSettingList AddFeatureMethod(ObjectDetectSettingList listObjectDetectSetting, AnalysisProtocol protocol)
        {
            ObjectDetectSettingList copyListObjectDetectSetting = (ObjectDetectSettingList)listObjectDetectSetting.Clone();

            var copyImagingMethod = copyListObjectDetectSetting.First().ImagingAlgorithm;

            for (int i = copyImagingMethod.Count - 1; 0 <= i; i--)
            {
                var imgMethod = copyImagingMethod[i];
                if (imgMethod.MethodType != AnalysisMethodType.Special)
                {
                    if (imgMethod.MethodType == AnalysisMethodType.FeatureFilter)
                    {
                        var addedImagingMethod = CreateImagingMethodArrayFromFeatureFilter(imgMethod, protocol.ChannelSetting.ZTarget);

                        // InsertRange at i places the new steps before the filter, and the break
                        // that follows means the shifted indices are never revisited.
                        copyImagingMethod.InsertRange(i, addedImagingMethod);
                    }

                    break;
                }
            }

            return copyListObjectDetectSetting;
        }

        /// <summary>
        /// Returns the feature step built from the filter, followed by a
        /// ConvertIImageDataToYRegions of the filter's first parameter, written as
        /// FEATUREFILTERREGION.
        /// </summary>
        private static ImagingMethod[] CreateImagingMethodArrayFromFeatureFilter(ImagingMethod method, ZTargetEnum zTarget)
        {
            var newMethods = new ImagingMethod[2];
            newMethods[0] = CreateImagingMethodFromFeatureFilter(method, zTarget);
            {
                AnalysisMethodName newMethodName = AnalysisMethodName.ConvertIImageDataToYRegions;
                var paramInfo = typeof(ImageAnalyzingMethods).GetMethod(newMethodName.ToString()).GetParameters();
                AnalysisMethodType newAnalysisMethodType = AnalysisMethodType.Special;

                newMethods[1] = CreateImagingMethod(
                            newMethodName,
                            newAnalysisMethodType,
                            FEATUREFILTERREGION,
                            new List<IValueData>()
                            {
                            new ValueData<string>()
                            {
                                // The filter's first parameter is read by position, and that
                                // position follows the declared order that ChangeNullReference
                                // set.
                                Name=paramInfo[0].Name,
                                Value=(string)method.ParameterList[0].ValueObj
                            },
                            new ValueData<string>()
                            {
                                Name=paramInfo[1].Name,
                                Value=""
                            }
                            });
            }
            return newMethods;
        }

        /// <summary>
        /// Maps the filter to its feature method for the current dimension and copies its
        /// parameters by position, naming them from the argument table. Parameter 0 is always
        /// copied as a string. More than two parameters adds parameter 1 as a string, and more than
        /// three also adds a double and a bool. Example: a 2D filter keyed Feature_CentroidX with
        /// three parameters yields FilterRegion_CentroidX, with imgLabel and centerPositionX set
        /// from its first two. The result is a Special step that writes FEATUREVALUE.
        /// </summary>
        private static ImagingMethod CreateImagingMethodFromFeatureFilter(ImagingMethod method, ZTargetEnum zTarget)
        {
            var oldType = method.MethodName;
            // ZTarget ThreeD selects the 3D tables, and any other value selects the 2D ones.
            var targetNameMap = zTarget == ZTargetEnum.ThreeD ? FilterNameToFeatureName3DMap : FilterNameToFeatureName2DMap;
            var targetParamMap = zTarget == ZTargetEnum.ThreeD ? FilterNameToArgumentName3DMap : FilterNameToArgumentName2DMap;

            var paramList = new List<IValueData>();
            paramList.Add(new ValueData<string>()
            {
                Name = targetParamMap[oldType][0],
                Value = (string)method.ParameterList[0].ValueObj
            });

            // A filter with two parameters or fewer stops here, so only its label input is passed
            // on.
            if (method.ParameterList.Count > 2)
            {
                paramList.Add(new ValueData<string>()
                {
                    Name = targetParamMap[oldType][1],
                    Value = (string)method.ParameterList[1].ValueObj
                });
                if (method.ParameterList.Count > 3)
                {
                    // These casts unbox, so the stored values must be exactly a double and a bool;
                    // any other boxed type throws InvalidCastException.
                    paramList.Add(new ValueData<double>()
                    {
                        Name = targetParamMap[oldType][2],
                        Value = (Double)method.ParameterList[2].ValueObj
                    });
                    paramList.Add(new ValueData<bool>()
                    {
                        Name = targetParamMap[oldType][3],
                        Value = (bool)method.ParameterList[4].ValueObj
                    });
                }
            }

            return new ImagingMethod()
            {
                MethodName = targetNameMap[method.MethodName],
                MethodType = AnalysisMethodType.Special,
                OutputObjectName = FEATUREVALUE,
                ParameterList = paramList
            };
        }

        #endregion

        /// <summary>
        /// Takes the dimension from protocol.ChannelSetting.ZTarget.
        /// </summary>
        internal static List<FeatureInfo> ConvertListFeatureInfo(List<FeatureInfo> listFeatureInfo, AnalysisProtocol protocol)
        {
            return ConvertListFeatureInfo(listFeatureInfo, protocol.ChannelSetting.ZTarget);
        }

        #region Convert FeatureInfo
        /// <summary>
        /// Each feature contributes one or more entries, kept in input order, and an empty input
        /// gives an empty list.
        /// </summary>
        internal static List<FeatureInfo> ConvertListFeatureInfo(List<FeatureInfo> listFeatureInfo, ZTargetEnum zTarget)
        {
            // 情報をアップデートする
            List<FeatureInfo> updatedList = new List<FeatureInfo>();
            foreach (var featureInfo in listFeatureInfo)
            {
                updatedList.AddRange(ConvertFeatureInfo(featureInfo, zTarget));
            }

            return updatedList;
        }

        /// <summary>
        /// Also repeats the converted features for each linked object. For every target from
        /// GetFeatureConvertParameterOfLinkSetting, each converted feature is cloned with that
        /// TargetObjectName. A grouped target also gets one Int32 CountNotNull entry and, for each
        /// converted feature, one copy per function in groupFunctions. Example: with root Cell, one
        /// one-to-many target Spot and the converted list [Area], the result holds Area for Cell
        /// plus Count, Area and Area with Plus for Spot, four entries in all.
        /// </summary>
        private static List<FeatureInfo> ConvertListFeatureInfo(List<FeatureInfo> listFeatureInfo, ObjectLinkSetting linkSetting, ZTargetEnum zTarget)
        {
            // 情報をアップデートする
            List<FeatureInfo> updatedList = new List<FeatureInfo>();
            foreach (var featureInfo in listFeatureInfo)
            {
                updatedList.AddRange(ConvertFeatureInfo(featureInfo, zTarget));
            }

            // リンクを追加する
            var groupFunctions = new List<GroupFunctionType> { GroupFunctionType.Plus };
            // groupFunctions holds only Plus, so each grouped feature yields exactly one extra
            // copy.
            var listFeatureInfoWithLink = new List<FeatureInfo>();
            foreach (var item in GetFeatureConvertParameterOfLinkSetting(linkSetting))
            {
                if (item.Value)
                {
                    // The count entry is not given a FeatureType here; it names the target and
                    // counts non-null values as Int32.
                    FeatureInfo countFeatureInfo = new FeatureInfo()
                    {
                        TargetObjectName = item.Key,
                        DataType = typeof(Int32).FullName,
                        GroupFunction = GroupFunctionType.CountNotNull
                    };
                    listFeatureInfoWithLink.Add(countFeatureInfo);
                }

                foreach (var featureInfo in updatedList)
                {
                    FeatureInfo newFeatureInfo = featureInfo.Clone() as FeatureInfo;

                    newFeatureInfo.TargetObjectName = item.Key;

                    listFeatureInfoWithLink.Add(newFeatureInfo);

                    if (item.Value)
                    {
                        foreach (var groupFunction in groupFunctions)
                        {
                            FeatureInfo groupfeatureInfo = newFeatureInfo.Clone() as FeatureInfo;

                            groupfeatureInfo.GroupFunction = groupFunction;

                            listFeatureInfoWithLink.Add(groupfeatureInfo);
                        }
                    }
                }
            }

            return listFeatureInfoWithLink;
        }

        /// <summary>
        /// The root is never grouped. A target reached by several sub-links is grouped if any of
        /// them is a one-to-many (tree) link, since false never overwrites true.
        /// </summary>
        private static Dictionary<string, bool> GetFeatureConvertParameterOfLinkSetting(ObjectLinkSetting linkSetting)
        {
            // Keys are object names, and each value records whether that object's features receive
            // the count entry and the group-function copies in ConvertListFeatureInfo.
            // Dictionary.Add throws on a duplicate key, which is why a target reached twice goes
            // through the ContainsKey branch.
            var ParameterDictionary = new Dictionary<string, bool>();

            ParameterDictionary.Add(linkSetting.RootLinkSetting.Name, false);

            foreach (var sublinkSetting in linkSetting.SubLinkSettingList)
            {
                bool isTree = sublinkSetting.Relationship == RelationshipType.OneToMany;
                if (!ParameterDictionary.ContainsKey(sublinkSetting.TrgetNode))
                {
                    ParameterDictionary.Add(sublinkSetting.TrgetNode, isTree);
                }
                else
                {
                    if (isTree)
                    {
                        ParameterDictionary[sublinkSetting.TrgetNode] = isTree;
                    }
                }
            }

            return ParameterDictionary;
        }

        /// <summary>
        /// Expands one feature. A type found in FeatureInfoChangeItemDic yields one clone for each
        /// item in its TwoD or ThreeD list, and a type found only in ChangeFeatureInfoDic yields
        /// one clone. Anything else, including a null FeatureType, is returned as the same
        /// instance. Each clone takes the item's FeatureType and Unit, so a null item Unit clears
        /// the unit.
        /// </summary>
        private static List<FeatureInfo> ConvertFeatureInfo(FeatureInfo featureInfo, ZTargetEnum zTarget)
        {
            List<FeatureInfo> convertedLst = new List<FeatureInfo>();

            FeatureInfoChangeItemList listChangeItem;
            List<FeatureInfoChangeItem> changeItems = null;

            if (featureInfo.FeatureType != null)
            {
                if (FeatureInfoChangeItemDic.TryGetValue(featureInfo.FeatureType.Value, out listChangeItem))
                {
                    // Any zTarget other than TwoD takes the ThreeD list.
                    if (zTarget == ZTargetEnum.TwoD || zTarget == ZTargetEnum.TwoD)
                    {
                        changeItems = listChangeItem.TwoD;
                    }
                    else
                    {
                        changeItems = listChangeItem.ThreeD;
                    }
                }
                else if (ChangeFeatureInfoDic.ContainsKey(featureInfo.FeatureType.Value))
                {
                    changeItems = new List<FeatureInfoChangeItem>() { ChangeFeatureInfoDic[featureInfo.FeatureType.Value] };
                }
            }

            if (changeItems == null)
            {
                convertedLst.Add(featureInfo);
            }
            else
            {
                foreach (var changeInfo in changeItems)
                {
                    var feaInfo = (FeatureInfo)featureInfo.Clone();
                    feaInfo.FeatureType = changeInfo.FeatureType;
                    feaInfo.Unit = changeInfo.Unit;

                    // Example: for caption "Cell", TargetChannel 2 and CentroidPosition in 2D, the
                    // results are "Cell_X CH2" and "Cell_Y CH2", both with unit "um". With no
                    // caption, the item captions give "X-Coordinate CH2" and "Y-Coordinate CH2".
                    string ch = featureInfo.TargetChannel == null ? "" : " CH" + featureInfo.TargetChannel.Value;

                    if (featureInfo.Caption != null && featureInfo.Caption != "")
                    {
                        feaInfo.Caption = featureInfo.Caption + changeInfo.Suffix + ch;
                    }
                    else if (changeInfo.Caption != null && changeInfo.Caption != "")
                    {
                        // When neither the caller nor the item has a caption, the clone keeps the
                        // caption copied from the original.
                        feaInfo.Caption = changeInfo.Caption + ch;
                    }
                    convertedLst.Add(feaInfo);
                }
            }

            return convertedLst;
        }
        #endregion

        /// <summary>
        /// The enum member name is the key format of ImageAnalyzingInformation.MethodInfoDic. A
        /// value with no named member yields its number instead, and the dictionary lookup then
        /// fails.
        /// </summary>
        private static string MethodNameToString(AnalysisMethodName name)
        {
            return name.ToString();
        }

    }
}
