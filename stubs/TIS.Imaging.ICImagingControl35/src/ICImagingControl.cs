// Stand-in for The Imaging Source IC Imaging Control 3.5 .NET library (TIS.Imaging): the members
// that the tip-rack camera code calls. No camera is present: the device list is empty, no device
// becomes valid, loading a device state and starting live video fail, and snapping times out.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TIS.Imaging
{
    public enum PathPositions
    {
        Device,
        Sink,
        Display,
    }

    public static class MediaSubtypes
    {
        public static readonly Guid Y800 = new Guid("30303859-0000-0010-8000-00AA00389B71");
    }

    public class Device
    {
        public string Name { get; set; }
    }

    public class FrameType
    {
        public string FourCC { get; set; } = "Y800";
    }

    public class VideoFormat
    {
        public FrameType FrameType { get; } = new FrameType();
    }

    public interface IFrameQueueBuffer
    {
        Bitmap CreateBitmapCopy();

        void SaveAsTiff(string fileName);
    }

    public abstract class FrameSink
    {
    }

    public class FrameSnapSink : FrameSink
    {
        public FrameSnapSink(Guid mediaSubtype)
        {
            this.MediaSubtype = mediaSubtype;
        }

        public Guid MediaSubtype { get; }

        /// <summary>No camera delivers frames, so every snap times out.</summary>
        public IFrameQueueBuffer SnapSingle(TimeSpan timeout)
        {
            throw new TimeoutException("No frame was delivered within " + timeout + ".");
        }
    }

    public class OverlayBitmap
    {
        /// <summary>
        /// Drawing goes to a fixed 1280 by 960 bitmap that nothing shows; in the library the
        /// overlay appears over the video.
        /// </summary>
        private readonly Bitmap bitmap = new Bitmap(1280, 960);

        public bool Enable { get; set; }

        public Color DropOutColor { get; set; }

        public bool FontTransparent { get; set; }

        public Font Font { get; set; } = SystemFonts.DefaultFont;

        public void Fill(Color color)
        {
            using (var g = Graphics.FromImage(this.bitmap))
                g.Clear(color);
        }

        public void DrawText(Color color, int x, int y, string text)
        {
            using (var g = Graphics.FromImage(this.bitmap))
            using (var brush = new SolidBrush(color))
                g.DrawString(text, this.Font, brush, x, y);
        }

        public void DrawLine(Color color, int x1, int y1, int x2, int y2)
        {
            using (var g = Graphics.FromImage(this.bitmap))
            using (var pen = new Pen(color))
                g.DrawLine(pen, x1, y1, x2, y2);
        }

        public void DrawFrameRect(Color color, int left, int top, int right, int bottom)
        {
            using (var g = Graphics.FromImage(this.bitmap))
            using (var pen = new Pen(color))
                g.DrawRectangle(pen, left, top, right - left, bottom - top);
        }

        public Graphics GetGraphics()
        {
            return Graphics.FromImage(this.bitmap);
        }

        public void ReleaseGraphics(Graphics g)
        {
            g.Dispose();
        }
    }

    public class ICImagingControl : UserControl
    {
        public class DeviceLostEventArgs : EventArgs
        {
        }

        public event EventHandler<DeviceLostEventArgs> DeviceLost;

        /// <summary>Raised when live video is about to start; never, since no camera is present.</summary>
        public event EventHandler LivePrepared;

        /// <summary>No camera is connected.</summary>
        public Device[] Devices { get; } = new Device[0];

        public string Device { get; set; } = string.Empty;

        public bool DeviceValid => false;

        public bool LiveVideoRunning { get; private set; }

        public bool LiveDisplayDefault { get; set; } = true;

        public Size LiveDisplaySize { get; set; }

        public FrameSink Sink { get; set; }

        public PathPositions OverlayBitmapPosition { get; set; } = PathPositions.Display;

        public Dictionary<PathPositions, OverlayBitmap> OverlayBitmapAtPath { get; } = new Dictionary<PathPositions, OverlayBitmap>
        {
            { PathPositions.Device, new OverlayBitmap() },
            { PathPositions.Sink, new OverlayBitmap() },
            { PathPositions.Display, new OverlayBitmap() },
        };

        public VideoFormat VideoFormatCurrent { get; } = new VideoFormat();

        /// <summary>The saved device cannot be opened, since no camera is present.</summary>
        public void LoadDeviceStateFromFile(string fileName, bool openDevice)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Device state file not found.", fileName);
            throw new InvalidOperationException("The device in " + fileName + " is not present.");
        }

        public void SaveDeviceStateToFile(string fileName)
        {
            throw new InvalidOperationException("No valid device.");
        }

        /// <summary>The dialog has no device to offer.</summary>
        public DialogResult ShowDeviceSettingsDialog(IntPtr owner)
        {
            // No dialog opens here; the library shows its device settings dialog.
            return DialogResult.Cancel;
        }

        public void LiveStart()
        {
            throw new InvalidOperationException("No valid device.");
        }

        public void LiveStop()
        {
            this.LiveVideoRunning = false;
        }

        /// <summary>
        /// Empty body; the library clears the image in the live display.
        /// </summary>
        public void DisplayImageBufferClear()
        {
        }
    }
}
