using System.Windows;

using PFUtil = Welbetor.LS.PF.Utility.Util;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using System.Linq.Expressions;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 選択状態のRegionのビューモデル
    /// </summary>
    public class HighlightRegionViewModel : ViewModelBase
    {
        /// <summary>
        /// 保持するRegion
        /// </summary>
        RegionViewModel source;

        /// <summary>
        /// 保持するRegion
        /// </summary>
        public RegionViewModel Source
        {
            get
            {
                return source;
            }
            set
            {
                // Only Source is raised; Visibility is changed on its own.
                source = value;
                RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// 表示・非表示
        /// </summary>
        Visibility visibility;

        /// <summary>
        /// 表示・非表示
        /// </summary>
        public Visibility Visibility
        {
            // Until set, this holds the enum's default value, Visibility.Visible (0).
            get { return visibility; }
            set
            {
                visibility = value;
                RaisePropertyChanged("Visibility");
            }
        }
    }
}
