/*
 * Holds one snapshot of the equipment's state for the model layer: adjustable setting items that
 * carry a value, range, default and display attributes, nullable current readings, per-camera
 * lists, and flags for mounted units, enabled controls and shutdown requests. The constructor
 * builds the numeric setting items with their starting values and ranges, and sets the temperature
 * caption from localized resources. Every other member is a plain auto-property that callers read
 * and write directly, with no validation or change notification. A second, smaller class carries
 * four display switches that all start as true.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using System.Collections.Generic;
using System;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 装置状態を持つクラス
    /// </summary>
    public class EquipmentStatus
    {
        /// <summary>
        /// 設定チャンバ温度
        /// </summary>
        private NumericSettingItemBase<decimal> chamberTemperature_degree;

        /// <summary>
        /// CO2ガス流量(ml / min)
        /// </summary>
        private NumericSettingItemBase<decimal> cO2Gasflow_mlPerMin;

        /// <summary>
        /// CO2濃度(%)
        /// </summary>
        private NumericSettingItemBase<decimal> cO2Concentration_percent;

        /// <summary>
        /// カメラ温度
        /// </summary>
        private NumericSettingItemBase<decimal> cameraTemperature_degree;

        /// <summary>
        /// Backing field for WaterLevel_percent; the constructor sets it to a 0 to 100 percent item
        /// starting at 0, separate from the millilitre and millivolt readings further down.
        /// </summary>
        private NumericSettingItemBase<decimal> waterLevel_percent;

        /// <summary>
        /// 設定チャンバ温度
        /// </summary>
        public NumericSettingItemBase<decimal> ChamberTemperature_degree
        {
            get => this.chamberTemperature_degree;
            // No null check, so assigning replaces the whole item, including its range, default
            // and attribute, and a null stored here reaches every later reader of the property.
            set => this.chamberTemperature_degree = value;
        }

        /// <summary>
        /// CO2濃度
        /// </summary>
        public NumericSettingItemBase<decimal> CO2Concentration_percent
        {
            get => this.cO2Concentration_percent;
            set => this.cO2Concentration_percent = value;
        }

        /// <summary>
        /// CO2ガス流量
        /// </summary>
        public NumericSettingItemBase<decimal> CO2Gasflow_mlPerMin
        {
            // This is the CO2 flow setting item in ml/min; the live flow reading is the nullable
            // CurrentCO2Gasflow_mlPerMin, which stays null until a caller supplies a value.
            get => this.cO2Gasflow_mlPerMin;
            set => this.cO2Gasflow_mlPerMin = value;
        }

        /// <summary>
        /// カメラ温度
        /// </summary>
        public NumericSettingItemBase<decimal> CameraTemperature_degree
        {
            get => this.cameraTemperature_degree;
            set => this.cameraTemperature_degree = value;
        }

        /// <summary>
        /// チャンバ温度の現在値
        /// </summary>
        public decimal? CurrentChamberTemperature_degree { get; set; }

        /// <summary>
        /// CO2の現在値
        /// </summary>
        public decimal? CurrentCO2Concentration_percent { get; set; }

        /// <summary>
        /// CO2流量の現在値
        /// </summary>
        public decimal? CurrentCO2Gasflow_mlPerMin { get; set; }

        /// <summary>
        /// カメラ温度の現在値
        /// </summary>
        public List<decimal> CurrentCameraTemperature_degree { get; set; }

        /// <summary>
        /// カメラ温度の設定値
        /// </summary>
        public List<decimal> SettingCameraTemperature_degree { get; set; }

        /// <summary>
        /// カメラデバイスごとの温度ステータス
        /// </summary>
        public List<string> CameraTemperatureStatus { get; set; }
        /// <summary>
        /// 室温情報
        /// </summary>
        public decimal? CurrentRoomTemperature_degree { get; set; }

        /// <summary>
        /// 水量(%)
        /// </summary>
        public NumericSettingItemBase<decimal> WaterLevel_percent
        {
            // Returns whatever the constructor or the last assignment stored, so the 0 to 100
            // bounds hold only until a caller replaces the item.
            get => this.waterLevel_percent;
            set => this.waterLevel_percent = value;
        }
        /// <summary>
        /// 水位
        /// </summary>
        public decimal? CurrentWaterLevel_ml { get; set; }
        /// <summary>
        /// 水位の電圧値
        /// </summary>
        public float? CurrentWaterLevel_mv { get; set; }
        /// <summary>
        /// 可変温度設定モードの有効無効
        /// </summary>
        public bool IsVariableTemperatureSettingEnabled { get; set; }
        /// <summary>
        /// 水供給の選択フラグ
        /// </summary>
        public bool IsWaterSupplySelectionEnabled { get; set; }
        /// <summary>
        /// 水供給の有効/無効
        /// </summary>
        public BoolSettingItemBase IsWaterSupplyEnabled { get; set; }

        /// <summary>
        /// チャンバの取付有無
        /// </summary>
        public bool IsChamberMounted { get; set; }

        /// <summary>
        /// 温度コントロールユニットの取付有無
        /// </summary>
        public bool IsTemperatureControlUnitMounted { get; set; }

        /// <summary>
        /// 温度監視の有効/無効
        /// </summary>
        public BoolSettingItemBase IsTemperatureControlEnabled { get; set; }

        /// <summary>
        /// 湿度コントロールユニットの取付有無
        /// </summary>
        public bool IsHumidityControlUnitMounted { get; set; }

        /// <summary>
        /// 湿度監視/調整の有効/無効
        /// </summary>
        public BoolSettingItemBase IsHumidityControlEnabled { get; set; }

        /// <summary>
        /// CO2コントロールユニットの取付有無
        /// </summary>
        public bool IsCo2ControlUnitMounted { get; set; }

        /// <summary>
        /// CO2監視/調整の有効/無効
        /// </summary>
        public BoolSettingItemBase IsCO2ControlEnabled { get; set; }

        /// <summary>
        /// 流量制御の有効/無効
        /// </summary>
        public BoolSettingItemBase IsFlowControlEnabled { get; set; }


        /// <summary>
        /// CO2濃度入力(有効/無効)
        /// </summary>
        public bool IsEditableCO2Concentration { get; set; }

        /// <summary>
        /// Backing field for CurrentTemperatureCaption, filled from localized resources in the
        /// constructor rather than by an initializer.
        /// </summary>
        private string currentTemperatureCaption;

        /// <summary>
        /// Text label for the current temperature; the setter stores any string, including null,
        /// without raising a change event.
        /// </summary>
        public string CurrentTemperatureCaption
        {
            get
            {
                return currentTemperatureCaption;
            }
            set
            {
                currentTemperatureCaption = value;
            }
        }

        /// <summary>
        /// シリアルデバイスをダミーとして動作する
        /// </summary>
        public bool UseDummySerialDevice { get; set; }

        /// <summary>
        /// 水量不足警告の有効/無効
        /// </summary>
        public BoolSettingItemBase WaterShortageAlarmEnabled { get; set; }

        /// <summary>
        /// 水量不足警告のしきい値(パーセント)
        /// </summary>
        public NumericSettingItemBase<decimal> WaterShortageAlarmThreshold_percent { get; set; }

        /// <summary>
        /// 満水警告のしきい値(パーセント)
        /// </summary>
        public NumericSettingItemBase<decimal> WaterFullAlarmThreshold_percent { get; set; }

        /// <summary>
        /// Current STAGE Speed
        /// </summary>
        public int XYStageSpeed { get; set; }

        /// <summary>
        /// 外部からのシャットダウン要求のフラグ。
        /// </summary>
        public bool IsExternalShutDown { get; set; }

        /// <summary>
        /// Stays false unless a caller sets it, like the other plain flags, since the constructor
        /// does not touch it.
        /// </summary>
        public bool IsLicenseLockShutDown { get; set; }

        /// <summary>
        /// Builds the five numeric setting items so their properties are non-null after
        /// construction; the BoolSettingItemBase properties, the alarm threshold items and the
        /// camera lists are not created here and stay null until a caller assigns them.
        /// </summary>
        public EquipmentStatus()
        {
            // Integer bounds convert implicitly to decimal, giving a chamber range of 20 to 40
            // degrees with 37.0 as both the starting value and the default.
            int min = 20;
            int max = 40;

            this.chamberTemperature_degree = new NumericSettingItemBase<decimal>
            {
                Value = 37.0M,
                Minimum = min,
                Maximum = max,
                Default = 37.0M,
                Attribute = new ItemAttr() { Name = "ChamberTemperature", Caption = "ChamberTemperature", Unit = "℃" }
            };  // チャンバ設定温度（初期値37℃）


            // Flow starts at 180 ml/min within 30 to 250; Value uses the literal 180 while Default
            // uses firstgasflowvalue, so changing the starting flow means editing both.
            int firstgasflowvalue = 180;
            int maxgasflowvalue = 250;
            int mingasflowvalue = 30;
            this.cO2Gasflow_mlPerMin = new NumericSettingItemBase<decimal>
            {
                Value = 180,
                Default = firstgasflowvalue,
                Maximum = maxgasflowvalue,
                Minimum = mingasflowvalue,
                Attribute = new ItemAttr() // 設定情報
                {
                    Name = "CO2GasFlow_mlmin_setting", // 名前
                    Caption = "CO2 Gasflow", // キャプション
                    Unit = "ml/min", // 単位
                }
            };
            // Concentration starts at 5 percent and may range from 0 to 9 percent, with the upper
            // bound written as a decimal literal.
            this.cO2Concentration_percent = new NumericSettingItemBase<decimal>
            {

                Value = 5M,
                Minimum = 0,
                Maximum = 9M,
                Default = 5M,
                Attribute = new ItemAttr() // 設定情報
                {
                    Name = "CO2Concentration_percent", // 名前
                    Caption = "CO2 Concentration", // キャプション
                    Unit = "%", // 単位
                }

            };
            // Only the attribute is set, so Value, Minimum, Maximum and Default keep the initial
            // values NumericSettingItemBase gives them; the live per-camera readings and setpoints
            // sit in the separate list properties instead.
            this.cameraTemperature_degree = new NumericSettingItemBase<decimal>
            {
                Attribute = new ItemAttr() // 設定情報
                {
                    Name = "CameraTemperature", // 名前
                    Caption = "Camera Temperature", // キャプション
                    Unit = "℃", // 単位
                }
            };
            // Water level starts at 0 percent, equal to its default, inside a 0 to 100 range.
            this.waterLevel_percent = new NumericSettingItemBase<decimal>
            {
                Value = decimal.Zero,
                Minimum = 0,
                Maximum = 100M,
                Default = 0,
                Attribute = new ItemAttr() // 設定情報
                {
                    Name = "WaterLevel_percent", // 名前
                    Caption = "Water Level", // キャプション
                    Unit = "%", // 単位
                }

            }; //水量(%)

            // Read once at construction, so the stored caption keeps the resource text of that
            // moment even if the resource lookup would later return something else.
            currentTemperatureCaption = Resources.EquipmentStatus_Caption_Chamber;

        }
    }
    /// <summary>
    /// 装置状態表示クラス
    /// </summary>
    public class EquipmentStatusShow
    {
        /// <summary>
        /// 温度コントロールの有効無効
        /// </summary>
        public bool IsTemperatureControl { get; set; } = true;
        /// <summary>
        /// CO2コントロールの有効無効
        /// </summary>
        public bool IsCO2Control { get; set; } = true;
        /// <summary>
        /// 湿度コントロールの有効無効
        /// </summary>
        public bool IsHumidityControl { get; set; } = true;
        /// <summary>
        /// 水位コントロールの有効無効
        /// </summary>
        public bool IsWaterImmersion { get; set; } = true;

    }
}
