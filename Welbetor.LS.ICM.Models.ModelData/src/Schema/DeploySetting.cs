/*
 * Holds the deployment settings taken from the function-control runtime settings, and converts
 * them to and from one XML element whose names all lie in the ICMSchemaUtil.NS namespace. Load
 * reads a file through ICMSchemaUtil.Load and passes the element to GetInstance, which fills a new
 * object through SetValuesFromXElement. GetElement writes the same layout back, and each entry of
 * the resource list goes through Resource.GetInstance or Resource.GetElement. GenDefault and
 * GenDefaultCQ build fixed instances in memory without touching a file. GetHashCodes and Clone
 * work on whatever values the object holds at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 機能制御ランタイム設定から展開する情報.
    /// </summary>
    [Serializable]
    public class DeploySetting : ICloneable
    {
        #region 定数定義
        /// <summary> CURRENT BUILD VERSION </summary>
        private const string Struct_Version = "1.0";

        /// <summary> ファイル名 </summary>
        public const string File_Name = "DeploySetting.xml";

        /// <summary> エレメント名 </summary>
        public const string Element_Name    = "DeploySetting";

        /// <summary> リソース情報群のエレメント名 </summary>
        public const string ResourceSet_Element_Name = "ResourceSet";

        // 製品名
        /// <summary> 製品名：CQ1ソフトウエア </summary>
        /// <remarks>Product属性とは別の目的であるため，MCQ系対応は無し。</remarks>
        public const string product_Name_CQ1 = "CQ1 Software";
        private const string product_Name_ACQ = "S1-ACQ Software";
        /// <summary>
        /// Product name set by GenDefaultCQ; GenDefault uses product_Name_CQ1 instead.
        /// </summary>
        public const string product_Name_CQ   = "CQ Software";

        // 製造者名
        /// <summary> 製造者名 </summary>
        public const string manufacturer_Name_Welbetor = "Welbetor Electric Corporation";
        private const string manufacturer_Name_Minoza = "Minoza Corporation";

        // 機能制御パスワードのデフォルト値
        private const string password_Default = "PASSWORD_PLACEHOLDER";
        #endregion

        #region private 変数
        private string structVersion;
        private bool analysisEnabled;
        /// <summary>
        /// When the AnalysisOnTheFlyEnabled element is missing from the XML, this takes the
        /// AnalysisEnabled value on load, and analysisFeatureEnabled below follows the same rule.
        /// </summary>
        private bool analysisOnTheFlyEnabled;
        private bool analysisFeatureEnabled;
        private string productName;
        private string manufacturer;
        /// <summary>
        /// Serialized under the element name PW, not Password, in both GetElement and
        /// SetValuesFromXElement.
        /// </summary>
        private string password;
        /// <summary>
        /// Starts as an empty list so that a newly constructed object still writes an empty
        /// ResourceSet element; SetValuesFromXElement and both factories replace it with a new
        /// list.
        /// </summary>
        private List<Resource> resourceSet = new List<Resource>();
        #endregion

        #region プロパティ
        /// <summary>
        /// この機能制御文書の準拠バージョン.
        /// </summary>
        public string StructVersion
        {
            get
            {
                return structVersion;
            }
            set
            {
                structVersion = value;
            }
        }

        /// <summary>
        /// 解析機能を利用できるかどうかを示す値.
        /// </summary>
        public bool AnalysisEnabled
        {
            get
            {
                return analysisEnabled;
            }
            set
            {
                analysisEnabled = value;
            }
        }

        /// <summary>
        /// FCSのリアルタイム解析（取込中のバックグラウンド解析）が可能かどうかを示す値.
        /// </summary>
        public bool AnalysisOnTheFlyEnabled
        {
            get
            {
                return analysisOnTheFlyEnabled;
            }
            set
            {
                analysisOnTheFlyEnabled = value;
            }
        }

        /// <summary>
        /// (FeatureExtractor.Core を使用した)新特徴量抽出を使用できるかどうかを示す値. 
        /// 未定義の場合は AnalysisEnabled と同じ値を使用します.
        /// </summary>
        public bool AnalysisFeatureEnabled
        {
            get
            {
                return analysisFeatureEnabled;
            }
            set
            {
                analysisFeatureEnabled = value;
            }
        }

        /// <summary>
        /// 製品タイプを表す文字列.
        /// </summary>
        public string ProductName {
            get
            {
                return productName;
            }
            set
            {
                productName = value;
            }
        }
        
        /// <summary>
        /// 製造者を表す文字列.
        /// </summary>
        public string Manufacturer {
            get
            {
                return manufacturer;
            }
            set
            {
                manufacturer = value;
            }
        }
        
        /// <summary>
        /// 機能制御に使用する認証キー.
        /// </summary>
        public string Password {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }
        
        /// <summary>
        /// リソースファイルに関するリスト.
        /// </summary>
        public List<Resource> ResourceSet {
            get
            {
                return resourceSet;
            }
            set
            {
                // Stores the given list itself, so the caller's later changes to that list show up
                // here too; a null stored here makes GetElement and GetHashCodes throw.
                resourceSet = value;
            }
        }

        /// <summary>
        /// 取込中のバックグラウンド解析が有効かどうかを示す値を取得します.
        /// </summary>
        public bool OnTheFlyEnabled { get { return AnalysisEnabled && AnalysisOnTheFlyEnabled; } }

        /// <summary>
        /// ProductNameから、起動プロダクト部分だけを取り出す。
        /// </summary>
        [XmlIgnore]
        public string Product
        {
            get
            {
                string s = ProductName;
                // Takes the text before the first space: a ProductName of "Alpha Beta" gives
                // "Alpha", a name without spaces is returned whole, and an empty string gives an
                // empty string.
                return s == null ? null : s.Split(' ').FirstOrDefault();
            }
        }
        #endregion

        #region 静的メンバ
        /// <summary>
        /// 機能制御ファイル(DeploySetting.xml) を読み込む.
        /// </summary>
        /// <param name="path"> DeploySetting.xml のパス.</param>
        /// <returns> 機能制御情報. </returns>
        public static DeploySetting Load(string path)
        {
            // The element returned by ICMSchemaUtil.Load is parsed as the DeploySetting element
            // itself, so its StructVersion attribute and child elements must sit directly on it.
            return GetInstance(ICMSchemaUtil.Load(path));
        }
        #endregion

        /// <summary>
        /// 主要なハッシュコード値のリストを取得します.
        /// </summary>
        /// <returns> 主要なハッシュコード値のリスト. </returns>
        public List<int> GetHashCodes()
        {
            // Gathers hashes in a fixed order: product name, manufacturer, password, then one per
            // resource file name in list order. Two results therefore match position by position
            // only when those strings and the resource order agree. Each of these strings must be
            // non-null, because GetHashCode is called on it directly.
            var result = new List<int>();
            result.Add(ProductName.GetHashCode());
            result.Add(Manufacturer.GetHashCode());
            result.Add(Password.GetHashCode());
            foreach (var r in ResourceSet)
                result.Add(r.FileName.GetHashCode());

            return result;
        }


        #region private メンバ
        /// <summary>
        /// 指定された XElement の情報から DeploySetting クラスのインスタンスを取得します.
        /// </summary>
        /// <param name="element"> 変換元の XElement. </param>
        /// <returns> DeploySetting クラスのインスタンス. </returns>
        public static DeploySetting GetInstance(XElement element)
        {
            // Starts from a fresh object and lets SetValuesFromXElement overwrite every property,
            // including the initial empty resource list.
            var props = new DeploySetting();
            props.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return props;
        }

        /// <summary>
        /// 指定された DeploySetting から XML 出力用の XElement を生成する.
        /// </summary>
        /// <returns> 機能制御文書の XML に含める XElement. </returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + DeploySetting.Element_Name);

            // SetAttributeValue with a null value adds no attribute, so a null StructVersion is
            // written as an absent attribute and reads back as null.
            element.SetAttributeValue(ns + "StructVersion", StructVersion);

            // Booleans are written as the text true or false, which the explicit bool conversions
            // in SetValuesFromXElement read back.
            element.Add(new XElement(ns + "AnalysisEnabled", AnalysisEnabled));
            element.Add(new XElement(ns + "AnalysisOnTheFlyEnabled", AnalysisOnTheFlyEnabled));
            element.Add(new XElement(ns + "AnalysisFeatureEnabled", AnalysisFeatureEnabled));

            // A null string gives an empty element, and that element reads back as an empty string
            // rather than null.
            element.Add(new XElement(ns + "ProductName", ProductName));
            element.Add(new XElement(ns + "Manufacturer", Manufacturer));
            element.Add(new XElement(ns + "PW", Password));

            // Always added, even for an empty list, because SetValuesFromXElement needs this
            // element to exist.
            element.Add(GetElementResourceSet());

            return element;
        }

        /// <summary>
        /// 指定された XElement から DeploySetting クラスの各メンバを設定する.
        /// </summary>
        /// <param name="element">変更元の XElement。</param>
        /// <param name="ns">XElement の持つ名前空間. </param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            StructVersion               = (string)element.Attribute(ns + "StructVersion");

            // AnalysisEnabled is required: the explicit bool conversion throws when the element is
            // missing.
            AnalysisEnabled = (bool)element.Element(ns + "AnalysisEnabled");
            var onTheFlyElement = element.Element(ns + "AnalysisOnTheFlyEnabled");
            // Example: a file with AnalysisEnabled true and no AnalysisOnTheFlyEnabled element
            // loads with on-the-fly analysis on, even though GenDefault sets it off.
            AnalysisOnTheFlyEnabled = onTheFlyElement != null ? (bool)onTheFlyElement : AnalysisEnabled;
            var analysisFeatureElement = element.Element(ns + "AnalysisFeatureEnabled");
            AnalysisFeatureEnabled = analysisFeatureElement != null ? (bool)analysisFeatureElement : AnalysisEnabled;

            // These string conversions give null when the element is missing.
            ProductName = (string)element.Element(ns + "ProductName");
            Manufacturer = (string)element.Element(ns + "Manufacturer");
            Password = (string)element.Element(ns + "PW");

            // A missing ResourceSet element reaches GetInstanceResourceSet as null, and the
            // Elements call there then throws.
            ResourceSet = GetInstanceResourceSet(element.Element(ns + ResourceSet_Element_Name));
        }

        /// <summary>
        /// DeploySetting の リソースファイルリスト が保持する各 Resource クラスから XElement エレメントを取得する.
        /// </summary>
        /// <returns>Resource の集合を表す XElement</returns>
        private XElement GetElementResourceSet()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + ResourceSet_Element_Name);

            for (int i = 0; i < ResourceSet.Count; i++) 
                element.Add(ResourceSet[i].GetElement());

            return element;
        }

        /// <summary>
        /// Resource の集合を表す XElement から Resource コレクションを取得する.
        /// </summary>
        /// <param name="element"> 変更元の XElement </param>
        /// <returns> Resource コレクション. </returns>
        private static List<Resource> GetInstanceResourceSet(XElement element)
        {
            var set = new List<Resource>();

            // Every child element is passed to Resource.GetInstance whatever its name, and the
            // list keeps document order.
            foreach (var e in element.Elements())
                set.Add(Resource.GetInstance(e));

            return set;
        }
        #endregion

        /// <summary>
        /// Builds the standard default in memory: analysis and feature extraction on, on-the-fly
        /// analysis off, the default product, manufacturer and password constants, and the list
        /// from Resource.GenDefault. Nothing is saved.
        /// </summary>
        public static DeploySetting GenDefault()
        {
            return new DeploySetting
            {
                StructVersion = Struct_Version,
                AnalysisEnabled = true,
                AnalysisOnTheFlyEnabled = false,
                AnalysisFeatureEnabled = true,
                ProductName = product_Name_CQ1,
                Manufacturer = manufacturer_Name_Welbetor,
                Password = password_Default,
                ResourceSet = Resource.GenDefault(),
            };
        }

        /// <summary>
        /// Generates a default DeploySetting for CQ software.
        /// </summary>
        public static DeploySetting GenDefaultCQ()
        {
            // Differs from GenDefault only in three ways: feature extraction is off, the product
            // name is product_Name_CQ, and the resource list comes from Resource.GenDefaultCQ.
            return new DeploySetting
            {
                StructVersion = Struct_Version,
                AnalysisEnabled = true,
                AnalysisOnTheFlyEnabled = false,
                AnalysisFeatureEnabled = false,
                ProductName = product_Name_CQ,
                Manufacturer = manufacturer_Name_Welbetor,
                Password = password_Default,
                ResourceSet = Resource.GenDefaultCQ(),
            };
        }

        public object Clone()
        {
            // A shallow copy: the clone shares the same ResourceSet list and Resource objects, so
            // a change to that list through either object shows in both.
            return (DeploySetting)this.MemberwiseClone();
        }
    }
}
