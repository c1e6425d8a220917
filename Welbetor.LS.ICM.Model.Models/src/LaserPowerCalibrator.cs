/*
 * Calibrates one light source so that its intensity scale maps onto a wanted power range. It
 * sweeps intensity while averaging power-monitor readings, fits a line from measured power to DAC
 * value, and solves for low and high DAC thresholds so that 10% intensity gives 10% of
 * MaxTargetPower_mw and 100% gives the target. CalibrateLaserPowerAutomatically drives the
 * process: it checks the beam, reads and backs up the device thresholds, and opens them to the
 * full range. Then it repeats sweep (MonitorLaserPower into ResultBuffer), fit
 * (SolveFittingToALine), solve (SolveThresh) and send (SendCommandOfSettingThresh). ThreshLo and
 * ThreshHi are shared state: CalcDacValue records each sweep point's DAC value from them, so they
 * must reach the device before every sweep. Linearity rows land in LinearityResults for
 * WriteResultAsCSVFile; success invokes SaveMemoryDelig, and failure sends the original thresholds
 * back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Statistics;
using ResultList = System.Collections.Generic.List<Welbetor.LS.ICM.Model.Models.ResultOfMeasuringLaserPower>;
using DeviceInterface = Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Model.Models
{
	/// <summary>
	/// レーザパワーキャリブレーター機能を表すクラス
	/// </summary>
	public class LaserPowerCalibrator
	{
		#region  public property


		/// <summary>ビーム制御へアクセスするためのインターフェイス</summary>
		public DeviceInterface.IBeam DeviceBeam { get; set; }
		/// <summary>レーザパワーメータ制御へアクセスするためのインターフェイス</summary>
		public DeviceInterface.ILaserPowerMonitor DeviceLaserPowerMonitor { get; set; }
		/// <summary>ユーティリティー制御へアクセスするためのインターフェイス</summary>
		public DeviceInterface.IUtility DeviceUtility { get; set; }
		/// <summary>キャリブレート中のデバイス番号</summary>
		public int LightSourceIndex { get; set; }

		/// <summary>キャリブレート結果を保存するワーキングディレクトリ</summary>
		public string WorkingDirectory { get; set; }

		public string LightSourceName { get; set; }

		/// <summary>測定する最小輝度(0～100【％】)</summary>
		public int MinIntensity_percent { get; set; }
		/// <summary>測定する最大輝度(0～100【％】)</summary>
		public int MaxIntensity_percent { get; set; }
		/// <summary>輝度のステップ(0～100【％】)</summary>
		public int PowerStep_percent { get; set; }
		/// <summary>標準偏差の係数</summary>
		public double CoefficientForStdDev { get; set; }
		/// <summary>１点測定ごとのパワーの平均を取る際の回数</summary>
		public int AverageCount { get; set; }
		/// <summary>キャリブレートでめざしているパワー（ICMでいうところの「最大光量」）</summary>
		public double MaxTargetPower_mw { get; set; }
		/// <summary>直線近似性の評価において、理想直線からの残差がこの値【％】以下なら合格とする</summary>
		public double LinearityPermissionLevel_percent { get; set; }

		/// <summary>
		/// Set by the linearity check and stays false when the third pass ends without every
		/// residual within LinearityPermissionLevel_percent, even though the run still reports
		/// success.
		/// </summary>
		public bool IsOKLinearity { get; set; }

		/// <summary>直線近似性試験結果</summary>
		public List<ResultData> LinearityResults;
		/// <summary>直線近似性試験結果 残差の最大値</summary>
		public double MaxLinearity_percent
		{
			get
			{
				// Null until a linearity pass has run, which gives NaN; otherwise the worst
				// residual, which decides IsOKLinearity.
				if (LinearityResults != null)
					return LinearityResults.Max(lr => lr.Residual_percent);
				return double.NaN;
			}
		}

		/// <summary>測定するべき最大のパワー（【mW】）</summary>
		public double MaxPower_mw { get; set; }
		/// <summary>測定するべき最小のパワー（【mW】）</summary>
		public double MinPower_mw { get; set; }
		/// <summary>測定できた最大のパワー</summary>
		public double SignalHi_mw { get; set; }
		/// <summary>レーザに設定するスレッショルド最低値（DAC値）</summary>
		public int ThreshLo { get; set; }
		/// <summary>レーザに設定するスレッショルド最高値（DAC値）</summary>
		public int ThreshHi { get; set; }
		/// <summary>印加できるスレッショルド最低値</summary>
		public int MinThresh { get { return 0; } }
		/// <summary>印加できるスレッショルド最高値</summary>
		public int MaxThresh { get { return (0x0FFF); } }	// 4095, 0xfff
     		
		/// <summary>スレッショルド最低値」に相当する【mv】</summary>
		private int ThreshLo_mv { get; set; }
		/// <summary>スレッショルド最高値」に相当する【mv】</summary>
		private int ThreshHi_mv { get; set; }

		/// <summary>測定の待ち時間</summary>
		public int WaitTimeAfterChangingIntensity_ms { get; set; }

		/// <summary>パワー測定結果リストの一時的なバッファ</summary>
		private List<ResultOfMeasuringLaserPower> ResultBuffer { get; set; }

		/// <summary>
		/// Checked before each power sample in MonitorLaserPower; a default token never requests
		/// cancellation.
		/// </summary>
		public System.Threading.CancellationToken CancelToken { get; set; }

		#endregion

		#region public method
		public LaserPowerCalibrator()
		{
			LightSourceName					= string.Empty;
			AverageCount					= 20;
			PowerStep_percent				= 1;
			MaxIntensity_percent			= 100;
			MinIntensity_percent			= 0;
			ThreshHi						= MaxThresh;
			ThreshLo						= MinThresh;
			MinPower_mw						= 0.1d;
			MaxPower_mw						= 5.0d;
			MaxTargetPower_mw				= 0.5d;
			WaitTimeAfterChangingIntensity_ms = 10;
			CoefficientForStdDev			= 3d;
			LinearityPermissionLevel_percent= 3d;
			IsOKLinearity					= false;
		}

		/// <summary>
		/// One row of the linearity check: the set intensity, the power the fitted line predicts
		/// for it, the measured power, and their gap as a percentage of MaxTargetPower_mw.
		/// </summary>
		public class ResultData
		{
			public ResultData()
			{
			}
			/// <summary>測定した（設定した）輝度値（0～100【％】）</summary>
			public double Intensity_percent;

			/// <summary>近似直線により予言されるパワー値（単位【mW】）</summary>
			public double IdealStraightLine_mw;

			/// <summary>実測で得たパワー数値</summary>
			public double LinearOutputValue_mw;

			/// <summary>理想直線と実測値の差（目標パワーに対する割合、単位は【％】）</summary>
			public double Residual_percent;


			public void Judge(double thresh_percent)
			{
				// The limit is inclusive, so a residual equal to thresh_percent is OK; Judgement
				// stays "-" until Judge runs.
				if (Residual_percent <= thresh_percent)
				{
					Judgement = "OK";
				}
				else
				{
					Judgement = "NG";
				}
			}
			public string Judgement = "-";
		}


		/// <summary>
		/// レーザのパワーキャリブレートを実行する
		/// </summary>
		public bool CalibrateLaserPowerAutomatically(ref string message)
		{
			// Starts as alarmed and unstable, so calibration is refused unless Check reports
			// otherwise.
			bool isAlarm = true;
			bool isStable = false;
			this.DeviceBeam.Check(this.LightSourceIndex, ref isAlarm, ref isStable);
			if (isAlarm)
			{
				var result = string.Format(LocalizeResource.Properties.Resources.EXEC_LaserPowerCalibrator_LaserAlarm,
					this.LightSourceIndex);
				message = result;
				return false;
			}
			if (isStable == false)
			{
				var result = string.Format(LocalizeResource.Properties.Resources.EXEC_LaserPowerCalibrator_LaserUnstable,
					this.LightSourceIndex);
				message = result;
				return false;
			}

			bool isSucceeded = false;

			// 【安全のため（最大出力などが自由になりすぎないようにするため）入力時にあぷ自身へのバックアップを行っておく：DAC値】

			this.SendCommandOfGettingThresh();

			// Device thresholds read just above are kept so the finally block can send them back
			// if calibration fails or throws.
			var origin_thresh_hi = this.ThreshHi;
			var origin_thresh_lo = this.ThreshLo;

			try
			{
				// Full range first, so the initial sweep and fit cover the whole DAC range.
				this.ThreshHi = MaxThresh;
				this.ThreshLo = MinThresh;
				this.SendCommandOfSettingThresh();

				// Five progress steps: one sweep on the first pass and two on each later pass (1 +
				// 2 + 2); an early success jumps straight to 5 of 5.
				int cycle = 5;
				int counter = 0;

				const float minRate = (float)0.1;
				const float maxRate = (float)1.0;
				float minIntensityRate_percent = minRate * 100;
				float maxIntensityRate_percent = maxRate * 100;
				// Up to three passes: the first sweeps 0..100% to find the power range; each later
				// pass re-sweeps 10..100% with the previous thresholds, refits, sets new
				// thresholds, sweeps again and checks linearity.
				for (int i = 0; i < 3; i++)
				{
					#region  ①最初に出力を計測する　＋　抽出した下限、上限輝度でもう一度。
					// 最大出力を計測する

					if (i == 0)
					{
						this.MinIntensity_percent = 0;
						this.MaxIntensity_percent = 100;
					}
					else
					{
						this.MinIntensity_percent = Convert.ToInt32(minIntensityRate_percent);
						this.MaxIntensity_percent = Convert.ToInt32(maxIntensityRate_percent);
					}

					this.MonitorLaserPower();
					var ret = ResultBuffer;

					ProgressChanged(++counter, cycle);
					var signalLo_mw = ret.Min(result => result.Mean_mw);
					this.SignalHi_mw = ret.Max(result => result.Mean_mw);

					// Only the middle half of the power range is fitted, leaving out the low and
					// saturated ends: signalLo 0.2 and SignalHi 4.2 mW give temp 2.0 and a band of
					// 1.2..3.2 mW.
					var temp = (SignalHi_mw - signalLo_mw) / 2;

					var SignalHi_half = temp * 0.5 + signalLo_mw;
					var SignalHi_three = temp * 1.5 + signalLo_mw;
					var currVector = SolveFittingToALine(SignalHi_half, SignalHi_three, ret);


					// Line coefficients for DAC = a + b * power.
					var a = currVector[0];
					var b = currVector[1];

					// Clamped to 0..4095, so a power outside the fitted range saturates at a DAC
					// end.
					Func<double, double> getDACValue = new Func<double, double>(power =>
					{
						var dacVal = (a + b * power);
						var DACValueMin = MinThresh;
						var DACValueMax = MaxThresh;

						if (dacVal < DACValueMin)
						{
							dacVal = DACValueMin;
						}
						else if (dacVal > DACValueMax)
						{
							dacVal = DACValueMax;
						}
						return dacVal;
					});

					// Unclamped inverse of the fitted line; b of zero gives an infinite or NaN
					// result.
					Func<double, double> getPower = new Func<double, double>(dacVal =>
					{
						// DACVal = a + b * Power
						// 求めたいのは　Power = (DACVal - a) / b;
						return (dacVal - a) / b;
					});
					#endregion ①最初に出力を計測する　＋　抽出した下限、上限輝度でもう一度。

					// Only checked on the full-range pass: if even 100% intensity cannot reach the
					// target, calibration stops and the finally block restores the old thresholds.
					if (MaxTargetPower_mw > SignalHi_mw && i == 0)
					{
						message = LocalizeResource.Properties.Resources.EXEC_LaserPowerCalibrator_MaxPower;
						isSucceeded = false;
						break;
					}

					#region  ②抽出した下限、上限輝度でもう一度計測する

					// 最小輝度の値を抽出する（最大出力の１０％とする）
					var outputMin_mw = (MaxTargetPower_mw * minRate);
					// These DAC values become the endpoints that 10% and 100% intensity must map
					// to.
					var dacAtMinPower = getDACValue(outputMin_mw);
					var dacAtMaxPower = getDACValue(MaxTargetPower_mw);

					// This solves x*Hi + (1-x)*Lo = y for x = 0.1 and 1.0, so 10% intensity gives
					// 10% of the target power and 100% gives the target. For example, dacAtMinPower 500
					// and dacAtMaxPower 3000 give Hi 3000 and Lo (500 - 300) / 0.9 ≈ 222.
					var thresh = SolveThresh(minRate, maxRate, dacAtMinPower, dacAtMaxPower);
						// Convert.ToInt32 rounds to nearest with halves to even, so 221.5 becomes
						// 222.
						this.ThreshHi = Convert.ToInt32(thresh[0]);
						this.ThreshLo = Convert.ToInt32(thresh[1]);
					// Must reach the device before the next sweep, because CalcDacValue records
					// each point's DAC value from these thresholds.
					this.SendCommandOfSettingThresh();

					if (i > 0)
					{
						this.MinIntensity_percent = Convert.ToInt32(minIntensityRate_percent);
						this.MaxIntensity_percent = Convert.ToInt32(maxIntensityRate_percent);

						// This sweep uses the new thresholds and is compared against the line
						// fitted before they were set.
						this.MonitorLaserPower();
						ProgressChanged(++counter, cycle);
						var array = ResultBuffer
							.Where(r => minIntensityRate_percent <= r.SettingIntensity_percent && r.SettingIntensity_percent <= maxIntensityRate_percent);

						LinearityResults = new List<ResultData>();

						foreach (var resultData in array)
						{
							// With ThreshLo 222 and ThreshHi 3000, 10% maps to DAC 500; the fitted
							// line turns that back into a predicted power, and the residual is the
							// measured power's distance from it, relative to MaxTargetPower_mw.
							var buf = this.CalcDacValue(resultData.SettingIntensity_percent);
							var middle = getPower.Invoke(buf);
							var residual = Math.Abs((resultData.Mean_mw - middle) / MaxTargetPower_mw);

							ResultData data = new ResultData()
							{
								Intensity_percent = resultData.SettingIntensity_percent,
								IdealStraightLine_mw = middle,
								LinearOutputValue_mw = resultData.Mean_mw,
								Residual_percent = residual * 100,
							};
							data.Judge(this.LinearityPermissionLevel_percent);
							LinearityResults.Add(data);

						}

						this.IsOKLinearity = this.MaxLinearity_percent <= LinearityPermissionLevel_percent;
						if (this.IsOKLinearity)
						{
							isSucceeded = true;
							break;
						}
						else if (i == 2)
						{
							// After the third pass, the new thresholds are kept and success is
							// returned even though linearity failed; IsOKLinearity and the NG rows
							// record the outcome.
							isSucceeded = true;
						}
					}

					#endregion ②抽出した下限、上限輝度でもう一度計測する
				}

				if (isSucceeded)
				{
					ProgressChanged(cycle, cycle);
				}
			}
			finally
			{
				// Also runs when a sweep throws, including cancellation from MonitorLaserPower;
				// the original thresholds are then sent back.
				if (isSucceeded)
				{
					this.SaveMemory();
				}
				else
				{
					this.ThreshHi = origin_thresh_hi;
					this.ThreshLo = origin_thresh_lo;
					this.SendCommandOfSettingThresh();
				}
			}
			return isSucceeded;
		}

		/// <summary>
		/// Called with (current step, total steps); the no-op default lets callers skip a null
		/// check.
		/// </summary>
		public System.Action<int, int> ProgressChanged = (a, b) => { return; };



		/// <summary>キャリブレート結果を保存するサブディレクトリ</summary>
		public const string SubWorkingDirectoryName = "LaserPowerCalibration Cache";



		#region 公開メソッド
		/// <summary>
		/// Writes LinearityResults into a fixed subfolder of WorkingDirectory, overwriting a file
		/// of the same name.
		/// </summary>
		public void WriteResultAsCSVFile(string fileName)
		{
			var calibrateResults = LinearityResults;


				Action<string> checkDir = new Action<string>(path =>
				{
					if (Directory.Exists(path) == false)
					{
						Directory.CreateDirectory(path);
					}
				});

			var dir = System.IO.Path.Combine(WorkingDirectory, SubWorkingDirectoryName);
			checkDir(dir);

			// Slashes are replaced so the name cannot point into a subfolder.
			var fname = fileName.Replace("/", "_");
			using (StreamWriter sw = new StreamWriter(System.IO.Path.Combine(dir, fname), false, Encoding.GetEncoding(@"UTF-8")))
			{
				// ヘッダー
				string header = "Intensity_percent,IdealStraightLine_mw,LinearOutputValue_mw,Residual_percent,Judgement";
				sw.WriteLine(header);

				foreach (var result in calibrateResults)
				{

					string line = "";

					line = result.Intensity_percent.ToString() + "," +
							result.IdealStraightLine_mw.ToString() + "," +
							result.LinearOutputValue_mw.ToString() + "," +
								result.Residual_percent.ToString() + "," +
								result.Judgement;
					sw.WriteLine(line);
				}

				sw.Close();

			}
		}
		#endregion

		#region 非公開メソッド

		/// <summary>
		/// Least-squares QR fit of DAC value against mean power over points whose power lies
		/// inclusively between the two bounds; returns [a, b]. With fewer than two distinct powers
		/// in the band, the line is not determined.
		/// </summary>
		private static Vector<double> SolveFittingToALine(double signalLo_mw, double signalHi_mw, List<ResultOfMeasuringLaserPower> allRangeResultBuf)
		{
			var results = allRangeResultBuf
				.Where(r => (signalLo_mw <= r.Mean_mw) && (r.Mean_mw <= signalHi_mw));

			var y = results.Select(r => new { Power_mw = Convert.ToDouble(r.Mean_mw), DACVal = Convert.ToDouble(r.DACSettingValue) });
			var x1 = y.Select(r => new List<double>() { 1.0d, r.Power_mw, });
			var max = x1.Count();
			var x = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfRows(max, 2, x1);

			DenseVector dy = new DenseVector(y.Select(r => r.DACVal).ToArray());
			var solution = x.QR().Solve(dy);
			return solution;
		}

		/// <summary>
		/// 設定された輝度範囲でレーザパワーを測定し、結果をバッファに保存する
		/// </summary>
		public void MonitorLaserPower()
		{
			// A fresh buffer on every call, so ResultBuffer holds only the latest sweep.
			ResultBuffer = new ResultList();

			if (MaxIntensity_percent > 0)
			{
				this.DeviceBeam.SetSH(LightSourceIndex, 1);
			}
			else
			{
				this.DeviceBeam.SetSH(LightSourceIndex, 0);
			}

			// Min to Max inclusive, so 10..100 by 1 gives 91 points; PowerStep_percent must be
			// positive for the loop to end.
			for (int setInvensity = MinIntensity_percent; setInvensity <= MaxIntensity_percent; setInvensity += PowerStep_percent)
			{
				this.DeviceBeam.SetIntensity(LightSourceIndex, setInvensity);

				System.Threading.Thread.Sleep(this.WaitTimeAfterChangingIntensity_ms);
				List<double> buffer = new List<double>();
				bool isCanceled = false;

				// Each point averages AverageCount readings; cancellation is checked before each
				// reading and drops the partial point.
				for (int count = 0; count < AverageCount; count++)
				{
					if (this.CancelToken != null)
					{
						if (CancelToken.IsCancellationRequested)
						{
							isCanceled = true;
							break;
						}
					}
					double result = this.DeviceLaserPowerMonitor.GetPower(LightSourceIndex);
					buffer.Add(result);
				}

				if (isCanceled)
				{
					break;
				}

				var array = buffer.ToArray();
				double std = Statistics.StandardDeviation(array);
				double mean = Statistics.Mean(array);

				// The DAC value comes from the current ThreshLo/ThreshHi, and the mean is narrowed
				// to float.
				ResultOfMeasuringLaserPower result_one = new ResultOfMeasuringLaserPower()
				{
					DACSettingValue = this.CalcDacValue(setInvensity),
					SettingIntensity_percent = setInvensity,
					Mean_mw = (float)mean,
					StandardDeviation_mw = std,
				};

				ResultBuffer.Add(result_one);
			}

			// 【必ず実施してください】
			this.DeviceBeam.SetIntensity(LightSourceIndex, 0);
			this.DeviceBeam.SetSH(LightSourceIndex, 0);

			// Cancellation is raised only after intensity is back at 0, so the
			// OperationCanceledException reaches the caller with the beam reset.
			if (this.CancelToken != null)
			{
				if (CancelToken.IsCancellationRequested)
				{
					CancelToken.ThrowIfCancellationRequested();
				}
			}

		}



		private static double[] SolveThresh(double x1, double x2, double y1, double y2)
		{
			// Solves [x1, 1-x1; x2, 1-x2] * [Hi, Lo] = [y1, y2] and returns {Hi, Lo}; equal x1 and
			// x2 make the system singular.
			var @param = MatrixDecompositionProgram.MatrixCreate(2, 2);

			param[0][0] = x1;
			param[0][1] = 1.0 - x1;
			param[1][0] = x2;
			param[1][1] = 1.0 - x2;

			double[] result = new double[] { y1, y2, };

			var retval = MatrixDecompositionProgram.SystemSolve(@param, result);

			return retval;
		}

		public int CalcDacValue(float data_percent)
		{
			// Maps 0..100% linearly onto ThreshLo..ThreshHi in float arithmetic: Lo 222, Hi 3000
			// and 10% give 277.8 + 222 = 499.8, rounded to 500.
			return Convert.ToInt32((data_percent * (ThreshHi - ThreshLo)) / 100 + ThreshLo);
		}
		public double GetLinearValue(float data_percent)
		{
			return (data_percent * (ThreshHi_mv - ThreshLo_mv)) / 100 + ThreshLo_mv;
		}

		public void SendCommandOfSettingThresh()
		{
			this.DeviceUtility.SetLaserThreshL(LightSourceIndex, this.ThreshLo);
			this.DeviceUtility.SetLaserThreshH(LightSourceIndex, this.ThreshHi);
		}

		public void SendCommandOfGettingThresh()
		{
			// Overwrites ThreshLo/ThreshHi with the device's values; calibration calls this before
			// backing them up.
			ThreshLo = this.DeviceUtility.GetLaserThreshL(LightSourceIndex);
			ThreshHi = this.DeviceUtility.GetLaserThreshH(LightSourceIndex);
		}

		#endregion



		#region Delig

		public Action SaveMemoryDelig { get; set; }
		public void SaveMemory()
		{
			// Reached only after a successful calibration and does nothing when no delegate is
			// set.
			if (SaveMemoryDelig != null)
			{
				SaveMemoryDelig.Invoke();
			}
		}
		#endregion
		#endregion
	}
}
