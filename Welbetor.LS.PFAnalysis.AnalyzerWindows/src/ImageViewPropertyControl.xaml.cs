/*
 * Re-raises the minus and plus button clicks as parameterless events for the host.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class ImageViewPropertyControl : UserControl
    {
        /// <summary>
        /// Starting with an empty handler lets Invoke run even before anyone subscribes.
        /// </summary>
        public event Action Minus_ButtonClick = () => { };
        public event Action Plus_ButtonClick = () => { };


        public ImageViewPropertyControl()
        {
            InitializeComponent();
        }

        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {
            Minus_ButtonClick.Invoke();
        }

        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            Plus_ButtonClick.Invoke();
        }
    }
}
