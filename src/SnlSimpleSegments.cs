using System;
using System.Collections.Generic;
using System.Text;

using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;

namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// Args that are made with the _address predicate,
    /// which is really still like part of the query
    ///  BUT it is split out when doing SNL class stuff
    /// </summary>
    [Serializable]
    public class SnlAddressableStateArgs
    {
        public SnlAddressableStateArgs()
        {
        }

        public SnlAddressableStateArgs( string argString )
        {
            Init( argString );
        }

        public int? OffsetInt32;
        public long? OffsetInt64;
        public int? Size;
        public string AddressString;

        /// <summary>
        /// uses a human friendly format for assigning the values of an addressable state
        /// </summary>
        /// <param name="argString">
        /// The general form, at this time,
        /// doesn't worry about legal '0x' based syntax e.g. this string
        /// that's what would be in an object instantiation string
        /// minus the '_address=' part of the string
        /// in other words , these may be legal input to the ctor of this class
        /// e.g. "0x10000000,256"
        /// or... "0x2FFF,0xF0"
        /// </param>
        public void Init( string argString )
        {
            // Every field is reset so a second Init never keeps values from an earlier string.
            OffsetInt32 = null;
            OffsetInt64 = null;
            Size = null;
            AddressString = null;

            if( null == argString || "" == argString )
            {
                return;
            }

            // A quoted argument is taken as a literal address string. Trim removes that quote
            // character from both ends, so "'0:7'" becomes "0:7", and the numeric fields stay
            // null.
            char quote = argString[0];
            if( quote == '\'' || quote == '\"' )
            {
                AddressString = argString.Trim( quote );
                return;
            }

            // Empty entries are dropped. The first entry is the offset and the second the size,
            // e.g. "0x2FFF,0xF0"; any further entries are ignored.
            string[] args = argString.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
            // The offset is placed in the 32-bit or 64-bit field as ToInteger32or64 decides.
            DalConvert.ToInteger32or64( args[0].Trim(), out OffsetInt32, out OffsetInt64 );
            if( args.Length > 1 )
            {
               Size = DalConvert.ToI32( args[1].Trim() );
            }
        }
        public override bool Equals( object obj )
        {
            SnlAddressableStateArgs compareTo = obj as SnlAddressableStateArgs;
            if( compareTo != null )
            {
                return compareTo.Size == Size
                    && compareTo.OffsetInt64 == OffsetInt64
                    && compareTo.OffsetInt32 == OffsetInt32
                    && compareTo.AddressString == AddressString;
            }
            return false;
        }// equals


        /// <summary>
        /// When both sides can form an index list, the addressed ranges are compared. An
        /// offset/size form and a string form can then be equal even though Equals says they
        /// differ. Otherwise only the address strings are compared.
        /// </summary>
        public bool EqualsAddress( SnlAddressableStateArgs args)
        {
            IndexList left, right;

            if(    TryMakeIndexList( out left ) 
                && args.TryMakeIndexList(out right) )
            {
                return left.Equals( right );
            }

            return AddressString == args.AddressString;
        }

        /// <summary>
        /// The hash is built from the fields Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine( Size, OffsetInt64, OffsetInt32, AddressString );
        }
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.Append( "Size='" ).Append( Size.HasValue ? Size.Value.ToString() : "null" ).Append( "'; " );
            str.Append( "OffsetInt32='" ).Append( OffsetInt32.HasValue ? OffsetInt32.Value.ToString() : "null" ).Append( "'; " );
            str.Append( "OffsetInt64='" ).Append( OffsetInt64.HasValue ? OffsetInt64.Value.ToString() : "null" ).Append( "'; " );
            str.Append( "AddressString='" ).Append( AddressString == null ? "null" : AddressString ).Append( "'; " );

            return str.ToString();
        }

        /// <summary>
        /// With a Size, only a 32-bit offset yields a list; a 64-bit offset throws instead of
        /// returning false. Without a Size, the address string is tried, and a parse failure
        /// returns false.
        /// </summary>
        public bool TryMakeIndexList( out IndexList indexList )
        {
            indexList = null;

            if( Size.HasValue )
            {
                if( OffsetInt32.HasValue )
                {
                    indexList = new IndexListStandard( OffsetInt32.Value, Size.Value );
                    return true;
                }
                else if( OffsetInt64.HasValue )
                {
                    throw new NotSupportedException( "Can't do Addressable slicing until IndexList gets cleaned up to support both 31 and 63 bits indices" );
                }
            }
            else if( AddressString != null )
            {
                // the address string may not be a valid index list
                try
                {
                    indexList = new IndexListStandard( AddressString, EIndexListFactorySide.RIGHT_SIDE_INCLUSIVE );
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }
        /// <summary>
        /// does what you expect
        /// </summary>
        public void Slice( IndexList slice )
        {
            IndexList addressed;           
            if( TryMakeIndexList( out addressed ) )
            {
                AddressString = addressed.Slice( slice ).ToString();
                
                // force the string version
                Size = null;
                OffsetInt32 = null;
                OffsetInt64 = null;
                return;
            }

            // for now, just throw an exception if we can't
            throw new Exception( "Cannot create an IndexList to slice for this SnlAddressStateArgs" );
        }
    }// end class SnlAddressableStateArgs

    /// <summary>
    /// breaks SNL into its basic segments
    /// </summary>
    [Serializable]
    public class SnlSimpleExpressionSegments
    {
        /// <summary>
        /// used to validate query words
        /// </summary>
        readonly internal static HashSet<string> querySet = new HashSet<string>() 
        { "_address", "_bits", "_value", "_hastag", "_name", "_id", "_instance", "_bitIndices" };
        public SnlSimpleExpressionSegments() { }
        public SnlSimpleExpressionSegments( string snlExpr )
        {
            AssignSegmentsFromExpression( snlExpr );
        }
        public SnlSimpleExpressionSegments( SnlSimpleExpressionSegments segments )
        {
            Navigation = segments.Navigation;
            Query = segments.Query;
            Address = segments.Address;
            Bits = segments.Bits;
        }

        public string Navigation;
        public string Query;
        public SnlAddressableStateArgs Address;
        public IndexList Bits;

        /// <summary>
        /// not EXACTLY an Equality check,
        /// tries to compare the match-able parts of the expression
        /// where the Query, belies the main point of this object
        /// </summary>
        public bool MembersAreEqual( SnlSimpleExpressionSegments against )
        {
            // A null argument is never equal.
            if( null == against )
            {
                return false;
            }

            if( Navigation != against.Navigation )
            {
                return false;
            }

            if( Query != against.Query )
            {
                return false;
            }

            // When both sides have an address they compare by range; otherwise they match only
            // when both are null.
            if( Address != null && against.Address != null )
            {
                if( Address.EqualsAddress( against.Address ) == false )
                {
                    return false;
                }
            }
            else if( Address != against.Address )
            {
                return false;
            }

            // Bit ranges are compared by their string form.
            if( Bits != null && against.Bits != null )
            {
                if( Bits.ToString() != against.Bits.ToString() )
                {
                    return false;
                }
            }
            else if( Bits != against.Bits )
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            if( null != Navigation )
            {
                str.Append( "Navigation='" ).Append( Navigation ).Append( "'; " );
            }

            if( null != Query )
            {
                str.Append( "Query='" ).Append( Query ).Append( "'; " );
            }
            if( null != Address )
            {
                str.Append( "Address='" ).Append( Address ).Append( "'; " );
            }
            if( null != Bits )
            {
                str.Append( "Bits='" ).Append( Bits ).Append( "'; " );
            }
            return str.ToString();
        }

        /// <summary>
        /// The fields are cleared first because parsing assigns only the parts it finds, and Query
        /// is prepended onto any existing value.
        /// </summary>
        public void Init( string snlExpr )
        {
            Navigation  = null;
            Query       = null;
            Address     = null;
            Bits        = null;

            AssignSegmentsFromExpression( snlExpr );
        }

        /// <summary>
        /// Scans right to left. Each trailing '.'-segment that starts with '_' and is in querySet
        /// is consumed; the first segment that fails either test stops the scan, and everything
        /// left of it becomes Navigation. Example: "a.b._bits('0:3')" gives Navigation "a.b" and
        /// Bits parsed from "0:3", with Query left null.
        /// </summary>
        void AssignSegmentsFromExpression( string snlExpr )
        {
            // The leading '.' means a query word at the very start still has a '.' before it. It
            // is also why Navigation is taken from index 1.
            snlExpr = '.' + snlExpr;  // add an extra '.' so state wide queries work i.e. .{_...}

            int tailStart = snlExpr.Length;
            int j, parenDepth = 0;
            int segmentEnd = snlExpr.Length - 1;
            int queryStart = 0;

            string argsStr = "";

            // Null or empty input becomes "." here and is rejected by this check.
            if( snlExpr[ segmentEnd ] == '.' )
            {
                throw new Exception( "SNL expression ends with a '.' --that's bad syntax: " + snlExpr );
            }
            // from right to left
            for( j = segmentEnd; j >= 0; j-- )
            {
                switch( snlExpr[ j ] )
                {
                    case '\'':
                    case '"':
                        // A quoted run is skipped as a whole, so a '.', '(' or ')' inside quotes
                        // is never treated as structure.
                        Utils.SkipQuotedStringBackwards( snlExpr, ref j );
                        continue;

                    // parenDepth counts nested parentheses. Only the outermost ')' sets
                    // queryStart, the last character inside the argument list.
                    case ')':
                        if( parenDepth == 0 )
                        {
                            queryStart = j - 1;
                        }
                        parenDepth++;
                        continue;
                    case '(':
                        parenDepth--;
                        // When the outermost '(' is reached, segmentEnd moves left of it so the
                        // segment name excludes its arguments. argsStr holds the text between the
                        // parentheses, e.g. "'0:3'" for "_bits('0:3')".
                        if( parenDepth == 0 )
                        {
                            segmentEnd = j - 1;
                            int strLen = queryStart - j;
                            argsStr = strLen > 0
                                ? snlExpr.Substring( j + 1, strLen )
                                : "";
                            continue;
                        }
                        else if( parenDepth < 0 )
                        {
                            throw new Exception( "bad parentheses in SNL expression: " + snlExpr );
                        }
                        continue;
                    case '.':
                        break;      // the only reason for this switch thingy
                    default:
                        continue;
                }// switch break on '.' char
                // A segment not starting with '_' is navigation, which ends the query tail.
                if( snlExpr[ j + 1 ] != '_' ) break;// seg found

                string sub = snlExpr.Substring( j + 1, segmentEnd - j );
                // An '_' word that is not in querySet also ends the scan, so it stays part of
                // Navigation.
                if( false == querySet.Contains( sub ) )
                {
                    break;
                }
                switch( sub )
                {
                    case "_bits":
                        {
                            int off = argsStr.Length - 1;
                            // The quotes around the bit range are removed before it is parsed.
                            string bargs = Utils.SkipQuotedStringBackwards( argsStr, ref off ); // skip the quotes
                            if( bargs.Length > 0 )
                            {
                                // throws if the syntax is bad
                                IndexList ibits = new IndexListStandard( bargs, EIndexListFactorySide.RIGHT_SIDE_INCLUSIVE );
                                // Segments are met right to left, so a Bits already set came from
                                // a _bits further right. It is combined with this one through
                                // Slice rather than replacing it.
                                if( Bits != null )
                                {
                                    Bits = ibits.Slice( Bits );
                                }
                                else
                                {
                                    Bits = ibits;
                                }
                            }
                        }// from _bits

                        break;
                    case "_address":
                        {
                            if( argsStr.Length > 0 )
                            {
                                Address = new SnlAddressableStateArgs( argsStr );
                            }
                        }
                        break;

                    default:

                        // c spans from this '.' up to the start of the tail already consumed, so
                        // the whole segment, arguments included, is taken. It is prepended to keep
                        // left-to-right order, with no separator between segments, e.g.
                        // "_name('a')_id(2)".
                        int c = tailStart - j;
                        if( c <= 0 )
                        {
                            throw new Exception( "string contains bad query --double dots or something" );
                        }
                        Query = snlExpr.Substring( j + 1, c - 1 ) + Query;
                        break;
                }// switch the sub query

                // tailStart marks the left edge of the consumed tail, so later segments and
                // Navigation stop before it; segmentEnd ends the next segment's name there too.
                tailStart = j;
                segmentEnd = j - 1;

            } // for( j = r

            // Navigation is null, not empty, when nothing precedes the query words.
            Navigation = tailStart > 1 ? snlExpr.Substring( 1, tailStart - 1 ) : null;

        }// AssignSegmentsFromExpression
         /// <summary>
         /// use this member function
         /// to split SNL expressions that didn't
         /// come from actual instantiation of string-type SNL path element (SnlSpecialFunctions objects)
         /// So, this would be called for example to
         /// deal with strings in the form: Navigation.{Query}
         /// from a plain old State.StatePathString or StatePath.ToString() etc...
         /// 
         /// An example value for query is:
         /// "{_name=\"cfl_avx_ratio\"; _bits=\"0,8\"; SetFuses=\"blah\"...; }"
         /// 
         /// </summary>
        public static void SplitSnlStr( string snlExpr, out string navigation, out string query )
        {
            // Unlike AssignSegmentsFromExpression, empty input returns two empty strings, and
            // querySet is not checked: any segment starting with '_' counts. query is overwritten
            // at each step, so it ends as the leftmost such segment, arguments included.
            navigation = string.Empty;
            query = string.Empty;
            if( string.IsNullOrEmpty( snlExpr ) )
            {
                return;
            }

            snlExpr = '.' + snlExpr;  // add an extra '.' so state wide queries work i.e. .{_...}

            int tailStart = snlExpr.Length;
            int j, parenDepth = 0;
            int segmentEnd = snlExpr.Length - 1;

            if( snlExpr[ segmentEnd ] == '.' )
            {
                throw new Exception( "SNL expression ends with a '.' --that's bad syntax: " + snlExpr );
            }
            // from right to left
            for( j = segmentEnd; j >= 0; j-- )
            {
                switch( snlExpr[ j ] )
                {
                    case '\'':
                    case '"':
                        Utils.SkipQuotedStringBackwards( snlExpr, ref j );
                        continue;

                    case ')':
                        parenDepth++;
                        continue;

                    case '(':
                        parenDepth--;
                        // Arguments are scanned only to keep the parentheses balanced; the text is
                        // not used.
                        if( parenDepth < 0 )
                        {
                            throw new Exception( "bad parentheses in SNL expression: " + snlExpr );
                        }
                        continue;

                    case '.':

                        break;      // the only reason for this switch thingy

                    default:
                        continue;
                }// switch break on '.' char

                if( snlExpr[ j + 1 ] != '_' ) break;// seg found

                int c = tailStart - j;
                query = snlExpr.Substring( j + 1, c - 1 );

                tailStart = j;

            } // for( j = r

            // navigation stays empty when nothing precedes the query segments.
            if( tailStart > 1 )
            {
                navigation = snlExpr.Substring( 1, tailStart - 1 );
            }

        }// SplitSnlStr
    }// end class SnlSimpleExpressionSegments
} // end namespace
