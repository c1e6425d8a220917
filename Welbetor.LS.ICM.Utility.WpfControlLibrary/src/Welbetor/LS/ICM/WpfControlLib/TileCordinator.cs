/*
 * Chooses how many columns and rows N equal tiles should use, and how big each tile must be to fit
 * the window. GetFactor produces candidate layouts. Calculate picks the candidate whose whole-grid
 * aspect ratio is closest to the window's. It then scales the tile so the grid fits in both
 * directions.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.WpfControlLib
{
	public class TileCordinator
	{
		/// <summary>
		/// A candidate layout with c columns, r rows and s empty cells, where s = c*r - N.
		/// </summary>
		internal struct PrimPair
		{
			public int c;

			public int r;

			public int s;

			public PrimPair(int c, int r, int s)
			{
				this.c = c;
				this.r = r;
				this.s = s;
			}
		}

		public int N
		{
			get;
			set;
		}

		public double WindowWidth
		{
			get;
			set;
		}

		public double WindowHeight
		{
			get;
			set;
		}

		public double OriginalChildWidth
		{
			get;
			set;
		}

		public double OriginalChildHeight
		{
			get;
			set;
		}

		public SizingInf Calculate()
		{
			if (OriginalChildWidth <= 0.0)
			{
				throw new ArgumentOutOfRangeException("OriginalChildWidth", Welbetor.LS.ICM.LocalizeResource.Properties.Resources.EXEC_TileCordinator_OriginalChildWidth_Size);
			}
			if (OriginalChildHeight <= 0.0)
			{
				throw new ArgumentOutOfRangeException("OriginalChildHeight", Welbetor.LS.ICM.LocalizeResource.Properties.Resources.EXEC_TileCordinator_OriginalChildHeight_Size);
			}
			if (N <= 0)
			{
				throw new ArgumentOutOfRangeException("N", Welbetor.LS.ICM.LocalizeResource.Properties.Resources.EXEC_TileCordinator_N_Size);
			}
			double windowAngle = Math.Atan(WindowHeight / WindowWidth);
			PrimPair[] factors = GetFactor(N);
			PrimPair bestPair = default(PrimPair);
			double minDifference = double.MaxValue;
			PrimPair[] candidates = factors;
			foreach (PrimPair pair in candidates)
			{
				// Both arctangents compare height-to-width ratios. With a 400x300 window, 100x100
				// tiles and N=5, the window gives 0.644 and 3 columns by 2 rows gives 0.588, the
				// closest candidate.
				double pairAngle = Math.Atan(pair.r * OriginalChildHeight / (pair.c * OriginalChildWidth));
				double difference = Math.Abs(windowAngle - pairAngle);
				// Strict less-than keeps the earlier candidate on a tie.
				if (difference < minDifference)
				{
					minDifference = difference;
					bestPair = pair;
				}
			}
			SizingInf result = default(SizingInf);
			result.ColCount = bestPair.c;
			result.RowCount = bestPair.r;
			double widthRatio = OriginalChildWidth / (WindowWidth / (double)result.ColCount);
			double heightRatio = OriginalChildHeight / (WindowHeight / (double)result.RowCount);
			// Taking the larger ratio makes the tile fit both its column width and its row height.
			// In the example, 0.75 beats 0.667, giving tiles about 133.3 wide and high.
			double scale = ((!(widthRatio > heightRatio)) ? heightRatio : widthRatio);
			result.SizedChildWidth = OriginalChildWidth / scale;
			result.SizedChildHeight = OriginalChildHeight / scale;
			return result;
		}

		internal PrimPair[] GetFactor(int n)
		{
			Dictionary<int, PrimPair> dictionary = new Dictionary<int, PrimPair>();
			for (int i = 1; i <= n; i++)
			{
				// rows is the fewest rows that hold n tiles in i columns. Among column counts that
				// need the same row count, the one with the fewest empty cells is kept. For n=5
				// this keeps (1,5), (2,3), (3,2) and (5,1) and drops 4 columns by 2 rows.
				int rows = (int)Math.Ceiling((double)n / (double)i);
				int surplus = i * rows - n;
				PrimPair pair = new PrimPair(i, rows, surplus);
				if (dictionary.ContainsKey(rows))
				{
					if (pair.s < dictionary[rows].s)
					{
						dictionary[rows] = pair;
					}
				}
				else
				{
					dictionary[rows] = pair;
				}
			}
			PrimPair[] result = new PrimPair[dictionary.Count];
			int index = 0;
			foreach (KeyValuePair<int, PrimPair> item in dictionary)
			{
				result[index] = item.Value;
				index++;
			}
			return result;
		}
	}
	public struct SizingInf
	{
		public double SizedChildWidth
		{
			get;
			set;
		}

		public double SizedChildHeight
		{
			get;
			set;
		}

		public int RowCount
		{
			get;
			set;
		}

		public int ColCount
		{
			get;
			set;
		}
	}
}
