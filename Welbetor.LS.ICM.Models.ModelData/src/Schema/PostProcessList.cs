using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 測定プロトコルの後処理リスト
    /// </summary>
    [Serializable]
    public class PostProcessList : List<PostProcess>
    {
        /// <summary>
        /// 指定した型の後処理を取得する
        /// </summary>
        public IEnumerable<PostProcess> GetPostProcess(Type type)
        {
            // Subclasses match too, so asking for CellPathfinderPostProcess also yields
            // CellSearchPostProcess entries. The result is evaluated lazily against the current
            // list.
            return this.Where(process => process != null && type.IsInstanceOfType(process));
        }
    }
}
