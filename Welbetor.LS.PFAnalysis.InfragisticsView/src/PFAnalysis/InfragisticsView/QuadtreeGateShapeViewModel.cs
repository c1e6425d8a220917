/*
 * View model for a gate split into four sections S1 to S4, with notifying Left, Top, Right and
 * Bottom edges. Each section's source is found in Sources by its Section value, and its brush is
 * the entry of Strokes at that source's index. UpdateProperty re-announces the four stroke
 * properties.
 */
using System;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class QuadtreeGateShapeViewModel : GateShapeViewModelBase
    {
        private double left;
        private double top;
        private double right;
        private double bottom;

        public QuadtreeGateShapeViewModel()
        {
            GateAnalysisType = GateAnalysisType.Quadtree;
        }

        public double Left
        {
            get { return left; }
            set
            {
                left = value;
                RaisePropertyChanged("Left");
            }
        }

        public double Top
        {
            get { return top; }
            set
            {
                top = value;
                RaisePropertyChanged("Top");
            }
        }

        public double Right
        {
            get { return right; }
            set
            {
                right = value;
                RaisePropertyChanged("Right");
            }
        }

        public double Bottom
        {
            get { return bottom; }
            set
            {
                bottom = value;
                RaisePropertyChanged("Bottom");
            }
        }

        public IGateParameter SourceS1
        {
            // Each entry is cast to QuadtreeParameter, so every entry must be a non-null
            // QuadtreeParameter; SingleOrDefault returns null when no entry has the section and
            // throws when two do.
            get { return Sources.SingleOrDefault(item => ((QuadtreeParameter)item).Section == SectionType.S1); }       
        }

        public IGateParameter SourceS2
        {
            get { return Sources.SingleOrDefault(item => ((QuadtreeParameter)item).Section == SectionType.S2); }
        }

        public IGateParameter SourceS3
        {
            get { return Sources.SingleOrDefault(item => ((QuadtreeParameter)item).Section == SectionType.S3); }
        }

        public IGateParameter SourceS4
        {
            get { return Sources.SingleOrDefault(item => ((QuadtreeParameter)item).Section == SectionType.S4); }
        }

        public Brush Stroke1
        {
            // Example: with S3 at index 0 and S1 at index 1 of Sources, Stroke1 is Strokes[1];
            // Strokes must reach every index used, yet the default holds one brush.
            get { return SourceS1 == null ? null : Strokes[Sources.IndexOf(SourceS1)]; }
        }

        public Brush Stroke2
        {
            get { return SourceS2 == null ? null : Strokes[Sources.IndexOf(SourceS2)]; }
        }

        public Brush Stroke3
        {
            get { return SourceS3 == null ? null : Strokes[Sources.IndexOf(SourceS3)]; }
        }

        public Brush Stroke4
        {
            get { return SourceS4 == null ? null : Strokes[Sources.IndexOf(SourceS4)]; }
        }

        public bool CanRemove()
        {
            // All returns true for an empty Sources, so a gate with no sources can be removed, as
            // can one whose entries are all null.
            return Sources.All(item => item == null);
        }

        public override void UpdateProperty()
        {
            // SourceS1 to SourceS4 are not announced here, only the brushes derived from them.
            RaisePropertyChanged("Stroke1");
            RaisePropertyChanged("Stroke2");
            RaisePropertyChanged("Stroke3");
            RaisePropertyChanged("Stroke4");
        }
    }
}
