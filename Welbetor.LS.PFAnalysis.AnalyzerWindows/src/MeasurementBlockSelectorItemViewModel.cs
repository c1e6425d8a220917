/*
 * Adds a selection flag to the measurement block detail view model, raising a change notification
 * named IsSelected whenever it is set, so a bound list can show which item is selected.
 */
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using DrawingSize = System.Drawing.Size;
using DrawingPoint = System.Drawing.Point;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Welbetor.LS.Controls;
using GalaSoft.MvvmLight.CommandWpf;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MeasurementBlockSelectorItemViewModel : MeasurementBlockDetailControlViewModel
    {
        private bool isSelected;
        /// <summary>
        ///  選択状態を設定します。
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // The notification is raised on every assignment, even when the value does not
                // change.
                this.isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }


    }
}
