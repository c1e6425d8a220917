/*
 * Holds the settings for the shading calculation and stores them as attributes of one XML element.
 * The element can live in its own file through Load and Save, or be embedded in a larger document
 * through GetElement and SetValuesFromXElement. Writing and reading go through one attribute
 * writer and one attribute reader that use the same names and namespace, so a written element
 * reads back to the same values. The path, folder and prefix properties stay in memory only.
 * ToString, GetWriteStr and GetColumnStr give a comma-separated row and its matching header for
 * four of the values.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Linq;

namespace Correction
{
    /// <summary>
    /// シェーディング算出の計算条件パラメータデータ読み書き用クラス
    /// </summary>
    [Serializable]
    public class ShadingCalcParameter
    {
        #region Filed

        /// <summary>
        /// DBtoXMLに登録されるタグ名 
        /// </summary>
        public static readonly string Schema_Name = "ShadingCalcParameter_Gaussian";

        #endregion

        #region property

        /// <summary>
        /// 明補正用データパス (XMLデータには保存しない)
        /// </summary>
        [XmlIgnore]
        public string LightFilePath { get; set; }

        /// <summary>
        /// 暗補正用データパス (XMLデータには保存しない)
        /// </summary>
        [XmlIgnore]
        public string DarkFilePath { get; set; }

        /// <summary>
        /// シェーディングデータ出力フォルダ (XMLデータには保存しない)
        /// </summary>
        [XmlIgnore]
        public string OutputFolder { get; set; }

        /// <summary>
        /// シェーディングデータファイル名に使用する接頭語 (XMLデータには保存しない)
        /// </summary>
        [XmlIgnore]
        public string FilePrefix { get; set; }

        /// <summary>
        /// 内部データ切り捨て領域(左右) (pixels,半分ずつ切り捨て)
        /// </summary>
        public int EdgeSkipX { get; set; }

        /// <summary>
        /// 内部データ切り捨て領域(上下) (pixels,半分ずつ切り捨て)
        /// </summary>
        public int EdgeSkipY { get; set; }

        /// <summary>
        /// 2値化前段階の膨張&収縮の回数(膨張と収縮の回数は同じ)
        /// </summary>
        public int NumberOfErosions { get; set; } = 2;

        /// <summary>
        /// 2値化前段階の閾値(段差補間を使用するため比較的高めを推奨 値の大きい方が明るい)
        /// </summary>
        public double ThreshLimit { get; set; } = 1500d;

        /// <summary>
        /// 2値化を行うかどうかのフラグ TRUE：行う FALSE：行わない
        /// </summary>
        public bool DoBinarize { get; set; } = true;

        /// <summary>
        /// フィッティングの計算回数[整定回数]
        /// </summary>
        public int MaxFittingLoop { get; set; } = 1000;

        /// <summary>
        /// 正規化平滑化の上限係数 
        /// </summary>
        public double NormalizeTopMargin { get; set; } = 0.05;

        /// <summary>
        /// 閾値・平滑化後の上限係数 
        /// </summary>
        public double MaxThresholdTopMargin { get; set; } = 0.03;

        /// <summary>
        /// 平滑化前上限係数
        /// </summary>
        public double MaxThresholdMult { get; set; } = 2;

        /// <summary>
        /// 一つのシェーディングの上下限の値を設定する
        /// </summary>
        public double ShadingMargin { get; set; } = 0.05;

        #endregion

        #region constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShadingCalcParameter() {}

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">読み込むシグネチャファイルパス</param>
        public ShadingCalcParameter(string path)
        {
            // When the file is absent, unreadable or lacks an attribute, the file is rewritten
            // with the values the object holds at this point. For a missing file these are the
            // property initializer defaults, which creates a starting file on first use.
            if (Load(path) == false)
            {
                // Set to Default Values
                Save(path);
            }
        }
        #endregion

        #region override methods

        public override string ToString()
        {
            // Gives the same four values, in the same order, as GetWriteStr and the GetColumnStr
            // header. With the defaults and both skips at 0, this gives "0,0,2,1500".
            return EdgeSkipX + "," + EdgeSkipY + "," + NumberOfErosions + "," + ThreshLimit;
        }

        public string GetWriteStr()
        {
            // Must stay in step with GetColumnStr, because that header names these columns in this
            // order.
            return EdgeSkipX + "," + EdgeSkipY + "," + NumberOfErosions + "," + ThreshLimit;
        }

        public static string GetColumnStr()
        {
            // Column header for rows built by GetWriteStr. Reordering either method without the
            // other misaligns the columns.
            return "EdgeSkipX,EdgeSkipY,NumberOfErosions,ThreshLimit";
        }
        #endregion

        #region Method

        /// <summary>
        /// XMLファイルからロードする
        /// </summary>
        /// <param name="path"></param>
        public bool Load(string path)
        {
            // A missing file is reported as false without an exception, so the path constructor
            // can write a new file.
            if (File.Exists(path) == false) return false;

            try
            {
                XDocument doc = XDocument.Load(path);
                // Attributes are looked up in the root's own namespace, so a file written by Save,
                // which qualifies the root and its attributes with one namespace, reads back
                // whatever that namespace is.
                System.Xml.Linq.XNamespace ns = doc.Root.Name.Namespace;

                // The explicit XAttribute casts throw when an attribute is absent or its text will
                // not convert. The catch below turns that into false, but properties assigned
                // before the failing attribute keep their loaded values.
                SetValuesFromXElement(doc.Root, ns);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// XMLファイルに保存する
        /// </summary>
        /// <param name="fileName"></param>
        public void Save(string fileName)
        {
            // The root element and every attribute are qualified with this namespace. Load depends
            // on that, because it reads attributes in the root's namespace.
            XNamespace place = CorrectionSchemaBase.Default_Namespace;
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                   new XElement(place + Schema_Name));
            XElement root = doc.Root;
            // Declares the namespace prefix on the root, so the qualified attributes are written
            // with that prefix.
            root.SetAttributeValue(XNamespace.Xmlns + CorrectionSchemaBase.Default_Namespace_Prefix
                                   , CorrectionSchemaBase.Default_Namespace);

            SetValuesToXElement(root, place);

            string dir = System.IO.Path.GetDirectoryName(fileName);

            // GetDirectoryName returns an empty string for a bare file name. In that case no
            // folder is created and the file is written relative to the current directory.
            if (!string.IsNullOrEmpty(dir) && !System.IO.Directory.Exists(dir))
                System.IO.Directory.CreateDirectory(dir);

            root.Save(fileName);
        }

        /// <summary>
        /// XMLに渡すXElementを生成する
        /// </summary>
        /// <param name="ns">NameSpace</param>
        public XElement GetElement(XNamespace ns)
        {
            // Unlike Save, no prefix declaration is added here, so the containing document decides
            // how the namespace is declared.
            XElement root = new XElement(ns + Schema_Name);
            SetValuesToXElement(root, ns);
            return root;
        }

        /// <summary>
        /// 引数で指定された条件から、XElementに値を設定して渡す
        /// </summary>
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // SetAttributeValue formats values with XmlConvert, so doubles and bools are written
            // the same way in any culture and read back exactly by the casts in
            // SetValuesFromXElement.
            element.SetAttributeValue(ns + "EdgeSkipX", EdgeSkipX);
            element.SetAttributeValue(ns + "EdgeSkipY", EdgeSkipY);
            element.SetAttributeValue(ns + "NumberOfErosions", NumberOfErosions);
            element.SetAttributeValue(ns + "ThreshLimit", ThreshLimit);
            element.SetAttributeValue(ns + "DoBinarize", DoBinarize);
            element.SetAttributeValue(ns + "MaxFittingLoop", MaxFittingLoop);
            element.SetAttributeValue(ns + "NormalizeTopMargin", NormalizeTopMargin);
            element.SetAttributeValue(ns + "MaxThresholdTopMargin", MaxThresholdTopMargin);
            element.SetAttributeValue(ns + "MaxThresholdMult", MaxThresholdMult);    
        }

        /// <summary>
        /// 引数で指定されたXElementから読み込んで条件に設定する
        /// </summary>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Attribute names and types must match SetValuesToXElement. A name written there but
            // read with another name or type makes Load fail.
            EdgeSkipX = (int)element.Attribute(ns + "EdgeSkipX");
            EdgeSkipY = (int)element.Attribute(ns + "EdgeSkipY");
            NumberOfErosions = (int)element.Attribute(ns + "NumberOfErosions");
            ThreshLimit = (double)element.Attribute(ns + "ThreshLimit");
            DoBinarize = (bool)element.Attribute(ns + "DoBinarize");
            MaxFittingLoop = (int)element.Attribute(ns + "MaxFittingLoop");
            NormalizeTopMargin = (double)element.Attribute(ns + "NormalizeTopMargin");
            MaxThresholdTopMargin = (double)element.Attribute(ns + "MaxThresholdTopMargin");
            MaxThresholdMult = (double)element.Attribute(ns + "MaxThresholdMult");
        }

        #endregion
    }
}
