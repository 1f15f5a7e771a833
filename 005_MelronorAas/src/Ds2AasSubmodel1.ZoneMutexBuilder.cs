/*
 * Closure objects in Ds2AasSubmodel1 that turn work names and queries into model nodes.
 * WorkUidResolver2 maps a work name to one work identifier. It first tries an exact (system, flow,
 * name) key, then needs exactly one matching entry from a scan, and otherwise throws
 * MELRONOR-C028. ZoneMutexBuilder is invoked later with unit. It runs every qualified name in
 * qList through QSegWorkUidLister, removes duplicate identifiers and emits one ZoneMutex node.
 * ArrayIndexTupleMapper extends each index tuple with an element name and its properties. The
 * remaining classes wrap curried printf functions so that each applied argument returns another
 * wrapper.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Aas {
  public static partial class Ds2AasSubmodel1 {
    internal sealed partial class PartialStringMapper : FSharpFunc<string, FSharpFunc<string, string>> {
      /// <summary>
      /// Applies the first argument to Inner and wraps the remaining one-argument function in
      /// StringCurryResult, so a two-argument formatter can be called through InvokeFast.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string first) {
        FSharpFunc<string, string> applied = Inner.Invoke(first);
        return new StringCurryResult(applied);
      }
    }

    /// <summary>
    /// Closure that resolves a bare work name against the captured work table, system instance and
    /// optional current flow.
    /// </summary>
    [Serializable]
    internal sealed class WorkUidResolver2 : FSharpFunc<string, string> {
      /// <summary>
      /// Keyed by (system instance name, flow name, work name) tuples; the value is the work
      /// identifier that callers return.
      /// </summary>
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      /// <summary>
      /// An F# option: null stands for None, meaning no current flow is known, so the exact lookup
      /// is skipped.
      /// </summary>
      public FSharpOption<string> curFlowOpt;

      internal WorkUidResolver2(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpOption<string> curFlowOpt) {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.curFlowOpt = curFlowOpt;
      }

      /// <summary>
      /// Returns the unique work identifier for wName within sysInstName, or throws
      /// InvalidOperationException with code MELRONOR-C028.
      /// </summary>
      public override string Invoke(string wName) {
        // With a current flow, an exact key hit wins even if the same work name also exists in
        // other flows of this system.
        if (curFlowOpt != null) {
          Tuple<string, string, string> key = new Tuple<string, string, string>(sysInstName, curFlowOpt.Value, wName);
          if (workUidBySysFlowName.ContainsKey(key)) {
            return workUidBySysFlowName[key];
          }
        }
        // Fallback scan over every table entry, keeping the values chosen by a WorkBindingFilter
        // built from sysInstName and wName.
        FSharpList<string> candidates = SeqModule.ToList<string>(
          SeqModule.Choose<KeyValuePair<Tuple<string, string, string>, string>, string>(
            new WorkBindingFilter(sysInstName, wName), workUidBySysFlowName));
        // True only for a one-element list: an empty list has a null TailOrNull, and a one-element
        // list's tail is empty with a null TailOrNull. Zero matches and two or more matches both
        // fall through to the exception.
        if (candidates.TailOrNull != null && candidates.TailOrNull.TailOrNull == null) {
          return candidates.HeadOrDefault;
        }
        // Builds a curried formatter with two %s holes, filled in order with the work name and
        // then the system instance name.
        FSharpFunc<string, FSharpFunc<string, string>> format =
          PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
            new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(
              "MELRONOR-C028 Work '%s' not found uniquely in '%s'"));
        // With wName "Pick" and sysInstName "Sys1" the message reads "MELRONOR-C028 Work 'Pick'
        // not found uniquely in 'Sys1'".
        string message = FSharpFunc<string, string>.InvokeFast<string>(new PartialStringMapper(format), wName, sysInstName);
        throw new InvalidOperationException(message);
      }
    }

    /// <summary>
    /// Final stage of an int-int-string curried chain; it passes the int straight to Inner.
    /// </summary>
    [Serializable]
    internal sealed class IntForwarder : FSharpFunc<int, string> {
      public FSharpFunc<int, string> Inner;

      internal IntForwarder(FSharpFunc<int, string> inner) {
        Inner = inner;
      }

      public override string Invoke(int value) {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Middle stage of an int-int-string chain: applies the first int and wraps the rest in
    /// IntForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryWrapper2 : FSharpFunc<int, FSharpFunc<int, string>> {
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      internal IntCurryWrapper2(FSharpFunc<int, FSharpFunc<int, string>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(int value) {
        FSharpFunc<int, string> applied = Inner.Invoke(value);
        return new IntForwarder(applied);
      }
    }

    /// <summary>
    /// Outer stage of a string-int-int formatter chain; applying the string yields
    /// IntCurryWrapper2, then IntForwarder, then the string result.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

      internal StringIntCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string text) {
        FSharpFunc<int, FSharpFunc<int, string>> applied = Inner.Invoke(text);
        return new IntCurryWrapper2(applied);
      }
    }

    /// <summary>
    /// Last stage of a two-string chain; it forwards the second string unchanged to Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal StringForwarder(FSharpFunc<string, string> inner) {
        Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Applies the first string and wraps the resulting one-argument function in StringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryWrapper2 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal StringCurryWrapper2(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> applied = Inner.Invoke(text);
        return new StringForwarder(applied);
      }
    }

    /// <summary>
    /// Captures the resolution context so it can be passed to ListModule.Collect; each qualified
    /// name may yield several work identifiers, returned as a list.
    /// </summary>
    [Serializable]
    internal sealed class QSegWorkUidLister : FSharpFunc<FSharpList<QuerySegment>, FSharpList<string>> {
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      public FSharpOption<string> curFlowOpt;
      public FSharpMap<string, int> symBindings;

      internal QSegWorkUidLister(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpOption<string> curFlowOpt, FSharpMap<string, int> symBindings) {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.curFlowOpt = curFlowOpt;
        this.symBindings = symBindings;
      }

      /// <summary>
      /// Delegates rvelteria of one qualified name, with the captured flow context and symbol
      /// bindings, to ResolveWorkQualifiedName.
      /// </summary>
      public override FSharpList<string> Invoke(FSharpList<QuerySegment> qn) {
        return ResolveWorkQualifiedName(workUidBySysFlowName, sysInstName, curFlowOpt, qn, symBindings);
      }
    }

    /// <summary>
    /// Deferred builder for one zone-mutex node; all inputs are captured at construction and used
    /// only when Invoke runs.
    /// </summary>
    [Serializable]
    internal sealed class ZoneMutexBuilder : FSharpFunc<Unit, FSharpList<ModelNode>> {
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      public FSharpOption<string> curFlowOpt;
      public FSharpMap<string, int> symBindings;
      public string zName;
      /// <summary>
      /// A mutable ref cell, read at Invoke time, so a capacity set after construction but before
      /// Invoke is the one emitted.
      /// </summary>
      public FSharpRef<int> cap;
      /// <summary>
      /// One QuerySegment list per member query; each is resolved separately and the results are
      /// concatenated.
      /// </summary>
      public FSharpList<FSharpList<QuerySegment>> qList;
      public string zUid;

      internal ZoneMutexBuilder(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpOption<string> curFlowOpt, FSharpMap<string, int> symBindings, string zName, FSharpRef<int> cap, FSharpList<FSharpList<QuerySegment>> qList, string zUid) {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.curFlowOpt = curFlowOpt;
        this.symBindings = symBindings;
        this.zName = zName;
        this.cap = cap;
        this.qList = qList;
        this.zUid = zUid;
      }

      /// <summary>
      /// The unit argument only triggers evaluation; any exception from resolving a member query
      /// escapes from here.
      /// </summary>
      public override FSharpList<ModelNode> Invoke(Unit unitVar) {
        // Collect concatenates the per-query lists in qList order, and Distinct keeps the first
        // occurrence of each identifier. For example, [a;b] and [b;c] give [a;b;c].
        FSharpList<string> members = ListModule.Distinct<string>(
          ListModule.Collect<FSharpList<QuerySegment>, string>(
            new QSegWorkUidLister(workUidBySysFlowName, sysInstName, curFlowOpt, symBindings), qList));
        // The property list holds Capacity first and then Members, the member identifiers stored
        // as a reference list.
        FSharpList<Tuple<string, ModelValue>> props = FSharpList<Tuple<string, ModelValue>>.Cons(
          new Tuple<string, ModelValue>("Capacity", ModelValue.NewMInt(cap.Value)),
          FSharpList<Tuple<string, ModelValue>>.Cons(
            new Tuple<string, ModelValue>("Members", ModelValue.NewMRefList(members)),
            FSharpList<Tuple<string, ModelValue>>.Empty));
        // Always returns a single-element list, so callers that concatenate node lists can splice
        // it in directly.
        return FSharpList<ModelNode>.Cons(mkNamed("ZoneMutex", zUid, zName, props), FSharpList<ModelNode>.Empty);
      }
    }

    /// <summary>
    /// Final stage of a two-string chain that forwards the second argument unchanged to Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringChainForwarder : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal StringChainForwarder(FSharpFunc<string, string> inner) {
        Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Middle stage of a three-string chain: applies the second argument and wraps the result in
    /// StringChainForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringChainWrapper : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal StringChainWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> applied = Inner.Invoke(text);
        return new StringChainForwarder(applied);
      }
    }

    /// <summary>
    /// Outer stage of a three-string chain: applies the first argument and wraps the rest in
    /// StringChainWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringBinaryCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      internal StringBinaryCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text) {
        FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(text);
        return new StringChainWrapper(applied);
      }
    }

    /// <summary>
    /// Final stage used by ArrayIndexTupleMapper's "%s[%s]" formatter, forwarding the index text.
    /// </summary>
    [Serializable]
    internal sealed class StringChainInner : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal StringChainInner(FSharpFunc<string, string> inner) {
        Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Applies the base name to the two-argument formatter and wraps the remaining function in
    /// StringChainInner.
    /// </summary>
    [Serializable]
    internal sealed class StringChainOuter : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal StringChainOuter(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> applied = Inner.Invoke(text);
        return new StringChainInner(applied);
      }
    }

    /// <summary>
    /// Mapping function that extends an index entry (coordinates, index text, symbol bindings) with
    /// the element's name and its array-related properties.
    /// </summary>
    [Serializable]
    internal sealed class ArrayIndexTupleMapper : FSharpFunc<Tuple<FSharpList<int>, string, FSharpMap<string, int>>, Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>> {
      public string wBaseName;
      public string dimStr;

      internal ArrayIndexTupleMapper(string wBaseName, string dimStr) {
        this.wBaseName = wBaseName;
        this.dimStr = dimStr;
      }

      /// <summary>
      /// Coordinates and bindings pass through unchanged; only the element name and properties are
      /// derived.
      /// </summary>
      public override Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>> Invoke(Tuple<FSharpList<int>, string, FSharpMap<string, int>> entry) {
        FSharpList<int> coords = entry.Item1;
        string indexText = entry.Item2;
        FSharpMap<string, int> bindings = entry.Item3;
        FSharpFunc<string, FSharpFunc<string, string>> format =
          PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
            new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s[%s]"));
        // With wBaseName "W" and indexText "0" the element name is "W[0]"; the index text is
        // inserted verbatim between the brackets.
        string elementName = FSharpFunc<string, string>.InvokeFast<string>(new StringChainOuter(format), wBaseName, indexText);
        // Properties in order: the base name, the dimension text shared by every element of the
        // array, and this element's index text.
        FSharpList<Tuple<string, ModelValue>> props = FSharpList<Tuple<string, ModelValue>>.Cons(
          new Tuple<string, ModelValue>("ArrayBaseName", ModelValue.NewMString(wBaseName)),
          FSharpList<Tuple<string, ModelValue>>.Cons(
            new Tuple<string, ModelValue>("ArrayDimensions", ModelValue.NewMString(dimStr)),
            FSharpList<Tuple<string, ModelValue>>.Cons(
              new Tuple<string, ModelValue>("IndexCoords", ModelValue.NewMString(indexText)),
              FSharpList<Tuple<string, ModelValue>>.Empty)));
        return new Tuple<FSharpList<int>, string, FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>(coords, indexText, bindings, elementName, props);
      }
    }

    /// <summary>
    /// Innermost stage of a four-string chain, forwarding the last argument to Inner.
    /// </summary>
    [Serializable]
    internal sealed class ArgForwarder : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal ArgForwarder(FSharpFunc<string, string> inner) {
        Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Third stage of a four-string chain, applying an argument and wrapping the rest in
    /// ArgForwarder.
    /// </summary>
    [Serializable]
    internal sealed class ArgCurryWrapper : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal ArgCurryWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> applied = Inner.Invoke(text);
        return new ArgForwarder(applied);
      }
    }

    /// <summary>
    /// Second stage of a four-string chain, applying an argument and wrapping the rest in
    /// ArgCurryWrapper.
    /// </summary>
    [Serializable]
    internal sealed class ArgBinaryCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      internal ArgBinaryCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text) {
        FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(text);
        return new ArgCurryWrapper(applied);
      }
    }

    /// <summary>
    /// Outer stage of a four-string formatter chain; each call applies one string and wraps the
    /// next stage.
    /// </summary>
    [Serializable]
    internal sealed class ArgTernaryCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      internal ArgTernaryCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string text) {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> applied = Inner.Invoke(text);
        return new ArgBinaryCurry(applied);
      }
    }

    /// <summary>
    /// Last stage of a two-string chain, forwarding the second argument unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ArgInnerForwarder : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal ArgInnerForwarder(FSharpFunc<string, string> inner) {
        Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Applies the first string and wraps the remaining one-argument function in ArgInnerForwarder.
    /// </summary>
    [Serializable]
    internal sealed class ArgCurryWrapperTwo : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal ArgCurryWrapperTwo(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> applied = Inner.Invoke(text);
        return new ArgInnerForwarder(applied);
      }
    }

    [Serializable]
    internal sealed partial class ArgTernaryHolder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      /// <summary>
      /// Curried three-string function held by ArgTernaryHolder; each of the three arguments is
      /// supplied by a separate Invoke.
      /// </summary>
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    }
  }
}
