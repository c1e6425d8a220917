/*
 * Builds neighbourhood offset lists from an elliptical OpenCV structuring element. Each set
 * element other than the centre becomes a flat offset dy·widthStep + dx. That offset is added to
 * the full list and to every side and centre-line subset it belongs to. PointMaskDic then names
 * those subsets by small integer keys. dx counts one unit per pixel, and dy counts widthStep units
 * per row.
 */
using System;
using System.Collections.Generic;
using OpenCvSharp;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    internal class MorphologyMask
    {
        public List<int> AllOffset = new List<int>();
        public List<int> LeftOffset = new List<int>();
        public List<int> RightOffset = new List<int>();
        public List<int> TopOffset = new List<int>();
        public List<int> BottomOffset = new List<int>();
        public List<int> LeftTopOffset = new List<int>();
        public List<int> RightTopOffset = new List<int>();
        public List<int> LeftBottomOffset = new List<int>();
        public List<int> RightBottomOffset = new List<int>();

        public List<int> VerticalCenterOffset = new List<int>();
        public List<int> VerticalTopCenterOffset = new List<int>();
        public List<int> VerticalBottomCenterOffset = new List<int>();

        public List<int> HorizontalCenterOffset = new List<int>();
        public List<int> HorizontalLeftCenterOffset = new List<int>();
        public List<int> HorizontalRightCenterOffset = new List<int>();

        public Dictionary<Byte, List<int>> PointMaskDic;

        public MorphologyMask()
        {
            // Keys are sums of 1, 2, 4 and 8 and pick the matching subset. 1 and 2 alone give the
            // left or right half of the centre row, and 4 and 8 alone give the upper or lower half
            // of the centre column. Sums give quadrants or halves: 5 = 1 + 4 gives LeftTopOffset,
            // and 13 = 1 + 4 + 8 gives LeftOffset. Only these eleven keys exist.
            PointMaskDic = new Dictionary<Byte, List<int>>()
            {
                { 1, HorizontalLeftCenterOffset },
                { 5, LeftTopOffset },
                { 9, LeftBottomOffset },
                { 13, LeftOffset },
                { 2, HorizontalRightCenterOffset },
                { 6, RightTopOffset },
                { 10, RightBottomOffset },
                { 14, RightOffset },
                { 4, VerticalTopCenterOffset },
                { 8, VerticalBottomCenterOffset },
                { 12, VerticalCenterOffset }
            };
        }

        public unsafe static MorphologyMask CreateCircleMaskOffset(int size, int offsetSize, int widthStep)
        {
            // The offsets below are measured from offsetSize, not from the kernel's anchor at
            // size/2.
            IplConvKernel kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse);
            // Kernel values are read as ints, one per element, row by row.
            int* pkernel = (int*)kernel.Values.ToPointer();
            MorphologyMask sData = new MorphologyMask();

            for (int h = 0; h < size; h++)
            {
                // Both Top and Bottom include the centre row, and likewise both Left and Right
                // include the centre column, so those lines appear in both halves.
                bool isTop = h - offsetSize <= 0;
                bool isBottom = h - offsetSize >= 0;
                for (int w = 0; w < size; w++)
                {
                    if (*pkernel > 0)
                    {
                        if (h - offsetSize != 0 || w - offsetSize != 0)
                        {
                            // Example: with size 3, offsetSize 1 and widthStep 100, a set element
                            // at h 0, w 2 gives -100 + 1 = -99. It joins AllOffset, TopOffset,
                            // RightOffset and RightTopOffset.
                            int offset = (h - offsetSize) * widthStep + w - offsetSize;
                            bool isLeft = w - offsetSize <= 0;
                            bool isRight = w - offsetSize >= 0;

                            sData.AllOffset.Add(offset);

                            if (isTop) sData.TopOffset.Add(offset);
                            if (isBottom) sData.BottomOffset.Add(offset);

                            if (isLeft)
                            {
                                sData.LeftOffset.Add(offset);
                                if (isTop) sData.LeftTopOffset.Add(offset);
                                if (isBottom) sData.LeftBottomOffset.Add(offset);
                            }

                            if (isRight)
                            {
                                sData.RightOffset.Add(offset);
                                if (isTop) sData.RightTopOffset.Add(offset);
                                if (isBottom) sData.RightBottomOffset.Add(offset);
                            }

                            if (w - offsetSize == 0)
                            {
                                sData.VerticalCenterOffset.Add(offset);
                                // The centre is excluded, so on the centre column isBottom means
                                // strictly below, and the else branch means strictly above.
                                if (isBottom)
                                    sData.VerticalBottomCenterOffset.Add(offset);
                                else
                                    sData.VerticalTopCenterOffset.Add(offset);
                            }

                            if (h - offsetSize == 0)
                            {
                                sData.HorizontalCenterOffset.Add(offset);
                                // As on the centre column, isRight here means strictly right of
                                // the centre, and the else branch strictly left.
                                if (isRight)
                                    sData.HorizontalRightCenterOffset.Add(offset);
                                else
                                    sData.HorizontalLeftCenterOffset.Add(offset);
                            }

                        }
                    }
                    pkernel++;
                }
            }

            // The kernel is released once its values are turned into offsets; the returned mask
            // keeps no reference to it.
            Cv.ReleaseStructuringElement(kernel);
            return sData;
        }
    }
}
