/*
 * Shows a days/hours/minutes/seconds/milliseconds time stamp as the text of a VTK text actor.
 * Every path that changes the text goes through FillValues: it picks a formatter from a dictionary
 * keyed by the current format, sets the actor's input string, then copies the span's parts back
 * into the five properties. A property setter that sees a new value calls SetInputString, which
 * builds a span and calls FillValues again. Each formatter builds its text with a StringBuilder
 * and lowercases the result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kitware.VTK;
using System.Drawing;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class TimeStampTextActor : vtkTextActor
    {
        #region Attributes

        /// <summary>
        /// Must be a key of the formatter dictionary, because GetFinalInputString looks it up on
        /// every text update.
        /// </summary>
        private string _timeStampFormat = TimeStampFormats.DayHoursMinutes;
        /// <summary>
        /// Maps each format name to the static method that renders a span in that layout.
        /// </summary>
        private readonly Dictionary<string, Func<TimeStampTimeSpan, string>> _formatFunctionMapper = 
            new Dictionary<string, Func<TimeStampTimeSpan, string>>
            {       {TimeStampFormats.DayHoursMinutes, AddDaysHoursMinutes },
                    {TimeStampFormats.DayHoursMinutesSeconds, AddDaysHoursMinutesSeconds },
                    {TimeStampFormats.HoursMinutesSecondsMilliSeconds, AddHoursMinutesSecondsMilliSeconds },
                    {TimeStampFormats.HoursMinutesSeconds, AddHoursMinutesSeconds },
                    {TimeStampFormats.MinutesSecondsMilliSeconds, AddMinutesSecondsMilliSeconds }
            };

        #endregion

        #region Properties

        public string TimeStampFormat
        {
            get => _timeStampFormat;
            set
            {
                // Changing the format re-renders the current values at once, and setting the same
                // format again does nothing.
                if (!_timeStampFormat.Equals(value))
                {
                    _timeStampFormat = value;
                    SetInputString(Days, Hours, Minutes, Seconds, MilliSeconds);
                }
            }
        }

        private FontStyle fontStyle;

        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; }
        }

        private int _hours;

        public int Hours
        {
            get { return _hours; }
            // The field is stored before SetInputString runs. The nested UpdateProperties then
            // assigns the same value, so the setter's inequality check stops any further
            // recursion.
            set { if (_hours != value) { _hours = value; SetInputString(Days, value, Minutes, Seconds, MilliSeconds); } }
        }

        private int _minutes;

        public int Minutes
        {
            get { return _minutes; }
            set { if (_minutes != value) { _minutes = value; SetInputString(Days, Hours, value, Seconds, MilliSeconds); } }
        }
        private int _seconds;

        public int Seconds
        {
            get { return _seconds; }
            set { if (_seconds != value) { _seconds = value; SetInputString(Days, Hours, Minutes, value, MilliSeconds); } }
        }

        private int _days;

        public int Days
        {
            get { return _days; }
            set { if (value != _days) { _days = value; SetInputString(value, Hours, Minutes, Seconds, MilliSeconds); } }
        }
        private int _milliSeconds;

        public int MilliSeconds
        {
            get { return _milliSeconds; }
            set { if (value != _milliSeconds) { _milliSeconds = value; SetInputString(Days, Hours, Minutes, Seconds, value); } }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A new span can fire nested calls. If days changes, the Days setter re-renders with the
        /// new days and the old hours. Each later changed part re-renders again, so the last nested
        /// call shows all the new values.
        /// </summary>
        public void FillValues(TimeStampTimeSpan timeSpan)
        {
            string text = GetFinalInputString(timeSpan);

            SetInput(text);
            UpdateProperties(timeSpan);

            // Marks the VTK object as modified so the renderer picks up the new text.
            this.Modified();
        }

        /// <summary>
        /// Assigns in order from days to milliseconds. Each differing value triggers a re-render
        /// through its setter.
        /// </summary>
        private void UpdateProperties(TimeStampTimeSpan timeSpan)
        {
            Days = timeSpan.Days;
            Hours = timeSpan.Hours;
            Minutes = timeSpan.Minutes;
            Seconds = timeSpan.Seconds;
            MilliSeconds = timeSpan.MilliSeconds;
        }

        /// <summary>
        /// Each assignment already renders once through its setter. The last call renders once more
        /// even when every argument is zero, so the text is set whatever the input.
        /// </summary>
        public TimeStampTextActor(int days, int hours, int minutes, int seconds, int milliSeconds)
        {
            Days = days;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            MilliSeconds = milliSeconds;

            SetInputString(Days, Hours, Minutes, Seconds, MilliSeconds);
        }

        /// <summary>
        /// Builds a span from the five arguments. Callers pass the fresh value in place of the
        /// property they are updating.
        /// </summary>
        private void SetInputString(int days, int hours, int minutes, int seconds, int milliSeconds)
        {
            TimeStampTimeSpan timeSpan = new TimeStampTimeSpan()
            {
                Days = days,
                Hours = hours,
                Minutes = minutes,
                Seconds = seconds,
                MilliSeconds = milliSeconds
            };

            FillValues(timeSpan);
        }

        #region Methods
        private static string AddMinutesSecondsMilliSeconds(TimeStampTimeSpan ts)
        {
            StringBuilder timeStamp = new StringBuilder();
            // For 3, 4 and 5 this gives "3 m 4 s 5 ms".
            timeStamp.Append(ts.Minutes).Append(" M ")
                .Append(ts.Seconds).Append(" S ")
                .Append(ts.MilliSeconds).Append(" MS");
            return timeStamp.ToString().ToLower();
        }

        private static string AddHoursMinutesSeconds(TimeStampTimeSpan ts)
        {
            return AppendHoursMinutesSeconds(ts).ToString().ToLower();
        }

        private static string AddHoursMinutesSecondsMilliSeconds(TimeStampTimeSpan ts)
        {
            // For 2, 3, 4 and 5 this gives "2 h 3 m 4 s 5 ms". The trailing space from
            // AppendHoursMinutesSeconds separates the milliseconds.
            return AppendHoursMinutesSeconds(ts)
                    .Append(ts.MilliSeconds).Append(" MS").ToString().ToLower();
        }

        private static string AddDaysHoursMinutesSeconds(TimeStampTimeSpan ts)
        {
            return AppendDaysHoursMinutesSeconds(ts).ToString().ToLower();
        }

        private static StringBuilder AppendHoursMinutesSeconds(TimeStampTimeSpan ts)
        {
            StringBuilder timeStamp = new StringBuilder();
            timeStamp.Append(ts.Hours).Append(" H ")
                .Append(ts.Minutes).Append(" M ")
                .Append(ts.Seconds).Append(" S ");
            return timeStamp;
        }

        private static StringBuilder AppendDaysHoursMinutesSeconds(TimeStampTimeSpan ts)
        {
            // For 1, 2, 3 and 4 this gives "1 d 2 h  3 m 4 s", with two spaces after the hours.
            return AppendDaysHoursMinutes(ts).Append(ts.Seconds).Append(" S");
        }

        private static string AddDaysHoursMinutes(TimeStampTimeSpan ts)
        {
            return AppendDaysHoursMinutes(ts).ToString().ToLower();
        }

        private static StringBuilder AppendDaysHoursMinutes(TimeStampTimeSpan ts)
        {
            StringBuilder timeStamp = new StringBuilder();
            // The extra space after " H " produces the two spaces that follow the hours in every
            // day-based format.
            timeStamp.Append(ts.Days).Append(" D ")
               .Append(ts.Hours).Append(" H ").Append(" ")
               .Append(ts.Minutes).Append(" M ");
            return timeStamp;
        }


        private string GetFinalInputString(TimeStampTimeSpan ts)
        {
            // A format that is not a dictionary key makes the indexer throw KeyNotFoundException,
            // and a null format throws ArgumentNullException.
            return _formatFunctionMapper[TimeStampFormat].Invoke(ts);
        }


        #endregion
        #endregion
    }

    /// <summary>
    /// Plain value holder with no range checks or normalisation, so a value such as 90 minutes is
    /// rendered as given.
    /// </summary>
    public struct TimeStampTimeSpan
    {
        public int Days { get; set; }

        public int Hours { get; set; }

        public int Minutes { get; set; }

        public int Seconds { get; set; }

        public int MilliSeconds { get; set; }
    }
}
