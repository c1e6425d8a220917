using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ガスミキサーの接続設定
    /// </summary>
    [Serializable]
    public class GasMixerParameter : ElementsConvertible
    {
        /// <summary>シリアル通信設定</summary>
        public SerialCommunication SerialCommunication { get; set; }

        public static GasMixerParameter GetInstance(XElement element)
        {
            // A missing SerialCommunication child leaves the property null, unlike the GenDefault
            // variants.
            var result = new GasMixerParameter();
            result.SetElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public static GasMixerParameter GenDefault()
        {
            // The default is the ICM variant. GenDefaultCQ gives the other serial settings.
            return GenDefaultICM();
        }

        public static GasMixerParameter GenDefaultICM()
        {
            return new GasMixerParameter() { SerialCommunication = SerialCommunication.GenDefaultICM() };
        }

        public static GasMixerParameter GenDefaultCQ()
        {
            return new GasMixerParameter() { SerialCommunication = SerialCommunication.GenDefaultCQ() };
        }
    }
}
