using System.Diagnostics;

namespace Welbetor.LS.ICM.EngineeringTool
{
    /// <summary>
    /// フォルダをエクスプローラーで開きます。
    /// </summary>
    public static class ExplorerLauncher
    {
        public static void Launch(string folderPath)
        {
            // The path is wrapped in quotes so that a folder name containing spaces reaches
            // explorer as a single argument.
            Process.Start("explorer.exe", "\"" + folderPath + "\"");
        }
    }
}
