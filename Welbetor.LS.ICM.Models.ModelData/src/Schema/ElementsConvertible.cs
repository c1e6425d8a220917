using System;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 自分のファイルを持つ <see cref="ElementsConvertible"/>
    /// </summary>
    [Serializable]
    public abstract class ElementsConvertibleFile : ElementsConvertible
    {
        /// <summary>
        /// 保存先のファイルパス
        /// </summary>
        public abstract string GetFilePath();

        /// <summary>
        /// ファイル情報
        /// </summary>
        public abstract FileInformation FileInformation { get; set; }

        /// <summary>
        /// ファイルに保存する（パスがnullなら <see cref="GetFilePath"/>）
        /// </summary>
        public void Save(string path = null)
        {
            ICMSchemaUtil.Save(path ?? this.GetFilePath(), this.GetElement());
        }

        /// <summary>
        /// ファイルから読み込む（パスがnullなら <see cref="GetFilePath"/>）。ファイルにない値は現在の値のまま
        /// </summary>
        public void Load(string path = null)
        {
            SetElement(ICMSchemaUtil.Load(path ?? this.GetFilePath()), ICMSchemaUtil.NS);
        }
    }
}
