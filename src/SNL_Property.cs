using Intel.DAL.Common.IState;

using System.Text.RegularExpressions;

namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// Represents SNL Properties
    /// </summary>
    public static class SNL_PROPERTY
    {
        /// <summary>
        /// Represents token prefix
        /// </summary>
        public const string PROP_PREFIX = "_";

        /// <summary>
        /// Represents Regex expression for exact match
        /// </summary>
        public const string STARTS_WITH = @"^";

        /// <summary>
        /// Represents Regex expression for word delimiter
        /// </summary>
        public const string WORD_DELIM = @"\b";

        /// <summary>
        /// Represents the Regex expression that contains property name only if starts with "_" and has any word characters
        /// </summary>
        public const string PROP_EXPR = STARTS_WITH + PROP_PREFIX + @"(?<prop>\w*?)" + WORD_DELIM;

        /// <summary>
        /// Represents the "bits" SNL property internal name. 
        /// This instructs the database engine to get bit indices for a field out of all the property values of a node
        /// </summary>
        public const string BIT_INDICES = "bits";

        /// <summary>
        /// Represents the "bool" SNL property internal name. 
        /// This instructs the database engine to get the value property of a node and interpret it as a bool since value is always returned as a string value.
        /// </summary>
        public const string BOOL_VAL = "bool";

        /// <summary>
        /// Represents the "customid" SNL property internal name. 
        /// This instructs the database engine to get the customid property of a node
        /// </summary>
        public const string CUSTOMID = "customid";

        /// <summary>
        /// Represents the "description" SNL property internal name. 
        /// This instructs the database engine to get the description property of a node
        /// </summary>
        public const string DESC = "description";

        /// <summary>
        /// Represents the "device" SNL property internal name. 
        /// This instructs the database engine to get the device property of a node
        /// </summary>
        public const string DEVICE_LNODE = "device";

        /// <summary>
        /// Represents the "flavor" SNL property internal name. 
        /// This instructs the database engine to get the flavor property of a node
        /// </summary>
        public const string FLAVOR = "flavor";

        /// <summary>
        /// Represents the "id" SNL property internal name. 
        /// This instructs the database engine to get the id property of a node
        /// </summary>
        public const string ID = "id";

        /// <summary>
        /// Represents the "instance" SNL property internal name. 
        /// This instructs the database engine to get the instance property of a node
        /// </summary>
        public const string INST = "instance";

        /// <summary>
        /// Represents the "int" SNL property internal name. 
        /// This instructs the database engine to get the value property of a node and interpret it as an int 
        /// since value is always returned as a string value.
        /// </summary>
        public const string INT_VAL = "int";

        /// <summary>
        /// Represents the "isdevicenode" SNL property internal name. 
        /// This instructs the database engine to get isdevicenode value of a node
        /// </summary>
        public const string IS_DEV = "isdevicenode";

        /// <summary>
        /// Represents the "isleaf" SNL property internal name. 
        /// This instructs the database engine to get isleaf value of a node
        /// </summary>
        public const string IS_LEAF = "isleaf";

        /// <summary>
        /// Represents the "isroot" SNL property internal name. 
        /// This instructs the database engine to get isroot value of a node
        /// </summary>
        public const string IS_ROOT = "isroot";

        /// <summary>
        /// Represents the "map" SNL property internal name. 
        /// This instructs the database engine to interpret the value of a node based on an internal encoding like binary
        /// </summary>
        public const string MAP = "map";

        /// <summary>
        /// Represents the "name" SNL property internal name. 
        /// This instructs the database engine to get name value of a node
        /// </summary>
        public const string NAME = "name";

        /// <summary>
        /// Represents the "offset" SNL property internal name. 
        /// This instructs the database engine to get map offset value
        /// </summary>
        public const string OFFSET = "offset";

        /// <summary>
        /// Represents the "path" SNL property internal name. 
        /// This instructs the database engine to get the path property of a node
        /// </summary>
        public const string PATH = "path";

        /// <summary>
        /// Represents the "string" SNL property internal name. 
        /// This instructs the database engine to get the value property of a node as a string
        /// </summary>
        public const string STR_VAL = "string";

        /// <summary>
        /// Represents the "size" SNL property internal name. 
        /// This instructs the database engine to get map size value
        /// </summary>
        public const string SIZE = "size";

        /// <summary>
        /// Represents the "tags" SNL property internal name. 
        /// This instructs the database engine to get the tags of a node
        /// </summary>
        public const string TAGS = "tags";

        /// <summary>
        /// Represents the "version" SNL property internal name. 
        /// This instructs the database engine to get the version property of a node
        /// </summary>
        public const string VERSION = "version";

        /// <summary>
        /// Represents the "value" SNL property internal name. 
        /// This instructs the database engine to get the value property of a node as string. 
        /// This is the default SNL property returned in cases of getting none.
        /// </summary>
        public const string VAL = "value";
        /// <summary>
        /// Represents the "object" SNL property internal name when 
        /// object member of node such as name or instance are used 
        /// instead of properties, e.g a.object.name
        /// </summary>
        public const string OBJ = "object";

        /// <summary>
        /// Represents the "address" SNL property internal name. 
        /// </summary>
        public const string ADDRESS = "address";

        /// <summary>
        /// Represents the Regex expression for the parameters of the "hasaddress" SNL shortcut function.
        /// </summary>
        public const string HAS_ADDRESS = @"\(.*?\)";

        /// <summary>
        /// Represents the Regex expression for the parameters of the "hasbits" SNL shortcut function.
        /// </summary>
        public const string HAS_BITS = @"\(.*?\)";


        /// <summary>
        /// Represents the Regex expression for the parameters of the "bits" SNL keyword
        /// </summary>
        public const string BIT_INDICES_EXPR = @"\(.*?\)";

        #region SNL Property names as regex values without the prefix

        /// <summary>
        /// Represents "bool" SNL keyword as a bool value for a Regex expression
        /// </summary>
        public const string BOOL_VAL_EXPR = @"^" + BOOL_VAL + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "customid" property as a string value for a Regex expression
        /// </summary>
        public const string CUSTOMID_EXPR = @"^" + CUSTOMID + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "description" property as a string value for a Regex expression
        /// </summary>
        public const string DESC_EXPR = @"^" + DESC + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "device" property as a string value for a Regex expression
        /// </summary>
        public const string DEVICE_LNODE_EXPR = @"^" + DEVICE_LNODE + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "flavor" property as a string value for a Regex expression
        /// </summary>
        public const string FLAVOR_EXPR = @"^" + FLAVOR + WORD_DELIM;

        /// <summary>
        /// Represents "id" SNL keyword as a bool value for a Regex expression
        /// </summary>
        public const string ID_EXPR = @"^" + ID + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "instance" property as a string value for a Regex expression
        /// </summary>
        public const string INST_EXPR = @"^" + INST + WORD_DELIM;

        /// <summary>
        /// Represents "int" SNL keyword as a an integer value for a Regex expression
        /// </summary>
        public const string INT_VAL_EXPR = "^" + INT_VAL + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "isdevicenode" property as a string value for a Regex expression
        /// </summary>
        public const string IS_DEV_EXPR = "^" + IS_DEV + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "isleaf" property as a string value for a Regex expression
        /// </summary>
        public const string IS_LEAF_EXPR = "^" + IS_LEAF + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "isroot" property as a string value for a Regex expression
        /// </summary>
        public const string IS_ROOT_EXPR = "^" + IS_ROOT + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "map" property as a string value for a Regex expression
        /// </summary>
        public const string MAP_EXPR = "^" + MAP + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "name" property as a string value for a Regex expression
        /// </summary>
        public const string NAME_EXPR = "^" + NAME + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "offset" property as a string value for a Regex expression
        /// </summary>
        public const string OFFSET_EXPR = "^" + OFFSET + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "path" property as a string value for a Regex expression
        /// </summary>
        public const string PATH_EXPR = "^" + PATH + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "string" property as a string value for a Regex expression
        /// </summary>
        public const string STR_VAL_EXPR = "^" + STR_VAL + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "size" property as a string value for a Regex expression
        /// </summary>
        public const string SIZE_EXPR = "^" + SIZE + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "tags" property as a string value for a Regex expression
        /// </summary>
        public const string TAGS_EXPR = "^" + TAGS + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "version" property as a string value for a Regex expression
        /// </summary>
        public const string VERSION_EXPR = "^" + VERSION + WORD_DELIM;

        /// <summary>
        /// Represents the SNL "value" property as a string value for a Regex expression
        /// </summary>
        public const string VAL_EXPR = "^" + VAL + @"(\[.*?\])?" + WORD_DELIM;
        #endregion
    }
}
