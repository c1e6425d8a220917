/*
 * Holds the experimenter's ID and name and maps them to the two attributes of a UserInfo XML
 * element. GenDefault supplies a fixed ID and the current operating-system user name.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// Element名
        /// </summary>
        public const string Element_Name = "UserInfo";

        private string experimenterID;

        private string experimenterName;

        /// <summary>
        /// 試験者ID
        /// </summary>
        public string ExperimenterID
        {
            get { return experimenterID; }
            set { experimenterID = value; }
        }
        
        /// <summary>
        /// 試験者名
        /// </summary>
        public string ExperimenterName
        {
            get { return experimenterName; }
            set { experimenterName = value; }
        }

#region IDataAccess

#region From XElement

        /// <summary>
        /// インスタンスを生成し、必要な値を設定する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>UserInfo</returns>
        public static UserInfo GetInstance(XElement element)
        {
            UserInfo @this = new UserInfo();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }

        #endregion From XElement

        #region To XElement

        /// <summary>
        /// Xデータを生成する
        /// </summary>
        /// <returns>Xデータ</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retVal = new XElement(ns + Element_Name);
            // A null ID or name leaves its attribute out, and reading turns a missing attribute
            // back into null.
            retVal.SetAttributeValue(ns + "ExperimenterID", this.ExperimenterID);
            retVal.SetAttributeValue(ns + "ExperimenterName", this.ExperimenterName);
            return retVal;
        }

        /// <summary>
        /// This method is private by default access, so instances built from XML come only through
        /// GetInstance.
        /// </summary>
        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.ExperimenterID = (string)element.Attribute(ns + "ExperimenterID");
            this.ExperimenterName = (string)element.Attribute(ns + "ExperimenterName");
        }

        #endregion To XElement

        #endregion IDataAccess

        /// <summary>
        /// デフォルトの設定を生成する
        /// </summary>
        /// <returns>UserInfo</returns>
        public static UserInfo GenDefault()
        {
            // Environment.UserName is the name of the account running the process, so the default
            // name differs between machines and users while the ID is always "Experimenter:0".
            return new UserInfo()
            {
                ExperimenterID = "Experimenter:0",
                ExperimenterName = Environment.UserName,
            };
        }
    }
}
