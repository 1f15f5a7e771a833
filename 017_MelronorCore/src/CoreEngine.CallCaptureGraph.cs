/*
 * Closure objects that CoreEngine passes to F# list, array and map functions while it turns a
 * tokenized statement into call graph data. Reference tuples of name, first token and end token
 * are checked, sliced into identifier and string segments, and recorded as call nodes under
 * precomputed keys, with an edge added between each pair of neighbouring keys. A second group maps
 * each binding occurrence to a graph node through a shared occurrenceNode array, derives
 * predecessor edges and in-degree tests, flags bindings whose predecessors sit in cycle nodes, and
 * resolves logical indices and representative target names. Captured lists, arrays and the
 * FSharpRef are held by reference, so a write made through one closure is seen by every closure
 * built over the same object. occurrenceNode must be filled by AssignOccurrenceNode before
 * PredecessorEdge, BindingEdges, PredecessorInCycle or BindingInCycle read it, or they read
 * whatever the array held before.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Melronor.Core;

namespace Melronor.Core {
  public static partial class CoreEngine {
    internal sealed partial class ym : FSharpFunc<int, FSharpFunc<int, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> clo2;
      [DebuggerNonUserCode]
      internal ym(FSharpFunc<int, FSharpFunc<int, string>> clo2) {
        this.clo2 = clo2;
      }
      /// <summary>
      /// Applies the wrapped curried function to the first integer and hands the resulting partial
      /// function to a new mz instance, so the final argument is not applied here.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int arg20) {
        FSharpFunc<int, string> next = clo2.Invoke(arg20);
        return new CoreEngine.mz(next);
      }
    }

    /// <summary>
    /// Three-argument curried wrapper (a string, then two ints): each Invoke peels off one argument
    /// and passes the remaining partial function on to ym.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringIntIntFormat : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> clo1;
      [DebuggerNonUserCode]
      internal CurriedStringIntIntFormat(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> clo1) {
        this.clo1 = clo1;
      }
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10) {
        FSharpFunc<int, FSharpFunc<int, string>> next = this.clo1.Invoke(arg10);
        return new CoreEngine.ym(next);
      }
    }

    /// <summary>
    /// Predicate over a reference tuple of name, start token and end token; despite its local name,
    /// Item3 acts as an exclusive end index.
    /// </summary>
    [Serializable]
    internal sealed class ReferenceHasOpenBracket : FSharpFunc<Tuple<string, int, int>, bool> {
      public Tok[] toks;
      [DebuggerNonUserCode]
      internal ReferenceHasOpenBracket(Tok[] toks) {
        this.toks = toks;
      }
      public override bool Invoke(Tuple<string, int, int> tupledArg) {
        int start = tupledArg.Item2;
        int length = tupledArg.Item3;
        // The range is clamped to the token array: a start below zero becomes 0 and the end is
        // capped at the last token. Example: start 2, Item3 5 and 10 tokens give first 2, last 4
        // and count 3, so tokens 2, 3 and 4 are examined.
        int first = start >= 0 ? start : 0;
        int last = length - 1 < toks.Length ? length - 1 : toks.Length - 1;
        int count = last - first + 1;
        // A reversed or empty range yields a negative count. It is floored at zero, so the slice
        // is empty and the result is false.
        if (count < 0) {
          count = 0;
        }
        Tok[] slice = new Tok[count];
        for (int i = 0; i < count; i++) {
          slice[i] = toks[first + i];
        }
        bool result = false;
        int position = 0;
        // Stops at the first token whose text is an opening bracket and whose kind is not STR, so
        // a bracket carried by a string literal token does not count.
        while (!result && position < slice.Length) {
          Tok tok = slice[position];
          result = !string.Equals(tok.duo, "STR") && string.Equals(tok.dup, "[");
          position++;
        }
        return result;
      }
    }

    /// <summary>
    /// True when the range cannot be sliced as given: a negative start, a start at or past the end
    /// (an empty or reversed range), or an end beyond the token count. Example with 10 tokens: (n,
    /// 3, 3) and (n, 2, 11) are invalid, while (n, 0, 10) is not.
    /// </summary>
    [Serializable]
    internal sealed class ReferenceIsInvalid : FSharpFunc<Tuple<string, int, int>, bool> {
      public Tok[] toks;
      [DebuggerNonUserCode]
      internal ReferenceIsInvalid(Tok[] toks) {
        this.toks = toks;
      }
      public override bool Invoke(Tuple<string, int, int> tupledArg) {
        int start = tupledArg.Item2;
        int length = tupledArg.Item3;
        return (start < 0 || start >= length) || length > this.toks.Length;
      }
    }

    [Serializable]
    internal sealed class TokenIsNotGreater : FSharpFunc<int, bool> {
      public Tok[] toks;
      [DebuggerNonUserCode]
      internal TokenIsNotGreater(Tok[] toks) {
        this.toks = toks;
      }
      /// <summary>
      /// Compares the token's text with "&gt;" ordinally. An index outside toks throws instead of
      /// returning a value.
      /// </summary>
      public override bool Invoke(int index) {
        return !string.Equals(this.toks[index].dup, ">", StringComparison.Ordinal);
      }
    }

    /// <summary>
    /// Builds the key for the call at a given position: ownerUid, the literal ":source-call:" and
    /// firstOrdinal plus the position. The number is formatted with the invariant culture, so the
    /// key does not depend on the current locale. Example: ownerUid "m1", firstOrdinal 4 and index
    /// 2 give "m1:source-call:6". The reference tuple is ignored.
    /// </summary>
    [Serializable]
    internal sealed class SourceCallKey : OptimizedClosures.FSharpFunc<int, Tuple<string, int, int>, string> {
      public int firstOrdinal;
      public string ownerUid;
      [DebuggerNonUserCode]
      internal SourceCallKey(int firstOrdinal, string ownerUid) {
        this.firstOrdinal = firstOrdinal;
        this.ownerUid = ownerUid;
      }
      public override string Invoke(int index, Tuple<string, int, int> i) {
        int ordinal = firstOrdinal + index;
        return this.ownerUid + ":source-call:" + ordinal.ToString(CultureInfo.InvariantCulture);
      }
    }

    /// <summary>
    /// Chooser that keeps only IDENT and STR tokens as call reference segments. Every other token
    /// kind maps to None, which F# represents as null, so ArrayModule.Choose drops it.
    /// </summary>
    [Serializable]
    internal sealed class ReferenceSegmentChooser : FSharpFunc<Tok, FSharpOption<CallReferenceSegment>> {
      public string source;
      public int[] originalStarts;
      [DebuggerNonUserCode]
      internal ReferenceSegmentChooser(string source, int[] originalStarts) {
        this.source = source;
        this.originalStarts = originalStarts;
      }
      public override FSharpOption<CallReferenceSegment> Invoke(Tok token) {
        bool flag = string.Equals(token.duo, "IDENT") || string.Equals(token.duo, "STR");
        FSharpOption<CallReferenceSegment> result;
        if (flag) {
          // The span covers just this one token and is mapped to source positions through
          // originalStarts. ddq is then given the source and that span to produce the raw text.
          CallSourceSpan callSourceSpan = CoreEngine.tokenSpan(this.originalStarts, token, token);
          string text = CoreEngine.ddq(this.source, callSourceSpan);
          // For STR tokens the first and last characters are dropped, so the segment value is the
          // inner text. The raw text, the span and an is-string flag are kept alongside it.
          string text2 = string.Equals(token.duo, "STR") ? text.Substring(1, text.Length - 2) : text;
          result = FSharpOption<CallReferenceSegment>.Some(
              new CallReferenceSegment(
                text2,
                string.Equals(token.duo, "STR"),
                text,
                callSourceSpan));
        } else {
          result = null;
        }
        return result;
      }
    }

    /// <summary>
    /// Called once per reference with its position, turning the reference tuple into a
    /// CallNodeSource that is appended to capturedCallNodes. The position selects the node key from
    /// keys, so keys must hold at least as many entries as there are references.
    /// </summary>
    [Serializable]
    internal sealed class CaptureCallNode : OptimizedClosures.FSharpFunc<int, Tuple<string, int, int>, Unit> {
      public string source;
      public Tok[] toks;
      public int[] originalStarts;
      public List<CallNodeSource> capturedCallNodes;
      public string sysName;
      public string wPath;
      public List<Tuple<string, int, int>> references;
      public FSharpRef<FSharpList<CallMemberSource>> memberSources;
      public CallSourceSpan statementSpan;
      public string ownerUid;
      public string[] keys;
      [DebuggerNonUserCode]
      internal CaptureCallNode(string source, Tok[] toks, int[] originalStarts, List<CallNodeSource> capturedCallNodes, string sysName, string wPath, List<Tuple<string, int, int>> references, FSharpRef<FSharpList<CallMemberSource>> memberSources, CallSourceSpan statementSpan, string ownerUid, string[] keys) {
        this.source = source;
        this.toks = toks;
        this.originalStarts = originalStarts;
        this.capturedCallNodes = capturedCallNodes;
        this.sysName = sysName;
        this.wPath = wPath;
        this.references = references;
        this.memberSources = memberSources;
        this.statementSpan = statementSpan;
        this.ownerUid = ownerUid;
        this.keys = keys;
      }
      public override Unit Invoke(int index, Tuple<string, int, int> tupledArg) {
        string item = tupledArg.Item1;
        int start = tupledArg.Item2;
        int length = tupledArg.Item3;
        // Span of the whole reference, from its start token up to its exclusive end token.
        CallSourceSpan callSourceSpan = CoreEngine.tokenRangeSpan(this.toks, this.originalStarts, start, length);
        CoreEngine.ReferenceSegmentChooser chooser = new CoreEngine.ReferenceSegmentChooser(this.source, this.originalStarts);
        // Same clamping as in ReferenceHasOpenBracket, so segments come only from tokens inside
        // the array even when the reference range overshoots it.
        int first = start >= 0 ? start : 0;
        int last = length - 1 < this.toks.Length ? length - 1 : this.toks.Length - 1;
        int count = last - first + 1;
        if (count < 0) {
          count = 0;
        }
        Tok[] slice = new Tok[count];
        for (int i = 0; i < count; i++) {
          slice[i] = this.toks[first + i];
        }
        // Segments keep token order, because Choose preserves the order of the slice and ToList
        // copies it.
        FSharpList<CallReferenceSegment> segments = ArrayModule.ToList<CallReferenceSegment>(ArrayModule.Choose<Tok, CallReferenceSegment>(chooser, slice));

        // When the statement holds exactly one reference, the node takes the statement span in the
        // slot after its own call span and gets the member sources held in the shared ref at this
        // moment. With several references, each node uses its own call span there and gets an
        // empty member list.
        this.capturedCallNodes.Add(
            new CallNodeSource(
              this.keys[index],
              this.ownerUid,
              this.wPath,
              this.sysName,
              item,
              CoreEngine.ddq(this.source, callSourceSpan),
              segments,
              callSourceSpan,
              (this.references.Count == 1) ? this.statementSpan : callSourceSpan,
              this.statementSpan,
              (this.references.Count == 1) ? this.memberSources.contents : ListModule.Empty<CallMemberSource>()));
        // Returning null is how F# represents the unit value.
        return null;
      }
    }

    /// <summary>
    /// Records an edge from the node keyed keys[index] to the one keyed keys[index + 1], linking
    /// consecutive calls, so keys needs an entry past index. The edge span covers the single token
    /// at tokenIndex; for example, tokenIndex 7 gives the token range 7 to 8.
    /// </summary>
    [Serializable]
    internal sealed class CaptureCallEdge : OptimizedClosures.FSharpFunc<int, int, Unit> {
      public Tok[] toks;
      public int[] originalStarts;
      public List<CallEdgeSource> capturedCallEdges;
      public string ownerUid;
      public string[] keys;
      [DebuggerNonUserCode]
      internal CaptureCallEdge(Tok[] toks, int[] originalStarts, List<CallEdgeSource> capturedCallEdges, string ownerUid, string[] keys) {
        this.toks = toks;
        this.originalStarts = originalStarts;
        this.capturedCallEdges = capturedCallEdges;
        this.ownerUid = ownerUid;
        this.keys = keys;
      }
      public override Unit Invoke(int index, int tokenIndex) {
        this.capturedCallEdges.Add(new CallEdgeSource(this.ownerUid, this.keys[index], this.keys[index + 1], CoreEngine.tokenRangeSpan(this.toks, this.originalStarts, tokenIndex, tokenIndex + 1)));
        return null;
      }
    }

    /// <summary>
    /// Projection for a group of (key pairs, occurrence indices) that returns the index list
    /// unchanged. Instance is a shared, stateless singleton.
    /// </summary>
    [Serializable]
    internal sealed class GroupIndices : FSharpFunc<Tuple<FSharpList<Tuple<string, string>>, FSharpList<int>>, FSharpList<int>> {
      [DebuggerNonUserCode]
      internal GroupIndices() {
      }
      public override FSharpList<int> Invoke(Tuple<FSharpList<Tuple<string, string>>, FSharpList<int>> tupledArg) {
        return tupledArg.Item2;
      }
      internal static readonly CoreEngine.GroupIndices Instance = new CoreEngine.GroupIndices();
    }

    /// <summary>
    /// Returns the first occurrence index of a group. ListModule.Head throws on an empty list, so
    /// each group reaching this needs at least one index.
    /// </summary>
    [Serializable]
    internal sealed class GroupFirstIndex : FSharpFunc<Tuple<FSharpList<Tuple<string, string>>, FSharpList<int>>, int> {
      [DebuggerNonUserCode]
      internal GroupFirstIndex() {
      }
      public override int Invoke(Tuple<FSharpList<Tuple<string, string>>, FSharpList<int>> tupledArg) {
        var item2 = tupledArg.Item2;
        return ListModule.Head<int>(item2);
      }
      internal static readonly CoreEngine.GroupFirstIndex Instance = new CoreEngine.GroupFirstIndex();
    }

    /// <summary>
    /// Looks up the key pairs recorded for a call position. An index outside callKeys throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    [Serializable]
    internal sealed class CallKeysAt : FSharpFunc<int, FSharpList<Tuple<string, string>>> {
      public List<FSharpList<Tuple<string, string>>> callKeys;
      [DebuggerNonUserCode]
      internal CallKeysAt(List<FSharpList<Tuple<string, string>>> callKeys) {
        this.callKeys = callKeys;
      }
      public override FSharpList<Tuple<string, string>> Invoke(int index) {
        return this.callKeys[index];
      }
    }

    /// <summary>
    /// Writes node into occurrenceNode for every occurrence index of a group, so all occurrences in
    /// the group resolve to the same graph node.
    /// </summary>
    [Serializable]
    internal sealed class AssignOccurrenceNode : OptimizedClosures.FSharpFunc<int, FSharpList<int>, Unit> {
      public int[] occurrenceNode;
      [DebuggerNonUserCode]
      internal AssignOccurrenceNode(int[] occurrenceNode) {
        this.occurrenceNode = occurrenceNode;
      }
      public override Unit Invoke(int node, FSharpList<int> indices) {
        // Walks the F# list by hand: a cons cell has a non-null tail and the empty list has a null
        // one, so each element is visited once and an empty list does nothing. A duplicate index
        // rewrites the same slot, and a later group sharing an index overwrites the earlier node.
        FSharpList<int> fsharpList = indices;
        FSharpList<int> tailOrNull = fsharpList.TailOrNull;
        while (tailOrNull is not null) {
          int item = fsharpList.HeadOrDefault;
          this.occurrenceNode[item] = node;
          fsharpList = tailOrNull;
          tailOrNull = fsharpList.TailOrNull;
        }
        return null;
      }
    }

    /// <summary>
    /// Membership test against the set of occurrence indices marked as explicit call declarations.
    /// </summary>
    [Serializable]
    internal sealed class IsExplicitCallDeclaration : FSharpFunc<int, bool> {
      public HashSet<int> explicitCallDeclarations;
      [DebuggerNonUserCode]
      internal IsExplicitCallDeclaration(HashSet<int> explicitCallDeclarations) {
        this.explicitCallDeclarations = explicitCallDeclarations;
      }
      public override bool Invoke(int item) {
        return this.explicitCallDeclarations.Contains(item);
      }
    }

    /// <summary>
    /// Last stage of a two-argument curried string function; it forwards the second string to the
    /// partial function.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringTail : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;
      [DebuggerNonUserCode]
      internal CurriedStringStringTail(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20) {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// First stage: applies the first string and wraps the partial result in
    /// CurriedStringStringTail.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringString : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;
      [DebuggerNonUserCode]
      internal CurriedStringString(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> next = this.clo1.Invoke(arg10);
        return new CoreEngine.CurriedStringStringTail(next);
      }
    }

    /// <summary>
    /// Returns the edge list exactly as given. Instance is a shared singleton.
    /// </summary>
    [Serializable]
    internal sealed class IdentityEdgeList : FSharpFunc<FSharpList<Tuple<int, int>>, FSharpList<Tuple<int, int>>> {
      [DebuggerNonUserCode]
      internal IdentityEdgeList() {
      }
      public override FSharpList<Tuple<int, int>> Invoke(FSharpList<Tuple<int, int>> x) {
        return x;
      }
      internal static readonly CoreEngine.IdentityEdgeList Instance = new CoreEngine.IdentityEdgeList();
    }

    /// <summary>
    /// Builds one directed edge for a binding, from the node of a predecessor occurrence to the
    /// node of the occurrence at index, both looked up in occurrenceNode. Example: with
    /// occurrenceNode [0, 0, 1], index 2 and predecessor 0, the edge is (0, 1).
    /// </summary>
    [Serializable]
    internal sealed class PredecessorEdge : FSharpFunc<int, Tuple<int, int>> {
      public int[] occurrenceNode;
      public int index;
      [DebuggerNonUserCode]
      internal PredecessorEdge(int[] occurrenceNode, int index) {
        this.occurrenceNode = occurrenceNode;
        this.index = index;
      }
      public override Tuple<int, int> Invoke(int predecessor) {
        return new Tuple<int, int>(this.occurrenceNode[predecessor], this.occurrenceNode[this.index]);
      }
    }

    /// <summary>
    /// Maps each predecessor call index of the binding at index to an edge into that binding's
    /// node. An empty predecessor list yields no edges, and a predecessor that shares the binding's
    /// node yields a self edge (n, n).
    /// </summary>
    [Serializable]
    internal sealed class BindingEdges : OptimizedClosures.FSharpFunc<int, CallBindingDecl, FSharpList<Tuple<int, int>>> {
      public int[] occurrenceNode;
      [DebuggerNonUserCode]
      internal BindingEdges(int[] occurrenceNode) {
        this.occurrenceNode = occurrenceNode;
      }
      public override FSharpList<Tuple<int, int>> Invoke(int index, CallBindingDecl binding) {
        return ListModule.Map<int, Tuple<int, int>>(new CoreEngine.PredecessorEdge(this.occurrenceNode, index), binding.PredecessorCallIndices);
      }
    }

    /// <summary>
    /// True when the in-degree stored for index is positive. indegree is read when the closure
    /// runs, so the result reflects any changes made to the shared array before then.
    /// </summary>
    [Serializable]
    internal sealed class HasIncomingEdges : FSharpFunc<int, bool> {
      public int[] indegree;
      [DebuggerNonUserCode]
      internal HasIncomingEdges(int[] indegree) {
        this.indegree = indegree;
      }
      public override bool Invoke(int index) {
        return this.indegree[index] > 0;
      }
    }

    /// <summary>
    /// Same test as HasIncomingEdges, applied to a predecessor index.
    /// </summary>
    [Serializable]
    internal sealed class PredecessorHasIncomingEdges : FSharpFunc<int, bool> {
      public int[] indegree;
      [DebuggerNonUserCode]
      internal PredecessorHasIncomingEdges(int[] indegree) {
        this.indegree = indegree;
      }
      public override bool Invoke(int i) {
        return this.indegree[i] > 0;
      }
    }

    /// <summary>
    /// Projects the flag from an (index, flag) pair such as those built by BindingInCycle. Instance
    /// is a shared singleton.
    /// </summary>
    [Serializable]
    internal sealed class SelectFlag : FSharpFunc<Tuple<int, bool>, bool> {
      [DebuggerNonUserCode]
      internal SelectFlag() {
      }
      public override bool Invoke(Tuple<int, bool> tupledArg) {
        return tupledArg.Item2;
      }
      internal static readonly CoreEngine.SelectFlag Instance = new CoreEngine.SelectFlag();
    }

    /// <summary>
    /// True only when both the binding's own node and the predecessor's node are in cycleNodes.
    /// Only membership is tested, not whether the two nodes lie on the same cycle.
    /// </summary>
    [Serializable]
    internal sealed class PredecessorInCycle : FSharpFunc<int, bool> {
      public int[] occurrenceNode;
      public FSharpSet<int> cycleNodes;
      public int index;
      [DebuggerNonUserCode]
      internal PredecessorInCycle(int[] occurrenceNode, FSharpSet<int> cycleNodes, int index) {
        this.occurrenceNode = occurrenceNode;
        this.cycleNodes = cycleNodes;
        this.index = index;
      }
      public override bool Invoke(int predecessor) {
        return SetModule.Contains<int>(this.occurrenceNode[this.index], this.cycleNodes) && SetModule.Contains<int>(this.occurrenceNode[predecessor], this.cycleNodes);
      }
    }

    /// <summary>
    /// Pairs a binding index with whether any of its predecessors passes PredecessorInCycle. A
    /// binding with no predecessors is paired with false, because Exists is false on an empty list.
    /// </summary>
    [Serializable]
    internal sealed class BindingInCycle : OptimizedClosures.FSharpFunc<int, CallBindingDecl, Tuple<int, bool>> {
      public int[] occurrenceNode;
      public FSharpSet<int> cycleNodes;
      [DebuggerNonUserCode]
      internal BindingInCycle(int[] occurrenceNode, FSharpSet<int> cycleNodes) {
        this.occurrenceNode = occurrenceNode;
        this.cycleNodes = cycleNodes;
      }
      public override Tuple<int, bool> Invoke(int index, CallBindingDecl binding) {
        return new Tuple<int, bool>(index, ListModule.Exists<int>(new CoreEngine.PredecessorInCycle(this.occurrenceNode, this.cycleNodes, index), binding.PredecessorCallIndices));
      }
    }

    /// <summary>
    /// Turns an (index, node) call into a (node, index) tuple, putting the node first.
    /// </summary>
    [Serializable]
    internal sealed class NodeWithIndex : OptimizedClosures.FSharpFunc<int, int, Tuple<int, int>> {
      [DebuggerNonUserCode]
      internal NodeWithIndex() {
      }
      public override Tuple<int, int> Invoke(int index, int node) {
        return new Tuple<int, int>(node, index);
      }
      internal static readonly CoreEngine.NodeWithIndex Instance = new CoreEngine.NodeWithIndex();
    }

    /// <summary>
    /// Looks up a predecessor's logical index. The FSharpMap indexer throws KeyNotFoundException
    /// for an absent key, so every predecessor passed here must already have an entry.
    /// </summary>
    [Serializable]
    internal sealed class LogicalIndexOf : FSharpFunc<int, int> {
      public FSharpMap<int, int> logicalIndex;
      [DebuggerNonUserCode]
      internal LogicalIndexOf(FSharpMap<int, int> logicalIndex) {
        this.logicalIndex = logicalIndex;
      }
      public override int Invoke(int predecessor) {
        return this.logicalIndex[predecessor];
      }
    }

    /// <summary>
    /// Same lookup as LogicalIndexOf, built as a separate closure over its own map reference.
    /// </summary>
    [Serializable]
    internal sealed class PredecessorLogicalIndex : FSharpFunc<int, int> {
      public FSharpMap<int, int> logicalIndex;
      [DebuggerNonUserCode]
      internal PredecessorLogicalIndex(FSharpMap<int, int> logicalIndex) {
        this.logicalIndex = logicalIndex;
      }
      public override int Invoke(int predecessor) {
        return this.logicalIndex[predecessor];
      }
    }

    /// <summary>
    /// Resolves a predecessor's name in two steps: representatives gives the occurrence that stands
    /// for it, and that occurrence's TargetRef is returned. Example: representatives[5] = 2 returns
    /// occurrences[2].TargetRef.
    /// </summary>
    [Serializable]
    internal sealed class RepresentativeName : FSharpFunc<int, string> {
      public CallBindingDecl[] occurrences;
      public int[] representatives;
      [DebuggerNonUserCode]
      internal RepresentativeName(CallBindingDecl[] occurrences, int[] representatives) {
        this.occurrences = occurrences;
        this.representatives = representatives;
      }
      public override string Invoke(int predecessor) {
        return this.occurrences[this.representatives[predecessor]].TargetRef;
      }
    }

    /// <summary>
    /// Returns the representative occurrence index for node; an index outside representatives
    /// throws.
    /// </summary>
    [Serializable]
    internal sealed class RepresentativeOf : FSharpFunc<int, int> {
      public int[] representatives;
      [DebuggerNonUserCode]
      internal RepresentativeOf(int[] representatives) {
        this.representatives = representatives;
      }
      public override int Invoke(int node) {
        return this.representatives[node];
      }
    }

    /// <summary>
    /// Final stage of a three-argument curried string function; it forwards the third string.
    /// </summary>
    [Serializable]
    internal sealed class CurriedString3Tail : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo3;
      [DebuggerNonUserCode]
      internal CurriedString3Tail(FSharpFunc<string, string> clo3) {
        this.clo3 = clo3;
      }
      public override string Invoke(string arg30) {
        return this.clo3.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage: applies the second string and wraps the partial result in CurriedString3Tail.
    /// </summary>
    [Serializable]
    internal sealed class CurriedString3Middle : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;
      [DebuggerNonUserCode]
      internal CurriedString3Middle(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.clo2 = clo2;
      }
      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> next = clo2.Invoke(arg20);
        return new CoreEngine.CurriedString3Tail(next);
      }
    }

    /// <summary>
    /// First stage: applies the first string and wraps the result in CurriedString3Middle, so a
    /// three-string function can be applied one argument at a time.
    /// </summary>
    [Serializable]
    internal sealed class CurriedString3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
      [DebuggerNonUserCode]
      internal CurriedString3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> next = clo1.Invoke(arg10);
        return new CoreEngine.CurriedString3Middle(next);
      }
    }

    /// <summary>
    /// Forwards its single string argument to the wrapped function, the same shape as
    /// CurriedString3Tail.
    /// </summary>
    [Serializable]
    internal sealed class zt : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo3;
      [DebuggerNonUserCode]
      internal zt(FSharpFunc<string, string> clo3) {
        this.clo3 = clo3;
      }
      public override string Invoke(string arg30) {
        return this.clo3.Invoke(arg30);
      }
    }

    [Serializable]
    internal sealed partial class zu : FSharpFunc<string, FSharpFunc<string, string>> {
      /// <summary>
      /// Applies the wrapped function to the second string and wraps the partial result in zt, the
      /// same shape as CurriedString3Middle.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;
      [DebuggerNonUserCode]
      internal zu(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.clo2 = clo2;
      }
      public override FSharpFunc<string, string> Invoke(string arg20) {
        return new CoreEngine.zt(this.clo2.Invoke(arg20));
      }
    }
  }
}
