/*
 * Describes limits on a StitchParameter: an optional forced stitch flag, an optional forced
 * image-writing flag, and upper bounds for the two trimming values. CheckTrimmingParameter tests a
 * StitchParameter against these limits, and ChangeTrimmingParameter rewrites one so that it meets
 * them. After ChangeTrimmingParameter, the check returns true for that object. The limits
 * round-trip through an element whose name the caller passes to GetElement, and the two flags are
 * written only when set.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// トリミングパラメーター制限
    /// トリミング(X)=MaxNaX、　トリミング(Y)=MaxNaYである。
    /// トリミングの最大値= 100で、トリミング値を越えた場合は以下とする。
    /// "エラーメッセージ＋処理を行わない")
    /// </summary>
    public class TrimmingParameterLimit
    {
        private bool? isStitch=null;
        private bool? isWritingStitchedImage=null;
        /// <summary>
        /// 100 applies when an instance is built without setting the bounds; SetValuesFromXElement
        /// always replaces these values.
        /// </summary>
        private decimal maxNaX= 100;
        private decimal maxNaY= 100;

        /// <summary>
        /// Stitchから使用可能か
        /// True=固定でStitchONのみ
        /// False＝固定でStitchOFFのみ
        /// null=上記制限なし
        /// </summary>
        public bool? IsStitch
        {
            get
            {
                return this.isStitch;
            }

            set
            {
                this.isStitch = value;
            }
        }

        /// <summary>
        /// Trim画像保存から使用可能か
        /// True=固定でTrim画像出力ONのみ
        /// False＝固定でTrim画像出力OFFのみ
        /// null=上記制限なし
        /// </summary>
        public bool? IsWritingStitchedImage
        {
            get
            {
                return this.isWritingStitchedImage;
            }

            set
            {
                this.isWritingStitchedImage = value;
            }
        }

        /// <summary>
        /// Trimming値(X)制限値
        /// </summary>
        public decimal MaxNaX
        {
            get
            {
                return this.maxNaX;
            }

            set
            {
                this.maxNaX = value;
            }
        }

        /// <summary>
        /// Trimming値(Y)制限値
        /// </summary>
        public decimal MaxNaY
        {
            get
            {
                return this.maxNaY;
            }

            set
            {
                this.maxNaY = value;
            }
        }

        /// <summary>
        /// TrimmingParameterが制限をみたしているか
        /// </summary>
        /// <param name="stitchParameter"></param>
        /// <returns>制限を満たしていればTrue</returns>
        public bool CheckTrimmingParameter(StitchParameter stitchParameter)
        {
            // Each nested level passes when its limit is unset or matches, and any mismatch drops
            // through to false. For example, with IsStitch true and MaxNaX 99, a parameter with
            // stitching on and NaX 100 fails at the bound check.
            if (!this.IsStitch.HasValue || stitchParameter.IsStitchEnabled == this.IsStitch.Value)
            {
                if (!this.IsWritingStitchedImage.HasValue || stitchParameter.IsWritingStitchedImageEnabled == this.IsWritingStitchedImage.Value)
                {
                    // Only upper bounds are checked: a value equal to the limit passes, and
                    // negative values are not rejected.
                    if (stitchParameter.NaX <= this.MaxNaX && stitchParameter.NaY <= this.MaxNaY)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// TrimmingParameter制限への値を変更する
        /// </summary>
        /// <param name="stitchParameter"></param>
        public void ChangeTrimmingParameter(ref StitchParameter stitchParameter)
        {
            // The passed object is changed in place. The reference itself is never reassigned, so
            // the caller's variable keeps pointing at the same instance.
            if (this.IsStitch.HasValue)
            {
                // 制限が値が指定されている場合は書き換える。
                stitchParameter.IsStitchEnabled = this.IsStitch.Value;
            }

            if (this.IsWritingStitchedImage.HasValue)
            {
                // 制限が値が指定されている場合は書き換える。
                stitchParameter.IsWritingStitchedImageEnabled = this.IsWritingStitchedImage.Value;
            }

            // For example, NaX 120 with MaxNaX 99 becomes 99, while NaX 50 is left alone.
            if (stitchParameter.NaX > this.MaxNaX)
            {
                // 制限値よりも大きければ最大値にする。
                stitchParameter.NaX = this.MaxNaX;
            }

            if (stitchParameter.NaY > this.MaxNaY)
            {
                // 制限値よりも大きければ最大値にする。
                stitchParameter.NaY = this.MaxNaY;
            }
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static TrimmingParameterLimit GetInstance(XElement element)
        {
            var value = new TrimmingParameterLimit();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement(string name)
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + name);

            // An unset flag writes no attribute, which the reader treats as no restriction.
            if (this.IsStitch.HasValue)
            {
                element.SetAttributeValue(ns + "IsStitch", this.IsStitch);
            }

            if (this.IsWritingStitchedImage.HasValue)
            {
                element.SetAttributeValue(ns + "IsWritingStitchedImage", this.IsWritingStitchedImage);
            }

            element.SetAttributeValue(ns + "MaxNaX", this.MaxNaX);
            element.SetAttributeValue(ns + "MaxNaY", this.MaxNaY);

            return element;
        }

        /// <summary>
        /// 要素から値設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            {
                // 無い場合もあるのでNULLチェックしておく。
                var attr = element.Attribute(ns + "IsStitch");
                if (attr != null)
                {
                    this.IsStitch = (bool)attr; // 無い場合もある。
                }
            }

            {
                // 無い場合もあるのでNULLチェックしておく。
                var attr = element.Attribute(ns + "IsWritingStitchedImage");
                if (attr != null)
                {
                    this.IsWritingStitchedImage = (bool)attr;
                }
            }

            // The bounds are required; a missing MaxNaX or MaxNaY makes the cast throw.
            this.MaxNaX = (decimal)element.Attribute(ns + "MaxNaX");
            this.MaxNaY = (decimal)element.Attribute(ns + "MaxNaY");
        }

        public static TrimmingParameterLimit GenDefaultOfGeometryCorrection()
        {
            // This limit forces stitching on, allows either writing choice and caps both trims at
            // 99. A StitchParameter.GenDefault object, with stitching on and trims of 99 and 99,
            // therefore passes the check.
            var ret = new TrimmingParameterLimit()
            {
                IsStitch = true,              // 幾何補正はStitch必須
                IsWritingStitchedImage = null,
                MaxNaX = 99,
                MaxNaY = 99,
            };

            return ret;
        }
    }
}
