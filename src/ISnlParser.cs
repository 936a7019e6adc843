using System.Collections.Generic;

namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// Interface for implementions for parsing SNL.
    /// </summary>
    public interface ISnlParser
    {
        /// <summary>
        /// Evaluates an SNL expression and returns its result.
        /// </summary>
        /// <param name="startNav">
        /// The IStateNav positioned at the node from where you'd like to evaluate.
        /// </param>
        /// <param name="snlString">"
        /// The SNL expression to evaluate.
        /// </param>
        /// <returns>
        /// An attribute-framework specific object. Works for boolean, ints, strings,
        /// single state nodes, and multiple state nodes.
        /// </returns>
        ISnlResult Evaluate(IStateNav startNav, string snlString);

        /// <summary>
        /// Selects a single node from SNL. If snlString resolves to multiple nodes,
        /// the first one found will be returned, but the remaining nodes will be ignored.
        /// </summary>
        /// <param name="startNav">
        /// The IStateNav positioned at the node from where you're SNLing.
        /// </param>
        /// <param name="snlString">
        /// The SNL expression you want to evaluate.
        /// </param>
        /// <returns>
        /// The node that satisifies the request.
        /// </returns>
        IStateNav SelectSingleNode(IStateNav startNav, string snlString);

        /// <summary>
        /// Selects a collection of nodes from SNL.
        /// </summary>
        /// <param name="startNav">
        /// The IStateNav positioned at the node from where you're SNLing.
        /// </param>
        /// <param name="snlString">
        /// The SNL expression you want to evaluate.
        /// </param>
        /// <returns>
        /// The collection of IStateNav objects that result from the SNL expression.
        /// </returns>
        List<IStateNav> Select(IStateNav startNav, string snlString);

        /// <summary>
        /// Selects a single node from SNL and moves the nav to that node.
        /// If snlString resolves to multiple nodes, the first one found
        /// will be moved to, but the remaining nodes will be ignored.
        /// </summary>
        /// <param name="startNav">
        /// The IStateNav positioned at the node from where you're SNLing.
        /// </param>
        /// <param name="snlString">
        /// The SNL expression you want to evaluate.
        /// </param>
        /// <returns>
        /// Whether or not a node could be found from the SNL expression.
        /// </returns>
        bool MoveToNode(IStateNav startNav, string snlString);
    }
}
