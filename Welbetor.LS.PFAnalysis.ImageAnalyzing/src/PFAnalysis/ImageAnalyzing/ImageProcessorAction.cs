/*
 * Defines pipeline steps that each read from and write into one shared string-keyed object
 * dictionary through Execution. ImageConvertAction converts a single entry. ImageProcessorAction
 * maps dictionary entries and fixed values into a delegate's argument array, invokes it, and
 * copies the return value or arguments back under output names; ImageDataProcessAction adds
 * releasing of replaced images. GenerateIDAction writes "UID"+name and "OID"+name arrays, which
 * UpdateTreeIDAction later reads, so ID generation must run first for the same names. Key lists
 * must be filled before InputParameter is assigned, because its setter builds the copy actions
 * from them.
 */
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Region;
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.Utility;
namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class ImageConvertAction : IUpdateObjectDicAction
    {
        SourceImageInfo sourceImageInfo;
        public SourceImageInfo SourceImageInfo { get => sourceImageInfo; set => sourceImageInfo = value; }
        public ImageAnalyzingMethods ImageAnalyzer { get => imageAnalyzer; set => imageAnalyzer = value; }

        ImageAnalyzingMethods imageAnalyzer;
        string inputImageKey, outputImageKey;
        public string InputImageKey { get => inputImageKey; set => inputImageKey = value; }
        public string OutputImageKey { get => outputImageKey; set => outputImageKey = value; }

        /// <summary>
        /// All four properties must be set, and inputImageKey must already be in the dictionary, or
        /// the indexer throws KeyNotFoundException.
        /// </summary>
        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            if (sourceImageInfo == null) throw new Exception($"Set SourceImageInfo Property");
            if (imageAnalyzer == null) throw new Exception($"Set ImageAnalyzer Property");
            if (inputImageKey == null) throw new Exception($"Set InputImageKey Property");
            if (outputImageKey == null) throw new Exception($"Set OutputImageKey Property");
            // Conversion runs before the old output is released, so when the input and output keys
            // are equal the input is read before it is released.
            var output = sourceImageInfo.AnalysisImageConvertor.ConvertImage(imageAnalyzer, objectDic[inputImageKey], sourceImageInfo);
            // Only an IImageData value under the output key is released; any other old value is
            // simply overwritten.
            if (objectDic.ContainsKey(outputImageKey) && objectDic[outputImageKey] is IImageData)
            {
                imageAnalyzer.ImageProcessor.ReleaseIImageData((IImageData)objectDic[outputImageKey]);
            }
            objectDic[outputImageKey] = output;
        }

        public override string ToString()
        {
            return $"Convert:{sourceImageInfo.AnalysisImageConvertor.GetType().Name}";
        }
    }

    internal class ImageProcessorAction : IImageProcessorAction, IUpdateObjectDicAction
    {
        /// <summary>
        /// Index is a position in the delegate's argument array; for outputs, an Index equal to
        /// InputParameter.Length stands for the return value instead.
        /// </summary>
        protected class VariNameAndIndexParameter
        {
            public string VariName;
            public int Index;
        }

        protected List<VariNameAndIndexParameter> inputKeyList = new List<VariNameAndIndexParameter>();
        protected List<VariNameAndIndexParameter> outputKeyList = new List<VariNameAndIndexParameter>();

        protected Delegate function;
        protected object[] inputParameter;

        /// <summary>
        /// One entry per argument: it either passes the fixed InputParameter value through or looks
        /// the value up in the dictionary at execution time.
        /// </summary>
        protected Func<object, Dictionary<string, object>, object>[] inputCopyAction;
        protected Action<object, object[], Dictionary<string, object>>[] outputCopyAction;

        public Delegate Function { get => function; set => function = value; }
        /// <summary>
        /// Assigning this rebuilds both copy-action arrays from the current key lists, so keys
        /// added or renamed later take effect only when InputParameter is assigned again.
        /// </summary>
        public object[] InputParameter
        {
            get => inputParameter;
            set
            {
                inputParameter = value;
                CreateCopyAction();
            }
        }

        public Func<object, Dictionary<string, object>, object>[] InputCopyAction => inputCopyAction;
        public Action<object, object[], Dictionary<string, object>>[] OutputCopyAction => outputCopyAction;

        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            if (function == null) throw new Exception($"Set Function Property");
            if (inputParameter == null) throw new Exception($"Set InputParameter Property");



            object[] inputParam;
            inputParam = new object[inputParameter.Length];

            // inputCopyAction was sized from InputParameter when it was built, so the two lengths
            // match unless InputParameter's contents were replaced in place.
            for (int i = 0; i < inputCopyAction.Length; i++)
                inputParam[i] = inputCopyAction[i].Invoke(inputParameter[i], objectDic);

            // DynamicInvoke writes ref and out results back into inputParam, which lets output
            // actions read arguments after the call; exceptions from the delegate arrive wrapped
            // in TargetInvocationException.
            object returnParam = function.DynamicInvoke(inputParam);

            // With InputParameter of length 3, an output key ("mask", 3) stores the return value
            // and ("img", 1) stores inputParam[1] as left after the call.
            for (int i = 0; i < outputKeyList.Count; i++)
                outputCopyAction[i].Invoke(returnParam, inputParam, objectDic);

        }

        public override string ToString()
        {
            var fname = function != null && function.Method != null ? function.Method.Name : "";
            string outputName = "";
            if (outputKeyList.Count > 0)
            {
                outputName = outputKeyList[0].VariName;
                for (int i = 1; i < outputKeyList.Count; i++)
                    outputName += ", " + outputKeyList[i].VariName;
            }
            return $"Imaging:{fname} Output:{outputName}";
        }

        void CreateCopyAction()
        {
            CreateInputCopyAction();
            CreateOutputCopyAction();
        }

        /// <summary>
        /// Example: InputParameter {null, 5.0} with input key ("src", 0) gives arguments
        /// {objectDic["src"], 5.0}. An index outside the array throws IndexOutOfRangeException, and
        /// for a duplicate index the later key wins.
        /// </summary>
        void CreateInputCopyAction()
        {
            if (inputParameter == null) throw new Exception($"Set InputParameter Property");

            inputCopyAction = new Func<object, Dictionary<string, object>, object>[inputParameter.Length];
            for (int i = 0; i < inputParameter.Length; i++)
                inputCopyAction[i] = (input, objectDic) => input;

            foreach (var pair in inputKeyList)
            {
                var name = pair.VariName;
                var index = pair.Index;
                // Each closure captures its own name string, so a later OverwriteInputKeyListName
                // does not change the key it looks up.
                inputCopyAction[index] = (input, objectDic) => objectDic[name];
            }
        }

        /// <summary>
        /// Runs after CreateInputCopyAction, whose null check guarantees inputParameter is set when
        /// Length is read here.
        /// </summary>
        void CreateOutputCopyAction()
        {
            outputCopyAction = new Action<object, object[], Dictionary<string, object>>[outputKeyList.Count];
            for (int i = 0; i < outputKeyList.Count; i++)
            {
                var pair = outputKeyList[i];
                var name = pair.VariName;
                var index = pair.Index;
                // The choice between return value and argument is fixed here, at build time, not
                // at each execution.
                if (index == inputParameter.Length)
                {
                    outputCopyAction[i] = (returnParam, input, objectDic) => objectDic[name] = returnParam;
                }
                else
                {
                    outputCopyAction[i] = (returnParam, input, objectDic) => objectDic[name] = input[index];
                }


            }
        }

        /// <summary>
        /// Appends without checking for duplicates; it only affects execution once InputParameter
        /// is assigned afterwards.
        /// </summary>
        public void SetInputKeyList(string name, int index)
        {
            var param = new VariNameAndIndexParameter() { VariName = name, Index = index };
            inputKeyList.Add(param);
        }

        public void SetOutputKeyList(string name, int index)
        {
            var param = new VariNameAndIndexParameter() { VariName = name, Index = index };
            outputKeyList.Add(param);
        }

        public List<string> GetInputKeyListName()
        {
            var list = new List<string>();
            for (int i = 0; i < inputKeyList.Count; i++)
            {
                list.Add(inputKeyList[i].VariName);
            }
            return list;
        }
        public List<string> GetOutputKeyListName()
        {
            var list = new List<string>();
            for (int i = 0; i < outputKeyList.Count; i++)
            {
                list.Add(outputKeyList[i].VariName);
            }
            return list;
        }
        /// <summary>
        /// Only renames the stored entry; closures already built keep the old name until
        /// InputParameter is reassigned.
        /// </summary>
        public void OverwriteInputKeyListName(int i, string name)
        {
            inputKeyList[i].VariName = name;
        }
        public void OverwriteOutputKeyListName(int i, string name)
        {
            outputKeyList[i].VariName = name;
        }
    }

    internal class ImageDataProcessAction : ImageProcessorAction, IDisposable
    {
        protected Action<IImageData> imgProcessorReleaseImg;
        public Action<IImageData> ImgProcessorReleaseImg
        {
            get => imgProcessorReleaseImg;
            set => imgProcessorReleaseImg = value;
        }

        /// <summary>
        /// Same flow as the base Execution, except that before each output is written, an image
        /// already stored under that name is released.
        /// </summary>
        public override void Execution(ref Dictionary<string, object> objectDic)
        {
            if (function == null) throw new Exception($"Set Function Property");
            if (inputParameter == null) throw new Exception($"Set InputParameter Property");
            if (imgProcessorReleaseImg == null) throw new Exception($"Set ImgProcessorReleaseImg Property");

            object[] inputParam = new object[inputParameter.Length];

            for (int i = 0; i < inputCopyAction.Length; i++)
                inputParam[i] = inputCopyAction[i].Invoke(inputParameter[i], objectDic);

            object returnParam = function.DynamicInvoke(inputParam);

            for (int i = 0; i < outputKeyList.Count; i++)
            {
                var output = outputKeyList[i];
                var outputName = output.VariName;
                var index = output.Index;
                object prevOutputObject;
                // Repeats the choice made in CreateOutputCopyAction, so the reference comparison
                // below sees the object that is about to be stored.
                object newOutputObject = index == inputParameter.Length ? returnParam : inputParam[index];
                if (objectDic.TryGetValue(outputName, out prevOutputObject))
                {
                    if (prevOutputObject is IImageData && !ReferenceEquals(prevOutputObject, newOutputObject))
                    {
                        // Releases the old image before it is overwritten, unless the same image
                        // object is written back under that name.
                        imgProcessorReleaseImg((IImageData)prevOutputObject);
                    }
                }

                outputCopyAction[i].Invoke(returnParam, inputParam, objectDic);
            }
        }

        /// <summary>
        /// Disposes only the fixed values held in InputParameter, not values fetched from the
        /// dictionary; it throws if InputParameter was never set.
        /// </summary>
        void DisposeMethod()
        {
            foreach (var param in InputParameter)
            {
                if (param is IDisposable)
                    (param as IDisposable).Dispose();
            }
        }

        /// <summary>
        /// A no-op by default, so Dispose does nothing until SetDisposeAction has been called.
        /// </summary>
        Action disposeAction = () => { };
        public void Dispose()
        {
            disposeAction();
        }

        public void SetDisposeAction()
        {
            disposeAction = DisposeMethod;
        }
    }

    /// <summary>
    /// Stamps the trees in a LinkTrees entry and their linked nodes with the IDs that
    /// GenerateIDAction stored in the dictionary.
    /// </summary>
    internal class UpdateTreeIDAction : IUpdateObjectDicAction
    {
        private string objectKey;

        public string ObjectKey { get => objectKey; set => objectKey = value; }
        public string ObjectName { get => objectName; set => objectName = value; }

        private string objectName;
        private Dictionary<int, Action<INode>> setFeatureDataIndicesDic;
        public Dictionary<int, Action<INode>> SetFeatureDataIndicesDic { get => setFeatureDataIndicesDic; set => setFeatureDataIndicesDic = value; }

        /// <summary>
        /// Needs "UID"+tree name and "TrackingID"+tree name arrays in the dictionary. TreeIDDic is
        /// read by the keys 0..Count-1, so its keys must run consecutively from 0.
        /// </summary>
        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            var treeinfo = objectDic[objectKey] as LinkTrees;
            var ids = objectDic["UID" + treeinfo.TreeInfo.Name] as long[];
            var trackingids = objectDic["TrackingID" + treeinfo.TreeInfo.Name] as long[];
            for (int i = 0; i < treeinfo.TreeIDDic.Count; i++)
            {
                var tree = treeinfo.TreeIDDic[i];
                tree.UniqueID = ids[i];
                tree.FeatureDataID = ids[i];
                tree.TrackID = trackingids[i];
                // Add throws on a UID that is already present, so running this twice on the same
                // LinkTrees throws.
                treeinfo.TreeUIDDic.Add(tree.UniqueID, tree);
            }

            foreach (var info in treeinfo.LinkNodeInfoOfInfoKey.Values)
            {
                var linkName = info.LinkName;
                var nodePath = info.NodePath;
                var sourceObject = info.SourceObject;
                // The node's ObjectIndices are positions into the source object's UID array, so
                // index 2 maps to sourceIDs[2].
                var sourceIDs = objectDic["UID" + sourceObject] as long[];
                var dic = treeinfo.TreeFromNodeUIDDic[linkName];

                for (int i = 0; i < treeinfo.TreeIDDic.Count; i++)
                {
                    var tree = treeinfo.TreeIDDic[i];
                    var node = tree.GetNode(nodePath);
                    node.UniqueIndices.Clear();
                    foreach (int index in node.ObjectIndices)
                    {
                        node.UniqueIndices.Add(sourceIDs[index]);
                        // Throws if one source UID belongs to two trees under the same link name.
                        dic.Add(sourceIDs[index], tree);
                    }
                    // The entry keyed by info.Key decides how FeatureDataIndices is filled, for
                    // example with one of the two static methods below; a missing key throws.
                    setFeatureDataIndicesDic[info.Key](node);
                }
            }
        }
        /// <summary>
        /// Copies the node's own UniqueIndices, so the feature data indices equal the unique IDs
        /// set just before.
        /// </summary>
        internal static void SetFeatureDataIndicesFromUniqueIndices(INode node)
        {
            node.FeatureDataIndices.Clear();
            for (int i = 0; i < node.UniqueIndices.Count; i++)
                node.FeatureDataIndices.Add(node.UniqueIndices[i]);
        }

        /// <summary>
        /// Copies the parent's current list, so the parent must already be filled before this runs
        /// for the child.
        /// </summary>
        internal static void SetFeatureDataIndicesFromParent(INode node)
        {
            node.FeatureDataIndices.Clear();
            node.FeatureDataIndices.AddRange(node.Parent.FeatureDataIndices);
        }

        public override string ToString()
        {
            return $"UpdateTreeIDAction Key:{objectKey}";
        }
    }

    internal class GenerateIDAction : IImageProcessorAction, IUpdateObjectDicAction
    {
        private Delegate function;

        public Delegate Function { get => function; set => function = value; }
        public IDGenerator UIDGenerator { get => uidGenerator; set => uidGenerator = value; }

        private IDGenerator uidGenerator;
        private string objectKey;

        public string ObjectKey { get => objectKey; set => objectKey = value; }
        public string ObjectName { get => objectName; set => objectName = value; }

        private string objectName;

        /// <summary>
        /// Function must be set even for LinkTrees, where it is not called. Any other value type
        /// gives a count of 0 and writes empty arrays.
        /// </summary>
        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            if (function == null) throw new Exception($"Set Function Property");
            var obj = objectDic[objectKey];
            uint count = 0;
            if (obj is IImageData)
            {
                // The delegate must return a boxed int; unboxing any other type throws
                // InvalidCastException.
                count = (uint)(int)function.DynamicInvoke(new object[] { obj });
            }
            else if (obj is LinkTrees)
            {
                count = (uint)(obj as LinkTrees).TreeIDDic.Keys.Count;
            }
            // Example: if Create(3) returns 1000, UID becomes {1000, 1001, 1002} and OID becomes
            // {0, 1, 2}.
            var instanceNumber = uidGenerator.Create(count);
            var uids = new long[count];
            var oids = new int[count];
            for (int i = 0; i < (long)count; i++)
            {
                uids[i] = instanceNumber + i;
                oids[i] = i;
            }
            // Add throws if the key exists, so each objectName can be generated only once per
            // dictionary.
            objectDic.Add("UID" + objectName, uids);
            objectDic.Add("OID" + objectName, oids);
        }

        public override string ToString()
        {
            return $"GenerateIDAction Target:{objectName}, Key:{objectKey}";
        }
    }
}
