/*
 * Token classes for an expression language evaluated against a state navigator. Operand tokens
 * turn themselves into a bool, a BitData integer, a string, a node or a node list on demand, and
 * operator tokens combine operands. Each operand carries a context. BinaryOperator.perfOp uses
 * that context, together with the operator's own context list, to choose which conversion to ask
 * both sides for. The base operand class throws for every conversion a subclass does not override.
 * A null value from a side yields NullOperand.Instance, except that Equal and NotEqual compare the
 * nulls directly. Literals hold their value, while tag, property, bit-field and function operands
 * read the navigator each time they are evaluated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Intel.DAL.Common.BinaryUtilities;

namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// Base of every token: keeps the token kind and the text it was built from, and ToString
    /// returns that text unless a subclass overrides it.
    /// </summary>
    [System.Serializable]
    internal abstract class SnlToken : ISnlToken
    {
        /// <summary>
        /// Both fields are set once in the constructor. tokenType is what the operand error
        /// messages name, and strVal is also the payload for string literals, the tag name for tag
        /// operands and the function name for function operands.
        /// </summary>
        internal readonly ESnlTokenType tokenType;
        internal readonly string strVal;

        /// <summary>
        /// Performs a string conversion on a token
        /// </summary>
        public override string ToString()
        {
            return strVal;
        }

        protected SnlToken(string strVal, ESnlTokenType type)
        {
            tokenType = type;
            this.strVal = strVal;
        }
    }

    /// <summary>
    /// Operators keep the contexts they accept, copied into a new list so later changes to the
    /// caller's collection do not reach the token.
    /// </summary>
    [System.Serializable]
    internal abstract class SnlOperatorToken : SnlToken
    {
        internal readonly List<ESnlContext> contextList;

        internal SnlOperatorToken(string strVal, ESnlTokenType type, IEnumerable<ESnlContext> contextList)
            : base(strVal, type)
        {
            this.contextList = new List<ESnlContext>(contextList);
        }
    }

    [System.Serializable]
    internal abstract class SnlOperandToken : SnlToken, ISnlOperandToken
    {
        /// <summary>
        /// Set by the constructor and read through Context, which BinaryOperator.perfOp consults
        /// when the operator itself does not fix one context.
        /// </summary>
        protected ESnlContext context;

        public ESnlContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Each conversion below throws by default, naming the token type. Subclasses override only
        /// the conversions they support, so asking a BooleanOperand for a string, for example,
        /// fails here.
        /// </summary>
        public virtual Nullable<bool> GetBoolValue( IStateNav nav )
        {
            throw new Exception(String.Format("Cannot evaluate token of type {0} as type bool.", tokenType));
        }

        public virtual BitData GetIntValue( IStateNav nav )
        {
            throw new Exception(String.Format("Cannot evaluate token of type {0} as type integer.", tokenType));
        }

        public virtual BitData GetBitDataValue( IStateNav nav )
        {
            throw new Exception(String.Format("Cannot evaluate token of type {0} as type BitData.", tokenType));
        }

        public virtual string GetStrValue( IStateNav nav )
        {
            throw new Exception(String.Format("Cannot evaluate token of type {0} as type string.", tokenType));
        }

        public virtual IStateNav GetNodeValue( IStateNav nav )
        {
            throw new Exception(String.Format("Cannot evaluate token of type {0} as type node.", tokenType));
        }

        public virtual List<IStateNav> GetNodeCollectValue( IStateNav nav )
        {
            throw new Exception(String.Format("Cannot evaluate token of type {0} as type node collection.", tokenType));
        }

        internal SnlOperandToken( string strVal, ESnlTokenType type, ESnlContext context )
            : base(strVal, type)
        {
            this.context = context;
        }
    }

    [System.Serializable]
    internal sealed class UnaryOperator : SnlOperatorToken
    {
        private readonly ESnlUnaryOperator Value;

        public override string ToString()
        {
            return Value.ToString();
        }
        internal UnaryOperator( string strVal, ESnlUnaryOperator opVal, IEnumerable<ESnlContext> contextList )
            : base( strVal, ESnlTokenType.UnaryOp, contextList )
        {
            this.Value = opVal;
        }

        /// <summary>
        /// Applies the operator to one operand: Not asks for a bool and the other two ask for a
        /// BitData. A null from the operand gives NullOperand.Instance instead of an exception.
        /// </summary>
        internal ISnlOperandToken perfOp( IStateNav nav, ISnlOperandToken token )
        {
            switch ( Value )
            {
                case ESnlUnaryOperator.Not:
                    {
                        bool? val = token.GetBoolValue( nav );
                        if ( null == val ) return NullOperand.Instance;
                        return new BooleanOperand( !val.Value );
                    }

                case ESnlUnaryOperator.BitwiseComplement:
                    {
                        BitData val = token.GetIntValue( nav );
                        if ( null == (object)val ) return NullOperand.Instance;
                        return new IntegerOperand( ~val );
                    }

                case ESnlUnaryOperator.Negation:
                    {
                        BitData val = token.GetIntValue( nav );
                        if ( null == (object)val ) return NullOperand.Instance;
                        // Negation subtracts val from a zero of the same bit size, so the result
                        // keeps val's width; an 8-bit 5 becomes 0 minus 5 at 8 bits.
                        return new IntegerOperand( new BitData( val.BitSize, 0 ) - val );
                    }
            }

            // Reached only for an operator value that none of the cases handles.
            throw new ArgumentOutOfRangeException( Value.ToString() );
        }
    }

    [System.Serializable]
    internal sealed class BinaryOperator : SnlOperatorToken
    {
        private readonly ESnlBinaryOperator Value;

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// This overload allows all five contexts, so perfOp(nav, left, right) skips its
        /// single-context branch and the operands' own contexts decide.
        /// </summary>
        internal BinaryOperator( string strVal, ESnlBinaryOperator opVal )
            : base(strVal, ESnlTokenType.BinaryOp, new List<ESnlContext>() { ESnlContext.Bool, ESnlContext.Integer, ESnlContext.String, ESnlContext.Node, ESnlContext.NodeColl })
        {
            Value = opVal;
        }

        internal BinaryOperator( string strVal, ESnlBinaryOperator opVal, IEnumerable<ESnlContext> contextList )
            : base(strVal, ESnlTokenType.BinaryOp, contextList)
        {
            Value = opVal;
        }

        /// <summary>
        /// How tightly the operator binds, in the order the predicate parser lists its operators:
        /// ^ first, then * / %, + -, << >>, &, |, < <= > >=, == !=, && and || last.
        /// </summary>
        internal int Precedence
        {
            get
            {
                // Higher numbers bind tighter, so in a ^ b * c the ^ (9) outranks the * (8). Or,
                // and any operator not listed, falls to 0, the loosest.
                switch ( Value )
                {
                    case ESnlBinaryOperator.BitwiseXor: return 9;
                    case ESnlBinaryOperator.Multiply:
                    case ESnlBinaryOperator.Divide:
                    case ESnlBinaryOperator.Remainder: return 8;
                    case ESnlBinaryOperator.Add:
                    case ESnlBinaryOperator.Subtract: return 7;
                    case ESnlBinaryOperator.BitwiseLeftShift:
                    case ESnlBinaryOperator.BitwiseRightShift: return 6;
                    case ESnlBinaryOperator.BitwiseAnd: return 5;
                    case ESnlBinaryOperator.BitwiseOr: return 4;
                    case ESnlBinaryOperator.Greater:
                    case ESnlBinaryOperator.Less:
                    case ESnlBinaryOperator.GreaterEqual:
                    case ESnlBinaryOperator.LessEqual: return 3;
                    case ESnlBinaryOperator.Equal:
                    case ESnlBinaryOperator.NotEqual: return 2;
                    case ESnlBinaryOperator.And: return 1;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// Compares the two sides as objects, by reference. From the typed overloads at least one
        /// side is null, so Equal is true only when both are null and NotEqual only when exactly
        /// one is. Every other operator yields NullOperand.Instance.
        /// </summary>
        private ISnlOperandToken handleNullOp( object left, object right )
        {
            switch ( Value )
            {
                case ESnlBinaryOperator.Equal:
                    return new BooleanOperand( left == right );

                case ESnlBinaryOperator.NotEqual:
                    return new BooleanOperand( left != right );
            }

            return NullOperand.Instance;
        }

        /// <summary>
        /// The caller has already evaluated both values, so And and Or here do not skip the right
        /// side. Only And, Or, Equal and NotEqual are valid on bools.
        /// </summary>
        private ISnlOperandToken perfOp( bool? nleft, bool? nright )
        {
            if ( !nleft.HasValue || !nright.HasValue ) return handleNullOp(nleft, nright);

            bool left = nleft.Value;
            bool right = nright.Value;
            switch ( Value )
            {
                case ESnlBinaryOperator.And:
                    return new BooleanOperand( left && right );

                case ESnlBinaryOperator.Or:
                    return new BooleanOperand( left || right );

                case ESnlBinaryOperator.Equal:
                    return new BooleanOperand( left == right );

                case ESnlBinaryOperator.NotEqual:
                    return new BooleanOperand( left != right );
            }

            throw new Exception(String.Format("Cannot perform {0} operation in boolean context.", Value));
        }

        private ISnlOperandToken perfOp( BitData left, BitData right )
        {
            // Casting to object makes the null checks plain reference tests, independent of any ==
            // that BitData may define.
            if ( null == (object)left || null == (object)right ) return handleNullOp( left, right );

            // Comparisons return a BooleanOperand from ValueEquals or from the sign of
            // ValueCompare. The arithmetic and bitwise cases return an IntegerOperand holding
            // whatever BitData's operators produce.
            switch ( Value )
            {
                case ESnlBinaryOperator.Equal:
                    return new BooleanOperand( left.ValueEquals( right ) );

                case ESnlBinaryOperator.NotEqual:
                    return new BooleanOperand( !left.ValueEquals( right ) );

                case ESnlBinaryOperator.Greater:
                    return new BooleanOperand( left.ValueCompare( right ) > 0 );

                case ESnlBinaryOperator.Less:
                    return new BooleanOperand( left.ValueCompare( right ) < 0 );

                case ESnlBinaryOperator.GreaterEqual:
                    return new BooleanOperand( left.ValueCompare( right ) >= 0 );

                case ESnlBinaryOperator.LessEqual:
                    return new BooleanOperand( left.ValueCompare( right ) <= 0 );

                case ESnlBinaryOperator.BitwiseAnd:
                    return new IntegerOperand( left & right );

                case ESnlBinaryOperator.BitwiseOr:
                    return new IntegerOperand( left | right );

                case ESnlBinaryOperator.BitwiseXor:
                    return new IntegerOperand( left ^ right );

                case ESnlBinaryOperator.BitwiseLeftShift:
                    // ShiftLeft changes a value in place over its full width, so a copy of left at
                    // the same bit size is shifted: left may be a literal's own value or a node's.
                    left = new BitData( left.BitSize, 0 ) | left;
                    left.ShiftLeft( 0, left.BitSize, (int)right.ToUInt32() );
                    return new IntegerOperand( left );

                case ESnlBinaryOperator.BitwiseRightShift:
                    // Shifts a copy too; the shift count is right read as uint and then cast to
                    // int.
                    left = new BitData( left.BitSize, 0 ) | left;
                    left.ShiftRight( 0, left.BitSize, (int)right.ToUInt32() );
                    return new IntegerOperand( left );

                case ESnlBinaryOperator.Add:
                    return new IntegerOperand( left + right );

                case ESnlBinaryOperator.Subtract:
                    return new IntegerOperand( left - right );

                case ESnlBinaryOperator.Multiply:
                    return new IntegerOperand( left * right );

                case ESnlBinaryOperator.Divide:
                    return new IntegerOperand( left / right );

                case ESnlBinaryOperator.Remainder:
                    return new IntegerOperand( left % right );
            }

            // Reached for And, Or and any other operator without an integer case.
            throw new Exception( String.Format( "Cannot perform {0} operation in integer context.", Value ) );
        }

        private ISnlOperandToken perfOp( string left, string right )
        {
            // String equality is by value, and Add concatenates, so "ab" + "cd" gives a
            // StringOperand holding "abcd".
            if ( null == left || null == right ) return handleNullOp( left, right );

            switch ( Value )
            {
                case ESnlBinaryOperator.Equal:
                    return new BooleanOperand( left == right );

                case ESnlBinaryOperator.NotEqual:
                    return new BooleanOperand( left != right );

                case ESnlBinaryOperator.Add:
                    return new StringOperand( left + right );
            }

            throw new Exception(String.Format("Cannot perform {0} operation in string context.", Value));
        }

        /// <summary>
        /// Nodes are equal when their Path strings match, not when they are the same navigator
        /// object.
        /// </summary>
        private ISnlOperandToken perfOp( IStateNav left, IStateNav right )
        {
            if ( null == left || null == right ) return handleNullOp( left, right );

            switch ( Value )
            {
                case ESnlBinaryOperator.Equal:
                    return new BooleanOperand( left.Path == right.Path );

                case ESnlBinaryOperator.NotEqual:
                    return new BooleanOperand( left.Path != right.Path );
            }

            throw new Exception(String.Format("Cannot perform {0} operation in node context.", Value));
        }

        /// <summary>
        /// Lists match when both are null, or when they have the same count and the same Path at
        /// each index. Order counts, so [A, B] and [B, A] differ.
        /// </summary>
        private static bool compareLists( IList<IStateNav> l1, IList<IStateNav> l2 )
        {
            if ( l1 == null ) return l2 == null;
            if ( l2 == null ) return false;
            if ( l1.Count != l2.Count ) return false;
            for ( int i = 0; i < l1.Count; ++i )
            {
                if ( l1[i].Path != l2[i].Path ) return false;
            }
            return true;
        }

        private ISnlOperandToken perfOp( IList<IStateNav> left, IList<IStateNav> right )
        {
            if ( null == left || null == right ) return handleNullOp( left, right );

            switch ( Value )
            {
                case ESnlBinaryOperator.Equal:
                    return new BooleanOperand(compareLists(left, right));

                case ESnlBinaryOperator.NotEqual:
                    return new BooleanOperand(!compareLists(left, right));
            }

            throw new Exception(String.Format("Cannot perform {0} operation in node collection context.", Value));
        }

        /// <summary>
        /// Picks the conversion for both sides. An operator with exactly one context uses it.
        /// Otherwise the left operand's Bool, Integer or String context wins, and failing that the
        /// right operand's context is used. For example, a node property compared with an integer
        /// literal is evaluated as two integers, because the left side's Node context falls through
        /// to the right side's Integer.
        /// </summary>
        internal ISnlOperandToken perfOp( IStateNav nav, ISnlOperandToken left, ISnlOperandToken right )
        {
            if ( 1 == contextList.Count )
            {
                switch ( contextList[0] )
                {
                    case ESnlContext.Bool:
                        {
                            bool? valL = left.GetBoolValue( nav );
                            bool? valR = right.GetBoolValue( nav );

                            return perfOp(valL, valR);
                        }

                    case ESnlContext.Integer:
                        {
                            BitData valL = left.GetIntValue( nav );
                            BitData valR = right.GetIntValue( nav );

                            return perfOp( valL, valR );
                        }

                    case ESnlContext.String:
                        {
                            string valL = left.GetStrValue( nav );
                            string valR = right.GetStrValue( nav );

                            return perfOp(valL, valR);
                        }

                    case ESnlContext.Node:
                        {
                            IStateNav valL = left.GetNodeValue(nav);
                            IStateNav valR = right.GetNodeValue(nav);

                            return perfOp(valL, valR);
                        }

                    case ESnlContext.NodeColl:
                        {
                            IList<IStateNav> valL = left.GetNodeCollectValue(nav);
                            IList<IStateNav> valR = right.GetNodeCollectValue(nav);

                            return perfOp(valL, valR);
                        }
                }
            }
            switch ( left.Context )
            {
                case ESnlContext.Bool:
                    return perfOp( left.GetBoolValue(nav), right.GetBoolValue(nav) );

                case ESnlContext.Integer:
                    {
                        BitData valL = left.GetIntValue( nav );
                        BitData valR = right.GetIntValue( nav );

                        return perfOp(valL, valR);
                    }
                case ESnlContext.String:
                    return perfOp( left.GetStrValue(nav), right.GetStrValue(nav) );

                default:
                    switch ( right.Context )
                    {
                        case ESnlContext.Bool:
                            return perfOp( left.GetBoolValue(nav), right.GetBoolValue(nav) );

                        case ESnlContext.Integer:
                            return perfOp(left.GetIntValue(nav), right.GetIntValue(nav));

                        case ESnlContext.String:
                            return perfOp( left.GetStrValue(nav), right.GetStrValue(nav) );

                        case ESnlContext.Node:
                            return perfOp(left.GetNodeValue(nav), right.GetNodeValue(nav));

                        case ESnlContext.NodeColl:
                            return perfOp( left.GetNodeCollectValue(nav), right.GetNodeCollectValue(nav) );

                        default:
                            // No context was found. Here the tokens themselves are passed, so two
                            // NullOperand.Instance sides are Equal because they are the same
                            // object.
                            if ( NullOperand.Instance == left || NullOperand.Instance == right )
                                return handleNullOp(left, right);
                            throw new Exception(String.Format("Unable to determine the context from these parameters: left='{0}', op='{1}', right='{2}'", left, Value, right));
                    }

            }
        }
    }

    /// <summary>
    /// A bool literal or computed result. As an integer it is a 32-bit 1 or 0, and it has no string
    /// or node form.
    /// </summary>
    [System.Serializable]
    internal sealed class BooleanOperand : SnlOperandToken
    {
        private readonly bool value;

        public override string ToString()
        {
            return value.ToString();
        }

        public override Nullable<bool> GetBoolValue( IStateNav nav )
        {
            return value;
        }
        public override BitData GetIntValue( IStateNav nav )
        {
            return new BitData(sizeof(uint) * 8, value ? 1 : 0);
        }

        public BooleanOperand( bool val )
            : base(val.ToString(), ESnlTokenType.BooleanOp, ESnlContext.Bool)
        {
            value = val;
        }
    }

    [System.Serializable]
    internal sealed class IntegerOperand : SnlOperandToken
    {
        private readonly BitData data;

        public override string ToString()
        {
            return data.ToString();
        }

        public override BitData GetIntValue(IStateNav nav)
        {
            return data;
        }

        /// <summary>
        /// An int literal becomes a 32-bit BitData. The token text is empty, which is why ToString
        /// prints the data instead.
        /// </summary>
        internal IntegerOperand( int data )
            : base("", ESnlTokenType.IntegerOp, ESnlContext.Integer)
        {
            this.data = new BitData(sizeof(uint) * 8, data);
        }

        internal IntegerOperand( BitData data )
            : base("", ESnlTokenType.IntegerOp, ESnlContext.Integer)
        {
            this.data = data;
        }
    }

    [System.Serializable]
    internal sealed class BitsOperand : SnlOperandToken
    {
        private readonly IndexList bitFields;

        public override string ToString()
        {
            return bitFields.ToString();
        }
        /// <summary>
        /// Reads only the listed bit fields, and reads them from whichever navigator is passed in
        /// at evaluation time, not at construction.
        /// </summary>
        public override BitData GetIntValue( IStateNav nav )
        {
            return (BitData)nav.Read( bitFields );
        }

        internal BitsOperand( IndexList fields )
            : base("", ESnlTokenType.BitsOp, ESnlContext.Integer)
        {
            bitFields = fields;
        }
    }

    [System.Serializable]
    internal sealed class StringOperand : SnlOperandToken
    {
        public override Nullable<bool> GetBoolValue( IStateNav nav )
        {
            // The string result's test: text that starts with "false", in any case, gives false;
            // every other string gives true.
            return new SnlStringResult( strVal ).AsBool;
        }
        public override BitData GetIntValue( IStateNav nav )
        {
            return getBitData();
        }
        /// <summary>
        /// An empty string reads as "0". Any parse failure is rethrown with the text and the
        /// original error, so the caller sees which string failed.
        /// </summary>
        private BitData getBitData()
        {
            try
            {
                return new BitData( string.Empty == strVal ? "0" : strVal );
            }
            catch ( Exception ex )
            {
                throw new Exception( String.Format( "Unable to convert the value:\n\t{0}\n to a BitData. Error:\n{1}", strVal, ex.ToString() ) );
            }
        }

        public override string GetStrValue( IStateNav nav )
        {
            return strVal;
        }

        public StringOperand( string strVal )
            : base(strVal, ESnlTokenType.StringOp, ESnlContext.String)
        {
        }
    }

    [System.Serializable]
    internal sealed class GetTagValOperand : SnlOperandToken
    {
        public override Nullable<bool> GetBoolValue( IStateNav nav )
        {
            string tagVal;
            nav.TryGetTagValue( strVal, out tagVal );
            // The same test as StringOperand, so a missing tag (null) gives true.
            return new SnlStringResult( tagVal ).AsBool;
        }
        public override BitData GetIntValue( IStateNav nav )
        {
            return getBitData( nav );
        }
        private BitData getBitData( IStateNav nav )
        {
            // tagVal starts as null so the error message still has a value if TryGetTagValue
            // itself throws. The call's return value is not checked, so the text is whatever the
            // call leaves in tagVal.
            string tagVal = null;
            try
            {
                nav.TryGetTagValue( strVal, out tagVal );
                return new BitData( string.Empty == tagVal ? "0" : tagVal );
            }
            catch ( Exception ex )
            {
                throw new Exception( String.Format( "Unable to convert the value:\n\t{0}\n to a BitData. Error:\n{1}", tagVal, ex.ToString() ) );
            }
        }

        /// <summary>
        /// Returns the tag's text as the out parameter left it; the token's own strVal is the tag
        /// name, not the value.
        /// </summary>
        public override string GetStrValue( IStateNav nav )
        {
            string tagVal;
            nav.TryGetTagValue( strVal, out tagVal );
            return tagVal;
        }

        public GetTagValOperand( string strVal )
            : base(strVal, ESnlTokenType.GetTagVal, ESnlContext.String)
        {
        }
    }

    [System.Serializable]
    internal sealed class HasTagOperand : SnlOperandToken
    {
        /// <summary>
        /// The same tag name that is also passed to the base as strVal. The bool form comes
        /// straight from HasTag, and the integer form turns it into a 32-bit 1 or 0.
        /// </summary>
        private readonly string value;

        public override Nullable<bool> GetBoolValue( IStateNav nav )
        {
            return nav.HasTag(value);
        }
        public override BitData GetIntValue( IStateNav nav )
        {
            return new BitData(sizeof(uint) * 8, nav.HasTag(value) ? 1 : 0);
        }

        public HasTagOperand( string val )
            : base(val, ESnlTokenType.HasTag, ESnlContext.Bool)
        {
            value = val;
        }
    }

    /// <summary>
    /// Every getter throws on a null navigator before reading the property. The context given at
    /// construction decides how BinaryOperator evaluates this operand.
    /// </summary>
    [System.Serializable]
    internal sealed class PropertyOperand : SnlOperandToken
    {
        private readonly ESnlProperyType property;

        public override Nullable<bool> GetBoolValue( IStateNav nav )
        {
            if ( null == nav ) throw new Exception("Cannot evaluate a property without a valid navigator.");

            return Utils.getProperty(nav, property).AsBool;
        }
        public override BitData GetIntValue( IStateNav nav )
        {
            if ( null == nav ) throw new Exception("Cannot evaluate a property without a valid navigator.");

            return (BitData)Utils.getProperty(nav, property).AsBitData;
        }

        public override string GetStrValue( IStateNav nav )
        {
            if ( null == nav ) throw new Exception("Cannot evaluate a property without a valid navigator.");

            // Only the listed text-valued properties go through Utils.getProperty. String and Map
            // are handled below, and any other property in string context throws.
            switch (property)
            {
                case ESnlProperyType.Authority:
                case ESnlProperyType.Class:
                case ESnlProperyType.Description:
                case ESnlProperyType.Id:
                case ESnlProperyType.Name:
                case ESnlProperyType.Path:
                case ESnlProperyType.QualifiedName:
                case ESnlProperyType.Type:
                    return Utils.getProperty(nav, property).AsString;

                case ESnlProperyType.String:
                    // String decodes the node's whole raw value as text.
                    return Standard.BitDataToUnicode( ( BitData )nav.Read() );

                case ESnlProperyType.Map:
                    IndexList mapInParent = nav.MapIntoParent;
                    // A node with no map into its parent gives an empty string rather than null.
                    return mapInParent != null ? mapInParent.ToString() : string.Empty;
            }

            throw new Exception(String.Format("Cannot evaluate property {0} as type string.", property));
        }
        public override IStateNav GetNodeValue( IStateNav nav )
        {
            if ( null == nav ) throw new Exception("Cannot evaluate a property without a valid navigator.");

            return Utils.getProperty(nav, property).AsNav;
        }

        internal PropertyOperand( ESnlProperyType prop, ESnlContext context )
            : base(prop.ToString(), ESnlTokenType.PropertyOp, context)
        {
            property = prop;
        }
    }

    [System.Serializable]
    internal class SnlFunctionOperand : SnlOperandToken
    {
        internal readonly List<string> parameters;

        /// <summary>
        /// Builds name(p1,p2) from the name and parameters; with no parameters it gives name().
        /// </summary>
        public override string ToString()
        {
            String res = strVal + "(";
            foreach ( var p in parameters )
            {
                res += p + ",";
            }
            res = res.TrimEnd(new Char[] { ',' }) + ")";
            return res;
        }

        public SnlFunctionOperand( string strVal, ESnlTokenType type, ESnlContext context, IEnumerable<string> parameters )
            : base(strVal, type, context)
        {
            // The parameters are copied into a new list, so the token does not share the caller's
            // collection.
            this.parameters = new List<string>();
            this.parameters.AddRange(parameters);
        }
    }

    [System.Serializable]
    internal sealed class BooleanFunctionOperand : SnlFunctionOperand
    {
        public override Nullable<bool> GetBoolValue( IStateNav nav )
        {
            return evalFunc( nav );
        }
        public override BitData GetIntValue( IStateNav nav )
        {
            return new BitData(sizeof(uint) * 8, evalFunc(nav) ? 1 : 0);
        }

        public BooleanFunctionOperand( string funcName, IEnumerable<string> parameters )
            : base(funcName, ESnlTokenType.BooleanFn, ESnlContext.Bool, parameters)
        {
        }

        /// <summary>
        /// Only bitmatch is known. It turns its one or two parameter strings into BitData, builds
        /// an Equal ValuePredicate with null in place of an absent second value, and lets the
        /// navigator test it. Any other parameter count throws, and any other name throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private bool evalFunc( IStateAccess nav )
        {
            switch ( strVal )
            {
                case "bitmatch":
                    switch ( parameters.Count )
                    {
                        case 1:
                            {
                                ValuePredicate pred = new ValuePredicate(null, ESnlBinaryOperator.Equal, new BitData(parameters[0]), null);
                                return nav.Test(pred);
                            }

                        case 2:
                            {
                                ValuePredicate pred = new ValuePredicate(null, ESnlBinaryOperator.Equal, new BitData(parameters[0]), new BitData(parameters[1]));
                                return nav.Test(pred);
                            }
                        default:
                            throw new Exception(String.Format("Token for {0} was constructed with the wrong number of parameters ({1}).", strVal, parameters.Count));
                    }
            }
            throw new ArgumentOutOfRangeException(String.Format("Invalid function operand: {0}", strVal));
        }
    }

    [System.Serializable]
    internal sealed class IntegerFunctionOperand : SnlFunctionOperand
    {
        public override Nullable<bool> GetBoolValue( IStateNav nav )
        {
            // Nonzero means true: the function's BitData is cast to uint and compared with 0.
            return ( uint )evalFunc( nav ) != 0;
        }
        public override BitData GetIntValue( IStateNav nav )
        {
            return evalFunc( nav );
        }
        public override BitData GetBitDataValue( IStateNav nav )
        {
            return evalFunc( nav );
        }

        public IntegerFunctionOperand( string funcName, IEnumerable<string> parameters )
            : base(funcName, ESnlTokenType.IntegerFn, ESnlContext.Integer, parameters)
        {
        }

        /// <summary>
        /// Only value is known. With no parameters it reads the node's whole value; with one it
        /// parses the parameter as an index list from both sides and keeps just those bits.
        /// </summary>
        private BitData evalFunc( IStateAccess nav )
        {
            switch ( strVal )
            {
                case "value":
                    switch ( parameters.Count )
                    {
                        case 0:
                            return (BitData)nav.Read();

                        case 1:
                            IndexList bitFields = new IndexListStandard(parameters[0], EIndexListFactorySide.Both);
                            return getNodeValue(nav, bitFields);
                        default:
                            throw new Exception(String.Format("Token for {0} was constructed with the wrong number of parameters ({1}).", strVal, parameters.Count));
                    }
            }
            throw new ArgumentOutOfRangeException(String.Format("Invalid function operand: {0}", strVal));
        }

        private static BitData getNodeValue( IStateAccess nav, IndexList bitFields )
        {
            if ( null == nav ) throw new Exception("Cannot get value without a valid navigator.");

            BitData val = (BitData)nav.Read();
            // A null list returns the full value unchanged.
            if ( null == bitFields ) return val;

            // Selected bits stay at their own positions in a zero value of the same width. For a
            // range from 4 to 7, bits = 7 - 4 + 1 = 4, so bits 4 through 7 are copied and every
            // other bit stays 0. The result is masked rather than shifted down.
            BitData selVal = new BitData(val.BitSize, 0);
            foreach ( IndexRange range in bitFields.AsRangeEnumerable() )
            {
                int bits = range.Last - range.First + 1;
                selVal.Copy((uint)range.First, val, (uint)range.First, (uint)bits);
            }
            return selVal;
        }
    }
}
