/*
 * Exposes the SDK core functions as static methods that each queue the native call on the
 * provider's FunctionExecutor and return its result code. SetAtCore must run first, choosing the
 * interprocess or the library IAtCore implementation. Feature setters and getters first ask
 * whether the feature is implemented and then whether it is read-only and writable, or readable,
 * each check being its own executor call. They return the first failing code, or a NOT_* /
 * READ_ONLY code, instead of calling the SDK. Results are caught in locals inside the queued
 * lambdas and copied out after Invoke, with int.MaxValue left when a lambda did not run. The file
 * also copies and prunes the SDK debug log.
 */
using System;
using system = System;
using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.GrabberDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using System.Text;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper
{
    /// <summary> 
    /// AndorSDKCore.dll lib wrapperクラス
    /// </summary>
    static class AtCoreWrapper
    {
        /// <summary>
        /// Integer form of the SDK's success value; the methods here compare results with
        /// AtErrorCodes.CONNECTED instead.
        /// </summary>
        public const int AT_SUCCESS = (int)AT_ERROR.AT_SUCCESS;

        /// <summary>
        /// 関数を実行するスレッドを取得する
        /// </summary>
        static FunctionExecutor<int> Executor
        {
            // Reads Provider.Instance on every access, so after Provider.Abort the next wrapper
            // call creates a new provider and queues on its executor.
            get { return GrabberDevice.Provider.Instance.FunctionExecutor; }
        }
        #region 初期化処理 / 終了処理

        /// <summary>
        /// SDKを初期化します。
        /// </summary>
        /// <returns></returns>
        public static int InitialiseLibrary()
        {
            int res = int.MaxValue;
            // Supplies its own check requiring Status Init, the reverse of the executor's default
            // Idle check, so initialisation runs only before the provider switches to Idle. Once
            // Idle, the call is skipped and int.MaxValue is returned.
            Executor.Invoke(() => GrabberDevice.Provider.Instance.Status == GrabberDevice.Provider.AndorStatus.Init, () => {
                res = AtCore.AT_InitialiseLibrary();
                return res;
            });
            return res;
        }

        /// <summary>
        /// DLLを終了します。
        /// </summary>
        /// <returns></returns>
        public static int FinaliseLibrary()
        {
            int res = int.MaxValue;
            // Uses the default check, so finalisation runs only while Status is Idle; otherwise
            // res stays int.MaxValue.
            Executor.Invoke(() => {
                res = AtCore.AT_FinaliseLibrary();
                return res;
            });
            return res;
        }

        /// <summary>
        /// AtCore.Disposeを Try~ で使用するための関数
        /// </summary>
        /// <param name="resex"></param>
        public static void TryDispose(out Exception resex)
        {
            resex = null;
            try
            {
                // Called directly rather than queued, because Provider.Abort shuts the executor
                // down right after this.
                AtCore.Dispose();
            }
            catch(Exception ex)
            {
                resex = ex;
            }
        }
        /// <summary>
        /// カメラ接続開始
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="iDevice"></param>
        /// <returns></returns>
        public static int Open(ref int handle,int iDevice)
        {
            int res = int.MaxValue;
            int cameraHandle = 0;
            // The handle is caught in a local inside the lambda and copied out after Invoke; if
            // the call did not run, handle becomes 0 and the result stays int.MaxValue.
            Executor.Invoke(() => {
                res = AtCore.AT_Open(iDevice, out cameraHandle);
                return res;
            });
            handle = cameraHandle;
            return res;
        }

        /// <summary>
        /// カメラ接続終了
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static int Close(int handle)
        {
            int res = int.MaxValue;
            Executor.Invoke(() => {
                res = AtCore.AT_Close(handle);
                return res;
            });
            return res;
        }

        #endregion

        #region Set / Get

        /// <summary>
        /// 機能settingを行う
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int SetBool(int handle, string feature, bool val)
        {
            int res = int.MaxValue;
            int at_bool = 0;
            // The SDK takes an integer boolean, so true is sent as 1 and false as 0.
            if (val) { at_bool = 1; }
            else { at_bool = 0; }

            // ExecSetterFunction runs the implemented, read-only and writable checks first, and
            // only then does the inner lambda queue AT_SetBool. One set therefore costs up to four
            // executor calls, and res ends as either a check's code or the SDK's.
            res = ExecSetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_SetBool(handle, feature, at_bool);
                    return res;
                });
                return res;
            });
            return res;
        }

        /// <summary>
        /// 機能設定値を入手する
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int GetBool(int handle, string feature, out bool val)
        {
            int res = int.MaxValue;
            int at_bool = 0;

            // Goes through ExecGetterFunction, so one read costs up to three executor calls:
            // implemented, readable, then the read itself.
            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetBool(handle, feature, out at_bool);
                    return res;
                });
                return res;
            });
            // Only an SDK value of exactly 1 becomes true; when the read was refused or skipped,
            // at_bool stays 0 and val is false.
            if (at_bool == 1) { val = true; }
            else { val = false; }

            return res;
        }
        /// <summary>
        /// String型の機能の値を取得します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature">string, 機能名</param>
        /// <param name="sBuf">StringBuilder, 取得した文字列の追加先</param>
        /// <returns></returns>
        public static int GetString(int handle, string feature, StringBuilder sBuf)
        {
            int res = int.MaxValue;
            // The SDK writes into a separate builder of the caller's capacity, with that capacity
            // passed as the maximum length. Its text is then appended to sBuf, so whatever sBuf
            // already held is kept; on refusal an empty builder is appended.
            var sLBuf = new StringBuilder(sBuf.Capacity);

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetString(handle, feature, ref sLBuf, sLBuf.Capacity);
                    return res;
                });
                return res;
            });

            sBuf.Append(sLBuf);
            return res;
        }

        /// <summary>
        /// A Feature(特徴)を指定した値に設定します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int SetInt(int handle, string feature, int val)
        {
            int res = int.MaxValue;

            // Same guarded path as SetBool; the int is passed to the SDK unchanged.
            res = ExecSetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_SetInt(handle, feature, val);
                    return res;
                });
                return res;
            });
            return res;
        }

        /// <summary>
        /// 機能の int 型最大値を取得します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="intData"></param>
        /// <returns></returns>
        public static int GetIntMax(int handle, string feature, ref long intData)
        {
            int res = int.MaxValue;
            long val = 0;

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetIntMax(handle, feature, out val);
                    return res;
                });
                return res;
            });
            // intData is always overwritten, becoming 0 when the checks refuse the read or the
            // call does not run.
            intData = val;
            return res;
        }

        /// <summary>
        /// 機能の int 型最小値を取得します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="intData"></param>
        /// <returns></returns>
        public static int GetIntMin(int handle, string feature, ref long intData)
        {
            int res = int.MaxValue;
            long val = 0;

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetIntMin(handle, feature, out val);
                    return res;
                });
                return res;
            });
            // Same as GetIntMax, for the lower bound.
            intData = val;
            return res;
        }

        /// <summary>
        /// 機能の int 型の現在の値を返します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="intData"></param>
        /// <returns></returns>
        public static int GetInt(int handle, string feature, out int intData)
        {
            int res = int.MaxValue;
            long val = 0;

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetInt(handle, feature, out val);
                    return res;
                });
                return res;
            });
            // Convert.ToInt32 throws OverflowException when the 64-bit value is outside the int
            // range, e.g. 3000000000. GetInt64 reads the same feature without narrowing.
            intData = Convert.ToInt32(val);
            return res;
        }
        /// <summary>
        /// Same native AT_GetInt call and checks as GetInt, but the 64-bit value is returned
        /// unchanged.
        /// </summary>
        public static int GetInt64(int handle, string feature, out long longData)
        {
            int res = int.MaxValue;
            long val = 0;

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetInt(handle, feature, out val);
                    return res;
                });
                return res;
            });
            longData = val;
            return res;
        }

        /// <summary>
        /// String型のenum機能を設定します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public static int SetEnumString(int handle, string feature, string option)
        {
            int res = int.MaxValue;

            // Selects the enumerated value by its option text rather than by index, after the same
            // implemented, read-only and writable checks as the other setters.
            res = ExecSetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_SetEnumString(handle, feature, option);
                    return res;
                });
                return res;
            });

            return res;
        }

        /// <summary>
        /// 機能に対する現在のindexを返します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="enumIndex"></param>
        /// <returns></returns>
        public static int GetEnumIndex(int handle, string feature, out int enumIndex)
        {
            int res = int.MaxValue;
            int index = 0;

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetEnumIndex(handle, feature, out index);
                    return res;
                });
                return res;
            });
            // enumIndex becomes 0 when the read is refused or not run.
            enumIndex = index;

            return res;
        }

        /// <summary>
        /// 機能(特定のindex)に関連付けられる文字列を返します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="sb"></param>
        /// <returns></returns>
        public static int GetEnumString(int handle, string feature, StringBuilder sb)
        {
            int res = int.MaxValue;
            int index = 0;

            // Reads the current index through the getter checks first; a failing code from there
            // is returned as is, and sb is left unchanged.
            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetEnumIndex(handle, feature, out index);
                    return res;
                });
                return res;
            });
            if (res == AtErrorCodes.CONNECTED)
            {
                // add check availability
                bool isImplemented = false;
                // The index is then checked for implementation and availability in turn, each a
                // separate executor call. A false answer returns NOT_IMPLEMENTED or NOT_AVAILABLE,
                // a failing query returns its own code, and sb is untouched in all these cases.
                res = IsEnumIndexImplemented(handle, feature, index, ref isImplemented);
                if (res == AtErrorCodes.CONNECTED)
                {
                    if (isImplemented)
                    {
                        bool isAvailable = false;
                        res = IsEnumIndexAvailable(handle, feature, index, ref isAvailable);
                        if (res == AtErrorCodes.CONNECTED)
                        {
                            if (isAvailable)
                            {
                                var sLBuf = new StringBuilder(sb.Capacity);
                                // This final call is queued without further feature checks because
                                // they already passed. The text is appended to sb after whatever
                                // sb held.
                                Executor.Invoke(() =>
                                {
                                    res = AtCore.AT_GetEnumStringByIndex(handle, feature, index, ref sLBuf, sLBuf.Capacity);
                                    return res;
                                });
                                sb.Append(sLBuf);
                            }
                            else
                            {
                                res = AtErrorCodes.NOT_AVAILABLE;
                            }
                        }
                    }
                    else
                    {
                        res = AtErrorCodes.NOT_IMPLEMENTED;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// 機能優先値の可用性を返します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="index"></param>
        /// <param name="available"></param>
        /// <returns></returns>
        public static int IsEnumIndexAvailable(int handle, string feature, int index, ref bool available)
        {
            int res = int.MaxValue;
            // val starts at int.MaxValue, so available becomes true only when the SDK wrote
            // exactly 1; a skipped or failing call leaves it false, with res carrying the code.
            int val = int.MaxValue;

            Executor.Invoke(() =>
            {
                res = AtCore.AT_IsEnumIndexAvailable(handle, feature, index, out val);
                return res;
            });
            available = false;
            if (val == 1) { available = true; }
            return res;
        }

        /// <summary>
        /// 機能優先値の実装状況を返します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="index"></param>
        /// <param name="isImplemented"></param>
        /// <returns></returns>
        public static int IsEnumIndexImplemented(int handle, string feature, int index, ref bool isImplemented)
        {
            int res = int.MaxValue;
            // Same rule as IsEnumIndexAvailable: only a returned 1 sets isImplemented.
            int val = int.MaxValue;

            Executor.Invoke(() =>
            {
                res = AtCore.AT_IsEnumIndexImplemented(handle, feature, index, out val);
                return res;
            });
            isImplemented = false;
            if (val == 1) { isImplemented = true; }
            return res;
        }

        /// <summary>
        /// 機能を指定した値に設定します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int SetFloat(int handle, string feature, double val)
        {
            int res = int.MaxValue;

            // Same guarded setter path as SetInt, with the value passed as a double.
            res = ExecSetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_SetFloat(handle, feature, val);
                    return res;
                });
                return res;
            });

            return res;
        }

        /// <summary>
        /// 機能の現在の値を返します
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="doubleData"></param>
        /// <returns></returns>
        public static int GetFloat(int handle, string feature, ref double doubleData)
        {
            int res = int.MaxValue;
            double val = 0;

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetFloat(handle, feature, out val);
                    return res;
                });
                return res;
            });
            // doubleData is overwritten with 0 when the checks refuse the read or the call does
            // not run.
            doubleData = val;

            return res;
        }

        /// <summary>
        /// 機能の最大値を返します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="doubleData"></param>
        /// <returns></returns>
        public static int GetFloatMax(int handle, string feature, ref double doubleData)
        {
            int res = int.MaxValue;
            double val = 0;

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetFloatMax(handle, feature, out val);
                    return res;
                });
                return res;
            });
            // Upper bound of the float feature, read through the same getter checks; doubleData is
            // 0 on refusal.
            doubleData = val;

            return res;
        }

        /// <summary>
        /// 機能の最小値を返します。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="doubleData"></param>
        /// <returns></returns>
        public static int GetFloatMin(int handle, string feature, ref double doubleData)
        {
            int res = int.MaxValue;
            double val = 0;

            res = ExecGetterFunction(handle, feature, () =>
            {
                Executor.Invoke(() =>
                {
                    res = AtCore.AT_GetFloatMin(handle, feature, out val);
                    return res;
                });
                return res;
            });
            // Lower bound counterpart of GetFloatMax, with the same refusal result.
            doubleData = val;

            return res;
        }

        /// <summary>
        /// 実行が可能な状態であるか確認した後、機能の値を設定する処理を実行する
        /// AT_SetInt, AT_SetFloat, AT_SetBool, AT_SetEnumStringの前で実行する事
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        static int ExecSetterFunction(int handle, string feature, Func<int> func)
        {
            // The first check whose own call fails returns that code. Otherwise an unimplemented
            // feature gives NOT_IMPLEMENTED, a read-only one READ_ONLY and a non-writable one
            // NOT_WRITABLE, and func runs only after all three pass. Example: implemented, not
            // read-only, currently not writable gives NOT_WRITABLE without reaching the setter.
            int result = int.MaxValue;
            bool isImplemented = false;

            result = IsImplemented(handle, feature, out isImplemented);
            if (result == AtErrorCodes.CONNECTED)
            {
                if (isImplemented)
                {
                    // The read-only test comes before the writable test, so a read-only feature
                    // reports READ_ONLY rather than NOT_WRITABLE.
                    bool isReadOnly = true;
                    result = IsReadOnly(handle, feature, out isReadOnly);
                    if (result == AtErrorCodes.CONNECTED)
                    {
                        if (isReadOnly)
                        {
                            result = AtErrorCodes.READ_ONLY;
                        }
                        else
                        {
                            bool isWritable = false;
                            result = IsWritable(handle, feature, out isWritable);
                            if (result == AtErrorCodes.CONNECTED)
                            {
                                if (isWritable)
                                {
                                    result = func();
                                }
                                else
                                {
                                    result = AtErrorCodes.NOT_WRITABLE;
                                }
                            }
                        }
                    }
                }
                else
                {
                    result = AtErrorCodes.NOT_IMPLEMENTED;
                }
            }
            return result;
        }

        /// <summary>
        /// 実行が可能な状態であるか確認した後、機能の値を取得する処理を実行する
        /// AT_GetIntMax, AT_GetInt, AT_GetFloatMax, AT_GetFloat, AT_GetBool, AT_GetEnumStringの前で実行する事
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        static int ExecGetterFunction(int handle, string feature, Func<int> func)
        {
            // Mirrors ExecSetterFunction for reads: it tests implemented, then readable. It
            // returns NOT_IMPLEMENTED or NOT_READABLE instead of running func, and func's own
            // return becomes the result when both checks pass.
            int result = int.MaxValue;
            bool isImplemented = false;

            result = IsImplemented(handle, feature, out isImplemented);
            if (result == AtErrorCodes.CONNECTED)
            {
                if (isImplemented)
                {
                    bool isReadable = false;
                    result = IsReadable(handle, feature, out isReadable);
                    if (result == AtErrorCodes.CONNECTED)
                    {
                        if (isReadable)
                        {
                            result = func();
                        }
                        else
                        {
                            result = AtErrorCodes.NOT_READABLE;
                        }
                    }
                }
                else
                {
                    result = AtErrorCodes.NOT_IMPLEMENTED;
                }
            }

            return result;
        }
        #endregion

        #region SDK3 Buffers

        /// <summary>
        /// 指定した機能にポインターし、AndorSDKCoreにバッファのサイズ分のメモリを割り当てる。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="addr"></param>
        /// <param name="bufferSize"></param>
        /// <returns></returns>
        public static int QueueBuffer(int handle, long addr, int bufferSize)
        {
            // The buffer address travels as a long; no feature checks are made before queuing it.
            int res = int.MaxValue;

            Executor.Invoke(() =>
            {
                res = AtCore.AT_QueueBuffer(handle, addr, bufferSize);
                return res;
            });
            
            return res;
        }

        /// <summary>
        /// カメラからI/Fに画像を取得し、wait関数を実行し、あらかじめ割り当てておいたメモリに画像データを入れる
        /// 本メソッドの使用前には割り当てておいたメモリを指定する為、AT_QueueBufferを実行する事。
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="pBuffer"></param>
        /// <param name="bufferSize"></param>
        /// <param name="infinite"></param>
        /// <returns></returns>
        public static int WaitBuffer(int handle, out long pBuffer, ref int bufferSize, uint infinite)
        {
            int res = int.MaxValue;
            // size starts at 0 and is passed in place of the caller's bufferSize, so the incoming
            // value is ignored. pBuffer and bufferSize receive what the SDK returned, or 0 if the
            // call did not run.
            long addr = 0;
            int size = 0;

            Executor.Invoke(() =>
            {
                res = AtCore.AT_WaitBuffer(handle, out addr, ref size, infinite);
                return res;
            });

            pBuffer = addr;
            bufferSize = size;

            return res;
        }

        /// <summary>
        /// キューとして現在登録されているバッファを削除するメソッド
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static int Flush(int handle)
        {
            int res = int.MaxValue;
            Executor.Invoke(() =>
            {
                res = AtCore.AT_Flush(handle);
                return res;
            });
            return res;
        }
        #endregion

        /// <summary>
        /// カメラにコマンドを実行する
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <returns></returns>
        public static int Command(int handle, string feature)
        {
            int res = int.MaxValue;
            bool isImplemented = false;

            // Commands are checked only for implementation; there is no read-only or writable test
            // as in the setters.
            res = IsImplemented(handle, feature, out isImplemented);
            if (res == AtErrorCodes.CONNECTED)
            {
                if (isImplemented)
                {
                    Executor.Invoke(() =>
                    {
                        res = AtCore.AT_Command(handle, feature);
                        return res;
                    });
                }
                else
                {
                    res = AtErrorCodes.NOT_IMPLEMENTED;
                }
            }
            return res;
        }

        #region 確認用メソッド

        /// <summary>
        /// 指定した機能が実装されているかチェックするメソッド
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="isImplemented"></param>
        /// <returns></returns>
        public static int IsImplemented(int handle, string feature, out bool isImplemented)
        {
            // val starts at int.MaxValue, so isImplemented is true only when the SDK returned
            // exactly 1. If the executor skipped the call, res stays int.MaxValue and the flag is
            // false.
            int res = int.MaxValue;
            int val = int.MaxValue;

            Executor.Invoke(() =>
            {
                res = AtCore.AT_IsImplemented(handle, feature, out val);
                return res;
            });

            isImplemented = false;
            // 問題がなければデータが返る。
            if (val == 1) { isImplemented = true; }

            return res;
        }

        /// <summary>
        /// 指定した機能が機能が読み取り専用であるかチェックするメソッド
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="isReadOnly"></param>
        /// <returns></returns>
        public static int IsReadOnly(int handle, string feature, out bool isReadOnly)
        {
            int res = int.MaxValue;
            // Same rule as IsImplemented: only a returned 1 sets the flag.
            int val = int.MaxValue;

            Executor.Invoke(() =>
            {
                res = AtCore.AT_IsReadOnly(handle, feature, out val);
                return res;
            });
            isReadOnly = false;
            // 問題がなければデータが返る。
            if (val == 1) { isReadOnly = true; }

            return res;
        }

        /// <summary>
        /// 指定した機能が現在読み取り可能であるか判断するためのメソッド
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="isReadable"></param>
        /// <returns></returns>
        public static int IsReadable(int handle, string feature, out bool isReadable)
        {
            int res = int.MaxValue;
            // Same rule as IsImplemented: only a returned 1 marks the feature readable.
            int val = int.MaxValue;

            Executor.Invoke(() =>
            {
                res = AtCore.AT_IsReadable(handle, feature, out val);
                return res;
            });
            isReadable = false;
            // 問題がなければデータが返る。
            if (val == 1) { isReadable = true; }

            return res;
        }

        /// <summary>
        /// 指定した機能が現在書き込み可能であるか判断するためのメソッド
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="feature"></param>
        /// <param name="isWritable"></param>
        /// <returns></returns>
        public static int IsWritable(int handle, string feature, out bool isWritable)
        {
            int res = int.MaxValue;
            // Same rule as IsImplemented: only a returned 1 marks the feature writable.
            int val = int.MaxValue;

            Executor.Invoke(() =>
            {
                res = AtCore.AT_IsWritable(handle, feature, out val);
                return res;
            });
            isWritable = false;
            // 問題がなければデータが返る。
            if (val == 1) { isWritable = true; }

            return res;
        }

        #endregion

        /// <summary>
        /// The lambda always returns 0, so the executor never logs an error for this call. Success
        /// is reported only through the bool from the IAtCore implementation, and mmfname and ptrs
        /// stay null when the call did not run.
        /// </summary>
        public static bool CreateBuffers(int handle, int imageSizeBytes, int bufcount, out string[] mmfname, out long[] ptrs)
        {
            bool res = false;
            string[] mmf = null;
            long[] lptrs = null;

            Executor.Invoke(new Func<int>(() =>
            {
                res = AtCore.CreateBuffers(handle, imageSizeBytes, bufcount, out mmf, out lptrs);
                return 0;
            }));

            mmfname = mmf;
            ptrs = lptrs;

            return res;
        }
        /// <summary>
        /// Also returns a fixed 0 to the executor; no outcome is reported to the caller.
        /// </summary>
        public static void DeleteBuffers()
        {
            Executor.Invoke(new Func<int>(() =>
            {
                AtCore.DeleteBuffers();
                return 0;
            }));
        }

        public static bool IsIPC { get; private set; }
        /// <summary>
        /// Unset until SetAtCore runs, so SetAtCore must precede every member here that reaches
        /// AtCore.
        /// </summary>
        private static IAtCore AtCore { get; set; }
        /// <summary>
        /// Picks AtCoreIPC when isIPC is true and AtCoreLib otherwise, and records the choice in
        /// IsIPC.
        /// </summary>
        public static void SetAtCore(bool isIPC)
        {
            IsIPC = isIPC;
            if (isIPC)
            {
                AtCore = new AtCoreIPC();
            }
            else
            {
                AtCore =new AtCoreLib();
            }

        }

        /// <summary>
        /// Copies the debug log from the local application data Temp folder into the camera log
        /// folder under a time-prefixed name, overwriting a same-named copy. It then trims that
        /// folder's *atdebug.log files to the newest 1000 by creation time. Any exception is
        /// logged, not thrown.
        /// </summary>
        public static void CorrectATDebugLog()
        {
            try
            {
                var debugLog = Path.Combine(
                    Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData),
                    "Temp", "atdebug.log");
                if (File.Exists(debugLog))
                {
                    var session = DateTime.Now.ToString(CV1000DateFormat.FileNameFormat);
                    var RenameDebugLog = Path.Combine(FolderUtil.GetCameraLog(), $"{session}_atdebug.log");
                    System.IO.File.Copy(debugLog, RenameDebugLog, true);
                }

                // delete 1001～ file
                var files = Directory.EnumerateFiles(FolderUtil.GetCameraLog(), "*atdebug.log")
                    .Select(file => 
                        new 
                        { 
                            file, 
                            info = new FileInfo(file) 
                        })
                    .OrderBy(a => a.info.CreationTime)
                    .Select(a => a.file);
                // total is how many of the oldest files to delete: 1003 files give 3, while 1000
                // or fewer give zero or less and the loop stops at once. The query is enumerated
                // again by the foreach, oldest first, and the file just copied counts toward the
                // total.
                var total = files.Count() - 1000;
                int i = 0;
                foreach (var file in files)
                {
                    if (i >= total)
                    {
                        break;
                    }

                    // i counts only files actually deleted, so a file that vanished after listing
                    // does not use up a deletion and the next older one is taken instead.
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                        i += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                FrameWorkService.Provider.Current.WriteLog(new HandledException()
                {
                    Information = MethodBase.GetCurrentMethod().Name,
                    InnerException = ex
                });
            }
        }
    }
}
