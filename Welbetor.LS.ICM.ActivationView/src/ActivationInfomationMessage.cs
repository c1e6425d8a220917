/*
 * Joins the non-empty status, detail and error message of an activation result into one multi-line
 * text.
 */
using System;
using System.Text;
using Welbetor.LS.ICM.ActivationView;
using System.Windows;

namespace Welbetor.LS.ICM.ActivationView
{
    internal class ActivationInfomationMessage
    {
        #region プロパティ

        /// <summary>認証結果ステータス</summary>
        public string Status { get; set; }

        /// <summary>認証結果詳細情報</summary>
        public string Detail { get; set; }

        /// <summary>認証結果エラーメッセージ</summary>
        public string Message { get; set; }

        #endregion

        #region メソッド

        public override string ToString()
        {
            var sb = new StringBuilder();

            if (!string.IsNullOrEmpty(Status))
                sb.AppendLine(Status);

            if (!string.IsNullOrEmpty(Detail))
                sb.AppendLine(Detail);

            if (!string.IsNullOrEmpty(Message))
                sb.AppendLine(Message);

            // Every appended part ends with a newline, so the trailing CR/LF characters are
            // trimmed. With all three parts empty, the result is an empty string.
            return sb.ToString().TrimEnd(Environment.NewLine.ToCharArray());
        }
        #endregion
    }
}
