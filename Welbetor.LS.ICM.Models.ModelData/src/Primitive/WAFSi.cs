/*
 * Each entry describes one field position by its well, area and field indices, together with the
 * Well, Area and Field objects it belongs to, and WAFSiManage walks a list of these entries with a
 * cursor. Constructing WAFSiManage stores the imaging protocol and then sets each entry's area
 * bottom offset, taken from the area's own absolute bottom or else the protocol's default.
 * IncrementIndex moves the cursor and wraps it to the start. The count and lookup methods answer
 * relative to the entry at the cursor, so their results change as it moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive 
{
    //⇒継承するとJsonに「サロゲートキー：$○○○」が付与されてしまい、ICMManagerの文言を上書きしてしまう。非継承にした。
    public class WAFSi : ICloneable
    {
        private int wellIndex;
        private int areaIndex;
        private int areaIndexCount;
        /// <summary>
        /// GetCenterFieldWAFSi compares this index as EachFieldIndex - 1 against the zero-based
        /// center index list.
        /// </summary>
        private int eachFieldIndex;
        private int fieldIndex;
        private int fieldIndexCount;

        private Well well;
        private Area area;
        private Field field;

        private MeasurementSettingSubItem measurementSettingSubItem;//フィールドごとに測定の設定が可能になったので、このクラスのリストを使用しているモジュールではこのプロパティは全て未使用に。
        private Well sameSettingUsingWell;
        private bool usesSameSettingParWell;
        public WAFSi() { }
        /// <summary>
        /// Index of Well.
        /// </summary>
        public int WellIndex
        {
            get { return this.wellIndex; }
            set { this.wellIndex = value; }
        }
        /// <summary>
        ///  Index of Area in Well.
        /// </summary>
        public int AreaIndex
        {
            get { return this.areaIndex; } 
            set { this.areaIndex = value; }
        }
        /// <summary>
        ///  Count of areas in Well.
        /// </summary>
        public int AreaIndexCount
        {
            get { return this.areaIndexCount; }
            set { this.areaIndexCount = value; }
        }
        /// <summary>
        /// Index of Field.
        /// </summary>
        public int FieldIndex
        {
            get { return this.fieldIndex; }
            set { this.fieldIndex = value; }
        }
        /// <summary>
        ///Count of fields in Area
        /// </summary>
        public int FieldIndexCount
        {
            get { return this.fieldIndexCount; }
            set { this.fieldIndexCount = value; }
        }
        /// <summary>
        /// Index of the body before Field is split by Surfera.
        /// </summary>
        public int EachFieldIndex
        {
            get { return this.eachFieldIndex; }
            set { this.eachFieldIndex = value; }
        }
        /// <summary>
        /// Well schema.
        /// </summary>
        public Well Well
        {
            get { return this.well; }
            set { this.well = value; }
        }
        /// <summary>
        /// Area schema.
        /// </summary>
        public Area Area
        {
            get { return this.area; }
            set { this.area = value; }
        }
        /// <summary>
        /// Field schema.
        /// </summary>
        public Field Field
        {
            get { return this.field; }
            set { this.field = value; }
        }

        /// <summary>
        /// Setting of acquisition.
        /// </summary>
        public MeasurementSettingSubItem MeasurementSettingSubItem
        {
            get { return this.measurementSettingSubItem; }
            set { measurementSettingSubItem = value; }
        }
        /// <summary>
        /// Setting same.
        /// </summary>
        public Well SameSettingUsingWell
        {
            get { return this.sameSettingUsingWell; }
            set { sameSettingUsingWell = value; }
        }
        /// <summary>
        /// Use the setting same.
        /// </summary>
        public bool UsesSameSettingParWell
        {
            get { return this.usesSameSettingParWell; }
            set { usesSameSettingParWell = value; }
        }
        public override string ToString()
        {
            // Gives a short label, for example W1A2F3 for well 1, area 2, field 3.
            return "W"+WellIndex+"A"+AreaIndex+"F"+FieldIndex;
        }
        /// <summary>
        /// Clone the WAFSimetadata.
        /// </summary>
        /// <returns>object</returns>
        public object Clone()
        {
            // MemberwiseClone copies the indices and the flag. Each referenced object is then
            // replaced by the result of its own Clone, and a null reference stays null through the
            // null-conditional call.
            WAFSi copy = this.MemberwiseClone() as WAFSi;

            copy.Well = this.Well?.Clone() as Well;
            copy.Area = this.Area?.Clone() as Area;
            copy.Field = this.Field?.Clone() as Field;
            copy.MeasurementSettingSubItem = this.MeasurementSettingSubItem?.Clone() as MeasurementSettingSubItem;
            copy.SameSettingUsingWell = this.SameSettingUsingWell?.Clone() as Well;

            return copy;
        }
    }
    public class WAFSiManage
    {
        private List<WAFSi> wafSiList;
        /// <summary>
        /// Cursor into WAFSiList that starts at 0; only IncrementIndex moves it, and the lookup
        /// methods read it.
        /// </summary>
        private int incIndex;
        public WAFSiManage(List<WAFSi> list,ImagingProtocol mes) {
            // MeasurementSetting must be assigned before WAFSiList, because the list setter reads
            // MeasurementSetting.ZSetting.BottomAbs_um.
            MeasurementSetting = mes;
            WAFSiList = list;
        }
        /// <summary>
        /// WAFSi(Wellに含まれるAreaに含まれるField)のListを取得/設定します。
        /// </summary>
        public List<WAFSi> WAFSiList
        {
            get { return wafSiList; }
            private set
            {
                // ZPosition is a struct, so each assignment below stores its own copy of this
                // default and no two areas share it.
                ZPosition areaOffsetBottomSubstitution = new ZPosition()
                {
                    Value_um = MeasurementSetting.ZSetting.BottomAbs_um//標準値をセット
                };
                wafSiList = value;
                foreach (WAFSi wafsi in wafSiList)
                {
                    // Changes the Area objects of the passed entries in place. An area whose
                    // BottomAbs_um is 250 gets a ZBottomOffset of 250 µm, and an area without one
                    // gets the protocol's BottomAbs_um.
                    wafsi.Area.ZBottomOffset = wafsi.Area.BottomAbs_um.HasValue ? new ZPosition() { Value_um = wafsi.Area.BottomAbs_um.Value} : areaOffsetBottomSubstitution;
                }
            }
        }

        /// <summary>
        /// Gets or sets the measurement setting.
        /// </summary>
        /// <value>
        /// The measurement setting.
        /// </value>
        public ImagingProtocol MeasurementSetting { get; set; }

        /// <summary>
        /// Counts each point in list order where WellIndex differs from the last index seen,
        /// starting from 0, so well indices 1,1,2,2,3 give 3. The count follows list order and
        /// relies on the entries of one well being adjacent.
        /// </summary>
        public int GetIndexWellCount()
        {
            int result = 0;
            int index = 0;
            foreach (WAFSi item in WAFSiList)
            {
                if (item.WellIndex != index)
                {
                    index = item.WellIndex;
                    result++;
                }
            }
            return result;
        }

        public void IncrementIndex()
        {
            // With three entries the cursor goes 0, 1, 2 and then back to 0.
            incIndex++;
            if (WAFSiList.Count() == incIndex) incIndex = 0;
        }

        /// <summary>
        /// Gets the index area count for recipe.
        /// ここでは、AreaIndexCountは計算する。
        /// </summary>
        /// <returns></returns>
        public int GetIndexAreaCountForRec()
        {
            // Restricts the list to the current entry's well, then counts changes of AreaIndex the
            // same way GetIndexWellCount counts wells, so area indices 1,1,2,3 give 3. The count
            // is derived from the list, not read from AreaIndexCount.
            var WAFSi = WAFSiList[incIndex];
            var where = WAFSiList.Where((item) => WAFSi.WellIndex == item.WellIndex).ToList();
            int result = 0;
            int index = 0;
            foreach (WAFSi item in where)
            {
                if (item.AreaIndex != index)
                {
                    index = item.AreaIndex;
                    result++;
                }
            }
            return result;
        }

        public int GetIndexAreaCountForPreview()
        {
            // Always returns 1, whatever the list holds.
            return 1;
        }

        public int GetIndexFieldCount()
        {
            // Number of entries that share both the current entry's well index and area index,
            // that is, the fields in the current area.
            var WAFSi = WAFSiList[incIndex];
            return WAFSiList.Where((item) => WAFSi.WellIndex == item.WellIndex && WAFSi.AreaIndex == item.AreaIndex).ToList().Count();
        }

        public WAFSi GetCurrentFieldWAFSi()
        {
            // Returns the list entry itself, so changes to it are visible through the list.
            return WAFSiList[incIndex];
        }

        public WAFSi GetCenterFieldWAFSi()
        {
            int[] centerIndexList;
            var wafsi = WAFSiList[incIndex];
            // The center object supplies the X, Y and BottomOffset used below, and centerIndexList
            // holds the indices matched against EachFieldIndex - 1. First throws
            // InvalidOperationException if no entry of the current area matches.
            var center = wafsi.Area.GetAroundTheCenterField(out centerIndexList);

            //現在と同じWellIndex・AreaIndexで、Centerに存在するもののうち、EachFieldIndexの昇順のTopを取得。
            var target = WAFSiList
                .Where((item) => item.WellIndex == wafsi.WellIndex && item.AreaIndex == wafsi.AreaIndex && centerIndexList.Contains(item.EachFieldIndex - 1))
                .OrderBy((item) => item.EachFieldIndex)
                .ToList()
                .First()
                .Clone() as WAFSi;

            // Only the cloned entry's Field gets the center's X, Y and BottomOffset. It keeps the
            // well, area and EachFieldIndex of the lowest matching entry.
            target.Field.X = center.X;
            target.Field.Y = center.Y;
            target.Field.BottomOffset = center.BottomOffset;

            return target;
        }

    }
}
