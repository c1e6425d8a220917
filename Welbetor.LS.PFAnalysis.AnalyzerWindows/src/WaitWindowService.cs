/*
 * Shows and hides a busy overlay through OverlayWindow and remembers whether one is showing, so a
 * repeated Show or Hide does nothing. The service can be paused, and while it is paused both calls
 * are ignored.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class WaitWindowService
    {
        private OverlayWindow _overlayWindow;

        private bool _isWindowVisibile;

        private bool _isServicePaused;

        public WaitWindowService()
        {

        }
        public void Show(FrameworkElement element)
        {
            if(_isServicePaused)
            {
                return;
            }

            if (!_isWindowVisibile)
            {
                ThreadHelper.ExecuteAllDispatcherRequests();

                this._overlayWindow = OverlayWindow.ShowWindowAsync(element);

                _isWindowVisibile = true;
            }
        }
        public void Hide()
        {
            if (_isServicePaused)
            {
                return;
            }

            if (this._overlayWindow != null && this._isWindowVisibile)
            {
                ThreadHelper.ExecuteAllDispatcherRequests();

                // The visible flag is cleared only when this posted action runs on the application
                // dispatcher, so until then Show still treats the window as visible and does
                // nothing.
                Action action = () =>
                {
                    _overlayWindow.Dispatcher.InvokeShutdown();
                    _isWindowVisibile = false;
                };

                Application.Current?.Dispatcher?.BeginInvoke(action, DispatcherPriority.Normal);
            }

        }

        //For Bug 40340 : This service is not ended even though it doesn't know whether to start. 
        public void PauseService()
        {
            // While the service is paused, a window that is already shown stays up, because Hide
            // also returns early.
            this._isServicePaused = true;
        }

        //For Bug 40340 : This service is not ended even though it doesn't know whether to start. 
        public void ResumeService()
        {
            this._isServicePaused = false;
        }
    }
}
