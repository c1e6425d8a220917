/*
 * Prepares a folder of images for training by writing one XML annotation per image group.
 * CheackFolder requires a "src" subfolder under ParentFolder whose files share one extension
 * allowed for the chosen type, reports the first problem in ErrorMessage, which also decides
 * IsConvertEnable, and derives FieldCount. ConvertAnnotation reruns that check, then
 * MakeAnnotations splits the src files into channel groups, names each group by the characters its
 * file names share, checks that image sizes agree, in Paint mode checks or creates a segmentation
 * PNG, and writes a new annotation or loads and validates an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Welbetor.LS.PFAnalysis.Model;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class ManualAnnotationConverterViewModel : PF.ControlLibrary.ViewModelBase
    {
        /// <summary>
        /// Subfolder names under ParentFolder; the image and segmentation names also appear in the
        /// relative paths stored in annotations.
        /// </summary>
        static public readonly string Image_Folder_Name = "src";
        static public readonly string Annotation_Folder_Name = "annotation";
        static public readonly string Segmentation_Folder_Name = "segmentation";
        static public readonly string Label_Folder_Name = "label";
        static public readonly string Weightmap_Folder_Name = "weightmap";

        /// <summary>
        /// Allowed src extensions per image type. List.Contains compares exactly, so case must
        /// match: a "photo.JPG" file fails the JPG check.
        /// </summary>
        Dictionary<TrainImageType, List<string>> extDic = new Dictionary<TrainImageType, List<string>> {
            { TrainImageType.TIFF_Gray16, new List<string>() { ".tif", ".tiff" } },
            { TrainImageType.TIFF_Gray8,new List<string>() { ".tif", ".tiff" } },
            { TrainImageType.TIFF_Color,new List<string>() { ".tif", ".tiff" } },
            { TrainImageType.BMP,new List<string>() { ".bmp" } },
            { TrainImageType.PNG,new List<string>() { ".png" } },
            { TrainImageType.JPG,new List<string>() { ".jpeg", ".jpg" } },
        };

        /// <summary>
        /// Source type recorded for each image in an annotation; BMP, PNG and JPG all map to
        /// TiffRGB24, the same as TIFF_Color.
        /// </summary>
        public Dictionary<TrainImageType, TrainImageSourceType> TypeDic = new Dictionary<TrainImageType, TrainImageSourceType> {
            { TrainImageType.TIFF_Gray16, TrainImageSourceType.TiffGray16},
            { TrainImageType.TIFF_Gray8, TrainImageSourceType.TiffGray8},
            { TrainImageType.TIFF_Color, TrainImageSourceType.TiffRGB24},
            { TrainImageType.BMP, TrainImageSourceType.TiffRGB24},
            { TrainImageType.PNG, TrainImageSourceType.TiffRGB24},
            { TrainImageType.JPG, TrainImageSourceType.TiffRGB24},
        };

        TrainMode trainMode;
        /// <summary>
        /// Changing the mode, sort order or image type reruns CheackFolder so ErrorMessage and
        /// IsConvertEnable track the new choice.
        /// </summary>
        public TrainMode TrainMode { get => trainMode; set { trainMode = value; this.CheackFolder(); this.RaisePropertyChanged("TrainMode"); } }
        SortMode sortMode = SortMode.Channel;
        public SortMode SortMode { get => sortMode; set { sortMode = value; this.CheackFolder(); this.RaisePropertyChanged("SortMode"); } }
        TrainImageType trainImageType = TrainImageType.JPG;
        public TrainImageType TrainImageType { get => trainImageType; set { trainImageType = value; this.CheackFolder(); this.RaisePropertyChanged("TrainImageType"); } }
        int channelCount = 1;
        /// <summary>
        /// ChannelCount does not rerun CheackFolder, so FieldCount keeps its old value until the
        /// next check; ConvertAnnotation runs one first.
        /// </summary>
        public int ChannelCount { get => channelCount; set { channelCount = value; this.RaisePropertyChanged("ChannelCount"); } }
        int fieldCount = 1;
        public int FieldCount { get => fieldCount; set { fieldCount = value; this.RaisePropertyChanged("FieldCount"); } }
        int objectSize = 50;
        public int ObjectSize { get => objectSize; set { objectSize = value; this.RaisePropertyChanged("ObjectSize"); } }
        string parentFolder;
        public string ParentFolder { get => parentFolder; set { parentFolder = value; this.RaisePropertyChanged("ParentFolder"); CheackFolder(); } }
        string errorMessage;
        /// <summary>
        /// An empty message enables conversion and any other text disables it; CheackFolder relies
        /// on this by clearing the message first.
        /// </summary>
        public string ErrorMessage { get => errorMessage; set { errorMessage = value; this.RaisePropertyChanged("ErrorMessage");this.IsConvertEnable = (value == ""); } }

        bool isConvertEnable;
        public bool IsConvertEnable { get => isConvertEnable; set { isConvertEnable = value; this.RaisePropertyChanged("IsConvertEnable"); } }

        private string srcFolder { get => Path.Combine(this.ParentFolder, Image_Folder_Name); }
        private string annotationFolder { get => Path.Combine(this.ParentFolder, Annotation_Folder_Name); }
        private string segmentationFolder { get => Path.Combine(this.ParentFolder, Segmentation_Folder_Name); }
        private string labelFolder { get => Path.Combine(this.ParentFolder, Label_Folder_Name); }
        private string weightmapFolder { get => Path.Combine(this.ParentFolder, Weightmap_Folder_Name); }
        /// <summary>
        /// Setting ParentFolder here runs the first folder check, so ErrorMessage and
        /// IsConvertEnable are filled before any binding reads them.
        /// </summary>
        public ManualAnnotationConverterViewModel(string targetDirctory)
        {
            this.ParentFolder = targetDirctory;
        }

        public void CheackFolder()
        {
            this.ErrorMessage = "";

            // Directory.Exists returns false for a null or empty path, so an unset ParentFolder
            // stops here before any Path.Combine runs on it.
            if (!Directory.Exists(this.ParentFolder))
            {
                this.ErrorMessage = "Not found Parent Folder";
                return;
            }

            if (!Directory.Exists(this.srcFolder))
            {
                this.ErrorMessage = "Not found src Folder";
                return;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(this.srcFolder);
            // Every file in src counts, not only images; subfolders are not included.
            var files = directoryInfo.GetFiles();
            if (files.Count() == 0)
            {
                this.ErrorMessage = "There's no image file";
                return;
            }

            // All files must share the first file's extension; the comparison is case-sensitive,
            // so ".tif" and ".TIF" differ.
            var Extension = files[0].Extension;
            for (int i = 1; i < files.Count(); i++)
            {
                if (Extension != files[i].Extension)
                {
                    this.ErrorMessage = "File extension is not corresponded.";
                    return;
                }
            }
            if (!extDic[TrainImageType].Contains(files[0].Extension))
            {
                // Extensions are joined with no separator, e.g. ".tif.tiff" for the TIFF types.
                string mes = "";
                foreach (string ext in extDic[TrainImageType])
                {
                    mes += ext.ToString();
                }
                this.ErrorMessage = "File extension is not corresponded as " + mes + ".";
                return;
            }

            // Integer division drops leftover files: 7 files with ChannelCount 3 give FieldCount
            // 2, and the seventh file is never grouped. A ChannelCount of zero throws
            // DivideByZeroException.
            this.FieldCount = files.Count() / this.ChannelCount;
            this.IsConvertEnable = true;
            return;
        }

        public void ConvertAnnotation()
        {
            // Rechecks the folder so FieldCount matches the current files and ChannelCount before
            // grouping.
            this.CheackFolder();
            if (this.IsConvertEnable)
            {
                // Captured before MakeAnnotations creates the folder, so the catch can tell a new
                // folder from an old one.
                bool annotationFolderExisted = Directory.Exists(this.annotationFolder);
                try
                {
                    this.MakeAnnotations();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    // A folder created by this run is removed with its contents; a folder that
                    // existed before is kept so earlier annotations survive.
                    if (!annotationFolderExisted && Directory.Exists(this.annotationFolder))
                        Directory.Delete(this.annotationFolder, true);
                }
            }
        }


        /// <summary>
        /// Only the annotation folder and, in Paint mode, the segmentation folder are created;
        /// label and weightmap folders are only read, and their files are referenced when they
        /// already exist.
        /// </summary>
        private void MakeAnnotations()
        {
            if (!Directory.Exists(this.annotationFolder))
                Directory.CreateDirectory(this.annotationFolder);

            if (this.TrainMode == TrainMode.Paint)
                if (!Directory.Exists(this.segmentationFolder))
                    Directory.CreateDirectory(this.segmentationFolder);




            var lists = this.GetImageFiles();
            foreach (var imgFileList in lists)
            {
                // Each group yields one annotation, segmentation, label and weightmap name, all
                // built from the group's common name.
                string commonFileName = this.CommonFileName(imgFileList);

                int pixelWidth, pixelHeight;
                this.GetImageSize(imgFileList, out pixelWidth, out pixelHeight);

                var segmentationPath = Path.Combine(this.segmentationFolder, commonFileName + ".png");
                var labelPath = Path.Combine(this.labelFolder, commonFileName + ".tif");
                var weightmapPath = Path.Combine(this.weightmapFolder, commonFileName + ".tif");

                // In Paint mode this runs before the annotation is built, so a missing
                // segmentation is created now and the File.Exists check below records it; in other
                // modes only an existing segmentation is recorded.
                if (this.TrainMode == TrainMode.Paint)
                    this.CheackSegmentationImage(segmentationPath, pixelWidth, pixelHeight);


                var annotationPath = Path.Combine(this.annotationFolder, commonFileName + ".xml");
                Annotation annotation;
                // An existing annotation is not rebuilt; LoadAnnotation only validates its size
                // and rewrites it when it had to be parsed from raw XML.
                if (!File.Exists(annotationPath))
                {
                    annotation = new Annotation();
                    annotation.PixelWidth = pixelWidth;
                    annotation.PixelHeight = pixelHeight;

                    // Source paths are stored relative to ParentFolder with a backslash, in
                    // channel order, e.g. src\a_ch1.jpg.
                    foreach (var file in imgFileList)
                        annotation.TrainImageSourceList.Add(new TrainImageSource()
                        {
                            Path = Image_Folder_Name + @"\" + file.Name,
                            Type = this.TypeDic[this.trainImageType]
                        });

                    if (File.Exists(segmentationPath))
                    {
                        DirectoryInfo info = new DirectoryInfo(segmentationFolder);
                        // info.Name is the folder's last segment, so the stored path is relative,
                        // e.g. segmentation\cell_ch.png.
                        annotation.SegmentationPath = info.Name + @"\" + commonFileName + ".png";
                    }

                    if (File.Exists(labelPath))
                    {
                        DirectoryInfo info = new DirectoryInfo(labelFolder);
                        annotation.LabelPath = info.Name + @"\" + commonFileName + ".tif";
                    }

                    if (File.Exists(weightmapPath))
                    {
                        DirectoryInfo info = new DirectoryInfo(weightmapFolder);
                        annotation.WeightMapPath = info.Name + @"\" + commonFileName + ".tif";
                    }

                    annotation.AverageObjectPixelSize = this.ObjectSize;
                    annotation.Save(annotationPath, true);
                }
                else
                {
                    annotation = LoadAnnotation(annotationPath, pixelWidth, pixelHeight, imgFileList);
                }

            }

            // Reached only when every group succeeded; any exception above skips this and is
            // reported by ConvertAnnotation.
            System.Windows.MessageBox.Show(GetTargetWindow(this), "Convert Completed.");


        }





        /// <summary>
        /// Grouping depends on the order GetFiles returns the files and uses only the first
        /// FieldCount × ChannelCount of them.
        /// </summary>
        private List<List<FileInfo>> GetImageFiles()
        {
            var lists = new List<List<FileInfo>>(); ;
            DirectoryInfo directoryInfo = new DirectoryInfo(this.srcFolder);
            var files = directoryInfo.GetFiles();

            // Channel mode expects files listed channel by channel: with FieldCount 2 and
            // ChannelCount 3, field 0 takes files 0, 2, 4 and field 1 takes 1, 3, 5.
            if (this.SortMode == SortMode.Channel)
            {
                for (int i = 0; i < this.FieldCount; i++)
                {
                    var fileList = new List<FileInfo>();
                    for (int j = 0; j < this.ChannelCount; j++)
                        fileList.Add(files[j * this.FieldCount + i]);
                    lists.Add(fileList);
                }
            }
            else
            {
                // Otherwise files are listed field by field: with the same counts, field 0 takes
                // files 0, 1, 2 and field 1 takes 3, 4, 5.
                for (int i = 0; i < this.FieldCount; i++)
                {
                    var fileList = new List<FileInfo>();
                    for (int j = 0; j < this.ChannelCount; j++)
                        fileList.Add(files[i * this.ChannelCount + j]);
                    lists.Add(fileList);
                }
            }
            return lists;
        }


        /// <summary>
        /// Only the first three names are compared. Characters that differ at a position are
        /// dropped rather than ending the match, so "a1b" and "a2b" give "ab", and "cell_ch1" with
        /// "cell_ch2" gives "cell_ch"; comparison stops at the shortest name.
        /// </summary>
        private string CommonFileName(List<FileInfo> fileList)
        {
            if (fileList.Count == 0)
                return "";

            string name1 = null, name2 = null, name3 = null;
            // Replace removes every occurrence of the extension text, not only the suffix.
            if (fileList.Count > 0) name1 = fileList[0].Name.Replace(fileList[0].Extension, "");
            if (fileList.Count > 1) name2 = fileList[1].Name.Replace(fileList[1].Extension, "");
            if (fileList.Count > 2) name3 = fileList[2].Name.Replace(fileList[2].Extension, "");

            // A single-file group keeps its own name without extension.
            if (name2 == null && name3 == null)
                return name1;


            int minLength = name1.Count();
            if (name2 != null && name2.Count() < minLength) minLength = name2.Count();
            if (name3 != null && name3.Count() < minLength) minLength = name3.Count();


            var result = "";
            if (name2 != null && name3 == null)
            {
                for (int i = 0; i < minLength; i++)
                {
                    if (name1[i] == name2[i])
                        result += name1[i].ToString();
                }
                return result;
            }
            else
            {
                for (int i = 0; i < minLength; i++)
                {
                    if (name1[i] == name2[i] && name1[i] == name3[i])
                        result += name1[i].ToString();
                }
                return result;
            }


        }




        private void GetImageSize(List<FileInfo> imgFileList, out int pixelWidth, out int pixelHeight)
        {
            // The first file sets the reference size; the loop checks every file, including the
            // first again, and throws if any channel differs.
            var decoder = TrainImageUtil.GetBitmapDecoder(imgFileList[0].FullName);
            var image = decoder.Frames[0];
            pixelWidth = image.PixelWidth;
            pixelHeight = image.PixelHeight;

            foreach (var info in imgFileList)
            {
                var decoder_ = TrainImageUtil.GetBitmapDecoder(info.FullName);
                var image_ = decoder_.Frames[0];

                if (image_.PixelWidth != pixelWidth || image_.PixelHeight != pixelHeight)
                    throw new Exception("Different Image Size between Channels");
            }
        }

        /// <summary>
        /// An existing segmentation must match the image size and be Indexed8. A missing one is
        /// written as a new Indexed8 PNG of that size at 96 DPI, using the palette from
        /// GetVOCColorList.
        /// </summary>
        private void CheackSegmentationImage(string segmentationPath, int pixelWidth, int pixelHeight)
        {
            if (File.Exists(segmentationPath))
            {
                var decoder = TrainImageUtil.GetBitmapDecoder(segmentationPath);
                var image = decoder.Frames[0];

                if (image.PixelWidth != pixelWidth || image.PixelHeight != pixelHeight)
                    throw new Exception("Different Image Size(Segmentation)");

                if (image.Format != System.Windows.Media.PixelFormats.Indexed8)
                    throw new Exception("Segmentation file is not formmated as Index 8");
            }
            else
            {
                var palette = new System.Windows.Media.Imaging.BitmapPalette(TrainImageUtil.GetVOCColorList());
                var image = new System.Windows.Media.Imaging.WriteableBitmap(
                    pixelWidth, pixelHeight, 96, 96, System.Windows.Media.PixelFormats.Indexed8, palette);
                // FileMode.Create would overwrite, but this branch runs only when the file does
                // not exist.
                var stream = new FileStream(segmentationPath, FileMode.Create);
                System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder()
                {
                    Frames = { System.Windows.Media.Imaging.BitmapFrame.Create(image) }
                };
                encoder.Save(stream);
                stream.Close();
            }
        }

        /// <summary>
        /// Returns the annotation at the path, trying the current format first and falling back to
        /// parsing raw XML; only the fallback sets isSave, so only such files are rewritten in the
        /// current format.
        /// </summary>
        private Annotation LoadAnnotation(
            string annotationPath, int pixelWidth, int pixelHeight, List<FileInfo> imgFileList)
        {
            bool isSave = false;

            Annotation result;

            try
            {
                result = Annotation.Load(annotationPath);
            }
            catch
            {
                try
                {
                    isSave = true;
                    // The fallback reads size and objects from the root element; a missing
                    // PixelWidth, PixelHeight, Label or Location value throws and ends up as the
                    // not-readable error.
                    var root = LoadXML(annotationPath);
                    result = new Annotation();

                    result.PixelWidth = (int)root.Attribute("PixelWidth");
                    result.PixelHeight = (int)root.Attribute("PixelHeight");
                    // AverageObjectPixelSize is optional; when absent, the value a new Annotation
                    // holds is kept.
                    var apsAttribyte = root.Attribute("AverageObjectPixelSize");
                    if (apsAttribyte != null)
                        result.AverageObjectPixelSize = (int)apsAttribyte;
                    foreach (var objInfoElement in root.Elements("ObjectInfo"))
                    {
                        var objInfo = new TrainObjectInfo();
                        // byte.Parse limits labels to 0–255; a label of 256 throws.
                        objInfo.Label = (int)byte.Parse(objInfoElement.Attribute("Label").Value);
                        var locationElement = objInfoElement.Element("Location");
                        objInfo.MinX = (int)locationElement.Attribute("MinX");
                        objInfo.MinY = (int)locationElement.Attribute("MinY");
                        objInfo.MaxX = (int)locationElement.Attribute("MaxX");
                        objInfo.MaxY = (int)locationElement.Attribute("MaxY");
                        result.TrainObjectInfoList.Add(objInfo);
                    }

                    foreach (var file in imgFileList)
                        result.TrainImageSourceList.Add(new TrainImageSource()
                        {
                            Path = ManualAnnotationConverterViewModel.Image_Folder_Name + @"\" + file.Name,
                            Type = this.TypeDic[this.trainImageType]
                        });


                    // The segmentation is looked up by the first image's own name, not by the
                    // common name MakeAnnotations uses, in the segmentation folder beside the
                    // annotation folder.
                    FileInfo annotationFile = new FileInfo(annotationPath);
                    DirectoryInfo parent = annotationFile.Directory.Parent;
                    var segmentationFileName = imgFileList[0].Name.Replace(imgFileList[0].Extension, "") + ".png";
                    var segmentationPath = Path.Combine(parent.FullName, ManualAnnotationConverterViewModel.Segmentation_Folder_Name,
                        segmentationFileName);

                    if (File.Exists(segmentationPath))
                    {
                        this.CheackSegmentationImage(segmentationPath, result.PixelWidth, result.PixelHeight);
                        result.SegmentationPath =
                            ManualAnnotationConverterViewModel.Segmentation_Folder_Name + @"\" + segmentationFileName;
                    }

                }
                catch
                {
                    // Any failure in the fallback is replaced by one message naming the file; the
                    // inner error is not kept.
                    throw new Exception(annotationPath + " is not readable.");
                }
            }

            // Both load paths are checked against the channel size before any rewrite, so a file
            // with a mismatched size is left untouched.
            if (result.PixelWidth != pixelWidth || result.PixelHeight != pixelHeight)
                throw new Exception("Different Image Size between Channels");


            if (isSave)
                result.Save(annotationPath, true);

            return result;

        }

        /// <summary>
        /// Returns the document's root element; any open or parse failure is rethrown as
        /// FileLoadException with the path and the original error as inner exception.
        /// </summary>
        static public System.Xml.Linq.XElement LoadXML(string path)
        {
            System.Xml.Linq.XElement root;
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        root = System.Xml.Linq.XDocument.Load(sr).Root;
                        sr.Close();
                    }
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                throw new FileLoadException("Load Error [" + path + "]", ex);
            }

            return root;
        }
    }
}
