/*
 * Holds LaserLog entries as a reset history and converts them to and from a ResetHistory element
 * in ICMSchemaUtil.NS. Each entry is written with GetElementForResetHistory and read back through
 * LaserLog.GetInstance with false, which is the reverse of how LaserLogList handles the same
 * LaserLog type.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Reset history information
    /// </summary>
    [System.Serializable]
    public class ResetHistory : List<LaserLog>
    {
        #region "static Field"
        /// <summary>
        /// Element name
        /// </summary>
        public const string Element_Name = "ResetHistory";
        #endregion


        /// <summary>
        /// ResetHistory構造体に変換します
        /// </summary>
        /// <param name="element">XElement.XNamespaceを適用しないこと！</param>
        /// <returns>ResetHistory object</returns>
        public static ResetHistory GetInstance(XElement element)
        {
            ResetHistory resObj = new ResetHistory();
            resObj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return resObj;
        }

        /// <summary>
        /// Create XElement object from this object.
        /// </summary>
        /// <returns> XElement object.</returns>
        public XElement GetElement()
        {
            // Each entry uses GetElementForResetHistory rather than GetElement, so its form here
            // can differ from its form in LaserLogList.
            XElement root = new XElement(ICMSchemaUtil.NS + Element_Name);

            for (int i = 0; i < this.Count; i++)
            {
                root.Add(this[i].GetElementForResetHistory());
            }

            return root;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A null element, for example a missing ResetHistory node, leaves the list empty
            // instead of throwing.
            if (element != null)
            {
                foreach (XElement child in element.Elements(ns + "LaserLog"))
                {
                    this.Add(LaserLog.GetInstance(child, false));
                }
            }
        }


        /// <summary>
        /// Create default ResetHistory
        /// </summary>
        public static ResetHistory GenDefault(int index = 1)
        {
            // The result always holds exactly one LaserLog made with its parameterless
            // constructor.
            ResetHistory resResetHistory = new ResetHistory()
            {
                new LaserLog()
            };
            return resResetHistory;
        }
    }
}
