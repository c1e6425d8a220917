/*
 * Builds combo box choices for pinhole turret combinations. Each choice is a list of pinhole disks
 * whose display text joins every disk's ToString with no separator. The ICM and CV1000 factories
 * differ only in which EquipmentConfiguration set they wrap, and each inner set becomes one
 * choice.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>ピンホールターレットのコンボボックス用コレクションクラス</summary>
    public class PinholeDiskCombiViewModel : List<PinholeDisk>
    {
        public override string? ToString()
        {
            return string.Concat(this.Select(disk => disk.ToString()).ToArray());
        }


        /// <summary>
        /// Disks count as equal when their PositionNumber matches. The hash is that number, so
        /// equal disks hash alike.
        /// </summary>
        internal class PinholeDiskComparer : IEqualityComparer<PinholeDisk>
        {
            public bool Equals(PinholeDisk? x, PinholeDisk? y)
            {
#pragma warning disable CS8604 // Null 参照引数の可能性があります。
                return x.PositionNumber == y.PositionNumber;
#pragma warning restore CS8604 // Null 参照引数の可能性があります。
            }

            public int GetHashCode(PinholeDisk obj)
            {
                return obj.PositionNumber;
            }
        }

        /// <summary>
        /// 　ピンホールターレットのコンボボックスへ設定するコレクションを取得します。(ICM用)
        /// </summary>
        public static List<PinholeDiskCombiViewModel> MakePinholeDiskSelectionICM()
        {
            var selectionList = new List<PinholeDiskCombiViewModel>();
            var setList = EquipmentConfiguration.GetICMPinholeDisksSet();
            foreach (var newList in setList)
            {
                // AddRange keeps the disk order of the set, and with it the order of the display
                // text.
                var s = new PinholeDiskCombiViewModel();
                s.AddRange(newList);
                selectionList.Add(s);
            }
            return selectionList;
        }

        /// <summary>
        /// 　ピンホールターレットのコンボボックスへ設定するコレクションを取得します。(CV1000用)
        /// </summary>
        public static List<PinholeDiskCombiViewModel> MakePinholeDiskSelectionCV1000()
        {
            var selectionList = new List<PinholeDiskCombiViewModel>();
            var setList = EquipmentConfiguration.GetCV1000PinholeDisksSet();
            foreach (var newList in setList)
            {
                var s = new PinholeDiskCombiViewModel();
                s.AddRange(newList);
                selectionList.Add(s);
            }

            return selectionList;
        }
    }
}
