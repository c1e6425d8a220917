/*
 * Code-behind for a color wheel that reports the color under the mouse pointer. It hands the view
 * model the bitmap from its colorMapImage resource and forwards mouse positions to it. The view
 * model's change event copies the sampled color into the PointedColor dependency property, which
 * raises PointedColorChanged and writes the color back into the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// ColorCircleView.xaml 的相互作用逻辑
    /// </summary>
    public partial class ColorCircleView : UserControl
    {
        public ColorCircleView()
        {
            InitializeComponent();
        }

        public event EventHandler PointedColorChanged = delegate { };


        /// <summary>
        /// Only a non-null new value is handled, and it is used as a ColorCircleViewModel; giving
        /// it the image source is what allows it to sample pixels.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                Image image = this.Resources["colorMapImage"] as Image;
                ColorCircleViewModel model = e.NewValue as ColorCircleViewModel;
                model.ImageSource = image.Source as BitmapSource;

                model.OnPointedColorChanged += (s, a) =>
                {
                    this.PointedColor = this.BindedColorCircleViewModel.PointedColor;
                };
            }
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is measured relative to the image element that raised the event, not
            // the whole control.
            Point point = Mouse.GetPosition(sender as FrameworkElement);
            this.BindedColorCircleViewModel.LocalPointedPosition = point;
        }

        private ColorCircleViewModel BindedColorCircleViewModel
        {
            get
            {
                return this.DataContext as ColorCircleViewModel;
            }
        }

        public Color PointedColor
        {
            get { return (Color)GetValue(PointedColorProperty); }
            set { SetValue(PointedColorProperty, value); }
        }

        public static readonly DependencyProperty PointedColorProperty =
            DependencyProperty.Register("PointedColor", typeof(Color), typeof(ColorCircleView), new PropertyMetadata(OnPointedColorChanged));

        private static void OnPointedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ColorCircleView).OnPointedColorChanged(args);
        }

        /// <summary>
        /// WPF calls this only when the stored color actually changes, so the write-back below,
        /// which re-raises the view model's event and re-sets this property, stops once the sampled
        /// color stays the same.
        /// </summary>
        private void OnPointedColorChanged(DependencyPropertyChangedEventArgs args)
        {
            this.PointedColorChanged(this, EventArgs.Empty);
            this.BindedColorCircleViewModel.PointedColor = (Color)args.NewValue;
        }
    }
}
