/// <summary>
/// アラーム番号がある列挙体
/// </summary>
public enum AlarmDefines
{
    #region CellVoyager8000アラーム
    /// <summary>
    /// SW0004WA1001 タイムラプス実行中の例外発生
    /// </summary>
    TIMELAPS_PROCESS_EXCEPTION = 1001,

    /// <summary>
    /// SW0004WA1002 プレビュー実行中の例外発生
    /// </summary>
    PREVIEW_PROCESS_EXCEPTION = 1002,

    /// <summary>
    /// SW0004WA1003 保存用スレッドが異常終了
    /// </summary>
    IMAGEWRITER_THREAD_EXCEPTION = 1003,

    /// <summary>
    /// SW0004WA1004 「画質はそのまま、該当画像の保存容量を大きくする」が選択されている場合の警告メッセージ参照
    /// </summary>
    OUT_OF_MEMORY_EXCEPTION = 1004,

    /// <summary>
    /// SW0004WA1005 画像解析（イメージ解析）オペレーション実行中の動画作製において、
    /// 異常が発生し、目的とする動画の作成が、部分的もしくは全体的に失敗している。
    /// その結果として、ディスクの残容量を圧迫したり、不完全な動画ファイルが出力されることを回避する目的で起動するアラームです
    /// </summary>
    IMAGE_ANALYSIS_EXCEPTION = 1005,

    /// <summary>
    /// SW0004WA1006 システムログフォルダが存在しない場合に発生するアラーム
    /// 結果、システムログ記録がサスペンド状態となります。
    /// アプリケーションレイヤが、システムログ出力指示のタイミングで毎回チェックを実行
    /// 再起動を促し、ログ記録機能を再起動します。
    /// </summary>
    SYSTEM_LOG_EXCEPTION = 1006,

    /// <summary>
    /// SW0004WA1007 計測ログの例外発生
    /// </summary>
    MEASUREMENT_LOG_EXCEPTION = 1007,

    /// <summary>
    /// SW0004WA1101 レンズ未選択
    /// </summary>
    NOT_SELECTEDLENS_EXCEPTION = 1101,

    /// <summary>
    /// SW0004WA1102 試料選択を選択する
    /// ワークベンチ上に試料　（Sample)　を配置してください
    /// </summary>
    NOT_SELECTEDSAMPLE_EXCEPTION = 1102,

    /// <summary>
    /// SW0004WA1103 デフォルトチャンネル未登録
    /// </summary>
    NOT_EXISTDEFAULTCHANNEL_EXCEPTION = 1103,

    /// <summary>
    /// SW0004WA1104 カレントの計測ログフォルダ参照失敗
    /// </summary>
    NOT_EXISTEXPERIMENTFOLDER_EXCEPTION = 1104,

    /// <summary>
    /// SW0004WA1105 リーダーライタ接続失敗
    /// </summary>
    NOT_CONNECTREADER = 1105,
    /// <summary>
    /// SW0004WA1106 シーケンス実行時に確保されるオブジェクトが見つからない場合
    /// </summary>
    NOT_CONNECTTASKERROR = 1106,

    /// <summary>
    /// Magnification and camera binning conflict alarm
    /// </summary>
    INCORRECT_COMBINATION_LENS_AND_SAMPLE = 1107,

    /// <summary>
    /// SW0004WA1108 装置の初期化に失敗
    /// 電源のオンオフと初期化動作がインターリーブした場合 装置の状態は Initialized ではなく Ready 状態になった
    /// </summary>
    DEVICE_INIT_ERROR = 1108,

    /// <summary>
    /// SW0004WA1109 対物レンズに内蔵の補正板を制御する FPGA からのデータ読み取ることが出来ない
    /// </summary>
    LENS_ROM_INITIALIZ_EERROR = 1109,

    /// <summary>
    /// SW0004WA1110 プラスチックボトムの油浸レンズ
    /// </summary>
    PLASTICBOTTOM_OILLENS_CAUTION = 1110,
             
    /// <summary>
    /// SW0004WA1111 油浸レンズサンプル選択
    /// </summary>
    OILYLENS_SAMPLESELECT_CAUTION = 1111,

    /// <summary>
    /// SW0004WA1112 測定室前面のドアが開いた時に起きるアラーム
    /// 動作中に測定室前面のドアが開いた時、ConfocalUnginit　の時
    /// つまり強制的にConfocalUnginitの時にドアが開いた時はメッセージを出さずに InitializeReq(Open) を行う
    /// </summary>
    DOOR_OPEN_CLOSE_ERROR = 1112,

    /// <summary>
    /// SW0004WA1200 LiveObservationWindow
    /// Chamber_Water_Shortage(1200) 水位センサの水位が下がっているアラーム
    /// Chamber_Water_Full(1201) 水位センサの水位が下がっていないアラーム
    /// </summary>
    Chamber_Water_Shortage = 1200, Chamber_Water_Full = 1201,

    /// <summary>
    /// SW0004WA1202 FlatFieldCalibration　が異常終了時に Raise されるアラーム
    /// </summary>
    FlatFieldCalibration_Aborted = 1202,

    /// <summary>
    /// SW0004WA1203 FlatFieldCorrection　が異常終了時に Raise されるアラーム
    /// </summary>
    FlatFieldCorrection_Aborted = 1203,

    /// <summary>
    /// SW0004WA1204 温調制御系のエラー
    /// </summary>
    TemperatureController_Error = 1204,

    /// <summary>
    /// SW0004WA1205 AutoFocus の失敗時
    /// </summary>
    AutoFocusFaild_Alarm = 1205,

    /// <summary>
    /// SW0004WA1206 AutoFocusCurrentField が失敗した時に WellPlate の場合のみ発生するアラーム
    /// NearestFocus 機能
    /// </summary>
    AutoFocusCurrentFieldFaild_Nearest = 1206,

    /// <summary>
    /// SW0004WA1207 AutoFocusCurrentField が失敗した時に WellPlate の場合のみ発生するアラーム
    /// LastFocus 機能
    /// </summary>
    AutoFocusCurrentFieldFaild_Previous = 1207,

    /// <summary>
    /// SW0004WA1208 AutoFocusCurrentField が失敗した時に WellPlate の場合のみ発生するアラーム
    /// FixFocus 機能
    /// </summary>
    AutoFocusCurrentFieldFaild_Teaching = 1208,

    /// <summary>
    /// SW0004WA1209 ChromaticAberrationParameterCalculation　が異常終了時に Raise されるアラーム
    /// </summary>
    ChromaticAberrationParameterCalculation_Aborted = 1209,

    /// <summary>
    /// SW0004WA1210 対物レンズ検出時に装着しているレンズ未登録アラーム
    /// </summary>
    UnregisteredLens_Installed = 1210,

    /// <summary>
    /// SW0004WA1211 設定したレンズと装着しているレンズの不一致アラーム
    /// </summary>
    Mismatch_Between_RegisteredLens_And_InstalledLens = 1211,

    /// <summary>
    /// SW0004WA1212 IOトランスミッタを読み取った結果レンズとして機能しないIOトランスミッタの場合
    /// </summary>
    LensNotFound = 1212,

    /// <summary>
    /// SW0004WA1213 対物レンズの交換アラーム
    /// 対物レンズ切り替えのコマンドに失敗した時に発生する
    /// </summary>
    ObjectiveLens_Change_Error = 1213,
    #endregion

    #region CV8k(メタデータ)アラーム
    /// <summary>
    /// SW0004WA1400 CV8k メタデータ処理 Projection 警告
    /// </summary>
    CV8k_METADATA_OUTPUT_PROJECTION_CAUTION = 1400,

    /// <summary>
    /// SW0004WA1401 CV8k メタデータ処理 EachArea 警告
    /// </summary>
    CV8k_METADATA_EACHAREA_CAUTION = 1401,

    /// <summary>
    /// SW0004WA1402 Variable TimeLapse
    /// CV8k メタデータ処理 VariableTimeLapse 警告
    /// </summary>
    CV8k_METADATA_VARIABLETIMELAPSE_CAUTION = 1402,

    /// <summary>
    /// SW0004WA1403 CV8k メタデータ処理 Divide Folder 警告
    /// </summary>
    CV8k_METADATA_DIVIDEFOLDER_CAUTION = 1403,

    /// <summary>
    /// SW0004WA1450 オーバラップスキャンしたが撮像画像が一部足りない
    /// </summary>
    CV8k_METADATA_EACHOVERLAPXY_ALARM = 1450,

    #endregion

    #region Sequential アラーム
    /// <summary>
    /// SW0004WA1500 計測開始において何らかの異常が発生した
    /// </summary>
    SEQUENTIAL_START_MEASUREMENT_ALARM = 1500,
    
    /// <summary>
    /// SW0004WA1501 Sequential　のバリデーションが成功しなかったアラームの場合
    /// </summary>
    SEQUENTIAL_VALIDATION_ERROR = 1501,

    /// <summary>
    /// SW0004WA1502 FL CAP ソフトウェアとして実行できない Command がシーケンシャルで実行された場合
    /// </summary>
    SEQUENTIAL_PROTOCOL_ERROR = 1502,
    #endregion

    #region OptoSpin アラーム
    /// <summary>
    /// SW0004WA2001 LDのIDが見つからない場合
    /// </summary>
    LaserNotFound = 2001,

    /// <summary>
    /// SW0004WA2002 CO2の校正式誤り
    /// </summary>
    CO2CalibrationFormulaError = 2002,

    /// <summary>
    /// SW0004WA2003 SendToFunction使った後のメッセージ
    /// </summary>
    CautionOfSendToFunction = 2003,

    /// <summary>
    /// SW0004WA2004 ImageAF で BrightField を使用している場合のアラーム
    /// </summary>
    Alarm_Of_ImageAF_Using_BrightField = 2004,
    /// <summary>
    /// 液漏れ検出アラーム
    /// </summary>
    AlarmOfLiquidLeakage = 2005,

    /// <summary>
    /// 気泡検出アラーム
    /// </summary>
    AlarmOfAirBubbleDetection = 2006,
    #endregion

    #region その他アラーム

    /// <summary>
    /// SW0004WA7001 起動時　確認出来なかったカメラのゲインの数値が設定されている場合に発生する警告
    /// </summary>
    CAMERA_GAIN_PROTECTED = 7001,

    /// <summary>
    /// SW0004WA7002 ティーチングしていない時にサンプル選択しないとアラームが発生する
    /// </summary>
    TATEJIMA_PROBLEM = 7002,

    /// <summary>
    /// SW0004WA7003 FlatFieldCalibrationに使われるファイルが見つからないアラーム
    /// </summary>
    FlatFieldCalibrationFileNotFound = 7003,

    /// <summary>
    /// SW0004WA7004 FlatFieldCorrectionに使われるファイルが見つからないアラーム
    /// </summary>
    DarkFrameImageFileNotFound = 7004,

    /// <summary>
    /// SW0004WA7005 FlatFieldCorrection時実行する時にカメラ設定温度になることが求められる時
    /// </summary>
    FlatFieldCorrection_CameraTemperature = 7005,
    #endregion

    #region CellVoyager8000 エラーコード
    /// <summary>
    /// CCVErrorManager の定義 SystemID 10 CCVErrorManager_E_IllegalPrimaryID
    /// </summary>
    CCVErrorManager_E_IllegalPrimaryID = 30001,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 10 CCVErrorManager_E_IllegalSecondaryID
    /// </summary>
    CCVErrorManager_E_IllegalSecondaryID = 30002,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 10 CCVErrorManager_E_IllegalChannelNum
    /// </summary>
    CCVErrorManager_E_IllegalChannelNum = 30003,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 10 CCVErrorManager_E_IllegalParameter
    /// </summary>
    CCVErrorManager_E_IllegalParameter = 30004,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 10 CCVErrorManager_E_IllegalSequenceID
    /// </summary>
    CCVErrorManager_E_IllegalSequenceID = 30005,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 10 CCVErrorManager_E_Interlocked
    /// </summary>
    CCVErrorManager_E_Interlocked = 30010,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotorInit
    /// </summary>
    CCVErrorManager_E_DevMotorInit = 30101,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotAlarm
    /// </summary>
    CCVErrorManager_E_DevMotAlarm = 30102,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotOrgLost
    /// </summary>
    CCVErrorManager_E_DevMotOrgLost = 30103,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotTimeout
    /// </summary>
    CCVErrorManager_E_DevMotTimeout = 30104,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotorSendCmd
    /// </summary>
    CCVErrorManager_E_DevMotorSendCmd = 30105,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotorReceiveMsg
    /// </summary>
    CCVErrorManager_E_DevMotorReceiveMsg = 30106,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotorCollisionAlm
    /// </summary>
    CCVErrorManager_E_DevMotorCollisionAlm = 30107,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotorILockAbort
    /// </summary>
    CCVErrorManager_E_DevMotorILockAbort = 30108,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 20 CCVErrorManager_E_DevMotorAddressError
    /// </summary>
    CCVErrorManager_E_DevMotorAddressError = 30109,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 30 CCVErrorManager_E_LaserUnstable
    /// </summary>
    CCVErrorManager_E_LaserUnstable = 30201,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 30 CCVErrorManager_E_LaserAlarm
    /// </summary>
    CCVErrorManager_E_LaserAlarm = 30202,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 30 CCVErrorManager_E_LaserShutterFail
    /// </summary>
    CCVErrorManager_E_LaserShutterFail = 30211,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 40 CCVErrorManager_E_SI_SendCmd
    /// </summary>
    CCVErrorManager_E_SI_SendCmd = 30301,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 40 CCVErrorManager_E_SI_ReceiveMsg
    /// </summary>
    CCVErrorManager_E_SI_ReceiveMsg = 30302,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 40 CCVErrorManager_E_SI_IllegalReciveMsg
    /// </summary>
    CCVErrorManager_E_SI_IllegalReciveMsg = 30303,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 60 CCVErrorManager_E_ADGetError
    /// </summary>
    CCVErrorManager_E_ADGetError = 30601,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 70 CCVErrorManager_E_DASetError
    /// </summary>
    CCVErrorManager_E_DASetError = 30701,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 80 CCVErrorManager_E_IOExpReadError
    /// </summary>
    CCVErrorManager_E_IOExpReadError = 30801,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 80 CCVErrorManager_E_IOExpWriteError
    /// </summary>
    CCVErrorManager_E_IOExpWriteError = 30802,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 320 CCVErrorManager_E_SystemGetError
    /// </summary>
    CCVErrorManager_E_SystemGetError = 32001,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 320 CCVErrorManager_E_SystemSetError
    /// </summary>
    CCVErrorManager_E_SystemSetError = 32002,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 321 CCVErrorManager_E_SetupDataLoadMem
    /// </summary>
    CCVErrorManager_E_SetupDataLoadMem = 32101,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 321 CCVErrorManager_E_SetupDataSaveMem
    /// </summary>
    CCVErrorManager_E_SetupDataSaveMem = 32102,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 321 CCVErrorManager_E_SetupDataCheckSum
    /// </summary>
    CCVErrorManager_E_SetupDataCheckSum = 32103,

    /// <summary>
    /// CCVErrorManager の定義 SystemID 999 CCVErrorManager_E_TemporaryError
    /// </summary>
    CCVErrorManager_E_TemporaryError = 39999,
    #endregion

    #region テスト用アラーム
    /// <summary>
    /// SW0004WATEST1 テスト用注意喚起アラーム
    /// </summary>
    TEST_CAUTION = 9990,

    /// <summary>
    /// SW0004WATEST2 テスト用アラーム
    /// </summary>
    TEST_ALARM = 9991,

    /// <summary>
    /// SW0004WATEST3 テスト用エラー
    /// </summary>
    TEST_ERROR = 9992,
    #endregion

    #region ログアラーム
    /// <summary>
    /// CO2失陥アラーム
    /// </summary>
    CO2_SUPPLY_FAILURE = 9993,

    /// <summary>
    /// カメラ異常高温アラーム
    /// </summary>
    CAMERA_HEATUP = 9994,
    #endregion
    #region 計測装置モデル・アクションのアラーム
    // The codes the instrument model (044), the action components (001) and the core engine (037)
    // raise that have no code in any file here, so they get codes of their own in this range (the
    // alarm definition file gives their texts; an unknown code shows "Unknown Alarm Code").
    ACCESS_DENIED_EXPFOLDER = 8001,
    EXEC_ENVIRONMENT_CURRENTTEMP_ALARM = 8002,
    EXEC_INTERPRETATION_EXCEPTION_ERROR = 8003,
    INTERNAL_ERROR_IMAGE_WRITING_WORKER = 8004,
    ImageAcquisitionCaptureError = 8005,
    SEQ_Common_ParameterError = 8006,
    SOFTWARE_ERROR_R_MEASSET_XML_OF_CV8K_MEASUREMENT_CREATOR = 8007,
    ObjectiveLensRecognitionError = 8008,
    ObjectiveLensRecognitionErrorManual = 8009,
    StageMotorError = 8010,
    LensOffsetIOError = 8011,
    CommandFailure = 8012,
    UnknownError = 8013,
    // Compared with the error code a device command returns (001): the shutter interlock and the
    // stage motor interlock. No file gives the device numbers, so these codes match no device error
    // until the numbers are known.
    MTFLOGIC_MTFMEASURE_006 = 8101,
    StageMotorInterlock = 8102,
    // A channel's laser not in the beam model, in alarm, not stable (001 ActionItemCH).
    IMGLIB_COLORMERGEIMAGEALIGNLOGIC_036 = 8014,
    IMGLIB_COLORMERGEIMAGEALIGNPROC_P102 = 8015,
    IMGLIB_COLORMERGEIMAGEALIGNPROC_P101 = 8016,
    #endregion
}
