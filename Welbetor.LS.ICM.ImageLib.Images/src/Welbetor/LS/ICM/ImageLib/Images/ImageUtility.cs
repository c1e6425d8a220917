/*
 * Builds image file and folder names from index numbers, parses the channel number back out of
 * such a name, and works on YCVImage pixel arrays. It can shrink an image by sampling, tile
 * equal-size images onto one canvas, and rescale an image through a WPF TransformedBitmap with
 * clamping back to 16-bit values. It also maps TIFF compression codes and a predictor to a
 * TiffCompressOption. ImageIndex combines the folder and file names from here into relative paths.
 */
namespace Welbetor.LS.ICM.ImageLib.Images;
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

public static class ImageUtility
{
	public const string ImageFolderName = "Image";

	public const string ProjectionFolderName = "Projection";

	/// <summary>
	/// E.g. w=3, f=1, t=1, z=0, c=2 with "SUM" gives "W0003F0001T0001ZSUMC2.tif"; z 0 without it
	/// gives "Z000". c has no padding, so 12 gives "C12".
	/// </summary>
	private static string CreateCVFileName(int w, int f, int t, int z, int c, string projectionStr)
    {
		string zstr = z == 0 && projectionStr != null ? projectionStr : z.ToString("000");
		return "W" + w.ToString("0000") + "F" + f.ToString("0000") + "T" + t.ToString("0000") + "Z" + zstr + "C" + c.ToString("0") + ".tif";
	}

	/// <summary>
	/// Only isSum changes the name, so a MIP image has the same name as the plain image and differs
	/// only by its Projection folder.
	/// </summary>
	public static string CreateCVFileName(int w, int f, int t, int z, int c, bool isMip, bool isSum)
	{
		string projectionStr = isSum ? "SUM" : null;
		return CreateCVFileName(w, f, t, z, c, projectionStr);
	}

	/// <summary>
	/// Uses WellNumber for the W part and passes F, T, Z and C through unchanged.
	/// </summary>
	public static string GetFileName(this ImageDescription description)
	{
		string projectionStr = description.Sum ? "SUM" : null;
		return CreateCVFileName(description.WellNumber, description.F, description.T, description.Z, description.C, projectionStr);
	}

	public static string CreateCVFolderName(ImageDescription description, EFolderDividingMethod folderDividingMethod)
    {
		bool isProjection = (description.Mip || description.Sum);
		return CreateCVFolderName(description.WellNumber, description.F, description.T, description.Z, description.C, isProjection, folderDividingMethod);
	}

	/// <summary>
	/// Projection images all go in one flat Projection folder. Otherwise, e.g. ByField with f=7
	/// gives Image/Field0007, and any other method gives Image.
	/// </summary>
	public static string CreateCVFolderName(int w, int f, int t, int z, int c, bool isProjection, EFolderDividingMethod folderDividingMethod)
	{
		string folder = "";
		if (isProjection == true)
		{
			folder = ProjectionFolderName;
		}
		else
		{
			switch (folderDividingMethod)
			{
				case EFolderDividingMethod.ByField:
					folder = "Field" + f.ToString("0000");
					folder = Path.Combine(ImageFolderName, folder);
					break;
				case EFolderDividingMethod.ByWell:
					folder = "Well" + w.ToString("0000");
					folder = Path.Combine(ImageFolderName, folder);
					break;
				case EFolderDividingMethod.ByTimePoint:
					folder = "TimePoint" + t.ToString("0000");
					folder = Path.Combine(ImageFolderName, folder);
					break;
				default:
					folder = ImageFolderName;
					break;
			}
		}

		return folder;
	}

	/// <summary>
	/// Takes the text after the last 'C' and removes ".tif": "W0001F0001T0001Z001C3.tif" gives 3.
	/// With no 'C' the whole string remains and int.Parse throws.
	/// </summary>
	public static int GetChannelNumber(string path)
    {
		int startIndex = path.LastIndexOf('C');
		path = path.Remove(0, startIndex + 1);
		path = path.Replace(".tif", "");
		return int.Parse(path);
	}

    public static YCVImage GetSmallSizeYCVImage(this YCVImage img, int sizeX, int sizeY)
    {
        // Each output pixel (x, y) reads source pixel (int)(x*stepX) in row (int)(y*stepY); e.g.
        // 1000 px to 300 px maps x=299 to column 996.
        YCVImage resultImg = new YCVImage(sizeX, sizeY);
        int originalSizeX = img.Width;
        int originalSizeY = img.Height;
        // Division is done in double, so 1000 px to 300 gives a step of 3.33, not 3.
        double convSampleSizeX = (double)originalSizeX / sizeX;
        double convSampleSizeY = (double)originalSizeY / sizeY;

        int resultCnt = 0;
        for (int y = 0; y < sizeY; y++)
		{
            for (int x = 0; x < sizeX; x++)
            {
                // Nearest-neighbour sampling with no averaging; the y term is truncated to a whole row.
                resultImg.data[resultCnt] = img.data[(int)(x * convSampleSizeX) + (int)(y * convSampleSizeY) * originalSizeX];
                resultCnt++;
            }
        }
        resultImg.Description = img.Description;
        return resultImg;
    }

    /// <summary>
    /// Tiles are placed at 1-based grid positions indexX[z], indexY[z], each tile using the first
    /// image's size. The canvas is the max index times that size, so two 512x512 tiles at X 1 and 2
    /// and Y 1 give a 1024x512 image.
    /// </summary>
    public static YCVImage GetJointedYCVImage(this List<YCVImage> listYCVImage, List<int> indexX, List<int> indexY)
    {
        int scanCnt = 0;
        int ycvSizeX = listYCVImage.First().Width;
        int ycvSizeY = listYCVImage.First().Height;
        int minX = indexX.Min();
        int minY = indexY.Min();

        YCVImage resultImg = new YCVImage(indexX.Max() * ycvSizeX, indexY.Max() * ycvSizeY);
        for (int z = 0; z < listYCVImage.Count; z++)
        {
            for (int y = 0; y < ycvSizeY; y++)
            {
                // Start of row y of tile z on the canvas: full canvas rows above it plus the
                // tile's X offset. E.g. tile at (2,1), y=3, width 1024: 3*1024+512.
                scanCnt = (indexY[z] - 1) * ycvSizeY * (resultImg.Width) + y * (resultImg.Width) + (indexX[z] - 1) * ycvSizeX;
                for (int x = 0; x < ycvSizeX; x++)
                {
                    resultImg.data[scanCnt] = listYCVImage[z].data[x + y * ycvSizeX];
                    scanCnt++;
                }
            }
        }
        resultImg.Description = listYCVImage.First().Description;
        return resultImg;
    }

    /// <summary>
    /// resize image.
    /// </summary>
    /// <param name="source">image.</param>
    /// <param name="rate">resize rate.</param>
    /// <returns>image resized by bilinear method.</returns>
    public static YCVImage Transform(YCVImage source, double rate)
    {
        // Returns the same instance, not a copy, so changes to the result also change the source.
        if (rate == 1)
        {
            // not resized.
            return source;
        }

		// The clone keeps the source's other members; only the size and pixel data are replaced
		// below.
		YCVImage destination = source.Clone() as YCVImage;

        float[] floatData = new float[source.Width * source.Height];
        for (int i = 0; i < floatData.Length; i++)
        {
            floatData[i] = (float)source.data[i];
        }

        // BitmapSourceをfloat配列を使用して初期化
        int stride = (source.Width * (int)System.Windows.Media.PixelFormats.Gray32Float.BitsPerPixel + 7) / 8; // 8ビットでアlignment
        var scaleSource = BitmapSource.Create(source.Width, source.Height, YCVImage.Dpi, YCVImage.Dpi, System.Windows.Media.PixelFormats.Gray32Float, null, floatData, stride);

        var scale = new System.Windows.Media.ScaleTransform(rate, rate);
        var resizeImage = new TransformedBitmap(scaleSource, scale);
        destination.Width = resizeImage.PixelWidth;
        destination.Height = resizeImage.PixelHeight;
        Array.Clear(destination.data, 0, destination.data.Length);
        Array.Resize(ref destination.data, destination.Width * destination.Height);

        var src_array = new float[destination.Width * destination.Height];
        resizeImage.CopyPixels(src_array, Stride.ConvertTo(resizeImage), 0);

        // Float32 → UInt16 へのキャスト処理
        for (int i = 0; i < destination.data.Length; i++)
        {
            double data = src_array[i];

            // Out-of-range values are clamped to 0..65535. Convert.ToUInt16 rounds to the nearest
            // integer, with ties to even: 1.5 gives 2 and 2.5 gives 2.
            if (data < 0)
            {
                data = 0;
            }
            else if (data > 65535)
            {
                data = 65535;
            }
            destination.data[i] = Convert.ToUInt16(data);
        }

        return destination;
    }

	/// <summary>
	/// Keys are TIFF Compression tag values; any other code becomes None.
	/// </summary>
	private static Dictionary<int, TiffCompressOption> tiffCompressValueDic = new Dictionary<int, TiffCompressOption>()
	{
		{ 1, TiffCompressOption.None },
		{ 5, TiffCompressOption.Lzw },
		{ 8, TiffCompressOption.Zip },
	};

	public const int TiffCompressOptionLzw2 = 7;

	/// <summary>
	/// E.g. (5, 2) returns the value 7 cast to TiffCompressOption, (5, 1) returns Lzw and (3, any)
	/// returns None.
	/// </summary>
	public static TiffCompressOption ConvertTiffCompressOption(int imageCompress, int predictor)
    {
        TiffCompressOption value = 
			tiffCompressValueDic.ContainsKey(imageCompress) ?
			tiffCompressValueDic[imageCompress] :
			TiffCompressOption.None;

        if (value == TiffCompressOption.Lzw && predictor == 2)
        {
            value = (TiffCompressOption)TiffCompressOptionLzw2;
        }

		return value;
	}
}
