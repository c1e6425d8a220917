/*
 * Stateless form of the labelled-volume fill. It stacks sorted RGBA slices into a caller-owned
 * vtkImageAppend, sets the spacing, and returns either the appended image or, when
 * IsRequired3DEffect is true, a Gaussian-smoothed image. Create and Update differ only in clearing
 * the filter's inputs first. LabelledVolumeCreator also calls SmoothImageData.
 */
using System;
using System.Linq;
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    internal static class LabelledVolumeHelper
    {
        internal static vtkImageData Create(vtkImageAppend appendFilter, VTKVolumeData data)
        {
            return FillAppendFilter(appendFilter, data, false);
        }

        internal static vtkImageData Update(vtkImageAppend appendFilter, VTKVolumeData data)
        {
            return FillAppendFilter(appendFilter, data, true);
        }
        private static bool CheckIf3DEffectRequired(VTKVolumeData volumeData)
        {
            bool isRequired3DEffect = false;
            // A missing IsRequired3DEffect value counts as false, so no smoothing is applied.
            if (volumeData.IsRequired3DEffect.HasValue)
            {
                isRequired3DEffect = volumeData.IsRequired3DEffect.Value;
            }
            return isRequired3DEffect;
        }

        /// <summary>
        /// The caller chooses the append axis; this routine never sets it.
        /// </summary>
        private static vtkImageData FillAppendFilter(vtkImageAppend appendFilter, VTKVolumeData volumeData,
                        bool isUpdate)
        {
            vtkImageData finalImageData = null;
            var isRequired3DEffect = CheckIf3DEffectRequired(volumeData);
            if (isUpdate)
            {
                appendFilter.RemoveAllInputs();
                appendFilter.Modified();
            }
            var size = volumeData.Height * volumeData.Width * 4;
            var indexedKeys = volumeData.ZIndexImageDataMap.Keys.ToList();
            indexedKeys.Sort();

            foreach (var indexKey in indexedKeys)
            {
                var vtkImage = vtkImageData.New();
                vtkImage.SetDimensions(volumeData.Width, volumeData.Height, 1);
                vtkImage.AllocateScalars(3, 4);
                vtkImage.GetPointData().GetScalars().
                    SetVoidArray(volumeData.ZIndexImageDataMap[indexKey], size, 1);
                vtkImage.Modified();

                appendFilter.AddInputData(vtkImage);
            }

            appendFilter.Update();
            // Set after Update because each pipeline run produces the output anew.
            appendFilter.GetOutput().SetSpacing(volumeData.SpaceInX, volumeData.SpaceInY, volumeData.CorrectedZSpace);
            if (isRequired3DEffect)
            {
                finalImageData = SmoothImageData(appendFilter.GetOutput());
            }
            else
            { 
                finalImageData = appendFilter.GetOutput();
            }
            return finalImageData;
        }

        internal static vtkImageData SmoothImageData(vtkImageData imData)
        {
            vtkImageGaussianSmooth gaussian = vtkImageGaussianSmooth.New();
            // A standard deviation of 3 voxels on every axis, with the kernel cut at 3 × 0.5 = 1.5
            // voxels, blurs label edges only locally.
            gaussian.SetStandardDeviations(3, 3, 3);
            gaussian.SetRadiusFactors(0.5, 0.5, 0.5);
            gaussian.SetInputData(imData);
            gaussian.Update();
            // The returned image belongs to the Gaussian filter and is a different object from the
            // input.
            return gaussian.GetOutput();
        }
    }
}
