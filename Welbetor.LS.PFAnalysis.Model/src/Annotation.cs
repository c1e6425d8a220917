/*
 * Describes the training annotation for one image. It holds pixel dimensions and an average object
 * size, optional paths to a segmentation, label and weight map, and an optional rectangular ROI.
 * It also holds lists of label, image source and object info entries. Load reads a file through
 * PFSchemaUtil and GetInstance, starting from GenDefault so members absent in the XML keep their
 * defaults. Save may first recompute AverageObjectPixelSize from the object bounding boxes, then
 * writes GetElement. GetElement and SetValuesFromXElement use the same names and must change
 * together, and Clone rebuilds all three lists item by item.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// アノテーション
    /// </summary>
    [Serializable]
    public class Annotation : ICloneable
    {

        /// <summary>
        /// 構造バージョン(初版の固定値)
        /// </summary>
        private const string Struct_Version = "1.0";

        /// <summary>
        /// 現行版バージョン
        /// </summary>
        private const string Current_Version = "1.0";

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "Annotation";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "Annotation.xml";

        /// <summary>
        /// オブジェクトのデフォルトサイズ
        /// </summary>
        public const int DefaultObjectSize = 20;

        /// <summary>
        /// 境界オブジェクトのデフォルトサイズ
        /// </summary>
        public const int DefaultBoundaryObjectSize = 5;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Annotation()
        {
            // Every new instance, including the one GetInstance fills, starts with the current
            // struct version; a read then replaces it with whatever the file holds.
            StructVersion = Current_Version;
        }

        /// <summary>
        /// 構造バージョン
        /// </summary>
        private string structVersion;

        /// <summary>
        /// 画素の横幅
        /// </summary>
        private int pixelWidth;

        /// <summary>
        /// 画素の縦幅
        /// </summary>
        private int pixelHeight;

        /// <summary>
        /// オブジェクトの平均画素サイズ、学習用セグメンテーション作成時のオブジェクトサイズ決定に使用する
        /// </summary>
        private decimal averageObjectPixelSize = DefaultObjectSize;

        /// <summary>
        /// 学習用セグメンテーション作成用の元データリスト
        /// </summary>
        private TrainImageSourceList trainImageSourceList = new TrainImageSourceList();

        /// <summary>
        /// 直接参照する学習用の教師信号のパス
        /// </summary>
        private string segmentationPath;

        /// <summary>
        /// 学習用教師信号作成用のラベルパス
        /// </summary>
        private string labelPath;

        /// <summary>
        /// 直接参照する学習用の重み付けマップのパス
        /// </summary>
        private string weightMapPath;

        /// <summary>
        /// ROIのX座標
        /// </summary>
        private int? roiX;

        /// <summary>
        /// ROIのY座標
        /// </summary>
        private int? roiY;

        /// <summary>
        /// ROIの幅
        /// </summary>
        private int? roiWidth;

        /// <summary>
        /// ROIの高さ
        /// </summary>
        private int? roiHeight;

        /// <summary>
        /// 学習用ラベル
        /// </summary>
        private TrainLabelList trainLabelList;

        /// <summary>
        /// 学習用オブジェクト情報
        /// </summary>
        private TrainObjectInfoList trainObjectInfoList = new TrainObjectInfoList();

        /// <summary>
        /// ROIを取得します。
        /// </summary>
        /// <returns></returns>
        public Rect GetROI()
        {
            // The four ROI values are read through their nullable properties and count as a region
            // only together.
            var x = RoiX;
            var y = RoiY;
            var w = RoiWidth;
            var h = RoiHeight;

            // If any of the four is unset the result is Rect.Empty. For example, RoiX 10, RoiY 5,
            // RoiWidth 100 and an unset RoiHeight give Rect.Empty, not a zero-height rectangle.
            if (x.HasValue && y.HasValue && w.HasValue && h.HasValue)
            {
                // A negative width or height makes the Rect constructor throw ArgumentException.
                return new Rect(x.Value, y.Value, w.Value, h.Value);
            }
            return Rect.Empty;
        }

        /// <summary>
        /// Idリストを取得します
        /// </summary>
        /// <returns></returns>
        public HashSet<long> GetObjectIDs()
        {
            // The set collapses duplicate IDs, so its count can be lower than the number of object
            // infos; an empty object list gives an empty set.
            HashSet<long> ans = new HashSet<long>();
            // Each item's ID is nullable and is read with .Value, so every object info must have
            // its ID set before this call.
            TrainObjectInfoList.ForEach(item => ans.Add(item.ID.Value));
            return ans;
        }

        /// <summary>
        /// 構造バージョン
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        /// <summary>
        /// 画素の横幅
        /// </summary>
        public int PixelWidth
        {
            get { return pixelWidth; }
            set { pixelWidth = value; }
        }

        /// <summary>
        /// 画素の縦幅
        /// </summary>
        public int PixelHeight
        {
            get { return pixelHeight; }
            set { pixelHeight = value; }
        }

        /// <summary>
        /// オブジェクトの平均画素サイズ、学習用セグメンテーション作成時のオブジェクトサイズ決定に使用する
        /// </summary>
        public decimal AverageObjectPixelSize
        {
            get { return averageObjectPixelSize; }
            set { averageObjectPixelSize = value; }
        }

        /// <summary>
        /// 直接参照する学習用の教師信号のパス
        /// </summary>
        public string SegmentationPath
        {
            get { return segmentationPath; }
            set { segmentationPath = value; }
        }

        /// <summary>
        /// 学習用教師信号作成用のラベルパス
        /// </summary>
        public string LabelPath
        {
            get { return labelPath; }
            set { labelPath = value; }
        }

        /// <summary>
        /// 直接参照する学習用の重み付けマップのパス
        /// </summary>
        public string WeightMapPath
        {
            get { return weightMapPath; }
            set { weightMapPath = value; }
        }

        /// <summary>
        /// ROIのX座標
        /// </summary>
        public int? RoiX
        {
            get { return roiX; }
            set { roiX = value; }
        }

        /// <summary>
        /// ROIのY座標
        /// </summary>
        public int? RoiY
        {
            get { return roiY; }
            set { roiY = value; }
        }

        /// <summary>
        /// ROIの幅
        /// </summary>
        public int? RoiWidth
        {
            get { return roiWidth; }
            set { roiWidth = value; }
        }

        /// <summary>
        /// ROIの高さ
        /// </summary>
        public int? RoiHeight
        {
            get { return roiHeight; }
            set { roiHeight = value; }
        }

        /// <summary>
        /// 学習用ラベル
        /// </summary>
        public TrainLabelList TrainLabelList
        {
            get { return trainLabelList; }
            set { trainLabelList = value; }
        }

        /// <summary>
        /// 学習用セグメンテーション作成用の元データリスト
        /// </summary>
        public TrainImageSourceList TrainImageSourceList
        {
            get { return trainImageSourceList; }
            set { trainImageSourceList = value; }
        }

        /// <summary>
        /// Object info entries whose IDs GetObjectIDs collects and whose bounding boxes Save
        /// averages. Save, GetElement and Clone use this list without a null check, so it must not
        /// be null.
        /// </summary>
        public TrainObjectInfoList TrainObjectInfoList
        {
            get { return trainObjectInfoList; }
            set { trainObjectInfoList = value; }
        }

        /// <summary>
        /// ファイルを読み込みます
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>読み込んだオブジェクト</returns>
        public static Annotation Load(string path)
        {
            // The second argument is passed as true to PFSchemaUtil.Load. No exception is caught
            // here, so a failure in loading or in a required field reaches the caller.
            return GetInstance(PFSchemaUtil.Load(path, true));
        }

        /// <summary>
        /// ファイルに保存します
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="isAutoCalcAverageObjectSize">オブジェクトの平均画素サイズの自動計算フラグ</param>
        public void Save(string path, bool isAutoCalcAverageObjectSize = true)
        {
            // The average is recomputed only when asked and when there is at least one object,
            // which also keeps the division below away from zero. Otherwise the stored value, 20
            // for a new instance, is written as it is.
            if (isAutoCalcAverageObjectSize && TrainObjectInfoList.Count != 0)
            {
                double averageObjectSize = 0;
                foreach (var item in TrainObjectInfoList)
                {
                    // This value is the box width along X; the next line holds the height along Y.
                    double minWH = item.MaxX - item.MinX;
                    double maxWH = item.MaxY - item.MinY;
                    averageObjectSize += (minWH + maxWH) / 2;
                }
                // Each object adds the mean of its width and height.
                averageObjectSize /= TrainObjectInfoList.Count;
                // The cast truncates toward zero. Boxes of 10 by 14 and 20 by 30 give means of 12
                // and 25, an average of 18.5, and a stored size of 18.
                AverageObjectPixelSize = (int)averageObjectSize;
            }

            // The recomputed size is written into this object before the element is built, so Save
            // changes the object as well as the file.
            PFSchemaUtil.Save(path, GetElement(), null);
        }

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>インスタンス</returns>
        public static Annotation GetInstance(XElement element)
        {
            // GenDefault supplies the starting values, so optional members missing from the XML
            // keep them: no paths, no ROI and a null TrainLabelList. A missing PixelWidth,
            // PixelHeight or AverageObjectPixelSize attribute makes its non-nullable cast throw.
            var instance = GenDefault();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 要素を取得します。
        /// </summary>
        /// <returns>要素</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;

            // All names are qualified with PFSchemaUtil.NS, matching the reads in
            // SetValuesFromXElement.
            var element = new XElement(ns + Element_Name);

            // 構造バージョン
            element.SetAttributeValue(ns + "StructVersion", StructVersion);

            // 画素の横幅
            element.SetAttributeValue(ns + "PixelWidth", PixelWidth);

            // 画素の縦幅
            element.SetAttributeValue(ns + "PixelHeight", PixelHeight);

            // オブジェクトの平均画素サイズ
            element.SetAttributeValue(ns + "AverageObjectPixelSize", AverageObjectPixelSize);

            // 設定のみで、初期なしのためnullチェック
            // 直接参照する学習用の教師信号のパス
            if (SegmentationPath != null)
            {
                // Each optional path and ROI value is written only when set, so reading the saved
                // file leaves the matching property at its unset value.
                element.SetAttributeValue(ns + "SegmentationPath", SegmentationPath);
            }
            // 学習用教師信号作成用のラベルパス
            if (LabelPath != null)
            {
                element.SetAttributeValue(ns + "LabelPath", LabelPath);
            }
            // 直接参照する重み付けマップのパス
            if (WeightMapPath != null)
            {
                element.SetAttributeValue(ns + "WeightMapPath", WeightMapPath);
            }
            // ROIのX座標
            if (RoiX.HasValue)
            {
                element.SetAttributeValue(ns + "RoiX", RoiX);
            }
            // ROIのY座標
            if (RoiY.HasValue)
            {
                element.SetAttributeValue(ns + "RoiY", RoiY);
            }
            // ROIの幅
            if (RoiWidth.HasValue)
            {
                element.SetAttributeValue(ns + "RoiWidth", RoiWidth);
            }
            // ROIの高さ
            if (RoiHeight.HasValue)
            {
                element.SetAttributeValue(ns + "RoiHeight", RoiHeight);
            }

            // 学習用ラベル
            if (TrainLabelList != null)
            {
                // The label list is nested only when present; the other two lists are always
                // written and so must not be null.
                element.Add(TrainLabelList.GetElement());
            }

            // 学習用セグメンテーション作成用の元データリスト
            element.Add(TrainImageSourceList.GetElement());

            // 学習用オブジェクト情報
            element.Add(TrainObjectInfoList.GetElement());

            return element;
        }

        /// <summary>
        /// 要素より値を代入します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // 構造バージョン(必須)
            StructVersion = (string)element.Attribute(ns + "StructVersion");

            // 画素の横幅(必須)
            PixelWidth = (int)element.Attribute(ns + "PixelWidth");

            // 画素の縦幅(必須)
            PixelHeight = (int)element.Attribute(ns + "PixelHeight");

            // オブジェクトの平均画素サイズ(必須)
            AverageObjectPixelSize = (decimal)element.Attribute(ns + "AverageObjectPixelSize");

            // 直接参照する学習用の教師信号のパス
            var segmentationPath = element.Attribute(ns + "SegmentationPath");
            // Optional attributes are tested for presence before the cast, so a missing one leaves
            // the property as GenDefault set it.
            if (segmentationPath != null)
            {
                SegmentationPath = (string)segmentationPath;
            }

            // 学習用教師信号作成用のラベルパス
            var labelPath = element.Attribute(ns + "LabelPath");
            if (labelPath != null)
            {
                LabelPath = (string)labelPath;
            }

            // 直接参照する重み付けマップのパス
            var weightMapPath = element.Attribute(ns + "WeightMapPath");
            if (weightMapPath != null)
            {
                WeightMapPath = (string)weightMapPath;
            }

            // ROIのX座標
            var roix = element.Attribute(ns + "RoiX");
            // The non-nullable int cast runs only after the presence check; a value that is not an
            // integer throws FormatException.
            if (roix != null)
            {
                RoiX = (int)roix;
            }
            // ROIのY座標
            var roiy = element.Attribute(ns + "RoiY");
            if (roiy != null)
            {
                RoiY = (int)roiy;
            }
            // ROIの幅
            var roiw = element.Attribute(ns + "RoiWidth");
            if (roiw != null)
            {
                RoiWidth = (int)roiw;
            }
            // ROIの高さ
            var roih = element.Attribute(ns + "RoiHeight");
            if (roih != null)
            {
                RoiHeight = (int)roih;
            }

            // 学習用ラベル
            var elemLabelList = element.Element(ns + nameof(TrainLabelList));
            if (elemLabelList != null)
            {
                // Inside this class TrainLabelList names both the property and the type. The
                // static GetInstance call binds to the type, and its result is stored through the
                // property, as on the two required list reads below.
                TrainLabelList = TrainLabelList.GetInstance(elemLabelList);
            }

            // 学習用セグメンテーション作成用の元データリスト(必須)
            TrainImageSourceList = TrainImageSourceList.GetInstance(element.Element(ns + "TrainImageSourceList"));

            // 学習用オブジェクト情報(必須)
            TrainObjectInfoList = TrainObjectInfoList.GetInstance(element.Element(ns + "TrainObjectInfoList"));
        }

        /// <summary>
        /// デフォルトインスタンスを生成します
        /// </summary>
        /// <returns>デフォルトインスタンス</returns>
        public static Annotation GenDefault()
        {
            var instance = new Annotation();
            // This is the same value the constructor assigns, so a default instance reports the
            // current struct version.
            instance.StructVersion = Current_Version;
            return instance;
        }

        public object Clone()
        {
            // MemberwiseClone copies the numbers, nullable ROI values and path strings. The three
            // lists are then rebuilt so that the copy owns its own list objects.
            var clone = this.MemberwiseClone() as Annotation;
            if (TrainLabelList != null)
            {
                // A null label list stays null in the copy; otherwise each label is cloned into a
                // new list.
                clone.TrainLabelList = new TrainLabelList();
                foreach (var item in TrainLabelList)
                {
                    clone.TrainLabelList.Add(item.Clone() as TrainLabel);
                }
            }
            // The image source and object info lists are rebuilt unconditionally, so both must be
            // non-null in the source.
            clone.TrainImageSourceList = new TrainImageSourceList();
            foreach (var item in TrainImageSourceList)
            {
                clone.TrainImageSourceList.Add(item.Clone() as TrainImageSource);
            }
            clone.TrainObjectInfoList = new TrainObjectInfoList();
            foreach (var item in TrainObjectInfoList)
            {
                clone.TrainObjectInfoList.Add(item.Clone() as TrainObjectInfo);
            }
            return clone;
        }
    }
}
