/*
 * Holds the F# function objects that HostProduction hands to F# list, seq and option functions.
 * They cover predicates over works and fault-injection rules, adapters that pass curried string
 * formatters through one argument at a time, parsers that turn JSON key/value entries into work-id
 * pairs, and a transformer that applies fault injections to each scan frame. Each class overrides
 * Invoke, keeps captured values in public fields set by its constructor, and stateless ones share
 * a static Default instance. Outer predicates such as AnyFaultRuleMatches and HasNonOriginWork
 * build a fresh inner predicate per call, capturing the scan index or work id, and pass it to
 * ListModule.Exists.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using PM = Melronor.Runtime.ProductionManagement;

namespace Melronor.Host
{
    public static partial class HostProduction
    {
        internal sealed partial class ScriptClosureFactory : FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpResult<JsonObject, string>>>
        {
            /// <summary>
            /// Builds a runner from the captured scriptPath and stdinText plus this argument, then
            /// wraps it in ArgListForwardTwo so the returned function accepts an
            /// FSharpList&lt;string&gt;, while the runner itself takes IEnumerable&lt;string&gt;.
            /// </summary>
            public override FSharpFunc<FSharpList<string>, FSharpResult<JsonObject, string>> Invoke(string scriptArg)
            {
                FSharpFunc<IEnumerable<string>, FSharpResult<JsonObject, string>> runner = HostProduction.CreateScriptRunner(scriptPath, stdinText, scriptArg);
                return new ArgListForwardTwo(runner);
            }
        }

        /// <summary>
        /// Predicate that keeps only diagnostics whose Severity is exactly "error"; string.Equals
        /// is ordinal, so "Error" or a null severity gives false.
        /// </summary>
        internal sealed class ErrorDiagnosticFilter : FSharpFunc<Diagnostic, bool>
        {
            internal ErrorDiagnosticFilter()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                return string.Equals(d.Severity, "error");
            }

            /// <summary>
            /// One shared instance is enough because the filter holds no state.
            /// </summary>
            internal static readonly ErrorDiagnosticFilter Default = new ErrorDiagnosticFilter();
        }

        /// <summary>
        /// Innermost link of the three-step curried chain built by PartialStringIntWrapper: it
        /// receives the message and returns the finished string from the wrapped function.
        /// </summary>
        internal sealed class StringFuncAdapter : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncAdapter(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string message)
            {
                return Inner.Invoke(message);
            }
        }

        /// <summary>
        /// Middle link of the chain: applies the line number to the wrapped function and wraps what
        /// remains so the message can still be applied.
        /// </summary>
        internal sealed class PartialIntStringWrapper : FSharpFunc<int, FSharpFunc<string, string>>
        {
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;

            internal PartialIntStringWrapper(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(int line)
            {
                FSharpFunc<string, string> next = Inner.Invoke(line);
                return new StringFuncAdapter(next);
            }
        }

        /// <summary>
        /// Outermost link: applies the diagnostic code and hands back a PartialIntStringWrapper, so
        /// a string-then-int-then-string formatter can be driven through InvokeFast.
        /// </summary>
        internal sealed class PartialStringIntWrapper : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

            internal PartialStringIntWrapper(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string code)
            {
                FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(code);
                return new PartialIntStringWrapper(next);
            }
        }

        internal sealed class DiagnosticFormatter : FSharpFunc<Diagnostic, string>
        {
            internal DiagnosticFormatter()
            {
            }

            public override string Invoke(Diagnostic d)
            {
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("%s (line %d): %s"));
                // InvokeFast supplies code, line and message in one call, walking through the
                // three wrapper layers in that order.
                return FSharpFunc<string, int>.InvokeFast<string, string>(new PartialStringIntWrapper(format), d.Code, d.Line, d.Message);
            }

            internal static readonly DiagnosticFormatter Default = new DiagnosticFormatter();
        }

        /// <summary>
        /// Rewrites a scoped variable's metadata when its initial value ends in a brace block;
        /// variables without a match are returned unchanged.
        /// </summary>
        internal sealed class ExtractValueAttributes : FSharpFunc<IrScopedVariable, IrScopedVariable>
        {
            internal ExtractValueAttributes()
            {
            }

            public override IrScopedVariable Invoke(IrScopedVariable v)
            {
                // A missing initial value becomes "", which cannot match the pattern, so such
                // variables fall through unchanged.
                string initialValue = Operators.DefaultArg<string>(v.Declaration.InitialValueOpt, "");
                // The value group takes the shortest text with no '{', then one {...} block with
                // no '}' inside, then only whitespace. "5 {unit=ms}" matches with value "5 ", but
                // "a{b}c" fails because of the trailing c.
                Match match = Regex.Match(initialValue, "^\\s*(?<value>[^{]*?)\\{(?<attrs>[^}]*)\\}\\s*$", RegexOptions.Singleline);
                if (!match.Success)
                {
                    return v;
                }
                // Only the value group is used: TypeName "int" with value " 5 " yields "int = 5".
                // SystemName, QualifiedName and Declaration are carried over; the attrs group is
                // not read here.
                return new IrScopedVariable(v.SystemName, v.QualifiedName, v.Declaration, TypedInput.fieldMetadata(v.Declaration.Name, string.Concat(v.Declaration.TypeName, " = ", match.Groups["value"].Value.Trim())));
            }

            internal static readonly ExtractValueAttributes Default = new ExtractValueAttributes();
        }

        /// <summary>
        /// Parser for one JSON entry: the key must resolve to a work id through resolveWorkId, and
        /// the value must read as an int. Any failure gives None.
        /// </summary>
        internal sealed class WorkIdIntParser : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, int>>>
        {
            public ControlProjectIr ir;

            internal WorkIdIntParser(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override FSharpOption<Tuple<string, int>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                FSharpOption<string> workId = HostProduction.resolveWorkId(ir, kv.Key);
                // A null FSharpOption is F#'s None, and a JSON null value arrives as a null
                // JsonNode; either yields None.
                if (workId != null && kv.Value != null)
                {
                    // GetValue<int> throws for strings, non-integral numbers or out-of-range
                    // values; the catch turns any such exception into None.
                    try
                    {
                        return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(workId.Value, kv.Value.GetValue<int>()));
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                return null;
            }
        }

        internal sealed partial class WorkIdSetParser : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<int, FSharpSet<string>>>>
        {
            /// <summary>
            /// Project IR used to resolve entry keys to work ids.
            /// </summary>
            public ControlProjectIr ir;

            internal WorkIdSetParser(ControlProjectIr ir)
            {
                this.ir = ir;
            }
        }

        /// <summary>
        /// True only for a work whose Id equals wid exactly, whose SystemKind is ActiveSystem, and
        /// which is not an origin work.
        /// </summary>
        internal sealed class MatchNonOriginWork : FSharpFunc<IrWork, bool>
        {
            public string wid;

            internal MatchNonOriginWork(string wid)
            {
                this.wid = wid;
            }

            public override bool Invoke(IrWork w)
            {
                if (string.Equals(w.Id, wid) && w.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer))
                {
                    return !w.IsOriginWork;
                }
                return false;
            }
        }

        /// <summary>
        /// For a given id, walks ir.Works in order and stops at the first work that satisfies
        /// MatchNonOriginWork; an empty work list gives false.
        /// </summary>
        internal sealed class HasNonOriginWork : FSharpFunc<string, bool>
        {
            public ControlProjectIr ir;

            internal HasNonOriginWork(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override bool Invoke(string wid)
            {
                return ListModule.Exists<IrWork>(new MatchNonOriginWork(wid), ir.Works);
            }
        }

        /// <summary>
        /// Same id and ActiveSystem test as MatchNonOriginWork, but origin works also count.
        /// </summary>
        internal sealed class MatchActiveSystemWork : FSharpFunc<IrWork, bool>
        {
            public string wid;

            internal MatchActiveSystemWork(string wid)
            {
                this.wid = wid;
            }

            public override bool Invoke(IrWork w)
            {
                if (string.Equals(w.Id, wid))
                {
                    return w.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// <summary>
        /// True when any work in ir.Works has this id and belongs to the active system, whether or
        /// not it is an origin work.
        /// </summary>
        internal sealed class HasActiveSystemWork : FSharpFunc<string, bool>
        {
            public ControlProjectIr ir;

            internal HasActiveSystemWork(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override bool Invoke(string wid)
            {
                return ListModule.Exists<IrWork>(new MatchActiveSystemWork(wid), ir.Works);
            }
        }

        /// <summary>
        /// True when the work has at least one call binding.
        /// </summary>
        internal sealed class HasCallBindings : FSharpFunc<IrWork, bool>
        {
            internal HasCallBindings()
            {
            }

            public override bool Invoke(IrWork w)
            {
                return !w.CallBindings.IsEmpty;
            }

            internal static readonly HasCallBindings Default = new HasCallBindings();
        }

        /// <summary>
        /// Delegates to the captured topology, which is queried by work Id only.
        /// </summary>
        internal sealed class HasOutgoingTransfer : FSharpFunc<IrWork, bool>
        {
            public PM.IrProductionTopology topo;

            internal HasOutgoingTransfer(PM.IrProductionTopology topo)
            {
                this.topo = topo;
            }

            public override bool Invoke(IrWork w)
            {
                return topo.HasOutgoingTransfer(w.Id);
            }
        }

        /// <summary>
        /// True when the work has at least one token operation.
        /// </summary>
        internal sealed class HasTokenOps : FSharpFunc<IrWork, bool>
        {
            internal HasTokenOps()
            {
            }

            public override bool Invoke(IrWork w)
            {
                return !w.TokenOps.IsEmpty;
            }

            internal static readonly HasTokenOps Default = new HasTokenOps();
        }

        /// <summary>
        /// Matches rules that IsHardFaultCause accepts and whose scan range contains sIdx, with
        /// both ends inclusive. From 10 to 12 matches scans 10, 11 and 12, not 13.
        /// </summary>
        internal sealed class MatchesFaultRange : FSharpFunc<FaultInjectionRule, bool>
        {
            public int sIdx;

            internal MatchesFaultRange(int sIdx)
            {
                this.sIdx = sIdx;
            }

            public override bool Invoke(FaultInjectionRule r)
            {
                return HostProduction.IsHardFaultCause(r) && sIdx >= r.FromScanValue && sIdx <= r.ToScanValue;
            }
        }

        /// <summary>
        /// True when at least one rule matches the scan; an empty rule list gives false.
        /// </summary>
        internal sealed class AnyFaultRuleMatches : FSharpFunc<int, bool>
        {
            public FSharpList<FaultInjectionRule> faultRules;

            internal AnyFaultRuleMatches(FSharpList<FaultInjectionRule> faultRules)
            {
                this.faultRules = faultRules;
            }

            public override bool Invoke(int sIdx)
            {
                return ListModule.Exists<FaultInjectionRule>(new MatchesFaultRange(sIdx), faultRules);
            }
        }

        /// <summary>
        /// Maps a rule to its ToScanValue plus 2, so a rule ending at scan 12 yields 14.
        /// </summary>
        internal sealed class FaultRuleEndOffset : FSharpFunc<FaultInjectionRule, int>
        {
            internal FaultRuleEndOffset()
            {
            }

            public override int Invoke(FaultInjectionRule r)
            {
                return r.ToScanValue + 2;
            }

            internal static readonly FaultRuleEndOffset Default = new FaultRuleEndOffset();
        }

        /// <summary>
        /// Three-argument closure, called with scan index, a just-cleared flag and the base frame,
        /// that returns the frame to use for that scan.
        /// </summary>
        internal sealed class ApplyFaultFrame : OptimizedClosures.FSharpFunc<int, bool, PM.ProductionScanFrame, PM.ProductionScanFrame>
        {
            public FSharpList<FaultInjectionRule> faultRules;

            internal ApplyFaultFrame(FSharpList<FaultInjectionRule> faultRules)
            {
                this.faultRules = faultRules;
            }

            public override PM.ProductionScanFrame Invoke(int sIdx, bool justCleared, PM.ProductionScanFrame baseFrame)
            {
                // Fault injections are applied first, whether or not the scan was just cleared.
                PM.ProductionScanFrame injected = HostProduction.applyFaultInjections(sIdx, faultRules, baseFrame);
                // Without a clear, the injected frame is returned as is.
                if (!justCleared)
                {
                    return injected;
                }
                // A frame without V2 data gets defaultFrameV2, so after a clear the result always
                // carries a V2 section.
                PM.ProductionScanFrameV2 v2 = injected.V2Opt != null ? injected.V2Opt.Value : PM.defaultFrameV2;
                // Copies every V2 field positionally except the one between CarryInFault and
                // AlarmReset, which is set to true. The argument order must match the constructor
                // exactly, or fields would be silently swapped.
                PM.ProductionScanFrameV2 clearedV2 = new PM.ProductionScanFrameV2(v2.StartMsOpt, v2.EndMsOpt, v2.SourceIdOpt, v2.SourceEpochOpt, v2.SourceSeqOpt, v2.PayloadHashOpt, v2.EnableDedupe, v2.SampleValid, v2.SourceGap, v2.GapReasonOpt, v2.PlannedStop, v2.CarryInFault, true, v2.AlarmReset, v2.ActiveGoingOverride, v2.PostBarrierTransfer, v2.ExitAtStart, v2.StationCompletionsDelta, v2.AdmittedRoots, v2.AdoptedPrepWorkIds, v2.PhysicalPartKeyByRoot, v2.BatchRootsByRep, v2.UnverifiedReedUnits, v2.BypassableFaultUnits, v2.ExplicitFaults);
                // Rebuilds the frame with every field of the injected frame copied and only V2Opt
                // replaced by the cleared copy.
                return new PM.ProductionScanFrame(injected.Scan, injected.TimeMs, injected.ScanPeriodMs, injected.Works, injected.MergedSubRoots, injected.ExitedRoots, injected.DroppedRoots, injected.ProductKindByRoot, injected.SysStateOpt, injected.EstopActive, injected.ReedContradictions, injected.MechanicalJams, injected.SilentActuationStopOpt, FSharpOption<PM.ProductionScanFrameV2>.Some(clearedV2));
            }
        }

        /// <summary>
        /// Deferred producer: the node is read only when Invoke runs, and then yields a one-element
        /// sequence.
        /// </summary>
        internal sealed class SingleIntFromNode : FSharpFunc<Unit, IEnumerable<int>>
        {
            public JsonNode x;

            internal SingleIntFromNode(JsonNode x)
            {
                this.x = x;
            }

            public override IEnumerable<int> Invoke(Unit unitVar)
            {
                // GetValue<int> throws here if the node does not hold an int-convertible value, so
                // the exception surfaces at call time, not at construction.
                return SeqModule.Singleton<int>(x.GetValue<int>());
            }
        }

        internal sealed partial class UnhandledExceptionSeq : FSharpFunc<Exception, IEnumerable<int>>
        {
            /// <summary>
            /// Stateless, so callers use the shared Default below.
            /// </summary>
            internal UnhandledExceptionSeq()
            {
            }

            /// <summary>
            /// Shared instance; the class holds no fields.
            /// </summary>
            internal static readonly UnhandledExceptionSeq Default = new UnhandledExceptionSeq();
        }

        /// <summary>
        /// Exception handler that discards the exception and yields an empty sequence, so a failed
        /// read contributes no values.
        /// </summary>
        internal sealed class EmptyOnException : FSharpFunc<Exception, IEnumerable<int>>
        {
            internal EmptyOnException()
            {
            }

            public override IEnumerable<int> Invoke(Exception matchValue)
            {
                return SeqModule.Empty<int>();
            }

            internal static readonly EmptyOnException Default = new EmptyOnException();
        }

        /// <summary>
        /// Innermost link of a three-string curried chain: applies the last argument and returns
        /// the result.
        /// </summary>
        internal sealed class StringFuncWrapper : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncWrapper(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Middle link: applies the second string and wraps the remainder in StringFuncWrapper.
        /// </summary>
        internal sealed class PartialStringWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PartialStringWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new StringFuncWrapper(next);
            }
        }

        /// <summary>
        /// Outermost link: applies the first string and wraps the remainder in
        /// PartialStringWrapper, letting a string-to-string-to-string-to-string formatter be
        /// invoked in one step.
        /// </summary>
        internal sealed class CurriedStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal CurriedStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new PartialStringWrapper(next);
            }
        }

        /// <summary>
        /// Always returns Some of the interlock's expression, so even an empty or null Expr gives
        /// Some.
        /// </summary>
        internal sealed class InterlockExprOption : FSharpFunc<IrInterlockSpec, FSharpOption<string>>
        {
            internal InterlockExprOption()
            {
            }

            public override FSharpOption<string> Invoke(IrInterlockSpec ilk)
            {
                return FSharpOption<string>.Some(ilk.Expr);
            }

            internal static readonly InterlockExprOption Default = new InterlockExprOption();
        }

        /// <summary>
        /// Last link of a second three-string curried chain, kept separate from StringFuncWrapper;
        /// it forwards the final argument unchanged.
        /// </summary>
        internal sealed class PairStringFuncAdapter : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PairStringFuncAdapter(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the middle string and wraps the rest in PairStringFuncAdapter.
        /// </summary>
        internal sealed class PairStringPartialWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PairStringPartialWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new PairStringFuncAdapter(next);
            }
        }

        /// <summary>
        /// Applies the first string and wraps the rest in PairStringPartialWrapper.
        /// </summary>
        internal sealed class PairStringCurriedWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal PairStringCurriedWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new PairStringPartialWrapper(next);
            }
        }

        /// <summary>
        /// Matches a scalar binding against the captured entry's key by full name, by short name,
        /// or by dotted suffix of either.
        /// </summary>
        internal sealed class MatchesBindingKey : FSharpFunc<ScalarBinding, bool>
        {
            public KeyValuePair<string, JsonNode> Entry;

            internal MatchesBindingKey(KeyValuePair<string, JsonNode> entry)
            {
                this.Entry = entry;
            }

            public override bool Invoke(ScalarBinding b)
            {
                // Replace drops every ".variable." and ".observe." segment, so
                // "Line.variable.Speed" shortens to "Line.Speed".
                string shortName = b.QualifiedName.Replace(".variable.", ".").Replace(".observe.", ".");
                // For "Line.variable.Speed", the key "Line.variable.Speed" matches exactly,
                // "Line.Speed" matches the short name, and "variable.Speed" matches as a suffix.
                // Comparisons are ordinal and case-sensitive.
                if (string.Equals(b.QualifiedName, Entry.Key) || string.Equals(shortName, Entry.Key) || b.QualifiedName.EndsWith(string.Concat(".", Entry.Key), StringComparison.Ordinal))
                {
                    return true;
                }
                // The leading dot keeps partial segments out, so "Speed" matches "Line.Speed" but
                // "eed" does not.
                return shortName.EndsWith(string.Concat(".", Entry.Key), StringComparison.Ordinal);
            }
        }

        internal sealed partial class BindingMapParser : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<int, FSharpMap<string, ScalarValue>>>>
        {
            /// <summary>
            /// Candidate bindings that each JSON entry is matched against.
            /// </summary>
            public FSharpList<ScalarBinding> bindings;

            internal BindingMapParser(FSharpList<ScalarBinding> bindings)
            {
                this.bindings = bindings;
            }
        }
    }
}
