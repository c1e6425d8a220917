/*
 * Holds the sample images of one DeepSSD class. SampleCount is derived from the SampleViews
 * collection, and every collection change raises a property change for it so bindings refresh.
 * Dispose unhooks that handler.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.InfragisticsView;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MLFilterDeepSSDClassViewModel : MLCommonClass, IDisposable
    {
        /// <summary>
        /// Has no backing field; it always reflects the collection's current size.
        /// </summary>
        public int SampleCount { get { return this.SampleViews.Count; } }
        public MLFilterDeepSSDClassViewModel()
        {
            this.SampleViews = new ObservableCollection<MLCommonSampleImage>();
            this.SampleViews.CollectionChanged += SampleViews_CollectionChanged;
        }
        private void SampleViews_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("SampleCount");
        }
        /// <summary>
        /// Pairs objectIDs[i] with bitmaps[i] as square views of side imageWidth. bitmaps must hold
        /// at least as many entries as objectIDs, or the indexer throws. Each Add raises a
        /// SampleCount notification.
        /// </summary>
        public void CreateViewAndRegistrateSample(System.Collections.Generic.List<long> objectIDs, List<BitmapSource> bitmaps, int imageWidth)
        {
            for(int i = 0; i < objectIDs.Count; i++)
            {
                var objectID = objectIDs[i];
                var bitmap = bitmaps[i];
                var viewSample = new MLCommonSampleImage
                {
                    Width = imageWidth,
                    Height = imageWidth,
                    BitmapSource = bitmap,
                    IsSelected = false,
                    ObjectID = objectID
                };
                SampleViews.Add(viewSample);
            }
        }
        public void Dispose()
        {
            // Only detaches the count notification; the samples themselves stay in the collection.
            this.SampleViews.CollectionChanged -= SampleViews_CollectionChanged;
        }
    }
}
