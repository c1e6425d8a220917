using System;
using System.Text;
using System.Collections.ObjectModel;
using PFUtil = Welbetor.LS.PF.Utility.Util;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Model;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ログ一覧のビューモデル
    /// </summary>
    public abstract class LogListControlViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// ログ表示数無制限
        /// </summary>
        public const int nonLimitLogCount = -1;

        /// <summary>
        /// ログ表示数
        /// </summary>
        int maxLogCount = 10000;

        /// <summary>
        /// ログ表示数
        /// </summary>
        public int MaxLogCount
        {
            get { return maxLogCount; }
            // Lowering the limit trims the list at once. nonLimitLogCount (-1) turns trimming off.
            set { maxLogCount = value; RaisePropertyChanged("MaxLogCount"); CheckLog(); }
        }

        /// <summary>
        /// ログ一覧
        /// </summary>
        ObservableCollection<LogItemViewModel> logList = new ObservableCollection<LogItemViewModel>();

        /// <summary>
        /// ログ一覧
        /// </summary>
        public ObservableCollection<LogItemViewModel> LogList
        {
            get
            {
                return logList;
            }
            set
            {
                logList = value;
                RaisePropertyChanged("LogList");
            }
        }

        /// <summary>
        /// 選択中のログ
        /// </summary>
        LogItemViewModel selectedLog;

        /// <summary>
        /// 選択中のログ
        /// </summary>
        public LogItemViewModel SelectedLog
        {
            get { return selectedLog; }
            set { selectedLog = value; RaisePropertyChanged("SelectedLog"); }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// 解放処理
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// ログ項目を追加
        /// </summary>
        /// <param name="log">ログ項目</param>
        public virtual void AddLog(LogItemViewModel log)
        {
            // Scans from the newest end and inserts after the last item with a strictly earlier
            // time. With times [1,2,2], a new 2 goes to index 1, ahead of the existing 2s. If no
            // item is earlier, it goes to index 0.
            var index = 0;
            for (int i = logList.Count - 1; i >= 0; i--)
            {
                if (log.TimeStamp > logList[i].TimeStamp)
                {
                    index = i + 1;
                    break;
                }
            }

            InsertLog(index, log);
        }

        /// <summary>
        /// ログ項目を追加
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="log">ログ項目</param>
        public virtual void InsertLog(int index, LogItemViewModel log)
        {
            logList.Insert(index, log);

            // Trimming removes from index 0, which holds the earliest time. When the list is full,
            // an item just inserted at 0 is removed right away.
            CheckLog();
        }

        /// <summary>
        /// ログ項目を全クリア
        /// </summary>
        public virtual void ClearLog()
        {
            // Cleared through ExecInSTAThread, like the additions made by the software log list.
            ExecInSTAThread(new Action(() =>
            {
                logList.Clear();
            }));
        }

        /// <summary>
        /// 古いログ項目を一定数以下に削除
        /// </summary>
        private void CheckLog()
        {
            if (maxLogCount != nonLimitLogCount && logList.Count > maxLogCount)
            {
                while (logList.Count > maxLogCount)
                {
                    logList.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// データ化ログ文字列を取得
        /// </summary>
        /// <returns>データ化ログ文字列</returns>
        public virtual string GetSelectItemStr()
        {
            // Writes one ToString line per selected item, in list (time) order. Returns an empty
            // string when nothing is selected.
            var msg = new StringBuilder();
            var cnt = 0;
            foreach (var log in logList)
            {
                if (log.IsSelected)
                {
                    msg.AppendLine(log.ToString());
                    cnt++;
                }
            }

            return msg.ToString();
        }
    }
}
