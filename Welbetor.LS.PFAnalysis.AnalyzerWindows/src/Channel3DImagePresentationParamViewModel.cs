/*
 * Chooses a two-value contrast range for a 3D channel image, computed from its 16-bit pixels when
 * auto contrast is on, else taken from the channel's view setting.
 */
using System;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class Channel3DImagePresentationParamViewModel : ChannelImagePresentationParamViewModel
    {
        public Channel3DImagePresentationParamViewModel(ChannelImagePresentationParam source) : base(source)
        {
        }

        public override int[] GetContrast(ImageData image, Tuple<AnalysisChannel, ChannelViewSetting> viewCh)
        {
            int[] contrast = null;
            if (image != null && IsAutoContrastEnabled)
            {
                var src = viewCh.Item1.MetaCh;
                // Transmitted or scattered light uses subtraction mode; any other optical method
                // uses level mode.
                var mode = (src.OpticalMethod == OpticalMethodType.Transmitted || src.OpticalMethod == OpticalMethodType.Scattered) ?
                            AdjustmentOfContrast.Mode.Subtraction : AdjustmentOfContrast.Mode.Level;
                contrast = AdjustmentOfContrast.GetContrastValueU16(image.Data.ImageData, image.Data.Width, image.Data.Height, image.Data.Stride, System.Windows.Media.Colors.Gray, 1, mode);
            }
            // Stored MinContrast and MaxContrast, truncated to int, cover a null image, auto
            // contrast off, or a result not of length two; viewCh must be non-null.
            if (contrast == null || contrast.Length != 2)
            {
                contrast = new int[2];
                contrast[0] = (int)viewCh.Item2.MinContrast;
                contrast[1] = (int)viewCh.Item2.MaxContrast;
            }
            return contrast;
        }
    }
}
