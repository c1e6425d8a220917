/*
 * Lets the user pick where CV metadata output goes, then writes that choice back to a parameter
 * object. Initialize builds the display dictionary from two built-in targets, adds the source's
 * current target if it is not one of them, and selects it. UpdateSource copies only the selected
 * key back, so Initialize should run first for the selection to reflect the source.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class CVFormatSettingViewModel : ViewModelBase
    {
        Dictionary<CVMetadataOutputTarget, string> cvOutputTargetDic;

        KeyValuePair<CVMetadataOutputTarget, string> selectedCVOutputTarget;

        public Dictionary<CVMetadataOutputTarget, string> CVOutputTargetDic
        {
            get { return cvOutputTargetDic; }
            set { cvOutputTargetDic = value; RaisePropertyChanged("CVOutputTargetDic"); }
        }

        public KeyValuePair<CVMetadataOutputTarget, string> SelectedCVOutputTarget
        {
            get { return selectedCVOutputTarget; }
            set { selectedCVOutputTarget = value; RaisePropertyChanged("SelectedCVOutputTarget"); }
        }

        public void Initialize(CV8kMetadataSystemParameter source)
        {
            if (source == null)
            {
                return;
            }

            var outputTargetDic = CreateDefaultOutputTargetDic();
            // A target outside the two defaults still gets an entry, labelled with its enum name,
            // so the current value stays selectable and the Single lookup below finds it.
            if (!outputTargetDic.ContainsKey(source.OutputTarget))
            {
                outputTargetDic.Add(source.OutputTarget, source.OutputTarget.ToString());
                RaisePropertyChanged("CVOutputTargetDic");
            }
            CVOutputTargetDic = outputTargetDic;
            // Dictionary keys are unique and the source's target was ensured present, so exactly
            // one pair matches.
            SelectedCVOutputTarget = outputTargetDic.Single(item => item.Key == source.OutputTarget);
        }

        public void UpdateSource(CV8kMetadataSystemParameter source)
        {
            if (source == null)
            {
                return;
            }
            // Only the key is stored back; the display text is not.
            source.OutputTarget = SelectedCVOutputTarget.Key;
        }

        /// <summary>
        /// A new dictionary is built on every call, so adding an extra target during Initialize
        /// does not carry over to later calls.
        /// </summary>
        Dictionary<CVMetadataOutputTarget, string> CreateDefaultOutputTargetDic()
        {
            return new Dictionary<CVMetadataOutputTarget, string>()
            {
                {CVMetadataOutputTarget.Measurement, "Measurement Folder" },
                {CVMetadataOutputTarget.Image, "Image and Projection Folder" },
            };
        }
    }
}
