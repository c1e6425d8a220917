/*
 * Three flags that record whether slice, MIP and SUM images are saved. They are stored as the
 * Slice, MIP and SUM attributes of a SaveImageFileInfo element in ICMSchemaUtil.NS. GetInstance
 * reads all three, and each is required, since the bool conversion throws when an attribute is
 * missing. GetElement writes them, GenDefault turns all three on, and Clone returns a memberwise
 * copy, which is complete because the class holds only bool fields.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 保存する画像ファイル情報
    /// </summary>
    [Serializable()]
    public class SaveImageFileInfo : ICloneable
    {
        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "SaveImageFileInfo";

        /// <summary>
        /// Slice画像 保存
        /// </summary>
        private bool existsSlice;
        /// <summary>
        /// Slice画像 保存
        /// </summary>
        public bool ExistsSlice
        {
            get { return existsSlice; }
            set { existsSlice = value; }
        }

        /// <summary>
        /// MIP画像 保存
        /// </summary>
        private bool existsMIP;
        /// <summary>
        /// MIP画像 保存
        /// </summary>
        public bool ExistsMIP
        {
            get { return existsMIP; }
            set { existsMIP = value; }
        }

        /// <summary>
        /// SUM画像 保存
        /// </summary>
        private bool existsSUM;
        /// <summary>
        /// SUM画像 保存
        /// </summary>
        public bool ExistsSUM
        {
            get { return existsSUM; }
            set { existsSUM = value; }
        }
        /// <summary>
        /// XElementからSaveImageFileInfoオブジェクトを生成する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>SaveImageFileInfoオブジェクト</returns>
        /// <remarks>
        /// SetValuesFromXElementを呼び出して引数XElementの値を
        /// SaveImageFileInfoオブジェクトのプロパティに設定
        /// </remarks>
        public static SaveImageFileInfo GetInstance(XElement element)
        {
            SaveImageFileInfo info = new SaveImageFileInfo();
            info.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return info;
        }

        /// <summary>
        /// SaveImageFileInfoオブジェクトからXElement要素を生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement ImageFileInfo = new XElement(ns + Element_Name);
            // The attribute names (Slice, MIP, SUM) differ from the property names. Renaming one
            // side requires the matching change in SetValuesFromXElement.
            ImageFileInfo.SetAttributeValue(ns + "Slice", this.ExistsSlice);
            ImageFileInfo.SetAttributeValue(ns + "MIP", this.ExistsMIP);
            // Writes the field directly, which gives the same value as the ExistsSUM property.
            ImageFileInfo.SetAttributeValue(ns + "SUM", this.existsSUM);
            return ImageFileInfo;
        }

        /// <summary>
        /// XElementの値をSaveImageFileInfoオブジェクトに設定
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Slice
            this.ExistsSlice = (bool)element.Attribute(ns + "Slice");

            // MIP
            this.ExistsMIP = (bool)element.Attribute(ns + "MIP");

            // SUM
            this.existsSUM = (bool)element.Attribute(ns + "SUM");
        }

        /// <summary>
        /// 初期値設定
        /// </summary>
        /// <returns></returns>
        public static SaveImageFileInfo GenDefault()
        {
            // Preset that saves all three kinds of image. New instances built with the constructor
            // have all three off.
            return new SaveImageFileInfo()
            {
                ExistsSlice = true,
                ExistsMIP = true,
                ExistsSUM = true
            };
        }

        #region ICloneable メンバ

        public object Clone()
        {
            // MemberwiseClone copies the three bools, so the copy is independent of this object.
            // The as cast always succeeds because the runtime type is SaveImageFileInfo.
            return this.MemberwiseClone() as SaveImageFileInfo;
        }

        #endregion
    }
}
