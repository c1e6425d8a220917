/*
 * Holds the editable list of objective lens item view models and a list-wide IsValid flag, with
 * add, copy and remove actions. Items are created in the constructor, AddLens or CopyLens, and
 * each one subscribes to the item's ChangeKeyValue so key edits re-run Validation. Validation
 * flags items that share a ProductName and, through ValidationBitValue, items that share a
 * non-zero BitValue. The list is valid only when no item is left invalid. GetObjectiveLensList
 * returns the Source objects in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool;

public class ObjectiveLensListEditorViewModel : ViewModelBase, IDisposable
{
    /// <summary>
    /// アイテムリスト
    /// </summary>
    private ObservableCollection<ObjectiveLensEditorItemViewModel> objectiveLenses = new ObservableCollection<ObjectiveLensEditorItemViewModel>();

    private ObjectiveLensEditorItemViewModel? selectedItem;

    /// <summary>
    /// Used is decided by CreateKeyString rather than a plain name, so usedFilters must hold keys
    /// in that form. Validation is not run here, so IsValid starts true.
    /// </summary>
    public ObjectiveLensListEditorViewModel(IEnumerable<ObjectiveLens> items, List<string> usedFilters)
    {
        foreach (var item in items)
        {
            var itemViewModel = new ObjectiveLensEditorItemViewModel
            {
                Source = item.Clone() as ObjectiveLens,
                Used = usedFilters.Contains(item.CreateKeyString())
            };
            itemViewModel.ChangeKeyValue += itemViewModel_ChangeKeyValue;

            ObjectiveLenses.Add(itemViewModel);
        }
    }

    /// <summary>
    /// アイテムリスト
    /// </summary>
    public ObservableCollection<ObjectiveLensEditorItemViewModel> ObjectiveLenses
    {
        get => objectiveLenses;
        set
        {
            objectiveLenses = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// リストから選ばれた要素
    /// </summary>
    public ObjectiveLensEditorItemViewModel? SelectedItem
    {
        get => selectedItem;
        set
        {
            // Clearing to null and notifying before assigning the new value means listeners see
            // two changes, even when the same item is assigned again.
            selectedItem = null;
            RaisePropertyChanged();
            selectedItem = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(IsEditable));
            RaisePropertyChanged(nameof(IsCopy));
            RaisePropertyChanged(nameof(IsRemove));
        }
    }

    /// <summary>
    /// 編集可・不可のプロパティ
    /// </summary>
    public bool IsEditable => this.selectedItem != null;


    /// <summary>
    /// コピー可・不可のプロパティ
    /// </summary>
    public bool IsCopy => this.selectedItem != null;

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
            // Commands are created on first access and then reused. Copy and Remove use IsCopy and
            // IsRemove as their can-execute checks.
            addCommand ??= new RelayCommand(() =>
            {
                AddLens();
            });
            return addCommand;
        }
    }
    public ICommand CopyCommand
    {
        get
        {
            copyCommand ??= new RelayCommand(() =>
            {
                CopyLens();
            }, () => IsCopy);
            return copyCommand;
        }
    }

    public ICommand RemoveCommand
    {
        get
        {
            removeCommand ??= new RelayCommand(() =>
            {
                RemoveLens();
            }, () => IsRemove);
            return removeCommand;
        }
    }

    #endregion

    /// <summary>
    /// アイテムを追加する
    /// </summary>
    public void AddLens()
    {
        var itemViewModel = new ObjectiveLensEditorItemViewModel
        {
            Source = ObjectiveLensEditorItemViewModel.GetDefaultObjectiveLens(),
            Used = false
        };
        itemViewModel.ChangeKeyValue += itemViewModel_ChangeKeyValue;

        this.ObjectiveLenses.Add(itemViewModel);

        IsValid = Validation();
    }

    /// <summary>
    /// 選択中のアイテムをコピーする
    /// </summary>
    public void CopyLens()
    {
        // Requires a selected item; CopyCommand guards this with IsCopy.
        var itemViewModel = new ObjectiveLensEditorItemViewModel
        {
            Source = selectedItem.Source.Clone() as ObjectiveLens,
            Used = false
        };
        // The copy starts with no revolver position and with Used false, so RemoveLens accepts it.
        itemViewModel.Source.RevolverPosition = null;
        itemViewModel.ChangeKeyValue += itemViewModel_ChangeKeyValue;

        this.ObjectiveLenses.Add(itemViewModel);

        IsValid = Validation();
    }

    /// <summary>
    /// 選択中のアイテムを削除する
    /// </summary>
    public void RemoveLens()
    {
        // Does nothing without a selection or when the selection is Used. The handler is detached
        // and the item disposed before it is removed.
        if (this.IsRemove)
        {
            this.selectedItem.ChangeKeyValue -= itemViewModel_ChangeKeyValue;
            this.selectedItem.Dispose();
            this.ObjectiveLenses.Remove(this.selectedItem);

            IsValid = Validation();
        }
    }

    /// <summary>
    /// 対物レンズ定義のリストを取得する
    /// </summary>
    public List<ObjectiveLens> GetObjectiveLensList()
    {
        var sourceList = new List<ObjectiveLens>();
        foreach (var item in ObjectiveLenses)
        {
            sourceList.Add(item.Source);
        }
        return sourceList;
    }


    /// <summary>
    /// アイテムの値の変更イベント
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

        // Every member of a repeated ProductName group is flagged. A lone item is rechecked only
        // when it is currently invalid, which clears a leftover flag.
        foreach (var items in ObjectiveLenses.GroupBy(item=>item.ProductName))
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
                if (!item.IsValid) item.IsValid = item.Validation();
            }
        }
        
        // Combined with the earlier result, so a duplicate-name failure is kept even if the bit-value
        // check clears those items' invalid flags.
        result = ValidationBitValue() && result;

        // Catches items that fail their own rule; neither grouping pass turns that into a false
        // result.
        foreach (var item in ObjectiveLenses)
        {
            if (!item.IsValid)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Flags items that share a BitValue, but 0 is exempt. Two lenses with BitValue 0 are left as
    /// they are, while two with BitValue 3 are both marked invalid and the result is false. A lone
    /// BitValue re-runs the item's own check when flagged, as the name pass does.
    /// </summary>
    public bool ValidationBitValue()
    {
        var result = true;


        foreach (var items in ObjectiveLenses.GroupBy(item => item.BitValue))
        {
            if (items.Count() > 1)
            {
                foreach (var item in items)
                {
                    if (item.BitValue == 0) continue;
                    item.IsValid = false;
                    result = false;
                }
            }
            else
            {
                var item = items.First();
                if (!item.IsValid) item.IsValid = item.Validation();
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
    /// コピーボタン押下時イベント
    /// </summary>
    private RelayCommand? copyCommand;

    /// <summary>
    /// 削除ボタン押下時イベント
    /// </summary>
    private RelayCommand? removeCommand;

    #endregion

    public void Dispose()
    {
        // Detaches the handler and disposes each item; ObjectiveLenses keeps its entries.
        foreach (var info in ObjectiveLenses)
        {
            info.ChangeKeyValue -= itemViewModel_ChangeKeyValue;
            info.Dispose();
        }
    }
}
