using System.Windows;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// The window the main view model's MS Code command opens for the ICM (one at a time). Written
    /// for the build (no part holds it or tells what it shows): a plain window.
    /// </summary>
    public class CV1000MSColdeWindow : Window
    {
        public CV1000MSColdeWindow()
        {
            this.Title = "MS Code";
        }
    }
}
