/*
 * Manages the objective lens slots of a revolver: one ObjectiveLensViewModel per position up to a
 * maximum count, each choosing from a shared selectable lens list or NothingLens.
 * InitializeObjectiveLens must run first. It stores the count and the selectable list, merges the
 * saved lenses into that list, rebuilds the slots and applies the automatic-detection flag. Each
 * slot's ChangeItem event calls Validation, which flags duplicate lens choices, and
 * GetObjectiveLensList turns the current state back into lenses for saving. The list editor dialog
 * can replace the selectable list, after which the slots are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Utility.ConfigHost;

namespace Welbetor.LS.ICM.AdministrationTool
{
	/// <summary>
	/// 対物レンズリストViewModel
	/// </summary>
	public class ObjectiveLensListViewModel : ViewModelBase
	{
		ObservableCollection<ObjectiveLensViewModel> objectiveLenses = new ObservableCollection<ObjectiveLensViewModel>();

		private int maxLensCount;
		private IEnumerable<ObjectiveLens> defaultObjectiveLens;
		private SelectableObjectiveLensList selectableObjectiveLensList;
		private bool isValid;
		private bool isMaintenanceMode;
		private bool isAutomaticDetection;

		/// <summary>
		/// 対物レンズリスト
		/// </summary>
		public ObservableCollection<ObjectiveLensViewModel> ObjectiveLenses
		{
			get { return objectiveLenses; }
			set
			{
				// Handlers move from the old slots to the new ones, so a replaced slot no longer
				// triggers Validation; the new set is validated at once.
				if (objectiveLenses != null)
				{
					foreach (var item in objectiveLenses)
					{
						item.ChangeItem -= Validation;
					}
				}
				objectiveLenses = value;
				if (objectiveLenses != null)
				{
					foreach (var item in objectiveLenses)
					{
						item.ChangeItem += Validation;
					}
				}

				Validation();
				RaisePropertyChanged("ObjectiveLenses");
			}
		}
		/// <summary>
		/// 選択可能な対物レンズリスト
		/// </summary>
		public SelectableObjectiveLensList SelectableObjectiveLensList
		{
			get { return selectableObjectiveLensList; }
			set { selectableObjectiveLensList = value; }
		}
		/// <summary>
		/// 有効判定
		/// </summary>
		public bool IsValid
		{
			get { return isValid; }
			set
			{
				isValid = value;
				RaisePropertyChanged("IsValid");
			}
		}

		/// <summary>
		/// メンテナンスモード
		/// </summary>
		public bool IsMaintenanceMode
		{
			get { return isMaintenanceMode; }
			set
			{
				isMaintenanceMode = value;
				RaisePropertyChanged("IsMaintenanceMode");
			}
		}
		/// <summary>
		/// 対物レンズの自動検出
		/// </summary>
		public bool IsAutomaticDetection
		{
			get { return isAutomaticDetection; }
			set
			{
				isAutomaticDetection = value;
				if (isAutomaticDetection)
				{
					// Switching automatic detection on clears every slot to NothingLens, and each
					// assignment raises ChangeItem and revalidates. Switching it off leaves the
					// slots empty.
					ObjectiveLenses.ToList().ForEach(item => item.SelectedItem = SelectableObjectiveLensList.NothingLens);
				}
				RaisePropertyChanged("IsAutomaticDetection");
				RaisePropertyChanged("IsObjectiveLensListView");
			}
		}
		/// <summary>
		/// 対物レンズリストの表示
		/// </summary>
		public System.Windows.Visibility IsObjectiveLensListView
		{
			get { return IsAutomaticDetection ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible; }
		}

		/// <summary>
		/// 対物レンズList初期化
		/// </summary>
		/// <param name="econfig">設定</param>
		/// <param name="maxCount">レンズ最大数</param>
		/// <param name="defaultList"></param>
		/// <param name="selectableObjectiveLensList"></param>
		public void InitializeObjectiveLens(EquipmentConfiguration econfig, int maxCount, IEnumerable<ObjectiveLens> defaultList, SelectableObjectiveLensList selectableObjectiveLensList)
		{
			// The fields must be set before SetObjectiveLens, which reads maxLensCount and the
			// selectable list. Automatic detection is applied last, so when it is on, the slots
			// just filled from the saved lenses are cleared again.
			maxLensCount = maxCount;
			defaultObjectiveLens = defaultList;
			this.selectableObjectiveLensList = selectableObjectiveLensList;

			SetObjectiveLens(econfig.ObjectiveLenses);
			IsAutomaticDetection = econfig.ObjectiveLensAutomaticDetection;
		}

		/// <summary>
		/// 値を入れる
		/// </summary>
		/// <param name="source"></param>
		private void SetObjectiveLens(IEnumerable<ObjectiveLens> source)
		{
			// Merging first ensures that IndexOf below finds every saved lens.
			SyncSelectablObjectiveLensList(source);

			//全部生成
			ObservableCollection<ObjectiveLensViewModel> objectiveLenses = new ObservableCollection<ObjectiveLensViewModel>();
			// Slots are numbered from 1; for example, maxCount 6 gives positions 1 to 6, each
			// starting at NothingLens.
			for (int i = 0; i < maxLensCount; i++)
			{
				var newItem = new ObjectiveLensViewModel(selectableObjectiveLensList, i + 1);
				objectiveLenses.Add(newItem);
			}

			//代入
			foreach (var item in source)
			{
				if (item.RevolverPosition.HasValue)
				{
					// Revolver position p fills slot index p - 1, so position 3 fills the third
					// slot. Lenses with no position, or with one beyond maxLensCount, are left
					// out.
					int index = item.RevolverPosition.Value - 1;
					if (objectiveLenses.Count > index)
					{
						var selectIndex = selectableObjectiveLensList.ObjectiveLensList.IndexOf(item);
						// The slot gets the instance held in the selectable list rather than the
						// saved lens, so it matches an entry of the slot's own SelectableList.
						objectiveLenses[index].SelectedItem = selectableObjectiveLensList.ObjectiveLensList[selectIndex];
					}
				}
			}
			ObjectiveLenses = objectiveLenses;
		}

		/// <summary>
		/// デフォルトに戻す
		/// </summary>
		private void SetDefaultObjectiveLens()
		{
			IsAutomaticDetection = true;
		}

		/// <summary>
		/// 選択リストを同期させます
		/// </summary>
		/// <remarks>保存しているものは表示されているか、保存前提</remarks>
		private void SyncSelectablObjectiveLensList(IEnumerable<ObjectiveLens> objectiveLensList)
		{
			//コードチェック
			foreach (var item in objectiveLensList)
			{
				if (!selectableObjectiveLensList.ObjectiveLensList.Contains(item))
				{
					// Missing lenses are added as clones with RevolverPosition cleared, so list
					// entries carry no position and the saved objects stay unchanged; the list is
					// then sorted.
					ObjectiveLens add = item.Clone() as ObjectiveLens;
					add.RevolverPosition = null;
					selectableObjectiveLensList.ObjectiveLensList.Add(add);
				}
			}

			selectableObjectiveLensList.SortList();
		}

		/// <summary>
		/// 対物レンズリストの取得
		/// </summary>
		public List<ObjectiveLens> GetObjectiveLensList()
		{
			List<ObjectiveLens> result = new List<ObjectiveLens>();
			if (IsAutomaticDetection)
			{
				//自動検知
				result = selectableObjectiveLensList.ObjectiveLensList.Where(s => s.BitValue != 0).ToList();
			}
			else
			{
				//個別編集
				foreach (var item in ObjectiveLenses)
				{
					if (item.IsEnable)
					{
						result.Add(item.ObjectiveLens);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// リストエディタを表示する
		/// </summary>
		public void ShowListEditor()
		{
			//キー判定
			IEnumerable<string> keyList = ObjectiveLenses.Where(position => position.IsEnable).Select(position => position.ObjectiveLens.CreateKeyString());

			//判定
			var dialogViewModel = new ObjectiveLensListEditorViewModel(selectableObjectiveLensList.ObjectiveLensList, keyList.Distinct().ToList());

			var dialog = new ObjectiveLensListWindow()
			{
				DataContext = dialogViewModel,
			};
			// The editor receives the distinct keys of the lenses in use, and nothing changes
			// unless the dialog returns true.
			var result = dialog.ShowDialog();
			if (result != null && result.Value)
			{
				//選択リストを上書き
				selectableObjectiveLensList.ObjectiveLensList = dialogViewModel.GetObjectiveLensList();

				//今までの選択を置き換え
				foreach (var position in ObjectiveLenses)
				{
					if (position.IsEnable)
					{
						// Each enabled slot moves to the edited lens that is marked Used and whose
						// BeforeKey matches the key of the slot's current choice.
						var newSelectItem = dialogViewModel.ObjectiveLenses
																						.Where(editItem => editItem.Used && editItem.BeforeKey == position.SelectedItem.CreateKeyString())
																						.SingleOrDefault();
						position.SelectedItem = newSelectItem.Source;
					}
				}
				// Slots copy the selectable list when they are created, so they are rebuilt from
				// the remapped selections in order to show the edited list.
				SetObjectiveLens(GetObjectiveLensList());
			}
		}

		/// <summary>
		/// 有効か判定
		/// </summary>
		private void Validation()
		{
			if (ObjectiveLenses == null) return;
			bool isValid = true;

			// Slots are grouped by the key of their chosen lens. Any key other than NothingLens's
			// that is shared by two or more slots marks all of those slots invalid. For example,
			// slots 2 and 5 holding the same lens both turn invalid, while several empty slots
			// stay valid.
			foreach (var group in ObjectiveLenses.GroupBy(item => item.SelectedItem.CreateKeyString()))
			{
				int count = group.Count();
				bool isGroupValid = true;

				if (group.Key != SelectableObjectiveLensList.NothingLens.CreateKeyString())
				{
					if (count > 1)
					{
						isGroupValid = false;
					}
				}

				foreach (var itemInGroup in group)
				{
					itemInGroup.IsValid = isGroupValid;
				}

				isValid &= isGroupValid;
			}

			IsValid = isValid;
		}

		#region Command

		public System.Windows.Input.ICommand SetDefaultCommand
		{
			get
			{
				// Commands are created on first access and then reused; SetDefault turns automatic
				// detection on, which also empties the slots.
				if (setDefaultCommand is null)
				{
					setDefaultCommand = new RelayCommand(() =>
					{
						SetDefaultObjectiveLens();
					});
				}
				return setDefaultCommand;
			}
		}
		RelayCommand setDefaultCommand;

		public System.Windows.Input.ICommand ViewEditListCommand
		{
			get
			{
				if (viewEditListCommand is null)
				{
					viewEditListCommand = new RelayCommand(() =>
					{
						ShowListEditor();
					});
				}
				return viewEditListCommand;
			}
		}
		RelayCommand viewEditListCommand;
		#endregion
	}
}
