/*
 * Declares the view model for a multi-image 3D view. It holds location and region-setting child
 * view models, takes view-setting changes from a ViewSettingProvider, and has Initialize (with
 * reset and update flags), Stop and Reset calls.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public interface IMultiImage3DViewModel
    {
        ImageLocationParameterViewModel ImageLocationParameterViewModel { get; set; }
        RegionViewSettingControlViewModel RegionViewSettingViewModel { get; set; }
        void ViewSetting_ChangeAnalysisViewSetting(Provider.ViewSettingProvider obj);
        void OnUpdateViewSettingParameter(Provider.ViewSettingProvider arg1, bool arg2, bool arg3, bool arg4, int arg5, bool isFor3D);
        void ViewSetting_UpdateViewSettingParameter(Provider.ViewSettingProvider obj, bool changeCh, bool changeRegion, int chNumber);
        void Stop();
        void Initialize(bool isReset, bool isUpdate);
        void Reset();
    }
}
