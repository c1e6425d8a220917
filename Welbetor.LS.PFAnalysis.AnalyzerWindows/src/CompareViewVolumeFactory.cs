/*
 * Picks the volume creator for a compare view from three inputs: a display type, the view config,
 * and whether the layout is two-view or four-view. One instance is built lazily and fills two
 * tables once, one table per layout. Each request then returns a shared, pre-built creator rather
 * than a new one. The two-view table holds only MIP, ray-cast and labelled creators, and mixed
 * lookups always read the four-view table. Any combination with no match falls back to a new
 * FakeVolumeCreator.
 */
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.ModuleFacade;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public sealed class CompareViewVolumeFactory
    {
        /// <summary>
        /// Set on the first read of Instance and kept for as long as the static field lives.
        /// </summary>
        private static CompareViewVolumeFactory _instance;
        private readonly Dictionary<VolumeCreatorType, IVolumeCreator> _volumeCreators = new Dictionary<VolumeCreatorType, IVolumeCreator>();
        /// <summary>
        /// Holds its own creator objects, so the two-view and four-view layouts never share a
        /// creator instance; it has no mixed entries.
        /// </summary>
        private readonly Dictionary<VolumeCreatorType, IVolumeCreator> _volumeCreators2View = new Dictionary<VolumeCreatorType, IVolumeCreator>();

        private CompareViewVolumeFactory()
        {
            PopulateVolumeCreatorList();
        }

        private void PopulateVolumeCreatorList()
        {
            // For 4 view.
            _volumeCreators.Add(VolumeCreatorType.Mip, new MIPVolumeCreator());
            _volumeCreators.Add(VolumeCreatorType.RayCast, new RayCastVolumeCreator());
            _volumeCreators.Add(VolumeCreatorType.Labelled, new LabelledVolumeCreator());
            // Both mixed entries wrap a MixedVolumeCreator around either a MIP or a ray-cast
            // strategy.
            _volumeCreators.Add(VolumeCreatorType.MixedMipLabelled, new MixedVolumeCreator(new MixedVolumeCreatorMIP()));
            _volumeCreators.Add(VolumeCreatorType.MixedRayCastLabelled, new MixedVolumeCreator(new MixedVolumeCreatorRayCast()));


            // For 2 view.
            _volumeCreators2View.Add(VolumeCreatorType.Mip, new MIPVolumeCreator());
            _volumeCreators2View.Add(VolumeCreatorType.RayCast, new RayCastVolumeCreator());
            _volumeCreators2View.Add(VolumeCreatorType.Labelled, new LabelledVolumeCreator());
        }

        public static CompareViewVolumeFactory Instance
        {
            // Builds the factory only while _instance is still null; every later read returns that
            // same object.
            get { return _instance ?? (_instance = new CompareViewVolumeFactory());}
        }

        public IVolumeCreator GetVolumeCreator(VolumeDisplayTypes type, IVolumeViewConfig volumeViewConfig, CompareViewType compareViewType)
        {
            // Returned as is when no branch matches, for example a display type or CompareViewType
            // value not tested below.
            IVolumeCreator volumeCreator = new FakeVolumeCreator();
            if (type.Equals(VolumeDisplayTypes.MIP))
            {
                volumeCreator = GetMipOrRayCastCreator(volumeViewConfig, compareViewType);
            }
            else if (type.Equals(VolumeDisplayTypes.Lebelled))
            {
                if (compareViewType.Equals(CompareViewType.TwoView))
                {
                    volumeCreator = _volumeCreators2View[VolumeCreatorType.Labelled];
                }
                else if (compareViewType.Equals(CompareViewType.FourView))
                {
                    volumeCreator = _volumeCreators[VolumeCreatorType.Labelled];
                }
            }
            else if (type.Equals(VolumeDisplayTypes.MIXED))
            {
                // Mixed ignores compareViewType, so a two-view request still gets a creator from
                // the four-view table.
                volumeCreator = GetMixedVolumeCreator(volumeViewConfig);
            }

            return volumeCreator;
        }

        private IVolumeCreator GetMixedVolumeCreator(IVolumeViewConfig volumeViewConfig)
        {
            IVolumeCreator volumeCreator = new FakeVolumeCreator();
            // MIP wins when both flags are set; with neither flag set, the fake creator is
            // returned.
            if (volumeViewConfig.IsMIPActive)
            {
                volumeCreator = _volumeCreators[VolumeCreatorType.MixedMipLabelled];
            }
            else if (volumeViewConfig.IsRayCastActive)
            {
                volumeCreator = _volumeCreators[VolumeCreatorType.MixedRayCastLabelled];
            }

            return volumeCreator;
        }

        private IVolumeCreator GetMipOrRayCastCreator(IVolumeViewConfig l_VolumeViewConfig,
            CompareViewType compareViewType)
        {
            IVolumeCreator volumeCreator = new FakeVolumeCreator();
            if (l_VolumeViewConfig.IsMIPActive)
            {
                if (compareViewType.Equals(CompareViewType.TwoView))
                {
                    volumeCreator = _volumeCreators2View[VolumeCreatorType.Mip];
                }
                else if (compareViewType.Equals(CompareViewType.FourView))
                {
                    volumeCreator = _volumeCreators[VolumeCreatorType.Mip];
                }

            }
            else
            {
                // Any config without MIP active gets ray-cast here, even when IsRayCastActive is
                // false, unlike the mixed lookup.
                if (compareViewType.Equals(CompareViewType.TwoView))
                {
                    volumeCreator = _volumeCreators2View[VolumeCreatorType.RayCast];
                }
                else if (compareViewType.Equals(CompareViewType.FourView))
                {
                    volumeCreator = _volumeCreators[VolumeCreatorType.RayCast];
                }
            }

            return volumeCreator;
        }
    }
}
