using System.Reflection;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// 実行中のアプリケーション(メインアセンブリ)のバージョン情報を集める
    /// </summary>
    public static class VersionInfoCollecter
    {
        /// <summary>
        /// 情報を読むアセンブリ。既定は起動したアセンブリ
        /// </summary>
        public static Assembly MainAssembly { get; set; } = Assembly.GetEntryAssembly();

        /// <summary>
        /// AssemblyProduct 属性の値そのまま(属性が無ければ空文字)
        /// </summary>
        public static string AssemblyProductRaw
        {
            get
            {
                // Also empty when MainAssembly is null; GetEntryAssembly returns null when no
                // managed entry point started the process.
                var attr = MainAssembly?.GetCustomAttribute<AssemblyProductAttribute>();
                return attr?.Product ?? string.Empty;
            }
        }

        /// <summary>
        /// AssemblyProduct 属性の値(属性が無ければ空文字)
        /// </summary>
        public static string AssemblyProduct
        {
            // Currently the same value as AssemblyProductRaw.
            get { return AssemblyProductRaw; }
        }

        /// <summary>
        /// アセンブリのバージョン(アセンブリが無ければ空文字)
        /// </summary>
        public static string AssemblyVersion
        {
            // This is the assembly version, which can differ from the file version that
            // GetAssemblyFileVersion reads.
            get { return MainAssembly?.GetName().Version?.ToString() ?? string.Empty; }
        }

        /// <summary>
        /// AssemblyCompany 属性の値(属性が無ければ空文字)
        /// </summary>
        public static string AssemblyCompany
        {
            get
            {
                var attr = MainAssembly?.GetCustomAttribute<AssemblyCompanyAttribute>();
                return attr?.Company ?? string.Empty;
            }
        }

        /// <summary>
        /// 頭に prefix を付けたファイルバージョン (例 "R" + "1.2.3.4" → "R1.2.3.4")。アセンブリが無ければ prefix だけ
        /// </summary>
        public static string GetAssemblyFileVersion(string prefix)
        {
            var location = MainAssembly?.Location;
            // Location is empty for assemblies loaded from bytes. FileVersion can be null without
            // a version resource. Either way, only the prefix is returned.
            var fileVersion = string.IsNullOrEmpty(location) ? null : System.Diagnostics.FileVersionInfo.GetVersionInfo(location).FileVersion;
            return prefix + (fileVersion ?? string.Empty);
        }
    }
}
