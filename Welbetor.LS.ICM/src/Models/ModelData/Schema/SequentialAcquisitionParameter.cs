/*
 * Keeps the frame-rate settings for sequential acquisition: whether the FPS setting is shown in
 * the UI, whether the FPS limiter is on, and its limit, stored as three attributes of one element.
 * GetInstance reads all three and GetElement writes them back under the same names. GenDefault
 * supplies the values used when no element has been saved.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class SequentialAcquisitionParameter
    {
        public const string Element_Name = "SequentialAcquisitionParameter";

        /// <summary>FPS設定 UI表示可否</summary>
        private bool isShowingFPSSettingEnabled;

        /// <summary>FPS Limitter 有効</summary>
        private bool isFPSLimitterEnabled;

        /// <summary>FPS Limitter 設定</summary>
        private int fpsLimitterSetting;

        /// <summary>FPS設定 UI表示可否</summary>
        public bool IsShowingFPSSettingEnabled
        {
            get
            {
                return this.isShowingFPSSettingEnabled;
            }

            set
            {
                this.isShowingFPSSettingEnabled = value;
            }
        }

        /// <summary>FPS Limitter 有効</summary>
        public bool IsFPSLimitterEnabled
        {
            get
            {
                return this.isFPSLimitterEnabled;
            }

            set
            {
                this.isFPSLimitterEnabled = value;
            }
        }

        /// <summary>FPS Limitter 設定</summary>
        public int FpsLimitterSetting
        {
            get
            {
                return this.fpsLimitterSetting;
            }

            set
            {
                this.fpsLimitterSetting = value;
            }
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static SequentialAcquisitionParameter GetInstance(XElement element)
        {
            var value = new SequentialAcquisitionParameter();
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

            // The booleans and the integer are formatted by XmlConvert, matching what the casts in
            // SetValuesFromXElement parse.
            element.SetAttributeValue(ns + "IsShowingFPSSettingEnabled", this.IsShowingFPSSettingEnabled);
            element.SetAttributeValue(ns + "IsFPSLimitterEnabled", this.IsFPSLimitterEnabled);
            element.SetAttributeValue(ns + "FpsLimitterSetting", this.FpsLimitterSetting);

            return element;
        }

        /// <summary>
        /// 要素から値設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each cast throws when its attribute is missing, so a saved element must carry all
            // three attributes.
            this.IsShowingFPSSettingEnabled = (bool)element.Attribute(ns + "IsShowingFPSSettingEnabled");
            this.IsFPSLimitterEnabled = (bool)element.Attribute(ns + "IsFPSLimitterEnabled");
            // Any int is accepted; no range is checked here, so a zero or negative limit loads as
            // is.
            this.FpsLimitterSetting = (int)element.Attribute(ns + "FpsLimitterSetting");
        }

        public static SequentialAcquisitionParameter GenDefault()
        {
            // The default turns the limiter on at 15 and hides the FPS setting. A saved default
            // therefore reads IsShowingFPSSettingEnabled="false", IsFPSLimitterEnabled="true" and
            // FpsLimitterSetting="15".
            var ret = new SequentialAcquisitionParameter()
            {
                IsFPSLimitterEnabled = true,
                FpsLimitterSetting = 15,
                IsShowingFPSSettingEnabled = false,
            };

            return ret;
        }
    }
}
