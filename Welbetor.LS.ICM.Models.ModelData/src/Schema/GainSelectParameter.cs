/*
 * Stores a preset gain choice as a numeric index, a text value or both. It exposes that choice
 * through IGainParameter and reads or writes it as the GainIndex and GainText attributes of an
 * element supplied by the caller.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// プリセット利用時にの条件選択値。
    /// SS2000カメラのみ有効。それ以外はNULL。
    /// </summary>
    [Serializable]
    public class GainSelectParameter : IGainParameter, ICloneable
    {
        #region プロパティー

        /// <summary>
        /// SS2000の場合にカメラにから与えられた条件への参照インデックスを取得または設定します。
        /// </summary>
        public Int32? Index
        {
            get;
            set;
        }
        /// <summary>
        /// 単独で示された条件を示す値を取得または設定します。値はIndexと排他になります。
        /// </summary>
        public String Text
        {
            get;
            set;
        }

        #endregion

        #region IGainParameter メンバー

        public object Gain
        {
            get
            {
                // Index wins when both are set: Index 3 with Text "High" yields the boxed int 3.
                // Text is returned only when Index is null, and may itself be null.
                return this.Index != null ? (object)this.Index : this.Text;
            }
        }

        #endregion

        #region インスタンスロジック

        internal static GainSelectParameter GetInstance(XElement element)
        {
            XNamespace ns = ICMSchemaUtil.NS;

            var textAttr = element.Attribute(ns + "GainText");

            var indexAttr = element.Attribute(ns + "GainIndex");

            // Returns null when the element has neither GainIndex nor GainText; otherwise it sets
            // whichever attributes are present and leaves the other member null.
            if (textAttr != null || indexAttr != null)
            {
                var param = new GainSelectParameter();

                param.Text = textAttr != null ? (String)textAttr : null;

                param.Index = indexAttr != null ? (Int32?)indexAttr : null;

                return param;
            }
            else
                return null;
        }

        internal void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // GainIndex is written only when Index has a value. GainText is always passed, and
            // SetAttributeValue with null removes the attribute, so a null Text leaves no
            // GainText.
            if (this.Index != null)
            {
                element.SetAttributeValue(ns + "GainIndex", this.Index);
            }

            element.SetAttributeValue(ns + "GainText", this.Text);
        }

        #endregion

        public object Clone()
        {
            // Both members are a nullable int and a string, neither changeable in place, so a
            // memberwise copy is independent.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The gain is chosen by its Index, which the camera takes as the gain value.
        /// </summary>
        public CameraParameter.ECameraGainType Type
        {
            get { return CameraParameter.ECameraGainType.Index; }
        }

        public string Unit
        {
            get { return String.Empty; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public int Value
        {
            get
            {
                // Both accessors throw NotSupportedException, and XmlIgnore keeps XmlSerializer
                // away from this property.
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string Caption
        {
            get { return "Gain"; }
        }

        public override string ToString()
        {
            // Text takes precedence here, unlike Gain; with both null the result is the empty
            // string from a null Int32?.
            var str = this.Text;
            if(str == null)
                str = this.Index.ToString();
            return str;
        }
    }
}
