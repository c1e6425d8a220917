/*
 * Exposes the motor travel limit and resolution values of a MotorsSpecification for binding in the
 * motor settings screen. Each property reads and writes the stored _source directly, and none
 * raises a property change notification.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// モータ分解能やリミット設定画面用ビューモデル
    /// </summary>
    public class MotorsParameterViewModel : AdminToolViewModelBase<MotorsSpecification>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">モータ分解能やリミット設定</param>
        public MotorsParameterViewModel(MotorsSpecification source)
        {
            // Every property below goes through _source, which the base class's SetSource handles.
            SetSource(source);
        }

        /// <summary>
        /// Z軸モータ駆動範囲上限取得
        /// </summary>
        public decimal ZMotorLimit
        {
            get => _source.ZMotorLimit;
            set => _source.ZMotorLimit = value;
        }

        /// <summary>
        /// XY軸駆動の分解能取得
        /// </summary>
        public decimal XYStageResolution
        {
            get => _source.XYStageResolution;
            set => _source.XYStageResolution = value;
        }

        /// <summary>
        /// Z軸駆動の分解能取得
        /// </summary>
        public decimal ZMotorResolution
        {
            get => _source.ZMotorResolution;
            set => _source.ZMotorResolution = value;
        }

        /// <summary>
        /// 補正リング用モータの分解能取得
        /// </summary>
        public decimal? MSCorrectionCollarResolution
        {
            // Unlike the three values above, the two resolutions below are nullable, and null
            // passes through in both directions unchanged.
            get => _source.MSCorrectionCollarResolution;
            set => _source.MSCorrectionCollarResolution = value;
        }

        /// <summary>
        /// NDフィルター用モータの分解能取得
        /// </summary>
        public decimal? NDFilterMotorResolution
        {
            get => _source.NDFilterMotorResolution;
            set => _source.NDFilterMotorResolution = value;
        }
    }
}
