/*
 * Describes one imaging method: its name, AnalysisMethodType, optional output object name and a
 * list of IValueData parameters. The parameters sit inside a ParameterList child element. On
 * reading, each child is built by the factory that ValueData.Get_Instance_Function_Dic holds for
 * the child's local name. On writing, each parameter produces its own element. Clone gives a copy
 * with every parameter cloned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 解析手段メソッド
    /// </summary>
    [Serializable]
    public class ImagingMethod : ICloneable
    {
        /// <summary>
        /// 解析手段定義XMLのElement名
        /// </summary>
        public const string Element_Name = "ImagingMethod";
        /// <summary>
        /// Name of the child element that wraps the parameters; both GetElementParameterList and
        /// SetValuesFromXElement use it.
        /// </summary>
        public const string ParameterList_Element_Name = "ParameterList";

        #region フィールド定義

        private string methodName;
        private AnalysisMethodType methodType;
        private string outputObjectName;
        private List<IValueData> parameterList;

        /// <summary>
        /// メソッド名称
        /// </summary>
        public string MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }
        /// <summary>
        /// メソッド種別
        /// </summary>
        public AnalysisMethodType MethodType
        {
            get { return methodType; }
            set { methodType = value; }
        }

        /// <summary>
        /// 出力オブジェクト名
        /// </summary>
        public string OutputObjectName
        {
            get { return outputObjectName; }
            set { outputObjectName = value; }
        }

        /// <summary>
        /// パラメータリスト
        /// </summary>
        public List<IValueData> ParameterList
        {
            get { return parameterList; }
            set { parameterList = value; }
        }
        #endregion

        #region メソッド定義

        public static ImagingMethod GetInstance(XElement element)
        {
            var newIns = new ImagingMethod();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);
            outputElement.SetAttributeValue(ns + "MethodName", MethodName);
            outputElement.SetAttributeValue(ns + "MethodType", MethodType);
            // OutputObjectName is written only when set, and reading leaves it null when the
            // attribute is absent.
            if (OutputObjectName != null)
                outputElement.SetAttributeValue(ns + "OutputObjectName", OutputObjectName);
            // The ParameterList element is written even when there are no parameters, so reading
            // the element back always finds it.
            outputElement.Add(GetElementParameterList());

            return outputElement;

        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.MethodName = (string)element.Attribute(ns + "MethodName");
            // A missing MethodType falls back to Unknown, but a present value that names no
            // AnalysisMethodType member still makes Enum.Parse throw.
            XAttribute attMType = element.Attribute(ns + "MethodType");
            if (attMType != null)
                this.MethodType = (AnalysisMethodType)Enum.Parse(typeof(AnalysisMethodType), attMType.Value);
            else
                this.MethodType = AnalysisMethodType.Unknown;
            var attOutputObjectName = element.Attribute(ns + "OutputObjectName");
            if (attOutputObjectName != null)
                OutputObjectName = (string)attOutputObjectName;
            // The ParameterList child is expected to exist, since GetInstanceParameterList
            // enumerates its children directly.
            this.ParameterList = GetInstanceParameterList(element.Element(ns + ParameterList_Element_Name));
        }

        private XElement GetElementParameterList()
        {
            var ret = new XElement(ICMSchemaUtil.NS + ParameterList_Element_Name);
            for (int i = 0; i < ParameterList.Count; i++)
                ret.Add(this.parameterList[i].GetElement());
            return ret;
        }

        private static List<IValueData> GetInstanceParameterList(XElement element)
        {
            var list = new List<IValueData>();
            foreach (var item in element.Elements())
            {
                // Only the local name is matched, so a parameter element's namespace does not
                // affect the lookup. Unknown names are traced and skipped, so the list can hold
                // fewer items than the XML has children.
                if (ValueData.Get_Instance_Function_Dic.ContainsKey(item.Name.LocalName))
                    list.Add(ValueData.Get_Instance_Function_Dic[item.Name.LocalName](item));
                else
                    System.Diagnostics.Trace.WriteLine("ImagingMethod Parameter type error:" + item.Name.LocalName);
            }
            return list;


        }

        public object Clone()
        {
            // The parameter list is rebuilt from each item's own Clone, so the copy can be edited
            // without changing this method's parameters; a null list stays null.
            ImagingMethod copied = this.MemberwiseClone() as ImagingMethod;
            if (this.ParameterList != null)
            {
                copied.ParameterList = new List<IValueData>();
                foreach (IValueData obj in this.ParameterList)
                {
                    copied.ParameterList.Add(obj.Clone() as IValueData);
                }
            }
            return copied;
        }

        #endregion
    }
}
