/*
 * Turns one object detection setting into display models: a header with the setting, its analysis
 * channel and an ordered list of imaging method rows. Each row looks up the method's static info
 * by method name and numbers itself from 1. It adds its own work object caption to a shared
 * name-to-caption dictionary, then resolves its output and input object names through that
 * dictionary. Non-object parameters are expanded into captioned parameter rows through the setting
 * item's value info. The dictionary is shared and filled in order, so a row can show captions only
 * for objects registered before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Expandable display model for a single detect setting. Initialize must run before Caption is
    /// read, because Caption dereferences source.
    /// </summary>
    public class DetectAlgorithmViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// 是否打開
        /// </summary>
        private bool isOpend;

        /// <summary>
        /// 源
        /// </summary>
        private ObjectDetectSetting source;

        /// <summary>
        /// 频道
        /// </summary>
        private AnalysisChannel channel;

        /// <summary>
        /// 方法列表
        /// </summary>
        private List<ImagingMethodViewModel> methodList;

        #endregion

        #region Propaties

        /// <summary>
        /// 获取或设置值，该值指示是否打開
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is opend; otherwise, <c>false</c>.
        /// </value>
        public bool IsOpend
        {
            get { return isOpend; }
            set
            {
                isOpend = value;
                RaisePropertyChanged("IsOpend");
            }
        }

        /// <summary>
        /// 获取或设置来源。
        /// </summary>
        /// <value>
        /// 来源。
        /// </value>
        public ObjectDetectSetting Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
                //Caption 检测条件表示用プロパティ
                RaisePropertyChanged("Caption");
            }
        }
        /// <summary>
        /// 获取标题。
        /// </summary>
        /// <value>
        /// 标题。
        /// </value>
        public string Caption
        {
            // Reads directly from source, so this throws while Source is null.
            get { return source.Caption; }
        }

        /// <summary>
        /// 获取或设置频道。
        /// </summary>
        /// <value>
        /// 频道。
        /// </value>
        public AnalysisChannel Channel
        {
            get { return channel; }
            set
            {
                channel = value;
                RaisePropertyChanged("Channel");
            }
        }

        /// <summary>
        /// 获取或设置方法列表。
        /// </summary>
        /// <value>
        /// 方法列表。
        /// </value>
        public List<ImagingMethodViewModel> MethodList
        {
            get { return methodList; }
            set
            {
                methodList = value;
                RaisePropertyChanged("MethodList");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize(ObjectDetectSetting source, AnalysisChannel ch, Dictionary<string, string> objectNameToCaptionDic)
        {
            Source = source;
            Channel = ch;

            List<ImagingMethodViewModel> methods = new List<ImagingMethodViewModel>();
            // Method numbering is 1-based. The same number goes into the work object name and
            // caption, so it must match what later rows reference.
            int index = 1;
            foreach (var method in source.ImagingAlgorithm)
            {
                var methodViewModel = new ImagingMethodViewModel();
                methodViewModel.Initialize(index, method, source, objectNameToCaptionDic);
                methods.Add(methodViewModel);
                index++;
            }

            //最后的方法
            if (methods.Count > 0)
            {
                // Only the final method row is flagged. With no methods, no row is flagged.
                methods[methods.Count - 1].IsLastItem = true;
            }

            // The list is assigned once after all rows are built, so bindings get a single
            // notification.
            MethodList = methods;
        }
        #endregion

        #region Binding Virtual Class

        /// <summary>
        /// 方法的表示模型，ImagingMethod与Information的合集
        /// </summary>
        public class ImagingMethodViewModel : ViewModelBase
        {

            /// <summary>
            /// One row per imaging method, combining the method's stored settings with its static
            /// info entry.
            /// </summary>
            private int index;

            private ImagingMethod source;

            private ImagingMethodInfo info;

            private List<string> inputList;

            private string outputName;

            private List<ParameterViewModel> parameterList;

            private bool isLastItem;

            public int Index
            {
                get { return index; }
                set
                {
                    index = value;
                    RaisePropertyChanged("Index");
                }
            }

            public ImagingMethod Source
            {
                get { return source; }
                set
                {
                    source = value;
                    RaisePropertyChanged("Source");
                    //検出ロジック表示用プロパティ
                    RaisePropertyChanged("Caption");
                }
            }

            public ImagingMethodInfo Info
            {
                get { return info; }
                set
                {
                    info = value;
                    RaisePropertyChanged("Info");
                    //検出ロジック表示用プロパティ
                    RaisePropertyChanged("Caption");
                    //Figure 表示用プロパティ
                    RaisePropertyChanged("Figure");
                    RaisePropertyChanged("IsVisibleFigure");
                }
            }

            public string Caption
            {
                // Falls back to the raw method name when no info is set. Figure and
                // IsVisibleFigure have no such fallback.
                get { return Info == null ? Source.MethodName.ToString() : Info.Caption; }
            }

            public string Figure
            {
                get
                {
                    return info.FigurePath;
                }

            }

            public bool IsVisibleFigure
            {
                get
                {
                    // A null or empty figure path hides the figure.
                    return info.FigurePath != null && info.FigurePath != "";
                }
            }

            public List<string> InputList
            {
                get { return inputList; }
                set
                {
                    inputList = value;
                    RaisePropertyChanged("InputList");
                }

            }

            public string OutputName
            {
                get { return outputName; }
                set
                {
                    outputName = value;
                    RaisePropertyChanged("OutputName");
                }

            }

            public List<ParameterViewModel> ParameterList
            {
                get { return parameterList; }
                set
                {
                    parameterList = value;
                    RaisePropertyChanged("ParameterList");
                    RaisePropertyChanged("IsVisibleParameter");
                }
            }

            public bool IsVisibleParameter
            {
                // True only when at least one displayable parameter was produced.
                get { return parameterList != null && parameterList.Count > 0; }
            }

            public bool IsLastItem
            {
                get { return isLastItem; }
                set
                {
                    this.isLastItem = value;
                    RaisePropertyChanged("IsLastItem");
                }
            }
            public void Initialize(int index, ImagingMethod source, ObjectDetectSetting parentSource, Dictionary<string, string> objectNameToCaptionDic)
            {
                Index = index;
                Source = source;
                // The dictionary indexer throws when the method name has no info entry. The next
                // steps register this row's work object caption before the output name is
                // resolved. That order lets the output be this row's own work object. An unknown
                // OutputObjectName makes the indexer throw.
                Info = ProtocolProvider.MethodInfoDic[source.MethodName.ToString()];

                //オブジェクト名とそのキャプション対応表を作成する
                //オブジェクト名は一意となるため、Keyとして保持する
                objectNameToCaptionDic.Add(WorkingDataViewModel.GetWorkObjectName(index, parentSource.Name, Info.MethodName), WorkingDataViewModel.GetWorkObjectCaption(index, parentSource.Caption, Caption));

                //出力に対应する物体名称
                OutputName = objectNameToCaptionDic[source.OutputObjectName];

                List<string> inputList = new List<string>();
                List<ParameterViewModel> paramList = new List<ParameterViewModel>();



                // A non-null DeepParameter marks deep fusion. Its binary header supplies how many
                // input channels are actually used.
                bool isDeepFusion = source.DeepParameter != null;

                int inputChannelCount = 0;

                if (isDeepFusion)
                {
                    var header = DeepParameterBinary.RestoreBinaryHeaderBase(source.DeepParameter.DeepParameterBinary);
                    inputChannelCount = header.InputChannelCount;
                }

                // Counts only object-type parameters that were found in the method. It drives the
                // deep fusion input filter below.
                int i = 0;

                foreach (var item in Info.ParamValueAndInfos)
                {
                    // Parameters are matched by name. Info entries with no stored parameter of
                    // that name are skipped entirely.
                    var parameter = source.ParameterList.SingleOrDefault(item2 => item2.Name == item.ParametaName);


                    // With deep fusion, object parameters at positions from inputChannelCount up
                    // to 2 are dropped. For example, an InputChannelCount of 1 keeps position 0,
                    // drops 1 and 2, and keeps 3 onward. A count of 3 or more keeps all of them.
                    if (parameter != null)
                    {
                        //入力対象
                        if (item.ValueInfo is AnalysisObjectValueInfo)
                        {
                            /*
                             * 深度融合で、入出力は固定の場合且つ入力の場合は格納しない
                             */
                            if (!isDeepFusion || i < inputChannelCount || i > 2)
                            {
                                string objectName = parameter.ValueObj.ToString();
                                // Unknown object names are shown as-is instead of a caption.
                                string caption = objectNameToCaptionDic.ContainsKey(objectName) ? objectNameToCaptionDic[objectName] : objectName;
                                inputList.Add(caption);
                            }
                            // The position advances even for skipped inputs, so positions stay
                            // aligned with the parameter order in the info.
                            i++;
                        }
                        else
                        {
                            // The value info is cast to ISettingItemBase, which throws if it does
                            // not implement that interface. Each returned tuple carries an
                            // attribute, a value and a formatter.
                            var paramlist = ((ISettingItemBase)item.ValueInfo).GetParameterList(parameter);
                            foreach (var item2 in paramlist)
                            {
                                // Tuples missing either the attribute or the value produce no row.
                                if (item2.Item1 != null && item2.Item2 != null)
                                {
                                    ParameterViewModel param = new ParameterViewModel();
                                    param.Initialize(item2.Item1, item2.Item2, item2.Item3);
                                    paramList.Add(param);
                                }
                            }

                        }
                    }
                }

                // Both lists are assigned at the end. Assigning ParameterList also refreshes
                // IsVisibleParameter.
                InputList = inputList;
                ParameterList = paramList;

            }

        }

        /// <summary>
        /// 参数表示用的模型。名称，说明，工程单位 ，数据
        /// </summary>
        public class ParameterViewModel : ViewModelBase
        {

            private ItemAttr attribute;

            private string data;

            public ItemAttr Attribute
            {
                get { return attribute; }
                set
                {
                    attribute = value;
                    RaisePropertyChanged("Attribute");
                    RaisePropertyChanged("Caption");
                    RaisePropertyChanged("Description");
                    RaisePropertyChanged("Unit");
                }

            }

            public string Caption
            {
                // Caption, Description and Unit all return null while no attribute is set.
                get { return attribute == null ? null : attribute.Caption; }
            }

            public string Description
            {
                get { return attribute == null ? null : attribute.Description; }
            }

            public string Unit
            {
                get { return attribute == null ? null : attribute.Unit; }
            }

            public bool IsVisibleUnit
            {
                // A null or empty unit hides the unit text.
                get { return Unit != null && Unit != ""; }
            }

            public string Data
            {
                get { return data; }
                set
                {
                    data = value;
                    RaisePropertyChanged("Data");
                }
            }

            public void Initialize(ItemAttr att, Object data, Func<object, string> toStringFunc)
            {
                // The value is formatted with the supplied function before the attribute is set. A
                // null function throws here.
                Data = toStringFunc(data);
                Attribute = att;
            }
        }
        #endregion
    }
}
