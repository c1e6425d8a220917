/*
 * Holds the summary of one measurement run (operator, title, begin and end times, grid and
 * acquisition counts, status code) together with its sample plates, second plates and channels,
 * and reads and writes it as an XML document. LoadFile parses a file, can check it against
 * XmlUtil.BTSSchema, and fills a new instance through DeserializeFromXml, which creates each child
 * object and has it read its own element. SaveFile reverses the path: SerializeToXml gathers this
 * object's attributes and each child's element, and the result can be validated before it is
 * written. GetStatusString decodes the bit-flag Status into text using two code tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// Measurement操作の詳細情報を保持します。
    /// </summary>
    public class MeasurementDetail : IXmlDataSerializable
    {
        /// <summary>
        /// Default Version for new instances; loading a file replaces it with the file's Version
        /// attribute.
        /// </summary>
        private const decimal CURRENT_VERSION = 1.0M;

        #region 定数
        public const string FILE_NAME = "MeasurementDetail.mrf";
        public const string FILE_EXTENSION = ".mrf";
        private const string PATH_KEY = "MeasurementData";

        /// <summary>
        /// Root element name; LoadFile reads the document's root by this qualified name.
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "MeasurementDetail";
        #endregion

        #region フィールド
        private decimal _Version = CURRENT_VERSION;
        /// <summary>
        /// Reference fields start null. TargetSystem, ReleaseNumber and Status treat null as an
        /// omitted attribute, while the other strings are written unconditionally.
        /// </summary>
        private string _TargetSystem = null;
        private string _ReleaseNumber = null;
        private string _OperatorName = null;
        private string _Title = null;
        private string _Application = null;
        private DateTime _BeginTime;
        private DateTime _EndTime;
        private string _MeasurementSettingFileName = null;
        private int _ColumnCount;
        private int _RowCount;
        private int _TimePointCount;
        private int _FieldCount;
        private int _ZCount;
        private Nullable<int> _Status = null;
        /// <summary>
        /// The child lists start empty rather than null, and both serialization and deserialization
        /// iterate or append to them directly, so anything assigned through the setters must be
        /// non-null.
        /// </summary>
        private List<MeasurementSamplePlate> _MeasurementSamplePlate = new List<MeasurementSamplePlate>();
        private List<MeasurementSecondPlate> _MeasurementSecondPlate = new List<MeasurementSecondPlate>();
        private List<MeasurementChannel> _MeasurementChannel = new List<MeasurementChannel>();
        #endregion
        #region プロパティ
        /// <summary>
        /// バージョンを取得または設定します。
        /// </summary>
        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// ターゲットシステムプロダクト型名を取得または設定します。
        /// </summary>
        public string TargetSystem
        {
            get { return _TargetSystem; }
            set { _TargetSystem = value; }
        }

        /// <summary>
        /// ターゲットシステムのリリース・バージョンを取得または設定します。
        /// </summary>
        public string ReleaseNumber
        {
            get { return _ReleaseNumber; }
            set { _ReleaseNumber = value; }
        }

        /// <summary>
        /// 操作者名を取得または設定します。
        /// </summary>
        public string OperatorName
        {
            get { return _OperatorName; }
            set { _OperatorName = value; }
        }

        /// <summary>
        /// タイトルを取得または設定します。
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        /// <summary>
        /// アプリケーションを取得または設定します。
        /// </summary>
        public string Application
        {
            get { return _Application; }
            set { _Application = value; }
        }

        /// <summary>
        /// Measurement開始日時を取得または設定します。
        /// </summary>
        public DateTime BeginTime
        {
            get { return _BeginTime; }
            set { _BeginTime = value; }
        }

        /// <summary>
        /// Measurement終了日時を取得または設定します。
        /// </summary>
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        /// <summary>
        /// Measurement Setting File登録のファイルパスを取得または設定します。
        /// </summary>
        public string MeasurementSettingFileName
        {
            get { return _MeasurementSettingFileName; }
            set { _MeasurementSettingFileName = value; }
        }

        /// <summary>
        /// Columnの数を取得または設定します。
        /// </summary>
        public int ColumnCount
        {
            get { return _ColumnCount; }
            set { _ColumnCount = value; }
        }

        /// <summary>
        /// Rowの数を取得または設定します。
        /// </summary>
        public int RowCount
        {
            get { return _RowCount; }
            set { _RowCount = value; }
        }

        /// <summary>
        /// 測定したTimePointの回数を取得または設定します。
        /// </summary>
        public int TimePointCount
        {
            get { return _TimePointCount; }
            set { _TimePointCount = value; }
        }

        /// <summary>
        /// Fieldの数を取得または設定します。
        /// </summary>
        public int FieldCount
        {
            get { return _FieldCount; }
            set { _FieldCount = value; }
        }

        /// <summary>
        /// 測定したZの数を取得または設定します。
        /// </summary>
        public int ZCount
        {
            get { return _ZCount; }
            set { _ZCount = value; }
        }

        /// <summary>
        /// Measurementの実行状態を取得または設定します。
        /// ValueTypeをNullableにするため、nullもとりうる点に注意してください。
        /// </summary>
        public Nullable<int> Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        /// <summary>
        /// SamplePlateの情報列を取得または設定します。
        /// </summary>
        public List<MeasurementSamplePlate> MeasurementSamplePlate
        {
            get { return _MeasurementSamplePlate; }
            set { _MeasurementSamplePlate = value; }
        }

        /// <summary>
        /// SecondPlateの情報列を取得または設定します。
        /// </summary>
        public List<MeasurementSecondPlate> MeasurementSecondPlate
        {
            get { return _MeasurementSecondPlate; }
            set { _MeasurementSecondPlate = value; }
        }

        /// <summary>
        /// チャンネルごとのMeasurement情報列を取得または設定します。
        /// </summary>
        public List<MeasurementChannel> MeasurementChannel
        {
            get { return _MeasurementChannel; }
            set { _MeasurementChannel = value; }
        }
        #endregion

        #region IXmlDataSerializable メンバ
        /// <summary>
        /// このフィールド値をXMLにシリアライズします。
        /// </summary>
        /// <returns>XEmelent</returns>
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // Twelve attributes are always written. XAttribute rejects a null value with
            // ArgumentNullException, so OperatorName, Title, Application and
            // MeasurementSettingFileName must be set before serializing. BeginTime and EndTime are
            // written in XML date-time form.
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Version", _Version),
                new XAttribute(ns + "OperatorName", _OperatorName),
                new XAttribute(ns + "Title", _Title),
                new XAttribute(ns + "Application", _Application),
                new XAttribute(ns + "BeginTime", _BeginTime),
                new XAttribute(ns + "EndTime", _EndTime),
                new XAttribute(ns + "MeasurementSettingFileName", _MeasurementSettingFileName),
                new XAttribute(ns + "ColumnCount", _ColumnCount),
                new XAttribute(ns + "RowCount", _RowCount),
                new XAttribute(ns + "TimePointCount", _TimePointCount),
                new XAttribute(ns + "FieldCount", _FieldCount),
                new XAttribute(ns + "ZCount", _ZCount)
                );

            // These three values are added only when they are non-null, so an unset status or
            // system name is absent from the file instead of being empty.
            if (_TargetSystem != null)
            {
                element.Add(new XAttribute(ns + "TargetSystem", _TargetSystem));
            }

            if (_ReleaseNumber != null)
            {
                element.Add(new XAttribute(ns + "ReleaseNumber", _ReleaseNumber));
            }

            if (_Status != null)
            {
                element.Add(new XAttribute(ns + "Status", _Status));
            }

            // Children are appended after the attributes in a fixed order: sample plates, then
            // second plates, then channels. Within each kind, list order becomes document order,
            // and reading restores it.
            foreach (MeasurementSamplePlate value in _MeasurementSamplePlate)
            {
                element.Add(value.SerializeToXml());
            }

            foreach (MeasurementSecondPlate value in _MeasurementSecondPlate)
            {
                element.Add(value.SerializeToXml());
            }

            foreach (MeasurementChannel value in _MeasurementChannel)
            {
                element.Add(value.SerializeToXml());
            }

            return element;
        }

        /// <summary>
        /// このフィールド値をXMLから逆シリアライズします。
        /// </summary>
        /// <param name="element">シリアライズされたインスタンスを含むXEmelent</param>
        public void DeserializeFromXml(XElement element)
        {
            // Required attributes are read through XmlUtil's out parameters with the success flag
            // ignored, filling the fields directly.
            XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);
            XmlUtil.GetAttributeValue(element, ".", "OperatorName", out _OperatorName);
            XmlUtil.GetAttributeValue(element, ".", "Title", out _Title);
            XmlUtil.GetAttributeValue(element, ".", "Application", out _Application);
            XmlUtil.GetAttributeValue(element, ".", "BeginTime", out _BeginTime);
            XmlUtil.GetAttributeValue(element, ".", "EndTime", out _EndTime);
            XmlUtil.GetAttributeValue(element, ".", "MeasurementSettingFileName", out _MeasurementSettingFileName);
            XmlUtil.GetAttributeValue(element, ".", "ColumnCount", out _ColumnCount);
            XmlUtil.GetAttributeValue(element, ".", "RowCount", out _RowCount);
            XmlUtil.GetAttributeValue(element, ".", "TimePointCount", out _TimePointCount);
            XmlUtil.GetAttributeValue(element, ".", "FieldCount", out _FieldCount);
            XmlUtil.GetAttributeValue(element, ".", "ZCount", out _ZCount);

            string s;
            // Optional strings use the helper's result: a present attribute gives its text and an
            // absent one gives null, matching how SerializeToXml omits them.
            _TargetSystem = XmlUtil.GetAttributeValue(element, ".", "TargetSystem", out s) ? s : null;
            _ReleaseNumber = XmlUtil.GetAttributeValue(element, ".", "ReleaseNumber", out s) ? s : null;

            // Status follows the same rule, so for a file without it Status stays null and
            // GetStatusString returns null.
            _Status = (int?)((XmlUtil.GetAttributeValue(element, ".", "Status", out int status)) ? (int?)status : null);

            // Only direct children with exactly this qualified name are taken. Items are appended
            // to the existing list, so calling DeserializeFromXml twice on one instance duplicates
            // its children. The type name is written in full because this class has a property
            // with the same name.
            foreach (XElement child in element.Elements(Welbetor.LS.BTS.Measurement.Data.MeasurementSamplePlate.ELEMENT_NAME))
            {
                MeasurementSamplePlate value = new MeasurementSamplePlate();
                value.DeserializeFromXml(child);
                _MeasurementSamplePlate.Add(value);
            }

            foreach (XElement child in element.Elements(Welbetor.LS.BTS.Measurement.Data.MeasurementSecondPlate.ELEMENT_NAME))
            {
                MeasurementSecondPlate value = new MeasurementSecondPlate();
                value.DeserializeFromXml(child);
                _MeasurementSecondPlate.Add(value);
            }

            foreach (XElement child in element.Elements(Welbetor.LS.BTS.Measurement.Data.MeasurementChannel.ELEMENT_NAME))
            {
                MeasurementChannel value = new MeasurementChannel();
                value.DeserializeFromXml(child);
                _MeasurementChannel.Add(value);
            }
        }
        #endregion

        #region ステータスコード
        /// <summary>
        /// Main outcome codes keyed by bit value. The zero key matches every status, so "Completed"
        /// is the result when no other main bit is set.
        /// </summary>
        private Dictionary<int, string> mainStatusDic = new Dictionary<int, string>(){
            {0x0, "Completed"},
            {0x1000000, "Aborted by user"},
            {0x10000000, "Unexpected abort"},
        };
        #endregion
        #region サブステータスコード
        /// <summary>
        /// Sub-status flags are reported in parentheses after the main outcome; unlike the main
        /// table, this table is static and shared by all instances.
        /// </summary>
        private static Dictionary<int, string> subStatusDic = new Dictionary<int, string>(){
            {0x10, "Abnormal image may exist"},
            {0x1000, "Skipped fields exist"},
        };
        #endregion

        #region フィールド処理
        /// <summary>
        /// measurement detailの履歴を返します。
        /// </summary>
        private static MeasurementDetailHistory history = new MeasurementDetailHistory();
        /// <summary>
        /// Returns the single history object held in a static field, so every MeasurementDetail
        /// sees the same one.
        /// </summary>
        public static MeasurementDetailHistory History { get { return history; } }

        /// <summary>
        /// チャンネル番号から、MeasurementChannelを返します。
        /// </summary>
        public MeasurementChannel GetChannel(int ch)
        {
            // List.Find returns the first channel whose Ch matches, or null when none does. With
            // channels 0 and 1, GetChannel(2) returns null, and duplicate numbers resolve to the
            // earliest channel in the list.
            return MeasurementChannel.Find((channel) => channel.Ch == ch);
        }
        #endregion
        #region save/load
        /// <summary>
        /// MrfファイルからXEmelentに読み込み、MeasurementDetailクラスのインスタンスを返します。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="validation">XMLのスキーマ検証を実行する場合はtrue。それ以外はfalse。通常true</param>
        /// <returns>XEmelentから読み込んだMeasurementDetailクラスのインスタンス</returns>
        public static MeasurementDetail LoadFile(string filePath, bool validation)
        {
            // Validation runs on the parsed document before any object is filled, so a schema
            // error throws before an instance is built.
            XDocument doc = XmlUtil.LoadDocument(filePath);
            if (validation)
            {
                Validate(doc);
            }

            MeasurementDetail record = new MeasurementDetail();
            // The root element is looked up by its qualified name; a root with a different name or
            // namespace yields null here.
            record.DeserializeFromXml(doc.Element(MeasurementDetail.ELEMENT_NAME));

            return record;
        }

        /// <summary>
        /// インスタンスをMrfファイルに書き込みます。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="validation">XMLのスキーマ検証を実行する場合はtrue。それ以外はfalse。通常true</param>
        public void SaveFile(string filePath, bool validation)
        {
            XElement element = SerializeToXml();

            XDocument doc = new XDocument(element);

            // Validation happens before SaveDocument, so a document that fails the schema throws
            // and nothing is written.
            if (validation)
            {
                Validate(doc);
            }

            XmlUtil.SaveDocument(doc, filePath);
        }

        /// <summary>
        /// XMLをスキーマ検証します。
        /// スキーマ検証の結果、エラーが検出された場合InvalidMeasurementDetailException例外が送出されます。
        /// </summary>
        /// <param name="doc">検証対象のXMLドキュメント</param>
        private static void Validate(XDocument doc)
        {
            List<string> messages = new List<string>();

            // Only Error-severity events are collected, and warnings pass without effect. Passing
            // a handler makes XDocument.Validate gather every error instead of throwing on the
            // first one.
            doc.Validate(XmlUtil.BTSSchema, delegate(object sender, ValidationEventArgs e)
            {
                if (e.Severity == XmlSeverityType.Error)
                {
                    messages.Add(e.Message);
                }
            });

            if (messages.Count > 0)
            {
                // The first error becomes the exception message, while the full list goes into
                // Messages.
                throw new InvalidMeasurementDetailException(messages[0]) { Messages = messages };
            }
        }
        #endregion

        /// <summary>
        /// ステータスコードを文字列にして返します。ステータスコードがnullの場合はnullを返します。
        /// </summary>
        public string GetStatusString()
        {
            if (Status == null) return null;

            // status tracks the bits not yet explained: each matched code is subtracted, and any
            // remainder is reported as unknown. Matching itself tests the original Status, not
            // this running value.
            int status = (int)Status;

            //MainStatus
            string mainStr = null;
            // Keys are visited in ascending order, and every key whose bits are all set overwrites
            // mainStr, so the highest matching code wins. For example, 0x1000010 matches 0x0 and
            // then 0x1000000, which gives "Aborted by user" and leaves 0x10.
            foreach (KeyValuePair<int, string> item in mainStatusDic.OrderBy(item => item.Key))
            {
                if ((item.Key & (int)Status) == item.Key)
                {
                    mainStr = item.Value;
                    status -= item.Key;
                }
            }

            //SubStatus
            StringBuilder subStrBuilder = new StringBuilder();
            // Each matching sub-flag is appended with a comma and two spaces. Continuing the
            // example, 0x10 adds "Abnormal image may exist" and leaves 0.
            foreach (KeyValuePair<int, string> item in subStatusDic.OrderBy(item => item.Key))
            {
                if ((item.Key & (int)Status) == item.Key)
                {
                    subStrBuilder.Append(item.Value + ",  ");
                    status -= item.Key;
                }
            }

            // Leftover bits are shown in lowercase hexadecimal; a Status of 0x5 gives "Completed
            // (Unknown 0x5)".
            if (status != 0)
            {
                subStrBuilder.Append("Unknown 0x" + Convert.ToString(status, 16) + ",  ");
            }

            if (subStrBuilder.Length > 0)
            {
                // Taking Length minus 3 drops the trailing comma and two spaces, so the example
                // returns "Aborted by user  (Abnormal image may exist)".
                return mainStr + "  (" + subStrBuilder.ToString(0, subStrBuilder.Length - 3) + ")";
            }

            // With no sub-flags and no leftover bits only the main text is returned; for example,
            // 0x0 gives "Completed".
            return mainStr;
        }
    }
}
