/*
 * Describes one feature: its name, an optional group aggregation, a display caption, a data type
 * and optional decimal places. Only TargetObjectName and Caption are settable. The ToName and
 * ToCaption overloads take a link name to build the feature's string form.
 */
using System;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 特別に指定の無い限り、本型は完全に統一された存在とする。
    /// 確率演算時や集計時、キーや引数に使う場合は本型の String 表現にて行う事。 
    /// 基本的には、FeatureInfo を参照で取り回し、String への変換時に TargetObjectName、LinkName の情報を用意して取り扱う。
    /// </summary>
    public interface IFeatureInfo : ICloneable, IEquatable<IFeatureInfo>
    {

        string TargetObjectName { get; set; }

        string Name { get; }

        GroupFunctionType? GroupFunction { get; }

        string Caption { get; set; }

        string DataType { get; }

        int? DecimalPlace { get; }

        string ToName();

        string ToName(string linkName);

        string ToCaption(string linkName);
    }

}
