/*
 * Holds the path of the Python executable and converts it to and from the PythonExe attribute of a
 * PythonSetting element. GenDefault supplies a fixed install path, and Clone is a memberwise copy,
 * which is enough here because the only member is a string.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Log;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Python設定クラス
    /// </summary>
    [Serializable]
    public class PythonSetting : ICloneable
    {
        #region Xml Element Name
        public const string Element_Name = "PythonSetting";
        #endregion
        #region Constant Definition
        /// <summary>
        /// PythonEXEのデフォルトパス値
        /// </summary>
        private const string DefaultPythonPath = @"C:\Program Files\Python35\python.exe";
        #endregion
        #region Fields
        /// <summary>
        /// PythonEXEへのパス
        /// </summary>
        private string pythonExe;
        #endregion
        #region Property
        /// <summary>
        /// PythonEXEへのパス
        /// </summary>
        public string PythonExe
        {
            get { return this.pythonExe; }
            set { this.pythonExe = value; }
        }
        #endregion

        #region GetInstance
        public static PythonSetting GetInstance(XElement element)
        {
            PythonSetting instance = new PythonSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }
        #endregion
        #region GetElement
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // PythonEXEへのパス
            element.SetAttributeValue(ns + "PythonExe", this.pythonExe);

            // When pythonExe is null, the attribute is not written, because SetAttributeValue with
            // null removes it.
            return element;
        }
        #endregion
        #region SetValuesFromXElement
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing attribute gives null instead of an exception, and no default path is
            // substituted.
            this.pythonExe = (string)element.Attribute(ns + "PythonExe");
        }
        #endregion
        #region GenDefault
        /// <summary>
        /// 設定クラスのデフォルト値定義
        /// </summary>
        /// <returns></returns>
        public static PythonSetting GenDefault()
        {
            // The default is just the fixed DefaultPythonPath, and nothing here checks that the
            // file exists.
            PythonSetting retSetting = new PythonSetting()
            {
                PythonExe = DefaultPythonPath
            };
            return retSetting;
        }
        #endregion
        #region ICloneable Members
        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns>このインスタンスのコピー</returns>
        public object Clone()
        {
            // ValueTypeとインスタンス共通のものをコピーする
            PythonSetting copyInstance = this.MemberwiseClone() as PythonSetting;

            // Strings are immutable, so the copy still behaves on its own: setting PythonExe on
            // one object does not affect the other.
            return copyInstance;
        }
        #endregion
    }
}
