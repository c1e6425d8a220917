/*
 * Describes one field: its well, experiment folder and stage centre in micrometres, plus
 * per-channel file paths and images keyed by channel number. MapDataBase.Add fills both
 * dictionaries with matching keys.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ImageLib.Images {
    public class MapIndex {
        public int WellNumebr { get; set; }
        public string ExpFolder { get; set; }
        /// <summary>
        /// Adding an existing channel key throws, so a group holds each channel once.
        /// </summary>
        private Dictionary<int, string> relativeFilePathDic = new Dictionary<int, string> { };
        public Dictionary<int, string> RelativeFilePathDic {
            get { return relativeFilePathDic; }
            set { relativeFilePathDic = value; }
        }
        private Dictionary<int, YCVImage> channelImageDic = new Dictionary<int, YCVImage> { };
        public Dictionary<int, YCVImage> ChannelImageDic {
            get { return channelImageDic; }
            set { channelImageDic = value; }
        }
        public double StageX_um { get; set; }
        public double StageY_um { get; set; }
    }
}
