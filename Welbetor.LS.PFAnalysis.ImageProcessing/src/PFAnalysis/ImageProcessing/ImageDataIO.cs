/*
 * Static entry points that pass image reading, saving and region conversion to OcvImageDataIO;
 * saving and conversion accept only OcvImageData and throw for any other IImageData.
 */
using System;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public class ImageDataIO
    {

        #region PNP Op

        /// <summary>
        /// Reading has no type check and always goes through OcvImageDataIO.
        /// </summary>
        public static IImageData Read(string path)
        {
            

            return OcvImageDataIO.ReadFile(path);
        }

        /// <summary>
        /// 画像ファイルを保存する
        /// </summary>
        /// <param name="path"></param>
        /// <param name="image"></param>
        public static void Save(string path, IImageData image)
        {
            // Ocvタイプのみ対応
            if (image is OcvImageData)
            {
                OcvImageDataIO.WriteFile(path, image as OcvImageData);
            }
            else
            {
                throw new Exception("Invalid Parameter Image");
            }
        }

        /// <summary>
        /// 領域の取得後にYRegionへ出力する。
        /// 最終的にZ方向の成形ができているYRegionが返却される
        /// </summary>
        /// <param name="image">領域座標</param>
        /// <param name="zTarget"></param>
        /// <returns>Yレジオン</returns>
        public static YRegions ConvertYRegions(IImageData image, string objectName, string objectCaption, string zTarget, int beginZIndex, int zIndexStep, int ch = -1)
        {
            // An is-check, so subclasses of OcvImageData pass; a null image fails it and throws
            // the same exception. ch is passed through unchanged.
            if (image is OcvImageData)
            {
                return OcvImageDataIO.ConvertYRegions(
                    image as OcvImageData,
                    objectName,
                    objectCaption,
                    zTarget, beginZIndex, zIndexStep,
                    ch);
            }
            else
            {
                throw new Exception("Invalid Parameter Image");
            }
        }

        #endregion

    }
}
