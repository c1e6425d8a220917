using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 簡易診断の設定（SystemSettingの SimpleDiagnosisParameter 要素）
    /// </summary>
    [Serializable]
    public class SimpleDiagnosisParameter : ElementsConvertible
    {
        public static SimpleDiagnosisParameter GetInstance(XElement element)
        {
            var result = new SimpleDiagnosisParameter();
            // With no properties, reading changes nothing, and a null element also yields a
            // default instance.
            result.SetElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public static SimpleDiagnosisParameter GenDefault()
        {
            return new SimpleDiagnosisParameter();
        }
    }
}
