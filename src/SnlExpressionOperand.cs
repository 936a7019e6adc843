/*
 * Implements an operand token whose value is a nested SNL expression, evaluated on demand against
 * whatever nav the caller passes, through a private SnlParser. The scalar accessors go through
 * Evaluate and convert the ISnlResult. The node accessors go through Select. With a null nav, the
 * scalar path yields an SnlNullResult and the node path yields an empty list. The second
 * constructor works out the token's context by reparsing the query part of the segments as a
 * quoted predicate, and falls back to ITERATION when there is no query.
 */
using System;
using System.Collections.Generic;

using Intel.DAL.Common.BinaryUtilities;

namespace Intel.DAL.Common.IState.Snl
{
    [Serializable()]
    internal sealed class SnlExpressionOperand : SnlOperandToken
    {
        private readonly string snlExpr;
        private readonly SnlParser parser;

        public override bool? GetBoolValue(IStateNav nav)
        {
            return realEval(nav).AsBool;
        }

        public override BitData GetIntValue(IStateNav nav)
        {
            // GetIntValue and GetBitDataValue both return the same cast of AsBitData.
            return (BitData)realEval(nav).AsBitData;
        }

        public override BitData GetBitDataValue(IStateNav nav)
        {
            return (BitData)realEval(nav).AsBitData;
        }

        public override string GetStrValue(IStateNav nav)
        {
            return realEval(nav).AsString;
        }

        public override IStateNav GetNodeValue(IStateNav nav)
        {
            List<IStateNav> retValColl = eval(nav);
            // An empty selection, including the empty list produced for a null nav, gives null
            // rather than throwing.
            return (retValColl.Count > 0 ? retValColl[0] : null);
        }

        public override List<IStateNav> GetNodeCollectValue(IStateNav nav)
        {
            return eval(nav);
        }

        #region Constructor
        internal SnlExpressionOperand(string strVal, ESnlContext context) : base(strVal, ESnlTokenType.EXPRESSION_OPERAND, context)
        {
            snlExpr = strVal;
            parser = new SnlParser();
        }

        internal SnlExpressionOperand(string strVal, SnlSimpleExpressionSegments segments) : base(strVal, ESnlTokenType.EXPRESSION_OPERAND, ESnlContext.ERROR)
        {
            snlExpr = strVal;
            parser = new SnlParser();
            if (null != segments.Query)
            {
                SnlPredicateParser predParser = new SnlPredicateParser();
                // The query is wrapped in single quotes so the predicate parser reads it as
                // exactly one operand token. Any other token count throws.
                SnlToken[] result = predParser.parsePredicate("'" + segments.Query + "'");
                if (1 != result.Length)
                {
                    throw new Exception("this fragile piece of parsing code can't handle the query in the ExpressionOperand: " + segments.Query);
                }
                SnlOperandToken operand = result[0] as SnlOperandToken;
                if (null == operand)
                {
                    throw new Exception("this fragile piece of parsing code broke on casting to operand: " + segments.Query);
                }
                // The token takes its context from that single parsed operand, overriding the
                // ERROR passed to the base constructor.
                this.context = operand.Context;
            }
            else
            {
                this.context = ESnlContext.ITERATION; //big assumption -- anything using _() can be applied to multiple nodes
            }
        }
        #endregion

        #region Method(s)
        private List<IStateNav> eval(IStateNav nav)
        {
            // A null nav returns a fresh empty list, so callers can always iterate the result.
            return (null != nav ? parser.Select(nav, snlExpr) : new List<IStateNav>());
        }

        /// <summary>
        /// A null nav yields a null result, so the Get*Value accessors give null when no nav is
        /// given.
        /// </summary>
        private ISnlResult realEval(IStateNav nav)
        {
            return (null != nav ? parser.Evaluate(nav, snlExpr) : new SnlNullResult());
        }
        #endregion
    }
}
