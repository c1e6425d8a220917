// Namespaces that files of this assembly import (using) but whose types no folder of the repo
// holds; declared here so that the using directives resolve.
namespace Welbetor.LS.ICM.Analysis.Utility { }
namespace Welbetor.LS.ICM.Models.ModelData.Basic { }
