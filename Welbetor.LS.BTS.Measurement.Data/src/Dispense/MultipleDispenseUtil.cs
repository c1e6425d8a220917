/*
 * Collects named dispense settings, checks that they all share the same assay and source plate
 * layouts and the same destination wells, and turns each one into lists of transfer operations for
 * every assay/source plate pair. Add fills two parallel lists, and Arrange must run afterwards
 * because it sets the plate counts and the arranged dictionary that the query and volume methods
 * read. The first added setting is the reference for every layout check and also supplies plate
 * sizes and well coverage. Per-well volumes are summed from the "Volume" detail of the Aspirate
 * and Dispense steps, and each dispensed amount is capped at the aspirated one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.BTS.Measurement.Data.Dispense
{
    /// <summary>
    /// 多重分注をサポートするユーティリティです。
    /// </summary>
    public class MultipleDispenseUtil
    {
        /// <summary>
        /// Aspirate動作の名前。
        /// </summary>
        private static readonly string DISPENSEPROCESS_ASPIRATE = "Aspirate";

        /// <summary>
        /// Dispense動作の名前。
        /// </summary>
        private static readonly string DISPENSEPROCESS_DISPENSE = "Dispense";

        /// <summary>
        /// 容量設定の名前。
        /// </summary>
        private static readonly string DETAILSETTING_VOLUME = "Volume";

        /// <summary>
        /// 試薬の種類を識別するための名前のリスト。<see cref="Add(string, DispenseSetting)"/>メソッドで追加されます。
        /// </summary>
        private List<string> dispenseSettingNames = new List<string>();

        /// <summary>
        /// <see cref="Add(string, DispenseSetting)"/>で追加された分注情報を、<see cref="dispenseSettingNames"/>に対応するインデクスで格納するリスト。
        /// </summary>
        private List<DispenseSetting> dispenseSettings = new List<DispenseSetting>();

        /// <summary>
        /// 整理された分注情報。
        /// キーは試薬の種類を識別するための名前、値はアッセイプレートとソースプレートの組ごとの、その試薬をある置き場からある置き場へ移すための命令のリスト。
        /// </summary>
        private Dictionary<string, List<DispenseOperation>[,]> arrangedDispenseSetting;

        /// <summary>
        /// 行き先となる置き場の数。
        /// </summary>
        private int destinationPlateCount;

        /// <summary>
        /// 元となる置き場の数。
        /// </summary>
        private int sourcePlateCount;


        /// <summary>
        /// 試薬の種類の識別用の名前。
        /// </summary>
        public List<string> DispenseSettingNames
        {
            // Returns the live list rather than a copy, so entries added or removed through it
            // change what Arrange later sees.
            get { return dispenseSettingNames; }
        }

        /// <summary>
        /// 分注情報。
        /// </summary>
        public List<DispenseSetting> DispenseSettings
        {
            get { return dispenseSettings; }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public MultipleDispenseUtil()
        {
        }

        /// <summary>
        /// 分注情報を追加します。
        /// </summary>
        /// <param name="name">分注情報の名前を入力します。</param>
        /// <param name="dispenseSetting">分注情報を入力します。</param>
        public void Add(string name, DispenseSetting dispenseSetting)
        {
            // Name and setting are appended together, so index i in both lists refers to the same
            // entry. A repeated name is accepted here and simply gets a second entry.
            dispenseSettingNames.Add(name);
            dispenseSettings.Add(dispenseSetting);
        }

        /// <summary>
        /// 分注情報を検証して整理し、試薬の種類ごとに、ある置き場からある置き場へ移すための命令を作ります。
        /// </summary>
        /// <exception cref="Welbetor.LS.BTS.Measurement.Data.Dispense.MultipleDispenseUtilException">整理中にエラーが発生したとき。</exception>
        public void Arrange()
        {
            // At least one setting is required because index 0 is the reference for every
            // comparison that follows.
            if (dispenseSettings.Count < 1)
            {
                throw new MultipleDispenseUtilException("No dispense settings added in MultipleDispenseUtil object.");
            }
            // Results are built in a local dictionary and stored in the fields only at the end. A
            // throw partway through therefore leaves any earlier arrangement and plate counts
            // unchanged.
            Dictionary<string, List<DispenseOperation>[,]> arrangedDispenseSetting = new Dictionary<string, List<DispenseOperation>[,]>();
            DispenseSetting firstDispenseSetting = dispenseSettings[0];
            // The first setting's plate lists are the reference that every later setting is
            // compared against, position by position.
            List<DestinationWellMapping> firstAssayPlates = firstDispenseSetting.DestinationWellMapping;
            List<SourceWellMapping> firstSourcePlates = firstDispenseSetting.SourceWellMapping;
            List<DispenseOperation>[,] firstDispenseOperations = MakeDispenseOperations(firstDispenseSetting);
            arrangedDispenseSetting[dispenseSettingNames[0]] = firstDispenseOperations;
            for (int i = 1; i < dispenseSettings.Count; ++i)
            {
                DispenseSetting ds = dispenseSettings[i];
                List<DestinationWellMapping> assayPlates = ds.DestinationWellMapping;
                // Plates are matched by position: both settings need the same number of plates,
                // and each plate at the same index needs the same Rows and Columns. For example,
                // two 8x12 assay plates in one setting and one 8x12 plate in another fails the
                // count test.
                if (firstAssayPlates.Count != assayPlates.Count)
                {
                    throw new MultipleDispenseUtilException("Assay plate list is not matched with other dispense setting.");
                }
                for (int x = 0; x < firstAssayPlates.Count; ++x)
                {
                    if (firstAssayPlates[x].Rows != assayPlates[x].Rows || firstAssayPlates[x].Columns != assayPlates[x].Columns)
                    {
                        throw new MultipleDispenseUtilException("Assay plate list is not matched with other dispense setting.");
                    }
                }
                List<SourceWellMapping> sourcePlates = ds.SourceWellMapping;
                if (firstSourcePlates.Count != sourcePlates.Count)
                {
                    throw new MultipleDispenseUtilException("Source plate list is not matched with other dispense setting.");
                }
                // Source plates get the same count and size checks as the assay plates. Only the
                // plate sizes are compared here; which source wells are used may still differ
                // between settings.
                for (int x = 0; x < firstSourcePlates.Count; ++x)
                {
                    if (firstSourcePlates[x].Rows != sourcePlates[x].Rows || firstSourcePlates[x].Columns != sourcePlates[x].Columns)
                    {
                        throw new MultipleDispenseUtilException("Source plate list is not matched with other dispense setting.");
                    }
                }
                // Once the layouts match, each assay/source pair must produce lists of the same
                // length, with the same destination row and column at each position. The order is
                // fixed by the row-by-row scan in MakeDispenseOperations, so equal well sets line
                // up index by index.
                List<DispenseOperation>[,] dispenseOperations = MakeDispenseOperations(ds);
                for (int numAssayPlate = 0; numAssayPlate < firstAssayPlates.Count; ++numAssayPlate)
                {
                    for (int numSourcePlate = 0; numSourcePlate < firstSourcePlates.Count; numSourcePlate++)
                    {
                        List<DispenseOperation> firstOperationList = firstDispenseOperations[numAssayPlate, numSourcePlate];
                        List<DispenseOperation> operationList = dispenseOperations[numAssayPlate, numSourcePlate];
                        if (firstOperationList.Count != operationList.Count)
                        {
                            throw new MultipleDispenseUtilException("Dispensing well list is not matched with other dispense setting.");
                        }
                        for (int j = 0; j < firstOperationList.Count; ++j)
                        {
                            DestinationWell firstDestinationWell = firstOperationList[j].DestinationWell;
                            DestinationWell destinationWell = operationList[j].DestinationWell;
                            if (firstDestinationWell.Row != destinationWell.Row || firstDestinationWell.Column != destinationWell.Column)
                            {
                                throw new MultipleDispenseUtilException("Dispensing well list is not matched with other dispense setting.");
                            }
                        }
                    }
                }
                // Indexer assignment means a setting whose name repeats an earlier one replaces
                // that entry's operations instead of throwing. This also applies when the repeated
                // name belongs to index 0.
                arrangedDispenseSetting[dispenseSettingNames[i]] = dispenseOperations;
            }
            // Counts come from the first setting, which every other setting has now been shown to
            // match.
            this.destinationPlateCount = firstAssayPlates.Count;
            this.sourcePlateCount = firstSourcePlates.Count;
            this.arrangedDispenseSetting = arrangedDispenseSetting;
        }

        /// <summary>
        /// アッセイプレート数を取得します。
        /// </summary>
        /// <returns>アッセイプレート数。</returns>
        public int GetDestinationPlateCount()
        {
            // Before Arrange has run this returns 0, the field's default.
            return this.destinationPlateCount;
        }

        /// <summary>
        /// ソースプレート数を取得します。
        /// </summary>
        /// <returns>ソースプレート数。</returns>
        public int GetSourcePlateCount()
        {
            return this.sourcePlateCount;
        }

        /// <summary>
        /// 分注先プレート上のウェル数を取得します。
        /// </summary>
        /// <param name="plateIndex">行き先プレートの番号。</param>
        /// <param name="rows">行数を格納する変数。</param>
        /// <param name="cols">列数を格納する変数。</param>
        public void GetWellNumberOfDestinationPlate(int plateIndex, out int rows, out int cols)
        {
            // An index at or past the count yields 0 rows and 0 columns. That includes every index
            // before Arrange, because the count is still 0 then. Otherwise the size is read from
            // the first setting, which Arrange has already matched against the rest.
            if (plateIndex < this.destinationPlateCount)
            {
                rows = dispenseSettings[0].DestinationWellMapping[plateIndex].Rows;
                cols = dispenseSettings[0].DestinationWellMapping[plateIndex].Columns;
            }
            else
            {
                rows = 0;
                cols = 0;
            }
        }

        /// <summary>
        /// 分注元プレート上のウェル数を取得します。
        /// </summary>
        /// <param name="plateIndex">ソースプレートの番号。</param>
        /// <param name="rows">行数を格納する変数。</param>
        /// <param name="cols">列数を格納する変数。</param>
        public void GetWellNumberOfSourcePlate(int plateIndex, out int rows, out int cols)
        {
            if (plateIndex < this.sourcePlateCount)
            {
                rows = dispenseSettings[0].SourceWellMapping[plateIndex].Rows;
                cols = dispenseSettings[0].SourceWellMapping[plateIndex].Columns;
            }
            else
            {
                rows = 0;
                cols = 0;
            }
        }


        /// <summary>
        /// 指定された分注情報の整理済みの命令を取得します。
        /// </summary>
        /// <param name="dispenseSettingName">分注情報の名前。</param>
        /// <returns>アッセイプレート番号とソースプレート番号で引く命令のリストの配列。未整理か名前が存在しない場合<c>null</c>。</returns>
        public List<DispenseOperation>[,] GetDispenseOperations(string dispenseSettingName)
        {
            // Returns null both before Arrange and for a name that was never arranged.
            if (arrangedDispenseSetting == null || !arrangedDispenseSetting.ContainsKey(dispenseSettingName))
            {
                return null;
            }
            return arrangedDispenseSetting[dispenseSettingName];
        }

        /// <summary>
        /// 測定設定が分注設定に適合しているか確認します。
        /// </summary>
        /// <param name="mes">測定設定データ。</param>
        /// <param name="destinationPlateIndex">アッセイプレートの番号。</param>
        /// <returns>測定設定データの分注設定に適合している場合<c>true</c>、そうでない場合<c>false</c>。</returns>
        /// <exception cref="Welbetor.LS.BTS.Measurement.Data.Dispense.MultipleDispenseUtilException">測定設定データが分注設定を持たないとき。</exception>
        /// <remarks>
        /// thisによって保持されている命令に基づいて、分注したい全てのウェルの座標を作る。
        /// 次に、それと測定設定データによって保持されている全てのターゲットウェルの座標を比較する。
        /// もし、測定設定データの全てのターゲットウェルの座標が分注したいウェルの範囲内に入っていたら、<c>true</c>を返す。
        /// 入っていなかったら<c>false</c>を返す。
        /// </remarks>
        public bool CheckDispenseWell(MeasurementSetting mes, int destinationPlateIndex)
        {
            // The assay plate's size must equal the measurement setting's Rows and Columns
            // exactly. Otherwise the method returns false without looking at any wells.
            DestinationWellMapping destPlateMap = dispenseSettings[0].DestinationWellMapping[destinationPlateIndex];
            if (destPlateMap.Rows != mes.Rows || destPlateMap.Columns != mes.Columns)
            {
                return false;
            }
            // Only the first setting's operations are used. Arrange has verified that every
            // setting has the same destination wells for each plate pair, so this one setting
            // stands for all of them.
            List<DispenseOperation>[,] dispenseOperations = GetDispenseOperations(dispenseSettingNames[0]);
            HashSet<Welbetor.LS.BTS.Measurement.Data.TargetWell> dispenseWellSet = new HashSet<Welbetor.LS.BTS.Measurement.Data.TargetWell>();
            // Destination wells of this assay plate are gathered across all source plates, because
            // a target well may be filled from any of them.
            for (int j = 0; j < this.sourcePlateCount; ++j)
            {
                foreach (DispenseOperation op in dispenseOperations[destinationPlateIndex, j])
                {
                    dispenseWellSet.Add(new Welbetor.LS.BTS.Measurement.Data.TargetWell
                    {
                        Row = op.DestinationWell.Row,
                        Column = op.DestinationWell.Column
                    });
                }
            }
            // The timeline is checked only after the plate-size test. A size mismatch therefore
            // returns false even when the measurement setting has no dispense timeline.
            Timeline timeline = mes.GetDispenseTimeline();
            if (timeline == null)
            {
                throw new MultipleDispenseUtilException("Measurement setting does not contain dispense setting.");
            }
            // Every target well must be among the dispensed wells, but dispensed wells that are
            // not targets are ignored. For example, if row 1, columns 1 to 12 are dispensed, a
            // target at (1,3) passes and a target at (2,1) returns false.
            foreach (Welbetor.LS.BTS.Measurement.Data.TargetWell t in timeline.WellSequence.EnumTargetWell(mes.Rows, mes.Columns))
            {
                if (!dispenseWellSet.Contains(t))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 全てのアッセイプレートとソースプレートについて、ウェルごとの液量を計算します。
        /// </summary>
        /// <param name="destinationPlateVolumes">アッセイプレートごとの、ウェルごとの分注液量を格納する変数。</param>
        /// <param name="sourcePlateVolumes">ソースプレートごとの、ウェルごとの吸引液量を格納する変数。</param>
        public void ComputeLiquidVolume(out Dictionary<WellIndex, LiquidVolume>[] destinationPlateVolumes, out Dictionary<WellIndex, LiquidVolume>[] sourcePlateVolumes)
        {
            // One dictionary per plate is created up front and shared across the plate-pair calls.
            // A source plate's dictionary collects aspirations from every assay plate, and an
            // assay plate's dictionary collects dispenses from every source plate.
            Dictionary<WellIndex, LiquidVolume>[] destinationVolumes = new Dictionary<WellIndex, LiquidVolume>[this.destinationPlateCount];
            Dictionary<WellIndex, LiquidVolume>[] sourceVolumes = new Dictionary<WellIndex, LiquidVolume>[this.sourcePlateCount];
            for (int i = 0; i < this.destinationPlateCount; i++)
            {
                destinationVolumes[i] = new Dictionary<WellIndex, LiquidVolume>();
            }
            for (int j = 0; j < this.sourcePlateCount; j++)
            {
                sourceVolumes[j] = new Dictionary<WellIndex, LiquidVolume>();
            }
            for (int numAssayPlate = 0; numAssayPlate < this.destinationPlateCount; numAssayPlate++)
            {
                for (int numSourcePlate = 0; numSourcePlate < this.sourcePlateCount; numSourcePlate++)
                {
                    // Passing null as the filter makes every operation count.
                    ComputeLiquidVolumeForEachPlate(numAssayPlate, numSourcePlate, destinationVolumes[numAssayPlate], sourceVolumes[numSourcePlate], null);
                }
            }
            sourcePlateVolumes = sourceVolumes;
            destinationPlateVolumes = destinationVolumes;
        }

        /// <summary>
        /// 測定設定データのターゲットウェルに限って、指定されたアッセイプレートとソースプレートのウェルごとの液量を計算します。
        /// </summary>
        /// <param name="mes">測定設定データ。</param>
        /// <param name="destinationPlateIndex">アッセイプレートの番号。</param>
        /// <param name="destinationPlateVolume">アッセイプレート上のウェルごとの分注液量を格納する変数。</param>
        /// <param name="sourcePlateVolumes">ソースプレートごとの、ウェルごとの吸引液量を格納する変数。</param>
        /// <exception cref="Welbetor.LS.BTS.Measurement.Data.Dispense.MultipleDispenseUtilException">測定設定データが分注設定を持たないとき。</exception>
        public void ComputeLiquidVolume(MeasurementSetting mes, int destinationPlateIndex, out Dictionary<WellIndex, LiquidVolume> destinationPlateVolume, out Dictionary<WellIndex, LiquidVolume>[] sourcePlateVolumes)
        {
            // This single destination dictionary is shared by the calls for all source plates, so
            // amounts reaching the same well from different source plates add up.
            Dictionary<WellIndex, LiquidVolume> destinationVolume = new Dictionary<WellIndex, LiquidVolume>();
            Dictionary<WellIndex, LiquidVolume>[] sourceVolumes = new Dictionary<WellIndex, LiquidVolume>[this.sourcePlateCount];
            for (int j = 0; j < this.sourcePlateCount; j++)
            {
                sourceVolumes[j] = new Dictionary<WellIndex, LiquidVolume>();
            }
            Timeline timeline = mes.GetDispenseTimeline();
            if (timeline == null)
            {
                throw new MultipleDispenseUtilException("Measurement setting does not contain dispense setting.");
            }
            // Target wells are converted to WellIndex so that lookups use WellIndex's row/column
            // equality. Filtering is done by destination well, so a source well's aspiration
            // counts only for operations whose destination is a target.
            HashSet<WellIndex> targetWells = new HashSet<WellIndex>();
            foreach (Welbetor.LS.BTS.Measurement.Data.TargetWell t in timeline.WellSequence.EnumTargetWell(mes.Rows, mes.Columns))
            {
                targetWells.Add(new WellIndex(t.Row, t.Column));
            }
            for (int numSourcePlate = 0; numSourcePlate < this.sourcePlateCount; numSourcePlate++)
            {
                ComputeLiquidVolumeForEachPlate(destinationPlateIndex, numSourcePlate, destinationVolume, sourceVolumes[numSourcePlate], targetWells);
            }
            destinationPlateVolume = destinationVolume;
            sourcePlateVolumes = sourceVolumes;
        }


        /// <summary>
        /// 分注設定から、アッセイプレートとソースプレートの組ごとの命令のリストを生成します。
        /// </summary>
        /// <param name="ds">分注設定情報。このメソッドがこの引数を変更することはないです。</param>
        /// <returns>アッセイプレート番号とソースプレート番号で引く命令のリストの配列。</returns>
        private List<DispenseOperation>[,] MakeDispenseOperations(DispenseSetting ds)
        {
            // The array dimensions come from this setting's own plate lists. Arrange compares them
            // with the first setting's only after this method has built the array.
            int assayPlateCount = ds.DestinationWellMapping.Count;
            int sourcePlateCount = ds.SourceWellMapping.Count;
            List<DispenseOperation>[,] dispenseOperations = new List<DispenseOperation>[assayPlateCount, sourcePlateCount];
            for (int numAssayPlate = 0; numAssayPlate < assayPlateCount; numAssayPlate++)
            {
                DestinationWellMapping assayPlate = ds.DestinationWellMapping[numAssayPlate];
                for (int numSourcePlate = 0; numSourcePlate < sourcePlateCount; numSourcePlate++)
                {
                    SourceWellMapping sourcePlate = ds.SourceWellMapping[numSourcePlate];
                    List<DispenseOperation> operationList = new List<DispenseOperation>();
                    // Positions are scanned 1-based, row by row, so a 2x3 plate yields the order
                    // (1,1), (1,2), (1,3), (2,1), (2,2), (2,3). Arrange relies on this order when
                    // it compares lists position by position.
                    for (int i = 1; i <= assayPlate.Rows; i++)
                    {
                        for (int j = 1; j <= assayPlate.Columns; j++)
                        {
                            DestinationWell destinationWell = assayPlate.GetWell(i, j);
                            SourceWell sourceWell;
                            // A position is skipped when the assay plate has no well there, or
                            // when the source plate has no well matching the destination well's
                            // Index. Short-circuit evaluation means FindWell runs only when
                            // destinationWell is not null.
                            if (destinationWell == null || (sourceWell = sourcePlate.FindWell(destinationWell.Index)) == null)
                            {
                                continue;
                            }
                            // The processing steps are looked up by the assay plate index and the
                            // row/column position. The source plate index plays no part in this
                            // lookup, so every source plate pairing at that position gets the same
                            // steps.
                            TargetWell targetWell = ds.OperationParameter[numAssayPlate].GetWell(i, j);
                            operationList.Add(new DispenseOperation(destinationWell, sourceWell, targetWell));
                        }
                    }
                    dispenseOperations[numAssayPlate, numSourcePlate] = operationList;
                }
            }
            return dispenseOperations;
        }


        /// <summary>
        /// 指定されたアッセイプレートと分注元プレートに関して、分注を行う液量を計算します。
        /// </summary>
        /// <param name="destinationPlateIndex">入力パラメタのアッセイプレート番号。</param>
        /// <param name="sourcePlateIndex">入力パラメタの分注元プレート番号。</param>
        /// <param name="destinationPlateVolume">分注先プレート上の行き先ウェルにおける分注液量を格納する変数。</param>
        /// <param name="sourcePlateVolume">分注元プレート上の元ウェルにおける吸引液量を格納する変数。</param>
        /// <param name="destinationWells">対象となる行き先ウェルのインデクス集合。<c>null</c>の場合は全てのウェルが対象。</param>
        private void ComputeLiquidVolumeForEachPlate(int destinationPlateIndex, int sourcePlateIndex,
            Dictionary<WellIndex, LiquidVolume> destinationPlateVolume,
            Dictionary<WellIndex, LiquidVolume> sourcePlateVolume,
            HashSet<WellIndex> destinationWells)
        {
            // Distinct stops a repeated name from being processed twice. The dictionary holds only
            // one array per name, so without it a duplicate would double that setting's volumes.
            foreach (string settingName in dispenseSettingNames.Distinct())
            {
                List<DispenseOperation>[,] destinationSourceDispenseArray = arrangedDispenseSetting[settingName];
                foreach (DispenseOperation op in destinationSourceDispenseArray[destinationPlateIndex, sourcePlateIndex])
                {
                    WellIndex curDestinationWell = new WellIndex(op.DestinationWell.Row, op.DestinationWell.Column);
                    if (destinationWells != null && !destinationWells.Contains(curDestinationWell))
                    {
                        continue;
                    }
                    WellIndex curSourceWell = new WellIndex(op.SourceWell.Row, op.SourceWell.Column);
                    // hasValue1 records whether an Aspirate volume was found, and hasValue2
                    // whether a Dispense volume was found. Every Aspirate step with a Volume adds
                    // to the source well. Only the last value read is kept for the cap, and a
                    // later Aspirate step without a Volume resets hasValue1 to false.
                    bool hasValue1 = false;
                    bool hasValue2 = false;
                    decimal aspirateVolumeValue = 0;
                    decimal dispenseVolumeValue = 0;
                    foreach (DispenseProcess dispenseProcess in op.Processes.DispenseProcess)
                    {
                        if (dispenseProcess.Name == DISPENSEPROCESS_ASPIRATE)
                        {
                            hasValue1 = ComputeVolumeForEachWellGetVolume(dispenseProcess, out aspirateVolumeValue);
                            if (hasValue1)
                            {
                                ComputeVolumeForEachWellSetVolume(curSourceWell, sourcePlateVolume, aspirateVolumeValue);
                            }
                        }
                        else if (dispenseProcess.Name == DISPENSEPROCESS_DISPENSE)
                        {
                            hasValue2 = ComputeVolumeForEachWellGetVolume(dispenseProcess, out dispenseVolumeValue);
                        }
                    }
                    // A destination well gets volume only when both an Aspirate and a Dispense
                    // volume were found, and the dispensed amount never exceeds the aspirated one.
                    // For example, aspirate 10 with dispense 15 adds 10, while aspirate 10 with
                    // dispense 5 adds 5.
                    if (hasValue1 && hasValue2)
                    {
                        if (dispenseVolumeValue > aspirateVolumeValue)
                        {
                            dispenseVolumeValue = aspirateVolumeValue;
                        }
                        ComputeVolumeForEachWellSetVolume(curDestinationWell, destinationPlateVolume, dispenseVolumeValue);
                    }
                }
            }
        }


        /// <summary>
        /// 容量設定から値を取得します。
        /// </summary>
        /// <param name="process">分注動作情報。</param>
        /// <param name="volumeValue">値を格納する変数。</param>
        /// <returns>値を取得できた場合<c>true</c>、取得できなかった場合<c>false</c>。</returns>
        private bool ComputeVolumeForEachWellGetVolume(DispenseProcess process, out decimal volumeValue)
        {
            volumeValue = 0;
            // The first detail named "Volume" is used, and any later ones with the same name are
            // ignored.
            DetailSetting detailSetting = process.DetailSetting.Find(x => x.Name == DETAILSETTING_VOLUME);
            // 容量設定が見つからない場合は何もせず終了します。
            if (detailSetting == null)
            {
                return false;
            }
            volumeValue = detailSetting.Value;
            return true;
        }

        /// <summary>
        /// 容量を加算します。
        /// </summary>
        /// <param name="wellIndex">ウェルのインデックス。</param>
        /// <param name="plateVolume">ウェルごとの液量の辞書。</param>
        /// <param name="volumeValue">容量</param>
        private void ComputeVolumeForEachWellSetVolume(WellIndex wellIndex, Dictionary<WellIndex, LiquidVolume> plateVolume, decimal volumeValue)
        {
            // LiquidVolume is a struct, so the stored value is copied out, changed and written
            // back. Without the write-back the dictionary would keep the old amount. For example,
            // 5 followed by 3 leaves 8.
            if (plateVolume.ContainsKey(wellIndex))
            {
                LiquidVolume tmp = plateVolume[wellIndex];
                tmp.Volume += volumeValue;
                plateVolume[wellIndex] = tmp;
            }
            else
            {
                plateVolume[wellIndex] = new LiquidVolume(wellIndex, volumeValue);
            }
        }

        /// <summary>
        /// ある置き場からある置き場へ移すための命令を表す構造体。
        /// </summary>
        public struct DispenseOperation
        {
            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="destWell">行き先の置き場を指定します。</param>
            /// <param name="srcWell">元の置き場を指定します。</param>
            /// <param name="processes">分注の手順を持つターゲットウェルを指定します。</param>
            /// <seealso cref="Welbetor.LS.BTS.Measurement.Data.DestinationWell"/>
            /// <seealso cref="Welbetor.LS.BTS.Measurement.Data.SourceWell"/>
            public DispenseOperation(DestinationWell destWell, SourceWell srcWell, TargetWell processes)
                : this()
            {
                // The chained this() initializes the struct first, which older C# versions require
                // before auto-properties can be assigned in a struct constructor.
                DestinationWell = destWell;
                SourceWell = srcWell;
                Processes = processes;
            }

            /// <summary>
            /// 行き先となる置き場を保持するプロパティ。
            /// </summary>
            public DestinationWell DestinationWell
            {
                get;
                set;
            }

            /// <summary>
            /// 元となる置き場を保持するプロパティ。
            /// </summary>
            public SourceWell SourceWell
            {
                get;
                set;
            }

            /// <summary>
            /// 分注の手順を持つターゲットウェルを保持するプロパティ。
            /// </summary>
            public TargetWell Processes
            {
                get;
                set;
            }
        }

        /// <summary>
        /// ウェルに付けたインデックスを表す構造体。
        /// </summary>
        public struct WellIndex
        {
            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="row">行数。</param>
            /// <param name="column">列数。</param>
            public WellIndex(int row, int column)
                : this()
            {
                Row = row;
                Column = column;
            }

            /// <summary>
            /// 行数。
            /// </summary>
            public int Row
            {
                get;
                set;
            }

            /// <summary>
            /// 列数。
            /// </summary>
            public int Column
            {
                get;
                set;
            }


            /// <summary>
            /// 文字列表現を取得します。
            /// </summary>
            /// <returns>"行数,列数" という形式の文字列表現。</returns>
            public override String ToString()
            {
                return string.Format("{0},{1}", Row, Column);
            }

            /// <summary>
            /// ハッシュコードを返します。
            /// </summary>
            /// <returns>独自のハッシュコード。</returns>
            public override int GetHashCode()
            {
                // Row*1000+Column keeps hash codes distinct while columns stay below 1000. For
                // example, (2,5) gives 2005. Any collisions beyond that only cost lookup speed,
                // because Equals compares both coordinates.
                return Row * 1000 + Column;
            }

            /// <summary>
            /// 同値性を判定します。
            /// </summary>
            /// <param name="obj">比較対象。</param>
            /// <returns>行数・列数が同じだった場合、<c>true</c>。</returns>
            public override bool Equals(object obj)
            {
                // Equality compares only Row and Column, so any two instances with the same
                // coordinates match as dictionary and set keys.
                if (obj is WellIndex)
                {
                    WellIndex other = (WellIndex)obj;
                    return this.Row == other.Row && this.Column == other.Column;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 液量を表す構造体。
        /// </summary>
        public struct LiquidVolume
        {
            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="wellIndex">ウェルのインデックス。</param>
            /// <param name="volume">液量をμL単位で指定します。</param>
            public LiquidVolume(WellIndex wellIndex, decimal volume)
                : this()
            {
                // The well index is repeated inside the value, so each entry carries its own
                // coordinates even after it is taken out of the dictionary.
                WellIndex = wellIndex;
                Volume = volume;
            }

            /// <summary>
            /// ウェルのインデックス。
            /// </summary>
            public WellIndex WellIndex
            {
                get;
                set;
            }

            /// <summary>
            /// 液量をμL単位で保持するプロパティ。
            /// </summary>
            public decimal Volume
            {
                get;
                set;
            }
        }
    }
}
