/*
 * Builds a 27-node test tree and a navigator over it, and finds single nodes in it with SnlParser.
 * Each call to Root() builds a new tree, and Node() runs a parser path from a new root, so tests
 * never share or change one another's nodes.
 */
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;
using Intel.DAL.Common.IState.Snl;

namespace Snl.Tests
{
    /// <summary>
    /// system[0] > cpu[0..1] (device nodes) > reg[0..3] (8 bits, 0x30 + instance, tagged
    /// enabled=true on even instances and false on odd ones) > lo (bits 3:0) and hi (bits 7:4).
    /// </summary>
    static class TestTree
    {
        internal static IStateNav Root()
        {
            StateNode root = new StateNode( "system", 0, new BitData( 32, 0 ) );
            for( int c = 0; c < 2; c++ )
            {
                // Only cpu nodes are marked as devices, and _deviceroot and _device stop at these
                // nodes.
                StateNode cpu = root.Add( new StateNode( "cpu", c, new BitData( 32, 0 ) ) { IsDeviceNode = true, CustomId = 100 + c } );
                for( int r = 0; r < 4; r++ )
                {
                    StateNode reg = cpu.Add( new StateNode( "reg", r, new BitData( 8, 0x30 + r ) ) { Description = "register " + r } );
                    reg.Tags["enabled"] = ( r % 2 == 0 ) ? "true" : "false";
                    // lo holds r and hi always holds 3, so each register's value 0x30 + r matches
                    // its two nibbles.
                    reg.Add( new StateNode( "lo", 0, new BitData( 4, r ) ) { MapIntoParent = new IndexListStandard( "3:0" ) } );
                    reg.Add( new StateNode( "hi", 0, new BitData( 4, 3 ) ) { MapIntoParent = new IndexListStandard( "7:4" ) } );
                }
            }
            return new StateNav( root );
        }

        /// <summary>
        /// The path is written below system[0], for example "cpu[0].reg[1]".
        /// </summary>
        internal static IStateNav Node( string path )
        {
            return new SnlParser().SelectSingleNode( Root(), path );
        }
    }
}
