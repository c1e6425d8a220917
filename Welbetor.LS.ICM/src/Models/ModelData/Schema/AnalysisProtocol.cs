/*
 * Holds one analysis protocol and converts it to and from an XML element in the ICMSchemaUtil
 * namespace. GetInstance starts from a default instance and overwrites its fields from the
 * element's attributes and children. GetElement writes them back in a fixed order: correction,
 * sequence, object-detect list, the optional link and feature settings, then the view setting.
 * Clone gives the nested settings their own copies, copying the view setting by a round trip
 * through XML, while ReferClone shares every reference with the source. ToViewSetting and
 * GetAnalysisViewSetting hand the protocol's region list and common setting to an
 * AnalysisViewSetting by reference. FeatureInfo describes one feature column and builds an
 * identifying name and a display caption from its type, channel and aggregate function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  /// <summary>
  /// XML格納クラス
  /// </summary>
  [Serializable]
  public class AnalysisProtocol : ICloneable
  {
    #region 定数 

    /// <summary>
    /// 構造バージョン４(==4.0)
    /// </summary>
    public const string Struct_Version = "4.0";

    /// <summary>
    /// 構造バージョン４(==4.0)
    /// </summary>
    public const string Struct_Version4 = "4.0";

    /// <summary>
    /// 構造バージョン３(==3.0)
    /// </summary>
    public const string Struct_Version3 = "3.0";

    /// <summary>
    /// 構造バージョン２(==2.0)
    /// </summary>
    public const string Struct_Version2 = "2.0";

    /// <summary>
    /// 構造バージョン１(==1.0)
    /// </summary>
    public const string Struct_Version1 = "1.0";

    /// <summary>
    /// エレメント名
    /// </summary>
    public const string Element_Name = "AnalysisProtocol";

    /// <summary>
    /// ObjectDetectSettingList エレメント名
    /// </summary>
    public const string ObjectDetectSettingList_Element_Name = "ObjectDetectSettingList";

    #endregion
    #region メンバ

    /// <summary>
    /// 構造バージョン
    /// </summary>
    private string structVersion;

    /// <summary>
    /// 解析対象のオブジェクトリンク定義情報
    /// </summary>
    private ObjectLinkSetting objectLinkSetting;

    /// <summary>
    /// 特徴量定義のプロトコル情報
    /// </summary>
    private FeatureSetting featureSetting;

    /// <summary>
    /// Defaults to true, and SetValuesFromXElement also falls back to true when the DoAnalyze
    /// attribute is absent, so a missing attribute and a new instance agree.
    /// </summary>
    private bool doAnalyze = true;

    /// <summary>
    /// Starts from GenDefault so a new protocol can be serialized at once; GetElement calls
    /// GetElement on this value without a null check.
    /// </summary>
    private CorrectionSetteing correctionSetteing = CorrectionSetteing.GenDefault();

    /// <summary>
    /// Same reason as the correction setting: GetElement uses it unconditionally, so a default
    /// exists from construction.
    /// </summary>
    private AnalysisSequenceSetting analysisSequenceSetting = AnalysisSequenceSetting.GenDefault();

    /// <summary>
    /// 形状検出設定リスト
    /// </summary>
    private List<ObjectDetectSetting> objectDetectSettingList = new List<ObjectDetectSetting>();

    /// <summary>
    /// 解析設定リスト
    /// </summary>
    private AnalysisViewSetting viewSetting = new AnalysisViewSetting();
    #endregion

    #region  コンストラクタ

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AnalysisProtocol()
    {
      // New instances carry the current structure version "4.0"; loading replaces it with whatever
      // the file stores, which is null when the attribute is missing.
      this.StructVersion = Struct_Version;
    }

    #endregion

    #region プロパティ

    /// <summary>構造バージョン</summary>
    public string StructVersion
    {
      get { return this.structVersion; }
      set { this.structVersion = value; }
    }

    public bool DoAnalyze
    {
      get { return this.doAnalyze; }
      set { this.doAnalyze = value; }
    }

    public CorrectionSetteing CorrectionSetteing
    {
      get { return this.correctionSetteing; }
      set { this.correctionSetteing = value; }
    }

    public AnalysisSequenceSetting AnalysisSequenceSetting
    {
      get { return this.analysisSequenceSetting; }
      set { this.analysisSequenceSetting = value; }
    }

    /// <summary>形状検出設定リスト</summary>
    public List<ObjectDetectSetting> ObjectDetectSettingList
    {
      get { return this.objectDetectSettingList; }
      set { this.objectDetectSettingList = value; }
    }

    /// <summary>
    /// 解析対象のオブジェクトリンク定義情報
    /// </summary>
    public ObjectLinkSetting ObjectLinkSetting
    {
      get { return this.objectLinkSetting; }
      set { this.objectLinkSetting = value; }
    }

    /// <summary>
    /// 特徴量定義のプロトコル情報
    /// </summary>
    public FeatureSetting FeatureSetting
    {
      get { return this.featureSetting; }
      set { this.featureSetting = value; }
    }

    /// <summary>解析設定リスト</summary>
    public AnalysisViewSetting ViewSetting
    {
      get { return this.viewSetting; }
      set { this.viewSetting = value; }
    }

    /// <summary>
    /// 画像解析設定情報の基となるビューの設定情報を所得する。
    /// </summary>
    /// <returns></returns>
    public AnalysisViewSetting GetAnalysisViewSetting()
    {
      // The returned view gets its own FileInformation, using ImageViewSetting's element name,
      // version "1.0", and the current time and user. ToViewSetting then fills in its lists by
      // reference, so edits to the returned view's region list change this protocol too.
      AnalysisViewSetting view = new AnalysisViewSetting();
      view.FileInformation = new FileInformation()
        {
          Version = Struct_Version1,
          Name = ImageViewSetting.Element_Name,
          CreateTime = DateTimeOffset.Now,
          CreateUser = Environment.UserName,
        };
      this.ToViewSetting(ref view);
      return view;
    }

    /// <summary>
    /// After the call, the given setting and this protocol share the same region list and common
    /// setting objects, and a change made through either is seen by both. The method only assigns
    /// properties on the object passed in and never reassigns the reference.
    /// </summary>
    public void ToViewSetting(ref AnalysisViewSetting setting)
    {
      // Clears the caller's current list before replacing it, unless it is already this protocol's
      // list; if that list is shared with another object, that object also sees it emptied.
      if (!ReferenceEquals(setting.RegionViewSettingList, this.viewSetting.RegionViewSettingList))
        setting.RegionViewSettingList.Clear();
      // 浅いコピー
      setting.RegionViewSettingList = this.viewSetting.RegionViewSettingList;
      setting.CommonSetting = this.viewSetting.CommonSetting;
    }
    #endregion

    #region メソッド

    /// <summary>
    /// インスタンス取得
    /// </summary>
    /// <param name="element">XML Element情報</param>
    /// <returns>XML格納モデルのインスタンス</returns>
    public static AnalysisProtocol GetInstance(XElement element)
    {
      // Fields whose XML children are absent keep the constructor's values: null for the link and
      // feature settings, and an empty AnalysisViewSetting for the view.
      AnalysisProtocol analysisProtocol = new AnalysisProtocol();
      analysisProtocol.SetValuesFromXElement(element, ICMSchemaUtil.NS);
      return analysisProtocol;
    }

    /// <summary>
    /// XML Element取得
    /// </summary>
    /// <returns>XML Element情報</returns>
    public XElement GetElement()
    {
      var ns = ICMSchemaUtil.NS;
      XElement analysisProtocol = new XElement(ns + Element_Name);
      // The bool is written through LINQ to XML's conversion as "true" or "false", which the bool
      // cast in SetValuesFromXElement reads back.
      analysisProtocol.SetAttributeValue(ns + "StructVersion", this.StructVersion);
      analysisProtocol.SetAttributeValue(ns + "DoAnalyze", this.DoAnalyze);

      // These two children are written without a null check, so neither property may be set to
      // null before serializing.
      analysisProtocol.Add(this.CorrectionSetteing.GetElement());
      analysisProtocol.Add(this.AnalysisSequenceSetting.GetElement());
      // The list element is written even when the list is empty, because
      // GetInstanceObjectDetectSettingList needs the element to exist on reload.
      analysisProtocol.Add(this.GetElementObjectDetectSettingList());

      // The link and feature settings are left out when null. On load, their absence leaves them
      // null again, so null round-trips.
      if (this.ObjectLinkSetting != null)
        analysisProtocol.Add(this.ObjectLinkSetting.GetElement());
      if (this.FeatureSetting != null)
        analysisProtocol.Add(this.FeatureSetting.GetElement());
      // Here the flag passed to the view's GetElement is fixed at false, whereas Clone passes
      // whether FileInformation is set.
      analysisProtocol.Add(this.ViewSetting.GetElement(false));

      return analysisProtocol;
    }

    /// <summary>
    /// XMLから値を取り込むメソッド
    /// </summary>
    /// <param name="element">XML Element情報</param>
    /// <param name="ns">nameSpace</param>
    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      // The version is taken as stored, and no conversion between the Struct_Version constants
      // happens here.
      this.StructVersion = (string)element.Attribute(ns + "StructVersion");
      var eDo = element.Attribute(ns + "DoAnalyze");
      this.DoAnalyze = eDo != null ? (bool)eDo : true;

      // Unlike the three optional children below, these two children are passed on without a
      // presence check.
      this.CorrectionSetteing = CorrectionSetteing.GetInstance(element.Element(ns + "CorrectionSetteing"));
      this.AnalysisSequenceSetting = AnalysisSequenceSetting.GetInstance(element.Element(ns + "AnalysisSequenceSetting"));

      // This element must be present, because the helper enumerates its children directly.
      this.ObjectDetectSettingList
        = GetInstanceObjectDetectSettingList(element.Element(ns + ObjectDetectSettingList_Element_Name));

      XElement ele;

      ele = element.Element(ns + "ObjectLinkSetting");
      if (ele != null)
        this.ObjectLinkSetting = ObjectLinkSetting.GetInstance(ele);

      ele = element.Element(ns + "FeatureSetting");
      if (ele != null)
        this.FeatureSetting = FeatureSetting.GetInstance(ele);

      // When there is no AnalysisViewSetting child, the empty view created by the field
      // initializer is kept.
      ele = element.Element(ns + "AnalysisViewSetting");
      if (ele != null)
        this.ViewSetting = AnalysisViewSetting.GetInstance(ele);
    }

    /// <summary>
    /// AnalysisSetting XML Element取得
    /// </summary>
    /// <returns>AnalysisSetting XML Element情報</returns>
    private XElement GetElementObjectDetectSettingList()
    {
      var ns = ICMSchemaUtil.NS;
      var analysisSetting = new XElement(ns + ObjectDetectSettingList_Element_Name);

      // Items are written in list order, and reading takes the children in document order, so the
      // order survives a round trip.
      for (var i = 0; i < this.ObjectDetectSettingList.Count; i++)
      {
        analysisSetting.Add(this.ObjectDetectSettingList[i].GetElement());
      }
      return analysisSetting;
    }

    /// <summary>
    /// ObjectDetectSettingList XML Element情報から値を所得する
    /// </summary>
    /// <param name="element">ObjectDetectSettingList XML Element情報</param>
    /// <returns>ObjectDetectSettingList</returns>
    private static List<ObjectDetectSetting> GetInstanceObjectDetectSettingList(XElement element)
    {
      var list = new List<ObjectDetectSetting>();
      // Every child is parsed as an ObjectDetectSetting whatever its name. A null element throws a
      // NullReferenceException here.
      IEnumerable<XElement> elements = element.Elements();
      foreach (XElement ele in elements)
      {
        list.Add(ObjectDetectSetting.GetInstance(ele));
      }

      return list;
    }
    #endregion

    #region ICloneable メンバ

    /// <summary>
    /// インスタンスのコピーを取得する
    /// </summary>
    /// <returns>AnalysisProtocol</returns>
    public object Clone()
    {
      // MemberwiseClone copies StructVersion and DoAnalyze by value and every reference as is, and
      // each nested setting is then replaced with a copy. The view setting is copied by
      // serializing and re-parsing it, including FileInformation only when one exists. The
      // object-detect list is rebuilt with a clone of each item; when the source list is null, the
      // copy keeps that null.
      AnalysisProtocol ret = this.MemberwiseClone() as AnalysisProtocol;
      ret.CorrectionSetteing = this.CorrectionSetteing == null ? null : this.CorrectionSetteing.Clone() as CorrectionSetteing;
      ret.AnalysisSequenceSetting = this.AnalysisSequenceSetting == null ? null : this.AnalysisSequenceSetting.Clone() as AnalysisSequenceSetting;
      ret.ObjectLinkSetting = this.ObjectLinkSetting == null ? null : this.ObjectLinkSetting.Clone() as ObjectLinkSetting;
      ret.FeatureSetting = this.FeatureSetting == null ? null : this.FeatureSetting.Clone() as FeatureSetting;
      ret.ViewSetting = this.ViewSetting == null ? null : AnalysisViewSetting.GetInstance(this.ViewSetting.GetElement(this.ViewSetting.FileInformation != null));
      if (this.ObjectDetectSettingList != null)
      {
        ret.ObjectDetectSettingList = new List<ObjectDetectSetting>();
        foreach (ObjectDetectSetting setting in this.ObjectDetectSettingList)
        {
          ret.ObjectDetectSettingList.Add(setting.Clone() as ObjectDetectSetting);
        }
      }
      return ret;
    }

    /// <summary>
    /// 解析プロトコル設定画面でしか使わないClone。
    /// </summary>
    /// <returns></returns>
    public object ReferClone()
    {
      // This is a shallow copy: all nested settings and the object-detect list are the same
      // objects as in the source. Editing their contents through the copy changes the source, but
      // assigning a new object to a property of the copy does not.
      AnalysisProtocol ret = this.MemberwiseClone() as AnalysisProtocol;
      return ret;
    }
    #endregion
  }
  /// <summary>
  /// Describes one feature value. TargetObjectNode, FeatureType, GroupFunction, Caption, DataType,
  /// Unit, DecimalPlace and TargetChannel are each optional, except that DataType is always passed
  /// to SetAttributeValue.
  /// </summary>
  [Serializable]
  public class FeatureInfo : ICloneable
  {
    /// <summary>
    /// エレメント名
    /// </summary>
    public const string Element_Name = "FeatureInfo";

    /// <summary>
    /// Supplies the short tag that both ToName and ToCaption append for the group function. A
    /// function missing from this map makes the indexer throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<GroupFunctionType, string> GroupFunctionTypeToShortName = new Dictionary<GroupFunctionType, string>()
    {
      {GroupFunctionType.Average,"AVG"},
      {GroupFunctionType.Count,"COUNT"},
      {GroupFunctionType.Max,"MAX"},
      {GroupFunctionType.Median,"MEDIAN"},
      {GroupFunctionType.Min,"MIN"},
      {GroupFunctionType.StandardDeviation,"SD"},
      {GroupFunctionType.Sum,"SUM"},
    };


    #region プロパティ

    /// <summary>TargetObjectNode</summary>
    public String TargetObjectNode
    {
      get { return this.targetObjectNode; }
      set { this.targetObjectNode = value; }
    }
    /// <summary>Feature</summary>
    public String FeatureType
    {
      get { return this.featureType; }
      set { this.featureType = value; }
    }
    /// <summary>GroupFunction</summary>
    public GroupFunctionType? GroupFunction
    {
      get { return this.groupFunction; }
      set { this.groupFunction = value; }
    }
    /// <summary>キャプション</summary>
    public String Caption
    {
      get { return this.caption; }
      set { this.caption = value; }
    }
    /// <summary>データタイプ</summary>
    public String DataType
    {
      get { return this.dataType; }
      set { this.dataType = value; }
    }
    /// <summary>単位</summary>
    public String Unit
    {
      get { return this.unit; }
      set { this.unit = value; }
    }
    /// <summary>小数点位置(nullは向こうで決める)</summary>
    public int? DecimalPlace
    {
      get { return this.decimalPlace; }
      set { this.decimalPlace = value; }
    }
    /// <summary>チャンネル(対象数値がない場合はnull)</summary>
    public int? TargetChannel
    {
      get { return this.targetChannel; }
      set { this.targetChannel = value; }
    }

    #endregion


    /// <summary>
    /// ユニークとなる名前を生成する。
    /// </summary>
    /// <returns></returns>
    public string ToName()
    {
      return this.ToName(null);
    }
    /// <summary>
    /// ユニークとなる名前を生成する。
    /// </summary>
    /// <returns></returns>
    public string ToName(string linkName)
    {
      // Each non-null part is appended with no separator between link, type and channel. For
      // example, link "A", type "Area", channel 2 and Average give "AAreaCH2_AVG". When every part
      // is null, the result is "".
      StringBuilder name = new StringBuilder();
      if (linkName != null)
      {
        name.Append(linkName);
      }
      if (this.featureType != null)
      {
        name.Append(this.featureType);
      }

      if (this.targetChannel != null)
      {
        name.Append("CH" + this.targetChannel.Value);
      }

      if (this.groupFunction != null)
      {
        name.Append("_" + GroupFunctionTypeToShortName[this.groupFunction.Value]);
      }

      return name.ToString();

    }

    /// <summary>
    /// 表示用の名前を生成する。
    /// </summary>
    /// <returns></returns>
    public string ToCaption(string linkName)
    {
      // Each part is appended followed by one space, and a non-empty caption replaces the type and
      // channel parts. For example, link "L", no caption, type "Area", channel 1 and Max give "(L)
      // Area CH1 MAX".
      StringBuilder value = new StringBuilder();

      if (linkName != null && linkName != "")
      {
        value.Append("(" + linkName + ") ");
      }

      if (this.caption == null || this.caption == "")
      {
        if (this.featureType != null)
        {
          value.Append(this.featureType + " ");
        }
        if (this.targetChannel != null)
        {
          value.Append("CH" + this.targetChannel + " ");
        }
      }
      else
      {
        value.Append(this.caption + " ");
      }

      if (this.groupFunction != null)
      {
        // ここでスペースが入る
        value.Append(GroupFunctionTypeToShortName[this.groupFunction.Value] + " ");
      }

      // When nothing was appended, the method returns "" early, because the trim below would
      // otherwise call ToString with length -1.
      if (value.Length == 0)
      {
        return "";
      }

      // Drops the single trailing space. With only a link name, "(L) " becomes "(L)".
      return value.ToString(0, value.Length - 1);

    }

    #region メソッド
    /// <summary>
    /// インスタンス取得
    /// </summary>
    /// <param name="element">XML Element情報</param>
    /// <returns>XML格納モデルのインスタンス</returns>
    public static FeatureInfo GetInstance(XElement element)
    {
      FeatureInfo featureInfo = new FeatureInfo();
      featureInfo.SetValuesFromXElement(element, ICMSchemaUtil.NS);
      return featureInfo;
    }

    /// <summary>
    /// XML Element取得
    /// </summary>
    /// <returns>XML Element情報</returns>
    public XElement GetElement()
    {
      var ns = ICMSchemaUtil.NS;
      var element = new XElement(ns + Element_Name);

      // The property is stored under the attribute name "TargetSubNode", and SetValuesFromXElement
      // reads the same name, so it round-trips.
      if (this.TargetObjectNode != null)
      {
        element.SetAttributeValue(ns + "TargetSubNode", this.TargetObjectNode);
      }
      if (this.FeatureType != null)
      {
        element.SetAttributeValue(ns + "FeatureType", this.FeatureType);
      }
      if (this.GroupFunction != null)
      {
        // The enum value is written as its name, which Enum.Parse reads back on load.
        element.SetAttributeValue(ns + "GroupFunction", this.GroupFunction);
      }
      if (this.Caption != null)
      {
        element.SetAttributeValue(ns + "Caption", this.Caption);
      }
      // A null DataType makes SetAttributeValue leave the attribute out, and loading then yields
      // null again.
      element.SetAttributeValue(ns + "DataType", this.DataType);
      if (this.unit != null)
      {
        element.SetAttributeValue(ns + "Unit", this.Unit);
      }

      if (this.DecimalPlace != null)
      {
        element.SetAttributeValue(ns + "DecimalPlace", this.DecimalPlace);
      }
      if (this.TargetChannel != null)
      {
        element.SetAttributeValue(ns + "TargetChannel", this.TargetChannel);
      }

      return element;
    }

    /// <summary>
    /// XMLから値を取り込むメソッド
    /// </summary>
    /// <param name="element">XML Element情報</param>
    /// <param name="ns">nameSpace</param>
    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      XAttribute att;
      att = element.Attribute(ns + "TargetSubNode");
      if (att != null)
        this.TargetObjectNode = (string)att;

      att = element.Attribute(ns + "FeatureType");
      if (att != null)
        this.FeatureType = (string)att;

      att = element.Attribute(ns + "GroupFunction");
      if (att != null)
      {
        // Enum.Parse accepts a member name or numeric text, and throws ArgumentException on text
        // it cannot match.
        this.GroupFunction = (GroupFunctionType)Enum.Parse(typeof(GroupFunctionType), att.Value);
      }
      att = element.Attribute(ns + "Caption");
      if (att != null)
        this.Caption = (string)att;

      this.DataType = (string)element.Attribute(ns + "DataType");
      att = element.Attribute(ns + "Unit");
      if (att != null)
        this.Unit = (string)att;

      att = element.Attribute(ns + "DecimalPlace");
      // The int casts throw FormatException on non-integer text.
      if (att != null)
        this.DecimalPlace = (int)att;
      att = element.Attribute(ns + "TargetChannel");
      if (att != null)
        this.TargetChannel = (int)att;
    }
    #endregion
    #region メンバ

    /// <summary>
    /// TargetSubNode
    /// </summary>
    private string targetObjectNode;

    /// <summary>
    /// Feature
    /// </summary>
    private string featureType;

    /// <summary>
    /// GroupFunction
    /// </summary>
    private GroupFunctionType? groupFunction;

    /// <summary>
    /// キャプション
    /// </summary>
    private string caption;

    /// <summary>
    /// データタイプ
    /// </summary>
    private string dataType;

    /// <summary>
    /// 単位
    /// </summary>
    private string unit;

    /// <summary>
    /// 小数点位置(nullは向こうで決める)
    /// </summary>
    private int? decimalPlace;

    /// <summary>
    /// チャンネル(対象数値がない場合はnull)
    /// </summary>
    private int? targetChannel;
    #endregion

    #region ICloneable メンバ

    public object Clone()
    {
      // A shallow copy is enough, because every field is a string or a nullable value type and
      // strings cannot be changed in place.
      return this.MemberwiseClone();
    }

    #endregion
  }
}
