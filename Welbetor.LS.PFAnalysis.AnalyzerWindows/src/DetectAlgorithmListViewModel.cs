/*
 * Builds the list of object detection setting view models from a protocol, one per detect setting
 * in protocol order. Initialize first records which items were expanded, clears the collection,
 * and seeds a name-to-caption dictionary with defaults. It then initializes each item against that
 * dictionary. After each item, the dictionary gains that setting's result object. Later settings,
 * and the method rows built inside each item, can therefore show captions instead of raw object
 * names for anything defined earlier.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DetectAlgorithmListViewModel : ViewModelBase
    {
        #region Fields

        private ObservableCollection<DetectAlgorithmViewModel> objectDetectSettingViewModels = new ObservableCollection<DetectAlgorithmViewModel>();
        private DetectAlgorithmViewModel selectedObjectDetectSetting;
        #endregion

        #region Propaties

        public ObservableCollection<DetectAlgorithmViewModel> ObjectDetectSettingViewModels
        {
            get { return objectDetectSettingViewModels; }
            set
            {
                objectDetectSettingViewModels = value;
                RaisePropertyChanged("ObjectDetectSettingViewModels");
            }
        }
        public DetectAlgorithmViewModel SelectedObjectDetectSetting
        {
            get { return selectedObjectDetectSetting; }
            set
            {
                selectedObjectDetectSetting = value;
                RaisePropertyChanged("SelectedObjectDetectSetting");
            }
        }
        #endregion

        public void Initialize(AnalysisProtocol protocol, List<PFData.MetaData.Channel> metaChannelList)
        {
            //表示状態保持
            var expandDic = GetObjectNameToIsExpandDic();
            // The expansion map was read just before this Clear. After the Clear the collection is
            // empty and the old states would be lost.
            ObjectDetectSettingViewModels.Clear();
            // A null protocol leaves the collection empty, with no default captions built.
            if (protocol == null)
            {
                return;
            }

            //デフォルト値
            var objectNameToCaptionDic = GetDefaultObjectNameToCaptionDic(protocol);

            //View表示用にValueConverterを利用しているためここで変換は行わない
            foreach (var objectDetectSetting in protocol.ImagingAnalysisProtocol.ObjectDetectSettingList)
            {
                // Resolves the analysis channel this detect setting refers to, using the protocol
                // and metadata channels.
                var refChannel = ProtocolProvider.GetRefChannel(objectDetectSetting, protocol, metaChannelList);


                var objectDetectSettingViewModel = new DetectAlgorithmViewModel();
                // The shared dictionary is passed in and is also added to by each method row
                // during this call.
                objectDetectSettingViewModel.Initialize(objectDetectSetting, refChannel, objectNameToCaptionDic);
                // Expansion state carries over by setting name. Settings that did not exist before
                // start closed.
                objectDetectSettingViewModel.IsOpend = expandDic.ContainsKey(objectDetectSettingViewModel.Source.Name) ? expandDic[objectDetectSettingViewModel.Source.Name] : false;
                ObjectDetectSettingViewModels.Add(objectDetectSettingViewModel);


                // Adding the result object only after this item was initialized means a setting
                // sees its own earlier work objects and the results of previous settings, but not
                // its own result. Dictionary.Add throws on a repeated key, such as two settings
                // with the same name.
                objectNameToCaptionDic.Add(WorkingDataViewModel.GetResultObjectName(objectDetectSetting.Name), WorkingDataViewModel.GetResultObjectCaption(objectDetectSetting.Caption));
            }


        }


        /// <summary>
        /// Seeds captions for the previous-output entry, the no-reference entry and one entry per
        /// configured channel number. Two channels with the same number would make Add throw.
        /// </summary>
        public Dictionary<string, string> GetDefaultObjectNameToCaptionDic(AnalysisProtocol protocol)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            ret.Add(WorkingDataViewModel.GetPreviousOutputName(), WorkingDataViewModel.GetPreviousOutputCaption());
            ret.Add(WorkingDataViewModel.GetReferenceNoneName(), WorkingDataViewModel.GetReferenceNoneCaption());
            foreach (var channel in protocol.ChannelSetting)
            {
                ret.Add(WorkingDataViewModel.GetChannelSourceName(channel.Number), WorkingDataViewModel.GetChannelSourceCaption(channel.Number));
            }

            return ret;
        }

        private Dictionary<string, bool> GetObjectNameToIsExpandDic()
        {
            Dictionary<string, bool> ret = new Dictionary<string, bool>();
            if (ObjectDetectSettingViewModels != null && ObjectDetectSettingViewModels.Count > 0)
            {
                foreach (var item in ObjectDetectSettingViewModels)
                {
                    // Keyed by Source.Name, so two items with the same name make Add throw.
                    ret.Add(item.Source.Name, item.IsOpend);
                }
            }

            return ret;
        }
    }
}
