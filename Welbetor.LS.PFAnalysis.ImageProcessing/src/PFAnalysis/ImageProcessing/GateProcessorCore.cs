/*
 * Tests whether a point lies inside a polygon by winding number: each polygon edge that crosses
 * the horizontal line through the point to the right of it adds +1 going up and -1 going down, and
 * a nonzero total means inside.
 */
namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public class GateProcessorCore
    {
        #region InPolygon Method
        /// <summary>
        /// 座標がポリゴン内にあるか判定する
        /// </summary>
        /// <param name="fx">判定したい座標X</param>
        /// <param name="fy">判定したい座標Y</param>
        /// <param name="poly_x">ポリゴン座標Xリスト</param>
        /// <param name="poly_y">ポリゴン座標Yリスト</param>
        /// <returns>ポリゴンの中ならtrue</returns>
        public bool InPolygon(double fx, double fy, double[] poly_x, double[] poly_y)
        {
            int wn = 0;
            // Only pairs (i, i+1) are visited, so the closing edge is counted only when the arrays
            // repeat the first point at the end. Example: square (0,0),(1,0),(1,1),(0,1),(0,0) and
            // point (0.5,0.5): the right edge gives +1, the left edge crosses at x = 0, which is
            // not right of the point, so the total is 1 and the point is inside.
            for (int i = 0; i < poly_x.Length - 1; i++)
            {
                wn += GetWindingCount(fx, fy,
                                        poly_x[i], poly_x[i + 1], 
                                        poly_y[i], poly_y[i + 1]);
            }
            return wn != 0;
        }

        /// <summary>
        /// 交差判定を行う
        /// </summary>
        /// <param name="featureX">判定したい座標X</param>
        /// <param name="featureY">判定したい座標Y</param>
        /// <param name="polyX">注目している線の座標X（始点）</param>
        /// <param name="polyXnext">注目している線の座標X（終点）</param>
        /// <param name="polyY">注目している線の座標Y（始点）</param>
        /// <param name="polyYnext">注目している線の座標Y（終点）</param>
        /// <returns>+1 or 0 or -1</returns>
        internal int GetWindingCount(
            double featureX, double featureY,
            double polyX, double polyXnext, double polyY, double polyYnext)
        {
            int wn = 0;
            // Half-open tests make a vertex lying exactly on the ray count once, and a horizontal
            // edge passes neither test, so the division never sees a zero height; c is the
            // fraction along the edge where it crosses featureY.
            if (polyY <= featureY && featureY < polyYnext)
            {
                double c = ((double)featureY - polyY) / (polyYnext - polyY);
                if (featureX < polyX + c * (polyXnext - polyX))
                {
                    wn++;
                }
            }
            else if (polyY > featureY && featureY >= polyYnext)
            {
                double c = ((double)featureY - polyY) / (polyYnext - polyY);
                if (featureX < polyX + c * (polyXnext - polyX))
                {
                    wn--;
                }
            }

            return wn;
        }
        #endregion
    }
}
