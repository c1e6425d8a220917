/*
 * Holds one dust self-diagnosis record and converts it to and from a DustImageDiagnosis XML
 * element in the RSSSchemaUtil.NS namespace. The record has mode, camera, laser, dichroic mirror
 * and filter names, a description, two image file names and contrast settings. GetInstance creates
 * an empty object and fills it through SetValuesFromXElement. GetElement writes the same fields as
 * attributes plus a ContrastInfo child, so its output can be fed back to GetInstance. Clone copies
 * every field and gives the copy its own ContrastInfo.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ゴミに関する自己診断結果(個別データ)
    /// </summary>
    [Serializable]
    public class DustImageDiagnosis : ICloneable
    {
        #region ** 定数 **

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "DustImageDiagnosis";

        #endregion ** 定数 **

        #region ** Field **

        /// <summary>
        /// Number and CameraNumber are plain ints and are required on load; strings default to null
        /// until set or loaded.
        /// </summary>
        private int number;
        private string name;
        private string caption;
        private int cameraNumber;
        private string cameraName;
        private string laserName;
        private string filterName;
        private string description;
        private string fileName;
        private string fileName8bit;
        /// <summary>
        /// Must be non-null before GetElement or Clone is called, since both dereference it.
        /// </summary>
        private ContrastInfo contrastInfo;

        /// <summary>
        /// Empty for new objects. Loading an element without a DichroicMirrorName attribute sets it
        /// to null, because the string conversion of a missing attribute yields null.
        /// </summary>
        private string dichroicMirrorName = ""; // 20170214 ノイズリダクションフィルター対応 Add by 03.2.8.2

        #endregion ** Field **

        #region ** Property **

        /// <summary>
        /// 番号
        /// </summary>
        public int Number
        {
            get { return this.number; }
            set { this.number = value; }
        }

        /// <summary>
        /// モード名(ディレクトリ名)
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// モード名(表示用)
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        /// <summary>
        /// カメラ番号
        /// </summary>
        public int CameraNumber
        {
            get { return this.cameraNumber; }
            set { this.cameraNumber = value; }
        }

        /// <summary>
        /// カメラモデル名
        /// </summary>
        public string CameraName
        {
            get { return this.cameraName; }
            set { this.cameraName = value; }
        }

        /// <summary>
        /// レーザー名
        /// </summary>
        public string LaserName
        {
            get { return this.laserName; }
            set { this.laserName = value; }
        }

        /// <summary>
        /// ダイクロイックミラー名
        /// </summary>
        public string DichroicMirrorName
        {
            get { return this.dichroicMirrorName; }
            set { this.dichroicMirrorName = value; }
        }
        /// <summary>
        /// フィルター名
        /// </summary>
        public string FilterName
        {
            get { return this.filterName; }
            set { this.filterName = value; }
        }
        /// <summary>
        /// 説明
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// 診断画像ファイル名(長輝度)
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        /// <summary>
        /// 診断画像ファイル名(8bit)
        /// </summary>
        public string FileName8bit
        {
            get { return this.fileName8bit; }
            set { this.fileName8bit = value; }
        }
        
        /// <summary>
        /// コントラスト情報
        /// </summary>
        public ContrastInfo ContrastInfo
        {
            get { return this.contrastInfo; }
            set { this.contrastInfo = value; }
        }

        /// <summary>
        /// 診断リスト要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static DustImageDiagnosis GetInstance(XElement element)
        {
            DustImageDiagnosis diag = new DustImageDiagnosis();
            // The element must not be null; every field is then overwritten from it.
            diag.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return diag;
        }

        /// <summary>
        /// DustImageDiagnosis要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            // A null string property makes SetAttributeValue leave that attribute out, while an
            // empty string writes an empty attribute. On reload the left-out one comes back as
            // null and the empty one as an empty string.
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Number", Number);
            element.SetAttributeValue(ns + "Caption", Caption);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "CameraNumber", CameraNumber);
            element.SetAttributeValue(ns + "CameraName", CameraName);
            element.SetAttributeValue(ns + "LaserName", LaserName);
            element.SetAttributeValue(ns + "DichroicMirrorName", DichroicMirrorName); //03.2.8.2 ダイクロックミラー名を追加
            element.SetAttributeValue(ns + "FilterName", FilterName);
            element.SetAttributeValue(ns + "Description", this.Description);
            element.SetAttributeValue(ns + "FileName", FileName);
            element.SetAttributeValue(ns + "FileName8bit", FileName8bit);
            // Throws NullReferenceException when ContrastInfo is null. The child name ContrastInfo
            // matches the one SetValuesFromXElement looks up.
            element.Add(this.ContrastInfo.GetElement("ContrastInfo"));
            return element;
        }

        /// <summary>
        /// DustImageDiagnosis要素からアクセスするプロパティを設定するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Attributes are found by qualified name, so their order in the XML does not matter.
            // Number and CameraNumber use the int conversion, which throws when the attribute is
            // missing or not an integer; the string fields just become null.
            this.Number = (int)element.Attribute(ns + "Number");
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            this.CameraNumber = (int)element.Attribute(ns + "CameraNumber");
            this.CameraName = (string)element.Attribute(ns + "CameraName");
            this.LaserName = (string)element.Attribute(ns + "LaserName");
            this.DichroicMirrorName = (string)element.Attribute(ns + "DichroicMirrorName"); // 20170214 ノイズリダクションフィルター対応 Add by 03.2.8.2
            this.FilterName = (string)element.Attribute(ns + "FilterName");
            this.Description = (string)element.Attribute(ns + "Description");
            this.FileName = (string)element.Attribute(ns + "FileName");
            this.FileName8bit = (string)element.Attribute(ns + "FileName8bit");
            // element.Element gives null when there is no ContrastInfo child, and that null is
            // passed on to ContrastInfo.GetInstance unchanged.
            this.ContrastInfo = ContrastInfo.GetInstance(element.Element(ns + "ContrastInfo"));
        }

        /// <summary>
        /// シャローコピー
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies the ints and the string references; strings are immutable, so
            // sharing them is harmless.
            var item = MemberwiseClone() as DustImageDiagnosis;
            // A new ContrastInfo carrying Max and Min replaces the shared one, so later changes to
            // the copy's contrast leave the original untouched.
            item.ContrastInfo = new ContrastInfo() { Max = contrastInfo.Max, Min = contrastInfo.Min };
            return item;
        }
        #endregion ** Property **
    }
}
