/*
 * Drives the checkbox lists for choosing output features by category. The Shape view model holds
 * one item per template feature. Intensity adds a list of channels, and Texture also carries a
 * mask size. GetFeatureInfo turns the checked items into new FeatureInfo objects: it clones each
 * template, clears its Caption and sets the target object. Intensity and Texture emit one clone
 * per checked channel, Texture also writes its mask size, and then AddGroupFuncFeatureInfo appends
 * a copy for each group function. UpdateIsEnableOutput maps a set of locked features to base
 * feature types through ProtocolProvider's dictionary and clears IsEnableOutput on matching items,
 * and on Intensity also on matching channels. The IsOutput setters raise ChangeOutput so listeners
 * can react to checkbox changes.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 特徴量状態保持型
    /// </summary>
    public class SelectFeatureItemViewModel : ViewModelBase
    {
        SelectFeatureViewModel_Shape parent;
        public SelectFeatureViewModel_Shape Parent
        {
            get { return this.parent; }
            set
            {
                this.parent = value;
                RaisePropertyChanged("Parent");
            }
        }                              

        FeatureInfo templateFeatureInfo;
        public FeatureInfo TemplateFeatureInfo
        {
            get { return templateFeatureInfo; }
            set
            {
                this.templateFeatureInfo = value;

                this.RaisePropertyChanged("TemplateFeatureInfo");
                this.RaisePropertyChanged("FeatureType");
                this.RaisePropertyChanged("FeatureCaption");
            }
        }        

        /// <summary>
        /// Null while no template is assigned; otherwise the template's own nullable type is passed
        /// through.
        /// </summary>
        public virtual AnalysisFeatureType? FeatureType
        {
            get
            {
                if(templateFeatureInfo == null)
                {
                    return null;
                }

                return templateFeatureInfo.FeatureType;
            }
        }

        /// <summary>
        /// Falls back in order: a non-empty template Caption, then the enum name of FeatureType,
        /// then null. A template with an empty Caption and a type set shows the type's name.
        /// </summary>
        public virtual string FeatureCaption
        {
            get
            {
                if (templateFeatureInfo == null)
                {
                    return null;
                }
                else
                {
                    if (templateFeatureInfo.Caption != null && templateFeatureInfo.Caption != "")
                    {
                        return templateFeatureInfo.Caption;
                    }
                    else if (templateFeatureInfo.FeatureType.HasValue)
                    {
                        return templateFeatureInfo.FeatureType.ToString();
                    }
                    return null;
                }
            }
        }

        bool isOutput;
        public virtual bool IsOutput
        {
            get { return this.isOutput; }
            set 
            {
                this.isOutput = value;
                this.RaisePropertyChanged("IsOutput");
                // ChangeOutput fires on every assignment, even when the value is unchanged, so
                // bulk calls such as ChangeCheck notify once per item.
                ChangeOutput(this);
            }
        }

        /// <summary>
        /// 出力ONを許可しているかどうか
        /// </summary>
        bool isEnableOutput = true;
        public virtual bool IsEnableOutput
        {
            get { return this.isEnableOutput; }
            set
            {
                this.isEnableOutput = value;
                this.RaisePropertyChanged("IsEnableOutput");
                this.RaisePropertyChanged("ColorBrush");
            }
        }

        /// <summary>
        /// Starts with an empty delegate, so raising it needs no null check when nothing has
        /// subscribed.
        /// </summary>
        public event Action<SelectFeatureItemViewModel> ChangeOutput = delegate { };

        /// <summary>
        /// Locked items, those with output not allowed, are drawn blue and all others black; the
        /// IsEnableOutput setter raises ColorBrush so the color follows the lock state.
        /// </summary>
        public virtual Brush ColorBrush
        {
            get
            {
                if (this.isEnableOutput == false)
                {
                    return Brushes.Blue;
                }

                return Brushes.Black;
            }
        }
    }

    /// <summary>
    /// 選択特徴量ViewModel：Texture
    /// </summary>
    public class SelectFeatureViewModel_Texture : SelectFeatureViewModel_Intensity
    {
        public static string key = "Texture";

        /// <summary>
        /// 出力特徴量リストにおける各特徴量の表示サイズ
        /// </summary>
        public override int FeatureViewWidth
        {
            get { return 150; }
        }

        /// <summary>
        /// Default mask size used until InitializeParameter finds a stored value or the user
        /// changes it.
        /// </summary>
        private double maskSize = 1.0;
        /// <summary>
        /// Mask Size チェックボックスから切り替わる矩形領域の一辺の長さ(μm)
        /// </summary>
        public double MaskSize
        {
            get { return maskSize; }
            set
            {
                this.maskSize = value;
                this.RaisePropertyChanged("MaskSize");
            }
        }

        /// <summary>
        /// Restores MaskSize from the first already-selected feature that both matches a type in
        /// FeatureList and carries the mask-size parameter; later matches are ignored. If none has
        /// it, MaskSize keeps its current value. ValueObj must hold a boxed double for the cast,
        /// and SingleOrDefault throws if one feature has two parameters with that name.
        /// </summary>
        public void InitializeParameter(List<FeatureInfo> selectedFeatureList)
        {
            var containsFeatureList = GetContainsFeatureList(selectedFeatureList);
            foreach (var feature in containsFeatureList)
            {
                IValueData maskSizeParam = feature.ParameterList.SingleOrDefault(param => param.Name == ProtocolProvider.TextureFeatureParameter_MaskSize);
                if(maskSizeParam != null)
                {
                    this.MaskSize = (double)maskSizeParam.ValueObj;
                    return;
                }
            }
        }

        /// <summary>
        /// Emits the cross product of checked features and checked channels. For example, 2 checked
        /// features and 3 checked channels give 6 entries, and a func list of [Region, A] then
        /// doubles that to 12.
        /// </summary>
        public override List<FeatureInfo> GetFeatureInfo(string objName, List<GroupFunctionType> func = null, bool isCheckOutput = true, bool isCheckEnabled = false)
        {
            List<FeatureInfo> rtnList = new List<FeatureInfo>();
            // isCheckOutput limits the result to checked items and isCheckEnabled to items whose
            // output is allowed; with both false, every item and every channel is used.
            foreach (var selected in this.featureList.Where(val => (!isCheckOutput || val.IsOutput) && (!isCheckEnabled || val.IsEnableOutput)))
            {
                foreach (SelectFeatureViewModel_Intensity.SelectChItem ch in this.ChAndOutputList.Where(val => (!isCheckOutput || val.IsOutput) && (!isCheckEnabled || val.IsEnableOutput)))
                {
                    // Cloning leaves the template untouched. The caption is cleared so each clone
                    // does not carry the template's display caption.
                    FeatureInfo tex = selected.TemplateFeatureInfo.Clone() as FeatureInfo;
                    tex.Caption = null;
                    tex.TargetObjectName = objName;
                    tex.TargetChannel = ch.Ch;
                    IValueData maskSizeParam = tex.ParameterList.SingleOrDefault(param => param.Name == ProtocolProvider.TextureFeatureParameter_MaskSize);
                    if(maskSizeParam != null)
                    {
                        (maskSizeParam as ValueData<double>).Value = this.maskSize;

                    }
                    rtnList.Add(tex);
                }
            }
            AddGroupFuncFeatureInfo(rtnList, func);
            return rtnList;
        }        
    }

    /// <summary>
    /// 選択特徴量ViewModel：Intensity
    /// </summary>
    public class SelectFeatureViewModel_Intensity : SelectFeatureViewModel_Shape
    {
        public static string key = "Intensity";

        /// <summary>
        /// 出力対象チャンネルリスト
        /// </summary>
        ObservableCollection<SelectChItem> chAndOutputList = new ObservableCollection<SelectChItem>();
        /// <summary>
        /// Channels offered for Intensity-type output; the features in FeatureList are paired with
        /// the checked channels here.
        /// </summary>
        public ObservableCollection<SelectChItem> ChAndOutputList
        {
            get { return this.chAndOutputList; }
            set
            {
                this.chAndOutputList = value;
                RaisePropertyChanged("ChAndOutputList");
            }
        }        

        /// <summary>
        ///  チェックボックスを一括変更
        /// </summary>
        public override void ChangeCheck(bool value)
        {
            // Sets the feature checkboxes through the base, then every channel, so each item and
            // channel raises its own ChangeOutput.
            base.ChangeCheck(value);

            foreach (var ch in chAndOutputList)
            {
                ch.IsOutput = value;
            }
        }

        /// <summary>
        /// Same pairing as Texture but without the mask parameter: one clone per checked feature
        /// and checked channel, each bound to objName and the channel number.
        /// </summary>
        public override List<FeatureInfo> GetFeatureInfo(string objName, List<GroupFunctionType> func = null, bool isCheckOutput = true, bool isCheckEnabled = false)
        {
            List<FeatureInfo> rtnList = new List<FeatureInfo>();
            foreach (var selected in this.featureList.Where(val => (!isCheckOutput || val.IsOutput) && (!isCheckEnabled || val.IsEnableOutput)))
            {
                foreach (SelectFeatureViewModel_Intensity.SelectChItem ch in this.ChAndOutputList.Where(val => (!isCheckOutput || val.IsOutput) && (!isCheckEnabled || val.IsEnableOutput)))
                {
                    FeatureInfo tex = selected.TemplateFeatureInfo.Clone() as FeatureInfo;
                    tex.Caption = null;
                    tex.TargetObjectName = objName;
                    tex.TargetChannel = ch.Ch;

                    rtnList.Add(tex);
                }
            }
            AddGroupFuncFeatureInfo(rtnList, func);
            return rtnList;
        }

        /// <summary>
        /// The base call first locks items by feature type. A channel is then locked when any
        /// locked feature that has both a type and a channel maps to a base type present in this
        /// FeatureList.
        /// </summary>
        public override void UpdateIsEnableOutput(HashSet<FeatureInfo> lockFeatureList)
        {
            base.UpdateIsEnableOutput(lockFeatureList);

            var lockedCh = new HashSet<int>();
            foreach(var lockFeature in lockFeatureList)
            {
                if (lockFeature.FeatureType.HasValue == false) continue;

                if (lockFeature.TargetChannel.HasValue == false) continue;

                // Output feature types are mapped to their base type; types missing from the
                // dictionary are used as they are.
                AnalysisFeatureType featureType = ProtocolProvider.OutputFeatureTypeToBaseFeatureTypeDic.ContainsKey(lockFeature.FeatureType.Value) ? ProtocolProvider.OutputFeatureTypeToBaseFeatureTypeDic[lockFeature.FeatureType.Value] : lockFeature.FeatureType.Value;
                if (FeatureList.Count(val => val.FeatureType == featureType) > 0)
                {
                    lockedCh.Add(lockFeature.TargetChannel.Value);
                }
            }

            foreach (var ch in ChAndOutputList)
            {
                // Every channel is recomputed, so channels that are no longer locked are enabled
                // again on each call.
                ch.IsEnableOutput = !lockedCh.Contains(ch.Ch);
            }
        }

        /// <summary>
        /// Intensity選択チャンネル
        /// </summary>
        public class SelectChItem : ViewModelBase
        {
            int ch;
            public int Ch
            {
                get { return ch; }
                set
                {
                    this.ch = value;
                    this.RaisePropertyChanged("Ch");
                    this.RaisePropertyChanged("ChStr");
                }
            }

            /// <summary>
            /// Display label built from the number, for example "Ch.3" for channel 3.
            /// </summary>
            public string ChStr
            {
                get
                {
                    return "Ch." + ch;
                }
            }

            bool isOutput;
            public bool IsOutput
            {
                get { return this.isOutput; }
                set
                {
                    this.isOutput = value;
                    this.RaisePropertyChanged("IsOutput");
                    // Fires on every assignment, so ChangeCheck on Intensity raises one event per
                    // channel.
                    ChangeOutput(this);
                }
            }

            /// <summary>
            /// 出力ONを許可しているかどうか
            /// </summary>
            bool isEnableOutput = true;
            public virtual bool IsEnableOutput
            {
                get { return this.isEnableOutput; }
                set
                {
                    this.isEnableOutput = value;
                    this.RaisePropertyChanged("IsEnableOutput");
                }
            }

            bool isWarning;
            public bool IsWarning
            {
                get { return isWarning; }
                set
                {
                    isWarning = value;
                    this.RaisePropertyChanged("IsWarning");
                }
            }

            public event Action<SelectChItem> ChangeOutput = delegate { };
        }
    }

    /// <summary>
    /// 選択特徴量ViewModel：Shape
    /// </summary>
    public class SelectFeatureViewModel_Shape : ViewModelBase
    {
        public static string key = "Shape";

        /// <summary>
        /// 出力特徴量リストにおける各特徴量の表示サイズ
        /// </summary>
        public virtual int FeatureViewWidth
        {
            get { return 150; }
        }

        /// <summary>
        /// 出力対象特徴量リスト
        /// </summary>
        protected ObservableCollection<SelectFeatureItemViewModel> featureList = new ObservableCollection<SelectFeatureItemViewModel>();
        /// <summary>
        /// Items of this category; the subclasses' GetFeatureInfo methods read the protected field
        /// directly.
        /// </summary>
        public ObservableCollection<SelectFeatureItemViewModel> FeatureList
        {
            get { return this.featureList; }
            set
            {
                this.featureList = value;
                RaisePropertyChanged("FeatureList");
            }
        }

        public virtual void ChangeCheck(bool value)
        {
            foreach (var val in featureList)
            {
                val.IsOutput = value;
            }
        }

        /// <summary>
        /// Keeps, in input order, each selected feature whose FeatureType equals the type of some
        /// item in FeatureList. Unlike UpdateIsEnableOutput, output types are not mapped to base
        /// types here, and duplicates in the input stay duplicated.
        /// </summary>
        public List<FeatureInfo> GetContainsFeatureList(List<FeatureInfo> selectedFeatureList)
        {
            var rtnList = new List<FeatureInfo>();
            foreach (var item in selectedFeatureList)
            {
                if(this.FeatureList.Count(val => val.FeatureType == item.FeatureType) > 0)
                {
                    rtnList.Add(item);
                }
            }
            return rtnList;
        }

        /// <summary>
        /// One clone per passing item, with no channel set, before the group-function copies are
        /// appended.
        /// </summary>
        public virtual List<FeatureInfo> GetFeatureInfo(string objName, List<GroupFunctionType> func = null, bool isCheckOutput = true, bool isCheckEnabled = false)
        {
            List<FeatureInfo> rtnList = new List<FeatureInfo>();
            foreach (var selected in this.featureList.Where(val=> (!isCheckOutput || val.IsOutput) && (!isCheckEnabled || val.IsEnableOutput)))
            {
                FeatureInfo feature = selected.TemplateFeatureInfo.Clone() as FeatureInfo;
                feature.Caption = null;
                feature.TargetObjectName = objName;
                rtnList.Add(feature);
            }
            AddGroupFuncFeatureInfo(rtnList, func);
            return rtnList;
        }

        /// <summary>
        /// 特徴量リストにGroupFunctionを登録した特徴量情報を登録
        /// </summary>
        internal void AddGroupFuncFeatureInfo(List<FeatureInfo> list, List<GroupFunctionType> func)
        {
            if (func != null)
            {
                // Iterates a snapshot so that the appended clones are not themselves expanded
                // again.
                foreach (var mini in list.ToArray())
                {
                    // Region is skipped because the base entries already stand for the
                    // single-region output. For example, 4 entries with [Region, A, B] end
                    // up as 12.
                    foreach(GroupFunctionType funcType in func.Where(val => val != GroupFunctionType.Region))
                    {
                        FeatureInfo feature = mini.Clone() as FeatureInfo;
                        feature.GroupFunction = funcType;
                        list.Add(feature);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the locked type set from scratch on each call, so items unlock once their type
        /// leaves lockFeatureList. Locked features without a type are ignored.
        /// </summary>
        public virtual void UpdateIsEnableOutput(HashSet<FeatureInfo> lockFeatureList)
        {
            var lockedTypeList = new HashSet<AnalysisFeatureType>();
            foreach (var lockFeature in lockFeatureList)
            {
                if(lockFeature.FeatureType.HasValue == false)
                {
                    continue;
                }

                if(ProtocolProvider.OutputFeatureTypeToBaseFeatureTypeDic.ContainsKey(lockFeature.FeatureType.Value))
                {
                    lockedTypeList.Add(ProtocolProvider.OutputFeatureTypeToBaseFeatureTypeDic[lockFeature.FeatureType.Value]);
                }
                else
                {
                    lockedTypeList.Add(lockFeature.FeatureType.Value);
                }
            }

            foreach (var feature in FeatureList)
            {
                // Every item in FeatureList must have a template with a FeatureType here, because
                // .Value is read without a check.
                feature.IsEnableOutput = !(lockedTypeList.Contains(feature.FeatureType.Value));
            }
        }
    }
}
