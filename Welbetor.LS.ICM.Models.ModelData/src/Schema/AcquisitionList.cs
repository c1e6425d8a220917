/*
 * Defines acquisition settings objects that can be cloned, and, for most of them, written to and
 * read from XML in the ICMSchemaUtil.NS namespace. DPCParameter, PredictionAFParameter and
 * ImagingOption share one pattern: static GetInstance creates an instance holding its default
 * field values and then fills it from an XElement, and GetElement builds the matching element.
 * AcquisitionList and AcquisitionItem offer only cloning and a text form here, while
 * DPCMultiParameter relies on its ElementsConvertible base and is nested inside DPCParameter's
 * element. Clone methods give the copy its own nested lists and cloned parameter objects instead
 * of sharing the source's references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema {
    [Serializable]
    public class AcquisitionList : List<AcquisitionItem>, ICloneable {
        public const string Element_Name = "AcquisitionList";

        /// <summary>
        /// Each item is cloned through AcquisitionItem.Clone, so the new list holds no
        /// AcquisitionItem instance of this one; an empty list gives an empty clone.
        /// </summary>
        public object Clone() {
            var clone = new AcquisitionList();
            this.ForEach(item => clone.Add(item.Clone() as AcquisitionItem));
            return clone;
        }

        /// <summary>
        /// Joins the items' text forms with commas, e.g. two items give
        /// "[1:&lt;0,2&gt;],[2:&lt;1&gt;]"; an empty list gives an empty string.
        /// </summary>
        public override string ToString() {
            return string.Join(",", this) ?? "";
        }
    }

    [Serializable]
    public class AcquisitionItem : ElementsConvertible, ICloneable {
        public const string Element_Name = "AcquisitionItem";

        public int CurrentNumber;
        public List<int> ChannelNumberList;

        /// <summary>
        /// The channel numbers are copied into a new list so that edits to the clone's list do not
        /// reach this item; ChannelNumberList must be non-null, since ForEach is called on it.
        /// </summary>
        public object Clone() {
            var clone = new AcquisitionItem() { CurrentNumber = this.CurrentNumber, ChannelNumberList = new List<int>() };
            this.ChannelNumberList.ForEach(item => clone.ChannelNumberList.Add(item));
            return clone;
        }

        /// <summary>
        /// Formats as [CurrentNumber:&lt;channels&gt;], e.g. CurrentNumber 3 with channels 1 and 4
        /// gives "[3:&lt;1,4&gt;]".
        /// </summary>
        public override string ToString() {
            return $"[{this.CurrentNumber}:<{string.Join(",", this.ChannelNumberList)}>]";
        }
    }

    [Serializable]
    public class DPCMultiParameter : ElementsConvertible, ICloneable {

        /// <summary>
        /// A member-wise copy is complete here because every property is a decimal or int.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
        /// <summary>
        /// 正規化レベル
        /// </summary>
        public decimal NormalizeEnergy { get; set; } = 20000;
        /// <summary>
        /// グリッドサイズ
        /// </summary>
        public int GridSize { get; set; } = 50;
        /// <summary>
        /// Z幅
        /// </summary>
        public int ZStep { get; set; } = 1;
    }

    /// <summary>
    /// Defaults come from the private field initializers below (Filter "S", Alpha 3, Beta 10,
    /// ContrastAbsValue 1, Scale 14, Simple mode, DeltaZ 20), and GetInstance starts from them
    /// before reading the XML.
    /// </summary>
    [Serializable]
    public class DPCParameter : ICloneable {
        public const string Element_Name = "DPCParameter";


        public string Filter {
            get { return filter; }
            set { filter = value; }
        }

        public decimal Alpha {
            get { return alpha; }
            set { alpha = value; }
        }

        public decimal Beta {
            get { return beta; }
            set { beta = value; }
        }

        public decimal ContrastAbsValue {
            get { return contrastAbsValue; }
            set { contrastAbsValue = value; }
        }

        public int Scale {
            get { return scale; }
            set { scale = value; }
        }

        public DPCModeType DPCMode {
            get { return dpcMode; }
            set { dpcMode = value; }
        }

        public DPCMultiParameter DPCMultiParameter {
            get { return dpcMultiParameter; }
            set { dpcMultiParameter = value; }
        }

        public decimal DeltaZ {
            get { return deltaZ; }
            set { deltaZ = value; }
        }

        public static DPCParameter GetInstance(XElement element) {
            var inst = new DPCParameter();
            inst.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return inst;
        }

        /// <summary>
        /// Every scalar is written as an attribute; DPCMode is written by its enum name, which
        /// Enum.Parse in SetValuesFromXElement reads back.
        /// </summary>
        public XElement GetElement() {
            var ns = ICMSchemaUtil.NS;
            var e = new XElement(ns + Element_Name);
            e.SetAttributeValue(ns + "Filter", this.Filter);
            e.SetAttributeValue(ns + "Alpha", this.Alpha);
            e.SetAttributeValue(ns + "Beta", this.Beta);
            e.SetAttributeValue(ns + "ContrastAbsValue", this.ContrastAbsValue);
            e.SetAttributeValue(ns + "Scale", this.Scale);
            e.SetAttributeValue(ns + "DPCMode", this.DPCMode);
            // The multi-parameter child is written only in Multi mode, so in Simple mode the
            // values held in DPCMultiParameter are not saved.
            if(this.DPCMode == DPCModeType.Multi) {
                e.Add(this.DPCMultiParameter.GetElement(null));
            }
            e.SetAttributeValue(ns + "DeltaZ", this.DeltaZ);
            return e;
        }

        /// <summary>
        /// Every attribute except Filter must be present: the explicit XAttribute casts to decimal
        /// and int throw on a missing attribute, and reading Value of a missing DPCMode attribute
        /// fails too.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns) {
            var f = element.Attribute(ns + "Filter");
            // A missing Filter becomes an empty string, not the field default "S".
            this.Filter = f != null ? (string)f : string.Empty;
            this.Alpha = (decimal)element.Attribute(ns + "Alpha");
            this.Beta = (decimal)element.Attribute(ns + "Beta");
            this.ContrastAbsValue = (decimal)element.Attribute(ns + "ContrastAbsValue");
            this.Scale = (int)element.Attribute(ns + "Scale");
            this.DPCMode = (DPCModeType)Enum.Parse(typeof(DPCModeType), element.Attribute(ns + "DPCMode").Value);
            // The child is loaded into the instance made by the field initializer; without the
            // child that instance keeps NormalizeEnergy 20000, GridSize 50 and ZStep 1.
            var dPCMultiParameter = element.Element(ns + "DPCMultiParameter");
            if(dPCMultiParameter != null) {
                this.DPCMultiParameter.SetElement(dPCMultiParameter, null);
            }
            this.DeltaZ = (decimal)element.Attribute(ns + "DeltaZ");
        }

        private string filter = "S";
        private decimal alpha = 3;
        private decimal beta = 10;
        private decimal contrastAbsValue = 1;
        private int scale = 14;
        private DPCModeType dpcMode = DPCModeType.Simple;
        private DPCMultiParameter dpcMultiParameter = new DPCMultiParameter();
        private decimal deltaZ = 20;

        /// <summary>
        /// MemberwiseClone shares the DPCMultiParameter reference, so it is replaced with its own
        /// clone; a null member stays null.
        /// </summary>
        public object Clone() {
            var clone = MemberwiseClone() as DPCParameter;
            clone.DPCMultiParameter = this.DPCMultiParameter?.Clone() as DPCMultiParameter;
            return clone;
        }
    }

    [Serializable]
    public class PredictionAFParameter : ICloneable {
        public const string Element_Name = "PredictionAFParameter";
        private bool isAutoWellSelection;
        private Wells predictionWells;

        public bool IsAutoWellSelection {
            get { return isAutoWellSelection; }
            set { isAutoWellSelection = value; }
        }

        public Wells PredictionWells {
            get { return predictionWells; }
            set { predictionWells = value; }
        }
        public static PredictionAFParameter GetInstance(XElement element) {
            var inst = new PredictionAFParameter();
            inst.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return inst;
        }

        /// <summary>
        /// PredictionWells is written only when isSavePredictionWells is true and must then be
        /// non-null; GetInstance restores it only when a Wells child exists, otherwise it stays
        /// null.
        /// </summary>
        public XElement GetElement(bool isSavePredictionWells) {
            var ns = ICMSchemaUtil.NS;
            var e = new XElement(ns + Element_Name);
            e.SetAttributeValue(ns + "IsAutoWellSelection", this.IsAutoWellSelection);
            if(isSavePredictionWells)
                e.Add(this.PredictionWells.GetElement(false));
            return e;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns) {
            // The attribute is required, because the explicit bool cast throws when it is missing.
            this.IsAutoWellSelection = (bool)element.Attribute(ns + "IsAutoWellSelection");
            var w = element.Element(ns + "Wells");
            if(w != null) {
                this.PredictionWells = Wells.GetInstance(w);
            }
        }

        /// <summary>
        /// Auto well selection on, with PredictionWells left null.
        /// </summary>
        public static PredictionAFParameter GenDefault() {
            return new PredictionAFParameter() {
                IsAutoWellSelection = true
            };
        }

        /// <summary>
        /// The Wells object is cloned instead of shared; null stays null.
        /// </summary>
        public object Clone() {
            var clone = MemberwiseClone() as PredictionAFParameter;
            clone.PredictionWells = this.PredictionWells == null ? null : this.PredictionWells.Clone() as Wells;
            return clone;
        }
    }

    [Serializable]
    public class ImagingOption : ICloneable {
        public const string Element_Name = "ImagingOption";
        private EPriorityMode priorityMode;
        public EPriorityMode PriorityMode {
            get { return priorityMode; }
            set { priorityMode = value; }
        }

        public override string ToString() {
            return PriorityMode.ToString();
        }

        public static ImagingOption GetInstance(XElement element) {
            var inst = new ImagingOption();
            inst.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return inst;
        }

        /// <summary>
        /// Unlike the other classes here, PriorityMode is stored as the text of a child element,
        /// holding the enum name, not as an attribute.
        /// </summary>
        public XElement GetElement() {
            var ns = ICMSchemaUtil.NS;
            var e = new XElement(ns + Element_Name);
            e.Add(new XElement(ns + "PriorityMode", PriorityMode));
            return e;
        }

        /// <summary>
        /// The PriorityMode child is required: Element returns null when it is missing, and reading
        /// Value then fails.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns) {
            this.PriorityMode = (EPriorityMode)Enum.Parse(typeof(EPriorityMode), element.Element(ns + "PriorityMode").Value);
        }

        /// <summary>
        /// A plain new ImagingOption() leaves PriorityMode at the enum's zero value, so this is
        /// where ZStakingPriority is chosen.
        /// </summary>
        public static ImagingOption GenDefault() {
            return new ImagingOption() {
                PriorityMode = EPriorityMode.ZStakingPriority    //デフォルトはZ分割
            };
        }

        /// <summary>
        /// A member-wise copy is complete because the only field is an enum.
        /// </summary>
        public object Clone() {
            var clone = MemberwiseClone() as ImagingOption;
            return clone;
        }
    }
}
