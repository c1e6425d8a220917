/*
 * HSV stores a color as hue in degrees with saturation and value in 0 to 1, and offers byte views
 * that scale each part to 0 to 255. FromRGB builds an instance from byte components or a hex
 * string, and the ToColor family converts back by splitting hue into six 60-degree sectors, where
 * the integer part i picks the formula and the fraction f interpolates within it. ToColorName
 * chains the rounding byte conversion into an uppercase hex string. ToColorHi, ToColorByte and
 * GetRGBRatioFromHue reuse the same sector formulas with different inputs, output types or
 * fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.LocalizeResource.Properties;
namespace Welbetor.LS.ICM.ImageLib.ImageProcessingLib {
    /// <summary>
    /// 色相H、彩度S、輝度Vで表現する色
    /// </summary>
    [Serializable]
    public class HSV
    {
        /// <summary>
        /// HSVクラスの新しいインスタンスを初期化
        /// </summary>
        public HSV() { }

        /// <summary>
        ///  色相 0 - 360
        /// </summary>
        public double Hue { get; set; }
        /// <summary>
        /// 彩度 0 - 1
        /// </summary>
        public double Saturation { get; set; }
        /// <summary>
        /// 輝度 0 - 1
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// HやSやVのbyteの値を指定して、HSVクラスの新しいインスタンスを初期化
        /// </summary>
        public HSV(byte hue, byte saturation, byte value)
        {
            // Each byte setter rescales into the double range, so the stored doubles hold only the
            // 256 steps a byte can express.
            this.HueByte = hue;
            this.SaturationByte = saturation;
            this.ValueByte = value;
        }


        /// <summary>
        ///  色相を[0-255]で取得、設定
        /// </summary>
        public byte HueByte
        {
            // The cast truncates rather than rounds: Hue 180 gives 180*255/360 = 127.5, stored as
            // 127, and setting 127 back yields about 179.29 degrees, so a round trip can drift.
            get { return (byte)(this.Hue * 0xFF / 360); }
            set { this.Hue = ((double)value) * 360 / 0xff; }
        }

        /// <summary>
        ///  彩度を[0-255]で取得、設定
        /// </summary>
        public byte SaturationByte
        {
            // Truncates as well: Saturation 0.5 gives 127.5, read back as 127.
            get { return (byte)(this.Saturation * 0xFF); }
            set { this.Saturation = ((double)value) / 0xff; }
        }

        /// <summary>
        ///  輝度を[0-255]で取得、設定
        /// </summary>
        public byte ValueByte
        {
            get { return (byte)(this.Value * 0xFF); }
            set { this.Value = ((double)value) / 0xff; }
        }

        /// <summary>
        /// RGB値からHSVを算出
        /// </summary>
        public static HSV FromRGB(byte R, byte G, byte B)
        {
            // Components are normalized to 0 to 1 so V equals the largest one directly.
            var var_R = R / 255.0;
            var var_G = G / 255.0;
            var var_B = B / 255.0;

            var var_Min = new List<double> { var_R, var_G, var_B }.Min();    //Min, Max RGB values
            var var_Max = new List<double> { var_R, var_G, var_B }.Max();

            var del_Max = var_Max - var_Min;        //Delta RGB value

            var H = 0.0;           //HSV results (0 to 360)
            // The guard avoids dividing by zero for pure gray and black, where max equals min; for
            // any other input var_Max is above zero.
            var S = var_Max == var_Min ? 0 : del_Max / var_Max;
            var V = var_Max;

            if (var_Max == var_Min)
            {
                ////This is a gray, no chroma...
                H = 0;
                S = 0;
            }
            else                                    //Chromatic data...
            {
                // Red is tested first, so when red ties with green for the maximum the red formula
                // wins: R=G=255, B=0 gives (1-0)/1*60 = 60.
                if (var_R == var_Max)
                {
                    // Example: R=255, G=128, B=0 gives max 1, min 0, delta 1, so H = 0.502*60 ≈
                    // 30.1, S = 1, V = 1.
                    H = ((var_G - var_B) / del_Max) * 60;
                }
                else if (var_G == var_Max)
                {
                    H = (2 + (var_B - var_R) / del_Max) * 60;
                }
                else if (var_B == var_Max)
                {
                    H = (4 + (var_R - var_G) / del_Max) * 60;
                }
            }
            // The red sector can produce a negative hue: R=255, G=0, B=128 gives about -30.1,
            // shifted here to 329.9.
            return new HSV() { Hue = H < 0 ? H + 360 : H, Saturation = S, Value = V };
        }

        /// <summary>
        /// RGB値に変換
        /// </summary>
        public void ToColor(out byte r, out byte g, out byte b)
        {
            double rd, gd, bd;
            this.ToColor(out rd, out gd, out bd);
            // Math.Round uses banker's rounding by default, so a component of exactly 0.5 becomes
            // 127.5 and rounds to the even 128.
            r = (byte)Math.Round(rd * 255);
            g = (byte)Math.Round(gd * 255);
            b = (byte)Math.Round(bd * 255);
        }
        /// <summary>
        ///   RGB値に変換
        /// </summary>
        public void ToColor(out double R, out double G, out double B)
        {
            // Hue/60 yields the sector index and fraction, e.g. Hue 90 gives h = 1.5, i = 1, f =
            // 0.5, and with s = v = 1 the result is R = 0.5, G = 1, B = 0.
            double h = Hue / 60;
            double s = Saturation;
            double v = Value;
            // Zero saturation gives a gray whose three components all equal v, whatever the hue.
            if (s == 0)
            {
                if (h == 0)
                {
                    R = v;
                    G = v;
                    B = v;
                    return;
                }
                else
                {
                    R = v;
                    G = v;
                    B = v;
                    return;
                }
            }
            else
            {
                // Casting truncates toward zero, so i ranges 0 to 5 only for hues from 0 up to
                // just under 360.
                int i = (int)h;
                double f = h - i;
                if (i == 0)
                {
                    R = v;
                    G = v * (1 - s * (1 - f));
                    B = v * (1 - s);
                    return;
                }
                if (i == 1)
                {
                    R = v * (1 - s * f);
                    G = v;
                    B = v * (1 - s);
                    return;
                }
                if (i == 2)
                {
                    R = v * (1 - s);
                    G = v;
                    B = v * (1 - s * (1 - f));
                    return;
                }
                if (i == 3)
                {
                    R = v * (1 - s);
                    G = v * (1 - s * f);
                    B = v;
                    return;
                }
                if (i == 4)
                {
                    R = v * (1 - s * (1 - f));
                    G = v * (1 - s);
                    B = v;
                    return;
                }
                if (i == 5)
                {
                    R = v;
                    G = v * (1 - s);
                    B = v * (1 - s * f);
                    return;
                }
            }

            // Any i outside 0 to 5, such as the 6 produced by Hue 360, reaches this line and
            // yields 0,0,0.
            R = B = G = 0;
        }
        /// <summary>
        /// Uses the same sector formulas as ToColor without its zero-saturation branch; with s = 0
        /// every formula reduces to v, so grays still come out as v,v,v for hues 0 to just under
        /// 360.
        /// </summary>
        public void ToColorHi(out double R, out double G, out double B)
        {
            double h = Hue / 60;
            double s = Saturation;
            double v = Value;
            {
                int i = (int)h;
                double f = h - i;
                switch (i)
                {
                    case 0:
                        R = v;
                        G = v * (1 - s * (1 - f));
                        B = v * (1 - s);
                        return;
                    case 1:
                        R = v * (1 - s * f);
                        G = v;
                        B = v * (1 - s);
                        return;
                    case 2:
                        R = v * (1 - s);
                        G = v;
                        B = v * (1 - s * (1 - f));
                        return;
                    case 3:
                        R = v * (1 - s);
                        G = v * (1 - s * f);
                        B = v;
                        return;
                    case 4:
                        R = v * (1 - s * (1 - f));
                        G = v * (1 - s);
                        B = v;
                        return;
                    case 5:
                        R = v;
                        G = v * (1 - s);
                        B = v * (1 - s * f);
                        return;
                    default:
                        R = B = G = 0;
                        return;
                }
            }
        }

        /// <summary>
        /// Takes value as the byte V argument instead of the Value property and truncates each
        /// computed component; Hue 0, Saturation 0.5, V 200 gives R 200, G 100, B 100.
        /// </summary>
        public void ToColorByte(out byte R, out byte G, out byte B, byte V)
        {
            double h = Hue / 60;
            double s = Saturation;

            {
                int i = (int)h;
                double f = h - i;
                switch (i)
                {
                    case 0:
                        R = V;
                        G = (byte)(V * (1 - s * (1 - f)));
                        B = (byte)(V * (1 - s));
                        return;
                    case 1:
                        R = (byte)(V * (1 - s * f));
                        G = V;
                        B = (byte)(V * (1 - s));
                        return;
                    case 2:
                        R = (byte)(V * (1 - s));
                        G = V;
                        B = (byte)(V * (1 - s * (1 - f)));
                        return;
                    case 3:
                        R = (byte)(V * (1 - s));
                        G = (byte)(V * (1 - s * f));
                        B = V;
                        return;
                    case 4:
                        R = (byte)(V * (1 - s * (1 - f)));
                        G = (byte)(V * (1 - s));
                        B = V;
                        return;
                    case 5:
                        R = V;
                        G = (byte)(V * (1 - s));
                        B = (byte)(V * (1 - s * f));
                        return;
                    default:
                        R = G = B = 0;
                        return;
                }
            }
        }

        /// <summary>
        /// 色相Hueの値を指定することで、RGB比率を返す。
        /// </summary>
        /// <param name="hue"></param>
        public static void GetRGBRatioFromHue(float hue, out float R, out float G, out float B)
        {
            // Saturation and value are fixed at 1, so the outputs are the fully saturated channel
            // ratios for the hue, each between 0 and 1.
            float h = hue / 60;
            float s = 1;
            float v = 1;
            {
                int i = (int)h;
                float f = h - i;
                switch (i)
                {
                    case 0:
                        R = v;
                        G = v * (1 - s * (1 - f));
                        B = v * (1 - s);
                        return;
                    case 1:
                        R = v * (1 - s * f);
                        G = v;
                        B = v * (1 - s);
                        return;
                    case 2:
                        R = v * (1 - s);
                        G = v;
                        B = v * (1 - s * (1 - f));
                        return;
                    case 3:
                        R = v * (1 - s);
                        G = v * (1 - s * f);
                        B = v;
                        return;
                    case 4:
                        R = v * (1 - s * (1 - f));
                        G = v * (1 - s);
                        B = v;
                        return;
                    case 5:
                        R = v;
                        G = v * (1 - s);
                        B = v * (1 - s * f);
                        return;
                    default:
                        // Unlike the other converters, an out-of-range sector here yields 1,1,1
                        // instead of black, e.g. for hue 360.
                        R = G = B = 1;
                        return;
                }
            }
        }

        /// <summary>
        /// Web色表現（例:"#FF00FF"）から
        /// HSVクラスの新しいインスタンスを初期化
        /// </summary>
        public static HSV FromRGB(string rrggbb)
        {
            // Trim removes leading and trailing '#' and ';' characters only, so "#FF8000;" becomes
            // "FF8000", which parses to 255, 128, 0.
            string key = rrggbb.Trim(new char[2] { '#', ';' });

            byte red;
            byte green;
            byte blue;

            if (key.Length == 6)
            {
                var sR = key.Substring(0, 2);
                var sG = key.Substring(2, 2);
                var sB = key.Substring(4, 2);
                // Convert.ToByte with base 16 throws FormatException for non-hex characters.
                red = Convert.ToByte(sR, 16);
                green = Convert.ToByte(sG, 16);
                blue = Convert.ToByte(sB, 16);

            }
            else if (key.Length == 8)
            {
                // With eight digits the first pair is ignored and the remaining three pairs are
                // read as red, green and blue.
                var sR = key.Substring(2, 2);
                var sG = key.Substring(4, 2);
                var sB = key.Substring(6, 2);
                red = Convert.ToByte(sR, 16);
                green = Convert.ToByte(sG, 16);
                blue = Convert.ToByte(sB, 16);
            }
            else
            {
                // Any other length after trimming is rejected; the message starts with the
                // caller's original string.
                throw new ArgumentException(rrggbb + Resources.EXEC_HSV_notValidRGB);
            }

            return HSV.FromRGB(red, green, blue);

        }


        public override string ToString()
        {
            // Shows the truncated byte views, not the stored doubles.
            return $"HSV [H={this.HueByte}, S={this.SaturationByte}, V={this.ValueByte}]";
        }

        public string ToColorName()
        {
            byte R, G, B;
            // Uses the rounding byte overload, so 255, 128, 0 round trips to "#FF8000".
            this.ToColor(out R, out G, out B);
            string sR = string.Format("{0:X2}", R);
            string sG = string.Format("{0:X2}", G);
            string sB = string.Format("{0:X2}", B);

            return $"#{sR}{sG}{sB}";
        }
    }

}
