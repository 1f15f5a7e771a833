/*
 * Supplies the function objects and the record type that CodegenEngine works with around token
 * assignments and token plans. Predicates match endpoints by their Ref string and works by
 * qualified id, and key selectors build tuple keys that compare by value. Curried string wrappers
 * carry a two-argument message format through two separate applications. AdvisoryMapper turns a
 * (work, token assignment) pair into a warning CommissioningAdvisory whose message is filled with
 * the work's qualified id and the assigned field. StTokenPlan is an immutable six-value record
 * with structural equality and hashing over all of its values.
 */
namespace Melronor.Codegen {
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using Melronor.Core;
  using Melronor.Ir;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  public static partial class CodegenEngine {
    internal sealed partial class ClientIdEndpointPredicate : FSharpFunc<EndpointItem, bool> {
      /// <summary>
      /// The string each endpoint's Ref is tested against. It is a public writable field, so
      /// changing it after construction changes every later result.
      /// </summary>
      public string ClientId;

      /// <summary>
      /// Captures the string once; each Invoke reads the current field value.
      /// </summary>
      internal ClientIdEndpointPredicate(string current)
      {
        this.ClientId = current;
      }

      public override bool Invoke(EndpointItem s) {
        // C# string == is ordinal and case-sensitive. A null ClientId matches only endpoints whose
        // Ref is also null.
        return ClientId == s.Ref;
      }
    }

    /// <summary>
    /// Equality comparer for string pairs that goes by component values rather than tuple
    /// references, so equal pairs built separately land on the same key.
    /// </summary>
    [System.Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class StringPairComparer : IEqualityComparer<Tuple<string, string>> {
      /// <summary>
      /// The hash combines both items. The first item is weighted so that swapping the items
      /// usually changes the result.
      /// </summary>
      int IEqualityComparer<Tuple<string, string>>.GetHashCode(Tuple<string, string> x) {
        string a = x.Item1;
        string a_1 = x.Item2;
        // A null first item hashes as 0 instead of calling GetHashCode on null.
        int a_2 = (a == null) ? 0 : a.GetHashCode();
        int a_3 = a_2;
        // (h << 5) + h is h * 33 with unchecked wraparound. For example, h = 2 gives 64 + 2 = 66.
        int a_4 = (a_3 << 5) + a_3;
        // The weighted first hash is XORed with the second item's hash, which is 0 for null.
        // Continuing the example, a second hash of 1 yields 66 ^ 1 = 67.
        return a_4 ^ ((a_1 == null) ? 0 : a_1.GetHashCode());
      }

      /// <summary>
      /// Both tuples are dereferenced, so they must not be null, although their items may be.
      /// </summary>
      bool IEqualityComparer<Tuple<string, string>>.Equals(Tuple<string, string> x, Tuple<string, string> y) {
        string a = x.Item1;
        string a_1 = x.Item2;
        string a_2 = y.Item1;
        string a_3 = y.Item2;
        // Both components use ordinal ==, so two nulls in the same position count as equal.
        return a == a_2 && a_1 == a_3;
      }
    }

    /// <summary>
    /// Predicate that keeps IrWork items whose QualifiedId equals the captured id exactly, with
    /// ordinal, case-sensitive comparison.
    /// </summary>
    [System.Serializable]
    internal sealed class IrWorkIdFilter : FSharpFunc<IrWork, bool> {
      public string QualifiedIdValue;

      [DebuggerNonUserCode]
      internal IrWorkIdFilter(string oid) {
        this.QualifiedIdValue = oid;
      }

      public override bool Invoke(IrWork x) {
        // A null captured id matches only works whose QualifiedId is null.
        return x.QualifiedId == QualifiedIdValue;
      }
    }

    /// <summary>
    /// Performs the same test as ClientIdEndpointPredicate: keeps endpoints whose Ref equals the
    /// captured string under ordinal ==.
    /// </summary>
    [System.Serializable]
    internal sealed class EndpointRefPredicate : FSharpFunc<EndpointItem, bool> {
      public string RefValue;

      [DebuggerNonUserCode]
      internal EndpointRefPredicate(string cid) {
        this.RefValue = cid;
      }

      public override bool Invoke(EndpointItem s) {
        return RefValue == s.Ref;
      }
    }

    /// <summary>
    /// One-argument wrapper that forwards to the function it holds. AdvisoryMessageFormatter
    /// creates it to hold the second stage of a curried two-string function.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFunc : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringApplyFunc(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        // Passes the argument straight through, so the result is whatever Inner returns for it.
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried two-string function. Applying the first string returns a StringApplyFunc that waits
    /// for the second, so applying "a" and then "b" gives the same result as Outer applied to "a"
    /// and then "b".
    /// </summary>
    [System.Serializable]
    internal sealed class AdvisoryMessageFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      [DebuggerNonUserCode]
      internal AdvisoryMessageFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Outer = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        // Fixes the first argument now. The second argument is supplied when the returned wrapper
        // is invoked.
        FSharpFunc<string, string> a = Outer.Invoke(arg10);
        return new CodegenEngine.StringApplyFunc(a);
      }
    }

    /// <summary>
    /// Key selector for advisories. Two advisories with equal Code, Target and Message produce
    /// equal keys, because Tuple equality and hashing go by component.
    /// </summary>
    [System.Serializable]
    internal sealed class AdvisoryDedupKeySelector : FSharpFunc<CommissioningAdvisory, Tuple<string, string, string>> {
      [DebuggerNonUserCode]
      internal AdvisoryDedupKeySelector() { }

      public override Tuple<string, string, string> Invoke(CommissioningAdvisory a) {
        return
          new Tuple<string, string, string>(a.Code, a.Target, a.Message);
      }

      /// <summary>
      /// One shared stateless instance, so callers need not allocate a selector for each use.
      /// </summary>
      internal static readonly AdvisoryDedupKeySelector Instance = new AdvisoryDedupKeySelector();
    }

    /// <summary>
    /// Pass-through wrapper of the same shape as StringApplyFunc, produced by
    /// StringApplyFuncCurriedAlt.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncAlt : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringApplyFuncAlt(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried form that returns a StringApplyFuncAlt after the first argument and otherwise
    /// behaves like AdvisoryMessageFormatter.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncCurriedAlt : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      [DebuggerNonUserCode]
      internal StringApplyFuncCurriedAlt(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Outer = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> a = Outer.Invoke(arg10);
        return new CodegenEngine.StringApplyFuncAlt(a);
      }
    }

    /// <summary>
    /// Pass-through wrapper produced by StringApplyFuncCurriedSecond, which AdvisoryMapper uses for
    /// its message.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncSecond : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringApplyFuncSecond(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried form that fixes the first string and returns a StringApplyFuncSecond for the second.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncCurriedSecond : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      [DebuggerNonUserCode]
      internal StringApplyFuncCurriedSecond(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Outer = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> a = Outer.Invoke(arg10);
        return new CodegenEngine.StringApplyFuncSecond(a);
      }
    }

    /// <summary>
    /// Maps a (work, token assignment) pair to one warning advisory with a fixed code and the rule
    /// id "token-cut". The work's qualified id, its system name and its plain Id fill the
    /// identifying values.
    /// </summary>
    [System.Serializable]
    internal sealed class AdvisoryMapper : FSharpFunc<Tuple<IrWork, TokenAssignOp>, CommissioningAdvisory> {
      [DebuggerNonUserCode]
      internal AdvisoryMapper() { }

      public override CommissioningAdvisory Invoke(Tuple<IrWork, TokenAssignOp> tupledArg) {
        IrWork item = tupledArg.Item1;
        TokenAssignOp item_1 = tupledArg.Item2;
        string code = "PREFLIGHT-W002_TOKEN_ASSIGN_PASSIVE_SYSTEM_UNSUPPORTED";
        string severity = "warning";
        string ruleId = "token-cut";
        string work = item.QualifiedId;
        string system = item.SystemName;
        // The short Id goes into the first optional value, while QualifiedId is used both as the
        // work value and inside the message.
        FSharpOption<string> source2 = FSharpOption<string>.Some(item.Id);
        // The format has exactly two %s holes. The first receives the work's qualified id, and the
        // second receives the field name, which the message shows after "token.". The format
        // object is built anew on each call.
        FSharpFunc<
          string, FSharpFunc<string, string>
        >
        f =
          PrintfModule.PrintFormatToStringThen<
            FSharpFunc<string, FSharpFunc<string, string>>
          >(
            (PrintfFormat<
              FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>
            >
            )(
              new PrintfFormat<
                FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>
              >(
                "수동 하위 시스템 Work '%s'의 'token.%s' 쓰기가 조건부/다분기 경로라 1-Hop PLC API 경계 스텁에서 생략됩니다(TOKEN_ASSIGN_PASSIVE_SYSTEM_UNSUPPORTED). 출하 PLC에도 반영되지 않으므로 호출자 active Work로 옮기거나 단일 경로로 작성하십시오."
              )
            )
          );

        // The five remaining optional values are None, which F# represents as null. InvokeFast
        // applies the curried formatter to both arguments, so QualifiedId "Line.W1" with Field
        // "count" yields a message naming 'Line.W1' and 'token.count'.
        return
          new CommissioningAdvisory(
            code,
            severity,
            ruleId,
            work,
            system,
            source2,
            (FSharpOption<string>)null,
            (FSharpOption<string>)null,
            (FSharpOption<string>)null,
            (FSharpOption<string>)null,
            (FSharpOption<string>)null,
            FSharpFunc<string, string>.InvokeFast<string>(
              new StringApplyFuncCurriedSecond(f),
              item.QualifiedId, item_1.Field
            )
          );
      }

      /// <summary>
      /// The mapper is stateless, so this one instance serves every mapping.
      /// </summary>
      internal static readonly AdvisoryMapper Instance = new AdvisoryMapper();
    }

    /// <summary>
    /// Key selector for (work, assignment) pairs that returns (work Id, assigned field). Pairs
    /// writing the same field from the same work give equal keys. The key uses Id, not QualifiedId.
    /// </summary>
    [System.Serializable]
    internal sealed class AdvisoryTargetKeySelector : FSharpFunc<Tuple<IrWork, TokenAssignOp>, Tuple<string, string>> {
      [DebuggerNonUserCode]
      internal AdvisoryTargetKeySelector() { }

      public override Tuple<string, string> Invoke(Tuple<IrWork, TokenAssignOp> tupledArg) {
        IrWork item = tupledArg.Item1;
        TokenAssignOp item_1 = tupledArg.Item2;
        return new Tuple<string, string>(item.Id, item_1.Field);
      }

      internal static readonly AdvisoryTargetKeySelector Instance = new AdvisoryTargetKeySelector();
    }

    /// <summary>
    /// Selects the string label from a (call spec, label, int list) triple and discards the spec
    /// and the list.
    /// </summary>
    [System.Serializable]
    internal sealed class CallSpecLabelSelector : FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, string> {
      [DebuggerNonUserCode]
      internal CallSpecLabelSelector() { }

      public override string Invoke(Tuple<IrCallSpec, string, FSharpList<int>> tupledArg) {
        IrCallSpec item = tupledArg.Item1;
        string item_1 = tupledArg.Item2;
        FSharpList<int> _ = tupledArg.Item3;
        return item_1;
      }

      internal static readonly CallSpecLabelSelector Instance = new CallSpecLabelSelector();
    }

    /// <summary>
    /// Immutable record holding a guard environment, a list of typed field values, a map from
    /// string to lists of (string, ScalarExpression) pairs, a set of join-match field names and two
    /// flags. Equality and hashing cover all six values.
    /// </summary>
    [System.Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class StTokenPlan : IEquatable<StTokenPlan>, System.Collections.IStructuralEquatable {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal GuardEnvironment GuardEnvironmentStore;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<Tuple<string, ScalarKind, ScalarValue>> FieldEntries;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpMap<
        string, FSharpList<Tuple<string, ScalarExpression>>
      > ProgramTable;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpSet<string> JoinFieldSet;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool HeteroJoinFlag;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool OwnMeasFlag;

      /// <summary>
      /// The CompilationMapping index on each property, 0 to 5, fixes the record's field order as
      /// F# reflection and %A printing see it.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal GuardEnvironment Env {
        [DebuggerNonUserCode]
        get {
          return GuardEnvironmentStore;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal FSharpList<Tuple<string, ScalarKind, ScalarValue>> Fields {
        [DebuggerNonUserCode]
        get {
          return FieldEntries;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal FSharpMap<
        string, FSharpList<Tuple<string, ScalarExpression>>
      > Programs {
        [DebuggerNonUserCode]
        get {
          return ProgramTable;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      internal FSharpSet<string> JoinMatchFields {
        [DebuggerNonUserCode]
        get {
          return JoinFieldSet;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      internal bool HasHeteroJoinCheck {
        [DebuggerNonUserCode]
        get {
          return HeteroJoinFlag;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      internal bool NeedFieldOwnMeas {
        [DebuggerNonUserCode]
        get {
          return OwnMeasFlag;
        }
      }

      /// <summary>
      /// DynamicDependency keeps every field and property of the type when the application is
      /// trimmed, since %A printing reaches them through reflection.
      /// </summary>
      [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields |
          DynamicallyAccessedMemberTypes.NonPublicFields |
          DynamicallyAccessedMemberTypes.PublicProperties |
          DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(StTokenPlan))]
      internal StTokenPlan(
        GuardEnvironment env,
        FSharpList<Tuple<string, ScalarKind, ScalarValue>> fields,
        FSharpMap<
          string, FSharpList<Tuple<string, ScalarExpression>>
        > programs,
        FSharpSet<string> joinMatchFields,
        bool hasHeteroJoinCheck,
        bool needFieldOwnMeas
      ) {
        // Stores the arguments as given, without copying or checking them.
        GuardEnvironmentStore = env;
        FieldEntries = fields;
        ProgramTable = programs;
        JoinFieldSet = joinMatchFields;
        HeteroJoinFlag = hasHeteroJoinCheck;
        OwnMeasFlag = needFieldOwnMeas;
      }

      /// <summary>
      /// %+A prints the record in F# structured form, with field names next to their values.
      /// </summary>
      public override string ToString() {
        return
          ExtraTopLevelOperators.PrintFormatToString<
            FSharpFunc<StTokenPlan, string>
          >(
            (PrintfFormat<
              FSharpFunc<StTokenPlan, string>, Unit, string, string, StTokenPlan
            >
            )(
              new PrintfFormat<
                FSharpFunc<StTokenPlan, string>, Unit, string, string, StTokenPlan
              >(
                "%+A"
              )
            )
          ).Invoke(
            this
          );
      }

      /// <summary>
      /// Folds the six values in reverse declaration order using a = -1640531527 + (h + (a &lt;&lt;
      /// 6) + (a &gt;&gt; 2)), with unchecked int wraparound.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp) {
        if (this == null) {
          return 0;
        }
        else {
          int a = 0;
          // Starting from a = 0, a true NeedFieldOwnMeas gives -1640531527 + 1 = -1640531526, and
          // false gives -1640531527.
          a =
            -1640531527 +
              ((NeedFieldOwnMeas ? 1 : 0) +
                (((a << 6)) + ((a >> 2))));
          a =
            -1640531527 +
              ((HasHeteroJoinCheck ? 1 : 0) +
                (((a << 6)) + ((a >> 2))));
          // The set and map are hashed through the supplied comparer, so their elements follow the
          // same rules as the Equals overload that takes that comparer.
          a =
            -1640531527 +
              ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.
                  GenericHashWithComparerIntrinsic<FSharpSet<string>>(
                    comp, JoinMatchFields
                  )) +
                (((a << 6)) + ((a >> 2))));
          a =
            -1640531527 +
              ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.
                  GenericHashWithComparerIntrinsic<
                    FSharpMap<string, FSharpList<Tuple<string, ScalarExpression>>>
                  >(
                    comp, Programs
                  )) +
                (((a << 6)) + ((a >> 2))));
          a =
            -1640531527 + ((Fields.GetHashCode(comp)) + (((a << 6)) + ((a >> 2))));
          // Env is folded in last. Because each step shifts the previous accumulator, the same
          // value placed in different fields usually produces a different hash.
          a =
            -1640531527 + ((Env.GetHashCode(comp)) + (((a << 6)) + ((a >> 2))));
          return a;
        }
      }
      public sealed override int GetHashCode() {
        // Uses F#'s generic equality comparer as the default for structural hashing.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Compares Env, Fields, Programs, JoinMatchFields and then both flags, stopping at the first
      /// mismatch. Each nested value is compared with the given comparer.
      /// </summary>
      internal bool Equals(StTokenPlan obj, System.Collections.IEqualityComparer comp) {
        if (this == null) {
          return obj == null;
        }
        else {
          if (obj == null) {
            return false;
          }
          else {
            bool a = Env.Equals((object)(obj.GuardEnvironmentStore), comp);
            if (a) {
              bool a_1 =
                Fields.Equals((object)(obj.FieldEntries), comp);
              if (a_1) {
                bool a_2 =
                  global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.
                    GenericEqualityWithComparerIntrinsic<
                      FSharpMap<
                        string, FSharpList<Tuple<string, ScalarExpression>>
                      >
                    >(comp, Programs, obj.ProgramTable);
                if (a_2) {
                  bool a_3 =
                    global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.
                      GenericEqualityWithComparerIntrinsic<
                        FSharpSet<string>
                      >(comp, JoinMatchFields, obj.JoinFieldSet);
                  // The flags are checked last, after the cheaper or more decisive structural
                  // checks have passed.
                  return a_3 && HasHeteroJoinCheck == obj.HeteroJoinFlag && NeedFieldOwnMeas == obj.OwnMeasFlag;
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
        }
      }
      public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        StTokenPlan a = this;
        StTokenPlan a_1 = obj as StTokenPlan;
        // A null argument, or one that is not a StTokenPlan, returns false before any field is
        // compared.
        return a_1 != null && a.Equals(a_1, comp);
      }
      /// <summary>
      /// Follows the same field order as the comparer overload, but the list, map and set use F#
      /// equivalence-relation equality, under which a NaN inside them equals itself.
      /// </summary>
      public bool Equals(StTokenPlan obj) {
        if (this == null) {
          return obj == null;
        }
        else {
          if (obj == null) {
            return false;
          }
          else {
            // Env's own Equals decides this first step.
            bool a = GuardEnvironmentStore.Equals(obj.GuardEnvironmentStore);
            if (a) {
              bool a_1 =
                global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.
                  GenericEqualityERIntrinsic<
                    FSharpList<Tuple<string, ScalarKind, ScalarValue>>
                  >(FieldEntries, obj.FieldEntries);
              if (a_1) {
                bool a_2 =
                  global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.
                    GenericEqualityERIntrinsic<
                      FSharpMap<
                        string, FSharpList<Tuple<string, ScalarExpression>>
                      >
                    >(ProgramTable, obj.ProgramTable);
                if (a_2) {
                  bool a_3 =
                    global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.
                      GenericEqualityERIntrinsic<
                        FSharpSet<string>
                      >(JoinFieldSet, obj.JoinFieldSet);
                  // Both flags must match exactly. Plans that differ only in a flag are not equal.
                  return a_3 && HeteroJoinFlag == obj.HeteroJoinFlag && OwnMeasFlag == obj.OwnMeasFlag;
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
        }
      }
      /// <summary>
      /// Any argument that is not a StTokenPlan, including null, gives false. Otherwise the typed
      /// Equals decides.
      /// </summary>
      public sealed override bool Equals(object obj) {
        StTokenPlan a = obj as StTokenPlan;
        return a != null && Equals(a);
      }
    }

    /// <summary>
    /// Pass-through wrapper produced by StringApplyFuncCurriedThird.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncThird : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringApplyFuncThird(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried form that fixes the first string and returns a StringApplyFuncThird for the second.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncCurriedThird : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      [DebuggerNonUserCode]
      internal StringApplyFuncCurriedThird(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Outer = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> a = Outer.Invoke(arg10);
        return new CodegenEngine.StringApplyFuncThird(a);
      }
    }

    /// <summary>
    /// Pass-through wrapper produced by StringApplyFuncCurriedFourth.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncFourth : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringApplyFuncFourth(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried form that fixes the first string and returns a StringApplyFuncFourth for the second.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncCurriedFourth : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      [DebuggerNonUserCode]
      internal StringApplyFuncCurriedFourth(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Outer = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> a = Outer.Invoke(arg10);
        return new CodegenEngine.StringApplyFuncFourth(a);
      }
    }

    /// <summary>
    /// Pass-through wrapper produced by StringApplyFuncCurriedFifth.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncFifth : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringApplyFuncFifth(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried form that fixes the first string and returns a StringApplyFuncFifth for the second.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncCurriedFifth : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      [DebuggerNonUserCode]
      internal StringApplyFuncCurriedFifth(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Outer = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> a = Outer.Invoke(arg10);
        return new CodegenEngine.StringApplyFuncFifth(a);
      }
    }

    /// <summary>
    /// Pass-through wrapper that holds one string-to-string function.
    /// </summary>
    [System.Serializable]
    internal sealed class StringApplyFuncSixth : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringApplyFuncSixth(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        // Returns exactly what Inner produces, with no added formatting.
        return Inner.Invoke(arg20);
      }
    }
  }
}
