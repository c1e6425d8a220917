/*
 * Keeps one shared record of which licensed options are active. CheckActivation runs an activation
 * command against the shared activation path, and its completion callback copies the returned
 * feature flags into a new option object and marks success. That object then replaces
 * ActivateOption whether or not activation succeeded. CanDeepLearningTool reads those flags. The
 * method returns whatever the callback has set by the time Execute returns.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class AppSetting
    {
        /// <summary>
        /// Created once when the type initializes; the private constructor stops any other
        /// instance.
        /// </summary>
        static AppSetting current = new AppSetting();
        private AppSetting()
        {
        }


        /// <summary>
        /// インスタンス
        /// </summary>
        public static AppSetting Current { get { return current; } }
        ActivateOptionSetting activateOption;
        public ActivateOptionSetting ActivateOption
        {
            get { return this.activateOption; }
            set { this.activateOption = value; }
        }

        public bool CanDeepLearningTool
        {
            get
            {
                // True only when options exist and both deep-learning flags are set; it stays
                // false before any options are assigned.
                return this.activateOption != null && this.activateOption.EnableDeepLearning && this.activateOption.EnableDeepLearningTool;
            }
        }
        public bool CheckActivation()
        {
            var optionModel = new ActivateOptionSetting();
            var isActivate = false;
            var activationSetting = new ActivationSettingCommandModel();
            activationSetting.ShareActivationPath = FolderUtil.ShareActivation;
            // A null result leaves every flag at its default and isActivate false.
            activationSetting.ActivationCompleted = (actires, isShutDown) =>
            {
                if (actires != null)
                {
                    optionModel.Enable3DViewer = actires.Enable3DViewer;
                    optionModel.EnableDeepLearning = actires.EnableDeepLearning;
                    optionModel.EnableDeepLearningTool = actires.EnableDeepLearningTool;
                    optionModel.EnableNoAnalysisMode = actires.EnableNoAnalysisMode;
                    optionModel.EnableTimeInSameRegion = actires.EnableTimeInSameRegion;
                    optionModel.EnableGate = actires.EnableGate;
                    optionModel.EnableTracking = actires.EnableTracking;
                    optionModel.EnableMachineLearning = actires.EnableMachineLearning;
                    optionModel.EnableDeepAreaFinder = actires.EnableDeepAreaFinder;
                    optionModel.EnableDeepDetection = actires.EnableDeepDetection;
                    optionModel.EnableDeepImageGate = actires.EnableDeepImageGate;
                    isActivate = true;
                }
            };

            // If the command cannot execute, the callback never runs, and an all-default option
            // object is still stored below.
            if (activationSetting.CanExecute(true))
            {
                activationSetting.Execute(true, true);
            }

            this.ActivateOption = optionModel;

            return isActivate;
        }
    }
}
