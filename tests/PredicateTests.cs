/*
 * Checks SnlParser.TestPredicate and DoMath: comparisons, boolean and bitwise operators,
 * precedence, string and path operands, tag and bit functions, and null handling. Most cases run
 * on reg1, cpu[0].reg[1], which has the 8-bit value 0x31, instance 1 and tag enabled=false.
 */
using Intel.DAL.Common.IState;
using Intel.DAL.Common.IState.Snl;
using Xunit;

namespace Snl.Tests
{
    public class PredicateTests
    {
        /// <summary>
        /// Built once for the class and only read by the predicates.
        /// </summary>
        private static readonly IStateNav reg1 = TestTree.Node( "cpu[0].reg[1]" );

        [Fact]
        public void ComparesAndCombinesPropertiesAndLiterals()
        {
            Assert.True( SnlParser.TestPredicate( reg1, "(_instance == 1) && (_name == 'reg')" ) );
            // 0x31 is 49 and 0y110010 is 50, so 49 >= 49, 49 < 50 and 49 != 50 all hold.
            Assert.True( SnlParser.TestPredicate( reg1, "(_value >= 0x31) && (_value < 0y110010) && (_value != (49 + 1))" ) );
            Assert.True( SnlParser.TestPredicate( reg1, "!(_instance > 1) || false" ) );
            // 0x31 & 0xF0 is 0x30, so the inequality is false.
            Assert.False( SnlParser.TestPredicate( reg1, "(_value & 0xF0) != 0x30" ) );
        }

        [Fact]
        public void OperatorsBindByPrecedenceAndGroupLeftToRight()
        {
            Assert.Equal( 7u, SnlParser.DoMath( reg1, "1 + 2 * 3" ).ToUInt32() );
            Assert.Equal( 9u, SnlParser.DoMath( reg1, "(1 + 2) * 3" ).ToUInt32() );
            // Left grouping gives (10 - 4) - 3 = 3, where right grouping would give 9.
            Assert.Equal( 3u, SnlParser.DoMath( reg1, "10 - 4 - 3" ).ToUInt32() );
            // This holds only if & is applied before ==, giving 0x31 & 0xF0 = 0x30, which equals
            // 0x30. If == bound first, 0xF0 == 0x30 would be false and the middle term would fail.
            Assert.True( SnlParser.TestPredicate( reg1, "_instance > 0 && _value & 0xF0 == 0x30 || false" ) );
            Assert.True( SnlParser.TestPredicate( reg1, "_instance == 1 && !_isleaf" ) );
        }

        [Fact]
        public void StringPropertiesCompareAsText()
        {
            Assert.True( SnlParser.TestPredicate( reg1, "_id == 'reg[1]'" ) );
            Assert.True( SnlParser.TestPredicate( reg1, "_path == 'system[0].cpu[0].reg[1]'" ) );
            Assert.True( SnlParser.TestPredicate( reg1, "_description == 'register 1'" ) );
        }

        [Fact]
        public void PathOperandsReadTheNodeTheyName()
        {
            Assert.True( SnlParser.TestPredicate( reg1, "hi._name == 'hi'" ) );
            Assert.True( SnlParser.TestPredicate( reg1, "lo._value == 1" ) );
            Assert.True( SnlParser.TestPredicate( TestTree.Node( "cpu[1]" ), "reg[3]._value == 0x33" ) );
        }

        [Fact]
        public void TagsAndBitMatches()
        {
            Assert.True( SnlParser.TestPredicate( reg1, "_hastag('enabled') && (!_hastag('missing'))" ) );
            // The tag value is the text "false", which the predicate reads as false. reg[2], two
            // lines down, holds "true".
            Assert.False( SnlParser.TestPredicate( reg1, "_gettagval('enabled')" ) );
            Assert.True( SnlParser.TestPredicate( reg1, "!_gettagval('enabled')" ) );
            Assert.True( SnlParser.TestPredicate( TestTree.Node( "cpu[0].reg[2]" ), "_gettagval('enabled')" ) );
            // With one argument _bitmatch compares the whole value. With two, the first is a mask:
            // 0x31 & 0xF0 = 0x30.
            Assert.True( SnlParser.TestPredicate( reg1, "_bitmatch('0x31') && _bitmatch('0xF0','0x30')" ) );
            // Whitespace between a function name and its opening parenthesis is accepted.
            Assert.True( SnlParser.TestPredicate( reg1, "_hastag ('enabled') && !_gettagval ('enabled') && _bits ('3:0') == 1 && _bitmatch ('0x31')" ) );
        }

        [Fact]
        public void FunctionOperandsKeepNestedParentheses()
        {
            // The quoted predicate holds its own parentheses and &&, which must stay inside the
            // _where argument rather than split the outer expression.
            Assert.True( SnlParser.TestPredicate( reg1, "_where('(_instance == 1) && (_value == 0x31)')" ) );
            Assert.False( SnlParser.TestPredicate( reg1, "_where('(_instance == 2) && (_value == 0x31)')" ) );
            Assert.True( SnlParser.TestPredicate( TestTree.Node( "cpu[0]" ), "_findalldown('reg', where='(_instance == 1)') && true" ) );
        }

        [Fact]
        public void NullPropagatesAsNoValue()
        {
            Assert.Null( SnlParser.TestNullablePredicate( reg1, "_null" ) );
            Assert.False( SnlParser.TestPredicate( reg1, "_null" ) );
            // _null on its own is false, yet two nulls compare equal.
            Assert.True( SnlParser.TestPredicate( reg1, "_null == _null" ) );
        }

        [Fact]
        public void ShiftsLeaveTheirOperandsUnchanged()
        {
            // A literal's value is shifted on every node the where= predicate is tried on.
            Assert.Equal( 8, new SnlParser().Select( TestTree.Root(), "_findalldown('reg', where='(0x10 >> 2) == 4')" ).Count );
            // After _value << 1 gives 0x62, _value still reads 0x31.
            Assert.True( SnlParser.TestPredicate( reg1, "((_value << 1) == 0x62) && (_value == 0x31)" ) );
        }

        [Fact]
        public void MathOnLiteralsAndNodeValues()
        {
            Assert.Equal( 9u, SnlParser.DoMath( reg1, "(1+2)*3" ).ToUInt32() );
            Assert.Equal( 4u, SnlParser.DoMath( reg1, "0x10 >> 2" ).ToUInt32() );
            // The complement of 0x0F is expected as 0xF0, not as a 32-bit value.
            Assert.Equal( 0xF0u, SnlParser.DoMath( reg1, "~0x0F" ).ToUInt32() );
            // The sum 300 exceeds 8 bits and is kept whole.
            Assert.Equal( 300u, SnlParser.DoMath( reg1, "200+100" ).ToUInt32() );
            // 7 % 4 = 3 and (1 << 2) / 4 = 1. Then 3 - 1 = 2, 2 ^ 1 = 3 and 3 | 5 = 7, so -, ^ and
            // | apply in that order.
            Assert.Equal( 7u, SnlParser.DoMath( reg1, "(7 % 4) - 1 ^ (1 << 2) / 4 | 5" ).ToUInt32() );
            // 0x31 plus hi's value 3, minus 2, gives 0x32.
            Assert.Equal( 0x32u, SnlParser.DoMath( reg1, "_value + hi._value - 2" ).ToUInt32() );
        }
    }
}
