/*
 * Holds two decimal settings, a base display time in seconds and a per-channel ratio, and turns
 * them into the time an image stays shown for a given channel count. GetElement and GetInstance
 * write and read both values as required namespaced attributes. GenDefault sets the same values as
 * the field initializers. Unlike the other settings classes here, this one has no Clone method.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 逐次画像の表示タイミングに関する情報を定義する
    /// </summary>
    [Serializable]
    public class SequentialImageUpdateParameter
    {
        /// <summary>
        /// XMLの要素名
        /// </summary>
        public const string Element_Name = "SequentialImageUpdateParameter";

        /// <summary>
        /// 1chあたりの逐次画像更新最大時間[秒]
        /// </summary>
        private decimal maxUpdateViewSecond = Convert.ToDecimal(0.2);

        /// <summary>
        /// Chごとに逐次画像表示時間を伸ばす比率(ch×比率)
        /// </summary>
        private decimal imageCountRatio = Convert.ToDecimal(4);

        /// <summary>
        /// Both the field initializer and GenDefault set this to decimal 0.2 seconds, the time used
        /// when ch is 1.
        /// </summary>
        public decimal MaxUpdateViewSecond
        {
            get { return maxUpdateViewSecond; }
            set { maxUpdateViewSecond = value; }
        }

        public decimal ImageCountRatio
        {
            get { return imageCountRatio; }
            set { imageCountRatio = value; }
        }

        /// <summary>
        /// 現在表示中の画像が表示されなくなるまでの時間を算出する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public TimeSpan GetUpdateTimeSpan(int ch)
        {
            // The result is MaxUpdateViewSecond × (1 + (ch − 1) × ImageCountRatio). With the
            // defaults of 0.2 and 4, ch = 1 gives 0.2 s, and ch = 3 gives 0.2 + 0.2 × 2 × 4 = 1.8
            // s.
            decimal updateNextImageSec =
                MaxUpdateViewSecond + (MaxUpdateViewSecond * (ch - 1) * ImageCountRatio);
            // A negative time is clamped to zero. With the defaults, ch = 0 gives 0.2 − 0.8 =
            // −0.6, which becomes 0.
            if (updateNextImageSec < 0)
            {
                updateNextImageSec = 0;
            }

            // The decimal is converted to double because TimeSpan.FromSeconds takes a double.
            return TimeSpan.FromSeconds((double) updateNextImageSec);
        }

        /// <summary>
        /// XMLのElementから値を復元する
        /// </summary>
        /// <param name="element">XMLのElement</param>
        /// <returns></returns>
        public static SequentialImageUpdateParameter GetInstance(XElement element)
        {
            SequentialImageUpdateParameter sequentialImageUpdateParameter = new SequentialImageUpdateParameter();
            sequentialImageUpdateParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return sequentialImageUpdateParameter;
        }

        /// <summary>
        /// XMLElementを取得する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "MaxUpdateViewSecond", MaxUpdateViewSecond);
            element.SetAttributeValue(ns + "ImageCountRatio", ImageCountRatio);
            return element;
        }

        /// <summary>
        /// XAttribute, XElementから値をセットする
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required; the explicit decimal conversion throws if either is
            // missing or is not an invariant number.
            MaxUpdateViewSecond = (decimal) element.Attribute(ns + "MaxUpdateViewSecond");
            ImageCountRatio = (decimal) element.Attribute(ns + "ImageCountRatio");
        }

        /// <summary>
        /// 初期値を生成する
        /// </summary>
        /// <returns></returns>
        public static SequentialImageUpdateParameter GenDefault()
        {
            // These match the field initializers, so a default instance and a newly constructed
            // one hold the same values.
            SequentialImageUpdateParameter imageUpdateTimingParameter = new SequentialImageUpdateParameter
            {
                MaxUpdateViewSecond = Convert.ToDecimal(0.2),
                ImageCountRatio = Convert.ToDecimal(4)
            };

            return imageUpdateTimingParameter;
        }
    }
}
