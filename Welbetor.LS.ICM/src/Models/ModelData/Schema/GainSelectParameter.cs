/*
 * Gain setting of the index/text kind: the gain is chosen by an index, a text label, or both, and
 * is stored as GainIndex and GainText attributes on the owning camera element. GetInstance returns
 * null when neither attribute exists, which lets CameraSetting fall back to another gain type.
 * Through the IGainParameter members it reports the Index gain type and an empty unit, and refuses
 * the numeric Value.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// インデックス・テキスト型
    /// </summary>
    [Serializable()]
    public class GainSelectParameter : IGainParameter, ICloneable
    {
        #region プロパティ
        /// <summary>
        /// ゲイン設定番号
        /// </summary>
        public int? Index
        {
            get { return this.index; }
            set { this.index = value; }
        }

        /// <summary>
        /// ゲインテキスト
        /// </summary>        
        public string Text 
        {
            get { return this.text; }
            set { this.text = value; }
        }
        #endregion


        #region interface

        /// <summary>
        /// Prefers the index: with Index 3 and Text "High" this returns the boxed 3. Only when
        /// Index is null does it return Text, which may itself be null.
        /// </summary>
        public object Gain
        {
            get
            {
                if (this.Index.HasValue)
                {
                    return this.Index;
                }
                return this.Text;
            }
        }
        #endregion

        #region publicメソッド

        /// <remarks>インデックス・テキスト型の値が存在しないならnullを返す</remarks>
        internal static GainSelectParameter GetInstance(XElement element)
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XAttribute atIndexType = element.Attribute(ns + "GainText");
            XAttribute atPercentType = element.Attribute(ns + "GainIndex");

            // Either attribute alone is enough, and the property for the missing one stays null. A
            // present GainIndex must hold an integer or the cast throws.
            if (atIndexType != null || atPercentType != null)
            {
                GainSelectParameter ret = new GainSelectParameter();
                ret.Text = atIndexType != null ? (string)atIndexType : null;
                ret.Index = atPercentType != null ? (int?)(int)atPercentType : null;

                return ret;
            }

            return null;
        }

        /// <summary>
        /// GainIndex is written only when Index has a value. GainText is always passed, so a null
        /// Text removes any existing GainText attribute on the element.
        /// </summary>
        internal void SetValuesToXElement(XElement element, XNamespace ns)
        {
            if (this.Index.HasValue)
            {
                element.SetAttributeValue(ns + "GainIndex", this.Index);
            }
            element.SetAttributeValue(ns + "GainText", this.Text);
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region IGainParameter メンバ

        public ImageLib.ICaptureDevice.CameraParameter.ECameraGainType Type
        {
            get { return ImageLib.ICaptureDevice.CameraParameter.ECameraGainType.Index; }
        }

        public string Unit
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// ゲイン値
        /// </summary>   
        [System.Xml.Serialization.XmlIgnore]
        public int Value
        {
            // Throws NotSupportedException when read or written, so callers must check Type, which
            // is Index here, before touching Value.
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public string Caption
        {
            get { return "Gain"; }
        }
        #endregion


        /// <summary>
        /// ゲイン設定番号
        /// </summary>
        private int? index;

        /// <summary>
        /// ゲインテキスト
        /// </summary>
        private string text;
        /// <summary>
        /// Prefers Text over Index, the reverse of Gain. With both null, ToString on the empty
        /// nullable Index yields an empty string.
        /// </summary>
        public override string ToString()
        {
            string strRetVal;
            strRetVal = this.Text;
            if (strRetVal == null)
            {
                strRetVal = this.Index.ToString();
            }
            return strRetVal;
        }
    }
}
