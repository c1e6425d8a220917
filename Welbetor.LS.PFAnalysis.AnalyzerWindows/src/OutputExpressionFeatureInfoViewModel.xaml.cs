/*
 * Tracks a checked flag and reports every assignment to bindings and to ChangeCheckItem
 * subscribers.
 */
using System;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class OutputExpressionFeatureInfoViewModel : ExpressionFeatureInfoViewModel
    {
        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            // Notifies even when the value is unchanged; the no-op default handler keeps
            // ChangeCheckItem non-null.
            set
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
                // 選択状態が変更したとき。
                ChangeCheckItem(this);
            }
        }

        /// <summary>
        /// 選択状態が変更したとき。
        /// </summary>
        public event Action<OutputExpressionFeatureInfoViewModel> ChangeCheckItem = item => { };
    }
}
