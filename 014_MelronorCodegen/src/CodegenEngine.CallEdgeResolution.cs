/*
 * Checks the call bindings of IR works and turns them into call edges, and gathers related
 * per-work facts, using small F# function objects that list operations such as Map, Filter, Choose
 * and Exists apply. CallEdgeBuilder is the core. For each call spec of a caller work it checks
 * ownership, finds exactly one target work through TargetWorkIdMatcher, and maps predecessor call
 * ids to indices through PredecessorIndexResolver over a shared id-to-index dictionary. On the
 * first broken rule it throws InvalidOperationException prefixed with CALL-E422_UNSUPPORTED. The
 * remaining closures filter works, I/O bindings and edge groups by exact ordinal string equality,
 * collect the action policies that callers aim at a work, and detect latch policies. The
 * StringFuncInvoker/CurriedStringBinder pairs let the curried printf-style formatters take two or
 * more string arguments when building error messages.
 */
using System;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        internal sealed partial class CallBindingNameMapper : Microsoft.FSharp.Core.FSharpFunc<IrWork, Microsoft.FSharp.Collections.FSharpList<string>>
        {
            /// <summary>
            /// Maps each IrCallSpec in w.CallBindings through the shared CallSpecTargetSelector
            /// instance and keeps the order and length of the bindings. For example, three bindings
            /// yield a three-element list in the same order, and a work with no bindings yields the
            /// empty list.
            /// </summary>
            public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(IrWork w)
            { return Microsoft.FSharp.Collections.ListModule.Map<IrCallSpec, string>(((Microsoft.FSharp.Core.FSharpFunc<IrCallSpec, string>)(CallSpecTargetSelector.Instance)), w.CallBindings); }
            /// <summary>
            /// The mapper has no per-call state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly CallBindingNameMapper Instance = new CallBindingNameMapper();
        }
        [Serializable]
        internal sealed class EntryWorkIdFilter : Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            /// <summary>
            /// Ids in this set count as internal call targets. Ids missing from it pass the filter.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpSet<string> internalTargets;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal EntryWorkIdFilter(Microsoft.FSharp.Collections.FSharpSet<string> internalTargets)
            { this.internalTargets = internalTargets; }
            /// <summary>
            /// Returns true only for ids absent from internalTargets. For example, with
            /// internalTargets {A, B}, filtering [A, C, B, D] keeps [C, D]. Set membership uses F#
            /// comparison, which for strings is exact and case-sensitive.
            /// </summary>
            public override bool Invoke(string id)
            { return !Microsoft.FSharp.Collections.SetModule.Contains<string>(id, internalTargets); }
        }
        [Serializable]
        internal sealed class BindingWorkIdFilter : Microsoft.FSharp.Core.FSharpFunc<IoBindingEntry, bool>
        {
            public string workId;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BindingWorkIdFilter(string workId)
            { this.workId = workId; }
            /// <summary>
            /// Ordinal, case-sensitive match on WorkId, so "Pump" and "pump" count as different
            /// works. A binding whose WorkId is null matches only when workId is also null.
            /// </summary>
            public override bool Invoke(IoBindingEntry b)
            { return string.Equals(b.WorkId, workId, System.StringComparison.Ordinal); }
        }
        [Serializable]
        internal sealed class StringFuncInvoker : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringFuncInvoker(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            { this.inner = inner; }
            /// <summary>
            /// Applies the one string argument left to an already partly applied formatter, so the
            /// last %s slot gets filled and the finished text comes back.
            /// </summary>
            public override string Invoke(string value)
            { return inner.Invoke(value); }
        }
        [Serializable]
        internal sealed class CurriedStringBinder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurriedStringBinder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            /// <summary>
            /// Fills the first string argument of a two-slot curried formatter. It then wraps the
            /// remaining one-argument function so that the second argument can be applied next.
            /// InvokeFast relies on this shape to pass both arguments in one call.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, string> applied;
                Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped;
                applied = inner.Invoke(value);
                wrapped = new StringFuncInvoker(applied);
                return wrapped;
            }
        }
        [Serializable]
        internal sealed class TargetWorkIdMatcher : Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>
        {
            public IrCallSpec callSpec;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TargetWorkIdMatcher(IrCallSpec callSpec)
            { this.callSpec = callSpec; }
            /// <summary>
            /// Matches on Id alone, ordinally. QualifiedId and SourceName are not considered here,
            /// unlike TargetActionPolicySelector, so a call spec must name its target by plain Id
            /// to be resolved as an edge.
            /// </summary>
            public override bool Invoke(IrWork target)
            { return string.Equals(target.Id, callSpec.TargetWorkId, System.StringComparison.Ordinal); }
        }
        [Serializable]
        internal sealed class StringFuncInvokerAlt : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringFuncInvokerAlt(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            { this.inner = inner; }
            /// <summary>
            /// Same forwarding as StringFuncInvoker. This wrapper is the one produced by
            /// CurriedStringBinderAlt for the unique-target error message.
            /// </summary>
            public override string Invoke(string value)
            { return inner.Invoke(value); }
        }
        [Serializable]
        internal sealed class CurriedStringBinderAlt : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurriedStringBinderAlt(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            /// <summary>
            /// Binds the call id into the two-slot target message, then wraps the rest so the
            /// target work id fills the second %s.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, string> applied;
                Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped;
                applied = inner.Invoke(value);
                wrapped = new StringFuncInvokerAlt(applied);
                return wrapped;
            }
        }
        [Serializable]
        internal sealed class StringFuncInvokerExtra : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringFuncInvokerExtra(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            { this.inner = inner; }
            /// <summary>
            /// Forwards the final string argument. CurriedStringBinderExtra produces this wrapper
            /// for the unresolved-predecessor message.
            /// </summary>
            public override string Invoke(string value)
            { return inner.Invoke(value); }
        }
        [Serializable]
        internal sealed class CurriedStringBinderExtra : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurriedStringBinderExtra(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            /// <summary>
            /// Binds the call id first and leaves the predecessor id for the second %s of the
            /// resolver's message.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, string> applied;
                Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped;
                applied = inner.Invoke(value);
                wrapped = new StringFuncInvokerExtra(applied);
                return wrapped;
            }
        }
        [Serializable]
        internal sealed class PredecessorIndexResolver : Microsoft.FSharp.Core.FSharpFunc<string, int>
        {
            /// <summary>
            /// Maps a call id to its index. It is shared with CallEdgeBuilder, which passes in the
            /// same dictionary, so every spec of a work resolves against one numbering.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, int> idToIndex;
            /// <summary>
            /// The spec being resolved. It is kept only so its CallId can appear in the error text.
            /// </summary>
            public IrCallSpec callSpec;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal PredecessorIndexResolver(System.Collections.Generic.Dictionary<string, int> idToIndex, IrCallSpec callSpec)
            {
                this.idToIndex = idToIndex;
                this.callSpec = callSpec;
            }
            /// <summary>
            /// Resolves one predecessor call id to its index, or throws. For example, with
            /// idToIndex {c1:0, c2:1}, "c2" returns 1. "c9" throws "CALL-E422_UNSUPPORTED:
            /// &lt;CallId&gt; has an unresolved predecessor c9". Because ListModule.Map calls this
            /// for each id in order, the first unknown id stops the whole mapping.
            /// </summary>
            public override int Invoke(string predecessor)
            {
                int index;
                if (idToIndex.TryGetValue(predecessor, out index)) { return index; }
                // The format has two %s slots, so the formatter is curried: a string, then a
                // function from string to the finished message.
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s has an unresolved predecessor %s"));
                // InvokeFast applies CallId and then the predecessor id through the binder,
                // producing the filled message in one step.
                string message = Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringBinderExtra(format), callSpec.CallId, predecessor);
                throw new System.InvalidOperationException("CALL-E422_UNSUPPORTED: " + message);
            }
        }
        /// <summary>
        /// Turns one call of callerWork into an edge (spec, callee id, predecessor indices). It
        /// throws InvalidOperationException with the CALL-E422_UNSUPPORTED prefix on the first rule
        /// the call breaks: owner mismatch, then target uniqueness, then predecessor rvelteria and
        /// consistency.
        /// </summary>
        [Serializable]
        internal sealed class CallEdgeBuilder : Microsoft.FSharp.Core.FSharpFunc<IrCallSpec, Tuple<IrCallSpec, string, Microsoft.FSharp.Collections.FSharpList<int>>>
        {
            /// <summary>
            /// The whole project IR. Its Works list is searched for call targets.
            /// </summary>
            public ControlProjectIr ir;
            /// <summary>
            /// The work that owns the specs being built. Every spec must name this work as its
            /// caller.
            /// </summary>
            public IrWork callerWork;
            /// <summary>
            /// Call id to index numbering, handed on to PredecessorIndexResolver for each spec.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, int> idToIndex;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CallEdgeBuilder(ControlProjectIr ir, IrWork callerWork, System.Collections.Generic.Dictionary<string, int> idToIndex)
            {
                this.ir = ir;
                this.callerWork = callerWork;
                this.idToIndex = idToIndex;
            }
            /// <summary>
            /// The checks run in a fixed order, so the first failure decides the message: caller
            /// ownership, then target lookup, then predecessor resolution, duplicates and index
            /// agreement. On success it returns the original spec, the callee's Id, and the
            /// predecessor indices.
            /// </summary>
            public override Tuple<IrCallSpec, string, Microsoft.FSharp.Collections.FSharpList<int>> Invoke(IrCallSpec callSpec)
            {
                string message;
                // A spec placed under the wrong work is rejected before any lookup, so its target
                // and predecessors are never resolved against the wrong owner.
                if (!string.Equals(callSpec.CallerWorkId, callerWork.Id, System.StringComparison.Ordinal))
                {
                    message = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%s caller identity differs from its owner")).Invoke(callSpec.CallId);
                    throw new System.InvalidOperationException("CALL-E422_UNSUPPORTED: " + message);
                }
                // Collects every work whose Id equals the spec's TargetWorkId. Duplicate ids in
                // ir.Works show up here as more than one match.
                Microsoft.FSharp.Collections.FSharpList<IrWork> matches = Microsoft.FSharp.Collections.ListModule.Filter<IrWork>(((Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>)(new TargetWorkIdMatcher(callSpec))), ir.Works);
                // In an F# list, a non-null TailOrNull means at least one element, and a null tail
                // of that tail means exactly one. The test therefore requires a single match that
                // is not the caller itself and whose SystemName equals TargetSystemName. For
                // example, zero matches, two works sharing the id, a self-call, or a system-name
                // mismatch all fail.
                bool isUniqueTarget = !object.ReferenceEquals(matches.TailOrNull, null)
                    && object.ReferenceEquals(matches.TailOrNull.TailOrNull, null)
                    && !string.Equals(matches.HeadOrDefault.Id, callerWork.Id, System.StringComparison.Ordinal)
                    && string.Equals(matches.HeadOrDefault.SystemName, callSpec.TargetSystemName, System.StringComparison.Ordinal);
                if (!isUniqueTarget)
                {
                    Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s has no exact, unique bound target/owner: %s"));
                    // Fills CallId and TargetWorkId into the two-slot message through
                    // CurriedStringBinderAlt.
                    message = Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringBinderAlt(format), callSpec.CallId, callSpec.TargetWorkId);
                    throw new System.InvalidOperationException("CALL-E422_UNSUPPORTED: " + message);
                }
                // The uniqueness check above proved that the list has exactly one element, so
                // HeadOrDefault returns that element here, never a default.
                IrWork callee = matches.HeadOrDefault;
                // Resolves each PredecessorCallIds entry in order. An unknown id throws inside the
                // resolver before the consistency check below runs.
                Microsoft.FSharp.Collections.FSharpList<int> predecessorInts = Microsoft.FSharp.Collections.ListModule.Map<string, int>(((Microsoft.FSharp.Core.FSharpFunc<string, int>)(new PredecessorIndexResolver(idToIndex, callSpec))), callSpec.PredecessorCallIds);
                // Fails when the resolved indices contain duplicates, or when their sorted form
                // differs from the sorted declared PredecessorCallIndices. Order does not matter,
                // only the multiset. For example, ids [c2, c1] resolve to [1, 0], and declared [1,
                // 0] or [0, 1] both pass. Ids [c1, c1] give [0, 0] and fail as duplicates.
                // Declared [0, 2] against resolved [0, 1] fails as a mismatch.
                if (predecessorInts.Length != Microsoft.FSharp.Collections.ListModule.Distinct<int>(predecessorInts).Length
                    || !Microsoft.FSharp.Collections.ListModule.Sort<int>(predecessorInts).Equals(Microsoft.FSharp.Collections.ListModule.Sort<int>(callSpec.PredecessorCallIndices), Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                {
                    message = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%s has inconsistent predecessor identities/indices")).Invoke(callSpec.CallId);
                    throw new System.InvalidOperationException("CALL-E422_UNSUPPORTED: " + message);
                }
                // The returned indices keep the order of PredecessorCallIds, not the sorted order
                // used for comparison.
                return new Tuple<IrCallSpec, string, Microsoft.FSharp.Collections.FSharpList<int>>(callSpec, callee.Id, predecessorInts);
            }
        }
        [Serializable]
        internal sealed class TargetActionPolicySelector : Microsoft.FSharp.Core.FSharpFunc<IrCallSpec, Microsoft.FSharp.Core.FSharpOption<ActionPolicy>>
        {
            public IrWork work;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TargetActionPolicySelector(IrWork work)
            { this.work = work; }
            /// <summary>
            /// A call spec targets this work if TargetWorkId equals the work's Id, or its
            /// QualifiedId, or its SourceName when TargetSystemName also equals the work's
            /// SystemName. For a match it returns the spec's ActionOpt, which may itself be None.
            /// Otherwise it returns null, which is F# None, so Choose drops the spec.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<ActionPolicy> Invoke(IrCallSpec callSpec)
            {
                if (string.Equals(work.Id, callSpec.TargetWorkId, System.StringComparison.Ordinal)
                    || string.Equals(work.QualifiedId, callSpec.TargetWorkId, System.StringComparison.Ordinal)
                    || (string.Equals(work.SystemName, callSpec.TargetSystemName, System.StringComparison.Ordinal)
                        && string.Equals(work.SourceName, callSpec.TargetWorkId, System.StringComparison.Ordinal)))
                {
                    // The policy is passed through as declared. A matching spec with no action
                    // contributes nothing, just like a non-matching one.
                    return callSpec.ActionOpt;
                }
                return null;
            }
        }
        [Serializable]
        internal sealed class WorkActionPolicyCollector : Microsoft.FSharp.Core.FSharpFunc<IrWork, Microsoft.FSharp.Collections.FSharpList<ActionPolicy>>
        {
            public ControlProjectIr ir;
            public IrWork work;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal WorkActionPolicyCollector(ControlProjectIr ir, IrWork work)
            {
                this.ir = ir;
                this.work = work;
            }
            /// <summary>
            /// For a candidate caller work cw, gathers the action policies of cw's call bindings
            /// that target this work. It does so only when IrCutRoles.canCallLiftToTargetWork
            /// accepts cw's system as a caller of this work's system. Otherwise it returns the
            /// empty list, so a caller outside that rule adds no policies even when its bindings
            /// name this work.
            /// </summary>
            public override Microsoft.FSharp.Collections.FSharpList<ActionPolicy> Invoke(IrWork cw)
            {
                if (IrCutRoles.canCallLiftToTargetWork(ir, cw.SystemName, work.SystemName))
                {
                    // Choose keeps the Some results in cw.CallBindings order, so several bindings
                    // of one caller can each add a policy.
                    return Microsoft.FSharp.Collections.ListModule.Choose<IrCallSpec, ActionPolicy>(((Microsoft.FSharp.Core.FSharpFunc<IrCallSpec, Microsoft.FSharp.Core.FSharpOption<ActionPolicy>>)(new TargetActionPolicySelector(work))), cw.CallBindings);
                }
                return Microsoft.FSharp.Collections.FSharpList<ActionPolicy>.Empty;
            }
        }
        [Serializable]
        internal sealed class ActionPolicyPredicate : Microsoft.FSharp.Core.FSharpFunc<ActionPolicy, bool>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ActionPolicyPredicate()
            { }
            /// <summary>
            /// True only for the ActionLatch case. Null (None) and every other ActionPolicy case
            /// give false.
            /// </summary>
            public override bool Invoke(ActionPolicy policy)
            { if (policy != null && policy is ActionPolicy.ActionLatch) { return true; } else { return false; } }
            /// <summary>
            /// Stateless, so a single shared instance is reused.
            /// </summary>
            internal static readonly ActionPolicyPredicate Instance = new ActionPolicyPredicate();
        }
        [Serializable]
        internal sealed class StringFuncInvokerAux : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringFuncInvokerAux(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            { this.inner = inner; }
            /// <summary>
            /// Forwards the last string argument to the formatter bound by CurriedStringBinderAux.
            /// </summary>
            public override string Invoke(string value)
            { return inner.Invoke(value); }
        }
        [Serializable]
        internal sealed class CurriedStringBinderAux : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurriedStringBinderAux(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            /// <summary>
            /// Fills the first of two string slots, then wraps the remaining function in
            /// StringFuncInvokerAux.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, string> applied;
                Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped;
                applied = inner.Invoke(value);
                wrapped = new StringFuncInvokerAux(applied);
                return wrapped;
            }
        }
        [Serializable]
        internal sealed class StringFuncInvokerWrap : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringFuncInvokerWrap(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            { this.inner = inner; }
            /// <summary>
            /// Forwards the last string argument to the formatter bound by CurriedStringBinderWrap.
            /// </summary>
            public override string Invoke(string value)
            { return inner.Invoke(value); }
        }
        [Serializable]
        internal sealed class CurriedStringBinderWrap : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurriedStringBinderWrap(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            /// <summary>
            /// Fills the first of two string slots, then wraps the remaining function in
            /// StringFuncInvokerWrap.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, string> applied;
                Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped;
                applied = inner.Invoke(value);
                wrapped = new StringFuncInvokerWrap(applied);
                return wrapped;
            }
        }
        [Serializable]
        internal sealed class EndpointRefMatcher : Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
        {
            public string target;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal EndpointRefMatcher(string target)
            { this.target = target; }
            /// <summary>
            /// Ordinal match of an endpoint's Ref against the target id.
            /// </summary>
            public override bool Invoke(EndpointItem endpoint)
            { return string.Equals(endpoint.Ref, target, System.StringComparison.Ordinal); }
        }
        [Serializable]
        internal sealed class EdgeOwnershipPredicate : Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
        {
            /// <summary>
            /// When set, explicit reset edges are excluded before the targets are checked.
            /// </summary>
            public bool isV2;
            public string target;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal EdgeOwnershipPredicate(bool isV2, string target)
            {
                this.isV2 = isV2;
                this.target = target;
            }
            /// <summary>
            /// True when any endpoint in edge.Targets refers to target. An edge with no targets
            /// gives false. When isV2 is set, an edge marked IsExplicitReset gives false whatever
            /// its targets are. When isV2 is clear, reset edges count like any other edge.
            /// </summary>
            public override bool Invoke(IrEdgeGroup edge)
            { if (isV2) { if (edge.IsExplicitReset) return false; } return Microsoft.FSharp.Collections.ListModule.Exists<EndpointItem>(new EndpointRefMatcher(target), edge.Targets); }
        }
        [Serializable]
        internal sealed class StringFuncInvokerBase : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringFuncInvokerBase(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            { this.inner = inner; }
            /// <summary>
            /// Forwards the last string argument to the formatter bound by CurriedStringBinderBase.
            /// </summary>
            public override string Invoke(string value)
            { return inner.Invoke(value); }
        }
        [Serializable]
        internal sealed class CurriedStringBinderBase : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurriedStringBinderBase(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            /// <summary>
            /// Fills the first of two string slots, then wraps the remaining function in
            /// StringFuncInvokerBase.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, string> applied;
                Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped;
                applied = inner.Invoke(value);
                wrapped = new StringFuncInvokerBase(applied);
                return wrapped;
            }
        }
        [Serializable]
        internal sealed class WorkSystemNameSelector : Microsoft.FSharp.Core.FSharpFunc<IrWork, string>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal WorkSystemNameSelector()
            { }
            /// <summary>
            /// Projects a work to its SystemName, for use with list maps over works.
            /// </summary>
            public override string Invoke(IrWork w)
            { return w.SystemName; }
            /// <summary>
            /// Stateless, so a single shared instance is reused.
            /// </summary>
            internal static readonly WorkSystemNameSelector Instance = new WorkSystemNameSelector();
        }
        [Serializable]
        internal sealed class StimulatedWorkFilter : Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>
        {
            public ControlProjectIr ir;
            /// <summary>
            /// Ids of stimulated works. A work counts if either its Id or its QualifiedId is in the
            /// set, as decided by the set's own comparer.
            /// </summary>
            public System.Collections.Generic.HashSet<string> stimulatedIds;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StimulatedWorkFilter(ControlProjectIr ir, System.Collections.Generic.HashSet<string> stimulatedIds)
            {
                this.ir = ir;
                this.stimulatedIds = stimulatedIds;
            }
            /// <summary>
            /// A work whose system IrCutRoles.isCallerInExecutionCut accepts is always excluded,
            /// even if it is in stimulatedIds. Every other work passes only when its Id, or failing
            /// that its QualifiedId, is in the set. For example, a work with Id "w1" and
            /// QualifiedId "S.w1" passes if the set holds either string, unless its system is in
            /// the caller cut.
            /// </summary>
            public override bool Invoke(IrWork w)
            {
            bool result;
                if (IrCutRoles.isCallerInExecutionCut(ir, w.SystemName)) { result = false; } else { result = stimulatedIds.Contains(w.Id); if (result) { result = true; } else { result = stimulatedIds.Contains(w.QualifiedId) ? true : false; } }
                return result;
            }
        }
        [Serializable]
        internal sealed class StringFuncInvokerDeep : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringFuncInvokerDeep(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            { this.inner = inner; }
            /// <summary>
            /// Forwards the final string argument. This is the last step of the three-slot chain
            /// started by CurriedStringBinderTriple.
            /// </summary>
            public override string Invoke(string value)
            { return inner.Invoke(value); }
        }
        [Serializable]
        internal sealed class CurriedStringBinderDeep : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurriedStringBinderDeep(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            { this.inner = inner; }
            /// <summary>
            /// Fills the second of three string slots and wraps what remains in
            /// StringFuncInvokerDeep.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, string> applied;
                Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped;
                applied = inner.Invoke(value);
                wrapped = new StringFuncInvokerDeep(applied);
                return wrapped;
            }
        }
        [Serializable]
        internal sealed class CurriedStringBinderTriple : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurriedStringBinderTriple(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
            { this.inner = inner; }
            /// <summary>
            /// Fills the first of three string slots, then hands the two-slot remainder to
            /// CurriedStringBinderDeep. The chain therefore applies arguments one at a time, in
            /// format order.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> applied;
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> wrapped;
                applied = inner.Invoke(value);
                wrapped = new CurriedStringBinderDeep(applied);
                return wrapped;
            }
        }
        [Serializable]
        internal sealed partial class CurriedStringAdapter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            /// <summary>
            /// A four-argument curried string formatter, taking one string at a time down to the
            /// finished text.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner;
        }
    }
}
