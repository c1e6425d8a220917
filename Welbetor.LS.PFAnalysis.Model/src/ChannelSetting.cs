/*
 * Holds the list of channels used by an analysis, together with its z, field and time targets and
 * a binning factor, and converts them to and from an XML element whose Channel children become the
 * list items. Reading parses the targets from enum member names and appends one Channel per child
 * element. Writing always stamps StructVersion "2.0".
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable()]
    public class ChannelSetting : List<Channel>, ICloneable
    {
        public const string Element_Name = "ChannelSetting";

        public const string Struct_Version = "2.0";
        public const string Struct_Version1 = "1.0";
        public const string Struct_Version2 = "2.0";

        //ファイルメンバ
        private string structVersion;
        private ZTargetEnum zTarget;
        private FTargetEnum fTarget;
        private TTargetEnum tTarget;
        /// <summary>
        /// Stays 1 when the attribute is absent or its value is not an integer.
        /// </summary>
        private int binningFactor = 1;

        //プロパティ
        public string StructVersion { get { return structVersion; } set { structVersion = value; } }
        public ZTargetEnum ZTarget { get { return zTarget; } set { zTarget = value; } }
        public FTargetEnum FTarget { get { return fTarget; } set { fTarget = value; } }
        public TTargetEnum TTarget { get { return tTarget; } set { tTarget = value; } }
        public int BinningFactor { get { return binningFactor; } set { binningFactor = value; } }
        //-----------------------------------------------------
        #region XML変換
        public static ChannelSetting GetInstance(XElement element)
        {
            ChannelSetting instance = new ChannelSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Writes the constant "2.0" rather than the StructVersion property, so a setting read
            // from a "1.0" element is written back as "2.0".
            element.SetAttributeValue(ns + "StructVersion", Struct_Version2);
            // Enums are written by member name, which Enum.Parse in SetValuesFromXElement reads
            // back.
            element.SetAttributeValue(ns + "ZTarget", this.ZTarget);
            element.SetAttributeValue(ns + "FTarget", this.FTarget);
            element.SetAttributeValue(ns + "TTarget", this.TTarget);
            element.SetAttributeValue(ns + "BinningFactor", this.BinningFactor);
            for (int i = 0; i < Count; i++) { element.Add(this[i].GetElement()); }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            // ZTarget is required: a missing attribute throws NullReferenceException on .Value,
            // and an unknown name makes Enum.Parse throw ArgumentException.
            ZTarget = (ZTargetEnum)System.Enum.Parse(typeof(ZTargetEnum), element.Attribute(ns + "ZTarget").Value);
            // FTarget and TTarget are optional and keep their enum default value when absent.
            XAttribute attFTarget = element.Attribute(ns + "FTarget");
            if (attFTarget != null)
            {
                FTarget = (FTargetEnum)System.Enum.Parse(typeof(FTargetEnum), attFTarget.Value);
            }
            XAttribute attTTarget = element.Attribute(ns + "TTarget");
            if (attTTarget != null)
            {
                TTarget = (TTargetEnum)System.Enum.Parse(typeof(TTargetEnum), attTTarget.Value);
            }
            XAttribute attBinningFactor = element.Attribute(ns + "BinningFactor");
            if (attBinningFactor != null)
            {
                int tmp = 0;
                // An unparsable value such as "x" leaves BinningFactor at 1, while "2" sets it to
                // 2.
                if (int.TryParse(attBinningFactor.Value, out tmp))
                {
                    BinningFactor = tmp;
                }
            }
            // Items are appended to whatever the list already holds; GetInstance always starts
            // from an empty list.
            foreach (XElement subElement in element.Elements(ns + "Channel")) { this.Add(Channel.GetInstance(subElement)); }
        }
        #endregion
        //-----------------------------------------------------
        #region ICloneable メンバ

        public object Clone()
        {
            // The clone is built as a new list and filled item by item instead of with
            // MemberwiseClone, which would copy the List base's internal storage reference and
            // leave both objects sharing one backing array.
            ChannelSetting obj = new ChannelSetting();
            //深いコピーをする処理はここに記載する
            //プロパティ
            obj.StructVersion=this.StructVersion;
            obj.ZTarget = this.ZTarget;
            obj.FTarget = this.FTarget;
            obj.TTarget = this.TTarget;
            obj.BinningFactor = this.BinningFactor;
            foreach (var item in this)
            {
                obj.Add(item.Clone() as Channel);
            }
            return obj;
        }

        #endregion


    }
}
