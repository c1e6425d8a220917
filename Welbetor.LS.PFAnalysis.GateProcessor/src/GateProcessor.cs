/*
 * Selects the ids of measured points that lie inside a gate region and combines id arrays with
 * and, or and subtract. The regions are an x interval, a quadrant around a center, a rectangle, a
 * polygon, a rotated ellipse, or a quadrant whose sides are hinged lines running to the plot
 * edges. Points come as parallel arrays, where list_id[i] belongs to list_x[i] and list_y[i], and
 * every coordinate is cast to decimal before it is compared. Each gate fills a buffer as long as
 * the input, keeps ids in input order, then shrinks the buffer to the kept count. The hinged gates
 * validate their input, then pass it to one of three private variants chosen by where the center
 * sits relative to a crossing point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Linq;
using Welbetor.LS.PFAnalysis.ImageProcessing;

namespace Welbetor.LS.PFAnalysis.GateProcessor
{
	public partial class GateProcessor
	{
		/// <summary>
		/// Keeps ids whose x lies in the closed interval from startX to endX, with both ends
		/// included; y is not used. list_x must be at least as long as list_id. With startX 2 and
		/// endX 5, x values 1, 2, 5 and 6 keep only the middle two. If startX is greater than endX,
		/// nothing passes. The cast from double to decimal throws OverflowException for NaN, for
		/// infinities and for magnitudes beyond the decimal range.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateLinear(int[] list_id, double[] list_x, decimal startX, decimal endX)
		{
			// An empty id list returns before any coordinate is read, so the coordinate arrays may
			// be empty too.
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			// Sized for the case where every point passes; n is both the count of kept ids and the
			// next free slot.
			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				if (startX <= (decimal)list_x[i] && (decimal)list_x[i] <= endX)
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Keeps points strictly right of centerX and at or above centerY, plus any point exactly
		/// on the center. The three other quadrant gates use the opposite strictness on their
		/// edges, so together they place every point in exactly one quadrant. A point on the
		/// vertical line above the center goes to the top-left gate, a point on the horizontal line
		/// to the right stays here, and only this gate claims the center itself.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateQuadtreeS1TopRight(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY)
		{
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				// Example with center (0,0): (1,0) passes the first test, (0,1) fails it and is
				// left to the top-left gate, and (0,0) passes only through the second test.
				if ((centerX < (decimal)list_x[i] && centerY <= (decimal)list_y[i]) ||
					(centerX == (decimal)list_x[i] && centerY == (decimal)list_y[i]))
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//不要な要素を削除
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Keeps points at or left of centerX and strictly above centerY. The upward vertical edge
		/// through the center therefore belongs here, but the center itself does not.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateQuadtreeS2TopLeft(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY)
		{
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				if ((decimal)list_x[i] <= centerX && centerY < (decimal)list_y[i])
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Keeps points strictly left of centerX and at or below centerY, so this quadrant takes
		/// the leftward horizontal edge through the center.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateQuadtreeS3BottomLeft(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY)
		{
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				if ((decimal)list_x[i] < centerX && (decimal)list_y[i] <= centerY)
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Keeps points at or right of centerX and strictly below centerY, so this quadrant takes
		/// the downward vertical edge through the center.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateQuadtreeS4BottomRight(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY)
		{
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				if (centerX <= (decimal)list_x[i] && (decimal)list_y[i] < centerY)
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Keeps points inside a polygon by the nonzero winding rule. For each edge from vertex j
		/// to vertex j+1, the code checks whether a ray from the point toward larger x crosses that
		/// edge. An upward crossing adds one, a downward crossing subtracts one, and the point is
		/// kept when the sum is not zero. Only consecutive list entries form edges, so a closed
		/// outline needs its first vertex repeated at the end.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GatePolygon(int[] list_id, double[] list_x, double[] list_y, List<decimal> polyX, List<decimal> polyY)
		{
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			// Vertex lists of different lengths give an empty result rather than an exception.
			if (polyX.Count != polyY.Count)
			{
				return new int[0];
			}

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				// Running winding number for the current point; it is reset for each point.
				int flag = 0;

				// With fewer than two vertices this loop does not run, flag stays zero and no
				// point is kept.
				for (int j = 0; j < polyY.Count - 1; j++)
				{
					// Upward edge, half-open in y, so a ray through a shared vertex is counted
					// once rather than twice. The point's y must lie between two different vertex
					// y values, so horizontal edges never enter either branch and the division
					// below never has a zero denominator.
					if (polyY[j] <= (decimal)list_y[i] && (decimal)list_y[i] < polyY[j + 1])
					{
						// d is the fraction of the way up the edge at the point's height. polyX[j]
						// plus d times the x span is where the edge crosses that height, and the
						// point counts only if it lies left of that crossing. Example: for edge
						// (4,0)-(4,10) and point (1,5), d is 0.5 and the crossing x is 4; since 1
						// < 4, flag becomes 1.
						decimal d = ((decimal)list_y[i] - polyY[j]) / (polyY[j + 1] - polyY[j]);
						if ((decimal)list_x[i] < (polyX[j]) + d * (polyX[j + 1] - polyX[j]))
							++flag;
					}
					else if (polyY[j] > (decimal)list_y[i] && (decimal)list_y[i] >= polyY[j + 1])
					{
						// Downward edge, where the inclusive end is now the lower vertex. The same
						// interpolation gives the crossing x, and a crossing to the right
						// subtracts one. A point inside a square ends with 1 or -1 depending on
						// the direction the square is traced, and both values are nonzero.
						decimal d = ((decimal)list_y[i] - polyY[j]) / (polyY[j + 1] - polyY[j]);
						if ((decimal)list_x[i] < (polyX[j]) + d * (polyX[j + 1] - polyX[j]))
							--flag;
					}
				}

				if (flag != 0)
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Keeps points in the closed axis-aligned box, with all four edges inclusive. A box with
		/// startX above endX, or startY above endY, keeps nothing.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateRectangle(int[] list_id, double[] list_x, double[] list_y, decimal startX, decimal startY, decimal endX, decimal endY)
		{
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				if ((startX <= (decimal)list_x[i] && (decimal)list_x[i] <= endX) && (startY <= (decimal)list_y[i] && (decimal)list_y[i] <= endY))
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Keeps points inside or on an ellipse with semi-axes coefX and coefY, rotated by angle
		/// radians about the center. It uses the focal definition: a point is inside when the sum
		/// of its distances to the two foci is at most twice the longer semi-axis. Example: coefX
		/// 5, coefY 3, angle 0 and center (0,0) put the foci at (4,0) and (-4,0). Point (5,0) has
		/// distances 1 and 9, which sum to 10, equal to 2·5, so it is kept. Point (0,3.1) sums to
		/// about 10.12, so it is not.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateEllipse(int[] list_id, double[] list_x, double[] list_y, decimal coefX, decimal coefY, decimal angle, decimal centerX, decimal centerY)
		{
			// All three arrays must have equal length; otherwise ArgumentException is thrown
			// before any work is done.
			if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			decimal f;
			decimal g;
			decimal h;
			decimal i;
			double x;

			// The longer semi-axis decides where the foci lie: along the unrotated x axis when
			// coefX is at least coefY, and along y otherwise. The focal distance is the square
			// root of the difference of the squared semi-axes. When the two semi-axes are equal,
			// the foci merge at the center and the test becomes a circle of radius coefX.
			if (coefY <= coefX)
			{
				double tmp = (double)((coefX * coefX) - (coefY * coefY));
				// Clamping to zero stops Math.Sqrt from returning NaN when the squared difference
				// comes out negative; the decimal cast would reject NaN.
				if (tmp < 0)
					tmp = 0;

				// (f,h) is the first focus and (g,i) the second, both relative to the center. x
				// holds the major-axis length that the distance sum is compared with.
				f = (decimal)Math.Sqrt(tmp);
				g = -(decimal)Math.Sqrt(tmp);
				h = 0;
				i = 0;
				x = (double)(2.0M * coefX);
			}
			else
			{
				double tmp = (double)((coefY * coefY) - (coefX * coefX));
				if (tmp < 0)
					tmp = 0;

				f = 0;
				g = 0;
				h = (decimal)Math.Sqrt(tmp);
				i = -(decimal)Math.Sqrt(tmp);
				x = (double)(2.0M * coefY);
			}

			//Rotate
			decimal m;
			decimal j;
			decimal l;
			decimal k;
			decimal cosAngle;
			decimal sinAngle;
			// Rotates each focus by angle with the standard 2D rotation; Math.Cos and Math.Sin
			// read the angle in radians. The results are then shifted by the center, so (m,j) and
			// (l,k) are the foci in plot coordinates. For angle π/2, the foci (4,0) and (-4,0)
			// become about (0,4) and (0,-4).
			cosAngle = (decimal)Math.Cos((double)angle);
			sinAngle = (decimal)Math.Sin((double)angle);
			m = (f * cosAngle) - (h * sinAngle);
			j = (f * sinAngle) + (h * cosAngle);
			l = (g * cosAngle) - (i * sinAngle);
			k = (g * sinAngle) + (i * cosAngle);

			m = m + centerX;
			j = j + centerY;
			l = l + centerX;
			k = k + centerY;

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int z = 0; z < list_id.Length; z++)
			{
				// Squared distances are built in decimal, then converted to double for the square
				// roots. The comparison below is inclusive, so points exactly on the outline pass.
				double distance1 = (double)((m - (decimal)list_x[z]) * (m - (decimal)list_x[z]) + (j - (decimal)list_y[z]) * (j - (decimal)list_y[z]));
				double distance2 = (double)((l - (decimal)list_x[z]) * (l - (decimal)list_x[z]) + (k - (decimal)list_y[z]) * (k - (decimal)list_y[z]));
				if (distance1 < 0)
					distance1 = 0;
				if (distance2 < 0)
					distance2 = 0;
				

				if ((Math.Sqrt(distance1) + Math.Sqrt(distance2)) <= x)
				{
					result[n] = list_id[z];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Top-right quadrant whose two sides are straight lines from the center to points on the
		/// plot edge, not the axes through the center. One line runs to (XAxisMax, CrossYAxisRight)
		/// on the right edge and the other to (CrossXAxisTop, YAxisMax) on the top edge. If either
		/// edge point sits in the top-right corner, the gate is empty. A center on the right or top
		/// edge throws ArgumentException. After a private variant collects the points, a point
		/// lying exactly on the center is placed first.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateQuadtreeWithHingeS1TopRight(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax)
		{
			if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			if (CrossXAxisTop == XAxisMax || YAxisMax == CrossYAxisRight) return new int[0];
			if (centerX == XAxisMax || centerY == YAxisMax) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");

			int[] result;

			// The top line's lean picks the variant. When CrossXAxisTop is right of the center,
			// the line leans right. When it equals centerX, the line is vertical and needs no
			// slope. When it is left of the center, the line leans left and the region extends
			// back over the center's x.
			if (centerX < CrossXAxisTop)
				result = GateQuadtreeWithHingeS1TopRightRight(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisRight,
					CrossXAxisTop,
					XAxisMax,
					YAxisMax);
			else if (centerX == CrossXAxisTop)
				result = GateQuadtreeWithHingeS1TopRightCenter(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisRight,
					CrossXAxisTop,
					XAxisMax,
					YAxisMax);
			else
				result = GateQuadtreeWithHingeS1TopRightLeft(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisRight,
					CrossXAxisTop,
					XAxisMax,
					YAxisMax);

			// Scans for a point exactly at the center. The first one found, in list order, is
			// placed ahead of the gated ids and returned at once, so later points at the same
			// coordinates are not added. Every variant requires x strictly greater than centerX,
			// or y strictly above the top line, so the center point is never already in the
			// result. Example: the sub-gate gives {7, 9} and id 3 sits on the center, so the
			// result is {3, 7, 9}.
			for (int n = 0; n < list_id.Length; n++)
			{
				if ((decimal)list_x[n] == centerX && (decimal)list_y[n] == centerY)
				{
					int size = result.Length + 1;
					int[] ResultWithCenter = new int[size];
					ResultWithCenter[0] = list_id[n];
					for (int z = 1; z < size; z++)
					{
						ResultWithCenter[z] = result[z - 1];
					}
					return ResultWithCenter;
				}
			}

			return result;
		}

		/// <summary>
		/// Used when the top line leans right. b and c describe the right line as y = b·x + c,
		/// through the center and (XAxisMax, CrossYAxisRight). d and e describe the top line
		/// through the center and (CrossXAxisTop, YAxisMax). A point passes when it is right of the
		/// center, on or above the right line, and strictly below the top line. Example: center
		/// (0,0), right line to (10,2), top line to (5,10) give b 0.2, c 0, d 2, e 0. Point (4,3)
		/// has r 0.8 and l 8, so it is kept.
		/// </summary>
		private int[] GateQuadtreeWithHingeS1TopRightRight(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax)
		{
			decimal a = (XAxisMax - centerX);
			// a is nonzero because the public method throws when centerX equals XAxisMax. The
			// dispatcher only sends centers with centerX below CrossXAxisTop here, so the top
			// line's denominator is nonzero as well.
			decimal b = (CrossYAxisRight - centerY) / a;
			decimal c = (XAxisMax * centerY - centerX * CrossYAxisRight) / a;
			decimal d = (YAxisMax - centerY) / (CrossXAxisTop - centerX);
			decimal e = (CrossXAxisTop * centerY - centerX * YAxisMax) / (CrossXAxisTop - centerX);

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal r = b * (decimal)list_x[i] + c;
				decimal l = d * (decimal)list_x[i] + e;
				if (centerX < (decimal)list_x[i] && (r <= (decimal)list_y[i]) && ((decimal)list_y[i] < l))
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Used when the top line is vertical at x = centerX. Its slope would divide by zero, so
		/// only the right line is built, and the top line reduces to the test x &gt; centerX.
		/// </summary>
		private int[] GateQuadtreeWithHingeS1TopRightCenter(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax)
		{
			decimal div;

			div = XAxisMax - centerX;
			decimal k = (CrossYAxisRight - centerY) / (XAxisMax - centerX);
			decimal l = (XAxisMax * centerY - centerX * CrossYAxisRight) / (XAxisMax - centerX);

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_x[i] + l;

				if (centerX < (decimal)list_x[i] && (t <= (decimal)list_y[i]))
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Used when the top line leans left past the center's x. Right of the center, a point must
		/// be on or above the right line. At or left of the center, it must be strictly above the
		/// top line, so the region wraps over the center. Example: center (0,0), right line to
		/// (10,2) and top line to (-5,10) give d -2. Point (-1,3) has l 2 and 3 &gt; 2, so it is
		/// kept, while (-1,1) is not.
		/// </summary>
		private int[] GateQuadtreeWithHingeS1TopRightLeft(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax)
		{
			decimal a = (XAxisMax - centerX);
			decimal b = (CrossYAxisRight - centerY) / a;
			decimal c = (XAxisMax * centerY - centerX * CrossYAxisRight) / a;
			decimal d = (YAxisMax - centerY) / (CrossXAxisTop - centerX);
			decimal e = (CrossXAxisTop * centerY - centerX * YAxisMax) / (CrossXAxisTop - centerX);

			int[] result = new int[list_id.Length];
			int n = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal r = b * (decimal)list_x[i] + c;
				decimal l = d * (decimal)list_x[i] + e;
				if (centerX < (decimal)list_x[i] && (r <= (decimal)list_y[i]))
				{
					result[n] = list_id[i];
					n++;
				}
				else if ((decimal)list_x[i] <= centerX && (l < (decimal)list_y[i]))
				{
					result[n] = list_id[i];
					n++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, n);

			return result;
		}

		/// <summary>
		/// Top-left counterpart, with lines from the center to (XAxisMin, CrossYAxisLeft) on the
		/// left edge and to (CrossXAxisTop, YAxisMax) on the top edge. The lines are written as x
		/// in terms of y, so the variant depends on the left line. It rises toward the edge when
		/// CrossYAxisLeft is above centerY, is horizontal when the two are equal, and falls when it
		/// is below. Edge points in the corner give an empty result, and a center on the left or
		/// top edge throws.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateQuadtreeWithHingeS2TopLeft(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax)
		{
			if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			if (CrossXAxisTop == XAxisMin || YAxisMax == CrossYAxisLeft) return new int[0];
			if (centerX == XAxisMin || centerY == YAxisMax) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");

			int[] result;

			if (centerY < CrossYAxisLeft)
				result = GateQuadtreeWithHingeS2TopLeftHigh(
							list_id,
							list_x,
							list_y,
							centerX,
							centerY,
							CrossYAxisLeft,
							CrossXAxisTop,
							XAxisMin,
							YAxisMax);
			else if (centerY == CrossYAxisLeft)
				result = GateQuadtreeWithHingeS2TopLeftCenter(
							list_id,
							list_x,
							list_y,
							centerX,
							centerY,
							CrossYAxisLeft,
							CrossXAxisTop,
							XAxisMin,
							YAxisMax);
			else
				result = GateQuadtreeWithHingeS2TopLeftLow(
							list_id,
							list_x,
							list_y,
							centerX,
							centerY,
							CrossYAxisLeft,
							CrossXAxisTop,
							XAxisMin,
							YAxisMax);

			return result;
		}

		/// <summary>
		/// Used when the left line rises toward the edge. k and l give the top line as x = k·y + l,
		/// and m and n give the left line as x = m·y + n. A point passes when it is strictly above
		/// the center, on or left of the top line, and strictly right of the left line. Example:
		/// center (0,0), top line to (2,10), left line to (-10,5) give k 0.2, l 0, m -2, n 0. Point
		/// (-3,4) has t 0.8 and o -8, so it is kept.
		/// </summary>
		private int[] GateQuadtreeWithHingeS2TopLeftHigh(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax)
		{
			decimal div;

			div = YAxisMax - centerY;
			decimal k = (CrossXAxisTop - centerX) / div;
			decimal l = (YAxisMax * centerX - centerY * CrossXAxisTop) / div;
			decimal m = (XAxisMin - centerX) / (CrossYAxisLeft - centerY);
			decimal n = (CrossYAxisLeft * centerX - centerY * XAxisMin) / (CrossYAxisLeft - centerY);

			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_y[i] + l;
				decimal o = m * (decimal)list_y[i] + n;

				if (centerY < (decimal)list_y[i] && ((decimal)list_x[i] <= t) && (o < (decimal)list_x[i]))
				{
					result[r] = list_id[i];
					r++;
				}
			}

			//不要な要素を削除
			Array.Resize(ref result, r);

			return result;
		}

		/// <summary>
		/// Used when the left line is horizontal at centerY, which has no x-in-terms-of-y form.
		/// Only the top line is built, and the left side reduces to y &gt; centerY.
		/// </summary>
		private int[] GateQuadtreeWithHingeS2TopLeftCenter(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax)
		{
			decimal div;

			div = YAxisMax - centerY;
			decimal k = (CrossXAxisTop - centerX) / div;
			decimal l = (YAxisMax * centerX - centerY * CrossXAxisTop) / div;
			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_y[i] + l;

				if (centerY < (decimal)list_y[i] && ((decimal)list_x[i] <= t))
				{
					result[r] = list_id[i];
					r++;
				}

			}

			//不要な要素を削除
			Array.Resize(ref result, r);

			return result;
		}

		/// <summary>
		/// Used when the left line falls below the center. Above the center, a point must be on or
		/// left of the top line. At or below the center, it must be strictly left of the left line,
		/// so the region wraps under the center's height toward the left edge.
		/// </summary>
		private int[] GateQuadtreeWithHingeS2TopLeftLow(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax)
		{
			decimal div;

			div = YAxisMax - centerY;
			decimal k = (CrossXAxisTop - centerX) / div;
			decimal l = (YAxisMax * centerX - centerY * CrossXAxisTop) / div;
			div = CrossYAxisLeft - centerY;
			decimal m = (XAxisMin - centerX) / div;
			decimal n = (CrossYAxisLeft * centerX - centerY * XAxisMin) / div;

			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{

				decimal t = k * (decimal)list_y[i] + l;

				decimal o = m * (decimal)list_y[i] + n;
				//t = k * y + l => x = t
				if (centerY < (decimal)list_y[i] && ((decimal)list_x[i] <= t))
				{
					result[r] = list_id[i];
					r++;
				}
				//o = m * y + n => x = o
				else if ((decimal)list_y[i] <= centerY && ((decimal)list_x[i] < o))
				{
					result[r] = list_id[i];
					r++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, r);

			return result;
		}

		/// <summary>
		/// Bottom-left counterpart, with lines from the center to (XAxisMin, CrossYAxisLeft) and to
		/// (CrossXAxisBottom, YAxisMin), written as y in terms of x. The variant follows the bottom
		/// line's lean, found by comparing centerX with CrossXAxisBottom. Edge points in the corner
		/// give an empty result, and a center on the left or bottom edge throws.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateQuadtreeWithHingeS3BottomLeft(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin)
		{
			if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			if (CrossXAxisBottom == XAxisMin || YAxisMin == CrossYAxisLeft) return new int[0];
			if (centerX == XAxisMin || centerY == YAxisMin) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");

			int[] result;

			if (centerX < CrossXAxisBottom)
				result = GateQuadtreeWithHingeS3BottomLeftRight(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisLeft,
					CrossXAxisBottom,
					XAxisMin,
					YAxisMin);
			else if (centerX == CrossXAxisBottom)
				result = GateQuadtreeWithHingeS3BottomLefttCenter(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisLeft,
					CrossXAxisBottom,
					XAxisMin,
					YAxisMin);
			else
				result = GateQuadtreeWithHingeS3BottomLeftLeft(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisLeft,
					CrossXAxisBottom,
					XAxisMin,
					YAxisMin);

			return result;
		}

		/// <summary>
		/// Used when the bottom line leans right past the center. k and l give the left line as y =
		/// k·x + l, and m and n give the bottom line as y = m·x + n. Left of the center, a point
		/// must be on or below the left line; at or right of it, strictly below the bottom line.
		/// Example: center (0,0), left line to (-10,-2) and bottom line to (5,-10) give m -2. Point
		/// (1,-3) has o -2 and -3 &lt; -2, so it is kept.
		/// </summary>
		private int[] GateQuadtreeWithHingeS3BottomLeftRight(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin)
		{
			decimal div;

			decimal k = (CrossYAxisLeft - centerY) / (XAxisMin - centerX);
			decimal l = (XAxisMin * centerY - centerX * CrossYAxisLeft) / (XAxisMin - centerX);
			div = CrossXAxisBottom - centerX;
			decimal m = (YAxisMin - centerY) / (CrossXAxisBottom - centerX);
			decimal n = (CrossXAxisBottom * centerY - centerX * YAxisMin) / (CrossXAxisBottom - centerX);

			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_x[i] + l;
				decimal o = m * (decimal)list_x[i] + n;
				if ((decimal)list_x[i] < centerX && ((decimal)list_y[i] <= t))
				{
					result[r] = list_id[i];
					r++;
				}
				else if (centerX <= (decimal)list_x[i] && ((decimal)list_y[i] < o))
				{
					result[r] = list_id[i];
					r++;
				}
			}

			Array.Resize(ref result, r);

			return result;
		}

		/// <summary>
		/// Used when the bottom line is vertical at centerX. Only the left line is built, and the
		/// bottom line reduces to x &lt; centerX.
		/// </summary>
		private int[] GateQuadtreeWithHingeS3BottomLefttCenter(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin)
		{
			decimal k = (CrossYAxisLeft - centerY) / (XAxisMin - centerX);
			decimal l = (XAxisMin * centerY - centerX * CrossYAxisLeft) / (XAxisMin - centerX);

			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_x[i] + l;

				if ((decimal)list_x[i] < centerX && ((decimal)list_y[i] <= t))
				{
					result[r] = list_id[i];
					r++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, r);

			return result;
		}

		/// <summary>
		/// Used when the bottom line leans left of the center. The region is a wedge left of
		/// centerX, on or below the left line and strictly above the bottom line.
		/// </summary>
		private int[] GateQuadtreeWithHingeS3BottomLeftLeft(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin)
		{
			decimal k = (CrossYAxisLeft - centerY) / (XAxisMin - centerX);
			decimal l = (XAxisMin * centerY - centerX * CrossYAxisLeft) / (XAxisMin - centerX);
			decimal m = (YAxisMin - centerY) / (CrossXAxisBottom - centerX);
			decimal n = (CrossXAxisBottom * centerY - centerX * YAxisMin) / (CrossXAxisBottom - centerX);

			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_x[i] + l;
				decimal o = m * (decimal)list_x[i] + n;

				if ((decimal)list_x[i] < centerX && ((decimal)list_y[i] <= t) && (o < (decimal)list_y[i]))
				{
					result[r] = list_id[i];
					r++;
				}
			}

			//不要な要素を削除
			Array.Resize(ref result, r);

			return result;
		}

		/// <summary>
		/// Bottom-right counterpart, with lines from the center to (CrossXAxisBottom, YAxisMin) and
		/// to (XAxisMax, CrossYAxisRight), written as x in terms of y. The variant follows the
		/// right line, found by comparing centerY with CrossYAxisRight. Edge points in the corner
		/// give an empty result, and a center on the right or bottom edge throws.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] GateQuadtreeWithHingeS4BottomRight(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin)
		{
			if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
			if (list_id.Length == 0)
			{
				return new int[0];
			}

			if (CrossXAxisBottom == XAxisMax || YAxisMin == CrossYAxisRight) return new int[0];
			if (centerX == XAxisMax || centerY == YAxisMin) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");

			int[] result;

			if (centerY < CrossYAxisRight)
				result = GateQuadtreeWithHingeS4BottomRightHigh(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisRight,
					CrossXAxisBottom,
					XAxisMax,
					YAxisMin);
			else if (centerY == CrossYAxisRight)
				result = GateQuadtreeWithHingeS4BottomRightCenter(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisRight,
					CrossXAxisBottom,
					XAxisMax,
					YAxisMin);
			else
				result = GateQuadtreeWithHingeS4BottomRightLow(
					list_id,
					list_x,
					list_y,
					centerX,
					centerY,
					CrossYAxisRight,
					CrossXAxisBottom,
					XAxisMax,
					YAxisMin);

			return result;
		}

		/// <summary>
		/// Used when the right line rises above the center. k and l give the bottom line as x = k·y
		/// + l, and m and n give the right line as x = m·y + n. Below the center, a point must be
		/// on or right of the bottom line; at or above it, strictly right of the right line.
		/// Example: center (0,0), bottom line to (-2,-10) and right line to (10,5) give m 2. Point
		/// (5,1) has o 2 and 5 &gt; 2, so it is kept.
		/// </summary>
		private int[] GateQuadtreeWithHingeS4BottomRightHigh(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin)
		{
			decimal k = (CrossXAxisBottom - centerX) / (YAxisMin - centerY);
			decimal l = (YAxisMin * centerX - centerY * CrossXAxisBottom) / (YAxisMin - centerY);
			decimal m = (XAxisMax - centerX) / (CrossYAxisRight - centerY);
			decimal n = (CrossYAxisRight * centerX - centerY * XAxisMax) / (CrossYAxisRight - centerY);

			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_y[i] + l;
				decimal o = m * (decimal)list_y[i] + n;
				if ((decimal)list_y[i] < centerY && (t <= (decimal)list_x[i]))
				{
					result[r] = list_id[i];
					r++;
				}
				else if (centerY <= (decimal)list_y[i] && (o < (decimal)list_x[i]))
				{
					result[r] = list_id[i];
					r++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, r);

			return result;
		}

		/// <summary>
		/// Used when the right line is horizontal at centerY. Only the bottom line is built, and
		/// the right side reduces to y &lt; centerY.
		/// </summary>
		private int[] GateQuadtreeWithHingeS4BottomRightCenter(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin)
		{
			decimal k = (CrossXAxisBottom - centerX) / (YAxisMin - centerY);
			decimal l = (YAxisMin * centerX - centerY * CrossXAxisBottom) / (YAxisMin - centerY);

			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_y[i] + l;
				if ((decimal)list_y[i] < centerY && (t <= (decimal)list_x[i]))
				{
					result[r] = list_id[i];
					r++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, r);

			return result;
		}


		/// <summary>
		/// Used when the right line falls below the center. The region is a wedge below centerY, on
		/// or right of the bottom line and strictly left of the right line.
		/// </summary>
		private int[] GateQuadtreeWithHingeS4BottomRightLow(int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin)
		{
			decimal k = (CrossXAxisBottom - centerX) / (YAxisMin - centerY);
			decimal l = (YAxisMin * centerX - centerY * CrossXAxisBottom) / (YAxisMin - centerY);
			decimal m = (XAxisMax - centerX) / (CrossYAxisRight - centerY);
			decimal n = (CrossYAxisRight * centerX - centerY * XAxisMax) / (CrossYAxisRight - centerY);

			int[] result = new int[list_id.Length];
			int r = 0;

			for (int i = 0; i < list_id.Length; i++)
			{
				decimal t = k * (decimal)list_y[i] + l;
				decimal o = m * (decimal)list_y[i] + n;
				if ((decimal)list_y[i] < centerY && (t <= (decimal)list_x[i]) && ((decimal)list_x[i] < o))
				{
					result[r] = list_id[i];
					r++;
				}
			}

			//Truncate surplus elements
			Array.Resize(ref result, r);

			return result;
		}

		/// <summary>
		/// Combines two id arrays: And intersects them, Or unions them, and Sub removes src2's ids
		/// from src1. Any other enum value throws ArgumentException. When both inputs are empty,
		/// the result is empty whatever the operation.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "Body"), SuppressMessage("Microsoft.Performance", "CA2105:ArrayFieldsShouldNotBeReadOnly"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands"), SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public int[] LogicGate(logicalFormulaEnum logicalFormula, int[] src1, int[] src2)
		{
			if (src1.Length == 0 && src2.Length == 0)
			{
				return new int[0];
			}

			int[] result;

			if (logicalFormula == logicalFormulaEnum.And)
			{
				result = LogicGateAnd(logicalFormula, src1, src2);
			}
			else if (logicalFormula == logicalFormulaEnum.Or)
			{
				result = LogicGateOr(logicalFormula, src1, src2);
			}
			else if (logicalFormula == logicalFormulaEnum.Sub)
			{
				result = LogicGateNot(logicalFormula, src1, src2);
			}
			else
			{
				throw new ArgumentException("Invalid Parameter", "logicalFormula");
			}

			return result;
		}

		/// <summary>
		/// An empty input on either side gives an empty intersection. Otherwise duplicates collapse
		/// in the set and the output is sorted ascending, so {5,3,3} and {3,9,5} give {3,5}.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		private int[] LogicGateAnd(logicalFormulaEnum logicalFormula, int[] src1, int[] src2)
		{
			if (src1.Length == 0 || src2.Length == 0)
			{
				return new int[0];
			}

			HashSet<int> set = new HashSet<int>(src1);
			set.IntersectWith(src2);

			return (from mm in set orderby mm select mm).ToArray<int>();
		}

		/// <summary>
		/// When one side is empty, the other is returned as a copy in its own order, with
		/// duplicates kept. Only the case with two non-empty inputs goes through the set and comes
		/// back deduplicated and sorted; for example, {4,1} with {1,7} gives {1,4,7}.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		private int[] LogicGateOr(logicalFormulaEnum logicalFormula, int[] src1, int[] src2)
		{
			if (src1.Length == 0 && src2.Length != 0)
			{
				return src2.Clone() as int[];
			}
			if (src1.Length != 0 && src2.Length == 0)
			{
				return src1.Clone() as int[];
			}

			HashSet<int> set = new HashSet<int>(src1);
			set.UnionWith(src2);

			return (from mm in set orderby mm select mm).ToArray<int>();
		}

		/// <summary>
		/// Subtracts src2 from src1. With src2 empty, src1 is copied unchanged and unsorted; with
		/// src1 empty, the result is empty. Otherwise the difference is deduplicated and sorted, so
		/// {8,2,5} minus {5} gives {2,8}.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body"), SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		private int[] LogicGateNot(logicalFormulaEnum logicalFormula, int[] src1, int[] src2)
		{
			if (src1.Length != 0 && src2.Length == 0)
			{
				return src1.Clone() as int[];
			}
			if (src1.Length == 0 && src2.Length != 0)
			{
				return new int[0];
			}

			HashSet<int> set = new HashSet<int>(src1);
			set.ExceptWith(src2);

			return (from mm in set orderby mm select mm).ToArray<int>();
		}

		/// <summary>
		/// Bundles the source ids, list ids and samples into one tuple, and the classifier fills a
		/// new dictionary, which is returned as the classifier left it. If either id array is
		/// empty, an empty dictionary is returned without calling the classifier.
		/// </summary>
		public Dictionary<int, long[]> GateMLFeature(long[] src_id, long[] list_id, List<Array> samplesList, IMachineLearningClassifier ml)
		{
			if (src_id.Length == 0 || list_id.Length == 0)
			{
				return new Dictionary<int, long[]>(0);
			}

			Tuple<long[], long[], List<Array>> args = new Tuple<long[], long[], List<Array>>(src_id, list_id, samplesList);

			Dictionary<int, long[]> dWell = new Dictionary<int, long[]>();

			ml.Classify(args, dWell, -1);

			return dWell;
		}
	}
}
