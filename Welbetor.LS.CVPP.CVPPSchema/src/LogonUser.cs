/*
 * Stores the logged-on user's name, writes it as the Name attribute of a LogonUser element and
 * reads it back, and raises PropertyChanged on the calling thread only when the name actually
 * changes.
 */
using System;
using System.Xml.Linq;
using System.ComponentModel;
using Welbetor.LS.CVPP.CVPPUtil;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    /// <summary>
    /// ログオンユーザー情報
    /// </summary>
    [Serializable()]
    public class LogonUser : INotifyPropertyChanged
    {
        /// <summary>
        /// Schema名
        /// </summary>
        public static readonly string Schema_Name = "LogonUser";

        private string name;

        /// <summary>
        /// ログオンユーザー名
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Assigning the same value again raises no notification.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #region XElement
        /// <summary>
        /// XElementの作成
        /// </summary>
        /// <param name="ns">名前空間</param>
        /// <returns>XElementの作成</returns>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            element.SetAttributeValue(ns + "Name", Name);

            return element;
        }
        /// <summary>
        /// 引数のXElementから値を取得して、インスタンスの中に保存する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">名前空間</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Name is required here: a missing attribute fails at .Value, unlike the (string)
            // casts used in the other schema classes.
            Name = element.Attribute(ns + "Name").Value;
        }
        #endregion

        /// <summary>
        /// INotifyPropertyChangedの実装
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Unlike the other schema classes, this raises the event synchronously on whatever thread
        /// set the property, with no dispatcher hand-off.
        /// </summary>
        protected void OnPropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
        /// <summary>
        /// 深いコピーを行う
        /// </summary>
        /// <returns>インスタンス</returns>
        public LogonUser DeepCopy()
        {
            return CVPPUtil.Clone.DeepCopy<LogonUser>(this);
        }
    }
}
