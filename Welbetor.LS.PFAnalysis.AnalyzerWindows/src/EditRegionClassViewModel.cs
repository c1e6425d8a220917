/*
 * Keeps the editable list of region classes for one region parameter, lets the user add, delete
 * and copy classes, and writes the edits back as a new parameter. Initialize must run first: it
 * stores the parameter, the index tuples and the tab, builds one class view model per stored class
 * with a cycled palette color, filters which classes are shown and creates outline shapes for area
 * classes. Visibility is recomputed by matching each class's T, Row, Column and F, and in Slice
 * mode its Z, against tuples picked from Indexes by tab. ClassesVM and RegionShapeViewModels are
 * shared state that SetRegionShape and DeleteClass keep in step, linked through each shape's
 * RegionClass.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class EditRegionClassViewModel : PF.ControlLibrary.ViewModelBase, IDisposable
    {
        #region Property

        /// <summary>
        /// Palette of ten colors picked by position modulo its size, so a class at index 10 gets
        /// Red again, the same as index 0.
        /// </summary>
        private List<Color> defalutColors = new List<Color>
        {
            Colors.Red,
            Colors.Blue,
            Colors.Green,
            Colors.Cyan,
            Colors.Magenta,
            Colors.Yellow,
            Colors.Pink,
            Colors.Brown,
            Colors.YellowGreen,
            Colors.Violet
        };

        /// <summary>
        /// Each tuple is read as T, Row, Column, F and Z in Item1 to Item5, both when a class is
        /// created and when visibility is filtered.
        /// </summary>
        private List<Tuple<int, int, int, int, int>> indexes = new List<Tuple<int, int, int, int, int>>();
        private int selectedTabIndex;
        private ZTargetEnum zTarget;
        private int currentNumber;
        private RegionClassViewModel selectedRegionClassViewModel;
        private ObservableCollection<RegionClassViewModel> classesVM = new ObservableCollection<RegionClassViewModel>();
        private ObservableCollection<RegionShapeViewModelBase> regionShapeViewModels = new ObservableCollection<RegionShapeViewModelBase>();

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action Event_DeleteRegion = () => { };

        public event Action Event_CanRegionWrite = () => { };

        private RelayCommand addClassCommand;

        /// <summary>
        /// ロガー
        /// </summary>
        public LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }

        public MLFilterSVMSegProvider Provider { get; set; }

        public RegionParameter Source { get; set; }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set { selectedTabIndex = value; }
        }

        public ZTargetEnum ZTarget
        {
            get { return zTarget; }
            set { zTarget = value; }
        }

        public List<Tuple<int, int, int, int, int>> Indexes
        {
            get { return indexes; }
            set { indexes = value; }
        }

        /// <summary>
        /// Clamps the stored number by tab: tab 0 always gives 0, and tab 1 gives 0 for values of 2
        /// or more, so with tab 1 and a stored 3 the result is 0. Other tabs return the stored
        /// value. AddClass uses it as an index into Indexes.
        /// </summary>
        public int CurrentNumber
        {
            get
            {
                if (SelectedTabIndex == 0)
                {
                    return 0;
                }
                else if (SelectedTabIndex == 1)
                {
                    if (currentNumber >= 2)
                    {
                        return 0;
                    }
                    else
                    {
                        return currentNumber;
                    }
                }

                return currentNumber;
            }
            set { currentNumber = value; }
        }

        public RegionClassViewModel SelectedRegionClassViewModel
        {
            get
            {
                return selectedRegionClassViewModel;
            }

            // IsDelete depends on the selection, so it is raised here too, and listeners of
            // Event_CanRegionWrite are told that the selection changed.
            set
            {
                selectedRegionClassViewModel = value;
                RaisePropertyChanged("SelectedRegionClassViewModel");

                RaisePropertyChanged("IsDelete");

                Event_CanRegionWrite();
            }
        }

        public ObservableCollection<RegionClassViewModel> ClassesVM
        {
            get
            {
                return classesVM;
            }

            // Only replacing the whole collection raises the count properties. Adding to or
            // removing from the collection does not, so the methods that do so raise them by hand.
            set
            {
                classesVM = value;
                RaisePropertyChanged("ClassesVM");

                RaisePropertyChanged("ClassListDispCount");
                RaisePropertyChanged("ClassListCount");
            }
        }

        public ObservableCollection<RegionShapeViewModelBase> RegionShapeViewModels
        {
            get
            {
                return regionShapeViewModels;
            }

            set
            {
                regionShapeViewModels = value;
                RaisePropertyChanged("RegionShapeViewModels");
            }
        }

        /// <summary>
        /// Counts only the classes whose IsDisplay flag is set by the last visibility pass, by
        /// scanning the whole list each time it is read.
        /// </summary>
        public int ClassListDispCount
        {
            get
            {
                int count = 0;

                foreach (var item in this.ClassesVM)
                {
                    if (item.IsDisplay)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        public int ClassListCount
        {
            get
            {
                return this.ClassesVM.Count;
            }
        }

        public bool IsDelete
        {
            get
            {
                return this.SelectedRegionClassViewModel != null ? true : false;
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// The color is taken from the count before each add, so the n-th stored class gets palette
        /// entry n modulo 10 and keeps its stored Label.
        /// </summary>
        public void Initialize(ZTargetEnum zTarget, RegionParameter paramter, int selectedTabIndex, List<Tuple<int, int, int, int, int>> indexes)
        {
            // 初期値
            this.Source = paramter;
            this.Indexes = indexes;
            this.SelectedTabIndex = selectedTabIndex;
            this.ZTarget = zTarget;

            this.ClassesVM.Clear();
            foreach (var item in paramter.RegionClassList)
            {
                var regionVM = new RegionClassViewModel()
                {
                    RegionAnalysis = item.RegionAnalysis,
                    ZTarget = zTarget,
                    Label = item.Label,
                    T = item.T,
                    Column = item.Column,
                    Row = item.Row,
                    F = item.F,
                    PolygonInfoList = item.PolygonInfoList,
                    Color = defalutColors[this.ClassesVM.Count() % defalutColors.Count]
                };
                this.ClassesVM.Add(regionVM);
            }

            // Passing false for isZChange makes the visibility pass also select the first visible
            // class.
            this.UpdateEditRegionClass(selectedTabIndex, false);

            // 面積分類の場合、背景描画用にRegionShapeを生成
            foreach (var rgVM in this.ClassesVM)
            {
                if (rgVM.RegionAnalysis == RegionAnalysisType.Area)
                {
                    // A null list makes SetRegionShape draw every polygon the class already holds.
                    this.SetRegionShape(rgVM, null);
                }
            }
        }

        #endregion

        /// <summary>
        /// Creates an empty area class at the coordinates of Indexes[CurrentNumber], so Indexes
        /// must hold an entry at that position. The label is one more than the current count.
        /// Having no polygons, the class passes the visibility filter in any Z mode.
        /// </summary>
        private void AddClass()
        {
            var index = this.CurrentNumber;

            var regionVM = new RegionClassViewModel()
            {
                RegionAnalysis = RegionAnalysisType.Area,
                ZTarget = zTarget,
                Label = this.ClassesVM.Count() + 1,
                T = Indexes[index].Item1,
                Row = Indexes[index].Item2,
                Column = Indexes[index].Item3,
                F = Indexes[index].Item4,
                Color = defalutColors[this.ClassesVM.Count() % defalutColors.Count],
                PolygonInfoList = new List<PolygonInfo>()
            };

            regionVM.DisplayUpdate();

            this.ClassesVM.Add(regionVM);

            this.RaisePropertyChanged("ClassListDispCount");
            this.RaisePropertyChanged("ClassListCount");

            // 新規追加したやつを選択
            this.SelectedRegionClassViewModel = regionVM;
        }

        /// <summary>
        /// Builds a class from explicit coordinates and copies the given polygons into a new list.
        /// Unlike the command version, it neither changes the selection nor creates outline shapes.
        /// </summary>
        public void AddClass(int time, int row, int column, int field, List<PolygonInfo> polygonList)
        {
            var regionVM = new RegionClassViewModel()
            {
                RegionAnalysis = RegionAnalysisType.Area,
                ZTarget = zTarget,
                Label = this.ClassesVM.Count() + 1,
                T = time,
                Row = row,
                Column = column,
                F = field,
                Color = defalutColors[this.ClassesVM.Count() % defalutColors.Count],
                PolygonInfoList = new List<PolygonInfo>()
            };

            regionVM.PolygonInfoList.AddRange(polygonList);
            regionVM.DisplayUpdate();

            this.ClassesVM.Add(regionVM);

            this.RaisePropertyChanged("ClassListDispCount");
            this.RaisePropertyChanged("ClassListCount");
        }

        /// <summary>
        /// Does nothing without a selected class. Shapes are made only from the passed list, before
        /// it is appended, so polygons already in the class do not get duplicate shapes.
        /// </summary>
        public void AddZRegion(List<PolygonInfo> polygonList)
        {
            var regionVM = this.SelectedRegionClassViewModel;
            if (regionVM != null)
            {
                this.SetRegionShape(regionVM, polygonList);
                regionVM.PolygonInfoList.AddRange(polygonList);
                regionVM.DisplayUpdate();
            }
        }

        /// <summary>
        /// Merges the region IDs of every class. The set keeps one copy of an ID that several
        /// classes report.
        /// </summary>
        public HashSet<int> GetAllRegionIdList()
        {
            var idList = new HashSet<int>();

            foreach (var class_viewModel in this.ClassesVM)
            {
                class_viewModel.GetRegionIDList().ForEach(item =>
                {
                    idList.Add(item);
                });
            }

            return idList; 
        }

        /// <summary>
        /// コピーできるか
        /// </summary>
        public bool  GetCanCopy()
        {
            // True only when a class is selected and it holds at least one polygon.
            var returnValue = false;

            // 選択中のクラスにRegionの情報があるか
            if (SelectedRegionClassViewModel != null && SelectedRegionClassViewModel.PolygonInfoList.Count > 0)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Adds to the copy rule the need for the selected class's ZList to hold exactly one entry.
        /// </summary>
        public bool GetCanZCopy()
        {
            var returnValue = false;

            // 選択中のクラスにRegionの情報が一つあるか
            if (SelectedRegionClassViewModel != null && SelectedRegionClassViewModel.PolygonInfoList.Count > 0 && SelectedRegionClassViewModel.ZList.Count == 1)
            {
                returnValue = true;
            }

            return returnValue;
        }


        /// <summary>
        /// Uses the same modulo rule as class creation, so index 12 gives the third palette color,
        /// Green.
        /// </summary>
        public Color GetColor(int index)
        {
            return defalutColors[index % defalutColors.Count];
        }

        /// <summary>
        /// Needs a selected class, because it is dereferenced in the first loop. Its outline shapes
        /// are removed first. It is then removed from ClassesVM only if it is among the visible
        /// classes. Afterward every class is renumbered and recolored by position, and the shape
        /// outlines follow.
        /// </summary>
        public void DeleteClass()
        {
            
            // バックグラウンドから対象を削除
            foreach (var item in this.RegionShapeViewModels.ToList())
            {
                if (this.SelectedRegionClassViewModel.Equals(item.RegionClass))
                {
                    this.RegionShapeViewModels.Remove(item);
                }
            }

            // 削除クラスチェンジ
            var classList = this.ClassesVM.Where(item => item.IsDisplay).ToList();
            // The position is read before removal so the selection can move to the class that
            // slides into it.
            var index = classList.IndexOf(this.SelectedRegionClassViewModel);
            if (classList.Contains(this.SelectedRegionClassViewModel))
            {
                if (classList.Remove(this.SelectedRegionClassViewModel))
                {
                    if (ClassesVM.Remove(this.SelectedRegionClassViewModel))
                    {
                        if (classList.Count > 0)
                        {
                            // With visible [A, B, C], deleting B (position 1) leaves [A, C] and
                            // selects C. Deleting C (position 2) leaves [A, B]; 2 is not below 2,
                            // so the last one, B, is selected.
                            this.SelectedRegionClassViewModel = index < classList.Count ? classList[index] : classList[classList.Count - 1];
                        }
                        else
                        {
                            this.SelectedRegionClassViewModel = null;
                        }
                    }
                }
            }

            // Labels and colors come from position, so the classes after a deleted one shift down;
            // for example, the old label 3 becomes 2 and takes palette color 1.
            for (var i = 0; i < ClassesVM.Count; i++)
            {
                ClassesVM[i].Label = i + 1;
                ClassesVM[i].Color = defalutColors[i % defalutColors.Count];
                ClassesVM[i].DisplayUpdate();
            }

            // Shapes keep their own brush, so each outline is rebuilt from its class's new color.
            foreach (var regionShape in RegionShapeViewModels.ToList())
            {
                regionShape.Stroke = new SolidColorBrush(regionShape.RegionClass.Color);
            }

            this.RaisePropertyChanged("ClassListDispCount");
            this.RaisePropertyChanged("ClassListCount");

            this.Event_DeleteRegion();
        }

        #region Update
        /// <summary>
        /// Works on a clone, so Source is replaced only when the end result is assigned. Classes
        /// whose IsExist is false are skipped and do not use a label number. With three classes
        /// where the second does not exist, the exported labels are 1 and 2.
        /// </summary>
        public RegionParameter UpdateSource()
        {
            var source = this.Source.Clone() as RegionParameter;
            source.RegionClassList.Clear();

            var exportNumber = 1;
            foreach (var viewModel in this.ClassesVM)
            {
                var source_area = new RegionClass()
                {
                    RegionAnalysis = viewModel.RegionAnalysis,
                    Label = exportNumber,
                    T = viewModel.T,
                    Column = viewModel.Column,
                    Row = viewModel.Row,
                    F = viewModel.F,
                    PolygonInfoList = new List<PolygonInfo>()
                };

                foreach (var zPolygon in viewModel.PolygonInfoList)
                {
                    // Polygons without points are left out of the export. Those kept get a new
                    // PolygonInfo that reuses the same PointList object.
                    if (zPolygon.PointList.Count > 0)
                    {
                        // Z毎のPolygonの作成
                        var polygonInfo = new PolygonInfo
                        {
                            Z = zPolygon.Z,
                            RegionID = zPolygon.RegionID,
                            PointList = zPolygon.PointList
                        };

                        source_area.PolygonInfoList.Add(polygonInfo);
                    }
                }

                if (viewModel.IsExist)
                {
                    source.RegionClassList.Add(source_area);
                    exportNumber++;
                }
            }

            this.Source = source;

            return source;
        }
        #endregion

        #region Update

        /// <summary>
        /// 座標設定
        /// ※保存せずにModel作成
        /// </summary>
        /// <param name="number"></param>
        public void SetLocation(int selectedIndex, int number, Tuple<int, int, int, int, int> tupIndex)
        {
            // A change in Z (Item5) is passed on as isZChange, which keeps the current selection
            // instead of jumping to the first visible class.
            var isZChange = false;
            if (this.Indexes[number].Item5 != tupIndex.Item5)
            {
                isZChange = true;
            }

            this.Indexes[number] = tupIndex;

            this.UpdateEditRegionClass(selectedIndex, isZChange);
        }

        /// <summary>
        /// Tab 0 matches against Indexes[0] only, tab 1 against entries 0 and 1, and tab 2 against
        /// entries 0 to 3. Any other tab is treated like tab 0. Indexes must be long enough for the
        /// tab given, and an empty list changes nothing.
        /// </summary>
        public void UpdateEditRegionClass(int selectedIndex, bool isZChange = false)
        {
            if (this.Indexes.Count > 0)
            {
                var tupIndex = new List<Tuple<int, int, int, int, int>>();
                tupIndex.Add(this.Indexes[0]);

                // 再分類を行ったとき、両方のタブの分類クラスが表示されて欲しいので
                // それにあったようにIndexesの設定を行う。
                if (selectedIndex == 1)
                {
                    tupIndex.Add(this.Indexes[1]);
                }
                else if (selectedIndex == 2)
                {
                    tupIndex.Add(this.Indexes[1]);
                    tupIndex.Add(this.Indexes[2]);
                    tupIndex.Add(this.Indexes[3]);
                }

                this.SetRegionClassVMVisibility(tupIndex, isZChange);

                this.RaisePropertyChanged("ClassListDispCount");
            }
        }

        // 表示するクラスを振り分ける。
        private void SetRegionClassVMVisibility(List<Tuple<int, int, int, int, int>> tupIndex, bool isZChange)
        {
            foreach (var item in this.ClassesVM)
            {
                var flg = false;
                foreach (var t in tupIndex)
                {
                    if (item.T == t.Item1 &&
                        item.Row == t.Item2 &&
                        item.Column == t.Item3 &&
                        item.F == t.Item4)
                    {
                        // 追加できるクラスは
                        // ポリゴンが存在しない
                        // Z考慮しない、
                        // Zが一致するもの
                        if (item.PolygonInfoList.Count == 0 || this.zTarget != ZTargetEnum.Slice || item.ZList.Contains(t.Item5))
                        {
                            flg = true;
                            break;
                        }
                    }
                }

                item.IsDisplay = flg;
            }

            // Unless Z alone changed, the first visible class is selected, which may be null when
            // none is visible.
            if (ClassesVM.Count > 0 && !isZChange)
            {
                this.SelectedRegionClassViewModel = this.ClassesVM.Where(item => item.IsDisplay).FirstOrDefault();
            }
        }

        /// <summary>
        /// Makes one editable area shape per polygon, outlined in the class color and holding the
        /// polygon in Sources. Points stay unset when a polygon has no points. Shapes are added to
        /// the shared collection that DeleteClass later searches by RegionClass.
        /// </summary>
        public void SetRegionShape(RegionClassViewModel regionVM, List<PolygonInfo> infoList = null)
        {
            foreach (var item in infoList != null ? infoList : regionVM.PolygonInfoList)
            {
                var regionShape = new PolygonRegionShapeViewModel()
                {
                    RegionAnalysisType = RegionAnalysisType.Area
                };

                regionShape.RegionClass = regionVM;
                regionShape.Stroke = new SolidColorBrush(regionVM.Color);
                if (item.PointList.Count > 0)
                {
                    regionShape.Points = new System.Windows.Media.PointCollection();
                    item.PointList.ForEach(c =>
                    {
                        regionShape.Points.Add(new System.Windows.Point()
                        {
                            X = (double)c.X,
                            Y = (double)c.Y
                        });
                    });
                }

                regionShape.Sources.Add(item);

                regionShape.IsEdit = true;

                RegionShapeViewModels.Add(regionShape);
            }
        }
        #endregion




        #region Command

        /// <summary>
        /// The command is created once on first read, and its can-execute check always returns
        /// true.
        /// </summary>
        public ICommand AddClassCommand
        {
            get
            {
                if (this.addClassCommand == null)
                {
                    this.addClassCommand = new RelayCommand(() =>
                    {
                        this.AddClass();
                    }, () =>
                    {
                        return true;
                    });
                }

                return this.addClassCommand;
            }
        }
        #endregion

#region Dispose

        /// <summary>
        /// Disposes each class view model but leaves both collections and the shapes as they are.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in ClassesVM)
            {
                item.Dispose();
            }
        }

        #endregion
    }
}
