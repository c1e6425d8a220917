/*
 * Checks that the objective lenses the revolver reports at positions 1 to 6 match the lens list in
 * the equipment configuration. ObjectiveLensAutomaticDetection chooses between an automatic and a
 * manual check. The automatic check rebuilds each lens's RevolverPosition from the type code read
 * at each position. The manual check keeps the configured positions, only compares codes, and
 * marks mismatches through IsExistBitValue. A mismatch raises the recognition error for the mode
 * in use, while an exception during either check is only logged, so a failing check does not stop
 * the sequence item.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// レボルバの対物レンズ自動判別
    /// </summary>
    public class ActionItemAutoDetectionLens : ActionItem
    {
        private EquipmentConfiguration equipmentConfiguration;
        private IUtility deviceUtility;
        private IExtendedDeviceManageable measurementManagerExtended;
        /// <summary>
        /// When true, CheckLensManual reads nothing from the revolver and reports a match.
        /// </summary>
        private bool useDummySerialDevices;

        /// <summary>
        /// レボルバの位置数
        /// </summary>
        private const int revolverPositionCount = 6;

        public EquipmentConfiguration EquipmentConfiguration
        {
            get { return this.equipmentConfiguration; }
            set { this.equipmentConfiguration = value; }
        }

        public IUtility DeviceUtility
        {
            get { return this.deviceUtility; }
            set { this.deviceUtility = value; }
        }

        public IExtendedDeviceManageable MeasurementManagerExtended
        {
            get { return this.measurementManagerExtended; }
            set { this.measurementManagerExtended = value; }
        }

        public bool UseDummySerialDevices
        {
            get { return this.useDummySerialDevices; }
            set { this.useDummySerialDevices = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionItemAutoDetectionLens()
        {
        }

        /// <summary>
        /// シーケンス実行処理
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>処理後の結果</returns>
        public override ExecResult Exec(int index)
        {
            try
            {
                // Exceptions from either check, including a device read that throws, are logged
                // here and not rethrown, so execution still reaches base.Exec().
                try
                {
                    if (EquipmentConfiguration.ObjectiveLensAutomaticDetection)
                    {
                        // 自動判別
                        if (!CheckLensAuto())
                        {
                            //制御装置と認識対物レンズが一致しない場合の、エラーダイアログ
                            Provider.Current.RaiseError(AlarmDefines.ObjectiveLensRecognitionError, true);
                        }
                    }
                    else
                    {
                        // 手動判別
                        if (!CheckLensManual())
                        {
                            //制御装置と認識対物レンズが一致しない場合の、エラーダイアログ
                            Provider.Current.RaiseError(AlarmDefines.ObjectiveLensRecognitionErrorManual, true);
                        }
                    }
                }
                catch (System.Exception ex2)
                {
                    //エラー表示しない、ログ残すのみ
                    Provider.Current.WriteLog(new OperationLog { Information = "Lens AutoDetection Error :" + ex2.Message });
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            return base.Exec();
        }

        /// <summary>
        /// レボルバ自動判別
        /// </summary>
        /// <returns>True:認識した対物ﾚﾝｽﾞ数がﾚﾎﾞﾙﾊﾞ装着数を認識対物ﾚﾝｽﾞに登録してるか　False:認識した対物ﾚﾝｽﾞ数がﾚﾎﾞﾙﾊﾞ装着数を認識対物ﾚﾝｽﾞに未登録のものがあった</returns>
        private bool CheckLensAuto()
        {
            // 全対物ﾚﾝｽﾞを未認識状態に
            foreach (ObjectiveLens lens in this.EquipmentConfiguration.ObjectiveLenses)
            {
                // Clearing every position first means a lens found at none of the six positions
                // ends with RevolverPosition null, and every IsExistBitValue flag starts the check
                // as true.
                lens.RevolverPosition = null;
                lens.IsExistBitValue = true;
            }

            // intReffNum counts occupied positions and intCountInstalledLens counts those whose
            // code matched a configured lens; the check passes only when the two are equal.
            int intReffNum = 0;
            int intCountInstalledLens = 0;
            for (int intTryCount = 1; intTryCount <= revolverPositionCount; intTryCount++)
            {

                int objectTypeBit = (int)this.MeasurementManagerExtended.DeviceMSRevolverExtended.GetObjType(intTryCount);

                switch (objectTypeBit)
                {
                    case 0: //対物ﾚﾝｽﾞが未挿入 
                    // Codes 0 and 0x3F are both treated as empty positions and are neither counted
                    // nor matched.
                    case 0x3F: //6ﾎﾟｼﾞｼｮﾝ目が空ﾎﾟｼﾞｼｮﾝ　BNC変換ﾎﾞｰﾄﾞ対応
                        break;

                    default:
                        intReffNum++;
                        foreach (ObjectiveLens lens in this.EquipmentConfiguration.ObjectiveLenses)
                        {
                            // Only the first lens in list order with an equal BitValue gets the
                            // position; if the same code appears at two positions, that lens keeps
                            // the later position but both positions count as matched.
                            if (objectTypeBit == lens.BitValue)
                            {
                                lens.RevolverPosition = intTryCount;
                                intCountInstalledLens++;
                                break;
                            }
                        }
                        break;
                }
            }

            // For example, codes A, 0, B, 0x3F, C, 0 with only A and B configured give 3 occupied
            // and 2 matched, so the result is false.
            return (intReffNum == intCountInstalledLens);
        }

        /// <summary>
        /// レボルバ手動判別
        /// </summary>
        /// <returns>True:認識したレシピの対物ﾚﾝｽﾞサイズとをﾚﾎﾞﾙﾊﾞ装着数が一致する  ゴースト対物ﾚﾝｽﾞは設定ｵﾌﾞｼﾞｪｸﾄ外の値に対し一致不一致比べない  False:不一致</returns>
        private bool CheckLensManual()
        {
            bool bResult = true;

            // With dummy devices no comparison is made and the result stays true.
            if (this.UseDummySerialDevices == false)
            {
                for (int intTryCount = 1; intTryCount <= revolverPositionCount; intTryCount++)
                {
                    int objectTypeBit = (int)this.MeasurementManagerExtended.DeviceMSRevolverExtended.GetObjType(intTryCount);

                    foreach (ObjectiveLens lens in this.EquipmentConfiguration.ObjectiveLenses)
                    {
                        // A lens with no RevolverPosition never equals a position number and is
                        // skipped, and a position with no configured lens is not checked at all.
                        if (intTryCount == lens.RevolverPosition && objectTypeBit != lens.BitValue)
                        {
                            bResult = false;
                            // This method only clears IsExistBitValue; within this class only
                            // CheckLensAuto sets it back to true.
                            lens.IsExistBitValue = false;
                        }
                    }
                }
            }
            return bResult;
        }
    }
}
