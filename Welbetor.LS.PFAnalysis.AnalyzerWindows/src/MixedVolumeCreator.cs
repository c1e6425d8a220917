/*
 * Combines the injected creator's volume with a labelled volume in one vtkMultiVolume drawn by a
 * single GPU mapper, with the MIP image on port 0 and the labelled image on port 2. Create builds
 * a fresh mapper, multi-volume and labelled creator on every call and must precede Update, which
 * feeds both images back to the same ports.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MixedVolumeCreator : IVolumeCreator
    {
        IVolumeCreator _mipCreator;
        IVolumeCreator _labelledVolumeCreator;
        vtkGPUVolumeRayCastMapper _overlappingVolumeMapper;
        vtkMultiVolume _mixedVolume;
        vtkVolume mipV;
        vtkVolume labelV;

        public MixedVolumeCreator(IVolumeCreator mipCreator)
        {
            _mipCreator = mipCreator;
        }

        public vtkVolume Create(VolumesData volumes)
        {
            _mixedVolume = new vtkMultiVolume();

            _labelledVolumeCreator = new LabelledVolumeCreator();

            _overlappingVolumeMapper = vtkGPUVolumeRayCastMapper.New();


            mipV = _mipCreator.Create(volumes);
            labelV = _labelledVolumeCreator.Create(volumes);

            _overlappingVolumeMapper.UseJitteringOn();

            _mixedVolume.SetMapper(_overlappingVolumeMapper);
            // Read after Create, because the injected creator builds its image during Create.
            _overlappingVolumeMapper.SetInputDataObject(0, _mipCreator.GetImageData());
            _mixedVolume.SetVolume(mipV, 0);

            _overlappingVolumeMapper.AutoAdjustSampleDistancesOff();


            if (labelV != null)
            {
                // Port 2 is bound only when the labelled creator produced a volume, that is, when
                // there are at least two slices.
                _overlappingVolumeMapper.SetInputDataObject(2, _labelledVolumeCreator.GetImageData());
                _mixedVolume.SetVolume(labelV, 2);
            }

            _overlappingVolumeMapper.Modified();

            return _mixedVolume;
        }

        public void Update(VolumesData volumes)
        {
            // Before Create there is nothing to update, so the call is ignored.
            if (_overlappingVolumeMapper == null)
            {
                return;
            }
            _mipCreator.Update(volumes);
            _overlappingVolumeMapper.SetInputDataObject(0, _mipCreator.GetImageData());
            _mixedVolume.SetVolume(mipV, 0);
            if (labelV != null)
            {
                // This requires more than two slices, stricter than Create's minimum of two, so a
                // two-slice stack appears at Create but is not refreshed here.
                if (volumes.LabelledData?.NumberOfZSlices > 2)
                {
                    _labelledVolumeCreator.Update(volumes);
                    _overlappingVolumeMapper.SetInputDataObject(2, _labelledVolumeCreator.GetImageData());
                    _mixedVolume.SetVolume(labelV, 2);
                }
            }
            _overlappingVolumeMapper.Modified();
        }

        public vtkImageData GetImageData()
        {
            // Returns a new empty image each time; the combined data lives in the mapper's ports.
            return new vtkImageData();
        }
    }
}
