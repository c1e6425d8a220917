/*
 * Holds the ordered log entries of a post-process job, writes them as children of a
 * PostProcessLogList element and reads them back the same way. GetDefaultValue gives an instance
 * with an empty list, and the LogList setter raises PropertyChanged, queued on the WPF dispatcher
 * from background threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    /// <summary>
    /// 後処理ログ情報
    /// </summary>
    [Serializable()]
    public class PostProcessLogList : INotifyPropertyChanged
    {
        /// <summary>
        /// Schema名
        /// </summary>
        public static readonly string Schema_Name = "PostProcessLogList";

        /// <summary>
        /// Adding entries to this list raises no notification; only replacing the whole list
        /// through LogList does.
        /// </summary>
        private List<PostProcessLog> logList;
        /// <summary>
        /// 保存されているログリスト
        /// </summary>
        public List<PostProcessLog> LogList
        {
            get { return logList; }
            set
            {
                logList = value;
                OnPropertyChanged("LogList");
            }
        }

        /// <summary>
        /// XElementの作成
        /// </summary>
        /// <param name="ns">名前空間</param>
        /// <returns>要素</returns>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);
            // Reads the field directly, so the list must be non-null; instances from
            // GetDefaultValue or SetValuesFromXElement always have one.
            for (int index = 0; index < logList.Count; index++)
            {
                element.Add(logList[index].GetElement(ns));
            }

            return element;
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            var list = new List<PostProcessLog>();

            // Every child is read as a log entry whatever its name, in document order, and the new
            // list replaces the old one in a single assignment, raising one LogList notification.
            foreach (var node in element.Elements())
            {
                var log = new PostProcessLog();
                log.SetValuesFromXElement(node, ns);
                list.Add(log);
            }
            this.LogList = list;
        }

        /// <summary>
        /// 新しいインスタンスを取得する
        /// </summary>
        /// <returns>後処理ログリストのインスタンス</returns>
        public static PostProcessLogList GetDefaultValue()
        {
            return new PostProcessLogList
            {
                LogList = new List<PostProcessLog>()
            };
        }

        /// <summary>
        /// INotifyPropertyChangedの実装
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティが変更した時に通知する
        /// </summary>
        /// <param name="name">プロパティ名称</param>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                // Posted to the WPF dispatcher from background threads and raised immediately
                // otherwise.
                if (Thread.CurrentThread.IsBackground)
                {
                    Action action = () =>
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                    };
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
                }
                else
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}
