/*
 * Represents the DMS setting as an XML element with no content of its own. GetElement writes an
 * empty DMSSetting element in the PFSchemaUtil.NS namespace, and GetInstance reads nothing back
 * from it.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using System.Security;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.Utility.Univ;
using Welbetor.LS.PF.Utility.Univ.Conditions;
using Welbetor.LS.PF.Utility.Univ.Logger;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Log;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// DMS設定クラス
    /// </summary>
    [Serializable]
    public class DMSSetting
    {
        #region Xml Element Name
        public const string Element_Name = "DMSSetting";
        #endregion
        #region GetInstance
        public static DMSSetting GetInstance(XElement element)
        {
            DMSSetting instance = new DMSSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }
        #endregion
        #region GetElement
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            return element;
        }
        #endregion
        #region SetValuesFromXElement
        /// <summary>
        /// Nothing is read, because the class has no state; any child content of the element is
        /// ignored.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
        }
        #endregion
    }
}
