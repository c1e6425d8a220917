/*
 * Holds one channel setting's time-registration target for display, turns it into a short label,
 * and carries border and font values for the view. Initialize copies the setting's TTarget, or
 * null when no setting is given. The TimeRegistration setter also announces TimeRegistrationStr so
 * the bound label refreshes.
 */
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// <para>TimeRegistrationViewModel</para>
    /// <para>ViewModel in TimeRegistrationView</para>
    /// </summary>
    public class TimeRegistrationViewModel : ViewModelBase
    {

        #region Properties
        private TTargetEnum? timeRegistration;

        /// <summary>
        /// <para>TimeRegistration</para>
        /// <para>Get the value of TimeRegistration</para>
        /// </summary>
        public TTargetEnum? TimeRegistration
        {
            get { return timeRegistration; }
            set { timeRegistration = value; RaisePropertyChanged("TimeRegistration"); RaisePropertyChanged("TimeRegistrationStr"); }
        }

        /// <summary>
        /// Null when no target is set, "None" for TTargetEnum.None, and "T-Reg." for any other
        /// value.
        /// </summary>
        public string TimeRegistrationStr
        {
            get
            {
                if (!TimeRegistration.HasValue) return null;
                else if (TimeRegistration.Value != TTargetEnum.None) return "T-Reg.";
                else return "None";
            }
        }

        #region BorderBrush Property

        /// <summary>
        /// The border defaults to light gray and the font size to 12 until a caller sets other
        /// values.
        /// </summary>
        private Brush borderBrush = Brushes.LightGray;

        /// <summary>
        ///  <para>BorderBrush</para>
        /// <para>Get or set the value of BorderBrush</para>
        /// </summary>
        public Brush BorderBrush
        {
            get { return borderBrush; }
            set { borderBrush = value; RaisePropertyChanged("BorderBrush"); }
        }

        #endregion

        #region FontSize property 4

        private int fontSize = 12;

        /// <summary>
        /// <para>FontSize</para>
        /// <para>Get or set the value of FontSize</para>
        /// </summary>
        public int FontSize
        {
            get => fontSize;
            set { fontSize = value; RaisePropertyChanged("FontSize"); }
        }
        #endregion
        #endregion

        #region Methods

        public void Initialize(ChannelSetting setting)
        {
            // The cast to the nullable type gives both branches of the conditional one shared
            // type, so a null setting clears the label.
            TimeRegistration = setting == null ? (TTargetEnum?)null : setting.TTarget;
        }

        #endregion
    }
}
