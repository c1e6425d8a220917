/*
 * Wraps a PythonToolController in a provider that can rebuild the controller and pass on its
 * Started notification. Initialize stores the user setting and tears down any earlier controller.
 * It then creates a new one, subscribes to its Started event and initializes it, in that order.
 * Because of that order, a start result reported during initialization already reaches subscribers
 * of this provider's Started event. FitCurve forwards straight to the current controller, so
 * Initialize must run first. Dispose detaches and disposes the controller through the same helper
 * that Initialize uses.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// PythonTool プロバイダ
    /// </summary>
    public class PythonToolProvider : IDisposable
    {
        #region メンバ

        /// <summary>
        /// ログ操作用のAction
        /// </summary>
        private Action<object, ILogObject> WriteLog = (sender, obj) => { };

        /// <summary>
        /// ユーザ設定情報
        /// </summary>
        private UserSetting userSetting = null;

        /// <summary>
        /// PythonToolコントローラ
        /// </summary>
        private PythonToolController pythonToolController = null;

        /// <summary>
        /// 開始イベント
        /// </summary>
        public event Action<bool, string> Started = (result, msg) => { };

        #endregion

        #region コンストラクタ

        /// <summary>
        /// PythonTool プロバイダ
        /// </summary>
        public PythonToolProvider()
        {
        }

        /// <summary>
        /// Replaces the no-op logging action that the parameterless constructor keeps.
        /// </summary>
        public PythonToolProvider(Action<object, ILogObject> logAction)
        {
            this.WriteLog = logAction;
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// ユーザ設定情報
        /// </summary>
        public UserSetting UserSetting
        {
            get
            {
                return userSetting;
            }
            set
            {
                userSetting = value;
            }
        }

        /// <summary>
        /// PythonTool
        /// </summary>
        public PythonToolController PythonToolController
        {
            get
            {
                return pythonToolController;
            }
            set
            {
                pythonToolController = value;
            }
        }
        #endregion

        #region 初期化設定

        /// <summary>
        /// PythonToolを初期化する
        /// </summary>
        public void Initialize(UserSetting userSetting, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, CurveFitSetting curveFitSetting)
        {
            this.UserSetting = userSetting;
            DisposeController();
            pythonToolController = new PythonToolController();
            // The handler is attached before the controller's Initialize, so a Started raised from
            // inside that call is still passed on.
            pythonToolController.Started += new Action<bool, string>(PythonToolController_Started);

            pythonToolController.Initialize(userSetting, pythonSetting, curveFitSetting);
        }

        /// <summary>
        /// PythonToolController Startedイベント
        /// </summary>
        /// <param name="result"></param>
        /// <param name="msg"></param>
        private void PythonToolController_Started(bool result, string msg)
        {
            // Started has a no-op default handler, so it can be raised without a null check.
            this.Started(result, msg);
        }
        #endregion


        #region 破棄
        /// <summary>
        /// コントローラ破棄
        /// </summary>
        private void DisposeController()
        {
            if (pythonToolController != null)
            {
                // A newly built delegate still removes the earlier subscription, because delegate
                // equality compares the target and the method, not the delegate instance.
                pythonToolController.Started -= new Action<bool, string>(PythonToolController_Started);
                pythonToolController.Dispose();
            }
        }
        #endregion


        #region PythonToolController呼び出しメソッド
        /// <summary>
        /// データ増殖時のフィッティングを実行する
        /// </summary>
        /// <returns></returns>
        public List<IFitParameter> FitCurve(List<List<float>> xValsList, List<List<float>> yValsList, int formulaNumber)
        {
            // The controller field starts null and is only set by Initialize, so calling this
            // first throws a NullReferenceException.
            return pythonToolController.FitCurve(xValsList, yValsList, formulaNumber);
        }
        #endregion

        #region IDisposable メンバー

        public void Dispose()
        {
            DisposeController();
        }
        #endregion

    }
}
