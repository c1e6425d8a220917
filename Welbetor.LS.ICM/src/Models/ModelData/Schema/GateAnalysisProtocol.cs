/*
 * Keeps a versioned list of gate settings and maps it to and from XML in the ICMSchemaUtil.NS
 * namespace. On reading, GateAnalysisProtocol walks the children of its GateSettingList element
 * and sends each one, by element name, to the QuadScatterGateSetting or RectScatterGateSetting
 * factory. On writing, it calls each item's virtual GetElement, so each subclass writes its own
 * element. GateSetting supplies the shared name, input and output-name fields, the child parsing
 * both subclasses reuse, and SetCloneData, which every Clone uses to give the copy its own
 * output-name list.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class GateAnalysisProtocol : ICloneable
    {
        /// <summary>
        /// The constructor stores this in StructVersion, so a new protocol reports 1.0 until
        /// reading from XML replaces it with the file's value.
        /// </summary>
        public const string Struct_Version = "1.0";

        public const string Element_Name = "GateAnalysisProtocol";
        public const string FilterSettingList_Element_Name = "FilterSettingList";
        public const string GateSettingList_Element_Name = "GateSettingList";

        string structVersion;
        /// <summary>
        /// Starts as an empty list, so a new protocol can be written out and GetGateNameList can
        /// iterate it. The setter can still assign null.
        /// </summary>
        List<GateSetting> gateSettingList = new List<GateSetting>();

        public GateAnalysisProtocol()
        {
            StructVersion = Struct_Version;
        }

        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        public List<GateSetting> GateSettingList
        {
            get { return this.gateSettingList; }
            set { this.gateSettingList = value; }
        }

        public List<string> GetGateNameList()
        {
            var list = new List<string>();
            // "ALL" always comes first, then every output name of every gate in list order, with
            // duplicates kept. For example, gates with outputs [A, B] and [C] give [ALL, A, B, C].
            list.Add("ALL");
            foreach (var item in this.GateSettingList)
            {
                foreach (var name in item.OutputNames)
                {
                    list.Add(name);
                }
            }
            return list;
        }

        public static GateAnalysisProtocol GetInstance(XElement element)
        {
            var p = new GateAnalysisProtocol();
            p.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return p;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);
            this.SetValuesToXElement(element, ns);
            return element;
        }

        void SetValuesToXElement(XElement element, XNamespace ns)
        {
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            element.Add(this.GetElementGateSettingList());
        }

        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string cast gives null when the attribute is absent, overwriting the
            // constructor's "1.0". The value is not compared with Struct_Version here.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // element.Element returns null when there is no GateSettingList child, and
            // GetInstanceGateSettingList then throws NullReferenceException on it, so that child
            // is required.
            this.GateSettingList = GetInstanceGateSettingList(element.Element(ns + GateSettingList_Element_Name));
        }

        XElement GetElementGateSettingList()
        {
            XElement result = new XElement(ICMSchemaUtil.NS + GateSettingList_Element_Name);
            for (int i = 0; i < this.GateSettingList.Count; i++)
            {
                result.Add(this.GateSettingList[i].GetElement());
            }
            return result;
        }

        static List<GateSetting> GetInstanceGateSettingList(XElement element)
        {
            var list = new List<GateSetting>();
            // Children are matched by exact namespaced name, and only the two scatter types are
            // recognized. A plain GateSetting element, or any other name, is skipped without
            // error, so only Quad and Rect items survive a save and reload.
            foreach (XElement e in element.Elements())
            {
                if (e.Name == ICMSchemaUtil.NS + QuadScatterGateSetting.Element_Name)
                {
                    list.Add(QuadScatterGateSetting.GetInstance(e));
                }
                if (e.Name == ICMSchemaUtil.NS + RectScatterGateSetting.Element_Name)
                {
                    list.Add(RectScatterGateSetting.GetInstance(e));
                }
            }
            return list;
        }

        public static GateAnalysisProtocol Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        public void Save(string path)
        {
            ICMSchemaUtil.Save(path, this.GetElement());
        }
        public object Clone()
        {
            // MemberwiseClone carries StructVersion across. The list is then replaced so the copy
            // does not share it with the original. Each item is copied through its virtual Clone,
            // which keeps its runtime subclass. If the list is null, the copy's list stays null.
            GateAnalysisProtocol work = this.MemberwiseClone() as GateAnalysisProtocol;
            if (this.GateSettingList != null)
            {
                work.GateSettingList = new List<GateSetting>();
                foreach (GateSetting item in this.GateSettingList)
                {
                    work.GateSettingList.Add(item.Clone() as GateSetting);
                }
            }
            return work;
        }

    }

    /// <summary>
    /// Carries no data: GetElement emits an empty FilterSetting element and reading ignores the
    /// element's content, so a memberwise Clone is a complete copy.
    /// </summary>
    [Serializable]
    public class FilterSetting : ICloneable
    {
        public const string Element_Name = "FilterSetting";

        public static FilterSetting GetInstance(XElement element)
        {
            var p = new FilterSetting();
            p.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return p;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            return element;
        }

        void SetValuesFromXElement(XElement element, XNamespace ns)
        { }

        #region ICloneable メンバー

        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
    }

    /// <summary>
    /// Base gate record. Name and InputName are stored as attributes and OutputNames as repeated
    /// OutputName child elements. Percent and Count exist only in memory: Clone copies them, but no
    /// GetElement here writes them.
    /// </summary>
    [Serializable]
    public class GateSetting : ICloneable
    {
        public const string Element_Name = "GateSetting";

        string name;
        double percent;
        int count;
        string inputName;
        /// <summary>
        /// Starts empty rather than null, so GetElement and the reader's Add calls work on a fresh
        /// instance.
        /// </summary>
        List<string> outputNames = new List<string>();

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// XmlIgnore affects only XmlSerializer; the hand-written XML methods in this file leave
        /// out Percent and Count anyway.
        /// </summary>
        [XmlIgnore]
        public double Percent
        {
            get { return this.percent; }
            set { this.percent = value; }
        }

        [XmlIgnore]
        public int Count
        {
            get { return this.count; }
            set { this.count = value; }
        }

        public string InputName
        {
            get { return this.inputName; }
            set { this.inputName = value; }
        }

        public List<string> OutputNames
        {
            get { return this.outputNames; }
            set { this.outputNames = value; }
        }

        public static GateSetting GetInstance(XElement element)
        {
            var p = new GateSetting();
            p.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return p;
        }

        public virtual XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            for (int i = 0; i < this.OutputNames.Count; i++)
            {
                var output = new XElement(ns + "OutputName");
                output.Value = this.OutputNames[i];
                element.Add(output);
            }
            element.SetAttributeValue(ns + "InputName", this.InputName);
            element.SetAttributeValue(ns + "Name", this.Name);
            return element;
        }

        protected virtual void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string casts give null for a missing Name or InputName attribute instead of
            // throwing.
            this.Name = (string)element.Attribute(ns + "Name");
            this.InputName = (string)element.Attribute(ns + "InputName");

            // Every child element, whatever its name, is taken as an output name, using its Value
            // (all descendant text joined). Values are appended, so this relies on a fresh
            // instance, as GetInstance provides.
            foreach (var item in element.Elements())
            {
                this.OutputNames.Add(item.Value);
            }
        }

        /// <summary>
        /// Reads only the base fields and does not check the element name, so loading a
        /// scatter-gate file through this method drops its member paths and values.
        /// </summary>
        public static GateSetting Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        public void Save(string path)
        {
            // GetElement is virtual, so saving a subclass instance writes the subclass element
            // with its extra attributes.
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        #region ICloneable メンバー

        public virtual object Clone()
        {
            // The copy starts from a fresh object, so when the source's OutputNames is null the
            // copy keeps the initializer's empty list, because SetCloneData leaves the target list
            // alone in that case.
            var setting = new GateSetting();
            this.SetCloneData(setting);
            return setting;
        }

        protected void SetCloneData(GateSetting setting)
        {
            setting.Name = this.Name;
            setting.Percent = this.Percent;
            setting.Count = this.Count;
            setting.InputName = this.InputName;

            // Strings are immutable, so copying the references into a new list is enough to keep
            // the copy's list separate from the source's.
            if (this.OutputNames != null)
            {
                setting.OutputNames = new List<string>();
                foreach (var item in this.OutputNames)
                {
                    setting.OutputNames.Add(item);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Gate with one member path and one value on each of X and Y. It reuses the base reader for
    /// Name, InputName and output names, and adds four attributes of its own.
    /// </summary>
    [Serializable]
    public class QuadScatterGateSetting : GateSetting
    {
        /// <summary>
        /// This hides GateSetting.Element_Name. GetElement in this class uses the unqualified name,
        /// so it writes QuadScatterGateSetting, while code inside GateSetting still sees the base
        /// value.
        /// </summary>
        public new const string Element_Name = "QuadScatterGateSetting";
        public const string Parameter_Element_Name = "QuadScatterGateParameter";

        string xMemberPath;
        string yMemberPath;
        decimal xValue;
        decimal yValue;

        public string XMemberPath
        {
            get { return this.xMemberPath; }
            set { this.xMemberPath = value; }
        }

        public string YMemberPath
        {
            get { return this.yMemberPath; }
            set { this.yMemberPath = value; }
        }

        public decimal XValue
        {
            get { return this.xValue; }
            set { this.xValue = value; }
        }

        public decimal YValue
        {
            get { return this.yValue; }
            set { this.yValue = value; }
        }

        [XmlIgnore]
        public string Explanation
        {
            get
            {
                // The decimals are formatted with the current culture: X=1.5 and Y=2 give
                // "X=1.5,Y=2" where the decimal mark is a point, and use a comma instead where
                // that culture requires it.
                return "X=" + XValue + ",Y=" + YValue;
            }
        }

        /// <summary>
        /// Declared new static, so it hides the base factory; callers must name
        /// QuadScatterGateSetting to get this type, as GetInstanceGateSettingList does.
        /// </summary>
        public new static QuadScatterGateSetting GetInstance(XElement element)
        {
            var p = new QuadScatterGateSetting();
            p.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return p;
        }

        public override XElement GetElement()
        {

            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "InputName", this.InputName);
            element.SetAttributeValue(ns + "XMemberPath", this.XMemberPath);
            element.SetAttributeValue(ns + "YMemberPath", this.YMemberPath);
            // LINQ to XML writes decimals through XmlConvert, so the text does not depend on
            // culture and reads back with the decimal casts in SetValuesFromXElement.
            element.SetAttributeValue(ns + "XValue", this.XValue);
            element.SetAttributeValue(ns + "YValue", this.YValue);
            // The OutputName entries are the element's only children, which the base reader
            // depends on because it treats every child as an output name.
            for (int i = 0; i < this.OutputNames.Count; i++)
            {
                var output = new XElement(ns + "OutputName");
                output.Value = this.OutputNames[i];
                element.Add(output);
            }
            return element;
        }

        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The base call fills Name, InputName and OutputNames. The attribute names read below
            // must match those GetElement writes.
            base.SetValuesFromXElement(element, ns);
            this.XMemberPath = (string)element.Attribute(ns + "XMemberPath");
            this.YMemberPath = (string)element.Attribute(ns + "YMemberPath");
            // The decimal casts throw ArgumentNullException when XValue or YValue is missing and
            // FormatException for text that cannot be parsed, so both attributes are required.
            this.XValue = (decimal)element.Attribute(ns + "XValue");
            this.YValue = (decimal)element.Attribute(ns + "YValue");
        }
        public new static QuadScatterGateSetting Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        #region ICloneable メンバー

        public override object Clone()
        {
            // MemberwiseClone copies the member paths and values. SetCloneData then rewrites the
            // shared fields and puts in a new OutputNames list, so the copy and the original do
            // not share one.
            var setting = this.MemberwiseClone() as QuadScatterGateSetting;
            this.SetCloneData(setting);
            return setting;
        }
        #endregion

    }

    /// <summary>
    /// Gate with an X and a Y member path and four values: X1, X2, Y1 and Y2. The XML layout and
    /// the read and clone steps follow the quad gate, with two more value attributes.
    /// </summary>
    [Serializable]
    public class RectScatterGateSetting : GateSetting
    {
        public new const string Element_Name = "RectScatterGateSetting";
        public const string Parameter_Element_Name = "RectScatterGateParameter";

        string xMemberPath;
        string yMemberPath;
        decimal x1Value;
        decimal x2Value;
        decimal y1Value;
        decimal y2Value;

        public string XMemberPath
        {
            get { return this.xMemberPath; }
            set { this.xMemberPath = value; }
        }

        public string YMemberPath
        {
            get { return this.yMemberPath; }
            set { this.yMemberPath = value; }
        }

        public decimal X1Value
        {
            get { return this.x1Value; }
            set { this.x1Value = value; }
        }

        public decimal X2Value
        {
            get { return this.x2Value; }
            set { this.x2Value = value; }
        }

        public decimal Y1Value
        {
            get { return this.y1Value; }
            set { this.y1Value = value; }
        }

        public decimal Y2Value
        {
            get { return this.y2Value; }
            set { this.y2Value = value; }
        }

        [XmlIgnore]
        public string Explanation
        {
            get
            {
                // Lists X1 and Y1 first, then X2 and Y2, each decimal formatted with the current
                // culture.
                return "(X1=" + X1Value + ",Y1=" + Y1Value + ") (X2=" + X2Value + ",Y2=" + Y2Value;
            }
        }

        public new static RectScatterGateSetting GetInstance(XElement element)
        {
            var p = new RectScatterGateSetting();
            p.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return p;
        }

        public override XElement GetElement()
        {

            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "InputName", this.InputName);
            element.SetAttributeValue(ns + "XMemberPath", this.XMemberPath);
            element.SetAttributeValue(ns + "YMemberPath", this.YMemberPath);
            // Values are written in the order X1, Y1, X2, Y2. Reading looks attributes up by name,
            // so the order has no effect on the round trip.
            element.SetAttributeValue(ns + "X1Value", this.X1Value);
            element.SetAttributeValue(ns + "Y1Value", this.Y1Value);
            element.SetAttributeValue(ns + "X2Value", this.X2Value);
            element.SetAttributeValue(ns + "Y2Value", this.Y2Value);
            for (int i = 0; i < this.OutputNames.Count; i++)
            {
                var output = new XElement(ns + "OutputName");
                output.Value = this.OutputNames[i];
                element.Add(output);
            }
            return element;
        }

        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            base.SetValuesFromXElement(element, ns);
            this.XMemberPath = (string)element.Attribute(ns + "XMemberPath");
            this.YMemberPath = (string)element.Attribute(ns + "YMemberPath");
            // All four value attributes are required: the decimal cast throws
            // ArgumentNullException for any missing one.
            this.X1Value = (decimal)element.Attribute(ns + "X1Value");
            this.Y1Value = (decimal)element.Attribute(ns + "Y1Value");
            this.X2Value = (decimal)element.Attribute(ns + "X2Value");
            this.Y2Value = (decimal)element.Attribute(ns + "Y2Value");
        }

        public new static RectScatterGateSetting Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        #region ICloneable メンバー

        public override object Clone()
        {
            // Same copy pattern as the quad gate: a memberwise copy for the subclass fields, then
            // SetCloneData for a separate OutputNames list.
            var setting = this.MemberwiseClone() as RectScatterGateSetting;
            this.SetCloneData(setting);
            return setting;
        }
        #endregion

    }

}
