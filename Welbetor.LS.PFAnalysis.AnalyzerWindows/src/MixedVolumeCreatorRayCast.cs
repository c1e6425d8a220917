/*
 * Replaces mapper setup: it sets lowIntesity to 0 and creates a jittered GPU ray-cast mapper with
 * no blend mode set here.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MixedVolumeCreatorRayCast : MixedVolumeCreatorMIP
    {
        protected override void InitMapper()
        {
            lowIntesity = 0;
            _mapper = vtkGPUVolumeRayCastMapper.New();
            _mapper.UseJitteringOn();
        }
    }
}
