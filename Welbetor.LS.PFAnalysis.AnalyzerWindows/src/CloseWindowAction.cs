using System.Windows;
using System.Windows.Interactivity;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Executes an action when called.
    /// </summary>
    public class CloseWindowAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Invokes the action.
        /// </summary>
        /// <param name="parameter">The parameter to the action.If the action does not require a parameter, the parameter may be set to a null reference.</param>
        protected override void Invoke(object parameter)
        {
            // Eventが登録されてるWindowを閉じる
            Window.GetWindow(AssociatedObject).Close();
        }
    }
}
