namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Welbetor.LS.PF.ControlLibrary;
    using Welbetor.LS.PFAnalysis.Model;
    using Welbetor.LS.PFAnalysis.Provider;
    /// <summary>
    /// Viewmodels the protocol selector item.
    /// </summary>
    public class ProtocolSelectorItemViewModel : ViewModelBase, System.IDisposable
    {
        public LogProvider Logger => AppProvider.Current.Logger;

        /// <summary>
        /// Holds the bytes behind Bitmap; the decoded image reads from this stream, so it is kept
        /// open until Dispose closes it.
        /// </summary>
        public MemoryStream sourceStream;
        private bool isCurrent;
        private bool isSelected;
        private string protocolFilePath;
        private string imageFilePath;

        private bool isLocked;
        private bool imageLoaded;
        private BitmapImage bitmap;
        private AnalysisProtocol protocol;
        private AnalysisDimensionViewModel analysisDimensionViewModel = new AnalysisDimensionViewModel();
        private AnalysisFieldTypeViewModel analysisFieldTypeViewModel = new AnalysisFieldTypeViewModel()
        {
            BorderBrush = Brushes.Transparent,
        };
        private TimeRegistrationViewModel timeRegistrationViewModel = new TimeRegistrationViewModel()
        {
            BorderBrush = Brushes.Transparent,
            FontSize = 12,
        };

        #region public property
        /// <summary>
        /// Gets or sets a value indicating whether this instance is current.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is current; otherwise, <c>false</c>.
        /// </value>
        public bool IsCurrent
        {
            get { return this.isCurrent; }
            set
            {
                this.isCurrent = value;
                OnRaisePropertyChanged("IsCurrent");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                this.isSelected = value;
                OnRaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets the protocol file path.
        /// </summary>
        /// <value>
        /// The protocol file path.
        /// </value>
        public string ProtocolFilePath
        {
            get { return this.protocolFilePath; }
            set
            {
                this.protocolFilePath = value;
                OnRaisePropertyChanged("ProtocolFilePath");
                OnRaisePropertyChanged("FileName");
                OnRaisePropertyChanged("FileNameWithoutExtension");
                OnRaisePropertyChanged("Directory");
                // The preview image path is derived from the protocol path, so it is recomputed
                // whenever the protocol path changes.
                this.SetImagePath(protocolPath: this.protocolFilePath);
            }
        }

        /// <summary>
        /// Gets the directory.
        /// </summary>
        /// <value>
        /// The directory.
        /// </value>
        public string Directory
        {
            get { return Path.GetDirectoryName(this.protocolFilePath); }
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName
        {
            get { return Path.GetFileName(this.protocolFilePath); }
        }

        /// <summary>
        /// Gets the name of the file without extension.
        /// </summary>
        /// <value>
        /// The name of the file without extension.
        /// </value>
        public string FileNameWithoutExtension
        {
            get { return Path.GetFileNameWithoutExtension(this.protocolFilePath); }
        }

        /// <summary>
        /// Gets the image file path.
        /// </summary>
        /// <value>
        /// The image file path.
        /// </value>
        public string ImageFilePath
        {
            get { return this.imageFilePath; }
            private set
            {
                this.imageFilePath = value;
                OnRaisePropertyChanged("ImageFilePath");
                OnRaisePropertyChanged("ExistsImageFile");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is locked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is locked; otherwise, <c>false</c>.
        /// </value>
        public bool IsLocked
        {
            get { return this.isLocked; }
            set
            {
                this.isLocked = value;
                OnRaisePropertyChanged("IsLocked");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [exists image file].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [exists image file]; otherwise, <c>false</c>.
        /// </value>
        public bool ExistsImageFile { get { return File.Exists(path: this.imageFilePath); } }

        /// <summary>
        /// Gets a value indicating whether [image loaded].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [image loaded]; otherwise, <c>false</c>.
        /// </value>
        public bool ImageLoaded
        {
            get { return this.imageLoaded; }
            set
            {
                this.imageLoaded = value;
                OnRaisePropertyChanged("ImageLoaded");
            }
        }

        /// <summary>
        /// Gets the bitmap.
        /// </summary>
        /// <value>
        /// The bitmap.
        /// </value>
        public BitmapImage Bitmap
        {
            get { return this.bitmap; }
            set
            {
                this.bitmap = value;
                OnRaisePropertyChanged("Bitmap");
            }
        }
        
        /// <summary>
        /// Gets the protocol.
        /// </summary>
        /// <value>
        /// The protocol.
        /// </value>
        public AnalysisProtocol Protocol
        {
            get { return this.protocol; }
            set
            {
                this.protocol = value;
                OnRaisePropertyChanged("Protocol");
                OnRaisePropertyChanged("ProtocolWriteDate");
                OnRaisePropertyChanged("ProtocolName");
                OnRaisePropertyChanged("ProtocolSaveUser");
                OnRaisePropertyChanged("Description");
                OnRaisePropertyChanged("DetectionNameList");
                OnRaisePropertyChanged("LinkNameList");

                // A null protocol gives a null channel setting, which is passed on to the three
                // child view models as it is.
                var channnelsetting = this.protocol?.ChannelSetting;
                
                this.analysisDimensionViewModel.Initialize(channnelsetting);
                OnRaisePropertyChanged("AnalysisDimensionViewModel");

                this.analysisFieldTypeViewModel.Initialize(channnelsetting);
                OnRaisePropertyChanged("AnalysisFieldTypeViewModel");

                this.timeRegistrationViewModel.Initialize(channnelsetting);
                OnRaisePropertyChanged("TimeRegistrationViewModel");

                // Falls back to a binning factor of 1 when there is no channel setting.
                // BinningFactor raises no change of its own, so the notification is sent here.
                this.BinningFactor = channnelsetting != null ? channnelsetting.BinningFactor : 1;
                OnRaisePropertyChanged("BinningFactor");
            }
        }

        /// <summary>
        /// Gets the create datetime.
        /// </summary>
        /// <value>
        /// The create datetime.
        /// </value>
        public System.DateTimeOffset? ProtocolWriteDate
        {
            get
            {
                if (protocol == null) return null;
                // Shows the last update time when there is one, and the creation time otherwise.
                return this.protocol.ProtocolInformation.LastUpdateTime != null
                                    ? this.protocol.ProtocolInformation.LastUpdateTime.Value
                                    : this.protocol.ProtocolInformation.CreateTime;
            }
        }

        /// <summary>
        /// Gets the protocol name.
        /// </summary>
        /// <value>
        /// The protocol name.
        /// </value>
        public string ProtocolName 
        { 
            get
            {
                if (protocol == null) return null;
                return this.protocol.ProtocolInformation.Name;
            }
        }

        /// <summary>
        /// Gets the name of the save user.
        /// </summary>
        /// <value>
        /// The name of the save user.
        /// </value>
        public string ProtocolSaveUser 
        { 
            get
            {
                if (protocol == null) return null;
                // Shows the last updating user when there is one, and the creating user otherwise.
                return this.protocol.ProtocolInformation.LastUpdateUser != null
                                ? this.protocol.ProtocolInformation.LastUpdateUser
                                : this.protocol.ProtocolInformation.CreateUser;
            }
        }
        
        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description 
        {
            get
            {
                if (protocol == null) return null;
                return this.protocol.ProtocolInformation.Description;
            }
        }

        /// <summary>
        /// Gets the name of the detection.
        /// </summary>
        /// <value>
        /// The name of the detection.
        /// </value>
        public string DetectionNameList 
        {
            get
            {
                if (protocol == null) return null;
                var sb = new System.Text.StringBuilder();
                foreach (var detect in this.protocol.ImagingAnalysisProtocol.ObjectDetectSettingList)
                {
                    sb.Append(detect.Caption + ", ");
                }
                if (sb.Length > 0)
                {
                    // Drops the trailing ", " separator. For example, captions A and B build "A,
                    // B, ", which is returned as "A, B".
                    return sb.ToString(0, sb.Length - 2);
                }
                // An empty detection list shows "---" instead of an empty string.
                return "---";
            }
        }
        
        /// <summary>
        /// Gets the name of the link.
        /// </summary>
        /// <value>
        /// The name of the link.
        /// </value>
        public string LinkNameList 
        {
            get
            {
                if (protocol == null) return null;
                var sb = new System.Text.StringBuilder();
                foreach (var classify in this.protocol.ImagingAnalysisProtocol.ObjectLinkSettingList)
                {
                    sb.Append(classify.Caption + ", ");
                }
                if (sb.Length > 0)
                {
                    // Same trimming as DetectionNameList; an empty link list shows "---".
                    return sb.ToString(0, sb.Length - 2);
                }
                return "---";
            }
        }

        public AnalysisDimensionViewModel AnalysisDimensionViewModel 
        {
            get { return this.analysisDimensionViewModel; }
            set
            {
                this.analysisDimensionViewModel = value;
                OnRaisePropertyChanged("AnalysisDimensionViewModel");
            }
        }

        public AnalysisFieldTypeViewModel AnalysisFieldTypeViewModel 
        {
            get { return this.analysisFieldTypeViewModel; }
            set
            {
                this.analysisFieldTypeViewModel = value;
                OnRaisePropertyChanged("AnalysisFieldTypeViewModel");
            }
        }

        public TimeRegistrationViewModel TimeRegistrationViewModel 
        {
            get { return this.timeRegistrationViewModel; }
            set
            {
                this.timeRegistrationViewModel = value;
                // Unlike the other setters, this raises directly and does not marshal to the UI
                // thread.
                base.RaisePropertyChanged("TimeRegistrationViewModel");
            }
        }
        
        /// <summary>
        /// Gets or sets the binning factor.
        /// </summary>
        /// <value>
        /// The binning factor.
        /// </value>
        public int BinningFactor { get; set; }
        #endregion

        /// <summary>
        /// Sets the image path.
        /// </summary>
        private void SetImagePath(string protocolPath)
        {
            if (protocolPath == null)
            {
                this.ImageFilePath = null;
                return;
            }

            string directory = Path.GetDirectoryName(protocolPath);
            string fileName = Path.GetFileNameWithoutExtension(protocolPath);
            string ext = ".png";
            this.ImageFilePath = Path.Combine(path1: directory, path2: fileName + ext);
        }

        /// <summary>
        /// Reads the image.
        /// </summary>
        public void ReadImage()
        {
            // The file is read and decoded on a thread-pool thread. The setters called there
            // marshal their notifications through OnRaisePropertyChanged.
            System.Threading.ThreadPool.QueueUserWorkItem(
                (obj) =>
                {
                    // The stream is written straight into the field, so an earlier stream is
                    // replaced without being closed.
                    var bitmap = ReadImage(this.ImageFilePath, out this.sourceStream);
                    this.Bitmap = bitmap;
                    this.ImageLoaded = bitmap != null;
                });
        }

        /// <summary>
        /// Reads the binary.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        BitmapImage ReadImage(string path, out MemoryStream stream)
        {
            stream = null;
            if (File.Exists(path) == false) return null;
            try
            {
                var body = File.ReadAllBytes(path);

                stream = new MemoryStream(body);
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                // Freezing makes the bitmap usable from the UI thread even though it was created
                // on a worker thread.
                bitmap.Freeze();
                return bitmap;
            }
            catch
            {
                this.Logger.Write(this, new TraceLog()
                {
                    ClassName = base.GetType().Name,
                    MethodName = "ReadBinary",
                    Information = "Load error. " + path
                });
                return null;
            }
        }

        public void OnRaisePropertyChanged(string name)
        {
            // Thread-pool threads are background threads, so notifications raised from them are
            // queued to the UI dispatcher. Other threads raise synchronously.
            if (System.Windows.Application.Current != null && Thread.CurrentThread.IsBackground)
            {
                Action act = () => base.RaisePropertyChanged(name);
                System.Windows.Application.Current.Dispatcher.BeginInvoke(act, null);
            }
            else
            {
                base.RaisePropertyChanged(name);
            }
        }

        public void Dispose()
        {
            // The bitmap is released before its backing stream is closed, since the bitmap was
            // decoded from that stream.
            if (this.bitmap != null)
            {
                this.ImageLoaded = false;
                this.Bitmap = null;
            }
            if (this.sourceStream != null)
            {
                this.sourceStream.Close();
                this.sourceStream.Dispose();
                this.sourceStream = null;
            }
        }
    }
}
