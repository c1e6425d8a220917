/*
 * Edits a deep-image machine-learning gate: one class view model per DeepImageClass, sample images
 * the user registers by clicking cells, and a TrainSettingViewModel that keeps sample files,
 * annotations and training settings. Initialize binds the classes stored in DeepImageParameter and
 * sets up TrainVM. RegistrateSample vets a click, adds a sample view, saves the image and writes
 * annotations. DeleteClass and DeleteImages remove that data again from disk, from the annotation
 * store and from ObjectDataDic. Class view models use 1-based labels and DeepImageParameter uses
 * 0-based ones. UpdateParameter converts back when writing classes to the live parameter or to a
 * preview clone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.ExportImageParameter;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class EditMLGateDeepImageClassViewModel : EditMLGateCommonClassViewModel, IDisposable, IEditMLCommonDeepClassViewModel
    {
        private TrainSettingViewModel trainSettingViewModel = new TrainSettingViewModel();

        public TrainSettingViewModel TrainVM
        {
            get
            {
                return trainSettingViewModel;
            }
        }

        /// <summary>
        /// Valid only after InitializeBase has set GateParameter; the as-cast yields null if
        /// GateParameter is some other parameter type.
        /// </summary>
        public DeepImageParameter DeepImageParameter
        {
            get
            {
                return GateParameter as DeepImageParameter;
            }
        }

        /// <summary>
        /// Maps each 1-based class label to the feature data IDs already registered under it.
        /// CheackClickedCell uses it to reject a cell clicked twice or already in another class.
        /// The field and the property are used interchangeably, and DeleteClass swaps in a whole
        /// new dictionary.
        /// </summary>
        private Dictionary<int, HashSet<Int64>> objectDataDic = new Dictionary<int, HashSet<Int64>>();

        public Dictionary<int, HashSet<Int64>> ObjectDataDic
        {
            get
            {
                return objectDataDic;
            }
            set
            {
                objectDataDic = value;
            }
        }



        public EditMLGateDeepImageClassViewModel()
        {
        }



        /// <summary>
        /// InitializeBase runs first so that GateParameter and GateList exist. Each stored class
        /// must match exactly one MLGateDeepImageClassViewModel with the same Name in GateList, or
        /// Single throws.
        /// </summary>
        public void Initialize(AnalysisProtocol protocol, string targetNode, string parentNode, string graphName, List<AssembleGateInfoViewModelBase> gateList, Func<List<AssembleGateInfoViewModelBase>, GateSettingList> getGateSettingList, Action windowClose)
        {
            base.InitializeBase<DeepImageParameter>(protocol, targetNode, parentNode, graphName, gateList, getGateSettingList);
            foreach (var info in DeepImageParameter.DeepImageClassList)
            {
                MLGateDeepImageClassViewModel gateVM =
                    GateList.Single(gate => gate.Name == info.Name && gate is MLGateDeepImageClassViewModel) as MLGateDeepImageClassViewModel;
                gateVM.IsValid = info.IsValid;
                // Converts the stored 0-based label to the 1-based label the view models use; a
                // stored label of 0 becomes 1, and UpdateParameter subtracts 1 again.
                gateVM.Label = info.Label + 1;
                gateVM.UpdateCaptionAction = ValidateCaption;
                ClassesVM.Add(gateVM);
            }

            TrainVM.Initialize(this, true, targetNode, true, windowClose);
            TrainVM.InitializeDeepImageParameterForGate(DeepImageParameter);
        }



        protected override IGateParameter CreateParameterInstance()
        {
            return new DeepImageParameter();
        }



        /// <summary>
        /// A new class takes the next 1-based label, so with two classes present it gets label 3.
        /// </summary>
        protected override MLGateCommonClassViewModel GetClassViewModel(string caption, string name, System.Windows.Media.Color color)
        {
            return new MLGateDeepImageClassViewModel(caption, name, TargetNode, ParentNode, GraphName, color, null, ValidateCaption)
            {
                Label = ClassesVM.Count() + 1
            };
        }



        /// <summary>
        /// The label-to-ID map is emptied with the classes, so IDs from removed classes no longer
        /// block a cell from being registered again.
        /// </summary>
        public override void RemoveAllClass()
        {
            ObjectDataDic.Clear();
            base.RemoveAllClass();
        }



        /// <summary>
        /// Removes files, annotations and map entries under the selected class's old label before
        /// relabelling, because relabelling changes which label they would be found under.
        /// </summary>
        public override void DeleteClass()
        {
            // 画像削除
            foreach (var view in SelectedClassVM.SampleViews)
            {
                // 画像ファイルがローカルにあれば削除する
                string fileName = view.ObjectID.ToString() + ".jpg";
                // Sample files are named by object ID plus ".jpg", the same pattern
                // CreateSampleViewFromMap parses back.
                var path = Path.Combine(TrainVM.InformationVM.SampleFolder, fileName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            // アノテーション、オブジェクト削除
            TrainVM.InformationVM.RemoveObjectsAtLabel(SelectedClassVM.Label);

            // ラベルとオブジェクト削除
            ObjectDataDic.Remove(SelectedClassVM.Label);

            // 削除
            GateList.Remove(SelectedClassVM as MLGateCommonClassViewModel);
            ClassesVM.Remove(SelectedClassVM);
            // ラベル更新
            var ReLabelDic = new Dictionary<int, int>();
            // ReLabelDic maps each remaining class's old label to its new 0-based position, and
            // the new label is that position plus one. For example, deleting label 2 of labels 1,
            // 2 and 3 gives {1: 0, 3: 1}, and the labels become 1 and 2.
            for (int i = 0; i < ClassesVM.Count; i++)
            {
                ReLabelDic.Add(ClassesVM[i].Label, i);
                ClassesVM[i].Label = i + 1;

                // Only the first class holds the gate parameter as Source; every other class has
                // it cleared.
                if (i == 0)
                {
                    (ClassesVM[i] as MLGateDeepImageClassViewModel).Source = DeepImageParameter;
                }
                else
                {
                    (ClassesVM[i] as MLGateDeepImageClassViewModel).Source = null;
                }
            }

            // ラベルを更新してセーブ
            TrainVM.InformationVM.ReLabelAndSave(ReLabelDic);

            // Runs after ReLabelAndSave, so the saved train setting reflects the renumbered
            // classes.
            TrainVM.InformationVM.UpdateCaptionAndSaveTrainSetting();

            // Re-keys the map with the new labels: in the example above, old key 3 becomes
            // ReLabelDic[3] + 1 = 2. Keys not found in ReLabelDic are dropped.
            Dictionary<int, HashSet<Int64>> newObjectDataDic = new Dictionary<int, HashSet<long>>();
            foreach (var info in ObjectDataDic)
            {
                if (ReLabelDic.ContainsKey(info.Key))
                {
                    newObjectDataDic.Add(ReLabelDic[info.Key] + 1, info.Value);
                }
            }
            ObjectDataDic = newObjectDataDic;

            ValidateCaption();
        }



        /// <summary>
        /// Returns early when TrainVM.CheackMap or CheackClickedCell fails; the latter also records
        /// the ID in ObjectDataDic. indexLocation must hold block, well, column and row as int,
        /// object type as string, then t, f and a indexes as int, or the casts throw.
        /// </summary>
        public void RegistrateSample(RegionViewModel regionViewModel, BitmapSource bitmapSource, object[] indexLocation)
        {
            // 注釈用の画像を作成
            if (!TrainVM.CheackMap()) return;
            var featureDataID = regionViewModel.LinkTreeSource.FeatureDataID;
            
            if (!CheackClickedCell(featureDataID, bitmapSource)) return;
            (SelectedClassVM as MLGateCommonClassViewModel).CreateViewAndRegistrateSample(regionViewModel.LinkTreeSource.FeatureDataID, bitmapSource, SampleImageWidth);

            // サンプル画像を保存
            TrainVM.InformationVM.SaveSampleAtSampleFolder(new List<BitmapSource>() { bitmapSource }, new List<Int64>() { featureDataID });

            // Clears any message left by an earlier rejected click.
            LastView = bitmapSource;
            ErrorMessage = "";

            // アノテーションの保存
            var blockID = (int)indexLocation[0];
            var wellID = (int)indexLocation[1];
            var column = (int)indexLocation[2];
            var row = (int)indexLocation[3];
            var objectType = (string)indexLocation[4];
            var tIndex = (int)indexLocation[5];
            var fIndex = (int)indexLocation[6];
            var aIndex = (int)indexLocation[7];

            var scaleZAndSourceZIDAndRectDic = SearchRectAndZ(blockID, wellID, column, row, tIndex, fIndex, aIndex, featureDataID, TargetNode);
            // One annotation is added per Z entry returned. An empty result, when the target node
            // has no link trees here, adds none, while the sample view and saved image above
            // remain.
            foreach (var info in scaleZAndSourceZIDAndRectDic)
            {
                var scaleZ = info.Key;
                var rect = info.Value;

                TrainVM.InformationVM.AddCellToAnnotation(blockID, wellID, column, row, objectType, tIndex, fIndex, scaleZ, rect, featureDataID, regionViewModel.LinkTreeSource.ObjectID, SelectedClassVM.Label);

            }

        }
        /// <summary>
        /// クリックした細胞はこのモードで初めての使用か?
        /// </summary>
        private bool CheackClickedCell(Int64 featureDataID, BitmapSource bitmapSource)
        {
            if (bitmapSource == null)
            {
                ErrorMessage = "Please display the image.";
                return false;
            }
            if (SelectedClassVM == null)
            {
                ErrorMessage = "Please select a class.";
                return false;
            }
            if (objectDataDic.ContainsKey(SelectedClassVM.Label)
                && objectDataDic[SelectedClassVM.Label].Contains(featureDataID))
            {
                ErrorMessage = "You clicked the same.";
                return false;
            }
            foreach (var info in objectDataDic)
            {
                if (info.Value.Contains(featureDataID))
                {
                    ErrorMessage = "This is in another class.";
                    return false;
                }
            }
            if (!ObjectDataDic.ContainsKey(SelectedClassVM.Label))
            {
                ObjectDataDic.Add(SelectedClassVM.Label, new HashSet<Int64>());
            }
            objectDataDic[SelectedClassVM.Label].Add(featureDataID);
            return true;
        }

        /// <summary>
        /// Loads the Y regions and link trees for the position from RegionDB. When the target node
        /// has link trees, it resolves the parent object ID through TreeUIDDic, which throws if
        /// featureID is absent. It then passes the Z range and both dictionaries to the train
        /// setting provider.
        /// </summary>
        private Dictionary<int, System.Windows.Int32Rect> SearchRectAndZ(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int z_index, Int64 featureID, string targetNode)
        {
            RegionDB RegionDB = WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;
            var YRegionsDic = RegionDB.GetYRegions(colmun, row, f_index, t_index, z_index);
            var LinkTreesDic = RegionDB.GetLinkTrees(colmun, row, f_index, t_index, z_index);
            if (LinkTreesDic.ContainsKey(TargetNode))
            {
                var LinkTrees = LinkTreesDic[TargetNode];
                var ParentFeatureID = LinkTrees.TreeUIDDic[featureID].ObjectID;

                // The initial value is overwritten by GetZList's out parameter.
                var stepZ = 1;
                var measurementBlock = WindowItemProvider.ViewMeasurement.MeasurementBlock;
                var analysisZStack = WindowItemProvider.ViewMeasurement.AnalysisData.Protocol.AnalysisRangeSetting.AnalysisZStack;
                var zTarget = WindowItemProvider.ViewMeasurement.AnalysisData.Protocol.ChannelSetting.ZTarget;
                var currentZList = TrainSettingProvider.GetZList(measurementBlock, analysisZStack, zTarget, out stepZ);
                // Holds the first and last Z of the current list and the step; First and Last
                // throw if GetZList returns an empty list.
                var scaleZAndZIndexAndStepZ = new Tuple<int, int, int>(currentZList.First(), currentZList.Last(), stepZ);
                

                return TrainVM.TrainSettingProvider.SearchRectAndZ(blockID, wellID, row, colmun, t_index, f_index, scaleZAndZIndexAndStepZ, featureID, ParentFeatureID, YRegionsDic, LinkTrees);
            }
            else
            {
                return new Dictionary<int, System.Windows.Int32Rect>();
            }

        }

        /// <summary>
        /// For each class, views for which func returns true go into deleteList and are put back
        /// after the clear. Every other view leaves the class view, ObjectDataDic, the sample
        /// folder and, in one batch per class, the database.
        /// </summary>
        public override void DeleteImages(Func<MLCommonSampleImage, bool> func)
        {
            foreach (var info in ClassesVM)
            {
                var deleteList = new List<MLGateCommonClassViewModel.MLSampleImage>();

                var objectIDHash = new HashSet<Int64>();
                for (int i = 0; i < info.SampleViews.Count; i++)
                {
                    MLCommonSampleImage view = info.SampleViews[i];
                    if (func(view))
                    {
                        // The as-cast yields null for a view that is not an MLSampleImage.
                        deleteList.Add(view as MLGateCommonClassViewModel.MLSampleImage);
                    }
                    else // オブジェクトを削除するためにオブジェクトIDを取得
                    {
                        var objectID = view.ObjectID;
                        if (ObjectDataDic.ContainsKey(info.Label) && ObjectDataDic[info.Label].Contains(objectID))
                        {
                            ObjectDataDic[info.Label].Remove(objectID);
                        }
                        objectIDHash.Add(objectID);

                        // ローカルにある画像ファイルを削除
                        TrainVM.InformationVM.DeleteSampleAtSampleFolder(objectID);
                    }
                }
                // 該当の画像をビューから削除
                info.SampleViews.Clear();
                foreach (var sample in deleteList)
                {
                    info.SampleViews.Add(sample);
                }
                //DBからオブジェクトを削除
                TrainVM.InformationVM.RemoveObjectAtObjectID(objectIDHash);
            }

        }




        /// <summary>
        /// Writes classes into the live parameter, while GetParamterForPreview writes into a clone
        /// and leaves the live parameter as it was.
        /// </summary>
        public override void UpdateSource()
        {
            UpdateParameter(DeepImageParameter);
        }


        public override IGateParameter GetParamterForPreview()
        {
            var deepImageParameter = this.DeepImageParameter.Clone() as DeepImageParameter;
            UpdateParameter(deepImageParameter);
            return deepImageParameter;
        }
        
        /// <summary>
        /// Replaces the whole class list; captions are trimmed and labels are converted back to
        /// 0-based.
        /// </summary>
        private void UpdateParameter(DeepImageParameter target)
        {
            target.DeepImageClassList.Clear();
            foreach (var classVM in ClassesVM)
            {
                DeepImageClass info = new DeepImageClass()
                {
                    Caption = classVM.Caption.Trim(),
                    Label = classVM.Label - 1,
                    Name = classVM.Name,
                    IsValid = (classVM as MLGateCommonClassViewModel).IsValid
                };
                target.DeepImageClassList.Add(info);
            }
        }
        

        public override bool CanExcutePreviewCommad()
        {
            if (!CanCommit) return false;
            return TrainVM.ParameterVM.HasParameterBinary;
        }



        /// <summary>
        /// OK additionally requires that TrainVM is not already mapped.
        /// </summary>
        public override bool CanExcuteOKCommad()
        {
            return CanExcutePreviewCommad() && !TrainVM.IsAlreadyMapped;
        }


        /// <summary>
        /// Cancel is always allowed before mapping; afterwards it is blocked while any class
        /// caption has an error.
        /// </summary>
        public override bool CanExcuteCancelCommad()
        {
            if (!TrainVM.IsAlreadyMapped) return true;
            return !ClassesVM.Any(c => c.IsCaptionError);
        }




        /// <summary>
        /// At least one class must remain, so deletion needs two or more.
        /// </summary>
        public override bool CanDeleteClassExcute()
        {
            return ClassesVM.Count() > 1;
        }

        /// <summary>
        /// Loads every .jpg in the sample folder, keyed by the file name without extension parsed
        /// as Int64; a non-numeric name makes Parse throw. BitmapCacheOption.OnLoad reads each file
        /// fully during decoding.
        /// </summary>
        public void CreateSampleViewFromMap()
        {
            if (!Directory.Exists(TrainVM.InformationVM.SampleFolder)) return;
            // 画像を持ってくる
            var id_imageDic = new Dictionary<Int64, BitmapSource>();
            DirectoryInfo di = new DirectoryInfo(TrainVM.InformationVM.SampleFolder);
            FileInfo[] fiArray = di.GetFiles();
            for (int i = 0; i < fiArray.Count(); i++)
            {
                FileInfo fi = fiArray[i];
                if (fi.Extension == ".jpg")
                {
                    Uri uri = new Uri(fi.FullName);
                    var bitmap = new JpegBitmapDecoder(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    var bitmapFrame = bitmap.Frames[0];

                    Int64 objectID = Int64.Parse(fi.Name.Replace(fi.Extension, ""));
                    id_imageDic.Add(objectID, bitmapFrame);
                }

            }

            //画像を各クラスに登録する
            var label_ClassVMDic = new Dictionary<int, MLGateCommonClassViewModel>();
            foreach (var info in ClassesVM)
            {
                label_ClassVMDic.Add(info.Label, info as MLGateCommonClassViewModel);
            }
            // Each stored label and ID that has a loaded image becomes a sample view in the class
            // with that label; a stored label with no class makes the dictionary lookup throw.
            foreach (var info in TrainVM.InformationVM.GetAllCellLabelAndID())
            {
                var label = info.Item1;
                var ObjectID = info.Item2;

                if (id_imageDic.ContainsKey(ObjectID))
                {
                    label_ClassVMDic[label].CreateViewAndRegistrateSample(ObjectID, id_imageDic[ObjectID], SampleImageWidth);
                }

            }
        }




        /// <summary>
        /// Training needs at least two classes and at least three samples in each; two classes with
        /// 3 and 2 samples give false.
        /// </summary>
        public bool CanExcuteTrainCommad()
        {
            if (ClassesVM.Count <= 1) return false;
            foreach (var classVM in ClassesVM)
            {
                if (classVM.SampleViews.Count < 3) return false;
            }
            return true;

        }

        /// <summary>
        /// Disposes the base first, then the train setting view model.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();
            TrainVM.Dispose();
        }
    }
}
