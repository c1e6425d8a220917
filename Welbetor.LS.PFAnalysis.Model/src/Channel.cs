/*
 * Holds a channel's number, name, caption, reference channel, Z/T/F projection types, optional
 * per-axis analysis settings and a map of projection parameters keyed by target. GetInstance
 * builds a channel from an XML element and GetElement writes one back; each nested object goes
 * through its own GetInstance or GetElement. Identifier is a fresh GUID string from the
 * constructor and is neither written nor read, so a channel loaded from XML gets a new identifier,
 * while Clone keeps the original's. Clone copies the nested analysis objects and every projection
 * parameter, so the copy can be changed without touching the source.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model
{
    #region Channel
    /// <summary>
    /// チャンネルクラス
    /// </summary>
    [Serializable]
    public class Channel : ICloneable
    {
        #region フィールド

        //要素名
        public const string Element_Name = "Channel";

        // プロパティ変数
        private int number;
        private string name;
        private string caption;
        private int referenceChannel;
        private ProjectionType zProjection;
        private ProjectionType tProjection;
        private ProjectionType fProjection;
        private AnalysisZStack analysisZStack;
        private AnalysisTimePoints analysisTimePoints;
        private AnalysisFields analysisFields;
        /// <summary>
        /// Keyed by each parameter's Target, so a channel holds at most one parameter per target.
        /// Reading and cloning rebuild the keys from the parameters' own Target values.
        /// </summary>
        Dictionary<ParameterTarget, IProjectionParameter> projectionParameterDic = new Dictionary<ParameterTarget, IProjectionParameter>();
        private string identifier;

        #endregion フィールド

        /// <summary>
        /// 任意の識別文字列を持たせられるコンストラクタ
        /// </summary>
        public Channel()
        {
            // Every new channel, including one about to be filled from XML, starts with its own
            // GUID-based identifier.
            SetNewIdentifier();
        }

        #region プロパティ

        /// <summary>チャンネル番号</summary> 
        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        /// <summary>チャンネル名</summary> 
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>チャンネルキャプション</summary> 
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public int ReferenceChannel
        {
            get { return referenceChannel; }
            set { referenceChannel = value; }
        }

        /// <summary>Z投影ステータス</summary> 
        public ProjectionType ZProjection
        {
            get { return zProjection; }
            set { zProjection = value; }
        }

        /// <summary>T投影ステータス</summary> 
        public ProjectionType TProjection
        {
            get { return tProjection; }
            set { tProjection = value; }
        }

        /// <summary>投影方法</summary> 
        public ProjectionType FProjection
        {
            get { return fProjection; }
            set { fProjection = value; }
        }

        //Z軸
        public AnalysisZStack AnalysisZStack
        {
            get { return analysisZStack; }
            set { analysisZStack = value; }
        }
        //TimeLapse
        public AnalysisTimePoints AnalysisTimePoints
        {
            get { return analysisTimePoints; }
            set { analysisTimePoints = value; }
        }
        //Field
        public AnalysisFields AnalysisFields
        {
            get { return analysisFields; }
            set { analysisFields = value; }
        }

        /// <summary>パラメータ情報</summary> 
        public Dictionary<ParameterTarget, IProjectionParameter> ProjectionParameterDic
        {
            get { return projectionParameterDic; }
            set { projectionParameterDic = value; }
        }

        /// <summary>このインスタンスがどのインスタンスと同じであるかを識別するための文字列</summary> 
        public string Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        /// <summary>
        /// 識別文字列を再生成する
        /// </summary>
        public void SetNewIdentifier()
        {
            // Call this after Clone when the copy must count as a separate channel, since Clone
            // keeps the same identifier string.
            this.identifier = Guid.NewGuid().ToString();
        }

        #endregion プロパティ

        /// <summary>
        /// XMLからインスタンスを作る
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Channel GetInstance(XElement element)
        {
            Channel instance = new Channel();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return instance;
        }

        /// <summary>
        /// 関数 : PFの関数(XML要素を返す)
        /// </summary>
        /// <returns>XML要素</returns>
        public XElement GetElement()
        {
            //名前空間
            XNamespace ns = PFSchemaUtil.NS;

            //要素
            XElement element = new XElement(ns + Element_Name);

            // Enum values are written by name, which is the form the Enum.Parse calls in
            // SetValuesFromXElement expect when reading back.
            element.SetAttributeValue(ns + "Number", this.Number);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "ReferenceChannel", this.ReferenceChannel);
            element.SetAttributeValue(ns + "ZProjection", this.ZProjection);
            element.SetAttributeValue(ns + "TProjection", this.TProjection);
            element.SetAttributeValue(ns + "FProjection", this.FProjection);

            // Each nested setting is written only when present. A channel without Z, time or field
            // analysis yields no child for it, and reading then leaves that property null.
            if (AnalysisZStack != null)
                element.Add(AnalysisZStack.GetElement());
            if (AnalysisTimePoints != null)
                element.Add(AnalysisTimePoints.GetElement());
            if (AnalysisFields != null)
                element.Add(AnalysisFields.GetElement());

            if (ProjectionParameterDic != null)
            {
                // Parameters are written in dictionary enumeration order. Reading groups them by
                // element name rather than by position.
                foreach (IProjectionParameter parameter in ProjectionParameterDic.Values)
                    element.Add(parameter.GetElement());
            }

            return element;
        }

        /// <summary>
        /// XML要素から手にインスタンスを返す
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            //XML要素から属性値を返す
            Number = (int)element.Attribute(ns + "Number");
            Name = (string)element.Attribute(ns + "Name");
            Caption = (string)element.Attribute(ns + "Caption");
            // As with Number, the int cast throws when ReferenceChannel is missing. The string
            // casts above simply give null for a missing Name or Caption.
            ReferenceChannel = (int)element.Attribute(ns + "ReferenceChannel");
            // Each projection attribute must exist and hold a ProjectionType name: a missing
            // attribute fails on .Value, and an unknown name makes Enum.Parse throw.
            ZProjection = (ProjectionType)(Enum.Parse(typeof(ProjectionType), element.Attribute(ns + "ZProjection").Value));
            TProjection = (ProjectionType)(Enum.Parse(typeof(ProjectionType), element.Attribute(ns + "TProjection").Value));
            FProjection = (ProjectionType)(Enum.Parse(typeof(ProjectionType), element.Attribute(ns + "FProjection").Value));

            //Fields②
            var analysisFieldsElement = element.Element(ns + "AnalysisFields");
            // Inside this class, AnalysisFields in AnalysisFields.GetInstance binds to the type's
            // static method, not to the property of the same name.
            AnalysisFields = (analysisFieldsElement != null) ? AnalysisFields.GetInstance(analysisFieldsElement) : null ;

            //Time Lapse②
            var analysisTimePointsElement = element.Element(ns + "AnalysisTimePoints");
            AnalysisTimePoints = (analysisTimePointsElement != null) ? AnalysisTimePoints.GetInstance(analysisTimePointsElement) : null;

            //Z軸②
            var analysisZStackElement = element.Element(ns + "AnalysisZStack");
            AnalysisZStack = (analysisZStackElement != null) ? AnalysisZStack.GetInstance(analysisZStackElement) : null;

            // Parameters are read in the order AdvanceParameter, DPCParameter,
            // ProjectionParameter, and the indexer replaces existing keys. If a DPCParameter and a
            // ProjectionParameter share a Target, the ProjectionParameter is kept.
            foreach (XElement projectionParamElement in element.Elements(ns + AdvanceParameter.Element_Name))
            {
                // AdvanceParameter.GetInstance restores no values, so each such entry is stored
                // under the default ParameterTarget.
                var projectionParameter = AdvanceParameter.GetInstance(projectionParamElement);
                this.ProjectionParameterDic[projectionParameter.Target] = projectionParameter;
            }

            foreach (XElement projectionParamElement in element.Elements(ns + DPCParameter.Element_Name))
            {
                var projectionParameter = DPCParameter.GetInstance(projectionParamElement);
                this.ProjectionParameterDic[projectionParameter.Target] = projectionParameter;
            }

            foreach (XElement projectionParamElement in element.Elements(ns + ProjectionParameter.Element_Name))
            {
                var projectionParameter = ProjectionParameter.GetInstance(projectionParamElement);
                this.ProjectionParameterDic[projectionParameter.Target] = projectionParameter;
            }
        }

        /// <summary>
        /// 自分のディープコピー
        /// </summary>
        /// <returns>コピー後のインスタンス</returns>
        public object Clone()
        {
            // MemberwiseClone copies the value fields and the strings, including Identifier, so
            // the clone keeps the same identifier. The reference-type members are replaced below.
            Channel newInstance = MemberwiseClone() as Channel;
            newInstance.AnalysisFields = (this.AnalysisFields == null) ? null : this.AnalysisFields.Clone() as AnalysisFields;
            newInstance.AnalysisTimePoints = (this.AnalysisTimePoints == null) ? null : this.AnalysisTimePoints.Clone() as AnalysisTimePoints;
            newInstance.AnalysisZStack = (this.AnalysisZStack == null) ? null : this.AnalysisZStack.Clone() as AnalysisZStack;

            // A new dictionary is needed because otherwise the memberwise copy would share the
            // source's dictionary, and additions to one would show in the other.
            newInstance.ProjectionParameterDic = new Dictionary<ParameterTarget, IProjectionParameter>();
            foreach (IProjectionParameter projectionParameter in this.ProjectionParameterDic.Values)
            {
                IProjectionParameter newProjectionParameter = (IProjectionParameter)projectionParameter.Clone();
                // Each cloned parameter is keyed by its own Target, as when reading.
                newInstance.ProjectionParameterDic.Add(newProjectionParameter.Target, newProjectionParameter);
            }

            return newInstance;
        }
    }
    #endregion Channel
}
