/*
 * Keeps a list of lens magnification coefficients together with a structure version and file
 * metadata, and persists them as one XML document. Load parses a file through ICMSchemaUtil and
 * hands the root to GetInstance, which reads the version attribute, the FileInformation child and
 * every LensMagnificationCoefficient child in order. Save stamps the metadata and writes the
 * output of GetElement back. GetMagnificationRatio and UpdateMagnificationRatio look up and change
 * entries by lens ID and product name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class ObjectiveLensCalibrationList : List<LensMagnificationCoefficient>
    {
        // xsdのcurrentVersion
        private const string Struct_Version = "1.0";

        /// <summary>
        /// GenDefault writes this into FileInformation.Version, while Struct_Version goes into the
        /// StructVersion attribute.
        /// </summary>
        private const string Current_Version = "1.0";
        public const string Element_Name = "ObjectiveLensCalibrationList";
        public const string File_Name = "ObjectiveLensCalibrationList.xml";

        public ObjectiveLensCalibrationList()
        {
            StructVersion = Struct_Version;
        }

        private string structVersion;
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        private FileInformation fileInformation;
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        /// <summary>
        /// 対物レンズのIDから倍率補正値を取得する
        /// </summary>
        /// <param name="lensID"></param>
        /// <param name="lensProductName"></param>
        /// <returns></returns>
        public LensMagnificationCoefficient GetMagnificationRatio(string lensID, string lensProductName)
        {
            // A linear scan takes the first entry whose ID and Name both match, so a matching ID
            // alone is not enough.
            LensMagnificationCoefficient ret = null;

            foreach (var item in this)
            {
                if (item.ID == lensID && item.Name == lensProductName)
                {
                    ret = item;
                    break;
                }
            }

            // The fallback coefficient of 1.0 is only returned and never added to the list, so
            // repeated misses leave the list unchanged.
            if (ret == null)
            {
                //見つからない場合は１を設定
                ret = new LensMagnificationCoefficient() { ID = lensID, Name = lensProductName, Coefficient = 1.0M };
            }
            return (LensMagnificationCoefficient)ret.Clone();
        }

        /// <summary>
        /// 倍率補正値を更新する
        /// </summary>
        /// <param name="lensID"></param>
        /// <param name="lensProductName"></param>
        /// <param name="ratio"></param>
        public void UpdateMagnificationRatio(string lensID, string lensProductName, decimal ratio)
        {
            // Presence is decided by the equality of LensMagnificationCoefficient through Contains
            // and IndexOf; when an equal entry exists, the first such entry gets the new ratio,
            // otherwise this new object is appended.
            LensMagnificationCoefficient selectedItem = new LensMagnificationCoefficient() { ID = lensID, Name = lensProductName, Coefficient = ratio };

            if (Contains(selectedItem))
            {
                //まずは，リストにあるかどうか確認して
                //あれば更新
                this[this.IndexOf(selectedItem)].Coefficient = ratio;
            }
            else
            {
                //なければ，リストに要素追加
                this.Add(selectedItem);
            }
        }

        public static ObjectiveLensCalibrationList Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        public void Save(string path)
        {
            // Creation stamps are set only when the file does not exist yet, so overwriting a file
            // keeps the loaded CreateTime and CreateUser. FileInformation must be non-null here,
            // which GenDefault sets but the bare constructor does not.
            if (!System.IO.File.Exists(path))
            {
                FileInformation.CreateTime = DateTimeOffset.Now;
                FileInformation.CreateUser = Environment.UserName;
            }
            FileInformation.LastUpdateTime = DateTimeOffset.Now;
            FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, GetElement(), null);
        }

        public static ObjectiveLensCalibrationList GetInstance(XElement element)
        {
            var ret = new ObjectiveLensCalibrationList();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            element.Add(this.FileInformation.GetElement("FileInformation"));
            // Coefficients are written after FileInformation in list order, which is the order
            // SetValuesFromXElement appends them back in.
            for (int i = 0, len = this.Count; i < len; i++)
            {
                element.Add(this[i].GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // This overwrites the version the constructor set, so a file without the attribute
            // yields null rather than 1.0.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            foreach (XElement item in element.Elements(ns + "LensMagnificationCoefficient"))
            {
                this.Add(LensMagnificationCoefficient.GetInstance(item));
            }
        }

        public static ObjectiveLensCalibrationList GenDefault()
        {
            // The default starts with no coefficients, and CreateUser is a fixed name rather than
            // the current user.
            return new ObjectiveLensCalibrationList
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                }
            };
        }
    }
}
