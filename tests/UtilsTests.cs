/*
 * Covers the Utils text helpers and SnlParser's list filters. The helpers split node ids, unwrap
 * _node(...), skip quoted text, scan to a character and merge trailing _bits calls. Several
 * helpers take the scan position by ref, and the tests check where that position ends as well as
 * the text returned.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;
using Intel.DAL.Common.IState.Snl;
using Xunit;

namespace Snl.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void SplitsNodeIds()
        {
            string name;
            int instance;
            Utils.SplitNodeId( "reg[12]", out name, out instance );
            Assert.Equal( ("reg", 12), (name, instance) );
            Utils.SplitNodeId( "reg", out name, out instance );
            // With no brackets the instance comes back as -1. Empty brackets throw.
            Assert.Equal( ("reg", -1), (name, instance) );
            Assert.ThrowsAny<System.Exception>( () => Utils.SplitNodeId( "reg[]", out name, out instance ) );

            IndexList instances;
            // A quoted range inside the brackets is read as an IndexList rather than a single
            // instance.
            Utils.SplitNodeId( "reg['3:1']", out name, out instances );
            Assert.Equal( ("reg", "3:1"), (name, instances.ToString()) );
        }

        [Fact]
        public void ExpressionTextHelpers()
        {
            Assert.Equal( "abc", Utils.ExtractRawNodeNameFromWrapper( "_node('abc')" ) );
            Assert.Equal( "abc", Utils.ExtractRawNodeNameFromWrapper( "abc" ) );

            int index = 2;
            // Index 2 is the opening single quote. The double quotes inside do not end the string,
            // and the index ends at 8, the closing quote.
            Assert.Equal( "b\"c\"d", Utils.SkipQuotedString( "a('b\"c\"d')", ref index ) );
            Assert.Equal( 8, index );
            index = 2;
            Assert.ThrowsAny<System.Exception>( () => Utils.SkipQuotedString( "a('bc", ref index ) );

            index = 0;
            Assert.Equal( "abc", Utils.SkipUntil( "abc.def", ref index, '.' ) );
            Assert.Equal( 3, index );
            // index is still 3 here, the end of "abc", and no '.' follows, so the scan throws.
            Assert.ThrowsAny<System.Exception>( () => Utils.SkipUntil( "abc", ref index, '.' ) );
        }

        [Fact]
        public void MergesTrailingBitsIntoOne()
        {
            // Bits 1:0 of the range 7:4 are bits 5:4.
            Assert.Equal( "a._bits('5:4')", Utils.MergeBitsAndAddressAtEndOfSnlExpr( "a._bits('7:4')._bits('1:0')" ) );
            // The _value step is dropped, and the merged range keeps the first call's double
            // quotes.
            Assert.Equal( "a.b._bits(\"3:0\")", Utils.MergeBitsAndAddressAtEndOfSnlExpr( "a.b._value._bits(\"7:0\")._bits('3:0')" ) );
            Assert.Equal( "a._name._bits('3:0')", Utils.MergeBitsAndAddressAtEndOfSnlExpr( "a._name._bits('3:0')" ) );
            Assert.Equal( "a.b", Utils.MergeBitsAndAddressAtEndOfSnlExpr( "a.b" ) );
        }

        [Fact]
        public void FiltersAndSlicesNodeLists()
        {
            List<IStateNav> regs = new SnlParser().Select( TestTree.Root(), "cpu[0]._children" );
            // A null predicate or an empty slice returns the same list instance, not a copy.
            Assert.Same( regs, SnlParser.GetMatchPredicate( regs, null ) );
            Assert.Same( regs, SnlParser.GetSlices( regs, string.Empty ) );
            // Items come back in slice order: 2, 3, then 0.
            Assert.Equal( new[] { 2, 3, 0 }, SnlParser.GetSlices( regs, "2:3,0" ).Select( nav => nav.Instance ) );
        }
    }
}
