/*
 * Reads camera base data from XML. Load opens a file and hands its root element to GetInstance,
 * which builds an empty instance and fills its specification and property from the matching child
 * elements. Each child is looked up first under the schema namespace from ICMSchemaUtil and, if
 * not found there, under the same name without a namespace. Both namespaced and plain documents
 * therefore load, and the two children are resolved independently of each other.
 */
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;
using System.IO;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    public class CameraBaseParameter
    {
        #region プロパティ（参照）

        /// <summary>
        /// デバイスの仕様情報
        /// </summary>
        public CameraBaseSpecification CameraBaseSpecification
        {
            get { return cameraBaseSpecification; }
            set { cameraBaseSpecification = value; }
        }

        /// <summary>
        /// デバイスの物理制限情報(LUT設定可能な最大値、各ビット設定数から最大値)
        /// </summary>
        public CameraBaseProperty CameraBaseProperty
        {
            get { return cameraBaseProperty; }
            set { cameraBaseProperty = value; }
        }

        #endregion プロパティ（参照）

        public static CameraBaseParameter Load(string path)
        {
            // A missing file is reported as FileNotFoundException carrying the path, before any
            // stream is opened.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }

            XElement xElement;

            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var sr = new StreamReader(fs))
            {
                var document = XDocument.Load(sr);
                // XML階層１層目
                xElement = document.Root;
                sr.Close();
                fs.Close();
            }

            // XDocument.Load has already read the whole document, so the root element stays usable
            // after the streams are closed.
            return GetInstance(xElement);
        }

        public static CameraBaseParameter GetInstance(XElement element)
        {
            var instance = new CameraBaseParameter();
            instance.SetValuesFromXElement(element);
            return instance;
        }
        
        #region メソッド（非参照）
        private void SetValuesFromXElement(XElement element)
        {
            var ns = ICMSchemaUtil.NS;

            var cameraBaseSpecification = element.Element(ns + "CameraBaseSpecification");
            if (cameraBaseSpecification != null)
            {
                // Namespaced form; the namespace is passed on to the specification's own reader.
                this.CameraBaseSpecification = ICaptureDevice.CameraBaseSpecification.GetInstance(cameraBaseSpecification, ns);
            }
            else
            {
                // Fallback for documents without the namespace. If this element is also absent,
                // null goes to the one-argument GetInstance.
                cameraBaseSpecification = element.Element("CameraBaseSpecification");
                this.CameraBaseSpecification = ICaptureDevice.CameraBaseSpecification.GetInstance(cameraBaseSpecification);
            }

            var cameraBaseProperty = element.Element(ns + "CameraBaseProperty");
            if (cameraBaseProperty != null)
            {
                // Same namespaced-first lookup as the specification, done separately, so one child
                // may be namespaced while the other is not.
                this.CameraBaseProperty = ICaptureDevice.CameraBaseProperty.GetInstance(cameraBaseProperty, ns);
            }
            else
            {
                cameraBaseProperty = element.Element("CameraBaseProperty");
                this.CameraBaseProperty = ICaptureDevice.CameraBaseProperty.GetInstance(cameraBaseProperty);
            }
        }

        #endregion メソッド（非参照）

        private CameraBaseSpecification cameraBaseSpecification;
        private CameraBaseProperty cameraBaseProperty;
    }
}
