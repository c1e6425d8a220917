/*
 * Holds one legend entry, a caption and a color, for binding. Both setters raise PropertyChanged,
 * and the constructor assigns through them. Clone hides the base Clone and returns a shallow copy;
 * since a string is immutable and Color is a struct, later changes to either object do not reach
 * the other.
 */
using System;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class MyLegendViewModel : ViewModelBase, ICloneable
    {
        private Color color;
        private string caption;

        public MyLegendViewModel(string caption, Color color)
        {
            this.Color = color;
            this.Caption = caption;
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

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                this.RaisePropertyChanged("Caption");
            }
        }

        public new object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
