/*
 * Holds how focus is found for an acquisition: the laser autofocus switches and kind, the image
 * focus range and slice count, and the SF parameters. It also holds optional Z search and
 * prediction autofocus parameters, which are null when absent. GetElement writes scalar settings
 * as attributes and nested parameters as child elements; GetInstance reads them back into a new
 * instance, where later-added settings are optional and keep their field defaults. GenDefault_ICM
 * and GenDefault_CV1000 give the same presets except for the SFParameter factory they call. Clone
 * copies the nested parameters.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.Log.Utils.Contracts;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Focus setting.
    /// </summary>
    [Serializable]
    public class FocusSetting : ICloneable
    {
        /// <summary>
        /// XElement Name (Can not be change)
        /// </summary>
        public const string Element_Name = "FocusSetting";

        /// <summary>
        /// Auto Focus
        /// </summary>
        private bool isAutoFocusEnabled = true;
        /// <summary>
        /// Defaults to true, and stays true when an element lacks the attribute; IsUseAF returns
        /// the same value.
        /// </summary>
        public bool IsAutoFocusEnabled
        {
            get { return isAutoFocusEnabled; }
            set { isAutoFocusEnabled = value; }
        }

        /// <summary>
        /// Soft Focus
        /// </summary>
        private bool isSoftFocusEnabled = false;
        public bool IsSoftFocusEnabled
        {
            get { return isSoftFocusEnabled; }
            set { isSoftFocusEnabled = value; }
        }


        /// <summary>
        /// Focus Location
        /// </summary>
        private FocusLocationType afFocusLocation;
        public FocusLocationType AFFocusLocation
        {
            get { return afFocusLocation; }
            set { afFocusLocation = value; }
        }

        /// <summary>
        /// Focus Range
        /// </summary>
        private decimal imageFocusRange;
        public decimal ImageFocusRange
        {
            get { return imageFocusRange; }
            set { imageFocusRange = value; }
        }

        /// <summary>
        /// Focus Slices
        /// </summary>
        private int imageFocusSlices;
        public int ImageFocusSlices
        {
            get { return imageFocusSlices; }
            set { imageFocusSlices = value; }
        }

        /// <summary>
        /// SF Parameter
        /// </summary>
        private SFParameter sfParameter;
        /// <summary>
        /// Must be set before GetElement, which writes it unconditionally. Reading also requires
        /// its child element.
        /// </summary>
        public SFParameter SFParameter
        {
            get { return sfParameter; }
            set { sfParameter = value; }
        }

        /// <summary>
        /// Z探索（オートフォーカス）の観察方法毎のパラメータ。なければnull
        /// </summary>
        private ZSearchParameter zSearchParameter;
        /// <summary>
        /// GetElement writes its child only when it is non-null, and reading leaves it null when
        /// the child is absent.
        /// </summary>
        public ZSearchParameter ZSearchParameter
        {
            get { return zSearchParameter; }
            set { zSearchParameter = value; }
        }

        /// <summary>
        /// 予測オートフォーカスのパラメータ。なければnull
        /// </summary>
        private PredictionAFParameter predictionAFParameter;
        /// <summary>
        /// Written only when non-null. Its GetElement is told whether PredictionWells is set.
        /// </summary>
        public PredictionAFParameter PredictionAFParameter
        {
            get { return predictionAFParameter; }
            set { predictionAFParameter = value; }
        }

        /// <summary>
        /// Whether laser AF is used: the action components' (001) name for IsAutoFocusEnabled.
        /// </summary>
        public bool IsUseAF
        {
            get { return IsAutoFocusEnabled; }
        }

        /// <summary>
        /// Soft focus runs at every time point, not only the first.
        /// </summary>
        private bool isSoftFocusRunEveryTimepoint = true;
        public bool IsSoftFocusRunEveryTimepoint
        {
            get { return isSoftFocusRunEveryTimepoint; }
            set { isSoftFocusRunEveryTimepoint = value; }
        }

        /// <summary>
        /// The laser AF kind.
        /// </summary>
        private LaserAFType laserAFType = LaserAFType.EveryField;
        /// <summary>
        /// Defaults to EveryField. Both GenDefault factories leave it at that value.
        /// </summary>
        public LaserAFType LaserAFType
        {
            get { return laserAFType; }
            set { laserAFType = value; }
        }

        /// <summary>
        /// Field AF keeps the cached AF position of a field whose coordinate differs from the last AF position.
        /// </summary>
        private bool isPreferCache = false;
        public bool IsPreferCache
        {
            get { return isPreferCache; }
            set { isPreferCache = value; }
        }

        /// <summary>
        /// The prefer-cache setting the field AF steps take.
        /// </summary>
        public bool GetPreferCacheParameter()
        {
            return this.IsPreferCache;
        }

        /// <summary>
        /// Get instance from XElement
        /// </summary>
        /// <param name="element">XElement to use</param>
        public static FocusSetting GetInstance(XElement element)
        {
            FocusSetting aContext = new FocusSetting();
            aContext.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return aContext;
        }

        /// <summary>
        /// Create XElement.
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "IsAutoFocusEnabled", this.IsAutoFocusEnabled);
            element.SetAttributeValue(ns + "IsSoftFocusEnabled", this.IsSoftFocusEnabled);
            // Enum values are written by name and read back with Enum.Parse, so AFFocusLocation
            // and LaserAFType must keep their member names.
            element.SetAttributeValue(ns + "AFFocusLocation", this.AFFocusLocation);
            element.SetAttributeValue(ns + "ImageFocusRange", this.ImageFocusRange);
            element.SetAttributeValue(ns + "ImageFocusSlices", this.ImageFocusSlices);
            element.SetAttributeValue(ns + "IsSoftFocusRunEveryTimepoint", this.IsSoftFocusRunEveryTimepoint);
            element.SetAttributeValue(ns + "LaserAFType", this.LaserAFType);
            element.SetAttributeValue(ns + "IsPreferCache", this.IsPreferCache);
            // SFParameter is written unconditionally and is the first child.
            element.Add(this.SFParameter.GetElement());
            // The optional parameters are written only when set.
            if (this.ZSearchParameter != null)
            {
                element.Add(this.ZSearchParameter.GetElement());
            }
            if (this.PredictionAFParameter != null)
            {
                element.Add(this.PredictionAFParameter.GetElement(this.PredictionAFParameter.PredictionWells != null));
            }

            return element;
        }

        /// <summary>
        /// Set elements from XElement.
        /// </summary>
        /// <param name="element">XElement to use</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute xAttr;
            xAttr = element.Attribute(ns + "IsAutoFocusEnabled");
            if (xAttr != null)
            {
                this.IsAutoFocusEnabled = (bool)xAttr;
            }

            // These four attributes are required: the explicit casts throw on a missing attribute,
            // and a missing AFFocusLocation throws at .Value.
            this.IsSoftFocusEnabled = (bool)element.Attribute(ns + "IsSoftFocusEnabled");
            this.AFFocusLocation = (FocusLocationType)Enum.Parse(typeof(FocusLocationType), element.Attribute(ns + "AFFocusLocation").Value);
            this.ImageFocusRange = (decimal)element.Attribute(ns + "ImageFocusRange");
            this.ImageFocusSlices = (int)element.Attribute(ns + "ImageFocusSlices");
            // Files written before these settings existed keep the defaults.
            xAttr = element.Attribute(ns + "IsSoftFocusRunEveryTimepoint");
            if (xAttr != null)
            {
                this.IsSoftFocusRunEveryTimepoint = (bool)xAttr;
            }
            xAttr = element.Attribute(ns + "LaserAFType");
            if (xAttr != null)
            {
                this.LaserAFType = (LaserAFType)Enum.Parse(typeof(LaserAFType), xAttr.Value);
            }
            xAttr = element.Attribute(ns + "IsPreferCache");
            if (xAttr != null)
            {
                this.IsPreferCache = (bool)xAttr;
            }
            // The SFParameter child is required. It is passed straight to SFParameter.GetInstance,
            // and reading fails without it.
            this.SFParameter = SFParameter.GetInstance(element.Element(ns + SFParameter.Element_Name));
            // ZSearchParameter and PredictionAFParameter are optional. When their child is absent
            // the property stays null, as on any new instance.
            XElement zSearchElement = element.Element(ns + ZSearchParameter.Element_Name);
            if (zSearchElement != null)
            {
                this.ZSearchParameter = ZSearchParameter.GetInstance(zSearchElement);
            }
            XElement predictionAFElement = element.Element(ns + PredictionAFParameter.Element_Name);
            if (predictionAFElement != null)
            {
                this.PredictionAFParameter = PredictionAFParameter.GetInstance(predictionAFElement);
            }
        }

        /// <summary>
        /// Create defalut instance
        /// </summary>
        /// <returns>new instance</returns>
        public static FocusSetting GenDefault_ICM()
        {
            // The initializer sets the two switch fields directly. ZSearchParameter,
            // PredictionAFParameter, LaserAFType, IsPreferCache and IsSoftFocusRunEveryTimepoint
            // keep their field defaults.
            return new FocusSetting()
            {
                isAutoFocusEnabled = true,
                isSoftFocusEnabled = false,
                ImageFocusRange = 150,
                ImageFocusSlices = 16,
                AFFocusLocation = FocusLocationType.EveryField,
                SFParameter = Schema.SFParameter.GenDefault_ICM()
            };
        }

        /// <summary>
        /// Create defalut instance
        /// </summary>
        /// <returns>new instance</returns>
        public static FocusSetting GenDefault_CV1000()
        {
            // Differs from GenDefault_ICM only in taking SFParameter.GenDefault_CV1000.
            return new FocusSetting()
            {
                isAutoFocusEnabled = true,
                isSoftFocusEnabled = false,
                ImageFocusRange = 150,
                ImageFocusSlices = 16,
                AFFocusLocation = FocusLocationType.EveryField,
                SFParameter = Schema.SFParameter.GenDefault_CV1000()
            };
        }

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns>cloned object</returns>
        public object Clone()
        {
            // After MemberwiseClone the copy would share the three nested parameter objects, so
            // each is replaced by its own clone, with null kept as null. The other fields are
            // plain values.
            FocusSetting copyObj = this.MemberwiseClone() as FocusSetting;
            copyObj.SFParameter = this.SFParameter == null ? null : this.SFParameter.Clone() as Schema.SFParameter;
            copyObj.ZSearchParameter = this.ZSearchParameter == null ? null : this.ZSearchParameter.Clone() as Schema.ZSearchParameter;
            copyObj.PredictionAFParameter = this.PredictionAFParameter == null ? null : this.PredictionAFParameter.Clone() as Schema.PredictionAFParameter;
            return copyObj;
        }
    }
}
