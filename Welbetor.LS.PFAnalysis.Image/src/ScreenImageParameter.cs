/*
 * Holds display settings for a screen image: a contrast range, a color, a gamma defaulting to 1
 * and an integer mode defaulting to 0.
 */
using System;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class ScreenImageParameter : IScreenImageParameter, ICloneable
    {
        public double MinContrast
        {
            get; set;
        }
        public double MaxContrast
        {
            get; set;
        }
        public Color Color
        {
            get; set;
        }

        private double gamma = 1;
        public double Gamma
        {
            get
            {
                return gamma;
            }
            set
            {
                gamma = value;                
            }
        }

        private int mode = 0;
        public int Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;     
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy; every field here is a value type, including the
        /// WPF Color struct, so the copy shares nothing with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
