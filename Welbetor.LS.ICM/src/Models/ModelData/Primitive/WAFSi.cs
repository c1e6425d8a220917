/*
 * Tracks the well, area and field of each imaging position and steps through them in order. WAFSi
 * carries the indices and object references for one field. WAFSiManage holds the ordered list and
 * a cursor, incIndex, that IncrementIndex advances and wraps. The counting and lookup methods read
 * the entry under the cursor, then count or search the entries that share its well or area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public class WAFSi
    {
        private int wellIndex;
        private int areaIndex;
        private int areaIndexCount;
        private int eachFieldIndex;//area内で何番目のインデックスか
        private int fieldIndex;
        private int fieldIndexCount;

        private Well well;
        private Area area;
        private Field field;
        private MeasurementSettingSubItem measurementSettingSubItem;

        private Well sameSettingUsingWell;//同じ測定設定を使用した先行Wellを保持

        public WAFSi()
        {
        }

        public int WellIndex
        {
            get { return wellIndex; }
            set { wellIndex = value; }
        }

        public int AreaIndex
        {
            get { return areaIndex; }
            set { areaIndex = value; }
        }

        public int AreaIndexCount
        {
            get { return areaIndexCount; }
            set { areaIndexCount = value; }
        }

        public int FieldIndex
        {
            get { return fieldIndex; }
            set { fieldIndex = value; }
        }

        public int FieldIndexCount
        {
            get { return fieldIndexCount; }
            set { fieldIndexCount = value; }
        }

        /// <summary>
        /// GetCenterFieldWAFSi compares EachFieldIndex - 1 with the area's center index, so this
        /// value counts from 1.
        /// </summary>
        public int EachFieldIndex
        {
            get { return eachFieldIndex; }
            set { eachFieldIndex = value; }
        }


        public Well Well
        {
            get { return well; }
            set { well = value; }
        }

        public Area Area
        {
            get { return area; }
            set { area = value; }
        }

        public Field Field
        {
            get { return( field); }
            set { field = value; }
        }

        public MeasurementSettingSubItem MeasurementSettingSubItem
        {
            get { return measurementSettingSubItem; }
            set { measurementSettingSubItem = value; }
        }

        public Well SameSettingUsingWell
        {
            get { return sameSettingUsingWell; }
            set { sameSettingUsingWell = value; }
        }

        bool usesSameSettingParWell = false;
        public bool UsesSameSettingParWell
        {
            get { return usesSameSettingParWell; }
            set {usesSameSettingParWell = value;}
        }

        public override string ToString()
        {
            // Example: well 2, area 1 and field 5 give "W2A1F5".
            return "W" + WellIndex.ToString() + "A" + AreaIndex.ToString() + "F" + FieldIndex.ToString();
        }
    }
}

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public class WAFSiManage
    {
        private List<WAFSi> wafSiList;

        public WAFSiManage(List<WAFSi> list, ImagingProtocol mes)
        {
            // MeasurementSetting must be assigned first, because the WAFSiList setter reads its Z
            // bottom position. With the order reversed, the setter would throw
            // NullReferenceException.
            this.MeasurementSetting = mes;
            this.WAFSiList = list;
        }

        public List<WAFSi> WAFSiList
        {
            get { return wafSiList; }
            private set
            {
                // Every entry's Area gets the same bottom offset: the protocol's absolute bottom
                // in microns, with a null name.
                ZPosition initialRelativZPosition = new ZPosition() { Value_um = MeasurementSetting.ZSetting.BottomAbs_um };
                wafSiList = value;
                foreach (var data in wafSiList)
                    data.Area.ZBottomOffset = initialRelativZPosition;
            }
        }

        public ImagingProtocol MeasurementSetting { get; set; }

        public int GetIndexWellCount()
        {
            int result = 0;
            int indexInc = 0;
            // Counts runs of equal WellIndex, not distinct values: 1,1,2,2,3 gives 3, and 1,2,1
            // also gives 3. A leading run with index 0 is not counted, since indexInc starts at 0,
            // so 0,0,1 gives 1.
            foreach (var data in WAFSiList)
            {
                if (data.WellIndex != indexInc)
                {
                    indexInc = data.WellIndex;
                    result++;
                }
            }
            return result;
        }

        int incIndex = 0;//インデックス処理用
        public void IncrementIndex()
        {
            // Example with three entries: the cursor goes 0, 1, 2, then back to 0.
            incIndex++;
            if (WAFSiList.Count() == incIndex)
            {
                incIndex = 0;

            }
        }

        public int GetIndexAreaCountForRec()
        {
            // Areas are counted as runs within the current entry's well, the same way
            // GetIndexWellCount counts wells. On an empty list this indexer throws
            // ArgumentOutOfRangeException, as do the other cursor methods.
            var siListSameWell = WAFSiList[incIndex];

            var wellList = WAFSiList.Where(item => siListSameWell.WellIndex == item.WellIndex).ToList();//Well単位で同じものをリストアップ

            var result = 0;
            var indexInc = 0;
            foreach (var data in wellList)
            {
                if (data.AreaIndex != indexInc)
                {
                    indexInc = data.AreaIndex;
                    result++;
                }
            }
            return result;
        }

        public int GetIndexAreaCountForPreview()
        {
            // Preview always reports a single area.
            return 1;
        }

        public int GetIndexFieldCount()
        {
            var siListSameArea = WAFSiList[incIndex];

            // Counts the entries whose well and area both match the current entry, which is the
            // number of fields in that area.
            var areaList = WAFSiList.Where(item => siListSameArea.WellIndex == item.WellIndex
                                                && siListSameArea.AreaIndex == item.AreaIndex).ToList();//Area単位で同じものをリストアップ
            return areaList.Count();
        }

        public WAFSi GetCurrentFieldWAFSi()
        {
            return WAFSiList[incIndex];
        }

        public WAFSi GetCenterFieldWAFSi()
        {
            var siIndexManageCur = WAFSiList[incIndex];
            int index = siIndexManageCur.Area.GetCenterFieldIndex();
            Func<WAFSi, bool> isTargetField = item => item.WellIndex == siIndexManageCur.WellIndex
                                                   && item.AreaIndex == siIndexManageCur.AreaIndex;

            // Single throws InvalidOperationException unless exactly one field of the current area
            // has an EachFieldIndex one more than the center index.
            return WAFSiList.Where(isTargetField).ToList().Where(item => item.EachFieldIndex - 1 == index).Single();
        }
    }

}
