using System;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// class to handle image cache key properties, functions used to add/remove/check a key to an image cache
    /// </summary>
    public class ImageCacheKey
    {
        /// <summary>
        /// Gets or sets the time point.
        /// </summary>
        /// <value>
        /// The time point.
        /// </value>
        public int TimePoint { get; set; }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        /// <value>
        /// The row.
        /// </value>
        public int Row { get; set; }

        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>
        /// The column.
        /// </value>
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets the z-index.
        /// </summary>
        /// <value>
        /// The z-index.
        /// </value>
        public int ZIndex { get; set; }

        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        /// <value>
        /// The field.
        /// </value>
        public int Field { get; set; }

        /// <summary>
        /// Gets or sets the binning factor.
        /// </summary>
        /// <value>
        /// The binning factor.
        /// </value>
        public int BinningFactor { get; set; }
        
        /// <summary>
        /// Gets or sets the Resize image factor.
        /// </summary>
        /// <value>
        /// The Resize image factor.
        /// </value>
        public int ResizeImage { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is enable key.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enable key; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableKey
        {
            get
            {
                // A key qualifies only when the time point, row, column and field are all
                // positive; binning must exceed 1, or equal 1 with ResizeImage above 0.
                return this.TimePoint > 0
                                && this.Row > 0
                                && this.Column > 0
                                && this.Field > 0
                                && (this.BinningFactor > 1 || (this.BinningFactor == 1 && this.ResizeImage > 0));
            }
        }

        /// <summary>
        /// Equalses the without z index.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>TRUE if targget is equals, otheriwse FALSE</returns>
        public bool EqualsWithoutZIndex(ImageCacheKey target)
        {
            // A null target is never equal.
            if (target != null)
            {
                if (this.TimePoint.Equals(target.TimePoint))
                {
                    if (this.Row.Equals(target.Row))
                    {
                        if (this.Column.Equals(target.Column))
                        {
                            if (this.Field.Equals(target.Field))
                            {
                                if (this.BinningFactor.Equals(target.BinningFactor))
                                {
                                    if (this.ResizeImage.Equals(target.ResizeImage))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// override the Equals method for compare IMageCackKey
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>TRUE if the object is an equal key, otherwise FALSE</returns>
        public override bool Equals(object obj)
        {
            // This is a reference check, because == is not overloaded for this class.
            if (this == obj)
            {
                return true;
            }

            // For a null obj the is-test fails, so the method returns false.
            if (!(obj is ImageCacheKey))
            {
                return false;
            }
            
            var that = (ImageCacheKey)obj;
            
            // Keys are equal only when every field matches, ZIndex included, which keeps Equals
            // consistent with GetHashCode.
            if (this.EqualsWithoutZIndex(that))
            {
                if (this.ZIndex.Equals(that.ZIndex))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // The >> operator binds tighter than ^, so only BinningFactor and ResizeImage are
            // shifted by 16; small values such as 2 or 4 add 0 to the hash.
            return this.TimePoint ^ this.Row ^ this.Column ^ this.ZIndex ^ this.Field ^ this.BinningFactor >> (16) ^ this.ResizeImage >> (16);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Column comes first in this text, unlike the declaration order of the properties.
            return string.Format("C:{0}, R:{1}, T:{2}, F:{3}, Z:{4}, Bin:{5}, Resize:{6}", this.Column, this.Row, this.TimePoint, this.Field, this.ZIndex, this.BinningFactor, this.ResizeImage);
        }
    }
}
