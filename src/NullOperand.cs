namespace Intel.DAL.Common.IState.Snl
{
    using System;
    using System.Collections.Generic;
    using Intel.DAL.Common.BinaryUtilities;

    /// <summary>
    /// A null SNL token that have no value.
    /// </summary>
    [Serializable]
    internal sealed class NullOperand : SnlOperandToken
    {
        /// <summary>
        /// The instance of this class.
        /// </summary>
        private static NullOperand instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        private NullOperand()
            : base(string.Empty, ESnlTokenType.Literal, ESnlContext.None)
        {
        }

        /// <summary>
        /// Gets the instance of this class.
        /// </summary>
        public static NullOperand Instance
        {
            get
            {
                // The instance is created on first access and reused after that. The constructor
                // is private, so this property is the only way to get one.
                return NullOperand.instance ?? (NullOperand.instance = new NullOperand());
            }
        }

        /// <summary>
        /// Gets the token's value as bit data based on the current state navigation object.
        /// </summary>
        /// <param name="nav">
        /// The state navigation node.
        /// </param>
        /// <returns>
        /// The token value as BitData, <code>null</code> in case of no matching value.
        /// </returns>
        public override BitData GetBitDataValue(IStateNav nav)
        {
            // The nav argument is never read, so a null node is accepted. Null here means no
            // matching value.
            return null;
        }

        /// <summary>
        /// Gets the token's value as Boolean based on the current state navigation object.
        /// </summary>
        /// <param name="nav">
        /// The state navigation node.
        /// </param>
        /// <returns>
        /// The token value as Boolean, <code>null</code> in case of no matching value.
        /// </returns>
        public override bool? GetBoolValue(IStateNav nav)
        {
            // Null, not false, so callers can tell no value from a false result.
            return null;
        }

        /// <summary>
        /// Gets the token's value as integer based on the current state navigation object.
        /// </summary>
        /// <param name="nav">
        /// The state navigation node.
        /// </param>
        /// <returns>
        /// The token value as integer, <code>null</code> in case of no matching value.
        /// </returns>
        public override BitData GetIntValue(IStateNav nav)
        {
            // Null signals no value, as in the other scalar lookups.
            return null;
        }

        /// <summary>
        /// Gets the token's node value according to a state navigation node
        /// </summary>
        /// <param name="nav">
        /// The state navigation node.
        /// </param>
        /// <returns>
        /// The child's node, <code>null</code> in case of not found child.
        /// </returns>
        public override IStateNav GetNodeValue(IStateNav nav)
        {
            // No child node is ever found for this operand.
            return null;
        }

        /// <summary>
        /// Gets the token's value as string based on the current state navigation object.
        /// </summary>
        /// <param name="nav">
        /// The state navigation node.
        /// </param>
        /// <returns>
        /// The token value as string, <code>null</code> in case of no matching value.
        /// </returns>
        public override string GetStrValue(IStateNav nav)
        {
            // Null, not an empty string, marks the missing value.
            return null;
        }

        /// <summary>
        /// Gets the token's value as a collection of nodes based on the current state navigation object.
        /// </summary>
        /// <param name="nav">
        /// The state navigation node.
        /// </param>
        /// <returns>
        /// The token value as a collection of nodes., an empty collection in case of no matching value.
        /// </returns>
        public override List<IStateNav> GetNodeCollectValue(IStateNav nav)
        {
            // A new list is built on every call, so a caller that adds to the result never changes
            // what later calls return. Callers can iterate it without a null check.
            return new List<IStateNav>();
        }
    }
}
