/*
 * Keeps the map view sizes and an optional margin, and converts them to and from a MapParameter
 * element in ICMSchemaUtil.NS. The two integer sizes are mandatory attributes, while MapMargin is
 * written and read only when present, so a null margin survives a save and load as null.
 * GetInstance and GetElement are the paired read and write paths, and Clone gives an independent
 * copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class MapParameter : ICloneable
    {
        public const string Element_Name = "MapParameter";

        private int mapViewUISize;
        private int mapViewUIMinShowSize;
        private double? mapMargin;

        /// <summary>
        /// マップの表示サイズ設定
        /// </summary>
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
        /// マップの表示サイズ設定の最小値
        /// </summary>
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
        /// マップの表示用のマージンの設定を変更したもの
        /// </summary>
        public double? MapMargin {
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
        /// インスタンス取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MapParameter GetInstance(XElement element)
        {
            var value = new MapParameter();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // Both sizes are always written, because SetValuesFromXElement requires them when
            // reading back.
            element.SetAttributeValue(ns + "MapViewUISize", this.MapViewUISize);
            element.SetAttributeValue(ns + "MapViewUIMinShowSize", this.MapViewUIMinShowSize);
            // A null margin produces no attribute at all, and the reader maps that absence back to
            // null.
            if (this.MapMargin.HasValue)
            {
                element.SetAttributeValue(ns + "MapMargin", this.MapMargin.Value);
            }

            return element;
        }

        /// <summary>
        /// 要素から値設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The (int) casts throw when the attribute is missing or is not an integer.
            this.MapViewUISize = (int) element.Attribute(ns + "MapViewUISize");
            this.MapViewUIMinShowSize = (int)element.Attribute(ns + "MapViewUIMinShowSize");

            {
                // An absent attribute leaves MapMargin at its initial null.
                var attr = element.Attribute(ns + "MapMargin");
                if (attr != null)
                {
                    this.MapMargin = (double)attr;
                }
            }

        }

        public static MapParameter GenDefault()
        {
            // MapMargin is left null, so a default object writes no MapMargin attribute. For
            // example, GetElement on the default yields only MapViewUISize="1600" and
            // MapViewUIMinShowSize="400".
            var ret = new MapParameter()
            {
                MapViewUISize = 1600,
                MapViewUIMinShowSize = 400,
            };

            return ret;
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every instance field is an int or a nullable double, so the memberwise copy shares
            // no object with the original, and changing the copy leaves the source untouched.
            return this.MemberwiseClone();
        }
    }
}
