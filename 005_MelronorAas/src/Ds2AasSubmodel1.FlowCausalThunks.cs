/*
 * Deferred builders, written as F# function objects, that produce model nodes for flows, causal
 * links between works, systems and array members. Each class captures its inputs in public fields
 * through its constructor and does its work only when Invoke is called, so callers can collect
 * builders first and run them later. The causal builders resolve qualified work names through
 * ResolveWorkQualifiedName against a shared uid dictionary and binding map at invoke time, so any
 * dictionary entries added before Invoke runs are visible. The remaining classes are currying
 * adapters: each applies one argument to an inner function and wraps the partial result, so a
 * multi-argument function is fed one argument per Invoke.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas
{
  public static partial class Ds2AasSubmodel1
  {
    /// <summary>
    /// Builds one Flow node from a captured name, uid and body builder, adding an origin marker
    /// only for the origin flow.
    /// </summary>
    internal sealed class FlowNodeThunk : FSharpFunc<Unit, ModelNode>
    {
      /// <summary>
      /// A shared ref cell, not a copied bool: it is read when Invoke runs, so a value set on the
      /// cell after construction is what the node reflects.
      /// </summary>
      public FSharpRef<bool> isOrigin;
      public string flName;
      public string flUid;
      public FSharpFunc<Unit, FSharpList<ModelNode>> flBodyBuilder;

      internal FlowNodeThunk(FSharpRef<bool> isOrigin, string flName, string flUid, FSharpFunc<Unit, FSharpList<ModelNode>> flBodyBuilder)
      {
        this.isOrigin = isOrigin;
        this.flName = flName;
        this.flUid = flUid;
        this.flBodyBuilder = flBodyBuilder;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        // The IsOrigin field is present only when the cell holds true; a non-origin flow gets no
        // IsOrigin field at all rather than one set to false.
        FSharpList<Tuple<string, ModelValue>> originFields = isOrigin.contents
          ? FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("IsOrigin", ModelValue.NewMBool(true)), FSharpList<Tuple<string, ModelValue>>.Empty)
          : FSharpList<Tuple<string, ModelValue>>.Empty;
        // The body builder runs on every Invoke, so calling this thunk twice builds the child
        // nodes twice instead of reusing them.
        return ordered(mkNamed("Flow", flUid, flName, originFields), flBodyBuilder.Invoke(null), flowLists);
      }
    }

    /// <summary>
    /// Builds a Causal node with the fixed operator "&lt;|&gt;" that links exactly one source work
    /// to exactly one target work, each given as qualified-name segments.
    /// </summary>
    internal sealed class CausalPairThunk : FSharpFunc<Unit, ModelNode>
    {
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      public FSharpMap<string, int> sysBindings;
      public FSharpList<QuerySegment> segA;
      public FSharpList<QuerySegment> segB;

      internal CausalPairThunk(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings, FSharpList<QuerySegment> segA, FSharpList<QuerySegment> segB)
      {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.sysBindings = sysBindings;
        this.segA = segA;
        this.segB = segB;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        // The third argument is null for both lookups, and both use the same system instance name
        // and bindings, so the two sides are resolved in the same scope.
        FSharpList<string> sourceUids = ResolveWorkQualifiedName(workUidBySysFlowName, sysInstName, null, segA, sysBindings);
        FSharpList<string> targetUids = ResolveWorkQualifiedName(workUidBySysFlowName, sysInstName, null, segB, sysBindings);
        // Only the first resolved uid on each side is used; extra matches are dropped, and an
        // empty resolution makes Head throw InvalidOperationException. Drop is always false here,
        // unlike WorkEndpointFactory, which copies the item's flag.
        ModelNode source = mkNode("WorkEndpoint", null, FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("WorkRef", ModelValue.NewMRef(sourceUids.Head)), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Drop", ModelValue.NewMBool(false)), FSharpList<Tuple<string, ModelValue>>.Empty)));
        ModelNode target = mkNode("WorkEndpoint", null, FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("WorkRef", ModelValue.NewMRef(targetUids.Head)), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Drop", ModelValue.NewMBool(false)), FSharpList<Tuple<string, ModelValue>>.Empty)));
        return mkNode("Causal", null,
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Operator", ModelValue.NewMString("<|>")),
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Sources", ModelValue.NewMNodeList(FSharpList<ModelNode>.Cons(source, FSharpList<ModelNode>.Empty))),
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Targets", ModelValue.NewMNodeList(FSharpList<ModelNode>.Cons(target, FSharpList<ModelNode>.Empty))),
          FSharpList<Tuple<string, ModelValue>>.Empty))));
      }
    }

    /// <summary>
    /// Turns one resolved work uid into a WorkEndpoint node that carries the captured endpoint
    /// item's drop flag, so every uid from the same item shares that flag.
    /// </summary>
    internal sealed class WorkEndpointFactory : FSharpFunc<string, ModelNode>
    {
      public AstEndpointItem it;

      internal WorkEndpointFactory(AstEndpointItem it)
      {
        this.it = it;
      }

      /// <summary>
      /// For a uid u and an item whose DropFlag is true, the result is a WorkEndpoint with WorkRef
      /// set to a reference to u and Drop set to true.
      /// </summary>
      public override ModelNode Invoke(string u)
      {
        return mkNode("WorkEndpoint", null, FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("WorkRef", ModelValue.NewMRef(u)), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Drop", ModelValue.NewMBool(it.DropFlag)), FSharpList<Tuple<string, ModelValue>>.Empty)));
      }
    }

    internal sealed partial class EndpointListContext : FSharpFunc<AstEndpointItem, FSharpList<ModelNode>>
    {
      /// <summary>
      /// Resolution context shared by every endpoint item this instance maps: the uid dictionary,
      /// the system instance name and the name bindings.
      /// </summary>
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      public FSharpMap<string, int> sysBindings;

      internal EndpointListContext(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings)
      {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.sysBindings = sysBindings;
      }
        /// <summary>One WorkEndpoint per work the item names, all with the item's drop flag.</summary>
        public override FSharpList<ModelNode> Invoke(AstEndpointItem it)
        {
            // Map keeps resolution order and length: an item resolving to three uids yields three
            // endpoints in that order, and one resolving to none yields an empty list.
            return ListModule.Map<string, ModelNode>(new WorkEndpointFactory(it), ResolveWorkQualifiedName(workUidBySysFlowName, sysInstName, null, it.QNameSegments, sysBindings));
        }
    }

    /// <summary>
    /// General form of a causal link: the captured operator text, with the left endpoint items as
    /// Sources and the right ones as Targets, each side expanded through CollectEndpointNodes.
    /// </summary>
    internal sealed class CausalNodeThunk : FSharpFunc<Unit, ModelNode>
    {
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      public FSharpMap<string, int> sysBindings;
      public FSharpList<AstEndpointItem> rhsEp;
      public string op;
      public FSharpList<AstEndpointItem> lhsEp;

      /// <summary>
      /// The parameters come as right side, operator, left side, the reverse of the
      /// Sources-then-Targets order in the node, so swapping the two list arguments reverses the
      /// link's direction.
      /// </summary>
      internal CausalNodeThunk(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings, FSharpList<AstEndpointItem> rhsEp, string op, FSharpList<AstEndpointItem> lhsEp)
      {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.sysBindings = sysBindings;
        this.rhsEp = rhsEp;
        this.op = op;
        this.lhsEp = lhsEp;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        // Endpoints are resolved at invoke time, so the Sources and Targets reflect the uid
        // dictionary as it stands when the node is built.
        return mkNode("Causal", null,
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Operator", ModelValue.NewMString(op)),
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Sources", ModelValue.NewMNodeList(CollectEndpointNodes(workUidBySysFlowName, sysInstName, sysBindings, lhsEp))),
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Targets", ModelValue.NewMNodeList(CollectEndpointNodes(workUidBySysFlowName, sysInstName, sysBindings, rhsEp))),
          FSharpList<Tuple<string, ModelValue>>.Empty))));
      }
    }

    /// <summary>
    /// Final stage of an int, int to string curried adapter: it forwards the last int to the inner
    /// function unchanged.
    /// </summary>
    internal sealed class IndexFuncWrapper : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> InnerFunc;

      internal IndexFuncWrapper(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int arg30)
      {
        return InnerFunc.Invoke(arg30);
      }
    }

    /// <summary>
    /// Applies the first int to the inner function and wraps the remaining one-int function, so
    /// f(a)(b) passes through two adapters before the inner result is reached.
    /// </summary>
    internal sealed class IndexCurryFunc : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

      internal IndexCurryFunc(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override FSharpFunc<int, string> Invoke(int arg20)
      {
        return new IndexFuncWrapper(InnerFunc.Invoke(arg20));
      }
    }

    /// <summary>
    /// Entry stage for a string, int, int to string function: for arguments "x", 1 and 2 there are
    /// three Invoke calls, with each call wrapping the partial result in the next adapter down.
    /// </summary>
    internal sealed class StringIndexCurryFunc : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

      internal StringIndexCurryFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
      {
        return new IndexCurryFunc(InnerFunc.Invoke(arg10));
      }
    }

    internal sealed partial class SubmodelArrayBuilder : FSharpFunc<Unit, ModelNode>
    {
      /// <summary>
      /// Name, uid and extra fields for the System node itself; arrFields is handed straight to
      /// mkNamed.
      /// </summary>
      public string sysInstName;
      public string sysUid;
      public FSharpList<Tuple<string, ModelValue>> arrFields;
      /// <summary>
      /// A mutable list held by reference: builders appended after construction but before Invoke
      /// are still run.
      /// </summary>
      public List<FSharpFunc<Unit, ModelNode>> memberBuilders;

      internal SubmodelArrayBuilder(string sysInstName, string sysUid, FSharpList<Tuple<string, ModelValue>> arrFields, List<FSharpFunc<Unit, ModelNode>> memberBuilders)
      {
        this.sysInstName = sysInstName;
        this.sysUid = sysUid;
        this.arrFields = arrFields;
        this.memberBuilders = memberBuilders;
      }
        /// <summary>Builds the System node with its member nodes, in builder order.</summary>
        public override ModelNode Invoke(Unit unitVar0)
        {
            var members = new List<ModelNode>();
            // Each member builder runs once per Invoke, in list order, and the results keep that
            // order; changing the list during this loop makes the enumerator throw.
            foreach (var b in memberBuilders)
            {
                members.Add(b.Invoke(null));
            }
            // Members are copied into an F# list before being passed to ordered with systemLists,
            // the same pattern the Flow thunk uses with flowLists.
            return ordered(mkNamed("System", sysUid, sysInstName, arrFields), ListModule.OfSeq(members), systemLists);
        }
    }

    /// <summary>
    /// Last stage of a string, string to string adapter: it forwards the second string unchanged.
    /// </summary>
    internal sealed class StringFuncWrapper5 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> InnerFunc;

      internal StringFuncWrapper5(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first string and wraps the resulting one-string function in StringFuncWrapper5.
    /// </summary>
    internal sealed class StringPairFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      internal StringPairFunc(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        return new StringFuncWrapper5(InnerFunc.Invoke(arg10));
      }
    }

    /// <summary>
    /// Innermost stage of the three-string adapter chain below: it forwards the third string to the
    /// inner function.
    /// </summary>
    internal sealed class StringFuncWrapper22 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> InnerFunc;

      internal StringFuncWrapper22(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string arg30)
      {
        return InnerFunc.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the three-string chain: it applies the second string and wraps what remains
    /// in StringFuncWrapper22.
    /// </summary>
    internal sealed class StringTripleFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      internal StringTripleFunc(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        return new StringFuncWrapper22(InnerFunc.Invoke(arg20));
      }
    }

    /// <summary>
    /// Entry stage for a three-string function: a call f "a" "b" "c" runs through this class, then
    /// StringTripleFunc, then StringFuncWrapper22.
    /// </summary>
    internal sealed class StringCurry3Func : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

      internal StringCurry3Func(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        return new StringTripleFunc(InnerFunc.Invoke(arg10));
      }
    }

    internal sealed class StringFuncWrapper32 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> InnerFunc;

      internal StringFuncWrapper32(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Another two-string adapter with the same shape as StringPairFunc, ending in
    /// StringFuncWrapper32.
    /// </summary>
    internal sealed class StringCurry2Func : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      internal StringCurry2Func(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        return new StringFuncWrapper32(InnerFunc.Invoke(arg10));
      }
    }

    /// <summary>
    /// Maps one array member description to a binding map, a key and array fields: the bindings
    /// pass through unchanged, the key joins the base name with the coordinate text, and three
    /// fields record the base name, dimensions and coordinates.
    /// </summary>
    internal sealed class ArrayIndexMapper : FSharpFunc<Tuple<FSharpList<int>, string, FSharpMap<string, int>>, Tuple<FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>>
    {
      public string sBaseName;
      public string dimStr;

      internal ArrayIndexMapper(string sBaseName, string dimStr)
      {
        this.sBaseName = sBaseName;
        this.dimStr = dimStr;
      }

      public override Tuple<FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>> Invoke(Tuple<FSharpList<int>, string, FSharpMap<string, int>> tupledArg)
      {
        string coords = tupledArg.Item2;
        FSharpMap<string, int> bindings = tupledArg.Item3;
        // With base name "Tank" and coordinate text "2", the key is "Tank[2]"; the coordinate text
        // is used exactly as given, with no reformatting.
        string key = $"{sBaseName}[{coords}]";
        // ArrayDimensions comes from the captured dimStr, so every member mapped by one instance
        // carries the same dimension text and differs only in IndexCoords.
        FSharpList<Tuple<string, ModelValue>> fields =
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("ArrayBaseName", ModelValue.NewMString(sBaseName)),
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("ArrayDimensions", ModelValue.NewMString(dimStr)),
          FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("IndexCoords", ModelValue.NewMString(coords)),
          FSharpList<Tuple<string, ModelValue>>.Empty)));
        return new Tuple<FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>(bindings, key, fields);
      }
    }

    internal sealed class StringFuncWrapper42 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> InnerFunc;

      internal StringFuncWrapper42(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string adapter that applies the first string and wraps the rest in StringFuncWrapper42.
    /// </summary>
    internal sealed class StringCurry2Wrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      internal StringCurry2Wrapper(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        return new StringFuncWrapper42(InnerFunc.Invoke(arg10));
      }
    }

    /// <summary>
    /// Last stage of a second int, int to string adapter chain: it forwards the final int
    /// unchanged.
    /// </summary>
    internal sealed class IndexFuncWrapper2 : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> InnerFunc;

      internal IndexFuncWrapper2(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int arg30)
      {
        return InnerFunc.Invoke(arg30);
      }
    }

    internal sealed partial class IndexCurryFunc2 : FSharpFunc<int, FSharpFunc<int, string>>
    {
      /// <summary>
      /// The inner curried int, int to string function that this adapter applies its arguments to.
      /// </summary>
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;
    }
  }
}
