using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 連続取り込みの取り込み速度テーブルの1行（取り込み枚数とビニングで引く）
    /// </summary>
    [Serializable]
    public class SequentialAcquisitionLimitParameter : ElementsConvertible
    {
        /// <summary>取り込み枚数</summary>
        public int AcquisitionCount { get; set; }

        /// <summary>ビニング</summary>
        public int Binning { get; set; }

        public static SequentialAcquisitionLimitParameter GetInstance(XElement element)
        {
            var result = new SequentialAcquisitionLimitParameter();
            // Missing attributes leave both values at 0.
            result.SetElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// 既定のテーブル（空：どの取り込みにも制限なし）
        /// </summary>
        public static List<SequentialAcquisitionLimitParameter> GenDefault()
        {
            // Each call returns a new list, so callers may add rows without changing any other
            // default.
            return new List<SequentialAcquisitionLimitParameter>();
        }
    }
}
