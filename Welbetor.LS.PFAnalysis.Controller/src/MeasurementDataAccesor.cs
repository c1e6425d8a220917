using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFData.MetaData.Channel;
using Welbetor.LS.PFData.MetaData.Ex;
using Welbetor.LS.Utility.SQLite;


namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>	A measurement data accesor. </summary>
    public class MeasurementDataAccesor
    {
        #region measurement file

        /// <summary>	Gets a meta data name. </summary>
        /// <param name="path">	Full pathname of the file. </param>
        /// <returns>	The meta data name. </returns>
        public static string GetMetaDataName(string path)
        {
            // This picks the last metadata file by descending name order in the metadata folder,
            // or null if the folder does not exist or holds no match.
            string metaFolder = MeasurementFolderUtil.GetMetadataFolder(path);

            return GetFileOrderFileNameDecending(metaFolder, "*" + MetaDataManager.MetaDataExtension);
        }

        /// <summary>	Opens a measurement. </summary>
        /// <exception cref="Exception">	Analysis wells not found. </exception>
        /// <param name="path">				Full pathname of the file. </param>
        /// <param name="metaDataFileName">	Filename of the meta data file. </param>
        /// <returns>	The measurement. </returns>
        public static MeasurementMetaData OpenMeasurement(string path, string metaDataFileName)
        {
            // A null argument or a missing file gives null instead of an exception; callers have
            // to tell that apart from a thrown "wells not found".
            if(path == null || metaDataFileName == null)
            {
                return null;
            }

            string metaFolder = MeasurementFolderUtil.GetMetadataFolder(path);
            string metaPath = Path.Combine(metaFolder, metaDataFileName);

            if(!File.Exists(metaPath))
            {
                return null;
            }
            MeasurementMetaData m = MeasurementMetaData.Open(metaPath);

            if(m != null)
            {
                // This sums the wells over all blocks, so one block with wells is enough to pass.
                if(m.MeasurementBlockList.Sum((item) => item.WellList.Count) == 0)
                {
                    // ウェル無しは未計測のデータなので onDataChanged 以外では処理を止めるべし
                    throw new Exception("Analysis wells not found.");
                }
            }

            return m;
        }

        /// <summary>	Gets the convertor of a meta data. </summary>
        /// <param name="path">	Full pathname of the folder. </param>
        /// <returns>	The metadata convertor. </returns>
        public static IMetaDataConvertor GetMetadataConvertor(string path)
        {
            return MetaDataManager.GetConvertor(path);
        }

        /// <summary>	Creates a metadata. </summary>
        /// <param name="path">					Full pathname of the folder. </param>
        /// <param name="convertor">			The convertor. </param>
        /// <param name="convertUser">			User operating. </param>
        /// <param name="convertMachineIP">		The convert machine ip. </param>
        /// <param name="convParam">			The conv parameter. </param>
        /// <param name="isGetConvertor">		Whether use convertor argument. </param>
        /// <returns>	The metadata. </returns>
        public static ResultObj CreateMetadata(string              path,
                                               IMetaDataConvertor  convertor,
                                               string              convertUser,
                                               string              convertMachineIP,
                                               object[]            convParam,
                                               bool                isGetConvertor)
        {
            // When isGetConvertor is true, the convertor argument is replaced by one looked up
            // from the path, and any value passed in is ignored.
            if(isGetConvertor)
            {
                convertor = MetaDataManager.GetConvertor(path);
            }
            // An unsupported folder is returned as a failed ResultObj, not thrown.
            if(convertor == null)
            {
                return new ResultObj(false, DateTimeOffset.Now, new Exception("Unsupported folder"));
            }

            MetaDataConvertParameter convParamObj = convertor.CreateParameter(convertUser, convertMachineIP, convParam);
            ResultObj result = convertor.Convert(path, convParamObj);


            return result;
        }

        #endregion measurement file

        #region external measurement file


        /// <summary>	Gets a meta data name. </summary>
        /// <param name="path">	Full pathname of the file. </param>
        /// <returns>	The ex meta data name. </returns>
        public static string GetExMetaDataName(string path)
        {
            string metaFolder = MeasurementFolderUtil.GetExMetadataFolder(path);

            return GetFileOrderFileNameDecending(metaFolder, "*" + MetaDataManager.ExMetadataExtension);
        }

        /// <summary>	Opens an extended measurement. </summary>
        /// <param name="path">			Full pathname of the file. </param>
        /// <param name="fileName">		Filename of the file. </param>
        /// <param name="baseData">		Information describing the base. </param>
        /// <returns>	The ex measurement. </returns>
        public static ExMeasurementMetaData OpenExMeasurement(string path, string fileName, MeasurementMetaData baseData)
        {
            if(path == null || fileName == null)
            {
                return null;
            }

            string metaFolder = MeasurementFolderUtil.GetExMetadataFolder(path);
            string metaPath = Path.Combine(metaFolder, fileName);

            if(!File.Exists(metaPath))
            {
                return null;
            }

            return ExMeasurementMetaData.Open(metaPath, baseData);
        }

        /// <summary>	Gets ex meta version. </summary>
        /// <param name="path">		Full pathname of the file. </param>
        /// <param name="fileName">	Filename of the file. </param>
        /// <param name="metaData">	Information describing the meta. </param>
        /// <returns>	The ex meta version. </returns>
        public static string GetExMetaVersion(string path, string fileName, MeasurementMetaData metaData)
        {
            if(path == null || fileName == null)
            {
                return null;
            }

            ExMeasurementMetaData exMetaData = OpenExMeasurement(path, fileName, metaData);
            string ret = null;

            if(exMetaData != null)
            {
                // The metadata object is disposed once the version string has been read, so only
                // the string reaches the caller. If reading the version throws, it is not
                // disposed.
                ret = exMetaData.DBInfo.DBVersion;
                exMetaData.Dispose();
            }

            return ret;
        }
        #endregion external measurement file

        #region metadata utility
        /// <summary>	Gets the minimum binning. </summary>
        /// <param name="block">	The block. </param>
        /// <returns>	The minimum binning. </returns>
        public static int GetMinimumBinning(MeasurementBlock block)
        {
            return GetMinimumBinning(block.ChannelList);
        }

        /// <summary>	Gets the minimum binning. </summary>
        /// <param name="chList">	List of ches. </param>
        /// <returns>	The minimum binning. </returns>
        public static int GetMinimumBinning(List<Channel> chList)
        {
            // An empty or missing channel list gives 1, so pixel-size products stay unchanged.
            if(chList == null || chList.Count == 0)
            {
                return 1;
            }

            // This starts at int.MaxValue so that the first channel always replaces it.
            int ret = int.MaxValue;
            foreach(Channel ch in chList)
            {
                if(ch.Binning < ret)
                {
                    ret = ch.Binning;
                }
            }
            return ret;
        }

        /// <summary>	Gets pixel size per micro. </summary>
        /// <param name="block">	The block. </param>
        /// <returns>	The pixel size per micro. </returns>
        public static double GetPixelSizePerMicro(MeasurementBlock block)
        {
            // Binning is the minimum over all channels, but the camera and lens come from the
            // first channel only. An empty channel list makes First throw.
            double lBinning = GetMinimumBinning(block);
            Channel ch = block.ChannelList.First();
            double imagerPixelSize = ch.Camera.CameraPixelSizeX;
            double mag = ch.ObjectiveLens.Magnification;
            double magRatio = ch.ObjectiveLens.MagnificationRatio;
            // A zero magnification product gives a size of 0 instead of dividing by zero. For
            // example, a 6.5 µm camera pixel with binning 2 and a 20x lens at ratio 1 gives 6.5 *
            // 2 / 20 = 0.65.
            double magnification = mag * magRatio == 0 ? 0 : 1 / (mag * magRatio);

            return imagerPixelSize * lBinning * magnification;
        }

        /// <summary>	Gets image size dic. </summary>
        /// <param name="chSetting">	The channel setting. </param>
        /// <param name="metaData">		Information describing the meta. </param>
        /// <param name="exMetaData">	Information describing the ex meta. </param>
        /// <returns>	The image size dic. </returns>
        public static Dictionary<int, ImageSize> GetImageSizeDic(ChannelSetting chSetting, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData)
        {
            // A tile target takes tile sizes from the extended metadata, a single target takes them
            // from the base metadata, and any other target gives null.
            if(chSetting.FTarget == FTargetEnum.Tile)
            {
                var ret = new Dictionary<int, ImageSize>();
                foreach(var item in exMetaData.GetTileImageSizeDic())
                {
                    // Add throws if the source repeats a key.
                    ret.Add(item.Key, (ImageSize)item.Value);
                }
                return ret;
            }
            else if(chSetting.FTarget == FTargetEnum.Single)
            {
                return metaData.GetImageSizeDic();
            }
            return null;
        }

        /// <summary>	Disposes the images of an image dic. </summary>
        /// <param name="imageDic">	The image dic. </param>
        public static void DisposeImageDic(Dictionary<int, ImageData> imageDic)
        {
            if(imageDic == null)
            {
                return;
            }

            foreach(var item in imageDic)
            {
                // Info is disposed before Data because disposing Data can also remove Info.
                // Entries whose Value is null are not handled here.
                if(item.Value.Info != null)
                {
                    // info が null でも imgData の dispose で消えたりするので、先に info を処理
                    item.Value.Info.Dispose();
                }
                if(item.Value.Data != null)
                {
                    ((IDisposable)item.Value.Data).Dispose();
                }
            }
        }

        #endregion

        #region measurement description

        /// <summary>  Gets a meta data description name. </summary>
        /// <param name="path">  Full pathname of the file. </param>
        /// <returns>  The meta data description name.  </returns>
        public static string GetMeasurementDescriptionName(string path)
        {
            if(path == null)
            {
                return null;
            }

            return GetFileOrderFileNameDecending(path, "*.xml");
        }

        /// <summary>  Save measurement description. </summary>
        /// <param name="path">  Full pathname of the file. </param>
        /// <param name="user">  Operating user. </param>
        /// <param name="text">  Measurement description value. </param>  
        /// <returns>  Whether saving succeeded, and the exception if it failed. </returns>
        public static Tuple<bool, Exception> SaveMeasurementDescription(String path, String user, String text)
        {
            bool result = true;
            Exception exc = null;
            try
            {
                var measDesc = new MeasurementDescription
                {
                    FileInformation = new FileInformation {Version = "1.0", Name = "MeasurementDescription"},
                    Text = text,
                };


                // Any failure during construction or Save comes back as false together with the
                // exception, instead of being thrown.
                measDesc.Save(path, user);

            }
            catch(Exception e)
            {
                result = false;
                exc = e;
            }
            return new Tuple<bool, Exception>(result, exc);
        }

        #endregion


        #region Image Setting
        /// <summary>  Get pixel size from meta data and channel setting. </summary>
        /// <param name="block"> The block</param>
        /// <param name="channelSetting"> The channel setting</param>
        /// <returns>  Pixel size.  </returns>
        public static double GetPixelSize(MeasurementBlock block, ChannelSetting channelSetting)
        {
            // The per-micrometre size from the metadata is scaled by the binning factor of the
            // channel setting. For example, 0.65 with a factor of 2 gives 1.3.
            return GetPixelSizePerMicro(block) * channelSetting.BinningFactor;
        }

        #endregion

        /// <summary>	Gets experiment information name. </summary>
        /// <param name="path">	Full pathname of the folder. </param>
        /// <returns>	The experiment information name. </returns>
        public static String GetExperimentInfoName(String path)
        {
            // The replacement is used only for sorting, so that "ExperimentInfo_" names are
            // ordered as if the underscore were not there; the name returned is the real file
            // name.
            return GetFileOrderFileNameDecending(path, "*.exi", new Tuple<string, string>("ExperimentInfo_", "ExperimentInfo"));
        }
        /// <summary>	Gets file order decending order file name. </summary>
        /// <param name="path">			Full pathname of the file. </param>
        /// <param name="filter">		Specifies the filter. </param>
        /// <param name="replaceStr">	The replace string. </param>
        /// <returns>	The file order decending order file name. </returns>
        public static string GetFileOrderFileNameDecending(string path, string filter, Tuple<string, string> replaceStr = null)
        {
            DirectoryInfo di = new DirectoryInfo(path);

            if(!di.Exists)
            {
                return null;
            }

            // This returns the name that sorts last under ordinal-insensitive culture comparison,
            // not the newest by time. It is the file name only, without the folder.
            var resultFile = di.GetFiles(filter)
                               .OrderByDescending((data) =>
                               {
                                   if(replaceStr == null)
                                   {
                                       return data.Name;
                                   }
                                   else
                                   {
                                       return data.Name.Replace(replaceStr.Item1, replaceStr.Item2);
                                   }
                               }).FirstOrDefault();

            if(resultFile == null)
            {
                return null;
            }

            return resultFile.Name;
        }

    }
}
