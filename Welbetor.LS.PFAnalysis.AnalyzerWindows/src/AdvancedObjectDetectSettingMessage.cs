using System;
using GalaSoft.MvvmLight.Messaging;
using Welbetor.LS.PFAnalysis.Provider;
using System.Xml.Serialization;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// このViewを制御するためのメッセージ
    /// </summary>
    public class AdvancedObjectDetectSettingMessage : MessageBase
    {

        /// <summary>
        /// メッセージの種類
        /// </summary>
        public enum EAction
        {
            /// <summary>
            /// ウィンドウを開く
            /// </summary>
            WindowOpen,
            /// <summary>
            /// データを更新する。
            /// </summary>
            DataUpdate,
        }

        /// <summary>
        /// 該当するメッセージの種類
        /// </summary>
        public EAction Action { get; set; }


        /// <summary>
        /// ウィンドウを閉じたときのコールバック
        /// </summary>
        public Action<bool?> OnCloseCallback { get; set; }

        /// <summary>
        /// メインウィンドウで選択されていた1stデータのインデックス
        /// </summary>
        public int StartSelectedDataIndex { get; set; }

        /// <summary>
        /// Sent with the other view-control messages; nothing in this message's own code reads this
        /// flag, so its meaning is set by whoever sends or handles it.
        /// </summary>
        public bool ToFixTheReferenceError { get; set; }
    }
}
