/*
 * Represents a whole self-diagnosis run: timing, machine and version strings, and one diagnosis
 * list per checked area, stored as a SelfDiagnosisResult XML element. Load reads a file through
 * RSSSchemaUtil.Load and rebuilds the object with GetInstance. Save stamps the structure version
 * and writes the element built by GetElement through RSSSchemaUtil.Save. Each list serializes
 * itself, so this class only nests their elements and picks them out again by name. Clone gives
 * the copy its own lists, whereas ReferClone shares them.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 自己診断結果
    /// </summary>
    [Serializable]
    public class SelfDiagnosisResult : ICloneable
    {
        #region ** 定数 **

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "SelfDiagnosisResult";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "SelfDiagnosisResult.xml";

        /// <summary>
        /// デフォルトのファイル名
        /// </summary>
        public const string DefFile_Name = "SelfDiagnosisResult";

        /// <summary>
        /// 構造バージョン
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// 構造バージョン1
        /// </summary>
        public const string Struct_Version1 = "1.0";

        /// <summary>
        /// 現在のバージョン
        /// </summary>
        public const string Current_Version = "1.0";

        #endregion ** 定数 **

        #region ** Field **

        /// <summary>
        /// バージョン(初期値=1.0)
        /// </summary>
        private string structVersion = "";

        /// <summary>
        /// 計測を開始した日時
        /// </summary>
        private DateTimeOffset createTime;

        /// <summary>
        /// 計測が終了した日時
        /// </summary>
        private DateTimeOffset? endTime;
        /// <summary>
        /// "-" is the value for new objects only. Loading an element that lacks one of these
        /// attributes leaves null instead, and GetElement then drops that attribute.
        /// </summary>
        private string machineType = "-";
        private string serialNumber = "-";
        private string softwareVersion = "-";
        private string firmwareVersion = "-";
        private string windowsVersion = "-";
        /// <summary>
        /// Each list starts empty, so a new result can be written at once without setting anything.
        /// </summary>
        private LaserDiagnosisList laserDiagnosisList = new LaserDiagnosisList();
        private CSUDiskDiagnosisList csuDiskDiagnosisList = new CSUDiskDiagnosisList();
        private CameraDiagnosisList cameraDiagnosisList = new CameraDiagnosisList();
        private TemperatureDiagnosisList temperatureDiagnosisList = new TemperatureDiagnosisList();
        private AutoFocusWaveDiagnosisList autoFocusWaveDiagnosisList = new AutoFocusWaveDiagnosisList();
        private MapImageDiagnosisList mapImageDiagnosisList = new MapImageDiagnosisList();
        private DustImageDiagnosisList dustImageDiagnosisList = new DustImageDiagnosisList();
        /// <summary>
        /// This is the only list that may be null. GetElement skips it, loading leaves it null when
        /// its element is missing, and Clone keeps it null.
        /// </summary>
        private CameraShiftDiagnosisList cameraShiftDiagnosisList = new CameraShiftDiagnosisList();

        #endregion ** Field **

        #region ** Constructor **

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelfDiagnosisResult()
        {
            //初期バージョンを設定
            this.structVersion = Struct_Version;
        }

        #endregion ** Constructor **

        #region ** Property **

        /// <summary>
        /// 構造バージョン
        /// </summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        /// <summary>
        /// 計測を開始した日時
        /// </summary>
        public DateTimeOffset CreateTime
        {
            get { return this.createTime; }
            set { this.createTime = value; }
        }

        /// <summary>
        /// 計測が終了した日時
        /// </summary>
        public DateTimeOffset? EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        /// <summary>
        /// MachineType
        /// </summary>
        public string MachineType
        {
            get { return machineType; }
            set { machineType = value; }
        }

        /// <summary>
        /// SerialNumber
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        /// <summary>
        /// SoftwareVersion
        /// </summary>
        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set { softwareVersion = value; }
        }

        /// <summary>
        /// FirmwareVersion
        /// </summary>
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }

        /// <summary>
        /// WindowsVersion
        /// </summary>
        public string WindowsVersion
        {
            get { return windowsVersion; }
            set { windowsVersion = value; }
        }

        /// <summary>
        /// LaserDiagnosisList
        /// </summary>
        public LaserDiagnosisList LaserDiagnosisList
        {
            get { return laserDiagnosisList; }
            set { laserDiagnosisList = value; }
        }

        /// <summary>
        /// CSUDiskDiagnosisList
        /// </summary>
        public CSUDiskDiagnosisList CSUDiskDiagnosisList
        {
            get { return csuDiskDiagnosisList; }
            set { csuDiskDiagnosisList = value; }
        }

        /// <summary>
        /// CameraDiagnosisList
        /// </summary>
        public CameraDiagnosisList CameraDiagnosisList
        {
            get { return cameraDiagnosisList; }
            set { cameraDiagnosisList = value; }
        }

        /// <summary>
        /// TemperatureDiagnosisList
        /// </summary>
        public TemperatureDiagnosisList TemperatureDiagnosisList
        {
            get { return temperatureDiagnosisList; }
            set { temperatureDiagnosisList = value; }
        }

        /// <summary>
        /// AutoFocusWaveDiagnosisList
        /// </summary>
        public AutoFocusWaveDiagnosisList AutoFocusWaveDiagnosisList
        {
            get { return autoFocusWaveDiagnosisList; }
            set { autoFocusWaveDiagnosisList = value; }
        }

        /// <summary>
        /// MapImageDiagnosisList
        /// </summary>
        public MapImageDiagnosisList MapImageDiagnosisList
        {
            get { return mapImageDiagnosisList; }
            set { mapImageDiagnosisList = value; }
        }

        /// <summary>
        /// DustImageDiagnosisList
        /// </summary>
        public DustImageDiagnosisList DustImageDiagnosisList
        {
            get { return dustImageDiagnosisList; }
            set { dustImageDiagnosisList = value; }
        }

        /// <summary>
        /// CameraShiftDiagnosisList
        /// </summary>
        public CameraShiftDiagnosisList CameraShiftDiagnosisList
        {
            get { return cameraShiftDiagnosisList; }
            set { cameraShiftDiagnosisList = value; }
        }

        /// <summary>
        /// SelfDiagnosisResultファイルをロードする
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>SelfDiagnosisResultのインスタンス</returns>
        public static SelfDiagnosisResult Load(string path)
        {
            // The result of RSSSchemaUtil.Load goes straight to GetInstance. A file missing the
            // laser, dust or map list element therefore fails to load with NullReferenceException.
            return GetInstance(RSSSchemaUtil.Load(path));
        }

        /// <summary>
        /// SelfDiagnosisResultファイルを保存する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public void Save(string path)
        {
            // Overwrites whatever version was loaded, so a saved file carries Struct_Version
            // ("1.0") no matter what the source file held.
            this.StructVersion = Struct_Version;
            // The third argument is the type name, "SelfDiagnosisResult".
            RSSSchemaUtil.Save(path, GetElement(), typeof(SelfDiagnosisResult).Name);
        }

        /// <summary>
        /// SelfDiagnosisResult要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static SelfDiagnosisResult GetInstance(XElement element)
        {
            SelfDiagnosisResult result = new SelfDiagnosisResult();
            result.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// SelfDiagnosisResult要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // CreateTime is always written, even if never set, in which case
            // default(DateTimeOffset), year 1 at offset zero, goes out. The value is formatted as
            // XML date-time text that the DateTimeOffset conversion reads back.
            element.SetAttributeValue(ns + "CreateTime", CreateTime);
            // EndTime is written only when set, matching the load side, which leaves it null when
            // the attribute is absent.
            if(EndTime.HasValue)
            {
                element.SetAttributeValue(ns + "EndTime", EndTime);
            }
            element.SetAttributeValue(ns + "MachineType", MachineType);
            element.SetAttributeValue(ns + "SerialNumber", SerialNumber);
            element.SetAttributeValue(ns + "SoftwareVersion", SoftwareVersion);
            element.SetAttributeValue(ns + "FirmwareVersion", FirmwareVersion);
            element.SetAttributeValue(ns + "WindowsVersion", WindowsVersion);
            // The calls below dereference each list, so all of them except
            // CameraShiftDiagnosisList must be non-null. The child order here affects writing
            // only, since loading finds each list by element name.
            element.Add(this.LaserDiagnosisList.GetElement());
            element.Add(this.CSUDiskDiagnosisList.GetElement());
            element.Add(this.CameraDiagnosisList.GetElement());
            element.Add(this.TemperatureDiagnosisList.GetElement());
            element.Add(this.AutoFocusWaveDiagnosisList.GetElement());
            element.Add(this.DustImageDiagnosisList.GetElement());
            element.Add(this.MapImageDiagnosisList.GetElement());
            if (this.CameraShiftDiagnosisList != null)
            {
                element.Add(this.CameraShiftDiagnosisList.GetElement());
            }
            return element;
        }

        /// <summary>
        /// SelfDiagnosisResult要素からアクセスするプロパティを設定するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // StructVersion is copied as it is and not compared with Current_Version, so any
            // version string loads; a missing attribute gives null.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // CreateTime is required. The DateTimeOffset conversion throws ArgumentNullException
            // when it is missing and FormatException when the text is not an XML date-time.
            this.CreateTime = (DateTimeOffset)element.Attribute(ns + "CreateTime");
            XAttribute endTime = element.Attribute(ns + "EndTime");
            // Without an EndTime attribute the property keeps the null it had on the fresh
            // instance.
            if (endTime != null)
            {
                this.EndTime = (DateTimeOffset)endTime ;
            }
            this.MachineType = (string)element.Attribute(ns + "MachineType");
            this.SerialNumber = (string)element.Attribute(ns + "SerialNumber");
            this.SoftwareVersion = (string)element.Attribute(ns + "SoftwareVersion");
            this.FirmwareVersion = (string)element.Attribute(ns + "FirmwareVersion");
            this.WindowsVersion = (string)element.Attribute(ns + "WindowsVersion");
            // Each list element is looked up by name, and element.Element returns null when it is
            // missing. The laser, dust and map GetInstance methods then throw
            // NullReferenceException on that null.
            this.LaserDiagnosisList = LaserDiagnosisList.GetInstance(element.Element(ns + "LaserDiagnosisList"));
            this.CSUDiskDiagnosisList = CSUDiskDiagnosisList.GetInstance(element.Element(ns + "CSUDiskDiagnosisList"));
            this.CameraDiagnosisList = CameraDiagnosisList.GetInstance(element.Element(ns + "CameraDiagnosisList"));
            this.TemperatureDiagnosisList = TemperatureDiagnosisList.GetInstance(element.Element(ns + "TemperatureDiagnosisList"));
            this.AutoFocusWaveDiagnosisList = AutoFocusWaveDiagnosisList.GetInstance(element.Element(ns + "AutoFocusWaveDiagnosisList"));
            this.DustImageDiagnosisList = DustImageDiagnosisList.GetInstance(element.Element(ns + "DustImageDiagnosisList"));
            this.MapImageDiagnosisList = MapImageDiagnosisList.GetInstance(element.Element(ns + "MapImageDiagnosisList"));
            // Camera-shift data is optional: the element is checked first, so files without it
            // still load, with the property set to null.
            XElement cameraShiftDiagnosis = element.Element(ns + "CameraShiftDiagnosisList");
            this.CameraShiftDiagnosisList = cameraShiftDiagnosis == null ? null : CameraShiftDiagnosisList.GetInstance(cameraShiftDiagnosis);
        }

        /// <summary>
        /// シャローコピー
        /// </summary>
        /// <returns></returns>
        public object Clone() 
        {
            // MemberwiseClone copies the times and strings, which need no further work, and at
            // first shares every list with the original.
            SelfDiagnosisResult item = MemberwiseClone() as SelfDiagnosisResult;
            // Each list is then replaced by its own Clone. The laser, dust and map lists rebuild
            // themselves from XML, so their items are independent of the source.
            item.LaserDiagnosisList = this.LaserDiagnosisList.Clone() as LaserDiagnosisList;
            item.CSUDiskDiagnosisList = this.CSUDiskDiagnosisList.Clone() as CSUDiskDiagnosisList;
            item.CameraDiagnosisList = this.CameraDiagnosisList.Clone() as CameraDiagnosisList;
            item.TemperatureDiagnosisList = this.TemperatureDiagnosisList.Clone() as TemperatureDiagnosisList;
            item.AutoFocusWaveDiagnosisList = this.AutoFocusWaveDiagnosisList.Clone() as AutoFocusWaveDiagnosisList;
            item.DustImageDiagnosisList = this.DustImageDiagnosisList.Clone() as DustImageDiagnosisList;
            item.MapImageDiagnosisList = this.MapImageDiagnosisList.Clone() as MapImageDiagnosisList;
            // A null camera-shift list is already null in the memberwise copy, so only a present
            // one needs cloning.
            if (this.CameraShiftDiagnosisList != null)
            {
                item.CameraShiftDiagnosisList = this.CameraShiftDiagnosisList.Clone() as CameraShiftDiagnosisList;
            }
            return item;
        }

        /// <summary>
        /// 参照ベースのシャローコピー
        /// 実体↔参照の区別が必要な場合に記述する
        /// </summary>
        /// <returns></returns>
        public object ReferClone() 
        {
            // Both objects share every list instance, so adding to or editing a list through one
            // is seen through the other. Assigning a new list or string to a property affects only
            // that object.
            return MemberwiseClone() as SelfDiagnosisResult;
        }

        #endregion ** Property **
    }
}
