/*
 * Keeps the map record list for an image acquisition: Initialize creates an empty list, Add
 * records each incoming image's folder, well and magnification and then passes the image to
 * SendMapIndex, and Save writes the list to MapDirectory.xml. Clear deletes one well's image files
 * from the folders its records name, then drops those records. MapDirectory must be created by
 * Initialize, or assigned, before Add, Clear or Save is called.
 */
using System;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// マップデータのやり取り管理用
    ///　CVPPModel の CVPPModelDataBase と似ている
    /// CVPPModelDataBase がモデル毎にいるようにこちらもマップ毎に持つ
    /// </summary>
    public class MapDirectoryDataBase
    {
        /// <summary>
        /// Callback for each image passed to Add; it must be set before Add runs, because it is
        /// invoked without a null check.
        /// </summary>
        public Action<YCVImage> SendMapIndex { get; set; }

        public string CurrentSaveImageFolder { get; set; }

        /// <summary>
        /// マップディレクトリデータ
        /// </summary>
        public MapDirectory MapDirectory { get; set; }

        /// <summary>
        /// マップディレクトリ保存
        /// </summary>
        /// <param name="mapFolder"></param>
        public void Save(string mapFolder)
        {
            // The file name is fixed, so each save into the same folder overwrites the previous
            // file.
            var newMapDirectoryFilePath = System.IO.Path.Combine(mapFolder, "MapDirectory.xml");
            this.MapDirectory.Save(newMapDirectoryFilePath);
        }

        /// <summary>
        /// 撮像取得開始時にマップ情報を一旦リセット
        /// </summary>
        public void Initialize()
        {
            // Replaces the list with a new empty one instead of clearing the old instance.
            this.MapDirectory = null;
            this.MapDirectory = new MapDirectory();
        }

        /// <summary>
        /// 自動で Map情報保存
        /// YCVImage 継承対応
        /// </summary>
        /// <param name="ycvImage"></param>
        public void Add(YCVImage ycvImage)
        {
            // マイクロプレート時ウェル番号取得
            int wellNumber = ycvImage.Description.WellNumber;

            // Keeps only the first backslash-separated segment of the relative path:
            // Folder1\img.tif gives Folder1, and a path with no backslash is kept whole.
            string folderName = ycvImage.Description.FileNameRelativePath.Split('\\')[0];//タイムインターバル用

            MapRecord record = new MapRecord()
            {
                FolderPath = folderName,
                Well = wellNumber,
                Magnification = (decimal)ycvImage.Description.Magnification * ycvImage.Description.CalibTableRow,
            };
            // A record is added only if an equal record is not already present, so repeated images
            // from the same folder, well and magnification keep one record.
            if (!this.MapDirectory.Contains(record))
            {
                this.MapDirectory.Add(record);
            }

            // Invoked for every image, including those whose record already existed.
            SendMapIndex.Invoke(ycvImage);
        }
        /// <summary>
        /// 記録を追加
        /// </summary>
        private void Add(MapRecord record)
        {
            this.MapDirectory.Add(record);
        }

        /// <summary>
        /// 当該ウェルの記録消去
        /// </summary>
        /// <param name="wellNumber"></param>
        /// <param name="folder"></param>
        public void Clear(int wellNumber, string folder)
        {
            // Matching records are collected here and removed after the loop, so the list is not
            // modified while it is being enumerated.
            MapDirectory saveMapDirectory = new MapDirectory();
            var records = this.MapDirectory;

            foreach (var record in records)
            {
                if (record.Well == wellNumber)
                {
                    // 除外対象を記録
                    saveMapDirectory.Add(record);
                    // 該当フォルダのファイル削除
                    string folderPath = System.IO.Path.Combine(folder, record.FolderPath);

                    if (System.IO.Directory.Exists(folderPath))
                    {

                        // Deletes files whose full path contains W plus the well number as four
                        // digits; for example, well 12 gives W0012.
                        var deleteTargetFiles =
                            System.IO.Directory.GetFiles(folderPath)
                            .Where(item2 => item2.Contains(@"W" + wellNumber.ToString("0000"))).ToArray();
                        foreach (var deleteTargetFile in deleteTargetFiles)
                        {
                            System.IO.File.Delete(deleteTargetFile);
                        }

                        // The folder is deleted only when no files remain in it.
                        if (System.IO.Directory.GetFiles(folderPath).Count() == 0)
                        {//ファイル数0ならフォルダも削除
                            System.IO.Directory.Delete(folderPath);
                        }
                    }
                }
            }
            // The records are removed even when their folder did not exist.
            foreach (var record in saveMapDirectory)
            {
                this.MapDirectory.Remove(record);
            }
        }
    }
}
