namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// キーペア関連のユーティリティ
    /// </summary>
    public static class KeyPairUtil
    {
        /// <summary>
        /// DataProtection情報を読み込んで復号してKeyPairにして返します
        /// </summary>
        /// <param name="rpxmlstr">アクティベーション情報ファイルから読み込んだDataProtection</param>
        /// <param name="optionalEntropy">復号に使用するシャッフルキー</param>
        /// <returns>復号したキーペア</returns>
        public static KeyPair GetKeyPair(string rpxmlstr, byte[] optionalEntropy)
        {
            // アクティベーション記録ファイル読み込み
            var dataProtection = DataProtection.Deserialize(rpxmlstr);

            // エンティティの復号
            dataProtection.Unprotect(optionalEntropy);

            // エンティティをデシリアライズ
            return KeyPair.Deserialize(dataProtection.UserData);
        }
    }
}
