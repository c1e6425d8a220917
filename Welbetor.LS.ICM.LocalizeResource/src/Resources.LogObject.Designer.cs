// Written for the build: the LogObject_* strings that FrameWorkService's LogObjectEncorder reads
// from Welbetor.LS.ICM.LocalizeResource.Properties.Resources, which no Designer piece of 050 holds.
// A piece of that class (assembly Welbetor.LS.ICM.LocalizeResource); each value is the last part of its name.
namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    public partial class Resources {
        
        public static string LogObject_Communication_ComLog {
            get {
                return ResourceManager.GetString("LogObject_Communication_ComLog", resourceCulture);
            }
        }
        
        public static string LogObject_Communication_Dir {
            get {
                return ResourceManager.GetString("LogObject_Communication_Dir", resourceCulture);
            }
        }
        
        public static string LogObject_Communication_Peer {
            get {
                return ResourceManager.GetString("LogObject_Communication_Peer", resourceCulture);
            }
        }
        
        public static string LogObject_Communication_TimeStamp {
            get {
                return ResourceManager.GetString("LogObject_Communication_TimeStamp", resourceCulture);
            }
        }
        
        public static string LogObject_HandledException {
            get {
                return ResourceManager.GetString("LogObject_HandledException", resourceCulture);
            }
        }
        
        public static string LogObject_HandledException_Information {
            get {
                return ResourceManager.GetString("LogObject_HandledException_Information", resourceCulture);
            }
        }
        
        public static string LogObject_HandledException_InnerException {
            get {
                return ResourceManager.GetString("LogObject_HandledException_InnerException", resourceCulture);
            }
        }
        
        public static string LogObject_HandledException_TimeStamp {
            get {
                return ResourceManager.GetString("LogObject_HandledException_TimeStamp", resourceCulture);
            }
        }
        
        public static string LogObject_Operation_Information {
            get {
                return ResourceManager.GetString("LogObject_Operation_Information", resourceCulture);
            }
        }
        
        public static string LogObject_Operation_Kind {
            get {
                return ResourceManager.GetString("LogObject_Operation_Kind", resourceCulture);
            }
        }
        
        public static string LogObject_Operation_OperationLog {
            get {
                return ResourceManager.GetString("LogObject_Operation_OperationLog", resourceCulture);
            }
        }
        
        public static string LogObject_Operation_TimeStamp {
            get {
                return ResourceManager.GetString("LogObject_Operation_TimeStamp", resourceCulture);
            }
        }
        
        public static string LogObject_Trace_ClassName {
            get {
                return ResourceManager.GetString("LogObject_Trace_ClassName", resourceCulture);
            }
        }
        
        public static string LogObject_Trace_MethodName {
            get {
                return ResourceManager.GetString("LogObject_Trace_MethodName", resourceCulture);
            }
        }
        
        public static string LogObject_Trace_SourceFile {
            get {
                return ResourceManager.GetString("LogObject_Trace_SourceFile", resourceCulture);
            }
        }
        
        public static string LogObject_Trace_Subsystem {
            get {
                return ResourceManager.GetString("LogObject_Trace_Subsystem", resourceCulture);
            }
        }
        
        public static string LogObject_Trace_TimeStamp {
            get {
                return ResourceManager.GetString("LogObject_Trace_TimeStamp", resourceCulture);
            }
        }
        
        public static string LogObject_Trace_TraceLog {
            get {
                return ResourceManager.GetString("LogObject_Trace_TraceLog", resourceCulture);
            }
        }
    }
}
