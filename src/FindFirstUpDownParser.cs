/*
 * Resolves the find-first up/down keyword to a single navigator. Each selected navigator is asked
 * in order for its first match, and the first non-null answer is returned; null comes back only
 * when none match. Height, depth, up start, down start and where are the accepted options; index
 * and slice are not among them.
 */
using System;
using System.Collections.Generic;

namespace Intel.DAL.Common.IState.Snl
{
    [Serializable]
    class FindFirstUpDownParser : NavigationKeywordParser
    {
        public override IStateNav ParseKeyword(List<IStateNav> selNavs, ParserExpression expr)
        {
            parseParameters(expr);

            // The light overload is chosen when there is no predicate and no up or down options.
            // Slice text is not tested here, so only those three decide which overload is called.
            if ((0 == predicate.Count) && ( null == up) && ( null == down))
            {
                // Can use the optimized FindFirstUpDown() overload.
                // Start off by using the first node in the selection.
                for (int index = 0; index < selNavs.Count; )
                {
                    IStateNav bestStateNav = ((IStateSnlNav)selNavs[index++]).FindFirstUpDown(nodesToFind);
                    if (null != bestStateNav)
                        return bestStateNav;
                }
            }
            else
            {
                for (int index = 0; index < selNavs.Count; )
                {
                    IStateNav bestStateNav = ((IStateSnlNav)selNavs[index++]).FindFirstUpDown(nodesToFind, sliceStr, predicate.ToArray(), up, down);
                    if (null != bestStateNav)
                        return bestStateNav;
                }
            }
            return null;
        }

        internal override void parseOptionalParameter(ParserExpression expr)
        {
            if (getHeight(expr))
                return;

            if (getDepth(expr))
                return;

            if (getUpStart(expr))
                return;

            if (getDownStart(expr))
                return;

            if (getWhere(expr))
                return;

            throw new Exception(String.Format("Unrecognized parameter '{0}' to _findfirstupdown().", expr.str));
        }
    }
}
