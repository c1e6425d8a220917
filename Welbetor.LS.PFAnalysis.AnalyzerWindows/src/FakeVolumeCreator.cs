/*
 * Implements IVolumeCreator as a no-op: create and fetch calls return a fresh, empty VTK object,
 * and updating does nothing.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class FakeVolumeCreator : IVolumeCreator
    {
        public vtkVolume Create(VolumesData volumes)
        {
            return new vtkVolume();
        }

        public vtkImageData GetImageData()
        {
            return new vtkImageData();
        }

        public void Update(VolumesData volumes)
        {

        }
    }
}
