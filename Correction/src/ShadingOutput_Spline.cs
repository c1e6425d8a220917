/*
 * Holds the settings and results of a spline-based shading calculation as one mutable object. It
 * stores start and end times, the calculation parameter, work-folder options, and each stage's
 * spline step, start mask size and filter values. It also keeps the bead and AND masks with their
 * area counts, the model, result and residual images, and the shading figures before and after
 * correction. Every property reads and writes its field directly with no checks, except Error,
 * whose setter appends each message on a new line. Unset numbers stay 0, unset references stay
 * null, and ObjectFillingRate starts at 1.0.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Correction
{
	/// <summary>
	/// Spline法シェーディング演算結果格納クラス
	/// </summary>
	public class ShadingOutput_Spline
	{
		// 演算開始時間
		private DateTime analysisBeginTime;
		// 演算終了時間
		private DateTime analysisEndTime;
		// 演算パラメータ
		private ShadingCalcParameter_Spline parameter = null;
		// 作業フォルダ
		private string workFolder;
		// 演算終了後に作業フォルダを削除するか
		private bool removeWorkFolder;
		// 対象となる画像の面積[pixel]
		private decimal objectArea_pix;
		// 対象となる画像の占有率
		private double objectFillingRate = 1.0;
		// spline step(Stage0)
		private int splineStepX_Stage0;
		/// <summary>
		/// X and Y are kept as separate values for each stage; nothing here requires them to be
		/// equal or positive, and each stays 0 until a caller sets it.
		/// </summary>
		private int splineStepY_Stage0;
		// マスクサイズ(Stage0)
		private int startMaskSizeX_Stage0;
		/// <summary>
		/// The start mask sizes, like the spline steps, are plain ints that stay 0 when never
		/// assigned.
		/// </summary>
		private int startMaskSizeY_Stage0;
		// ガウスフィルタシグマ(Stage0)
		private double gaussianSigma_Stage0;
		// spline step(Stage1)
		private int splineStepX_Stage1;
		private int splineStepY_Stage1;
		// マスクサイズ(Stage1)
		private int startMaskSizeX_Stage1;
		private int startMaskSizeY_Stage1;
		// spline step(Stage2)
		private int splineStepX_Stage2;
		/// <summary>
		/// Stages 1 and 2 carry only a step and a mask size; a Gaussian sigma exists only for
		/// Stage0 and Stage3.
		/// </summary>
		private int splineStepY_Stage2;
		// マスクサイズ(Stage2)
		private int startMaskSizeX_Stage2;
		private int startMaskSizeY_Stage2;
		// spline step(Stage3)
		private int splineStepX_Stage3;
		private int splineStepY_Stage3;
		// マスクサイズ(Stage3)
		private int startMaskSizeX_Stage3;
		/// <summary>
		/// The Y spline normalization flag and its value below belong to Stage3 alone, and the
		/// value is kept even when the flag is false.
		/// </summary>
		private int startMaskSizeY_Stage3;
		// ガウスフィルタシグマ(Stage3)
		private double gaussianSigma_Stage3;
		// Y軸方向Spline化正規化（Stage3）
		private bool isYSplineNormalize_Stage3;
		// Y軸方向Spline化正規化時の設定値（Stage3）
		private int ySplineNormalizeValue_Stage3;
		// Beads抽出マスク
		private bool[,] beadsMask;
		// AND演算マスク
		private bool[,] andMask;
		// Beadsエリア抽出数
		private int beadsAreaCount;
		// Valid抽出数
		private int validAreaCount;
		// モデル画像
		private ImageData modelImage;
		// 演算結果格納用
		private ImageData resultImage;
		// モデル画像と演算結果の差分算出画像
		private ImageData residualImage;
		// モザイク接続後のモデル画像と演算結果の差分算出画像
		private ImageData mosaicResidualImage;
		// シェーディング中心座標（X軸）
		private double shadingCenterX;
		// シェーディング中心座標（Y軸）
		private double shadingCenterY;
		// シェーディングの中心とイメージ中心との差分（X軸）
		private double shading_ImageCenterDifX;
		// シェーディングの中心とイメージ中心との差分（Y軸）
		private double shading_ImageCenterDifY;
		// RMS
		private double rms;
		// シェーディング
		private double shading;
		// シェーディングSC
		private double shadingSC;
		// シェーディング最小（カメラスペックでのRAW値）
		private double shadingMin;
		// 補正後シェーディング
		private double correctedShading;
		// 補正後シェーディングSC
		private double correctedShadingSC;
		// 補正後シェーディング最小（カメラスペックでのRAW値）
		private double correctedShadingMin;
		// 補正後画像の演算でのシェーディング
		private double correctedImageCalcShading;
		// 補正後画像の演算でのシェーディング平均輝度
		private double correctedImageShadingAveIntensity;
		// 補正後画像の演算でのシェーディング標準偏差
		private double correctedImageShadingSD;
		// エラー
		private string error;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ShadingOutput_Spline()
		{
			// Error is null before this line; the setter's null check skips the separator and null
			// + "" yields "", so a new object reports an empty string rather than null.
			this.Error = "";
		}

		/// <summary>
		/// 演算開始時間のアクセサ
		/// </summary>
		public DateTime AnalysisBeginTime
		{
			get { return this.analysisBeginTime; }
			set { this.analysisBeginTime = value; }
		}

		/// <summary>
		/// 演算終了時間のアクセサ
		/// </summary>
		public DateTime AnalysisEndTime
		{
			// Begin and end times are independent values; nothing here orders them or computes a
			// duration.
			get { return this.analysisEndTime; }
			set { this.analysisEndTime = value; }
		}

		/// <summary>
		/// 演算パラメータのアクセサ
		/// </summary>
		public ShadingCalcParameter_Spline Parameter
		{
			// Stays null until assigned, so code reading a newly built object must allow for a
			// missing parameter.
			get { return this.parameter; }
			set { this.parameter = value; }
		}

		/// <summary>
		/// 作業フォルダのアクセサ
		/// </summary>
		public string WorkFolder
		{
			get { return this.workFolder; }
			set { this.workFolder = value; }
		}

		/// <summary>
		/// 作業フォルダ削除のアクセサ
		/// </summary>
		public bool RemoveWorkFolder
		{
			// Only records the choice; this class deletes nothing itself.
			get { return this.removeWorkFolder; }
			set { this.removeWorkFolder = value; }
		}

		/// <summary>
		/// 対象となる画像の面積のアクセサ
		/// </summary>
		public decimal ObjectArea_pix
		{
			// The area is a decimal while the filling rate is a double, so combining them needs an
			// explicit conversion.
			get { return this.objectArea_pix; }
			set { this.objectArea_pix = value; }
		}

		/// <summary>
		/// 対象となる画像の占有率のアクセサ
		/// </summary>
		public double ObjectFillingRate
		{
			// Returns 1.0 when never set, unlike the other numeric results, which start at 0.
			get { return this.objectFillingRate; }
			set { this.objectFillingRate = value; }
		}

		/// <summary>
		/// Spline Step(X-方向)[Stage0]のアクセサ
		/// </summary>
		public int SplineStepX_Stage0
		{
			get { return this.splineStepX_Stage0; }
			set { this.splineStepX_Stage0 = value; }
		}

        /// <summary>
        /// Spline Step(Y-方向)[Stage0]のアクセサ
        /// </summary>
        public int SplineStepY_Stage0
		{
			get { return this.splineStepY_Stage0; }
			set { this.splineStepY_Stage0 = value; }
		}

		/// <summary>
		/// Start Mask Size(X-方向)[Stage0]のアクセサ
		/// </summary>
		public int StartMaskSizeX_Stage0
		{
			get { return this.startMaskSizeX_Stage0; }
			set { this.startMaskSizeX_Stage0 = value; }
		}

		/// <summary>
		/// Start Mask Size(Y-方向)[Stage0]のアクセサ
		/// </summary>
		public int StartMaskSizeY_Stage0
		{
			get { return this.startMaskSizeY_Stage0; }
			set { this.startMaskSizeY_Stage0 = value; }
		}

		/// <summary>
		/// ガウスフィルタシグマ値（Stage0)のアクセサ
		/// </summary>
		public double GaussianSigma_Stage0
		{
			get { return this.gaussianSigma_Stage0; }
			set { this.gaussianSigma_Stage0 = value; }
		}

		/// <summary>
		/// Spline Step(X-方向)[Stage1]のアクセサ
		/// </summary>
		public int SplineStepX_Stage1
		{
			get { return this.splineStepX_Stage1; }
			set { this.splineStepX_Stage1 = value; }
		}

		/// <summary>
		/// Spline Step(Y-方向)[Stage1]のアクセサ
		/// </summary>
		public int SplineStepY_Stage1
		{
			get { return this.splineStepY_Stage1; }
			set { this.splineStepY_Stage1 = value; }
		}

		/// <summary>
		/// Start Mask Size(X-方向)[Stage1]のアクセサ
		/// </summary>
		public int StartMaskSizeX_Stage1
		{
			get { return this.startMaskSizeX_Stage1; }
			set { this.startMaskSizeX_Stage1 = value; }
		}

		/// <summary>
		/// Start Mask Size(Y-方向)[Stage1]のアクセサ
		/// </summary>
		public int StartMaskSizeY_Stage1
		{
			get { return this.startMaskSizeY_Stage1; }
			set { this.startMaskSizeY_Stage1 = value; }
		}

		/// <summary>
		/// Spline Step(X-方向)[Stage2]のアクセサ
		/// </summary>
		public int SplineStepX_Stage2
		{
			get { return this.splineStepX_Stage2; }
			set { this.splineStepX_Stage2 = value; }
		}

		/// <summary>
		/// Spline Step(Y-方向)[Stage2]のアクセサ
		/// </summary>
		public int SplineStepY_Stage2
		{
			get { return this.splineStepY_Stage2; }
			set { this.splineStepY_Stage2 = value; }
		}

		/// <summary>
		/// Start Mask Size(X-方向)[Stage2]のアクセサ
		/// </summary>
		public int StartMaskSizeX_Stage2
		{
			get { return this.startMaskSizeX_Stage2; }
			set { this.startMaskSizeX_Stage2 = value; }
		}

		/// <summary>
		/// Start Mask Size(Y-方向)[Stage2]のアクセサ
		/// </summary>
		public int StartMaskSizeY_Stage2
		{
			get { return this.startMaskSizeY_Stage2; }
			set { this.startMaskSizeY_Stage2 = value; }
		}

		/// <summary>
		/// Spline Step(X-方向)[Stage3]のアクセサ
		/// </summary>
		public int SplineStepX_Stage3
		{
			get { return this.splineStepX_Stage3; }
			set { this.splineStepX_Stage3 = value; }
		}

		/// <summary>
		/// Spline Step(Y-方向)[Stage3]のアクセサ
		/// </summary>
		public int SplineStepY_Stage3
		{
			get { return this.splineStepY_Stage3; }
			set { this.splineStepY_Stage3 = value; }
		}

		/// <summary>
		/// Start Mask Size(X-方向)[Stage3]のアクセサ
		/// </summary>
		public int StartMaskSizeX_Stage3
		{
			get { return this.startMaskSizeX_Stage3; }
			set { this.startMaskSizeX_Stage3 = value; }
		}

		/// <summary>
		/// Start Mask Size(Y-方向)[Stage3]のアクセサ
		/// </summary>
		public int StartMaskSizeY_Stage3
		{
			get { return this.startMaskSizeY_Stage3; }
			set { this.startMaskSizeY_Stage3 = value; }
		}

		/// <summary>
		/// ガウスフィルタシグマ値（Stage3)のアクセサ
		/// </summary>
		public double GaussianSigma_Stage3
		{
			get { return this.gaussianSigma_Stage3; }
			set { this.gaussianSigma_Stage3 = value; }
		}

		/// <summary>
		/// Y-スプライン正規化状態のアクセサ(Stage3)
		/// </summary>
		public bool IsYSplineNormalize_Stage3
		{
			get { return this.isYSplineNormalize_Stage3; }
			set { this.isYSplineNormalize_Stage3 = value; }
		}

		/// <summary>
		/// Y-スプライン正規化状態時の値のアクセサ(Stage3)
		/// </summary>
		public int YSplineNormalizeValue_Stage3
		{
			get { return this.ySplineNormalizeValue_Stage3; }
			set { this.ySplineNormalizeValue_Stage3 = value; }
		}

		/// <summary>
		/// 照明範囲を示すマスクのアクセサ
		/// </summary>
		public bool[,] BeadsMask
		{
			// The getter returns the stored array itself, so a caller that changes an element
			// changes the mask held here; the same holds for AndMask.
			get { return this.beadsMask; }
			set { this.beadsMask = value; }
		}

		/// <summary>
		/// ANDマスクのアクセサ
		/// </summary>
		public bool[,] AndMask
		{
			get { return this.andMask; }
			set { this.andMask = value; }
		}

		/// <summary>
		/// 照明領域総数のアクセサ
		/// </summary>
		public int BeadsAreaCount
		{
			// The counts are stored as given and are not derived from the masks, so they match the
			// masks only if the caller sets both.
			get { return this.beadsAreaCount; }
			set { this.beadsAreaCount = value; }
		}

		/// <summary>
		/// 有効領域総数のアクセサ
		/// </summary>
		public int ValidAreaCount
		{
			get { return this.validAreaCount; }
			set { this.validAreaCount = value; }
		}

		/// <summary>
		/// モデル画像のアクセサ
		/// </summary>
		public ImageData ModelImage
		{
			// The image properties keep the ImageData reference passed in; null is allowed and is
			// the starting value.
			get { return this.modelImage; }
			set { this.modelImage = value; }
		}

		/// <summary>
		/// 演算結果画像のアクセサ
		/// </summary>
		public ImageData ResultImage
		{
			get { return this.resultImage; }
			set { this.resultImage = value; }
		}

		/// <summary>
		/// モデル画像と演算結果画像の差分画像のアクセサ
		/// </summary>
		public ImageData ResidualImage
		{
			get { return this.residualImage; }
			set { this.residualImage = value; }
		}

		/// <summary>
		/// モザイク接合後のモデル画像と演算結果画像の差分画像のアクセサ
		/// </summary>
		public ImageData MosaicResidualImage
		{
			get { return this.mosaicResidualImage; }
			set { this.mosaicResidualImage = value; }
		}

		/// <summary>
		/// シェーディング中心座標（X軸）のアクセサ
		/// </summary>
		public double ShadingCenterX
		{
			// The shading center and its offset from the image center are stored separately, and
			// setting one does not update the other.
			get { return this.shadingCenterX; }
			set { this.shadingCenterX = value; }
		}

		/// <summary>
		/// シェーディング中心座標（Y軸）のアクセサ
		/// </summary>
		public double ShadingCenterY
		{
			get { return this.shadingCenterY; }
			set { this.shadingCenterY = value; }
		}

		/// <summary>
		/// シェーディングの中心とイメージ中心との誤差（X軸）のアクセサ
		/// </summary>
		public double Shading_ImageCenterDifX
		{
			get { return this.shading_ImageCenterDifX; }
			set { this.shading_ImageCenterDifX = value; }
		}

		/// <summary>
		/// シェーディングの中心とイメージ中心との誤差（Y軸）のアクセサ
		/// </summary>
		public double Shading_ImageCenterDifY
		{
			get { return this.shading_ImageCenterDifY; }
			set { this.shading_ImageCenterDifY = value; }
		}

		/// <summary>
		/// RMSのアクセサ
		/// </summary>
		public double RMS
		{
			// RMS and the shading figures below are plain doubles that start at 0, so an unset
			// value reads the same as a computed 0.
			get { return this.rms; }
			set { this.rms = value; }
		}

		/// <summary>
		/// シェーディングのアクセサ
		/// </summary>
		public double Shading
		{
			get { return this.shading; }
			set { this.shading = value; }
		}

		/// <summary>
		/// シェーディングSCのアクセサ
		/// </summary>
		public double ShadingSC
		{
			get { return this.shadingSC; }
			set { this.shadingSC = value; }
		}

		/// <summary>
		/// シェーディング最小（カメラスペックでのRAW値）のアクセサ
		/// </summary>
		public double ShadingMin
		{
			get { return this.shadingMin; }
			set { this.shadingMin = value; }
		}

		/// <summary>
		/// 補正後シェーディングのアクセサ
		/// </summary>
		public double CorrectedShading
		{
			// The corrected figures mirror Shading, ShadingSC and ShadingMin and are likewise set
			// one by one, with no link between them.
			get { return this.correctedShading; }
			set { this.correctedShading = value; }
		}

		/// <summary>
		/// 補正後シェーディングSCのアクセサ
		/// </summary>
		public double CorrectedShadingSC
		{
			get { return this.correctedShadingSC; }
			set { this.correctedShadingSC = value; }
		}

		/// <summary>
		/// 補正後シェーディング最小（カメラスペックでのRAW値）のアクセサ
		/// </summary>
		public double CorrectedShadingMin
		{
			get { return this.correctedShadingMin; }
			set { this.correctedShadingMin = value; }
		}

		/// <summary>
		/// 補正後画像の演算でのシェーディングのアクセサ
		/// </summary>
		public double CorrectedImageCalcShading
		{
			get { return this.correctedImageCalcShading; }
			set { this.correctedImageCalcShading = value; }
		}

		/// <summary>
		/// 補正後画像の演算でのシェーディング平均輝度のアクセサ
		/// </summary>
		public double CorrectedImageShadingAveIntensity
		{
			get { return this.correctedImageShadingAveIntensity; }
			set { this.correctedImageShadingAveIntensity = value; }
		}

		/// <summary>
		/// 補正後画像の演算でのシェーディング標準偏差のアクセサ
		/// </summary>
		public double CorrectedImageShadingSD
		{
			get { return this.correctedImageShadingSD; }
			set { this.correctedImageShadingSD = value; }
		}

		/// <summary>
		/// エラーメッセージのアクセサ
		/// </summary>
		public string Error
		{
			// Returns every message assigned so far joined by line breaks, or an empty string if
			// none has been added since construction.
			get { return this.error; }
			// Assigning appends instead of replacing, so this property cannot clear the text;
			// assigning "" after "A" still adds a line break, giving "A" plus a newline.
			set
			{
				// Guards the first assignment, made by the constructor while the field is still
				// null.
				if (this.error != null)
				{
					// A break is added only between messages, so the text never starts with a
					// newline.
					if (this.error != "")
					{
						// Environment.NewLine is "\r\n" on Windows and "\n" elsewhere, so the
						// joined text depends on the platform.
						this.error += Environment.NewLine;
					}
				}

				// After construction the field is ""; assigning "A" gives "A", then assigning "B"
				// gives "A", a newline and "B".
				this.error += value;
			}
		}
	}
}
