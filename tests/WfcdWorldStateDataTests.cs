using System.Collections.Generic;
using Xunit;

namespace WarframeClock.Tests
{
    public class WfcdWorldStateDataTests
    {
        [Fact]
        public void FindsNodesByTagAndByName()
        {
            var cerberus = WfcdWorldStateData.GetSolNode("SolNode43");
            Assert.Equal("Cerberus (Pluto)", cerberus.Location);
            Assert.Equal("Pluto/Cerberus", cerberus.LocationCompact);

            Assert.Equal("Tycho (Lua)", WfcdWorldStateData.GetSolNodeByName("Lua", "Tycho").Location);

            Assert.Throws<KeyNotFoundException>(() => WfcdWorldStateData.GetSolNode("SolNodeUnknown"));
        }
    }
}
