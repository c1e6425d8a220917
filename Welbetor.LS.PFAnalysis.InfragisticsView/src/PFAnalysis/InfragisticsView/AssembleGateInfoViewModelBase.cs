/*
 * Holds the bindable state of one gate for the view: its name, caption, target and parent node
 * IDs, graph name, parameter source and caption error state, with several setters raising change
 * notification. Subclasses supply GetGateInfo to turn this state into a GateInfo. Assigning
 * Caption trims leading blanks and runs UpdateCaptionAction before notifying. ValidateCaption
 * later checks the fully trimmed caption and publishes the result through IsCaptionError and
 * CaptionErrorMessage. BrushList is a static color list shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Gate.PartsGateInfoに対応するViewModel
    /// </summary>
    public abstract class AssembleGateInfoViewModelBase : ViewModelBase
    {
        /// <summary>
        /// 名前
        /// </summary>
        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 表示名
        /// </summary>
        private string caption;
        public string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                // Only leading whitespace is removed here, so "  Gate1 " is stored as "Gate1 ";
                // trailing blanks are dropped only inside ValidateCaption. A null value throws
                // NullReferenceException before anything is stored.
                this.caption = value.TrimStart();
                // The action runs after the field is updated and before the notification, so it
                // already reads the new caption.
                UpdateCaptionAction();
                RaisePropertyChanged("Caption");
            }
        }

        /// <summary>
        /// 解析対象要素に対応するID
        /// </summary>
        private string targetNode;
        public string TargetNode
        {
            get
            {
                return this.targetNode;
            }
            set
            {
                // Raises no change notification, as with Source and IsSelected.
                this.targetNode = value;
            }
        }

        /// <summary>
        /// Gateが張り付けられている要素に対応するID
        /// データ取込直後はGateの親がADRoot要素になっていることがあるためnull許容にしている
        /// </summary>
        private string parentNode;
        public string ParentNode
        {
            get
            {
                return this.parentNode;
            }
            set
            {
                this.parentNode = value;
                RaisePropertyChanged("ParentNode");
            }
        }

        /// <summary>
        /// 対応するGraph要素の名前
        /// </summary>
        private string graphName;
        public string GraphName
        {
            get
            {
                return this.graphName;
            }
            set
            {
                this.graphName = value;
                RaisePropertyChanged("GraphName");
            }
        }

        /// <summary>
        /// Gateのパラメータ情報
        /// </summary>
        private IGateParameter source;
        public IGateParameter Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// 選択されているかどうか
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }

        /// <summary>
        /// Captionの不備
        /// </summary>
        private bool isCaptionError;
        public bool IsCaptionError
        {
            get
            {
                return isCaptionError;
            }
            set
            {
                isCaptionError = value;
                RaisePropertyChanged("IsCaptionError");
            }
        }

        private string captionErrorMessage = "";
        /// <summary>
        /// Captionエラーメッセージ
        /// </summary>
        public string CaptionErrorMessage 
        {
            get 
            {
                return captionErrorMessage;
            }
            set 
            {
                captionErrorMessage = value;
                RaisePropertyChanged("CaptionErrorMessage");
            }
        }

        /// <summary>
        /// Caption更新に伴い実行するAction
        /// </summary>
        private Action updateCaptionAction = () => { return; };
        /// <summary>
        /// The backing field starts as an empty action so the Caption setter can call it without a
        /// null check; assigning null here would make every later Caption assignment throw.
        /// </summary>
        public Action UpdateCaptionAction
        {
            get
            {
                return updateCaptionAction;
            }
            set
            {
                updateCaptionAction = value;
            }
        }

        /// <summary>
        /// グラフの色指定に使うリスト
        /// Transparentが先頭に来ないように注意
        /// </summary>
        public static readonly List<SolidColorBrush> BrushList =
            new List<SolidColorBrush>()
            {
                new SolidColorBrush(new Color() { A = 255, B = 0, G = 0, R = 255 }),
                new SolidColorBrush(new Color() { A = 255, B = 255, G = 0, R = 0 }),
                new SolidColorBrush(new Color() { A = 255, B = 0, G = 255, R = 0 }),
                Brushes.Magenta,
                Brushes.Cyan,
                Brushes.Yellow
            };

        public AssembleGateInfoViewModelBase() : base()
        {
        }

        /// <summary>
        /// Checks the caption with leading and trailing whitespace removed against the given name
        /// set, passing 25 to the checker. The check's result is inverted into IsCaptionError and
        /// its message replaces CaptionErrorMessage, both through their setters so each raises
        /// notification. Caption must be non-null, or Trim throws.
        /// </summary>
        public void ValidateCaption(HashSet<string> defaultCheckNameList)
        {
            // This local shadows the field of the same name; the field changes only through the
            // property assignment below.
            string captionErrorMessage;
            bool valid = ProtocolProvider.CheckCaptionOfGate(this.Caption.Trim(), defaultCheckNameList, out captionErrorMessage, 25);
            this.IsCaptionError = !valid;
            this.CaptionErrorMessage = captionErrorMessage;
        }

        /// <summary>
        /// Each concrete gate view model builds its GateInfo from the state held here.
        /// </summary>
        public abstract GateInfo GetGateInfo();
    }
}
