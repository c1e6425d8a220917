/*
 * Turns the image-analysis method registry returned by ImageAnalyzingInformation.Get into
 * ImagingMethodInfo descriptions, one per entry that has both a value-info map and method info.
 * Generate walks the registry and copies each method's output info, type and description. It then
 * asks GetParamValueAndInfos for the parameter list. That helper reflects over the delegate stored
 * under key 1 and pairs each parameter with its value info from ValueInfoMap. GetValueData then
 * builds a starting value from that info or, failing that, from the parameter's declared type. All
 * three sequences are lazy iterators, so no work happens until a caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    /// <summary>
    /// Holds no state: every member is static, and each enumeration of Generate rebuilds the
    /// registry from scratch.
    /// </summary>
    public class ImagingMethodInfoGenerator
    {
        //----------------------------------------------------------------------------
        //static members
        //----------------------------------------------------------------------------
        public static IEnumerable<ImagingMethodInfo> Generate()
        {
            // The registry is asked for a single method set under key 1, and GetParamValueAndInfos
            // later reads DelegateDic[1], so the two keys must stay the same.
            Dictionary<string, InformationType> mapping_functions_dic = ImageAnalyzingInformation.Get(new Dictionary<int, ImageAnalyzingMethods>() { { 1, new ImageAnalyzingMethods() } });
            foreach (var item in mapping_functions_dic)
            {
                // Entries lacking either map are skipped rather than yielded, since both are
                // dereferenced below.
                if (item.Value.ValueInfoMap == null || item.Value.ImagingMethodInfo == null)
                {
                    continue;
                }

                // The cloned OutputInfo goes through an `as` cast, so it becomes null if Clone
                // returns another type. ParamValueAndInfos is itself lazy: its reflection and
                // lookups run only when that sequence is enumerated, and any lookup failure
                // surfaces then, not here. FigurePath is relative and named after the key, so a
                // key K gives ../../Resources/AnalysisImageMethodFigure/K.png.
                var methodInfo = new ImagingMethodInfo
                {
                    MethodName = item.Key,
                    OutputInfo = item.Value.ImagingMethodInfo.OutputInfo.Clone() as AnalysisObjectValueInfo,

                    ParamValueAndInfos = GetParamValueAndInfos(item),

                    MethodType = item.Value.ImagingMethodInfo.MethodType,
                    Description = item.Value.ImagingMethodInfo.Description,
                    FigurePath= "../../Resources/AnalysisImageMethodFigure/"+item.Key.ToString()+ ".png"
                };
                // Because Generate is an iterator, ImageAnalyzingInformation.Get runs on the first
                // MoveNext, runs again for each fresh enumeration, and entries are built only as
                // far as the caller reads.
                yield return methodInfo;
            }
        }

        /// <summary>
        /// Yields one entry per parameter of the registered delegate's method, in declaration
        /// order. Each entry keeps both the built default value and the raw info object, so callers
        /// see the default and the info it came from.
        /// </summary>
        private static IEnumerable<ParamValueAndInfo> GetParamValueAndInfos(KeyValuePair<String, InformationType> item)
        {
            // GetMethodInfo returns the method the delegate wraps, so the names used for lookup
            // come from that method's signature.
            ParameterInfo[] param = item.Value.DelegateDic[1].GetMethodInfo().GetParameters();
            for (int i = 0; i < param.Length; i++)
            {
                // The info is found by the parameter's exact name and stays typed as object;
                // GetValueData works out which kind it is.
                object info_obj = item.Value.ValueInfoMap[param[i].Name];

                yield return new ParamValueAndInfo
                {
                    ParametaName = param[i].Name,
                    ValueData = GetValueData(param[i], info_obj),
                    ValueInfo = info_obj
                };
            }
        }

        /// <summary>
        /// Picks a starting value in two steps: first by the kind of value info, then by the
        /// parameter's declared type. The `is` checks run in order and the first match wins. A null
        /// info_obj matches none of them and falls through to the final else, which looks only at
        /// the parameter type.
        /// </summary>
        private static IValueData GetValueData(ParameterInfo param, object info_obj)
        {
            IValueData valueDataFromValueInfo;
            if (info_obj is RangeValueInfo)
            {
                var param_info_obj = info_obj as RangeValueInfo;
                // Range info becomes a MinMax whose Min and Max are the begin and end defaults;
                // only MinMax<decimal> and MinMax<double> are matched exactly.
                if (param.ParameterType == typeof(MinMax<decimal>))
                {
                    valueDataFromValueInfo = new ValueData<MinMax<decimal>>
                    {
                        Name = param.Name,
                        Value = new MinMax<decimal>
                        {
                            Min = param_info_obj.BeginDefault,
                            Max = param_info_obj.EndDefault
                        }
                    };
                }
                else if (param.ParameterType == typeof(MinMax<double>))
                {
                    valueDataFromValueInfo = new ValueData<MinMax<double>>
                    {
                        Name = param.Name,
                        Value = new MinMax<double>
                        {
                            Min = (double)(decimal)param_info_obj.BeginDefault,
                            Max = (double)(decimal)param_info_obj.EndDefault
                        }
                    };
                }
                else
                {
                    // Any other parameter type, not only MinMax<Int32>, lands here, so the
                    // defaults are cast to Int32 whatever the declared type is.
                    valueDataFromValueInfo = new ValueData<MinMax<Int32>>
                    {
                        Name = param.Name,
                        Value = new MinMax<Int32>
                        {
                            Min = (Int32)param_info_obj.BeginDefault,
                            Max = (Int32)param_info_obj.EndDefault
                        }
                    };
                }
            }
            else if (info_obj is NumericValueInfo)
            {
                // A null Default yields zero of the parameter's type; for example, an unset
                // default on a double parameter gives 0.0.
                var param_info_obj = info_obj as NumericValueInfo;
                if (param.ParameterType == typeof(decimal))
                {
                    valueDataFromValueInfo = new ValueData<decimal>
                    {
                        Name = param.Name,
                        Value = param_info_obj.Default == null ? Decimal.Zero : param_info_obj.Default.Value
                    };
                }
                else if (param.ParameterType == typeof(double))
                {
                    valueDataFromValueInfo = new ValueData<double>
                    {
                        Name = param.Name,
                        Value = param_info_obj.Default == null ? 0.0 : (double)param_info_obj.Default.Value
                    };
                }
                else
                {
                    // As with ranges, every parameter type other than decimal and double takes
                    // this Int32 branch.
                    valueDataFromValueInfo = new ValueData<Int32>
                    {
                        Name = param.Name,
                        Value = param_info_obj.Default == null ? 0 : (Int32)param_info_obj.Default.Value
                    };
                }
            }
            else if (info_obj is BoolValueInfo)
            {
                // A null Default becomes false.
                var param_info_obj = info_obj as BoolValueInfo;
                valueDataFromValueInfo = new ValueData<bool>
                {
                    Name = param.Name,
                    Value = param_info_obj.Default == null ? false : param_info_obj.Default.Value
                };
            }
            else if (info_obj is StringValueInfo)
            {
                // The default is passed through as is, so a null default gives a null Value rather
                // than the empty string the fallback uses.
                var param_info_obj = info_obj as StringValueInfo;
                valueDataFromValueInfo = new ValueData<String>
                {
                    Name = param.Name,
                    Value = param_info_obj.Default
                };
            }
            else if (info_obj is AnalysisObjectValueInfo)
            {
                // Analysis-object parameters are carried as a string value taken from the info's
                // Default.
                var param_info_obj = info_obj as AnalysisObjectValueInfo;
                valueDataFromValueInfo = new ValueData<string>
                {
                    Name = param.Name,
                    Value = param_info_obj.Default
                };
            }
            else
            {

                // With no recognized info, the value comes from the parameter type alone: zero,
                // false or the empty string for the simple types.
                if (param.ParameterType == typeof(bool))
                {
                    valueDataFromValueInfo = new ValueData<bool>
                    {
                        Name = param.Name,
                        Value = false
                    };
                }
                else if (param.ParameterType == typeof(Int32))
                {
                    valueDataFromValueInfo = new ValueData<Int32>
                    {
                        Name = param.Name,
                        Value = 0
                    };
                }
                else if (param.ParameterType == typeof(double))
                {
                    valueDataFromValueInfo = new ValueData<double>
                    {
                        Name = param.Name,
                        Value = 0.0
                    };
                }
                else if (param.ParameterType == typeof(decimal))
                {
                    valueDataFromValueInfo = new ValueData<decimal>
                    {
                        Name = param.Name,
                        Value = Decimal.Zero
                    };
                }
                else if (param.ParameterType == typeof(string))
                {
                    valueDataFromValueInfo = new ValueData<String>
                    {
                        Name = param.Name,
                        Value = ""
                    };
                }
                else if (param.ParameterType == typeof(MinMax<Int32>))
                {
                    // An unconfigured range spans the whole type, from Int32.MinValue to
                    // Int32.MaxValue, so it covers every value the type can hold; the double and
                    // decimal ranges below follow the same rule.
                    valueDataFromValueInfo = new ValueData<MinMax<Int32>>
                    {
                        Name = param.Name,
                        Value = new MinMax<Int32>
                        {
                            Min = Int32.MinValue,
                            Max = Int32.MaxValue
                        }
                    };
                }
                else if (param.ParameterType == typeof(MinMax<double>))
                {
                    valueDataFromValueInfo = new ValueData<MinMax<double>>
                    {
                        Name = param.Name,
                        Value = new MinMax<double>
                        {
                            Min = Double.MinValue,
                            Max = Double.MaxValue
                        }
                    };
                }
                else if (param.ParameterType == typeof(MinMax<decimal>))
                {
                    valueDataFromValueInfo = new ValueData<MinMax<decimal>>
                    {
                        Name = param.Name,
                        Value = new MinMax<decimal>
                        {
                            Min = Decimal.MinValue,
                            Max = Decimal.MaxValue
                        }
                    };
                }
                else
                {
                    // Types that match none of the checks get an empty string value, so the
                    // result's generic type can differ from the parameter's type.
                    valueDataFromValueInfo = new ValueData<String>
                    {
                        Name = param.Name,
                        Value = ""
                    };
                }
            }
            // Every branch assigns a new ValueData, so this never returns null.
            return valueDataFromValueInfo;
        }

    }
}
