/*
 * Holds one light source slot: a choice list whose first entry is the NothingLightSource item,
 * followed by the given light sources, the current choice and the slot index. Setting SelectedItem
 * raises ChangeItem before the property notifications, so a listener such as a list that checks
 * duplicates can react to every change. LightSource hands out a clone stamped with this slot's
 * index, or null when nothing is chosen.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// 光源選択画面用ビューモデル
    /// </summary>
    public class LightSourceViewModel : ViewModelBase
    {
        private ILightSource selectedItem;
        private int lightSourceIndex = 0;
        private bool isValid;
        private ObservableCollection<ILightSource> selectableList = new ObservableCollection<ILightSource>();

        /// <summary>
        /// 光源変更後ハンドラ
        /// </summary>
        public event System.Action ChangeItem = () => { };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="selectableLightSurce">選択可能光源リスト</param>
        /// <param name="lightSourceIndex">光源インデックス</param> 
        public LightSourceViewModel(IEnumerable<ILightSource> selectableLightSurce, int lightSourceIndex)
        {
            LightSourceIndex = lightSourceIndex;
            // The "nothing" entry goes first, so index 0 below selects it and a new slot starts
            // empty.
            SelectableList.Add(SelectableLightSourceList.NothingLightSource);
            foreach (var item in selectableLightSurce)
            {
                SelectableList.Add(item);
            }
            SelectedItem = SelectableList[0];
        }

        /// <summary>
        /// 選択可能光源取得取得
        /// </summary>
        public ObservableCollection<ILightSource> SelectableList
        {
            get { return selectableList; }
            set
            {
                selectableList = value;
                RaisePropertyChanged("SelectableList");
            }
        }

        /// <summary>
        /// 選択された光源取得取得
        /// </summary>
        public ILightSource SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                // Fires on every set, even when the same item is set again.
                ChangeItem.Invoke(); //伝播処理
                RaisePropertyChanged("SelectedItem");
                RaisePropertyChanged("IsEnable");
                RaisePropertyChanged("LightSource");
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Name使用可能かの取得
        /// </summary>
        public bool IsEnable
        {
            get
            {
                // False for null or for the shared "nothing" entry, which is compared by
                // reference.
                return SelectedItem != null && SelectedItem != SelectableLightSourceList.NothingLightSource;
            }
        }

        /// <summary>
        /// 光源取得取得
        /// </summary>
        public ILightSource LightSource
        {
            get
            {
                if (IsEnable)
                {
                    // ディープコピーして返す
                    ILightSource cloneItem = SelectedItem.Clone() as ILightSource;
                    cloneItem.LightSourceIndex = LightSourceIndex;
                    return cloneItem;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 光源インデックス取得取得
        /// </summary>
        public int LightSourceIndex
        {
            get => lightSourceIndex;
            set
            {
                lightSourceIndex = value;
                RaisePropertyChanged(nameof(LightSourceIndex));
            }
        }
        /// <summary>
        /// 光源名称取得取得
        /// </summary>
        public string Name
        {
            get
            {
                // A null selection gives an empty name, while the "nothing" entry gives its own
                // Name.
                if (SelectedItem == null) { return ""; }
                return SelectedItem.Name;
            }
        }
        /// <summary>
        /// 光源リストにおいて有効であるかどうか。同じ光源が複数選択された場合無効
        /// </summary>
        public bool IsValid
        {
            // False until the owner sets it; this class never computes it.
            get => isValid;
            set
            {
                isValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }
    }
}
