/*
 * Turns a measurement protocol into the form the image-analysis runtime executes, working on a
 * Clone of the caller's protocol. Feature settings are expanded into concrete feature columns. A
 * static table picks 2D or 3D column sets from the Z settings, intensity-type features are
 * multiplied per enabled channel, and non-Grainset targets are repeated for each node of the
 * object link setting. The image-processing chain of each object-detect setting then runs through
 * a fixed pipeline: fill missing outputs and inputs, rename outputs to setting names, drop steps
 * nobody reads, optionally merge into one setting with appended conversion steps, and finally
 * insert release steps. Method metadata comes from ImageAnalyzingInformation.MethodInfoDic keyed
 * by method name. A parameter counts as an image reference when its metadata ValueInfo is
 * AnalysisObjectValueInfo and its string value equals an output name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using ISCASProto = Welbetor.LS.ICM.Models.ModelData.Schema;
using APP = Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using IMG_PROC = Welbetor.LS.ICM.Analysis.ImageProcessing;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
	/// <summary>
	/// ICMプロトコルの変換クラス
	/// </summary>
	public class ProtocolConverter
	{
		/// <summary>
		/// Float画像のパラメータ名
		/// </summary>
		public const String FLOATIMAGE = "FlaotImage";

		/// <summary>
		/// Binary画像のパラメータ名
		/// </summary>
		public const String BINARYIMAGE = "BinaryImage";

		/// <summary>
		/// 変換前データのパラメータ名
		/// </summary>
		public const String BEFOREIMAGE = "BeforeImage";

		/// <summary>
		/// 変換後データのパラメータ名
		/// </summary>
		public const String AFTERIMAGE = "AfterImage";

		/// <summary>
		/// ラベルデータのzZtargetType情報用のパラメータ名
		/// </summary>
		public const String ZTARGETTYPE = "ZTargetType";

		/// <summary>
		/// Maps a requested feature-type string, keyed through FeatureValueType.TypeDic, to the
		/// concrete columns it becomes, with separate 2D and 3D lists. ConvertFeatureInfo indexes
		/// it directly, so a feature type missing here throws KeyNotFoundException. An empty list
		/// makes the feature produce no columns at all. The order inside each list is the order of
		/// the resulting columns.
		/// </summary>
		private static readonly Dictionary<string, FeatureInfoChangeItemList> FeatureInfoChangeItemDic =
			new Dictionary<string, FeatureInfoChangeItemList>
				{
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.AreaOrVolume],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // Suffix is appended to a non-empty user caption. An
												 // empty Suffix leaves such a caption unchanged, so
												 // the single Area column simply carries the user's
												 // caption.
												 FeatureType = "Area", Unit = "um^2",
												 Suffix = ""
											}
									},
								ThreeD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // In 3D the same request yields Volume instead of
												 // Area, with a cubic unit.
												 FeatureType = "Volume", Unit = "um^3",
												 Suffix = ""
											}
									}
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.Centroid],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // A user caption "Nuc" gives "Nuc_X", "Nuc_Y",
												 // "Nuc_X", "Nuc_Y" for these four columns. An empty
												 // user caption gives the four distinct default
												 // Captions instead.
												 FeatureType = "CentroidX", Unit = "um", Suffix = "_X",
												 Caption = "X-Coordinate"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "CentroidY", Unit = "um", Suffix = "_Y",
												 Caption = "Y-Coordinate"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "CentroidWellX", Unit = "um", Suffix = "_X",
												 Caption = "X-CoordinateInWell"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "CentroidWellY", Unit = "um", Suffix = "_Y",
												 Caption = "Y-CoordinateInWell"
											}
									},
								ThreeD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // 3D adds CentroidZ between the plain and in-well
												 // coordinates. It has no in-well Z column, so the 3D
												 // list has five entries against four in 2D.
												 FeatureType = "CentroidX", Unit = "um", Suffix = "_X",
												 Caption = "X-Coordinate"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "CentroidY", Unit = "um", Suffix = "_Y",
												 Caption = "Y-Coordinate"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "CentroidZ", Unit = "um", Suffix = "_Z",
												 Caption = "Z-Coordinate"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "CentroidWellX", Unit = "um", Suffix = "_X",
												 Caption = "X-CoordinateInWell"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "CentroidWellY", Unit = "um", Suffix = "_Y",
												 Caption = "Y-CoordinateInWell"
											}
									}
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.Woundrect],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // The bounding-box columns have no default Caption.
												 // With an empty user caption, their captions stay
												 // empty.
												 FeatureType = "MinX", Unit = "um", Suffix = "_X"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MaxX", Unit = "um", Suffix = "_X"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MinY", Unit = "um", Suffix = "_Y"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MaxY", Unit = "um", Suffix = "_Y"
											}
									},
								ThreeD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // 3D extends the four XY extents with MinZ and MaxZ,
												 // six columns in all.
												 FeatureType = "MinX", Unit = "um", Suffix = "_X"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MaxX", Unit = "um", Suffix = "_X"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MinY", Unit = "um", Suffix = "_Y"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MaxY", Unit = "um", Suffix = "_Y"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MinZ", Unit = "um", Suffix = "_Z"
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MaxZ", Unit = "um", Suffix = "_Z"
											}
									}
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.Midline],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // Diameter and SkeletonLength carry a length unit,
												 // while the two counts below have a null Unit.
												 FeatureType = "Diameter", Unit = "um", Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "SkeletonLength", Unit = "um", Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "JunctionCount", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "BranchCount", Unit = null, Suffix = ""
											}
									},
								ThreeD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // The midline columns are identical in 2D and 3D.
												 FeatureType = "Diameter", Unit = "um", Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "SkeletonLength", Unit = "um", Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "JunctionCount", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "BranchCount", Unit = null, Suffix = ""
											}
									}
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.ContlengthOrSurfacearea],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // In 2D this yields one contour-length column, with
												 // Circumference as its default caption. In 3D it
												 // yields two area columns instead.
												 FeatureType = "Contlength", Unit = "um", Suffix = "",
												 Caption = "Circumference"
											}
									},
								ThreeD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // The 3D replacement for Contlength, with no default
												 // caption.
												 FeatureType = "Lateralarea", Unit = "um^2", Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "Surfacearea", Unit = "um^2", Suffix = ""
											}
									}
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.CircularityOrSphericity],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem>
									{
										 new FeatureInfoChangeItem { FeatureType = "Circularity", Unit = null, Suffix = "" }
									},
								ThreeD = new List<FeatureInfoChangeItem>
									{
										 new FeatureInfoChangeItem { FeatureType = "Sphericity", Unit = null, Suffix = "" }
									}
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.Intensity],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // Five intensity statistics. Without a
												 // TargetChannel, ConvertFeatureInfo copies each one
												 // per qualifying channel.
												 FeatureType = "TotalIntensity", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MeanIntensity", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "SdvIntensity", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MinIntensity", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MaxIntensity", Unit = null, Suffix = ""
											}
									},
								ThreeD = new List<FeatureInfoChangeItem>
									{
										new FeatureInfoChangeItem
											{
												 // The intensity columns are the same in 3D.
												 FeatureType = "TotalIntensity", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MeanIntensity", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "SdvIntensity", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MinIntensity", Unit = null, Suffix = ""
											},
										new FeatureInfoChangeItem
											{
												 FeatureType = "MaxIntensity", Unit = null, Suffix = ""
											}
									}
							}
					},
					// The instrument model's (044) default features: each raw optical value is the ICM
					// intensity method of its statistic, per channel as Intensity. No ICM feature method
					// computes the detection result, the median or the mode: they give no column.
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.DetectResult],
						new FeatureInfoChangeItemList { TwoD = new List<FeatureInfoChangeItem>(), ThreeD = new List<FeatureInfoChangeItem>() }
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.RawOpticalValueMin],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem> { new FeatureInfoChangeItem { FeatureType = "MinIntensity", Unit = null, Suffix = "" } },
								ThreeD = new List<FeatureInfoChangeItem> { new FeatureInfoChangeItem { FeatureType = "MinIntensity", Unit = null, Suffix = "" } }
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.RawOpticalValueMax],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem> { new FeatureInfoChangeItem { FeatureType = "MaxIntensity", Unit = null, Suffix = "" } },
								ThreeD = new List<FeatureInfoChangeItem> { new FeatureInfoChangeItem { FeatureType = "MaxIntensity", Unit = null, Suffix = "" } }
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.RawOpticalValueMean],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem> { new FeatureInfoChangeItem { FeatureType = "MeanIntensity", Unit = null, Suffix = "" } },
								ThreeD = new List<FeatureInfoChangeItem> { new FeatureInfoChangeItem { FeatureType = "MeanIntensity", Unit = null, Suffix = "" } }
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.RawOpticalValueStdDev],
						new FeatureInfoChangeItemList
							{
								TwoD = new List<FeatureInfoChangeItem> { new FeatureInfoChangeItem { FeatureType = "SdvIntensity", Unit = null, Suffix = "" } },
								ThreeD = new List<FeatureInfoChangeItem> { new FeatureInfoChangeItem { FeatureType = "SdvIntensity", Unit = null, Suffix = "" } }
							}
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.RawOpticalValueMedian],
						new FeatureInfoChangeItemList { TwoD = new List<FeatureInfoChangeItem>(), ThreeD = new List<FeatureInfoChangeItem>() }
					},
					{
						ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.RawOpticalValueMode],
						new FeatureInfoChangeItemList { TwoD = new List<FeatureInfoChangeItem>(), ThreeD = new List<FeatureInfoChangeItem>() }
					}
				};

		/// <summary>
		/// One output-column template: the values a cloned FeatureInfo receives when a requested
		/// feature is expanded.
		/// </summary>
		private class FeatureInfoChangeItem
		{
			/// <summary>
			/// Concrete feature-type string written into the new FeatureInfo.
			/// </summary>
			public String FeatureType;
			/// <summary>
			/// Copied verbatim, and null is allowed for unitless values such as counts and
			/// intensities.
			/// </summary>
			public String Unit;
			/// <summary>
			/// Default caption, used only when the incoming FeatureInfo's Caption is exactly "".
			/// Null means no default.
			/// </summary>
			public String Caption;
			/// <summary>
			/// Text appended to a non-empty incoming caption.
			/// </summary>
			public String Suffix;
		}

		/// <summary>
		/// Pair of column lists for one requested feature type, chosen by ConvertFeatureInfo from
		/// the Z settings.
		/// </summary>
		private class FeatureInfoChangeItemList
		{
			/// <summary>
			/// Used when the analysis is effectively single-slice.
			/// </summary>
			public List<FeatureInfoChangeItem> TwoD { get; set; }
			/// <summary>
			/// Used for every other Z configuration.
			/// </summary>
			public List<FeatureInfoChangeItem> ThreeD { get; set; }
		}

		/// <summary>
		/// The class exposes only static members, so no instance can be created.
		/// </summary>
		private ProtocolConverter()
		{

		}

		/// <summary>
		/// simpleAnalysisのパフォーマンスチューニングを行うProtocolにする。
		/// </summary>
		///  <param name="protocol">計測プロトコル</param>
		///  <param name="simpleAnalysis">簡易解析用に変換する場合はtrue</param>

		public static ISCASProto.MeasurementProtocol ConvertMeasurementProtocol(ISCASProto.MeasurementProtocol protocol, bool simpleAnalysis = false)
		{
			// All edits below go to the clone's objects. The feature list and the detect-setting
			// list are replaced with newly built lists rather than changed in place.
			var measureprotocol = protocol.Clone() as ISCASProto.MeasurementProtocol;
			var analysisprotocol = measureprotocol.AnalysisProtocol;
			var feture = analysisprotocol.FeatureSetting;

			// Grainset targets get their expanded columns without node repetition. Every other
			// target is also repeated for each node of ObjectLinkSetting.
			if (feture.TargetNodeType == ISCASProto.NodeType.Grainset)
			{
				feture.FeatureList = ConvertListFeatureInfo(feture.FeatureList, measureprotocol);
			}
			else
			{
				feture.FeatureList = ConvertListFeatureInfo(feture.FeatureList, analysisprotocol.ObjectLinkSetting, measureprotocol);
			}

			// Feature conversion reads only the imaging protocol, the sequence setting and the
			// link setting, so its result does not depend on this step.
			analysisprotocol.ObjectDetectSettingList = ConvertObjectDetectSettingList(analysisprotocol.ObjectDetectSettingList, simpleAnalysis);

			return measureprotocol;
		}

		/// <summary>
		/// The order of the stages matters. Filling missing outputs and inputs must come before
		/// renaming, because renaming matches parameter values against output names. Removal runs
		/// after renaming so it sees final names. Merging into one setting must precede
		/// AddIImageDataToFilteredImage, which throws unless exactly one setting remains. Release
		/// steps come last so they land after the final readers, including the appended conversion
		/// steps.
		/// </summary>
		private static List<ISCASProto.ObjectDetectSetting> ConvertObjectDetectSettingList(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting, bool simpleAnalysis)
		{
			// Each stage returns a new list of cloned settings, so the list passed in is never
			// edited by these stages.
			var resultList = RenameMethod(ChangeNullReference(listObjectDetectSetting));
			// In simple mode the settings are merged first. Removal then judges usage within the
			// single merged chain.
			var resultList2 = RemoveMethodForPerformance(simpleAnalysis ? ChangeToSingleObjectDetectSetting(resultList) : resultList);
			var resultList3 = AddReleaseMethod(simpleAnalysis ? AddIImageDataToFilteredImage(resultList2) : resultList2);

			return resultList3;
		}

		/// <summary>
		/// Clones every setting, then runs both rename passes in place on the clones.
		/// </summary>
		private static List<ISCASProto.ObjectDetectSetting> RenameMethod(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting)
		{

			var resultList = new List<ISCASProto.ObjectDetectSetting>(listObjectDetectSetting.Count);
			for (int i = 0; i < listObjectDetectSetting.Count; ++i)
			{
				resultList.Add(listObjectDetectSetting[i].Clone() as ISCASProto.ObjectDetectSetting);
			}

			// Outputs are renamed first, so the previous-output pass reads the final output names
			// when it threads the chain.
			RenameMethodOutputName(resultList);

			RenameMethodPreviousOutput(resultList);

			return resultList;
		}

		/// <summary>
		/// For every setting except the last, takes the output name of its final step and rewrites
		/// later settings' image parameters that hold that name to the setting's Name. For example,
		/// if setting "Nuclei" ends with output "tmp", a later setting's input "tmp" becomes
		/// "Nuclei". Only later settings are scanned, and the last setting is skipped in this loop
		/// because no setting follows it. The second loop then sets each setting's final output to
		/// its Name.
		/// </summary>
		private static void RenameMethodOutputName(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;

			for (int i = 0; i < listObjectDetectSetting.Count - 1; ++i)
			{
				// Last() throws if a setting has no steps.
				var outName = listObjectDetectSetting[i].ImagingAlgorithm.Last().OutputObjectName;
				var newName = listObjectDetectSetting[i].Name;
				if (outName != null)
				{
					for (int j = i + 1; j < listObjectDetectSetting.Count; ++j)
					{
						var objDet = listObjectDetectSetting[j];
						for (int k = 0; k < objDet.ImagingAlgorithm.Count; ++k)
						{
							// Throws KeyNotFoundException for a method name absent from
							// MethodInfoDic.
							var minfo = dic[objDet.ImagingAlgorithm[k].MethodName];
							foreach (var param in objDet.ImagingAlgorithm[k].ParameterList)
							{
								// Only string values exactly equal to the old name match. The
								// ValueInfo check then keeps non-image string parameters that
								// happen to hold the same text unchanged.
								if (param.ValueType == typeof(string) && (string)param.ValueObj == outName)
								{
									// Single throws unless exactly one metadata entry has this
									// parameter name.
									var paraminfo = minfo.ParamValueAndInfos.Single(item => item.ParametaName == param.Name);
									if (paraminfo != null && paraminfo.ValueInfo is AnalysisObjectValueInfo)
									{
										(param as ValueData<string>).Value = newName;
									}
								}
							}
						}
					}
				}
			}

			// Runs after all references are rewritten, because the first loop reads the old names
			// it replaces here.
			for (int i = 0; i < listObjectDetectSetting.Count; ++i)
			{
				string newName = listObjectDetectSetting[i].Name;
				listObjectDetectSetting[i].ImagingAlgorithm.Last().OutputObjectName = newName;
			}
		}

		/// <summary>
		/// Replaces the PREVIOUSOUTPUT placeholder in image parameters with the real input. For the
		/// first step this is SRCCH followed by the reference channel number; for every later step
		/// it is the preceding step's OutputObjectName. For example, with ReferenceChannel 2 and
		/// steps s0 and s1, a placeholder in s0 becomes SRCCH + "2" and one in s1 becomes s0's
		/// output name.
		/// </summary>
		private static void RenameMethodPreviousOutput(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;
			var previousItem = APP.ImageAnalyzingInformation.PREVIOUSOUTPUT;
			for (int i = 0; i < listObjectDetectSetting.Count; ++i)
			{
				var objDet = listObjectDetectSetting[i];
				var previousOuntPut = APP.ImageAnalyzingInformation.SRCCH + objDet.ReferenceChannel.ToString();
				for (int j = 0; j < objDet.ImagingAlgorithm.Count; ++j)
				{
					var minfo = dic[objDet.ImagingAlgorithm[j].MethodName];
					foreach (var param in objDet.ImagingAlgorithm[j].ParameterList)
					{
						if (param.ValueType == typeof(string) && (string)param.ValueObj == previousItem)
						{
							var paraminfo = minfo.ParamValueAndInfos.Single(item => item.ParametaName == param.Name);
							if (paraminfo != null && paraminfo.ValueInfo is AnalysisObjectValueInfo)
							{
								(param as ValueData<string>).Value = previousOuntPut;
							}
						}
					}
					// Advances only after step j's parameters are handled, so step j never reads
					// its own output.
					previousOuntPut = objDet.ImagingAlgorithm[j].OutputObjectName;
				}
			}
		}

		/// <summary>
		/// Clones the settings, then drops steps whose output no later step reads. j starts at
		/// Count - 2, so the last step of each setting is never removed. Walking backward lets
		/// whole dead chains vanish in one pass. With steps a→b→c where c does not read b, b is
		/// removed first, and then a finds no remaining reader. It also keeps RemoveAt from
		/// shifting indices that are still to be visited.
		/// </summary>
		private static List<ISCASProto.ObjectDetectSetting> RemoveMethodForPerformance(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting)
		{
			var resultList = new List<ISCASProto.ObjectDetectSetting>(listObjectDetectSetting.Count);
			for (int i = 0; i < listObjectDetectSetting.Count; ++i)
			{
				resultList.Add(listObjectDetectSetting[i].Clone() as ISCASProto.ObjectDetectSetting);
			}

			for (int i = resultList.Count - 1; i >= 0; --i)
			{
				var objDet = resultList[i];
				for (int j = objDet.ImagingAlgorithm.Count - 2; j >= 0; --j)
				{
                    var outName = objDet.ImagingAlgorithm[j].OutputObjectName;
                    // A step with a null output produces nothing to track, so it is kept.
                    if (outName != null && JudgeDeleteMethod(resultList, outName, i, j))
					{
						objDet.ImagingAlgorithm.RemoveAt(j);
					}
				}
			}

			return resultList;
		}

		/// <summary>
		/// Returns false as soon as any later step of setting i, or any step of a later setting,
		/// has an image parameter holding outputName. Otherwise it returns true. Earlier settings
		/// are not searched.
		/// </summary>
		private static bool JudgeDeleteMethod(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting, string outputName, int i, int j)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;

			// 同じ解析で使用している場合
			{
				var objDet = listObjectDetectSetting[i];
				for (int k = j + 1; k < objDet.ImagingAlgorithm.Count; ++k)
				{
					var minfo = dic[objDet.ImagingAlgorithm[k].MethodName];
					foreach (var param in objDet.ImagingAlgorithm[k].ParameterList)
					{
						if (param.ValueType == typeof(string) && (string)param.ValueObj == outputName)
						{
							var paraminfo = minfo.ParamValueAndInfos.Single(item => item.ParametaName == param.Name);
							if (paraminfo != null && paraminfo.ValueInfo is AnalysisObjectValueInfo)
							{
								return false;
							}
						}
					}
				}
			}

			// 同じ実験解析内で使用している場合
			for (int i2 = i + 1; i2 < listObjectDetectSetting.Count; ++i2)
			{
				var objDet = listObjectDetectSetting[i2];
				for (int j2 = 0; j2 < objDet.ImagingAlgorithm.Count; ++j2)
				{
					var minfo = dic[objDet.ImagingAlgorithm[j2].MethodName];
					foreach (var param in objDet.ImagingAlgorithm[j2].ParameterList)
					{
						if (param.ValueType == typeof(string) && (string)param.ValueObj == outputName)
						{
							var paraminfo = minfo.ParamValueAndInfos.Single(item => item.ParametaName == param.Name);
							if (paraminfo != null && paraminfo.ValueInfo is AnalysisObjectValueInfo)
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
		/// For each named intermediate output (every step except the last of each setting), adds
		/// one ReleaseIImageData step after its last reader. Names are read from the input list
		/// while inserts go to the cloned resultList. A name such as WORKINGDATA produced by
		/// several steps gets one release: the first call inserts it after the latest reader, and
		/// later calls for the same name meet that release first and return.
		/// </summary>
		private static List<ISCASProto.ObjectDetectSetting> AddReleaseMethod(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;

			var resultList = new List<ISCASProto.ObjectDetectSetting>(listObjectDetectSetting.Count);
			for (int i = 0; i < listObjectDetectSetting.Count; ++i)
			{
				resultList.Add(listObjectDetectSetting[i].Clone() as ISCASProto.ObjectDetectSetting);
			}

			for (int i = 0; i < listObjectDetectSetting.Count; ++i)
			{
				var objDet = listObjectDetectSetting[i];
				for (int j = 0; j < objDet.ImagingAlgorithm.Count - 1; ++j)
				{
					var outName = objDet.ImagingAlgorithm[j].OutputObjectName;
					if (outName != null)
					{
						AddReleaseIImageData(ref resultList, outName);
					}
				}
			}
			return resultList;
		}

		/// <summary>
		/// Scans from the last step of the last setting backward, and the first relevant step
		/// decides the result. A release step already naming outputName ends the call, while the
		/// latest ordinary step with an image parameter holding outputName gets a release inserted
		/// directly after it. If no step reads the name, nothing is added. The method returns right
		/// after inserting, so the shifted indices are never revisited.
		/// </summary>
		private static void AddReleaseIImageData(ref List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting, string outputName)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;

			for (int i = listObjectDetectSetting.Count - 1; i >= 0; --i)
			{
				var objDet = listObjectDetectSetting[i];
				for (int j = objDet.ImagingAlgorithm.Count - 1; j >= 0; --j)
				{
					if (objDet.ImagingAlgorithm[j].MethodName == DetectionMethodName.ReleaseIImageData.ToString())
					{
						// Release steps carry a single string parameter, so this compares its
						// value with the name.
						if (objDet.ImagingAlgorithm[j].ParameterList.Exists(x => (string)x.ValueObj == outputName))
						{
							return;
						}
					}
					else
					{
						var minfo = dic[objDet.ImagingAlgorithm[j].MethodName];
						foreach (var param in objDet.ImagingAlgorithm[j].ParameterList)
						{
							if (param.ValueType == typeof(string) && (string)param.ValueObj == outputName)
							{
								var paraminfo = minfo.ParamValueAndInfos.Single(item => item.ParametaName == param.Name);
								if (paraminfo != null && paraminfo.ValueInfo is AnalysisObjectValueInfo)
								{
									// The release step has a null output, so later passes skip it
									// when matching names.
									objDet.ImagingAlgorithm.Insert(j + 1,
													   new ISCASProto.ImagingMethod
													   {
														   MethodName = "ReleaseIImageData",
														   MethodType = ISCASProto.AnalysisMethodType.ImageProcessing,
														   OutputObjectName = null,
														   ParameterList = new List<IValueData>()
														   {
															   new ValueData<string>
															   {
																   // The release step refers to the image through its
																   // single "img" parameter.
																   Name = "img",
																   Value = outputName
															   }
														   }
													   });
									return;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Concatenates the steps of all settings, in list order, into one algorithm attached to a
		/// clone of the last setting. The merged setting therefore keeps the last setting's Name
		/// and ReferenceChannel. The earlier rename passes already made cross-setting references
		/// use setting names, so the merged chain stays connected. A one-element list is returned
		/// as the same list, and an empty list yields an empty result.
		/// </summary>
		private static List<ISCASProto.ObjectDetectSetting> ChangeToSingleObjectDetectSetting(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting)
		{
			if (listObjectDetectSetting.Count == 1) return listObjectDetectSetting;

			// 複数の実験解析情報をまとめて一つにする
			// ゾーンスキャンのXYで使うanalysisを作成する
			var resultList = new List<ISCASProto.ObjectDetectSetting>(1);
			var copyImgaingAlgorithm = new ISCASProto.ImagingAlgorithm();
			for (int i = 0; i < listObjectDetectSetting.Count; ++i)
			{
				var objDet = listObjectDetectSetting[i].Clone() as ISCASProto.ObjectDetectSetting;

				copyImgaingAlgorithm.AddRange(objDet.ImagingAlgorithm);

				if (i == listObjectDetectSetting.Count - 1)
				{
					objDet.ImagingAlgorithm = copyImgaingAlgorithm;
					resultList.Add(objDet);
				}
			}

			return resultList;
		}

        /// <summary>
        /// Clones the settings and normalizes every step. A missing output becomes the setting Name
        /// for the last step and WORKINGDATA otherwise. The parameter list is rebuilt in the order
        /// of the method's metadata: matching parameters are kept, and unknown ones are dropped. A
        /// missing image input defaults to SRCCH plus the reference channel for step 0 and
        /// WORKINGDATA after that. Any other missing parameter throws ArgumentException. With no
        /// explicit names, a chain is threaded through WORKINGDATA.
        /// </summary>
        private static List<ISCASProto.ObjectDetectSetting> ChangeNullReference(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting)
        {
            var dic = APP.ImageAnalyzingInformation.MethodInfoDic;
            var resultList = new List<ISCASProto.ObjectDetectSetting>(listObjectDetectSetting.Count);
            for (int i = 0; i < listObjectDetectSetting.Count; ++i)
            {
                resultList.Add(listObjectDetectSetting[i].Clone() as ISCASProto.ObjectDetectSetting);
            }

            for (int i = 0; i < resultList.Count; ++i)
            {
                var objDet = resultList[i];
                for (int j = 0; j < objDet.ImagingAlgorithm.Count; ++j)
                {
                    string outName = (j == objDet.ImagingAlgorithm.Count - 1) ? objDet.Name : APP.ImageAnalyzingInformation.WORKINGDATA;
                    if (objDet.ImagingAlgorithm[j].OutputObjectName == null)
                    {
                        objDet.ImagingAlgorithm[j].OutputObjectName = outName;
                    }

                    var paramList = new List<IValueData>();
                    var inputDefault = (j == 0) ? APP.ImageAnalyzingInformation.SRCCH + objDet.ReferenceChannel.ToString() : APP.ImageAnalyzingInformation.WORKINGDATA;
                    foreach (var item in dic[objDet.ImagingAlgorithm[j].MethodName].ParamValueAndInfos)
                    {
                        // Find takes the first parameter with the metadata name, so later
                        // duplicates are discarded.
                        var pp = objDet.ImagingAlgorithm[j].ParameterList.Find(x => x.Name == item.ParametaName);
                        if (pp == null)
                        {
                            if (item.ValueInfo is AnalysisObjectValueInfo)
                            {
                                pp = new ValueData<string>
                                {
                                    Name = item.ParametaName,
                                    Value = inputDefault
                                };
                            }
                            else
                            {
                                throw new ArgumentException("Invalid Parameter", "listObjectDetectSetting");
                            }
                        }
                        paramList.Add(pp);
                    }
                    objDet.ImagingAlgorithm[j].ParameterList = paramList;
                }
            }

            return resultList;
        }

		/// <summary>
		/// Simple mode only: requires exactly one setting and appends steps that export snapshot
		/// images (BEFOREIMAGE, AFTERIMAGE and, depending on the case, FLOATIMAGE or BINARYIMAGE).
		/// The helper is chosen by the object type of the last step's output: Image, Binary or
		/// Label. Any other type throws. The helpers edit the clone's algorithm in place, and it is
		/// reassigned afterwards.
		/// </summary>
		private static List<ISCASProto.ObjectDetectSetting> AddIImageDataToFilteredImage(List<ISCASProto.ObjectDetectSetting> listObjectDetectSetting)
		{
			if (listObjectDetectSetting.Count != 1)
			{
				throw new ArgumentException("Invalid Parameter", "listObjectDetectSetting");
			}

			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;
			var resultList = new List<ISCASProto.ObjectDetectSetting>(1) { listObjectDetectSetting[0].Clone() as ISCASProto.ObjectDetectSetting };

			var laObjDet = listObjectDetectSetting[0];
			// The type is read from the input setting, whose steps match the clone's.
			var analysisType = dic[laObjDet.ImagingAlgorithm.Last().MethodName].OutputInfo.ObjectType;
			var imagingAlgorithm = resultList[0].ImagingAlgorithm;

			if (analysisType == EAnalysisObjectType.Image)
			{
				AddIImageDataToFilteredImage_Image(ref imagingAlgorithm);
			}
			else if (analysisType == EAnalysisObjectType.Binary)
			{
				AddIImageDataToFilteredImage_Binary(ref imagingAlgorithm);
			}
			else if (analysisType == EAnalysisObjectType.Label)
			{
				AddIImageDataToFilteredImage_Label(ref imagingAlgorithm, laObjDet.Name, laObjDet.ReferenceChannel);
			}
			else
			{
				throw new ArgumentException("Invalid Parameter", "listObjectDetectSetting");
			}

			resultList[0].ImagingAlgorithm = imagingAlgorithm;
			return resultList;
		}

		/// <summary>
		/// Appends two float conversions: BEFOREIMAGE from the last step's image input and
		/// AFTERIMAGE from its output. Each parameter name is the first parameter name of the
		/// ImageProcessor method of the same name, found by reflection, so it follows that
		/// signature.
		/// </summary>
		private static void AddIImageDataToFilteredImage_Image(ref ISCASProto.ImagingAlgorithm imagingAlgorithm)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;
			string key1 = DetectionMethodName.ConvertIImageDataToFilteredImageFloat.ToString();
			var methodType = ISCASProto.AnalysisMethodType.ImageProcessing;
			ParameterInfo[] paraMetaInfo1 = typeof(IMG_PROC.ImageProcessor).GetMethod(key1).GetParameters();

			// Only the first image-typed parameter in metadata order is treated as the step's
			// input.
			var lastInput = dic[imagingAlgorithm.Last().MethodName].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
			if (lastInput == null)
			{
				throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
			}
			var iVal = imagingAlgorithm.Last().ParameterList.Find(x => x.Name == lastInput.ParametaName);
			var beforeImageMethod = CreateImagingMethod(key1, methodType, BEFOREIMAGE,
				new List<IValueData>
				{
					new ValueData<string>{Name = paraMetaInfo1[0].Name, Value = (string)iVal.ValueObj}
				});
			// The last step's output metadata must be an AnalysisObjectValueInfo, otherwise this
			// throws.
			var valueInfo = dic[imagingAlgorithm.Last().MethodName].OutputInfo as AnalysisObjectValueInfo;
			if (valueInfo == null)
			{
				throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
			}
			var afterImageMethod = CreateImagingMethod(key1, methodType, AFTERIMAGE,
				new List<IValueData>
				{
					new ValueData<string>{Name = paraMetaInfo1[0].Name, Value = imagingAlgorithm.Last().OutputObjectName}
				});
			// Appended after the last step, so both conversions run once the final image exists.
			imagingAlgorithm.Add(beforeImageMethod);
			imagingAlgorithm.Add(afterImageMethod);
		}

		/// <summary>
		/// The last step outputs a binary image. If its input is an Image, as in thresholding,
		/// FLOATIMAGE comes from that input and AFTERIMAGE from the output through the byte
		/// converter. If its input is Binary, BEFOREIMAGE and AFTERIMAGE both use the byte
		/// converter, and FLOATIMAGE is taken from the nearest earlier Image-type producer,
		/// inserted right after it. Any other input type throws.
		/// </summary>
		private static void AddIImageDataToFilteredImage_Binary(ref ISCASProto.ImagingAlgorithm imagingAlgorithm)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;
			string key1 = DetectionMethodName.ConvertIImageDataToFilteredImageFloat.ToString();
			ParameterInfo[] paraMetaInfo1 = typeof(IMG_PROC.ImageProcessor).GetMethod(key1).GetParameters();
			string key2 = DetectionMethodName.ConvertIImageDataToFilteredImageByte.ToString();
			ParameterInfo[] paraMetaInfo2 = typeof(IMG_PROC.ImageProcessor).GetMethod(key2).GetParameters();
			var methodType = ISCASProto.AnalysisMethodType.ImageProcessing;

			var lastInput = dic[imagingAlgorithm.Last().MethodName].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
			if (lastInput == null)
			{
				throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
			}

			var valueInfo = dic[imagingAlgorithm.Last().MethodName].OutputInfo as AnalysisObjectValueInfo;
			if (valueInfo == null)
			{
				throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
			}


			// The branch depends on the type of the last step's input, not of its output.
			var anaType = (lastInput.ValueInfo as AnalysisObjectValueInfo).ObjectType;

			if (anaType == EAnalysisObjectType.Image)
			{
				var convertedMats = new ISCASProto.ImagingMethod[2];
				var iVal = imagingAlgorithm.Last().ParameterList.Find(x => x.Name == lastInput.ParametaName);
				convertedMats[0] = CreateImagingMethod(key1, methodType, FLOATIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo1[0].Name, Value = (string)iVal.ValueObj}
					});
				convertedMats[1] = CreateImagingMethod(key2, methodType, AFTERIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo2[0].Name, Value = imagingAlgorithm.Last().OutputObjectName}
					});
				imagingAlgorithm.AddRange(convertedMats);
			}
			else if (anaType == EAnalysisObjectType.Binary)
			{
				var convertedMats = new ISCASProto.ImagingMethod[3];
				var inputMatString = (string)imagingAlgorithm.Last().ParameterList.Find(x => x.Name == lastInput.ParametaName).ValueObj;
				convertedMats[0] = CreateImagingMethod(key2, methodType, BEFOREIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo2[0].Name, Value = inputMatString}
					});
				convertedMats[1] = CreateImagingMethod(key2, methodType, AFTERIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo2[0].Name, Value = imagingAlgorithm.Last().OutputObjectName}
					});

				string foundOutputName;
				int foundMethodID;
				// Searches back from the step before the last to find where the binary input
				// traces to an Image. For example, with filter→"w" (Image), threshold "w"→"b"
				// (Binary) and opening "b"→final, step 1 outputs "b" but is Binary, so the search
				// follows "w" and stops at step 0, returning "w" and 0.
				FindNameAndMethodID(imagingAlgorithm, imagingAlgorithm.Count - 2, inputMatString, EAnalysisObjectType.Image, out foundOutputName, out foundMethodID);
				convertedMats[2] = CreateImagingMethod(key1, methodType, FLOATIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo1[0].Name, Value = foundOutputName}
					});

				imagingAlgorithm.Add(convertedMats[0]);
				imagingAlgorithm.Add(convertedMats[1]);
				// The insert comes after the two appends, at an index no greater than the original
				// last step, so the appended steps stay at the end.
				imagingAlgorithm.Insert(foundMethodID + 1, convertedMats[2]);
			}
			else
			{
				throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
			}
		}

		/// <summary>
		/// The last step outputs labels. For a Binary input it adds BINARYIMAGE from that input,
		/// AFTERIMAGE through the region converter, and FLOATIMAGE after the nearest Image
		/// producer. For a Label input it adds BEFOREIMAGE and AFTERIMAGE through the region
		/// converter, BINARYIMAGE after the nearest Binary producer, and FLOATIMAGE after the
		/// nearest Image producer found before that one. The region converter's parameters are
		/// filled by position 0 to 3 of its reflected signature.
		/// </summary>
		private static void AddIImageDataToFilteredImage_Label(ref ISCASProto.ImagingAlgorithm imagingAlgorithm, string objectName, int refCH)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;
			string key1 = DetectionMethodName.ConvertIImageDataToFilteredImageFloat.ToString();
			ParameterInfo[] paraMetaInfo1 = typeof(IMG_PROC.ImageProcessor).GetMethod(key1).GetParameters();
			string key2 = DetectionMethodName.ConvertIImageDataToFilteredImageByte.ToString();
			ParameterInfo[] paraMetaInfo2 = typeof(IMG_PROC.ImageProcessor).GetMethod(key2).GetParameters();
			string key3 = DetectionMethodName.ConvertIImageDataToFilteredImageYRegions.ToString();
			ParameterInfo[] paraMetaInfo3 = typeof(IMG_PROC.ImageProcessor).GetMethod(key3).GetParameters();
			var methodType = ISCASProto.AnalysisMethodType.ImageProcessing;

			var lastInput = dic[imagingAlgorithm.Last().MethodName].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
			if (lastInput == null)
			{
				throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
			}

			var valueInfo = dic[imagingAlgorithm.Last().MethodName].OutputInfo as AnalysisObjectValueInfo;
			if (valueInfo == null)
			{
				throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
			}

			var anaType = (lastInput.ValueInfo as AnalysisObjectValueInfo).ObjectType;
			if (anaType == EAnalysisObjectType.Binary)
			{
				var convertedMats = new ISCASProto.ImagingMethod[3];
				var inputMatString = (string)imagingAlgorithm.Last().ParameterList.Find(x => x.Name == lastInput.ParametaName).ValueObj;
				convertedMats[0] = CreateImagingMethod(key2, methodType, BINARYIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo2[0].Name, Value = inputMatString}
					});
				convertedMats[1] = CreateImagingMethod(key3, methodType, AFTERIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo3[0].Name, Value = imagingAlgorithm.Last().OutputObjectName}, //入力画像
						new ValueData<string>{Name = paraMetaInfo3[1].Name, Value = objectName},	//出力オブジェクト名
						new ValueData<int>{Name = paraMetaInfo3[2].Name, Value = refCH},	//参照CH
						new ValueData<string>{Name = paraMetaInfo3[3].Name, Value = ZTARGETTYPE}	//zZtargetType用のラベルデータの情報
					});

				string foundOutputName;
				int foundMethodID;
				FindNameAndMethodID(imagingAlgorithm, imagingAlgorithm.Count - 2, inputMatString, EAnalysisObjectType.Image, out foundOutputName, out foundMethodID);
				convertedMats[2] = CreateImagingMethod(key1, methodType, FLOATIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo1[0].Name, Value = foundOutputName}
					});

				imagingAlgorithm.Add(convertedMats[0]);
				imagingAlgorithm.Add(convertedMats[1]);
				imagingAlgorithm.Insert(foundMethodID + 1, convertedMats[2]);
			}
			else if (anaType == EAnalysisObjectType.Label)
			{
				var convertedMats = new ISCASProto.ImagingMethod[4];
				var inputMatString = (string)imagingAlgorithm.Last().ParameterList.Find(x => x.Name == lastInput.ParametaName).ValueObj;
				convertedMats[0] = new ISCASProto.ImagingMethod
				{
					MethodName = key3,
					MethodType = methodType,
					OutputObjectName = BEFOREIMAGE,
					ParameterList = new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo3[0].Name, Value = inputMatString}, //入力画像
						new ValueData<string>{Name = paraMetaInfo3[1].Name, Value = objectName},	//出力オブジェクト名
						new ValueData<int>{Name = paraMetaInfo3[2].Name, Value = refCH},	//参照CH
						new ValueData<string>{Name = paraMetaInfo3[3].Name, Value = ZTARGETTYPE}	//zTargetType用のラベルデータの情報
					}
				};
				convertedMats[1] = new ISCASProto.ImagingMethod
				{
					MethodName = key3,
					MethodType = methodType,
					OutputObjectName = AFTERIMAGE,
					ParameterList = new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo3[0].Name, Value = imagingAlgorithm.Last().OutputObjectName}, //入力画像
						new ValueData<string>{Name = paraMetaInfo3[1].Name, Value = objectName},	//出力オブジェクト名
						new ValueData<int>{Name = paraMetaInfo3[2].Name, Value = refCH},	//参照CH
						new ValueData<string>{Name = paraMetaInfo3[3].Name, Value = ZTARGETTYPE}	//zTargetType用のラベルデータの情報
					}
				};

				string foundOutputName;
				int foundMethodID;
				// Follows the label input back to the step that produced a Binary object.
				FindNameAndMethodID(imagingAlgorithm, imagingAlgorithm.Count - 2, inputMatString, EAnalysisObjectType.Binary, out foundOutputName, out foundMethodID);
				convertedMats[2] = CreateImagingMethod(key2, methodType, BINARYIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo2[0].Name, Value = foundOutputName}
					});


				var preName = foundOutputName;
				var inputInfo = dic[imagingAlgorithm[foundMethodID].MethodName].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
				if (inputInfo == null)
				{
					throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
				}
				// Takes that Binary producer's own first image input, so the Image search starts
				// from what fed it.
				inputMatString = (string)imagingAlgorithm[foundMethodID].ParameterList.Find(x => x.Name == inputInfo.ParametaName).ValueObj;
				string foundOutputName2;
				int foundMethodID2;
				// Searching from foundMethodID - 1 keeps foundMethodID2 below foundMethodID.
				FindNameAndMethodID(imagingAlgorithm, foundMethodID - 1, inputMatString, EAnalysisObjectType.Image, out foundOutputName2, out foundMethodID2);
				convertedMats[3] = CreateImagingMethod(key1, methodType, FLOATIMAGE,
					new List<IValueData>
					{
						new ValueData<string>{Name = paraMetaInfo1[0].Name, Value = foundOutputName2}
					});

				imagingAlgorithm.Add(convertedMats[0]);
				imagingAlgorithm.Add(convertedMats[1]);

				// The higher index is inserted first. The second insert, at or below
				// foundMethodID, then shifts the first one down by one, and both still follow
				// their producers; the reverse order would invalidate foundMethodID.
				imagingAlgorithm.Insert(foundMethodID + 1, convertedMats[2]);
				imagingAlgorithm.Insert(foundMethodID2 + 1, convertedMats[3]);
			}
			else
			{
				throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
			}
		}

		private static ISCASProto.ImagingMethod CreateImagingMethod(string methodName, ISCASProto.AnalysisMethodType type, string outName, List<IValueData> paramList)
		{
			return new ISCASProto.ImagingMethod
				{
					MethodName = methodName,
					MethodType = type,
					OutputObjectName = outName,
					ParameterList = paramList
				};
		}

		/// <summary>
		/// Walks backward from index ID, following the chain of image inputs. When a step outputs
		/// the current name, the walk stops if its output type is anaType; otherwise it keeps
		/// looking for that step's first image input. Steps whose output does not match are
		/// skipped. If the walk runs past the start, methodID is -1 and name is step 0's image
		/// input, the chain's source.
		/// </summary>
		private static void FindNameAndMethodID(ISCASProto.ImagingAlgorithm imagingAlgorithm, int ID, string inputName, EAnalysisObjectType anaType, out string name, out int methodID)
		{
			var dic = APP.ImageAnalyzingInformation.MethodInfoDic;
			for (; ID >= 0; --ID)
			{
				if (imagingAlgorithm[ID].OutputObjectName == inputName)
				{
					// A step with null output metadata is never a match, so the walk follows its
					// input instead.
					if (dic[imagingAlgorithm[ID].MethodName].OutputInfo != null &&
						dic[imagingAlgorithm[ID].MethodName].OutputInfo.ObjectType == anaType)
						break;

					var inputInfo = dic[imagingAlgorithm[ID].MethodName].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
					if (inputInfo != null)
					{
						inputName = (string)imagingAlgorithm[ID].ParameterList.Find(x => x.Name == inputInfo.ParametaName).ValueObj;
					}
					else
					{
						throw new ArgumentException("Invalid Parameter", "imagingAlgorithm");
					}
				}
			}
			if (ID < 0)
			{
				var inputInfo = dic[imagingAlgorithm[0].MethodName].ParamValueAndInfos.FirstOrDefault(x => x.ValueInfo is AnalysisObjectValueInfo);
				name = (string)imagingAlgorithm[0].ParameterList.Find(x => x.Name == inputInfo.ParametaName).ValueObj;
			}
			else
			{
				name = imagingAlgorithm[ID].OutputObjectName;
			}
			methodID = ID;
		}
		/// <summary>
		/// Concatenates the expansions of each feature in input order, with no node repetition.
		/// </summary>
		private static List<ISCASProto.FeatureInfo> ConvertListFeatureInfo(List<ISCASProto.FeatureInfo> listFeatureInfo, ISCASProto.MeasurementProtocol protocol)
		{
			var resultList = new List<ISCASProto.FeatureInfo>();
			foreach (var featureInfo in listFeatureInfo)
			{
				resultList.AddRange(ConvertFeatureInfo(featureInfo, protocol));
			}
			return resultList;
		}

		/// <summary>
		/// Expands each feature, then repeats the result for every node from the link setting. A
		/// node flagged true first gets an int FoFidListup feature, then for each feature one copy
		/// keeping the input's GroupFunction plus one copy per entry of groupFuncList. For example,
		/// 3 features with nodes Root(false) and Cell(true) give 3 for Root and 1 + 3×2 = 7 for
		/// Cell, 10 in all.
		/// </summary>
		private static List<ISCASProto.FeatureInfo> ConvertListFeatureInfo(List<ISCASProto.FeatureInfo> listFeatureInfo,
			ISCASProto.ObjectLinkSetting linkSetting, ISCASProto.MeasurementProtocol protocol)
		{

			var resultList = new List<ISCASProto.FeatureInfo>();
			foreach (var featureInfo in listFeatureInfo)
			{
				resultList.AddRange(ConvertFeatureInfo(featureInfo, protocol));
			}

			// Holds only None, so a flagged node gets each feature twice.
			var groupFuncList = new List<ISCASProto.GroupFunctionType>
			{
				ISCASProto.GroupFunctionType.None
			};

			var ret = new List<ISCASProto.FeatureInfo>();
			foreach (var nodeDic in GetFeatureConvertParameterOfLinkSetting(linkSetting))
			{
				if (nodeDic.Value)  // 子ノードが1つでもある
				{
					var cellInfoFF = new ISCASProto.FeatureInfo()
					{
						TargetObjectNode = nodeDic.Key,
						DataType = (typeof(int)).FullName,
						GroupFunction = ISCASProto.GroupFunctionType.FoFidListup
					};
					ret.Add(cellInfoFF);
				}

				foreach (var featureInfo in resultList)
				{
					var tmpFeature = featureInfo.Clone() as ISCASProto.FeatureInfo;
					tmpFeature.TargetObjectNode = nodeDic.Key;
					ret.Add(tmpFeature);
					if (nodeDic.Value)
					{
						foreach (ISCASProto.GroupFunctionType groupFunc in groupFuncList)
						{
							var tmpFeature2 = tmpFeature.Clone() as ISCASProto.FeatureInfo;
							tmpFeature2.GroupFunction = groupFunc;
							ret.Add(tmpFeature2);
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Maps each node name of the link setting to whether any sub-link targeting it has
		/// Relationship Parent. The root is added first as false. A repeated node can only change
		/// from false to true, so one Parent link is enough and later non-Parent links do not reset
		/// it.
		/// </summary>
		private static Dictionary<string, bool> GetFeatureConvertParameterOfLinkSetting(ISCASProto.ObjectLinkSetting linkSetting)
		{
			Dictionary<string, bool> dic = new Dictionary<string, bool>();
			dic.Add(linkSetting.Root.TrgetNode, false);
			foreach (var item in linkSetting.SubLinkList)
			{
			        bool isParent = ( item.Relationship == ISCASProto.RelationshipType.Parent );
				if (!dic.ContainsKey(item.TrgetNode))
				{
					dic.Add(item.TrgetNode, isParent);
				}
				else if (isParent)
				{
					dic[item.TrgetNode] = isParent;
				}
			}
			return dic;
		}

		/// <summary>
		/// Expands one requested feature into concrete columns using FeatureInfoChangeItemDic. It
		/// chooses 2D when there is at most one slice, when ZTarget is TargetZ or
		/// SkipUsingScaleBarConfig, or when ZSeries holds exactly one value, and 3D otherwise. For
		/// example, 10 slices with ZSeries {3,4,5} and another ZTarget give 3D, while ZSeries {3}
		/// gives 2D. Intensity and RawOpticalValue features without a channel are then multiplied
		/// per channel.
		/// </summary>
		private static List<ISCASProto.FeatureInfo> ConvertFeatureInfo(ISCASProto.FeatureInfo featureInfo, ISCASProto.MeasurementProtocol protocol)
		{
			var imageP = protocol.ImagingProtocol;
			var analyP = protocol.AnalysisProtocol;
			var slices = imageP.ZSetting.Slices;
			var ztargetType = analyP.AnalysisSequenceSetting.ZTarget;

			// 撮影プロトコルのチャンネル情報をもたせる
			var enbChannels = imageP.EnabledChannels;
			var replaceList = new List<ISCASProto.FeatureInfo>();

			List<FeatureInfoChangeItem> changeItems;
            // A null ZSeries does not force 2D; only a one-element series does.
            int[] z = analyP.AnalysisSequenceSetting.ZSeries.ItemValues;
			if (slices <= 1
				|| ztargetType == ISCASProto.ZTargetType.TargetZ
				|| ztargetType == ISCASProto.ZTargetType.SkipUsingScaleBarConfig
                || (z != null && z.Count() == 1))
			{
				// Throws KeyNotFoundException when the feature type has no table entry.
				changeItems = FeatureInfoChangeItemDic[featureInfo.FeatureType].TwoD;
			}
			else
			{
				changeItems = FeatureInfoChangeItemDic[featureInfo.FeatureType].ThreeD;
			}
			foreach (var item in changeItems)
			{
				var newFeature = featureInfo.Clone() as ISCASProto.FeatureInfo;
				newFeature.FeatureType = item.FeatureType;
				newFeature.Unit = item.Unit;
				// An incoming caption other than "" gets the suffix, so "Nuc" becomes "Nuc_X".
				// When it is "", the table's Caption is used if present; otherwise the clone keeps
				// the empty caption.
				if (featureInfo.Caption != "")
				{
					newFeature.Caption = featureInfo.Caption + item.Suffix;
				}
				else if (item.Caption != null && item.Caption != "")
				{
					newFeature.Caption = item.Caption;
				}
				replaceList.Add(newFeature);
			}

			// 輝度の対象となるチャンネルの個数分の特徴量をListに追加する
			if (featureInfo.FeatureType ==
				ISCASProto.FeatureValueType.TypeDic[ISCASProto.FeatureValueType.TypeEnum.Intensity]
				|| featureInfo.FeatureType.StartsWith("RawOpticalValue"))
			{
				// A feature that already names a TargetChannel skips expansion and keeps its
				// columns for that channel only.
				if (featureInfo.TargetChannel == null)
				{
					// Channel expansion: the list built above becomes the template. Each template
					// item is copied once per enabled channel whose ZStackMode is All, with
					// TargetChannel set to that channel's number. With 5 intensity columns and 2
					// such channels the result is 10 features. If no channel qualifies, the result
					// is empty.
					var copyList = new List<ISCASProto.FeatureInfo>(replaceList);
					replaceList.Clear();
					foreach (var item in enbChannels)
					{
						// Channels whose Z-stack mode is not All get no intensity columns.
						if (item.ZParameter.ZStackMode == ISCASProto.EChannelZStackMode.All)
						{
							foreach (var item2 in copyList)
							{
								var newFeature = item2.Clone() as ISCASProto.FeatureInfo;
								newFeature.TargetChannel = item.Number;
								replaceList.Add(newFeature);
							}
						}
					}
				}
			}

			// Can be empty: DetectResult, Median and Mode map to empty lists, and channel
			// expansion yields nothing when no channel qualifies.
			return replaceList;
		}
	}

}
