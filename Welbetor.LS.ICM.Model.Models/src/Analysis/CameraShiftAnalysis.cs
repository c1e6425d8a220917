/*
 * Compares two YCV images in two separate ways, using one shared ImageProcessor.
 * CalculateCameraShift passes both images straight to the processor's cross-correlation and
 * returns its Point3D. MergeAndSaveImage first checks that both images have pixel data and the
 * same size. It then binarizes each image with an Otsu threshold and inverts it, merges the pair
 * into one bitmap and writes that bitmap as a JPEG file. Each intermediate IImageData is disposed
 * once the step that consumes it has finished.
 */
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Model.Models.Analysis
{
    public class CameraShiftAnalysis
    {

        /// <summary>
        /// 相互相関計算を実施します。
        /// </summary>
        private ImageProcessor processor = new ImageProcessor();


        /// <summary>
        /// 相互相関係数計算のための前処理画像を作る
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        private IImageData MergeImagePreProcess(YCVImage img)
        {
            // The conversion takes a whole stack, so the single image is wrapped in a stack under
            // key 1.
            ImageStack<YCVImage> ycvStack = new ImageStack<YCVImage>();
            ycvStack.Add(1, img);
            IImageData data = processor.ConvertYCVImageToIImageData(ycvStack);


            IImageData processedData1 = processor.ThresholdOtsu(data);

            // Each intermediate is disposed as soon as its successor exists. Only the inverted
            // result survives, and the caller owns it and must dispose it.
            data.Dispose();

            IImageData processedData2 = processor.NotImage(processedData1);

            processedData1.Dispose();

            return processedData2;
        }

        /// <summary>
        /// 生成したWriteableBitmapを指定したパスに保存する。
        /// </summary>
        /// <param name="writeableBitmap"></param>
        /// <param name="filePath"></param>
        private void SaveImage(WriteableBitmap writeableBitmap, string filePath)
        {
            // A null bitmap or a null path makes the save a silent no-op, so the caller gets no
            // sign that nothing was written.
            if (writeableBitmap == null)
            {
                return;
            }

            if (filePath==null)
            {
                return;
            }

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();

            BitmapFrame bitmapFrame = BitmapFrame.Create(writeableBitmap);

            encoder.Frames.Add(bitmapFrame);

            // File.Create overwrites any existing file at the path, and the using block closes the
            // stream even if encoding throws.
            using (FileStream fileStream = File.Create(Path.Combine(filePath)))
            {
                encoder.Save(fileStream);
            }
        }


        /// <summary>
        /// 2つのYCVImageの相互相関係数を求める
        /// </summary>
        /// <param name="ycvImage1"></param>
        /// <param name="ycvImage2"></param>
        /// <returns></returns>
        public Point3D CalculateCameraShift(YCVImage ycvImage1, YCVImage ycvImage2)
        {

            return processor.CalculateCrossCorrelation(ycvImage1, ycvImage2);
        }

        /// <summary>
        /// Gray画像2つをマージし保存する
        /// </summary>
        /// <param name="blueImageYCV"></param>
        /// <param name="greenImageYCV"></param>
        public void MergeAndSaveImage(YCVImage blueImageYCV, YCVImage greenImageYCV, string saveFilePath)
        {

            ///画像が存在しない場合は何もしない
            if ((blueImageYCV.data == null) || (greenImageYCV.data == null))
            {
                return;
            }

            ///横幅が違う場合は何もしない
            if (blueImageYCV.Width != greenImageYCV.Width)
            {
                return;
            }

            ///高さが違う場合は何もしない
            if (blueImageYCV.Height != greenImageYCV.Height)
            {
                return;
            }

            // Both images are preprocessed only after the checks above pass, so equal width and
            // height are guaranteed before the merge.
            IImageData blueIData = MergeImagePreProcess(blueImageYCV);
            IImageData greenIData = MergeImagePreProcess(greenImageYCV);

            WriteableBitmap mergeBitmap = processor.GetMergedImageFromIImageDataOfFirstZ(blueIData, greenIData);

            ///指定した場所に保存
            SaveImage(mergeBitmap, saveFilePath);

            // Both preprocessed images are released only after the save, because the merge reads
            // from them.
            blueIData.Dispose();
            greenIData.Dispose();
        }

       
        
    }
}
