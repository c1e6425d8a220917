/*
 * Describes the limits that a trimming mechanism places on stitching parameters: optionally fixed
 * values for the two stitching flags, and upper bounds for NaX and NaY. CheckTrimmingParameter
 * reports whether a StitchParameter already fits these limits, and ChangeTrimmingParameter forces
 * it into them. HasLimit tells whether either bound is below 100. The limits round-trip through an
 * XML element whose name the caller supplies.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// トリミング機構でのパラメータ制限
    /// </summary>
    public class TrimmingParameterLimit
    {
        private bool? isStitch;
        private bool? isWritingStitchedImage;
        /// <summary>
        /// 100 is the unrestricted bound: it is the threshold HasLimit compares against and the
        /// value GenDefaultOfGeometryCorrection sets.
        /// </summary>
        private decimal maxNaX = 100;
        private decimal maxNaY = 100;

        /// <summary>
        /// タイリングの固定値（nullなら制限なし）
        /// </summary>
        public bool? IsStitch
        {
            get
            {
                return isStitch;
            }
            set
            {
                isStitch = value;
            }
        }

        /// <summary>
        /// タイリング画像出力の固定値（nullなら制限なし）
        /// </summary>
        public bool? IsWritingStitchedImage
        {
            get
            {
                return isWritingStitchedImage;
            }
            set
            {
                isWritingStitchedImage = value;
            }
        }
        /// <summary>
        /// NaXの上限
        /// </summary>
        public decimal MaxNaX
        {
            get
            {
                return maxNaX;
            }
            set
            {
                maxNaX = value;
            }
        }
        /// <summary>
        /// NaYの上限
        /// </summary>
        public decimal MaxNaY
        {
            get
            {
                return maxNaY;
            }
            set
            {
                maxNaY = value;
            }
        }
        /// <summary>
        /// パラメータが制限内かどうかを判定する
        /// </summary>
        /// <param name="stitchParameter"></param>
        /// <returns></returns>
        public bool CheckTrimmingParameter(StitchParameter stitchParameter)
        {
            //トリミング機構でパラメータ変更不可だった場合は異常ではなく正常と判定する。
            if (((this.IsStitch == null) || (stitchParameter.IsStitchEnabled == this.IsStitch.Value))
                && ((this.IsWritingStitchedImage == null) || (stitchParameter.IsWritingStitchedImageEnabled == this.IsWritingStitchedImage.Value))
                && (stitchParameter.NaX <= this.MaxNaX)
                && (stitchParameter.NaY <= this.MaxNaY))
            {
                // All four conditions must hold. For example, with IsStitch true and MaxNaX 5, a
                // parameter with IsStitchEnabled true and NaX 5 passes, while NaX 6 or
                // IsStitchEnabled false returns false; a null flag accepts either value.
                return true;
            }

            return false;
        }


        /// <summary>
        /// 制限に合わせてパラメータを変更する
        /// </summary>
        /// <param name="stitchParameter"></param>
        public void ChangeTrimmingParameter(ref StitchParameter stitchParameter)
        {
            // Each fixed flag overwrites the parameter's value, and each bound clamps only from
            // above: with MaxNaX 5, an NaX of 8 becomes 5 and an NaX of 3 is left alone. Because
            // the parameter is passed by ref, the changes reach the caller's variable.
            if (this.IsStitch != null)
            {
                stitchParameter.IsStitchEnabled = this.IsStitch.Value;
            }

            if (this.IsWritingStitchedImage != null)
            {
                stitchParameter.IsWritingStitchedImageEnabled = this.IsWritingStitchedImage.Value;
            }

            if (stitchParameter.NaX > this.MaxNaX)
            {
                stitchParameter.NaX = this.MaxNaX;
            }

            if (stitchParameter.NaY > this.MaxNaY)
            {
                stitchParameter.NaY = this.MaxNaY;
            }
        }


        /// <summary>
        /// 制限設定があるかどうかのチェックを行うメソッド
        /// </summary>
        /// <returns></returns>
        public bool HasLimit()
        {
            // Only the NaX and NaY bounds count here, so a limit that fixes IsStitch or
            // IsWritingStitchedImage while both bounds stay at 100 returns false.
            return this.MaxNaX < 100 || this.MaxNaY < 100;
        }

        #region I/Oメソッド

        /// <summary>
        /// XMLファイルよりインスタンスを作成します。
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static TrimmingParameterLimit GetInstance(XElement element)
        {
            TrimmingParameterLimit param = new TrimmingParameterLimit();
            param.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return param;
        }

        /// <summary>
        /// XML要素を作る
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public XElement GetElement(string name)
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement result = new XElement(ns + name);
            // A null flag is left out of the XML, and the reader leaves it null when the attribute
            // is absent, so "no restriction" survives a round trip.
            if (this.IsStitch != null)
            {
                result.SetAttributeValue(ns + "IsStitch", this.IsStitch);
            }
            if (this.IsWritingStitchedImage != null)
            {
                result.SetAttributeValue(ns + "IsWritingStitchedImage", this.IsWritingStitchedImage);
            }
            result.SetAttributeValue(ns + "MaxNaX", this.MaxNaX);
            result.SetAttributeValue(ns + "MaxNaY", this.MaxNaY);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute attrIsStitch = element.Attribute(ns + "IsStitch");
            if (attrIsStitch != null)
            {
                this.IsStitch = (bool)attrIsStitch;
            }

            XAttribute attrIsWritingStitchedImage = element.Attribute(ns + "IsWritingStitchedImage");
            if (attrIsWritingStitchedImage != null)
            {
                this.IsWritingStitchedImage = (bool)attrIsWritingStitchedImage;
            }
            // Both bounds are required: a missing MaxNaX or MaxNaY attribute makes the decimal
            // cast throw ArgumentNullException.
            this.MaxNaX = (decimal)element.Attribute(ns + "MaxNaX");
            this.MaxNaY = (decimal)element.Attribute(ns + "MaxNaY");
        }
        #endregion

        /// <summary>
        /// インスタンスを生成
        /// </summary>
        /// <returns></returns>
        public static TrimmingParameterLimit GenDefaultOfGeometryCorrection()
        {
            // Both flags are null and both bounds are 100, so this limit restricts nothing and
            // HasLimit returns false for it.
            TrimmingParameterLimit limit = new TrimmingParameterLimit()
            {
                IsStitch = null,
                IsWritingStitchedImage = null,
                MaxNaX = 100,
                MaxNaY = 100,
            };

            return limit;
        }
    }
}
