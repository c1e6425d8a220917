/*
 * Builds absolute and relative paths for image files from an ImageDescription.
 * ImageUtility.GetFileName supplies the file name, and ImageUtility.CreateCVFolderName supplies
 * the division folder from the configured EFolderDividingMethod. CreateFilePathRec places files
 * under experiment, measurement and division folder, creating the folder and remembering the ones
 * it made. CreateFilePathPreview uses experiment, preview folder and division folder, and creates
 * the folder if needed. The static GetPreviewFilePath only composes a relative path starting with
 * "Preview". WriteMetamorphIndexFile writes a local and a "Rev" sequence file and a mount batch
 * file. It uses metamorphIndex, which only the two-argument constructor sets.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 画像データファイル保存先フォルダおよびファイル名 作成用
    /// ※Create用の部分は FileNamingUtilityに統一　＞　FrameWorkService.ImageUtility.cs
    /// </summary>
    public class ImageFileNameCreator
    {
        private EFolderDividingMethod folderDividingMethod;

        /// <summary>
        /// 画像ファイルを保存する際にどうフォルダを分けるか指定する
        /// </summary>
        public EFolderDividingMethod FolderDividingMethod
        {
            get { return folderDividingMethod; }
            set { folderDividingMethod = value; }
        }


        /// <summary>
        /// Null when the one-argument constructor is used, so WriteMetamorphIndexFile needs the
        /// two-argument constructor.
        /// </summary>
        MetamorphIndex metamorphIndex;
        //ネットワーク上に次のフィールドの状態で Index.seq がリード状態にならないように切り替え
        MetamorphIndex metamorphIndexRev;

        /// <summary>
        /// タスクの排除制御を行うための参照オブジェクト
        /// </summary>
        private object syncObj = new object();

        /// <summary>
        /// 作成済みの分割フォルダ
        /// </summary>
        private Dictionary<string, DirectoryInfo> DividingDirectoryDic = new Dictionary<string, DirectoryInfo>();

        public ImageFileNameCreator(EFolderDividingMethod folderDividingMethod, MetamorphIndex metamorphIndex)
        {
            this.folderDividingMethod = folderDividingMethod;
            // The index is stored as clones, so Path and Image assignments in
            // WriteMetamorphIndexFile go to this object and not to the instance the caller passed.
            this.metamorphIndex = (MetamorphIndex)metamorphIndex.Clone();
            //sequence file(eg. Settings.nd,xx.ndb)をネットワーク上で文脈を切り替えて書き換える際、
            //屡々 "xx.nd : file does not exist" という謎のエラーが出ていたので、複製して書くようにした。
            this.metamorphIndexRev = (MetamorphIndex)metamorphIndex.Clone();
        }

        public ImageFileNameCreator(EFolderDividingMethod folderDividingMethod)
        {
            this.folderDividingMethod = folderDividingMethod;
        }

        /// <summary>
        /// "Region->Create 時" フォルダ・ファイル名作成
        /// </summary>
        public string CreateFilePathRec(string experimentFolderPath,
            string measurementFolderName,
            ImageDescription description,
            int fieldsCountInCurrentWell,
            out string relativePath)
        {
            // ファイル名
            string fileName = ImageUtility.GetFileName(description);
            // Cellvoyagerの情報で分割フォルダ名を決める
            string folderName = ImageUtility.CreateCVFolderName(description, folderDividingMethod);

            // フォルダがなければ生成する
            string measurementFolderPath = Path.Combine(experimentFolderPath, measurementFolderName);
            string filePath = Path.Combine(measurementFolderPath, folderName);

            // The dictionary lets folders this instance already created skip the disk check. A
            // folder that existed before is not added, so Directory.Exists runs for it on every
            // call.
            if (!DividingDirectoryDic.ContainsKey(filePath) && !Directory.Exists(filePath))
            {
                DirectoryInfo info = Directory.CreateDirectory(filePath);
                DividingDirectoryDic.Add(filePath, info);
            }

            relativePath = Path.Combine(folderName, fileName);
            return Path.Combine(filePath, fileName);
        }

        /// <summary>
        /// "Region->Preview 時" のフォルダ・ファイル名作成
        /// </summary>
        public string CreateFilePathPreview(string experimentFolderPath, string previewFolder, ImageDescription description, out string relativePath)
        {
            // ファイル名
            string fileName = ImageUtility.GetFileName(description);
            // Cellvoyagerの情報で分割フォルダ名を決める
            string folderName = ImageUtility.CreateCVFolderName(description, folderDividingMethod);

            // フォルダがなければ生成する
            string filePath = Path.Combine(experimentFolderPath, previewFolder, folderName);
            // Unlike CreateFilePathRec, no cache is kept here, so the disk is checked on every
            // call.
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            relativePath = Path.Combine(folderName, fileName);
            return Path.Combine(filePath, fileName);
        }

        private void WriteMetamorphIndexFile(string experimentFolderPath, string measurementFolderName, string filename, string mesPath, string folderName)
        {
            metamorphIndex.Path = Path.Combine(mesPath, folderName + ".seq");
            metamorphIndex.Image = Path.Combine("." + System.IO.Path.DirectorySeparatorChar + folderName, filename);
            metamorphIndex.Write();

            // The same object is rewritten for the "Rev" file, so after this method it holds the
            // Rev path and the network image path.
            metamorphIndex.Path = Path.Combine(mesPath, "Rev" + folderName + ".seq");
            string measurementRootPath = "V:" + Path.DirectorySeparatorChar + measurementFolderName;
            string networkFolder = Path.Combine(measurementRootPath, folderName);
            metamorphIndex.Image = Path.Combine(networkFolder, filename);
            metamorphIndex.Write();

            // The batch file is generated for the same V: drive letter used in the Rev image path,
            // with the experiment folder path.
            MountBatCreater.GenBatchFile("V:", experimentFolderPath);
        }

        /// <summary>
        /// Region->Previewでのパス作成
        /// </summary>
        public static string GetPreviewFilePath(string measurementFolderName, EFolderDividingMethod folderDividingMethod, ImageDescription description)
        {
            string fileName = ImageUtility.GetFileName(description);
            // The division folder is chosen the same way as in CreateFilePathPreview.
            string folderName = ImageUtility.CreateCVFolderName(description, folderDividingMethod);
            return Path.Combine("Preview", measurementFolderName, folderName, fileName);
        }
    }
}
