/*
 * Decodes image files into IImage pixel buffers on one background worker, so every read runs on
 * that worker's thread whichever thread asks. ReadYImage and ReadOpenCVImage choose the buffer
 * class. ReadImage_Thread then puts the arguments in paramCache, wakes the worker through
 * ioThreadStartEvent and blocks on ioThreadEndEvent until the worker has filled imageCache and
 * exceptionCache. The worker decodes the first frame with a WPF BitmapDecoder, fits the requested
 * region inside the bitmap, and copies pixels with a setter chosen by target type and source pixel
 * format. StartThread, EndThread and RunWorkerCompleted control the worker's lifetime, and Current
 * holds the shared instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Util;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class ImageReader : IDisposable
    {
        /// <summary>
        /// The worker loop and RunWorkerCompleted both read this flag. When it is true, the loop
        /// exits after its current wake-up. When it is false at completion, a new worker is
        /// started.
        /// </summary>
        private bool isStop = false;
        private BackgroundWorker readThread = null;
        /// <summary>
        /// ReadImage_Thread sets this event to hand over a request, and EndThread sets it to wake
        /// the worker so it can stop. StartThread creates a new event for each worker.
        /// </summary>
        private System.Threading.AutoResetEvent ioThreadStartEvent;
        /// <summary>
        /// The worker sets this event after each wake-up, including the wake-up on which it stops,
        /// and ReadImage_Thread waits on it.
        /// </summary>
        private System.Threading.AutoResetEvent ioThreadEndEvent;
        /// <summary>
        /// These three fields pass a request and its result between the caller and the worker. They
        /// only hold data while ReadImage_Thread holds threadLockObj, and it clears them after each
        /// read.
        /// </summary>
        private object[] paramCache = null;
        private IImage imageCache = null;
        private Exception exceptionCache = null;

        public static ImageReader Current { get => current; set => current = value; }

        /// <summary>
        /// Keyed by lowercase extension. These decoders keep the file's own pixel format, so
        /// ReadActionDic sees, for example, Gray16 rather than a converted format. Extensions not
        /// listed here, such as .tiff or .jpeg, go through BitmapDecoder.Create instead.
        /// </summary>
        private static Dictionary<string, Func<Stream, BitmapDecoder>> bitmapDecoderDic =
       new Dictionary<string, Func<Stream, BitmapDecoder>>()
       {
                { ".tif",(stream)  => new TiffBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad)},
                { ".jpg",(stream)  => new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad)},
                { ".png",(stream)  => new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad)},
                { ".bmp",(stream)  => new BmpBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad)},
       };


        /// <summary>
        /// The outer key is the requested target ImageType, and the inner key is the decoded source
        /// pixel format. Each setter is called as (image, bitmap, roiX, roiY). The list is indexed
        /// by the readType computed in ReadImage. Only the Gray32Float lists have two entries:
        /// index 0 for integer samples and index 1 for float samples. Every other list has a single
        /// entry.
        /// </summary>
        private static Dictionary<ImageType, Dictionary<System.Windows.Media.PixelFormat, List<Action<IImage, BitmapSource, int, int>>>> ReadActionDic =
        new Dictionary<ImageType, Dictionary<System.Windows.Media.PixelFormat, List<Action<IImage, BitmapSource, int, int>>>>()
        {
                //U8
                {ImageType.U8,new Dictionary<System.Windows.Media.PixelFormat, List<Action<IImage, BitmapSource,int,int>>>(){
                    { System.Windows.Media.PixelFormats.Gray8,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetImageValue} },
                    { System.Windows.Media.PixelFormats.Gray16,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU8ImageFromGray16} },
                    { System.Windows.Media.PixelFormats.Bgr24,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU8ImageFromRGB} },
                    {System.Windows.Media.PixelFormats.Rgb24, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU8ImageFromRGB} },
                    {System.Windows.Media.PixelFormats.Bgr32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU8ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Bgra32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU8ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Pbgra32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU8ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Gray32Float, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU8ImageFromGrayInt32,ImageValueSetter.SetU8ImageFromGrayFloat} },
                    {System.Windows.Media.PixelFormats.Indexed8, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetImageValue} },
                 }},
                //U16
                {ImageType.U16,new Dictionary<System.Windows.Media.PixelFormat, List<Action<IImage, BitmapSource,int,int>>>(){
                    { System.Windows.Media.PixelFormats.Gray8,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU16ImageFromGray8} },
                    { System.Windows.Media.PixelFormats.Gray16,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetImageValue} },
                    { System.Windows.Media.PixelFormats.Bgr24,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU16ImageFromRGB} },
                    {System.Windows.Media.PixelFormats.Rgb24, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU16ImageFromRGB} },
                    {System.Windows.Media.PixelFormats.Bgr32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU16ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Bgra32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU16ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Pbgra32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU16ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Gray32Float, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU16ImageFromGrayInt32,ImageValueSetter.SetU16ImageFromGrayFloat} },
                    {System.Windows.Media.PixelFormats.Indexed8, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetU16ImageFromGray8} },
                 }},
                 //I32
                {ImageType.I32,new Dictionary<System.Windows.Media.PixelFormat, List<Action<IImage, BitmapSource,int,int>>>(){
                    { System.Windows.Media.PixelFormats.Gray8,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetI32ImageFromGray8} },
                    { System.Windows.Media.PixelFormats.Gray16,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetI32ImageFromGray16} },
                    { System.Windows.Media.PixelFormats.Bgr24,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetI32ImageFromRGB} },
                    {System.Windows.Media.PixelFormats.Rgb24, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetI32ImageFromRGB} },
                    {System.Windows.Media.PixelFormats.Bgr32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetI32ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Bgra32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetI32ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Pbgra32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetI32ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Gray32Float, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetImageValue,ImageValueSetter.SetI32ImageFromGrayFloat} },
                    {System.Windows.Media.PixelFormats.Indexed8, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetI32ImageFromGray8} },
                 }},
                //F32
                {ImageType.F32,new Dictionary<System.Windows.Media.PixelFormat, List<Action<IImage, BitmapSource,int,int>>>()
                 {
                    { System.Windows.Media.PixelFormats.Gray8,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromGray8} },
                    { System.Windows.Media.PixelFormats.Gray16,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromGray16} },
                    { System.Windows.Media.PixelFormats.Bgr24,new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromRGB} },
                    {System.Windows.Media.PixelFormats.Rgb24, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromRGB} },
                    {System.Windows.Media.PixelFormats.Bgr32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Bgra32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Pbgra32, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromRGBA} },
                    {System.Windows.Media.PixelFormats.Gray32Float, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromGrayInt32,ImageValueSetter.SetImageValue } },
                    {System.Windows.Media.PixelFormats.Indexed8, new List<Action<IImage, BitmapSource,int,int>>(){ImageValueSetter.SetF32ImageFromGray8} },
                 }},
                 
        };

        /// <summary>
        /// Created when the class is first used, and its constructor starts the worker at once.
        /// Static initializers run in textual order, so both lookup tables already exist at that
        /// point.
        /// </summary>
        private static ImageReader current = new ImageReader();

        private readonly object readLockObj = new object();
        private readonly object threadLockObj = new object();

        private ImageReader()
        {
            StartThread();
        }

        /// <summary>
        /// GC
        /// </summary>
        ~ImageReader()
        {
            // Each disposal is wrapped on its own. A field that is null because RunWorkerCompleted
            // already cleared it then does not prevent the other disposals.
            try
            {
                ioThreadStartEvent.Dispose();
            }
            catch
            { }

            try
            {
                ioThreadEndEvent.Dispose();
            }
            catch
            { }

            try
            {
                readThread.Dispose();
            }
            catch
            { }
        }

        /// <summary>
        /// Creates fresh events each time because RunWorkerCompleted disposes the old ones. While a
        /// worker still exists, it only clears a stop that EndThread asked for: that worker then
        /// keeps running, or its RunWorkerCompleted starts a new one.
        /// </summary>
        public void StartThread()
        {
            // The lock keeps worker creation from interleaving with a read in progress or with
            // EndThread.
            lock (threadLockObj)
            {
                isStop = false;
                if (readThread != null) { return; }
                ioThreadStartEvent = new System.Threading.AutoResetEvent(false);
                ioThreadEndEvent = new System.Threading.AutoResetEvent(false);
                readThread = new BackgroundWorker();
                readThread.DoWork += new DoWorkEventHandler(ReadThread_DoWork);
                readThread.RunWorkerCompleted += ReadThread_RunWorkerCompleted;
                readThread.RunWorkerAsync();
            }
        }

        private void ReadThread_DoWork(object sender, DoWorkEventArgs e)
        {
            ReadImage_Wrok();
        }

        /// <summary>
        /// Runs after the worker loop has exited. Clearing readThread lets StartThread build a new
        /// worker; a StartThread that came while the worker was stopping has it built here.
        /// </summary>
        private void ReadThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The events are disposed together with the worker, so a later read depends on
            // StartThread having created new ones.
            ioThreadStartEvent.Dispose();
            ioThreadEndEvent.Dispose();
            readThread.DoWork -= new DoWorkEventHandler(ReadThread_DoWork);
            readThread.RunWorkerCompleted -= ReadThread_RunWorkerCompleted;
            readThread.Dispose();
            readThread = null;
            if (!isStop) { StartThread(); }
        }

        public void EndThread()
        {
            // With no worker there is nothing to stop. Otherwise isStop is set before the worker
            // is woken, so the worker's loop skips the read and exits.
            if (readThread == null) { return; }
            lock (threadLockObj)
            {
                isStop = true;
                ioThreadStartEvent.Set();
            }
        }
        /// <summary>
        /// Overload that discards the exception. A null return then carries no reason.
        /// </summary>
        public IImage ReadYImage(string path, ImageType type, bool isEnableROI = false, int roiX = 0, int roiY = 0, int roiWidth = 0, int roiHeight = 0)
        {
            return ReadYImage(path, type, out Exception exception, isEnableROI, roiX, roiY, roiWidth, roiHeight);
        }
        public IImage ReadOpenCVImage(string path, ImageType type, bool isEnableROI = false, int roiX = 0, int roiY = 0, int roiWidth = 0, int roiHeight = 0)
        {
            return ReadOpenCVImage(path, type, out Exception exception, isEnableROI, roiX, roiY, roiWidth, roiHeight);
        }
        public IImage ReadYImage(string path, ImageType type, out Exception exception, bool isEnableROI = false, int roiX = 0, int roiY = 0, int roiWidth = 0, int roiHeight = 0)
        {
            // The factory decides which IImage class receives the pixels. The worker calls it with
            // the ROI-adjusted width and height.
            Func<ImageType, int, int, IImage> action = (imageType, width, height) => new YImage(imageType, width, height);
            return ReadImage_Thread(path, type, action, isEnableROI, roiX, roiY, roiWidth, roiHeight, out exception);
        }
        public IImage ReadOpenCVImage(string path, ImageType type, out Exception exception, bool isEnableROI = false, int roiX = 0, int roiY = 0, int roiWidth = 0, int roiHeight = 0)
        {
            Func<ImageType, int, int, IImage> action = (imageType, width, height) => new OpenCVImage(imageType, width, height);
            return ReadImage_Thread(path, type, action, isEnableROI, roiX, roiY, roiWidth, roiHeight, out exception);
        }

        private IImage ReadImage_Thread(string path, ImageType type, Func<ImageType, int, int, IImage> initAction, bool isEnableROI, int roiX, int roiY, int roiWidth, int roiHeight, out Exception exception)
        {
            IImage returnValue = null;
            // The lock is held across the whole hand-off. Concurrent callers therefore queue here,
            // and the shared cache fields never hold two requests at once.
            lock (threadLockObj)
            {
                paramCache = new object[8] { path, type, initAction, isEnableROI, roiX, roiY, roiWidth, roiHeight };
                ioThreadStartEvent.Set();
                ioThreadEndEvent.WaitOne();
                returnValue = imageCache;
                exception = exceptionCache;

                //Clear Cache
                imageCache = null;
                // Clearing the cache drops the reader's references to the request and result, so
                // the returned image is held only by the caller.
                paramCache = null;
                exceptionCache = null;
            }
            return returnValue;
        }

        private void ReadImage_Wrok()
        {
            try
            {
                // isStop is checked both before and after the wait. A wake-up from EndThread skips
                // the read but still sets ioThreadEndEvent before the loop ends.
                while (!isStop)
                {
                    ioThreadStartEvent.WaitOne();
                    if (!isStop)
                    {
                        object[] param = paramCache;
                        // The parameter order must match the array built in ReadImage_Thread; each
                        // cast unboxes one slot.
                        imageCache = ReadImage((string)param[0], (ImageType)param[1], (Func<ImageType, int, int, IImage>)param[2], (bool)param[3], (int)param[4], (int)param[5], (int)param[6], (int)param[7], out Exception exception);
                        exceptionCache = exception;
                    }
                    ioThreadEndEvent.Set();
                }
            }
            finally
            {
                // Shuts down any Dispatcher that exists for this worker thread once the loop has
                // ended.
                System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
                dispatcher?.InvokeShutdown();
            }
        }
        private IImage ReadImage(string path, ImageType type, Func<ImageType, int, int, IImage> initAction, bool isEnableROI, int roiX, int roiY, int roiWidth, int roiHeight, out Exception exception)
        {
            // A missing file returns null with a FileNotFoundException and never reaches a
            // decoder.
            if (!File.Exists(path))
            {
                exception = new FileNotFoundException(path);
                return null;
            }
            try
            {
                IImage image = null;
                exception = null;
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    BitmapDecoder decoder;
                    // Lowercasing lets ".TIF" or ".Png" find their entry in the decoder table.
                    string extension = Path.GetExtension(path).ToLower();
                    if (bitmapDecoderDic.ContainsKey(extension))
                    {
                        decoder = bitmapDecoderDic[extension](fileStream);
                    }
                    else
                    {
                        decoder = BitmapDecoder.Create(fileStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    }
                    // Only the first frame is used; further pages of a multi-frame file are
                    // ignored.
                    BitmapSource bitmap = decoder.Frames[0];
                    int readType = 0;
                    if (bitmap.Format == System.Windows.Media.PixelFormats.Gray32Float)
                    {
                        // In TIFF, SampleFormat 2 means signed integer. Such data selects setter 0
                        // (Int32), and any other value selects setter 1 (float). Missing metadata
                        // or a missing tag throws inside the try and is returned as the out
                        // exception.
                        readType = ((ushort)(bitmap.Metadata as BitmapMetadata).GetQuery(Exif.SampleFormat.ToString()) == 2 ? 0 : 1);
                    }
                    // The ROI is fitted before the buffer is created, so both the buffer size and
                    // the copy origin come from the adjusted values.
                    CheckROI(bitmap, isEnableROI, roiX, roiY, roiWidth, roiHeight, out int width, out int height, out int checkROIX, out int checkROIY);
                    // A target type missing from the table throws KeyNotFoundException, which the
                    // catch returns. A source format missing from the inner table gives null here.
                    List<Action<IImage, BitmapSource, int, int>> action = ReadActionDic[type].ContainsKey(bitmap.Format) ? ReadActionDic[type][bitmap.Format] : null;
                    // If no setter exists for the format, or none exists at readType, the method
                    // returns null with a null exception.
                    if (action != null && action.Count > readType)
                    {
                        // The buffer has the ROI size, and the setter copies from the bitmap
                        // starting at the ROI origin.
                        image = initAction(type, width, height);
                        action[readType](image, bitmap, checkROIX, checkROIY);
                    }
                }
                return image;
            }
            catch (Exception ex)
            {
                exception = ex;
                return null;
            }
        }

        /// <summary>
        /// Width and height are fitted independently by CheckInLocation. With ROI disabled, the
        /// whole bitmap is used from origin (0, 0).
        /// </summary>
        private void CheckROI(BitmapSource sourceBitmap, bool isEnableROI, int roiX, int roiY, int roiWidth, int roiHeight, out int outputWidth, out int outputHeight, out int checkROIX, out int checkROIY)
        {
            if (isEnableROI)
            {
                CheckInLocation(sourceBitmap.PixelWidth, roiWidth, roiX, out outputWidth, out checkROIX);
                CheckInLocation(sourceBitmap.PixelHeight, roiHeight, roiY, out outputHeight, out checkROIY);
            }
            else
            {
                outputWidth = sourceBitmap.PixelWidth;
                outputHeight = sourceBitmap.PixelHeight;
                checkROIX = 0;
                checkROIY = 0;
            }
        }
        /// <summary>
        /// Fits one axis of the ROI inside an image axis of maxLength and returns the length and
        /// start to use.
        /// </summary>
        private void CheckInLocation(int maxLength, int roiLength, int startLoc, out int outputLength, out int outputStartLoc)
        {
            // An ROI at least as long as the image covers the whole axis from 0. For example, max
            // 100 and roi 150 give length 100 and start 0.
            if (maxLength <= roiLength)
            {
                outputLength = maxLength;
                outputStartLoc = 0;
            }
            else
            {
                // Otherwise the length stays roiLength and only the start is moved. Max 100, roi
                // 30, start 80 gives start 70, so the region ends at 100. A start of -5 gives 0.
                // An enabled ROI with roiLength 0 yields length 0.
                outputLength = roiLength;
                if (startLoc < 0)
                {
                    outputStartLoc = 0;
                }
                else if (startLoc + roiLength > maxLength)
                {
                    outputStartLoc = maxLength - roiLength;
                }
                else
                {
                    outputStartLoc = startLoc;
                }
            }
        }

        /// <summary>
        /// Only asks the worker to stop. The events and the worker are released in
        /// RunWorkerCompleted, so the finalizer is suppressed here.
        /// </summary>
        public void Dispose()
        {
            EndThread();

            GC.SuppressFinalize(this);
        }
    }
}
