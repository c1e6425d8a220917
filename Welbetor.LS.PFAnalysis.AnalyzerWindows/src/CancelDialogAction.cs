using System.Windows;
using System.Windows.Interactivity;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// キャンセルボタンを押したとき,DialogResultをFalseにしてWindowを閉じる
    /// </summary>
    public class CancelDialogAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Invokes the action.
        /// </summary>
        /// <param name="parameter">The parameter to the action.If the action does not require a parameter, the parameter may be set to a null reference.</param>
        protected override void Invoke(object parameter)
        {
            // Eventが登録されてるWindowを取得
            var ev = Window.GetWindow(AssociatedObject);
            // DialogResultをFalseに
            ev.DialogResult = false;
            // Only valid on a window opened with ShowDialog; setting DialogResult otherwise
            // throws, and on a modal window it already starts closing it.
            ev.Close();
        }
    }
}
