/*
 * Wraps an image file as a YCVImage whose pixels and description are read only on first use. The
 * constructor only stores the path, the scaling, binning and crop options and two loader
 * delegates. The Description getter calls LoadImageDescription, and the Data, Width, Height, Mean
 * and StandardDeviation getters call Load. Each loader runs its delegate, copies the result into
 * the base image and drops the delegate on success, while a failure resets its flag so the next
 * access retries. Clone carries over whatever is already loaded, and Dispose releases delegates
 * and data.
 */
using System;
using System.IO;
using System.Linq.Expressions;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class DynamicYCVImage : YCVImage, IDisposable
    {
        /// <summary>
        /// Options kept only to be handed to loadFunction when pixels are first needed.
        /// </summary>
        private double reducedScale;
        private YCVImageLoader.BinningMethod method;
        private bool doCrop;
        /// <summary>
        /// Both delegates are set to null after their first successful run and by Dispose.
        /// </summary>
        private Func<string, ImageDescription> loadImageDescriptionFunc;
        private Func<string, double, YCVImageLoader.BinningMethod, bool, YCVImage> loadFunction;

        private string filePath;
        private bool isLoadedDescription;
        private bool isLoaded;

        public DynamicYCVImage(string filePath, double reducedScale, YCVImageLoader.BinningMethod method, bool doCrop, Func<string, ImageDescription> loadImageDescriptionFunc, Func<string, double, YCVImageLoader.BinningMethod, bool, YCVImage> loadFunction)
        {
            this.filePath = filePath;
            this.reducedScale = reducedScale;
            this.method = method;
            this.doCrop = doCrop;
            this.loadFunction = loadFunction;
            this.loadImageDescriptionFunc = loadImageDescriptionFunc;
        }

        /// <summary>
        /// Runs only for instances never disposed, because Dispose suppresses finalization.
        /// </summary>
        ~DynamicYCVImage()
        {
            Dispose();
        }

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public bool IsLoadedDescription
        {
            get { return isLoadedDescription; }
            set { isLoadedDescription = value; }
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
            set { isLoaded = value; }
        }

        /// <summary>
        /// Reading triggers a one-time description load; the setter writes straight to the base
        /// without loading.
        /// </summary>
        public override ImageDescription Description
        {
            get
            {
                if (!IsLoadedDescription)
                    LoadImageDescription();
                return base.Description;
            }
            set { base.Description = value; }
        }

        /// <summary>
        /// Any pixel or size read first runs Load; if the file is missing or loading fails, the
        /// unloaded base values come back and the next read tries again.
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
            set { base.Data = value; }
        }

        public override int Width
        {
            get
            {
                if(!IsLoaded)
                {
                    Load();
                }
                return base.Width;
            }
            set { base.Width = value; }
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
            set { base.Height = value; }
        }

        /// <summary>
        /// Base statistics are read only after Load has put the pixels in place.
        /// </summary>
        public override double Mean
        {
            get
            {
                if (!IsLoaded)
                {
                    Load();
                }
                return base.Mean;
            }
        }

        public override double StandardDeviation
        {
            get
            {
                if (!IsLoaded)
                {
                    Load();
                }
                return base.StandardDeviation;
            }
        }

        public bool LoadImageDescription()
        {
            // A missing file leaves the flag unchanged (false on a first call), so no exception
            // escapes and a later read can retry once the file exists.
            if (!File.Exists(FilePath))
            {
                return isLoadedDescription;
            }
            try
            {
                // The flag is raised before the delegate runs so that reading Description again
                // during the load does not start another load.
                isLoadedDescription = true;
                Description = loadImageDescriptionFunc(filePath);
                loadImageDescriptionFunc = null;
            }catch
            {
                // Any exception from the delegate is swallowed; clearing the description and the
                // flag lets the next Description read retry.
                Description = null;
                isLoadedDescription = false;
            }
            return isLoadedDescription;
        }

        public bool Load()
        {
            if(!File.Exists(FilePath))
            {
                return isLoaded;
            }
            try
            {
                // Set before the call so getter reads made during loading don't recurse into Load.
                isLoaded = true;
                var image = loadFunction(FilePath, reducedScale, method, doCrop);
                this.data = image.data;
                // Sizes and description are written through the base setters, which do not trigger
                // loading.
                base.Width = image.Width;
                base.Height = image.Height;
                base.Description = image.Description;
                // With the delegate gone, calling Load again after IsLoaded has been set false
                // invokes null inside the try, lands in the catch and clears Data.
                loadFunction = null;
            }catch
            {
                Data = null;
                isLoaded = false;
            }
            return isLoaded;
        }

        public override object Clone()
        {
            // The clone receives the current delegates, which are null for parts already loaded,
            // so a clone of an unloaded image still loads itself lazily.
            DynamicYCVImage image =
                new DynamicYCVImage(filePath, reducedScale, method, doCrop, loadImageDescriptionFunc, loadFunction);

            if (data != null)
            {
                // BlockCopy counts bytes and each ushort is two, e.g. 1000 pixels copy 2000 bytes
                // into a fresh array, so the clone never shares pixel memory.
                int length = 2 * data.Length;
                image.data = new ushort[data.Length];
                Buffer.BlockCopy(data, 0, image.data, 0, length);
                image.Width = base.Width;
                image.Height = base.Height;
                // Marked loaded so the clone's getters don't call Load with a possibly null
                // delegate.
                image.IsLoaded = true;
            }
            if (base.Description != null)
            {
                image.Description = (ImageDescription) base.Description.Clone();
                image.IsLoadedDescription = true;
            }
            return image;
        }

        /// <summary>
        /// After Dispose, getters return null: either the loaded flag is still set, or Load hits
        /// the null delegate and falls into its catch.
        /// </summary>
        public void Dispose()
        {
            this.loadFunction = null;
            this.loadImageDescriptionFunc = null;
            this.Data = null;
            this.Description = null;
            GC.SuppressFinalize(this);
        }
    }
}
