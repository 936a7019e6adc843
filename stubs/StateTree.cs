// Stand-in for the host that hands navigators in: a small in-memory state tree (devices,
// registers, fields) built in code, and a navigator over it that implements IStateNav and the
// searches the SNL keyword parsers call (IStateSnlNav).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState.Snl;

namespace Intel.DAL.Common.IState
{
    /// <summary>
    /// One node of the tree; Add makes it the parent of another node.
    /// </summary>
    public class StateNode
    {
        public readonly string Name;
        public readonly int Instance;
        public BitData Value;
        public string Description = string.Empty;
        public int CustomId;
        public bool IsDeviceNode;
        public IndexList MapIntoParent;
        public readonly Dictionary<string, string> Tags = new Dictionary<string, string>();
        public readonly List<StateNode> Children = new List<StateNode>();
        public StateNode Parent { get; private set; }

        public StateNode( string name, int instance, BitData value )
        {
            Name = name;
            Instance = instance;
            Value = value;
        }

        /// <summary>
        /// Returns the child, so that its own children can be added to it.
        /// </summary>
        public StateNode Add( StateNode child )
        {
            child.Parent = this;
            Children.Add( child );
            return child;
        }
    }

    /// <summary>
    /// A navigator on a StateNode. Down searches go depth first; up searches walk the ancestors.
    /// </summary>
    public class StateNav : IStateNav, IStateSnlNav
    {
        private StateNode node;

        public StateNav( StateNode node )
        {
            this.node = node;
        }

        #region IStateAccess
        /// <summary>
        /// A copy, since the evaluator may change what it reads.
        /// </summary>
        public DataStore Read()
        {
            return new BitData( node.Value.BitSize, 0 ) | node.Value;
        }

        /// <summary>
        /// The listed bits, the first listed as the lowest.
        /// </summary>
        public DataStore Read( IndexList fields )
        {
            BitData bits = new BitData( fields.Count, 0 );
            for( int i = 0; i < fields.Count; i++ )
                bits.Copy( (uint)i, node.Value, (uint)fields[i], 1 );
            return bits;
        }

        public object ReadObj()
        {
            return node;
        }

        public bool Test( ValuePredicate predicate )
        {
            BitData value = (BitData)( null == predicate.Fields ? Read() : Read( predicate.Fields ) );
            return null == predicate.B ? value.ValueEquals( predicate.A ) : ( value & predicate.A ).ValueEquals( predicate.B );
        }
        #endregion

        #region IStateNav
        public IStateNav Clone()
        {
            return new StateNav( node );
        }

        public bool MoveToNode( IStateNav other )
        {
            node = ( (StateNav)other ).node;
            return true;
        }

        public bool MoveToRoot()
        {
            while( null != node.Parent )
                node = node.Parent;
            return true;
        }

        public bool MoveToParent()
        {
            if( null == node.Parent )
                return false;
            node = node.Parent;
            return true;
        }

        /// <summary>
        /// Stops at the nearest device node, this node included; stays put when there is none.
        /// </summary>
        public bool MoveUpToFirstDeviceNode()
        {
            for( StateNode n = node; null != n; n = n.Parent )
            {
                if( n.IsDeviceNode )
                {
                    node = n;
                    return true;
                }
            }
            return false;
        }

        public IStateNavIterator GetNextGenNodes()
        {
            return new ChildIterator( node.Children );
        }

        public int Instance { get { return node.Instance; } }
        public string Id { get { return node.Name + "[" + node.Instance + "]"; } }
        public string Path { get { return ( null == node.Parent ) ? Id : new StateNav( node.Parent ).Path + "." + Id; } }
        public string Name { get { return node.Name; } }
        public string Description { get { return node.Description; } }
        public int CustomId { get { return node.CustomId; } }
        public bool IsDeviceNode { get { return node.IsDeviceNode; } }
        public bool IsLeaf { get { return 0 == node.Children.Count; } }
        public bool IsRoot { get { return null == node.Parent; } }
        public IndexList MapIntoParent { get { return node.MapIntoParent; } }
        public int OffsetIntoParent { get { return ( null == node.MapIntoParent ) ? 0 : node.MapIntoParent[0]; } }
        public int Size { get { return node.Value.BitSize; } }

        public IEnumerable<string> GetAllInnateTags()
        {
            return node.Tags.Keys;
        }

        public bool HasTag( string tag )
        {
            return node.Tags.ContainsKey( tag );
        }

        public bool TryGetTagValue( string tag, out string value )
        {
            return node.Tags.TryGetValue( tag, out value );
        }
        #endregion

        #region IStateSnlNav
        /// <summary>
        /// The path step a.b: the children that match; only the first when one node is asked for
        /// and no slices were given.
        /// </summary>
        public List<IStateNav> FindAllDown( ISnlNodeInfo info )
        {
            List<IStateNav> found = finish( node.Children.Where( n => matches( n, info ) ), info, string.Empty, null );
            return ( info.SingleNode && string.Empty == info.Slices && found.Count > 1 ) ? found.GetRange( 0, 1 ) : found;
        }

        public List<IStateNav> FindAllDown( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlDownOptions down )
        {
            return finish( below( node, n => matches( n, info ), down ), info, slices, predicate );
        }

        public IStateNav FindFirstDown( ISnlNodeInfo info )
        {
            return FindFirstDown( info, string.Empty, null, null );
        }

        public IStateNav FindFirstDown( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlDownOptions down )
        {
            return FindAllDown( info, slices, predicate, down ).FirstOrDefault();
        }

        public List<IStateNav> FindAllUp( ISnlNodeInfo info )
        {
            return FindAllUp( info, string.Empty, null, null );
        }

        public List<IStateNav> FindAllUp( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlUpOptions up )
        {
            return finish( above( up ).Where( n => matches( n, info ) ), info, slices, predicate );
        }

        public IStateNav FindFirstUp( ISnlNodeInfo info )
        {
            return FindFirstUp( info, string.Empty, null, null );
        }

        public IStateNav FindFirstUp( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlUpOptions up )
        {
            return FindAllUp( info, slices, predicate, up ).FirstOrDefault();
        }

        public List<IStateNav> FindAllUpDown( ISnlNodeInfo info )
        {
            return FindAllUpDown( info, string.Empty, null, null, null );
        }

        /// <summary>
        /// Searches down from each ancestor in turn, the nearest first.
        /// </summary>
        public List<IStateNav> FindAllUpDown( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlUpOptions up, ISnlDownOptions down )
        {
            IEnumerable<StateNode> found = above( up ).SelectMany( ancestor => below( ancestor, n => matches( n, info ), down ) );
            return finish( found.Distinct(), info, slices, predicate );
        }

        public IStateNav FindFirstUpDown( ISnlNodeInfo info )
        {
            return FindFirstUpDown( info, string.Empty, null, null, null );
        }

        public IStateNav FindFirstUpDown( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlUpOptions up, ISnlDownOptions down )
        {
            return FindAllUpDown( info, slices, predicate, up, down ).FirstOrDefault();
        }

        /// <summary>
        /// The leaves below this node that match; all of them when info is null.
        /// </summary>
        public List<IStateNav> FindLeaves( ISnlNodeInfo info )
        {
            return FindLeaves( info, string.Empty, null );
        }

        public List<IStateNav> FindLeaves( ISnlNodeInfo info, string slices, ISnlToken[] predicate )
        {
            return finish( below( node, n => 0 == n.Children.Count && matches( n, info ), null ), info, slices, predicate );
        }
        #endregion

        /// <summary>
        /// By name (exactly, or by the name pattern) and by instance (exactly, or by the instance
        /// pattern); a name written _node('...') is unwrapped first.
        /// </summary>
        private static bool matches( StateNode n, ISnlNodeInfo info )
        {
            if( null == info )
                return true;
            bool name = ( string.Empty == info.NamePattern )
                ? n.Name == Utils.ExtractRawNodeNameFromWrapper( info.Name )
                : Regex.IsMatch( n.Name, "^" + info.NamePattern );
            if( string.Empty != info.InstancePattern )
                return name && Regex.IsMatch( n.Instance.ToString(), "^" + info.InstancePattern );
            return name && ( string.Empty == info.Instance || n.Instance.ToString() == info.Instance );
        }

        /// <summary>
        /// Applies the node info's slices, then the predicate, then the slice string.
        /// </summary>
        private static List<IStateNav> finish( IEnumerable<StateNode> nodes, ISnlNodeInfo info, string slices, ISnlToken[] predicate )
        {
            List<IStateNav> found = nodes.Select( n => (IStateNav)new StateNav( n ) ).ToList();
            if( null != info )
                found = SnlParser.GetSlices( found, info.Slices );
            return SnlParser.GetSlices( SnlParser.GetMatchPredicate( found, predicate ), slices );
        }

        /// <summary>
        /// Depth first from start (0 is the node itself, 1 its children) down to Levels; a shallow
        /// search goes no further below a node that matched.
        /// </summary>
        private static List<StateNode> below( StateNode from, Func<StateNode, bool> match, ISnlDownOptions down )
        {
            int start = ( null == down ) ? 1 : down.Start;
            int levels = ( null == down ) ? int.MaxValue : down.Levels;
            bool shallow = ( null != down ) && down.Shallow;
            var found = new List<StateNode>();
            Action<StateNode, int> walk = null;
            walk = ( n, depth ) =>
            {
                bool hit = depth >= start && match( n );
                if( hit )
                    found.Add( n );
                if( ( hit && shallow ) || depth >= levels )
                    return;
                foreach( StateNode child in n.Children )
                    walk( child, depth + 1 );
            };
            walk( from, 0 );
            return found;
        }

        /// <summary>
        /// This node's ancestors from start (0 is the node itself, 1 its parent) up to Levels.
        /// </summary>
        private List<StateNode> above( ISnlUpOptions up )
        {
            int start = ( null == up ) ? 1 : up.Start;
            int levels = ( null == up ) ? int.MaxValue : up.Levels;
            var found = new List<StateNode>();
            int height = 0;
            for( StateNode n = node; null != n && height <= levels; n = n.Parent, height++ )
            {
                if( height >= start )
                    found.Add( n );
            }
            return found;
        }

        private class ChildIterator : IStateNavIterator
        {
            private readonly List<StateNode> children;
            private int index = -1;

            public ChildIterator( List<StateNode> children )
            {
                this.children = children;
            }

            public bool MoveNext()
            {
                return ++index < children.Count;
            }

            public IStateNav Current
            {
                get { return new StateNav( children[index] ); }
            }
        }
    }
}
