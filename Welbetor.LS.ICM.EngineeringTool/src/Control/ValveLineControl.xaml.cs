/*
 * Registers the bindable line type, two colours and line width of a control whose drawing comes
 * from its XAML. The code-behind only declares these properties and loads the component.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welbetor.LS.ICM.EngineeringTool.Control
{
    /// <summary>
    /// Interaction logic for ValveLineControl.xaml
    /// </summary>
    public partial class ValveLineControl : UserControl
    {

        //LineType
        public enum LineType1
        {
            Vertical,
            Horizontal,
            CrossV,
            CrossH,

            RightTack,
            LeftTack,
            DownTack,
            UpTack,

            CornerLeftUp,
            CornerLeftDown,
            CornerRightUp,
            CornerRightDown,
        }

        /// <summary>
        /// Registered without metadata, so its default is the enum's zero member, Vertical.
        /// </summary>
        public static readonly DependencyProperty LineTypeProperty =
             DependencyProperty.Register("LineType", typeof(LineType1), typeof(ValveLineControl));
        public LineType1 LineType
        {
            get { return (LineType1)GetValue(LineTypeProperty); }
            set { SetValue(LineTypeProperty, value); }
        }

        /// <summary>
        /// The field is named Color1Dependency but is registered as "Color1". Its default black
        /// brush is a single instance shared by every control.
        /// </summary>
        public static readonly DependencyProperty Color1Dependency =
            DependencyProperty.Register("Color1", typeof(SolidColorBrush), typeof(ValveLineControl),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));

        public SolidColorBrush Color1
        {
            get { return (SolidColorBrush)GetValue(Color1Dependency); }
            set { SetValue(Color1Dependency, value); }
        }

        public static readonly DependencyProperty Color2Property =
            DependencyProperty.Register("Color2", typeof(SolidColorBrush), typeof(ValveLineControl),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));

        public SolidColorBrush Color2
        {
            get { return (SolidColorBrush)GetValue(Color2Property); }
            set { SetValue(Color2Property, value); }
        }

        /// <summary>
        /// The default must be the double literal 1.0, because the metadata value has to match the
        /// registered Double type.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(Double), typeof(ValveLineControl),
            new UIPropertyMetadata(1.0));
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        public ValveLineControl()
        {
            InitializeComponent();
        }
    }
}
