/*
 * Describes a 3D image volume for VTK rendering: its size, voxel spacing, display options and a
 * map from z index to an unmanaged buffer for each slice. A copy made with the copy constructor
 * shares the source's slice map. A copy built with isDisposeVolumeData false registers with its
 * source, so disposing the source marks the copy disposed too, and such a copy frees no buffers
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class VTKVolumeData : IDisposable
    {
        /// <summary>
        /// this data is used as copy source, and create new instance.
        /// </summary>
        private List<VTKVolumeData> referenceVTKVolumeData;

        #region Property
        public int Height { get; set; }

        public int Width { get; set; }

        public int NumberOfZSlices { get; set; }

        public Dictionary<int, IntPtr> ZIndexImageDataMap { get; set; }

        public double SpaceInX { get; set; }

        public double SpaceInY { get; set; }

        public bool? IsRequired3DEffect { get; set; }

        public bool IsUpdate { get; set; }

        public double CorrectedZSpace { get; set; }
        public double LightIntensity { get; set; }
        public double LabelledVolumeOpacity { get; set; }
        public bool IsShadingOn { get; set; }
        public bool IsDisposeVolumeData { get; set; } = true;
        public bool IsDisposed { get; set; } = false;

        #endregion Property

        /// <summary>
        /// LightIntensity, LabelledVolumeOpacity and IsDisposed are not taken from data, so the new
        /// object starts with their defaults.
        /// </summary>
        public VTKVolumeData(VTKVolumeData data, bool isUpdate, bool isDisposeVolumeData = true)
        {
            Height = data.Height;
            IsRequired3DEffect = data.IsRequired3DEffect;
            IsUpdate = isUpdate;
            NumberOfZSlices = data.NumberOfZSlices;
            SpaceInX = data.SpaceInX;
            SpaceInY = data.SpaceInY;
            CorrectedZSpace = data.CorrectedZSpace;
            Width = data.Width;
            // This assigns the same dictionary rather than a copy, so both objects refer to the
            // same slice buffers.
            ZIndexImageDataMap = data.ZIndexImageDataMap;
            IsShadingOn = data.IsShadingOn;

            IsDisposeVolumeData = isDisposeVolumeData;

            // Only non-owning copies register, and the list is kept on the source object, not on
            // this one.
            if (!isDisposeVolumeData)
            {
                if (data.referenceVTKVolumeData == null)
                {
                    data.referenceVTKVolumeData = new List<VTKVolumeData>();
                }

                data.referenceVTKVolumeData.Add(this);
            }
        }

        public VTKVolumeData()
        {

        }

        /// <summary>
        /// Frees each slice buffer with FreeHGlobal, so the pointers must come from AllocHGlobal. A
        /// second call frees nothing, because IsDisposed is checked first.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Buffers are freed only when this object owns them; a non-owning copy just marks
                // itself disposed.
                if (IsDisposeVolumeData && !IsDisposed)
                {
                    if (ZIndexImageDataMap?.Count > 0)
                    {
                        foreach (var zindex in ZIndexImageDataMap)
                        {
                            Marshal.FreeHGlobal(zindex.Value);
                        }
                    }
                }

                GC.SuppressFinalize(this);

                this.IsDisposed = true;

                // Registered non-owning copies are marked disposed as well, because the buffers
                // they share may just have been freed.
                if (referenceVTKVolumeData != null)
                {
                    foreach (var item in referenceVTKVolumeData)
                    {
                        item.IsDisposed = true;
                    }
                }
                
            }
            catch (Exception)
            {
            }
          
        }
    }
}
