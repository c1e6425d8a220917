/*
 * Describes one GPU by an integer ID and a memory size and maps the pair to and from an XML
 * element with those two attributes in the PFSchemaUtil.NS namespace.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Xml.Linq;
    using Welbetor.LS.PF.ModelCommon;


    [Serializable()]
    public class GPUInfo
    {
        public const string Element_Name = "GPUInfo";

        #region [public property]

        private int id;
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        private int memorySize;
        public int MemorySize
        {
            get { return this.memorySize; }
            set { this.memorySize = value; }
        }

        #endregion

        #region [public method]

        //XML 읽어들이는 method
        public static GPUInfo GetInstance(XElement element)
        {
            GPUInfo ret = new GPUInfo();

            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return ret;
        }

        //XML 생성하는 method
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + Element_Name);

            ret.SetAttributeValue(ns + "ID", this.ID);
            ret.SetAttributeValue(ns + "MemorySize", this.MemorySize);

            return ret;
        }

        //XML 설정하는 method
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The int casts throw when either attribute is missing, so GetInstance fails instead
            // of leaving a zero.
            this.ID = (int)element.Attribute(ns + "ID");
            this.MemorySize = (int)element.Attribute(ns + "MemorySize");
        }
        #endregion

        public object Clone()
        {
            // Both fields are ints, so this shallow copy is already independent of the original.
            GPUInfo clone = this.MemberwiseClone() as GPUInfo;

            return clone;
        }
    }
}
