/*
 * Wraps an image viewer view model, built for a given camera count, and a command that raises
 * CreateCameraTool when run. This view model never creates the camera tool itself; whatever
 * subscribes to the event does, so running the command has no effect until a handler is attached.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows.Input;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class CameraViewModel : ViewModelBase
    {
        /// <summary>
        /// カメラ画像ビュー用ViewModel
        /// </summary>
        private ImageViewerViewModel imageViewerViewModel;

        /// <summary>
        /// カメラツール起動コマンド
        /// </summary>
        private RelayCommand startCameraToolCommand;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public CameraViewModel(int cameraCount = 1)
        {
            // The camera count, 1 by default, is passed straight to the image viewer view model;
            // this class keeps no count of its own.
            imageViewerViewModel = new ImageViewerViewModel(cameraCount);
        }

        /// <summary>
        /// カメラツール起動イベント
        /// </summary>
        public event EventHandler<EventArgs> CreateCameraTool;


        #region プロパティ

        /// <summary>
        /// カメラ画像ビュー用ViewModel プロパティ
        /// </summary>
        public ImageViewerViewModel ImageViewerViewModel
        {
            get => imageViewerViewModel;
            set
            {
                imageViewerViewModel = value;
                RaisePropertyChanged(nameof(ImageViewerViewModel));
            }
        }

        #endregion プロパティ


        #region コマンド

        /// <summary>
        /// カメラツール起動コマンド
        /// </summary>
        public ICommand StartCameraToolCommand
        {
            get
            {
                if (startCameraToolCommand == null)
                {
                    // Created on first read and then reused. The can-execute lambda returns true,
                    // so the command is always enabled, and the null-conditional invoke makes a
                    // run with no subscriber do nothing.
                    startCameraToolCommand = new RelayCommand
                        (() => CreateCameraTool?.Invoke(this, new EventArgs()),
                        () => true);
                }
                return startCameraToolCommand;
            }
        }


        #endregion コマンド
    }
}
