/*
 * Holds the analysis dimension chosen for a channel setting as a nullable value, exposes it as a
 * display label, and carries a border brush for the view. Either Initialize overload sets the
 * dimension, and setting it also notifies the label so the two stay in step.
 */
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisDimensionViewModel : ViewModelBase
    {
        #region Property
        private ZTargetEnum? analysisDimension;
        /// <summary>
        /// 解析次元
        /// </summary>
        public ZTargetEnum? AnalysisDimension
        {
            get { return this.analysisDimension; }
            set
            {
                this.analysisDimension = value;
                RaisePropertyChanged(() => this.AnalysisDimension);
                // The label is computed from this value and has no setter of its own, so it is
                // notified here too.
                RaisePropertyChanged(() => this.AnalysisDimensionStr);
            }
        }

        /// <summary>
        /// 解析次元文字列(表示用)
        /// </summary>
        public string AnalysisDimensionStr
        {
            get
            {
                // With no dimension, for example after Initialize with a null setting, the label
                // is null rather than a default text.
                if (this.AnalysisDimension == null) return null;
                // ThreeD maps to "3D" and TwoD to "2D"; every other value is shown as "Slice".
                return this.AnalysisDimension == ZTargetEnum.ThreeD ? "3D" : (this.AnalysisDimension == ZTargetEnum.TwoD ? "2D" : "Slice");
            }
        }

        /// <summary>
        /// Starts as light gray until the view assigns another brush.
        /// </summary>
        private Brush borderBrush = Brushes.LightGray;
        /// <summary>
        /// Border Brush
        /// </summary>
        public Brush BorderBrush
        {
            get { return this.borderBrush; }
            set
            {
                this.borderBrush = value;
                RaisePropertyChanged(() => this.BorderBrush);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// ChannelSettingで初期化
        /// </summary>
        /// <param name="setting"></param>
        public void Initialize(ChannelSetting setting)
        {
            // A null setting clears the dimension to null instead of throwing; otherwise the
            // setting's ZTarget is copied in.
            this.AnalysisDimension = setting == null ? (ZTargetEnum?)null : setting.ZTarget;
        }

        /// <summary>
        /// ZTargetEnumで初期化
        /// </summary>
        /// <param name="target"></param>
        public void Initialize(ZTargetEnum target)
        {
            this.AnalysisDimension = target;
        }
        #endregion
    }
}
