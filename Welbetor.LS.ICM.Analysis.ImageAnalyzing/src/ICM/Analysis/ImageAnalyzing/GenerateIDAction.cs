/*
 * Reserves consecutive unique and object ID ranges for the objects in one dictionary entry.
 * Execution counts the objects at ObjectKey. It asks UIDGenerator, and the generator stored under
 * "OIDGENERATOR" plus ObjectName, for a block of that size. It then adds the ID arrays under "UID"
 * and "OID" plus ObjectName, where UpdateTreeIDAction reads them.
 */
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Util;
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    internal class GenerateIDAction : IImageProcessorAction
    {
        private Delegate function;
        public Delegate Function
        {
            get
            {
                return this.function;
            }
            set
            {
                this.function = value;
            }
        }

        private IDGenerator uidGenerator;

        public IDGenerator UIDGenerator
        {
            get
            {
                return uidGenerator;
            }
            set
            {
                this.uidGenerator = value;
            }
        }

        private string objectKey;
        public string ObjectKey
        {
            get
            {
                return this.objectKey;
            }
            set
            {
                this.objectKey = value;
            }
        }
        private string objectName;
        public string ObjectName
        {
            get
            {
                return this.objectName;
            }
            set
            {
                this.objectName = value;
            }
        }
        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            if (this.function == null)
            {
                throw new Exception("Set Function Property");
            }
            object instance = objectDic[this.objectKey];

            uint ct = 0;
            // For image data the count comes from the Function delegate. For LinkTrees it is the
            // number of link trees. Any other entry type leaves the count at 0, which yields empty
            // arrays.
            if (instance is IImageData)
            {
               // The delegate's result must be a boxed int, since unboxing to another type throws.
               ct = (uint)(int)this.function.DynamicInvoke(instance);
            }
            else if (instance is LinkTrees)
            {
                ct = (uint)(instance as LinkTrees).TreeFromLinkIIDDic.Keys.Count;
            }
            
            IDGenerator oidGenerator = objectDic["OIDGENERATOR" + objectName] as IDGenerator;
            // The value returned by Create is used as the first ID of a block of ct values, e.g.
            // u=100 and ct=3 gives UIDs 100, 101, 102.
            int u = uidGenerator.Create(ct);
            int o = oidGenerator.Create(ct);
            int[] uIDs = new int[ct];
            int[] oIDs = new int[ct];
            for (long i = 0; i < ct; i++)
            {
                uIDs[i] = u + (int)i;
                oIDs[i] = o + (int)i;
            }
            // Add throws if the keys already exist, so this runs once per object name for a given
            // dictionary.
            objectDic.Add("UID" + objectName, uIDs);
            objectDic.Add("OID" + objectName, oIDs);
        }
        public override string ToString()
        {
            return "GenerateIDAction Target:" + objectName + ", Key:" + objectKey;
        }
    }
}
