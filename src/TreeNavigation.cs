/*
 * Parses SNL node descriptors and the parameter lists of the find-up and find-down navigation
 * functions, then runs the matching search on each selected navigation. NodeInfo turns a node
 * string into a name, instance, slices and encoding, and counts the characters it consumed in
 * offset so callers can step past the descriptor. KeywordParser reads a ParserExpression in a
 * fixed order: reset, opening paren, required match string, then comma-separated optional
 * parameters that each subclass routes to the getX helpers. Each step advances expr.offset before
 * the next anchored match on expr.str. The results feed FindFirstDown, FindAllDown, FindFirstUp or
 * FindAllUp.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Intel.DAL.Common.IState.Snl
{
    #region NodeInfo class
    /// <summary>
    /// Holds one parsed node descriptor. The public constructor fills it completely, and the
    /// pattern properties turn wildcard names and instances into regular expressions.
    /// </summary>
    [Serializable]
    public class NodeInfo : ISnlNodeInfo
    {
        #region data members

        /// <summary>
        /// Defaults to "*", so a descriptor that never sets a name gives NamePattern ".*$", which
        /// matches any name.
        /// </summary>
        internal string name;
        internal string instance;
        /// <summary>
        /// Receives quoted instance text without wildcards from getInstance, or the slice part
        /// returned through bracket notation; instance only receives text that holds '?' or '*'.
        /// </summary>
        internal string slices;
        internal string encoding;

        readonly string nodeStr;
        /// <summary>
        /// When false, getFormalName, getUnrestrictedName and getInstance throw on any '?' or '*'.
        /// </summary>
        readonly bool wildcards; 
        /// <summary>
        /// Count of characters of nodeStr consumed so far; KeywordParser adds it to expr.offset to
        /// skip the descriptor.
        /// </summary>
        internal int offset;

        #endregion

        #region ctors

        /// <summary>
        /// Parses nothing and leaves nodeStr null; the fields describe a descriptor that matches
        /// any name, with empty instance, slices and encoding.
        /// </summary>
        internal NodeInfo()
        {
            name = "*";
            instance = string.Empty;
            slices = string.Empty;
            encoding = string.Empty;
        }

        /// <summary>
        /// Parses at once, so a malformed descriptor throws here rather than at search time.
        /// </summary>
        public NodeInfo( string nodeStr, bool wildcards )
        {
            name = "*";
            instance = string.Empty;
            slices = string.Empty;
            encoding = string.Empty;
            this.nodeStr = nodeStr;
            this.wildcards = wildcards;
            offset = 0;
            parseNodeString();
        }
        #endregion

        #region properties

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Empty when the name has no wildcard, meaning an exact comparison; otherwise an
        /// end-anchored regex, e.g. "ab*c" becomes "ab.*c$".
        /// </summary>
        public string NamePattern
        {
            get
            { 
                return ( !name.Contains( "?" ) && !name.Contains( "*" ) ) ? string.Empty : getPatternString( name );
            }
        }

        public string Instance
        {
            get { return instance; }
        }
        
        /// <summary>
        /// Unlike NamePattern, only the wildcards are translated and no other characters are
        /// escaped, e.g. "1?" becomes "1.$".
        /// </summary>
        public string InstancePattern
        {
            get
            {
                return ( !instance.Contains( "?" ) && !instance.Contains( "*" ) ) ? string.Empty : handleWildcards( instance ) + "$";
            }
        }

        public string Slices
        {
            get { return slices; }
        }

        public string Encoding
        {
            get { return encoding; }
        }

        /// <summary>
        /// FindAllDownParser sets this to false before searching.
        /// </summary>
        public bool SingleNode { get; set; }
        #endregion

        #region private methods

        /// <summary>
        /// Example: "node('x')" leaves index at 9 after the ')', so name becomes "_node('x')" and
        /// offset grows by 9. The code expects SkipQuotedString to leave index on the closing
        /// quote, because one step later it must find ')'.
        /// </summary>
        void parseNodeString()
        {
            // The "node(" form: a quoted name must follow. The whole wrapper text, prefixed with
            // '_', is kept as the name.
            if( nodeStr.StartsWith( "node(" ) )
            {
                int index = "node(".Length;
                Utils.SkipQuotedString( nodeStr, ref index );
                index++;
                if( nodeStr[index] != ')' )
                    throw new Exception( "Expected a closing ')' for _node wrapper" );
                index++;//skip the ")" 

                name = "_" + nodeStr.Substring( 0, index );
                offset = offset + index;
            }
            else
            {
                // Otherwise a formal name is read first and the rest goes through bracket
                // notation, which fills instance and slices by reference; its return value is
                // added to offset.
                getFormalName();
                offset += Utils.parseBracketNotation( nodeStr.Substring( offset ), ref instance, ref slices, wildcards );
            }
        }

        /// <summary>
        /// Skips one leading whitespace character, then accepts "_node(" or "node(", with optional
        /// spaces before the paren, and moves offset past it; e.g. "_node (" advances offset by 7.
        /// </summary>
        bool isNodeFunction()
        {
            Match m = Regex.Match( nodeStr.Substring( offset ), "^\\s" );
            if( m.Success ) offset += m.Length;

            // Legacy
            if( nodeStr.Substring( offset ).StartsWith( "_" ) )
            {
                m = Regex.Match( nodeStr.Substring( offset + "_".Length ), @"(^node\s*\()" );

                if( m.Success )
                {
                    // The "_node(" gets skipped here
                    offset += m.Length + "_".Length;
                    return true;
                }
            }

            // New
            m = Regex.Match( nodeStr.Substring( offset ), @"(^node\s*\()" );

            if( m.Success )
            {
                // The "node(" gets skipped here
                offset += m.Length;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts a quoted name followed by an optional quoted instance and then encoding, or
        /// named parameters. After a quoted name, up to two named parameters may follow; without
        /// one, up to three. Each read is followed by endOfNodeParameters, which stops at ')' or
        /// the end of the string and continues after a comma.
        /// </summary>
        void parseNodeFunction()
        {
            // we only allow unrestricted names, we don't allow range matching -- you need
            // an "alternations" call to do that.            
            if( '\'' == nodeStr[offset] || '\"' == nodeStr[offset] )
            {
                getUnrestrictedName();
            }
            else
            {
                getNamedParameter();
                if( endOfNodeParameters() ) return;
                getNamedParameter();
                if( endOfNodeParameters() ) return;
                getNamedParameter();
                if( endOfNodeParameters() ) return;
                
                throw new Exception( string.Format( "Too many parmeters were passed to _node(): {0}.", nodeStr ) );
            }

            if( endOfNodeParameters() ) return;

            // there is an unnamed instance or encoding, either
            // both or a single one, in that order
            if( '\'' == nodeStr[offset] || '\"' == nodeStr[offset] )
            {
                getInstance();
                if( endOfNodeParameters() ) return;
                
                getEncoding();
                if( endOfNodeParameters() ) return;

                throw new Exception( string.Format( "Too many parmeters were passed to _node(): {0}.", nodeStr ) );
            }
            getNamedParameter();
            if( endOfNodeParameters() ) return;
            getNamedParameter();
            if( endOfNodeParameters() ) return;

            throw new Exception( string.Format( "Too many parmeters were passed to _node(): {0}.", nodeStr ) );
        }


        /// <summary>
        /// Returns true at the end of the string or after consuming a closing ')' with its
        /// surrounding spaces. Returns false after consuming a comma when a parameter follows.
        /// Throws when a comma is followed by the end or by ')', or when any other text follows.
        /// Only one leading whitespace character is skipped first.
        /// </summary>
        bool endOfNodeParameters()
        {
            Match m = Regex.Match( nodeStr.Substring( offset ), @"^\s" );
            if( m.Success ) offset += m.Length;

            if( offset == nodeStr.Length )
            {
                return true;
            }

            m = Regex.Match( nodeStr.Substring( offset ), @"(^\s*\)\s*)" );  // current parameter is not qualified
            if( m.Success )
            {
                this.offset += m.Length;
                return true;
            }

            m = Regex.Match( nodeStr.Substring( offset ), @"^\s*,\s*" );   // trailing comma
            if( m.Success )
            {
                this.offset += m.Length;
                if( offset == nodeStr.Length )
                {
                    throw new Exception( "Invalid parameters to _node(): a comma was followed by an end of string." );
                }

                if( Regex.IsMatch( nodeStr.Substring( offset ), @"(^\s*\)\s*)" ) )
                {
                    throw new Exception( "Invalid parameters to _node(): a comma was followed by a closing parenthesis." );
                }
                return false;
            }
            throw new Exception( string.Format( "Invalid parameters to _node(). This string followed a parameter: {0}", nodeStr ) );
        }

        /// <summary>
        /// The name must start with a letter or wildcard and continue with letters, digits, '_' or
        /// wildcards; e.g. "core0[1]" gives name "core0" and advances offset by 5, leaving "[1]"
        /// for bracket notation.
        /// </summary>
        void getFormalName()
        {
            Match m = Regex.Match( nodeStr.Substring( offset ), "(?<name>^[a-zA-Z\\*\\?][a-zA-Z0-9_\\*\\?]*)" );
            if( ! m.Success )
            {
                throw new Exception( "A valid node name was expected." );
            }
            
            name = m.Groups["name"].Value;
            offset += m.Length;
            // The wildcard check runs after the name is consumed, so the error message can quote
            // the whole name.
            if( ! wildcards && Regex.IsMatch( name, @"[\?\*]+" ) )
            {
                throw new Exception( string.Format( "The name, '{0}', contains a wildcard; wildcards are not legal outside of a match string of a find function.", name ) );
            }
            
            return;
        }

        /// <summary>
        /// A quoted name may hold characters a formal name cannot. Offset moves past the quoted
        /// text as returned, quotes included, and the quotes are then stripped from the stored
        /// name.
        /// </summary>
        void getUnrestrictedName()
        {
            string quotedStr = Utils.getQuotedString( nodeStr.Substring( offset ) );
            offset += quotedStr.Length;
            name = Utils.stripQuotes( quotedStr );
            
            if( ! wildcards && Regex.IsMatch( name, @"[\?\*]+" ) )
            {
                throw new Exception( string.Format( "The name, '{0}', contains a wildcard; wildcards are not legal outside of a match string of a find function.", name ) );
            }
            return;
        }

        /// <summary>
        /// With wildcards allowed, "'1*'" becomes instance "1*", a match pattern, while "'3'"
        /// becomes slices "3". Without wildcards, only the slices form is accepted.
        /// </summary>
        void getInstance()
        {
            string quotedStr = Utils.getQuotedString( nodeStr.Substring( offset ) );
            offset += quotedStr.Length;
            
            if( wildcards )
            {
                if( Regex.IsMatch( quotedStr, @"[\?\*]+" ) )
                {
                    instance = Utils.stripQuotes( quotedStr );
                }
                else
                {
                    slices = Utils.stripQuotes( quotedStr );
                }
            }
            else 
            {
                if( Regex.IsMatch( quotedStr, @"[\?\*]+" ) )
                {
                    throw new Exception( string.Format( "The instance, '{0}', contains a wildcard; wildcards are not legal outside of a match string of a find function.", quotedStr ) );
                }
                else
                {
                    slices = Utils.stripQuotes( quotedStr );
                }
            }        
            return;
        }

        /// <summary>
        /// No wildcard check is made here; the stripped text is stored as given.
        /// </summary>
        void getEncoding()
        {
            string quotedStr = Utils.getQuotedString( nodeStr.Substring( offset ) );
            offset += quotedStr.Length;
            encoding = Utils.stripQuotes( quotedStr );
            return;
        }

        /// <summary>
        /// Keys are tried in the order name, instance, encoding and may appear in any order in the
        /// text; a repeated key overwrites the value set earlier.
        /// </summary>
        void getNamedParameter()
        {
            Match m = Regex.Match( nodeStr.Substring( offset ), @"^\s*name\s*=\s*" );
            if( m.Success )
            {
                offset += m.Length;
                getUnrestrictedName();
                return;
            }

            m = Regex.Match( nodeStr.Substring( offset ), @"^\s*instance\s*=\s*" );
            if( m.Success )
            {
                offset += m.Length;
                getInstance();
                return;
            }
            m = Regex.Match( nodeStr.Substring( offset ), @"^\s*encoding\s*=\s*" );
            if( m.Success )
            {
                offset += m.Length;
                getEncoding();
                return;
            }
            throw new Exception( string.Format( "Invalid parameter to _node(): {0}", nodeStr ) );
        }

        /// <summary>
        /// Dots are escaped before the wildcards are translated, so the '.' that handleWildcards
        /// adds stays unescaped. The later escapes do not touch the '.' and '*' it adds. Example:
        /// "a.b*" becomes "a\.b", then "a\.b.*", then "a\.b.*$".
        /// </summary>
        static string getPatternString( string inVal )
        {
            return handleWildcards( inVal.Replace( ".", @"\." ) )
                .Replace( "[", @"\[" )
                .Replace( "/", @"\/" )
                .Replace( "^", @"\^" )
                .Replace( "$", @"\$" )
                .Replace( "|", @"\|" )
                .Replace( "+", @"\+" )
                .Replace( "(", @"\(" )
                .Replace( ")", @"\)" )
                .Replace( "{", @"\{" ) + "$";
        }

        /// <summary>
        /// Translates '*' to ".*" and '?' to '.', leaving all other characters as they are.
        /// </summary>
        static string handleWildcards( string inVal )
        {
            return inVal.Replace( "*", ".*" ).Replace( '?', '.' );
        }
        #endregion
    }
    #endregion
    #region Navigation keyword classes
    /// <summary>
    /// Base for the find-function parsers; the fields below hold the result of the latest
    /// parseParameters call and are read by ParseKeyword right after.
    /// </summary>
    [Serializable]
    internal class KeywordParser
    {
        /// <summary>
        /// predicateParser is static: the first instance creates it and later instances reuse it,
        /// while each instance gets its own predicate list.
        /// </summary>
        public KeywordParser()
        {
            if( predicateParser == null )
            {
                predicateParser = new SnlPredicateParser();
            }
            this.predicate = new List<SnlToken>();
            reset();
        }

        /// <summary>
        /// parseParameters calls this first, so a reused parser carries no slice, predicate, or
        /// up/down options over from an earlier expression.
        /// </summary>
        internal void reset()
        {
            nodesToFind = null;
            sliceStr = string.Empty;
            predicate.Clear();
            up = null;
            down = null;
        }

        /// <summary>
        /// open starts at 1 in parseOptionalParameters to account for the paren skipped here, so
        /// the order of these calls must be kept.
        /// </summary>
        internal virtual void parseParameters( ParserExpression expr )
        {
            reset();
            Utils.skipOpeningParen( expr );
            parseRequiredMatchString( expr );
            parseOptionalParameters( expr );
        }

        internal void parseRequiredMatchString( ParserExpression expr )
        {
            // Example: for "_node('a')", NodeInfo consumes 9 characters of "node('a')", so
            // expr.offset advances by 1 + 9 = 10. Wildcards are refused in this form.
            if( expr.str.StartsWith( "_node" ) )
            {
                // NodeInfo reads the descriptor from "node(", so it is handed the text past the "_".
                this.nodesToFind = new NodeInfo( expr.str.Substring( "_".Length ), false );
                expr.offset += "_".Length + this.nodesToFind.offset;
            }
            else
            {
                // A quoted match string is parsed with wildcards allowed after its quotes are
                // stripped, so "'core*'" gives name "core*".
                string quotedStr = Utils.getQuotedString( expr.str );
                expr.offset += quotedStr.Length;
                this.nodesToFind = new NodeInfo( Utils.stripQuotes( quotedStr ), true );
            }
        }

        /// <summary>
        /// After a comma, an optional '(' opens a nested parameter package and increments open.
        /// Without a comma, ')' tokens are consumed while open is above zero, and the method throws
        /// if any remain open. Example: after "('x'", the text ", depth=2)" consumes the comma and
        /// leaves open at 1. The next call consumes ")" and drops open to 0.
        /// </summary>
        static void getPunctuation( ParserExpression expr, ref int open )
        { // two passes are needed for this verification so we call it on its own
            Match m;
            m = Regex.Match( expr.str, @"^\s*,\s*" );   
            if( m.Success )
            {
                expr.offset += m.Length;
                m = Regex.Match( expr.str, @"(^\s*\(\s*)" );   // potential opening of parameter package
                if( m.Success )
                {
                    open++;
                    expr.offset += m.Length;
                    return;
                }
            }
            else
            {
                while( open > 0 )
                {
                    m = Regex.Match( expr.str, @"(^\s*\)\s*)" );  // closing of parameter package
                    if( !m.Success )
                    {
                        break;
                    }
                    open--;
                    expr.offset += m.Length;
                }
                if( open > 0 )
                {
                    throw new Exception( "Error parsing function parameters: no closing paren found." );
                }
            }
            m = Regex.Match( expr.str, @"^\s" );
            if( m.Success ) expr.offset += m.Length;
        }

        /// <summary>
        /// Stops once every paren is closed or the expression is exhausted. Each pass handles
        /// punctuation first, then at most one parameter.
        /// </summary>
        internal void parseOptionalParameters( ParserExpression expr )
        {
            int open = 1;// the opening paren

            while( 0 < open && false == expr.EOS )
            {
                getPunctuation( expr, ref open );
                if( 0 < open )  // the expr is long enough to continue parsing
                {
                    parseOptionalParameter( expr );
                }
            }
        }

        /// <summary>
        /// Subclasses override this to try each key they accept and throw on anything else.
        /// </summary>
        internal virtual void parseOptionalParameter( ParserExpression expr )
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each getX helper returns whether its key matched, so a caller can try the next. height
        /// creates the up options if needed and sets a limited level count.
        /// </summary>
        internal bool getHeight( ParserExpression expr )
        {
            Match m = Regex.Match( expr.str, @"^\s*height\s*=\s*" );
            if( m.Success )
            {
                expr.offset += m.Length;
                if( up == null )
                {
                    up = new SnlUpOptions();
                }
                up.levels = Utils.parseIntegerValue( expr );
                up.limit = true;
            }
            return m.Success;
        }

        internal bool getDepth( ParserExpression expr )
        {
            Match m = Regex.Match( expr.str, @"^\s*depth\s*=\s*" );
            if( m.Success )
            {
                expr.offset += m.Length;
                if( down == null )
                {
                    down = new SnlDownOptions();
                }
                down.levels = Utils.parseIntegerValue( expr );
                down.limit = true;
            }
            return m.Success;
        }

        /// <summary>
        /// Sets the same start on both up and down, creating both. Parameters are read left to
        /// right, so "start=1, upstart=3" would give up.start 3 and down.start 1.
        /// </summary>
        internal bool getStart( ParserExpression expr )
        {
            Match m = Regex.Match( expr.str, @"^\s*start\s*=\s*" );
            if( m.Success )
            {
                expr.offset += m.Length;
                int start = Utils.parseIntegerValue( expr );
                if( up == null )
                {
                    up = new SnlUpOptions();
                }
                up.start = start;
                if( down == null )
                {
                    down = new SnlDownOptions();
                }
                down.start = start;
            }
            return m.Success;
        }

        internal bool getUpStart( ParserExpression expr )
        {
            Match m = Regex.Match( expr.str, @"^\s*upstart\s*=\s*" );
            if( m.Success )
            {
                expr.offset += m.Length;
                if( up == null )
                {
                    up = new SnlUpOptions();
                }
                up.start = Utils.parseIntegerValue( expr );
            }
            return m.Success;
        }

        internal bool getDownStart( ParserExpression expr )
        {
            Match m = Regex.Match( expr.str, @"^\s*downstart\s*=\s*" );
            if( m.Success )
            {
                expr.offset += m.Length;
                if( down == null )
                {
                    down = new SnlDownOptions();
                }
                down.start = Utils.parseIntegerValue( expr );
            }
            return m.Success;
        }

        internal bool getSlice( ParserExpression expr )
        {
            Match m = Regex.Match( expr.str, @"^\s*slice\s*=\s*" );
            if( m.Success )
            {
                expr.offset += m.Length;

                // NOTE this check "slice = 'none'" must be repeated in IndexList.cs
                Match noneMatch = Regex.Match( expr.str, SNL_FUNC_PARM.VAL_NONE, RegexOptions.IgnoreCase );  // who cares about case?
                // A failed match has length 0, so this addition changes nothing when the value is
                // not 'none'.
                expr.offset += noneMatch.Length;
                // With 'none', sliceStr keeps its current value, which is empty after reset unless
                // an earlier index or slice set it.
                if( !noneMatch.Success )
                {
                    string quotedStr = Utils.getQuotedString( expr.str );
                    expr.offset += quotedStr.Length;
                    sliceStr = Utils.stripQuotes( quotedStr );
                }
            }
            return m.Success;
        }

        /// <summary>
        /// index=N is stored as its decimal text in sliceStr, so index and slice overwrite each
        /// other and the last one written wins.
        /// </summary>
        internal bool getIndex( ParserExpression expr )
        {
            Match m = Regex.Match( expr.str, @"^\s*index\s*=\s*" );
            if( m.Success )
            {
                expr.offset += m.Length;
                this.sliceStr = Utils.parseIntegerValue( expr ).ToString();
            }
            return m.Success;
        }

        /// <summary>
        /// Tokens are appended, so several where clauses accumulate; 'none' adds nothing.
        /// </summary>
        internal bool getWhere( ParserExpression expr )
        {
            Match m = Regex.Match( expr.str, @"^\s*where\s*=\s*" );
            if( m.Success )
            {
                expr.offset += m.Length;

                Match noneMatch = Regex.Match( expr.str, SNL_FUNC_PARM.VAL_NONE, RegexOptions.IgnoreCase );
                if( noneMatch.Success )
                {
                    expr.offset += noneMatch.Length;
                }
                else
                {
                    string quotedStr = Utils.getQuotedString( expr.str );
                    expr.offset += quotedStr.Length;
                    predicate.AddRange( predicateParser.parsePredicate( quotedStr ) );
                }
            }
            return m.Success;
        }

        internal NodeInfo nodesToFind;
        /// <summary>
        /// Empty means no slice was given; FindAllUpParser checks this to pick its simple overload.
        /// </summary>
        internal string sliceStr;
        internal List<SnlToken> predicate;
        /// <summary>
        /// up and down stay null unless a height, depth or start key created them; ParseKeyword
        /// uses null to pick the simpler search overload.
        /// </summary>
        internal SnlUpOptions up;
        internal SnlDownOptions down;
        internal static SnlPredicateParser predicateParser; // this is an optimization to avoid repeating the instantiation of the parser class, state used transiently.
    }// end class KeywordParser

    /// <summary>
    /// Returns a single navigation
    /// </summary>
    [Serializable]
    internal class NavigationKeywordParser : KeywordParser  // supports returning a single navigation
    {
        public NavigationKeywordParser()
        {
        }
        public virtual IStateNav ParseKeyword( List<IStateNav> selNavs, ParserExpression expr )
        {
            throw new NotSupportedException();
        }
    }// end class NavigationKeywordParser

    /// <summary>
    /// returns a collection of navigations
    /// </summary>
    [Serializable]
    internal class CollectionKeywordParser : KeywordParser  // supports returning a list of navigations
    {
        public CollectionKeywordParser()
        {
        }
        /// <summary>
        /// FindAllUpParser overrides only this overload and FindAllDownParser only the shallow one
        /// below, so calling the other overload on either throws NotSupportedException.
        /// </summary>
        public virtual List<IStateNav> ParseKeyword( List<IStateNav> selNavs, ParserExpression expr )
        {
            throw new NotSupportedException();
        }
        public virtual List<IStateNav> ParseKeyword( List<IStateNav> selNavs, ParserExpression expr, bool shallow )
        {
            throw new NotSupportedException();
        }
    }// end class CollectionKeywordParser

    [Serializable]
    internal class FindFirstDownParser : NavigationKeywordParser
    {
        /// <summary>
        /// Searches each selected navigation in list order and returns the first hit, or null when
        /// none matches. This parser accepts neither slice nor index, so sliceStr stays empty here.
        /// </summary>
        public override IStateNav ParseKeyword( List<IStateNav> selNavs, ParserExpression expr )
        {
            IStateNav tmpNav;

            parseParameters( expr );

            if( ( this.predicate.Count == 0 ) && ( this.down == null ) ) // Simple, find the first node with name and instance match.
            {
                for( int i = 0; i < selNavs.Count; i++ )
                {
                    tmpNav = ( ( IStateSnlNav )selNavs[i] ).FindFirstDown( this.nodesToFind );
                    if( tmpNav != null ) return tmpNav;
                }
            }
            else // Parameters have been supplied, parameter parsing can assume that both the predicate and down portion are not null.
            {
                for( int i = 0; i < selNavs.Count; i++ )
                {
                    tmpNav = ( ( IStateSnlNav )selNavs[i] ).FindFirstDown( this.nodesToFind, sliceStr, this.predicate.ToArray(), this.down );
                    if( tmpNav != null ) return tmpNav;
                }
            }
            return null;
        }

        /// <summary>
        /// The key regexes are anchored and need '=', so "depth" cannot match text meant for
        /// another key.
        /// </summary>
        internal override void parseOptionalParameter( ParserExpression expr )
        {
            if( getDepth( expr ) ) return;
            if( getStart( expr ) ) return;
            if( getWhere( expr ) ) return;

            throw new Exception( string.Format( "Unrecognized parameter '{0}' to _findfirstdown().", expr.str ) );
        }
    }

    [Serializable]
    internal class FindAllDownParser : CollectionKeywordParser
    {
        /// <summary>
        /// down is always created so the shallow flag can be passed. The results of every selected
        /// navigation are merged into one list through mergeNavLists.
        /// </summary>
        public override List<IStateNav> ParseKeyword( List<IStateNav> selNavs, ParserExpression expr, bool shallow )
        {
            List<IStateNav> foundNavs = new List<IStateNav>();

            parseParameters( expr );

            this.nodesToFind.SingleNode = false;
            if( this.down == null )
            {
                this.down = new SnlDownOptions();
            }
            this.down.shallow = shallow;

            foreach( IStateNav nav in selNavs )
            {
                Utils.mergeNavLists( ref foundNavs, ( ( IStateSnlNav )nav ).FindAllDown( this.nodesToFind, sliceStr, this.predicate.ToArray(), this.down ) );
            }
            return foundNavs;
        }
        internal override void parseOptionalParameter( ParserExpression expr )
        {
            if( getDepth( expr ) ) return;
            if( getStart( expr ) ) return;
            if( getIndex( expr ) ) return;
            if( getWhere( expr ) ) return;
            if( getSlice( expr ) ) return;

            throw new Exception( string.Format( "Unrecognized parameter '{0}' to _find[all]down().", expr.str ) );
        }
    }

    [Serializable]
    internal class FindFirstUpParser : NavigationKeywordParser
    {
        /// <summary>
        /// Mirrors FindFirstDownParser upward: the first hit in list order wins, and null means
        /// none matched.
        /// </summary>
        public override IStateNav ParseKeyword( List<IStateNav> selNavs, ParserExpression expr )
        {
            IStateNav tmpNav;
            parseParameters( expr );

            if( ( this.predicate.Count == 0 ) && ( this.up == null ) ) // Simple, find the first node with name and instance match.
            {
                for( int i = 0; i < selNavs.Count; i++ )
                {
                    tmpNav = ( ( IStateSnlNav )selNavs[i] ).FindFirstUp( nodesToFind );
                    if( tmpNav != null ) return tmpNav;
                }
            }
            else // Parameters have been supplied, parameter parsing can assume that both the predicate and up instances are not null.
            {
                for( int i = 0; i < selNavs.Count; i++ )
                {
                    tmpNav = ( ( IStateSnlNav )selNavs[i] ).FindFirstUp( nodesToFind, sliceStr, this.predicate.ToArray(), this.up );
                    if( tmpNav != null ) return tmpNav;
                }
            }
            return null;
        }

        internal override void parseOptionalParameter( ParserExpression expr )
        {
            if( getHeight( expr ) ) return;
            if( getStart( expr ) ) return;
            if( getWhere( expr ) ) return;

            throw new Exception( string.Format( "Unrecognized parameter '{0}' to _findfirstup().", expr.str ) );
        }
    }

    [Serializable]
    internal class FindAllUpParser : CollectionKeywordParser
    {
        /// <summary>
        /// Uses the simple overload only when no slice, index, where, height or start was given.
        /// Unlike FindAllDownParser, it leaves SingleNode and any shallow setting untouched.
        /// </summary>
        public override List<IStateNav> ParseKeyword( List<IStateNav> selNavs, ParserExpression expr )
        {
            List<IStateNav> foundNavs = new List<IStateNav>();

            parseParameters( expr );

            if( string.Empty == sliceStr && 0 == this.predicate.Count && this.up == null ) // default invocation --instance does not matter.
            {
                foreach( IStateNav nav in selNavs )
                {
                    Utils.mergeNavLists( ref foundNavs, ( ( IStateSnlNav )nav ).FindAllUp( this.nodesToFind ) );
                }
            }
            else
            {
                foreach( IStateNav nav in selNavs )
                {
                    Utils.mergeNavLists( ref foundNavs, ( ( IStateSnlNav )nav ).FindAllUp( this.nodesToFind, sliceStr, this.predicate.ToArray(), this.up ) );
                }
            }
            return foundNavs;
        }

        /// <summary>
        /// Accepts height, start, index, where and slice; any other text throws and names the
        /// function.
        /// </summary>
        internal override void parseOptionalParameter( ParserExpression expr )
        {
            if( getHeight( expr ) ) return;
            if( getStart( expr ) ) return;
            if( getIndex( expr ) ) return;
            if( getWhere( expr ) ) return;
            if( getSlice( expr ) ) return;

            throw new Exception( string.Format( "Unrecognized parameter '{0}' to _find[all]up().", expr.str ) );
        }
    }
    #endregion
}
