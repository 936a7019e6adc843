/*
 * Evaluates SNL strings against a tree of state navigators. findNodes reads the string left to
 * right and keeps the current selection in SWO: it skips whitespace and periods, sends underscore
 * keywords through matchKeyword to the per-keyword parsers, and searches downward for bare names.
 * Evaluate, Select and SelectSingleNode rebuild expr and SWO on every call, so calls that overlap
 * on one instance would share that state. Evaluate also treats any unparsed tail as a property
 * request. The static helpers evaluate postfix predicate and math tokens with an operand stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Intel.DAL.Common.BinaryUtilities;

namespace Intel.DAL.Common.IState.Snl
{
    [Serializable]
    public class SnlParser : ISnlParser
    {
        /// <summary>
        /// Singleton reports only the first selected navigator, and Collection reports the whole
        /// selection. findNodes switches to Collection once the selection exceeds one node. The
        /// find-first path and a single child index set Singleton again, and a quoted child index
        /// list sets Collection.
        /// </summary>
        private enum ECollectionContext
        {
            Singleton  = 0x0,
            Collection = 0x1
        };

        private const string SNL_KEYWORD_PREFIX = "_";

        private          ParserExpression             expr;
        /// <summary>
        /// The current selection is replaced after each step. A null or empty list means nothing
        /// matched and ends navigation.
        /// </summary>
        private          List<IStateNav>              SWO;
        private          ECollectionContext           collContext;
        /// <summary>
        /// One parser per keyword is created with the instance and reused on every call.
        /// </summary>
        private readonly FindFirstDownParser          findFirstDownParser    = new FindFirstDownParser()    ;
        private readonly FindAllDownParser            findAllDownParser      = new FindAllDownParser()      ;
        private readonly FindFirstUpParser            findFirstUpParser      = new FindFirstUpParser()      ;
        private readonly FindAllUpParser              findAllUpParser        = new FindAllUpParser()        ;
        private readonly FindFirstUpDownParser        findFirstUpDownParser  = new FindFirstUpDownParser();
        private readonly FindAllUpDownParser          findAllUpDownParser    = new FindAllUpDownParser()    ;
        private readonly FindLeafNodesParser          findLeafNodesParser    = new FindLeafNodesParser()    ;
        private readonly SnlPredicateParser           predicateParser        = new SnlPredicateParser()     ;

        public SnlParser()
        {
            expr = null;
            SWO = null;
            collContext = ECollectionContext.Singleton;
        }

        public ISnlResult Evaluate(IStateNav startNav, string snlString)
        {
            // Only Evaluate resets the context before parsing. Select and SelectSingleNode never
            // read it.
            collContext = ECollectionContext.Singleton;
            const bool SINGLE_NODE_ONLY = false;
            findNodes(startNav, snlString, SINGLE_NODE_ONLY);
            // An emptied selection yields a null result rather than an error, even if text remains
            // after the step that emptied it.
            if ((SWO == null) || (SWO.Count == 0))
                return new SnlNullResult();
            if (expr.EOS)
                return (ECollectionContext.Singleton == collContext) ? new SnlNavResult(SWO[0]) : new SnlCollNavResult(SWO);
            // A leftover tail is read as a property. For example, in node._value the name selects
            // node, the period is skipped, and matchKeyword rejects _value, so findNodes stops
            // with expr pointing at the underscore.
            return parseProperty(SWO, expr.str, collContext);
        }

        public string[] SplitSnlString(IStateNav startNav, string snlString)
        {
            string navStr, propStr;
            // Only splits text, without navigating: the navigation part comes first, followed by
            // the property name and its parameters.
            SnlSimpleExpressionSegments.SplitSnlStr(snlString, out navStr, out propStr);
            var res = new List<string>(){navStr};
            res.AddRange(SplitPropertyString(propStr));
            return res.ToArray();
        }

        public IStateNav SelectSingleNode(IStateNav startNav, string snlString)
        {
            const bool SINGLE_NODE_ONLY = true;
            // Passing true makes every bare-name step select a single node.
            findNodes(startNav, snlString, SINGLE_NODE_ONLY);
            if ((SWO == null) || (SWO.Count == 0))
                return null;
            // Unlike Evaluate, any text left after navigation, including a property, is an error
            // here.
            if (!expr.EOS)
                throw new Exception(string.Format("Unable to parse SNL expression:\n{0}\nParsing stopped at index {1}.", expr.snlString, expr.offset));
            return SWO[0];
        }

        public List<IStateNav> Select(IStateNav startNav, string snlString)
        {
            const bool SINGLE_NODE_ONLY = false;
            findNodes(startNav, snlString, SINGLE_NODE_ONLY);
            if ((SWO == null) || (SWO.Count == 0))
                return new List<IStateNav>();
            if (!expr.EOS)
                throw new Exception(string.Format("Unable to parse SNL expression:\n{0}\nParsing stopped at index {1}.", expr.snlString, expr.offset));
            return SWO;
        }

        public bool MoveToNode(IStateNav startNav, string snlString)
        {
            // The search runs from a clone made in findNodes, and the chosen node is then applied
            // to startNav through its own MoveToNode.
            IStateNav targetNav = SelectSingleNode(startNav, snlString);
            return (null == targetNav) ? false : startNav.MoveToNode(targetNav);
        }

        // This function is used by SWIG users (e.g. Python, extenral to DAL0) to test predicates.
        // We use a simple version  here (no 'where (' prefix, so make things a little simpler...
        public static bool TestPredicate(IStateNav startNav, IEnumerable<ISnlToken> predicate)
        {
            // A predicate that evaluates to null counts as false.
            bool? retVal = testPredicate(startNav, predicate);
            return ((null == retVal) ? false : retVal.Value);
        }

        // This function is used by SWIG users (e.g. Python, extenral to DAL0) to test predicates.
        // Since SWIG doesn't do a very good job of marshaling using pre-parsed predicates,
        // we need to parse the string they would normally pass to a WHERE.
        public static bool TestPredicate(IStateNav startNav, string whereExpr)
        {
            bool? retVal = TestNullablePredicate(startNav, whereExpr);
            return ((null == retVal) ? false : retVal.Value);
        }

        // This function is used by SWIG users (e.g. Python, extenral to DAL0) to test predicates.
        // Since SWIG doesn't do a very good job of marshaling using pre-parsed predicates,
        // we need to parse the string they would normally pass to a WHERE.
        public static bool? TestNullablePredicate(IStateNav startNav, string whereExpr)
        {
            // Text that does not start with a quote is wrapped in double quotes, because
            // parsePredicate takes the quoted form that appears inside where(...). Text already
            // starting with either quote is passed unchanged.
            if (!Regex.IsMatch(whereExpr, @"^(""|')"))
                whereExpr = "\"" + whereExpr + "\"";

            SnlPredicateParser parser = new SnlPredicateParser();
            SnlToken[] predicate = parser.parsePredicate(whereExpr);

            return testPredicate(startNav, predicate);
        }

        // This function is used by SWIG users (e.g. Python, extenral to DAL0) to test predicates.
        // Since SWIG doesn't do a very good job of marshaling using pre-parsed predicates,
        // we need to parse the string they would normally pass to a WHERE.
        // It is also used instead of BitData Math, because this function can also resolve things like fields.
        public static BitData DoMath(IStateNav startNav, string mathExpr)
        {
            // The first character is tested for a quote, so an empty mathExpr fails with an index
            // exception before any parsing.
            SnlPredicateParser parser = new SnlPredicateParser();

            // MathExpr needs to look like a quoted string to match the way it is parserd from the SNL.
            if ((mathExpr[0] != '"') && (mathExpr[0] != '\''))
                mathExpr = "\"" + mathExpr + "\"";

            SnlToken[] tokens = parser.parsePredicate(mathExpr);

            // Tokens are in postfix order. Operands are pushed, a unary operator replaces the top
            // operand with its result, and a binary operator pops two and pushes one. For example,
            // tokens a, b and an operator leave one operand.
            Stack<ISnlOperandToken>    stack = new Stack<ISnlOperandToken>();

            foreach(SnlToken token in tokens)
            {
                switch(token.tokenType)
                {
                    case ESnlTokenType.UnaryOp:
                        if (0 == stack.Count)
                            throw new Exception("Attempt to evaluate using unary operator with no operand on stack.");

                        stack.Push(((UnaryOperator)token).perfOp(startNav, stack.Pop()));
                        break;
                        
                    case ESnlTokenType.BinaryOp:
                        if (2 > stack.Count)
                            throw new Exception("Attempt to evaluate using binary operator less than 2 operands on stack.");

                        // The operand popped first is src and the one pushed earlier is dest,
                        // matching the order perfOp takes them in.
                        ISnlOperandToken  src  = stack.Pop();
                        ISnlOperandToken  dest = stack.Pop();

                        stack.Push(((BinaryOperator)token).perfOp(startNav, dest, src));
                        break;
                        
                    default:
                        // Must be an operand
                        stack.Push((ISnlOperandToken)token);
                        break;
                }
            }

            // Exactly one operand must remain. More than one means the tokens did not reduce to a
            // single expression.
            if (stack.Count != 1)
                throw new Exception("Evaluation of the postfix expression did not result in exactly one operand on the stack.");

            // The final operand is read as a BitData integer through the navigator, which is how
            // field references can be resolved.
            return stack.Pop().GetIntValue(startNav);
        }

        public static List<IStateNav> GetMatchPredicate(List<IStateNav> startList, ICollection<ISnlToken> predicate)
        {
            // A null or empty predicate returns startList itself, not a copy. Otherwise a new list
            // keeps the order of startList.
            if ((null == predicate) || (0 == predicate.Count))
                return startList;

            List<IStateNav> res = new List<IStateNav>();

            foreach (IStateNav cur in startList)
            {
                if (TestPredicate(cur, predicate))
                    res.Add(cur);
            }

            return res;
        }

        public static List<IStateNav> GetSlices(List<IStateNav> startList, string ranges)
        {
            // An empty range string returns startList itself.
            if (string.Empty == ranges)
                return startList;

            List<IStateNav> res = new List<IStateNav>();
            var sliceRanges = new IndexListStandard(ranges, EIndexListFactorySide.Dynamic /* doesn't matter what we use here */ );
            // Output follows the order in which the ranges are yielded, and within each range the
            // order of startList. A navigator whose Instance lies in two yielded ranges is added
            // twice.
            foreach (IndexRange range in sliceRanges.AsRangeEnumerable())
            {
                foreach (IStateNav cur in startList)
                {
                    if ((range.First <= cur.Instance) && (cur.Instance <= range.Last))
                        res.Add(cur);
                }
            }

            return res;
        }

        /// <summary>
        /// Uses the same postfix evaluation as DoMath, but the last operand is read as a nullable
        /// boolean, so a predicate can yield neither true nor false.
        /// </summary>
        private static bool? testPredicate(IStateNav startNav, IEnumerable<ISnlToken> predicate)
        {
            Stack<ISnlOperandToken> stack = new Stack<ISnlOperandToken>();

            foreach (SnlToken token in predicate)
            {
                switch (token.tokenType)
                {
                    case ESnlTokenType.UnaryOp:
                        if (0 == stack.Count)
                            throw new Exception("Attempt to evaluate using unary operator with no operand on stack.");

                        stack.Push(((UnaryOperator)token).perfOp(startNav, stack.Pop()));
                        break;

                    case ESnlTokenType.BinaryOp:
                        if (2 > stack.Count)
                            throw new Exception("Attempt to evaluate using binary operator less than 2 operands on stack.");

                        ISnlOperandToken src  = stack.Pop();
                        ISnlOperandToken dest = stack.Pop();

                        stack.Push(((BinaryOperator)token).perfOp(startNav, dest, src));
                        break;

                    default:
                        // Must be an operand
                        stack.Push((ISnlOperandToken)token);
                        break;
                }
            }

            if (stack.Count != 1)
                throw new Exception("Evaluation of the postfix expression did not result in exactly one operand on the stack.");

            return stack.Pop().GetBoolValue(startNav);
        }

        private void findNodes(IStateNav startNav, string snlString, bool singleNode)
        {
            // The null check on startNav sits outside the try below, so that error is thrown
            // without the parse-position wrapper.
            expr = new ParserExpression(snlString);
            if (null==startNav)
                throw new Exception("Null is not a valid starting navigator for the SNL Parser.");
            // The selection starts from startNav.Clone(), not from startNav itself.
            SWO = new List<IStateNav>{startNav.Clone()};
            try
            {
                // Each pass consumes one step. The period appended by ParserExpression keeps
                // expr.str[0] readable even at the last original character.
                while (!expr.EOS)
                {
                    // Strip off whitespace.
                    Match m = Regex.Match(expr.str, @"^\s");
                    if (m.Success)
                    {
                        expr.offset += m.Length;
                        continue;
                    }

                    // Periods only separate steps and are skipped one at a time, so a..b is read
                    // the same as a.b.
                    if ('.' == expr.str[0])
                    {
                        expr.offset += 1;
                        continue;
                    }

                    if (expr.str.StartsWith(SNL_KEYWORD_PREFIX))
                    {
                        // An unrecognized underscore word ends navigation without error, leaving
                        // expr at the underscore for Evaluate to read as a property.
                        if (!matchKeyword())
                            return;
                    }
                    else
                    {
                        // NodeInfo reads a node description from the front of the remaining text,
                        // and its offset tells how many characters it used.
                        NodeInfo info = new NodeInfo(expr.str, false);
                        // A bare name is searched downward from every selected node; it
                        // selects one node only for SelectSingleNode.
                        info.SingleNode = singleNode;
                        expr.offset += info.offset;
                        selectNodes(info);
                    }

                    // Parsing stops as soon as nothing is selected, and the rest of the string is
                    // left unread.
                    if ((null == SWO) || (SWO.Count == 0))
                        return;

                    // This only ever raises the context to Collection. A later step that narrows
                    // the selection to one node does not lower it here.
                    if (SWO.Count > 1)
                        collContext = ECollectionContext.Collection;
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the loop, such as a bad child index or an unknown _find form,
                // is rethrown with the whole string and the offset reached.
                throw new Exception(string.Format("Unable to parse SNL expression:\n{0}\nParsing stopped at index {1}. Error:\n{2}", expr.snlString, expr.offset, ex.ToString()));
            }
        }

        private static ISnlResult parseProperty(IList<IStateNav> selNavs, string snlString, ECollectionContext collectionContext)
        {
            try
            {
                // The name is the shortest run of word characters after the underscore that ends
                // at a word boundary. For _value(x) the name is value; since underscore is itself
                // a word character, _a_b gives a_b.
                Match propNameMatch = Regex.Match(snlString, @"^" + SNL_KEYWORD_PREFIX + @"(?<prop>\w*?)\b");
                if (!propNameMatch.Success)
                    throw new Exception("Unable to parse a valid property expression.");

                string prop = propNameMatch.Groups["prop"].Value;
                // In Singleton context only the first navigator is queried. Otherwise each
                // navigator gives its own result, collected into one object.
                if (ECollectionContext.Singleton == collectionContext)
                    return Utils.getProperty(selNavs[0], prop, snlString);

                var results = new List<ISnlResult>();
                foreach (IStateNav cur in selNavs)
                    results.Add(Utils.getProperty(cur, prop, snlString));
                return new SnlCollObjResult(results);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("parseProperty: Unable to parse SNL expression:\n{0}. Error:\n{1}", snlString, ex.ToString()));
            }
        }

        public static IEnumerable<string> SplitPropertyString(string snlString)
        {
            // Uses the same name pattern as parseProperty. The list holds the bare property name
            // first, then the parameters Utils extracts from the text.
            Match propNameMatch = Regex.Match(snlString, @"^" + SNL_KEYWORD_PREFIX + @"(?<prop>\w*?)\b");
            if (!propNameMatch.Success)
                throw new Exception("Unable to parse a valid property expression.");

            string prop = propNameMatch.Groups["prop"].Value;
            var res = new List<string>(){prop};
            res.AddRange(Utils.getPropertyParameters(prop, snlString));

            return res;
        }

        private bool matchFindFirstFunction()
        {
            // Entered with expr just after _find and pointing at first. Any find-first form gives
            // a Singleton result.
            expr.offset += "first".Length;
            collContext = ECollectionContext.Singleton;

            Match m = Regex.Match(expr.str, @"^down\b");
            if (m.Success)
            {
                expr.offset += m.Length;
                IStateNav resStateNav = findFirstDownParser.ParseKeyword(SWO, expr);
                // A null match leaves SWO null, which findNodes treats as an empty selection and
                // stops on.
                SWO = (null != resStateNav) ? new List<IStateNav>{resStateNav} : null;
                return true;
            }

            // The \b stops up from matching the start of updown, so the order of these tests does
            // not matter.
            m = Regex.Match(expr.str, @"^up\b");
            if (m.Success)
            {
                expr.offset += m.Length;
                IStateNav resStateNav = findFirstUpParser.ParseKeyword(SWO, expr);
                SWO = (null != resStateNav) ? new List<IStateNav>{resStateNav} : null;
                return true;
            }

            m = Regex.Match(expr.str, @"^updown\b");
            if (m.Success)
            {
                expr.offset += m.Length;
                IStateNav resStateNav = findFirstUpDownParser.ParseKeyword(SWO, expr);
                SWO = (null != resStateNav) ? new List<IStateNav>{resStateNav} : null;
                return true;
            }
            // Text after _findfirst that is none of down, up or updown is an error rather than a
            // fallback to a property.
            throw new Exception(String.Format("Instruction starting with '{0}' was not a recognized function.", SNL_KEYWORD_PREFIX + "find" + "first"));
        }

        private bool matchFindFunction()
        {
            expr.offset += "find".Length;
            if (expr.str.StartsWith("first"))
                return matchFindFirstFunction();

            // shallow stays true unless all follows find. For example, _finddown passes true and
            // _findalldown passes false. Only the down and updown parsers take the flag.
            bool shallow = true;
            if (expr.str.StartsWith("all"))
            {
                expr.offset += "all".Length;
                shallow = false;
            }

            Match m = Regex.Match(expr.str, @"^down\b");
            if (m.Success)
            {
                expr.offset += m.Length;
                SWO = findAllDownParser.ParseKeyword(SWO, expr, shallow);
                return true;
            }

            m = Regex.Match(expr.str, @"^up\b");
            if (m.Success)
            {
                expr.offset += m.Length;
                SWO = findAllUpParser.ParseKeyword(SWO, expr);
                return true;
            }
            
            m = Regex.Match(expr.str, @"^updown\b");
            if (m.Success)
            {
                expr.offset += m.Length;
                SWO = findAllUpDownParser.ParseKeyword(SWO, expr, shallow);
                return true;
            }

            // _findleafnodes takes no shallow flag; a leading all is consumed but does not affect
            // it.
            m = Regex.Match(expr.str, @"^leafnodes\b");
            if (m.Success)
            {
                expr.offset += m.Length;
                SWO = findLeafNodesParser.ParseKeyword(SWO, expr);
                return true;
            }
            throw new Exception(String.Format("Instruction starting with '{0}' was not a recognized function.", SNL_KEYWORD_PREFIX + "find"));
        }

        private bool matchKeyword()
        {
            // Dispatches on the first letter after the underscore. Each branch either consumes its
            // keyword and returns true or falls through to the restore below.
            expr.offset += SNL_KEYWORD_PREFIX.Length;
            Match m;
            switch (expr.str[0])
            {
                case 'c':
                    // _children on its own selects every next-generation node. With a bracket, the
                    // text inside is passed on, so _children[2] hands 2 to selectChildren.
                    m = Regex.Match(expr.str, @"^children(\[(?<nums>.*?)\])?");
                    if (m.Success)
                    {
                        expr.offset += m.Length;
                        selectChildren(m.Groups["nums"].Success ? m.Groups["nums"].ToString() : string.Empty);
                        return true;
                    }
                    break;

                case 'd':
                    m = Regex.Match(expr.str, @"^deviceroot\b");
                    if (m.Success)
                    {
                        expr.offset += m.Length;
                        selectDeviceRoots();
                        return true;
                    }
                    break;

                case 'f':
                    if (expr.str.StartsWith("find"))
                        return matchFindFunction();
                    break;

                case 'n':
                    if (Regex.IsMatch(expr.str, @"^node\s*\("))
                    {
                        // Parsed with the same NodeInfo constructor as a bare name, but SingleNode
                        // is not set from the caller on this path.
                        NodeInfo info = new NodeInfo(expr.str, false);
                        expr.offset += info.offset;
                        selectNodes(info);
                        return true;
                    }

                    m = Regex.Match(expr.str, @"^null\b");
                    if (m.Success)
                    {
                        expr.offset += m.Length;
                        // _null empties the selection, which ends findNodes at its next check.
                        SWO = new List<IStateNav>();
                        return true;
                    }
                    break;

                case 'p':
                    m = Regex.Match(expr.str, @"^parent\b");
                    if (m.Success)
                    {
                        expr.offset += m.Length;
                        selectParents();
                        return true;
                    }
                    break;

                case 's':
                    m = Regex.Match(expr.str, @"^superroot\b");
                    if (m.Success)
                    {
                        expr.offset += m.Length;
                        selectSuperRootsEx();
                        return true;
                    }
                    break;

                case 'w':
                    m = Regex.Match(expr.str, @"^where\s*\(");
                    if (m.Success)
                    {
                        // The match consumes _where and its opening paren, so parseWhere starts at
                        // the quoted predicate.
                        expr.offset += m.Length;
                        SWO = parseWhere();
                        return true;
                    }
                    break;
            }

            // The underscore is given back, so a rejected keyword leaves expr exactly where it was
            // for property parsing.
            expr.offset -= SNL_KEYWORD_PREFIX.Length;

            return false;
        }

        private void selectSuperRootsEx()
        {
            List<IStateNav> newSWO = new List<IStateNav>();
            // The Where lambda moves each navigator in place as a side effect and keeps those
            // whose move succeeded, so the kept entries are the same objects now positioned at
            // their root.
            foreach (IStateNav clone in SWO.Where(nav => nav.MoveToRoot()))
                Utils.addNavToList(clone, newSWO);

            SWO = newSWO;
        }

        private void selectDeviceRoots()
        {
            List<IStateNav> newSWO = new List<IStateNav>();
            // Same in-place pattern as the root step, but each navigator moves up to its first
            // device node. Those that cannot move are dropped.
            foreach(IStateNav clone in SWO.Where(nav => nav.MoveUpToFirstDeviceNode()))
                Utils.addNavToList(clone, newSWO);

            SWO = newSWO;
        }

        private void selectParents()
        {
            List<IStateNav> newSWO = new List<IStateNav>();
            // Navigators with no parent drop out of the selection.
            foreach(IStateNav clone in SWO.Where(nav => nav.MoveToParent()))
                Utils.addNavToList(clone, newSWO);

            SWO = newSWO;
        }

        private void selectChildren(string nums)
        {
            // Children of all selected nodes are gathered into one flat list first, so indexes
            // count across the whole selection, not per parent. With parents having 3 and 2
            // distinct children, index 4 is the second child of the second parent.
            List<IStateNav> newSWO = new List<IStateNav>();

            // Add each stateNav in SWO's next gen nodes to the next gen list...
            foreach (IStateNav curStateNav in SWO)
            {
                // Get an enumerator to enumerate all the next gen nodes of curStateNav...
                IStateNavIterator nextGenIterator = curStateNav.GetNextGenNodes();
                while (nextGenIterator.MoveNext())
                    Utils.addNavToList(nextGenIterator.Current.Clone(), newSWO);
            }
            // Now craete the new SWO as the next gen nodes.

            if (string.Empty == nums)
            {
                SWO = newSWO;
                return;
            }
            else
            {
                // Get list of children.
                List<IStateNav> nSWO = new List<IStateNav>();

                // A quoted list picks several indexes and skips any that are out of range. A bare
                // number picks one and throws when it is out of range.
                if (nums.StartsWith("\"") || nums.StartsWith("'"))
                {
                    // Get the multiple children selected.
                    collContext = ECollectionContext.Collection;
                    IndexList childNumbers = new IndexListStandard(Utils.stripQuotes(Utils.getQuotedString(nums)));
                    for (int index = 0; index < childNumbers.Count; index++)
                    {
                        int childNumber = childNumbers[index];
                        if ((0 <= childNumber) && (childNumber < newSWO.Count))
                            nSWO.Add(newSWO[childNumber]);
                    }
                }
                else
                {
                    // Get the single child
                    collContext = ECollectionContext.Singleton;
                    // Non-numeric text throws here and is wrapped by findNodes with the parse
                    // position.
                    int childNumber = Convert.ToInt32(nums);
                    if ((childNumber < 0) || (childNumber >= newSWO.Count))
                        throw new Exception(string.Format("index {0} s out of range.", childNumber));
                    nSWO.Add(newSWO[childNumber]);
                }
                SWO = nSWO;
            }
        }

        private List<IStateNav> parseWhere()
        {
            var newSWO = new List<IStateNav>();
            // The quoted predicate is consumed before parsing. After it, the closing paren of
            // where is stepped over.
            string quotedString = Utils.getQuotedString(expr.str);
            expr.offset += quotedString.Length;
            SnlToken[] predicate = predicateParser.parsePredicate(quotedString);

            Utils.skipClosingParen(expr);     // right paren to close the 'where'

            // The predicate is parsed once and tested against each selected navigator. A null
            // result counts as a failed test.
            foreach(IStateNav curSWO in SWO)
            {
                if (TestPredicate(curSWO, predicate))
                    Utils.addNavToList(curSWO, newSWO);
            }

            return newSWO;
        }

        private void selectNodes(ISnlNodeInfo info)
        {
            var newSWO = new List<IStateNav>();

            // Add any nodes below the SWO nodes that match ...
            foreach(IStateNav node in SWO)
                Utils.mergeNavLists(ref newSWO, ((IStateSnlNav)node).FindAllDown(info));

            // Then we use them for the next time around...
            SWO = newSWO;
        }
    }
}
