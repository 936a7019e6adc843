using System.Linq;
using Intel.DAL.Common.IState;
using Intel.DAL.Common.IState.Snl;
using Xunit;

namespace Snl.Tests
{
    public class NavigationTests
    {
        private static string[] paths( System.Collections.Generic.IEnumerable<IStateNav> navs )
        {
            return navs.Select( nav => nav.Path ).ToArray();
        }

        [Fact]
        public void PathSelectsOneNodeOrASlice()
        {
            SnlParser parser = new SnlParser();
            Assert.Equal( "system[0].cpu[1].reg[2].hi[0]", parser.SelectSingleNode( TestTree.Root(), "cpu[1].reg[2].hi" ).Path );
            Assert.Equal( new[] { "system[0].cpu[1].reg[1]", "system[0].cpu[1].reg[2]" }, paths( parser.Select( TestTree.Root(), "cpu[1].reg['1:2']" ) ) );
        }
    }
}
