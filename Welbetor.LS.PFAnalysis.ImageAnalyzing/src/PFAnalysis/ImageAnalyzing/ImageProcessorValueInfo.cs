/*
 * Holds two static lookup tables and a private parity check. The first table maps image-processor
 * names to default settings and limits. The second maps imaging-method ids to their index and
 * display name. Because the class is partial, other declarations can add members alongside these.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public static partial class ImageProcessorValueInfo
    {
        /// <summary>
        /// Each inner dictionary stores its values as boxed objects of mixed types: ints, bools,
        /// doubles and one string. A reader must unbox to the exact stored type. For example,
        /// "minR" holds an int, so casting it straight to double throws InvalidCastException, while
        /// "sigma" holds a double. readonly fixes only the outer reference. Entries in both levels
        /// can still be changed, and every reader sees those changes.
        /// </summary>
        public readonly static Dictionary<string, Dictionary<string, object>> ValueInfo =
            new Dictionary<string, Dictionary<string, object>>
            {
                {"Image Processor.Brightfield Reconstruction",
                   new Dictionary<string, object> {
                        {"minR", 1},
                        {"maxR", 100},
                        {"oddR", true},
                        {"onlyPos", false},
                        {"threshold", 0}
                    }
                },
                {"Image Processor.Median Filter",
                   new Dictionary<string, object>{
                        {"MFilter", 3},
                        {"minMFilter", 1},
                        {"maxMFilter", 100},
                        {"oddFilter", true},
                        {"Precesion", 0}
                    }
                },
                {"Image Processor.Subtraction",
                   new Dictionary<string, object>{
                        {"rollingBall", 0},
                        {"subType_cbBgSub", 0},
                        {"minRollingBall", 0},
                        {"maxRollingBall", 100},
                        {"oddRollingBall", false},
                        {"offset", 0}
                   }
                },
                {"Image Processor.Gaussian Filter",
                    new Dictionary<string, object>{
                        {"sigma", 2.0},
                        {"minSigma", 0.00},
                        {"maxSigma", 100.00},
                        {"Precesion", 2}
                    }
                },
                 {"Image Processor.Image Arithmetic",
                    new Dictionary<string, object>{
                        {"Num", 1},
                        {"minNum", 1},
                        {"maxNum", 100},
                        {"Precesion", 2},
                        {"Method", "Sum" }
                    }
                 }
            };

        /// <summary>
        /// Each key is the same as its entry's ImagingMethodId. Index runs from 0 to 4 in
        /// declaration order, so an index can be matched back to its id by a linear search over the
        /// values.
        /// </summary>
        public readonly static Dictionary<string, ImagingMethodInfo> ImagingMethodInfoDic =
            new Dictionary<string, ImagingMethodInfo>
            {
                {"notDecon",
                    new ImagingMethodInfo{
                        ImagingMethodId = "notDecon",
                        Index = 0,
                        ImagingMethodName = "Not Deconvolve"
                   }
                },
                {"Single",
                   new ImagingMethodInfo{
                        ImagingMethodId = "Single",
                        Index = 1,
                        ImagingMethodName = "Single"
                   }
                },
                {"CDivp3",
                    new ImagingMethodInfo{
                        ImagingMethodId = "CDivp3",
                        Index = 2,
                        ImagingMethodName = "CDivp3"
                    }
                },
                {"Depth1",
                    new ImagingMethodInfo{
                        ImagingMethodId = "Depth1",
                        Index = 3,
                        ImagingMethodName = "Depth1"
                    }
                },
                {"EDF_RAID",
                    new ImagingMethodInfo{
                        ImagingMethodId = "EDF_RAID",
                        Index = 4,
                        ImagingMethodName = "EDF RAID"
                    }
                }
            };

        static bool IsOdd(decimal x)
        {
            // The test only returns true for positive odd whole numbers. For example, 7 % 2 is 1,
            // so it returns true. But -3 % 2 is -1 and 2.5 % 2 is 0.5, so both return false.
            return (x % 2) == 1;
        }
    }
}
