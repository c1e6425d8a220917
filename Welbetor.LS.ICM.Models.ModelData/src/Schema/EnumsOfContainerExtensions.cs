/*
 * AsBase reduces a flags-style container type to the first of Microplate, PCR or DirectMS whose
 * bits it contains.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    public static class EnumsOfContainerExtensions
    {
        private static IEnumerable<EHandlingSampleContainerType> BasicSampleContainerTypeList
        {
            get { return new EHandlingSampleContainerType[] { EHandlingSampleContainerType.Microplate, EHandlingSampleContainerType.PCR, EHandlingSampleContainerType.DirectMS }; }
        }

        public static EHandlingSampleContainerType AsBase(this EHandlingSampleContainerType containerType)
        {
            // The checks run in list order, so a value holding both the Microplate and PCR bits
            // maps to Microplate. A value with none of them gives the enum's zero value.
            return BasicSampleContainerTypeList
                    .Where(x => containerType.HasFlag(x))
                    .FirstOrDefault();
        }
    }
}
