/*
 * Holds tip detection settings for each sampling tip type and converts them to and from XML. Every
 * setting lives in its own dictionary keyed by SamplingTipType. The constructor fills defaults for
 * Type01 to Type04, and the public properties read the entry for the type chosen by
 * SwitchParameter. SetValue copies one TipDetectionParameter element into the dictionaries for a
 * given type, while GenDefault and GetTipDetectionElement build that element back. The element
 * carries TipName, OffsetX and OffsetY attributes and a TipUniqueParam child that groups the
 * remaining settings into six sub-elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// TipDetectionParameter.xmlの情報を保持するクラス
    /// </summary>
    [Serializable]
    public class TipDetectionParameters
    {
        #region 名前空間

        /// <summary> TipParameter名前空間 </summary>
        private const string nsBase = "TipDetectionParameter";
        /// <summary> TipUniqueParam名前空間 </summary>
        private const string nsTipUnique = "TipUniqueParam";
        /// <summary> DetectionBase名前空間 </summary>
        private const string nsDetectionBase = "DetectionBaseParam";
        /// <summary> DetectionConstant名前空間 </summary>
        private const string nsConstantDetection = "ConstantDetectionParam";
        /// <summary> DetctionKurtosis名前空間 </summary>
        private const string nsDetectionKurtosis = "DetectionKurtosisParam";
        /// <summary> DetectionJudgment名前空間 </summary>
        private const string nsDetectionJudgment = "DetectionJudgmentParam";
        /// <summary> DetectionAnalysis名前空間 </summary>
        private const string nsDetectionAnalysis = "DetectionAnalysisParam";
        /// <summary> Manufacturing名前空間 </summary>
        private const string nsManufacturing = "ManufacturingParam";

        #endregion

        #region ディクショナリー

        /// <summary> X軸オフセット値のディクショナリ </summary>
        private Dictionary<SamplingTipType, int> offsetX;
        /// <summary> Y軸オフセット値のディクショナリ </summary>
        private Dictionary<SamplingTipType, int> offsetY;
        /// <summary> 加圧量のディクショナリ </summary>
        private Dictionary<SamplingTipType, int> pressureOffset;
        /// <summary> レーザ値の観測幅値のディクショナリ </summary>
        private Dictionary<SamplingTipType, int> laserRange;
        /// <summary> レーザ値の補正を使用するかのディクショナリ </summary>
        private Dictionary<SamplingTipType, bool> useLaserZOffset;
        /// <summary> レーザ値の補正値のディクショナリ </summary>
        private Dictionary<SamplingTipType, int> expectedLaserDetectOffset;
        /// <summary> Z軸の検出位置値のディクショナリ </summary>
        private Dictionary<SamplingTipType, int> searchZPosition;
        /// <summary> 位置によるファジー検出幅のディクショナリ </summary>
        private Dictionary<SamplingTipType, int> searchZRange;
        /// <summary> 一定時間検出を使用するかのディクショナリ </summary>
        private Dictionary<SamplingTipType, bool> isConstantDetectionMode;
        /// <summary> 一定時間検出を行う時間値のディクショナリ </summary>
        private Dictionary<SamplingTipType, int> constantDetectionTime;
        /// <summary> ファインチップ外径の穴部占有率のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> innerDiameterAreaRatio;
        /// <summary> ファインチップに対しての外径面積率のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> outerDiameterRatio;
        /// <summary> ファインチップ占有ピクセル数の最小占有率のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> minOccupyPixelRatio;
        /// <summary> ファインチップ尖度判定のしきい値のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> tipKurtosisThresholdRatio;
        /// <summary> 判定対象の最小輝度値とチップ解析開始輝度値の差分のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> peakDifference;
        /// <summary> 判定対象の最小輝度値がフォーカス値最大輝度値に対しての割合のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> peakRatio;
        /// <summary> チップ解析を中断するチップ先端の輝度値がフォーカス値最大輝度値に対しての割合のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> stopRatio;
        /// <summary> チップ解析に使用する輝度値のしきい値のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> tipAnalysisThresholdRatio;
        /// <summary> チップ解析に使用する輝度値の上位率 </summary>
        private Dictionary<SamplingTipType, double> tipIntensityTopRatio;
        /// <summary> 内径・外径を確認するかのディクショナリ </summary>
        private Dictionary<SamplingTipType, bool> checkDiameter;
        /// <summary> 最小ファインチップ内径寸法[mm]のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> minInnerDiameter;
        /// <summary> 最大ファインチップ内径寸法[mm]のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> maxInnerDiameter;
        /// <summary> 最小ファインチップ外径寸法[mm]のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> minOuterDiameter;
        /// <summary> 最大ファインチップ外径寸法[mm]のディクショナリ </summary>
        private Dictionary<SamplingTipType, double> maxOuterDiameter;

        #endregion


        /// <summary>
        /// X軸オフセット値
        /// </summary>
        public int OffsetX { get { return this.offsetX[this.currentTipType]; } }
        /// <summary>
        /// Y軸オフセット値
        /// </summary>
        public int OffsetY { get { return this.offsetY[this.currentTipType]; } }
        /// <summary>
        /// 加圧量
        /// </summary>
        public int PressureOffset { get { return this.pressureOffset[this.currentTipType]; } }
        /// <summary>
        /// レーザ値の観測幅
        /// </summary>
        public int LaserRange { get { return this.laserRange[this.currentTipType]; } }
        /// <summary>
        /// レーザ値の補正を使用するか
        /// </summary>
        public bool UseLaserZOffset { get { return this.useLaserZOffset[this.currentTipType]; } }
        /// <summary>
        /// レーザ値の補正値
        /// </summary>
        public int ExpectedLaserDetectOffset { get { return this.expectedLaserDetectOffset[this.currentTipType]; } }
        /// <summary>
        /// Z軸の検出位置
        /// </summary>
        public int SearchZPosition { get { return this.searchZPosition[this.currentTipType]; } }
        /// <summary>
        /// 検出位置によるファジー検出幅
        /// </summary>
        public int SearchZRange { get { return this.searchZRange[this.currentTipType]; } }
        /// <summary>
        /// 一定時間検出を使用するか
        /// </summary>
        public bool IsConstantDetectionMode { get { return this.isConstantDetectionMode[this.currentTipType]; } }
        /// <summary>
        /// 一定時間検出を行う時間
        /// </summary>
        public int ConstantDetectionTime { get { return this.constantDetectionTime[this.currentTipType]; } }
        /// <summary>
        /// ファインチップ外径の穴部占有率
        /// </summary>
        public double InnerDiameterAreaRatio { get { return this.innerDiameterAreaRatio[this.currentTipType]; } }
        /// <summary>
        /// ファインチップ外径占有率
        /// </summary>
        public double OuterDiameterRatio { get { return this.outerDiameterRatio[this.currentTipType]; } }
        /// <summary>
        /// ファインチップ占有ピクセル数の最小占有率
        /// </summary>
        public double MinOccupyPixelRatio { get { return this.minOccupyPixelRatio[this.currentTipType]; } }
        /// <summary>
        /// ファインチップ尖度判定のしきい値
        /// </summary>
        public double TipKurtosisThresholdRatio { get { return this.tipKurtosisThresholdRatio[this.currentTipType]; } }
        /// <summary>
        /// 判定対象の最小輝度値とチップ解析開始輝度値の差分
        /// </summary>
        public double PeakDifference { get { return this.peakDifference[this.currentTipType]; } }
        /// <summary>
        /// 判定対象の最小輝度値がフォーカス値最大輝度値に対しての割合
        /// </summary>
        public double PeakRatio { get { return this.peakRatio[this.currentTipType]; } }
        /// <summary>
        /// チップ解析を中断するチップ先端の輝度値がフォーカス値最大輝度値に対しての割合
        /// </summary>
        public double StopRatio { get { return this.stopRatio[this.currentTipType]; } }
        /// <summary>
        /// チップ解析に使用する輝度値のしきい値
        /// </summary>
        public double TipAnalysisThresholdRatio { get { return this.tipAnalysisThresholdRatio[this.currentTipType]; } }
        /// <summary>
        /// チップ解析に使用する輝度値の上位率
        /// </summary>
        public double TipIntensityTopRatio { get { return this.tipIntensityTopRatio[this.currentTipType]; } }
        /// <summary>
        /// 内径・外径を確認するか
        /// </summary>
        public bool CheckDiameter { get { return this.checkDiameter[this.currentTipType]; } }
        /// <summary>
        /// 最小ファインチップ内径寸法[mm]
        /// </summary>
        public double MinInnerDiameter { get { return this.minInnerDiameter[this.currentTipType]; } }
        /// <summary>
        /// 最大ファインチップ内径寸法[mm]
        /// </summary>
        public double MaxInnerDiameter { get { return this.maxInnerDiameter[this.currentTipType]; } }
        /// <summary>
        /// 最小ファインチップ外径寸法[mm]
        /// </summary>
        public double MinOuterDiameter { get { return this.minOuterDiameter[this.currentTipType]; } }
        /// <summary>
        /// 最大ファインチップ外径寸法[mm]
        /// </summary>
        public double MaxOuterDiameter { get { return this.maxOuterDiameter[this.currentTipType]; } }

        /// <summary>
        /// Every attribute and element name is placed in this namespace, both when writing and when
        /// reading, so names in any other namespace are not found.
        /// </summary>
        private readonly XNamespace xns = ICMSchemaUtil.NS;
        /// <summary>
        /// Starts at Type01, so the properties can be read before SwitchParameter is first called.
        /// A type with no dictionary entries makes every property throw KeyNotFoundException.
        /// </summary>
        private SamplingTipType currentTipType = SamplingTipType.Type01;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TipDetectionParameters()
        {
            // Must run first, because each SetDefault method calls Add on these dictionaries.
            InitArgument();

            // Each SetDefault method uses Add, so each may run only once per instance; a second
            // call would throw on the duplicate key.
            SetDefaultType01();
            SetDefaultType02();
            SetDefaultType03();
            SetDefaultType04();
        }

        #region publicメソッド

        /// <summary>
        /// XElementからパラメータの値を取り込む
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="tipType">Tip種別タイプ</param>
        public void SetValue(XElement element, SamplingTipType tipType)
        {
            // The offsets sit directly on the TipDetectionParameter element, while everything else
            // is read from its TipUniqueParam child.
            this.offsetX[tipType] = (int)element.Attribute(this.xns + "OffsetX");
            this.offsetY[tipType] = (int)element.Attribute(this.xns + "OffsetY");
            // Dictionary entries are stored through the indexer, which overwrites an existing
            // entry or adds one for a tip type that had no defaults. A missing TipUniqueParam
            // child passes null and makes SetTipUniqueElement throw.
            SetTipUniqueElement(element.Element(this.xns + nsTipUnique), tipType);
        }

        /// <summary>
        /// チップタイプによるパラメータの切替
        /// </summary>
        /// <param name="tipType">対象チップタイプ</param>
        public void SwitchParameter(SamplingTipType tipType)
        {
            // Only changes which dictionary entry the properties return. Nothing is checked here,
            // so an unknown tip type surfaces later as KeyNotFoundException on property access.
            currentTipType = tipType;
        }

        /// <summary>
        /// TipDetectionParameters.xmlのTipタイプパラメータのデフォルトを生成する
        /// </summary>
        /// <returns>Tipタイプパラメータのデフォルト</returns>
        public XElement GenDefault(SamplingTipType tipType)
        {

            // Offsets are fixed at 0 here, but the nested TipUniqueParam is built from the values
            // currently held for tipType. These are the constructor defaults only until SetValue
            // replaces them.
            XElement XElementTipDetectionParameter = new XElement(this.xns + nsBase);
            // TipName is written from the enum name. SetValue does not read it back and takes the
            // tip type as an argument instead.
            XElementTipDetectionParameter.SetAttributeValue(this.xns + "TipName", tipType.ToString());
            // Because of these fixed zeros, feeding the result to SetValue resets that type's
            // offsets to 0 while its other settings stay as they were.
            XElementTipDetectionParameter.SetAttributeValue(this.xns + "OffsetX", 0);
            XElementTipDetectionParameter.SetAttributeValue(this.xns + "OffsetY", 0);
            XElementTipDetectionParameter.Add(GenTipUniqueDefault(tipType));
            return XElementTipDetectionParameter;

        }

        /// <summary>
        /// TipDetectionParametersの各値をXElementに変換する
        /// </summary>
        /// <param name="tipType">Tipタイプ</param>
        /// <returns>対象TipType情報</returns>
        public XElement GetTipDetectionElement(SamplingTipType tipType)
        {

            // Same layout as GenDefault, but the offsets come from the dictionaries, so the result
            // round-trips through SetValue for the same tipType.
            XElement XElementTipDetectionParameter = new XElement(this.xns + nsBase);
            XElementTipDetectionParameter.SetAttributeValue(this.xns + "TipName", tipType.ToString());
            // Reads offsetX[tipType] directly rather than through OffsetX, so the output follows
            // tipType regardless of currentTipType.
            XElementTipDetectionParameter.SetAttributeValue(this.xns + "OffsetX", this.offsetX[tipType]);
            XElementTipDetectionParameter.SetAttributeValue(this.xns + "OffsetY", this.offsetY[tipType]);
            // Despite its name, GenTipUniqueDefault writes the current dictionary values, not
            // constants.
            XElementTipDetectionParameter.Add(GenTipUniqueDefault(tipType));
            return XElementTipDetectionParameter;

        }

        #endregion


        #region privateメソッド


        #region コンストラクタ

        /// <summary>
        /// 引数初期化処理
        /// </summary>
        private void InitArgument()
        {
            // Creates twenty-four dictionaries, one per setting. Each must hold an entry for a tip
            // type before the matching property or element builder is used with that type.
            this.offsetX = new Dictionary<SamplingTipType, int>();
            this.offsetY = new Dictionary<SamplingTipType, int>();
            this.pressureOffset = new Dictionary<SamplingTipType, int>();
            this.laserRange = new Dictionary<SamplingTipType, int>();
            this.useLaserZOffset = new Dictionary<SamplingTipType, bool>();
            this.expectedLaserDetectOffset = new Dictionary<SamplingTipType, int>();
            this.searchZPosition = new Dictionary<SamplingTipType, int>();
            this.searchZRange = new Dictionary<SamplingTipType, int>();
            this.isConstantDetectionMode = new Dictionary<SamplingTipType, bool>();
            this.constantDetectionTime = new Dictionary<SamplingTipType, int>();
            this.innerDiameterAreaRatio = new Dictionary<SamplingTipType, double>();
            this.outerDiameterRatio = new Dictionary<SamplingTipType, double>();
            this.minOccupyPixelRatio = new Dictionary<SamplingTipType, double>();
            this.tipKurtosisThresholdRatio = new Dictionary<SamplingTipType, double>();
            this.peakDifference = new Dictionary<SamplingTipType, double>();
            this.peakRatio = new Dictionary<SamplingTipType, double>();
            this.stopRatio = new Dictionary<SamplingTipType, double>();
            this.tipAnalysisThresholdRatio = new Dictionary<SamplingTipType, double>();
            this.tipIntensityTopRatio = new Dictionary<SamplingTipType, double>();
            this.checkDiameter = new Dictionary<SamplingTipType, bool>();
            this.minOuterDiameter = new Dictionary<SamplingTipType, double>();
            this.maxOuterDiameter = new Dictionary<SamplingTipType, double>();
            this.minInnerDiameter = new Dictionary<SamplingTipType, double>();
            this.maxInnerDiameter = new Dictionary<SamplingTipType, double>();
        }

        /// <summary>
        /// TipType1のデフォルト値設定
        /// </summary>
        private void SetDefaultType01()
        {
            // Type01 defaults. The four SetDefault methods differ only in pressure offset,
            // expected laser offset, search Z position and the four diameter limits; every other
            // value is the same.
            SamplingTipType type = SamplingTipType.Type01;
            // Offsets default to 0, the same value GenDefault writes.
            this.offsetX.Add(type, 0);
            this.offsetY.Add(type, 0);
            // Pressure offset rises across the four types: 0, 1000, 5000 and 6000.
            this.pressureOffset.Add(type, 0);
            // Laser range 100000 and search Z range 40000 are the same for all four types.
            this.laserRange.Add(type, 100000);
            this.useLaserZOffset.Add(type, true);
            // Expected laser offset falls across the types (34000, 31000, 27000, 25000) while
            // search Z position rises (515000, 520000, 525000, 528500).
            this.expectedLaserDetectOffset.Add(type, 34000);
            this.searchZPosition.Add(type, 515000);
            this.searchZRange.Add(type, 40000);
            // Constant-time detection is enabled with a time of 60 for every type.
            this.isConstantDetectionMode.Add(type, true);
            this.constantDetectionTime.Add(type, 60);
            // The kurtosis ratios (0.25, 1.5, 0.8, 0.5), the judgment values (500, 0.7, 0.25) and
            // the analysis ratios (0.5, 0.02) are identical across the four types.
            this.innerDiameterAreaRatio.Add(type, 0.25);
            this.outerDiameterRatio.Add(type, 1.5);
            this.minOccupyPixelRatio.Add(type, 0.8);
            this.tipKurtosisThresholdRatio.Add(type, 0.5);
            // The int literal 500 is stored as 500.0 in this double dictionary, matching how
            // SetTipUniqueElement reads PeakDifference as a double.
            this.peakDifference.Add(type, 500);
            this.peakRatio.Add(type, 0.7);
            // 0.25 is also the value SetTipUniqueElement uses when StopRatio is absent from the
            // XML.
            this.stopRatio.Add(type, 0.25);
            this.tipAnalysisThresholdRatio.Add(type, 0.5);
            this.tipIntensityTopRatio.Add(type, 0.02);
            // Diameter checking is false for all four types, yet the limits below are still stored
            // and written.
            this.checkDiameter.Add(type, false);
            // Each minimum is below its maximum, and the outer range lies above the inner one:
            // inner 2.55–3.75 mm, outer 4.3–6.3 mm.
            this.minInnerDiameter.Add(type, 2.55);
            this.maxInnerDiameter.Add(type, 3.75);
            this.minOuterDiameter.Add(type, 4.3);
            this.maxOuterDiameter.Add(type, 6.3);
        }
        /// <summary>
        /// TipType2のデフォルト値設定
        /// </summary>
        private void SetDefaultType02()
        {
            // Type02 matches Type01 except for pressure offset, expected laser offset, search Z
            // position and the diameter limits.
            SamplingTipType type = SamplingTipType.Type02;
            this.offsetX.Add(type, 0);
            this.offsetY.Add(type, 0);
            this.pressureOffset.Add(type, 1000);
            this.laserRange.Add(type, 100000);
            this.useLaserZOffset.Add(type, true);
            this.expectedLaserDetectOffset.Add(type, 31000);
            this.searchZPosition.Add(type, 520000);
            this.searchZRange.Add(type, 40000);
            this.isConstantDetectionMode.Add(type, true);
            this.constantDetectionTime.Add(type, 60);
            this.innerDiameterAreaRatio.Add(type, 0.25);
            this.outerDiameterRatio.Add(type, 1.5);
            this.minOccupyPixelRatio.Add(type, 0.8);
            this.tipKurtosisThresholdRatio.Add(type, 0.5);
            this.peakDifference.Add(type, 500);
            this.peakRatio.Add(type, 0.7);
            this.stopRatio.Add(type, 0.25);
            this.tipAnalysisThresholdRatio.Add(type, 0.5);
            this.tipIntensityTopRatio.Add(type, 0.02);
            this.checkDiameter.Add(type, false);
            // Inner 4.45–5.65 mm, outer 7.35–9.95 mm.
            this.minInnerDiameter.Add(type, 4.45);
            this.maxInnerDiameter.Add(type, 5.65);
            this.minOuterDiameter.Add(type, 7.35);
            this.maxOuterDiameter.Add(type, 9.95);
        }
        /// <summary>
        /// TipType3のデフォルト値設定
        /// </summary>
        private void SetDefaultType03()
        {
            // Type03 matches Type01 except for pressure offset, expected laser offset, search Z
            // position and the diameter limits.
            SamplingTipType type = SamplingTipType.Type03;
            this.offsetX.Add(type, 0);
            this.offsetY.Add(type, 0);
            this.pressureOffset.Add(type, 5000);
            this.laserRange.Add(type, 100000);
            this.useLaserZOffset.Add(type, true);
            this.expectedLaserDetectOffset.Add(type, 27000);
            this.searchZPosition.Add(type, 525000);
            this.searchZRange.Add(type, 40000);
            this.isConstantDetectionMode.Add(type, true);
            this.constantDetectionTime.Add(type, 60);
            this.innerDiameterAreaRatio.Add(type, 0.25);
            this.outerDiameterRatio.Add(type, 1.5);
            this.minOccupyPixelRatio.Add(type, 0.8);
            this.tipKurtosisThresholdRatio.Add(type, 0.5);
            this.peakDifference.Add(type, 500);
            this.peakRatio.Add(type, 0.7);
            this.stopRatio.Add(type, 0.25);
            this.tipAnalysisThresholdRatio.Add(type, 0.5);
            this.tipIntensityTopRatio.Add(type, 0.02);
            this.checkDiameter.Add(type, false);
            // Inner 6.8–9.4 mm, outer 11.0–16.7 mm.
            this.minInnerDiameter.Add(type, 6.8);
            this.maxInnerDiameter.Add(type, 9.4);
            this.minOuterDiameter.Add(type, 11.0);
            this.maxOuterDiameter.Add(type, 16.7);
        }
        /// <summary>
        /// TipType4のデフォルト値設定
        /// </summary>
        private void SetDefaultType04()
        {
            // Type04 matches Type01 except for pressure offset, expected laser offset, search Z
            // position and the diameter limits.
            SamplingTipType type = SamplingTipType.Type04;
            this.offsetX.Add(type, 0);
            this.offsetY.Add(type, 0);
            this.pressureOffset.Add(type, 6000);
            this.laserRange.Add(type, 100000);
            this.useLaserZOffset.Add(type, true);
            this.expectedLaserDetectOffset.Add(type, 25000);
            this.searchZPosition.Add(type, 528500);
            this.searchZRange.Add(type, 40000);
            this.isConstantDetectionMode.Add(type, true);
            this.constantDetectionTime.Add(type, 60);
            this.innerDiameterAreaRatio.Add(type, 0.25);
            this.outerDiameterRatio.Add(type, 1.5);
            this.minOccupyPixelRatio.Add(type, 0.8);
            this.tipKurtosisThresholdRatio.Add(type, 0.5);
            this.peakDifference.Add(type, 500);
            this.peakRatio.Add(type, 0.7);
            this.stopRatio.Add(type, 0.25);
            this.tipAnalysisThresholdRatio.Add(type, 0.5);
            this.tipIntensityTopRatio.Add(type, 0.02);
            this.checkDiameter.Add(type, false);
            // Inner 8.9–11.7 mm, outer 15.25–21.25 mm, the widest ranges of the four types.
            this.minInnerDiameter.Add(type, 8.9);
            this.maxInnerDiameter.Add(type, 11.7);
            this.minOuterDiameter.Add(type, 15.25);
            this.maxOuterDiameter.Add(type, 21.25);
        }

        #endregion


        #region 値設定

        /// <summary>
        /// TipUniqueParamのXElementパラメーターをフィールドにセット
        /// </summary>
        /// <param name="baseElement">TipUniqueParam タグの XElement</param>
        /// <param name="tipType">Tipタイプ</param>
        private void SetTipUniqueElement(XElement baseElement, SamplingTipType tipType)
        {
            // TipDetectionBaseParameter
            XElement detectionBaseParam = baseElement.Element(this.xns + nsDetectionBase);
            // Every attribute except StopRatio is required. The explicit XAttribute casts throw
            // when an attribute is missing, and a missing sub-element fails on its first Attribute
            // call. A failure part-way leaves the entries already assigned for tipType
            // overwritten.
            this.pressureOffset[tipType] = (int)detectionBaseParam.Attribute(this.xns + "PressureOffset");
            this.laserRange[tipType] = (int)detectionBaseParam.Attribute(this.xns + "LaserRange");
            // Boolean casts accept XML boolean text such as true, false, 1 or 0.
            this.useLaserZOffset[tipType] = (bool)detectionBaseParam.Attribute(this.xns + "UseLaserZOffset");
            this.expectedLaserDetectOffset[tipType] = (int)detectionBaseParam.Attribute(this.xns + "ExpectedLaserDetectOffset");
            this.searchZPosition[tipType] = (int)detectionBaseParam.Attribute(this.xns + "SearchZPosition");
            this.searchZRange[tipType] = (int)detectionBaseParam.Attribute(this.xns + "SearchZRange");
            // ConstantDetectionParameter
            XElement elemConstantDetection = baseElement.Element(this.xns + nsConstantDetection);
            // The XML name IsEnable maps to isConstantDetectionMode.
            this.isConstantDetectionMode[tipType] = (bool)elemConstantDetection.Attribute(this.xns + "IsEnable");
            this.constantDetectionTime[tipType] = (int)elemConstantDetection.Attribute(this.xns + "ConstantDetectionTime");
            // TipDetectionKurtosisParameter
            XElement elemDetectionKurtocis = baseElement.Element(this.xns + TipDetectionParameters.nsDetectionKurtosis);
            // Each value is looked up by name, so the order of attributes within the element does
            // not matter.
            this.innerDiameterAreaRatio[tipType] = (double)elemDetectionKurtocis.Attribute(this.xns + "InnerDiameterAreaRatio");
            this.outerDiameterRatio[tipType] = (double)elemDetectionKurtocis.Attribute(this.xns + "OuterDiameterRatio");
            this.minOccupyPixelRatio[tipType] = (double)elemDetectionKurtocis.Attribute(this.xns + "MinOccupyPixelRatio");
            this.tipKurtosisThresholdRatio[tipType] = (double)elemDetectionKurtocis.Attribute(this.xns + "TipKurtosisThresholdRatio");
            // TipDetectionJudgmentParameter
            XElement elemDetectionJudgment = baseElement.Element(this.xns + TipDetectionParameters.nsDetectionJudgment);
            this.peakDifference[tipType] = (double)elemDetectionJudgment.Attribute(this.xns + "PeakDifference");
            this.peakRatio[tipType] = (double)elemDetectionJudgment.Attribute(this.xns + "PeakRatio");
            XAttribute stopRatioAttribute = elemDetectionJudgment.Attribute(this.xns + "StopRatio");
            // StopRatio alone may be absent; the fallback equals the value every SetDefault method
            // stores.
            this.stopRatio[tipType] = (stopRatioAttribute != null) ? (double)stopRatioAttribute : 0.25d; // stopRatioAttribute が null の場合、デフォルト値を設定（0.25）
            // TipDetectionAnalysisParameter
            XElement elemDetectionAnalysis = baseElement.Element(this.xns + TipDetectionParameters.nsDetectionAnalysis);
            // Double casts use the invariant XML number format, so text with a decimal comma fails
            // to parse.
            this.tipAnalysisThresholdRatio[tipType] = (double)elemDetectionAnalysis.Attribute(this.xns + "TipAnalysisThresholdRatio");
            this.tipIntensityTopRatio[tipType] = (double)elemDetectionAnalysis.Attribute(this.xns + "TipIntensityTopRatio");
            // TipManufacturingParameter
            XElement elemManufacturing = baseElement.Element(this.xns + TipDetectionParameters.nsManufacturing);
            // CheckDiameter is read together with all four limits, so a file must supply the
            // limits even when the flag is false.
            this.checkDiameter[tipType] = (bool)elemManufacturing.Attribute(this.xns + "CheckDiameter");
            this.minInnerDiameter[tipType] = (double)elemManufacturing.Attribute(this.xns + "MinInnerDiameter");
            this.maxInnerDiameter[tipType] = (double)elemManufacturing.Attribute(this.xns + "MaxInnerDiameter");
            this.minOuterDiameter[tipType] = (double)elemManufacturing.Attribute(this.xns + "MinOuterDiameter");
            this.maxOuterDiameter[tipType] = (double)elemManufacturing.Attribute(this.xns + "MaxOuterDiameter");
        }

        #endregion


        #region xmlファイル生成

        /// <summary>
        /// TipUniqueParam 要素をデフォルト値で生成
        /// </summary>
        /// <returns>TipUniqueParam タグの XElement</returns>
        private XElement GenTipUniqueDefault(SamplingTipType tipType)
        {
            // Reads every dictionary at tipType, so all entries for that type must exist or
            // building the element throws KeyNotFoundException.
            XElement tipUniqueParam = new XElement(this.xns + nsTipUnique);
            // Writes the six groups in a fixed order. SetTipUniqueElement finds each by name, so
            // this order is not needed for reading back.
            tipUniqueParam.Add(
                GenDetectionBaseDefault(tipType),
                GetConstantDetectionElement(tipType),
                GenKurtosisDefault(tipType),
                GenJudgmentDefault(tipType),
                GenAnalysisDefault(tipType),
                GenManufacturingDefault(tipType));

            return tipUniqueParam;
        }

        /// <summary>
        /// DetectionBase 要素をデフォルト値で生成
        /// </summary>
        /// <returns>DetectionBase the XElement</returns>
        private XElement GenDetectionBaseDefault(SamplingTipType tipType)
        {
            // Values are taken from the dictionaries for tipType, not from the public properties,
            // so currentTipType plays no part. The attribute names must match those in
            // SetTipUniqueElement for the values to round-trip.
            XElement xElementDetectionBaseParameter = new XElement(this.xns + nsDetectionBase);
            xElementDetectionBaseParameter.SetAttributeValue(this.xns + "PressureOffset", this.pressureOffset[tipType]);
            xElementDetectionBaseParameter.SetAttributeValue(this.xns + "LaserRange", this.laserRange[tipType]);
            xElementDetectionBaseParameter.SetAttributeValue(this.xns + "UseLaserZOffset", this.useLaserZOffset[tipType]);
            xElementDetectionBaseParameter.SetAttributeValue(this.xns + "ExpectedLaserDetectOffset", this.expectedLaserDetectOffset[tipType]);
            xElementDetectionBaseParameter.SetAttributeValue(this.xns + "SearchZPosition", this.searchZPosition[tipType]);
            xElementDetectionBaseParameter.SetAttributeValue(this.xns + "SearchZRange", this.searchZRange[tipType]);
            return xElementDetectionBaseParameter;
        }

        /// <summary>
        /// DetectionConstant 要素をデフォルト値で生成
        /// </summary>
        /// <returns>DetectionConstant the XElement</returns>
        private XElement GetConstantDetectionElement(SamplingTipType tipType)
        {
            // The flag is written as IsEnable, the name SetTipUniqueElement reads back into
            // isConstantDetectionMode.
            XElement xElementConstantDetection = new XElement(this.xns + nsConstantDetection);
            xElementConstantDetection.SetAttributeValue(this.xns + "IsEnable", this.isConstantDetectionMode[tipType]);
            xElementConstantDetection.SetAttributeValue(this.xns + "ConstantDetectionTime", this.constantDetectionTime[tipType]);
            return xElementConstantDetection;
        }

        /// <summary>
        /// DetctionKurtosis 要素をデフォルト値で生成
        /// </summary>
        /// <returns>DetctionKurtosis the XElement</returns>
        private XElement GenKurtosisDefault(SamplingTipType tipType)
        {
            // With the Type01 defaults, this element carries 0.25, 1.5, 0.8 and 0.5.
            XElement xElementDetectionKurtosisParameter = new XElement(this.xns + nsDetectionKurtosis);
            xElementDetectionKurtosisParameter.SetAttributeValue(this.xns + "InnerDiameterAreaRatio", this.innerDiameterAreaRatio[tipType]);
            xElementDetectionKurtosisParameter.SetAttributeValue(this.xns + "OuterDiameterRatio", this.outerDiameterRatio[tipType]);
            xElementDetectionKurtosisParameter.SetAttributeValue(this.xns + "MinOccupyPixelRatio", this.minOccupyPixelRatio[tipType]);
            xElementDetectionKurtosisParameter.SetAttributeValue(this.xns + "TipKurtosisThresholdRatio", this.tipKurtosisThresholdRatio[tipType]);
            return xElementDetectionKurtosisParameter;
        }

        /// <summary>
        /// DetectionJudgment 要素をデフォルト値で生成
        /// </summary>
        /// <returns>DetectionJudgment the XElement</returns>
        private XElement GenJudgmentDefault(SamplingTipType tipType)
        {
            XElement xElementDetectionJudgmentParameter = new XElement(this.xns + nsDetectionJudgment);
            xElementDetectionJudgmentParameter.SetAttributeValue(this.xns + "PeakDifference", this.peakDifference[tipType]);
            xElementDetectionJudgmentParameter.SetAttributeValue(this.xns + "PeakRatio", this.peakRatio[tipType]);
            // StopRatio is always written, so files produced here never rely on the 0.25 fallback.
            xElementDetectionJudgmentParameter.SetAttributeValue(this.xns + "StopRatio", this.stopRatio[tipType]);
            return xElementDetectionJudgmentParameter;
        }

        /// <summary>
        /// DetectionAnalysis 要素をデフォルト値で生成
        /// </summary>
        /// <returns>DetectionAnalysis the XElement</returns>
        private XElement GenAnalysisDefault(SamplingTipType tipType)
        {
            // With the defaults of every type, this element carries 0.5 and 0.02.
            XElement xElementDetectionAnalysisParameter = new XElement(this.xns + nsDetectionAnalysis);
            xElementDetectionAnalysisParameter.SetAttributeValue(this.xns + "TipAnalysisThresholdRatio", this.tipAnalysisThresholdRatio[tipType]);
            xElementDetectionAnalysisParameter.SetAttributeValue(this.xns + "TipIntensityTopRatio", this.tipIntensityTopRatio[tipType]);
            return xElementDetectionAnalysisParameter;
        }

        /// <summary>
        /// Manufacturing 要素をデフォルト値で生成
        /// </summary>
        /// <returns>Manufacturing the XElement</returns>
        private XElement GenManufacturingDefault(SamplingTipType tipType)
        {
            // Writes the flag alongside the four limits, so the limits are kept in the file even
            // while the check is off.
            XElement xElementManufacturingParameter = new XElement(this.xns + nsManufacturing);
            xElementManufacturingParameter.SetAttributeValue(this.xns + "CheckDiameter", this.checkDiameter[tipType]);
            xElementManufacturingParameter.SetAttributeValue(this.xns + "MinInnerDiameter", this.minInnerDiameter[tipType]);
            xElementManufacturingParameter.SetAttributeValue(this.xns + "MaxInnerDiameter", this.maxInnerDiameter[tipType]);
            xElementManufacturingParameter.SetAttributeValue(this.xns + "MinOuterDiameter", this.minOuterDiameter[tipType]);
            xElementManufacturingParameter.SetAttributeValue(this.xns + "MaxOuterDiameter", this.maxOuterDiameter[tipType]);
            return xElementManufacturingParameter;
        }

        #endregion


        #endregion
    }
}
