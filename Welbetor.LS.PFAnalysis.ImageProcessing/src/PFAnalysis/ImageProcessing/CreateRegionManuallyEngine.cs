/*
 * Draws stored polygon regions into a label image and then rebuilds that image's label features.
 * Callers fill RegionParameterList with polygons keyed by column, row, field, timepoint and z
 * index. CreateRegionManually zeroes the destination, looks up the polygons for that position and
 * hands them to a writer chosen once in the constructor. The 2D/3D writer fills every plane in
 * parallel and maps each plane to a z index, while the slice writer fills only the first plane
 * from a single z index. The highest label written then sets how many label lists UpdateLabel
 * passes to the ImageProcessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public class CreateRegionManuallyEngine
    {
        /// <summary>
        /// Only its point-in-polygon test is used, and the same instance is called from all
        /// parallel plane writers.
        /// </summary>
        GateProcessorCore gateProcessor = new GateProcessorCore();
        
        /// <summary>
        /// The outer key is (column, row, field, timepoint) and the inner key is a z index. The
        /// class itself only reads this map, so it must be filled through the property before
        /// drawing.
        /// </summary>
        Dictionary<Tuple<int,int,int,int>, Dictionary<int, RegionParameterList>> regionParameterList = new Dictionary<Tuple<int, int, int, int>, Dictionary<int, RegionParameterList>>();

        public Dictionary<Tuple<int,int,int,int>, Dictionary<int, RegionParameterList>> RegionParameterList { get { return this.regionParameterList; } }

        WriteLabelDelegate WriteLabelFunc;
        private delegate void WriteLabelDelegate(ImageProcessor processor, OcvImageData dst, Dictionary<int, RegionParameterList> paramDic, int? zIndex, Tuple<int, int, int> zRange , ref uint maxLabel);
        

        /// <summary>
        /// isSlice fixes, for the object's lifetime, whether z comes from zIndex alone or from
        /// zRange for each plane.
        /// </summary>
        public CreateRegionManuallyEngine(bool isSlice)
        {
            if(isSlice)
                WriteLabelFunc = WriteLabelSlice;
            else
                WriteLabelFunc = WriteLabel2D3D;
        }

        

        public IImageData CreateRegionManually(ImageProcessor imageProcessor, IImageData src, CreateRegionManuallyEngine anyRegionParam, int column, int row, int field, int timpoint, int? zIndex, Tuple<int, int, int> zRange)
        {
            if (imageProcessor == null) throw new ArgumentException("Invalid Parameter", "imageProcessor");
            if (src == null || src.Type != ImageType.F32) throw new ArgumentException("Invalid Parameter", "src");

            // The output has the same width, height and plane count as src.
            IImageData temp = imageProcessor.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            this.CreateRegionManually(imageProcessor, src, temp, anyRegionParam, column, row, field, timpoint, zIndex, zRange);

            return temp;
        }

        public void CreateRegionManually(ImageProcessor imageProcessor, IImageData src, IImageData dst, CreateRegionManuallyEngine anyRegionParam, int column, int row, int field, int timpoint, int? zIndex, Tuple<int, int, int> zRange)
        {
            if (imageProcessor == null) throw new ArgumentException("Invalid Parameter", "imageProcessor");
            if (src == null || src.Type != ImageType.F32) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.F32) throw new ArgumentException("Invalid Parameter", "dst");
            if (anyRegionParam == null) throw new ArgumentException("Invalid Parameter", "anyRegionParam");

            this.CreateRegionManually_Main(imageProcessor, dst as OcvImageData, column, row, field, timpoint, zIndex, zRange);
        }

        void CreateRegionManually_Main(ImageProcessor processor, OcvImageData dst, int column, int row, int field, int timpoint, int? zIndex, Tuple<int, int, int> zRange)
        {
            // Zeroing first means that pixels outside every polygon read as label 0, and a
            // position with no entry gives a blank image.
            ResetImage(dst);
            uint maxLabel = 0;
            Tuple<int, int, int, int> pos = new Tuple<int, int, int, int>(column, row, field, timpoint);
            if (this.regionParameterList.ContainsKey(pos))
            {
                var regionParam = this.regionParameterList[pos];
                WriteLabelFunc(processor, dst, regionParam, zIndex, zRange, ref maxLabel);
            }
            // This runs even when nothing was written; maxLabel then stays 0 and no label lists
            // are created.
            UpdateLabel(processor, dst, maxLabel);
        }

        void ResetImage(OcvImageData dst)
        {
            foreach (var img in dst.OImage) { img.SetZero(); }
        }


        void WriteLabel2D3D(ImageProcessor processor, OcvImageData dst, Dictionary<int, RegionParameterList> paramDic, int? zIndex, Tuple<int, int, int> zRange, ref uint maxLabel)
        {
            WriteLabel(processor, dst, paramDic, zRange, ref maxLabel);
        }

        void WriteLabelSlice(ImageProcessor processor, OcvImageData dst, Dictionary<int, RegionParameterList> paramDic, int? zIndex, Tuple<int, int, int> zRange, ref uint maxLabel)
        {
            WriteLabelSlice(processor, dst, paramDic, zIndex, ref maxLabel);
        }

        void WriteLabel(ImageProcessor processor, OcvImageData dst, Dictionary<int, RegionParameterList> paramDic, Tuple<int, int, int> zRange, ref uint maxLabel)
        {
            var maxLabelLockObj = new object();
            // A ref parameter cannot be captured by the lambda, so the maximum is gathered in a
            // local and copied back after the loop.
            uint tempMaxLabel = maxLabel;
            // The loop stops early once the processor's stop flag is true. Planes that have no
            // polygons for their z keep their zeros.
            ImageProcessor.ParallelFor(0, dst.OImage.Count, processor.NumThread, () => { return processor.IsStoping; }, i =>
            {
                // Plane i maps to z = start + i * step, so a zRange of (2, _, 3) makes plane 1
                // read z 5. Item2 is not used here.
                int zIndex = zRange.Item1 + i * zRange.Item3;
                if (paramDic.ContainsKey(zIndex))
                {
                    uint nMaxLabel = WriteLabel_Main(processor, dst.OImage[i], paramDic[zIndex]);
                    // Planes run concurrently, so the shared maximum is updated under a lock.
                    lock (maxLabelLockObj)
                    {
                        if (nMaxLabel > tempMaxLabel) tempMaxLabel = nMaxLabel;
                    }
                }
            });
            maxLabel = tempMaxLabel;
        }

        void WriteLabelSlice(ImageProcessor processor, OcvImageData dst, Dictionary<int, RegionParameterList> paramDic, int? zIndex, ref uint maxLabel)
        {
            // Only plane 0 is written. A null zIndex, or one with no polygons, gives label 0.
            if (zIndex.HasValue && paramDic.ContainsKey(zIndex.Value))
            {
                maxLabel = WriteLabel_Main(processor, dst.OImage[0], paramDic[zIndex.Value]);
            }
            else
            {
                maxLabel = 0;
            }
        }

        unsafe uint WriteLabel_Main(ImageProcessor processor, IplImage image, RegionParameterList param)
        {
            uint maxLabel = 0;
            var ptr = image.ImageDataPtr;
            int width = image.Width;
            int height = image.Height;
            int step = image.WidthStep;

            // Polygons are drawn in list order, so where they overlap the later label overwrites
            // the earlier one.
            for (int j = 0; j < param.Count; j++)
            {
                AnyRegionPolygonParameter p = param[j];
                uint label = p.label;
                // The maximum counts every label in the list, even one whose box lies wholly
                // outside the image.
                if (maxLabel < label)
                    maxLabel = label;
                // Scanning covers only the polygon's bounding box. With the default inverted
                // bounds (min at MaxValue, max at MinValue) this loop does not run.
                for (int y = p.minY; y <= p.maxY; ++y)
                {
                    // Negative rows are clamped to 0, and a row past the bottom ends the scan.
                    if (y < 0) y = 0;
                    else if (y > height - 1)
                        break;

                    // Rows are reached through WidthStep because rows may be padded. Each pixel's
                    // 32 bits receive the label as a uint, not as a float value.
                    uint* val = (uint*)(ptr + (step * y));
                    for (int x = p.minX; x <= p.maxX; ++x)
                    {
                        if (x < 0) x = 0;
                        else if (x > width - 1)
                            break;

                        // The test uses integer pixel coordinates against the double vertex
                        // arrays.
                        if (this.gateProcessor.InPolygon(x, y, p.poly_x, p.poly_y))
                        {
                            val[x] = label;
                        }
                    }
                }
            }
            return maxLabel;
        }

        internal static void UpdateLabel(ImageProcessor processor, OcvImageData dst, uint maxLabelIndex)
        {
            // A new feature object replaces the old one. The keys run from 1 to maxLabelIndex, so
            // a maximum of 3 gives lists 1, 2 and 3, and a maximum of 0 gives none.
            dst.Feature2D = new OcvImageDataFeature2D();
            Dictionary<uint, List<LabelInfo>> labelsPerImageNum = new Dictionary<uint, List<LabelInfo>>();

            //最大ラベルの数までラベルのリストを作成
            for (uint i = 1; i < maxLabelIndex + 1; i++)
                labelsPerImageNum[i] = new List<LabelInfo>();

            //ラベルを検索し、ラベルのリストにラベル位置情報を格納する
            processor.CreateFeature2DFromIplImageWithIndex(ref dst, ref labelsPerImageNum);
            // Fresh sorted collections are assigned before SetRepLabelAndZstackLink is called with
            // the filled label lists.
            dst.RepLabel = new SortedList<LabelInfo, LabelInfo>();
            dst.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();
            processor.SetRepLabelAndZstackLink(ref dst, labelsPerImageNum);
        }
    }

    /// <summary>
    /// One polygon to draw: its label, an integer bounding box, and vertex coordinates in poly_x
    /// and poly_y at matching indices. The bounds start inverted, so a box that is never set covers
    /// no pixels.
    /// </summary>
    public class AnyRegionPolygonParameter
    {
        public uint label;
        public int minX = Int32.MaxValue;
        public int maxX = Int32.MinValue;
        public int minY = Int32.MaxValue;
        public int maxY = Int32.MinValue;
        public double[] poly_x;
        public double[] poly_y;
    }

    /// <summary>
    /// Holds the polygons for one z index, drawn in list order.
    /// </summary>
    public class RegionParameterList : List<AnyRegionPolygonParameter>
    {
    }
}
