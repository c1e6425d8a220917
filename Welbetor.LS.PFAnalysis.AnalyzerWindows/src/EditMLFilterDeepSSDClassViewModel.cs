/*
 * Maintains the class list of a machine-learning filter editor and the training samples registered
 * under each class, keeping the sample views, the sample folder and the label map held by
 * TrainVM.InformationVM in step. Initialize creates one class and hands this view model to
 * TrainVM. Registering a sample adds it to the annotation map, which returns ids; those ids key
 * both the new sample views and the saved images. Deleting a class or filtering images removes
 * entries from all three places, and the Can* methods gate commands on sample counts, parameter
 * state and whether the map exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class EditMLFilterDeepSSDClassViewModel : EditMLCommonClassViewModel, IDisposable, IEditMLCommonDeepClassViewModel
    {
        /// <summary>
        /// Has one entry, so every class from AddClass gets the caption "Cell".
        /// </summary>
        private List<string> defaultCaptions = new List<string> { "Cell" };
        private TrainSettingViewModel trainSettingViewModel = new TrainSettingViewModel();
        public TrainSettingViewModel TrainVM { get { return trainSettingViewModel; } }
        /// <summary>
        /// Starts with an empty handler, so raising the event never needs a null check; the
        /// argument is the control index, or null after DeleteImages.
        /// </summary>
        public event Action<int?> SampleRegisteredChanged = (item) => { };
        public EditMLFilterDeepSSDClassViewModel() { }
        public void Initialize
            (
            DeepParameter paramter,
            AnalysisMethodName methodName, 
            string basicMode, 
            List<int> defaultInputChannelList, 
            Tuple<decimal, decimal, decimal, int> sizes,
            Tuple<decimal, decimal, decimal, int> detectFactors,
            Tuple<decimal, decimal, decimal, int> splitFactors,
            Tuple<decimal, decimal, decimal, int> splitFactorsZ,
            bool hasAnalysisData, 
            Action windowClose)
        {
            // Runs once, so exactly one default class exists, and is selected, before TrainVM is
            // initialized with this view model.
            for (int i = 0; i < 1; i++)
            {
                AddClass();
            }
            this.TrainVM.Initialize(this, true, null, hasAnalysisData, windowClose);
            this.TrainVM.InitializeDeepParameterForSSD(paramter, methodName, basicMode, defaultInputChannelList,sizes,detectFactors,splitFactors,splitFactorsZ);

        }
        /// <summary>
        /// After removal, labels are renumbered 1..n and names reset, so a class's Label can
        /// change; with three classes, deleting the second turns label 3 into 2. Once mapped, the
        /// deleted class's samples leave the sample folder and the map, and the stored samples are
        /// relabeled the same way.
        /// </summary>
        public override void DeleteClass()
        {
            var reLabelDic = new Dictionary<int, int>();
            // Sample files and map objects are removed while the selected class still holds its
            // old label, before renumbering changes it.
            if (this.TrainVM.IsAlreadyMapped)
            {
                foreach (var s in this.SelectedClassVM.SampleViews)
                {
                    TrainVM.InformationVM.DeleteSampleAtSampleFolder(s.ObjectID);
                }
                TrainVM.InformationVM.RemoveObjectsAtLabel(this.SelectedClassVM.Label);
            }
            this.ClassesVM.Remove(this.SelectedClassVM);
            for (int i = 0; i < this.ClassesVM.Count; i++)
            {
                // Old 1-based label to new 0-based stored label; deleting 2 of 1, 2, 3 maps 3 to 1.
                reLabelDic.Add(this.ClassesVM[i].Label, i);
                this.ClassesVM[i].Label = i + 1;
                this.ClassesVM[i].Name = "MLObject" + (i + 1).ToString();
                this.ClassesVM[i].Caption = "MLObject" + (i + 1).ToString();
                // Colors follow the new position, so a class that moves from index 2 to 1 takes
                // the second default color.
                this.ClassesVM[i].Color = DefalutColors[i % DefalutColors.Count];
            }
            if (this.TrainVM.IsAlreadyMapped)
            {
                // The map is relabeled only after every remaining class is in reLabelDic.
                TrainVM.InformationVM.ReLabelAndSave(reLabelDic);
            }
            CheckCaption();
        }
        public void RegistrateSample(
            int controlIndex,
            Int32Rect rect, BitmapSource bitmapSource, object[] indexLocation)
        {
            // Samples can only be registered once CheackMap succeeds; otherwise the call does
            // nothing.
            if (!TrainVM.CheackMap())
            {
                return;
            }

            if (SelectedClassVM == null)
            {
                return;
            }
            // indexLocation must hold eight boxed values in this order: x, y, width and height as
            // int, filter as string, then gain, phase and channel as int; any other type makes the
            // cast throw.
            int pf_x = (int)indexLocation[0];
            int pf_y = (int)indexLocation[1];
            int pf_width = (int)indexLocation[2];
            int pf_height = (int)indexLocation[3];
            string pf_filter = (string)indexLocation[4];
            int pf_gain = (int)indexLocation[5];
            int pf_phase = (int)indexLocation[6];
            int pf_channel = (int)indexLocation[7];
            List<Int32Rect> rects = new List<Int32Rect>() { rect };
            List<BitmapSource> orgSampleImages = new List<BitmapSource>() { bitmapSource };
            // The returned ids are used both to create the sample views and to name the saved
            // sample images, so later deletion by ObjectID reaches both.
            List<long> ids =
                this.TrainVM.InformationVM.AddCellToAnnotation
                (
                    pf_x, pf_y, pf_width, pf_height, pf_filter,pf_gain,pf_phase,pf_channel,
                    rects, 
                    this.SelectedClassVM.Label, 
                    false
                );
            (this.SelectedClassVM as MLFilterDeepSSDClassViewModel).CreateViewAndRegistrateSample(ids, orgSampleImages, SampleImageWidth);
            //SampleImageの保存
            TrainVM.InformationVM.SaveSampleAtSampleFolder(orgSampleImages, ids);
            // LastView keeps the first image of the latest registration.
            LastView = orgSampleImages[0];
            this.SampleRegisteredChanged(controlIndex);
        }
        /// <summary>
        /// Registers a batch under an explicit label instead of the selected class and leaves
        /// SelectedClassVM unchanged; rects and bitmapSources must be non-empty, since the first
        /// image becomes LastView.
        /// </summary>
        public void RegistrateSample(
            int controlIndex,
            List<Int32Rect>  rects, List<BitmapSource> bitmapSources, object[] indexLocation,int label)
        {
            if (!this.TrainVM.CheackMap())
            {
                return;
            }
            int pf_x = (int)indexLocation[0];
            int pf_y = (int)indexLocation[1];
            int pf_width = (int)indexLocation[2];
            int pf_height = (int)indexLocation[3];
            string pf_filter = (string)indexLocation[4];
            int pf_gain = (int)indexLocation[5];
            int pf_phase = (int)indexLocation[6];
            int pf_channel = (int)indexLocation[7];

            // Single throws unless exactly one class has this label.
            IMLClass selectedClassVM = this.ClassesVM.Single(c => c.Label == label);
            List<long> ids =
                this.TrainVM.InformationVM.AddCellToAnnotation
                (
                    pf_x, pf_y, pf_width, pf_height, pf_filter,pf_gain,pf_phase,pf_channel,
                    rects, 
                    selectedClassVM.Label,
                    true
                );
            (selectedClassVM as MLFilterDeepSSDClassViewModel).CreateViewAndRegistrateSample(ids, bitmapSources, SampleImageWidth);
            TrainVM.InformationVM.SaveSampleAtSampleFolder(bitmapSources, ids);
            LastView = bitmapSources[0];
            this.SampleRegisteredChanged(controlIndex);
        }
        public override void AddClass()
        {
            // The new label is one past the current count; with two classes the new one gets Label
            // 3, Name "Label3", caption "Cell" and DefalutColors[2 % count].
            MLFilterDeepSSDClassViewModel cVM = new MLFilterDeepSSDClassViewModel()
            {
                Label = this.ClassesVM.Count() + 1,
                Name = "Label" + (this.ClassesVM.Count() + 1).ToString(),
                Caption = defaultCaptions[this.ClassesVM.Count() % defaultCaptions.Count],
                Color = DefalutColors[this.ClassesVM.Count() % DefalutColors.Count],
                UpdateCaptionAction = CheckCaption
            };
            this.ClassesVM.Add(cVM);
            // The new class becomes the selection, so single-sample registration goes to it.
            this.SelectedClassVM = cVM;
            CheckCaption();
        }
        public void CreateSampleViewFromMap()
        {

            // With no sample folder nothing is rebuilt and existing views stay as they are.
            if (!Directory.Exists(this.TrainVM.InformationVM.SampleFolder))
            {
                return;
            }
            Dictionary<long, BitmapSource> sampleBitmapSourceDict = new Dictionary<long, BitmapSource>();
            DirectoryInfo subDirectoryInfo = new DirectoryInfo(this.TrainVM.InformationVM.SampleFolder);
            var allFiles = subDirectoryInfo.GetFiles();
            for (int i = 0; i < allFiles.Count(); i++)
            {
                FileInfo f = allFiles[i];
                // The extension test is case-sensitive, so only files ending exactly in ".jpg" are
                // loaded.
                if (f.Extension == ".jpg")
                {
                    // OnLoad reads the whole image into memory, so the file is not held open after
                    // decoding.
                    var decorder = new JpegBitmapDecoder(new Uri(f.FullName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    BitmapFrame frame = decorder.Frames[0];
                    
                    // The file name without its extension must parse as the sample id; "123.jpg"
                    // gives id 123, and a non-numeric name throws.
                    long id = long.Parse(f.Name.Replace(f.Extension, ""));
                    sampleBitmapSourceDict.Add(id, frame);   
                }
            }
            var classLabelVMDict =  new Dictionary<int, MLFilterDeepSSDClassViewModel>();
            foreach (var item in this.ClassesVM)
            {
                // Class views are keyed by their current Label for the lookup below.
                classLabelVMDict.Add(item.Label, item as MLFilterDeepSSDClassViewModel);
            }
            
            //map
            var allCellLabelAndIDList = this.TrainVM.InformationVM.GetAllCellLabelAndID();
            //key label, value list of id / image
            Dictionary<int, List<long>> labelAndIDListDict = new Dictionary<int, List<long>>();
            Dictionary<int, List<BitmapSource>> labelAndImageListDict = new Dictionary<int, List<BitmapSource>>();
            foreach (var item in allCellLabelAndIDList)
            {
                int label = item.Item1;
                long id = item.Item2;
                if (!labelAndIDListDict.ContainsKey(label))
                {
                    labelAndIDListDict.Add(label, new List<long>());
                    labelAndImageListDict.Add(label, new List<BitmapSource>());
                }
                labelAndIDListDict[label].Add(id);
                // Every id in the map needs a loaded jpg with that id, or this lookup throws.
                labelAndImageListDict[label].Add(sampleBitmapSourceDict[id]);
            }
            //publish
            foreach (var label in labelAndIDListDict.Keys)
            {
                // Every label in the map must match a class Label, or this lookup throws; views
                // are built per label, in map order.
                classLabelVMDict[label].CreateViewAndRegistrateSample(labelAndIDListDict[label], labelAndImageListDict[label], this.SampleImageWidth);
            }
        }
        /// <summary>
        /// func decides which samples stay: true keeps a sample, false deletes its file and its map
        /// object.
        /// </summary>
        public override void DeleteImages(Func<MLCommonSampleImage, bool> func)
        {
            foreach (var cVM in this.ClassesVM)
            {
                List<MLCommonSampleImage> createSamples = new List<MLCommonSampleImage>();
                HashSet<long> removeID = new HashSet<long>();
                // Kept samples are collected and written back in their original order, since
                // SampleViews is rebuilt and not edited in place.
                for (int i = 0; i < cVM.SampleViews.Count; i++)
                {
                    var s = cVM.SampleViews[i];
                    if (func(s))
                    {
                        createSamples.Add(s);
                    }
                    else
                    {
                        long id = s.ObjectID;
                        removeID.Add(id);
                        TrainVM.InformationVM.DeleteSampleAtSampleFolder(id);
                    }
                }

                cVM.SampleViews.Clear();
                foreach (var item in createSamples)
                {
                    cVM.SampleViews.Add(item);
                }
                // Map objects are removed per class, after that class's files are gone; an empty
                // set is still passed when nothing was dropped.
                this.TrainVM.InformationVM.RemoveObjectAtObjectID(removeID);
            }
            // Raised once with null, since no single control caused the change.
            this.SampleRegisteredChanged(null);
        }
        public bool CanExcuteTrainCommad()
        {
            foreach (var c in this.ClassesVM)
            {
                // Training needs at least 10 samples in each class, so a class with 9 disables it;
                // with no classes the loop is skipped and the method returns true.
                if ((c as MLFilterDeepSSDClassViewModel).SampleViews.Count < 10)
                {
                    return false;
                }
            }
            return true;

        }
        public override bool CanExcutePreviewCommad()
        {
            if (!TrainVM.ParameterVM.HasParameterBinary)
            {
                return false;
            }
            return true;
        }
        public override bool CanExcuteOKCommad()
        {
            if (!CanExcutePreviewCommad())
            {
                return false;
            }
            // OK is disabled once a map exists, even when preview is allowed.
            if (this.TrainVM.IsAlreadyMapped)
            {
                return false;
            }
            return true;
        }
        public override bool CanExcuteCancelCommad()
        {
            if (!this.TrainVM.IsAlreadyMapped)
            {
                return true;
            }
            // After mapping, Cancel is allowed only while no class has a caption error.
            return !this.ClassesVM.Any(c => c.IsCaptionError);
        }
        //----------------------------------------------------------
        //Implementation of IDispose
        public void Dispose()
        {
            // Each class view model is disposed before TrainVM.
            foreach (var c in this.ClassesVM)
            {
                (c as MLFilterDeepSSDClassViewModel).Dispose();
            }
            this.TrainVM.Dispose();
        }

    }
}
