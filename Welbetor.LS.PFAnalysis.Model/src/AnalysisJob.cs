/*
 * Holds one batch analysis job's record and converts it to and from an XML element in the
 * PFSchemaUtil namespace. The record covers entry, start and end times, measurement and protocol
 * paths, output suffix and path, status, user, network node and result info. GetInstance builds an
 * empty job and fills it through SetValuesFromXElement. GetElement writes exactly the attributes
 * and child elements that reader looks up, so the two must change together. Clone gives a copy
 * whose ResultInfo and NetworkNode are replaced by their own clones, so callers can edit the copy
 * without touching the source's objects.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析進行状況
    /// </summary>
    [Serializable]
    public class AnalysisJob : ICloneable
    {
        /// <summary>
        /// 解析進行状況
        /// </summary>
        public const string Element_Name = "AnalysisJob";

        /// <summary>
        /// 登録時間
        /// </summary>
        private DateTimeOffset entryTime;
        /// <summary>
        /// 解析開始時間
        /// </summary>
        private DateTimeOffset? analysisStart;
        /// <summary>
        /// 解析終了時間
        /// </summary>
        private DateTimeOffset? analysisEnd;

        /// <summary>
        /// 測定データパス
        /// </summary>
        private string measurementPath;

        /// <summary>
        /// プロトコルパス
        /// </summary>
        private string protocolPath;

        /// <summary>
        /// プロトコル名
        /// </summary>
        private string protocolName;

        /// <summary>
        /// 解析データの接尾辞
        /// </summary>
        private string suffix;

        /// <summary>
        /// 解析データのパス
        /// </summary>
        private string analysisPath;

        /// <summary>
        /// 処理状態
        /// </summary>
        private StatusMember status;

        /// <summary>
        /// 登録ユーザー名
        /// </summary>
        private string userName;

        /// <summary>
        /// 解析結果情報
        /// </summary>
        private ResultInfo resultInfo;

        /// <summary>
        /// 進捗度
        /// </summary>
        private decimal progress;

        /// <summary>
        /// 測定範囲のリセットフラグ
        /// </summary>
        private bool isResetRange;

        /// <summary>
        /// バッチ一覧表示中のバッチ解析を中止してデータ再解析を実施した場合true　（未処理、中止、処理中のみ）
        /// </summary>
        private bool isRemove;

        /// <summary>
        /// ネットワーク接続情報
        /// </summary>
        private NetworkNode networkNode = new NetworkNode();

        /// <summary>
        /// バッチ解析開始時の解析モード
        /// </summary>
        private AnalysisMode entryMode;

        /// <summary>
        /// 登録時間
        /// </summary>
        public DateTimeOffset EntryTime
        {
            get { return entryTime; }
            set { entryTime = value; }
        }

        /// <summary>
        /// 解析開始時間
        /// </summary>
        public DateTimeOffset? AnalysisStart
        {
            get { return analysisStart; }
            set { analysisStart = value; }
        }

        /// <summary>
        /// 解析終了時間
        /// </summary>
        public DateTimeOffset? AnalysisEnd
        {
            get { return analysisEnd; }
            set { analysisEnd = value; }
        }

        /// <summary>
        /// 測定データパス
        /// </summary>
        public string MeasurementPath
        {
            get { return measurementPath; }
            set { measurementPath = value; }
        }

        /// <summary>
        /// プロトコルパス
        /// </summary>
        public string ProtocolPath
        {
            get { return protocolPath; }
            set { protocolPath = value; }
        }

        /// <summary>
        /// プロトコル名
        /// </summary>
        public string ProtocolName
        {
            get { return protocolName; }
            set { protocolName = value; }
        }

        /// <summary>
        /// 解析データの接尾辞
        /// </summary>
        public string Suffix
        {
            get { return suffix; }
            set { suffix = value; }
        }

        /// <summary>
        /// 解析データのパス
        /// </summary>
        public string AnalysisPath
        {
            get { return analysisPath; }
            set { analysisPath = value; }
        }

        /// <summary>
        /// 処理状態
        /// </summary>
        public StatusMember Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// ネットワーク接続情報
        /// </summary>
        public NetworkNode NetworkNode
        {
            get { return networkNode; }
            set { networkNode = value; }
        }

        /// <summary>
        /// 登録ユーザー名
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// 解析結果情報
        /// </summary>
        public ResultInfo ResultInfo
        {
            get { return resultInfo; }
            set { resultInfo = value; }
        }

        /// <summary>
        /// 進捗度
        /// </summary>
        public decimal Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        /// <summary>
        /// 測定範囲のリセットフラグ
        /// </summary>
        public bool IsResetRange
        {
            get { return isResetRange; }
            set { isResetRange = value; }
        }

        /// <summary>
        /// バッチ一覧表示中のバッチ解析を中止してデータ再解析を実施した場合true　（未処理、中止、処理中のみ）
        /// </summary>
        public bool IsRemove
        {
            get { return isRemove; }
            set { isRemove = value; }
        }

        /// <summary>
        /// バッチ解析開始時の解析モード
        /// </summary>
        public AnalysisMode EntryMode
        {
            get { return entryMode; }
            set { entryMode = value; }
        }

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>インスタンス</returns>
        public static AnalysisJob GetInstance(XElement element)
        {
            var instance = new AnalysisJob();

            // The element must carry every required attribute. A missing EntryTime, IsResetRange,
            // Status or EntryMode makes the read throw, so no partly filled job is returned.
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 要素を取得します。
        /// </summary>
        /// <returns>要素</returns>
        public XElement GetElement()
        {
            // Every attribute and child is qualified with this namespace, matching the names
            // SetValuesFromXElement looks up; an unqualified name would not be found on reading.
            // Progress and IsRemove get no attribute here, so a job read back through GetInstance
            // has them at zero and false.
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // 登録時間
            element.SetAttributeValue(ns + "EntryTime", EntryTime);

            // 解析開始時間（設定のみで、初期なしのためnullチェックをここで行う）
            if (AnalysisStart.HasValue)
            {
                // AnalysisStart is written only while it has a value, so an unset start has no
                // attribute and reads back as null. The DateTimeOffset is written in XML date-time
                // form, which the DateTimeOffset? cast on reading parses.
                element.SetAttributeValue(ns + "AnalysisStart", AnalysisStart);
            }
            // 解析終了時間（設定のみで、初期なしのためnullチェックをここで行う）
            if (AnalysisEnd.HasValue)
            {
                // Same rule for the end time: no attribute while null, and null again after a
                // read.
                element.SetAttributeValue(ns + "AnalysisEnd", AnalysisEnd);
            }
            // 測定データパス
            element.SetAttributeValue(ns + "MeasurementPath", MeasurementPath);

            // プロトコルパス
            element.SetAttributeValue(ns + "ProtocolPath", ProtocolPath);

            // プロトコル名
            element.SetAttributeValue(ns + "ProtocolName", ProtocolName);

            // 解析データの接尾辞
            if (Suffix != null)
            {
                // Suffix and AnalysisPath are optional. When null, no attribute is written and
                // SetValuesFromXElement leaves the property null.
                element.SetAttributeValue(ns + "Suffix", Suffix);
            }
            // 解析データのパス
            if (AnalysisPath != null)
            {
                element.SetAttributeValue(ns + "AnalysisPath", AnalysisPath);
            }
            // 処理状態
            element.SetAttributeValue(ns + "Status", Status);


            // ネットワーク接続
            if (networkNode != null && networkNode.IP != null && networkNode.LocalIP != null)
            {
                // The node is written only when both IP and LocalIP are set. Otherwise the element
                // has no NetworkNode child, and a read keeps the default NetworkNode created by
                // the field initializer.
                element.Add(NetworkNode.GetElement());
            }

            // 解析結果情報
            if (ResultInfo != null)
            {
                // ResultInfo is nested only when present; reading leaves it null when the child is
                // missing.
                element.Add(ResultInfo.GetElement());
            }

            // 登録ユーザー名
            element.SetAttributeValue(ns + "UserName", UserName);

            // 測定範囲のリセットフラグ
            element.SetAttributeValue(ns + "IsResetRange", IsResetRange);

            // バッチ解析開始時の解析モード
            element.SetAttributeValue(ns + "EntryMode", EntryMode);

            // MeasurementPath, ProtocolPath, ProtocolName and UserName are written
            // unconditionally, but a null value adds no attribute and reads back as null. Status
            // and EntryMode are stored as their enum names, the text Enum.Parse expects when the
            // element is read back.
            return element;
        }

        /// <summary>
        /// 要素より値を代入します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // 登録時間(必須)
            EntryTime = (DateTimeOffset)element.Attribute(ns + "EntryTime");

            // 解析開始時間
            var analysisStart = (DateTimeOffset?)element.Attribute(ns + "AnalysisStart");
            // The nullable cast returns null for a missing attribute instead of throwing, so the
            // field keeps its null default. A present but malformed value still throws
            // FormatException.
            if (analysisStart.HasValue)
            {
                AnalysisStart = analysisStart;
            }
            // 解析終了時間
            var analysisEnd = (DateTimeOffset?)element.Attribute(ns + "AnalysisEnd");
            // Same optional read for the end time.
            if (analysisEnd.HasValue)
            {
                AnalysisEnd = analysisEnd;
            }

            // 測定データパス(必須)
            MeasurementPath = (string)element.Attribute(ns + "MeasurementPath");

            // プロトコルパス(必須)
            ProtocolPath = (string)element.Attribute(ns + "ProtocolPath");

            // プロトコル名(必須)
            ProtocolName = (string)element.Attribute(ns + "ProtocolName");

            // 解析データの接尾辞
            var suffix = (string)element.Attribute(ns + "Suffix");
            // The string cast yields null for a missing attribute, so Suffix keeps its current
            // value, which is null on a fresh instance; AnalysisPath below follows the same rule.
            if (suffix != null)
            {
                Suffix = suffix;
            }
            // 解析データのパス
            var analysisPath = (string)element.Attribute(ns + "AnalysisPath");
            if (analysisPath != null)
            {
                AnalysisPath = analysisPath;
            }

            // 処理状態(必須)
            Status = (StatusMember)Enum.Parse(typeof(StatusMember), element.Attribute(ns + "Status").Value);

            // ネットワーク接続
            var networkNode = element.Element(ns + "NetworkNode");
            // Only a NetworkNode child replaces the default node from the field initializer. The
            // Model. prefix names the NetworkNode type explicitly rather than the property of the
            // same name.
            if (networkNode != null)
            {
                this.NetworkNode = Model.NetworkNode.GetInstance(networkNode);
            }

            // 解析結果情報
            var resultInfo = element.Element(ns + "ResultInfo");
            // ResultInfo is rebuilt through its own GetInstance only when the child exists, so a
            // missing child leaves it null.
            if (resultInfo != null)
            {
                this.ResultInfo = Model.ResultInfo.GetInstance(resultInfo);
            }

            // 登録ユーザー名(必須)
            UserName = (string)element.Attribute(ns + "UserName");

            // 測定範囲のリセットフラグ(必須)
            IsResetRange = (bool)element.Attribute(ns + "IsResetRange");

            // バッチ解析開始時の解析モード
            EntryMode = (AnalysisMode)Enum.Parse(typeof(AnalysisMode), element.Attribute(ns + "EntryMode").Value);
        }


        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies the value fields, nullable times, enums and string references
            // as they are. Without the two replacements below, the copy would share ResultInfo and
            // NetworkNode with the source.
            var clone = this.MemberwiseClone() as AnalysisJob;
            if (ResultInfo != null)
            {
                // ResultInfo is swapped for its own clone only when set, so a null stays null in
                // the copy.
                clone.ResultInfo = this.ResultInfo.Clone() as ResultInfo;
            }
            if (this.NetworkNode != null)
            {
                // NetworkNode is handled the same way. The remaining members are value types or
                // immutable strings and need no further copying.
                clone.NetworkNode = this.NetworkNode.Clone() as NetworkNode;
            }
            return clone;
        }
    }
}
