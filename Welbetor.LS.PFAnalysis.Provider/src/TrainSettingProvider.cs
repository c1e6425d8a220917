/*
 * Gives the UI one object for editing deep-learning training data, while a single
 * TrainSettingManager, created with the provider, does the work. One of the two Initialize
 * overloads must run first. The long one supplies measurement, region and image access; the short
 * one supplies only the setting, mode, target node and output folder. After that, the annotation,
 * segmentation, sample-folder, relabeling and export methods pass their arguments and results
 * through unchanged, and the manager's progress is raised again as ProgressChanged. SearchRectAndZ
 * and GetZList do not use the manager; they call static helpers in the controller layer.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// 深層学習学習機能のデータ操作
    /// </summary>
    public class TrainSettingProvider : IDisposable
    {
        /// <summary>
        /// Created once per provider and never replaced; every property and method below reads from
        /// or forwards to this instance.
        /// </summary>
        private TrainSettingManager trainSettingManager = new TrainSettingManager();
        /// <summary>
        /// These read-only properties ask the manager on every access, so they show its current
        /// state rather than a snapshot.
        /// </summary>
        public TrainSetting Source { get { return trainSettingManager.Source; } }
        public string OutputFolder { get { return trainSettingManager.OutputFolder; } }
        public string OutputFolderSuffix { get { return trainSettingManager.OutputFolderSuffix; } }
        public string SampleFolder { get { return trainSettingManager.SampleFolder; } }
        public bool HasWeightmap { get { return trainSettingManager.HasWeightmap; } }
        public bool HasTrainningData { get { return trainSettingManager.HasTrainningData; } }
        /// <summary>
        /// The no-op default lets the relay raise this event without a null check.
        /// </summary>
        public event Action<double> ProgressChanged = (progress) => { };

        /// <summary>
        /// Each call, here or in the short overload, adds another ProgressChanged subscription on
        /// the manager, so after n initializations every progress report is raised n times.
        /// </summary>
        public void Initialize(TrainSetting trainSetting, AnalysisProtocol analysisProtocol, string pfAnalysisFolder, string analysisFolder, string pfTrainFolder, string userName, MeasurementBlock block, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, RegionDB regionDB, Func<int, int, int, int, int, ChannelSetting, Dictionary<int, ImageData>> getImage, DeepLearningTrainModeType trainMode, string targetNode, string outputFolder, string folderSufix, System.Windows.Threading.Dispatcher dispatcher)
        {
            trainSettingManager.Initialize(trainSetting, analysisProtocol, pfAnalysisFolder, analysisFolder, pfTrainFolder, userName, block, metaData, exMetaData, regionDB, getImage, trainMode, targetNode, outputFolder, folderSufix, dispatcher);
            // Subscribed after the manager is initialized, so progress raised during the manager's
            // own Initialize is not passed on.
            trainSettingManager.ProgressChanged += TrainSettingManager_ProgressChanged;

        }

        /// <summary>
        /// Same subscription rule as the long overload; measurement data, region DB and image
        /// access are not supplied here.
        /// </summary>
        public void Initialize(TrainSetting trainSetting, DeepLearningTrainModeType trainMode, string targetNode, string outputFolder, string folderSufix)
        {
            trainSettingManager.Initialize(trainSetting, trainMode, targetNode, outputFolder, folderSufix);
            trainSettingManager.ProgressChanged += TrainSettingManager_ProgressChanged;
        }


        private void TrainSettingManager_ProgressChanged(double obj)
        {
            this.ProgressChanged(obj);
        }
        public void Save(TrainLabelList trainLabelList)
        {
            trainSettingManager.SaveTrainSetting(trainLabelList);

        }
        /// <summary>
        /// saveTrainSetting is handed on for the manager to invoke; this wrapper saves nothing
        /// itself.
        /// </summary>
        public void AddSingleCellToAnnotationForGate(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int z_index, System.Windows.Int32Rect maxRect, long featureID, int objectID, int label, Action saveTrainSetting)
        {
            trainSettingManager.AddSingleCellToAnnotationForGate(blockID, wellID, row, colmun, wellName, t_index, f_index, z_index, maxRect, featureID, objectID, label, saveTrainSetting);
        }

        /// <summary>
        /// Returns the manager's list unchanged; what the values identify is decided by the
        /// manager.
        /// </summary>
        public List<long> AddSingleCellToAnnotationForSSD(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int z_index, List<System.Windows.Int32Rect> rects, int selectedLabel, bool isImportRegion, Action saveTrainSetting)
        {
            return trainSettingManager.AddSingleCellToAnnotationForSSD(blockID, wellID, row, colmun, wellName, t_index, f_index, z_index, rects, selectedLabel, isImportRegion, saveTrainSetting);
        }

        public void AddSegmentationImage(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int z_Index, System.Windows.Media.Imaging.WriteableBitmap bitmapSource, Action saveTrainSetting, decimal size_um)
        {
            trainSettingManager.AddSegmentationImage(blockID, wellID, row, colmun, wellName, t_index, f_index, z_Index, bitmapSource, saveTrainSetting, size_um);
        }

        /// <summary>
        /// rect is filled by the manager and returned through the out parameter, as in GetBoxImage
        /// below.
        /// </summary>
        public System.Windows.Media.Imaging.WriteableBitmap GetSegmentationImage(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int zIndex, int pixelWidth, int pixelHeight, out System.Windows.Rect rect)
        {
            return trainSettingManager.GetSegmentationImage(blockID, wellID, row, colmun, t_index, f_index, zIndex, pixelWidth, pixelHeight, out rect);
        }
        public System.Windows.Media.Imaging.WriteableBitmap GetBoxImage(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int zIndex, int pixelWidth, int pixelHeight, Dictionary<int, System.Windows.Media.Color> dic, out System.Windows.Rect rect)
        {
            return trainSettingManager.GetBoxImage(blockID, wellID, row, colmun, t_index, f_index, zIndex, pixelWidth, pixelHeight, dic, out rect);

        }


        public List<Tuple<int, long>> GetAllCellLabelAndID()
        {
            return trainSettingManager.GetAllCellLabelAndID();
        }
        public void RemoveObjectsAtLabel(int label)
        {
            trainSettingManager.RemoveObjectsAtLabel(label);
        }
        public void ReLabelAndSave(Dictionary<int, int> dic)
        {
            trainSettingManager.ReLabelAndSave(dic);
        }

        public void RemoveObjectAtObjectID(HashSet<long> featureIDs)
        {
            trainSettingManager.RemoveObjectAtObjectID(featureIDs);
        }
        public void SaveSampleAtSampleFolder(List<System.Windows.Media.Imaging.BitmapSource> bitmapSources, List<long> ids)
        {
            trainSettingManager.SaveSampleAtSampleFolder(bitmapSources, ids);
        }

        public void DeleteSampleAtSampleFolder(long id)
        {
            trainSettingManager.DeleteSampleAtSampleFolder(id);
        }

        public byte[] GetDeepBinaryHeaderThumbnailImage()
        {
            return trainSettingManager.GetDeepBinaryHeaderThumbnailImage();
        }

        /// <summary>
        /// Both overloads forward to the manager's GetAnnoation: this one by file, the next by
        /// block, well, position and t/f/z indexes.
        /// </summary>
        public Annotation GetAnnotation(AnnotationFile annotationFile)
        {
            return trainSettingManager.GetAnnoation(annotationFile);
        }
        public Annotation GetAnnotation(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int z_index)
        {
            return trainSettingManager.GetAnnoation(blockID, wellID, row, colmun, t_index, f_index, z_index);
        }

        public List<Tuple<Annotation, AnnotationFile>> GetAllAnnotationAndAnotationFile()
        {
            return trainSettingManager.GetAllAnnotationAndAnotationFile();
        }

        public void SaveAnnotation(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int z_index)
        {
            trainSettingManager.SaveAnnotation(blockID, wellID, row, colmun, t_index, f_index, z_index);
        }
        public void RemoveAnnoation(AnnotationFile annotationFile)
        {
            trainSettingManager.RemoveAnnoation(annotationFile);
        }

        /// <summary>
        /// Named GetObjectSize, but it returns the manager's GetObjectSizePixel value.
        /// </summary>
        public decimal GetObjectSize()
        {
            return trainSettingManager.GetObjectSizePixel();
        }
        /// <summary>
        /// Takes a size named in micrometres and passes it to the manager's SetObjectSizePixel.
        /// </summary>
        public void SetObjectSizePixel(decimal size_um)
        {
            trainSettingManager.SetObjectSizePixel(size_um);
        }

        public byte[] GetObjectSizeContent()
        {
            return trainSettingManager.GetObjectSizeContent();
        }
        public void ExportData(string newOutputFolder)
        {
            trainSettingManager.ExportData(newOutputFolder);
        }
        /// <summary>
        /// Forwards to CopySegmentationDataForAnalysisData; both the returned string and
        /// resultFolder come from the manager.
        /// </summary>
        public string ConvertDataForAnalysisData(List<TrainSegmentationPaintInformation> results, bool hasWeightmap, int boundaryThickness, bool isPaintLinkOrderFromChildToParent, out string resultFolder)
        {
            return trainSettingManager.CopySegmentationDataForAnalysisData(results, hasWeightmap, boundaryThickness, isPaintLinkOrderFromChildToParent, out resultFolder);
        }
        /// <summary>
        /// Forwards to CopySegmentationDataForPaintData in the same way, without paint results or
        /// boundary options.
        /// </summary>
        public string ConvertDataForPaintData(bool hasWeightmap, out string resultFolder)
        {
            return trainSettingManager.CopySegmentationDataForPaintData(hasWeightmap, out resultFolder);
        }

        #region CNN学習用の対応から追加

        /// <summary>
        /// A static controller call, so it does not depend on Initialize.
        /// </summary>
        public Dictionary<int, System.Windows.Int32Rect> SearchRectAndZ(int blockID, int wellID, int row, int colmun, int t_index, int f_index, Tuple<int, int, int> ZRange, long featureID, int objectID, Dictionary<string, YRegions> yRegionDic, LinkTrees linkTrees)
        {
            return DeepImageResponseTrainDataController.SearchRectAndZ(blockID, wellID, row, colmun, t_index, f_index, ZRange, featureID, objectID, yRegionDic, linkTrees);
        }
        /// <summary>
        /// Static, so it can be called without a provider instance; step is filled by
        /// AnalysisSequencer.
        /// </summary>
        public static List<int> GetZList(MeasurementBlock block, AnalysisZStack setting, ZTargetEnum target,out int step)
        {
            return AnalysisSequencer.GetZList(block, setting, target, out step);
        }

        #endregion


        #region IDisposable メンバー

        /// <summary>
        /// The manager field is never recreated, so any call made after this reaches a disposed
        /// manager.
        /// </summary>
        public void Dispose()
        {
            trainSettingManager.Dispose();
        }

        #endregion
    }
}
