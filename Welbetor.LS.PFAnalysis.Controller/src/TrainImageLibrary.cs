/*
 * Turns raw unmanaged image buffers into binary masks, connected-component label images, label
 * outlines and per-pixel float weight maps. Every routine takes separate byte strides per buffer
 * and casts rows to byte, ushort, int or float pointers, and most split rows across threads with
 * Partitioner ranges. Labeling pads the mask with a zero border and hands it to Labelling_Main,
 * which assigns labels in a raster scan with an equivalence table and then renumbers them
 * consecutively. CreateWeightmapFromTwoCellDistance collects each label's pixels and bounding box
 * once, then for each background pixel picks nearby labels and turns the two nearest pixel
 * distances into a weight.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Welbetor.LS.PFAnalysis.Controller
{
	public static class TrainImageLibrary
	{
		/// <summary>
		/// 対象画像を二値化します
		/// </summary>
		public static unsafe void Binarizing(IntPtr src, IntPtr dst,
			int width, int height, int srcStride, int dstStride, byte threshold = 1)
		{
			byte* src_byte = (byte*)src.ToPointer();
			byte* dst_byte = (byte*)dst.ToPointer();

			// Each row range writes only its own destination rows, so partitions need no locking;
			// pixels below the threshold are not written and keep whatever value dst already held.
			Action<int, int> act = (start, end) =>
			{
				for(int j = start; j < end; j++)
				{
					byte* s_ptr = src_byte + j * srcStride;
					byte* d_ptr = dst_byte + j * dstStride;
					for(int i = 0; i < width; i++)
					{
						if(s_ptr[i] >= threshold)
							d_ptr[i] = 255;
					}
				}
			};

			Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) => act(range.Item1, range.Item2));
		}

		/// <summary>
		/// ラベリングを実施する
		/// </summary>
		public static unsafe int Labeling(IntPtr binary, IntPtr labelImage,
			int width, int height, int bStride, int labelstride)
		{
			byte* b_byte = (byte*)binary.ToPointer();
			byte* l_byte = (byte*)labelImage.ToPointer();

			// 背景か前景のみの画像であるかをチェック
			Dictionary<int, int> countDic = new Dictionary<int, int>();
			object lockObj = new object();
			Action<int, int> act = (start, end) =>
			{
				int count = 0;
				for(int j = start; j < end; j++)
				{
					for(int i = 0; i < width; i++)
					{
						if((b_byte + j * bStride)[i] == 255)
							count++;
					}
				}

				lock(lockObj)
				{
					countDic.Add(start, count);
				}
			};

			Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) => act(range.Item1, range.Item2));
			var pixelCount = countDic.Values.Sum();
			// Foreground means exactly 255, so pixels written by Binarizing count here but any
			// other nonzero value does not.
			if(pixelCount == 0)
				return 0;               //  前景なし
			else if(pixelCount == height * width)
			{
				// 画像全て前景の場合
				Action<int, int> act1 = (start, end) =>
				{
					for(int j = start; j < end; j++)
					{
						int* label = (int*)(l_byte + j * labelstride);

						for(int i = 0; i < width; i++)
							label[i] = 1;
					}
				};
				Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) => act1(range.Item1, range.Item2));
				return 1;
			}

			// 四角形の周りに１階層追加 
			var tmpb = Marshal.AllocHGlobal((width + 2) * (height + 2));
			byte* tmpb_byte = (byte*)tmpb.ToPointer();
			int tmpb_stride = width + 2; // メモリ節約するためにバイナリデータを１バイトのみ利用
			byte* b1 = tmpb_byte;
			byte* b2 = tmpb_byte + (height + 1) * tmpb_stride;

			for(int i = 0; i < width + 2; i++)
			{
				b1[i] = 0; // 外周は背景色
				b2[i] = 0; // 外周は背景色
			}

			for(int j = 1; j < height + 1; j++)
			{
				byte* p = tmpb_byte + j * tmpb_stride;
				p[0] = 0; // 外周は背景色
				p[width + 2] = 0; // 外周は背景色
			}


			Action<int, int> act2 = (start, end) =>
			{
				for(int j = start; j < end; j++)
				{
					byte* src = b_byte + j * bStride;
					byte* dst = tmpb_byte + (j + 1) * tmpb_stride;
					for(int i = 0; i < width; i++)
						dst[i + 1] = src[i];
				}
			};

			Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) => act2(range.Item1, range.Item2));

			// 配列確保
			var tmpl = Marshal.AllocHGlobal((width + 2) * (height + 2) * 4);
			byte* tmpl_byte = (byte*)tmpl.ToPointer();
			int tmpl_stride = (width + 2) * 4;

			// 初期化
			Action<int, int> act3 = (start, end) =>
			{
				for(int j = start; j < end; j++)
				{
					int* ptr = (int*)(tmpl_byte + j * tmpl_stride);
					for(int i = 0; i < width + 2; i++)
						ptr[i] = 0;
				}
			};

			// Zeroing includes the padding rows, and the scan reads row 0 as label 0 (background)
			// for the first image row.
			Parallel.ForEach(Partitioner.Create(0, height + 2), (range, loopState) => act3(range.Item1, range.Item2));
			// ラベリング
			var labelCount = Labelling_Main(tmpb, tmpl, width + 2, height + 2, tmpb_stride, tmpl_stride);

			//一時データを元に戻す
			Action<int, int> act4 = (start, end) =>
			{
				for(int j = start; j < end; j++)
				{
					// Reading row j + 1 and column i + 1 strips the one-pixel padding added before
					// the scan.
					int* src = (int*)(tmpl_byte + (j + 1) * tmpl_stride);
					int* dst = (int*)(l_byte + j * labelstride);
					for(int i = 0; i < width; i++)
						dst[i] = src[i + 1];
				}
			};
			Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) => act4(range.Item1, range.Item2));

			// 配列の開放
			Marshal.FreeHGlobal(tmpb);
			Marshal.FreeHGlobal(tmpl);

			return labelCount;
		}

		/// <summary>
		/// Labels foreground (255) pixels with 8-connectivity in one raster scan, using leq as the
		/// label-to-representative table, leq_before as a link to the next label in the same group,
		/// and leq_tail as the last label of each group. Merging two groups rewrites every member
		/// of the larger representative's chain to the smaller one. Example: labels 1 and 2 meet,
		/// so ls = 1 and lm = 2, leq[2] becomes 1, leq_before[1] = 2 and leq_tail[1] = 2, so a
		/// later rewrite starting at 1 walks 1 then 2. Returns the number of distinct groups after
		/// renumbering.
		/// </summary>
		private static unsafe int Labelling_Main(IntPtr bainary, IntPtr labelImage,
	int width, int height, int bStride, int lstride)
		{
			int leq_size = 1024;
			var leq = new List<int>();
			var leq_before = new List<int>();
			var leq_tail = new List<int>();
			//ラベルの個数の最大値分の要素数
			for(int i = 0; i < leq_size; i++)
			{
				leq.Add(0);
				leq_before.Add(0);
				leq_tail.Add(0);
			}


			int label_max = 0; ///< 割り当てられるラベルの最大値
			int lim = 0, lin = 0; ///< マージして使われなくなったラベルの値
							  ///<   labeling[lin] : マージ前のラベル値
							  ///<   labeling[lim] : マージ後のラベル値


			byte* b_ptr = (byte*)bainary.ToPointer();
			byte* l_ptr = (byte*)labelImage.ToPointer();


			//ラスタスキャン
			for(int j = 1; j < height - 1; j++)
			{
				byte* b = b_ptr + bStride * j;
				int* l_1 = (int*)(l_ptr + lstride * (j - 1));
				int* l_2 = (int*)(l_ptr + lstride * j);
				int* l_3 = (int*)(l_ptr + lstride * (j + 1));

				for(int i = 1; i < width - 1; i++)
				{
					//前景以外は０ラベリング
					if(b[i] != 255)
					{
						l_2[i] = 0;
						continue;
					}

					//左上、上、右上、左のラベル
					int[] pl = new int[4] { leq[l_1[i - 1]],
											  leq[l_1[i]],
											  leq[l_1[i + 1]],
											  leq[l_2[i - 1]] };

					//注目画素の近傍４画素におけるラベル値を求める
					//近傍画素に前景画素が存在する場合は前景画素からラベル値を指定する
					int key_label = 0;
					int ref_cnt = 0;
					int diff_cnt = 0;
					// key_label ends at the last labelled neighbour; when neighbours disagree, lin
					// and lim keep the last differing pair found.
					for(int k = 0; k < 4; k++)
					{
						if(pl[k] > 0)
						{	  //周囲画素がラベル値もっていれば
							ref_cnt++;
							key_label = k;

							//注目画素の近傍画素に複数の前景ラベル値が存在するか
							for(int kk = 0; kk < k; kk++)
							{
								if(pl[k] != pl[kk] && pl[kk] != 0)
								{//存在する場合
									diff_cnt++;
									//前景画素をラベルリストに登録
									lin = pl[k];
									lim = pl[kk];
								}
							}
						}
					}

					//区分け
					if(ref_cnt == 0)
					{
						//新規ラベル登録
						label_max++;
						// The tables grow by doubling, so label_max stays a valid index: for
						// example, when label_max reaches 1024 the size becomes 2048 and 1024 zero
						// entries are appended to each list.
						if(label_max >= leq_size)
						{
							leq_size *= 2;
							for(int q = leq_size / 2; q < leq_size; q++)
							{
								leq.Add(0);
								leq_before.Add(0);
								leq_tail.Add(0);
							}
						}

						leq[label_max] = label_max;              //自分自身を登録
						leq_before[label_max] = -1;                        //前に接続するラベルなし
						leq_tail[label_max] = label_max;              //自分自身
						l_2[i] = label_max;                         //注目画素のラベル指定
					}
					else if(diff_cnt == 0)
					{
						l_2[i] = leq[pl[key_label]];       //ラベル参照してラベル番号指定
					}
					else
					{  //複数の近傍画素がラベル値をもっている場合

						//前景画素のラベル値書き換え
						//ラベル値の値が大きい方の値を小さい方の値に書き換える
						int ls, lm;
						// The smaller representative survives, so a group's representative is
						// always its lowest label number.
						if(leq[lin] <= leq[lim])
						{
							ls = leq[lin];
							lm = leq[lim];   //書き換えを行うラベル値を重複のないように再設定
						}
						else
						{
							ls = leq[lim];
							lm = leq[lin];
						}

						var mmm = lm;    //書き換えを行うラベル値を保持
						while(mmm != -1)
						{
							leq[mmm] = ls;// ラベルテーブルの書き換え
							mmm = leq_before[mmm]; //次に書き換えるラベル値
						}
						// The rewritten chain is appended after the surviving group's tail, and
						// the tail moves to the end of the appended chain.
						leq_before[leq_tail[ls]] = lm; //ラベルの階層構造の更新
											  //tail_list(lb_max)を更新し、ベースとなったラベルに
											  //書き換えられたラベルを接続
						leq_tail[ls] = leq_tail[lm];

						l_2[i] = leq[pl[key_label]];   //注目画素にラベル番号附番
					}
				}
			}


			//跳躍テーブル作成
			//ラベルテーブル更新
			int count = 0;
			var labels = new int[label_max + 1];
			for(int i = 1; i < label_max + 1; i++)
			{

				// Only labels that are still their own representative get new numbers, counted in
				// ascending order, so the output labels run 1..count without gaps.
				if(leq[i] == i)
				{
					//ここは最初の接点ではないときにもラベルテーブルを更新して連番となるラベルを算出
					count++;
					labels[i] = count;
				}

			}


			//最初の接点のラベル値から従うところのラベル値に書き換える
			for(int i = 1; i < label_max + 1; i++)
			{
				// Merged labels take the new number of their representative; for example, with leq
				// = [_, 1, 1, 3], labels 1 and 2 become 1, label 3 becomes 2, and the method
				// returns 2.
				if(leq[i] != i)
				{
					labels[i] = labels[leq[i]];
				}
			}

			//ラベルテーブルをもとに画像のラベルを整理


			for(int j = 0; j < height; j++)
			{
				int* l_2 = (int*)(l_ptr + lstride * j);
				for(int i = 0; i < width; i++)
				{

					// Background and padding stay 0 because only positive labels are remapped.
					if(l_2[i] > 0)
						l_2[i] = labels[l_2[i]];


				}
			}
			return count;
		}


		/// <summary>
		/// 核の外側を検出する
		/// </summary>
		public static void OuterLabeling(IntPtr labelImage, IntPtr outLabelImage,
			int width, int height, int lstride, int outlstride)
		{
			unsafe
			{
				byte* src_byte = (byte*)labelImage.ToPointer();
				byte* dst_byte = (byte*)outLabelImage.ToPointer();
				Action<int, int> act = (start, end) =>
				{
					for(int j = start; j < end; j++)
					{
						int* l_1 = (int*)(src_byte + (j - 1) * lstride);
						int* l_2 = (int*)(src_byte + j * lstride);
						int* l_3 = (int*)(src_byte + (j + 1) * lstride);
						int* d_2 = (int*)(dst_byte + j * outlstride);

						for(int i = 1; i < width - 1; i++)
						{
							int key = l_2[i];
							if(key != 0)
							{
								int left = *(l_2 + i - 1);
								int right = *(l_2 + i + 1);
								int up = l_1[i];
								int down = l_3[i];

								if(key == left && left == right && right == up && up == down)
									d_2[i] = 0;
								else
									d_2[i] = key;

							}
						}
					}
				};

				// The range starts at row 1 and ends at height - 1 because each row reads the rows
				// above and below it.
				Parallel.ForEach(Partitioner.Create(1, height - 1), (range, loopState) => act(range.Item1, range.Item2));

				int* edgeup_s = (int*)src_byte;
				int* edgedown_s = (int*)(src_byte + (height - 1) * lstride);
				int* edgeup_d = (int*)dst_byte;
				int* edgedown_d = (int*)(dst_byte + (height - 1) * outlstride);

				for(int i = 0; i < width; i++)
				{
					edgeup_d[i] = edgeup_s[i];
					edgedown_d[i] = edgedown_s[i];
				}
				for(int j = 1; j < height - 1; j++)
				{
					int* edge_s = (int*)(src_byte + j * lstride);
					int* edge_d = (int*)(dst_byte + j * outlstride);
					*edge_d = *edge_s;
					*(edge_d + width - 1) = *(edge_s + width - 1);
				}
			}
		}

		/// <summary>
		/// ラべリング情報から座標位置の辞書を作成し、返します。
		/// </summary>
		/// <param name="labelImage">入力画像</param>
		/// <param name="width">横サイズ</param>
		/// <param name="height">縦サイズ</param>
		/// <param name="lstride">ストライド</param>
		/// <param name="labelCount">ラベリング数</param>
		private static unsafe Dictionary<int, List<Tuple<int, int>>> GetLabelingPoisition(IntPtr labelImage,
			int width, int height, int lstride, int labelCount)
		{
			byte* src_byte = (byte*)labelImage.ToPointer();

			// Keys 1..labelCount are created up front, so every nonzero label in the image must
			// fall in that range or the lookup below throws.
			Dictionary<int, List<Tuple<int, int>>> retDic = new Dictionary<int, List<Tuple<int, int>>>();
			for(int i = 1; i <= labelCount; i++)
				retDic.Add(i, new List<Tuple<int, int>>());

			for(int j = 0; j < height; j++)
			{
				int* line = (int*)(src_byte + j * lstride);
				for(int i = 0; i < width; i++)
				{
					int key = line[i];
					if(key != 0)
					{
						// Positions are stored as (x, y), which GetLabelingRect and
						// GetDistanceList read back as Item1 and Item2.
						Tuple<int, int> position = new Tuple<int, int>(i, j);
						retDic[key].Add(position);
					}
				}
			}

			return retDic;
		}

		/// <summary>
		/// 核の位置情報から四角形の位置を辞書にして返します。
		/// </summary>
		private static Dictionary<int, System.Windows.Int32Rect> GetLabelingRect(Dictionary<int, List<Tuple<int, int>>> dic)
		{
			Dictionary<int, System.Windows.Int32Rect> retDic = new Dictionary<int, System.Windows.Int32Rect>();
			foreach(var keyValue in dic)
			{
				// 各ポイント群から四角を生成する
				var points = keyValue.Value;
				int xmin = int.MaxValue;
				int ymin = int.MaxValue;
				int xmax = int.MinValue;
				int ymax = int.MinValue;
				foreach(var point in points)
				{
					if(point.Item1 < xmin)
						xmin = point.Item1;
					if(point.Item2 < ymin)
						ymin = point.Item2;
					if(point.Item1 > xmax)
						xmax = point.Item1;
					if(point.Item2 > ymax)
						ymax = point.Item2;
				}
				// Bounds are inclusive, so the size adds one: pixels with x from 3 to 5 give X = 3
				// and Width = 3.
				retDic.Add(keyValue.Key, new System.Windows.Int32Rect(xmin, ymin, xmax - xmin + 1, ymax - ymin + 1));
			}

			return retDic;
		}

		/// <summary>
		/// srcImage is read as an int label image and dstImage is written as floats. Foreground
		/// pixels get weight 1 and background pixels with no candidate labels get 1.0. Otherwise
		/// the weight is 2 + w0 * exp(-(d1² + d2²) / (2σ²)), using the two smallest distances; for
		/// example d1 = 3 and d2 = 4 give exp(-0.5) ≈ 0.607 and a weight of about 8.07.
		/// </summary>
		public static unsafe void CreateWeightmapFromTwoCellDistance(IntPtr srcImage, IntPtr src2Image, IntPtr dstImage,
			int width, int height, int srcStride, int src2Stride, int dstStride, int labelCount)
		{
			double w0 = 10; double sigma = 5;

			// Pixel lists and bounding boxes are built once before the parallel loop and only read
			// inside it, so the threads share them without locking.
			var labelPoisitonDic = GetLabelingPoisition(src2Image, width, height, src2Stride, labelCount);
			var labelRectDic = GetLabelingRect(labelPoisitonDic);
			byte* src_byte = (byte*)srcImage.ToPointer();
			byte* dst_byte = (byte*)dstImage.ToPointer();
			Action<int, int> act = (start, end) =>
			{
				for(int j = start; j < end; j++)
				{
					int* src_line = (int*)(src_byte + j * srcStride);
					float* dst_line = (float*)(dst_byte + j * dstStride);
					for(int i = 0; i < width; i++)
					{
						if(src_line[i] != 0)
						{ //対象が前景なら
							dst_line[i] = 1;
							continue;
						}
						// 近傍点の抽出を行う
						var activeLabelPoisitonDic = SelectLabelPoisitonDic(i, j, labelPoisitonDic, labelRectDic);

						//各ラベルへの最短距離を算出
						var list = GetDistanceList(i, j, activeLabelPoisitonDic);
						double val = 0;
						// 二個以下なら単純に算出する
						if(list.Count == 0)
							val = 1.0;
						else if(list.Count == 1)
							val = 2 + w0 * Math.Exp(-Math.Pow(list[0], 2) / (2 * sigma * sigma));
						else
							val = 2 + w0 * Math.Exp(-(Math.Pow(list[0], 2) + Math.Pow(list[1], 2)) / (2 * sigma * sigma));

						dst_line[i] = (float)val;
					}
				}
			};
			Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) => act(range.Item1, range.Item2));
		}

		/// <summary>
		/// x、yからもっとも近距離の核の辞書を返します。
		/// </summary>
		private static Dictionary<int, List<Tuple<int, int>>> SelectLabelPoisitonDic(int x, int y,
			Dictionary<int, List<Tuple<int, int>>> labelPoisitonDic,
			Dictionary<int, System.Windows.Int32Rect> labelRectDic, int cellMaxCount = 10)
		{
			Dictionary<int, double> distanceDic = new Dictionary<int, double>();
			List<int> addKeyList = new List<int>();
			foreach(var keyValue in labelRectDic)
			{
				var rect = keyValue.Value;
				int ltx = rect.X;
				// The right and bottom edges are X + Width and Y + Height, one past the last pixel
				// of the inclusive box.
				int rbx = rect.X + rect.Width;
				int lty = rect.Y;
				int rby = rect.Y + rect.Height;

				int centerx = rect.X + rect.Width / 2;
				int centery = rect.Y + rect.Height / 2;

				// Squared distances are enough here because they are used only for ordering.
				double ltd = Math.Pow(x - ltx, 2) + Math.Pow(y - lty, 2);
				double lbd = Math.Pow(x - ltx, 2) + Math.Pow(y - rby, 2);
				double rtd = Math.Pow(x - rbx, 2) + Math.Pow(y - lty, 2);
				double rbd = Math.Pow(x - rbx, 2) + Math.Pow(y - rby, 2);
				double cd = Math.Pow(x - centerx, 2) + Math.Pow(y - centery, 2);

				double minDistance = ltd;
				if(lbd < minDistance)
					minDistance = lbd;
				if(rtd < minDistance)
					minDistance = rtd;
				if(rbd < minDistance)
					minDistance = rbd;
				if(cd < minDistance)
					minDistance = cd;
				distanceDic.Add(keyValue.Key, minDistance);
				// 核の内部にあれば補足する
				if(x > ltx && x < rbx && y > lty && y < rby)
					addKeyList.Add(keyValue.Key);
			}

			Dictionary<int, List<Tuple<int, int>>> retDic = new Dictionary<int, List<Tuple<int, int>>>();
			var sortDic = distanceDic.OrderBy(keyValue => keyValue.Value);

			int count = 0;
			foreach(var keyValue in sortDic)
			{
				if(count > cellMaxCount)
					break;
				retDic.Add(keyValue.Key, labelPoisitonDic[keyValue.Key]);
				count++;
			}
			foreach(var key in addKeyList)
			{
				if(retDic.ContainsKey(key) == false)
					retDic.Add(key, labelPoisitonDic[key]);
			}

			return retDic;
		}

		/// <summary>
		/// 距離のリストを算出します。
		/// </summary>
		private static List<double> GetDistanceList(int x, int y, Dictionary<int, List<Tuple<int, int>>> labelPoisitonDic)
		{
			List<double> retDic = new List<double>();
			foreach(var keyValue in labelPoisitonDic)
			{
				int key = keyValue.Key;
				var list = keyValue.Value;
				double minDistance = Double.MaxValue;
				foreach(var point in list)
				{
					double dis = Math.Sqrt(Math.Pow(point.Item1 - x, 2) + Math.Pow(point.Item2 - y, 2));
					if(dis < minDistance)
						minDistance = dis;

				}

				retDic.Add(minDistance);
			}

			retDic.Sort();
			return retDic;
		}

		/// <summary>
		/// 二値化時のRawデータ対応の二値化
		/// </summary>
		public static unsafe void BinarizingU16(IntPtr src, IntPtr dst,
			int width, int height, int srcStride, int dstStride, byte threshold = 1)
		{
			byte* src_byte = (byte*)src.ToPointer();
			byte* dst_byte = (byte*)dst.ToPointer();

			Action<int, int> act = (start, end) =>
			{
				for(int j = start; j < end; j++)
				{
					byte* s_ptr = src_byte + j * srcStride;
					ushort* d_ptr = (ushort*)(dst_byte + j * dstStride);
					for(int i = 0; i < width; i++)
					{
						if(s_ptr[i] >= threshold)
							d_ptr[i] = 255;
					}
				}
			};

			Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) => act(range.Item1, range.Item2));
		}
		/// <summary>
		/// Uses a precomputed float distance per pixel in srcImage and a 16-bit mask in src2Image,
		/// such as the output of BinarizingU16. Masked pixels get weight 1, and the others get 2 +
		/// w0 * exp(-d² / (2σ²)): d = 0 gives 12, and d = 10 gives 2 + 10 * exp(-2), about 3.35.
		/// </summary>
		public static unsafe void CreateWeightmapFromSingleCellDistance(IntPtr srcImage, IntPtr src2Image, IntPtr dstImage,
			int width, int height, int srcStride, int src2Stride, int dstStride)
		{
			double w0 = 10; double sigma = 5;

			byte* src_byte = (byte*)srcImage.ToPointer();
			byte* bnz_byte = (byte*)src2Image.ToPointer();
			byte* dst_byte = (byte*)dstImage.ToPointer();
			Action<int, int> act = (start, end) =>
			{
				for(int j = start; j < end; j++)
				{
					float* src_line = (float*)(src_byte + j * srcStride);
					ushort* src2_line = (ushort*)(bnz_byte + j * src2Stride);
					float* dst_line = (float*)(dst_byte + j * dstStride);
					for(int i = 0; i < width; i++)
					{
						if(src2_line[i] != 0)
						{ //対象が前景なら
							dst_line[i] = 1;
							continue;
						}
						double val = src_line[i];
						val = 2 + w0 * Math.Exp(-Math.Pow(val, 2) / (2 * sigma * sigma));
						dst_line[i] = (float)val;
					}
				}
			};
			Parallel.ForEach(Partitioner.Create(0, height), (range, loopState) => act(range.Item1, range.Item2));
		}
	}
}
