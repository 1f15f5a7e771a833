/*
 * Builds small F# function objects that TypedPlcIr hands to list and option functions while it
 * assembles boolean guard expressions over edge groups, works and mutexes. Edge predicates such as
 * EdgeSourceFilter and WorkExclusiveEdgeMatcher pick IrEdgeGroup values by whether a work's Id
 * appears among their Sources or Targets. They build a fresh per-endpoint matcher object on every
 * call to do that test. Symbol lookups turn dictionary entries into BOOL-typed
 * ScalarBoundReference expressions, and ControlEdgeGuardBuilder and GoingSnapGuardBuilder combine
 * such references into larger guards. The curry wrappers apply a two-argument function to its
 * first argument and wrap the partial result in a one-argument forwarder. Every dictionary is held
 * by reference, so entries the caller adds after construction are seen by later calls.
 */
namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Curried int -&gt; int -&gt; string function that applies InnerCurried to the first int and
    /// wraps the resulting one-argument function in IntToStringTrampoline, so the final string
    /// comes back only when the second int is supplied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PartialIntCurry : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      /// <summary>
      /// The wrapped two-stage function; its first stage runs again on every Invoke of this object,
      /// so any work or side effect in that stage repeats per call rather than being cached.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PartialIntCurry(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      /// <summary>
      /// For example, if InnerCurried builds a string from i and j, Invoke(3) runs the first stage
      /// with 3 and returns a wrapper whose Invoke(4) yields the string for (3, 4).
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.IntToStringTrampoline(clo20);
      }

    }

    /// <summary>
    /// One-argument int -&gt; string wrapper that passes its argument straight to InnerFunc and
    /// returns the result unchanged; IntCurryWrapper2 returns instances of it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringForwarder4 : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringForwarder4(global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(int arg20)
      {
        // No checks are made here: a null InnerFunc surfaces as a NullReferenceException at this
        // call, not at construction.
        return this.InnerFunc.Invoke(arg20);
      }

    }

    /// <summary>
    /// Same two-stage shape as PartialIntCurry, but the partial result is wrapped in
    /// IntToStringForwarder4, which forwards the second int unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurryWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntCurryWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg10)
      {
        // The first argument is consumed here and only once per Invoke; the second argument
        // reaches clo20 later, through the forwarder.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.IntToStringForwarder4(clo20);
      }

    }

    /// <summary>
    /// One-argument int -&gt; string forwarder returned by IntCurryRewrapper; it adds nothing to
    /// InnerFunc's result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringDelegate : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringDelegate(global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(int arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }

    }

    /// <summary>
    /// Two-stage int -&gt; int -&gt; string wrapper whose partial result is wrapped in
    /// IntToStringDelegate.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurryRewrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntCurryRewrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.IntToStringDelegate(clo20);
      }

    }

    /// <summary>
    /// One-argument int -&gt; string forwarder returned by StringCurryWrapper2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringInvoker : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringInvoker(global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(int arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }

    }

    /// <summary>
    /// Two-stage wrapper whose first argument is a string and second an int; the partial result is
    /// wrapped in IntToStringInvoker.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.IntToStringInvoker(clo20);
      }

    }

    /// <summary>
    /// One-argument string -&gt; string forwarder returned by IntCurryToStringWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToStringForwarder2 : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringToStringForwarder2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }

    }

    /// <summary>
    /// Two-stage wrapper taking an int first and a string second; the partial result is wrapped in
    /// StringToStringForwarder2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurryToStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntCurryToStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.StringToStringForwarder2(clo20);
      }

    }

    /// <summary>
    /// One-argument int -&gt; string forwarder returned by IntCurryAdapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringPassThrough : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringPassThrough(global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(int arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }

    }

    /// <summary>
    /// Two-stage int -&gt; int -&gt; string wrapper whose partial result is wrapped in
    /// IntToStringPassThrough.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurryAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntCurryAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.IntToStringPassThrough(clo20);
      }

    }

    /// <summary>
    /// Maps an edge group to Some BOOL reference named by the edgeFireSym entry for its EdgeIndex,
    /// or to None when no entry exists, so a caller choosing over edges keeps only those with a
    /// registered symbol.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EdgeFireExpression : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>>
    {
      /// <summary>
      /// Symbol names keyed by edge index; the same dictionary object the caller passed, so later
      /// additions by the caller are visible here.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<int, string> edgeFireSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeFireExpression(global::System.Collections.Generic.Dictionary<int, string> edgeFireSym)
      {
        this.edgeFireSym = edgeFireSym;
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression> Invoke(global::Melronor.Ir.IrEdgeGroup ed)
      {
        string sym;
        // TryGetValue avoids the KeyNotFoundException the indexer would throw; an edge with no
        // registered index falls through to None.
        if (this.edgeFireSym.TryGetValue(ed.EdgeIndex, out sym))
        {
          return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(sym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
        }

        // null is how FSharpOption represents None, so callers pattern-matching on the option see
        // None here.
        return null;
      }

    }

    /// <summary>
    /// True when the endpoint's Ref equals the work's Id under ordinal, case-sensitive comparison;
    /// the static string.Equals also treats two nulls as equal instead of throwing.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkEndpointMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
    {
      public global::Melronor.Ir.IrWork w;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkEndpointMatcher(global::Melronor.Ir.IrWork w)
      {
        this.w = w;
      }

      public override bool Invoke(global::Melronor.Core.EndpointItem source)
      {
        return string.Equals(source.Ref, this.w.Id);
      }

    }

    /// <summary>
    /// Selects transfer edge groups that list the captured work among their Sources.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EdgeSourceFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool>
    {
      public global::Melronor.Ir.IrWork w;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeSourceFilter(global::Melronor.Ir.IrWork w)
      {
        this.w = w;
      }

      public override bool Invoke(global::Melronor.Ir.IrEdgeGroup ed)
      {
        // IsTransfer is tested first, so the Sources scan and matcher allocation are skipped for
        // non-transfer edges. Example: IsTransfer true, Sources refs "A" and "B", w.Id "B" gives
        // true; the same edge with IsTransfer false gives false.
        return ed.IsTransfer && global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Core.EndpointItem>(new global::Melronor.Codegen.TypedPlcIr.WorkEndpointMatcher(this.w), ed.Sources);
      }

    }

    /// <summary>
    /// Turns a source endpoint into a BOOL reference named by accMap[source.Ref].
    /// </summary>
    [global::System.Serializable]
    internal sealed class AccMapEndpointReference : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, global::Melronor.Ir.ScalarExpression>
    {
      public global::System.Collections.Generic.Dictionary<string, string> accMap;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AccMapEndpointReference(global::System.Collections.Generic.Dictionary<string, string> accMap)
      {
        this.accMap = accMap;
      }

      public override global::Melronor.Ir.ScalarExpression Invoke(global::Melronor.Core.EndpointItem source)
      {
        // The indexer throws KeyNotFoundException when Ref has no entry, so every source of an
        // edge mapped through this object must already be present in accMap.
        return global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(this.accMap[source.Ref], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
      }

    }

    /// <summary>
    /// Builds one guard expression for an edge group from the accMap symbols of all its sources,
    /// joining them with sAndAll or sOrAll depending on the edge's kind and the project's
    /// LanguageVersion.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ControlEdgeGuardBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, global::Melronor.Ir.ScalarExpression>
    {
      public global::Melronor.Ir.ControlProjectIr ir;

      public global::System.Collections.Generic.Dictionary<string, string> accMap;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ControlEdgeGuardBuilder(global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.Dictionary<string, string> accMap)
      {
        this.ir = ir;
        this.accMap = accMap;
      }

      public override global::Melronor.Ir.ScalarExpression Invoke(global::Melronor.Ir.IrEdgeGroup ed)
      {
        // The source list is mapped before the branch, so both joins receive the same expressions
        // and a source missing from accMap throws whichever join is chosen.
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression> srcExprs = global::Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Core.EndpointItem, global::Melronor.Ir.ScalarExpression>(new global::Melronor.Codegen.TypedPlcIr.AccMapEndpointReference(this.accMap), ed.Sources);

        // sOrAll is chosen only when all four hold: not an explicit reset, Op equals TokenReset,
        // not a self-cycle, and LanguageVersion is exactly "ds2/v2" under ordinal comparison.
        // Example: a TokenReset edge that is neither explicit nor self-cycling goes to sOrAll
        // under "ds2/v2" but to sAndAll under any other version string, and so does the same edge
        // if marked as a self-cycle.
        return (ed.IsExplicitReset || !object.Equals(ed.Op, global::Melronor.Core.CausalOp.TokenReset) || ed.IsSelfCycle || !string.Equals(this.ir.LanguageVersion, "ds2/v2")) ? global::Melronor.Codegen.TypedPlcIr.sAndAll(srcExprs) : global::Melronor.Codegen.TypedPlcIr.sOrAll(srcExprs);
      }

    }

    /// <summary>
    /// Ordinal Ref-to-Id test applied to target endpoints by WorkExclusiveEdgeMatcher.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkTargetMatcher2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
    {
      public global::Melronor.Ir.IrWork w;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkTargetMatcher2(global::Melronor.Ir.IrWork w)
      {
        this.w = w;
      }

      public override bool Invoke(global::Melronor.Core.EndpointItem t)
      {
        return string.Equals(t.Ref, this.w.Id);
      }

    }

    /// <summary>
    /// Same ordinal Ref-to-Id test, applied by WorkExclusiveEdgeMatcher to source endpoints.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkSourceMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
    {
      public global::Melronor.Ir.IrWork w;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkSourceMatcher(global::Melronor.Ir.IrWork w)
      {
        this.w = w;
      }

      public override bool Invoke(global::Melronor.Core.EndpointItem s)
      {
        return string.Equals(s.Ref, this.w.Id);
      }

    }

    /// <summary>
    /// Selects reset-style edge groups that point at the captured work without also starting from
    /// it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkExclusiveEdgeMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool>
    {
      public global::Melronor.Ir.IrWork w;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkExclusiveEdgeMatcher(global::Melronor.Ir.IrWork w)
      {
        this.w = w;
      }

      public override bool Invoke(global::Melronor.Ir.IrEdgeGroup ed)
      {
        // Reset-style means an explicit reset, or a TokenReset op that is not a self-cycle; unlike
        // ControlEdgeGuardBuilder, LanguageVersion plays no part. Example: Op TokenReset, not
        // self-cycle, Targets "W1", Sources "W2", w.Id "W1" gives true; adding "W1" to Sources
        // gives false.
        return (ed.IsExplicitReset || (object.Equals(ed.Op, global::Melronor.Core.CausalOp.TokenReset) && !ed.IsSelfCycle)) && global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Core.EndpointItem>(new global::Melronor.Codegen.TypedPlcIr.WorkTargetMatcher2(this.w), ed.Targets) && !global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Core.EndpointItem>(new global::Melronor.Codegen.TypedPlcIr.WorkSourceMatcher(this.w), ed.Sources);
      }

    }

    /// <summary>
    /// Returns true for every string that differs from x under ordinal comparison, so filtering a
    /// list with it drops each occurrence of x and keeps everything else.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInequalityPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public string x;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringInequalityPredicate(string x)
      {
        this.x = x;
      }

      public override bool Invoke(string y)
      {
        return !string.Equals(this.x, y);
      }

    }

    /// <summary>
    /// Returns the id on the other side of a mutex pair from the captured work, as a list of zero
    /// or one element so results from many mutexes can be concatenated.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MutexPartnerLookup3 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrMutex, global::Microsoft.FSharp.Collections.FSharpList<string>>
    {
      public global::Melronor.Ir.IrWork w;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MutexPartnerLookup3(global::Melronor.Ir.IrWork w)
      {
        this.w = w;
      }

      public override global::Microsoft.FSharp.Collections.FSharpList<string> Invoke(global::Melronor.Ir.IrMutex m)
      {
        // Left is tested first: Left equal to w.Id gives a one-element list holding Right, else
        // Right equal gives Left, else the empty list. If both sides equal w.Id, the Left test
        // wins and the list holds w's own id.
        return string.Equals(m.Left, this.w.Id) ? global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(m.Right, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty) : (string.Equals(m.Right, this.w.Id) ? global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(m.Left, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty) : global::Microsoft.FSharp.Collections.FSharpList<string>.Empty);
      }

    }

    /// <summary>
    /// Behaves exactly like StringInequalityPredicate: true for any string that differs from x
    /// under ordinal comparison.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInequalityFilter : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public string x;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringInequalityFilter(string x)
      {
        this.x = x;
      }

      public override bool Invoke(string y)
      {
        return !string.Equals(this.x, y);
      }

    }

    /// <summary>
    /// Projects a work to its Id; it captures nothing.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdSelector9 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkIdSelector9()
      {
      }

      public override string Invoke(global::Melronor.Ir.IrWork p)
      {
        return p.Id;
      }

      /// <summary>
      /// The class has no fields, so this one instance can serve every caller instead of allocating
      /// one per use.
      /// </summary>
      internal static readonly global::Melronor.Codegen.TypedPlcIr.WorkIdSelector9 SharedInstance = new global::Melronor.Codegen.TypedPlcIr.WorkIdSelector9();

    }

    /// <summary>
    /// Maps a work id to Some BOOL reference named by its accMap entry, or None when the id has no
    /// entry; unlike AccMapEndpointReference, a missing key does not throw.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AccMapSymbolLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>>
    {
      public global::System.Collections.Generic.Dictionary<string, string> accMap;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AccMapSymbolLookup(global::System.Collections.Generic.Dictionary<string, string> accMap)
      {
        this.accMap = accMap;
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression> Invoke(string pid)
      {
        string sym;
        if (this.accMap.TryGetValue(pid, out sym))
        {
          return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(sym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
        }

        return null;
      }

    }

    /// <summary>
    /// Same lookup as AccMapSymbolLookup, but against the wJogGrant dictionary: Some BOOL reference
    /// when the id is present, None otherwise.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WJogGrantSymbolLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>>
    {
      public global::System.Collections.Generic.Dictionary<string, string> wJogGrant;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WJogGrantSymbolLookup(global::System.Collections.Generic.Dictionary<string, string> wJogGrant)
      {
        this.wJogGrant = wJogGrant;
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression> Invoke(string pid)
      {
        string sym;
        if (this.wJogGrant.TryGetValue(pid, out sym))
        {
          return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(sym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
        }

        return null;
      }

    }

    /// <summary>
    /// Extends an expression with a condition that holds when the lmSym symbol is off or the work's
    /// wGoingSnap symbol is on.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GoingSnapGuardBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarExpression>
    {
      public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;

      public global::Melronor.Ir.IrWork w;

      /// <summary>
      /// Shared mutable cell; its contents are read on every Invoke, not at construction, so a
      /// change made to the cell afterwards changes the symbol used in later guards.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<string> lmSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GoingSnapGuardBuilder(global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::Melronor.Ir.IrWork w, global::Microsoft.FSharp.Core.FSharpRef<string> lmSym)
      {
        this.wGoingSnap = wGoingSnap;
        this.w = w;
        this.lmSym = lmSym;
      }

      public override global::Melronor.Ir.ScalarExpression Invoke(global::Melronor.Ir.ScalarExpression hpe)
      {
        // Result is sAnd(hpe, SimplifyOr(sNot(lm), going-snap ref)). Example: hpe X, lmSym holding
        // "L", wGoingSnap[w.Id] = "G" gives sAnd(X, SimplifyOr(sNot(L), G)). A work Id missing
        // from wGoingSnap throws KeyNotFoundException on every call, whatever hpe is.
        return global::Melronor.Codegen.TypedPlcIr.sAnd(hpe, global::Melronor.Codegen.TypedPlcIr.SimplifyOr(global::Melronor.Codegen.TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(this.lmSym.contents, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(this.wGoingSnap[this.w.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")));
      }

    }

    /// <summary>
    /// One-argument string -&gt; string forwarder returned by StringCurryTransformWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringTransformForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringTransformForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }

    }

    /// <summary>
    /// Two-stage string -&gt; string -&gt; string wrapper whose partial result is wrapped in
    /// StringTransformForwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryTransformWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryTransformWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.StringTransformForwarder(clo20);
      }

    }

    /// <summary>
    /// One-argument string -&gt; string forwarder returned by StringCurryTransformRewrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringTransformDelegate : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringTransformDelegate(global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }

    }

    /// <summary>
    /// Two-stage string -&gt; string -&gt; string wrapper whose partial result is wrapped in
    /// StringTransformDelegate.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryTransformRewrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryTransformRewrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.StringTransformDelegate(clo20);
      }

    }

    /// <summary>
    /// One-argument string -&gt; string forwarder returned by StringCurryTransformAdapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringTransformInvoker : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringTransformInvoker(global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }

    }

    /// <summary>
    /// Two-stage string -&gt; string -&gt; string wrapper whose partial result is wrapped in
    /// StringTransformInvoker.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryTransformAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurried;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryTransformAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurried)
      {
        this.InnerCurried = InnerCurried;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo20 = this.InnerCurried.Invoke(arg10);

        return new global::Melronor.Codegen.TypedPlcIr.StringTransformInvoker(clo20);
      }

    }

    /// <summary>
    /// One-argument string -&gt; string forwarder that returns InnerFunc's result unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringTransformPassThrough : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringTransformPassThrough(global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }

    }

    [global::System.Serializable]
    internal sealed partial class ComposeStringPairLeft : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      /// <summary>
      /// Curried string -&gt; string -&gt; string function held by ComposeStringPairLeft; this is
      /// the only member the class declares in this part.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
    }
  }
}
