/*
 * Holds one copy-or-move-with-correction step of a post-process job and converts it to and from an
 * XML element. GetElement writes the paths, RemoveSource and Status as attributes, and writes the
 * optional times only when they are set. It also nests the CorrectSetting element.
 * SetValuesFromXElement reads the same shape back and builds a fresh CorrectSetting from that
 * child. Each property setter raises PropertyChanged through OnPropertyChanged, which queues the
 * event on the WPF dispatcher when the change happens on a background thread.
 */
using Welbetor.LS.CVPP.CVPPUtil;
using System;
using System.ComponentModel;
using System.Threading;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    /// <summary>
    /// 補正移動アクション情報
    /// </summary>
    [Serializable]
    public class CorrectMoveAction : IMoveAction, INotifyPropertyChanged
    {
        /// <summary>
        /// Local name of the element GetElement writes; PostProcessActionList compares child
        /// element names against it to create this type when loading.
        /// </summary>
        public static readonly string Schema_Name = "CorrectMoveAction";

        private string sourcePath;
        /// <summary>
        /// 移動元の処理フォルダ
        /// </summary>
        public string SourcePath
        {
            get { return sourcePath; }
            set
            {
                sourcePath = value;
                OnPropertyChanged("SourcePath");
            }
        }

        private string destPath;
        /// <summary>
        /// 移動先の処理フォルダ
        /// </summary>
        public string DestPath
        {
            get { return destPath; }
            set
            {
                destPath = value;
                OnPropertyChanged("DestPath");
            }
        }

        private bool removeSource;
        /// <summary>
        /// 移動後に移動元を削除するか
        /// </summary>
        public bool RemoveSource
        {
            get { return removeSource; }
            set
            {
                removeSource = value;
                OnPropertyChanged("RemoveSource");
            }
        }

        private DateTime? beginTime;
        /// <summary>
        /// 処理開始時間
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
        private DateTime? endTime;
        /// <summary>
        /// 処理終了時間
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
        /// アクションの状態
        /// </summary>
        private StatusEnum status;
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
        /// 補正移動 設定情報
        /// </summary>
        private CorrectSetting correctSetting;
        public CorrectSetting CorrectSetting
        {
            get { return correctSetting; }
            set
            {
                correctSetting = value;
                OnPropertyChanged("CorrectSetting");
            }
        }

        /// <summary>
        /// Action Textを取得する
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ActionText { get { return RemoveSource ? "Move and Correct" : "Copy and Correct"; } }

        /// <summary>
        /// XElementの作成
        /// </summary>
        /// <param name="ns">名前空間</param>
        /// <returns>要素</returns>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            // SetAttributeValue with a null value writes no attribute, so a null SourcePath or
            // DestPath is simply absent, and the (string) casts on reading turn that back into
            // null.
            element.SetAttributeValue(ns + "SourcePath", SourcePath);
            element.SetAttributeValue(ns + "DestPath", DestPath);
            element.SetAttributeValue(ns + "RemoveSource", RemoveSource);
            // Times are written only when set, and reading leaves the property untouched when the
            // attribute is missing, so an unset time stays null through a save and load.
            if (BeginTime.HasValue)
            {
                element.SetAttributeValue(ns + "BeginTime", BeginTime);
            }

            if (EndTime.HasValue)
            {
                element.SetAttributeValue(ns + "EndTime", EndTime);
            }

            // Status is written by its enum name, which Enum.Parse in SetValuesFromXElement reads
            // back.
            element.SetAttributeValue(ns + "Status", Status);

            // CorrectSetting must be assigned before this call, as its GetElement is called
            // directly here.
            element.Add(this.CorrectSetting.GetElement(ns));

            return element;
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.SourcePath = (string)element.Attribute(ns + "SourcePath");
            this.DestPath = (string)element.Attribute(ns + "DestPath");
            // RemoveSource is required: the bool cast throws when the attribute is missing,
            // whereas the string casts above yield null.
            this.RemoveSource = (bool)element.Attribute(ns + "RemoveSource");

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

            // Status is also required; a missing attribute fails at .Value, and a name outside
            // StatusEnum makes Enum.Parse throw.
            this.Status = (StatusEnum)Enum.Parse(typeof(StatusEnum), element.Attribute(ns + "Status").Value);

            // The field is set directly, so no CorrectSetting notification is raised for the
            // replacement object, unlike the values above. The child is located by
            // CorrectSetting.Schema_Name.
            this.correctSetting = new CorrectSetting();
            this.correctSetting.SetValuesFromXElement(element.Element(ns + CorrectSetting.Schema_Name), ns);
        }

        /// <summary>
        /// INotifyPropertyChangedの実装
        /// </summary>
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
                // Background-thread changes are posted with BeginInvoke and run later on the
                // application's dispatcher thread; other threads raise the event at once. A posted
                // handler therefore reads the property's value when it runs, which may be newer
                // than the change that queued it.
                if (Thread.CurrentThread.IsBackground)
                {
                    Action action = () =>
                    {
                        // Checked again because subscribers may have detached between queuing and
                        // running.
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
    }
}
