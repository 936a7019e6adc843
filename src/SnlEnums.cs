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
    /// The predicate parser pops pending operators as Unary and Binary, and its "(" marker is a
    /// string operand that it looks for as LeftParen.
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
        EXPRESSION_OPERAND,
        Unary = UnaryOp,
        Binary = BinaryOp,
        LeftParen = StringOp
    }

    /// <summary>
    /// The evaluator's five contexts, and the names the predicate parser gives them.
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
        Database,
        All = Bool,
        Device = Integer,
        Value = String,
        DeviceNode = Node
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
        MATCH_WILD,
        EqualTo = Equal,
        NotEqualTo = NotEqual,
        GreaterThan = Greater,
        LessThan = Less,
        GreaterThanOrEqual = GreaterEqual,
        LessThanOrEqual = LessEqual,
        BitWiseAnd = BitwiseAnd,
        BitWiseOr = BitwiseOr,
        Xor = BitwiseXor,
        LeftShift = BitwiseLeftShift,
        RightShift = BitwiseRightShift,
        Addition = Add,
        Subtraction = Subtract,
        Multiplication = Multiply,
        Division = Divide,
        Modulus = Remainder,
        LogicalAnd = And,
        LogicalOr = Or
    }

    public enum ESnlUnaryOperator
    {
        Not,
        BitwiseComplement,
        Negation,
        LogicalNot = Not,
        BitWiseNot = BitwiseComplement
    }

    /// <summary>
    /// The predicate parser's names and Utils.getProperty's names stand for one property each;
    /// String is the node's value read as text.
    /// </summary>
    public enum ESnlProperyType
    {
        DESC,
        DEVICE,
        CUST_ID,
        ID,
        INST,
        IS_DEV,
        IS_LEAF,
        IS_ROOT,
        MAP,
        NAME,
        OFF,
        PATH,
        SIZE,
        TAGS,
        VALUE,
        Ascii,
        Authority,
        Class,
        QualifiedName,
        Type,
        Description = DESC,
        Device = DEVICE,
        CustomId = CUST_ID,
        Id = ID,
        Instance = INST,
        IsDeviceNode = IS_DEV,
        IsLeaf = IS_LEAF,
        Map = MAP,
        MapInParent = MAP,
        Name = NAME,
        Offset = OFF,
        Path = PATH,
        Size = SIZE,
        Tags = TAGS,
        String = Ascii
    }
}
