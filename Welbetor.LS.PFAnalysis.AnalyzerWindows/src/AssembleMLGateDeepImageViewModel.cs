/*
 * Concrete machine-learning gate view model for deep-learning image classification. Its
 * constructor installs an EditMLGateDeepImageClassViewModel, which the inherited
 * EditClassViewModel and the typed accessor here both depend on. Initialize prepares the edit VM,
 * then the shared base layers, then wires tab and map-change events and can reload saved training
 * data. A map change redraws every loaded image, and PreviewGate runs each image's preview while a
 * cloned protocol stands in for the edit protocol. Dispose saves the information text, removes its
 * handlers and then calls the base.
 */
using DeepLearningTool;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	/// <summary>
	/// 機械学習判別Gateのビューモデルクラス
	/// </summary>
	public class AssembleMLGateDeepImageViewModel : AssembleMLGateCommonModel, IDisposable
	{
		/// <summary>
		/// 機械学習判別Gateのビューモデルクラスを生成する
		/// </summary>
		public AssembleMLGateDeepImageViewModel()
		{
			// Must run before any inherited member that casts EditMLCommonClassViewModel.
			EditMLCommonClassViewModel = new EditMLGateDeepImageClassViewModel();
		}

		/// <summary>
		/// 編集用機械学習判別Gateのビューモデルクラスを取得する
		/// </summary>
		public EditMLGateDeepImageClassViewModel EditMLGateDeepImageClassViewModel
		{
			get
			{
				// Chains two as-casts; it is null only if the edit VM was replaced with another
				// type.
				return EditClassViewModel as EditMLGateDeepImageClassViewModel;
			}
		}

		/// <summary>
		/// 再オープン用データを取得する
		/// </summary>
		public Tuple<bool, TrainSetting, string> ReOpenObj
		{
			// Read from the training map VM on every access rather than cached.
			get { return EditMLGateDeepImageClassViewModel.TrainVM.MapVM.ReOpenObj; }
		}

		/// <summary>
		/// 機械学習Gateの初期化処理を行う
		/// </summary>
		/// <param name="protocol">表示中のプロトコル</param>
		/// <param name="targetNode">対象のノード名</param>
		/// <param name="parentNode">親のノード名</param>
		/// <param name="graphName">ノードに対応するグラフ名</param>
		/// <param name="gateList">ついせきByGateViewModel</param>
		/// <param name="contrastSettingViewModel">コンテントラスト設定VM</param>
		/// <param name="getGateSettingList">引数からGateSettingListを取得</param>
		/// <param name="windowClose">Window.Closeメソッド</param>
        /// <param name="reOpenParam">再オープン用データ</param>
		public void Initialize(
			AnalysisProtocol protocol, 
			string targetNode, 
			string parentNode, 
			string graphName, 
			List<AssembleGateInfoViewModelBase> gateList, 
			ContrastSettingViewModel contrastSettingViewModel,
			Func<List<AssembleGateInfoViewModelBase>, GateSettingList> getGateSettingList, 
			Action windowClose,
            Tuple<TrainSetting, string> reOpenParam)
		{
			// ディープラーニング編集ビューモデル初期化
			EditMLGateDeepImageClassViewModel.Initialize(protocol, targetNode, parentNode, graphName, gateList, getGateSettingList, windowClose);

			// イメージビューの分類マップ用画層情報初期化
			InitializeBase(
				protocol, 
				targetNode, 
				parentNode, 
				graphName, 
				gateList, 
				contrastSettingViewModel, 
				getGateSettingList, 
				() => { return new ImageViewMLGateDeepImageGateViewModel(); });

			// 画像イメージ分類用のマップ表示をイメージ見る側にも伝える
			EditMLGateDeepImageClassViewModel.TrainVM.ChannelImagePresentationParams = ChannelImagePresentationParams;

			// イベント登録
			TabIndexChanged += AssembleMLGateDeepImageViewModel_TabIndexChanged;

			// マップ変化時のイベントを設定する
			EditMLGateDeepImageClassViewModel.TrainVM.MapChanged += TrainVM_MapChanged;

			// 再オープン時は過去のデータを読み込む
			if (reOpenParam != null)
			{
                // Runs after both subscriptions, so a MapChanged raised while past data loads
                // reaches TrainVM_MapChanged; TrainVM received ChannelImagePresentationParams only
                // after InitializeBase had loaded them.
                EditMLGateDeepImageClassViewModel.TrainVM.MapVM.LoadPastData(reOpenParam.Item1, reOpenParam.Item2);
            }

        }

		/// <summary>
		/// 画層タブ切り替え時の処理
		/// </summary>
		/// <param name="tabIndex">選択したタブのインデックス</param>
		private void AssembleMLGateDeepImageViewModel_TabIndexChanged(int tabIndex)
		{
			// 受信側で イベントハンドラに通知
			EditMLGateDeepImageClassViewModel.TrainVM.InformationVM.TabSelectedChanged(tabIndex);
		}

		/// <summary>
		/// マップ生成・ロード時の後処理
		/// </summary>
		/// <param name="obj">falseの場合、インデックス3のタブから分類画像タブに戻す</param>
		private void TrainVM_MapChanged(bool obj)
		{
			// 領域表示ラジオボタンの見た目の制御
			RaisePropertyChanged("RegionControlVisivility");

			// 各イメージに再描画を行う
			foreach(var imageVM in ImageVMs)
			{
				// Images never loaded are skipped here; PreviewGate creates them when needed.
				if(imageVM.ViewImage != null)
				{
					// Region settings are reapplied with the image's current source and Z and T
					// indices, then the old result is cleared and the parent gates are previewed
					// again before the image is redrawn.
					imageVM.UpdateRegionSetting(imageVM.RegionSource, imageVM.ZIndex, imageVM.TIndex);
					(imageVM as ImageViewMLGateDeepImageGateViewModel).ResetResult();
					(imageVM as ImageViewMLGateDeepImageGateViewModel).PreviewBeforeGate();

					imageVM.UpdateImage();
				}
			}

			// ラベルゲートにかけられない画像タブにいる場合、
			// 分類画像タブに戻る。
			if(!obj && SelectedIndex == 3)
			{
				// Only tab 3 combined with obj false switches back; obj true keeps tab 3, and obj
				// false on another tab changes nothing.
				SelectedIndex = 0;
			}
		}

		/// <summary>
		/// サンプル登録を行う
		/// </summary>
		/// <param name="regionViewModel">マップ座標をとるためのValueにイメージ抽出座標がはいったViewModel</param>
		/// <param name="bitmapSource">サンプル画像を生成するイメージ画像</param>
		/// <param name="location">サンプル登録を行う座標x,y,z</param>
		public void RegistrateSample(RegionViewModel regionViewModel,
		  BitmapSource bitmapSource,
		  object[] location)
		{
			// Forwards unchanged to the edit VM, which owns the samples.
			EditMLGateDeepImageClassViewModel.RegistrateSample(regionViewModel, bitmapSource, location);
		}

		/// <summary>
		/// エポック実行コマンドが処理できる状態か判定する
		/// </summary>
		/// <returns>実行可能Trueを返す</returns>
		public bool CanExcuteTrainCommad()
		{
			return EditMLGateDeepImageClassViewModel.CanExcuteTrainCommad();
		}

		/// <summary>
		/// RegionViewModel作成時にオーバーライドされるプレビュー
		/// ラベルゲート調整部のVM
		/// </summary>
		/// <returns>ラベルゲート調整部のビューモデルを生成し返す</returns>
		public override ImageViewMLCommonRegionViewModel CreateImageViewModel()
		{
			// Every image VM of this window is the deep-image gate type, which TrainVM_MapChanged
			// casts to.
			return new ImageViewMLGateDeepImageGateViewModel();
		}

		/// <summary>
		/// 分類器で指定されるプレビュー
		/// 出力を表示する画像VMは引数として渡される
		/// </summary>
		/// <param name="target">プレビュ－先のイメージ画像</param>
		public override void PreviewGate(ImageViewMLGateCommonViewModel target)
		{
			// 機械学習判別Gateの色、ブラシデータの辞書を作る
			var brushDic = CreateBrushDic();
			var labelBrushDic = brushDic.Item1;
			var valueBrushDic = brushDic.Item2;
			// The brush dictionaries are built once and shared by each image previewed in this
			// call.
			var imageVMs = GetTargetImageVMs<ImageViewMLGateCommonViewModel>(target);

			// 全画像をチェックして、存在のない画像にローカルに生成処理を行う
			foreach (var imageVM in imageVMs)
			{
				if (imageVM.ViewImage == null)
				{
					// Missing images are generated before the protocol swap below, so they are
					// built from the edit protocol itself.
					imageVM.UpdateImageAndPreviewParentGate();
				}
			}

			// プロトコルのコピーを取り、コピーしたプロトコルで置き換える
			var protocol = WindowItemProvider.EditProtocol.Source;
			// Previews run against a clone, so changes made while previewing never reach the edit
			// protocol. The original is restored also when a preview throws.
			WindowItemProvider.EditProtocol.SetProtocol(protocol.Clone() as AnalysisProtocol, true);
			// The preview parameter is fetched inside the try, after the swap, so the clone is
			// active while it is built.
			try
			{
				// 分類パラメータの取得
				var parameter = EditClassViewModel.GetParamterForPreview();

				int i = 0;
				// i is the position in imageVMs starting at 0, passed to each image's preview.
				foreach (var imageVM in imageVMs)
				{
					// 画像VMに対するプレビューを行う
					imageVM.PreviewGate(i, parameter, labelBrushDic, valueBrushDic);
					i++;
				}
			}
			finally
			{
				// 分類器プロトコルを現行プロトコルに戻す
				WindowItemProvider.EditProtocol.SetProtocol(protocol, true);
			}
		}

        /// <summary>
        /// 関連オブジェクトを開放する
        /// </summary>
        public override void Dispose()
		{
			// Infomationテキストの入力内容を保存
			this.EditMLGateDeepImageClassViewModel.TrainVM.InformationVM.UpdateCaptionAndSaveTrainSetting();

			// イベント開放
			TabIndexChanged -= AssembleMLGateDeepImageViewModel_TabIndexChanged;
			this.EditMLGateDeepImageClassViewModel.TrainVM.MapChanged -= TrainVM_MapChanged;

			// Called last because base disposal disposes the edit VM, so the caption is saved and
			// handlers removed while TrainVM is still live.
			base.Dispose();
		}
	}
}
