/*
 * Describes one post-processing job: its key, entry time, input, output and parameter paths,
 * timing, status and last error, the list of actions to run and the accumulated log. Load reads a
 * .ppf XML file into a default instance through SetValuesFromXElement. Save and GetElement write
 * the same shape through SetValuesToXElement, nesting the action and log lists as child elements.
 * GetDefaultValue(TargetFolder) and CreateTargetFolder convert between a job and its folder entry,
 * and AddLog appends log entries and can record the last error. Equality and hashing go by a
 * positive Key, and property changes are queued on the WPF dispatcher from background threads.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    /// <summary>
    /// 後処理情報
    /// </summary>
    [Serializable]
    public class PostProcess : IEquatable<PostProcess>, INotifyPropertyChanged
    {
        /// <summary>
        /// 設定バージョン
        /// </summary>
        public static readonly decimal Setting_Version = 1.0M;
        /// <summary>
        /// Schema名称
        /// </summary>
        public static readonly string Schema_Name = "PostProcess";
        /// <summary>
        /// 個別パラメータファイル名
        /// </summary>
        public static readonly string File_Name = "PostProcess.ppf";
        public static readonly string File_Extenstion = ".ppf";

        /// <summary>
        /// キーの最大値
        /// </summary>
        public static readonly int Max_Key_Value = 100000;

        /// <summary>
        /// インスタンス化した場合は、事前にLogList/ActionListのインスタンスを生成する
        /// </summary>
        public PostProcess()
        {
            // Both lists exist from construction, so an instance made with new has non-null
            // PostProcessActionList and PostProcessLogList even before GetDefaultValue or a load
            // replaces them.
            this.postProcessActionList = new PostProcessActionList();
            this.postProcessLogList = new PostProcessLogList();
        }

        /// <summary>
        /// 後処理設定のバージョン情報
        /// </summary>
        private decimal settingVersion;
        /// <summary>
        /// 後処理設定のバージョン情報
        /// </summary>
        public decimal SettingVersion
        {
            get { return settingVersion; }
            set
            {
                settingVersion = value;
                OnPropertyChanged("SettingVersion");
            }
        }

        /// <summary>
        /// キーの絶対値
        /// </summary>
        private int key;
        /// <summary>
        /// キーの絶対値
        /// </summary>
        public int Key
        {
            get { return key; }
            set
            {
                key = value;
                OnPropertyChanged("Key");
            }
        }

        /// <summary>
        /// 登録日時
        /// 価値フォルダの名前で登録日時はだめ
        /// </summary>
        private DateTime entryTime;
        public DateTime EntryTime
        {
            get { return entryTime; }
            set
            {
                entryTime = value;
                OnPropertyChanged("EntryTime");
            }
        }

        /// <summary>
        /// 入力パス
        /// </summary>
        private string inputPath;
        /// <summary>
        /// 入力パス
        /// </summary>
        public string InputPath
        {
            get { return inputPath; }
            set
            {
                inputPath = value;
                OnPropertyChanged("InputPath");
            }
        }

        /// <summary>
        /// 出力パス
        /// </summary>
        private string outputPath;
        /// <summary>
        /// 出力パス
        /// </summary>
        public string OutputPath
        {
            get { return outputPath; }
            set
            {
                outputPath = value;
                OnPropertyChanged("OutputPath");
            }
        }

        /// <summary>
        /// 開始日時
        /// </summary>
        private DateTime? beginTime;
        /// <summary>
        /// 開始日時
        /// </summary>
        public DateTime? BeginTime
        {
            get { return beginTime; }
            set
            {
                beginTime = value;
                OnPropertyChanged("BeginTime");
            }
        }

        /// <summary>
        /// 終了日時
        /// </summary>
        private DateTime? endTime;
        /// <summary>
        /// 終了日時
        /// </summary>
        public DateTime? EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                OnPropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// パラメータファイルへのパス
        /// </summary>
        private string parameterPath;
        /// <summary>
        /// パラメータファイルへのパス
        /// </summary>
        public string ParameterPath
        {
            get { return parameterPath; }
            set
            {
                parameterPath = value;
                OnPropertyChanged("ParameterPath");
            }
        }

        private string lastErrorMessage;
        /// <summary>
        /// 最後に発生したエラーのメッセージ
        /// </summary>
        public string LastErrorMessage
        {
            get { return lastErrorMessage; }
            set
            {
                lastErrorMessage = value;
                OnPropertyChanged("LastErrorMessage");
            }
        }

        /// <summary>
        /// アクションの状態
        /// </summary>
        private StatusEnum status;
        /// <summary>
        /// アクションの状態
        /// </summary>
        public StatusEnum Status
        {
            get { return status; }
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// 実行するアクションの情報
        /// </summary>
        private PostProcessActionList postProcessActionList;
        /// <summary>
        /// 実行するアクションの情報
        /// </summary>
        public PostProcessActionList PostProcessActionList
        {
            get { return postProcessActionList; }
            set
            {
                postProcessActionList = value;
                OnPropertyChanged("PostProcessActionList");
            }
        }

        /// <summary>
        /// 後処理のログ情報
        /// </summary>
        private PostProcessLogList postProcessLogList;
        /// <summary>
        /// 後処理のログ情報
        /// </summary>
        public PostProcessLogList PostProcessLogList
        {
            get { return postProcessLogList; }
            set
            {
                postProcessLogList = value;
                OnPropertyChanged("PostProcessLogList");
            }
        }

        /// <summary>
        /// ファイルから読み込んでインスタンスを取得する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>後処理情報クラスのインスタンス</returns>
        public static PostProcess Load(string path)
        {
            return Load(path, true);
        }

        /// <summary>
        /// ファイルから読み込んでインスタンスを取得する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="isReadLog">ログを読み込んでログ情報をセットする</param>
        /// <returns>後処理情報クラスのインスタンス</returns>
        public static PostProcess Load(string path, bool isReadLog)
        {
            // Starts from defaults so that optional attributes absent from the file, such as
            // BeginTime, EndTime and LastErrorMessage, keep their default null values after
            // loading.
            PostProcess postProcess = GetDefaultValue();

            try
            {
                // A missing file is reported as a FileNotFoundException whose message is "Load
                // Error " followed by the path.
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("Load Error " + path);
                }

                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        var doc = XDocument.Load(streamReader);

                        // The namespace is taken from the root element instead of
                        // CVPPSchemaBase.Default_Namespace, so every attribute and child lookup
                        // uses whatever namespace the file was written with.
                        var ns = doc.Root.Name.Namespace;
                        postProcess.SetValuesFromXElement(doc.Root, ns, isReadLog);

                        streamReader.Close();
                        streamReader.Dispose();
                    }
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing file or a parse or format error while reading
                // values, propagates to the caller; the catch adds no handling of its own.
                throw e;
            }
            return postProcess;
        }

        /// <summary>
        /// ファイルに保存する
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        public void Save(string fileName)
        {
            // Save always writes the default namespace, declared on the root with
            // CVPPSchemaBase.Default_Namespace_Prefix, whereas Load accepts any namespace found in
            // the file.
            XNamespace ns = CVPPSchemaBase.Default_Namespace;
            XDocument xDocument = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                new XElement(ns + PostProcess.Schema_Name)
                );
            XElement root = xDocument.Root;
            root.SetAttributeValue(XNamespace.Xmlns + CVPPSchemaBase.Default_Namespace_Prefix, CVPPSchemaBase.Default_Namespace);

            SetValuesToXElement(root, ns);

            string fileFolderPath = Path.GetDirectoryName(fileName);
            // The target folder is created first, so saving into a new job folder does not fail on
            // a missing directory.
            if (!Directory.Exists(fileFolderPath))
            {
                Directory.CreateDirectory(fileFolderPath);
            }
            // The root element, not the XDocument built above, is handed to
            // CVPPUtil.XMLUtil.SerializeXML for writing.
            CVPPUtil.XMLUtil.SerializeXML(fileName, root);
        }

        /// <summary>
        /// XElementの作成
        /// </summary>
        /// <param name="ns">名前空間</param>
        /// <returns>要素</returns>
        public XElement GetElement(XNamespace ns)
        {
            // Produces the same attributes and children as Save but with no prefix declaration on
            // the element.
            XElement element = new XElement(ns + Schema_Name);
            SetValuesToXElement(element, ns);
            return element;
        }

        /// <summary>
        /// 値からXMLElementに値を設定する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // SetValuesFromXElement needs SettingVersion, Key, EntryTime and Status to be present,
            // and these four are written unconditionally.
            element.SetAttributeValue(ns + "SettingVersion", SettingVersion);
            element.SetAttributeValue(ns + "Key", Key);
            element.SetAttributeValue(ns + "EntryTime", EntryTime);
            element.SetAttributeValue(ns + "InputPath", InputPath);
            element.SetAttributeValue(ns + "OutputPath", OutputPath);
            // Optional values are written only when set, matching the null checks in
            // SetValuesFromXElement; a null InputPath, OutputPath or ParameterPath also leaves its
            // attribute out, because SetAttributeValue removes the attribute for null.
            if (BeginTime.HasValue)
            {
                element.SetAttributeValue(ns + "BeginTime", BeginTime);
            }

            if (EndTime.HasValue)
            {
                element.SetAttributeValue(ns + "EndTime", EndTime);
            }
            element.SetAttributeValue(ns + "ParameterPath", ParameterPath);
            if (LastErrorMessage != null)
            {
                element.SetAttributeValue(ns + "LastErrorMessage", LastErrorMessage);
            }
            element.SetAttributeValue(ns + "Status", this.Status);

            // The action list is written before the log list; the reader finds each child by name,
            // so the order does not matter when loading.
            element.Add(this.PostProcessActionList.GetElement(ns));
            element.Add(this.PostProcessLogList.GetElement(ns));
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        /// <param name="isReadLog">ログを読み込んでログ情報をセットする</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns, bool isReadLog)
        {
            // These three casts throw when the attribute is missing, and also when its text is not
            // a valid number or date, so every loaded file must carry them.
            this.SettingVersion = (decimal)element.Attribute(ns + "SettingVersion");
            this.Key = (int)element.Attribute(ns + "Key");
            this.EntryTime = (DateTime)element.Attribute(ns + "EntryTime");
            this.InputPath = (string)element.Attribute(ns + "InputPath");
            this.OutputPath = (string)element.Attribute(ns + "OutputPath");
            var attributeBeginTime = element.Attribute(ns + "BeginTime");
            if (attributeBeginTime != null)
            {
                this.BeginTime = (DateTime)attributeBeginTime;
            }

            var attributeEndTime = element.Attribute(ns + "EndTime");
            if (attributeEndTime != null)
            {
                this.EndTime = (DateTime)attributeEndTime;
            }
            this.ParameterPath = (string)element.Attribute(ns + "ParameterPath");
            // Only an existing attribute overwrites LastErrorMessage, so a value already on the
            // instance survives when the file has none.
            var attributeLastErrorMessage = element.Attribute(ns + "LastErrorMessage");
            if (attributeLastErrorMessage != null)
            {
                this.LastErrorMessage = (string)attributeLastErrorMessage;
            }
            this.Status = (StatusEnum)Enum.Parse(typeof(StatusEnum), element.Attribute(ns + "Status").Value);

            // A new list is built and filled from the PostProcessActionList child, which must
            // exist because that list's SetValuesFromXElement reads from the element it is given.
            // If that child is empty, the new list keeps null move, send and registration actions.
            this.PostProcessActionList = new PostProcessActionList();
            this.PostProcessActionList.SetValuesFromXElement(element.Element(ns + PostProcessActionList.Schema_Name), ns);

            // The log list is reset even when isReadLog is false, so loading without logs leaves
            // an empty list, and a later Save of that instance writes no log entries.
            this.PostProcessLogList = PostProcessLogList.GetDefaultValue();
            if (isReadLog)
            {
                this.PostProcessLogList.SetValuesFromXElement(element.Element(ns + PostProcessLogList.Schema_Name), ns);
            }
        }

        /// <summary>
        /// 新しいインスタンスを取得する
        /// </summary>
        /// <returns>後処理情報クラスのインスタンス</returns>
        public static PostProcess GetDefaultValue()
        {
            // Key and EntryTime keep their type defaults, 0 and DateTime.MinValue, so a default
            // job has no positive key and compares unequal to every job until Key is set.
            return new PostProcess
            {
                InputPath = "",
                ParameterPath = "",
                OutputPath = "",
                Status = StatusEnum.Waiting,
                SettingVersion = PostProcess.Setting_Version,
                PostProcessActionList = PostProcessActionList.GetDefaultValue(),
                PostProcessLogList = PostProcessLogList.GetDefaultValue()
            };
        }

        /// <summary>
        /// 指定された価値フォルダ情報よりインスタンスの新規作成
        /// </summary>
        /// <param name="target">価値フォルダ</param>
        /// <returns>後処理情報</returns>
        public static PostProcess GetDefaultValue(TargetFolder target)
        {
            PostProcess postProcess = GetDefaultValue();
            postProcess.InputPath = target.Path;
            // The key field is set directly, so this assignment raises no Key notification;
            // nothing can be subscribed to the new instance yet.
            postProcess.key = target.Key;
            postProcess.EntryTime = target.DateTime;
            postProcess.Status = target.Status;

            return postProcess;
        }

        /// <summary>
        /// 価値フォルダ情報に変換する
        /// </summary>
        /// <returns>価値フォルダ</returns>
        public TargetFolder CreateTargetFolder()
        {
            // Inverse of GetDefaultValue(TargetFolder): the same four values are copied back, so a
            // job made from a folder yields a folder with equal Path, Key, DateTime and Status.
            var target = new TargetFolder();
            target.DateTime = this.entryTime;
            target.Key = this.key;
            target.Path = this.inputPath;
            target.Status = this.status;

            return target;
        }
        /// <summary>
        /// ログを設定する
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="title">ログタイトル</param>
        /// <param name="message">ログメッセージ</param>
        public void AddLog(LogLevelEnum level, string title, string message)
        {
            this.AddLog(level, title, message, true);
        }

        /// <summary>
        /// ログを設定する
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="title">ログタイトル</param>
        /// <param name="message">ログメッセージ</param>
        /// <param name="updateLaseErrorMessage">LastErrorMessageを更新するか</param>
        public void AddLog(LogLevelEnum level, string title, string message, bool updateLaseErrorMessage)
        {
            // Recreated when null so that logging works on a job whose PostProcessLogList was set
            // to null; the field is assigned without a notification.
            if (postProcessLogList == null)
            {
                postProcessLogList = PostProcessLogList.GetDefaultValue();
            }
            // Entries go straight into the list, so no PropertyChanged fires for
            // PostProcessLogList or LogList when a log is added.
            postProcessLogList.LogList.Add(new PostProcessLog(level, title, message));
            // Only Error entries update LastErrorMessage, as title and message joined by a comma:
            // e.g. title Move and message Access denied give Move,Access denied. The message here
            // is the raw argument, while the stored log entry has its trailing whitespace trimmed.
            if (updateLaseErrorMessage && level == LogLevelEnum.Error)
            {
                this.LastErrorMessage = title + "," + message;
            }

        }

        #region GetHashCode
        public override int GetHashCode()
        {
            // Jobs with a positive key hash by that key, matching Equals; jobs without one fall
            // back to the object's identity hash.
            if (Key <= 0)
            {
                return base.GetHashCode();
            }
            else
            {
                return Key.GetHashCode();
            }
        }
        #endregion

        #region Equals
        public override bool Equals(object obj)
        {
            // Anything that is null or not a PostProcess is unequal; everything else goes to the
            // typed Equals.
            if (obj == null || !(obj is PostProcess))
            {
                return false;
            }
            else
            {
                return Equals(obj as PostProcess);
            }
        }
        #endregion

        #region IEquatableの実装
        public bool Equals(PostProcess other)
        {
            // Equality needs a positive key on this instance and the same key on the other: e.g.
            // two instances loaded from files with Key 42 are equal. When this key is 0 or
            // negative, the result is false for every argument.
            return other != null && this.key > 0 && this.key == other.key;
        }
        #endregion

        #region INotifyPropertyChangedの実装
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティが変更した時に通知する
        /// </summary>
        /// <param name="name">プロパティ名称</param>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                // As in the other schema classes, background-thread changes are posted to the WPF
                // dispatcher and run later; other threads raise the event immediately.
                if (Thread.CurrentThread.IsBackground)
                {
                    Action action = () =>
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                    };
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
                }
                else
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }
        #endregion
    }
}
