/*
 * Holds a data-registration action's server host name, logon user name and incident value, and
 * raises PropertyChanged whenever one of them really changes. GetElement writes the three values
 * as attributes of one element under the given namespace. SetValuesFromXElement reads them back
 * through the same property setters, so loading also raises change events. Events raised on
 * background threads are posted to the WPF application dispatcher.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class DataRegistrationAction
    {
        #region schema定義項目
        public static readonly string Schema_Name = "DataRegistrationAction";

        /// <summary>サーバーホスト名</summary>
        private string serverHostName;
        /// <summary>ログインユーザー名</summary>
        private string logonUserName;
        /// <summary>IncidentValues</summary>
        private string value;
        #endregion

        #region プロパティ
        [System.Xml.Serialization.XmlIgnore]
        public string ActionText { get { return "Data Registration"; } }
        /// <summary>サーバーホスト名</summary>
        public string ServerHostName { get { return serverHostName; } set { string tmp = value?.Trim(); if (this.serverHostName == tmp) { return; } serverHostName = tmp; OnPropertyChanged("ServerHostName"); } }

        /// <summary>ログインユーザー名</summary>
        public string LogonUserName { get { return logonUserName; } set { string tmp = value?.Trim(); if (this.logonUserName == tmp) { return; } logonUserName = tmp; OnPropertyChanged("LogonUserName"); } }

        /// <summary>IncidentValues</summary>
        public string Value { get { return value; } set { if (this.value == value) { return; } this.value = value; OnPropertyChanged("Value"); } }
        #endregion

        #region 要素情報生成
        /// <summary>
        /// この情報の要素情報(設定値保存)を取得する
        /// </summary>
        /// <param name="ns">使用するNamespace</param>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            // SetAttributeValue adds no attribute when the value is null, so null names are left
            // out of the element.
            element.SetAttributeValue(ns + "ServerHostName", this.ServerHostName);
            element.SetAttributeValue(ns + "LogonUserName", this.logonUserName);

            if (this.Value != null)
            {
                element.SetAttributeValue(ns + "IncidentValues", this.Value.ToString());
            }

            return element;
        }

        /// <summary>
        /// 設定値保管ファイルから値をセット
        /// </summary>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The ServerHostName and LogonUserName attributes must be present, because their Value
            // is read directly; a missing IncidentValues attribute leaves Value unchanged.
            this.ServerHostName = element.Attribute(ns + "ServerHostName").Value;
            this.LogonUserName = element.Attribute(ns + "LogonUserName").Value;
            var val = element.Attribute(ns + "IncidentValues");
            if (val != null)
            {
                this.Value = val.Value;
            }
        }
        #endregion

        #region IPropertyChangedImplement
        /// <summary>
        /// The field is kept out of binary serialization, so subscribers are not serialized with
        /// the data.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged == null) return;

            if (System.Threading.Thread.CurrentThread.IsBackground)
            {
                // The handler is read again when the dispatcher runs the action, so handlers
                // removed in the meantime are not called.
                Action action = () => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
                System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
