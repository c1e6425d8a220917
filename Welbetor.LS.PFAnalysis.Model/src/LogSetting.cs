/*
 * Holds how many files to keep in the log directory and whether TraceLog monitoring output is
 * suppressed, and converts both to and from attributes of a LogSetting element. GenDefault
 * supplies 365 files and no suppression.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using System.Security;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.Utility.Univ;
using Welbetor.LS.PF.Utility.Univ.Conditions;
using Welbetor.LS.PF.Utility.Univ.Logger;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Log;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ログ設定クラス
    /// </summary>
    [Serializable]
    public class LogSetting
    {
        #region Xml Element Name
        public const string Element_Name = "LogSetting";
        #endregion
        #region Fields
        /// <summary>
        /// Logディレクトリに保存するファイルの数
        /// </summary>
        private int systemLogFileSavingCount;

        /// <summary>
        /// TraceLog監視ログを抑制するかどうか
        /// </summary>
        private bool suppressesTraceLog;
        #endregion
        #region Property
        /// <summary>
        /// Logディレクトリに保存するファイルの数
        /// </summary>
        public int SystemLogFileSavingCount
        {
            get { return this.systemLogFileSavingCount; }
            set { this.systemLogFileSavingCount = value; }
        }

        /// <summary>
        /// TraceLog監視ログを抑制するかどうか
        /// </summary>
        public bool SuppressesTraceLog
        {
            get { return this.suppressesTraceLog; }
            set { this.suppressesTraceLog = value; }
        }
        #endregion
        #region GetInstance
        /// <summary>
        /// The element is parsed through SetValuesFromXElement with the shared PFSchemaUtil.NS
        /// namespace, so the attribute names must carry that namespace.
        /// </summary>
        public static LogSetting GetInstance(XElement element)
        {
            LogSetting instance = new LogSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }
        #endregion
        #region GetElement
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // Logファイル保存数
            element.SetAttributeValue(ns + "SystemLogFileSavingCount", this.SystemLogFileSavingCount);

            // 抑制フラグ
            element.SetAttributeValue(ns + "SuppressesTraceLog", this.SuppressesTraceLog);

            // SetAttributeValue formats the int and the bool as XML values, so the flag is written
            // as true or false, which the bool cast in SetValuesFromXElement reads back.
            return element;
        }
        #endregion
        #region SetValuesFromXElement
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required: the explicit int and bool casts throw when an
            // attribute is missing, and throw a FormatException when its text does not parse.
            // There is no fallback to GenDefault here.
            this.SystemLogFileSavingCount = (int)element.Attribute(ns + "SystemLogFileSavingCount");
            this.SuppressesTraceLog = (bool)element.Attribute(ns + "SuppressesTraceLog");
        }
        #endregion
        #region GenDefault
        /// <summary>
        /// 設定クラスのデフォルト値定義
        /// </summary>
        /// <returns></returns>
        public static LogSetting GenDefault()
        {
            // By default, 365 files are kept and trace logging is not suppressed.
            LogSetting retSetting = new LogSetting()
            {
                SystemLogFileSavingCount = 365,
                SuppressesTraceLog = false
            };
            return retSetting;
        }
        #endregion
    }
}
