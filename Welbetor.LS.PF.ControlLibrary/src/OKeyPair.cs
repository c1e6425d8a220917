using System;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// キーペア(別の構造)
    /// </summary>
    [Serializable]
    public class OKeyPair
    {
        /// <summary>
        /// 一意な値
        /// </summary>
        public string nonce
        {
            // Plain serializable values only. Unlike KeyPair, there are no live key objects to
            // export before serialization or rebuild afterwards.
            get;
            set;
        }

        /// <summary>
        /// キーのサイズ
        /// </summary>
        public int KeySize
        {
            get;
            set;
        }

        /// <summary>
        /// パブリックキー
        /// </summary>
        public string PublicKey
        {
            get;
            set;
        }

        /// <summary>
        /// 秘密キー
        /// </summary>
        public string PrivateKey
        {
            get;
            set;
        }
    }
}
