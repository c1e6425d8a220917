/*
 * Builds interleaved four-byte-per-pixel images from up to four 16-bit channel arrays, each mapped
 * through its own byte lookup table: channel 1 fills byte 0 (Blue), 2 byte 1 (Green), 3 byte 2
 * (Red), 4 byte 3 (Alfa). The ComposeToRGBA variants differ mainly in scheduling: a single pointer
 * walk, per-channel parallel loops run together or in turn, fixed-size chunks written to a
 * caller's buffer, or partitioned ranges over channel work sets. Null channels are skipped,
 * leaving their byte unwritten. SingleGray16ToColor24 instead maps one channel to a whole 32-bit
 * color per pixel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using System.Collections.Concurrent;
using Welbetor.LS.ICM.Util;
namespace Welbetor.LS.ICM.ImageLib.ImageProcessingLib
{
    public class RGBMaker
    {
        /// <summary>
        /// ４つの画像をRGBA１６進数の色情報に変換し、
        /// １次元配列に変換する。
        /// 引数に渡した配列の長さはすべて同じであること
        /// 引数に渡す配列は、ゆがみ補正後の配列であること。
        /// 色変換テーブルによって画像データを色情報に変換する
        /// </summary>
        /// <param name="imageCh1">画像データ配列1</param>
        /// <param name="LUTCh1">色変換テーブル</param>
        /// <param name="imageCh2">画像データ配列2</param>
        /// <param name="LUTCh2">色変換テーブル</param>
        /// <param name="imageCh3">画像データ配列3</param>
        /// <param name="LUTCh3">色変換テーブル</param>
        /// <param name="imageCh4">画像データ配列4</param>
        /// <param name="LUTCh4">色変換テーブル</param>
        /// <returns></returns>
        public static unsafe byte[] ComposeToRGBA1(ushort[] imageCh1, byte[] LUTCh1,
                                                ushort[] imageCh2, byte[] LUTCh2,
                                                ushort[] imageCh3, byte[] LUTCh3,
                                                ushort[] imageCh4, byte[] LUTCh4)
        {

            var avalableImgs = new List<ushort[]> { imageCh1, imageCh2, imageCh3, imageCh4 }.Where(img => img != null);


            // Every non-null channel is compared with the first one; if all four are null, All
            // passes on the empty sequence and First on the next line throws
            // InvalidOperationException.
            if (!avalableImgs.All(img => img.Length == avalableImgs.First().Length))
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_MakeRGBComposit_ImageSameSize);
            }

            var len1 = avalableImgs.First().Length;

            // Four output bytes per pixel, e.g. 1000 pixels give a 4000-byte array, which starts
            // zeroed, so skipped channels read as 0.
            var imageSize = len1 * 4;

            var composedDataSpan = new byte[imageSize];

            // A null array in fixed yields a null pointer; those are never dereferenced because
            // the matching action stays a no-op.
            fixed (ushort* d1pold = imageCh1, d2pold = imageCh2, d3pold = imageCh3, d4pold = imageCh4)
            {
                fixed (byte* doldp = composedDataSpan)
                {

                    // Each channel starts as a no-op so the pixel loop can call all four
                    // unconditionally.
                    Action action1 = () => { };
                    Action action2 = () => { };
                    Action action3 = () => { };
                    Action action4 = () => { };


                    // Copies are needed because the lambdas capture and advance these pointers,
                    // while pointers declared in fixed are read-only.
                    var data1p = d1pold;
                    var data2p = d2pold;
                    var data3p = d3pold;
                    var data4p = d4pold;

                    // All four actions share this pointer: each writes where it currently points
                    // and the loop moves it one byte after every call, so the call order sets the
                    // byte order within a pixel.
                    var data0p = doldp;

                    //imageCh1はBlue
                    if (imageCh1 != null)
                    {
                        action1 = () =>
                        {
                            *data0p = LUTCh1[*data1p];
                            data1p++;
                        };
                    }

                    //imageCh2はGreen
                    if (imageCh2 != null)
                    {
                        action2 = () =>
                        {
                            *data0p = LUTCh2[*data2p];
                            data2p++;
                        };
                    }

                    //imageCh3はRed
                    if (imageCh3 != null)
                    {
                        action3 = () =>
                        {
                            *data0p = LUTCh3[*data3p];
                            data3p++;
                        };
                    }

                    //imageCh4はAlfa
                    if (imageCh4 != null)
                    {
                        action4 = () =>
                        {
                            *data0p = LUTCh4[*data4p];
                            data4p++;
                        };
                    }

                    // For pixel 0 the four calls fill bytes 0, 1, 2 and 3; after four increments
                    // data0p points at the first byte of pixel 1.
                    for (int i = 0; i < len1; i++)
                    {
                        action1();
                        data0p++;
                        action2();
                        data0p++;
                        action3();
                        data0p++;
                        action4();
                        data0p++;
                    }
                }
            }
            return composedDataSpan;
        }


        /// <summary>
        /// ４つの画像をRGBA１６進数の色情報に変換し、
        /// １次元配列に変換する。
        /// 引数に渡した配列の長さはすべて同じであること
        /// 引数に渡す配列は、ゆがみ補正後の配列であること。
        /// 色変換テーブルによって画像データを色情報に変換する
        /// </summary>
        /// <param name="imageCh1">画像データ配列1</param>
        /// <param name="LUTCh1">色変換テーブル</param>
        /// <param name="imageCh2">画像データ配列2</param>
        /// <param name="LUTCh2">色変換テーブル</param>
        /// <param name="imageCh3">画像データ配列3</param>
        /// <param name="LUTCh3">色変換テーブル</param>
        /// <param name="imageCh4">画像データ配列4</param>
        /// <param name="LUTCh4">色変換テーブル</param>
        /// <returns></returns>
        public static byte[] ComposeToRGBA3(ushort[] imageCh1, byte[] LUTCh1,
                                                ushort[] imageCh2, byte[] LUTCh2,
                                                ushort[] imageCh3, byte[] LUTCh3,
                                                ushort[] imageCh4, byte[] LUTCh4)
        {
            var avalableImgs = new List<ushort[]> { imageCh1, imageCh2, imageCh3, imageCh4 }.Where(img => img != null);

            if (!avalableImgs.All(img => img.Length == avalableImgs.First().Length))
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_MakeRGBComposit_ImageSameSize);
            }

            var len1 = avalableImgs.First().Length;
            var imageSize = len1 * 4;



            var composedData = new byte[imageSize];

            // One action per non-null channel; Parallel.Invoke runs them concurrently and each
            // runs its own Parallel.For over pixels. The channels write index i*4 plus distinct
            // offsets, so no two writes land on the same element.
            var actionList = new List<Action>();

            //imageCh4はAlfa
            if (imageCh4 != null)
            {
                var action = new Action(
                    () =>
                    {
                        Parallel.For(0, len1, (i) =>

                        {
                            // Alfa goes to byte 3 of pixel i, e.g. pixel 5 writes index 23.
                            composedData[i * 4 + 3] = LUTCh4[imageCh4[i]];
                        });
                    }
                );
                actionList.Add(action);
            }

            //imageCh3はRed
            if (imageCh3 != null)
            {
                var action = new Action(
                    () =>
                    {
                        Parallel.For(0, len1, (i) =>

                        {
                            composedData[i * 4 + 2] = LUTCh3[imageCh3[i]];
                        });
                    }
                );
                actionList.Add(action);
            }

            //imageCh2はGreen
            if (imageCh2 != null)
            {
                var action = new Action(
                    () =>
                    {
                        Parallel.For(0, len1, (i) =>
                        {
                            composedData[i * 4 + 1] = LUTCh2[imageCh2[i]];
                        });
                    }
                );
                actionList.Add(action);
            }

            //imageCh1はBlue
            if (imageCh1 != null)
            {
                var action = new Action(
                    () =>
                    {
                        Parallel.For(0, len1, (i) =>
                        {
                            composedData[i * 4] = LUTCh1[imageCh1[i]];
                        });
                    }
                );
                actionList.Add(action);
            }

            // Parallel.Invoke returns only after every action has finished, so composedData is
            // complete when it is returned.
            Parallel.Invoke(actionList.ToArray());

            return composedData;
        }

        public static byte[] ComposeToRGBA4(ushort[] imageCh1, byte[] LUTCh1,
                                               ushort[] imageCh2, byte[] LUTCh2,
                                               ushort[] imageCh3, byte[] LUTCh3,
                                               ushort[] imageCh4, byte[] LUTCh4)
        {
            var avalableImgs = new List<ushort[]> { imageCh1, imageCh2, imageCh3, imageCh4 }.Where(img => img != null);

            if (!avalableImgs.All(img => img.Length == avalableImgs.First().Length))
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_MakeRGBComposit_ImageSameSize);
            }

            var len1 = avalableImgs.First().Length;
            var imageSize = len1 * 4;


            var composedData = new byte[imageSize];

            //imageCh4はAlfa
            if (imageCh4 != null)
            {
                // Channels run one after another here, each with its own Parallel.For, producing
                // the same layout as ComposeToRGBA3.
                Parallel.For(0, len1, (i) =>

                {
                    composedData[i * 4 + 3] = LUTCh4[imageCh4[i]];
                });
            }

            //imageCh3はRed
            if (imageCh3 != null)
            {
                Parallel.For(0, len1, (i) =>

                {
                    composedData[i * 4 + 2] = LUTCh3[imageCh3[i]];
                });
            }

            //imageCh2はGreen
            if (imageCh2 != null)
            {
                Parallel.For(0, len1, (i) =>
                {
                    composedData[i * 4 + 1] = LUTCh2[imageCh2[i]];
                });
            }

            //imageCh1はBlue
            if (imageCh1 != null)
            {
                Parallel.For(0, len1, (i) =>
                {
                    composedData[i * 4] = LUTCh1[imageCh1[i]];
                });
            }

            return composedData;
        }

        /// <summary>
        /// Writes straight into memory at imagePointer, which must point to at least four writable
        /// bytes per pixel; bytes of null channels are left as the caller had them.
        /// </summary>
        public static unsafe void ComposeToRGBA_V5(ushort[] imageCh1, byte[] LUTCh1,
                                ushort[] imageCh2, byte[] LUTCh2,
                                ushort[] imageCh3, byte[] LUTCh3,
                                ushort[] imageCh4, byte[] LUTCh4,
                                IntPtr imagePointer)
        {




            var avalableImgs = new List<ushort[]> { imageCh1, imageCh2, imageCh3, imageCh4 }.Where(img => img != null);
            if (!avalableImgs.All(img => img.Length == avalableImgs.First().Length))
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_MakeRGBComposit_ImageSameSize);
            }

            var imageLength = avalableImgs.First().Length;

            // Pixels per chunk; parallelCount is the ceiling of imageLength/100000, so 250000
            // pixels give 3 chunks, two of 100000 and a last of 50000, and 0 pixels give none.
            var parallelValue = 100000;

            var parallelCount = imageLength / parallelValue;
            if (imageLength % parallelValue != 0)
            {
                parallelCount++;
            }


            var outPointer = (byte*)imagePointer.ToPointer();
            fixed (ushort
                            *d1_old = imageCh1, 
                            d2_old = imageCh2, 
                            d3_old = imageCh3, 
                            d4_old = imageCh4)
            {
                // These pointers are only valid inside this fixed block, so all work must finish
                // before it ends; Parallel.Invoke at its end waits for that.
                var data1p = d1_old;
                var data2p = d2_old;
                var data3p = d3_old;
                var data4p = d4_old;

                var actionList = new List<Action>();
                //imageCh1はBlue
                if (imageCh1 != null)
                {
                    var action = new Action(
                        () =>
                        {
                            Parallel.For(0, parallelCount, (startIndex) =>

                            {
                                // Chunk start in pixels; the output starts at s*4 bytes plus the
                                // channel offset (0 for this channel) and steps 4 bytes per pixel.
                                var s = startIndex * parallelValue;
                                ushort* start1 = data1p + s;
                                byte* startoutP = outPointer + (s) * 4;

                                // Every chunk but the last runs exactly parallelValue pixels; the
                                // last runs from s to imageLength, covering the remainder, or a
                                // full chunk when imageLength is an exact multiple.
                                if (startIndex + 1 != parallelCount)
                                {
                                    for (int i = 0; i < parallelValue; i++)
                                    {
                                        *startoutP = LUTCh1[*start1];
                                        start1++;
                                        startoutP = startoutP + 4;
                                    }
                                }
                                else
                                {
                                    for (int i = s; i < imageLength; i++)
                                    {
                                        *startoutP = LUTCh1[*start1];
                                        start1++;
                                        startoutP = startoutP + 4;
                                    }
                                }


                            });
                        }
                    );
                    actionList.Add(action);
                }

                ////imageCh2はGreen
                if (imageCh2 != null)
                {
                    var action = new Action(
                        () =>
                        {
                            Parallel.For(0, parallelCount, (startIndex) =>

                            {
                                var s = startIndex * parallelValue;
                                var start2 = data2p + s;
                                // The +1 places Green at byte 1 of each pixel; Red and Alfa below
                                // use +2 and +3.
                                var startoutP = outPointer + (s) * 4 + 1;

                                if (startIndex + 1 != parallelCount)
                                {
                                    for (int i = 0; i < parallelValue; i++)
                                    {
                                        *startoutP = LUTCh2[*start2];
                                        start2++;
                                        startoutP = startoutP + 4;
                                    }
                                }
                                else
                                {
                                    for (int i = s; i < imageLength; i++)
                                    {
                                        *startoutP = LUTCh2[*start2];
                                        start2++;
                                        startoutP = startoutP + 4;
                                    }
                                }

                            });
                        }
                    );
                    actionList.Add(action);
                }


                //imageCh3はRed
                if (imageCh3 != null)
                {
                    var action = new Action(
                        () =>
                        {
                            Parallel.For(0, parallelCount, (startIndex) =>

                            {
                                var s = startIndex * parallelValue;
                                var start3 = data3p + s;
                                var startoutP = outPointer + (s) * 4 + 2;

                                if (startIndex + 1 != parallelCount)
                                {
                                    for (int i = 0; i < parallelValue; i++)
                                    {
                                        *startoutP = LUTCh3[*start3];
                                        start3++;
                                        startoutP = startoutP + 4;
                                    }
                                }
                                else
                                {
                                    for (int i = s; i < imageLength; i++)
                                    {
                                        *startoutP = LUTCh3[*start3];
                                        start3++;
                                        startoutP = startoutP + 4;
                                    }
                                }


                            });
                        }
                    );
                    actionList.Add(action);
                }

                //imageCh4はAlfa
                if (imageCh4 != null)
                {
                    var action = new Action(
                        () =>
                        {
                            Parallel.For(0, parallelCount, (startIndex) =>

                            {
                                var s = startIndex * parallelValue;
                                var start4 = data4p + s;
                                var startoutP = outPointer + (s) * 4 + 3;

                                if (startIndex + 1 != parallelCount)
                                {
                                    for (int i = 0; i < parallelValue; i++)
                                    {
                                        *startoutP = LUTCh4[*start4];
                                        start4++;
                                        startoutP = startoutP + 4;
                                    }
                                }
                                else
                                {
                                    for (int i = s; i < imageLength; i++)
                                    {
                                        *startoutP = LUTCh4[*start4];
                                        start4++;
                                        startoutP = startoutP + 4;
                                    }
                                }
                            });
                        }
                    );
                    actionList.Add(action);
                }

                // Blocks until every channel action is done, while the source arrays are still
                // pinned.
                Parallel.Invoke(actionList.ToArray());
            }
        }


        public static unsafe void ComposeToRGBA(ushort[] imageCh1, byte[] LUTCh1,
                                      ushort[] imageCh2, byte[] LUTCh2,
                                      ushort[] imageCh3, byte[] LUTCh3,
                                      ushort[] imageCh4, byte[] LUTCh4,
                                      IntPtr imagePointer)
        {
            // Each work set pairs a channel array and its LUT with the byte offset it fills within
            // every four-byte pixel.
            var sets = new ConcurrentBag<ComposeImageWorkSet>();

            //imageCh1はBlue
            if (imageCh1 != null)
            {
                sets.Add(new ComposeImageWorkSet { Offset = 0, Image = imageCh1, Lut = LUTCh1 });
            }

            ////imageCh2はGreen
            if (imageCh2 != null)
            {
                sets.Add(new ComposeImageWorkSet { Offset = 1, Image = imageCh2, Lut = LUTCh2 });
            }


            //imageCh3はRed
            if (imageCh3 != null)
            {
                sets.Add(new ComposeImageWorkSet { Offset = 2, Image = imageCh3, Lut = LUTCh3 });
            }

            //imageCh4はAlfa
            if (imageCh4 != null)
            {
                sets.Add(new ComposeImageWorkSet { Offset = 3, Image = imageCh4, Lut = LUTCh4 });
            }

            var avalableImgs = sets.Where(set => set.Image != null).Select(set => set.Image);
            // The length check runs first; All on an empty sequence is true without calling First,
            // so four null channels reach the return below without an exception.
            if (!avalableImgs.All(img => img.Length == avalableImgs.First().Length))
            {
                throw new ArgumentOutOfRangeException(Resources.EXEC_MakeRGBComposit_ImageSameSize);
            }

            if (avalableImgs.Count() == 0)
            {
                return;
            }

            // Each range covers indexes from Item1 up to but not including Item2; within it every
            // work set fills its own byte of each pixel, so neither ranges nor sets write the same
            // byte.
            Parallel.ForEach(PartitionerUtil.CreateImagePartitioner(avalableImgs.First().Length), range =>
            {
                foreach (var set in sets)
                {
                    // Shifting the base by the channel offset makes index i*4 address that
                    // channel's byte of pixel i, e.g. Offset 2 and i 10 give byte 42.
                    var outPointer = (byte*)imagePointer.ToPointer() + set.Offset;

                    for (var i = range.Item1; i < range.Item2; i++)
                    {
                        // Indexing Image and Lut is bounds checked, but the write through
                        // outPointer is not, so the caller's buffer must cover every pixel.
                        outPointer[i * 4] = set.Lut[set.Image[i]];
                    }
                }
            });
        }

        /// <summary>
        /// 1つの画像を色変換テーブルで32ビットの色情報に変換する
        /// </summary>
        public static unsafe byte[] SingleGray16ToColor24(ushort[] image, uint[] colorLUT)
        {
            int imageLength = image.Length;

            // Four output bytes per input pixel, filled by one 32-bit LUT entry each.
            var lengthColor = 4;

            var outPointer = new byte[imageLength * lengthColor];

            fixed (ushort* imagePointer = image)
            {
                ushort* pSrc = imagePointer;
                fixed (byte* dst = outPointer)
                {
                    // Writing through a uint pointer stores each LUT entry whole, so the order of
                    // its four bytes in the output follows the platform's endianness.
                    uint* pDst = (uint*)dst;
                    for (var i = 0; i < imageLength; i++)
                    {
                        *pDst = colorLUT[*pSrc];
                        pSrc++;
                        pDst++;
                    }
                }
            }

            return outPointer;
        }

        /// <summary>
        /// Offset is the byte index, 0 to 3, that the channel fills within each output pixel.
        /// </summary>
        private class ComposeImageWorkSet
        {
            public int Offset { get; set; }
            public ushort[] Image { get; set; }
            public byte[] Lut { get; set; }
        }
    }



}
