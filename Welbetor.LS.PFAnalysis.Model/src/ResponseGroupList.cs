/*
 * A List of ResponseGroup that writes itself as one XML element with a child per group in list
 * order, and reads those children back in document order.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Welbetor.LS.PF.ModelCommon;
    
    [Serializable]
    public class ResponseGroupList : List<ResponseGroup>, ICloneable
    {
        public const string Element_Name = "ResponseGroupList";

        #region [public attribute]

        #endregion

        #region [public method]

        //XML 읽어들이는 method
        public static ResponseGroupList GetInstance(XElement element)
        {
            ResponseGroupList ret = new ResponseGroupList();

            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return ret;
        }

        //XML 생성하는 method
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + Element_Name);

            foreach (ResponseGroup group in this)
            {
                ret.Add(group.GetElement());
            }

            return ret;
        }

        //XML 설정하는 method
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Only children named ResponseGroup are read, and other children are skipped. A null
            // element throws here, so the list element must exist.
            foreach (XElement listElement in element.Elements(ns + ResponseGroup.Element_Name))
            {
                this.Add(ResponseGroup.GetInstance(listElement));
            }
        }
        #endregion

        public object Clone()
        {
            // Each group is cloned, so edits to a copied group do not touch the groups in this
            // list.
            ResponseGroupList ret = new ResponseGroupList();
            foreach (ResponseGroup group in this)
            {
                ret.Add((ResponseGroup)group.Clone());
            }

            return ret;
        }
    }
}
