using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// Lines up the output elements of ladders that share a key in one column (the widest output
    /// of the group, at least minOutputX), moves the right rail with it, then routes every wire
    /// of each ladder around its nodes.
    /// </summary>
    internal static FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> alignAndRoute<T>(int minOutputX, FSharpFunc<Instruction, T> keyFor, FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> ladders)
    {
        var outputXByKey = new Dictionary<T, int>();
        var origin = new GroupOriginMapper<T>(minOutputX);
        foreach (Tuple<T, FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>>> group in ListModule.GroupBy(new InstructionKeyGrouper<T>(keyFor), ladders))
        {
            Tuple<T, int> column = origin.Invoke(group);
            outputXByKey[column.Item1] = column.Item2;
        }
        var result = new List<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>>();
        foreach (Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>> ladder in ladders)
        {
            Instruction op = ladder.Item1;
            FSharpList<Node> nodes = ListModule.Map(new NodeOutputXSetter(op, outputXByKey[keyFor.Invoke(op)]), ladder.Item2);
            FSharpList<LdChannelRouter.WireSpec> specs = ListModule.MapIndexed(new WireSpecBuilder(nodes), ladder.Item3);
            FSharpMap<int, FSharpList<LdChannelRouter.Point2D>> routes = LdChannelRouter.route(ListModule.Map(NodeToObstacle.Instance, nodes), specs);
            result.Add(Tuple.Create(op, nodes, ListModule.MapIndexed(new WireRouteApplier(routes), ladder.Item3)));
        }
        return SeqModule.ToList(result);
    }
}
