/*
 * Builds an ExperimentInfo for one measured plate. Convet copies the plate name, product ID,
 * density unit and grid size into the header. ConvertWellData then makes one WellData per column
 * and row and fills it from the plate's named per-well value lists. Each Set method finds one list
 * by the name and type pair held in a static array and writes its values into the matching wells.
 * After the values are in, series numbers are checked against reagent names and may be renumbered,
 * and group numbers are derived from series and dose, so these steps must run after the setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ModelCommon;
using ModelCommon = Welbetor.LS.PF.ModelCommon;
using Measurement = Welbetor.LS.BTS.Measurement;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
	/// <summary>
	/// CV7000 / CV8000による計測でウェルプレート名、細胞名、濃度、容量が登録されている場合のMDRFExperimentInfo への変換を行います.
	/// </summary>
	internal class CV7_8kExperimentInfoConvertor
    {
		#region --- Formerly non-Internal members ---

		/// <summary>
		/// Each array is a pair: index 0 is the name and index 1 is the type string, and a plate's
		/// WellData entry must match both to be used by the matching Set method.
		/// </summary>
		public static string[] WellData_CellName = { "Cell Name", "StringValue" };
        public static string[] WellData_SampleVolume = { "Sample Volume", "DoubleValue" };
        public static string[] WellData_ReagentName = { "Reagent Name", "StringValue" };
        public static string[] WellData_ReagentVolume = { "Reagent Volume", "DoubleValue" };
        public static string[] WellData_GraphSeriesNo = { "Graph Series No.", "IntValue" };
        public static string[] WellData_GraphNo = { "Group No.", "IntValue" };
        public static string[] WellData_DoseAmount = { "Dose Amount", "DoubleValue" };

        // Convert
        public ModelCommon.ExperimentInfo Convet(Measurement.Data.WellPlate wellPlateInfo,
            DateTime dateTime, int col, int row, string sampleName)
        {
            // Returns null, not an empty result, when there is no plate or the plate has no
            // per-well entries at all.
            if (wellPlateInfo == null || wellPlateInfo.WellData.Count == 0) return null;

            // The header name ends with the timestamp as 14 digits in yyyyMMddHHmmss form.
            // SampleName falls back to the plate name only when sampleName is null, so an empty
            // string is kept as is.
            var retInfo = new ModelCommon.ExperimentInfo()
            {
                FileInformation = new FileInformation()
                {
                    Name = "ExperimentInfo_" + dateTime.ToString("yyyyMMddHHmmss"),
                    Description = wellPlateInfo.Name,
                    Version = "1"
                },
                SourceSampleContainer = wellPlateInfo.ProductID.ToString(),
                SampleName = sampleName == null ? wellPlateInfo.Name : sampleName,
                WellDataList = new WellDataList()
                {
                    ColumnCount = col,
                    RowCount = row,
                    DensityUnit = wellPlateInfo.DensityUnit
                }
            };

            // Wells are added after the list's column and row counts have been set in the
            // initializer above.
            var wellData = ConvertWellData(wellPlateInfo, col, row);
            foreach (WellData item in wellData) retInfo.WellDataList.Add(item);

            return retInfo;
        }

        /// <summary>
        /// Returns one entry per well of the col by row grid, whether or not the plate supplies any
        /// values for that well.
        /// </summary>
        private IEnumerable<WellData> ConvertWellData(Measurement.Data.WellPlate wellPlateInfo, int col, int row)
        {
            var wellDataDic = new Dictionary<WellKey, WellData>();
            // Columns and rows are 1-based, so a 12 by 8 grid gives 96 wells. Each well starts at
            // series 1 and group 1, so wells with no series data still land in series 1.
            for (int i = 1; i <= col; i++)
            {
                for (int j = 1; j <= row; j++)
                {
                    var item = new WellData()
                    {
                        Column = i,
                        Row = j,
                        SeriesNo = 1,
                        GroupNo = 1
                    };
                    wellDataDic.Add(new WellKey(i, j), item);
                }
            }

            // Reagent names, series numbers and dose amounts must all be set before the check and
            // the group update below, because those steps read them.
            SetCellName(wellPlateInfo, wellDataDic);
            SetSampleVolume(wellPlateInfo, wellDataDic);
            SetReagentName(wellPlateInfo, wellDataDic);
            SetReagentVolume(wellPlateInfo, wellDataDic);
            SetGraphSeriesNo(wellPlateInfo, wellDataDic);
            SetDoseAmount(wellPlateInfo, wellDataDic);
            // If any series mixes reagents, series numbers are rebuilt from reagent names instead.
            // The plate's own series numbers are therefore kept only when each series holds a
            // single reagent name.
            if (!CheckSeriesNo(wellDataDic))
                ResetSeriesNo(wellDataDic);
            UpdateGroupNo(wellDataDic);

            return wellDataDic.Values;
        }

        private void SetCellName(Measurement.Data.WellPlate wellPlateInfo, Dictionary<WellKey, WellData> wellDataDic)
        {
            // Only the first entry whose name and type both match is used, and any further
            // matching entries are ignored.
            var cellNameData = wellPlateInfo.WellData.Where(
                item => item.Name == WellData_CellName[0] && item.Type == WellData_CellName[1]);

            if (cellNameData.Count() == 0) return;

            foreach (Measurement.Data.StringValue item in cellNameData.First().StringValue)
            {
                // Values without a column or row, or outside the grid built in ConvertWellData,
                // are skipped. If the same well appears twice, the later value wins.
                if (!item.Column.HasValue) continue;
                if (!item.Row.HasValue) continue;
                var key = new WellKey(item.Column.Value, item.Row.Value);
                if (!wellDataDic.ContainsKey(key)) continue;
                wellDataDic[key].CellName = item.Value;
            }
        }

        private void SetSampleVolume(Measurement.Data.WellPlate wellPlateInfo, Dictionary<WellKey, WellData> wellDataDic)
        {
            var sampleVolumeData = wellPlateInfo.WellData.Where(
                item => item.Name == WellData_SampleVolume[0] && item.Type == WellData_SampleVolume[1]);

            if (sampleVolumeData.Count() == 0) return;

            foreach (Measurement.Data.DoubleValue item in sampleVolumeData.First().DoubleValue)
            {
                if (!item.Column.HasValue) continue;
                if (!item.Row.HasValue) continue;
                var key = new WellKey(item.Column.Value, item.Row.Value);
                if (!wellDataDic.ContainsKey(key)) continue;
                wellDataDic[key].SampleVolume = item.Value;
            }
        }

        private void SetReagentName(Measurement.Data.WellPlate wellPlateInfo, Dictionary<WellKey, WellData> wellDataDic)
        {
            var reagentNameData = wellPlateInfo.WellData.Where(
                item => item.Name == WellData_ReagentName[0] && item.Type == WellData_ReagentName[1]);

            if (reagentNameData.Count() == 0) return;

            foreach (Measurement.Data.StringValue item in reagentNameData.First().StringValue)
            {
                if (!item.Column.HasValue) continue;
                if (!item.Row.HasValue) continue;
                var key = new WellKey(item.Column.Value, item.Row.Value);
                if (!wellDataDic.ContainsKey(key)) continue;
                // A null reagent name is stored as an empty string.
                wellDataDic[key].ReagentName = item.Value != null ? item.Value : "";
            }
        }

        private void SetReagentVolume(Measurement.Data.WellPlate wellPlateInfo, Dictionary<WellKey, WellData> wellDataDic)
        {
            var reagentVolumeData = wellPlateInfo.WellData.Where(
                item => item.Name == WellData_ReagentVolume[0] && item.Type == WellData_ReagentVolume[1]);

            if (reagentVolumeData.Count() == 0) return;

            foreach (Measurement.Data.DoubleValue item in reagentVolumeData.First().DoubleValue)
            {
                if (!item.Column.HasValue) continue;
                if (!item.Row.HasValue) continue;
                var key = new WellKey(item.Column.Value, item.Row.Value);
                if (!wellDataDic.ContainsKey(key)) continue;
                wellDataDic[key].ReagentVolume = item.Value;
            }
        }

        private void SetGraphSeriesNo(Measurement.Data.WellPlate wellPlateInfo, Dictionary<WellKey, WellData> wellDataDic)
        {
            var gsNoData = wellPlateInfo.WellData.Where(
                item => item.Name == WellData_GraphSeriesNo[0] && item.Type == WellData_GraphSeriesNo[1]);

            if (gsNoData.Count() == 0) return;

            foreach (Measurement.Data.IntValue item in gsNoData.First().IntValue)
            {
                if (!item.Column.HasValue) continue;
                if (!item.Row.HasValue) continue;
                var key = new WellKey(item.Column.Value, item.Row.Value);
                if (!wellDataDic.ContainsKey(key)) continue;
                wellDataDic[key].SeriesNo = item.Value;
            }
        }

        private void SetDoseAmount(Measurement.Data.WellPlate wellPlateInfo, Dictionary<WellKey, WellData> wellDataDic)
        {
            var doseAmountData = wellPlateInfo.WellData.Where(
                item => item.Name == WellData_DoseAmount[0] && item.Type == WellData_DoseAmount[1]);

            if (doseAmountData.Count() == 0) return;

            foreach (Measurement.Data.DoubleValue item in doseAmountData.First().DoubleValue)
            {
                if (!item.Column.HasValue) continue;
                if (!item.Row.HasValue) continue;
                var key = new WellKey(item.Column.Value, item.Row.Value);
                if (!wellDataDic.ContainsKey(key)) continue;
                wellDataDic[key].DoseAmount = item.Value;
            }
        }

        /// <summary>
        /// Returns false as soon as one series number is shared by wells with two or more different
        /// reagent names. The same reagent spread over several series does not fail the check.
        /// Example: series 1 holding reagents A and B returns false.
        /// </summary>
        private bool CheckSeriesNo(Dictionary<WellKey, WellData> wellDataDic)
        {
            bool ret = true;
            foreach (var item in wellDataDic.Values.GroupBy(well => well.SeriesNo))
            {
                var testStr = new HashSet<string>();
                foreach (var well in item) testStr.Add(well.ReagentName);

                if (testStr.Count > 1)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gives each distinct reagent name its own series number from 1 upward, in the order the
        /// groups are enumerated. All wells with the same reagent name end up in one series.
        /// </summary>
        private void ResetSeriesNo(Dictionary<WellKey, WellData> wellDataDic)
        {
            int graphNumber = 1;
            foreach (var item in wellDataDic.Values.GroupBy(well => well.ReagentName))
            {
                foreach (var well in item) well.SeriesNo = graphNumber;
                graphNumber++;
            }
        }

        /// <summary>
        /// Numbers groups from 1 after ordering by series and then by dose, so each distinct series
        /// and dose pair becomes one group. Example: series 1 with doses 0.1 and 1.0 and series 2
        /// with dose 0.1 give groups 1, 2 and 3.
        /// </summary>
        private void UpdateGroupNo(Dictionary<WellKey, WellData> wellDataDic)
        {
            int groupNumber = 1;
            var wellGrouping = from well in wellDataDic.Values
                               group well by new
                               {
                                   SeriesNo = well.SeriesNo,
                                   DoseAmount = well.DoseAmount
                               } into grouping
                               orderby grouping.Key.SeriesNo, grouping.Key.DoseAmount
                               select grouping;
            foreach (var item in wellGrouping)
            {
                foreach (var well in item) well.GroupNo = groupNumber;
                groupNumber++;
            }
        }
        #endregion //Formerly non-Internal members



    }
}
