/*
 * Holds the outcome of one dark-image analysis: creation time, image size, the files used, a
 * result value, the overall mean and standard deviation, the lower and upper thresholds, per-image
 * mean and SD entries, three groups of pixel counts and a list of bad-pixel records. The classes
 * only store values, and whatever fills a report sets each property in turn. ImagesStatistics
 * carries four counters that start at zero. ImageInfo is a value type that pairs a file path with
 * that image's mean and SD.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Correction
{
    public class DarkImageReport
    {
        /// <summary>
        /// Created here, like the statistics objects and the other lists, so these properties on a
        /// new report return non-null objects unless a setter assigns null.
        /// </summary>
        DarkImageParameter parameter = new DarkImageParameter();
        /// <summary>
        /// Set from DateTime.Now, the local time when the report is constructed.
        /// </summary>
        DateTime createTime;
        int width, height;
        /// <summary>
        /// Unlike the other lists, this one starts null, so UseImageCount throws
        /// NullReferenceException until UseImageList is assigned.
        /// </summary>
        List<FileInfo> useImageList;
        DarkImageResult result;
        double average, sd, minThreshold, maxThreshold;
        List<ImageInfo> standerdImageList = new List<ImageInfo>();
        ImagesStatistics allBadPixelStatistics = new ImagesStatistics();
        ImagesStatistics staticPixelStatistics = new ImagesStatistics();
        ImagesStatistics dynamicPixelStatistics = new ImagesStatistics();
        List<PixelsInfo> badPixelInfo = new List<PixelsInfo>();

        public DarkImageReport()
        {
            createTime = DateTime.Now;
        }

        public DateTime CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public List<FileInfo> UseImageList
        {
            get { return useImageList; }
            set { useImageList = value; }
        }
        
        public int UseImageCount
        {
            get { return useImageList.Count; }
        }
        
        public DarkImageResult Result
        {
            get { return result; }
            set { result = value; }
        }
        
        public DarkImageParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }
        
        public double Average
        {
            get { return average; }
            set { average = value; }
        }
        
        public double SD
        {
            get { return sd; }
            set { sd = value; }
        }
        
        public List<ImageInfo> StanderdImageList
        {
            get { return standerdImageList; }
            set { standerdImageList = value; }
        }


        /// <summary>
        /// 集計に使った下閾値
        /// </summary>
        public double MinThreshold
        {
            get { return minThreshold; }
            set { minThreshold = value; }
        }

        /// <summary>
        /// 集計に使った上閾値
        /// </summary>
        public double MaxThreshold
        {
            get { return maxThreshold; }
            set { maxThreshold = value; }
        }

        /// <summary>
        /// 全不良画素の個数、下閾値オーバーの個数、上閾値オーバーの個数、結合処理併合の個数
        /// </summary>
        public ImagesStatistics AllBadPixelStatistics 
        { 
            get { return allBadPixelStatistics; }
            set { allBadPixelStatistics = value; }
        }

        /// <summary>
        /// 固定ノイズの個数、下閾値オーバーの個数、上閾値オーバーの個数、結合処理併合の個数
        /// </summary>
        public ImagesStatistics StaticPixelStatistics 
        { 
            get { return staticPixelStatistics; }
            set { staticPixelStatistics = value; }
        }

        /// <summary>
        /// 励起ノイズの個数、下閾値オーバーの個数、上閾値オーバーの個数、結合処理併合の個数
        /// </summary>
        public ImagesStatistics DynamicPixelStatistics 
        { 
            get { return dynamicPixelStatistics; }
            set { dynamicPixelStatistics = value; }
        }

        /// <summary>
        /// 不良画素情報リスト
        /// </summary>
        public List<PixelsInfo> BadPixelInfo 
        { 
            get { return badPixelInfo; }
            set { badPixelInfo = value; }
        }
    }

    public class ImagesStatistics
    {
        /// <summary>
        /// All four counters start at 0 and change only through their setters; nothing here keeps
        /// them consistent with one another.
        /// </summary>
        int badPixelCount, limitUnderCount, limitOverCount, combinationCount;
        /// <summary>
        /// 不良画素数
        /// </summary>
        public int BadPixelCount
        {
            get { return badPixelCount; }
            set { badPixelCount = value; }
        }

        /// <summary>
        /// 下閾値アンダーの個数
        /// </summary>
        public int LimitUnderCount
        {
            get { return limitUnderCount; }
            set { limitUnderCount = value; }
        }

        /// <summary>
        /// 上閾値オーバーの個数
        /// </summary>
        public int LimitOverCount
        {
            get { return limitOverCount; }
            set { limitOverCount = value; }
        }

        /// <summary>
        /// 結合処理での併合数
        /// </summary>
        public int CombinationCount
        {
            get { return combinationCount; }
            set { combinationCount = value; }
        }
    }

    /// <summary>
    /// An ImageInfo in a List is returned by copy because it is a struct. To change FilePath,
    /// Average or Sd on an element, read it, change the copy and store it back; setting a property
    /// directly through the list indexer does not compile.
    /// </summary>
    public struct ImageInfo
    {
        string filePath;
        double average, sd;

        public ImageInfo(string filePath, double average, double sd)
        {
            this.filePath = filePath;
            this.average = average;
            this.sd = sd;
        }

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public string FileName
        {
            // Derived from filePath on every read; for example, a path ending in dark_01.tif gives
            // dark_01.tif. A default ImageInfo has a null path, for which Path.GetFileName returns
            // null.
            get { return Path.GetFileName(filePath); }
        }

        public double Average
        {
            get { return average; }
            set { average = value; }
        }

        public double Sd
        {
            get { return sd; }
            set { sd = value; }
        }
    }
}
