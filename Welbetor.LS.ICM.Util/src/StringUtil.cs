namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// 文字列のユーティリティ
  /// Written for the build (no part holds it): only the members that ModelData calls.
  /// </summary>
  public static class StringUtil
  {
    /// <summary>
    /// 文字列のハッシュ値 (FNV-1a)。string.GetHashCode と違い、プロセスや実行環境によらず同じ値になるので、ファイルに保存して比較できる。
    /// </summary>
    public static int GetHashCode(string str)
    {
      unchecked
      {
        uint hash = 2166136261;
        foreach (char c in str)
        {
          hash = (hash ^ c) * 16777619;
        }
        return (int)hash;
      }
    }
  }
}
