/*
 * Holds one log entry of a post-process job: a level, a timestamp, a title and a message. It is
 * written as an element with Level, DateTime and Title attributes and the message as element text.
 * SetValuesFromXElement reads that shape back, and the two CastLogLevel overloads map between
 * LogLevelEnum and CVPPUtil.Logger.Level. Setters raise PropertyChanged, queued on the WPF
 * dispatcher from background threads.
 */
using System;
using Welbetor.LS.CVPP.CVPPUtil;
using System.ComponentModel;
using System.Threading;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    /// <summary>
    /// 後処理ログ情報
    /// </summary>
    [Serializable()]
    public class PostProcessLog : INotifyPropertyChanged
    {
        /// <summary>
        /// Schema名
        /// </summary>
        public static readonly string Schema_Name = "PostProcessLog";

        /// <summary>
        /// Leaves every field at its default; SetValuesFromXElement fills it when a log is loaded.
        /// </summary>
        public PostProcessLog() { }

        /// <summary>
        /// Used for new entries. The time is the local time of creation, and the fields are set
        /// directly, so no notifications fire.
        /// </summary>
        public PostProcessLog(LogLevelEnum level, string title, string message)
        {
            this.level = level;
            this.title = title;
            // Trailing whitespace, such as a final line break, is trimmed, and a null message is
            // stored as an empty string.
            this.message = message!=null ? message.TrimEnd() : "";
            this.dateTime = DateTime.Now;
        }

        private LogLevelEnum level;
        /// <summary>
        /// ログレベル
        /// </summary>
        public LogLevelEnum Level
        {
            get { return level; }
            set
            {
                level = value;
                OnPropertyChanged("Level");
            }
        }

        private DateTime dateTime;
        /// <summary>
        /// ログ保存時間
        /// </summary>
        public DateTime DateTime
        {
            get { return dateTime; }
            set
            {
                dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }

        private string title;
        /// <summary>
        /// エラータイトル
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        private string message;
        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged("Message");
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
            element.SetAttributeValue(ns + "Level", Level);
            element.SetAttributeValue(ns + "DateTime", DateTime);
            element.SetAttributeValue(ns + "Title", Title);
            // The message is stored as element text and read back from element.Value, not from an
            // attribute.
            element.Value = Message;

            return element;
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Level is written by enum name and parsed back with Enum.Parse, which throws for a
            // missing attribute or an unknown name; the DateTime cast below also requires its
            // attribute.
            this.Level = (LogLevelEnum)Enum.Parse(typeof(LogLevelEnum), element.Attribute(ns + "Level").Value);
            this.DateTime = (DateTime)element.Attribute(ns + "DateTime");
            this.Title = (string)element.Attribute(ns + "Title");
            this.Message = element.Value;
        }

        /// <summary>
        /// 新しいインスタンスを取得する
        /// </summary>
        /// <returns>null</returns>
        public static PostProcessLog GetDefaultValue()
        {
            return null;
        }
        /// <summary>
        /// PostProcessLogのLogLevelをCVPPUtil.Logger.Levelにキャストする
        /// </summary>
        /// <param name="level">PostProcessLogのLogLevel</param>
        /// <returns>CVPPUtil.Logger.Level</returns>
        public static CVPPUtil.Logger.Level CastLogLevel(LogLevelEnum level)
        {
            // Information maps to Log and Warning to Warning; Error and any other value fall
            // through to Exception.
            switch (level)
            {
                case LogLevelEnum.Information: return CVPPUtil.Logger.Level.Log;
                case LogLevelEnum.Warning: return CVPPUtil.Logger.Level.Warning;
                default: break;
            }
            return CVPPUtil.Logger.Level.Exception;
        }
        /// <summary>
        /// CVPPUtil.Logger.LevelをPostProcessLogのLogLevelにキャストする
        /// </summary>
        /// <param name="level">CVPPUtil.Logger.Level</param>
        /// <returns>PostProcessLog.LogLevel</returns>
        public static LogLevelEnum CastLogLevel(CVPPUtil.Logger.Level level)
        {
            // Log and TestLog both become Information, so mapping back is not one-to-one: TestLog
            // goes to Information and then to Log. Warning stays Warning, and every other level,
            // such as Exception, becomes Error.
            switch (level)
            {
                case CVPPUtil.Logger.Level.Log:
                case CVPPUtil.Logger.Level.TestLog: return LogLevelEnum.Information;
                case CVPPUtil.Logger.Level.Warning: return LogLevelEnum.Warning;
                default: break;
            }
            return LogLevelEnum.Error;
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
                // Background-thread changes are posted to the WPF dispatcher to run later; the
                // null check is repeated there because handlers may detach before it runs.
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
