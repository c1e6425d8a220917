using GalaSoft.MvvmLight;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Class to handle View model for AutoPlay
    /// </summary>
    /// <seealso cref="GalaSoft.MvvmLight.ViewModelBase" />
    public class AutoPlayViewModel3D : ViewModelBase
    {
        /// <summary>
        /// auto play speed parameter used to toggle speed in auto play mode
        /// </summary>
        private int autoPlaySpeed = 1;
        
        /// <summary>
        /// indicates whether stop request is being made or not
        /// </summary>
        private bool isStopRequested;

        /// <summary>
        /// indicates whether is to reset the status of buttons
        /// </summary>
        private bool resetStatus;

        /// <summary>
        /// indicates whether is to start the auto play 3D
        /// </summary>
        private bool _isStartAutoPlay;

        /// <summary>
        /// indicates whether is to stop the auto play 3D
        /// </summary>
        private bool _isStopAutoPlay;

        /// <summary>
        /// indicates whether is to reset the auto play 3D
        /// </summary>
        private bool _isResetAutoPlay;

        /// <summary>
        /// indicates whether is to change the autoPlay speed
        /// </summary>
        private bool _isChangeSpeed;

        /// <summary>
        /// angle to be rotated per step in auto play
        /// </summary>
        private int angle;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoPlayViewModel3D"/> class.
        /// </summary>
        public AutoPlayViewModel3D()
        {
            // Registration uses the default messenger, so this instance receives these messages
            // until it is unregistered.
            MessengerInstance.Register<LayoutChangedInImage3D>(this, this.OnLayoutChanged);
            MessengerInstance.Register<ResetToDefault>(this, OnResetTutorial);
            MessengerInstance.Register<RequestToStopAutoPlay>(this, OnRequestToStopAutoPlay);
        }

        /// <summary>
        /// Called when [request to stop auto play].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnRequestToStopAutoPlay(RequestToStopAutoPlay obj)
        {
            IsStopRequested = obj.Value;
        }

        /// <summary>
        /// Property to get or set IsStopRequested
        /// </summary>
        public bool IsStopRequested
        {
            get
            {
                return isStopRequested;
            }
            set
            {
                // The guard skips the notification when the value is unchanged, so repeated stop
                // messages with the same value raise nothing.
                if (value != isStopRequested)
                {
                    isStopRequested = value;
                    RaisePropertyChanged(() => IsStopRequested);
                }
            }
        }

        /// <summary>
        /// Property to get or set ResetStatus
        /// </summary>
        public bool ResetStatus
        {
            get
            {
                return resetStatus;
            }
            set
            {
                // ResetStatus raises a notification on every set, even when the value is
                // unchanged, so bindings see each reset.
                resetStatus = value;
                RaisePropertyChanged(() => ResetStatus);
            }
        }
        
        /// <summary>
        /// Called when [reset tutorial].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnResetTutorial(ResetToDefault obj)
        {
            ResetStatus = true;
        }

        /// <summary>
        /// updating the layout index for 3d view
        /// </summary>
        /// <param name="obj">changed 3d layout index</param>
        private void OnLayoutChanged(LayoutChangedInImage3D obj)
        {
            // Negative indexes and layout 2 leave the speed unchanged; any other layout drops it
            // back to the slowest speed.
            if (obj.LayoutIndex >= 0 && obj.LayoutIndex != 2)
            {
                AutoPlaySpeed = 1;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is start auto play.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is start auto play; otherwise, <c>false</c>.
        /// </value>
        public bool IsStartAutoPlay
        {
            get { return _isStartAutoPlay; }
            set
            {
                _isStartAutoPlay = value;
                RaisePropertyChanged(() => IsStartAutoPlay);
                // The message is sent on every set, including repeated identical values.
                MessengerInstance.Send(new IsStartAutoPlayChanged { Value = value });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is stop auto play.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is stop auto play; otherwise, <c>false</c>.
        /// </value>
        public bool IsStopAutoPlay
        {
            get { return _isStopAutoPlay; }
            set
            {
                _isStopAutoPlay = value;
                RaisePropertyChanged(() => IsStopAutoPlay);
                MessengerInstance.Send(new IsStopAutoPlayChanged { Value = value });
                // Setting stop always sets start to the opposite value, so a stop of true also
                // sends a start-changed message with false.
                IsStartAutoPlay = !value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reset auto play.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is reset auto play; otherwise, <c>false</c>.
        /// </value>
        public bool IsResetAutoPlay
        {
            get { return _isResetAutoPlay; }
            set
            {
                _isResetAutoPlay = value;
                RaisePropertyChanged(() => IsResetAutoPlay);
                MessengerInstance.Send(new IsResetAutoPlayChanged { Value = value });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is change speed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is change speed; otherwise, <c>false</c>.
        /// </value>
        public bool IsChangeSpeed
        {
            get { return _isChangeSpeed; }
            set
            {
                // Whatever value is assigned, each set advances the speed by one step.
                _isChangeSpeed = value;
                RaisePropertyChanged(() => IsChangeSpeed);
                // The speed cycles 1, 2, 3, 4, then back to 1; for example 4 becomes 5, which
                // wraps to 1.
                autoPlaySpeed = autoPlaySpeed + 1;
                if (autoPlaySpeed > 4)
                {
                    autoPlaySpeed = 1;
                }
                // Assigning through the property raises the notification and sends IsSpeedChanged
                // with the new speed.
                AutoPlaySpeed = autoPlaySpeed;
            }
        }

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        /// <value>
        /// The angle.
        /// </value>
        public int Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;
                RaisePropertyChanged(() => Angle);
                // The int angle is sent in a message whose Value is a double; the conversion is
                // implicit.
                MessengerInstance.Send(new IsAngleChanged() { Value = value });
            }
        }

        /// <summary>
        /// Gets or sets the speed of the auto play.
        /// <para>Value will be in range from 1 to 4 where 1 is the lowest</para>
        /// </summary>
        /// <value>
        /// The speed of the auto play.
        /// </value>
        public int AutoPlaySpeed
        {
            get
            {
                return autoPlaySpeed;
            }
            set
            {
                autoPlaySpeed = value;
                RaisePropertyChanged(() => AutoPlaySpeed);
                // The setter does not clamp, so a value written here directly can fall outside 1
                // to 4.
                MessengerInstance.Send(new IsSpeedChanged { Value = AutoPlaySpeed });
            }
        }
    }
}
