/*
 * Fits a two-dimensional Gaussian shading model to the difference between a light image and a dark
 * image, then writes the fit, its residual and derived images to disk. Execute loads both images
 * and subtracts them. Analyze then finds thresholds, builds a binary object mask and minimizes the
 * fit with DownhillSimplex, and CalculateShading divides the data by the model and gets shading
 * values through ShadingRepoter. Results and errors travel in one ShadingOutput, which
 * WriteShadingResult reads afterwards. WriteShadingResult needs the ModelImage, ResidualImage,
 * ResultImage, Mask and Parameter that Execute filled, and it reloads the input files from the
 * parameter paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Correction
{
    public class ShadingAnalyzer
    {
        /// <summary>
        /// File name endings added to the folder-plus-prefix path built in WriteShadingResult. For
        /// example, prefix "a" gives a.tif, a_residual.tif, a.txt, a_result.tif and
        /// a_mosaicResidual.tif.
        /// </summary>
        public static string modelSuffix = ".tif";
        public static string residualSuffix = "_residual.tif";
        public static string txtSuffix = ".txt";
        public static string resultSuffix = "_result.tif";
        public static string mosaicSuffix = "_mosaicResidual.tif";

        /// <summary>
        /// Messages stored in ShadingOutput.Error when loading, the size check, the fit check, the
        /// mask area check or the output path check fails.
        /// </summary>
        public static string NotLightFile = "Light data cannot be found.";
        public static string NotDarkFile = "Dark data cannot be found.";
        public static string SizeError = "Light and Dark data size mismatch.";
        public static string OverFittingMaxLoop = "Iterations of fitting exceeded the maximum limit.";
        public static string NonThrehsoldArea = "There is no object area. (Threshold is too high or too many erosions are applied ?)";
        public static string OutsideSigmaX = "Sigma X is out of range.";
        public static string OutsideSigmaY = "Sigma Y is out of range.";
        public static string OutsideCenterX = "Center X point is outside the field of view.";
        public static string OutsideCenterY = "Center Y point is outside the field of view.";
        public static string notSetFilePath = "A correct file path is not set.";
        /// <summary>
        /// Shared by CalculateShading for shading values and by WriteShadingResult for colour-bar
        /// bitmaps; the statistics report builds its own instance instead.
        /// </summary>
        private ShadingRepoter reporter = new ShadingRepoter();

        /// <summary>
        /// Colorbar 表示レンジ　最小値
        /// </summary>
        public int pseudoColorMin = 3000;
        /// <summary>
        /// Colorbar 表示レンジ　最大値
        /// </summary>
        public int pseudoColorMax = 10000;

        /// <summary>
        /// Multiplied by the model width and height in WriteShadingResult and rounded away from
        /// zero, so a 1000 x 800 image gives 40 and 32 partitions for CreateMosaicImage.
        /// </summary>
        public double mosaicMaskRatio = 0.04;	// このパーセンテージをマスク領域とする
        

        #region Public Method
        /// <summary>
        /// 解析の実行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public ShadingOutput Execute(ShadingCalcParameter parameter)
        {
            // Begin time and parameter are recorded first so they are present even when a check
            // below returns early with only Error set.
            ShadingOutput shadingOutput = new ShadingOutput();
            shadingOutput.AnalysisBeginTime = DateTime.Now;
            shadingOutput.Parameter = parameter;
            try
            {
                // 入力データ読み込み
                ImageData lightImage = new ImageData(parameter.LightFilePath);
                // A null Pixels array is treated as a failed load of the light file; the dark file
                // is checked the same way next.
                if (lightImage.Pixels == null)
                {
                    shadingOutput.Error = NotLightFile;
                    return shadingOutput;
                }
                ImageData darkImage = new ImageData(parameter.DarkFilePath);
                if (darkImage.Pixels == null)
                {
                    shadingOutput.Error = NotDarkFile;
                    return shadingOutput;
                }
                // GetSubArray indexes both arrays with the light image's size, so differing sizes
                // must stop here before any pixel is read.
                if (lightImage.Width != darkImage.Width || lightImage.Height != darkImage.Height)
                {
                    shadingOutput.Error = SizeError;
                    return shadingOutput;
                }
                // Light minus dark, pixel by pixel. Dropping both inputs right after lets the
                // collector reclaim them before the memory-heavy fit.
                ImageData differenceImage = new ImageData(GetSubArray(lightImage.Pixels, darkImage.Pixels));
                lightImage = null;
                darkImage = null;

                // 解析
                Analyze(parameter, differenceImage, ref shadingOutput);
                // Analyze must run first, because CalculateShading reads the ModelImage, Mask, X0
                // and Y0 that Analyze stores in shadingOutput.
                CalculateShading(differenceImage, shadingOutput);

            }
            catch (Exception ez)
            {
                // Any failure while loading or analysing becomes the full exception text in Error
                // instead of propagating, so the caller still receives a ShadingOutput.
                shadingOutput.Error = ez.ToString();
            }
            finally
            {
                GC.Collect();
            }
            // End time is set only when control reaches this point; the early returns above leave
            // it unset.
            shadingOutput.AnalysisEndTime = DateTime.Now;
            return shadingOutput;
        }

        // 現在は使用していない
        // テスト用にLightDataとDarkDataのImageDataを値渡しするExecuteメソッドでも解析できる仕様にしていいたもの
        private ShadingOutput Execute(ShadingCalcParameter parameter, ImageData lightImage, ImageData darkImage)
        {
            // Same flow as the public Execute, but it takes images already in memory, and a null
            // image object counts as a missing file.
            ShadingOutput shadingOutput = new ShadingOutput();
            shadingOutput.AnalysisBeginTime = DateTime.Now;
            shadingOutput.Parameter = parameter;
            try
            {
                if (lightImage == null || lightImage.Pixels == null)
                {
                    shadingOutput.Error = NotLightFile;
                    return shadingOutput;
                }
                if (darkImage == null || darkImage.Pixels == null)
                {
                    shadingOutput.Error = NotDarkFile;
                    return shadingOutput;
                }
                if (lightImage.Width != darkImage.Width || lightImage.Height != darkImage.Height)
                {
                    shadingOutput.Error = SizeError;
                    return shadingOutput;
                }
                // The paths are copied into the parameter because WriteShadingResult reloads the
                // light and dark files from them to draw the mosaic images.
                parameter.LightFilePath = lightImage != null ? lightImage.FilePath : "";
                parameter.DarkFilePath = darkImage != null ? darkImage.FilePath : "";

                ImageData differenceImage = new ImageData(GetSubArray(lightImage.Pixels, darkImage.Pixels));

                Analyze(parameter, differenceImage, ref shadingOutput);
                CalculateShading(differenceImage, shadingOutput);
            }
            catch (Exception ez)
            {
                shadingOutput.Error = ez.ToString();
            }
            finally
            {
                GC.Collect();
            }
            shadingOutput.AnalysisEndTime = DateTime.Now;
            return shadingOutput;
        }
        #endregion


        #region Public Method
        /// <summary>
        /// 解析結果を出力ファイルに保存する
        /// </summary>
        /// <param name="shadingOutput"></param>
        /// <param name="outFolderPath"></param>
        /// <param name="filePrefix"></param>
        public void WriteShadingResult(ref ShadingOutput shadingOutput, string outFolderPath, string filePrefix)
        {
            // Both the folder and the prefix must be non-null and non-empty; otherwise Error is
            // set and no file is written.
            if (outFolderPath == "" | outFolderPath == null | filePrefix == "" | filePrefix == null)
            {
                shadingOutput.Error = notSetFilePath;
                return;
            }


            // A missing output folder is created, including any missing parent folders.
            if (!Directory.Exists(outFolderPath))
            {
                Directory.CreateDirectory(outFolderPath);
            }
            // Every output file name is this folder-plus-prefix path with a suffix appended.
            string outPath = outFolderPath + Path.DirectorySeparatorChar + filePrefix;

            // 16383, the largest 14-bit value, is the upper clip for the residual images written
            // below.
            double maxValue = Math.Pow(2, 14) - 1;

            // Model書き込み
            try
            {
                // Each write below follows one pattern. An IOException, or an
                // InvalidOperationException whose inner exception is exactly IOException, sets
                // Error and skips all later files. Any other exception is swallowed and the next
                // file is still attempted.
                shadingOutput.ModelImage.Write(outPath + modelSuffix);
            }
            catch (IOException ez)
            {
                shadingOutput.Error = ez.ToString();
                return;
            }
            catch (InvalidOperationException ez)
            {
                if (ez.InnerException != null)
                {
                    if (ez.InnerException.GetType() == typeof(IOException))
                    {
                        shadingOutput.Error = ez.InnerException.ToString();
                        return;
                    }
                }
            }
            catch
            {
            }

            // Residual書き込み
            try
            {
                // The residual is rescaled into the unsigned range before writing: 0.05 becomes
                // 10050, −12 clips to 0 and 7 clips to 16383. The array size is taken from the
                // model image.
                int imgXsize = shadingOutput.ModelImage.Width;
                int imgYsize = shadingOutput.ModelImage.Height;
                double[,] data = CorrectResidualData(shadingOutput.ResidualImage.Pixels, imgXsize, imgYsize, maxValue);
                ImageData residualOutput = new ImageData();
                residualOutput.Pixels = data;
                // A new ImageData is written, so the stored ResidualImage keeps its unscaled
                // relative values.
                residualOutput.Write(outPath + residualSuffix);
            }
            catch (IOException ez)
            {
                shadingOutput.Error = ez.ToString();
                return;
            }
            catch (InvalidOperationException ez)
            {
                if (ez.InnerException != null)
                {
                    if (ez.InnerException.GetType() == typeof(IOException))
                    {
                        shadingOutput.Error = ez.InnerException.ToString();
                        return;
                    }
                }
            }
            catch
            {
            }
            // Result書き込み
            try
            {
                // ResultImage is written as CalcResultImage produced it, without the rescaling
                // applied to the residuals.
                shadingOutput.ResultImage.Write(outPath + resultSuffix);
            }
            catch (IOException ez)
            {
                shadingOutput.Error = ez.ToString();
                return;
            }
            catch (InvalidOperationException ez)
            {
                if (ez.InnerException != null)
                {
                    if (ez.InnerException.GetType() == typeof(IOException))
                    {
                        shadingOutput.Error = ez.InnerException.ToString();
                        return;
                    }
                }
            }
            catch
            {
            }

            // モザイク化したResidual書き込み
            try
            {
                int imgXsize = shadingOutput.ModelImage.Width;
                int imgYsize = shadingOutput.ModelImage.Height;
                // The mosaic is computed here rather than in Execute and stored in shadingOutput,
                // then given the same ×1000, +10000 scaling and clipping as the residual.
                shadingOutput.MosaicResidualImage = calcMosaicResidual(shadingOutput.ResidualImage);
                double[,] data = CorrectResidualData(shadingOutput.MosaicResidualImage.Pixels, imgXsize, imgYsize, maxValue);
                ImageData mosaicResidualOutput = new ImageData();
                mosaicResidualOutput.Pixels = data;
                mosaicResidualOutput.Write(outPath + mosaicSuffix);
            }
            catch (IOException ez)
            {
                shadingOutput.Error = ez.ToString();
                return;
            }
            catch (InvalidOperationException ez)
            {
                if (ez.InnerException != null)
                {
                    if (ez.InnerException.GetType() == typeof(IOException))
                    {
                        shadingOutput.Error = ez.InnerException.ToString();
                        return;
                    }
                }
            }
            catch
            {
            }



            // Evaluation Data 書き込み
            {
                FileStream txtFS = null;
                try
                {
                    // The report text comes from ShadingRepoter and is written as UTF-8. The
                    // finally block closes the underlying stream even when writing fails.
                    txtFS = new FileStream(outPath + txtSuffix, FileMode.Create);
                    StreamWriter txtSR = new StreamWriter(txtFS, Encoding.UTF8);
                    txtSR.Write(GetShadingEvaluationStatisticsReportString(shadingOutput));
                    txtSR.Close();
                }
                catch (IOException ez)
                {
                    shadingOutput.Error = ez.ToString();
                    return;
                }
                catch (InvalidOperationException ez)
                {
                    if (ez.InnerException != null)
                    {
                        if (ez.InnerException.GetType() == typeof(IOException))
                        {
                            shadingOutput.Error = ez.InnerException.ToString();
                            return;
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    try
                    {
                        if (txtFS != null)
                        {
                            txtFS.Close();
                        }
                    }
                    catch
                    {
                    }
                }
            }

            //Colorbar ModelData書き込み
            {
                // One converter serves all three colour-bar images below.
                PseudoColorConvertor pseudo = new PseudoColorConvertor();
                try
                {
                    if (shadingOutput.ModelImage != null)
                    {
                        // Model values are mapped onto colours between pseudoColorMin and
                        // pseudoColorMax. With the defaults the bar spans 3000 to 10000 in 7001
                        // steps, one per integer value.
                        byte[] pixels = pseudo.Convert(shadingOutput.ModelImage.Pixels, pseudoColorMin, pseudoColorMax);
                        // Rgb24 uses three bytes per pixel, hence the stride of width × 3. When
                        // Convert returns null, a null source is handed to AddColorBarBitmap.
                        BitmapSource source = pixels != null
                                   ? BitmapSource.Create(shadingOutput.ModelImage.Width,
                                   shadingOutput.ModelImage.Height, 96, 96,
                                   System.Windows.Media.PixelFormats.Rgb24, null, pixels, shadingOutput.ModelImage.Width * 3)
                                                      : null;
                        BitmapFrame bmp = BitmapFrame.Create(reporter.AddColorBarBitmap(source, pseudoColorMin, pseudoColorMax, (pseudoColorMax - pseudoColorMin + 1)));
                        // The colour range is part of the file name, for example
                        // prefix_ColorB-R(3000-10000).png with the defaults.
                        FileStream fs = new FileStream(outPath + "_ColorB-R(" + pseudoColorMin + "-" + pseudoColorMax + ").png", FileMode.Create);
                        PngBitmapEncoder encoderP = new PngBitmapEncoder();
                        encoderP.Frames.Add(bmp);
                        encoderP.Save(fs);
                        fs.Close();
                    }
                }
                catch (IOException ez)
                {
                    shadingOutput.Error = ez.ToString();
                    return;
                }
                catch (InvalidOperationException ez)
                {
                    if (ez.InnerException != null)
                    {
                        if (ez.InnerException.GetType() == typeof(IOException))
                        {
                            shadingOutput.Error = ez.InnerException.ToString();
                            return;
                        }
                    }
                }
                catch
                {
                }
                // Forcing a collection here lets the first bitmap's buffers be reclaimed before
                // the input files are reloaded below.
                GC.Collect();

                //Colorbar Mosaic Residual書き込み
                try
                {
                    if (shadingOutput.ModelImage != null)
                    {
                        int pseudo_colorRange = 50;  // Colorの数
                        // Execute discards the light and dark images after subtracting, so the
                        // difference is rebuilt here from the paths in Parameter. This block
                        // therefore depends on those files still being readable.
                        ImageData lightImage = new ImageData(shadingOutput.Parameter.LightFilePath);
                        ImageData darkImage = new ImageData(shadingOutput.Parameter.DarkFilePath);
                        // Same light-minus-dark difference that Execute analysed, used as the
                        // original image for the mosaic.
                        ImageData differenceImage = new ImageData(GetSubArray(lightImage.Pixels, darkImage.Pixels));
                        lightImage = null;
                        darkImage = null;
                        MosaicImageCreator mosaic = new MosaicImageCreator();
                        AdjustmentOfContrast adj = new AdjustmentOfContrast();

                        // draw original image in mosaic form. 
                        // MosaicCreator は元データを大きなブロックにしてReturnする
                        // mosaic の　ブロックサイズはMask からHistogramで取り、Contrastは元データから取る
                        int partitionXCnt = (int)Math.Round(shadingOutput.ModelImage.Width * mosaicMaskRatio, MidpointRounding.AwayFromZero);
                        int partitionYCnt = (int)Math.Round(shadingOutput.ModelImage.Height * mosaicMaskRatio, MidpointRounding.AwayFromZero);
                        // The mask comes from Analyze, so the mosaic blocks follow the same object
                        // area that the fit used.
                        double[,] mosaicImage = mosaic.CreateMosaicImage(differenceImage.Pixels, shadingOutput.Mask, partitionXCnt, partitionYCnt);     // mask図と対応した Mosaic Image を得る

                        // The contrast range is taken only from the original mosaic. The same
                        // MinMaxValue is reused for the result mosaic below, so both PNGs share
                        // one colour scale and carry the same range in their names.
                        List<ImageData> img_list = new List<ImageData>();
                        img_list.Add(new ImageData(mosaicImage));
                        MinMaxValue s = adj.GetContrastValue(img_list, 0.3, 1.0, 128);    //このMinMaxValue構造体のStructですべての元になる画像データからContrastを取り　Mask特徴から得たMosaicに対して Maskの連続数に合わせて濃淡を付ける



                        // convert from image value to byte value & create pseudo color image
                        // 定義したレンジから pseudo_color 用の8bitデータを得る
                        byte[] pixels = pseudo.Convert(mosaicImage, s.MinValue, s.MaxValue, pseudo_colorRange);

                        // The bitmap is sized from the model image, so the converted mosaic must
                        // have the model's width and height.
                        BitmapSource source = pixels != null
                                   ? BitmapSource.Create(shadingOutput.ModelImage.Width,
                                   shadingOutput.ModelImage.Height, 96, 96,
                                   System.Windows.Media.PixelFormats.Rgb24, null, pixels, shadingOutput.ModelImage.Width * 3)
                                                      : null;
                        // This colour bar has 50 steps, unlike the one-step-per-value bar of the
                        // model image.
                        BitmapFrame bmp = BitmapFrame.Create(reporter.AddColorBarBitmap(source, s.MinValue, s.MaxValue, pseudo_colorRange));
                        FileStream fs = new FileStream(outPath + "_OriginalColorMosaicB-R(" + s.MinValue + "-" + s.MaxValue + ").png", FileMode.Create);
                        PngBitmapEncoder encoderP = new PngBitmapEncoder();
                        encoderP.Frames.Add(bmp);
                        encoderP.Save(fs);
                        fs.Close();
                        {
                            // draw result image in mosaic form. 
                            // MosaicCreator は元データを大きなブロックにしてReturnする
                            // mosaic の　ブロックサイズはMask からHistogramで取り、Contrastは元データから取る
                            double[,] mosaicmosaicImage = mosaic.CreateMosaicImage(shadingOutput.ResultImage.Pixels, shadingOutput.Mask, partitionXCnt, partitionYCnt);     // mask図と対応した Mosaic Image を得る




                            // convert from image value to byte value & create pseudo color image
                            // 定義したレンジから pseudo_color 用の8bitデータを得る
                            byte[] pixelsR = pseudo.Convert(mosaicmosaicImage, s.MinValue, s.MaxValue, pseudo_colorRange);

                            // The result mosaic uses the same mask, partition counts and contrast
                            // range as the original mosaic.
                            BitmapSource sourceR = pixelsR != null
                                       ? BitmapSource.Create(shadingOutput.ModelImage.Width,
                                       shadingOutput.ModelImage.Height, 96, 96,
                                       System.Windows.Media.PixelFormats.Rgb24, null, pixelsR, shadingOutput.ModelImage.Width * 3)
                                                          : null;
                            BitmapFrame bmpR = BitmapFrame.Create(reporter.AddColorBarBitmap(sourceR, s.MinValue, s.MaxValue, pseudo_colorRange));
                            // The name differs from the original mosaic only by the word Result.
                            FileStream fsR = new FileStream(outPath + "_ResultColorMosaicB-R(" + s.MinValue + "-" + s.MaxValue + ").png", FileMode.Create);
                            PngBitmapEncoder encoderR = new PngBitmapEncoder();
                            encoderR.Frames.Add(bmpR);
                            encoderR.Save(fsR);
                            fsR.Close();

                        }
                    }
                }
                catch (IOException ez)
                {
                    shadingOutput.Error = ez.ToString();
                    return;
                }
                catch (InvalidOperationException ez)
                {
                    if (ez.InnerException != null)
                    {
                        if (ez.InnerException.GetType() == typeof(IOException))
                        {
                            shadingOutput.Error = ez.InnerException.ToString();
                            return;
                        }
                    }
                }
                catch
                {
                }
                GC.Collect();
            }
        }
        #endregion

        #region 評価データファイル
        /// <summary>
        /// Shading評価用統計レポートファイルを作成する
        /// </summary>
        /// <param name="shadingOutput"></param>
        /// <returns></returns>
        private string GetShadingEvaluationStatisticsReportString(ShadingOutput shadingOutput)
        {
            // A fresh reporter builds the Gaussian statistics text from values already stored in
            // shadingOutput, so this only makes sense after Execute.
            ShadingRepoter reporter = new ShadingRepoter();
            return reporter.GetShadingEvaluationStatisticsReport_Gaussian(shadingOutput);
        }

        #endregion

        #region 解析
        /// <summary>
        /// 画像データを解析し、モデルとResidualを作成する
        /// </summary>
        /// <param name="parameter">パラメタ</param>
        /// <param name="image">画像</param>
        /// <param name="shadingOutput">戻り値</param>
        private void Analyze(ShadingCalcParameter parameter, ImageData image, ref ShadingOutput shadingOutput)
        {
            // ※途中で値を変更するものは作業用の変数にする
            double[,] subData = image.Pixels;
            int imgXsize = image.Width;
            int imgYsize = image.Height;

            // HotThreshold計算
            double normalizeValue;
            // The high threshold and the starting normalization both come from a sorted sample of
            // the central image region; see CalcHighThreshold.
            double beadsThreshGlHi = CalcHighThreshold(subData, out normalizeValue,
                parameter.NormalizeTopMargin, parameter.MaxThresholdTopMargin, parameter.MaxThresholdMult);
            // Kept for the report. The same value also excludes bright pixels from the fitting
            // model and from the residual.
            shadingOutput.MaxThrehold = beadsThreshGlHi;

            // Background RMSからThreshold計算、Binary化
            double mean;
            double noiseRMS;
            double beadsThreshGl;
            // The low threshold is the background mean plus 20 background RMS, capped by
            // ThreshLimit. It separates object from background in the binary mask.
            CalculateInDataStatistics(subData, parameter.ThreshLimit, parameter.EdgeSkipX, parameter.EdgeSkipY, out mean, out noiseRMS, out beadsThreshGl);
            shadingOutput.MinThrehold = beadsThreshGl;
            int[,] binaryDataGl;
            // With binarization off, every pixel including the border is marked 1, so the mask
            // excludes nothing.
            if (parameter.DoBinarize)
            {
                binaryDataGl = binarizationAndErosion(subData, beadsThreshGl, parameter.NumberOfErosions);
            }
            else
            {
                binaryDataGl = new int[imgYsize, imgXsize];
                for (int g = 0; g < imgYsize; g++)
                {
                    for (int h = 0; h < imgXsize; h++)
                    {
                        binaryDataGl[g, h] = 1;
                    }
                }
            }

            // パラメータFit
            int paramCount = 5;
            // Fit vector order is normalization, sigma X, sigma Y, center X, center Y. Start
            // values are the sampled level, 0.38 of each image size and the image center; for 1000
            // x 800 that gives sigmas 380 and 304 and center 500, 400.
            double[] parameters = new double[paramCount];
            parameters[0] = normalizeValue;  // start normalize
            parameters[1] = imgXsize * 0.38; // Sigma X
            parameters[2] = imgYsize * 0.38; // Sigma Y
            parameters[3] = imgXsize / 2.0;  // Center X
            parameters[4] = imgYsize / 2.0;  // Center Y
            double[] deltaParameters = new double[paramCount];

            // Each simplex step is 20% of its start value, for example 76 for a sigma X of 380. A
            // start value of 0 gets a zero step.
            for (int i = 0; i < paramCount; i++)
            {
                deltaParameters[i] = parameters[i] * 0.2;
            }
            // The chi-square model receives the data, mask, high threshold, sizes and edge skips
            // as properties, all set before the mask and simplex below use it.
            SigmaChi2Model sigmaChi2Model = new SigmaChi2Model();
            sigmaChi2Model.BeadsThreshGlHi = beadsThreshGlHi;
            sigmaChi2Model.BinaryDataGl = binaryDataGl;
            sigmaChi2Model.SubDataGl = subData;
            sigmaChi2Model.ImgXsizeGl = imgXsize;
            sigmaChi2Model.ImgYsizeGl = imgYsize;
            sigmaChi2Model.EdgeSkipXGl = parameter.EdgeSkipX;
            sigmaChi2Model.EdgeSkipYGl = parameter.EdgeSkipY;

            int vList = paramCount;
            // The initial simplex has paramCount + 1 = 6 vertices of 5 values each. Row 0 is the
            // start point, and row i shifts only parameter i − 1 by its step, so with sigma X 380
            // row 2 holds 456 in column 1.
            double[,] vStart = new double[vList + 1, vList];

            for (int j = 0; j < vList; j++)
            {
                vStart[0, j] = parameters[j];
            }

            for (int i = 1; i < vList + 1; i++)
            {
                for (int j = 0; j < vList; j++)
                {
                    vStart[i, j] = parameters[j];
                    if (i == j + 1) vStart[i, j] += deltaParameters[j];
                }
            }
            // Collecting before the fit frees the temporary arrays left from thresholding and
            // binarization.
            GC.Collect();

            // Maskの生成
            shadingOutput.Mask = sigmaChi2Model.CreateTestChi2_rev4_BeadsMask();
            // パラメータFit 本体
            DownhillSimplex downhillSimplex = new DownhillSimplex(new DownhillSimplex.FunctionToBeMinimized(sigmaChi2Model.TestChi2_rev4_Beads), vList, vStart);
            // The iteration limit comes from the parameters. A non-empty errorString from the
            // simplex is reported by CheckMinimizeError as OverFittingMaxLoop.
            downhillSimplex.MaximumNumberOfInterations = parameter.MaxFittingLoop;
            double[] pmin = downhillSimplex.Minimize();
            shadingOutput.FittingLoopCount = downhillSimplex.numberOfIterations;

            // The fitted values are stored before the range check, so the model and residual below
            // are computed from them even when a check fails.
            shadingOutput.Normalize = pmin[0];
            shadingOutput.SigmaX = pmin[1];
            shadingOutput.SigmaY = pmin[2];
            shadingOutput.X0 = pmin[3];
            shadingOutput.Y0 = pmin[4];

            // Only the first failing check sets Error, and the analysis continues after it.
            CheckMinimizeError(downhillSimplex.errorString, pmin, imgXsize, imgYsize, ref shadingOutput);

            // The model and residual use the fitted values held in shadingOutput, not pmin
            // directly.
            CalculateResidualDataAndModel(subData, binaryDataGl, beadsThreshGlHi,
                parameter.EdgeSkipX, parameter.EdgeSkipY, ref shadingOutput);
        }
        #endregion

        #region 内部メソッド
        /// <summary>
        /// Subtracts value2 from value1 element by element in [row, column] order. The size comes
        /// from value1, so value2 must be at least that large, which Execute checks first.
        /// </summary>
        private double[,] GetSubArray(double[,] value1, double[,] value2)
        {
            int x = value1.GetLength(1);
            int y = value1.GetLength(0);
            double[,] result = new double[y, x];

            for (int i = 0; i < y; i++)
            {
                for (int j = 0; j < x; j++)
                {
                    result[i, j] = value1[i, j] - value2[i, j];
                }
            }
            return result;
        }

        /// <summary>
        /// 差分データから、しきい値を取得
        /// </summary>
        /// <param name="subData"></param>
        /// <param name="normalizeValue"></param>
        /// <param name="normalizeTopMargin"></param>
        /// <param name="maxValueTopMargin">最大値取得 上位からの率</param>
        /// <param name="maxValueMult">最大値を低めに取るための係数</param>
        /// <returns></returns>
        private double CalcHighThreshold(double[,] subData, out double normalizeValue, double normalizeTopMargin, double maxValueTopMargin, double maxValueMult)
        {
            int imgXsize = subData.GetLength(1);
            int imgYsize = subData.GetLength(0);
            List<double> aboveTheMean = new List<double>();
            // Samples every second row and column of the central 20%–80% region. A 100 x 100 image
            // gives rows and columns 20, 22 … 78, so 30 × 30 = 900 values.
            for (int i = (int)(imgYsize * 0.2); i < imgYsize * 0.8; i += 2)
            {
                for (int j = (int)(imgXsize * 0.2); j < imgXsize * 0.8; j += 2)
                {
                    aboveTheMean.Add(subData[i, j]);
                }
            }
            // After sorting, each margin picks a rank counted from the top. With 900 values and a
            // normalize margin of 0.01 the index is (int)(900 × 0.99) = 891.
            aboveTheMean.Sort();
            normalizeValue = aboveTheMean[(int)(aboveTheMean.Count * (1.0 - normalizeTopMargin))];
            // The high threshold is the value at the max-margin rank times maxValueMult, so a
            // factor below 1 sets it under that sampled value.
            return aboveTheMean[(int)(aboveTheMean.Count * (1.0 - maxValueTopMargin))] * maxValueMult;
        }

        /// <summary>
        /// 画像データから統計情報を計算
        /// </summary>
        /// <param name="subData"></param>
        /// <param name="threshLimit"></param>
        /// <param name="edgeSkipX"></param>
        /// <param name="edgeSkipY"></param>
        /// <param name="mean"></param>
        /// <param name="noiseRMS"></param>
        /// <param name="beadsThreshGl"></param>
        private void CalculateInDataStatistics(double[,] subData, double threshLimit, int edgeSkipX, int edgeSkipY, out double mean, out double noiseRMS, out double beadsThreshGl)
        {
            double backgroundThreshold = 20.0;  // 構成するbackground pixelの上限値。backgroundPixelのMEANとRMSを再計算するために利用
            int backgroundEvaluationIter = 16;  // iterationumber of algorithm to find out average background and deviation
            double backgroundEvaluationSigma = 3.0; // adaptive background selection is done based on mean + N sigma

            // calculate MEAN and RMS
            mean = CalcBackGroundMeanAndRMS(subData, out noiseRMS, backgroundEvaluationIter, backgroundEvaluationSigma, edgeSkipX, edgeSkipY);

            // For mean 100 and RMS 5 the threshold is 100 + 20 × 5 = 200; a ThreshLimit of 150
            // caps it at 150.
            double beadsThreshGlValue = mean + backgroundThreshold * noiseRMS;
            beadsThreshGl = (beadsThreshGlValue > threshLimit) ? threshLimit : beadsThreshGlValue;
        }

        /// <summary>
        /// 二値化&Erosion
        /// </summary>
        /// <param name="subData"></param>
        /// <param name="beadsThreshGl"></param>
        /// <param name="numberOfErosions"></param>
        /// <returns></returns>
        private int[,] binarizationAndErosion(double[,] subData, double beadsThreshGl, int numberOfErosions)
        {
            int imgXsize = subData.GetLength(1);
            int imgYsize = subData.GetLength(0);
            int[,] erodedBinaryImage = new int[imgYsize, imgXsize]; // Erosion を行った画像データ
            int[,] binaryImage = new int[imgYsize, imgXsize];// それ以外の画像データ

            {
                // Pixels strictly above the threshold become 1. The outermost rows and columns are
                // never visited, so they stay 0.
                for (int y = 1; y < imgYsize - 1; y++)
                {
                    for (int x = 1; x < imgXsize - 1; x++)
                    {
                        if (subData[y, x] > beadsThreshGl)
                        {
                            binaryImage[y, x] = 1; erodedBinaryImage[y, x] = 1;
                        }
                    }
                }
            }

            // Erosionの実施
            for (int m = 0; m < numberOfErosions; m++)
            {
                // Each pass reads the previous pass's image and clears a pixel when any of its
                // four neighbours is 0, trimming one pixel from every object edge. Copying back
                // only after the pass keeps clearing from spreading within a single pass.
                for (int y = 1; y < imgYsize - 1; y++)
                {
                    for (int x = 1; x < imgXsize - 1; x++)
                    {
                        if (binaryImage[y - 1, x] == 0 || binaryImage[y + 1, x] == 0 || binaryImage[y, x - 1] == 0 || binaryImage[y, x + 1] == 0)
                        {
                            erodedBinaryImage[y, x] = 0;
                        }
                    }
                }
                for (int y = 0; y < imgYsize; y++)
                {
                    for (int x = 0; x < imgXsize; x++)
                    {
                        binaryImage[y, x] = erodedBinaryImage[y, x];
                    }
                }
            }
            // 1 marks object pixels that survived every erosion, and 0 marks background.
            return erodedBinaryImage;
        }

        /// <summary>
        /// Background RMSと、MEANを求める
        /// </summary>
        /// <param name="subData"></param>
        /// <param name="noiseRMS"></param>
        /// <param name="nIteration"></param>
        /// <param name="backgroundEvaluationSigma"></param>
        /// <param name="edgeSkipX"></param>
        /// <param name="edgeSkipY"></param>
        /// <returns></returns>
        private double CalcBackGroundMeanAndRMS(double[,] subData, out double noiseRMS, int nIteration, double backgroundEvaluationSigma, int edgeSkipX, int edgeSkipY)
        {
            int imgXsize = subData.GetLength(1);
            int imgYsize = subData.GetLength(0);
            // The first estimate uses every pixel inside the edge-skip box, objects included.
            double mean = CalcMeanAndRMS(subData, edgeSkipX, edgeSkipY, out noiseRMS);
            // Runs nIteration − 1 refinements, which is 15 for the caller's 16. Each pass takes
            // the mean from pixels below mean + sigma × RMS, and the RMS only from pixels below
            // the previous mean.
            for (int i = 1; i < nIteration; i++)
            {
                double countX = 0;
                double sumX = 0;
                double sumX2 = 0;
                double countAll = 0;
                double sumAll = 0;
                double sumAll2 = 0;
                for (int iy = edgeSkipY; iy < imgYsize - edgeSkipY; iy++)
                {
                    for (int ix = edgeSkipX; ix < imgXsize - edgeSkipX; ix++)
                    {
                        if (subData[iy, ix] < mean + backgroundEvaluationSigma * noiseRMS)
                        {
                            sumX += subData[iy, ix];
                            sumX2 += subData[iy, ix] * subData[iy, ix];
                            countX++;
                        }
                        if (subData[iy, ix] < mean)
                        {
                            sumAll += subData[iy, ix];
                            sumAll2 += subData[iy, ix] * subData[iy, ix];
                            countAll++;
                        }
                    }
                }
                // The new mean is assigned after the loop, so both tests in a pass compare against
                // the previous pass's mean.
                mean = sumX / countX;
                double meanAll = sumAll / countAll;
                noiseRMS = Math.Sqrt(sumAll2 / countAll - meanAll * meanAll);
            }
            return mean;
        }

        /// <summary>
        /// 画像データからMean と RMSを計算して返す
        /// </summary>
        /// <param name="subData"></param>
        /// <param name="edgeSkipX"></param>
        /// <param name="edgeSkipY"></param>
        /// <param name="noiseRMS"></param>
        /// <returns></returns>
        private double CalcMeanAndRMS(double[,] subData, int edgeSkipX, int edgeSkipY, out double noiseRMS)
        {
            int imgXsize = subData.GetLength(1);
            int imgYsize = subData.GetLength(0);
            double sum1 = 0;
            double sum2 = 0;
            double count = 0;
            for (int iy = edgeSkipY; iy < imgYsize - edgeSkipY; iy++)
            {
                for (int ix = edgeSkipX; ix < imgXsize - edgeSkipX; ix++)
                {
                    sum1 += subData[iy, ix];
                    sum2 += subData[iy, ix] * subData[iy, ix];
                    count++;
                }
            }
            // Population RMS: the square root of the mean square minus the squared mean, over rows
            // edgeSkipY to size − edgeSkipY − 1 and likewise for columns.
            double mean = sum1 / count;
            noiseRMS = Math.Sqrt(sum2 / count - mean * mean);
            return mean;
        }

        /// <summary>
        /// modelDataをMAX値、0以下でclipしたデータをそのままreturn
        /// </summary>
        /// <param name="modelData"></param>
        /// <param name="imgXsize"></param>
        /// <param name="imgYsize"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private double[,] CorrectModelData(double[,] modelData, int imgXsize, int imgYsize, double maxValue)
        {
            // Passes 10000 to Normalizer.NormalizeAndRound first and clips the returned values
            // afterwards.
            double[,] correctModelData = Normalizer.NormalizeAndRound(modelData, 10000);

            for (int i = 0; i < imgYsize; i++)
            {
                for (int j = 0; j < imgXsize; j++)
                {
                    // Negative values become 0 and values above maxValue become maxValue; the rest
                    // are kept.
                    if (correctModelData[i, j] < 0)
                    {
                        correctModelData[i, j] = 0;
                    }
                    else if (correctModelData[i, j] > maxValue)
                    {
                        correctModelData[i, j] = maxValue;
                    }
                }
            }
            return correctModelData;
        }

        /// <summary>
        /// residualData (Re-scaled by 1000 and Offset 10000) をMAX値、0以下でclipしたデータをそのままreturn
        /// </summary>
        /// <param name="residualData"></param>
        /// <param name="imgXsize"></param>
        /// <param name="imgYsize"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private double[,] CorrectResidualData(double[,] residualData, int imgXsize, int imgYsize, double maxValue)
        {
            double[,] correctResidualData = new double[imgYsize, imgXsize];

            for (int i = 0; i < imgYsize; i++)
            {
                for (int j = 0; j < imgXsize; j++)
                {
                    // A residual r becomes r × 1000 + 10000, so 0 maps to 10000 and ±0.1 to 10100
                    // and 9900, before clipping to 0..maxValue.
                    correctResidualData[i, j] = residualData[i, j] * 1000 + 10000;
                    if (correctResidualData[i, j] < 0)
                    {
                        correctResidualData[i, j] = 0;
                    }
                    else if (correctResidualData[i, j] > maxValue)
                    {
                        correctResidualData[i, j] = maxValue;
                    }
                }
            }
            return correctResidualData;
        }

        /// <summary>
        /// 計算結果を判定
        /// </summary>
        /// <param name="engineError">Downhill Simplex 計算でのエラー</param>
        /// <param name="pmin">最小化の結果データ</param>
        /// <param name="imgXsize">X</param>
        /// <param name="imgYsize">Y</param>
        /// <param name="shadingOutput"></param>
        /// <returns></returns>
        private bool CheckMinimizeError(string engineError, double[] pmin, int imgXsize, int imgYsize, ref ShadingOutput shadingOutput)
        {

            // Checks run in this order: engine error, center X, center Y, sigma X, sigma Y. Only
            // the first failure sets a message. The center must lie within 0 to size − 1 and sigma
            // within 1 to 10 × size, so a sigma X of 12000 fails for a 1000-wide image.
            bool result = true;

            if (engineError != null && engineError != "")
            {
                shadingOutput.Error = OverFittingMaxLoop;
                result = false;
            }
            else if (pmin[3] < 0 || pmin[3] > imgXsize - 1)
            {
                shadingOutput.Error = OutsideCenterX;
                result = false;
            }
            else if (pmin[4] < 0 || pmin[4] > imgYsize - 1)
            {
                shadingOutput.Error = OutsideCenterY;
                result = false;
            }
            else if (pmin[1] < 1.0 || pmin[1] > imgXsize * 10)
            {
                shadingOutput.Error = OutsideSigmaX;
                result = false;
            }
            else if (pmin[2] < 1.0 || pmin[2] > imgYsize * 10)
            {
                shadingOutput.Error = OutsideSigmaY;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// ResidualDataとModelDataの算出を行う
        /// </summary>
        /// <param name="subDataGl"></param>
        /// <param name="binaryDataGl"></param>
        /// <param name="beadsThreshGlHi"></param>
        /// <param name="edgeSkipX"></param>
        /// <param name="edgeSkipY"></param>
        /// <param name="shadingOutput"></param>
        private void CalculateResidualDataAndModel(double[,] subDataGl, int[,] binaryDataGl, double beadsThreshGlHi, int edgeSkipX, int edgeSkipY,
            ref ShadingOutput shadingOutput)
        {
            int imgXsize = subDataGl.GetLength(1);
            int imgYsize = subDataGl.GetLength(0);
            double[,] residualData = new double[imgYsize, imgXsize];
            double[,] expData = new double[imgYsize, imgXsize];
            for (int iy = 0; iy < imgYsize; iy++)
            {
                for (int ix = 0; ix < imgXsize; ix++)
                {
                    // Unit-height elliptical Gaussian at the fitted center: zz = −½((x−X0)²/σx² +
                    // (y−Y0)²/σy²). A pixel one sigma away in X only gets exp(−0.5) ≈ 0.607.
                    double zz = -0.5 * ((ix - shadingOutput.X0) * (ix - shadingOutput.X0) / (shadingOutput.SigmaX * shadingOutput.SigmaX) + (iy - shadingOutput.Y0) * (iy - shadingOutput.Y0) / (shadingOutput.SigmaY * shadingOutput.SigmaY));
                    expData[iy, ix] = Math.Exp(zz);
                    // The residual is 0 outside the mask, above the high threshold, or where the
                    // Gaussian underflows to 0. CalculateRms and calcMosaicResidual skip zeros.
                    if (binaryDataGl[iy, ix] == 0 | subDataGl[iy, ix] > beadsThreshGlHi | binaryDataGl[iy, ix] == 0 | expData[iy, ix] == 0.0)
                    {
                        residualData[iy, ix] = 0.0;
                    }
                    else
                    {
                        // Relative deviation from the scaled model: with Normalize 10000 and
                        // Gaussian 0.5 the model is 5000, and a data value of 5250 gives 0.05.
                        double modelData = shadingOutput.Normalize * expData[iy, ix];
                        residualData[iy, ix] = modelData == 0 ? 0 : (subDataGl[iy, ix] - modelData) / modelData;
                    }
                }
            }
            // The RMS is taken before WriteBorderLines adds its 0.2 marks, so the marks do not
            // enter it.
            CalculateRms(binaryDataGl, residualData, edgeSkipX, edgeSkipY, ref shadingOutput);
            double maxValue = Math.Pow(2, 14) - 1;
            // The model image is built from the unit-height Gaussian, not from Normalize times it,
            // and then passed through CorrectModelData.
            shadingOutput.ModelImage = new ImageData() { Pixels = CorrectModelData(expData, imgXsize, imgYsize, maxValue) };
            shadingOutput.ResidualImage = new ImageData() { Pixels = residualData };
            WriteBorderLines(residualData, edgeSkipX, edgeSkipY);
        }

        /// <summary>
        /// RMSの計算を行う
        /// </summary>
        /// <param name="binaryDataGl"></param>
        /// <param name="residualData"></param>
        /// <param name="edgeSkipX"></param>
        /// <param name="edgeSkipY"></param>
        /// <param name="shadingOutput"></param>
        private void CalculateRms(int[,] binaryDataGl, double[,] residualData, int edgeSkipX, int edgeSkipY,
            ref ShadingOutput shadingOutput)
        {
            int imgXsize = binaryDataGl.GetLength(1);
            int imgYsize = binaryDataGl.GetLength(0);
            double sumR = 0.0;
            shadingOutput.UseArea = 0.0;
            for (int iy = 0; iy < imgYsize; iy++)
            {
                for (int ix = 0; ix < imgXsize; ix++)
                {
                    // Counts only masked, non-zero residuals inside the edge-skip box, so UseArea
                    // ends as that pixel count.
                    if (binaryDataGl[iy, ix] == 1 & residualData[iy, ix] != 0.0 & ix >= edgeSkipX && ix < imgXsize - edgeSkipX && iy >= edgeSkipY && iy < imgYsize - edgeSkipY)
                    {
                        sumR += residualData[iy, ix] * residualData[iy, ix];
                        shadingOutput.UseArea += 1.0;
                    }
                }
            }
            // The RMS is the root mean square of the relative residual, with −1 marking an empty
            // area.
            shadingOutput.RMS = shadingOutput.UseArea == 0 ? -1 : Math.Sqrt(sumR / shadingOutput.UseArea);
            // The Error setter appends, so a fit error set earlier by CheckMinimizeError is kept;
            // an empty area adds NonThrehsoldArea.
            shadingOutput.Error = shadingOutput.UseArea == 0 ? NonThrehsoldArea : "";
        }

        /// <summary>
        /// ResidualDataに対して Borderの線を描く
        /// </summary>
        /// <param name="residualData"></param>
        /// <param name="edgeSkipX"></param>
        /// <param name="edgeSkipY"></param>
        private void WriteBorderLines(double[,] residualData, int edgeSkipX, int edgeSkipY)
        {
            int imgXsize = residualData.GetLength(1);
            int imgYsize = residualData.GetLength(0);
            // Writes 0.2 along the edge-skip rectangle, which becomes 10200 after
            // CorrectResidualData and marks the evaluated box. With an edge skip of 0 the line
            // lies on the image's outer border.
            for (int ix = edgeSkipX; ix < imgXsize - edgeSkipX; ix++)
            {
                residualData[edgeSkipY, ix] = 0.2;
                residualData[imgYsize - edgeSkipY - 1, ix] = 0.2;
            }

            for (int iy = edgeSkipY; iy < imgYsize - edgeSkipY; iy++)
            {
                residualData[iy, edgeSkipX] = 0.2;
                residualData[iy, imgXsize - edgeSkipX - 1] = 0.2;
            }
        }

        /// <summary>
        /// シェーディング計算 (Original画像が必要)
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="output"></param>
        private void CalculateShading(ImageData originalImage, ShadingOutput output)
        {
            // Any exception here is swallowed without setting Error. Values assigned before the
            // failure stay in output and the rest keep their defaults.
            try
            {
                ShadingCalcParameter parameter = output.Parameter;
                double maxValue = Math.Pow(2, 14) - 1;

                //Result 計算
                output.ResultImage = CalcResultImage(originalImage.Pixels,
                                                                  output.ModelImage.Pixels, maxValue);

                // model表面(編差あり) ShadingValue
                double[] theShading;
                // Shading is computed four times: for the model and for the result, each plain and
                // with the fitted center X0, Y0. Only the result calls take the mask.
                output.Shading = reporter.CalcShading(output.ModelImage, parameter.ShadingMargin, out theShading);
                // model表面(編差あり) ShadingValue center感度補正
                double modelShadingMinDummy;
                double[] modelShading;
                output.ShadingSC = reporter.CalcShading_SelectCenter(output.ModelImage, parameter.ShadingMargin, output.X0, output.Y0, out modelShading, out modelShadingMinDummy);
                // Only the minimum from the center-based call is kept in ShadingMin; the arrays
                // returned through out parameters are discarded.
                output.ShadingMin = modelShadingMinDummy;

                // 補正後表面(編差ありで算出) ShadingValue
                double[] theCorrectedShading;
                // The corrected values measure how flat the data becomes after division by the
                // model, limited to the masked area.
                output.CorrectedShading = reporter.CalcShading(output.ResultImage, output.Mask, parameter.ShadingMargin, out theCorrectedShading);
                // 補正後表面(編差ありで算出) ShadingValue center感度補正
                double resultShadingMinDummy;
                double[] resultShading;
                output.CorrectedShadingSC = reporter.CalcShading_SelectCenter(output.ResultImage, output.Mask, parameter.ShadingMargin, output.X0, output.Y0, out resultShading, out resultShadingMinDummy);
                output.CorrectedShadingMin = resultShadingMinDummy;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// result データ　（=Data/Fit62) を作る
        /// </summary>
        /// <param name="subData"></param>
        /// <param name="model"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private ImageData CalcResultImage(double[,] subData, double[,] model, double maxValue)
        {
            int imgXsize = subData.GetLength(1);
            int imgYsize = subData.GetLength(0);
            double[,] correctResultData = new double[imgYsize, imgXsize];
            for (int y = 0; y < imgYsize; y++)
            {
                for (int x = 0; x < imgXsize; x++)
                {
                    // Model pixels are truncated to integers and divided by 10000, so a model
                    // value of 9500 turns a data value of 1900 into 2000. A model value below 1
                    // gives 0, and negative results clip to 0.
                    double valueModel = ((int)model[y, x]) / 10000.0;
                    correctResultData[y, x] = valueModel == 0.0 ? 0.0 : (subData[y, x] / valueModel);
                    if (correctResultData[y, x] < 0)
                    {
                        correctResultData[y, x] = 0;
                    }
                }
            }
            return new ImageData(correctResultData);
        }

        /// <summary>
        /// Replaces the residual with 50 x 50 block averages of its non-zero pixels. A 130-wide
        /// image gets 130/50 + 1 = 3 block columns, the last one 30 pixels wide. A block with no
        /// non-zero pixel is filled with 0.
        /// </summary>
        private ImageData calcMosaicResidual(ImageData residualImage)
        {
            // mosaic化するブロックの大きさ
            int imgXsize = residualImage.Width;
            int imgYsize = residualImage.Height;
            double[,] mosaicedResidualImage = new double[imgYsize, imgXsize];

            // partition X,Y
            int partitionX = 50;
            int partitionY = 50;
            // X,Y partition count
            int partitionXNum = imgXsize / partitionX + 1;
            int partitionYNum = imgYsize / partitionY + 1;


            for (int xm = 0; xm < partitionXNum; xm++)
            {
                for (int ym = 0; ym < partitionYNum; ym++)
                {
                    double avrValue = 0;
                    double blockCount = 0;

                    // calculate average for the block
                    // 現在のブロック定まっている
                    for (int xBlock = 0; xBlock < partitionX; xBlock++)
                    {
                        for (int yBlock = 0; yBlock < partitionY; yBlock++)
                        {
                            // Bounds are checked per pixel because the extra block column and row
                            // may extend past the image, or lie wholly outside it when the size is
                            // a multiple of 50, as with width 100.
                            if (xm * partitionX + xBlock < imgXsize && ym * partitionY + yBlock < imgYsize
                                && residualImage.Pixels[ym * partitionY + yBlock, xm * partitionX + xBlock] != 0.0
                                )
                            {
                                blockCount++;
                                avrValue += residualImage.Pixels[ym * partitionY + yBlock, xm * partitionX + xBlock];
                            }
                        }
                    }
                    // Zero pixels are excluded from both the sum and the count, so masked-out
                    // areas do not pull the average toward 0.
                    if (blockCount > 0)
                    {
                        avrValue /= blockCount;
                    }

                    for (int xBlock = 0; xBlock < partitionX; xBlock++)
                    {
                        for (int yBlock = 0; yBlock < partitionY; yBlock++)
                        {
                            // 左辺 = 値　の代入
                            // 現在のブロックをImageSizeと比較して妥当ならブロックの平均値を設定
                            if (xm * partitionX + xBlock < imgXsize && ym * partitionY + yBlock < imgYsize)
                            {
                                // Every in-bounds pixel of the block, including pixels that were
                                // 0, receives the block average.
                                mosaicedResidualImage[ym * partitionY + yBlock, xm * partitionX + xBlock] = avrValue;
                            }
                        }
                    }
                }
            }
            return new ImageData() { Pixels = mosaicedResidualImage };
        }
        #endregion
    }
}
