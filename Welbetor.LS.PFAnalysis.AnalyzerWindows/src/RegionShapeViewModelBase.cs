/*
 * Abstract base for region shape view models. It holds the source region infos, the owning region
 * class, stroke and fill brushes, an edit flag and a size. Region and Z identifiers are derived
 * from the PolygonInfo entries in Sources. Clone deep-copies only Sources, and each subclass
 * decides what UpdateProperty notifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
    public abstract class RegionShapeViewModelBase : ViewModelBase, ICloneable {
        public RegionAnalysisType RegionAnalysisType { get; set; }
        private RegionClassViewModel regionClass;

        /// <summary>
        /// The setter raises no notification, so bindings to LabelIdStr are not refreshed when this
        /// is assigned.
        /// </summary>
        public RegionClassViewModel RegionClass {
            get { return regionClass; }
            set { regionClass = value; }
        }
        private List<IRegionInfo> sources = new List<IRegionInfo>();



        /// <summary>
        /// Only the list reference is read-only. Callers fill Sources directly, and adding to it
        /// raises no notification.
        /// </summary>
        public List<IRegionInfo> Sources {
            get { return sources; }
        }




        /// <summary>
        /// Requires RegionClass to be set; for example, label 7 gives "#:7".
        /// </summary>
        public string LabelIdStr {
            get {
                return "#:" + RegionClass.Label.ToString();
            }
        }

        /// <summary>
        /// Throws when Sources holds no PolygonInfo, because GetRegionID calls First on an empty
        /// set.
        /// </summary>
        public int RegionId {
            get { return GetRegionID(); }
        }


        private SolidColorBrush stroke = new SolidColorBrush {
            Color = Colors.Black
        };
        public SolidColorBrush Stroke {
            get { return stroke; }
            set {
                stroke = value;
                RaisePropertyChanged("Stroke");
            }
        }

        private Brush fill = new SolidColorBrush {
            Color = Colors.Gray,
            Opacity = 0.4
        };
        public Brush Fill {
            get { return fill; }
            set {
                fill = value;
                RaisePropertyChanged("Fill");
            }
        }

        bool isEdit = true;

        public bool IsEdit {
            get { return isEdit; }
            set {
                isEdit = value;
                RaisePropertyChanged("IsEdit");
            }
        }

        private double width;

        public double Width {
            get { return width; }
            set {
                width = value;
                RaisePropertyChanged("Width");
            }
        }

        private double height;

        public double Height {
            get { return height; }
            set {
                height = value;
                RaisePropertyChanged("Height");
            }
        }


        /// <summary>
        /// Entries that are not PolygonInfo are skipped, and repeated IDs collapse into one.
        /// </summary>
        public HashSet<int> GetRegionIDList() {
            HashSet<int> result = new HashSet<int>();
            foreach (IRegionInfo item in Sources) {
                if (item is PolygonInfo) {
                    result.Add((item as PolygonInfo).RegionID);
                }
            }
            return result;
        }

        /// <summary>
        /// With several distinct IDs, the result follows HashSet enumeration order, not numeric
        /// order.
        /// </summary>
        public int GetRegionID() {
            return GetRegionIDList().First();
        }

        public HashSet<int> GetZIndexList() {
            HashSet<int> result = new HashSet<int>();
            foreach (IRegionInfo item in Sources) {
                if (item is PolygonInfo) {
                    result.Add((item as PolygonInfo).Z);
                }
            }
            return result;
        }

        public abstract void UpdateProperty();

        public virtual object Clone() {
            // MemberwiseClone shares brushes and RegionClass. Sources is then replaced, so the two
            // objects do not share one list. Each item must implement ICloneable, or the cast
            // throws.
            RegionShapeViewModelBase clone = this.MemberwiseClone() as RegionShapeViewModelBase;
            clone.sources = new List<IRegionInfo>();
            foreach (var item in Sources) {
                clone.sources.Add((IRegionInfo)((ICloneable)item).Clone());
            }
            return clone;
        }
    }
}
