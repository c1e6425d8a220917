/*
 * Captures the current image of a VTK render window as a frozen WPF BitmapFrame for movie writing,
 * and builds the export settings for a movie file. A capture either goes through a PNG that is
 * written to the movie folder, read back into memory and deleted, or is taken straight from the
 * window's pixel buffer, which is flipped vertically and reordered from RGBA to BGRA. Building the
 * settings deletes any existing file that has the target movie name, so the writer starts on a
 * free path.
 */
using Kitware.VTK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{
    public static class MovieHelper
    {
        public readonly static int MovieH = 2160;      // Divisible by 16
        public readonly static int MovieW = 2560;      // Divisible by 16

        /// <summary>
        /// Goes through disk: writes MovieFrame.png into moviePath, loads it and then deletes it,
        /// so moviePath must be an existing, writable folder.
        /// </summary>
        public static BitmapFrame GetBitmapFrameFrom(vtkRenderWindow renderWindow, string moviePath)
        {
            string _movieFrameName = GetMovieFrameName(moviePath);
            CreateAndSaveSnapshot(renderWindow, _movieFrameName);
            return CreateBitmapFrame(_movieFrameName, moviePath);
        }

        public static BitmapFrame GetMovieFrame(vtkRenderWindow renderWin, string moviePath)
        {
            BitmapFrame retFrame = null;
            // Captures the whole window (viewport 0..1 on both axes) with alpha, so each pixel has
            // four components, which the byte conversion later relies on.
            using (vtkWindowToImageFilter windowToImageFilter = new vtkWindowToImageFilter())
            {
                windowToImageFilter.SetInput(renderWin);
                windowToImageFilter.SetInputBufferTypeToRGBA();
                windowToImageFilter.SetViewport(0, 0, 1, 1);
                windowToImageFilter.Update();
                
                retFrame = BitmapFrameFromVtkImageData2(windowToImageFilter.GetOutput());
            }
            return retFrame;
        }

        private static vtkImageData FlipImageData(vtkImageData rgbData)
        {
            vtkImageFlip imageFlip = vtkImageFlip.New();
            imageFlip.SetInputData(rgbData);
            // Each Update re-runs the filter on the same input, so only the axis set last decides
            // the output. The copy returned is flipped along axis 1, which turns VTK's bottom-up
            // row order into the top-down order WPF expects.
            imageFlip.SetFilteredAxis(2);
            imageFlip.Update();

            //vertical flip
            imageFlip.SetFilteredAxis(1);
            imageFlip.Update();
            vtkImageData output = vtkImageData.New();
            // ShallowCopy shares the filter's pixel array through VTK reference counting, so the
            // data outlives the filter disposed next.
            output.ShallowCopy(imageFlip.GetOutput());
            imageFlip.Dispose();
            return output;
        }

        private static unsafe BitmapFrame BitmapFrameFromVtkImageData2(vtkImageData imagedata)
        {
            vtkImageData flippedImageData = FlipImageData(imagedata);

            // The size comes from the bounds plus one, which equals the pixel count at unit
            // spacing; for example, X bounds of 0..2559 give w = 2560.
            int w = (int)(flippedImageData.GetBounds()[1] - flippedImageData.GetBounds()[0]) + 1;
            int h = (int)(flippedImageData.GetBounds()[3] - flippedImageData.GetBounds()[2]) + 1;
            int length = w * h * flippedImageData.GetNumberOfScalarComponents();
            byte[] colors = new byte[length];
            
            IntPtr Scalar = flippedImageData.GetScalarPointer();
            byte* a = (byte*)Scalar.ToPointer();

            //Converting RGBA to BGRA
            for (int i = 0; i < length; i += 4)
            {
                // Assumes four bytes per pixel; for example, RGBA bytes (10, 20, 30, 255) become
                // BGRA (30, 20, 10, 255), matching Bgra32 and the stride of w * 4.
                colors[i] = a[i + 2];
                colors[i + 1] = a[i + 1];
                colors[i + 2] = a[i];
                colors[i + 3] = a[i + 3];
            }

            BitmapFrame frame = BitmapFrame.Create(BitmapSource.Create(w, h, 96, 96, System.Windows.Media.PixelFormats.Bgra32, VOCColorUtil.GetBitmapPalette(), colors, w * 4));
            // The flipped image can be released because its pixels were already copied into
            // colors.
            flippedImageData.Dispose();
            return frame;
        }

        public static ImageExportSetting GetMovieSettingObject(VtkMovieCreationOptions movieOption)
        {
            // The time-point range is fixed at 1..1 with no analysed time points, while frame
            // rate, format and size come from the options. Building the file name deletes any
            // existing file with that name.
            return new ImageExportSetting()
            {
                AnalysisedTimePoints = new List<int>(),
                StartTimePoint = 1,
                EndTimePoint = 1,
                FrameRate_fps = (decimal)movieOption.FramesPerSecond,
                FileFormat = movieOption.FileFormat,
                FileName = GetFileNameWithExtension(movieOption.Name, movieOption.FileFormat),
                ImageHeight = movieOption.MovieFrameHeight,
                ImageWidth = movieOption.MovieFrameWidth
            };
        }
        
        private static BitmapFrame CreateBitmapFrame(string snapshotName, string path)
        {
            FileInfo info = new FileInfo(Path.Combine(path, snapshotName));
            
            BitmapImage bitmapImage = new BitmapImage();
            FileStream fs = File.OpenRead(info.FullName);

            bitmapImage.BeginInit();
            // OnLoad decodes the whole image during EndInit, which lets the stream be closed and
            // the PNG deleted below without breaking the bitmap. Freeze makes the frame usable
            // from other threads.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = fs;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            BitmapFrame retFrame = BitmapFrame.Create(bitmapImage);
            retFrame.Freeze();
            fs.Close();
            fs.Dispose();

            // Removes the temporary snapshot so the next capture writes a fresh file.
            if (info.Exists)
                info.Delete();
            
            return retFrame;
        }

        private static void CreateAndSaveSnapshot(vtkRenderWindow renderWin, string outputPath)
        {
            using (vtkWindowToImageFilter windowToImageFilter = new vtkWindowToImageFilter())
            {
                windowToImageFilter.SetInput(renderWin);
                windowToImageFilter.SetInputBufferTypeToRGBA();
                windowToImageFilter.SetViewport(0, 0, 1, 1);
                windowToImageFilter.Update();

                using (vtkPNGWriter writer = new vtkPNGWriter())
                {
                    writer.SetFileName(outputPath);
                    writer.SetInputData(windowToImageFilter.GetOutput());
                    writer.Write();
                }
            }
        }
        
        private static string GetMovieFrameName(string moviePath)
        {
            return Path.Combine(moviePath, "MovieFrame.png");
        }
        
        private static string GetFileNameWithExtension(string fileName, MovieFileFormat mf)
        {
            // Only MP4 gets .mp4 and every other format falls back to .wmv; for example, the name
            // "Run1" with MP4 gives "Run1.mp4".
            string ext = ".wmv";
            if (mf == MovieFileFormat.MP4)
            {
                ext = ".mp4";
            }
            string outputMovieFileName = fileName + ext;

            //Delete the existing file with same name
            FileInfo info = new FileInfo(outputMovieFileName);
            if (info.Exists)
                info.Delete();
            return outputMovieFileName;
        }
    }
}
