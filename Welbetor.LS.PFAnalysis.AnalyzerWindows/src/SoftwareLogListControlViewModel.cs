using System;
using System.Windows.Forms;
using System.Windows;
using PFUtil = Welbetor.LS.PF.Utility.Util;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ソフトウェアログ一覧のビューモデル
    /// </summary>
    public class SoftwareLogListControlViewModel : LogListControlViewModel
    {
        /// <summary>
        /// アカウント情報を公開
        /// </summary>
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }

        /// <summary>
        /// 設定情報を公開
        /// </summary>
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }

        /// <summary>
        /// 状態管理情報を公開
        /// </summary>
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        /// <summary>
        /// ログ管理情報を公開
        /// </summary>
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }

        /// <summary>
        /// ウィンドウ管理情報を公開
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Each Initialize call adds another handler, so call it once and pair it with Dispose.
            Logger.OccurredLog += Logger_OccurredLog;
        }

        /// <summary>
        /// ログが生成された
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void Logger_OccurredLog(object arg1, ILogObject arg2)
        {
            // TraceLog entries are never shown in this list.
            if (arg2 is TraceLog) { return; }

            // Building the item, inserting it and capturing the screen all run through
            // ExecInSTAThread, the same path the base class uses for Clear.
            ExecInSTAThread(new Action(() =>
            {
                var log = new LogItemViewModel()
                {
                    Level = arg2.LogCategory,
                    TimeStamp = arg2.TimeStamp,
                    Title = arg2.Title,
                    Message = arg2.Message
                };

                AddLog(log);

                // Only Error and NonHandledException trigger a capture; SoftwareException and the
                // other kinds do not.
                if (log.Level == LogKindEnum.Error || log.Level == LogKindEnum.NonHandledException)
                {
                    // エラー発生時はスクリーンキャプチャを行う
                    ScreenCapture();
                }
            }));
        }

        /// <summary>
        /// ログの追加
        /// </summary>
        /// <param name="logItem">ログ</param>
        public override void AddLog(LogItemViewModel logItem)
        {
            // 末尾アイテムまたは、未選択の場合は、常に追加後に最新アイテムを選択状態とする
            bool isAutoSelect = SelectedLog == null || (LogList.Count > 0 && LogList[LogList.Count - 1] == SelectedLog);

            // Auto-select is decided before the insert because afterwards the last item is
            // different and the cap may have removed items. The item selected is the last one in
            // time order, which is not always the item just added.
            base.AddLog(logItem);

            // If the last item is already selected, SelectedLog is not assigned again.
            if (isAutoSelect && LogList.Count > 0 && !LogList[LogList.Count - 1].IsSelected)
            {
                SelectedLog = LogList[LogList.Count - 1];
            }
        }

        /// <summary>
        /// スクリーンキャプチャ
        /// </summary>
        private void ScreenCapture()
        {
            if (System.Windows.Application.Current.Windows.Count == 0)
            {
                // 非表示の解析ソフトからコールされた場合は、キャプチャを行わない
                return;
            }
            // Every failure here is swallowed, so a failed capture never stops the log from being
            // added.
            try
            {
                // Print Screen places the image on the clipboard and replaces what was there
                // before.
                SendKeys.SendWait("{PRTSC}");
                if (System.Windows.Clipboard.ContainsImage())
                {
                    var image = System.Windows.Clipboard.GetImage();
                    AppProvider.Current.Logger.AddScreenCapture(image);
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// コンポーネント破棄
        /// </summary>
        public override void Dispose()
        {
            // Releases the handler added in Initialize.
            Logger.OccurredLog -= Logger_OccurredLog;
        }
    }
}
