/*
 * Builds a complete default analysis protocol from a measurement's metadata and one of its blocks.
 * Create fills the file information, then derives the well and time range setting and one virtual
 * channel per measured channel. It then uses that channel setting's Z target to build a minimal
 * imaging pipeline on channel 1: one detected object, a link tree rooted on it, and feature,
 * tracking and gate settings on that tree. Finally it derives the output post-processing from the
 * imaging protocol's feature settings. Every method is static and shares no state, but Create's
 * steps must run in this order because each later step reads what the earlier ones assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Welbetor.LS.PFRegion;

namespace Welbetor.LS.PFAnalysis.Controller
{
  public class DefaultProtocolCreator
  {

    public static AnalysisProtocol Create(MeasurementMetaData metaData, MeasurementBlock measurementBlock
      , string userName)
    {
      // A single timestamp is taken so that the creation and last-update times come out identical.
      var now = DateTimeOffset.Now;
      var protocol = new AnalysisProtocol()
      {
        IsValid = true,
        StructVersion = "1.0",
        ProtocolInformation = new FileInformation()
        {
          Name = "Default",
          CreateTime = now,
          CreateUser = userName,
          LastUpdateTime = now,
          LastUpdateUser = userName,
          Version = "1.0"
        },
        AnalysisRangeSetting = GenDefaultAnalysisRangeSetting(metaData, measurementBlock),
        ChannelSetting = GenDefaultChannelSetting(measurementBlock)
      };
      // This runs outside the initializer because it reads protocol.ChannelSetting, which only
      // exists once the object has been built.
      protocol.ImagingAnalysisProtocol = GenDefaultImagingAnalysisProtocol(1, protocol.ChannelSetting.ZTarget);
      // This must come after the imaging protocol is assigned, because the output settings are
      // built from its FeatureSettingList.
      protocol.PostProcessList = GenDefaultOutputFeatureSettingList(protocol);

      return protocol;
    }

    public static AnalysisRangeSetting GenDefaultAnalysisRangeSetting(MeasurementMetaData metaData, MeasurementBlock measurementBlock)
    {
      // The index is looked up for the underlying base block, so an ExMeasurementBlock wrapper is
      // never itself searched for in the metadata's block list.
      var block = measurementBlock is ExMeasurementBlock ? (measurementBlock as ExMeasurementBlock).BaseBlock : measurementBlock;
      var setting = new AnalysisRangeSetting()
      {
        StructVersion = "1.0",
        MeasurementBlockIndex = metaData.MeasurementBlockList.IndexOf(block)
      };
      // By default every field, every time point (at step 1) and every Z slice is targeted, with
      // no explicit ranges set.
      setting.AnalysisFields.FieldTarget = FieldTargetType.All;
      setting.AnalysisTimePoints.TimePointTarget = TimePointTargetType.All;
      setting.AnalysisTimePoints.Step = 1;
      setting.AnalysisTimePoints.TimePointRange = null;
      setting.AnalysisZStack.ZStackTarget = ZStackTargetType.All;
      setting.AnalysisZStack.ZStackRange = null;

      // This collects the IDs of the wells actually measured in this block, and duplicates
      // collapse into one entry.
      var whiteWells = new HashSet<int>();
      foreach (MeasurementWell measurementWell in block.WellList)
      {
        whiteWells.Add(measurementWell.WellID);
      }

      // Every well of the container gets an entry in container order, but only measured wells are
      // flagged for analysis; for example, a 96-well plate with 3 measured wells yields 96 entries
      // with 3 flagged.
      foreach (Well well in metaData.SampleContainer.WellList)
      {
        setting.AnalysisWells.Add(new AnalysisWell
        {
          Number = well.ID,
          Column = well.Column,
          Row = well.Row,
          IsAnalysis = whiteWells.Contains(well.ID)
        });
      }
      return setting;
    }

    public static ChannelSetting GenDefaultChannelSetting(MeasurementBlock measurementBlock)
    {
      // A 3D block of one Z range defaults to analysing slices; any other block type is analysed
      // in 2D.
      var channelSetting = new ChannelSetting
      {
        StructVersion = "2.0",
        ZTarget = measurementBlock.Type == MeasurementBlockType.ThreeD_Same_Z ? ZTargetEnum.Slice : ZTargetEnum.TwoD
      };
      // Each measured channel becomes a virtual channel with the same number, and it references
      // itself as its source.
      foreach (var ch in measurementBlock.ChannelList)
      {
        var virtualCh = new Model.Channel
        {
          Number = ch.Index,
          ReferenceChannel = ch.Index,
          ZProjection = GetZProjectionType(measurementBlock.Type, channelSetting.ZTarget, ch, ch.ZScliceCount),
          FProjection = ProjectionType.None,
          TProjection = ProjectionType.None
        };
        virtualCh.Name = GetChName(virtualCh);
        virtualCh.Caption = GetChCaption(virtualCh, ch);
        // A Z stack and projection parameter are attached only when the channel is Z-projected,
        // which is when GetZProjectionParameter returns both parts.
        var zStack = GetZProjectionParameter(virtualCh, ch);
        if (zStack.Item1 != null && zStack.Item2 != null)
        {
          virtualCh.AnalysisZStack = zStack.Item1;
          virtualCh.ProjectionParameterDic.Add(ParameterTarget.Z, zStack.Item2);
        }

        channelSetting.Add(virtualCh);
        //設定ファイルの制約上10枠までのCh情報しか書き込まないようにする
        if (channelSetting.Count >= 10)
          break;
      }
      return channelSetting;
    }

    /// <summary>
    /// This returns a pair that is (null, null) when the channel has no Z projection. DPC gets a
    /// single-layer stack limited to slices 1 through ZScliceCount, and any other projection gets a
    /// stack over all slices. IsPriorityToFile is true when the channel's projection list holds an
    /// entry named like the chosen projection, and SingleOrDefault throws if more than one entry
    /// matches.
    /// </summary>
    public static Tuple<AnalysisZStack, IProjectionParameter> GetZProjectionParameter(Model.Channel virtualCh, Welbetor.LS.PFData.MetaData.Channel ch)
    {
      IProjectionParameter pParam = null;
      AnalysisZStack pStack = null;
      if (virtualCh.ZProjection != ProjectionType.None)
      {
        pStack = new AnalysisZStack();
        var hasParameter = ch.ProjectionList.SingleOrDefault(projections => projections.ProjectionType == virtualCh.ZProjection.ToString()) != null;
        if (virtualCh.ZProjection == ProjectionType.DPC)
        {
          pParam = new DPCParameter()
          {
            IsPriorityToFile = hasParameter
          };
          pStack.ZStackTarget = ZStackTargetType.SingleLayer;
          pStack.ZStackRange = new MinMax<int>
          {
            Min = 1,
            Max = ch.ZScliceCount
          };
        }
        else
        {
          pParam = new ProjectionParameter()
          {
            IsPriorityToFile = hasParameter
          };
          pStack.ZStackTarget = ZStackTargetType.All;
        }
      }
      return new Tuple<AnalysisZStack, IProjectionParameter>(pStack, pParam);
    }

    /// <summary>
    /// The default projection is MaxIP when there is more than one Z slice, and None otherwise. A
    /// non-empty projection list then overrides this default, except on the 3D case below. For
    /// example, a 2D block with 5 slices and an empty list yields MaxIP.
    /// </summary>
    private static ProjectionType GetZProjectionType(MeasurementBlockType blockType
      , ZTargetEnum target
      , Welbetor.LS.PFData.MetaData.Channel ch, int zMax)
    {
      var proType = zMax > 1 ? ProjectionType.MaxIP : ProjectionType.None;
      // On a 3D block of one Z range analysed in slices or in 3D, a channel with original data is
      // never projected, and the file's projection list is ignored.
      if (blockType == MeasurementBlockType.ThreeD_Same_Z
        && (target == ZTargetEnum.Slice || target == ZTargetEnum.ThreeD)
        && ch.HasOriginalData)
      {
        proType = ProjectionType.None;
      }
      else if (ch.ProjectionList.Count > 0)
      {
        // Only the first list entry is used, and Enum.Parse throws ArgumentException when its name
        // is not a ProjectionType member.
        proType = (ProjectionType)Enum.Parse(typeof(ProjectionType), ch.ProjectionList.First().ProjectionType);
      }
      return proType;
    }

    /// <summary>
    /// A channel numbered 3, for example, is named "Ch3".
    /// </summary>
    public static string GetChName(Welbetor.LS.PFAnalysis.Model.Channel ch)
    {
      return "Ch" + ch.Number;
    }

    /// <summary>
    /// The caption is built from the optical method's text with every invalid protocol-name
    /// character removed, then cut to 25 characters; a 30-character result keeps only its first 25.
    /// </summary>
    public static string GetChCaption(Welbetor.LS.PFAnalysis.Model.Channel virtualCh, Welbetor.LS.PFData.MetaData.Channel ch)
    {
      //なるべく元の名前を再現する
      var caption = ch.OpticalMethod.ToString();
      foreach (var invalid in AnalysisProtocolNameManager.InvalidChars)
      {
        caption = caption.Replace(invalid.ToString(), "");
      }
      if (caption.Length > 25)
      {
        caption = caption.Substring(0, 25);
      }
      return caption;
    }

    /// <summary>
    /// The name manager is called with null arguments to get default names. The link tree's root is
    /// the single detect setting created here, and the features, tracking and gate settings all
    /// target the link tree by its name.
    /// </summary>
    public static ImagingAnalysisProtocol GenDefaultImagingAnalysisProtocol(int ch, ZTargetEnum zTarget)
    {
      var imagingProtocol = new ImagingAnalysisProtocol()
      {
        StructVersion = "1.0"
      };
      var objName = AnalysisProtocolNameManager.GetDetectObjectName(null, null);
      var objCaption = AnalysisProtocolNameManager.GetDetectObjectCaption(null);
      imagingProtocol.ObjectDetectSettingList.Add(GetDefaultObjectDetectSetting(objName, objCaption, ch, zTarget));
      var linkTreeName = AnalysisProtocolNameManager.GetLinkTreeName(null, null);
      var linkTreeCaption = AnalysisProtocolNameManager.GetLinkTreeCaption(null);
      // First() is the detect setting added just above, because the list was new and empty before
      // that.
      var linkSetting = GetDefaultObjectLinkSetting(linkTreeName, linkTreeCaption, imagingProtocol.ObjectDetectSettingList.First());
      imagingProtocol.ObjectLinkSettingList.Add(linkSetting);
      imagingProtocol.FeatureSettingList.Add(GetDefaultFeatureSetting(linkSetting.Name, NodeType.Link, linkSetting.RootLinkSetting.Name, 1));
      imagingProtocol.ObjectTrackingSettingList.Add(GetDefaultObjectTrackingSetting(linkSetting.Name, NodeType.Link));
      imagingProtocol.GateSettingList.Add(GetDefaultGateSetting(linkSetting.Name, NodeType.Link));
      return imagingProtocol;
    }

    /// <summary>
    /// The object is detected on the given channel with the basic value classifier and no reference
    /// regions, using the supplied Z target.
    /// </summary>
    public static ObjectDetectSetting GetDefaultObjectDetectSetting(string objectName, string objectCaption, int ch, ZTargetEnum zTarget)
    {
      return new ObjectDetectSetting
      {
        Name = objectName,
        ReferenceChannel = ch,
        Caption = objectCaption,
        ImagingAlgorithm = ImageAnalyzing.ImageAnalyzingInformation.GetDefaultClassifierAlgorithm(
          objectName, ch, ClassifierType.Value, AlgorithmType.Basic, null, null, zTarget)
      };
    }

    public static ObjectLinkSetting GetDefaultObjectLinkSetting(string linkTreeName, string linkTreeCaption, ObjectDetectSetting rootTarget)
    {
      return new ObjectLinkSetting
      {
        Name = linkTreeName,
        Caption = linkTreeCaption,
        RootLinkSetting = GetDefaultRootLinkSetting(rootTarget)
      };
    }

    /// <summary>
    /// The root carries the detect setting's name and caption, which is how the link tree refers to
    /// that object.
    /// </summary>
    public static RootLinkSetting GetDefaultRootLinkSetting(ObjectDetectSetting linkTarget)
    {
      var rootSetting = new RootLinkSetting
      {
        Name = linkTarget.Name,
        Caption = linkTarget.Caption
      };
      return rootSetting;
    }

    /// <summary>
    /// This links the named detect object in a one-to-many relationship, using the imaging method
    /// registered under the IncludeToMany name.
    /// </summary>
    public static SubLinkSetting GetDefaultSubLinkSetting(string name, ObjectDetectSetting linkTarget)
    {
      return new SubLinkSetting
      {
        Name = name,
        LinkNode = linkTarget.Name,
        Caption = linkTarget.Caption,
        ImagingMethod = ImagingMethodInfoManager.GetImagingMethodInfo(AnalysisMethodName.IncludeToMany.ToString()).ToImagingMethod(),
        Relationship = RelationshipType.OneToMany
      };
    }

    /// <summary>
    /// This produces three double-typed features shown to 2 decimal places on the linked object:
    /// count, area, and mean intensity on channel 1.
    /// </summary>
    public static FeatureSetting GetDefaultFeatureSetting(string itemName, NodeType nodeType, string linkedName, int ch)
    {
      return new FeatureSetting
      {
        TargetNode = itemName,
        TargetNodeType = nodeType,
        FeatureInfoList = new List<FeatureInfo>
        {
          new FeatureInfo { TargetObjectName = linkedName, FeatureType = AnalysisFeatureType.Count, DataType = typeof(double).FullName, Caption = null, DecimalPlace = 2 },
          new FeatureInfo { TargetObjectName = linkedName, FeatureType = AnalysisFeatureType.Area, DataType = typeof(double).FullName, Caption = null, DecimalPlace = 2 },
          new FeatureInfo
          {
            TargetObjectName = linkedName, FeatureType = AnalysisFeatureType.MeanIntensity,
            DataType = typeof(double).FullName, Caption = null, DecimalPlace = 2, TargetChannel = 1
          },
        }
      };
    }

    public static GateSetting GetDefaultGateSetting(string itemName, NodeType nodeType)
    {
      return new GateSetting
      {
        TargetNode = itemName,
        TargetNodeType = nodeType
      };
    }

    public static ObjectTrackingSetting GetDefaultObjectTrackingSetting(string itemName, NodeType nodeType)
    {
      return new ObjectTrackingSetting
      {
        TargetNode = itemName,
        TargetNodeType = nodeType,
        TTarget = TimeAnalysisType.All,
      };
    }

    /// <summary>
    /// The list holds a single enabled output-feature post process whose settings come from the
    /// imaging protocol.
    /// </summary>
    public static PostProcessList GenDefaultOutputFeatureSettingList(AnalysisProtocol protocol)
    {
      var postProcessList = new PostProcessList();
      postProcessList.Add(new PostProcess
      {
        OutputFeatureSettingList = CreateDefaultOutputFeatureSettingList(protocol),
        IsValid = true,
        ProcessType = PostProcessType.OutputFeature,
      });
      postProcessList.StructVersion = null;
      return postProcessList;
    }

    /// <summary>
    /// The default output is CSV only, covering the total time point and written to the analysis
    /// folder. It has one output setting per feature setting, plus average and total statistics.
    /// </summary>
    public static OutputFeatureSettingList CreateDefaultOutputFeatureSettingList(AnalysisProtocol protocol)
    {
      var osList = new OutputFeatureSettingList()
      {
        TimePoint = TimePointType.Total,
        IsAnalysisFolder = true,
        IsOutputCSV = true,
        IsOutputFCS = false,
        IsOutputICE = false,
        OutputExcludeSetting = new OutputExcludeSetting()
      };
      //本来なら「null」が望ましいが、旧バージョンと互換性保つためにあえてEmptyで保存しないと旧バージョンのアプリで読んだ時にエラーになる
      osList.OutputPath = "";

      foreach (var feature in protocol.ImagingAnalysisProtocol.FeatureSettingList)
      {
        osList.Add(CreateDefaultOutputFeatureSetting(feature));
      }
      var oss = new OutputStatisticsSetting();
      oss.OutputStatisticsInfoList.Add(new OutputStatisticsInfo { GroupFunction = GroupFunctionType.Average });
      oss.OutputStatisticsInfoList.Add(new OutputStatisticsInfo { GroupFunction = GroupFunctionType.Total });
      osList.OutputStatisticsSetting = oss;
      return osList;
    }

    /// <summary>
    /// Each plain and expression feature becomes an output entry marked for output. An empty
    /// plain-feature name becomes null, whereas expression names are copied unchanged. Only plain
    /// features carry a target channel.
    /// </summary>
    public static OutputFeatureSetting CreateDefaultOutputFeatureSetting(FeatureSetting feature)
    {
      var setting = new OutputFeatureSetting();
      setting.TargetNode = feature.TargetNode;
      setting.TargetNodeType = feature.TargetNodeType;
      foreach (var info in feature.FeatureInfoList)
      {
        var outputInfo = new OutputFeatureInfo();
        outputInfo.TargetObjectName = info.TargetObjectName;
        outputInfo.GroupFunction = info.GroupFunction;
        outputInfo.Name = info.Name == "" ? null : info.Name;
        outputInfo.TargetChannel = info.TargetChannel;
        outputInfo.IsOutput = true;
        setting.OutputFeatureInfoList.Add(outputInfo);
      }
      foreach (var info in feature.ExpressionFeatureInfoList)
      {
        var outputInfo = new OutputFeatureInfo();
        outputInfo.TargetObjectName = info.TargetObjectName;
        outputInfo.GroupFunction = info.GroupFunction;
        outputInfo.Name = info.Name;
        outputInfo.IsOutput = true;
        setting.OutputFeatureInfoList.Add(outputInfo);
      }
      return setting;
    }
  }
}
