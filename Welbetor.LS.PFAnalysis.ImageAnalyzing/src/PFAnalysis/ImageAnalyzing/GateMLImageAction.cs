/*
 * Classifies objects from images plus object centroids, reusing the classifier, labeling keys and
 * outputs of the feature action. Execution reads the images named in listName and computes X, Y
 * and Z centroids from the link image through three delegates. It reorders each axis with
 * linkedSort using the LinkTrees for the source. The labeling array, original array, images and
 * centroids then go to the classifier as one tuple. Outputs are written back through DstName, and
 * ToString and Dispose are inherited.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class GateMLImageAction : GateMLFeatureAction, IDisposable
    {
        //--Link用
        protected string linkName;

        //Link用の割り当て
        private string sourceName;

        /// <summary>
        /// Key of the image the centroids are computed from; it is also passed to linkedSort.
        /// </summary>
        public string LinkName
        {
            get { return linkName; }
            set { linkName = value; }
        }

        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        //内部マスクに対するCentroid
        private Func<IImageData, double[]> getCentroidX;

        /// <summary>
        /// All three centroid delegates and LinkedSort must be set before Execution, or invoking
        /// them throws NullReferenceException.
        /// </summary>
        public Func<IImageData, double[]> GetCentroidX
        {
            get { return getCentroidX; }
            set { getCentroidX = value; }
        }

        //内部マスクに対するCentroid
        private Func<IImageData, double[]> getCentroidY;

        public Func<IImageData, double[]> GetCentroidY
        {
            get { return getCentroidY; }
            set { getCentroidY = value; }
        }

        //内部マスクに対するCentroid
        private Func<IImageData, double[]> getCentroidZ;

        public Func<IImageData, double[]> GetCentroidZ
        {
            get { return getCentroidZ; }
            set { getCentroidZ = value; }
        }

        //Link毎に並び替えた値を返す
        private Func<LinkTrees, string, double[], double[]> linkedSort;

        public Func<LinkTrees, string, double[], double[]> LinkedSort
        {
            get { return linkedSort; }
            set { linkedSort = value; }
        }

        public override void Execution(ref Dictionary<string, object> objectDic)
        {
            //分類器が登録されていない場合は処理を実行できない
            if (mlClassifier == null) throw new Exception("Set MLClassifier Property");
            //入力作成
            List<IImageData> images = new List<IImageData>(listName.Count);
            for (int i = 0; i < listName.Count; i++)
            {
                images.Add((IImageData)objectDic[listName[i]]);
            }
            // "as" yields null when the entry is not an image or not a LinkTrees, and that null is
            // handed on to the delegates.
            IImageData linkImageData = objectDic[linkName] as IImageData;
            LinkTrees linkTrees = objectDic["LinkTrees" + sourceName] as LinkTrees;
            // Each axis is sorted with the same LinkTrees and linkName, so all three arrays share
            // one order and index i refers to the same object.
            double[] centroidX = linkedSort(linkTrees, linkName, getCentroidX(linkImageData));
            double[] centroidY = linkedSort(linkTrees, linkName, getCentroidY(linkImageData));
            double[] centroidZ = linkedSort(linkTrees, linkName, getCentroidZ(linkImageData));
            Tuple<double[], double[], double[]> centroids = new Tuple<double[], double[], double[]>(centroidX, centroidY, centroidZ);
            // The classifier receives a four-item tuple here instead of the base class's
            // three-item one, so it must accept this shape.
            Tuple<long[], long[], List<IImageData>, Tuple<double[], double[], double[]>> mlData = new Tuple<long[], long[], List<IImageData>, Tuple<double[], double[], double[]>>((long[])objectDic[srcName], (long[])objectDic[oriName], images, centroids);
            Dictionary<int, long[]> dstData = new Dictionary<int, long[]>();

            mlClassifier.Classify(mlData, dstData, -1, null);

            foreach (KeyValuePair<int, string> pair in dstName)
            {
                objectDic[pair.Value] = dstData[pair.Key];
            }
        }
    }
}
