/*
 * Holds the cell rows shown in a list view in two linked stores: a dictionary keyed by object ID
 * owns every item, and a bound observable collection is rebuilt from that dictionary's values
 * after each change. Initialize must run first. It clears both stores and loads a well
 * ID-to-caption map from the current FeatureDB. Update then fetches feature data for jump items
 * through the shared chart manager and adds only IDs not yet stored, so the set grows across
 * calls. RemovoObjectData shrinks the set, and SetIsSelected marks rows from a set of IDs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ß CellInformationListView
    /// </summary>
    public class CellInfoObjectViewModel : ViewModelBase, System.IDisposable
    {
        /// <summary>
        /// Ѕќ«фџbindingitem
        /// </summary>
        public class CellInfoObjectItem : ViewModelBase
        {
            /// <summary>
            /// Raises PropertyChanged on every set, even when the value is unchanged, so a bound
            /// view is notified on each SetIsSelected pass.
            /// </summary>
            private bool isSelected = false;
            public bool IsSelected
            {
                get
                {
                    return isSelected;
                }
                set
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }

            private string wellName;
            public string WellName
            {
                get
                {
                    return wellName;
                }
                set
                {
                    this.wellName = value;
                    this.RaisePropertyChanged("WellName");
                }
            }
            public IFeatureData Featuredata { get; set; }
            /// <summary>
            /// Returns the binding path for the well column, which is the literal property name.
            /// </summary>
            static public string GetWellName()
            {
                return "WellName";
            }

            /// <summary>
            /// Builds an indexer binding path into the feature's data dictionary. For example,
            /// "Area" gives "Featuredata.DataDic[Area]". The name is inserted as is, with no
            /// quoting or escaping.
            /// </summary>
            static public string GetFeatureName(string name)
            {
                return "Featuredata.DataDic" + "[" + name + "]";
            }
        }

        #region naib
        /// <summary>
        /// Maps well ID to caption. Only Initialize fills it, and Update reads it to set each new
        /// item's WellName.
        /// </summary>
        Dictionary<int, string> wellDic = new Dictionary<int, string>();
        /// <summary>
        /// картвпетфжqLVjui
        /// </summary>
        private Dictionary<long, CellInfoObjectItem> objectDataDic = new Dictionary<long, CellInfoObjectItem>();
        /// <summary>
        /// The setter replaces the dictionary without raising PropertyChanged and without
        /// rebuilding ObjectDatas, so the two can differ until the next Update or RemovoObjectData.
        /// </summary>
        public Dictionary<long, CellInfoObjectItem> ObjectDataDic
        {
            get { return objectDataDic; }
            set { objectDataDic = value; }
        }

        /// <summary>
        /// ObjectDatas
        /// </summary>
        private ObservableCollection<CellInfoObjectItem> objectDatas = new ObservableCollection<CellInfoObjectItem>();
        /// <summary>
        /// The setter raises PropertyChanged so a binding follows a whole new collection instance,
        /// as assigned by RemovoObjectData. Clear and Add on the existing instance notify through
        /// the collection itself.
        /// </summary>
        public ObservableCollection<CellInfoObjectItem> ObjectDatas
        {
            get { return objectDatas; }
            set
            {
                objectDatas = value;
                this.RaisePropertyChanged("ObjectDatas");
            }
        }

        /// <summary>
        /// v@ui©зHightLight
        /// </summary>
        private bool canHightLightFromListView = true;
        /// <summary>
        /// v@ui©зHightLight
        /// </summary>
        public bool CanHightLightFromListView
        {
            get
            {
                return canHightLightFromListView;
            }
            set
            {
                canHightLightFromListView = value;
            }
        }
        #endregion

        #region infro
        /// <summary>
        /// Event Item Provider of Single Instance
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            // Read from the application-wide provider on each access, so it follows whatever
            // WindowItem is current.
            get { return AppProvider.Current.WindowItem; }
        }
        #endregion
        public CellInfoObjectViewModel()
        {

        }

        /// <summary>
        /// Ѕќ«фџ°@ui
        /// </summary>
        public void Initialize()
        {
            #region Ѕќ«фџИЛfѕК
            this.ObjectDatas.Clear();
            this.objectDataDic.Clear();
            #endregion

            #region Х@u•ЄИЛfѕК
            this.wellDic.Clear();
            // When this FeatureDB is null the well map stays empty, and any later Update that
            // receives data fails its well lookup with KeyNotFoundException.
            FeatureDB featureDB = this.WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            if(featureDB != null)
            {
                // Well IDs must be unique, because Dictionary.Add throws ArgumentException on a
                // duplicate key.
                List<WellInfo> wellInfos = featureDB.GetWellInfoList(1);
                foreach (WellInfo wellInfo in wellInfos)
                {
                    this.wellDic.Add(wellInfo.ID, wellInfo.Caption);
                }
            }
            #endregion
        }

        /// <summary>
        /// Update of Data Show on ListView
        /// </summary>
        public void Update(List<JumpInfoItem> jumpInfoItems)
        {
            #region store featuredata in the list in obcject datas and dictionary of not exist.
            // The visible list is cleared here and rebuilt from the dictionary below, so null or
            // empty input leaves it showing exactly the items already stored.
            this.ObjectDatas.Clear();
            if (jumpInfoItems != null && jumpInfoItems.Count > 0)
            {
                List<IFeatureData> featuredatas = ChartViewModelBase.featureDBChartManager.GetObjectDataInID(jumpInfoItems);
                foreach (var featuredataitem in featuredatas)
                {
                    long objectid = (long)featuredataitem.DataDic[ObjectData.GetIDColumnName()];
                    // Already-stored IDs are skipped, so a repeated jump keeps the existing item
                    // and its IsSelected state. For example, with {3} stored and {3, 8} fetched,
                    // only 8 is added and the list then shows both.
                    if (!this.objectDataDic.ContainsKey(objectid))
                    {
                        // The feature's well ID must be a key loaded by Initialize, or the wellDic
                        // indexer throws KeyNotFoundException.
                        CellInfoObjectItem objectDataItem = new CellInfoObjectItem()
                        {
                            Featuredata = featuredataitem,
                            WellName = this.wellDic[(int)featuredataitem.DataDic[ObjectData.GetWellIDColumnName()]]
                        };
                        this.objectDataDic.Add(objectid, objectDataItem);
                    }
                }
            }
            #endregion
            foreach (var item in this.objectDataDic.Values)
            {
                this.ObjectDatas.Add(item);
            }
        }

        /// <summary>
        /// Get the cell feature datas
        /// </summary>
        public List<IFeatureData> GetObjectData()
        {
            // Follows the visible list's order, and an empty list gives an empty result.
            return this.ObjectDatas.Select(item => item.Featuredata).ToList();
        }


        /// <summary>
        /// Every passed feature's ID must be stored. An unknown ID makes the indexer throw
        /// KeyNotFoundException, which stops the loop with the earlier removals already applied.
        /// </summary>
        public void RemovoObjectData(List<IFeatureData> selectedObjectDatas)
        {
            foreach (var parameObjectData in selectedObjectDatas)
            {
                var item = this.objectDataDic[(long)parameObjectData.DataDic[ObjectData.GetIDColumnName()]];
                this.objectDataDic.Remove((long)parameObjectData.DataDic[ObjectData.GetIDColumnName()]);

            }

            // A new collection is filled and then assigned through the property, so the view
            // rebinds once through PropertyChanged instead of seeing each Add.
            ObservableCollection<CellInfoObjectItem> temp = new ObservableCollection<CellInfoObjectItem>();
            this.ObjectDatas.Clear();
            foreach (var item in this.objectDataDic.Values )
            {
                temp.Add(item);
            }
            this.ObjectDatas = temp;
        }

        /// <summary>
        /// Only stored items are visited. For example, with keys 5 and 7 stored and ids {5, 9}, 5
        /// is selected, 7 is deselected and 9 is ignored.
        /// </summary>
        public void SetIsSelected(HashSet<long> ids)
        {
            // The flag is false for the whole loop, so code that reads it while each IsSelected
            // change raises PropertyChanged sees false. Afterward it is set to true whatever it
            // held before.
            this.CanHightLightFromListView = false;

            foreach (var item in this.objectDataDic)
            {
                item.Value.IsSelected = ids.Contains(item.Key);
            }

            this.CanHightLightFromListView = true;
        }




        /// <summary>
        /// Releases nothing, since the body is empty.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
