/*
 * Models the system-wide settings file as a tree of parameter objects and moves it between memory
 * and XML. Load passes the parsed file to GetInstance, which fills each block from its child
 * element. Save stamps FileInformation and writes the tree from GetElement, and GenDefault builds
 * every block from its own default factory. Most blocks are required on both paths; DeploySetting
 * and ExternalControlSetting are written only when set and read only when present, and the
 * geometry trimming limit falls back to its default when absent. SerialCommunication,
 * BacklashSetting and ZPositions are defined alongside: the first two store values as attributes,
 * ZPositions as child elements.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema.Robot;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// SystemSetting.xml
    /// 原稿：X-ModelData　Schema　SystemSetting.cs Rev.20
    /// </summary>
    [Serializable]
    public class SystemSetting
    {
        #region 定数宣言
        /// <summary>
        /// Struct_Version goes into the StructVersion attribute, from both the constructor and
        /// GenDefault. Current_Version is stored as FileInformation.Version; both values are 1.0
        /// here.
        /// </summary>
        const String Struct_Version = "1.0";
        const String Current_Version = "1.0";
        public const String Element_Name = "SystemSetting";
        public const String File_Name = "SystemSetting.xml";
        #endregion

        #region メンバー変数宣言
        private String structVersion;
        private FileInformation fileInformation;
        private SerialCommunication serialCommunication;
        private BacklashSetting backlashSetting;
        private ZPositions zPositions;
        private AutoFocusRetryParameter autoFocusRetryParameter;
        private SequentialAcquisitionParameter sequentialAcquisitionParameter;
        private MapParameter mapParameter;
        private OtherSystemParameters otherSystemParameters;
        private OMEOptions omeOptions;
        private DeploySetting deploySetting;
        private ExternalControlSetting externalControlSetting;
        /// <summary>
        /// Initialized from the geometry-correction default, so a file lacking
        /// TrimmingParameterLimitOfGeometry still has limits after loading.
        /// </summary>
        private TrimmingParameterLimit trimmingParameterLimitOfGeometry = TrimmingParameterLimit.GenDefaultOfGeometryCorrection();
        #endregion

        #region プロパティー
        /// <summary>
        /// 構造Version
        /// </summary> 
        public String StructVersion
        {
            set { structVersion = value; }
            get { return structVersion; }
        }
        /// <summary>
        /// ファイル情報
        /// </summary> 
        public FileInformation FileInformation
        {
            set { fileInformation = value; }
            get { return fileInformation; }
        }
        /// <summary>
        /// シリアル通信Port情報
        /// </summary> 
        public SerialCommunication SerialCommunication
        {
            set { serialCommunication = value; }
            get { return serialCommunication; }
        }
        /// <summary>
        /// Backlash設定
        /// </summary> 
        public BacklashSetting BacklashSetting
        {
            set { backlashSetting = value; }
            get { return backlashSetting; }
        }
        /// <summary>
        /// Z位置の設定を保持するパラメータを公開。
        /// </summary> 
        public ZPositions ZPositions
        {
            set { zPositions = value; }
            get { return zPositions; }
        }
        /// <summary>
        /// リトライ設定
        /// </summary> 
        public AutoFocusRetryParameter AutoFocusRetryParameter
        {
            set { autoFocusRetryParameter = value; }
            get { return autoFocusRetryParameter; }
        }
        /// <summary>
        /// Sequential Acquisition 設定
        /// </summary> 
        public SequentialAcquisitionParameter SequentialAcquisitionParameter
        {
            set { sequentialAcquisitionParameter = value; }
            get { return sequentialAcquisitionParameter; }
        }
        /// <summary>
        /// MAP取得時のパラメータ
        /// </summary> 
        public MapParameter MapParameter
        {
            set { mapParameter = value; }
            get { return mapParameter; }
        }
        /// <summary>
        /// その他システム設定パラメータ
        /// </summary> 
        public OtherSystemParameters OtherSystemParameters
        {
            set { otherSystemParameters = value; }
            get { return otherSystemParameters; }
        }
        /// <summary>
        /// OMEオプションを公開。
        /// </summary> 
        public OMEOptions OMEOptions
        {
            set { omeOptions = value; }
            get { return omeOptions; }
        }
        
        /// <summary>
        /// 応用アプリケーションのみに適用するパラメータを公開。
        /// </summary>
        public DeploySetting DeploySetting
        {
            set { deploySetting = value; }
            get { return deploySetting; }
        }

        /// <summary>
        /// Like DeploySetting, this block may be null. GetElement then omits it, and
        /// SetValuesFromXElement leaves it null when the file has no such element.
        /// </summary>
        public ExternalControlSetting ExternalControlSetting
        {
            set { externalControlSetting = value; }
            get { return externalControlSetting; }
        }

        /// <summary>
        /// 幾何補正のトリミング制限値パラメータ
        /// </summary>
        public TrimmingParameterLimit TrimmingParameterLimitOfGeometry
        {
            set { trimmingParameterLimitOfGeometry = value; }
            get { return trimmingParameterLimitOfGeometry; }
        }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// Every instance, including the one GetInstance fills, starts with StructVersion 1.0.
        /// Loading then overwrites it with the file's attribute, which gives null if that attribute
        /// is missing.
        /// </summary>
        public SystemSetting()
        {
            StructVersion = Struct_Version;
                
        }
        #endregion

        #region 入出力関係
        public static SystemSetting Load(String path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }
        public void Save(String path)
        {
            // Creation time and user are stamped only when nothing exists at the path yet, so
            // rewriting an existing file keeps whatever creation values FileInformation already
            // holds; the last-update stamps happen on every save. FileInformation must be
            // non-null. These assignments change this object before the write, so they stay even
            // if the write fails.
            if (!System.IO.File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;
            // The tree is built only after the stamps, so the saved FileInformation carries the
            // new last-update values.
            ICMSchemaUtil.Save(path, GetElement());
        }
        /// <summary>
        /// XElemtから値を取得するメソッドを公開
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        public static SystemSetting GetInstance(XElement element)
        {
            // The constructor has already set StructVersion, and the optional blocks start as null
            // or, for the trimming limit, as its default. SetValuesFromXElement relies on this for
            // elements the file lacks.
            SystemSetting result = new SystemSetting();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }
        /// <summary>
        /// XElemtを生成するメソッドを公開
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            // Blocks are appended in a fixed order. The required ones are dereferenced directly,
            // so each must be non-null before calling, as GenDefault ensures.
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            element.Add(FileInformation.GetElement("FileInformation"));
            element.Add(this.SerialCommunication.GetElement());
            element.Add(this.BacklashSetting.GetElement());
            element.Add(this.ZPositions.GetElement());
            element.Add(this.AutoFocusRetryParameter.GetElement());
            element.Add(this.SequentialAcquisitionParameter.GetElement());
            element.Add(this.MapParameter.GetElement());
            element.Add(this.OtherSystemParameters.GetElement());
            element.Add(this.OMEOptions.GetElement());
            // DeploySetting and ExternalControlSetting are skipped when null, so a setting loaded
            // from a file without them is written back without them.
            if (this.DeploySetting != null)
            {
                element.Add(this.DeploySetting.GetElement());
            }
            if (ExternalControlSetting != null)
            {
                element.Add(ExternalControlSetting.GetElement());
            }
            // The trimming limit takes its element name as an argument. This string must equal the
            // name SetValuesFromXElement looks up, or a saved limit would be ignored on load and
            // replaced by the default.
            element.Add(TrimmingParameterLimitOfGeometry.GetElement("TrimmingParameterLimitOfGeometry"));
            return element;
        }
        /// <summary>
        /// XElemtから設定値を取得
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            StructVersion = (String)element.Attribute(ns + "StructVersion");
            this.FileInformation = ModelData.Schema.FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            // Each required block receives whatever Element returns, which is null when the child
            // is missing. For the three blocks defined in this file, a missing child throws,
            // because their SetValuesFromXElement reads attributes or children from that element
            // directly.
            this.SerialCommunication = ModelData.Schema.SerialCommunication.GetInstance(element.Element(ns + "SerialCommunication"));
            this.BacklashSetting = ModelData.Schema.BacklashSetting.GetInstance(element.Element(ns + "BacklashSetting"));
            this.ZPositions = ModelData.Schema.ZPositions.GetInstance(element.Element(ns + "ZPositions"));
            this.AutoFocusRetryParameter = ModelData.Schema.AutoFocusRetryParameter.GetInstance(element.Element(ns + "AutoFocusRetryParameter"));
            this.SequentialAcquisitionParameter = ModelData.Schema.SequentialAcquisitionParameter.GetInstance(element.Element(ns + "SequentialAcquisitionParameter"));
            this.MapParameter = ModelData.Schema.MapParameter.GetInstance(element.Element(ns + "MapParameter"));
            this.OtherSystemParameters = ModelData.Schema.OtherSystemParameters.GetInstance(element.Element(ns + "OtherSystemParameters"));
            this.OMEOptions = ModelData.Schema.OMEOptions.GetInstance(element.Element(ns + "OMEOptions"));
            // A DeploySetting element is parsed only when present. Otherwise the property keeps
            // its current value, which is null for an instance made by GetInstance.
            if (!(element.Element(ns + "DeploySetting") is null))
            {
                this.DeploySetting = ModelData.Schema.DeploySetting.GetInstance(element.Element(ns + "DeploySetting"));
            }

            var ExtEntity = element.Element(ns + "ExternalControlSetting");
            if (ExtEntity != null)
            {
                this.ExternalControlSetting = Schema.Robot.ExternalControlSetting.GetInstance(ExtEntity);
            }

            // When this element is absent the property keeps the geometry-correction default from
            // the field initializer, so the next save writes that default out.
            var tpEntity = element.Element(ns + "TrimmingParameterLimitOfGeometry");
            if (tpEntity != null)
            {
                TrimmingParameterLimitOfGeometry = TrimmingParameterLimit.GetInstance(tpEntity);
            }
        }
        #endregion

        #region デフォルト生成
        /// <summary>
        /// デフォルトを生成
        /// </summary>
        /// <returns></returns>
        public static SystemSetting GenDefault()
        {
            // Every block is filled, including the optional ones, so a default setting saves with
            // DeploySetting, ExternalControlSetting and the trimming limit present. The serial
            // port and external control blocks come from their GenDefaultICM variants, and
            // CreateUser is a fixed name rather than the logged-on user.
            return new SystemSetting()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                SerialCommunication = ModelData.Schema.SerialCommunication.GenDefaultICM(),
                BacklashSetting = ModelData.Schema.BacklashSetting.GenDefault(),
                ZPositions = ModelData.Schema.ZPositions.GenDefault(),
                AutoFocusRetryParameter = ModelData.Schema.AutoFocusRetryParameter.GenDefault(),
                SequentialAcquisitionParameter = ModelData.Schema.SequentialAcquisitionParameter.GenDefault(),
                MapParameter = ModelData.Schema.MapParameter.GenDefault(),
                OtherSystemParameters = ModelData.Schema.OtherSystemParameters.GenDefault(),
                OMEOptions = ModelData.Schema.OMEOptions.GenDefault(),
                DeploySetting = ModelData.Schema.DeploySetting.GenDefault(),
                ExternalControlSetting = Schema.Robot.ExternalControlSetting.GenDefaultICM(),
                TrimmingParameterLimitOfGeometry = TrimmingParameterLimit.GenDefaultOfGeometryCorrection()
            };
        }
        #endregion
    }

    /// <summary>
    /// シリアル通信Port設定
    /// </summary>
    [Serializable]
    public class SerialCommunication
    {
        #region 定数宣言
        public const String Element_Name = "SerialCommunication";
        /// <summary>
        /// These are the baud rates used by the two default factories below.
        /// SystemSetting.GenDefault ends up with 115200 through GenDefaultICM.
        /// </summary>
        public const int BaudRateICM = 115200;
        public const int BaudRateCV1000 = 57600;
        #endregion

        #region メンバー変数宣言
        private String name;
        private String serialPort;
        private int baudRate;
        #endregion

        #region プロパティー
        /// <summary>
        /// 名前
        /// </summary> 
        public String Name
        {
            set { name = value; }
            get { return name; }
        }
        /// <summary>
        /// SerialPort
        /// </summary> 
        public String SerialPort
        {
            set { serialPort = value; }
            get { return serialPort; }
        }
        /// <summary>
        /// BaudRate
        /// </summary> 
        public int BaudRate
        {
            set { baudRate = value; }
            get { return baudRate; }
        }
        #endregion

        #region 入出力関係
        /// <summary>
        /// XElemtから値を取得するメソッドを公開
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        public static SerialCommunication GetInstance(XElement element)
        {
            SerialCommunication result = new SerialCommunication();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }
        /// <summary>
        /// XElemtを生成するメソッドを公開
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Name is optional: it is written only when set. Both default factories leave it null,
            // so a default block carries only the SerialPort and BaudRate attributes.
            if (Name != null)
            {
                element.SetAttributeValue(ns + "Name", Name);
            }
            // SerialPort is passed without a check, but SetAttributeValue writes nothing for a
            // null value, so a null port produces no attribute and reads back as null.
            element.SetAttributeValue(ns + "SerialPort", SerialPort);
            element.SetAttributeValue(ns + "BaudRate", BaudRate);
            return element;
        }
        /// <summary>
        /// XElemtから設定値を取得
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing Name attribute leaves Name unchanged, which is null on a fresh instance.
            // SerialPort likewise reads as null when missing, while BaudRate is required and a
            // missing attribute makes the int cast throw ArgumentNullException.
            XAttribute nameEntity = element.Attribute(ns + "Name");
            if (nameEntity != null)
            {
                Name = (String)nameEntity;
            }
            SerialPort = (String)element.Attribute(ns + "SerialPort");
            BaudRate = (int)element.Attribute(ns + "BaudRate");
        }
        #endregion

        #region デフォルト生成
        /// <summary>
        /// デフォルトを生成
        /// </summary>
        /// <returns></returns>
        public static SerialCommunication GenDefaultICM()
        {
            // Both factories use port COM1 and differ only in BaudRate: 115200 here and 57600 in
            // the next one.
            return new SerialCommunication()
            {
                SerialPort = "COM1",
                BaudRate = BaudRateICM
            };
        }
        /// <summary>
        /// デフォルトを生成
        /// </summary>
        /// <returns></returns>
        public static SerialCommunication GenDefaultCV1000()
        {
            return new SerialCommunication()
            {
                SerialPort = "COM1",
                BaudRate = BaudRateCV1000
            };
        }
        #endregion
    }

    /// <summary>
    /// バックラッシュ設定
    /// </summary>
    [Serializable]
    public class BacklashSetting
    {
        #region 定数宣言
        /// <summary>
        /// SystemSetting writes and finds this block under this element name.
        /// </summary>
        public const String Element_Name = "BacklashSetting";
        #endregion

        #region メンバー変数宣言
        private bool doZBacklash;
        private int zBackDistance;
        private bool doXYBacklash;
        private bool doEveryTimeXYBacklash;
        private int xyBackDistance; 
        #endregion

        #region プロパティー
        /// <summary>
        /// Z軸バックラッシュの有無
        /// </summary> 
        public bool DoZBacklash
        {
            set { doZBacklash = value; }
            get { return doZBacklash; }
        }
        /// <summary>
        /// Z軸バックラッシュ量
        /// </summary> 
        public int ZBackDistance
        {
            set { zBackDistance = value; }
            get { return zBackDistance; }
        }
        /// <summary>
        /// XY軸バックラッシュの有無
        /// </summary> 
        public bool DoXYBacklash
        {
            set { doXYBacklash = value; }
            get { return doXYBacklash; }
        }
        /// <summary>
        /// XYバックラッシュの有無(BGA用)
        /// </summary> 
        public bool DoEveryTimeXYBacklash
        {
            set { doEveryTimeXYBacklash = value; }
            get { return doEveryTimeXYBacklash; }
        }
        /// <summary>
        /// XY軸バックラッシュ量
        /// </summary> 
        public int XYBackDistance
        {
            set { xyBackDistance = value; }
            get { return xyBackDistance; }
        }
        #endregion

        #region 入出力関係
        /// <summary>
        /// XElemtから値を取得するメソッドを公開
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        public static BacklashSetting GetInstance(XElement element)
        {
            BacklashSetting result = new BacklashSetting();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }
        /// <summary>
        /// XElemtを生成するメソッドを公開
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Booleans are written through XmlConvert as true or false, and the integers as plain
            // decimal text.
            element.SetAttributeValue(ns + "DoZBacklash", this.DoZBacklash);
            element.SetAttributeValue(ns + "ZBackDistance", this.ZBackDistance);
            element.SetAttributeValue(ns + "DoXYBacklash", this.DoXYBacklash);
            element.SetAttributeValue(ns + "DoEveryTimeXYBacklash", this.DoEveryTimeXYBacklash);
            element.SetAttributeValue(ns + "XYBackDistance", this.XYBackDistance);
            return element;
        }
        /// <summary>
        /// XElemtから設定値を取得
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All five attributes are required. A missing one makes the bool or int cast throw
            // ArgumentNullException, and text that is not a valid boolean or integer throws
            // FormatException.
            this.DoZBacklash = (bool)element.Attribute(ns + "DoZBacklash");
            this.ZBackDistance = (int)element.Attribute(ns + "ZBackDistance");
            this.DoXYBacklash = (bool)element.Attribute(ns + "DoXYBacklash");
            this.DoEveryTimeXYBacklash = (bool)element.Attribute(ns + "DoEveryTimeXYBacklash");
            this.XYBackDistance = (int)element.Attribute(ns + "XYBackDistance");
        }
        #endregion

        #region デフォルト生成
        /// <summary>
        /// デフォルトを生成
        /// </summary>
        /// <returns></returns>
        public static BacklashSetting GenDefault()
        {
            // By default Z backlash is off, XY backlash is on without the every-time variant, and
            // both distances are 300.
            return new BacklashSetting()
            {
                DoZBacklash = false,
                ZBackDistance = 300,
                DoXYBacklash = true,
                DoEveryTimeXYBacklash = false,
                XYBackDistance = 300
            };
        }
        #endregion
    }

    /// <summary>
    /// Z位置設定
    /// </summary>
    [Serializable]
    public class ZPositions
    {
        #region 定数宣言
        /// <summary>
        /// Unlike the other blocks in this file, ZPositions stores each value as a child element
        /// rather than an attribute.
        /// </summary>
        public const String Element_Name = "ZPositions";
        #endregion

        #region メンバー変数宣言
        /// <summary>
        /// All nine values are decimal, which keeps numbers such as 0.02 exact through an XML round
        /// trip.
        /// </summary>
        private decimal zeroPositionUnderMarginFromObsOrg; 
        private decimal obsOrgCorrentedDishBottomOffset;
        private decimal afStartOffset;
        private decimal maxAfStartOffset;
        private decimal afEndMinusOffsetFromWD;
        private decimal attachmentBottomZLensClearance;
        private decimal stageXYLensClearance;
        private decimal lwdMiddleRangeRequiredDistance;
        private decimal wdPlusMargin;
        #endregion

        #region プロパティー
        /// <summary>
        /// ZeroPositionUnderMargin、ObsOrg-MFW/WD/DefaultDFW
        /// 原稿：m_zzZPos
        /// </summary> 
        public decimal ZeroPositionUnderMarginFromObsOrg
        {
            set { zeroPositionUnderMarginFromObsOrg = value; }
            get { return zeroPositionUnderMarginFromObsOrg; }
        }
        /// <summary>
        /// 補正済みDishBottom = ObsOrg - OffsetZ(マイナス)
        /// 原稿：m_zzOobsOrgCorrectedDishBottom
        /// </summary> 
        public decimal ObsOrgCorrentedDishBottomOffset
        {
            set { obsOrgCorrentedDishBottomOffset = value; }
            get { return obsOrgCorrentedDishBottomOffset; }
        }
        /// <summary>
        /// 外部AFのサーチ開始位置：ObsOrg-Offset
        /// 原稿：m_zzAFStartOffset
        /// </summary> 
        public decimal AfStartOffset
        {
            set { afStartOffset = value; }
            get { return afStartOffset; }
        }
        /// <summary>
        /// 外部AFのサーチ開始位置：ObsOrg-MaxOffset
        /// 原稿：m_zzMaxAFStartOffset
        /// </summary> 
        public decimal MaxAfStartOffset
        {
            set { maxAfStartOffset = value; }
            get { return maxAfStartOffset; }
        }
        /// <summary>
        /// AF終点オフセットからのワーキングディスタンスマイナス終点オフセット
        /// 原稿：m_zzAFEndMinusOffsetFromWD
        /// </summary> 
        public decimal AfEndMinusOffsetFromWD
        {
            set { afEndMinusOffsetFromWD = value; }
            get { return afEndMinusOffsetFromWD; }
        }
        /// <summary>
        /// 対物ピンと試料表面のクリアランス
        /// 原稿：m_zzAttachmentBottomZLensClearance
        /// </summary> 
        public decimal AttachmentBottomZLensClearance
        {
            set { attachmentBottomZLensClearance = value; }
            get { return attachmentBottomZLensClearance; }
        }
        /// <summary>
        /// 原稿：m_zzStageXYLensClearance
        /// XYステージ上のＺ高さ上限（ウェル底面Min位置基準）
        /// AttachmentBottomZLensClearance - AttachmentPinLenth
        /// </summary> 
        public decimal StageXYLensClearance
        {
            set { stageXYLensClearance = value; }
            get { return stageXYLensClearance; }
        }
        /// <summary>
        /// 対物レンズ中位範囲の必要ピント幅
        /// 原稿：m_zzLWDMiddleRangeRequiredDistance
        /// </summary> 
        public decimal LWDMiddleRangeRequiredDistance
        {
            set { lwdMiddleRangeRequiredDistance = value; }
            get { return lwdMiddleRangeRequiredDistance; }
        }
        /// <summary>
        /// ワーキングディスタンスにいくつかの制限から設定する対物マージン
        /// 原稿：m_zzWDPlusMargin
        /// </summary> 
        public decimal WDPlusMargin
        {
            set { wdPlusMargin = value; }
            get { return wdPlusMargin; }
        }
        #endregion

        #region 入出力関係
        /// <summary>
        /// XElemtから値を取得するメソッドを公開
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        public static ZPositions GetInstance(XElement element)
        {
            ZPositions result = new ZPositions();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }
        /// <summary>
        /// XElemtを生成するメソッドを公開
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Decimal content is formatted with the invariant culture and keeps its scale. So 0.3m
            // is written as 0.3 on any machine, and 0.0m as 0.0.
            element.Add(new XElement(ns + "ZeroPositionUnderMarginFromObsOrg", this.ZeroPositionUnderMarginFromObsOrg));
            element.Add(new XElement(ns + "ObsOrgCorrentedDishBottomOffset", this.ObsOrgCorrentedDishBottomOffset));
            element.Add(new XElement(ns + "AfStartOffset", this.AfStartOffset));
            element.Add(new XElement(ns + "MaxAfStartOffset", this.MaxAfStartOffset));
            element.Add(new XElement(ns + "AfEndMinusOffsetFromWD", this.AfEndMinusOffsetFromWD));
            element.Add(new XElement(ns + "AttachmentBottomZLensClearance", this.AttachmentBottomZLensClearance));
            element.Add(new XElement(ns + "StageXYLensClearance", this.StageXYLensClearance));
            element.Add(new XElement(ns + "LWDMiddleRangeRequiredDistance", this.LWDMiddleRangeRequiredDistance));
            element.Add(new XElement(ns + "WDPlusMargin", this.WDPlusMargin));
            return element;
        }
        /// <summary>
        /// XElemtから設定値を取得
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every child is required. The decimal cast throws ArgumentNullException when a child
            // is missing and FormatException when its text is not a decimal. For example, a file
            // with no WDPlusMargin element fails to load rather than falling back to the 0.3
            // default.
            ZeroPositionUnderMarginFromObsOrg = (decimal)element.Element(ns + "ZeroPositionUnderMarginFromObsOrg");
            ObsOrgCorrentedDishBottomOffset = (decimal)element.Element(ns + "ObsOrgCorrentedDishBottomOffset");
            AfStartOffset = (decimal)element.Element(ns + "AfStartOffset");
            MaxAfStartOffset = (decimal)element.Element(ns + "MaxAfStartOffset");
            AfEndMinusOffsetFromWD = (decimal)element.Element(ns + "AfEndMinusOffsetFromWD");
            AttachmentBottomZLensClearance = (decimal)element.Element(ns + "AttachmentBottomZLensClearance");
            StageXYLensClearance = (decimal)element.Element(ns + "StageXYLensClearance");
            LWDMiddleRangeRequiredDistance = (decimal)element.Element(ns + "LWDMiddleRangeRequiredDistance");
            WDPlusMargin = (decimal)element.Element(ns + "WDPlusMargin");
        }
        #endregion

        #region デフォルト生成
        /// <summary>
        /// デフォルトを生成
        /// </summary>
        /// <returns></returns>
        public static ZPositions GenDefault()
        {
            // The defaults keep AfStartOffset (1.0) below MaxAfStartOffset (2.0), and
            // StageXYLensClearance (0.5) above AttachmentBottomZLensClearance (0.4).
            return new ZPositions()
            {
                ZeroPositionUnderMarginFromObsOrg = 0.3m,
                ObsOrgCorrentedDishBottomOffset = 0.0m,
                AfStartOffset = 1.0m,
                MaxAfStartOffset = 2.0m,
                AfEndMinusOffsetFromWD = 0.02m,
                AttachmentBottomZLensClearance = 0.4m,
                StageXYLensClearance = 0.5m,
                LWDMiddleRangeRequiredDistance = 1.4m,
                WDPlusMargin = 0.3m
            };
        }
        #endregion
    }
}
