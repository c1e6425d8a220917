using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Parameter information of ImageAnalyzingInformation.LinkValueInfoMap. Its keys name detection
    /// methods, not members of LinkMethodName, so no link method reads these maps and they hold no
    /// parameters.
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
