/*
 * Stands in for an image's metadata record and fills it from a file only when a metadata property
 * is first read. The position properties W, T, C, F, Z, Mip and Sum read and write an ImageCursor
 * directly and never trigger a load. Every other overridden property getter calls Load while not
 * yet loaded. Load checks that the file exists, takes a lock and runs Load_Main, which passes the
 * path to the supplied loader and copies the result into the base fields through
 * SetValue_Internal. SetValue and Clone can fill an instance without the loader, and Dispose drops
 * the loader.
 */
using System;
using System.Windows.Media;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class DynamicImageDescription : ImageDescription, IDisposable
    {
        /// <summary>
        /// Holds the position indices. Clone hands this same reference to the copy, so a position
        /// write through either instance shows in both.
        /// </summary>
        ImageCursor cursor = null;
        /// <summary>
        /// Cleared after a successful Load_Main, by SetValue and by Dispose. A Clone made before
        /// that keeps its own reference to the same loader.
        /// </summary>
        Func<string, ImageDescription> loadImageDescriptionFunc = null;
        string filePath = "";
        /// <summary>
        /// Volatile because the getters read it outside the lock. Load_Main sets it only after
        /// SetValue_Internal, so a true value seen there means that copy has finished.
        /// </summary>
        volatile bool isLoaded = false;
        /// <summary>
        /// Set and cleared only by Load_Main. Load reads it under the lock to tell a load still
        /// running on the same thread from one not yet started.
        /// </summary>
        bool isLoading = false;

        /// <summary>
        /// Serialises Load across threads: a second thread arriving during a load waits here and
        /// then finds isLoaded true.
        /// </summary>
        object loadLockobject = new object();

        /// <summary>
        /// Nothing is read here; the loader first runs on a metadata read. The position properties
        /// dereference the cursor directly, so they need one passed here or created by SetValue.
        /// </summary>
        public DynamicImageDescription(ImageCursor cursor, string filePath, Func<string, ImageDescription> loadImageDescriptionFunc)
        {
            this.cursor = cursor;
            this.filePath = filePath;
            this.loadImageDescriptionFunc = loadImageDescriptionFunc;
        }

        ~DynamicImageDescription()
        {
            this.Dispose();
        }

        /// <summary>
        /// Changing the path before the first load changes both the file that Load checks for and
        /// the argument handed to the loader. After loading it has no effect on the copied values.
        /// </summary>
        public string FilePath { get { return filePath; } set { filePath = value; } }
        /// <summary>
        /// Setting this to true makes the getters skip loading and return whatever the base fields
        /// hold. Setting it to false after a successful load lets Load try again, but the loader is
        /// already cleared, so that try fails and the copied values stay.
        /// </summary>
        public bool IsLoaded { get { return isLoaded; } set { isLoaded = value; } }

        /// <summary>
        /// Each position value maps straight onto a nullable cursor field, with an unset index
        /// reading as 1 and an unset Mip or Sum as false. A cursor with WellIndex null gives W = 1,
        /// and setting W = 3 stores 3 in the cursor.
        /// </summary>
        public override int W { get { if (!this.cursor.WellIndex.HasValue) return 1; return this.cursor.WellIndex.Value; } set { this.cursor.WellIndex = value; } }
        public override int T { get { if (!this.cursor.TimePointIndex.HasValue) return 1; return this.cursor.TimePointIndex.Value; } set { this.cursor.TimePointIndex = value; } }
        public override int C { get { if (!this.cursor.ChannelIndex.HasValue) return 1; return this.cursor.ChannelIndex.Value; } set { this.cursor.ChannelIndex = value; } }
        public override int F { get { if (!this.cursor.FieldIndex.HasValue) return 1; return this.cursor.FieldIndex.Value; } set { this.cursor.FieldIndex = value; } }
        public override int Z { get { if (!this.cursor.Zindex.HasValue) return 1; return this.cursor.Zindex.Value; } set { this.cursor.Zindex = value; } }
        public override bool Mip { get { if (!this.cursor.Mip.HasValue) return false; return this.cursor.Mip.Value; } set { this.cursor.Mip = value; } }
        public override bool Sum { get { if (!this.cursor.Sum.HasValue) return false; return this.cursor.Sum.Value; } set { this.cursor.Sum = value; } }

        /// <summary>
        /// When the file is missing or the loader fails, Load returns false and the getter returns
        /// the base value, so the next read tries again, File.Exists check included. Setters write
        /// the base field without loading, so a later successful load overwrites what they set.
        /// </summary>
        public override Guid UUID { get { if (!IsLoaded) Load(); return base.UUID; } set { base.UUID = value; } }
        public override string FileNameRelativePath { get { if (!IsLoaded) Load(); return base.FileNameRelativePath; } set { base.FileNameRelativePath = value; } }
        public override string FileNameFullPath { get { if (!IsLoaded) Load(); return base.FileNameFullPath; } set { base.FileNameFullPath = value; } }
        public override DateTime TimeStamp { get { if (!IsLoaded) Load(); return base.TimeStamp; } set { base.TimeStamp = value; } }
        public override PixelFormat PixelFormat { get { if (!IsLoaded) Load(); return base.PixelFormat; } set { base.PixelFormat = value; } }
        public override int MaxIntensity { get { if (!IsLoaded) Load(); return base.MaxIntensity; } set { base.MaxIntensity = value; } }
        public override int MinIntensity { get { if (!IsLoaded) Load(); return base.MinIntensity; } set { base.MinIntensity = value; } }
        public override int A { get { if (!IsLoaded) Load(); return base.A; } set { base.A = value; } }
        public override int ColumnIndex { get { if (!IsLoaded) Load(); return base.ColumnIndex; } set { base.ColumnIndex = value; } }
        public override int RowIndex { get { if (!IsLoaded) Load(); return base.RowIndex; } set { base.RowIndex = value; } }
        public override int WellNumber { get { if (!IsLoaded) Load(); return base.WellNumber; } set { base.WellNumber = value; } }
        public override int ChannelNumber { get { if (!IsLoaded) Load(); return base.ChannelNumber; } set { base.ChannelNumber = value; } }
        public override object Channel { get { if (!IsLoaded) Load(); return base.Channel; } set { base.Channel = value; } }
        public override string LightSource { get { if (!IsLoaded) Load(); return base.LightSource; } set { base.LightSource = value; } }
        public override decimal LaserPower { get { if (!IsLoaded) Load(); return base.LaserPower; } set { base.LaserPower = value; } }
        public override int ExpotureTime_ms { get { if (!IsLoaded) Load(); return base.ExpotureTime_ms; } set { base.ExpotureTime_ms = value; } }
        public override string GainType { get { if (!IsLoaded) Load(); return base.GainType; } set { base.GainType = value; } }
        public override int Gain { get { if (!IsLoaded) Load(); return base.Gain; } set { base.Gain = value; } }
        public override string GainString { get { if (!IsLoaded) Load(); return base.GainString; } set { base.GainString = value; } }
        public override int BinningNumber { get { if (!IsLoaded) Load(); return base.BinningNumber; } set { base.BinningNumber = value; } }
        public override decimal CenterPositionX { get { if (!IsLoaded) Load(); return base.CenterPositionX; } set { base.CenterPositionX = value; } }
        public override decimal CenterPositionY { get { if (!IsLoaded) Load(); return base.CenterPositionY; } set { base.CenterPositionY = value; } }
        public override decimal PositionZ { get { if (!IsLoaded) Load(); return base.PositionZ; } set { base.PositionZ = value; } }
        public override int SideRangeX { get { if (!IsLoaded) Load(); return base.SideRangeX; } set { base.SideRangeX = value; } }
        public override int SideRangeY { get { if (!IsLoaded) Load(); return base.SideRangeY; } set { base.SideRangeY = value; } }
        public override int Magnification { get { if (!IsLoaded) Load(); return base.Magnification; } set { base.Magnification = value; } }
        public override decimal CalibTableRow { get { if (!IsLoaded) Load(); return base.CalibTableRow; } set { base.CalibTableRow = value; } }
        public override decimal XYResolution_um { get { if (!IsLoaded) Load(); return base.XYResolution_um; } set { base.XYResolution_um = value; } }
        public override decimal ZResolution_um { get { if (!IsLoaded) Load(); return base.ZResolution_um; } set { base.ZResolution_um = value; } }
        public override bool IsFlatFieldCorrectedImage { get { if (!IsLoaded) Load(); return base.IsFlatFieldCorrectedImage; } set { base.IsFlatFieldCorrectedImage = value; } }
        public override bool IsGeometricCorrectedImage { get { if (!IsLoaded) Load(); return base.IsGeometricCorrectedImage; } set { base.IsGeometricCorrectedImage = value; } }
        public override string ShadingAnalizerOutput { get { if (!IsLoaded) Load(); return base.ShadingAnalizerOutput; } set { base.ShadingAnalizerOutput = value; } }
        public override bool IsRoiEnabled { get { if (!IsLoaded) Load(); return base.IsRoiEnabled; } set { base.IsRoiEnabled = value; } }
        public override int RoiRectX { get { if (!IsLoaded) Load(); return base.RoiRectX; } set { base.RoiRectX = value; } }
        public override int RoiRectY { get { if (!IsLoaded) Load(); return base.RoiRectY; } set { base.RoiRectY = value; } }
        public override int RoiRectHeight { get { if (!IsLoaded) Load(); return base.RoiRectHeight; } set { base.RoiRectHeight = value; } }
        public override int RoiRectWidth { get { if (!IsLoaded) Load(); return base.RoiRectWidth; } set { base.RoiRectWidth = value; } }
        public override bool IsDrawingTextUsingDummyCameraEnabled { get { if (!IsLoaded) Load(); return base.IsDrawingTextUsingDummyCameraEnabled; } set { base.IsDrawingTextUsingDummyCameraEnabled = value; } }
        public override bool IsEmpty { get { if (!IsLoaded) Load(); return base.IsEmpty; } set { base.IsEmpty = value; } }
        public override OME.OME OME { get { if (!IsLoaded) Load(); return base.OME; } set { base.OME = value; } }

        public bool Load()
        {
            bool ret = false;
            // A missing file returns false before the lock is taken, so nothing is marked loaded.
            if (!System.IO.File.Exists(this.FilePath)) return ret;

            lock (loadLockobject)
            {
                // The else branch covers both a completed earlier load and the same thread
                // re-entering during Load_Main. In the second case true does not mean the copy is
                // complete.
                if (!isLoaded && !isLoading)
                {
                    ret = Load_Main();
                }
                else
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// A loading flag is set before the loader runs so that any getter reached on this instance
        /// during the copy returns the base value instead of loading again, while isLoaded is set
        /// only after the full copy so other threads wait on the lock. The lock is
        /// reentrant, so such a call would not block and would recurse. Any exception, including a
        /// null loader after Dispose, is swallowed and reported as false. The loader is kept for a
        /// later try, and properties copied before the failure stay as copied.
        /// </summary>
        public bool Load_Main()
        {
            try
            {
                this.isLoading = true;

                var param = this.loadImageDescriptionFunc.Invoke(this.filePath);

                this.SetValue_Internal(param);
                this.isLoaded = true;
                this.loadImageDescriptionFunc = null;
            }
            catch
            {
                this.isLoaded = false;
            }
            finally
            {
                this.isLoading = false;
            }

            return this.isLoaded;
        }

        /// <summary>
        /// Fills the instance from another description without using the loader. The seven position
        /// values go into the cursor, which is created when null, and the metadata is copied; the
        /// instance then counts as loaded and the loader is dropped. It does not take
        /// loadLockobject. If src is an unloaded DynamicImageDescription, reading its metadata here
        /// makes src load.
        /// </summary>
        public void SetValue(ImageDescription src)
        {
            if (this.cursor == null) this.cursor = new ImageCursor();
            this.cursor.WellIndex = src.W;
            this.cursor.TimePointIndex = src.T;
            this.cursor.ChannelIndex = src.C;
            this.cursor.FieldIndex = src.F;
            this.cursor.Zindex = src.Z;
            this.cursor.Mip = src.Mip;
            this.cursor.Sum = src.Sum;

            this.SetValue_Internal(src);
            this.isLoaded = true;
            this.loadImageDescriptionFunc = null;
        }

        /// <summary>
        /// Writes through this instance's setters, which only set base fields and never call Load,
        /// so it can run while isLoaded is false. Reads go through src's getters, which may load
        /// src. Position values are not copied here.
        /// </summary>
        void SetValue_Internal(ImageDescription src)
        {
            this.UUID = src.UUID;
            this.FileNameRelativePath = src.FileNameRelativePath;
            this.FileNameFullPath = src.FileNameFullPath;
            this.TimeStamp = src.TimeStamp;
            this.PixelFormat = src.PixelFormat;
            this.MaxIntensity = src.MaxIntensity;
            this.MinIntensity = src.MinIntensity;
            this.A = src.A;
            this.ColumnIndex = src.ColumnIndex;
            this.RowIndex = src.RowIndex;
            this.WellNumber = src.WellNumber;
            this.ChannelNumber = src.ChannelNumber;
            this.Channel = src.Channel;
            this.LightSource = src.LightSource;
            this.LaserPower = src.LaserPower;
            this.ExpotureTime_ms = src.ExpotureTime_ms;
            this.GainType = src.GainType;
            this.Gain = src.Gain;
            this.GainString = src.GainString;
            this.BinningNumber = src.BinningNumber;
            this.CenterPositionX = src.CenterPositionX;
            this.CenterPositionY = src.CenterPositionY;
            this.PositionZ = src.PositionZ;
            this.SideRangeX = src.SideRangeX;
            this.SideRangeY = src.SideRangeY;
            this.Magnification = src.Magnification;
            this.CalibTableRow = src.CalibTableRow;
            this.XYResolution_um = src.XYResolution_um;
            this.ZResolution_um = src.ZResolution_um;
            this.IsFlatFieldCorrectedImage = src.IsFlatFieldCorrectedImage;
            this.IsGeometricCorrectedImage = src.IsGeometricCorrectedImage;
            this.ShadingAnalizerOutput = src.ShadingAnalizerOutput;
            this.IsRoiEnabled = src.IsRoiEnabled;
            this.RoiRectX = src.RoiRectX;
            this.RoiRectY = src.RoiRectY;
            this.RoiRectHeight = src.RoiRectHeight;
            this.RoiRectWidth = src.RoiRectWidth;
            this.IsDrawingTextUsingDummyCameraEnabled = src.IsDrawingTextUsingDummyCameraEnabled;
            this.IsEmpty = src.IsEmpty;
            this.OME = src.OME;
        }

        /// <summary>
        /// A loaded instance gives a copy that is marked loaded and holds the copied metadata. An
        /// unloaded one gives a copy sharing the path and loader, which loads on its own first
        /// read, so the loader can run once for each instance.
        /// </summary>
        public override object Clone()
        {
            var obj = new DynamicImageDescription(cursor, filePath, loadImageDescriptionFunc);
            if (this.isLoaded)
            {
                obj.SetValue_Internal(this);
                obj.isLoaded = true;
            }

            return obj;
        }

        /// <summary>
        /// Only clears the loader and stops finalisation. Values already copied stay readable, but
        /// an unloaded instance can no longer load.
        /// </summary>
        public void Dispose()
        {
            this.loadImageDescriptionFunc = null;
            GC.SuppressFinalize(this);
        }
    }
}
