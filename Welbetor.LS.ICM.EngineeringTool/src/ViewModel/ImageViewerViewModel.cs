/*
 * Holds the state behind a merged camera image view: the camera tool view models it shows, the
 * binning values all of them offer, whether they are all idle, the zoom factor for each image and
 * the cursor position as a fraction of the image size. Every setter goes through MvvmLight's Set,
 * which raises PropertyChanged only when the value changes. BinningList and IsIdle are recomputed
 * only when callers run UpdateBinningList or UpdateStatus after changing CameraToolViewModels.
 * OnCameraToolChangeStatus reruns UpdateStatus when it is attached to a camera's status event.
 * UpdatePosAndImage either sets Position and IsPositionInRange together or only clears the flag.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// カメラ画像ビュー(MergeView)用ViewModel。
    /// Holds the camera windows shown in the merged view, the binnings they all offer, whether they
    /// are all idle, the zoom of each image and the cursor position over an image.
    /// </summary>
    public class ImageViewerViewModel : ViewModelBase
    {
        private double scale = 1.0;
        private double scale2 = 1.0;
        private double scale3 = 1.0;
        private double scale4 = 1.0;
        private double scale5 = 1.0;
        private double scaleSingle = 1.0;
        private double horizontalBarWidth;
        private List<int> binningList = new List<int>();
        private bool isIdle = true;
        private bool isPositionInRange;
        private Point position;

        public ImageViewerViewModel(int cameraCount)
        {
            CameraCount = cameraCount;
        }

        /// <summary>
        /// 装置構成のカメラ台数
        /// </summary>
        public int CameraCount { get; private set; }

        /// <summary>
        /// 表示中のカメラウィンドウ
        /// </summary>
        public List<CameraToolViewModel> CameraToolViewModels { get; } = new List<CameraToolViewModel>();

        /// <summary>
        /// 全カメラが対応するビニング
        /// </summary>
        public List<int> BinningList
        {
            get { return binningList; }
            private set { Set(() => BinningList, ref binningList, value); }
        }

        /// <summary>
        /// 全カメラがアイドル状態か
        /// </summary>
        public bool IsIdle
        {
            get { return isIdle; }
            private set { Set(() => IsIdle, ref isIdle, value); }
        }

        public double Scale { get { return scale; } set { Set(() => Scale, ref scale, value); } }
        public double Scale2 { get { return scale2; } set { Set(() => Scale2, ref scale2, value); } }
        public double Scale3 { get { return scale3; } set { Set(() => Scale3, ref scale3, value); } }
        public double Scale4 { get { return scale4; } set { Set(() => Scale4, ref scale4, value); } }
        public double Scale5 { get { return scale5; } set { Set(() => Scale5, ref scale5, value); } }
        public double ScaleSingle { get { return scaleSingle; } set { Set(() => ScaleSingle, ref scaleSingle, value); } }

        public double HorizontalBarWidth
        {
            get { return horizontalBarWidth; }
            set { Set(() => HorizontalBarWidth, ref horizontalBarWidth, value); }
        }

        /// <summary>
        /// カーソル位置(画像の幅・高さに対する比 0～1)
        /// </summary>
        public Point Position
        {
            get { return position; }
            private set { Set(() => Position, ref position, value); }
        }

        /// <summary>
        /// カーソルが画像上にあるか
        /// </summary>
        public bool IsPositionInRange
        {
            get { return isPositionInRange; }
            private set { Set(() => IsPositionInRange, ref isPositionInRange, value); }
        }

        /// <summary>
        /// ビニング一覧を全カメラ共通のものに更新します。
        /// </summary>
        public void UpdateBinningList()
        {
            // Null means no camera has been seen yet, so the first camera's list is taken as it is
            // rather than intersected with an empty set. For example, {1,2,4} and {1,4,8} give
            // {1,4}.
            IEnumerable<int> common = null;
            foreach (var camera in CameraToolViewModels.Where(o => o != null && o.BinningList != null))
            {
                common = common == null ? camera.BinningList : common.Intersect(camera.BinningList);
            }
            // With no cameras, or none that have a list, the result is an empty list. ToList
            // evaluates the lazy Intersect chain once.
            BinningList = common == null ? new List<int>() : common.ToList();
        }

        /// <summary>
        /// カメラ状態を更新します。
        /// </summary>
        public void UpdateStatus()
        {
            // All returns true for an empty list, so the view counts as idle when it has no
            // cameras. Null entries also count as idle.
            IsIdle = CameraToolViewModels.All(o => o == null || o.IsIdle);
        }

        /// <summary>
        /// カメラウィンドウの状態変化時
        /// </summary>
        public void OnCameraToolChangeStatus(object sender, CameraToolEventArgs e)
        {
            UpdateStatus();
        }

        /// <summary>
        /// 画像上のカーソル位置を更新します。
        /// </summary>
        public void UpdatePosAndImage(Point pt, double imageWidth, double imageHeight)
        {
            // A zero-size image or a point outside it keeps the previous Position and only clears
            // the flag. The size check also avoids dividing by zero. Points exactly on an edge
            // count as inside.
            if (imageWidth <= 0 || imageHeight <= 0 || pt.X < 0 || pt.Y < 0 || pt.X > imageWidth || pt.Y > imageHeight)
            {
                UpdateOutRangePos();
                return;
            }
            // For example, a point at (200,150) on a 400x300 image gives (0.5,0.5).
            Position = new Point(pt.X / imageWidth, pt.Y / imageHeight);
            IsPositionInRange = true;
        }

        /// <summary>
        /// カーソルが画像外に出た時
        /// </summary>
        public void UpdateOutRangePos()
        {
            // Position is left as it was, so anything reading it should check IsPositionInRange
            // first.
            IsPositionInRange = false;
        }
    }
}
