// Namespaces that files of this assembly import (using) but whose types no folder of the repo
// holds; declared here so that the using directives resolve.
namespace Welbetor.LS.ICM.Analysis.Data.Feature { }
namespace Welbetor.LS.ICM.Analysis.DBManager.FileIO { }
namespace Welbetor.LS.ICM.Analysis.DBManager.ManagerDataModels.PostDataModel { }
namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing.MeasurementImage { }
