/*
 * Gathers a snapshot of the application and machine into a PFSystemProf: versions, memory,
 * processor count, uptime, user, OS and free disk space. The profile is saved as XML in the given
 * work folder and added to the report contents at the package root. MakePFSystemProf is the entry
 * point and returns the profile so the caller can reuse ProductName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.ICM.Util;
using VersionInfoCollecter = Welbetor.LS.PF.Utility.VersionInfoCollecter;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class PFSystemProfileMaker
    {
        public static PFSystemProf MakePFSystemProf(string workFolder, List<PackContent> contents, string dateSufix)
        {
            var sysProf = PFSystemProfileMaker.CollectSysProf();
            // The file name carries the same date suffix the caller uses for the zip name.
            var appxmlFileName = "SysProf_" + sysProf.ProductName + "_" + dateSufix + ".xml";
            // attachment
            var xmlFilePath = Path.Combine(workFolder, appxmlFileName);
            var ser1 = new Serializer<PFSystemProf>(sysProf) { IsStylesheetDefineInserted = false };
            ser1.Save(xmlFilePath);
            var fRel = appxmlFileName;
            contents.Add(new PackContent() { SourceFileNameAbs = xmlFilePath, PackageFileNameRelative = fRel, MediaTypeName = "text/xml" });
            return sysProf;
        }

        private static PFSystemProf CollectSysProf()
        {
            Process currentProc = Process.GetCurrentProcess();
            MEMORYSTATUSEX mem = MemoryDiagnostics.GetSysMemoryStatus();

            var sys = new PFSystemProf()
            {
                Company = VersionInfoCollecter.AssemblyCompany
                , ProductName = VersionInfoCollecter.AssemblyProduct
                , SoftVersion = VersionInfoCollecter.AssemblyVersion
                , ComputerName = System.Environment.MachineName
                , Workingset_mb = currentProc.WorkingSet64 * 0.000001
                , TotalPhysicalMem_mb = mem.TotalPhys * 0.000001
                , AvailPhysicalMem_mb = mem.AvailPhys * 0.000001
                , ProcessorCount = Environment.ProcessorCount
            };

            // Milliseconds since system start, stored as TimeSpan text in
            // days.hours:minutes:seconds form.
            var pc_time = System.Environment.TickCount;
            TimeSpan ts = TimeSpan.FromMilliseconds(pc_time);
            sys.ComputerPowerOnTime = ts.ToString();
            sys.UserName = System.Environment.UserName;
            sys.UserDomainName = System.Environment.UserDomainName;
            sys.OSVersion = System.Environment.OSVersion.ToString();
            sys.Is64BitOperatingSystem = System.Environment.Is64BitOperatingSystem;
            sys.Is64BitProcess = System.Environment.Is64BitProcess;
            sys.FrameworkVer = Environment.Version.ToString();

            var lon = Welbetor.LS.PF.Utility.DriveUtil.GetDriveFreeBytes(Environment.CurrentDirectory);
            // Free space on the current directory's drive in decimal gigabytes: 123,456,789,012
            // bytes gives "(C:)123.5[GB] ", and an unreadable value prints "-".
            double? diffreeRet = lon == null ? (double?)null : (lon.Value / 1000000000.0d);
            var driveName = Path.GetPathRoot(Environment.CurrentDirectory).Trim(new char[] { '\\' });
            string diskResult = "(" + driveName + ")" + (diffreeRet.HasValue ? diffreeRet.Value.ToString("#0.0") : "-") + "[GB] ";
            sys.DiskFree = diskResult;
            sys.Created = System.DateTime.Now;
            return sys;
        }
    }
}
