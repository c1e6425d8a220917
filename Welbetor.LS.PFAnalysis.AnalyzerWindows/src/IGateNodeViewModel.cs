using System.Collections.ObjectModel;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Model;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 分析フロー木構造のアイテムViewModel
    /// </summary>
    public interface IGateNodeViewModel
    {
        /// <summary>
        /// 名前
        /// </summary>
        string Name { get; }

        /// <summary>
        /// ピクチャー名
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// 親
        /// </summary>
        IGateNodeViewModel Parent { get; }

        /// <summary>
        /// ルートかどうか
        /// </summary>
        bool IsRoot { get; }

        /// <summary>
        /// 子リスト
        /// </summary>
        ObservableCollection<GateNodeViewModel> Children { get; }

        /// <summary>
        /// 説明
        /// </summary>
        string Description { get; }
    }
}
