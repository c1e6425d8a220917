/*
 * Code-behind of a user control that draws a triangle from XAML. It exposes the fill, outline
 * brush, outline thickness and VertexOffset as dependency properties, so bindings, styles or
 * markup can set them. The defaults are a white fill, a black outline of thickness 1.0 and a
 * VertexOffset of 50.0.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace Welbetor.LS.PF.ControlLibrary
{
    public partial class Triangle : UserControl
    {
        public Triangle()
        {
            // Loads the markup defined for this control.
            InitializeComponent();
        }

        /// <summary>
        /// 三角の中を塗りつぶす色
        /// </summary>
        public Brush Fill
        {
            // The wrappers only forward to GetValue and SetValue, because bindings and XAML set
            // values through the property system without calling them, so logic placed here would
            // be skipped.
            get
            {
                return (Brush)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        // 三角の中を塗りつぶす色のDependencyProperty
        public static DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Triangle), new FrameworkPropertyMetadata(System.Windows.Media.Brushes.White));

        /// <summary>
        /// 三角の縁の色
        /// </summary>
        public Brush Stroke
        {
            get
            {
                return (Brush)GetValue(StrokeProperty);
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        // 三角の縁の色のDependencyProperty
        public static DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(Triangle), new FrameworkPropertyMetadata(System.Windows.Media.Brushes.Black));

        /// <summary>
        /// 三角の縁の太さ
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                // The cast holds because the property is registered as double, so the property
                // system rejects values of other types.
                return (double)GetValue(StrokeThicknessProperty);
            }
            set
            {
                SetValue(StrokeThicknessProperty, value);
            }
        }

        // 三角の縁の太さのDependencyProperty
        public static readonly DependencyProperty StrokeThicknessProperty
            = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Triangle), new FrameworkPropertyMetadata(1.0));

        /// <summary>
        /// 指定した値の高さの位置に、底辺と並行な線を引いた時に、
        /// 三角が外周からどれくらい離れるか
        /// </summary>
        public double VertexOffset
        {
            get
            {
                // Until a value is set, this returns the registered default of 50.0.
                return (double)GetValue(VertexOffsetProperty);

            }
            set
            {
                SetValue(VertexOffsetProperty, value);
            }
        }

        // 三角の頂点の頂点を求めるのに必要なパラメータのDependencyProperty
        public static readonly DependencyProperty VertexOffsetProperty
            = DependencyProperty.Register("VertexOffset", typeof(double), typeof(Triangle), new FrameworkPropertyMetadata(50.0));

    }
}
