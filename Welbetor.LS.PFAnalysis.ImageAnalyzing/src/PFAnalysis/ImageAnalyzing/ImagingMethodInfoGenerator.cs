/*
 * Builds, for each image-analysis method, a description holding its caption, output info, figure
 * path and input parameters with their default values. Generate takes the method table from
 * ImageAnalyzingInformation and skips entries that lack a value-info map or method info. For each
 * remaining entry it reflects over the delegate stored under key 1. Each parameter name is looked
 * up in the value-info map, and GetValueData turns that info, or else the parameter's CLR type,
 * into a named starting value. Every result is produced lazily through iterators.
 */
using System.Collections.Generic;
using System.Reflection;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class ImagingMethodInfoGenerator
    {
        /// <summary>
        /// Runs as a deferred iterator, so ImageAnalyzingInformation.Get is called only when
        /// enumeration starts, and again on each fresh enumeration, giving new ImagingMethodInfo
        /// objects every time.
        /// </summary>
        public static IEnumerable<ImagingMethodInfo> Generate()
        {
            // The method table is requested with one ImageAnalyzingMethods instance under key 1,
            // the same key GetParamValueAndInfos later reads from DelegateDic.
            var infomations = ImageAnalyzingInformation.Get(new Dictionary<int, ImageAnalyzingMethods> { { 1, new ImageAnalyzingMethods() } });

            foreach (var item in infomations)
            {
                // Entries missing either part are dropped silently, since the property copies and
                // the parameter lookup below dereference both.
                if (item.Value.ValueInfoMap != null && item.Value.ImagingMethodInfo != null)
                {
                    // OutputInfo comes from Clone rather than by reference, and the 'as' cast
                    // leaves it null when the clone is not an AnalysisObjectValueInfo. FigurePath
                    // is relative and built from the method name, so key Foo gives
                    // ../../Resources/AnalysisImageMethodFigure/Foo.png.
                    var info = new ImagingMethodInfo
                    {
                        MethodName = item.Key,
                        Caption = item.Value.ImagingMethodInfo.Caption,
                        OutputInfo = ((TextSettingItemBase)item.Value.ImagingMethodInfo.OutputInfo).Clone() as AnalysisObjectValueInfo,
                        ParamValueAndInfos = GetParamValueAndInfos(item),
                        MethodType = item.Value.ImagingMethodInfo.MethodType,
                        Description = item.Value.ImagingMethodInfo.Description,
                        FigurePath = @"../../Resources/AnalysisImageMethodFigure/" + item.Key + ".png",
                    };
                    yield return info;
                }
            }
        }

        /// <summary>
        /// Yields one ParamValueAndInfo per parameter of the entry's key-1 delegate, in declaration
        /// order. The sequence is itself lazy and is stored unevaluated in ParamValueAndInfos.
        /// </summary>
        private static IEnumerable<ParamValueAndInfo> GetParamValueAndInfos(KeyValuePair<string, InformationType> item)
        {
            // An entry with no delegates gets an empty parameter sequence instead of a lookup of
            // key 1.
            if (item.Value.DelegateDic.Count == 0)
            {
                yield break;
            }

            // 現在はV1しか使用できないため、直接指定している。
            var param = item.Value.DelegateDic[1].GetMethodInfo().GetParameters();
            for (int i = 0; i < param.Length; i++)
            {
                // The delegate's parameter name is the lookup key into the value-info map. A null
                // value is allowed and is handled by GetValueData and the check below.
                object value_info = item.Value.ValueInfoMap[param[i].Name];
                var info = new ParamValueAndInfo();
                info.ParametaName = param[i].Name;
                // The default comes from the value info when there is one, and otherwise from the
                // parameter type alone.
                info.ValueData = GetValueData(param[i], value_info);
                info.ValueInfo = value_info;
                // Expander and finder-description info are copied only when both the value info
                // and its Attribute exist. Otherwise those properties keep their initial values.
                if (value_info != null && ((ISettingItemBase)value_info).Attribute != null)
                {
                    info.ExpanderInfo = ((ISettingItemBase)value_info).Attribute.ExpanderInfo;
                    info.FinderDescriptionInfoDic = ((ISettingItemBase)value_info).Attribute.FinderDescriptionInfoDic;
                }
                yield return info;
            }
        }

        /// <summary>
        /// Works in two stages: the runtime type of info_obj picks where the default comes from,
        /// then the parameter's declared type picks the generic argument. Only when info_obj
        /// matches none of the value-info types does the parameter type alone decide.
        /// </summary>
        private static IValueData GetValueData(ParameterInfo param, object info_obj)
        {
            IValueData value_data;
            if (info_obj is RangeValueInfo)
            {
                var range_value_info = info_obj as RangeValueInfo;
                // For ranges, the parameter type selects decimal, double or int bounds built from
                // BeginDefault and EndDefault.
                if (param.ParameterType == typeof(MinMax<decimal>))
                {
                    value_data = new ValueData<MinMax<decimal>>
                    {
                        Name = param.Name,
                        Value = new MinMax<decimal> { Min = range_value_info.BeginDefault, Max = range_value_info.EndDefault }
                    };
                }
                else if (param.ParameterType == typeof(MinMax<double>))
                {
                    value_data = new ValueData<MinMax<double>>
                    {
                        Name = param.Name,
                        Value = new MinMax<double> { Min = (double)range_value_info.BeginDefault, Max = (double)range_value_info.EndDefault }
                    };
                }
                else
                {
                    // Every other parameter type lands here, not only int. The casts truncate, so
                    // defaults 1.7 and 9.2 become Min 1 and Max 9.
                    value_data = new ValueData<MinMax<int>>
                    {
                        Name = param.Name,
                        Value = new MinMax<int> { Min = (int)range_value_info.BeginDefault, Max = (int)range_value_info.EndDefault }
                    };
                }
            }
            else if (info_obj is NumericValueInfo)
            {
                var numeric_value_info = info_obj as NumericValueInfo;
                // A missing numeric Default becomes 0. As with ranges, any parameter that is
                // neither decimal nor double is treated as int, so 3.8 becomes 3.
                if (param.ParameterType == typeof(decimal))
                {
                    value_data = new ValueData<decimal>
                    {
                        Name = param.Name,
                        Value = numeric_value_info.Default ?? 0,
                    };
                }
                else if (param.ParameterType == typeof(double))
                {
                    value_data = new ValueData<double>
                    {
                        Name = param.Name,
                        Value = (double)(numeric_value_info.Default ?? 0),
                    };
                }
                else
                {
                    value_data = new ValueData<int>
                    {
                        Name = param.Name,
                        Value = (int)(numeric_value_info.Default ?? 0),
                    };
                }
            }
            else if (info_obj is BoolValueInfo)
            {
                // A missing bool Default becomes false, while string and analysis-object defaults
                // pass through unchanged, including null.
                var bool_value_info = info_obj as BoolValueInfo;
                value_data = new ValueData<bool>
                {
                    Name = param.Name,
                    Value = bool_value_info.Default ?? false,
                };
            }
            else if (info_obj is StringValueInfo)
            {
                var string_value_info = info_obj as StringValueInfo;
                value_data = new ValueData<string>
                {
                    Name = param.Name,
                    Value = string_value_info.Default,
                };
            }
            else if (info_obj is StringSelectValueInfo)
            {
                var string_select_value_info = info_obj as StringSelectValueInfo;
                string name_of_numeric = "";
                double default_value = 0;
                // Only the first numeric entry under the selected key is read, and it gives the
                // name and double value of the single parameter in the KeyDataList below. An empty
                // list leaves the name empty and the value 0.
                foreach (var numeric_value in string_select_value_info.OffsetDic[string_select_value_info.Default])
                {
                    name_of_numeric = numeric_value.Attribute.Name;
                    default_value = (double)numeric_value.Default;
                    break;
                }
                value_data = new ValueData<KeyDataList>
                {
                    Name = param.Name,
                    Value = new KeyDataList
                    {
                        KeyName = string_select_value_info.Default,
                        Param = new List<IValueData> {
                            new ValueData<double>{
                            Name = name_of_numeric,
                            Value =default_value,
                        }
                    }
                    },
                };
            }
            else if (info_obj is AnalysisObjectValueInfo)
            {
                var analysis_object_value_info = info_obj as AnalysisObjectValueInfo;
                value_data = new ValueData<string>
                {
                    Name = param.Name,
                    Value = analysis_object_value_info.Default
                };
            }
            else if (param.ParameterType == typeof(bool))
            {
                // From here on info_obj is null or of an unhandled type, so the default depends
                // only on the parameter type: false, 0 or an empty string.
                value_data = new ValueData<bool>
                {
                    Name = param.Name,
                    Value = false,
                };
            }
            else if (param.ParameterType == typeof(int))
            {
                value_data = new ValueData<int>
                {
                    Name = param.Name,
                    Value = 0,
                };
            }
            else if (param.ParameterType == typeof(double))
            {
                value_data = new ValueData<double>
                {
                    Name = param.Name,
                    Value = 0,
                };
            }
            else if (param.ParameterType == typeof(decimal))
            {
                value_data = new ValueData<decimal>
                {
                    Name = param.Name,
                    Value = 0,
                };
            }
            else if (param.ParameterType == typeof(string))
            {
                value_data = new ValueData<string>
                {
                    Name = param.Name,
                    Value = "",
                };
            }
            else if (param.ParameterType == typeof(MinMax<int>))
            {
                // Without range info, a MinMax spans the full range of its element type, so by
                // default no bound applies.
                value_data = new ValueData<MinMax<int>>
                {
                    Name = param.Name,
                    Value = new MinMax<int> { Min = int.MinValue, Max = int.MaxValue }
                };
            }
            else if (param.ParameterType == typeof(MinMax<double>))
            {
                value_data = new ValueData<MinMax<double>>
                {
                    Name = param.Name,
                    Value = new MinMax<double> { Min = double.MinValue, Max = double.MaxValue }
                };
            }
            else if (param.ParameterType == typeof(MinMax<decimal>))
            {
                value_data = new ValueData<MinMax<decimal>>
                {
                    Name = param.Name,
                    Value = new MinMax<decimal> { Min = decimal.MinValue, Max = decimal.MaxValue }
                };
            }
            else
            {
                value_data = new ValueData<string>
                {
                    Name = param.Name,
                    Value = ""
                };
            }

            return value_data;
        }
    }
}
