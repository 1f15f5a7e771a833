/*
 * Provides the small function objects that HostStateModule passes to F# collection and string
 * helpers. One group is curried wrappers: a head object applies its stored function to the first
 * argument and wraps the partial result in a one-argument forwarder, so a later call supplies the
 * next argument. A second group is predicates and selectors over keys, hex characters, IR edges
 * and works; some read sets or a HostState captured when they are built. A JSON entry writer fills
 * a JsonObject during canonicalization, normalizing the "source" text. Two capturing helpers
 * render studio views HTML with LF line endings and release a public execution slot once a task
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Melronor.Codegen;
using Melronor.Rt;
using Melronor.Aas;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        internal sealed partial class StringForwarderH : FSharpFunc<string, string>
        {
            /// <summary>
            /// Applies the wrapped one-argument function to the second string and returns its
            /// result unchanged, finishing the call StringPipeHead began.
            /// </summary>
            public override string Invoke(string arg20)
            {
                return this.InnerFunction.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-stage string function: Invoke(a) returns a forwarder, and Invoke(a).Invoke(b) yields
        /// the same string as First.Invoke(a).Invoke(b).
        /// </summary>
        [Serializable]
        internal sealed class StringPipeHead : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Curried function supplied by the caller; it is not checked for null, so a null here
            /// fails only when Invoke runs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> First;

            [DebuggerNonUserCode]
            internal StringPipeHead(FSharpFunc<string, FSharpFunc<string, string>> First)
            {
                this.First = First;
            }

            /// <summary>
            /// Only the first argument is applied here; whatever First does with the second string
            /// happens later, when the returned forwarder is invoked.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> a = this.First.Invoke(arg10);
                return new StringForwarderH(a);
            }
        }

        /// <summary>
        /// One-argument forwarder holding the partially applied function produced by
        /// StringPipeHeadRelay.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeRelay : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Second;

            [DebuggerNonUserCode]
            internal StringPipeRelay(FSharpFunc<string, string> Second)
            {
                this.Second = Second;
            }

            public override string Invoke(string arg20)
            {
                // Plain delegation: no trimming, escaping or null handling is added on top of
                // Second.
                return this.Second.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same two-stage pattern as StringPipeHead, but the partial result is wrapped in
        /// StringPipeRelay.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeHeadRelay : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> First;

            [DebuggerNonUserCode]
            internal StringPipeHeadRelay(FSharpFunc<string, FSharpFunc<string, string>> First)
            {
                this.First = First;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> a = this.First.Invoke(arg10);
                // Wrapping keeps the FSharpFunc<string,string> type the caller expects while
                // deferring all work to the partially applied function.
                return new StringPipeRelay(a);
            }
        }

        /// <summary>
        /// Forwarder for the partially applied function built by StringPipeBridgeHead; it adds
        /// nothing to the call.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeBridge : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Second;

            [DebuggerNonUserCode]
            internal StringPipeBridge(FSharpFunc<string, string> Second)
            {
                this.Second = Second;
            }

            public override string Invoke(string arg20)
            {
                return this.Second.Invoke(arg20);
            }
        }

        /// <summary>
        /// Head of a two-string curried chain whose second stage is StringPipeBridge.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeBridgeHead : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> First;

            [DebuggerNonUserCode]
            internal StringPipeBridgeHead(FSharpFunc<string, FSharpFunc<string, string>> First)
            {
                this.First = First;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> a = this.First.Invoke(arg10);
                return new StringPipeBridge(a);
            }
        }

        /// <summary>
        /// Membership test against a HashSet. The set is held by reference, so items the owner adds
        /// after construction affect later calls.
        /// </summary>
        [Serializable]
        internal sealed class SeenKeyFilter : FSharpFunc<string, bool>
        {
            public HashSet<string> seenCanonKey;

            [DebuggerNonUserCode]
            internal SeenKeyFilter(HashSet<string> seenCanonKey)
            {
                this.seenCanonKey = seenCanonKey;
            }

            /// <summary>
            /// Returns true only for items already in the set. Matching follows the HashSet's own
            /// comparer.
            /// </summary>
            public override bool Invoke(string item)
            {
                return this.seenCanonKey.Contains(item);
            }
        }

        /// <summary>
        /// Second stage of ArtifactUriFormatter; it forwards the remaining string argument.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeLink : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Second;

            [DebuggerNonUserCode]
            internal StringPipeLink(FSharpFunc<string, string> Second)
            {
                this.Second = Second;
            }

            public override string Invoke(string arg20)
            {
                return this.Second.Invoke(arg20);
            }
        }

        /// <summary>
        /// No URI text is built in this class. It applies First to the first string and wraps the
        /// partial result in StringPipeLink, so all formatting comes from First.
        /// </summary>
        [Serializable]
        internal sealed class ArtifactUriFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> First;

            [DebuggerNonUserCode]
            internal ArtifactUriFormatter(FSharpFunc<string, FSharpFunc<string, string>> First)
            {
                this.First = First;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> a = this.First.Invoke(arg10);
                return new StringPipeLink(a);
            }
        }

        /// <summary>
        /// Accepts keys that name neither the current revision nor the literal "rev-0001".
        /// </summary>
        [Serializable]
        internal sealed class RevisionChangedFilter : FSharpFunc<string, bool>
        {
            /// <summary>
            /// The HostState is read on every call, so a revision change after construction changes
            /// which key is rejected.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HostState @this;

            public override bool Invoke(string k)
            {
                // string.Equals compares ordinally and case-sensitively. Example with revision
                // "rev-0003": "rev-0002" returns true, while "rev-0003" and "rev-0001" return
                // false.
                if (!string.Equals(k, this.@this.revision))
                {
                    return !string.Equals(k, "rev-0001");
                }
                return false;
            }
        }

        /// <summary>
        /// Stateless hex-character test shared through Instance. Uri.IsHexDigit accepts 0-9, a-f
        /// and A-F, so 'F' passes and 'g' does not.
        /// </summary>
        [Serializable]
        internal sealed class HexDigitPredicate4 : FSharpFunc<char, bool>
        {
            internal static readonly HexDigitPredicate4 Instance = new HexDigitPredicate4();

            [DebuggerNonUserCode]
            internal HexDigitPredicate4()
            {
            }

            public override bool Invoke(char character)
            {
                return Uri.IsHexDigit(character);
            }
        }

        /// <summary>
        /// Behaves the same as HexDigitPredicate4: both delegate straight to Uri.IsHexDigit and
        /// hold no state.
        /// </summary>
        [Serializable]
        internal sealed class HexCharPredicate : FSharpFunc<char, bool>
        {
            internal static readonly HexCharPredicate Instance = new HexCharPredicate();

            [DebuggerNonUserCode]
            internal HexCharPredicate()
            {
            }

            public override bool Invoke(char character)
            {
                return Uri.IsHexDigit(character);
            }
        }

        /// <summary>
        /// Final forwarder of the StringPipeSource chain.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeSink : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Second;

            [DebuggerNonUserCode]
            internal StringPipeSink(FSharpFunc<string, string> Second)
            {
                this.Second = Second;
            }

            public override string Invoke(string arg20)
            {
                return this.Second.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-stage string function whose partial result is wrapped in StringPipeSink.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeSource : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> First;

            [DebuggerNonUserCode]
            internal StringPipeSource(FSharpFunc<string, FSharpFunc<string, string>> First)
            {
                this.First = First;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> a = this.First.Invoke(arg10);
                return new StringPipeSink(a);
            }
        }

        /// <summary>
        /// Per-entry action that copies one property of a JSON object into sortedObj,
        /// canonicalizing the value on the way.
        /// </summary>
        [Serializable]
        internal sealed class SortedObjectEntryWriter : FSharpFunc<KeyValuePair<string, JsonNode>, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HostState @this;

            /// <summary>
            /// JsonObject keeps insertion order, so the key order of sortedObj is the order in
            /// which entries are passed to Invoke. A repeated key overwrites the earlier value.
            /// </summary>
            public JsonObject sortedObj;

            public override Unit Invoke(KeyValuePair<string, JsonNode> kv)
            {
                JsonNode value;
                // Only a "source" property whose value is a JSON string takes this branch. A
                // number, object or null under "source" falls through to full canonicalization.
                if (string.Equals(kv.Key, "source")
                    && kv.Value is JsonValue sourceValue
                    && sourceValue.TryGetValue<string>(out string text))
                {
                    // Source text is kept verbatim apart from line endings: "a\r\nb" becomes
                    // "a\nb". A lone "\r" is left as it is, and the string's contents are not
                    // canonicalized further.
                    value = JsonValue.Create(text.Replace("\r\n", "\n"));
                }
                else
                {
                    // All other values are canonicalized recursively with an empty skip set, so no
                    // nested keys are dropped at this level.
                    value = this.@this.canonicalizeJsonNode(kv.Value, SetModule.Empty<string>());
                }
                this.sortedObj[kv.Key] = value;
                // F# unit is represented as null, which is why the action returns null.
                return null;
            }
        }

        /// <summary>
        /// Stateless projection of an entry to its key, shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class KeyOfEntry : FSharpFunc<KeyValuePair<string, JsonNode>, string>
        {
            internal static readonly KeyOfEntry Instance = new KeyOfEntry();

            [DebuggerNonUserCode]
            internal KeyOfEntry()
            {
            }

            public override string Invoke(KeyValuePair<string, JsonNode> kv)
            {
                return kv.Key;
            }
        }

        /// <summary>
        /// Keeps an entry only when its key is not in skipKeys. With an empty set every entry
        /// passes.
        /// </summary>
        [Serializable]
        internal sealed class SkipKeyFilter : FSharpFunc<KeyValuePair<string, JsonNode>, bool>
        {
            /// <summary>
            /// FSharpSet is immutable, so the keys skipped by one filter instance are fixed when it
            /// is constructed.
            /// </summary>
            public FSharpSet<string> skipKeys;

            [DebuggerNonUserCode]
            internal SkipKeyFilter(FSharpSet<string> skipKeys)
            {
                this.skipKeys = skipKeys;
            }

            public override bool Invoke(KeyValuePair<string, JsonNode> kv)
            {
                return !this.skipKeys.Contains(kv.Key);
            }
        }

        /// <summary>
        /// Forwarder closing the StringPipeTerminalHead chain.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeTerminal : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Second;

            [DebuggerNonUserCode]
            internal StringPipeTerminal(FSharpFunc<string, string> Second)
            {
                this.Second = Second;
            }

            public override string Invoke(string arg20)
            {
                return this.Second.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-stage string function ending in StringPipeTerminal.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeTerminalHead : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> First;

            [DebuggerNonUserCode]
            internal StringPipeTerminalHead(FSharpFunc<string, FSharpFunc<string, string>> First)
            {
                this.First = First;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> a = this.First.Invoke(arg10);
                return new StringPipeTerminal(a);
            }
        }

        /// <summary>
        /// Last stage of a four-argument curried chain (int, int, long, long) that ends in a
        /// string; it applies the final long.
        /// </summary>
        [Serializable]
        internal sealed class LongToStringFunc : FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, string> Fourth;

            [DebuggerNonUserCode]
            internal LongToStringFunc(FSharpFunc<long, string> Fourth)
            {
                this.Fourth = Fourth;
            }

            public override string Invoke(long arg40)
            {
                return this.Fourth.Invoke(arg40);
            }
        }

        /// <summary>
        /// Third stage: applies the first long and wraps the remaining one-argument function.
        /// </summary>
        [Serializable]
        internal sealed class LongPairToStringCurried : FSharpFunc<long, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, FSharpFunc<long, string>> Third;

            [DebuggerNonUserCode]
            internal LongPairToStringCurried(FSharpFunc<long, FSharpFunc<long, string>> Third)
            {
                this.Third = Third;
            }

            public override FSharpFunc<long, string> Invoke(long arg30)
            {
                FSharpFunc<long, string> a = this.Third.Invoke(arg30);
                return new LongToStringFunc(a);
            }
        }

        /// <summary>
        /// Second stage: applies the second int, then hands the rest of the chain to
        /// LongPairToStringCurried.
        /// </summary>
        [Serializable]
        internal sealed class IntLongPairCurried : FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, string>>> Second;

            [DebuggerNonUserCode]
            internal IntLongPairCurried(FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, string>>> Second)
            {
                this.Second = Second;
            }

            public override FSharpFunc<long, FSharpFunc<long, string>> Invoke(int arg20)
            {
                FSharpFunc<long, FSharpFunc<long, string>> a = this.Second.Invoke(arg20);
                return new LongPairToStringCurried(a);
            }
        }

        /// <summary>
        /// Entry point of the four-argument chain.
        /// IntIntLongPairCurried(f).Invoke(1).Invoke(2).Invoke(3L).Invoke(4L) returns f applied to
        /// 1, 2, 3L and 4L, one argument per stage.
        /// </summary>
        [Serializable]
        internal sealed class IntIntLongPairCurried : FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, string>>>> First;

            [DebuggerNonUserCode]
            internal IntIntLongPairCurried(FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, string>>>> First)
            {
                this.First = First;
            }

            public override FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, string>>> Invoke(int arg10)
            {
                FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, string>>> a = this.First.Invoke(arg10);
                return new IntLongPairCurried(a);
            }
        }

        /// <summary>
        /// Captures the host state and a source string so the studio views HTML can be built later,
        /// when Invoke is called.
        /// </summary>
        [Serializable]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class StudioViewsHtmlBuilder
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HostState @this;

            public string src;

            /// <summary>
            /// Builds the HTML from the host's repoRoot and src, then turns every CRLF pair into
            /// LF. The returned text therefore contains no "\r\n" pairs, whatever line endings the
            /// builder produced.
            /// </summary>
            internal string Invoke()
            {
                return HostStudioViewsHtml.buildStudioViewsHtml(this.@this.repoRoot, this.src).Replace(
                    "\r\n", "\n");
            }
        }

        /// <summary>
        /// Completion handler that releases the public execution entry held for one peer.
        /// </summary>
        [Serializable]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class PublicExecutionExitHandler
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HostState @this;

            /// <summary>
            /// Key passed to publicExecutions.Exit; it must match the key the entry was registered
            /// under.
            /// </summary>
            public string peerKey;

            /// <summary>
            /// The task argument is never read, so Exit runs whether the task succeeded, faulted or
            /// was cancelled, as long as this handler is invoked.
            /// </summary>
            internal void Invoke(Task<string> _arg1)
            {
                this.@this.publicExecutions.Exit(this.peerKey);
            }
        }

        /// <summary>
        /// Second stage of a (double, int) to string curried function; it applies the int.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringFunc : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Second;

            [DebuggerNonUserCode]
            internal IntToStringFunc(FSharpFunc<int, string> Second)
            {
                this.Second = Second;
            }

            public override string Invoke(int arg20)
            {
                return this.Second.Invoke(arg20);
            }
        }

        /// <summary>
        /// First stage: applies the double and wraps the partial result in IntToStringFunc.
        /// </summary>
        [Serializable]
        internal sealed class DoubleIntToStringCurried : FSharpFunc<double, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<int, string>> First;

            [DebuggerNonUserCode]
            internal DoubleIntToStringCurried(FSharpFunc<double, FSharpFunc<int, string>> First)
            {
                this.First = First;
            }

            public override FSharpFunc<int, string> Invoke(double arg10)
            {
                FSharpFunc<int, string> a = this.First.Invoke(arg10);
                return new IntToStringFunc(a);
            }
        }

        /// <summary>
        /// Stateless selector returning an endpoint's Ref, shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class EndpointRefSelector3 : FSharpFunc<EndpointItem, string>
        {
            internal static readonly EndpointRefSelector3 Instance = new EndpointRefSelector3();

            [DebuggerNonUserCode]
            internal EndpointRefSelector3()
            {
            }

            public override string Invoke(EndpointItem t)
            {
                return t.Ref;
            }
        }

        /// <summary>
        /// Lists the Ref of each target of an edge group, in target order. An edge group with no
        /// targets yields an empty list.
        /// </summary>
        [Serializable]
        internal sealed class EdgeTargetRefs : FSharpFunc<IrEdgeGroup, FSharpList<string>>
        {
            internal static readonly EdgeTargetRefs Instance = new EdgeTargetRefs();

            [DebuggerNonUserCode]
            internal EdgeTargetRefs()
            {
            }

            public override FSharpList<string> Invoke(IrEdgeGroup ed)
            {
                return ListModule.Map<EndpointItem, string>(EndpointRefSelector3.Instance, ed.Targets);
            }
        }

        /// <summary>
        /// True for edge groups flagged either IsReset or IsExplicitReset. An edge group is
        /// rejected only when both flags are false.
        /// </summary>
        [Serializable]
        internal sealed class EdgeResetPredicate : FSharpFunc<IrEdgeGroup, bool>
        {
            internal static readonly EdgeResetPredicate Instance = new EdgeResetPredicate();

            [DebuggerNonUserCode]
            internal EdgeResetPredicate()
            {
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                if (ed.IsReset)
                {
                    return true;
                }
                return ed.IsExplicitReset;
            }
        }

        /// <summary>
        /// Work predicate bound to two captured sets, the reset-target work ids and the active
        /// systems; the decision itself is made by IsActiveWork.
        /// </summary>
        [Serializable]
        internal sealed class ActiveWorkFilter : FSharpFunc<IrWork, bool>
        {
            public FSharpSet<string> resetTargetWorkIds;

            public FSharpSet<string> activeSysSet;

            [DebuggerNonUserCode]
            internal ActiveWorkFilter(FSharpSet<string> resetTargetWorkIds, FSharpSet<string> activeSysSet)
            {
                this.resetTargetWorkIds = resetTargetWorkIds;
                this.activeSysSet = activeSysSet;
            }

            /// <summary>
            /// Each call passes both captured sets, so IsActiveWork sees the same sets for every
            /// work this filter tests.
            /// </summary>
            public override bool Invoke(IrWork w)
            {
                return HostStateModule.IsActiveWork(this.resetTargetWorkIds, this.activeSysSet, w);
            }
        }

        /// <summary>
        /// Selects works that are not active but are unmatched.
        /// </summary>
        [Serializable]
        internal sealed class UnmatchedWorkSelector : FSharpFunc<IrWork, bool>
        {
            public FSharpSet<string> resetTargetWorkIds;

            public FSharpSet<string> activeSysSet;

            [DebuggerNonUserCode]
            internal UnmatchedWorkSelector(FSharpSet<string> resetTargetWorkIds, FSharpSet<string> activeSysSet)
            {
                this.resetTargetWorkIds = resetTargetWorkIds;
                this.activeSysSet = activeSysSet;
            }

            public override bool Invoke(IrWork w)
            {
                // Active works return false before IsUnmatchedWork is consulted, so the unmatched
                // check runs only for inactive works.
                if (HostStateModule.IsActiveWork(this.resetTargetWorkIds, this.activeSysSet, w))
                {
                }
                else
                {
                    return HostStateModule.IsUnmatchedWork(w);
                }
                return false;
            }
        }

        /// <summary>
        /// Selects works that are neither active nor unmatched. Together with ActiveWorkFilter and
        /// UnmatchedWorkSelector, and the same two sets, each work satisfies exactly one of the
        /// three predicates, provided IsActiveWork and IsUnmatchedWork give the same answer for
        /// that work on each call.
        /// </summary>
        [Serializable]
        internal sealed class UnmatchedWorkNegatedSelector : FSharpFunc<IrWork, bool>
        {
            public FSharpSet<string> resetTargetWorkIds;

            public FSharpSet<string> activeSysSet;

            [DebuggerNonUserCode]
            internal UnmatchedWorkNegatedSelector(FSharpSet<string> resetTargetWorkIds, FSharpSet<string> activeSysSet)
            {
                this.resetTargetWorkIds = resetTargetWorkIds;
                this.activeSysSet = activeSysSet;
            }

            public override bool Invoke(IrWork w)
            {
                // As in UnmatchedWorkSelector, an active work short-circuits to false. Only
                // inactive works reach the negated unmatched check.
                if (HostStateModule.IsActiveWork(this.resetTargetWorkIds, this.activeSysSet, w))
                {
                }
                else
                {
                    return !HostStateModule.IsUnmatchedWork(w);
                }
                return false;
            }
        }

        /// <summary>
        /// Final stage of the StringPipeRootHead chain; it applies the last string through Third.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeRoot : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Third;

            [DebuggerNonUserCode]
            internal StringPipeRoot(FSharpFunc<string, string> Third)
            {
                this.Third = Third;
            }

            public override string Invoke(string arg30)
            {
                return this.Third.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle stage: applies one string to Second and wraps the remaining one-argument function
        /// in StringPipeRoot.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeRootHead : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Second;

            [DebuggerNonUserCode]
            internal StringPipeRootHead(FSharpFunc<string, FSharpFunc<string, string>> Second)
            {
                this.Second = Second;
            }

            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> a = this.Second.Invoke(arg20);
                return new StringPipeRoot(a);
            }
        }
    }
}
