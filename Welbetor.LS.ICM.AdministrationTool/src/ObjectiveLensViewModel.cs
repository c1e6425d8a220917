/*
 * Represents one revolver slot: its position, the lens chosen from a list that starts with
 * NothingLens, and whether that choice is valid. Every change of SelectedItem raises ChangeItem,
 * which the list view model uses to revalidate, and notifies every property derived from the
 * choice.
 */
using System;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
	/// <summary>
	/// 対物レンズ設定
	/// </summary>
	public class ObjectiveLensViewModel : ViewModelBase
	{
		/// <summary>
		/// Starts with an empty handler, so the constructor's first selection can raise the event
		/// before anyone subscribes.
		/// </summary>
		public event Action ChangeItem = () => { };

		System.Collections.ObjectModel.ObservableCollection<ObjectiveLens> selectableList = new System.Collections.ObjectModel.ObservableCollection<ObjectiveLens>();
		ObjectiveLens selectedItem;
		int position;
		bool isValid;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="selectedList"></param>
		public ObjectiveLensViewModel(SelectableObjectiveLensList selectedList, int position)
		{
			Position = position;
			// The list is copied at construction with NothingLens first, so index 0 selects an
			// empty slot; later changes to the source list do not reach this copy.
			SelectableList.Add(SelectableObjectiveLensList.NothingLens);
			foreach (var item in selectedList.ObjectiveLensList)
			{
				SelectableList.Add(item);
			}
			SelectedItem = SelectableList[0];
		}
		/// <summary>
		/// 選択可能な対物レンズリスト
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<ObjectiveLens> SelectableList
		{
			get { return selectableList; }
			set
			{
				selectableList = value;
				RaisePropertyChanged("SelectableList");
			}
		}

		/// <summary>
		/// 情報
		/// </summary>
		public ObjectiveLens SelectedItem
		{
			get { return selectedItem; }
			set
			{
				selectedItem = value;
				ChangeItem();
				RaisePropertyChanged("SelectedItem");
				RaisePropertyChanged("IsEnable");
				RaisePropertyChanged("ObjectiveLens");
				RaisePropertyChanged("Name");
				RaisePropertyChanged("Magnification");
				RaisePropertyChanged("Immersion");
			}
		}
		/// <summary>
		/// 使用するか
		/// </summary>
		public bool IsEnable { get { return SelectedItem != null && SelectedItem != SelectableObjectiveLensList.NothingLens; } }

		/// <summary>
		/// 対物レンズ情報
		/// </summary>
		public ObjectiveLens ObjectiveLens
		{
			get
			{
				if (IsEnable)
				{
					// Returns a clone stamped with this slot's Position, so the shared list entry
					// keeps its own RevolverPosition; an empty slot gives null.
					var result = SelectedItem.Clone() as ObjectiveLens;
					result.RevolverPosition = Position;
					return result;
				}
				return null;
			}
		}
		/// <summary>
		/// 位置
		/// </summary>
		public int Position
		{
			get { return position; }
			set
			{
				position = value;
				RaisePropertyChanged("Position");
			}
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string Name
		{
			get
			{
				// Only a null choice gives an empty name, so NothingLens shows its own product
				// name, whereas Magnification and Immersion are blank for any disabled slot.
				if (SelectedItem == null)
				{
					return "";
				}
				return SelectedItem.ProductInformation.Name;
			}
		}
		/// <summary>
		/// 倍率
		/// </summary>
		public string Magnification
		{
			get
			{
				if (!IsEnable) return "";
				return SelectedItem.Magnification.ToString();
			}

		}
		/// <summary>
		/// 液浸
		/// </summary>
		public string Immersion
		{
			get
			{
				if (!IsEnable) return "";
				return SelectedItem.Immersion.ToString();
			}
		}
		/// <summary>
		/// 有効かどうか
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

		public override string ToString()
		{
			// Formats as position, a colon, then the lens's own ToString; for example, slot 3
			// gives "3:" followed by that text.
			return string.Format("{0}:{1}", Position, SelectedItem);
		}
	}
}
