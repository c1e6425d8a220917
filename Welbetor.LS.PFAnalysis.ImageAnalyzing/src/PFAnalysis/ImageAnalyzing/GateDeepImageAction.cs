/*
 * Classifies objects with a deep-learning engine as one step that updates the shared object
 * dictionary. Execution collects the gate label images, the LinkTrees for the source, the labeling
 * array and the channel images. DeepLearningMethod then builds a combined label image with
 * bounding rectangles, and the engine runs over them. The label image is disposed, and the
 * per-label results are copied back into the dictionary. DstName maps output label numbers to keys
 * for long arrays, and DstScoreName maps them to keys for float score arrays.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class GateDeepImageAction : IUpdateObjectDicAction
    {
        protected ImageProcessor imageProcessor;

        public ImageProcessor ImageProcessor
        {
            get { return imageProcessor; }
            set { imageProcessor = value; }
        }

        //--LabelingData
        protected string srcName;

        public string SrcName
        {
            get { return srcName; }
            set { srcName = value; }
        }

        //--OriginalData
        protected string oriName;

        public string OriName
        {
            get { return oriName; }
            set { oriName = value; }
        }

        //--Source Name
        private string sourceName;

        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        //--Input Channel Names
        protected List<string> inputChannelName;

        /// <summary>
        /// Channel images are passed to the engine in the order of this list.
        /// </summary>
        public List<string> InputChannelName
        {
            get { return inputChannelName; }
            set { inputChannelName = value; }
        }

        //--Input Label Names
        protected List<string> inputLabelName;

        public List<string> InputLabelName
        {
            get { return inputLabelName; }
            set { inputLabelName = value; }
        }

        //--Engine
        protected DeepLearningEngine engine;

        public DeepLearningEngine Engine
        {
            get { return engine; }
            set { engine = value; }
        }

        //--ParameterKey
        protected string parameterKey;

        /// <summary>
        /// Passed to DeepImageGate along with the engine to choose its parameters.
        /// </summary>
        public string ParameterKey
        {
            get { return parameterKey; }
            set { parameterKey = value; }
        }

        //--OutputLabelCount
        protected int outputLabelCount;

        public int OutputLabelCount
        {
            get { return outputLabelCount; }
            set { outputLabelCount = value; }
        }

        //--Object Size
        protected int objectSize;

        /// <summary>
        /// Passed to DeepImageGate together with OutputLabelCount.
        /// </summary>
        public int ObjectSize
        {
            get { return objectSize; }
            set { objectSize = value; }
        }

        //Output
        protected Dictionary<int, string> dstName;

        public Dictionary<int, string> DstName
        {
            get { return dstName; }
            set { dstName = value; }
        }

        //Outputスコア
        protected Dictionary<int, string> dstScoreName;

        public Dictionary<int, string> DstScoreName
        {
            get { return dstScoreName; }
            set { dstScoreName = value; }
        }

        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            //入力作成
            Dictionary<string, IImageData> gateLabelImageDic = new Dictionary<string, IImageData>();
            foreach (string gateLabelName in inputLabelName)
            {
                // "as" yields null for a non-image entry, and Add throws ArgumentException on a
                // duplicate name in InputLabelName.
                gateLabelImageDic.Add(gateLabelName, objectDic[gateLabelName] as IImageData);
            }
            //LinkTree
            LinkTrees linkTrees = objectDic["LinkTrees" + sourceName] as LinkTrees;
            //ラベリングデータ
            long[] srcLabelFeatureArray = (long[])objectDic[srcName];
            //Imgデータ
            List<IImageData> srcImageList = new List<IImageData>();
            foreach (string channelName in inputChannelName)
            {
                srcImageList.Add(objectDic[channelName] as IImageData);
            }

            // Both are empty here and are filled by DeepImageGate, keyed by output label number.
            Dictionary<int, long[]> input1 = new Dictionary<int, long[]>();
            Dictionary<int, float[]> input2 = new Dictionary<int, float[]>();

            Dictionary<int, long> labelIDDic;
            // labelIDDic is produced by this call and passed on to DeepImageGate, so the two calls
            // must stay in this order.
            var t = DeepLearningMethod.CreateGateLabelImageAndMinRect(imageProcessor, gateLabelImageDic, linkTrees, srcLabelFeatureArray, out labelIDDic);
            DeepLearningMethod.DeepImageGate(srcImageList, t.Item1, t.Item2, input1, input2, this.engine, parameterKey, this.objectSize, this.outputLabelCount, labelIDDic);
            ((IDisposable)t.Item1).Dispose();

            // Each key in DstName and DstScoreName must have been filled by DeepImageGate, or the
            // lookup throws KeyNotFoundException; the indexer replaces any earlier value under the
            // same key.
            foreach (var kv in this.dstName)
            {
                objectDic[kv.Value] = input1[kv.Key];
            }
            foreach (var kv in this.dstScoreName)
            {
                objectDic[kv.Value] = input2[kv.Key];
            }
        }

        public override string ToString()
        {
            // Only DstName keys are listed, each followed by a comma, so engine type E with
            // outputs A and B gives "Imaging:E Output:A, B, ".
            string engineName = this.engine != null ? this.engine.GetType().Name : "";
            string dsts = "";
            if (this.dstName.Count > 0)
            {
                foreach (string s in this.dstName.Values)
                {
                    dsts += s + ", ";
                }

            }
            return "Imaging:" + engineName + " Output:" + dsts;
        }
    }
}
