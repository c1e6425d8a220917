/*
 * Holds the three search keys that the provider copies into an EnvironmentControlParameter target
 * when it matches parameter files.
 */
using Welbetor.LS.ICM.Model.Models.ECParam;

namespace Welbetor.LS.ICM.Model.Models
{
    public class EnvironmentControllerGetterArgments
    {
        public ECoverType CoverType { get; set; }
        public int AttachmentType { get; set; }
        public int EnvironmentControlTableType { get; set; }
    }
}
