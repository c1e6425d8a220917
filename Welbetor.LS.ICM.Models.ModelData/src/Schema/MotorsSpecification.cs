/*
 * Holds the motor resolution and Z limit settings for one device and converts them to and from an
 * XML element in the ICMSchemaUtil.NS namespace. GetInstance builds an empty object and fills it
 * through SetValuesFromXElement, and GetElement writes the same child names back. The two nullable
 * resolutions are written only when they have a value and read back as null when their element is
 * absent, so a round trip keeps them absent. Two factory methods return preset values that differ
 * only in ZMotorLimit.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  /// <summary>
  /// Motorsエレメントクラス
  /// </summary>
  [Serializable]
  public class MotorsSpecification
  {
    /// <summary>
    ///  MotorsSpecificationエレメントのXML上の名称
    /// </summary>
    public const string Element_Name = "MotorsSpecification";
    
    private decimal xyStageResolution = default(decimal);
    private decimal zMotorResolution = default(decimal);
    private decimal zMotorLimit = default(decimal);
    private decimal? msCorrectionCollarResolution = default(decimal?);
    /// <summary>
    /// ＮＤフィルタモータ位置分解能
    /// </summary>
    private decimal? ndFilterMotorResolution = default(decimal?);

    /// <summary>
    /// XYステージの位置分解能
    /// </summary>
    public decimal XYStageResolution { get { return xyStageResolution; } set { xyStageResolution = value; } }
    
    /// <summary>
    /// Zモーターの位置分解能
    /// </summary>
    public decimal ZMotorResolution { get { return zMotorResolution; } set { zMotorResolution = value; } }
        
    /// <summary>
    /// Zモータの制御可能範囲の最大値
    /// </summary>
    public decimal ZMotorLimit { get { return zMotorLimit; } set { zMotorLimit = value; } }

    #region プロパティ：ZMotorLimitControlSuppression
    /// <summary>
    /// Starts as true, and the reader changes it only when its element exists, so XML without that
    /// element yields true.
    /// </summary>
    private bool zMotorLimitControlSuppression = true;
    /// <summary>
    /// Zモータのリミット制御を抑止するか
    /// </summary> 
    public bool ZMotorLimitControlSuppression
    {
      get { return zMotorLimitControlSuppression; }
      set { zMotorLimitControlSuppression = value; }
    }
    #endregion プロパティ：ZMotorLimitControlSuppression

    /// <summary>
    /// ＭＳコレクションレンズ位置分解能
    /// </summary>
    public decimal? MSCorrectionCollarResolution
    {
      get { return msCorrectionCollarResolution; }
      set { msCorrectionCollarResolution = value; }
    }
    
    /// <summary>
    /// ＮＤフィルタモータ位置分解能
    /// </summary>
    public decimal? NDFilterMotorResolution
    {
      get { return ndFilterMotorResolution; }
      set { ndFilterMotorResolution = value; }
    }

    #region メソッド
    /// <summary>
    /// XMLからMotorsエレメントを作るためのstaticメソッド。
    /// </summary>
    /// <param name="element">Motorsエレメント</param>
    /// <returns>Motorsエレメントファクトリインスタンス</returns>
    public static MotorsSpecification GetInstance(XElement element)
    {
      MotorsSpecification instance = new MotorsSpecification();
      // Reads with the same namespace that GetElement writes with, so the output of GetElement can
      // be passed back here.
      instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
      return instance;
    }

    /// <summary>
    /// Motorsエレメントを作る。
    /// </summary>
    /// <returns>Motorsエレメント</returns>
    public XElement GetElement()
    {
      XNamespace ns = ICMSchemaUtil.NS;
      XElement element = new XElement(ns + Element_Name);
      element.Add(new XElement(ns + "XYStageResolution", XYStageResolution));
      element.Add(new XElement(ns + "ZMotorResolution", ZMotorResolution));
      element.Add(new XElement(ns + "ZMotorLimit", ZMotorLimit));
      // The bool is written as its XML text form, which the explicit bool cast in
      // SetValuesFromXElement parses back.
      element.Add(new XElement(ns + "ZMotorLimitControlSuppression", ZMotorLimitControlSuppression));
      // The child element is left out when the value is null, and the reader turns a missing
      // element back into null.
      if (MSCorrectionCollarResolution.HasValue)
      {
        element.Add(new XElement(ns + "MSCorrectionCollarResolution", MSCorrectionCollarResolution));
      }
      if (NDFilterMotorResolution.HasValue)
      {
        element.Add(new XElement(ns + "NDFilterMotorResolution", NDFilterMotorResolution));
      }
      return element;
    }

    /// <summary>
    /// Motorsエレメントから各プロパティの値を入力する。
    /// </summary>
    /// <param name="element">Motorsエレメント</param>
    /// <param name="ns">名前空間</param>
    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      // These three elements are required: the explicit decimal cast throws ArgumentNullException
      // when the element is missing and FormatException when its text is not a valid decimal.
      XYStageResolution = (decimal)element.Element(ns + "XYStageResolution");
      ZMotorResolution = (decimal)element.Element(ns + "ZMotorResolution");
      ZMotorLimit = (decimal)element.Element(ns + "ZMotorLimit");
      // A missing element keeps the field's current value instead of throwing, which is true for
      // an instance created by GetInstance.
      var zMotorLimitControlSuppressionElem = element.Element(ns + "ZMotorLimitControlSuppression"); //4.7対応
      if (zMotorLimitControlSuppressionElem != null)
      {
        ZMotorLimitControlSuppression = (bool)zMotorLimitControlSuppressionElem;
      }
      if (element.Element(ns + "MSCorrectionCollarResolution") != null)
      {
        MSCorrectionCollarResolution = (decimal)element.Element(ns + "MSCorrectionCollarResolution");
      }
      else
      {
        // Set to null explicitly so that an absent element clears any value the instance held
        // before.
        MSCorrectionCollarResolution = null;
      }
      if (element.Element(ns + "NDFilterMotorResolution") != null)
      {
        NDFilterMotorResolution = (decimal)element.Element(ns + "NDFilterMotorResolution");
      }
      else
      {
        NDFilterMotorResolution = null;
      }
    }

    /// <summary>
    /// ICM 用の既定値を生成
    /// </summary>
    /// <returns>MotorsSpecification</returns>
    public static MotorsSpecification GenDefault_ICM()
    {
      // The ICM preset leaves ZMotorLimitControlSuppression unset, so it stays true. Its only
      // difference from the CV1000 preset is the Z limit: 23.7 here.
      return new MotorsSpecification()
      {
        XYStageResolution = 0.1m,
        ZMotorResolution = 0.1m,
        ZMotorLimit = 23.7m,
        MSCorrectionCollarResolution = 0.0076335877862595419847328244m,
        NDFilterMotorResolution = 0.0076335877862595419847328244m
      };
    }

    /// <summary>
    /// CV1000 用の既定値を生成
    /// </summary>
    /// <returns>MotorsSpecification</returns>
    public static MotorsSpecification GenDefault_CV1000()
    {
      // Uses the same values as the ICM preset except for ZMotorLimit, which is 28 instead of
      // 23.7.
      return new MotorsSpecification()
      {
        XYStageResolution = 0.1m,
        ZMotorResolution = 0.1m,
        ZMotorLimit = 28m,
        MSCorrectionCollarResolution = 0.0076335877862595419847328244m,
        NDFilterMotorResolution = 0.0076335877862595419847328244m
      };
    }
    #endregion メソッド
  }
}
