// Namespaces that files of this assembly import (using) but whose types no folder of the repo
// holds and the files do not use; declared here so that the using directives resolve.
namespace Welbetor.LS.PFAI.DeepLearning { }
namespace Welbetor.LS.PFAnalysis.ImageProcessor.Impl { }
namespace Welbetor.LS.PFAnalysis.DeepLearningTrain { }
namespace ImageProcessor.Controls { }
namespace ImageProcessor.Models { }
namespace Welbetor.LS.PFAnalysis.Service { }
namespace Welbetor.LS.PFAnalysis.Messenger { }
