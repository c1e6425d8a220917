/*
 * Keeps the laser sensor calibration in an XML file that is read and written with LINQ to XML. The
 * constructor writes a default file when none exists and then loads it, so the properties always
 * come from disk. The root holds FileInformation and CalibrationResult. CalibrationResult holds
 * SensorX and SensorY, each with Value and ZPulse attributes, plus a ReferenceZPulse child whose
 * text is the value. SaveParamToXml rebuilds that same tree from the properties and saves it to
 * the same path.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// LaserSensorCalibraion.xmlの情報を保持するクラス
    /// </summary>
    [Serializable]
    public class LaserSensorCalibraion
    {
        #region メンバー定義

        /// <summary>
        /// These are local names only; each is combined with xns, so the names written and the
        /// names read match.
        /// </summary>
        private const string nsBase = "LaserSensorCalibration";
        private const string nsFileInfo = "FileInformation";
        private const string nsCalibResult = "CalibrationResult";
        private const string nsSensorX = "SensorX";
        private const string nsSensorY = "SensorY";
        private const string nsReferenceZ = "ReferenceZPulse";

        #endregion

        /// <summary>
        /// カイブレーションパラメーターファイル
        /// </summary>
        public const string fileName = "LaserSensorCalibration.xml";

        /// <summary>
        /// カイブレーションパラメーターファイルのパス
        /// </summary>
        public static string FilePath
        {
            get
            {
                return Path.Combine(FolderUtil.GetCalibrationFolder(), fileName);
            }
        }

        /// <summary>
        /// ファイル情報
        /// </summary>
        public FileInformation FileInfo { get; set; }

        /// <summary>
        /// センサX値（mm）
        /// </summary>
        public double SensorValueX { get; set; }

        /// <summary>
        /// センサY値（mm）
        /// </summary>
        public double SensorValueY { get; set; }

        /// <summary>
        /// Zパルス値X
        /// </summary>
        public int SensorZPulseX { get; set; }

        /// <summary>
        /// Zパルス値Y
        /// </summary>
        public int SensorZPulseY { get; set; }

        /// <summary>
        /// 原点位置からのZパルス値
        /// </summary>
        public int ReferenceZPulse { get; set; }

        private readonly XNamespace xns = ICMSchemaUtil.NS;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LaserSensorCalibraion()
        {
            if (!File.Exists(FilePath))
            {
                this.FileInfo = new FileInformation()
                {
                    Name = nsBase,
                    Version = "1.0",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Fabrikam",
                };
                ICMSchemaUtil.Save(FilePath, GenDefaultParams());
            }
            // Runs in both branches, so a freshly written default file is read straight back and
            // FileInfo is replaced by the loaded copy.
            LoadParamsFromXml();
        }

        /// <summary>
        /// LaserSensorCalibraion.xmlタグのデフォルトを生成する
        /// </summary>
        public XElement GenDefaultParams()
        {
            XElement ret = new XElement(this.xns + nsBase);
            // Requires FileInfo to be set, which the constructor guarantees by the time it
            // finishes.
            ret.Add(this.FileInfo.GetElement(nsFileInfo));

            XElement elementSensorX = new XElement(this.xns + nsSensorX);
            elementSensorX.SetAttributeValue(this.xns + "Value", 5.7d);
            elementSensorX.SetAttributeValue(this.xns + "ZPulse", 109000);

            XElement elementSensorY = new XElement(this.xns + nsSensorY);
            elementSensorY.SetAttributeValue(this.xns + "Value", 4.3d);
            elementSensorY.SetAttributeValue(this.xns + "ZPulse", 109000);

            XElement elementCalibResult = new XElement(this.xns + nsCalibResult);
            elementCalibResult.Add(elementSensorX);
            elementCalibResult.Add(elementSensorY);
            // ReferenceZPulse is written as element text, not as an attribute, which is why
            // LoadParamsFromXml reads it through Value and int.Parse.
            elementCalibResult.SetElementValue(this.xns + nsReferenceZ, 515200);

            ret.Add(elementCalibResult);
            return ret;
        }

        /// <summary>
        /// 「LaserSensorCalibraion.xml」を読み込み、パラメーターを取り込む。
        /// </summary>
        public void LoadParamsFromXml()
        {
            XElement element = ICMSchemaUtil.Load(FilePath);
            this.FileInfo = FileInformation.GetInstance(element.Element(this.xns + nsFileInfo));

            XElement elementCalibResult = element.Element(this.xns + nsCalibResult);
            XElement elementSensorX = elementCalibResult.Element(this.xns + nsSensorX);
            // The explicit XAttribute casts convert the attribute text. A missing SensorX element
            // or a missing attribute makes the load throw instead of falling back to a default.
            this.SensorValueX = (double)elementSensorX.Attribute(this.xns + "Value");
            this.SensorZPulseX = (int)elementSensorX.Attribute(this.xns + "ZPulse");

            XElement elementSensorY = elementCalibResult.Element(this.xns + nsSensorY);
            this.SensorValueY = (double)elementSensorY.Attribute(this.xns + "Value");
            this.SensorZPulseY = (int)elementSensorY.Attribute(this.xns + "ZPulse");

            XElement elementReferenceZ = elementCalibResult.Element(this.xns + nsReferenceZ);
            // The element text is parsed with int.Parse. A missing ReferenceZPulse element throws,
            // and so does text that is not an integer.
            this.ReferenceZPulse = int.Parse(elementReferenceZ.Value);
        }

        /// <summary>
        /// XMLファイルにパラメーターを保存する
        /// </summary>
        public void SaveParamToXml()
        {
            // The tree is built anew from the current properties rather than edited from the
            // loaded document.
            XElement ret = new XElement(this.xns + nsBase);

            // The update stamp is written into the in-memory FileInfo before the save call, so the
            // object carries the new time and user even if saving then fails.
            this.FileInfo.LastUpdateTime = DateTimeOffset.Now;
            this.FileInfo.LastUpdateUser = Environment.UserName;
            ret.Add(this.FileInfo.GetElement(nsFileInfo));

            XElement elementSensorX = new XElement(this.xns + nsSensorX);
            elementSensorX.SetAttributeValue(this.xns + "Value", this.SensorValueX);
            elementSensorX.SetAttributeValue(this.xns + "ZPulse", this.SensorZPulseX);

            XElement elementSensorY = new XElement(this.xns + nsSensorY);
            elementSensorY.SetAttributeValue(this.xns + "Value", this.SensorValueY);
            elementSensorY.SetAttributeValue(this.xns + "ZPulse", this.SensorZPulseY);

            XElement elementCalibResult = new XElement(this.xns + nsCalibResult);
            elementCalibResult.Add(elementSensorX);
            elementCalibResult.Add(elementSensorY);
            elementCalibResult.SetElementValue(this.xns + nsReferenceZ, this.ReferenceZPulse);
            ret.Add(elementCalibResult);
            ICMSchemaUtil.Save(FilePath, ret);
        }
    }
}
