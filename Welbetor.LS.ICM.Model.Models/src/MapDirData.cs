/*
 * Collects map folder records in a staging MapPreDir while the recording folder is not yet fixed.
 * SaveMapDirIndex then prefixes those records with the recording folder name, moves them into a
 * second MapPreDir and writes that one to MapDir.xml inside the recording folder.
 */
using System.IO;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models
{
    public class MapDirData
    {
        #region 変数
        /// <summary>
        /// 撮影データ保存フォルダ階層確定前の座標フォルダ名リスト
        /// </summary>
        private MapPreDir mapPreDirBeforeRec;

        /// <summary>
        /// 撮影データ保存フォルダ確定後の座標フォルダ名リスト
        /// </summary>
        private MapPreDir mapPreDir;

        /// <summary>
        /// map撮影するかどうか
        /// </summary>
        private bool isSaveMap;

        #endregion

        public MapDirData()
        {
            this.mapPreDirBeforeRec = new MapPreDir();
            this.mapPreDir = new MapPreDir();
        }

        #region プロパティ
        public bool IsSaveMap
        {
            get { return this.isSaveMap; }
            set { this.isSaveMap = value; }
        }

        #endregion


        #region メソッド

        /// <summary>
        /// MapPreDirにきっきんぐ起動前座標index,isZスタック,倍率,フォルダ名をセット
        /// </summary>
        public void AddMapDir(int wellIndex,bool isZStack,decimal magnification, string filePath)
        {
            mapPreDirBeforeRec.AddMapIndex(wellIndex, isZStack, magnification, filePath);
        }

        /// <summary>
        /// ★MapPreDirにintensitiesセット
        /// ウェルが変わったらintensity以外も挿入
        /// </summary>
        public void SetMapIntensity(int channelNumber,int minIntensity,int maxIntensity,int wellNumber)
        {
            // The staging list must already hold a record from AddMapDir, because intensities are
            // written to its last entry.
            mapPreDirBeforeRec.SetIntensity(channelNumber, minIntensity, maxIntensity, wellNumber);
        }

        /// <summary>
        /// MapDir.xml作成
        /// </summary>
        public void SaveMapDirIndex(string recFolderName, string recFolderFullPath)
        {

            // The prefix is applied before copying, and the staging list is cleared only after the
            // copy, which shares the same record objects.
            mapPreDirBeforeRec.ChangeDirPath(recFolderName);
            this.mapPreDir.Copy(this.mapPreDirBeforeRec);
            // Emptying the staging list does not empty mapPreDir, which holds its own list
            // containing the same objects.
            this.mapPreDirBeforeRec.ListMapIndex.Clear();
            // Open overwrites an existing file, so a second save rewrites it with the whole list.
            this.mapPreDir.Save(System.IO.Path.Combine(recFolderFullPath, MapPreDir.MAP_DIRECTORY_XML_FILE_NAME));
        }

        /// <summary>
        /// MapPreDir,保存先までのフォルダ名クリア
        /// </summary>
        public void ClearMapDirIndex(int wellIndex)
        {
            // Removes the well's records from both the staged list and the saved list.
            this.mapPreDirBeforeRec.Clear(wellIndex);
            this.mapPreDir.Clear(wellIndex);
        }

        /// <summary>
        /// MapDir.xml全クリア
        /// </summary>
        public void AllClearMapIndex()
        {
            this.mapPreDirBeforeRec.AllClear();
            this.mapPreDir.AllClear();
        }

        #endregion
    }
}
