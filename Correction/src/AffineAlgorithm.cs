namespace Correction
{
    /// <summary>
    /// アルゴリズム(0：位置のみ、1：位置・方向・倍率補正). AffineTransAnalyzer pairs by centre only
    /// for v1 and by centre and minimum rectangle otherwise.
    /// </summary>
    public enum AffineAlgorithm
    {
        v1,
        v2,
    }
}
