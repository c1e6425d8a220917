using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.DeepLearningTrain;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// The detail logic only for BoxWindow
    /// </summary>
    public class BoxWindowViewModel : CommonWindowViewModel
    {
        private TrainObjectInfo objectInfo;

        private double boxWidth;
        private double boxHeight;

        private List<string> colorInfostrings = new List<string>()
        {
            "#FFe41a1c", "#FF377eb8", "#FFffff33", "#FF4daf4a", "#FF984ea3", "#FFff7f00", "#FFa65628", "#FFf781bf"
        };
        private int lineThickness = 5;

        public BoxWindowViewModel(string targetDirctory)
        {
            ObjectNameSettingViewModels = TrainObjectNameSettingViewModelList.GenDefaultForBox();
            Intialize(targetDirctory);
            MethodName = AnalysisMethodName.DeepLearningBox;
            AnswerImageOpacity = 1.0;
        }

        public TrainObjectInfo ObjectInfo
        {
            get { return objectInfo; }
            set { objectInfo = value; }
        }

        public double BoxWidth { get { return boxWidth; } set { boxWidth = value; RaisePropertyChanged("BoxWidth"); } }
        public double BoxHeight { get { return boxHeight; } set { boxHeight = value; RaisePropertyChanged("BoxHeight"); } }

        public int TotalCellCount { get { return CurrentAnnotation == null ? 0 : CurrentAnnotation.TrainObjectInfoList.Count; } }
        public int LineThickness { get { return lineThickness; } set { lineThickness = value; RaisePropertyChanged("LineThickness"); Paint(); } }

        public override void ImageChange()
        {
            FileInfo fileInfo = FileInfos[FileInfoIndex];
            CurrentAnnotation = GetAnnotation(fileInfo);

            ReadOriginalImage(CurrentAnnotation);

            Paint();

            if (IsAutoPreview)
            {
                Preview_Excute();
            }
        }

        public override WriteableBitmap Preview(List<Image.YImage> imgs, Annotation annotation)
        {
            return DeepLearningPreviewManager.DeepDtection(imgs, (int)annotation.AverageObjectPixelSize, colorDic);
        }

        #region Paint
        public void Paint()
        {
            WriteableBitmap writeableBitmap = new WriteableBitmap(OriginalImage.PixelWidth, OriginalImage.PixelHeight, 96.0, 96.0, PixelFormats.Bgra32, null);
            Paint(writeableBitmap, CurrentAnnotation, ObjectNameSettingViewModels, lineThickness);
            AnswerImage = writeableBitmap;
            RaisePropertyChanged("TotalCellCount");
        }

        /// <summary>
        /// Redraws every box of the annotation into the given bitmap, which must already be Bgra32
        /// because each pixel is written as four bytes in B, G, R, A order. vms is indexed by
        /// item.Label, so a label must be a valid list position.
        /// </summary>
        private static unsafe void Paint(WriteableBitmap writeableBitmap, Annotation annotation, List<TrainObjectNameSettingViewModel> vms, int lineThickness)
        {
            writeableBitmap.Lock();
            var width = writeableBitmap.PixelWidth;
            var height = writeableBitmap.PixelHeight;
            var stride = writeableBitmap.BackBufferStride;
            byte* ptr = (byte*)writeableBitmap.BackBuffer.ToPointer();

            // Clears the whole back buffer to fully transparent first, so deleted or relabelled
            // boxes do not stay visible under the redrawn ones.
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    ptr[x * 4] = 0;
                    ptr[x * 4 + 1] = 0;
                    ptr[x * 4 + 2] = 0;
                    ptr[x * 4 + 3] = 0;
                }
                // Rows are stepped by BackBufferStride and not by width * 4, because a row in the
                // buffer may be longer than its visible pixels.
                ptr += stride;
            }
            // The pointer was moved past the last row by the clearing loop and must be reset
            // before drawing.
            ptr = (byte*)writeableBitmap.BackBuffer.ToPointer();
            foreach (var item in annotation.TrainObjectInfoList)
            {
                var startX = item.MinX;
                var startY = item.MinY;
                // MaxX and MaxY are inclusive, while WriteRectangle takes exclusive ends. For
                // example, MinX 10 and MaxX 19 give endX 20, a box 10 pixels wide.
                var endX = item.MaxX + 1;
                var endY = item.MaxY + 1;
                var color = vms[item.Label].Color;
                WriteRectangle(width, height, stride, ptr, color, startX, startY, endX, endY, lineThickness);
            }
            writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Draws one newly dragged box onto the current AnswerImage without a full repaint, then
        /// records it in the annotation with inclusive maxima. For example, minX 10 and width 10
        /// store MaxX 19.
        /// </summary>
        public unsafe void Paint(int minX, int minY, int width, int height)
        {
            var writeableBitmap = AnswerImage as WriteableBitmap;
            writeableBitmap.Lock();
            var bmpWidth = writeableBitmap.PixelWidth;
            var bmpHeight = writeableBitmap.PixelHeight;
            var stride = writeableBitmap.BackBufferStride;
            byte* ptr = (byte*)writeableBitmap.BackBuffer.ToPointer();
            var color = SelectedObjectNameSettingViewModel.Color;
            WriteRectangle(bmpWidth, bmpHeight, stride, ptr, color, minX, minY, minX + width, minY + height, lineThickness);
            // Only the area of the new box is marked dirty, since nothing outside it changed.
            writeableBitmap.AddDirtyRect(new Int32Rect( minX, minY, width, height));
            writeableBitmap.Unlock();
            RaisePropertyChanged("AnswerImage");
            CurrentAnnotation.TrainObjectInfoList.Add(new TrainObjectInfo { Label = (int)SelectedObjectNameSettingViewModel.Index, MinX = minX, MinY = minY, MaxX = minX + width - 1, MaxY = minY + height - 1 });
            RaisePropertyChanged("TotalCellCount");
        }

        //0xFF00FFF0
        //Blue, Gren, Red, Alpha
        //byte[  ] = 0xFF
        //byte[+1] = 0x00
        //byte[+2] = 0xFF
        //byte[+3] = 0xF0
        public unsafe static void WriteRectangle(int width, int height, int stride, byte* ptr, Color c, int startX, int startY, int endX, int endY, int thickness)
        {
            if (startX < 0) { startX = 0; }
            if (startY < 0) { startY = 0; }
            if (endX > width) { endX = width; }
            if (endY > height) { endY = height; }
            for (int y = startY, yMax = ((startY + thickness) > endY) ? endY : (startY + thickness); y < yMax; y++)
            {
                var rowOffset = stride * y;
                for (int x = startX; x < endX; x++)
                {
                    ptr[rowOffset + x * 4] = c.B;
                    ptr[rowOffset + x * 4 + 1] = c.G;
                    ptr[rowOffset + x * 4 + 2] = c.R;
                    ptr[rowOffset + x * 4 + 3] = c.A;
                }
            }
            // The bottom band starts at endY - thickness, so on a box thinner than two thicknesses
            // it overlaps the top band and the box is simply filled.
            for (int y = ((endY - thickness) < 0) ? 0 : (endY - thickness), yMax = endY; y < yMax; y++)
            {
                var rowOffset = stride * y;
                for (int x = startX; x < endX; x++)
                {
                    ptr[rowOffset + x * 4] = c.B;
                    ptr[rowOffset + x * 4 + 1] = c.G;
                    ptr[rowOffset + x * 4 + 2] = c.R;
                    ptr[rowOffset + x * 4 + 3] = c.A;
                }
            }

            var xMax = ((startX + thickness) > endX) ? endX : (startX + thickness);
            var xMin = ((endX - thickness) < 0) ? 0 : (endX - thickness);

            // The side bands cover only the rows between the two horizontal bands, so no pixel is
            // written twice when the box is taller than 2 * thickness.
            for (int y = startY + thickness, yMax = endY - thickness; y < yMax; y++)
            {
                var rowOffset = stride * y;
                for (int x = startX; x < xMax; x++)
                {
                    ptr[rowOffset + x * 4] = c.B;
                    ptr[rowOffset + x * 4 + 1] = c.G;
                    ptr[rowOffset + x * 4 + 2] = c.R;
                    ptr[rowOffset + x * 4 + 3] = c.A;
                }
                for (int x = xMin; x < endX; x++)
                {
                    ptr[rowOffset + x * 4] = c.B;
                    ptr[rowOffset + x * 4 + 1] = c.G;
                    ptr[rowOffset + x * 4 + 2] = c.R;
                    ptr[rowOffset + x * 4 + 3] = c.A;
                }
            }
        }
        #endregion

        #region ColorChange
        public override void ChangeOneColorToOneColor(TrainObjectNameSettingViewModel beforSetting, TrainObjectNameSettingViewModel afterSetting)
        {
            if (CurrentAnnotation == null) { return; }
            ChangeOneColorToOneColorBase(CurrentAnnotation, beforSetting, afterSetting);
            Paint();
        }

        /// <summary>
        /// Relabels one class in every file, saves each annotation, and then reloads the current
        /// one, because the in-memory CurrentAnnotation is a separate object that the loop did not
        /// change.
        /// </summary>
        public override void ChangeOneColorToOneColorSequence(TrainObjectNameSettingViewModel beforSetting, TrainObjectNameSettingViewModel afterSetting)
        {
            for (int i = 0; i < FileInfos.Count; i++)
            {
                var annoation = GetAnnotation(FileInfos[i]);
                ChangeOneColorToOneColorBase(annoation, beforSetting, afterSetting);
                annoation.Save(FileInfos[i].FullName, true);
            }
            CurrentAnnotation = GetAnnotation(FileInfos[FileInfoIndex]);
            Paint();
        }

        private void ChangeOneColorToOneColorBase(Annotation annotation, TrainObjectNameSettingViewModel beforSetting, TrainObjectNameSettingViewModel afterSetting)
        {
            foreach (var item in annotation.TrainObjectInfoList)
            {
                // Labels are compared against the setting's Index, so this relies on
                // GenDefaultForBox indices matching the stored labels.
                if (item.Label == beforSetting.Index) { item.Label = (int)afterSetting.Index; }
            }
        }
        #endregion

        #region ChangeColor
        /// <summary>
        /// Finds the first box whose interior strictly contains the point. A click exactly on a
        /// box's edge coordinate does not select it. Returns a rectangle with inclusive size, so
        /// MaxX - MinX + 1.
        /// </summary>
        public Int32Rect SearchObjectUnderMouse(double centerX, double centerY)
        {
            if (CurrentAnnotation == null) { return Int32Rect.Empty; }
            foreach (var item in CurrentAnnotation.TrainObjectInfoList)
            {
                if ((centerX > item.MinX) &&
                    (centerX < item.MaxX) &&
                    (centerY > item.MinY) &&
                    (centerY < item.MaxY))
                {
                    ObjectInfo = item;
                    // The backing field is set directly, and the change notification is raised by
                    // hand below. Single throws if no setting, or more than one setting, has this
                    // label as its index.
                    selectedObjectNameSettingViewModel = ObjectNameSettingViewModels.Single((item2) => { return item2.Index == ObjectInfo.Label; });
                    RaisePropertyChanged("SelectedObjectNameSettingViewModel");
                    return new Int32Rect(item.MinX, item.MinY, item.MaxX - item.MinX + 1, item.MaxY - item.MinY + 1);
                }
            }
            return Int32Rect.Empty;
        }
        public void DeleteCurrentLocation()
        {
            if (ObjectInfo != null)
            {
                CurrentAnnotation.TrainObjectInfoList.Remove(ObjectInfo);
            }
            ObjectInfo = null;
            Paint();
        }

        public override void ColorChange()
        {
            if (ObjectInfo != null)
            {
                ObjectInfo.Label = (int)SelectedObjectNameSettingViewModel.Index;
                Paint();
            }
        }
        public void SaveAnnoation()
        {
            var fileInfo = FileInfos[FileInfoIndex];
            // DO NOT SEQUENCE SAVE
            CurrentAnnotation.Save(fileInfo.FullName, true);
        }

        /// <summary>
        /// For every file, reloads its annotation from disk and writes a PNG named after the file,
        /// with the boxes painted over the merged contrasted image. Only saved boxes appear in the
        /// output.
        /// </summary>
        public void SaveMergeImageSequence(string folder)
        {
            foreach (var file in FileInfos)
            {
                var annotation = GetAnnotation(file);
                var name = file.Name.Replace(file.Extension, "");
                string path = Path.Combine(folder, name + ".png");
                // The ROI is taken from this annotation before the source images are read, so the
                // merged image has the size the box coordinates refer to.
                GetRoi(annotation);

                var imageFiles = GetSourcePaths(annotation);

                var bitmaps = TrainImageUtil.GetWritableBitmap(imageFiles);
                var originalBitmap = GetMergedContrastedBitmapSource(bitmaps) as WriteableBitmap;

                var answerMapImage = new WriteableBitmap(originalBitmap.PixelWidth, originalBitmap.PixelHeight, 96.0, 96.0, PixelFormats.Bgra32, null);
                Paint(answerMapImage, annotation, ObjectNameSettingViewModels, lineThickness);
                TrainImageUtil.SaveMergeImage(path, originalBitmap, answerMapImage, 1);
            }
        }
        #endregion
    }
}
