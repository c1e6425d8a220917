/*
 * Extension methods that stack per-slice RGBA byte buffers into a vtkImageAppend filter and set
 * its output voxel spacing. Create and Update share one routine and differ only in whether
 * existing inputs are removed first, so Update can rebuild the same filter with new slices.
 */
using System.Linq;
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public static class ImageAppendHelper
    {
        public static vtkImageAppend AppendVolumeData_Create(this vtkImageAppend appendFilter, VTKVolumeData data)
        {
            return FillAppendFilter(appendFilter, data, false);
        }

        public static vtkImageAppend AppendVolumeData_Update(this vtkImageAppend appendFilter, VTKVolumeData data)
        {
            return FillAppendFilter(appendFilter, data, true);
        }

        private static vtkImageAppend FillAppendFilter(vtkImageAppend imageAppend, VTKVolumeData volumeData, bool isUpdate)
        {
            var finalVolumeData = volumeData;

            if (isUpdate)
            {
                imageAppend.RemoveAllInputs();
            }
            // Bytes per slice for four unsigned-char components, e.g. 512 × 400 × 4 = 819,200.
            var size = finalVolumeData.Height * finalVolumeData.Width * 4;
            var indexedKeys = finalVolumeData.ZIndexImageDataMap.Keys.ToList();
            indexedKeys.Sort();

            foreach (var indexKey in indexedKeys)
            {
                var vtkImage = vtkImageData.New();
                vtkImage.SetDimensions(finalVolumeData.Width, finalVolumeData.Height, 1);
                vtkImage.AllocateScalars(3, 4);
                // A save flag of 1 tells VTK not to free the buffer, so the memory held in
                // ZIndexImageDataMap must outlive its use by the filter.
                vtkImage.GetPointData().GetScalars().
                    SetVoidArray(finalVolumeData.ZIndexImageDataMap[indexKey], size, 1);
                vtkImage.Modified();

                imageAppend.AddInputData(vtkImage);
            }

            imageAppend.Update();
            // Spacing is applied to the output after Update has run, so each rebuild must set it
            // again.
            imageAppend.GetOutput().SetSpacing(volumeData.SpaceInX, volumeData.SpaceInY, volumeData.CorrectedZSpace);
            return imageAppend;
        }
    }
}
