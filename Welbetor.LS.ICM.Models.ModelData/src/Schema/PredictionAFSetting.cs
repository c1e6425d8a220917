/*
 * Holds the location of the prediction-autofocus Python file as a PathData and maps it to an XML
 * element with one child named PredictionPythonFile. GetInstance and GetElement hand the path to
 * PathData's own conversion. GenDefault builds a relative path under a python folder, and Clone
 * copies the object together with its own PathData copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>PredictionAF関係の設定</summary>
    [Serializable]
    public class PredictionAFSetting : ICloneable
    {
        #region Const
        public const string Element_Name = "PredictionAFSetting";
        #endregion

        /// <summary>PredictionAFのPythonのパス</summary>
        private PathData predictionPythonFile;

        /// <summary>
        /// PredictionAFのPythonのパス の取得、設定を行います。
        /// </summary>
        /// <value>PredictionPythonFile</value>
        public PathData PredictionPythonFile
        {
            get { return predictionPythonFile; }
            set { predictionPythonFile = value; }
        }

        /// <summary>
        /// PredictionAFの設定情報のインスタンスを取得
        /// </summary>
        /// <param name="element">XML要素</param>
        public static PredictionAFSetting GetInstance(XElement element)
        {
            var result = new PredictionAFSetting();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// PredictionAFの設定情報のXMLElementを取得
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // PredictionPythonFile must be non-null here; the child name passed in must match the
            // one read in SetValuesFromXElement.
            element.Add(this.PredictionPythonFile.GetElement("PredictionPythonFile"));

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.PredictionPythonFile = PathData.GetInstance(element.Element(ns + "PredictionPythonFile"));
        }

        /// <summary>初期値を生成する</summary>
        public static PredictionAFSetting GenDefault()
        {
            var result = new PredictionAFSetting();
            // Path.Combine joins with the platform separator, giving
            // "python\prediction_autofocus.pyc" on Windows; Target is the zero value of
            // ETargetFolder.
            result.PredictionPythonFile = new PathData()
            {
                Name = "prediction_autofocus",
                Target = default(ETargetFolder),
                Value = System.IO.Path.Combine("python", "prediction_autofocus.pyc"),

            };
            return result;
        }

        public object Clone()
        {
            // MemberwiseClone is shallow, so at this point the clone still shares the original's
            // PathData.
            var ret = this.MemberwiseClone() as PredictionAFSetting;

            // Replaces the shared reference with a copy, so editing the clone's path leaves the
            // original untouched; a null path stays null.
            ret.PredictionPythonFile = this.PredictionPythonFile == null ? null : this.PredictionPythonFile.Clone() as PathData;

            return ret;
        }
    }
}
