/*
 * Holds the objective lens currently at the revolver. Setting a different lens object raises
 * CurrentObjectiveLensChanged on the WPF dispatcher thread, and the setter blocks until the
 * handlers finish.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// MSRlvolverModel
    /// </summary>
    public class MSRevolverModel
    {
        #region イベント

        /// <summary>
        /// <see cref="CurrentObjectiveLens"/>のアップデートイベント
        /// </summary>
        public event EventHandler CurrentObjectiveLensChanged =
                                (sender, arg) => { };

        #endregion

        #region フィールド

        private ObjectiveLens currentObjectiveLens;

        #endregion
        #region プロパティ

        /// <summary>
        /// MSリボルバ類のポジションの取得、設定
        /// </summary>
        /// <remarks>
        /// 値を設定する際にはイベントが発火される
        /// </remarks>
        public ObjectiveLens CurrentObjectiveLens
        {
            get
            {
                return this.currentObjectiveLens;
            }

            set
            {
                // The same reference always has the same RevolverPosition, so only a new object
                // fires the event. Setting null over null stays silent, while a distinct object at
                // the same position still fires.
                if (this.currentObjectiveLens == value
                    && this.currentObjectiveLens?.RevolverPosition == value?.RevolverPosition)
                {
                    this.currentObjectiveLens = value;

                    //  同じオブジェクト 発火しない
                    return;
                }

                this.currentObjectiveLens = value;
                // Needs a running WPF Application, because Application.Current is null otherwise.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    this.CurrentObjectiveLensChanged(this, EventArgs.Empty)));
            }
        }
        #endregion        
    }
}
