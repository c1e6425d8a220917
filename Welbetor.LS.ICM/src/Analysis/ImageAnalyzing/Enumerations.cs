namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
	/// <summary>
	/// Names of the image-processing steps; members are grouped by rows with the input and output
	/// image kind noted. New names are appended at the end so the ordinal values of existing
	/// members stay the same.
	/// </summary>
	public enum DetectionMethodName
	{
		//----1st Row----//
		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// 隣接行列による平均値フィルタ処理を行います。
		/// </summary>
		MeanImage,

		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// Sobelフィルタによるエッジ検出処理を行います。
		/// </summary>
		Sobel,

		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// Laplaceフィルタによるエッジ検出処理を行います。
		/// </summary>
		Laplace,

		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// Gaussianフィルタによるエッジ検出処理を行います。
		/// </summary>
		Gaussian,

		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// 画像の膨張処理を行います。
		/// </summary>
		DilationImage,

		//----2nd Row----//
		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// 画像の収縮処理を行います。
		/// </summary>
		ErosionImage,

		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// 対象画素を含むN(N:3.5.7.9・・)×N隣接画素値の中央値を用いて、平滑化処理を行います。
		/// </summary>
		MedianImage,

		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// 2値化処理を行います。指定した2値化の下限しきい値、上限しきい値をもとに、２値化結果を出力画像に直接反映します。
		/// </summary>
		ThresholdTruncation,

		/// <summary>
		/// [入力]グレイ画像->[出力]グレイ画像
		/// 2値化処理を行います。指定した2値化の下限しきい値、上限しきい値をもとに、２値化結果を出力画像に直接反映します。
		/// はずれ値は0に置き換えられます。
		/// </summary>
		ThresholdToZero,

		/// <summary>
		/// [入力]グレイ画像->[出力]二値画像
		/// 入力画像の最小画素値から最大画素値までの値の範囲で、任意の閾値で画素を二値化します。
		/// </summary>
		Threshold,

		/// <summary>
		/// [入力]グレイ画像->[出力]二値画像
		/// 入力画像の最小画素値(0%)から最大画素値(100%)までの値の範囲で、自動的に最適な閾値を決めて画像を二値化します。
		/// </summary>
		ThresholdOtsu,

		//----3rd Row----//
		/// <summary>
		/// [入力]グレイ画像->[出力]二値画像
		/// 入力画像の各画素を閾値と比較し、二値化を行います。下限閾値は50%固定です。
		/// </summary>
		AdaptiveThreshold,

		/// <summary>
		/// [入力]グレイ画像->[出力]二値画像
		/// 大津の二値化アルゴリズムを使用して、画素の一部の範囲内の画像を二値化します。範囲外の値は0として扱われます。
		/// </summary>
		ThresholdSigma,

		/// <summary>
		/// [入力]グレイ画像->[出力]二値画像
		/// 大津の二値化アルゴリズムを使用して、画像を二値化します。
		/// </summary>
		AdaptiveSigmaThreshold,

		/// <summary>
		/// [入力]グレイ画像->[出力]二値画像
		/// 指定した閾値を加減し、入力画像を二値化します。
		/// </summary>
		DynamicThreshold,

		/// <summary>
		/// [入力]グレイ画像->[出力]二値画像
		/// 大津の二値化アルゴリズムのシグマ値を加減を行い、入力画像を動的に二値化します。
		/// </summary>
		DynamicSigmaThreshold,

		/// <summary>
		/// [入力]二値画像->[出力]二値画像 or 離散画像
		/// 二値画像から連結したそれぞれのグラフト画像を作成します。
		/// </summary>
		BinarizeRegion,

		//----4th Row----//
		/// <summary>
		/// [入力]二値画像->[出力]二値画像
		/// 円形の構造要素で二値画像に膨張処理を行います。
		/// </summary>
		DilationCircle,

		/// <summary>
		/// [入力]二値画像->[出力]二値画像
		/// 矩形の構造要素で二値画像に膨張処理を行います。
		/// </summary>
		DilationRectangle,

		/// <summary>
		/// [入力]二値画像->[出力]二値画像
		/// 円形の構造要素で二値画像に収縮処理を行います。
		/// </summary>
		ErosionCircle,

		/// <summary>
		/// [入力]二値画像->[出力]二値画像
		/// 矩形の構造要素で二値画像に収縮処理を行います。
		/// </summary>
		ErosionRectangle,

		/// <summary>
		/// [入力]二値画像->[出力]二値画像
		/// 円形の構造要素で閉合処理を行います。
		/// </summary>
		ClosingCircle,

		/// <summary>
		/// [入力]二値画像->[出力]二値画像
		/// 矩形の構造要素で閉合処理を行います。
		/// </summary>
		ClosingRectangle,

		/// <summary>
		/// [入力]二値画像->[出力]二値画像
		/// 円形の構造要素で開放処理を行います。
		/// </summary>
		OpeningCircle,

		/// <summary>
		/// [入力]二値画像->[出力]二値画像
		/// 矩形の構造要素で開放処理を行います。
		/// </summary>
		OpeningRectangle,

		/// <summary>
		/// [入力]離散画像 or 二値画像->[出力]グレイ画像
		/// 各座標から最も近い非対象領域までの距離を持つ画像（距離変換画像）を生成します。
		/// </summary>
		FindMaximumDistance,

		/// <summary>
		/// [入力]グレイ画像->[出力]二値画像
		/// 画像の最大画素値から最小画素値の間で、入力画像の対象画素(Check:チェック有-最大画素値,チェック無-最小画素値)を完全に包含するように、
		/// マスク座標を設定し、画素値00を持つ画像を出力します。
		/// </summary>
		FindMaximumImage,

		/// <summary>
		/// [入力]離散画像 or 二値画像->[出力]二値画像=>入力される画像の形状を保持するよう細線化処理を行います。
		/// </summary>
		Skeleton3D,

		/// <summary>
		/// [入力]離散画像 or 二値画像->[出力]離散画像
		/// 末端点の抽出を行います。
		/// </summary>
		EndPoints3D,

		/// <summary>
		/// [入力]離散画像 or 二値画像->[出力]離散画像
		///  分岐点、交点の抽出を行います。
		/// </summary>
		Junctions3D,

		/// <summary>
		/// [入力]離散画像 or 二値画像->[出力]離散画像
		/// 1連結の線形状を持つ連結成分の2端の抽出を行います。
		/// </summary>
		OneConnectivityPoint3D,

		/// <summary>
		/// [入力]離散画像 or 二値画像->[出力]離散画像
		/// 3つ以上の連結の線形状を持つ連結成分の抽出を行います。
		/// </summary>
		ThreeOrMoreConnectivityPoint3D,

		/// <summary>
		/// [入力]離散画像 or 二値画像->[出力]離散画像
		/// 3D細線画像の1本の細線に対し、指定長さ以下の細線を削除します。 細線化画像に対して、末端-分岐領域または両分岐領域を持つ細線以外の枝を指定した長さ以下で削除します。
		/// </summary>
		Pruning3D,

		/// <summary>
		/// From here on the steps carry no summary; region, labeling, image conversion, arithmetic
		/// and feature filter steps follow.
		/// </summary>
		DivideEachRegion,
		PointLabeling,
		EndPointLabeling,
		JuncPointLabeling,
		LineLabeling,
		DilateRegion,
		ErodeRegion,
		SubRegion,
		AndRegion,
		ExpandRegion,
		ExpandRegion3D,
		OrExpandRegion3D,
		ExpandImage3D,
		OrExpandImage3D,
		FillUp,
		ExcludeEdge,
		/// <summary>
		/// The Center, MIP and Sum variants mirror the ZTargetType choices of a single slice, a
		/// projection or a sum over Z.
		/// </summary>
		ConvertYCVImageToIImageData,
		ConvertYCVImageToIImageDataCenter,
		ConvertYCVImageToIImageDataMIP,
		ConvertYCVImageToIImageDataSum,
		ConvertCorrectedImage,
		ConvertCorrectedImageCenter,
		ConvertCorrectedImageMIP,
		ConvertCorrectedImageSum,
		CreateIImageData,
		ReleaseIImageData,
		CloneIImageData,
		ConvertIImageDataToFilteredImageFloat,
		ConvertIImageDataToFilteredImageByte,
		ConvertIImageDataToFilteredImageYRegions,
		AddImage,
		AddSImage,
		SubImage,
		SubSImage,
		MulImage,
		MulSImage,
		DivImage,
		DivSImage,
		OrImage,
		AndImage,
		XorImage,
		NotImage,
		SizeFilter,
		DiameterFilter,
		RoundnessFilter,
		MeanIntensityFilter,
		ROIFilter,

	}
	/// <summary>
	/// Names of the measured features; the Linked members aggregate over regions joined by a link
	/// step.
	/// </summary>
	public enum FeatureMethodName
	{
		Area,
		Volume,
		CentroidX,
		CentroidY,
		CentroidZ,
		CentroidWellX,
		CentroidWellY,
		MinX,
		MinY,
		MinZ,
		MaxX,
		MaxY,
		MaxZ,
		Diameter,
		Contlength,
		Lateralarea,
		Surfacearea,
		Circularity,
		Sphericity,
		SkeletonLength,
		JunctionCount,
		BranchCount,
		TotalIntensity,
		MeanIntensity,
		SdvIntensity,
		MinIntensity,
		MaxIntensity,
		Count,
		LinkedSort,
		LinkedCount,
		LinkedAverage,
		LinkedSum,
		LinkedMin,
		LinkedMax,
		LinkedSD,
		LinkedMedian,
	}
	/// <summary>
	/// Names of the steps that relate regions of one result to regions of another, as one-to-one or
	/// to-many.
	/// </summary>
	public enum LinkMethodName
	{
		CreateLinkTrees,
		Include,
		IncludeToMany,
		Neighbor,
		NeighborToMany,
	}

}
