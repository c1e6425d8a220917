/*
 * A record of nullable fields that identifies one image by time point, well, field, Z slice and
 * channel. It also carries stage position, lens and size data, MIP and sum flags, and the relative
 * file path. ImageDatabase builds one for each stored image and passes cursors to ImageIndex, both
 * as index entries and as lookup conditions for finding file names.
 */
using System;

namespace Welbetor.LS.ICM.ImageLib.Images
{
	/// <summary>
	/// Summary description for ImageCursor.
	/// </summary>
	public class ImageCursor : ICloneable
	{

		public Guid GUID { get; set; }
        public string Type { get; set; }
        public DateTime? TimeStamp   { get; set; }
		public int? TimePointIndex { get; set; }
        public int? ColumnIndex { get; set; }
        public int? RowIndex { get; set; }
        public int? WellNumber { get; set; }
        public int? WellIndex { get; set; }
        public int? AreaIndex { get; set; }
        public int? FieldIndex { get; set; }
        public int? Zindex { get; set; }
        public int? ZMax  { get; set; }
        /// <summary>
        /// IsPreviewMode is not nullable, so a new cursor starts with false here, while every other
        /// field except GUID starts as null.
        /// </summary>
        public bool IsPreviewMode { get; set; }    //デフォルト値false！！ 
        public int? PreviewFieldIndex { get; set; }
        public int? PreviewWellIndex { get; set; }
        public int? ChannelIndex { get; set; }
        public int? ChannelNumber { get; set; }
        public decimal? XPos_um { get; set; }
        public decimal? YPos_um { get; set; }
        public decimal? ZPos_um { get; set; }
        public int? LensMagnification { get; set; }
        public int? ImageHeight_um { get; set; }
        public int? ImageWidth_um { get; set; }
        public bool? Mip { get; set; }
        public bool? Sum { get; set; }
        public decimal? XYResolution_um { get; set; }
        public decimal? ZResolution_um { get; set; }
        public string FilePath { get; set; }
		//---------------------------------------------------------------
		//	Public methods
		//---------------------------------------------------------------
        public object Clone()
        {
            // A shallow copy is enough to make the clone independent, because every property is a
            // value type, a nullable value type or an immutable string.
            return MemberwiseClone();
        }
	}
}
