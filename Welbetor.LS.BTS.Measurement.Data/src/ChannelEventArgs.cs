/*
 * Event argument classes that pair a measurement setting with the details of a channel change:
 * channels added and removed, channel numbers before and after, or one changed channel. Each class
 * stores the references it receives as given.
 */
using System;

namespace Welbetor.LS.BTS.Measurement.Data
{
    #region ChannelListChangeEventArgs

    /// <summary>
    /// Arguments for a change to a channel list. The arrays are kept by reference, so a handler
    /// sees any later change made to them.
    /// </summary>
    public class ChannelListChangeEventArgs : EventArgs
    {
        MeasurementSetting _MeasurementSetting;
        Channel[] _Addition;
        Channel[] _Deletion;
        bool _Cancel;

        public ChannelListChangeEventArgs(MeasurementSetting mes, Channel[] addition, Channel[] deletion)
        {
            _MeasurementSetting = mes;
            _Addition = addition;
            _Deletion = deletion;
        }

        public MeasurementSetting MeasurementSetting { get { return _MeasurementSetting; } }
        public Channel[] Addition { get { return _Addition; } }
        public Channel[] Deletion { get { return _Deletion; } }

        /// <summary>
        /// Starts false. Handlers may set it; these args only carry the flag.
        /// </summary>
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
    }

    #endregion

    #region ChannelNumberChangedEventArgs

    /// <summary>
    /// Old and new channel numbers have setters, so a handler can replace either array.
    /// </summary>
    public class ChannelNumberChangedEventArgs : EventArgs
    {
        MeasurementSetting _MeasurementSetting;
        int[] _OldCh;
        int[] _NewCh;

        public ChannelNumberChangedEventArgs(MeasurementSetting mes, int[] oldCh, int[] newCh)
        {
            _MeasurementSetting = mes;
            _OldCh = oldCh;
            _NewCh = newCh;
        }

        public MeasurementSetting MeasurementSetting { get { return _MeasurementSetting; } }
        public int[] OldCh { get { return _OldCh; } set { _OldCh = value; } }
        public int[] NewCh { get { return _NewCh; } set { _NewCh = value; } }
    }

    #endregion

    #region ChannelChangedEventArgs

    public class ChannelChangedEventArgs : EventArgs
    {
        MeasurementSetting _MeasurementSetting;
        Channel _Channel;

        public ChannelChangedEventArgs(MeasurementSetting mes, Channel channel)
        {
            _MeasurementSetting = mes;
            _Channel = channel;
        }

        public MeasurementSetting MeasurementSetting { get { return _MeasurementSetting; } }
        public Channel Channel { get { return _Channel; } set { _Channel = value; } }
    }

    #endregion
}
