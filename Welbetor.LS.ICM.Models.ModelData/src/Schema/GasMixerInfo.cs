/*
 * Holds gas mixer retry and timing settings and converts the four numeric ones to and from a
 * GasMixerInfo element in the schema namespace. GetInstance fills a new object from an element,
 * and GetElement writes the same attribute names back. WarningDisplay is neither written nor read
 * here, so every instance keeps its initializer value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>ガス混合器設定情報</summary>
    [System.Serializable]
    public class GasMixerInfo : ElementsConvertible
    {
        /// <summary>リトライリセット回数</summary>
        public int RetryResetCount { get; set; } = 1;
        /// <summary>リトライリセット後、ステータスが定常になるシステムが想定する時間[秒]</summary>
        public int RetryResetWaitSeconds { get; set; } = 10;
        /// <summary>ステータスが定常状態になるシステムが想定する時間[分]</summary>
        public int StatusStableTimerMinutes { get; set; } = 30;
        /// <summary>濃度低下検知時間[秒]</summary>
        public int ConcentrationDecreaseDetectionSeconds { get; set; } = 30;
        /// <summary>警告表示</summary>
        [XmlIgnore]
        public BoolSettingItemBase WarningDisplay { get; set; } = new BoolSettingItemBase() {
            Attribute = new ItemAttr()
            {
                Caption = "GAS",
                Description = "Stuffy gas."
            }
        };

        /// <summary>XElementインスタンスを取得</summary>
        public static GasMixerInfo GetInstance(XElement element)
        {
            // Property initializers run first, but all four values are then overwritten from the
            // element, so the defaults (1, 10, 30, 30) do not survive a read.
            GasMixerInfo retobj = new GasMixerInfo();
            retobj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return retobj;
        }
        /// <summary>XElementオブジェクトを取得</summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retelem = new XElement(ns + "GasMixerInfo");
            retelem.SetAttributeValue(ns + "RetryResetCount", this.RetryResetCount);
            retelem.SetAttributeValue(ns + "RetryResetWaitSeconds", this.RetryResetWaitSeconds);
            retelem.SetAttributeValue(ns + "StatusStableTimerMinutes", this.StatusStableTimerMinutes);
            retelem.SetAttributeValue(ns + "ConcentrationDecreaseDetectionSeconds", this.ConcentrationDecreaseDetectionSeconds);
            return retelem;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each attribute is required: the int cast throws ArgumentNullException when it is
            // missing and FormatException when its text is not an integer.
            this.RetryResetCount = (int)element.Attribute(ns + "RetryResetCount");
            this.RetryResetWaitSeconds = (int)element.Attribute(ns + "RetryResetWaitSeconds");
            this.StatusStableTimerMinutes = (int)element.Attribute(ns + "StatusStableTimerMinutes");
            this.ConcentrationDecreaseDetectionSeconds = (int)element.Attribute(ns + "ConcentrationDecreaseDetectionSeconds");
        }
    }
}
