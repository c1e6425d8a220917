/*
 * Pairs an image's information object with its image data, and offers a helper that disposes both
 * for every entry of a list.
 */
using System.Collections.Generic;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Image;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 画像情報のクラスです
    /// </summary>
    public class ImageData
    {
        #region private field
        /// <summary>
        /// 画像情報
        /// </summary>
        private ImageInfo info;

        /// <summary>
        /// 画像データ
        /// </summary>
        private IImage data;
        #endregion private field

        #region public field
        /// <summary>
        /// Skips null entries and null members, so a partly filled list can be passed, but the list
        /// itself must not be null. It disposes the objects without clearing the Info and Data
        /// references.
        /// </summary>
        public static void DisposeImageDataList(IEnumerable<ImageData> list)
        {
            foreach (ImageData imageData in list)
            {
                if (imageData != null)
                {
                    if (imageData.Info != null)
                    {
                        imageData.Info.Dispose();
                    }
                    if (imageData.Data != null)
                    {
                        imageData.Data.Dispose();
                    }
                }
            }
        }
        #endregion public field

        #region ImageInfo member
        /// <summary>
        /// 画像情報を設定、参照します
        /// </summary>
        public ImageInfo Info { get { return info; } set { info = value; } }
        #endregion ImageInfo member

        #region ImageData member
        /// <summary>
        /// 画像データを設定、参照します
        /// </summary>
        public IImage Data { get { return data; } set { data = value; } }
        #endregion ImageData member
    }
}
