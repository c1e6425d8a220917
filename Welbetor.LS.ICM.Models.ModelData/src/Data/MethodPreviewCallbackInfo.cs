using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    /// <summary>
    /// One preview step of a finished field: the images a stage took in and the images it gave out.
    /// </summary>
    public class MethodPreviewCallbackInfo
    {
        public List<FilteredImage> InputImage { get; set; }

        public List<FilteredImage> OutputImage { get; set; }
    }
}
