/*
 * Acts as the fixed top node of the gate tree, standing for the whole population. Caption is
 * always "All", Parent is always null and IsRoot is always true. Name is settable because the tree
 * builder sets it to the gate setting's target node. That name is then used as the key that
 * selects the first-level gates. Description shows only the name line, matching the root case in
 * the ordinary gate node.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class GateRootNodeViewModel : PF.ControlLibrary.ViewModelBase, IGateNodeViewModel
    {
        #region メンバー(プロパティ)

        /// <summary>
        /// オブジェクト名
        /// </summary>
        public string Name
        {
            get { return name;}
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// Name is the parent key that first-level gates must carry in their ParentNode to be
        /// attached under this root.
        /// </summary>
        private string name;

        /// <summary>
        /// オブジェクト名(キャプション)
        /// </summary>
        public string Caption => "All";

        // 親
        public IGateNodeViewModel Parent => null;

        // ノードがルートかどうか
        public bool IsRoot => true;

        /// <summary>
        /// 子ノードリスト
        /// </summary>
        public ObservableCollection<GateNodeViewModel> Children
        {
            get { return children; }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }
        /// <summary>
        /// Starts empty and is filled by the tree builder.
        /// </summary>
        private ObservableCollection<GateNodeViewModel> children = new ObservableCollection<GateNodeViewModel>();

        /// <summary>
        /// 選択されてるかどうか(表示用)
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        private bool isSelected;

        /// <summary>
        /// ノードの展開のフラグ(表示用)
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        private bool isExpanded = true;

        // ノード説明
        public string Description
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("Name\t:" + Caption);
                return builder.ToString();
            }
        }
        #endregion
    }
}
