// Stand-in for the state-model interfaces that the SNL code imports. In the full system a state
// model of the hardware hands navigators in; that model is outside code not to be had here. This
// file holds only the members the SNL code calls; StateTree.cs implements them in memory.
using System.Collections.Generic;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState.Snl;

namespace Intel.DAL.Common.IState
{
    /// <summary>
    /// Reads and tests a node's value.
    /// </summary>
    public interface IStateAccess
    {
        DataStore Read();
        DataStore Read( IndexList fields );
        object ReadObj();
        bool Test( ValuePredicate predicate );
    }

    /// <summary>
    /// A cursor on one node of the state tree; the Move methods move it in place.
    /// </summary>
    public interface IStateNav : IStateAccess
    {
        IStateNav Clone();
        bool MoveToNode( IStateNav other );
        bool MoveToRoot();
        bool MoveToParent();
        bool MoveUpToFirstDeviceNode();
        IStateNavIterator GetNextGenNodes();

        int Instance { get; }
        string Path { get; }
        string Id { get; }
        string Name { get; }
        string Description { get; }
        int CustomId { get; }
        bool IsDeviceNode { get; }
        bool IsLeaf { get; }
        bool IsRoot { get; }
        IndexList MapIntoParent { get; }
        int OffsetIntoParent { get; }
        int Size { get; }

        IEnumerable<string> GetAllInnateTags();
        bool HasTag( string tag );
        bool TryGetTagValue( string tag, out string value );
    }

    public interface IStateNavIterator
    {
        bool MoveNext();
        IStateNav Current { get; }
    }

    /// <summary>
    /// A test of a node's value (or of the listed fields of it): value == A, or (value &amp; A) == B
    /// when B is given.
    /// </summary>
    public class ValuePredicate
    {
        public readonly IndexList Fields;
        public readonly ESnlBinaryOperator Operator;
        public readonly BitData A;
        public readonly BitData B;

        public ValuePredicate( IndexList fields, ESnlBinaryOperator op, BitData a, BitData b )
        {
            Fields = fields;
            Operator = op;
            A = a;
            B = b;
        }
    }
}
