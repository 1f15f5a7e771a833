/*
 * Closures that F# collection functions call to resolve references in a package, each holding its
 * context in public fields. RefResolver and IdentifierEscaper bind fixed arguments to
 * QualifyWorkName and QuoteIdentifier. EndpointFlowResolver finds the flow an endpoint names by
 * trying flow keys longest first and then falling back to ResolveEndpointRef. EndpointRefResolver
 * rewrites a raw reference by trying local works, flow-scoped works and system-qualified forms in
 * turn, and quotes it as a path if none match. The collector closures append one captured
 * declaration to a list shared through an FSharpRef and yield an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// Resolves a raw reference against the active system.
        [Serializable]
        internal sealed class RefResolver : FSharpFunc<string, string>
        {
            public string sysName;
            public FSharpSet<string> sysDirectNameSet;
            public FSharpMap<string, string> uniqueFlowByWorkName;

            internal RefResolver(string sysName, FSharpSet<string> sysDirectNameSet, FSharpMap<string, string> uniqueFlowByWorkName)
            {
                this.sysName = sysName;
                this.sysDirectNameSet = sysDirectNameSet;
                this.uniqueFlowByWorkName = uniqueFlowByWorkName;
            }

            /// <summary>
            /// Passes the three captured values and the reference to QualifyWorkName, so one
            /// context can be applied to many references as a plain F# function.
            /// </summary>
            public override string Invoke(string rawRef) =>
                QualifyWorkName(sysName, sysDirectNameSet, uniqueFlowByWorkName, rawRef);
        }

        /// Picks the flow whose work set contains the remainder of the reference.
        [Serializable]
        internal sealed class FlowWorkMatcher : FSharpFunc<KeyValuePair<string, FSharpSet<string>>, FSharpOption<FSharpChoice<string, Unit>>>
        {
            public string refText;

            internal FlowWorkMatcher(string refText)
            {
                this.refText = refText;
            }

            public override FSharpOption<FSharpChoice<string, Unit>> Invoke(KeyValuePair<string, FSharpSet<string>> kv)
            {
                // The "SystemScope" entry is never matched. The trailing dot keeps key "Line1"
                // from matching "Line10.Pick". Example: key "Line1", refText "Line1.Pick" gives
                // rest "Pick", and if the set holds "Pick" the result is Choice1Of2("Line1").
                if (!string.Equals(kv.Key, "SystemScope") && refText.StartsWith(kv.Key + ".", StringComparison.Ordinal))
                {
                    var rest = refText.Substring(kv.Key.Length + 1);
                    if (kv.Value.Contains(rest))
                        return FSharpOption<FSharpChoice<string, Unit>>.Some(FSharpChoice<string, Unit>.NewChoice1Of2(kv.Key));
                    // The prefix matched but the work is not in this flow's set, so None lets
                    // TryPick move on to the next entry.
                    return null;
                }
                return null;
            }
        }

        /// Orders flow entries by descending key length.
        [Serializable]
        internal sealed class FlowEntryLengthComparer : OptimizedClosures.FSharpFunc<KeyValuePair<string, FSharpSet<string>>, KeyValuePair<string, FSharpSet<string>>, int>
        {
            /// <summary>
            /// Stateless, so one shared instance serves every sort.
            /// </summary>
            internal static readonly FlowEntryLengthComparer ByKeyLength = new FlowEntryLengthComparer();

            /// <summary>
            /// The arguments are compared in reverse, which sorts longer keys first: "Line10" (6)
            /// comes before "Line1" (5). With that order, a flow whose name extends another flow's
            /// name is tried before the shorter one.
            /// </summary>
            public override int Invoke(KeyValuePair<string, FSharpSet<string>> a, KeyValuePair<string, FSharpSet<string>> b) =>
                b.Key.Length.CompareTo(a.Key.Length);
        }

        /// Finds the flow an endpoint item refers to; exit items are skipped.
        [Serializable]
        internal sealed class EndpointFlowResolver : FSharpFunc<EndpointItem, FSharpOption<FSharpChoice<string, Unit>>>
        {
            public string sysName;
            public FSharpMap<string, FSharpSet<string>> flowWorkNamesByFlow;
            public FSharpSet<string> sysDirectNameSet;
            public FSharpMap<string, string> uniqueFlowByWorkName;

            internal EndpointFlowResolver(string sysName, FSharpMap<string, FSharpSet<string>> flowWorkNamesByFlow, FSharpSet<string> sysDirectNameSet, FSharpMap<string, string> uniqueFlowByWorkName)
            {
                this.sysName = sysName;
                this.flowWorkNamesByFlow = flowWorkNamesByFlow;
                this.sysDirectNameSet = sysDirectNameSet;
                this.uniqueFlowByWorkName = uniqueFlowByWorkName;
            }

            public override FSharpOption<FSharpChoice<string, Unit>> Invoke(EndpointItem it)
            {
                // Exit items are never given a flow and yield None.
                if (it.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
                    return null;
                // Trims the text and strips a leading "sysName." prefix. With sysName "Plant", "
                // Plant.Line1.Pick " becomes "Line1.Pick". Text without that prefix is used
                // trimmed but otherwise unchanged.
                var trimmed = it.Ref.Trim();
                var refText = trimmed.StartsWith(sysName + ".", StringComparison.Ordinal)
                    ? trimmed.Substring(sysName.Length + 1)
                    : trimmed;
                // Flow entries are sorted longest key first, and TryPick stops at the first flow
                // whose prefix and work set both match.
                var picked = SeqModule.TryPick(
                    new FlowWorkMatcher(refText),
                    SeqModule.SortWith(FlowEntryLengthComparer.ByKeyLength, flowWorkNamesByFlow));
                if (picked != null)
                    return FSharpOption<FSharpChoice<string, Unit>>.Some(picked.Value);
                // Runs only when no flow prefix matched, including references that contain no dot.
                return ResolveEndpointRef(flowWorkNamesByFlow, sysDirectNameSet, uniqueFlowByWorkName, refText, null);
            }
        }

        [Serializable]
        internal sealed class NonEmptyStringTest2 : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Stateless shared instance.
            /// </summary>
            internal static readonly NonEmptyStringTest2 NonEmpty = new NonEmptyStringTest2();

            /// <summary>
            /// True for every string except exactly "". Whitespace-only strings count as non-empty,
            /// and null also gives true because static string.Equals(null, "") is false.
            /// </summary>
            public override bool Invoke(string s) => !string.Equals(s, "");
        }

        /// <summary>
        /// Runs as a delayed sequence body. Each invocation appends the captured zone mutex again,
        /// so invoking it twice adds it twice. It yields no system declarations.
        /// </summary>
        [Serializable]
        internal sealed class ZoneMutexCollector : FSharpFunc<Unit, IEnumerable<SystemDecl>>
        {
            public ZoneMutexDecl zoneMutex;
            /// <summary>
            /// The list sits behind an FSharpRef so that every collector built over the same ref
            /// appends to one list.
            /// </summary>
            public FSharpRef<List<ZoneMutexDecl>> zoneMutexes;

            internal ZoneMutexCollector(ZoneMutexDecl zoneMutex, FSharpRef<List<ZoneMutexDecl>> zoneMutexes)
            {
                this.zoneMutex = zoneMutex;
                this.zoneMutexes = zoneMutexes;
            }

            public override IEnumerable<SystemDecl> Invoke(Unit unitVar)
            {
                zoneMutexes.contents.Add(zoneMutex);
                return SeqModule.Empty<SystemDecl>();
            }
        }

        /// <summary>
        /// Same pattern as ZoneMutexCollector, for mutex pairs. Each invocation appends once and
        /// yields nothing.
        /// </summary>
        [Serializable]
        internal sealed class MutexPairCollector : FSharpFunc<Unit, IEnumerable<SystemDecl>>
        {
            public MutexPair mutexPair;
            public FSharpRef<List<MutexPair>> mutexPairs;

            internal MutexPairCollector(MutexPair mutexPair, FSharpRef<List<MutexPair>> mutexPairs)
            {
                this.mutexPair = mutexPair;
                this.mutexPairs = mutexPairs;
            }

            public override IEnumerable<SystemDecl> Invoke(Unit unitVar)
            {
                mutexPairs.contents.Add(mutexPair);
                return SeqModule.Empty<SystemDecl>();
            }
        }

        [Serializable]
        internal sealed class ChainedStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunc;

            internal ChainedStringFunc(FSharpFunc<string, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            /// <summary>
            /// Forwards the argument unchanged to the wrapped function.
            /// </summary>
            public override string Invoke(string arg) => innerFunc.Invoke(arg);
        }

        [Serializable]
        internal sealed class CurriedStringFunc6 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> outerFunc;

            internal CurriedStringFunc6(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                this.outerFunc = outerFunc;
            }

            /// <summary>
            /// Applying the first argument calls outerFunc and wraps the partial result, so the
            /// second argument later goes to that result.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg) =>
                new ChainedStringFunc(outerFunc.Invoke(arg));
        }

        /// Parses a strictly positive integer.
        [Serializable]
        internal sealed class PositiveIntParser : FSharpFunc<string, FSharpOption<int>>
        {
            /// <summary>
            /// Stateless shared instance.
            /// </summary>
            internal static readonly PositiveIntParser Parser = new PositiveIntParser();

            public override FSharpOption<int> Invoke(string rawDim)
            {
                // Parses after trimming, using the invariant culture and NumberStyles.Integer,
                // which accepts a leading sign. " 12 " gives Some 12. "0", "-3", "abc" and values
                // beyond int range give None. A null input fails at Trim.
                if (int.TryParse(rawDim.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) && n > 0)
                    return FSharpOption<int>.Some(n);
                return null;
            }
        }

        [Serializable]
        internal sealed class IdentifierEscaper : FSharpFunc<string, string>
        {
            public FSharpSet<string> reservedWords;

            internal IdentifierEscaper(FSharpSet<string> reservedWords)
            {
                this.reservedWords = reservedWords;
            }

            /// <summary>
            /// Binds the reserved-word set to QuoteIdentifier, so each call quotes one identifier
            /// against that set.
            /// </summary>
            public override string Invoke(string raw) => QuoteIdentifier(reservedWords, raw);
        }

        /// Resolves a "flow.work" reference against one flow entry.
        [Serializable]
        internal sealed class SystemFlowRefMatcher : FSharpFunc<KeyValuePair<string, FSharpSet<string>>, FSharpOption<string>>
        {
            public FSharpSet<string> reservedWords;
            public string refText;

            internal SystemFlowRefMatcher(FSharpSet<string> reservedWords, string refText)
            {
                this.reservedWords = reservedWords;
                this.refText = refText;
            }

            public override FSharpOption<string> Invoke(KeyValuePair<string, FSharpSet<string>> kv)
            {
                // Example: key "Line1", refText "Line1.Pick[2]" passes "Pick[2]" to
                // TryResolveIndexedWork against that flow's works. If a work w comes back, the
                // result is QuoteIdentifier("Line1") + "." + w.
                var prefix = kv.Key + ".";
                if (refText.StartsWith(prefix, StringComparison.Ordinal))
                {
                    var work = TryResolveIndexedWork(reservedWords, kv.Value, refText.Substring(prefix.Length));
                    // The remainder did not resolve to a work in this flow, so None lets the next,
                    // shorter flow key be tried.
                    if (work == null)
                        return null;
                    return FSharpOption<string>.Some(QuoteIdentifier(reservedWords, kv.Key) + "." + work.Value);
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class FlowEntryLengthOrderer : OptimizedClosures.FSharpFunc<KeyValuePair<string, FSharpSet<string>>, KeyValuePair<string, FSharpSet<string>>, int>
        {
            internal static readonly FlowEntryLengthOrderer ByKeyLength = new FlowEntryLengthOrderer();

            /// <summary>
            /// Same descending key-length order as FlowEntryLengthComparer. EndpointRefResolver
            /// uses this one.
            /// </summary>
            public override int Invoke(KeyValuePair<string, FSharpSet<string>> a, KeyValuePair<string, FSharpSet<string>> b) =>
                b.Key.Length.CompareTo(a.Key.Length);
        }

        [Serializable]
        internal sealed class WorkNameSelector2 : FSharpFunc<WorkDecl, string>
        {
            internal static readonly WorkNameSelector2 ByName = new WorkNameSelector2();

            /// <summary>
            /// Projects a work to its name so a name set can be built from a system's works.
            /// </summary>
            public override string Invoke(WorkDecl w) => w.Name;
        }

        [Serializable]
        internal sealed class ApiNameMatcher : FSharpFunc<ApiDecl, bool>
        {
            public string tail;

            internal ApiNameMatcher(string tail)
            {
                this.tail = tail;
            }

            /// <summary>
            /// Exact, case-sensitive match of the API name against the whole tail.
            /// </summary>
            public override bool Invoke(ApiDecl a) => string.Equals(a.Name, tail);
        }

        [Serializable]
        internal sealed class WorkDeclNameSelector : FSharpFunc<WorkDecl, string>
        {
            internal static readonly WorkDeclNameSelector ByName = new WorkDeclNameSelector();

            /// <summary>
            /// Projects a work to its name for FlowRefResolver's per-flow set.
            /// </summary>
            public override string Invoke(WorkDecl w) => w.Name;
        }

        /// Resolves "flow.work" inside a system-qualified reference.
        [Serializable]
        internal sealed class FlowRefResolver : FSharpFunc<FlowDecl, FSharpOption<string>>
        {
            public FSharpSet<string> reservedWords;
            public string sysPart;
            public string tail;

            internal FlowRefResolver(FSharpSet<string> reservedWords, string sysPart, string tail)
            {
                this.reservedWords = reservedWords;
                this.sysPart = sysPart;
                this.tail = tail;
            }

            public override FSharpOption<string> Invoke(FlowDecl f)
            {
                var prefix = f.Name + ".";
                // The flow name must be followed by a dot. The work-name set is rebuilt from
                // f.Works on every call that passes this check.
                if (tail.StartsWith(prefix, StringComparison.Ordinal))
                {
                    var workNames = new FSharpSet<string>(ListModule.Map(WorkDeclNameSelector.ByName, f.Works));
                    var work = TryResolveIndexedWork(reservedWords, workNames, tail.Substring(prefix.Length));
                    if (work == null)
                        return null;
                    // sysPart is used exactly as passed, already quoted and possibly carrying an
                    // index, so the result reads "sys.flow.work".
                    return FSharpOption<string>.Some(sysPart + "." + QuoteIdentifier(reservedWords, f.Name) + "." + work.Value);
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class FlowNameLengthComparer : OptimizedClosures.FSharpFunc<FlowDecl, FlowDecl, int>
        {
            internal static readonly FlowNameLengthComparer ByNameLength = new FlowNameLengthComparer();

            /// <summary>
            /// Descending flow-name length, so a flow whose name extends another's is tried first.
            /// </summary>
            public override int Invoke(FlowDecl a, FlowDecl b) => b.Name.Length.CompareTo(a.Name.Length);
        }

        /// Resolves a reference prefixed with a system name (optionally indexed, "sys[..].").
        [Serializable]
        internal sealed class SystemRefResolver : FSharpFunc<SystemDecl, FSharpOption<string>>
        {
            public FSharpSet<string> reservedWords;
            public string refText;

            internal SystemRefResolver(FSharpSet<string> reservedWords, string refText)
            {
                this.reservedWords = reservedWords;
                this.refText = refText;
            }

            public override FSharpOption<string> Invoke(SystemDecl ts)
            {
                string pfx = null;
                string tail = null;
                // Indexed form. Example: ts.Name "Sys", refText "Sys[2].Work" gives ci = 5 and a
                // '.' at 6. pfx becomes QuoteIdentifier("Sys") + "[2]" and tail becomes "Work".
                if (refText.StartsWith(ts.Name + "[", StringComparison.Ordinal))
                {
                    var ci = refText.IndexOf(']', ts.Name.Length);
                    // Requires a ']' followed by a dot. If IndexOf finds no ']' it returns -1 and
                    // the test fails. An unclosed or dotless index leaves pfx null, and the
                    // plain-dot branch is not tried.
                    if (ci > ts.Name.Length && ci + 1 < refText.Length && refText[ci + 1] == '.')
                    {
                        pfx = QuoteIdentifier(reservedWords, ts.Name) + refText.Substring(ts.Name.Length, ci - ts.Name.Length + 1);
                        tail = refText.Substring(ci + 2);
                    }
                }
                else if (refText.StartsWith(ts.Name + ".", StringComparison.Ordinal))
                {
                    pfx = QuoteIdentifier(reservedWords, ts.Name);
                    tail = refText.Substring(ts.Name.Length + 1);
                }
                // The reference does not start with this system's name in either form, so the
                // next, shorter system name is tried.
                if (pfx == null)
                    return null;

                // An exact API name wins first, then a work of the system via
                // TryResolveIndexedWork, and then "flow.work" under one of its flows, trying
                // longer flow names first.
                var worksInTs = new FSharpSet<string>(ListModule.Map(WorkNameSelector2.ByName, ts.Works));
                if (ListModule.Exists(new ApiNameMatcher(tail), ts.Apis))
                    return FSharpOption<string>.Some(pfx + "." + QuoteIdentifier(reservedWords, tail));
                var work = TryResolveIndexedWork(reservedWords, worksInTs, tail);
                if (work != null)
                    return FSharpOption<string>.Some(pfx + "." + work.Value);
                return ListModule.TryPick(
                    new FlowRefResolver(reservedWords, pfx, tail),
                    ListModule.SortWith(FlowNameLengthComparer.ByNameLength, ts.Flows));
            }
        }

        [Serializable]
        internal sealed class SystemNameLengthComparer : OptimizedClosures.FSharpFunc<SystemDecl, SystemDecl, int>
        {
            internal static readonly SystemNameLengthComparer ByNameLength = new SystemNameLengthComparer();

            /// <summary>
            /// Descending system-name length, so "PlantA" is tried before "Plant" for "PlantA.X".
            /// </summary>
            public override int Invoke(SystemDecl a, SystemDecl b) => b.Name.Length.CompareTo(a.Name.Length);
        }

        /// Resolves a raw reference: quoted text stays, then local works, flow-scoped works,
        /// system-qualified references, and finally a quoted path.
        [Serializable]
        internal sealed class EndpointRefResolver : FSharpFunc<string, string>
        {
            public FSharpSet<string> reservedWords;
            public FSharpList<SystemDecl> allSys;
            public FSharpSet<string> localWorks;
            public FSharpMap<string, FSharpSet<string>> flowWorks;

            internal EndpointRefResolver(FSharpSet<string> reservedWords, FSharpList<SystemDecl> allSys, FSharpSet<string> localWorks, FSharpMap<string, FSharpSet<string>> flowWorks)
            {
                this.reservedWords = reservedWords;
                this.allSys = allSys;
                this.localWorks = localWorks;
                this.flowWorks = flowWorks;
            }

            public override string Invoke(string raw)
            {
                var trimmed = raw.Trim();
                // Text wrapped in double quotes is returned as written and is not resolved. A lone
                // '"' both starts and ends with a quote, so it is returned too.
                if (trimmed.StartsWith("\"", StringComparison.Ordinal) && trimmed.EndsWith("\"", StringComparison.Ordinal))
                    return trimmed;
                // Rvelteria order matters. Local works shadow flow-scoped ones, and those shadow
                // system-qualified ones. Only when all of them fail is the text quoted as a path.
                var local = TryResolveIndexedWork(reservedWords, localWorks, trimmed);
                if (local != null)
                    return local.Value;
                // Tries flow entries longest key first. The first flow whose prefix and work both
                // resolve gives the "flow.work" result.
                var scoped = SeqModule.TryPick(
                    new SystemFlowRefMatcher(reservedWords, trimmed),
                    SeqModule.SortWith(FlowEntryLengthOrderer.ByKeyLength, flowWorks));
                if (scoped != null)
                    return scoped.Value;
                // Systems are tried longest name first, so a system whose name extends another's
                // claims the reference first.
                var qualified = ListModule.TryPick(
                    new SystemRefResolver(reservedWords, trimmed),
                    ListModule.SortWith(SystemNameLengthComparer.ByNameLength, allSys));
                if (qualified != null)
                    return qualified.Value;
                // Reached only when every resolution above returned None.
                return QuotePath(reservedWords, trimmed);
            }
        }

        /// Renders an endpoint item with its role prefix.
        [Serializable]
        internal sealed class EndpointRefFormatter : FSharpFunc<EndpointItem, string>
        {
            public FSharpFunc<string, string> fmtRefFn;

            internal EndpointRefFormatter(FSharpFunc<string, string> fmtRefFn)
            {
                this.fmtRefFn = fmtRefFn;
            }

            public override string Invoke(EndpointItem it)
            {
                // The reference is formatted first. The role tag then selects the prefix: drop and
                // clone get a keyword, and every other role is rendered bare.
                var t = fmtRefFn.Invoke(it.Ref);
                switch (it.Role.Tag)
                {
                    case EndpointRole.Tags.DropRole:
                        return "drop " + t;
                    case EndpointRole.Tags.CloneRole:
                        return "clone " + t;
                    default:
                        return t;
                }
            }
        }

        [Serializable]
        internal sealed partial class ForwardStringFunc : FSharpFunc<string, string>
        {
            /// <summary>
            /// Holds the wrapped string function that this class forwards to.
            /// </summary>
            public FSharpFunc<string, string> Inner;

            internal ForwardStringFunc(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
        }
    }
}
