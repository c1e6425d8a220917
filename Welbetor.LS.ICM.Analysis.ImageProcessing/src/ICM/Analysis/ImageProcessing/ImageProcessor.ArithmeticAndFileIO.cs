/*
 * Moves image stacks between OpenCV slices, WPF bitmaps and files, and applies per-slice
 * arithmetic and bitwise operations to them. Every method casts IImageData to OcvImageData and
 * works slice by slice over OImage, pairing slices with file names or bitmaps by index. Label
 * slices can be painted into per-slice BGRA bitmaps, and gray slices can be wrapped as bitmaps.
 * Stacks can be written as BMP, OpenCV image files, per-byte channel folders or a hand-built float
 * TIFF, and read back from image files. Cropping and the arithmetic operations run through the
 * class's ParallelFor with its shared numThread and isStoping. Each operation has a returning form
 * that allocates dst through CreateIImageData and an in-place form that validates its arguments
 * and writes into a caller-given dst.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

using OpenCvSharp;

using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.ImageLib.Images;
using OpenCvSharp.Extensions;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using System.Linq;
using OpenCvSharp.Blob;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Builds one Bgra32 bitmap per slice and colors every pixel that belongs to a linked
        /// region. The F32 slices are read as 32-bit unsigned labels, not as floats. Each entry of
        /// ZstackLink groups the 2D blobs (slice Z, label) that make up one region, and all blobs
        /// of entry i get colorList[i % colorList.Count], so a region keeps one color through the
        /// stack. Only each blob's bounding box is scanned, and a pixel is painted only when its
        /// label matches, so other blobs inside the same box keep their own colors.
        /// </summary>
        public unsafe void CreateRegionBitmapData(IImageData img, out List<BitmapSource> bitData)
        {
            // F32 is required because the scan below steps 4 bytes per pixel and compares each
            // 32-bit word with a label.
            if (img == null || img.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            // 변경할 이미지 타입
            OcvImageData o_img = img as OcvImageData;

            // With no linked regions there is nothing to paint, so an empty link table is rejected
            // instead of returning blank bitmaps.
            if (o_img.ZstackLink.Count == 0)
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink.Count == 0)", "img");
            }


            // At 96 dpi one WPF device-independent unit equals one pixel, so the bitmaps display
            // at their pixel size.
            double dpix = 96.0;
            double dpiy = 96.0;

            bitData = new List<BitmapSource>();
            // Bitmaps are indexed by slice, so the Z of each blob selects its target bitmap
            // directly.
            WriteableBitmap[] writeAbleImage = new WriteableBitmap[o_img.OImage.Count];

            for ( int i = 0; i < o_img.OImage.Count; i++ )
            {
                writeAbleImage[i] = new WriteableBitmap(o_img.OImage[i].Width, o_img.OImage[i].Height, dpix, dpiy, PixelFormats.Bgra32, null);
            }

            // i is the region index, and it is also what picks the color, so the order of
            // ZstackLink decides which region gets which color.
            for ( int i = 0; i < o_img.ZstackLink.Count; i++ )
            {
                foreach ( var key in o_img.ZstackLink.Values[i] )
                {
                    int zIndex = key.Z;
                    uint label = key.Label2D;

                    // Lock exposes BackBuffer for direct writes, and the whole area is marked
                    // dirty so WPF redraws it after Unlock. Each blob locks and unlocks its own
                    // slice, so a slice that holds several blobs is locked once per blob.
                    writeAbleImage[zIndex].Lock();
                    writeAbleImage[zIndex].AddDirtyRect(new Int32Rect(0, 0, writeAbleImage[zIndex].PixelWidth, writeAbleImage[zIndex].PixelHeight));

                    byte* pDst = (byte*)writeAbleImage[zIndex].BackBuffer;
                    byte* pSrc = (byte*)o_img.OImage[zIndex].ImageDataPtr;

                    // The bounds are inclusive, hence <= in both loops; for example, minX 10 and
                    // maxX 12 scan columns 10, 11 and 12.
                    uint minX = o_img.Feature2D.BlobsMinX[key];
                    uint maxX = o_img.Feature2D.BlobsMaxX[key];
                    uint minY = o_img.Feature2D.BlobsMinY[key];
                    uint maxY = o_img.Feature2D.BlobsMaxY[key];

                    for ( uint y = minY; y <= maxY; y++ )
                    {
                        for ( uint x = minX; x <= maxX; x++ )
                        {
                            // Source rows are WidthStep bytes apart, which may include padding,
                            // and each pixel takes 4 bytes, so pixel (x, y) starts at WidthStep*y
                            // + 4*x.
                            var ssPtr = pSrc + (o_img.OImage[zIndex].WidthStep * y) + (4 * x);

                            if (*(((uint*) ssPtr)) == label )
                             {
                                // Example: with 4 colors in the list, region i = 5 uses
                                // colorList[1].
                                Color c = colorList[i % colorList.Count];


                                *(pDst + (writeAbleImage[zIndex].BackBufferStride * y) + (4 * x)) = (byte)c.B;  // Blue
                                *(pDst + (writeAbleImage[zIndex].BackBufferStride * y) + (4 * x + 1)) = (byte)c.G; // Green
                                *(pDst + (writeAbleImage[zIndex].BackBufferStride * y) + (4 * x + 2)) = (byte)c.R; // Red
                                *(pDst + (writeAbleImage[zIndex].BackBufferStride * y) + (4 * x + 3)) = (byte)c.A; // Alpha 

                            }
 
                        }
                    }

                    writeAbleImage[zIndex].Unlock();
                }
            }


            // Bitmaps are returned in slice order, including slices that no region touched.
            for ( int i = 0; i < o_img.OImage.Count; i++ )
            {
                bitData.Add(writeAbleImage[i]);
            }
        }


        /// <summary>
        /// Wraps each slice as a grayscale WPF bitmap without any value scaling. F32 slices become
        /// Gray32Float and U8 slices become Gray8, and any other type is rejected before bitData is
        /// assigned.
        /// </summary>
        public void ConvertIImageDataToBitmapData(IImageData img, out List<BitmapSource> bitData)
        {
            if (img == null)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            System.Windows.Media.PixelFormat pf;

            if (img.Type == ImageType.F32)
            {
                pf = PixelFormats.Gray32Float;
            }
            else if (img.Type == ImageType.U8)
            {
                pf = PixelFormats.Gray8;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (img.Type)", "img");
            }

            // 변경할 이미지 타입
            OcvImageData o_img = img as OcvImageData;

            bitData = new List<BitmapSource>();

            for (int i = 0; i < o_img.OImage.Count; i++)
            {
                // ToWriteableBitmap is the OpenCvSharp extension that builds a WriteableBitmap in
                // the requested pixel format from the slice.
                var bitmap = o_img.OImage[i].ToWriteableBitmap(pf);
                bitData.Add(bitmap);
            }
        }

        // 지원 이미지 타입: bmp
        public void SaveBitmapData(List<string> fileNames, List<BitmapSource> bitData)
        {
            if (fileNames == null)
            {
                throw new ArgumentException("Invalid Parameter", "fileNames");
            }

            if (bitData == null)
            {
                throw new ArgumentException("Invalid Parameter", "bitData");
            }


            // Files and bitmaps are paired by index, so the lists must line up one to one; two
            // empty lists write nothing.
            if ( fileNames.Count != bitData.Count )
            {
                throw new ArgumentException("Invalid Parameter (fileNames.Count != bitData.Count)", "fileNames, bitData");
            }

            for ( int i = 0; i < fileNames.Count; i++ )
            {
                // FileMode.Create overwrites any existing file, and each bitmap becomes a
                // single-frame BMP; the using block closes the file even if encoding throws.
                using ( FileStream fs = new FileStream(fileNames[i], FileMode.Create, FileAccess.Write) )
                {
                    BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitData[i]));
                    encoder.Save(fs);
                }
            }
        }

        /// <summary>
        /// Only null arguments are rejected here; the stored format is left to ImageDataIO.Save,
        /// which LoadIImageData reads back through ImageDataIO.Read.
        /// </summary>
        public void SaveIImageData(string fileName, IImageData img)
        {
            if (fileName == null)
            {
                throw new ArgumentException("Invalid Parameter", "fileName");
            }

            if (img == null)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            ImageDataIO.Save(fileName, img);
        }

        /// <summary>
        /// Writes one file per slice through OpenCV, which picks the format from the file name's
        /// extension. U8 slices are saved as they are. F32 slices have their raw 4 bytes per pixel
        /// repacked as a 4-channel 8-bit image, the form LoadImage turns back into F32, and each of
        /// those byte planes is also saved as a gray image in sibling folders.
        /// </summary>
        public void SaveImage(List<string> fileNames, IImageData img)
        {
            if (fileNames == null)
            {
                throw new ArgumentException("Invalid Parameter", "fileNames");
            }

            if (img == null)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            // One name per slice is required; an empty list with an empty image passes every check
            // and writes nothing.
            if ( fileNames.Count != img.NumImages )
            {
                throw new ArgumentException("Invalid Parameter (fileNames.Count != img.NumImages)", "fileNames, img");
            }

            OcvImageData o_img = (img as OcvImageData);

            for ( int i = 0; i < fileNames.Count; i++ )
            {
                // The type is tested inside the loop, so an unsupported type throws on the first
                // slice before any file is written.
                if ( img.Type == ImageType.F32 )
                {
                    // Same width and height with four 1-byte channels gives 4 bytes per pixel, the
                    // size of one float, so CopyPixelData can move the float slice's bytes over
                    // unchanged.
                    IplImage tmp = Cv.CreateImage(Cv.Size(o_img.OImage[i].Width, o_img.OImage[i].Height), BitDepth.U8, 4);
                    tmp.CopyPixelData(o_img.OImage[i].ImageData);
                    Cv.SaveImage(fileNames[i], tmp);

                    // Single-channel planes that Split fills with byte 0, 1, 2 and 3 of each
                    // pixel, in that order.
                    IplImage Tempb = Cv.CreateImage(Cv.Size(o_img.OImage[i].Width, o_img.OImage[i].Height), BitDepth.U8, 1);
                    IplImage Tempg = Cv.CreateImage(Cv.Size(o_img.OImage[i].Width, o_img.OImage[i].Height), BitDepth.U8, 1);
                    IplImage Tempr = Cv.CreateImage(Cv.Size(o_img.OImage[i].Width, o_img.OImage[i].Height), BitDepth.U8, 1);
                    IplImage Tempa = Cv.CreateImage(Cv.Size(o_img.OImage[i].Width, o_img.OImage[i].Height), BitDepth.U8, 1);

                    Cv.Split(tmp, Tempb, Tempg, Tempr, Tempa);

                    // The planes go into four subfolders beside the target file: the first plane
                    // into CH1_R, the second into CH2_G, the third into CH3_B and the fourth into
                    // CH4_A. For out\a.png, the first plane is saved as out\CH1_R\a.png.
                    string folderPath = Path.GetDirectoryName(fileNames[i]);

                    string fileBPath = folderPath + @"\CH1_R";
                    string fileGPath = folderPath + @"\CH2_G";
                    string fileRPath = folderPath + @"\CH3_B";
                    string fileAPath = folderPath + @"\CH4_A";

                    // Folders are created on first use and reused for later slices, so the planes
                    // of one stack end up side by side under the same file names.
                    if ( !Directory.Exists(fileBPath) )
                    {
                        Directory.CreateDirectory(fileBPath);
                    }

                    if ( !Directory.Exists(fileGPath) )
                    {
                        Directory.CreateDirectory(fileGPath);
                    }

                    if ( !Directory.Exists(fileRPath) )
                    {
                        Directory.CreateDirectory(fileRPath);
                    }

                    if ( !Directory.Exists(fileAPath) )
                    {
                        Directory.CreateDirectory(fileAPath);
                    }

                    var fileName = Path.GetFileName(fileNames[i]);

                    Cv.SaveImage(Path.Combine(fileBPath, fileName), Tempb);
                    Cv.SaveImage(Path.Combine(fileGPath, fileName), Tempg);
                    Cv.SaveImage(Path.Combine(fileRPath, fileName), Tempr);
                    Cv.SaveImage(Path.Combine(fileAPath, fileName), Tempa);

                    // The five temporary images are native OpenCV buffers, so they are released
                    // here once per F32 slice.
                    Cv.ReleaseImage(tmp);
                    Cv.ReleaseImage(Tempb);
                    Cv.ReleaseImage(Tempg);
                    Cv.ReleaseImage(Tempr);
                    Cv.ReleaseImage(Tempa);
                }
                else if ( img.Type == ImageType.U8 )
                {
                    Cv.SaveImage(fileNames[i], (IplImage)o_img.OImage[i]);
                }
                else
                {
                    throw new ArgumentException("Invalid Parameter (img.Type)", "img");
                }
            }
        }

        /// <summary>
        /// Writes each slice to its own TIFF through WriteTIFF_I32AndF32, pairing names and slices
        /// by index; the image's Type only chooses the sample format tag. The name list drives the
        /// loop, so it must not be longer than OImage.
        /// </summary>
        public static void SaveTIFF_I32AndF32( List<string> fileNames, IImageData img )
        {
            OcvImageData o_img = img as OcvImageData;
            for ( int i = 0; i < fileNames.Count; i++ )
            {
                IplImage iplimage = o_img.OImage[i];
                WriteTIFF_I32AndF32(fileNames[i], iplimage, img.Type);
            }


        }

        /// <summary>
        /// Writes one uncompressed single-strip TIFF by hand. The file holds an 8-byte header, the
        /// pixel data from byte 8 on, one tag directory, and then the values the resolution tags
        /// point to. Every sample is written as 4 bytes, so src must hold 4 bytes per pixel.
        /// </summary>
        static unsafe void WriteTIFF_I32AndF32(string fileName, IplImage src, ImageType imgType)
        {
            try
            {
                // FileMode.Create truncates an existing file, so a rewrite never leaves old bytes
                // past the new end.
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    BinaryWriter writer = new BinaryWriter(fs);

                    //header 8Byte
                    byte[] header = { 0x49, 0x49, 0x2a, 0x00 };
                    writer.Write(header);
                    // This is the pixel data size without row padding; for example, 100 x 50 gives
                    // 20000, so the directory starts right after it at 20000 + 8 = 20008.
                    int imgLength = src.Width * src.Height * 4;
                    int dataOffset = imgLength + 8;
                    // These 4 bytes complete the header and tell readers where the tag directory
                    // starts.
                    writer.Write(dataOffset);

                    //image 32F
                    byte* srcPtr = (byte*)(src.ImageData.ToPointer());
                    int widthStep = src.WidthStep; //32F imgae
                    // Rows are addressed through WidthStep so source padding is skipped, while
                    // each row is written as exactly Width samples, which matches imgLength.
                    for (int y = 0; y < src.Height; y++)
                    {
                        float* curPtr = (float*)(srcPtr + widthStep * y);
                        for (int x = 0; x < src.Width; x++)
                        {
                            writer.Write(*curPtr); //32F, single write
                            curPtr++;
                        }
                    }


                    //exif

                    int xytag = dataOffset + 2 + 12 * 13 + 4;
                    // Note: Exif PMD는 Uint, PMDLib PMD는 int 
                    //       따라서 큰 값이 들어가서 음수로 인식되는 경우가 발생할 수 있으므로, 이를 감안해서 사용해야 한다
                    Dictionary<PMD, int> pmds = new Dictionary<PMD, int>();

                    // xytag skips the whole directory: a 2-byte entry count, 13 entries of 12
                    // bytes and a 4-byte next-directory link. With dataOffset 20008 it is 20170.
                    // The 13 must equal the number of entries added here, which is 13.
                    pmds.Add(Exif.ImageWidth, src.Width);
                    pmds.Add(Exif.ImageLength, src.Height); //height
                    pmds.Add(Exif.BitsPerSample, 32);
                    // Pixel data starts right after the 8-byte header, so the strip offset is 8
                    // and the whole image is one strip of Height rows.
                    pmds.Add(Exif.StripOffsets, 8);
                    pmds.Add(Exif.PhotometricInterpretation, 1); //photo type
                    pmds.Add(Exif.Orientation, 1);
                    pmds.Add(Exif.RowsPerStrip, src.Height);
                    pmds.Add(Exif.StripByteCounts, imgLength);
                    // These two values are file offsets, not resolutions; they point at the 8-byte
                    // slots written after the directory.
                    pmds.Add(Exif.XResolution, xytag);
                    pmds.Add(Exif.YResolution, xytag + 8);
                    pmds.Add(Exif.ResolutionUnit, 1); //unit
                    // ImageType F32 gives sample format 3 (float), and any other type gets 2
                    // (signed integer).
                    pmds.Add(Exif.SampleFormat, (imgType == ImageType.F32) ? 3 : 2);  //sample format=2:signed int, 3:float
                    pmds.Add(Exif.ImageDescription, 0); //desc, no information...

                    // Each entry takes 12 bytes: 2 for the tag, 2 for the field type, 4 for the
                    // count, which is always 1, and 4 for the value itself.
                    writer.Write((short)pmds.Count); //entries

                    foreach (KeyValuePair<PMD, int> pd in pmds)
                    {
                        writer.Write((short)pd.Key.TagID); //PMD type _PhotometricInterpretation
                        writer.Write((short)pd.Key.Type); //PMD format 
                        writer.Write((int)(1)); //count
                        writer.Write((int)(pd.Value)); //some information...
                    }

                    //tail
                    writer.Write(0); //PMD tail, no link
                    // The first zero above is the 4-byte link after the directory. This second
                    // zero and the following 1, 0, 1 are written from xytag on, filling the slots
                    // at xytag and xytag + 8 that XResolution and YResolution point to.
                    writer.Write(0); //PMD tail, no link

                    //intro PMD
                    writer.Write(1);
                    writer.Write(0);
                    writer.Write(1);

                    // Closing the writer also closes the FileStream, before the using block
                    // disposes it a second time.
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Allocates a dst of the crop size with the source's type and slice count, then fills it
        /// through the overload below.
        /// </summary>
        public IImageData CropImage(IImageData src, int left, int top, int cropWidth, int cropHeight)
        {
            IImageData dst = CreateIImageData(src.Type, cropWidth, cropHeight, src.NumImages);

            CropImage(src, dst, left, top, cropWidth, cropHeight);

            return dst;
        }
        
        public void CropImage(IImageData src, IImageData dst, int left, int top, int cropWidth, int cropHeight)
        {
            if (src == null)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // left must lie inside the image and the crop must end at or before the right edge.
            // With Width 100 and left 90, cropWidth may be 1 to 10, and 11 is rejected. The next
            // check applies the same rules to top and cropHeight.
            if (left > src.Width - 1 || left + cropWidth > src.Width || cropWidth < 1 || left < 0)
            {
                throw new ArgumentException("Invalid Parameter", "left or cropWidth");
            }

            if (top > src.Height - 1 || top + cropHeight > src.Height || cropHeight < 1 || top < 0)
            {
                throw new ArgumentException("Invalid Parameter", "left or cropWidth");
            }
            

            // dst's slices must already be cropWidth by cropHeight with the source's depth,
            // because Cv.Copy copies the source ROI into each of them whole.
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Parallel.For
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // The ROI makes OpenCV treat the slice as just the crop rectangle, and ResetROI
                // restores the full slice for later users.
                o_src.OImage[i].SetROI(new CvRect(left, top, cropWidth, cropHeight));
                Cv.Copy(o_src.OImage[i], o_dst.OImage[i]);
                o_src.OImage[i].ResetROI();
            });
        }


        public IImageData LoadIImageData(string fileName)
        {
            IImageData img;

            LoadIImageData(fileName, out img);

            return img;
        }

        /// <summary>
        /// Reads a stack written by SaveIImageData; only a null name is rejected here, and the
        /// reading itself is left to ImageDataIO.Read.
        /// </summary>
        public void LoadIImageData(string fileName, out IImageData img)
        {
            if (fileName == null)
            {
                throw new ArgumentException("Invalid Parameter", "fileName");
            }

            img = ImageDataIO.Read(fileName);
        }

        public IImageData LoadImage(List<string> fileNames)
        {
            IImageData img;

            LoadImage(fileNames, out img);

            return img;
        }
        //All the files should have same (BitDepth, Width, Height, Channel)
        public void LoadImage(List<string> fileNames, out IImageData img)
        {
            if (fileNames == null || fileNames.Count == 0)
            {
                throw new ArgumentException("Invalid Parameter", "fileNames");
            }

            // Each file becomes one slice, in list order, and the stack's type and size are then
            // taken from the first slice.
            OcvImageData o_img = new OcvImageData();

            for (int i = 0; i < fileNames.Count; i++)
            {
                // Existence is checked file by file while loading, so a missing file later in the
                // list throws after the earlier files were already read.
                if (File.Exists(fileNames[i]) == false)
                {
                    throw new ArgumentException("Invalid Parameter (No File)", "fileNames");
                }

                try
                {
                    IplImage tmp = Cv.LoadImage(fileNames[i], LoadMode.Unchanged);

                    // A 4-channel 8-bit file has 4 bytes per pixel, so its bytes are reinterpreted
                    // as one float per pixel. This undoes the packing SaveImage uses for F32
                    // slices, and the loaded image is released after the copy.
                    if (tmp.NChannels == 4 && tmp.Depth == BitDepth.U8)
                    {
                        IplImage tmp2 = Cv.CreateImage(tmp.Size, BitDepth.F32, 1);
                        tmp2.CopyPixelData(tmp.ImageData);
                        o_img.OImage.Add(tmp2);                        

                        Cv.ReleaseImage(tmp);               
                    }
                    else if (tmp.NChannels == 1 && tmp.Depth == BitDepth.U8)
                    {
                        // 8-bit single-channel files are kept as loaded and become U8 slices.
                        o_img.OImage.Add(tmp);
                    }

                    else if (tmp.Depth == BitDepth.U16)
                    {
                        // 16-bit files are converted by value to float, so a pixel of 1200 becomes
                        // 1200.0 and the slice loads as F32.
                        IplImage temp = Cv.CreateImage(tmp.Size, BitDepth.F32, 1);
                        Cv.CvtScale(tmp, temp);
                        o_img.OImage.Add(temp);                        
                        
                        Cv.ReleaseImage(tmp);               
                    }

                    else
                    {
                        // This ArgumentException is not an OpenCVException, so it passes the catch
                        // below unchanged.
                        throw new ArgumentException("Invalid Parameter (Load File)", "fileNames");
                    }
                }
                catch (OpenCvSharp.OpenCVException e)
                {
                    // OpenCV failures during loading or conversion are rethrown as a plain
                    // Exception that carries OpenCV's message.
                    throw new Exception("Out Of Memory: " + e.ErrMsg);
                }
            }
            
            // The cast maps BitDepth to ImageType by numeric value, so the two enums must share
            // values for F32 and U8.
            o_img.Type = (ImageType)o_img.OImage[0].Depth;
            o_img.Width = o_img.OImage[0].Width;
            o_img.Height = o_img.OImage[0].Height;
            o_img.NumImages = o_img.OImage.Count;

            img = o_img;
        }

        /// <summary>
        /// A null image is ignored, so callers can release without checking first.
        /// </summary>
        public void ReleaseIImageData(IImageData img)
        {
            if (img != null)
            {
                img.Dispose();
            }
        }

        /// <summary>
        /// Copies through the image's own Clone, so what the copy shares with the original depends
        /// on that method.
        /// </summary>
        public IImageData CloneIImageData(IImageData img)
        {
            if (img == null)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            return (IImageData)(img.Clone());
        }

        // Image operation: + ==> Plus (Saturation)
        public IImageData AddImage(IImageData src1, IImageData src2)
        {
            // The result takes src1's type, size and slice count. If an AbortedException comes out
            // of the operation, the new dst is released before rethrowing, so the caller never
            // receives a half-filled image; the other returning wrappers here follow the same
            // pattern.
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);

            try
            {
                AddImage(src1, src2, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        /// <summary>
        /// Adds the two stacks slice by slice into dst, and all three must have the same type. The
        /// loop runs over src1's slices, so src2 and dst need at least as many slices of the same
        /// size.
        /// </summary>
        public void AddImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }

            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;                      

            // Parallel.For
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // Cv.Add works per element, so on U8 slices 200 + 100 saturates to 255, while
                // float slices are not clamped.
                Cv.Add(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });
        }
                
        // Image operation: + ==> Plus (Saturation)
        public IImageData AddSImage(IImageData src, double value)
        {
            IImageData dst = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);

            try
            {
                AddSImage(src, value, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }                

            return dst;
        }

        public void AddSImage(IImageData src, double value, IImageData dst)
        {
            if (src == null)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (src.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src.Type != dst.Type)", "src, dst");;
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            
            
            // The same value is added to every pixel of every slice; on a U8 slice, 30 turns 240
            // into 255 and 10 into 40.
            CvScalar scale = new CvScalar(value);

            // Parallel.For
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {                
                Cv.AddS(o_src.OImage[i], scale, o_dst.OImage[i]);
            });
        }

        // Image operation: - ==> SubInverse (Saturation)
        public IImageData SubImage(IImageData src1, IImageData src2)
        {
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);
                        
            try
            {
                SubImage(src1, src2, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        /// <summary>
        /// Computes src1 minus src2 per element into dst, under the same type and slice rules as
        /// AddImage.
        /// </summary>
        public void SubImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }

            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;            

            // Parallel.For
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // On U8 slices a negative difference saturates at zero, so 50 - 80 gives 0.
                Cv.Sub(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });
        }

        // Image operation: - ==> SubSInverse (Saturation)
        public IImageData SubSImage(IImageData src, double value)
        {
            IImageData dst = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);
            
            try
            {
                SubSImage(src, value, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        public void SubSImage(IImageData src, double value, IImageData dst)
        {
            if (src == null)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (src.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src.Type != dst.Type)", "src, dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;          


            // The value is subtracted from every pixel; on a U8 slice, 30 turns 20 into 0 and 100
            // into 70.
            CvScalar scale = new CvScalar(value);

            // Parallel.For
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {
                // src1 - scalar1 = dst
                Cv.SubS(o_src.OImage[i], scale, o_dst.OImage[i]);
            });
        }

        // Image operation: * ==> Multiply (Saturation)
        public IImageData MulImage(IImageData src1, IImageData src2)
        {
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);

            try
            {
                MulImage(src1, src2, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }


            return dst;
        }

        /// <summary>
        /// Multiplies the two stacks per element into dst, under the same type and slice rules as
        /// AddImage.
        /// </summary>
        public void MulImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }

            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;


            // Parallel.For
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // On U8 slices the product saturates, so 20 * 20 gives 255.
                Cv.Mul(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });
        }

        // Image operation: * ==> Multiply (Saturation)
        public IImageData MulSImage(IImageData src, double value)
        {
            IImageData dst = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);
            
            try
            {
                MulSImage(src, value, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        /// <summary>
        /// Unlike the other in-place operations, this does not compare src and dst types, because
        /// CvtScale writes its result in dst's depth.
        /// </summary>
        public void MulSImage(IImageData src, double value, IImageData dst)
        {
            if (src == null)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;            

            CvScalar scale = new CvScalar(value);

            // Parallel.For
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
            {     
                // CvtScale computes src * value per pixel and saturates for 8-bit output; for
                // example, 200 * 0.5 gives 100 and 120 * 3 gives 255.
                Cv.CvtScale(o_src.OImage[i], o_dst.OImage[i], scale);
            });
        }

        // Image operation: / ==> Devide (Saturation)
        public IImageData DivImage(IImageData src1, IImageData src2)
        {
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);

            try
            {
                DivImage(src1, src2, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;            
        }

        /// <summary>
        /// Divides src1 by src2 per element into dst, under the same type and slice rules as
        /// AddImage.
        /// </summary>
        public void DivImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }

            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;           


            // Parallel.For
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // On U8 slices the quotient is rounded to an integer, so 200 / 3 gives 67.
                Cv.Div(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });
        }

        // Image operation: / ==> Devide (Saturation)
        public IImageData DivSImage(IImageData src, double value)
        {
            IImageData dst = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);
           
            try
            {
                DivSImage(src, value, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }


            return dst;
        }
        
        public void DivSImage(IImageData src, double value, IImageData dst)
        {
            // Zero is rejected here because its reciprocal below would be infinite. The null
            // checks happen later, inside MulSImage.
            if (value == 0.0)
            {
                throw new ArgumentException("Invalid Parameter", "value");
            }

            // Division by value is done as multiplication by its reciprocal; value 4 gives a scale
            // of 0.25, which turns 200 into 50.
            MulSImage(src, (1.0 / value), dst);
        }

        // Image operation: | ==> Or (Saturation)
        public IImageData OrImage(IImageData src1, IImageData src2)
        {
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);

            try
            {
                OrImage(src1, src2, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        /// <summary>
        /// Combines the two stacks with a bitwise OR per element into dst, under the same type and
        /// slice rules as AddImage.
        /// </summary>
        public void OrImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }

            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            
            // Parallel.For
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // The bits are combined, not the numeric values; on U8, 12 | 3 gives 15, and on
                // F32 slices the bits of the float encodings are combined.
                Cv.Or(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });

        }

        // Image operation: & ==> And (Saturation)
        public IImageData AndImage(IImageData src1, IImageData src2)
        {
            IImageData dst = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);

            try
            {
                AndImage(src1, src2, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;

        }

        /// <summary>
        /// Combines the two stacks with a bitwise AND per element into dst, under the same type and
        /// slice rules as AddImage.
        /// </summary>
        public void AndImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }

            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }

            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }

            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;


            // Parallel.For
            ParallelFor(0, o_src1.OImage.Count, numThread, () => isStoping, i =>
            {
                // On U8 slices, 12 & 10 gives 8, and a mask slice of 0 and 255 keeps the other
                // image only where the mask is 255.
                Cv.And(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]);
            });

        }
    }
}
