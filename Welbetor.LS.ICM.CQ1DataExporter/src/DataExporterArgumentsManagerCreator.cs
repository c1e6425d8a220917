/*
 * Builds the command-line parser for the data exporter and turns an argument array into a
 * DataExporterArgumentModel. Create registers eight keywords, each with an expected parameter
 * count and a setter callback; ReadArguments runs the parser and then adds errors for missing
 * input and output folders. Each setter checks its parameters through CheckDefaultError, or
 * through CheckErrorIsStitch for STITCH. It then either writes the value into the model or appends
 * an ArgumentException to the model's ExceptionList. Errors are collected on the model instead of
 * thrown, so callers must inspect ExceptionList after ReadArguments returns.
 */
using System;
using Welbetor.LS.ICM.OperationWindowICM.ViewModels;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.CQ1DataExporter
{
    /// <summary>
    /// Holds no state; every member is static, and each Create call builds a fresh manager.
    /// </summary>
    class DataExporterArgumentsManagerCreator
    {
        /// <summary>
        /// コマンドライン引数の一覧
        /// </summary>
        public static ArgumentsManager<DataExporterArgumentModel> Create()
        {
            // Starts from the generic manager and then appends the exporter-specific keywords
            // below. The number in each entry is the parameter count that the setters compare
            // against value.Param.Count.
            ArgumentsManager<DataExporterArgumentModel> argsManager = ArgumentsManagerCreator<DataExporterArgumentModel>.Create();

            argsManager.ArgumentInfoList.Add(new ArgumentInfo<DataExporterArgumentModel>("INDIR", 1, SetInputFolder));
            argsManager.ArgumentInfoList.Add(new ArgumentInfo<DataExporterArgumentModel>("OUTDIR", 1, SetOutputFolder));
            // RMSLICES, RMMIP, RMSUM, TILE and TIME take no parameters and act as flags.
            argsManager.ArgumentInfoList.Add(new ArgumentInfo<DataExporterArgumentModel>("RMSLICES", 0, SetRemoveSlice));
            argsManager.ArgumentInfoList.Add(new ArgumentInfo<DataExporterArgumentModel>("RMMIP", 0, SetRemoveMip));
            argsManager.ArgumentInfoList.Add(new ArgumentInfo<DataExporterArgumentModel>("RMSUM", 0, SetRemoveSum));
            argsManager.ArgumentInfoList.Add(new ArgumentInfo<DataExporterArgumentModel>("TILE", 0, SetIsTile));
            // STITCH declares three parameters, but CheckErrorIsStitch also accepts two, which
            // leaves the target image unset.
            argsManager.ArgumentInfoList.Add(new ArgumentInfo<DataExporterArgumentModel>("STITCH", 3, SetIsStitch));
            argsManager.ArgumentInfoList.Add(new ArgumentInfo<DataExporterArgumentModel>("TIME", 0, SetTime));

            return argsManager;
        }


        /// <summary>
        /// コマンドライン引数を取得
        /// </summary>
        public static DataExporterArgumentModel ReadArguments(string[] args)
        {
            // The required-folder checks run only after parsing, so their errors come after any
            // errors the setters added.
            DataExporterArgumentModel model = Create().ReadArguments(args);

            // INDIR and OUTDIR are checked separately, so missing both yields two exceptions.
            if (!model.SpecifyInputFolder)
            {
                // 必須項目のため、エラーとして登録する
                model.ExceptionList.Add(new System.ArgumentException("Parameter error:InDir is not set"));
            }

            if (!model.SpecifyOutputFolder)
            {
                // 必須項目のため、エラーとして登録する
                model.ExceptionList.Add(new System.ArgumentException("Parameter error:OutDir is not set"));
            }

            return model;
        }


        /// <summary>
        /// コマンドライン引数を設定するメソッドの共通チェック処理
        /// </summary>
        /// <param name="overlapCheckFunc">指定した引数が存在する否かを判定する関数。Trueの場合は例外を返す</param>
        private static ArgumentException CheckDefaultError(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value, Func<bool> overlapCheckFunc)
        {
            ArgumentException retException = null;

            // The parameter count must match exactly; for example, INDIR with zero or two
            // parameters gives "Parameter error" rather than a value.
            if (value.Param.Count == value.Info.ParameterCount)
            {
                // The duplicate check runs only when the count is right, so a repeated keyword
                // with a bad count reports "Parameter error", not "Overlap Arg". The function is
                // evaluated here, so it sees the model's flag as it stands at this call.
                if (overlapCheckFunc())
                {
                    retException = new System.ArgumentException("Overlap Arg:" + value.ToString());
                }
            }
            else
            {
                retException = new System.ArgumentException("Parameter error:" + value.ToString());
            }

            return retException;
        }


        /// <summary>
        /// 入力フォルダ情報を設定するメソッド
        /// </summary>
        private static void SetInputFolder(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            // The lambda reads model.SpecifyInputFolder only when CheckDefaultError invokes it, so
            // it reflects the model's state at that moment rather than when the lambda was
            // created.
            ArgumentException chekckResult = CheckDefaultError(model, value, () => model.SpecifyInputFolder);

            if (chekckResult == null)
            {
                // Only the first parameter is used; the count check above guarantees that exactly
                // one exists.
                model.InputFolder = value.Param[0];
            }
            else
            {
                model.ExceptionList.Add(chekckResult);
            }
        }


        /// <summary>
        /// 出力フォルダ情報を設定するメソッド
        /// </summary>
        private static void SetOutputFolder(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            ArgumentException chekckResult = CheckDefaultError(model, value, () => model.SpecifyOutputFolder);

            if (chekckResult == null)
            {
                model.OutputFolder = value.Param[0];
            }
            else
            {
                model.ExceptionList.Add(chekckResult);
            }
        }

        /// <summary>
        /// Sliceファイルを削除するしないを設定するメソッド
        /// </summary>
        private static void SetRemoveSlice(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            ArgumentException chekckResult = CheckDefaultError(model, value, () => model.SpecifyRemoveSlice);

            if (chekckResult == null)
            {
                model.RemoveSlice = false;
            }
            else
            {
                model.ExceptionList.Add(chekckResult);
            }
        }

        /// <summary>
        /// MIPファイルを削除するしないを設定するメソッド
        /// </summary>
        private static void SetRemoveMip(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            ArgumentException chekckResult = CheckDefaultError(model, value, () => model.SpecifyRemoveMip);

            if (chekckResult == null)
            {
                model.RemoveMip = false;
            }
            else
            {
                model.ExceptionList.Add(chekckResult);
            }
        }

        /// <summary>
        /// SUMファイルを削除するしないを設定するメソッド
        /// </summary>
        private static void SetRemoveSum(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            ArgumentException chekckResult = CheckDefaultError(model, value, () => model.SpecifyRemoveSum);

            if (chekckResult == null)
            {
                model.RemoveSum = false;
            }
            else
            {
                model.ExceptionList.Add(chekckResult);
            }
        }

        /// <summary>
        /// タイルファイルを作成するしないを設定するメソッド
        /// </summary>
        private static void SetIsTile(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            ArgumentException chekckResult = CheckDefaultError(model, value, () => model.SpecifyIsTile);

            if (chekckResult == null)
            {
                // TILE and TIME set their flags to true, while the RM keywords above set theirs to
                // false.
                model.IsTile = true;
            }
            else
            {
                model.ExceptionList.Add(chekckResult);
            }
        }


        /// <summary>
        /// 結合タイルファイルを作成するメソッド
        /// </summary>
        private static void SetIsStitch(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            // STITCH uses its own check because it accepts two or three parameters instead of
            // exactly the declared count.
            ArgumentException chekckResult = CheckErrorIsStitch(model, value);

            if (chekckResult == null)
            {
                int targetCh;
                int overlapPixel;
                // True only with three parameters, meaning a target image was given.
                bool isParamUset = (value.Param.Count == 3);
                TargetImageOfXYTille targetImage = TargetImageOfXYTille.TargetImage1;

                // Short-circuiting skips the enum parse when only two parameters exist. Any parse
                // failure adds one "Parameter error" and leaves IsStitch and the other stitch
                // fields untouched. Enum.TryParse also accepts numeric strings as well as member
                // names.
                if (!int.TryParse(value.Param[0], out targetCh)
                 || !int.TryParse(value.Param[1], out overlapPixel)
                 || (isParamUset && !Enum.TryParse(value.Param[2], out targetImage))
                )
                {
                    model.ExceptionList.Add(new System.ArgumentException("Parameter error:" + value.ToString()));
                }
                else
                {
                    model.IsStitch = true;
                    // -1 leaves a value unspecified: "STITCH 2 -1" gives TargetCh 2 and
                    // OverlapPixel null, and with no third parameter TargetImage is null as well.
                    model.TargetCh = targetCh == -1 ? (int?)null : targetCh;
                    model.OverlapPixel = overlapPixel == -1 ? (int?)null : overlapPixel;
                    // With two parameters, the default TargetImage1 assigned above is discarded in
                    // favour of null.
                    model.TargetImage = !isParamUset ? (TargetImageOfXYTille?)null : targetImage;
                }

            }
            else
            {
                model.ExceptionList.Add(chekckResult);
            }
        }


        /// <summary>
        /// 結合タイルファイルを作成する際のコマンドライン引数整合性チェック
        /// </summary>
        private static ArgumentException CheckErrorIsStitch(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            ArgumentException retException = null;

            // With ParameterCount 3, this accepts 2 or 3 parameters; 0, 1 or 4 give "Parameter
            // error".
            if (value.Param.Count == value.Info.ParameterCount || value.Param.Count == (value.Info.ParameterCount - 1))
            {
                if (model.SpecifyIsStitch)
                {
                    retException = new System.ArgumentException("Overlap Arg:" + value.ToString());
                }
            }
            else
            {
                retException = new System.ArgumentException("Parameter error:" + value.ToString());
            }

            return retException;
        }

        /// <summary>
        /// Timeファイルを出力するするしないを設定するメソッド
        /// </summary>
        private static void SetTime(DataExporterArgumentModel model, ArgumentValue<DataExporterArgumentModel> value)
        {
            // Same pattern as TILE: a duplicate TIME, or TIME with any parameter, adds an error
            // instead of setting IsTime.
            ArgumentException chekckResult = CheckDefaultError(model, value, () => model.SpecifyIsTime);

            if (chekckResult == null)
            {
                model.IsTime = true;
            }
            else
            {
                model.ExceptionList.Add(chekckResult);
            }
        }
    }
}
