/*
 * Holds the training options edited in the dialog: network structure, optimizer, stop and save
 * trigger counts, minimum crop ratio and whether training images are kept in memory.
 * Initialize(trainModeType) must run first, because it fills the optimizer list from optimizerDic
 * and the structure list from structureDic filtered by mode, then picks defaults.
 * Initialize(DeepLearningTrainSetting) then restores a saved setting by looking its values up in
 * those lists. GetDeepLearningTrainSetting turns the current selections back into a setting
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Welbetor.LS.PFAnalysis.Model;
using static Welbetor.LS.PFAnalysis.DeepLearningTool.TrainWindowViewModel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DeepLearningTrainSettingViewModel : ViewModelBase
    {
        private List<StructureMenu> structureMenuList = new List<StructureMenu>();
        public List<StructureMenu> StructureMenuList
        {
            get { return structureMenuList; }
            set { structureMenuList = value; RaisePropertyChanged("StructureMenuList"); }
        }

        private StructureMenu selectedStructureMenu;
        public StructureMenu SelectedStructureMenu
        {
            get { return selectedStructureMenu; }
            set
            {
                selectedStructureMenu = value;
                RaisePropertyChanged("OptimizerMenuList");
                // Selecting a structure always overwrites MinCropRatio with that structure's
                // default, so a ratio to keep must be assigned after the selection. A null value
                // throws here because StructureType is read from it.
                this.MinCropRatio = GetDefaultMinCropRatioForGate(value.StructureType);
            }
        }

        private List<OptimizerMenu> optimizerMenuList = new List<OptimizerMenu>();
        public List<OptimizerMenu> OptimizerMenuList
        {
            get { return optimizerMenuList; }
            set { optimizerMenuList = value; RaisePropertyChanged("OptimizerMenuList"); }
        }

        private OptimizerMenu selectedOptimizerMenu;
        public OptimizerMenu SelectedOptimizerMenu
        {
            get { return selectedOptimizerMenu; }
            set { selectedOptimizerMenu = value; RaisePropertyChanged("SelectedOptimizerMenu"); }
        }

        private int stopTrigger = 3000;
        public int StopTrigger
        {
            get { return stopTrigger; }
            set
            {
                // Integer division truncates toward zero, so the value is rounded to a multiple of
                // 10: 3005 becomes 3000 and -15 becomes -10.
                stopTrigger = value / 10 * 10;
                // Keeps the stop count from falling below the save count; with saveTrigger at 500,
                // setting 495 rounds to 490 and is then raised to 500.
                if (stopTrigger < saveTrigger)
                {
                    stopTrigger = saveTrigger;
                }
                RaisePropertyChanged("StopTrigger");
            }
        }

        private int saveTrigger = 500;
        public int SaveTrigger
        {
            get { return saveTrigger; }
            set
            {
                saveTrigger = value / 10 * 10;
                // Mirrors the StopTrigger clamp: with stopTrigger at 3000, an input of 3456
                // becomes 3450 and then 3000.
                if (saveTrigger > stopTrigger)
                {
                    saveTrigger = stopTrigger;
                }
                RaisePropertyChanged("SaveTrigger");
            }
        }

        private decimal minCropRatio = (decimal)0.8;
        public decimal MinCropRatio
        {
            get { return minCropRatio; }
            set { minCropRatio = value; RaisePropertyChanged("MinCropRatio"); }
        }

        /// <summary>
        /// 学習データの画像をオンメモリで持つかどうか
        /// </summary>
        private bool isDataOnMemory = true;
        /// <summary>
        /// 学習データの画像をオンメモリで持つかどうかの取得・設定
        /// </summary>
        public bool IsDataOnMemory
        {
            get { return this.isDataOnMemory; }
            set
            {
                this.isDataOnMemory = value;
                RaisePropertyChanged(nameof(this.IsDataOnMemory));
            }
        }

        /// <summary>
        /// Collapsed for Semantic and ZStacking, where the structure list holds a single fixed
        /// choice.
        /// </summary>
        private Visibility structureVibility = Visibility.Visible;
        public Visibility StructureVibility
        {
            get { return structureVibility; }
            set { structureVibility = value; RaisePropertyChanged("StructureVibility"); }
        }
        public void Initialize(DeepLearningTrainModeType trainModeType, int stopTrigger = 3000)
        {
            // Appends to the existing lists without clearing them, so a second call would add each
            // entry again; entries keep optimizerDic's enumeration order.
            foreach (var pair in DeepLearningTool.TrainWindowViewModel.optimizerDic)
            {
                this.optimizerMenuList.Add(new TrainWindowViewModel.OptimizerMenu { Caption = pair.Value, OptimizerType = pair.Key });
            }

            // Any other mode builds no structure menu and leaves SelectedStructureMenu null.
            if (trainModeType == DeepLearningTrainModeType.QualityManagement)
            {
                this.SetStructureMenu(new HashSet<DeepLearningStructureType>() { DeepLearningStructureType.CNN, DeepLearningStructureType.CNN_MultiOut, DeepLearningStructureType.CNN_MultiOut_Regression }, DeepLearningStructureType.CNN);
            }
            else if (trainModeType == DeepLearningTrainModeType.Semantic)
            {
                this.SetStructureMenu(new HashSet<DeepLearningStructureType>() { DeepLearningStructureType.CGAN }, DeepLearningStructureType.CGAN);
                this.StructureVibility = Visibility.Collapsed;
            }
            else if (trainModeType == DeepLearningTrainModeType.ZStacking)
            {
                this.SetStructureMenu(new HashSet<DeepLearningStructureType>() { DeepLearningStructureType.PSGAN_ZStack }, DeepLearningStructureType.PSGAN_ZStack);
                this.StructureVibility = Visibility.Collapsed;
            }

            // Single throws unless optimizerDic has exactly one Stable entry.
            SelectedOptimizerMenu = this.optimizerMenuList.Single(item => item.OptimizerType == DeepLearningOptimizerType.Stable);

            // Goes through the setter, so the value is rounded down to a multiple of 10 and raised
            // to at least the save count, which is 500 at this point.
            this.StopTrigger = stopTrigger;
        }

        private void SetStructureMenu(HashSet<DeepLearningStructureType> hash, DeepLearningStructureType defaultValue)
        {
            // Keeps structureDic's order and captions, adding only the types listed in hash.
            foreach (var pair in DeepLearningTool.TrainWindowViewModel.structureDic)
            {
                var structureType = pair.Key;
                if (hash.Contains(structureType))
                {
                    this.structureMenuList.Add(new TrainWindowViewModel.StructureMenu { Caption = pair.Value, StructureType = structureType });
                }
            }

            // Single throws unless defaultValue appears in the built list exactly once; the setter
            // then also resets MinCropRatio.
            this.SelectedStructureMenu = StructureMenuList.Single(item => item.StructureType == defaultValue);
        }

        /// <summary>
        /// Expects the lists filled by the other Initialize; each Single throws if the saved
        /// structure or optimizer is not offered for the current mode.
        /// </summary>
        public void Initialize(DeepLearningTrainSetting setting)
        {
            SelectedStructureMenu = StructureMenuList.Single(item => item.StructureType == setting.StructureType);
            SelectedOptimizerMenu = OptimizerMenuList.Single(item => item.OptimizerType == setting.OptionSetting.OptimizerType);
            // The trigger fields are written directly, bypassing the rounding and clamping in the
            // setters and raising no change notification for them.
            this.stopTrigger = setting.StopTrigger;
            this.saveTrigger = setting.SaveTrigger;
            this.IsDataOnMemory = setting.OptionSetting.IsDataOnMemory;
            // Assigned after the structure selection, whose setter would otherwise replace the
            // saved ratio with the structure's default.
            this.MinCropRatio = setting.OptionSetting.MinCropRatio;
        }

        public DeepLearningTrainSetting GetDeepLearningTrainSetting()
        {
            // OptionSetting = { ... } without new is a nested initializer: it sets properties on
            // the OptionSetting instance the new DeepLearningTrainSetting already holds instead of
            // assigning a fresh one.
            return new DeepLearningTrainSetting()
            {
                StopTrigger = StopTrigger,
                SaveTrigger = SaveTrigger,
                StructureType = SelectedStructureMenu.StructureType,
                OptionSetting =
                {
                    OptimizerType = SelectedOptimizerMenu.OptimizerType,
                    IsDataOnMemory = IsDataOnMemory,
                    MinCropRatio = this.MinCropRatio
                }
            };
        }
    }
}
