/*
 * Holds map view settings and round-trips them through an XML element in the ICMSchemaUtil.NS
 * namespace. The settings are a pixel size, a minimum display size, an optional margin, and two
 * flags. Reading is strict for the two sizes and lenient for the rest. MapMargin is written and
 * read only when it has a value, and the two flags fall back to true and false when their
 * attributes are absent, matching their field initialisers. Clone gives a field-by-field copy.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class MapParameter : ICloneable
    {
        public const string Element_Name = "MapParameter";

        /// <summary>
        /// Mapのピクセルサイズ
        /// </summary>
        private int mapViewUISize;
        public int MapViewUISize
        {
            get
            {
                return mapViewUISize;
            }
            set
            {
                mapViewUISize = value;
            }
        }

        /// <summary>
        /// Mapの最小画像表示サイズ
        /// </summary>
        private int mapViewUIMinShowSize;
        public int MapViewUIMinShowSize
        {
            get
            {
                return mapViewUIMinShowSize;
            }
            set
            {
                mapViewUIMinShowSize = value;
            }
        }

        /// <summary>
        /// マップと観察エリアに設ける判定余白
        /// At the time of moving to the maximum load position of the stage.
        /// </summary>
        private double? mapMargin = null;
        public double? MapMargin
        {
            get
            {
                return mapMargin;
            }
            set
            {
                mapMargin = value;
            }
        }

        /// <summary>
        /// RestrictStageNavigationUseOffset=trueと設定されている時、マップ外に出ないようにさせるか
        /// </summary>
        private bool useOffsetToMapRestricted = true;
        /// <summary>
        /// Defaults to true both here and on read when the attribute is absent, so XML without the
        /// attribute keeps the restriction on.
        /// </summary>
        public bool UseOffsetToMapRestricted
        {
            get
            {
                return this.useOffsetToMapRestricted;

            }
            set
            {
                this.useOffsetToMapRestricted = value;
            }
        }

        /// <summary>
        /// Map画像上に、対物レンズ撮像中心位置を表示するかどうか
        /// </summary>
        private bool isMapObjectiveLensVisible = false;
        public bool IsMapObjectiveLensVisible
        {
            get
            {
                return isMapObjectiveLensVisible;
            }
            set
            {
                isMapObjectiveLensVisible = value;
            }
        }
        #region XML-IO
        public static MapParameter GetInstance(XElement element)
        {
            MapParameter instance = new MapParameter();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "MapViewUISize", this.MapViewUISize);
            element.SetAttributeValue(ns + "MapViewUIMinShowSize", this.MapViewUIMinShowSize);
            // The attribute is left out when there is no margin, and SetValuesFromXElement leaves
            // MapMargin null when it finds no attribute, so null survives a write-then-read
            // unchanged.
            if (this.MapMargin != null)
            {
                element.SetAttributeValue(ns + "MapMargin", this.MapMargin.Value);
            }

            element.SetAttributeValue(ns + "UseOffsetToMapRestricted", this.UseOffsetToMapRestricted);
            element.SetAttributeValue(ns + "IsMapObjectiveLensVisible", this.IsMapObjectiveLensVisible);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // These two casts to non-nullable int throw if the attribute is missing, so unlike the
            // other members both sizes are required on read.
            this.MapViewUISize = (int)element.Attribute(ns + "MapViewUISize");
            this.MapViewUIMinShowSize = (int)element.Attribute(ns + "MapViewUIMinShowSize");
            var mapMarginAttr = element.Attribute(ns + "MapMargin");
            if (mapMarginAttr != null)
            {
                this.MapMargin = (double)mapMarginAttr;
            }

            var useOffsetToMapRestrictedAttr = element.Attribute(ns + "UseOffsetToMapRestricted");
            // A missing attribute gives the same value as the field initialiser. For example, an
            // element carrying only the two size attributes yields UseOffsetToMapRestricted true,
            // IsMapObjectiveLensVisible false and MapMargin null.
            this.UseOffsetToMapRestricted = useOffsetToMapRestrictedAttr != null ? (bool)useOffsetToMapRestrictedAttr : true;

            var isMapObjectiveLensVisibleAttr = element.Attribute(ns + "IsMapObjectiveLensVisible");
            this.IsMapObjectiveLensVisible = isMapObjectiveLensVisibleAttr != null ? (bool)isMapObjectiveLensVisibleAttr : false;
        }
        #endregion

        /// <summary>
        /// 初期値生成
        /// </summary>
        /// <returns></returns>
        public static MapParameter GenDefault()
        {
            // Only the two sizes are set here. MapMargin stays null and the flags keep their
            // initialisers (true and false), so GetElement on this default writes four attributes
            // and no MapMargin.
            return new MapParameter()
            {
                MapViewUISize = 1600, //UseMapFileとセットにしたので意味を為していない値
                MapViewUIMinShowSize = 400, //UseMapFileとセットにしたので意味を為していない値
            };
        }

        public object Clone()
        {
            // Every field is an int, a bool or a nullable double, so the member copy shares no
            // mutable object with the original.
            return this.MemberwiseClone();
        }
    }
}
