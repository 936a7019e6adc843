/*
 * Exercises SnlParser navigation over the tree built by TestTree: path steps with instance slices,
 * keywords such as _parent and _children, _where filters, moves in place, and the error messages
 * the parser raises. Each test builds a fresh tree through TestTree.Root(), so no state carries
 * between tests. paths() flattens navigator results to full paths for comparison.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.DAL.Common.IState;
using Intel.DAL.Common.IState.Snl;
using Xunit;

namespace Snl.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Lists each navigator's full path in the order given, so the asserts also check result
        /// order.
        /// </summary>
        private static string[] paths( IEnumerable<IStateNav> navs )
        {
            return navs.Select( nav => nav.Path ).ToArray();
        }

        [Fact]
        public void PathSelectsOneNodeOrASlice()
        {
            SnlParser parser = new SnlParser();
            // A step without an index takes instance 0, so hi becomes hi[0]. The quoted '1:2'
            // slice on the next line selects instances 1 and 2 inclusive.
            Assert.Equal( "system[0].cpu[1].reg[2].hi[0]", parser.SelectSingleNode( TestTree.Root(), "cpu[1].reg[2].hi" ).Path );
            Assert.Equal( new[] { "system[0].cpu[1].reg[1]", "system[0].cpu[1].reg[2]" }, paths( parser.Select( TestTree.Root(), "cpu[1].reg['1:2']" ) ) );
            // Evaluate on a bare name returns both cpu nodes, while SelectSingleNode on the same
            // text keeps only the first, cpu[0]. Instances also read as hex, so cpu[0x1] is
            // cpu[1].
            Assert.Equal( new[] { "system[0].cpu[0]", "system[0].cpu[1]" }, paths( parser.Evaluate( TestTree.Root(), "cpu" ).AsCollNav ) );
            Assert.Equal( "system[0].cpu[0]", parser.SelectSingleNode( TestTree.Root(), "cpu" ).Path );
            Assert.Equal( "system[0].cpu[1].reg[3]", parser.SelectSingleNode( TestTree.Root(), "cpu[0x1].reg[3]" ).Path );
        }

        [Fact]
        public void KeywordsMoveThroughTheTree()
        {
            SnlParser parser = new SnlParser();
            IStateNav hi = TestTree.Node( "cpu[0].reg[2].hi" );
            // From hi, _deviceroot stops at cpu[0], the nearest node flagged as a device, whereas
            // _superroot goes on to system[0].
            Assert.Equal( "system[0].cpu[0].reg[2]", parser.Evaluate( hi, "_parent" ).AsNav.Path );
            Assert.Equal( "system[0]", parser.Evaluate( hi, "_superroot" ).AsNav.Path );
            Assert.Equal( "system[0].cpu[0]", parser.Evaluate( hi, "_deviceroot" ).AsNav.Path );
            // Children come back in the order they were added, lo before hi, so _children[0] on
            // the next line is lo.
            Assert.Equal( new[] { "system[0].cpu[0].reg[2].lo[0]", "system[0].cpu[0].reg[2].hi[0]" }, paths( parser.Evaluate( hi, "_parent._children" ).AsCollNav ) );
            Assert.Equal( "system[0].cpu[0].reg[2].lo[0]", parser.Evaluate( hi, "_parent._children[0]" ).AsNav.Path );
            // The double-quoted argument wraps a quoted list '0,3', which picks instances 0 and 3
            // only, not the range between them.
            Assert.Equal( new[] { "system[0].cpu[1].reg[0]", "system[0].cpu[1].reg[3]" }, paths( parser.Evaluate( TestTree.Root(), "cpu[1]._children[\"'0,3'\"]" ).AsCollNav ) );
            Assert.Equal( 2, parser.Select( TestTree.Root(), "_node('cpu')" ).Count );
            Assert.IsType<SnlNullResult>( parser.Evaluate( hi, "_null" ) );
            // The root has no parent, so _parent yields an empty list instead of throwing.
            Assert.Empty( parser.Select( TestTree.Root(), "_parent" ) );
        }

        [Fact]
        public void WhereKeepsTheNodesWhosePredicateHolds()
        {
            SnlParser parser = new SnlParser();
            // Only even register instances carry enabled=true in TestTree, so reg[0] and reg[2]
            // pass.
            Assert.Equal( new[] { "system[0].cpu[0].reg[0]", "system[0].cpu[0].reg[2]" }, paths( parser.Select( TestTree.Root(), "cpu[0]._children._where(\"_gettagval('enabled')\")" ) ) );
            // The filter keeps reg[0] under each cpu, and _parent then maps each survivor to its
            // own cpu.
            Assert.Equal( new[] { "system[0].cpu[0]", "system[0].cpu[1]" }, paths( parser.Select( TestTree.Root(), "_findalldown('reg')._where('_instance == 0')._parent" ) ) );
        }

        [Fact]
        public void MoveToNodeMovesTheCallersNavigator()
        {
            SnlParser parser = new SnlParser();
            IStateNav nav = TestTree.Root();
            Assert.True( parser.MoveToNode( nav, "cpu[1].reg[3]" ) );
            Assert.Equal( "system[0].cpu[1].reg[3]", nav.Path );
            // A failed move returns false and leaves the navigator where the last successful move
            // put it.
            Assert.False( parser.MoveToNode( nav, "nothing" ) );
            Assert.Equal( "system[0].cpu[1].reg[3]", nav.Path );
        }

        [Fact]
        public void SelectionsRejectTextLeftAfterNavigation()
        {
            SnlParser parser = new SnlParser();
            // Select and SelectSingleNode return nodes, so an expression ending in a property such
            // as _name is expected to throw.
            Assert.Throws<System.Exception>( () => parser.Select( TestTree.Root(), "cpu[0]._name" ) );
            Assert.Throws<System.Exception>( () => parser.SelectSingleNode( TestTree.Root(), "cpu[0]._name" ) );
        }

        [Fact]
        public void MistakesGiveTheLibrarysOwnMessage()
        {
            SnlParser parser = new SnlParser();
            IStateNav root = TestTree.Root();
            // Each check matches only a fragment of the library's message, so changing that
            // wording breaks these tests. The quote check is triggered by the unclosed 'reg.
            Assert.Contains( "Invalid nesting of quotes", Assert.ThrowsAny<System.Exception>( () => parser.Evaluate( root, "_findalldown('reg)" ) ).Message );
            Assert.Contains( "'_find' was not a recognized function", Assert.ThrowsAny<System.Exception>( () => parser.Evaluate( root, "_findsideways('reg')" ) ).Message );
            Assert.Contains( "did not match any keyword", Assert.ThrowsAny<System.Exception>( () => SnlParser.TestPredicate( root, "_unknown > 1" ) ).Message );
            Assert.Contains( "index 9 s out of range", Assert.ThrowsAny<System.Exception>( () => parser.Evaluate( root, "_children[9]" ) ).Message );
            Assert.Contains( "wildcards are not legal", Assert.ThrowsAny<System.Exception>( () => parser.Evaluate( root, "cpu[*]" ) ).Message );
            // Both the segment constructor and the bits-merging helper reject a trailing '.'.
            Assert.Contains( "ends with a '.'", Assert.ThrowsAny<System.Exception>( () => new SnlSimpleExpressionSegments( "a.b." ) ).Message );
            Assert.Contains( "ends with a '.'", Assert.ThrowsAny<System.Exception>( () => Utils.MergeBitsAndAddressAtEndOfSnlExpr( "a._bits('3:0')." ) ).Message );
        }
    }
}
