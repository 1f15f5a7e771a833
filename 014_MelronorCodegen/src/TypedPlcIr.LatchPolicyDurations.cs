/*
 * These F# function objects filter, classify and project call-site records for one work's latch,
 * pulse and duration logic. Each record is an eight-field tuple: call work, call spec, two further
 * works and four strings. The policy-aware closures call ResolveCallSitePolicy(Project, callWork,
 * callSpec, Work) and turn the call id into a BOOL bound reference through the shared
 * callPolOwnSym dictionary. The pulse and normal selectors yield (symbol, duration) pairs, which
 * the static mapper singletons split into references and durations. ClearableConditions builds
 * per-id clear terms against one shared clearableNow expression. A record whose call id has no
 * entry in a captured dictionary makes the indexer throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    internal sealed partial class CallIdMismatchFilter : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, bool>
    {
        [DebuggerNonUserCode]
        internal CallIdMismatchFilter(IrCallSpec callSpec)
        {
            // Stores the call spec that every record is compared with. The field is declared in
            // the other part of this partial class.
            this.CallSpec10 = callSpec;
        }

        /// <summary>
        /// Used as a predicate: true keeps a record, so only records for calls other than the
        /// captured one pass.
        /// </summary>
        public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item2;
            // Static string.Equals compares ordinally and treats two null ids as equal. A record
            // whose CallId is "c1", checked against a captured "c1", gives false and is dropped.
            return !string.Equals(callSpec.CallId, CallSpec10.CallId);
        }
    }

    [Serializable]
    internal sealed class PartialStringMapper : FSharpFunc<string, string>
    {
        /// <summary>
        /// The wrapped function that Invoke forwards every argument to, unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal PartialStringMapper(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            // Pure forwarding: the result is exactly the inner function's result for the same
            // string.
            return InnerFunc.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class StringPairMapper2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [DebuggerNonUserCode]
        internal StringPairMapper2(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            // Each first-argument application produces a fresh inner function. It is wrapped so
            // the second application also goes through an FSharpFunc subclass of this file.
            FSharpFunc<string, string> inner = OuterFunc.Invoke(value);
            return new PartialStringMapper(inner);
        }
    }

    [Serializable]
    internal sealed class LatchPolicyCondition : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, FSharpOption<ScalarExpression>>
    {
        /// <summary>
        /// The project, call work, call spec and captured Work are the inputs ResolveCallSitePolicy
        /// uses to decide this call's policy.
        /// </summary>
        public ControlProjectIr Project;

        /// <summary>
        /// Maps a call id to the name of the BOOL symbol that holds that call's policy output.
        /// Every record passed in must have its CallId present here.
        /// </summary>
        public Dictionary<string, string> callPolOwnSym;

        /// <summary>
        /// The work whose latch conditions are being collected. It is passed as the fourth argument
        /// to ResolveCallSitePolicy.
        /// </summary>
        public IrWork Work;

        [DebuggerNonUserCode]
        internal LatchPolicyCondition(ControlProjectIr project, Dictionary<string, string> callPolOwnSym, IrWork work)
        {
            this.Project = project;
            this.callPolOwnSym = callPolOwnSym;
            this.Work = work;
        }

        /// <summary>
        /// Works as a choose function: Some for latched calls, and None (null) for any other
        /// policy, so those records are skipped.
        /// </summary>
        public override FSharpOption<ScalarExpression> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
            IrWork callWork = tupledArg.Item1;
            IrCallSpec callSpec = tupledArg.Item2;
            ActionPolicy actionPolicy = ResolveCallSitePolicy(Project, callWork, callSpec, Work);
            if (actionPolicy is ActionPolicy.ActionLatch)
            {
                // The indexer throws if callPolOwnSym has no entry for this CallId. The lookup is
                // only reached for latch-policy calls.
                return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(callPolOwnSym[callSpec.CallId], ScalarKind.BooleanKind, "BOOL"));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class ClearableConditions : FSharpFunc<string, FSharpList<ScalarExpression>>
    {
        /// <summary>
        /// Each of the three dictionaries maps a pid to a BOOL symbol name. wGoing and wStartedAcc
        /// must contain every pid passed to Invoke.
        /// </summary>
        public Dictionary<string, string> wGoing;

        public Dictionary<string, string> wStartedAcc;

        /// <summary>
        /// Optional per pid: a pid without an entry here contributes no jog term.
        /// </summary>
        public Dictionary<string, string> wJogGrant;

        /// <summary>
        /// A shared condition ANDed into every term, so no term can hold unless clearableNow holds.
        /// </summary>
        public ScalarExpression clearableNow;

        [DebuggerNonUserCode]
        internal ClearableConditions(Dictionary<string, string> wGoing, Dictionary<string, string> wStartedAcc, Dictionary<string, string> wJogGrant, ScalarExpression clearableNow)
        {
            this.wGoing = wGoing;
            this.wStartedAcc = wStartedAcc;
            this.wJogGrant = wJogGrant;
            this.clearableNow = clearableNow;
        }

        /// <summary>
        /// Returns two or three terms in a fixed order: going, started-acc, then jog grant if
        /// present. For pid "p1" with entries in all three maps the list is [going∧now;
        /// started∧now; jog∧now]; without a jog entry it is the first two.
        /// </summary>
        public override FSharpList<ScalarExpression> Invoke(string pid)
        {
            ListCollector<ScalarExpression> listCollector = default(ListCollector<ScalarExpression>);
            // ListCollector is a mutable struct. Add and Close must act on this one local copy, or
            // the items are lost.
            ListCollector<ScalarExpression> listCollector2 = listCollector;
            // The wGoing indexer throws for an unknown pid, before any term is added.
            listCollector2.Add(sAnd(ScalarExpression.NewScalarBoundReference(wGoing[pid], ScalarKind.BooleanKind, "BOOL"), clearableNow));
            listCollector2.Add(sAnd(ScalarExpression.NewScalarBoundReference(wStartedAcc[pid], ScalarKind.BooleanKind, "BOOL"), clearableNow));
            string value = null;
            // TryGetValue leaves the optional jog grant out quietly instead of throwing when the
            // pid has no entry.
            if (wJogGrant.TryGetValue(pid, out value))
            {
                listCollector2.Add(sAnd(ScalarExpression.NewScalarBoundReference(value, ScalarKind.BooleanKind, "BOOL"), clearableNow));
            }
            return listCollector2.Close();
        }
    }

    [Serializable]
    internal sealed class MutexPartnerLookup6 : FSharpFunc<IrMutex, FSharpList<string>>
    {
        /// <summary>
        /// The work whose mutex partners are looked up.
        /// </summary>
        public IrWork Work;

        [DebuggerNonUserCode]
        internal MutexPartnerLookup6(IrWork work)
        {
            this.Work = work;
        }

        /// <summary>
        /// Returns the opposite side of a mutex pair that names Work, else an empty list, so the
        /// result can be flattened with collect. For mutex (A, B) and Work B it gives [A]; for (C,
        /// D) it gives [].
        /// </summary>
        public override FSharpList<string> Invoke(IrMutex mutex)
        {
            // Left is checked first, so a mutex whose two sides both equal Work.Id yields [Right],
            // which is Work itself.
            if (string.Equals(mutex.Left, Work.Id))
            {
                return FSharpList<string>.Cons(mutex.Right, FSharpList<string>.Empty);
            }
            if (string.Equals(mutex.Right, Work.Id))
            {
                return FSharpList<string>.Cons(mutex.Left, FSharpList<string>.Empty);
            }
            return FSharpList<string>.Empty;
        }
    }

    [Serializable]
    internal sealed class NotExpressionMapper : FSharpFunc<ScalarExpression, ScalarExpression>
    {
        /// <summary>
        /// A stateless shared instance, so callers reuse one object instead of allocating a
        /// negation mapper at each use.
        /// </summary>
        internal static readonly NotExpressionMapper NotOp = new NotExpressionMapper();

        [DebuggerNonUserCode]
        internal NotExpressionMapper()
        {
        }

        public override ScalarExpression Invoke(ScalarExpression expression)
        {
            // Delegates to sNot, for use where a whole list of expressions must be negated element
            // by element.
            return sNot(expression);
        }
    }

    [Serializable]
    internal sealed class CallPolicyReference : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, ScalarExpression>
    {
        public Dictionary<string, string> callPolOwnSym;

        [DebuggerNonUserCode]
        internal CallPolicyReference(Dictionary<string, string> callPolOwnSym)
        {
            this.callPolOwnSym = callPolOwnSym;
        }

        /// <summary>
        /// Unlike the policy-aware closures, this maps every record to its policy symbol reference
        /// without checking the policy. It still throws if the CallId has no entry.
        /// </summary>
        public override ScalarExpression Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item2;
            return ScalarExpression.NewScalarBoundReference(callPolOwnSym[callSpec.CallId], ScalarKind.BooleanKind, "BOOL");
        }
    }

    [Serializable]
    internal sealed class ActionActiveCondition : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, FSharpOption<ScalarExpression>>
    {
        public ControlProjectIr Project;

        public Dictionary<string, string> callPolOwnSym;

        public IrWork Work;

        [DebuggerNonUserCode]
        internal ActionActiveCondition(ControlProjectIr project, Dictionary<string, string> callPolOwnSym, IrWork work)
        {
            this.Project = project;
            this.callPolOwnSym = callPolOwnSym;
            this.Work = work;
        }

        /// <summary>
        /// Picks calls whose output is a plain level signal with no timer. Normal with no duration
        /// or a non-positive one gives Some, as does Pulse with durationMs ≤ 0. Normal with Some
        /// 500 gives None, Pulse 200 gives None, and Latch gives None. For any record, at most one
        /// of this, PulseDurationSelector and NormalDurationSelector returns Some.
        /// </summary>
        public override FSharpOption<ScalarExpression> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
            IrWork callWork = tupledArg.Item1;
            IrCallSpec callSpec = tupledArg.Item2;
            ActionPolicy actionPolicy = ResolveCallSitePolicy(Project, callWork, callSpec, Work);
            if (actionPolicy is ActionPolicy.ActionNormal actionNormal)
            {
                FSharpOption<int> durationMsOpt = actionNormal.durationMsOpt;
                // A positive timed Normal call is left to NormalDurationSelector, so returning
                // None here keeps it out of the untimed set.
                if (durationMsOpt != null && durationMsOpt.Value > 0)
                {
                    return null;
                }
                return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(callPolOwnSym[callSpec.CallId], ScalarKind.BooleanKind, "BOOL"));
            }
            // A pulse with zero or negative width is treated like an untimed level. Only positive
            // pulse widths go to PulseDurationSelector.
            if (actionPolicy is ActionPolicy.ActionPulse actionPulse && actionPulse.durationMs <= 0)
            {
                return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(callPolOwnSym[callSpec.CallId], ScalarKind.BooleanKind, "BOOL"));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class PulseDurationSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, FSharpOption<Tuple<string, int>>>
    {
        public ControlProjectIr Project;

        public Dictionary<string, string> callPolOwnSym;

        public IrWork Work;

        [DebuggerNonUserCode]
        internal PulseDurationSelector(ControlProjectIr project, Dictionary<string, string> callPolOwnSym, IrWork work)
        {
            this.Project = project;
            this.callPolOwnSym = callPolOwnSym;
            this.Work = work;
        }

        /// <summary>
        /// Yields (ownSymbol, durationMs) only for pulse calls with durationMs &gt; 0. For example,
        /// Pulse 250 on call "c2" gives Some(callPolOwnSym["c2"], 250); Pulse 0 and all other
        /// policies give None.
        /// </summary>
        public override FSharpOption<Tuple<string, int>> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
            IrWork callWork = tupledArg.Item1;
            IrCallSpec callSpec = tupledArg.Item2;
            ActionPolicy actionPolicy = ResolveCallSitePolicy(Project, callWork, callSpec, Work);
            if (actionPolicy is ActionPolicy.ActionPulse)
            {
                ActionPolicy.ActionPulse actionPulse = (ActionPolicy.ActionPulse)actionPolicy;
                // This positive-width test is the complement of the durationMs ≤ 0 test in
                // ActionActiveCondition, so each pulse call is counted in exactly one of the two.
                if (actionPulse.durationMs > 0)
                {
                    int durationMs = actionPulse.durationMs;
                    return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(callPolOwnSym[callSpec.CallId], durationMs));
                }
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class OwnSymbolReferenceMapper : FSharpFunc<Tuple<string, int>, ScalarExpression>
    {
        /// <summary>
        /// A shared stateless projection from a (symbol, duration) pair to the symbol's BOOL
        /// reference. The duration is ignored.
        /// </summary>
        internal static readonly OwnSymbolReferenceMapper OwnSymbolRefOp = new OwnSymbolReferenceMapper();

        [DebuggerNonUserCode]
        internal OwnSymbolReferenceMapper()
        {
        }

        /// <summary>
        /// Only Item1 is used. Pairs from PulseDurationSelector or NormalDurationSelector become
        /// plain references.
        /// </summary>
        public override ScalarExpression Invoke(Tuple<string, int> entry)
        {
            return ScalarExpression.NewScalarBoundReference(entry.Item1, ScalarKind.BooleanKind, "BOOL");
        }
    }

    [Serializable]
    internal sealed class DurationSelector : FSharpFunc<Tuple<string, int>, int>
    {
        /// <summary>
        /// A shared stateless projection that extracts the duration in milliseconds from a (symbol,
        /// duration) pair.
        /// </summary>
        internal static readonly DurationSelector DurationOp = new DurationSelector();

        [DebuggerNonUserCode]
        internal DurationSelector()
        {
        }

        /// <summary>
        /// Returns Item2 unchanged. The selectors only produce pairs whose values are greater than
        /// zero.
        /// </summary>
        public override int Invoke(Tuple<string, int> tupledArg)
        {
            return tupledArg.Item2;
        }
    }

    [Serializable]
    internal sealed class NormalDurationSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, FSharpOption<Tuple<string, int>>>
    {
        public ControlProjectIr Project;

        public Dictionary<string, string> callPolOwnSym;

        public IrWork Work;

        [DebuggerNonUserCode]
        internal NormalDurationSelector(ControlProjectIr project, Dictionary<string, string> callPolOwnSym, IrWork work)
        {
            this.Project = project;
            this.callPolOwnSym = callPolOwnSym;
            this.Work = work;
        }

        /// <summary>
        /// Yields (ownSymbol, durationMs) only for Normal calls whose optional duration is present
        /// and positive. Normal Some 1000 on "c3" gives (callPolOwnSym["c3"], 1000); Normal None,
        /// Normal Some 0 and other policies give None.
        /// </summary>
        public override FSharpOption<Tuple<string, int>> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
            IrWork callWork = tupledArg.Item1;
            IrCallSpec callSpec = tupledArg.Item2;
            ActionPolicy actionPolicy = ResolveCallSitePolicy(Project, callWork, callSpec, Work);
            if (actionPolicy is ActionPolicy.ActionNormal)
            {
                ActionPolicy.ActionNormal actionNormal = (ActionPolicy.ActionNormal)actionPolicy;
                // A null FSharpOption is F# None, so it must be tested before .Value is read, or
                // the read throws.
                if (actionNormal.durationMsOpt != null)
                {
                    FSharpOption<int> durationMsOpt = actionNormal.durationMsOpt;
                    if (durationMsOpt.Value > 0)
                    {
                        int durationMs = durationMsOpt.Value;
                        return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(callPolOwnSym[callSpec.CallId], durationMs));
                    }
                }
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class SymbolReferenceMapper : FSharpFunc<Tuple<string, int>, ScalarExpression>
    {
        /// <summary>
        /// Same projection as OwnSymbolRefOp, kept as a separate singleton: it gives the symbol's
        /// BOOL reference and drops the duration.
        /// </summary>
        internal static readonly SymbolReferenceMapper SymbolRefOp = new SymbolReferenceMapper();

        [DebuggerNonUserCode]
        internal SymbolReferenceMapper()
        {
        }

        public override ScalarExpression Invoke(Tuple<string, int> entry)
        {
            return ScalarExpression.NewScalarBoundReference(entry.Item1, ScalarKind.BooleanKind, "BOOL");
        }
    }

    [Serializable]
    internal sealed class DurationValueSelector : FSharpFunc<Tuple<string, int>, int>
    {
        /// <summary>
        /// Same projection as DurationOp: it returns the duration field of a (symbol, duration)
        /// pair.
        /// </summary>
        internal static readonly DurationValueSelector DurationValueOp = new DurationValueSelector();

        [DebuggerNonUserCode]
        internal DurationValueSelector()
        {
        }

        public override int Invoke(Tuple<string, int> tupledArg)
        {
            return tupledArg.Item2;
        }
    }

    [Serializable]
    internal sealed class RecordPairBuilder : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, Tuple<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>>>
    {
        /// <summary>
        /// A shared stateless instance that turns each record into a pair keyed by its call id.
        /// </summary>
        internal static readonly RecordPairBuilder RecordPairOp = new RecordPairBuilder();

        [DebuggerNonUserCode]
        internal RecordPairBuilder()
        {
        }

        /// <summary>
        /// The inner tuple reorders the fields to (Item1, Item2, Item3, Item4, Item6, Item7,
        /// original record). Item5 and the nested eighth field are reachable only through the
        /// original record kept as the last element.
        /// </summary>
        public override Tuple<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> recTuple)
        {
            IrWork thirdWork = recTuple.Item3;
            IrWork fourthWork = recTuple.Item4;
            string firstFlag = recTuple.Item6;
            IrWork callWork = recTuple.Item1;
            IrCallSpec callSpec = recTuple.Item2;
            string secondFlag = recTuple.Item7;
            // The key is callSpec.CallId, so records for the same call get equal keys, with null
            // ids compared as equal.
            return new Tuple<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>>(callSpec.CallId, new Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>(callWork, callSpec, thirdWork, fourthWork, firstFlag, secondFlag, recTuple));
        }
    }

    [Serializable]
    internal sealed class PartialIntToStringFunc : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFunc;

        [DebuggerNonUserCode]
        internal PartialIntToStringFunc(FSharpFunc<int, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(int value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class IntStringCurryMapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
        /// <summary>
        /// A curried function taking a string, then an int, and returning a string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

        [DebuggerNonUserCode]
        internal IntStringCurryMapper(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
        {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string value)
        {
            // The first application gives an int-to-string function, wrapped so the second
            // application also forwards through a wrapper.
            FSharpFunc<int, string> inner = OuterFunc.Invoke(value);
            return new PartialIntToStringFunc(inner);
        }
    }

    [Serializable]
    internal sealed class PartialStringFuncWrapper : FSharpFunc<string, string>
    {
        /// <summary>
        /// The wrapped function that Invoke forwards each string to.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal PartialStringFuncWrapper(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class StringCurryMapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// A curried two-string function. Each partial application is wrapped in
        /// PartialStringFuncWrapper.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [DebuggerNonUserCode]
        internal StringCurryMapper(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            this.OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> inner = OuterFunc.Invoke(value);
            return new PartialStringFuncWrapper(inner);
        }
    }

    [Serializable]
    internal sealed class FlagPairReferences : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, FSharpList<ScalarExpression>>
    {
        /// <summary>
        /// A shared stateless instance that turns a record's two flag strings into BOOL references.
        /// </summary>
        internal static readonly FlagPairReferences FlagPairOp = new FlagPairReferences();

        [DebuggerNonUserCode]
        internal FlagPairReferences()
        {
        }

        /// <summary>
        /// Returns exactly two references, Item6 first and then Item7. An empty or null name is
        /// passed through to the reference without being checked.
        /// </summary>
        public override FSharpList<ScalarExpression> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
            string firstFlag = tupledArg.Item6;
            string secondFlag = tupledArg.Item7;
            return FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(firstFlag, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(secondFlag, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty));
        }
    }

    [Serializable]
    internal sealed partial class CallIdMatchFilter : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, bool>
    {
        /// <summary>
        /// The call spec captured at construction for this match filter.
        /// </summary>
        public IrCallSpec CallSpec11;

        [DebuggerNonUserCode]
        internal CallIdMatchFilter(IrCallSpec callSpec)
        {
            this.CallSpec11 = callSpec;
        }
    }
}
