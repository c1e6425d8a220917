/*
 * Holds a channel's image count and paths; Exists depends only on ImageCount being nonzero.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ImageExistsQuery
    {
        public int ChannelNumber { get; set; }
        public int ImageCount { get; set; }
        public List<string> ImageFilePaths { get; set; }

        public bool Exists => ImageCount != 0;
    }
}
