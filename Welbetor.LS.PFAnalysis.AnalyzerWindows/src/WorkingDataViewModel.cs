/*
 * Represents one piece of data that an analysis step can take as input: a channel source, a
 * detection result, an intermediate work output, or one of three static sentinels. WorkType
 * selects a lambda from one of two dictionaries, and that lambda builds Name (the identifier form)
 * and Caption (the display form). The lambdas read the current SourceChannelNo, Index, method name
 * and owned detection setting each time they run, so the text follows later changes. The sentinels
 * are recognised by reference identity. Each instance gets a serial number from a static counter,
 * and ToString shows that number.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class WorkingDataViewModel : ViewModelBase, ICloneable
    {
        /// <summary>
        /// Static initializers run in textual order, so this is 0 before the sentinels are built;
        /// LostReference, NotSpecified and ReferenceNone therefore get serials 1, 2 and 3, and the
        /// first ordinary instance gets 4.
        /// </summary>
        private static int totalInstanceNewCount = 0;
        public int InstanceSerialNo { get; private set; }

        public WorkingDataViewModel()
        {
            InstanceSerialNo = ++totalInstanceNewCount;
            InitGetNameByWorkTypeDic();
            InitGetCaptionByWorkTypeDic();
        }

        private ObjectDetectSettingViewModel ownedObjectDetectSetting;
        public ObjectDetectSettingViewModel OwnedObjectDetectSetting
        {
            get
            {
                return ownedObjectDetectSetting;
            }
            set
            {
                ownedObjectDetectSetting = value;
                RaisePropertyChanged("OwnedObjectDetectSetting");
            }
        }

        /// <summary>
        /// Requires OwnedObjectDetectSetting to be set; when it is null, reading this property
        /// throws NullReferenceException.
        /// </summary>
        public string OwnedDetectionsCaption
        {
            get
            {
                return OwnedObjectDetectSetting.Caption;
            }
        }

        private string ownedMethodsName;
        public string OwnedMethodName
        {
            get
            {
                return ownedMethodsName;
            }
            set
            {
                ownedMethodsName = value;
                RaisePropertyChanged("OwnedMethodName");
            }
        }

        private string ownedMethodsCaption;
        public string OwnedMethodCaption
        {
            get
            {
                return ownedMethodsCaption;
            }
            set
            {
                ownedMethodsCaption = value;
                RaisePropertyChanged("OwnedMethodCaption");
            }
        }
        public AnalysisObjectType AnalysisObjectType { get; set; }
        public EWorkType WorkType { get; set; }
        /// <summary>
        /// These checks use reference equality, so a clone of a sentinel, or a new instance with
        /// the same WorkType, does not count as that sentinel.
        /// </summary>
        public bool IsLostReference
        {
            get
            {
                return this == WorkingDataViewModel.LostReference;
            }
        }
        public bool IsReferenceNone
        {
            get
            {
                return this == WorkingDataViewModel.ReferenceNone;
            }
        }
        public bool DoseNotSpecified
        {
            get
            {
                return this == NotSpecified;
            }
        }
        private int index;
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                RaisePropertyChanged("Index");
                // Caption is raised as well, because Work captions include the index.
                RaisePropertyChanged("Caption");
            }
        }
        public string InstanceSerialNoStr
        {
            get
            {
                return "";
            }
        }
        private Dictionary<EWorkType, Func<string>> getNameByWorkTypeDic;

        /// <summary>
        /// Used only by the ChannelSource entries; for example, channel 2 names itself
        /// ProtocolProvider.SRCCH followed by "2".
        /// </summary>
        public int SourceChannelNo { get; set; }

        public static string GetChannelSourceName()
        {
            return ProtocolProvider.SRCCH;
        }

        public static string GetChannelSourceName(int chNo)
        {
            return ProtocolProvider.SRCCH + chNo;
        }

        public static string GetResultObjectName(string objName)
        {
            return objName;
        }
        public static string GetWorkObjectName(int index, string objName, string methodName)
        {
            // For example, index 1, object "Cell" and method "Threshold" give "Cell[1]Threshold";
            // the caption form, GetWorkObjectCaption, gives "Cell [1] Threshold".
            return objName + "[" + index + "]" + methodName;
        }

        public static string GetPreviousOutputName()
        {
            return ProtocolProvider.PREVIOUSOUTPUT;
        }

        public static string GetReferenceNoneName()
        {
            return "ReferenceNone";
        }

        private void InitGetNameByWorkTypeDic()
        {
            // The lambdas capture this, which is why Clone has to rebuild both dictionaries. The
            // Result entry needs OwnedObjectDetectSetting to be non-null, while the Work entry
            // replaces a null setting with an empty object name.
            getNameByWorkTypeDic = new Dictionary<EWorkType, Func<string>>
            {
                { EWorkType.ChannelSource, () => { return GetChannelSourceName(SourceChannelNo); } },
                { EWorkType.Result, () => { return GetResultObjectName(OwnedObjectDetectSetting.Name); } },
                { EWorkType.Work, () => {
                    string objName = "";
                    if (OwnedObjectDetectSetting != null)
                    {
                        objName = OwnedObjectDetectSetting.Name;
                    }
                    return GetWorkObjectName(Index, objName, OwnedMethodName); } },
                { EWorkType.LostReference, () => { return "Lost Reference"; } },
                { EWorkType.NotSpecified, () => { return GetPreviousOutputName(); } },
                {EWorkType.ReferenceNone, () => { return GetReferenceNoneName(); }}
            };
        }

        public string Name
        {
            get
            {
                // A WorkType with no entry in the dictionary makes this throw
                // KeyNotFoundException.
                return getNameByWorkTypeDic[WorkType]();
            }
        }

        public static string GetChannelSourceCaption(int chNo)
        {
            // For example, chNo 3 gives "Ch. 3 Source".
            return "Ch. " + chNo + " Source";
        }

        public static string GetResultObjectCaption(string objName)
        {
            return objName + " Result";
        }

        public static string GetWorkObjectCaption(int index, string objName, string methodName)
        {
            return objName + " [" + index + "] " + methodName;
        }

        public static string GetPreviousOutputCaption()
        {
            return "Previous Output";
        }

        public static string GetReferenceNoneCaption()
        {
            return "None";
        }

        private Dictionary<EWorkType, Func<string>> getCaptionByWorkTypeDic;
        private void InitGetCaptionByWorkTypeDic()
        {
            getCaptionByWorkTypeDic = new Dictionary<EWorkType, Func<string>>
            {
                { EWorkType.ChannelSource, () => { return GetChannelSourceCaption(SourceChannelNo); } },
                { EWorkType.Result, () => { return GetResultObjectCaption(OwnedObjectDetectSetting.Caption); } },
                { EWorkType.Work, () => { return GetWorkObjectCaption(Index, OwnedObjectDetectSetting == null ? "" : OwnedObjectDetectSetting.Caption, OwnedMethodCaption); } },
                { EWorkType.LostReference, () => { return "Lost Reference"; } },
                { EWorkType.NotSpecified, () => { return GetPreviousOutputCaption(); } },
                {EWorkType.ReferenceNone, () => { return GetReferenceNoneCaption(); }}
            };
        }

        public string Caption
        {
            get
            {
                return getCaptionByWorkTypeDic[WorkType]();
            }
        }

        public override string ToString()
        {
            return "#" + InstanceSerialNo + ", " + Name;
        }

        public object Clone()
        {
            // MemberwiseClone copies the dictionary references, and their lambdas still point at
            // the original instance; rebuilding them makes the clone's Name and Caption come from
            // its own fields.
            WorkingDataViewModel newWorkingDataViewModel =
                (WorkingDataViewModel)this.MemberwiseClone();
            newWorkingDataViewModel.InitGetNameByWorkTypeDic();
            newWorkingDataViewModel.InitGetCaptionByWorkTypeDic();
            // The clone takes the source's serial plus one, not the next value of the static
            // counter; cloning #5 gives #6 even when #6 already exists, and the counter stays the
            // same.
            newWorkingDataViewModel.InstanceSerialNo = ++newWorkingDataViewModel.InstanceSerialNo;
            return newWorkingDataViewModel;
        }
        /// <summary>
        /// Shared sentinels that the Is... properties compare against; each is built through the
        /// normal constructor, so each has its own serial number and its own dictionaries.
        /// </summary>
        public static readonly WorkingDataViewModel LostReference = new WorkingDataViewModel { WorkType = EWorkType.LostReference };

        public static readonly WorkingDataViewModel NotSpecified = new WorkingDataViewModel { WorkType = EWorkType.NotSpecified };

        public static readonly WorkingDataViewModel ReferenceNone = new WorkingDataViewModel { WorkType = EWorkType.ReferenceNone };
    }
}
