namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// 補正関数 (y = f(x)) の共通インターフェースです。
  /// Written for the build (no part holds it): the members that LinerFunction, PowerFunction and
  /// SquareFunction implement.
  /// </summary>
  public interface IFunction
  {
    /// <summary>関数の表示名</summary>
    string Caption { get; }

    /// <summary>x から y を求める</summary>
    double CalcY(double x);

    /// <summary>y から x を求める</summary>
    double CalcX(double y);
  }
}
