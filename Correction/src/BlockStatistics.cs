/*
 * Holds block counts in X and Y, two average differences and a fill rate as plain settable
 * properties. Each property only reads or writes its own backing field. Nothing here validates the
 * values or derives one from another.
 */
namespace Correction
{
    public class BlockStatistics
    {
        int blockCountX;

        public int BlockCountX
        {
            get { return blockCountX; }
            set { blockCountX = value; }
        }

        int blockCountY;

        public int BlockCountY
        {
            get { return blockCountY; }
            set { blockCountY = value; }
        }

        double averageDifSource;

        public double AverageDifSource
        {
            get { return averageDifSource; }
            set { averageDifSource = value; }
        }

        double averageDifCorrect;

        public double AverageDifCorrect
        {
            get { return averageDifCorrect; }
            set { averageDifCorrect = value; }
        }

        double fillRate;

        public double FillRate
        {
            get { return fillRate; }
            set { fillRate = value; }
        }
    }
}
