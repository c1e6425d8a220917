/*
 * Describes a machine model's limits: the light source types it takes, and the maximum numbers of
 * emission filters, objective lenses and camera ports. CV1000 and ICM are preset public static
 * instances with mutable properties. A change made through either preset is seen by every caller
 * that uses it.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// 機種により、利用できる光源やフィルタなどの数を管理するクラスです。
    /// </summary>
    public class MachineDataDefine
    {
        public MachineDataDefine(List<System.Type> settingLightSourceTypeList, int maxEmissionFilter, int maxObjectiveLens, int maxCameraPort)
        {
            this.settingLightSourceTypeList = settingLightSourceTypeList;
            this.maxEmissionFilter = maxEmissionFilter;
            this.maxObjectiveLens = maxObjectiveLens;
            this.maxCameraPort = maxCameraPort;
        }

        private List<System.Type> settingLightSourceTypeList;

        private int maxEmissionFilter;

        private int maxObjectiveLens;

        private int maxCameraPort;

        /// <summary>
        /// これは、AdminToolのユーザー設定テーブルから引き算すべき数です。
        /// たとえば、Laser3本とLamp1本なら、Laser x 3, Lamp x 1のようになります。
        /// </summary>
        public List<System.Type> SettingLightSourceTypeList { get => settingLightSourceTypeList; set => settingLightSourceTypeList = value; }

        /// <summary>
        /// 実際に設置見込みの光源の数です。
        /// Laser3本とLamp1本なら、合計は4になります。
        /// </summary>
        public int MaxLightSource
        {
            get
            {
                // A null list counts as no light sources.
                if (settingLightSourceTypeList == null) return 0;
                
                // One entry per installed source. CV1000 lists Laser three times and Lamp once,
                // giving 4; ICM gives 5.
                return settingLightSourceTypeList.Count;
            }
        }

        // 蛍光フィルタの数を外部から参照するためのプロパティ
        public int MaxEmissionFilter { get => maxEmissionFilter; set => maxEmissionFilter = value; }

        // 対物レンズの数
        public int MaxObjectiveLens { get => maxObjectiveLens; set => maxObjectiveLens = value; }

        // カメラポートを呼出し元から切り替えられるようにする
        public int MaxCameraPort { get => maxCameraPort; set => maxCameraPort = value; }

        /// <summary>
        /// These are declared before the presets because static field initializers run in textual
        /// order. If they came later, the preset lists would be filled with null.
        /// </summary>
        static System.Type Laser = typeof(Laser);
        static System.Type Lamp = typeof(Lamp);

        /// <summary>
        /// Arguments after the list, in order: 6 emission filters, 6 objective lenses, 2 camera
        /// ports. ICM below uses 10, 6 and 2.
        /// </summary>
        public static MachineDataDefine CV1000 = new MachineDataDefine(new List<System.Type>() { Laser, Laser, Laser, Lamp },
            6, 6, 2);
        public static MachineDataDefine ICM = new MachineDataDefine(new List<System.Type>() { Laser, Laser, Laser, Laser, Lamp},10, 6, 2);
    }
}
