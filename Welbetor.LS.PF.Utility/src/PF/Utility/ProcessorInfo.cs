/*
 * Reads CPU counts from the WMI Win32_Processor class and caches them in static fields. The query
 * runs on the first read of a property whose field is still empty, and a single query fills all
 * three fields.
 */
using System;
using System.Management;

namespace Welbetor.LS.PF.Utility
{
    public class ProcessorInfo
    {
        private static int? processorCount;

        public static int ProcessorCount
        {
            get
            {
                if (!processorCount.HasValue)
                    Initialize();

                return processorCount.Value;
            }
        }

        private static int? coreCount;

        public static int CoreCount
        {
            get
            {
                if (!coreCount.HasValue)
                    Initialize();

                return coreCount.Value;
            }
        }

        private static int? logicalCoreCount;

        public static int LogicalCoreCount
        {
            get
            {
                if (!logicalCoreCount.HasValue)
                    Initialize();

                return logicalCoreCount.Value;
            }
        }


        private static void Initialize()
        {
            //CPUの物理数、論理数（コア数を含む）を取得する
            var p = new ManagementClass("Win32_Processor");
            var coll = p.GetInstances();

            // WMI returns one instance per physical processor package, so this count is the number
            // of sockets.
            processorCount = coll.Count;
            // Core figures come from the first instance only: two 8-core sockets give
            // ProcessorCount 2 and CoreCount 8.
            foreach (ManagementObject item in coll)
            {
                coreCount = Convert.ToInt32(item.GetPropertyValue("NumberOfCores"));
                logicalCoreCount = Convert.ToInt32(item.GetPropertyValue("NumberOfLogicalProcessors"));
                break;
            }
            // Releases the WMI collection and class objects once the values are stored.
            coll.Dispose();
            p.Dispose();
        }


    }
}
