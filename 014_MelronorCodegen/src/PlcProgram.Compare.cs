using System.Collections;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// The rest of the Node order after X: Y, width, height, inputs, outputs, order, negated and
    /// expression, with the generic comparer.
    /// </summary>
    internal static int CompareNodesRest(Node _, Node obj, Unit unitVar) =>
        CompareNodesWithComparerRest(LanguagePrimitives.GenericComparer, _, obj, unitVar);

    /// <summary>
    /// The rest of the Node order after label (X first), with the caller's comparer.
    /// </summary>
    internal static int CompareNodesWithComparerRest(IComparer comp, Node _, Node obj, Unit unitVar)
    {
        int res = _.nodeX.CompareTo(obj.nodeX);
        if (res != 0) return res;
        res = _.nodeY.CompareTo(obj.nodeY);
        if (res != 0) return res;
        res = _.nodeWidth.CompareTo(obj.nodeWidth);
        if (res != 0) return res;
        res = _.nodeHeight.CompareTo(obj.nodeHeight);
        if (res != 0) return res;
        res = GenericComparisonWithComparerIntrinsic<FSharpList<Port>>(comp, _.nodeInputs, obj.nodeInputs);
        if (res != 0) return res;
        res = GenericComparisonWithComparerIntrinsic<FSharpList<Port>>(comp, _.nodeOutputs, obj.nodeOutputs);
        if (res != 0) return res;
        res = _.nodeOrder.CompareTo(obj.nodeOrder);
        if (res != 0) return res;
        res = _.nodeNegated.CompareTo(obj.nodeNegated);
        if (res != 0) return res;
        return GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, _.nodeExpression, obj.nodeExpression);
    }

    /// <summary>
    /// The rest of the verification-program order after HasOriginFlow, in field order.
    /// </summary>
    internal static int CompareStVerificationProgramsRest(CanonicalStVerificationProgram @this, CanonicalStVerificationProgram obj, Unit unitVar) =>
        CompareStVerificationProgramsRestWithComparer(LanguagePrimitives.GenericComparer, @this, obj, unitVar);

    internal static int CompareStVerificationProgramsRestWithComparer(IComparer comp, CanonicalStVerificationProgram @this, CanonicalStVerificationProgram obj, Unit unitVar)
    {
        int res = GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.WorkSidsValue, obj.WorkSidsValue);
        if (res != 0) return res;
        res = GenericComparisonWithComparerIntrinsic<FSharpMap<string, CanonicalWorkSymbolSet>>(comp, @this.WorkSymbolsValue, obj.WorkSymbolsValue);
        if (res != 0) return res;
        res = GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.CmdStartByWorkIdValue, obj.CmdStartByWorkIdValue);
        if (res != 0) return res;
        res = GenericComparisonWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.CallInputSymsByCallIdValue, obj.CallInputSymsByCallIdValue);
        if (res != 0) return res;
        return GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.ExitCountSymOptValue, obj.ExitCountSymOptValue);
    }
}

public static partial class PlcProgram
{
    /// <summary>
    /// The executable nodes a view node of expr stands for: the nodes that produce expr and the
    /// nodes wired straight into them.
    /// </summary>
    internal static FSharpList<int> CollectWireIdsForExpression(FSharpList<Node> actual, FSharpList<Wire> actualWires, ScalarExpression expr)
    {
        FSharpList<int> ids = ListModule.Map(NodeIdSelector.Instance, ListModule.Filter(new NodeExpressionMatch(expr), actual));
        var fed = new System.Collections.Generic.List<int>();
        foreach (int id in ids)
        {
            foreach (Wire w in ListModule.Filter(new WireIdMatch(id), actualWires))
            {
                fed.Add(w.FromNode);
            }
        }
        return ListModule.Distinct(ListModule.Append(ids, ListModule.OfSeq(fed)));
    }
}
