/*
 * Holds one map-image self-diagnosis record and converts it to and from a MapImageDiagnosis
 * element in the RSSSchemaUtil.NS namespace. The record has mode names, camera number and name, a
 * tiled 8-bit image file name and that image's contrast settings. GetInstance fills a new object
 * through SetValuesFromXElement. GetElement writes the scalar fields as attributes and the
 * contrast as a TileImageContrastInfo child. Clone copies the fields and gives the copy its own
 * contrast object.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 明視野に関する自己診断結果(個別データ)
    /// </summary>
    [Serializable]
    public class MapImageDiagnosis : ICloneable
    {
        #region ** 定数 **

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "MapImageDiagnosis";

        /// <summary>
        /// ファイル名リストの要素名
        /// </summary>
        public const string FileNameList_Element_Name = "FileNameList";

        /// <summary>
        /// ファイル名リスト項目の要素名
        /// </summary>
        public const string FileNameListItem_Element_Name = "Value";
        #endregion ** 定数 **

        #region ** Field **

        private int number;
        private string name;
        private string caption;
        private int cameraNumber;
        private string cameraName;
        private string tileFileName8bit;
        /// <summary>
        /// Must be set before GetElement or Clone, which both dereference it. Loading fills it from
        /// the TileImageContrastInfo child.
        /// </summary>
        private ContrastInfo tileImageContrastInfo;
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
        /// カメラ名(モデル)
        /// </summary>
        public string CameraName
        {
            get { return this.cameraName; }
            set { this.cameraName = value; }
        }
        /// <summary>
        /// タイル化された診断画像ファイル名(8bit)
        /// </summary>
        public string TileFileName8bit
        {
            get { return this.tileFileName8bit; }
            set { this.tileFileName8bit = value; }
        }


        /// <summary>
        /// タイル化された診断画像のコントラスト情報
        /// </summary>
        public ContrastInfo TileImageContrastInfo
        {
            get { return this.tileImageContrastInfo; }
            set { this.tileImageContrastInfo = value; }
        }

        /// <summary>
        /// 診断リスト要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MapImageDiagnosis GetInstance(XElement element)
        {
            MapImageDiagnosis diag = new MapImageDiagnosis();
            diag.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return diag;
        }

        /// <summary>
        /// MapImageDiagnosis要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Null string properties are left out by SetAttributeValue, and reading them back
            // gives null again.
            element.SetAttributeValue(ns + "Number", Number);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Caption", Caption);
            element.SetAttributeValue(ns + "CameraNumber", CameraNumber);
            element.SetAttributeValue(ns + "CameraName", CameraName);
            element.SetAttributeValue(ns + "TileFileName8bit", TileFileName8bit);
            // The child name passed here must stay equal to the one SetValuesFromXElement looks
            // up, or a written element will not reload its contrast.
            element.Add(TileImageContrastInfo.GetElement("TileImageContrastInfo"));

            return element;
        }

        /// <summary>
        /// MapImageDiagnosis要素からアクセスするプロパティを設定するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Number and CameraNumber are required integers: the int conversion throws when either
            // is missing. The string fields become null when absent.
            this.Number = (int)element.Attribute(ns + "Number");
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            this.CameraNumber = (int)element.Attribute(ns + "CameraNumber");
            this.CameraName = (string)element.Attribute(ns + "CameraName");
            this.TileFileName8bit = (string)element.Attribute(ns + "TileFileName8bit");
            // A missing TileImageContrastInfo child hands null to ContrastInfo.GetInstance.
            this.TileImageContrastInfo = ContrastInfo.GetInstance(element.Element(ns + "TileImageContrastInfo"));
        }

        /// <summary>
        /// シャローコピー
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            var item = MemberwiseClone() as MapImageDiagnosis;
            // Only Max and Min are carried into the new ContrastInfo, which detaches the copy's
            // contrast from the original. The other fields are ints and immutable strings, so
            // MemberwiseClone already separates them.
            item.TileImageContrastInfo = new ContrastInfo() { Max = this.TileImageContrastInfo.Max, Min = this.TileImageContrastInfo.Min };
            return item;
        }
        #endregion ** Property **
    }
}
