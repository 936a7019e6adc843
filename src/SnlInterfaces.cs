using System;
using System.Collections.Generic;
using Intel.DAL.Common.BinaryUtilities;

namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// The result of an SNL evaluation, read through the conversion that fits the caller.
    /// </summary>
    public interface ISnlResult
    {
        bool? AsBool { get; }
        int AsInt { get; }
        DataStore AsBitData { get; }
        string AsString { get; }
        IStateNav AsNav { get; }
        List<bool> AsCollBool { get; }
        List<int> AsCollInt { get; }
        List<BitData> AsCollBitData { get; }
        List<string> AsCollString { get; }
        List<IStateNav> AsCollNav { get; }
        List<ISnlResult> AsColl { get; }
        Object AsObj { get; }
    }

    /// <summary>
    /// A token of a parsed predicate, in postfix order.
    /// </summary>
    public interface ISnlToken
    {
    }

    /// <summary>
    /// An operand of a predicate, read in the context an operator asks for.
    /// </summary>
    public interface ISnlOperandToken : ISnlToken
    {
        ESnlContext Context { get; }
        bool? GetBoolValue( IStateNav nav );
        BitData GetIntValue( IStateNav nav );
        BitData GetBitDataValue( IStateNav nav );
        string GetStrValue( IStateNav nav );
        IStateNav GetNodeValue( IStateNav nav );
        List<IStateNav> GetNodeCollectValue( IStateNav nav );
    }

    /// <summary>
    /// Describes the nodes a navigation step or a find function looks for.
    /// </summary>
    public interface ISnlNodeInfo
    {
        string Name { get; }
        string NamePattern { get; }
        string Instance { get; }
        string InstancePattern { get; }
        string Slices { get; }
        string Encoding { get; }
        bool SingleNode { get; }
    }

    /// <summary>
    /// Optional bounds of an upward search.
    /// </summary>
    public interface ISnlUpOptions
    {
        bool Limit { get; }
        int Levels { get; }
        int Start { get; }
    }

    /// <summary>
    /// Optional bounds of a downward search.
    /// </summary>
    public interface ISnlDownOptions
    {
        bool Limit { get; }
        int Levels { get; }
        int Start { get; }
        bool Shallow { get; }
    }

    /// <summary>
    /// The searches a navigator offers to the SNL keyword parsers. The long forms keep the nodes
    /// that pass the predicate and then apply the slice string.
    /// </summary>
    public interface IStateSnlNav
    {
        List<IStateNav> FindAllDown( ISnlNodeInfo info );
        List<IStateNav> FindAllDown( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlDownOptions down );
        IStateNav FindFirstDown( ISnlNodeInfo info );
        IStateNav FindFirstDown( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlDownOptions down );
        List<IStateNav> FindAllUp( ISnlNodeInfo info );
        List<IStateNav> FindAllUp( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlUpOptions up );
        IStateNav FindFirstUp( ISnlNodeInfo info );
        IStateNav FindFirstUp( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlUpOptions up );
        List<IStateNav> FindAllUpDown( ISnlNodeInfo info );
        List<IStateNav> FindAllUpDown( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlUpOptions up, ISnlDownOptions down );
        IStateNav FindFirstUpDown( ISnlNodeInfo info );
        IStateNav FindFirstUpDown( ISnlNodeInfo info, string slices, ISnlToken[] predicate, ISnlUpOptions up, ISnlDownOptions down );
        List<IStateNav> FindLeaves( ISnlNodeInfo info );
        List<IStateNav> FindLeaves( ISnlNodeInfo info, string slices, ISnlToken[] predicate );
    }
}
