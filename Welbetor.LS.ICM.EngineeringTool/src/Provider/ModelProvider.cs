using System.IO;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Provider
{
    /// <summary>
    /// 装置構成を提供します。
    /// </summary>
    public class ModelProvider
    {
        /// <summary>
        /// システム設定フォルダの装置構成を読み込みます。
        /// </summary>
        public EquipmentConfiguration GetModelData()
        {
            // Each call goes through EquipmentConfiguration.Load; this provider keeps no copy of
            // the result between calls.
            return EquipmentConfiguration.Load(Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));
        }
    }
}
