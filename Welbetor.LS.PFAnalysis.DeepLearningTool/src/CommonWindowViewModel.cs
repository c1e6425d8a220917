/*
 * An abstract WPF view model that reviews annotation files and previews deep learning results on
 * them. Intialize loads the settings, fills the object-name lookups and the three contrast items,
 * and lists the files in the annotation folder under the target directory. It then sets
 * FileInfoIndex, whose setter calls the abstract ImageChange so a derived class can redraw. Source
 * images pass through GetSourcePaths to WriteableBitmaps, which feed the contrast-merged display,
 * the mouse readout and, via GetYImage, float images for the abstract Preview. ImportParameter
 * must load a parameter file before the preview commands enable, and Dispose releases the preview
 * engine.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public abstract class CommonWindowViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// The displayed image: either the contrast-merged composite or, for formats other than
        /// all-Gray16, the first raw bitmap.
        /// </summary>
        private BitmapSource originalImage;
        /// <summary>
        /// Raw per-channel bitmaps for the current annotation, one per source path. The mouse
        /// readout and contrast changes read these, and index 0 sets the coordinate bounds.
        /// </summary>
        private List<WriteableBitmap> tmpOriginalImages;

        public BitmapSource OriginalImage
        {
            get { return originalImage; }
            set
            {
                originalImage = value;
                RaisePropertyChanged("OriginalImage");
            }
        }

        public List<WriteableBitmap> TmpOriginalImages
        {
            get { return tmpOriginalImages; }
            set { tmpOriginalImages = value; }
        }

        private BitmapSource answerImage;

        public BitmapSource AnswerImage
        {
            get { return answerImage; }
            set
            {
                answerImage = value;
                RaisePropertyChanged("AnswerImage");
            }
        }

        private Rect roi;
        /// <summary>
        /// Subfolder under ParentFolder that holds the annotation files; Intialize and the sequence
        /// preview both read from it.
        /// </summary>
        private readonly string annotation_foloder_name = ManualAnnotationConverterViewModel.Annotation_Folder_Name;
        /// <summary>
        /// Subfolder under ParentFolder that Preview_Excute_Sequence creates and offers as the
        /// default output location.
        /// </summary>
        private readonly string preview_foloder_name = "result_preview";

        public Rect ROI
        {
            get { return roi; }
            set
            {
                roi = value;
                RaisePropertyChanged("ROI");
            }
        }

        private double scale = 1;

        /// <summary>
        /// Zoom factor, clamped to 0.05 through 10 before the change is raised; for example,
        /// setting 12 stores 10 and setting 0.01 stores 0.05.
        /// </summary>
        public double Scale
        {
            get { return scale; }
            set
            {
                scale = value;

                if (scale < 0.05)
                {
                    scale = 0.05;
                }
                else if (scale > 10)
                {
                    scale = 10;
                }

                RaisePropertyChanged("Scale");
            }
        }

        private double imageWidth;

        public double ImageWidth
        {
            get { return imageWidth; }
            set
            {
                imageWidth = value;
                RaisePropertyChanged("ImageWidth");
            }
        }

        private double imageHeight;

        public double ImageHeight
        {
            get { return imageHeight; }
            set
            {
                imageHeight = value;
                RaisePropertyChanged("ImageHeight");
            }
        }

        private bool isDrawMode;

        public bool IsDrawMode
        {
            get { return isDrawMode; }
            set
            {
                isDrawMode = value;
                RaisePropertyChanged("IsDrawMode");
            }
        }

        private bool isAnswerImageVisibile = true;

        public bool IsAnswerImageVisibile
        {
            get { return isAnswerImageVisibile; }
            set
            {
                isAnswerImageVisibile = value;
                RaisePropertyChanged("IsAnswerImageVisibile");
            }
        }

        /// <summary>
        /// Starts at 0.2. Preview_Excute_Base also uses it as the blend weight when it saves
        /// overlay JPEGs in sequence mode.
        /// </summary>
        private double answerImageOpacity = 0.2;

        public double AnswerImageOpacity
        {
            get { return answerImageOpacity; }
            set
            {
                answerImageOpacity = value;
                RaisePropertyChanged("AnswerImageOpacity");
            }
        }

        private Visibility regionCanvasVisibility = Visibility.Collapsed;

        public Visibility RegionCanvasVisibility
        {
            get { return regionCanvasVisibility; }
            set
            {
                regionCanvasVisibility = value;
                RaisePropertyChanged("RegionCanvasVisibility");
            }
        }

        private List<FileInfo> fileInfos;

        public List<FileInfo> FileInfos
        {
            get { return fileInfos; }
            set { fileInfos = value; }
        }

        private int fileInfoIndex;

        /// <summary>
        /// Changing the index raises CurrentFileName and calls ImageChange, so derived classes
        /// reload the annotation at the new position; the value is not bounds-checked here.
        /// </summary>
        public int FileInfoIndex
        {
            get { return fileInfoIndex; }
            set
            {
                fileInfoIndex = value;
                RaisePropertyChanged("CurrentFileName");
                ImageChange();
            }
        }

        private int maxFileInfoIndex;

        /// <summary>
        /// Holds FileInfos.Count - 1 once Intialize has listed the files.
        /// </summary>
        public int MaxFileInfoIndex
        {
            get { return maxFileInfoIndex; }
            set { maxFileInfoIndex = value; }
        }

        private Annotation currentAnnotation;

        /// <summary>
        /// The annotation being edited in memory. SetROI and EditObjectSize change it and the
        /// files, so it must be set before those run.
        /// </summary>
        public Annotation CurrentAnnotation
        {
            get { return currentAnnotation; }
            set { currentAnnotation = value; }
        }

        /// <summary>
        /// 現在のファイル名
        /// </summary>
        public string CurrentFileName
        {
            // Needs FileInfos to be loaded and FileInfoIndex to be within its range.
            get { return FileInfos[FileInfoIndex].Name; }
        }

        private string parentFolder;

        public string ParentFolder
        {
            get { return parentFolder; }
            set { parentFolder = value; }
        }

        private string locationInfo = "";

        public string LocationInfo
        {
            get { return locationInfo; }
            set
            {
                locationInfo = value;
                RaisePropertyChanged("LocationInfo");
            }
        }

        private List<TrainObjectNameSettingViewModel> objectNameSettingViewModels;

        public List<TrainObjectNameSettingViewModel> ObjectNameSettingViewModels
        {
            get { return objectNameSettingViewModels; }
            set { objectNameSettingViewModels = value; }
        }

        public TrainObjectNameSettingViewModel selectedObjectNameSettingViewModel;

        /// <summary>
        /// Setting the selection calls the abstract ColorChange before raising the change, so
        /// derived classes update their drawing color first.
        /// </summary>
        public TrainObjectNameSettingViewModel SelectedObjectNameSettingViewModel
        {
            get { return selectedObjectNameSettingViewModel; }
            set
            {
                selectedObjectNameSettingViewModel = value;
                ColorChange();
                RaisePropertyChanged("SelectedObjectNameSettingViewModel");
            }
        }

        /// <summary>
        /// Maps each object setting's Index to its Color. Intialize fills it, and a duplicate Index
        /// makes Add throw.
        /// </summary>
        public Dictionary<int, Color> colorDic = new Dictionary<int, Color>();
        /// <summary>
        /// Maps each object setting's Caption to the setting. Intialize fills it, and a duplicate
        /// Caption makes Add throw.
        /// </summary>
        public Dictionary<string, TrainObjectNameSettingViewModel> objectNameSettingViewDic = new Dictionary<string, TrainObjectNameSettingViewModel>();

        /// <summary>
        /// Implemented by derived classes to turn the float channel images and the annotation into
        /// the answer overlay bitmap; Preview_Excute_Base calls it once per file.
        /// </summary>
        public abstract WriteableBitmap Preview(List<YImage> imgs, Annotation annotation);

        public abstract void ColorChange();
        private List<ContrastItemViewModel> contrastItemViewModels = new List<ContrastItemViewModel>();

        public List<ContrastItemViewModel> ContrastItemViewModels
        {
            get { return contrastItemViewModels; }
            set
            {
                contrastItemViewModels = value;
                RaisePropertyChanged("ContrastItemViewModels");
            }
        }

        /// <summary>
        /// Called whenever FileInfoIndex is set and after an ROI save; derived classes redraw the
        /// current file here.
        /// </summary>
        public abstract void ImageChange();

        public SystemSetting systemSetting;

        public SystemSetting SystemSetting
        {
            get { return systemSetting; }
            set { systemSetting = value; }
        }

        public UserSetting userSetting;

        public UserSetting UserSetting
        {
            get { return userSetting; }
            set { userSetting = value; }
        }

        private PythonSetting pythonSetting;

        public PythonSetting PythonSetting
        {
            get { return pythonSetting; }
            set { pythonSetting = value; }
        }

        private DeepLearningEngineSetting deepLearningEngineSetting;

        public DeepLearningEngineSetting DeepLearningEngineSetting
        {
            get { return deepLearningEngineSetting; }
            set { deepLearningEngineSetting = value; }
        }

        private DeepParameter deepParamter = new DeepParameter();

        public DeepParameter DeepParameter
        {
            get { return deepParamter; }
            set { deepParamter = value; }
        }

        private AnalysisMethodName methodName;

        public AnalysisMethodName MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }

        /// <summary>
        /// Holds the engine used for previews; ImportParameter initializes it and Dispose releases
        /// it.
        /// </summary>
        private DeepLearningPreviewManager deepLearningPreviewManager = new DeepLearningPreviewManager();

        public DeepLearningPreviewManager DeepLearningPreviewManager
        {
            get { return deepLearningPreviewManager; }
        }

        private bool isAutoPreview;

        public bool IsAutoPreview
        {
            get { return isAutoPreview; }
            set
            {
                isAutoPreview = value;
                RaisePropertyChanged("IsAutoPreview");
            }
        }

        /// <summary>
        /// Builds the status-bar text for pixel (x, y) in TmpOriginalImages. Bounds come from the
        /// first bitmap, and empty text is shown when no images are loaded or the point is outside.
        /// Each Gray8 or Gray16 channel is read straight from its back buffer, row start =
        /// BackBuffer + y * stride. For example, two Gray8 channels at (10, 5) give "Location: 10,
        /// 5   ,CH1:a ,CH2:b". Any other mix of formats shows only the location.
        /// </summary>
        public virtual void UpdateMouseLocationInfo(int x, int y)
        {
            if (TmpOriginalImages is null || (TmpOriginalImages != null && TmpOriginalImages.Count == 0))
            {
                LocationInfo = "";
                return;
            }

            var firstImage = TmpOriginalImages[0];

            // Only the first image's size is checked, so the per-channel reads below assume that
            // every channel has the same dimensions.
            if (y < 0 || y >= firstImage.PixelHeight || x < 0 || x >= firstImage.PixelWidth)
            {
                LocationInfo = "";
                return;
            }

            string info = "Location: " + x + ", " + y + "  ";
            if (TmpOriginalImages.All(img => img.Format == PixelFormats.Gray8))
            {
                for (int i = 0; i < TmpOriginalImages.Count; i++)
                {
                    var bmp = TmpOriginalImages[i];
                    unsafe
                    {
                        byte* ptr = (byte*)bmp.BackBuffer.ToPointer();
                        int ch = bmp.BackBufferStride;
                        byte* pUpRow = ptr + (y) * ch;

                        // Gray8 stores one byte per pixel, so column x is the byte at offset x
                        // within the row.
                        info += " ,CH" + (i + 1) + ":" + pUpRow[(x)];
                    }
                }
            }
            else if (TmpOriginalImages.All(img => img.Format == PixelFormats.Gray16))
            {
                for (int i = 0; i < TmpOriginalImages.Count; i++)
                {
                    var bmp = TmpOriginalImages[i];
                    unsafe
                    {
                        byte* ptr = (byte*)bmp.BackBuffer.ToPointer();
                        int ch = bmp.BackBufferStride;
                        byte* pUpRow = ptr + (y) * ch;

                        // Gray16 stores two bytes per pixel, so the row is read as ushort and
                        // indexed by x.
                        info += " ,CH" + (i + 1) + ":" + ((ushort*)pUpRow)[(x)];
                    }
                }
            }
            else if (TmpOriginalImages.Count == 1 && TmpOriginalImages[0].Format == PixelFormats.Rgb24)
            {
                var bmp = TmpOriginalImages[0];

                unsafe
                {
                    byte* ptr = (byte*)bmp.BackBuffer.ToPointer();
                    int ch = bmp.BackBufferStride;
                    byte* pUpRow = ptr + (y) * ch + (x) * 3;

                    info += " R: " + pUpRow[0];
                    info += " ,G: " + pUpRow[1];
                    info += " ,B: " + pUpRow[2];
                }
            }

            LocationInfo = info;
        }

        public abstract void ChangeOneColorToOneColor(TrainObjectNameSettingViewModel beforSetting, TrainObjectNameSettingViewModel afterSetting);

        public abstract void ChangeOneColorToOneColorSequence(TrainObjectNameSettingViewModel beforSetting, TrainObjectNameSettingViewModel afterSetting);

        /// <summary>
        /// Setup entry point. ObjectNameSettingViewModels must already hold at least one item,
        /// because First() throws on an empty list. Settings load first so that they are ready when
        /// ColorChange and ImageChange run. If any annotation file fails to load, a message is
        /// shown and the method returns before MaxFileInfoIndex and FileInfoIndex are set, so no
        /// image is shown.
        /// </summary>
        public void Intialize(string targetDirctory)
        {
            LoadSetting();
            ParentFolder = targetDirctory;
            // Selecting the first object triggers ColorChange before the color and caption
            // dictionaries below are filled.
            SelectedObjectNameSettingViewModel = ObjectNameSettingViewModels.First();
            foreach (var item in ObjectNameSettingViewModels)
            {
                objectNameSettingViewDic.Add(item.Caption, item);
                colorDic.Add((int)item.Index, item.Color);
            }

            // Three contrast slots with display colors gray, cyan and green;
            // GetMergedContrastedBitmapSource matches them to channel bitmaps by position, so at
            // most three channels appear in the merge.
            List<ContrastItemViewModel> tmpContrastViewModels = new List<ContrastItemViewModel>();
            tmpContrastViewModels.Add(new ContrastItemViewModel(1, Colors.Gray));
            tmpContrastViewModels.Add(new ContrastItemViewModel(2, Colors.Cyan));
            tmpContrastViewModels.Add(new ContrastItemViewModel(3, Colors.Green));
            ContrastItemViewModels = tmpContrastViewModels;
            //アノテーションフォルダに入ってるファイルを読み込む
            var dir = new DirectoryInfo(Path.Combine(targetDirctory, annotation_foloder_name));
            // Every file in the folder is treated as an annotation and test-loaded below; the
            // loaded result is discarded.
            FileInfos = dir.GetFiles().ToList();
            foreach (var item in FileInfos)
            {
                try
                {
                    Annotation.Load(item.FullName);
                }
                catch
                {
                    MessageBox.Show(item.FullName + " is not readable.");
                    return;
                }
            }
            MaxFileInfoIndex = FileInfos.Count - 1;
            var firstInfo = FileInfos.First();
            // Assigning through the property selects index 0 and calls ImageChange, which displays
            // the first file.
            FileInfoIndex = FileInfos.IndexOf(firstInfo);
        }

        /// <summary>
        /// Reads the system and user XML settings, creating them if absent, for the current Windows
        /// user name. The Python and engine settings are then taken from the system setting, the
        /// engine setting being resolved against the user setting.
        /// </summary>
        private void LoadSetting()
        {
            string userName = System.Environment.UserName;
            string systemSettingFile = Path.Combine(FolderUtil.SystemSettingFolder, "SystemSetting.xml");
            string userSettingFile = Path.Combine(FolderUtil.UserSettingFolder, "UserSetting.xml");

            SystemSetting = SystemSetting.LoadOrCreate(systemSettingFile, userName);
            UserSetting = UserSetting.LoadOrCreate(userSettingFile, userName, SystemSetting);
            PythonSetting = SystemSetting.PythonSetting;
            DeepLearningEngineSetting = SystemSetting.DeepLearningEngineSetting.GetDeepLearningSetting(userSetting);
        }

        /// <summary>
        /// Selects the previous object setting in list order and stops at the first one. If the
        /// selection is not in the list, IndexOf returns -1 and nothing changes.
        /// </summary>
        public void DownObjectNameSetting()
        {
            int currentIndex = ObjectNameSettingViewModels.IndexOf(SelectedObjectNameSettingViewModel);

            if (currentIndex - 1 >= 0)
            {
                SelectedObjectNameSettingViewModel = ObjectNameSettingViewModels[currentIndex - 1];
            }
        }

        /// <summary>
        /// Selects the next object setting and stops at the last one. If the selection is not in
        /// the list, IndexOf returns -1, so the first item is selected.
        /// </summary>
        public void UpObjectNameSetting()
        {
            int currentIndex = ObjectNameSettingViewModels.IndexOf(SelectedObjectNameSettingViewModel);

            if (currentIndex + 1 <= ObjectNameSettingViewModels.Count - 1)
            {
                SelectedObjectNameSettingViewModel = ObjectNameSettingViewModels[currentIndex + 1];
            }
        }

        /// <summary>
        /// Shared shortcuts: F3 toggles draw mode, F4 toggles the answer overlay, F5 selects the
        /// previous object and F6 the next; other keys are ignored and left unhandled.
        /// </summary>
        public void CommonKeyDownProcess(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key is Key.F3)
            {
                IsDrawMode = !IsDrawMode;
                return;
            }
            if (e.Key is Key.F4)
            {
                IsAnswerImageVisibile = !IsAnswerImageVisibile;
                return;
            }
            if (e.Key is Key.F5)
            {
                DownObjectNameSetting();
                return;
            }

            if (e.Key is Key.F6)
            {
                UpObjectNameSetting();
                return;
            }
        }

        /// <summary>
        /// Reads a fresh Annotation from disk on each call, so changes to CurrentAnnotation are not
        /// reflected unless they have been saved.
        /// </summary>
        public Annotation GetAnnotation(System.IO.FileInfo info)
        {
            return Annotation.Load(info.FullName);
        }

        /// <summary>
        /// Resolves each training source path in the annotation against ParentFolder, keeping the
        /// list order, which later sets the channel numbers.
        /// </summary>
        public List<string> GetSourcePaths(Annotation annotation)
        {
            List<string> paths = new List<string>();
            foreach (var item in annotation.TrainImageSourceList)
            {
                paths.Add(Path.Combine(ParentFolder, item.Path));
            }
            return paths;
        }

        public string GetSegmentationPath(Annotation annotation)
        {
            return Path.Combine(ParentFolder, annotation.SegmentationPath);
        }

        public Rect GetRoi(Annotation annotation)
        {
            return annotation.GetROI();
        }

        /// <summary>
        /// Loads the channel bitmaps, builds the display image with the contrast limits
        /// recalculated, copies its pixel size into ImageWidth and ImageHeight, and takes the ROI
        /// from the annotation.
        /// </summary>
        public void ReadOriginalImage(Annotation annotation)
        {
            var originalImagePaths = GetSourcePaths(annotation);
            TmpOriginalImages = TrainImageUtil.GetWritableBitmap(originalImagePaths);
            OriginalImage = GetMergedContrastedBitmapSource(TmpOriginalImages);
            this.ImageWidth = OriginalImage.PixelWidth;
            this.ImageHeight = OriginalImage.PixelHeight;
            ROI = GetRoi(annotation);
        }

        /// <summary>
        /// Builds the display image. When every bitmap is Gray16, each of the first three channels
        /// is tinted with its contrast item's color and merged; otherwise the contrast items are
        /// disabled and the first bitmap is returned unchanged. With isClacMinMax false the stored
        /// slider limits are reused, which is how ContrastChange applies user edits.
        /// </summary>
        public BitmapSource GetMergedContrastedBitmapSource(List<WriteableBitmap> bmps, bool isClacMinMax = true)
        {
            if (bmps.All(bmp => bmp.Format == PixelFormats.Gray16))
            {
                List<IImage> imgs = new List<IImage>();
                List<IScreenImageParameter> parameters = new List<IScreenImageParameter>();

                for (int i = 0; i < ContrastItemViewModels.Count; i++)
                {
                    // Contrast slots beyond the number of bitmaps are disabled and skipped, so two
                    // channels leave the third slot off.
                    var bmp = (i + 1 <= bmps.Count) ? bmps[i] : null;

                    if (bmp is null)
                    {
                        ContrastItemViewModels[i].IsEnable = false;
                        continue;
                    }

                    if (bmp.Format == PixelFormats.Gray16)
                    {
                        ushort min = ushort.MaxValue;
                        ushort max = ushort.MinValue;
                        YImage img;
                        // Finds the channel's pixel minimum and maximum and also returns it as a
                        // YImage for merging; that image is disposed after the merge.
                        TrainImageUtil.CalcMinMax(bmp, ref min, ref max, out img);

                        ContrastItemViewModels[i].IsEnable = true;

                        // Auto contrast worked through: min 100, max 1000 gives upper limit 1000 -
                        // 900/3 = 700 (integer division), lower limit 100, slider floor 0 because
                        // a ushort minimum is never negative, and slider ceiling 1000 + 90 = 1090.
                        if (isClacMinMax && ContrastItemViewModels[i].IsAuto)
                        {
                            ContrastItemViewModels[i].MaxValue = max - (max - min) / 3;
                            ContrastItemViewModels[i].MinValue = min;
                            ContrastItemViewModels[i].Min = min < 0 ? min : 0;
                            ContrastItemViewModels[i].Max = max + (max - min) * 0.1M;
                        }

                        parameters.Add(new ScreenImageParameter()
                        {
                            MinContrast = (double)ContrastItemViewModels[i].MinValue,
                            MaxContrast = (double)ContrastItemViewModels[i].MaxValue,
                            Color = ContrastItemViewModels[i].Color,
                            Mode = TypeOfGrayBitmap.Gray
                        });
                        imgs.Add(img);
                    }
                }

                // imgs and parameters are added together, so their entries line up by position.
                var result = ScreenImageManager.MergeImage(imgs, parameters);

                imgs.ForEach(img => img.Dispose());

                return result;
            }
            else
            {
                ContrastItemViewModels.ForEach(item => item.IsEnable = false);
                // Gray8 or RGB sources are shown as they are, and with several Gray8 channels only
                // the first appears.
                return bmps[0];
            }
        }

        /// <summary>
        /// Rebuilds the display from the cached channel bitmaps using the current slider limits,
        /// without recalculating them.
        /// </summary>
        public void ContrastChange()
        {
            OriginalImage = GetMergedContrastedBitmapSource(TmpOriginalImages, false);
        }

        /// <summary>
        /// Converts the annotation's source images into 32-bit float YImages for the preview: one
        /// per channel for all-Gray8 or all-Gray16 sets, and three (R, G, B) for a single Rgb24
        /// image. Any other combination throws. The caller owns the returned images and must
        /// dispose them.
        /// </summary>
        public List<YImage> GetYImage(Annotation annotation)
        {
            var tmpImgPaths = GetSourcePaths(annotation);
            var bmps = TrainImageUtil.GetWritableBitmap(tmpImgPaths);
            List<YImage> imgs = new List<YImage>();
            if (bmps.All(img => img.Format == PixelFormats.Gray8))
            {
                foreach (var item in bmps)
                {
                    var img = new YImage(ImageType.F32, item.PixelWidth, item.PixelHeight);
                    unsafe
                    {
                        byte* pTarget0 = (byte*)item.BackBuffer.ToPointer();
                        int ch0 = item.BackBufferStride;
                        byte* pTarget1 = (byte*)img.ImageData.ToPointer();
                        int ch1 = img.Stride;
                        // Copies row by row with each buffer's own stride, since bitmap rows may
                        // be padded; each byte widens to a float with the same value.
                        for (int tmpY = 0; tmpY < item.PixelHeight; tmpY++)
                        {
                            byte* pRow0 = pTarget0 + tmpY * ch0;
                            float* pRow1 = (float*)(pTarget1 + tmpY * ch1);
                            for (int tmpX = 0; tmpX < item.PixelWidth; tmpX++)
                            {
                                pRow1[tmpX] = pRow0[tmpX];
                            }
                        }
                    }
                    imgs.Add(img);
                }
            }
            else if (bmps.All(img => img.Format == PixelFormats.Gray16))
            {
                foreach (var item in bmps)
                {
                    var img = new YImage(ImageType.F32, item.PixelWidth, item.PixelHeight);
                    unsafe
                    {
                        byte* pTarget0 = (byte*)item.BackBuffer.ToPointer();
                        int ch0 = item.BackBufferStride;
                        byte* pTarget1 = (byte*)img.ImageData.ToPointer();
                        int ch1 = img.Stride;
                        // Same copy, but each source row is read as 16-bit values, so a pixel of
                        // 4095 becomes 4095.0f.
                        for (int tmpY = 0; tmpY < item.PixelHeight; tmpY++)
                        {
                            ushort* pRow0 = (ushort*)(pTarget0 + tmpY * ch0);
                            float* pRow1 = (float*)(pTarget1 + tmpY * ch1);
                            for (int tmpX = 0; tmpX < item.PixelWidth; tmpX++)
                            {
                                pRow1[tmpX] = pRow0[tmpX];
                            }
                        }
                    }
                    imgs.Add(img);
                }
            }
            else if (bmps.Count == 1 && bmps[0].Format == PixelFormats.Rgb24)
            {
                var bmp = bmps[0];
                YImage imgR = new YImage(ImageType.F32, bmp.PixelWidth, bmp.PixelHeight);
                YImage imgG = new YImage(ImageType.F32, bmp.PixelWidth, bmp.PixelHeight);
                YImage imgB = new YImage(ImageType.F32, bmp.PixelWidth, bmp.PixelHeight);
                unsafe
                {
                    byte* pTarget0 = (byte*)bmp.BackBuffer.ToPointer();
                    int ch0 = bmp.BackBufferStride;
                    byte* pTarget1 = (byte*)imgR.ImageData.ToPointer();
                    int ch1 = imgR.Stride;
                    byte* pTarget2 = (byte*)imgG.ImageData.ToPointer();
                    int ch2 = imgG.Stride;
                    byte* pTarget3 = (byte*)imgB.ImageData.ToPointer();
                    int ch3 = imgB.Stride;
                    for (int tmpY = 0; tmpY < bmp.PixelHeight; tmpY++)
                    {
                        byte* pRow0 = pTarget0 + tmpY * ch0;
                        float* pRow1 = (float*)(pTarget1 + tmpY * ch1);
                        float* pRow2 = (float*)(pTarget2 + tmpY * ch2);
                        float* pRow3 = (float*)(pTarget3 + tmpY * ch3);
                        // Splits the interleaved RGB bytes into three planes; pixel x reads bytes
                        // x*3, x*3+1 and x*3+2.
                        for (int tmpX = 0; tmpX < bmp.PixelWidth; tmpX++)
                        {
                            pRow1[tmpX] = pRow0[tmpX * 3 + 0];
                            pRow2[tmpX] = pRow0[tmpX * 3 + 1];
                            pRow3[tmpX] = pRow0[tmpX * 3 + 2];
                        }
                    }
                }
                imgs.Add(imgR);
                imgs.Add(imgG);
                imgs.Add(imgB);
            }
            else
            {
                throw new Exception("Image Read Exception");
            }
            return imgs;
        }

        /// <summary>
        /// Opens the ROI dialog over the current display image. On OK, a rectangle at (0, 0) whose
        /// size equals the dialog's XMax and YMax clears the ROI fields to null; any other
        /// rectangle is stored as whole pixels. The annotation is then saved to the current file
        /// and ImageChange redraws.
        /// </summary>
        public void SetROI()
        {
            var viewModel = new SetROIOnTrainImageViewModel(OriginalImage, CurrentAnnotation.GetROI());

            var dialog = new SetROIOnTrainImageWindow()
            {
                DataContext = viewModel,
                Owner = GetTargetWindow(this),
            };

            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var roi = viewModel.GetROI();
                if ((int)roi.Width == viewModel.XMax && (int)roi.Height == viewModel.YMax && (int)roi.X == 0 && (int)roi.Y == 0)
                {
                    CurrentAnnotation.RoiX = null;
                    CurrentAnnotation.RoiY = null;
                    CurrentAnnotation.RoiWidth = null;
                    CurrentAnnotation.RoiHeight = null;
                }
                else
                {
                    CurrentAnnotation.RoiX = (int)roi.X;
                    CurrentAnnotation.RoiY = (int)roi.Y;
                    CurrentAnnotation.RoiWidth = (int)roi.Width;
                    CurrentAnnotation.RoiHeight = (int)roi.Height;
                }

                CurrentAnnotation.Save(FileInfos[FileInfoIndex].FullName, true);
                ImageChange();
            }
        }

        /// <summary>
        /// Asks the user for a source and a target object setting. On OK it calls the single-image
        /// or the sequence variant of the abstract color replacement, chosen by isSequence.
        /// </summary>
        public void ShowChangeOneColorWindow(Window window, bool isSequence)
        {
            var changeOneColorWindow = new ChangeOneColorWindow();
            var changeOneColorWindow_ViewModel = new ChangeOneColorWindowViewModel(ObjectNameSettingViewModels);
            changeOneColorWindow.DataContext = changeOneColorWindow_ViewModel;
            changeOneColorWindow.Owner = window;
            var result = changeOneColorWindow.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var before = changeOneColorWindow_ViewModel.SelectedObjectNameSettingViewModel1;
                var after = changeOneColorWindow_ViewModel.SelectedObjectNameSettingViewModel2;
                if (isSequence == false)
                {
                    ChangeOneColorToOneColor(before, after);
                }
                else
                {
                    ChangeOneColorToOneColorSequence(before, after);
                }
            }
        }

        /// <summary>
        /// Applies a new average object pixel size to every listed annotation file, loading each
        /// from disk and saving it. CurrentAnnotation is updated last so the in-memory copy matches
        /// without a reload. Cancelling changes nothing.
        /// </summary>
        public void EditObjectSize()
        {
            var editObjectWindow = new EditObjectSizeWindow();
            editObjectWindow.NumericUpDown1.Value = (int)CurrentAnnotation.AverageObjectPixelSize;
            var result = editObjectWindow.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var size = (int)editObjectWindow.NumericUpDown1.Value;

                for (int i = 0; i < FileInfos.Count; i++)
                {
                    var targetAnnotation = GetAnnotation(FileInfos[i]);
                    targetAnnotation.AverageObjectPixelSize = size;
                    targetAnnotation.Save(FileInfos[i].FullName, true);
                }
                CurrentAnnotation.AverageObjectPixelSize = size;
            }
        }

        /// <summary>
        /// Shared launcher for training. When resultPath is given, it is created if needed and a
        /// new subfolder named after the current time in yyyyMMdd'T'HHmmss form is made, so each
        /// run writes separately. The train dialog edits the parameter; on OK the training provider
        /// starts and a monitor runs with action_importParameter as its callback.
        /// </summary>
        public static void OpenTrainWindowBase(bool isSegmentation, bool isGate, bool isSSD, bool isDebug,
            PythonSetting pythonSetting, DeepLearningEngineSetting engineSetting, string datasetPath, string resultPath,
            Action<Window, string> action_importParameter, Window owner)
        {
            if (resultPath != null)
            {
                if (!System.IO.Directory.Exists(resultPath))
                {
                    System.IO.Directory.CreateDirectory(resultPath);
                }
                resultPath = Path.Combine(resultPath, DateTime.Now.ToString("yyyyMMdd'T'HHmmss"));
                System.IO.Directory.CreateDirectory(resultPath);
            }

            // The parameter is built with the dataset path and "best", and its result folder is
            // only overwritten when a timestamped folder was created above.
            var parameter = new DeepLearningTrainParameter(pythonSetting, engineSetting, datasetPath, null, "best");
            if (resultPath != null)
            {
                parameter.ResultFolder = resultPath;
            }
            TrainWindow window = new TrainWindow();
            TrainWindowViewModel viewModel = new TrainWindowViewModel(parameter, isGate, isSSD, isSegmentation, isFolderGate: false, isEasyToolMode: true, isDebug: isDebug);
            window.Owner = owner;
            window.DataContext = viewModel;
            var dialogResult = window.ShowDialog();

            //学習ウインドウをOKを押して終了していれば学習プログラムを起動して監視ウインドウに映る
            if (dialogResult.Value)
            {
                var provider = new DeepLearningTrainProvider();
                provider.StartTrain(parameter.FileSuffix, parameter);
                var manager = new TrainMonitorManager(action_importParameter, provider, owner);
                manager.Run();
            }
        }

        /// <summary>
        /// Trains on the annotated data in ParentFolder, writes results under its "result"
        /// subfolder, and passes ImportParameter as the monitor's callback.
        /// </summary>
        public void OpenTrainWindow(bool isSegmentation, bool isGate, bool isSSD, bool isDebug)
        {
            //アノテーションに入ってるデータを訓練データとして使用する
            var parentFolder = this.ParentFolder;
            var resultPath = Path.Combine(parentFolder, "result");
            OpenTrainWindowBase(isSegmentation, isGate, isSSD, isDebug, PythonSetting, DeepLearningEngineSetting, ParentFolder, resultPath, ImportParameter, GetTargetWindow(this));
        }

        /// <summary>
        /// Loads a deep learning parameter file, asking for one when filePath is null and returning
        /// quietly if the dialog is cancelled. The file is checked against the structure mapped
        /// from MethodName; if it is invalid, an error is shown and DeepParameter is left as it
        /// was. On success the binary and header fields are copied in and the preview engine is
        /// initialized, which enables the preview commands.
        /// </summary>
        private void ImportParameter(Window owner, string filePath = null)
        {
            if (filePath is null)
            {
                var filterFilePath = WindowUtil.OpenFileSelectDialog("Select deep learning parameter file", "Deep Learning Parameter|*.dlp", FolderUtil.DeepLearningParameter, null);
                if (filterFilePath is null)
                {
                    return;
                }
                filePath = filterFilePath;
            }
            var structure = DeepParameter.MethodNameToStructureNameDeepParameterDic[this.MethodName];
            DeepParameterBinary.HeaderInformation header;
            if (DeepParameterBinary.ValidationParameter(filePath, structure, out header) is false)
            {
                MessageBox.Show(GetTargetWindow(this), "It is a parameter file of an invalid format.",
                                "DeepLearning Train Tool",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            DeepParameter.DeepParameterBinary = DeepParameterBinary.GetDeepParameterBinary(filePath);
            DeepParameter.StructVersion = header.StructureVersion.ToString();
            DeepParameter.StructureType = header.StructureType;
            DeepParameter.OutputChannel = header.OutputChannel;
            deepLearningPreviewManager.Initialize(PythonSetting, DeepLearningEngineSetting, deepParamter);
        }

        /// <summary>
        /// アノテーションファイルを読み込んでプレビュー画像を生成する
        /// </summary>
        public void Preview_Excute()
        {
            // Previews only the file at the current index and shows the result as AnswerImage.
            Preview_Excute_Base(new List<FileInfo>() { FileInfos[FileInfoIndex] });
        }

        /// <summary>
        /// Asks for an input folder (default ParentFolder) and an output folder (default
        /// result_preview, created in advance). It checks that both exist, along with the input's
        /// annotation subfolder, and that every file in that subfolder has the ".xml" extension.
        /// Results go into a new timestamp-named subfolder of the output.
        /// </summary>
        public void Preview_Excute_Sequence()
        {
            var setFolderWindow = new SetInputOutputDirectoryWindow();
            setFolderWindow.tb1.Text = ParentFolder;
            var resultFolder = System.IO.Path.Combine(ParentFolder, preview_foloder_name);
            if (!Directory.Exists(resultFolder))
            {
                Directory.CreateDirectory(resultFolder);
            }
            setFolderWindow.tb2.Text = resultFolder;
            var result = setFolderWindow.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var inputPath = setFolderWindow.tb1.Text;
                var inputFilePath = Path.Combine(inputPath, annotation_foloder_name);
                var outputPath = setFolderWindow.tb2.Text;
                if (Directory.Exists(inputPath) == false)
                {
                    MessageBox.Show(inputPath + " folder doesn't exist");
                    return;
                }
                if (Directory.Exists(inputFilePath) == false)
                {
                    MessageBox.Show(inputFilePath + " folder doesn't exist");
                    return;
                }
                if (Directory.Exists(outputPath) == false)
                {
                    MessageBox.Show(outputPath + " folder doesn't exist");
                    return;
                }
                var di = new DirectoryInfo(inputFilePath);
                var fileInfos = di.GetFiles();
                if (fileInfos.All(f => f.Extension == ".xml") == false)
                {
                    MessageBox.Show(inputFilePath + " has any files other than xml formatted");
                    return;
                }
                string outputfolder = DateTime.Now.ToString("yyyyMMdd'T'HHmmss");
                outputfolder = Path.Combine(outputPath, outputfolder);
                Directory.CreateDirectory(outputfolder);
                Preview_Excute_Base(fileInfos.ToList(), true, outputfolder);
            }
        }

        /// <summary>
        /// Runs the preview loop inside a progress dialog. Each file is loaded, converted by
        /// GetYImage and passed to Preview, and the float images are disposed straight away.
        /// Results are either set as AnswerImage or, in sequence mode, blended over the
        /// contrast-merged source and saved as JPEG. UI work goes through Dispatcher.Invoke, and
        /// the bitmaps are frozen first so they can be used on the UI thread.
        /// </summary>
        private void Preview_Excute_Base(List<FileInfo> fileInfos, bool isSequenceSave = false, string outputfolder = "")
        {
            var progressWindow = new WaitProgressWindow(true, false)
            {
                Owner = GetTargetWindow(this),
                Title = "Preview",
                Width = 250
            };
            // The function returns null on success and the exception message on failure; the first
            // error stops the remaining files.
            Func<object> func = new Func<object>(() =>
            {
                List<YImage> yImages = null;

                try
                {
                    int count = 0;
                    foreach (var info in fileInfos)
                    {
                        var annotation = GetAnnotation(info);
                        yImages = GetYImage(annotation);
                        var img = Preview(yImages, annotation);
                        img.Freeze();

                        foreach (var item in yImages)
                        {
                            item.Dispose();
                        }
                        // Clearing after disposal means the finally block only disposes images
                        // left from an iteration that threw.
                        yImages.Clear();

                        if (isSequenceSave == false)
                        {
                            Application.Current.Dispatcher.Invoke(() => AnswerImage = img);
                        }
                        else
                        {
                            var bmps = TrainImageUtil.GetWritableBitmap(GetSourcePaths(annotation));
                            var original = (WriteableBitmap)GetMergedContrastedBitmapSource(bmps);
                            original.Freeze();
                            // The extension is stripped from the name, so "a.xml" becomes "a.jpg"
                            // in the output folder.
                            var outputFile = Path.Combine(outputfolder, info.Name.Replace(info.Extension, "") + ".jpg");
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                TrainImageUtil.SaveMergeImage(outputFile, original, img, AnswerImageOpacity);
                            });
                        }

                        count++;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Percentage of files done; for example, 3 of 4 gives (3.0 / 4) * 100
                            // = 75.
                            progressWindow.Percentage = (int)(((count * 1.0) / fileInfos.Count()) * 100);
                        });
                    }
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                finally
                {
                    if (yImages != null)
                    {
                        foreach (var item in yImages)
                        {
                            item.Dispose();
                        }
                    }
                }

                return null;
            });

            object result = progressWindow.ShowDialog(func);

            // A string result carries the error message from the loop and is shown in a message
            // box; null means success.
            if (result is string message)
            {
                MessageBox.Show(GetTargetWindow(this), message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        ICommand setROICommand;

        /// <summary>
        /// Created on first access and cached; it can always execute.
        /// </summary>
        public ICommand SetROICommand
        {
            get
            {
                if (setROICommand == null)
                {
                    setROICommand = new RelayCommand(() =>
                    {
                        this.SetROI();
                    },
                    () => { return true; });
                }
                return setROICommand;
            }
        }

        ICommand importCommand;

        /// <summary>
        /// Created on first access; it opens the file picker because no path is passed to
        /// ImportParameter.
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                if (importCommand is null)
                {
                    importCommand = new RelayCommand(() =>
                    {
                        ImportParameter(GetTargetWindow(this));
                    },
                    () => { return true; });
                }
                return importCommand;
            }
        }

        ICommand previewCommand;

        /// <summary>
        /// Enabled only after a parameter binary has been imported.
        /// </summary>
        public ICommand PreviewCommand
        {
            get
            {
                if (previewCommand is null)
                {
                    previewCommand = new RelayCommand(() =>
                    {
                        Preview_Excute();
                    },
                    () => { return DeepParameter.DeepParameterBinary != null; });
                }
                return previewCommand;
            }
        }

        ICommand previewSequenceCommand;

        /// <summary>
        /// Like PreviewCommand, enabled only once DeepParameterBinary has been set by an import.
        /// </summary>
        public ICommand PreviewSequenceCommand
        {
            get
            {
                if (previewSequenceCommand is null)
                {
                    previewSequenceCommand = new RelayCommand(() =>
                    {
                        Preview_Excute_Sequence();
                    },
                    () => { return DeepParameter.DeepParameterBinary != null; });
                }
                return previewSequenceCommand;
            }
        }

        /// <summary>
        /// Releases only the preview engine; the cached bitmaps and settings are not disposed here.
        /// </summary>
        public void Dispose()
        {
            deepLearningPreviewManager.DisposeDeepImageEngine();
        }
    }
}
