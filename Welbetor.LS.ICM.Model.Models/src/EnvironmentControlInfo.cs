/*
 * Plain holder for a cover type, an attachment type and a table type, with no logic.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    public class EnvironmentControlInfo
    {
        public Welbetor.LS.ICM.Model.Models.ECParam.ECoverType CoverType { get; set; }
        public int AttachmentType { get; set; }
        public int EnvironmentControlTableType { get; set; }

        public EnvironmentControlInfo()
        {

        }
    }
}
