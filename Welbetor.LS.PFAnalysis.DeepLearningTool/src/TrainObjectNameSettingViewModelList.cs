using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Image;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class TrainObjectNameSettingViewModelList : List<TrainObjectNameSettingViewModel>
    {
        /// <summary>
        /// In Paint mode, Index equals the colour-table position. Indices 254 and 255 are reserved
        /// entries.
        /// </summary>
        public static TrainObjectNameSettingViewModelList GenDefaultForPaint()
        {
            var colorList = TrainImageUtil.GetVOCColorList();
            return new TrainObjectNameSettingViewModelList()
            {
                new TrainObjectNameSettingViewModel(){ Caption="Background",  Color=colorList[0], Index=0},
                new TrainObjectNameSettingViewModel(){ Caption="Cell1",  Color=colorList[1], Index=1},
                new TrainObjectNameSettingViewModel(){ Caption="Cell2",  Color=colorList[2], Index=2},
                new TrainObjectNameSettingViewModel(){ Caption="Cell3",  Color=colorList[3], Index=3},
                new TrainObjectNameSettingViewModel(){ Caption="Cell4",  Color=colorList[4], Index=4},
                new TrainObjectNameSettingViewModel(){ Caption="border",  Color=colorList[254], Index=254},
                new TrainObjectNameSettingViewModel(){ Caption="Ignore",  Color=colorList[255], Index=255},
            };
        }

        /// <summary>
        /// In Box mode, the indices start at 0 but the colours start at table entry 1, so label 0
        /// is drawn with the first cell colour and not with the background colour.
        /// </summary>
        public static TrainObjectNameSettingViewModelList GenDefaultForBox()
        {
            var colorList = TrainImageUtil.GetVOCColorList();
            return new TrainObjectNameSettingViewModelList()
            {
                new TrainObjectNameSettingViewModel(){ Caption="Cell1",  Color=colorList[1], Index=0},
                new TrainObjectNameSettingViewModel(){ Caption="Cell2",  Color=colorList[2], Index=1},
                new TrainObjectNameSettingViewModel(){ Caption="Cell3",  Color=colorList[3], Index=2},
                new TrainObjectNameSettingViewModel(){ Caption="Cell4",  Color=colorList[4], Index=3},
            };
        }

        public static List<double> PointSizeList()
        {
            return new List<double>() { 2, 5, 10, 15, 20, 30, 50, 75, 100 };
        }
    }
}
