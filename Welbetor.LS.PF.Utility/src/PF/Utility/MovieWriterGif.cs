using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Animated GIF writer: the frames are collected in a GifBitmapEncoder, each with the frame
    /// delay of the export frame rate, and the file is written on Close.
    /// </summary>
    public class MovieWriterGif : IMovieWriter, IDisposable
    {
        private readonly GifBitmapEncoder encoder = new GifBitmapEncoder();

        private readonly string filePath;

        /// <summary>
        /// GIF frame delay in 1/100 s; 7 fps gives 14.
        /// </summary>
        private readonly ushort delay;

        public MovieWriterGif(ImageExportSetting setting)
        {
            this.filePath = setting.FileName;
            this.delay = (ushort)Math.Round(100m / setting.FrameRate_fps);
        }

        public void AddMovieFrame(BitmapFrame frame)
        {
            BitmapMetadata metadata = new BitmapMetadata("gif");
            metadata.SetQuery("/grctlext/Delay", this.delay);
            this.encoder.Frames.Add(BitmapFrame.Create(frame, null, metadata, null));
        }

        public void Close()
        {
            using (FileStream fs = File.Create(this.filePath))
            {
                this.encoder.Save(fs);
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
