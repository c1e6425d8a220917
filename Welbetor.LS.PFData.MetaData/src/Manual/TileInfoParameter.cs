/*
 * Lays out a grid of tiles centred on the origin and maps one-based field numbers to tile centre
 * coordinates. Initialize must run first to fill LocationDic from the optics and image size.
 * GetPoint then folds a running field number back into one grid pass and reports which pass (area)
 * it belongs to. Before Initialize has run, GetPoint returns (0,0).
 */
using System.Collections.Generic;
using System.Windows;

namespace Welbetor.LS.PFData.MetaData.Manual
{
    /// <summary>
    /// 一回の計測のタイルメタデータを表します。
    /// </summary>
    public class TileInfoParameter
    {
        /// <summary>
        /// This is the fallback coordinate returned whenever a field number has no entry.
        /// </summary>
        private Point zeroPoint = new Point(0, 0);

        private bool isInitialize = false;
        /// <summary>
        /// 初期化が終わっているか示す値を取得または設定します。
        /// </summary>
        public bool IsInitialize { get { return isInitialize; } set { isInitialize = value; } }

        private int columnTileCount = 1;
        /// <summary>
        /// 列方向のタイル数を取得または設定します。
        /// </summary>
        public int ColumnTileCount { get { return columnTileCount; } set { columnTileCount = value; } }

        private int rowTileCount = 1;
        /// <summary>
        /// 行方向のタイル数を取得または設定します。
        /// </summary>
        public int RowTileCount { get { return rowTileCount; } set { rowTileCount = value; } }

        /// <summary>
        /// 1つのシリーズあたりのフィールドの数を取得します。
        /// </summary>
        public int FieldCountInArea { get { return columnTileCount * rowTileCount; } }

        private Dictionary<int, Point> locationDic = new Dictionary<int, Point>();
        /// <summary>
        /// フィールドナンバーに対する座標を取得します。
        /// </summary>
        public Dictionary<int, Point> LocationDic { get { return locationDic; } private set { locationDic = value; } }

        /// <summary>
        /// Tile size is the image size in pixels times the physical pixel size (cameraPix /
        /// magnification × binning). xInit and yInit place the first tile's centre so that the
        /// whole grid is centred on (0,0). Fields are numbered from 1, row by row and left to
        /// right, and the first row gets the largest y. Example: a 2×2 grid with 100×100 tiles
        /// gives xInit = yInit = -50, so field 1 is (-50, 50), field 2 is (50, 50) and field 3 is
        /// (-50, -50). Each call replaces the whole dictionary.
        /// </summary>
        public void Initialize(double cameraPix, double magnification, double binning, double imageWidth, double imageHeight)
        {
            var pix = (cameraPix / magnification) * binning;//ピクセルサイズ
            var width = imageWidth * pix;
            var height = imageHeight * pix;
            var xInit = (-width * this.columnTileCount) / 2 + width / 2;
            var yInit = (-height * this.rowTileCount) / 2 + height / 2;

            locationDic = new Dictionary<int, Point>();
            int scanIndex = 1;
            for (int i = 0; i < this.rowTileCount; i++)
            {
                var y = height * (this.rowTileCount - i - 1) + yInit;//タイルの数に対するy座標
                for (int j = 0; j < this.columnTileCount; j++)
                {
                    var x = width * j + xInit;//タイルの数に対するx座標
                    locationDic.Add(scanIndex, new Point(x, y));
                    scanIndex++;
                }
            }

            IsInitialize = true;
        }

        /// <summary>
        /// フィールドナンバーに対応する座標を取得する
        /// </summary>
        /// <param name="fieldIndex"></param>
        /// <param name="areaIndex">対象のフィールドが何番目のXYスキャンシリーズに対して取得されたか</param>
        /// <returns></returns>
        public Point GetPoint(int fieldIndex, out int areaIndex)
        {
            // With no layout, the field number itself is reported as the area.
            if (locationDic == null || locationDic.Count == 0)
            {
                areaIndex = fieldIndex;
                return zeroPoint;
            }

            //Series情報の為シリーズ情報を増加
            areaIndex = ((fieldIndex - 1) / FieldCountInArea) + 1;

            //何枚目のFieldかの情報
            var index = fieldIndex - (areaIndex - 1) * FieldCountInArea;

            if (!locationDic.ContainsKey(index))
            {
                return zeroPoint;
            }

            return locationDic[index];
        }
    }
}
