// ==============================================================
// UTF-8
// ==============================================================
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// システム構成情報格納クラス
    /// </summary>
    [Serializable]
    public class CVSystemProf
    {
        /// <summary>
        /// Version queries that each CVSystemProf instance starts with. Field initializers run per
        /// instance, so every profile gets its own list. An item built from a header alone gets one
        /// ChVal slot with Ch 0. The (header, n) form gets n slots numbered from 1. For example,
        /// ST_VER with 2 yields Ch 1 and Ch 2, and its description names two units. Every entry but
        /// SYS_BUILDTIME is tagged Type "MpuVer"; SYS_BUILDTIME keeps a null Type. ChVal.Value
        /// starts null in every slot. The FirmVersions setter replaces the whole list rather than
        /// merging into it.
        /// </summary>
        private List<FirmQueryItem> firmVersions = new List<FirmQueryItem>()
        {
              new FirmQueryItem("SYS_VER") { Type = "MpuVer", Description = "Master1" }
            , new FirmQueryItem("ST_VER", 2) { Type = "MpuVer", Description = "Slave1,7" }
            , new FirmQueryItem("ZM_VER") { Type = "MpuVer", Description = "Slave2" }
            , new FirmQueryItem("MSREV_VER") { Type = "MpuVer", Description = "Slave4" }
            , new FirmQueryItem("FW_VER") { Type = "MpuVer", Description = "Slave5" }
            , new FirmQueryItem("PT_VER", 2) { Type = "MpuVer", Description = "Slave6,8" }
            , new FirmQueryItem("TC_VER") { Type = "MpuVer", Description = "Master2" }
            , new FirmQueryItem("SI_VER") { Type = "MpuVer", Description = "Master3" }
            , new FirmQueryItem("SYS_BUILDTIME")
        };

        /// <summary>
        /// General query list. The slot count passed with each header decides how many ChVal
        /// entries it holds. For example, SYS_MOTOREXIST with 12 gives Ch 1 to 12, and the
        /// objective items with 6 give Ch 1 to 6. In the SYS_MOTORPOSPULSE entries, the text after
        /// the comma (",1" to ",12") is part of CmdHeader itself, so each of these twelve is a
        /// separate item with seven slots. TC_DAMODE is built with 1 and so has one slot with Ch 1.
        /// A header-only entry such as SYS_BDREV instead has one slot with Ch 0, so the two forms
        /// are not interchangeable.
        /// </summary>
        private List<FirmQueryItem> firmQueryItems = new List<FirmQueryItem>()
        {
              new FirmQueryItem("SYS_BDREV") { Description = "Main board revision" }
            , new FirmQueryItem("SYS_PORTTYPE", 2)
            , new FirmQueryItem("SYS_DMNAME", 1)
            , new FirmQueryItem("SYS_BANAME", 6)
            , new FirmQueryItem("SYS_AFTYPE")
            , new FirmQueryItem("AF_REV") { Description = "Auto focus unit revision" }
            , new FirmQueryItem("SYS_BFITYPE")
            , new FirmQueryItem("SYS_BFITHRESHH")
            , new FirmQueryItem("SYS_BFITHRESHL")
            , new FirmQueryItem("SYS_CAMERATYPE", 2)
            , new FirmQueryItem("SYS_CAMERASN", 2)
            , new FirmQueryItem("SYS_LASERTYPE", 3)
            , new FirmQueryItem("SYS_LASERSN", 3)
            , new FirmQueryItem("SYS_LASERTHRESHH", 3)
            , new FirmQueryItem("SYS_LASERTHRESHL", 3)
            , new FirmQueryItem("SYS_MOTOREXIST", 12)
            , new FirmQueryItem("SYS_MOTORINITPOS", 12)
            , new FirmQueryItem("SYS_MOTORINITSPEED", 12)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,1", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,2", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,3", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,4", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,5", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,6", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,7", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,8", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,9", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,10", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,11", 7)
            , new FirmQueryItem("SYS_MOTORPOSPULSE,12", 7)
            , new FirmQueryItem("SYS_OBJNAME", 6)
            , new FirmQueryItem("SYS_OBJSN", 6)
            , new FirmQueryItem("SYS_OBJMAG", 6)
            , new FirmQueryItem("SYS_OBJHEATERTYPE", 6)
            , new FirmQueryItem("SYS_OBJCRINGTYPE", 6)
            , new FirmQueryItem("SYS_OBJPT100R", 6)
            , new FirmQueryItem("SYS_OBJPIDP", 6)
            , new FirmQueryItem("SYS_OBJPIDI", 6)
            , new FirmQueryItem("SYS_OBJPIDD", 6)
            , new FirmQueryItem("TC_DAMODE", 1) { Description = "Temperature control mode.If No 2 please correct to No 0" }
        };

        /// <summary>
        /// Separate list for the SI headers, so they can be read or replaced through
        /// FirmQueryItemsSI without touching FirmQueryItems. The same slot rules apply here.
        /// SYS_SITYPE, SYS_SISN and SYS_SIOFFSET each have a single Ch 0 slot. SYS_SIPT100R has Ch
        /// 1 to 3. The three SYS_SIPID entries have Ch 1 and 2 each.
        /// </summary>
        private List<FirmQueryItem> firmQueryItemsSI = new List<FirmQueryItem>()
        {
              new FirmQueryItem("SYS_SITYPE")
            , new FirmQueryItem("SYS_SISN")
            , new FirmQueryItem("SYS_SIPT100R", 3)
            , new FirmQueryItem("SYS_SIPIDP", 2)
            , new FirmQueryItem("SYS_SIPIDI", 2)
            , new FirmQueryItem("SYS_SIPIDD", 2)
            , new FirmQueryItem("SYS_SIOFFSET")
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="CVSystemProf"/> class.
        /// </summary>
        public CVSystemProf()
        {
        }

        #region Properties

        /// <summary>
        /// 会社名
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// 製品名
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 製品ID
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// 製品のユニークなシリアル番号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// バージョン情報
        /// </summary>
        public string SoftVersion { get; set; }

        /// <summary>
        /// ファームウェアのバージョン情報
        /// </summary>
        public string FirmVersion { get; set; }

        /// <summary>
        /// コンピュータ名
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// ディスクの空き容量[Mbyte]
        /// </summary>
        public string DiskFree { get; set; }

        /// <summary>
        /// OSバージョン
        /// </summary>
        public string OSVersion { get; set; }

        /// <summary>
        /// このローカルコンピュータにあるプロセッサの数
        /// </summary>
        public int ProcessorCount { get; set; }

        /// <summary>
        /// ランタイムバージョン情報
        /// </summary>
        public string FrameworkVer { get; set; }

        /// <summary>
        /// このコンピュータの最後の電源投入以降の経過時間
        /// </summary>
        public string ComputerPowerOnTime { get; set; }

        /// <summary>
        /// アプリケーションが64ビットのオペレーティングシステム上で動作しているかどうか
        /// </summary>
        public bool Is64BitOperatingSystem { get; set; }

        /// <summary>
        /// アプリケーションが64ビットモードで動作しているかどうか
        /// </summary>
        public bool Is64BitProcess { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// ユーザードメイン
        /// </summary>
        public string UserDomainName { get; set; }

        /// <summary>
        /// プロセスによって使用される物理メモリの一部[Mbyte]
        /// </summary>
        public double Workingset_mb { get; set; } = 0;

        /// <summary>
        /// 物理メモリの総容量[Mbyte]
        /// </summary>
        public double TotalPhysicalMem_mb { get; set; } = 0;

        /// <summary>
        /// 空き容量がある物理メモリの全容量[Mbyte]
        /// </summary>
        public double AvailPhysicalMem_mb { get; set; } = 0;

        /// <summary>
        /// ステージ中心Ｘ座標(pulse)
        /// </summary>
        public int StageCenterX_pulse { get; set; }

        /// <summary>
        /// ステージ中心Ｙ座標(pulse)
        /// </summary>
        public int StageCenterY_pulse { get; set; }

        /// <summary>
        /// ファイルＤＢ作成日
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// 装置種別
        /// </summary>
        public EEcquipmentStatus EcquipmentStatus { get; set; }

        /// <summary>
        /// システム情報
        /// </summary>
        public SystemSetting SystemSetting { get; set; }

        /// <summary>
        /// 計測コンテキスト
        /// </summary>
        public MeasurementContext MeasurementContext { get; set; }

        /// <summary>
        /// Gets or sets the firm versions.
        /// </summary>
        /// <value>
        /// The firm versions.
        /// </value>
        public List<FirmQueryItem> FirmVersions { get => firmVersions; set => firmVersions = value; }

        /// <summary>
        /// Gets or sets the firm query items.
        /// </summary>
        /// <value>
        /// The firm query items.
        /// </value>
        public List<FirmQueryItem> FirmQueryItems { get => firmQueryItems; set => firmQueryItems = value; }

        /// <summary>
        /// Gets or sets the firm query items si.
        /// </summary>
        /// <value>
        /// The firm query items si.
        /// </value>
        public List<FirmQueryItem> FirmQueryItemsSI { get => firmQueryItemsSI; set => firmQueryItemsSI = value; }
        #endregion Properties
    }
}
