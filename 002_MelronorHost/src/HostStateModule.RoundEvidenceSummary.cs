/*
 * Holds the immutable round-evidence summary record, along with small function objects that filter
 * works and APIs for it. RoundEvidenceSummary is an F# record type whose nineteen values are set
 * once by its constructor and read back through read-only properties. Its ordering, equality and
 * hashing check a few leading counters inline and then defer to helper methods on HostStateModule.
 * WorkApiNames maps a work to the foreign systems its call bindings target, and WorkMatchPredicate
 * tests a work against a system, flow and uid. SystemUnresolvedApis, through UnresolvedApiChooser
 * and ApiTargetResolver, lists the API names of an active system that ResolveSingleWorkId cannot
 * resolve. NodePredicate and SystemNameCheck are stateless tests on single values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Host;

using IrApiRound = Melronor.Ir.IrApiRound;
using IrCallSpec = Melronor.Ir.IrCallSpec;
using IrWork = Melronor.Ir.IrWork;
using ControlProjectIr = Melronor.Ir.ControlProjectIr;
using SdfDocument = Melronor.Core.SdfDocument;
using SystemDecl = Melronor.Core.SystemDecl;
using WorkDecl = Melronor.Core.WorkDecl;
using FlowDecl = Melronor.Core.FlowDecl;
using ApiDecl = Melronor.Core.ApiDecl;

public static partial class HostStateModule
{
    /// <summary>
    /// Immutable record: every value lives in an internal backing field written only by the
    /// constructor, and each has a matching getter-only property.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class RoundEvidenceSummary : IEquatable<RoundEvidenceSummary>, IComparable<RoundEvidenceSummary>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are hidden from the debugger so that only the properties show up when
        /// inspecting a summary.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int roundsCompletedValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int commandRoundsCompletedValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int defaultRoundsValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, int, int>> defaultApiShortfallsValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> unreachedWorksValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<IrApiRound, int, int, bool, bool>> rowsValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpSet<string> productBoundApisValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpSet<Tuple<string, string>> productBoundApiKeysValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, int> executionStartsValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, int> normalCompletionsValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool anyWorkCompletedValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int productRoundsCompletedValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int commandRoundsInFlightValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int selfRestartedRoundsValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string, int, int>> overlappedRoundsValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool noApiValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> unresolvableApisValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string, string, string, FSharpList<string>>> conflictingProductApisValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool evidenceValue;
        /// <summary>
        /// The Field index on each property (0 to 18) gives the record's field order. F# reflection
        /// and the %A printer in ToString read fields in that order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal int RoundsCompleted
        {
            [DebuggerNonUserCode]
            get
            {
                return roundsCompletedValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal int CommandRoundsCompleted
        {
            [DebuggerNonUserCode]
            get
            {
                return commandRoundsCompletedValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal int DefaultRounds
        {
            [DebuggerNonUserCode]
            get
            {
                return defaultRoundsValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal FSharpList<Tuple<string, int, int>> DefaultApiShortfalls
        {
            [DebuggerNonUserCode]
            get
            {
                return defaultApiShortfallsValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal FSharpList<string> UnreachedWorks
        {
            [DebuggerNonUserCode]
            get
            {
                return unreachedWorksValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal FSharpList<Tuple<IrApiRound, int, int, bool, bool>> Rows
        {
            [DebuggerNonUserCode]
            get
            {
                return rowsValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        internal FSharpSet<string> ProductBoundApis
        {
            [DebuggerNonUserCode]
            get
            {
                return productBoundApisValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        internal FSharpSet<Tuple<string, string>> ProductBoundApiKeys
        {
            [DebuggerNonUserCode]
            get
            {
                return productBoundApiKeysValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        internal FSharpMap<string, int> ExecutionStarts
        {
            [DebuggerNonUserCode]
            get
            {
                return executionStartsValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        internal FSharpMap<string, int> NormalCompletions
        {
            [DebuggerNonUserCode]
            get
            {
                return normalCompletionsValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        internal bool AnyWorkCompleted
        {
            [DebuggerNonUserCode]
            get
            {
                return anyWorkCompletedValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        internal int ProductRoundsCompleted
        {
            [DebuggerNonUserCode]
            get
            {
                return productRoundsCompletedValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        internal int CommandRoundsInFlight
        {
            [DebuggerNonUserCode]
            get
            {
                return commandRoundsInFlightValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        internal int SelfRestartedRounds
        {
            [DebuggerNonUserCode]
            get
            {
                return selfRestartedRoundsValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        internal FSharpList<Tuple<string, string, int, int>> OverlappedRounds
        {
            [DebuggerNonUserCode]
            get
            {
                return overlappedRoundsValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        internal bool NoApi
        {
            [DebuggerNonUserCode]
            get
            {
                return noApiValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        internal FSharpList<string> UnresolvableApis
        {
            [DebuggerNonUserCode]
            get
            {
                return unresolvableApisValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        internal FSharpList<Tuple<string, string, string, string, FSharpList<string>>> ConflictingProductApis
        {
            [DebuggerNonUserCode]
            get
            {
                return conflictingProductApisValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 18)]
        internal bool Evidence
        {
            [DebuggerNonUserCode]
            get
            {
                return evidenceValue;
            }
        }

        /// <summary>
        /// Stores each argument as given, with no checks, so null lists, sets or maps pass through
        /// unchanged. The list, set and map arguments are immutable F# collections, so a built
        /// summary never changes afterwards.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RoundEvidenceSummary))]
        internal RoundEvidenceSummary(int roundsCompleted, int commandRoundsCompleted, int defaultRounds, FSharpList<Tuple<string, int, int>> defaultApiShortfalls, FSharpList<string> unreachedWorks, FSharpList<Tuple<IrApiRound, int, int, bool, bool>> rows, FSharpSet<string> productBoundApis, FSharpSet<Tuple<string, string>> productBoundApiKeys, FSharpMap<string, int> executionStarts, FSharpMap<string, int> normalCompletions, bool anyWorkCompleted, int productRoundsCompleted, int commandRoundsInFlight, int selfRestartedRounds, FSharpList<Tuple<string, string, int, int>> overlappedRounds, bool noApi, FSharpList<string> unresolvableApis, FSharpList<Tuple<string, string, string, string, FSharpList<string>>> conflictingProductApis, bool evidence)
        {
            this.roundsCompletedValue = roundsCompleted;
            this.commandRoundsCompletedValue = commandRoundsCompleted;
            this.defaultRoundsValue = defaultRounds;
            this.defaultApiShortfallsValue = defaultApiShortfalls;
            this.unreachedWorksValue = unreachedWorks;
            this.rowsValue = rows;
            this.productBoundApisValue = productBoundApis;
            this.productBoundApiKeysValue = productBoundApiKeys;
            this.executionStartsValue = executionStarts;
            this.normalCompletionsValue = normalCompletions;
            this.anyWorkCompletedValue = anyWorkCompleted;
            this.productRoundsCompletedValue = productRoundsCompleted;
            this.commandRoundsInFlightValue = commandRoundsInFlight;
            this.selfRestartedRoundsValue = selfRestartedRounds;
            this.overlappedRoundsValue = overlappedRounds;
            this.noApiValue = noApi;
            this.unresolvableApisValue = unresolvableApis;
            this.conflictingProductApisValue = conflictingProductApis;
            this.evidenceValue = evidence;
        }

        public override string ToString()
        {
            // The "%+A" format prints the record with F# structured formatting, including field
            // names and the contents of nested lists, sets and maps.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RoundEvidenceSummary, string>>(new PrintfFormat<FSharpFunc<RoundEvidenceSummary, string>, Unit, string, string, RoundEvidenceSummary>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders summaries by roundsCompleted, then commandRoundsCompleted, then defaultRounds.
        /// The first difference decides the result; on a full tie it defers to
        /// CompareRoundEvidenceTail.
        /// </summary>
        public int CompareTo(RoundEvidenceSummary obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = 0;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = roundsCompletedValue;
                    int num3 = obj.roundsCompletedValue;
                    // Yields -1, 0 or 1 without subtracting, so extreme ints cannot overflow. For
                    // 3 against 5, this gives 0 - 1 = -1 and returns at once.
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    num3 = commandRoundsCompletedValue;
                    int num4 = obj.commandRoundsCompletedValue;
                    num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    num4 = defaultRoundsValue;
                    int num5 = obj.defaultRoundsValue;
                    num3 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    // Reached only when all three leading counters are equal.
                    return HostStateModule.CompareRoundEvidenceTail((RoundEvidenceSummary)this, obj, null);
                }
                // A non-null summary sorts after a null one. Two nulls compare as 0 below.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Casts without a type check, so passing an object of another type throws
        /// InvalidCastException. A null argument becomes a null summary and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((RoundEvidenceSummary)obj);
        }

        /// <summary>
        /// Structural comparison using the caller's comparer. Only the two leading counters are
        /// compared inline here before handing off to CompareRoundEvidenceTailWith with comp.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // Also a direct cast: a non-summary argument throws rather than returning a result.
            RoundEvidenceSummary roundEvidenceSummary = (RoundEvidenceSummary)obj;
            if (this != null)
            {
                if ((RoundEvidenceSummary)obj != null)
                {
                    int num = 0;
                    int num2 = roundsCompletedValue;
                    int num3 = roundEvidenceSummary.roundsCompletedValue;
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num3 = commandRoundsCompletedValue;
                    int num4 = roundEvidenceSummary.commandRoundsCompletedValue;
                    num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // Runs only after roundsCompleted and commandRoundsCompleted tie.
                    return HostStateModule.CompareRoundEvidenceTailWith(comp, (RoundEvidenceSummary)this, roundEvidenceSummary, null);
                }
                return 1;
            }
            if ((RoundEvidenceSummary)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hash value comes entirely from ComputeRoundEvidenceHash with the given comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return HostStateModule.ComputeRoundEvidenceHash(comp, (RoundEvidenceSummary)this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Parameterless hashing uses F# generic equality semantics by passing
            // GenericEqualityComparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the three leading counters for exact equality first, so a mismatch in any of them
        /// returns false without calling the helper.
        /// </summary>
        internal bool Equals(RoundEvidenceSummary obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (roundsCompletedValue == obj.roundsCompletedValue)
                    {
                        if (commandRoundsCompletedValue == obj.commandRoundsCompletedValue)
                        {
                            if (defaultRoundsValue == obj.defaultRoundsValue)
                            {
                                // Only reached when roundsCompleted, commandRoundsCompleted and
                                // defaultRounds all match.
                                return HostStateModule.EqualsRoundEvidenceTailWith((RoundEvidenceSummary)this, obj, comp, null);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// The 'as' cast turns null or any other type into false instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            RoundEvidenceSummary roundEvidenceSummary = this;
            RoundEvidenceSummary roundEvidenceSummary2 = obj as RoundEvidenceSummary;
            if (roundEvidenceSummary2 != null)
            {
                return roundEvidenceSummary.Equals(roundEvidenceSummary2, comp);
            }
            return false;
        }

        /// <summary>
        /// Typed equality without a comparer hands the whole check to EqualsRoundEvidenceTail
        /// whenever both sides are non-null. A null argument gives false.
        /// </summary>
        public bool Equals(RoundEvidenceSummary obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return HostStateModule.EqualsRoundEvidenceTail((RoundEvidenceSummary)this, obj, null);
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Like the comparer overload, a null or non-summary argument gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            RoundEvidenceSummary roundEvidenceSummary = obj as RoundEvidenceSummary;
            if (roundEvidenceSummary != null)
            {
                return Equals(roundEvidenceSummary);
            }
            return false;
        }
    }

    /// <summary>
    /// Function object that keeps a call binding only when it points away from the work it was
    /// built with. The captured work stays fixed for the closure's lifetime.
    /// </summary>
    [Serializable]
    internal sealed class ForeignTargetSystemChooser : FSharpFunc<IrCallSpec, FSharpOption<string>>
    {
        public IrWork Work5;
        [DebuggerNonUserCode]
        internal ForeignTargetSystemChooser(IrWork w)
        {
            this.Work5 = w;
        }

        /// <summary>
        /// Compares the binding's TargetSystemName with the captured work's SystemName using
        /// ordinal string equality.
        /// </summary>
        public override FSharpOption<string> Invoke(IrCallSpec cb)
        {
            if (!string.Equals(cb.TargetSystemName, Work5.SystemName))
            {
                return FSharpOption<string>.Some(cb.TargetSystemName);
            }
            // A null FSharpOption is F# None, so ListModule.Choose drops bindings that target the
            // work's own system.
            return null;
        }
    }

    /// <summary>
    /// Stateless function value that maps a work to the target system names of its outward call
    /// bindings.
    /// </summary>
    [Serializable]
    internal sealed class WorkApiNames : FSharpFunc<IrWork, FSharpList<string>>
    {
        [DebuggerNonUserCode]
        internal WorkApiNames()
        {
        }

        public override FSharpList<string> Invoke(IrWork w)
        {
            // Builds a new chooser per work so each call compares against that work's system.
            // Order is kept and duplicates are not removed: a work on system "A" with bindings to
            // "B", "A", "B" yields ["B"; "B"].
            return ListModule.Choose((FSharpFunc<IrCallSpec, FSharpOption<string>>)new ForeignTargetSystemChooser(w), w.CallBindings);
        }

        /// <summary>
        /// One shared instance is enough because the function carries no state.
        /// </summary>
        internal static readonly WorkApiNames Instance = new WorkApiNames();
    }

    /// <summary>
    /// Stateless predicate that is true only when its argument equals one fixed message text
    /// exactly.
    /// </summary>
    [Serializable]
    internal sealed class SystemNameCheck : FSharpFunc<string, bool>
    {
        [DebuggerNonUserCode]
        internal SystemNameCheck()
        {
        }

        public override bool Invoke(string y)
        {
            // Ordinal comparison, so case or spacing differences give false. A null argument gives
            // false as well.
            return string.Equals("Indexed Call binding is static-only; instance execution ownership/arbitration is not accepted", y);
        }

        internal static readonly SystemNameCheck Instance = new SystemNameCheck();
    }

    /// <summary>
    /// Predicate over works built from one target work, system and optional flow. It matches a work
    /// only when all three agree.
    /// </summary>
    [Serializable]
    internal sealed class WorkMatchPredicate : FSharpFunc<IrWork, bool>
    {
        public WorkDecl targetWork;
        public SystemDecl targetSystem;
        public FSharpOption<FlowDecl> targetFlow;
        [DebuggerNonUserCode]
        internal WorkMatchPredicate(WorkDecl targetWork, SystemDecl targetSystem, FSharpOption<FlowDecl> targetFlow)
        {
            this.targetWork = targetWork;
            this.targetSystem = targetSystem;
            this.targetFlow = targetFlow;
        }

        /// <summary>
        /// Checks system name, then flow name, then uid, and stops at the first mismatch.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.SystemName, targetSystem.Name))
            {
                string text = w.FlowName;
                FSharpOption<string> fSharpOption;
                if ((object)targetFlow != null)
                {
                    FSharpOption<FlowDecl> fSharpOption2 = targetFlow;
                    FlowDecl flowDecl = fSharpOption2.Value;
                    // With a flow given, the work's FlowName must equal that flow's Name.
                    fSharpOption = FSharpOption<string>.Some(flowDecl.Name);
                }
                else
                {
                    fSharpOption = null;
                }
                FSharpOption<string> fSharpOption3 = fSharpOption;
                string text2;
                if ((object)fSharpOption3 != null)
                {
                    text2 = fSharpOption3.Value;
                }
                else
                {
                    // With no flow, the expected flow name is "root". For example, a target with
                    // no flow matches a work whose FlowName is "root" and whose system and uid
                    // match.
                    text2 = "root";
                }
                if (string.Equals(text, text2))
                {
                    // Uid equality is the final test, so two works in the same system and flow
                    // still differ by uid.
                    return string.Equals(w.Uid, targetWork.Uid);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Two-argument function value that binds sdf, ir and activeSet so callers only pass an owner
    /// name and a reference. As an optimized closure it can be applied to both arguments in one
    /// call or curried one at a time.
    /// </summary>
    [Serializable]
    internal sealed class ApiTargetResolver : OptimizedClosures.FSharpFunc<string, string, FSharpOption<string>>
    {
        public SdfDocument sdf;
        public ControlProjectIr ir;
        public FSharpSet<string> activeSet;
        [DebuggerNonUserCode]
        internal ApiTargetResolver(SdfDocument sdf, ControlProjectIr ir, FSharpSet<string> activeSet)
        {
            this.sdf = sdf;
            this.ir = ir;
            this.activeSet = activeSet;
        }

        /// <summary>
        /// The result is whatever ResolveSingleWorkId returns for this owner and reference. None
        /// means the reference did not resolve.
        /// </summary>
        public override FSharpOption<string> Invoke(string ownerName, string reference)
        {
            return HostStateModule.ResolveSingleWorkId(sdf, ir, activeSet, ownerName, reference);
        }
    }

    /// <summary>
    /// Chooser over one system's APIs that returns the API's name when it cannot be resolved and
    /// None when it can. Reset APIs are never reported.
    /// </summary>
    [Serializable]
    internal sealed class UnresolvedApiChooser : FSharpFunc<ApiDecl, FSharpOption<string>>
    {
        public SdfDocument sdf;
        public ControlProjectIr ir;
        public FSharpSet<string> activeSet;
        public FSharpFunc<string, FSharpFunc<string, FSharpOption<string>>> resolveWork;
        public SystemDecl s;
        [DebuggerNonUserCode]
        internal UnresolvedApiChooser(SdfDocument sdf, ControlProjectIr ir, FSharpSet<string> activeSet, FSharpFunc<string, FSharpFunc<string, FSharpOption<string>>> resolveWork, SystemDecl s)
        {
            this.sdf = sdf;
            this.ir = ir;
            this.activeSet = activeSet;
            this.resolveWork = resolveWork;
            this.s = s;
        }

        public override FSharpOption<string> Invoke(ApiDecl api)
        {
            // Reset APIs are skipped entirely: returning None keeps them out of the unresolved
            // list.
            if (api.IsReset)
            {
                return null;
            }
            // The reference to resolve is the CommandRef, falling back to ShortcutRef only when
            // CommandRef is None.
            FSharpOption<string> fSharpOption = api.CommandRef;
            FSharpOption<string> shortcutRef = api.ShortcutRef;
            FSharpOption<string> fSharpOption2;
            if ((object)fSharpOption != null)
            {
                fSharpOption2 = fSharpOption;
            }
            else
            {
                FSharpOption<string> fSharpOption3 = shortcutRef;
                fSharpOption2 = fSharpOption3;
            }
            FSharpOption<string> fSharpOption4 = fSharpOption2;
            // Partially applies the resolver to this system's name, so every reference is looked
            // up with the system as owner.
            FSharpFunc<string, FSharpOption<string>> fSharpFunc = resolveWork.Invoke(s.Name);
            FSharpOption<string> fSharpOption5;
            if ((object)fSharpOption4 != null)
            {
                fSharpOption = fSharpOption4;
                fSharpOption5 = fSharpFunc.Invoke(fSharpOption.Value);
            }
            else
            {
                // An API with neither a command nor a shortcut reference stays unresolved and is
                // reported below.
                fSharpOption5 = null;
            }
            FSharpOption<string> fSharpOption6 = fSharpOption5;
            FSharpOption<string> statusExprOpt = api.StatusExprOpt;
            FSharpOption<string> fSharpOption8;
            if ((object)fSharpOption6 != null)
            {
                fSharpOption = fSharpOption6;
                // With no status expression, the resolved command or shortcut work id is the
                // result.
                if ((object)statusExprOpt == null)
                {
                    string text;
                    if ((object)fSharpOption != null)
                    {
                        text = fSharpOption.Value;
                    }
                    else
                    {
                        text = null;
                    }
                    // The null branch inside cannot be taken here because fSharpOption was just
                    // checked as non-null.
                    fSharpOption8 = FSharpOption<string>.Some(text);
                }
                else
                {
                    string text2;
                    if ((object)statusExprOpt != null)
                    {
                        text2 = statusExprOpt.Value;
                    }
                    else
                    {
                        text2 = null;
                    }
                    // With a status expression, the command reference only acts as a gate: the
                    // final result depends on resolving the status text against the same system. A
                    // command that resolves with a status that does not still reports the API.
                    fSharpOption8 = HostStateModule.ResolveSingleWorkId(sdf, ir, activeSet, s.Name, text2);
                }
            }
            else
            {
                fSharpOption8 = null;
            }
            // A null option is None, meaning some step failed to resolve, so the API name is
            // returned as unresolved.
            if (fSharpOption8 == null)
            {
                return FSharpOption<string>.Some(api.Name);
            }
            return null;
        }
    }

    /// <summary>
    /// Lists unresolved API names for one system, but only for systems that are active and not
    /// exempted by the dimension check below.
    /// </summary>
    [Serializable]
    internal sealed class SystemUnresolvedApis : FSharpFunc<SystemDecl, FSharpList<string>>
    {
        public SdfDocument sdf;
        public ControlProjectIr ir;
        public FSharpSet<string> activeSet;
        public FSharpSet<string> calledSysSet;
        public FSharpFunc<string, FSharpFunc<string, FSharpOption<string>>> resolveWork;
        [DebuggerNonUserCode]
        internal SystemUnresolvedApis(SdfDocument sdf, ControlProjectIr ir, FSharpSet<string> activeSet, FSharpSet<string> calledSysSet, FSharpFunc<string, FSharpFunc<string, FSharpOption<string>>> resolveWork)
        {
            this.sdf = sdf;
            this.ir = ir;
            this.activeSet = activeSet;
            this.calledSysSet = calledSysSet;
            this.resolveWork = resolveWork;
        }

        public override FSharpList<string> Invoke(SystemDecl s)
        {
            // Systems outside activeSet report nothing, however many APIs they declare.
            if (!activeSet.Contains(s.Name))
            {
                return FSharpList<string>.Empty;
            }
            // TailOrNull is non-null exactly when Dimensions is non-empty. So a system with any
            // dimension that also appears in calledSysSet reports nothing.
            if (s.Dimensions.TailOrNull != null && calledSysSet.Contains(s.Name))
            {
                return FSharpList<string>.Empty;
            }
            // Runs the chooser over the system's APIs in declaration order, keeping the names that
            // fail to resolve.
            return ListModule.Choose((FSharpFunc<ApiDecl, FSharpOption<string>>)new UnresolvedApiChooser(sdf, ir, activeSet, resolveWork, s), s.Apis);
        }
    }

    [Serializable]
    internal sealed partial class NodePredicate : FSharpFunc<JsonNode, bool>
    {
        [DebuggerNonUserCode]
        internal NodePredicate()
        {
        }

        /// <summary>
        /// True for a non-null node and false for null, so it can filter nulls out of a sequence of
        /// JSON nodes.
        /// </summary>
        public override bool Invoke(JsonNode r)
        {
            return !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<JsonNode>(r, (JsonNode)null);
        }
    }
}
