/*
 * Holds the current MeasurementProtocol and hands the same object to three sub-providers for
 * imaging, analysis and post-process settings. Static helpers load protocols from a file or from
 * measurement and analysis folders, clamp Z ranges to a stage window, check channels and
 * acquisition settings against the equipment, and choose an analysis Z target from the saved
 * images that exist. The instance setters write file references for attachments and containers
 * into the protocol's MeasurementTarget and CellSamplingTarget, and the view-model event handlers
 * lead into them. CheckAnalysisProtocol runs before the sub-providers receive a protocol, and the
 * reference setters expect a protocol to be set already.
 */
using System;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models.Analysis;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ProtocolProvider
    {
        /// <summary>
        /// The current protocol, which stays null until SetProtocol or the property setter assigns
        /// it. UpdateProtocolInformation and UpdateAnalysisProtocol return early on null, but the
        /// attachment and container setters read it with no null check.
        /// </summary>
        private MeasurementProtocol measurementProtocol;

        /// <summary>
        /// The three sub-providers are created once and never reassigned here; SetProtocol points
        /// them at each new protocol, so references taken from Imaging, Analysis and
        /// PostProcessList stay current.
        /// </summary>
        private ImagingProtocolProvider imaging = new ImagingProtocolProvider();
        private AnalysisProtocolProvider analysis = new AnalysisProtocolProvider();
        private PostProcessSettingProvider postProcessList = new PostProcessSettingProvider();

        public MeasurementProtocol MeasurementProtocol
        {
            get { return measurementProtocol; }
            set { measurementProtocol = value; }
        }

        public ImagingProtocolProvider Imaging { get { return imaging; } }
        public AnalysisProtocolProvider Analysis { get { return analysis; } }
        public PostProcessSettingProvider PostProcessList { get { return postProcessList; } }

        /// <summary>
        /// Clamps every Z setting of an imaging protocol into the window from minBottom to maxTop,
        /// with a range no larger than maxRange. A null protocol is left alone.
        /// </summary>
        public static void UpdateZRange(ImagingProtocol protocol, decimal maxTop, decimal minBottom, decimal maxRange)
        {
            if (protocol == null)
                return;

            // ウェル毎の設定はChannelを参照しないので、全体設定Z-Settigのみ更新
            var zSetting = protocol.ZSetting;
            // This must run before the well pass, because it may replace zSetting.Range with the
            // allowed range, and the well areas derive their top position from that updated Range.
            UpdateZRange(zSetting, maxTop, minBottom, maxRange);

            // すべて共通のウェル設定
            UpdateWellZRange(protocol.Wells.SameSetting, zSetting, maxTop, minBottom, maxRange);

            // すべて共通ではないウェル設定
            foreach (var well in protocol.Wells)
            {
                // Each listed well goes through the same area rule as the shared SameSetting well,
                // using the global zSetting already updated above.
                UpdateWellZRange(well, zSetting, maxTop, minBottom, maxRange);
            }
        }

        /// <summary>
        /// Only BottomAbs_um and, when needed, Range are written; TopAbs_um is read but not
        /// changed. Example: top 120, bottom 20, range 100, maxTop 100, minBottom 0, maxRange 200
        /// gives an allowed range of 100, which fits, so bottom becomes 20-120+100 = 0 and Range
        /// stays 100.
        /// </summary>
        private static void UpdateZRange(ZSetting setting, decimal maxTop, decimal minBottom, decimal maxRange)
        {
            // 撮影開始位置
            var absTop = setting.TopAbs_um;

            // 撮影終了位置（撮影枚数が1の場合はBottom位置と一致している
            var absBottom = setting.BottomAbs_um;

            // 現在の撮影Range
            var currentRange = setting.Range;

            // ターゲットの値取得
            var tuple = GetBottomAbs_um(absTop, absBottom, currentRange, maxTop, minBottom, maxRange);

            // 更新
            setting.BottomAbs_um = tuple.Item1;

            // 制約をクリアしていないと
            if (!tuple.Item2)
                setting.Range = tuple.Item3;
        }

        /// <summary>
        /// Areas store only a bottom, so their top is rebuilt as bottom plus the global Range. Null
        /// areas and areas with no bottom are skipped.
        /// </summary>
        private static void UpdateWellZRange(Well well, ZSetting setting, decimal maxTop, decimal minBottom, decimal maxRange)
        {
            if (well == null)
                return;

            foreach (var area in well.Areas)
            {
                if (area == null)
                    continue;

                // Areaには撮影開始位置が設定されていない。その為、独自に計算する。
                if (area.BottomAbs_um == null)
                    continue;

                var absTop = area.BottomAbs_um.Value + setting.Range;
                var absBottom = area.BottomAbs_um.Value;
                var tuple = GetBottomAbs_um(absTop, absBottom, setting.Range, maxTop, minBottom, maxRange);
                // When the range does not fit, the area bottom is cleared to null rather than
                // pinned to minBottom, so later passes skip this area at the null check above.
                area.BottomAbs_um = tuple.Item2 ? (decimal?)tuple.Item1 : null;
            }
        }

        /// <summary>
        /// Returns (new bottom, whether range fits, allowed range). The allowed range is the
        /// smaller of maxRangeLimit and maxTop-minBottom. Example: top 150, bottom 50, range 100,
        /// maxTop 120, minBottom 10, maxRangeLimit 80 gives an allowed range of min(80,110) = 80
        /// &lt; 100, so the range does not fit. The shifted bottom is 50-150+120 = 20, which is
        /// then pinned to 10, giving (10, false, 80).
        /// </summary>
        private static Tuple<decimal, bool, decimal> GetBottomAbs_um(decimal topVal, decimal bottomVal, decimal range, decimal maxTop, decimal minBottom, decimal maxRangeLimit)
        {
            var result = bottomVal;
            var limitRange = maxTop - minBottom;
            var targetRange = maxRangeLimit < limitRange ? maxRangeLimit : limitRange;
            var validRange = targetRange >= range;
            if (topVal > maxTop)
            {
                // Moving the bottom by maxTop-topVal puts the top exactly on maxTop and keeps the
                // distance between top and bottom.
                result = bottomVal - topVal + maxTop;
            }

            // A bottom below the window, or any range that does not fit, falls back to minBottom,
            // even when no shift was applied.
            if (result < minBottom || !validRange)
            {
                result = minBottom;
            }
            
            return new Tuple<decimal, bool, decimal>(result, validRange, targetRange);
        }

        /// <summary>
        /// プロトコルを読み込む
        /// </summary>
        /// <param name="path">プロトコルパス</param>
        public static MeasurementProtocol LoadProtocol(string path)
        {
            // A null or missing path is logged as an operation log and returns null without
            // throwing.
            if (path == null || !File.Exists(path))
            {
                Provider.Current.WriteLog(new OperationLog { Information = "Not a valid protocol path. " + path });
                return null;
            }

            MeasurementProtocol result = null;
            try
            {
                // Any exception from loading or updating is logged as a handled exception and the
                // method returns null, so callers must check the result.
                result = MeasurementProtocol.Load(path, ProtocolUpdater.Execution);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException { InnerException = ex, Information = "Failed to load protocol. " + path });
            }

            return result;
        }

        /// <summary>
        /// Reads MeasurementProtocol.xml from the analysis folder when one is given, otherwise from
        /// the measurement folder, and reports the chosen folder through loadProtocolFolder. Unlike
        /// LoadProtocol, load errors are not caught here. Image view settings always come from the
        /// measurement folder. Analysis view settings come only from the analysis folder.
        /// </summary>
        public static MeasurementProtocol ReadProtocolFromMeasurementData(string measurementFolderPath, string analysisFolderPath, out string loadProtocolFolder)
        {
            loadProtocolFolder = analysisFolderPath != null ? analysisFolderPath : measurementFolderPath;
            var protocol = MeasurementProtocol.Load(Path.Combine(loadProtocolFolder, "MeasurementProtocol.xml"), ProtocolUpdater.Execution);


            var imageViewSettingPath = Path.Combine(measurementFolderPath, "ImageViewSetting.xml");
            if (File.Exists(imageViewSettingPath))
            {
                var imageViewSetting = ImageViewSetting.Load(imageViewSettingPath);

                // Pairs channels with view settings by channel number. Channels with no match keep
                // their current ViewSetting, and if several settings share a number, the last one
                // in the list is assigned last and wins.
                var chSettings
                    = from c in protocol.ImagingProtocol.ChannelList
                      from s in imageViewSetting.ChannelViewSettingList
                      where c.Number == s.Ch
                      select new { ch = c, setting = s };

                foreach (var chSetting in chSettings)
                    chSetting.ch.ViewSetting = chSetting.setting;
            }
            
            if (analysisFolderPath != null)
            {
                var analysisPath = Path.Combine(analysisFolderPath, "AnalysisViewSetting.xml");
                if (File.Exists(analysisPath))
                {
                    var analysisViewSetting = AnalysisViewSetting.Load(analysisPath);
                    protocol.AnalysisProtocol.ViewSetting = analysisViewSetting;
                }
            }
            return protocol;
        }


        /// <summary>
        /// Replaces the channel list with the one checked against the equipment and user setting.
        /// It regenerates the acquisition setting when that setting is missing, invalid for the new
        /// channels, or built for a camera count other than the number of configured camera ports.
        /// Returns true with an empty message on success.
        /// </summary>
        public static bool CheckAndUpdateChannelAndAcquisitionSetting(ref MeasurementProtocol protocol, EquipmentProvider equipment, UserSetting userSetting, out string errorMessage)
        {
            var imagingProtocol = protocol.ImagingProtocol;
            var acquisitionSetting = imagingProtocol.AcquisitionSetting;
            var cameraCount = equipment.Config.CameraPortInfos.Count;

            // チャンネル情報を更新する前に、Channelを参照して、ZSettingなどの撮影プロトコル内の値を修正する必要がある。

            imagingProtocol.ChannelList = ChannelUtil.CheckAndUpdateChannels(imagingProtocol.ChannelList, equipment, userSetting);
            if (imagingProtocol.ChannelList.Count > 0)
            {
                // acquisitionSetting still refers to the setting read before the channel update,
                // and it is passed to RegenerateSetting as the base.
                if (acquisitionSetting == null || !acquisitionSetting.IsValid(imagingProtocol.ChannelList) || acquisitionSetting.CameraCount != cameraCount)
                {
                    imagingProtocol.AcquisitionSetting = AcquisitionSetting.RegenerateSetting(acquisitionSetting, imagingProtocol.ChannelList, cameraCount);
                }
            }

            bool hasAcquisitionArray = true;
            // Only the Array timelapse type requires exactly one acquisition entry; every other
            // type passes this check.
            if (imagingProtocol.TimelapsSetting.TimelapseSelectType == ETimelapseSelectType.Array)
            {
                // This reads the protocol's current AcquisitionSetting, so a setting regenerated
                // above is the one checked.
                hasAcquisitionArray = imagingProtocol.AcquisitionSetting.AcquisitionList.Count == 1;
            }


            // A missing channel is reported ahead of an acquisition problem when both occur.
            if (imagingProtocol.ChannelList.Count == 0)
                errorMessage = "no available channel";
            else if (!hasAcquisitionArray)
                errorMessage = "no available acquisition setting";
            else
                errorMessage = "";

            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Keeps the selected Z target only when matching images exist. AllData and CenterOne both
        /// need slice images. Otherwise it falls back to MIP, then Sum, then AllData. If none of these
        /// images exist it still returns MIP.
        /// </summary>
        public static ZTargetType GetAnalysisZTarget(ZTargetType selectedZTarget, SaveImageFileInfo imageInfo)
        {
            if (!((selectedZTarget == ZTargetType.AllData || selectedZTarget == ZTargetType.CenterOne) && imageInfo.ExistsSlice
                || selectedZTarget == ZTargetType.MIP && imageInfo.ExistsMIP
                || selectedZTarget == ZTargetType.Sum && imageInfo.ExistsSUM))
            {
                // Example: Sum is selected but only slice images exist, so MIP and SUM are both
                // missing and the result becomes AllData.
                var result = ZTargetType.MIP;
                if (!imageInfo.ExistsMIP) // MIPがないときデフォルトを検査する
                {
                    if (imageInfo.ExistsSUM)
                        result = ZTargetType.Sum;
                    else if (imageInfo.ExistsSlice)
                        result = ZTargetType.AllData;
                }
                return result;
            }
            else
                return selectedZTarget;
        }

        /// <summary>
        /// Returns true when the Z target already suited the images, and false when it was changed
        /// in place. A null protocol or analysis protocol also returns false, so false does not
        /// always mean a change was written.
        /// </summary>
        public static bool CheckAndChangeAnalysisZTarget(ref MeasurementProtocol protocol, SaveImageFileInfo imageInfo)
        {
            if (protocol == null || protocol.AnalysisProtocol == null)
                return false;

            var currentZTarget = protocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget;
            var newZTarget = GetAnalysisZTarget(currentZTarget, imageInfo);
            bool result = currentZTarget == newZTarget;

            if (!result)
            {
                protocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget = newZTarget;
            }
            return result;
        }

        /// <summary>
        /// A reset is needed only when the series holds item values and no slice images were saved.
        /// </summary>
        private static bool GetRequiredResetAnalysisZSeries(Welbetor.LS.ICM.Models.ModelData.Schema.SeriesSetting zSeries, SaveImageFileInfo imageInfo)
        {
            return zSeries.ItemValues != null && !imageInfo.ExistsSlice;
        }

        /// <summary>
        /// Returns what the Z series items would be without changing the setting: the current
        /// Items, or Reset_Value when a reset is needed.
        /// </summary>
        public static string GetAnalysisZSeriesItem(Welbetor.LS.ICM.Models.ModelData.Schema.SeriesSetting zSeries, SaveImageFileInfo imageInfo)
        {
            var required = GetRequiredResetAnalysisZSeries(zSeries, imageInfo);
            return !required ? zSeries.Items : Welbetor.LS.ICM.Models.ModelData.Schema.SeriesSetting.Reset_Value;
        }

        /// <summary>
        /// Returns false when the protocol is null or when the Z series items were just reset. It
        /// returns true when no reset was needed or there is no analysis protocol.
        /// </summary>
        public static bool CheckAndChangeAnalysisZSeries(ref MeasurementProtocol protocol, SaveImageFileInfo imageInfo)
        {
            if (protocol == null)
                return false;

            // Analysis
            if (protocol.AnalysisProtocol != null)
            {
                if (GetRequiredResetAnalysisZSeries(protocol.AnalysisProtocol.AnalysisSequenceSetting.ZSeries, imageInfo))
                {
                    protocol.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ResetItems();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// AllData and CenterOne both read slice images in GetAnalysisZTarget, so both are shown as
        /// "Slice"; every other value uses its enum name.
        /// </summary>
        public static string ToString(ZTargetType val)
        {
            switch (val)
            {
                case ZTargetType.AllData:
                case ZTargetType.CenterOne:
                    return "Slice";

                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// Used for both new and loaded protocols. The analysis part is completed before any
        /// sub-provider sees the protocol. The previous protocol is captured before it is
        /// overwritten so that cell sampling values can be copied from it afterwards. The cell
        /// sampling update runs last and changes the same object the sub-providers now hold.
        /// </summary>
        public void SetProtocol(MeasurementProtocol protocol, EquipmentConfiguration equip)
        {
            //load/new共通
            CheckAnalysisProtocol(ref protocol);
            var pastProtocol = MeasurementProtocol;
            MeasurementProtocol = protocol;
            imaging.SetProtocol(protocol, equip);
            analysis.SetProtocol(protocol);
            postProcessList.SetProtocol(protocol, true);
            UpdateCellSamplingProtocol(ref protocol, pastProtocol, equip.HandlingMachineType == EHandlingMachineType.SS2000);
        }

        /// <summary>
        /// Used when starting from an existing protocol with an imaging result. Post-process items
        /// are converted with UpdateOfPastMode before the providers receive them. Unlike the other
        /// overload, the post-process provider gets false, and cell sampling is not touched.
        /// </summary>
        public void SetProtocol(MeasurementProtocol protocol, EquipmentConfiguration equip, ImagingResult imagingResult)
        {
            //既存プロトコルからの起動の場合（ファイルパスがある場合でもプロトコルの編集があれば未保存として扱う）
            CheckAnalysisProtocol(ref protocol);
            UpdatePostProcessOfPastData(ref protocol);
            MeasurementProtocol = protocol; //analysisモードのときは解析適用変更する可能性があるためここでセット
            imaging.SetProtocol(protocol, equip, imagingResult); //DiscardProtocolのための初期化
            analysis.SetProtocol(protocol);
            postProcessList.SetProtocol(protocol, false);
        }

        /// <summary>
        /// Replaces the file information of the current protocol; with no protocol nothing happens.
        /// </summary>
        public void UpdateProtocolInformation(FileInformation info)
        {
            if (measurementProtocol == null)
                return;

            measurementProtocol.ProtocolInformation = info;            
        }

        /// <summary>
        /// The checks run on a ReferClone copy that carries the new analysis protocol. Only the
        /// checked AnalysisProtocol is assigned back to the current protocol, and then the analysis
        /// provider is pointed at it again.
        /// </summary>
        public void UpdateAnalysisProtocol(AnalysisProtocol protocol)
        {
            if (measurementProtocol == null)
                return;
            
            var newMeasurementProtocol = measurementProtocol.ReferClone() as MeasurementProtocol;
            newMeasurementProtocol.AnalysisProtocol = protocol;
            CheckAnalysisProtocol(ref newMeasurementProtocol);
            measurementProtocol.AnalysisProtocol = newMeasurementProtocol.AnalysisProtocol;
            analysis.SetProtocol(measurementProtocol);
        }

        /// <summary>
        /// A missing analysis protocol, or one with no object detection, is replaced by a default
        /// with DoAnalyze off. One with detections but no link setting gets a default link built
        /// from its first detection, plus a matching Link feature setting. Reference channels and
        /// series settings are then refreshed in every non-null case.
        /// </summary>
        private void CheckAnalysisProtocol(ref MeasurementProtocol protocol)
        {
            if (protocol == null)
                return;

            // 解析がnullのときは設定しておく
            if (protocol.AnalysisProtocol == null || protocol.AnalysisProtocol.ObjectDetectSettingList.Count == 0)
            {
                var refChs = AnalysisProtocolProvider.GetCanUseChannel(protocol.ImagingProtocol);
                // Example: if the usable channels are numbered 3 and 4, the default refers to
                // channel 3; with no usable channel it falls back to 1.
                var defaultRefChIndex = refChs.Count() > 0 ? refChs.First().Number : 1;
                protocol.AnalysisProtocol = AnalysisProtocolProvider.GetDefaultAnalysisProtocol(defaultRefChIndex);
                protocol.AnalysisProtocol.DoAnalyze = false;
            }
            else if (protocol.AnalysisProtocol.ObjectLinkSetting == null)
            {
                var firstObject = protocol.AnalysisProtocol.ObjectDetectSettingList.First();
                var name = AnalysisProtocolNameManager.GetLinkTreeName(protocol.AnalysisProtocol);
                var caption = AnalysisProtocolNameManager.GetLinkTreeCaption(protocol.AnalysisProtocol);
                var objectLinkSetting = AnalysisProtocolProvider.GetDefaultObjectLinkSetting(name, caption, firstObject);
                protocol.AnalysisProtocol.ObjectLinkSetting = objectLinkSetting;
                protocol.AnalysisProtocol.FeatureSetting
                                                = AnalysisProtocolProvider.GetDefaultFeatureSetting(name, NodeType.Link);
            }

            //チャンネル参照CheckはZSetting等に影響
            AnalysisProtocolProvider.UpdateRefChannel(ref protocol);
            AnalysisProtocolProvider.UpdateSeriesSetting(ref protocol);
        }

        /// <summary>
        /// Each post-process item is converted for data made earlier; a null protocol or list is
        /// skipped.
        /// </summary>
        private void UpdatePostProcessOfPastData(ref MeasurementProtocol protocol)
        {
            if(protocol == null || protocol.PostProcessList == null)
                return;

            foreach(var item in protocol.PostProcessList)
            {
                item.UpdateOfPastMode();
            }
        }

        /// <summary>
        /// Cell sampling is kept only when the handling machine is SS2000; otherwise it is set to
        /// null. A newly generated default takes its method info and parameter from the previous
        /// protocol when that protocol has them.
        /// </summary>
        private void UpdateCellSamplingProtocol(ref MeasurementProtocol protocol, MeasurementProtocol pastProtocol, bool isSS2000)
        {
            if (!isSS2000)
            {
                protocol.CellSamplingProtocol = null;
                return;
            }

            bool genDefault = false;
            if (protocol.CellSamplingProtocol == null)
            {
                protocol.CellSamplingProtocol = CellSamplingProtocol.GenDefault();
                genDefault = true;
            }

            // When a previous protocol exists, a newly made default, or a missing method info, is
            // filled from a copy of the previous protocol's values. When the previous protocol
            // has no such values, a default is used.
            if (pastProtocol?.CellSamplingProtocol?.SamplingMethodInfo != null
                && (genDefault || protocol.CellSamplingProtocol.SamplingMethodInfo == null))
                protocol.CellSamplingProtocol.SamplingMethodInfo
                    = pastProtocol.CellSamplingProtocol.SamplingMethodInfo.Clone() as SamplingMethodInfo;
            else if (protocol.CellSamplingProtocol.SamplingMethodInfo == null)
                protocol.CellSamplingProtocol.SamplingMethodInfo = SamplingMethodInfo.GenDefault();

            // The sampling parameter follows the same rule as the method info: copy a clone from
            // the previous protocol when possible, otherwise create a new one only if it is
            // missing.
            if (pastProtocol?.CellSamplingProtocol?.SamplingParameter != null
                && (genDefault || protocol.CellSamplingProtocol.SamplingParameter == null))
                protocol.CellSamplingProtocol.SamplingParameter
                    = pastProtocol.CellSamplingProtocol.SamplingParameter.Clone() as SamplingParameter;
            else if (protocol.CellSamplingProtocol.SamplingParameter == null)
                protocol.CellSamplingProtocol.SamplingParameter = new SamplingParameter();
        }

        /// <summary>
        /// Validates the current protocol through AnalysisProtocolValidator and passes the failure
        /// out through exception.
        /// </summary>
        public bool ValidationOfAnalysis(out Exception exception)
        {
            return AnalysisProtocolValidator.ValidationOfProtocol(MeasurementProtocol, out exception);
        }

        /// <summary>
        /// Two imaging protocols count as equal when their serialized elements match as strings
        /// after both clones are reset. Differences only in well identity, analysis flags or
        /// channel view settings are therefore ignored. Only clones are reset, so neither the
        /// current nor the input protocol is changed. This requires Imaging.Protocol to be
        /// non-null.
        /// </summary>
        public bool ValidationImagingProtocol(ImagingProtocol imagingProtocol)
        {
            var result = true;

            var currentImagingProtocol = this.Imaging.Protocol.Clone() as ImagingProtocol;
            var inputImagingProtocol = imagingProtocol.Clone() as ImagingProtocol;
            ResetImagingProtocolFromValidation(currentImagingProtocol);
            ResetImagingProtocolFromValidation(inputImagingProtocol);
            
            result = currentImagingProtocol.GetElement().ToString() == inputImagingProtocol.GetElement().ToString();
            return result;
        }

        /// <summary>
        /// Writes fixed values into the shared well's identity fields, turns IsAnalysis off on
        /// every well, and gives every channel a fresh ViewSetting. It changes the object passed
        /// in, so it should only receive clones.
        /// </summary>
        private void ResetImagingProtocolFromValidation(ImagingProtocol imagingProtocol)
        {
            //保持されているウェル情報の内、選択ウェル以外の情報を削除
            //1.共通ウェル情報の削除
            imagingProtocol.Wells.SameSetting.IsAnalysis = false;
            imagingProtocol.Wells.SameSetting.UniqueID = 1;
            imagingProtocol.Wells.SameSetting.Number = 1;
            imagingProtocol.Wells.SameSetting.Column = 1;
            imagingProtocol.Wells.SameSetting.Row = 1;
            imagingProtocol.Wells.SameSetting.CenterCoord = Coord.Zero;

            //2.選択ウェル以外の設定のリセット
            foreach (var well in imagingProtocol.Wells)
            {
                well.IsAnalysis = false;
            }

            //3.撮影チャンネルのコントラスト、カラー設定のリセット
            foreach (var cnl in imagingProtocol.ChannelList)
            {
                cnl.ViewSetting = new ViewSetting();
            }
        }

        /// <summary>
        /// Ensures MeasurementTarget exists, then stores the attachment's name, System folder, a
        /// relative path under SystemConfiguration and Attachment, its version and its hash. A null
        /// attachment clears both the attachment and the additional attachment. The container path
        /// is cleared in every case, so a container must be selected again after any attachment
        /// change.
        /// </summary>
        public void SetAttachment(Attachment attachment)
        {
            if (measurementProtocol.MeasurementTarget == null)
                measurementProtocol.MeasurementTarget = new MeasurementTarget();

            if (attachment != null)
            {
                var attachmentPath = measurementProtocol.MeasurementTarget;
                attachmentPath.AttachmentPath = new PathData
                {
                    Name = attachment.ProductInformation.Name,
                    Target = ETargetFolder.System,
                    Value = "SystemConfiguration" + Path.DirectorySeparatorChar + "Attachment" + Path.DirectorySeparatorChar + Path.GetFileName(attachment.ReadPath),
                    DataVersion = attachment.StructVersion,
                    DataHash = attachment.XMLDataHash.ToString(),
                };
            }
            else
            {
                measurementProtocol.MeasurementTarget.AttachmentPath = null;
                measurementProtocol.MeasurementTarget.AdditionalAttachmentPath = null;
            }

            measurementProtocol.MeasurementTarget.ContainerPath = null;
        }

        /// <summary>
        /// Unlike SetAttachment, this refreshes the data hash before reading it. A null value
        /// clears only the additional attachment, and the container path is cleared either way.
        /// </summary>
        public void SetAdditionalAttachment(AdditionalAttachment additionalAttachment)
        {
            if (measurementProtocol.MeasurementTarget == null)
                measurementProtocol.MeasurementTarget = new MeasurementTarget();

            if (additionalAttachment != null)
            {
                additionalAttachment.UpdateDataHash();
                var attachmentPath = measurementProtocol.MeasurementTarget;
                attachmentPath.AdditionalAttachmentPath = new PathData
                {
                    Name = additionalAttachment.ProductInformation.Name,
                    Target = ETargetFolder.System,
                    Value = "SystemConfiguration" + Path.DirectorySeparatorChar + "Attachment" + Path.DirectorySeparatorChar + Path.GetFileName(additionalAttachment.ReadPath),
                    DataVersion = additionalAttachment.StructVersion,
                    DataHash = additionalAttachment.XMLDataHash.ToString(),
                };
            }
            else
                measurementProtocol.MeasurementTarget.AdditionalAttachmentPath = null;

            measurementProtocol.MeasurementTarget.ContainerPath = null;
        }

        /// <summary>
        /// The container's TargetFolder decides the prefix. For example, a User container read from
        /// a file named Plate.xml is stored as UserConfiguration, Container, Plate.xml, joined with
        /// the platform separator. Attachment paths are left untouched here.
        /// </summary>
        public void SetSampleContainer(SampleContainer sampleContainer)
        {
            if (measurementProtocol.MeasurementTarget == null)
                measurementProtocol.MeasurementTarget = new MeasurementTarget();

            if (sampleContainer != null)
            {
                sampleContainer.UpdateDataHash();
                var containerPath = measurementProtocol.MeasurementTarget;
                containerPath.ContainerPath = new PathData
                {
                    Name = sampleContainer.FileInformation.Name,
                    Target = sampleContainer.TargetFolder,
                    Value = (sampleContainer.TargetFolder == ETargetFolder.System ? "SystemConfiguration" : "UserConfiguration") + Path.DirectorySeparatorChar + "Container" + Path.DirectorySeparatorChar + Path.GetFileName(sampleContainer.ReadPath),
                    DataVersion = sampleContainer.StructVersion,
                    DataHash = sampleContainer.XMLDataHash.ToString(),
                };
            }
            else
                measurementProtocol.MeasurementTarget.ContainerPath = null;
        }

        /// <summary>
        /// Like SetAttachment, but it writes to CellSamplingTarget under SystemConfiguration and
        /// CollectionAttachment, builds the path with Path.Combine, and clears the collection
        /// container path in every case.
        /// </summary>
        public void SetCollectionAttachment(CollectionAttachment attachment)
        {
            if (measurementProtocol.CellSamplingTarget == null)
                measurementProtocol.CellSamplingTarget = new CellSamplingTarget();

            if (attachment != null)
            {
                var attachmentValueRoot = Path.Combine("SystemConfiguration", "CollectionAttachment");

                var attachmentPath = measurementProtocol.CellSamplingTarget;
                attachmentPath.AttachmentPath = new PathData
                {
                    Name = attachment.ProductInformation.Name,
                    Target = ETargetFolder.System,
                    Value = Path.Combine(attachmentValueRoot, Path.GetFileName(attachment.ReadPath)),
                    DataVersion = attachment.StructVersion,
                    DataHash = attachment.XMLDataHash.ToString(),
                };
            }
            else
                measurementProtocol.CellSamplingTarget.AttachmentPath = null;

            measurementProtocol.CellSamplingTarget.ContainerPath = null;
        }

        /// <summary>
        /// Refreshes the data hash before storing it. The prefix is System or User configuration by
        /// TargetFolder, with CollectionContainer under it, and a null container clears only the
        /// container path.
        /// </summary>
        public void SetCollectionSampleContainer(HandlingSampleContainer sampleContainer)
        {
            if (measurementProtocol.CellSamplingTarget == null)
                measurementProtocol.CellSamplingTarget = new CellSamplingTarget();

            if (sampleContainer != null)
            {
                sampleContainer.UpdateDataHash();
                var folder = sampleContainer.TargetFolder == ETargetFolder.System ? "SystemConfiguration" : "UserConfiguration";

                var containerValueRoot = Path.Combine(folder, "CollectionContainer");

                var containerPath = measurementProtocol.CellSamplingTarget;
                containerPath.ContainerPath = new PathData
                {
                    Name = sampleContainer.FileInformation.Name,
                    Target = sampleContainer.TargetFolder,
                    Value = Path.Combine(containerValueRoot, Path.GetFileName(sampleContainer.ReadPath)),
                    DataVersion = sampleContainer.StructVersion,
                    DataHash = sampleContainer.XMLDataHash.ToString(),
                };
            }
            else
                measurementProtocol.CellSamplingTarget.ContainerPath = null;
        }

        #region Event Callback対応

        /// <summary>
        /// These handlers cast sender to MeasurementContextViewModel and use it directly, so they
        /// must only be subscribed to that view model's events.
        /// </summary>
        public void MeasurementContextViewModel_AttachmentAttached(object sender, EventArgs e)
        {
            var model = sender as MeasurementContextViewModel;
            SetAttachment(model.AttachmentProvider.Attachment);
        }

        public void MeasurementContextViewModel_AdditionalAttachmentAttached(object sender, EventArgs e)
        {
            var model = sender as MeasurementContextViewModel;
            SetAdditionalAttachment(model.AttachmentProvider.AdditionalAttachment);
        }

        /// <summary>
        /// A null container is ignored. The protocol name is reset only when the stored container
        /// path actually changes, so selecting the same file again keeps the current name.
        /// </summary>
        public void MeasurementContextViewModel_SampleContainerSelected(MeasurementContextViewModel sender, SampleContainer sampleContainer)
        {
            if (sampleContainer == null)
                return;

            var pastContainerValue = this.MeasurementProtocol?.MeasurementTarget?.ContainerPath?.Value;

            SetSampleContainer(sampleContainer);

            if (pastContainerValue != this.MeasurementProtocol?.MeasurementTarget?.ContainerPath?.Value)
            {
                 MeasurementProtocol.ResetProtocolName();
            }
        }

        public void MeasurementContextViewModel_CollectionAttachmentAttached(object sender, EventArgs e)
        {
            var model = sender as MeasurementContextViewModel;
            SetCollectionAttachment(model.CollectionAttachmentProvider.SelectedAttachment);
        }

        /// <summary>
        /// Passes the view model's selected collection container, which may be null and then clears
        /// the stored container path.
        /// </summary>
        public void MeasurementContextViewModel_CollectionSampleContainerSelected(object sender, EventArgs e)
        {
            var model = sender as MeasurementContextViewModel;
            SetCollectionSampleContainer(model.SelectedCollectionSampleContainer);
        }

        #endregion
    }
}
