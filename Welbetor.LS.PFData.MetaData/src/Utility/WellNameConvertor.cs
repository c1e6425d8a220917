using System.Text;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Well captions from 1-based column and row numbers.
    /// Normal: row letters and a two-digit column, e.g. (1, 1) gives "A01".
    /// BlockNumber (plates of more than 26 rows, e.g. 1536 wells): wells are grouped in blocks of
    /// 4 x 4; the block caption is followed by the separator and the position inside the block,
    /// the row lower case, e.g. (5, 6) with "." gives "B02.b1".
    /// </summary>
    public static class WellNameConvertor
    {
        public enum ConvertMode
        {
            Normal,
            BlockNumber,
        }

        private const int BlockSize = 4;

        private const int LetterCount = 26;

        public static ConvertMode GetConvertMode(int rowCount)
        {
            return rowCount > LetterCount ? ConvertMode.BlockNumber : ConvertMode.Normal;
        }

        public static string ColRowToWellName(int column, int row, ConvertMode mode, string separator)
        {
            if (mode == ConvertMode.BlockNumber)
            {
                int blockColumn = (column - 1) / BlockSize + 1;
                int blockRow = (row - 1) / BlockSize + 1;
                int subColumn = (column - 1) % BlockSize + 1;
                int subRow = (row - 1) % BlockSize + 1;
                return ConvertRowNormal(blockRow) + blockColumn.ToString("00") + separator + ConvertRowNormal(subRow).ToLower() + subColumn.ToString();
            }

            return ConvertRowNormal(row) + column.ToString("00");
        }

        public static string ColRowToWellName(int column, int row)
        {
            return ColRowToWellName(column, row, ConvertMode.Normal, string.Empty);
        }

        /// <summary>
        /// Column part of the caption: "01" (Normal), or block and position joined by "." (BlockNumber, e.g. 6 gives "02.2").
        /// </summary>
        public static string ConvertColumn(int column, ConvertMode mode)
        {
            if (mode == ConvertMode.BlockNumber)
            {
                return ((column - 1) / BlockSize + 1).ToString("00") + "." + ((column - 1) % BlockSize + 1).ToString();
            }
            return column.ToString("00");
        }

        /// <summary>
        /// Row part of the caption: "A" (Normal), or block and position joined by "." (BlockNumber, e.g. 5 gives "B.a").
        /// </summary>
        public static string ConvertRow(int row, ConvertMode mode)
        {
            if (mode == ConvertMode.BlockNumber)
            {
                return ConvertRowNormal((row - 1) / BlockSize + 1) + "." + ConvertRowNormal((row - 1) % BlockSize + 1).ToLower();
            }
            return ConvertRowNormal(row);
        }

        /// <summary>
        /// 1 = A, 26 = Z, 27 = AA.
        /// </summary>
        public static string ConvertRowNormal(int row)
        {
            StringBuilder sb = new StringBuilder();
            int n = row;
            while (n > 0)
            {
                int m = n - 1;
                sb.Insert(0, (char)('A' + m % LetterCount));
                n = m / LetterCount;
            }
            return sb.ToString();
        }
    }
}
