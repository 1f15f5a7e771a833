/*
 * Renders an SdfDocument as one canonical text string and returns whatever the caller-supplied
 * sha256Hex function produces for it. The first pass walks each system with its works, flows, flow
 * steps, variables, observes and apis. It gives each item a key, either its Uid when non-empty or
 * a path built from the parent key and list index, and records that key under several name
 * spellings in two ordinal dictionaries. The second pass appends a pipe-delimited description of
 * the project and its systems to a StringBuilder, handing both dictionaries to exprString,
 * resolveString and duc. All registration finishes before any rendering, so a lookup during
 * rendering can find items declared in later systems.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Index-based keys and rendering both follow list order, so reordering systems, works, flows
    /// or variables changes the hash even if the content is otherwise identical.
    /// </summary>
    internal static string computeSemanticHash(FSharpFunc<string, string> sha256Hex, SdfDocument sdf)
    {
        // Pairs each system with its list index through systemIdEntry; F# Map.ofList keeps the
        // last binding when two entries share a key.
        var idByUri = MapModule.OfList<string, string>(ListModule.MapIndexed<SystemDecl, Tuple<string, string>>(systemIdEntry(), sdf.Project.Systems));
        // Holds bare and dot-qualified names of systems, works, steps and apis, while the other
        // dictionary holds names with a "var:" or "obs:" prefix; both compare case-sensitively.
        var resolvedByUriLocal = new Dictionary<string, string>(StringComparer.Ordinal);
        var resolvedBySymbol = new Dictionary<string, string>(StringComparer.Ordinal);
        // Indexer assignment overwrites, so when two items share a spelling, the one visited last
        // wins.
        foreach (var sysEntry in ListModule.Indexed(sdf.Project.Systems))
        {
            var sysIndex = sysEntry.Item1;
            var sys = sysEntry.Item2;
            string sysQn;
            // A null and an empty Uid are treated alike; for example, a system at index 2 with no
            // Uid gets the key "sys#2".
            if (!string.IsNullOrEmpty(sys.Uid))
            {
                sysQn = sys.Uid;
            } else
            {
                sysQn = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("sys#%d")).Invoke(sysIndex);
            }

            var sysKey = sysQn;
            // Bare system names share this dictionary with bare work and step names, so a later
            // work with the same name replaces this entry.
            resolvedByUriLocal[sys.Name] = sysKey;
            // The unrolled list is used when it has entries; the same choice is repeated at
            // rendering time so keys and output see the same works.
            var nodes = sys.UnrolledWorks.IsEmpty ? sys.Works : sys.UnrolledWorks;
            foreach (var nodeEntry in ListModule.Indexed(nodes))
            {
                var nodeIndex = nodeEntry.Item1;
                var node = nodeEntry.Item2;
                string nodeQn;
                if (!string.IsNullOrEmpty(node.Uid))
                {
                    nodeQn = node.Uid;
                } else
                {
                    // For example, the first work of "sys#2" without a Uid becomes "sys#2/w#0".
                    nodeQn = FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s/w#%d")), sysKey, nodeIndex);
                }

                var nodeKey = nodeQn;
                resolvedByUriLocal[node.Name] = nodeKey;
                // The "System.Work" form stays distinct when a bare name is overwritten by a
                // same-named item elsewhere.
                resolvedByUriLocal[FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s")), sys.Name, node.Name)] = nodeKey;
            }

            foreach (var flowEntry in ListModule.Indexed(sys.Flows))
            {
                var flowIndex = flowEntry.Item1;
                var flowDecl = flowEntry.Item2;
                string flowQn;
                if (!string.IsNullOrEmpty(flowDecl.Uid))
                {
                    flowQn = flowDecl.Uid;
                } else
                {
                    // For example, the second flow of "sys#2" becomes "sys#2/f#1".
                    flowQn = FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s/f#%d")), sysKey, flowIndex);
                }

                var flowKey = flowQn;
                var steps = flowDecl.UnrolledWorks.IsEmpty ? flowDecl.Works : flowDecl.UnrolledWorks;
                foreach (var stepEntry in ListModule.Indexed(steps))
                {
                    var stepIndex = stepEntry.Item1;
                    var step = stepEntry.Item2;
                    string stepQn;
                    if (!string.IsNullOrEmpty(step.Uid))
                    {
                        stepQn = step.Uid;
                    } else
                    {
                        // Step keys nest under the flow key, for example "sys#2/f#1/w#3".
                        stepQn = FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s/w#%d")), flowKey, stepIndex);
                    }

                    var stepKey = stepQn;
                    resolvedByUriLocal[step.Name] = stepKey;
                    resolvedByUriLocal[FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s")), flowDecl.Name, step.Name)] = stepKey;
                    // Registers the three-part "System.Flow.Step" spelling as well, so a step can
                    // be reached by bare, flow-qualified or fully qualified name.
                    resolvedByUriLocal[FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s")), sys.Name, flowDecl.Name, step.Name)] = stepKey;
                }
            }

            foreach (var variableEntry in ListModule.Indexed(sys.Variables))
            {
                var variableIndex = variableEntry.Item1;
                var variable = variableEntry.Item2;
                // Variables ignore any Uid; their key is always index-based, for example
                // "sys#0/var#4".
                var varKey = FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s/var#%d")), sysKey, variableIndex);
                resolvedBySymbol[FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("var:%s.%s")), sys.Name, variable.Name)] = varKey;
                // The unqualified "var:Name" entry is overwritten by any later system declaring
                // the same variable name.
                resolvedBySymbol[PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("var:%s")).Invoke(variable.Name)] = varKey;
            }

            foreach (var observeEntry in ListModule.Indexed(sys.Observes))
            {
                var observeIndex = observeEntry.Item1;
                var observe = observeEntry.Item2;
                // Observes follow the variable scheme: an index key such as "sys#0/obs#1",
                // registered under a qualified and an unqualified "obs:" name.
                var observeKey = FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s/obs#%d")), sysKey, observeIndex);
                resolvedBySymbol[FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("obs:%s.%s")), sys.Name, observe.Name)] = observeKey;
                resolvedBySymbol[PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("obs:%s")).Invoke(observe.Name)] = observeKey;
            }

            foreach (var apiEntry in ListModule.Indexed(sys.Apis))
            {
                var apiIndex = apiEntry.Item1;
                var apiDecl = apiEntry.Item2;
                var apiKey = FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s/api#%d")), sysKey, apiIndex);
                // Apis are registered only in the "System.Api" form, never by bare name.
                resolvedByUriLocal[FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s")), sys.Name, apiDecl.Name)] = apiKey;
            }
        }

        // Built only after every name has been registered, so the resolver sees the complete map.
        FSharpFunc<string, string> documentKey = uriResolver(resolvedByUriLocal);
        var sb = new StringBuilder();
        // The fixed tag and language version lead the text, so a change to either changes every
        // hash.
        sb.Append("MELRONOR-SEMANTIC-1|").Append(sdf.LanguageVersion).Append("|").Append(sdf.Project.Uid).Append("|");
        var actKeys = ListModule.Map<string, string>(systemIdLookup(idByUri), sdf.Project.ActiveSystems);
        sb.Append("act=").Append(string.Join(",", actKeys)).Append("|");
        foreach (var product in sdf.Project.Products)
        {
            // Each product becomes one "prod(...)" segment with its fields joined by ";".
            sb.Append("prod(").Append(string.Join(";", ListModule.Map<ProductField, string>(productFieldString(), product.Fields))).Append(")|");
        }

        foreach (var sys in sdf.Project.Systems)
        {
            // The system header combines its Uid, its kind in %A formatting and its dimensions
            // joined by ",".
            sb.Append("S(").Append(sys.Uid).Append(":").Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<SystemKind, string>>(new PrintfFormat<FSharpFunc<SystemKind, string>, Unit, string, string, SystemKind>("%A")).Invoke(sys.Kind)).Append(":").Append(string.Join<int>(",", sys.Dimensions)).Append("){");
            foreach (var variable in sys.Variables)
            {
                // An absent F# option is null at runtime, so these checks write an empty segment
                // in its place.
                sb.Append("V=").Append(variable.cid).Append(":").Append(variable.cie != null ? variable.cie.Value : "").Append(":").Append(variable.cif != null ? variable.cif.Value : "").Append(";");
            }

            foreach (var obs in sys.Observes)
            {
                sb.Append("O=").Append(obs.cih).Append(":").Append(obs.cii != null ? obs.cii.Value : "").Append(":").Append(exprString(sdf, resolvedByUriLocal, resolvedBySymbol, obs.cij)).Append(";");
            }

            foreach (var api in sys.Apis)
            {
                // Two optional api fields pass through resolveString with the name map; absent
                // ones leave empty segments between the ":" separators.
                sb.Append("A=").Append(api.ciz != null ? api.ciz.Value : "").Append(":").Append(api.cjb).Append(":").Append(api.cja != null ? resolveString(resolvedByUriLocal, api.cja.Value) : "").Append(":").Append(api.cjc != null ? resolveString(resolvedByUriLocal, api.cjc.Value) : "").Append(":").Append(exprString(sdf, resolvedByUriLocal, resolvedBySymbol, api.cjd)).Append(";");
            }

            var rootSteps = sys.UnrolledWorks.IsEmpty ? sys.Works : sys.UnrolledWorks;
            // Root works are rendered under the label "root" together with the system's links,
            // mutexes and zone mutexes.
            duc(sdf, resolvedByUriLocal, resolvedBySymbol, documentKey, sb, "root", rootSteps, sys.Links, sys.Mutexes, sys.ZoneMutexes);
            foreach (var flow in sys.Flows)
            {
                // Uses the same choice as the root works: the clb list when it has entries,
                // otherwise cla.
                var workSteps = flow.clb.IsEmpty ? flow.cla : flow.clb;
                duc(sdf, resolvedByUriLocal, resolvedBySymbol, documentKey, sb, flow.ckx, workSteps, flow.clc, flow.cld, flow.cle);
            }

            sb.Append("}");
        }

        // The whole string is hashed once at the end; any change to it changes the result.
        return sha256Hex.Invoke(sb.ToString());
    }
}
