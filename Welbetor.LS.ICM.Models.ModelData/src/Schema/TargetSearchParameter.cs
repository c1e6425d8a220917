/*
 * Holds the target-search parameters as two child settings, auto-save and sequence, and converts
 * them to and from an XML element in the ICMSchemaUtil.NS namespace. GetInstance reads each child
 * element into an instance, GetElement writes them back under one parent element, and GenDefault
 * builds an instance with both children at their defaults.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [System.Serializable]
    public class TargetSearchParameter
    {
        public const string Element_Name = "TargetSearchParameter";

        #region properties
        public TargetSearchAutoSaveSetting AutoSaveSetting {  get; set; }
        public TargetSearchSequenceSetting SequenceSetting { get; set; }
        #endregion

        /// <summary>
        /// element must be non-null, because SetValuesFromXElement calls Element on it directly.
        /// </summary>
        public static TargetSearchParameter GetInstance(XElement element)
        {
            TargetSearchParameter newInstance = new TargetSearchParameter();
            // Children are looked up in ICMSchemaUtil.NS, so a child in any other namespace is not
            // found and gets its default.
            newInstance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newInstance;
        }

        /// <summary>
        /// Both child settings must be non-null, or the GetElement calls throw
        /// NullReferenceException.
        /// </summary>
        public XElement GetElement()
        {
            var result = new XElement(ICMSchemaUtil.NS + Element_Name);
            // The auto-save child is written before the sequence child; reading finds children by
            // name, so this order does not matter to GetInstance.
            result.Add(this.AutoSaveSetting.GetElement());
            result.Add(this.SequenceSetting.GetElement());
            return result;
        }

        /// <summary>
        /// A missing sequence or auto-save element falls back to its defaults.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Element returns only the first matching child, so any duplicates after it are
            // ignored.
            XElement elem_autoSaveSetting = element.Element(ns + TargetSearchAutoSaveSetting.Element_Name);
            if(elem_autoSaveSetting != null)
            {
                AutoSaveSetting = TargetSearchAutoSaveSetting.GetInstance(elem_autoSaveSetting);
            }
            else
            {
                AutoSaveSetting = TargetSearchAutoSaveSetting.GenDefault();
            }

            XElement elem_sequenceSetting = element.Element(ns + TargetSearchSequenceSetting.Element_Name);
            SequenceSetting = elem_sequenceSetting != null ? TargetSearchSequenceSetting.GetInstance(elem_sequenceSetting) : TargetSearchSequenceSetting.GenDefault();
        }

        /// <summary>
        /// Defaults both children, so an instance from here always serializes.
        /// </summary>
        public static TargetSearchParameter GenDefault()
        {
            return new TargetSearchParameter
            {
                AutoSaveSetting = TargetSearchAutoSaveSetting.GenDefault(),
                SequenceSetting = TargetSearchSequenceSetting.GenDefault()
            };
        }
    }
}
