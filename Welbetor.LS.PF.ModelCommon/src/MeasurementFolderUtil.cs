/*
 * Derives the folder layout of one measurement and, optionally, of one analysis inside it.
 * SetMeasurement builds every subfolder path from the measurement folder and then calls
 * SetAnalysisFolder. SetAnalysisFolder decides whether the analysis lies under the measurement's
 * PFAnalysis folder, and only then derives the analysis reports and view-setting paths. While
 * IsCreateNewFolder is true, most path getters pass a non-null path to FolderUtil.CheakDirectory
 * before returning it. Reports and ViewSetting return the analysis path when there is one and the
 * measurement path otherwise.
 */
using System;

namespace Welbetor.LS.PF.ModelCommon
{
    public class MeasurementFolderUtil
    {
        /// <summary>
        /// When false, the path getters return the stored paths without calling
        /// FolderUtil.CheakDirectory; the default is true.
        /// </summary>
        public bool IsCreateNewFolder { get { return this.isCreateNewFolder; } set { this.isCreateNewFolder = value; } }
        private bool isCreateNewFolder = true;
        public const string PF_Common = "PFCommon";
        public const string PF_Analysis = "PFAnalysis";
        public const string PF_Train = "PFTrain";
        public const string PF_Reports = "Reports";
        public const string Common_Metadata = "Metadata";
        public const string Common_ExMetadata = "ExMetadata";
        public const string Common_Experiment_Info = "ExperimentInfo";
        public const string Common_Description = "Description";
        public const string Common_View_Setting = "ViewSetting";
        public const string Common_Log = "Log";
        public const string Analysis_Reports = "Reports";
        public const string Analysis_View_Setting = "AnalysisViewSetting";
        public const string Analysis_Feature_Database_File_Name = "Feature.fdb";
        public const string Analysis_Region_Database_File_Name = "Region.rdb";

        /// <summary>
        /// Returns Path.Combine(path, "PFCommon", "Metadata"). It is static so callers can find the
        /// metadata folder without an instance, and SetMeasurement uses it as well.
        /// </summary>
        public static string GetMetadataFolder(string path)
        {
            return System.IO.Path.Combine(path, MeasurementFolderUtil.PF_Common, MeasurementFolderUtil.Common_Metadata);
        }
        public static string GetExMetadataFolder(string path)
        {
            return System.IO.Path.Combine(path, MeasurementFolderUtil.PF_Common, MeasurementFolderUtil.Common_ExMetadata);
        }
        /// <summary>
        /// The derived paths below stay null until SetMeasurement is called with a non-null folder.
        /// </summary>
        private string measurementFolder = null;
        private string pfCommon = null;
        private string pfAnalysis = null;
        private string pfTrain = null;
        private string measurementReports = null;

        private string metadata = null;
        private string exMetadata = null;
        private string experimentInfo = null;
        private string description = null;
        private string measurementViewSetting = null;
        private string log = null;
        /// <summary>
        /// Null when no analysis folder is set, false when the analysis folder lies under
        /// PFAnalysis, and true otherwise; see SetAnalysisFolder.
        /// </summary>
        private bool? isPreview = null;

        private string analysisFolder = null;
        private string analysisReports = null;
        private string analysisViewSetting = null;

        /// <summary>
        /// The setter stores only the folder and does not recompute the derived paths;
        /// SetMeasurement does that.
        /// </summary>
        public string MeasurementFolder { get { return this.measurementFolder; } set { this.measurementFolder = value; } }
        /// <summary>
        /// Each read calls FolderUtil.CheakDirectory on the path unless the path is null or
        /// IsCreateNewFolder is false; the getters below follow the same pattern.
        /// </summary>
        public string PFCommon { get { if (this.pfCommon != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.pfCommon); return this.pfCommon; } }
        public string PFAnalysis { get { if (this.pfAnalysis != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.pfAnalysis); return this.pfAnalysis; } }
        public string PFTrain { get { if (this.pfTrain != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.pfTrain); return this.pfTrain; } }
        public string MeasurementReports { get { if (this.measurementReports != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.measurementReports); return this.measurementReports; } }

        public string Metadata { get { if (this.metadata != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.metadata); return this.metadata; } }
        public string ExMetadata { get { if (this.exMetadata != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.exMetadata); return this.exMetadata; } }
        public string ExperimentInfo { get { if (this.experimentInfo != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.experimentInfo); return this.experimentInfo; } }
        public string Description { get { if (this.description != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.description); return this.description; } }
        public string MeasurementViewSetting { get { if (this.measurementViewSetting != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.measurementViewSetting); return this.measurementViewSetting; } }
        public string Log { get { if (this.log != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.log); return this.log; } }
        public bool? IsPreview { get { return this.isPreview; } set { this.isPreview = value; } }
        /// <summary>
        /// The setter stores only the field; IsPreview and the analysis paths are recomputed only
        /// by SetAnalysisFolder.
        /// </summary>
        public string AnalysisFolder { get { return this.analysisFolder; } set { this.analysisFolder = value; } }
        public string AnalysisReports { get { if (this.analysisReports != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.analysisReports); return this.analysisReports; } }
        public string AnalysisViewSetting { get { if (this.analysisViewSetting != null && this.isCreateNewFolder)FolderUtil.CheakDirectory(this.analysisViewSetting); return this.analysisViewSetting; } }

        /// <summary>
        /// The analysis reports path is non-null only for a non-preview analysis, so a preview or
        /// absent analysis falls back to the measurement's Reports folder. This getter skips the
        /// CheakDirectory call.
        /// </summary>
        public string Reports { get { if (this.analysisFolder != null && this.analysisReports != null) { return this.analysisReports; } else { return this.measurementReports; } } }
        /// <summary>
        /// Makes the same choice as Reports, between AnalysisViewSetting and the PFCommon
        /// ViewSetting folder, also without calling CheakDirectory.
        /// </summary>
        public string ViewSetting { get { if (this.analysisFolder != null && this.analysisViewSetting != null) { return this.analysisViewSetting; } else { return this.measurementViewSetting; } } }

        /// <summary>
        /// For folder M, PFCommon becomes M + DSC + "PFCommon" and ExperimentInfo becomes that path
        /// + DSC + "ExperimentInfo". Metadata and ExMetadata are built with Path.Combine rather
        /// than FolderUtil.DSC.
        /// </summary>
        public void SetMeasurement(string folder, string analysisFolder = null)
        {
            this.measurementFolder = folder;
            if (folder != null)
            {
                this.pfCommon = this.measurementFolder + FolderUtil.DSC + PF_Common;
                this.pfAnalysis = this.measurementFolder + FolderUtil.DSC + PF_Analysis;
                this.pfTrain = this.measurementFolder + FolderUtil.DSC + PF_Train;
                this.measurementReports = this.measurementFolder + FolderUtil.DSC + PF_Reports;
                this.metadata = GetMetadataFolder(this.measurementFolder);
                this.exMetadata = GetExMetadataFolder(this.measurementFolder);
                this.experimentInfo = this.pfCommon + FolderUtil.DSC + Common_Experiment_Info;
                this.description = this.pfCommon + FolderUtil.DSC + Common_Description;
                this.measurementViewSetting = this.pfCommon + FolderUtil.DSC + Common_View_Setting;
                this.log = this.pfCommon + FolderUtil.DSC + Common_Log;
            }
            else
            {
                // A null folder clears every measurement path, so no paths from the previous
                // measurement remain.
                this.pfCommon = null;
                this.pfAnalysis = null;
                this.pfTrain = null;
                this.measurementReports = null;
                this.metadata = null;
                this.exMetadata = null;
                this.experimentInfo = null;
                this.description = null;
                this.measurementViewSetting = null;
                this.log = null;
            }
            // Runs last because SetAnalysisFolder reads pfAnalysis, which must already belong to
            // the new measurement; a null analysisFolder clears all analysis state.
            this.SetAnalysisFolder(analysisFolder);
        }
        public void SetAnalysisFolder(string folder)
        {
            this.analysisFolder = folder;
            // A plain prefix test against PFAnalysis, whose getter may call CheakDirectory. With
            // measurement M, the analysis folder M + DSC + "PFAnalysis" + DSC + "A1" gives false;
            // an unrelated folder, or no measurement set, gives true.
            this.isPreview = (this.analysisFolder == null) ? null : (bool?)(this.pfAnalysis == null || !this.analysisFolder.StartsWith(this.PFAnalysis));
            // Only a non-preview analysis gets its own Reports and AnalysisViewSetting subfolders.
            if (this.isPreview != null && this.isPreview == false)
            {
                this.analysisReports = this.analysisFolder + FolderUtil.DSC + Analysis_Reports;
                this.analysisViewSetting = this.analysisFolder + FolderUtil.DSC + Analysis_View_Setting;
            }
            else
            {
                this.analysisReports = null;
                this.analysisViewSetting = null;
            }
        }
        /// <summary>
        /// Clears the analysis folder, which leaves IsPreview and the analysis paths null, so
        /// Reports and ViewSetting fall back to the measurement folders.
        /// </summary>
        public void RestAnalysisFolder()
        {
            this.SetAnalysisFolder(null);
        }
    }
}
