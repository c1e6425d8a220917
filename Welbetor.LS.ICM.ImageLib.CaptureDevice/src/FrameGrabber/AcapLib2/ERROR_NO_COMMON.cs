using System;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <summary>
    /// ERROR_NO
    /// </summary>
    enum ERROR_NO_COMMON : int
    {
        /*----------------------------------------------------------------------*/
        /* Result code                                                          */
        /*   All function returns result code defined here.                     */
        /*----------------------------------------------------------------------*/
        ACL_RTN_OK = 1,  /* OK */
        /// <summary>
        /// ACL_RTN_ERROR and ACL_NO_ERROR share the value 0. Since enum names for duplicate values
        /// are ambiguous, ToString on a 0 may give either name.
        /// </summary>
        ACL_RTN_ERROR = 0,  /* NG */

        /*----------------------------------------------------------------------*/
        /* Common error code                                                    */
        /*----------------------------------------------------------------------*/
        ACL_NO_ERROR = 0,  /* No error in 4M board or in FPGA board execution err */

        /// <summary>
        /// General errors use 0xF1xx and argument errors use 0xF2xx, so the range alone classifies
        /// a code.
        /// </summary>
        ACL_BOARD_NOT_FOUND_ERROR = 0xF101,  /* 4M board not found                       */
        ACL_BOARD_NAME_ERROR = 0xF102,  /* Invalid board name      (4M board)      */
        ACL_BOARD_NUMBER_ERROR = 0xF103,  /* Invalid board mumber    (4M board)      */
        ACL_SAME_BOARDNO_ERROR = 0xF104,  /* Same board number duplexed (4M board)   */

        ACL_INVALID_HANDLE_ERROR = 0xF105,  /* Invalid handle                           */
        ACL_SELECT_CHANNEL_ERROR = 0xF106,  /* Invalid camera channle selection(4M board)*/

        ACL_MEM_ALLOCATE_ERROR = 0xF107,  /* Memory allocation                        */
        ACL_INVALID_MUTEX_ERROR = 0xF108,  /* System resource error                    */
        ACL_MUTEX_LOCKED_ERROR = 0xF109,  /* System resource is locked   (FPGA board) */
        ACL_FILE_NOT_FOUND_ERROR = 0xF10A,  /* No file (FPGA board),  No board (4M board)*/

        ACL_EVENT_TIMEOUT_ERROR = 0xF10B,  /* Event timeout                            */
        ACL_OPEN_ERROR = 0xF10C,  /* Compile error (FPGA board), post-process open error (FPGA)                      */
        ACL_CLOSE_ERROR = 0xF10D,  /* Compile close (FPGA board), post-process close error (FPGA)                     */

        ACL_INITIALIZE_ERROR = 0xF10E,  /* Initialize error         (FPGA board)    */
        ACL_REFLECT_PARAM_ERROR = 0xF10F,  /* Invalid setup parameter (FPGA board),Camera Link parameter error  (FPGA)                   */

        ACL_SNAP_ERROR = 0xF110,  /* Snap command error    (FPGA board)    */
        ACL_SNAP_WAIT_ERROR = 0xF111,  /* Snap wait command error (FPGA board)  */

        ACL_GRAB_START_ERROR = 0xF112,  /* Grab start command error (FPGA board) */
        ACL_GRAB_STOP_ERROR = 0xF113,  /* Grab stop command error (FPGA board) */
        ACL_GRAB_ABORT_ERROR = 0xF114,  /* Grab abort command error (FPGA board) */
        ACL_GET_FRAMENO_ERROR = 0xF115,

        ACL_SET_EVENT_ERROR = 0xF116,  /* Event setup error (FPGA board) */
        ACL_WAIT_EVENT_ERROR = 0xF117,  /* Event wait error   (FPGA board) */
        ACL_REGIST_CALLBACK_ERROR = 0xF118,  /* Callback function registration error    (FPGA board) */
        ACL_SET_ENCODER_ERROR = 0xF119,  /* Encoder function setup error    (FPGA board) */
        ACL_GET_ENCODER_ERROR = 0xF11A,  /* Encoder function monitor error  (FPGA board) */

        ACL_SET_SHUTTER_TRIGGER_ERROR = 0xF11B,  /* Exposure trigger function setup error (FPGA board) */
        ACL_SET_LINE_TRIGGER_ERROR = 0xF11C,  /* Line trigger function setup error (FPGA board) */
        ACL_SET_EXTERNAL_TRIGGER_ERROR = 0xF11D,  /* External trigger function setup error (FPGA board) */
        ACL_ABORT_EXTERNAL_WAIT = 0xF11E,  /* External trigger wait cancel error      (FPGA board) */

        ACL_SET_STROBE_ERROR = 0xF11F,  /* Strobe function setup error (FPGA board) */
        ACL_SET_GPIO_ERROR = 0xF120,  /* GPIO function setup error (FPGA board) */
        ACL_IMAGE_CONVERT_ERROR = 0xF121,  /* Image conversion error   (FPGA board) */

        ACL_SET_CAMERALINK_ERROR = 0xF122,  /* Camera Link setup error (FPGA board) */

        ACL_SET_DMA_ERROR = 0xF123,  /* DMA setup error      (FPGA board)    */

        ACL_SERIAL_OPEN_ERROR = 0xF124,  /* Serial port open error   (FPGA board) */
        ACL_SERIAL_CLOSE_ERROR = 0xF125,  /* Serial port close error  (FPGA board) */
        ACL_SERIAL_WRITE_ERROR = 0xF126,  /* Serial port write error  (FPGA board) */
        ACL_SERIAL_READ_ERROR = 0xF127,  /* Serial port read error   (FPGA board) */
        ACL_SERIAL_SET_PARAM_ERROR = 0xF128,  /* Serial port input parameter error (FPGA board) */
        ACL_SERIAL_GET_PARAM_ERROR = 0xF129,  /* 設定パラメータ取得エラー (FPGA board) */
        ACL_SERIAL_HANDLE_ERROR = 0xF12A,   /* Invalid SerialHandle (FPGA board) */

        ACL_SERIAL_SELECT_PORT_ERROR = 0xF12B,  /* Invalid serial channel selection (FPGA board)     */

        ACL_SET_BUFFER_ADRS_ERROR = 0xF12C,  /* ユーザなど外部のバッファ設定が誤り（FPGA board）*/
        ACL_GET_BUFFER_ADRS_ERROR = 0xF12D,  /* 設定バッファ情報の取得に誤り  (FPGA board)    */
        ACL_SET_CAMERALINK_EX_ERROR = 0xF12E,  /* 拡張用のカメラリンクコントロール設定が誤り  (FPGA board) */

        ACL_ABORT_EVENT_WAIT = 0xF12F,  /* 外部イベント待ち処理に誤り  (FPGA board)    */

        ACL_GET_BORADINFO_ERROR = 0xF130,  /* ボード情報取得に失敗        (FPGA board)     */
        ACL_SET_INFO_ERROR = 0xF131,  /* ボードの設定に失敗        (FPGA board)     */
        ACL_GET_INFO_ERRRO = 0xF132,  /* ボードの情報取得に失敗    (FPGA board)     */

        ACL_SELECT_FILE_ERROR = 0xF133,  /* ファイル選択エラー       (FPGA board)    */
        ACL_GET_FILE_VERSION_ERROR = 0xF134,  /* ファイルバージョン情報取得エラー   (FPGA board)   */
        ACL_REGIST_CALLBACK_EX_ERROR = 0xF135,  /* Callback function registration error. (FPGA board) */
        ACL_ROI_CONVERT_ERROR = 0xF136,  /* Image conversion error. (ROI error) (FPGA board).  */
        ACL_GET_CAMERALINK_ERROR = 0xF137,  /* Get CameraLink error. (FPGA board).  */

        /*----------------------------------------------------------------------*/
        /* Argument error                                                       */
        /*----------------------------------------------------------------------*/
        ACL_PARAM_1_ERROR = 0xF201,  /* Parameter No.1 is invalid */
        /// <summary>
        /// The low byte is the 1-based index of the bad argument. For example, 0xF20A means
        /// argument 10.
        /// </summary>
        ACL_PARAM_2_ERROR = 0xF202,  /* Parameter No.2 is invalid */
        ACL_PARAM_3_ERROR = 0xF203,  /* Parameter No.3 is invalid */
        ACL_PARAM_4_ERROR = 0xF204,  /* Parameter No.4 is invalid */
        ACL_PARAM_5_ERROR = 0xF205,  /* Parameter No.5 is invalid */
        ACL_PARAM_6_ERROR = 0xF206,  /* Parameter No.6 is invalid */
        ACL_PARAM_7_ERROR = 0xF207,  /* Parameter No.7 is invalid */
        ACL_PARAM_8_ERROR = 0xF208,  /* Parameter No.8 is invalid */
        ACL_PARAM_9_ERROR = 0xF209,  /* Parameter No.9 is invalid */
        ACL_PARAM_10_ERROR = 0xF20A,  /* Parameter No.10 is invalid */
        ACL_PARAM_11_ERROR = 0xF20B,  /* Parameter No.11 is invalid */
    };
}
