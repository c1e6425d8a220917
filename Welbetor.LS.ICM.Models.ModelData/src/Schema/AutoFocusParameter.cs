/*
 * Holds one set of named peak settings and moves it to and from LINQ to XML in the
 * ICMSchemaUtil.NS namespace: five optional AutoFocusPeakParameter slots, plus ProductName,
 * BaseRecLen and a list of hash strings. GetElement and GetHashInformationElement both go through
 * SetValuesToXElement and differ only in whether LegacyHashList is written. GetInstance and
 * UpdateParameter both go through SetValuesFromXElement, so the write and read paths must stay
 * matched in names and in how absent values are treated. XMLDataHash caches a hash of the text of
 * GetHashInformationElement, so it covers every written value except LegacyHashList. The static
 * methods build fixed presets, and several ICM presets fill LegacyHashList by building other
 * presets and hashing them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// AOF機能調整用のパラメータ
    /// </summary>
    [Serializable]
    public class AutoFocusParameter
    {
        /// <summary>
        /// Local name of the root element, used by both GetElement and GetHashInformationElement.
        /// Changing it changes the stored XML and the text that XMLDataHash is computed from. The
        /// reader does not check the root name: SetValuesFromXElement accepts whatever element it
        /// is handed.
        /// </summary>
        public const string Element_Name = "AutoFocusParameter";
        /// <summary>
        /// Child element names for the five peak slots. Each name is passed to
        /// AutoFocusPeakParameter.GetElement when writing and looked up as ns plus this name when
        /// reading. Writer and reader share one string, so renaming a constant stops already stored
        /// XML from filling that slot.
        /// </summary>
        public const string Peak1AnyShortParameter_Element_Name = "Peak1AnyShortParameter";
        /// <summary>
        /// Filled by every preset except the five CV1000 presets that set only
        /// Peak1AnyShortParameter (UPLSAPO20XO, UPLFLN40XO, UPLSAPO60XO, UPLSAPO4X and
        /// UPLSAPO100XO).
        /// </summary>
        public const string Peak2LiqShortParameter_Element_Name = "Peak2LiqShortParameter";
        /// <summary>
        /// No preset in this class fills Peak2AirShortParameter. This element appears in XML only
        /// when a caller sets that slot, or when it was present in XML read through GetInstance or
        /// UpdateParameter.
        /// </summary>
        public const string Peak2AirShortParameter_Element_Name = "Peak2AirShortParameter";
        /// <summary>
        /// Filled only by ICM and CQ presets. Every preset that sets this slot also sets
        /// Peak2AirLongParameter, and the reverse holds too.
        /// </summary>
        public const string Peak2LiqLongParameter_Element_Name = "Peak2LiqLongParameter";
        /// <summary>
        /// In the presets, this slot has GAIN 0 except in the three LUCPLFLN40X presets that fill
        /// it (ICM, ICM _R121 and CQ), which use GAIN 1.
        /// </summary>
        public const string Peak2AirLongParameter_Element_Name = "Peak2AirLongParameter";
        /// <summary>
        /// Written only in full-set mode (GetElement). GetHashInformationElement leaves it out,
        /// which keeps the list's contents from feeding into XMLDataHash.
        /// </summary>
        public const string LegacyHashList_Element_Name = "LegacyHashList";
        /// <summary>
        /// Used only when writing. GetLegacyHashList reads every child of the list element whatever
        /// its name, so items stored under another name are still picked up.
        /// </summary>
        public const string LegacyHashListItem_Element_Name = "Item";

        /// <summary>
        /// Written as a namespaced ProductName attribute. When it is null,
        /// XElement.SetAttributeValue removes the attribute instead of writing an empty one, and
        /// reading then yields null again, so null survives a round trip.
        /// </summary>
        private string productName;
        /// <summary>
        /// Zero counts as not set: SetValuesToXElement writes no attribute for 0, and
        /// SetValuesFromXElement maps a missing attribute back to 0. Example: BaseRecLen 1720 is
        /// written as BaseRecLen="1720", while BaseRecLen 0 writes nothing. Negative values are
        /// written as they are.
        /// </summary>
        private int baseRecLen;
        /// <summary>
        /// The five slots are independent of each other. A null slot writes no child element and is
        /// read back as null. Every preset in this class fills Peak1AnyShortParameter.
        /// </summary>
        private AutoFocusPeakParameter peak1AnyShortParameter;
        private AutoFocusPeakParameter peak2LiqShortParameter;
        private AutoFocusPeakParameter peak2AirShortParameter;
        private AutoFocusPeakParameter peak2LiqLongParameter;
        private AutoFocusPeakParameter peak2AirLongParameter;
        /// <summary>
        /// Null and empty are kept apart. Null writes no list element and reads back as null; an
        /// empty list writes an empty LegacyHashList element and reads back as an empty list.
        /// </summary>
        private List<string> legacyHashList;

        /// <summary>
        /// 機種
        /// </summary>
        public string ProductName { get { return this.productName; } set { this.productName = value; } }
        /// <summary>
        /// 共通部分RecLen.
        /// </summary>
        public int BaseRecLen { get { return this.baseRecLen; } set { this.baseRecLen = value; } }
        /// <summary>
        /// 高さ計測の解析用 XML [Peak1AnyShortParameter]
        /// </summary>
        public AutoFocusPeakParameter Peak1AnyShortParameter { get { return this.peak1AnyShortParameter; } set { this.peak1AnyShortParameter = value; } }
        /// <summary>
        /// 高さ計測の解析用 XML [Peak2LiqShortParameter]
        /// </summary>
        public AutoFocusPeakParameter Peak2LiqShortParameter { get { return this.peak2LiqShortParameter; } set { this.peak2LiqShortParameter = value; } }
        /// <summary>
        /// 高さ計測の解析用 XML [Peak2AirShortParameter]
        /// </summary>
        public AutoFocusPeakParameter Peak2AirShortParameter { get { return this.peak2AirShortParameter; } set { this.peak2AirShortParameter = value; } }
        /// <summary>
        /// 高さ計測の解析用 XML [Peak2LiqLongParameter]
        /// </summary>
        public AutoFocusPeakParameter Peak2LiqLongParameter { get { return this.peak2LiqLongParameter; } set { this.peak2LiqLongParameter = value; } }
        /// <summary>
        /// 高さ計測の解析用 XML [Peak2AirLongParameter]
        /// </summary>
        public AutoFocusPeakParameter Peak2AirLongParameter { get { return this.peak2AirLongParameter; } set { this.peak2AirLongParameter = value; } }
        /// <summary>
        /// 過去のParameter XMLのHash値。
        /// </summary>
        public List<string> LegacyHashList { get { return this.legacyHashList; } set { this.legacyHashList = value; } }

        /// <summary>
        /// Cache behind XMLDataHash, null until the getter or UpdateDataHash fills it. Neither the
        /// property setters nor UpdateParameter reset it, so once filled it keeps the hash of the
        /// values at that moment until UpdateDataHash runs again. Being protected, a derived class
        /// can also clear or set it.
        /// </summary>
        protected int? xmlDataHash;
        /// <summary>
        /// 属性の Hash値。 GetHashInformationElement() の ToString() に対する Hash。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int XMLDataHash
        {
            // Marked XmlIgnore and has no setter, so XmlSerializer output never carries the hash;
            // it is always derived from the current values on demand.
            get
            {
                // The first read builds the hash element and stores the result; later reads return
                // the stored number without rebuilding any XML. After changing any property, call
                // UpdateDataHash before reading, or this returns the value computed earlier.
                if (!xmlDataHash.HasValue) UpdateDataHash();
                return xmlDataHash.Value;
            }
        }

        /// <summary>
        /// Recomputes the cache from the current values. Call it after editing properties, or after
        /// UpdateParameter, whenever XMLDataHash must reflect the new state.
        /// </summary>
        public void UpdateDataHash()
        {
            // Serializes the hash element with XElement.ToString(), which indents by default, and
            // hashes that text through StringUtil.GetHashCode. Anything that changes the text also
            // changes the hash even when the values mean the same: attribute order, element order,
            // the icm prefix declaration, or how a child formats its numbers.
            xmlDataHash = StringUtil.GetHashCode(GetHashInformationElement().ToString());
        }

        /// <summary>
        /// XML全体構成のHash Values算定用パラメータ XElement.
        /// 更新条件見直し用。
        /// </summary>
        /// <returns>HashValues獲得用 XElement</returns>
        public XElement GetHashInformationElement()
        {
            // Uses the same namespace object as the reader and as GetElement, so qualified names
            // in both forms match.
            var ns = ICMSchemaUtil.NS;
            // A fresh element on each call, so values are never appended twice to an earlier
            // result.
            var element = new XElement(ns + Element_Name);
            // false leaves LegacyHashList out, so the hash covers only ProductName, BaseRecLen and
            // the peak slots. Adding entries to the list never changes XMLDataHash, and a preset's
            // own hash does not depend on the hashes listed inside it.
            SetValuesToXElement(element, ns, false);
            // Declares the icm prefix on the root, so ToString writes the namespaced attributes
            // and elements with that prefix in one fixed form. It is set after the values, so it
            // comes last among the root attributes. Moving or removing this line changes the
            // serialized text and therefore every XMLDataHash.
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            // Returned without the LegacyHashList child; a GetInstance on this element therefore
            // yields an instance whose LegacyHashList is null.
            return element;
        }
        /// <summary>
        /// 指定パラメータの値を取り込む。
        /// LegacyHashList は残す。
        /// </summary>
        /// <param name="param">取り込み元のパラメータ</param>
        public void UpdateParameter(AutoFocusParameter param)
        {
            // Reads param through its hash element, so only what XMLDataHash covers is taken over
            // and param's LegacyHashList is never copied. A null param throws
            // NullReferenceException here, before any field of this instance changes.
            var hashValues = param.GetHashInformationElement();
            // Keeps the current list reference, because the element built above has no list child.
            // Without this, SetValuesFromXElement would set LegacyHashList to null.
            var backupBaseHash = LegacyHashList;
            // Replaces ProductName, BaseRecLen and all five slots rather than merging. A slot that
            // is null in param becomes null here, and a BaseRecLen of 0 in param becomes 0 here.
            SetValuesFromXElement(hashValues, ICMSchemaUtil.NS);
            // Puts the same list object back, so its entries are exactly as before. xmlDataHash is
            // not reset here, so call UpdateDataHash if XMLDataHash must now describe the values
            // taken from param.
            LegacyHashList = backupBaseHash;
        }

        /// <summary>
        /// XElement からインスタンスを生成する。
        /// </summary>
        /// <param name="element">params</param>
        /// <returns>インスタンス</returns>
        public static AutoFocusParameter GetInstance(XElement element)
        {
            // Starts from default field values. SetValuesFromXElement then assigns every field,
            // including LegacyHashList, which stays null when the element has no list child.
            AutoFocusParameter ap = new AutoFocusParameter();
            // element must not be null. Lookups are qualified with ICMSchemaUtil.NS, so
            // unqualified attributes or children are ignored and leave their fields null or 0.
            ap.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            // The returned instance has no cached hash yet; its first XMLDataHash read computes
            // one from the values just read.
            return ap;
        }

        /// <summary>
        /// パラメータを XML Element化するメソッド
        /// - PeakParameter
        /// - LegacyHashList
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            // Same namespace as the reader, so GetInstance(GetElement()) reads back every value
            // written here.
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // true also writes LegacyHashList when it is not null; this is the complete form. No
            // xmlns:icm declaration is added here, so the prefix used is left to the tree this
            // element ends up in.
            SetValuesToXElement(element, ns, true);
            // The element holds no link back to this instance; later property changes are not
            // reflected in it.
            return element;
        }

        /// <summary>
        /// パラメータを XML Element化するメソッド
        /// - PeakParameter
        /// - LegacyHashList
        /// </summary>
        /// <param name="element">パラメータ化対象のXElement</param>
        /// <param name="ns">Namespace</param>
        private void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            // Values are written in a fixed order: ProductName, BaseRecLen, the five slots in
            // declaration order, then LegacyHashList. That order is part of the text hashed by
            // XMLDataHash. A null ProductName removes the attribute rather than writing an empty
            // one.
            element.SetAttributeValue(ns + "ProductName", ProductName);

            // Zero is omitted, and SetValuesFromXElement maps the missing attribute back to 0, so
            // 0 and absent stand for the same value.
            if (0 != BaseRecLen)
            {
                element.SetAttributeValue(ns + "BaseRecLen", BaseRecLen);
            }
            // A null slot writes nothing. AutoFocusPeakParameter.GetElement builds each child
            // under the slot's element name, which the reader relies on to put it back in the same
            // slot.
            if (null != Peak1AnyShortParameter)
            {
                element.Add(Peak1AnyShortParameter.GetElement(Peak1AnyShortParameter_Element_Name));
            }
            if (null != Peak2LiqShortParameter)
            {
                element.Add(Peak2LiqShortParameter.GetElement(Peak2LiqShortParameter_Element_Name));
            }
            if (null != Peak2AirShortParameter)
            {
                element.Add(Peak2AirShortParameter.GetElement(Peak2AirShortParameter_Element_Name));
            }
            if (null != Peak2LiqLongParameter)
            {
                element.Add(Peak2LiqLongParameter.GetElement(Peak2LiqLongParameter_Element_Name));
            }
            if (null != Peak2AirLongParameter)
            {
                element.Add(Peak2AirLongParameter.GetElement(Peak2AirLongParameter_Element_Name));
            }
            if (isFullSetMode) // LegacyHashList は fullset 以外では入れない。
            {
                // An empty list still writes an empty LegacyHashList element, which reads back as
                // an empty list; null writes nothing and reads back as null.
                if (null != LegacyHashList)
                {
                    element.Add(GetElementLegacyHashList());
                }
            }
        }

        /// <summary>
        /// XML Element からパラメータを設定するメソッド
        /// - PeakParameter
        /// - LegacyHashList
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Casting a missing attribute to string yields null, so a missing ProductName clears
            // any earlier value instead of keeping it.
            ProductName = (string)element.Attribute(ns + "ProductName");
            var t = element.Attribute(ns + "BaseRecLen");
            // The explicit int conversion of XAttribute parses the text as an XML integer and
            // throws FormatException on anything else. A missing attribute yields 0, matching the
            // writer's rule that 0 is not written.
            BaseRecLen = (null != t)? (int)t : 0;
            var p1as = element.Element(ns + Peak1AnyShortParameter_Element_Name);
            // Each slot is looked up in ns by its element name and set to null when missing, so
            // this method replaces every slot rather than merging into existing values.
            Peak1AnyShortParameter = (null != p1as)? AutoFocusPeakParameter.GetInstance(p1as) : null;
            var p2ls = element.Element(ns + Peak2LiqShortParameter_Element_Name);
            Peak2LiqShortParameter = (null != p2ls)? AutoFocusPeakParameter.GetInstance(p2ls) : null;
            var p2as = element.Element(ns + Peak2AirShortParameter_Element_Name);
            // Peak2AirShortParameter is read like the other slots, even though no preset here
            // fills it; XML from elsewhere can still set it.
            Peak2AirShortParameter = (null != p2as)? AutoFocusPeakParameter.GetInstance(p2as) : null;
            var p2ll = element.Element(ns + Peak2LiqLongParameter_Element_Name);
            Peak2LiqLongParameter = (null != p2ll)? AutoFocusPeakParameter.GetInstance(p2ll) : null;
            var p2al = element.Element(ns + Peak2AirLongParameter_Element_Name);
            Peak2AirLongParameter = (null != p2al)? AutoFocusPeakParameter.GetInstance(p2al) : null;
            var llist = element.Element(ns + LegacyHashList_Element_Name);
            // An absent list element gives null; a present but empty one gives an empty list. This
            // assignment is why UpdateParameter has to save and restore the list around its call.
            LegacyHashList = (null != llist)? GetLegacyHashList(llist) : null;
        }

        /// <summary>
        /// Builds the list element with one Item per entry. It assumes LegacyHashList is not null,
        /// which SetValuesToXElement checks before calling it.
        /// </summary>
        private XElement GetElementLegacyHashList()
        {
            var element = new XElement(ICMSchemaUtil.NS + LegacyHashList_Element_Name);
            // Walks in index order, so the written order equals the list order, and
            // GetLegacyHashList keeps that order when reading.
            for (int i = 0; i < LegacyHashList.Count; i++)
            {
                // A null entry gives an empty Item element, which GetLegacyHashList reads back as
                // an empty string, so null entries come back as empty strings.
                element.Add(new XElement(ICMSchemaUtil.NS + LegacyHashListItem_Element_Name, LegacyHashList[i]));
            }
            return element;
        }

        /// <summary>
        /// Reads the text of every direct child in document order, ignoring element names and
        /// namespaces. Example: a LegacyHashList holding Item 12 and Item 34 gives the list ["12",
        /// "34"]. Markup nested inside an item is flattened into one string by XElement.Value.
        /// </summary>
        private static List<string> GetLegacyHashList(XElement element)
        {
            var result = new List<string>();
            foreach (var e in element.Elements())
            {
                result.Add(e.Value);
            }
            return result;
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO10X2()
        {
            // CV1000 presets set neither RECINTERVAL nor BaseRecLen, so RECINTERVAL keeps the
            // AutoFocusPeakParameter default and no BaseRecLen attribute is written; none of them
            // sets LegacyHashList. Here the two slots hold the same numbers and differ only in
            // PEAKNUM (1 and 2): GAIN 0, RECLEN 3000, RECTHRESH 1000, AVRGNUM1 and AVRGNUM2 100,
            // OBSOFFSET -300. Each call returns a new instance, so callers may change the result
            // without affecting later calls.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO10X2",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    MINIMUMOFFSET = 3000,
                },
            };    
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO20X()
        {
            // Two slots with RECLEN 3000 and AVRGNUM2 30 that differ only in PEAKNUM and GAIN
            // (Peak1AnyShortParameter 0, Peak2LiqShortParameter 1). Compared with the CV1000
            // UPLSAPO10X2 preset, AVRGNUM2 is 30 instead of 100 and OBSOFFSET is -200 instead of
            // -300.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO20X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO20XO()
        {
            // Only Peak1AnyShortParameter is set, so this preset's XML carries one slot element
            // and the other four slots stay null. RECLEN is 500, against 3000 in the two-slot
            // CV1000 presets; GAIN is 1 and AVRGNUM is 100 and 30.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO20XO",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 500,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_LUCPLFLN20X()
        {
            // Same numbers as the CV1000 UPLSAPO20X preset, except that Peak1AnyShortParameter
            // uses GAIN 1 instead of 0, so both slots here have GAIN 1.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN20X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLFLN40XO()
        {
            // A single slot with the lower averaging counts (AVRGNUM1 50, AVRGNUM2 10), RECLEN
            // 500, GAIN 1 and OBSOFFSET -200.
            return new AutoFocusParameter()
            {
                ProductName = "UPLFLN40XO",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 500,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO40X2()
        {
            // Both slots use GAIN 1, RECLEN 3000 and AVRGNUM 50 and 10.
            // GenDefault_CV1000_LUCPLFLN40X holds exactly these numbers too, so the two presets
            // differ only in ProductName, and their XMLDataHash values differ only through that
            // attribute.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO40X2",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_LUCPLFLN40X()
        {
            // Identical to GenDefault_CV1000_UPLSAPO40X2 apart from ProductName. Each method
            // builds its own objects, so editing one preset's numbers does not change the other.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN40X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO60XO()
        {
            // A single slot with RECTHRESH 500, against 1000 in seven of the thirteen CV1000
            // presets, plus AVRGNUM1 30, AVRGNUM2 10 and RECLEN 500.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO60XO",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 30,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO4X()
        {
            // A single slot with the largest CV1000 RECLEN and RECTHRESH, both 5000, plus AVRGNUM
            // 30 and 30 and OBSOFFSET -300. The ICM and CQ UPLSAPO4X presets share this
            // ProductName but use four slots and other numbers, so the factory called decides the
            // result for the same product string.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO4X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 5000,
                    RECTHRESH = 5000,
                    AVRGNUM1 = 30,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO60XW()
        {
            // Both slots use GAIN 2, RECLEN 2000, RECTHRESH 500 and AVRGNUM 100 and 10; apart from
            // PEAKNUM they are identical. Only this preset and UPLSAPO100XO use GAIN 2 within the
            // CV1000 group.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO60XW",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 2,
                    RECLEN = 2000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 2000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO100XO()
        {
            // A single slot with RECLEN 200, the smallest RECLEN in this class, and AVRGNUM1 and
            // AVRGNUM2 both 10; GAIN is 2 and RECTHRESH 500.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO100XO",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 2,
                    RECLEN = 200,
                    RECTHRESH = 500,
                    AVRGNUM1 = 10,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO30XS()
        {
            // Two slots, identical except for PEAKNUM: GAIN 1, RECLEN 3000, RECTHRESH 500, AVRGNUM
            // 100 and 10, OBSOFFSET -200.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO30XS",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CV1000_UPLSAPO60XS()
        {
            // Like GenDefault_CV1000_UPLSAPO30XS, but both slots use RECLEN 2500 and AVRGNUM1 30.
            // The ICM presets that follow set RECINTERVAL explicitly in every slot, unlike this
            // CV1000 group.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO60XS",

                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 2500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 30,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 2500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 30,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_PLAPON2X()
        {
            // Fills the four slots used by the ICM presets and sets BaseRecLen 10000. It is the
            // only ICM preset with RECTHRESH 5000 and AVRGNUM 1000 in every slot. PEAKNUM is 1 in
            // the first three slots and 2 only in Peak2AirLongParameter. LegacyHashList calls the
            // PLAPON2X _R121 and _R146 factories and stores each new instance's XMLDataHash as a
            // decimal string, so each call here builds and hashes two more objects.
            return new AutoFocusParameter()
            {
                ProductName = "PLAPON2X",
                BaseRecLen = 10000,

                Peak1AnyShortParameter = new AutoFocusPeakParameter() // 即値
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 1500,
                    RECTHRESH = 5000,
                    AVRGNUM1 = 1000,
                    AVRGNUM2 = 1000,
                    CGRANGE = 500,
                    OBSOFFSET = -5000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 1000,
                    RECTHRESH = 5000,
                    AVRGNUM1 = 1000,
                    AVRGNUM2 = 1000,
                    CGRANGE = 500,
                    OBSOFFSET = -4000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 5000,
                    AVRGNUM1 = 1000,
                    AVRGNUM2 = 1000,
                    CGRANGE = 500,
                    OBSOFFSET = -4000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 5000,
                    AVRGNUM1 = 1000,
                    AVRGNUM2 = 1000,
                    CGRANGE = 500,
                    OBSOFFSET = -4000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },

                // 改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_PLAPON2X_R121().XMLDataHash.ToString(),
                    GenDefault_ICM_PLAPON2X_R146().XMLDataHash.ToString(),
                },
            };
        }


        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO4X()
        {
            // Four slots, all with GAIN 0, RECTHRESH 1000, AVRGNUM 100 and 100, and RECINTERVAL 9.
            // The two short slots use PEAKNUM 1, and the two long slots use PEAKNUM 2 with RECLEN
            // 2500 and OBSOFFSET -2000. LegacyHashList holds the hash of
            // GenDefault_ICM_UPLSAPO4X_R121, whose only difference is a Peak1AnyShortParameter
            // RECLEN of 1000 instead of 600.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO4X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },

                //改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_UPLSAPO4X_R121().XMLDataHash.ToString(),
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO10X2()
        {
            // Short slots use RECINTERVAL 0 and long slots RECINTERVAL 1. RECLEN rises from 800 in
            // Peak1AnyShortParameter to 3000 in Peak2LiqShortParameter to 8000 in both long slots.
            // GAIN is 1 in the two liquid slots and 0 in the other two. The single LegacyHashList
            // entry comes from the _R121 preset, which differs only in a Peak1AnyShortParameter
            // RECLEN of 3000.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO10X2",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },

                //改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_UPLSAPO10X2_R121().XMLDataHash.ToString(),
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO20X()
        {
            // Only two slots are filled, so the long slots stay null and are not written.
            // Peak1AnyShortParameter has GAIN 0 and RECLEN 500; Peak2LiqShortParameter has GAIN 2
            // and RECLEN 3000; AVRGNUM is 100 and 30. The _R121 preset in LegacyHashList differs
            // only in a Peak1AnyShortParameter RECLEN of 2000.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO20X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },

                //改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_UPLSAPO20X_R121().XMLDataHash.ToString(),
                },
            };
        }
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO40X2()
        {
            // Two slots with AVRGNUM 50 and 10; Peak2LiqShortParameter uses GAIN 2 and RECLEN
            // 1500. LegacyHashList has two entries in this order: the _R121 preset (short-slot
            // RECLEN 2000 and 3000), then the _R123 preset (500 and 3000). The list keeps this
            // order, and GetElement writes the items in the same order.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO40X2",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },

                // 改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_UPLSAPO40X2_R121().XMLDataHash.ToString(),
                    GenDefault_ICM_UPLSAPO40X2_R123().XMLDataHash.ToString(),
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN20X()
        {
            // Sets BaseRecLen 2000, equal to Peak2LiqShortParameter RECLEN here. Nothing in this
            // class links the two, so changing one leaves the other as it is. GAIN runs 0, 2, 2, 0
            // across the four slots, and the long slots use RECLEN 8000 with RECINTERVAL 1. The
            // _R121 preset in LegacyHashList has no BaseRecLen, so its hashed text lacks that
            // attribute, and its short slots use RECLEN 2000 and 3000.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN20X",
                BaseRecLen = 2000,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 2000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },

                // 改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_LUCPLFLN20X_R121().XMLDataHash.ToString(),
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UCPLFLN20X()
        {
            // Has neither BaseRecLen nor LegacyHashList. Its slot values equal those of
            // GenDefault_ICM_LUCPLFLN20X_R121, except a Peak1AnyShortParameter RECLEN of 500
            // instead of 2000. They equal those of GenDefault_ICM_LUCPLFLN20XPH in full, so only
            // ProductName separates the two hashes.
            return new AutoFocusParameter()
            {
                ProductName = "UCPLFLN20X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN40X()
        {
            // BaseRecLen 1720 matches Peak2LiqShortParameter RECLEN 1720. Unlike the other ICM
            // four-slot presets, Peak2AirLongParameter uses GAIN 1 here, and AVRGNUM is 50 and 10.
            // LegacyHashList refers to the _R121 preset, which has no BaseRecLen and uses RECLEN
            // 2000 and 3000 in the two short slots.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN40X",
                BaseRecLen = 1720,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 1720,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },

                // 改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_LUCPLFLN40X_R121().XMLDataHash.ToString(),
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLFLN10X2PH()
        {
            // Matches the ICM UPLSAPO10X2 preset in every slot except Peak2AirLongParameter, whose
            // RECLEN is 3000 instead of 8000 while its RECINTERVAL stays 1. LegacyHashList points
            // to the _R121 preset, which differs only in a Peak1AnyShortParameter RECLEN of 3000
            // instead of 800.
            return new AutoFocusParameter()
            {
                ProductName = "UPLFLN10X2PH",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },

                // 改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_UPLFLN10X2PH_R121().XMLDataHash.ToString(),
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN20XPH()
        {
            // Slot values are the same as in GenDefault_ICM_UCPLFLN20X. This preset adds a
            // LegacyHashList entry for the _R121 preset, whose Peak1AnyShortParameter RECLEN is
            // 2000 instead of 500. Because the list is not hashed, the XMLDataHash of the two
            // presets differs only through ProductName.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN20XPH",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },

                // 改造履歴
                LegacyHashList = new List<string>() {
                    GenDefault_ICM_LUCPLFLN20XPH_R121().XMLDataHash.ToString(),
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLXAPO4X()
        {
            // Matches the ICM UPLSAPO4X preset except for BaseRecLen 5950 and a
            // Peak2LiqShortParameter RECLEN of 595 instead of 1000; there is no LegacyHashList.
            // With RECINTERVAL 9 in that slot, 595 × (9 + 1) = 5950, the same as BaseRecLen, but
            // nothing here derives one number from the other.
            return new AutoFocusParameter()
            {
                ProductName = "UPLXAPO4X",
                BaseRecLen = 5950,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 595,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -500,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLXAPO10X()
        {
            // Same as the ICM UPLSAPO10X2 preset except BaseRecLen 2300 and a
            // Peak2LiqShortParameter RECLEN of 2300 instead of 3000; there is no LegacyHashList.
            return new AutoFocusParameter()
            {
                ProductName = "UPLXAPO10X",
                BaseRecLen = 2300,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 2300,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLXAPO20X()
        {
            // Same as the ICM UPLSAPO20X preset except BaseRecLen 1950 and a
            // Peak2LiqShortParameter RECLEN of 1950 instead of 3000; there is no LegacyHashList,
            // and the long slots stay null.
            return new AutoFocusParameter()
            {
                ProductName = "UPLXAPO20X",
                BaseRecLen = 1950,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 1950,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLXAPO40X()
        {
            // Two slots with the same numbers as the two short slots of
            // GenDefault_ICM_LUCPLFLN40X, including BaseRecLen 1720. Against the ICM UPLSAPO40X2
            // preset, Peak2LiqShortParameter RECLEN is 1720 instead of 1500.
            return new AutoFocusParameter()
            {
                ProductName = "UPLXAPO40X",
                BaseRecLen = 1720,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 1720,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }


        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_PLAPON2X_R121()
        {
            // Within this class, called only from GenDefault_ICM_PLAPON2X, whose LegacyHashList
            // stores this preset's XMLDataHash. It has no BaseRecLen and uses RECTHRESH 1000 and
            // AVRGNUM 100 in every slot, RECLEN 1500 in Peak2LiqShortParameter and OBSOFFSET 0 in
            // Peak2LiqLongParameter, the only non-negative OBSOFFSET in the class. Any edit here
            // changes the string stored in that list on the next call.
            return new AutoFocusParameter()
            {
                ProductName = "PLAPON2X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                    )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                    )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                    )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = 0,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                    )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO4X_R121()
        {
            // Used by GenDefault_ICM_UPLSAPO4X to compute its LegacyHashList entry. It matches
            // that preset except for a Peak1AnyShortParameter RECLEN of 1000 instead of 600. Any
            // edit here changes the string stored in that list on the next call.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO4X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 1000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -2000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO10X2_R121()
        {
            // Source of the LegacyHashList entry of GenDefault_ICM_UPLSAPO10X2. It differs from
            // that preset only in a Peak1AnyShortParameter RECLEN of 3000 instead of 800; the long
            // slots and their RECINTERVAL 1 are the same.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO10X2",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO20X_R121()
        {
            // Source of the LegacyHashList entry of GenDefault_ICM_UPLSAPO20X. It differs only in
            // a Peak1AnyShortParameter RECLEN of 2000 instead of 500.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO20X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 2000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO40X2_R121()
        {
            // First of the two LegacyHashList sources of GenDefault_ICM_UPLSAPO40X2. It uses a
            // Peak1AnyShortParameter RECLEN of 2000 and a Peak2LiqShortParameter RECLEN of 3000,
            // where that preset uses 500 and 1500.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO40X2",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 2000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN20X_R121()
        {
            // Source of the LegacyHashList entry of GenDefault_ICM_LUCPLFLN20X. Unlike that preset
            // it has no BaseRecLen, so no BaseRecLen attribute enters its hashed text, and its
            // short slots use RECLEN 2000 and 3000 instead of 500 and 2000.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN20X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 2000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN40X_R121()
        {
            // Source of the LegacyHashList entry of GenDefault_ICM_LUCPLFLN40X. It has no
            // BaseRecLen and uses short-slot RECLEN 2000 and 3000 instead of 500 and 1720; all
            // other numbers, including the GAIN 1 long air slot, are the same.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN40X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 2000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLFLN10X2PH_R121()
        {
            // Source of the LegacyHashList entry of GenDefault_ICM_UPLFLN10X2PH. It differs only
            // in a Peak1AnyShortParameter RECLEN of 3000 instead of 800; Peak2AirLongParameter
            // keeps RECLEN 3000 here too.
            return new AutoFocusParameter()
            {
                ProductName = "UPLFLN10X2PH",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 3000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_LUCPLFLN20XPH_R121()
        {
            // Source of the LegacyHashList entry of GenDefault_ICM_LUCPLFLN20XPH. Its slots hold
            // the same numbers as GenDefault_ICM_LUCPLFLN20X_R121, so the two differ only in
            // ProductName. It differs from GenDefault_ICM_LUCPLFLN20XPH only in a
            // Peak1AnyShortParameter RECLEN of 2000 instead of 500.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN20XPH",
                Peak1AnyShortParameter = new AutoFocusPeakParameter()
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 2000,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter()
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter()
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_UPLSAPO40X2_R123()
        {
            // Second LegacyHashList source of GenDefault_ICM_UPLSAPO40X2. It differs from that
            // preset only in a Peak2LiqShortParameter RECLEN of 3000 instead of 1500, and from the
            // _R121 preset only in a Peak1AnyShortParameter RECLEN of 500 instead of 2000.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO40X2",
                Peak1AnyShortParameter = new AutoFocusPeakParameter()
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter()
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_ICM_PLAPON2X_R146()
        {
            // Second LegacyHashList source of GenDefault_ICM_PLAPON2X, after _R121. It is
            // identical to _R121 except a Peak2LiqLongParameter OBSOFFSET of -4000 instead of 0.
            // Against GenDefault_ICM_PLAPON2X it lacks BaseRecLen and uses RECTHRESH 1000, AVRGNUM
            // 100 and a Peak2LiqShortParameter RECLEN of 1500, instead of 5000, 1000 and 1000.
            return new AutoFocusParameter()
            {
                ProductName = "PLAPON2X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                    )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                    )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                    )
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
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                    )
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
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        #region CQ 機種のみの登録
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_PLAPON2X()
        {
            // The CQ presets set RECINTERVAL in every slot like the ICM ones, but none of them
            // sets LegacyHashList. This one matches GenDefault_ICM_PLAPON2X in every slot except
            // RECTHRESH 2500 instead of 5000; BaseRecLen is 10000 in both. Its AVRGNUM pairs of
            // 1000 are the largest averaging counts in the class, shared only with that ICM
            // preset.
            return new AutoFocusParameter()
            {
                ProductName = "PLAPON2X",
                BaseRecLen = 10000,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                    )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 1500,
                    RECTHRESH = 2500,
                    AVRGNUM1 = 1000,
                    AVRGNUM2 = 1000,
                    CGRANGE = 500,
                    OBSOFFSET = -5000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                    )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 1000,
                    RECTHRESH = 2500,
                    AVRGNUM1 = 1000,
                    AVRGNUM2 = 1000,
                    CGRANGE = 500,
                    OBSOFFSET = -4000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                    )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 2500,
                    AVRGNUM1 = 1000,
                    AVRGNUM2 = 1000,
                    CGRANGE = 500,
                    OBSOFFSET = -4000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                    )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 2500,
                    AVRGNUM1 = 1000,
                    AVRGNUM2 = 1000,
                    CGRANGE = 500,
                    OBSOFFSET = -4000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLSAPO4X()
        {
            // Matches GenDefault_ICM_UPLSAPO4X in every slot except RECTHRESH 500 instead of 1000.
            // Most CQ presets use RECTHRESH 500 in every slot.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO4X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 600,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -2000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 1000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -500,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -2000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -2000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLSAPO10X2()
        {
            // Compared with GenDefault_ICM_UPLSAPO10X2, RECTHRESH is 500 and the two liquid slots
            // use GAIN 0 instead of 1, so all four slots here have GAIN 0.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO10X2",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 800,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 3000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLSAPO20X()
        {
            // Compared with GenDefault_ICM_UPLSAPO20X, RECTHRESH is 500 and Peak2LiqShortParameter
            // GAIN is 1 instead of 2; the long slots stay null.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO20X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLSAPO40X2()
        {
            // Compared with GenDefault_ICM_UPLSAPO40X2, RECTHRESH is 500 and
            // Peak2LiqShortParameter GAIN is 1 instead of 2, while its RECLEN stays 1500.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAPO40X2",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 1500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_LUCPLFLN20X()
        {
            // Keeps BaseRecLen 2000 from GenDefault_ICM_LUCPLFLN20X but uses RECTHRESH 500.
            // Peak2LiqShortParameter has GAIN 1 and RECLEN 3000 (ICM: GAIN 2, RECLEN 2000), and
            // Peak2LiqLongParameter has GAIN 1 (ICM: 2). So here BaseRecLen and
            // Peak2LiqShortParameter RECLEN are not equal; the class never compares them.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN20X",
                BaseRecLen = 2000,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UCPLFLN20X()
        {
            // Slot values are identical to GenDefault_CQ_LUCPLFLN20X. The two differ in
            // ProductName and in BaseRecLen, which is 0 here and so not written. Against
            // GenDefault_ICM_UCPLFLN20X, RECTHRESH is 500 and the two liquid slots use GAIN 1
            // instead of 2.
            return new AutoFocusParameter()
            {
                ProductName = "UCPLFLN20X",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 3000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_LUCPLFLN40X()
        {
            // Keeps BaseRecLen 1720 and all GAIN values of GenDefault_ICM_LUCPLFLN40X, with
            // RECTHRESH 500 and a Peak2LiqShortParameter RECLEN of 5000 instead of 1720.
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN40X",
                BaseRecLen = 1720,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 5000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
            };
        }
        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLFLN10X2PH()
        {
            // Compared with GenDefault_ICM_UPLFLN10X2PH, RECTHRESH is 500 and every slot uses GAIN
            // 0. Peak2AirLongParameter keeps RECLEN 3000, while Peak2LiqLongParameter uses 8000.
            return new AutoFocusParameter()
            {
                ProductName = "UPLFLN10X2PH",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 800,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 3000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 3000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_LUCPLFLN20XPH()
        {
            // Compared with GenDefault_ICM_LUCPLFLN20XPH, RECTHRESH is 500. Peak2LiqShortParameter
            // uses GAIN 1 and RECLEN 5000 (ICM: GAIN 2, RECLEN 3000), and Peak2LiqLongParameter
            // uses GAIN 1 (ICM: 2).
            return new AutoFocusParameter()
            {
                ProductName = "LUCPLFLN20XPH",

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 5000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLXAPO4X()
        {
            // Same as GenDefault_ICM_UPLXAPO4X except RECTHRESH 500. BaseRecLen 5950, and
            // Peak2LiqShortParameter RECLEN 595 with RECINTERVAL 9, are kept as they are there.
            return new AutoFocusParameter()
            {
                ProductName = "UPLXAPO4X",
                BaseRecLen = 5950,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 600,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -2000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 595,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -500,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -2000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 2500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 100,
                    CGRANGE = 500,
                    OBSOFFSET = -2000,
                    RECINTERVAL = 9,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLXAPO10X()
        {
            // Compared with GenDefault_ICM_UPLXAPO10X, RECTHRESH is 500 and the two liquid slots
            // use GAIN 0 instead of 1. BaseRecLen 2300 and every RECLEN are unchanged.
            return new AutoFocusParameter()
            {
                ProductName = "UPLXAPO10X",
                BaseRecLen = 2300,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 800,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 2300,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqLongParameter = new AutoFocusPeakParameter(
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
                Peak2AirLongParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 0,
                    RECLEN = 8000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 50,
                    CGRANGE = 500,
                    OBSOFFSET = -300,
                    RECINTERVAL = 1,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLXAPO20X()
        {
            // Compared with GenDefault_ICM_UPLXAPO20X, RECTHRESH is 500 and Peak2LiqShortParameter
            // GAIN is 1 instead of 2; BaseRecLen stays 1950.
            return new AutoFocusParameter()
            {
                ProductName = "UPLXAPO20X",
                BaseRecLen = 1950,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 0,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 1950,
                    RECTHRESH = 500,
                    AVRGNUM1 = 100,
                    AVRGNUM2 = 30,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLXAPO40X()
        {
            // Same as GenDefault_ICM_UPLXAPO40X except RECTHRESH 500 in both slots; BaseRecLen
            // 1720 and both GAIN values are unchanged.
            return new AutoFocusParameter()
            {
                ProductName = "UPLXAPO40X",
                BaseRecLen = 1720,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 1720,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_PAL20WYOK()
        {
            // No ICM or CV1000 preset in this class uses this ProductName. The XML carries the
            // hyphenated string set here, not the method name. BaseRecLen 2120 equals
            // Peak2LiqShortParameter RECLEN; both slots use GAIN 1 and AVRGNUM 50 and 10.
            return new AutoFocusParameter()
            {
                ProductName = "PAL-20-W-YOK",
                BaseRecLen = 2120,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 1,
                    RECLEN = 2120,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_PAL40WYOK()
        {
            // Differs from GenDefault_CQ_PAL20WYOK in GAIN, which is 2 instead of 1 in both slots.
            // It also differs in BaseRecLen and Peak2LiqShortParameter RECLEN, both 2000 instead
            // of 2120.
            return new AutoFocusParameter()
            {
                ProductName = "PAL-40-W-YOK",
                BaseRecLen = 2000,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 2,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 2000,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLFLN60X()
        {
            // The only CQ preset whose slots use different RECTHRESH values: 500 in
            // Peak1AnyShortParameter and 1000 in Peak2LiqShortParameter. BaseRecLen 1660 equals
            // Peak2LiqShortParameter RECLEN.
            return new AutoFocusParameter()
            {
                ProductName = "UPLFLN60X",
                BaseRecLen = 1660,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 1,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 1660,
                    RECTHRESH = 1000,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }

        /// <summary>
        /// 規定機種のパラメータ（Autoロード用）
        /// </summary>
        /// <returns>宣言パラメータ</returns>
        public static AutoFocusParameter GenDefault_CQ_UPLSAP60XW()
        {
            // Both slots use GAIN 2, RECTHRESH 500 and AVRGNUM 50 and 10. BaseRecLen 1970 equals
            // Peak2LiqShortParameter RECLEN, and the long slots stay null.
            return new AutoFocusParameter()
            {
                ProductName = "UPLSAP60XW",
                BaseRecLen = 1970,

                Peak1AnyShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 1,
                    GAIN = 2,
                    RECLEN = 500,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
                Peak2LiqShortParameter = new AutoFocusPeakParameter( // 即値
                )
                {
                    PEAKNUM = 2,
                    GAIN = 2,
                    RECLEN = 1970,
                    RECTHRESH = 500,
                    AVRGNUM1 = 50,
                    AVRGNUM2 = 10,
                    CGRANGE = 500,
                    OBSOFFSET = -200,
                    RECINTERVAL = 0,
                    MINIMUMOFFSET = 3000,
                },
            };
        }
        #endregion
    }
}
