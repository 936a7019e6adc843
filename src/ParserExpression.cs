/*
 * Wraps an SNL string with a read offset. str is the unread tail, and the appended period keeps
 * that tail non-empty even once EOS is true.
 */
using System;

namespace Intel.DAL.Common.IState.Snl
{
    [Serializable]
    class ParserExpression
    {
        private readonly int length;
        internal readonly string snlString;
        internal int         offset;

        internal bool EOS
        {
            get { return (offset == length); }
        }

        internal string str
        {
            get { return snlString.Substring(offset); }
        }

        internal ParserExpression(string snlString)
        {
            length = snlString.Length;
            this.snlString = snlString + '.';
            offset = 0;
        }
    }
}
