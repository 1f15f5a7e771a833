/*
 * Supplies the function objects that CoreEngine passes to F# list and option functions: key
 * selectors, projections, and predicates that test whether a declaration, origin, token or
 * diagnostic matches a captured value. Predicates with fields capture their comparison values at
 * construction and compare on each Invoke, using ordinal string equality or F# generic equality.
 * Classes with parameterless constructors expose a shared static Instance. MergeDroppedInputs
 * folds a keyed group of dropped-input summaries into one summary with a duplicate-free string
 * list. The Format chains wrap a curried string function and take its arguments one call at a
 * time, each link returning the next.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Melronor.Core {
  public static partial class CoreEngine {
    /// <summary>
    /// Builds one summary for a key from every summary in its group. Collect runs
    /// DroppedFieldsSelector on each summary and concatenates the lists in group order, then
    /// Distinct drops repeats and keeps each string where it first appeared. Example: lists [a; b]
    /// and [b; c] under key W1 give (W1, [a; b; c]). An empty group yields the key with an empty
    /// list. The tuple shape matches the (key, items) pairs that List.groupBy returns.
    /// </summary>
    [Serializable]
    internal sealed class MergeDroppedInputs : FSharpFunc<Tuple<string, FSharpList<DroppedInputSummary>>, DroppedInputSummary> {
      [DebuggerNonUserCode]
      internal MergeDroppedInputs() {
      }

      public override DroppedInputSummary Invoke(Tuple<string, FSharpList<DroppedInputSummary>> tupledArg) {
        string key;
        FSharpList<DroppedInputSummary> summaries;
        key = tupledArg.Item1;
        summaries = tupledArg.Item2;
        return new DroppedInputSummary(key, ListModule.Distinct<string>(ListModule.Collect<DroppedInputSummary, string>((FSharpFunc<DroppedInputSummary, FSharpList<string>>)DroppedFieldsSelector.Instance, summaries)));
      }

      /// <summary>
      /// Holds no state, so one shared instance serves every call.
      /// </summary>
      internal static readonly MergeDroppedInputs Instance = new MergeDroppedInputs();
    }

    /// <summary>
    /// Key selector on WorkName. F# string equality is ordinal, so names that differ only in case
    /// land in separate groups.
    /// </summary>
    [Serializable]
    internal sealed class DroppedInputKey : FSharpFunc<DroppedInputSummary, string> {
      [DebuggerNonUserCode]
      internal DroppedInputKey() {
      }

      public override string Invoke(DroppedInputSummary d) {
        return d.WorkName;
      }

      internal static readonly DroppedInputKey Instance = new DroppedInputKey();
    }

    /// <summary>
    /// Projects a work product to its DroppedInputs list, which suits List.collect for flattening
    /// the dropped inputs of many work products into one list.
    /// </summary>
    [Serializable]
    internal sealed class WorkProductDroppedInputs : FSharpFunc<WorkProductInfo, FSharpList<DroppedInputSummary>> {
      [DebuggerNonUserCode]
      internal WorkProductDroppedInputs() {
      }

      public override FSharpList<DroppedInputSummary> Invoke(WorkProductInfo x) {
        return x.DroppedInputs;
      }

      internal static readonly WorkProductDroppedInputs Instance = new WorkProductDroppedInputs();
    }

    /// <summary>
    /// Exact, case-sensitive match on the diagnostic code. A code with other casing or surrounding
    /// spaces does not match.
    /// </summary>
    [Serializable]
    internal sealed class IsDs2E001Diagnostic : FSharpFunc<Diagnostic, bool> {
      [DebuggerNonUserCode]
      internal IsDs2E001Diagnostic() {
      }

      public override bool Invoke(Diagnostic d) {
        return string.Equals(d.Code, "DS2-E001");
      }

      internal static readonly IsDs2E001Diagnostic Instance = new IsDs2E001Diagnostic();
    }

    /// <summary>
    /// A token spells the needle: as written, without its index brackets, or as its last dotted
    /// segment; a string token is compared without its quotes.
    /// </summary>
    internal static bool dnq(string needle, string cleanNeedle, string lastSeg, Tok t) {
      // Only a token whose Kind is exactly STR is unquoted. Trim strips every leading and trailing
      // double quote, not just one pair, so a STR value written as "Motor.Speed" compares as
      // Motor.Speed. Tokens of other kinds are compared exactly as written.
      string text = string.Equals(t.Kind, "STR") ? t.Val.Trim('"') : t.Val;
      // All three comparisons are ordinal and case-sensitive. Example: with needle Line.Tank[2],
      // cleanNeedle Line.Tank and lastSeg Tank, the tokens Tank, Line.Tank and Line.Tank[2] match,
      // but tank does not.
      return string.Equals(text, needle) || string.Equals(text, cleanNeedle) || string.Equals(text, lastSeg);
    }

    /// <summary>
    /// Captures the three spellings once, so the same test can be handed to list searches over
    /// tokens. Each Invoke defers to dnq with the stored values.
    /// </summary>
    [Serializable]
    internal sealed class TokenMatchesNeedle : FSharpFunc<Tok, bool> {
      public string needle;

      public string cleanNeedle;

      public string lastSeg;

      [DebuggerNonUserCode]
      internal TokenMatchesNeedle(string needle, string cleanNeedle, string lastSeg) {
        this.needle = needle;
        this.cleanNeedle = cleanNeedle;
        this.lastSeg = lastSeg;
      }

      public override bool Invoke(Tok t) {
        return dnq(needle, cleanNeedle, lastSeg, t);
      }
    }

    /// <summary>
    /// Generic function value. Specialize&lt;T&gt; builds a ListOption&lt;T&gt; for the requested
    /// element type, so one shared object stands for the function at every T.
    /// </summary>
    [Serializable]
    internal sealed class ListOptionTypeFunc : FSharpTypeFunc {
      [DebuggerNonUserCode]
      internal ListOptionTypeFunc() {
      }

      [DebuggerNonUserCode]
      public override object Specialize<T>() {
        // Builds a new wrapper on each specialization, and the wrapper keeps a reference back to
        // this owner.
        return new ListOption<T>(this);
      }

      internal static readonly ListOptionTypeFunc Instance = new ListOptionTypeFunc();
    }

    /// <summary>
    /// Adapts dod&lt;T&gt; to an FSharpFunc from a list to an option, so it can be passed to
    /// higher-order functions.
    /// </summary>
    [Serializable]
    internal sealed class ListOption<T> : FSharpFunc<FSharpList<T>, FSharpOption<T>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ListOptionTypeFunc owner;

      [DebuggerNonUserCode]
      internal ListOption(ListOptionTypeFunc owner) {
        this.owner = owner;
      }

      public override FSharpOption<T> Invoke(FSharpList<T> list) {
        return dod<T>(list);
      }
    }

    /// <summary>
    /// Predicate over (index, declaration) pairs like those List.indexed yields. It matches when
    /// the declaration's Name equals the captured name, case-sensitively.
    /// </summary>
    [Serializable]
    internal sealed class VariableNameMatches : FSharpFunc<Tuple<int, VariableDecl>, bool> {
      public string variableName;

      [DebuggerNonUserCode]
      internal VariableNameMatches(string variableName) {
        this.variableName = variableName;
      }

      public override bool Invoke(Tuple<int, VariableDecl> tupledArg) {
        int index;
        VariableDecl variable;
        index = tupledArg.Item1;
        variable = tupledArg.Item2;
        return string.Equals(variable.Name, variableName);
      }
    }

    /// <summary>
    /// Same pattern as VariableNameMatches, applied to observe declarations and their Name.
    /// </summary>
    [Serializable]
    internal sealed class ObserveNameMatches : FSharpFunc<Tuple<int, ObserveDecl>, bool> {
      public string observeName;

      [DebuggerNonUserCode]
      internal ObserveNameMatches(string observeName) {
        this.observeName = observeName;
      }

      public override bool Invoke(Tuple<int, ObserveDecl> tupledArg) {
        int index;
        ObserveDecl observe;
        index = tupledArg.Item1;
        observe = tupledArg.Item2;
        return string.Equals(observe.Name, observeName);
      }
    }

    /// <summary>
    /// Identifies an origin by system, flow and work together, and every check must hold. FlowName
    /// uses F# generic equality, so two None values match, and Some F1 matches only Some F1. The
    /// work is matched on Uid, Name and DeclarationOrder field by field, so a separate but equal
    /// declaration also matches.
    /// </summary>
    [Serializable]
    internal sealed class WorkInstanceOriginMatches : FSharpFunc<WorkInstanceOrigin, bool> {
      public string systemName;

      public FSharpOption<string> flowName;

      public WorkDecl work;

      [DebuggerNonUserCode]
      internal WorkInstanceOriginMatches(string systemName, FSharpOption<string> flowName, WorkDecl work) {
        this.systemName = systemName;
        this.flowName = flowName;
        this.work = work;
      }

      public override bool Invoke(WorkInstanceOrigin origin) {
        // The && chain stops at the first mismatch, so DeclarationOrder is compared only after the
        // system, flow, Uid and Name all agree.
        if (string.Equals(origin.SystemName, systemName) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(origin.FlowName, flowName) && string.Equals(origin.Work.Uid, work.Uid) && string.Equals(origin.Work.Name, work.Name)) {
          return origin.Work.DeclarationOrder == work.DeclarationOrder;
        }

        return false;
      }
    }

    /// <summary>
    /// Applies the same Uid, Name and DeclarationOrder identity test to a bare WorkDecl. Two works
    /// that share Uid and Name but have different DeclarationOrder values do not match.
    /// </summary>
    [Serializable]
    internal sealed class WorkDeclMatches : FSharpFunc<WorkDecl, bool> {
      public WorkDecl work;

      [DebuggerNonUserCode]
      internal WorkDeclMatches(WorkDecl work) {
        this.work = work;
      }

      public override bool Invoke(WorkDecl declared) {
        if (string.Equals(declared.Uid, work.Uid) && string.Equals(declared.Name, work.Name)) {
          return declared.DeclarationOrder == work.DeclarationOrder;
        }

        return false;
      }
    }

    /// <summary>
    /// Applies the same identity test to (index, work) pairs, so a search over an indexed list can
    /// return the position of the source work.
    /// </summary>
    [Serializable]
    internal sealed class IndexedWorkDeclMatches : FSharpFunc<Tuple<int, WorkDecl>, bool> {
      public WorkDecl sourceWork;

      [DebuggerNonUserCode]
      internal IndexedWorkDeclMatches(WorkDecl sourceWork) {
        this.sourceWork = sourceWork;
      }

      public override bool Invoke(Tuple<int, WorkDecl> tupledArg) {
        int index;
        WorkDecl work;
        index = tupledArg.Item1;
        work = tupledArg.Item2;
        if (string.Equals(work.Uid, sourceWork.Uid) && string.Equals(work.Name, sourceWork.Name)) {
          return work.DeclarationOrder == sourceWork.DeclarationOrder;
        }

        return false;
      }
    }

    /// <summary>
    /// Matches an address origin by owner, direction and ordinal. Owner is compared through the
    /// Equals overload that takes F#'s generic equality comparer, and direction is compared
    /// ordinally. Example: with the same owner and direction, ordinals 0 and 1 do not match.
    /// </summary>
    [Serializable]
    internal sealed class IoAddressOriginMatches : FSharpFunc<IoAddressOrigin, bool> {
      public string direction;

      public int ordinal;

      public IoAddressOwner key;

      [DebuggerNonUserCode]
      internal IoAddressOriginMatches(string direction, int ordinal, IoAddressOwner key) {
        this.direction = direction;
        this.ordinal = ordinal;
        this.key = key;
      }

      public override bool Invoke(IoAddressOrigin origin) {
        if (origin.Owner.Equals(key, LanguagePrimitives.GenericEqualityComparer) && string.Equals(origin.Direction, direction)) {
          return origin.Ordinal == ordinal;
        }

        return false;
      }
    }

    /// <summary>
    /// Wraps dom as a string predicate value that list functions can take.
    /// </summary>
    [Serializable]
    internal sealed class TextCheck : FSharpFunc<string, bool> {
      [DebuggerNonUserCode]
      internal TextCheck() {
      }

      public override bool Invoke(string text) {
        return dom(text);
      }

      internal static readonly TextCheck Instance = new TextCheck();
    }

    /// <summary>
    /// Leading whitespace is ignored, but the keyword must be lowercase and followed by a space. "
    /// input A" matches, while "Input A", "inputs A" and a bare "input" do not.
    /// </summary>
    [Serializable]
    internal sealed class IsInputSpec : FSharpFunc<string, bool> {
      [DebuggerNonUserCode]
      internal IsInputSpec() {
      }

      public override bool Invoke(string spec) {
        return spec.TrimStart().StartsWith("input ", StringComparison.Ordinal);
      }

      internal static readonly IsInputSpec Instance = new IsInputSpec();
    }

    /// <summary>
    /// Runs the same test as IoAddressOriginMatches with the direction fixed to input-syntax, so
    /// only origins recorded under that exact direction string can match.
    /// </summary>
    [Serializable]
    internal sealed class InputSyntaxOriginMatches : FSharpFunc<IoAddressOrigin, bool> {
      public int ordinal;

      public IoAddressOwner key;

      [DebuggerNonUserCode]
      internal InputSyntaxOriginMatches(int ordinal, IoAddressOwner key) {
        this.ordinal = ordinal;
        this.key = key;
      }

      public override bool Invoke(IoAddressOrigin origin) {
        if (origin.Owner.Equals(key, LanguagePrimitives.GenericEqualityComparer) && string.Equals(origin.Direction, "input-syntax")) {
          return origin.Ordinal == ordinal;
        }

        return false;
      }
    }

    /// <summary>
    /// Removes every bracketed run from the name. The pattern takes a [ and everything up to the
    /// first ], so Line[2]A becomes LineA and a[1]b[2] becomes ab. Brackets do not nest here:
    /// a[b[c]] loses [b[c] and keeps a], and a [ with no closing ] stays in place.
    /// </summary>
    [Serializable]
    internal sealed class SystemNameWithoutBrackets : FSharpFunc<SystemDecl, string> {
      [DebuggerNonUserCode]
      internal SystemNameWithoutBrackets() {
      }

      public override string Invoke(SystemDecl s) {
        return Regex.Replace(s.Name, "\\[[^\\]]*\\]", "");
      }

      internal static readonly SystemNameWithoutBrackets Instance = new SystemNameWithoutBrackets();
    }

    /// <summary>
    /// Final link of the three-argument chain. It passes the third string to the function left
    /// after the first two were applied and returns that string result.
    /// </summary>
    [Serializable]
    internal sealed class Format3Arg3 : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo3;

      [DebuggerNonUserCode]
      internal Format3Arg3(FSharpFunc<string, string> clo3) {
        this.clo3 = clo3;
      }

      public override string Invoke(string arg30) {
        return this.clo3.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of the three-argument chain. It applies the second string and wraps what
    /// remains, so the caller supplies the third string in a separate call.
    /// </summary>
    [Serializable]
    internal sealed class Format3Arg2 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;

      [DebuggerNonUserCode]
      internal Format3Arg2(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.clo2 = clo2;
      }

      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> next = this.clo2.Invoke(arg20);
        return new Format3Arg3(next);
      }
    }

    /// <summary>
    /// Entry link of the three-argument chain. Each Invoke applies exactly one string to the
    /// wrapped curried function and returns the next link, so Invoke(a).Invoke(b).Invoke(c) reaches
    /// the wrapped function with a, b and c in that order.
    /// </summary>
    [Serializable]
    internal sealed class Format3Arg1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

      [DebuggerNonUserCode]
      internal Format3Arg1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.clo1.Invoke(arg10);
        return new Format3Arg2(next);
      }
    }

    /// <summary>
    /// Last link of the five-argument chain. Only this link returns a string rather than another
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class Format5Arg5 : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo5;

      [DebuggerNonUserCode]
      internal Format5Arg5(FSharpFunc<string, string> clo5) {
        this.clo5 = clo5;
      }

      public override string Invoke(string arg50) {
        return this.clo5.Invoke(arg50);
      }
    }

    [Serializable]
    internal sealed class Format5Arg4 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo4;

      [DebuggerNonUserCode]
      internal Format5Arg4(FSharpFunc<string, FSharpFunc<string, string>> clo4) {
        this.clo4 = clo4;
      }

      public override FSharpFunc<string, string> Invoke(string arg40) {
        FSharpFunc<string, string> next = this.clo4.Invoke(arg40);
        return new Format5Arg5(next);
      }
    }

    [Serializable]
    internal sealed class Format5Arg3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo3;

      [DebuggerNonUserCode]
      internal Format5Arg3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo3) {
        this.clo3 = clo3;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30) {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.clo3.Invoke(arg30);
        return new Format5Arg4(next);
      }
    }

    [Serializable]
    internal sealed class Format5Arg2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo2;

      [DebuggerNonUserCode]
      internal Format5Arg2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo2) {
        this.clo2 = clo2;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20) {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.clo2.Invoke(arg20);
        return new Format5Arg3(next);
      }
    }

    /// <summary>
    /// Entry of the five-argument chain, which works like the three-argument one. Format5Arg1
    /// through Format5Arg4 each apply one string and return the next link, and Format5Arg5 applies
    /// the fifth string.
    /// </summary>
    [Serializable]
    internal sealed class Format5Arg1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo1;

      [DebuggerNonUserCode]
      internal Format5Arg1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.clo1.Invoke(arg10);
        return new Format5Arg2(next);
      }
    }

    /// <summary>
    /// Second link of a two-argument chain. Format2ArgA1 applies the first string and returns this
    /// link, which applies the second.
    /// </summary>
    [Serializable]
    internal sealed class Format2ArgA2 : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal Format2ArgA2(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20) {
        return this.clo2.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class Format2ArgA1 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal Format2ArgA1(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> next = this.clo1.Invoke(arg10);
        return new Format2ArgA2(next);
      }
    }

    /// <summary>
    /// Yields the system name when the chosen token's dup equals active exactly, and None
    /// otherwise. F# represents None as null, so ?? takes the first option when it is Some and
    /// falls back to the second only when the first is None. Example: with first holding dup idle
    /// and second holding dup active, the result is None, because first is chosen and is not
    /// active.
    /// </summary>
    [Serializable]
    internal sealed class ActiveSystemName : FSharpFunc<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>, FSharpOption<string>> {
      [DebuggerNonUserCode]
      internal ActiveSystemName() {
      }

      public override FSharpOption<string> Invoke(Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok> tupledArg) {
        string name;
        SystemKind kind;
        FSharpOption<Tok> first;
        FSharpOption<Tok> second;
        Tok token;
        name = tupledArg.Item1;
        kind = tupledArg.Item2;
        first = tupledArg.Item3;
        second = tupledArg.Item4;
        token = tupledArg.Item5;
        FSharpOption<Tok> chosen = first ?? second;
        if (chosen != null) {
          Tok state = chosen.Value;
          if (string.Equals(state.dup, "active")) {
            return FSharpOption<string>.Some(name);
          }
        }

        return null;
      }

      internal static readonly ActiveSystemName Instance = new ActiveSystemName();
    }

    /// <summary>
    /// Second link of a two-argument chain built the same way as the A chain.
    /// </summary>
    [Serializable]
    internal sealed class Format2ArgB2 : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal Format2ArgB2(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20) {
        return this.clo2.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class Format2ArgB1 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal Format2ArgB1(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> next = this.clo1.Invoke(arg10);
        return new Format2ArgB2(next);
      }
    }

    /// <summary>
    /// Returns the name as declared. Unlike SystemNameWithoutBrackets, it leaves bracketed parts in
    /// place.
    /// </summary>
    [Serializable]
    internal sealed class SystemDeclName : FSharpFunc<SystemDecl, string> {
      [DebuggerNonUserCode]
      internal SystemDeclName() {
      }

      public override string Invoke(SystemDecl s) {
        return s.Name;
      }

      internal static readonly SystemDeclName Instance = new SystemDeclName();
    }

    /// <summary>
    /// Second link of a third two-argument chain, built like the A and B chains.
    /// </summary>
    [Serializable]
    internal sealed class Format2ArgC2 : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal Format2ArgC2(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20) {
        return this.clo2.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class Format2ArgC1 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal Format2ArgC1(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> next = this.clo1.Invoke(arg10);
        return new Format2ArgC2(next);
      }
    }
  }
}
