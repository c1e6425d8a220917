/*
 * Holds the outcome of one search run: a status, three descriptive strings, optional messages and
 * an optional exception. The constructor starts the status at Unknown. ToString builds a
 * multi-line report from localized format strings, and ShortInfo gives a single space-separated
 * line of the same key fields.
 */
using Welbetor.LS.ICM.LocalizeResource.Properties;
using System;
using System.Collections.Generic;
using System.Text;

namespace Welbetor.LS.ICM.Model.Models
{
    public class CellSearchResult
    {
        public enum ResultPattern
        {
            Unknown,
            Skip,
            OK,
            Cancel,
            Error
        }

        public CellSearchResult()
        {
            Status = ResultPattern.Unknown;
        }

        public string CalibrationType { get; set; }
        public string LensInfo { get; set; }
        public string ChannelInfo { get; set; }
        public Exception Exception { get; set; }
        public List<string> Messages { get; set; }

        /// <summary>
        /// 実行する結果
        /// </summary>
        public ResultPattern Status { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();

            // The format resource receives four arguments in this order: calibration type, lens
            // info, channel info and the status name.
            string preInfo = string.Format(Resources.CellSearchResult_Status, CalibrationType, LensInfo, ChannelInfo, Status.ToString());
            builder.Append(preInfo);
            // Messages is null until a caller assigns a list; while it is null the message header
            // is left out entirely.
            if (Messages != null)
            {
                builder.Append(Resources.CellSearchResult_Message);
                foreach (var mes in Messages)
                {
                    builder.AppendLine(mes);
                }
            }
            if (Exception != null)
            {
                // Only the exception's Message text is appended, not its type or stack trace.
                builder.Append(Resources.CellSearchResult_Exception + Exception.Message);
            }
            builder.Append(Environment.NewLine);
            return builder.ToString();
        }

        public string ShortInfo()
        {
            List<string> ans = new List<string>();
            ans.Add(CalibrationType);
            ans.Add(LensInfo);
            ans.Add(ChannelInfo);
            ans.Add(Status.ToString());

            string res = string.Empty;
            char blank = ' ';
            foreach (var item in ans)
            {
                // A null field concatenates as an empty string, so CalibrationType "A", LensInfo
                // null, ChannelInfo "C" and status OK give "A  C OK" with two spaces.
                res += item + blank;
            }
            // Only the single trailing separator is removed; inner blanks from null or empty
            // fields stay.
            res = res.TrimEnd(blank);

            return res;
        }
    }
}
