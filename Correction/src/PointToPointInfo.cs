/*
 * Holds two points given to the constructor together with values derived from them: each point's
 * distance from the origin, the coordinate differences of point 1 minus point 2, and the
 * straight-line distance between the points. The derived values are computed once in the
 * constructor.
 */
using System;

namespace Correction
{
    /// <summary>
    /// 2点間の距離情報
    /// </summary>
    public class PointToPointInfo
    {
        /// <summary>
        /// Example: (3,4) and (0,0) give Point1 = 5, Point2 = 0, X_Dif = 3, Y_Dif = 4 and Dif = 5.
        /// </summary>
        public PointToPointInfo(double x1, double y1, double x2, double y2)
        {
            point1X = x1;
            point1Y = y1;
            point1 = Math.Sqrt(x1 * x1 + y1 * y1);

            point2X = x2;
            point2Y = y2;
            point2 = Math.Sqrt(x2 * x2 + y2 * y2);
            // Differences are point 1 minus point 2, so they change sign if the points are
            // swapped; Dif does not.
            x_Dif = x1 - x2;
            y_Dif = y1 - y2;
            dif = Math.Sqrt(x_Dif * x_Dif + y_Dif * y_Dif);
        }

        /// <summary>1点目のx座標</summary>
        double point1X;
        /// <summary>1点目のx座標</summary>
        public double Point1X
        {
            get { return point1X; }
            // Setters only overwrite their own field. Changing a coordinate does not recompute
            // Point1, Point2, X_Dif, Y_Dif or Dif, which can then disagree with the coordinates.
            set { point1X = value; }
        }

        /// <summary>1点目のy座標</summary>
        double point1Y;
        /// <summary>1点目のy座標</summary>
        public double Point1Y
        {
            get { return point1Y; }
            set { point1Y = value; }
        }

        /// <summary>1点目の距離(半径)</summary>
        double point1;
        /// <summary>
        /// 1点目の距離(半径)
        /// </summary>
        public double Point1
        {
            get { return point1; }
            set { point1 = value; }
        }

        /// <summary>2点目のx座標</summary>
        double point2X;
        /// <summary>2点目のx座標</summary>
        public double Point2X
        {
            get { return point2X; }
            set { point2X = value; }
        }

        /// <summary>2点目のy座標</summary>
        double point2Y;
        /// <summary>2点目のy座標</summary>
        public double Point2Y
        {
            get { return point2Y; }
            set { point2Y = value; }
        }

        /// <summary>2点目の距離(半径)</summary>
        double point2;
        /// <summary>
        /// 2点目の距離(半径)
        /// </summary>
        public double Point2
        {
            get { return point2; }
            set { point2 = value; }
        }

        /// <summary>x座標差</summary>
        double x_Dif;
        /// <summary>
        /// x座標差
        /// </summary>
        public double X_Dif
        {
            get { return x_Dif; }
            set { x_Dif = value; }
        }

        /// <summary>y座標差</summary>
        double y_Dif;
        /// <summary>
        /// y座標差
        /// </summary>
        public double Y_Dif
        {
            get { return y_Dif; }
            set { y_Dif = value; }
        }

        /// <summary>点の差</summary>
        double dif;
        /// <summary>
        /// 点の差
        /// </summary>
        public double Dif
        {
            get { return dif; }
            set { dif = value; }
        }

    }
}
