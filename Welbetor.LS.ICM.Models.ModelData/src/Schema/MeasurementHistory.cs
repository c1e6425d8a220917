/*
 * Records one measurement: when it ran, its measurement and analysis folders, and the protocol
 * file name. Each record is one MeasurementHistory XML element with these values as attributes in
 * the ICMSchemaUtil.NS namespace. GetInstance reads such an element and GetElement writes it, and
 * MeasurementHistoryList stores these records in order.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 計測履歴
    /// </summary>
    [Serializable]
    public class MeasurementHistory 
    {
        public const string Element_Name = "MeasurementHistory";

        private DateTimeOffset measurementTime;
        private string measurementFolder;
        private string analysisFolder;
        private string protocolFileName;
          
        /// <summary>
        /// 計測した時刻
        /// </summary>
        public DateTimeOffset MeasurementTime
        {
            get
            {
                return measurementTime;
            }
            set
            {
                measurementTime = value;
            }
        }

        /// <summary>
        /// Measurement存在するフォルダパス
        /// </summary>
        public string MeasurementFolder
        {
            get
            {
                return measurementFolder;
            }
            set
            {
                measurementFolder = value;
            }
        }

        /// <summary>
        /// AnalysisFolderで使われているフォルダパス
        /// </summary>
        public string AnalysisFolder
        {
            get
            {
                return analysisFolder;
            }
            set
            {
                analysisFolder = value;
            }
        }

        /// <summary>
        /// ProtocolFileNameのファイル名
        /// </summary>
        public string ProtocolFileName
        {
            get
            {
                return protocolFileName;
            }
            set
            {
                protocolFileName = value;
            }
        }

        #region I/Oメソッド
        /// <summary>
        /// XML要素からインスタンスを作成する
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MeasurementHistory GetInstance(XElement element)
        {
            MeasurementHistory history = new MeasurementHistory();
            history.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return history;
        }

        /// <summary>
        /// XML要素を作成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement result = new XElement(ns + Element_Name);
            // The DateTimeOffset is written in XML schema date-time form, including its offset,
            // which the DateTimeOffset cast in SetValuesFromXElement parses back.
            result.SetAttributeValue(ns + "MeasurementTime", this.MeasurementTime);
            result.SetAttributeValue(ns + "MeasurementFolder", this.MeasurementFolder);

            // AnalysisFolder is optional: it is written only when set, and the reader leaves it
            // null when the attribute is absent.
            if (this.AnalysisFolder != null)
            {
                result.SetAttributeValue(ns + "AnalysisFolder", this.AnalysisFolder);
            }
            result.SetAttributeValue(ns + "ProtocolFileName", this.ProtocolFileName);

            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // MeasurementTime is the only required attribute: a missing one makes this cast throw
            // ArgumentNullException, while the string casts below just yield null.
            this.MeasurementTime = (DateTimeOffset)element.Attribute(ns + "MeasurementTime");
            this.MeasurementFolder = (string)element.Attribute(ns + "MeasurementFolder");
            XAttribute attAnalysisFolder = element.Attribute(ns + "AnalysisFolder");
            // Checking for null before the cast keeps AnalysisFolder at its current value, which
            // is null for the fresh instance that GetInstance creates.
            if (attAnalysisFolder != null)
            {
                this.AnalysisFolder = (string)attAnalysisFolder;
            }
            this.ProtocolFileName = (string)element.Attribute(ns + "ProtocolFileName");
        }
        #endregion


        /// <summary>
        ///  インスタンスを生成
        /// </summary>
        /// <returns></returns>
        public static MeasurementHistory GenDefault()
        {
            // All values keep their type defaults: MeasurementTime holds default(DateTimeOffset)
            // and the strings are null, so GetElement writes only the MeasurementTime attribute
            // until the other values are set.
            MeasurementHistory history = new MeasurementHistory();
            return history;
        }
    }
}
