/*
 * Builds an AnalysisField for one measurement: an ImageAnalyzer, the measurement's image database,
 * and a delegate that makes projected image stacks. MakeSequenceAnalysisField picks the past or
 * current measurement and passes it, with PreviewData, to MakeSequenceAnalysisBase. That method
 * builds one UnitConverter per enabled channel. For single-object modes it narrows the protocol to
 * the named object and the objects it reaches. It then sets the extraction and preview flags from
 * the mode. The chosen measurement must be set before the call, since its members are read at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.ActionList.AnalysisComponent;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.Analysis;
using Welbetor.LS.ICM.Model.Models.Function;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ActionList.ActionListMaker
{
    /// <summary>
    /// 画像解析用FieldLogicの定義情報を作る
    /// </summary>
    public class AnalysisListMaker
    {
        private AliasObject<ProtocolProvider> protocolProviderAlias;
        private Measurement currentMeasurement;
        private Measurement selectedPastMeasurement;
        private IAnalysisPreviewData previewData;

        /// <summary>
        /// プロトコルの保持エイリアスプロパティ
        /// </summary>
        public AliasObject<ProtocolProvider> ProtocolProviderAlias { get => protocolProviderAlias; set => protocolProviderAlias = value; }

        /// <summary>
        /// プロトコルの保持プロパティ
        /// </summary>
        public MeasurementProtocol MeasurementProtocol => ProtocolProviderAlias.Target.MeasurementProtocol;

        /// <summary>
        /// 現在の計測情報
        /// </summary>
        public Measurement CurrentMeasurement { get => currentMeasurement; set => currentMeasurement = value; }

        /// <summary>
        /// 過去の結果を解析する時の計測情報
        /// </summary>
        public Measurement SelectedPastMeasurement { get => selectedPastMeasurement; set => selectedPastMeasurement = value; }

        /// <summary>
        /// 現在の解析プレビュー情報
        /// </summary>
        public IAnalysisPreviewData PreviewData { get => previewData; set => previewData = value; }

        /// <summary>
        /// 現在の計測情報とプレビュー情報から、計測中の解析オブジェクトを作る
        /// </summary>
        public AnalysisField MakeSequenceAnalysisField(bool isPastViewer, EAnalysisMode mode, string objName = null)
        {
            // Only isPastViewer picks the measurement; the same PreviewData is passed in both
            // cases.
            var measurement = isPastViewer ?
                SelectedPastMeasurement : CurrentMeasurement;

            return MakeSequenceAnalysisBase(measurement, PreviewData, mode, objName);
        }

        private AnalysisField MakeSequenceAnalysisBase(Measurement measurement, IAnalysisPreviewData previewData, EAnalysisMode mode, string objName)
        {
            // The protocol comes from the measurement itself, not from ProtocolProviderAlias.
            var prot = measurement.Protocol.MeasurementProtocol;

            var featureDataBase = measurement.RecordingItems.FeatureDataBase;
            var imageDataBase = measurement.RecordingItems.ImageDatabase;
            var regionPathCreator = measurement.RecordingItems.RegionPathCreator;

            // The dictionary is keyed by channel number, so two enabled channels with the same
            // Number would make Add throw.
            var convDic = new Dictionary<int, UnitConverter>();
            foreach (var ch in prot.ImagingProtocol.EnabledChannels)
            {
                // The Z series is the same for every channel, but it is read again on each pass.
                int[] ar = prot.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ItemValues;

                var converter = new UnitConverter()
                {
                    LensMagnification = (double)prot.ImagingProtocol.ObjectiveList[ch.ObjectiveIndex].Magnification,
                    LensMagnificationCoefficient = (double)measurement.MeasurementContext.CurrentMagnificationRatio.Coefficient,
                    LensImmersionRefractiveIndex = (double)RefractiveIndexes.GetImmersionRefractiveIndex(prot.ImagingProtocol.ObjectiveList[ch.ObjectiveIndex].Immersion),
                    HorizontalBinning = ch.CameraSetting.Binning,
                    HorizontalCellSize = (double)ch.CameraSetting.Camera.HorizonalCellSize_um,
                    VerticalBinning = ch.CameraSetting.Binning,
                    VerticalCellSize = (double)ch.CameraSetting.Camera.VerticalCellSize_um,
                    ZRange = (double)prot.ImagingProtocol.ZSetting.StepHeight_um,
                    MediumRefractiveIndex = (double)measurement.MeasurementContext.SelectedSampleContainer.MediumRefractiveIndex
                };

                // With a Z series, the ZRange set above is replaced. Only the first two values and
                // the count are used, so even spacing is assumed. For example, a step of 2 and ar
                // = {3,5,7} passes 2*(5-3)*(3-1) = 8 and a count of 3 to CalcStepHeight_um.
                if (ar != null)
                {
                    decimal d = prot.ImagingProtocol.ZSetting.StepHeight_um;

                    int Count = ar.Count();
                    if (Count > 1)
                    {
                        d = StepHeightCalculator.CalcStepHeight_um(prot.ImagingProtocol.ZSetting.StepHeight_um * (ar[1] - ar[0]) * (Count - 1), Count);
                    }
                    else
                    {
                        // With an empty or one-item series there is no span, so ZRange becomes 0
                        // and ar[1] is never read.
                        d = 0;
                    }
                    converter.ZRange = (double)d;
                }
                convDic.Add(ch.Number, converter);
            }

            // The converters above were built before this narrowing, so they reflect the channels
            // of the full protocol.
            if (mode == EAnalysisMode.SingleObjectMethodPreview || mode == EAnalysisMode.SingleObjectAnalyze)
            {
                prot = ChangeAnalysisProtocolToSingleObject(prot, objName);
            }

            // Extraction is on for the analysis of a past measurement and for the single-object
            // analysis. The single-object method preview runs as a preview instead.
            bool extractFlag = mode == EAnalysisMode.PastAnalyze ||
                mode == EAnalysisMode.SingleObjectAnalyze;

            bool isPreview = mode == EAnalysisMode.SingleObjectMethodPreview;
            // The logical processor count of the machine is passed with the protocol, databases
            // and converters.
            ImageAnalyzer analyzer = new ImageAnalyzer(
              prot
              , featureDataBase
              , previewData
              , regionPathCreator
              , convDic
              , measurement.SourceImageInfoDic
              , extractFlag
              , Environment.ProcessorCount
              , isPreview
              );

            // The delegate is not run here; it is stored as ConvertDelig. Each call makes a new
            // SelectedProjectionImageConverter that always crops.
            Func<ImageDatabase
                , ImageCursor
                , int[]
                , SourceImageInfo
                , Channel
                , ImageStack<YCVImage>> projectionDelig = (imageDb, srcCursor, zItemValues, info, srcCh) =>
                {
                    var converter = new SelectedProjectionImageConverter()
                    {
                        ImageDatabase = imageDb
                        ,
                        SrcImageCursor = srcCursor
                        ,
                        SelectedZItemValues = zItemValues
                        ,
                        SourceImageInfo = info
                        ,
                        SourceChannel = srcCh
                        ,
                        DoCrop = true
                    };

                    return converter.Convert();
                };

            return new AnalysisField()
            {
                ImageAnalyzer = analyzer,
                ImageDatabase = imageDataBase,
                ConvertDelig = projectionDelig
            };
        }

        ///<summary>
        ///解析対象オブジェクトを限定した計測プロトコルを作って返す
        ///objNameは一個であるとして考えている
        ///</summary>
        private MeasurementProtocol ChangeAnalysisProtocolToSingleObject(MeasurementProtocol mesProtocol, string objName)
        {
            // All changes below are made to the object returned by Clone.
            MeasurementProtocol mp = (MeasurementProtocol)mesProtocol.Clone();
            //とりあえず、対象物体から、子を幅優先で結びながら展開する。その時使う情報なので、objectRootで参照する情報を作る
            var taget = mp.AnalysisProtocol.ObjectDetectSettingList.SingleOrDefault(item => item.Name == objName);
            // Each entry pairs a setting with its index in the original list, so the kept settings
            // can be put back in their first order later.
            HashSet<Tuple<int, ObjectDetectSetting>> setSet = new HashSet<Tuple<int, ObjectDetectSetting>>();
            setSet.Add(new Tuple<int, ObjectDetectSetting>(mp.AnalysisProtocol.ObjectDetectSettingList.IndexOf(taget), taget));

            // Each setting looked up here must be a key. The lookup gives the index and setting
            // pairs that the setting refers to.
            var objectRootDic = AnalysisProtocolProvider.GetReferanceObjectList(mp.AnalysisProtocol.ObjectDetectSettingList);
            Queue<ObjectDetectSetting> rootCands = new Queue<ObjectDetectSetting>();
            rootCands.Enqueue(taget);

            // This is a breadth-first walk from the target. Tuple compares by its items, so a
            // setting reached twice is queued once, which also ends any reference cycle.
            while (rootCands.Count > 0)
            {
                var items = rootCands.Dequeue();
                foreach (var dd in objectRootDic[items])
                {
                    if (!setSet.Contains(dd))
                    {
                        setSet.Add(dd);
                        rootCands.Enqueue(dd.Item2);
                    }
                }
            }
            // For example, a target at index 4 that refers to indexes 1 and 2 leaves the list as
            // the settings from 1, 2 and 4, in that order.
            var tree = setSet.OrderBy(detectItems => detectItems.Item1).Select(detectItems => detectItems.Item2);
            mp.AnalysisProtocol.ObjectDetectSettingList = tree.ToList();

            // The link tree is replaced by a single root, named objName, with the target's
            // caption.
            mp.AnalysisProtocol.ObjectLinkSetting = new ObjectLinkSetting()
            {
                Name = AnalysisProtocolNameManager.LinkTreeName,
                Caption = "Single",
                Root = new RootLinkSetting()
                {
                    Name = objName,
                    Caption = taget.Caption
                }
            };

            // Features are then computed on that link tree as an object node.
            mp.AnalysisProtocol.FeatureSetting.TargetNode =
                AnalysisProtocolNameManager.LinkTreeName;
            mp.AnalysisProtocol.FeatureSetting.TargetNodeType = NodeType.Obj;
            return mp;
        }
    }
}
