/*
 * Runs ICM initialization as a status loop. LoaderICM.InitializeICM is called again while it
 * reports InitializeStart or AdiminAutoUpdateSuccess. The WPF application is shut down on
 * DoShutDown, and the method returns on InitalizeSuccess.
 */
using System.Windows;

namespace Welbetor.LS.ICM.StartUpView
{
    // StartUpViewにロードがないため追加
    public class ModuleLoader
    {
        public void Initialize(CQ1ArgumentModel argsModel)
        {
            var status = EInitializeICMStatus.InitializeStart;
            while (true)
            {
                switch (status)
                {
                    case EInitializeICMStatus.DoShutDown:
                        // Shutdown only queues the application's exit, so the return is what ends
                        // the loop.
                        Application.Current.Shutdown();
                        return;
                    case EInitializeICMStatus.InitalizeSuccess:
                        return;
                    case EInitializeICMStatus.InitializeStart:// first load
                        // The returned status picks the next branch; continue re-enters the switch
                        // with it.
                        status = LoaderICM.InitializeICM(argsModel);
                        continue;
                    // 管理ツールからの機能アップデートの場合、アプリケーションを終了しない
                    case EInitializeICMStatus.AdiminAutoUpdateSuccess:
                        status = LoaderICM.InitializeICM(argsModel);
                        continue;
                    default: break;
                }
            }
        }


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:未使用のパラメーターを削除", Justification = "<保留中>")]
        private void InitializeManualControlMode()
        {
        }
    }
}
