/*
 * Maps intensity images to a blue, cyan, green, yellow, red false-colour image returned as three
 * bytes per pixel in R, G, B order, in the source's pixel order. Every public overload ends in one
 * of two private workers, for a double[,] or a UInt16[] buffer, which first fill a table with one
 * colour per integer level between the minimum and maximum intensity and then colour the pixels in
 * parallel chunks by table lookup. Pixels at or above the maximum become pure red and at or below
 * the minimum pure blue. The stepCount overload coarsens the table so fewer distinct colours
 * appear.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class PseudoColorConvertor
    {
        private const int parallelValue = 100000;

        /// <summary>
        /// ログTInput テーブル有でピクセルカラー変換を実施<para>
        /// min～maxのコントラストを256で割り、その数ごとで色を変更（R>G>Bで色が決まる）
        /// </para>
        /// </summary>
        /// <param name="source"></param>
        /// <returns>変換１ピクセルあたり３バイトのbyte配列</returns>
        public Byte[] Convert(double[,] source, double minIntensity, double maxIntensity)
        {
            // Passing 1.0 selects the private levelRatio overload, so each integer level keeps its
            // own colour.
            return Convert(source, minIntensity, maxIntensity, 1.0);
        }

        /// <summary>
        /// ログTInput テーブル有でピクセルカラー変換を実施<para>
        /// min～maxのコントラストを256で割り、その数ごとで色を変更（R>G>Bで色が決まる）
        /// </para>
        /// </summary>
        /// <param name="source"></param>
        /// <returns>変換１ピクセルあたり３バイトのbyte配列</returns>
        public Byte[] Convert(UInt16[] source, double minIntensity, double maxIntensity)
        {
            return Convert(source, minIntensity, maxIntensity, 1.0);
        }

        /// <summary>
        /// ログTInput テーブル有でピクセルカラー変換を実施<para>
        /// min～maxのコントラストを[step]で割り、その数ごとで色を変更（R>G>Bで色が決まる）
        /// </para>
        /// </summary>
        /// <param name="source"></param>
        /// <returns>変換１ピクセルあたり３バイトのbyte配列</returns>
        public Byte[] Convert(double[,] source, double minIntensity, double maxIntensity, int stepCount)
        {
            // levelRatio is the intensity span of one colour step; for min 0, max 255 and
            // stepCount 6 it is 51.
            var levelRatio = (maxIntensity - minIntensity) / (stepCount - 1);
            return Convert(source, minIntensity, maxIntensity, levelRatio);
        }

        private Byte[] Convert(double[,] source, double minIntensity, double maxIntensity, double levelRatio)
        {
            int height = source.GetLength(0);
            int width = source.GetLength(1);

            Byte[] color = new Byte[height * width * 3];

            // levelCount counts the integer levels from min to max inclusive; levelRange scales a
            // level offset into 0 to 255 and is 0 when min equals max, so that case has no
            // division by zero.
            double levelCount = maxIntensity - minIntensity + 1;
            double levelRange = levelCount - 1 != 0 ? 255.0 / (levelCount - 1) : 0;
            double facter_255_64 = 255.0 / 64.0;


            Byte[,] cashColor = new Byte[(int)levelCount + 1, 3];
            for (int i = 0; i < levelCount + 1; i++)
            {
                // Rounds i to the nearest multiple of levelRatio before scaling, which makes
                // neighbouring levels share colours; with levelRatio 51 and levelRange 1, i = 30
                // gives (int)(0.59 + 0.5) = 1 and data 51.
                var data = (int)(i / levelRatio + 0.5) * levelRatio * levelRange;
                // B holds 255 up to 63 and falls to 0 over 64 to 127; G rises over 0 to 63, holds
                // 255 until 191 and then falls; R rises over 128 to 191 and then holds 255. For
                // data 160 this gives R (int)(33 × 3.984375 + 0.5) = 131, G 255, B 0.
                var Bvalue = data <= 64 - 1 ? 255 :
                         data <= 128 - 1 ? (int)(255 - (data - 64 + 1) * facter_255_64 + 0.5) : 0;
                var Gvalue = data <= 64 - 1 ? (int)(data * facter_255_64 + 0.5) :
                         data <= 192 - 1 ? 255 : (int)(255 - (data - 192 + 1) * facter_255_64 + 0.5);
                var Rvalue = data <= 128 - 1 ? 0 :
                         data <= 192 - 1 ? (int)((data - 128 + 1) * facter_255_64 + 0.5) : 255;
                cashColor[i, 0] = Rvalue > 255 ? (Byte)255 : (Byte)Rvalue;
                cashColor[i, 1] = Gvalue > 255 ? (Byte)255 : (Byte)Gvalue;
                cashColor[i, 2] = Bvalue > 255 ? (Byte)255 : (Byte)Bvalue;
            }

            // Each task takes parallelHeightStep whole rows and the task count is rounded up; for
            // width 1000 and height 1024 that is 100 rows and 11 tasks, the last covering rows
            // 1000 to 1023. Tasks write disjoint rows of color, so no locking is needed.
            int parallelHeightStep = parallelValue / width;
            int parallelIndexCount = height / parallelHeightStep;
            if (height % parallelHeightStep != 0) parallelIndexCount++;

            Parallel.For(0, parallelIndexCount,
            (startHeightIndex) =>
            {
                for (int localCount = 0, indexHeight = startHeightIndex * parallelHeightStep;
                         indexHeight < height && localCount < parallelHeightStep;
                         localCount++, indexHeight++)
                {
                    int indexWidthRGB = indexHeight * width * 3;

                    for (int indexWidth = 0;
                             indexWidth < width;
                             indexWidth++)
                    {
                        int index = indexWidthRGB + indexWidth * 3;

                        double value = source[indexHeight, indexWidth];

                        // Out-of-range values bypass the table, which keeps the lookup index below
                        // between 0 and max - min.
                        if (value >= maxIntensity)
                        {
                            color[index + 0] = 255;
                            color[index + 1] = 0;
                            color[index + 2] = 0;
                        }
                        else if (value <= minIntensity)
                        {
                            color[index + 0] = 0;
                            color[index + 1] = 0;
                            color[index + 2] = 255;
                        }
                        else
                        {
                            // Offset rounded to the nearest level; with min 100, value 140.6 reads
                            // row 41.
                            int sour = (int)(value - minIntensity + 0.5);
                            color[index + 0] = cashColor[sour, 0];
                            color[index + 1] = cashColor[sour, 1];
                            color[index + 2] = cashColor[sour, 2];
                        }
                    }
                }
            });

            return color;
        }

        private unsafe Byte[] Convert(UInt16[] source, double minIntensity, double maxIntensity, double levelRatio)
        {
            double levelCount = maxIntensity - minIntensity + 1;
            double levelRange = levelCount - 1 != 0 ? 255.0 / (levelCount - 1) : 0;
            double facter_255_64 = 255.0 / 64.0;

            // The table sits in unmanaged memory, three bytes for each of levelCount + 1 levels,
            // and is freed only after Parallel.For returns, which happens once every chunk is
            // done.
            IntPtr tableHandle = Marshal.AllocHGlobal((int)levelCount * 3 + 3);
            byte* cashColorPointer = (byte*)tableHandle.ToPointer();
            for (int i = 0; i < levelCount + 1; i++)
            {
                // Unlike the double worker, the rounded position is not truncated to an integer,
                // so with levelRatio 1 entry i uses data (i + 0.5) × levelRange.
                var data = (i / levelRatio + 0.5) * levelRatio * levelRange;
                var Bvalue = data <= 64 - 1 ? 255 :
                         data <= 128 - 1 ? (int)(255 - (data - 64 + 1) * facter_255_64 + 0.5) : 0;
                var Gvalue = data <= 64 - 1 ? (int)(data * facter_255_64 + 0.5) :
                         data <= 192 - 1 ? 255 : (int)(255 - (data - 192 + 1) * facter_255_64 + 0.5);
                var Rvalue = data <= 128 - 1 ? 0 :
                         data <= 192 - 1 ? (int)((data - 128 + 1) * facter_255_64 + 0.5) : 255;
                *cashColorPointer++ = Rvalue > 255 ? (Byte)255 : (Byte)Rvalue;
                *cashColorPointer++ = Gvalue > 255 ? (Byte)255 : (Byte)Gvalue;
                *cashColorPointer++ = Bvalue > 255 ? (Byte)255 : (Byte)Bvalue;
            }
            // The fill loop advanced the pointer, so it is reset to the table start before
            // lookups.
            cashColorPointer = (byte*)tableHandle.ToPointer();

            // Chunk count is source.Length / 100000 rounded up; 250000 pixels give 3 chunks, the
            // last holding 50000.
            int parallelIndexCount = source.Length / parallelValue;
            if (source.Length % parallelValue != 0) parallelIndexCount++;

            byte[] cashOut = new Byte[source.Length * 3];
            // Pinning keeps cashOut at a fixed address while raw pointers write into it from
            // several threads; chunk k starts at byte k × 300000.
            GCHandle outHandle = GCHandle.Alloc(cashOut, GCHandleType.Pinned);
            byte* outPointer = (byte*)outHandle.AddrOfPinnedObject().ToPointer();
            Parallel.For(0, parallelIndexCount,
            (startIndex) =>
            {
                int localCount = 0;
                byte* pointerOut = outPointer + startIndex * parallelValue * 3;
                for (int count = startIndex * parallelValue;
                         count < source.Length && localCount < parallelValue;
                         localCount++, count++)
                {
                    #region Input Table Exist, Pixe to Color
                    UInt16 intensity = source[count];

                    if (intensity >= maxIntensity)
                    {
                        *pointerOut++ = 255;
                        *pointerOut++ = 0;
                        *pointerOut++ = 0;
                    }
                    else if (intensity <= minIntensity)
                    {
                        *pointerOut++ = 0;
                        *pointerOut++ = 0;
                        *pointerOut++ = 255;
                    }
                    else
                    {
                        int sour = (int)(intensity - minIntensity + 0.5);

                        byte* tablePointer = cashColorPointer + sour * 3;
                        *pointerOut++ = *tablePointer++;
                        *pointerOut++ = *tablePointer++;
                        *pointerOut++ = *tablePointer++;
                    }
                    #endregion
                }
            }
            );
            outHandle.Free();
            Marshal.FreeHGlobal(tableHandle);

            return cashOut;
        }
    }
}
