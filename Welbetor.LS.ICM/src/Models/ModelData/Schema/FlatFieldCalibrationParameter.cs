/*
 * Holds the parameter set for dark and flat-field correction, together with an affine calculation
 * block, and moves it between memory and an XML file. Load passes what ICMSchemaUtil.Load returns
 * to GetInstance, which fills each part from its child element. Save stamps FileInformation and
 * writes the tree that GetElement builds. GenDefault assembles a complete set from each part's own
 * default factory. DarkCorrectionParameter is one of those parts and stores its two integers as
 * attributes.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// FlatFieldCalibrationParameter.xml
    /// 原稿：X-ModelData　Schema　FlatFieldCalibrationParameter.cs Rev.20
    /// </summary>
    [Serializable]
    public class FlatFieldCalibrationParameter
    {
        #region 定数宣言
        /// <summary>
        /// GenDefault writes Struct_Version into the StructVersion attribute and stores
        /// Current_Version as FileInformation.Version, so a default file carries 1.0 in the first
        /// place and 2.0 in the second.
        /// </summary>
        const String Struct_Version = "1.0";
        const String Current_Version = "2.0";
        /// <summary>
        /// Element_Name is the root element name written by GetElement, and GenDefault also stores
        /// it as FileInformation.Name.
        /// </summary>
        public const String Element_Name = "FlatFieldCalibrationParameter";
        public const String File_Name = "FlatFieldCalibrationParameter.xml";
        #endregion

        #region メンバー変数宣言
        private String structVersion;
        private FileInformation fileInformation;
        private DarkCorrectionParameter darkCorrectionParameter;
        private FlatFieldCorrectionParameter flatFieldCorrectionParameter;
        /// <summary>
        /// Starts out with defaults so that a file with no AffineCalculateParameter element still
        /// loads with usable values. SetValuesFromXElement replaces it only when that element is
        /// present.
        /// </summary>
        private AffineCalculateParameter affineCalculateParameter = AffineCalculateParameter.GenDefault();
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
        /// DarkCorrectionパラメータ
        /// </summary> 
        public DarkCorrectionParameter DarkCorrectionParameter
        {
            set { darkCorrectionParameter = value; }
            get { return darkCorrectionParameter; }
        }
        /// <summary>
        /// FlatFieldCorrectionパラメータ
        /// </summary> 
        public FlatFieldCorrectionParameter FlatFieldCorrectionParameter
        {
            set { flatFieldCorrectionParameter = value; }
            get { return flatFieldCorrectionParameter; }
        }
        public AffineCalculateParameter AffineCalculateParameter
        {
            set { affineCalculateParameter = value; }
            get { return affineCalculateParameter; }
        }
        #endregion
        #region 入出力関係

        /// <summary>
        /// Returns true only when the channel's excitation method is Laser and its light source
        /// target is a Laser instance; failing either check gives false. For example, a channel
        /// whose Method is Laser but whose Target is some other type returns false at the second
        /// check.
        /// </summary>
        public static bool IsCalibrationExecutable(Channel val)
        {
            if(val.Method != EExcitationLightMethod.Laser)
            {
                return false;
            }

            if(val.LightSource.Target is Laser == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 一般向けのロード関数
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static FlatFieldCalibrationParameter Load(String path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// 一般向けのセーブ関数
        /// </summary>
        /// <param name="path"></param>
        public void Save(String path)
        {
            // Creation time and user are stamped only when no file exists at the path yet, so
            // overwriting an existing file keeps the creation values already held in
            // FileInformation. The last-update values are stamped on every save. FileInformation
            // must be non-null. The stamps change this object before the write, so they remain
            // even if ICMSchemaUtil.Save fails.
            if (File.Exists(path) == false)
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, GetElement());
        }


        /// <summary>
        /// XElemtから値を取得するメソッドを公開
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        public static FlatFieldCalibrationParameter GetInstance(XElement element)
        {
            // Reading always uses the shared ICMSchemaUtil.NS, so elements written under any other
            // namespace are not matched.
            FlatFieldCalibrationParameter result = new FlatFieldCalibrationParameter();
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
            // Children are written in the order FileInformation, dark, flat-field, then affine.
            // Every part is dereferenced, so all four must be non-null before calling, as
            // GenDefault ensures.
            var element = new XElement(ns + Element_Name);
            // SetAttributeValue writes no attribute when StructVersion is null, and reading the
            // file back then yields null.
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            element.Add(FileInformation.GetElement("FileInformation"));
            element.Add(this.DarkCorrectionParameter.GetElement());
            element.Add(this.FlatFieldCorrectionParameter.GetElement());
            element.Add(this.AffineCalculateParameter.GetElement());
            return element;
        }
        /// <summary>
        /// XElemtから設定値を取得
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string cast gives null for a missing attribute instead of throwing.
            StructVersion = (String)element.Attribute(ns + "StructVersion");
            this.FileInformation = ModelData.Schema.FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.DarkCorrectionParameter = ModelData.Schema.DarkCorrectionParameter.GetInstance(element.Element(ns + "DarkCorrectionParameter"));
            this.FlatFieldCorrectionParameter = ModelData.Schema.FlatFieldCorrectionParameter.GetInstance(element.Element(ns + "FlatFieldCorrectionParameter"));
            // AffineCalculateParameter is the only optional child here. A file without it keeps
            // the default from the field initializer, and the next Save writes that default out.
            var AfTempEntity = element.Element(ns + "AffineCalculateParameter");
            if (AfTempEntity != null)
            {
                this.AffineCalculateParameter = AffineCalculateParameter.GetInstance(AfTempEntity);
            }

        }
        #endregion

        #region デフォルト生成
        /// <summary>
        /// デフォルトを生成
        /// </summary>
        /// <returns></returns>
        public static FlatFieldCalibrationParameter GenDefault()
        {
            // Builds a complete set so that GetElement and Save can run on it immediately.
            // CreateTime is the moment of the call, and CreateUser is a fixed name rather than the
            // logged-on user.
            return new FlatFieldCalibrationParameter()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                DarkCorrectionParameter = ModelData.Schema.DarkCorrectionParameter.GenDefault(),
                FlatFieldCorrectionParameter = ModelData.Schema.FlatFieldCorrectionParameter.GenDefault(),
                AffineCalculateParameter = AffineCalculateParameter.GenDefault()
            };
        }
        #endregion
    }
    /// <summary>
    /// DarkCorrectionパラメータ
    /// </summary>
    [Serializable]
    public class DarkCorrectionParameter
    {
        #region 定数宣言
        /// <summary>
        /// FlatFieldCalibrationParameter looks this block up as a child element under the same
        /// name.
        /// </summary>
        public const String Element_Name = "DarkCorrectionParameter";
        #endregion

        #region メンバー変数宣言
        private int thresholdRatio;
        private int warningCameraOfBadPixelCount; 
        #endregion

        #region プロパティー
        /// <summary>
        /// 画素判定の閾値(%)
        /// </summary> 
        public int ThresholdRatio
        {
            set { thresholdRatio = value; }
            get { return thresholdRatio; }
        }
        /// <summary>
        /// カメラの不良ピクセル数の警告値
        /// </summary> 
        public int WarningCameraOfBadPixelCount
        {
            set { warningCameraOfBadPixelCount = value; }
            get { return warningCameraOfBadPixelCount; }
        }
        #endregion

        #region 入出力関係
        /// <summary>
        /// XElemtから値を取得するメソッドを公開
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        public static DarkCorrectionParameter GetInstance(XElement element)
        {
            DarkCorrectionParameter result = new DarkCorrectionParameter();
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
            // Both integers are written as namespaced attributes, and SetValuesFromXElement reads
            // them back under the same names.
            element.SetAttributeValue(ns + "ThresholdRatio", ThresholdRatio);
            element.SetAttributeValue(ns + "WarningCameraOfBadPixelCount", WarningCameraOfBadPixelCount);
            return element;
        }
        /// <summary>
        /// XElemtから設定値を取得
        /// </summary>
        /// <param name="element">設定値が格納されているXElement要素</param>
        /// <returns></returns>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required. Casting a missing XAttribute to int throws
            // ArgumentNullException, and text that is not an integer throws FormatException.
            this.ThresholdRatio = (int)element.Attribute(ns + "ThresholdRatio");
            this.WarningCameraOfBadPixelCount = (int)element.Attribute(ns + "WarningCameraOfBadPixelCount");
        }
        #endregion

        #region デフォルト生成
        /// <summary>
        /// デフォルトを生成
        /// </summary>
        /// <returns></returns>
        public static DarkCorrectionParameter GenDefault()
        {
            // Both values default to 100; ThresholdRatio is documented as a percentage, so its
            // default is 100%.
            return new DarkCorrectionParameter()
            {
                ThresholdRatio = 100,
                WarningCameraOfBadPixelCount = 100
            };
        }
        #endregion
    }
}
