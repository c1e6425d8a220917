/*
 * Stores a list of objective lens names and converts it to and from an element with one Value
 * child per name, in list order. The default list takes the product names of two default
 * ObjectiveLens instances.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>底厚測定記録対象対物レンズリスト</summary>
    [System.Serializable]
    public class MeasureBottomThicknessLensList : List<string>
    {
        /// <summary>エレメント名</summary>
        public const string Element_Name = "MeasureBottomThicknessLensList";
        /// <summary>サブエレメント名</summary>
        public const string Sub_Element_Name = "Value";

        /// <summary>XElementインスタンスを取得</summary>
        public static MeasureBottomThicknessLensList GetInstance(XElement element)
        {
            MeasureBottomThicknessLensList retobj = new MeasureBottomThicknessLensList();
            retobj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return retobj;
        }
        /// <summary>XElementオブジェクトを取得</summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retelem = new XElement(ns + MeasureBottomThicknessLensList.Element_Name);
            // An empty list writes an element with no children, which reads back as an empty list.
            for (int i = 0; i < this.Count; i++)
            {
                retelem.Add(new XElement(ns + MeasureBottomThicknessLensList.Sub_Element_Name, this[i]));
            }
            return retelem;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every child is read whatever its name, and the string cast takes its text content,
            // so the order of the children becomes the order of the list.
            foreach (XElement sub_element in element.Elements())
            {
                this.Add((string)sub_element);
            }
        }

        /// <summary>デフォルト生成</summary>
        public static MeasureBottomThicknessLensList GenDefault()
        {
            return new MeasureBottomThicknessLensList()
            {
                ObjectiveLens.GenDefault_UPLSAPO10X2().ProductInformation.Name,
                ObjectiveLens.GenDefault_UPLXAPO10X().ProductInformation.Name
            };
        }
    }
}
