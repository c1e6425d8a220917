/*
 * Describes one slot of the objective lens revolver: its position, whether a water immersion lens
 * may be used there, and which water immersion lens index applies. GetInstance and GetElement
 * convert the slot from and to an XML element in the ICMSchemaUtil.NS namespace. The index
 * attribute is optional, so index 0 stays out of the XML. GenDefaultICM gives a single default
 * slot, and Clone gives a copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    ///  対物レンズレボルバーの設定情報を表すクラス
    /// </summary>
    [Serializable]
    public class ObjectiveLensRevolverOption : ICloneable
    {
        /// <summary>
        /// XMLのルート要素名
        /// </summary>
        public const string Element_Name = "ObjectiveLensRevolverOption";

        /// <summary>
        /// 位置
        /// </summary>
        private int position;
        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// 水浸対物が使用可能なポジションか
        /// </summary>
        private bool canUseWaterImmersionLens;
        public bool CanUseWaterImmersionLens
        {
            get { return canUseWaterImmersionLens; }
            set { canUseWaterImmersionLens = value; }
        }

        /// <summary>
        /// 使用する水浸対物レンズのインデックス
        /// </summary>
        /// <remarks>
        /// 0: 使用可能な水浸対物レンズは無い
        /// 1: 100x:UIS-APO 100xW 340
        /// 2: 60x: UIS-APO 60xW 300
        /// </remarks>
        private int waterImmersionLensIndex;
        /// <summary>
        /// The remarks list the values 0, 1 and 2, but the property accepts any int and nothing
        /// here checks the range.
        /// </summary>
        public int WaterImmersionLensIndex
        {
            get { return waterImmersionLensIndex; }
            set { waterImmersionLensIndex = value; }
        }

        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        public static ObjectiveLensRevolverOption GetInstance(XElement element)
        {
            ObjectiveLensRevolverOption instance = new ObjectiveLensRevolverOption();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XMLのエレメントを取得する
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement ele = new XElement(ns + Element_Name);
            ele.SetAttributeValue(ns + "Position", Position);
            ele.SetAttributeValue(ns + "CanUseWaterImmersionLens", CanUseWaterImmersionLens);
            // Index 0 is left out instead of written, and reading treats a missing attribute as 0,
            // so every value round trips. For example, 2 is written as "2" and read back as 2,
            // while 0 writes nothing and reads back as 0.
            if (WaterImmersionLensIndex != 0)
            {
                ele.SetAttributeValue(ns + "WaterImmersionLensIndex", WaterImmersionLensIndex);
            }
            return ele;
        }

        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Position and CanUseWaterImmersionLens are required: the explicit XAttribute
            // conversions throw if either is missing.
            Position = (int)element.Attribute(ns + "Position");
            CanUseWaterImmersionLens = (bool)element.Attribute(ns + "CanUseWaterImmersionLens");
            XAttribute waterIndexAtt = element.Attribute(ns + "WaterImmersionLensIndex");
            WaterImmersionLensIndex = waterIndexAtt != null ? (int)waterIndexAtt : 0;
        }

        public static ObjectiveLensRevolverOption GenDefaultICM()
        {
            ObjectiveLensRevolverOption option = new ObjectiveLensRevolverOption();
            option.Position = 1; //最も対物レンズ倍率が低いポジション
            // Unlike ObjectiveLensRevolverOptionList.GenDefaultICM, which allows water immersion
            // only at positions 5 and 6 with indexes 1 and 2, this single default sets the flag to
            // true together with index 0.
            option.CanUseWaterImmersionLens = true;
            option.WaterImmersionLensIndex = 0; // 使用する水浸対物レンズのインデックス
            return option;
        }

        public object Clone()
        {
            // All three fields are value types, so MemberwiseClone yields a copy that shares
            // nothing with the source.
            return (ObjectiveLensRevolverOption)(this.MemberwiseClone());
        }

    }
}
