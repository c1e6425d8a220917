/*
 * Collects the SF settings: the target channel, focus location, range and slice count, plus one
 * SFMethodParameter per observation method, held as the list's items. GetElement writes the four
 * scalars as attributes and each entry as a child element; GetInstance reads them back into a new
 * instance. The GenDefault factories build preset lists. The overloads that take available
 * binnings adjust each entry's binning to that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.Log.Utils.Contracts;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// SF Method parameters
    /// </summary>
    [Serializable]
    public class SFParameter : List<SFMethodParameter>, ICloneable
    {
        /// <summary>
        /// XElement Name (Can not be change)
        /// </summary>
        public const string Element_Name = "SFParameter";

        /// <summary>
        /// Target Channel No.
        /// </summary>
        private int targetCh;
        public int TargetCh
        {
            get { return targetCh; }
            set { targetCh = value; }
        }

        /// <summary>
        /// Focus Location
        /// </summary>
        private FocusLocationType sfFocusLocation;
        /// <summary>
        /// Stored by enum name. None of the GenDefault factories set it, so they leave the enum's
        /// default value.
        /// </summary>
        public FocusLocationType SFFocusLocation
        {
            get { return sfFocusLocation; }
            set { sfFocusLocation = value; }
        }

        /// <summary>
        /// Range
        /// </summary>
        private decimal sfRange;
        public decimal SFRange
        {
            get { return sfRange; }
            set { sfRange = value; }
        }

        /// <summary>
        /// Slices
        /// </summary>
        private int sfSlices;
        public int SFSlices
        {
            get { return sfSlices; }
            set { sfSlices = value; }
        }

        /// <summary>
        /// Get instance from XElement
        /// </summary>
        /// <param name="element">XElement to use</param>
        public static SFParameter GetInstance(XElement element)
        {
            SFParameter aContext = new SFParameter();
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
            // All four attributes are always written, since reading requires each of them.
            element.SetAttributeValue(ns + "TargetCh", this.TargetCh);
            element.SetAttributeValue(ns + "SFFocusLocation", this.SFFocusLocation);
            element.SetAttributeValue(ns + "SFRange", this.SFRange);
            element.SetAttributeValue(ns + "SFSlices", this.SFSlices);

            // Entries follow in list order, and reading appends them in document order, so the
            // order survives a round trip.
            foreach (SFMethodParameter p in this)
            {
                element.Add(p.GetElement());
            }

            return element;
        }

        /// <summary>
        /// Set elements from XElement.
        /// </summary>
        /// <param name="element">XElement to use</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attributes are required: the casts throw when one is missing, as does the .Value
            // access for SFFocusLocation.
            this.TargetCh = (int)element.Attribute(ns + "TargetCh");
            this.SFFocusLocation = (FocusLocationType)Enum.Parse(typeof(FocusLocationType), element.Attribute(ns + "SFFocusLocation").Value);

            this.SFRange = (decimal)element.Attribute(ns + "SFRange");
            this.SFSlices = (int)element.Attribute(ns + "SFSlices");

            // Every child element is read as an SFMethodParameter, whatever its name, and appended
            // to this list. The list is empty when this is called from GetInstance.
            foreach (XElement childEle in element.Elements())
            {
                SFMethodParameter param = SFMethodParameter.GetInstance(childEle);
                this.Add(param);
            }
        }

        /// <summary>
        /// Create defalut instance.
        /// </summary>
        /// <returns>new instance</returns>
        public static SFParameter GenDefault_ICM()
        {
            // Builds four entries, one each for confocal fluorescence, epi-fluorescence, phase
            // contrast and bright field. All use binning 8, gain index 0 and power 50; the two
            // fluorescence entries use exposure 50 and the other two use 30.
            SFParameter parameter = new SFParameter
            {
                TargetCh = 1,
                SFRange = 20,
                SFSlices = 11
            };
            parameter.Add(new SFMethodParameter()
            {
                Method = MethodType.ConfocalFluorescence,
                Exposure = 50,
                Gain = new GainSelectParameter()
                {
                    Index = 0,
                },
                Power = 50,
                Binning = 8,
            });
            parameter.Add(new SFMethodParameter()
            {
                Method = MethodType.EpiFluorescence,
                Exposure = 50,
                Gain = new GainSelectParameter()
                {
                    Index = 0,
                },
                Power = 50,
                Binning = 8,
            });
            parameter.Add(new SFMethodParameter()
            {
                Method = MethodType.PhaseContrast,
                Exposure = 30,
                Gain = new GainSelectParameter()
                {
                    Index = 0,
                },
                Power = 50,
                Binning = 8,
            });
            parameter.Add(new SFMethodParameter()
            {
                Method = MethodType.BrightField,
                Exposure = 30,
                Gain = new GainSelectParameter()
                {
                    Index = 0,
                },
                Power = 50,
                Binning = 8,
            });

            return parameter;
        }

        /// <summary>
        /// ICMのデフォルトで、使えるビニングが渡されれば、各ビニングをその中から選ぶ（002 ActionListMaker）。
        /// </summary>
        public static SFParameter GenDefault_ICM(int[] availableBinnings)
        {
            SFParameter parameter = GenDefault_ICM();
            foreach (SFMethodParameter item in parameter)
            {
                // Each default binning of 8 is replaced by what
                // AcquisitionMethodParameterList.GetBinning returns for it and the given array.
                item.Binning = AcquisitionMethodParameterList.GetBinning(item.Binning, availableBinnings);
            }
            return parameter;
        }

        /// <summary>
        /// SS2000用のデフォルト。ICMと同じで、明視野のパワーだけ100（ZSearchParameter.GenDefault_SS2000と同じ）。
        /// 使えるビニングが渡されれば、各ビニングをその中から選ぶ。
        /// </summary>
        public static SFParameter GenDefault_SS2000(int[] availableBinnings = null)
        {
            // Starts from the ICM preset, so only binning and bright field power differ. A null
            // array is passed to GetBinning unchanged.
            SFParameter parameter = GenDefault_ICM();
            foreach (SFMethodParameter item in parameter)
            {
                item.Binning = AcquisitionMethodParameterList.GetBinning(item.Binning, availableBinnings);
                if (item.Method == MethodType.BrightField)
                {
                    item.Power = 100;
                }
            }
            return parameter;
        }

        /// <summary>
        /// Create defalut instance.
        /// </summary>
        /// <returns>new instance</returns>
        public static SFParameter GenDefault_CV1000()
        {
            // Entries come from the SFMethodParameter GenDefault factories rather than the inline
            // values used by GenDefault_ICM.
            SFParameter _SFParameter = new SFParameter();
            _SFParameter.TargetCh = 1;
            _SFParameter.SFRange = 20;
            _SFParameter.SFSlices = 11;
            _SFParameter.Add(SFMethodParameter.GenDefault_Confocal());
            _SFParameter.Add(SFMethodParameter.GenDefault_Epi());
            _SFParameter.Add(SFMethodParameter.GenDefault_PH());
            _SFParameter.Add(SFMethodParameter.GenDefault_BrightField());

            return _SFParameter;
        }

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns>cloned object</returns>
        public object Clone()
        {
            // Builds a new list instead of calling MemberwiseClone, which would leave the copy
            // sharing the base list's storage. Each entry is cloned too, so edits to copied
            // entries do not reach this list.
            SFParameter copyObj = new SFParameter()
            {
                TargetCh = this.TargetCh,
                SFFocusLocation = this.SFFocusLocation,
                SFRange = this.SFRange,
                SFSlices = this.SFSlices,
            };
            foreach (SFMethodParameter p in this)
            {
                copyObj.Add((SFMethodParameter)p.Clone());
            }
            return copyObj;
        }
    }
}
