/*
 * Records which image outputs are saved (slice, MIP and SUM) as three flags and converts them to
 * and from a SaveImageFileInfo element whose attributes are in ICMSchemaUtil.NS.
 * GetActualSaveSetting narrows the stored choice to what a given z count allows. ToString joins
 * the enabled outputs for display. Clone returns a copy, and since every field is a bool, the
 * memberwise copy is independent of the source.
 */
using System;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Save image file Information
    /// </summary>
    [System.Serializable]
    public class SaveImageFileInfo : ICloneable
    {
        #region Field
        /// <summary>
        /// Element name
        /// </summary>
        public const string Element_Name = "SaveImageFileInfo";
        #endregion


        #region プロパティアクセサ

        private bool existsSlice;
        public bool ExistsSlice
        {
            get { return this.existsSlice; }
            set { this.existsSlice = value; }
        }

        private bool existsMIP;
        public bool ExistsMIP
        {
            get { return this.existsMIP; }
            set { this.existsMIP = value; }
        }

        private bool existsSUM;
        public bool ExistsSUM
        {
            get { return this.existsSUM; }
            set { this.existsSUM = value; }
        }
        #endregion
        /// <summary>
        /// Returns a new object and leaves this one unchanged. MIP and SUM stay on only when there
        /// is more than one z slice. For example, with all three flags true and zNumber 1, the
        /// result has only ExistsSlice true, while zNumber 3 keeps all three.
        /// </summary>
        public SaveImageFileInfo GetActualSaveSetting(int zNumber)
        {
            return new SaveImageFileInfo()
            {
                ExistsSlice = this.ExistsSlice,
                ExistsMIP = this.ExistsMIP && zNumber > 1,
                ExistsSUM = this.ExistsSUM && zNumber > 1
            };
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (this.ExistsSlice)
            {
                sb.Append("Slice, ");
            }
            if (this.ExistsMIP)
            {
                sb.Append("MIP, ");
            }
            if (this.ExistsSUM)
            {
                sb.Append("Sum, ");
            }

            // Every appended part ends in ", ", so the last two characters are dropped. For
            // example, Slice and SUM give "Slice, Sum, ", which becomes "Slice, Sum".
            if (sb.Length > 2)
            {
                return sb.ToString(0, sb.Length - 2);
            }

            // Returns null rather than an empty string when no flag is set.
            return null;
        }


        /// <summary>
        /// XElementからオブジェクトを取得する
        /// </summary>
        /// <param name="element">xmlから取得されたXElementオブジェクト</param>
        /// <returns>xmlファイルから取得されたオブジェクト</returns>
        public static SaveImageFileInfo GetInstance(XElement element)
        {
            SaveImageFileInfo resObj = new SaveImageFileInfo();
            resObj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return resObj;
        }

        /// <summary>
        /// Create XElement object from this object.
        /// </summary>
        /// <returns> XElement object.</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement root = new XElement(ns + Element_Name);

            root.SetAttributeValue(ns + "Slice", this.ExistsSlice);
            root.SetAttributeValue(ns + "MIP", this.ExistsMIP);
            // The attributes are named Slice, MIP and SUM, not after the properties, and reading
            // must use the same names.
            root.SetAttributeValue(ns + "SUM", this.existsSUM);

            return root;
        }

        /// <summary>
        /// Set values from XElement.
        /// </summary>
        /// <param name="element">XElement object.</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit bool casts throw if any of the three attributes is missing or is not a
            // valid XML boolean.
            this.ExistsSlice = (bool)element.Attribute(ns + "Slice");
            this.ExistsMIP = (bool)element.Attribute(ns + "MIP");
            this.existsSUM = (bool)element.Attribute(ns + "SUM");
        }

        /// <summary>
        /// Create the default SaveImageFileInfo object.
        /// </summary>
        /// <returns> Default object.</returns>
        public static SaveImageFileInfo GenDefault()
        {
            SaveImageFileInfo resSaveImageFileInfo = new SaveImageFileInfo()
            {
                ExistsSlice = true,
                ExistsMIP = true,
                ExistsSUM = true,
            };

            return resSaveImageFileInfo;
        }
        public object Clone()
        {
            // A shallow copy is enough here because the object holds only bool fields.
            return this.MemberwiseClone() as SaveImageFileInfo;
        }
    }
}
