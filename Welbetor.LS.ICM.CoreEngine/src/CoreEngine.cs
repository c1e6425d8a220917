using System;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.CoreEngine
{
    /// <summary>
    /// コアエンジンのタイプ
    /// </summary>
    public enum CoreEngineType
    {
        /// <summary>
        /// アプリと同居させる.
        /// </summary>
        Local,
        /// <summary>
        /// 別OSで動かすコアエンジンを制御するコアエンジン(リモートサーバーで動作する想定)
        /// </summary>
        Service_Server,
        /// <summary>
        /// 別OSで動いているCoreを操作するためにアプリで動くCoreEngine
        /// </summary>
        Service_Client,
    }

    /// <summary>
    /// サーバー、クライアントCoreで使用するインターフェース.
    /// </summary>
    public interface ICoreEngine : IDisposable
    {
        /// <summary>
        /// CoreEngineのタイプを返します。
        /// </summary>
        CoreEngineType EngineType { get; }

        /// <summary>
        /// AppModelへの出入口です。
        /// </summary>
        AppModel AppModel { get; set; }

        /// <summary>
        /// 初期化します.
        /// </summary>
        /// <returns>初期化成功可否</returns>
        bool InitializeModule();
    }

    /// <summary>
    /// クライアントCoreで使用するインターフェース
    /// </summary>
    public interface IClientCoreEngine : ICoreEngine
    {
        /// <summary>
        /// 通信経路を構築時の状態に戻す要求を隠しに行きます。
        /// </summary>
        void ResetCommunicationMethod();

        /// <summary>
        /// 通信経路をサーバー向けに分離します.
        /// </summary>
        void SetCommunicationMethod();

    }


}
