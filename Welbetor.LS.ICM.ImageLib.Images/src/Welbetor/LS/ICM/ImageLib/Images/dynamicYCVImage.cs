/*
 * Loads a YCVImage's pixels lazily from a file. The public constructor stores the path and loader
 * settings, and the first read of Data, Width, Height, Mean or StandardDeviation calls Load. Load
 * runs Load_Main under a lock; Load_Main calls the injected load function, takes its pixels, size
 * and description, and marks the image loaded. Clone copies any loaded pixels so the copy needs no
 * loading, and Dispose releases the pixels and description.
 */
using System;
using System.IO;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class DynamicYCVImage : YCVImage, IDisposable
    {
        /// <summary>
        /// Until a load succeeds, Description is a DynamicImageDescription built from the cursor,
        /// path and description function; Load_Main disposes it and replaces it.
        /// </summary>
        public DynamicYCVImage(string filePath, ImageCursor cursor, double reducedScale, YCVImageLoader.BinningMethod method, bool doCrop,
            Func<string, ImageDescription> loadImageDescriptionFunc,
            Func<string, double, YCVImageLoader.BinningMethod, bool, YCVImage> loadFunction)
            : this(filePath, reducedScale, method, doCrop, loadFunction)
        {
            Description = new DynamicImageDescription(cursor, filePath, loadImageDescriptionFunc);
        }
        /// <summary>
        /// Serializes Load, so two threads reading a property at the same moment do not both start
        /// Load_Main.
        /// </summary>
        private object loadLockobject = new object();

        /// <summary>
        /// Only stores the settings; no file access happens here, and the caller sets Description.
        /// </summary>
        private DynamicYCVImage(string filePath, double reducedScale, YCVImageLoader.BinningMethod method, bool doCrop,
            Func<string, double, YCVImageLoader.BinningMethod, bool, YCVImage> loadFunction)
        {
            this.filePath = filePath;
            this.reducedScale = reducedScale;
            this.method = method;
            this.doCrop = doCrop;
            this.loadFunction = loadFunction;
        }

        private double reducedScale;
        private YCVImageLoader.BinningMethod method;
        private bool doCrop;
        private Func<string, double, YCVImageLoader.BinningMethod, bool, YCVImage> loadFunction;

        ~DynamicYCVImage()
        {
            Dispose();
        }

        private string filePath;
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        /// <summary>
        /// Volatile because the property getters read it without the lock before deciding to call
        /// Load.
        /// </summary>
        private volatile bool isLoaded;
        /// <summary>
        /// Read and written only inside Load_Main, which runs under the lock; it is true for the
        /// whole of a load.
        /// </summary>
        private bool isLoading;
        public bool IsLoaded
        {
            get { return isLoaded; }
            set { isLoaded = value; }
        }
        /// <summary>
        /// 画像データ16bit
        /// Getter,Setterでロードを制御
        /// </summary>
        public override ushort[] Data
        {
            get
            {
                if (!IsLoaded)
                {
                    Load();
                }
                return data;
            }
            set
            {
                base.Data = value;
            }
        }
        public override int Width
        {
            get
            {
                if (!IsLoaded)
                {
                    Load();
                }
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }
        public override int Height
        {
            get
            {
                if (!IsLoaded)
                {
                    Load();
                }
                return base.Height;
            }
            set
            {
                base.Height = value;
            }
        }
        public override double Mean
        {
            get
            {
                if (!IsLoaded)
                    Load();
                return base.Mean;
            }
        }
        public override double StandardDeviation
        {
            get
            {
                if (!IsLoaded)
                    Load();
                return base.StandardDeviation;
            }
        }

        /// <summary>
        /// Returns true when the image is already loaded or is loading on this thread, and
        /// otherwise returns Load_Main's result. The file check comes first, so a missing file
        /// returns false without taking the lock.
        /// </summary>
        public bool Load()
        {
            bool output = false;
            if (!File.Exists(this.FilePath))
                return output;

            lock (loadLockobject)
            {
                // Checked again inside the lock: a thread that waited while another thread loaded
                // finds isLoaded set and returns true.
                if (!this.isLoaded && !this.isLoading)
                {
                    output = this.Load_Main();
                }
                else
                {
                    output = true;
                }
            }
            return output;
        }

        private bool Load_Main()
        {
            try
            {
                // Set before loading because the lock is reentrant: a same-thread access during
                // loading sees the flag and does not load again. It is reset when loading ends.
                this.isLoading = true;
                YCVImage img = loadFunction(this.FilePath, this.reducedScale, this.method, this.doCrop);
                this.data = img.data;
                Width = img.Width;
                Height = img.Height;
                if (Description is DynamicImageDescription)
                {
                    (Description as DynamicImageDescription).Dispose();
                }
                Description = img.Description;
                this.isLoaded = true;

                // Cleared after success so the loader and anything it captures can be collected.
                this.loadFunction = null;
            }
            catch
            {
                // On any exception the pixels are cleared and the image stays unloaded, so the
                // next property read tries to load again.
                this.Data = null;
                this.isLoaded = false;
            }
            finally
            {
                this.isLoading = false;
            }
            return this.isLoaded;
        }

        public override object Clone()
        {
            var clone = new DynamicYCVImage(this.filePath, this.reducedScale, this.method, this.doCrop, loadFunction);
            if (this.data != null)
            {
                // BlockCopy counts bytes, so a 1024 x 1024 image of 1,048,576 values copies
                // 2,097,152 bytes.
                int size = this.data.Length * sizeof(ushort);
                clone.data = new ushort[this.data.Length];
                Buffer.BlockCopy(this.data, 0, clone.data, 0, size);
                clone.Width = base.Width;
                clone.Height = base.Height;
                // Marked loaded so the clone returns the copied pixels instead of calling its load
                // function.
                clone.IsLoaded = true;
            }
            if (this.Description != null)
            {
                clone.Description = (ImageDescription)this.Description.Clone();
            }
            return clone;
        }

        public void Dispose()
        {
            // Dropping the function and pixels lets them be collected; a dynamic description is
            // disposed before Description is cleared.
            loadFunction = null;
            Data = null;
            if (Description is DynamicImageDescription)
            {
                (Description as DynamicImageDescription).Dispose();
            }
            Description = null;
            GC.SuppressFinalize(this);
        }
    }
}
