/*
 * Gate settings that can be cloned, compared for equality, and written to or read from XML, with
 * an optional lightDataMode flag in both directions.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model
{
    public interface IGateParameter : ICloneable, IEquatable<IGateParameter>
    {
        GraphParameter GraphParameter { get; set; }
        XElement GetElement(bool lightDataMode = false); // 【ライトデータ設定】
        void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false); // 【ライトデータ設定】
    }
}
