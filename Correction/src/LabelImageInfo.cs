/*
 * Describes one label image: its path, size and threshold, plus three parallel lists of detected
 * regions (center points, minimal bounding rectangles and contours) and three matching lists of
 * regions removed from use. The region lists start null and are expected to be assigned together,
 * while the removed lists start empty. RemoveAreaCenter moves entries from the first group to the
 * second by position, and LabelCount reports how many regions remain in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Correction
{
    /// <summary>
    /// ラベル情報が格納された画像のパスを表すクラス
    /// </summary>
    public class LabelImageInfo
    {
        #region フィールド
        /// <summary>
        /// 画像のパス
        /// </summary>
        private string path;
        /// <summary>
        /// 画像データの幅
        /// </summary>
        private int width;
        /// <summary>
        /// 画像データの高さ
        /// </summary>
        private int height;
        /// <summary>
        /// 閾値。(Max - Min) * 0.95 + Min で求める。
        /// </summary>
        private double threshold;
        /// <summary>
        /// 中心点のリスト
        /// </summary>
        private List<AreaCenter> areaCenterList;
        /// <summary>
        /// 最小外接長方形のリスト
        /// </summary>
        private List<Rect> minRectList;
        /// <summary>
        /// 輪郭のリスト
        /// </summary>
        private List<List<Point>> contourList;
        /// <summary>
        /// 除外された中心点のリスト
        /// </summary>
        private List<AreaCenter> removeAreaCenterList = new List<AreaCenter>();
        /// <summary>
        /// 除外された最小外接長方形のリスト
        /// </summary>
        private List<Rect> removeMinRectList = new List<Rect>();
        /// <summary>
        /// 除外された輪郭のリスト
        /// </summary>
        private List<List<Point>> removeContourList = new List<List<Point>>();
        #endregion

        #region プロパティ

        /// <summary>
        /// 画像のパス。
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// ラベル画像の幅。
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// ラベル画像の高さ。
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        /// <summary>
        /// 閾値。
        /// </summary>
        public double Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }

        #region 解析データ
        /// <summary>
        /// 中心点のリスト
        /// </summary>
        /// <remarks>補正/復元時には使われない</remarks>
        public List<AreaCenter> AreaCenterList
        {
            get { return areaCenterList; }
            set { areaCenterList = value; }
        }

        /// <summary>
        /// 除外された中心点のリスト
        /// </summary>
        public List<AreaCenter> RemoveAreaCenterList
        {
            get { return removeAreaCenterList; }
            set { removeAreaCenterList = value; }
        }

        /// <summary>
        /// 最小外接長方形のリスト
        /// </summary>
        /// <remarks>補正/復元時には使われない</remarks>
        public List<Rect> MinRectList
        {
            get { return minRectList; }
            set { minRectList = value; }
        }

        /// <summary>
        /// 除外された最小外接長方形のリスト
        /// </summary>
        public List<Rect> RemoveMinRectList
        {
            get { return removeMinRectList; }
            set { removeMinRectList = value; }
        }

        /// <summary>
        /// 輪郭のリスト
        /// </summary>
        /// <remarks>補正/復元時には使われない</remarks>
        public List<List<Point>> ContourList
        {
            get { return contourList; }
            set { contourList = value; }
        }

        /// <summary>
        /// 除外された輪郭のリスト
        /// </summary>
        public List<List<Point>> RemoveContourList
        {
            get { return removeContourList; }
            set { removeContourList = value; }
        }
        #endregion
        /// <summary>
        /// ラベル数
        /// </summary>
        public int LabelCount
        {
            get
            {
                // A null list counts as zero labels, so this can be read before the region lists
                // are filled.
                if (areaCenterList != null)
                {
                    return areaCenterList.Count; 
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ラベル情報のうち除外するもの
        /// </summary>
        public void RemoveAreaCenter(List<int> removeIndexList)
        {
            // Kept entries go into fresh lists that replace the old ones only after the loop, so
            // position i keeps referring to the same region while the loop runs.
            List<AreaCenter> workAreaCenterList = new List<AreaCenter>();
            List<Rect> workMinRectList = new List<Rect>();
            List<List<Point>> workContourList = new List<List<Point>>();

            // minRectList and contourList are indexed at the same position as areaCenterList, so
            // all three must be non-null and at least as long as areaCenterList, or an exception
            // is thrown.
            for (int i = 0; i < areaCenterList.Count; i++)
            {
                //除外指示のあった花火については、除外リスト（UIのリストの香合と一致させる）に格納する。
                if (removeIndexList.Contains(i + 1))
                {
                    removeAreaCenterList.Add(areaCenterList[i]);
                    removeMinRectList.Add(minRectList[i]);
                    removeContourList.Add(contourList[i]);
                }
                else     //除外指示に対応する花火以外を使用対象とする。
                {
                    workAreaCenterList.Add(areaCenterList[i]);
                    workMinRectList.Add(minRectList[i]);
                    workContourList.Add(contourList[i]);
                }
            }
            //使用対象とするラベル情報のみ格納
            areaCenterList = workAreaCenterList;
            minRectList = workMinRectList;
            contourList = workContourList;
        }
        #endregion
    }
}
