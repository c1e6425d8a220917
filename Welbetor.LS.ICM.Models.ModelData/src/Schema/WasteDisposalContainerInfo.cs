/*
 * Tracks the waste container's fill count against a maximum and derives warning and error states
 * from those values. It also carries two display setting items, which are kept out of XML
 * serialization along with the derived flags.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    using Welbetor.LS.ICM.Util;
    using System.Xml.Serialization;
    using Welbetor.LS.ICM.Models.ModelData.Primitive;


    public class WasteDisposalContainerInfo : ElementsConvertible
    {
        public int MaxWasteCount { get; set; } = 400;
        public int WasteCount { get; set; }
        public decimal WarningRatio { get; set; } = 0.8m;
        [XmlIgnore]
        public bool Warning
        {
            // The comparison is done in decimal. With the defaults 400 and 0.8, the warning starts
            // at 320 items and the error at 400, so Error implies Warning whenever WarningRatio is
            // at most 1.
            get { return WasteCount >= MaxWasteCount * WarningRatio; }
        }
        [XmlIgnore]
        public bool Error
        {
            get { return WasteCount >= MaxWasteCount; }
        }

        [XmlIgnore]
        public BoolSettingItemBase Display { get; set; } = new BoolSettingItemBase()
        {
            Value = true,
            Default = true,
            Attribute = new ItemAttr() { Caption = "Trash Status" }
        };
        [XmlIgnore]
        public BoolSettingItemBase WarningDisplay { get; set; } = new BoolSettingItemBase()
        {
            Attribute = new ItemAttr() { Caption = "TRASHCAN", Description = "Trash can is almost full or not exist." }
        };
    }
}
