using System;
using Welbetor.LS.ICM.WpfControlLib;
using Xunit;

namespace Welbetor.Tests
{
    public class TileCordinatorTests
    {
        [Fact]
        public void SixTiles_InAWideWindow_GoThreeByTwo_AndFillItsHeight()
        {
            var tc = new TileCordinator { N = 6, WindowWidth = 900, WindowHeight = 400, OriginalChildWidth = 100, OriginalChildHeight = 100 };

            // Three by two tiles at 200 fill the 400 height and use 600 of the 900 width; 900 / 3
            // = 300 would allow more, so the height sets the size.
            SizingInf inf = tc.Calculate();

            Assert.Equal(3, inf.ColCount);
            Assert.Equal(2, inf.RowCount);
            Assert.Equal(200.0, inf.SizedChildWidth, 6);
            Assert.Equal(200.0, inf.SizedChildHeight, 6);
        }

        [Fact]
        public void NoTiles_IsRefused()
        {
            var tc = new TileCordinator { N = 0, WindowWidth = 900, WindowHeight = 400, OriginalChildWidth = 100, OriginalChildHeight = 100 };

            // Zero tiles is refused with the parameter named N rather than dividing by zero.
            var ex = Assert.Throws<ArgumentOutOfRangeException>(() => tc.Calculate());
            Assert.Equal("N", ex.ParamName);
        }
    }
}
