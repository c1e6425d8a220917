/*
 * Builds a maximum-intensity-projection GPU volume from the channel RGBA slices in VolumesData.
 * The constructor fixes the mapper's blend mode. Create sets up the shared volume property, fills
 * the append filter and connects the mapper to the filter's output port, so a later Update that
 * refills and re-executes the filter flows through the same pipeline. Opacity and shading are
 * rebuilt on every fill, and the protected lowIntesity lets subclasses change the opacity ramp.
 */
using System;
using System.Linq;
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MIPVolumeCreator : IVolumeCreator
    {
        public vtkImageAppend _appendFilter;
        protected vtkGPUVolumeRayCastMapper _mapper;
        /// <summary>
        /// Protected so subclasses can change it; a value of 0 also forces diffuse lighting to 1 in
        /// ChangeOpacityFunction.
        /// </summary>
        protected double lowIntesity = 1;
        private readonly double highIntesity = 1;
        private vtkPiecewiseFunction _opacityFun = new vtkPiecewiseFunction();
        private vtkVolumeProperty _property = new vtkVolumeProperty();

        public MIPVolumeCreator()
        {
            _mapper = vtkGPUVolumeRayCastMapper.New();
            _mapper.SetBlendModeToMaximumIntensity();
            _mapper.UseJitteringOn();
        }

        /// <summary>
        /// ChannelData must be non-null, and Create must have run first so the mapper is connected
        /// to the filter.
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
            _property.SetIndependentComponents(4);
            _property.IndependentComponentsOff();
            ChangeShading(volumeData);

            var volume = new vtkVolume();
            volume.SetProperty(_property);
            volume.GetProperty().SetSpecular(1);
            volume.GetProperty().SetSpecularPower(100);

            FillAppendFilter(volumeData);

            // Range type 1 makes the opacity lookup span the transfer function's own points (0 to
            // 255) rather than the data's scalar range.
            _mapper.SetScalarOpacityRangeType(1);
            // Connecting by output port keeps the mapper inside the pipeline, so re-execution of
            // the filter during Update reaches it.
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
                    _appendFilter.RemoveAllInputs();
                }
                var size = finalVolumeData.Height * finalVolumeData.Width * 4;
                var indexedKeys = finalVolumeData.ZIndexImageDataMap.Keys.ToList();
                indexedKeys.Sort();

                foreach (var indexKey in indexedKeys)
                {
                    var vtkImage = vtkImageData.New();
                    vtkImage.SetDimensions(finalVolumeData.Width, finalVolumeData.Height, 1);
                    vtkImage.AllocateScalars(3, 4);
                    vtkImage.GetPointData().GetScalars().
                        SetVoidArray(finalVolumeData.ZIndexImageDataMap[indexKey], size, 1);
                    vtkImage.Modified();

                    _appendFilter.AddInputData(vtkImage);
                }

                _appendFilter.Update();
                ChangeOpacityFunction(_appendFilter.GetOutput(), volumeData);
                // Runs after ChangeOpacityFunction, so with shading on, its diffuse 0, specular 1
                // and ambient 1 are the final values; with shading off, the opacity step's
                // specular 3 and ambient 1 remain.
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
                _property.SetDiffuse(0);
                _property.SetSpecular(1);
                _property.SetAmbient(1);
            }
            else
            {
                _property.ShadeOff();
            }
            _property.Modified();
        }

        private void ChangeOpacityFunction(vtkImageData vtkImageData, VTKVolumeData volumeData)
        {
            _property.SetAmbient(1);
            _property.SetSpecular(3);
            _property.SetSpecularPower(100);
            if (volumeData.IsShadingOn || lowIntesity == 0)
            {
                _property.SetDiffuse(1);
            }
            var scalarRange = vtkImageData.GetScalarRange();
            _opacityFun.RemoveAllPoints();
            _opacityFun.AddPoint(0, 0);
            // With the default lowIntesity and highIntesity of 1, scalar 0 is transparent and
            // every value from 1 up is fully opaque. With lowIntesity 0, opacity ramps linearly
            // from 0 at 1 to 1 at 255, so 128 gives 127/254 = 0.5.
            _opacityFun.AddPoint(1, lowIntesity);
            _opacityFun.AddPoint(255, highIntesity);
            _property.Modified();
        }

        public vtkImageData GetImageData()
        {
            // _appendFilter is created lazily by the first fill, so Create or Update must run
            // before this.
            _appendFilter.Modified();
            return _appendFilter.GetOutput();
        }
    }
}
