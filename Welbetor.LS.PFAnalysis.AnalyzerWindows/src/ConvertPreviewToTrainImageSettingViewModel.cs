/*
 * Backs a dialog where the user maps each imported training label onto a label index, and produces
 * a byte-to-byte lookup table. Initialize or UpdateInitialize fills two lists from caption lists
 * and numbers the items 0, 1, 2 in order; the import items also carry the bound passed as
 * maxClassCount. The view edits the Label of each import item. OkCommand turns the import list
 * into Result and closes the window with DialogResult true, while CancelCommand closes it with
 * false and leaves Result as it was.
 */
using Welbetor.LS.PF.ControlLibrary;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ConvertPreviewToTrainImageSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Source labels being remapped; an item's position is its original label, and its Label
        /// property is the target chosen in the dialog.
        /// </summary>
        private ObservableCollection<PreviewLabelItemViewModel> importTrainLabels = new ObservableCollection<PreviewLabelItemViewModel>();
        public ObservableCollection<PreviewLabelItemViewModel> ImportTrainLabels
        {
            get
            {
                return importTrainLabels;
            }
            set
            {
                importTrainLabels = value;
                RaisePropertyChanged("ImportTrainLabels");
            }
        }

        /// <summary>
        /// Target labels that import items can map onto; each item's Label equals its position, and
        /// LabelMax stays at its default of 0.
        /// </summary>
        private ObservableCollection<PreviewLabelItemViewModel> mapTrainLabels = new ObservableCollection<PreviewLabelItemViewModel>();
        public ObservableCollection<PreviewLabelItemViewModel> MapTrainLabels
        {
            get
            {
                return mapTrainLabels;
            }
            set
            {
                mapTrainLabels = value;
                RaisePropertyChanged("MapTrainLabels");
            }
        }

        /// <summary>
        /// Filled only by OkCommand; keys are positions in ImportTrainLabels and values are the
        /// Label chosen at that position, both narrowed to byte.
        /// </summary>
        private Dictionary<byte, byte> result = new Dictionary<byte, byte>();

        public Dictionary<byte, byte> Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        private int maxLabel;

        /// <summary>
        /// Appends to both lists without clearing them, so it suits a fresh instance, and later
        /// refreshes go through UpdateInitialize. For example, captions A and B become items with
        /// Label 0 and 1.
        /// </summary>
        public void Initialize(List<string> mapCaptions, List<string> importCaptions, int maxClassCount)
        {
            maxLabel = maxClassCount;

            int index = 0;
            foreach (string caption in mapCaptions)
            {
                this.MapTrainLabels.Add(new PreviewLabelItemViewModel() { Caption = caption, Label = index });
                index++;
            }

            index = 0;
            foreach (string caption in importCaptions)
            {
                this.ImportTrainLabels.Add(new PreviewLabelItemViewModel() { Caption = caption, Label = index, LabelMax = maxClassCount });
                index++;
            }
        }

        /// <summary>
        /// Always rebuilds the map list, but rebuilds the import list only when its captions differ
        /// from the current ones. This keeps labels the user already edited when a refresh brings
        /// the same captions.
        /// </summary>
        public void UpdateInitialize(List<string> mapCaptions, List<string> importCaptions, int maxClassCount)
        {
            int index = 0;
            this.MapTrainLabels.Clear();
            foreach (string caption in mapCaptions)
            {
                this.MapTrainLabels.Add(new PreviewLabelItemViewModel() { Caption = caption, Label = index });
                index++;
            }

            index = 0;
            var tmpChk = CheackImportCaption(importCaptions);
            if (!tmpChk)
            {
                this.ImportTrainLabels.Clear();
                foreach (string caption in importCaptions)
                {
                    this.ImportTrainLabels.Add(new PreviewLabelItemViewModel() { Caption = caption, Label = index, LabelMax = maxClassCount });
                    index++;
                }
            }
        }

        /// <summary>
        /// True only when the counts match and the captions are equal at every position; an empty
        /// list against an empty collection counts as equal.
        /// </summary>
        private bool CheackImportCaption(List<string> importCaptions)
        {
            if (this.ImportTrainLabels.Count != importCaptions.Count)
            {
                return false;
            }

            for (int i = 0; i < importCaptions.Count; i++)
            {
                if (this.ImportTrainLabels[i].Caption != importCaptions[i]) { return false; }
            }

            return true;
        }

        private RelayCommand<Window> okCommand;
        /// <summary>
        /// OKコマンド
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new RelayCommand<Window>((window) =>
                    {
                        int label = 0;
                        // Clearing first drops entries from an earlier OK and keeps Add from
                        // throwing on a repeated key.
                        Result.Clear();
                        foreach (PreviewLabelItemViewModel item in this.ImportTrainLabels)
                        {
                            // Example: import items whose Labels are 2, 0 and 1 give Result 0 to
                            // 2, 1 to 0 and 2 to 1. The byte casts make this meaningful only for
                            // values 0 to 255.
                            Result.Add((byte)label, (byte)item.Label);
                            label++;
                        }

                        // ダイアログのDialogResultに結果を代入する 
                        window.DialogResult = (true);
                        window.Close();
                    },
                    (window) =>
                    {
                        // Always executable, so the OK button is never disabled by this command.
                        return true;
                    });
                }
                return okCommand;
            }
        }

        private RelayCommand<Window> cancelCommand;
        /// <summary>
        /// Cancelコマンド
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand<Window>((window) =>
                   {
                       window.DialogResult = (false);
                       window.Close();
                   },
                   (window) =>
                   {
                       return true;
                   });
                }
                return cancelCommand;
            }
        }

        /// <summary>
        /// One row in either list: the shown Caption, the Label index, and, for import rows, the
        /// upper bound LabelMax.
        /// </summary>
        public class PreviewLabelItemViewModel:ViewModelBase
        {
            #region メンバー変数
            private string caption;

            #endregion

            #region プロパティ

            /// <summary>
            /// ラベル
            /// </summary>
            public string Caption
            {
                get
                {
                    return caption;
                }
                set
                {
                    caption = value;
                    RaisePropertyChanged("Caption");
                }
            }

            private int label;

            /// <summary>
            /// ラベル(変換前)
            /// </summary>
            public int Label
            {
                get
                {
                    return label;
                }
                set
                {
                    label = value;
                    RaisePropertyChanged("BeforeLabel");
                }
            }

            private int labelMax;
            public int LabelMax
            {
                get
                {
                    return labelMax;
                }
                set
                {
                    labelMax = value;
                    RaisePropertyChanged("LabelMax");
                }
            }

            #endregion
        }
    }
}
