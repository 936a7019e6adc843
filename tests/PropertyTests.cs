/*
 * Reads node properties through SnlParser.Evaluate from a fresh root and checks how each
 * ISnlResult converts: to BitData, text, int, bool, navigator, tag list or the underlying object.
 * The last test shows that a property read on a multi-node selection gives one result per node.
 */
using System.Linq;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;
using Intel.DAL.Common.IState.Snl;
using Xunit;

namespace Snl.Tests
{
    public class PropertyTests
    {
        /// <summary>
        /// Starts from a new TestTree root on each call.
        /// </summary>
        private static ISnlResult evaluate( string snl )
        {
            return new SnlParser().Evaluate( TestTree.Root(), snl );
        }

        [Fact]
        public void ValuePropertiesConvertAsTheirResultClassSays()
        {
            ISnlResult value = evaluate( "cpu[0].reg[2]._value" );
            Assert.Equal( new BitData( 8, 0x32 ), value.AsBitData );
            // reg[2]'s value is the 8-bit 0x32, and as text it prints in hex.
            Assert.Equal( "0x32", value.AsString );
            Assert.Equal( 0x32, value.AsInt );
            Assert.Equal( 0x32, evaluate( "cpu[0].reg[2]._int" ).AsInt );
            Assert.True( evaluate( "cpu[0].reg[2]._bool" ).AsBool );
            Assert.Equal( "2", evaluate( "cpu[0].reg[2]._string" ).AsString );
            // These are the two nibbles of 0x32: bits 7:4 give 3 and bits 3:0 give 2.
            Assert.Equal( 3, evaluate( "cpu[0].reg[2]._bits('7:4')" ).AsInt );
            Assert.Equal( 2, evaluate( "cpu[0].reg[2]._bits('3:0')" ).AsInt );
        }

        [Fact]
        public void NodeProperties()
        {
            Assert.Equal( "reg", evaluate( "cpu[0].reg[1]._name" ).AsString );
            Assert.Equal( "reg[1]", evaluate( "cpu[0].reg[1]._id" ).AsString );
            Assert.Equal( "system[0].cpu[0].reg[1]", evaluate( "cpu[0].reg[1]._path" ).AsString );
            Assert.Equal( 1, evaluate( "cpu[0].reg[1]._instance" ).AsInt );
            Assert.Equal( "register 1", evaluate( "cpu[0].reg[1]._description" ).AsString );
            // CustomId is 100 plus the cpu instance, so cpu[1] gives 101.
            Assert.Equal( 101, evaluate( "cpu[1]._customid" ).AsInt );
            // _device from hi goes up to the enclosing cpu device node.
            Assert.Equal( "system[0].cpu[0]", evaluate( "cpu[0].reg[1].hi._device" ).AsNav.Path );
            Assert.Equal( new[] { "enabled" }, evaluate( "cpu[0].reg[1]._tags" ).AsCollString );
            Assert.True( evaluate( "cpu[0].reg[1]._hastag('enabled')" ).AsBool );
            Assert.Equal( "false", evaluate( "cpu[0].reg[1]._gettagval('enabled')" ).AsString );
            Assert.True( evaluate( "cpu[0].reg[1]._bitmatch('0xF0','0x30')" ).AsBool );
            Assert.False( evaluate( "cpu[0].reg[1]._bitmatch('0x30')" ).AsBool );
            // Only system[0] is a root and only lo and hi are leaves, so cpu[0] is not a root and
            // reg[1] is not a leaf.
            Assert.Equal( new bool?[] { false, false, true, true }, new[] { "cpu[0].reg[1]._isleaf", "cpu[0]._isroot", "cpu[0]._isdevicenode", "cpu[0].reg[1].lo._isleaf" }.Select( snl => evaluate( snl ).AsBool ) );
            Assert.Equal( 8, evaluate( "cpu[0].reg[1]._size" ).AsInt );
            // hi maps into bits 7:4 of its register, so its offset is 4, and _map returns that
            // list as text.
            Assert.Equal( 4, evaluate( "cpu[0].reg[1].hi._offset" ).AsInt );
            Assert.Equal( "7:4", evaluate( "cpu[0].reg[1].hi._map" ).AsString );
            Assert.IsType<StateNode>( evaluate( "cpu[0].reg[1]._object" ).AsObj );
            // The 0x10 offset in the address argument reads back as 16.
            Assert.Equal( 16, ( (SnlAddressableStateArgs)evaluate( "cpu[0].reg[1]._address('0x10,4')" ).AsObj ).OffsetInt32 );
        }

        [Fact]
        public void CollectionContextGivesOneResultPerNode()
        {
            ISnlResult values = evaluate( "cpu[1].reg['1:2']._value" );
            // AsInt on the two-node result gives 2, the number of results, while AsColl yields
            // each register's own value.
            Assert.Equal( 2, values.AsInt );
            Assert.Equal( new[] { 0x31, 0x32 }, values.AsColl.Select( r => r.AsInt ) );
            // Instances come back as text.
            Assert.Equal( new[] { "0", "2" }, evaluate( "cpu[0]._children[\"'0,2'\"]._instance" ).AsColl.Select( r => r.AsString ) );
        }
    }
}
