/*
 * Holds the in-memory state shared by the measurement preview and analysis views. This state is
 * the preview area and a snapshot copy of it, the display ratio, and two dictionaries of
 * per-channel image stacks keyed by channel number. Producers call UpdateLiveImage, UpdataMapImage
 * and OneWellAnalysisComplete, which only raise events for subscribers. The Clear and Remove
 * methods empty or drop the stacks and raise ChannelImageStacksCleared. GetImage reads the
 * displayed stacks and picks MIP, SUM or a single Z plane according to the cursor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;

namespace Welbetor.LS.ICM.Model.Models
{
    public class MeasurementPrevirewData : IAnalysisPreviewData
    {
        public MeasurementPrevirewData()
        {
            // Field initializers run before the constructor body, so this empties the Fields of
            // the Area just created above.
            this.broadRangePreviewArea.Fields.Clear();
        }



        private Area broadRangePreviewArea = new Area();
        private Area copyItemBroadRangePreviewArea = new Area();
        private Area broadRangePreviewHoleArea = new Area();
        private ObservableCollection<Field> previewFields = new ObservableCollection<Field>();
        private bool autoPreviewMode = true;

        /// <summary>
        /// 自動プレビューモード
        /// </summary>
        public bool AutoPreviewMode
        {
            get { return this.autoPreviewMode; }
            set { this.autoPreviewMode = value; }
        }

        /// <summary>
        /// 対象エリア
        /// </summary>
        public Area BroadRangePreviewArea
        {
            get { return this.broadRangePreviewArea; }
            set { this.broadRangePreviewArea = value; }
        }

        /// <summary>
        /// コピーした対象エリア
        /// </summary>
        public Area CopyItemBroadRangePreviewArea
        {
            get { return this.copyItemBroadRangePreviewArea; }
            set { this.copyItemBroadRangePreviewArea = value; }
        }

        /// <summary>
        /// BroadRangePreviewAreaのFieldをコピーする
        /// </summary>
        public void CopyBroadRangePreviewArea()
        {
            // Clears the copy first, then adds each source item in order. If both properties were
            // set to the same Area, the Clear also empties the source, so the copy ends up empty.
            this.CopyItemBroadRangePreviewArea.Fields.Clear();

            foreach (var item in this.BroadRangePreviewArea.Fields)
            {
                this.CopyItemBroadRangePreviewArea.Fields.Add(item);
            }
        }


        /// <summary>
        /// Default 0.10 means the scroll viewer shows 10% of the high-resolution view.
        /// </summary>
        private decimal slideRatio = 0.10M; //高精細ビューに対する、スクロールビュワー表示比率(10%)

        /// <summary>
        /// 高精細ビューに対する、スクロールビュワー表示比率(10%)
        /// </summary>
        public decimal SlideRatio
        {
            get { return this.slideRatio; }
            set { this.slideRatio = value; }
        }

        /// <summary>
        /// イメージ更新時に発生する
        /// </summary>
        public event EventHandler<ImageUpdateEventArg> LiveImageUpdated = (sender, arg) => { };

        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check even with no
        /// subscribers. Map updates carry only the cursor, so Image stays null and
        /// ImageUpdateSkipCount stays 0.
        /// </summary>
        public event EventHandler<ImageUpdateEventArg> MapImageUpdated = (sender, arg) => { };

        /// <summary>
        /// Keyed by channel number, as RemoveChannelImageStacks(Channel) shows by looking up
        /// ch.Number.
        /// </summary>
        private Dictionary<int, ImageStackProjection> channelImageStacks = new Dictionary<int, ImageStackProjection>();
        private Dictionary<int, ImageStackProjection> channelOriginalImageStacks = new Dictionary<int, ImageStackProjection>();

        public void UpdateLiveImage(FootPrintCursor footPrintCursor, YCVImage image, int imgUpdateSkipCnt)
        {
            // Each call builds a new event argument around a cloned cursor and raises it
            // synchronously on the caller's thread.
            this.LiveImageUpdated(this, new ImageUpdateEventArg(footPrintCursor) { Image = image, ImageUpdateSkipCount = imgUpdateSkipCnt });
        }
        public void UpdataMapImage(FootPrintCursor footPrintCursor)
        {
            this.MapImageUpdated(this, new ImageUpdateEventArg(footPrintCursor));
        }

        /// <summary>
        /// チェックされているch分のYCVイメージを取りだす
        /// </summary>
        public Dictionary<int, ImageStackProjection> ChannelImageStacks
        {
            get { return this.channelImageStacks; }
            set { this.channelImageStacks = value; }
        }

        /// <summary>
        /// チェックされているch分の撮影直後のYCVイメージを取りだす。
        /// ステッチ用途
        /// </summary>
        public Dictionary<int, ImageStackProjection> ChannelOriginalImageStacks
        {
            get { return this.channelOriginalImageStacks; }
            set { this.channelOriginalImageStacks = value; }
        }

        /// <summary>
        /// 表示中の画像をクリアする
        /// </summary>
        public event EventHandler ChannelImageStacksCleared = (sender, arg) => { };
        /// <summary>
        /// Empties each stack but keeps its dictionary entry. The event fires after the displayed
        /// stacks are cleared and before the original stacks are, so handlers see empty display
        /// stacks while the originals still hold images.
        /// </summary>
        public void ClearChannelImageStacks()
        {
            foreach (var item in this.ChannelImageStacks.Values)
            {
                item.Clear();
            }

            this.ChannelImageStacksCleared(this, EventArgs.Empty);

            foreach (var item in this.ChannelOriginalImageStacks.Values)
            {
                item.Clear();
            }
        }

        /// <summary>
        /// 不安定な画像の可能性があるため、表示中の画像を削除する
        /// </summary>
        public void RemoveChannelImageStacks()
        {
            // Unlike ClearChannelImageStacks, this drops every entry. GetImage then returns an
            // empty list until new stacks are added.
            this.ChannelImageStacks.Clear();
            this.ChannelImageStacksCleared(this, EventArgs.Empty);

            this.ChannelOriginalImageStacks.Clear();
        }

        /// <summary>
        /// Despite the name, this clears the channel's stacks but keeps their keys. The event fires
        /// only when the channel exists in the displayed stacks, and a channel present in neither
        /// dictionary is ignored.
        /// </summary>
        public void RemoveChannelImageStacks(Channel ch)
        {
            if (this.ChannelImageStacks.ContainsKey(ch.Number))
            {
                this.ChannelImageStacks[ch.Number].Clear();
                this.ChannelImageStacksCleared(this, EventArgs.Empty);
            }

            if (this.ChannelOriginalImageStacks.ContainsKey(ch.Number))
            {
                this.ChannelOriginalImageStacks[ch.Number].Clear();
            }
        }


        /// <summary>
        /// 解析に使用するイメージを取得する
        /// </summary>
        /// <param name="cursor">どのZ,MIP,SUMのImageを取得するか</param>
        /// <returns></returns>
        public List<YCVImage> GetImage(ImageCursor cursor)
        {
            // Returns one image per displayed channel stack that has one. If Zindex is null and
            // both Mip and Sum are true, the MIP branch wins. Any other combination gives an empty
            // list, for example Zindex 3 with Mip true, or Zindex null with both flags false.
            var images = new List<YCVImage>();

            if (cursor.Zindex == null && cursor.Mip == true)
            {
                //Z-Indexが指定されていない ＆ Mip=trueの時はMIP画像を返す
                foreach (var item in this.ChannelImageStacks.Values)
                {
                    var img = item.MipImage;
                    if (img != null)
                    {
                        images.Add(img);
                    }
                }

            }
            else if (cursor.Zindex == null && cursor.Sum == true)
            {
                //Z-Indexが指定されていない ＆ Sum=trueの時はSUM画像を返す
                foreach (var item in this.ChannelImageStacks.Values)
                {
                    var img = item.SumImage;
                    if (img != null)
                    {
                        images.Add(img);
                    }
                }

            }
            else if (cursor.Zindex != null && cursor.Mip == false && cursor.Sum == false)
            {
                //Z-Indexが指定されている時は該当するZの画像を返す
                foreach (var item in this.ChannelImageStacks.Values)
                {
                    // Channels lacking the requested Z plane are skipped, so the list can hold
                    // fewer images than there are channels.
                    if (item.ContainsKey(cursor.Zindex.Value))
                    {
                        images.Add(item.GetImageZ(cursor.Zindex.Value));
                    }
                }
            }

            return images;
        }

        /// <summary>
        /// バックグラウンドで撮影した画像をメモリ上に保持する
        /// </summary>
        public ChannelImageStack<YCVImage> ChannelImageStackDisplay { get; set; }

        /// <summary>
        /// バックグラウンドで解析した結果をメモリ上に保持する
        /// </summary>
        public DetectImageStack<System.Windows.Media.Imaging.BitmapSource> RegionImageStackDisplay { get; set; }

        /// <summary>
        /// 解析結果を保存する処理を保持する
        /// </summary>
        public DetectImageStack<Action> SaveRegionDataAction
        {
            get;
            set;
        }
        public event EventHandler<WellTableUpdateEventArg> UpdateWellTableAfterAnalysisByWell = (sender, arg) => { };
        /// <summary>
        /// Forwards the well and time point unchanged as a WellTableUpdateEventArg to subscribers
        /// of UpdateWellTableAfterAnalysisByWell.
        /// </summary>
        public void OneWellAnalysisComplete(int wellNumber, int row, int col, int timePoint)
        {
            this.UpdateWellTableAfterAnalysisByWell(this, new WellTableUpdateEventArg(wellNumber, row, col, timePoint));
        }
    }
}
