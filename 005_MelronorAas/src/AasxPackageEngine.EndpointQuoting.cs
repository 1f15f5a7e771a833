/*
 * Turns endpoint and mutex references into declaration text. It works out which flow a work name
 * belongs to, qualifies names, and quotes identifiers and dotted paths. QualifyWorkName,
 * ResolveEndpointRef and ExpandMutexDecls use the same lookup inputs: a set of names that sit
 * directly at system level, and a map from a work name to its one owning flow. ExpandMutexDecls
 * records each Left/Right pair in a per-flow list or the system list. QuoteIdentifier underlies
 * QuotePath and TryResolveIndexedWork, and FormatEndpoint renders endpoints through a function
 * such as the one CreateRefFormatter builds.
 */
using System;
using System.Linq;
using System.IO.Compression;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Trims the reference, drops a leading "sysName." prefix, and adds a flow only when one is
        /// known. Example with sysName "S": " S.Run " becomes "Run", and if the map holds Run -&gt;
        /// F1 the result is "F1.Run".
        /// </summary>
        internal static string QualifyWorkName(string sysName, FSharpSet<string> sysDirectNameSet, FSharpMap<string, string> uniqueFlowByWorkName, string rawRef) {
            string trimmed = rawRef.Trim();
            string prefix = sysName + ".";
            string stripped;
            if (trimmed.StartsWith(prefix, StringComparison.Ordinal)) {
                stripped = trimmed.Substring(prefix.Length);
            } else {
                stripped = trimmed;
            }

            string name = stripped;
            // Direct system names and names that already contain a dot are returned before the
            // flow lookup. A direct name therefore never gets a flow prefix, and a name is never
            // qualified twice.
            if (sysDirectNameSet.Contains(name) || name.Contains('.')) {
                return name;
            }

            FSharpOption<string> flowOpt = MapModule.TryFind<string, string>(name, uniqueFlowByWorkName);
            if ((object)flowOpt != null) {
                return flowOpt.Value + "." + name;
            }

            // A name with no known owning flow stays bare.
            return name;
        }

        /// <summary>
        /// Sorts a reference into flow scope (Choice1Of2 carrying the flow name) or system scope
        /// (Choice2Of2). Every path returns Some, so callers always get a scope. A reference with
        /// no resolvable flow falls back to system scope.
        /// </summary>
        internal static FSharpOption<FSharpChoice<string, Unit>> ResolveEndpointRef(FSharpMap<string, FSharpSet<string>> flowWorkNamesByFlow, FSharpSet<string> sysDirectNameSet, FSharpMap<string, string> uniqueFlowByWorkName, string r, Unit unitVar) {
            var dotIndex = r.IndexOf('.');
            // A dot at index 0 gives dotIndex 0, so a reference such as ".Run" takes the undotted
            // path below.
            if (dotIndex > 0) {
                var flowName = r.Substring(0, dotIndex);
                var workName = r.Substring(dotIndex + 1);
                FSharpOption<FSharpSet<string>> flowWorksOpt = MapModule.TryFind<string, FSharpSet<string>>(flowName, flowWorkNamesByFlow);
                if ((object)flowWorksOpt != null) {
                    FSharpSet<string> workNames = flowWorksOpt.Value;
                    // A flow literally named "SystemScope" is never accepted here. Example:
                    // "F1.Run" with F1 -> {Run} yields flow F1, but "SystemScope.Run" goes on to
                    // the checks below.
                    if (string.Equals(flowName, "SystemScope") ? false : workNames.Contains(workName)) {
                        return FSharpOption<FSharpChoice<string, Unit>>.Some(FSharpChoice<string, Unit>.NewChoice1Of2(flowName));
                    }
                }

                // When the flow/work split fails, the whole dotted string is tried as a direct
                // name and then as a key in the unique-flow map.
                if (sysDirectNameSet.Contains(r)) {
                    return FSharpOption<FSharpChoice<string, Unit>>.Some(FSharpChoice<string, Unit>.NewChoice2Of2((Unit)null));
                }

                FSharpOption<string> uniqueFlowOpt = MapModule.TryFind<string, string>(r, uniqueFlowByWorkName);
                if ((object)uniqueFlowOpt != null) {
                    var uniqueFlow = uniqueFlowOpt.Value;
                    return FSharpOption<FSharpChoice<string, Unit>>.Some(FSharpChoice<string, Unit>.NewChoice1Of2(uniqueFlow));
                }

                return FSharpOption<FSharpChoice<string, Unit>>.Some(FSharpChoice<string, Unit>.NewChoice2Of2((Unit)null));
            }

            if (sysDirectNameSet.Contains(r)) {
                return FSharpOption<FSharpChoice<string, Unit>>.Some(FSharpChoice<string, Unit>.NewChoice2Of2((Unit)null));
            }

            FSharpOption<string> flowOpt = MapModule.TryFind<string, string>(r, uniqueFlowByWorkName);
            if ((object)flowOpt != null) {
                var flow = flowOpt.Value;
                return FSharpOption<FSharpChoice<string, Unit>>.Some(FSharpChoice<string, Unit>.NewChoice1Of2(flow));
            }

            return FSharpOption<FSharpChoice<string, Unit>>.Some(FSharpChoice<string, Unit>.NewChoice2Of2((Unit)null));
        }

        /// <summary>
        /// Resolves the Left and Right sides of a mutex through their reference keys first, falling
        /// back to each element's trimmed value. If either side cannot be found, nothing is
        /// recorded and an empty sequence is returned.
        /// </summary>
        internal static IEnumerable<SystemDecl> ExpandMutexDecls(Dictionary<string, Tuple<string, JsonArray>> scdBySmId, string sysName, FSharpMap<string, FSharpSet<string>> flowWorkNamesByFlow, FSharpSet<string> sysDirectNameSet, FSharpMap<string, string> uniqueFlowByWorkName, Dictionary<string, List<MutexPair>> flowMutexes, List<MutexPair> sysMutexes, JsonArray mElems, FSharpOption<string> ownerFlowOpt, Unit unitVar) {
            FSharpOption<string> resolved = ResolveWorkFromKeys(scdBySmId, sysName, ownerFlowOpt, ExtractReferenceKeys(FindElementByIdShort(mElems, "Left")));
            FSharpOption<string> left;
            if ((object)resolved != null) {
                left = resolved;
            } else {
                left = FindTrimmedElementValue(mElems, "Left");
            }

            resolved = ResolveWorkFromKeys(scdBySmId, sysName, ownerFlowOpt, ExtractReferenceKeys(FindElementByIdShort(mElems, "Right")));
            FSharpOption<string> right;
            if ((object)resolved != null) {
                right = resolved;
            } else {
                right = FindTrimmedElementValue(mElems, "Right");
            }

            if ((object)left != null) {
                if ((object)right != null) {
                    var rightName = right.Value;
                    var leftName = left.Value;
                    if ((object)ownerFlowOpt != null) {
                        var ownerFlow = ownerFlowOpt.Value;
                        // Inside a flow, both names are normalised against that flow rather than
                        // qualified system-wide.
                        var pair = new MutexPair(NormalizeFlowRef(sysName, flowWorkNamesByFlow, ownerFlow, leftName), NormalizeFlowRef(sysName, flowWorkNamesByFlow, ownerFlow, rightName));
                        FSharpRef<List<MutexPair>> mutexes = new FSharpRef<List<MutexPair>>((List<MutexPair>)null);
                        IEnumerable<SystemDecl> empty;
                        List<MutexPair> existing;
                        // The first mutex seen for a flow creates its list and stores it in
                        // flowMutexes, so later calls for the same flow share one list.
                        if (flowMutexes.TryGetValue(ownerFlow, out existing)) {
                            mutexes.contents = existing;
                            empty = SeqModule.Empty<SystemDecl>();
                        } else {
                            mutexes.contents = new List<MutexPair>();
                            flowMutexes[ownerFlow] = mutexes.contents;
                            empty = SeqModule.Empty<SystemDecl>();
                        }

                        // The pair and the shared list are handed to a delayed sequence, so the
                        // collector does its work only when the caller enumerates the result.
                        return SeqModule.Append<SystemDecl>(empty, SeqModule.Delay<SystemDecl>(new MutexPairCollector(pair, mutexes)));
                    }

                    // With no owner flow, the pair is qualified and added to sysMutexes at once,
                    // not deferred.
                    sysMutexes.Add(new MutexPair(QualifyWorkName(sysName, sysDirectNameSet, uniqueFlowByWorkName, leftName), QualifyWorkName(sysName, sysDirectNameSet, uniqueFlowByWorkName, rightName)));
                    return SeqModule.Empty<SystemDecl>();
                }
            }

            return SeqModule.Empty<SystemDecl>();
        }

        /// <summary>
        /// Leaves an already double-quoted string as it is. A plain identifier (ASCII letters,
        /// digits, underscore or Hangul syllables, not starting with a digit) also stays bare
        /// unless it is a reserved word. Anything else is quoted, so "my work" gets quotes and a
        /// reserved word gets quotes too.
        /// </summary>
        internal static string QuoteIdentifier(FSharpSet<string> reservedWords, string raw) {
            if (raw.StartsWith("\"", StringComparison.Ordinal) ? raw.EndsWith("\"", StringComparison.Ordinal) : false) {
                return raw;
            }

            if (System.Text.RegularExpressions.Regex.IsMatch(raw, "^[A-Za-z_\uac00-\ud7a3][A-Za-z0-9_\uac00-\ud7a3]*$") ? !SetModule.Contains<string>(raw, reservedWords) : false) {
                return raw;
            }

            // Backslashes are escaped first, so the backslashes added for quotes, CR and LF are
            // not doubled.
            return "\"" + raw.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }

        /// <summary>
        /// Quotes each dot-separated segment on its own. A segment ending in one bracketed index
        /// keeps that index outside the quotes: F1.my work[2] becomes F1."my work"[2]. A fully
        /// quoted path is returned whole, even if it contains dots.
        /// </summary>
        internal static string QuotePath(FSharpSet<string> reservedWords, string raw) {
            string trimmed = raw.Trim();
            if (trimmed.StartsWith("\"", StringComparison.Ordinal) ? trimmed.EndsWith("\"", StringComparison.Ordinal) : false) {
                return trimmed;
            }

            string[] parts = trimmed.Split('.');
            if ((object)parts == null) {
                throw new ArgumentNullException("array");
            }

            string[] quoted = new string[parts.Length];
            for (int i = 0; i < quoted.Length; i++) {
                string part = parts[i];
                var match = System.Text.RegularExpressions.Regex.Match(part, "^([^\\[\\]]+)(\\[[^\\[\\]]+\\])$");
                string item;
                if (match.Success) {
                    item = QuoteIdentifier(reservedWords, match.Groups[1].Value) + match.Groups[2].Value;
                } else {
                    item = QuoteIdentifier(reservedWords, part);
                }

                quoted[i] = item;
            }

            return Microsoft.FSharp.Core.StringModule.Concat(".", quoted);
        }

        /// <summary>
        /// Matches a candidate against the known works, either exactly or as a known base name
        /// followed by one trailing [index]. Example: with Run in workSet, "Run[1]" gives "Run[1]".
        /// Returns null (None) when neither form matches.
        /// </summary>
        internal static FSharpOption<string> TryResolveIndexedWork(FSharpSet<string> reservedWords, FSharpSet<string> workSet, string cand) {
            if (workSet.Contains(cand)) {
                return FSharpOption<string>.Some(QuoteIdentifier(reservedWords, cand));
            }

            // The greedy base group means only the last bracket pair is taken as the index.
            var match = System.Text.RegularExpressions.Regex.Match(cand, "^(.+)(\\[[^\\[\\]]+\\])$");
            if (match.Success ? workSet.Contains(match.Groups[1].Value) : false) {
                return FSharpOption<string>.Some(QuoteIdentifier(reservedWords, match.Groups[1].Value) + match.Groups[2].Value);
            }

            return null;
        }

        /// <summary>
        /// The returned object is used directly as the string-to-string function that
        /// FormatEndpoint calls for each reference.
        /// </summary>
        internal static FSharpFunc<string, string> CreateRefFormatter(FSharpSet<string> reservedWords, FSharpList<SystemDecl> allSys, FSharpSet<string> localWorks, FSharpMap<string, FSharpSet<string>> flowWorks) {
            return new EndpointRefResolver(reservedWords, allSys, localWorks, flowWorks);
        }

        /// <summary>
        /// A single endpoint is rendered as its formatted reference, prefixed with "drop " or
        /// "clone " according to its role. A group is rendered as its formatted references joined
        /// in parentheses, for example "(a, b)". Any other endpoint case prints as "exit".
        /// </summary>
        internal static string FormatEndpoint(FSharpFunc<string, string> fmtRefFn, Endpoint ep) {
            if (ep is Endpoint.SingleEndpoint singleEndpoint) {
                EndpointItem item = singleEndpoint.Item;
                var formatted = fmtRefFn.Invoke(item.Ref);
                if (item.Role.IsDropRole) {
                    return "drop " + formatted;
                }

                if (item.Role.IsCloneRole) {
                    return "clone " + formatted;
                }

                return formatted;
            }

            if (ep is Endpoint.GroupEndpoint groupEndpoint) {
                FSharpList<EndpointItem> items = groupEndpoint.Item;
                FSharpList<string> refs = ListModule.Map<EndpointItem, string>(new EndpointRefFormatter(fmtRefFn), items);
                var joined = Microsoft.FSharp.Core.StringModule.Concat(", ", refs);
                return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("(%s)")).Invoke(joined);
            }

            return "exit";
        }
    }
}
