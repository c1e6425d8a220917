/*
 * Manages one deep-learning training dataset on disk: a folder holding source images, annotations,
 * samples and, depending on the mode, label, segmentation and weightmap images, plus a
 * TrainSetting.xml describing them. Initialize must run first; it stores the measurement context
 * and the image-fetch delegate and creates an AnnotationFileManager that keeps the per-field
 * annotations for the public methods. The Add* methods fetch channel images through that delegate,
 * write them as TIFF or PNG under the output folder, and store paths relative to that folder in
 * the matching annotation. The Get* methods read those annotations back to build overlay bitmaps,
 * sample lists and binary blobs. ExportData and the CopySegmentationData* methods copy the whole
 * dataset into new timestamped folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class TrainSettingManager : IDisposable
    {
        public static readonly string Image_Folder_Name = "src";
        public static readonly string Sample_Folder_Name = "sample";
        public static readonly string Annotation_Folder_Name = "annotation";
        public static readonly string Segmentation_Folder_Name = "segmentation";
        public static readonly string Label_Folder_Name = "label";
        public static readonly string Weightmap_Folder_Name = "weightmap";
        /// <summary>
        /// Owns every Annotation keyed by block, well, row, column, field, time and z index; almost
        /// every public method here delegates to it or edits the Annotation it returns.
        /// </summary>
        private AnnotationFileManager annotationFileListManager;
        private string pfAnalysisFolder;
        private string analysisFolder;
        private string folderSuffix;
        private string pfTrainFolder;
        private string userName;
        private AnalysisProtocol analysisProtocol;
        private MeasurementBlock block;
        private MeasurementMetaData metaData;
        private ExMeasurementMetaData exMetaData;
        private RegionDB regionDB;
        /// <summary>
        /// Image source supplied by the caller, called with column, row, field index, time index, z
        /// index and the channels to load; the result is keyed by channel number, which GetRGBImage
        /// matches against VirtualCh.Number.
        /// </summary>
        private Func<int, int, int, int, int, ChannelSetting, Dictionary<int, ImageData>> GetImage;
        private TrainSetting trainSetting;
        /// <summary>
        /// Object size in micrometres used by AddTrainImage in Detection mode when the caller gives
        /// no size.
        /// </summary>
        private decimal default_size_um = 20;
        /// <summary>
        /// Number of decimal places kept when sizes are converted to micrometres.
        /// </summary>
        private int size_DecimalPlaces = 1;
        /// <summary>
        /// Starts with an empty handler so Invoke can be called without a null check even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<double> ProgressChanged = (double progress) => { };

        private DeepLearningTrainModeType deepLearningTrainMode = DeepLearningTrainModeType.Segmentation;
        public TrainSetting TrainSetting
        {
            get { return trainSetting; }
        }
        public DeepLearningTrainModeType DeepLearningTrainMode
        {
            get { return deepLearningTrainMode; }
            set { deepLearningTrainMode = value; }
        }

        private string targetNode;

        public string TargetNode
        {
            get { return targetNode; }
            set { targetNode = value; }
        }

        private string outputFolder;
        public string OutputFolder
        {
            get { return outputFolder; }
        }
        public string OutputFolderSuffix
        {
            get { return GetFolderSuffix(); }
        }
        private string ImageFolder
        {
            get { return Path.Combine(OutputFolder, Image_Folder_Name); }
        }
        private string AnnotationFolder
        {
            get { return Path.Combine(OutputFolder, Annotation_Folder_Name); }
        }
        private string LabelFolder
        {
            get { return Path.Combine(OutputFolder, Label_Folder_Name); }
        }
        private string WeightmapFolder
        {
            get { return Path.Combine(OutputFolder, Weightmap_Folder_Name); }
        }
        public string SampleFolder
        {
            get { return Path.Combine(OutputFolder, Sample_Folder_Name); }
        }
        public bool HasWeightmap
        {
            get { return trainSetting.HasWeightmap; }
        }
        /// <summary>
        /// True once at least one annotation file has been registered in the setting.
        /// </summary>
        public bool HasTrainningData
        {
            get { return trainSetting.AnnotationFileList.Count > 0; }
        }
        public TrainSetting Source
        {
            get { return trainSetting; }
        }
        /// <summary>
        /// Stores the whole context, chooses the output folder and subscribes to the annotation
        /// manager's progress. A null outputFolder gives a fresh
        /// "&lt;mode&gt;_&lt;timestamp&gt;_&lt;suffix&gt;" path under pfTrainFolder; otherwise the
        /// given folder is reused as is.
        /// </summary>
        public void Initialize(TrainSetting trainSetting, AnalysisProtocol analysisProtocol,
            string pfAnalysisFolder,
            string analysisFolder, string pfTrainFolder, string userName,
            MeasurementBlock block, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData,
            RegionDB regionDB, Func<int, int, int, int, int, ChannelSetting, Dictionary<int, ImageData>> getImage,
            DeepLearningTrainModeType trainMode, string targetNode, string outputFolder, string folderSufix, Dispatcher dispatcher = null)
        {
            this.trainSetting = trainSetting;
            this.analysisProtocol = analysisProtocol;
            this.pfAnalysisFolder = pfAnalysisFolder;
            this.analysisFolder = analysisFolder;
            folderSuffix = folderSufix;
            this.pfTrainFolder = pfTrainFolder;
            this.userName = userName;
            this.block = block;
            this.metaData = metaData;
            this.exMetaData = exMetaData;
            this.regionDB = regionDB;
            this.GetImage = getImage;
            this.deepLearningTrainMode = trainMode;
            this.TargetNode = targetNode;

            // CreateTrainFoder combines with pfTrainFolder, and Path.Combine throws on a null
            // part, so callers using the short overload, which passes a null pfTrainFolder, must
            // give an outputFolder.
            if (outputFolder == null)
            {
                this.outputFolder = CreateTrainFoder(folderSuffix);
            }
            else
            {
                this.outputFolder = outputFolder;
            }

            // The manager is given OutputFolder, so the output folder must be chosen before this
            // point.
            annotationFileListManager = new AnnotationFileManager();
            annotationFileListManager.Intialize(trainSetting, OutputFolder, dispatcher);

            annotationFileListManager.ProgressChanged += AnnotationFileListManager_ProgressChanged;


            // Only the folders every mode needs are created here; label, segmentation and
            // weightmap folders are created on demand by the methods that write into them.
            Directory.CreateDirectory(OutputFolder);
            Directory.CreateDirectory(ImageFolder);
            Directory.CreateDirectory(AnnotationFolder);
            Directory.CreateDirectory(SampleFolder);
        }
        /// <summary>
        /// Leaves the protocol, region database, measurement block and image delegate null, so only
        /// methods that work on stored files (saving, reading annotations, export, box overlays)
        /// can be used after this overload.
        /// </summary>
        public void Initialize(TrainSetting trainSetting, DeepLearningTrainModeType trainMode, string targetNode, string outputFolder, string folderSufix)
        {
            Initialize(trainSetting, null, null, null, null, null, null, null, null, null, null, trainMode, targetNode, outputFolder, folderSufix, null);
        }

        public void SaveTrainSetting()
        {
            trainSetting.Save(System.IO.Path.Combine(OutputFolder, "TrainSetting.xml"), userName);
        }
        /// <summary>
        /// Updates the label list in both the setting and the annotation manager before writing the
        /// file, so saved annotations and TrainSetting.xml agree on the labels.
        /// </summary>
        public void SaveTrainSetting(TrainLabelList trainLabelList)
        {
            trainSetting.TrainLabelList = trainLabelList;
            annotationFileListManager.SetTrainLabeList(trainLabelList);
            trainSetting.Save(System.IO.Path.Combine(OutputFolder, "TrainSetting.xml"), userName);
        }


        private void AnnotationFileListManager_ProgressChanged(double obj)
        {
            ProgressChanged.Invoke(obj);
        }
        /// <summary>
        /// Registers a new annotation for one field and writes one uncompressed TIFF per training
        /// channel into the src folder. When the field already has an annotation nothing is written
        /// and saveTrainSetting is not invoked either.
        /// </summary>
        public void AddTrainImage(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int maxZIndex, Action saveTrainSetting = null, decimal? size_um = null)
        {
            if (annotationFileListManager.HasAnnotationFile(blockID, wellID, row, colmun, f_index, t_index, maxZIndex))
            {
                // ReLabel でLoadする場合は、以下がTrueになる          
                return;
            }
            annotationFileListManager.AppendAnnoation(blockID, wellID, row, colmun, wellName, f_index, t_index, maxZIndex);
            {
                // A clone of the protocol's channel setting is emptied and refilled with one
                // channel per pass, so each GetImage call returns just that channel while keeping
                // the rest of the protocol's settings.
                ChannelSetting newChannelSetting = analysisProtocol.ChannelSetting.Clone() as ChannelSetting;
                newChannelSetting.Clear();
                foreach (TrainChannel trainChannel in trainSetting.TrainChannelList)
                {
                    string imagePath = null;
                    int w = 0;
                    int h = 0;

                    newChannelSetting.Add(trainChannel.Channel);
                    // Cleared right after the call so the next pass again holds a single channel.
                    Dictionary<int, ImageData> old_img = this.GetImage(colmun, row, f_index, t_index, maxZIndex, newChannelSetting);
                    newChannelSetting.Clear();
                    // When no image comes back the source entry is still added, with a null path
                    // and a size of 0 by 0.
                    if (old_img.Count > 0)
                    {
                        // The channel is part of the file name, so each channel of one field gets
                        // its own file.
                        string imageFileName = AnnotationFileManager.CreateImageSourceFileName(blockID, wellID, row, colmun, f_index, t_index, maxZIndex, trainChannel.Channel);
                        imageFileName += ".tif";
                        ImageWriter.WriteTIFF(Path.Combine(OutputFolder, Image_Folder_Name, imageFileName), old_img.Values.First().Data, System.Windows.Media.Imaging.TiffCompressOption.None);
                        // Only the relative path is stored, which is why ExportData and the copy
                        // methods can move the folder and rebase paths.
                        imagePath = Path.Combine(Image_Folder_Name, imageFileName);
                        var img = old_img.Values.First().Data;
                        w = img.Width;
                        h = img.Height;
                        MeasurementDataAccesor.DisposeImageDic(old_img);
                    }
                    // Width and height are set on every pass, so the last channel decides the
                    // stored pixel size.
                    var annotation = annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, maxZIndex);
                    annotation.TrainImageSourceList.Add(new TrainImageSource() { Path = imagePath, Type = TrainImageSourceType.Color });
                    annotation.PixelWidth = w;
                    annotation.PixelHeight = h;
                    // Only Detection mode stores an object size; example, the 20 µm default with a
                    // pixel size of 0.5 µm gives 40 pixels through Convert_um_pixel.
                    if (deepLearningTrainMode == DeepLearningTrainModeType.Detection)
                    {
                        annotation.AverageObjectPixelSize = Convert_um_pixel((size_um == null ?
                            default_size_um : size_um.Value));

                    }
                }
            }
            // Runs only after a new annotation and its images have been created.
            saveTrainSetting?.Invoke();
        }
        /// <summary>
        /// Builds a merged colour preview of one field. All training channels are fetched in one
        /// call, then each channel in viewChSettingList that is present and visible adds one image
        /// and one display parameter, keeping both lists index-aligned for MergeImage.
        /// </summary>
        public BitmapSource GetRGBImage(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int maxZIndex, List<Tuple<AnalysisChannel, ChannelViewSetting>> viewChSettingList)
        {
            ChannelSetting newChannelSetting = analysisProtocol.ChannelSetting.Clone() as ChannelSetting;
            newChannelSetting.Clear();

            foreach (TrainChannel trainChannel in trainSetting.TrainChannelList)
            {
                newChannelSetting.Add(trainChannel.Channel);
            }

            // The returned dictionary is disposed after merging, so the merged bitmap must not
            // depend on the source buffers afterwards.
            Dictionary<int, ImageData> old_img = this.GetImage(colmun, row, f_index, t_index, maxZIndex, newChannelSetting);
            List<IImage> imgList = new List<IImage>();
            List<IScreenImageParameter> imagePara = new List<IScreenImageParameter>();
            foreach (Tuple<AnalysisChannel, ChannelViewSetting> vChSetting in viewChSettingList)
            {
                if (old_img.ContainsKey(vChSetting.Item1.VirtualCh.Number) && vChSetting.Item2.IsVisible)
                {
                    // Gamma is forced to 1 when the channel view uses automatic contrast, so
                    // GammaValue matters only in manual mode.
                    imagePara.Add(new ScreenImageParameter()
                    {
                        MinContrast = vChSetting.Item2.MinContrast,
                        MaxContrast = vChSetting.Item2.MaxContrast,
                        Gamma = vChSetting.Item2.IsAuto ? 1 : vChSetting.Item2.GammaValue,
                        Color = vChSetting.Item2.Color,
                        Mode = (int)vChSetting.Item2.ViewMode
                    });
                    imgList.Add(old_img[vChSetting.Item1.VirtualCh.Number].Data);
                }
            }
            // MergeImage receives null by reference and supplies the bitmap it creates, which is
            // returned.
            WriteableBitmap output = null;
            ScreenImageManager.MergeImage(ref output, imgList, imagePara);
            MeasurementDataAccesor.DisposeImageDic(old_img);
            return output;
        }
        /// <summary>
        /// Renders the label image of the TargetNode link tree for one field, once per annotation,
        /// and records its relative path.
        /// </summary>
        public void AddLabelImage(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int z_index)
        {

            Annotation annotation = annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, z_index);
            // A non-null LabelPath means the label image was already written, so repeat calls
            // leave the existing file alone.
            if (annotation.LabelPath == null)
            {
                Dictionary<string, LinkTrees> linkTreeDic = regionDB.GetLinkTrees(colmun, row, f_index, t_index, z_index);
                Dictionary<string, YRegions> yregionDic = regionDB.GetYRegions(colmun, row, f_index, t_index, z_index);
                // Single throws when no link setting, or more than one, has the name TargetNode,
                // so TargetNode must name exactly one entry of the protocol.
                ObjectLinkSetting targetNodeSetting = analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Single(item => item.Name == TargetNode);
                int width = annotation.PixelWidth;
                int height = annotation.PixelHeight;
                List<LinkNodeInfo> upperLinkNodes = new List<LinkNodeInfo>();

                LinkTrees linkTree = linkTreeDic[TargetNode];
                // The root link node comes first, followed by every sub-link node of the same
                // setting; all of them are painted into the label image.
                LinkNodeInfo targetNode = linkTree.LinkNodeInfoOfLink[targetNodeSetting.RootLinkSetting.Name];
                upperLinkNodes.Add(targetNode);
                foreach (SubLinkSetting targetNodeSubLinkSetting in targetNodeSetting.SubLinkSettingList)
                {
                    LinkNodeInfo targetSubNode = linkTree.LinkNodeInfoOfLink[targetNodeSubLinkSetting.Name];
                    upperLinkNodes.Add(targetSubNode);
                }
                // The 16-bit label image uses the annotation's pixel size, so AddTrainImage must
                // have set PixelWidth and PixelHeight first.
                YImage labelImage = new YImage(Welbetor.LS.PFAnalysis.Image.ImageType.U16, width, height);
                linkTree.ToLabelImagePointer(upperLinkNodes, labelImage.ImageData, width, height, labelImage.Stride, yregionDic.Values, isPaintLink: true,
                   morphCount: 5, dilationCount: 1, erosionCount: 1, ignoreTouchingRegion: true);
                string labelFileName = AnnotationFileManager.CreateLabelSourceFileName(blockID, wellID, row, colmun, f_index, t_index, z_index);

                string path = Path.Combine(LabelFolder, labelFileName);
                if (!Directory.Exists(LabelFolder)) Directory.CreateDirectory(LabelFolder);
                ImageWriter.WriteTIFF(path, labelImage, TiffCompressOption.None);
                // Stored relative to the output folder, like every other annotation path.
                annotation.LabelPath = Path.Combine(Label_Folder_Name, labelFileName);
            }

        }
        /// <summary>
        /// Adds one object record to an annotation. The stored ObjectID is objectID plus one, and
        /// the bounds are inclusive, so a rectangle at X 10 with width 5 gives MinX 10 and MaxX 14.
        /// </summary>
        public void AddCellToAnnotation(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int maxZIndex, Int32Rect maxRect, long featureID, int objectID, int label)
        {
            annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, maxZIndex).TrainObjectInfoList.Add(new TrainObjectInfo()
            {
                ID = featureID,
                ObjectID = objectID + 1,
                Label = label,
                MinX = maxRect.X,
                MinY = maxRect.Y,
                MaxX = maxRect.X + maxRect.Width - 1,
                MaxY = maxRect.Y + maxRect.Height - 1
            });
        }
        /// <summary>
        /// Order matters: the training image must exist before the label image, which reads its
        /// pixel size, and the object record is added before the annotation is saved; the label
        /// passed on is one lower than the caller's.
        /// </summary>
        public void AddSingleCellToAnnotationForGate(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int z_index,
            Int32Rect maxRect, long featureID, int objectID, int label, Action saveTrainSetting)
        {
            AddTrainImage(blockID, wellID, row, colmun, wellName, t_index, f_index, z_index, saveTrainSetting);
            AddLabelImage(blockID, wellID, row, colmun, wellName, t_index, f_index, z_index);
            AddCellToAnnotation(blockID, wellID, row, colmun, wellName, t_index, f_index, z_index, maxRect, featureID, objectID, label - 1);
            SaveAnnotation(blockID, wellID, row, colmun, t_index, f_index, z_index);
        }
        /// <summary>
        /// Adds one box per rectangle, all with the caller's label minus one, and returns the IDs
        /// it assigned so the caller can save samples under them.
        /// </summary>
        public List<long> AddSingleCellToAnnotationForSSD(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int z_index,
            List<Int32Rect> rects, int label, bool isImportRegion, Action saveTrainSetting)
        {
            AddTrainImage(blockID, wellID, row, colmun, wellName, t_index, f_index, z_index, saveTrainSetting);

            List<long> ids = new List<long>();
            Annotation annotation = annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, z_index);
            // When importing regions the existing boxes are dropped, so the annotation ends up
            // holding only the rectangles passed in.
            if (isImportRegion)
            {
                annotation.TrainObjectInfoList.Clear();
            }
            // IDs run consecutively from the manager's next free ID; example, next ID 100 with
            // three rectangles gives 100, 101 and 102.
            long nextID = annotationFileListManager.GetNextID();
            for (int i = 0; i < rects.Count; i++)
            {
                Int32Rect rect = rects[i];
                annotation.TrainObjectInfoList.Add(new TrainObjectInfo()
                {
                    ID = nextID + i,
                    Label = label - 1,
                    MinX = rect.X,
                    MinY = rect.Y,
                    MaxX = rect.X + rect.Width - 1,
                    MaxY = rect.Y + rect.Height - 1
                });
                ids.Add(nextID + i);
            }
            SaveAnnotation(blockID, wellID, row, colmun, t_index, f_index, z_index);
            return ids;
        }
        /// <summary>
        /// Stores a painted segmentation for one field: ensure the training image exists, write the
        /// palette PNG, optionally derive a weightmap from it, then save the annotation.
        /// </summary>
        public void AddSegmentationImage(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int zIndex, WriteableBitmap bitmapSource, Action saveTrainSetting, decimal size_um)
        {
            // Must come first, since AddWeightmapImage reads the annotation's pixel size set here.
            AddTrainImage(blockID, wellID, row, colmun, wellName, t_index, f_index, zIndex, saveTrainSetting, size_um);
            SaveSegmentationImage(blockID, wellID, row, colmun, t_index, f_index, zIndex, bitmapSource);
            if (TrainSetting.HasWeightmap)
            {
                AddWeightmapImage(blockID, wellID, row, colmun, t_index, f_index, zIndex, bitmapSource);
            }
            SaveAnnotation(blockID, wellID, row, colmun, t_index, f_index, zIndex);
        }
        /// <summary>
        /// Writes the painted bitmap as a PNG under the segmentation folder using the VOC colour
        /// palette, overwriting an earlier file with the same name.
        /// </summary>
        private void SaveSegmentationImage(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int zIndex, WriteableBitmap bitmapSource)
        {
            Annotation annotation = annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, zIndex);
            string segmentationFileName = AnnotationFileManager.CreateSegmentationImageSourceFileName(blockID, wellID, row, colmun, f_index, t_index, zIndex);
            string oFolder = Path.Combine(outputFolder, Segmentation_Folder_Name);
            string path = Path.Combine(oFolder, segmentationFileName);
            if (!Directory.Exists(oFolder)) Directory.CreateDirectory(oFolder);
            annotation.SegmentationPath = Path.Combine(Segmentation_Folder_Name, segmentationFileName);
            // The pixel bytes are kept and only the palette is swapped, so the stored indices
            // become VOC colours.
            var pallete = new BitmapPalette(TrainImageUtil.GetVOCColorList());
            var change_bmp = ChangeBitmapPalette(bitmapSource, pallete);
            using (var fs = new System.IO.FileStream(path, System.IO.FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(change_bmp));
                encoder.Save(fs);
            }
        }
        /// <summary>
        /// Returns a new 8-bit indexed bitmap of the same size holding the source's raw pixel bytes
        /// under the given palette; each source byte is read as a palette index, so the source is
        /// expected to be one byte per pixel.
        /// </summary>
        private WriteableBitmap ChangeBitmapPalette(WriteableBitmap bmp, BitmapPalette palette)
        {
            WriteableBitmap output = new WriteableBitmap(bmp.PixelWidth, bmp.PixelHeight, 96, 96,
                                     PixelFormats.Indexed8,
                                     palette);

            int stride = output.BackBufferStride;
            IntPtr ptr = output.BackBuffer;

            int arraySize = output.PixelHeight * stride;

            // Int32Rect.Empty copies the whole source; the buffer size is the output's height
            // times its stride.
            bmp.CopyPixels(Int32Rect.Empty, ptr, arraySize, stride);

            // Marking the full area dirty makes WPF present the copied pixels.
            output.Lock();
            output.AddDirtyRect(new Int32Rect(0, 0, output.PixelWidth, output.PixelHeight));
            output.Unlock();
            return output;
        }
        /// <summary>
        /// Builds a 32-bit float weightmap from the segmentation bitmap, writes it as TIFF under
        /// the weightmap folder and records its relative path; the map starts at zero before the
        /// library fills it.
        /// </summary>
        private void AddWeightmapImage(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int z_index, WriteableBitmap segmentation)
        {
            Annotation annotation = annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, z_index);
            int width = annotation.PixelWidth;
            int height = annotation.PixelHeight;
            YImage weightMap = new YImage(Welbetor.LS.PFAnalysis.Image.ImageType.F32, width, height);
            weightMap.SetZero();
            TrainWeightmapLibrary.CreateWeightmapFromOneCellDisctance(segmentation, width, height, weightMap);
            string weightmapFileName = AnnotationFileManager.CreateWeightmapSourceFileName(blockID, wellID, row, colmun, f_index, t_index, z_index);

            string path = Path.Combine(WeightmapFolder, weightmapFileName);
            if (!Directory.Exists(WeightmapFolder)) Directory.CreateDirectory(WeightmapFolder);
            ImageWriter.WriteTIFF(path, weightMap, TiffCompressOption.None);
            weightMap.Dispose();
            annotation.WeightMapPath = Path.Combine(Weightmap_Folder_Name, weightmapFileName);
        }

        /// <summary>
        /// Returns the stored segmentation for display, with palette index 0 transparent so
        /// unpainted pixels show the image underneath. Without an annotation, rect is Rect.Empty
        /// and a blank bitmap of the requested size is returned.
        /// </summary>
        public WriteableBitmap GetSegmentationImage(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int zIndex, int pixelWidth, int pixelHeight, out Rect rect)
        {
            Annotation annotation = annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, zIndex);
            List<Color> colors = TrainImageUtil.GetVOCColorList();
            // Changes only the local copy of the VOC list, leaving the palette used for saved PNGs
            // untouched.
            colors[0] = Colors.Transparent;
            BitmapPalette pallete = new BitmapPalette(colors);

            // A new indexed bitmap starts at index 0 everywhere, which this palette shows as fully
            // transparent.
            if (annotation == null)
            {
                rect = Rect.Empty;
                WriteableBitmap image;
                image = new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Indexed8, pallete);
                image.Lock();
                image.AddDirtyRect(new Int32Rect(0, 0, pixelWidth, pixelHeight));
                image.Unlock();
                // 初期化結果を返却する
                return image;
            }

            // Note that pixelWidth and pixelHeight are not used on this path; the bitmap size
            // comes from the stored PNG.
            rect = annotation.GetROI();
            var fileName = System.IO.Path.Combine(OutputFolder, annotation.SegmentationPath);
            using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open))
            {
                var decoder = new PngBitmapDecoder(fs, BitmapCreateOptions.None, BitmapCacheOption.Default);
                var frame = decoder.Frames[0]; // Bitmapの取得
                var baseWB = new WriteableBitmap(decoder.Frames[0]); // WriteableBitmapの作成
                return ChangeBitmapPalette(baseWB, pallete);
            }
        }

        /// <summary>
        /// Draws every box of the field's annotation as a 4-pixel outline on a transparent 32-bit
        /// BGRA bitmap of the requested size; without an annotation the bitmap stays fully
        /// transparent and rect is Rect.Empty.
        /// </summary>
        public WriteableBitmap GetBoxImage(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int zIndex, int pixelWidth, int pixelHeight, Dictionary<int, Color> dic, out Rect rect)
        {
            Annotation annotation = annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, zIndex);
            WriteableBitmap image;
            // Bgra32 gives 4 bytes per pixel in the order blue, green, red, alpha, which is the
            // layout the pointer writes below follow.
            image = new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Bgra32, null);
            if (annotation == null)
            {
                rect = Rect.Empty;
                WriteInitRectangles(image);
            }
            else
            {
                rect = annotation.GetROI();
                WriteRectangles(image, annotation, dic, 4);
            }
            return image;
        }

        /// <summary>
        /// Sets every pixel to 0 in all four bytes, which is transparent black, inside a Lock and
        /// Unlock pair so the back buffer can be written.
        /// </summary>
        unsafe private static void WriteInitRectangles(WriteableBitmap writeableBitmap)
        {
            writeableBitmap.Lock();
            // バッファーのウィンドウに対する参照を取得
            int width = writeableBitmap.PixelWidth;
            int height = writeableBitmap.PixelHeight;
            int stride = writeableBitmap.BackBufferStride;
            byte* bitPtr;
            bitPtr = (byte*)writeableBitmap.BackBuffer.ToPointer();


            // Rows advance by stride rather than width times 4, because the back buffer rows can
            // be padded.
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    bitPtr[j * 4] = 0;
                    *(bitPtr + j * 4 + 1) = 0;
                    *(bitPtr + j * 4 + 2) = 0;
                    *(bitPtr + j * 4 + 3) = 0;
                }
                bitPtr = bitPtr + stride;
            }
            writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            writeableBitmap.Unlock();
        }

        /// <summary>
        /// Clears the bitmap to transparent, then draws each object's box in the colour mapped to
        /// its label.
        /// </summary>
        unsafe private static void WriteRectangles(WriteableBitmap writeableBitmap, Annotation annotation, Dictionary<int, Color> colorDic, int lineThickness)
        {
            writeableBitmap.Lock();
            // バッファーのウィンドウに対する参照を取得
            int width = writeableBitmap.PixelWidth;
            int height = writeableBitmap.PixelHeight;
            int stride = writeableBitmap.BackBufferStride;
            byte* bitPtr;
            bitPtr = (byte*)writeableBitmap.BackBuffer.ToPointer();


            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    bitPtr[j * 4] = 0;
                    *(bitPtr + j * 4 + 1) = 0;
                    *(bitPtr + j * 4 + 2) = 0;
                    *(bitPtr + j * 4 + 3) = 0;
                }
                bitPtr = bitPtr + stride;
            }
            // The pointer was moved row by row while clearing, so it is reset to the start of the
            // buffer before drawing.
            bitPtr = (byte*)writeableBitmap.BackBuffer.ToPointer();
            {
                foreach (TrainObjectInfo trainObjectInfo in annotation.TrainObjectInfoList)
                {
                    int minX = trainObjectInfo.MinX;
                    int minY = trainObjectInfo.MinY;
                    // Stored maxima are inclusive; adding one makes them exclusive ends for
                    // WriteRectangle, so a box from 10 to 19 becomes 10 up to 20.
                    int maxX = trainObjectInfo.MaxX + 1;
                    int maxY = trainObjectInfo.MaxY + 1;
                    // Every label present in the annotation needs an entry in colorDic, or the
                    // indexer throws KeyNotFoundException.
                    Color color = colorDic[trainObjectInfo.Label];
                    WriteRectangle(width, height, stride, bitPtr, color, minX, minY, maxX, maxY, lineThickness);
                }
            }
            writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            writeableBitmap.Unlock();
        }
        /// <summary>
        /// Paints a hollow rectangle of the given thickness with exclusive end coordinates: a top
        /// band, a bottom band, then left and right bands on the rows between them.
        /// </summary>
        unsafe private static void WriteRectangle(int width, int height, int stride, byte* ptr, Color c, int startX, int startY, int endX, int endY, int thickness)
        {
            {
                // Coordinates are clamped into the bitmap, so boxes partly outside the image are
                // drawn only where they overlap it.
                if (startX < 0)
                    startX = 0;
                if (startY < 0)
                    startY = 0;
                if (endX > width)
                    endX = width;
                if (endY > height)
                    endY = height;
                {
                    // The top band covers rows startY up to startY plus thickness, capped at endY
                    // so a box shorter than the thickness is filled instead of overrunning it.
                    int pixelStart_Thickness = startY + thickness;
                    int pixelStart_Thickness_Max = pixelStart_Thickness > endY ? endY : pixelStart_Thickness;
                    for (int i = startY; i < pixelStart_Thickness_Max; i++)
                    {
                        int a = stride * i;
                        for (int j = startX; j < endX; j++)
                        {
                            ptr[a + j * 4] = c.B;
                            *(ptr + a + j * 4 + 1) = c.G;
                            *(ptr + a + j * 4 + 2) = c.R;
                            *(ptr + a + j * 4 + 3) = c.A;
                        }
                    }
                }
                {
                    // The bottom band covers the last thickness rows before endY, floored at 0;
                    // for a short box it overlaps the top band.
                    int pixelEnd_ThicknessMin = endY - thickness;
                    int pixelEnd_Thickness_Min = pixelEnd_ThicknessMin < 0 ? 0 : pixelEnd_ThicknessMin;
                    for (int i = pixelEnd_Thickness_Min; i < endY; i++)
                    {
                        int a = stride * i;
                        for (int j = startX; j < endX; j++)
                        {
                            ptr[a + j * 4] = c.B;
                            *(ptr + a + j * 4 + 1) = c.G;
                            *(ptr + a + j * 4 + 2) = c.R;
                            *(ptr + a + j * 4 + 3) = c.A;
                        }
                    }
                }

                // Example with startX 10, endX 20 and thickness 4: the left band covers columns 10
                // to 13 and the right band 16 to 19, leaving 14 and 15 transparent.
                int pixelStart_Thickness2 = startX + thickness;
                int pixelStart_Thickness_Max2 = pixelStart_Thickness2 > endX ? endX : pixelStart_Thickness2;
                int pixelEnd_ThicknessMin2 = endX - thickness;
                int pixelEnd_Thickness_Min2 = pixelEnd_ThicknessMin2 < 0 ? 0 : pixelEnd_ThicknessMin2;
                // Only rows between the two horizontal bands get side bands; when the box is no
                // taller than twice the thickness this loop does not run.
                for (int i = startY + thickness; i < endY - thickness; i++)
                {
                    {
                        int a = stride * i;
                        for (int j = startX; j < pixelStart_Thickness_Max2; j++)
                        {
                            ptr[a + j * 4] = c.B;
                            *(ptr + a + j * 4 + 1) = c.G;
                            *(ptr + a + j * 4 + 2) = c.R;
                            *(ptr + a + j * 4 + 3) = c.A;
                        }
                        for (int j = pixelEnd_Thickness_Min2; j < endX; j++)
                        {
                            ptr[a + j * 4] = c.B;
                            *(ptr + a + j * 4 + 1) = c.G;
                            *(ptr + a + j * 4 + 2) = c.R;
                            *(ptr + a + j * 4 + 3) = c.A;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each tuple is a label and an object ID, taken from every annotation the manager holds.
        /// </summary>
        public List<Tuple<int, long>> GetAllCellLabelAndID()
        {
            return annotationFileListManager.GetAllCellLabelAndID();
        }

        public void RemoveObjectsAtLabel(int label)
        {
            annotationFileListManager.RemoveObjectsAtLabel(label);
        }

        public void ReLabelAndSave(Dictionary<int, int> dic)
        {
            annotationFileListManager.ReLabelAndSave(dic);
        }

        public void RemoveObjectAtObjectID(HashSet<long> featureIDs)
        {
            annotationFileListManager.RemoveObjectAtObjectID(featureIDs);
        }

        /// <summary>
        /// Saves each bitmap as JPEG named after the ID at the same index, so ids must have at
        /// least as many entries as bitmapSources; an existing file with that name is replaced.
        /// </summary>
        public void SaveSampleAtSampleFolder(List<BitmapSource> bitmapSources, List<long> ids)
        {
            for (int i = 0; i < bitmapSources.Count; i++)
            {
                long id = ids[i];
                BitmapSource bitmapSource = bitmapSources[i];
                BitmapEncoder encoder = BitmapEncoderUtil.GetBitmapEncoder(EImageSavingFormat.JPG);
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                using (FileStream fs = File.Create(CreateSampleNameAtSampleFolder(id)))
                {
                    encoder.Save(fs);
                }
            }
        }

        /// <summary>
        /// Any exception from the existence check or the delete is discarded, so callers never see
        /// a failure from this method.
        /// </summary>
        public void DeleteSampleAtSampleFolder(long id)
        {
            try
            {
                string str = CreateSampleNameAtSampleFolder(id);
                if (System.IO.File.Exists(str))
                {
                    System.IO.File.Delete(str);
                }
            }
            catch { }
        }
        /// <summary>
        /// Builds "&lt;sample folder&gt;\&lt;id&gt;.jpg", creating the sample folder first if it
        /// does not exist yet.
        /// </summary>
        private string CreateSampleNameAtSampleFolder(long id)
        {
            if (!System.IO.Directory.Exists(SampleFolder))
                System.IO.Directory.CreateDirectory(SampleFolder);
            return Path.Combine(SampleFolder, id.ToString() + ".jpg");
        }
        /// <summary>
        /// Packs up to three sample JPEGs per label into one byte array: a label count, then for
        /// each label a sample count followed by a length-prefixed JPEG per sample, each integer
        /// written as 4 bytes by BitConverter.
        /// </summary>
        public byte[] GetDeepBinaryHeaderThumbnailImage()
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
            {
                int labelMaxNum = TrainSetting.TrainLabelList.Count;
                // Labels are walked as 1 to labelMaxNum, matching the i + 1 lookups below.
                binaryWriter.Write(BitConverter.GetBytes(labelMaxNum));
                List<Tuple<int, long>> allCellLabelAndIDs = GetAllCellLabelAndID();
                // Groups object IDs by label in the order GetAllCellLabelAndID returns them, so
                // the first three IDs of a label are the ones chosen.
                Dictionary<int, List<long>> checkedDic = new Dictionary<int, List<long>>();
                foreach (Tuple<int, long> cellLabelAndID in allCellLabelAndIDs)
                {
                    if (!checkedDic.ContainsKey(cellLabelAndID.Item1))
                    {
                        checkedDic.Add(cellLabelAndID.Item1, new List<long>());
                    }
                    checkedDic[cellLabelAndID.Item1].Add(cellLabelAndID.Item2);
                }
                for (int i = 0; i < labelMaxNum; i++)
                {
                    // Example, label 2 with five objects writes a count of 3; a label with one
                    // object writes 1, and one with none writes 0 and no images.
                    int cellNum = allCellLabelAndIDs.Count(item => item.Item1 == i + 1);
                    int best3Num = (cellNum < 3) ? cellNum : 3;
                    // ベスト3のセル数を入力
                    binaryWriter.Write(BitConverter.GetBytes(best3Num));
                    for (int j = 0; j < best3Num; j++)
                    {
                        using (System.IO.MemoryStream memStream = new MemoryStream())
                        {
                            // Each chosen ID must have a saved sample JPEG, or the decoder fails
                            // to open the file.
                            string filepath = Path.Combine(SampleFolder, checkedDic[i + 1][j].ToString() + ".jpg");
                            BitmapSource bitmapSource = null;
                            {
                                // OnLoad reads the whole file at construction, so the file is not
                                // held open afterwards.
                                bitmapSource = (BitmapFrame)((BitmapFrame)(new JpegBitmapDecoder(new Uri(filepath), BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0]));
                            }
                            {
                                var jpg = new JpegBitmapEncoder();
                                jpg.Frames.Add(BitmapFrame.Create(bitmapSource));
                                jpg.Save(memStream);
                            }

                            byte[] result = memStream.ToArray();
                            // The 4-byte length lets a reader split the following JPEG bytes from
                            // the next entry.
                            binaryWriter.Write(BitConverter.GetBytes(result.Length));
                            binaryWriter.Write(result);
                        }
                    }
                }
                binaryWriter.Close();
                byte[] buffer = memoryStream.ToArray();
                memoryStream.Close();
                return buffer;
            }
        }
        /// <summary>
        /// Makes the same per-label choice of up to three samples as
        /// GetDeepBinaryHeaderThumbnailImage, but returns paths relative to the output folder such
        /// as "sample\&lt;id&gt;.jpg" instead of image bytes.
        /// </summary>
        public List<string> GetRepresentativeSamplePath()
        {
            List<string> result = new List<string>();
            int labelMaxNum = TrainSetting.TrainLabelList.Count;
            List<Tuple<int, long>> allCellLabelAndIDs = GetAllCellLabelAndID();
            Dictionary<int, List<long>> checkedDic = new Dictionary<int, List<long>>();
            foreach (Tuple<int, long> cellLabelAndID in allCellLabelAndIDs)
            {
                if (!checkedDic.ContainsKey(cellLabelAndID.Item1))
                {
                    checkedDic.Add(cellLabelAndID.Item1, new List<long>());
                }
                checkedDic[cellLabelAndID.Item1].Add(cellLabelAndID.Item2);
            }
            for (int i = 0; i < labelMaxNum; i++)
            {
                int cellNum = allCellLabelAndIDs.Count(item => item.Item1 == i + 1);
                int best3Num = (cellNum < 3) ? cellNum : 3;
                // ベスト3のセル数を入力
                for (int j = 0; j < best3Num; j++)
                {
                    // checkedDic only gets keys for labels that own objects, which is guaranteed
                    // here because best3Num is 0 for labels with none.
                    string path = Path.Combine(Sample_Folder_Name, checkedDic[i + 1][j].ToString() + ".jpg");

                    result.Add(path);
                }
            }
            return result;
        }
        public Annotation GetAnnoation(AnnotationFile annotationFile)
        {
            return annotationFileListManager.GetAnnotation(annotationFile);
        }

        public Annotation GetAnnoation(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int z_index)
        {
            return annotationFileListManager.GetAnnotation(blockID, wellID, row, colmun, f_index, t_index, z_index);
        }

        public List<Tuple<Annotation, AnnotationFile>> GetAllAnnotationAndAnotationFile()
        {
            return annotationFileListManager.GetAllAnnotationAndAnotationFile();
        }

        /// <summary>
        /// Every mode other than Detection is saved as segmentation.
        /// </summary>
        public void SaveAnnotation(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int z_index)
        {
            bool isSegmentation = deepLearningTrainMode != DeepLearningTrainModeType.Detection;
            annotationFileListManager.SaveAnnotation(blockID, wellID, row, colmun, t_index, f_index, z_index, isSegmentation);
        }

        /// <summary>
        /// Deletes the annotation through the manager, then drops its entry from the setting;
        /// TrainSetting.xml is not rewritten here.
        /// </summary>
        public void RemoveAnnoation(AnnotationFile annotationFile)
        {
            annotationFileListManager.RemoveAnnotation(outputFolder, annotationFile);
            trainSetting.AnnotationFileList.Remove(annotationFile);
        }

        /// <summary>
        /// Reads the stored object size in pixels and returns it in micrometres, rounded to one
        /// decimal place.
        /// </summary>
        public decimal GetObjectSizePixel()
        {
            decimal getObjectSize = annotationFileListManager.GetObjectSize();
            return Convert_pixel_um(getObjectSize);
        }

        /// <summary>
        /// Takes micrometres and stores pixels; in any mode other than Detection the call does
        /// nothing.
        /// </summary>
        public void SetObjectSizePixel(decimal size_um)
        {
            if (DeepLearningTrainMode == DeepLearningTrainModeType.Detection)
            {
                decimal size_pixel = Convert_um_pixel(size_um);
                annotationFileListManager.SetObjectSize(size_pixel);
            }
        }

        /// <summary>
        /// Returns 8 bytes: the object size in micrometres as a float rounded to one decimal, then
        /// the pixel size rounded to an integer. Example, 30.4 pixels at 0.65 µm per pixel gives
        /// 19.8 and 30.
        /// </summary>
        public byte[] GetObjectSizeContent()
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
            {
                decimal getObjectSize = annotationFileListManager.GetObjectSize();
                // Without a pixel size in the setting no micrometre value exists, so null is
                // returned instead of a buffer.
                if (TrainSetting.PixelSizePerMicro == null)
                {
                    return null;
                }
                float size_um = (float)Math.Round((decimal)TrainSetting.PixelSizePerMicro.Value * getObjectSize, size_DecimalPlaces);
                int size_pixel = (int)(Math.Round(getObjectSize));

                binaryWriter.Write(size_um);
                binaryWriter.Write(size_pixel);
                binaryWriter.Close();
                byte[] buffer = memoryStream.ToArray();
                memoryStream.Close();
                return buffer;
            }
        }
        /// <summary>
        /// Multiplies pixels by the block's pixel size; example, 40 pixels at 0.5 µm per pixel
        /// gives 20.0.
        /// </summary>
        private decimal Convert_pixel_um(decimal pram_pixel)
        {
            return Math.Round((decimal)MeasurementDataAccesor.GetPixelSize(block, analysisProtocol.ChannelSetting) * pram_pixel, size_DecimalPlaces);
        }
        /// <summary>
        /// Divides micrometres by the pixel size with no rounding; a pixel size of zero would give
        /// infinity, which the decimal cast cannot hold.
        /// </summary>
        private decimal Convert_um_pixel(decimal pram_um)
        {
            double pixelSize = MeasurementDataAccesor.GetPixelSize(block, analysisProtocol.ChannelSetting);
            return (decimal)((double)pram_um / pixelSize);
        }

        /// <summary>
        /// Copies the dataset into "&lt;mode&gt;_&lt;timestamp&gt;" under the chosen folder: a
        /// cloned setting flagged as exported, the source images, mode-specific images and one
        /// rewritten file per annotation; a null folder is ignored.
        /// </summary>
        public void ExportData(string newOutputFolder)
        {
            if (newOutputFolder == null)
                return;
            // The timestamp has one-second resolution, so two exports in the same second pick the
            // same folder and File.Copy then throws on the existing files.
            newOutputFolder = Path.Combine(newOutputFolder, deepLearningTrainMode.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd'T'HHmmss"));
            string newSrcFolder = Path.Combine(newOutputFolder, Image_Folder_Name);
            string annotationFolder = Path.Combine(newOutputFolder, Annotation_Folder_Name);
            Directory.CreateDirectory(newOutputFolder);
            Directory.CreateDirectory(newSrcFolder);
            Directory.CreateDirectory(annotationFolder);
            bool isExistWeightmapFolder = false;
            // In Detection mode every annotation must have a segmentation file; weightmaps are
            // copied only when the weightmap folder exists in the source.
            if (deepLearningTrainMode == DeepLearningTrainModeType.Detection)
            {
                Directory.CreateDirectory(Path.Combine(newOutputFolder, Segmentation_Folder_Name));
                if (Directory.Exists(Path.Combine(outputFolder, Weightmap_Folder_Name)))
                {
                    isExistWeightmapFolder = true;
                    Directory.CreateDirectory(Path.Combine(newOutputFolder, Weightmap_Folder_Name));
                }
            }
            bool isExistLabelFolder = false;
            if (deepLearningTrainMode == DeepLearningTrainModeType.Segmentation)
            {

                if (Directory.Exists(Path.Combine(outputFolder, Label_Folder_Name)))
                {
                    isExistLabelFolder = true;
                    Directory.CreateDirectory(Path.Combine(newOutputFolder, Label_Folder_Name));

                }
            }
            // Cloned so the exported copy carries IsExported without changing the setting this
            // manager keeps.
            TrainSetting ts = TrainSetting.Clone() as TrainSetting;
            ts.IsExported = true;
            ts.Save(Path.Combine(newOutputFolder, "TrainSetting.xml"), userName);
            foreach (AnnotationFile annotationFile in trainSetting.AnnotationFileList)
            {
                Annotation annotation = annotationFileListManager.GetAnnotation(annotationFile);
                // Working on a clone keeps the source paths rewritten below out of the live
                // annotation.
                annotation = annotation.Clone() as Annotation;
                {
                    foreach (TrainImageSource source in annotation.TrainImageSourceList)
                    {
                        string imagePath = Path.Combine(outputFolder, source.Path);
                        FileInfo fi = new FileInfo(imagePath);
                        string newImagePath = Path.Combine(newSrcFolder, fi.Name);
                        // Copies into the flat src folder by file name, so two sources with the
                        // same name would collide.
                        File.Copy(imagePath, newImagePath);
                        source.Path = Path.Combine(Image_Folder_Name, fi.Name);
                    }
                }
                // Annotation paths are already relative, so combining them with the new folder
                // reproduces the same layout there.
                if (deepLearningTrainMode == DeepLearningTrainModeType.Detection)
                {
                    string segmentationPath = Path.Combine(outputFolder, annotation.SegmentationPath);
                    string newSegmentationPath = Path.Combine(newOutputFolder, annotation.SegmentationPath);
                    File.Copy(segmentationPath, newSegmentationPath);

                    if (isExistWeightmapFolder)
                    {
                        string weightmapPath = Path.Combine(outputFolder, annotation.WeightMapPath);
                        string newWeightmapPath = Path.Combine(newOutputFolder, annotation.WeightMapPath);
                        File.Copy(weightmapPath, newWeightmapPath);
                    }
                }
                // Label images are copied only in Segmentation mode and only when the label folder
                // existed, since isExistLabelFolder is set only in that case.
                if (isExistLabelFolder)
                {
                    string labelPath = Path.Combine(outputFolder, annotation.LabelPath);
                    string newLabelPath = Path.Combine(newOutputFolder, annotation.LabelPath);
                    File.Copy(labelPath, newLabelPath);
                }
                var annotationFileInfo = new FileInfo(Path.Combine(outputFolder, annotationFile.Path));

                // The annotation keeps its original file name in the exported annotation folder.
                annotation.Save(Path.Combine(annotationFolder, annotationFileInfo.Name), false);

            }
        }
        /// <summary>
        /// Builds a converted dataset whose segmentation PNGs are painted from analysis results;
        /// the lambda writes each PNG into the copy and hands the bitmap back so the common method
        /// can derive a weightmap from it.
        /// </summary>
        public string CopySegmentationDataForAnalysisData(List<TrainSegmentationPaintInformation> results, bool hasWeightmap, int boundaryThickness, bool isPaintLinkOrderFromChildToParent,
            out string resultFolder)
        {
            Func<string, Annotation, int, int, int, int, int, string, WriteableBitmap> GetSegmentationForCopyData =
            (dstPath, annotation, row, colmun, f_index, t_index, z_index, segmentationName) =>
            {
                // A new indexed bitmap starts at index 0, so pixels not covered by a result keep
                // the first VOC colour.
                WriteableBitmap img =
                new WriteableBitmap(annotation.PixelWidth, annotation.PixelHeight, 96, 96, PixelFormats.Indexed8,
                                         new BitmapPalette(TrainImageUtil.GetVOCColorList()));
                // The paint call receives the field's row, column and indices and draws from the
                // region database into img.
                TrainSegmentationPaintInformation.CreateSegmentationImage(results, hasWeightmap,
                                             boundaryThickness, isPaintLinkOrderFromChildToParent, row, colmun, f_index, t_index, z_index,
                                             regionDB, img);
                using (var fs = new System.IO.FileStream(Path.Combine(dstPath, Segmentation_Folder_Name, segmentationName), System.IO.FileMode.Create))
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(img));
                    encoder.Save(fs);
                }

                // Returned after saving so the same pixels feed the weightmap step.
                return img;
            };
            return CopySegmentationDataCommon(hasWeightmap, out resultFolder, GetSegmentationForCopyData);
        }

        /// <summary>
        /// Builds a converted dataset from the segmentation PNGs already painted into the output
        /// folder, reading each one back from the copy.
        /// </summary>
        public string CopySegmentationDataForPaintData(bool hasWeightmap,
            out string resultFolder)
        {
            Func<string, Annotation, int, int, int, int, int, string, WriteableBitmap> GetSegmentationForCopyData =
            (dstPath, annotation, row, colmun, f_index, t_index, z_index, segmentationName) =>
            {
                WriteableBitmap img;
                // By the time this runs, the common method has rewritten SegmentationPath to the
                // standard file name, so the file is read from that name in the copied folder.
                using (var fs = new System.IO.FileStream(Path.Combine(dstPath, annotation.SegmentationPath), System.IO.FileMode.Open))
                {
                    var decoder = new PngBitmapDecoder(fs, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    var frame = decoder.Frames[0]; // Bitmapの取得
                    img = new WriteableBitmap(decoder.Frames[0]); // WriteableBitmapの作成
                }
                return img;
            };
            return CopySegmentationDataCommon(hasWeightmap, out resultFolder, GetSegmentationForCopyData);
        }

        /// <summary>
        /// Copies the output folder to a new "ConvertTrainData" folder, rebuilds the weightmap
        /// folder, sets HasWeightmap in the copied setting and refreshes every annotation's
        /// segmentation and weightmap paths. Returns null on success or the exception message on
        /// failure; resultFolder is set in either case.
        /// </summary>
        public string CopySegmentationDataCommon(bool hasWeightmap,
            out string resultFolder, Func<string, Annotation, int, int, int, int, int, string, WriteableBitmap> GetSegmentationForCopyData)
        {
            string message = null;
            #region
            // CreateTrainFoder already returns a full path under pfTrainFolder; combining it with
            // pfTrainFolder again keeps it as is when that path is rooted.
            string userkeyWord = CreateTrainFoder("ConvertTrainData");
            string dstPath = System.IO.Path.Combine(pfTrainFolder, userkeyWord);
            resultFolder = dstPath;
            try
            {
                //フォルダコピー
                DirectoryCopy(OutputFolder, dstPath);

                // Old weightmaps are removed in every case, so the copy holds only weightmaps
                // regenerated from the segmentations below.
                string weightmapFolderPath = Path.Combine(dstPath, Weightmap_Folder_Name);
                if (Directory.Exists(weightmapFolderPath))
                    Directory.Delete(weightmapFolderPath, true);
                if (hasWeightmap)
                    Directory.CreateDirectory(weightmapFolderPath);
                // The copied setting is edited, never the one held by this manager.
                string trainSettingFilePath = Path.Combine(dstPath, "TrainSetting.xml");
                TrainSetting trainSetting = TrainSetting.Load(trainSettingFilePath);
                trainSetting.HasWeightmap = hasWeightmap;
                trainSetting.Save(trainSettingFilePath, userName);
                // Iterates the copied setting's list, which matches the manager's list because the
                // XML was just copied.
                foreach (AnnotationFile annotationFile in trainSetting.AnnotationFileList)
                {
                    string annotationFilePath = Path.Combine(dstPath, annotationFile.Path);
                    Annotation annotation = Annotation.Load(annotationFilePath);
                    int blockID = annotationFile.BlockID;
                    int wellID = annotationFile.WellID;
                    int row = annotationFile.Row;
                    int colmun = annotationFile.Column;
                    int f_index = annotationFile.FIndex;
                    int z_index = annotationFile.ZIndex;
                    int t_index = annotationFile.TIndex;

                    string segmentationFileName = AnnotationFileManager.CreateSegmentationImageSourceFileName(blockID, wellID, row, colmun, f_index, t_index, z_index);

                    string weightmapFileName = AnnotationFileManager.CreateWeightmapSourceFileName(blockID, wellID, row, colmun, f_index, t_index, z_index);
                    // Paths are reset to the standard names, so the copy's annotations point at
                    // files this loop writes or reads.
                    annotation.SegmentationPath = Path.Combine(Segmentation_Folder_Name, segmentationFileName);
                    annotation.WeightMapPath = (hasWeightmap) ? Path.Combine(Weightmap_Folder_Name, weightmapFileName) : null;
                    annotation.Save(annotationFilePath, false);

                    // The lambda either paints and writes a new PNG or loads an existing one;
                    // either way its bitmap is the source for the weightmap.
                    var img = GetSegmentationForCopyData(dstPath, annotation, row, colmun, f_index, t_index, z_index, segmentationFileName);

                    // Weightmaps are written only when requested; otherwise WeightMapPath was set
                    // to null above.
                    if (hasWeightmap)
                    {
                        YImage weightMap = new YImage(Welbetor.LS.PFAnalysis.Image.ImageType.F32, annotation.PixelWidth, annotation.PixelHeight);
                        weightMap.SetZero();
                        TrainWeightmapLibrary.CreateWeightmapFromOneCellDisctance(img, annotation.PixelWidth, annotation.PixelHeight, weightMap);
                        ImageWriter.WriteTIFF(Path.Combine(dstPath, Weightmap_Folder_Name, weightmapFileName), weightMap, TiffCompressOption.None);
                        weightMap.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure at any step deletes the partial copy, so no half-built dataset is left
                // behind.
                if (Directory.Exists(resultFolder))
                {
                    Directory.Delete(resultFolder, true);
                }

                message = ex.Message;
            }
            #endregion
            // Null means the conversion finished; callers tell success from failure by this value.
            return message;
        }
        /// <summary>
        /// Recursively copies all files and subfolders, overwriting files that already exist in the
        /// target.
        /// </summary>
        private static void DirectoryCopy(string sourcePath, string destinationPath)
        {
            DirectoryInfo sourceDirectory = new DirectoryInfo(sourcePath);
            DirectoryInfo destinationDirectory = new DirectoryInfo(destinationPath);

            //Check if the target directory exists, if not, create it.
            if (destinationDirectory.Exists == false)
            {
                destinationDirectory.Create();
                // Attributes are copied only when the target folder is created, not for a folder
                // that already existed.
                destinationDirectory.Attributes = sourceDirectory.Attributes;
            }

            ////Copy all the files & Replaces any files with the same name
            foreach (FileInfo fileInfo in sourceDirectory.GetFiles())
            {
                // The target path is built with a backslash, so this copy assumes Windows path
                // separators.
                fileInfo.CopyTo(destinationDirectory.FullName + @"\" + fileInfo.Name, true);
            }

            //Copy all the sub directories by recursively calling the DirectoryCopy method
            foreach (DirectoryInfo subDirectoryInfo in sourceDirectory.GetDirectories())
            {
                DirectoryCopy(subDirectoryInfo.FullName, destinationDirectory.FullName + @"\" + subDirectoryInfo.Name);
            }
        }
        /// <summary>
        /// Builds "&lt;mode&gt;_&lt;yyyyMMdd'T'HHmmss&gt;_&lt;keyword&gt;" under pfTrainFolder;
        /// calls within the same second with the same keyword give the same name.
        /// </summary>
        private string CreateTrainFoder(string userKeyword)
        {
            return Path.Combine(pfTrainFolder, (DeepLearningTrainMode.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd'T'HHmmss") + "_" + userKeyword));
        }
        /// <summary>
        /// Recovers the user part of the output folder name by cutting off a freshly built prefix
        /// of the same shape.
        /// </summary>
        private string GetFolderSuffix()
        {
            DirectoryInfo outputFolderInfo = new DirectoryInfo(OutputFolder);

            // The timestamp format is always 15 characters, so the prefix length depends only on
            // the mode name, not on the current time.
            string prefix = DeepLearningTrainMode.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd'T'HHmmss") + "_";
            int prefixLength = prefix.Count();
            // Example, "Detection_<15-character timestamp>_cells" has a 26-character prefix and
            // yields "cells"; a folder name shorter than the prefix makes Substring throw.
            string suffix = outputFolderInfo.Name.Substring(prefixLength).Trim();
            // The "_Boundary" marker is added when the setting has weightmaps, so the returned
            // suffix reflects that state.
            if (HasWeightmap)
            {
                suffix += "_Boundary";
            }
            return suffix;
        }
        /// <summary>
        /// Only unsubscribes from the annotation manager's progress event; no files or images are
        /// released here.
        /// </summary>
        public void Dispose()
        {
            annotationFileListManager.ProgressChanged -= AnnotationFileListManager_ProgressChanged;
        }
    }
}
