/*
 * Lets the user tune tip-rack and buffer detection settings on the tip-rack camera, then save them
 * or throw them away. All settings live in one DetectionParameters object that is loaded at
 * construction. Every bound property reads and writes that object directly, so edits change it at
 * once. They show on the camera only when a preview command runs. Save writes the object to XML,
 * cancel reloads it, and both redraw the overlay and then ask the view to close through the
 * messenger. The grid, cover and template commands grab a camera frame after a one-second wait.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using Welbetor.LS.ICM.Models.ModelData.Schema;

using System.Windows;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Analysis;
using TipImageAnalyzer = Welbetor.LS.ICM.Analysis.TipImageAnalyzer;
using System.Threading;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
  public class AdjustOverlayViewModel : ViewModelBase
  {
    #region private member
    /// <summary>
    /// The one parameter object that every property, preview, save and template message works on;
    /// cancel replaces the whole instance with a reloaded copy.
    /// </summary>
    private DetectionParameters detectionParameter;    
    /// <summary>
    /// Reused for every detect preview; PreviewDetectPosition calls SetParameter before each
    /// analysis, so it always sees the current edits.
    /// </summary>
    private TipImageAnalyzer.TipDetectorReference detector;

    /// <summary>
    /// Each command is built on the first get and cached in its field, so bindings keep getting the
    /// same instance.
    /// </summary>
    private RelayCommand setParameterCommand, cancelCommand;
    private RelayCommand previewOverlayCommand;
    private RelayCommand previewGridCommand;
    private RelayCommand previewCoverCommand;
    private RelayCommand createCoverTemplateCommand;

    /// <summary>
    /// Gives access to the tip-rack camera and the LED utility; every camera action here checks
    /// TipRackCamera.DeviceValid first and does nothing if it is false.
    /// </summary>
    private IHandlingDeviceManageable handlingDevice;
    #endregion

    #region constructor
    /// <summary>
    /// constructor
    /// </summary>
    public AdjustOverlayViewModel(IHandlingDeviceManageable handlingDevice)
    {
      // The dialog starts from what LoadOrDefault returns, which is the same call cancel uses, so
      // cancel returns to this starting state.
      this.detectionParameter = DetectionParameters.LoadOrDefault();
      this.handlingDevice = handlingDevice;
      this.detector = new TipImageAnalyzer.TipDetectorReference();
    }
    #endregion

    /// <summary>
    /// The eight corner properties write straight into TipRackPosition with no range or shape check
    /// here; the overlay changes only when PreviewOverlay next runs.
    /// </summary>
    public int TopLeftX
    {
      get => detectionParameter.TipRackPosition.TopLeftX;
      set
      {
        detectionParameter.TipRackPosition.TopLeftX = value;
        RaisePropertyChanged();
      }
    }

    public int TopLeftY
    {
      get => detectionParameter.TipRackPosition.TopLeftY;
      set
      {
        detectionParameter.TipRackPosition.TopLeftY = value;
        RaisePropertyChanged();
      }
    }
    public int BottomLeftX
    {
      get => detectionParameter.TipRackPosition.BottomLeftX;
      set
      {
        detectionParameter.TipRackPosition.BottomLeftX = value;
        RaisePropertyChanged();
      }
    }

    public int BottomLeftY
    {
      get => detectionParameter.TipRackPosition.BottomLeftY;
      set
      {
        detectionParameter.TipRackPosition.BottomLeftY = value;
        RaisePropertyChanged();
      }
    }

    public int BottomRightX
    {
      get => detectionParameter.TipRackPosition.BottomRightX;
      set
      {
        detectionParameter.TipRackPosition.BottomRightX = value;
        RaisePropertyChanged();
      }
    }

    public int BottomRightY
    {
      get => detectionParameter.TipRackPosition.BottomRightY;
      set
      {
        detectionParameter.TipRackPosition.BottomRightY = value;
        RaisePropertyChanged();
      }
    }

    public int TopRightX
    {
      get => detectionParameter.TipRackPosition.TopRightX;
      set
      {
        detectionParameter.TipRackPosition.TopRightX = value;
        RaisePropertyChanged();
      }
    }

    public int TopRightY
    {
      get => detectionParameter.TipRackPosition.TopRightY;
      set
      {
        detectionParameter.TipRackPosition.TopRightY = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// The cover position and the thresholds are stored as entered; they reach the camera through
    /// UpdateOverlay and the detector through SetParameter.
    /// </summary>
    public int CoverX
    {
      get => detectionParameter.TipRackCoverX;
      set
      {
        detectionParameter.TipRackCoverX = value;
        RaisePropertyChanged();
      }
    }
    public int CoverY
    {
      get => detectionParameter.TipRackCoverY;
      set
      {
        detectionParameter.TipRackCoverY = value;
        RaisePropertyChanged();
      }
    }
    public int ThresholdTR
    {
      get => detectionParameter.ThresholdTR;
      set
      {
        detectionParameter.ThresholdTR = value;
        RaisePropertyChanged();
      }
    }
    public int ThresholdTRCover
    {
      get => detectionParameter.ThresholdTRCover;
      set
      {
        detectionParameter.ThresholdTRCover = value;
        RaisePropertyChanged();
      }
    }
    /// <summary>
    /// The row and column offsets and steps are plain pass-throughs like the rest; nothing here
    /// checks that the steps are positive.
    /// </summary>
    public int RowOffset
    {
      get => detectionParameter.RowOffset;
      set
      {
        detectionParameter.RowOffset = value;
        RaisePropertyChanged();
      }
    }

    public int RowStep
    {
      get => detectionParameter.RowStep;
      set
      {
        detectionParameter.RowStep = value;
        RaisePropertyChanged();
      }
    }
    public int ColumnOffset
    {
      get => detectionParameter.ColumnOffset;
      set
      {
        detectionParameter.ColumnOffset = value;
        RaisePropertyChanged();
      }
    }
    public int ColumnStep
    {
      get => detectionParameter.ColumnStep;
      set
      {
        detectionParameter.ColumnStep = value;
        RaisePropertyChanged();
      }
    }
    /// <summary>
    /// Buffer A and buffer B map Left, Top, Width and Height onto X, Y, Width and Height of their
    /// position objects.
    /// </summary>
    public int LeftA
    {
      get => detectionParameter.BufferAPosition.X;
      set
      {
        detectionParameter.BufferAPosition.X = value;
        RaisePropertyChanged();
      }
    }
    public int TopA
    {
      get => detectionParameter.BufferAPosition.Y;
      set
      {
        detectionParameter.BufferAPosition.Y = value;
        RaisePropertyChanged();
      }
    }
    public int WidthA
    {
      get => detectionParameter.BufferAPosition.Width;
      set
      {
        detectionParameter.BufferAPosition.Width = value;
        RaisePropertyChanged();
      }
    }

    public int HeightA
    {
      get => detectionParameter.BufferAPosition.Height;
      set
      {
        detectionParameter.BufferAPosition.Height = value;
        RaisePropertyChanged();
      }
    }

    public int LeftB
    {
      get => detectionParameter.BufferBPosition.X;
      set
      {
        detectionParameter.BufferBPosition.X = value;
        RaisePropertyChanged();
      }
    }

    public int TopB
    {
      get => detectionParameter.BufferBPosition.Y;
      set
      {
        detectionParameter.BufferBPosition.Y = value;
        RaisePropertyChanged();
      }
    }

    public int WidthB
    {
      get => detectionParameter.BufferBPosition.Width;
      set
      {
        detectionParameter.BufferBPosition.Width = value;
        RaisePropertyChanged();
      }
    }

    public int HeightB
    {
      get => detectionParameter.BufferBPosition.Height;
      set
      {
        detectionParameter.BufferBPosition.Height = value;
        RaisePropertyChanged();
      }
    }
    public int ThresholdBuffer
    {
      get => detectionParameter.ThresholdBuffer;
      set
      {
        detectionParameter.ThresholdBuffer = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// Unlike the other thresholds this one is a double, so its binding must allow fractional
    /// input.
    /// </summary>
    public double ThresholdBufferCover
    {
      get => detectionParameter.ThresholdBufferCover;
      set
      {
        detectionParameter.ThresholdBufferCover = value;
        RaisePropertyChanged();
      }
    }

    #region public command
    public RelayCommand SetParameterCommand
    {
      // The order matters: the XML is saved first, the overlay is redrawn so the camera shows the
      // saved values, and only then is Close sent on AdjustOverlayToken.Close, which reaches only
      // recipients registered with that token.
      get => setParameterCommand ?? (setParameterCommand = new RelayCommand(() =>
       {
       // XMLへパラメータ保存
       this.detectionParameter.SaveParamsToXml();
       PreviewOverlay();
       MessengerInstance.Send(new NotificationMessage(string.Empty), AdjustOverlayToken.Close);
     },
          () => { return true; }
      ));
    }

    public RelayCommand CancelCommand
    {
      // The field is swapped for a freshly loaded object and the overlay is redrawn, so the camera
      // stops showing the discarded edits before the view closes.
      get => cancelCommand ?? (cancelCommand = new RelayCommand(() =>
       {
        // 終了時にXMLからパラメータを戻す
        detectionParameter = DetectionParameters.LoadOrDefault();
        PreviewOverlay();
        MessengerInstance.Send(new NotificationMessage(string.Empty), AdjustOverlayToken.Close);
      },
          () => { return true; }
      ));
    }

    public RelayCommand PreviewOverlayCommand
    {
      // The can-execute check reads DeviceValid each time WPF asks, so the preview buttons turn
      // off while the camera is invalid.
      get => previewOverlayCommand ?? (previewOverlayCommand = new RelayCommand(
          () =>
          {
            PreviewOverlay();
          },
          () => { return handlingDevice.TipRackCamera.DeviceValid; }
      ));
    }

    public RelayCommand PreviewGridCommand
    {
      get => previewGridCommand ?? (previewGridCommand = new RelayCommand(
        () =>
        {
          PreviewDetectPosition(TipImageAnalyzer.ShowedKind.Grids);
        },
        () => { return handlingDevice.TipRackCamera.DeviceValid; }
      ));
    }

    public RelayCommand PreviewCoverCommand
    {
      get => previewCoverCommand ?? (previewCoverCommand = new RelayCommand(
        () =>
        {
          PreviewDetectPosition(TipImageAnalyzer.ShowedKind.Cover);
        },
        () => { return handlingDevice.TipRackCamera.DeviceValid; }
      ));
    }

    public RelayCommand CreateCoverTemplateCommand
    {
      // This command is always enabled, but CreateCoverTemplate returns quietly when the camera is
      // not valid.
      get => createCoverTemplateCommand ?? (createCoverTemplateCommand = new RelayCommand(
        () =>
        {
          CreateCoverTemplate();
        },
        () => { return true; }
      ));
    }

    /// <summary>
    /// Live view is stopped before UpdateOverlay, so the overlay is changed while the stream is
    /// stopped. The LED is then switched on at intensity 5 and live view restarts; with a running
    /// stream this restarts it.
    /// </summary>
    private void PreviewOverlay()
    {
      if (!handlingDevice.TipRackCamera.DeviceValid) return;

      if (handlingDevice.TipRackCamera.IsLiveRunning)
      {
        handlingDevice.TipRackCamera.StopLive();
      }
      handlingDevice.TipRackCamera.UpdateOverlay(this.detectionParameter);
      // LED点灯 プラットフォームLED点灯
      handlingDevice.Utility.SetLED(OnOff.ON);
      handlingDevice.Utility.SetLEDIntensity(5);
      handlingDevice.TipRackCamera.StartLive();
      
    }

    /// <summary>
    /// Live view is started only if it is not already running, so an overlay already on screen is
    /// left alone. After the one-second wait the current parameters are handed to the detector and
    /// a frame is taken; if GetImage returns null, no analysis happens.
    /// </summary>
    private void PreviewDetectPosition(TipImageAnalyzer.ShowedKind showedKind)
    {
      if (!handlingDevice.TipRackCamera.DeviceValid) return;

      if (!handlingDevice.TipRackCamera.IsLiveRunning)
      {
        handlingDevice.Utility.SetLED(OnOff.ON);
        handlingDevice.Utility.SetLEDIntensity(5);
        handlingDevice.TipRackCamera.StartLive();
      }
      //露光確定後画像取得
      Thread.Sleep(1000);

      detector.SetParameter(detectionParameter);
      var recentImage = handlingDevice.TipRackCamera.GetImage(false);
      if (recentImage != null)
      {
        // The detector takes an icon handle made from the frame rather than the image object.
        var icon = recentImage.GetHicon();
        detector.AnalyzeTipImage(icon, showedKind, 5, 10);
      }
    }

    /// <summary>
    /// This uses the same start-and-settle steps as the detect preview, then sends the frame and
    /// the current parameter object on CreateTemplateToken.Show. If no frame is returned, nothing
    /// is sent.
    /// </summary>
    private void CreateCoverTemplate()
    {
      if (!handlingDevice.TipRackCamera.DeviceValid) return;

      if (!handlingDevice.TipRackCamera.IsLiveRunning)
      {
        handlingDevice.Utility.SetLED(OnOff.ON);
        handlingDevice.Utility.SetLEDIntensity(5);
        handlingDevice.TipRackCamera.StartLive();
      }
      //露光確定後画像取得
      Thread.Sleep(1000);
      var recentImage = handlingDevice.TipRackCamera.GetImage(false);
      if (recentImage != null)
      {
        MessengerInstance.Send(new CreateTemplateMessage(recentImage, this.detectionParameter), CreateTemplateToken.Show);
      }
    }
    #endregion
  }
}
