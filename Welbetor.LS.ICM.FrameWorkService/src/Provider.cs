using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.FrameWorkService
{
    /// <summary>
    /// フレームワークのPublic API
    /// </summary>
    public class Provider
    {
        /// <summary>
        /// Singleton を返します
        /// </summary>
        public static Provider Current
        {
            get
            {
                // The lock makes only one Provider get built even if several threads read Current
                // at the same time.
                lock (syncObj)
                {
                    if (singleton == null)
                    {
                        singleton = new Provider();
                    }
                    return singleton;
                }
            }
        }


        /// <summary>
        /// アラーム定義ファイルのフォルダーパス を文字列型で取得・設定します
        /// 規定値は　FolderUtil.GetAppStartupFolder　の返却値
        /// </summary>
        public static string AlarmDefineFolder { get; set; }

        /// <summary>
        /// アラーム定義ファイルのファイル名 を文字列型で取得・設定します
        /// 規定値は　AlarmDefine.xml
        /// </summary>
        public static string AlarmDefineFile { get; set; }

        /// <summary>
        /// システムログを出力するフォルダー を文字列型で取得・設定します
        /// 規定値は FolderUtil.GetSystemLog　の返却値
        /// </summary>
        public static string SystemLogOutputFolder { get; set; }

        /// <summary>
        /// レーザ照射開始時刻を記憶する辞書
        /// キー：LD番号、値：レーザ照射開始時刻
        /// 初期値は MinValue
        /// </summary>
        public Dictionary<int, DateTime> LaserStartTimeDic = new Dictionary<int, DateTime>() { { 1, DateTime.MinValue }, { 2, DateTime.MinValue }, { 3, DateTime.MinValue }, { 4, DateTime.MinValue } };

        /// <summary>
        /// レーザ総発光時間を記憶する辞書
        /// キー：LD番号、値：レーザ総発光時間
        /// </summary>
        public Dictionary<int, long> LaserTotalEmissionTimeDic = new Dictionary<int, long>() { { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 } };

        /// <summary>
        /// システムログの出力処理で例外が発生した時に通知される Action
        /// 引数 に発生した例外が渡される
        /// </summary>
        public event Action<Exception> OccurredWriteSystemLogError = delegate { };

        /// <summary>
        /// 計測ログの出力処理で例外が発生した時に通知される Action
        /// 引数 に発生した例外が渡される
        /// </summary>
        public event Action<Exception> OccurredWriteMeasurementLogError = delegate { };

        /// <summary>
        /// Alarm が発生した時にアプリケーションレイヤの GUI に表示する目的で使う Event
        /// 引数 に Alarm が渡される
        /// </summary>
        public event EventHandler<AlarmBase> AlarmOccurred = delegate { };

        /// <summary>
        /// Caution が発生した時にアプリケーションレイヤの GUI に表示する目的で使う Event
        /// 現状は未使用
        /// 引数 に Caution が渡される
        /// </summary>
        [Obsolete("使われていない")]
        public event EventHandler<Caution> CautionOccurred = delegate { };

        /// <summary>
        /// Error が発生した時にアプリケーションレイヤの GUI に表示する目的で使う Event
        /// 現状は未使用
        /// 引数 に Error が渡される
        /// </summary>
        [Obsolete("使われていない")]
        public event EventHandler<Error> ErrorOccurred = delegate { };
        /// <summary>
        /// コンストラクタ
        /// アラーム定義ファイルを読み込む
        /// ログの初期処理
        /// </summary>
        private Provider()
        {
            // For system log.
            if (string.IsNullOrEmpty(SystemLogOutputFolder)) SystemLogOutputFolder = FolderUtil.GetSystemLog();
            // The static folder and file settings are read only here, once. Set them before the
            // first access to Current, or the defaults are used.
            Logger = new LogManager();
            // The error events are hooked before the log is opened, so an error raised through
            // them during OpenSystemLog is already forwarded.
            Logger.OccurredWriteSystemLogError += Logger_OccurredWriteSystemLogError;
            Logger.OccurredWriteMeasurementLogError += Logger_OccurredWriteMeasurementLogError;
            Logger.OpenSystemLog(SystemLogOutputFolder);

            // For alarm definition.
            if (string.IsNullOrEmpty(AlarmDefineFolder)) AlarmDefineFolder = FolderUtil.GetAppStartupFolder();
            if (string.IsNullOrEmpty(AlarmDefineFile)) AlarmDefineFile = "AlarmDefine.xml";
            // The alarm definitions load after the logger is ready. Everything below that calls
            // GetAlarmInfo depends on this dictionary.
            alarmInfoDictionary = new AlarmInfoDictionary(AlarmDefineFolder, AlarmDefineFile);
        }

        /// <summary>
        /// Singleton
        /// </summary>
        private static Provider singleton;

        // Singleton 生成の排他制御用
        private static object syncObj = new object();

        /// <summary>
        /// アラーム定義の辞書
        /// キー：アラームコード、値：アラームの情報を表す AlarmInfo 型
        /// </summary>
        private AlarmInfoDictionary alarmInfoDictionary;

        /// <summary>
        /// システムログを出力する為の Logger
        /// </summary>
        private LogManager Logger { get; set; }

        /// <summary>
        /// システムログのストリームが Open されているかを取得します
        /// </summary>
        public bool IsOpenSystemLog
        {
            get
            {
                // This reads the live stream state on each call, so it reflects a log closed by
                // FinalizeProcess.
                return Logger.SystemLog.IsOpen;
            }
        }

        /// <summary>
        /// アラーム定義の辞書を　AlarmInfoDictionary　型で取得します 
        /// </summary>
        public AlarmInfoDictionary AlarmInfoDictionary
        {
            get
            {
                return alarmInfoDictionary;
            }
        }

        /// <summary>
        /// システムログを開くメソッド
        /// </summary>
        public void OpenSystemLog()
        {
            Logger.OpenSystemLog(SystemLogOutputFolder);
        }

        /// <summary>
        /// トレースログの記録の抑制を取得・設定します
        /// </summary>
        public bool SuppressesTraceLog
        {
            get
            {
                return Logger.SuppressesTraceLog;
            }
            set
            {
                Logger.SuppressesTraceLog = value;
            }
        }

        /// <summary>
        /// 計測ログを開くメソッド
        /// </summary>
        /// <param name="outputFolder">オープンするログファイルが配置されるフォルダのパス</param>
        public void OpenMeasurementLog(string outputFolder)
        {
            Logger.OpenMeasurementLog(outputFolder);
        }

        /// <summary>
        /// 計測ログの記録を止めるメソッド
        /// </summary>
        public void CloseMeasurementLog()
        {
            Logger.CloseMeasurementLog();
        }

        /// <summary>
        /// 閉じるメソッド
        /// </summary>
        public void FinalizeProcess()
        {
            Logger.Close();
        }


        #region アラーム チューニング
        /// <summary>
        /// アラーム情報で使われている言語の一覧を List<Lang>　型で取得します 
        /// </summary>
        public List<Lang> AlarmInfoLanguages
        {
            get
            {
                return alarmInfoDictionary.Languages;
            }
        }

        /// <summary>
        /// アラーム情報を取得・設定の際に使用する言語 を Lang　型で取得・設定します
        /// </summary>
        public Lang AlarmInfoLanguage
        {
            get
            {
                return alarmInfoDictionary.SelectedLanguage;
            }
            set
            {
                alarmInfoDictionary.SelectedLanguage = value;
            }
        }
        #endregion

        #region システムログ チューニング

        /// <summary>
        /// システムログファイルの接頭辞 を文字列型で取得します
        /// </summary>
        public string SystemLogPrefix
        {
            get { return Logger.SystemLog.FnPrefix; }
        }
        #endregion

        /// <summary>
        /// アラーム定義の辞書からアラーム情報を取得します
        /// </summary>
        /// <param name="code">アラームの番号</param>
        /// <returns>アラーム情報</returns>
        public AlarmInfo GetAlarmInfo(AlarmDefines code)
        {
            return alarmInfoDictionary.GetAlarmInfo((int)code);
        }

        /// <summary>
        /// Alarm を発生させます
        /// </summary>
        /// <param name="code">アラームの番号</param>
        public void RaiseAlarm(AlarmDefines code)
        {
            RaiseAlarm(EAlarmKind.Alarm, code, false);
        }

        /// <summary>
        /// Alarm を発生させます
        /// </summary>
        /// <param name="code">アラームの番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        public void RaiseAlarm(AlarmDefines code, bool? showsOnModalDialog)
        {
            RaiseAlarm(EAlarmKind.Alarm, code, showsOnModalDialog);
        }

        /// <summary>
        /// Alarm を発生させます
        /// </summary>
        /// <param name="code">アラームの番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="causedCommand">呼び出しもとのFL CAP ソフトウェア　のコマンドラインのString（シナリオのコメントなど）</param>
        public void RaiseAlarm(AlarmDefines code, bool? showsOnModalDialog, string causedCommand)
        {
            RaiseAlarm(EAlarmKind.Alarm, code, showsOnModalDialog, causedCommand: causedCommand);
        }

        /// <summary>
        /// Alarm を発生させます
        /// </summary>
        /// <param name="code">アラームの番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <remarks>
        /// OKが他の画面から来たメッセージに押下されたとき、画面フォーカスを
        /// 他の画面に移すのは不適切と判断して実装したパターンに該当するメソッド
        /// </remarks>
        public void RaiseAlarm(AlarmDefines code, bool? showsOnModalDialog, EDialogButton[] dialogButtons, Action<EDialogButton> dialogResultCallback)
        {
            RaiseAlarm(EAlarmKind.Alarm, code, showsOnModalDialog, dialogButtons, dialogResultCallback);
        }

        /// <summary>
        /// Alarm を発生させます
        /// </summary>
        /// <param name="code">アラームの番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="msgArgs">ユーザメッセージに組み込む文字列の配列</param>
        /// <param name="actArgs">対処方法メッセージに組み込む文字列の配列</param>
        public void RaiseAlarm(AlarmDefines code, bool? showsOnModalDialog, string[] msgArgs, string[] actArgs)
        {
            RaiseAlarm(EAlarmKind.Alarm, code, showsOnModalDialog, msgArgs:msgArgs, actArgs:actArgs);
        }

        /// <summary>
        /// Alarm を発生させます
        /// </summary>
        /// <param name="code">アラームの番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <param name="msgArgs">ユーザメッセージに組み込む文字列の配列</param>
        /// <param name="actArgs">対処方法メッセージに組み込む文字列の配列</param>
        public void RaiseAlarm(AlarmDefines code, bool? showsOnModalDialog, EDialogButton[] dialogButtons, Action<EDialogButton> dialogResultCallback, string[] msgArgs, string[] actArgs)
        {
            RaiseAlarm(EAlarmKind.Alarm, code, showsOnModalDialog, dialogButtons, dialogResultCallback, msgArgs, actArgs);
        }

        /// <summary>
        /// アラーム定義の辞書からアラーム情報を取得し、引数 kind の種別のアラームを作成して
        /// RaiseAlarm(AlarmBase) に渡します
        /// </summary>
        /// <param name="kind">アラームの種類</param>
        /// <param name="code">アラームの番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <param name="msgArgs">ユーザメッセージに組み込む文字列の配列</param>
        /// <param name="actArgs">対処方法メッセージに組み込む文字列の配列</param>
        /// <param name="causedCommand">呼び出しもとのFL CAP ソフトウェア　のコマンドラインのString（シナリオのコメントなど）</param>
        public void RaiseAlarm(EAlarmKind kind, AlarmDefines code, bool? showsOnModalDialog, EDialogButton[] dialogButtons = null, Action<EDialogButton> dialogResultCallback = null, string[] msgArgs = null, string[] actArgs = null, string causedCommand = null)
        {
            // The code is cast to int for the lookup, so the enum values must match the codes in
            // the definition file.
            var alarmInfo = alarmInfoDictionary.GetAlarmInfo((int)code);
            var alarm = GenInstance(kind); // 種別に応じたインスタンスを生成する
            alarm.Info = alarmInfo;
            alarm.Occurred = DateTime.Now;
            alarm.ShowsOnModalDialog = showsOnModalDialog;
            // Title is copied from the definition at raise time. Later changes to the selected
            // language do not change an alarm already raised.
            alarm.Title = alarmInfo.Title;
            alarm.MsgArgs = msgArgs;
            alarm.ActArgs = actArgs;
            alarm.DialogButtons = dialogButtons;
            alarm.DialogResultCallback = dialogResultCallback;
            alarm.CausedCommand = causedCommand;
            RaiseAlarm(alarm);
        }

        /// <summary>
        /// インスタンスを返す
        /// </summary>
        /// <param name="kind">アラーム種別</param>
        /// <returns>ログのインスタンス</returns>
        private AlarmBase GenInstance(EAlarmKind kind)
        {
            switch (kind)
            {
                // An undefined kind value falls through to Alarm instead of throwing.
                default:
                case EAlarmKind.Alarm:
                    return new Alarm();
                case EAlarmKind.Caution:
                    return new Caution();
                case EAlarmKind.Error:
                    return new Error();
                case EAlarmKind.MaintenanceInfo:
                    return new MaintenanceInfo();
            }
        }

        /// <summary>
        /// アラームをログファイルに出力し、アプリケーションレイヤに通知する
        /// </summary>
        public void RaiseAlarm(AlarmBase alarm)
        {
            // The log is written before the GUI is notified, so the record exists even if an event
            // handler throws.
            Logger.WriteObj(alarm);  // writes alarm log.
            // AlarmOccurred starts as an empty delegate, so raising with no subscribers does not
            // throw.
            AlarmOccurred(this, alarm); // アラームをGUIに通知する
        }

        /// <summary>
        /// アラームを解除します（未実装）
        /// </summary>
        /// <param name="code">アラームの番号</param>
        public void RemoveAlarm(AlarmDefines code)
        {
            // This always throws, whatever code is passed.
            throw new NotImplementedException(Resources.EXEC_FWProvider_RemoveAlarm);
        }

        /// <summary>
        /// RaiseAlarmを呼ぶだけ
        /// 注意喚起を意味するCaution を開始し（表示し）ます
        /// </summary>
        /// <param name="code">Caution番号</param>
        public void RaiseCaution(AlarmDefines code)
        {
            // With the single-argument overload, Caution and Error pass false, so no modal dialog
            // is requested.
            RaiseAlarm(EAlarmKind.Caution, code, false);
        }

        /// <summary>
        /// 注意喚起を意味するCaution を開始し（表示し）ます
        /// RaiseAlarmを呼ぶだけ
        /// </summary>
        /// <param name="code">Caution番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        public void RaiseCaution(AlarmDefines code, bool showsOnModalDialog)
        {
            RaiseAlarm(EAlarmKind.Caution, code, showsOnModalDialog);
        }

        /// <summary>
        /// 注意喚起を意味するCaution を開始し（表示し）ます
        /// RaiseAlarmを呼ぶだけ
        /// </summary>
        /// <param name="code">Caution番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <remarks>
        /// OKが他の画面から来たメッセージに押下されたとき、画面フォーカスを
        /// 他の画面に移すのは不適切と判断して実装したパターンに該当するメソッド
        /// </remarks>
        public void RaiseCaution(AlarmDefines code, bool showsOnModalDialog, EDialogButton[] dialogButtons, Action<EDialogButton> dialogResultCallback)
        {
            RaiseAlarm(EAlarmKind.Caution, code, showsOnModalDialog, dialogButtons, dialogResultCallback);
        }

        /// <summary>
        /// 注意喚起を意味するCaution を開始し（表示し）ます
        /// RaiseAlarmを呼ぶだけ
        /// </summary>
        /// <param name="code">Caution番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="msgArgs">ユーザメッセージ</param>
        /// <param name="actArgs">対処方法メッセージ</param>
        public void RaiseCaution(AlarmDefines code, bool showsOnModalDialog, string[] msgArgs, string[] actArgs)
        {
            RaiseAlarm(EAlarmKind.Caution, code, showsOnModalDialog, msgArgs:msgArgs, actArgs: actArgs);
        }

        /// <summary>
        /// 注意喚起を意味するCaution を開始し（表示し）ます
        /// RaiseAlarmを呼ぶだけ
        /// </summary>
        /// <param name="code">Caution番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <param name="msgArgs">ユーザメッセージの間に挿入される文言</param>
        /// <param name="actArgs">対処方法メッセージの間に挿入される文言</param>
        public void RaiseCaution(AlarmDefines code, bool showsOnModalDialog, EDialogButton[] dialogButtons, Action<EDialogButton> dialogResultCallback, string[] msgArgs, string[] actArgs)
        {
            RaiseAlarm(EAlarmKind.Caution, code, showsOnModalDialog, dialogButtons, dialogResultCallback, msgArgs, actArgs);
        }

        /// <summary>
        /// 注意喚起を意味するCaution を開始し（表示し）ます
        /// RaiseAlarmを呼ぶだけ
        /// </summary>
        /// <param name="code">Caution番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <param name="msgArgs">ユーザメッセージの間に挿入される文言</param>
        /// <param name="actArgs">対処方法メッセージの間に挿入される文言</param>
        /// <param name="causedCommand">呼び出しもとのFL CAP ソフトウェア　のコマンドラインのString（シナリオのコメントなど）</param>
        public void RaiseCaution(AlarmDefines code, bool? showsOnModalDialog, EDialogButton[] dialogButtons, Action<EDialogButton> dialogResultCallback, string[] msgArgs, string[] actArgs, string causedCommand)
        {
            RaiseAlarm(EAlarmKind.Caution, code, showsOnModalDialog, dialogButtons, dialogResultCallback, msgArgs, actArgs, causedCommand);
        }

        /// <summary>
        /// 障害を意味する Error を開始し（表示し）ます
        /// 中身としてはRaiseAlarmと一緒 引数 showsOnModalDialog を false で実行するだけのメソッド
        /// Error の区分が変わった時に判別できるように用意されたメソッド
        /// </summary>
        /// <param name="code">Error番号</param>
        public void RaiseError(AlarmDefines code)
        {
            // This goes through the two-argument overload, so both entry points share one path.
            RaiseError(code, false);
        }

        /// <summary>
        /// 障害を意味する Error を開始し（表示し）ます
        /// 中身としてはRaiseAlarmと一緒 引数 showsOnModalDialog で実行するメソッド
        /// Error の区分が変わった時に判別できるように用意されたメソッド
        /// </summary>
        /// <param name="code">Error番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        public void RaiseError(AlarmDefines code, bool showsOnModalDialog)
        {
            RaiseAlarm(EAlarmKind.Error, code, showsOnModalDialog);
        }

        /// <summary>
        /// 障害を意味する Error を開始し（表示し）ます
        /// 中身としてはRaiseAlarmと一緒 引数 showsOnModalDialog Callback　で実行するメソッド
        /// Error の区分が変わった時に判別できるように用意されたメソッド
        /// </summary>
        /// <param name="code">Error番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <remarks>
        /// OKが他の画面から来たメッセージに押下されたとき、画面フォーカスを
        /// 他の画面に移すのは不適切と判断して実装したパターンに該当するメソッド
        /// </remarks>
        public void RaiseError(AlarmDefines code, bool showsOnModalDialog, EDialogButton[] dialogButtons, Action<EDialogButton> dialogResultCallback)
        {
            RaiseAlarm(EAlarmKind.Error, code, showsOnModalDialog, dialogButtons, dialogResultCallback);
        }

        /// <summary>
        /// 障害を意味する Error を開始し（表示し）ます
        /// 中身としてはRaiseAlarmと一緒 引数 showsOnModalDialog msgArgsとactArgsで実行するメソッド
        /// Error の区分が変わった時に判別できるように用意されたメソッド
        /// </summary>
        /// <param name="code">Error番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="msgArgs">ユーザーメッセージ</param>
        /// <param name="actArgs">対処方法メッセージ</param>
        public void RaiseError(AlarmDefines code, bool showsOnModalDialog, string[] msgArgs, string[] actArgs)
        {
            RaiseAlarm(EAlarmKind.Error, code, showsOnModalDialog, msgArgs: msgArgs, actArgs: actArgs);
        }

        /// <summary>
        /// 障害を意味する Error を開始し（表示し）ます
        /// 中身としてはRaiseAlarmと一緒 全部の引数で実行するメソッド
        /// Error の区分が変わった時に判別できるように用意されたメソッド
        /// </summary>
        /// <param name="code">Error番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <param name="msgArgs">ユーザーメッセージ</param>
        /// <param name="actArgs">対処方法メッセージ</param>
        /// <remarks>
        /// OKが他の画面から来たメッセージに押下されたとき、画面フォーカスを
        /// 他の画面に移すのは不適切と判断して実装したパターンに該当するメソッド
        /// </remarks>
        public void RaiseError(AlarmDefines code, bool showsOnModalDialog, EDialogButton[] dialogButtons, Action<EDialogButton> dialogResultCallback, string[] msgArgs, string[] actArgs)
        {
            RaiseAlarm(EAlarmKind.Error, code, showsOnModalDialog, dialogButtons, dialogResultCallback, msgArgs, actArgs);
        }

        /// <summary>
        /// 障害を意味する Error を開始し（表示し）ます
        /// 中身としてはRaiseAlarmと一緒 全部の引数で実行するメソッド
        /// Error の区分が変わった時に判別できるように用意されたメソッド
        /// </summary>
        /// <param name="code">Error番号</param>
        /// <param name="showsOnModalDialog">メッセージをモーダルダイアログで表示するか</param>
        /// <param name="dialogButtons">Dialogに表示するボタンの配列</param>
        /// <param name="dialogResultCallback">Dialogの結果戻りを受けるCallback</param>
        /// <param name="msgArgs">ユーザメッセージ</param>
        /// <param name="actArgs">対処方法メッセージ</param>
        /// <param name="causedCommand">呼び出しもとのFL CAP ソフトウェア　のコマンドラインのString（シナリオのコメントなど）</param>
        public void RaiseError(AlarmDefines code, bool? showsOnModalDialog, EDialogButton[] dialogButtons, Action<EDialogButton> dialogResultCallback, string[] msgArgs, string[] actArgs, string causedCommand)
        {
            RaiseAlarm(EAlarmKind.Error, code, showsOnModalDialog, dialogButtons, dialogResultCallback, msgArgs, actArgs, causedCommand);
        }

        /// <summary>
        /// 古いログを消すメソッド
        /// </summary>
        /// <param name="LogMaxCount">最大の遡る日にち</param>
        public void DeleteOldLog(int LogMaxCount)
        {
            Logger.DeleteOldLog(LogMaxCount);
        }

        /// <summary>
        /// ログファイルに書き込むメソッド
        /// </summary>
        /// <param name="logObj">ログに記録されるオブジェクト</param>
        public void WriteLog(object logObj)
        {
            Logger.WriteObj(logObj);
        }
       
        /// <summary>
        /// ソフトウェアログのInformation に記録します
        /// </summary>
        /// <param name="message">記録するメッセージ</param>
        public void WriteTraceLog(string message)
        {
            // Frame 1 is the method that called WriteTraceLog, so its class and method names are
            // recorded, not this method's.
            var mb = new System.Diagnostics.StackFrame(1).GetMethod();
            var log = new TraceLog {
                ClassName = mb.ReflectedType.Name, 
                MethodName = mb.Name,
                Information = message,
            };
            WriteLog(log);
        }

        /// <summary>
        /// アラームをログファイルに出力する（アプリケーションレイヤへの通知は行わない）
        /// </summary>
        /// <param name="kind">アラームの種類</param>
        /// <param name="code">アラームのコード</param>
        public void WriteAlarm(EAlarmKind kind, AlarmDefines code)
        {
            // Only Info and Occurred are set. Title, arguments and dialog fields stay unset, and
            // AlarmOccurred is not raised.
            var alarmInfo = alarmInfoDictionary.GetAlarmInfo((int)code);
            var alarm     = GenInstance(kind);
            alarm.Info     = alarmInfo;
            alarm.Occurred = DateTime.Now;
            WriteLog(alarm);
        }

        /// <summary>
        /// システムログ出力時の例外を OccurredWriteSystemLogError に通知する
        /// </summary>
        /// <param name="ex">Exception型</param>
        private void Logger_OccurredWriteSystemLogError(Exception ex)
        {
            // This forwards errors from the log manager to outside subscribers. The argument is
            // the exception from the write.
            OccurredWriteSystemLogError(ex);
        }

        /// <summary>
        /// 計測ログ出力時の例外を OccurredWriteMeasurementLogError に通知する
        /// </summary>
        /// <param name="ex">Exception型</param>
        private void Logger_OccurredWriteMeasurementLogError(Exception ex)
        {
            OccurredWriteMeasurementLogError(ex);
        }
    }
}
