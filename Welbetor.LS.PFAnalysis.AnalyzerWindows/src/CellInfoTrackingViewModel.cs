/*
 * Keeps the tracking-object rows for a list view in two linked stores: a dictionary keyed by
 * tracking ID owns the items, and a bound observable collection is refilled from its values after
 * every change. Initialize clears both stores and loads the well ID-to-caption map from the
 * current FeatureDB, and it must come before Update. Update asks the shared chart manager for
 * tracking data matching the jump items and adds only IDs not already held.
 * RemovoTrackingObjectData drops items by ID and rebinds a new collection, and SetIsSelected
 * pushes an outside selection onto the rows.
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
    /// FeatureДЦѕнКґ•[Ѕќ«фџ—р—с‚ЮЉЗ—qViewModel
    /// </summary>
    public class CellInfoTrackingViewModel : ViewModelBase
    {
        public class CellInfoTrackingItem : ViewModelBase
        {
            /// <summary>
            /// Raises PropertyChanged on every assignment, changed or not.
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
            static public string GetWellName()
            {
                return "WellName";
            }

            /// <summary>
            /// Returns an indexer path into the feature's data dictionary. For example, "Speed"
            /// gives "Featuredata.DataDic[Speed]". The name is used unescaped.
            /// </summary>
            static public string GetFeatureName(string name)
            {
                return "Featuredata.DataDic" + "[" + name + "]";
            }
        }

        #region naib
        /// <summary>
        /// Well ID to caption. Initialize fills it, and Update reads it when creating items.
        /// </summary>
        Dictionary<int, string> wellDic = new Dictionary<int, string>();
        private Dictionary<long, CellInfoTrackingItem> trackingObjectDataDic = new Dictionary<long, CellInfoTrackingItem>();
        /// <summary>
        /// Swapping the dictionary here does not touch TrackingObjectDatas or raise
        /// PropertyChanged, so the list only catches up on the next Update or removal.
        /// </summary>
        public Dictionary<long, CellInfoTrackingItem> TrackingObjectDataDic
        {
            get { return trackingObjectDataDic; }
            set { trackingObjectDataDic = value; }
        }

        private ObservableCollection<CellInfoTrackingItem> trackingObjectDatas = new ObservableCollection<CellInfoTrackingItem>();
        /// <summary>
        /// Raises PropertyChanged only when a new instance is assigned. In-place Clear and Add rely
        /// on the collection's own change events.
        /// </summary>
        public ObservableCollection<CellInfoTrackingItem> TrackingObjectDatas
        {
            get { return trackingObjectDatas; }
            set
            {
                trackingObjectDatas = value;
                this.RaisePropertyChanged("TrackingObjectDatas");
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
            // Resolved from the application-wide provider on each read.
            get { return AppProvider.Current.WindowItem; }
        }
        #endregion
        public CellInfoTrackingViewModel()
        {

        }

        /// <summary>
        /// Ѕќ«фџ°@ui
        /// </summary>
        public void Initialize()
        {
            #region Ѕќ«фџИЛfѕК
            this.TrackingObjectDatas.Clear();
            this.trackingObjectDataDic.Clear();
            #endregion

            #region Х@u•ЄИЛfѕК
            this.wellDic.Clear();
            // A null FeatureDB leaves the well map empty, and any Update that then gets tracking
            // data throws KeyNotFoundException at the well lookup.
            FeatureDB featureDB = this.WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            if(featureDB != null)
            {
                // Dictionary.Add throws ArgumentException if two wells share an ID.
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
            // Cleared first and refilled below from every stored item, so null or empty input just
            // redisplays the current set.
            this.TrackingObjectDatas.Clear();
            if (jumpInfoItems != null && jumpInfoItems.Count > 0)
            {
                List<IFeatureData> featuredatas = ChartViewModelBase.featureDBChartManager.GetTrackingObjectDataInID(jumpInfoItems);
                foreach (var featuredataitem in featuredatas)
                {
                    // Items are keyed by the tracking ID column, while the well ID below is read
                    // through ObjectData's well ID column name.
                    long objectid = (long)featuredataitem.DataDic[ObjectTrackingData.GetIDColumnName()];
                    // Known IDs are not replaced, so their items keep their selection state. For
                    // example, with {4} stored and {4, 6} fetched, only 6 is added.
                    if (!this.trackingObjectDataDic.ContainsKey(objectid))
                    {
                        // The well ID must exist in wellDic from Initialize, or the indexer throws
                        // KeyNotFoundException.
                        CellInfoTrackingItem trackingItem = new CellInfoTrackingItem()
                        {
                            Featuredata = featuredataitem,
                            WellName = this.wellDic[(int)featuredataitem.DataDic[ObjectData.GetWellIDColumnName()]]
                        };
                        this.trackingObjectDataDic.Add(objectid, trackingItem);
                    }
                }
            }
            #endregion
            foreach (var item in this.trackingObjectDataDic.Values)
            {
                this.TrackingObjectDatas.Add(item);
            }
        }

        /// <summary>
        /// Get the cell feature datas
        /// </summary>
        public List<IFeatureData> GetTrackingObjectData()
        {
            // Order follows the visible collection, and nothing stored gives an empty list.
            return this.TrackingObjectDatas.Select(item => item.Featuredata).ToList();
        }


        /// <summary>
        /// Each passed feature's tracking ID must be stored. The indexer throws
        /// KeyNotFoundException for a missing ID, leaving the prior removals in place.
        /// </summary>
        public void RemovoTrackingObjectData(List<IFeatureData> objectDatas)
        {
            foreach (var parameObjectData in objectDatas)
            {
                var item = this.trackingObjectDataDic[(long)parameObjectData.DataDic[ObjectTrackingData.GetIDColumnName()]];
                this.trackingObjectDataDic.Remove((long)parameObjectData.DataDic[ObjectTrackingData.GetIDColumnName()]);

            }

            // The rebuilt collection is assigned through the property so the view rebinds once
            // through PropertyChanged.
            ObservableCollection<CellInfoTrackingItem> temp = new ObservableCollection<CellInfoTrackingItem>();
            this.TrackingObjectDatas.Clear();
            foreach (var item in this.trackingObjectDataDic.Values)
            {
                temp.Add(item);
            }
            this.TrackingObjectDatas = temp;
        }

        /// <summary>
        /// Visits only stored items. For example, with keys 2 and 6 stored and ids {6, 10}, 6
        /// becomes selected, 2 is deselected and 10 is ignored.
        /// </summary>
        public void SetIsSelected(HashSet<long> ids)
        {
            // Held false during the loop so readers see false while each IsSelected change
            // notifies, then set to true regardless of its earlier value.
            this.CanHightLightFromListView = false;

            foreach (var item in this.trackingObjectDataDic)
            {
                item.Value.IsSelected = ids.Contains(item.Key);
            }

            this.CanHightLightFromListView = true;
        }
    }
}
