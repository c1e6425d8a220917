/*
 * Builds a maximum-intensity-projection volume from the channel stack. Create sets up the shared
 * volume property and opacity function, then stacks the slices into one reused append filter and
 * connects the mapper to its output port. Update only refills that filter, so the mapper, property
 * and opacity function created earlier stay in use. Create must run before Update or GetImageData,
 * because it is the first call that creates _appendFilter.
 */
using System;
using System.Linq;
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MIP overlay creator; with lowIntesity 0, value 0 is transparent and opacity ramps linearly
    /// to 1 at 255.
    /// </summary>
    public class MixedVolumeCreatorMIP : IVolumeCreator
    {
        /// <summary>
        /// Protected so subclasses can change it. It is read each time the opacity function is
        /// rebuilt, both as the opacity at value 0 and to decide whether diffuse is set.
        /// </summary>
        protected double lowIntesity = 0;
        public vtkImageAppend _appendFilter;
        protected vtkGPUVolumeRayCastMapper _mapper;
        private readonly double highIntesity = 1;
        private vtkPiecewiseFunction _opacityFun = new vtkPiecewiseFunction();
        private vtkVolumeProperty _property = new vtkVolumeProperty();

        public MixedVolumeCreatorMIP()
        {
            // Virtual call from the constructor; derived overrides run before their own
            // constructor bodies.
            InitMapper();

        }

        /// <summary>
        /// An override that does not call this base version must create _mapper itself and choose
        /// its blend mode.
        /// </summary>
        protected virtual void InitMapper()
        {
            _mapper = vtkGPUVolumeRayCastMapper.New();
            _mapper.UseJitteringOn();
            _mapper.SetBlendModeToMaximumIntensity();
        }

        /// <summary>
        /// Throws if called before Create, since the append filter is still null.
        /// </summary>
        public void Update(VolumesData volumes)
        {
            FillAppendFilter(volumes.ChannelData);
            _appendFilter.Update();
        }

        public virtual vtkVolume Create(VolumesData volumes)
        {
            var volumeData = volumes.ChannelData;
            _property.SetScalarOpacity(_opacityFun);
            _property.SetInterpolationTypeToLinear();

            // With dependent components, each voxel's four bytes are one colour sample, not four
            // separate scalars.
            _property.SetIndependentComponents(4);
            _property.IndependentComponentsOff();


            var volume = vtkVolume.New();
            volume.SetProperty(_property);

            // FillAppendFilter sets this flag again from the same data through ChangeShading.
            if (volumeData.IsShadingOn)
            {
                volume.GetProperty().ShadeOn();
            }
            else
            {
                volume.GetProperty().ShadeOff();
            }
            // Fixed lighting coefficients; ChangeShading only toggles ShadeOn and ShadeOff.
            volume.GetProperty().SetDiffuse(1);
            volume.GetProperty().SetSpecular(1);
            volume.GetProperty().SetAmbient(1);

            // Must run before the port connection, because the first call is what creates
            // _appendFilter.
            FillAppendFilter(volumeData);
            // Connected by port, so later refills reach the mapper without rewiring.
            _mapper.SetInputConnection(_appendFilter.GetOutputPort());
            _mapper.Update();
            volume.SetMapper(_mapper);
            volume.SetPosition(0, 0, 0);
            volume.RotateX(180);

            volume.Update();
            return volume;
        }

        private void FillAppendFilter(VTKVolumeData volumeData)
        {
            try
            {
                var finalVolumeData = volumeData;
                if (_appendFilter == null)
                {
                    _appendFilter = vtkImageAppend.New();
                    _appendFilter.SetAppendAxis(2);
                }
                else
                {
                    // Reused filter: remove old slices before adding the new stack.
                    _appendFilter.RemoveAllInputs();
                }
                // Bytes per slice at four per pixel; for example, a 512 by 512 slice gives
                // 1,048,576.
                var size = finalVolumeData.Height * finalVolumeData.Width * 4;
                var indexedKeys = finalVolumeData.ZIndexImageDataMap.Keys.ToList();
                // Sorting the keys stacks slices along Z in ascending index order, whatever order
                // the dictionary holds them in.
                indexedKeys.Sort();

                foreach (var indexKey in indexedKeys)
                {
                    var vtkImage = vtkImageData.New();
                    vtkImage.SetDimensions(finalVolumeData.Width, finalVolumeData.Height, 1);
                    // Type code 3 is VTK's unsigned char, so each pixel has four one-byte
                    // components.
                    vtkImage.AllocateScalars(3, 4);
                    // A save flag of 1 tells VTK not to free the buffer, so the caller keeps
                    // ownership of each slice array.
                    vtkImage.GetPointData().GetScalars().
                        SetVoidArray(finalVolumeData.ZIndexImageDataMap[indexKey], size, 1);
                    vtkImage.Modified();

                    _appendFilter.AddInputData(vtkImage);
                }

                // The filter is updated before the opacity and spacing steps so that both work on
                // the freshly built output.
                _appendFilter.Update();
                ChangeOpacityFunction(_appendFilter.GetOutput(), volumeData);
                ChangeShading(volumeData);
                _appendFilter.GetOutput().SetSpacing(volumeData.SpaceInX, volumeData.SpaceInY,
                    volumeData.CorrectedZSpace);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ChangeShading(VTKVolumeData volumeData)
        {
            if (volumeData.IsShadingOn)
            {
                _property.ShadeOn();
            }
            else
            {
                _property.ShadeOff();
            }
            _property.Modified();
        }

        private void ChangeOpacityFunction(vtkImageData vtkImageData, VTKVolumeData volumeData)
        {
            // lowIntesity 0 means dark voxels vanish, so diffuse is set to 1.
            if (lowIntesity == 0)
            {
                _property.SetDiffuse(1);
            }
            _opacityFun.RemoveAllPoints();
            // Only two points are used, so opacity depends on the value alone and not on the
            // data's actual scalar range.
            _opacityFun.AddPoint(0, lowIntesity);
            _opacityFun.AddPoint(255, highIntesity);
            _property.Modified();
        }

        public vtkImageData GetImageData()
        {
            // Marking the filter modified makes the next pipeline update re-execute it.
            _appendFilter.Modified();
            return _appendFilter.GetOutput();
        }
    }
}
