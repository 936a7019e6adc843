using Intel.DAL.Common.IState;

using System.Text.RegularExpressions;

namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// Represents SNL Keywords
    /// </summary>
    internal static class SNL_KEY
    {
        /// <summary>
        /// Represents token prefix
        /// </summary>
        public const string KEY_PREFIX = "_";

        /// <summary>
        /// Represents Regex expression for exact match
        /// </summary>
        public const string STARTS_WITH = @"^";

        /// <summary>
        /// Represents Regex expression for word delimiter
        /// </summary>
        public const string WORD_DELIM = @"\b";

        /// <summary>
        /// Represents "null" SNL keyword
        /// </summary>
        public const string NULL = "null";

        /// <summary>
        /// Represents "node" SNL keyword
        /// </summary>
        public const string NODE = "node";

        /// <summary>
        /// Represents "superroot" SNL keyword
        /// </summary>
        public const string SUPERROOT = "superroot";

        /// <summary>
        /// Represents "deviceroot" SNL keyword
        /// </summary>
        public const string DEVICEROOT = "deviceroot";

        /// <summary>
        /// Represents "parent" SNL keyword
        /// </summary>
        public const string PARENT = "parent";

        /// <summary>
        /// Represents "children" SNL keyword
        /// </summary>
        public const string CHILDREN = "children";

        /// <summary>
        /// Represents "where" SNL keyword
        /// </summary>
        public const string WHERE = "where";

        /// <summary>
        /// Represents "index" SNL keyword
        /// </summary>
        public const string INDEX = "index";

        /// <summary>
        /// Represents "slice" SNL keyword
        /// </summary>
        public const string SLICE = "slice";

        /// <summary>
        /// Represents "first" SNL keyword
        /// </summary>
        public const string FIRST = "first";

        /// <summary>
        /// Represents "last" SNL keyword
        /// </summary>
        public const string LAST = "last";

        /// <summary>
        /// Represents "null" SNL keyword Regex expression
        /// </summary>
        public const string NULL_EXPR = @"^null\b";

        /// <summary>
        /// Represents "node" SNL keyword Regex expression
        /// </summary>
        public const string NODE_EXPR = @"^node\s*\(";

        /// <summary>
        /// Represents "superroot" SNL keyword Regex expression
        /// </summary>
        public const string SUPERROOT_EXPR = @"^superroot\b";

        /// <summary>
        /// Represents "device" SNL keyword Regex expression
        /// </summary>
        public const string DEVROOT_EXPR = @"^deviceroot\b";

        /// <summary>
        /// Represents "parent" SNL keyword Regex expression
        /// </summary>
        public const string PARENT_EXPR = @"^parent\b";

        /// <summary>
        /// Represents "children" SNL keyword Regex expression
        /// </summary>
        public const string CHILDREN_EXPR = @"^children(\[(?<nums>.*?)\])?";

        /// <summary>
        /// Represents "where" SNL keyword Regex expression
        /// </summary>
        public const string WHERE_EXPR = @"^where\s*\(";

        #region Internal Tokens. (Start with prefix "_")

        /// <summary>
        /// Represents "null" SNL keyword internal token
        /// </summary>
        public const string NULL_TOKEN = KEY_PREFIX + NULL;

        /// <summary>
        /// Represents "node" SNL keyword internal token
        /// </summary>
        public const string NODE_TOKEN = KEY_PREFIX + NODE;

        /// <summary>
        /// Represents "superroot" SNL keyword internal token
        /// </summary>
        public const string SUPERROOT_TOKEN = KEY_PREFIX + SUPERROOT;

        /// <summary>
        /// Represents "deviceroot" SNL keyword internal token
        /// </summary>
        public const string DEVROOT_TOKEN = KEY_PREFIX + DEVICEROOT;

        /// <summary>
        /// Represents "parent" SNL keyword internal token
        /// </summary>
        public const string PARENT_TOKEN = KEY_PREFIX + PARENT;

        /// <summary>
        /// Represents the Regex expression for the parameter list of a function
        /// </summary>
        public const string PARAMS = @"\s*\(.*?\)";

        /// <summary>
        /// Represents "findfirstdown" SNL keyword. It finds the first object in downstream of a node asserts if error occurs
        /// </summary>
        public const string FIND_FIRST_DWN_FNC = KEY_PREFIX + "findfirstdown" + PARAMS;

        /// <summary>
        /// Represents "findalldown" SNL keyword. It finds all objects in downstream of a node and returns a collection or assert if error occurs
        /// </summary>
        public const string FIND_ALL_DWN_FNC = KEY_PREFIX + "findalldown" + PARAMS;

        /// <summary>
        /// Represents "finddown" SNL keyword. It finds the first object in downstream of a node returns null if error occurs
        /// </summary>
        public const string FIND_DWN_FNC = KEY_PREFIX + "finddown" + PARAMS;

        /// <summary>
        /// Represents "findfirstup" SNL keyword. It finds the first object in upstream of a node asserts if error occurs
        /// </summary>
        public const string FIND_FIRST_UP_FNC = KEY_PREFIX + "findfirstup" + PARAMS;

        /// <summary>
        /// Represents "findallup" SNL keyword. It finds all objects in upstream of a node and returns a collection or assert if error occurs
        /// </summary>
        public const string FIND_ALL_UP_FNC = KEY_PREFIX + "findallup" + PARAMS;

        /// <summary>
        /// Represents "findup" SNL keyword. It finds the first object in upstream of a node returns null if error occurs
        /// </summary>
        public const string FIND_UP_FNC = KEY_PREFIX + "findup" + PARAMS;

        /// <summary>
        /// Represents "findfirstupdown" SNL keyword. It finds the first object in upstream and downstream of a node asserts if error occurs
        /// </summary>
        public const string FIND_FIRST_UP_DWN_FNC = KEY_PREFIX + "findfirstupdown" + PARAMS;

        /// <summary>
        /// Represents "findallupdown" SNL keyword. It finds all objects in upstream and downstream of a node and returns a collection or assert if error occurs
        /// </summary>
        public const string FIND_ALL_UP_DWN_FNC = KEY_PREFIX + "findallupdown" + PARAMS;

        /// <summary>
        /// Represents "findupdown" SNL keyword. It finds the first object in upstream and downstream of a node returns null if error occurs
        /// </summary>
        public const string FIND_UP_DWN_FNC = KEY_PREFIX + "findupdown" + PARAMS;

        /// <summary>
        /// Represents "findleafnodes" SNL keyword. It finds all leaf nodes in downstream of a node.
        /// </summary>
        public const string FIND_LEAVES_FNC = KEY_PREFIX + "findleafnodes" + PARAMS;

        /// <summary>
        /// Represents "where" SNL keyword
        /// </summary>
        public const string WHERE_FNC = KEY_PREFIX + "where" + PARAMS;

        /// <summary>
        /// Represents "node" SNL keyword
        /// </summary>
        public const string NODE_FNC = KEY_PREFIX + "node" + PARAMS;

        #endregion Internal Tokens


        #region SHORTCUTS through SNL Interceptor

        /// <summary>
        /// Represents the "find" SNL keyword
        /// </summary>
        public const string FIND_SHORTCUT = "find";

        /// <summary>
        /// Represents the "first" SNL keyword
        /// </summary>
        public const string FIRST_SHORTCUT = "first";

        /// <summary>
        /// Represents the "all" SNL keyword
        /// </summary>
        public const string ALL_SHORTCUT = "all";

        /// <summary>
        /// Represents the Regex expression for "down" SNL keyword
        /// </summary>
        public const string DOWN = @"^down\b";

        /// <summary>
        /// Represents the Regex expression for "up" SNL keyword
        /// </summary>
        public const string UP = @"^up\b";

        /// <summary>
        /// Represents the Regex expression for "updown" SNL keyword
        /// </summary>
        public const string UP_DOWN = @"^updown\b";

        /// <summary>
        /// Represents the Regex expression for "leafnodes" SNL keyword
        /// </summary>
        public const string LEAVES = @"^leafnodes\b";

        /// <summary>
        /// Represents "id" parameter
        /// </summary>
        public const string ID = @"^id\s*\(";

        #endregion SHORTCUTS


    }
}
