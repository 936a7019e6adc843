using Intel.DAL.Common.IState;
using System;

using System.Text.RegularExpressions;

namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// Represents SNL Function key words
    /// </summary>
    internal static class SNL_FUNC
    {
        /// <summary>
        /// Represents the Regex expression to see if Function has any parameters
        /// </summary>
        public const string PARAM_ALL = @"\((?<params>.*?)\)";

        /// <summary>
        /// Represents the Regex expression to see if Function has only 1 parameter which is a Quoted String
        /// </summary>
        public const string PARAM_ONE_QUOTED_STR = @"\s*\(\s*(?<param>(""|').*?\1)\s*\)";

        /// <summary>
        /// Represents the Regex expression to see if Function has only 2 parameters which is a Quoted String
        /// </summary>
        public const string PARAM_TWO_QUOTED_STR = @"\s*\(\s*(?<param1>(""|').*?\1)\s*,\s*(?<param2>(""|').*?\2)\s*\)";

        /// <summary>
        /// Represents "hastag" SNL shortcut function name
        /// </summary>
        public const string HAS_TAG_SHORTCUT = "hastag";

        /// <summary>
        /// Represents the Regex expression for the parameters of the "hastag" function
        /// </summary>
        public const string HAS_TAG = @"\(.*?\)";

        /// <summary>
        /// Represents "gettagval" SNL shortcut function name
        /// </summary>
        public const string GET_TAG_VAL_SHORTCUT = "gettagval";

        /// <summary>
        /// Represents the Regex expression for the parameters of the "gettagval" function
        /// </summary>
        public const string GET_TAG_VAL = @"\(.*?\)";

        /// <summary>
        /// Represents the "getattr" SNL Function name
        /// </summary>
        public const string GET_ATTR = @"getattr\(.*?\)\b";

        /// <summary>
        /// Represents the "getframeall" SNL Function name
        /// </summary>
        public const string FRAMELIST = @"getframeall\(.*?\)\b";

        /// <summary>
        /// Represents the "setframe" SNL keyword
        /// </summary>
        public const string FNC_SET_FRAME = @"setframe\(.*?\)\b";

        /// <summary>
        /// Represents the "tmpframe" SNL keyword
        /// </summary>
        public const string FNC_TEMP_FRAME = @"tmpframe\(.*?\)\b";

        /// <summary>
        /// Represents the "frame" SNL keyword
        /// </summary>
        public const string USE_FRAME = @"^frame\(.*?\)\b";

        /// <summary>
        /// Represents "bitmatch" SNL shortcut function name
        /// </summary>
        public const string FNC_BITMATCH = "bitmatch";

        /// <summary>
        /// Represents "value" SNL shortcut function name
        /// </summary>
        public const string FNC_VALUE = "value";

        /// <summary>
        /// Represents the "contains" SNL keyword
        /// </summary>
        public const string FUNC_CONTAINS = @"\.contains\(.*?\)\b";
    }

    /// <summary>
    /// Represents SNL parameters for SNL functions
    /// </summary>
    public static class SNL_FUNC_PARM
    {
        /// <summary>
        /// Represents "depth" parameter
        /// </summary>
        public const string DEPTH = @"^\s*depth\s*=\s*";

        /// <summary>
        /// Represents "downstart" parameter
        /// </summary>
        public const string DOWNSTART = @"^\s*downstart\s*=\s*";

        /// <summary>
        /// Represents "height" parameter
        /// </summary>
        public const string HEIGHT = @"^\s*height\s*=\s*";

        /// <summary>
        /// Represents "match" parameter
        /// </summary>
        public const string MATCH = @"^\s*match\s*=\s*";

        /// <summary>
        /// Represents "shallow" parameter
        /// </summary>
        public const string SHALLOW = @"^\s*shallow\s*=\s*";

        /// <summary>
        /// Represents "start" parameter
        /// </summary>
        public const string START = @"^\s*start\s*=\s*";

        /// <summary>
        /// Represents "upstart" parameter
        /// </summary>
        public const string UPSTART = @"^\s*upstart\s*=\s*";

        /// <summary>
        /// Represents "where" parameter
        /// </summary>
        public const string WHERE = @"^\s*where\s*=\s*";

        /// <summary>
        /// Represents "index" parameter
        /// </summary>
        public const string INDEX = @"^\s*index\s*=\s*";

        /// <summary>
        /// Represents "name" parameter
        /// </summary>
        public const string NAME = @"^\s*name\s*=\s*";

        /// <summary>
        /// Represents "instance" parameter
        /// </summary>
        public const string INST = @"^\s*instance\s*=\s*";

        /// <summary>
        /// Represents "encoding" parameter
        /// </summary>
        public const string ENCODING = @"^\s*encoding\s*=\s*";

        /// <summary>
        /// Represents the SNL "node" keyword
        /// </summary>
        public const string NODE = "node";

        /// <summary>
        /// Represents the SNL "slice" keyword
        /// </summary>
        public const string SLICE = "slice";

        /// <summary>
        /// Represents the Regex expression that starts with "node" keyword
        /// </summary>
        public const string NODE_EXPR = @"(^node\s*\()";

        /// <summary>
        /// Represents the Regex expression that starts with "slice" keyword
        /// </summary>
        public const string SLICE_EXPR = @"(\s*slice\s*=\s*)";

        /// <summary>
        /// Represents "true" value
        /// </summary>
        public const string VAL_TRUE = @"^true\b";

        /// <summary>
        /// Represents "false" value
        /// </summary>
        public const string VAL_FALSE = @"^false\b";

        /// <summary>
        /// Represents "none" value
        /// </summary>
        public const string VAL_NONE = @"^(""|'|)none\1";

        /// <summary>
        /// Represents "last" value
        /// </summary>
        public const string VAL_LAST = @"^(""|'|)last\1";

        /// <summary>
        /// Represents "rep" value
        /// </summary>
        public const string VAL_REPEAT = @"^(""|'|)rep\1";
    }
}
