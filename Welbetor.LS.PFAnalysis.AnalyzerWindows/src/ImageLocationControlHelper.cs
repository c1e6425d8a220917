/*
 * Builds the selectable wells and per-well field ranges that an analysis range setting allows. In
 * the view model, the field map is built first by UpdateCanSelectFieldEachWell, either as full
 * ranges or as ranges with ignored fields. UpdateCanSelectWell then reads that map and appends
 * each well that both the well setting and its field range allow. The map and list are passed by
 * ref and filled in place.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.ImageLocationControl;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public static class ImageLocationControlHelper
    {
        /// <summary>
        /// Update Can Select Wells ( Analysis Range )
        /// </summary>
        public static void UpdateCanSelectWell(AnalysisWells setting,
            System.Tuple<SampleContainer, List<MeasurementWell>> containerInfo,
            Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexItemDic,
            ref List<MeasurementWell> canSelecteMeasurementWell)
        {
            // Wells are appended in ascending WellID order.
            var list = containerInfo.Item2.OrderBy(item => item.WellID);

            // Setting entries are keyed by Number, so numbers must be unique, since Dictionary.Add
            // throws on a duplicate key.
            Dictionary<int, AnalysisWell> wellSet = new Dictionary<int, AnalysisWell>();
            foreach (var well in setting.ToList())
            {
                wellSet.Add(well.Number, well);
            }

            // Well Setting Check
            foreach (var item in list)
            {
                // A well with no setting entry, or one whose IsAnalysis is false, is never
                // selectable.
                bool wellSetting = wellSet.ContainsKey(item.WellID) && wellSet[item.WellID].IsAnalysis;
                // Field Setting Check
                bool fieldSetting = (!fieldIndexItemDic.ContainsKey(item)
                    || fieldIndexItemDic.ContainsKey(item) && (fieldIndexItemDic[item].RangeItem.IsFullRange || fieldIndexItemDic[item].RangeItem.ValueList.Count > 0));

                // A well passes the field check when the map has no entry for it, or its range is
                // full or has values. For example, an entry that is not full and has an empty
                // ValueList excludes the well. The list is only appended to, never cleared here.
                if (wellSetting && fieldSetting)
                    canSelecteMeasurementWell.Add(item);
            }
        }


        /// <summary>
        /// Update Field Index from Each Well ( Measurement Well and FieldLocationRangeItem ) ( Analysis Range )
        /// </summary>
        public static void UpdateCanSelectFieldEachWell(AnalysisFields setting,
            System.Tuple<SampleContainer, List<MeasurementWell>> containerInfo,
            ref Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexItemDic)
        {
            // The map is emptied first so each call rebuilds it, because the select-mode helper
            // adds keys without clearing.
            fieldIndexItemDic.Clear();

            if (setting.FieldTarget == Welbetor.LS.PFAnalysis.Model.FieldTargetType.All)
            {
                foreach (var item in containerInfo.Item2)
                {
                    FieldLocationRangeItem fieldRangeItem = new FieldLocationRangeItem();
                    // In All mode, each well gets every field from 1 to its own FieldCount.
                    fieldRangeItem.RangeItem.InitFullRange(1, item.FieldCount);
                    fieldIndexItemDic.Add(item, fieldRangeItem);
                }
            }
            else
            {
                UpdateCanSelectFieldEachWell_SelectMode(setting, containerInfo, ref fieldIndexItemDic);
            }
        }

        /// <summary>
        /// Update Field Index from Each Well ( Measurement Well and RangeItem ) ( Select Mode )
        /// </summary>
        public static void UpdateCanSelectFieldEachWell_SelectMode(AnalysisFields setting,
            System.Tuple<SampleContainer, List<MeasurementWell>> containerInfo,
            ref Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexItemDic)
        {
            foreach (var item in containerInfo.Item2)
            {
                FieldLocationRangeItem fieldRangeItem = new FieldLocationRangeItem();

                foreach (var sameField in setting.SameIgnoreFields)
                {
                    // Fields ignored for every well are copied into each well's ignore list first.
                    fieldRangeItem.IgnoreList.Add(sameField);
                }
                fieldIndexItemDic.Add(item, fieldRangeItem);
            }

            foreach (var ignoreField in setting.GroupBy(ignore => new { ignore.Column, ignore.Row }))
            {
                // Per-well ignore entries are grouped by column and row and matched to the well at
                // that position; a group with no matching well is skipped.
                var item = fieldIndexItemDic.Keys.SingleOrDefault(item2 => item2.Well.Column == ignoreField.Key.Column && item2.Well.Row == ignoreField.Key.Row);
                if (item != null)
                {
                    foreach (var ignore in ignoreField)
                    {
                        fieldIndexItemDic[item].IgnoreList.Add(ignore.Number);
                    }
                }
            }

            foreach (var item in fieldIndexItemDic)
            {
                // For example, a well with FieldCount 9, a shared ignore of 1 and a per-well
                // ignore of 5 gets a range over 1..9 with 1 and 5 ignored.
                item.Value.RangeItem.InitIgnoreSelection(1, item.Key.FieldCount, item.Value.IgnoreList);
            }
        }
    }
}
