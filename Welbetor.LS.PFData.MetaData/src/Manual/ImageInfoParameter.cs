/*
 * Steps an ImageInfo through every combination of row, column, timepoint, field, Z and channel
 * like an odometer, and holds the per-axis counts, image type and file-search settings that go
 * with it. IncImageInfo walks ImageSortPriorityList from its last entry to its first and calls the
 * matching Inc method from countUpFuncDic. Each of these adds 1 to its axis and, when the axis
 * passes its count, resets it to 1 and reports a carry so that the next earlier key advances.
 * Indices therefore run from 1 to the count, and GetMaxCount gives the number of steps in one full
 * cycle.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.PFData.MetaData.Manual
{
    public class ImageInfoParameter
    {
        /// <summary>
        /// Built in the constructor with one increment method per axis; IncImageInfo looks keys up
        /// here, so a key in the priority list with no entry makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<ImageKeys, Func<ImageInfo, bool>> countUpFuncDic;

        /// <summary>
        /// The last key changes fastest: with this default order Ch advances on every call and Row
        /// only when every other axis has wrapped. Replacing the list changes the order in which
        /// images are enumerated.
        /// </summary>
        List<ImageKeys> imageSortPriorityList = new List<ImageKeys>() { ImageKeys.Row, ImageKeys.Column, ImageKeys.Timepoint, ImageKeys.Field, ImageKeys.Z, ImageKeys.Ch };
        /// <summary>
        /// Counts start at 1, so an axis left unset has a single value and wraps back to 1 on every
        /// increment.
        /// </summary>
        int columnCount = 1;
        int rowCount = 1;
        int fieldCount = 1;
        int timepointCount = 1;
        int zCount = 1;
        int chCount = 1;
        ImageType imageType;
        /// <summary>
        /// Defaults of depth 3 and an empty prefix; this class only stores them.
        /// </summary>
        int fileSearchDepth = 3;
        String fileSearchFilterPrefix = "";

        public ImageInfoParameter()
        {
            countUpFuncDic = new Dictionary<ImageKeys, Func<ImageInfo, bool>>
            {
                {ImageKeys.Column, IncColumn},
                {ImageKeys.Row, IncRow},
                {ImageKeys.Timepoint, IncTimepoint},
                {ImageKeys.Field, IncField},
                {ImageKeys.Z, IncZ},
                {ImageKeys.Ch, IncCh}
            };
        }

        public List<ImageKeys> ImageSortPriorityList
        {
            get { return imageSortPriorityList; }
            set { imageSortPriorityList = value; }
        }

        /// <summary>
        /// Column count
        /// </summary>
        public int ColumnCount
        {
            get { return columnCount; }
            set { columnCount = value; }
        }

        /// <summary>
        /// Row count
        /// </summary>
        public int RowCount
        {
            get { return rowCount; }
            set { rowCount = value; }
        }

        /// <summary>
        /// Field count
        /// </summary>
        public int FieldCount
        {
            get { return fieldCount; }
            set { fieldCount = value; }
        }

        /// <summary>
        /// Time point count
        /// </summary>
        public int TimepointCount
        {
            get { return timepointCount; }
            set { timepointCount = value; }
        }

        /// <summary>
        /// Z count
        /// </summary>
        public int ZCount
        {
            get { return zCount; }
            set { zCount = value; }
        }

        /// <summary>
        /// Ch count
        /// </summary>
        public int ChCount
        {
            get { return chCount; }
            set { chCount = value; }
        }

        public ImageType ImageType
        {
            get { return imageType; }
            set { imageType = value; }
        }

        public int FileSearchDepth
        {
            get { return fileSearchDepth; }
            set { fileSearchDepth = value; }
        }
        public String FileSearchFilterPrefix
        {
            get { return fileSearchFilterPrefix; }
            set { fileSearchFilterPrefix = value; }
        }

        public int GetMaxCount()
        {
            // Product of the six counts, computed in int; e.g. 2 rows, 3 columns, 1 field, 1
            // timepoint, 4 Z and 2 channels give 48. A product beyond int.MaxValue wraps in an
            // unchecked context.
            return rowCount * columnCount * fieldCount * TimepointCount * zCount * chCount;
        }

        public string GetImageTypeExtension()
        {
            // Stays null for any image type not listed in the switch.
            string imagefileExtension = null;

            switch (imageType)
            {
                case ImageType.TIFF_Gray16:
                case ImageType.TIFF_Gray8:
                    imagefileExtension = ".tif";
                    break;
                case ImageType.BMP:
                    imagefileExtension = ".bmp";
                    break;
                case ImageType.JPG:
                    imagefileExtension = ".jpg";
                    break;
                case ImageType.PNG:
                    imagefileExtension = ".png";
                    break;
            }

            return imagefileExtension;
        }
        public bool IncImageInfo(ImageInfo info)
        {
            // Stays false when the priority list is empty, because the loop body never runs.
            bool isBreak = false;

            // Stops at the first axis that advances without wrapping and returns true; false means
            // every axis wrapped back to 1, so the info is at the first combination again.
            for (int i = imageSortPriorityList.Count - 1; i > -1; i--)
            {
                // Example with ChCount 2 and ZCount 3, info at Ch 2, Z 1: Ch becomes 3, is reset
                // to 1 and returns false, then Z becomes 2 and returns true, so the call ends at
                // Ch 1, Z 2.
                isBreak = countUpFuncDic[imageSortPriorityList[i]](info);

                if (isBreak)
                    break;
            }

            return isBreak;
        }
        /// <summary>
        /// True while the new column is within columnCount; otherwise the column is reset to 1 and
        /// false tells IncImageInfo to carry to the next key. A count of 0 or less makes every call
        /// wrap.
        /// </summary>
        internal bool IncColumn(ImageInfo info)
        {
            info.Column++;
            bool isBreak = info.Column <= columnCount;
            if (!isBreak)
                info.Column = 1;

            return isBreak;
        }
        /// <summary>
        /// Same carry rule as IncColumn, checked against rowCount.
        /// </summary>
        internal bool IncRow(ImageInfo info)
        {
            info.Row++;
            bool isBreak = info.Row <= rowCount;
            if (!isBreak)
                info.Row = 1;

            return isBreak;
        }
        /// <summary>
        /// Same carry rule, checked against timepointCount.
        /// </summary>
        internal bool IncTimepoint(ImageInfo info)
        {
            info.TimePoint++;
            bool isBreak = info.TimePoint <= timepointCount;
            if (!isBreak)
                info.TimePoint = 1;

            return isBreak;
        }
        /// <summary>
        /// Same carry rule, checked against fieldCount.
        /// </summary>
        internal bool IncField(ImageInfo info)
        {
            info.FieldIndex++;
            bool isBreak = info.FieldIndex <= fieldCount;
            if (!isBreak)
                info.FieldIndex = 1;

            return isBreak;

        }
        /// <summary>
        /// Same carry rule, checked against zCount.
        /// </summary>
        internal bool IncZ(ImageInfo info)
        {
            info.ZIndex++;
            bool isBreak = info.ZIndex <= zCount;
            if (!isBreak)
                info.ZIndex = 1;

            return isBreak;
        }
        /// <summary>
        /// Same carry rule, checked against chCount.
        /// </summary>
        internal bool IncCh(ImageInfo info)
        {
            info.Ch++;
            bool isBreak = info.Ch <= chCount;
            if (!isBreak)
                info.Ch = 1;

            return isBreak;
        }
    }
}
