/*
 * Holds one analysis protocol per provider instance and offers static helpers to load, save and
 * convert protocol files, plus many static members that forward to AnalysisProtocolUtility,
 * AnalysisProtocolNameManager, ImagingMethodInfoManager, DefaultProtocolCreator,
 * CSVOutputController and DefaultTrainProtocolCreator. Each instance setter replaces one part of
 * the current protocol. Most then pass the shared `source` field by reference to a matching
 * AnalysisProtocolUtility update routine, and each finishes by raising its change event. Whether
 * any well is marked for analysis is cached in a nullable flag, filled on first read and cleared
 * by the setters that touch the whole protocol or its range. Load and save failures are logged
 * through the application logger and returned to the caller instead of being thrown.
 */
namespace Welbetor.LS.PFAnalysis.Provider
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Welbetor.LS.PF.ModelCommon;
    using Welbetor.LS.PFAnalysis.Controller;
    using Welbetor.LS.PFAnalysis.DBManager;
    using Welbetor.LS.PFAnalysis.Model;
    using Welbetor.LS.PFData.MetaData;
    using Welbetor.LS.PFData.MetaData.Ex;
    using Channel = Welbetor.LS.PFData.MetaData.Channel;

    /// <summary>
    /// プロトコルのプロバイダクラスです。
    /// アプリケーションの現在のプロバイダは AppProvider クラスを使ってください。
    /// </summary>
    public class ProtocolProvider
    {
        /// <summary>
        /// Backing field for Source. The AnalysisProtocolUtility update routines receive it by
        /// `ref`, so they can replace the whole instance. After such a call, Source returns
        /// whatever object they left here.
        /// </summary>
        private AnalysisProtocol source;

        /// <summary>
        /// Cached answer for IsSelectedWell: null means not yet computed, true or false is the last
        /// result. Only SetProtocol, SetAnalysisRangeSetting, SetAnalysisWell and
        /// ResetIsSelectedWell set it back to null. A change made through any other path keeps the
        /// old cached value until one of those runs.
        /// </summary>
        private bool? isSelectedWell;

        /// <summary>
        /// プロトコルが切り替わったときのイベント
        /// </summary>
        public event Action<ProtocolProvider> ChangeProtocol = item => { };

        /// <summary>
        /// 解析範囲が切り替わったときのイベント
        /// </summary>
        public event Action<ProtocolProvider> ChangeAnalysisRangeSetting = item => { };

        /// <summary>
        /// チャンネル設定が切り替わったときのイベント
        /// </summary>
        public event Action<ProtocolProvider> ChangeChannelSetting = item => { };

        /// <summary>
        /// オブジェクト検出設定が変更されたときのイベントです。
        /// </summary>
        public event Action<ProtocolProvider> ChangeObjectDetectSettingList = item => { };

        /// <summary>
        /// オブジェクトリンク設定が変更されたときのイベントです。
        /// </summary>
        public event Action<ProtocolProvider> ChangeLinkSettingList = item => { };

        /// <summary>
        /// 特徴量設定が変更されたときのイベントです。
        /// </summary>
        public event Action<ProtocolProvider> ChangeFeatureSettingList = item => { };

        /// <summary>
        /// オブジェクト追跡設定が変更されたときのイベントです。
        /// </summary>
        public event Action<ProtocolProvider> ChangeObjectTrackingSettingList = item => { };

        /// <summary>
        /// ゲート設定が変更されたときのイベントです。
        /// </summary>
        public event Action<ProtocolProvider> ChangeGateSettingList = item => { };

        /// <summary>
        /// ポスト処理設定が変更されたときのイベントです。
        /// </summary>
        public event Action<ProtocolProvider> ChangePostProcessSettingList = item => { };

        /// <summary>
        /// プレプロセス設定が変更されたときのイベントです。
        /// </summary>
        public event Action<ProtocolProvider> ChangePreProcessSettingList = item => { };

        /// <summary>
        /// 選択されているオブジェクトです。
        /// 外部からの変更はSetProtocolを使用して変更してください。
        /// </summary>
        public AnalysisProtocol Source
        {
            // Returns the field as is, with no null check. Before the first SetProtocol or
            // SetDefaultProtocol, this is null, and the instance setters below that dereference it
            // would throw.
            get
            {
                return this.source;
            }

            // Writes the field directly. Unlike SetProtocol, it neither clears the cached well
            // flag nor raises ChangeProtocol.
            internal set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// 解析対象のウェルがあるかどうかの返します。
        /// </summary>
        public bool IsSelectedWell
        {
            // Fills the cache first, so a read after a reset recomputes the flag from the current
            // wells.
            get
            {
                this.UpdateIsSelected();

                // The cache stays null when there is no protocol or no AnalysisRangeSetting. That
                // case is reported as false rather than as unknown.
                if (!this.isSelectedWell.HasValue)
                {
                    return false;
                }

                return this.isSelectedWell.Value;
            }
        }

        /// <summary>
        /// Resolved through AppProvider.Current on every access, so it always reflects the
        /// application's current account provider rather than one captured at construction.
        /// </summary>
        internal AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }

        /// <summary>
        /// Also resolved on every access from AppProvider.Current, like AccountProvider above.
        /// </summary>
        internal LogProvider Logger { get { return AppProvider.Current.Logger; } }

        #region static method
        /// <summary>
        /// 画像解析プロトコルファイルを読み込みます。
        /// 読み込み失敗時にはnullを返します。
        /// </summary>
        /// <param name="path">プロトコルファイルパス</param>
        /// <param name="lightDataMode">軽量化データモード</param>
        /// <returns>実験情報のMetaData</returns>
        public static AnalysisProtocol Load(string path, bool lightDataMode = false)
        {
            // The exception from the overload below is discarded, so callers of this form only see
            // null on failure.
            Exception ex;
            // Same load path as the overload with the out parameter, including the logging of
            // exceptions.
            return Load(path, out ex, lightDataMode);
        }

        /// <summary>
        /// 画像解析プロトコルファイルを読み込みます。
        /// 読み込み失敗時にはnullを返します。
        /// </summary>
        /// <param name="path">プロトコルファイルパス</param>
        /// <param name="ex">Exception</param>
        /// <param name="lightDataMode">軽量化データモード</param>
        /// <returns>画像解析プロトコル</returns>
        public static AnalysisProtocol Load(string path, out Exception ex, bool lightDataMode = false)
        {
            // Cleared up front, so a missing file yields null with ex also null. Only a failure
            // inside AnalysisProtocol.Load sets ex.
            ex = null;

            // A missing file is not logged; it simply returns null.
            if (!File.Exists(path))
            {
                return null;
            }

            // Stays null if AnalysisProtocol.Load throws, which is how the null return on failure
            // comes about.
            AnalysisProtocol protocol = null;
            try
            {
                // Passes null as the second argument and forwards lightDataMode unchanged.
                protocol = AnalysisProtocol.Load(path, null, lightDataMode);
            }
            catch (Exception e)
            {
                // Handed back to the caller before logging, so the caller gets the original
                // exception object.
                ex = e;

                // Builds a log entry for PROTOCOL_LOAD_ERROR from the caught exception. The next
                // line casts it to HandledException and appends the file path to its Information,
                // so the log names the file that failed.
                var sender = AlarmInfoDictionary.GetLogObject(LogDefineEnum.PROTOCOL_LOAD_ERROR, e);
                ((HandledException)sender).Information += path;
                // The logger comes from the application-wide provider because this method is
                // static and has no instance state.
                var app = AppProvider.Current;
                // Writes the entry with a null first argument.
                app.Logger.Write(null, sender);
            }

            // Null after any caught exception, otherwise the loaded protocol.
            return protocol;
        }

        /// <summary>
        /// プロトコルの読み込みと変換を行います。
        /// 読み込み失敗時・変換失敗時にはnullを返します。
        /// </summary>
        /// <param name="path">プロトコルファイルパス</param>
        /// <param name="metaData">測定メタデータ</param>
        /// <param name="exMetaData">拡張測定メタデータ</param>
        /// <param name="userName">ユーザー名</param>
        /// <param name="initRangeSettting">画像解析範囲設定を初期化する</param>
        /// <returns>3つの要素 {AnalysisProtocol={プロトコルファイル}, Exception={エラー発生時のException}, message={出力メッセージ}}</returns>
        public static Tuple<AnalysisProtocol, Exception, string> Load(string path, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, string userName, bool initRangeSettting)
        {
            // Reuses the static loader with lightDataMode false, so conversion always works on
            // full data.
            Exception ex = null;
            AnalysisProtocol protocol = Load(path, out ex, false);
            // A null protocol with a null ex means the file did not exist. Both that case and a
            // caught exception end here.
            if (protocol == null || ex != null)
            {
                // Guarantees Item2 is non-null on failure. A missing file gets a generic "Load
                // protocol error." exception, because the loader left ex null.
                ex = ex == null ? new Exception("Load protocol error.") : ex;
                // Item1 and Item3 are null on this path; callers should test Item1 or Item2, not
                // the message.
                return new Tuple<AnalysisProtocol, Exception, string>(null, ex, null);
            }

            // Conversion result and errors come entirely from ConvertProtocol, including its own
            // null range failure.
            return ConvertProtocol(protocol, metaData, exMetaData, userName, initRangeSettting);
        }

        /// <summary>
        /// 画像解析プロトコルファイルを保存します。
        /// </summary>
        /// <param name="path">プロトコルファイルパス</param>
        /// <param name="protocol">画像解析プロトコル</param>
        /// <param name="user">ユーザー名</param>
        /// <param name="ex">Exception</param>
        /// <returns>保存成否</returns>
        public static bool Save(string path, AnalysisProtocol protocol, string user, out Exception ex)
        {
            // Stays null on success, so callers can pair the return value with ex.
            ex = null;
            // Only the catch block sets this to false.
            var ret = true;

            try
            {
                // A protocol that never carried file information gets a fresh block stamped with
                // the saving user, the current time and version "1.0".
                if (protocol.ProtocolInformation == null)
                {
                    // プロトコルレベルでは未定義
                    protocol.ProtocolInformation = new FileInformation()
                    {
                        CreateUser = user,
                        CreateTime = DateTime.Now,
                        Version = "1.0",
                    };
                }

                // Saving to a path with no existing file resets the creator, creation time and
                // version, even on a protocol that already had them. Saving over an existing file
                // keeps the original creation data. Example: a protocol with no information saved
                // to a new path is first given version "1.0" above, then version "1" here.
                if (!File.Exists(path))
                {
                    // ファイルがない場合は再作成
                    protocol.ProtocolInformation.CreateUser = user;
                    // Local time from DateTime.Now, like the other timestamps in this method.
                    protocol.ProtocolInformation.CreateTime = DateTime.Now;
                    // This value overrides the "1.0" set just above when both branches run.
                    protocol.ProtocolInformation.Version = "1";
                }

                // The stored name always follows the file name. Example: a path ending in
                // Cells.ext stores the name "Cells", whatever the name was before.
                protocol.ProtocolInformation.Name = Path.GetFileNameWithoutExtension(path);
                // Last-update fields are stamped on every save, new file or not.
                protocol.ProtocolInformation.LastUpdateUser = user;
                // Set before protocol.Save so the written file carries this time.
                protocol.ProtocolInformation.LastUpdateTime = DateTime.Now;

                // Runs after all metadata edits. If it throws, those edits stay on the in-memory
                // protocol even though the file was not written.
                protocol.Save(path);
            }
            catch (Exception e)
            {
                // The caught exception goes back to the caller through the out parameter.
                ex = e;
                // Failure is also reported through the return value.
                ret = false;

                // Same logging pattern as in Load, but with PROTOCOL_SAVE_ERROR; the path is
                // appended to the entry's Information.
                var sender = AlarmInfoDictionary.GetLogObject(LogDefineEnum.PROTOCOL_SAVE_ERROR, e);
                ((HandledException)sender).Information += path;
                // Static context again, so the logger comes from the application-wide provider.
                var app = AppProvider.Current;
                // Written with a null first argument, as in Load.
                app.Logger.Write(null, sender);
            }

            // True unless an exception was caught anywhere in the try block, including while
            // filling in the file information.
            return ret;
        }

        /// <summary>
        /// JSONからインスタンスを生成、基盤テーブルをDBから取得、プロトコル内のIDで基盤テーブルを検索して、基盤テーブルのゲート設定に情報を更新。プロトコル内のIDを再整理して更新。
        /// </summary>
        /// <param name="protocol">インスタンスを生成した画像解析プロトコル</param>
        /// <param name="metaData">測定メタデータ</param>
        /// <param name="exMetaData">拡張メタデータ</param>
        /// <param name="userName">ユーザー名</param>
        /// <param name="initRangeSettting">初期化フラグ</param>
        /// <returns>3つの要素 {AnalysisProtocol=画像解析プロトコル, Exception=エラー発生時のException, message=出力メッセージ}。画像解析プロトコルはフローの中で更新されていくので、最終protocolをプロパティで更新する。</returns>
        public static Tuple<AnalysisProtocol, Exception, string> ConvertProtocol(AnalysisProtocol protocol, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, string userName, bool initRangeSettting)
        {
            // Stays null on the success path, so Item2 is null whenever a converted protocol is
            // returned.
            Exception ex = null;

            // Without initialisation, the protocol's own range is used as is, and it may be null.
            AnalysisRangeSetting range = protocol.AnalysisRangeSetting;
            if (initRangeSettting)
            {
                // Keeps the measurement block the protocol already pointed to, falling back to
                // block 0 when it has no range. Example: a protocol whose range says block 2 is
                // re-initialised against block 2 of the new metadata.
                int index = protocol.AnalysisRangeSetting != null ? protocol.AnalysisRangeSetting.MeasurementBlockIndex : 0;
                // The rebuilt range replaces the local only; the protocol passed in is not given
                // this range here.
                range = AnalysisProtocolUtility.UpdateAnalysisRangeSettingFromMeasurement(protocol, metaData, index);
            }

            // Filled by UpdateProtocol below and returned as Item3.
            string userMessage;

            // Reached when the protocol had no range and initialisation was off, or when the
            // rebuild returned null.
            if (range == null)
            {
                // A fixed message; nothing from the range rebuild is carried into it.
                ex = new Exception($"Analysis range error.");
                return new Tuple<AnalysisProtocol, Exception, string>(null, ex, null);
            }

            // The range's MeasurementBlockIndex must be a valid position in
            // metaData.MeasurementBlockList; it is not checked here.
            var block = metaData.MeasurementBlockList[range.MeasurementBlockIndex];
            // A fresh default protocol for this block and user acts as the base that the loaded
            // protocol is merged onto.
            var defaultProtocol = DefaultProtocolCreator.Create(metaData, block, userName);
            // The chosen range is placed on the default before merging, so the merge sees the
            // range selected above.
            defaultProtocol.AnalysisRangeSetting = range;
            // The merged result may be a different object from the protocol passed in, so callers
            // must use Item1 rather than their original reference.
            var updateProtocol = AnalysisProtocolUtility.UpdateProtocol(protocol, defaultProtocol, metaData, exMetaData, block, out userMessage);

            // ex is still null here; failures inside UpdateProtocol are not caught by this method.
            return new Tuple<AnalysisProtocol, Exception, string>(updateProtocol, ex, userMessage);
        }

        /// <summary>
        /// JSONからインスタンスを生成、基盤テーブルはDBから取得、プロトコル内のIDで基盤テーブルを検索して、基盤テーブルのゲート設定に情報を更新。プロトコル内のIDを再整理して更新を行う。
        /// 計測ブロック範囲をウェルプレート情報で設定する。
        /// </summary>
        /// <param name="protocol">インスタンスを生成した画像解析プロトコル</param>
        /// <param name="metaData">測定メタデータ</param>
        /// <param name="exMetaData">拡張メタデータ</param>
        /// <param name="userName">ユーザー名</param>
        /// <param name="initRangeSettting">初期化フラグ</param>
        /// <returns>3つの要素 {AnalysisProtocol=画像解析プロトコル, Exception=エラー発生時のException, message=出力メッセージ}。画像解析プロトコルはフローの中で更新されていくので、最終protocolをプロパティで更新する。</returns>
        public static Tuple<AnalysisProtocol, Exception, string> ConvertProtocolForBatchAnalysis(AnalysisProtocol protocol, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, string userName, bool initRangeSettting)
        {
            // Always converts with initialisation on, whatever the caller's flag says. This gives
            // a measurement-based range and a valid block index for the merge.
            var tuple = ConvertProtocol(protocol, metaData, exMetaData, userName, true);

            // When the caller asked not to initialise, the range is rebuilt afterwards from the
            // original protocol. Example: initRangeSettting false with a successful conversion
            // leaves Item1 holding a range derived from `protocol`, not from the measurement.
            if (!initRangeSettting && tuple.Item1 != null)
            {
                // Skipped when conversion failed, so a failed tuple is returned unchanged.
                tuple.Item1.AnalysisRangeSetting = AnalysisProtocolUtility.UpdateAnalysisRangeSettingFromProtocol(tuple.Item1, protocol, metaData);
            }

            return tuple;
        }

        /// <summary>
        /// Result comes straight from AnalysisProtocolUtility; this provider adds no checks or
        /// caching.
        /// </summary>
        public static Dictionary<string, string> GetObjectNameToCaptionDic(ObjectDetectSettingList list)
        {
            return AnalysisProtocolUtility.GetObjectNameToCaptionDic(list);
        }

        /// <summary>
        /// Same as the overload below, minus the flag that reports whether the channel was changed.
        /// </summary>
        public static AnalysisChannel GetRefChannel(ObjectDetectSetting setting, AnalysisProtocol protocol, List<Channel> metaChList)
        {
            return AnalysisProtocolUtility.GetRefChannel(setting, protocol, metaChList);
        }

        /// <summary>
        /// isNotChangeChannel is set by AnalysisProtocolUtility and passed back unchanged.
        /// </summary>
        public static AnalysisChannel GetRefChannel(ObjectDetectSetting setting, AnalysisProtocol protocol, List<Channel> metaChList, out bool isNotChangeChannel)
        {
            return AnalysisProtocolUtility.GetRefChannel(setting, protocol, metaChList, out isNotChangeChannel);
        }

        /// <summary>
        /// Forwarded without any filtering of its own.
        /// </summary>
        public static List<AnalysisChannel> GetCanUseChannel(AnalysisProtocol protocol, List<Channel> metaChList)
        {
            return AnalysisProtocolUtility.GetCanUseChannel(protocol, metaChList);
        }

        /// <summary>
        /// Forwarded; the returned dictionary is keyed by target node.
        /// </summary>
        public static Dictionary<ITargetNode, LinkValidationResult> CheckRelationOfTargetNode(ObjectLinkSetting setting, ObjectLinkSettingList linkSettingList)
        {
            return AnalysisProtocolUtility.CheckRelationOfTargetNode(setting, linkSettingList);
        }

        /// <summary>
        /// Both out values come from AnalysisProtocolUtility; the boolean return is its validation
        /// result.
        /// </summary>
        public static bool ValidateObjectDetectReference(List<ObjectDetectSetting> detectSettingList, out string message, out Dictionary<ObjectDetectSetting, ObjectDetectReference> refObjectDic)
        {
            return AnalysisProtocolUtility.ValidateObjectDetectReference(detectSettingList, out message, out refObjectDic);
        }

        /// <summary>
        /// Takes the imaging part of a protocol, not the whole AnalysisProtocol.
        /// </summary>
        public static List<string> GetLinkedObjectDetectList(ImagingAnalysisProtocol protocol)
        {
            return AnalysisProtocolUtility.GetLinkedObjectDetectList(protocol);
        }

        /// <summary>
        /// Forwarded to AnalysisProtocolUtility.
        /// </summary>
        public static Dictionary<string, string> GetLinkNameToCaptionDic(ObjectLinkSetting linkSetting)
        {
            return AnalysisProtocolUtility.GetLinkNameToCaptionDic(linkSetting);
        }

        /// <summary>
        /// A separate forward from GetLinkNameToCaptionDic, for use with expressions.
        /// </summary>
        public static Dictionary<string, string> GetNameToCaptionDicForExpression(ObjectLinkSetting linkSetting)
        {
            return AnalysisProtocolUtility.GetNameToCaptionDicForExpression(linkSetting);
        }

        /// <summary>
        /// Forwarded; each tuple pairs a tracking setting with a caption string.
        /// </summary>
        public static List<Tuple<ObjectTrackingSetting, string>> GetTrackingSettingAndTargetCaptionList(AnalysisProtocol protocol)
        {
            return AnalysisProtocolUtility.GetTrackingSettingAndTargetCaptionList(protocol);
        }

        /// <summary>
        /// Feature-based overload of GetRefChannel, also forwarded.
        /// </summary>
        public static AnalysisChannel GetRefChannel(FeatureInfo info, AnalysisProtocol protocol, List<Channel> metaChList)
        {
            return AnalysisProtocolUtility.GetRefChannel(info, protocol, metaChList);
        }

        /// <summary>
        /// Forwarded; the result is a set of channel numbers, so duplicates collapse.
        /// </summary>
        public static HashSet<int> GetAnalysisUsedChannel(AnalysisProtocol protocol)
        {
            return AnalysisProtocolUtility.GetAnalysisUsedChannel(protocol);
        }

        #region Texture
        /// <summary>
        /// Texture特徴量のパラメータ名(MaskSize): 部分画像サイズ
        /// </summary>
        public static string TextureFeatureParameter_MaskSize => AnalysisProtocolUtility.TextureFeatureParameter_MaskSize;
        #endregion

        #region CalculateFeature
        /// <summary>
        /// CalculateFeatureで使用するFeatureInfoが格納された辞書
        /// </summary>
        public static Dictionary<Tuple<string, bool>, Dictionary<AnalysisFeatureType, FeatureInfo>> CalculateFeatureDic => AnalysisProtocolUtility.CalculateFeatureDic;

        /// <summary>
        /// CalculateFeatureで使用するGroupFunctionTypeのリスト
        /// </summary>
        public static List<GroupFunctionType> CalculateGroupFunctionOfFeatureList => AnalysisProtocolUtility.CalculateGroupFunctionOfFeatureList;

        /// <summary>
        /// XXXStatisticsで使用するGroupFunctionTypeのリスト
        /// </summary>
        public static List<GroupFunctionType> WellStatisticsGroupFunctionList => AnalysisProtocolUtility.WellStatisticsGroupFunctionList;

        /// <summary>
        /// CalculateFeatureのOutputTypeから基本タイプを取得する辞書
        /// </summary>
        public static Dictionary<AnalysisFeatureType, AnalysisFeatureType> OutputFeatureTypeToBaseFeatureTypeDic => AnalysisProtocolUtility.OutputFeatureTypeToBaseFeatureTypeDic;
        #endregion CalculateFeature
        #endregion

        #region CSV
        /// <summary>
        /// プロトコルからCSVテーブルのリストを作成する
        /// </summary>
        /// <param name="linkSetting">リンク設定</param>
        /// <param name="detectList">検出設定</param>
        /// <returns>CSVオブジェクトリスト</returns>
        public static List<TableInfo> GetObjectTables(ObjectLinkSetting linkSetting, ObjectDetectSettingList detectList)
        {
            // Forwarded to AnalysisProtocolUtility; takes the link and detect settings rather than
            // a whole protocol.
            return AnalysisProtocolUtility.GetObjectTables(linkSetting, detectList);
        }

        /// <summary>
        /// プロトコルからCSVを出力するオブジェクトリストの辞書を作成する
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        /// <returns>CSVオブジェクトリスト辞書</returns>
        public static Dictionary<TableInfo, List<IFeatureInfo>> GetObjectTables(AnalysisProtocol protocol)
        {
            // Same name as the overload above, but it works from the whole protocol and returns
            // features per table.
            return AnalysisProtocolUtility.GetObjectTables(protocol);
        }

        /// <summary>
        /// プロトコルから対になるテーブルの辞書を作成する
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        /// <returns>CSVオブジェクトリスト辞書</returns>
        public static Dictionary<TableInfo, List<Tuple<IFeatureInfo, ColumnInfo>>> GetObjectTablesPairs(AnalysisProtocol protocol)
        {
            // Forwarded; each table maps to pairs of a feature and its column.
            return AnalysisProtocolUtility.GetObjectTablesPairs(protocol);
        }
        #endregion CSV

        #region UserExpression
        /// <summary>
        /// ユーザー数式の内容をチェックする
        /// </summary>
        /// <param name="info">特徴量情報</param>
        /// <param name="exception">発生した例外</param>
        /// <returns>正しいかどうかのBool</returns>
        public static bool ValidateUserExpression(ExpressionFeatureInfo info, out Exception exception)
        {
            // Forwarded; the failure cause comes back through exception.
            return AnalysisProtocolUtility.ValidateUserExpression(info, out exception);
        }

        public static string GetExpressionCaptionFromUserExpression(ExpressionFeatureInfo featureInfo, Dictionary<string, string> nameToCaptionDic)
        {
            // Forwarded to AnalysisProtocolUtility.
            return AnalysisProtocolUtility.GetExpressionCaptionFromUserExpression(featureInfo, nameToCaptionDic);
        }

        public static Tuple<string, List<FeatureInfo>> GetExpressionAndParameterFromCaption(ExpressionFeatureInfo featureInfo, List<Tuple<string, FeatureInfo>> captionToFeatureInfoList)
        {
            // Forwarded; the inverse direction of the caption conversion above.
            return AnalysisProtocolUtility.GetExpressionAndParameterFromCaption(featureInfo, captionToFeatureInfoList);
        }
        #endregion UserExpression

        #region ImagingMethodInfo
        /// <summary>
        /// 解析手法情報を保持している辞書
        /// </summary>
        public static Dictionary<string, ImagingMethodInfo> MethodInfoDic => ImagingMethodInfoManager.MethodInfoDic;

        public static ImagingMethodInfo GetImagingMethodInfo(string methodName)
        {
            // Forwarded to ImagingMethodInfoManager.
            return ImagingMethodInfoManager.GetImagingMethodInfo(methodName);
        }

        /// <summary>
        /// 解析手法定義情報を取得する
        /// </summary>
        /// <returns>解析手法定義情報リスト</returns>
        public static IEnumerable<ImagingMethodInfo> GetImagingMethodInfoDefines()
        {
            // Forwarded; returned lazily typed as IEnumerable.
            return ImagingMethodInfoManager.GetImagingMethodInfoDefines();
        }

        /// <summary>
        /// クラス分けの解析手法を作成する
        /// </summary>
        /// <param name="objName">オブジェクトの表示名</param>
        /// <param name="ch">Ch</param>
        /// <param name="name">解析手法名Enum</param>
        /// <param name="type">アルゴリズムの名前</param>
        /// <param name="referenceRegion1">基準領域1名</param>
        /// <param name="referenceRegion2">基準領域2名</param>
        /// <param name="zTarget">Z段モード</param>
        /// <returns>クラス分けの解析手法</returns>
        public static ImagingAlgorithm GetDefaultClassifierAlgorithm(string objName, int ch, ClassifierType name, AlgorithmType type, string referenceRegion1, string referenceRegion2, ZTargetEnum zTarget)
        {
            // Forwarded with all seven arguments in the same order.
            return ImagingMethodInfoManager.GetDefaultClassifierAlgorithm(objName, ch, name, type, referenceRegion1, referenceRegion2, zTarget);
        }

        /// <summary>
        /// 解析手法の変換を行う
        /// </summary>
        /// <param name="objName">オブジェクトの表示名</param>
        /// <param name="ch">Ch</param>
        /// <param name="name">解析手法名Enum</param>
        /// <param name="basicAlgorithm">基本となるアルゴリズム</param>
        /// <param name="convertDic">ConvertRuleName辞書</param>
        /// <returns>変換後の解析手法</returns>
        public static ImagingAlgorithm ConvertAdvanceMethod(string objName, int ch, ClassifierType name, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
        {
            // Forwarded to ImagingMethodInfoManager.
            return ImagingMethodInfoManager.ConvertAdvanceMethod(objName, ch, name, basicAlgorithm, convertDic);
        }

        /// <summary>
        ///  取得したCaptionNameを配列順にCaptionに反映する
        /// </summary>
        /// <param name="listObjectDetectSetting">オブジェクト検出設定リスト</param>
        /// <param name="convertDic">ConvertRuleName辞書</param>
        public static void ConvertOutputObjectName(ObjectDetectSettingList listObjectDetectSetting, Dictionary<string, string> convertDic)
        {
            // Forwarded; modifies the given list rather than returning a new one.
            ImagingMethodInfoManager.ConvertOutputObjectName(listObjectDetectSetting, convertDic);
        }

        /// <summary>
        /// クラス分け解析手法に必要とされる参照領域の最小個数を取得する
        /// </summary>
        /// <param name="classifierName">クラス分け解析手法名</param>
        /// <returns>参照領域の個数</returns>
        public static int GetMinimumReferenceRegionNumber(ClassifierType classifierName)
        {
            // Forwarded to ImagingMethodInfoManager.
            return ImagingMethodInfoManager.GetMinimumReferenceRegionNumber(classifierName);
        }

        /// <summary>
        /// 指定された解析手法が深層学習を用いた手法か否かを返す。
        /// </summary>
        /// <param name="method">解析手法</param>
        /// <returns>指定された解析手法が深層学習を用いた手法か否かを表す値。</returns>
        public static bool IsDeepLearningMethod(ImagingMethod method)
        {
            // Forwarded to ImagingMethodInfoManager.
            return ImagingMethodInfoManager.IsDeepLearningMethod(method);
        }
        #endregion

        #region ProtocolNameManager
        /// <summary>
        /// プロトコル構成要素に使用する名前
        /// </summary>
        public static string WORKINGDATA => AnalysisProtocolNameManager.WORKINGDATA;
        /// <summary>
        /// Like the other name constants here, each read goes to AnalysisProtocolNameManager;
        /// nothing is copied into this class.
        /// </summary>
        public static string PREVIOUSOUTPUT => AnalysisProtocolNameManager.PREVIOUSOUTPUT;
        /// <summary>
        /// Forwarded name constant.
        /// </summary>
        public static string SRCCH => AnalysisProtocolNameManager.SRCCH;
        /// <summary>
        /// Forwarded name constant.
        /// </summary>
        public static string YCVCH => AnalysisProtocolNameManager.YCVCH;
        /// <summary>
        /// Forwarded name constant.
        /// </summary>
        public static string CPX => AnalysisProtocolNameManager.CPX;
        /// <summary>
        /// Forwarded name constant.
        /// </summary>
        public static string CPY => AnalysisProtocolNameManager.CPY;
        /// <summary>
        /// Forwarded name constant.
        /// </summary>
        public static string LINKTREES => AnalysisProtocolNameManager.LINKTREES;
        /// <summary>
        /// Forwarded name constant.
        /// </summary>
        public static string TEMPTREE => AnalysisProtocolNameManager.TEMPTREE;

        /// <summary>
        /// 指定された結果属性
        /// </summary>
        public static string LINKNAMETODETECTNAMEDID => AnalysisProtocolNameManager.LINKNAMETODETECTNAMEDID;
        /// <summary>
        /// Forwarded result-attribute name.
        /// </summary>
        public static string UNIQUEID => AnalysisProtocolNameManager.UNIQUEID;
        /// <summary>
        /// Forwarded result-attribute name.
        /// </summary>
        public static string OBJECTID => AnalysisProtocolNameManager.OBJECTID;
        /// <summary>
        /// Forwarded result-attribute name.
        /// </summary>
        public static string OBJECTIDGENERATOR => AnalysisProtocolNameManager.OBJECTIDGENERATOR;
        #endregion

        /// <summary>
        /// ONEANALYSISに使用されている名前の、パラメータのPermitされている特徴量
        /// </summary>
        public static string ONEANALYSISPARAM { get { return AnalysisProtocolNameManager.ONEANALYSISPARAM; } }

        // Prefix
        public static string DetectObjectNamePrefix => AnalysisProtocolNameManager.DetectObjectNamePrefix;
        /// <summary>
        /// Forwarded prefix.
        /// </summary>
        public static string LinkTreeNamePrefix => AnalysisProtocolNameManager.LinkTreeNamePrefix;
        /// <summary>
        /// Forwarded prefix.
        /// </summary>
        public static string LinkNodeNamePrefix => AnalysisProtocolNameManager.LinkNodeNamePrefix;
        /// <summary>
        /// Forwarded prefix.
        /// </summary>
        public static string DetectObjectCaptionPrefix => AnalysisProtocolNameManager.DetectObjectCaptionPrefix;
        /// <summary>
        /// Reads AnalysisProtocolNameManager.LinkTreeCaptionPrefix even though this property drops
        /// "Prefix" from its name.
        /// </summary>
        public static string LinkTreeCaption => AnalysisProtocolNameManager.LinkTreeCaptionPrefix;
        /// <summary>
        /// Forwarded prefix.
        /// </summary>
        public static string UserExpressionPropertyPrefix => AnalysisProtocolNameManager.UserExpressionPropertyPrefix;

        /// <summary>
        /// Forwarded error message text.
        /// </summary>
        public static string Error_NameIsNotAvailable_Message => AnalysisProtocolNameManager.Error_NameIsNotAvailable_Message;
        /// <summary>
        /// Forwarded error message text.
        /// </summary>
        public static string Error_SameName_Message => AnalysisProtocolNameManager.Error_SameName_Message;
        /// <summary>
        /// Forwarded as a prefix; the rest of the message is added elsewhere.
        /// </summary>
        public static string Error_OverMaxLength_MessagePrefix => AnalysisProtocolNameManager.Error_OverMaxLength_MessagePrefix;
        /// <summary>
        /// Forwarded as a prefix, like the one above.
        /// </summary>
        public static string Error_SameLinkCaptionRule_MessagePrefix => AnalysisProtocolNameManager.Error_SameLinkCaptionRule_MessagePrefix;

        /// <summary>
        /// Forwarded parameter name.
        /// </summary>
        public static string METHOD_PARAMETER_NAME => AnalysisProtocolNameManager.METHOD_PARAMETER_NAME;
        /// <summary>
        /// Forwarded parameter name.
        /// </summary>
        public static string DIVISIONMODE_PARAMETER_NAME => AnalysisProtocolNameManager.DIVISIONMODE_PARAMETER_NAME;

        /// <summary>
        /// nonUseNameList defaults to null and is passed through as is; the name is produced by
        /// AnalysisProtocolNameManager.
        /// </summary>
        public static string GetDetectObjectName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            return AnalysisProtocolNameManager.GetDetectObjectName(protocol, nonUseNameList);
        }

        /// <summary>
        /// Same forwarding pattern as GetDetectObjectName, for link trees.
        /// </summary>
        public static string GetLinkTreeName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            return AnalysisProtocolNameManager.GetLinkTreeName(protocol, nonUseNameList);
        }

        /// <summary>
        /// Same forwarding pattern, for links.
        /// </summary>
        public static string GetLinkName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            return AnalysisProtocolNameManager.GetLinkName(protocol, nonUseNameList);
        }

        /// <summary>
        /// Same forwarding pattern, for gates.
        /// </summary>
        public static string GetGateName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            return AnalysisProtocolNameManager.GetGateName(protocol, nonUseNameList);
        }

        /// <summary>
        /// Takes a count instead of a protocol, so the names do not depend on any protocol
        /// contents.
        /// </summary>
        public static List<string> GetGateNames(int count)
        {
            return AnalysisProtocolNameManager.GetGateNames(count);
        }

        /// <summary>
        /// Same forwarding pattern, for graphs.
        /// </summary>
        public static string GetGraphName(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            return AnalysisProtocolNameManager.GetGraphName(protocol, nonUseNameList);

        }

        /// <summary>
        /// Works on a feature setting list rather than a whole protocol.
        /// </summary>
        public static string GetNewExpressionFeatureName(FeatureSettingList featureSettingList, List<string> nonUseNameList = null)
        {
            return AnalysisProtocolNameManager.GetNewExpressionFeatureName(featureSettingList, nonUseNameList);
        }

        /// <summary>
        /// Forwarded; there is no exclusion list for this caption.
        /// </summary>
        public static string GetDetectObjectCaption(AnalysisProtocol protocol)
        {
            return AnalysisProtocolNameManager.GetDetectObjectCaption(protocol);
        }

        /// <summary>
        /// Forwarded, like GetDetectObjectCaption.
        /// </summary>
        public static string GetLinkTreeCaption(AnalysisProtocol protocol)
        {
            return AnalysisProtocolNameManager.GetLinkTreeCaption(protocol);
        }

        /// <summary>
        /// Unlike the two caption methods above, this one accepts names to avoid.
        /// </summary>
        public static string GetGateCaption(AnalysisProtocol protocol, List<string> nonUseNameList = null)
        {
            return AnalysisProtocolNameManager.GetGateCaption(protocol, nonUseNameList);

        }

        /// <summary>
        /// Forwarded to AnalysisProtocolNameManager.
        /// </summary>
        public static string GetUserExpressionCaption(FeatureSettingList featureSettingList)
        {
            return AnalysisProtocolNameManager.GetUserExpressionCaption(featureSettingList);
        }

        /// <summary>
        /// Forwarded; returned as a set, so each name appears once.
        /// </summary>
        public static HashSet<string> GetNameList(AnalysisProtocol protocol)
        {
            return AnalysisProtocolNameManager.GetNameList(protocol);
        }

        /// <summary>
        /// Forwarded, limited to expression names in the given list.
        /// </summary>
        public static HashSet<string> GetExpressionNameList(FeatureSettingList featureSettingList)
        {
            return AnalysisProtocolNameManager.GetExpressionNameList(featureSettingList);
        }

        /// <summary>
        /// Every exclude flag defaults to false, so a call with only the protocol includes all
        /// caption kinds.
        /// </summary>
        public static HashSet<string> GetCaptionList(AnalysisProtocol protocol, bool excludeDetectCaption = false, bool excludeLinkTreeCaption = false, bool excludeOneToOneLink = false, bool excludeOneToManyLink = false, bool excludeGate = false)
        {
            return AnalysisProtocolNameManager.GetCaptionList(protocol, excludeDetectCaption, excludeLinkTreeCaption, excludeOneToOneLink, excludeOneToManyLink, excludeGate);
        }

        /// <summary>
        /// Forwarded, limited to expression captions.
        /// </summary>
        public static HashSet<string> GetExpressionCaptionList(FeatureSettingList featureSettingList)
        {
            return AnalysisProtocolNameManager.GetExpressionCaptionList(featureSettingList);
        }

        /// <summary>
        /// Like every CheckCaption variant below, maxLength defaults to 25; callers wanting another
        /// limit must pass it.
        /// </summary>
        public static bool CheckCaption(string str, out string message, int maxLength = 25)
        {
            return AnalysisProtocolNameManager.CheckCaption(str, out message, maxLength);
        }

        /// <summary>
        /// The same check, with a set of existing captions also passed on.
        /// </summary>
        public static bool CheckCaption(string str, HashSet<string> checkList, out string message, int maxLength = 25)
        {
            return AnalysisProtocolNameManager.CheckCaption(str, checkList, out message, maxLength);

        }

        /// <summary>
        /// Channel-specific variant; it takes no existing-caption set.
        /// </summary>
        public static bool CheckCaptionOfChannel(string str, out string message, int maxLength = 25)
        {
            return AnalysisProtocolNameManager.CheckCaptionOfChannel(str, out message, maxLength);
        }

        /// <summary>
        /// Object-detect variant, also with the default limit of 25.
        /// </summary>
        public static bool CheckCaptionOfObjectDetect(string str, HashSet<string> checkList, out string message, int maxLength = 25)
        {
            return AnalysisProtocolNameManager.CheckCaptionOfObjectDetect(str, checkList, out message, maxLength);
        }

        /// <summary>
        /// Link-tree variant, also with the default limit of 25.
        /// </summary>
        public static bool CheckCaptionOfLinkTree(string str, HashSet<string> checkList, out string message, int maxLength = 25)
        {
            return AnalysisProtocolNameManager.CheckCaptionOfLinkTree(str, checkList, out message, maxLength);
        }

        /// <summary>
        /// User-expression variant, also with the default limit of 25.
        /// </summary>
        public static bool CheckCaptionOfUserExpression(string str, HashSet<string> checkList, out string message, int maxLength = 25)
        {
            return AnalysisProtocolNameManager.CheckCaptionOfUserExpression(str, checkList, out message, maxLength);
        }

        /// <summary>
        /// Gate variant, also with the default limit of 25.
        /// </summary>
        public static bool CheckCaptionOfGate(string str, HashSet<string> checkList, out string message, int maxLength = 25)
        {
            return AnalysisProtocolNameManager.CheckCaptionOfGate(str, checkList, out message, maxLength);
        }

        /// <summary>
        /// Forwarded to AnalysisProtocolNameManager.
        /// </summary>
        public static bool CheckReservedWordRegex(string str)
        {
            return AnalysisProtocolNameManager.CheckReservedWordRegex(str);
        }

        #region DefaultProtocolCreator
        /// <summary>
        /// Channelのデフォルト値
        /// </summary>
        /// <param name="ch"> channnel.</param>
        /// <returns> 名前の文字列.</returns>
        public static string GetChName(Welbetor.LS.PFAnalysis.Model.Channel ch)
        {
            // The parameter is written fully qualified because `Channel` in this file is aliased
            // to the metadata Channel type.
            return DefaultProtocolCreator.GetChName(ch);
        }

        /// <summary>
        /// ChannelSettingのデフォルト値
        /// </summary>
        /// <param name="measurementBlock">測定ブロック情報。</param>
        /// <returns> デフォルト値</returns>
        public static ChannelSetting GetDefaultChannelSetting(MeasurementBlock measurementBlock)
        {
            // Calls GenDefaultChannelSetting; the creator's method name differs from this
            // wrapper's.
            return DefaultProtocolCreator.GenDefaultChannelSetting(measurementBlock);
        }

        /// <summary>
        /// ObjectDetectSettingのデフォルト値
        /// </summary>
        /// <param name="objectName">オブジェクト名。</param>
        /// <param name="objectCaption">オブジェクトキャプション。</param>
        /// <param name="ch">channel.</param>
        /// <param name="zTarget">z Target.</param>
        /// <returns> デフォルト値</returns>
        public static ObjectDetectSetting GetDefaultObjectDetectSetting(string objectName, string objectCaption, int ch, ZTargetEnum zTarget)
        {
            // Forwarded to DefaultProtocolCreator with all four arguments unchanged.
            return DefaultProtocolCreator.GetDefaultObjectDetectSetting(objectName, objectCaption, ch, zTarget);
        }

        /// <summary>
        /// ObjectLinkSettingのデフォルト値
        /// </summary>
        /// <param name="linkTreeName">linkTreeName.</param>
        /// <param name="linkTreeCaption">link Tree Caption.</param>
        /// <param name="rootTarget">root Target.</param>
        /// <returns> デフォルト値</returns>
        public static ObjectLinkSetting GetDefaultObjectLinkSetting(string linkTreeName, string linkTreeCaption, ObjectDetectSetting rootTarget)
        {
            // Forwarded to DefaultProtocolCreator.
            return DefaultProtocolCreator.GetDefaultObjectLinkSetting(linkTreeName, linkTreeCaption, rootTarget);
        }

        /// <summary>
        /// RootLinkSettingのデフォルト値
        /// </summary>
        /// <param name="linkTarget">linkTarget.</param>
        /// <returns> デフォルト値</returns>
        public static RootLinkSetting GetDefaultRootLinkSetting(ObjectDetectSetting linkTarget)
        {
            // Forwarded to DefaultProtocolCreator.
            return DefaultProtocolCreator.GetDefaultRootLinkSetting(linkTarget);
        }

        /// <summary>
        /// SubLinkSettingのデフォルト値
        /// </summary>
        /// <param name="name">name.</param>
        /// <param name="linkTarget">linkTarget.</param>
        /// <returns> デフォルト値</returns>
        public static SubLinkSetting GetDefaultSubLinkSetting(string name, ObjectDetectSetting linkTarget)
        {
            // Forwarded to DefaultProtocolCreator.
            return DefaultProtocolCreator.GetDefaultSubLinkSetting(name, linkTarget);
        }

        /// <summary>
        /// CreateDefaultOutputFeatureSettingListのデフォルト値
        /// </summary>
        /// <param name="protocol">プロトコル。</param>
        /// <returns> デフォルト値</returns>
        public static OutputFeatureSettingList CreateDefaultOutputFeatureSettingList(AnalysisProtocol protocol)
        {
            // Forwarded; builds the list from the given protocol.
            return DefaultProtocolCreator.CreateDefaultOutputFeatureSettingList(protocol);
        }

        /// <summary>
        /// CreateDefaultOutputFeatureSettingのデフォルト値
        /// </summary>
        /// <param name="feature">特徴量の説明。</param>
        /// <returns> デフォルト値</returns>
        public static OutputFeatureSetting CreateDefaultOutputFeatureSetting(FeatureSetting feature)
        {
            // Forwarded; builds one setting from one feature.
            return DefaultProtocolCreator.CreateDefaultOutputFeatureSetting(feature);
        }
        #endregion
        #region CSV Output

        /// <summary>
        /// 出力されるファイルのリストを返す
        /// </summary>
        /// <param name="measurementFolder">データ計測の測定フォルダ</param>
        /// <param name="minT">最大のデータサイズを見つけるためにとるT番号</param>
        /// <param name="maxT">最大のデータサイズを見つけるためにとるT番号</param>
        /// <param name="protocol">解析プロトコル</param>
        /// <param name="hasExperimentFile">Experimentディレクトリにレポート出力をおこなうか</param>
        /// <returns>出力されるファイルのリスト</returns>
        public static List<string> GetCSVFileList(string measurementFolder, int minT, int maxT, AnalysisProtocol protocol, bool hasExperimentFile)
        {
            // Forwarded to CSVOutputController with the short argument set.
            return CSVOutputController.GetCSVFileList(measurementFolder, minT, maxT, protocol, hasExperimentFile);
        }

        /// <summary>
        /// 出力されるファイルのリストを返す
        /// </summary>
        /// <param name="measurementFolder">データ計測の測定フォルダ</param>
        /// <param name="minT">最大のデータサイズを見つけるためにとるT番号</param>
        /// <param name="maxT">最大のデータサイズを見つけるためにとるT番号</param>
        /// <param name="protocol">解析プロトコル</param>
        /// <param name="staList">統計処理リスト</param>
        /// <param name="timePointType">TimePointのタイプ</param>
        /// <param name="isAnalysisFolder">PFtemp\XXXX_XXXX\Analysisに出力するか</param>
        /// <param name="hasExperimentFile">Experimentディレクトリにレポート出力をおこなうか</param>
        /// <returns>出力されるファイルのリスト</returns>
        public static List<string> GetCSVFileList(string measurementFolder, int minT, int maxT, AnalysisProtocol protocol, List<GroupFunctionType> staList, TimePointType timePointType, bool isAnalysisFolder, bool hasExperimentFile)
        {
            // Forwarded to CSVOutputController with all eight arguments in the same order.
            return CSVOutputController.GetCSVFileList(measurementFolder, minT, maxT, protocol, staList, timePointType, isAnalysisFolder, hasExperimentFile);
        }
        #endregion

        #region TrainProtocol

        public static AnalysisProtocol GetDeepLearningTrainProtocol(string userName, DeepLearningTrainSetting setting)
        {
            // Builds a training protocol from the setting and user name; it does not touch this
            // instance's Source.
            return DefaultTrainProtocolCreator.Create(userName, setting);
        }

        #endregion
        #region Protocol Method

        /// <summary>
        /// プロトコルを変更します。
        /// プロトコルの変更が終わった後にChangeProtocolプロパティを呼んでください。
        /// </summary>
        /// <param name="protocol">Selected Protocol.</param>
        /// <param name="suspendChangeProtocolEvent">Change Protocol イベントを実行するかどうか.</param>
        public void SetProtocol(AnalysisProtocol protocol, bool suspendChangeProtocolEvent = false)
        {
            // Replaces the whole protocol without copying it; later setters modify this same
            // object.
            this.Source = protocol;
            // Cleared because the wells belong to the new protocol; the next IsSelectedWell read
            // recomputes the flag.
            this.isSelectedWell = null;
            // With suppression on, the caller must raise the event later, for example through
            // OnChangeProtocol.
            if (!suspendChangeProtocolEvent)
            {
                // Handlers receive this provider and read the new protocol through Source.
                this.ChangeProtocol.Invoke(this);
            }
        }

        /// <summary>
        /// デフォルトプロトコルの設定
        /// プロトコルの変更が終わった後にChangeProtocolプロパティを呼んでください。
        /// </summary>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロック</param>
        /// <param name="suspendChangeProtocolEvent">Change Protocol イベントを実行するかどうか.</param>
        internal void SetDefaultProtocol(MeasurementMetaData metaData, MeasurementBlock measurementBlock, bool suspendChangeProtocolEvent = false)
        {
            // Reads the current account's user name, so an account must be signed in before this
            // is called.
            var protocol = DefaultProtocolCreator.Create(metaData, measurementBlock, this.AccountProvider.Account.UserName);
            // Goes through SetProtocol, so the cache reset and event rules are the same.
            this.SetProtocol(protocol, suspendChangeProtocolEvent);
        }

        /// <summary>
        /// Analysis Range Settingを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="setting">Analysis Rage Setting.</param>
        public void SetAnalysisRangeSetting(AnalysisRangeSetting setting)
        {
            // Requires a current protocol; no update routine runs for a range change.
            this.Source.AnalysisRangeSetting = setting;
            // The new range may mark different wells, so the cached flag is dropped.
            this.isSelectedWell = null;
            // Raised after both the assignment and the cache reset, so handlers see a consistent
            // state.
            this.ChangeAnalysisRangeSetting.Invoke(this);
        }

        /// <summary>
        /// Analysis Wellを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="wells">「解析ウエル」メニューの"解析ウエル"</param>
        public void SetAnalysisWell(AnalysisWells wells)
        {
            // Requires an existing AnalysisRangeSetting; only the wells inside it are replaced.
            this.Source.AnalysisRangeSetting.AnalysisWells = wells;
            // Wells changed, so the cached flag is recomputed on the next read.
            this.isSelectedWell = null;
            this.ChangeAnalysisRangeSetting.Invoke(this);
        }

        /// <summary>
        /// Analysis Time Pointを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="timepoints">「解析タイムポイント」メニューの"解析タイムポイント"</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetAnalysisTimePoints(AnalysisTimePoints timepoints, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Assigned before the update routine so that routine sees the new time points.
            this.Source.AnalysisRangeSetting.AnalysisTimePoints = timepoints;

            // Filled by UpdateProtocolInTimepoint through its out parameter; null means no alert.
            // The routine may also replace `source` through its ref parameter.
            string message = null;

            // 解析ウィンドウからの設定変更のため、timepointsだけ更新パターンを作成して実施する
            AnalysisProtocolUtility.UpdateProtocolInTimepoint(ref this.source, metaData, measurementBlock, out message);

            // Raised after the update, so handlers see the protocol as adjusted. The well cache is
            // not cleared here.
            this.ChangeAnalysisRangeSetting.Invoke(this);

            // Null when the update had nothing to report.
            return message;
        }

        /// <summary>
        /// Analysis Fieldを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="fields">「解析フィールド」メニューの"解析フィールド"</param>
        public void SetAnalysisFields(AnalysisFields fields)
        {
            // Unlike the time point and channel setters, no update routine runs and the cached
            // well flag is left as it was.
            this.Source.AnalysisRangeSetting.AnalysisFields = fields;
            // The only step after the assignment.
            this.ChangeAnalysisRangeSetting.Invoke(this);
        }

        /// <summary>
        /// Analysis ZStackを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="zStack">「解析Zスタック」メニューの"解析Zスタック"</param>
        public void SetAnalysisZStack(AnalysisZStack zStack)
        {
            // The same pattern as SetAnalysisFields: assignment and event only.
            this.Source.AnalysisRangeSetting.AnalysisZStack = zStack;
            this.ChangeAnalysisRangeSetting.Invoke(this);
        }

        /// <summary>
        /// Channel Settingを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="setting">Channelの各種設定値.</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetChannel(ChannelSetting setting, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Compared before the assignment below overwrites the old setting. The flag tells the
            // update routine whether the Z target changed. Example: the same ZTarget in both
            // settings gives false.
            var isZTargetChanged = this.Source.ChannelSetting.ZTarget != setting.ZTarget;
            // The same comparison for FTarget.
            var isFTargetChanged = this.Source.ChannelSetting.FTarget != setting.FTarget;
            // Requires an existing ChannelSetting, because both comparisons above read it first.
            this.Source.ChannelSetting = setting;

            // チャンネル設定画面からの設定変更のため、channelSettingのみ独自の更新パターンを作成して処理実施する
            string message = null;
            // Receives both change flags and may replace `source` through the ref parameter.
            AnalysisProtocolUtility.UpdateProtocolInChannel(ref this.source, metaData, measurementBlock, isZTargetChanged, isFTargetChanged, out message);

            // Two events fire, channel first and range second, so handlers of both are refreshed.
            this.ChangeChannelSetting.Invoke(this);
            this.ChangeAnalysisRangeSetting.Invoke(this);

            // The alert text from the update, or null.
            return message;
        }

        /// <summary>
        /// ObjectDetectSettingListを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="list">ObjectDetectSettingList.</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetObjectDetectList(ObjectDetectSettingList list, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Kept so link captions can be updated against the list being replaced.
            var oldObjectDetectList = this.Source.ImagingAnalysisProtocol.ObjectDetectSettingList;
            // Replaces the detect list inside the imaging part of the protocol.
            this.Source.ImagingAnalysisProtocol.ObjectDetectSettingList = list;

            // Runs before UpdateProtocolInObjectDetect, with the protocol already holding the new
            // list and the old list passed alongside.
            AnalysisProtocolNameManager.UpdateLinkCaption(this.Source.ImagingAnalysisProtocol, oldObjectDetectList);

            string message = null;
            // May replace `source` through its ref parameter; the alert text comes back in
            // message.
            AnalysisProtocolUtility.UpdateProtocolInObjectDetect(ref this.source, metaData, measurementBlock, out message);

            // Raised only after the caption and protocol updates.
            this.ChangeObjectDetectSettingList.Invoke(this);

            // Null means no alert.
            return message;
        }

        /// <summary>
        /// ObjectLinkSettingListを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="list">ObjectLinkSettingList.</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetLinkSettingList(ObjectLinkSettingList list, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Same order as the other list setters: assign, update, then raise the event.
            this.Source.ImagingAnalysisProtocol.ObjectLinkSettingList = list;

            string message = null;
            // May replace `source`; the alert text comes back in message.
            AnalysisProtocolUtility.UpdateProtocolInLink(ref this.source, metaData, measurementBlock, out message);

            // Raised after the update.
            this.ChangeLinkSettingList.Invoke(this);

            return message;
        }

        /// <summary>
        /// ObjectTrackingSettingListを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="list">ObjectTrackingSettingList.</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetTrackingSettingList(ObjectTrackingSettingList list, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Replaces the tracking list inside the imaging part of the protocol.
            this.Source.ImagingAnalysisProtocol.ObjectTrackingSettingList = list;

            string message = null;
            // May replace `source`; the alert text comes back in message.
            AnalysisProtocolUtility.UpdateProtocolInObjectTrackingSettingList(ref this.source, metaData, measurementBlock, out message);

            // Raised after the update.
            this.ChangeObjectTrackingSettingList.Invoke(this);

            return message;
        }

        /// <summary>
        /// FeatureSettingListを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="list">FeatureSettingList.</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetFeatureSettingList(FeatureSettingList list, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Replaces the feature list inside the imaging part of the protocol.
            this.Source.ImagingAnalysisProtocol.FeatureSettingList = list;

            string message = null;
            // May replace `source`; the alert text comes back in message.
            AnalysisProtocolUtility.UpdateProtocolInFeatureSettingList(ref this.source, metaData, measurementBlock, out message);

            // Raised after the update.
            this.ChangeFeatureSettingList.Invoke(this);

            return message;
        }

        /// <summary>
        /// GateSettingListを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="list">GateSettingList.</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetGateSettingList(GateSettingList list, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Replaces the gate list inside the imaging part of the protocol.
            this.Source.ImagingAnalysisProtocol.GateSettingList = list;

            string message = null;
            // May replace `source`; the alert text comes back in message.
            AnalysisProtocolUtility.UpdateProtocolInGateSettingList(ref this.source, metaData, measurementBlock, out message);

            // Raised after the update.
            this.ChangeGateSettingList.Invoke(this);

            return message;
        }

        /// <summary>
        /// PostProcessSettingListを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="list">PostProcessList.</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetPostProcessSettingList(PostProcessList list, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Stored on the protocol itself, not on ImagingAnalysisProtocol as the detect, link,
            // tracking, feature and gate lists are.
            this.Source.PostProcessList = list;

            string message = null;
            // May replace `source`; the alert text comes back in message.
            AnalysisProtocolUtility.UpdateProtocolInPostProcessSettingList(ref this.source, metaData, measurementBlock, out message);

            // Raised after the update.
            this.ChangePostProcessSettingList.Invoke(this);

            return message;
        }

        /// <summary>
        /// PreProcessSettingListを設定し、変更イベントを報告します。
        /// </summary>
        /// <param name="list">PreProcessSettingList.</param>
        /// <param name="metaData">計測メタデータ。</param>
        /// <param name="measurementBlock">計測ブロックリスト</param>
        /// <returns>nullは問題なし、非null時はアラートメッセージ</returns>
        public string SetPreProcessSettingList(PreProcessList list, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Also stored on the protocol itself, like the post-process list.
            this.Source.PreProcessList = list;

            string message = null;
            // May replace `source`; the alert text comes back in message.
            AnalysisProtocolUtility.UpdateProtocolInPreProcessSettingList(ref this.source, metaData, measurementBlock, out message);

            // Raised after the update.
            this.ChangePreProcessSettingList.Invoke(this);

            return message;
        }

        /// <summary>
        /// プロトコルファイル読み込みを読み込んで完了通知をあげます。
        /// </summary>
        /// <param name="path">プロトコルファイルパス</param>
        /// <param name="metaData">測定メタデータ</param>
        /// <param name="exMetaData">拡張測定メタデータ</param>
        /// <param name="measurementBlock">測定ブロック</param>
        /// <returns>3つの要素 {Item1: 切り替え可能か. Item2: 切り替え失敗時に発生した例外. Item3: アラートメッセージに使用する文字列}</returns>
        public Tuple<bool, Exception, string> Load(string path, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock measurementBlock)
        {
            // Stays null on success, because a non-null loaded protocol means no exception was
            // caught.
            Exception ex = null;
            // Becomes false only when nothing could be loaded.
            var ret = true;
            // Assigned on both branches below: by UpdateProtocol or from the exception.
            string message;

            // Uses the static loader with full data (lightDataMode false).
            var p = Load(path, out ex);

            // Null covers both a missing file and a caught load exception.
            if (p != null)
            {
                // The current protocol, rather than a fresh default as in ConvertProtocol, is the
                // base the loaded file is merged onto. The current protocol must therefore exist.
                var updateProtocol = AnalysisProtocolUtility.UpdateProtocol(p, this.source, metaData, exMetaData, measurementBlock, out message);
                // SetProtocol clears the well cache and raises ChangeProtocol for the merged
                // protocol.
                this.SetProtocol(updateProtocol);
            }
            else
            {
                // A missing file leaves ex null, so a generic exception is created to give Item2
                // and the message a value.
                ex = ex ?? new Exception("Load protocol error.");
                // The alert text on failure is just the exception message.
                message = ex.Message;
                // Source is left unchanged on failure.
                ret = false;
            }

            // On success Item1 is true, Item2 null and Item3 the merge message.
            return new Tuple<bool, Exception, string>(ret, ex, message);
        }

        /// <summary>
        ///  プロトコルファイルに書き込みます
        /// </summary>
        /// <param name="path">プロトコルファイルパス</param>
        /// <returns>2つの要素 {Item1: 保存成否, Item2: エラー発生時のException}</returns>
        public Tuple<bool, Exception> Save(string path)
        {
            // Filled by the static Save.
            Exception ex = null;
            // Saves the current protocol under the signed-in user's name. Because the static Save
            // edits the protocol's file information, Source carries the new name and timestamps
            // afterwards.
            return new Tuple<bool, Exception>(Save(path, this.source, this.AccountProvider.Account.UserName, out ex), ex);
        }
        #endregion

        /// <summary>
        /// IsSelectedWellを未設定状態にする
        /// </summary>
        public void ResetIsSelectedWell()
        {
            // Forces the next IsSelectedWell read to recompute from the current wells.
            this.isSelectedWell = null;
        }

        /// <summary>
        /// Computes the flag only when it is unknown and a protocol with a range exists; otherwise
        /// the cache is left untouched.
        /// </summary>
        private void UpdateIsSelected()
        {
            // A known value is reused even if the wells changed since, until one of the resetting
            // paths clears it.
            if (!this.isSelectedWell.HasValue && this.source != null && this.source.AnalysisRangeSetting != null)
            {
                // Stays false for an empty well list, so an empty list caches false.
                var isSelected = false;
                // AnalysisWells must be non-null here; iterating a null collection throws.
                foreach (AnalysisWell item in this.source.AnalysisRangeSetting.AnalysisWells)
                {
                    // Stops at the first well marked for analysis. Example: wells marked false,
                    // true, false give true after checking two of them.
                    if (item.IsAnalysis)
                    {
                        isSelected = true;
                        break;
                    }
                }

                // Cached until one of the resetting paths sets it back to null.
                this.isSelectedWell = isSelected;
            }
        }

        /// <summary>
        /// Raises ChangeProtocol without changing the protocol. Pair it with SetProtocol or
        /// SetDefaultProtocol called with the event suspended.
        /// </summary>
        internal void OnChangeProtocol()
        {
            this.ChangeProtocol.Invoke(this);
        }
    }
}
