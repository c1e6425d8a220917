/*
 * A dictionary keyed by EMachineGenre name. GenDefault seeds the Imager and Handler keys with null
 * values, so lookups find those keys but must handle a null ProductInformation.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    public class ProductInformations : Dictionary< string, ProductInformation>
    {
        public static ProductInformations GenDefault()
        {
            return new ProductInformations()
            {
                { EMachineGenre.Imager.ToString(), null },
                { EMachineGenre.Handler.ToString(),  null },
            };
        }
    }
}
