/*
 * Bindable model for one class in a machine-learning setup. It holds a numeric label, name, user
 * caption, validity flag, colour, a collection of sample images and a caption error flag, and each
 * setter except SampleViews raises change notification. Setting Caption also runs
 * UpdateCaptionAction, so the owner can revalidate all captions while the user is still typing.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ML共通クラスです。
    /// </summary>
    public class MLCommonClass : ViewModelBase, IMLClass
    {
        /// <summary>
        /// A new class counts as valid until told otherwise.
        /// </summary>
        private bool isValid = true;
        private int label;
        private string name;
        private string caption;
        private Color color;
        private ObservableCollection<MLCommonSampleImage> sampleViews;
        private Action updateCaptionAction;
        private bool isCaptionError;

        /// <summary>
        /// Labelのプロパティを取得、設定します。
        /// </summary>
        public int Label
        {
            get { return label; }
            set
            {
                label = value;
                RaisePropertyChanged("Label");
            }
        }

        /// <summary>
        /// Nameのプロパティを取得、設定します。
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Captionのプロパティを取得、設定します。
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                RaisePropertyChanged("Caption");
                // Runs on every assignment, even with an unchanged value, and after the change
                // notification. A null action is skipped.
                if (UpdateCaptionAction != null)
                    UpdateCaptionAction();
            }
        }

        /// <summary>
        ///　IsValidプロパティを取得、設定します。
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
        /// 色のプロパティを取得、設定します。
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                RaisePropertyChanged("Color");
            }
        }

        /// <summary>
        /// MLCommonSampleImageのプロパティを取得、設定します。
        /// </summary>
        public ObservableCollection<MLCommonSampleImage> SampleViews
        {
            get { return sampleViews; }
            set { sampleViews = value; }
        }

        /// <summary>
        ///　CaptionProperyのUpdateTriggerが、UpdateSourceTriggerをPropertyChangedにした際に、Enter押下時に、正しくLostFocusとして伝わらず、
        ///　WindowのCountinueボタンの制御ができなかったために、PropertyChangedイベントが発生した時点で、WindowのValidateCaptionができるように、
        ///　Actionを追加した。
        /// </summary>
        public Action UpdateCaptionAction
        {
            // Set by the owner to its validation routine. Replacing the collection or this action
            // raises no notification.
            get { return updateCaptionAction; }
            set { updateCaptionAction = value; }
        }

        /// <summary>
        /// Caption重複などのエラーが発生していたことを、XAML側で特定する為のErrorフラグ
        /// </summary>
        public bool IsCaptionError
        {
            // Set from outside, typically by the owner's caption validation; the class itself
            // never sets it.
            get { return isCaptionError; }
            set
            {
                isCaptionError = value;
                RaisePropertyChanged("IsCaptionError");
            }
        }
    }
}
