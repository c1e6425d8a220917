/*
 * Groups the paths and data stores used while recording images and analyzing them. SetImagingItems
 * creates the capture folder with its image database and file-name creator. One of the
 * SetAnalysisItems overloads then builds the analysis folder, region stores and report folder from
 * a measurement path, and either creates or opens a feature database. ResetAnalysisItem clears
 * those analysis members unless IsNoResetAnalysisData is set. ExchangeAnalysisItem moves them over
 * from another instance, and GetReferClone returns a shallow copy that shares the same objects.
 */
using System.IO;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 記録の設定条件をまとめたもの
    /// </summary>
    public class RecordingItems
    {
        /// <summary>
        /// Name of the feature database file that the three-argument SetAnalysisItems creates
        /// inside the analysis folder.
        /// </summary>
        public const string Feature_DB_Name = "Feature.fdb";
        /// <summary>
        /// Subfolder name that is joined onto the capture folder to form MapFolder.
        /// </summary>
        public const string Map_Folder_Name = "Map";

        /// <summary>
        /// 撮像フォルダ名
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// 撮像時に作成する画像構造体
        /// </summary>
        public ImageDatabase ImageDatabase { get; set; }

        /// <summary>
        /// 画像のファイル名を作成するクラス
        /// </summary>
        public ImageFileNameCreator ImageFileNameCreator { get; set; }

        /// <summary>
        /// 撮像時に作成した画像解析物へのパス
        /// 撮像時に指定した画像解析物
        /// ※撮像終了後は情報を格納したフォルダへの相対パスになる
        /// </summary>
        public string AnalysisRelativePath { get; set; }

        /// <summary>
        /// 保存先のFeatureデータベース
        /// </summary>
        public FeatureDB FeatureDataBase { get; set; }

        /// <summary>
        /// 画像解析物の固有パスを作成するクラス
        /// </summary>
        public RegionPathCreator RegionPathCreator { get; set; }

        /// <summary>
        /// 画像解析対象のRegion
        /// </summary>
        public RegionDataBase RegionDataBase { get; set; }

        /// <summary>
        /// 検出結果などを保存するフォルダー
        /// </summary>
        public string ReportFolder { get; set; }

        /// <summary>
        /// マップ画像用のフォルダ
        /// </summary>
        public string MapFolder { get; set; }

        /// <summary>
        /// Defaults to false; ExchangeAnalysisItem copies it from the source and then sets the
        /// source's flag back to false.
        /// </summary>
        private bool isNoResetAnalysisData;

        /// <summary>
        /// 測定時、画像解析に使用した、データベース等、リソースの再設定を行わない
        /// </summary>
        public bool IsNoResetAnalysisData
        {
            get => isNoResetAnalysisData;
            set => isNoResetAnalysisData = value;
        }

        /// <summary>
        /// 画像取得に関するアイテムをセットする
        /// </summary>
        /// <param name="experimentFolder"></param>
        /// <param name="folderName"></param>
        /// <param name="saveFolderMode"></param>
        public void SetImagingItems(string experimentFolder, string folderName, EFolderDividingMethod saveFolderMode)
        {
            // The capture folder is experimentFolder joined with folderName; CreateDirectory also
            // creates any missing parent folders.
            var analysisPath = Path.Combine(experimentFolder, folderName);
            if (Directory.Exists(analysisPath) == false)
            {
                Directory.CreateDirectory(analysisPath);
            }
            FolderName = folderName;
            ImageFileNameCreator = new ImageFileNameCreator(saveFolderMode);
            // The image database is rooted at the capture folder and takes the product model from
            // the shared AppModel instance, so that instance and its equipment configuration must
            // already exist.
            ImageDatabase = new ImageDatabase(analysisPath, AppModel.CurrentInstance.EquipmentProvider.Config.ProductInformation.Model);
            // Only the path is stored here; the map folder itself is not created by this method.
            MapFolder = Path.Combine(analysisPath, Map_Folder_Name);
        }

        /// <summary>
        /// 画像解析に関するアイテムをセットする
        /// NOTE:Ver.3.0.1.23から特徴値の集合を1つのDBにすることとした
        /// </summary>
        /// <param name="measurementPath"></param>
        /// <param name="analysisRelativePath"></param>
        public void SetAnalysisItems(string measurementPath, string analysisRelativePath, bool usingReportFolder)
        {
            // The folder division mode comes from the file-name creator when SetImagingItems has
            // run. Otherwise it is read from the image database's index, so if both are null this
            // line throws a NullReferenceException.
            var saveFolderMode = ImageFileNameCreator?.FolderDividingMethod ?? ImageDatabase.ImageIndex.FolderDividingMethod;
            var analysisInfoPath = SetAnalysisItemsBase(measurementPath, analysisRelativePath, saveFolderMode, usingReportFolder);
            // For measurementPath D:\M and relative path A1, a new database is created at
            // D:\M\A1\Feature.fdb.
            FeatureDataBase = FeatureDB.Create(Path.Combine(analysisInfoPath, Feature_DB_Name));
        }

        /// <summary>
        /// 画像解析に関するアイテムをセットする(DB名を指定する)
        /// NOTE:Feature情報が1つのDBのため、画像解析を実施するたびに記録条件より、解析パスを作成するための、方法を渡どすことにした
        /// </summary>
        /// <param name="measurementPath"></param>
        /// <param name="analysisRelativePath"></param>
        /// <param name="dbName"></param>
        /// <param name="saveFolderMode"></param>
        public void SetAnalysisItems(string measurementPath, string analysisRelativePath, string dbName, EFolderDividingMethod saveFolderMode, bool usingReportFolder)
        {
            var analysisInfoPath = SetAnalysisItemsBase(measurementPath, analysisRelativePath, saveFolderMode, usingReportFolder);
            // Unlike the other overload, this one opens an existing database with the given file
            // name instead of creating Feature.fdb.
            FeatureDataBase = FeatureDB.Open(Path.Combine(analysisInfoPath, dbName));
        }

        /// <summary>
        /// 画像解析に関するアイテムをセットする基本処理
        /// </summary>
        /// <param name="measurementPath"></param>
        /// <param name="analysisRelativePath"></param>
        /// <param name="saveFolderMode"></param>
        /// <returns></returns>
        private string SetAnalysisItemsBase(string measurementPath, string analysisRelativePath, EFolderDividingMethod saveFolderMode, bool usingReportFolder)
        {
            // If analysisRelativePath is an absolute path, Path.Combine returns it as is and
            // ignores measurementPath.
            var analysisInfoPath = Path.Combine(measurementPath, analysisRelativePath);
            if (Directory.Exists(analysisInfoPath) == false)
            {
                Directory.CreateDirectory(analysisInfoPath);
            }
            AnalysisRelativePath = analysisRelativePath;
            // The region path creator gets the folder division mode, the analysis folder and the
            // name "Region", and the region database is built on top of it.
            RegionPathCreator = new RegionPathCreator(saveFolderMode, analysisInfoPath, "Region");
            RegionDataBase = new RegionDataBase(RegionPathCreator);
            // Any feature database left from an earlier setup is disposed and cleared here, before
            // both public overloads assign the new one.
            DisposeFeatureDB();
            // Stays null when reports are not used; otherwise only the path under the analysis
            // folder is computed, and the folder is not created here.
            ReportFolder = usingReportFolder ? Path.Combine(analysisInfoPath, ReportMaker.REPORT_DIRECTORY_NAME) : null;
            return analysisInfoPath;
        }

        /// <summary>
        /// 解析が終了した時に解析のアイテムをリセット
        /// </summary>
        public void ResetAnalysisItem()
        {
            // While the flag is set, every analysis member is kept for later reuse, and the flag
            // itself is not cleared.
            if (IsNoResetAnalysisData)
            {
                return;
            }
            DisposeFeatureDB();
            AnalysisRelativePath = null;
            RegionDataBase = null;
            RegionPathCreator = null;
            RegionDataBase = null;
            ReportFolder = null;
        }

        /// <summary>
        /// RecordingItemsの取り替え
        /// 解析PGの記録から解析記録を移す時に使用
        /// </summary>
        /// <param name="item"></param>
        public void ExchangeAnalysisItem(RecordingItems item)
        {
            // Moves the analysis resources into this instance; whatever this instance held before
            // is overwritten without being disposed.
            AnalysisRelativePath = item.AnalysisRelativePath;
            FeatureDataBase = item.FeatureDataBase;
            RegionDataBase = item.RegionDataBase;
            RegionPathCreator = item.RegionPathCreator;
            RegionDataBase = item.RegionDataBase;
            ReportFolder = item.ReportFolder;
            IsNoResetAnalysisData = item.IsNoResetAnalysisData;
            // The source is emptied so that its own ResetAnalysisItem or DisposeFeatureDB can no
            // longer dispose the database now held here.
            item.AnalysisRelativePath = null;
            item.FeatureDataBase = null;
            item.RegionDataBase = null;
            item.RegionPathCreator = null;
            item.RegionDataBase = null;
            item.ReportFolder = null;
            item.IsNoResetAnalysisData = false;
        }

        /// <summary>
        /// 参照用のクローンを作成
        /// </summary>
        /// <returns></returns>
        public RecordingItems GetReferClone()
        {
            // MemberwiseClone copies only references, so calling DisposeFeatureDB on the clone
            // disposes the same FeatureDB object that the original still points to.
            var rItems = MemberwiseClone() as RecordingItems;
            return rItems;
        }

        /// <summary>
        /// FeatureDBのインスタンスを破棄する
        /// 中身も破棄
        /// </summary>
        public void DisposeFeatureDB()
        {
            // The reference is set to null after Dispose, so a second call finds null and does
            // nothing.
            if (FeatureDataBase != null)
            {
                FeatureDataBase.Dispose();
                FeatureDataBase = null;
            }
        }
    }
}
