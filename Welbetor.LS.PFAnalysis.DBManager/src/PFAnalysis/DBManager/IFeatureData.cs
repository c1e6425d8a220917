/*
 * Declares an interface whose implementers expose their values as a settable dictionary from
 * string keys to objects.
 */
using Welbetor.LS.PFAnalysis.ModelCommon.CommonInfo;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    public interface IFeatureData
    {
        Dictionary<string, object> DataDic { get; set; }
    }
}
