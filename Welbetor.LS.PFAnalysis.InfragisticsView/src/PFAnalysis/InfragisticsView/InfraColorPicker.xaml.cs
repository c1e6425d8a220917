/*
 * Wraps an inner Infragistics colour picker so its colour can be bound through the SelectedColor
 * dependency property, and loads the region colour template into its palette. A change of
 * SelectedColor is pushed into the inner picker, and a pick in the inner picker is written back to
 * SelectedColor, so the two stay in step in both directions.
 */
using Infragistics.Controls.Editors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// 色設定UserControl
    /// </summary>
    public partial class InfraColorPicker : UserControl
    {
        /// <summary>
        /// 色設定UserControlコンストラクタ
        /// </summary>
        public InfraColorPicker()
        {
            InitializeComponent();
            
            // SingleOrDefault expects at most one palette. With none, no colours are loaded; with
            // more than one, it throws.
            ColorPalette palette = this.ColorPicker.ColorPalettes.SingleOrDefault();
            if (palette != null)
            {
                // The palette is cleared first so it holds only the template colours, in template
                // order.
                palette.Colors.Clear();
                foreach (var color in Model.AnalysisViewSetting.RegionPaletteColorTemplate)
                {
                    palette.Colors.Add(color);
                }
            }
        }

        #region dependency property

        /// <summary>
        /// SelectedColor 依存プロパティー
        /// </summary>
        public static readonly DependencyProperty RegionsProperty = DependencyProperty.Register(
            "SelectedColor", typeof(System.Windows.Media.Color?), typeof(InfraColorPicker),
            new PropertyMetadata(OnRegionsChanged));

        /// <summary>
        /// SelectedColor プロパティー
        /// </summary>
        public System.Windows.Media.Color? SelectedColor
        {
            get { return (System.Windows.Media.Color?)GetValue(RegionsProperty); }
            set { SetValue(RegionsProperty, value); }
        }

        /// <summary>
        /// WPF runs this callback whenever the value registered as "SelectedColor" changes,
        /// including through bindings. It passes the change to the instance method.
        /// </summary>
        private static void OnRegionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as InfraColorPicker).OnRegionsChanged(args);
        }

        private void OnRegionsChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ColorPicker.SelectedColor = this.SelectedColor;
        }

        #endregion

        /// <summary>
        /// Whether the last pick of any picker gave another colour than it held (the region views ask it when their
        /// settings change).
        /// </summary>
        public static bool isColorChanged;

        /// <summary>
        /// ColorPickerのSelectedColorプロパティ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorPicker_SelectedColorChanged(object sender, SelectedColorChangedEventArgs e)
        {
            // The comparison must come before the assignment below, because afterwards the two
            // values are equal and the flag would read false every time.
            isColorChanged = this.SelectedColor != (sender as XamColorPicker).SelectedColor;
            // Writing back fires OnRegionsChanged, which sets the inner picker to the colour it
            // already holds.
            this.SelectedColor = (sender as XamColorPicker).SelectedColor;
        }
    }
}
