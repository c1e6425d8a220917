using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  /// <summary>
  /// ObjectiveLensShapeInfoエレメントクラス
  /// </summary>
  [Serializable]
  public class ObjectiveLensShapeInfo : ICloneable
  {
    /// <summary>
    /// ObjectiveLensShapeInfoエレメントのXML上の名称
    /// </summary>
    public const string Element_Name = "ObjectiveLensShapeInfo";

    /// <summary>
    /// 環境保存構造扱い対象底面直径 (mm 単位)
    /// <see cref="Environment_Preserve_Structure_Diameter_Threshold"/> より大きく 
    /// 安全側リミットの Z は キャリブレーション面を 基準として規定されていることから 
    /// 特別な措置を要する ものを指す 
    /// 特別な措置とは 移動量を 調整して リミット値 Z を調整し ステージが キャリブレーション面 の 数十 um下げたときに 
    /// あたらないようにすることを指している
    /// </summary>
    private static readonly decimal Environment_Preserve_Structure_Diameter_Threshold = 50m;

    #region プロパティ
    private decimal height = default(decimal);
    private decimal diameter = default(decimal);

    /// <summary>
    /// レンズの高さ[mm]
    /// </summary>
    public decimal Height { get { return height; } set { height = value; } }
    
    /// <summary>
    /// レンズの直径[mm]
    /// </summary>
    public decimal Diameter { get { return diameter; } set { diameter = value; } }

    /// <summary>
    /// 環境保存構造対象か判定する
    /// </summary>
    /// <remarks> underside を CS-AF 盤として使わない 環境保存構造対象 で 希に規定 即ち ICM 型 が いわゆる CV-X 対象ではないもの</remarks>
    public bool IsEnvironmentPreserveStructure
    {
      get
      {
        // For example, Diameter 50 gives false and Diameter 50.1 gives true.
        return Diameter > Environment_Preserve_Structure_Diameter_Threshold;
      }
    }
    #endregion プロパティ

    /// <summary>
    /// XMLからObjectiveLensShapeInfoエレメントを作るためのstaticメソッド。
    /// </summary>
    /// <param name="element">ObjectiveLensShapeInfoエレメント</param>
    /// <returns>ObjectiveLensShapeInfoエレメントファクトリインスタンス</returns>
    public static ObjectiveLensShapeInfo GetInstance(XElement element)
    {
      ObjectiveLensShapeInfo instance = new ObjectiveLensShapeInfo();
      instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
      return instance;
    }

    /// <summary>
    /// ObjectiveLensShapeInfoエレメントを作る。
    /// </summary>
    /// <returns>ObjectiveLensShapeInfoエレメント</returns>
    public XElement GetElement()
    {
      XNamespace ns = ICMSchemaUtil.NS;
      XElement element = new XElement(ns + Element_Name);
      // Height and Diameter are stored as namespaced attributes, not child elements as in
      // MotorsSpecification, so the reader must use Attribute with the same namespace.
      element.SetAttributeValue(ns + "Height", Height);
      element.SetAttributeValue(ns + "Diameter", Diameter);
      return element;
    }

    /// <summary>
    /// XMLから各プロパティの値を入力する。
    /// </summary>
    /// <param name="element">ObjectiveLensShapeInfoエレメント</param>
    /// <param name="ns">名前空間</param>
    private void SetValuesFromXElement(System.Xml.Linq.XElement element, System.Xml.Linq.XNamespace ns)
    {
      // The explicit XAttribute-to-decimal cast throws if the attribute is absent or not numeric,
      // so both attributes are required.
      Height = (decimal)element.Attribute(ns + "Height");
      Diameter = (decimal)element.Attribute(ns + "Diameter");
    }

    /// <summary>
    /// Clone Method
    /// </summary>
    /// <returns>ObjectiveLensShapeInfo</returns>
    public object Clone()
    {
      // MemberwiseClone is enough here because the only fields are two decimal values, so the copy
      // shares no mutable state with the source.
      return (ObjectiveLensShapeInfo)MemberwiseClone();
    }
  }
}
