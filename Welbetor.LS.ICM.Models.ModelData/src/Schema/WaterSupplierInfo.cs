/*
 * Holds the water supply settings: an air-bubble warning count, a leakage alarm switch, the
 * automatic supply interval and durations, and arrays of pump steps for supplying and draining. A
 * warning display item is kept out of XML serialization.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    using System;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using Welbetor.LS.ICM.Util;
    using Welbetor.LS.ICM.Models.ModelData.Primitive;


    public class WaterSupplierInfo : ElementsConvertible
    {
        public int AirBubbleWarningCount { get; set; } = 5;
        public bool ShowLiquidLeakageAlarm { get; set; } = true;
        public int AutoSupplyInterval { get; set; } = 14400;
        public int AutoSupplyDurationIncubator { get; set; } = 3;
        public int AutoSupplyDurationCollection { get; set; } = 3;
        /// <summary>
        /// Defaults to two steps, syringe then chamber. Each is routed WithBubbles, has PumpTime
        /// 30000 and has NoBubbles set.
        /// </summary>
        public WaterControlParameter[] SupplyParameters { get; set; } = new WaterControlParameter[]
        {
            new WaterControlParameter() { Unit = WaterControlUnitType.Syringe, Route = WaterControlUnitRouteMode.WithBubbles, PumpTime = 30000, NoBubbles = true },
            new WaterControlParameter() { Unit = WaterControlUnitType.Chamber, Route = WaterControlUnitRouteMode.WithBubbles, PumpTime = 30000, NoBubbles = true }
        };
        /// <summary>
        /// Defaults to eight steps that alternate syringe and chamber. The first four are routed
        /// WithBubbles and the last four WithoutBubbles, each with PumpTime 60000 and NoBubbles
        /// left at its default. Entries that look alike are still separate instances.
        /// </summary>
        public WaterControlParameter[] DrainageParameters { get; set; } = new WaterControlParameter[]
        {
            new WaterControlParameter() { Unit = WaterControlUnitType.Syringe, Route = WaterControlUnitRouteMode.WithBubbles, PumpTime = 60000 },
            new WaterControlParameter() { Unit = WaterControlUnitType.Chamber, Route = WaterControlUnitRouteMode.WithBubbles, PumpTime = 60000 },
            new WaterControlParameter() { Unit = WaterControlUnitType.Syringe, Route = WaterControlUnitRouteMode.WithBubbles, PumpTime = 60000 },
            new WaterControlParameter() { Unit = WaterControlUnitType.Chamber, Route = WaterControlUnitRouteMode.WithBubbles, PumpTime = 60000 },
            new WaterControlParameter() { Unit = WaterControlUnitType.Syringe, Route = WaterControlUnitRouteMode.WithoutBubbles, PumpTime = 60000 },
            new WaterControlParameter() { Unit = WaterControlUnitType.Chamber, Route = WaterControlUnitRouteMode.WithoutBubbles, PumpTime = 60000 },
            new WaterControlParameter() { Unit = WaterControlUnitType.Syringe, Route = WaterControlUnitRouteMode.WithoutBubbles, PumpTime = 60000 },
            new WaterControlParameter() { Unit = WaterControlUnitType.Chamber, Route = WaterControlUnitRouteMode.WithoutBubbles, PumpTime = 60000 }
        };
        /// <summary>
        /// XmlIgnore keeps this display item out of XmlSerializer input and output, so it is never
        /// written with the settings.
        /// </summary>
        [XmlIgnore]
        public BoolSettingItemBase WarningDisplay { get; set; } = new BoolSettingItemBase()
        {
            Attribute = new ItemAttr() { Caption = "WATER", Description = "Water buttle is empty." }
        };
    }
}
