/*
 * Provides static helpers for the SNL parsing code. They split node ids into name and instance or
 * slice, consume integers, booleans, brackets, parentheses and quoted strings from the front of an
 * expression, de-duplicate nav lists by path, and read node properties into SnlResult objects.
 * Helpers taking a ParserExpression advance its offset by the length they match, so callers chain
 * them in order, such as skipOpeningParen, then a value, then skipClosingParen. The string-based
 * helpers take and update an index instead. MergeBitsAndAddressAtEndOfSnlExpr rewrites the
 * trailing ._bits/._value chain of an expression into a single ._bits call.
 */
using System;
using System.Collections.Generic;

using Intel.DAL.Common.BinaryUtilities;

using System.Linq;
using System.Text.RegularExpressions;

namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// Assortment of utility methods for dealing with SNL.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Splits a node Id into its name and instance components.
        /// </summary>
        /// <param name="id">Node's Id</param>
        /// <param name="name">Name of the node (out-parameter)</param>
        /// <param name="instance">Instance of the node (out-parameter)</param>
        /// <exception cref="System.Exception">Thrown when syntax problems are found.</exception>
        public static void SplitNodeId(string id, out string name, out int instance)
        {
            // Defaults apply when nothing is parsed: a null or empty id gives name "" and instance
            // -1, and an id without a trailing ']' becomes the whole name with instance -1.
            name = ""; instance = -1;
            if (String.IsNullOrEmpty(id)) return;
            int indexLast = id.Length - 1;
            if (']' == id[indexLast])
            {
                // The scan starts two characters before ']' and stops before index 0, so at least
                // one character must sit inside the brackets and the name cannot be empty. It
                // walks backwards, so the last '[' wins. Trace "reg[12]": indexLast 6, the scan
                // finds '[' at 3, name "reg", instance text "12". An id like "[3]" throws.
                for (int i = indexLast - 2; i > 0; --i)
                {
                    if ('[' == id[i])
                    {
                        // The post-increment hands the name everything before '[' and then moves i
                        // to the first instance character.
                        name = id.Substring(0, i++);
                        string instanceString = id.Substring(i, indexLast - i);
                        instance = DalConvert.ToI32(instanceString);
                        return;
                    }
                }
                // Reached when the id ends in ']' but no '[' lies at index 1 or beyond with text
                // after it.
                throw new Exception("NodeId has a square brackets problem --missing instance or starting '[': " + id);
            }
            name = id;
        }

        /// <summary>
        /// Splits a node Id into its name and instance components.
        /// </summary>
        /// <param name="id">Node's Id</param>
        /// <param name="name">Name of the node (out-parameter)</param>
        /// <param name="instances">IndexList used to describe the slices.</param>
        /// <exception cref="System.Exception">Thrown when syntax problems are found.</exception>
        public static void SplitNodeId(string id, out string name, out IndexList instances)
        {
            // Uses the same scheme as the int overload, but instances stays null when the id has
            // no bracketed part.
            name = ""; instances = null;
            if (String.IsNullOrEmpty(id)) return;
            int indexLast = id.Length - 1;
            if (']' == id[indexLast])
            {
                for (int i = indexLast - 2; i > 0; --i)
                {
                    if ('[' == id[i])
                    {
                        name = id.Substring(0, i++);
                        string slice = id.Substring(i, indexLast - i);
                        // A quoted slice such as a['x'] arrives as "'x'". Trim removes every
                        // leading and trailing copy of that quote character.
                        if ('"' == slice[0] || '\'' == slice[0])
                        {
                            slice = slice.Trim(slice[0]);
                        }
                        instances = new IndexListStandard(slice);
                        return;
                    }
                }
                throw new Exception("NodeId has a square brackets problem --missing instance or starting '[': " + id);
            }
            name = id;
        }

        /// <summary>
        /// Unwraps _node('...') by skipping "_node(" plus one quote character and dropping the last
        /// two characters. Trace "_node('ab')": '(' at 5, start 7, len 11-7-2 = 2, result "ab". Any
        /// other text is returned unchanged.
        /// </summary>
        public static string ExtractRawNodeNameFromWrapper(string snlExpr)
        {
            if (!(String.IsNullOrEmpty(snlExpr)) && snlExpr.StartsWith("_node("))
            {
                int start = snlExpr.IndexOf('(') + 2;
                int len = snlExpr.Length - start - 2;
                return snlExpr.Substring(start, len);
            }
            return snlExpr;
        }

        /// <summary>
        /// Parses an integer (decimal, hexadecimal, or binary) out of a string
        /// -- known to begin with an integer representation.
        /// Appropriately updates the index into the string.
        /// </summary>
        /// <param name="expr">Parser's expression to parse.</param>
        /// <returns>Integer value consumed from start of parser's string.</returns>
        /// <exception cref="System.Exception">Thrown when no integer representation is found.</exception>
        internal static int parseIntegerValue(ParserExpression expr)
        {
            // Hex and binary are tried before decimal, whose pattern would take just the "0" of a
            // 0x or 0y prefix; the 0y and 0n prefixes are left out of the conversion.
            Match m = Regex.Match(expr.str, SNL_EXPR.SNL_HEX);
            if (m.Success)
            {
                expr.offset += m.Length;
                // Convert.ToInt32 with base 16 accepts the 0x prefix, so "0x1F" gives 31. Eight
                // hex digits fill all 32 bits, so 0xFFFFFFFF gives -1, and more digits throw an
                // OverflowException.
                return Convert.ToInt32(m.Value, 16);
            }

            m = Regex.Match(expr.str, SNL_EXPR.SNL_BIN);
            if (m.Success)
            {
                expr.offset += m.Length;
                // Substring(2) drops "0y", so "0y101" gives 5.
                return Convert.ToInt32(m.Value.Substring(2), 2);
            }

            m = Regex.Match(expr.str, SNL_EXPR.SNL_DEC);
            if (m.Success)
            {
                expr.offset += m.Length;
                // Decimal text beyond the int range makes Convert throw an OverflowException
                // rather than the exception below.
                return Convert.ToInt32(m.Groups["int"].Value, 10);
            }

            throw new Exception(string.Format("Non-integer value '{0}' found; integer was expected.", expr.str));
        }

        /// <summary>
        /// Parses a boolean value out of a string
        /// -- known to begin with a boolean representation.
        /// Like other parsing functions, the index into the string IS NOT appropriately updated.
        /// </summary>
        /// <param name="str">String to parse.</param>
        /// <returns>boolean value consumed from start of parser's string.</returns>
        /// <exception cref="System.Exception">Thrown when no boolean representation is found.</exception>
        internal static bool parseBoolValue(string str)
        {
            // The \b word boundary rejects "trueish" but accepts "TRUE)" or "true " in any letter
            // case.
            if (Regex.IsMatch(str, "^true\\b", RegexOptions.IgnoreCase))
            {
                return true;
            }
            if (Regex.IsMatch(str, "^false\\b", RegexOptions.IgnoreCase))
            {
                return false;
            }
            throw new Exception("Value must be 'true' or 'false'.");
        }

        /// <summary>
        /// Parses a BigComp IndexList out of a string
        /// -- known to begin with an actual IndexList representation.
        /// Appropriately updates the index into the string.
        /// </summary>
        /// <param name="str">String to be parsed.</param>
        /// <param name="offset">Index into string to be parsed (in and out-param).</param>
        /// <param name="side">Where the indexing starts with!</param>
        /// <returns>IndexList parsed from start of string.</returns>
        /// <exception cref="System.Exception">Thrown when no IndexList is found.</exception>
        internal static IndexList parseIndexList(string str, ref int offset, EIndexListFactorySide side)
        {
            // A missing '[' returns null instead of throwing, so the index list is optional for
            // callers; offset is left untouched in that case.
            Match m = Regex.Match(str.Substring(offset), SNL_EXPR.SNL_OPENING_BRACKET);
            if (!(m.Success))
            {
                return null;
            }

            offset += m.Length;

            // getQuotedString returns the text with its quotes, so its length is exactly what the
            // offset must move by. Trace "[ 'abc' ]": the offset moves past "[ ", then past the 5
            // characters of 'abc', then past " ]", and IndexListStandard receives "abc".
            string indexListStr = getQuotedString(str.Substring(offset));
            if (String.Empty == indexListStr)
            {
                throw new Exception("Indexlist's expression must be enclosed in quotes.");
            }

            offset += indexListStr.Length;
            indexListStr = stripQuotes(indexListStr);

            m = Regex.Match(str.Substring(offset), SNL_EXPR.SNL_CLOSING_BRACKET);
            if (!(m.Success))
            {
                throw new Exception("Opening bracket '[' for the indexlist had no matching closing bracket ']'.");
            }

            offset += m.Length;

            return new IndexListStandard(indexListStr, side);
        }

        /// <summary>
        /// Throws when the input ends before the paren or right after it. On success the offset
        /// sits past the '(' and any whitespace around it.
        /// </summary>
        internal static void skipOpeningParen(ParserExpression expr)
        {
            if (expr.EOS)
            {
                throw new Exception("Missing expected '('.");
            }
            Match m = Regex.Match(expr.str, SNL_EXPR.SNL_OPENING_PAREN);
            if (!(m.Success))
            {
                throw new Exception("Missing expected '('.");
            }

            expr.offset += m.Length;

            if (expr.EOS)
            {
                throw new Exception("Missing expected parameters.");
            }
        }

        /// <summary>
        /// Consumes ')' and any trailing whitespace. Nothing is required after it, since a ')' may
        /// end the expression.
        /// </summary>
        internal static void skipClosingParen(ParserExpression expr)
        {
            if (expr.EOS)
            {
                throw new Exception("Missing expected ')'.");
            }
            Match m = Regex.Match(expr.str, SNL_EXPR.SNL_CLOSING_PAREN);
            if (!(m.Success))
            {
                throw new Exception("Missing expected ')'.");
            }

            expr.offset += m.Length;
        }

        /// <summary>
        /// Parses a string that's enclosed in either single or double quotes out of a string.
        /// </summary>
        /// <param name="str">String to parse, starting with the opening quote.</param>
        /// <returns>The quoted string, including its enclosing quotes.</returns>
        /// <exception cref="System.Exception">Thrown when no valid string is found or when it's mal-formed.</exception>
        internal static string getQuotedString(string str)
        {
            // nestCount is a bit stack of open quotes, with the lowest bit innermost: 1 means
            // opened by startQuote and 0 means opened by the other kind. symbolCount is the depth,
            // starting at 1 for the quote at str[0].
            uint nestCount = 1;
            int symbolCount = 1;
            char startQuote = str[0];
            char reverseQuote = (('"' == startQuote) ? '\'' : '"');
            int i = 1;
            for (; (i < str.Length); ++i)
            {
                // A startQuote closes the innermost level when that level was opened by a
                // startQuote, and otherwise opens a deeper one.
                if (str[i] == startQuote)
                {
                    if ((nestCount & 1) == 1)
                    {
                        nestCount >>= 1; --symbolCount;
                        if (symbolCount > 0) continue;
                        // Depth 0 means i is the matching closing quote. Trace 'a"b"c'd: the first
                        // " pushes, the second pops, and the ' at index 6 closes, giving 'a"b"c'.
                        break;
                    }
                    nestCount = (nestCount << 1) | 1; ++symbolCount;
                }
                else if (str[i] == reverseQuote)
                {
                    // An other-kind quote closes an other-kind level and otherwise opens a new
                    // one, so the two kinds can nest inside each other.
                    if ((nestCount & 1) == 0)
                    {
                        nestCount >>= 1; --symbolCount;
                    }
                    else
                    {
                        nestCount <<= 1; ++symbolCount;
                    }
                }
            }

            // The bottom level is always a startQuote level, so depth reaches 0 only through the
            // break above. Running off the end throws.
            if (0 == symbolCount)
            {
                return str.Substring(0, i + 1);
            }
            throw new Exception("Invalid nesting of quotes in string.");
        }

        /// <summary>
        /// Drops the first and last characters whatever they are. Text shorter than two characters
        /// makes Substring throw.
        /// </summary>
        internal static string stripQuotes(string str)
        {
            return str.Substring(1, str.Length - 2);
        }

        /// <summary>
        /// Appends a newNav to the list if it isn't there yet (path is the presumed key).
        /// </summary>
        /// <param name="newNav"></param>
        /// <param name="list"></param>
        internal static void addNavToList(IStateNav newNav, List<IStateNav> list)
        {
            // A null nav is ignored. Duplicates are found by comparing Path strings in a linear
            // scan, so the first nav with a given path is kept and list order is preserved.
            if (null == newNav)
            {
                return;
            }
            foreach (IStateNav nav in list)
            {
                if (nav.Path == newNav.Path)
                {
                    return;
                }
            }
            list.Add(newNav);
        }

        /// <summary>
        /// Appends each node in a list to the other list if it isn't already there (path is the presumed key).
        /// </summary>
        /// <param name="list1">List of nodes in-place</param>
        /// <param name="list2">List of new nodes</param>
        internal static void mergeNavLists(ref List<IStateNav> list1, List<IStateNav> list2)
        {
            // If either list is null nothing happens. list1 is changed in place.
            if (null == list1 || null == list2) return;
            foreach (IStateNav nav in list2)
            {
                addNavToList(nav, list1);
            }
        }

        /// <summary>
        /// Parses the bracket notation for instances or slices out of a string.
        /// </summary>
        /// <param name="str">String to be parsed.</param>
        /// <param name="instance">Output parameter; will be non-null (and empty) if an instance is parsed.</param>
        /// <param name="slice">Output parameter; will be non-null (and empty) if a slice is parsed.</param>
        /// <param name="wildcards">A flag designating if wildcards are to be allowed in the parsed substrings.</param>
        /// <returns>Zero (0) if no match is found, else the length of the matching substring.</returns>
        /// <exception cref="System.Exception">Thrown when syntax problems are found.</exception>
        internal static int parseBracketNotation(string str, ref string instance, ref string slice, bool wildcards)
        {
            // A result of 0 means the text does not start with '[' (leading whitespace allowed),
            // and instance and slice are left untouched.
            Match m = Regex.Match(str, SNL_EXPR.SNL_OPENING_BRACKET);    // look for start of [
            if (!(m.Success))
            {
                return 0;   // no instance/slice exists
            }

            // The unquoted instance form is tried first. A quoted slice cannot match it, because a
            // quote is not a hex digit.
            m = Regex.Match(str, SNL_EXPR.SNL_INSTANCE);
            if (m.Success)
            {
                instance = m.Groups["instance"].Value;
                // An instance without wildcards is converted to a canonical unsigned decimal
                // string, so 0x10 and 16 produce the same text.
                if (!Regex.IsMatch(instance, SNL_EXPR.SNL_WILDCARDS))
                    instance = BinaryUtilities.DalConvert.ToU64(instance).ToString();
                // After canonicalization only instances that kept their wildcards can reach this
                // check. Trace "[0x10].x": instance "16", return value 6, the length the caller
                // advances by.
                if (!wildcards && Regex.IsMatch(instance, SNL_EXPR.SNL_WILDCARDS))
                {
                    throw new Exception(string.Format("The instance, '{0}', contains a wildcard; wildcards are not legal outside of "
                        + "a match string of a find function.", instance));
                }
                return m.Length;
            }

            m = Regex.Match(str, SNL_EXPR.SNL_SLICE_SYNTAX);
            if (m.Success)
            {
                // The slice group is the text between the matching quotes, so "['abc']" gives
                // "abc" and a return value of 7.
                slice = m.Groups["slice"].Value;
                if (!wildcards && Regex.IsMatch(slice, SNL_EXPR.SNL_WILDCARDS))
                {
                    throw new Exception(string.Format("The slice notation, '{0}', contains a wildcard; wildcards are not legal outside of "
                        + "a match string of a find function.", slice));
                }
                return m.Length;
            }

            // A '[' whose contents fit neither the instance form nor the quoted-slice form ends up
            // here.
            throw new Exception(string.Format("Invalid syntax in []: {0}", str));
        }

        #region CONVERT FROM CURRENT NAV/NODE VALUE
        internal static bool getBoolVal(IStateNav nav)
        {
            BinaryUtilities.DataStore bits = nav.Read();
            // The data is compared with a zero BitData of the same BitSize, so any set bit gives
            // true.
            return !(bits.Equals(new BitData(bits.BitSize, 0)));
        }

        internal static int getIntVal(IStateNav nav)
        {
            BitData bits = (BitData)nav.Read();
            // Only the first element of Data is used, cast to int.
            return (int)(bits.Data[0]);
        }

        internal static string getStrVal(IStateNav nav)
        {
            BitData bits = (BitData)nav.Read();
            // A null read gives "" instead of a conversion.
            return (bits == null) ? "" : BinaryUtilities.Standard.BitDataToUnicode(bits);
        }
        #endregion

        /// <summary>
        /// Dispatches on the lower-case property name, matched case-sensitively. snlstring is the
        /// full call text, used only by properties that take a parenthesized argument. Unknown
        /// names throw ArgumentOutOfRangeException.
        /// </summary>
        internal static SnlResult getProperty(IStateNav nav, string property, string snlstring)
        {
            switch (property)
            {
                case ("hastag"):
                    // The lazy "\(.*?\)" takes the first '(' up to the first ')'. The first
                    // stripQuotes removes the parens and the second removes the quotes:
                    // "_hastag('x')" becomes "('x')", then "'x'", then "x".
                    Match m = Regex.Match(snlstring, "\\(.*?\\)",
                                              RegexOptions.Multiline);
                    if (m.Success)
                    {
                        return new SnlBoolResult(nav.HasTag(stripQuotes(stripQuotes(m.ToString()))));
                    }
                    throw new ArgumentOutOfRangeException(property);

                case ("gettagval"):
                    Match gettagvalmatch = Regex.Match(snlstring, "\\(.*?\\)",
                                              RegexOptions.Multiline);
                    if (gettagvalmatch.Success)
                    {
                        String tagValue;
                        // The bool returned by TryGetTagValue is not checked; the result is
                        // whatever value the out parameter was left with.
                        nav.TryGetTagValue(stripQuotes(stripQuotes(gettagvalmatch.ToString())), out tagValue);
                        return new SnlStringResult(tagValue);
                    }
                    throw new ArgumentOutOfRangeException(property);

                case ("bitmatch"):
                    Match m1 = Regex.Match(snlstring, "\\((?<params>.*?)\\)",
                                              RegexOptions.Multiline);
                    if (!m1.Success)
                    {
                        throw new Exception(string.Format("Currently supported forms of _{0} are _{0}(string str) and _{0}(string mask, string match).", "bitmatch"));
                    }

                    // The parameters are split on every ',', with no regard for quotes. One
                    // argument gives a MATCH_WILD predicate with one pattern, two give the
                    // mask-and-match form, and any other count throws.
                    string[] parms = m1.Groups["params"].ToString().Split(',');
                    ValuePredicate vp = null;
                    switch (parms.Length)
                    {
                        case (1):
                            BitData bd1 = new BitData(stripQuotes(parms[0]));
                            vp = new ValuePredicate(null, ESnlBinaryOperator.MATCH_WILD, bd1, null);
                            break;
                        case (2):
                            BitData bd2 = new BitData(stripQuotes(parms[0]));
                            BitData bd3 = new BitData(stripQuotes(parms[1]));
                            vp = new ValuePredicate(null, ESnlBinaryOperator.MATCH_WILD, bd2, bd3);
                            break;
                        default:
                            throw new Exception(string.Format("Currently supported forms of _{0} are _{0}(string str) and _{0}(string mask, string match).", "bitmatch"));
                    }

                    return new SnlBoolResult(nav.Test(vp));

                case ("bits"):
                    Match m2 = Regex.Match(snlstring, "\\(.*?\\)",
                                              RegexOptions.Multiline);
                    if (m2.Success)
                    {
                        // The argument is read as an index list counted from the END side, and
                        // only those bits of the node are read.
                        IndexListStandard il = new IndexListStandard(stripQuotes(stripQuotes(m2.ToString())),
                                                                     EIndexListFactorySide.END);
                        return new SnlBitDataResult((BitData)nav.Read(il));
                    }
                    throw new ArgumentOutOfRangeException(property);

                case ("bool"):
                    bool? boolVal = new SnlBitDataResult((BitData)nav.Read()).AsBool;
                    // When the read value has no boolean form, this returns null rather than a
                    // result object, so callers must expect null.
                    return (boolVal.HasValue ? new SnlBoolResult(boolVal.Value) : null);

                case ("description"):
                    return new SnlStringResult(nav.Description);

                case ("device"):
                    // Delegates to the enum overload, which climbs from a clone of the nav to the
                    // first device node.
                    return getProperty(nav, ESnlProperyType.Device);

                case ("customid"):
                    return new SnlIntResult(nav.CustomId);

                case ("id"):
                    return new SnlStringResult(nav.Id);

                case ("instance"):
                    return new SnlIntResult(nav.Instance);

                case ("int"):
                    return new SnlIntResult(new SnlBitDataResult((BitData)nav.Read()).AsInt);

                case ("isdevicenode"):
                    return new SnlBoolResult(nav.IsDeviceNode);

                case ("isleaf"):
                    return new SnlBoolResult(nav.IsLeaf);

                case ("isroot"):
                    return new SnlBoolResult(nav.IsRoot);

                case ("map"):
                    IndexList il1 = nav.MapIntoParent;
                    // A nav with no MapIntoParent gives "" rather than null.
                    return new SnlStringResult((il1 == null) ? String.Empty : il1.ToString());

                case ("name"):
                    return new SnlStringResult(nav.Name);

                case ("offset"):
                    return new SnlIntResult(nav.OffsetIntoParent);

                case ("path"):
                    return new SnlStringResult(nav.Path);

                case ("size"):
                    return new SnlIntResult(nav.Size);

                case ("string"):
                    BitData bits = (BitData)nav.Read();
                    return new SnlStringResult((bits == null) ? "" : BinaryUtilities.Standard.BitDataToUnicode(bits));

                case ("tags"):
                    // The LINQ select is an identity projection; it only copies the innate tags
                    // into a List.
                    return new SnlCollStringResult((from tag in nav.GetAllInnateTags() select tag).ToList());

                case ("value"):
                    return new SnlBitDataResult((BitData)nav.Read());

                case ("object"):
                    return new SnlObjResult(nav.ReadObj());

				case ("address"):
					Match m3 = Regex.Match(snlstring, "\\(.*?\\)",
											  RegexOptions.Multiline);
					if (m3.Success)
					{
						// The address argument is unwrapped like hastag's and passed on, wrapped
						// in SnlAddressableStateArgs, as an object result.
						return new SnlObjResult(new SnlAddressableStateArgs(stripQuotes(stripQuotes(m3.ToString()))));
					}
					throw new ArgumentOutOfRangeException(property);

                default:
                    throw new ArgumentOutOfRangeException(property);
            }
        }

        /// <summary>
        /// Reads the enum-named properties. The device property is resolved only here; the other
        /// cases give the same results as the matching cases of the string overload.
        /// </summary>
        internal static SnlResult getProperty(IStateNav nav, ESnlProperyType property)
        {
            switch (property)
            {
                case ESnlProperyType.Description:// "description":
                    return new SnlStringResult(nav.Description);

                case ESnlProperyType.Device:// "device":
                    // The clone keeps the caller's nav in place. When no device node is found
                    // above, the result wraps null.
                    IStateNav dev = nav.Clone();
                    return new SnlNavResult((dev.MoveUpToFirstDeviceNode() ? dev : null));

                case ESnlProperyType.CustomId:// "customid":
                    return new SnlIntResult(nav.CustomId);

                case ESnlProperyType.Id:// "id":
                    return new SnlStringResult(nav.Id);

                case ESnlProperyType.Instance:// "instance":
                    return new SnlIntResult(nav.Instance);

                case ESnlProperyType.IsDeviceNode:// "isdevicenode":
                    return new SnlBoolResult(nav.IsDeviceNode);

                case ESnlProperyType.IsLeaf:// "isleaf":
                    return new SnlBoolResult(nav.IsLeaf);

                case ESnlProperyType.IsRoot:// "isroot":
                    return new SnlBoolResult(nav.IsRoot);

                case ESnlProperyType.Map:// "map":
                    IndexList il = nav.MapIntoParent;
                    return new SnlStringResult((il == null) ? String.Empty : il.ToString());

                case ESnlProperyType.Name:// "name":
                    return new SnlStringResult(nav.Name);

                case ESnlProperyType.Offset:// "offset":
                    return new SnlIntResult(nav.OffsetIntoParent);

                case ESnlProperyType.Path:// "path":
                    return new SnlStringResult(nav.Path);

                case ESnlProperyType.Size:// "size":
                    return new SnlIntResult(nav.Size);

                case ESnlProperyType.Tags:// "tags":
                    return new SnlCollStringResult((from tag in nav.GetAllInnateTags() select tag).ToList());

                case ESnlProperyType.Value:// "value":
                    return new SnlBitDataResult((BitData)nav.Read());

                default:
                    throw new ArgumentOutOfRangeException(property.ToString());
            }
        }

        /// <summary>
        /// Returns the arguments of a property call in the form getProperty uses them, or an empty
        /// list for properties that take none. Names outside the listed cases throw.
        /// </summary>
        internal static List<string> getPropertyParameters(string property, string snlstring)
        {
            List<string> retval = new List<string>();
            switch (property)
            {
                case ("address"):
                    Match m = Regex.Match(snlstring, "\\(.*?\\)",
                                              RegexOptions.Multiline);
                    if (m.Success)
                    {
                        retval.Add(stripQuotes(stripQuotes(m.ToString())));
                        return retval;
                    }
                    throw new ArgumentOutOfRangeException(property);
                case ("hastag"):
                    Match m0 = Regex.Match(snlstring, "\\(.*?\\)",
                                             RegexOptions.Multiline);
                    if (m0.Success)
                    {
                        retval.Add(stripQuotes(stripQuotes(m0.ToString())));
                        return retval;
                    }
                    throw new ArgumentOutOfRangeException(property);
                case ("gettagval"):
                    Match m1 = Regex.Match(snlstring, "\\(.*?\\)",
                                              RegexOptions.Multiline);
                    if (m1.Success)
                    {
                        retval.Add(stripQuotes(stripQuotes(m1.ToString())));
                        return retval;
                    }
                    throw new ArgumentOutOfRangeException(property);
                case ("bits"):
                    Match m2 = Regex.Match(snlstring, "\\(.*?\\)",
                                              RegexOptions.Multiline);
                    if (m2.Success)
                    {
                        IndexListStandard il = new IndexListStandard(
                                                       stripQuotes(stripQuotes(m2.ToString())),
                                                       EIndexListFactorySide.END);
                        // For bits, the normalized ToString of the parsed IndexList is returned,
                        // not the raw argument text.
                        retval.Add(il.ToString());
                        return retval;
                    }
                    throw new ArgumentOutOfRangeException(property);
                case ("bool"):
                case ("customid"):
                case ("description"):
                case ("device"):
                case ("id"):
                case ("instance"):
                case ("int"):
                case ("isdevicenode"):
                case ("isleaf"):
                case ("isroot"):
                case ("map"):
                case ("name"):
                case ("offset"):
                case ("object"):
                case ("path"):
                case ("size"):
                case ("string"):
                case ("tags"):
                case ("value"):
                    return retval;

                default:
                    throw new ArgumentOutOfRangeException(property);
            }
        }

        /// <summary>
        /// Mirrors getQuotedString but scans leftwards from a closing quote at index. On success
        /// index moves to the matching opening quote and the text between the quotes is returned,
        /// without them. Trace "f('ab')" with index 5: the opening quote is at 2, index becomes 2,
        /// and the result is "ab".
        /// </summary>
        internal static string SkipQuotedStringBackwards(string str, ref int index)
        {
            uint nestCount = 1;
            int symbolCount = 1;
            char startQuote = str[index];
            if ((startQuote != '\'') && (startQuote != '"'))
            {
                // Only a ' or " at the starting index is accepted.
                throw new Exception ("SkipQuotedStringBackwards called on bad starter char: " + startQuote);
            }
            char reverseQuote = (('"' == startQuote) ? '\'' : '"');
            int lastInside = index - 1;
            int i = lastInside;
            for (; (i >= 0); --i)
            {
                if (str[i] == startQuote)
                {
                    if ((nestCount & 1) == 1)
                    {
                        nestCount >>= 1; --symbolCount;
                        if (symbolCount > 0) continue;
                        break;
                    }
                    nestCount = (nestCount << 1) | 1; ++symbolCount;
                }
                else if (str[i] == reverseQuote)
                {
                    if ((nestCount & 1) == 0)
                    {
                        nestCount >>= 1; --symbolCount;
                    }
                    else
                    {
                        nestCount <<= 1; ++symbolCount;
                    }
                }
            }

            if (0 == symbolCount)
            {
                index = i;
                // Adjacent quotes such as '' leave lastInside equal to index, which gives "".
                return ((lastInside - index <= 0) ? "" : str.Substring(index + 1, lastInside - index));
            }
            throw new Exception("Invalid nesting of quotes in string.");
        }

        /// <summary>
        /// Forward counterpart of SkipQuotedStringBackwards. index moves onto the closing quote,
        /// not past it. Trace "x'ab'y" from index 1: the result is "ab" and index becomes 4.
        /// </summary>
        public static string SkipQuotedString(string str, ref int index)
        {
            uint nestCount = 1;
            int symbolCount = 1;
            char startQuote = str[index];
            if ((startQuote != '\'') && (startQuote != '"'))
            {
                throw new Exception("SkipQuotedString called on bad starter char: " + startQuote);
            }
            char reverseQuote = (('"' == startQuote) ? '\'' : '"');
            int strLen = str.Length;
            int i = index + 1;
            for (; (i < strLen); ++i)
            {
                if (str[i] == startQuote)
                {
                    if ((nestCount & 1) == 1)
                    {
                        nestCount >>= 1; --symbolCount;
                        if (symbolCount > 0) continue;
                        break;
                    }
                    nestCount = (nestCount << 1) | 1; ++symbolCount;
                }
                else if (str[i] == reverseQuote)
                {
                    if ((nestCount & 1) == 0)
                    {
                        nestCount >>= 1; --symbolCount;
                    }
                    else
                    {
                        nestCount <<= 1; ++symbolCount;
                    }
                }
            }

            if (0 == symbolCount)
            {
                int len = i - index - 1;
                string str2 = len > 0 ? str.Substring(index + 1, len) : "";
                index = i;
                return str2;
            }
            // Reaching the end of the text without closing the outermost quote throws, naming the
            // start index.
            throw new Exception("Invalid nesting of quotes in string, starting at char " + index + " in " + str);
        }

        /// <summary>
        /// Returns the text from index up to, but not including, untilChar, and leaves index on
        /// that character, so the caller must step past it. If str[index] is already untilChar, the
        /// result is "" and index is unchanged. If the character is never found, this throws.
        /// </summary>
        public static string SkipUntil(string str, ref int index, char untilChar)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentException("SkipUntil str in null or empty (until == '" + untilChar + "')");
            }

            int strLen = str.Length;
            int i = index;
            for (; (i < strLen); ++i)
            {
                if (untilChar == str[i])
                {
                    int len = i - index;
                    string str2 = len > 0 ? str.Substring(index, len) : "";
                    index = i;
                    return str2;
                }
            }

            throw new Exception ("Expected character '" + untilChar + "' not found in str " + str);
        }

        public static string MergeBitsAndAddressAtEndOfSnlExpr(string snlExpr)
        {
            // The added '.' gives the first segment a dot before it too, so the '.' case below can
            // mark where it starts. The final Substring(1, ...) drops the dot again.
            snlExpr = "." + snlExpr;

            IndexList mergedIndexList = null;

            int strLen = snlExpr.Length;
            // Starting at the full length means that, when nothing is removed, the whole original
            // expression is kept.
            int removeBitsOffset = strLen;
            int parenCount = 0;
            // skipToIndex marks the last character of the current segment's name; it is moved
            // before the '(' once a segment's parens are balanced.
            int skipToIndex = strLen-1;
            // index of end of inside of parens of the last one we removed, not really valid for not-removed ones
            int valParenInsideOfParenEnd = 0;
            string valArg = "";
            char quoteChar = '\'';
            bool stop = false;

            if (snlExpr[skipToIndex] == '.')
                    throw new Exception("SNL expression ends with a '.' --that's bad syntax: " + snlExpr);

            // The loop runs right to left until a segment is found that must be kept.
            // SkipQuotedStringBackwards can move i back past a whole string argument.
            for (int i = skipToIndex; (i >= 0) && !stop; --i)
            {
                char curr = snlExpr[i];
                switch (curr)
                {
                    case '(':
                        --parenCount;
                        // When the outermost '(' balances, the text inside the parens becomes
                        // valArg and the segment name ends just before the '('.
                        if (parenCount == 0)
                        {
                            skipToIndex = (i-1);
                            int len = valParenInsideOfParenEnd - i;
                            valArg = len > 0 ? snlExpr.Substring(i + 1, len) : "";
                        }
                        else if (parenCount < 0)
                            throw new Exception("bad parentheses in SNL expression: " + snlExpr);
                        break;

                    case ')':
                        // Only the outermost ')' records where the argument text ends; inner
                        // parens just adjust the count.
                        if (parenCount == 0)
                            valParenInsideOfParenEnd = i - 1;
                        ++parenCount;
                        break;

                    case '"':
                    case '\'':
                        quoteChar = curr;
                        // String arguments are skipped whole, so dots and parens inside them are
                        // ignored. i is left on the opening quote, and the loop's decrement moves
                        // past it.
                        SkipQuotedStringBackwards(snlExpr, ref i);
                        break;

                    case '.':
                        // A dot not followed by '_' is a plain path step, which ends the scan and
                        // keeps everything from there leftwards.
                        if (snlExpr[(i+1)] != '_')
                        {
                            stop = true;
                            break;
                        }
                        // sub runs from after the dot to skipToIndex. A bare _value with no parens
                        // still sees later text in sub, which is why StartsWith is used for it.
                        string sub = snlExpr.Substring(i+1, (skipToIndex-i));
                        if (sub == "_bits")
                        {
                            int j = valArg.Length - 1;
                            // bitArg is the quoted text at the end of valArg, found by scanning
                            // backwards from its last character.
                            string bitArg = SkipQuotedStringBackwards(valArg, ref j);
                            if (bitArg.Length > 0)
                            {
                                IndexList thisIndexList = new IndexListStandard(bitArg, EIndexListFactorySide.END);
                                // Because the scan runs right to left, mergedIndexList holds the
                                // later _bits selections and is passed to Slice on each earlier
                                // one, so one index list stands for the whole chain.
                                mergedIndexList = (null == mergedIndexList) ? thisIndexList : thisIndexList.Slice(mergedIndexList);
                            }
                        }
                        else if (!(sub.StartsWith("_value")))
                        {
                            stop = true;
                            break;
                        }
                        // The removable segment's dot becomes the new cut point, dropping it from
                        // the kept prefix.
                        removeBitsOffset = i;
                        break;
                }
            }

            // If every segment was removed, the prefix is null. Concatenating null with a string
            // treats it as empty, so the result is just "._bits(...)".
            string newSnlExpr = ((removeBitsOffset>1) ? snlExpr.Substring(1, removeBitsOffset - 1) : null);
            if (null != mergedIndexList)
            {
                // quoteChar is the last quote character seen in the scan, reused around the merged
                // list. Trace "a.b._bits('x')": ._bits('x') is peeled off, the scan stops at ".b",
                // and the result is "a.b" plus one ._bits call built from x.
                newSnlExpr += "._bits(" + quoteChar + mergedIndexList + quoteChar + ")";
                return newSnlExpr;
            }

            return newSnlExpr;
        }
    }
}
