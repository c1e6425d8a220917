/*
 * Maps option-unit flags onto the part of an EquipmentConfiguration that fits the machine type.
 * CQ-series machines read and write the ICM option section, and CV1000 machines read and write the
 * CV1000 section; the SC unit flag lives in its own section. Getters return false when the
 * configuration or its section is missing, except OfficialHousing, which returns true, and setters
 * then do nothing. When the handling machine is SS2000, several CQ-series getters also require the
 * SC unit. Reading a flag back can therefore differ from the value just written.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 機種問わず付き機能を保持するクラス
    /// </summary>
    public class OptionUnitsWrapper
    {
        #region メンバ変数
        /// <summary>
        /// 保存用機器情報
        /// </summary>
        private EquipmentConfiguration source;

        /// <summary>
        /// 機種情報
        /// </summary>
        private EMachineType machineType;

        /// <summary>
        /// Fixed at construction; together with machineType, it decides the SS2000 condition in
        /// AndThenSS2000.
        /// </summary>
        private EHandlingMachineType handlingMachineType;
        #endregion メンバ変数

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal OptionUnitsWrapper(EquipmentConfiguration source, EMachineType machineType, EHandlingMachineType handlingMachineType)
        {
            // Machine types are stored once; replacing Source later changes the data that every
            // property reads and writes, but not which section is chosen.
            this.source = source;
            this.machineType = machineType;
            this.handlingMachineType = handlingMachineType;
        }

        #region プロパティ
        /// <summary>
        /// ソース
        /// </summary>
        public EquipmentConfiguration Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// 機種情報
        /// </summary>
        public EMachineType MachineType => this.machineType;

        /// <summary>
        /// ハンドリング機検知機種情報
        /// </summary>
        public EHandlingMachineType HandlingMachineType => this.handlingMachineType;

        /// <summary>
        /// 温調ユニット
        /// </summary>
        public bool IsTemperatureControlUnit
        {
            get
            {
                // The guard passes when either section exists, so each branch must still check its
                // own section for null.
                if (this.source is null || (this.source.OptionUnitsCV1000 is null && this.source.OptionUnitsICM is null)) return false;

                if (machineType.IsCQSeries())
                {
                    // On SS2000 without an SC unit this returns false even after true was set,
                    // because the setter writes only the stored flag.
                    return (this.source.OptionUnitsICM is not null) && this.source.OptionUnitsICM.IsTemperatureControlUnit && this.AndThenSS2000;
                }
                else if (machineType == EMachineType.CV1000)
                {
                    if (this.source.OptionUnitsCV1000 is null) return false;
                    return this.source.OptionUnitsCV1000.IsTemperatureControlUnit;
                }
                return false;
            }
            set
            {
                // A machine type that is neither CQ-series nor CV1000 leaves the configuration
                // unchanged.
                if (this.source is null || (this.source.OptionUnitsCV1000 is null && this.source.OptionUnitsICM is null)) return;

                if (machineType.IsCQSeries())
                {
                    if (this.source.OptionUnitsICM is not null)
                        this.source.OptionUnitsICM.IsTemperatureControlUnit = value;
                }
                else if (machineType == EMachineType.CV1000)
                {
                    if (this.source.OptionUnitsCV1000 is not null)
                        this.source.OptionUnitsCV1000.IsTemperatureControlUnit = value;
                }
            }
        }

        /// <summary>
        /// CO2追加コントローラー
        /// </summary>
        public bool IsCO2ControlUnit
        {
            get
            {
                if (this.source is null || (this.source.OptionUnitsCV1000 is null && this.source.OptionUnitsICM is null)) return false;

                // On CQ-series machines, the CO2 controller is represented by the gas mixer flag,
                // so this property and IsGasMixerUnit share one stored value.
                if (this.machineType.IsCQSeries())
                {
                    // IsGasMixer is nullable, and a null value reads as false.
                    if (this.source.OptionUnitsICM is not null)
                        if (this.source.OptionUnitsICM.IsGasMixer ?? false) return this.AndThenSS2000;
                    return false;
                }
                else if (this.machineType == EMachineType.CV1000)
                {
                    if (this.source.OptionUnitsCV1000 is null) return false;
                    return source.OptionUnitsCV1000.IsCO2ControlUnit;
                }
                return false;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsCV1000 is null && this.source.OptionUnitsICM is null)) return;

                if (this.machineType.IsCQSeries())
                {
                    // Setting false stores false rather than null in the nullable gas mixer flag.
                    if (this.source.OptionUnitsICM is not null)
                        this.source.OptionUnitsICM.IsGasMixer = value;
                }
                else if (this.machineType == EMachineType.CV1000)
                {
                    if (this.source.OptionUnitsCV1000 is not null)
                        this.source.OptionUnitsCV1000.IsCO2ControlUnit = value;
                }
            }
        }

        public bool IsEditableCO2Concentration
        {
            get
            {
                if (this.source is null || (this.source.OptionUnitsCV1000 is null && this.source.OptionUnitsICM is null)) return false;

                // On CQ-series machines this reads the same value as IsCO2ControlUnit; there is no
                // separate editable flag in the ICM section.
                if (machineType.IsCQSeries())
                {
                    if (this.source.OptionUnitsICM is not null)
                        if (this.source.OptionUnitsICM.IsGasMixer ?? false) return this.AndThenSS2000;
                    return false;
                }
                else if (this.machineType == EMachineType.CV1000)
                {
                    if (this.source.OptionUnitsCV1000 is null) return false;
                    return source.OptionUnitsCV1000.IsEditableCO2Concentration;
                }
                return false;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsCV1000 is null && this.source.OptionUnitsICM is null)) return;

                // Only CV1000 machines store the value; on CQ-series machines, setting it has no
                // effect.
                if (this.machineType == EMachineType.CV1000)
                {
                    if (this.source.OptionUnitsCV1000 is not null)
                        this.source.OptionUnitsCV1000.IsEditableCO2Concentration = value;
                }
            }
        }

        /// <summary>
        /// 自動焦点合わせ機構ユニット
        /// </summary>
        public bool IsAutoFocusUnit
        {
            get
            {
                if (this.source is null || (this.source.OptionUnitsCV1000 is null && this.source.OptionUnitsICM is null)) return false;

                // Unlike the temperature and CO2 flags, this is not subject to the SS2000
                // condition.
                if (machineType.IsCQSeries())
                {
                    if (this.source.OptionUnitsICM is null) return false;
                    return this.source.OptionUnitsICM.IsAutoFocusUnit;
                }
                else if (machineType == EMachineType.CV1000)
                {
                    if (this.source.OptionUnitsCV1000 is null) return false;
                    return source.OptionUnitsCV1000.IsAutoFocusUnit;
                }
                return false;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsCV1000 is null && this.source.OptionUnitsICM is null)) return;

                if (machineType.IsCQSeries())
                {
                    if (this.source.OptionUnitsICM is not null)
                        this.source.OptionUnitsICM.IsAutoFocusUnit = value;
                }
                else if (machineType == EMachineType.CV1000)
                {
                    if (this.source.OptionUnitsCV1000 is not null)
                        this.source.OptionUnitsCV1000.IsAutoFocusUnit = value;
                }
            }
        }


        public bool IsHumidityControlUnit
        {
            get
            {
                // Read-only, and only a missing configuration is checked up front; each branch
                // handles its own missing section.
                if (this.source is null) return false;

                if (machineType.IsCQSeries())
                {
                    if (this.source.OptionUnitsICM is not null)
                        if (this.source.OptionUnitsICM.IsHumidityControlUnit ?? false) return this.AndThenSS2000;
                    return false;
                }
                // Every machine type that is not CQ-series, CV1000 included, reports humidity
                // control by the presence of the SC unit.
                return IsSCUnit;
            }
        }

        /// <summary>
        /// CO2ガス混合容器ユニット
        /// </summary>
        public bool? IsGasMixerUnit
        {
            get
            {
                // No machine type check is made, and the raw nullable value is returned, so null
                // passes through while a missing section gives false.
                if (this.source is null || (this.source.OptionUnitsICM is null)) return false;
                return this.source.OptionUnitsICM.IsGasMixer;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsICM is null)) return;
                this.source.OptionUnitsICM.IsGasMixer = value;
            }
        }

        /// <summary>
        /// 位相差ランプユニット
        /// </summary>
        public bool IsPhaseLampUnit
        {
            get
            {
                // Reads the ICM section whatever the machine type is.
                if (this.source is null || (this.source.OptionUnitsICM is null)) return false;
                return this.source.OptionUnitsICM.IsPhaseLampUnit;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsICM is null)) return;
                this.source.OptionUnitsICM.IsPhaseLampUnit = value;
            }
        }

        /// <summary>
        /// 明視野ランプユニットユニット
        /// </summary>
        public bool IsBrightFieldLampUnit
        {
            get
            {
                if (this.source is null || (this.source.OptionUnitsICM is null)) return false;
                return this.source.OptionUnitsICM.IsBrightFieldLampUnit;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsICM is null)) return;
                this.source.OptionUnitsICM.IsBrightFieldLampUnit = value;
            }
        }

        /// <summary>
        /// SC装置ユニット
        /// </summary>
        public bool IsSCUnit
        {
            get
            {
                // The SC section is separate from both machine sections, so this works for any
                // machine type.
                if (this.source is null || (this.source.OptionUnitsSC is null)) return false;
                return this.source.OptionUnitsSC.IsSCUnit;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsSC is null)) return;
                this.source.OptionUnitsSC.IsSCUnit = value;
            }
        }

        /// <summary>
        /// SS2000 の場合は SC装置ユニットの有無を条件とする
        /// </summary>
        private bool AndThenSS2000
        {
            get
            {
                // SC unit presence matters only for an SS2000 handling machine; for every other
                // handling machine type, the condition is satisfied.
                if(!this.HandlingMachineType.IsSS2000()) return true;
                return IsSCUnit; 
            }
        }

        /// <summary>
        /// ピンホールディスクセレクター
        /// </summary>
        public bool IsPinholeDiskSelecterUnit
        {
            get
            {
                // Reads the CV1000 section whatever the machine type is.
                if (this.source is null || (this.source.OptionUnitsCV1000 is null)) return false;
                return this.source.OptionUnitsCV1000.IsPinholeDiskSelecterUnit;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsCV1000 is null)) return;
                this.source.OptionUnitsCV1000.IsPinholeDiskSelecterUnit = value;
            }
        }

        /// <summary>
        /// 純正ハウジング
        /// </summary>
        public bool OfficialHousing
        {
            get
            {
                // Unlike the other flags, this defaults to true when the configuration or the
                // CV1000 section is missing.
                if (this.source is null || (this.source.OptionUnitsCV1000 is null)) return true;
                return this.source.OptionUnitsCV1000.OfficialHousing;
            }
            set
            {
                if (this.source is null || (this.source.OptionUnitsCV1000 is null)) return;
                this.source.OptionUnitsCV1000.OfficialHousing = value;
            }
        }
        #endregion プロパティ
    }
}
