/*
 * Resolves the find-all up/down keyword. parseParameters first fills the inherited fields for the
 * node description, slice, predicate and up/down options. FindAllUpDown then runs on every
 * selected navigator, and the matches are merged into one list. Optional parameters are passed to
 * parseOptionalParameter, which tries each option helper in turn and throws when none accepts the
 * text.
 */
using System;
using System.Collections.Generic;

namespace Intel.DAL.Common.IState.Snl
{
    [Serializable]
    class FindAllUpDownParser : CollectionKeywordParser
    {
        public override List<IStateNav> ParseKeyword(List<IStateNav> selNavs, ParserExpression expr, bool shallow)
        {
            var res = new List<IStateNav>(); 
            parseParameters(expr);
            // If no slice, where-predicate, up options or down options were given, the lighter
            // overload that takes only the node description is used. Any one of them forces the
            // full overload.
            if ((string.Empty == sliceStr) && ( 0 == predicate.Count) && ( null == up) && ( null == down))
            {
                // Can use the optimized FindAllUpDown() function.
                foreach (IStateNav selNav in selNavs)
                {
                    Utils.mergeNavLists(ref res, ((IStateSnlNav)selNav).FindAllUpDown(nodesToFind));
                }
            }
            else
            {
                if (null == down)
                    down = new SnlDownOptions();
                // If no down options were parsed, defaults are created, so the full overload
                // always gets non-null down options that carry the caller's shallow flag.
                down.shallow = shallow;

                foreach (IStateNav selNav in selNavs)
                {
                    Utils.mergeNavLists(ref res, ((IStateSnlNav)selNav).FindAllUpDown(nodesToFind, sliceStr, predicate.ToArray(), up, down));
                }
            }
            return res;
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

            if (getIndex(expr))
                return;

            if (getWhere(expr))
                return;

            if (getSlice(expr))
                return;

            throw new Exception(String.Format("Unrecognized parameter '{0}' to _find[all]updown().", expr.str));
        }
    }
}
