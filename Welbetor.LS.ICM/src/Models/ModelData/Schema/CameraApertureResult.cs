/*
 * Records, for each camera, the captured aperture size in pixels and an optional size taken from
 * the image-split setting. CameraApertureResults groups these records with one StitchParameter.
 * Both types convert to and from XML: the list writes the StitchParameter child first, then one
 * CameraApertureResult child per item, and reads the items back by element name. Cloning the list
 * creates new item objects and clones the StitchParameter, while an item's own Clone is a
 * memberwise copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// カメラアパーチャ結果
    /// </summary>
    [Serializable]
    public class CameraApertureResult : ICloneable
    {

        #region 定数 

        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "CameraApertureResult";
        #endregion

        #region メンバ

        /// <summary>
        /// カメラ番号
        /// </summary>
        private int cameraNumber;

        /// <summary>
        /// 取り込まれたアパーチャ横方向長さ
        /// </summary>
        private int apertureHorizontalPixels;

        /// <summary>
        /// 取り込まれたアパーチャ縦方向長さ
        /// </summary>
        private int apertureVerticalPixels;

        /// <summary>
        /// 画像分割設定での横方向長さ
        /// </summary>
        private int? horizontalPixels;

        /// <summary>
        /// 画像分割設定での縦方向長さ
        /// </summary>
        private int? verticalPixels;
        #endregion

        #region プロパティ

        /// <summary>カメラ番号</summary>
        public int CameraNumber
        {
            get { return this.cameraNumber; }
            set { this.cameraNumber = value; }
        }

        /// <summary>取り込まれたアパーチャ横方向長さ</summary>
        public int ApertureHorizontalPixels
        {
            get { return this.apertureHorizontalPixels; }
            set { this.apertureHorizontalPixels = value; }
        }

        /// <summary>取り込まれたアパーチャ縦方向長さ</summary>
        public int ApertureVerticalPixels
        {
            get { return this.apertureVerticalPixels; }
            set { this.apertureVerticalPixels = value; }
        }

        /// <summary>画像分割設定での横方向長さ</summary>
        public int? HorizontalPixels
        {
            get { return this.horizontalPixels; }
            set { this.horizontalPixels = value; }
        }

        /// <summary>画像分割設定での縦方向長さ</summary>
        public int? VerticalPixels
        {
            get { return this.verticalPixels; }
            set { this.verticalPixels = value; }
        }


        #endregion

        #region メソッド

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static CameraApertureResult GetInstance(XElement element)
        {
            CameraApertureResult structure = new CameraApertureResult();
            structure.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return structure;
        }

        /// <summary>
        /// XML Element取得
        /// </summary>
        /// <returns>XML Element情報</returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            XElement elementPositioning = new XElement(ns + Element_Name);
            elementPositioning.SetAttributeValue(ns + "CameraNumber", this.CameraNumber);
            elementPositioning.SetAttributeValue(ns + "ApertureHorizontalPixels", this.ApertureHorizontalPixels);
            elementPositioning.SetAttributeValue(ns + "ApertureVerticalPixels", this.ApertureVerticalPixels);
            // When either nullable size is null, SetAttributeValue omits that attribute, and
            // loading then leaves the property null, so null round-trips.
            elementPositioning.SetAttributeValue(ns + "HorizontalPixels", this.HorizontalPixels);
            elementPositioning.SetAttributeValue(ns + "VerticalPixels", this.VerticalPixels);
            return elementPositioning;
        }

        /// <summary>
        /// XMLから値を取り込むメソッド
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <param name="ns">nameSpace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // These three attributes are required, and a missing one makes the int cast throw
            // ArgumentNullException.
            this.CameraNumber = (int)element.Attribute(ns + "CameraNumber");
            this.ApertureHorizontalPixels = (int)element.Attribute(ns + "ApertureHorizontalPixels");
            this.ApertureVerticalPixels = (int)element.Attribute(ns + "ApertureVerticalPixels");

            // The split-setting sizes are optional and stay null when absent.
            XAttribute ele = element.Attribute(ns + "HorizontalPixels");
            if (ele != null)
            {
                this.HorizontalPixels = (int)ele;
            }
            XAttribute ele2 = element.Attribute(ns + "VerticalPixels");
            if (ele2 != null)
            {
                this.VerticalPixels = (int)ele2;
            }
        }
        #endregion

        #region ICloneable メンバ

        /// <summary>
        /// インスタンスの浅いコピーを取得する
        /// </summary>
        /// <returns>CameraApertureResult</returns>
        public object Clone()
        {
            // A memberwise copy is a full copy here, because every field is an int or a nullable
            // int.
            return this.MemberwiseClone() as CameraApertureResult;
        }

        #endregion
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraApertureResult()
        {
        }
    }
    /// <summary>
    /// カメラアパーチャ結果
    /// </summary>
    [Serializable]
    public class CameraApertureResults : List<CameraApertureResult>, ICloneable
    {

        #region 定数 

        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "CameraApertureResults";
        #endregion

        #region メンバ

        /// <summary>
        /// 画像分割の設定
        /// </summary>
        private StitchParameter stitchParameter;
        #endregion

        #region プロパティ


        /// <summary>画像分割の設定</summary>
        public StitchParameter StitchParameter
        {
            get { return this.stitchParameter; }
            set { this.stitchParameter = value; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static CameraApertureResults GetInstance(XElement element)
        {
            // GetInstance fills a new, empty list, so the items read from XML are the only
            // entries.
            CameraApertureResults structure = new CameraApertureResults();
            structure.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return structure;
        }

        /// <summary>
        /// XML Element取得
        /// </summary>
        /// <returns>XML Element情報</returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            XElement root = new XElement(ns + Element_Name);
            // StitchParameter must be set before this call, because its element is written first
            // without a null check.
            root.Add(this.StitchParameter.GetElement());
            foreach (var res in this)
            {
                root.Add(res.GetElement());
            }
            return root;
        }

        /// <summary>
        /// XMLから値を取り込むメソッド
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <param name="ns">nameSpace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The StitchParameter child is read first, then only the children named
            // CameraApertureResult, in document order; any other children are ignored.
            this.StitchParameter = StitchParameter.GetInstance(element.Element(ns + "StitchParameter"));
            var results = element.Elements(ns + "CameraApertureResult");
            foreach (var el in results)
            {
                this.Add(CameraApertureResult.GetInstance(el));
            }
        }
        #endregion

        #region ICloneable メンバ

        /// <summary>
        /// インスタンスのコピーを取得する
        /// </summary>
        /// <returns>CameraApertureResults</returns>
        public object Clone()
        {
            CameraApertureResults value = new CameraApertureResults();
            // The result is a new list whose items are separate objects. This also needs
            // StitchParameter to be non-null.
            value.StitchParameter = this.StitchParameter.Clone() as StitchParameter;
            foreach (var res in this)
            {
                value.Add(res.Clone() as CameraApertureResult);
            }
            return value;
        }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraApertureResults()
        {
        }
    }
}
