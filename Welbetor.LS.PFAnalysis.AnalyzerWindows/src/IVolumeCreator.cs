/*
 * Builds a vtkVolume from VolumesData, updates it later, and exposes its image data.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public interface IVolumeCreator
    {
        vtkVolume Create(VolumesData volumes);
        void Update(VolumesData volumes);
        vtkImageData GetImageData();
    }
    
}
