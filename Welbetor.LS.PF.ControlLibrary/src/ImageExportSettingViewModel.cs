/*
 * Drives the save dialog for one captured image or a rendered movie. It wraps an
 * ImageExportSetting, exposes its fields to MovieSettingWindow with change notifications, and
 * builds the target path from a save folder, a validated name and an extension taken from the
 * chosen format. Execute_ScreenShot and Execute_Movie each set Source and FunctionTarget, call
 * Initialize, then show the dialog modally, and the dialog's OK button calls PreviewOKFunc to pick
 * a folder or confirm an overwrite. After OK, the screenshot path encodes one frame. The movie
 * path hands Update to a progress window, which steps the display through the chosen analysed time
 * points and appends each capture to a movie writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// ImageExportSettingViewModel. 
    /// </summary>
    public class ImageExportSettingViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Selects what is exported; it decides the header, the default name suffix and whether
        /// UpdateExt reads the image format or the movie format.
        /// </summary>
        public enum EFunctionTargetType
        {
            Image,
            Movie
        }
        
        /// <summary>
        /// User saves into the FolderSpecified passed to Initialize without asking; Manual asks for
        /// a path in a save file dialog and keeps its folder in FolderManual.
        /// </summary>
        public enum ESaveTargetType
        {
            User,
            Manual
        }

        #region Fields

        /// <summary>
        /// Most properties below read and write through this object, so it must be assigned before
        /// any of them is touched.
        /// </summary>
        private ImageExportSetting source;

        private string header;

        private ESaveTargetType saveTarget;

        private string folderManual;

        private string folderSpecified;

        private string folderSpecifiedString;

        /// <summary>
        /// Name without extension.
        /// </summary>
        private string name;

        /// <summary>
        /// Includes the leading dot and is rebuilt by UpdateExt whenever a format changes.
        /// </summary>
        private string ext;

        /// <summary>
        /// Drives CanCommit; it is changed through IsFileError so that both notifications fire.
        /// </summary>
        private bool isFileError = false;

        private string fileErrorMessage = "";

        private RelayCommand fitTimepointRangeBeginToEnd;

        /// <summary>
        /// Execute_ScreenShot and Execute_Movie overwrite this before Initialize reads it.
        /// </summary>
        private EFunctionTargetType functionTarget = EFunctionTargetType.Movie;

        /// <summary>
        /// return isOK 
        /// </summary>
        public Func<ImageExportSettingViewModel, bool> PreviewOKFunc;

        /// <summary>
        /// return isValid,MessageStr
        /// </summary>
        public Func<Tuple<bool, string>> ValidateNameFunc;
        #endregion

        /// <summary>
        /// ImageExportSettingViewModel Constructor
        /// </summary>
        public ImageExportSettingViewModel()
        {
            // The defaults let the dialog work without a caller supplying its own checks; both
            // delegates are public fields, so callers may replace them afterwards.
            ValidateNameFunc = DefaultValidateName;
            PreviewOKFunc = DefaulPreviewOK;
        }

        #region Properties

        public ImageExportSetting Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// Execute_Movie sets this to the largest analysed time point, so it holds a time value and
        /// not a count of list entries.
        /// </summary>
        public int TotalTimePointCount
        {
            get
            {
                return this.Source.TimePointCount;
            }
            set
            {
                this.Source.TimePointCount = value;
                this.RaisePropertyChanged("TotalTimePointCount");
            }
        }

        public int StartTimePoint
        {
            get
            {
                return this.Source.StartTimePoint;
            }
            set
            {
                // A value that is an analysed time point is taken as it is. Any other value moves
                // the start one entry up or down the AnalysisedTimePoints list from the current
                // start, toward the value, and it stays put at either end. For example, with [1,
                // 2, 4, 8] and a start of 2, typing 3 gives 4 and typing 0 gives 1, so stepping by
                // one skips the gaps in the list.
                if (!this.source.AnalysisedTimePoints.Contains(value))
                {
                    // The step is taken from the current start's position in the list;
                    // Execute_Movie puts the start in the list by resetting it to the list
                    // minimum.
                    int currentIndex = this.source.AnalysisedTimePoints.IndexOf(this.StartTimePoint);
                    if (value > this.StartTimePoint)
                    {
                        if (currentIndex + 1 < this.source.AnalysisedTimePoints.Count)
                        {
                            currentIndex++;
                        }
                    }
                    else if (value < this.StartTimePoint)
                    {
                        if(currentIndex != 0)
                        {
                            currentIndex--;
                        }
                    }
                    this.Source.StartTimePoint = this.source.AnalysisedTimePoints[currentIndex];
                }
                else
                {
                    this.Source.StartTimePoint = value;
                }
                this.RaisePropertyChanged("StartTimePoint");
            }
        }

        public int EndTimePoint
        {
            get
            {
                return this.Source.EndTimePoint;
            }
            set
            {
                // This snaps the same way as StartTimePoint. With [1, 2, 4, 8] and an end of 8,
                // typing 9 stays at 8 because the last index cannot grow, and typing 7 gives 4.
                if (!this.source.AnalysisedTimePoints.Contains(value))
                {
                    var currentIndex = this.source.AnalysisedTimePoints.IndexOf(this.EndTimePoint);
                    if (value > this.EndTimePoint)
                    {
                        if (currentIndex + 1 < this.source.AnalysisedTimePoints.Count)
                        {
                            currentIndex++;
                        }
                    }
                    else if (value < this.EndTimePoint)
                    {
                        if (currentIndex != 0)
                        {
                            currentIndex--;
                        }
                    }

                    this.Source.EndTimePoint = this.source.AnalysisedTimePoints[currentIndex];
                }
                else
                {
                    this.Source.EndTimePoint = value;
                }
                this.RaisePropertyChanged("EndTimePoint");
            }
        }

        public bool IsExpressModeSelected
        {
            get
            {
                return this.Source.IsExpressModeSelected;
            }
            set
            {
                this.Source.IsExpressModeSelected = value;
                this.RaisePropertyChanged("IsExpressModeSelected");

                // Switching the mode on or off clamps Express to TotalTimePointCount through the
                // Express setter; for example, an Express of 20 with a count of 12 becomes 12.
                if(this.Express > this.TotalTimePointCount)
                {
                    this.Express = this.TotalTimePointCount;
                }
            }
        }

        /// <summary>
        /// Update steps through the analysed time points by Express + 1 list entries when express
        /// mode is on, so this is the number of entries skipped between frames.
        /// </summary>
        public int Express
        {
            get
            {
                return this.Source.Express;
            }
            set
            {
                this.Source.Express = value;
                this.RaisePropertyChanged("Express");
            }
        }

        public decimal FrameRate_fps
        {
            get
            {
                return this.Source.FrameRate_fps;
            }
            set
            {
                this.Source.FrameRate_fps = value;
                this.RaisePropertyChanged("FrameRate_fps");
            }
        }

        public EImageSavingFormat ImageSavingFormat
        {
            get
            {
                return this.Source.ImageSavingFormat;
            }
            set
            {
                this.Source.ImageSavingFormat = value;
                RaisePropertyChanged("ImageSavingFormat");
                // Keeps Ext, and with it FullPath, in step with the chosen format.
                UpdateExt();
            }
        }

        public MovieFileFormat MovieSavingFormat
        {
            get
            {
                return this.Source.FileFormat;
            }
            set
            {
                this.Source.FileFormat = value;
                RaisePropertyChanged("MovieSavingFormat");
                // UpdateExt uses this format only when FunctionTarget is Movie.
                UpdateExt();
            }
        }

        public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                this.header = value;
                RaisePropertyChanged("Header");
            }
        }

        /// <summary>
        /// Computed on every read from the current folder mode, Name and Ext; for example, folder
        /// C:\out, name a and ext .png give C:\out\a.png.
        /// </summary>
        public string FullPath
        {
            get
            {
                return Path.Combine(this.GetSaveFolder(), this.name + this.ext);
            }
        }

        public ESaveTargetType SaveTarget
        {
            get
            {
                return this.saveTarget;
            }
            set
            {
                this.saveTarget = value;
                RaisePropertyChanged("SaveTarget");
            }
        }

        public EFunctionTargetType FunctionTarget
        {
            get
            {
                return this.functionTarget;
            }
            set
            {
                this.functionTarget = value;
                RaisePropertyChanged("FunctionTarget");
            }
        }

        public string FolderManual
        {
            get
            {
                return this.folderManual;
            }
            set
            {
                this.folderManual = value;
                RaisePropertyChanged("FolderManual");
            }
        }

        public string FolderSpecified
        {
            get
            {
                return this.folderSpecified;
            }
            set
            {
                this.folderSpecified = value;
                RaisePropertyChanged("FolderSpecified");
            }
        }

        public string FolderSpecifiedString
        {
            get
            {
                return this.folderSpecifiedString;
            }
            set
            {
                this.folderSpecifiedString = value;
                RaisePropertyChanged("FolderSpecifiedString");
            }
        }

        /// <summary>
        /// Name without extension.
        /// </summary>
        public string Name
        {
            get
            {
                
                return this.name;
            }
            set
            {
                this.name = value;
                this.RaisePropertyChanged("Name");
                // Every name change, whether typed or picked in the save dialog, reruns validation
                // so that IsFileError and CanCommit follow it.
                this.ValidateName();
            }
        }

        public string Ext
        {
            get
            {
                return this.ext;
            }
            set
            {
                this.ext = value;
                this.RaisePropertyChanged("Ext");
            }
        }

        /// <summary>
        /// It has no field of its own, which is why the IsFileError setter also raises CanCommit's
        /// notification.
        /// </summary>
        public bool CanCommit
        {
            get
            {
                return !this.isFileError;
            }
        }

        public bool IsFileError
        {
            get
            {
                return this.isFileError;
            }
            set
            {
                this.isFileError = value;
                this.RaisePropertyChanged("IsFileError");
                this.RaisePropertyChanged("CanCommit");
            }
        }

        public string FileErrorMessage
        {
            get
            {
                return this.fileErrorMessage;
            }
            set
            {
                this.fileErrorMessage = value;
                this.RaisePropertyChanged("FileErrorMessage");
            }
        }

        public ICommand FitTimepointRangeBeginToEnd
        {
            get
            {
                if (this.fitTimepointRangeBeginToEnd == null)
                {
                    this.fitTimepointRangeBeginToEnd = new RelayCommand(
                        () => 
                        {
                            // Setting 1 goes through the StartTimePoint setter. When 1 is not an
                            // analysed time point, the start instead moves one entry below its
                            // current one. The end takes the largest analysed time point, which is
                            // in the list.
                            this.StartTimePoint = 1;
                            this.EndTimePoint = this.Source.AnalysisedTimePoints.Max();
                        },
                        () => 
                        {
                            return true;
                        });
                }

                return this.fitTimepointRangeBeginToEnd;
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Initializes the header, the file name and the folders.
        /// </summary>
        /// <param name="autoName">Display string of the specified folder.</param>
        /// <param name="autoFolderPath">Path of the specified folder.</param>
        public void Initialize(string autoName, string autoFolderPath)
        {
            // Source and FunctionTarget must already be set: the header, the name suffix and
            // UpdateExt all read FunctionTarget, and UpdateExt reads the formats from Source.
            this.FolderSpecifiedString = autoName;
            this.FolderSpecified = autoFolderPath;
            this.Header = "Save " + this.FunctionTarget.ToString();
            // The default name is a timestamp in yyyyMMdd_HHmmss form followed by _Image or
            // _Movie, and the Name setter validates it at once.
            this.Name = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + this.FunctionTarget.ToString();
            this.UpdateExt();
            // Validates again after UpdateExt, so the error state reflects the finished settings
            // even if a replaced ValidateNameFunc looks at more than the name.
            this.ValidateName();
        }

        /// <summary>
        /// Validates the name.
        /// </summary>
        private void ValidateName()
        {
            // If Item1 is false the name is marked as an error, which turns CanCommit off. Item2
            // becomes the shown message, and it is null after the default check passes.
            var result = this.ValidateNameFunc();
            this.IsFileError = !result.Item1;
            this.FileErrorMessage = result.Item2;
        }

        /// <summary>
        /// Updates the extension.
        /// </summary>
        private void UpdateExt()
        {
            // Uses the lower-cased enum member name with a leading dot, so a format member named
            // Png gives .png.
            this.Ext = this.FunctionTarget == EFunctionTargetType.Image ? "." + this.ImageSavingFormat.ToString().ToLower() : "." + this.MovieSavingFormat.ToString().ToLower();
        }

        private Tuple<bool, string> DefaultValidateName()
        {
           // The limit is 50 characters of the name without extension. Because the length check
           // runs first, an overlong name that also has bad characters reports only the length.
           if(this.name.Length > 50)
           {
                return new Tuple<bool, string>(false, "Name is too long. Max length is 50.");
           }

           if(!FileUtil.CheckInvalidCharInFileName(this.name))
           {
                return new Tuple<bool, string>(false, FileUtil.Error_InvalidChar_Message);
           }

            return new Tuple<bool, string>(true, null);
        }

        /// <summary>
        /// Its result becomes the dialog result. In Manual mode it returns whether a path was
        /// picked. In User mode it creates the folder if it is missing and, when the file already
        /// exists, returns true only if the overwrite warning is confirmed with OK.
        /// </summary>
        private bool DefaulPreviewOK(ImageExportSettingViewModel vm)
        {
            var result = true;
            if (this.SaveTarget == ESaveTargetType.Manual)
            {
                result = this.ShowFolderDialog();
            }
            else
            {
                // When MovieSettingWindow calls this, vm is this same instance, so the path equals
                // FullPath.
                var fullPath = Path.Combine(this.GetSaveFolder(), vm.Name + vm.Ext);

                // The folder is created before the dialog closes, so the later File.Create or
                // movie writer has a folder to write into.
                if(!Directory.Exists(this.GetSaveFolder()))
                {
                    Directory.CreateDirectory(this.GetSaveFolder());
                }
                   
                   if (result && File.Exists(fullPath)) 
                   {
                    result = MessageBox.Show(GetTargetWindow(this), vm.Name + " already exists. The existing file will be replaced.", MessageBoxImage.Exclamation.ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK;
                   }
            }

            return result;
        }

        private string GetSaveFolder()
        {
            // FullPath and the overwrite check both get their folder here: the Initialize folder
            // for User, the folder picked in ShowFolderDialog for Manual.
            if (this.SaveTarget == ESaveTargetType.User)
            {
                return this.FolderSpecified;
            }

            return this.FolderManual;
        }

        /// <summary>
        /// Shows the folder dialog.
        /// </summary>
        /// <returns>true:success, false:cancel</returns>
        public bool ShowFolderDialog()
        {
            var filter = "Save " + this.FunctionTarget.ToString() + "|*" + this.ext ?? "";
            var initialDirectory = this.FolderManual ?? null;
            var fileName = this.Name;
            var dialogResult = WindowUtil.SaveFileSelectDialog("Save " + this.FunctionTarget.ToString(), filter, initialDirectory, fileName, true);
            // A null result means the dialog was cancelled. Otherwise the path is split: the
            // folder goes to FolderManual, and the name without its extension goes through the
            // validating Name setter, while Ext still comes from the chosen format.
            if(dialogResult != null)
            {
                this.FolderManual = Path.GetDirectoryName(dialogResult);
                this.Name = Path.GetFileNameWithoutExtension(dialogResult);
            }
            return dialogResult != null;
        }

        /// <summary>
        /// Returns whether an image file was written, together with the folder mode in use. The
        /// result is false when the dialog is cancelled or writing throws, and in that case the
        /// error text is shown in a message box.
        /// </summary>
        public Tuple<bool, ESaveTargetType> Execute_ScreenShot(Func<BitmapSource> getImage, ImageExportSetting imageExportSetting, string autoName, string autoFolderPath)
        {
            this.Source = imageExportSetting;
            this.FunctionTarget = EFunctionTargetType.Image;
            this.Initialize(autoName, autoFolderPath); //名前の初期化

            var window = new MovieSettingWindow(this);
            // Blocks until the dialog closes; ShowDialog returns a nullable bool and its Value is
            // read directly.
            var result = window.ShowDialog().Value;

            try
            {
                if (result)
                {
                    // The final path is written back into the setting so callers can read where
                    // the file went.
                    imageExportSetting.FileName = this.FullPath;

                    //エンコーダの作成
                    BitmapEncoder pngBitmapEncoder = BitmapEncoderUtil.GetBitmapEncoder(imageExportSetting.ImageSavingFormat);

                    // getImage is called only after OK, so nothing is captured when the dialog is
                    // cancelled.
                    pngBitmapEncoder.Frames.Add(BitmapFrame.Create(getImage.Invoke()));

                    // File.Create replaces an existing file, which is what the overwrite warning
                    // in DefaulPreviewOK lets through.
                    using (var fs = File.Create(imageExportSetting.FileName))
                    {
                        pngBitmapEncoder.Save(fs);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
                result = false;
            }

            return new Tuple<bool, ESaveTargetType>(result, this.SaveTarget);
        }

        /// <summary>
        /// Captures one image to size the movie and resets the range to the full analysed span. It
        /// then shows the settings dialog and, on OK, writes the movie while a progress window runs
        /// Update. UpdateProcess receives each time point to display and finally beforeTime.
        /// </summary>
        public Tuple<bool, ESaveTargetType> Execute_Movie(Func<BitmapSource> getImage, ImageExportSetting imageExportSetting, string autoName, string autoFolderPath, Action<int> UpdateProcess, int beforeTime)
        {
            var image = getImage.Invoke();
            // Width and Height are truncated to int and stored on the setting before the writer is
            // created from it.
            imageExportSetting.ImageWidth = (int)image.Width;
            imageExportSetting.ImageHeight = (int)image.Height;

            // 初期設定時点の開始時刻・終了時刻が解析結果内に存在するとは限らないため
            var list = imageExportSetting.AnalysisedTimePoints;
            // Min and Max throw on an empty sequence, so at least one analysed time point is
            // required.
            imageExportSetting.StartTimePoint = list.Min(item => item);
            imageExportSetting.EndTimePoint = list.Max(item => item);
            // The count therefore holds the last time value; for example, points [1, 3, 5] give
            // start 1, end 5 and a count of 5.
            imageExportSetting.TimePointCount = list.Max(item => item);

            this.Source = imageExportSetting;
            this.FunctionTarget = EFunctionTargetType.Movie;
            this.Initialize(autoName, autoFolderPath); //名前の初期化

            var window = new MovieSettingWindow(this);
            // Created before the settings dialog opens, but shown only if OK is pressed.
            var progressWindow = new WaitProgressWindow(true, false) { Owner = Application.Current.MainWindow, Title = "Make Movie", Width = 250 };
            var result = window.ShowDialog().Value;

            if (result)
            {
                imageExportSetting.FileName = this.FullPath;
                ImageExportResult eResult = null;
                try
                {
                    // The writer is disposed when this block ends, after the progress window's
                    // ShowDialog has returned.
                    using (IMovieWriter movieWriter = MovieWriterMF.CreateMovieWriter(imageExportSetting))
                    {
                        Func<object> process = () => this.Update(getImage, imageExportSetting, movieWriter, progressWindow, UpdateProcess);
                        eResult = (ImageExportResult)progressWindow.ShowDialog(process);
                    }
                }
                catch (Exception ex)
                {
                    eResult = new ImageExportResult { Result = false, Exception = ex };
                }
                finally
                {
                    // A writer error caught here and an error returned by Update both carry
                    // Exception and make the returned result false. A cancel keeps the result true
                    // and only reports Canceled.
                    if (eResult.Exception != null)
                    {
                        MessageBox.Show("Failed. " + eResult.Exception.Message, "Error");
                        result = false;
                    }
                    else if (!eResult.Result)
                    {
                        MessageBox.Show("Canceled.");
                    }
                    else
                    {
                        MessageBox.Show("Completed.");
                    }

                    // Runs in every outcome, so the display returns to beforeTime after the frames
                    // have moved it.
                    UpdateProcess.Invoke(beforeTime);
                }
            }

            return new Tuple<bool, ESaveTargetType>(result, this.SaveTarget);
        }

        /// <summary>
        /// Builds the list of time points to render. For each one it moves the display there,
        /// captures it and appends it as a frame, checking for cancellation between frames. Errors
        /// are returned in the result rather than thrown.
        /// </summary>
        public ImageExportResult Update(Func<BitmapSource> getImageFunc, ImageExportSetting imageExportSetting, IMovieWriter movieWriter, WaitProgressWindow progressWindow, Action<int> action)
        {
            try
            {
                List<int> movieTimePointList = new List<int>();
                // The list index step is 1 normally and Express + 1 in express mode.
                var frameCount = imageExportSetting.IsExpressModeSelected ? imageExportSetting.Express + 1 : 1;

                int startTimePointIndex = imageExportSetting.AnalysisedTimePoints.IndexOf(imageExportSetting.StartTimePoint);
                int endTimePointIndex = imageExportSetting.AnalysisedTimePoints.IndexOf(imageExportSetting.EndTimePoint);

                // List<自動保存 measuringResult.timeArray> には消失データが時間分だけ入っているが、時間を指定すれば消失を超えた次のデータが入っているので
                // 可変時間での計算を行うと消失したデータがカウントされなくなる。
                for (int i = startTimePointIndex; i <= endTimePointIndex; i += frameCount)
                {
                    // Stepping works on list indices, not time values. For example, points [1, 2,
                    // 3, 5, 6, 7] with range 1 to 7 and Express 1 give a step of 2, indices 0, 2
                    // and 4, and frames at 1, 3 and 6; 7 is left out because the next index, 6, is
                    // past the end index 5.
                    movieTimePointList.Add(imageExportSetting.AnalysisedTimePoints[i]);
                }
                
                int count = 1;
                foreach (var movieTimePoint in movieTimePointList)
                {
                    // Dispatcher.Invoke runs this block on the UI thread and waits for it, so the
                    // display update, DoEvents and the capture finish in order before the next
                    // frame starts.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressWindow.SubMessage = count + " / " + movieTimePointList.Count;
                        // The percentage is computed after the frame; for example, frame 3 of 6
                        // gives 50.
                        progressWindow.Percentage = (int)(count * 1.0 / movieTimePointList.Count * 100.0);

                        // 画像表示の時間座標更新
                        action.Invoke(movieTimePoint);
                        // Lets pending UI work run so that the capture sees the display at the new
                        // time point.
                        UIThreadUtil.DoEvents();

                        movieWriter.AddMovieFrame(BitmapFrame.Create(getImageFunc.Invoke()));
                        count++;
                    });

                    // Cancellation is checked only between frames. A cancel returns Result false
                    // without Exception, which Execute_Movie reports as Canceled.
                    if(progressWindow.GetBackgroundWorkerCancellationPending())
                    {
                        return new ImageExportResult() { Result = false };
                    }
                }

            }
            catch (Exception ex)
            {
                return new ImageExportResult() { Result = false, Exception = ex };
            }

            return new ImageExportResult() { Result = true };
        }

        private static BitmapSource CopyScreen()
        {
            using (var screenBmp = new System.Drawing.Bitmap((int)SystemParameters.VirtualScreenWidth, (int)SystemParameters.VirtualScreenHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (var bmpGraphics = System.Drawing.Graphics.FromImage(screenBmp))
                {
                    bmpGraphics.CopyFromScreen(0, 0, 0, 0, screenBmp.Size);
                    var hBitmap = screenBmp.GetHbitmap();
                    try
                    {
                        return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Clears both hooks. ValidateName and the OK button call them, so the instance should not
        /// be used for another dialog afterwards.
        /// </summary>
        public void Dispose()
        {
            this.ValidateNameFunc = null;
            this.PreviewOKFunc = null;
        }

        #endregion
    }
}
