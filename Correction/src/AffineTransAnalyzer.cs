/*
 * Estimates a 2D affine mapping that brings target images onto based images by matching bright
 * blobs found in both sets. Analyze reads each based/target image pair into one reused buffer and
 * applies dark and shading correction to it. It then binarizes and labels the image and collects
 * blob centers, bounding rectangles and contours. Blobs with outlying areas are dropped, the rest
 * are paired (v1 or v2), a parameter is fitted, and residual statistics are computed; most
 * failures are stored in the report's Exception instead of being thrown. WriteResult then turns a
 * finished report into a text report, max-projected and warped images, and two vector-map PNGs
 * built from per-block average displacements.
 */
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
    /// <summary>
    /// Block count along the shorter image side; CalcBlockSize scales the count on the longer side
    /// by the aspect ratio.
    /// </summary>
    public int defaultBlockCount = 10;
    /// <summary>
    /// Grid line width as a fraction of the shorter image side, e.g. 2048 px gives round(3.07) = 3
    /// px.
    /// </summary>
    public double gridRatio = 0.0015;
    /// <summary>
    /// Vector marker size as a fraction of the shorter block side, before scaling by the map image
    /// ratio.
    /// </summary>
    public double TrianglebottomLength = 0.1;
    /// <summary>
    /// Block-center marker diameter as a fraction of the longer image side.
    /// </summary>
    public double circleRatio = 0.0015;
    /// <summary>
    /// Shared converter used both to fit parameters and to apply them to points and whole images.
    /// </summary>
    private ImageAffineConvertor affineConvertor = new ImageAffineConvertor();
    public static string Version;
    public static string txtSuffix;
    public static string originalBasedSuffix;
    public static string originalTargetSuffix;
    public static string resultTargetSuffix;
    public static string originalMAPSuffix;
    public static string resultMAPSuffix;
    /// <summary>
    /// Passed as the lower bound to Binarizer.GetThreshold, and used as the starting fill of the
    /// max-projection buffer in GetOriginalImage.
    /// </summary>
    public static double pixelMinValue;

    /// <summary>
    /// Output file suffixes are appended to the report's FilePrefix and written under its
    /// WorkFolder.
    /// </summary>
    static AffineTransAnalyzer()
    {
      AffineTransAnalyzer.Version = "2.0.0";
      AffineTransAnalyzer.txtSuffix = ".txt";
      AffineTransAnalyzer.originalBasedSuffix = "_originalbased.tif";
      AffineTransAnalyzer.originalTargetSuffix = "_originaltarget.tif";
      AffineTransAnalyzer.resultTargetSuffix = "_resulttarget.tif";
      AffineTransAnalyzer.originalMAPSuffix = "_originalMAP.png";
      AffineTransAnalyzer.resultMAPSuffix = "_resultMAP.png";
      AffineTransAnalyzer.pixelMinValue = -100.0;
    }

    /// <summary>
    /// Runs the whole pipeline in a fixed order: check files, load correction images, extract blob
    /// features per pair, filter them by area, pair blobs, fit the parameter, then compute
    /// statistics. Begin and end times frame the run, and the report is returned even when an
    /// exception was recorded.
    /// </summary>
    public AffineParameterReport Analyze(AffineTransParameter param)
    {
      AffineParameterReport affineParameterReport = new AffineParameterReport();
      affineParameterReport.Parameter = param;
      affineParameterReport.AnalysisBeginTime = DateTime.Now;
      try
      {
        // A missing file ends the analysis early, with only the exception and the start time set.
        this.FileAndFolderCheck(param.MainImagePathList, param.MainImageDarkPath, param.MainImageShadingPath, param.SubImagePathList, param.SubImageDarkPath, param.SubImageShadingPath);
      }
      catch (Exception ex)
      {
        affineParameterReport.Exception = ex;
        return affineParameterReport;
      }
      ImageData mainDark = new ImageData(param.MainImageDarkPath);
      ImageData mainShading = new ImageData(param.MainImageShadingPath);
      // When the main and sub paths are equal, the already loaded image is reused instead of being
      // read twice.
      ImageData subDark = !(param.MainImageDarkPath == param.SubImageDarkPath) ? new ImageData(param.SubImageDarkPath) : mainDark;
      ImageData subShading = !(param.MainImageShadingPath == param.SubImageShadingPath) ? new ImageData(param.SubImageShadingPath) : mainShading;
      // All four correction images are applied pixel by pixel, so their width and height must all
      // match.
      if (mainDark.Width != mainShading.Width || mainDark.Width != subDark.Width || (mainDark.Width != subShading.Width || mainDark.Height != mainShading.Height) || (mainDark.Height != subDark.Height || mainDark.Height != subShading.Height))
      {
        affineParameterReport.Exception = new AffineTransAnalyzer.AffineTransAnalyzerException("Correct image data size mismatch.");
        return affineParameterReport;
      }
      affineParameterReport.ImageWidth = mainDark.Width;
      affineParameterReport.ImageHeight = mainDark.Height;
      try
      {
        CalculationImageBuffer buf = new CalculationImageBuffer();
        // Only as many pairs as the shorter list holds are processed; extra entries in the longer
        // list are ignored.
        int pairCount = param.MainImagePathList.Count <= param.SubImagePathList.Count ? param.MainImagePathList.Count : param.SubImagePathList.Count;
        for (int index = 0; index < pairCount; ++index)
        {
          // A null entry on either side skips that index, so positions in LabelImageSetList need
          // not match positions in the path lists.
          if (param.MainImagePathList[index] != null && param.SubImagePathList[index] != null)
          {
            LabelImageSet labelImageSet = new LabelImageSet();
            // The buffer is reused for both images of every pair; each Read replaces its pixels
            // before correction.
            buf.Read(param.MainImagePathList[index]);
            if (!buf.CorrectDarkAndShading(mainDark.Pixels, mainShading.Pixels, param.ShadingDivValue))
              throw new AffineTransAnalyzer.AffineTransAnalyzerException("Image and correct image data size mismatch.");
            labelImageSet.MainImageInfo = this.GetLabelImageCenterPoint(param.MainImagePathList[index], buf, param.MorphologyPixel, param.MaxIntensity, param.ThresholdMode);
            buf.Read(param.SubImagePathList[index]);
            if (!buf.CorrectDarkAndShading(subDark.Pixels, subShading.Pixels, param.ShadingDivValue))
              throw new AffineTransAnalyzer.AffineTransAnalyzerException("Image and correct image data size mismatch.");
            labelImageSet.SubImageInfo = this.GetLabelImageCenterPoint(param.SubImagePathList[index], buf, param.MorphologyPixel, param.MaxIntensity, param.ThresholdMode);
            affineParameterReport.LabelImageSetList.Add(labelImageSet);
            // Each pair loads full-size pixel arrays, so collection is forced between pairs to
            // keep memory from growing across the loop.
            GC.Collect();
          }
        }
        // Area filtering must run before pairing, because the pairing step works on the filtered
        // AreaCenterList of each image.
        this.RemoveOutOfRangeAreaItem(ref affineParameterReport, param.AreaThresholdMaxLoop, param.AreaThresholdEndRatio, param.SelectAreaSigma);
        // v1 pairs by pushing collisions and fits from centers only; any other algorithm pairs by
        // removing collisions with area-ratio limits and also fits the bounding-rectangle corners.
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
        // CalculateAffineParameter records failure in Exception instead of throwing, so statistics
        // are computed only when a parameter exists.
        if (affineParameterReport.Exception == null)
          this.CalculateReportInfo(ref affineParameterReport);
      }
      catch (Exception ex)
      {
        affineParameterReport.Exception = ex;
      }
      affineParameterReport.AnalysisEndTime = DateTime.Now;
      return affineParameterReport;
    }

    /// <summary>
    /// Writes every output it can; each stage has its own empty catch, so one failed file does not
    /// stop the others.
    /// </summary>
    public void WriteResult(AffineParameterReport report)
    {
      string workFolder = report.Parameter.WorkFolder;
      string filePrefix = report.Parameter.FilePrefix;
      AffineTransParameter parameter = report.Parameter;
      if (!Directory.Exists(workFolder))
        Directory.CreateDirectory(workFolder);
      try
      {
        AffineParameterReporter parameterReporter = new AffineParameterReporter();
        parameterReporter.WriteReportFile(workFolder, filePrefix + AffineTransAnalyzer.txtSuffix, report);
      }
      catch
      {
      }
      // Images are rebuilt from the source files, so if any of them is missing the image outputs
      // are skipped while the text report and the maps are still written.
      bool sourceFilesFound = true;
      try
      {
        this.FileAndFolderCheck(parameter.MainImagePathList, parameter.MainImageDarkPath, parameter.MainImageShadingPath, parameter.SubImagePathList, parameter.SubImageDarkPath, parameter.SubImageShadingPath);
      }
      catch
      {
        sourceFilesFound = false;
      }
      if (sourceFilesFound)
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
          // The warped target is written only when Analyze produced a parameter.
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
      // Non-positive dimensions skip the maps, which also keeps CalcBlockSize from dividing by
      // zero.
      if (imageWidth <= 0 || imageHeight <= 0)
        return;
      this.WriteMapImages(report, imageWidth, imageHeight, report.Parameter.MapScale);
      GC.Collect();
    }

    /// <summary>
    /// Null entries in the path lists are allowed and skipped, but each list must be non-empty, and
    /// every non-null image and each dark and shading file must exist. The first problem found is
    /// thrown.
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
    /// Finds a threshold from the corrected pixels, builds a label image with opening and closing,
    /// and measures centers, bounding rectangles and contours, all indexed by label minus one. The
    /// labels reported by Labelling.GetOutsideLabel are then passed to RemoveAreaCenter.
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
    /// Area mean and SD are pooled over all based images, and separately over all target images,
    /// using the iterative AverageAndSD limits. Each image is then filtered to mean ± sigma·SD. For
    /// example, mean 200, SD 20 and sigma 3 keep areas from 140 to 260.
    /// </summary>
    private void RemoveOutOfRangeAreaItem(ref AffineParameterReport output, int areaThresholdMaxLoop, double areaThresholdEndRatio, decimal selectAreaSigma)
    {
      double mainAreaSD;
      double mainAreaAverage = MathExtended.AverageAndSD(output.GetMainImageAreaCenter().Select<AreaCenter, int>(ac => ac.Area).ToArray<int>(), out mainAreaSD, areaThresholdMaxLoop, areaThresholdEndRatio);
      output.MainImageAreaAverage = mainAreaAverage;
      output.MainImageAreaSD = mainAreaSD;
      double subAreaSD;
      double subAreaAverage = MathExtended.AverageAndSD(output.GetSubImageAreaCenter().Select<AreaCenter, int>(ac => ac.Area).ToArray<int>(), out subAreaSD, areaThresholdMaxLoop, areaThresholdEndRatio);
      output.SubImageAreaAverage = subAreaAverage;
      output.SubImageAreaSD = subAreaSD;
      foreach (LabelImageSet labelImageSet in output.LabelImageSetList)
      {
        List<int> mainOutOfRangeLabels = this.GetOutOfRangeAreaLabel(labelImageSet.MainImageInfo.AreaCenterList, output.MainImageAreaAverage, output.MainImageAreaSD, selectAreaSigma);
        labelImageSet.MainImageInfo.RemoveAreaCenter(mainOutOfRangeLabels);
        List<int> subOutOfRangeLabels = this.GetOutOfRangeAreaLabel(labelImageSet.SubImageInfo.AreaCenterList, output.SubImageAreaAverage, output.SubImageAreaSD, selectAreaSigma);
        labelImageSet.SubImageInfo.RemoveAreaCenter(subOutOfRangeLabels);
      }
    }

    /// <summary>
    /// Returns 1-based label numbers (index + 1) to match the label numbering used elsewhere. When
    /// SD is zero, only areas exactly equal to the average are kept.
    /// </summary>
    private List<int> GetOutOfRangeAreaLabel(List<AreaCenter> areaCenters, double average, double sd, decimal selectAreaSigma)
    {
      HashSet<int> labels = new HashSet<int>();
      double minArea = average - (double) selectAreaSigma * sd;
      double maxArea = average + (double) selectAreaSigma * sd;
      for (int index = 0; index < areaCenters.Count; ++index)
      {
        AreaCenter areaCenter = areaCenters[index];
        if (areaCenter.Area < minArea || areaCenters[index].Area > maxArea)
          labels.Add(index + 1);
      }
      return labels.ToList<int>();
    }

    /// <summary>
    /// Pairs the surviving based and target centers of each image set within the pixel distance,
    /// using the collision-push strategy.
    /// </summary>
    private void CreatePairV1(ref AffineParameterReport output, double pairDistancePixel)
    {
      foreach (LabelImageSet labelImageSet in output.LabelImageSetList)
      {
        List<LabelPair> pairList = LabelPairCreator.GetPairFromCenterCollisionPush(labelImageSet.MainImageInfo.AreaCenterList, labelImageSet.SubImageInfo.AreaCenterList, pairDistancePixel);
        this.SetPairInfoList(labelImageSet, pairList);
        GC.Collect();
      }
    }

    /// <summary>
    /// Like CreatePairV1, but with the collision-remove strategy and area-ratio limits on each
    /// pair.
    /// </summary>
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
    /// Label1 and Label2 are 1-based, so subtracting one indexes the based and target feature
    /// lists. Entries that are not pairs are skipped. The list is appended to, not cleared, so each
    /// set should be processed once.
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
    /// Pools the pairs of every image set. Fewer than three pairs records an exception, exactly
    /// three gives an exact solve from those points, and more are passed to calcFunc. Exceptions
    /// from the fit are stored on the report rather than propagated.
    /// </summary>
    private void CalculateAffineParameter(AffineParameterReport output, Func<List<PairInfo>, double[,]> calcFunc)
    {
      List<PairInfo> calcPoints = this.GetCalcPoints(output.LabelImageSetList, new double?());
      if (calcPoints.Count < 3)
      {
        output.Exception = new AffineTransAnalyzer.AffineTransAnalyzerException("There are few reference points. Select to over three point.");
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

    /// <summary>
    /// Applies the fitted parameter to every target center and stores the moved point. It records
    /// before and after point-to-point data per image set and pooled over all sets, then fills the
    /// block statistics. PointSubAndMain and PointMoveAndMain set here are what CalcBlockCenter
    /// later requires.
    /// </summary>
    private void CalculateReportInfo(ref AffineParameterReport output)
    {
      List<PointToPointInfo> allSubAndMain = new List<PointToPointInfo>();
      List<PointToPointInfo> allMoveAndMain = new List<PointToPointInfo>();
      foreach (LabelImageSet labelImageSet in output.LabelImageSetList)
      {
        List<PointToPointInfo> subAndMain = new List<PointToPointInfo>();
        List<PointToPointInfo> moveAndMain = new List<PointToPointInfo>();
        foreach (PairInfo pairInfo in labelImageSet.PairInfoList)
        {
          double moveX;
          double moveY;
          this.affineConvertor.Convert(pairInfo.SubAreaCenter.X, pairInfo.SubAreaCenter.Y, output.AffineParameter, out moveX, out moveY);
          pairInfo.MoveCenterX = moveX;
          pairInfo.MoveCenterY = moveY;
          pairInfo.PointSubAndMain = new PointToPointInfo(pairInfo.SubAreaCenter.X, pairInfo.SubAreaCenter.Y, pairInfo.MainAreaCenter.X, pairInfo.MainAreaCenter.Y);
          pairInfo.PointMoveAndMain = new PointToPointInfo(pairInfo.MoveCenterX, pairInfo.MoveCenterY, pairInfo.MainAreaCenter.X, pairInfo.MainAreaCenter.Y);
          subAndMain.Add(pairInfo.PointSubAndMain);
          moveAndMain.Add(pairInfo.PointMoveAndMain);
        }
        labelImageSet.SubAndMainSTA = new PointToPointStatistics(subAndMain);
        labelImageSet.MoveAndMainSTA = new PointToPointStatistics(moveAndMain);
        allSubAndMain.AddRange(subAndMain);
        allMoveAndMain.AddRange(moveAndMain);
      }
      output.SubAndMainSTA = new PointToPointStatistics(allSubAndMain);
      output.MoveAndMainSTA = new PointToPointStatistics(allMoveAndMain);
      this.CalcBlockAverage(ref output);
    }

    /// <summary>
    /// Averages the per-block mean displacement length over blocks that hold at least one pair;
    /// empty blocks are left out. For example, 3 filled blocks on a 15×10 grid give FillRate 3/150
    /// = 0.02. With no filled blocks, the averages are left unset.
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
      double difSourceSum = 0.0;
      double difCorrectSum = 0.0;
      int filledBlockCount = 0;
      for (int blockY = 0; blockY < blockCountY; ++blockY)
      {
        for (int blockX = 0; blockX < blockCountX; ++blockX)
        {
          if (count[blockY, blockX] > 0)
          {
            difSourceSum += Math.Sqrt(centerSub[blockY, blockX].X * centerSub[blockY, blockX].X + centerSub[blockY, blockX].Y * centerSub[blockY, blockX].Y);
            difCorrectSum += Math.Sqrt(correctCenterSub[blockY, blockX].X * correctCenterSub[blockY, blockX].X + correctCenterSub[blockY, blockX].Y * correctCenterSub[blockY, blockX].Y);
            ++filledBlockCount;
          }
        }
      }
      if (filledBlockCount <= 0)
        return;
      report.BlockStatistics.AverageDifSource = difSourceSum / (double) filledBlockCount;
      report.BlockStatistics.AverageDifCorrect = difCorrectSum / (double) filledBlockCount;
      report.BlockStatistics.FillRate = (double) filledBlockCount / (double) (blockCountX * blockCountY);
    }

    /// <summary>
    /// Analyze calls this with null, so in that path all pairs of all sets are returned in set
    /// order.
    /// </summary>
    private List<PairInfo> GetCalcPoints(List<LabelImageSet> labelImageSetList, double? removeCenterRatio)
    {
      List<PairInfo> calcPoints = new List<PairInfo>();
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
            calcPoints.Add(pairInfo);
          }
        }
        else
          calcPoints.AddRange(labelImageSet.PairInfoList);
      }
      return calcPoints;
    }

    /// <summary>
    /// Uses only the first three pairs, with target centers as source points and based centers as
    /// destinations.
    /// </summary>
    private double[,] CalcAffineParameterThreePoints(List<PairInfo> points)
    {
      return this.affineConvertor.CalcAffineParamter(points[0].SubAreaCenter.X, points[0].SubAreaCenter.Y, points[1].SubAreaCenter.X, points[1].SubAreaCenter.Y, points[2].SubAreaCenter.X, points[2].SubAreaCenter.Y, points[0].MainAreaCenter.X, points[0].MainAreaCenter.Y, points[1].MainAreaCenter.X, points[1].MainAreaCenter.Y, points[2].MainAreaCenter.X, points[2].MainAreaCenter.Y);
    }

    /// <summary>
    /// One row per pair: target X, target Y, based X, based Y, so the fitted parameter maps target
    /// coordinates onto based coordinates.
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
    /// Works in two stages. First it fits from centers. Then it builds five rows per pair: the
    /// moved center, plus the four corners of the moved target contour's extent matched to the
    /// based rectangle corners. A second parameter is fitted from these rows and combined with the
    /// first by MultMatrix.
    /// </summary>
    private double[,] CalcAffineParameterCenterAndMinRect(List<PairInfo> points)
    {
      double[,] matrix1 = this.CalcAffineParameterCenter(points);
      double[,] pointRows = new double[points.Count * 5, 4];
      for (int index = 0; index < points.Count; ++index)
      {
        // Rows are grouped in blocks of five per pair: center, top-left, top-right, bottom-left,
        // bottom-right.
        int row = index * 5;
        double x;
        double y;
        this.affineConvertor.Convert(points[index].SubAreaCenter.X, points[index].SubAreaCenter.Y, matrix1, out x, out y);
        pointRows[row, 0] = x;
        pointRows[row, 1] = y;
        pointRows[row, 2] = points[index].MainAreaCenter.X;
        pointRows[row, 3] = points[index].MainAreaCenter.Y;
        double minX;
        double minY;
        double maxX;
        double maxY;
        // The target side uses the extent of its contour after the first transform rather than
        // SubMinRect, so both stages work in the same coordinates.
        this.CalcMinRectAfterAffine(points[index].SubContour, matrix1, out minX, out minY, out maxX, out maxY);
        pointRows[row + 1, 0] = minX;
        pointRows[row + 1, 1] = minY;
        pointRows[row + 1, 2] = points[index].MainMinRect.X;
        pointRows[row + 1, 3] = points[index].MainMinRect.Y;
        pointRows[row + 2, 0] = maxX;
        pointRows[row + 2, 1] = minY;
        // Width - 1 gives the last covered pixel, e.g. X = 10 and Width = 5 give 14.
        pointRows[row + 2, 2] = points[index].MainMinRect.X + points[index].MainMinRect.Width - 1.0;
        pointRows[row + 2, 3] = points[index].MainMinRect.Y;
        pointRows[row + 3, 0] = minX;
        pointRows[row + 3, 1] = maxY;
        pointRows[row + 3, 2] = points[index].MainMinRect.X;
        pointRows[row + 3, 3] = points[index].MainMinRect.Y + points[index].MainMinRect.Height - 1.0;
        pointRows[row + 4, 0] = maxX;
        pointRows[row + 4, 1] = maxY;
        pointRows[row + 4, 2] = points[index].MainMinRect.X + points[index].MainMinRect.Width - 1.0;
        pointRows[row + 4, 3] = points[index].MainMinRect.Y + points[index].MainMinRect.Height - 1.0;
      }
      double[,] matrix2 = this.affineConvertor.CalcAffineParamter(pointRows);
      return this.affineConvertor.MultMatrix(matrix1, matrix2);
    }

    /// <summary>
    /// Bounding box of the points after the transform. An empty list leaves min at double.MaxValue
    /// and max at double.MinValue.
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
    /// Computes (value1 - value2) / (value3 / shadingDivValue) per pixel, on [y, x] arrays sized by
    /// value1. For example, 1100 - 100 = 1000 divided by 2000 / 1000 gives 500. A zero difference
    /// yields 0 directly without dividing.
    /// </summary>
    public double[,] GetCorrectArray(double[,] value1, double[,] value2, double[,] value3, int shadingDivValue)
    {
      int width = value1.GetLength(1);
      int height = value1.GetLength(0);
      double[,] correctArray = new double[height, width];
      for (int y = 0; y < height; ++y)
      {
        for (int x = 0; x < width; ++x)
        {
          double difference = value1[y, x] - value2[y, x];
          correctArray[y, x] = difference == 0.0 ? 0.0 : difference / (value3[y, x] / (double) shadingDivValue);
        }
      }
      return correctArray;
    }

    /// <summary>
    /// Opening followed by closing with the same size and 4-neighbour mode removes small specks,
    /// then fills small gaps.
    /// </summary>
    public bool[,] GetBinary(ImageData image, int openPixel, double threshold)
    {
      return Binarizer.Closing(Binarizer.Opening(Binarizer.Binarize(image.Pixels, threshold), openPixel, Binarizer.MorphologyModeEnum.n_4), openPixel, Binarizer.MorphologyModeEnum.n_4);
    }

    public int[,] GetLabelImage(ImageData image, int openPixel, double threshold)
    {
      bool[,] binary = this.GetBinary(image, openPixel, threshold);
      int[,] buf;
      Labelling.Exec(binary, out buf);
      return buf;
    }

    /// <summary>
    /// Labels the image, then removes outside labels and labels outside the iterative mean ±
    /// filterRatio·SD area range.
    /// </summary>
    public int[,] GetLabelImageAndFilter(ImageData image, int openPixel, double threshold, decimal filterRatio, int maxLoop, double endRatio)
    {
      bool[,] binary = this.GetBinary(image, openPixel, threshold);
      int[,] buf;
      Labelling.Exec(binary, out buf);
      return this.FilterLabelImageFromAreaAndLocation(buf, filterRatio, maxLoop, endRatio);
    }

    /// <summary>
    /// Same as the statistical variant, but with a fixed area range supplied by the caller.
    /// </summary>
    public int[,] GetLabelImageAndFilter(ImageData image, int openPixel, double threshold, double minArea, double maxArea)
    {
      bool[,] binary = this.GetBinary(image, openPixel, threshold);
      int[,] buf;
      Labelling.Exec(binary, out buf);
      return this.FilterLabelImageFromAreaAndLocation(buf, minArea, maxArea);
    }

    /// <summary>
    /// Outside labels are excluded from the area statistics and are always removed, whatever their
    /// area.
    /// </summary>
    public int[,] FilterLabelImageFromAreaAndLocation(int[,] labelImage, decimal filterRatio, int maxLoop, double endRatio)
    {
      List<int> outsideLabel = Labelling.GetOutsideLabel(labelImage);
      List<AreaCenter> areaCenter = FeatureCalculator.GetAreaCenter(labelImage);
      List<int> insideAreas = new List<int>();
      for (int index = 0; index < areaCenter.Count; ++index)
      {
        if (!outsideLabel.Contains(index + 1))
          insideAreas.Add(areaCenter[index].Area);
      }
      double sd;
      double average = MathExtended.AverageAndSD(insideAreas.ToArray(), out sd, maxLoop, endRatio);
      HashSet<int> removeLabels = new HashSet<int>(outsideLabel);
      double minArea = average - (double) filterRatio * sd;
      double maxArea = average + (double) filterRatio * sd;
      for (int index = 0; index < areaCenter.Count; ++index)
      {
        AreaCenter areaCenter1 = areaCenter[index];
        if (areaCenter1.Area < minArea || areaCenter[index].Area > maxArea)
          removeLabels.Add(index + 1);
      }
      List<int> removeLabelList = removeLabels.ToList<int>();
      return Labelling.RemoveLabel(labelImage, removeLabelList);
    }

    /// <summary>
    /// Removes outside labels and labels whose area falls outside [minArea, maxArea].
    /// </summary>
    private int[,] FilterLabelImageFromAreaAndLocation(int[,] labelImage, double minArea, double maxArea)
    {
      List<int> outsideLabel = Labelling.GetOutsideLabel(labelImage);
      List<AreaCenter> areaCenter = FeatureCalculator.GetAreaCenter(labelImage);
      HashSet<int> removeLabels = new HashSet<int>(outsideLabel);
      for (int index = 0; index < areaCenter.Count; ++index)
      {
        AreaCenter areaCenter1 = areaCenter[index];
        if (areaCenter1.Area < minArea || areaCenter[index].Area > maxArea)
          removeLabels.Add(index + 1);
      }
      List<int> removeLabelList = removeLabels.ToList<int>();
      return Labelling.RemoveLabel(labelImage, removeLabelList);
    }

    /// <summary>
    /// Treats every foreground pixel as one region and shifts its center by the offset into the
    /// caller's coordinate frame.
    /// </summary>
    public AreaCenter GetCenterPoint(ImageData image, int openPixel, int offsetX, int offsetY, double threshold)
    {
      bool[,] binary = this.GetBinary(image, openPixel, threshold);
      AreaCenter areaCenter = FeatureCalculator.GetAreaCenter(binary);
      areaCenter.X = areaCenter.X + (double) offsetX;
      areaCenter.Y = areaCenter.Y + (double) offsetY;
      return areaCenter;
    }

    /// <summary>
    /// Computes the threshold with GetThreshold's default mode, returns it to the caller, and
    /// delegates to the overload above.
    /// </summary>
    public AreaCenter GetCenterPoint(ImageData image, int openPixel, int offsetX, int offsetY, out double threshold, int maxIntensity)
    {
      threshold = Binarizer.GetThreshold(image.Pixels, (double) maxIntensity, AffineTransAnalyzer.pixelMinValue);
      return this.GetCenterPoint(image, openPixel, offsetX, offsetY, threshold);
    }

    /// <summary>
    /// Thresholds only the clipped region, from its own pixels, then shifts the center back to
    /// full-image coordinates by the clip origin.
    /// </summary>
    private AreaCenter GetCenterPoint(ImageData image, int startX, int startY, int width, int height, int openPixel, int maxIntensity)
    {
      double[,] pixels = image.Clip(startX, startY, width, height);
      bool[,] binary = Binarizer.Closing(Binarizer.Opening(Binarizer.Binarize(pixels, Binarizer.GetThreshold(pixels, (double) maxIntensity, AffineTransAnalyzer.pixelMinValue)), openPixel, Binarizer.MorphologyModeEnum.n_4), openPixel, Binarizer.MorphologyModeEnum.n_4);
      AreaCenter areaCenter = FeatureCalculator.GetAreaCenter(binary);
      areaCenter.X = areaCenter.X + (double) startX;
      areaCenter.Y = areaCenter.Y + (double) startY;
      return areaCenter;
    }

    /// <summary>
    /// Builds a pixel-wise maximum over all non-null images in the list, then applies dark and
    /// shading correction once to the result. The buffer is sized from the dark image and is
    /// returned as ImageData.
    /// </summary>
    private ImageData GetOriginalImage(List<string> imagePathList, string imageDarkPath, string imageShadingPath, int shadingValue)
    {
      ImageData dark = new ImageData(imageDarkPath);
      ImageData shading = new ImageData(imageShadingPath);
      ImageData image = new ImageData();
      CalculationImageBuffer buffer = new CalculationImageBuffer(dark.Width, dark.Height, AffineTransAnalyzer.pixelMinValue);
      foreach (string imagePath in imagePathList)
      {
        if (imagePath == null)
          continue;
        image.Read(imagePath);
        buffer.Maximum(image.Pixels);
      }
      buffer.CorrectDarkAndShading(dark.Pixels, shading.Pixels, shadingValue);
      return buffer;
    }

    /// <summary>
    /// The map image is scaled down by the integer thousands in the larger dimension, e.g. 4096
    /// gives 4 and a ratio of 0.25. Below 1000, the divisor is 0 and the ratio stays 1. Red shows
    /// raw displacements and lime shows them after correction.
    /// </summary>
    private void WriteMapImages(AffineParameterReport report, int width, int height, double valueScale)
    {
      string workFolder = report.Parameter.WorkFolder;
      string filePrefix = report.Parameter.FilePrefix;
      int blockCountX;
      int blockCountY;
      int maxValue;
      this.CalcBlockSize(width, height, out blockCountX, out blockCountY, out maxValue);
      double imageRatio = 1.0;
      double sizeDivisor = (double) (maxValue / 1000);
      if (sizeDivisor > 0.0)
        imageRatio /= sizeDivisor;
      double maxLength;
      Point[,] blockCenter;
      Point[,] centerSub;
      Point[,] correctCenterSub;
      int[,] count;
      this.CalcBlockCenter(report, width, height, blockCountX, blockCountY, out blockCenter, out centerSub, out correctCenterSub, out maxLength, out count);
      this.WriteMapImage(width, height, imageRatio, blockCountX, blockCountY, valueScale, blockCenter, centerSub, Brushes.Red, Path.Combine(workFolder, filePrefix + AffineTransAnalyzer.originalMAPSuffix));
      this.WriteMapImage(width, height, imageRatio, blockCountX, blockCountY, valueScale, blockCenter, correctCenterSub, Brushes.Lime, Path.Combine(workFolder, filePrefix + AffineTransAnalyzer.resultMAPSuffix));
    }

    /// <summary>
    /// A failure while rendering or saving is ignored, and the stream is closed in finally whenever
    /// it was opened.
    /// </summary>
    private void WriteMapImage(int width, int height, double imageRatio, int blockCountX, int blockCountY, double valueScale, Point[,] blockCenter, Point[,] points, Brush color, string path)
    {
      FileStream fileStream = null;
      try
      {
        BitmapSource source = this.CreateMAPImage(width, height, imageRatio, blockCountX, blockCountY, valueScale, blockCenter, points, color);
        BitmapFrame frame = BitmapFrame.Create(source);
        fileStream = new FileStream(path, FileMode.Create);
        new PngBitmapEncoder() { Frames = { frame } }.Save(fileStream);
      }
      catch
      {
      }
      finally
      {
        fileStream?.Close();
      }
    }

    /// <summary>
    /// Draws the grid, the per-block vectors, white block-center markers, and grid, point and scale
    /// text, in that order, then disposes the creator after taking the bitmap.
    /// </summary>
    private BitmapSource CreateMAPImage(int width, int height, double imageRatio, int blockCountX, int blockCountY, double valueScale, Point[,] blockCenter, Point[,] points, Brush color)
    {
      double blockWidth = (double) width / (double) blockCountX;
      double blockHeight = (double) height / (double) blockCountY;
      VectorBlockImageCreator blockImageCreator = new VectorBlockImageCreator(width, height, Brushes.Black, imageRatio);
      // Grid line width comes from the shorter side and is at least 1.
      int gridLineWidth = height > width ? (int) Math.Round(this.gridRatio * (double) width, MidpointRounding.AwayFromZero) : (int) Math.Round(this.gridRatio * (double) height, MidpointRounding.AwayFromZero);
      if (gridLineWidth < 1)
        gridLineWidth = 1;
      blockImageCreator.AddGrid(blockCountX, blockCountY, Brushes.Wheat, gridLineWidth);
      // Vector size comes from the shorter block side times imageRatio, with a minimum of 3. For
      // example, a 204.8 px block at ratio 0.5 gives round(10.24) = 10.
      int vectorHeight = blockHeight > blockWidth ? (int) Math.Round(this.TrianglebottomLength * blockWidth * imageRatio, MidpointRounding.AwayFromZero) : (int) Math.Round(this.TrianglebottomLength * blockHeight * imageRatio, MidpointRounding.AwayFromZero);
      if (vectorHeight < 3)
        vectorHeight = 3;
      blockImageCreator.AddVectorBlock(vectorHeight, blockCenter, points, color, valueScale);
      int diameter = height > width ? (int) Math.Round(this.circleRatio * (double) height, MidpointRounding.AwayFromZero) : (int) Math.Round(this.circleRatio * (double) width, MidpointRounding.AwayFromZero);
      // Forces an odd marker size: a diameter of 6 becomes 5 and 7 stays 7. The result is at least
      // 3.
      int markerSize = diameter / 2 * 2 - 1;
      if (markerSize < 3)
        markerSize = 3;
      blockImageCreator.ViewPoint(blockCenter, markerSize, markerSize, Brushes.White);
      blockImageCreator.AddTextGrid(blockCountX, blockCountY);
      blockImageCreator.AddPointText(points, Dock.Top, color);
      blockImageCreator.AddScaleText(valueScale, Dock.Bottom, Brushes.Wheat);
      BitmapSource bitmap = blockImageCreator.GetBitmap();
      blockImageCreator.Dispose();
      return bitmap;
    }

    /// <summary>
    /// Keeps defaultBlockCount on the shorter side and scales the longer side by the aspect ratio.
    /// For example, 3000×2000 gives 15×10 blocks with maxValue 3000. A square image takes the else
    /// branch and gets 10×10.
    /// </summary>
    private void CalcBlockSize(int width, int height, out int blockCountX, out int blockCountY, out int maxValue)
    {
      blockCountX = this.defaultBlockCount;
      blockCountY = this.defaultBlockCount;
      if (height > width)
      {
        double aspectRatio = (double) height / (double) width;
        blockCountY = (int) Math.Round((double) blockCountY * aspectRatio, MidpointRounding.AwayFromZero);
        maxValue = height;
      }
      else
      {
        double aspectRatio = (double) width / (double) height;
        blockCountX = (int) Math.Round((double) blockCountX * aspectRatio, MidpointRounding.AwayFromZero);
        maxValue = width;
      }
    }

    /// <summary>
    /// Assigns each complete pair to the block containing its based center, using truncating
    /// division by block size. It sums the raw and corrected X_Dif/Y_Dif per block, then divides by
    /// the count, and empty blocks get zero vectors. maxLength is the longest of all block
    /// averages, raw or corrected.
    /// </summary>
    private void CalcBlockCenter(AffineParameterReport report, int width, int height, int blockCountX, int blockCountY, out Point[,] blockCenter, out Point[,] centerSub, out Point[,] correctCenterSub, out double maxLength, out int[,] count)
    {
      double blockWidth = (double) width / (double) blockCountX;
      double blockHeight = (double) height / (double) blockCountY;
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
            int blockX = (int) (mainAreaCenter.X / blockWidth);
            int blockY = (int) (pairInfo.MainAreaCenter.Y / blockHeight);
            centerSub[blockY, blockX].X += pairInfo.PointSubAndMain.X_Dif;
            centerSub[blockY, blockX].Y += pairInfo.PointSubAndMain.Y_Dif;
            correctCenterSub[blockY, blockX].X += pairInfo.PointMoveAndMain.X_Dif;
            correctCenterSub[blockY, blockX].Y += pairInfo.PointMoveAndMain.Y_Dif;
            ++count[blockY, blockX];
          }
        }
      }
      double maxSquaredLength = 0.0;
      for (int blockY = 0; blockY < blockCountY; ++blockY)
      {
        for (int blockX = 0; blockX < blockCountX; ++blockX)
        {
          if (count[blockY, blockX] > 0)
          {
            centerSub[blockY, blockX].X = centerSub[blockY, blockX].X / (double) count[blockY, blockX];
            centerSub[blockY, blockX].Y = centerSub[blockY, blockX].Y / (double) count[blockY, blockX];
            correctCenterSub[blockY, blockX].X = correctCenterSub[blockY, blockX].X / (double) count[blockY, blockX];
            correctCenterSub[blockY, blockX].Y = correctCenterSub[blockY, blockX].Y / (double) count[blockY, blockX];
          }
          else
          {
            centerSub[blockY, blockX].X = 0.0;
            centerSub[blockY, blockX].Y = 0.0;
            correctCenterSub[blockY, blockX].X = 0.0;
            correctCenterSub[blockY, blockX].Y = 0.0;
          }
          // Block centers sit one pixel before the geometric middle, e.g. 2000 px over 10 blocks
          // puts block 0 at 100 - 1 = 99.
          blockCenter[blockY, blockX].X = blockWidth / 2.0 + (double) blockX * blockWidth - 1.0;
          blockCenter[blockY, blockX].Y = blockHeight / 2.0 + (double) blockY * blockHeight - 1.0;
          double sourceSquaredLength = centerSub[blockY, blockX].X * centerSub[blockY, blockX].X + centerSub[blockY, blockX].Y * centerSub[blockY, blockX].Y;
          double correctSquaredLength = correctCenterSub[blockY, blockX].X * correctCenterSub[blockY, blockX].X + correctCenterSub[blockY, blockX].Y * correctCenterSub[blockY, blockX].Y;
          double squaredLength = sourceSquaredLength <= correctSquaredLength ? correctSquaredLength : sourceSquaredLength;
          if (squaredLength > maxSquaredLength)
            maxSquaredLength = squaredLength;
        }
      }
      maxLength = Math.Sqrt(maxSquaredLength);
    }

    /// <summary>
    /// ToString returns only the message, so the report shows the text without a type name or stack
    /// trace.
    /// </summary>
    private class AffineTransAnalyzerException : Exception
    {
      public AffineTransAnalyzerException()
      {
      }

      public AffineTransAnalyzerException(string message)
        : base(message)
      {
      }

      public override string ToString()
      {
        return this.Message;
      }
    }
  }
}
