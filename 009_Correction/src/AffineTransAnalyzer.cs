using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Correction
{
  public class AffineTransAnalyzer
  {
    public int defaultBlockCount = 10;
    public double gridRatio = 0.0015;
    public double TrianglebottomLength = 0.1;
    public double circleRatio = 0.0015;
    private ImageAffineConvertor affineConvertor = new ImageAffineConvertor();
    public static string Version;
    public static string txtSuffix;
    public static string originalBasedSuffix;
    public static string originalTargetSuffix;
    public static string resultTargetSuffix;
    public static string originalMAPSuffix;
    public static string resultMAPSuffix;
    public static double pixelMinValue;

    static AffineTransAnalyzer()
    {
      AffineTransAnalyzer.Version = "2.0.0";
      AffineTransAnalyzer.txtSuffix = ".txt";
      AffineTransAnalyzer.originalBasedSuffix = "_originalbased.tif";
      AffineTransAnalyzer.originalTargetSuffix = "_originaltarget.tif";
      AffineTransAnalyzer.resultTargetSuffix = "_resulttarget.tif";
      AffineTransAnalyzer.originalMAPSuffix = "_originalMAP.png";
      AffineTransAnalyzer.resultMAPSuffix = "_resultMAP.png";
      // This value is the lower bound passed to thresholding. It is also the start value of the
      // maximum buffer, so real pixels above it always replace it.
      AffineTransAnalyzer.pixelMinValue = -100.0;
    }

    public AffineParameterReport Analyze(AffineTransParameter param)
    {
      AffineParameterReport affineParameterReport = new AffineParameterReport();
      affineParameterReport.Parameter = param;
      affineParameterReport.AnalysisBeginTime = DateTime.Now;
      try
      {
        this.FileAndFolderCheck(param.MainImagePathList, param.MainImageDarkPath, param.MainImageShadingPath, param.SubImagePathList, param.SubImageDarkPath, param.SubImageShadingPath);
      }
      catch (Exception ex)
      {
        affineParameterReport.Exception = ex;
        return affineParameterReport;
      }
      ImageData imageData1 = new ImageData(param.MainImageDarkPath);
      ImageData imageData2 = new ImageData(param.MainImageShadingPath);
      // When the target uses the same dark or shading file as the reference, the loaded data is
      // shared instead of being read a second time.
      ImageData imageData3 = !(param.MainImageDarkPath == param.SubImageDarkPath) ? new ImageData(param.SubImageDarkPath) : imageData1;
      ImageData imageData4 = !(param.MainImageShadingPath == param.SubImageShadingPath) ? new ImageData(param.SubImageShadingPath) : imageData2;
      // All four dark and shading images must share one size, because every target image is
      // corrected pixel by pixel against them. Their width and height become the report's image
      // size.
      if (imageData1.Width != imageData2.Width || imageData1.Width != imageData3.Width || (imageData1.Width != imageData4.Width || imageData1.Height != imageData2.Height) || (imageData1.Height != imageData3.Height || imageData1.Height != imageData4.Height))
      {
        affineParameterReport.Exception = (Exception) new AffineTransAnalyzer.AffineTransAnalyzerException("Correct image data size mismatch.");
        return affineParameterReport;
      }
      affineParameterReport.ImageWidth = imageData1.Width;
      affineParameterReport.ImageHeight = imageData1.Height;
      try
      {
        CalculationImageBuffer buf = new CalculationImageBuffer();
        // Only as many image pairs are processed as the shorter of the two path lists holds. Extra
        // entries in the longer list are ignored.
        int num1 = param.MainImagePathList.Count <= param.SubImagePathList.Count ? param.MainImagePathList.Count : param.SubImagePathList.Count;
        for (int index1 = 0; index1 < num1; ++index1)
        {
          // A null entry in either list skips that index. FileAndFolderCheck lets null paths
          // through for the same reason.
          if (param.MainImagePathList[index1] != null && param.SubImagePathList[index1] != null)
          {
            LabelImageSet labelImageSet = new LabelImageSet();
            // One buffer is reused for both images. The reference result must be extracted before
            // the target image is read over it.
            buf.Read(param.MainImagePathList[index1]);
            if (!buf.CorrectDarkAndShading(imageData1.Pixels, imageData2.Pixels, param.ShadingDivValue))
              throw new AffineTransAnalyzer.AffineTransAnalyzerException("Image and correct image data size mismatch.");
            labelImageSet.MainImageInfo = this.GetLabelImageCenterPoint(param.MainImagePathList[index1], buf, param.MorphologyPixel, param.MaxIntensity, param.ThresholdMode);
            buf.Read(param.SubImagePathList[index1]);
            if (!buf.CorrectDarkAndShading(imageData3.Pixels, imageData4.Pixels, param.ShadingDivValue))
              throw new AffineTransAnalyzer.AffineTransAnalyzerException("Image and correct image data size mismatch.");
            labelImageSet.SubImageInfo = this.GetLabelImageCenterPoint(param.SubImagePathList[index1], buf, param.MorphologyPixel, param.MaxIntensity, param.ThresholdMode);
            affineParameterReport.LabelImageSetList.Add(labelImageSet);
            // Each image set holds full-size buffers, so memory is reclaimed before the next set
            // is loaded.
            GC.Collect();
          }
        }
        // Area outliers are removed using statistics pooled over all sets, and this happens before
        // pairing. Pairs therefore only form between blobs of typical size.
        this.RemoveOutOfRangeAreaItem(ref affineParameterReport, param.AreaThresholdMaxLoop, param.AreaThresholdEndRatio, param.SelectAreaSigma);
        if (affineParameterReport.Parameter.Algorithm == AffineAlgorithm.v1)
        {
          this.CreatePairV1(ref affineParameterReport, param.PairDistancePixel);
          this.CalculateAffineParameter(affineParameterReport, new Func<List<PairInfo>, double[,]>(this.CalcAffineParameterCenter));
        }
        else
        {
          this.CreatePairV2(ref affineParameterReport, param.PairDistancePixel, param.PairAreaMinRatio, param.PairAreaMaxRatio);
          this.CalculateAffineParameter(affineParameterReport, new Func<List<PairInfo>, double[,]>(this.CalcAffineParameterCenterAndMinRect));
        }
        // CalculateAffineParameter records failures in the report instead of throwing. Report
        // statistics are only computed when a matrix exists.
        if (affineParameterReport.Exception == null)
          this.CalculateReportInfo(ref affineParameterReport);
      }
      catch (Exception ex)
      {
        affineParameterReport.Exception = ex;
      }
      // The end time is set on both success and caught failure. The early returns above leave it
      // unset.
      affineParameterReport.AnalysisEndTime = DateTime.Now;
      return affineParameterReport;
    }

    public void WriteResult(AffineParameterReport report)
    {
      string workFolder = report.Parameter.WorkFolder;
      string filePrefix = report.Parameter.FilePrefix;
      AffineTransParameter parameter = report.Parameter;
      if (!Directory.Exists(workFolder))
        Directory.CreateDirectory(workFolder);
      // Each output below is written in its own try block, so one failed file does not stop the
      // others.
      try
      {
        AffineParameterReporter parameterReporter = new AffineParameterReporter();
        parameterReporter.WriteReportFile(workFolder, filePrefix + AffineTransAnalyzer.txtSuffix, report);
      }
      catch
      {
      }
      bool flag = true;
      try
      {
        this.FileAndFolderCheck(parameter.MainImagePathList, parameter.MainImageDarkPath, parameter.MainImageShadingPath, parameter.SubImagePathList, parameter.SubImageDarkPath, parameter.SubImageShadingPath);
      }
      catch
      {
        flag = false;
      }
      // Corrected images are only rebuilt when all source files are still present. The text report
      // and the maps do not depend on this check.
      if (flag)
      {
        try
        {
          ImageData originalImage = this.GetOriginalImage(parameter.MainImagePathList, parameter.MainImageDarkPath, parameter.MainImageShadingPath, parameter.ShadingDivValue);
          originalImage.Write(Path.Combine(workFolder, filePrefix + AffineTransAnalyzer.originalBasedSuffix));
        }
        catch
        {
        }
        GC.Collect();
        try
        {
          ImageData originalImage = this.GetOriginalImage(parameter.SubImagePathList, parameter.SubImageDarkPath, parameter.SubImageShadingPath, parameter.ShadingDivValue);
          originalImage.Write(Path.Combine(workFolder, filePrefix + AffineTransAnalyzer.originalTargetSuffix));
          if (report.AffineParameter != null)
          {
            ImageData imageData = new ImageData(this.affineConvertor.Convert(originalImage.Pixels, report.AffineParameter));
            imageData.Write(Path.Combine(workFolder, filePrefix + AffineTransAnalyzer.resultTargetSuffix));
          }
        }
        catch
        {
        }
        GC.Collect();
      }
      int imageWidth = report.ImageWidth;
      int imageHeight = report.ImageHeight;
      // An image size of zero means the analysis stopped before the size check passed, so there is
      // no block data to draw.
      if (imageWidth <= 0 || imageHeight <= 0)
        return;
      this.WriteMapImages(report, imageWidth, imageHeight, report.Parameter.MapScale);
      GC.Collect();
    }

    /// <summary>
    /// Null entries in either path list are allowed and skipped, but each list must hold at least
    /// one entry. The dark and shading paths are always required.
    /// </summary>
    private void FileAndFolderCheck(List<string> mainImagePathList, string mainImageDarkPath, string mainImageShadingPath, List<string> subImagePathList, string subImageDarkPath, string subImageShadingPath)
    {
      if (mainImagePathList.Count == 0)
        throw new AffineTransAnalyzer.AffineTransAnalyzerException("Based image path not found.");
      foreach (string path in mainImagePathList)
      {
        if (path != null && !File.Exists(path))
          throw new AffineTransAnalyzer.AffineTransAnalyzerException("FileNotFound" + path);
      }
      if (!File.Exists(mainImageDarkPath))
        throw new AffineTransAnalyzer.AffineTransAnalyzerException("FileNotFound" + mainImageDarkPath);
      if (!File.Exists(mainImageShadingPath))
        throw new AffineTransAnalyzer.AffineTransAnalyzerException("FileNotFound" + mainImageShadingPath);
      if (subImagePathList.Count == 0)
        throw new AffineTransAnalyzer.AffineTransAnalyzerException("Taget image path  not found.");
      foreach (string path in subImagePathList)
      {
        if (path != null && !File.Exists(path))
          throw new AffineTransAnalyzer.AffineTransAnalyzerException("FileNotFound" + path);
      }
      if (!File.Exists(subImageDarkPath))
        throw new AffineTransAnalyzer.AffineTransAnalyzerException("FileNotFound" + subImageDarkPath);
      if (!File.Exists(subImageShadingPath))
        throw new AffineTransAnalyzer.AffineTransAnalyzerException("FileNotFound" + subImageShadingPath);
    }

    /// <summary>
    /// Outside labels reported by Labelling.GetOutsideLabel are dropped after the features are
    /// gathered. The feature lists are built for every label first.
    /// </summary>
    private LabelImageInfo GetLabelImageCenterPoint(string imagePath, ImageData image, int morphologyPixel, int maxIntensity, ThresholdMode mode)
    {
      double threshold = Binarizer.GetThreshold(image.Pixels, (double) maxIntensity, AffineTransAnalyzer.pixelMinValue, mode);
      int[,] imageArray = this.GetLabelImage(image, morphologyPixel, threshold);
      List<AreaCenter> areaCenter = FeatureCalculator.GetAreaCenter(imageArray);
      List<Rect> minRect = FeatureCalculator.GetMinRect(imageArray);
      List<List<Point>> listContourList = FeatureCalculator.GetContourPoints(imageArray);
      List<int> outsideLabel = Labelling.GetOutsideLabel(imageArray);
      LabelImageInfo labelImageInfo = new LabelImageInfo()
      {
        Path = imagePath,
        Threshold = threshold,
        AreaCenterList = areaCenter,
        MinRectList = minRect,
        ContourList = listContourList,
        Width = image.Width,
        Height = image.Height
      };
      labelImageInfo.RemoveAreaCenter(outsideLabel);
      return labelImageInfo;
    }

    /// <summary>
    /// Average and SD are taken over every blob area of all reference images, and separately over
    /// all target images. Each side is then filtered against its own figures.
    /// </summary>
    private void RemoveOutOfRangeAreaItem(ref AffineParameterReport output, int areaThresholdMaxLoop, double areaThresholdEndRatio, decimal selectAreaSigma)
    {
      double sd1;
      double num1 = MathExtended.AverageAndSD(output.GetMainImageAreaCenter().Select<AreaCenter, int>(ac => ac.Area).ToArray<int>(), out sd1, areaThresholdMaxLoop, areaThresholdEndRatio);
      output.MainImageAreaAverage = num1;
      output.MainImageAreaSD = sd1;
      double sd2;
      double num2 = MathExtended.AverageAndSD(output.GetSubImageAreaCenter().Select<AreaCenter, int>(ac => ac.Area).ToArray<int>(), out sd2, areaThresholdMaxLoop, areaThresholdEndRatio);
      output.SubImageAreaAverage = num2;
      output.SubImageAreaSD = sd2;
      foreach (LabelImageSet labelImageSet in output.LabelImageSetList)
      {
        List<int> areaLabel1 = this.GetOutOfRangeAreaLabel(labelImageSet.MainImageInfo.AreaCenterList, output.MainImageAreaAverage, output.MainImageAreaSD, selectAreaSigma);
        labelImageSet.MainImageInfo.RemoveAreaCenter(areaLabel1);
        List<int> areaLabel2 = this.GetOutOfRangeAreaLabel(labelImageSet.SubImageInfo.AreaCenterList, output.SubImageAreaAverage, output.SubImageAreaSD, selectAreaSigma);
        labelImageSet.SubImageInfo.RemoveAreaCenter(areaLabel2);
      }
    }

    /// <summary>
    /// Labels are 1-based, so list index i belongs to label i+1. Example: average 100, SD 10 and
    /// sigma 2 keep areas from 80 to 120 and return the rest. A HashSet keeps each label once.
    /// </summary>
    private List<int> GetOutOfRangeAreaLabel(List<AreaCenter> areaCenters, double average, double sd, decimal selectAreaSigma)
    {
      HashSet<int> intSet = new HashSet<int>();
      double num1 = average - (double) selectAreaSigma * sd;
      double num2 = average + (double) selectAreaSigma * sd;
      for (int index = 0; index < areaCenters.Count; ++index)
      {
        AreaCenter areaCenter = areaCenters[index];
        if (areaCenter.Area < num1 || areaCenters[index].Area > num2)
          intSet.Add(index + 1);
      }
      return intSet.ToList<int>();
    }

    private void CreatePairV1(ref AffineParameterReport output, double pairDistancePixel)
    {
      foreach (LabelImageSet labelImageSet in output.LabelImageSetList)
      {
        List<LabelPair> pairList = LabelPairCreator.GetPairFromCenterCollisionPush(labelImageSet.MainImageInfo.AreaCenterList, labelImageSet.SubImageInfo.AreaCenterList, pairDistancePixel);
        this.SetPairInfoList(labelImageSet, pairList);
        GC.Collect();
      }
    }

    private void CreatePairV2(ref AffineParameterReport output, double pairDistancePixel, double pairAreaMinRatio, double pairAreaMaxRatio)
    {
      foreach (LabelImageSet labelImageSet in output.LabelImageSetList)
      {
        List<LabelPair> pairList = LabelPairCreator.GetPairFromCenterCollisionRemove(labelImageSet.MainImageInfo.AreaCenterList, labelImageSet.SubImageInfo.AreaCenterList, pairDistancePixel, pairAreaMinRatio, pairAreaMaxRatio);
        this.SetPairInfoList(labelImageSet, pairList);
        GC.Collect();
      }
    }

    /// <summary>
    /// Pair labels are 1-based, so 1 is subtracted to index the per-label feature lists. Only
    /// entries marked IsPair are kept.
    /// </summary>
    private void SetPairInfoList(LabelImageSet info, List<LabelPair> pairList)
    {
      foreach (LabelPair pair in pairList)
      {
        if (pair.IsPair)
        {
          PairInfo pairInfo = new PairInfo()
          {
            LabelPair = pair,
            MainAreaCenter = info.MainImageInfo.AreaCenterList[pair.Label1 - 1],
            SubAreaCenter = info.SubImageInfo.AreaCenterList[pair.Label2 - 1],
            MainMinRect = info.MainImageInfo.MinRectList[pair.Label1 - 1],
            SubMinRect = info.SubImageInfo.MinRectList[pair.Label2 - 1],
            MainContour = info.MainImageInfo.ContourList[pair.Label1 - 1],
            SubContour = info.SubImageInfo.ContourList[pair.Label2 - 1]
          };
          info.PairInfoList.Add(pairInfo);
        }
      }
    }

    /// <summary>
    /// At least three pairs are needed for an affine solution. Exactly three use the direct
    /// three-point solve, and more go to calcFunc with all points. Failures are stored in the
    /// report, not thrown.
    /// </summary>
    private void CalculateAffineParameter(AffineParameterReport output, Func<List<PairInfo>, double[,]> calcFunc)
    {
      // A null ratio turns off centre exclusion, so every pair from every set is used.
      List<PairInfo> calcPoints = this.GetCalcPoints(output.LabelImageSetList, new double?());
      if (calcPoints.Count < 3)
      {
        output.Exception = (Exception) new AffineTransAnalyzer.AffineTransAnalyzerException("There are few reference points. Select to over three point.");
      }
      else
      {
        try
        {
          if (calcPoints.Count == 3)
            output.AffineParameter = this.CalcAffineParameterThreePoints(calcPoints);
          else
            output.AffineParameter = calcFunc(calcPoints);
        }
        catch (Exception ex)
        {
          output.Exception = ex;
        }
      }
    }

    private void CalculateReportInfo(ref AffineParameterReport output)
    {
      List<PointToPointInfo> pointToPointInfoList1 = new List<PointToPointInfo>();
      List<PointToPointInfo> pointToPointInfoList2 = new List<PointToPointInfo>();
      foreach (LabelImageSet labelImageSet in output.LabelImageSetList)
      {
        List<PointToPointInfo> pointToPointInfoList3 = new List<PointToPointInfo>();
        List<PointToPointInfo> pointToPointInfoList4 = new List<PointToPointInfo>();
        foreach (PairInfo pairInfo in labelImageSet.PairInfoList)
        {
          double moveX;
          double moveY;
          // Each target centre is moved through the fitted matrix. Comparing it with the reference
          // centre gives the residual after correction, and the raw target-to-reference offset is
          // kept beside it.
          this.affineConvertor.Convert(pairInfo.SubAreaCenter.X, pairInfo.SubAreaCenter.Y, output.AffineParameter, out moveX, out moveY);
          pairInfo.MoveCenterX = moveX;
          pairInfo.MoveCenterY = moveY;
          pairInfo.PointSubAndMain = new PointToPointInfo(pairInfo.SubAreaCenter.X, pairInfo.SubAreaCenter.Y, pairInfo.MainAreaCenter.X, pairInfo.MainAreaCenter.Y);
          pairInfo.PointMoveAndMain = new PointToPointInfo(pairInfo.MoveCenterX, pairInfo.MoveCenterY, pairInfo.MainAreaCenter.X, pairInfo.MainAreaCenter.Y);
          pointToPointInfoList3.Add(pairInfo.PointSubAndMain);
          pointToPointInfoList4.Add(pairInfo.PointMoveAndMain);
        }
        // Statistics are kept per image set and also pooled over all sets.
        labelImageSet.SubAndMainSTA = new PointToPointStatistics(pointToPointInfoList3);
        labelImageSet.MoveAndMainSTA = new PointToPointStatistics(pointToPointInfoList4);
        pointToPointInfoList1.AddRange((IEnumerable<PointToPointInfo>) pointToPointInfoList3);
        pointToPointInfoList2.AddRange((IEnumerable<PointToPointInfo>) pointToPointInfoList4);
      }
      output.SubAndMainSTA = new PointToPointStatistics(pointToPointInfoList1);
      output.MoveAndMainSTA = new PointToPointStatistics(pointToPointInfoList2);
      // The block averages reuse the PointSubAndMain and PointMoveAndMain values set just above,
      // so this call must come last.
      this.CalcBlockAverage(ref output);
    }

    /// <summary>
    /// Each block's mean offset vector is reduced to its length. Those lengths are averaged over
    /// blocks that hold at least one pair, so empty blocks do not pull the averages toward zero.
    /// </summary>
    private void CalcBlockAverage(ref AffineParameterReport report)
    {
      int blockCountX;
      int blockCountY;
      int maxValue;
      this.CalcBlockSize(report.ImageWidth, report.ImageHeight, out blockCountX, out blockCountY, out maxValue);
      report.BlockStatistics.BlockCountX = blockCountX;
      report.BlockStatistics.BlockCountY = blockCountY;
      double maxLength;
      Point[,] blockCenter;
      Point[,] centerSub;
      Point[,] correctCenterSub;
      int[,] count;
      this.CalcBlockCenter(report, report.ImageWidth, report.ImageHeight, blockCountX, blockCountY, out blockCenter, out centerSub, out correctCenterSub, out maxLength, out count);
      double num1 = 0.0;
      double num2 = 0.0;
      int val = 0;
      for (int index1 = 0; index1 < blockCountY; ++index1)
      {
        for (int index2 = 0; index2 < blockCountX; ++index2)
        {
          if (count[index1, index2] > 0)
          {
            num1 += Math.Sqrt(centerSub[index1, index2].X * centerSub[index1, index2].X + centerSub[index1, index2].Y * centerSub[index1, index2].Y);
            num2 += Math.Sqrt(correctCenterSub[index1, index2].X * correctCenterSub[index1, index2].X + correctCenterSub[index1, index2].Y * correctCenterSub[index1, index2].Y);
            ++val;
          }
        }
      }
      // With no filled block, the block statistics keep their previous values.
      if (val <= 0)
        return;
      report.BlockStatistics.AverageDifSource = num1 / (double) val;
      report.BlockStatistics.AverageDifCorrect = num2 / (double) val;
      // This is the share of blocks that hold at least one pair. Example: 60 filled of 13 x 10
      // blocks gives about 0.46.
      report.BlockStatistics.FillRate = (double) val / (double) (blockCountX * blockCountY);
    }

    private List<PairInfo> GetCalcPoints(List<LabelImageSet> labelImageSetList, double? removeCenterRatio)
    {
      List<PairInfo> pairInfoList1 = new List<PairInfo>();
      foreach (LabelImageSet labelImageSet in labelImageSetList)
      {
        if (removeCenterRatio.HasValue)
        {
          int width = labelImageSet.MainImageInfo.Width;
          double? removeMinX = (double) ((width - 1) / 2) * (1.0 - removeCenterRatio);
          double? removeMaxX = (double) ((width - 1) / 2) * (1.0 + removeCenterRatio);
          double? removeMinY = (double) ((width - 1) / 2) * (1.0 - removeCenterRatio);
          double? removeMaxY = (double) ((width - 1) / 2) * (1.0 + removeCenterRatio);
          foreach (PairInfo pairInfo in labelImageSet.PairInfoList)
          {
            if (removeMinX > pairInfo.MainAreaCenter.X && removeMaxX < pairInfo.MainAreaCenter.X && removeMinY > pairInfo.MainAreaCenter.Y && removeMaxY < pairInfo.MainAreaCenter.Y)
              continue;
            pairInfoList1.Add(pairInfo);
          }
        }
        else
          pairInfoList1.AddRange((IEnumerable<PairInfo>) labelImageSet.PairInfoList);
      }
      return pairInfoList1;
    }

    /// <summary>
    /// The target centres are the source points and the reference centres the destination points,
    /// so the matrix maps target coordinates onto the reference.
    /// </summary>
    private double[,] CalcAffineParameterThreePoints(List<PairInfo> points)
    {
      return this.affineConvertor.CalcAffineParamter(points[0].SubAreaCenter.X, points[0].SubAreaCenter.Y, points[1].SubAreaCenter.X, points[1].SubAreaCenter.Y, points[2].SubAreaCenter.X, points[2].SubAreaCenter.Y, points[0].MainAreaCenter.X, points[0].MainAreaCenter.Y, points[1].MainAreaCenter.X, points[1].MainAreaCenter.Y, points[2].MainAreaCenter.X, points[2].MainAreaCenter.Y);
    }

    /// <summary>
    /// Each row holds target X, target Y, reference X and reference Y of one pair. The matrix is
    /// fitted from all rows.
    /// </summary>
    private double[,] CalcAffineParameterCenter(List<PairInfo> points)
    {
      double[,] matrix = new double[points.Count, 4];
      for (int index = 0; index < points.Count; ++index)
      {
        matrix[index, 0] = points[index].SubAreaCenter.X;
        matrix[index, 1] = points[index].SubAreaCenter.Y;
        matrix[index, 2] = points[index].MainAreaCenter.X;
        matrix[index, 3] = points[index].MainAreaCenter.Y;
      }
      return this.affineConvertor.CalcAffineParamter(matrix);
    }

    /// <summary>
    /// This is a two-stage fit. A first matrix comes from the centres. Each target centre and the
    /// bounding box of its transformed contour are then fitted again against the reference centre
    /// and box. The result is the product of both matrices.
    /// </summary>
    private double[,] CalcAffineParameterCenterAndMinRect(List<PairInfo> points)
    {
      double[,] matrix1 = this.CalcAffineParameterCenter(points);
      // Each pair fills five rows: the centre, then corners (minX,minY), (maxX,minY), (minX,maxY)
      // and (maxX,maxY).
      double[,] array = new double[points.Count * 5, 4];
      for (int index = 0; index < points.Count; ++index)
      {
        int num = index * 5;
        double x;
        double y;
        this.affineConvertor.Convert(points[index].SubAreaCenter.X, points[index].SubAreaCenter.Y, matrix1, out x, out y);
        array[num, 0] = x;
        array[num, 1] = y;
        array[num, 2] = points[index].MainAreaCenter.X;
        array[num, 3] = points[index].MainAreaCenter.Y;
        double minX;
        double minY;
        double maxX;
        double maxY;
        this.CalcMinRectAfterAffine(points[index].SubContour, matrix1, out minX, out minY, out maxX, out maxY);
        array[num + 1, 0] = minX;
        array[num + 1, 1] = minY;
        array[num + 1, 2] = points[index].MainMinRect.X;
        array[num + 1, 3] = points[index].MainMinRect.Y;
        array[num + 2, 0] = maxX;
        array[num + 2, 1] = minY;
        // The reference box is inclusive, so its right edge is X + Width - 1.
        array[num + 2, 2] = points[index].MainMinRect.X + points[index].MainMinRect.Width - 1.0;
        array[num + 2, 3] = points[index].MainMinRect.Y;
        array[num + 3, 0] = minX;
        array[num + 3, 1] = maxY;
        array[num + 3, 2] = points[index].MainMinRect.X;
        array[num + 3, 3] = points[index].MainMinRect.Y + points[index].MainMinRect.Height - 1.0;
        array[num + 4, 0] = maxX;
        array[num + 4, 1] = maxY;
        array[num + 4, 2] = points[index].MainMinRect.X + points[index].MainMinRect.Width - 1.0;
        array[num + 4, 3] = points[index].MainMinRect.Y + points[index].MainMinRect.Height - 1.0;
      }
      double[,] matrix2 = this.affineConvertor.CalcAffineParamter(array);
      return this.affineConvertor.MultMatrix(matrix1, matrix2);
    }

    /// <summary>
    /// Every contour point goes through the matrix, and the extremes form an axis-aligned box. An
    /// empty contour leaves the MaxValue and MinValue starting values in place.
    /// </summary>
    private void CalcMinRectAfterAffine(List<Point> points, double[,] matrix, out double minX, out double minY, out double maxX, out double maxY)
    {
      minX = double.MaxValue;
      minY = double.MaxValue;
      maxX = double.MinValue;
      maxY = double.MinValue;
      foreach (Point point in points)
      {
        double x;
        double y;
        this.affineConvertor.Convert(point.X, point.Y, matrix, out x, out y);
        if (minX > x)
          minX = x;
        if (minY > y)
          minY = y;
        if (maxX < x)
          maxX = x;
        if (maxY < y)
          maxY = y;
      }
    }

    /// <summary>
    /// Each pixel becomes (value1 - value2) / (value3 / shadingDivValue). Example: 1100 - 100 =
    /// 1000, and 2000 / 1000 = 2, so the result is 500. A zero difference gives 0 without dividing,
    /// even where value3 is 0. All arrays must be at least the size of value1.
    /// </summary>
    public double[,] GetCorrectArray(double[,] value1, double[,] value2, double[,] value3, int shadingDivValue)
    {
      int length1 = value1.GetLength(1);
      int length2 = value1.GetLength(0);
      double[,] numArray = new double[length2, length1];
      for (int index1 = 0; index1 < length2; ++index1)
      {
        for (int index2 = 0; index2 < length1; ++index2)
        {
          double num = value1[index1, index2] - value2[index1, index2];
          numArray[index1, index2] = num == 0.0 ? 0.0 : num / ((double) value3[index1, index2] / (double) shadingDivValue);
        }
      }
      return numArray;
    }

    public bool[,] GetBinary(ImageData image, int openPixel, double threshold)
    {
      // Opening with the 4-neighbourhood removes specks smaller than openPixel, and closing then
      // fills small holes. Both use the same size.
      return Binarizer.Closing(Binarizer.Opening(Binarizer.Binarize(image.Pixels, threshold), openPixel, Binarizer.MorphologyModeEnum.n_4), openPixel, Binarizer.MorphologyModeEnum.n_4);
    }

    public int[,] GetLabelImage(ImageData image, int openPixel, double threshold)
    {
      bool[,] flag = this.GetBinary(image, openPixel, threshold);
      int[,] buf;
      Labelling.Exec(flag, out buf);
      return buf;
    }

    public int[,] GetLabelImageAndFilter(ImageData image, int openPixel, double threshold, decimal filterRatio, int maxLoop, double endRatio)
    {
      bool[,] flag = this.GetBinary(image, openPixel, threshold);
      int[,] buf;
      Labelling.Exec(flag, out buf);
      return this.FilterLabelImageFromAreaAndLocation(buf, filterRatio, maxLoop, endRatio);
    }

    public int[,] GetLabelImageAndFilter(ImageData image, int openPixel, double threshold, double minArea, double maxArea)
    {
      bool[,] flag = this.GetBinary(image, openPixel, threshold);
      int[,] buf;
      Labelling.Exec(flag, out buf);
      return this.FilterLabelImageFromAreaAndLocation(buf, minArea, maxArea);
    }

    /// <summary>
    /// Outside labels are left out of the average and SD, and they are always removed. Areas
    /// outside average ± filterRatio·SD are removed as well.
    /// </summary>
    public int[,] FilterLabelImageFromAreaAndLocation(int[,] labelImage, decimal filterRatio, int maxLoop, double endRatio)
    {
      List<int> outsideLabel = Labelling.GetOutsideLabel(labelImage);
      List<AreaCenter> areaCenter = FeatureCalculator.GetAreaCenter(labelImage);
      List<int> intList1 = new List<int>();
      for (int index = 0; index < areaCenter.Count; ++index)
      {
        if (!outsideLabel.Contains(index + 1))
          intList1.Add(areaCenter[index].Area);
      }
      double sd;
      double num1 = MathExtended.AverageAndSD(intList1.ToArray(), out sd, maxLoop, endRatio);
      HashSet<int> intSet = new HashSet<int>((IEnumerable<int>) outsideLabel);
      double num2 = num1 - (double) filterRatio * sd;
      double num3 = num1 + (double) filterRatio * sd;
      for (int index = 0; index < areaCenter.Count; ++index)
      {
        AreaCenter areaCenter1 = areaCenter[index];
        if (areaCenter1.Area < num2 || areaCenter[index].Area > num3)
          intSet.Add(index + 1);
      }
      List<int> intList2 = intSet.ToList<int>();
      return Labelling.RemoveLabel(labelImage, intList2);
    }

    private int[,] FilterLabelImageFromAreaAndLocation(int[,] labelImage, double minArea, double maxArea)
    {
      List<int> outsideLabel = Labelling.GetOutsideLabel(labelImage);
      List<AreaCenter> areaCenter = FeatureCalculator.GetAreaCenter(labelImage);
      HashSet<int> intSet = new HashSet<int>((IEnumerable<int>) outsideLabel);
      for (int index = 0; index < areaCenter.Count; ++index)
      {
        AreaCenter areaCenter1 = areaCenter[index];
        if (areaCenter1.Area < minArea || areaCenter[index].Area > maxArea)
          intSet.Add(index + 1);
      }
      List<int> intList = intSet.ToList<int>();
      return Labelling.RemoveLabel(labelImage, intList);
    }

    public AreaCenter GetCenterPoint(ImageData image, int openPixel, int offsetX, int offsetY, double threshold)
    {
      bool[,] image1 = this.GetBinary(image, openPixel, threshold);
      AreaCenter areaCenter = FeatureCalculator.GetAreaCenter(image1);
      // The centre is found in the image's own coordinates and shifted by the offset into the
      // caller's frame.
      areaCenter.X = areaCenter.X + (double) offsetX;
      areaCenter.Y = areaCenter.Y + (double) offsetY;
      return areaCenter;
    }

    public AreaCenter GetCenterPoint(ImageData image, int openPixel, int offsetX, int offsetY, out double threshold, int maxIntensity)
    {
      threshold = Binarizer.GetThreshold(image.Pixels, (double) maxIntensity, AffineTransAnalyzer.pixelMinValue);
      return this.GetCenterPoint(image, openPixel, offsetX, offsetY, threshold);
    }

    private AreaCenter GetCenterPoint(ImageData image, int startX, int startY, int width, int height, int openPixel, int maxIntensity)
    {
      double[,] pixels = image.Clip(startX, startY, width, height);
      bool[,] image1 = Binarizer.Closing(Binarizer.Opening(Binarizer.Binarize(pixels, Binarizer.GetThreshold(pixels, (double) maxIntensity, AffineTransAnalyzer.pixelMinValue)), openPixel, Binarizer.MorphologyModeEnum.n_4), openPixel, Binarizer.MorphologyModeEnum.n_4);
      AreaCenter areaCenter = FeatureCalculator.GetAreaCenter(image1);
      // The clip is thresholded on its own pixels. The centre is then moved back to full-image
      // coordinates by the clip origin.
      areaCenter.X = areaCenter.X + (double) startX;
      areaCenter.Y = areaCenter.Y + (double) startY;
      return areaCenter;
    }

    /// <summary>
    /// This builds a pixelwise maximum over all images, then corrects it once for dark and shading.
    /// The buffer starts at pixelMinValue, so any pixel above it replaces the start value. Its size
    /// comes from the dark image.
    /// </summary>
    private ImageData GetOriginalImage(List<string> imagePathList, string imageDarkPath, string imageShadingPath, int shadingValue)
    {
      ImageData imageData1 = new ImageData(imageDarkPath);
      ImageData imageData2 = new ImageData(imageShadingPath);
      ImageData imageData3 = new ImageData();
      CalculationImageBuffer buffer = new CalculationImageBuffer(imageData1.Width, imageData1.Height, AffineTransAnalyzer.pixelMinValue);
      foreach (string imagePath in imagePathList)
      {
        if (imagePath == null)
          continue;
        imageData3.Read(imagePath);
        buffer.Maximum(imageData3.Pixels);
      }
      buffer.CorrectDarkAndShading(imageData1.Pixels, imageData2.Pixels, shadingValue);
      return (ImageData) buffer;
    }

    private void WriteMapImages(AffineParameterReport report, int width, int height, double valueScale)
    {
      string workFolder = report.Parameter.WorkFolder;
      string filePrefix = report.Parameter.FilePrefix;
      int blockCountX;
      int blockCountY;
      int maxValue;
      this.CalcBlockSize(width, height, out blockCountX, out blockCountY, out maxValue);
      double num = 1.0;
      // Maps of large images are scaled down. A longer side of 4000 gives a ratio of 0.25, while
      // 1999 gives 1 and 800 leaves it at 1.
      double num1 = (double) (maxValue / 1000);
      if (num1 > 0.0)
        num /= num1;
      double maxLength;
      Point[,] blockCenter;
      Point[,] centerSub;
      Point[,] correctCenterSub;
      int[,] count;
      this.CalcBlockCenter(report, width, height, blockCountX, blockCountY, out blockCenter, out centerSub, out correctCenterSub, out maxLength, out count);
      // Both maps share block centres and scale. Red shows raw target offsets and lime shows
      // offsets after correction, so the two can be compared directly.
      this.WriteMapImage(width, height, num, blockCountX, blockCountY, valueScale, blockCenter, centerSub, (Brush) Brushes.Red, Path.Combine(workFolder, filePrefix + AffineTransAnalyzer.originalMAPSuffix));
      this.WriteMapImage(width, height, num, blockCountX, blockCountY, valueScale, blockCenter, correctCenterSub, (Brush) Brushes.Lime, Path.Combine(workFolder, filePrefix + AffineTransAnalyzer.resultMAPSuffix));
    }

    private void WriteMapImage(int width, int height, double imageRatio, int blockCountX, int blockCountY, double valueScale, Point[,] blockCenter, Point[,] points, Brush color, string path)
    {
      FileStream fileStream = (FileStream) null;
      try
      {
        BitmapSource source = this.CreateMAPImage(width, height, imageRatio, blockCountX, blockCountY, valueScale, blockCenter, points, (Brush) color);
        BitmapFrame frame = BitmapFrame.Create(source);
        fileStream = new FileStream(path, FileMode.Create);
        new PngBitmapEncoder() { Frames = { frame } }.Save((Stream) fileStream);
      }
      catch
      {
      }
      finally
      {
        // Close runs whether or not the encode succeeded, so the file handle is released even when
        // an error was swallowed.
        fileStream?.Close();
      }
    }

    private BitmapSource CreateMAPImage(int width, int height, double imageRatio, int blockCountX, int blockCountY, double valueScale, Point[,] blockCenter, Point[,] points, Brush color)
    {
      double num1 = (double) width / (double) blockCountX;
      double num2 = (double) height / (double) blockCountY;
      VectorBlockImageCreator blockImageCreator = new VectorBlockImageCreator(width, height, (Brush) Brushes.Black, imageRatio);
      // Grid line width is gridRatio times the shorter side, with a minimum of 1. Example: 1500 ×
      // 0.0015 = 2.25 rounds to 2.
      int num3 = height > width ? (int) Math.Round(this.gridRatio * (double) width, MidpointRounding.AwayFromZero) : (int) Math.Round(this.gridRatio * (double) height, MidpointRounding.AwayFromZero);
      if (num3 < 1)
        num3 = 1;
      blockImageCreator.AddGrid(blockCountX, blockCountY, (Brush) Brushes.Wheat, num3);
      // The arrow base is TrianglebottomLength times the smaller block dimension, scaled by
      // imageRatio, with a minimum of 3.
      int vectorHeight = (double) num2 > (double) num1 ? (int) Math.Round(this.TrianglebottomLength * (double) num1 * imageRatio, MidpointRounding.AwayFromZero) : (int) Math.Round(this.TrianglebottomLength * (double) num2 * imageRatio, MidpointRounding.AwayFromZero);
      if (vectorHeight < 3)
        vectorHeight = 3;
      blockImageCreator.AddVectorBlock(vectorHeight, blockCenter, points, (Brush) color, valueScale);
      int diameter = height > width ? (int) Math.Round(this.circleRatio * (double) height, MidpointRounding.AwayFromZero) : (int) Math.Round(this.circleRatio * (double) width, MidpointRounding.AwayFromZero);
      // The marker size is forced odd so the dot can sit on a centre pixel. Example: 4000 × 0.0015
      // = 6 becomes 5, and the minimum is 3.
      int num4 = diameter / 2 * 2 - 1;
      if (num4 < 3)
        num4 = 3;
      blockImageCreator.ViewPoint(blockCenter, num4, num4, (Brush) Brushes.White);
      blockImageCreator.AddTextGrid(blockCountX, blockCountY);
      blockImageCreator.AddPointText(points, Dock.Top, (Brush) color);
      blockImageCreator.AddScaleText(valueScale, Dock.Bottom, (Brush) Brushes.Wheat);
      BitmapSource bitmap = blockImageCreator.GetBitmap();
      // The bitmap is taken before Dispose, so it stays usable after the creator is released.
      blockImageCreator.Dispose();
      return bitmap;
    }

    /// <summary>
    /// The shorter side keeps defaultBlockCount blocks, and the longer side is scaled by the aspect
    /// ratio so blocks stay near square. Example: 4000×3000 gives 13 × 10 blocks and maxValue 4000.
    /// </summary>
    private void CalcBlockSize(int width, int height, out int blockCountX, out int blockCountY, out int maxValue)
    {
      blockCountX = this.defaultBlockCount;
      blockCountY = this.defaultBlockCount;
      if (height > width)
      {
        double num = (double) height / (double) width;
        blockCountY = (int) Math.Round((double) blockCountY * num, MidpointRounding.AwayFromZero);
        maxValue = height;
      }
      else
      {
        double num = (double) width / (double) height;
        blockCountX = (int) Math.Round((double) blockCountX * num, MidpointRounding.AwayFromZero);
        maxValue = width;
      }
    }

    private void CalcBlockCenter(AffineParameterReport report, int width, int height, int blockCountX, int blockCountY, out Point[,] blockCenter, out Point[,] centerSub, out Point[,] correctCenterSub, out double maxLength, out int[,] count)
    {
      double num1 = (double) width / (double) blockCountX;
      double num2 = (double) height / (double) blockCountY;
      blockCenter = new Point[blockCountY, blockCountX];
      centerSub = new Point[blockCountY, blockCountX];
      correctCenterSub = new Point[blockCountY, blockCountX];
      count = new int[blockCountY, blockCountX];
      foreach (LabelImageSet labelImageSet in report.LabelImageSetList)
      {
        foreach (PairInfo pairInfo in labelImageSet.PairInfoList)
        {
          if (pairInfo.LabelPair.IsPair && pairInfo.PointSubAndMain != null && pairInfo.PointMoveAndMain != null)
          {
            AreaCenter mainAreaCenter = pairInfo.MainAreaCenter;
            // The block is chosen from the reference centre. Offsets are summed per block, then
            // averaged below.
            int index1 = (int) (mainAreaCenter.X / num1);
            int index2 = (int) (pairInfo.MainAreaCenter.Y / num2);
            centerSub[index2, index1].X += pairInfo.PointSubAndMain.X_Dif;
            centerSub[index2, index1].Y += pairInfo.PointSubAndMain.Y_Dif;
            correctCenterSub[index2, index1].X += pairInfo.PointMoveAndMain.X_Dif;
            correctCenterSub[index2, index1].Y += pairInfo.PointMoveAndMain.Y_Dif;
            ++count[index2, index1];
          }
        }
      }
      double num4 = 0.0;
      for (int index1 = 0; index1 < blockCountY; ++index1)
      {
        for (int index2 = 0; index2 < blockCountX; ++index2)
        {
          if (count[index1, index2] > 0)
          {
            centerSub[index1, index2].X = centerSub[index1, index2].X / (double) count[index1, index2];
            centerSub[index1, index2].Y = centerSub[index1, index2].Y / (double) count[index1, index2];
            correctCenterSub[index1, index2].X = correctCenterSub[index1, index2].X / (double) count[index1, index2];
            correctCenterSub[index1, index2].Y = correctCenterSub[index1, index2].Y / (double) count[index1, index2];
          }
          else
          {
            centerSub[index1, index2].X = 0.0;
            centerSub[index1, index2].Y = 0.0;
            correctCenterSub[index1, index2].X = 0.0;
            correctCenterSub[index1, index2].Y = 0.0;
          }
          // The block centre is half a block in from its start, minus 1. Example: with 400-pixel
          // blocks the first centre is 199 and the second 599.
          blockCenter[index1, index2].X = num1 / 2.0 + (double) index2 * num1 - 1.0;
          blockCenter[index1, index2].Y = num2 / 2.0 + (double) index1 * num2 - 1.0;
          double num5 = centerSub[index1, index2].X * centerSub[index1, index2].X + centerSub[index1, index2].Y * centerSub[index1, index2].Y;
          double num6 = correctCenterSub[index1, index2].X * correctCenterSub[index1, index2].X + correctCenterSub[index1, index2].Y * correctCenterSub[index1, index2].Y;
          // maxLength is the largest vector length, raw or corrected, over all blocks.
          double num7 = num5 <= num6 ? num6 : num5;
          if (num7 > num4)
            num4 = num7;
        }
      }
      maxLength = Math.Sqrt(num4);
    }

    private class AffineTransAnalyzerException : Exception
    {
      public AffineTransAnalyzerException()
      {
      }

      public AffineTransAnalyzerException(string message)
        : base(message)
      {
      }

      /// <summary>
      /// The report shows only the message, without the type name or stack trace.
      /// </summary>
      public override string ToString()
      {
        return this.Message;
      }
    }
  }
}
