/*
 * Colors pie slices and picks out slices whose data matches a set of ids. The Color list from the
 * base class and Data are walked by the same index, and only entries with data get a brush, so
 * brush positions count only non-empty slices. HighLightPie finds the matching entries, ResetColor
 * restores the normal brushes, and HighLightColor paints matches black and hands their slice
 * positions to SetExplodedSlices.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.DBManager;
using GalaSoft.MvvmLight;
using Infragistics.Controls.Charts;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class PieChartViewModel : ChartPositionColorViewModelBase
    {
        IndexCollection indexCollection;
        public IndexCollection IndexCollection
        {
            get { return indexCollection; }
            set
            {
                indexCollection = value;
                RaisePropertyChanged("IndexCollection");
            }
        }

        Infragistics.BrushCollection brushCollection = new Infragistics.BrushCollection();
        public Infragistics.BrushCollection BrushCollection
        {
            get { return brushCollection; }
            set
            {
                brushCollection = value;
                RaisePropertyChanged("BrushCollection");
            }
        }

        /// <summary>
        /// Stored only; the setter raises no change notification.
        /// </summary>
        bool isShowPercent = true;

        public bool IsShowPercent
        {
            get { return isShowPercent; }
            set { isShowPercent = value; }
        }

        bool isShowCount = true;

        public bool IsShowCount
        {
            get { return isShowCount; }
            set { isShowCount = value; }
        }

        public PieChartViewModel()
        {
        }
        public PieChartViewModel(CellChartKey key, ChartSettingViewModelBase settingBase)
        {
            this.CellChartKey = key;
            SettingBase = settingBase;
        }

        /// <summary>
        /// Rebuilds one brush for each Color entry whose Data list is not empty, and clears every
        /// exploded slice. Data must have at least as many lists as there are colors.
        /// </summary>
        public void ResetColor()
        {
            BrushCollection.Clear();
            int index = 0;
            foreach (System.Windows.Media.Color c in Color)
            {
                if (this.Data[index].Count > 0)
                {
                    BrushCollection.Add(new SolidColorBrush(c));
                }
                index++;
            }
            if (SetExplodedSlices != null)
            SetExplodedSlices(new System.Collections.Generic.List<int>());
        }
        /// <summary>
        /// Takes indexes into Data and changes them to slice positions by taking away the empty
        /// lists before each one. For Data counts [3, 0, 5] and indexs [2], slice 1 turns black and
        /// is exploded.
        /// </summary>
        public void HighLightColor(System.Collections.Generic.List<int> indexs)
        {
            int index = 0;
            int eat = 0;
            System.Collections.Generic.List<int> indexs1 = new System.Collections.Generic.List<int>();
            BrushCollection.Clear();
            foreach (System.Windows.Media.Color c in Color)
            {
                if (this.Data[index].Count!=0)
                {
                    if (indexs.Contains(index))
                    {
                        BrushCollection.Add(new SolidColorBrush(Colors.Black));
                        indexs1.Add(index-eat);
                    }
                    else
                    {
                        BrushCollection.Add(new SolidColorBrush(c));

                    }
                }
                else
                {
                    // An empty entry has no brush, so later matches move down one position.
                    eat++;
                }
                index++;
            }
            // Nothing happens when no handler has been set.
            if (SetExplodedSlices!=null)
            SetExplodedSlices(indexs1);
        }

        /// <summary>
        /// Collects the Data index of each list that holds a feature with an id in ids. The id
        /// entry must hold a boxed long.
        /// </summary>
        public void HighLightPie(bool isSingle, System.Collections.Generic.HashSet<long> ids, string idColumnName)
        {
            // Colors are reset first, but HighLightColor clears and rebuilds the brushes again
            // anyway.
            this.ResetColor();
            System.Collections.Generic.HashSet<int> indexs = new System.Collections.Generic.HashSet<int>();
            int index = 0;
            foreach (System.Collections.Generic.List<IFeatureData> list in this.Data)
            {
                foreach (IFeatureData feature in list)
                {
                    long l = (long)feature.DataDic[idColumnName];
                    if (ids.Contains(l))
                    {
                        indexs.Add(index);
                    }
                }
                index++;
            }
            this.HighLightColor(indexs.ToList());
        }

        /// <summary>
        /// Handler that gets slice positions counted over non-empty entries only; an empty list
        /// means no slice is exploded.
        /// </summary>
        public Action<System.Collections.Generic.List<int>> SetExplodedSlices {get;set;}
    }
}
