/*
 * Edits the classes of an ML parameter and the feature vectors recorded for their sample images.
 * Initialize builds one class view per stored class and must run before the other methods, because
 * they read Source. FeatureVectors is one flat list in which each vector carries a class Label and
 * a SampleIndex, its sample's position in that class's SampleViews. RegistrateSample and Rebuild
 * compute vectors through Provider, so it must be set first. DeleteClass and DeleteImages renumber
 * labels and indices so vectors stay aligned with class and sample positions. UpdateSource and
 * GetMLParamterForPreview write the edits into a clone of Source.
 */
using System;
using System.Collections.Generic;
using System.Linq;



using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Image;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// クラス編集に関するビューモデルクラス
    /// </summary>
    public class EditMLFilterSVMSegClassViewModel : EditMLCommonClassViewModel, IDisposable
    {
        /// <summary>
        /// ロガー
        /// </summary>
        public LogProvider Logger => AppProvider.Current.Logger;

        /// <summary>
        /// プロバイダ
        /// </summary>
        private MLFilterSVMSegProvider provider;

        /// <summary>
        /// プロバイダ
        /// </summary>
        public MLFilterSVMSegProvider Provider
        {
            get
            {
                return this.provider;
            }
            set
            {
                this.provider = value;
            }
        }

        /// <summary>
        /// ソース（元情報）
        /// </summary>
        private MLParameter source;
        /// <summary>
        /// ソース（元情報）
        /// </summary>
        public MLParameter Source
        {
            get
            {
                return source;
            }
            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// 特徴ベクトルリスト
        /// </summary>
        private Model.FeatureVectorList featureVectors = new FeatureVectorList();
        /// <summary>
        /// 特徴ベクトルリスト
        /// </summary>
        public Model.FeatureVectorList FeatureVectors
        {
            get
            {
                return this.featureVectors;
            }
            set
            {
                this.featureVectors = value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditMLFilterSVMSegClassViewModel()
        {
        }

        /// <summary>
        /// ベースパラメータの設定
        /// </summary>
        /// <param name="paramter"></param>
        public void Initialize(MLParameter paramter)
        {
            // Source is set first because registering the stored samples below reads
            // Source.DisplayWidth.
            this.Source = paramter;

            foreach (MLClass obj in paramter.MLClassList)
            {
                MLFilterSVMSegClassViewModel classView = new MLFilterSVMSegClassViewModel();
                classView.Label = obj.Label;
                classView.IsValid = obj.IsValid;
                classView.Name = obj.Name;
                classView.Caption = obj.Caption;
                // Colors cycle by position: with four default colors, the fifth class (Count 4)
                // gets index 0 again.
                classView.Color = this.DefalutColors[this.ClassesVM.Count() % this.DefalutColors.Count];
                this.ClassesVM.Add(classView);

                foreach (YImageInfo imageInfo in obj.ImageList)
                {
                    // The decoded image is handed to the class view, which keeps it as SampleImage
                    // and disposes it later.
                    YImage image = Welbetor.LS.PFAnalysis.Image.YImage.FromBinaryString(imageInfo.Image);
                    // Samples are appended in stored order, so each sample's position here is what
                    // DeleteImages and Rebuild use as its SampleIndex.
                    classView.CreateViewAndRegistrateSample(image, imageInfo.Min, imageInfo.Max, this.SampleImageWidth, Source.DisplayWidth);
                }
            }
            // Later edits act on the object returned by Clone, not on paramter.FeatureVectorList,
            // until UpdateSource writes a new list.
            this.FeatureVectors = (FeatureVectorList)paramter.FeatureVectorList.Clone();

            // An empty parameter starts with two default classes, the fewest that
            // CanExcutePreviewCommad accepts.
            if (this.ClassesVM.Count == 0)
            {
                this.AddClass();
                this.AddClass();
            }
        }

        /// <summary>
        /// クラス追加
        /// </summary>
        public override void AddClass()
        {
            MLFilterSVMSegClassViewModel classView = new MLFilterSVMSegClassViewModel();
            // Labels are 1-based positions: with two classes the new one gets Label 3, Name and
            // Caption "MLObject3" and color index 2 modulo the color count.
            classView.Label = this.ClassesVM.Count() + 1;
            classView.Name = "MLObject" + (this.ClassesVM.Count() + 1).ToString();
            classView.Caption = "MLObject" + (this.ClassesVM.Count() + 1).ToString();
            classView.Color = this.DefalutColors[this.ClassesVM.Count() % this.DefalutColors.Count];
            this.ClassesVM.Add(classView);
            // Selecting the new class makes later RegistrateSample calls add samples to it.
            this.SelectedClassVM = classView;
        }

        /// <summary>
        /// クラス削除
        /// </summary>
        public override void DeleteClass()
        {
            // Vectors of the selected class are dropped first; SelectedClassVM must not be null
            // here.
            FeatureVectorList newFeatureVectors = new FeatureVectorList();
            foreach (FeatureVector vector in this.FeatureVectors)
            {
                if (vector.Label != this.SelectedClassVM.Label)
                {
                    newFeatureVectors.Add(vector);
                }
            }

            this.ClassesVM.Remove(this.SelectedClassVM);
            // The converter maps each remaining class's old label to its new 1-based position.
            // Example: with labels 1, 2, 3 and class 2 deleted, it holds {1→1, 3→2} and the class
            // labeled 3 is relabeled 2.
            var converter = new Dictionary<int, int>();
            for (int number = 0; number < this.ClassesVM.Count; number++)
            {
                converter.Add(this.ClassesVM[number].Label, number + 1);
                this.ClassesVM[number].Label = number + 1;
                // Name, Caption and Color are also reset from the new position, so custom names
                // are replaced by "MLObject" plus the number.
                this.ClassesVM[number].Name = "MLObject" + (number + 1).ToString();
                this.ClassesVM[number].Caption = "MLObject" + (number + 1).ToString();
                this.ClassesVM[number].Color = this.DefalutColors[number % DefalutColors.Count];
            }

            foreach (FeatureVector vector in newFeatureVectors)
            {
                // Each kept vector's label must belong to a remaining class; a label absent from
                // the converter makes the indexer throw.
                vector.Label = converter[vector.Label];
            }
            // The old list is emptied before the filtered list replaces it.
            this.FeatureVectors.Clear();
            this.FeatureVectors = newFeatureVectors;
        }

        /// <summary>
        /// サンプル登録
        /// </summary>
        public void RegistrateSample(YImage obj, double min, double max)
        {
            // With no selected class nothing takes ownership of the image, so it is disposed here.
            if (this.SelectedClassVM == null)
            {
                obj.Dispose();
                return;
            }

            //登録データはfeatureVectorsへ追加する。

            List<FeatureVector> fv = null;
            try
            {
                // The current sample count is passed as SampleIndex because the new sample will
                // take that position once it is added below.
                fv = provider.CalcFeatureVector(obj, SelectedClassVM.Label, SelectedClassVM.SampleViews.Count);
            }
            catch(Exception e)
            {
                this.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.MLFILTER_REGISTRATE_SAMPLE_ERROR, e));
                // On failure the error is logged and neither vectors nor a sample view are added.
                return;
            }
            // Vectors are added before the view; the view's position then equals the SampleIndex
            // used above.
            this.FeatureVectors.AddRange(fv);

            // The class view keeps obj as its SampleImage and from then on owns it.
            var bi = ((this.SelectedClassVM as MLFilterSVMSegClassViewModel)).CreateViewAndRegistrateSample(obj, min, max, SampleImageWidth, Source.DisplayWidth);
            LastView = bi;
        }

        /// <summary>
        /// サンプルイメージ削除
        /// </summary>
        /// <param name="func"></param>
        public override void DeleteImages(Func<MLCommonSampleImage, bool> func)
        {
            // func returns true for samples to keep. Vectors are first grouped by Label and then
            // by SampleIndex, so each kept sample's vectors can be found in one lookup.
            FeatureVectorList newFeatureVectors = new FeatureVectorList();
            Dictionary<int, Dictionary<int, List<FeatureVector>>> fvDictionary = new Dictionary<int, Dictionary<int, List<FeatureVector>>>();

            foreach (FeatureVector vector in this.FeatureVectors)
            {
                if (!fvDictionary.ContainsKey(vector.Label))
                {
                    fvDictionary.Add(vector.Label, new Dictionary<int, List<FeatureVector>>());
                }
                if (!fvDictionary[vector.Label].ContainsKey(vector.SampleIndex))
                {
                    fvDictionary[vector.Label][vector.SampleIndex] = new List<FeatureVector>();
                }
                fvDictionary[vector.Label][vector.SampleIndex].Add(vector);
            }

            // Every entry in ClassesVM must be an MLFilterSVMSegClassViewModel, or this foreach
            // cast throws.
            foreach (MLFilterSVMSegClassViewModel classViewModel in this.ClassesVM)
            {
                List<MLFilterSVMSegClassViewModel.MLSampleImage> newSampleView = new List<MLFilterSVMSegClassViewModel.MLSampleImage>();
                List<MLFilterSVMSegClassViewModel.MLSampleImage> deleteSample = new List<MLFilterSVMSegClassViewModel.MLSampleImage>();

                for (int sampleIndex = 0; sampleIndex < classViewModel.SampleViews.Count; sampleIndex++)
                {
                    var view = classViewModel.SampleViews[sampleIndex];

                    if (func(view))
                    {
                        newSampleView.Add(view as MLFilterSVMSegClassViewModel.MLSampleImage);
                        // Kept samples are compacted: with samples 0, 1, 2 and sample 1 deleted,
                        // sample 2's vectors get SampleIndex 1.
                        int newSampleIndex = newSampleView.Count - 1;

                        List<FeatureVector> vectors = fvDictionary.ContainsKey(classViewModel.Label) ? (fvDictionary[classViewModel.Label].ContainsKey(sampleIndex) ? fvDictionary[classViewModel.Label][sampleIndex] : null) : null;
                        if (vectors != null)
                        {
                            foreach (FeatureVector vector in vectors)
                            {
                                // Vectors are cloned with the new index rather than changed in
                                // place.
                                FeatureVector newVector = vector.Clone() as FeatureVector;
                                newVector.SampleIndex = newSampleIndex;
                                newFeatureVectors.Add(newVector);
                            }
                        }

                    }
                    else
                    {
                        //削除       
                        deleteSample.Add(view as MLFilterSVMSegClassViewModel.MLSampleImage);
                    }
                }

                // Deleted samples dispose their images, since they leave the collection and
                // nothing else disposes them.
                foreach (var sample in deleteSample)
                {
                    sample.Dispose();
                }

                // Clearing and re-adding fires CollectionChanged each time, which keeps the
                // class's SampleCount current.
                classViewModel.SampleViews.Clear();
                foreach (var sample in newSampleView)
                {
                    classViewModel.SampleViews.Add(sample);
                }

            }
            
            // Only vectors of kept samples were copied, so vectors of deleted samples, or labels
            // with no class, are dropped.
            this.FeatureVectors.Clear();
            this.FeatureVectors.AddRange(newFeatureVectors.ToList());
        }

        /// <summary>
        /// 全サンプル削除
        /// </summary>
        public void AllDeleteImage()
        {
            // Classes remain; only vectors and sample views are removed, and each sample's image
            // is disposed.
            this.FeatureVectors.Clear();
            foreach (MLFilterSVMSegClassViewModel classViewModel in this.ClassesVM)
            {
                foreach (var sample in classViewModel.SampleViews)
                {
                    (sample as MLFilterSVMSegClassViewModel.MLSampleImage).Dispose();
                }
                classViewModel.SampleViews.Clear();
            }
        }

        /// <summary>
        /// 再計算
        /// </summary>
        public void Rebuild()
        {
            //特徴ベクトルを再計算する
            this.FeatureVectors.Clear();

            try
            {
                // Each sample's vectors are recomputed with its current position as SampleIndex,
                // matching the numbering that DeleteImages keeps.
                foreach (MLFilterSVMSegClassViewModel classViewModel in this.ClassesVM)
                {
                    int sampleIndex = 0;
                    foreach (var sample in classViewModel.SampleViews)
                    {
                        List<FeatureVector> fv = provider.CalcFeatureVector((sample as MLFilterSVMSegClassViewModel.MLSampleImage).SampleImage, classViewModel.Label, sampleIndex);
                        this.FeatureVectors.AddRange(fv);
                        sampleIndex++;
                    }
                }
            }
            catch(Exception e)
            {
                // After a failure FeatureVectors holds only the vectors computed before it.
                this.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.MLFILTER_REBUILD_ERROR, e));
            }
        }

        /// <summary>
        /// ソース（元情報）へ編集結果を反映
        /// </summary>
        /// <returns></returns>
        public Model.MLParameter UpdateSource()
        {
            // Classes and vectors are added to a clone, so Source itself is not changed here.
            Model.MLParameter newParameter = Source.ParameterClone();

            foreach (MLFilterSVMSegClassViewModel classViewModel in this.ClassesVM)
            {
                Model.MLClass mlClass = new Model.MLClass();
                mlClass.Caption = classViewModel.Caption;
                mlClass.Label = classViewModel.Label;
                mlClass.Name = classViewModel.Name;
                mlClass.IsValid = classViewModel.IsValid;
                mlClass.ImageList = new List<Model.YImageInfo>();

                foreach (var sample in classViewModel.SampleViews)
                {
                    var tmp = sample as MLFilterSVMSegClassViewModel.MLSampleImage;
                    Model.YImageInfo ii = new Model.YImageInfo();
                    // The contrast window is narrowed to float for storage.
                    ii.Min = (float)tmp.ContrastMin;
                    ii.Max = (float)tmp.ContrastMax;
                    // The image is stored as a binary string, the form Initialize decodes with
                    // FromBinaryString.
                    ii.Image = tmp.SampleImage.ToBinaryString();
                    mlClass.ImageList.Add(ii);
                }

                newParameter.MLClassList.Add(mlClass);
            }

            // A new list is built from the current vectors and attached to the clone.
            FeatureVectorList fvs = FeatureVectorList.GetInstance(this.FeatureVectors.GetElement());
            newParameter.FeatureVectorList = fvs;
            
            return newParameter;
        }

        /// <summary>
        /// プレビュー用のベースパラメータを取得
        /// </summary>
        /// <returns></returns>
        public Model.MLParameter GetMLParamterForPreview()
        {
            // Like UpdateSource, but each class gets an empty ImageList, so preview carries class
            // settings and vectors without sample images.
            Model.MLParameter newParameter = Source.ParameterClone();

            foreach (MLFilterSVMSegClassViewModel classViewModel in this.ClassesVM)
            {
                Model.MLClass mlClass = new Model.MLClass() {
                    Caption = classViewModel.Caption,
                    Label = classViewModel.Label,
                    Name = classViewModel.Name,
                    IsValid = classViewModel.IsValid,
                    ImageList = new List<Model.YImageInfo>()
                };
                newParameter.MLClassList.Add(mlClass);
            }

            FeatureVectorList fvs = FeatureVectorList.GetInstance(this.FeatureVectors.GetElement());
            newParameter.FeatureVectorList = fvs;

            return newParameter;
        }

        /// <summary>
        /// プレビューコマンドが実行可能かどうか
        /// </summary>
        /// <returns></returns>
        public override bool CanExcutePreviewCommad()
        {
            // Preview needs at least two classes, and every class needs at least one vector with
            // its label. Example: classes 1 and 2 with vectors labeled only 1 give false.
            if (this.ClassesVM.Count <= 1)
            {
                return false;
            }

            bool allClassesHaveData = true;
            foreach (MLFilterSVMSegClassViewModel classViewModel in this.ClassesVM)
            {
                bool hasData = false;
                // Each class scans the whole vector list, so the cost is classes times vectors.
                foreach (var data in this.FeatureVectors){
                    if(data.Label == classViewModel.Label){
                        hasData = true;
                        break;
                    }
                }
                if (!hasData)
                {
                    allClassesHaveData = false;
                    break;
                }
            }
            return allClassesHaveData;
        }

        /// <summary>
        /// OK押下が実行可能かどうか
        /// </summary>
        /// <returns></returns>
        public override bool CanExcuteOKCommad()
        {
            // OK is allowed under the same condition as preview.
            return CanExcutePreviewCommad();
        }

        /// <summary>
        /// 廃棄
        /// </summary>
        public void Dispose()
        {
            // Each class view disposes its sample images.
            foreach (MLFilterSVMSegClassViewModel classViewModel in this.ClassesVM)
            {
                (classViewModel as MLFilterSVMSegClassViewModel).Dispose();
            }
        }
    }
}
