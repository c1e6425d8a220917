using System;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData {
  /// <summary>
  /// メタデータコンバータのインターフェース
  /// </summary>
  public interface IMetaDataConvertor {
    /// <summary>変換対象名</summary>
    String Target { get; }
    /// <summary>コンバータバージョン（エンジニア文字列のみで便宜的に付ける）</summary>
    String Version { get; }
    /// <summary>進捗イベント</summary>
    event Action<int, int, String> ProgressChanged;

    /// <summary>
    /// インスタンスの複製を作ります
    /// </summary>
    /// <returns>インスタンスの複製</returns>
    IMetaDataConvertor CopyInstance();

    /// <summary>作成可能か判断します（作成不可はnot ok、それ以外はok）</summary>
    /// <param name="path">データのパス</param>
    /// <returns>作成可能の判定結果</returns>
    ResultObj CanConvert(String path);

    /// <summary>再作成が必要のフラグを計算します</summary>
    /// <param name="path">データのパス</param>
    /// <param name="metaDataPath">メタデータのパス</param>
    /// <param name="convParam">変換条件</param>
    /// <returns>再作成が必要（true）か否(false)</returns>
    Boolean CheckReConvert(String path, String metaDataPath, Object[] convParam);

    /// <summary>
    /// MeasurementRecipe.xmlから再生成が必要かを取得
    /// </summary>
    /// <param name="path">タイル画像を置く場所</param>
    /// <param name="metaDataPath">MetaDataを配置する場所</param>
    /// <returns>再生成が必要かを取得</returns>
    Boolean? CheckReConvertFromTile(String path, String metaDataPath);

    /// <summary>
    /// データのハッシュを作成する
    /// </summary>
    /// <param name="path">データフォルダのパス</param>
    /// <returns>ハッシュ文字列</returns>
    String CreateHash(String path);

    /// <summary>
    /// データをメタデータに変換する
    /// </summary>
    /// <param name="path">データフォルダのパス</param>
    /// <param name="parameter">メタデータ作成時に必要な変換情報</param>
    /// <returns>変換結果</returns>
    ResultObj Convert(String path, MetaDataConvertParameter parameter);

    /// <summary>変換をストップする</summary>
    void Stop();

    /// <summary>Convert()の第2引数であるparameterを生成して返す</summary>
    /// <param name="convertUser">MetaDataのConvertUserに入れるパラメータ</param>
    /// <param name="convertMachineIP">MetaDataのConvertMachineIPに入れるパラメータ</param>
    /// <param name="convParam">便宜用パラメータ</param>
    /// <returns>変換情報</returns>
    MetaDataConvertParameter CreateParameter(String convertUser, String convertMachineIP, Object[] convParam);
  }
}
