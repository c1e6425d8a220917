/*
 * Stores per-name step values, each with an optional resolution step and an optional view step,
 * and returns one of the two based on a ZProperStepMode. ZProperStep reads and writes itself as an
 * XML element whose name and values are namespaced attributes. A step that is null is left out
 * when writing. ZProperStepDic wraps a collection of these as one parent element with one child
 * element per entry. When reading, the dictionary builds each child through
 * ZProperStep.GetInstance and keys it by the parsed Name, so after loading each key matches its
 * entry's Name. HasValue lets callers tell a missing step from a stored zero, which GetValue
 * cannot do.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    #region 条件付きの値

    /// <summary>
    /// Zプロパースステップ
    /// </summary>
    [Serializable]
    public class ZProperStep : ICloneable
    {
        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "ZProperStep";

        /// <summary>
        /// 名前
        /// </summary>
        private string name;
        /// <summary>
        /// 名前
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// 分解能ステップ
        /// </summary>
        private decimal? resolutionValue;
        /// <summary>
        /// 分解能ステップ
        /// </summary>
        public decimal? ResolutionValue
        {
            get { return this.resolutionValue; }
            set { this.resolutionValue = value; }
        }

        /// <summary>
        /// 画面表示ステップ
        /// </summary>
        private decimal? viewValue;
        /// <summary>
        /// 画面表示ステップ
        /// </summary>
        public decimal? ViewValue
        {
            get { return this.viewValue; }
            set { this.viewValue = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZProperStep()
            : base()
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name"></param>
        /// <param name="resolutionValue"></param>
        /// <param name="viewValue"></param>
        public ZProperStep(string name, decimal? resolutionValue = null, decimal? viewValue = null)
            : this()
        {
            this.Name = name;
            this.ResolutionValue = resolutionValue;
            this.ViewValue = viewValue;
        }

        /// <summary>
        /// 分解能・画面表示の有無を返します
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool HasValue(ZProperStepMode mode)
        {
            // Only a null from GetValue_Main counts as missing, so a stored 0 still returns true.
            return (GetValue_Main(mode) != null);
        }

        /// <summary>
        /// Modeに対応した値を取得します
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public decimal GetValue(ZProperStepMode mode)
        {
            decimal? value = this.GetValue_Main(mode);
            if (value == null)
            {
                // A missing step comes back as 0, the same as a stored 0, so call HasValue first
                // when the difference matters.
                return 0;
            }
            return value.Value;
        }

        /// <summary>
        /// Modeに対応した値を取得します
        /// </summary>
        /// <returns></returns>
        private decimal? GetValue_Main(ZProperStepMode mode)
        {
            switch (mode)
            {
                case ZProperStepMode.Resolution:
                    return this.resolutionValue;
                case ZProperStepMode.View:
                // Any mode other than Resolution, including an undefined value cast from an
                // integer, falls through to the view step.
                default:
                    return this.viewValue;
            }
        }

        #region インスタンス・XML変換

        /// <summary>
        /// XML要素から情報を取得します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ZProperStep GetInstance(XElement element)
        {
            ZProperStep info = new ZProperStep();
            // All attributes are looked up inside ICMSchemaUtil.NS, so attributes written without
            // that namespace are not found and the properties stay at their defaults.
            info.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return info;
        }

        /// <summary>
        /// XML要素を返します
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Name", this.Name);
            // A null step is left out instead of being written empty, so SetValuesFromXElement
            // reads it back as null. For example, ResolutionValue 0.5 with ViewValue null produces
            // only the Name and ResolutionValue attributes.
            if(this.ResolutionValue != null)
            {
                element.SetAttributeValue(ns + "ResolutionValue", this.ResolutionValue.Value);
            }
            if (this.ViewValue != null)
            {
                element.SetAttributeValue(ns + "ViewValue", this.ViewValue.Value);
            }
            return element;
        }

        /// <summary>
        /// XML要素から情報を取得します
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit string cast gives null when the Name attribute is absent, so Name can
            // be null after loading.
            this.Name = (string)element.Attribute(ns + "Name");
            
            XAttribute resolutionStepAttr = element.Attribute(ns + "ResolutionValue");
            if (resolutionStepAttr != null)
            {
                // The explicit decimal cast throws FormatException if the attribute text is not a
                // valid decimal, and that stops the whole load.
                this.ResolutionValue = (decimal)resolutionStepAttr;
            }

            XAttribute viewStepAttr = element.Attribute(ns + "ViewValue");
            if (viewStepAttr != null)
            {
                this.ViewValue = (decimal)viewStepAttr;
            }
        }

        #endregion

        /// <summary>
        /// クローン作成
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies the string reference and the nullable decimals by value.
            // Strings are immutable and the steps are value types, so the clone shares no mutable
            // state with the source.
            return this.MemberwiseClone() as ZProperStep;
        }
    }

    /// <summary>
    /// Zプロパースステップ辞書(Key=Lens名)
    /// </summary>
    [Serializable]
    public class ZProperStepDic : Dictionary<string, ZProperStep>
    {
        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "ZProperStepList";

        /// <summary>
        /// 分解能・画面表示の有無を返します
        /// </summary>
        /// <param name="lensName"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool HasValue(string lensName, ZProperStepMode mode)
        {
            // ContainsKey short-circuits, so an unknown lens name returns false instead of
            // throwing KeyNotFoundException. A null lensName still throws ArgumentNullException
            // from ContainsKey.
            return this.ContainsKey(lensName) && this[lensName].HasValue(mode);
        }

        #region インスタンス・XML変換

        /// <summary>
        /// XML要素から情報を取得します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ZProperStepDic GetInstance(XElement element)
        {
            ZProperStepDic info = new ZProperStepDic();
            info.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return info;
        }

        /// <summary>
        /// XML要素を返します
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Only the values are written, not the keys. If a key differs from its entry's Name,
            // the entry comes back under its Name after a reload.
            foreach (KeyValuePair<string, ZProperStep> pair in this)
            {
                element.Add(pair.Value.GetElement());
            }
            return element;
        }

        /// <summary>
        /// XML要素から情報を取得します
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every child element is read as a ZProperStep, whatever its element name.
            foreach (XElement child in element.Elements())
            {
                ZProperStep info = ZProperStep.GetInstance(child);
                // Add throws if the dictionary already holds an entry with the same Name, or if
                // Name is null because the attribute was missing. A file with two entries of the
                // same name therefore fails to load.
                this.Add(info.Name, info);
            }
        }

        #endregion
    }

    #endregion
}
