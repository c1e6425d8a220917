using System;

namespace Welbetor.LS.PFAnalysis.Model
{    
    /// <summary>
    /// SystemProf.csvに出力するデータを管理するクラス
    /// </summary>
    [Serializable]
    public class PFSystemProf
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PFSystemProf() { }
        
        #region プロパティ
        /// <summary>
        /// 社名
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// 製品名
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 製品番
        /// </summary>
        public string ProductID { get; set;}

        /// <summary>
        /// シリアルナンバー
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// ソフトウェアバージョン
        /// </summary>
        public string SoftVersion { get; set; }

        /// <summary>
        /// ファームウェアバージョン
        /// </summary>
        public string FirmVersion { get; set; }

        /// <summary>
        /// コンピュータ名
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// ディスク空き容量
        /// </summary>
        public string DiskFree { get; set; }

        /// <summary>
        /// OSバージョン
        /// </summary>
        public string OSVersion { get; set; }

        /// <summary>
        /// プロセッサー数
        /// </summary>
        public int ProcessorCount { get; set; }

        /// <summary>
        /// .NET framework version
        /// </summary>
        public string FrameworkVer { get; set; }

        /// <summary>
        /// コンピュータ起動時間
        /// </summary>
        public string ComputerPowerOnTime { get; set; }

        /// <summary>
        /// OSは64ビットモードかどうか
        /// </summary>
        public bool Is64BitOperatingSystem { get; set; }

        /// <summary>
        /// システムは64ビットモードかどうか
        /// </summary>
        public bool Is64BitProcess { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// ユーザードメイン名
        /// </summary>
        public string UserDomainName { get; set; }

        /// <summary>
        /// 使用物理メモリ容量
        /// </summary>
        public double Workingset_mb { get; set; }

        /// <summary>
        /// コンピュータの物理メモリ容量
        /// </summary>
        public double TotalPhysicalMem_mb { get; set; }

        /// <summary>
        /// 空き物理メモリ容量
        /// </summary>
        public double AvailPhysicalMem_mb { get; set; }

        /// <summary>
        /// 作成日時
        /// </summary>
        public DateTime Created { get; set; }
        #endregion プロパティ
    }
}
