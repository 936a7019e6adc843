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
        /// optional and given only through match=.
        /// </summary>
        internal override void parseParameters(ParserExpression expr)
        {
            reset();
            Utils.skipOpeningParen(expr);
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

            // The quoted text is taken from the matched prefix, not from what follows it in the
            // expression.
            string matchCont = Utils.getQuotedString(m.Value);
            if (string.Empty == matchCont)
                throw new Exception(@"Parsing 'match='; expected None or a quoted string.");

            // A match value of None, quoted or not, leaves nodesToFind unchanged and reports the
            // parameter as not handled.
            if (Regex.IsMatch(matchCont, "^(\"\\')?none\\1"))
                return false;

            nodesToFind = new NodeInfo(Utils.stripQuotes(matchCont), true);
            return true;
        }       
    }
}
