/*
 * Holds the path to the Python executable, stored as the PythonExe attribute of one XML element.
 * GetInstance reads it, GetElement writes it, GenDefault uses a fixed install path, and Clone
 * makes a memberwise copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class PythonSetting : ICloneable
    {
        #region Const
        public const string Element_Name = "PythonSetting";
        private const string DefaultPythonPath = @"C:\Program Files\Python39\python.exe";
        #endregion

        /// <summary>Pythonのパス</summary>
        private string pythonExe;

        /// <summary>
        /// Pythonのパス の取得、設定を行います。
        /// </summary>
        /// <value>PythonExe</value>
        public string PythonExe
        {
            get { return pythonExe; }
            set { pythonExe = value; }
        }

        /// <summary>
        /// 外部プログラムの設定情報のインスタンスを取得
        /// </summary>
        /// <param name="element">XML要素</param>
        public static PythonSetting GetInstance(XElement element)
        {
            var result = new PythonSetting();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// 外部プログラムの設定情報のXMLElementを取得
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // SetAttributeValue with a null value omits the attribute, so a null path is saved as
            // absence and loads back as null.
            element.SetAttributeValue(ns + "PythonExe", this.pythonExe);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing attribute yields null; no default path is filled in on load.
            this.pythonExe = (string)element.Attribute(ns + "PythonExe");
        }

        /// <summary>初期値を生成する</summary>
        public static PythonSetting GenDefault()
        {
            var result = new PythonSetting();
            result.PythonExe = DefaultPythonPath;

            return result;
        }

        public object Clone()
        {
            // The only field is a string, which is immutable, so a memberwise copy already gives
            // an independent object.
            var ret = this.MemberwiseClone() as PythonSetting;

            return ret;
        }
    }
}
