using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using PFUtil = Welbetor.LS.PF.Utility.Util;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ログアイテムの表示
    /// </summary>
    public class LogItemViewModel : ViewModelBase
    {
        /// <summary>
        /// アイコン画像
        /// </summary>
        private BitmapSource icon;

        /// <summary>
        /// ログの種類
        /// </summary>
        LogKindEnum level;

        /// <summary>
        /// 発生日時
        /// </summary>
        DateTimeOffset timeStamp;

        /// <summary>
        /// ログタイトル
        /// </summary>
        string title;

        /// <summary>
        /// ログメッセージ
        /// </summary>
        string message;

        private bool isSelected;
        /// <summary>
        /// 選択状態
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }


        /// <summary>
        /// アイコン画像
        /// </summary>
        public BitmapSource Icon
        {
            get { return icon; }
            set { icon = value; RaisePropertyChanged("Icon"); }
        }

        /// <summary>
        /// ログの種類
        /// </summary>
        public LogKindEnum Level
        {
            get { return level; }
            set
            {
                level = value;
                RaisePropertyChanged("Level");

                // The lambda reads the field, not the setter's value, so the icon follows whatever
                // Level holds when ExecInSTAThread runs the action.
                ExecInSTAThread(new Action(() =>
                {
                    Icon = GetIcon(level);
                }));
            }
        }

        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTimeOffset TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; RaisePropertyChanged("TimeStamp"); }
        }

        /// <summary>
        /// ログタイトル
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged("Title");
                // These four properties are computed from title and have no setters, so they only
                // refresh in bindings when this setter raises them.
                RaisePropertyChanged("TitleOfFirstLine");
                RaisePropertyChanged("TitleVisibility");
                RaisePropertyChanged("MessageColumn");
                RaisePropertyChanged("MessageColumnSpan");
            }
        }

        /// <summary>
        /// タイトルの1行目
        /// </summary>
        public string TitleOfFirstLine
        {
            get { return GetFirstLine(Title); }
        }

        /// <summary>
        /// タイトルの表示状態
        /// </summary>
        public Visibility TitleVisibility
        {
            get
            {
                // A null title and an empty title both hide the title.
                if (title == null || title == "") { return Visibility.Collapsed; }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// ログメッセージ
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
                RaisePropertyChanged("MessageOfFirstLine");
            }
        }

        /// <summary>
        /// メッセージの1行目
        /// </summary>
        public string MessageOfFirstLine
        {
            get { return GetFirstLine(message); }
        }

        /// <summary>
        /// メッセージのカラムNo
        /// </summary>
        public int MessageColumn
        {
            get
            {
                // Either way the message ends after column 3. Without a title it starts at column
                // 2 and spans 2 (covering 2–3); with a title it starts at column 3 and spans 1.
                if (title == null || title == "") { return 2; }
                return 3;
            }
        }

        /// <summary>
        /// メッセージのカラムSpan
        /// </summary>
        public int MessageColumnSpan
        {
            get
            {
                if (title == null || title == "") { return 2; }
                return 1;
            }
        }

        /// <summary>
        /// ログの種類毎のアイコンを返す
        /// </summary>
        /// <param name="level">ログの種類</param>
        /// <returns></returns>
        BitmapSource GetIcon(LogKindEnum level)
        {
            // Any kind not listed below returns null, so such an entry shows no icon.
            if (level == LogKindEnum.Information || level == LogKindEnum.Message)
            {
                // Info
                return SystemIconWrapper.Instance.Information;
            }
            else if (level == LogKindEnum.Warning || level == LogKindEnum.Caution)
            {
                // Warning
                return SystemIconWrapper.Instance.Warning;
            }
            else if (level == LogKindEnum.SoftwareException || level == LogKindEnum.Error || level == LogKindEnum.NonHandledException)
            {
                // Error
                return SystemIconWrapper.Instance.Error;
            }
            return null;
        }

        /// <summary>
        /// 入力文字列の1行目を取得する
        /// </summary>
        /// <param name="str">入力文字列</param>
        /// <returns>1行目の文字列</returns>
        public string GetFirstLine(string str)
        {
            // Returns "" rather than null here, because StringReader.ReadLine on an empty string
            // returns null.
            if (str == null || str == "") { return ""; }
            var srt = new System.IO.StringReader(str);
            // Stops at the first CR, LF or CRLF. For example, "abc\r\ndef" gives "abc".
            var firstLine = srt.ReadLine();
            srt.Close();
            srt.Dispose();
            return firstLine;
        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var msg = new StringBuilder();
            msg.Append(Level + ", ");
            // Writes 24-hour time to the second; the offset and fractional seconds are dropped. A
            // null title leaves an empty field between the separators.
            msg.Append(timeStamp.ToString("yyyy-MM-dd HH:mm:ss") + ", ");
            msg.Append(title + ", ");
            msg.Append(message);
            return msg.ToString();
        }
    }
}
