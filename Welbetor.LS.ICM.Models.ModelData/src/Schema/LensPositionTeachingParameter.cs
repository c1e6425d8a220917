using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// レンズ位置ティーチングの設定
    /// </summary>
    [Serializable]
    public class LensPositionTeachingParameter : ElementsConvertible
    {
        /// <summary>ステージ底面のZ位置[mm]</summary>
        public decimal StageBottomZPosition { get; set; }

        public static LensPositionTeachingParameter GetInstance(XElement element)
        {
            var result = new LensPositionTeachingParameter();
            // An absent attribute leaves StageBottomZPosition at 0. The decimal is read with
            // invariant culture, e.g. "12.5".
            result.SetElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public static LensPositionTeachingParameter GenDefault()
        {
            // All three defaults are identical: StageBottomZPosition is 0 mm.
            return new LensPositionTeachingParameter();
        }

        public static LensPositionTeachingParameter GenDefaultCQV()
        {
            return new LensPositionTeachingParameter();
        }

        public static LensPositionTeachingParameter GenDefaultCV1000()
        {
            return new LensPositionTeachingParameter();
        }
    }
}
