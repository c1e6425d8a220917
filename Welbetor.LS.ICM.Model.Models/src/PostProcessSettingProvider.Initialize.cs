using System;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// InitializePostProcess, which PostProcessSettingProvider.cs calls; no part holds it. Written
    /// from that caller.
    /// </summary>
    public partial class PostProcessSettingProvider
    {
        /// <summary>
        /// The step of exactly type T in the protocol's list. When there is none and
        /// createDefaultPostProcess is set, a default step is made and put at position index (or
        /// at the end of a shorter list). Returns null when there is no step and none is made.
        /// </summary>
        private T InitializePostProcess<T>(bool createDefaultPostProcess, int index) where T : PostProcess
        {
            T postProcess = PostProcessList?.FirstOrDefault(item => item != null && item.GetType() == typeof(T)) as T;
            if (postProcess == null && createDefaultPostProcess && PostProcessList != null)
            {
                postProcess = PostProcess.GenDefault(typeof(T)) as T;
                if (postProcess != null)
                {
                    PostProcessList.Insert(Math.Min(index, PostProcessList.Count), postProcess);
                }
            }
            return postProcess;
        }
    }
}
