/*
 * Wraps one emission filter definition for editing in a list, passing Name, WaveLength and
 * CharacteristicChartFileName through to the held Source and raising change notifications.
 * Assigning Source records its name in BeforeName and recomputes IsValid. Setting Name recomputes
 * IsValid and then fires ChangeKeyValue, so an owning list can re-check all of its items. Source
 * must be assigned before any other pass-through property is read or written.
 */
using System;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// エミッションフィルタのViewModel
    /// </summary>
    public class EmissionFilterBaseItemViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// ソース
        /// </summary>
        private EmissionFilterBase? source;

        /// <summary>
        /// 値変更時のイベント
        /// </summary>
        public event Action ChangeKeyValue = () => { };
        /// <summary>
        /// Ditailビューで使われているかのフラグ
        /// </summary>
        private bool used;
        private string beforeName;

        /// <summary>
        /// ソースデータ
        /// このオブジェクトのデータです。
        /// </summary>
        public EmissionFilterBase? Source
        {
            get => source;
            set
            {
                source = value;
                // Only this setter updates BeforeName; the Name setter does not, so BeforeName
                // keeps the name the item was loaded with.
                this.BeforeName = value.Name;
                IsValid = Validation();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 使用中フラグ
        /// Detailビューで使用している場合はTrue
        /// </summary>
        public bool Used
        {
            get => used;
            set
            {
                used = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 前回の値(代替キー)
        /// </summary>
        public string BeforeName
        {
            get => beforeName;
            set
            {
                beforeName = value;
            }
        }

        /// <summary>
        /// 名前
        /// </summary>
        public string Name
        {
            get => this.source.Name;
            set
            {
                this.source.Name = value;
                // The item's own check runs before ChangeKeyValue, so the listener's duplicate
                // check, which may set IsValid to false, decides the final value.
                IsValid = Validation();
                ChangeKeyValue();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 測定波長
        /// </summary>
        public int WaveLength
        {
            get => this.source.WaveLength;
            set
            {
                this.source.WaveLength = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 特性チャートファイル名
        /// </summary>
        public string? CharacteristicChartFileName
        {
            get => this.source.CharacteristicChartFileName;
            set
            {
                this.source.CharacteristicChartFileName = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 値かチェック
        /// </summary>
        private bool isValid = true;

        public bool IsValid
        {
            get => isValid;
            set
            {
                isValid = value;
                RaisePropertyChanged();
            }
        }

        public bool Validation()
        {
            // Rejects null, an empty name, and a name equal to
            // SelectableEmissionFilterList.NothingFilter.Name; duplicate names are not checked
            // here.
            return (Name != null && Name!=String.Empty && Name != SelectableEmissionFilterList.NothingFilter.Name);
        }

        public void Dispose()
        {
            // Drops every subscriber at once; the list editors remove their own handler before
            // calling this.
            ChangeKeyValue = null;
        }
    }
}
