/*
 * Turns mouse and keyboard input on a 3D image view into view-model changes: a left-button drag
 * rotates, a Shift plus left drag moves the camera viewpoint, and the wheel changes the field of
 * view. A left press records the start point in both position pairs and captures the mouse on
 * imagePanel. Each move then adds the pixel change since the last event to the view model, sets
 * ForceRender, and moves the anchor forward; releasing the button ends the drag. The Shift flag
 * comes from key events on imagePanel and is read on every move. Location and range changes from
 * the location control go straight to the view model.
 */
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Image3DViewBaseControl.xaml の相互作用ロジック
    /// </summary>
    public partial class Image3DViewBaseControl : UserControl
    {
        /// <summary>
        /// Reads DataContext as Image3DViewBaseViewModel, so it is null when the context is of any
        /// other type; the wheel and mouse-leave handlers test for null before using it.
        /// </summary>
        public Image3DViewBaseViewModel ViewModel { get { return DataContext as Image3DViewBaseViewModel; } set { DataContext = value; } }

        public Image3DViewBaseControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Last pointer position, in this control's coordinates, used as the anchor for rotation
        /// drags; each move adds only the change since the previous event, not since the press.
        /// </summary>
        int mouseLeftX_old, mouseLeftY_old;
        /// <summary>
        /// Anchor for Shift drags that move the camera viewpoint; despite the name, it is set by
        /// the left-button press, not by the right button.
        /// </summary>
        int mouseRightX_old, mouseRightY_old;
        bool inMouseLeftDrag = false;
        /// <summary>
        /// Set and cleared only by Shift key events reaching imagePanel; image_MouseMove reads it
        /// on every move, so pressing or releasing Shift during a drag switches between rotating
        /// and moving the viewpoint.
        /// </summary>
        bool inShiftDown = false;

        private void ScalebarMenuItem_Click(object sender, RoutedEventArgs e)
        {
          
        }

        private void TimeStampMenuItem_Click(object sender, RoutedEventArgs e)
        {
         
        }

        private void TextboxMenuItem_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void ClearMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ScreenShotMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
   
        private void MovieMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
       
        private void ImageLocationControl_Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            this.ViewModel.ChangeLocation(well, timepoint, field, z, type);
        }

        private void ImageLocationControl_Change_RangeSetting(AnalysisRangeSetting setting)
        {
            this.ViewModel.ChangeRangeSetting(setting);
        }

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            inMouseLeftDrag = true;
            // Both anchor pairs start at the press point so either drag mode measures its first
            // change from here.
            Point mousePoint = e.GetPosition(this);
            mouseLeftX_old = (int)mousePoint.X;
            mouseLeftY_old = (int)mousePoint.Y;
            mouseRightX_old = (int)mousePoint.X;
            mouseRightY_old = (int)mousePoint.Y;
            // Capturing the mouse keeps move and button-up events coming to imagePanel while the
            // pointer is outside it, so the release still ends the drag.
            imagePanel.CaptureMouse();            
        }

        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            inMouseLeftDrag = false;
            imagePanel.ReleaseMouseCapture();
        }

        private void image_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
           
        }

        private void image_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
          
        }

        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            if (inMouseLeftDrag == true && inShiftDown==false)
            {
                Point mousePoint = e.GetPosition(this);
                ViewModel.RotateMoveX += (int)mousePoint.X - mouseLeftX_old;
                // Screen Y grows downward, so Y is taken as old minus new: a move from (100,50) to
                // (110,40) adds 10 to RotateMoveX and 10 to RotateMoveY.
                ViewModel.RotateMoveY += mouseLeftY_old - (int)mousePoint.Y;
                mouseLeftX_old = (int)mousePoint.X;
                mouseLeftY_old = (int)mousePoint.Y;
                ViewModel.ForceRender = true;
            }
            else if (inMouseLeftDrag == true && inShiftDown==true)
            {
                Point mousePoint = e.GetPosition(this);
                // Viewpoint changes use the opposite signs to rotation: the same move from
                // (100,50) to (110,40) adds -10 to both CameraViewpointMoveX and
                // CameraViewpointMoveY.
                ViewModel.CameraViewpointMoveX += mouseRightX_old - (int)mousePoint.X;                
                ViewModel.CameraViewpointMoveY += (int)mousePoint.Y - mouseRightY_old;
                mouseRightX_old = (int)mousePoint.X;
                mouseRightY_old = (int)mousePoint.Y;
                ViewModel.ForceRender = true;
            }
            // Mouse info uses coordinates relative to imagePanel rather than to this control as
            // the drag deltas do, and it is sent on every move, dragging or not.
            var pos = e.GetPosition(imagePanel);
            ViewModel.SetMouseInfo ((int)pos.X, (int)pos.Y);
        }

        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.ViewModel !=  null)
            {
                float FOV = ViewModel.FOV;
                // A positive wheel delta narrows the field of view: a delta of 120 takes 0.012
                // off, so 0.5 becomes 0.488.
                FOV -= (float)e.Delta / 10000;
                // The result is clamped to the range 0.01 through 1.0; from 0.015, a delta of 120
                // would give 0.003, which is raised to 0.01.
                if (FOV < 0.01f)
                {
                    FOV = 0.01f;
                }                   
                if (FOV >  1.0f)
                {
                    FOV = 1.0f;
                }
                ViewModel.FOV = FOV;
                ViewModel.ForceRender = true;
            }
        }
        private void imagePanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ViewModel != null)
            {
				ViewModel.IntensityInfo = null;
				// Clears the shown intensity and location text when the pointer leaves the panel,
				// so no values from the last position stay on screen.
				ViewModel.LocationStr = "---, ---";
			}
        }
        private void imagePanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                inShiftDown = true;

            }
        }
        private void imagePanel_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                inShiftDown = false;

            }
        }

    }
}
