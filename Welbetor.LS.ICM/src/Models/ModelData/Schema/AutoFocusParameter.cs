/*
 * Holds one named set of autofocus peak settings and converts it to and from an XML element in the
 * ICMSchemaUtil.NS namespace. The set has five optional slots, all of type AutoFocusPeakParameter,
 * and a slot's identity is carried only by the child element name it is written under. Because of
 * that, GetElement and SetValuesFromXElement must use the same name constant for each slot, or a
 * slot written by one is lost by the other. GetInstance builds an empty object and fills it from
 * an element, and GetElement writes the non-null slots back out in a fixed order. The GenDefault_
 * factories each return a newly built set with hard-coded values, filling between one and four
 * slots; none of them fills Peak2AirShortParameter.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Runtime serialization of a [Serializable] type walks its private fields rather than its
    /// properties, so renaming or retyping a field changes the serialized form even when the public
    /// properties stay the same.
    /// </summary>
    [Serializable]
    public class AutoFocusParameter
    {
        /// <summary>
        /// Name of the root element that GetElement creates. SetValuesFromXElement never checks the
        /// root name, so GetInstance reads whatever element it is handed.
        /// </summary>
        public const string Element_Name = "AutoFocusParameter";
        /// <summary>
        /// One child element name per slot, shared by writer and reader. Changing a value renames
        /// the element in new output, and elements written under the former name no longer load
        /// into that slot, which then stays null without any error.
        /// </summary>
        public const string Peak1AnyShortParameter_Element_Name = "Peak1AnyShortParameter";
        public const string Peak2LiqShortParameter_Element_Name  = "Peak2LiqShortParameter";
        public const string Peak2AirShortParameter_Element_Name  = "Peak2AirShortParameter";
        public const string Peak2LiqLongParameter_Element_Name = "Peak2LiqLongParameter";
        public const string Peak2AirLongParameter_Element_Name = "Peak2AirLongParameter";

        /// <summary>
        /// ProductName is the only value stored as an attribute. The five slots stay null until
        /// assigned, and a null slot is left out of the XML entirely rather than written as an
        /// empty element.
        /// </summary>
        string productName;
        AutoFocusPeakParameter peak1AnyShortParameter;
        AutoFocusPeakParameter peak2LiqShortParameter;
        /// <summary>
        /// No GenDefault_ factory in this class assigns this slot, so it is set only by a caller or
        /// by reading an element that has a Peak2AirShortParameter child.
        /// </summary>
        AutoFocusPeakParameter peak2AirShortParameter;
        AutoFocusPeakParameter peak2LiqLongParameter;
        AutoFocusPeakParameter peak2AirLongParameter;
        /// <summary>
        /// The properties are plain pass-throughs with no validation. A slot setter stores the
        /// reference it is given, so the caller and this object then hold the same
        /// AutoFocusPeakParameter.
        /// </summary>
        public string ProductName { get => productName; set => productName = value; }
        public AutoFocusPeakParameter Peak1AnyShortParameter { get => peak1AnyShortParameter; set => peak1AnyShortParameter = value; }
        public AutoFocusPeakParameter Peak2LiqShortParameter { get => peak2LiqShortParameter; set => peak2LiqShortParameter = value; }
        public AutoFocusPeakParameter Peak2AirShortParameter { get => peak2AirShortParameter; set => peak2AirShortParameter = value; }
        public AutoFocusPeakParameter Peak2LiqLongParameter { get => peak2LiqLongParameter; set => peak2LiqLongParameter = value; }
        public AutoFocusPeakParameter Peak2AirLongParameter { get => peak2AirLongParameter; set => peak2AirLongParameter = value; }

        /// <summary>
        /// Always reads with ICMSchemaUtil.NS, the same namespace GetElement writes, so an element
        /// produced by GetElement reads back into an equivalent set. The element must be non-null,
        /// because SetValuesFromXElement calls a member on it first. An element in any other
        /// namespace still yields an object, but with a null ProductName and every slot null,
        /// because each namespaced lookup finds nothing.
        /// </summary>
        public static AutoFocusParameter GetInstance(XElement element)
        {
            AutoFocusParameter data = new AutoFocusParameter();
            data.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return data;
        }

        /// <summary>
        /// Each child comes from the slot's own GetElement, which is handed the element name to
        /// use. Example: for GenDefault_ICM_PLAPON2X the result carries the ProductName attribute
        /// and four children in the order Peak1AnyShort, Peak2LiqShort, Peak2LiqLong, Peak2AirLong;
        /// no Peak2AirShort child is written because that slot is null.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The attribute name is namespace-qualified rather than a plain attribute name, and
            // the reader looks up the same qualified name. SetAttributeValue with a null value
            // adds no attribute, so a null ProductName is simply omitted and reads back as null.
            element.SetAttributeValue(ns + "ProductName", this.ProductName);
            // These blocks fix the order of the children. The reader finds children by name, not
            // by position, so reordering the blocks changes the output order but not what
            // SetValuesFromXElement reads back.
            if (this.Peak1AnyShortParameter != null)
            {
                element.Add(this.Peak1AnyShortParameter.GetElement(Peak1AnyShortParameter_Element_Name));
            }
            if (this.Peak2LiqShortParameter != null)
            {
                element.Add(this.Peak2LiqShortParameter.GetElement(Peak2LiqShortParameter_Element_Name));
            }
            if (this.Peak2AirShortParameter != null)
            {
                element.Add(this.Peak2AirShortParameter.GetElement(Peak2AirShortParameter_Element_Name));
            }
            if (this.Peak2LiqLongParameter != null)
            {
                element.Add(this.Peak2LiqLongParameter.GetElement(Peak2LiqLongParameter_Element_Name));
            }
            if (this.Peak2AirLongParameter != null)
            {
                element.Add(this.Peak2AirLongParameter.GetElement(Peak2AirLongParameter_Element_Name));
            }
            return element;
        }

        /// <summary>
        /// Only assigns and never clears. It runs on the fresh object made by GetInstance, so any
        /// child that is absent leaves its slot null. If an element holds two children with the
        /// same slot name, Element returns the first and the second is ignored.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit string conversion of an XAttribute yields null when the attribute is
            // missing, so an absent ProductName gives null instead of throwing.
            this.ProductName = (string)element.Attribute(ns + "ProductName");
            // Each slot follows the same pattern: look the child up by its namespaced name and
            // parse it only if it is present. The parsing itself is left to
            // AutoFocusPeakParameter.GetInstance.
            var peak1AnyShortParameter = element.Element(ns + Peak1AnyShortParameter_Element_Name);
            if (peak1AnyShortParameter != null)
            {
                this.Peak1AnyShortParameter = AutoFocusPeakParameter.GetInstance(peak1AnyShortParameter);
            }
            var peak2LiqShortParameter = element.Element(ns + Peak2LiqShortParameter_Element_Name);
            if (peak2LiqShortParameter != null)
            {
                this.Peak2LiqShortParameter = AutoFocusPeakParameter.GetInstance(peak2LiqShortParameter);
            }
            var peak2AirShortParameter = element.Element(ns + Peak2AirShortParameter_Element_Name);
            if (peak2AirShortParameter != null)
            {
                this.Peak2AirShortParameter = AutoFocusPeakParameter.GetInstance(peak2AirShortParameter);
            }
            var peak2LiqLongParameter = element.Element(ns + Peak2LiqLongParameter_Element_Name);
            if (peak2LiqLongParameter != null)
            {
                this.Peak2LiqLongParameter = AutoFocusPeakParameter.GetInstance(peak2LiqLongParameter);
            }
            var peak2AirLongParameter = element.Element(ns + Peak2AirLongParameter_Element_Name);
            if (peak2AirLongParameter != null)
            {
                this.Peak2AirLongParameter = AutoFocusPeakParameter.GetInstance(peak2AirLongParameter);
            }
        }

        /// <summary>
        /// Every factory builds new objects on each call, so a caller may change the result without
        /// affecting later calls. Factories in this first group (GenDefault_CV1000_ names) fill
        /// Peak1AnyShortParameter and sometimes Peak2LiqShortParameter, and never set RECINTERVAL,
        /// which keeps whatever value AutoFocusPeakParameter gives it. Here the two slots match
        /// field for field except PEAKNUM, 1 versus 2, and both AVRGNUM values are 100.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO10X2()
        {
            var ret = new AutoFocusParameter();
            // ProductName strings repeat across the two groups. This value is also used by
            // GenDefault_ICM_UPLSAPO10X2 with different numbers, so a ProductName alone does not
            // show which factory produced a set.
            ret.ProductName = "UPLSAPO10X2";
            // CGRANGE is 500 in every slot of every factory in this class.
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -300,
            };
            // The second slot is its own object literal, not a copy of the first, so editing one
            // slot's numbers leaves the other unchanged.
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -300,
            };
            return ret;
        }
        /// <summary>
        /// Same two slots as the factory above, but here they differ in GAIN as well as PEAKNUM:
        /// GAIN is 0 for PEAKNUM 1 and 1 for PEAKNUM 2. AVRGNUM2 drops to 30 and OBSOFFSET to -200.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO20X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO20X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// Fills only Peak1AnyShortParameter, so GetElement emits a single child. Compared with
        /// GenDefault_CV1000_UPLSAPO20X, RECLEN is 500 instead of 3000 and GAIN is 1 instead of 0.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO20XO()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO20XO";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// Both slots use GAIN 1 and otherwise carry the numbers of the second slot in
        /// GenDefault_CV1000_UPLSAPO20X. PEAKNUM is the only field that differs between the two
        /// slots.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_LUCPLFLN20X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "LUCPLFLN20X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// A single slot with RECLEN 500 and the lower averaging counts, 50 and 10, that the 40X
        /// factories in this group also use.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLFLN40XO()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLFLN40XO";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 500,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// Two slots that differ only in PEAKNUM, with averaging counts of 50 and 10 and RECLEN
        /// 3000.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO40X2()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO40X2";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// The numbers match GenDefault_CV1000_UPLSAPO40X2 field for field and only ProductName
        /// differs, so a change meant for both must be made in both methods.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_LUCPLFLN40X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "LUCPLFLN40X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// A single slot whose RECTHRESH is 500 rather than the 1000 used above, with AVRGNUM1 30
        /// and RECLEN 500.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO60XO()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO60XO";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 500,
                RECTHRESH = 500,
                AVRGNUM1 = 30,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// A single slot with the largest RECLEN and RECTHRESH in this group, 5000 each, and
        /// OBSOFFSET -300 as in GenDefault_CV1000_UPLSAPO10X2.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO4X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO4X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 5000,
                RECTHRESH = 5000,
                AVRGNUM1 = 30,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -300,

            };
            return ret;
        }
        /// <summary>
        /// Both slots use GAIN 2, RECLEN 2000 and RECTHRESH 500, and PEAKNUM is again the only
        /// difference between them.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO60XW()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO60XW";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 2,
                RECLEN = 2000,
                RECTHRESH = 500,
                AVRGNUM1 = 100,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 2000,
                RECTHRESH = 500,
                AVRGNUM1 = 100,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// A single slot with RECLEN 200, the smallest RECLEN in the class, and both averaging
        /// counts at 10.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO100XO()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO100XO";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 2,
                RECLEN = 200,
                RECTHRESH = 500,
                AVRGNUM1 = 10,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// Two slots with RECLEN 3000 and RECTHRESH 500 that differ only in PEAKNUM.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO30XS()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO30XS";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 500,
                AVRGNUM1 = 100,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 500,
                AVRGNUM1 = 100,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// Two slots with RECLEN 2500 and AVRGNUM1 30 that differ only in PEAKNUM. This is the last
        /// factory that leaves RECINTERVAL unset; every slot in the factories below sets it
        /// explicitly.
        /// </summary>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO60XS()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO60XS";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 2500,
                RECTHRESH = 500,
                AVRGNUM1 = 30,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 2500,
                RECTHRESH = 500,
                AVRGNUM1 = 30,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
            };
            return ret;
        }
        /// <summary>
        /// Factories in the second group (GenDefault_ICM_ names) set RECINTERVAL in every slot and
        /// may also fill the Long slots. This one fills four slots, all with GAIN 0, RECINTERVAL 9
        /// and both averaging counts at 100. PEAKNUM is an ordinary field and is not derived from
        /// the slot name: both Peak2Liq slots here carry PEAKNUM 1, and only Peak2AirLongParameter
        /// carries 2.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_PLAPON2X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "PLAPON2X";
            // OBSOFFSET is -5000 in this slot and -4000 in the other three. This is one of only
            // two factories whose slots differ in OBSOFFSET; GenDefault_ICM_UPLSAPO4X is the
            // other.
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 1500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -5000,
                RECINTERVAL = 9,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 1500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -4000,
                RECINTERVAL = 9,
            };
            // Peak2LiqLongParameter differs from Peak2LiqShortParameter only in RECLEN, 2500
            // versus 1500. Peak2AirLongParameter then differs from it only in PEAKNUM.
            ret.Peak2LiqLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 2500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -4000,
                RECINTERVAL = 9,
            };
            ret.Peak2AirLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 2500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -4000,
                RECINTERVAL = 9,
            };
            return ret;
        }
        /// <summary>
        /// Four slots, all with GAIN 0 and RECINTERVAL 9 as in GenDefault_ICM_PLAPON2X. The Short
        /// slots use PEAKNUM 1 with RECLEN 600 and 1000 and OBSOFFSET -2000 and -500. The Long
        /// slots use PEAKNUM 2, RECLEN 2500 and OBSOFFSET -2000. It shares its ProductName with
        /// GenDefault_CV1000_UPLSAPO4X, whose single slot has different values throughout.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO4X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO4X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 600,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -2000,
                RECINTERVAL = 9,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 1000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -500,
                RECINTERVAL = 9,
            };
            ret.Peak2LiqLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 2500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -2000,
                RECINTERVAL = 9,
            };
            ret.Peak2AirLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 2500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 100,
                CGRANGE = 500,
                OBSOFFSET = -2000,
                RECINTERVAL = 9,
            };
            return ret;
        }
        /// <summary>
        /// Four slots in which RECINTERVAL is 0 for the Short slots and 1 for the Long ones; every
        /// later four-slot factory repeats this 0/1 split. Going from Peak2LiqShortParameter to
        /// Peak2LiqLongParameter, RECLEN changes from 3000 to 8000 and RECINTERVAL from 0 to 1.
        /// Peak2AirLongParameter then differs from Peak2LiqLongParameter only in GAIN, 0 instead of
        /// 1.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO10X2()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO10X2";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 800,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 50,
                CGRANGE = 500,
                OBSOFFSET = -300,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 50,
                CGRANGE = 500,
                OBSOFFSET = -300,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 50,
                CGRANGE = 500,
                OBSOFFSET = -300,
                RECINTERVAL = 1,
            };
            ret.Peak2AirLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 50,
                CGRANGE = 500,
                OBSOFFSET = -300,
                RECINTERVAL = 1,
            };
            return ret;
        }
        /// <summary>
        /// Only two slots, so both Long slots stay null and GetElement writes two children.
        /// Compared with the first-group factory that uses the same ProductName,
        /// Peak1AnyShortParameter has RECLEN 500 instead of 3000, and Peak2LiqShortParameter has
        /// GAIN 2 instead of 1.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO20X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO20X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            return ret;
        }
        /// <summary>
        /// Two slots with averaging counts of 50 and 10. The second slot has GAIN 2 and RECLEN
        /// 1500, whereas GenDefault_CV1000_UPLSAPO40X2 uses GAIN 1 and RECLEN 3000 in both of its
        /// slots.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO40X2()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLSAPO40X2";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 500,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 1500,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            return ret;
        }
        /// <summary>
        /// Follows the four-slot layout of GenDefault_ICM_UPLSAPO10X2, but with averaging counts
        /// 100 and 30 and OBSOFFSET -200. It uses GAIN 2 for both Peak2Liq slots and GAIN 0 for
        /// Peak1AnyShortParameter and Peak2AirLongParameter.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN20X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "LUCPLFLN20X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 1,
            };
            ret.Peak2AirLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 1,
            };
            return ret;
        }
        /// <summary>
        /// Carries the same numbers as GenDefault_ICM_LUCPLFLN20X field for field; only ProductName
        /// differs.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_UCPLFLN20X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UCPLFLN20X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 1,
            };
            ret.Peak2AirLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 1,
            };
            return ret;
        }
        /// <summary>
        /// Same layout and GAIN 2 Peak2Liq slots as GenDefault_ICM_LUCPLFLN20X, but GAIN is 1 in
        /// Peak1AnyShortParameter and Peak2AirLongParameter, and the averaging counts are 50 and
        /// 10.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN40X()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "LUCPLFLN40X";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 1,
                RECLEN = 500,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 1,
            };
            ret.Peak2AirLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 50,
                AVRGNUM2 = 10,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 1,
            };
            return ret;
        }
        /// <summary>
        /// Matches GenDefault_ICM_UPLSAPO10X2 in every slot except Peak2AirLongParameter.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_UPLFLN10X2PH()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "UPLFLN10X2PH";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 800,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 50,
                CGRANGE = 500,
                OBSOFFSET = -300,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 50,
                CGRANGE = 500,
                OBSOFFSET = -300,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 1,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 50,
                CGRANGE = 500,
                OBSOFFSET = -300,
                RECINTERVAL = 1,
            };
            // RECLEN here is 3000 rather than the 8000 in Peak2LiqLongParameter. This is the only
            // four-slot factory whose two Long slots differ in RECLEN.
            ret.Peak2AirLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 50,
                CGRANGE = 500,
                OBSOFFSET = -300,
                RECINTERVAL = 1,
            };
            return ret;
        }
        /// <summary>
        /// The third factory that uses the numbers of GenDefault_ICM_LUCPLFLN20X, differing only in
        /// ProductName, so a change meant for all three must be repeated in each method.
        /// </summary>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN20XPH()
        {
            var ret = new AutoFocusParameter();
            ret.ProductName = "LUCPLFLN20XPH";
            ret.Peak1AnyShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 1,
                GAIN = 0,
                RECLEN = 500,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqShortParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 3000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 0,
            };
            ret.Peak2LiqLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 2,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 1,
            };
            ret.Peak2AirLongParameter = new AutoFocusPeakParameter()
            {
                PEAKNUM = 2,
                GAIN = 0,
                RECLEN = 8000,
                RECTHRESH = 1000,
                AVRGNUM1 = 100,
                AVRGNUM2 = 30,
                CGRANGE = 500,
                OBSOFFSET = -200,
                RECINTERVAL = 1,
            };
            return ret;
        }
    }
}
