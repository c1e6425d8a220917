/*
 * Keeps the current measurement protocol and caches typed post-process entries taken from it.
 * SetProtocol stores the source, rebuilds the cached CellPathfinder, CVPP and CellSearch entries,
 * and then raises UpdatePostprocessEvent; assigning Source alone leaves the cached entries
 * unchanged. The CellSearch entry is rebuilt only when the handling machine type passes
 * EnumExtendMethod.IsSS2000; otherwise any such entry is removed from the protocol's list.
 */
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public partial class PostProcessSettingProvider
    {
        /// <summary>
        /// Starts with an empty handler, so raising it without subscribers does not throw.
        /// </summary>
        public event System.Action UpdatePostprocessEvent = delegate { };

        private MeasurementProtocol source;
        public MeasurementProtocol Source
        {
            get
            {
                return source;
            }

            set
            {
                source = value;
            }
        }

        /// <summary>
        /// Reads and writes go through the source protocol: the getter gives null while no source
        /// is set, and the private setter does nothing then.
        /// </summary>
        public PostProcessList PostProcessList
        {
            get
            {
                return source?.PostProcessList;
            }

            private set
            {
                if (source != null)
                {
                    source.PostProcessList = value;
                }
            }
        }

        /// <summary>
        /// Read from the current application instance on each access, so the machine type check
        /// follows whatever equipment is current.
        /// </summary>
        private EquipmentProvider EquipmentProvider => AppModel.CurrentInstance.EquipmentProvider;
        CVPPPostProcess cVPPPostProcess;
        public CVPPPostProcess CVPPPostProcess
        {
            get
            {
                return cVPPPostProcess;
            }
        }

        CellPathfinderPostProcess cellPathfinderPostProcess;
        public CellPathfinderPostProcess CellPathfinderPostProcess
        {
            get
            {
                return cellPathfinderPostProcess;
            }
        }

        CellSearchPostProcess cellSearchPostProcess;
        public CellSearchPostProcess CellSearchPostProcess
        {
            get
            {
                return cellSearchPostProcess;
            }
        }

        public void SetProtocol(MeasurementProtocol protocol, bool createDefaultPostProcess)
        {
            Source = protocol;

            InitializePostProcessList(createDefaultPostProcess);

            // Raised after the cache is rebuilt, so handlers see the new entries.
            UpdatePostprocessEvent();
        }

        private void InitializePostProcessList(bool createDefaultPostProcess)
        {
            cellPathfinderPostProcess = InitializePostProcess<CellPathfinderPostProcess>(createDefaultPostProcess, 0);
            cVPPPostProcess = InitializePostProcess<CVPPPostProcess>(createDefaultPostProcess, 1);

            if (EnumExtendMethod.IsSS2000(EquipmentProvider.HandlingMachineType))
            {
                cellSearchPostProcess = InitializePostProcess<CellSearchPostProcess>(createDefaultPostProcess, 2);
            }
            else
            {
                // 以前設定されていた場合は削除する。
                CellSearchPostProcess oldCellSearch 
                    = (PostProcessList?.SingleOrDefault(item => item.GetType() == typeof(CellSearchPostProcess))) as CellSearchPostProcess;
                // The lookup above matches the exact type only; SingleOrDefault throws when more
                // than one such entry exists, and a null list or no match removes nothing.
                if (oldCellSearch != null)
                {
                    source.PostProcessList.Remove(oldCellSearch);
                }
            }
        }
    }
}
