/*
 * Wraps one analysis channel for a projection preferences list, pairing it with the measurement
 * channel it references. It exposes display values for the channel's projection, Z range and DPC
 * parameters. Initialize copies the projection, Z range and Z-target parameter into properties
 * whose setters also notify the dependent display properties, then decides whether projection data
 * is loaded or created. Number and Caption read and write straight through to the wrapped channel.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ViewMeasurement Projection Preferences チャンネルリストアイテム ViewModel
    /// </summary>
    public class ChannelSettingItemViewModel : ViewModelBase
    {
        #region Property
        private Welbetor.LS.PFAnalysis.Model.Channel source = null;
        /// <summary>
        /// Channel Model
        /// </summary>
        public Welbetor.LS.PFAnalysis.Model.Channel Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                RaisePropertyChanged(() => this.Source);
                // Number and Caption are read from the source, so replacing the source refreshes
                // both.
                RaisePropertyChanged(() => this.Number);
                RaisePropertyChanged(() => this.Caption);
            }
        }

        private Channel baseCh = null;
        /// <summary>
        /// Channel Model
        /// </summary>
        public Channel BaseCh
        {
            get { return this.baseCh; }
            set
            {
                this.baseCh = value;
                RaisePropertyChanged(() => this.BaseCh);
            }
        }
        /// <summary>
        /// チャンネル番号
        /// </summary>
        public int Number
        {
            // With no source the number reads as 0 and writes are dropped, though the change is
            // still notified.
            get { return source != null ? source.Number : 0; }
            set
            {
                if (this.source != null) source.Number = value;
                RaisePropertyChanged(() => this.Number);
            }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return source != null ? source.Caption : null; }
            set
            {
                if (this.source != null) this.source.Caption = value;
                RaisePropertyChanged(() => this.Caption);
            }
        }

        private ProjectionType projection;
        /// <summary>
        /// 投影方法
        /// </summary>
        public ProjectionType Projection
        {
            get { return projection; }
            set
            {
                this.projection = value;
                RaisePropertyChanged(() => this.Projection);
                RaisePropertyChanged(() => this.ProjectionStr);
            }
        }
        /// <summary>
        /// 投影方法文字列
        /// </summary>
        public string ProjectionStr
        {
            // ProjectionType.None is shown as "Original"; any other type is shown by its enum
            // name.
            get { return this.projection != ProjectionType.None ? this.projection.ToString() : "Original"; }
        }

        private AssembleProjectionItemViewModel.ProjectionDataMode projectionMode;
        /// <summary>
        /// Projection Data Mode
        /// </summary>
        public AssembleProjectionItemViewModel.ProjectionDataMode ProjectionMode
        {
            get { return this.projectionMode; }
            set
            {
                this.projectionMode = value;
                RaisePropertyChanged(() => this.ProjectionMode);
            }
        }

        private AnalysisZStack zRange;
        /// <summary>
        /// Zレンジ
        /// </summary>
        public AnalysisZStack ZRange
        {
            get { return this.zRange; }
            set
            {
                this.zRange = value;
                RaisePropertyChanged(() => this.ZRange);
                RaisePropertyChanged(() => this.ZStackTarget);
                RaisePropertyChanged(() => this.ZRangeStr);
            }
        }

        /// <summary>
        /// Zレンジ対象種別
        /// </summary>
        public ZStackTargetType ZStackTarget
        {
            // With no Z range the target reads as All.
            get { return  this.zRange == null ? ZStackTargetType.All : this.zRange.ZStackTarget; }
            set
            {
                // Notifies only when the value actually changes.
                if (this.zRange.ZStackTarget != value)
                {
                    this.zRange.ZStackTarget = value;
                    RaisePropertyChanged(() => this.ZStackTarget);
                }
            }
        }

        private IProjectionParameter parameter;
        /// <summary>
        /// 画像処理用パラメータ
        /// </summary>
        public IProjectionParameter Parameter
        {
            get { return parameter; }
            set
            {
                this.parameter = value;
                RaisePropertyChanged(() => this.Parameter);
                // The has-parameter flag and the DPC display values are all computed from
                // Parameter, so each is notified when Parameter changes.
                RaisePropertyChanged(() => this.HasParameter);
                RaisePropertyChanged(() => this.ContrastAbsValue);
                RaisePropertyChanged(() => this.Alpha);
                RaisePropertyChanged(() => this.AlphaType);
            }
        }
        /// <summary>
        /// 画像処理用パラメータ
        /// </summary>
        public bool HasParameter
        {
            get { return Parameter != null; }
        }

        /// <summary>
        /// Zレンジ文字列
        /// </summary>
        public string ZRangeStr
        {
            // All is shown by its name; any other target shows the range bounds, e.g. Min 3 and
            // Max 12 give "3 - 12".
            get { return this.ZStackTarget == ZStackTargetType.All ? this.ZStackTarget.ToString() : this.zRange.ZStackRange.Min + " - " + this.zRange.ZStackRange.Max; }
        }
        /// <summary>
        /// コントラスト
        /// </summary>
        public float ContrastAbsValue
        {
            // The DPC values read 0, or null for AlphaType, whenever the parameter is missing or
            // is not a DPCParameter.
            get { return !(this.Parameter is DPCParameter) ? 0f : (this.Parameter as DPCParameter).ContrastAbsValue; }
        }
        /// <summary>
        /// Alpha
        /// </summary>
        public float Alpha
        {
            get { return !(this.Parameter is DPCParameter) ? 0f : (this.Parameter as DPCParameter).Alpha; }
        }
        /// <summary>
        /// AlphaType
        /// </summary>
        public string AlphaType
        {
            get { return !(this.Parameter is DPCParameter) ? null : (this.Parameter as DPCParameter).GetAlphaType(); }
        }
        #endregion

        #region Method
        /// <summary>
        /// 指定チャンネルで初期化
        /// </summary>
        /// <param name="ch"></param>
        public void Initialize(Welbetor.LS.PFAnalysis.Model.Channel ch, List<Channel> chList)
        {
            this.Source = ch;

            // Single throws unless exactly one measurement channel has an Index equal to the
            // channel's ReferenceChannel.
            var baseCh = chList.Single(item => item.Index == ch.ReferenceChannel);
            this.BaseCh = baseCh;

            this.Projection = ch.ZProjection;
            this.ZRange = ch.AnalysisZStack;
            // Only the parameter stored under the Z target is used; without one, the item reports
            // no parameter.
            this.Parameter = ch.ProjectionParameterDic.ContainsKey(ParameterTarget.Z) ? ch.ProjectionParameterDic[ParameterTarget.Z] : null;

            // The default mode is computed first and then overridden in one case: an unprojected
            // channel that has a parameter loads when the parameter prefers a file and creates
            // otherwise.
            this.ProjectionMode = this.GetDefaultProjectionMode(ch, baseCh);
            if (ch.ZProjection == ProjectionType.None && this.HasParameter)
            {
                ProjectionMode = Parameter.IsPriorityToFile ? AssembleProjectionItemViewModel.ProjectionDataMode.Load : AssembleProjectionItemViewModel.ProjectionDataMode.Create;
            }
        }

        /// <summary>
        /// デフォルトのProjection Data Modeへ変換
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="metaCh"></param>
        /// <returns></returns>
        private AssembleProjectionItemViewModel.ProjectionDataMode GetDefaultProjectionMode(Welbetor.LS.PFAnalysis.Model.Channel ch, Channel metaCh)
        {
            // An unprojected channel needs no projection data.
            if (ch.ZProjection == ProjectionType.None) return AssembleProjectionItemViewModel.ProjectionDataMode.None;

            // The projection type's text is what the records below are matched against.
            var projectionStr = ch.ZProjection.ToString();
            // SingleOrDefault returns null when no record matches and throws when more than one
            // does.
            var pjRecord = metaCh.ProjectionList.SingleOrDefault(item => item.ProjectionType == projectionStr);
            // No stored record for this projection type means the data has to be created; a match
            // means it can be loaded.
            if (pjRecord == null) return AssembleProjectionItemViewModel.ProjectionDataMode.Create;

            return AssembleProjectionItemViewModel.ProjectionDataMode.Load;
        }
        #endregion
    }
}
