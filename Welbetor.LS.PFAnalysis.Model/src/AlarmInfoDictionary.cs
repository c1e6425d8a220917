/*
 * Maps log codes to ready-made log entry templates and hands out timestamped copies of them. It
 * also defines five log entry classes, and each one renders itself as one XML element. A caller
 * asks GetLogObject for a code. That method clones the matching template from the private static
 * LogDic, or the undefined-code ErrorLog if the code is missing. It attaches the given exception
 * to HandledException copies and stamps the current time, so the shared templates themselves never
 * leave the class. Each class supplies ILogObject's category, title, message and EncordXMLString.
 * OperationLog works out its category through the public LogCategoryDic, which folds seven kinds
 * into three categories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PFCommon.EnumDefine;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.MeasurementMetaDataManager;
using Welbetor.LS.PFData.Region;
using Welbetor.LS.PFImage;
using Welbetor.LS.PFUtility.Utility;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ログコードの説明を保持するクラスです
    /// </summary>
    public class AlarmInfoDictionary
    {

        /// <summary>
        /// ログコードからログオブジェクトを返します
        /// </summary>
        /// <param name="code">ログコード</param>
        /// <param name="e">関連した例外オブジェクト</param>
        /// <returns>ログオブジェクト</returns>
        public static ILogObject GetLogObject(LogDefineEnum code, Exception e = null)
        {
            ILogObject returnObject = null;
            // Codes that have no entry take the fallback branch below instead of throwing
            // KeyNotFoundException from the indexer.
            if (LogDic.ContainsKey(code))
            {
                // Clone makes a memberwise copy. The caller can then set User, TimeStamp or
                // InnerException on the copy without changing the template that every later call
                // clones. Reference fields such as the Information string are shared by the copy
                // and the template.
                returnObject = (ILogObject)LogDic[code].Clone();
                // Only HandledException templates can carry the exception. For OperationLog
                // templates the e argument is accepted but dropped.
                if (returnObject is HandledException)
                {
                    // 内部例外を設定する
                    ((HandledException)returnObject).InnerException = e;
                }
            }
            else
            {
                // An unknown code yields a copy of the UNDEFINED ErrorLog, whose Message reads
                // "[999999] Undefined code". Any exception passed in is not kept on this path,
                // because ErrorLog has no inner-exception property.
                returnObject = (ILogObject)LogDic[LogDefineEnum.UNDEFINED].Clone();
            }

            // The clone still carries the TimeStamp taken when the static table was built at class
            // initialization, so it is reset here. DateTime.Now converts implicitly to a
            // DateTimeOffset with the local offset.
            returnObject.TimeStamp = DateTime.Now;
            return returnObject;
        }

        /// <summary>
        /// ログカテゴリーを格納しているリスト
        /// </summary>
        public static Dictionary<LogKindEnum, LogKindEnum> LogCategoryDic = new Dictionary<LogKindEnum, LogKindEnum>()
        {
            {LogKindEnum.Information, LogKindEnum.Information},
            {LogKindEnum.DebugInfo, LogKindEnum.Information},
            {LogKindEnum.Warning, LogKindEnum.Warning},
            {LogKindEnum.Caution, LogKindEnum.Warning},            
            {LogKindEnum.Error, LogKindEnum.Error},
            {LogKindEnum.SoftwareException, LogKindEnum.Error},
            {LogKindEnum.NonHandledException, LogKindEnum.Error}
        };

        /// <summary>
        /// ログコードの文字列を設定しているリスト
        /// </summary>
        private static Dictionary<LogDefineEnum, ILogObject> LogDic = new Dictionary<LogDefineEnum, ILogObject>()
        {
            // 操作ログ 
            { LogDefineEnum.START_APPLICATION, new OperationLog() { Code = 100001, Information = "Start application.", Kind = LogKindEnum.Information }},
            { LogDefineEnum.EXIT_APPLICATION, new OperationLog() { Code = 100002, Information = "Exit application.", Kind = LogKindEnum.Information } },
            { LogDefineEnum.MEASUREMENT_EXPORT_START, new OperationLog() { Code = 100003, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.MEASUREMENT_EXPORTING, new OperationLog() { Code = 100004, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.MEASUREMENT_EXPORT_EXIT, new OperationLog() { Code = 100005, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.MEASUREMENT_DELETE_START, new OperationLog() { Code = 100006, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.MEASUREMENT_DELETING, new OperationLog() { Code = 100007, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.MEASUREMENT_DELETE_EXIT, new OperationLog() { Code = 100008, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.OPEN_ANALYSIS, new OperationLog() { Code = 100009, Information = "Open analysis", Kind = LogKindEnum.Information } },
            { LogDefineEnum.PRE_ANALYSIS, new OperationLog() { Code = 100010, Information = "Pre-Analysis", Kind = LogKindEnum.Information } },
            { LogDefineEnum.START_ANALYSIS, new OperationLog() { Code = 100011, Information = "Start Analysis", Kind = LogKindEnum.Information } },
            { LogDefineEnum.EXIT_ANALYSIS, new OperationLog() { Code = 100012, Information = "Exit Analysis", Kind = LogKindEnum.Information } },
            { LogDefineEnum.SAVE_MEASUREMENT_DESCRIPTION, new OperationLog() { Code = 100013, Information = "Save measurement description", Kind = LogKindEnum.Information } },
            { LogDefineEnum.OPEN_MEASUREMENT, new OperationLog() { Code = 100014, Information = "Open measurement", Kind = LogKindEnum.Information } },
            { LogDefineEnum.TILE_CALCULATE_START,  new OperationLog() { Code = 100015,  Information = "",  Kind = LogKindEnum.Information } },
            { LogDefineEnum.TILE_CALCULATING,  new OperationLog() { Code = 100016,  Information = "",  Kind = LogKindEnum.Information } },
            { LogDefineEnum.TILE_CALCULATE_EXIT,  new OperationLog() { Code = 100017,  Information = "",  Kind = LogKindEnum.Information } },
            { LogDefineEnum.START_CONVERT_MEASUREMENT, new OperationLog() { Code = 100018, Information = "Start Convert Metadata", Kind = LogKindEnum.Information } },
            { LogDefineEnum.EXIT_CONVERT_MEASUREMENT, new OperationLog() { Code = 100019, Information = "Exit Convert Metadata", Kind = LogKindEnum.Information } },
            { LogDefineEnum.CONVERT_DATA_START, new OperationLog() { Code = 100020, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.DATA_CONVERTING, new OperationLog() { Code = 100021, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.CONVERT_DATA_EXIT, new OperationLog() { Code = 100022, Information = "", Kind = LogKindEnum.Information } },
            { LogDefineEnum.LOGIN_SOFTWARE, new OperationLog() { Code = 103001, Information = "Login software", Kind = LogKindEnum.Information } },//20160817
            { LogDefineEnum.LOGOUT_SOFTWARE, new OperationLog() { Code = 103002, Information = "Logout software", Kind = LogKindEnum.Information } },//20160817
            { LogDefineEnum.CHECK_ANALYSIS, new OperationLog() { Code = 103003, Information = "Check Analysis", Kind = LogKindEnum.Information } },//20160817
            { LogDefineEnum.SUPPRESSES_TRACELOG, new OperationLog() { Code = 103004, Information = "SuppressesTraceLog", Kind = LogKindEnum.Information } },
            { LogDefineEnum.SET_DEFAULT_SYSTEM_SETTING, new OperationLog() { Code = 103005, Information = "Set default system setting.", Kind = LogKindEnum.Information } },
            { LogDefineEnum.SET_DEFAULT_USER_SETTING, new OperationLog() { Code = 103006, Information = "Set default user setting.", Kind = LogKindEnum.Information } },

            // 警告ログ
            { LogDefineEnum.IMAGE_NOT_EXIST, new OperationLog() { Code = 203001, Information = "No image data.", Kind = LogKindEnum.Warning } },
            { LogDefineEnum.DISK_FREESPACE_UNKNOWN, new OperationLog(){Code = 203002, Information = "", Kind = LogKindEnum.Warning}},
            // 注意ログ
            { LogDefineEnum.CONVERT_METADATA_CANCELED, new OperationLog() { Code = 200001, Information = "Canceled Convert Metadata", Kind = LogKindEnum.Warning } },
            { LogDefineEnum.USE_OLD_EXTENSIONMETADATA, new OperationLog() { Code = 203003, Information = "Analysis data use old extension metadata", Kind = LogKindEnum.Warning } },

            // ハンドルされた例外
            { LogDefineEnum.CONVERT_METADATA_ERROR, new HandledException() { Code = 300001, Information = "Convert Metadata Error" } },
            { LogDefineEnum.OPEN_MEASUREMENT_ERROR, new HandledException() { Code = 300002, Information = "Open measurement error" } },
            { LogDefineEnum.CLOSE_MEASUREMENT_ERROR, new HandledException() { Code = 300003, Information = "Close measurement error" } },
            { LogDefineEnum.OPEN_ANALYSIS_DATA_ERROR, new HandledException() { Code = 300004, Information = "Open analysis data error" } },
            { LogDefineEnum.CLOSE_ANALYSIS_DATA_ERROR, new HandledException() { Code = 300005, Information = "Close analysis error" } },
            { LogDefineEnum.MEASUREMENTMETADATA_ACCESS_EXCEPTION, new HandledException() { Code = 300006, Information = "MeasurementMetaData access error" } },
            { LogDefineEnum.MEASUREMENTMETADATA_LOAD_OR_ACCESS_ERROR, new HandledException() { Code = 300007, Information = "MeasurementMetaData load or access error" } },
            { LogDefineEnum.MEASUREMENT_DESCRIPTION_SAVE_ERROR, new HandledException() { Code = 300008, Information = "Save measurement description error" } },
            { LogDefineEnum.PROTOCOL_LOAD_ERROR, new HandledException() { Code = 300009, Information = "Protocol load error." } },
            { LogDefineEnum.PROTOCOL_SAVE_ERROR, new HandledException() { Code = 300010, Information = "Save protocol error." } },
            { LogDefineEnum.FAILED_DELETE_PROTOCOL, new HandledException() { Code = 300011, Information = "Delete Failed" } },
            { LogDefineEnum.SYSLOG_UNAUTHORIZED_ACCESS_EXCEPTION, new HandledException() { Code = 300012, Information = "UnauthorizedAccessException on " } },
            { LogDefineEnum.SYSLOG_FILE_NOT_FOUND_EXCEPTION, new HandledException() { Code = 300013, Information = "FileNotFoundException on " } },
            { LogDefineEnum.SYSLOG_EXCEPTION, new HandledException() { Code = 300014, Information = "Exception on " } },
            { LogDefineEnum.MLFILTER_REGISTRATE_SAMPLE_ERROR, new HandledException() { Code = 300015, Information = "MLFilter-RegistrateSample-Error" } },
            { LogDefineEnum.MLFILTER_REBUILD_ERROR, new HandledException() { Code = 300016, Information = "MLFilter-Rebuild-Error" } },
            { LogDefineEnum.ANALYSIS_ABORTED, new HandledException() { Code = 300017, Information = "Force Aborted Error" } },
            { LogDefineEnum.CSV_OUTPUT_ERROR, new HandledException() { Code = 300018, Information = "CSV output error." } },
            { LogDefineEnum.EXPERIMENTINFO_DRAG_AND_DROP_ERROR, new HandledException() { Code = 300019, Information = "Drag and drop error of ExprimentInfo Data." } },

            // ソフトウエア例外
            { LogDefineEnum.UNHANDLED_EXCEPTION, new HandledException(){Code = 303001, Information = "UnhandledException"}},
            { LogDefineEnum.FAILED_GET_DISK_FREESPACE, new HandledException(){Code = 303002, Information = "failed in get disk free space."}},
            { LogDefineEnum.IMAGE_LOAD_ERROR, new HandledException(){Code = 303003, Information = "Load image error"}},
            { LogDefineEnum.SYSTEM_SETTING_LOAD_ERROR, new HandledException(){Code = 303004, Information = "LoadSystemSetting"}},
            { LogDefineEnum.SYSTEM_SETTING_SAVE_ERROR, new HandledException(){Code = 303005, Information = "SaveSystemSetting"}},
            { LogDefineEnum.USER_SETTING_LOAD_ERROR, new HandledException(){Code = 303006, Information = "LoadUserSetting"}},
            { LogDefineEnum.USER_SETTING_SAVE_ERROR, new HandledException(){Code = 303007, Information = "SaveUserSetting"}},
            { LogDefineEnum.VIEW_SETTING_LOAD_ERROR, new HandledException(){Code = 303008, Information = "Load analysis view setting error"}},
            { LogDefineEnum.VIEW_SETTING_SAVE_ERROR, new HandledException(){Code = 303009, Information = "Save view setting error"}},
            { LogDefineEnum.REGIONDB_LOAD_ERROR, new HandledException(){Code = 303010, Information = "RegionDB load or access error"}},
            { LogDefineEnum.DESCRIPTION_LOAD_ERROR, new HandledException(){Code = 303011, Information = "Description load error"}},
            { LogDefineEnum.EXPERIMENTINFO_LOAD_ERROR, new HandledException(){Code = 303012, Information = "Load experiment info error"}},
            { LogDefineEnum.ANALYSIS_RESULT_SAVE_ERROR, new HandledException(){Code = 303013, Information = "Failed Analysis Result Files Error"}},
            { LogDefineEnum.ANALYSIS_RESULT_LOAD_ERROR, new HandledException(){Code = 303014, Information = "AnalysisResult load error"}},
            { LogDefineEnum.ANALYSIS_JOB_INITIALIZE_ERROR, new HandledException(){Code = 303015, Information = "Analysis Job Initialize Error"}},
            { LogDefineEnum.SYSLOG_MINIDUMP_ERROR, new HandledException(){Code = 303016, Information = "UnauthorizedAccessException to MiniDump Folder"}},
            { LogDefineEnum.ANALYSIS_ERROR, new HandledException(){Code = 303017, Information = "" } },
            { LogDefineEnum.OPEN_EXTENSIONMETADATA_ERROR, new HandledException(){ Code = 303018, Information = "Open extension metadata error"}},
            { LogDefineEnum.OPEN_ANALYSIS_USED_EXTENSIONMETADATA_ERROR, new HandledException() { Code = 303019, Information = "Failed to open extension metadata used in analysis" } },
            { LogDefineEnum.CALCULATE_TILE_FEATURE_ERROR, new HandledException(){Code = 303020, Information = "Calculate tile feature error"}},
            { LogDefineEnum.IMAGE_SIZE_ERROR, new HandledException() { Code = 303021, Information = "Image size limit exceeded" } },
            { LogDefineEnum.LICENSE_OPTION_ERROR, new HandledException() { Code = 303022, Information = "Operation can not be executed due to license mismatch" } },
            { LogDefineEnum.VIEW_UPDATE_ERROR, new HandledException() { Code = 303023, Information = "There was an error updating the view" } },
            { LogDefineEnum.ANALYSIS_SERVER_ERROR, new HandledException() { Code = 303024, Information = "Server analysis error" } },
            { LogDefineEnum.ANALYSIS_DEEP_IMAGE_RESPONSE_ERROR, new HandledException() { Code = 303025, Information = "There was an error in deep image response" } },
            { LogDefineEnum.ID_OExMetaData, new OperationLog() { Code = 100023, Information = "Open extension metadata", Kind = LogKindEnum.Information } },
            { LogDefineEnum.CreateImage_Failure, new OperationLog() { Code = 100024, Information = "Create image failure", Kind = LogKindEnum.Warning } },
            { LogDefineEnum.OtherDLLException, new HandledException() { Code = 303027, Information = "Other DLL exception" } },
            { LogDefineEnum.ANALYSIS_DEEP_IMAGE_THRESHOLD_ERROR, new HandledException() { Code = 303026, Information = "There was an error in deep image thresold" } },

            // 例外対象外
            { LogDefineEnum.UNDEFINED, new ErrorLog(){ Code = 999999, Message = "Undefined code" } }
        };
    }

    /// <summary>
    /// エラーログのクラスです
    /// </summary>
    public class ErrorLog : ILogObject, ICloneable
    {
        #region public field
        
        /// <summary>
        /// コンストラクタです
        /// </summary>
        public ErrorLog()
        {
            // The UNDEFINED template gets this time during static initialization, and GetLogObject
            // overwrites it on every copy it returns.
            TimeStamp = DateTime.Now;
        }
        #endregion public field

        #region ILogObject member
        /// <summary>
        /// ログカテゴリーを返します
        /// </summary>
        public LogKindEnum LogCategory { get { return LogKindEnum.Error; } }

        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; }

        /// <summary>
        /// 利用者
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// コード
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        private string message;
        /// <summary>
        /// The setter stores the text already prefixed with the six-digit code, using Code as it is
        /// at the moment of assignment. Code must therefore be set first. In the UNDEFINED template
        /// Code = 999999 comes before Message, which gives "[999999] Undefined code". Setting
        /// Message first would fix "[000000]" into the text, and changing Code later never updates
        /// a stored message.
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                // D6 pads to at least six digits, so 42 becomes "[000042] " in front of the value,
                // while 999999 stays as is.
                message = "[" + Code.ToString("D6") + "] " + value;
            }
        }

        /// <summary>
        /// XML文字列に変換して返します。
        /// </summary>
        /// <returns>XML文字列</returns>
        public string EncordXMLString(string dateTimeFormat)
        {
            // The element is written into a StringBuilder through a StringWriter. No
            // WriteStartDocument call is made, so the result is one element with no XML
            // declaration, ready to be placed inside a larger log document.
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                using (XmlTextWriter tw = new XmlTextWriter(sw))
                {
                    tw.WriteStartElement("Error");
                    // TimeStamp is formatted with the caller's pattern and keeps its offset, so
                    // the caller decides whether date, time and offset appear.
                    tw.WriteAttributeString("TimeStamp", TimeStamp.ToString(dateTimeFormat));
                    // User is optional and is left out entirely when null rather than written as
                    // an empty attribute.
                    if (User != null)
                    {
                        tw.WriteAttributeString("User", User);
                    }
                    tw.WriteAttributeString("Code", Code.ToString("D6"));
                    // Child elements come only after every attribute, because the writer throws
                    // InvalidOperationException if an attribute is added once element content has
                    // started.
                    tw.WriteElementString("Title", Title);
                    tw.WriteElementString("Message", Message);
                    tw.WriteEndElement();
                }
            }
            // This runs after both using blocks have disposed the writers, so everything written
            // has been flushed into the builder before it is read.
            return sb.ToString();
        }
        #endregion ILogObject member

        #region ICloneable member

        /// <summary>
        /// クローン作成用のメソッドです
        /// </summary>
        /// <returns>クローン</returns>
        public object Clone()
        {
            // Shallow copy: value fields such as Code and TimeStamp are duplicated, and reference
            // fields such as strings are shared with the source.
            return this.MemberwiseClone();
        }
        #endregion ICloneable member
    }

    /// <summary>
    /// 注意ログのクラスです
    /// </summary>
    public class CautionLog : ILogObject, ICloneable
    {
        #region public field

        /// <summary>
        /// コンストラクタです
        /// </summary>
        public CautionLog()
        {
            // Sets the time of creation, which a caller may later overwrite through the TimeStamp
            // setter.
            TimeStamp = DateTime.Now;
        }

        #endregion public field

        #region ILogObject member

        /// <summary>
        /// ログカテゴリーを返します
        /// </summary>
        public LogKindEnum LogCategory { get { return LogKindEnum.Warning; } }

        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; }

        /// <summary>
        /// 利用者
        /// </summary>
        public string User { get; set; }
        
        /// <summary>
        /// コード
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// エラー解消日時
        /// </summary>
        public DateTime? Resolved { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// XML文字列に変換して返します。
        /// </summary>
        /// <returns>XML文字列</returns>
        public string EncordXMLString(string dateTimeFormat)
        {
            // Uses the same layout as the Error element, but under the name Caution and with an
            // optional Resolved child placed between Title and Message.
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                using (XmlTextWriter tw = new XmlTextWriter(sw))
                {
                    tw.WriteStartElement("Caution");
                    tw.WriteAttributeString("TimeStamp", TimeStamp.ToString(dateTimeFormat));
                    if (User != null)
                    {
                        tw.WriteAttributeString("User", User);
                    }
                    // The code is padded to at least four digits here, so 5 becomes "0005", while
                    // a six-digit code such as 203001 is written unchanged.
                    tw.WriteAttributeString("Code", Code.ToString("D4"));
                    tw.WriteElementString("Title", Title);
                    // 解消日時がnull以外なら追加
                    if (Resolved != null)
                    {
                        // The cast cannot fail because of the null check above. Resolved uses the
                        // same dateTimeFormat as the TimeStamp attribute.
                        tw.WriteElementString("Resolved", ((DateTime)Resolved).ToString(dateTimeFormat));
                    }
                    tw.WriteElementString("Message", Message);
                    tw.WriteEndElement();
                }
            }
            return sb.ToString();
        }

        #endregion ILogObject member

        #region ICloneable member

        /// <summary>
        /// クローン作成用のメソッドです
        /// </summary>
        /// <returns>クローン</returns>
        public object Clone()
        {
            // Shallow copy, so the Resolved value and the strings carry over to the copy.
            return this.MemberwiseClone();
        }
        #endregion
    }

    /// <summary>
    /// 捕捉された例外のクラスです
    /// </summary>
    public class HandledException : ILogObject, ICloneable
    {
        #region public field

        /// <summary>
        /// コンストラクタです
        /// </summary>
        public HandledException()
        {
            // This is the constructor the LogDic templates use. Their Code and Information come
            // from object initializers, and InnerException stays null until GetLogObject sets it
            // on a copy.
            TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="information">情報</param>
        /// <param name="e">例外</param>
        public HandledException(string information, Exception e)
        {
            // Builds an entry outside the code table, so Code stays 0 and Title reads "[000000] "
            // followed by the information.
            TimeStamp = DateTime.Now;
            Information = information;
            InnerException = e;
        }

        #endregion public field

        #region ILogObject member
        /// <summary>
        /// ログカテゴリーを返します
        /// </summary>
        public LogKindEnum LogCategory { get { return LogKindEnum.Error; } }

        /// <summary>
        /// コード
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get { return "[" + Code.ToString("D6") + "] " + Information; } }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message
        {
            // Falls back to the word Exception when Information is null. It always appends the
            // inner-exception text in parentheses, so with no exception attached the result is,
            // for example, "Open measurement error()". The code appears only in Title, for example
            // "[300002] Open measurement error".
            get
            {
                return  (Information == null ? "Exception" : Information) + "(" + GetInnerExceptionText() + ")";
            }
        }

        /// <summary>
        /// 発生時刻
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; }

        /// <summary>
        /// 利用者
        /// </summary>
        public string User { get; set; }
        #endregion ILogObject member

        #region HandledException member

        /// <summary>
        /// 内部例外
        /// </summary>
        public Exception InnerException { get; set; }

        /// <summary>
        /// 情報
        /// </summary>
        public string Information { get; set; }

        /// <summary>
        /// XML文字列に変換して返します。
        /// </summary>
        /// <returns>XML文字列</returns>
        public string EncordXMLString(string dateTimeFormat)
        {
            // Writes a HandledException element with the TimeStamp, optional User and six-digit
            // Code attributes. After them come optional InnerException and Information children,
            // each left out when null. Title and Message are not written, since both are derived
            // from Code, Information and InnerException.
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                using (XmlTextWriter tw = new XmlTextWriter(sw))
                {
                    tw.WriteStartElement("HandledException");
                    tw.WriteAttributeString("TimeStamp", TimeStamp.ToString(dateTimeFormat));
                    if (User != null)
                    {
                        tw.WriteAttributeString("User", User);
                    }
                    tw.WriteAttributeString("Code", Code.ToString("D6"));
                    if (InnerException != null )
                    {
                        // Holds the whole chain of nested exceptions built by
                        // GetInnerExceptionText, not only the outermost one.
                        tw.WriteElementString("InnerException", GetInnerExceptionText());
                    }
                    if (Information != null)
                    {
                        tw.WriteElementString("Information", Information);
                    }
                    tw.WriteEndElement();
                }
            }
            // The builder is read after both writers have been disposed and flushed.
            return sb.ToString();
        }

        /// <summary>
        /// 内部例外を取得します
        /// </summary>
        /// <returns></returns>
        public string GetInnerExceptionText()
        {
            // An empty string keeps Message and the XML output well formed when no exception is
            // attached.
            if (InnerException == null)
            {
                return "";
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                // Walks from the attached exception through each nested InnerException until null,
                // writing each exception's ToString on its own line. A chain of two exceptions
                // gives two lines, with the outer one first.
                for (Exception e = InnerException; e != null; e = e.InnerException)
                {
                    sb.AppendLine(e.ToString());
                }
                return sb.ToString();
            }
        }

        #endregion HandledException member

        #region ICloneable member

        /// <summary>
        /// クローン作成用のメソッドです
        /// </summary>
        /// <returns>クローン</returns>
        public object Clone()
        {
            // Shallow copy: the InnerException reference is shared with the source.
            return this.MemberwiseClone();
        }
        #endregion
    }

    /// <summary>
    /// トレースログのクラスです
    /// </summary>
    public class TraceLog : ILogObject, ICloneable
    {
        #region public field

        /// <summary>
        /// The parameterless form leaves Information null. Message is then null and the XML element
        /// has no text content.
        /// </summary>
        public TraceLog() { TimeStamp = DateTime.Now; }

        /// <summary>
        /// Sets the text that becomes Message and the element's text content. Location fields are
        /// filled in afterwards through their setters.
        /// </summary>
        public TraceLog(string info) { TimeStamp = DateTime.Now; Information = info; }

        /// <summary>
        /// ログカテゴリーを返します
        /// </summary>
        public LogKindEnum LogCategory { get { return LogKindEnum.Information; } }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get { return GetTitle(); } }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get { return Information; } }
        #endregion public field

        #region ILogObejct member

        /// <summary>
        /// 発生時刻
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; }

        /// <summary>
        /// 利用者
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// 問題の発生したサブシステム名
        /// </summary>
        public string Subsystem { get; set; }

        /// <summary>
        /// ソースファイル名 
        /// </summary>
        public string SourceFileName { get; set; }

        /// <summary>
        /// クラス名
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// メソッド名
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// 情報
        /// </summary>
        public string Information { get; set; }

        /// <summary>
        /// XML文字列に変換して返します。
        /// </summary>
        /// <returns>XML文字列</returns>
        public string EncordXMLString(string dateTimeFormat)
        {
            // Writes a TraceLog element. Each location attribute is written only when set, in the
            // order User, Subsystem, SourceFile, ClassName, MethodName, which differs from the
            // order GetTitle uses.
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                using (XmlTextWriter tw = new XmlTextWriter(sw))
                {
                    tw.WriteStartElement("TraceLog");
                    tw.WriteAttributeString("TimeStamp", TimeStamp.ToString(dateTimeFormat));
                    if (User != null)
                    {
                        tw.WriteAttributeString("User", User);
                    }
                    if (Subsystem != null)
                    {
                        tw.WriteAttributeString("Subsystem", Subsystem);
                    }
                    if (SourceFileName != null)
                    {
                        tw.WriteAttributeString("SourceFile", SourceFileName);
                    }
                    if (ClassName != null)
                    {
                        tw.WriteAttributeString("ClassName", ClassName);
                    }
                    if (MethodName != null)
                    {
                        tw.WriteAttributeString("MethodName", MethodName);
                    }
                    if (Information != null)
                    {
                        // Information becomes the element's own text content rather than a child
                        // element, and the writer escapes characters such as < and &.
                        tw.WriteValue(Information);
                    }
                    tw.WriteEndElement();
                }
            }
            return sb.ToString();
        }

        #endregion ILogObject member

        #region TraceLog member

        /// <summary>
        /// タイトルを作成します
        /// </summary>
        /// <returns>タイトル</returns>
        private string GetTitle()
        {
            // Appends "Name =value, " for each non-null field in the order Subsystem, ClassName,
            // MethodName, Source, then cuts off the trailing separator. For example, Subsystem A
            // and MethodName Run give "Subsystem =A, MethodName =Run".
            StringBuilder sb = new StringBuilder();
            if (Subsystem != null)
            {
                sb.Append("Subsystem =" + Subsystem + ", ");
            }
            if (ClassName != null)
            {
                sb.Append("ClassName =" + ClassName + ", ");
            }
            if (MethodName != null)
            {
                sb.Append("MethodName =" + MethodName + ", ");
            }
            if (SourceFileName != null)
            {
                sb.Append("Source =" + SourceFileName + ", ");
            }
            // Length is positive only if at least one part was appended. Every part ends in ", ",
            // so dropping the last two characters always stays in range.
            if (sb.Length > 0)
            {
                return sb.ToString(0, sb.Length - 2);
            }
            else
            {
                // With no location field set the title is empty rather than null.
                return "";
            }
        }
        #region ICloneable member

        /// <summary>
        /// クローン作成用のメソッドです
        /// </summary>
        /// <returns>クローン</returns>
        public object Clone()
        {
            // Shallow copy of the location strings and the timestamp.
            return this.MemberwiseClone();
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// オペレーションログのクラスです
    /// </summary>
    public class OperationLog : ILogObject, ICloneable
    {
        #region public field

        /// <summary>
        /// コンストラクタです
        /// </summary>
        public OperationLog()
        {
            // Every LogDic OperationLog template is built with this constructor. Kind is set in
            // their initializers and decides both LogCategory and the Message format.
            TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="info"></param>
        public OperationLog(string info) 
        {
            // Builds an entry outside the code table, so Code stays 0 and Kind keeps its default
            // value unless set afterwards.
            TimeStamp = DateTime.Now;
            Information = info;
        }
        #endregion public field

        #region ILogObject member

        /// <summary>
        /// ログカテゴリーを返します
        /// </summary>
        public LogKindEnum LogCategory { get { return AlarmInfoDictionary.LogCategoryDic[kind] ; } }

        /// <summary>
        /// コード
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get { return ""; } }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message
        {
            get
            {
                // Only the Warning kind gets the code prefix. IMAGE_NOT_EXIST (203001, Warning)
                // reads "[203001] No image data.", while START_APPLICATION reads only "Start
                // application.". The test is on Kind, not on LogCategory, so the Caution kind gets
                // no prefix even though it maps to the Warning category.
                return (Kind != LogKindEnum.Warning) ? Information : "[" + Code.ToString("D6") + "] " + Information;
            }
        }

        /// <summary>
        /// 発生日時
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; }

        /// <summary>
        /// 利用者
        /// </summary>
        public string User { get; set; }

        #endregion ILogObeject member

        #region OperationLog member

        /// <summary>
        /// 操作ログの種類
        /// </summary>
        private LogKindEnum kind;
        /// <summary>
        /// Kind is the detailed kind. LogCategory folds it through LogCategoryDic, so DebugInfo
        /// reports Information and Caution reports Warning.
        /// </summary>
        public LogKindEnum Kind { get { return kind; } set { kind = value; } }

        /// <summary>
        /// 情報
        /// </summary>
        public string Information { get; set; }

        /// <summary>
        /// XML文字列に変換して返します。
        /// </summary>
        /// <returns>XML文字列</returns>
        public string EncordXMLString(string dateTimeFormat)
        {
            // Writes an OperationLog element with optional User, Kind and Code attributes, then an
            // Information child that is left out when null.
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                using (XmlTextWriter tw = new XmlTextWriter(sw))
                {
                    tw.WriteStartElement("OperationLog");
                    tw.WriteAttributeString("TimeStamp", TimeStamp.ToString(dateTimeFormat));
                    if (User != null)
                    {
                        tw.WriteAttributeString("User", User);
                    }
                    // Kind.ToString() writes the enum member name, such as Warning, not its
                    // number.
                    tw.WriteAttributeString("Kind", Kind.ToString());
                    // The code is padded to six digits, the same as in Message, so 100001 is
                    // written unchanged.
                    tw.WriteAttributeString("Code", Code.ToString("D6"));
                    if (Information != null)
                    {
                        tw.WriteElementString("Information", Information);
                    }
                    tw.WriteEndElement();
                }
            }
            return sb.ToString();
        }

        #region ICloneable member

        /// <summary>
        /// クローン作成用のメソッドです
        /// </summary>
        /// <returns>クローン</returns>
        public object Clone()
        {
            // Shallow copy: Kind, Code and the Information reference carry over, which is what
            // GetLogObject relies on when it clones templates.
            return this.MemberwiseClone();
        }
        #endregion
        #endregion
    }
}
