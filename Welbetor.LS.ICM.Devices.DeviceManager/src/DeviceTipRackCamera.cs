/*
 * Drives a tip-rack camera through an IC Imaging Control: the constructor restores a saved device
 * state from an XML file in the settings folder, falls back to the device settings dialog if that
 * fails and cameras are present, then installs a single-frame snap sink. Live video is started,
 * resized and stopped through methods that return early when no valid device is selected. GetImage
 * snaps one frame and ends live video afterward, so StartLive must precede each snap. The overlay
 * draws the tip-rack quadrilateral and two buffer rectangles from the DetectionParameters field,
 * which UpdateOverlay replaces without redrawing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TIS.Imaging;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// Device of TipRack camera
    /// </summary>
    public class DeviceTipRackCamera : ITipRackCamera, ISerialDevice
    {
        /// <summary>
        /// File name of device property.
        /// </summary>
        private static readonly string DeviceFileName = "LastSelectedDeviceState.xml";

        /// <summary>
        /// Object of imagingControl
        /// </summary>
        private readonly ICImagingControl imagingControl;

        /// <summary>
        /// Detection Parameter
        /// </summary>
        private DetectionParameters detectionParameter;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceTipRackCamera() : this(new DetectionParameters(true))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param">DetectionParameters</param>
        public DeviceTipRackCamera(DetectionParameters param)
        {
            // Used only when the overlay is drawn in LivePrepare; UpdateOverlay later replaces it.
            detectionParameter = param;

            imagingControl = new ICImagingControl();
            // Losing the camera at any time routes to Disconnect, which deselects the device.
            imagingControl.DeviceLost += ImagingControl_DeviceLost;

            try
            {
                // Fails when the saved-state file is missing or refers to a camera that cannot be
                // opened; any exception from it is swallowed here.
                Connect();
            }
            catch
            {
                // The selection dialog is offered only if at least one camera is attached;
                // otherwise construction continues with no device selected.
                if (imagingControl.Devices.Any())
                {
                    // Invoked on the WPF application dispatcher because SelectDevice shows a modal
                    // dialog.
                    System.Windows.Application.Current.Dispatcher.Invoke(SelectDevice);
                }
            }

            // Runs whether or not a device was found, so the snap sink exists before any GetImage
            // call.
            InitDevice();
        }

        /// <summary>
        /// Event when imagingControl.DeviceLost was emitted.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void ImagingControl_DeviceLost(object sender, ICImagingControl.DeviceLostEventArgs e)
        {
            // Clearing the device name deselects the camera, after which DeviceValid and IsOpen
            // report false and the guarded methods return early.
            Disconnect();
        }

        /// <summary>
        /// Property that inform a state that indicate device is valid or invalid
        /// </summary>
        public bool DeviceValid
        {
            get { return imagingControl.DeviceValid; }
        }

        /// <summary>
        /// Property that inform a state that indicate device is running live video or not
        /// </summary>
        public bool IsLiveRunning
        {
            get { return imagingControl.LiveVideoRunning; }
        }

        /// <summary>
        /// Property that inform device state
        /// </summary>
        public bool IsOpen
        {
            // No separate open state is kept; open means the imaging control holds a valid device.
            get { return DeviceValid; }
        }

        public bool IsDummy
        {
            get { return false; }
        }

        /// <summary>
        /// Connect this device.
        /// </summary>
        /// <param name="path">file path</param>
        public void Connect(string path = null)
        {
            if (path == null)
            {
                // A null path resolves to the same file that SelectDevice writes after the dialog
                // is confirmed.
                path = Path.Combine(FolderUtil.GetSS2000SettingFolder(), DeviceFileName);
            }

            imagingControl.LoadDeviceStateFromFile(path, true);
        }

        /// <summary>
        /// Disconnect this device.
        /// </summary>
        public void Disconnect()
        {
            imagingControl.Device = string.Empty;
        }

        /// <summary>
        /// Initializes device settings.
        /// </summary>
        public void InitDevice()
        {
            // Frames are snapped in Y800, an 8-bit monochrome format.
            imagingControl.Sink = new FrameSnapSink(MediaSubtypes.Y800);
            // LivePrepare draws the overlay only while this position is Display, so changing it
            // here stops the overlay from being set up.
            imagingControl.OverlayBitmapPosition = PathPositions.Display;
        }

        /// <summary>
        /// Snipping image
        /// </summary>
        /// <exception cref="TimeoutException"></exception>
        /// <returns>Snapped image</returns>
        public Bitmap GetImage(bool saveImage = false)
        {
            if (!DeviceValid)
            {
                // With no valid device a blank 1280×960 bitmap is returned instead of null.
                return new Bitmap(1280, 960);
            }

            if (!imagingControl.LiveVideoRunning)
            {
                // A valid device with live video stopped yields null, not a blank image.
                return null;
            }

            IFrameQueueBuffer frameBuffer;
            try
            {
                // SnapSingle waits up to 5 seconds; a timeout or any other failure is shown in a
                // message box and the method returns null.
                frameBuffer = (imagingControl.Sink as FrameSnapSink).SnapSingle(TimeSpan.FromSeconds(5));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(Resources.MSG_SS2KDevices2_FailedtoSnapImage
                    + ex?.ToString());

                return null;
            }
            finally
            {
                // Runs after both success and failure, so every snap attempt ends the live view.
                imagingControl.LiveStop();
                imagingControl.DisplayImageBufferClear();
            }

            if (!saveImage)
            {
                // The frame is copied into a new Bitmap that does not depend on the frame buffer.
                return frameBuffer.CreateBitmapCopy();
            }

            // The name has second resolution, so two saved snaps within the same second use the
            // same file name.
            string tmpPath = Path.Combine(Path.GetTempPath(),
                                            DateTime.Now.ToString("MMddHHmmss") + ".tif");

            frameBuffer.SaveAsTiff(tmpPath);

            // A Bitmap built from a file path keeps that file open for as long as the bitmap
            // exists.
            return new Bitmap(tmpPath);
        }

        /// <summary>
        /// Select the device
        /// </summary>
        public void SelectDevice()
        {
            // Live video is stopped before the settings dialog is shown.
            if (imagingControl.LiveVideoRunning)
            {
                imagingControl.LiveStop();
            }

            // The process main window is passed as the dialog owner.
            IntPtr h = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;

            DialogResult result = imagingControl.ShowDeviceSettingsDialog(h);

            // State is persisted only when the dialog was confirmed and left a valid device, so
            // the next Connect with the default path reopens that camera.
            if (DeviceValid && result == DialogResult.OK)
            {
                imagingControl.SaveDeviceStateToFile(
                    Path.Combine(FolderUtil.GetSS2000SettingFolder(), DeviceFileName)
                    );
            }
        }

        /// <Summary>
        /// Get camera device
        /// </Summary>
        public object GetDevice()
        {
            return imagingControl;
        }

        /// <summary>
        /// Start ivideo
        /// </summary>
        public void StartLive()
        {
            if (!DeviceValid)
            {
                return;
            }

            if (imagingControl.LiveVideoRunning)
            {
                return;
            }

            // Turning off the default display size lets the live image be scaled to the control's
            // client area; SizeChange reapplies this after the control is resized.
            imagingControl.LiveDisplayDefault = false;
            imagingControl.LiveDisplaySize = ((Control)imagingControl).ClientSize;
            imagingControl.LiveStart();
        }

        /// <summary>
        /// Stop ivideo
        /// </summary>
        public void StopLive()
        {
            if (!DeviceValid)
            {
                return;
            }

            if (!imagingControl.LiveVideoRunning)
            {
                return;
            }

            imagingControl.LiveStop();
        }

        /// <summary>
        /// Prepare the live ivideo.
        /// </summary>
        public void LivePrepare()
        {
            if (!DeviceValid)
            {
                return;
            }

            // The overlay is drawn once per call with the current detectionParameter; after
            // UpdateOverlay, LivePrepare must run again for the new regions to appear.
            if (imagingControl.OverlayBitmapPosition == PathPositions.Display)
            {
                SetupOverlay(imagingControl.OverlayBitmapAtPath[PathPositions.Display]);
            }
        }

        /// <summary>
        /// Update overlay
        /// </summary>
        /// <param name="param"></param>
        public void UpdateOverlay(DetectionParameters param)
        {
            detectionParameter = param;
        }

        /// <summary>
        /// Adapt size of live video to the resized control.
        /// </summary>
        public void SizeChange()
        {
            if (!DeviceValid)
            {
                return;
            }

            imagingControl.LiveDisplaySize = ((Control)imagingControl).ClientSize;
        }

        /// <summary>
        /// Set up overlay
        /// </summary>
        /// <param name="overlayBitmap"></param>
        private void SetupOverlay(OverlayBitmap overlayBitmap)
        {
            overlayBitmap.Enable = true;
            // Pixels in the dropout color are shown transparent, so filling with magenta erases
            // earlier drawing and each LivePrepare starts from a clear overlay.
            overlayBitmap.DropOutColor = System.Drawing.Color.Magenta;
            overlayBitmap.Fill(overlayBitmap.DropOutColor);
            overlayBitmap.FontTransparent = true;
            overlayBitmap.Font = new System.Drawing.Font("Arial",
                                                         20.0F,
                                                         System.Drawing.FontStyle.Bold);

            // Label positions are fixed pixel coordinates on the overlay.
            overlayBitmap.DrawText(System.Drawing.Color.Red,
                                    10,
                                    10,
                                    "Adjust it to fit the border.");
            overlayBitmap.DrawText(System.Drawing.Color.Red,
                                    600,
                                    10,
                                    "TipRack");
            overlayBitmap.DrawText(System.Drawing.Color.Blue,
                                    600,
                                    165,
                                    "Buffers");
            // Formats whose FourCC starts with "RGB" are drawn through a GDI graphics object with
            // 5-pixel pens; any other format uses the overlay's own drawing methods.
            if (imagingControl.VideoFormatCurrent.FrameType.FourCC.StartsWith("RGB"))
            {
                DrawRecognitionAreaRGB(overlayBitmap);
            }
            else
            {
                DrawRecognitionArea(overlayBitmap);
            }
        }

        /// <summary>
        /// Draw the region of TipRack and Buffers for recognition of DCM-170(RGB device).
        /// </summary>
        /// <param name="overlayBitmap">Object of OverlayBitmap</param>
        private void DrawRecognitionAreaRGB(OverlayBitmap overlayBitmap)
        {
            // The graphics object must be released through ReleaseGraphics before the overlay is
            // shown again.
            var g = overlayBitmap.GetGraphics();

            var redPen = new Pen(Color.FromArgb(255, 255, 0, 0), 5);

            // The four lines join the corners in the order top-left, bottom-left, bottom-right,
            // top-right and back, so the tip-rack outline can be any quadrilateral, not only an
            // axis-aligned rectangle.
            g.DrawLine(redPen, detectionParameter.TipRackPosition.TopLeftX,
                               detectionParameter.TipRackPosition.TopLeftY,
                               detectionParameter.TipRackPosition.BottomLeftX,
                               detectionParameter.TipRackPosition.BottomLeftY);

            g.DrawLine(redPen, detectionParameter.TipRackPosition.BottomLeftX,
                               detectionParameter.TipRackPosition.BottomLeftY,
                               detectionParameter.TipRackPosition.BottomRightX,
                               detectionParameter.TipRackPosition.BottomRightY);

            g.DrawLine(redPen, detectionParameter.TipRackPosition.BottomRightX,
                               detectionParameter.TipRackPosition.BottomRightY,
                               detectionParameter.TipRackPosition.TopRightX,
                               detectionParameter.TipRackPosition.TopRightY);
            g.DrawLine(redPen, detectionParameter.TipRackPosition.TopRightX,
                               detectionParameter.TipRackPosition.TopRightY,
                               detectionParameter.TipRackPosition.TopLeftX,
                               detectionParameter.TipRackPosition.TopLeftY);

            // Buffer width and height are inclusive of both edges: for example Left 100 and Right
            // 199 give Math.Abs(199 - 100) + 1 = 100 pixels, and Math.Abs keeps the size positive
            // if the edges are swapped.
            var bluePen = new Pen(Color.FromArgb(255, 0, 0, 255), 5);

            // top left buffer
            g.DrawRectangle(bluePen, detectionParameter.BufferAPosition.Left,
                                     detectionParameter.BufferAPosition.Top,
                                     Math.Abs(detectionParameter.BufferAPosition.Right - detectionParameter.BufferAPosition.Left) + 1,
                                     Math.Abs(detectionParameter.BufferAPosition.Bottom - detectionParameter.BufferAPosition.Top) + 1);

            // bottom right buffer
            g.DrawRectangle(bluePen, detectionParameter.BufferBPosition.Left,
                                     detectionParameter.BufferBPosition.Top,
                                     Math.Abs(detectionParameter.BufferBPosition.Right - detectionParameter.BufferBPosition.Left) + 1,
                                     Math.Abs(detectionParameter.BufferBPosition.Bottom - detectionParameter.BufferBPosition.Top) + 1);

            // Released before the pens are disposed; all drawing is finished by this point.
            overlayBitmap.ReleaseGraphics(g);

            redPen.Dispose();
            bluePen.Dispose();
        }

        /// <summary>
        /// Draw the region of TipRack and Buffers for recognition of DCM-70.
        /// </summary>
        /// <param name="overlayBitmap">Object of OverlayBitmap</param>
        private void DrawRecognitionArea(OverlayBitmap overlayBitmap)
        {
            // draw the border line on the image
            overlayBitmap.DrawLine(System.Drawing.Color.Red,
                                   detectionParameter.TipRackPosition.TopLeftX,
                                   detectionParameter.TipRackPosition.TopLeftY,
                                   detectionParameter.TipRackPosition.BottomLeftX,
                                   detectionParameter.TipRackPosition.BottomLeftY);
            // Same corner order as the RGB path; here DrawFrameRect receives the Right and Bottom
            // coordinates directly rather than a width and height.
            overlayBitmap.DrawLine(System.Drawing.Color.Red,
                                   detectionParameter.TipRackPosition.BottomLeftX,
                                   detectionParameter.TipRackPosition.BottomLeftY,
                                   detectionParameter.TipRackPosition.BottomRightX,
                                   detectionParameter.TipRackPosition.BottomRightY);
            overlayBitmap.DrawLine(System.Drawing.Color.Red,
                                   detectionParameter.TipRackPosition.BottomRightX,
                                   detectionParameter.TipRackPosition.BottomRightY,
                                   detectionParameter.TipRackPosition.TopRightX,
                                   detectionParameter.TipRackPosition.TopRightY);
            overlayBitmap.DrawLine(System.Drawing.Color.Red,
                                   detectionParameter.TipRackPosition.TopRightX,
                                   detectionParameter.TipRackPosition.TopRightY,
                                   detectionParameter.TipRackPosition.TopLeftX,
                                   detectionParameter.TipRackPosition.TopLeftY);

            // top left buffer
            overlayBitmap.DrawFrameRect(System.Drawing.Color.Blue,
                                        detectionParameter.BufferAPosition.Left,
                                        detectionParameter.BufferAPosition.Top,
                                        detectionParameter.BufferAPosition.Right,
                                        detectionParameter.BufferAPosition.Bottom);

            // bottom right buffer
            overlayBitmap.DrawFrameRect(System.Drawing.Color.Blue,
                                        detectionParameter.BufferBPosition.Left,
                                        detectionParameter.BufferBPosition.Top,
                                        detectionParameter.BufferBPosition.Right,
                                        detectionParameter.BufferBPosition.Bottom);
        }
    }
}
