/*
 * Declares two callback types that receive an ObjectData by ref, so a handler may replace the
 * caller's variable. One returns a bool and string pair; the other builds note text from two
 * columns.
 */
using System;
using GalaSoft.MvvmLight;

using Infragistics.Windows.DataVisualization.Primitives;
using Infragistics.Controls.Charts;

using Welbetor.LS.ICM.Analysis.DBManager;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Controls
{
    public delegate Tuple<bool, String> AddTargetDelegate(ref ObjectData objectData, String centerXKey, String centerYKey, String centerZKey, decimal zOffset, String note, Boolean isWellCenter);
    public delegate String CreateNoteTextDelegate(ref ObjectData objectData, ColumnInfo xColumn, ColumnInfo yColumn);
}
