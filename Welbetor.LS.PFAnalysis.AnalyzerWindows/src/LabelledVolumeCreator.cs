/*
 * Builds and refreshes a GPU ray-cast volume from the labelled RGBA slices in VolumesData. Create
 * configures the shared volume property, then FillAppendFilter stacks the sorted slices along z,
 * optionally Gaussian-smooths them, rebuilds lighting and opacity, and binds the result to the
 * mapper. Update reruns that fill on the same filter and mapper. The property, opacity function,
 * mapper and last image are fields reused across calls, and GetImageData returns the image from
 * the most recent fill.
 */
using System;
using System.Linq;
using Kitware.VTK;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class LabelledVolumeCreator : IVolumeCreator
    {
        /// <summary>
        /// Created lazily by the first fill and reused afterwards, so later fills only swap its
        /// inputs.
        /// </summary>
        private vtkImageAppend _appendFilter;
        private readonly vtkGPUVolumeRayCastMapper _mapper;
        private vtkImageData _finalImageData;
        private vtkPiecewiseFunction _opacityFun = new vtkPiecewiseFunction();
        private vtkVolumeProperty _property = new vtkVolumeProperty();

        public LabelledVolumeCreator()
        {
            _mapper = vtkGPUVolumeRayCastMapper.New();
        }

        public vtkVolume Create(VolumesData volumes)
        {
            var imageData = volumes.LabelledData;
            vtkVolume volume = null;
            // Null data or fewer than two z slices yields a null volume, which callers must
            // handle.
            if (IsNotValidData(imageData))
            {
                return volume;
            }
            if (imageData != null)
            {
                volume = CreateLabelledVolumeActor(imageData);
            }
            return volume;
        }

        private bool IsNotValidData(VTKVolumeData imageData)
        {
            return imageData == null || imageData.NumberOfZSlices < 2; 
        }

        public void Update(VolumesData volumes)
        {
            var labelledImageData = volumes.LabelledData;
            // Unlike Create, only null is checked here, not the slice count.
            if (labelledImageData != null)
            {
                FillAppendFilter(labelledImageData);
                _appendFilter.Update();
            }
        }

        private vtkVolume CreateLabelledVolumeActor(VTKVolumeData volumeData)
        {
            _property.SetScalarOpacity(_opacityFun);
            _property.SetInterpolationTypeToLinear();
            _property.SetIndependentComponents(4);
            // With independent components off, VTK treats the four unsigned-char components as RGB
            // colour plus a fourth component that goes through the scalar opacity function.
            _property.IndependentComponentsOff();

            FillAppendFilter(volumeData);

            _mapper.UseJitteringOn();

            _mapper.Update();

            var volume = new vtkVolume();
            volume.SetProperty(_property);
            volume.SetMapper(_mapper);
            volume.SetPosition(0, 0, 0);
            // Flipped 180 degrees about X, the same turn MIPVolumeCreator applies, so both volumes
            // line up.
            volume.RotateX(180);

            volume.Update();
            return volume;
        }

        private bool CheckIf3DEffectRequired(VTKVolumeData volumeData)
        {
            bool isRequired3DEffect = false;
            // A missing IsRequired3DEffect value counts as false.
            if (volumeData.IsRequired3DEffect.HasValue)
            {
                isRequired3DEffect = volumeData.IsRequired3DEffect.Value;
            }
            return isRequired3DEffect;
        }

        private void FillAppendFilter(VTKVolumeData volumeData)
        {
            // Any failure is passed on to the caller.
            try
            {
                _mapper.SetBlendModeToComposite();
                _mapper.Modified();
                if (_appendFilter == null)
                {
                    _appendFilter = vtkImageAppend.New();
                    // Axis 2 stacks the 2D slices along z into one 3D image.
                    _appendFilter.SetAppendAxis(2); 
                }
                else
                {
                    _appendFilter.RemoveAllInputs();
                    _appendFilter.Modified();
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

                    _appendFilter.AddInputData(vtkImage);
                }

                _appendFilter.Update();
                _appendFilter.GetOutput().SetSpacing(volumeData.SpaceInX, volumeData.SpaceInY, volumeData.CorrectedZSpace);
                vtkImageData finalImageData = null;
                var isRequired3DEffect = CheckIf3DEffectRequired(volumeData);
                if (isRequired3DEffect)
                {
                    // The Gaussian filter produces a separate image, so the mapper reads the
                    // smoothed result rather than the append output.
                    finalImageData = LabelledVolumeHelper.SmoothImageData(_appendFilter.GetOutput());
                }
                else
                {
                    finalImageData = _appendFilter.GetOutput();
                }
                
                ChangeOpacityFunction(finalImageData, volumeData);
                _mapper.SetInputData(finalImageData);
                finalImageData.Modified();
                // Kept so GetImageData, which MixedVolumeCreator reads after Create or Update,
                // returns the image last handed to the mapper.
                _finalImageData = finalImageData;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ChangeOpacityFunction(vtkImageData finalData, VTKVolumeData volumeData)
        {
            var isRequired3DEffect = CheckIf3DEffectRequired(volumeData);
            _property.ShadeOn();
            _property.SetDiffuse(volumeData.LightIntensity);
            _property.SetSpecular(volumeData.LightIntensity);
            // A light intensity of exactly 1 raises ambient to 2; any other value is used
            // unchanged, e.g. 0.7 gives diffuse, specular and ambient of 0.7.
            if (volumeData.LightIntensity == 1)
            {
                _property.SetAmbient(2);
            }
            else
            {
                _property.SetAmbient(volumeData.LightIntensity);
            }
            
            var scalarRange = finalData.GetScalarRange();
            _opacityFun.RemoveAllPoints();
            // The ramp starts transparent at the data minimum. With the 3D effect and opacity 0.6,
            // values up to 30 stay transparent, then rise linearly to 0.6 at 80 (55 gives 0.3) and
            // hold 0.6 up to 255. Without the effect, a 0-to-255 range ramps straight from 0 to
            // 0.6.
            _opacityFun.AddPoint(scalarRange[0], 0);
            var opacity = volumeData.LabelledVolumeOpacity;
            if (isRequired3DEffect)
            {
                 _opacityFun.AddPoint(30, 0);
                 _opacityFun.AddPoint(80, opacity);
            }
            
            _opacityFun.AddPoint(255, opacity);
            _property.Modified();
        }

        public vtkImageData GetImageData()
        {
            return _finalImageData;
        }
    }
}
