/*
 * Holds the parameters for one bioreactor sampling run: syringe pulse counts with matching display
 * strings, a hold time and a stroke count, plus regulator pressures and hold times. The
 * constructor fills working defaults, and SetSyringeParameters and SetRegulatorParameters
 * overwrite groups of them at once. GetXElement writes a SamplingParameter element with
 * SyringeParameter and RegulatorParameter children, with the display strings nested inside
 * SyringeParameter. SetValueFromXElement reads the same tree back by name, so child order does not
 * matter, but every child and every numeric attribute must be present.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// バイオリアクターのサンプリングパラメータ
    /// </summary>
    [Serializable]
    public class SamplingParameter : ICloneable
    {
        public const string Element_Name = "SamplingParameter";
        public const string Syringe_Parameter_Element_Name = "SyringeParameter";
        public const string Display_Syringe_Parameter_Element_Name = "DisplaySyringeParameter";
        public const string Regulator_Parameter_Element_Name = "RegulatorParameter";

        #region SyringeParameter

        /// <summary>
        /// [SyringeParameter]初期値
        /// </summary>
        public string StrInitialPress { get; set; }

        /// <summary>
        /// [SyringeParameter]吸引前
        /// </summary>
        public string StrPreSuctionPress { get; set; }

        /// <summary>
        /// [SyringeParameter]吸引時
        /// </summary>
        public string StrSuctionPress { get; set; }

        /// <summary>
        /// [SyringeParameter]吸引後
        /// </summary>
        public string StrPostSuctionPress { get; set; }

        /// <summary>
        /// [SyringeParameter]初期値
        /// </summary>
        public int PulseInitialPress { get; private set; }

        /// <summary>
        /// [SyringeParameter]吸引前
        /// </summary>
        public int PulsePreSuction { get; set; }

        /// <summary>
        /// [SyringeParameter]吸引時
        /// </summary>
        public int PulseSuction { get; set; }

        /// <summary>
        /// [SyringeParameter]吸引後
        /// </summary>
        public int PulsePostSuction { get; set; }

        /// <summary>
        /// [SyringeParameter]保持時間(ms)
        /// </summary>
        public int HoldingTime { get; set; }

        /// <summary>
        /// [SyringeParameter]吸引行程回数
        /// </summary>
        public int PunctureCount { get; set; }

        #endregion


        #region RegulatorParameter

        /// <summary>
        /// [RegulatorParameter]採取時圧力(kPa)
        /// </summary>
        public float SamplingPressure { get; set; }

        /// <summary>
        /// [RegulatorParameter]保持時間(ms)
        /// </summary>
        public int SamplingHoldTime { get; set; }

        /// <summary>
        /// [RegulatorParameter]待機時圧力(kPa)
        /// </summary>
        public float DischargePressure { get; set; }

        /// <summary>
        /// [RegulatorParameter]保持時間(ms)
        /// </summary>
        public int DischargeHoldTime { get; set; }

        #endregion

        /// <summary>
        /// Every property gets a value here, so a fresh instance writes a complete element. A
        /// display string set to null later is left out on write and reads back as null.
        /// </summary>
        public SamplingParameter()
        {
            // デフォルトパラメータの代入 start

            this.StrInitialPress = "0.0";
            this.StrPreSuctionPress = "22.0";
            this.StrSuctionPress = "-15.0";
            this.StrPostSuctionPress = "0.0";

            this.PulseInitialPress = 43200;
            this.PulsePreSuction = 21600;
            this.PulseSuction = 64800;
            this.PulsePostSuction = 43200;

            this.HoldingTime = 1000;

            this.PunctureCount = 2;

            // The pressures are floats assigned from integer literals. Calling
            // SetRegulatorParameters(1, 700, 15, 5000) reproduces exactly these defaults.
            this.SamplingPressure = 1;
            this.SamplingHoldTime = 700;

            this.DischargePressure = 15;
            this.DischargeHoldTime = 5000;

            // デフォルトパラメータの代入 end
        }

        /// <summary>
        /// Replaces the five syringe numbers and three of the four display strings. StrInitialPress
        /// and PunctureCount keep their current values.
        /// </summary>
        public void SetSyringeParameters(int initPulse, int prePulse, int sucPulse, int postPulse, int holdingTime, 
            string preStr, string sucStr, string postStr)
        {
            this.PulseInitialPress = initPulse;
            this.PulsePreSuction = prePulse;
            this.PulseSuction = sucPulse;
            this.PulsePostSuction = postPulse;
            this.HoldingTime = holdingTime;

            this.StrPreSuctionPress = preStr;
            this.StrSuctionPress = sucStr;
            this.StrPostSuctionPress = postStr;
        }

        /// <summary>
        /// The integer arguments widen implicitly to the float pressure properties, so this method
        /// can only set whole-number pressures, while the XML load path reads floats and can set
        /// fractions.
        /// </summary>
        public void SetRegulatorParameters(int suctionPower, int suctionTime, int dischargePower, int dischargeTime)
        {
            this.SamplingPressure= suctionPower;
            this.SamplingHoldTime = suctionTime;
            this.DischargePressure = dischargePower;
            this.DischargeHoldTime = dischargeTime;
        }

        /// <summary>
        /// XMLのXElement型にシリアライズされたバイオリアクターのパラメータからパラメータ情報を取得する
        /// </summary>
        /// <param name="element">XMLのXElement型にシリアライズされたバイオリアクターのパラメータ</param>
        /// <returns>バイオリアクターのパラメータ情報</returns>
        public static SamplingParameter GetInstance(XElement element)
        {
            SamplingParameter output = new SamplingParameter();

            output.SetValueFromXElement(element, ICMSchemaUtil.NS);

            return output;
        }

        /// <summary>
        /// バイオリアクターのパラメータのXElement型の入れ物を取得する
        /// </summary>
        /// <returns>バイオリアクターのパラメータのXMLのXElement型の入れ物</returns>
        public XElement GetXElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);

            // The syringe child is written before the regulator child. The reader finds each by
            // name, so this order is not needed when loading.
            element.Add(this.GetSyringeParameterXElement(ns));
            element.Add(this.GetRegulatorParameterXElement(ns));

            return element;
        }


        /// <summary>
        /// XMLのXElement型にシリアライズされたサンプリングパラメータ情報から情報へ変換する
        /// </summary>
        /// <param name="loadElement">XMLのXElement型にシリアライズされたサンプリングパラメータ情報</param>
        public void SetValueFromXElement(XElement loadElement)
        {
            this.SetValueFromXElement(loadElement, ICMSchemaUtil.NS);
        }

        /// <summary>
        /// XMLのXElement型にシリアライズされたサンプリングパラメータ情報から情報へ変換する
        /// </summary>
        /// <param name="loadElement">XMLのXElement型にシリアライズされたサンプリングパラメータ情報</param>
        /// <param name="ns">名前空間</param>
        public void SetValueFromXElement(XElement loadElement, XNamespace ns)
        {
            // Both children must exist. A missing one reaches its helper as null, and the helper's
            // first attribute read then throws.
            this.SetValueFromSyringeParameterXElement(loadElement.Element(ns + SamplingParameter.Syringe_Parameter_Element_Name) , ns);
            this.SetValueFromRegulatorParameterXElement(loadElement.Element(ns + SamplingParameter.Regulator_Parameter_Element_Name), ns);
        }



        /// <summary>
        /// シリンジのパラメータ情報のXElement型の入れ物を取得する
        /// </summary>
        /// <returns>シリンジのパラメータ情報のXMLのXElement型の入れ物</returns>
        public XElement GetSyringeParameterXElement(XNamespace ns)
        {
            XElement element = new XElement(ns + SamplingParameter.Syringe_Parameter_Element_Name);

            // PunctureCount is written in the syringe group beside the pulses, even though
            // SetSyringeParameters does not set it.
            element.SetAttributeValue(ns + "PulseInitialPress", this.PulseInitialPress);
            element.SetAttributeValue(ns + "PulsePreSuction", this.PulsePreSuction);
            element.SetAttributeValue(ns + "PulseSuction", this.PulseSuction);
            element.SetAttributeValue(ns + "PulsePostSuction", this.PulsePostSuction);
            element.SetAttributeValue(ns + "HoldingTime", this.HoldingTime);
            element.SetAttributeValue(ns + "PunctureCount", this.PunctureCount);

            // The display strings go into a nested DisplaySyringeParameter child rather than into
            // SyringeParameter's own attributes.
            element.Add(this.GetDisplaySyringeParameterXElement(ns));

            return element;
        }
        /// <summary>
        /// 画面表示シリンジのパラメータ情報のXElement型の入れ物を取得する
        /// </summary>
        /// <returns>画面表示シリンジのパラメータ情報のXMLのXElement型の入れ物</returns>
        private XElement GetDisplaySyringeParameterXElement(XNamespace ns)
        {
            XElement element = new XElement(ns + SamplingParameter.Display_Syringe_Parameter_Element_Name);

            // A null string is left out by SetAttributeValue and reads back as null through the
            // string cast.
            element.SetAttributeValue(ns + "StrInitialPress", this.StrInitialPress);
            element.SetAttributeValue(ns + "StrPreSuctionPress", this.StrPreSuctionPress);
            element.SetAttributeValue(ns + "StrSuctionPress", this.StrSuctionPress);
            element.SetAttributeValue(ns + "StrPostSuctionPress", this.StrPostSuctionPress);

            return element;
        }


        /// <summary>
        /// XMLのXElement型にシリアライズされるシリンジのパラメータ情報から情報へ変換する
        /// </summary>
        /// <param name="loadElement">XMLのXElement型にシリアライズされたシリンジのパラメータ情報</param>
        /// <param name="ns">名前空間</param>
        public void SetValueFromSyringeParameterXElement(XElement loadElement, XNamespace ns)
        {
            // All six integers are required. Each cast throws on a missing attribute or on text
            // that is not an integer.
            this.PulseInitialPress = (int)loadElement.Attribute(ns + "PulseInitialPress");
            this.PulsePreSuction = (int)loadElement.Attribute(ns + "PulsePreSuction");
            this.PulseSuction = (int)loadElement.Attribute(ns + "PulseSuction");
            this.PulsePostSuction = (int)loadElement.Attribute(ns + "PulsePostSuction");
            this.HoldingTime = (int)loadElement.Attribute(ns + "HoldingTime");
            this.PunctureCount = (int)loadElement.Attribute(ns + "PunctureCount");

            // The nested display element is required too, because reading attributes from a null
            // element throws.
            this.SetValueFromDisplaySyringeParameterXElement(loadElement.Element(ns + SamplingParameter.Display_Syringe_Parameter_Element_Name), ns);
        }
        /// <summary>
        /// XMLのXElement型にシリアライズされる画面表示シリンジのパラメータ情報から情報へ変換する
        /// </summary>
        /// <param name="loadElement">XMLのXElement型にシリアライズされた画面表示シリンジのパラメータ情報</param>
        /// <param name="ns">名前空間</param>
        public void SetValueFromDisplaySyringeParameterXElement(XElement loadElement, XNamespace ns)
        {
            // The string casts tolerate missing attributes, but they give null rather than keeping
            // the constructor's default text.
            this.StrInitialPress = (string)loadElement.Attribute(ns + "StrInitialPress");
            this.StrPreSuctionPress = (string)loadElement.Attribute(ns + "StrPreSuctionPress");
            this.StrSuctionPress = (string)loadElement.Attribute(ns + "StrSuctionPress");
            this.StrPostSuctionPress = (string)loadElement.Attribute(ns + "StrPostSuctionPress");
        }


        /// <summary>
        /// レギュレータのパラメータ情報のXElement型の入れ物を取得する
        /// </summary>
        /// <returns>レギュレータのパラメータ情報のXMLのXElement型の入れ物</returns>
        public XElement GetRegulatorParameterXElement(XNamespace ns)
        {
            XElement element = new XElement(ns + SamplingParameter.Regulator_Parameter_Element_Name);

            // Floats are written in invariant form, so 15 becomes "15" and 1.5 becomes "1.5",
            // which the float cast reads back.
            element.SetAttributeValue(ns + "SamplingPressure", this.SamplingPressure);
            element.SetAttributeValue(ns + "SamplingHoldTime", this.SamplingHoldTime);
            element.SetAttributeValue(ns + "DischargePressure", this.DischargePressure);
            element.SetAttributeValue(ns + "DischargeHoldTime", this.DischargeHoldTime);

            return element;
        }
        /// <summary>
        /// XMLのXElement型にシリアライズされるレギュレータのパラメータ情報から情報へ変換する
        /// </summary>
        /// <param name="loadElement">XMLのXElement型にシリアライズされたレギュレータのパラメータ情報</param>
        /// <param name="ns">名前空間</param>
        public void SetValueFromRegulatorParameterXElement(XElement loadElement, XNamespace ns)
        {
            // The float casts parse invariant text, so a file written under one culture loads
            // under another. A missing attribute throws.
            this.SamplingPressure = (float)loadElement.Attribute(ns + "SamplingPressure");
            this.SamplingHoldTime = (int)loadElement.Attribute(ns + "SamplingHoldTime");

            this.DischargePressure = (float)loadElement.Attribute(ns + "DischargePressure");
            this.DischargeHoldTime = (int)loadElement.Attribute(ns + "DischargeHoldTime");
        }

        /// <summary>
        /// 当インスタンスのコピーを生成する。
        /// </summary>
        /// <returns>コピーしたインスタンス</returns>
        public object Clone()
        {
            // Every field is a value type or a string, and strings cannot change in place, so the
            // shallow copy shares nothing that can change under it.
            return MemberwiseClone() as SamplingParameter;
        }
    }
}
