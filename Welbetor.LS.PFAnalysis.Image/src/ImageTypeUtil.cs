/*
 * Maps each ImageType to its bytes per element: 1 for U8, 2 for U16, and 4 for I32 and F32. Any
 * other value throws, so a new type must be added here.
 */
using System;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class ImageTypeUtil
    {
        public static int GetByteSizeByImageType(ImageType type)
        {
            if (type == ImageType.U8)
            {
                return 1;
            }
            else if (type == ImageType.U16)
            {
                return 2;
            }
            else if (type == ImageType.I32 || type == ImageType.F32)
            {
                return 4;
            }
            else
            {
                throw new Exception("Thie new Image Type is not implemented ");
            }
        }
    }
}
