/*
 * Holds an analysis sequence setting made of two enum values and two SeriesSetting objects, and
 * converts it to and from an XML element in the ICMSchemaUtil.NS namespace. GetInstance fills a
 * new instance through SetValuesFromXElement. GetElement writes the same attributes and child
 * SeriesSetting elements back. Clone gives a copy whose series objects are cloned as well. Series
 * children are told apart by their Name attribute, so the Z and T constants decide which property
 * each child element fills.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class AnalysisSequenceSetting : ICloneable
    {
        /// <summary>
        /// 解析設定定義XMLのElement名
        /// </summary>
        public const string Element_Name = "AnalysisSequenceSetting";

        #region フィールド定義

        private FiledAnalysisType filedAnalysis;
        private ZTargetType zTarget;
        const string Z_SERIES_NAME = "Z";
        const string T_SERIES_NAME = "T";
        /// <summary>
        /// Both series start as empty defaults, so an instance built by GetInstance keeps a default
        /// series for Z or T when the XML has no child with that name.
        /// </summary>
        private SeriesSetting zSeries = SeriesSetting.GenDefault(Z_SERIES_NAME);
        private SeriesSetting tSeries = SeriesSetting.GenDefault(T_SERIES_NAME);

        /// <summary>
        /// フィールド解析
        /// </summary>
        public FiledAnalysisType FiledAnalysis
        {
            get { return filedAnalysis; }
            set { filedAnalysis = value; }
        }
        /// <summary>
        /// Z軸処理対象
        /// </summary>
        public ZTargetType ZTarget
        {
            get { return zTarget; }
            set { zTarget = value; }
        }
        /// <summary>
        /// Z軸
        /// </summary>
        public SeriesSetting ZSeries
        {
            get { return zSeries; }
            set { zSeries = value; }
        }
        /// <summary>
        /// T軸
        /// </summary>
        public SeriesSetting TSeries
        {
            get { return tSeries; }
            set { tSeries = value; }
        }

        #endregion

        #region メソッド定義

        public static AnalysisSequenceSetting GetInstance(XElement element)
        {
            var newIns = new AnalysisSequenceSetting();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);
            outputElement.SetAttributeValue(ns + "FiledAnalysis", FiledAnalysis);
            outputElement.SetAttributeValue(ns + "ZTarget", ZTarget);
            // A null series is left out of the output; when the element is read back, the default
            // empty series takes its place.
            if (ZSeries != null)
                outputElement.Add(ZSeries.GetElement());
            if (TSeries != null)
                outputElement.Add(TSeries.GetElement());

            return outputElement;

        }

        /// <summary>
        /// Both enum attributes are required: a missing one throws when .Value is read, and a value
        /// that names no enum member makes Enum.Parse throw.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.FiledAnalysis = (FiledAnalysisType)Enum.Parse(typeof(FiledAnalysisType), element.Attribute(ns + "FiledAnalysis").Value);
            this.ZTarget = (ZTargetType)Enum.Parse(typeof(ZTargetType), element.Attribute(ns + "ZTarget").Value);

            var elms = element.Elements(ns + SeriesSetting.Element_Name);

            if (elms != null)
            {
                foreach (var elm in elms)
                {
                    var item = SeriesSetting.GetInstance(elm);



                    // Children whose Name is neither Z nor T are parsed and then dropped; if two
                    // children share a name, the later one wins.
                    if (item.Name == Z_SERIES_NAME)
                        ZSeries = item;
                    else if (item.Name == T_SERIES_NAME)
                        TSeries = item;


                }
            }
        }


        public static AnalysisSequenceSetting GenDefault()
        {
            return new AnalysisSequenceSetting()
            {
                FiledAnalysis = FiledAnalysisType.Single,
                ZTarget = ZTargetType.AllData,
                ZSeries = SeriesSetting.GenDefault(Z_SERIES_NAME),
                TSeries = SeriesSetting.GenDefault(T_SERIES_NAME),
            };
        }

        public object Clone()
        {
            // MemberwiseClone copies the enum fields, and the series are then cloned separately so
            // the copy does not share them with this instance.
            AnalysisSequenceSetting copied = this.MemberwiseClone() as AnalysisSequenceSetting;

            copied.ZSeries = ZSeries == null ? null : this.ZSeries.Clone() as SeriesSetting;
            copied.TSeries = this.TSeries == null ? null : this.TSeries.Clone() as SeriesSetting;
            return copied;
        }
        #endregion
    }
}
