// Stand-in for the BinaryUtilities library (bit-level values and index lists) that the SNL code
// imports. That library is outside code not to be had here; this file holds only the members the
// SNL code calls, written from what its callers need of them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;

namespace Intel.DAL.Common.BinaryUtilities
{
    /// <summary>
    /// What a navigator reads; the SNL code casts it to BitData.
    /// </summary>
    [Serializable]
    public abstract class DataStore
    {
        public abstract int BitSize { get; }
    }

    /// <summary>
    /// An unsigned value of a fixed bit width. Arithmetic wraps at the wider operand's width.
    /// </summary>
    [Serializable]
    public class BitData : DataStore
    {
        private readonly int bitSize;
        private BigInteger value;

        public BitData( int bitSize, long value )
            : this( bitSize, new BigInteger( value ) )
        {
        }

        private BitData( int bitSize, BigInteger value )
        {
            this.bitSize = bitSize;
            this.value = value & Mask( bitSize );
        }

        /// <summary>
        /// "0x..." is hex at 4 bits a digit, "0y..." binary at 1 bit a digit, and plain digits a
        /// decimal of 32 bits, wider when the number needs it.
        /// </summary>
        public BitData( string text )
        {
            string digits = text.Length > 2 ? text.Substring( 2 ) : string.Empty;
            if( text.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) && digits.Length > 0 && digits.All( Uri.IsHexDigit ) )
            {
                bitSize = 4 * digits.Length;
                value = BigInteger.Parse( "0" + digits, NumberStyles.AllowHexSpecifier );
            }
            else if( text.StartsWith( "0y", StringComparison.OrdinalIgnoreCase ) && digits.Length > 0 && digits.All( c => c == '0' || c == '1' ) )
            {
                bitSize = digits.Length;
                foreach( char c in digits )
                    value = ( value << 1 ) + ( c - '0' );
            }
            else if( text.Length > 0 && text.All( char.IsAsciiDigit ) )
            {
                value = BigInteger.Parse( text );
                bitSize = Math.Max( 32, (int)value.GetBitLength() );
            }
            else
            {
                throw new FormatException( string.Format( "'{0}' is not a hex (0x), binary (0y) or decimal number.", text ) );
            }
        }

        public override int BitSize
        {
            get { return bitSize; }
        }

        /// <summary>
        /// The value as 32-bit words, lowest first.
        /// </summary>
        public uint[] Data
        {
            get
            {
                uint[] words = new uint[Math.Max( 1, ( bitSize + 31 ) / 32 )];
                for( int i = 0; i < words.Length; i++ )
                    words[i] = (uint)( ( value >> ( 32 * i ) ) & uint.MaxValue );
                return words;
            }
        }

        private static BigInteger Mask( int size )
        {
            return ( BigInteger.One << size ) - 1;
        }

        private static BitData Wider( BitData a, BitData b, BigInteger result )
        {
            return new BitData( Math.Max( a.bitSize, b.bitSize ), result );
        }

        public static BitData operator +( BitData a, BitData b ) { return Wider( a, b, a.value + b.value ); }
        public static BitData operator -( BitData a, BitData b ) { return Wider( a, b, a.value - b.value ); }
        public static BitData operator *( BitData a, BitData b ) { return Wider( a, b, a.value * b.value ); }
        public static BitData operator /( BitData a, BitData b ) { return Wider( a, b, a.value / b.value ); }
        public static BitData operator %( BitData a, BitData b ) { return Wider( a, b, a.value % b.value ); }
        public static BitData operator &( BitData a, BitData b ) { return Wider( a, b, a.value & b.value ); }
        public static BitData operator |( BitData a, BitData b ) { return Wider( a, b, a.value | b.value ); }
        public static BitData operator ^( BitData a, BitData b ) { return Wider( a, b, a.value ^ b.value ); }
        public static BitData operator ~( BitData a ) { return new BitData( a.bitSize, ~a.value ); }

        public static explicit operator uint( BitData a )
        {
            return a.ToUInt32();
        }

        public uint ToUInt32()
        {
            return (uint)( value & uint.MaxValue );
        }

        public bool ValueEquals( BitData other )
        {
            return value == other.value;
        }

        public int ValueCompare( BitData other )
        {
            return value.CompareTo( other.value );
        }

        /// <summary>
        /// Shifts the bits start .. start+size-1 in place; the bits shifted out of that field are lost.
        /// </summary>
        public void ShiftLeft( int start, int size, int count )
        {
            setField( start, size, getField( start, size ) << count );
        }

        public void ShiftRight( int start, int size, int count )
        {
            setField( start, size, getField( start, size ) >> count );
        }

        /// <summary>
        /// Copies count bits of src, from srcStart on, into this value from dstStart on.
        /// </summary>
        public void Copy( uint dstStart, BitData src, uint srcStart, uint count )
        {
            setField( (int)dstStart, (int)count, src.getField( (int)srcStart, (int)count ) );
        }

        private BigInteger getField( int start, int size )
        {
            return ( value >> start ) & Mask( size );
        }

        private void setField( int start, int size, BigInteger field )
        {
            BigInteger mask = Mask( size ) << start;
            value = ( ( value & ~mask ) | ( ( field << start ) & mask ) ) & Mask( bitSize );
        }

        public string ToHex()
        {
            string hex = value.ToString( "X" ).TrimStart( '0' );
            return "0x" + hex.PadLeft( Math.Max( 1, ( bitSize + 3 ) / 4 ), '0' );
        }

        public override string ToString()
        {
            return ToHex();
        }

        public override bool Equals( object obj )
        {
            BitData other = obj as BitData;
            return other != null && other.bitSize == bitSize && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode() ^ bitSize;
        }
    }

    /// <summary>
    /// Every side reads an index list the same way here.
    /// </summary>
    public enum EIndexListFactorySide
    {
        Dynamic,
        RIGHT_SIDE_INCLUSIVE,
        Both,
        END,
        LSB,
        MSB
    }

    /// <summary>
    /// A run of consecutive indices, First &lt;= Last.
    /// </summary>
    public struct IndexRange
    {
        public int First;
        public int Last;
    }

    /// <summary>
    /// An ordered list of indices (bit positions, instances or child numbers).
    /// </summary>
    [Serializable]
    public class IndexList
    {
        protected readonly List<int> indices;

        internal IndexList( IEnumerable<int> indices )
        {
            this.indices = new List<int>( indices );
        }

        public int Count
        {
            get { return indices.Count; }
        }

        public int this[int position]
        {
            get { return indices[position]; }
        }

        /// <summary>
        /// The runs of consecutive ascending indices, in list order.
        /// </summary>
        public IEnumerable<IndexRange> AsRangeEnumerable()
        {
            for( int i = 0; i < indices.Count; )
            {
                int j = i;
                while( j + 1 < indices.Count && indices[j + 1] == indices[j] + 1 )
                    j++;
                yield return new IndexRange { First = indices[i], Last = indices[j] };
                i = j + 1;
            }
        }

        /// <summary>
        /// The indices of this list at the positions that positions lists.
        /// </summary>
        public IndexList Slice( IndexList positions )
        {
            return new IndexList( positions.indices.Select( p => indices[p] ) );
        }

        /// <summary>
        /// Each run written high:low, e.g. "7:4,0"; the empty list is "none".
        /// </summary>
        public override string ToString()
        {
            if( 0 == indices.Count )
                return "none";
            return string.Join( ",", AsRangeEnumerable().Select( r => r.First == r.Last ? r.First.ToString() : r.Last + ":" + r.First ) );
        }

        public override bool Equals( object obj )
        {
            IndexList other = obj as IndexList;
            return other != null && indices.SequenceEqual( other.indices );
        }

        public override int GetHashCode()
        {
            return indices.Aggregate( indices.Count, ( hash, index ) => hash * 31 + index );
        }
    }

    /// <summary>
    /// An index list read from text: comma-separated numbers (decimal or 0x) and inclusive ranges
    /// "a:b" written either way round, optionally inside one pair of quotes; "none" is empty.
    /// </summary>
    [Serializable]
    public class IndexListStandard : IndexList
    {
        public IndexListStandard( string text )
            : base( parse( text ) )
        {
        }

        public IndexListStandard( string text, EIndexListFactorySide side )
            : base( parse( text ) )
        {
        }

        public IndexListStandard( int offset, int size )
            : base( Enumerable.Range( offset, size ) )
        {
        }

        private static IEnumerable<int> parse( string text )
        {
            string body = text.Trim();
            if( body.Length >= 2 && ( body[0] == '\'' || body[0] == '"' ) && body[body.Length - 1] == body[0] )
                body = body.Substring( 1, body.Length - 2 ).Trim();
            var result = new List<int>();
            if( body.Equals( "none", StringComparison.OrdinalIgnoreCase ) )
                return result;

            foreach( string item in body.Split( ',' ) )
            {
                string[] ends = item.Split( ':' );
                if( ends.Length > 2 )
                    throw new FormatException( string.Format( "'{0}' is not an index or a range a:b.", item ) );
                int first = DalConvert.ToI32( ends[0] );
                int last = DalConvert.ToI32( ends[ends.Length - 1] );
                for( int i = Math.Min( first, last ); i <= Math.Max( first, last ); i++ )
                    result.Add( i );
            }
            return result;
        }
    }

    /// <summary>
    /// Number conversions for decimal and 0x text.
    /// </summary>
    public static class DalConvert
    {
        private static bool isHex( ref string text )
        {
            text = text.Trim();
            if( !text.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return false;
            text = text.Substring( 2 );
            return true;
        }

        public static int ToI32( string text )
        {
            return isHex( ref text ) ? Convert.ToInt32( text, 16 ) : int.Parse( text, CultureInfo.InvariantCulture );
        }

        public static ulong ToU64( string text )
        {
            return isHex( ref text ) ? Convert.ToUInt64( text, 16 ) : ulong.Parse( text, CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// Sets the 32-bit result when the number fits in an int, else the 64-bit one.
        /// </summary>
        public static void ToInteger32or64( string text, out int? int32, out long? int64 )
        {
            long number = isHex( ref text ) ? Convert.ToInt64( text, 16 ) : long.Parse( text, CultureInfo.InvariantCulture );
            bool fits = int.MinValue <= number && number <= int.MaxValue;
            int32 = fits ? (int?)number : null;
            int64 = fits ? null : (long?)number;
        }
    }

    public static class Standard
    {
        /// <summary>
        /// The value's bytes, lowest first, as characters, up to the first zero byte.
        /// </summary>
        public static string BitDataToUnicode( BitData bits )
        {
            var text = new StringBuilder();
            uint[] words = bits.Data;
            for( int i = 0; i < ( bits.BitSize + 7 ) / 8; i++ )
            {
                char c = (char)( ( words[i / 4] >> ( 8 * ( i % 4 ) ) ) & 0xFF );
                if( c == '\0' )
                    break;
                text.Append( c );
            }
            return text.ToString();
        }
    }
}
