/*
 * Holds three debug switches (showing the debug menu, a dummy camera device and dummy serial
 * devices) and converts them to and from an XML element in the ICMSchemaUtil.NS namespace, with
 * one attribute per switch named after its property. GetInstance reads an element, GetElement
 * writes one, and GenDefault builds an instance with every switch off.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
   [Serializable]
   public class DebugParameter
   {
      /// <summary>
      /// Element_Name
      /// </summary>
      public const string Element_Name = "DebugParameter";

      #region Properties
      /// <summary>
      /// デバッグ用メニューを表示する
      /// </summary>
      private bool hasDebugMenuShow;
      public bool HasDebugMenuShow
      {
         get
         {
            return this.hasDebugMenuShow;
         }
         set
         {
            this.hasDebugMenuShow = value;
         }
      }
      /// <summary>
      /// カメラでデバッグ用のダミーデバイスを使用する
      /// </summary>
      private bool useDummyCamera;
      public bool UseDummyCamera
      {
         get
         {
            return this.useDummyCamera;
         }
         set
         {
            this.useDummyCamera = value;
         }
      }

      /// <summary>
      /// [IFVS-1320] 高度なソフト改修 寒さに強く 本体へのアクセス時のCOMポートエラーを防ぐ
      /// SerialPortのデバイスをダミーにして、実際にはアクセスしないようにするモード
      /// </summary>
      private bool useDummySerialDevices;
      public bool UseDummySerialDevices
      {
         get
         {
            return this.useDummySerialDevices;
         }
         set
         {
            this.useDummySerialDevices = value;
         }
      }
      #endregion

      #region Functions
      public static DebugParameter GetInstance(XElement element)
      {
         DebugParameter instance = new DebugParameter();
         instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
         return instance;
      }
      public XElement GetElement()
      {
         // プロパティの設定値でXMLを作成する
         XNamespace ns = ICMSchemaUtil.NS;
         var element = new XElement(ns + Element_Name);
         // SetAttributeValue writes a bool as the text "true" or "false", which the bool casts in
         // SetValuesFromXElement read back unchanged.
         element.SetAttributeValue(ns + "HasDebugMenuShow", this.HasDebugMenuShow);
         element.SetAttributeValue(ns + "UseDummyCamera", this.UseDummyCamera);
         element.SetAttributeValue(ns + "UseDummySerialDevices", this.UseDummySerialDevices);

         return element;
      }
      /// <summary>
      /// Every attribute is cast directly to a non-nullable bool, so all three must be present. A
      /// missing attribute makes its cast throw, and a null element throws when its first attribute
      /// is looked up.
      /// </summary>
      private void SetValuesFromXElement(XElement element, XNamespace ns)
      {
         // XMLからプロパティの値を返す
         this.HasDebugMenuShow = (bool)element.Attribute(ns + "HasDebugMenuShow");
         this.UseDummyCamera = (bool)element.Attribute(ns + "UseDummyCamera");
         this.UseDummySerialDevices = (bool)element.Attribute(ns + "UseDummySerialDevices");
      }
      public static DebugParameter GenDefault()
      {
         // All three are false, which is the same as the field defaults, so the result matches a
         // freshly constructed instance.
         var instance = new DebugParameter
         {
            HasDebugMenuShow = false,
            UseDummyCamera = false,
            UseDummySerialDevices = false,
         };

         return instance;
      }
      #endregion
   }
}
