/*
 * Holds the state of one Z plane entry in the selector list: its index, whether it is selected and
 * whether it is shown. The fill and border brushes are not stored on the item; each read picks the
 * selected or unselected brush from the owning ZIndexSelecterViewModel according to IsSelected.
 * The owner creates each item and calls Initialize, which must run before the item is displayed
 * because the brush getters read the parent.
 */
#region using

using System.Text;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;

#endregion using

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ZIndexSelecterItemViewModel : ViewModelBase
    {
        #region fields

        private int index;
        private bool isSelected;
        private ZIndexSelecterViewModel parent;
        private bool isVisible = true;

        #endregion fields

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // The brushes and ViewZIndex have no setters of their own, so their change
                // notifications are raised here when the selection changes.
                isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
                RaisePropertyChanged(nameof(ViewColor));
                RaisePropertyChanged(nameof(ViewBorderColor));
                RaisePropertyChanged(nameof(ViewZIndex));
            }
        }

        /// <summary>
        /// Returns Index, so its value does not depend on selection, even though it is re-announced
        /// whenever IsSelected changes.
        /// </summary>
        public int ViewZIndex
        {
            get
            {
                return Index;
            }
        }

        public ZIndexSelecterViewModel Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                RaisePropertyChanged(nameof(Parent));
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                this.isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>
        /// Reads the parent on every call, so Parent must already be set. Replacing a brush on the
        /// parent raises no notification on the item, so bindings update only when IsSelected next
        /// changes.
        /// </summary>
        public Brush ViewColor
        {
            get
            {
                return IsSelected ? parent.SelectedColor : parent.UnselectedColor;
            }
        }

        public Brush ViewBorderColor
        {
            get
            {
                return IsSelected ? parent.SelectedBorderColor : parent.UnselectedBorderColor;
            }
        }


        #region methods

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="index">インデックス</param>
        public void Initialize(ZIndexSelecterViewModel parent, int index)
        {
            // Parent is assigned before IsSelected because the IsSelected setter announces
            // ViewColor and ViewBorderColor, and those getters read the parent.
            Parent = parent;
            Index = index;
            // Each item starts unselected, and the owner applies any requested selection
            // afterwards.
            IsSelected = false;

            var message = new StringBuilder();

            message.AppendLine("Index \t: " + Index);
        }

        #endregion methods
    }
}
