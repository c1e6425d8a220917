/*
 * Finds the images and movies shown as report items for a folder and fills an observable
 * collection with them, up to a maximum count. Plain report folders are listed by supported
 * extension, report-named files first. Manual sampling folders instead give entries for converted
 * output in their Report subfolder: one PNG per TIFF and one MP4 per subfolder, each with its
 * source path, plus any other files already in Report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Welbetor.LS.ICM.Model.Models
{
  /// <summary>
  /// Path is the file to show; DataType is either the file extension or one of the convert markers
  /// below.
  /// </summary>
  public class ReportImgInfo
  {
    public ProcessingData Parent { get; set; }
    public string Path { get; set; }
    public string Name { get; set; }
    public string DataType { get; set; }
  }
  public class ReportImgInfoWithSource : ReportImgInfo
  {
    public string SourcePath { get; set; }

    /// <summary>
    /// True once the converted file at Path exists; for sampling entries Path is the PNG or MP4 in
    /// Report and SourcePath the TIFF or folder it comes from.
    /// </summary>
    public bool HasConvertedData
    {
      get
      {
        return File.Exists(Path);
      }
    }
  }

  public class ReportLoader
  {
    /// <summary>
    /// Extensions are matched exactly and case-sensitively against FileInfo.Extension, so ".PNG" is
    /// not listed.
    /// </summary>
    private static string[] _supportExts = new string[] { ".png", ".jpg", ".avi", ".wmv",".mp4" };

    #region 変換対象情報 開始
    /// <summary>
    /// Used as DataType for sampling entries whose file comes from a conversion, in place of an
    /// extension.
    /// </summary>
    public const string convert_image = "ConvertImage";
    public const string convert_movie="ConvertMovie";

    #endregion 変換対象情報 終了

    #region レポートフォルダ名判定 開始

    /// <summary>
    /// レポートフォルダ名判定メソッド（report / Report / REPORT を含むフォルダ名はレポートフォルダとする）
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool IsReportFolder(string name)
    {
      // Substring match on three casings only: "MyReports" matches, "rePort" does not.
      return ((name.Contains("report") || name.Contains("Report") || name.Contains("REPORT")));
    }

    /// <summary>
    /// サンプリング状態のフォルダ名判定メソッド
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool IsManualSamplingFolder(string name)
    {
      return name.Contains("ManualSampling");
    }

    #endregion レポートフォルダ名判定 終了

    #region レポート用ファイル取得 開始

    /// <summary>
    /// Returns false and leaves the collection untouched when the folder is missing or has no
    /// top-level files; otherwise clears it and returns true, even if no file has a supported
    /// extension.
    /// </summary>
    public static bool LoadReportImages(string reportFolder, int maxItemCount, ProcessingData parent, ref ObservableCollection<ReportImgInfo> reportImages)
    {
      bool result = false;
      DirectoryInfo target = new DirectoryInfo(reportFolder);
      if (!target.Exists)
      {
        return result;
      }

      if (target.GetFiles().Length == 0)
      {
        return result;
      }

      var imageInfoList = GetReportItems(target.FullName, parent, _supportExts);

      reportImages.Clear();
      // OrderBy on !IsReportFolder puts files whose names contain report first and, being stable,
      // keeps the rest in order; e.g. a.png and Report1.png come out as Report1.png, a.png.
      foreach (var item in imageInfoList.OrderBy(item => !IsReportFolder(item.Name)).ToList())
      {
        if (reportImages.Count >= maxItemCount)
        {
          break;
        }
        reportImages.Add(item);
      }
      result = true;
      return result;
    }

    public static bool LoadReportImages(string reportFolder, ProcessingData parent, ref ObservableCollection<ReportImgInfo> reportImages)
    {
      return LoadReportImages(reportFolder, int.MaxValue, parent, ref reportImages);
    }

    /// <summary>
    /// Lists only the directory's top-level files and returns an empty list when it does not exist.
    /// </summary>
    public static IList<ReportImgInfo> GetReportItems(string directory, ProcessingData parent, string[] supportExts)
    {
      if (!Directory.Exists(directory))
      {
        return new List<ReportImgInfo>();
      }
      DirectoryInfo target = new DirectoryInfo(directory);

      return (from f in target.GetFiles() where supportExts.Contains(f.Extension) select new ReportImgInfo { Path = f.FullName, Name = f.Name, DataType = f.Extension, Parent = parent }).ToList();
    }

    /// <summary>
    /// サンプリング用のフォルダにアクセス時、画像とムービー用のデータを取得する。
    /// レポート表示フォルダが存在する場合は、そちらも参照する
    /// </summary>
    /// <param name="reportFolder"></param>
    /// <param name="maxItemCount"></param>
    /// <param name="reportImages"></param>
    /// <returns></returns>
    public static bool LoadSamplingReportData(string reportFolder, int maxItemCount, ProcessingData parent, ref ObservableCollection<ReportImgInfo> reportImages)
    {
      //サンプリング用画像をロードする
      bool result = false;
      DirectoryInfo target = new DirectoryInfo(reportFolder);
      if (!target.Exists)
      {
        return result;
      }

      List<ReportImgInfo> list = new List<ReportImgInfo>();
      GetSamplingReportData(target, parent, ref list, _supportExts);
      reportImages.Clear();
      foreach (var item in list)
      {
        if (reportImages.Count >= maxItemCount)
        {
          break;
        }
        // Parent is set here because entries built by GetSamplingImageData and
        // GetSamplingMovieData leave it unset.
        item.Parent = parent;
        reportImages.Add(item);
      }
      result = true;
      return result;
    }

    public static bool LoadSamplingReportData(string reportFolder, ProcessingData parent, ref ObservableCollection<ReportImgInfo> reportImages)
    {
      return LoadSamplingReportData(reportFolder, int.MaxValue, parent, ref reportImages);
    }

    private static void GetSamplingReportData(DirectoryInfo target, ProcessingData parent, ref List<ReportImgInfo> list, string[] supportExts)
    {
      // A report-named folder is listed directly, a ManualSampling folder gets converted entries,
      // and any other folder adds nothing.
      if (ReportLoader.IsReportFolder(target.Name))
      {
        list.AddRange(GetReportItems(target.FullName, parent, supportExts));
      }
      else
      {
        if (ReportLoader.IsManualSamplingFolder(target.Name))
        {
          GetSamplingImageData(target, ref list);
          GetSamplingMovieData(target, ref list);

          // A ref parameter cannot be used inside a lambda, so the list is captured through this
          // local.
          List<ReportImgInfo> checkList = list;
          // Report files named like an entry already built are dropped, so a PNG converted from a
          // TIFF appears once; e.g. with a.tif and Report holding a.png and b.png, only b.png is
          // added here.
          var reportImageList = GetReportItems(Path.Combine(target.FullName, "Report"), parent, supportExts).Where(item => !checkList.Any(listItem => listItem.Name == item.Name));
          if (reportImageList.Count() > 0)
          {
            list.AddRange(reportImageList.ToList());
          }
        }
      }
    }

    private static void GetSamplingImageData(DirectoryInfo target, ref List<ReportImgInfo> list)
    {
      foreach (FileInfo file in target.GetFiles("*.tif"))
      {
        var name = Path.GetFileNameWithoutExtension(file.Name);
        // The entry points at Report/<name>.png whether or not that file has been made yet.
        FileInfo pngFile = new FileInfo(Path.Combine(target.FullName, "Report", name + ".png"));

        ReportImgInfoWithSource item = new ReportImgInfoWithSource() {
          Name = pngFile.Name,
          Path = pngFile.FullName,
          DataType = ReportLoader.convert_image,
          SourcePath = file.FullName
        };

        list.Add(item);
      }
    }

    private static void GetSamplingMovieData(DirectoryInfo target, ref List<ReportImgInfo> list)
    {
      foreach (DirectoryInfo dir in target.GetDirectories())
      {
        if (IsReportFolder(dir.Name))
        {
          continue;
        }
        // Each non-report subfolder maps to Report/<folder name>.mp4.
        FileInfo pngFile = new FileInfo(Path.Combine(target.FullName, "Report", dir.Name + ".mp4"));
        ReportImgInfoWithSource item = new ReportImgInfoWithSource() {
          Name = pngFile.Name,
          Path = pngFile.FullName,
          DataType = ReportLoader.convert_movie,
          SourcePath = dir.FullName
        };

        list.Add(item);
      }
    }

    #endregion レポート用ファイル取得 終了
  }
}
