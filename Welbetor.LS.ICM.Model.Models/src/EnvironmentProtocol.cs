/*
 * Holds the environment-control part of a measurement protocol as on/off switches (temperature,
 * humidity, water supply, CO2, flow) and numeric setpoints (chamber temperature, CO2
 * concentration, CO2 gas flow). Each setting is a setting item that carries its Value, its
 * Default, for numbers a Minimum and Maximum, and a display attribute. The constructor fills every
 * item with its starting value, limits and caption, so a new instance can be shown or edited
 * without further setup. The only outside state it reads is AppModel.CurrentInstance, which picks
 * the humidity switch caption. The properties only expose the fields.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 環境制御プロトコル設定クラス
    /// </summary>
    public class EnvironmentProtocol
    {
        #region private member

        /// <summary>
        /// 環境制御情報
        /// </summary>
        private EnvironmentControlInfo environmentControlInfo;

        /// <summary>
        /// 温度調整の有効/無効の設定値
        /// </summary>
        private BoolSettingItemBase isTemperatureControlEnabled;

        /// <summary>
        /// 湿度調整の有効/無効の設定値
        /// </summary>
        private BoolSettingItemBase isHumidityControlEnabled;

        /// <summary>
        /// 環境制御チャンバー内温度設定値[℃]
        /// </summary>
        private NumericSettingItemBase<decimal> chamberTemperature_degree;

        /// <summary>
        /// waterpump
        /// </summary>
        private BoolSettingItemBase isWaterSupplyEnabled;

        /// <summary>
        /// CO2の有効/無効の設定値
        /// </summary>
        private BoolSettingItemBase isCO2ControlEnabled;

        /// <summary>
        /// Flowの有効/無効の設定値
        /// </summary>
        private BoolSettingItemBase isFlowControlEnabled;

        /// <summary>
        /// CO2濃度設定値[%]
        /// </summary>
        private NumericSettingItemBase<decimal> cO2Concentration_percent;

        /// <summary>
        /// CO2流量設定値[ml/min]
        /// </summary>
        private NumericSettingItemBase<decimal> cO2Gasflow_mlPerMin;

        #endregion
        #region プロパティ

        /// <summary>
        /// 環境制御情報
        /// </summary>
        public EnvironmentControlInfo EnvironmentControlInfo
        {
            // The getter and setter pass the field straight through with no null check or
            // validation. Assigning any property here replaces the whole item, so its limits and
            // caption then come from the object that was assigned, not from the constructor.
            get { return this.environmentControlInfo; }
            set { this.environmentControlInfo = value; }
        }

        /// <summary>
        /// 温度調整の有効/無効の設定値
        /// </summary>
        public BoolSettingItemBase IsTemperatureControlEnabled
        {
            get { return this.isTemperatureControlEnabled; }
            set { this.isTemperatureControlEnabled = value; }
        }

        /// <summary>
        /// 湿度調整の有効/無効の設定値
        /// </summary>
        public BoolSettingItemBase IsHumidityControlEnabled
        {
            get { return this.isHumidityControlEnabled; }
            set { this.isHumidityControlEnabled = value; }
        }

        /// <summary>
        /// 環境制御チャンバー内温度設定値[℃]
        /// </summary>
        public NumericSettingItemBase<decimal> ChamberTemperature_degree
        {
            get { return this.chamberTemperature_degree; }
            set { this.chamberTemperature_degree = value; }
        }

        /// <summary>
        /// Exposes the water-supply switch. It is a separate item from the humidity switch, even
        /// though that switch may carry the caption "WaterPump".
        /// </summary>
        public BoolSettingItemBase IsWaterSupplyEnabled
        {
            get { return this.isWaterSupplyEnabled; }
            set { this.isWaterSupplyEnabled = value; }
        }

        /// <summary>
        /// CO2の有効/無効の設定値
        /// </summary>
        public BoolSettingItemBase IsCO2ControlEnabled
        {
            get { return this.isCO2ControlEnabled; }
            set { this.isCO2ControlEnabled = value; }
        }

        /// <summary>
        /// Flowの有効/無効の設定値
        /// </summary>
        public BoolSettingItemBase IsFlowControlEnabled
        {
            get { return this.isFlowControlEnabled; }
            set { this.isFlowControlEnabled = value; }
        }

        /// <summary>
        /// CO2濃度設定値[%]
        /// </summary>
        public NumericSettingItemBase<decimal> CO2Concentration_percent
        {
            get { return this.cO2Concentration_percent; }
            set { this.cO2Concentration_percent = value; }
        }

        /// <summary>
        /// CO2流量設定値[ml/min]
        /// </summary>
        public NumericSettingItemBase<decimal> CO2Gasflow_mlPerMin
        {
            get { return this.cO2Gasflow_mlPerMin; }
            set { this.cO2Gasflow_mlPerMin = value; }
        }

        #endregion

        #region 計測プロトコルの環境制御設定構造 3/3a計測用に対応

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EnvironmentProtocol()
        {
            // Integer limits used below and converted to decimal. The temperature minimum is 20,
            // so the chamber setpoint starts at 37 within 20 to 40. The CO2 concentration takes
            // its Default of 5 and its Maximum of 9 from the humidity_setting_* locals and its
            // Minimum of 1 from co2_setting_min, so its starting Value 5.0 equals its Default. The
            // cow_setting_* locals give the CO2 gas flow a range of 30 to 250 and a Default of
            // 180, matching its starting Value of 180.
            int temperature_setting_min = 20;
            int humidity_setting_min = 5;
            int humidity_setting_max = 9;
            int co2_setting_min = 1;
            int cow_setting_min = 30;
            int cow_setting_max = 250;
            int cow_setting_default = 180;

            #region コアの項目

            // The core environment-control info starts with the BlueWhite cover, attachment type 0
            // and table type 1. All of the switch and setpoint items below are initialised
            // separately from this object.
            this.environmentControlInfo = new EnvironmentControlInfo
            {
                CoverType = ECParam.ECoverType.BlueWhite,
                AttachmentType = 0,
                EnvironmentControlTableType = 1
            };

            // 温度調整有効/無効 初期値有効
            this.isTemperatureControlEnabled = new BoolSettingItemBase
            {
                Value = true,
                Default = true,
            };
            // The attribute is assigned after construction, which has the same effect as setting
            // it in the initializer. Switch attributes set only Caption, while the numeric
            // setpoints also give Name and Unit. The humidity switch below shows "WaterPump" only
            // when AppModel.CurrentInstance exists and its equipment provider reports IsCQV. The
            // null check runs first, so when no instance exists it falls back to "Humidity"
            // instead of throwing.
            this.isTemperatureControlEnabled.Attribute = new ItemAttr
            {
                Caption = "Temperature",
            };

            // 湿度調整有効/無効 初期値有効
            this.isHumidityControlEnabled = new BoolSettingItemBase
            {
                Value = true,
                Default = true,
                Attribute = new ItemAttr { Caption = ((AppModel.CurrentInstance != null) && AppModel.CurrentInstance.EquipmentProvider.IsCQV) ? "WaterPump" : "Humidity" },
            };

            // 環境制御チャンバー内温度設定値
            this.chamberTemperature_degree = new NumericSettingItemBase<decimal>
            {
                Value = 37.0M,
                Minimum = (decimal)temperature_setting_min,
                Maximum = 40M,
                Default = 37.0M,
                Attribute = new ItemAttr { Name = "Temperature", Caption = "Temperature", Unit = "℃" },
            };

            // waterpump
            this.isWaterSupplyEnabled = new BoolSettingItemBase
            {
                Value = true,
                Default = true,
            };
            // Like the temperature switch, the water-supply switch gets only a Caption, and it
            // starts enabled with Default true. It has no Name or Unit.
            this.isWaterSupplyEnabled.Attribute = new ItemAttr
            {
                Caption = "Water Supply",
            };

            // CO2調整有効/無効 初期値有効
            this.isCO2ControlEnabled = new BoolSettingItemBase
            {
                Value = true,
                Default = true,
                Attribute = new ItemAttr { Caption = "CO2 Control" },
            };
            // Flow調整有効/無効 初期値有効
            this.isFlowControlEnabled = new BoolSettingItemBase
            {
                Value = true,
                Default = true,
                Attribute = new ItemAttr { Caption = "Flow Control" },
            };

            // CO2濃度設定値
            this.cO2Concentration_percent = new NumericSettingItemBase<decimal>
            {
                Value = 5.0M,
                Default = (decimal)humidity_setting_min,
                Maximum = (decimal)humidity_setting_max,
                Minimum = (decimal)co2_setting_min,
                Attribute = new ItemAttr { Name = "CO2Concentration_percent", Caption = "CO2 Concentration", Unit = "%" },
            };

            // CO2流量設定値
            this.cO2Gasflow_mlPerMin = new NumericSettingItemBase<decimal>
            {
                Value = 180M,
                Default = cow_setting_default,
                Maximum = cow_setting_max,
                Minimum = cow_setting_min,
                Attribute = new ItemAttr { Name = "CO2GasFlow_mlmin_setting", Caption = "CO2 Gasflow", Unit = "ml/min" },
            };

            #endregion
        }
        #endregion


    }
}
