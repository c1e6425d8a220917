/*
 * Holds three debug switches of the user setting (show a debug menu, use a dummy camera, use dummy
 * serial devices) and maps them to and from one XML element whose three boolean attributes live in
 * ICMSchemaUtil.NS. GetInstance builds an empty object and fills it through SetValuesFromXElement.
 * GetElement writes the same three attribute names back, so both methods must change together when
 * an attribute is renamed.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// デバッグ用のパラメーター
    /// </summary>
    [Serializable]
    public class DebugParameter
    {
        public const string Element_Name = "DebugParameter";

        private bool hasDebugMenuShow;
        private bool useDummyCamera;
        private bool useDummySerialDevices;

        public bool HasDebugMenuShow
        {
            get
            {
                return hasDebugMenuShow;
            }

            set
            {
                hasDebugMenuShow = value;
            }
        }

        public bool UseDummyCamera
        {
            get
            {
                return useDummyCamera;
            }

            set
            {
                useDummyCamera = value;
            }
        }

        public bool UseDummySerialDevices
        {
            get
            {
                return useDummySerialDevices;
            }

            set
            {
                useDummySerialDevices = value;
            }
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static DebugParameter GetInstance(XElement element)
        {
            // SetValuesFromXElement is private, so this factory is the only way to load from XML;
            // the new instance starts with all three flags false.
            var value = new DebugParameter();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // Booleans are written through XmlConvert as "true" or "false", the forms that the
            // (bool) casts in SetValuesFromXElement accept.
            element.SetAttributeValue(ns + "HasDebugMenuShow", this.HasDebugMenuShow);
            element.SetAttributeValue(ns + "UseDummyCamera", this.UseDummyCamera);
            element.SetAttributeValue(ns + "UseDummySerialDevices", this.UseDummySerialDevices);

            return element;
        }

        /// <summary>
        /// 要素から値設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each cast throws when its attribute is missing, so an element lacking any of the
            // three attributes fails to load instead of falling back to false.
            this.HasDebugMenuShow = (bool)element.Attribute(ns + "HasDebugMenuShow");
            this.UseDummyCamera = (bool)element.Attribute(ns + "UseDummyCamera");
            this.UseDummySerialDevices = (bool)element.Attribute(ns + "UseDummySerialDevices");
        }

        public static DebugParameter GenDefault()
        {
            // All false matches what a freshly constructed instance already holds; the initializer
            // only makes the defaults explicit.
            var ret = new DebugParameter()
            {
                HasDebugMenuShow = false,
                UseDummyCamera = false,
                UseDummySerialDevices = false,
            };

            return ret;
        }
    }
}
