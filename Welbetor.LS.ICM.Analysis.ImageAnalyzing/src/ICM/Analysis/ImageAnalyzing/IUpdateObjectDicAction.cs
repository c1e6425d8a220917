/*
 * A pipeline step that reads and writes entries in a shared object dictionary passed by reference.
 */
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public interface IUpdateObjectDicAction
    {
        void Execution(ref Dictionary<string, object> objectDic);
    }
}
