using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.AdministrationTool;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// An enum member that is a second name of another value makes Enum.GetValues list that value
    /// twice; the lists and tables the programs build from the ModelData enums hold each value once.
    /// </summary>
    public class EnumAliasTests
    {
        [Fact]
        public void LensEditorOffersEachImmersionOnce()
        {
            var immersions = new ObjectiveLensEditorItemViewModel().Immersions;

            Assert.Equal(immersions.Distinct().Count(), immersions.Length);
            Assert.Contains(ImmersionType.Water, immersions);
        }

        /// <summary>
        /// The ImageJ montage macro keys a table by every Z-stack mode; in Z montage mode the
        /// centre-slices channels keep the centre and the others take the whole stack.
        /// </summary>
        [Fact]
        public void MontageMacroGivesEachChannelItsZStackMode()
        {
            var channels = new List<Channel>
            {
                new Channel { ZParameter = new ZParameter { ZStackMode = EChannelZStackMode.CenterNSlices } },
                new Channel { ZParameter = new ZParameter { ZStackMode = EChannelZStackMode.Center1 } },
            };

            string macro = ImagejMontageMacroLib.GetZStackModeFunc(channels, true, false);

            Assert.Contains("if(\"C1\" == ch){ retStr = \"Center\"; }", macro);
            Assert.Contains("else if(\"C2\" == ch){ retStr = \"All\"; }", macro);
        }
    }
}
