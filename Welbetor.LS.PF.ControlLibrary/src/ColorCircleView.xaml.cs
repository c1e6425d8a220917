/*
 * Shows a color map image and reports the color under the mouse, sharing the work with
 * ColorCircleViewModel. When a view model arrives as DataContext, the view hands it the bitmap of
 * the colorMapImage resource. Mouse moves over the image then pass the local position to the view
 * model. The view model's change event copies its color into the PointedColor dependency property.
 * That property's change callback raises PointedColorChanged and writes the color back to the view
 * model.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System;


namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// Interaction logic for ColorCircleView.xaml
    /// </summary>
    public partial class ColorCircleView
    {       
        #region event

        public event EventHandler PointedColorChanged = (s, a) => { };

        #endregion

        public ColorCircleView()
        {
            InitializeComponent();
        }

        // in datacontextchanged event
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(e.NewValue != null)
            {
                // Requires a resource keyed colorMapImage that holds an Image whose Source is a
                // BitmapSource.
                var image = this.Resources["colorMapImage"] as Image;

                var colorCircleViewModel = e.NewValue as ColorCircleViewModel;
                colorCircleViewModel.ImageSource = image.Source as System.Windows.Media.Imaging.BitmapSource;

                // Each new view model gets its own subscription; the handler reads the view
                // model's getter, which recomputes the color from the pixel under the current
                // position.
                colorCircleViewModel.OnPointedColorChanged += (s, a) =>
                {
                    PointedColor = this.BindedColorCircleViewModel.PointedColor;
                };                
            } 
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is relative to the element that raised the event, not to the whole
            // control.
            var position = Mouse.GetPosition(sender as FrameworkElement);
            this.BindedColorCircleViewModel.LocalPointedPosition = position;
        }

        private ColorCircleViewModel BindedColorCircleViewModel
        {
            get
            { 
                return this.DataContext as ColorCircleViewModel;
            }
        }

        /// <summary>
        /// contorol内の座標で指し示されている色
        /// </summary>
        public static readonly DependencyProperty PointedColorProperty =
            DependencyProperty.Register("PointedColor", typeof(System.Windows.Media.Color), typeof(ColorCircleView), new PropertyMetadata(OnPointedColorChanged));

        private static void OnPointedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ColorCircleView).OnPointedColorChanged(args);
        }

        private void OnPointedColorChanged(DependencyPropertyChangedEventArgs args)
        {
            this.PointedColorChanged(this, EventArgs.Empty);
            // Writing back raises the view model's event again, and its handler sets this property
            // to the recomputed color. Once that color equals the current value, WPF skips the
            // change callback, so the round trip stops.
            this.BindedColorCircleViewModel.PointedColor = (System.Windows.Media.Color)args.NewValue;
        }

        public System.Windows.Media.Color PointedColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(PointedColorProperty);
            }
            set
            {
                SetValue(PointedColorProperty, value);
            }
        }
    }
}
