/*
 * Declares the parameterless constructor of the partial AFWaveSampleData class.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    public partial class AFWaveSampleData
    {

        public AFWaveSampleData()
        {
        }

    }
}
