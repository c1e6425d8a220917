// Stand-in for the Infragistics WPF colour picker (XamColorPicker), written for this project:
// a plain control with the members the views call; it offers no picking UI.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Editors
{
    public class XamColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(Color?), typeof(XamColorPicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));
        public Color? SelectedColor { get => (Color?)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }

        /// <summary>The palettes offered; one palette to start with.</summary>
        public ObservableCollection<ColorPalette> ColorPalettes { get; } = new ObservableCollection<ColorPalette> { new ColorPalette() };

        public event EventHandler<SelectedColorChangedEventArgs> SelectedColorChanged;

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((XamColorPicker)d).SelectedColorChanged?.Invoke(d, new SelectedColorChangedEventArgs());
        }
    }

    public class ColorPalette
    {
        public ObservableCollection<Color> Colors { get; } = new ObservableCollection<Color>();
    }

    public class SelectedColorChangedEventArgs : EventArgs { }
}
