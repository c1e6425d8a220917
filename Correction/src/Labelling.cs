/*
 * Labels the connected components of a boolean image using 8-connectivity, and provides helpers to
 * renumber labels after removing some and to find labels that touch the image border. Exec
 * surrounds the image with a false border, and Labelling_Main scans it once in raster order,
 * giving provisional labels and recording which ones meet. It then renumbers the merged classes to
 * consecutive labels starting at 1. Exec then strips the border again. Background is 0 in every
 * output, and the helpers accept label images in the form Exec produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Correction
{
    /// <summary>
    /// ラベリング処理
    /// </summary>
    public class Labelling
    {
        /// <summary>
        /// 実行する
        /// </summary>
        /// <param name="bainary"></param>
        /// <param name="labelImage"></param>
        /// <returns></returns>
        public static int Exec(bool[,] bainary, out int[,] labelImage)
        {
            // Arrays are indexed [y, x], so dimension 0 is the height.
            var width = bainary.GetLength(1);
            var height = bainary.GetLength(0);
            labelImage = new int[height, width];

            //カウント
            int count = 0;

            //カウント
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    if (bainary[y, x])
                    {
                        count++;
                    }
                }
            }

            int label = 0;

            if (count == 0)
            {
                label = 0;
            }

            else if (count == height * width)
            {
                //全部
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        labelImage[y, x] = 1;
                    }
                }
                label = 1;
            }

            //パディング用
            var b = new bool[height + 2, width + 2];
            // The one-pixel false border lets Labelling_Main read the neighbours of every original
            // pixel without bounds checks.
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    b[y + 1, x + 1] = bainary[y, x];
                }
            }

            int[,] li;

            // Returns the number of components; the padded label image is copied back shifted by
            // one pixel.
            label = Labelling_Main(b, out li);


            //パディングを消す
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    labelImage[y, x] = li[y + 1, x + 1];
                }
            }

            return label;


        }

        /// <summary>
        /// Three parallel tables are indexed by provisional label: labreng_temptable gives the
        /// smallest label of the merged class, labreng_temptable_shusynt links the class members
        /// into a list ended by -1, and labreng_temptable_last gives the tail of a representative's
        /// list. Entry 0 stays 0, so background neighbours read as 0.
        /// </summary>
        private static int Labelling_Main(bool[,] bainary, out int[,] labelImage)
        {
            var width = bainary.GetLength(1);
            var height = bainary.GetLength(0);
            labelImage = new int[height, width];

            int labreng_temptable_max = 1024;

            List<int> labreng_temptable = new List<int>();
            List<int> labreng_temptable_shusynt = new List<int>();
            List<int> labreng_temptable_last = new List<int>();
            for (int l = 0; l < labreng_temptable_max; l++)
            {
                labreng_temptable.Add(0);
                labreng_temptable_shusynt.Add(0);
                labreng_temptable_last.Add(0);
            }

            int label_max = 0;
            int tmp1 = 0;
            int tmp2 = 0;
            int label = 0;

            // The scan skips the outermost ring, which is exactly the original image when called
            // from Exec.
            for (int y = 1; y < height - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    if (!bainary[y, x])
                    {
                        labelImage[y, x] = 0;
                    }
                    else
                    {
                        int[] around_label = new int[4];
                        int checkpoint = 0;
                        int nsame = 0;
                        int nlabel = 0;

                        // Only already-visited neighbours are read (upper-left, up, upper-right
                        // and left), and each is mapped to its class representative.
                        around_label[0] = labreng_temptable[labelImage[y - 1, x - 1]];
                        around_label[1] = labreng_temptable[labelImage[y - 1, x + 0]];
                        around_label[2] = labreng_temptable[labelImage[y - 1, x + 1]];
                        around_label[3] = labreng_temptable[labelImage[y + 0, x - 1]];

                        // nlabel counts labelled neighbours, checkpoint keeps the last of them,
                        // and tmp1 and tmp2 keep the last pair of differing classes. At most two
                        // classes can differ, because up touches both upper corners and upper-left
                        // touches left, so one merge per pixel suffices.
                        for (int i = 0; i < 4; i++)
                        {
                            if (around_label[i] > 0)
                            {
                                nlabel++;
                                checkpoint = i;
                                for (int k = 0; k < i; k++)
                                {
                                    if (around_label[i] != around_label[k] && around_label[k] != 0)
                                    {
                                        nsame++;
                                        tmp1 = around_label[i];
                                        tmp2 = around_label[k];
                                    }
                                }
                            }
                        }
                        if (nlabel == 0)
                        {
                            label_max++;
                            // The tables start with 1024 entries and double whenever a new label
                            // would not fit.
                            if (label_max >= labreng_temptable_max)
                            {
                                labreng_temptable_max *= 2;
                                for (int t = labreng_temptable_max / 2; t < labreng_temptable_max; t++)
                                {
                                    labreng_temptable.Add(0);
                                    labreng_temptable_shusynt.Add(0);
                                    labreng_temptable_last.Add(0);
                                }
                            }

                            // A new label forms a one-member class: it is its own representative,
                            // its list ends after it, and it is its own tail.
                            labreng_temptable[label_max] = label_max;
                            labreng_temptable_shusynt[label_max] = -1;
                            labreng_temptable_last[label_max] = label_max;

                            labelImage[y, x] = label_max;
                        }
                        else if (nsame == 0)
                        {
                            labelImage[y, x] = labreng_temptable[around_label[checkpoint]];
                        }
                        else
                        {
                            int tt1, tt2;

                            tt1 = labreng_temptable[tmp1];
                            tt2 = labreng_temptable[tmp2];

                            if (tt1 > tt2)
                            {
                                int tmp = tt2;
                                tt2 = tt1;
                                tt1 = tmp;
                            }
                            // Merges the larger class into the smaller one by repointing every
                            // member of tt2's list to tt1 and appending that list after tt1's
                            // tail. For example, classes {2} and {5, 7} become {2, 5, 7} with
                            // representative 2 and tail 7.
                            int k1 = tt2;
                            while (k1 != -1)
                            {
                                labreng_temptable[k1] = tt1;
                                k1 = labreng_temptable_shusynt[k1];
                            }

                            labreng_temptable_shusynt[labreng_temptable_last[tt1]] = tt2;
                            labreng_temptable_last[tt1] = labreng_temptable_last[tt2];

                            // After the merge, this lookup yields the smaller representative.
                            labelImage[y, x] = labreng_temptable[around_label[checkpoint]];
                        }
                    }
                }
            }

            int nextll = 0;

            var output = new int[label_max + 1];

            //connect
            for (int b = 1; b < label_max + 1; b++)
            {
                // Representatives receive 1, 2, ... in ascending order; because merges repoint
                // every member directly, one lookup finds any label's representative.
                if (labreng_temptable[b] == b)
                {
                    nextll++;
                    output[b] = nextll;
                }
            }

            for (int c = 1; c < label_max + 1; c++)
            {
                // For example, if provisional labels are 1, 2 and 3 and 2 was merged into 1,
                // output maps 1 to 1, 2 to 1 and 3 to 2, and the method returns 2.
                if (labreng_temptable[c] != c)
                {
                    output[c] = output[labreng_temptable[c]];
                }
            }

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (labelImage[i, j] > 0)
                    {
                        labelImage[i, j] = output[labelImage[i, j]];
                    }
                }
            }


            return nextll;
        }




        /// <summary>
        /// ラベルを削除する
        /// </summary>
        /// <param name="labelImage"></param>
        /// <param name="removeList"></param>
        /// <returns></returns>
        public static int[,] RemoveLabel(int[,] labelImage, List<int> removeList)
        {
            var width = labelImage.GetLength(1);
            var height = labelImage.GetLength(0);

            // The largest label sizes the lookup table, so labels must be non-negative to index
            // it.
            var max = int.MinValue;


            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    if (max < labelImage[y, x])
                    {
                        max = labelImage[y, x];

                    }
                }
            }

            //仮ラベル情報
            var tmpRabel = new int[max + 1];



            // Kept labels are renumbered consecutively from 1, while removed labels and background
            // map to 0. For example, with max 4 and removeList {2}, labels 1, 3 and 4 become 1, 2
            // and 3.
            var count = 1;
            for (int i = 1; i < tmpRabel.Length; i++)
            {
                //削除リストじゃないなら
                if (!removeList.Contains(i))
                {
                    tmpRabel[i] = count;
                    count++;
                }
            }


            // Results go into a new array, so the input image is left unchanged.
            var removed = new int[height, width];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    removed[y, x] = tmpRabel[labelImage[y, x]];

                }
            }

            return removed;

        }


        /// <summary>
        /// ラベル情報を取得
        /// </summary>
        /// <param name="labelImage"></param>
        /// <returns></returns>
        public static List<int> GetOutsideLabel(int[,] labelImage)
        {

            var width = labelImage.GetLength(1);
            var height = labelImage.GetLength(0);
            // The HashSet keeps each border label once, and the order of the returned list is not
            // defined.
            var hash = new HashSet<int>();

            var ywOuterside = width - 1;
            // The first and last columns are checked in every row, corners included.
            for (int i = 0; i < height; i++)
            {
                if (labelImage[i, 0] > 0)
                {
                    hash.Add(labelImage[i, 0]);
                }

                if (labelImage[i, ywOuterside] > 0)
                {
                    hash.Add(labelImage[i, ywOuterside]);
                }
            }


            var xwOuterside = height - 1;
            // The top and bottom rows skip the first and last columns, which the loop above
            // already covered.
            for (int j = 1; j < width - 1; j++)
            {
                if (labelImage[0, j] > 0)
                {
                    hash.Add(labelImage[0, j]);
                }

                if (labelImage[xwOuterside, j] > 0)
                {
                    hash.Add(labelImage[xwOuterside, j]);
                }
            }


            return hash.ToList();


        }
    }
}
