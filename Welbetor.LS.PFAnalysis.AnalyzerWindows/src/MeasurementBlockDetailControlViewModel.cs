/*
 * Shows the details of one measurement block in the panel. Initialize sets the block, which also
 * signals the derived Name and Description. It then prepares the embedded container view model
 * with the container and the block's well list, builds one channel view model per channel, and
 * turns the block's timelapse entries into interval rows. AnalysisWellList passes its value on to
 * the container view model's SelectedWellList, where it is applied at once or cached until a well
 * grid is supplied. IsCurrent sets the title's color and weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Measurementパネルの右側のコントロール(ビューモデル)
    /// </summary>
    public class MeasurementBlockDetailControlViewModel : ViewModelBase
    {
        private MeasurementBlock block;
        private Dictionary<int, Camera> cameraDic = new Dictionary<int, Camera>();
        private List<MeasurementChListControlViewModel> chList = new List<MeasurementChListControlViewModel>();
        /// <summary>
        /// Created up front, so Initialize can call into it without a null check.
        /// </summary>
        private MeasurementContainerViewModel containerViewModel = new MeasurementContainerViewModel();
        /// <summary>
        /// Three states: null gives a black, normal-weight title, false gives gray and normal
        /// weight, and true gives blue and bold.
        /// </summary>
        private bool? isCurrent = null;
        private List<PointInt> analysisWellList;
        private List<Tuple<string, int, int, bool>> intervalInfo;

        public virtual MeasurementBlock Block
        {
            get { return block; }
            set
            {
                block = value;
                RaisePropertyChanged("Block");
                // Name and Description are computed from Block, so their bindings are refreshed
                // here.
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Description");
            }
        }

        public string Name
        {
            get
            {
                if (Block == null)
                    return null;

                // A block with no name falls back to its ID; for example, ID 3 shows as "Block 3".
                if (Block.Name == null || Block.Name == "")
                {
                    return "Block " + Block.ID;
                }
                else
                {
                    return Block.Name;
                }
            }
        }

        public string Description
        {
            get
            {
                // With no block, the result is an empty string; a block's own Description may
                // still be null, and IsVisibleDescription treats null and empty alike.
                if (Block == null)
                    return "";

                return Block.Description;
            }
        }

        public Visibility IsVisibleDescription
        {
            get { return Description == null || Description == "" ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Dictionary<int, Camera> CameraDic
        {
            get { return cameraDic; }
            set { cameraDic = value; RaisePropertyChanged("CameraDic"); }
        }

        public List<MeasurementChListControlViewModel> ChList
        {
            get { return chList; }
            set { chList = value; RaisePropertyChanged("ChList"); }
        }

        public MeasurementContainerViewModel ContainerViewModel
        {
            get { return containerViewModel; }
            set { containerViewModel = value; RaisePropertyChanged("ContainerViewModel"); }
        }

        public bool? IsCurrent
        {
            get { return isCurrent; }
            set
            {
                isCurrent = value;
                RaisePropertyChanged("IsCurrent");
                // TitleColor and TitleFontWeight depend only on isCurrent, so they are refreshed
                // along with it.
                RaisePropertyChanged("TitleColor");
                RaisePropertyChanged("TitleFontWeight");
            }
        }

        public Brush TitleColor
        {
            get
            {
                if (isCurrent == null)
                {
                    return Brushes.Black;
                }
                else if (isCurrent == false)
                {
                    return Brushes.Gray;
                }
                else
                {
                    return Brushes.Blue;
                }
            }
        }

        public FontWeight TitleFontWeight
        {
            get
            {
                if (isCurrent == null || isCurrent == false)
                {
                    return FontWeights.Normal;
                }
                else
                {
                    return FontWeights.Bold;
                }
            }
        }

        public List<PointInt> AnalysisWellList
        {
            get { return analysisWellList; }
            // The same list reference is handed to the container view model, which applies it to
            // its grid or caches it.
            set { analysisWellList = value; RaisePropertyChanged("AnalysisWellList"); if (ContainerViewModel != null)  ContainerViewModel.SelectedWellList = analysisWellList; }
        }

        /// <summary>
        /// <para>インターバルの情報</para>
        /// Item1: インターバルの文字列 例) "xxx [ms]"
        /// Item2: 開始Timepoint
        /// Item3: 終了Timepoint
        /// Item4: インターバルが複数あるときTrue
        /// </summary>
        public List<Tuple<string, int, int, bool>> IntervalInfo
        {
            get { return intervalInfo; }
            // VisibleInterval is derived from intervalInfo, so its binding is refreshed here too.
            set { intervalInfo = value; RaisePropertyChanged("IntervalInfo"); RaisePropertyChanged("VisibleInterval"); }
        }

        public Visibility VisibleInterval
        {
            get
            {
                if (intervalInfo == null || intervalInfo.Count <= 0)
                {
                    return Visibility.Collapsed;
                }else{
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 外部から初期化する場合
        /// </summary>
        /// <param name="block"></param>
        /// <param name="container"></param>
        public void Initialize(MeasurementBlock block, SampleContainer container)
        {
            //ウェル情報
            this.Block = block;
            // The block's well list becomes the set of measured wells; this call also clears the
            // container's grid, so a selection set afterwards is cached until SetMeasurementWell
            // supplies a grid.
            this.ContainerViewModel.Initialize(container, block.WellList);

            //計測条件変更
            List<MeasurementChListControlViewModel> list = new List<MeasurementChListControlViewModel>();
            foreach (Channel ch in block.ChannelList)
            {
                MeasurementChListControlViewModel cho = new MeasurementChListControlViewModel();
                cho.Initialize(ch);
                list.Add(cho);
            }
            // The list is built first and then assigned once, so one change notification covers
            // all channels.
            this.ChList = list;

            // タイムラプスのマージ表示（連続している箇所に1つであることの枠表示）
            InitializeTimelaps(block);
        }
        private void InitializeTimelaps(MeasurementBlock block)
        {
            List<Tuple<string, int, int, bool>> timelapsInfo = new List<Tuple<string, int, int, bool>>();
            // With no timelapse entries, IntervalInfo becomes an empty list and the interval
            // display collapses.
            if (block.TimelapsList.Count > 0)
            {
                // Item4 is true for every row when the block has more than one timelapse entry.
                bool hasFrameTimepoint = (block.TimelapsList.Count > 1);
                // One unit is computed from the ticks of all intervals and is then used to format
                // every row.
                string unit = TimeSpanUtil.GetMinUnitFromTick(block.TimelapsList.Select(item => item.Interval.Ticks));
                for (int i = 0; i < block.TimelapsList.Count - 1; i++)
                {
                    // 該当インターバル
                    Timelaps first = block.TimelapsList[i];
                    // Despite its name, this is the next entry, whose timepoint ends the current
                    // row.
                    Timelaps last = block.TimelapsList[i + 1];
                    int value = TimeSpanUtil.GetValueFromTick(first.Interval.Ticks, unit);
                    Tuple<string, int, int, bool> tuple1 = new Tuple<string, int, int, bool>(
                        value + " [" + unit + "]", first.Timepoint, last.Timepoint, hasFrameTimepoint);
                    timelapsInfo.Add(tuple1);
                }

                // 最後のインジケータ
                Timelaps last2 = block.TimelapsList.Last();
                int value2= TimeSpanUtil.GetValueFromTick(last2.Interval.Ticks, unit);
                Tuple<string, int, int, bool> tuple2 = new Tuple<string, int, int, bool>(
                    value2 + " [" + unit + "]", last2.Timepoint, block.TMax, hasFrameTimepoint);
                timelapsInfo.Add(tuple2);
            }

            // This is assigned even when the list is empty, so the visibility binding always
            // refreshes.
            IntervalInfo = timelapsInfo;
        }
    }
}
