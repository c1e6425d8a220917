/*
 * Wraps one Color so views can bind to it, raising PropertyChanged on every set. Clone returns a
 * shallow copy that hides the base Clone, and because Color is a struct the copy holds its own
 * value.
 */
using System;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class MyColorViewModel : ViewModelBase, ICloneable
    {
        private Color color;
        public MyColorViewModel(Color color)
        {
            this.Color = color;
        }

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                this.RaisePropertyChanged("Color");
            }
        }

        public new object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
