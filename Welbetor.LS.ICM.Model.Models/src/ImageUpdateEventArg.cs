/*
 * Event data for an image update: a copy of the FootPrint cursor, plus an optional image and a
 * skip count used to time a smooth switch.
 */
using System;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ImageUpdateEventArg : EventArgs
    {

        public ImageUpdateEventArg(FootPrintCursor footPrintCursor)
        {
            // Keeps the result of Clone, not the caller's cursor object; a null cursor throws
            // here.
            this.FootPrintCursor = (FootPrintCursor)footPrintCursor.Clone();
        }

        /// <summary>
        /// 更新された画像
        /// </summary>
        public YCVImage Image { get; set; }

        /// <summary>
        /// スムーズに画像の切り替えをするための時間調整用パラメータ
        /// 0=調整を行わない
        /// 1～n=調整時間を1/25*nまで調整する
        /// </summary>
        public int ImageUpdateSkipCount { get; set; }

        /// <summary>
        /// 対象となったFootPrint。詳細はFootPrintCursor参照
        /// </summary>
        public FootPrintCursor FootPrintCursor { get; private set; }
    }
}
