/*
 * Backs a window for painting per-pixel class labels onto training images. Label images are
 * Indexed8 PNGs in which each byte is a class index. Two palettes are built from the same VOC
 * colour list: one for saving, and one for display where index 0 is transparent so unlabelled
 * pixels let the original image show. Changing image loads its label (creating a blank one if
 * missing) and swaps in the display palette. Dragging with the left button in draw mode writes the
 * selected class index, and saving swaps back to the save palette. Batch operations recolour one
 * class across all files, export merged overlays, and write float weight-map TIFFs, recording
 * their paths in each annotation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using ImageType = Welbetor.LS.PFAnalysis.Image.ImageType;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Service;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class PaintWindowViewModel : CommonWindowViewModel
    {
        /// <summary>
        /// パレット
        /// </summary>
        private BitmapPalette bitmapPaletteForSave;
        private BitmapPalette bitmapPaletteForDisplay;

        private static ImageProcessing.ImageProcessor imageProcessor = new ImageProcessing.ImageProcessor();

        /// <summary>
        /// New
        /// </summary>
        /// <param name="targetDirectory"></param>
        public PaintWindowViewModel(string targetDirectory)
        {
            this.ObjectNameSettingViewModels = TrainObjectNameSettingViewModelList.GenDefaultForPaint();
            var colorlist = TrainImageUtil.GetVOCColorList();
            var displayColorList = TrainImageUtil.GetVOCColorList();
            // Only the display palette gets a transparent entry 0; saved files keep the list's own
            // first colour, and pixel bytes are never changed by either palette.
            displayColorList[0] = System.Windows.Media.Colors.Transparent;
            this.bitmapPaletteForSave = new BitmapPalette(colorlist);
            this.bitmapPaletteForDisplay = new BitmapPalette(displayColorList);
            // The palettes are built first, so any label image read from here on has both palettes
            // ready.
            this.Intialize(targetDirectory);
            this.MethodName = AnalysisMethodName.DeepLearningTool;
        }


        /// <summary>
        /// ペイント時の太さ
        /// </summary>
        private double sampleDisplayWidth = 2;
        /// <summary>
        /// Side length in pixels of the square brush used by Paint; UpPointSize and DownPointSize
        /// step it through PointSize.
        /// </summary>
        public double SampleDisplayWidth
        {
            get
            {
                return this.sampleDisplayWidth;
            }

            set
            {
                this.sampleDisplayWidth = value;
                this.RaisePropertyChanged("SampleDisplayWidth");
            }
        }

        /// <summary>
        /// 選択できるペイント時の太さ
        /// </summary>
        private List<double> pointSizes = TrainObjectNameSettingViewModelList.PointSizeList();
        public List<double> PointSize
        {
            get
            {
                return this.pointSizes;
            }

            set
            {
                this.pointSizes = value;
            }
        }

        /// <summary>
        /// フレームの色
        /// </summary>
        private SolidColorBrush frameColor = new SolidColorBrush();
        public SolidColorBrush FrameColor
        {
            get
            {
                return this.frameColor;
            }

            set
            {
                this.frameColor = value;
                this.RaisePropertyChanged("FrameColor");
            }
        }


        /// <summary>
        /// 元画像切り替え時に呼ばれる
        /// </summary>
        public override void ImageChange()
        {
            // The annotation is fetched first because both the original image and the label path
            // are derived from it.
            var fileinfo = this.FileInfos[this.FileInfoIndex];
            this.CurrentAnnotation = this.GetAnnotation(fileinfo);
            
            // 元画像
            this.ReadOriginalImage(this.CurrentAnnotation);

            // アンサー画像. 画像パレットセットを入れる
            this.AnswerImage = this.ReadSegmentationImage(this.CurrentAnnotation);

            if (this.IsAutoPreview)
            {
                this.Preview_Excute();
            }

        }

        /// <summary>
        /// Segmenetation画像を読み出してくる。なければ空。Indexedを返す
        /// </summary>
        /// <param name="annotation"></param>
        /// <returns></returns>
        private WriteableBitmap ReadSegmentationImage(Annotation annotation)
        {
            // A missing label file is first created at the annotation's pixel size and saved, then
            // read back like any existing one, so the rest of the method always decodes a file.
            string ansPath = this.GetSegmentationPath(annotation);
            if (!File.Exists(ansPath))
            {
                int blackWidth = annotation.PixelWidth;
                int blackHeight = annotation.PixelHeight;
                var writabelBitmap = new WriteableBitmap(blackWidth, blackHeight, 96, 96, PixelFormats.Indexed8, this.bitmapPaletteForSave);
                this.SaveSegmentationImage(writabelBitmap, ansPath);
            }

            BitmapDecoder bmpDecoder;
            using (FileStream fs = new FileStream(ansPath, FileMode.Open, FileAccess.Read))
            {
                // PreservePixelFormat keeps Indexed8, so bytes stay class indices. OnLoad decodes
                // fully before the stream is disposed at the end of the using block.
                bmpDecoder = new PngBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            // Only the palette changes for display; the index bytes are copied unchanged.
            return ChangeBitmapPalette(new WriteableBitmap(bmpDecoder.Frames[0]), this.bitmapPaletteForDisplay);
        }

        /// <summary>
        /// bitmapのパレットを変更する
        /// </summary>
        private static WriteableBitmap ChangeBitmapPalette(WriteableBitmap bmp, BitmapPalette palette)
        {
            // Makes a new Indexed8 bitmap of the same size with the given palette and copies the
            // source pixels straight into its back buffer.
            WriteableBitmap writableBitmap = new WriteableBitmap(
                bmp.PixelWidth,
                bmp.PixelHeight,
                96.0,
                96.0,
                PixelFormats.Indexed8,
                palette);
            int stride = writableBitmap.BackBufferStride;
            IntPtr pointer = writableBitmap.BackBuffer;
            // The buffer is sized for one byte per pixel, so the source must also be an
            // 8-bit-per-pixel image.
            int bufferSize = writableBitmap.PixelHeight * stride;
            bmp.CopyPixels(Int32Rect.Empty,
                          pointer,
                          bufferSize,
                          stride);
            writableBitmap.Lock();
            // Marks the whole surface dirty so the copied pixels are shown.
            writableBitmap.AddDirtyRect(new Int32Rect(0, 0, writableBitmap.PixelWidth, writableBitmap.PixelHeight));
            writableBitmap.Unlock();
            return writableBitmap;
        }


        /// <summary>
        /// 色変化時に呼ばれる
        /// </summary>
        public override void ColorChange()
        {
            // 色変化
            this.FrameColor = new SolidColorBrush(this.SelectedObjectNameSettingViewModel.Color);
        }

        public override void UpdateMouseLocationInfo(int x, int y)
        {
            base.UpdateMouseLocationInfo(x, y);
            
            // Painting happens only in draw mode while the left button is held; otherwise just the
            // location info updates.
            if (this.IsDrawMode && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Paint(x, y);
            }
        }

        /// <summary>
        /// ペイント
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        unsafe private void Paint(double x, double y)
        {
            WriteableBitmap writableBitmap = this.AnswerImage as WriteableBitmap;
            writableBitmap.Lock();
            int width = writableBitmap.PixelWidth;
            int height = writableBitmap.PixelHeight;
            int stride = writableBitmap.BackBufferStride;
            byte* backBufferPtr = (byte*)writableBitmap.BackBuffer.ToPointer();
            // Square brush centred on the cursor with exclusive end bounds, e.g. x=10, width 3:
            // xstart=(int)8.5=8, xend=11, painting columns 8, 9 and 10.
            int xstart = (int)(x - this.SampleDisplayWidth / 2);
            int ystart = (int)(y - this.SampleDisplayWidth / 2);
            int xend = xstart + (int)this.SampleDisplayWidth;
            int yend = ystart + (int)this.SampleDisplayWidth;
            // Clamping keeps the pointer writes inside the back buffer near the image edges.
            if (xstart < 0) { xstart = 0; }
            if (ystart < 0) { ystart = 0; }
            if (xend > width - 1) { xend = width - 1; }
            if (yend > height - 1) { yend = height - 1; }

            for (int yy = ystart; yy < yend; yy++)
            {
                // Byte offset of row yy; with one byte per Indexed8 pixel, pixel (xx, yy) is at
                // base + xx + stride*yy.
                var column = stride * yy;
                for (int xx = xstart; xx < xend; xx++)
                {
                    byte* p = backBufferPtr + xx;
                    byte* pTarget = p + column;
                    *pTarget = this.SelectedObjectNameSettingViewModel.Index;
                }
            }

            // Only the painted square is marked dirty. The change stays in memory until
            // SaveSegmentationImage is called.
            writableBitmap.AddDirtyRect(new Int32Rect(xstart, ystart, xend - xstart, yend - ystart));
            writableBitmap.Unlock();
        }


        public override void ChangeOneColorToOneColor(TrainObjectNameSettingViewModel beforSetting, TrainObjectNameSettingViewModel afterSetting)
        {
            // Affects only the in-memory label of the current image; nothing is written to disk
            // here.
            ChangeOneColorToOneColorBase(this.AnswerImage as WriteableBitmap, beforSetting, afterSetting);
        }

        /// <summary>
        /// 切り替え色で一発塗りつぶしを行う
        /// </summary>
        public override void ChangeOneColorToOneColorSequence(TrainObjectNameSettingViewModel beforSetting, TrainObjectNameSettingViewModel afterSetting)
        {
            // Each file's label is read, recoloured and saved back. The displayed AnswerImage is a
            // separate bitmap that this loop does not update.
            for (int i = 0; i < this.FileInfos.Count(); i++)
            {
                Annotation imageAnnotation = this.GetAnnotation(this.FileInfos[i]);
                string ansPath = this.GetSegmentationPath(imageAnnotation);
                // This also creates a blank label file for any image that has none; that size
                // comes from file i's annotation.
                WriteableBitmap writabelBitmap = this.ReadSegmentationImage(imageAnnotation);
                ChangeOneColorToOneColorBase(writabelBitmap, beforSetting, afterSetting);
                this.SaveSegmentationImage(writabelBitmap, ansPath);
            }
        }

        /// <summary>
        /// Replaces every byte equal to the before index with the after index. For example, before
        /// 2 and after 5 turns pixels of 2 into 5 while existing 5s stay, merging the two classes.
        /// </summary>
        unsafe private static void ChangeOneColorToOneColorBase(WriteableBitmap writabelBitmap, TrainObjectNameSettingViewModel beforSetting, TrainObjectNameSettingViewModel afterSetting)
        {
            byte beforeCategoryIndex = beforSetting.Index;
            byte afterCategoryIndex = afterSetting.Index;

            writabelBitmap.Lock();
            int width = writabelBitmap.PixelWidth;
            int height = writabelBitmap.PixelHeight;
            int stride = writabelBitmap.BackBufferStride;
            byte* backBufferPtr = (byte*)writabelBitmap.BackBuffer.ToPointer();

            for (int yy = 0; yy < height; yy++)
            {
                var column = stride * yy;
                for (int xx = 0; xx < width; xx++)
                {
                    byte* p = backBufferPtr + xx;
                    byte* pTarget = p + column;
                    if (*pTarget == beforeCategoryIndex)
                    {
                        *pTarget = afterCategoryIndex;
                    }
                }
            }

            writabelBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            writabelBitmap.Unlock();
        }

        /// <summary>
        /// Segmentation画像を保存する。indexedで保存するこのときのみパレットセットを使う
        /// </summary>
        public void SaveSegmentationImage()
        {
            var writabelBitmap = this.AnswerImage as WriteableBitmap;
            string ansPath = this.GetSegmentationPath(this.CurrentAnnotation);
            // Swaps to the save palette before writing, so index 0 is stored with its real colour
            // rather than the display's transparency.
            TrainImageUtil.SavePng(ansPath, ChangeBitmapPalette(writabelBitmap, this.bitmapPaletteForSave));
        }
        /// <summary>
        /// Builds the PNG source directly from the back buffer with the save palette, so this
        /// overload suits bitmaps already holding raw indices whatever palette they carry.
        /// </summary>
        private void SaveSegmentationImage(WriteableBitmap bitmap, string ansPath)
        {
            int stride = bitmap.BackBufferStride;

            int bufferSize = stride * bitmap.PixelHeight;
            BitmapSource image = BitmapSource.Create(
               bitmap.PixelWidth, bitmap.PixelHeight,
               96, 96,
               PixelFormats.Indexed8, this.bitmapPaletteForSave,
               bitmap.BackBuffer,
               bufferSize,
               bitmap.BackBufferStride);

            TrainImageUtil.SavePng(ansPath, image);
        }

        /// <summary>
        /// プレビューのメイン処理。
        /// </summary>
        /// <param name="imgs"></param>
        /// <param name="annotation"></param>
        public override WriteableBitmap Preview(List<YImage> imgs, Annotation annotation)
        {

            // Delegates to the area finder, passing the annotation's average object size truncated
            // to an integer.
            return this.DeepLearningPreviewManager.DeepAreaFinder(imgs, (int)annotation.AverageObjectPixelSize, this.colorDic);
        }

        /// <summary>
        /// 表示幅ダウン
        /// </summary>
        public void DownPointSize()
        {
            // If the current width is not in the list, IndexOf gives -1 and nothing changes.
            var index = this.PointSize.IndexOf(this.SampleDisplayWidth);
            if (index - 1 >= 0)
            {
                this.SampleDisplayWidth = this.PointSize[index - 1];
            }
        }

        /// <summary>
        /// 表示幅アップ
        /// </summary>
        public void UpPointSize()
        {
            // If the current width is not in the list, IndexOf gives -1, so the width jumps to the
            // first entry; at the last entry it stays put.
            var index = this.PointSize.IndexOf(this.SampleDisplayWidth);
            if (index + 1 <= this.PointSize.Count - 1)
            {
                this.SampleDisplayWidth = this.PointSize[index + 1];
            }
        }

        public void SaveMergeImageSequence(string folder)
        {
            foreach (var f in this.FileInfos)
            {
                var annotation = this.GetAnnotation(f);
                // The output name is the file name with its extension text removed, plus .jpg,
                // placed in the chosen folder.
                var name = f.Name.Replace(f.Extension, "");
                string originalPath = Path.Combine(folder, name + ".jpg");
                var bitmaps = TrainImageUtil.GetWritableBitmap(this.GetSourcePaths(annotation));
                var originalImage = this.GetMergedContrastedBitmapSource(bitmaps) as WriteableBitmap;
                // Reads the label from disk, so unsaved painting is not included, and each file
                // must already have a saved label image.
                var answerImage = new WriteableBitmap(new PngBitmapDecoder(new Uri(this.GetSegmentationPath(annotation)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0]);
                TrainImageUtil.SaveMergeImage(originalPath, originalImage, answerImage, this.AnswerImageOpacity);
            }
        }

        /// <summary>
        /// 全部の重みマップを作る
        /// </summary>
        public void MakeWeightmapSequence()
        {
            this.MakeWeightmapCommon(this.FileInfos);
        }

        /// <summary>
        /// 重みマップ作成共通処理
        /// </summary>
        private void MakeWeightmapCommon(List<FileInfo> fileInfos)
        {
            // Nothing runs unless the user confirms the warning.
            if (MessageBox.Show(ViewModelBase.GetTargetWindow(this), "This process is very heavy job. Would you like to start?", "Warning", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                WaitProgressWindow progressWindow = new WaitProgressWindow(true, false)
                {
                    Owner = ViewModelBase.GetTargetWindow(this),
                    Title = "Preview",
                    Width = 250
                };

                // 処理を行う
                Func<Object> func = () =>
                {

                    // Any exception stops the loop and its message becomes the result; files
                    // processed before it keep their weight maps and saved annotations.
                    try
                    {
                        int count = 0;
                        // Ensures the label and weightmap folders exist under ParentFolder.
                        string ansFolder = Path.Combine(this.ParentFolder, "label");
                        if (!Directory.Exists(ansFolder))
                        {
                            Directory.CreateDirectory(ansFolder);
                        }

                        string wmFolder = Path.Combine(this.ParentFolder, "weightmap");
                        if (!Directory.Exists(wmFolder))
                        {
                            Directory.CreateDirectory(wmFolder);
                        }

                        foreach (var fileinfo in fileInfos)
                        {
                            Annotation annotation = this.GetAnnotation(fileinfo);
                            // The label path comes from the annotation's SegmentationPath,
                            // relative to ParentFolder.
                            FileStream fs = new FileStream(Path.Combine(this.ParentFolder, annotation.SegmentationPath), FileMode.Open);
                            var bmpDecoder = new PngBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                            BitmapSource seg = bmpDecoder.Frames[0];
                            WriteableBitmap segImage = new WriteableBitmap(seg);
                            fs.Close();

                            // Non-indexed labels end the whole batch with this message.
                            if (segImage.Format != PixelFormats.Indexed8)
                            {
                                throw new Exception("Segmentation format is not Indexed8");
                            }

                            // The weight-map size comes from the annotation, not from the decoded
                            // label bitmap.
                            int width = annotation.PixelWidth;
                            int height = annotation.PixelHeight;
                            // A zeroed 32-bit float image is passed in to receive the weights.
                            YImage weightmapImg = new YImage(ImageType.F32, width, height);
                            weightmapImg.SetZero();

                            // 重みマップを作る
                            TrainImageProvider.CreateWeightmapFromOneCellDisctance(segImage, width, height, weightmapImg);

                            // 重みマップ書き出し
                            var allpath = Path.Combine("weightmap", fileinfo.Name.Replace(fileinfo.Extension, "") + ".tif");
                            // The annotation stores the relative path weightmap/<name>.tif; the
                            // absolute path is used only for writing, and the annotation is then
                            // saved back over its own file.
                            annotation.WeightMapPath = allpath;
                            allpath = Path.Combine(this.ParentFolder, allpath);
                            ImageWriter.WriteTIFF(allpath, weightmapImg, System.Windows.Media.Imaging.TiffCompressOption.None);
                            annotation.Save(fileinfo.FullName, true);
                            weightmapImg.Dispose();

                            // Cancellation is checked only after the current file's TIFF and
                            // annotation are written, so it takes effect between files.
                            if (progressWindow.GetBackgroundWorkerCancellationPending())
                            {
                                break;
                            }
                            count++;
                            // The percentage is set through the dispatcher so the progress window
                            // is updated on the UI thread; for example, 3 of 12 files gives 25.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                progressWindow.Percentage = (int)((double)count / fileInfos.Count() * 100);
                            }));
                        }
                    }
                    catch (Exception e)
                    {
                        return e.Message;
                    }
                    return null;
                };

                // ShowDialog returns the function's result: null on success or when cancelled,
                // otherwise an error message, which is shown below.
                var ret = progressWindow.ShowDialog(func);

                if (ret != null)
                {
                    MessageBox.Show(ViewModelBase.GetTargetWindow(this), ret.ToString(), "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

   
    }
}
