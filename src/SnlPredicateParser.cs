namespace Intel.DAL.Common.IState.Snl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Intel.DAL.Common;
    using Intel.DAL.Common.BinaryUtilities;

    /// <summary>
    /// Parses a StateNavLang predicate.
    /// Adapted from the Shunting Yard Algorithm.
    /// </summary>
    [Serializable]
    internal class SnlPredicateParser
    {
        /// <summary>
        /// Prefix that starts a property operand.
        /// </summary>
        private const string PREFIX_PROPERTY = "_";

        /// <summary>
        /// Prefix that starts a keyword expression operand.
        /// </summary>
        private const string PREFIX_SNLEXPR = "_";

        /// <summary>
        /// A function's parenthesised arguments, up to the parenthesis that closes the first one, so
        /// that nested parentheses stay inside them.
        /// </summary>
        private const string ARGUMENTS = @"\((?>[^()]+|\((?<open>)|\)(?<-open>))*(?(open)(?!))\)";

        /// <summary>
        /// SnlToken used to represent left paren grouping on the stack.
        /// </summary>
        private static StringOperand leftParenToken;

        /// <summary>
        /// Tokens output from the algorithm.
        /// </summary>
        private readonly List<SnlToken> output;

        /// <summary>
        /// Tokens on the operator stack.
        /// </summary>
        private readonly Stack<SnlToken> stack;

        /// <summary>
        /// Temp container of the string to parse.
        /// </summary>
        private string snlString;

        /// <summary>
        /// Offset from beginning of string of current substring.
        /// </summary>
        private int offset;

        /// <summary>
        /// Container for strLen of snlString.
        /// </summary>
        private int strLen;

        /// <summary>
        /// Gets the current substring.
        /// </summary>
        private string snlSubStr
        {
            get
            {
                return this.snlString.Substring(this.offset);
            }
        }

        /// <summary>
        /// Initializes a new instance of the SnlPredicateParser class.
        /// </summary>
        internal SnlPredicateParser()
        {
            // The "(" marker is shared by every parser instance and only its token type matters;
            // it is never written to the output list.
            if (null == leftParenToken)
            {
                leftParenToken = new StringOperand("(");
            }

            this.output = new List<SnlToken>();
            this.stack = new Stack<SnlToken>();
        }

        /// <summary>
        /// Resets algorithm for new expression.
        /// </summary>
        /// <param name="newStr">New expression to parse.</param>
        private void reset(string newStr)
        {
            this.output.Clear();
            this.stack.Clear();
            this.snlString = newStr;
            this.strLen = newStr.Length;
            this.offset = 0;

            // Fast forward to first non-whitespace subchar
            Match whiteMatch = Regex.Match(this.snlSubStr, @"^\s*");
            if (whiteMatch.Success)
            {
                this.offset += whiteMatch.Length;
            }
        }

        /// <summary>
        /// Parses a predicate in a string.
        /// </summary>
        /// <param name="inStr">Input of the expression to parse.</param>
        /// <returns>
        /// Collection of SnlTokens representing the parsed predicate in 
        /// reverse polish notation.
        /// </returns>
        internal SnlToken[] parsePredicate(string inStr)
        {
            // Outer quotes are removed before parsing, so offsets in error messages count from the
            // unquoted text.
            this.reset(Utils.stripQuotes(inStr));

            try
            {
                while (this.tokensToBeRead())
                {
                    // A predicate is valid if it begins with a left paren
                    if (!this.tokenIsLeftParen())
                    {
                        // A predicate is valid if it is followed by a right paren
                        if (!this.tokenIsRightParen())
                        {
                            // Pop operators (~,!,^,*,/,%,+,-,<<,>>,&,|,<,<=,>,>=,==,!=,&& and ||) 
                            // onto the stack till left paren. A straight up operator will be 
                            // pushed directly onto the stack.
                            if (!this.tokenIsOperator())
                            {
                                // The rest of the string must be an operand
                                this.tokenIsOperand();
                            }
                        }
                    }
                }

                while (0 < this.stack.Count)
                {
                    // A "(" still on the stack after all input is read means it was never closed.
                    if (ESnlTokenType.StringOp == this.stack.Peek().tokenType)
                    {
                        throw new Exception("Mismatched parentheses encountered while parsing predicate.");
                    }

                    this.output.Add(this.stack.Pop());
                }

                return this.output.ToArray<SnlToken>();
            }
            catch (Exception ex)
            {
                // Every parse error is rethrown with the offset reached, so the message points at
                // the place in the expression after quotes were stripped.
                throw new Exception(String.Format("Error parsing predicate at offset {0} of expression:\n{1}", this.offset, ex.ToString()));
            }
        }

        /// <summary>
        /// Test to find if anything other that whitespace exists in the string.
        /// </summary>
        /// <returns>True if tokens remain unread.</returns>
        private bool tokensToBeRead()
        {
            // Advance string past whitespace
            Match whiteMatch = Regex.Match(this.snlSubStr, @"^\s*");

            if (whiteMatch.Success && (0 < whiteMatch.Length))
            {
                this.offset += whiteMatch.Length;
            }

            // Input that is empty or only whitespace ends here with no tokens read, so
            // parsePredicate returns an empty array.
            return (this.offset != this.strLen);
        }

        /// <summary>
        /// Tests if the token is a left paren.
        /// </summary>
        /// <returns>True if the token was a left paren.</returns>
        private bool tokenIsLeftParen()
        {
            if ('(' == this.snlString[this.offset])
            {
                ++this.offset;

                // Since a predicate always starts with '(', we don't need to do any checking when
                // left parens are involved
                this.stack.Push(leftParenToken);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests if the token is a right paren.
        /// </summary>
        /// <returns>True if the token was a right paren.</returns>
        private bool tokenIsRightParen()
        {
            if (')' == this.snlString[this.offset])
            {
                ++this.offset;

                // Pop operators until left paren
                while ((0 == this.stack.Count) || (ESnlTokenType.StringOp != this.stack.Peek().tokenType))
                {
                    if (0 == this.stack.Count)
                    {
                        throw new Exception("Mismatched parentheses.");
                    }

                    this.output.Add(this.stack.Pop());
                }

                // Pop left paren
                this.stack.Pop();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests if the token is an operator.
        /// </summary>
        /// <returns>True if the token was an operator.</returns>
        private bool tokenIsOperator()
        {
            SnlToken op = this.buildOperatorToken();

            if (null != op)
            {
                // A unary operator is a prefix and pops nothing. A binary operator pops the pending
                // unary operators and the binary ones that bind at least as tightly, so "1 + 2 * 3"
                // comes out as 1 2 3 * + and operators of one precedence group left to right.
                while ((ESnlTokenType.BinaryOp == op.tokenType) && (0 < this.stack.Count) &&
                    ((ESnlTokenType.UnaryOp == this.stack.Peek().tokenType) ||
                    ((this.stack.Peek().tokenType == ESnlTokenType.BinaryOp) &&
                    (((BinaryOperator)this.stack.Peek()).Precedence >= ((BinaryOperator)op).Precedence))))
                {
                    this.output.Add(this.stack.Pop());
                }

                this.stack.Push(op);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests if the token is an operand.
        /// </summary>
        private void tokenIsOperand()
        {
            SnlToken op = this.buildOperandToken();

            if (null == op)
            {
                throw new Exception("Unrecognized token.");
            }

            this.output.Add(op);
        }

        /// <summary>
        /// Checks if regex expression is a match and advances string if 
        /// true.
        /// </summary>
        /// <param name="expr">Expression to test against.</param>
        /// <param name="opts">Options to pass to the regex parser.</param>
        /// <returns>True if there is a match, otherwise false.</returns>
        private bool tokenIsMatch(string expr, RegexOptions opts)
        {
            // Without Multiline, "^" matches only at the current offset.
            Match operandMatch = Regex.Match(this.snlSubStr, expr, opts);

            if (operandMatch.Success)
            {
                this.offset += operandMatch.Length;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if regex expression is a match and advances string if 
        /// true.
        /// </summary>
        /// <param name="expr">Expression to test against.</param>
        /// <returns>True if there is a match, otherwise false.</returns>
        private bool tokenIsMatch(string expr)
        {
            return this.tokenIsMatch(expr, RegexOptions.None);
        }

        internal SnlToken buildPropertyToken()
        {
            this.offset += PREFIX_PROPERTY.Length;
            char firstChar = this.snlString[this.offset];

            switch (firstChar)
            {
                // customId
                case 'c':
                    if (this.tokenIsMatch("^customid\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.CustomId, ESnlContext.Integer);
                    }
                    break;

                // device, description
                case 'd':
                    if (this.tokenIsMatch("^description\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Description, ESnlContext.String);
                    }

                    if (this.tokenIsMatch("^device\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Device, ESnlContext.Node);
                    }
                    break;

                // id, instance, isdevicenode, isleaf
                case 'i':
                    if (this.tokenIsMatch("^id\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Id, ESnlContext.String);
                    }

                    if (this.tokenIsMatch("^instance\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Instance, ESnlContext.Integer);
                    }

                    if (this.tokenIsMatch("^isdevicenode\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.IsDeviceNode, ESnlContext.Bool);
                    }

                    if (this.tokenIsMatch("^isleaf\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.IsLeaf, ESnlContext.Bool);
                    }
                    break;

                // map
                case 'm':
                    if (this.tokenIsMatch("^map\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Map, ESnlContext.String);
                    }
                    break;

                // name
                case 'n':
                    if (this.tokenIsMatch("^name\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Name, ESnlContext.String);
                    }
                    break;

                // offset
                case 'o':
                    if (this.tokenIsMatch("^offset\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Offset, ESnlContext.Integer);
                    }
                    break;

                // path
                case 'p':
                    if (this.tokenIsMatch("^path\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Path, ESnlContext.String);
                    }
                    break;

                // size, string
                case 's':
                    if (this.tokenIsMatch("^size\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Size, ESnlContext.Integer);
                    }

                    if (this.tokenIsMatch("^string\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.String, ESnlContext.String);
                    }
                    break;

                // tags
                case 't':
                    if (this.tokenIsMatch("^tags\\b"))
                    {
                        return new PropertyOperand(ESnlProperyType.Tags, ESnlContext.Database);
                    }
                    break;

                // value
                case 'v':
                    // The bracket group is optional in this regex and is not used. The bit list
                    // after "value" is read by getBitFields from wherever the match ended.
                    if (this.tokenIsMatch("^value(\\[.*?\\])?\\b"))
                    {
                        List<string> parms = new List<string>();
                        IndexList bits = this.getBitFields();

                        if (null != bits)
                        {
                            parms.Add(bits.ToString());
                        }

                        return new IntegerFunctionOperand("value", parms);
                    }
                    break;

                default:
                    // Falls through to the keyword branch below when no property name matched,
                    // since both prefixes are "_".
                    break;
            }

            // Both prefixes are "_", so a name that is not a property is retried as a keyword
            // expression from the same "_" start; the offset is rewound first so that
            // buildSnlExprToken skips the prefix itself.
            this.offset -= PREFIX_PROPERTY.Length;

            // This test always holds because the offset was just rewound to the "_" that got us
            // here, so the exception below is reached only if the prefixes are made to differ.
            if (this.snlSubStr.StartsWith(PREFIX_PROPERTY))
            {
                return this.buildSnlExprToken();
            }
            else
            {
                throw new Exception(String.Format("Operand starting with property prefix ({0}) did not match any property.", PREFIX_PROPERTY));
            }
        }

        /// <summary>
        /// Returns the index list for property value.
        /// </summary>
        /// <returns>The parsed index list or null.</returns>
        private IndexList getBitFields()
        {
            string subStr = this.snlSubStr;
            int indexPos = 0;
            // indexPos returns how many characters the index list used, and the offset moves by
            // that amount. A null result means no bit list, and "value" then gets no parameters.
            IndexList bits = Utils.parseIndexList(subStr, ref indexPos, EIndexListFactorySide.LSB);
            this.offset += indexPos;
            return bits;
        }

        /// <summary>
        /// Tests if the next token is a boolean.
        /// </summary>
        /// <returns>A subtoken if found otherwise null.</returns>
        private SnlToken buildBooleanToken()
        {
            if (this.tokenIsMatch("^false\\b", RegexOptions.IgnoreCase))
            {
                return new BooleanOperand(false);
            }
            else if (this.tokenIsMatch("^true\\b", RegexOptions.IgnoreCase))
            {
                return new BooleanOperand(true);
            }

            return null;
        }

        /// <summary>
        /// Tests if the next token is an integer.
        /// </summary>
        /// <returns>A subtoken if found otherwise null.</returns>
        private SnlToken buildIntegerToken()
        {
            // Hex ("0x") and binary ("0y") are tried first and keep their prefix in the text
            // passed to BitData. For decimal, an optional "0n" is dropped; for example "0n42"
            // becomes "42".
            Match intMatch = Regex.Match(this.snlSubStr, @"(?<hex>^(0x)[0-9a-fA-F]+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);

            if (intMatch.Success)
            {
                this.offset += intMatch.Length;
                return new IntegerOperand(new BitData(intMatch.Groups["hex"].Value));
            }

            intMatch = Regex.Match(this.snlSubStr, @"(?<bin>^(0y)[0-1]+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);

            if (intMatch.Success)
            {
                this.offset += intMatch.Length;
                return new IntegerOperand(new BitData(intMatch.Groups["bin"].Value));
            }

            intMatch = Regex.Match(this.snlSubStr, @"^(0n)?(?<int>[0-9]+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);

            if (intMatch.Success)
            {
                this.offset += intMatch.Length;
                return new IntegerOperand(new BitData(intMatch.Groups["int"].Value));
            }

            return null;
        }

        /// <summary>
        /// Tests if the next token is a string.
        /// </summary>
        /// <returns>A subtoken if found otherwise null.</returns>
        private SnlToken buildStringToken()
        {
            SnlToken op = null;

            // Only text that opens with a single or double quote is treated as a string literal.
            if (('\'' == this.snlString[this.offset]) || ('"' == this.snlString[this.offset]))
            {
                string bareStr = Utils.getQuotedString(this.snlSubStr);
                // The offset moves by the length of the quoted text, quotes included, before the
                // quotes are stripped.
                this.offset += bareStr.Length;
                op = new StringOperand(Utils.stripQuotes(bareStr));
            }

            return op;
        }

        /// <summary>
        /// Builds an SnlExpressionOperand from a function pattern matched
        /// at the given start offset.
        /// </summary>
        /// <param name="startOffset">Offset where the function begins.</param>
        /// <param name="function">Pattern of the function.</param>
        /// <param name="context">The context of the predicate.</param>
        /// <returns>SnlToken containing a node or null.</returns>
        private SnlToken buildSnlFunctionToken(int startOffset, string function, ESnlContext context)
        {
            // The offset is set back to the "_" so that the whole function text, prefix included,
            // is matched again and kept in the operand.
            this.offset = startOffset;
            Match funcMatch = Regex.Match(this.snlSubStr, function, RegexOptions.Multiline);

            if (funcMatch.Success)
            {
                this.offset += funcMatch.Length;
                return new SnlExpressionOperand(funcMatch.ToString(), context);
            }

            return null;
        }

        /// <summary>
        /// Builds a representation of a SnlFindFunction.
        /// </summary>
        /// <param name="startOffset">Offset where the function begins.</param>
        /// <returns>SnlToken containing a node or null.</returns>
        private SnlToken buildSnlFindToken(int startOffset)
        {
            // StartsWith has no word boundary, so "first" and "all" are taken only as prefixes of
            // the direction word that follows.
            if (this.snlSubStr.StartsWith("first"))
            {
                this.offset += "first".Length;

                // "^down\b" and "^up\b" need a word boundary right after them, so "updown" fails
                // the "up" test and falls through to its own branch.
                if (this.tokenIsMatch("^down\\b"))
                {
                    return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findfirstdown\\s*" + ARGUMENTS, ESnlContext.Node);
                }
                else if (this.tokenIsMatch("^up\\b"))
                {
                    return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findfirstup\\s*" + ARGUMENTS, ESnlContext.Node);
                }
                else if (this.tokenIsMatch("^updown\\b"))
                {
                    return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findfirstupdown\\s*" + ARGUMENTS, ESnlContext.Node);
                }
            }
            
            // Reached only if "first" did not lead to a direction; the offset may already have
            // moved past "first".
            if (this.snlSubStr.StartsWith("all"))
            {
                this.offset += "all".Length;

                if (this.tokenIsMatch("^down\\b"))
                {
                    return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findalldown\\s*" + ARGUMENTS, ESnlContext.Node);
                }
                else if (this.tokenIsMatch("^up\\b"))
                {
                    return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findallup\\s*" + ARGUMENTS, ESnlContext.Node);
                }
                else if (this.tokenIsMatch("^updown\\b"))
                {
                    return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findallupdown\\s*" + ARGUMENTS, ESnlContext.Node);
                }
            }

            if (this.tokenIsMatch("^down\\b"))
            {
                return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "finddown\\s*" + ARGUMENTS, ESnlContext.Node);
            }
            else if (this.tokenIsMatch("^up\\b"))
            {
                return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findup\\s*" + ARGUMENTS, ESnlContext.Node);
            }
            else if (this.tokenIsMatch("^updown\\b"))
            {
                return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findupdown\\s*" + ARGUMENTS, ESnlContext.Node);
            }
            else if (this.tokenIsMatch("^leafnodes\\b"))
            {
                return buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + "findleafnodes\\s*" + ARGUMENTS, ESnlContext.Node);
            }

            return null;
        }

        /// <summary>
        /// Builds a representation of an SnlExpression.
        /// </summary>
        /// <returns>SnlToken containing the expression.</returns>
        private SnlToken buildSnlExprToken()
        {
            int startOffset = this.offset;
            this.offset += PREFIX_SNLEXPR.Length;
            char firstChar = this.snlString[this.offset];

            switch (firstChar)
            {
                // bits, bitmatch
                case 'b':
                    // "bitmatch" also starts with "bits" only if it did, which it does not. A
                    // failed "bits" match still moves the offset past "bits", though, before
                    // "bitmatch" is tested.
                    if (this.snlSubStr.StartsWith("bits"))
                    {
                        this.offset += "bits".Length;
                        Match match = Regex.Match(this.snlSubStr, @"\(.*?\)", RegexOptions.Multiline);

                        if (match.Success)
                        {
                            this.offset += match.Index + match.Length;
                            return new BitsOperand(new IndexListStandard(Utils.stripQuotes(match.ToString()), EIndexListFactorySide.MSB));
                        }
                    }
                    
                    if (this.snlSubStr.StartsWith("bitmatch"))
                    {
                        this.offset += "bitmatch".Length;
                        Match match = Regex.Match(this.snlSubStr, @"\((?<params>.*?)\)", RegexOptions.Multiline);

                        if (match.Success)
                        {
                            this.offset += match.Index + match.Length;
                            string[] parms = match.Groups["params"].ToString().Split(new char[] { ',' });
                            // Only one or two comma-separated arguments are accepted; any other
                            // count raises the exception below.
                            bool isArgsCountSupported = (1 == parms.Length) || (2 == parms.Length);
                            
                            if (isArgsCountSupported == true)
                            {
                                for(int i = 0; i < parms.Length; i++)
                                {
                                    parms[i] = Utils.stripQuotes(parms[i]);
                                }

                                return new BooleanFunctionOperand("bitmatch", new List<string>(parms));
                            }
                        }

                        throw new Exception(String.Format(
                            "Currently supported forms of _{0} are _{0}(string str) and _{0}(string mask, string match).",
                            "bitmatch"));
                    }

                    break;

                // children
                case 'c':
                    // The optional "[...]" index after children is kept in the expression text as
                    // written.
                    Match childrenMatch = Regex.Match(this.snlSubStr, @"^children(\[(?<nums>.*?)\])?");

                    if (childrenMatch.Success)
                    {
                        this.offset += childrenMatch.Length;
                        return new SnlExpressionOperand(PREFIX_SNLEXPR + childrenMatch.ToString(), ESnlContext.Node);
                    }
                    break;

                // deviceroot
                case 'd':
                    if (this.tokenIsMatch("^deviceroot\\b"))
                    {
                        return new SnlExpressionOperand(PREFIX_SNLEXPR + "deviceroot", ESnlContext.Node);
                    }
                    break;

                // hastag
                case 'h':
                    if (!this.snlSubStr.StartsWith("hastag"))
                    {
                        break;
                    }

                    this.offset += "hastag".Length;

                    // We expect an open parens now or in the near future.
                    Match hastagParamMatch = Regex.Match(this.snlSubStr, @"\(.*?\)", RegexOptions.Multiline);

                    if (!hastagParamMatch.Success)
                    {
                        break;
                    }

                    this.offset += hastagParamMatch.Index + hastagParamMatch.Length;

                    // Quotes are stripped twice: once for the outer parentheses text and again for
                    // a quoted tag name inside.
                    return new HasTagOperand(Utils.stripQuotes(Utils.stripQuotes(hastagParamMatch.ToString())));

                // gettagval
                case 'g':
                    if (!this.snlSubStr.StartsWith("gettagval"))
                    {
                        break;
                    }

                    this.offset += "gettagval".Length;

                    // We expect an open parens now or in the near future.
                    Match gettagvalParamMatch = Regex.Match(this.snlSubStr, @"\(.*?\)", RegexOptions.Multiline);

                    if (!gettagvalParamMatch.Success)
                    {
                        break;
                    }

                    this.offset += gettagvalParamMatch.Index + gettagvalParamMatch.Length;

                    return new GetTagValOperand(Utils.stripQuotes(Utils.stripQuotes(gettagvalParamMatch.ToString())));

                // find
                case 'f':
                    if (!this.snlSubStr.StartsWith("find"))
                    {
                        break;
                    }

                    this.offset += "find".Length;
                    SnlToken find = this.buildSnlFindToken(startOffset);

                    if (null != find)
                    {
                        return find;
                    }
                    break;

                // node, null
                case 'n':
                    if (this.tokenIsMatch("^node\\s*\\("))
                    {
                        SnlToken nodeFunc = this.buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + @"node\s*\(.*?\)", ESnlContext.Node);

                        if (null != nodeFunc)
                        {
                            return nodeFunc;
                        }
                    }

                    if (this.tokenIsMatch("^null\\b"))
                    {
                        return NullOperand.Instance;
                    }

                    break;

                // parent
                case 'p':
                    if (this.tokenIsMatch("^parent\\b"))
                    {
                        return new SnlExpressionOperand(PREFIX_SNLEXPR + "parent", ESnlContext.Node);
                    }

                    break;

                // superroot
                case 's':
                    if (this.tokenIsMatch("^superroot\\b"))
                    {
                        return new SnlExpressionOperand(PREFIX_SNLEXPR + "superroot", ESnlContext.Node);
                    }

                    break;

                // where()
                case 'w':
                    if (this.tokenIsMatch(@"^where\s*\("))
                    {
                        SnlToken whereFunc = this.buildSnlFunctionToken(startOffset, PREFIX_SNLEXPR + @"where\s*" + ARGUMENTS, ESnlContext.Node);

                        if (null != whereFunc)
                        {
                            return whereFunc;
                        }
                    }
                    break;

                default:
                    break;
            }

            throw new Exception(String.Format("Operand starting with key prefix ({0}) did not match any keyword.", PREFIX_SNLEXPR));
        }

        /// <summary>
        /// Tests if the next token is an operand (node, boolean, integer, 
        /// string, etc...).
        /// </summary>
        /// <returns>A subtoken if found otherwise null.</returns>
        private SnlToken buildOperandToken()
        {
            // PREFIX_PROPERTY and PREFIX_SNLEXPR are both "_", so this first test catches every
            // "_" operand and the keyword test below is reached only through buildPropertyToken's
            // fallback.
            if (this.snlSubStr.StartsWith(PREFIX_PROPERTY))
            {
                return this.buildPropertyToken();
            }

            if (this.snlSubStr.StartsWith(PREFIX_SNLEXPR))
            {
                return this.buildSnlExprToken();
            }

            // Order matters: booleans are tried before integers, and integers before quoted
            // strings. A bare word that is none of these is read as a node path, so "true" or
            // "false" in any case never becomes a path.
            SnlToken op = this.buildBooleanToken() ?? this.buildIntegerToken();

            if (null == op)
            {
                op = this.buildStringToken();
            }

            if (null == op)
            {
                // The first character must be a letter and at least one more must follow, so a
                // one-letter path such as "a" does not match and raises the error below.
                Match nodeMatch = Regex.Match(this.snlSubStr, @"(?<node>^[a-zA-Z][a-zA-Z0-9_\[\]\..]+)");

                if (!nodeMatch.Success)
                {
                    throw new Exception("A valid node path was expected.");
                }

                this.offset += nodeMatch.Length;

                string sExpr = nodeMatch.Groups["node"].Value;
                SnlSimpleExpressionSegments ex = new SnlSimpleExpressionSegments(sExpr);
                op = new SnlExpressionOperand(sExpr, ex);
            }

            // Never true when reached, since every branch above either sets op or throws.
            if (null == op)
            {
                throw new Exception(String.Format("The expression is not recognized: \n{0}", this.snlSubStr));
            }

            return op;
        }

        /// <summary>
        /// Builds an and operator token for parsing.
        /// </summary>
        /// <returns>The operator token.</returns>
        private SnlToken buildAndToken()
        {
            List<ESnlContext> contexts = new List<ESnlContext>();
            SnlToken op;

            // The first '&' was already used by the caller; a second '&' makes the logical "&&".
            if ('&' == this.snlString[this.offset])
            {
                ++this.offset;
                contexts.Add(ESnlContext.Bool);
                op = new BinaryOperator("&&", ESnlBinaryOperator.And, contexts);
            }
            else
            {
                contexts.Add(ESnlContext.Integer);
                op = new BinaryOperator("&", ESnlBinaryOperator.BitwiseAnd, contexts);
            }

            return op;
        }

        /// <summary>
        /// Builds an or operator token for parsing.
        /// </summary>
        /// <returns>The operator token.</returns>
        private SnlToken buildOrToken()
        {
            List<ESnlContext> contexts = new List<ESnlContext>();
            SnlToken op;

            // Same two-step read as buildAndToken: "||" is logical, and a single "|" is bitwise.
            if ('|' == this.snlString[this.offset])
            {
                ++this.offset;
                contexts.Add(ESnlContext.Bool);
                op = new BinaryOperator("||", ESnlBinaryOperator.Or, contexts);
            }
            else
            {
                contexts.Add(ESnlContext.Integer);
                op = new BinaryOperator("|", ESnlBinaryOperator.BitwiseOr, contexts);
            }

            return op;
        }

        /// <summary>
        /// Builds a not operator token for parsing.
        /// </summary>
        /// <returns>The operator token.</returns>
        private SnlToken buildNotToken()
        {
            SnlToken op;

            // "!=" becomes a binary comparison with no context list. A lone "!" is a unary logical
            // not.
            if ('=' == this.snlString[this.offset])
            {
                ++this.offset;
                op = new BinaryOperator(@"!=", ESnlBinaryOperator.NotEqual);
            }
            else
            {
                List<ESnlContext> contexts = new List<ESnlContext>() { ESnlContext.Bool };
                op = new UnaryOperator(@"!", ESnlUnaryOperator.Not, contexts);
            }

            return op;
        }

        /// <summary>
        /// Builds an equal operator token for parsing.
        /// </summary>
        /// <returns>The operator token.</returns>
        private SnlToken buildEqualToken()
        {
            SnlToken op;

            // A single '=' is not an operator in this language, so only "==" is accepted.
            if ('=' == this.snlString[this.offset])
            {
                ++this.offset;
                op = new BinaryOperator(@"==", ESnlBinaryOperator.Equal);
            }
            else
            {
                throw new Exception("Error parsing operator '=' was not followed by '='.");
            }

            return op;
        }

        /// <summary>
        /// Builds a greater than operator token for parsing.
        /// </summary>
        /// <returns>The operator token.</returns>
        private SnlToken buildGreaterToken()
        {
            List<ESnlContext> contexts = new List<ESnlContext>() { ESnlContext.Integer };
            SnlToken op;

            // ">=" and ">>" are checked before plain ">". ">>=" therefore reads as ">>" followed
            // by a stray "=".
            if ('=' == this.snlString[this.offset])
            {
                ++this.offset;
                op = new BinaryOperator(@">=", ESnlBinaryOperator.GreaterEqual, contexts);
            }
            else if ('>' == this.snlString[this.offset])
            {
                ++this.offset;
                op = new BinaryOperator(@">>", ESnlBinaryOperator.BitwiseRightShift, contexts);
            }
            else
            {
                op = new BinaryOperator(@">", ESnlBinaryOperator.Greater, contexts);
            }

            return op;
        }

        /// <summary>
        /// Builds a lesser than operator token for parsing.
        /// </summary>
        /// <returns>The operator token.</returns>
        private SnlToken buildLesserToken()
        {
            List<ESnlContext> contexts = new List<ESnlContext>() { ESnlContext.Integer };
            SnlToken op;

            // Same order as buildGreaterToken: "<=" and "<<" are checked before plain "<".
            if ('=' == this.snlString[this.offset])
            {
                ++this.offset;
                op = new BinaryOperator(@"<=", ESnlBinaryOperator.LessEqual, contexts);
            }
            else if ('<' == this.snlString[this.offset])
            {
                ++this.offset;
                op = new BinaryOperator(@"<<", ESnlBinaryOperator.BitwiseLeftShift, contexts);
            }
            else
            {
                op = new BinaryOperator(@"<", ESnlBinaryOperator.Less, contexts);
            }

            return op;
        }

        /// <summary>
        /// Tests which operator we are on and builds an operator token for it.
        /// </summary>
        /// <returns>The operator token or null.</returns>
        private SnlToken buildOperatorToken()
        {
            // Is there anything left to process as an operator
            SnlToken op = null;

            // Does the substring start with an operator character?
            if (Regex.IsMatch(this.snlSubStr, @"^[&\|!=><\^~\+\-\*/%]{1,2}"))
            {
                List<ESnlContext> contexts = new List<ESnlContext>();

                // The post-increment leaves the offset on the character after the operator, which
                // is where the two-character helpers look.
                switch (this.snlString[this.offset++])
                {
                    case '&':
                        op = this.buildAndToken();
                        break;

                    case '|':
                        op = this.buildOrToken();
                        break;

                    case '!':
                        op = this.buildNotToken();
                        break;

                    case '=':
                        op = this.buildEqualToken();
                        break;

                    case '>':
                        op = this.buildGreaterToken();
                        break;

                    case '<':
                        op = this.buildLesserToken();
                        break;

                    case '^':
                        contexts.Clear();
                        contexts.Add(ESnlContext.Integer);
                        op = new BinaryOperator(@"^", ESnlBinaryOperator.BitwiseXor, contexts);
                        break;

                    case '~':
                        contexts.Clear();
                        contexts.Add(ESnlContext.Integer);
                        op = new UnaryOperator(@"~", ESnlUnaryOperator.BitwiseComplement, contexts);
                        break;

                    // Only addition also allows the String context, while every other arithmetic
                    // operator is limited to Integer.
                    case '+':
                        contexts.Clear();
                        contexts.Add(ESnlContext.Integer);
                        contexts.Add(ESnlContext.String);
                        op = new BinaryOperator(@"+", ESnlBinaryOperator.Add, contexts);
                        break;

                    case '-':
                        contexts.Clear();
                        contexts.Add(ESnlContext.Integer);
                        op = new BinaryOperator(@"-", ESnlBinaryOperator.Subtract, contexts);
                        break;

                    case '*':
                        contexts.Clear();
                        contexts.Add(ESnlContext.Integer);
                        op = new BinaryOperator(@"*", ESnlBinaryOperator.Multiply, contexts);
                        break;

                    case '/':
                        contexts.Clear();
                        contexts.Add(ESnlContext.Integer);
                        op = new BinaryOperator(@"/", ESnlBinaryOperator.Divide, contexts);
                        break;

                    case '%':
                        contexts.Clear();
                        contexts.Add(ESnlContext.Integer);
                        op = new BinaryOperator(@"%", ESnlBinaryOperator.Remainder, contexts);
                        break;

                    // The regex check above admits only the characters listed in the cases, so
                    // this branch can only run if the two drift apart.
                    default:
                        throw new Exception("Coding Error: a character was found that was not in the operator expression.");
                }
            }

            return op;
        }
    }

}
