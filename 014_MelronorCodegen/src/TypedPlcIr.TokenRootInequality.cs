/*
 * Supplies small F# function objects used while building typed PLC IR: two-step string adapters,
 * token and endpoint predicates, a mutex partner lookup, and builders that turn names into scalar
 * expressions. Each CurriedStringPartialApply object takes a first string, applies its wrapped
 * curried function to it, and returns a forwarder holding the partial result, so the first
 * argument is always fixed before the second is seen. The predicates and builders read only values
 * captured through their constructors, so for the same input they give the same answer as long as
 * the captured map or dictionary is not changed meanwhile. All string tests use static
 * String.Equals, which is ordinal, case-sensitive and treats two nulls as equal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using IntrinsicFunctions = Microsoft.FSharp.Core.Operators;
using Unit = Microsoft.FSharp.Core.Unit;
using Melronor.Ir;

namespace Melronor.Codegen {
  public static partial class TypedPlcIr {
    internal sealed partial class CurriedStringPartialApply1 : FSharpFunc<string, FSharpFunc<string, string>> {
      /// <summary>
      /// Stores the curried two-argument string function that Invoke applies to the first argument.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply1(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        // The reference is kept as given, so the wrapped function is shared with whoever built it.
        this.FirstStage = clo1;
      }
      /// <summary>
      /// Applies the first argument now and wraps the resulting one-argument function in a
      /// StringPipeFinal; for f = a =&gt; b =&gt; a + b, Invoke("x") computes b =&gt; "x" + b
      /// before wrapping it.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringPipeFinal(clo2);
      }
    }
    /// <summary>
    /// Holds the second step of a curried string function and passes every call straight through,
    /// so its result is exactly what the wrapped function returns for that string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder1 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder1(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      /// <summary>
      /// There is no caching or null check here; exceptions thrown by the wrapped function
      /// propagate to the caller unchanged.
      /// </summary>
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Splits a curried string function into two calls: the first fixes the leading argument, and
    /// the forwarder returned receives the trailing one.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply2 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply2(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      /// <summary>
      /// FirstStage runs once per first argument, so any work it does happens before the second
      /// string is known; Invoke("a").Invoke("b") gives the same string as
      /// FirstStage.Invoke("a").Invoke("b").
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder1(clo2);
      }
    }
    /// <summary>
    /// Pass-through second step paired with CurriedStringPartialApply3; it adds no behaviour of its
    /// own.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder22 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder22(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      /// <summary>
      /// Returns the wrapped function's result for arg20 with no transformation.
      /// </summary>
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Same two-call shape as CurriedStringPartialApply2, returning a StringFuncForwarder22 as its
    /// second step.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply3 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply3(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      /// <summary>
      /// The partial result is captured in a new forwarder each call, so calling Invoke twice with
      /// the same string runs FirstStage twice.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder22(clo2);
      }
    }
    /// <summary>
    /// Forwarder returned by CurriedStringPartialApply4; it only relays the second argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder3 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder3(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call adapter whose second step is a StringFuncForwarder3.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply4 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply4(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      /// <summary>
      /// The first argument is consumed here; nothing about it is stored beyond what the returned
      /// function itself keeps.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder3(clo2);
      }
    }
    /// <summary>
    /// Predicate that is true when a string differs from the captured token; filtering ["t1", "t2",
    /// "t1"] with Token "t1" keeps only "t2".
    /// </summary>
    [Serializable]
    internal sealed class TokenNotEqualsPredicate : FSharpFunc<string, bool> {
      /// <summary>
      /// Token that inputs are compared against; set once by the constructor.
      /// </summary>
      public string Token;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TokenNotEqualsPredicate(string tid) {
        this.Token = tid;
      }
      public override bool Invoke(string y) {
        // Because static String.Equals treats null as equal to null, a null Token rejects null
        // inputs and accepts every non-null one.
        return !global::System.String.Equals(Token, y);
      }
    }
    /// <summary>
    /// Maps a mutex pair to the other side of the pair when the captured token sits on one side,
    /// giving a list of zero or one names.
    /// </summary>
    [Serializable]
    internal sealed class MutexPartnerLookup5 : FSharpFunc<IrMutex, FSharpList<string>> {
      public string Token;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MutexPartnerLookup5(string tid) {
        this.Token = tid;
      }
      /// <summary>
      /// Left is checked first, so a pair whose two sides both equal the token yields its Right;
      /// for Left "A", Right "B", Token "B" the result is ["A"], and for Token "C" it is the empty
      /// list.
      /// </summary>
      public override FSharpList<string> Invoke(IrMutex m) {
        if (global::System.String.Equals(m.Left, Token)) {
          return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
        } else if (global::System.String.Equals(m.Right, Token)) {
          return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
        } else {
          return FSharpList<string>.Empty;
        }
      }
    }
    /// <summary>
    /// Selects endpoint items whose Ref equals the captured token exactly, with an ordinal
    /// comparison.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefMatch1 : FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      public string Token;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointRefMatch1(string tid) {
        this.Token = tid;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem s) {
        // A null Ref matches only a null Token; differing case, such as "Pump" against "pump",
        // does not match.
        return global::System.String.Equals(s.Ref, Token);
      }
    }
    /// <summary>
    /// Same Ref test as EndpointRefMatch1, held as its own type with its own captured token.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefMatch2 : FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      public string Token;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointRefMatch2(string tid) {
        this.Token = tid;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem s) {
        return global::System.String.Equals(s.Ref, Token);
      }
    }
    /// <summary>
    /// A third copy of the Ref test; results are identical to EndpointRefMatch1 for the same token
    /// and item.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefMatch3 : FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      public string Token;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointRefMatch3(string tid) {
        this.Token = tid;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem s) {
        return global::System.String.Equals(s.Ref, Token);
      }
    }
    /// <summary>
    /// Pass-through second step created by CurriedStringPartialApply5.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder4 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder4(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter whose second step is a StringFuncForwarder4.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply5 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply5(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder4(clo2);
      }
    }
    /// <summary>
    /// Relays its argument to the stored partial function; created by CurriedStringPartialApply6.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder5 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder5(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter returning a StringFuncForwarder5 after the first argument is
    /// applied.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply6 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply6(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder5(clo2);
      }
    }
    /// <summary>
    /// Second-step forwarder used by CurriedStringPartialApply7.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder6 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder6(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter returning a StringFuncForwarder6.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply7 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply7(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder6(clo2);
      }
    }
    /// <summary>
    /// Second-step forwarder used by CurriedStringPartialApply8.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder7 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder7(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter returning a StringFuncForwarder7.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply8 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply8(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder7(clo2);
      }
    }
    /// <summary>
    /// Second-step forwarder used by CurriedStringPartialApply9.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder8 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder8(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter returning a StringFuncForwarder8.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply9 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply9(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder8(clo2);
      }
    }
    /// <summary>
    /// Second-step forwarder used by CurriedStringPartialApply10.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder9 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder9(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter returning a StringFuncForwarder9.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply10 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply10(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder9(clo2);
      }
    }
    /// <summary>
    /// Holds no state, so the single shared Instance serves every call; it turns an eight-value
    /// tuple into a BOOL reference.
    /// </summary>
    [Serializable]
    internal sealed class BooleanBoundReferenceBuilder : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, ScalarExpression> {
      internal static readonly BooleanBoundReferenceBuilder Instance = new BooleanBoundReferenceBuilder();
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BooleanBoundReferenceBuilder() {
      }
      /// <summary>
      /// Only the eighth value, reached through Rest.Item1 because Tuple holds at most seven items
      /// directly, names the reference; a tuple ending in "x_done" yields
      /// ScalarBoundReference("x_done", BooleanKind, "BOOL").
      /// </summary>
      public override ScalarExpression Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg) {
        IrWork idmlCallWork = tupledArg.Item1;
        IrCallSpec idmlCallSpec = tupledArg.Item2;
        IrWork idmlTargetWork = tupledArg.Item3;
        IrWork mutexWork = tupledArg.Item4;
        string srcLeafVar = tupledArg.Item5;
        string srcTypeLeaf = tupledArg.Item6;
        string tid = tupledArg.Item7;
        string v = tupledArg.Rest.Item1;
        return ScalarExpression.NewScalarBoundReference(v, ScalarKind.BooleanKind, "BOOL");
      }
    }
    /// <summary>
    /// Keeps tuples whose first work has the same Id as the captured work, compared ordinally.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdMatchPredicate : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, bool> {
      /// <summary>
      /// Work whose Id every tested tuple is compared with.
      /// </summary>
      public IrWork TargetWork;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkIdMatchPredicate(IrWork cwIr) {
        this.TargetWork = cwIr;
      }
      public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg) {
        IrWork idmlCallWork = tupledArg.Item1;
        IrCallSpec idmlCallSpec = tupledArg.Item2;
        IrWork idmlTargetWork = tupledArg.Item3;
        IrWork mutexWork = tupledArg.Item4;
        string srcLeafVar = tupledArg.Item5;
        string srcTypeLeaf = tupledArg.Item6;
        string tid = tupledArg.Item7;
        string v = tupledArg.Rest.Item1;
        // Only the first tuple item decides the result; a tuple whose first work has Id "W1"
        // passes when TargetWork.Id is also "W1".
        return global::System.String.Equals(idmlCallWork.Id, TargetWork.Id);
      }
    }
    /// <summary>
    /// Tests whether a work has at least one resolved call recorded in the captured map keyed by
    /// work Id.
    /// </summary>
    [Serializable]
    internal sealed class WorkHasResolvedCallsPredicate : FSharpFunc<IrWork, bool> {
      /// <summary>
      /// Map from work Id to that work's resolved calls, each a call spec with a string and a list
      /// of integers.
      /// </summary>
      public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkHasResolvedCallsPredicate(FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork) {
        this.resolvedCallsByWork = resolvedCallsByWork;
      }
      public override bool Invoke(IrWork w) {
        // FSharpMap's indexer throws KeyNotFoundException for an Id with no entry, so every tested
        // work needs a key; a non-null TailOrNull means the list is non-empty, so an entry with
        // one call gives true and an empty list gives false.
        return !Operators.IsNull(resolvedCallsByWork[w.Id].TailOrNull);
      }
    }
    /// <summary>
    /// Second-step forwarder used by CurriedStringPartialApply11.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder102 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder102(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter returning a StringFuncForwarder102.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply11 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply11(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder102(clo2);
      }
    }
    /// <summary>
    /// Second-step forwarder used by CurriedStringPartialApply12.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder112 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder112(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter returning a StringFuncForwarder112.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply12 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply12(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder112(clo2);
      }
    }
    /// <summary>
    /// Second-step forwarder used by CurriedStringPartialApply13.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder12 : FSharpFunc<string, string> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder12(FSharpFunc<string, string> clo2) {
        this.SecondStage = clo2;
      }
      public override string Invoke(string arg20) {
        return SecondStage.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-call string adapter returning a StringFuncForwarder12, the last of these adapters.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPartialApply13 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringPartialApply13(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.FirstStage = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo2 = FirstStage.Invoke(arg10);
        return new StringFuncForwarder12(clo2);
      }
    }
    /// <summary>
    /// Builds the test that another work's token-root variable differs from this work's, as a
    /// comparison of two DINT integer references.
    /// </summary>
    [Serializable]
    internal sealed class InequalTokenRootExpressionBuilder : FSharpFunc<string, ScalarExpression> {
      /// <summary>
      /// Maps work Ids to the names of their token-root variables; both sides of the comparison are
      /// looked up here.
      /// </summary>
      public Dictionary<string, string> wTokenRoot;
      /// <summary>
      /// Work whose token root forms the right-hand side of every comparison built.
      /// </summary>
      public IrWork Work;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal InequalTokenRootExpressionBuilder(Dictionary<string, string> wTokenRoot, IrWork w) {
        this.wTokenRoot = wTokenRoot;
        this.Work = w;
      }
      /// <summary>
      /// Both lookups use the Dictionary indexer, so a missing u or Work.Id throws
      /// KeyNotFoundException; with {"A": "rootA", "B": "rootB"}, Work.Id "B" and u "A", the result
      /// is ScalarBinary("!=", rootA, rootB), and when u equals Work.Id both sides name the same
      /// variable.
      /// </summary>
      public override ScalarExpression Invoke(string u) {
        return ScalarExpression.NewScalarBinary("!=", ScalarExpression.NewScalarBoundReference(wTokenRoot[u], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarBoundReference(wTokenRoot[Work.Id], ScalarKind.IntegerKind, "DINT"));
      }
    }
    [Serializable]
    internal sealed partial class TokenRootContains : FSharpFunc<string, bool> {
      /// <summary>
      /// Dictionary captured by this predicate, of the same type as the token-root map in
      /// InequalTokenRootExpressionBuilder.
      /// </summary>
      public Dictionary<string, string> wTokenRoot;
    }
  }
}
