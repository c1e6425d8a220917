/*
 * Holds the server host name and logon user name for the data-registration action setting, saved
 * to and loaded from an XML element through GetElement and SetValuesFromXElement. Both setters
 * trim their input. Validate throws when either value is null, empty or whitespace, using message
 * texts from CVPPModel.MessageResource.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class DataRegistrationActionSetting
    {
        #region schema定義項目
        public static readonly string Schema_Name = "DataRegistrationActionSetting";

        /// <summary>サーバーホスト名</summary>
        private string serverHostName;
        /// <summary>ログインユーザー名</summary>
        private string logonUserName;
        #endregion

        #region プロパティ
        /// <summary>サーバーホスト名</summary>
        public string ServerHostName { get { return serverHostName; } set { serverHostName = value?.Trim(); } }

        /// <summary>ログインユーザー名</summary>
        public string LogonUserName { get { return logonUserName; } set { logonUserName = value?.Trim(); } }
        #endregion

        #region 要素情報生成
        /// <summary>
        /// この情報の要素情報(設定値保存)を取得する
        /// </summary>
        /// <param name="ns">使用するNamespace</param>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            element.SetAttributeValue(ns + "ServerHostName", this.ServerHostName);
            element.SetAttributeValue(ns + "LogonUserName", this.logonUserName);

            return element;
        }

        /// <summary>
        /// 設定値保管ファイルから値をセット
        /// </summary>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes must exist on the element; their values pass through the trimming
            // setters.
            this.ServerHostName = element.Attribute(ns + "ServerHostName").Value;
            this.LogonUserName = element.Attribute(ns + "LogonUserName").Value;
        }
        #endregion

        /// <summary>
        /// 初期値を取得する
        /// </summary>
        public static DataRegistrationActionSetting GetDefaultValue()
        {
            return null;
        }

        /// <summary>
        /// 値チェック
        /// </summary>
        public void Validate()
        {
            // The checks run in order, so a bad host name is reported before the user name is
            // checked. A name of only spaces is trimmed to empty by the setter and fails here as
            // well.
            if (string.IsNullOrWhiteSpace(this.ServerHostName))
            {
                throw new Exception(CVPPModel.MessageResource.CLInvalidServerName_Error);
            }
            if (string.IsNullOrWhiteSpace(this.LogonUserName))
            {
                throw new Exception(CVPPModel.MessageResource.CLInvalidLoginUserName_Error);
            }
        }
    }
}
