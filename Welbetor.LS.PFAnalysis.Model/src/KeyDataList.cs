/*
 * Groups named numeric parameters under a key name and converts them to and from XML, where each
 * parameter is a ValueDouble or ValueInt child element. SetValuesFromXElement rebuilds Param from
 * those children, and GetElement writes KeyName plus each parameter's own element. GetParameter
 * looks entries up by position or by name. Clone copies the list with a fresh clone of each
 * parameter and supports only double and int values.
 */
using Welbetor.LS.PF.ModelCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class KeyDataList : IValueObject, ICloneable,IKeyDataList
    {
        private string keyName;

        [XmlAttribute]
        public string KeyName
        {
            get { return keyName; }
            set { keyName = value; }
        }

        private List<IValueData> param;

        [XmlAttribute]
        public List<IValueData> Param
        {
            get { return param; }
            set { param = value; }
        }

        /// <summary>
        /// 設定項目一覧にあるValueDataから、指定したindexのパラメータを取得します
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IValueData GetParameter(int index)
        {
            // Returns null when Param is null or index is at or past its end, for example index 3
            // on a two-item list.
            if (param != null && param.Count > index)
            {
                return param[index];
            }
            return null;
        }

        /// <summary>
        /// 設定項目一覧にあるValueDataから、指定した名称のパラメータを取得します
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IValueData GetParameter(string name)
        {
            // SingleOrDefault returns null when no parameter has the name, and throws
            // InvalidOperationException when more than one does. Unlike the index overload, this
            // one requires Param to be non-null.
            return Param.SingleOrDefault(item => item.Name == name);
        }


        /// <summary>
        /// XElementからKeyDataListを生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static KeyDataList GetInstance(XElement element)
        {
            KeyDataList ret = new KeyDataList();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// KeyDataListのXElementを返します
        /// </summary>
        public XElement GetElement(string elementName)
        {

            XNamespace defaultNS = PFSchemaUtil.NS;
            // The caller chooses the element name. SetValuesFromXElement reads only the KeyName
            // attribute and the child elements, never that name.
            XElement ret = new XElement(defaultNS + elementName);
            ret.SetAttributeValue(defaultNS + "KeyName", KeyName);
            foreach (IValueData data in Param)
            {
                ret.Add(data.GetElement());
            }
            return ret;
        }

        /// <summary>
        /// XMLの設定値からKeyDataListを設定します。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing KeyName attribute yields null through the string conversion instead of
            // throwing.
            KeyName = (string)element.Attribute(ns + "KeyName");
            Param = new List<IValueData>();
            // All ValueDouble children are read before any ValueInt children, so the resulting
            // order can differ from the XML. For example, Int, Double, Int in the file becomes
            // Double, Int, Int, which shifts the positions that GetParameter(int) sees.
            foreach (XElement item in element.Elements(ns + "ValueDouble"))
            {
                Param.Add(ValueData<double>.GetInstance(item));
            }
            foreach (XElement item in element.Elements(ns + "ValueInt"))
            {
                Param.Add(ValueData<int>.GetInstance(item));
            }
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies KeyName. Param is then replaced, so the copy gets its own
            // list.
            KeyDataList ret = this.MemberwiseClone() as KeyDataList;
            List<IValueData> param = new List<IValueData>();
            foreach (IValueData v in Param)
            {
                Type t = v.ValueType;
                if (t == typeof(double))
                {
                    param.Add(v.Clone() as ValueData<double>);
                    continue;
                }
                if (t == typeof(int))
                {
                    param.Add(v.Clone() as ValueData<int>);
                    continue;
                }
                // Any ValueType other than double or int stops the copy with
                // NotImplementedException.
                throw new NotImplementedException("Unsupported types are included.");
            }
            ret.Param = param;
            return ret;
        }
    }

}
