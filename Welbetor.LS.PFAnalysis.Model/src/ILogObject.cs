/*
 * Cloneable log entry with settable timestamp and user that encodes itself as XML text using a
 * caller-supplied date-time format.
 */
using System;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ログに表示する情報
    /// </summary>
    public interface ILogObject : ICloneable
    {
        DateTimeOffset TimeStamp { get; set; }
        string User { get; set; }
        LogKindEnum LogCategory { get; }
        string Title { get; }
        string Message { get; }
        string EncordXMLString(string dateTimeFormat);
    }
}
