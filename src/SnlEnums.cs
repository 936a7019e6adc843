namespace Intel.DAL.Common.IState.Snl
{
    public enum ESnlResultType
    {
        Null,
        Bool,
        Int,
        BitData,
        String,
        Nav,
        Obj,
        CollBool,
        CollInt,
        CollBitData,
        CollString,
        CollNav,
        CollObj
    }

    /// <summary>
    /// The predicate parser's "(" marker is a string operand, so it looks for it as StringOp.
    /// </summary>
    public enum ESnlTokenType
    {
        UnaryOp,
        BinaryOp,
        BooleanOp,
        IntegerOp,
        BitsOp,
        StringOp,
        GetTagVal,
        HasTag,
        PropertyOp,
        BooleanFn,
        IntegerFn,
        Literal,
        EXPRESSION_OPERAND
    }

    /// <summary>
    /// The evaluator's five contexts (Bool to NodeColl), and the other contexts operands carry.
    /// </summary>
    public enum ESnlContext
    {
        None,
        Bool,
        Integer,
        String,
        Node,
        NodeColl,
        ERROR,
        ITERATION,
        Database
    }

    public enum ESnlBinaryOperator
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        GreaterEqual,
        LessEqual,
        BitwiseAnd,
        BitwiseOr,
        BitwiseXor,
        BitwiseLeftShift,
        BitwiseRightShift,
        Add,
        Subtract,
        Multiply,
        Divide,
        Remainder,
        And,
        Or,
        MATCH_WILD
    }

    public enum ESnlUnaryOperator
    {
        Not,
        BitwiseComplement,
        Negation
    }

    /// <summary>
    /// The node properties a predicate reads; String is the node's value read as text.
    /// </summary>
    public enum ESnlProperyType
    {
        Description,
        Device,
        CustomId,
        Id,
        Instance,
        IsDeviceNode,
        IsLeaf,
        IsRoot,
        Map,
        Name,
        Offset,
        Path,
        Size,
        Tags,
        Value,
        String,
        Authority,
        Class,
        QualifiedName,
        Type
    }
}
