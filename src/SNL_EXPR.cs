/*
 * Holds the SNL lexical constants: marker characters and regular expression patterns that the
 * parsing code uses to recognize names, instances, slices, numbers, quoted strings, brackets,
 * parentheses and operators. Most patterns are anchored with ^, so they match only at the front of
 * the text passed to them. Callers consume input from the front, and named groups such as name,
 * instance, slice, hex, int and bin hand back the useful part of a match.
 */
namespace Intel.DAL.Common.IState.Snl
{
    internal static class SNL_EXPR
    {
        public const char SNL_CURR_NODE_CHAR = '.';
        public const string SNL_CURR_NODE_STR = ".";

        public const string SNL_MATCH_ALL = "*";
        public const string SNL_LEADING_WHITESPACE = "^\\s";

        public const string SNL_NAME = "(?<name>^[a-zA-Z][a-zA-Z0-9_]*)";
        public const string SNL_NAME_AND_WC = "(?<name>^[a-zA-Z\\*\\?][a-zA-Z0-9_\\*\\?]*)";
        public const string SNL_SLICE = "[0-9\\+\\-\\(\\)]+";
        public const string SNL_SLICE_AND_WC = "[0-9\\+\\-\\(\\)\\*\\?]+";
        /// <summary>
        /// Matches a bracketed instance with an optional 0x, hex digits and wildcards, taken lazily
        /// up to the first ']'; for "[0x1F]" the instance group is "0x1F". Plain decimal digits
        /// also fit, since they are hex digits too.
        /// </summary>
        public const string SNL_INSTANCE = "(^\\[)(?<instance>(0x)?[a-fA-F0-9\\*\\?]*?)(\\])";
        /// <summary>
        /// The \2 backreference makes the closing quote match the opening one, so "['abc']" gives
        /// slice "abc", while "['abc\"]" does not match.
        /// </summary>
        public const string SNL_SLICE_SYNTAX = "(^\\[)(\"|')(?<slice>.*?)\\2(\\])";
        public const string SNL_PATH = "(?<node>^[a-zA-Z][a-zA-Z0-9_\\[\\]\\..]+)";
        public const string SNL_WILDCARDS = "[\\?\\*]+";
        public const string SNL_COMMA = "^\\s*,\\s*";

        public const char SNL_LEFT_PAREN_CHAR = '(';
        public const char SNL_RIGHT_PAREN_CHAR = ')';
        public const string SNL_LEFT_PAREN = "(";
        public const string SNL_RIGHT_PAREN = ")";
        public const string SNL_OPENING_PAREN = "(^\\s*\\(\\s*)";
        public const string SNL_CLOSING_PAREN = "(^\\s*\\)\\s*)";
        public const string SNL_OPENING_BRACKET = "(^\\s*\\[\\s*)";
        public const string SNL_CLOSING_BRACKET = "(^\\s*\\]\\s*)";

        /// <summary>
        /// Takes one or two operator characters, so "&amp;&amp;" and "&gt;=" come out as a single
        /// token.
        /// </summary>
        public const string SNL_OPERATORS = "^[&\\|!=><\\^~\\+\\-\\*/%]{1,2}";

        public const string SNL_HEX = "(?<hex>^(0x)[0-9a-fA-F]+)";
        public const string SNL_DEC = "^(0n)?(?<int>[0-9]+)";
        public const string SNL_BIN = "(?<bin>^(0y)[0-1]+)";

        public const char SNL_SINGLE_QUOTE_CHAR = '\'';
        public const char SNL_DOUBLE_QUOTE_CHAR = '"';
        public const string SNL_ANY_QUOTE = "^(\"|')";
        /// <summary>
        /// The \1 backreference and the lazy .*? stop at the first quote of the same kind.
        /// </summary>
        public const string SNL_QUOTED_STRING = "(?<str>^(\"|').*?\\1)";
    }
}
