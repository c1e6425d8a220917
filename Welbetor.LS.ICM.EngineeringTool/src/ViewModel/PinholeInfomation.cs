/*
 * Holds one pinhole measurement: a centroid, X and Y pixel profiles of 15 values each, and a peak
 * intensity. It judges pass or fail with the rule chosen by the PinholeStandard given at
 * construction. Both thresholds are fixed fractions of MaxIntensity. Reading IsPass also writes
 * the count properties, so read the counts after IsPass. Setting MaxIntensity re-raises the
 * thresholds and IsPass, but filling the arrays raises nothing.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Microsoft.Win32;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
  public class PinholeInfomation : ViewModelBase
  {
    private int centroidX;
    public int CentroidX
    {
      get => centroidX;
      set
      {
        centroidX = value;
        RaisePropertyChanged();
      }
    }

    private int centroidY;

    public int CentroidY
    {
      get => centroidY;
      set
      {
        centroidY = value;
        RaisePropertyChanged();
      }
    }
    /// <summary>
    /// These are public fields of fixed length 15 unless replaced; writing elements sends no change
    /// notification, so IsPass must be re-read or MaxIntensity re-set.
    /// </summary>
    public int[] XPixelData = new int[15];
    public int[] YPixelData = new int[15];

    private int maxIntensity;
    /// <summary>
    /// For example, 1000 gives an upper threshold of 850 and a lower one of 50. The int cast
    /// truncates, so 999 gives 849 and 50, and any value under 20 gives a lower threshold of 0.
    /// </summary>
    public int MaxIntensity
    {
      get => maxIntensity;
      set
      {
        maxIntensity = value;
        RaisePropertyChanged();
        RaisePropertyChanged(nameof(UpperThreshIntensity));
        RaisePropertyChanged(nameof(UnderThreshIntensity));
        RaisePropertyChanged(nameof(IsPass));
      }
    }
    /// <summary>
    /// メーカー選択している機種
    /// Ver0:旧ピンホール
    /// Ver1:リサジューピンホール
    /// </summary>
    private PinholeStandard pinholeStandard;

    /// <summary>
    /// The standard cannot be changed after construction, so the rule IsPass uses is fixed for the
    /// object's lifetime.
    /// </summary>
    public PinholeInfomation(PinholeStandard standard)
    {
      this.pinholeStandard = standard;
    }


    /// <summary>
    /// CCDセンサー測距飽和検出レベル
    /// 0.85 * Max
    /// </summary>
    /// <returns></returns>
    public int UpperThreshIntensity => (int)(maxIntensity * 0.85);

    /// <summary>
    /// ノイズ許容レベル
    /// </summary>
    /// <returns></returns>
    public int UnderThreshIntensity => (int)(maxIntensity * 0.05);

    /// <summary>
    /// These counts are written only while IsPass is evaluated; the Ver0 path writes only the Under
    /// counts, so the Upper counts keep whatever they held before.
    /// </summary>
    public int UpperCountX { get; set; }
    public int UpperCountY { get; set; }

    public int UnderCountX { get; set; }
    public int UnderCountY { get; set; }

    public bool IsPass
    {
      get
      {
        // An empty profile returns false before any count is updated.
        if (XPixelData.Count() == 0 || YPixelData.Count() == 0)
          return false;

        if (pinholeStandard == PinholeStandard.Ver0)//メーカー選択している機種からの判定分岐
        {
          return DicisionPassVer0();
        }
        else
        {
          return DicisionPassVer1();
        }
      }
    }

    #region メーカー選択に応じた判定メソッド

    /// <summary>
    /// Ver0(旧ピンホールの場合)の判定ロジック
    /// </summary>
    /// <returns></returns>
    private bool DicisionPassVer0()
    {

      //ノイズ許容ライン以上の画素数
      var underThresh = UnderThreshIntensity;
      // Ver0 counts values strictly above the lower threshold. With a peak of 1000 (threshold 50),
      // the result is true only if each axis has at most 11 of its 15 values above 50.
      UnderCountX = XPixelData.Where(i => i > underThresh).ToList().Count;
      UnderCountY = YPixelData.Where(i => i > underThresh).ToList().Count;

      //ノイズ許容ライン以上の画素数が12未満の場合はPASS
      return UnderCountX < 12 && UnderCountY < 12;
    }

    /// <summary>
    /// Ver1(リサジューピンホールの場合)の判定ロジック
    /// </summary>
    /// <returns></returns>
    private bool DicisionPassVer1()
    {
      //センサー露出飽和検出ラインの画素数
      var upperThresh = UpperThreshIntensity;
      // Ver1 counts values strictly above the upper threshold here, and below it counts values
      // strictly below the lower threshold, the opposite direction from Ver0.
      UpperCountX = XPixelData.Where(i => i > upperThresh).ToList().Count;
      UpperCountY = YPixelData.Where(i => i > upperThresh).ToList().Count;

      //ノイズ許容ラインの画素数
      var underThresh = UnderThreshIntensity;
      UnderCountX = XPixelData.Where(i => i < underThresh).ToList().Count;
      UnderCountY = YPixelData.Where(i => i < underThresh).ToList().Count;

      // The result is true only when both axes have at least 5 values above the upper threshold
      // and both have at least 4 below the lower one. For example, a peak of 1000 with 5 values
      // over 850 and 4 under 50 on each axis returns true.
      var XNG = UpperCountX >= 5 && UpperCountY >= 5;
      var YNG = UnderCountX >= 4 && UnderCountY >= 4;

      return XNG && YNG;
    }

    #endregion

  }
}
