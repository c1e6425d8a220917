/*
 * Decides whether the shading check box is enabled from six bound values that must each read as a
 * boolean. Wrong input of any kind (null array, a count other than six, or a value whose text
 * isn't a boolean) gives false. A region of interest or a track line disables the box outright.
 * Otherwise a memory image is required, and when the collection background flag is set, shading
 * must also be enabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
    /// <summary>
    /// Convert for Shading CheckBox Enable property
    /// </summary>
    /// <remarks>This converter's values are 
    ///          0: LightImageDisplaySetter.IsEnableShading
    ///          1: IsContainsOverlayRegion
    ///          2: IsContainsROI
    ///          3: IsContainsTrackLine
    ///          4: IsMemoryImage
    ///          5: IsCollectionBG
    /// </remarks>
    public class ShadingCheckBoxEnableDisableConverter : IMultiValueConverter {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

            Boolean result = false;

            // Values are tested through ToString, so a bool and a string such as "true" or "FALSE"
            // are both accepted, because TryParse ignores case.
            if (values == null ||
                values.Count() != 6 ||
                values.Any(v => v == null || !Boolean.TryParse(v.ToString(), out Boolean parsed))) {
                return result;
            }

            // Entries that are null or not "True"/"False", for example
            // DependencyProperty.UnsetValue during binding setup, gave false above.
            Boolean isContainsROI = Boolean.Parse(values[2].ToString());
            Boolean isContainsTrackLine = Boolean.Parse(values[3].ToString());

            // ROI and track-line presence win over every other flag, so they are checked before
            // the remaining values are parsed.
            if (new List<Boolean>() { isContainsROI, isContainsTrackLine }.Any(x => x == true)) {
                return false;
            }

            Boolean isEnableShading = Boolean.Parse(values[0].ToString());
            Boolean isContainsOverlayRegion = Boolean.Parse(values[1].ToString());
            Boolean isMemory = Boolean.Parse(values[4].ToString());
            bool isCollectionBG = Boolean.Parse(values[5].ToString());
            // Example: values True, False, False, False, True, True give true; the same with index
            // 0 False give false, and with index 5 False give true again regardless of index 0.
            if(isCollectionBG)
            {
                return isEnableShading && isMemory;
            }
            else
            {
                return isMemory;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // Returns an empty array, so a two-way binding writes nothing back to its sources.
            return new object[0];
        }
    }
}
