using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.Control
{
    /// <summary>
    /// ChannelImagePresentationParamView.xaml ‚Ì‘g‚İ‡‚í‚¹˜_—
    /// </summary>
    public partial class ChannelImagePresentationParamView
    {
        /// <summary>
        /// This is null when the DataContext is another type, and the handlers below would then
        /// throw.
        /// </summary>
        private ChannelImagePresentationParamViewModel VM { get { return this.DataContext as ChannelImagePresentationParamViewModel; } }

        // dragging on the contrast 
        private int nDrag;
        // mouse position when draggging started 
        private double oxDrag;
        // Its own value during dragging 
        private double oxValue;

        /// <summary>
        /// Constructor     
        /// </summary>
        public ChannelImagePresentationParamView()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Mouse Down
        /// </summary>
        private void OnArrowBaseMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Start drug 
            Mouse.Capture(arrowBase);
            // Save the mouse coordinates at the time of drugging 
            oxDrag = Mouse.GetPosition(arrowBase).X;

            // Judgment of the min / max arrows currently selected 
            double center = (VM.ContrastMin_norm + VM.ContrastMax_norm) / 2;
            // Positions are fractions of the arrow bar width, so a press left of the midpoint
            // between the arrows grabs the minimum. E.g. min 0.2 and max 0.6: a press at 0.39
            // takes min, 0.41 takes max.
            if (oxDrag / arrowBase.ActualWidth < center)
            {
                // The smaller gap is larger and the minimum side operates 
                nDrag = -1;
                // Change the value of the current minimum arrow 
                oxValue = VM.ContrastMin_norm;
            }
            else
            {
                // The larger gap is smaller and the maximum side operates 
                nDrag = 1;
                // Change the value of the current maximum arrow 
                oxValue = VM.ContrastMax_norm;
            }
        }

        /// <summary>
        /// Mouse Up
        /// </summary>
        private void OnArrowBaseMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Exit dragg 
            Mouse.Capture(null);
            // Reset the operation to the minimum range 
            nDrag = 0;
        }

        /// <summary>
        /// Mouse Move
        /// </summary>
        private void OnArrowBaseMouseMove(object sender, MouseEventArgs e)
        {
            // Gets the cursor position 
            var point = Mouse.GetPosition(arrowBase);

            // Calculate the amount of change from the start of the drag 
            var ox = point.X - oxDrag;
            // Add it to its own value at the start of the drag 
            var newVal = oxValue + ox / arrowBase.ActualWidth;
            // Clamped so both normalised values stay within 0..1.
            if (newVal < 0) newVal = 0;
            else if (newVal > 1) newVal = 1;
            // Change only one of the minimum or maximum values 
            switch (nDrag)
            {
                case -1: // Minimum gauge 
                    // The minimum may not pass the maximum. Equal values fall through to the swap.
                    if (newVal < VM.ContrastMax_norm)
                    {
                        VM.ContrastMin_norm = newVal;
                    }
                    else
                    {
                        // The arrows swap roles. Min is set from the old max before max is
                        // overwritten, and the drag carries on as max, so min never ends above
                        // max.
                        VM.ContrastMin_norm = VM.ContrastMax_norm;
                        VM.ContrastMax_norm = newVal;
                        nDrag = +1; // Operation can be continued even if the minimum value is exceeded. 
                    }
                    break;
                case +1: // Maximum side gauge 
                    if (newVal > VM.ContrastMin_norm)
                    {
                        VM.ContrastMax_norm = newVal;
                    }
                    else
                    {
                        // Mirror of the minimum case. Min is overwritten last, so the old min
                        // becomes max first.
                        VM.ContrastMax_norm = VM.ContrastMin_norm;
                        VM.ContrastMin_norm = newVal;
                        nDrag = -1; // Operation can be continued even if the maximum value is exceeded. 
                    }
                    break;
                // nDrag 0 means no drag is active, so moves before a press or after release change
                // nothing.
                default:
                    break;
            }

        }
        

        private void OnArrowBaseSizeChanged(object sender, SizeChangedEventArgs e)
        {
            VM.UIWidth_pixel = Math.Round(e.NewSize.Width);
        }

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            VM.UIHistogramCanvasHeight_pixel = Math.Round(e.NewSize.Height);

        }
    }
}
