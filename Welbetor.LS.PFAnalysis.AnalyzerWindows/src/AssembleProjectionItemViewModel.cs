/*
 * Backs one row of the projection assembly list. It pairs a channel's metadata with one projection
 * kind (original, max, min, average, sum or DPC), that kind's parameter object and its Z-stack
 * range, and exposes them as change-notifying properties for binding. Initialize takes everything
 * from one static ProjectionDefine and then attaches the channel through UpdateRefCh_Main, which
 * checks whether stored projection data exists and so picks Load or Create. The Z range is held
 * twice: as the AnalysisZStack and as a cached two-element list behind ZValue, BottomZ and TopZ,
 * with setters writing through to the range and the cache dropped whenever the range changes. Row
 * visibility per analysis dimension comes from the definition's availability table, and
 * GetEffectiveProjection settles the null entries; parameter dialogs are reached by method name
 * through reflection and hand their results to a caller-supplied callback.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 投影画像の合成Itemに対するViewModel
    /// </summary>
    public class AssembleProjectionItemViewModel : ViewModelBase
    {
        /// <summary>
        /// 対象のメタデータ[Ch単位]
        /// </summary>
        private Channel metaCh;

        /// <summary>
        /// 投影画像に対する定義
        /// </summary>
        private ProjectionDefine define;

        /// <summary>
        /// 投影画像に対する定義
        /// </summary>
        private ProjectionType source;

        /// <summary>
        /// 投影画像に対する定義
        /// </summary>
        private IProjectionParameter parameter;

        /// <summary>
        /// Z積み方向の対象範囲
        /// </summary>
        private AnalysisZStack zRange;
        
        /// <summary>
        /// プロジェクション画像の作成方法
        /// </summary>
        private ProjectionDataMode projectionMode;

        /// <summary>
        /// プロジェクション画像ファイルが存在するか
        /// </summary>
        private bool existsFileData;

        /// <summary>
        /// 投影画像の解析対象投影枚数次元数に紐づく使用可用性[解析対象投影枚数次元:解析対象投影枚数可用性]
        /// </summary>
        private UseProjectionWithDimension useProjection;

        /// <summary>
        /// Visible
        /// </summary>
        private Visibility isVisible;

        /// <summary>
        /// 投影画像の最小値,最大値の配列
        /// </summary>
        private List<int> zValue;




        /// <summary>
        /// Z数
        /// </summary>
        private int minZ = 1;

        /// <summary>
        /// Z数
        /// </summary>
        private int maxZ = 1;


        /// <summary>
        /// 対象のメタデータ[Ch単位]
        /// </summary>
        public Channel MetaCh
        {
            get { return metaCh; }
            set
            {
                // The new channel is stored before the bounds are read, because MaxZ and the
                // clamping below both use its slice count.
                metaCh = value;
                this.RaisePropertyChanged("MetaCh");
                this.MinZ = 1;
                // The Z selection bounds follow the channel, e.g. 10 slices give sliders from 1 to
                // 10.
                this.MaxZ = metaCh.ZScliceCount;
                // Reading ZValue builds the cached list from zRange, or [1, 1] without a range,
                // when it is empty, so the ends compared below reflect the current range.
                if (this.ZValue != null)
                {
                    List<int> tmp = new List<int>() { this.BottomZ, this.TopZ };
                    // Each end is clamped on its own into [minZ, maxZ]; e.g. Bottom 3 and Top 12
                    // on a 10-slice channel give [3, 10].
                    if (this.BottomZ < this.minZ) { tmp[0] = this.minZ; }
                    else if (this.BottomZ > this.maxZ) { tmp[0] = this.maxZ; }

                    if (this.TopZ < minZ) { tmp[1] = this.minZ; }
                    else if (this.TopZ > this.maxZ) { tmp[1] = this.maxZ; }


                    // The pair is written back only when an end moved, because assigning ZValue
                    // pushes both ends into zRange and raises notifications.
                    if (tmp[0] != this.BottomZ || tmp[1] != this.TopZ)
                    {
                        this.ZValue = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// 登録リストの対象投影画像に対する定義
        /// </summary>
        public ProjectionDefine Define
        {
            get { return define; }
            set
            {
                define = value;
                this.RaisePropertyChanged("Define");
            }
        }


        /// <summary>
        /// 対象投影画像に対する定義
        /// </summary>
        public ProjectionType Source
        {
            get { return source; }
            set
            {
                source = value;
                this.RaisePropertyChanged("Source");
                // ProjectionStr is computed from Source, so it is re-announced with it.
                this.RaisePropertyChanged("ProjectionStr");
            }
        }

        /// <summary>
        /// 対象投影画像に対する定義(文字列)
        /// </summary>
        public string ProjectionStr
        {
            // The None kind stands for the unprojected image and is shown as Original. Other kinds
            // show their enum name, the same string that is matched against the channel's
            // ProjectionList entries.
            get { return (source == ProjectionType.None ? "Original" : source.ToString()); }
        }

        /// <summary>
        /// 対象投影画像に対する定義
        /// </summary>
        public IProjectionParameter Parameter
        {
            get { return parameter; }
            set
            {
                parameter = value;
                this.RaisePropertyChanged("Parameter");
                // HasParameter and CanEditProjectionMode depend on whether a parameter is present.
                this.RaisePropertyChanged("HasParameter");
                this.RaisePropertyChanged("CanEditProjectionMode");
                // The mode follows the new parameter's file preference: IsPriorityToFile true
                // gives Load, false gives Create. A null parameter leaves the mode unchanged.
                if (parameter != null) ProjectionMode = parameter.IsPriorityToFile ? ProjectionDataMode.Load : ProjectionDataMode.Create;

                // The DPC-facing properties read through the parameter, so they are re-announced
                // whenever it is replaced.
                this.RaisePropertyChanged("AlphaType");
                this.RaisePropertyChanged("ContrastAbsValue");
                this.RaisePropertyChanged("DPCMode");
            }
        }

        /// <summary>
        /// Z積み対象範囲
        /// </summary>
        public AnalysisZStack ZRange
        {
            get { return zRange; }
            set
            {
                this.zRange = value;
                // Dropping the cached list makes the next ZValue read rebuild it from the new
                // range; otherwise BottomZ and TopZ would go on showing the old ends.
                this.zValue = null;
                this.RaisePropertyChanged("ZRange");
                this.RaisePropertyChanged("ZValue");
                this.RaisePropertyChanged("TopZ");
                this.RaisePropertyChanged("BottomZ");
                this.RaisePropertyChanged("ZStackTarget");
            }
        }

        /// <summary>
        /// プロジェクション画像の作成方法
        /// </summary>
        public ProjectionDataMode ProjectionMode
        {
            get { return projectionMode; }
            set
            {
                projectionMode = value;
                this.RaisePropertyChanged("ProjectionMode");
                this.RaisePropertyChanged("CanEditParameter");
                // Keeps the parameter's file flag in step with the mode, the reverse of the
                // Parameter setter: Load sets it true, while Create and None set it false. This is
                // how a Load/Create choice reaches the parameter object.
                if (parameter != null) parameter.IsPriorityToFile = projectionMode == ProjectionDataMode.Load;
            }
        }

        /// <summary>
        /// プロジェクション画像の出力方法を変更できるか
        /// </summary>
        public bool CanEditProjectionMode
        {
            // A choice between loading and creating exists only when a parameter is present, the
            // channel holds original data to build from, and stored projection data exists to
            // load.
            get { return this.HasParameter && metaCh.HasOriginalData && ExistsFileData; }
        }

        /// <summary>
        /// プロジェクション画像の出力方法が可視状態か
        /// </summary>
        public Visibility VisbleEditProjectionMode { get { return this.projectionMode == ProjectionDataMode.None ? Visibility.Hidden : Visibility.Visible; } }

        /// <summary>
        /// プロジェクション画像の作成方法
        /// </summary>
        public bool CanEditParameter
        {
            // Parameters are editable only when the projection will be computed from original data
            // (Create). In Load mode the stored data is used as it is.
            get { return this.HasParameter && metaCh.HasOriginalData && ProjectionMode == ProjectionDataMode.Create; }
        }

        /// <summary>
        /// 設定パラメータが持つか
        /// </summary>
        public bool HasParameter
        {
            // Null for the None definition, whose parameter function returns null.
            get { return parameter != null; }
        }

        /// <summary>
        /// プロジェクション画像ファイルが存在するか
        /// </summary>
        public bool ExistsFileData
        {
            get { return this.existsFileData; }
            set
            {
                this.existsFileData = value;
                this.RaisePropertyChanged("ExistsFileData");
                // CanEditProjectionMode depends on this flag, so it is re-announced here.
                this.RaisePropertyChanged("CanEditProjectionMode");
            }
        }

        /// <summary>
        /// 投影画像の解析対象投影枚数次元数に紐づく使用可用性[解析対象投影枚数次元:解析対象投影枚数可用性]
        /// </summary>
        public UseProjectionWithDimension UseProjection
        {
            get { return this.useProjection; }
            set
            {
                this.useProjection = value;
                this.RaisePropertyChanged("UseProjection");
            }
        }

        /// <summary>
        /// isVisible
        /// </summary>
        public Visibility IsVisible {
            get { return this.isVisible; }
            set { this.isVisible = value; this.RaisePropertyChanged("IsVisible"); }
        }





        public ZStackTargetType ZStackTarget
        {
            // An item without a range, as built by the None definition, reports Range.
            get { return this.zRange == null ? ZStackTargetType.Range : this.zRange.ZStackTarget; }
            set
            {
                if(this.zRange.ZStackTarget != value)
                {
                    this.zRange.ZStackTarget = value;
                    this.RaisePropertyChanged("ZStackTarget");
                }
            }
        }

        /// <summary>
        /// Z積んだ画像の選択範囲[0]:Min,[1]:Max
        /// </summary>
        public List<int> ZValue
        {
            get 
            {
                // Built lazily from the range, e.g. Min 2 and Max 7 give [2, 7]. This list object
                // is then modified in place by BottomZ and TopZ.
                if (this.zValue == null)
                {
                    this.zValue = this.zRange == null ? 
                        new List<int>() { 1, 1 } : 
                        new List<int>() { this.zRange.ZStackRange.Min, this.zRange.ZStackRange.Max };
                }
                return this.zValue; 
            }
            set
            {
                // The given list becomes the cache itself, and each end is copied into zRange only
                // when it differs.
                this.zValue = value;
                if(this.zRange.ZStackRange.Min != value[0]) this.zRange.ZStackRange.Min = value[0];
                if(this.zRange.ZStackRange.Max != value[1]) this.zRange.ZStackRange.Max = value[1];
                this.RaisePropertyChanged("ZValue");
                this.RaisePropertyChanged("BottomZ");
                this.RaisePropertyChanged("TopZ");

            }
        }
        /// <summary>
        /// Z積んだ画像の選択範囲[0]:Min
        /// </summary>
        public int BottomZ
        {
            // Reading through ZValue means the first read also builds the cache.
            get { return ZValue[0]; }
            set
            {
                // The comparison is made against the stored range rather than the cached list;
                // both are updated together so they stay equal.
                if (zRange.ZStackRange.Min != value)
                {
                    zRange.ZStackRange.Min = value;
                    ZValue[0] = value;
                    this.RaisePropertyChanged("BottomZ");
                    this.RaisePropertyChanged("ZValue");
                }
            }
        }

        /// <summary>
        /// Z積んだ画像の選択範囲[1]:Max
        /// </summary>
        public int TopZ
        {
            get { return ZValue[1]; }
            set
            {
                // Same write-through as BottomZ, for the upper end of the selection.
                if (zRange.ZStackRange.Max != value)
                {
                    zRange.ZStackRange.Max = value;
                    ZValue[1] = value;
                    this.RaisePropertyChanged("TopZ");
                    this.RaisePropertyChanged("ZValue");
                }
            }
        }

        /// <summary>
        /// Z数
        /// </summary>
        public int MinZ
        {
            get { return minZ; }
            set
            {
                // Set to 1 by the MetaCh setter, which also uses this field as the lower clamp.
                minZ = value;
                this.RaisePropertyChanged("MinZ");
            }
        }

        /// <summary>
        /// Z数
        /// </summary>
        public int MaxZ
        {
            get { return maxZ; }
            set
            {
                // Set to the channel's slice count when a channel is attached, and used as the
                // upper clamp.
                maxZ = value;
                this.RaisePropertyChanged("MaxZ");
            }
        }

        /// <summary>
        /// ViewModelによる陰影化閾値のプロパティ
        /// </summary>
        public DPCParameterViewModel.AlphaValueType AlphaType
        {
            get
            {
                // Three is the result for parameters other than DPCParameter and when Alpha
                // matches no member.
                DPCParameterViewModel.AlphaValueType ret = DPCParameterViewModel.AlphaValueType.Three;
                if (this.Parameter is DPCParameter)
                {
                    DPCParameter parameter = this.Parameter as DPCParameter;
                    foreach (DPCParameterViewModel.AlphaValueType type in Enum.GetValues(typeof(DPCParameterViewModel.AlphaValueType)))
                    {
                        // Alpha is a float compared against each member's integer value: e.g.
                        // Alpha 3.0 matches a member whose value is 3, while 2.5 matches none and
                        // leaves the default.
                        if ((int)type == parameter.Alpha)
                        {
                            ret = type;
                            break;
                        }
                    }
                }
                return ret;
            }
            set
            {
                // The member's integer value is stored as the float Alpha. For other parameter
                // kinds only the notification is raised.
                if (this.Parameter is DPCParameter) (this.Parameter as DPCParameter).Alpha = (float)value;
                this.RaisePropertyChanged("AlphaType");
            }
        }

        /// <summary>
        /// ViewModelによるコントラスト強度のプロパティ
        /// </summary>
        public float ContrastAbsValue
        {
            get
            {
                // Parameters other than DPCParameter report a fixed 1.
                return (this.Parameter is DPCParameter) ? (this.Parameter as DPCParameter).ContrastAbsValue : 1;
            }
            set
            {
                if (this.Parameter is DPCParameter) (this.Parameter as DPCParameter).ContrastAbsValue = value;
                this.RaisePropertyChanged("ContrastAbsValue");
            }
        }

        /// <summary>
        /// ViewModelによる画像表示モードのプロパティ
        /// </summary>
        public DPCModeType DPCMode
        {
            get
            {
                // Parameters other than DPCParameter report Simple.
                return (this.Parameter is DPCParameter) ? (this.Parameter as DPCParameter).DPCMode : DPCModeType.Simple;
            }
            set
            {
                if (this.Parameter is DPCParameter) (this.Parameter as DPCParameter).DPCMode = value;
                this.RaisePropertyChanged("DPCMode");
            }
        }





        /// <summary>
        /// Constructor
        /// </summary>
        public AssembleProjectionItemViewModel()
        {
        }


        /// <summary>
        /// 投影画像に関する定義[なし]
        /// </summary>
        public static ProjectionDefine projectionNone = new ProjectionDefine(ProjectionType.None, ch => null, (temp, min, max) => null, null, new Dictionary<MeasurementBlockType, UseProjectionWithDimension>()
        {
            { MeasurementBlockType.ThreeD_Same_Z,new UseProjectionWithDimension(true,false,true) },
            { MeasurementBlockType.TwoD,new UseProjectionWithDimension(false,null,false) },
            { MeasurementBlockType.ThreeD_Each_Z,new UseProjectionWithDimension(false,false,false) }
        });

        /// <summary>
        /// 投影画像に関する定義[maxIP]
        /// </summary>
        public static ProjectionDefine projectionMaxIP = new ProjectionDefine(ProjectionType.MaxIP, ch => new ProjectionParameter() { IsPriorityToFile = ch.ProjectionList.SingleOrDefault(item => item.ProjectionType == ProjectionType.MaxIP.ToString()) != null }, (tmp, min, max) => tmp, "ShowProjectionParameterWindow", new Dictionary<MeasurementBlockType, UseProjectionWithDimension>()
        {
            { MeasurementBlockType.ThreeD_Same_Z,new UseProjectionWithDimension(false,true,false) },
            { MeasurementBlockType.TwoD,new UseProjectionWithDimension(false,null,false) },
            { MeasurementBlockType.ThreeD_Each_Z,new UseProjectionWithDimension(false,true,false) }
        });

        /// <summary>
        /// 投影画像に関する定義[minIP]
        /// </summary>
        public static ProjectionDefine projectionMinIP = new ProjectionDefine(ProjectionType.MinIP, ch => new ProjectionParameter() { IsPriorityToFile = ch.ProjectionList.SingleOrDefault(item => item.ProjectionType == ProjectionType.MinIP.ToString()) != null }, (tmp, min, max) => tmp, "ShowProjectionParameterWindow", new Dictionary<MeasurementBlockType, UseProjectionWithDimension>()
        {
            { MeasurementBlockType.ThreeD_Same_Z,new UseProjectionWithDimension(false,true,false) },
            { MeasurementBlockType.TwoD,new UseProjectionWithDimension(false,null,false) },
            { MeasurementBlockType.ThreeD_Each_Z,new UseProjectionWithDimension(false,true,false) }
        });

        /// <summary>
        /// 投影画像に関する定義[aveIP]
        /// </summary>
        public static ProjectionDefine projectionAveIP = new ProjectionDefine(ProjectionType.AveIP, ch => new ProjectionParameter() { IsPriorityToFile = ch.ProjectionList.SingleOrDefault(item => item.ProjectionType == ProjectionType.AveIP.ToString()) != null }, (tmp, min, max) => tmp, "ShowProjectionParameterWindow", new Dictionary<MeasurementBlockType, UseProjectionWithDimension>()
        {
            { MeasurementBlockType.ThreeD_Same_Z,new UseProjectionWithDimension(false,true,false) },
            { MeasurementBlockType.TwoD,new UseProjectionWithDimension(false,null,false) },
            { MeasurementBlockType.ThreeD_Each_Z,new UseProjectionWithDimension(false,true,false) }
        });

        /// <summary>
        /// 投影画像に関する定義[sumIP]
        /// </summary>
        public static ProjectionDefine projectionSumIP = new ProjectionDefine(ProjectionType.SumIP, ch => new ProjectionParameter() { IsPriorityToFile = ch.ProjectionList.SingleOrDefault(item => item.ProjectionType == ProjectionType.SumIP.ToString()) != null }, (tmp, min, max) => tmp, "ShowProjectionParameterWindow", new Dictionary<MeasurementBlockType, UseProjectionWithDimension>()
        {
            { MeasurementBlockType.ThreeD_Same_Z,new UseProjectionWithDimension(false,true,false) },
            { MeasurementBlockType.TwoD,new UseProjectionWithDimension(false,null,false) },
            { MeasurementBlockType.ThreeD_Each_Z,new UseProjectionWithDimension(false,true,false) }
        });

        /// <summary>
        /// 投影画像に関する定義[DPC]
        /// </summary>
        public static ProjectionDefine projectionDPC = new ProjectionDefine(ProjectionType.DPC, ch => new DPCParameter() { IsPriorityToFile = ch.ProjectionList.SingleOrDefault(item => item.ProjectionType == ProjectionType.DPC.ToString()) != null }, (tmp, min, max) => new AnalysisZStack() { ZStackTarget = ZStackTargetType.Range, ZStackRange = new MinMax<int>() { Min = min, Max = max } }, "ShowDPCParameterWindow", new Dictionary<MeasurementBlockType, UseProjectionWithDimension>()
        {
            { MeasurementBlockType.ThreeD_Same_Z,new UseProjectionWithDimension(false,true,false) },
            { MeasurementBlockType.TwoD,new UseProjectionWithDimension(false,null,false) },
            { MeasurementBlockType.ThreeD_Each_Z,new UseProjectionWithDimension(false,true,false) }
        });

        /// <summary>
        /// 投影画像に関する定義のリスト
        /// </summary>
        public static List<ProjectionDefine> projectionList = new List<ProjectionDefine>()
        {
            projectionNone, projectionMaxIP, projectionMinIP, projectionAveIP, projectionSumIP, projectionDPC
        };


        /// <summary>
        /// Load corresponds to a parameter whose IsPriorityToFile is true and Create to false. None
        /// hides the mode editor through VisbleEditProjectionMode.
        /// </summary>
        public enum ProjectionDataMode
        {
            None,
            Load,
            Create,
        }



        /// <summary>
        /// 投影画像の合成データに定義
        /// </summary>
        public class ProjectionDefine
        {
            /// <summary>
            /// 投影画像の種類を表すenum
            /// </summary>
            private ProjectionType type;

            /// <summary>
            /// 投影画像のパラメータを取得するメソッド
            /// </summary>
            private Func<Channel, IProjectionParameter> getParameterFunc;

            /// <summary>
            /// ZStack範囲を計算するメソッド
            /// </summary>
            private Func<AnalysisZStack, int, int, AnalysisZStack> getAnalysisZStackFunc;

            /// <summary>
            /// 投影画像のパラメータ設定ウィンドウを呼び出すメソッド名
            /// [ShowProjectionParameterWindow] or [ShowDPCParameterWindow] or null
            /// </summary>
            private string showParameterMethodName;

            /// <summary>
            /// 投影画像の解析対象投影枚数次元数に紐づく使用可用性[解析対象投影枚数次元:解析対象投影枚数可用性]
            /// </summary>
            private Dictionary<MeasurementBlockType, UseProjectionWithDimension> useProjectionDic;


            /// <summary>
            /// Constructor
            /// </summary>
            public ProjectionDefine(ProjectionType type, Func<Channel, IProjectionParameter> getParameterFunc, Func<AnalysisZStack, int, int, AnalysisZStack> getAnalysisZStackFunc, string showParameterMethodName, Dictionary<MeasurementBlockType, UseProjectionWithDimension> useProjectionDic)
            {
                // Delegates and table are stored as given. The static definitions are single
                // shared instances, so changing a property on one affects every item built from
                // it.
                this.type = type;
                this.getParameterFunc = getParameterFunc;
                this.getAnalysisZStackFunc = getAnalysisZStackFunc;
                this.showParameterMethodName = showParameterMethodName;
                this.useProjectionDic = useProjectionDic;
            }



            /// <summary>
            /// 投影画像の種類を表すenum
            /// </summary>
            public ProjectionType Type 
            {
                get { return type; }
                set { type = value; }
            }
            /// <summary>
            /// 投影画像のパラメータを取得するメソッド
            /// </summary>
            public Func<Channel, IProjectionParameter> GetParameterFunc
            {
                get { return getParameterFunc; }
                set { getParameterFunc = value; }
            }
            /// <summary>
            /// ZStack範囲を計算するメソッド
            /// </summary>
            public Func<AnalysisZStack, int, int, AnalysisZStack> GetAnalysisZStackFunc
            {
                get { return getAnalysisZStackFunc; }
                set { getAnalysisZStackFunc = value; }
            }
            /// <summary>
            /// 投影画像のパラメータ設定ウィンドウを呼び出すメソッド名
            /// [ShowProjectionParameterWindow] or [ShowDPCParameterWindow] or null
            /// </summary>
            public string ShowParameterMethodName 
            {
                get { return showParameterMethodName; }
                set { showParameterMethodName = value; }
            }
            /// <summary>
            /// 投影画像の解析対象投影枚数次元数に紐づく使用可用性[解析対象投影枚数次元:解析対象投影枚数可用性]
            /// </summary>
            public Dictionary<MeasurementBlockType, UseProjectionWithDimension> UseProjectionDic 
            {
                get { return useProjectionDic; }
                set { useProjectionDic = value; }
            }

        }

        /// <summary>
        /// 投影画像の解析対象投影枚数次元数に紐づく使用可用性[解析対象投影枚数次元:解析対象投影枚数可用性]
        /// </summary>
        public class UseProjectionWithDimension : Dictionary<ZTargetEnum, bool?>
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public UseProjectionWithDimension(bool? canUseTreeD, bool? canUseTwoD, bool? canUseSlice)
            {
                // The keys are the three analysis dimensions the channel step offers; a lookup by
                // any other ZTargetEnum value throws. A null value means availability is decided
                // at run time by GetEffectiveProjection.
                this[ZTargetEnum.ThreeD] = canUseTreeD;
                // In every static definition the TwoD measurement block passes null here, which
                // leaves the 2D dimension to be resolved from the channel.
                this[ZTargetEnum.TwoD] = canUseTwoD;
                this[ZTargetEnum.Slice] = canUseSlice;
            }



            /// <summary>
            /// 三次元で使用できるかどうか
            /// </summary>
            public bool? CanUseTreeD { get { return this[ZTargetEnum.ThreeD]; } }

            /// <summary>
            /// [2D=対象面,Slice]で使用できるかどうか
            /// </summary>
            public bool? CanUseTwoD { get { return this[ZTargetEnum.TwoD]; } }

            /// <summary>
            /// スライスで使用できるかどうか
            /// </summary>
            public bool? CanUseSlice { get { return this[ZTargetEnum.Slice]; } }


        }




        /// <summary>
        /// メタデータへの反映
        /// </summary>
        /// <param name="define">投影画像に対する定義</param>
        /// <param name="metaCh">参照元のチャンネルメタデータ</param>
        /// <param name="type">メジャメントブロック要素の種類</param>
        /// <param name="tempAnalysisZStask">Z積み設定一時保存クラス</param>
        public void Initialize(ProjectionDefine define, Channel metaCh, MeasurementBlockType type, AnalysisZStack tempAnalysisZStask)
        {
            // 定義に基づいて初期化
            this.Define = define;
            // Source must be set before UpdateRefCh_Main, which reads it to decide between
            // original data and a stored projection.
            this.Source = define.Type;
            // Gives null for the None definition. The other definitions create a new parameter
            // whose IsPriorityToFile is true when the channel's ProjectionList has one entry with
            // this kind's name (SingleOrDefault throws on more than one). Setting Parameter also
            // sets ProjectionMode from that flag.
            this.Parameter = define.GetParameterFunc(metaCh);
            // The bounds passed are slice 1 to the channel's slice count. None yields no range,
            // and the four intensity projections return the temporary object passed in, so items
            // given the same object share one range. DPC gets a fresh Range over the full span,
            // e.g. 1..20 for 20 slices.
            this.ZRange = define.GetAnalysisZStackFunc(tempAnalysisZStask, 1, metaCh.ZScliceCount);
            // Throws KeyNotFoundException for a block type missing from the definition's table;
            // the shown definitions cover ThreeD_Same_Z, TwoD and ThreeD_Each_Z.
            this.UseProjection = define.UseProjectionDic[type];
            // Attaching the channel last clamps the Z selection to its slice count and replaces
            // the mode set through Parameter with one based on data existence. IsVisible is not
            // set here; UpdateRefCh or UpdateAnalysisDimension sets it.
            this.UpdateRefCh_Main(metaCh);
        }

        /// <summary>
        /// メタデータへの参照設定(UIへの反映はしない)
        /// </summary>
        /// <param name="analysisDimension">参照元の解析対象投影枚数次元数</param>
        /// <param name="metaCh">参照元のチャンネルメタデータ</param>
        public void UpdateRefCh(ZTargetEnum analysisDimension, Channel metaCh)
        {
            // Passing the current channel again changes nothing, including visibility.
            if (metaCh == this.metaCh) { return; }
            this.UpdateRefCh_Main(metaCh);
            // Visibility is recomputed after the swap because unresolved availability entries
            // depend on the channel's slice count, original data and stored projections.
            this.IsVisible = this.GetEffectiveProjection(analysisDimension) ? Visibility.Visible : Visibility.Collapsed;

        }
        /// <summary>
        /// メタデータへの参照設定(UIへの反映はしない)
        /// </summary>
        /// <param name="metaCh">参照元のチャンネルメタデータ</param>
        private void UpdateRefCh_Main(Channel metaCh)
        {
            // Initialize calls this directly, so the same guard is needed here; on a fresh item
            // the field is still null and the channel is attached.
            if (metaCh == this.metaCh) { return; }
            // Assigned before ExistsFileData so that the CanEditProjectionMode notification it
            // raises reads the new channel.
            this.MetaCh = metaCh;
            if (this.source == ProjectionType.None)
            {
                // For the original image the data to load is the channel's own original data.
                this.ExistsFileData = metaCh.HasOriginalData;
            }
            else
            {
                string sourceStr = this.source.ToString();
                // Entries are matched by the enum name, as in the static parameter functions; more
                // than one matching entry makes SingleOrDefault throw.
                this.ExistsFileData = metaCh.ProjectionList.SingleOrDefault(item => item.ProjectionType == sourceStr) != null;
            }
            // Existing data starts the item in Load, otherwise Create. Through the ProjectionMode
            // setter this also rewrites the parameter's IsPriorityToFile.
            this.ProjectionMode = ExistsFileData ? ProjectionDataMode.Load : ProjectionDataMode.Create;
        }


        /// <summary>
        /// Z積みの設定範囲を更新する
        /// </summary>
        public void UpdateZStackRange(AnalysisZStack value)
        {
            // The existing range object is kept and given the new value through SetValue, so
            // holders of the same instance see the change. An item without a range ignores the
            // value but still re-announces its Z properties.
            if (this.zRange != null) this.zRange.SetValue(value);
            // Clearing the cache makes TopZ and BottomZ reread the updated range.
            this.zValue = null;
            this.RaisePropertyChanged("ZRange");
            this.RaisePropertyChanged("ZValue");
            this.RaisePropertyChanged("TopZ");
            this.RaisePropertyChanged("BottomZ");
            this.RaisePropertyChanged("ZStackTarget");
        }

        /// <summary>
        /// 解析対象投影枚数次元の更新による画像合成定義Visibleの更新
        /// </summary>
        public void UpdateAnalysisDimension(ZTargetEnum analysisDimension)
        {
            // Rows unusable for the chosen dimension are collapsed, so they take no space in the
            // list.
            this.IsVisible = this.GetEffectiveProjection(analysisDimension) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 指定の解析対象投影枚数次元に設定が可能か
        /// </summary>
        public bool GetEffectiveProjection(ZTargetEnum analysisDimension)
        {
            // A fixed true or false from the definition's table decides the result outright.
            bool? res = this.UseProjection[analysisDimension];
            if (res.HasValue) { return res.Value; }
            else
            {
                // Unresolved 2D case: on a channel with more than one slice and original data,
                // every projection kind is offered and the Original row is not. Otherwise a row is
                // offered only if its data exists. E.g. with 12 slices and original data MaxIP
                // shows and Original hides; with 1 slice Original shows when the channel has
                // original data.
                if (analysisDimension == ZTargetEnum.TwoD)
                {
                    return this.metaCh.ZScliceCount > 1 && this.metaCh.HasOriginalData ? this.Source != ProjectionType.None : this.ExistsFileData;
                }
                else
                {
                    // Any other unresolved dimension depends only on whether this item's data
                    // exists.
                    return this.ExistsFileData;
                }

            }
        }





        /// <summary>
        /// 画像合成設定ウィンドウを表示する
        /// </summary>
        public void ShowParameterWindow(Action<ProjectionType, IProjectionParameter, AnalysisZStack> updateProjectionAction, ChannelSetting chSetting)
        {
            // Nothing is shown for the None definition, which has no parameter, or for a
            // definition without a method name.
            if (!this.HasParameter || define.ShowParameterMethodName == null || define.ShowParameterMethodName == "") { return; }
            Type type = this.GetType();
            // The name must match one of the private instance methods below, which take the same
            // two arguments as this method.
            MethodInfo method = type.GetMethod(define.ShowParameterMethodName, BindingFlags.NonPublic | BindingFlags.Instance);
            // An exception thrown inside the invoked method arrives wrapped in
            // TargetInvocationException.
            method.Invoke(this, new object[] { updateProjectionAction, chSetting });
        }

        /// <summary>
        /// マキシマム・ミニマム・平均・和画像の合成設定ウィンドウを表示する
        /// </summary>
        private void ShowProjectionParameterWindow(Action<ProjectionType, IProjectionParameter, AnalysisZStack> updateProjectionAction, ChannelSetting chSetting)
        {
            ProjectionParameterViewModel vm = new ProjectionParameterViewModel();
            // The dialog receives the current kind, parameter and range, with slice bounds 1 to
            // the channel's slice count.
            vm.Initialize(this.source, this.parameter, this.ZRange, 1, this.metaCh.ZScliceCount, this.metaCh, chSetting);
            ProjectionParameterSettingWindow window = new ProjectionParameterSettingWindow()
            {
                Owner = ViewModelBase.GetTargetWindow(this),
                DataContext = vm
            };
            // ShowDialog blocks until the window closes, and only a true result counts as
            // confirmation, so cancelling or closing passes nothing on.
            bool? res = window.ShowDialog();
            // This method changes nothing on the item itself; the callback receives the dialog's
            // kind, parameter and range and decides what to apply.
            if (res.HasValue && res.Value) { updateProjectionAction(vm.ProjectionType, vm.Source, vm.ZRange); }
            // The dialog view model is disposed whether or not the user confirmed.
            vm.Dispose();
        }
        
        /// <summary>
        /// 陰影化画像の合成設定ウィンドウを表示する
        /// </summary>
        private void ShowDPCParameterWindow(Action<ProjectionType, IProjectionParameter, AnalysisZStack> updateProjectionAction, ChannelSetting chSetting)
        {
            DPCParameterViewModel vm = new DPCParameterViewModel();
            // The parameter is passed as DPCParameter; the DPC definition's parameter function
            // creates that type and is the only definition naming this method.
            vm.Initialize(this.parameter as DPCParameter, this.ZRange, 1, this.metaCh.ZScliceCount, this.metaCh, chSetting);
            DPCParameterSettingWindow window = new DPCParameterSettingWindow()
            {
                Owner = ViewModelBase.GetTargetWindow(this),
                DataContext = vm
            };
            bool? res = window.ShowDialog();
            // As with the other dialog, results reach the caller only through the callback and
            // only on confirmation.
            if (res.HasValue && res.Value) { updateProjectionAction(vm.ProjectionType, vm.Source, vm.ZRange); }
            vm.Dispose();
        }
    }
}
