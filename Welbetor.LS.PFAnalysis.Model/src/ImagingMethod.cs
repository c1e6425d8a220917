/*
 * Describes one analysis step: which method runs, its type, the name of the object it outputs, a
 * mixed list of value parameters, and optional ML, region and two DeepParameter blocks. GetElement
 * and SetValuesFromXElement convert the step to and from an XML element. The parameter list is
 * held in a ParameterList child whose entries are built through the ValueData factory table, keyed
 * by element name. lightDataMode is forwarded to the ML block and both DeepParameter blocks when
 * reading and writing, and Clone(bool) forwards its flag to the two DeepParameter clones only.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable()]
    public class ImagingMethod : ICloneable
    {
        //元素名
        public const string Element_Name = "ImagingMethod";
        public const string ParameterList_Element_Name = "ParameterList";
        /// <summary>
        /// DeepParameter and ExpandDeepParameter share one type, so these element names are what
        /// tells them apart in the XML. Each name is passed into DeepParameter.GetElement when
        /// writing and used again for the lookup when reading.
        /// </summary>
        public const string DeepParameter_Element_Name = "DeepParameter";
        public const string ExpandDeepParameter_Element_Name = "ExpandDeepParameter";

        //ファイルメンバ
        private AnalysisMethodName methodName;
        private AnalysisMethodType methodType;
        private string outputObjectName;
        /// <summary>
        /// The list starts empty so GetElementParameterList can iterate it on a new method. It must
        /// not be null when writing, because its Count is read without a check.
        /// </summary>
        private List<IValueData> parameterList = new List<IValueData>();
        private MLParameter mlParameter;
        private RegionParameter regionParameter;
        private DeepParameter deepParameter;
        private DeepParameter expandDeepParameter;

        //プロパティ
        public AnalysisMethodName MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }
        public AnalysisMethodType MethodType
        {
            get { return methodType; }
            set { methodType = value; }
        }
        public string OutputObjectName
        {
            get { return outputObjectName; }
            set { outputObjectName = value; }
        }
        public List<IValueData> ParameterList
        {
            get { return parameterList; }
            set { parameterList = value; }
        }
        public MLParameter MLParameter
        {
            get { return mlParameter; }
            set { mlParameter = value; }
        }
        public RegionParameter RegionParameter { get { return regionParameter; } set { regionParameter = value; } }
        public DeepParameter DeepParameter { get { return deepParameter; } set { deepParameter = value; } }
        public DeepParameter ExpandDeepParameter { get { return expandDeepParameter; } set { expandDeepParameter = value; } }

        //-----------------------------------------------------
        #region XML変換

        public static ImagingMethod GetInstance(XElement element, bool lightDataMode=false)
        {
            ImagingMethod instance = new ImagingMethod();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return instance;
        }

        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Enum values are written by member name so that Enum.Parse can read them back.
            element.SetAttributeValue(ns + "MethodName", this.MethodName);
            element.SetAttributeValue(ns + "MethodType", this.MethodType);
            if (this.OutputObjectName != null)
            {
                element.SetAttributeValue(ns + "OutputObjectName", this.OutputObjectName);
            }
            // The ParameterList child is always written, even with no entries, because reading
            // requires it to be present.
            element.Add(GetElementParameterList());
            if (this.MLParameter != null)
            {
                element.Add(this.MLParameter.GetElement(lightDataMode));
            }
            if (this.RegionParameter != null)
            {
                element.Add(this.RegionParameter.GetElement());
            }
            if (this.DeepParameter != null)
            {
                element.Add(this.DeepParameter.GetElement(DeepParameter_Element_Name, lightDataMode));
            }
            if (this.ExpandDeepParameter != null)
            {
                element.Add(this.ExpandDeepParameter.GetElement(ExpandDeepParameter_Element_Name, lightDataMode));
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            // MethodName and MethodType are required: a missing attribute throws on .Value, and an
            // unknown name makes Enum.Parse throw ArgumentException.
            this.MethodName = (AnalysisMethodName)System.Enum.Parse(typeof(AnalysisMethodName), element.Attribute(ns + "MethodName").Value);
            this.MethodType = (AnalysisMethodType)System.Enum.Parse(typeof(AnalysisMethodType), element.Attribute(ns + "MethodType").Value);
            // An absent OutputObjectName reads as null, which matches GetElement writing it only
            // when it is non-null.
            this.OutputObjectName = (string)element.Attribute(ns + "OutputObjectName");
            // GetInstanceParameterList calls Elements() on the result, so an element without a
            // ParameterList child fails here with NullReferenceException.
            this.ParameterList = GetInstanceParameterList(element.Element(ns + ParameterList_Element_Name));
            XElement elementMLParameter = element.Element(ns + "MLParameter");
            this.MLParameter = elementMLParameter == null ? null : Model.MLParameter.GetInstance(elementMLParameter, lightDataMode);
            XElement elementRegionParameter = element.Element(ns + "RegionParameter");
            this.RegionParameter = elementRegionParameter == null ? null : Model.RegionParameter.GetInstance(elementRegionParameter);
            XElement elementDeepParameter = element.Element(ns + DeepParameter_Element_Name);
            this.DeepParameter = elementDeepParameter == null ? null : Model.DeepParameter.GetInstance(elementDeepParameter, lightDataMode);
            XElement elementExpandDeepParameter = element.Element(ns + ExpandDeepParameter_Element_Name);
            this.ExpandDeepParameter = elementExpandDeepParameter == null ? null : Model.DeepParameter.GetInstance(elementExpandDeepParameter, lightDataMode);
        }

        private XElement GetElementParameterList()
        {
            XElement element = new XElement(PFSchemaUtil.NS + ParameterList_Element_Name);
            for (int i = 0; i < this.ParameterList.Count; i++)
            {
                element.Add(this.parameterList[i].GetElement());
            }
            return element;
        }

        private static List<IValueData> GetInstanceParameterList(XElement element)
        {
            List<IValueData> parameterList = new List<IValueData>();
            foreach (XElement item in element.Elements())
            {
                // Entries are dispatched on local name only, ignoring the namespace. A child whose
                // name has no entry in the table is dropped, so children A, B and C with only A
                // and C registered yield a two-item list.
                if (ValueData.Get_Instance_Function_Dic.ContainsKey(item.Name.LocalName))
                {
                    parameterList.Add(ValueData.Get_Instance_Function_Dic[item.Name.LocalName](item));
                }
            }
            return parameterList;
        }

        #endregion
        //-----------------------------------------------------
        #region ICloneable メンバ

        public object Clone()
        {
            // The interface Clone takes the non-full path; callers that need fullcopy passed to
            // the DeepParameter blocks use Clone(bool).
            return Clone(false);
        }

        public ImagingMethod Clone(bool fullcopy)
        {
            // MemberwiseClone copies the enums and OutputObjectName. The parameter list is then
            // rebuilt with cloned items, so adding, removing or editing entries on the copy leaves
            // the original untouched.
            ImagingMethod obj = this.MemberwiseClone() as ImagingMethod;
            //深いコピーをする処理はここに記載する
            obj.ParameterList = new List<IValueData>();
            foreach (var item in this.ParameterList)
            {
                obj.ParameterList.Add(item.Clone() as IValueData);
            }
            obj.MLParameter = this.MLParameter == null ? null : this.MLParameter.Clone() as MLParameter;
            obj.RegionParameter = this.RegionParameter == null ? null : this.RegionParameter.Clone() as RegionParameter;
            obj.DeepParameter = this.DeepParameter == null ? null : this.DeepParameter.Clone(fullcopy) as DeepParameter;
            obj.ExpandDeepParameter = this.ExpandDeepParameter == null ? null : this.ExpandDeepParameter.Clone(fullcopy) as DeepParameter;
            return obj;
        }

        #endregion
    }
}
