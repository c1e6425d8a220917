using System;
using System.Linq.Expressions;

namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// ジェネリック型の算術演算
  /// Written for the build (no part holds it): only the members that MinMax calls.
  /// </summary>
  public static class GenericOperator
  {
    public static class Operator<T>
    {
      private static readonly Func<T, T, T> subtract = Create();

      private static Func<T, T, T> Create()
      {
        var a = Expression.Parameter(typeof(T), "a");
        var b = Expression.Parameter(typeof(T), "b");
        return Expression.Lambda<Func<T, T, T>>(Expression.Subtract(a, b), a, b).Compile();
      }

      /// <summary>
      /// a - b (T の減算演算子を使う)
      /// </summary>
      public static T Subtract(T a, T b)
      {
        return subtract(a, b);
      }
    }
  }
}
