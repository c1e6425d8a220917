/*
 * Holds how a channel is displayed: visibility, automatic-contrast flag, contrast range, bit depth
 * and colour. It also holds two lookup tables, Gray8LUT and ColorLUT, that live in memory only.
 * Changing either contrast bound drops both tables, so whatever uses them must rebuild them after
 * such a change. GetElement and GetInstance write and read the persisted values as attributes,
 * with Color converted to and from text through ColorConverter.
 */
using System;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 表示設定を保持するクラス
    /// </summary>
    //ブロック書き込みのためのアトリビュート
    [Serializable()]
    public class ViewSetting : ICloneable
    {

        #region X書き込みのためのメンバ
        public  const string Element_Name = "ViewSetting";

        //フラグ
        private bool isVisible = true;

        ///<summary>コントラスト自動調整モード</summary>
        private bool isAuto;

        ///<summary>コントラスト最小値</summary>
        private int minContrast;

        ///<summary>コントラスト最大値</summary>
        private int maxContrast = 65535;

        /// <summary>
        /// LUT(ルックアップテーブル)に使用する輝度値(表示品質)
        /// </summary>
        private int bitDepth;

        ///<summary>カラー</summary>
        private Color color;


        #endregion    

        #region コンストラクタ
        public ViewSetting()
        {

        }
        /// <summary>
        /// Copies the persisted values only. The lookup tables start null, and the contrast setters
        /// clear them anyway.
        /// </summary>
        public ViewSetting(ViewSetting source)
        {
            this.IsAuto = source.IsAuto;
            this.IsVisible = source.IsVisible;
            this.MinContrast = source.MinContrast;
            this.MaxContrast = source.MaxContrast;
            this.BitDepth = source.BitDepth;
            this.Color = source.Color;
        }
        #endregion

        #region プロパティ

        public bool IsVisible
        {
            set { this.isVisible = value; }
            get { return this.isVisible; }

        }
        public bool IsAuto
        {
            set { this.isAuto = value; }
            get { return isAuto; }
        }

        /// <summary>
        /// Assigning the bound clears both tables every time, even when the value is unchanged;
        /// MaxContrast behaves the same way.
        /// </summary>
        public int MinContrast
        {
            set
            {
                this.minContrast = value;
                this.Gray8LUT = null;
                this.ColorLUT = null;
            }
            get { return minContrast; }
        }

        public int MaxContrast
        {
            set
            {
                this.maxContrast = value;
                this.Gray8LUT = null;
                this.ColorLUT = null;
            }
            get { return this.maxContrast; }
        }

        /// <summary>
        /// LUT(ルックアップテーブル)に使用する輝度値(表示品質)
        /// </summary>
        public int BitDepth
        {
            set { this.bitDepth = value; }
            get { return this.bitDepth; }
        }

        public Color Color
        {
            set { this.color = value; }
            get { return this.color; }
        }
       
        /// <summary>
        /// 8BIT表示用のルックアップテーブル
        /// </summary>
        [XmlIgnore]
        public byte[] Gray8LUT;

        [XmlIgnore]
        public uint[] ColorLUT { set; get; }
        #endregion

        #region publicメソッド
        public static ViewSetting GetInstance(XElement element)
        {
            ViewSetting ret = new ViewSetting();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            //ColorConverterでシリアライズしないとxamlタグが付与されてしまう
            ColorConverter conv = new ColorConverter();
            
            this.SetValuesToXElement(element, ns);

            return element;
        }


        /// <summary>
        /// Color is written with ColorConverter.ConvertToString and read back with
        /// ColorConverter.ConvertFromString, so the two conversions must stay paired.
        /// </summary>
        protected void SetValuesToXElement(XElement element, XNamespace ns)
        {
            ColorConverter conv = new ColorConverter();
            element.SetAttributeValue(ns + "IsAuto", IsAuto);
            element.SetAttributeValue(ns + "MinContrast", this.MinContrast);
            element.SetAttributeValue(ns + "MaxContrast", this.MaxContrast);

            element.SetAttributeValue(ns + "BitDepth", this.BitDepth);
            element.SetAttributeValue(ns + "Color", conv.ConvertToString(this.Color));

            element.SetAttributeValue(ns + "IsVisible", IsVisible);
        }


        /// <summary>
        /// BitDepth is read before the contrast bounds because the MaxContrast fallback depends on
        /// it. IsAuto, BitDepth and IsVisible must be present, or their explicit casts throw.
        /// </summary>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.IsAuto = (bool)element.Attribute(ns + "IsAuto");
            this.BitDepth = (int)element.Attribute(ns + "BitDepth");

            XAttribute atMin = element.Attribute(ns + "MinContrast");
            if (atMin != null) this.MinContrast = (int)atMin;
            else this.MinContrast = 0;

            XAttribute atMax = element.Attribute(ns + "MaxContrast");
            // Without MaxContrast, the upper bound becomes the largest value that BitDepth bits
            // can hold: BitDepth 12 gives 2^12 - 1 = 4095, and BitDepth 16 gives 65535, the
            // field's initial value.
            if (atMax != null) this.MaxContrast = (int)atMax;
            else this.MaxContrast = ((int)Math.Pow(2, BitDepth)) - 1;

            Color = (Color)ColorConverter.ConvertFromString((string)element.Attribute(ns + "Color"));
            IsVisible = (bool)element.Attribute(ns + "IsVisible");
        }

        /// <summary>
        /// Shallow copy: the copy shares the same Gray8LUT and ColorLUT arrays until either
        /// instance changes a contrast bound and clears its own references.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region Memberメソッド
        #endregion
    }
}
