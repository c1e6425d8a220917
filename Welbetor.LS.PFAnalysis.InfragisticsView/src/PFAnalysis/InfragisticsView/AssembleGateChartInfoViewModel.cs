/*
 * Holds one gate's entry for a chart view and ties it to a gate shape view model that several
 * entries can share. The shape keeps two lists, Sources and Strokes, that are read by position:
 * the entry's Source locates its slot in Sources, and the Stroke at the same index is its brush.
 * Setting Color replaces that brush and asks the shape to refresh. The GateInfo constructor builds
 * a shape from the analysis type and registers parameters in it, and GetGateInfo turns the entry
 * back into a GateInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media;

using GalaSoft.MvvmLight;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class AssembleGateChartInfoViewModel : AssembleGateInfoViewModelBase
    {
        Color color;
        public string GateAnalysisType
        {
            get
            {
                // With no shape attached this yields null; otherwise it yields the ToString text
                // of the shape's analysis type, for example Polygon.
                if (GateShapeViewModelBase == null)
                {
                    return null;
                }
                return GateShapeViewModelBase.GateAnalysisType.ToString();
            }
        }
        public System.Windows.Media.SolidColorBrush Brush
        {
            get
            {
                if (GateShapeViewModelBase != null && Source != null)
                {
                    // IndexOf gives -1 when Source is not in Sources. That case, and an index past
                    // the end of Strokes, both return null instead of throwing.
                    int index = GateShapeViewModelBase.Sources.IndexOf(Source);
                    if (index != -1 && index < GateShapeViewModelBase.Strokes.Count)
                        return GateShapeViewModelBase.Strokes[index];
                }
                return null;
            }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                // The color is stored and announced before the shape check, so Color can change
                // even when no brush slot exists and then differ from Brush.
                color = value;
                RaisePropertyChanged(() => Color);
                if (GateShapeViewModelBase != null)
                {
                    // A new brush replaces Strokes[index] instead of being edited in place. Brush
                    // is then re-announced and the shape's UpdateProperty is called, so views
                    // bound to either object redraw.
                    SolidColorBrush brush = new SolidColorBrush(value);
                    int index = GateShapeViewModelBase.Sources.IndexOf(Source);

                    if (index != -1 && index < GateShapeViewModelBase.Strokes.Count)
                    {
                        GateShapeViewModelBase.Strokes[index] = brush;
                        RaisePropertyChanged(() => Brush);
                        GateShapeViewModelBase.UpdateProperty();
                    }
                    
                }
            }
        }

        GateShapeViewModelBase gateShapeViewModelBase;
        public GateShapeViewModelBase GateShapeViewModelBase
        {
            get { return gateShapeViewModelBase; }
            set { gateShapeViewModelBase = value; }
        }

        public AssembleGateChartInfoViewModel(GateInfo gateInfo, List<GateInfo> gateInfos, string targetNode)
        {
            Caption = gateInfo.Caption;
            Name = gateInfo.Name;
            // Color is assigned before GateShapeViewModelBase is set, so at this point the setter
            // only stores the color and does not touch any stroke.
            Color = gateInfo.Color;
            TargetNode = targetNode;
            ParentNode = gateInfo.ParentNode;
            GraphName = gateInfo.GraphName;

            GateShapeViewModelBase = GetGateShapViewModel(gateInfo.GateAnalysis);
            Source = gateInfo.GateParamter;

            if (gateInfo.GateAnalysis == Model.GateAnalysisType.Linear ||
                gateInfo.GateAnalysis == Model.GateAnalysisType.Polygon ||
                gateInfo.GateAnalysis == Model.GateAnalysisType.Rectangle ||
                gateInfo.GateAnalysis == Model.GateAnalysisType.Ellipse)
            {
                this.GateShapeViewModelBase.Sources.Add(gateInfo.GateParamter );
            }
            else if (gateInfo.GateAnalysis == Model.GateAnalysisType.Quadtree ||
                gateInfo.GateAnalysis == Model.GateAnalysisType.QuadtreeWithHinge)
            {
                //GateInfoからQuadtreeとパネルの一致するもののみ取得
                var dupGateInfo = gateInfos.Where(item => item.GateAnalysis == gateInfo.GateAnalysis &&
                                                        item.GraphName == gateInfo.GraphName).ToList();
                // Quadtree and hinge gates on the same graph share one shape, so every
                // matching parameter is added. This includes this gate's own if gateInfos holds
                // it. An empty match adds nothing.
                if (dupGateInfo != null && dupGateInfo.Count > 0)
                {
                    foreach (var info in dupGateInfo)
                    {
                        this.GateShapeViewModelBase.Sources.Add(info.GateParamter);
                    }
                }
                
            }
        }

        /// <summary>
        /// Attaches to a shape supplied by the caller, which may be shared, and adds nothing to its
        /// Sources. Color is not assigned here, and validateCaption is kept as UpdateCaptionAction.
        /// </summary>
        public AssembleGateChartInfoViewModel(string caption, string name, string targetNode,
            string parentNode, string graphName, GateShapeViewModelBase gateShapeViewModel, IGateParameter gateParamter, Action validateCaption )
        {
            Caption = caption;
            Name = name;
            TargetNode = targetNode;
            ParentNode = parentNode;
            GraphName = graphName;
            GateShapeViewModelBase = gateShapeViewModel;
            Source = gateParamter;
            UpdateCaptionAction = validateCaption;
        }

        /// <summary>
        /// Maps an analysis type to a fresh shape view model; any type not listed here returns
        /// null.
        /// </summary>
        private GateShapeViewModelBase GetGateShapViewModel(GateAnalysisType type)
        {
            if (type == Model.GateAnalysisType.Linear)
            {
                return new LinearXGateShapeViewModel();
            }
            else if (type == Model.GateAnalysisType.Polygon)
            {
                return new PolygonGateShapeViewModel();
            }
            else if (type == Model.GateAnalysisType.Rectangle)
            {
                return new RectangleGateShapeViewModel();
            }
            else if (type == Model.GateAnalysisType.Quadtree)
            {
                return new QuadtreeGateShapeViewModel();
            }
            else if (type == Model.GateAnalysisType.QuadtreeWithHinge)
            {
                return new QuadtreeWithHingeGateShapeViewModel();
            }

            return null;
        }

        /// <summary>
        /// Builds a new GateInfo from the current values, trimming surrounding whitespace from
        /// Caption and taking the analysis type from the attached shape.
        /// </summary>
        public override GateInfo GetGateInfo()
        {
            return new GateInfo() { Name = Name, Caption = Caption.Trim(), Color = Color,
                        ParentNode = ParentNode,
                        GraphName = GraphName,
                        GateAnalysis = GateShapeViewModelBase.GateAnalysisType,
                        GateParamter = Source
            };
        }

        /// <summary>
        /// Raises change notifications by name for the three derived values so that bindings
        /// re-read them after the shape's Strokes or type change outside this object.
        /// </summary>
        public void UpdateProperty()
        {
            RaisePropertyChanged("Color");
            RaisePropertyChanged("Brush");
            RaisePropertyChanged("GateAnalysisType");
        }

    }
}
