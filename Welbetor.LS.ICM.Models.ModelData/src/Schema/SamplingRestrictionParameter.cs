/*
 * Holds the sampling limits for one container type and converts them to and from a
 * SamplingRestrictionParameter element in the schema namespace. The identifying fields Caption,
 * AttachmentType and AdditionalAttachmentID are optional and written only when non-null. The four
 * decimal limits are always written and must be present on reading. Three factories build
 * defaults: one identified by an attachment type and a literal caption, and two identified by an
 * AdditionalAttachment's ID and model type.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>サンプリング制約パラメータ</summary>
    [System.Serializable]
    public class SamplingRestrictionParameter
    {
        /// <summary>エレメント名</summary>
        public const string Element_Name = "SamplingRestrictionParameter";
        /// <summary>プロダクト名</summary>
        public string Caption { get; set; } = null;
        /// <summary>属性タイプ</summary>
        public EAttachmentType? AttachmentType { get; set; } = null;
        /// <summary>追加属性ID</summary>
        public string AdditionalAttachmentID { get; set; } = null;
        /// <summary>標準穴間と判定する距離 [mm]</summary>
        public decimal RestrictionDistanceWell { get; set; } = 0;
        /// <summary>カメラで確認できる穴の面積の基準値</summary>
        public decimal ImageAreaScale { get; set; } = 0;
        /// <summary>穴の底面と判定可能なZ方向の最小位置[mm]</summary>
        public decimal MinimumZBottom { get; set; } = 0;
        /// <summary>細胞を採取できるように焦点を絞れるZ方向の最大位置[mm]</summary>
        public decimal MaximumZTop { get; set; } = 0;
        /// <summary>XElementインスタンスを取得</summary>
        public static SamplingRestrictionParameter GetInstance(XElement element)
        {
            SamplingRestrictionParameter retobj = new SamplingRestrictionParameter();
            retobj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return retobj;
        }
        /// <summary>XElementオブジェクトを取得</summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retelem = new XElement(ns + SamplingRestrictionParameter.Element_Name);
            // Null optional values are skipped, and they also read back as null, because the
            // reader assigns only the attributes it finds.
            if (this.Caption != null)
            {
                retelem.SetAttributeValue(ns + "Caption", this.Caption);
            }
            if (this.AttachmentType != null)
            {
                // The enum is written as its member name, which Enum.Parse turns back into the
                // value on reading.
                retelem.SetAttributeValue(ns + "AttachmentType", this.AttachmentType);
            }
            if (this.AdditionalAttachmentID != null)
            {
                retelem.SetAttributeValue(ns + "AdditionalAttachmentID", this.AdditionalAttachmentID);
            }
            // The decimals are written in culture-independent XmlConvert form, matching the
            // decimal casts on reading.
            retelem.SetAttributeValue(ns + "RestrictionDistanceWell", this.RestrictionDistanceWell);
            retelem.SetAttributeValue(ns + "ImageAreaScale", this.ImageAreaScale);
            retelem.SetAttributeValue(ns + "MinimumZBottom", this.MinimumZBottom);
            retelem.SetAttributeValue(ns + "MaximumZTop", this.MaximumZTop);
            return retelem;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute attrCaption = element.Attribute(ns + "Caption");
            if (attrCaption != null)
            { this.Caption = (string)attrCaption; }
            XAttribute attrAttachmentType = element.Attribute(ns + "AttachmentType");
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not an EAttachmentType member; a numeric string is accepted as the underlying value.
            if (attrAttachmentType != null)
            { this.AttachmentType = (EAttachmentType)System.Enum.Parse(typeof(EAttachmentType), attrAttachmentType.Value); }
            XAttribute attrAdditionalAttachmentID = element.Attribute(ns + "AdditionalAttachmentID");
            if (attrAdditionalAttachmentID != null)
            { this.AdditionalAttachmentID = (string)attrAdditionalAttachmentID; }
            // These four attributes are required: a missing one makes the decimal cast throw
            // ArgumentNullException, and text that is not a number throws FormatException.
            this.RestrictionDistanceWell = (decimal)element.Attribute(ns + "RestrictionDistanceWell");
            this.ImageAreaScale = (decimal)element.Attribute(ns + "ImageAreaScale");
            this.MinimumZBottom = (decimal)element.Attribute(ns + "MinimumZBottom");
            this.MaximumZTop = (decimal)element.Attribute(ns + "MaximumZTop");
        }
        /// <summary>滅菌済みパラメータ生成</summary>
        public static SamplingRestrictionParameter GenDefaultMictoPlate()
        {
            // Sets AttachmentType and a literal Caption but no AdditionalAttachmentID; its
            // RestrictionDistanceWell of 1.0 is half the 2.0 used by both dish defaults.
            return new SamplingRestrictionParameter()
            {
                AttachmentType = EAttachmentType.ICMAttachmentEnviroment,
                Caption = "MictoPlate",
                RestrictionDistanceWell = 1.0m,
                ImageAreaScale = 2.0m,
                MinimumZBottom = 15,
                MaximumZTop = 50
            };
        }
        /// <summary>滅菌済み3Dish-2デフォルト</summary>
        public static SamplingRestrictionParameter GenDefaultDish()
        {
            // Caption and AdditionalAttachmentID come from the default AdditionalAttachment, and
            // AttachmentType stays null, so the written element has no AttachmentType attribute.
            AdditionalAttachment Dish = AdditionalAttachment.GenDefault_3Dish2();
            return new SamplingRestrictionParameter()
            {
                Caption = Dish.ProductInformation.ModelType,
                AdditionalAttachmentID = Dish.ID,
                RestrictionDistanceWell = 2.0m,
                ImageAreaScale = 2.0m,
                MinimumZBottom = 15,
                MaximumZTop = 50
            };
        }
        /// <summary>滅菌済み60mmディッシュ</summary>
        public static SamplingRestrictionParameter GenDefaultDish60()
        {
            // Uses the same limits as GenDefaultDish (2.0, 2.0, 15, 50); only the attachment that
            // supplies the caption and ID differs.
            AdditionalAttachment Dish60 = AdditionalAttachment.GenDefault_Dish60mm();
            return new SamplingRestrictionParameter()
            {
                Caption = Dish60.ProductInformation.ModelType,
                AdditionalAttachmentID = Dish60.ID,
                RestrictionDistanceWell = 2.0m,
                ImageAreaScale = 2.0m,
                MinimumZBottom = 15,
                MaximumZTop = 50
            };
        }
    }
}
