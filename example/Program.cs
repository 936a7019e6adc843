// Evaluates SNL expressions on a small state tree built with the in-memory stand-in from stubs/:
// two cpus, each with registers reg[0..3] (0x30 + instance) and fields lo (bits 3:0) and hi (7:4).
using System;
using System.Linq;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;
using Intel.DAL.Common.IState.Snl;

class Program
{
    static void Main( string[] args )
    {
        StateNode root = new StateNode( "system", 0, new BitData( 32, 0 ) );
        for( int c = 0; c < 2; c++ )
        {
            // Marking the cpu nodes as devices lets MoveUpToFirstDeviceNode stop at them.
            StateNode cpu = root.Add( new StateNode( "cpu", c, new BitData( 32, 0 ) ) { IsDeviceNode = true } );
            for( int r = 0; r < 4; r++ )
            {
                StateNode reg = cpu.Add( new StateNode( "reg", r, new BitData( 8, 0x30 + r ) ) );
                // Each register gets two 4-bit fields. For r = 2 the register holds 0x32, whose
                // bits 7:4 are 3 and bits 3:0 are 2, the same values as hi and lo.
                reg.Add( new StateNode( "lo", 0, new BitData( 4, r ) ) { MapIntoParent = new IndexListStandard( "3:0" ) } );
                reg.Add( new StateNode( "hi", 0, new BitData( 4, 3 ) ) { MapIntoParent = new IndexListStandard( "7:4" ) } );
            }
        }

        // Command-line arguments, when given, replace the three sample expressions.
        string[] expressions = args.Length > 0 ? args
            : new[] { "cpu[1].reg[2]", "_findalldown('reg', where='_instance > 2')", "cpu[0].reg[3].hi._value" };
        SnlParser parser = new SnlParser();
        foreach( string expression in expressions )
        {
            try
            {
                // Each expression starts from a fresh navigator on the root, so a move made while
                // evaluating one expression cannot carry into the next.
                ISnlResult result = parser.Evaluate( new StateNav( root ), expression );
                // Node results print as their paths, for example system[0].cpu[1].reg[2].
                // Collections of other results print each item's text.
                string text = ( result is SnlNavResult || result is SnlCollNavResult )
                    ? string.Join( ", ", result.AsCollNav.Select( nav => nav.Path ) )
                    : ( result is SnlCollObjResult ) ? string.Join( ", ", result.AsColl.Select( r => r.AsString ) )
                    : result.AsString ?? "(null)";
                Console.WriteLine( "{0} => {1}", expression, text );
            }
            catch( Exception ex )
            {
                // A failing expression prints its message and the loop goes on to the next one.
                Console.WriteLine( "{0} => error: {1}", expression, ex.Message );
            }
        }
    }
}
