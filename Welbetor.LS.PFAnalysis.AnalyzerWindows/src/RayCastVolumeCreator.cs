/*
 * Builds volumes through a GPU ray-cast mapper with jittering turned on, reusing the MIP creator's
 * setup, and resets lowIntesity to zero.
 */
using Kitware.VTK;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RayCastVolumeCreator : MIPVolumeCreator
    {
        #region Constructors

        public RayCastVolumeCreator()
        {
            _mapper = vtkGPUVolumeRayCastMapper.New();
            _mapper.UseJitteringOn();
            lowIntesity = 0;
        }

        #endregion Constructors
    }
}
