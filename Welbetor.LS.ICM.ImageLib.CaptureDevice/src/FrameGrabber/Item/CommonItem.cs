using Welbetor.LS.ICM.ImageLib.Images;
using System;
using System.Drawing;
namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Item
{
    /// <summary>
    /// フレームグラバー共通データ
    /// </summary>
    class CommonItem
    {
        /// <summary>
        /// カレントイメージ
        /// </summary>
        public YCVImage currentImage = null;

        /// <summary>
        /// Frame Width
        /// </summary>
        public int frameWidth = 0;

        /// <summary>
        /// Frame Height
        /// </summary>
        public int frameHeight = 0;

        /// <summary>
        /// Frame Bit per Pix
        /// </summary>
        public int frameBitPerPix = 0;

        /// <summary>
        /// デフォルトフレーム幅
        /// </summary>
        public int frameWidthDefault = 0;

        /// <summary>
        /// デフォルトフレーム高
        /// </summary>
        public int frameHeightDefault = 0;


        /// <summary>
        /// 取り込む画像の枚数
        /// </summary>
        public uint GrabEndNumber { get; set; }

        /// <summary>
        /// グラバが現在取得している番号
        /// </summary>
        public uint CurrentNumber { get; set; }

        /// <summary>
        /// 反転、回転
        /// </summary>
        public RotateFlipType FlipRotateType { get; set; }

        /// <summary>
        /// イメージのコピー
        /// </summary>
        /// <param name="pImgBuf">生データ</param>
        /// <param name="image">コピー先</param>
        public void ImageCopy(IntPtr pImgBuf, out YCVImage image)
        {
            // The image is built from frameWidth and frameHeight, which must match the buffer
            // behind pImgBuf.
            image = new YCVImage(pImgBuf, this.frameWidth, this.frameHeight);
            // Each copy gets the local capture time and a new unique id.
            image.Description.TimeStamp = DateTime.Now;
            image.Description.UUID = Guid.NewGuid();
        }
    }
}
