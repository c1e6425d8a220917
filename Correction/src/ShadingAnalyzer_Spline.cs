/*
 * Takes a dark frame away from a light frame, builds a smooth shading model of the result, divides
 * the image by that model and writes the images and a text report. Execute checks the inputs, then
 * runs AnalizeDivSumMinSpline and CalcResultParameters, which fill one ShadingOutput_Spline;
 * WriteShadingResult then reads that object, so it only makes sense after Execute. Stages 0 to 2
 * build bead masks: a local Otsu threshold map, then a median map and a nearly-top map, each
 * sampled on a sparse grid and filled by an X then a Y spline pass. Stage 3 averages the pixels
 * allowed by the combined mask, smooths the map and rescales it to a 10000-based gain model.
 * CalcResultParameters runs the same stage again as stage 4 on the corrected image. The
 * splineDivideValue and pseudo-colour fields are shared by every call on an instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;

namespace Correction
{
	/// <summary>
	/// Each instance keeps its own reporter and public tuning fields; the analysis passes
	/// intermediate arrays as arguments, and results travel in the output object.
	/// </summary>
	public class ShadingAnalyzer_Spline
	{
		/// <summary>
		/// Supplies the colour bars, shading centre and shading values, RMSE and residual images,
		/// and the report text used below.
		/// </summary>
		private ShadingRepoter reporter = new ShadingRepoter();
		private TiffIO io = new TiffIO();

		/// <summary>
		/// Always returns the output object and never throws for analysis failures; problems are
		/// reported through output.Error. Input checks and folder creation return early, so in
		/// those cases AnalysisEndTime is left unset.
		/// </summary>
		public ShadingOutput_Spline Execute(ShadingCalcParameter_Spline parameter, bool removeWorkFolder)
		{
			ShadingOutput_Spline output = new ShadingOutput_Spline();
			
			// The begin time is stamped before any check, so even a rejected run records when it
			// started.
			output.AnalysisBeginTime = DateTime.Now;
            output.Parameter = parameter;
			output.RemoveWorkFolder = removeWorkFolder;

			// 検査
            ImageData lightData = new ImageData(parameter.LightFilePath);
            // A null pixel array is treated as an unreadable light file; the dark file is checked
            // the same way next.
            if (lightData.Pixels == null)
			{
                output.Error = NotLightFile;
				return output;
			}
            ImageData darkData = new ImageData(parameter.DarkFilePath);
            if (darkData.Pixels == null)
			{
                output.Error = NotDarkFile;
				return output;
			}
            // Both frames must have the same width and height, because GetSubArray indexes the
            // dark array with the light array's coordinates.
            if (lightData.Width != darkData.Width || lightData.Height != darkData.Height)
			{
                output.Error = SizeError;
				return output;
			}

			// Output Folderの作成
			try
			{
                // Creating a folder that already exists is not an error, so reruns into the same
                // output folder pass this step.
                Directory.CreateDirectory(parameter.OutputFolder);
				if (removeWorkFolder == false)
				{
                    // The work folder sits inside the output folder; a prefix of "A" gives a
                    // subfolder named "A_work".
                    output.WorkFolder = Path.Combine(parameter.OutputFolder, parameter.FilePrefix + "_work");
                    Directory.CreateDirectory(output.WorkFolder);
				}
				else
				{
					// With no work folder, isAddOutputFile is false in the stages, so none of the
					// intermediate TIFF writes that would use this path run.
					output.WorkFolder = null;
				}
			}
			catch
			{
                output.Error = FailedOutputFolder;
				return output;
			}

			// 解析
            ImageData originalData;
			try
			{
                // The dark frame is subtracted pixel by pixel. Light and dark sizes were already
                // checked as equal.
                originalData = new ImageData(GetSubArray(lightData.Pixels, darkData.Pixels));

                if (removeWorkFolder == false)
				{
                    // The inputs are copied into the work folder under their own file names.
                    lightData.Write(Path.Combine(output.WorkFolder, Path.GetFileName(parameter.LightFilePath)));
					darkData.Write(Path.Combine(output.WorkFolder, Path.GetFileName(parameter.DarkFilePath)));
				}
				// The source frames are released before the analysis stages, and the work-folder
				// copies were already written.
				lightData = null;
				darkData = null;

                // This must run first: it sets ModelImage, AndMask, BeadsMask, ObjectArea_pix and
                // ObjectFillingRate, which CalcResultParameters reads.
                AnalizeDivSumMinSpline(originalData, parameter, ref output);
                CalcResultParameters(originalData, parameter, ref output);

			}
			catch (ShadingAnalyzerException ex)
			{
				// Stage failures carry a "StageN:" prefix added in AnalizeDivSumMinSpline, so only
				// the short message is stored here.
				output.Error = ex.Message;
				return output;
			}
			catch (Exception ex)
			{
				// Any other exception is stored with its full text, including the stack trace.
				output.Error = ex.ToString();
				return output;
			}
			
			// GC
			GC.Collect();

			// Reached only when the analysis did not throw; a stage-4 failure inside
			// CalcResultParameters is caught there, so the end time is still set.
			output.AnalysisEndTime = DateTime.Now;

			return output;


		}
		/// <summary>
		/// Writes the model, report, result, residual and mosaic residual files, then the
		/// pseudo-colour PNGs. Each block catches its own errors: an IOException, or one wrapped in
		/// an InvalidOperationException, sets Error and stops all later writes. Any other exception
		/// is swallowed, and the next file is still written.
		/// </summary>
		public void WriteShadingResult(ShadingOutput_Spline output)
		{

			// Without a folder and a prefix no file name can be formed, so nothing is written.
			if (output.Parameter.OutputFolder == "" || output.Parameter.OutputFolder == null || output.Parameter.FilePrefix == "" || output.Parameter.FilePrefix == null)
			{
				output.Error = notSetFilePath;
				return;
			}
            // Output Folderの作成
            if (Directory.Exists(output.Parameter.OutputFolder) == false)
            {
                // The folder may have been removed after Execute, so it is created again if
                // needed.
                Directory.CreateDirectory(output.Parameter.OutputFolder);
            }
			// Every output name is this base plus a suffix; folder "out" and prefix "P" give "out"
			// + separator + "P", followed by the ShadingAnalyzer suffix constants.
			string outputfile = output.Parameter.OutputFolder
					+ Path.DirectorySeparatorChar
					+ output.Parameter.FilePrefix;

			// ModelImageの出力
			try
			{
				if (output.ModelImage != null)
				{
					// Skipped when Execute failed before stage 3 produced a model.
					output.ModelImage.Write(outputfile + ShadingAnalyzer.modelSuffix);
				}
			}
			catch (IOException ex)
			{
				output.Error = ex.ToString();
				return;
			}
			catch (InvalidOperationException ex)
			{
				// Only IOExceptions wrapped in an InvalidOperationException stop the writing.
				// Other failures are swallowed, and the remaining files are still attempted.
				if (ex.InnerException != null && ex.InnerException.GetType() == typeof(IOException))
				{
					output.Error = ex.InnerException.ToString();
					return;
				}
			}
			catch { }

			// Txtファイルの出力
			FileStream fs = null;
			try
			{
				// The report is written as UTF-8, and FileMode.Create overwrites an existing
				// report.
				fs = new FileStream(outputfile + ShadingAnalyzer.txtSuffix, FileMode.Create);
				// The writer is closed inside the try; the finally block still closes the file
				// stream if building the report or creating the writer throws first.
				StreamWriter fileWriter = new StreamWriter(fs, Encoding.UTF8);

				// The whole report is built as one string from the output object before anything
				// is written.
				fileWriter.Write(reporter.GetShadingEvaluationStatisticsReport_Spline(output));

				fileWriter.Close();
			}
			catch (IOException ex)
			{
				output.Error = ex.ToString();
				return;
			}
			catch (InvalidOperationException ex)
			{
				if (ex.InnerException != null && ex.InnerException.GetType() == typeof(IOException))
				{
					output.Error = ex.InnerException.ToString();
					return;
				}
			}
			catch { }
			finally
			{
				// Closing in its own try keeps a failure here from hiding the earlier outcome.
				try
				{
					if (fs != null)
						fs.Close();
				}
				catch { }
			}

			// ResultImageの出力
			try
			{
				if (output.ResultImage != null)
				{
					// ResultImage is set by CalcResultParameters, so it is null when the analysis
					// stopped earlier.
					output.ResultImage.Write(outputfile + ShadingAnalyzer.resultSuffix);
				}
			}
			catch (IOException ex)
			{
				output.Error = ex.ToString();
				return;
			}
			catch (InvalidOperationException ex)
			{
				if (ex.InnerException != null && ex.InnerException.GetType() == typeof(IOException))
				{
					output.Error = ex.InnerException.ToString();
					return;
				}
			}
			catch { }

			// ResidualImageの出力
			try
			{
				// The residual and mosaic residual images come from the same CalcRMSE call and are
				// written in turn.
				if (output.ResidualImage != null)
				{
					output.ResidualImage.Write(outputfile + ShadingAnalyzer.residualSuffix);
				}
			}
			catch (IOException ex)
			{
				output.Error = ex.ToString();
				return;
			}
			catch (InvalidOperationException ex)
			{
				if (ex.InnerException != null && ex.InnerException.GetType() == typeof(IOException))
				{
					output.Error = ex.InnerException.ToString();
					return;
				}
			}
			catch { }

			
			// MosaicResidualImageの出力
			try
			{
				if (output.MosaicResidualImage != null)
				{
					output.MosaicResidualImage.Write(outputfile + ShadingAnalyzer.mosaicSuffix);
				}
			}
			catch (IOException ex)
			{
				output.Error = ex.ToString();
				return;
			}
			catch (InvalidOperationException ex)
			{
				if (ex.InnerException != null && ex.InnerException.GetType() == typeof(IOException))
				{
					output.Error = ex.InnerException.ToString();
					return;
				}
			}
			catch { }

			// The large TIFF writes are finished, so memory is collected before the PNG
			// conversions allocate new arrays.
			GC.Collect();
			
			// One converter serves both the model PNG and the two mosaic PNGs.
			PseudoColorConvertor converter = new PseudoColorConvertor();

			// ModelImageを8Bitに変換して出力
			try
			{
				if (output.ModelImage != null)
				{
					// The model is mapped onto the fixed 3000..10000 range from the public fields,
					// so model PNGs from different runs share one colour scale.
					byte[] pixelArray = converter.Convert(output.ModelImage.Pixels, pseudoColorMin, pseudoColorMax);
					// Rgb24 uses three bytes per pixel, so the stride is width*3, for example 6144
					// bytes for a 2048-pixel row. A null pixel array gives a null source, which is
					// passed on to AddColorBarBitmap.
					BitmapSource src = (pixelArray != null) ? BitmapSource.Create(
						output.ModelImage.Width, output.ModelImage.Height,
						96, 96, System.Windows.Media.PixelFormats.Rgb24, null, pixelArray, output.ModelImage.Width * 3) : null;
					// The colour bar step count is max-min+1, giving one level per count from 3000
					// to 10000.
					BitmapFrame frame = BitmapFrame.Create(reporter.AddColorBarBitmap(src, pseudoColorMin, pseudoColorMax, pseudoColorMax - pseudoColorMin + 1));
					// The range is part of the file name, for example "_ColorB-R(3000-10000).png";
					// FileMode.Create replaces an earlier file of that name.
					FileStream s = new FileStream(outputfile + "_ColorB-R(" + pseudoColorMin + "-" + pseudoColorMax + ").png", FileMode.Create);

					// エンコード&Save
					new PngBitmapEncoder { Frames = { frame } }.Save(s);

					// FileStreamのクローズ
					s.Close();
				}
			}
			catch (IOException ex)
			{
				output.Error = ex.ToString();
				return;
			}
			catch (InvalidOperationException ex)
			{
				if (ex.InnerException != null && ex.InnerException.GetType() == typeof(IOException))
				{
					output.Error = ex.InnerException.ToString();
					return;
				}
			}
			catch { }
			
			GC.Collect();

			// 元画像と補正画像をモザイクにして出力
			try
			{
				if (output.ModelImage != null)
				{
					// Fifty colour levels are used for both mosaic PNGs and their colour bars.
					int colorLevel = 50;

					// The light and dark files are reloaded here because Execute does not keep the
					// dark-subtracted image.
					ImageData lightData = new ImageData(output.Parameter.LightFilePath);
					ImageData darkData = new ImageData(output.Parameter.DarkFilePath);
					// This rebuilds the same dark-subtracted image that Execute analysed, so the
					// original mosaic matches the data the model was fitted to.
					ImageData originalData = new ImageData(GetSubArray(lightData.Pixels, darkData.Pixels));
					lightData = null;
					darkData = null;

					// The mosaic blocks use the combined AND mask, so the original and corrected
					// mosaics show the same valid areas.
					MosaicImageCreator mosaic = new MosaicImageCreator();
					AdjustmentOfContrast aoc = new AdjustmentOfContrast();
					// The block size follows mosaicMaskRatio; with 0.04 and a width of 2048, 81.92
					// rounds to 82 pixels.
					int maskSizeX = (int)Math.Round(output.ModelImage.Width * mosaicMaskRatio, MidpointRounding.AwayFromZero);
					int maskSizeY = (int)Math.Round(output.ModelImage.Height * mosaicMaskRatio, MidpointRounding.AwayFromZero);

					// 元画像
					double[,] originalImage = mosaic.CreateMosaicImage(originalData.Pixels, output.AndMask, maskSizeX, maskSizeY);
					// The contrast range comes from the original mosaic alone and is reused for
					// the corrected mosaic below.
					MinMaxValue mmv
						= aoc.GetContrastValue(new List<ImageData>() { new ImageData(originalImage) }, 0.3, 1.0, 128);

					// Both mosaics are converted with this same minimum and maximum, so their
					// colours can be compared level for level.
					byte[] pixelArray = converter.Convert(originalImage, mmv.MinValue, mmv.MaxValue, colorLevel);
					BitmapSource src = (pixelArray != null) ? BitmapSource.Create(
						output.ModelImage.Width, output.ModelImage.Height,
						96, 96, System.Windows.Media.PixelFormats.Rgb24, null, pixelArray, output.ModelImage.Width * 3) : null;
					// The colour bar shows the contrast range found above rather than the fixed
					// pseudo-colour range.
					BitmapFrame frame = BitmapFrame.Create(reporter.AddColorBarBitmap(src, mmv.MinValue, mmv.MaxValue, colorLevel));
					// The minimum and maximum are written into the file name so the PNG can be
					// read back without the report.
					FileStream s = new FileStream(outputfile + "_OriginalColorMosaicB-R(" + mmv.MinValue + "-" + mmv.MaxValue + ").png", FileMode.Create);
					// エンコード&Save
					new PngBitmapEncoder { Frames = { frame } }.Save(s);

					// FileStreamのクローズ
					s.Close();

					// 補正後
					double[,] resultImage = mosaic.CreateMosaicImage(output.ResultImage.Pixels, output.AndMask, maskSizeX, maskSizeY);
					// The corrected mosaic reuses the original's range, and this makes a flatter
					// result show as a narrower spread of colours.
					pixelArray = converter.Convert(resultImage, mmv.MinValue, mmv.MaxValue, colorLevel);
					src = (pixelArray != null) ? BitmapSource.Create(
						output.ModelImage.Width, output.ModelImage.Height,
						96, 96, System.Windows.Media.PixelFormats.Rgb24, null, pixelArray, output.ModelImage.Width * 3) : null;
					frame = BitmapFrame.Create(reporter.AddColorBarBitmap(src, mmv.MinValue, mmv.MaxValue, colorLevel));
					// FileMode.Create overwrites an earlier mosaic PNG that has the same range in
					// its name.
					s = new FileStream(outputfile + "_ResultColorMosaicB-R(" + mmv.MinValue + "-" + mmv.MaxValue + ").png", FileMode.Create);
					// エンコード&Save
					new PngBitmapEncoder { Frames = { frame } }.Save(s);

					// FileStreamのクローズ
					s.Close();
				}
			}
			catch (IOException ex)
			{
				output.Error = ex.ToString();
				return;
			}
			catch (InvalidOperationException ex)
			{
				if (ex.InnerException != null && ex.InnerException.GetType() == typeof(IOException))
				{
					output.Error = ex.InnerException.ToString();
					return;
				}
			}
			catch { }


			GC.Collect();

			
		}

		/// <summary>
		/// Subtracts value2 from value1 element by element and returns a new array of value1's
		/// size. Results are not clamped, so a dark value above the light value gives a negative
		/// pixel; for example 100 - 120 gives -20.
		/// </summary>
		public double[,] GetSubArray(double[,] value1, double[,] value2)
		{
			// The second array must be at least as large as the first. The result takes the size
			// of value1.
			int width = value1.GetLength(1);
			// GetLength(0) is the row count and GetLength(1) the column count; every array here is
			// indexed [y, x].
			int height = value1.GetLength(0);
			double[,] ans = new double[height, width];
			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					// Negative differences later drop out of the Otsu histogram and are not used
					// as spline knots, so they act as missing data.
					ans[y, x] = value1[y, x] - value2[y, x];
				}
			}
			return ans;
		}
		/// <summary>
		/// This is the scale applied to knot values before spline fitting and reversed afterwards.
		/// </summary>
		public double splineDivideValue = 10000.0;
		/// <summary>
		/// These texts are stored in output.Error. overMaskSizeLimit is thrown from
		/// GetBeadsIntensity and reaches Error with a stage prefix.
		/// </summary>
		public static string NotLightFile = "Light data cannot be found.";
		public static string NotDarkFile = "Dark data cannot be found.";
		public static string FailedOutputFolder = "Failed output folder.";
		public static string SizeError = "Light and Dark data size mismatch.";
		public static string notSetFilePath = "A correct file path is not set.";
		public static string overMaskSizeLimit = "Mask size limit has been reached.";

		/// <summary>
		/// Fixed value range for the model pseudo-colour PNG and its colour bar, which gets
		/// max-min+1 steps.
		/// </summary>
		public int pseudoColorMin = 3000;
		public int pseudoColorMax = 10000;
		/// <summary>
		/// Fraction of the image size used as the mosaic block size in WriteShadingResult.
		/// </summary>
		public double mosaicMaskRatio = 0.04;

        /// <summary>
        /// Builds the bead and validity masks and the stage 3 model. With DoBinarize set, stages 0
        /// to 2 run in order, and each mask feeds the next stage. Otherwise every pixel counts as
        /// bead and as valid, and stage 3 samples the whole image.
        /// </summary>
        private void AnalizeDivSumMinSpline(ImageData originalImage, ShadingCalcParameter_Spline parameter,
            ref ShadingOutput_Spline output)
        {
            int width = originalImage.Width;
            int height = originalImage.Height;
            // This may be null when the work folder is removed; the stages only use it when
            // isAddOutputFile is true.
            string folder = output.WorkFolder;
            // Intermediate TIFFs are written only when the work folder is kept.
            bool isAddOutputFile = !output.RemoveWorkFolder;
            // The bead diameter in pixels is squared, not multiplied by pi/4. A 1 um bead at 0.1
            // um per pixel and magnification 1 gives 100.
            output.ObjectArea_pix = ((parameter.BeadsDiameter_um / parameter.CameraPixel_um) * parameter.Magnification) * ((parameter.BeadsDiameter_um / parameter.CameraPixel_um) * parameter.Magnification);

            // Stage 0's mask (after morphology) is reused in every later stage to count bead
            // pixels per window.
            bool[,] beadsMask;
            bool[,] andMask;

            // These counts are only filled in the final AND loop, or set to the full image size
            // when binarisation is off.
            int beadsCount = 0;
            int validCount = 0;

            if (parameter.DoBinarize)
            {
                // ST0
				double[,] stage0ThresholdSpline;
				try
				{
					// The stage 0 result is a smooth per-pixel threshold map made from local Otsu
					// thresholds.
					stage0ThresholdSpline = CalcDivSumMinSplineStage0(folder, originalImage.Pixels,
						parameter.MaskRatio_Stage0, parameter.SplineRatio, parameter.LPFFrequency, ref output, isAddOutputFile);

					// Pixels above the local Otsu threshold by at least half a count become true,
					// meaning beads.
					beadsMask = GetMaskedBinaly(originalImage.Pixels, stage0ThresholdSpline, true);

					GC.Collect();

					// Closing followed by opening fills small holes and then removes small specks
					// in the bead mask, with MorphologyPixel as the structuring size.
					beadsMask = GetClosingOpeningImage(beadsMask, folder, parameter.MorphologyPixel);

					if (isAddOutputFile)
					{
						var path = Path.Combine(folder, "Stage0_Last Bin for opening.tif");
						io.WriteTiff(path, beadsMask);
					}

					// The filling rate scales the bead-pixel requirement in IsBeadEnoughSpreaded
					// for every later stage.
					if (parameter.CalcFillingRate_Stage0)
					{
						output.ObjectFillingRate = CalcObjectFillingRate(
							beadsMask,
							output.ObjectArea_pix,
							parameter.FillingRateMinAreaRatio_Stage0);
					}
					else
						output.ObjectFillingRate = parameter.DefaultFillingRate_Stage0;
				}
				catch (ShadingAnalyzerException ex)
				{
					// The prefix tells which stage failed; Execute stores only this message.
					throw new ShadingAnalyzerException("Stage0:" + ex.Message);
				}

				// ST1
                bool[,] stage1Mask = null;
				try
				{
					// Stage 1 samples only pixels inside the bead mask and takes their local
					// median. Pixels brighter than the median spline become true.
					stage1Mask = GetMaskedBinaly(originalImage.Pixels,
						CalcDivSumMinSplineStage1(folder, originalImage.Pixels, beadsMask, beadsMask, parameter.MaskRatio_Stage1, parameter.SplineRatio,
						output.ObjectArea_pix, ref output, isAddOutputFile), true);
					// ヒープ状態の改善のため、明示的にGarbage Collectionを行う
					GC.Collect();
				}
				catch (ShadingAnalyzerException ex)
				{
					throw new ShadingAnalyzerException("Stage1:" + ex.Message);
				}

				// ST2
                bool[,] stage2Mask = null;
				try
				{
					// Stage 2 samples only stage 1 pixels. isEnabled is false, so pixels brighter
					// than the nearly-top spline become false and the rest stay true.
					stage2Mask = GetMaskedBinaly(originalImage.Pixels,
						CalcDivSumMinSplineStage2(folder, originalImage.Pixels, stage1Mask, beadsMask, parameter.MaskRatio_Stage2, parameter.SplineRatio,
						output.ObjectArea_pix, ref output, isAddOutputFile), false);
					// ヒープ状態の改善のため、明示的にGarbage Collectionを行う
					GC.Collect();
				}
				catch (ShadingAnalyzerException ex)
				{
					throw new ShadingAnalyzerException("Stage2:" + ex.Message);
				}



				// ANDマスキング処理(ST1&ST2)
				andMask = new bool[height, width];
				// The bead count is taken from the stage 0 mask, not the AND mask, so the two
				// counts differ.
				for (int j = 0; j < height; ++j)
				{
					for (int i = 0; i < width; ++i)
					{
						// どちらかがfalseの場合が無効領域
						andMask[j, i] = (stage1Mask[j, i] && stage2Mask[j, i]);

						// 有効な領域の算出
						if (andMask[j, i])
							++validCount;

						// beadsの領域の面積算出
						if (beadsMask[j, i])
							++beadsCount;

					}
				}

			}
			else
			{
				// ビーズの領域の領域はないものとする
				beadsMask = new bool[height, width];
				andMask = new bool[height, width];
				for (int j = 0; j < height; ++j)
				{
					for (int i = 0; i < width; ++i)
					{
						beadsMask[j, i] = true;
						andMask[j, i] = true;
					}
				}
				// Both counts then equal the full pixel count, for example 4194304 for 2048x2048.
				beadsCount = height * width;
				validCount = height * width;
			}

			output.BeadsAreaCount = beadsCount;
			output.ValidAreaCount = validCount;

			// Both masks are stored because CalcResultParameters reuses them for the corrected
			// image and the RMSE.
			output.BeadsMask = beadsMask;
			// ANDマスク
			output.AndMask = andMask;

            // ST3
            try
            {
				// Stage number 3 selects the "Stage3_" prefix for the work files; the same method
				// runs again as stage 4 in CalcResultParameters.
				Stage3Result stage3Result
					= CalcDivSumMinSplineStage3(folder, originalImage.Pixels, andMask, beadsMask, parameter.LoopMaskMag_Stage3, parameter.SkipMinValue_Stage3, parameter.MaskRatio_Stage3, parameter.SplineRatio,
						output.ObjectArea_pix, parameter.LPFFrequency, parameter.AutoYSplineNormalize_Stage3, output.ObjectFillingRate, isAddOutputFile, 3);

				// Stage 3 reports its grid and window sizes through the result struct, while
				// stages 0 to 2 write theirs straight into the output object.
				output.SplineStepX_Stage3 = stage3Result.SplineStepX;
				output.SplineStepY_Stage3 = stage3Result.SplineStepY;
				output.StartMaskSizeX_Stage3 = stage3Result.StartMaskSizeX;
				output.StartMaskSizeY_Stage3 = stage3Result.StartMaskSizeY;
				// When no normalisation took place, the value is -1.
				output.IsYSplineNormalize_Stage3 = stage3Result.IsYSplineNormalize;
				output.YSplineNormalizeValue_Stage3 = stage3Result.YSplineNormalizeValue;
				output.GaussianSigma_Stage3 = stage3Result.GaussianSigma;
				// The model is already scaled to 10000, which CorrectShading relies on.
				output.ModelImage = new ImageData() { Pixels = stage3Result.Model };
			}
            catch (ShadingAnalyzerException ex)
            {
                throw new ShadingAnalyzerException("Stage3:" + ex.Message);
            }
            // Stage arrays are no longer referenced here, so they can be collected before the
            // result calculations.
            GC.Collect();


        }

		/// <summary>
		/// Takes the stage 3 model and the dark-subtracted image and derives the shading centre,
		/// shading values, RMSE and residuals, and the corrected image. It then models the
		/// corrected image again as stage 4. Only stage 4 failures are caught here; the earlier
		/// steps propagate to Execute.
		/// </summary>
		private void CalcResultParameters(ImageData originalImage, ShadingCalcParameter_Spline parameter, ref ShadingOutput_Spline output)
		{
			int width = originalImage.Width;
			int height = originalImage.Height;

			// シェーディング中心
			double centerX, centerY;
			// The centre is found on the model, and the centre-based shading values below are
			// measured around this point.
			reporter.CalcShadingCenter(output.ModelImage, out centerX, out centerY);
			output.ShadingCenterX = centerX;
			output.ShadingCenterY = centerY;
			// Offsets are taken from the pixel-centre of the image. For a width of 2048 that
			// centre is 1023.5.
			output.Shading_ImageCenterDifX = centerX - (width - 1) / 2.0;
			// A positive offset means the shading centre lies right of or below the pixel centre
			// of the image.
			output.Shading_ImageCenterDifY = centerY - (height - 1) / 2.0;

			// モデルのシェーディング
			double[] shadingValues;
			// Model shading is measured over the whole image with ShadingMargin; the corrected
			// image below is measured with the AND mask as well.
			output.Shading = reporter.CalcShading(output.ModelImage, parameter.ShadingMargin, out shadingValues);
			double shadingMin;
			double[] shadingSCValues;
			output.ShadingSC = reporter.CalcShading_SelectCenter(output.ModelImage, parameter.ShadingMargin, centerX, centerY, out shadingSCValues, out shadingMin);
			output.ShadingMin = shadingMin;

			// 残差
			double[,] residual, mosaicResidual;
			// The residual compares the model with the original image inside the AND mask only.
			output.RMS = reporter.CalcRMSE(output.ModelImage, originalImage, output.AndMask, out residual, out mosaicResidual);
			output.ResidualImage = new ImageData(residual);
			output.MosaicResidualImage = new ImageData(mosaicResidual);

			// 補正後のシェーディング
			output.ResultImage = new ImageData(CorrectShading(originalImage.Pixels, output.ModelImage.Pixels));
			// The per-position value arrays are not kept; only the summary numbers go into the
			// output.
			double[] correctedValues;
			output.CorrectedShading = reporter.CalcShading(output.ResultImage, output.AndMask, parameter.ShadingMargin, out correctedValues);
			double correctedMin;
			double[] correctedSCValues;
			// The same centre found on the model is reused, so corrected and uncorrected
			// centre-based shading are measured at the same point.
			output.CorrectedShadingSC = reporter.CalcShading_SelectCenter(output.ResultImage, output.AndMask, parameter.ShadingMargin, centerX, centerY, out correctedSCValues, out correctedMin);
			output.CorrectedShadingMin = correctedMin;

			// 補正画像から再度モデルを作成
			try
			{
				// The corrected image is modelled again as stage 4 to measure the remaining
				// shading. A failure here records the error and sets the shading to -1 rather than
				// aborting.
				Stage3Result stage4Result
					= CalcDivSumMinSplineStage3(output.WorkFolder, output.ResultImage.Pixels, output.AndMask, output.BeadsMask, parameter.LoopMaskMag_Stage3, parameter.SkipMinValue_Stage3, parameter.MaskRatio_Stage3, parameter.SplineRatio,
						output.ObjectArea_pix, parameter.LPFFrequency, parameter.AutoYSplineNormalize_Stage3, output.ObjectFillingRate, false, 4);

				// No file is written for stage 4, and WorkFolder may therefore be null.
				double[] modelValues;
				// Shading of the stage 4 model measures how much shading remains after correction.
				output.CorrectedImageCalcShading = reporter.CalcShading(new ImageData(stage4Result.Model), parameter.ShadingMargin, out modelValues);
				double sd;
				// The mean and standard deviation of the stage 4 model are a second measure of how
				// flat the corrected image is.
				output.CorrectedImageShadingAveIntensity = FeatureCalculator.GetAverageIntensityAndSD(stage4Result.Model, out sd);
				output.CorrectedImageShadingSD = sd;
			}
			catch (Exception ex)
			{
				// This overwrites any earlier Error; the rest of the output stays filled in and
				// Execute still returns normally.
				output.Error = ex.ToString();
				output.CorrectedImageCalcShading = -1.0;
			}
			finally
			{
				GC.Collect();
			}
		}

		/// <summary>
		/// Marks expected analysis failures, such as overMaskSizeLimit, so that Execute records
		/// only their message.
		/// </summary>
		private class ShadingAnalyzerException : Exception
		{
			public ShadingAnalyzerException()
			{
			}

			public ShadingAnalyzerException(string message)
				: base(message)
			{
			}
		}

		/// <summary>
		/// Carries the stage 3 or stage 4 outcome back to the caller, so the same method can serve
		/// both stages without writing stage 3 fields into the output.
		/// </summary>
		private struct Stage3Result
		{
			private double[,] model;
			private int splineStepX;
			private int splineStepY;
			private int startMaskSizeX;
			private int startMaskSizeY;
			private double gaussianSigma;
			private bool isYSplineNormalize;
			/// <summary>
			/// This is -1 when the Y spline image was not normalised.
			/// </summary>
			private int ySplineNormalizeValue;

			public double[,] Model { get { return model; } set { model = value; } }
			public int SplineStepX { get { return splineStepX; } set { splineStepX = value; } }
			public int SplineStepY { get { return splineStepY; } set { splineStepY = value; } }
			public int StartMaskSizeX { get { return startMaskSizeX; } set { startMaskSizeX = value; } }
			public int StartMaskSizeY { get { return startMaskSizeY; } set { startMaskSizeY = value; } }
			public double GaussianSigma { get { return gaussianSigma; } set { gaussianSigma = value; } }
			public bool IsYSplineNormalize { get { return isYSplineNormalize; } set { isYSplineNormalize = value; } }
			public int YSplineNormalizeValue { get { return ySplineNormalizeValue; } set { ySplineNormalizeValue = value; } }
		}

        /// <summary>
        /// Builds the stage 0 threshold map: local Otsu thresholds at the corners, the edges and a
        /// centred interior grid, joined by an X spline pass and then a Y spline pass. The result
        /// is blurred, and MakeFittingImg pulls it back to the spline levels. The grid and window
        /// sizes are recorded in the output.
        /// </summary>
        private double[,] CalcDivSumMinSplineStage0(string folder, double[,] subData, float ratio, float splineRatio,
			float cutOfFreqToLowpassFilter, ref ShadingOutput_Spline output, bool doOutputFile)
        {
            int width = subData.GetLength(1);
            int height = subData.GetLength(0);
            double[,] ansImg = new double[height, width];
            // Grid spacing is a fraction of each side; a width of 2048 and a ratio of 0.05 give
            // 102.4, truncated to 102.
            int stepX = (int)(width * splineRatio);
            int stepY = (int)(height * splineRatio);
			// A tiny image or ratio would give a zero step and an endless sampling loop, so the
			// step is at least 1.
			if (stepX < 1) stepX = 1;
			if (stepY < 1) stepY = 1;
			// Stage 0 to 2 record their sizes directly in the output; stage 3 uses Stage3Result
			// instead.
			output.SplineStepX_Stage0 = stepX;
			output.SplineStepY_Stage0 = stepY;

			// This forces an odd window size. A width of 2048 with a ratio of 0.05 gives 102,
			// which becomes 103.
			int startMaskSizeX = (int)(width * ratio)/2*2+1;
			int startMaskSizeY = (int)(height * ratio)/2*2+1;
			// The odd-size formula already yields at least 1, so these checks only restate that
			// floor.
			if (startMaskSizeX < 1) startMaskSizeX = 1;
			if (startMaskSizeY < 1) startMaskSizeY = 1;
			output.StartMaskSizeX_Stage0 = startMaskSizeX;
			output.StartMaskSizeY_Stage0 = startMaskSizeY;

			// The sample grid is centred. With width 2048 and step 100, the remainder is 47 and
			// the first x is int(23.5+50) = 73.
			int remainderX = (width - 1) % stepX;
			// The leftover beyond whole steps is split between both ends, so interior samples sit
			// symmetrically between the edges.
			int remainderY = (height - 1) % stepY;
			// Half a step is added so that the first interior sample lies away from the border
			// column or row.
			int startX = (int)(remainderX / 2.0 + stepX / 2.0);
			int startY = (int)(remainderY / 2.0 + stepY / 2.0);
			// A zero start would repeat column or row 0, which the corner and edge passes already
			// sample.
			if (startX < 1)
				startX = stepX;
			// The same rule applies to rows: a zero start is replaced by one full step.
			if (startY < 1)
				startY = stepY;

			// 四隅
			double value = CalcOtsu(subData, 0, 0, startMaskSizeX, startMaskSizeY);
			// Corners are always sampled, so every sampled row and column has knots at both ends
			// for the spline passes.
			ansImg[0, 0] = value;

			value = CalcOtsu(subData, width - 1, 0, startMaskSizeX, startMaskSizeY);
			ansImg[0, width - 1] = value;

			value = CalcOtsu(subData, 0, height - 1, startMaskSizeX, startMaskSizeY);
			ansImg[height - 1, 0] = value;

			value = CalcOtsu(subData, width - 1, height - 1, startMaskSizeX, startMaskSizeY);
			ansImg[height - 1, width - 1] = value;

			// 上下
			for (int x = startX; x < width - 1; x += stepX)
			{
				// Top and bottom rows are sampled at every interior grid column; the loop stops
				// before width-1, which the corners cover.
				value = CalcOtsu(subData, x, 0, startMaskSizeX, startMaskSizeY);
				ansImg[0, x] = value;

				value = CalcOtsu(subData, x, height - 1, startMaskSizeX, startMaskSizeY);
				ansImg[height - 1, x] = value;
			}

			// 左右
			for (int y = startY; y < height - 1; y += stepY)
			{
				// Left and right columns are sampled at every interior grid row.
				value = CalcOtsu(subData, 0, y, startMaskSizeX, startMaskSizeY);
				ansImg[y, 0] = value;

				value = CalcOtsu(subData, width - 1, y, startMaskSizeX, startMaskSizeY);
				ansImg[y, width - 1] = value;
			}

			// それ以外
			for (int y = startY; y < height - 1; y += stepY)
			{
				// Interior samples lie only where both an interior grid row and an interior grid
				// column meet.
				for (int x = startX; x < width - 1; x += stepX)
				{
					value = CalcOtsu(subData, x, y, startMaskSizeX, startMaskSizeY);
					ansImg[y, x] = value;
				}
			}

			// Every unsampled pixel is still 0, and a sample whose threshold is 0 looks the same;
			// the spline passes skip both.
			ImageData image = new ImageData();
			image.Pixels = ansImg;
			// The sparse threshold dots are saved so the sampling grid can be inspected.
			if (doOutputFile)
				image.Write(Path.Combine(folder, "Stage0_1_OtsuDot.tif"));

			// 間引いた画像をスプラインにする
			// x方向
			double[,] ansImg2 = CalcXSpline(ansImg);
			// The X pass runs first because only the sampled rows hold knots; it fills those rows
			// across the full width, giving each column enough knots for the Y pass.
			image.Pixels = ansImg2;
			if (doOutputFile)
				image.Write(Path.Combine(folder, "Stage0_2_X Spline.tif"));

			// After the Y pass every column with at least three knots is filled, which gives a
			// threshold for each pixel.
			double[,] ansImg3 = CalcYSpline(ansImg2);
			image.Pixels = ansImg3;
			if (doOutputFile)
				image.Write(Path.Combine(folder, "Stage0_3_Y Spline.tif"));

			// This is the unblurred Y-spline image, which MakeFittingImg uses as the reference
			// level.
			double[,] baseThatShould = image.Pixels;
			// The sigma used is stored so the report can show the blur strength for stage 0.
			double sigma;
			// The blur smooths the bumpy spline surface before its levels are matched back to the
			// spline in MakeFittingImg.
			double[,] gaussianImage = GetGaussianImage(baseThatShould, cutOfFreqToLowpassFilter, out sigma);
			output.GaussianSigma_Stage0 = sigma;
			if (doOutputFile)
				io.WriteTiff(Path.Combine(folder, "Stage0_4_Y Spline Gaussian DSMS.tif"), gaussianImage);
			
			// The fitted image is the per-pixel threshold that GetMaskedBinaly compares against.
			image = new ImageData() { Pixels = MakeFittingImg(gaussianImage, baseThatShould) };
			
			if(doOutputFile)
				image.Write(Path.Combine(folder, "Stage0_5_Y Spline DSMS ST0 model Fitting.tif"));

			// The intermediate arrays die with this method; only the fitted threshold map is
			// returned.
			return image.Pixels;

		}

        /// <summary>
        /// Builds the stage 1 median map. It keeps only pixels inside the mask, takes the median of
        /// those in each window that meet the bead-count rule, and fills the grid with the same X
        /// then Y spline passes as stage 0. No blur or fitting is applied.
        /// </summary>
        private double[,] CalcDivSumMinSplineStage1(string folder, double[,] subData, bool[,] mask, bool[,] beadsMask, float ratio, float splineRatio, decimal objectArea_pix,
            ref ShadingOutput_Spline output, bool doOutputFile)
        {
            int width = subData.GetLength(1);
            int height = subData.GetLength(0);
            int stepX = (int)(width * splineRatio);
            int stepY = (int)(height * splineRatio);
			if (stepX < 1) stepX = 1;
			if (stepY < 1) stepY = 1;
			output.SplineStepX_Stage1 = stepX;
			output.SplineStepY_Stage1 = stepY;

			int startMaskSizeX = (int)(width * ratio)/2*2+1;
			int startMaskSizeY = (int)(height * ratio)/2*2+1;
			if (startMaskSizeX < 1) startMaskSizeX = 1;
			if (startMaskSizeY < 1) startMaskSizeY = 1;
			output.StartMaskSizeX_Stage1 = startMaskSizeX;
			output.StartMaskSizeY_Stage1 = startMaskSizeY;

			double[,] ansImg = new double[height, width];

			// マスキング
			double[,] maskedSrc = GetBinalizedArray(subData, mask);
			// The masked source is written out so the pixels each window can sample are visible.
			ImageData image = new ImageData() { Pixels = maskedSrc };
			if(doOutputFile)
				image.Write(Path.Combine(folder, "Stage1_1_Binalized DSMS.tif"));

			// These limits come from the parameters stored on the output by Execute, so this
			// method needs output.Parameter to be set.
			double skipMinValue = output.Parameter.SkipMinValue_Stage1;
			double loopMaskMag = output.Parameter.LoopMaskMag_Stage1;

			int remainderX = (width - 1) % stepX;
			int remainderY = (height - 1) % stepY;
			int startX = (int)(remainderX / 2.0 + stepX / 2.0);
			int startY = (int)(remainderY / 2.0 + stepY / 2.0);
			if (startX < 1)
				startX = stepX;
			if (startY < 1)
				startY = stepY;

			// 四隅
			double value = CalcMedian(maskedSrc, beadsMask, 0, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
			// Each CalcMedian call may grow its own window until enough bead pixels fall inside
			// it, so the windows at different sample points can end up with different sizes.
			ansImg[0, 0] = value;

			value = CalcMedian(maskedSrc, beadsMask, width - 1, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
			ansImg[0, width - 1] = value;

			value = CalcMedian(maskedSrc, beadsMask, 0, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
			ansImg[height - 1, 0] = value;

			value = CalcMedian(maskedSrc, beadsMask, width - 1, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
			ansImg[height - 1, width - 1] = value;

			// 上下
			for (int x = startX; x < width - 1; x += stepX)
			{
				value = CalcMedian(maskedSrc, beadsMask, x, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
				ansImg[0, x] = value;

				value = CalcMedian(maskedSrc, beadsMask, x, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
				ansImg[height - 1, x] = value;
			}

			// 左右
			for (int y = startY; y < height - 1; y += stepY)
			{
				value = CalcMedian(maskedSrc, beadsMask, 0, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
				ansImg[y, 0] = value;

				value = CalcMedian(maskedSrc, beadsMask, width - 1, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
				ansImg[y, width - 1] = value;
			}

			// それ以外
			for (int y = startY; y < height - 1; y += stepY)
			{
				for (int x = startX; x < width - 1; x += stepX)
				{
					value = CalcMedian(maskedSrc, beadsMask, x, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, output.ObjectFillingRate);
					ansImg[y, x] = value;
				}
			}

			// A new ImageData is created so that the dots image does not reuse the masked-source
			// object.
			image = new ImageData() { Pixels = ansImg };
			if(doOutputFile)
				image.Write(Path.Combine(folder, "Stage1_2_MedianDot.tif"));

			// x方向
			double[,] ansImg2 = CalcXSpline(ansImg);
			// Each median dot is 0 only where no sample was taken; sampled medians above 0 become
			// knots.
			image.Pixels = ansImg2;
			if(doOutputFile)
				image.Write(Path.Combine(folder, "Stage1_3_X Spline.tif"));

			double[,] ansImg3 = CalcYSpline(ansImg2);
			image.Pixels = ansImg3;
			if(doOutputFile)
				image.Write(Path.Combine(folder, "Stage1_4_Y Spline.tif"));
			
			// The raw Y spline, without smoothing, is the stage 1 threshold.
			return image.Pixels;
		}
		/// <summary>
		/// Builds the stage 2 nearly-top map, following the same steps as stage 1, but each
		/// window's value comes from LINQExtension.Rate with NearyTopRatio_Stage2 instead of the
		/// median. The mask here is stage 1's mask, while bead counting still uses the stage 0 bead
		/// mask.
		/// </summary>
		private double[,] CalcDivSumMinSplineStage2(string folder, double[,] subData, bool[,] mask, bool[,] beadsMask, float ratio, float splineRatio, decimal objectArea_pix,
			ref ShadingOutput_Spline output, bool doOutputFile)
		{
			int width = subData.GetLength(1);
			int height = subData.GetLength(0);
			int stepX = (int)(width * splineRatio);
			int stepY = (int)(height * splineRatio);
			if (stepX < 1) stepX = 1;
			if (stepY < 1) stepY = 1;
			output.SplineStepX_Stage2 = stepX;
			output.SplineStepY_Stage2 = stepY;

			int startMaskSizeX = (int)(width * ratio)/2*2+1;
			int startMaskSizeY = (int)(height * ratio)/2*2+1;
			if (startMaskSizeX < 1) startMaskSizeX = 1;
			if (startMaskSizeY < 1) startMaskSizeY = 1;
			output.StartMaskSizeX_Stage2 = startMaskSizeX;
			output.StartMaskSizeY_Stage2 = startMaskSizeY;

			double[,] ansImg = new double[height, width];

			// マスキング
			double[,] maskedSrc = GetBinalizedArray(subData, mask);
			// Only pixels above the stage 1 median spline are sampled in this stage.
			ImageData image = new ImageData() { Pixels = maskedSrc };
			if(doOutputFile)
				image.Write(Path.Combine(folder, "Stage2_1_Binalized DSMS.tif"));

			// Stage 2 has its own skip limit and growth factor, taken from the stage 2 parameters.
			double skipMinValue = output.Parameter.SkipMinValue_Stage2;
			double loopMaskMag = output.Parameter.LoopMaskMag_Stage2;
			// This ratio is passed to LINQExtension.Rate for every window.
			double nearyTopRatio = output.Parameter.NearyTopRatio_Stage2;

			int remainderX = (width - 1) % stepX;
			int remainderY = (height - 1) % stepY;
			int startX = (int)(remainderX / 2.0 + stepX / 2.0);
			int startY = (int)(remainderY / 2.0 + stepY / 2.0);
			if (startX < 1)
				startX = stepX;
			if (startY < 1)
				startY = stepY;

			// 四隅
			double value = CalcNearlyTop(maskedSrc, beadsMask, 0, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
			ansImg[0, 0] = value;

			value = CalcNearlyTop(maskedSrc, beadsMask, width - 1, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
			ansImg[0, width - 1] = value;

			value = CalcNearlyTop(maskedSrc, beadsMask, 0, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
			ansImg[height - 1, 0] = value;

			value = CalcNearlyTop(maskedSrc, beadsMask, width - 1, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
			ansImg[height - 1, width - 1] = value;

			// 上下
			for (int x = startX; x < width - 1; x += stepX)
			{
				value = CalcNearlyTop(maskedSrc, beadsMask, x, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
				ansImg[0, x] = value;

				value = CalcNearlyTop(maskedSrc, beadsMask, x, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
				ansImg[height - 1, x] = value;
			}

			// 左右
			for (int y = startY; y < height - 1; y += stepY)
			{
				value = CalcNearlyTop(maskedSrc, beadsMask, 0, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
				ansImg[y, 0] = value;

				value = CalcNearlyTop(maskedSrc, beadsMask, width - 1, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
				ansImg[y, width - 1] = value;
			}

			// それ以外
			for (int y = startY; y < height - 1; y += stepY)
			{
				for (int x = startX; x < width - 1; x += stepX)
				{
					// Windows that cannot meet the bead-count rule before reaching a quarter of
					// the image make the whole stage fail with overMaskSizeLimit.
					value = CalcNearlyTop(maskedSrc, beadsMask, x, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, nearyTopRatio, objectArea_pix, output.ObjectFillingRate);
					ansImg[y, x] = value;
				}
			}

			image = new ImageData() { Pixels = ansImg };
			if (doOutputFile)
				image.Write(Path.Combine(folder, "Stage2_2_NT_Dot DSMS.tif"));

			// x方向
			double[,] ansImg2 = CalcXSpline(ansImg);
			image.Pixels = ansImg2;
			if (doOutputFile)
				image.Write(Path.Combine(folder, "Stage2_3_X Spline DSMS.tif"));

			double[,] ansImg3 = CalcYSpline(ansImg2);
			image.Pixels = ansImg3;
			if (doOutputFile)
				image.Write(Path.Combine(folder, "Stage2_4_Y Spline DSMS.tif"));


			// Like stage 1, this map is returned unblurred and is used directly as the per-pixel
			// threshold.
			return image.Pixels;
		}

        /// <summary>
        /// Builds the gain model: windowed averages of the masked image on the sparse grid, X and Y
        /// splines, optional normalisation to the image diagonal, then blur, fitting and rescaling
        /// to 10000. The parameters arrive as arguments rather than through the output object, so
        /// the same code serves stage 3 and stage 4.
        /// </summary>
        private Stage3Result CalcDivSumMinSplineStage3(string folder, double[,] subData, bool[,] mask, bool[,] beadsMask, double loopMaskMag, double skipMinValue, float ratio, float splineRatio, decimal objectArea_pix,
            float cutOfFreqToLowpassFilter, bool autoYSplineNormalize, double fillingRate
            , bool doOutputFile, int stageNo)
        {
			// A fresh struct starts with zero fields; each one used by the caller is set below.
			Stage3Result stage3Result;
			stage3Result = new Stage3Result();

			int width = subData.GetLength(1);
			int height = subData.GetLength(0);


			// The stage number only names the work files.
			string stage = "Stage" + stageNo;

			// ステップ処理
			int stepX = (int)(width * splineRatio); // X方向の間隔
			int stepY = (int)(height * splineRatio);// Y方向の間隔			
			if (stepX < 1) stepX = 1;
			if (stepY < 1) stepY = 1;
			stage3Result.SplineStepX = stepX;
			stage3Result.SplineStepY = stepY;

			int startMaskSizeX = (int)(width * ratio)/2*2+1;
			int startMaskSizeY = (int)(height * ratio)/2*2+1;
			if (startMaskSizeX < 1) startMaskSizeX = 1;
			if (startMaskSizeY < 1) startMaskSizeY = 1;
			stage3Result.StartMaskSizeX = startMaskSizeX;
			stage3Result.StartMaskSizeY = startMaskSizeY;

			double[,] ansImg = new double[height, width];

			// Only pixels allowed by the AND mask keep their value for averaging.
			double[,] maskedSrc = GetBinalizedArray(subData, mask);
			// Stage 4 passes doOutputFile as false, so only stage 3 writes files.
			if (doOutputFile)
				io.WriteTiff(Path.Combine(folder, stage + "_0_ANDMask.tif"), mask);
			
			// The masked input is saved so the pixels each window averages can be checked.
			ImageData image = new ImageData() { Pixels = maskedSrc };
			if(doOutputFile)
				image.Write(Path.Combine(folder, stage + "_1_Binalized DSMS.tif"));

			// The grid placement matches stages 0 to 2, so every stage samples the same points for
			// the same image size and ratio.
			int remainderX = (width - 1) % stepX;
			int remainderY = (height - 1) % stepY;
			int startX = (int)(remainderX / 2.0 + stepX / 2.0);
			int startY = (int)(remainderY / 2.0 + stepY / 2.0);
			if (startX < 1)
				startX = stepX;
			if (startY < 1)
				startY = stepY;

			// 四隅
			double value = CalcAverage(maskedSrc, beadsMask, 0, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
			// Here a window needs only one bead's worth of bead pixels, because CalcAverage asks
			// for an enough-count of 1.
			ansImg[0, 0] = value;

			value = CalcAverage(maskedSrc, beadsMask, width - 1, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
			ansImg[0, width - 1] = value;

			value = CalcAverage(maskedSrc, beadsMask, 0, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
			ansImg[height - 1, 0] = value;

			value = CalcAverage(maskedSrc, beadsMask, width - 1, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
			ansImg[height - 1, width - 1] = value;

			// 上下
			for (int x = startX; x < width - 1; x += stepX)
			{
				value = CalcAverage(maskedSrc, beadsMask, x, 0, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
				ansImg[0, x] = value;

				value = CalcAverage(maskedSrc, beadsMask, x, height - 1, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
				ansImg[height - 1, x] = value;
			}

			// 左右
			for (int y = startY; y < height - 1; y += stepY)
			{
				value = CalcAverage(maskedSrc, beadsMask, 0, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
				ansImg[y, 0] = value;

				value = CalcAverage(maskedSrc, beadsMask, width - 1, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
				ansImg[y, width - 1] = value;
			}

			// それ以外
			for (int y = startY; y < height - 1; y += stepY)
			{
				for (int x = startX; x < width - 1; x += stepX)
				{
					value = CalcAverage(maskedSrc, beadsMask, x, y, startMaskSizeX, startMaskSizeY, skipMinValue, loopMaskMag, objectArea_pix, fillingRate);
					ansImg[y, x] = value;
				}
			}

			// The dots image holds the window averages at the grid points and zeros elsewhere.
			image = new ImageData() { Pixels = ansImg };
			if(doOutputFile)
				image.Write(Path.Combine(folder, stage + "_2_NT Dot DSMS.tif"));

			// x方向
			double[,] ansImg2 = CalcXSpline(ansImg);
			image.Pixels = ansImg2;
			if(doOutputFile)
				image.Write(Path.Combine(folder, stage + "_3_X Spline DSMS.tif"));

			// The Y pass fills every column that has at least three knots from the X pass.
			double[,] ansImg3 = CalcYSpline(ansImg2);
			image.Pixels = ansImg3;
			if(doOutputFile)
				image.Write(Path.Combine(folder, stage + "_4_Y Spline DSMS.tif"));


			// The sample-point diagonal sets the normalisation target. For a 2048x2048 image it is
			// round(sqrt(2*2048^2)) = 2896.
			int imageLegnth_pix = (int)Math.Round(Math.Sqrt(width * width + height * height), MidpointRounding.AwayFromZero);
			// Its maximum is taken after both spline passes, so it reflects the filled surface and
			// not the dots.
			double maxVal = FeatureCalculator.GetMaxIntensity(ansImg3);
			// Normalisation is forced when autoYSplineNormalize is off. When it is on, the image
			// is normalised only if the spline peak falls below the diagonal length.
			if (!autoYSplineNormalize || imageLegnth_pix > maxVal)
			{
				// The chosen target is reported so that the normalisation can be traced in the
				// report.
				stage3Result.IsYSplineNormalize = true;
				stage3Result.YSplineNormalizeValue = imageLegnth_pix;

				// The spline image is rescaled by Normalizer with the diagonal length as the
				// target value.
				image.Pixels = Normalizer.NormalizeAndRound(ansImg3, imageLegnth_pix);
				if(doOutputFile)
					image.Write(Path.Combine(folder, stage + "_5_Y Spline Norm DSMS.tif"));

			}
			else
			{
				// The spline image is used unchanged when auto mode finds its peak at or above the
				// diagonal.
				stage3Result.IsYSplineNormalize = false;
				stage3Result.YSplineNormalizeValue = -1;
			}


			// Either the normalised or the raw spline image becomes the reference level for
			// fitting.
			double[,] baseThatShould = image.Pixels;
			double sigma;
			// The blur sigma follows from the image size and the cutoff, as in stage 0.
			double[,] gaussianImage = GetGaussianImage(baseThatShould, cutOfFreqToLowpassFilter, out sigma);
			stage3Result.GaussianSigma = sigma;
			if (doOutputFile)
				io.WriteTiff(Path.Combine(folder, stage + "_6_Y Spline Gaussian DSMS.tif"), gaussianImage);

			// Fitting pulls the blurred image back onto the spline levels before the final
			// rescale.
			image = new ImageData() { Pixels = MakeFittingImg(gaussianImage, baseThatShould) };
			// The model is rescaled to 10000 so that CorrectShading can divide by 10000.0 and get
			// a gain near 1.0 at the model peak.
			image.Pixels = Normalizer.NormalizeAndRound(image.Pixels, 10000);
			
			if(doOutputFile)
				image.Write(Path.Combine(folder, stage + "_7_Y Spline DSMS ST3 model Fitting.tif"));
			
			// The model is returned through the struct; Stage3Result fields that are not set here
			// keep their default values.
			stage3Result.Model = image.Pixels;
			return stage3Result;
		}

		/// <summary>
		/// Compares each pixel with the per-pixel threshold map of the same size. isEnabled chooses
		/// whether pixels above the threshold map to true (stages 0 and 1) or to false (stage 2).
		/// </summary>
		private bool[,] GetMaskedBinaly(double[,] values, double[,] threhold, bool isEnabled)
		{
			int width = values.GetLength(1);
			int height = values.GetLength(0);

			bool[,] ansImg = new bool[height, width];
			// The two flags are simply isEnabled and its opposite.
			bool isTrue = isEnabled ? true : false;
			bool isFalse = isEnabled ? false : true;

			for (int j = 0; j < height; ++j)
			{
				for (int i = 0; i < width; ++i)
				{
					// The value and threshold arrays must share their dimensions, as values sets
					// the loop bounds.
					double targetValue = values[j, i];

                        // The difference is rounded half-up for positive values. The cast
                        // truncates toward zero, so small negative gaps also count as not above
                        // the threshold.
                        int intVal = (int)(targetValue - threhold[j, i] + 0.5);
                        // Example: 105.6 against 105 gives int(1.1) = 1, which counts as above;
                        // 105.3 gives int(0.8) = 0, which does not.
                        if (intVal > 0)
						{
							ansImg[j, i] = isTrue;
						}
						else
						{
							ansImg[j, i] = isFalse;
						}
				}
			}

			return ansImg;
		}

		/// <summary>
		/// Copies src only where the mask is true and leaves every other pixel at 0. The mask must
		/// be at least as large as src.
		/// </summary>
		private double[,] GetBinalizedArray(double[,] src, bool[,] binaly)
		{
			int width = src.GetLength(1);
			int height = src.GetLength(0);
			double[,] ansImg = new double[height, width];

			for (int j = 0; j < height; ++j)
			{
				for (int i = 0; i < width; ++i)
				{
					// Pixels outside the mask are left at 0. The samplers then drop them through
					// the lower limit, and the splines treat them as missing.
					if (binaly[j, i])
					{
						double targetValue = src[j, i];

						ansImg[j, i] = targetValue;
					}
				}
			}
			// A new array is returned, and src is not changed.
			return ansImg;
		}
		/// <summary>
		/// Closing fills gaps smaller than morphologyPixel inside beads, then opening removes
		/// specks of that size, both with 8-neighbour connectivity.
		/// </summary>
		private bool[,] GetClosingOpeningImage(bool[,] src, string folder, int morphologyPixel)
		{
			// Closing is done first, so small holes are filled before the opening removes small
			// isolated regions.
			bool[,] closing = Binarizer.Closing(src, morphologyPixel, Binarizer.MorphologyModeEnum.n_8);
			bool[,] opening = Binarizer.Opening(closing, morphologyPixel, Binarizer.MorphologyModeEnum.n_8);

        
			// The folder argument is not used here; this mask is saved by the caller.
			return opening;
		}

		/// <summary>
		/// Measures how densely beads fill their area by labelling the gaps in the bead mask. Gaps
		/// are counted from at least minAreaRatio of a bead up to just under one bead. Larger
		/// regions, such as the open background, are left out because their area reaches the bead
		/// area.
		/// </summary>
		private double CalcObjectFillingRate(bool[,] binary, decimal objectArea, double minAreaRatio)
		{
			// 領域の白黒を入れ換える
			bool[,] reverce = Binarizer.Reverse(binary);
			
			// ラベリング
			int[,] indexedImg;
			// Labelling the inverted mask gives one component per connected gap or background
			// region.
			Labelling.Exec(reverce, out indexedImg);

			// Each listed entry is one labelled region with its area.
			List<AreaCenter> list = FeatureCalculator.GetAreaCenter(indexedImg);
			// Holes in the inverted bead mask count as inner gaps only when they are at least
			// minAreaRatio of a bead and smaller than one bead.
			double threshold = minAreaRatio * (double)objectArea;
			double sumOfInnerArea = 0.0;
			int innerCount = 0;
			// Example: with an object area of 100 and a ratio of 0.1, regions of 10 to 99 pixels
			// count as inner gaps.
			for (int i = 0; i < list.Count; ++i)
			{
				if (threshold <= list[i].Area)
				{
					AreaCenter temp = list[i];
					// Regions of one bead area or more are treated as background, not as gaps
					// between beads.
					if ((decimal)temp.Area < objectArea)
					{
						sumOfInnerArea += list[i].Area;
						++innerCount;
					}
				}
			}
			// With no qualifying gaps the rate is 1.0, so the coverage rule in
			// IsBeadEnoughSpreaded is applied in full.
			if (innerCount == 0)
				return 1.0;
			else
			{
				// The full bead area is the area of all true pixels in the original mask.
				AreaCenter all = FeatureCalculator.GetAreaCenter(binary);
				// The gap area is added so the ratio compares the gaps against beads plus gaps.
				double sumOfArea = all.Area + sumOfInnerArea;
				// The filling rate is the bead area over bead area plus gap area. For 900 bead
				// pixels and 100 gap pixels it is 0.9.
				double ratio = sumOfInnerArea / sumOfArea;
				double fillingRate = 1.0 - ratio;

				return fillingRate;
			}
		}

		/// <summary>
		/// Computes the Otsu threshold of the window centred on the point. Window pixels outside
		/// the image stay 0 and do not enter the histogram. The threshold is returned as a
		/// whole-number level.
		/// </summary>
		private double CalcOtsu(double[,] src, int pointX, int pointY, int maskSizeX, int maskSizeY)
		{
			int width = src.GetLength(1);
			int height = src.GetLength(0);

			// The full 16-bit histogram is allocated first and then shrunk to the window's maximum
			// level.
			int[] histgram = new int[65536];

			// The window copy is stored so the histogram can be filled after the maximum level is
			// known.
			double[,] partImage = new double[maskSizeY, maskSizeX];

			// ヒストグラムを作成
			int maxValue = 0;

			// jk and ik run from 0 while j and i run from -mask/2, which maps the centred window
			// onto the copy.
			int jk = 0;
			for (int j = -maskSizeY / 2; j <= maskSizeY / 2; ++j)
			{
				int ik = 0;
				for (int i = -maskSizeX / 2; i <= maskSizeX / 2; ++i)
				{
					// The window is clipped at the image border, so corner and edge samples see
					// only the part inside the image.
					if (pointX + i >= 0 && pointX + i < width && pointY + j >= 0 && pointY + j < height)
					{
						double targetValue = src[pointY + j, pointX + i];

						// For an even mask of 6, j runs from -3 to 3, giving seven rows; the
						// seventh is dropped by this check.
						if (jk < maskSizeY && ik < maskSizeX)
						{
							partImage[jk, ik] = targetValue;
						}
						// The maximum is rounded half-up so that the largest rounded value still
						// has a histogram slot.
						if (maxValue < targetValue)
						{
							maxValue = (int)(targetValue + 0.5);
						}
					}
					++ik;
				}
				++jk;
			}

			// The histogram is shrunk to the rounded window maximum, so Otsu scans only populated
			// levels. If no window pixel is positive, the array has one entry and the threshold is
			// 0.
			Array.Resize(ref histgram, maxValue + 1);
			// Array.Resize keeps the old counts, so they are cleared before counting.
			Array.Clear(histgram, 0, histgram.Length);

			for (int j = 0; j < maskSizeY; ++j)
			{
				for (int i = 0; i < maskSizeX; ++i)
				{
					// Convert.ToInt32 rounds halves to the even neighbour, so 2.5 becomes 2 while
					// the maximum above rounds the same value to 3; the index never goes past the
					// array.
					int roundData = Convert.ToInt32(partImage[j, i]);
					// Zero and negative pixels are left out of the histogram. Window cells outside
					// the image also stay 0 and are skipped here.
					if (roundData > 0)
						histgram[roundData]++;
				}
			}
			// The integer level is returned as the local threshold for this sample point.
			return Otsu(histgram);
		}

		/// <summary>
		/// Finds the level that maximises the between-class variance, with bins up to and including
		/// the level forming the lower class. Example with counts [0,2,0,2]: sumAll is 8 and k is
		/// 4. Level 1 gives ut = 0.5*8 - 2 = 2 and sigma = 4/4 = 1, and level 2 ties at 1, so 2 is
		/// returned.
		/// </summary>
		private int Otsu(Int32[] data)
		{
			int index;
			int k;
			int thresholdLevel;
			double maxSigma;
			double sigma;
			double w0;
			double ut;
			double work;
			long sumK, sumAll;

			// With a single bin the loop below never runs and the result is 0; with two bins it
			// also never runs.
			int histgramSize = data.Length;
			sumAll = k = 0;

			// k is the total pixel count and sumAll the sum of level times count.
			for (index = 0; index < histgramSize; index++)
			{
				sumAll += (long)(index) * data[index];
				k += data[index];
			}

			sumK = 0;
			// Bin 0 starts in the lower class, although CalcOtsu never counts anything there.
			w0 = data[0];
			maxSigma = 0.0;
			ut = 0.0;
			thresholdLevel = 0;

			// The first and last bins are never chosen as the threshold. Ties move the threshold
			// upward because of >=.
			for (index = 1; index < histgramSize - 1; index++)
			{
				// sumK is the weighted sum of the lower class up to the current level.
				sumK += index * data[index];
				w0 += data[index];
				// w0 and k are background and total counts. A zero product means one class is
				// empty, and that level scores sigma 0.
				work = w0 * (k - w0);
				if (work != 0)
				{
					// ut equals the lower-class share times the total sum, minus the lower-class
					// sum; its square over the class-size product is the variance score.
					ut = ((double)w0 / k) * sumAll - sumK;
					// Dividing by w0*(k-w0) makes the score proportional to the between-class
					// variance.
					sigma = (ut * ut) / work;
				}
				else
				{
					sigma = 0.0;
				}

				// For an all-zero histogram every score is 0, and >= moves the threshold to the
				// second-to-last bin.
				if (sigma >= maxSigma)
				{
					maxSigma = sigma;
					thresholdLevel = index;
				}
			}

			// A zero threshold at a grid point leaves it unused as a spline knot in stage 0.
			return thresholdLevel;
		}

		/// <summary>
		/// Blurs the image with a sigma set by the longer side and the cutoff frequency, and
		/// reports the sigma used. A higher cutoff gives a smaller sigma and so a weaker blur.
		/// </summary>
		private double[,] GetGaussianImage(double[,] image, float cutOfFreqToLowpassFilter, out double sigma)
		{
			int width = image.GetLength(1);
			int height = image.GetLength(0);
			// The longer side is used, so a non-square image is blurred the same way in both
			// directions.
			double size = width < height ? height : width;

			// Sigma is derived from the longer side and the cutoff frequency. With size 2048 and
			// cutoff 4: 0.3*(2048/8-1)+0.8 = 77.3.
			sigma = 0.3f * (size / (2f * cutOfFreqToLowpassFilter) - 1.0) + 0.8f;

			// The blur itself is done by GaussianBlurFilter with this single sigma.
			return GaussianBlurFilter.Exec(image, sigma);
		}

		/// <summary>
		/// Returns the mean of the window's values above the lower limit once the window holds
		/// enough bead pixels. Otherwise it calls itself with a larger window. Example: a mask of
		/// 51 with a factor of 1.5 grows to 76; with a factor of 1.0 it grows to 52.
		/// </summary>
		private double CalcAverage(double[,] src, bool[,] beadsMask, int pointX, int pointY, int maskX, int maskY, double lower, double mskMagniVal, decimal objectArea_pix, double fillingRate)
		{
			double[] intensities;
			// Averaging needs only one bead's worth of pixels, while median and nearly-top ask for
			// 20.
			if (GetBeadsIntensity(out intensities, src, beadsMask, pointX,pointY, maskX, maskY, lower, objectArea_pix, 1, fillingRate) == false)
			{
				// Truncation toward zero means factors below about 1 + 1/mask only add the one
				// pixel forced below.
				int tempMaskX = (int)(maskX * mskMagniVal);
				// The mask always grows by at least one pixel, even when the magnification
				// truncates back to the same size. This keeps the recursion moving toward the size
				// limit in GetBeadsIntensity.
				if (tempMaskX == maskX) ++tempMaskX;
				int tempMaskY = (int)(maskY * mskMagniVal);
				if (tempMaskY == maskY) ++tempMaskY;
				return CalcAverage(src, beadsMask, pointX, pointY, tempMaskX, tempMaskY, lower, mskMagniVal, objectArea_pix, fillingRate);
			}

			// The window accepted by GetBeadsIntensity always holds at least one value, so the
			// mean has something to average.
			return intensities.Average();

		}
		/// <summary>
		/// Grows the window the same way as CalcAverage but asks for twenty beads' worth of bead
		/// pixels and returns the median of the accepted values.
		/// </summary>
		private double CalcMedian(double[,] src, bool[,] beadsMask, int pointX, int pointY, int maskX, int maskY, double lower, double mskMagniVal, decimal objectArea_pix, double fillingRate)
		{
			double[] intensities;
			if (GetBeadsIntensity(out intensities, src, beadsMask, pointX, pointY, maskX, maskY, lower, objectArea_pix, 20, fillingRate) == false)
			{
				int tempMaskX = (int)(maskX * mskMagniVal);
				if (tempMaskX == maskX) ++tempMaskX;
				int tempMaskY = (int)(maskY * mskMagniVal);
				if (tempMaskY == maskY) ++tempMaskY;
				return CalcMedian(src, beadsMask, pointX, pointY, tempMaskX, tempMaskY, lower, mskMagniVal, objectArea_pix, fillingRate);
			}

			// The median is taken over the accepted values only, which excludes the zeros of
			// masked-out pixels when the lower limit is at least 0.
			return LINQExtension.Median(intensities);
		}

		/// <summary>
		/// Grows the window like CalcMedian and returns the value LINQExtension.Rate picks at
		/// nearyTop_rate.
		/// </summary>
		private double CalcNearlyTop(double[,] src, bool[,] beadsMask, int pointX, int pointY, int maskX, int maskY, double lower, double mskMagniVal, double nearyTop_rate, decimal objectArea_pix, double fillingRate)
		{
			double[] intensities;
			if (GetBeadsIntensity(out intensities, src, beadsMask, pointX, pointY, maskX, maskY, lower, objectArea_pix, 20, fillingRate) == false)
			{
				int tempMaskX = (int)(maskX * mskMagniVal);
				if (tempMaskX == maskX) ++tempMaskX;
				int tempMaskY = (int)(maskY * mskMagniVal);
				if (tempMaskY == maskY) ++tempMaskY;
				return CalcNearlyTop(src, beadsMask, pointX, pointY, tempMaskX, tempMaskY, lower, mskMagniVal, nearyTop_rate, objectArea_pix, fillingRate);
			
			}

			// This value becomes the stage 2 dot at the sample point.
			return LINQExtension.Rate(intensities, nearyTop_rate);
		}

		/// <summary>
		/// Collects the window values above the lower limit and counts its bead pixels. It returns
		/// false so the caller grows the window, returns true with the values once the rules hold,
		/// and throws overMaskSizeLimit once the window covers a quarter of the image without
		/// meeting them.
		/// </summary>
		private bool GetBeadsIntensity(out double[] intensities,
			double[,] src, bool[,] beadsMask, int pointX, int pointY, int maskX, int maskY, double lower,
			decimal objectArea_pix, int enoughCount,
			double fillingRate)
		{
			int witdh = src.GetLength(1);
			int height = src.GetLength(0);


			int count = 0;
			double total = 0.0;
			int intensityCount = 0;
			// The window covers exactly maskX by maskY cells, so this buffer always has room for
			// every value.
			double[] srcBuf = new double[maskX * maskY];

			// The window spans -mask/2 up to round(mask/2)-1. An odd mask of 5 gives -2..2, and an
			// even mask of 6 gives -3..2.
			int xStart = -maskX / 2;
			// For an odd mask of 5, xEnd is round(2.5) = 3, and the loop stops before it.
			int xEnd = (int)Math.Round(maskX / 2.0, MidpointRounding.AwayFromZero);
			int yStart = -maskY / 2;
			int yEnd = (int)Math.Round(maskY / 2.0, MidpointRounding.AwayFromZero);
			// Cells outside the image are skipped, so total counts only in-image pixels.
			for (int j = yStart; j < yEnd; ++j)
			{
				for (int i = xStart; i < xEnd; ++i)
				{

					try
					{
						// Coordinates are relative to the sample point, which can lie on the image
						// edge.
						int trueX = pointX + i;
						int trueY = pointY + j;
						// beadsMask must match src in size for these indexes.
						if (trueX >= 0 && trueX < witdh && trueY >= 0 && trueY < height)
						{
							// The bead count covers all in-image window pixels. Intensities are
							// collected only above the lower limit, so the two counts can differ.
							if (beadsMask[trueY, trueX])
								++count;

							double targetValue = src[trueY, trueX];
							
							// 輝度が 下限値よりも小さいなら、解析対象外とする
							if (targetValue > lower) 
							{
								srcBuf[intensityCount] = targetValue;
								++intensityCount;
							}
							// total drives the size limit below and counts each in-image pixel,
							// whatever its value.
							++total;
						}
					}
					catch
					{
					}
				}
			}

			// ビーズが写ってない場所とはギリギリ幾つ写っていれば良いか
			if (IsBeadEnoughSpreaded(count, objectArea_pix, enoughCount, fillingRate) == false || intensityCount == 0)// 輝度下限値を超えるピクセルが一つもないと、平均も算出できない。
			{
				// 余白が取れているなら、マスクを拡張して再チャレンジをする
				double tempWidth = witdh / 2.0;
				// For a 2048x2048 image the limit is 1024*1024 = 1048576 in-image pixels.
				double tempHeight = height / 2.0;
				// The comparison uses in-image pixels, so a corner window must grow larger than a
				// central one before it reaches the limit.
				double tempTotal = (tempWidth) * (tempHeight);
				// Growth stops once the window covers at least a quarter of the image area. Beyond
				// that the stage aborts with overMaskSizeLimit instead of recursing further.
				if (total < tempTotal)
				{
					// The empty array satisfies the out parameter; callers ignore it and try again
					// with a bigger window.
					intensities = new double[0];
					return false;
				}
				else
					throw new ShadingAnalyzerException(ShadingAnalyzer_Spline.overMaskSizeLimit);
			}
			else
			{
				// Only the filled part of the buffer is copied, so the result has exactly
				// intensityCount values.
				intensities = new double[intensityCount];
				Array.Copy(srcBuf, intensities, intensityCount);
				return true;
			}

		}

		/// <summary>
		/// Decides whether a window holds enough bead pixels. A filling rate of 1.0 applies the
		/// full bead-area requirement.
		/// </summary>
		private bool IsBeadEnoughSpreaded(int src_pixel, decimal objectArea_pix, int enoughCount, double fillingRate)
		{
			// The required bead pixels equal one bead area times enoughCount times the filling
			// rate. For area 50, count 20 and rate 0.8 that is 800.
			double val = ((double)(double)objectArea_pix * (double) enoughCount) * fillingRate;
			// The requirement is a real number, so 799 bead pixels against 800.0 fail and 800
			// pass.
			if(src_pixel < val)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Fills each column by a spline through its positive pixels, stepping the spline parameter
		/// evenly between neighbouring knots. The output is a new array in which columns with fewer
		/// than three knots stay zero and non-positive results stay zero.
		/// </summary>
		private double[,] CalcYSpline(double[,] ansImg)
		{
			int width = ansImg.GetLength(1);
			int height = ansImg.GetLength(0);

			double[,] ansBuf = new double[height, width];

			// Each column is handled on its own, so columns never share knot data.
			for (int j = 0; j < width; ++j)
			{
				// The buffers are sized for the worst case of every row being a knot.
				double[] x = new double[height];
				double[] y = new double[height];

				// Knot positions are row indexes in increasing order, as the loop runs top to
				// bottom.
				int knotCount = 0;
				for (int i = 0; i < height; ++i)
				{
					// Only positive samples act as spline knots. Zero means "not sampled" here, so
					// a real sample of 0 or less would be dropped.
					if (ansImg[i, j] > 0.0)
					{
						x[knotCount] = i;
						y[knotCount] = ansImg[i, j];
						++knotCount;
					}
				}
				// At least three knots are needed. Columns with fewer stay all zero in the output.
				if (knotCount > 2)
				{
					double[] newX = new double[knotCount];
					double[] newY = new double[knotCount];
					for (int i = 0; i < knotCount; ++i)
					{
						newX[i] = x[i];
						// Knot values are scaled down by splineDivideValue before fitting and
						// scaled back up after interpolation.
						newY[i] = y[i] / splineDivideValue;
					}

					// Only the p array and interpolate of the spline object are used, with element
					// 1 of the returned array taken as the value.
					Spline2 s = new Spline2(newX, newY);
					int lengh = (int)(height);
					double[] buf2 = new double[lengh];

					// There is one segment between each pair of neighbouring knots.
					for (int i1 = 0; i1 < s.p.Length - 1; ++i1)
					{

						// The segment starts at the row of its left knot.
						int start = (int)newX[i1];
						double p0 = s.p[i1];
						// Example: knots at rows 0 and 10 give kankaku 9, so rows 0..9 are filled
						// from this segment and row 10 begins the next.
						double kankaku = newX[i1 + 1] - newX[i1] - 1.0;
						// The spline parameter is stepped linearly between neighbouring knots, one
						// step per pixel.
						double dp = (s.p[i1 + 1] - s.p[i1]) / (kankaku + 1.0);
						for (int i2 = 0; i2 <= kankaku; ++i2)
						{
							// t runs from the left knot's parameter up to one step short of the
							// right knot's.
							double t = (double)(i2) * dp + p0;
							double[] p = s.interpolate(t);
							// The value is scaled back up, which undoes the division applied to
							// the knots.
							buf2[i2 + start] = p[1] * splineDivideValue;
						}
					}
					// The parameter 1.0 is taken as the final knot, and that value fills the last
					// pixel.
					double[] p2 = s.interpolate(1.0);
					// Pixels after the last knot's segment, other than the final one, keep 0.
					buf2[buf2.Length - 1] = p2[1] * splineDivideValue;



					// Rounding is half away from zero, so 12.5 becomes 13.
					for (int i = 0; i < buf2.Length; ++i)
					{
						// Non-positive interpolated values stay 0, so the next spline pass treats
						// them as missing knots too.
						if (buf2[i] > 0.0)
                        {
                                ansBuf[i, j] = Math.Round(buf2[i], MidpointRounding.AwayFromZero);
						}
					}
				}
			}
			return ansBuf;
		}

		/// <summary>
		/// Does the same as CalcYSpline, but along each row with column indexes as knot positions.
		/// </summary>
		private double[,] CalcXSpline(double[,] image)
		{
			int width = image.GetLength(1);
			int height = image.GetLength(0);
			// 作成する補正画像
			double[,] ansBuf = new double[height, width];

			// Rows without enough knots stay zero and add no knots to the Y pass that follows.
			for (int j = 0; j < height; ++j)
			{
				double[] x = new double[width];
				double[] y = new double[width];

				int knotCount = 0;
				for (int i = 0; i < width; ++i)
				{
					// Positive pixels are the knots, as in CalcYSpline. Rows with fewer than three
					// stay zero, which leaves the Y pass fewer knots.
					if (image[j, i] > 0.0)
					{
						x[knotCount] = i;
						y[knotCount] = image[j, i];
						++knotCount;
					}
				}

				if (knotCount > 2)
				{
					double[] newX = new double[knotCount];
					double[] newY = new double[knotCount];
					for (int i = 0; i < knotCount; ++i)
					{
						newX[i] = x[i];
						newY[i] = y[i] / splineDivideValue;
					}

					// The same scaled knot values are used as in the Y pass, so splineDivideValue
					// affects both directions equally.
					Spline2 s = new Spline2(newX, newY);
					int lengh = (int)(width);
					double[] buf2 = new double[lengh];

					// Each segment fills the columns from its left knot up to one column before
					// its right knot.
					for (int i1 = 0; i1 < s.p.Length - 1; ++i1)
					{

						int start = (int)newX[i1];
						double p0 = s.p[i1];
						double kankaku = newX[i1 + 1] - newX[i1] - 1.0;
						double dp = (s.p[i1 + 1] - s.p[i1]) / (kankaku + 1.0);
						for (int i2 = 0; i2 <= kankaku; ++i2)
						{
							double t = (double)(i2) * dp + p0;
							double[] p = s.interpolate(t);
							buf2[i2 + start] = p[1] * splineDivideValue;
						}
					}
					// The final column takes the value at parameter 1.0, as in the Y pass.
					double[] p2 = s.interpolate(1.0);
					buf2[buf2.Length - 1] = p2[1] * splineDivideValue;
					for (int i = 0; i < buf2.Length; ++i)
					{
						if (buf2[i] > 0.0)
						{
                                // Rounded values keep the later fitting table and model in whole
                                // numbers.
                                ansBuf[j, i] = Math.Round(buf2[i], MidpointRounding.AwayFromZero);
						}
					}
				}
			}
			return ansBuf;
		}
		/// <summary>
		/// Builds a correction table keyed by the rounded blurred level: for each level it averages
		/// blurred/raw over pixels whose raw value is nonzero, then divides each blurred pixel by
		/// its level's mean ratio. Example: level 500 over raw values 400 and 600 gives ratios 1.25
		/// and 0.833, a mean of 1.0417, and an output of 480.
		/// </summary>
		private double[,] MakeFittingImg(double[,] gaussian, double[,] rowData)
		{
			// Both tables start with one slot per 16-bit level.
			int[] correspondingNumber = new int[65536];
			double[] averageValue = new double[65536];
			int width = gaussian.GetLength(1);
			int height = gaussian.GetLength(0);

			double[,] ansImg = new double[height, width];
			// max tracks the highest level with at least one nonzero raw pixel.
			int max = 0;


			// 合わせ込み対応テーブルの初期化
			Array.Resize(ref correspondingNumber, 65536);
			Array.Clear(correspondingNumber, 0, correspondingNumber.Length);

			Array.Resize(ref averageValue, 65536);
			Array.Clear(averageValue, 0, averageValue.Length);

			// 合わせ込みデータ
			for (int j = 0; j < height; ++j)
			{
				for (int i = 0; i < width; ++i)
				{
					// The blurred value, rounded to an integer, is the table index. Values must
					// stay within 0..65535, or the index falls outside the table.
					int index = Convert.ToInt32(gaussian[j, i]);
					if (rowData[j, i] != 0.0)
					{
						// The count and ratio sum are kept per level and are only averaged once
						// all pixels have been seen.
						correspondingNumber[index]++;
						// This accumulates blurred/raw per blurred level. Dividing the blurred
						// image by the mean ratio pulls each level back onto the unblurred spline
						// values.
						averageValue[index] += (index) / rowData[j, i];
						// The table is later cut to this level.
						if (max < index)
						{
							max = index;
						}
					}
				}
			}

			// The table is trimmed to the highest blurred level seen among nonzero raw pixels. A
			// pixel whose blurred value exceeds that level, because it only had raw zeros, indexes
			// past the end.
			Array.Resize(ref correspondingNumber, max + 1);
			// Both tables are cut to the same length so they stay aligned by level.
			Array.Resize(ref averageValue, max + 1);

			for (int i = 0; i < averageValue.Length; ++i)
			{
				// Levels with no samples get a divisor of 1.0, so those pixels keep their blurred
				// value unchanged.
				averageValue[i] = (correspondingNumber[i] == 0) ? 1.0 : averageValue[i] / correspondingNumber[i];
			}
			for (int j = 0; j < height; ++j)
			{
				for (int i = 0; i < width; ++i)
				{
					// The same Convert.ToInt32 rounding is used as when the table was built, so
					// each pixel finds the slot of its own level.
					double divValue = averageValue[Convert.ToInt32(gaussian[j, i])];
					// A zero mean ratio can only come from index 0. It leaves the pixel as the
					// blurred value instead of dividing by zero.
					ansImg[j, i] = divValue == 0.0 ? gaussian[j, i] : gaussian[j, i] / divValue;
				}

			}
			// The output keeps the blurred shape but is scaled, level by level, onto the unblurred
			// reference.
			return ansImg;
		}

		/// <summary>
		/// Divides the dark-subtracted image by the 10000-based model to give the corrected image.
		/// Example: a pixel of 5000 with a model value of 8000 gives a gain of 0.8 and a result of
		/// 6250.
		/// </summary>
		private double[,] CorrectShading(double[,] subData, double[,] corrctionModel)
		{
			int width = subData.GetLength(1);
			int height = subData.GetLength(0);
			// The model must be at least as large as subData, since subData sets the loop bounds.
			double[,] ansImg = new double[height, width];

			for (int j = 0; j < height; ++j)
			{
				for (int i = 0; i < width; ++i)
				{
					// The model value is truncated to an integer before the division by 10000.0. A
					// model pixel of 9876.7 therefore gives a gain of 0.9876.
					double modelValue = (int)(corrctionModel[j, i]) / 10000.0;
					// A zero model gain yields 0 rather than a division by zero. Negative results
					// are clamped to 0 below.
					ansImg[j, i] = modelValue == 0 ? 0 : subData[j, i] / modelValue;

					// A negative dark-subtracted pixel divided by a positive gain is still
					// negative and is set to 0 here.
					if (ansImg[j, i] < 0.0)
						ansImg[j, i] = 0.0;
				}
			}
			return ansImg;

		}
	}
}
