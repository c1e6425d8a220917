/*
 * Groups the channel images of one field into a MapIndex and passes each finished group, with the
 * image that completed it, to SendMapIndex. The group being built lives in the mapIndex field,
 * which Add fills and CheackIsSend inspects. After a send the field is cleared, so images of one
 * field must arrive together, with no other field's images between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.ImageLib.Images {
    public class MapDataBase {
        private MapIndex mapIndex;
        private Dictionary<int, MapIndex> MapIndexsDic = new Dictionary<int, MapIndex> { };
        public Action<MapIndex, YCVImage> SendMapIndex { get; set; }
        public Action<string, string> PrevewSnapDirMoved { get; set; }
        public MapDataBase() {

        }

        public void Add(YCVImage ycvImage, bool isZStack, bool isColor, int colorNumber, bool isChannelPriority, string sourceFolder) {
            // With a Z stack only slice 0 is taken, otherwise only slice 1; any other image is
            // ignored.
            if ((isZStack? ycvImage.Description.Z == 0:ycvImage.Description.Z == 1)) {
                // The first image of a group sets the well, folder and stage centre; later
                // channels only add their path and image.
                if (mapIndex == null) {
                    mapIndex = new MapIndex();
                    mapIndex.WellNumebr = ycvImage.Description.WellNumber;
                    mapIndex.ExpFolder = sourceFolder;
                    mapIndex.StageX_um = (double)ycvImage.Description.CenterPositionX;
                    mapIndex.StageY_um = (double)ycvImage.Description.CenterPositionY;
                }
                mapIndex.RelativeFilePathDic.Add(ycvImage.Description.ChannelNumber, ycvImage.Description.FileNameRelativePath);
                mapIndex.ChannelImageDic.Add(ycvImage.Description.ChannelNumber, ycvImage);
                // SendMapIndex is called without a null check, so it must be set before an Add
                // completes a group.
                if (CheackIsSend(isColor, colorNumber, isChannelPriority)) {
                    SendMapIndex(mapIndex, ycvImage);
                    mapIndex = null;
                }
            }
        }

        private bool CheackIsSend(bool isColor, int colorNumber, bool isChPriority) {
            if (isColor && !isChPriority) {
                // With colour and no channel priority, a group completes once it holds colorNumber
                // channels, e.g. on the third image when colorNumber is 3. Non-colour input
                // completes on every image.
                if (mapIndex.RelativeFilePathDic.Count == colorNumber) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (isColor & isChPriority) {
                if (MapIndexsDic.Last().Value.RelativeFilePathDic.Count == colorNumber) {
                    return true;
                }
                else {
                    return false;
                }
            }
            return true;
        }

        private void MakeMapIndex(YCVImage ycvImage, bool isZmode, string sourceFolder) {
            mapIndex = null;
            mapIndex = new MapIndex();
            mapIndex.WellNumebr = ycvImage.Description.WellNumber;
            mapIndex.ExpFolder = sourceFolder;
            mapIndex.RelativeFilePathDic.Add(ycvImage.Description.ChannelNumber, ycvImage.Description.FileNameRelativePath);
            mapIndex.ChannelImageDic.Add(ycvImage.Description.ChannelNumber, ycvImage);
            mapIndex.StageX_um = (double)ycvImage.Description.CenterPositionX;
            mapIndex.StageY_um = (double)ycvImage.Description.CenterPositionY;
        }

        public void Clear(int wellNumber) {
        }
    }
}
