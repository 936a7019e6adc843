/*
 * Checks how SNL text is split into a navigation part and trailing property parts. It covers
 * SnlParser's splitting helpers, SnlSimpleExpressionSegments with its query words, merged bit
 * ranges and address, and SnlAddressableStateArgs reading either an offset and size or an address
 * string. ToString output is compared exactly, so its field order and quoting are fixed by these
 * tests.
 */
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState.Snl;
using Xunit;

namespace Snl.Tests
{
    public class SegmentTests
    {
        [Fact]
        public void SplitsNavigationFromProperty()
        {
            // The range written '4:7' comes back as '7:4', and the leading underscore of _bits is
            // dropped.
            Assert.Equal( new[] { "cpu[0].reg[1]", "bits", "7:4" }, new SnlParser().SplitSnlString( TestTree.Root(), "cpu[0].reg[1]._bits('4:7')" ) );
            Assert.Equal( new[] { "gettagval", "enabled" }, SnlParser.SplitPropertyString( "_gettagval('enabled')" ) );
            string navigation, query;
            // Only the first property, _name, is returned as the query, not _value.
            SnlSimpleExpressionSegments.SplitSnlStr( "a.b._name._value", out navigation, out query );
            Assert.Equal( "a.b", navigation );
            Assert.Equal( "_name", query );
        }

        [Fact]
        public void SegmentsCollectQueryWordsBitsAndAddress()
        {
            // Successive query words are joined without a separator.
            Assert.Equal( "Navigation='a.b'; Query='_name_value'; ", new SnlSimpleExpressionSegments( "a.b._name._value" ).ToString() );
            Assert.Equal( "Navigation='a.b'; Query='_name'; Bits='3:0'; ", new SnlSimpleExpressionSegments( "a.b._name._bits('3:0')" ).ToString() );
            // Bits 3:0 of bits 7:0 merge into the single range 3:0.
            Assert.Equal( "Navigation='a.b'; Bits='3:0'; ", new SnlSimpleExpressionSegments( "a.b._bits('7:0')._bits('3:0')" ).ToString() );
            // _other is not taken as a query word, so it stays in the navigation.
            Assert.Equal( "Navigation='a.b._other'; Query='_name'; ", new SnlSimpleExpressionSegments( "a.b._other._name" ).ToString() );
            Assert.Equal( 16, new SnlSimpleExpressionSegments( "a._address(0x10,4)" ).Address.OffsetInt32 );

            SnlSimpleExpressionSegments segments = new SnlSimpleExpressionSegments( "a._name" );
            // Init replaces the earlier contents. Bit 0 of 5:4 is bit 4.
            segments.Init( "b._bits('5:4')._bits('0')" );
            Assert.Equal( "Navigation='b'; Bits='4'; ", segments.ToString() );
        }

        [Fact]
        public void SegmentsCompareTheirMatchableParts()
        {
            SnlSimpleExpressionSegments segments = new SnlSimpleExpressionSegments( "a._name._bits('3:0')" );
            // Bit ranges compare regardless of their order, so 3:0 matches 0:3.
            Assert.True( segments.MembersAreEqual( new SnlSimpleExpressionSegments( "a._name._bits('0:3')" ) ) );
            Assert.False( segments.MembersAreEqual( new SnlSimpleExpressionSegments( "a._name._bits('3:1')" ) ) );
            Assert.False( segments.MembersAreEqual( new SnlSimpleExpressionSegments( "a._id._bits('3:0')" ) ) );
            // Offset 0x10 with size 4 covers bits 16 through 19, so it equals the address string
            // '19:16'.
            Assert.True( new SnlSimpleExpressionSegments( "a._address(0x10,4)" ).MembersAreEqual( new SnlSimpleExpressionSegments( "a._address('19:16')" ) ) );
            Assert.False( segments.MembersAreEqual( null ) );
        }

        [Fact]
        public void AddressArgumentsReadOffsetSizeOrAnAddressString()
        {
            SnlAddressableStateArgs offsetAndSize = new SnlAddressableStateArgs( "0x10,4" );
            Assert.Equal( "Size='4'; OffsetInt32='16'; OffsetInt64='null'; AddressString='null'; ", offsetAndSize.ToString() );
            // Offsets compare by value whether written in hex or decimal. Equals separates the
            // offset-and-size form from an address string, while EqualsAddress compares the bits
            // covered.
            Assert.True( offsetAndSize.Equals( new SnlAddressableStateArgs( "16,4" ) ) );
            Assert.False( offsetAndSize.Equals( new SnlAddressableStateArgs( "'19:16'" ) ) );
            Assert.True( offsetAndSize.EqualsAddress( new SnlAddressableStateArgs( "'19:16'" ) ) );
            // An offset beyond Int32 range is kept in OffsetInt64.
            Assert.Equal( 4294967296L, new SnlAddressableStateArgs( "0x100000000,4" ).OffsetInt64 );

            IndexList list;
            Assert.True( offsetAndSize.TryMakeIndexList( out list ) );
            Assert.Equal( "19:16", list.ToString() );
            Assert.False( new SnlAddressableStateArgs( "'not a list'" ).TryMakeIndexList( out list ) );

            // Slice positions count from the offset, so 3:2 of 19:16 is 19:18. Size is cleared
            // once the result is held as an address string.
            offsetAndSize.Slice( new IndexListStandard( "3:2" ) );
            Assert.Equal( "19:18", offsetAndSize.AddressString );
            Assert.Null( offsetAndSize.Size );

            // An empty string clears the address.
            offsetAndSize.Init( "" );
            Assert.Null( offsetAndSize.AddressString );
        }
    }
}
