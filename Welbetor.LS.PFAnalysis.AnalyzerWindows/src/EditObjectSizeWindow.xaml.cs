using System;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The dialog TrainSettingObjectSizeViewModel opens to edit the
    /// object size between its minimum and maximum; on OK the size is kept with the given decimal places and
    /// read back from numericUpDown.Value.
    /// </summary>
    public partial class EditObjectSizeWindow : Window
    {
        private readonly int decimalPlaces;

        public EditObjectSizeWindow(decimal minimum, decimal maximum, decimal size, int decimalPlaces)
        {
            InitializeComponent();
            this.decimalPlaces = decimalPlaces;
            this.numericUpDown.Minimum = minimum;
            this.numericUpDown.Maximum = maximum;
            this.numericUpDown.Value = size;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.numericUpDown.Value = Math.Round(this.numericUpDown.Value, this.decimalPlaces);
            this.DialogResult = true;
        }
    }
}
