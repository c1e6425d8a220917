using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Parameter information of ImageAnalyzingInformation.LinkValueInfoMap under detection method
    /// names. No link method reads these maps (they hold no parameters); the link methods' own
    /// entries there come from ImageProcessorValueInfo.
    /// </summary>
    public static class LinkValue
    {
        public static Dictionary<string, object> GetLinkValuesDivision()
        {
            return new Dictionary<string, object>();
        }

        public static Dictionary<string, object> GetLinkValues()
        {
            return new Dictionary<string, object>();
        }

        public static Dictionary<string, object> GetLinkMachineLearningValues()
        {
            return new Dictionary<string, object>();
        }

        public static Dictionary<string, object> GetLinkValuesDeepLearning()
        {
            return new Dictionary<string, object>();
        }
    }
}
