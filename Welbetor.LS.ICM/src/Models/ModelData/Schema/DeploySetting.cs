/*
 * Holds the deployment settings (structure version, analysis switch, product name, manufacturer, a
 * password and a set of resources), read from and saved as one XML element. Load passes the
 * element that ICMSchemaUtil.Load returns for the path to GetInstance, which fills a new instance
 * through SetValuesFromXElement. GetElement writes the version as an attribute and the other
 * values as child elements, with the resources nested under a ResourceSet element built from each
 * Resource.GetElement. GetHashCode returns a list of hash codes for the structural values rather
 * than one combined number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// デプロイ情報
    /// </summary>
    [System.Serializable()]
    public class DeploySetting : ICloneable
    {
        /// <summary>
        /// 構成バージョン
        /// </summary>
        private const string Struct_Version = "1.0";
        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "DeploySetting.xml";
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "DeploySetting";
        /// <summary>
        /// 要素名_ResourceSet
        /// </summary>
        public const string ResourceSet_Element_Name = "ResourceSet";
        /// <summary>
        /// 製品名(CQ1)
        /// </summary>
        private const string product_Name_CQ1 = "CQ1 Software";
        /// <summary>
        /// 製品名(S1-ACQ)
        /// </summary>
        private const string product_Name_ACQ = "S1-ACQ Software";
        /// <summary>
        /// 製造元_WELBETOR
        /// </summary>
        private const string manufacturer_Name_Welbetor = "Welbetor Electric Corporation";
        /// <summary>
        /// 製造元_MINOZA
        /// </summary>
        private const string manufacturer_Name_Minoza = "Minoza Corporation";
        /// <summary>
        /// パスワード(デフォルト)
        /// </summary>
        private const string password_Default = "<default-password>";

        /// <summary>
        /// 構成バージョン
        /// </summary>
        public string StructVersion
        {
            // Only GenDefault fills this from the Struct_Version constant. Reading a file takes
            // the attribute as written, and the shown code never compares it with that constant.
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }
        /// <summary>
        /// 解析機能の有効/無効
        /// </summary>
        public bool AnalysisEnabled
        {
            get { return this.analysisEnabled; }
            set { this.analysisEnabled = value; }
        }
        /// <summary>
        /// 製品名
        /// </summary>
        public string ProductName
        {
            get { return this.productName; }
            set { this.productName = value; }
        }
        /// <summary>
        /// 製造元
        /// </summary>
        public string Manufacturer
        {
            get { return this.manufacturer; }
            set { this.manufacturer = value; }
        }
        /// <summary>
        /// パスワード
        /// </summary>
        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }
        /// <summary>
        /// リソースセット
        /// </summary>
        public List<Resource> ResourceSet
        {
            // The list is returned by reference. The field starts as an empty list, but GetElement
            // and GetHashCode both iterate it, so it must not be set to null.
            get { return this.resourceSet; }
            set { this.resourceSet = value; }
        }

        #region 設定情報取得・保存用

        /// <summary>
        /// パスから設定値を読み込みます。
        /// </summary>
        /// <param name="path">読み込む設定ファイルのパス</param>
        /// <returns>読み込んだ設定ファイルから作成した結果データ</returns>
        public static DeploySetting Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// 構造定義に関して対象となる
        /// プロパティのハッシュ値の一覧を返却する
        /// </summary>
        /// <returns></returns>
        public List<int> GetHashCode()
        {
            // The list holds three entries for ProductName, Manufacturer and Password, then one
            // per resource FileName in ResourceSet order, so two resources give five entries. Each
            // of those strings must be non-null or the call throws. AnalysisEnabled and
            // StructVersion are not included.
            var ret = new List<int>();

            ret.Add(this.ProductName.GetHashCode());
            ret.Add(this.Manufacturer.GetHashCode());
            ret.Add(this.Password.GetHashCode());
            foreach (var r in ResourceSet)
            {
                ret.Add(r.FileName.GetHashCode());
            }

            return ret;
        }

        /// <summary>
        /// XElementからインスタンスを取得します
        /// </summary>
        public static DeploySetting GetInstance(XElement element)
        {
            var ret = new DeploySetting();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return ret;
        }

        /// <summary>
        /// インスタンスからXElementを取得します
        /// </summary>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // Only StructVersion is an attribute. The password is stored under the element name
            // PW, and SetValuesFromXElement reads it back by that same name.
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            element.Add(new XElement(ns + "AnalysisEnabled", this.AnalysisEnabled));
            element.Add(new XElement(ns + "ProductName", this.ProductName));
            element.Add(new XElement(ns + "Manufacturer", this.Manufacturer));
            element.Add(new XElement(ns + "PW", this.Password));
            element.Add(GetElementResourceSet());

            return element;
        }

        /// <summary>
        /// XElementから各プロパティの値を設定します
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing AnalysisEnabled element throws on the bool conversion, and a missing
            // ResourceSet element makes GetInstanceResourceSet fail, so both are required. Missing
            // string elements become null.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.AnalysisEnabled = (bool)element.Element(ns + "AnalysisEnabled");
            this.ProductName = (string)element.Element(ns + "ProductName");
            this.Manufacturer = (string)element.Element(ns + "Manufacturer");
            this.Password = (string)element.Element(ns + "PW");
            this.ResourceSet = GetInstanceResourceSet(element.Element(ns + ResourceSet_Element_Name));
        }

        /// <summary>
        /// 要素：ResourceSet を Element に変換します。
        /// </summary>
        private XElement GetElementResourceSet()
        {
            var ret = new XElement(ICMSchemaUtil.NS + ResourceSet_Element_Name);

            // Resources are written in list order. An empty list still produces an empty
            // ResourceSet element, which reads back as an empty list.
            for (int i = 0; i < ResourceSet.Count; i++)
            {
                ret.Add(ResourceSet[i].GetElement());
            }

            return ret;
        }

        /// <summary>
        /// 指定したElementから設定値を作成します。
        /// </summary>
        /// <param name="element">設定値を取得するElement</param>
        /// <returns>取得した設定値</returns>
        private static List<Resource> GetInstanceResourceSet(XElement element)
        {
            var ret = new List<Resource>();

            // Every child is handed to Resource.GetInstance regardless of its element name, and
            // the list keeps document order.
            foreach (var resource in element.Elements())
            {
                ret.Add(Resource.GetInstance(resource));
            }

            return ret;
        }

        /// <summary>
        /// 標準データ生成
        /// </summary>
        public static DeploySetting GenDefault()
        {
            // Analysis is enabled by default, and the resource list comes from
            // Resource.GenDefault.
            return new DeploySetting()
            {
                StructVersion = Struct_Version,
                AnalysisEnabled = true,
                ProductName = product_Name_CQ1,
                Manufacturer = manufacturer_Name_Welbetor,
                Password = password_Default,
                ResourceSet = Resource.GenDefault()
            };
        }

        #endregion

        /// <summary>
        /// 現在のインスタンスのコピーである新しいオブジェクトを生成します。
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone is shallow. The clone shares the same ResourceSet list and Resource
            // objects, so adding or editing a resource through either copy shows in both.
            // Assigning a new list to one of them does not affect the other.
            return (this.MemberwiseClone() as DeploySetting);
        }

        #region フィールド
        /// <summary>
        /// 構成バージョン
        /// </summary>
        private string structVersion;
        /// <summary>
        /// 解析機能の有効/無効
        /// </summary>
        private bool analysisEnabled;
        /// <summary>
        /// 製品名
        /// </summary>
        private string productName;
        /// <summary>
        /// 製造元
        /// </summary>
        private string manufacturer;
        /// <summary>
        /// パスワード
        /// </summary>
        private string password;
        /// <summary>
        /// リソースセット
        /// </summary>
        private List<Resource> resourceSet = new List<Resource>();
        #endregion
    }
}
