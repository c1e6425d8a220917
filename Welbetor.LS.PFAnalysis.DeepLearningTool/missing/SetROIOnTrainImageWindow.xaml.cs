using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// SetROIOnTrainImageWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SetROIOnTrainImageWindow : Window
    {
        /// <summary>
        /// Canvas coordinates of the last left-button press; it is (0,0) until the first press.
        /// </summary>
        private Point startPoint;

        public SetROIOnTrainImageWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// This window never sets DataContext, so ViewModel is null, and a mouse release throws,
        /// unless the opener assigns a SetROIOnTrainImageViewModel first.
        /// </summary>
        public SetROIOnTrainImageViewModel ViewModel { get { return this.DataContext as SetROIOnTrainImageViewModel; } }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.startPoint = e.GetPosition(this.canvas1);
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Both points are relative to canvas1 and passed in press and release order, so a drag
            // up and to the left gives an end point smaller than the start.
            this.ViewModel.UpdateRectanglebyMouse(this.startPoint, e.GetPosition(this.canvas1));
        }
    }
}
