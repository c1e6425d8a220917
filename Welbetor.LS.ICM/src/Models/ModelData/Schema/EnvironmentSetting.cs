/*
 * Holds the environment-control settings as four optional parameter groups and converts them to
 * and from LINQ to XML elements in the ICMSchemaUtil namespace. EnvironmentSetting.GetElement adds
 * a child only for a non-null group, and GetInstance creates a group only when it finds that
 * group's child element, so a group that is absent stays null through a save and load. The CO2 and
 * temperature classes map their properties to namespace-qualified attributes, fall back to fixed
 * values for some optional attributes, and copy themselves with MemberwiseClone. GenDefault fills
 * three of the groups and leaves humidity null.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// <para>共通設定項目の環境設定を表現するクラスを定義します。</para>
    /// </summary>
    [Serializable]
    public class EnvironmentSetting : ICloneable
    {
        #region Public Fields

        /// <summary>
        /// XMLから"EnvironmentSetting"のElement名を取得するための文字列を定義します。
        /// </summary>
        public const string Element_Name = "EnvironmentSetting";
        #endregion
        #region Public Properties

        /// <summary>
        /// Each group is optional: a null reference means the group is neither written out nor
        /// created on read.
        /// </summary>
        private Co2ControlParameter co2ControlParameter;
        /// <summary>
        /// CO2コントロールパラメータデータを取得または設定します。
        /// </summary>
        public Co2ControlParameter Co2ControlParameter
        {
            get
            {
                return this.co2ControlParameter;
            }
            set
            {
                this.co2ControlParameter = value;
            }
        }

        private TemperatureControlParameter temperatureControlParameter;
        /// <summary>
        /// 温度コントロールパラメータデータを取得または設定します。
        /// </summary>
        public TemperatureControlParameter TemperatureControlParameter
        {
            get
            {
                return this.temperatureControlParameter;
            }
            set
            {
                this.temperatureControlParameter = value;
            }
        }

        private XYStageControlParameter xyStageControlParameter;
        /// <summary>
        /// XYステージパラメータを取得または設定します。
        /// </summary>
        public XYStageControlParameter XYStageControlParameter
        {
            get
            {
                return this.xyStageControlParameter;
            }
            set
            {
                this.xyStageControlParameter = value;
            }
        }

        /// <summary>
        /// GenDefault never sets this group, so default settings save no humidity element.
        /// </summary>
        private HumidityControlParameter humidityControlParameter;
        /// <summary>
        /// 湿度コントロールのパラメータ（SS2000・CQVの計測装置のみ。なければnull）
        /// </summary>
        public HumidityControlParameter HumidityControlParameter
        {
            get
            {
                return this.humidityControlParameter;
            }
            set
            {
                this.humidityControlParameter = value;
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// 指定した<see cref="XElement"/>から<see cref="EnvironmentSetting"/>を作成して返します。
        /// </summary>
        /// <param name="element"><see cref="EnvironmentSetting"/>を表現する<see cref="XElement"/></param>
        /// <returns>作成された<see cref="EnvironmentSetting"/></returns>
        public static EnvironmentSetting GetInstance(XElement element)
        {
            // The root element's own name is not checked; only its children are searched.
            EnvironmentSetting result = new EnvironmentSetting();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// このインスタンスのパラメーターを<see cref="XElement"/>で返します。
        /// </summary>
        /// <returns>作成された<see cref="XElement"/></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + EnvironmentSetting.Element_Name);
            // Children are written in the order CO2, temperature, XY stage, humidity; the reader
            // finds each by name, so that order is not required when loading.
            this.SetValuesToXElement(result, ns);
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// このクラスのデータを<see cref="XElement"/>に書き込みます。
        /// </summary>
        /// <param name="element">値をセットする<see cref="XElement"/></param>
        /// <param name="ns">作業に使用するXML名前空間</param>
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // A null group is skipped instead of being written empty, so the reader finds no child
            // and leaves that group null.
            if (this.Co2ControlParameter != null)
            {
                element.Add(this.Co2ControlParameter.GetElement());
            }
            if (this.TemperatureControlParameter != null)
            {
                element.Add(this.TemperatureControlParameter.GetElement());
            }
            if (this.XYStageControlParameter != null)
            {
                element.Add(this.XYStageControlParameter.GetElement());
            }
            if (this.HumidityControlParameter != null)
            {
                element.Add(this.HumidityControlParameter.GetElement());
            }
        }

        /// <summary>
        /// このクラスのデータを<see cref="XElement"/>から読み込みます。
        /// </summary>
        /// <param name="element">値を取得する<see cref="XElement"/></param>
        /// <param name="ns">作業に使用するXML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The CO2, temperature and XY stage children are found by literal names; for the two
            // classes shown here these equal their Element_Name constants, so renaming a constant
            // without changing the literal stops that group from loading.
            XElement cc = element.Element(ns + "Co2ControlParameter");
            if (cc != null)
            {
                this.Co2ControlParameter = Co2ControlParameter.GetInstance(cc);
            }

            XElement tc = element.Element(ns + "TemperatureControlParameter");
            if (tc != null)
            {
                this.TemperatureControlParameter = TemperatureControlParameter.GetInstance(tc);
            }

            XElement xy = element.Element(ns + "XYStageControlParameter");
            if (xy != null)
            {
                this.XYStageControlParameter = XYStageControlParameter.GetInstance(xy);
            }

            // XElement.Element returns only the first child with a given name, so a repeated group
            // element is ignored.
            XElement hc = element.Element(ns + HumidityControlParameter.Element_Name);
            if (hc != null)
            {
                this.HumidityControlParameter = HumidityControlParameter.GetInstance(hc);
            }
        }

        #endregion

        #region default data

        /// <summary>
        /// デフォルトデータを設定した<see cref="EnvironmentSetting"/>を生成して返します。
        /// </summary>
        /// <returns>生成した<see cref="EnvironmentSetting"/></returns>
        public static EnvironmentSetting GenDefault()
        {
            // Only three groups are created and HumidityControlParameter stays null. The values
            // come from each GenDefault: CO2 control on at 5 with flow 100 and no O2 target, and
            // temperature control on at 37.
            return new EnvironmentSetting { Co2ControlParameter = Co2ControlParameter.GenDefault(), TemperatureControlParameter = TemperatureControlParameter.GenDefault(), XYStageControlParameter = XYStageControlParameter.GenDefault() };
        }
        #endregion

        #region ICloneable メンバー

        /// <inheritdoc/>
        public object Clone()
        {
            // Each non-null group is copied through its own Clone, so the copy shares no group
            // object with the original, and a null group stays null.
            return new EnvironmentSetting
            {
                Co2ControlParameter = this.Co2ControlParameter == null ? null : this.Co2ControlParameter.Clone() as Co2ControlParameter,
                TemperatureControlParameter = this.TemperatureControlParameter == null ? null : this.TemperatureControlParameter.Clone() as TemperatureControlParameter,
                XYStageControlParameter = this.XYStageControlParameter == null ? null : this.XYStageControlParameter.Clone() as XYStageControlParameter,
                HumidityControlParameter = this.HumidityControlParameter == null ? null : this.HumidityControlParameter.Clone() as HumidityControlParameter,
            };
        }
        #endregion
    }
    /// <summary>
    /// CO2コントロールのパラメータを示します。
    /// </summary>
    [Serializable]
    public class Co2ControlParameter : ICloneable
    {
        #region Public Fields

        /// <summary>
        /// XMLから"Co2ControlParameter"のElement名を取得するための文字列を定義します。
        /// </summary>
        public const string Element_Name = "Co2ControlParameter";

        #endregion

        #region Public Properties

        /// <summary>
        /// Every field of this class is a value type (bool, decimal, decimal?), which is why Clone
        /// can rely on MemberwiseClone alone.
        /// </summary>
        private bool doCo2Control;
        /// <summary>
        /// CO2コントロールを行う/行わないを取得または設定します。
        /// </summary>
        public bool DoCo2Control
        {
            get
            {
                return this.doCo2Control;
            }
            set
            {
                this.doCo2Control = value;
            }
        }


        /// <summary>
        /// Required on read with no fallback, unlike the O2 target; a missing attribute throws
        /// during loading.
        /// </summary>
        private decimal targetCO2Value;
        /// <summary>
        /// 指定CO2パーセンテージを取得または設定します。
        /// </summary>
        public decimal TargetCO2Value
        {
            get
            {
                return this.targetCO2Value;
            }
            set
            {
                this.targetCO2Value = value;
            }
        }

        /// <summary>
        /// Null means no O2 target: GetElement then leaves the attribute out, and the reader turns
        /// a missing attribute back into null.
        /// </summary>
        private decimal? targetOValue;
        /// <summary>
        /// 指定O2パーセンテージを取得または設定します。
        /// </summary>
        public decimal? TargetOValue
        {
            get
            {
                return this.targetOValue;
            }
            set
            {
                this.targetOValue = value;
            }
        }

        private decimal gasflowValue;
        /// <summary>
        /// ガス流量[mL/min]を取得または設定します。
        /// </summary>
        public decimal GasflowValue
        {
            get
            {
                return this.gasflowValue;
            }
            set
            {
                this.gasflowValue = value;
            }
        }

        /// <summary>
        /// Starts as true, the same value the reader uses when the IsFlowControlEnabled attribute
        /// is missing, so files without it load with flow control enabled.
        /// </summary>
        private bool isFlowControlEnabled = true;
        /// <summary>
        /// フロー制御をする
        /// </summary>
        public bool IsFlowControlEnabled
        {
            get
            {
                return this.isFlowControlEnabled;
            }
            set
            {
                this.isFlowControlEnabled = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// 指定した<see cref="XElement"/>から<see cref="Co2ControlParameter"/>を作成して返します。
        /// </summary>
        /// <param name="element"><see cref="Co2ControlParameter"/>を表現する<see cref="XElement"/></param>
        /// <returns>作成された<see cref="Co2ControlParameter"/></returns>
        public static Co2ControlParameter GetInstance(XElement element)
        {
            // The reader assigns every property and applies its own fallbacks, so the initial
            // value of isFlowControlEnabled has no effect on loaded objects.
            Co2ControlParameter result = new Co2ControlParameter();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// このインスタンスのパラメーターを<see cref="XElement"/>で返します。
        /// </summary>
        /// <returns>作成された<see cref="XElement"/></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + Co2ControlParameter.Element_Name);
            result.SetAttributeValue(ns + "DoCo2Control", this.DoCo2Control);
            result.SetAttributeValue(ns + "TargetCO2Value", this.TargetCO2Value);
            // With no O2 target the TargetOValue attribute is left out, which the reader maps back
            // to null.
            if (targetOValue.HasValue)
            {
                result.SetAttributeValue(ns + "TargetOValue", this.TargetOValue);
            }
            result.SetAttributeValue(ns + "GasflowValue", this.GasflowValue);
            result.SetAttributeValue(ns + "IsFlowControlEnabled", this.IsFlowControlEnabled);
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// <paramref name="element"/>の属性値をこのクラスの情報へ保存します。
        /// </summary>
        /// <param name="element">保存する属性値を含む<see cref="XElement"/></param>
        /// <param name="ns">XMLの名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // DoCo2Control, TargetCO2Value and GasflowValue are required, because the explicit
            // conversion of a missing attribute throws ArgumentNullException. Boolean text is read
            // by XML rules, accepting true, false, 1 or 0.
            this.DoCo2Control = (bool)element.Attribute(ns + "DoCo2Control");
            this.TargetCO2Value = (decimal)element.Attribute(ns + "TargetCO2Value");
            // This local shares its name with the field and hides it; the branch below assigns
            // through the property.
            XAttribute targetOValue = element.Attribute(ns + "TargetOValue");
            if (targetOValue != null)
            {
                TargetOValue = (decimal)targetOValue;
            }
            else
            {
                TargetOValue = null;
            }
            this.GasflowValue = (decimal)element.Attribute(ns + "GasflowValue");
            XAttribute flowEnabled = element.Attribute(ns + "IsFlowControlEnabled");
            // Example: an element without IsFlowControlEnabled loads as true, and one with "false"
            // loads as false.
            this.IsFlowControlEnabled = (flowEnabled != null) ? (bool)flowEnabled : true;
        }
        #endregion

        #region default data

        /// <summary>
        /// デフォルトデータを設定した<see cref="Co2ControlParameter"/>を生成して返します。
        /// </summary>
        /// <returns>生成した<see cref="Co2ControlParameter"/></returns>
        public static Co2ControlParameter GenDefault()
        {
            // TargetOValue is set to null, so the default element carries no TargetOValue
            // attribute.
            return new Co2ControlParameter { DoCo2Control = true, TargetCO2Value = 5, TargetOValue = null, GasflowValue = 100, IsFlowControlEnabled = true };
        }

        /// <summary>
        /// CQV用のデフォルトデータ（標準と同じ値）
        /// </summary>
        public static Co2ControlParameter GenDefaultCQV()
        {
            // Returns a fresh instance from GenDefault, so the two factories change together
            // whenever GenDefault changes.
            return GenDefault();
        }
        #endregion

        #region ICloneable メンバー

        /// <inheritdoc/>
        public object Clone()
        {
            // A shallow copy is a full copy here because every field is a value type.
            return this.MemberwiseClone();
        }
        #endregion
    }
    /// <summary>
    /// 温度コントロールのパラメータを示します。
    /// </summary>
    [Serializable]
    public class TemperatureControlParameter : ICloneable
    {
        #region Public Fields

        /// <summary>
        /// XMLから"TemperatureControlParameter"のElement名を取得するための文字列を定義します。
        /// </summary>
        public const string Element_Name = "TemperatureControlParameter";

        #endregion

        #region Public Properties

        private bool doControl;
        /// <summary>
        /// 温度コントロールを行う/行わないを取得または設定します。
        /// </summary>
        public bool DoControl
        {
            get
            {
                return this.doControl;
            }
            set
            {
                this.doControl = value;
            }
        }


        /// <summary>
        /// No range check is made: the target is stored and written as given, and GenDefault uses
        /// 37.
        /// </summary>
        private decimal targetValue;
        /// <summary>
        /// コントロール目標を取得または設定します。
        /// </summary>
        public decimal TargetValue
        {
            get
            {
                return this.targetValue;
            }
            set
            {
                this.targetValue = value;
            }
        }

        /// <summary>
        /// Null means no mode is selected; GenDefault leaves it null.
        /// </summary>
        private ETemperatureControlMode? controlMode;
        /// <summary>
        /// 温度制御モード（nullなら指定なし）
        /// </summary>
        public ETemperatureControlMode? ControlMode
        {
            get
            {
                return this.controlMode;
            }
            set
            {
                this.controlMode = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// 指定した<see cref="XElement"/>から<see cref="TemperatureControlParameter"/>を作成して返します。
        /// </summary>
        /// <param name="element"><see cref="TemperatureControlParameter"/>を表現する<see cref="XElement"/></param>
        /// <returns>作成された<see cref="TemperatureControlParameter"/></returns>
        public static TemperatureControlParameter GetInstance(XElement element)
        {
            TemperatureControlParameter result = new TemperatureControlParameter();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// このインスタンスのパラメーターを<see cref="XElement"/>で返します。
        /// </summary>
        /// <returns>作成された<see cref="XElement"/></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + TemperatureControlParameter.Element_Name);
            // The attribute names equal the property names and carry the namespace, as the reader
            // expects.
            result.SetAttributeValue(ns + "DoControl", this.DoControl);
            result.SetAttributeValue(ns + "TargetValue", this.TargetValue);
            // ControlMode is written only when set, so a null mode reads back as null.
            if (this.ControlMode.HasValue)
            {
                result.SetAttributeValue(ns + "ControlMode", this.ControlMode);
            }
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// <paramref name="element"/>の属性値をこのクラスの情報へ保存します。
        /// </summary>
        /// <param name="element">保存する属性値を含む<see cref="XElement"/></param>
        /// <param name="ns">XMLの名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.DoControl = (bool)element.Attribute(ns + "DoControl");
            this.TargetValue = (decimal)element.Attribute(ns + "TargetValue");
            // When the attribute is absent ControlMode is not assigned; GetInstance calls this on
            // a new object, so the mode stays null.
            XAttribute ctrlModeAtt = element.Attribute(ns + "ControlMode");
            if (ctrlModeAtt != null)
            {
                // Parsed by member name, as written by the enum's ToString in GetElement; an
                // unknown name throws ArgumentException.
                this.ControlMode = (ETemperatureControlMode)Enum.Parse(typeof(ETemperatureControlMode), ctrlModeAtt.Value);
            }
        }
        #endregion

        #region default data

        /// <summary>
        /// デフォルトデータを設定した<see cref="TemperatureControlParameter"/>を生成して返します。
        /// </summary>
        /// <returns>生成した<see cref="TemperatureControlParameter"/></returns>
        public static TemperatureControlParameter GenDefault()
        {
            // ControlMode is not set, so the default element has no ControlMode attribute.
            return new TemperatureControlParameter { DoControl = true, TargetValue=37};
        }

        /// <summary>
        /// CQV用のデフォルトデータ（標準と同じ値）
        /// </summary>
        public static TemperatureControlParameter GenDefaultCQV()
        {
            // The same values as GenDefault, built fresh on each call.
            return GenDefault();
        }
        #endregion

        #region ICloneable メンバー

        /// <inheritdoc/>
        public object Clone()
        {
            // The bool, the decimal and the nullable enum are all value types, so MemberwiseClone
            // gives an independent copy.
            return this.MemberwiseClone();
        }
        #endregion
    }
}
