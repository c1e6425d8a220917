/*
 * Backs the dialog that saves the protocol being edited under a file name and a target folder.
 * Initialize copies the name and description from the edited protocol and sets the extension and
 * header. Every change to Name runs the swappable ValidateNameFunc, whose result drives
 * IsFileError, FileErrorMessage and CanCommit. When OK is pressed, PreviewOKFunc decides whether
 * to go on: for a manual target it opens a save dialog, and for the user or shared folder it asks
 * before replacing an existing file. FullPath joins the folder that SaveTarget picks with the name
 * and extension.
 */
using System;
using System.IO;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ModelCommon;
using Utility = Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Protocol保存画面のviewmodel
    /// </summary>
    public class ProtocolSaveWindowViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Chooses the folder GetSaveFolder returns: User and Share map to fixed protocol folders,
        /// and Manual uses FolderManual.
        /// </summary>
        public enum SaveTargetType
        {
            User,
            Share,
            Manual
        }

        /// <summary>
        /// Called with this view model when OK is pressed; returning false keeps the dialog from
        /// committing.
        /// </summary>
        public Func<ProtocolSaveWindowViewModel, bool> PreviewOKFunc;
        /// <summary>
        /// Returns (isValid, message); ValidateName stores the negated flag in IsFileError and the
        /// message in FileErrorMessage.
        /// </summary>
        public Func<Tuple<bool, string>> ValidateNameFunc;

        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ProtocolSaveWindowViewModel()
        {
            // Both hooks start with the default checks and can be replaced by a caller before the
            // dialog is shown.
            ValidateNameFunc = this.DefaultValidateName;
            PreviewOKFunc = this.DefaulPreviewOK;
        }

        private string header;
        /// <summary>
        /// Window Header
        /// </summary>
        public string Header
        {
            get { return this.header; }
            set
            {
                this.header = value;
                base.RaisePropertyChanged("Header");
            }
        }

        /// <summary>
        /// 保存先フルパスの取得
        /// </summary>
        public string FullPath
        {
            get
            {
                // Example: with Name "cells", Ext ".ptl" and the User target, this gives the user
                // protocol folder joined with "cells.ptl".
                return Path.Combine(this.GetSaveFolder(), this.name + this.ext);
            }
        }

        SaveTargetType saveTarget;
        public SaveTargetType SaveTarget
        {
            get { return this.saveTarget; }
            set
            {
                this.saveTarget = value;
                base.RaisePropertyChanged("SaveTarget");
            }
        }

        string folderManual;
        public string FolderManual
        {
            get { return this.folderManual; }
            set
            {
                this.folderManual = value;
                base.RaisePropertyChanged("FolderManual");
            }
        }

        string name;
        /// <summary>
        /// ファイル名
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                base.RaisePropertyChanged("Name");

                // Validation runs on every assignment, including the name that ShowFolderDialog
                // sets from the chosen file.
                this.ValidateName();
            }
        }
        string ext;
        /// <summary>
        /// ファイル拡張子
        /// </summary>
        public string Ext
        {
            get { return this.ext; }
            set
            {
                this.ext = value;
                base.RaisePropertyChanged("Ext");
            }
        }

        string description;
        /// <summary>
        /// ユーザーが入力したコメント
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set
            {
                this.description = value;
                base.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// OKが押せるかどうか
        /// </summary>
        public bool CanCommit
        {
            // Depends only on the name check, so an error from the folder check does not block OK
            // here.
            get { return (this.isFileError == false); }
        }

        bool isFileError;
        /// <summary>
        /// 保存先にファイル名入力エラーがあるかどうか
        /// </summary>
        public bool IsFileError
        {
            get { return this.isFileError; }
            set
            {
                this.isFileError = value;
                base.RaisePropertyChanged("IsFileError");
                // CanCommit is computed from isFileError, so its notification is raised here
                // alongside IsFileError.
                base.RaisePropertyChanged("CanCommit");
            }
        }

        string fileErrorMessage = "";
        /// <summary>
        /// エラーがあった時のメッセージ
        /// </summary>
        public string FileErrorMessage
        {
            get { return this.fileErrorMessage; }
            set
            {
                this.fileErrorMessage = value;
                base.RaisePropertyChanged("FileErrorMessage");
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Requires an edit protocol to be loaded; its ProtocolInformation supplies the
            // starting name and description.
            var protocol = this.WindowItemProvider.EditProtocol.Source;

            this.Header = "Save Protocol";
            this.Name = protocol.ProtocolInformation.Name;
            this.Ext = ".ptl";
            this.Description = protocol.ProtocolInformation.Description;

            // Runs the check once more after all fields are set, so the error state also reflects
            // the final state of the object.
            this.ValidateName();
        }

        /// <summary>
        /// ファイル名のvalidate
        /// </summary>
        private void ValidateName()
        {
            var ret = this.ValidateNameFunc();
            this.IsFileError = ret.Item1 == false;
            this.FileErrorMessage = ret.Item2;
        }

        /// <summary>
        /// フォルダをvalidate
        /// </summary>
        /// <returns></returns>
        Tuple<bool, string> DefaultValidateFolder()
        {
            // A manual folder must be an absolute path; for example "data\protocols" fails here
            // before the character check runs.
            if ((this.SaveTarget == SaveTargetType.Manual) && (Path.IsPathRooted(this.FolderManual) == false))
            {
                return new Tuple<bool, string>(false, "Not an absolute path.");
            }
            if (FolderUtil.CheckInvalidCharInFolder(this.GetSaveFolder()) == false)
            {
                return new Tuple<bool, string>(false, FolderUtil.Error_InvalidChar_Message);
            }
            return new Tuple<bool, string>(true, null);
        }
        /// <summary>
        /// ファイル名のvalidate
        /// </summary>
        /// <returns></returns>
        Tuple<bool, string> DefaultValidateName()
        {
            // Example: a 51-character name fails here, while a 50-character name goes on to the
            // character check.
            if (this.name.Length > 50)
            {
                return new Tuple<bool, string>(false, "Name is too long. Max length is 50.");
            }
            if (PF.Utility.FileUtil.CheckInvalidCharInFileName(this.name) == false)
            {
                return new Tuple<bool, string>(false, PF.Utility.FileUtil.Error_InvalidChar_Message);
            }
            return new Tuple<bool, string>(true, null);
        }

        /// <summary>
        /// OKボタンを押した時に、追加でやりたい処理
        /// </summary>
        /// <returns></returns>
        bool DefaulPreviewOK(ProtocolSaveWindowViewModel vm)
        {
            // Starts as true, so an existing file is only checked for the user and shared targets.
            bool retOk = true;
            if (this.SaveTarget == SaveTargetType.Manual)
            {
                // For a manual target, the save dialog is the confirmation; cancelling it returns
                // false and stops the save.
                retOk = this.ShowFolderDialog();
            }
            else
            {
                // The extension is fixed to ".ptl" in this check instead of coming from Ext.
                var fileName = Path.Combine(this.GetSaveFolder(), vm.Name + ".ptl");
                if (retOk && File.Exists(fileName))
                {
                    // Returns true only when the user picks OK in the overwrite warning; Cancel
                    // keeps the existing file and the dialog stays open.
                    retOk = MessageBox.Show(GetTargetWindow(this),
                        string.Format("{0} already exists. The existing file will be replaced.", vm.Name),
                        AppProvider.Current.SoftwareName,
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Warning) == MessageBoxResult.OK;
                }
            }

            return retOk;
        }

        /// <summary>
        /// Any value other than User or Share falls through to the manually entered folder.
        /// </summary>
        string GetSaveFolder()
        {
            if (this.SaveTarget == SaveTargetType.User)
            {
                return FolderUtil.UserProtocol;
            }
            else if (this.SaveTarget == SaveTargetType.Share)
            {
                return FolderUtil.ShareProtocol;
            }
            else
            {
                return this.FolderManual;
            }
        }

        /// <summary>
        /// directoryを選択するダイアログ
        /// </summary>
        /// <returns></returns>
        public bool ShowFolderDialog()
        {
            var filter = "Analysis Protocol|*" + ext ?? "";
            // Passes FolderManual as the starting folder, or null when none has been entered yet.
            var initDir = this.FolderManual != null ? this.FolderManual : null;
            var initFile = this.Name + ext;

            // Returns the chosen full path, or null when the dialog is cancelled.
            var selectedFileName = WindowUtil.SaveFileSelectDialog("Save as Protocol", filter, initDir, initFile, true);

            if (selectedFileName != null)
            {
                // Example: choosing "C:\p\a.ptl" sets FolderManual to "C:\p" and Name to "a", and
                // setting Name runs validation again.
                this.FolderManual = Path.GetDirectoryName(selectedFileName);
                this.Name = Path.GetFileNameWithoutExtension(selectedFileName);
            }

            return selectedFileName != null;
        }

        public void Dispose()
        {
            // Drops both delegates so this object no longer holds any handlers a caller assigned.
            this.ValidateNameFunc = null;
            this.PreviewOKFunc = null;
        }
    }
}
