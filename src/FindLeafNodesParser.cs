using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Intel.DAL.Common.IState.Snl
{
    [Serializable]
    class FindLeafNodesParser : CollectionKeywordParser
    {
        /// <summary>
        /// Results from each selected node are merged into one list; the merge runs per node, so
        /// the output keeps the selection's order.
        /// </summary>
        public override List<IStateNav> ParseKeyword(List<IStateNav> selNavs, ParserExpression expr)
        {
            List<IStateNav> res = new List<IStateNav>();
            parseParameters(expr);
            if ((string.Empty == sliceStr) && (0 == predicate.Count))
            {
                foreach (IStateNav selNav in selNavs)
                {
                    Utils.mergeNavLists(ref res, ((IStateSnlNav) selNav).FindLeaves(nodesToFind));
                }
            }
            else
            {
                foreach (IStateNav selNav in selNavs)
                {
                    Utils.mergeNavLists(ref res, ((IStateSnlNav) selNav).FindLeaves(nodesToFind, sliceStr, predicate.ToArray()));
                }
            }
            return res;
        }

        /// <summary>
        /// Differs from the base parse in that no required node name is read; the match string is
        /// optional and given only through match=. The first parameter has no comma before it.
        /// </summary>
        internal override void parseParameters(ParserExpression expr)
        {
            reset();
            Utils.skipOpeningParen(expr);
            if (!Regex.IsMatch(expr.str, SNL_EXPR.SNL_CLOSING_PAREN))
                parseOptionalParameter(expr);
            parseOptionalParameters(expr);
        }

        internal override void parseOptionalParameter(ParserExpression expr)
        {
            if (parseOptionalMatchString(expr))
                return;

            if (getWhere(expr))
                return;

            if (getSlice(expr))
                return;

            throw new Exception(String.Format("Unrecognized parameter '{0}' to _findleafnodes().", expr.str));
        }

        internal bool parseOptionalMatchString(ParserExpression expr)
        {
            // Only the prefix up to and including the equals sign is matched and consumed here.
            Match m = Regex.Match(expr.str, @"^\s*match\s*=\s*");
            if (!m.Success)
                return false;
            expr.offset += m.Length;

            // The value, None or a quoted string, is read from the expression that follows the
            // prefix and stepped past.
            Match noneMatch = Regex.Match(expr.str, SNL_FUNC_PARM.VAL_NONE, RegexOptions.IgnoreCase);
            string matchCont = noneMatch.Success ? noneMatch.Value : Utils.getQuotedString(expr.str);
            expr.offset += matchCont.Length;
            if (string.Empty == matchCont)
                throw new Exception(@"Parsing 'match='; expected None or a quoted string.");

            // A match value of None, quoted or not, leaves nodesToFind unchanged.
            if (noneMatch.Success)
                return true;

            nodesToFind = new NodeInfo(Utils.stripQuotes(matchCont), true);
            return true;
        }       
    }
}
