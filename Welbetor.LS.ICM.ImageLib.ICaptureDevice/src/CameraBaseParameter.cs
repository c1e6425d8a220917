/*
 * Builds a camera parameter object from XML that holds two parts, a fixed specification and a
 * changeable property set. Load checks that the file exists, parses it and hands the root element
 * to GetInstance, which creates an empty instance and fills both parts from child elements. Each
 * child is looked up first in the ICMSchemaUtil.NS namespace and then without a namespace, so
 * files written either way can be read.
 */
using System.Xml.Linq;
using System.IO;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// カメラの情報を取得するクラスです。
    /// </summary>
    public class CameraBaseParameter
    {
        private CameraBaseSpecification cameraBaseSpecification;
        private CameraBaseProperty cameraBaseProperty;

        public static CameraBaseParameter Load(string path)
        {
            // A missing file is reported with its path as the message, before any stream is
            // opened.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }

            XElement root;
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read ))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    root = XDocument.Load(reader).Root;
                    reader.Close();
                }
                stream.Close();
            }

            return GetInstance(root);
        }

        public static CameraBaseParameter GetInstance(XElement element)
        {
            CameraBaseParameter instance = new CameraBaseParameter();
            instance.SetValuesFromXElement(element);
            return instance;
        }

        private void SetValuesFromXElement(XElement element)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement elementSpecification = element.Element(ns + "CameraBaseSpecification");
            if (elementSpecification != null)
            {
                // The namespace is passed on here so the specification can read its own children
                // with the same qualification; the fallback branch calls the overload without it.
                this.CameraBaseSpecification = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraBaseSpecification.GetInstance(elementSpecification, ns);
            }
            else
            {
                // If no unqualified element exists either, null is passed on to GetInstance.
                elementSpecification = element.Element("CameraBaseSpecification");
                this.CameraBaseSpecification = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraBaseSpecification.GetInstance(elementSpecification);
            }
            XElement elementProperty = element.Element(ns + "CameraBaseProperty");
            if (elementProperty != null)
            {
                this.CameraBaseProperty = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraBaseProperty.GetInstance(elementProperty, ns);
            }
            else
            {
                elementProperty = element.Element("CameraBaseProperty");
                this.CameraBaseProperty = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraBaseProperty.GetInstance(elementProperty);
            }

        }

        /// <summary>
        /// カメラの固定のプロパティを参照します。
        /// </summary>
        public CameraBaseSpecification CameraBaseSpecification
        {
            get
            {
                return this.cameraBaseSpecification;
            }
            // The setters accept any value, null included, so a loaded part can be replaced after
            // construction.
            set
            {
                this.cameraBaseSpecification = value;
            }
        }

        /// <summary>
        /// カメラの変わる可能性のある基本プロパティを取得/設定します。
        /// </summary>
        public CameraBaseProperty CameraBaseProperty
        {
            get
            {
                return this.cameraBaseProperty;
            }
            set
            {
                this.cameraBaseProperty = value;
            }
        }
    }



}
