/*
 * Edits the classes of a feature-based machine learning gate and the labelled feature vectors
 * built from their samples. Initialize restores classes, sample images and vectors from the stored
 * MLFeatureParameter. Each RegistrateSample call then adds one object: it records the object's
 * feature data in ObjectDataDic under the class label and appends a FeatureVector whose
 * SampleIndex points at the new sample image. DeleteClass and DeleteImages keep labels, sample
 * indices and ObjectDataDic keys consistent after removals, and Rebuild regenerates the vectors
 * from ObjectDataDic. UpdateSource and GetParamterForPreview write the classes and vectors into a
 * parameter, for saving or for previewing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// <para>クラス名  ：Editor編集用分類クラスViewModel</para>
    /// <para>概  要</para>
    /// <para>分類クラスViewModel</para>
    /// <para>説明:エディタ編集用の分類クラスViewModel</para>
    /// <para>機能:分類クラスViwModel</para>
    /// </summary>
    public class EditMLGateSVMFeatureClassViewModel : EditMLGateCommonClassViewModel
    {
        /// <summary>
        /// 特徴量ベースの機械学習パラメータ
        /// </summary>
        public MLFeatureParameter MLFeatureParameter
        {
            // Uses an `as` cast, so it yields null when GateParameter is some other parameter
            // type; the members below read it without a null check.
            get { return this.GateParameter as MLFeatureParameter; }
        }

        /// <summary>
        /// Each entry carries a class Label and a SampleIndex, the position of its sample image in
        /// that class's SampleViews; DeleteClass, DeleteImages and Rebuild keep that pairing
        /// intact.
        /// </summary>
        FeatureVectorList featureVectors = new FeatureVectorList();
        /// <summary>
        /// 特徴量のリスト
        /// </summary>
        public FeatureVectorList FeatureVectors
        {
            get { return featureVectors; }
            set { featureVectors = value; }
        }

        /// <summary>
        /// クラスIDごとの選択したオブジェクト辞書
        /// </summary>
        Dictionary<int, Dictionary<long, IFeatureData>> objectDataDic = new Dictionary<int, Dictionary<long, IFeatureData>>();
        /// <summary>
        /// The outer key is the class Label and the inner key is the object ID. It holds only
        /// samples registered through RegistrateSample, so images restored in Initialize have no
        /// entry here. DeleteClass renumbers its keys along with the labels.
        /// </summary>
        public Dictionary<int, Dictionary<long, IFeatureData>> ObjectDataDic
        {
            get { return objectDataDic; }
            set { objectDataDic = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditMLGateSVMFeatureClassViewModel() { }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(AnalysisProtocol protocol, string targetNode, string parentNode, string graphName, List<AssembleGateInfoViewModelBase> gateList, Func<List<AssembleGateInfoViewModelBase>, GateSettingList> getGateSettingList)
        {
            // Base initialization runs before the loop, which reads MLFeatureParameter and
            // GateList.
            InitializeBase<MLFeatureParameter>(protocol, targetNode, parentNode, graphName, gateList, getGateSettingList);
            foreach (MLFeatureClass mlClass in MLFeatureParameter.MLFeatureClassList)
            {
                // Single throws unless exactly one gate of this view model type has the stored
                // class name, so each saved class must match one gate.
                MLGateSVMFeatureClassViewModel gateClass = (MLGateSVMFeatureClassViewModel)this.GateList.Single(gate => gate.Name == mlClass.Name && gate is MLGateSVMFeatureClassViewModel);
                gateClass.IsValid = mlClass.IsValid;
                gateClass.Label = mlClass.Label;

                gateClass.UpdateCaptionAction = new Action(ValidateCaption);
                this.ClassesVM.Add(gateClass);

                // Each stored binary string becomes a square thumbnail. ObjectID -1 marks it as
                // restored rather than registered; DeleteOldImage and NewSampleCount rely on that,
                // and CanCalcFisherSocre leaves it out.
                foreach (string subImageBinaryString in mlClass.BitmapInfoList)
                {

                    var subImage = MLGateCommonClassViewModel.MLSampleImage.FromBinaryString(subImageBinaryString);
                    MLGateCommonClassViewModel.MLSampleImage info = new MLGateCommonClassViewModel.MLSampleImage()
                    {
                        BitmapSource = subImage,
                        Width = SampleImageWidth,
                        Height = SampleImageWidth,
                        IsSelected = false,
                        ObjectID = -1,
                    };


                    gateClass.SampleViews.Add(info);
                }

            }

            // Takes the stored vectors as the working list, so restored samples keep their vectors
            // even though they have no feature data in ObjectDataDic.
            this.FeatureVectors = this.MLFeatureParameter.FeatureVectorList;
            // A new gate starts with two empty classes, the minimum that CanExcutePreviewCommad
            // accepts.
            if (ClassesVM.Count == 0)
            {
                AddClass();
                AddClass();
            }
        }

        /// <summary>
        /// パラメータ用インスタンス生成
        /// </summary>
        protected override IGateParameter CreateParameterInstance()
        {
            return new MLFeatureParameter();
        }

        protected override MLGateCommonClassViewModel GetClassViewModel(string caption, string name, System.Windows.Media.Color color)
        {
            // Labels are 1-based and follow the class count, so with two classes the new one gets
            // Label 3. DeleteClass renumbers them so the sequence has no gaps. The new class gets
            // no parameter Source.
            return new MLGateSVMFeatureClassViewModel(caption, name, TargetNode, ParentNode, GraphName, color, null, new Action(ValidateCaption)) { Label = ClassesVM.Count() + 1 };
        }

        /// <summary>
        /// クラス削除
        /// </summary>
        public override void DeleteClass()
        {
            // Keeps only the vectors of the surviving classes; their labels are remapped further
            // down.
            FeatureVectorList newVectors = new FeatureVectorList();
            foreach (var vector in this.FeatureVectors)
            {
                if (vector.Label != SelectedClassVM.Label)
                {
                    newVectors.Add(vector);
                }
            }
            // Removed before remapping, so every key left in the dictionary is a surviving label
            // and is found in labelDic below.
            ObjectDataDic.Remove(SelectedClassVM.Label);

            this.GateList.Remove(this.SelectedClassVM as MLGateCommonClassViewModel);
            this.ClassesVM.Remove(this.SelectedClassVM);

            //dic of oldLabel : newLabel
            Dictionary<int, int> labelDic = new Dictionary<int, int>();
            // Renumbers the remaining classes 1..n in list order and records the old-to-new
            // mapping in labelDic. Example: classes 1, 2 and 3 with class 2 deleted leave 1 and 3,
            // giving labelDic {1→1, 3→2}, so class 3 becomes 2. Only the first class keeps
            // MLFeatureParameter as its Source; the others get null.
            for (int index = 0; index < this.ClassesVM.Count; index++)
            {
                labelDic.Add(this.ClassesVM[index].Label, index + 1);
                this.ClassesVM[index].Label = index + 1;

                if (index == 0)
                {
                    (this.ClassesVM[index] as MLGateSVMFeatureClassViewModel).Source = this.MLFeatureParameter;
                }
                else
                {
                    (this.ClassesVM[index] as MLGateSVMFeatureClassViewModel).Source = null;
                }
            }

            // Only labels change here; SampleIndex values stay valid because each class keeps its
            // own images in their order.
            foreach (var vector in newVectors)
            {
                vector.Label = labelDic[vector.Label];
            }

            this.FeatureVectors.Clear();
            this.FeatureVectors = newVectors;

            // Built as a new dictionary because keys cannot be changed while it is enumerated, and
            // a remapped key could clash with one that has not been moved yet.
            var tmpObjectDataDic = new Dictionary<int, Dictionary<long, IFeatureData>>();
            foreach (var record in ObjectDataDic)
            {
                tmpObjectDataDic.Add(labelDic[record.Key], record.Value);
            }

            ObjectDataDic = tmpObjectDataDic;

            this.ValidateCaption();
        }

        /// <summary>
        /// Rejects, in this order: no image shown, no class selected, an object already in this
        /// class, and an object already in another class. Each rejection sets ErrorMessage and
        /// returns without changing anything.
        /// </summary>
        public  void RegistrateSample(RegionViewModel regionViewModel, System.Windows.Media.Imaging.BitmapSource bitmapSource)
        {
            if (bitmapSource == null)
            {
                this.ErrorMessage = "Please display the image.";
                return;
            }

            if (this.SelectedClassVM == null)
            {
                this.ErrorMessage = "Please select a class.";
                return;
            }

            var objectID = regionViewModel.LinkTreeSource.FeatureDataID;

            // The same-class check comes first so that it gets its own message; the loop below
            // would otherwise catch it too.
            if (this.objectDataDic.ContainsKey(this.SelectedClassVM.Label) && this.objectDataDic[this.SelectedClassVM.Label].ContainsKey(objectID))
            {
                this.ErrorMessage = "You clicked the same.";
                return;
            }

            foreach (var item in this.objectDataDic)
            {
                if (item.Value.ContainsKey(objectID))
                {
                    this.ErrorMessage = "This is in another class.";
                    return;
                }
            }

            var featureData = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.SelectObject(this.TargetNode, objectID, false) as IFeatureData;
            // SampleIndex is the current SampleViews count, which is the index the new image gets
            // when CreateViewAndRegistrateSample adds it. With 3 images already in the class, the
            // vector gets index 3.
            var feature = this.MakeFeatureVector(featureData, this.SelectedClassVM.Label, this.SelectedClassVM.SampleViews.Count);
            // The inner dictionary is created on a class's first registration.
            if (!this.objectDataDic.ContainsKey(this.SelectedClassVM.Label))
            {
                this.objectDataDic.Add(this.SelectedClassVM.Label, new Dictionary<long, IFeatureData>());
            }
            this.objectDataDic[this.SelectedClassVM.Label].Add(objectID, featureData);

            this.FeatureVectors.Add(feature);
            (this.SelectedClassVM as MLGateCommonClassViewModel).CreateViewAndRegistrateSample(regionViewModel.LinkTreeSource.FeatureDataID, bitmapSource, SampleImageWidth);
            this.LastView = bitmapSource;
            // Clears any earlier error once the sample is stored.
            ErrorMessage = "";
        }

        /// <summary>
        /// Values follow FeatureInfoList and then ExpressionFeatureInfoList, so vectors built under
        /// the same FeatureSetting have the same length and order. Each value is read from
        /// data.DataDic under the feature's name and converted to float. Example: two plain
        /// features and one expression feature give a three-element DataList.
        /// </summary>
        private FeatureVector MakeFeatureVector(IFeatureData data, int label, int count)
        {
            var featureSetting = MLFeatureParameter.FeatureSetting;

            List<float> list = new List<float>();
            foreach (var feature in featureSetting.FeatureInfoList)
            {
                var dataValue = Convert.ToSingle(data.DataDic[feature.ToName(feature.TargetObjectName)]);
                list.Add(dataValue);
            }

            foreach (var feature in featureSetting.ExpressionFeatureInfoList)
            {
                var dataValue = Convert.ToSingle(data.DataDic[feature.ToName(feature.TargetObjectName)]);
                list.Add(dataValue);
            }


            var featureVector = new FeatureVector() { Label = label, DataList = list, SampleIndex = count };

            return featureVector;
        }


        /// <summary>
        /// func returns true for images to keep. Kept images are renumbered in order, and their
        /// vectors are cloned with the new SampleIndex. Removed images lose their vectors and their
        /// ObjectDataDic entry. Example: keeping images 0 and 2 of a class moves image 2's vectors
        /// to SampleIndex 1.
        /// </summary>
        public override void DeleteImages(Func<MLCommonSampleImage, bool> func)
        {
            FeatureVectorList newVectors = new FeatureVectorList();

            foreach (var classVM in ClassesVM)
            {
                List<MLGateCommonClassViewModel.MLSampleImage> validImages = new List<MLGateCommonClassViewModel.MLSampleImage>();

                // Groups every vector by label and then by sample index. It is rebuilt for each
                // class from FeatureVectors, which stays unchanged until it is replaced after the
                // loop.
                Dictionary<int, Dictionary<int, List<FeatureVector>>> dlDic = new Dictionary<int, Dictionary<int, List<FeatureVector>>>();

                foreach (var vector in this.FeatureVectors)
                {
                    if (!dlDic.ContainsKey(vector.Label))
                    {
                        dlDic.Add(vector.Label, new Dictionary<int, List<FeatureVector>>());
                    }
                    if (!dlDic[vector.Label].ContainsKey(vector.SampleIndex))
                    {
                        dlDic[vector.Label][vector.SampleIndex] = new List<FeatureVector>();
                    }
                    dlDic[vector.Label][vector.SampleIndex].Add(vector);
                }
                for (int i = 0; i < classVM.SampleViews.Count; i++)
                {
                    MLCommonSampleImage image = classVM.SampleViews[i];
                    if (func(image))
                    {
                        validImages.Add(image as MLGateCommonClassViewModel.MLSampleImage);
                        int newID = validImages.Count - 1;
                        List<FeatureVector> vectors = dlDic.ContainsKey(classVM.Label) && dlDic[classVM.Label].ContainsKey(i) ? dlDic[classVM.Label][i] : null;
                        if (vectors != null)
                        {
                            foreach (var newVector in vectors)
                            {
                                var vector = newVector.Clone() as FeatureVector;
                                vector.SampleIndex = newID;
                                newVectors.Add(vector);
                            }
                        }
                    }
                    else
                    {
                        var objectID = image.ObjectID;
                        if (this.ObjectDataDic.ContainsKey(classVM.Label) && this.ObjectDataDic[classVM.Label].ContainsKey(objectID))
                        {
                            this.ObjectDataDic[classVM.Label].Remove(objectID);
                        }

                    }

                }

                // Refilled with the kept images only, so their positions match the new SampleIndex
                // values given above.
                classVM.SampleViews.Clear();
                foreach (var image in validImages)
                {
                    classVM.SampleViews.Add(image);
                }
            }


            // Vectors not copied above are dropped here, including any whose label matches no
            // class.
            FeatureVectors.Clear();
            FeatureVectors.AddRange(newVectors.ToList());

        }


        public void DeleteOldImage()
        {
            // Keeps only images whose ObjectID is not -1, which removes the images restored from
            // the saved parameter together with their vectors.
            var func = new Func<MLCommonSampleImage, bool>(para => { return para.ObjectID != -1; });
            DeleteImages(func);
        }

        /// <summary>
        /// Regenerates every vector from ObjectDataDic with the current FeatureSetting, numbering
        /// SampleIndex from 0 for each class in SampleViews order. Each sample image needs an entry
        /// in ObjectDataDic under its class label. A restored image (ObjectID -1) has none, so the
        /// dictionary indexer throws KeyNotFoundException; such images must be removed first, for
        /// example with DeleteOldImage.
        /// </summary>
        public void Rebuild()
        {
            FeatureVectors.Clear();
            foreach (var classVM in ClassesVM)
            {
                int sampleIndex = 0;
                foreach (var image in classVM.SampleViews)
                {
                    long objectID = image.ObjectID;

                    IFeatureData featureData = this.ObjectDataDic[classVM.Label][objectID];
                    var featureVector = MakeFeatureVector(featureData, classVM.Label, sampleIndex);

                    FeatureVectors.Add(featureVector);
                    sampleIndex++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the edited parameter's class list, storing each sample image as a binary
        /// string, the form that Initialize reads back. It then replaces the parameter's vector
        /// list.
        /// </summary>
        public override void UpdateSource()
        {
            this.MLFeatureParameter.MLFeatureClassList.Clear();
            foreach (var classVM in ClassesVM)
            {
                MLFeatureClass mlClass = new MLFeatureClass()
                {
                    Caption = classVM.Caption.Trim(),
                    Label = classVM.Label,
                    Name = classVM.Name,
                    IsValid = (classVM as MLGateCommonClassViewModel).IsValid,
                };

                foreach (var sampleImage in classVM.SampleViews)
                {
                    var image = (sampleImage as MLGateCommonClassViewModel.MLSampleImage).ToBinaryString();
                    mlClass.BitmapInfoList.Add(image);
                }

                this.MLFeatureParameter.MLFeatureClassList.Add(mlClass);
            }

            var featureVectorList = FeatureVectorList.GetInstance(this.FeatureVectors.GetElement());

            this.MLFeatureParameter.FeatureVectorList = featureVectorList;
        }

        /// <summary>
        /// Builds the same class data as UpdateSource, but on ParameterClone and without any sample
        /// images.
        /// </summary>
        public override IGateParameter GetParamterForPreview()
        {
            MLFeatureParameter mlParameter = MLFeatureParameter.ParameterClone();

            foreach (var classVM in ClassesVM)
            {
                MLFeatureClass mlClass = new MLFeatureClass()
                {
                    Caption = classVM.Caption.Trim(),
                    Label = classVM.Label,
                    Name = classVM.Name,
                    IsValid = (classVM as MLGateCommonClassViewModel).IsValid,
                };
                mlParameter.MLFeatureClassList.Add(mlClass);
            }

            var featureVectorList = FeatureVectorList.GetInstance(this.FeatureVectors.GetElement());

            mlParameter.FeatureVectorList = featureVectorList;

            return mlParameter;
        }

        /// <summary>
        /// Preview requires CanCommit, at least two classes, at least one plain or expression
        /// feature, and at least one vector per class. Example: classes 1 and 2 with vectors
        /// labelled only 1 give false.
        /// </summary>
        public override bool CanExcutePreviewCommad()
        {
            if (!this.CanCommit)
            {
                return false;
            }

            if (ClassesVM.Count() <= 1)
            {
                return false;
            }

            var setting = MLFeatureParameter.FeatureSetting;
            if (setting.FeatureInfoList.Count == 0 && setting.ExpressionFeatureInfoList.Count == 0)
            {
                return false;
            }


            bool allClassesHaveData = true;
            foreach (var classVM in ClassesVM)
            {
                bool isContain = false;
                foreach (var vector in this.FeatureVectors)
                {
                    if (vector.Label == classVM.Label)
                    {
                        isContain = true;
                        break;
                    }
                }

                if (!isContain)
                {
                    allClassesHaveData = false;
                    break;
                }
            }
            return allClassesHaveData;
        }

        /// <summary>
        /// OK uses exactly the preview conditions.
        /// </summary>
        public override bool CanExcuteOKCommad()
        {
            return (this.CanExcutePreviewCommad());
        }

        /// <summary>
        /// Needs at least two classes, each with at least two sample images whose ObjectID is above
        /// 0, so restored images (ObjectID -1) don't count. Example: a class with only one
        /// registered sample gives false.
        /// </summary>
        public bool CanCalcFisherSocre ()
        {
            if (ClassesVM.Count() <= 1)
            {
                return false;
            }

            foreach (var classVM in ClassesVM)
            {
                var imagesWithID = classVM.SampleViews.Where(sample => sample.ObjectID > 0);
                if (imagesWithID == null || imagesWithID != null && imagesWithID.Count() <= 1)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
