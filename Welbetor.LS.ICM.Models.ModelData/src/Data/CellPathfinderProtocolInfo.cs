/*
 * Carries a protocol file's path data and a folder-info string as freely settable state with no
 * checks, and offers a static helper that turns any PathData into a path string by delegating to
 * CellPathfinderSetting.
 */
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public class CellPathfinderProtocolInfo
    {
        #region "▼メンバ"
        private PathData protocolPath;
        private string folderInfo;
        #endregion
        #region "▼プロパティ"
        /// <summary>
        /// プロトコルファイルのパス情報。
        /// </summary>
        public PathData ProtocolPath
        {
            get { return this.protocolPath; }
            set { this.protocolPath = value; }
        }

        /// <summary>
        /// 解析したプロトコル内の情報を示すフォルダ情報。
        /// </summary>
        public string FolderInfo
        {
            get { return this.folderInfo; }
            set { this.folderInfo = value; }
        }
        #endregion
        #region "▼メソッド"
        /// <summary>
        /// 格納してあるパスを上書きすることなく、現在の設定に沿ったパスを返却する。
        /// </summary>
        public static string GetPath(PathData pathdata)
        {
            // Being static, this ignores the instance's ProtocolPath; callers pass the PathData
            // themselves, for example that property.
            return CellPathfinderSetting.GetPath(pathdata);
        }
        #endregion
    }
}
