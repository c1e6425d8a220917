/*
 * Builds frequency-domain filter images, combines filter responses pixel by pixel, and runs
 * spatial filters (local standard deviation, difference of Gaussians, power-law kernel
 * convolution) over F32 image stacks. The Make* methods fill a caller-supplied single-channel F32
 * image in place through raw pointers. They use an unshifted DFT layout in which index i maps to
 * signed frequency i below width/2 and to i - width from there on. The public IImageData filters
 * validate their arguments and then hand per-image work to ParallelFor together with the isStoping
 * check. Their allocating overloads create the output, release it on AbortedException and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
  public partial class ImageProcessor
  {
    /// <summary>
    /// Fits y against x with a least-squares polynomial of the given order and returns the x^1
    /// coefficient, which is the fit's slope at x = 0. Base1 yields the pseudo-inverse (A^T A)^-1
    /// A^T of the Vandermonde matrix, and Base2 multiplies it by y, so B holds order+1 coefficients
    /// with the lowest power first. Example: order 1, x = {0,1,2}, y = {1,3,5} fits y = 1 + 2x and
    /// returns 2. order must be at least 1 for element 1 to exist.
    /// </summary>
    public float CalcFirstIntensityDerivativeByPixel(List<float> x, List<float> y, int order)
    {
      int row = x.Count;
      int col = order + 1;
      CvMat A = CalcFirstIntensityDerivativeByPixelBase1(x, row, col);
      CvMat B = CalcFirstIntensityDerivativeByPixelBase2(A, y, row, col);
      float k = (float)B.ElementAt(1).Val0;
      Cv.ReleaseMat(A);
      Cv.ReleaseMat(B);
      return k;
    }

    /// <summary>
    /// Builds the row-by-col Vandermonde matrix A with A[i,j] = x[i]^j and returns (A^T A)^-1 A^T
    /// as a new col-by-row matrix that the caller must release. A^T A is col-by-col and is singular
    /// unless x has at least col distinct values, so fewer than order+1 distinct points give no
    /// unique fit.
    /// </summary>
    private CvMat CalcFirstIntensityDerivativeByPixelBase1(List<float> x, int row, int col)
    {
      float[] arr = new float[row * col];

      for (int i=0;i<row;i++)
      {
        for (int j=0;j<col;j++)
        {
          int index = j + i * col;
          arr[index] =  (float)(Math.Pow(x[i], j));
        }
      }

      CvMat A = new CvMat(row, col, MatrixType.F32C1, arr);
      CvMat At = Cv.CreateMat(col, row, MatrixType.F32C1);
      Cv.Transpose(A, At);

      CvMat AtA = Cv.CreateMat(col, col, MatrixType.F32C1);
      CvMat InvAtAt = Cv.CreateMat(col, row, MatrixType.F32C1);
      Cv.MatMul(At, A, AtA);
      // Inverts in place, so AtA holds the inverse for the product that follows.
      Cv.Invert(AtA, AtA);
      Cv.MatMul(AtA, At, InvAtAt);

      Cv.ReleaseMat(A);
      Cv.ReleaseMat(At);
      Cv.ReleaseMat(AtA);

      return InvAtAt;
    }

    /// <summary>
    /// Multiplies the pseudo-inverse passed in as A by the y column vector, which gives the
    /// col-by-1 coefficient vector. B is released here, and the returned matrix is the caller's to
    /// release.
    /// </summary>
    private CvMat CalcFirstIntensityDerivativeByPixelBase2(CvMat A, List<float> y, int row, int col)
    {
      float[] arr = new float[row];
      for (int i = 0; i < row; i++)
      {
        arr[i] = y[i];
      }

      CvMat B = new CvMat(row, 1, MatrixType.F32C1, arr);
      CvMat X = new CvMat(col, 1, MatrixType.F32C1, arr);
      Cv.MatMul(A, B, X);
      Cv.ReleaseMat(B);
      return X;
    }

    /// <summary>
    /// Overwrites img with a radial frequency weight; img must be single-channel F32 because each
    /// pixel is written as a 4-byte float. With foward set, the weight is 1/(l2 +
    /// 10^highPassParameter), a regularized inverse of squared frequency; otherwise it is l2
    /// itself. The DC pixel is always 0. Example: highPassParameter -3 at x = 3, y = 4 gives 1/(25
    /// + 0.001), about 0.04.
    /// </summary>
    public unsafe IplImage MakeTIEFilterWaveSpace(IplImage img, double highPassParameter, bool foward)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep = img.WidthStep;
      byte* pImage = img.ImageDataPtr;

      int opx = 0;
      int opy = 0;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          // Maps each DFT index to a signed frequency: for width 8, i = 0..3 gives 0..3 and i =
          // 4..7 gives -4..-1, so zero frequency sits at the top-left pixel.
          int x = i < width / 2 ? i : -(width - i);
          int y = j < height / 2 ? j : -(height - j);
          float l2 = x * x + y * y;
          if (l2 == 0) { *(float*)(pImage + index_y + i * 4) = 0; }
          else if (foward) { *(float*)(pImage + index_y + i * 4) = 1 / (l2 + (float)Math.Pow(10, highPassParameter)); }
          else { *(float*)(pImage + index_y + i * 4) = l2; }
        }
      }
      return img;
    }

    /// <summary>
    /// Fills img with |x| / (x^2 + y^2), a weight that rises with horizontal frequency and falls
    /// with radius. Example: x = 3, y = 4 gives 3/25 = 0.12.
    /// </summary>
    public unsafe IplImage MakeHighPassFilterX(IplImage img, int highPassParameter)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep = img.WidthStep;
      byte* pImage = img.ImageDataPtr;

      int hp = highPassParameter * highPassParameter;
      hp = 1;

      // The loops skip two rows and two columns at each edge, so every pixel with x or y in
      // {-2,-1,0,1} keeps the zero written by Cv.Zero, including the DC pixel.
      int opx = 2;
      int opy = 2;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          int x = i < width / 2 ? i : -(width - i);
          int y = j < height / 2 ? j : -(height - j);
          float l2 = x * x + y * y;
          if (l2 < hp) { continue; }
          *(float*)(pImage + index_y + i * 4) = (float)(Math.Abs(x) / l2);
        }
      }
      return img;
    }

    /// <summary>
    /// Uses the same layout as MakeHighPassFilterX but weights by |y| / (x^2 + y^2). Pixels with l2
    /// below highPassParameter^2 stay zero, and so does the two-pixel border.
    /// </summary>
    public unsafe IplImage MakeHighPassFilterY(IplImage img, int highPassParameter)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep = img.WidthStep;
      byte* pImage = img.ImageDataPtr;

      int hp = highPassParameter * highPassParameter;

      int opx = 2;
      int opy = 2;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          int x = i < width / 2 ? i : -(width - i);
          int y = j < height / 2 ? j : -(height - j);
          float l2 = x * x + y * y;
          if (l2 < hp) { continue; }
          *(float*)(pImage + index_y + i * 4) = (float)(Math.Abs(y) / l2);
        }
      }
      return img;
    }

    /// <summary>
    /// Fills img with 1 / (pi^2 * ((x/(width/2))^2 + (y/(height/2))^2)), an inverse squared
    /// frequency whose signed index is scaled by half the image size. Example: for a 256x256 image
    /// at x = 1, y = 0, the denominator is pi^2/16384, about 0.000602, so the weight is about 1660.
    /// </summary>
    public unsafe IplImage MakeHighPassFilterForDCT(IplImage img, int highPassParameter)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep = img.WidthStep;
      byte* pImage = img.ImageDataPtr;

      int hp = highPassParameter * highPassParameter;

      int opx = 0;
      int opy = 0;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          int x = i < width / 2 ? i : -(width - i);
          int y = j < height / 2 ? j : -(height - j);

          int width2 = width / 2;
          int height2 = height / 2;
 
          float l2 = x * x + y * y;
          float l2_2 = (float)(Math.Pow(Math.PI,2) * (Math.Pow((double)x/(double)width2,2) + Math.Pow((double)y / (double)height2, 2)));
          // Zeroes the DC pixel, any pixel whose squared index radius is below
          // highPassParameter^2, and any pixel above 100000 (radius about 316). A square image
          // reaches that upper cutoff only when its side exceeds about 447 pixels.
          if ((l2 == 0) || (l2 < hp) || (l2 > 100000)) 
          {
            *(float*)(pImage + index_y + i * 4) = 0f;
            continue; 
          }
          *(float*)(pImage + index_y + i * 4) = (float)(1.0f / l2_2);
        }
      }
      return img;
    }

    /// <summary>
    /// Fills img with x / sqrt(x^2 + y^2), the horizontal component of the unit frequency
    /// direction; it lies in [-1, 1] and is odd in x. Example: x = 3, y = 4 gives 0.6. The DC pixel
    /// and every frequency with l2 above highPassParameter^2 are zero, which limits the filter to a
    /// disc of that radius.
    /// </summary>
    public unsafe IplImage MakeOddFrequencyFilterX(IplImage img, int highPassParameter)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep = img.WidthStep;
      byte* pImage = img.ImageDataPtr;

      int hp = highPassParameter * highPassParameter;

      int opx = 0;
      int opy = 0;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          int x = i < width / 2 ? i : -(width - i);
          int y = j < height / 2 ? j : -(height - j);
          float l2 = x * x + y * y;
          if ((l2 == 0) || (l2 > hp)) { *(float*)(pImage + index_y + i * 4) = 0; continue; }
          *(float*)(pImage + index_y + i * 4) = (float)(x / Math.Sqrt(l2));
        }
      }
      return img;
    }

    /// <summary>
    /// Vertical counterpart of MakeOddFrequencyFilterX: y / sqrt(l2) inside the same disc, and zero
    /// at DC and outside it. Example: x = 3, y = 4 gives 0.8.
    /// </summary>
    public unsafe IplImage MakeOddFrequencyFilterY(IplImage img, int highPassParameter)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep = img.WidthStep;
      byte* pImage = img.ImageDataPtr;

      int hp = highPassParameter * highPassParameter;

      int opx = 0;
      int opy = 0;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          int x = i < width / 2 ? i : -(width - i);
          int y = j < height / 2 ? j : -(height - j);
          float l2 = x * x + y * y;
          if ((l2 == 0) || (l2 > hp)) { *(float*)(pImage + index_y + i * 4) = 0; continue; }
          *(float*)(pImage + index_y + i * 4) = (float)(y / Math.Sqrt(l2));
        }
      }
      return img;
    }

    /// <summary>
    /// Writes atan(h2/h1) per pixel into img; the value read from Ib does not affect the result.
    /// The loops follow img's size, so Ib, h1 and h2 must be single-channel F32 and at least that
    /// large. Values lie in [-pi/2, pi/2]: h1 = 0 divides to an infinity and yields ±pi/2, and h1 =
    /// h2 = 0 yields NaN.
    /// </summary>
    public unsafe IplImage CalcLocalPhase(IplImage Ib, IplImage h1, IplImage h2, IplImage img)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep_I = Ib.WidthStep;
      int widthStep_h1 = h1.WidthStep;
      int widthStep_h2 = h2.WidthStep;
      int widthStep = img.WidthStep;
      byte* pIb = Ib.ImageDataPtr;
      byte* pH1 = h1.ImageDataPtr;
      byte* pH2 = h2.ImageDataPtr;
      byte* pImage = img.ImageDataPtr;

      int opx = 0;
      int opy = 0;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y_Ib = widthStep_I * j;
        int index_y_h1 = widthStep_h1 * j;
        int index_y_h2 = widthStep_h2 * j;
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          float I = *(float*)(pIb + index_y_Ib + i * 4);
          float h_1 = *(float*)(pH1 + index_y_h1 + i * 4);
          float h_2 = *(float*)(pH2 + index_y_h2 + i * 4);

          float phase = (float)Math.Atan(h_2 / h_1);
          *(float*)(pImage + index_y + i * 4) = phase;
        }
      }
      return img;
    }

    public unsafe IplImage CalcLocalOrientation(IplImage Ib, IplImage h1, IplImage h2, IplImage img)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep_I = Ib.WidthStep;
      int widthStep_h1 = h1.WidthStep;
      int widthStep_h2 = h2.WidthStep;
      int widthStep = img.WidthStep;
      byte* pIb = Ib.ImageDataPtr;
      byte* pH1 = h1.ImageDataPtr;
      byte* pH2 = h2.ImageDataPtr;
      byte* pImage = img.ImageDataPtr;

      int opx = 0;
      int opy = 0;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y_Ib = widthStep_I * j;
        int index_y_h1 = widthStep_h1 * j;
        int index_y_h2 = widthStep_h2 * j;
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          float I = *(float*)(pIb + index_y_Ib + i * 4);
          float h_1 = *(float*)(pH1 + index_y_h1 + i * 4);
          float h_2 = *(float*)(pH2 + index_y_h2 + i * 4);

          float angle = (float)Math.Atan(Math.Sqrt(Math.Pow(h_1,2) + Math.Pow(h_2,2)) / I);
          *(float*)(pImage + index_y + i * 4) = angle;
        }
      }
      return img;
    }

    /// <summary>
    /// Writes sqrt(I^2 + h1^2 + h2^2) per pixel, the length of the three-component vector, so the
    /// output is never negative. Example: I = 1, h1 = 2, h2 = 2 gives 3.
    /// </summary>
    public unsafe IplImage CalcLocalEnergy(IplImage Ib, IplImage h1, IplImage h2, IplImage img)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      int widthStep_I = Ib.WidthStep;
      int widthStep_h1 = h1.WidthStep;
      int widthStep_h2 = h2.WidthStep;
      int widthStep = img.WidthStep;
      byte* pIb = Ib.ImageDataPtr;
      byte* pH1 = h1.ImageDataPtr;
      byte* pH2 = h2.ImageDataPtr;
      byte* pImage = img.ImageDataPtr;

      int opx = 0;
      int opy = 0;
      for (int j = opy; j < height - opy; j++)
      {
        int index_y_Ib = widthStep_I * j;
        int index_y_h1 = widthStep_h1 * j;
        int index_y_h2 = widthStep_h2 * j;
        int index_y = widthStep * j;
        for (int i = opx; i < width - opx; i++)
        {
          float I = *(float*)(pIb + index_y_Ib + i * 4);
          float h_1 = *(float*)(pH1 + index_y_h1 + i * 4);
          float h_2 = *(float*)(pH2 + index_y_h2 + i * 4);

          float energy = (float)(Math.Sqrt(Math.Pow(I, 2) + Math.Pow(h_1, 2) + Math.Pow(h_2, 2)));
          *(float*)(pImage + index_y + i * 4) = energy;
        }
      }
      return img;

    }

    /// <summary>
    /// Builds two radial filters, 1/r^(alpha+0.25) and 1/r^(alpha-0.25), where r is the signed
    /// frequency radius and the DC pixel is zero. Each filter is scaled to unit sum, and their
    /// difference is written into img. At r = 1 both raw values are 1, but the steeper first filter
    /// has the smaller sum, so it dominates at low frequencies while the second dominates further
    /// out. The overall sum is about 0.
    /// </summary>
    public unsafe IplImage MakMellorBadyFilter(IplImage img, double para_alpha)
    {
      Cv.Zero(img);

      int width = img.Width;
      int height = img.Height;
      IplImage filter1 = Cv.CreateImage(new CvSize(img.Width, img.Height), BitDepth.F32, 1);
      IplImage filter2 = Cv.CreateImage(new CvSize(img.Width, img.Height), BitDepth.F32, 1);
      int widthStep1 = filter1.WidthStep;
      int widthStep2 = filter2.WidthStep;
      byte* pFilter1 = filter1.ImageDataPtr;
      byte* pFilter2 = filter2.ImageDataPtr;

      double alpha = para_alpha;
      double beta = 0.25;
      for (int j = 0; j < height; j++)
      {
        int index_y1 = widthStep1 * j;
        int index_y2 = widthStep2 * j;
        for (int i = 0; i < width; i++)
        {
          int x = i < width / 2 ? i : -(width - i);
          int y = j < height / 2 ? j : -(height - j);
          float l2 = x * x + y * y;
          if (l2 == 0)
          {
            *(float*)(pFilter1 + index_y1 + i * 4) = 0f;
            *(float*)(pFilter2 + index_y2 + i * 4) = 0f;
          }
          else
          {
            *(float*)(pFilter1 + index_y1 + i * 4) = (float)(1.0 / Math.Pow(Math.Sqrt(l2), alpha + beta));
            *(float*)(pFilter2 + index_y2 + i * 4) = (float)(1.0 / Math.Pow(Math.Sqrt(l2), alpha - beta));
          }
        }
      }

      CvScalar sum1 = Cv.Sum(filter1);
      CvScalar sum2 = Cv.Sum(filter2);
      Cv.Scale(filter1, filter1, 1.0 / sum1.Val0);
      Cv.Scale(filter2, filter2, 1.0 / sum2.Val0);
      // img receives filter1 - filter2. The two temporaries are released here, so img is the only
      // image left.
      Cv.Sub(filter1, filter2, img);
      Cv.ReleaseImage(filter2);
      Cv.ReleaseImage(filter1);
      return img;
    }

    /// <summary>
    /// Takes the difference of the first two images in src1, which must be an OcvImageData holding
    /// at least two images. It blurs that difference with Gaussians of aperture 3 and 11 and
    /// subtracts the narrow blur from the wide one, keeping structure between the two scales. The
    /// result is saved through SaveDebugImage.
    /// </summary>
    public void Diff(IImageData src1, string fileName)
    {
      OcvImageData iImage = src1 as OcvImageData;
      var diff_image = iImage.OImage[0] - iImage.OImage[1];

      var ipl_small = new IplImage(new CvSize(diff_image.Width, diff_image.Height), BitDepth.F32, 1);
      var ipl_large = new IplImage(new CvSize(diff_image.Width, diff_image.Height), BitDepth.F32, 1);

      Cv.Smooth(diff_image, ipl_small, SmoothType.Gaussian, 3);
      Cv.Smooth(diff_image, ipl_large, SmoothType.Gaussian, 11);

      var ipl_tmp = ipl_large - ipl_small;

      SaveDebugImage(ipl_tmp, fileName);
      Cv.ReleaseImage(ipl_tmp);
    }



    /// <summary>
    /// Copies img into the top-left of a new F32 image whose sides come from GetOptimalDCTSize,
    /// then runs a forward DCT on it in place. Cv.Zero keeps the padding at zero, because nothing
    /// else clears the new image. The caller owns the returned image. Example: a 101x50 input gives
    /// a 108x50 result.
    /// </summary>
    public static IplImage dct(IplImage img)
    {
      int opt_h = GetOptimalDCTSize(img.Height);
      IplImage ipl2 = Cv.CreateImage(new CvSize(GetOptimalDCTSize(img.Width), opt_h), BitDepth.F32, 1);
      Cv.Zero(ipl2);

      CvMat subRect2;
      Cv.GetSubRect(ipl2, out subRect2, new CvRect(0, 0, img.Width, img.Height));
      Cv.Copy(img, subRect2);
      Cv.DCT(ipl2, ipl2, DCTFlag.Forward);
      return ipl2;
    }
    /// <summary>
    /// Runs an inverse DCT into a new image of the optimal padded size. GetOptimalDCTSize returns
    /// the same value for a size it produced, so a dct result comes back at the padded size rather
    /// than cropped to the original. img must therefore already have the padded size that the
    /// output gets.
    /// </summary>
    public static IplImage idct(IplImage img)
    {
      int opt_h = GetOptimalDCTSize(img.Height);
      IplImage ipl2 = Cv.CreateImage(new CvSize(GetOptimalDCTSize(img.Width), opt_h), BitDepth.F32, 1);

      Cv.DCT(img, ipl2, DCTFlag.Inverse);
      return ipl2;
    }

    /// <summary>
    /// Returns an even size of at least n: it halves n rounding up, takes OpenCV's optimal DFT size
    /// for that half, and doubles it. Example: n = 101 gives 51, then 54, then 108, and 108 maps to
    /// itself.
    /// </summary>
    public static int GetOptimalDCTSize(int n)
    {
      return 2 * Cv.GetOptimalDFTSize((n + 1) / 2);
    }

    /// <summary>
    /// Writes the image to a TEST folder on the current user's desktop under the given file name.
    /// </summary>
    public static void SaveDebugImage(IplImage iplImage, string fileName)
    {
      string DesktopPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
      string path = System.IO.Path.Combine(DesktopPath, "TEST", fileName);

      OcvImageDataIO.SaveOffloatImage(path, iplImage);
    }

    /// <summary>
    /// Checks that src and dst are F32 and that maskSize is odd and in 3..1001, then runs
    /// VarianceFilter_Main for each image index through ParallelFor. Both arguments must be
    /// OcvImageData, and dst needs at least as many images as src, with matching sizes.
    /// </summary>
    public void VarianceFilter(IImageData src, int maskSize, IImageData dst)
    {
      if (src == null || src.Type != ImageType.F32) { throw new ArgumentException("Invalid Parameter", "src"); }
      if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001) { throw new ArgumentException("Invalid Parameter", "maskSize"); }
      if (dst == null || dst.Type != ImageType.F32) { throw new ArgumentException("Invalid Parameter", "dst"); }

      var o_src = src as OcvImageData;
      var o_dst = dst as OcvImageData;

      ParallelFor(0, o_src.OImage.Count, numThread, delegate() { return isStoping; }, delegate(int i)
      {
        VarianceFilter_Main(o_src.OImage[i], maskSize, o_dst.OImage[i]);
      });
    }
    /// <summary>
    /// Allocates an F32 output shaped like src and fills it. If the run is aborted, the output is
    /// released before the exception is rethrown.
    /// </summary>
    public IImageData VarianceFilter(IImageData src, int maskSize)
    {
      IImageData dst;
      dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);

      try
      {
        VarianceFilter(src, maskSize, dst);
      }
      catch (AbortedException e)
      {
        ReleaseIImageData(dst);
        throw e;
      }

      return dst;
    }
    /// <summary>
    /// Computes the local standard deviation over a maskSize square. It convolves src and src^2
    /// with the box kernel to get the local mean and the mean of squares, then takes sqrt((E[x^2] -
    /// mean^2) * count/(count-1)) per pixel. Example: a 3x3 window of eight 0s and one 9 gives mean
    /// 1, E[x^2] 9, variance 8 * 9/8 = 9 and output 3. Every image is addressed with src's
    /// WidthStep.
    /// </summary>
    private unsafe void VarianceFilter_Main(IplImage src, int maskSize, IplImage dst)
    {
      int width = src.Width;
      int height = src.Height;
      int widthStep = src.WidthStep;

      IplImage mean_img = Cv.CreateImage(new CvSize(width, height), BitDepth.F32, 1);

      int count = 0;
      CvMat kernel = CreateMeanKernelRect(maskSize, out count);

      ConvolutionImage_Main(src, kernel, mean_img);

      IplImage mean_img2 = Cv.CreateImage(new CvSize(width, height), BitDepth.F32, 1);

      Cv.Mul(src, src, mean_img2);
      IplImage variance_img = Cv.CreateImage(new CvSize(width, height), BitDepth.F32, 1);
      ConvolutionImage_Main(mean_img2, kernel, variance_img);
      Cv.ReleaseImage(mean_img2);
      kernel.Dispose();

      // Together with count in the loop, this gives the count/(count-1) sample correction. The
      // zero guard matters only for a one-element mask, which the maskSize check rules out.
      float coeff = (count - 1) == 0 ? 0 : 1.0f / (count - 1);
      byte* pMeanData = variance_img.ImageDataPtr;
      byte* pMean = mean_img.ImageDataPtr;
      byte* pDataDst = dst.ImageDataPtr;
      for (int j = 0; j < height; j++)
      {
        int index_y = widthStep * j;
        for (int i = 0; i < width; i++)
        {
          float mean = *(float*)(pMeanData + index_y + i * 4);
          float mu = *(float*)(pMean + index_y + i * 4);
          float vari = (mean - mu * mu) * count * coeff;
          if (vari < 0) vari = 0; // VS2008では精度不足で稀に負の値になる場合がある。VS2017では再現しない。
          float f32_dst = (float)Math.Sqrt(vari);
          *(float*)(pDataDst + index_y + i * 4) = f32_dst;
        }
      }
      Cv.ReleaseImage(mean_img);
      Cv.ReleaseImage(variance_img);
    }

    /// <summary>
    /// Builds a disc of ones where x^2 + y^2 is strictly below (maskSize/2)^2, counts the ones and
    /// passes that count to DivideKernel. The strict test drops points lying on the radius:
    /// maskSize 5 keeps the centre 3x3 block (count 9), and maskSize 3 keeps only the centre (count
    /// 1).
    /// </summary>
    private CvMat CreateMeanKernel(int maskSize, out int count)
    {
      var kernel = new CvMat(maskSize, maskSize, MatrixType.F32C1);
      kernel.SetZero();

      int mask_r = maskSize / 2;
      int mask_rr = mask_r * mask_r;

      count = 0;
      // 円のマスク
      for (int i = 0; i < maskSize; i++)
      {
        int y = i - mask_r;
        for (int j = 0; j < maskSize; j++)
        {
          int x = j - mask_r;
          if (x * x + y * y < mask_rr) { kernel[i, j] = 1.0; count++; }
        }
      }
      DivideKernel(kernel, maskSize, maskSize, count);
      return kernel;
    }

    /// <summary>
    /// Builds a square box mask: every entry is 1 and count is maskSize^2 (49 for maskSize 7)
    /// before DivideKernel scales it.
    /// </summary>
    private CvMat CreateMeanKernelRect(int maskSize, out int count)
    {
      var kernel = new CvMat(maskSize, maskSize, MatrixType.F32C1);
      kernel.SetZero();

      int mask_r = maskSize / 2;
      int mask_rr = mask_r * mask_r;

      for (int i = 0; i < maskSize; i++)
      {
        for (int j = 0; j < maskSize; j++)
        {
          kernel[i, j] = 1.0f;
        }
      }
      count = maskSize * maskSize;
      DivideKernel(kernel, maskSize, maskSize, count);
      return kernel;
    }

    /// <summary>
    /// Splits a two-channel DFT into real and imaginary planes and zeroes every bin whose signed
    /// frequency radius exceeds maskSize. It merges the planes into a new F32C2 matrix that the
    /// caller must release, leaving dftImage unchanged. Bins exactly on the radius are kept:
    /// maskSize 2 keeps (2,0) but drops (2,1).
    /// </summary>
    private unsafe CvMat LowPassImage(CvMat dftImage, double maskSize)
    {
      var lowReal = Cv.CreateImage(new CvSize(dftImage.Width, dftImage.Height), BitDepth.F32, 1);
      var lowImaginary = Cv.CreateImage(new CvSize(dftImage.Width, dftImage.Height), BitDepth.F32, 1);

      Cv.Split(dftImage, lowReal, lowImaginary, null, null);

      int width = lowReal.Width;
      int height = lowReal.Height;
      int widthStep = lowReal.WidthStep;
      byte* pDataReal = lowReal.ImageDataPtr;
      byte* pDataImaginary = lowImaginary.ImageDataPtr;

      double maskSize2 = maskSize * maskSize;
      for (int j = 0; j < height; j++)
      {
        int index_y = widthStep * j;
        for (int i = 0; i < width; i++)
        {
          float x = i < width / 2 ? i : -(width - i);
          float y = j < height / 2 ? j : -(height - j);
          if (x * x + y * y > maskSize2) { *(float*)(pDataReal + index_y + i * 4) = 0; *(float*)(pDataImaginary + index_y + i * 4) = 0; }
        }
      }

      var o_dst = Cv.CreateMat(dftImage.Height, dftImage.Width, MatrixType.F32C2);
      Cv.Merge(lowReal, lowImaginary, null, null, o_dst);

      Cv.ReleaseImage(lowReal);
      Cv.ReleaseImage(lowImaginary);
      

      return o_dst;
    }

    /// <summary>
    /// Checks that maskSize is odd and in 3..501 and that k is at least 1. It then blurs the whole
    /// stack at maskSize and at a second odd size near maskSize*k, and passes the wider blur
    /// followed by the narrower one to SubImage, which writes dst. ParallelFor runs a single
    /// iteration here.
    /// </summary>
    public void DoGFilter(IImageData src, int maskSize, double k, IImageData dst)
    {
      if (src == null || src.Type != ImageType.F32) { throw new ArgumentException("Invalid Parameter", "src"); }
      if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 501) { throw new ArgumentException("Invalid Parameter", "maskSize"); }
      if (k < 1) { throw new ArgumentException("Invalid Parameter", "k"); }
      if (dst == null || dst.Type != ImageType.F32) { throw new ArgumentException("Invalid Parameter", "dst"); }

      ParallelFor(0, 1, numThread, delegate() { return isStoping; }, delegate(int i)
      {
        var src_tmp = Gaussian(src, maskSize);
        // Rounds maskSize*k down to an odd size: maskSize 5 with k 1.6 gives 4*2+1 = 9, and k 1
        // gives 5, the same as the first blur. Because k is at least 1, this size is never smaller
        // than maskSize.
        int maskSize2 = (int)(maskSize * k / 2) * 2 + 1;

        var img2 = Gaussian(src, maskSize2);
        SubImage(img2, src_tmp, dst);
        src_tmp.Dispose();
        img2.Dispose();

      });
    }
    /// <summary>
    /// Allocates an F32 output shaped like src and runs DoGFilter into it. If the run is aborted,
    /// the output is released before the exception is rethrown.
    /// </summary>
    public IImageData DoGFilter(IImageData src, int maskSize, double k)
    {
      IImageData dst;
      dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);

      try
      {
        DoGFilter(src, maskSize, k, dst);
      }
      catch (AbortedException e)
      {
        ReleaseIImageData(dst);
        throw e;
      }
      return dst;
    }

    /// <summary>
    /// Requires F32 images and alpfa &gt;= beta &gt; 0, then convolves each image with an
    /// image-sized kernel through MellorBradyFilter_Main inside ParallelFor.
    /// </summary>
    public void MellorBradyFilter(IImageData src, double alpfa, double beta, IImageData dst)
    {
      if (src == null || src.Type != ImageType.F32) { throw new ArgumentException("Invalid Parameter", "src"); }
      if (alpfa < beta || alpfa <= 0 || beta <= 0) { throw new ArgumentException("Invalid Parameter", "alpfa and beta"); }
      if (dst == null || dst.Type != ImageType.F32) { throw new ArgumentException("Invalid Parameter", "dst"); }

      var src_tmp = src as OcvImageData;
      var dst_tmp = dst as OcvImageData;

      ParallelFor(0, src_tmp.OImage.Count, numThread, delegate() { return isStoping; }, delegate(int i)
      {
        MellorBradyFilter_Main(src_tmp.OImage[i], alpfa, beta, dst_tmp.OImage[i]);
      });


    }
    /// <summary>
    /// Allocates an F32 output shaped like src, runs MellorBradyFilter into it, and releases it
    /// before rethrowing on AbortedException.
    /// </summary>
    public IImageData MellorBradyFilter(IImageData src, double alpfa, double beta)
    {
      IImageData dst;
      dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);

      try
      {
        MellorBradyFilter(src, alpfa, beta, dst);
      }
      catch (AbortedException e)
      {
        ReleaseIImageData(dst);
        throw e;
      }
      return dst;
    }
    /// <summary>
    /// Sizes the kernel to the image, forced odd so that it has a centre: a width of 640 gives 641,
    /// and 641 stays 641. Each call builds and disposes its own kernel.
    /// </summary>
    private void MellorBradyFilter_Main(IplImage src, double alpfa, double beta, IplImage dst)
    {
      int width = src.Width;
      int height = src.Height;
      int widthStep = src.WidthStep;

      var kernel = CreateMellorBradyKernel(width / 2 * 2 + 1, height / 2 * 2 + 1, alpfa, beta);

      ConvolutionImage_Main(src, kernel, dst);

      kernel.Dispose();

    }
    /// <summary>
    /// Builds two radial kernels with weights 1/r^alpha1 and 1/r^alpha2 and a zero centre, scales
    /// each by its own sum through DivideKernel, and returns their difference as a new matrix. At r
    /// = 1 both raw weights are 1, but the steeper kernel has the smaller sum. The difference is
    /// therefore positive next to the centre and turns negative further out.
    /// </summary>
    private CvMat CreateMellorBradyKernel(int maskSizeX, int maskSizeY, double alpha, double beta)
    {
      var kernel1 = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
      var kernel2 = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
      kernel1.SetZero();
      kernel2.SetZero();

      int mask = 1;

      int mask_x = maskSizeX / 2;
      int mask_y = maskSizeY / 2;

      // mask is fixed at 1, so the exponents are alpha + 2*beta and alpha + beta. The
      // zero-exponent branches below are reached only by inputs that MellorBradyFilter's checks
      // reject.
      double alpha1 = alpha + beta * (mask + 1);
      double alpha2 = alpha + beta * mask;

      float sum1 = 0;
      float sum2 = 0;

      for (int i = 0; i < maskSizeY; i++)
      {
        int y = i - mask_y;
        for (int j = 0; j < maskSizeX; j++)
        {
          int x = j - mask_x;

          float n1 = 0;
          float n2 = 0;
          if (x != 0 || y != 0)
          {
            double r = Math.Sqrt(x * x + y * y);

            n1 = alpha1 == 0 ? 1 : (float)(1.0 / Math.Pow(r, alpha1));
            n2 = alpha2 == 0 ? 1 : (float)(1.0 / Math.Pow(r, alpha2));
          }

          kernel1[i, j] = n1;
          kernel2[i, j] = n2;
          sum1 += n1;
          sum2 += n2;
        }
      }
      DivideKernel(kernel1, maskSizeX, maskSizeY, sum1);
      DivideKernel(kernel2, maskSizeX, maskSizeY, sum2);

      var kernel3 = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
      kernel3.SetZero();

      for (int i = 0; i < maskSizeY; i++)
      {
        for (int j = 0; j < maskSizeX; j++)
        {
          kernel3[i, j] = kernel1[i, j] - kernel2[i, j];
        }
      }
      kernel1.Dispose();
      kernel2.Dispose();

      return kernel3;
    }
    /// <summary>
    /// Applies the same argument checks as MellorBradyFilter, then runs LocalPhaseFilter_Main on
    /// each source and destination image through ParallelFor.
    /// </summary>
    public void LocalPhaseFilter(IImageData src, double alpfa, double beta, IImageData dst)
    {
      if (src == null || src.Type != ImageType.F32) { throw new ArgumentException("Invalid Parameter", "src"); }
      if (alpfa < beta || alpfa <= 0 || beta <= 0) { throw new ArgumentException("Invalid Parameter", "alpfa and beta"); }
      if (dst == null || dst.Type != ImageType.F32) { throw new ArgumentException("Invalid Parameter", "dst"); }

      OcvImageData o_src = src as OcvImageData;
      OcvImageData o_dst = dst as OcvImageData;

      ParallelFor(0, o_src.OImage.Count, numThread, delegate() { return isStoping; }, delegate(int i)
      {
        LocalPhaseFilter_Main(o_src.OImage[i], alpfa, beta, o_dst.OImage[i]);
      });
    }

    /// <summary>
    /// Allocates an F32 output shaped like src, runs LocalPhaseFilter into it, and releases it
    /// before rethrowing on AbortedException.
    /// </summary>
    public IImageData LocalPhaseFilter(IImageData src, double alpfa, double beta)
    {
      IImageData dst;
      dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);

      try
      {
        LocalPhaseFilter(src, alpfa, beta, dst);
      }
      catch (AbortedException e)
      {
        ReleaseIImageData(dst);
        throw e;
      }
      return dst;
    }
  }
}
