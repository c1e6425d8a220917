/*
 * Holds the magnification-calibration settings for the slide-position correction sweep and pair
 * analysis, including a list of lens-magnification ranges, each with the slide ratios to sweep. It
 * converts the settings to and from one XML element. GetInstance starts from GenDefault and
 * SetValuesFromXElement then overwrites it: eight attributes are required, four are optional and
 * keep their prior value when absent, and the range list is rebuilt from child elements named
 * FieldSlideRatioSetting. GetElement writes the attributes and appends one child per range through
 * FieldSlideRatioSetting.GetElement.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 倍率較正設定
    /// </summary>
    [System.Serializable()]
    public class AffineCalculateParameter
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "AffineCalculateParameter";

        /// <summary>
        /// スライド位置補正掃引に使用する標準試薬のサイズ。
        /// </summary>
        public decimal SampleDiameter
        {
            get { return sampleDiameter; }
            set { sampleDiameter = value; }
        }

        /// <summary>
        /// スライド位置補正掃引に使用するスライド位置補正率のスケール。
        /// </summary>
        public int ScaleOfSlideRatio
        {
            get { return scaleOfSlideRatio; }
            set { scaleOfSlideRatio = value; }
        }

        /// <summary>
        /// レンズ倍率毎のスライド位置補正率の設定。
        /// </summary>
        public List<FieldSlideRatioSetting> FieldSlideRatioSettingList
        {
            // The list is returned by reference, so callers that add or remove entries change this
            // instance. The field has no initializer, so it is null for a constructor-made
            // instance until a list is assigned.
            get { return this.fieldSlideRatioSettingList; }
            set { this.fieldSlideRatioSettingList = value; }
        }

        /// <summary>
        /// 倍率較正の解析方法
        /// </summary>
        public bool UseManualArea
        {
            get { return useManualArea; }
            set { useManualArea = value; }
        }

        /// <summary>
        /// スライド位置補正掃引に使用する標準試薬取得時の蛍光フィルター名
        /// </summary>
        public string BaseEmissionName
        {
            get { return baseEmissionName; }
            set { baseEmissionName = value; }
        }

        /// <summary>
        /// 2値画像生成時の形態学モードを自動判定する/しない
        /// </summary>
        public bool AutoMorphologyPixel
        {
            get { return autoMorphologyPixel; }
            set { autoMorphologyPixel = value; }
        }

        /// <summary>
        /// 2値画像生成時の形態学モード（AutoMorphologyPixelが無効であれば使用される）
        /// </summary>
        public int MorphologyPixel
        {
            get { return morphologyPixel; }
            set { morphologyPixel = value; }
        }

        /// <summary>
        /// ペア距離の候補から基準ペア距離を算出するときに使用する最小距離（画素単位）
        /// </summary>
        public int PairDistancePixel
        {
            get { return pairDistancePixel; }
            set { pairDistancePixel = value; }
        }

        /// <summary>
        /// ペア解析において正常領域を判別する最大標準偏差のシグマ
        /// </summary>
        public decimal SelectAreaSigma
        {
            get { return selectAreaSigma; }
            set { selectAreaSigma = value; }
        }

        /// <summary>
        /// (Ver2)アルゴリズムのバージョン
        /// </summary>
        public string Algorithm
        {
            get { return algorithm; }
            set { algorithm = value; }
        }

        /// <summary>
        /// (Ver2)2値化のモード
        /// </summary>
        public string ThresholdMode
        {
            get { return thresholdMode; }
            set { thresholdMode = value; }
        }

        /// <summary>
        /// ペアサイズの下限
        /// </summary>
        public double PairAreaMinRatio
        {
            get { return pairAreaMinRatio; }
            set { pairAreaMinRatio = value; }
        }

        /// <summary>
        /// ペアサイズの上限
        /// </summary>
        public double PairAreaMaxRatio
        {
            get { return pairAreaMaxRatio; }
            set { pairAreaMaxRatio = value; }
        }

        #region インスタンス取得・保存用

        /// <summary>
        /// Starting from GenDefault only matters for Algorithm, ThresholdMode, PairAreaMinRatio and
        /// PairAreaMaxRatio. GenDefault does not set these itself, so when their attributes are
        /// absent they keep the field-initializer values. The six default ranges are always
        /// replaced by whatever range children the element holds.
        /// </summary>
        public static AffineCalculateParameter GetInstance(XElement element)
        {
            var ret = GenDefault();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return ret;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // Numbers and booleans go through SetAttributeValue's value conversion. A null string
            // such as BaseEmissionName removes the attribute rather than writing an empty one, and
            // it then reads back as null.
            element.SetAttributeValue(ns + "SampleDiameter", this.SampleDiameter);
            element.SetAttributeValue(ns + "ScaleOfSlideRatio", this.ScaleOfSlideRatio);
            element.SetAttributeValue(ns + "UseManualArea", this.UseManualArea);
            element.SetAttributeValue(ns + "BaseEmissionName", this.BaseEmissionName);
            element.SetAttributeValue(ns + "AutoMorphologyPixel", this.AutoMorphologyPixel);
            element.SetAttributeValue(ns + "MorphologyPixel", this.MorphologyPixel);
            element.SetAttributeValue(ns + "PairDistancePixel", this.PairDistancePixel);
            element.SetAttributeValue(ns + "SelectAreaSigma", this.SelectAreaSigma);
            element.SetAttributeValue(ns + "Algorithm", this.Algorithm);
            element.SetAttributeValue(ns + "ThresholdMode", this.ThresholdMode);
            element.SetAttributeValue(ns + "PairAreaMinRatio", this.PairAreaMinRatio);
            element.SetAttributeValue(ns + "PairAreaMaxRatio", this.pairAreaMaxRatio);
            // This loop needs FieldSlideRatioSettingList to be non-null. An empty list writes no
            // children. Ranges are written in list order, and reading preserves that order.
            for (int i = 0; i < this.FieldSlideRatioSettingList.Count; i++)
            {
                element.Add(this.FieldSlideRatioSettingList[i].GetElement());
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // If any of the seven numeric or boolean attributes among these eight is missing, its
            // conversion throws. A missing BaseEmissionName yields null instead.
            this.SampleDiameter = (decimal)element.Attribute(ns + "SampleDiameter");
            this.ScaleOfSlideRatio = (int)element.Attribute(ns + "ScaleOfSlideRatio");
            this.UseManualArea = (bool)element.Attribute(ns + "UseManualArea");
            this.BaseEmissionName = (string)element.Attribute(ns + "BaseEmissionName");
            this.AutoMorphologyPixel = (bool)element.Attribute(ns + "AutoMorphologyPixel");
            this.MorphologyPixel = (int)element.Attribute(ns + "MorphologyPixel");
            this.PairDistancePixel = (int)element.Attribute(ns + "PairDistancePixel");
            this.SelectAreaSigma = (decimal)element.Attribute(ns + "SelectAreaSigma");

            // Each of these four values is applied only when its attribute is present. Otherwise
            // the value already in the instance stays, which after GetInstance is the field
            // initializer, for example Ver2 for Algorithm and 0.5 and 1.5 for the pair-area
            // ratios.
            var algorithmAttribute = element.Attribute(ns + "Algorithm");
            if (algorithmAttribute != null)
            {
                this.Algorithm = algorithmAttribute.Value;
            }

            var thresholdModeAttribute = element.Attribute(ns + "ThresholdMode");
            if (thresholdModeAttribute != null)
            {
                this.ThresholdMode = thresholdModeAttribute.Value;
            }

            var pairAreaMinRatioAttribute = element.Attribute(ns + "PairAreaMinRatio");
            if (pairAreaMinRatioAttribute != null)
            {
                // An attribute that is present but whose text is not a valid double throws on this
                // conversion.
                this.PairAreaMinRatio = (double)pairAreaMinRatioAttribute;
            }

            var pairAreaMaxRatioAttribute = element.Attribute(ns + "PairAreaMaxRatio");
            if (pairAreaMaxRatioAttribute != null)
            {
                this.PairAreaMaxRatio = (double)pairAreaMaxRatioAttribute;
            }

            // A fresh list replaces the previous one instead of merging with it. An element with
            // no matching children therefore ends with an empty list, not the six default ranges.
            var fieldSlideRatioSettingList = new List<FieldSlideRatioSetting>();
            foreach (var fieldSlideRatioSettingElement in element.Elements(ns + "FieldSlideRatioSetting"))
            {
                fieldSlideRatioSettingList.Add(FieldSlideRatioSetting.GetInstance(fieldSlideRatioSettingElement));
            }
            this.FieldSlideRatioSettingList = fieldSlideRatioSettingList;
        }

        /// <summary>
        /// 標準データ生成
        /// </summary>
        /// <returns></returns>
        public static AffineCalculateParameter GenDefault()
        {
            //N.Bとか参照用
            var ret = new AffineCalculateParameter()
            {
                SampleDiameter = 16.2m,
                AutoMorphologyPixel = true,
                BaseEmissionName = EmissionFilter.GenDefault_BP525_50().Name,
                MorphologyPixel = 3,
                PairDistancePixel = 10,
                ScaleOfSlideRatio = 100,
                SelectAreaSigma = 5,
                UseManualArea = false,
                FieldSlideRatioSettingList = new List<FieldSlideRatioSetting>()
            };

            // Six consecutive ranges cover magnifications 0 to 200, each range's high bound equal
            // to the next range's low bound. The ratio lists are symmetric around zero and grow
            // with magnification, from none for 0–4 to six for 100–200. Only the 10–20 and 40–100
            // ranges include 0.000.
            ret.FieldSlideRatioSettingList.Add(
                new FieldSlideRatioSetting()
                {
                    LensMagnificationRangeLow = 0,
                    LensMagnificationRangeHigh = 4,
                    SlideRatios = new List<decimal>()
                });
            ret.FieldSlideRatioSettingList.Add(
                new FieldSlideRatioSetting()
                {
                    LensMagnificationRangeLow = 4,
                    LensMagnificationRangeHigh = 10,
                    SlideRatios = new List<decimal>() { -0.125m, 0.125m }
                });
            ret.FieldSlideRatioSettingList.Add(
                new FieldSlideRatioSetting()
                {
                    LensMagnificationRangeLow = 10,
                    LensMagnificationRangeHigh = 20,
                    SlideRatios = new List<decimal>() { -0.3m, 0.000m, 0.3m }
                });
            ret.FieldSlideRatioSettingList.Add(
                new FieldSlideRatioSetting()
                {
                    LensMagnificationRangeLow = 20,
                    LensMagnificationRangeHigh = 40,
                    SlideRatios = new List<decimal>() { -0.5m, -0.25m, 0.25m, 0.5m }
                });
            ret.FieldSlideRatioSettingList.Add(
                new FieldSlideRatioSetting()
                {
                    LensMagnificationRangeLow = 40,
                    LensMagnificationRangeHigh = 100,
                    SlideRatios = new List<decimal>() { -0.5m, -0.25m, 0.000m, 0.25m, 0.5m }
                });
            ret.FieldSlideRatioSettingList.Add(
                new FieldSlideRatioSetting()
                {
                    LensMagnificationRangeLow = 100,
                    LensMagnificationRangeHigh = 200,
                    SlideRatios = new List<decimal>() { -0.75m, -0.5m, -0.25m, 0.25m, 0.5m, 0.75m }
                });

            return ret;
        }

        private List<FieldSlideRatioSetting> fieldSlideRatioSettingList;
        private bool useManualArea;
        /// <summary>
        /// These initializers repeat the GenDefault values, so a constructor-made instance matches
        /// GenDefault apart from its null range list.
        /// </summary>
        private decimal sampleDiameter = 16.2m;
        private int scaleOfSlideRatio = 100;
        private string baseEmissionName = EmissionFilter.GenDefault_BP525_50().Name;
        private bool autoMorphologyPixel = true;
        private int morphologyPixel = 3;
        private int pairDistancePixel = 10;
        private decimal selectAreaSigma = 5;
        /// <summary>
        /// Algorithm, ThresholdMode and the two pair-area ratios get values only here, not in
        /// GenDefault, so these initializers are their defaults whether the instance comes from the
        /// constructor, GenDefault or a reading that lacks those attributes.
        /// </summary>
        private string algorithm = "Ver2";
        private string thresholdMode = "Ogma";
        private double pairAreaMinRatio = 0.5;
        private double pairAreaMaxRatio = 1.5;

        #endregion
    }
}
