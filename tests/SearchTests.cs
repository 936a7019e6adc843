/*
 * Exercises the _find family of searches against TestTree: down walks, up walks, up-then-down
 * walks and leaf searches. It also covers the named parameters where, slice, depth, height, start,
 * index, upstart and downstart. ids() evaluates an expression from the root or from a chosen node
 * and strips the "system[0]." prefix, so expected values read as paths below the root, in result
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.DAL.Common.IState;
using Intel.DAL.Common.IState.Snl;
using Xunit;

namespace Snl.Tests
{
    public class SearchTests
    {
        /// <summary>
        /// A leaf three levels below the root, used as the start of the up searches.
        /// </summary>
        private const string HI = "cpu[0].reg[2].hi";

        /// <summary>
        /// The ids of the nodes an expression selects from the root or from the node at start.
        /// </summary>
        private static string[] ids( string snl, string start = null )
        {
            IStateNav nav = ( null == start ) ? TestTree.Root() : TestTree.Node( start );
            return new SnlParser().Evaluate( nav, snl ).AsCollNav.Select( n => n.Path.Replace( "system[0].", "" ) ).ToArray();
        }

        [Fact]
        public void DownSearches()
        {
            // '*' matches the cpus one level down, and the plain down search returns only those.
            Assert.Equal( new[] { "cpu[0]", "cpu[1]" }, ids( "_finddown('*')" ) );
            // The tree has 27 nodes. The whole-tree search returns 26, all except the root it
            // starts from.
            Assert.Equal( 26, ids( "_findalldown('*')" ).Length );
            Assert.Equal( new[] { "cpu[0].reg[2]", "cpu[0].reg[3]", "cpu[1].reg[2]", "cpu[1].reg[3]" }, ids( "_findalldown('reg*', where='_instance > 1')" ) );
            Assert.Equal( new[] { "cpu[0].reg[2]" }, ids( "_findfirstdown('reg', where='_instance == 2')" ) );
            // lo sits three levels below the root, beyond depth 2, so nothing is found.
            Assert.Empty( ids( "_findfirstdown('lo', depth=2)" ) );
            // start=0 lets the starting node itself match.
            Assert.Equal( new[] { "cpu[0]" }, ids( "_findfirstdown('cpu', start=0)", "cpu[0]" ) );
            // Slices pick by instance, one slice group after another: instances 1 and 2 across
            // both cpus first, then instance 0.
            Assert.Equal( new[] { "cpu[0].reg[1]", "cpu[0].reg[2]", "cpu[1].reg[1]", "cpu[1].reg[2]", "cpu[0].reg[0]", "cpu[1].reg[0]" }, ids( "_findalldown('reg', slice='1:2,0')" ) );
        }

        [Fact]
        public void UpSearches()
        {
            Assert.Equal( new[] { "cpu[0]" }, ids( "_findfirstup('cpu')", HI ) );
            // Up searches list ancestors nearest first and leave out the start unless start=0 is
            // given, as two lines down.
            Assert.Equal( new[] { "cpu[0].reg[2]", "cpu[0]", "system[0]" }, ids( "_findup('*')", HI ) );
            Assert.Equal( new[] { "cpu[0].reg[2]", "cpu[0]" }, ids( "_findallup('*', height=2)", HI ) );
            Assert.Equal( new[] { "cpu[0].reg[2].hi[0]" }, ids( "_findallup('hi', start=0)", HI ) );
            // index=0 drops reg[2] and keeps the instance-0 ancestors.
            Assert.Equal( new[] { "cpu[0]", "system[0]" }, ids( "_findallup('*', index=0)", HI ) );
        }

        [Fact]
        public void UpDownSearches()
        {
            // One level up from hi reaches reg[2], and the down walk from there finds its lo
            // sibling.
            Assert.Equal( new[] { "cpu[0].reg[2].lo[0]" }, ids( "_findallupdown('lo', height=1)", HI ) );
            Assert.Equal( "cpu[0].reg[2].lo[0]", ids( "_findupdown('lo')", HI ).First() );
            Assert.Equal( new[] { "cpu[0].reg[3]" }, ids( "_findfirstupdown('reg', where='_instance == 3')", HI ) );
            // With these offsets the search reaches both cpu nodes, including cpu[1], which is not
            // on the path above hi.
            Assert.Equal( new[] { "cpu[0]", "cpu[1]" }, ids( "_findupdown('cpu', upstart=2, downstart=0)", HI ) );
            // depth=0 and index=2 narrow the result to reg[2] itself.
            Assert.Equal( new[] { "cpu[0].reg[2]" }, ids( "_findallupdown('reg', upstart=1, downstart=0, depth=0, index=2)", HI ) );
        }

        [Fact]
        public void LeafSearchesTakeTheirParameters()
        {
            Assert.Equal( 16, ids( "_findleafnodes()" ).Length );
            string[] lo = ids( "_findleafnodes(match='lo')" );
            Assert.Equal( 8, lo.Length );
            Assert.All( lo, id => Assert.EndsWith( "lo[0]", id ) );
            // All eight hi leaves hold 3, and the two lo leaves of reg[3] hold 3, giving 10 values
            // above 2.
            Assert.Equal( 10, ids( "_findleafnodes(where='_value > 2')" ).Length );
            Assert.Equal( new[] { "cpu[0].reg[3].lo[0]", "cpu[1].reg[3].lo[0]" }, ids( "_findleafnodes(match='lo', where='_value > 2')" ) );
            // Every leaf has instance 0, so slice '0' keeps all 16.
            Assert.Equal( 16, ids( "_findleafnodes(match=none, slice='0')" ).Length );
        }

        [Fact]
        public void NoneParametersAddNothing()
        {
            string[] all = ids( "_findalldown('reg')" );
            Assert.Equal( 8, all.Length );
            // 'none', quoted or bare, adds no filter, so each list equals the unfiltered one.
            Assert.Equal( all, ids( "_findalldown('reg', where='none')" ) );
            Assert.Equal( all, ids( "_findalldown('reg', slice='none')" ) );
            Assert.Equal( all, ids( "_findalldown('reg', slice=none, where=\"none\")" ) );
        }

        [Fact]
        public void IntegerParametersReadHexBinaryAndDecimal()
        {
            Assert.Equal( 4, ids( "_findalldown('reg', depth=1)", "cpu[0]" ).Length );
            Assert.Equal( 4, ids( "_findalldown('reg', depth=0x1)", "cpu[0]" ).Length );
            // 0y10 is binary 2. The 0n3 on the next line is decimal 3.
            Assert.Equal( new[] { "cpu[0].reg[2]", "cpu[1].reg[2]" }, ids( "_findalldown('reg', index=0y10)" ) );
            Assert.Equal( ids( "_findalldown('reg', index=0n3)" ), ids( "_findalldown('reg', index=3)" ) );
        }

        [Fact]
        public void MatchStringsTakeWildcardInstancesAndNodeDescriptors()
        {
            Assert.Equal( 8, ids( "_findalldown('reg[*]')" ).Length );
            Assert.Equal( new[] { "cpu[0].reg[1]", "cpu[1].reg[1]" }, ids( "_findalldown('reg[?]', where='_instance == 1')" ) );
            // Every instance is a single digit, so a two-character instance pattern matches
            // nothing.
            Assert.Empty( ids( "_findalldown('reg[1?]')" ) );
            // A _node wrapper around the name matches the same nodes as the bare string.
            Assert.Equal( ids( "_findalldown('reg')" ), ids( "_findalldown(_node('reg'))" ) );
        }
    }
}
