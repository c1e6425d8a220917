/*
 * Picks a display intensity window, a low and a high cut-off, from the pixel histogram of one or
 * more images, and maps pixels through a chosen window to 8-bit values. The two ImageData
 * overloads subsample large images and set the cut-off fractions either directly or from a display
 * color. They hand everything to the array overload, which builds the histogram and walks it from
 * both ends, and then widen the result to at least minRange. ChangeContrast applies a resulting
 * MinMaxValue to a pixel array.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Correction
{
    public class AdjustmentOfContrast
    {
        /// <summary>
        /// Weights applied to the R, G and B channels of a non-gray color in CalcHistgramRatio.
        /// </summary>
        public double[] colorRatio = new double[]{ 0.50955,1.0,0.19516} ; 

        public MinMaxValue GetContrastValue(List<ImageData> image,double minIntensityRatio, double maxIntensityRatio, int minRange)
        {
            List<double[,]> allImageList = new List<double[,]>() ;
            List<int> skipValueList = new List<int>() ;
            for( int i = 0 ; i < image.Count ; i++ )
            {
                // Sampling step minus one. Below 1000 pixels per side this is 0, so every pixel is
                // read; a 2048 x 2048 image gives 2 + 2 = 4, so every fifth row and column is
                // read.
                int tmp = image[i].Width / 1000 + image[i].Height / 1000 ;
                skipValueList.Add( tmp ) ;
                allImageList.Add( image[i].Pixels ) ;
            }
            int maxIntensity ;//dmy
            MinMaxValue mm = GetContrastValue(allImageList, minIntensityRatio, maxIntensityRatio, skipValueList , out maxIntensity ) ;

            // Enforces a minimum window width by raising only MaxValue by the shortfall; MinValue
            // stays where the histogram put it.
            if( mm.Range < minRange )
            {
                mm.MaxValue += ( minRange - mm.Range );
            }
            return mm ;
        }

        public MinMaxValue GetContrastValue(List<ImageData> image,Color color, int minRange )
        {
            double colorHistgramRatio = CalcHistgramRatio( color ) ;
            // Smaller ratios clip more. Ratio 1.0 gives 5% at the bottom and adjustMax 0.998. Pure
            // blue gives ratio 0.19516, so adjustMin 0.256 is capped to 0.2 and adjustMax is about
            // 0.98975.
            double adjustMin = 0.05 / colorHistgramRatio ;
            adjustMin = adjustMin > 0.2 ? 0.2 : adjustMin ;
            double adjustMax = 1.0 - 0.002 / colorHistgramRatio ;
            adjustMax = adjustMax < 0.90 ? 0.90 : adjustMax ;
            
            List<double[,]> allImageList = new List<double[,]>() ;
            List<int> skipValueList = new List<int>() ;
            for( int i = 0 ; i < image.Count ; i++ )
            {
                int tmp = image[i].Width / 1000 + image[i].Height / 1000 ;
                skipValueList.Add( tmp ) ;
                allImageList.Add( image[i].Pixels ) ;
            }
            int maxIntensity ;//dmy
            MinMaxValue mm = GetContrastValue(allImageList, adjustMin, adjustMax, skipValueList, out maxIntensity ) ;

            if( mm.Range < minRange )
            {
                mm.MaxValue += ( minRange - mm.Range );
            }
            return mm ;
        }
        public MinMaxValue GetContrastValue(List<double[,]> imageList, double minPerPix, double maxPerPix,
                                            List<int> skipList, out int maxValue)
        {
            double max = double.MinValue ;
            double min = double.MaxValue ;
            int i ;
            double[,] img;

            int width, height, step;

            #region Intensity max min
            for( i = 0 ; i < imageList.Count ; i++ )
            {
                img = imageList[i] ;
                width = img.GetLength( 1 ) ;
                height = img.GetLength( 0 ) ;
                step = skipList[i] + 1 ;

                for( int y = 0 ; y < height ; y = y + step )
                {
                    for( int x = 0 ; x < width ; x = x + step )
                    {
                        if( img[y,x] > max ) max = img[y,x] ;
                        if( img[y,x] < min ) min = img[y,x] ;
                    }
                }
            }
            #endregion

            // Rounds half away from zero: a max of 1023.5 gives 1024, so the histogram has bins 0
            // to 1024.
            maxValue = max > 0 ? (int)(max + 0.5 ) : (int)(max - 0.5 );
            uint[] histgram = new uint[maxValue + 1] ;
            int allIntensitynum = 0 ;

            #region histgram
            for( i = 0 ; i < imageList.Count ; i++ )
            {
                img = imageList[i] ;
                width = img.GetLength( 1 ) ;
                height = img.GetLength( 0 ) ;
                step = skipList[i] + 1 ;

                for( int y = 0 ; y < height ; y = y + step )
                {
                    for( int x = 0 ; x < width ; x = x + step )
                    {
                        // Positive samples land in the bin of their rounded value; zero and
                        // negative samples all count in bin 0.
                        if( img[y,x] > 0 ) histgram[(int)(img[y,x] + 0.5 )]++ ;
                        else histgram[0]++ ;
                        allIntensitynum++ ;
                    }
                }
            }
            #endregion

            int minValue = 0 ;
            int maxIndex = maxValue ;

            #region area_check
            // minValue ends one past the last bin summed. With 1000 samples and minPerPix 0.05,
            // bins of 30, 15 and 10 reach 55 >= 50 at bin 2, giving 3; minPerPix 0 skips the loop
            // and leaves 0.
            double minNum = allIntensitynum * minPerPix ;
            uint sum = 0 ;
            while( minNum > sum )
            {
                sum += histgram[minValue] ;
                minValue++ ;
            }
            // Mirrors the lower walk from the top bin. maxIndex ends one below the last bin
            // summed, which drops about (1 - maxPerPix) of the samples.
            double maxNum = allIntensitynum * ( 1.0 - maxPerPix ) ;
            sum = 0 ;
            while( maxNum > sum )
            {
                sum += histgram[maxIndex] ;
                maxIndex-- ;
            }
            #endregion

            #region same_value
            // When both walks stop on the same bin, the window is widened by one bin on each side,
            // without leaving the range 0 to maxValue.
            if( minValue == maxIndex )
            {
                if( minValue > 0 )  minValue-- ;
                if( maxIndex < maxValue ) maxIndex++ ;
            }
            #endregion
            return new MinMaxValue { MinValue = minValue, MaxValue = maxIndex } ;
        }

        public byte[,] ChangeContrast(double[,] pixels, MinMaxValue contrastParam)
        {
            //画像の高さと幅
            int width = pixels.GetLength( 1 ) ;
            int height = pixels.GetLength( 0 ) ;
            // Input units per output level. A pixel reaches the division only when it lies
            // strictly between MinValue and MaxValue, so a zero-width window never divides.
            // Example: a window of 100 to 355 gives step 1, so pixel 200 maps to 100.
            double step = (double)( contrastParam.MaxValue - contrastParam.MinValue ) / 255.0 ;
            byte[,] savedat = new byte[height, width] ;
            for( int i = 0 ; i < height ; i++ )
            {
                for( int j = 0 ; j < width ; j++ )
                {
                    if( pixels[i,j] <= contrastParam.MinValue ) savedat[i,j] = 0 ;
                    else if( pixels[i,j] >= contrastParam.MaxValue ) savedat[i,j] = 255 ;
                    else
                    {
                        double intensity = (double)( pixels[i,j] - contrastParam.MinValue ) / step ;
                        savedat[i,j] = (byte)( intensity + 0.5 ) ;
                    }
                }
            }
            return savedat ;
        }

        private double CalcHistgramRatio(Color color)
        {
            // Gray colors, including black and white, count as 1.0. Other colors get the weighted
            // channel sum, capped at 1.0.
            if( color.R == color.G &&  color.R == color.B ) return 1.0 ;

            double r = ( color.R / 255.0 ) * colorRatio[0] ;
            double g = ( color.G / 255.0 ) * colorRatio[1] ;
            double b = ( color.B / 255.0 ) * colorRatio[2] ;
            double ratio = ( r + g + b ) ;
            return 1.0 > ratio ? ratio : 1.0 ;
        }
    }

}
