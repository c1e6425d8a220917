/*
 * Holds the editable list of emission filter item view models, built from the given filters, and
 * keeps a list-wide IsValid flag. Items are added and removed through AddFilter and RemoveFilter
 * or their commands. Each item's ChangeKeyValue is subscribed, so a name edit re-runs Validation,
 * which flags every item that shares a name. RemoveFilter and Dispose unsubscribe the handler
 * before disposing an item. GetEmissionFilterBaseList returns the Source objects in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class EmissionFilterListEditorViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// アイテムリスト
        /// </summary>
        private ObservableCollection<EmissionFilterBaseItemViewModel> emissionFilters = new ObservableCollection<EmissionFilterBaseItemViewModel>();

        private EmissionFilterBaseItemViewModel? selectedItem;

        /// <summary>
        /// Used is true when the filter's name appears in usedFilters, and IsRemove then blocks
        /// removal. Validation is not run here, so IsValid stays true until the first add, remove
        /// or name change.
        /// </summary>
        public EmissionFilterListEditorViewModel(IEnumerable<EmissionFilterBase> filters, List<string> usedFilters)
        {
            foreach (var item in filters)
            {
                var itemViewModel = new EmissionFilterBaseItemViewModel
                {
                    Source = item.Clone() as EmissionFilterBase,
                    Used = usedFilters.Contains(item.Name)
                };
                itemViewModel.ChangeKeyValue += itemViewModel_ChangeKeyValue;

                EmissionFilters.Add(itemViewModel);
            }
        }

        /// <summary>
        /// アイテムリスト
        /// </summary>
        public ObservableCollection<EmissionFilterBaseItemViewModel> EmissionFilters
        {
            get => emissionFilters;
            set
            {
                emissionFilters = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// リストから選ばれた要素
        /// </summary>
        public EmissionFilterBaseItemViewModel? SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged();
                // IsEditable and IsRemove are computed from selectedItem, so their notifications
                // are raised here for bindings to read them again.
                RaisePropertyChanged(nameof(IsEditable));
                RaisePropertyChanged(nameof(IsRemove));
            }
        }

        /// <summary>
        /// 編集可・不可のプロパティ
        /// </summary>
        public bool IsEditable => this.selectedItem != null;

        /// <summary>
        /// 削除可・不可のプロパティ
        /// </summary>
        public bool IsRemove => this.selectedItem != null && !this.selectedItem.Used;

        private bool isValid = true;

        /// <summary>
        /// 入力値の正当性プロパティ
        /// </summary>
        public bool IsValid
        {
            get => isValid;
            set
            {
                isValid = value;
                RaisePropertyChanged();
            }
        }
        #region Comands

        public ICommand AddCommand
        {
            get
            {
                addCommand = addCommand ?? new RelayCommand(() =>
                {
                    AddFilter();
                });
                return addCommand;
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                // The can-execute callback disables removal while nothing is selected or the
                // selection is marked Used.
                removeCommand = removeCommand ?? new RelayCommand(() =>
                {
                    RemoveFilter();
                }, () => IsRemove);
                return removeCommand;
            }
        }

        #endregion

        /// <summary>
        /// アイテムを追加する
        /// </summary>
        public void AddFilter()
        {
            // New items get a fixed placeholder name, so adding two without renaming creates a
            // duplicate and Validation marks both invalid.
            var itemViewModel = new EmissionFilterBaseItemViewModel
            {
                Source = new EmissionFilterBase { Name = "BPXXX/YY", WaveLength = 0 },
                Used = false
            };
            itemViewModel.ChangeKeyValue += itemViewModel_ChangeKeyValue;

            this.EmissionFilters.Add(itemViewModel);
            
            IsValid = Validation();
        }

        /// <summary>
        /// 選択中のアイテムを削除する
        /// </summary>
        public void RemoveFilter()
        {
            // A direct call with no selection, or with a Used selection, does nothing.
            if (this.IsRemove)
            {
                // The handler is detached before Dispose clears the event and before the item
                // leaves the collection.
                this.selectedItem.ChangeKeyValue -= itemViewModel_ChangeKeyValue;
                this.selectedItem.Dispose();
                this.EmissionFilters.Remove(this.selectedItem);
                
                IsValid = Validation();
            }
        }

        /// <summary>
        /// エミッションフィルタ定義のリストを取得する
        /// </summary>
        public List<EmissionFilterBase> GetEmissionFilterBaseList()
        {
            var sourceList = new List<EmissionFilterBase>();
            foreach (var item in EmissionFilters)
            {
                // These are the same Source objects the items hold, so edits made through the
                // items appear here.
                sourceList.Add(item.Source);
            }
            return sourceList;
        }
        

        /// <summary>
        /// Filterの値の変更イベント
        /// </summary>
        private void itemViewModel_ChangeKeyValue()
        {
            IsValid = Validation();
        }
        
        /// <summary>
        /// データの妥当性をチェックする
        /// </summary>
        public bool Validation()
        {
            var result = true;
            
            // Every member of a name group larger than one is marked invalid. A lone item is
            // rechecked only if it is currently invalid, which clears a leftover duplicate flag.
            // For example, with items A and A both become invalid; renaming one to B lets the
            // remaining A pass its own check again.
            foreach (var items in EmissionFilters.GroupBy(filter=>filter.Name))
            {
                if (items.Count() > 1)
                {
                    foreach (var item in items)
                    {
                        item.IsValid = false;
                    }
                    result = false;
                }
                else
                {
                    var item = items.First();
                    if(!item.IsValid) item.IsValid = item.Validation();
                }
            }
            // The else branch above never lowers result, so this pass is what makes an item that
            // fails its own rule, such as an empty name, fail the whole list.
            foreach (var item in EmissionFilters)
            {
                if (!item.IsValid)
                {
                    result = false;
                    break;
                }
            }
            
            return result;
        }
    
        #region Command
        /// <summary>
        /// 追加ボタン押下時イベント
        /// </summary>
        private RelayCommand? addCommand;

        /// <summary>
        /// 削除ボタン押下時イベント
        /// </summary>
        private RelayCommand? removeCommand;

        #endregion

        public void Dispose()
        {
            // Unsubscribes before disposing each item; the collection itself is left as it is.
            foreach (var filter in EmissionFilters)
            {
                filter.ChangeKeyValue -= itemViewModel_ChangeKeyValue;
                filter.Dispose();
            }
        }
    }
}
