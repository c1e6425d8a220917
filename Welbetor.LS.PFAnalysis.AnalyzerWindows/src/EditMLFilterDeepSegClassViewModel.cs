/*
 * Holds the list of segmentation classes for a deep-learning filter edit window and keeps it in
 * step with the shared training settings. Initialize builds a ten-entry color table whose first
 * entry is transparent and seeds the class list. Only then does it initialize the
 * TrainSettingViewModel with this object. Adding and deleting classes keeps labels consecutive
 * from 0 and assigns colors by position, and a deletion also has the training information relabel
 * and save its annotations. The CanExcute methods enable the train, preview, OK, Cancel and delete
 * buttons based on the class list, caption errors, loaded parameters and mapping state.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using Welbetor.LS.PFAnalysis.DeepLearningTool;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ML分類項目編集のViewModelクローサ。
    /// </summary>
    public class EditMLFilterDeepSegClassViewModel : EditMLCommonClassViewModel, IDisposable, IEditMLCommonDeepClassViewModel
    {
        //Properties
        /// <summary>
        /// パラメータ設定ViewModelを取得します。
        /// </summary>
        public TrainSettingViewModel TrainVM
        {
            get { return trainSettingViewModel; }
        }

        public Visibility AddAndDeleteVisibility
        {
            get { return addAndDeleteVisibility; }
            set { addAndDeleteVisibility = value; RaisePropertyChanged("AddAndDeleteVisibility"); }
        }

        // Private Memebers
        private List<string> defaultCaptions = new List<string>() { "Background", "Nucleus", "Cytoplasm", "Neurite" };
        /// <summary>
        /// Created together with this view model and shared with it: Initialize passes this object
        /// to it, and Dispose disposes it.
        /// </summary>
        private TrainSettingViewModel trainSettingViewModel = new TrainSettingViewModel();
        /// <summary>
        /// Stays hidden until Initialize, which shows the add and delete buttons only when no
        /// input/output lock count is given.
        /// </summary>
        private Visibility addAndDeleteVisibility = Visibility.Collapsed;

        /// <summary>
        /// クローサを初期化します。
        /// </summary>
        public EditMLFilterDeepSegClassViewModel()
        {
        }

        /// <summary>
        /// メンバを初期化する
        /// </summary>
        /// <param name="paramter">ディープパラメータ</param>
        /// <param name="methodName">解析モード名</param>
        /// <param name="basicMode">解析モード</param>
        /// <param name="defaultInputChannelList">入力チャンネルリスト</param>
        /// <param name="sizes">デフォルトモデル画像サイズ</param>
        /// <param name="inputAndOutputLockCount">入力データ数</param>
        /// <param name="hasAnalysisData">既に解析済みかフラグ</param>
        /// <param name="windowClose">ウィンドウを閉じるのアクション</param>
        public void Initialize(DeepParameter paramter, AnalysisMethodName methodName, string basicMode, List<int> defaultInputChannelList, Tuple<decimal, decimal, decimal, int> sizes, Tuple<int, int> inputAndOutputLockCount, bool hasAnalysisData, Action windowClose)
        {
            // Entry 0 is made transparent so pixels of label 0 leave the image visible; the first
            // ten colors become the defaults, so the VOC list has to hold at least ten.
            var colors = TrainImageUtil.GetVOCColorList();
            colors[0] = Colors.Transparent;

            DefalutColors = new List<Color>();
            for (var i = 0; i < 10; i++)
            {
                DefalutColors.Add(colors[i]);
            }

            // Four classes are created by default; with a lock count, Item2 classes are created
            // and the add and delete buttons are hidden.
            var count = inputAndOutputLockCount == null ? 4 : inputAndOutputLockCount.Item2;
            for (var i = 0; i < count; i++)
            {
                AddClass();
            }
            AddAndDeleteVisibility = inputAndOutputLockCount == null ? Visibility.Visible : Visibility.Collapsed;

            // The classes already exist when TrainVM is initialized with this view model; the
            // segmentation parameters are set up after that.
            TrainVM.Initialize(this, false, null, hasAnalysisData, windowClose);
            TrainVM.InitializeDeepParameterForSegmentation(paramter, methodName, basicMode, defaultInputChannelList, sizes, inputAndOutputLockCount);
        }

        /// <summary>
        /// 分類項目を削除します。
        /// </summary>
        public override void DeleteClass()
        {
            // indexDic maps each old label to its new one, and the removed class's label maps to
            // 0. For labels 0, 1, 2, 3 with 1 removed, the map is {1: 0, 0: 0, 2: 1, 3: 2}. The
            // remaining classes get consecutive labels and colors by position. The training data
            // is relabeled with the map and saved, and then captions are saved and checked again.
            var indexDic = new Dictionary<int, int>();
            indexDic.Add(SelectedClassVM.Label, 0);
            ClassesVM.Remove(SelectedClassVM);
            for (int i = 0; i < ClassesVM.Count; i++)
            {
                indexDic.Add(ClassesVM[i].Label, i);
                ClassesVM[i].Label = i;
                ClassesVM[i].Color = DefalutColors[i % DefalutColors.Count];
            }

            //揃える
            TrainVM.InformationVM.ReLabelAndSave(indexDic);

            TrainVM.InformationVM.UpdateCaptionAndSaveTrainSetting();

            SelectedClassDeleted();
            CheckCaption();
        }

        /// <summary>
        /// 分類項目を削除します。
        /// </summary>
        public override void DeleteImages(Func<MLCommonSampleImage, bool> func)
        {

        }

        /// <summary>
        /// 分類項目を追加します。
        /// </summary>
        public override void AddClass()
        {
            // The new class takes the next label and cycles through the four default captions and
            // the ten colors. With two classes present it gets label 2, name MLObject3, caption
            // Cytoplasm and color 2, and a fifth class gets Background again. The new class
            // becomes the selected one.
            var temp = new MLFilterDeepSegClassViewModel()
            {
                Label = ClassesVM.Count(),
                Name = "MLObject" + (ClassesVM.Count() + 1).ToString(),
                Caption = defaultCaptions[ClassesVM.Count() % (defaultCaptions.Count)],
                Color = DefalutColors[ClassesVM.Count() % DefalutColors.Count],
                UpdateCaptionAction = CheckCaption,
            };
            ClassesVM.Add(temp);
            SelectedClassVM = temp;
            CheckCaption();
        }

        /// <summary>
        /// サンプル図と真理マップをの対応付けます
        /// </summary>
        public void CreateSampleViewFromMap()
        {
        }

        /// <summary>
        /// 分類項目を実行ボタン活性制御関数です。
        /// </summary>
        /// <returns>実行ボタンの活性可否（trueの場合は活性状態です）。</returns>
        public bool CanExcuteTrainCommad()
        {
            // 2クラス以上
            if (ClassesVM.Count <= 1)
            {
                return false;
            }
            // Besides the two-class minimum, training needs at least one annotation and no class
            // with a caption error.
            if (TrainVM.InformationVM.AnnotationListViewModels.Count == 0)
            {
                return false;
            }
            if (ClassesVM.Any(item => item.IsCaptionError))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// DeepLearningファイルのヘッダーサムネイルイメージを付加しない
        /// </summary>
        /// <returns>ビットコンバータ</returns>
        public override byte[] GetDeepBinaryHeaderThumbnailImage()
        {
            // The header gets the four bytes of the int -1, all 0xFF, in place of thumbnail data.
            return BitConverter.GetBytes(-1);
        }

        /// <summary>
        /// プレビューボタンの活性を制御する。
        /// </summary>
        /// <returns>プレビューボタンの活性可否（trueの場合はメニュー項目は活性状態です）</returns>
        public override bool CanExcutePreviewCommad()
        {
            // Preview needs the parameter binary to be loaded and an input channel list with at
            // least one entry.
            var parameterVM = TrainVM.ParameterVM;
            var isLoaded = parameterVM.HasParameterBinary;
            var isInputChannelListNotNull = parameterVM.InputChannelList != null && (parameterVM.InputChannelList != null && parameterVM.InputChannelList.Count != 0);
            return isLoaded && isInputChannelListNotNull;
        }

        /// <summary>
        /// OKボタンの活性を制御する。
        /// </summary>
        /// <returns>OKボタンの活性可否（trueの場合は活性状態です）</returns>
        public override bool CanExcuteOKCommad()
        {
            // OK additionally requires that no mapping exists yet.
            return CanExcutePreviewCommad() && !TrainVM.IsAlreadyMapped;
        }

        /// <summary>
        /// Cancelボタンの活性を制御する。
        /// </summary>
        /// <returns>OKボタンの活性可否（trueの場合は活性状態です）</returns>
        public override bool CanExcuteCancelCommad()
        {
            // Cancel is always allowed before mapping; after mapping, only while no class has a
            // caption error.
            if (!TrainVM.IsAlreadyMapped)
            {
                return true;
            }
            return !ClassesVM.Any(c => c.IsCaptionError);
        }

        /// <summary>
        /// 分類項目を削除ボタン活性制御関数です。
        /// </summary>
        /// <returns>分類項目削除ボタンの活性可否（trueの場合は活性状態です）。</returns>
        public override bool CanDeleteClassExcute()
        {
            // The first class in the list can never be deleted, so label 0 is kept.
            return (SelectedClassVM != ClassesVM.First());
        }

        /// <summary>
        /// リソース開放
        /// </summary>
        public void Dispose()
        {
            TrainVM.Dispose();
        }
    }
}
