/*
 * Turns a parsed SdfDocument back into DS2 source text: a version header, then one project block
 * holding its products and one block per system, each with variables, observes, APIs, zone
 * mutexes, works, mutexes, links and flows, in that order. Every identifier goes through
 * QuoteIdentifier against one keyword set, so names that clash with DS2 words come out quoted.
 * References inside a system use a formatter from CreateRefFormatter built on that system's work
 * names, and each flow gets its own formatter built on its own works. All text goes into one
 * StringBuilder, and CRLF becomes LF before it is returned.
 */
using System;
using System.Linq;
using System.Text;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    // =========================================================================
    // DS2 source formatting
    // =========================================================================

    /// <summary>
    /// Reformat DS2 source from a parsed SdfDocument using canonical syntax.
    /// Produces human-readable DS2 text suitable for embedding in an AAS package.
    /// </summary>
    internal static string GenerateDs2Source(SdfDocument sdf)
    {
        var rk = CoreEngine.ReservedKeywordsFor(sdf.LanguageVersion);
        var reservedIdentifiers =
            new[] { "v1","v2","passive","origin","interlock","release",
                    "safe","zone_mutex","capacity","members","clone","exit",
                    "xor","mod","AND","OR","NOT","MOD","XOR" };
        // The F# set '+' is a union, so the fixed DS2 words are quoted even when the version's own
        // reserved list leaves them out.
        var keywords = new FSharpSet<string>(reservedIdentifiers) + rk;

        // One local quoting function means every name in the output is checked against the same
        // keyword set.
        string quote(string name) => QuoteIdentifier(keywords, name);

        // Used only by the variable branch below to pick between the type-first and colon
        // declaration forms.
        var primitiveTypes = ListModule.OfArray(new[] { "bool", "int32", "float32", "string" });

        var sb = new StringBuilder();
        // Emit header lines matching the SDF version
        sb.AppendLine(string.Equals(sdf.LanguageVersion, "ds2/v1") ? "ds2 v1;" : "ds2 v2;");
        sb.AppendLine();

        // ── Project ──────────────────────────────────────────────────────────
        sb.AppendLine($"project {quote(sdf.Project.Name)} {{");
        // v2 projects may carry an active systems list
        if (string.Equals(sdf.LanguageVersion, "ds2/v2") && !ListModule.IsEmpty(sdf.Project.ActiveSystems))
            sb.AppendLine($"    active {String.Join(", ", sdf.Project.ActiveSystems.Select(n => quote(n)))};");
        foreach (var prod in sdf.Project.Products)
        {
            sb.AppendLine($"    product {quote(prod.Name)} {{");
            foreach (var f in prod.Fields)
            {
                // Negation is stored inside the field name itself; Substring(8) removes the
                // eight-character "exclude " prefix, so "exclude Color" quotes only "Color" and
                // the prefix is written back unquoted.
                bool isNegated = f.Name.StartsWith("exclude ", StringComparison.Ordinal);
                var cleanName = isNegated ? f.Name.Substring(8) : f.Name;
                var prefix = isNegated ? "exclude " : "";
                var qn = quote(cleanName);
                // A TypeName starting with "= " holds only a value and is written after the name,
                // e.g. name Speed with "= 5" gives "Speed = 5;".
                if (f.TypeName.StartsWith("= ", StringComparison.Ordinal))
                    sb.AppendLine($"        {prefix}{qn} {f.TypeName};");
                else if (f.TypeName.Contains(" = ", StringComparison.Ordinal))
                {
                    // A "type = value" TypeName is split at the first " = ", and eqIdx + 3 skips
                    // that separator: "int32 = 3" for Speed gives "int32 Speed = 3;".
                    var eqIdx = f.TypeName.IndexOf(" = ", StringComparison.Ordinal);
                    var type = f.TypeName.Substring(0, eqIdx).Trim();
                    var value = f.TypeName.Substring(eqIdx + 3).Trim();
                    sb.AppendLine($"        {prefix}{type} {qn} = {value};");
                }
                else
                    sb.AppendLine($"        {prefix}{f.TypeName} {qn};");
            }
            sb.AppendLine("    }");
        }

        // ── Systems ──────────────────────────────────────────────────────────
        foreach (var sys in sdf.Project.Systems)
        {
            // v2 writes every system as "system"; only v1 spells out "passive system".
            string sysKind = string.Equals(sdf.LanguageVersion,
                    "ds2/v2") ? "system"
                : sys.Kind.Equals(SystemKind.PassiveSystem) ? "passive system"
                : "system";
            // The " active" marker is written only for v1, after the name and dimensions, since v2
            // lists active systems at project level instead.
            string activeKw = string.Equals(sdf.LanguageVersion,
                    "ds2/v2") ? ""
                : sys.Kind.Equals(SystemKind.ActiveSystem) ? " active" : "";

            // Build a lookup of flow name → set of work names declared in the flow.
            var flowWorkNames = MapModule.OfSeq(
                sys.Flows.Select(fd => Tuple.Create(fd.Name, new FSharpSet<string>(fd.Works.Select(w => w.Name)))));
            // The system-level formatter resolves references against this system's own works,
            // while flowWorkNames lets it recognise works declared inside flows.
            var sysWorkNames = new FSharpSet<string>(sys.Works.Select(w => w.Name));
            var refFormatter = CreateRefFormatter(keywords, sdf.Project.Systems, sysWorkNames, flowWorkNames);

            // An empty F# list has a null TailOrNull, so no brackets are written; dimensions [2;
            // 3] become "[2, 3]".
            var sysDimsStr = sys.Dimensions.TailOrNull == null ? "" : "[" + String.Join(", ", sys.Dimensions.Select(d => d.ToString())) + "]";
            sb.AppendLine($"    {sysKind} {quote(sys.Name)}{sysDimsStr}{activeKw} {{");

            // Variables.
            foreach (var v in sys.Variables)
            {
                // A None F# option is null at runtime, so the type pattern matches only when an
                // address is present.
                var addrStr = v.AddressOpt is FSharpOption<string> a ? $" at \"{a.Value}\"" : "";
                // The type-first form "variable int32 X" is chosen only with an initial value, no
                // address and a ContainsValue match against primitiveTypes; all other cases use
                // "variable X: type".
                var declStr =
                    v.InitialValueOpt != null && v.AddressOpt == null && ContainsValue(v.TypeName, v.TypeName, primitiveTypes)
                        ? $"variable {v.TypeName} {quote(v.Name)}"
                        : $"variable {quote(v.Name)}: {v.TypeName}";
                if (v.InitialValueOpt is FSharpOption<string> iv)
                {
                    var init = iv.Value;
                    // An initializer that ends in a block, with '{' after its first character and
                    // a closing '}', is written without a trailing semicolon; a '{' at index 0
                    // does not count.
                    if (init.IndexOf('{') > 0 && init.EndsWith("}", StringComparison.Ordinal))
                        sb.AppendLine($"        {declStr}{addrStr} = {init}");
                    else
                        sb.AppendLine($"        {declStr}{addrStr} = {init};");
                }
                else
                    sb.AppendLine($"        {declStr}{addrStr};");
            }

            // Observe declarations.
            foreach (var o in sys.Observes)
            {
                // A source expression starting with '{' is a block form written straight after the
                // name, with no type, address or semicolon, so the usual line is skipped.
                if (o.SourceExprOpt is FSharpOption<string> s0 && s0.Value.StartsWith("{", StringComparison.Ordinal))
                {
                    sb.AppendLine($"        observe {quote(o.Name)} {s0.Value}");
                    continue;
                }
                var addrStr = o.AddressOpt is FSharpOption<string> a ? $" at \"{a.Value}\"" : "";
                var srcStr = o.SourceExprOpt is FSharpOption<string> s ? $" = {s.Value}" : "";
                sb.AppendLine($"        observe {quote(o.Name)}: {o.TypeName}{addrStr}{srcStr};");
            }

            // API blocks.
            foreach (var api in sys.Apis)
            {
                // An API with a shortcut reference is written as a one-line alias, with "reset "
                // added before the reference when IsReset is set.
                if (api.ShortcutRef is FSharpOption<string> sr)
                {
                    var resetStr = api.IsReset ? "reset " : "";
                    sb.AppendLine($"        api {quote(api.Name)} = {resetStr}{refFormatter.Invoke(sr.Value)};");
                }
                else
                {
                    // When the API type names a project product, the shortcut and one-line forms
                    // below are ruled out and the block form is used.
                    bool typeResolvesToProduct = api.TypeNameOpt is FSharpOption<string> tn0 && HasProductNamed(sdf, tn0.Value);
                    // The v2 range shortcut needs no type name, both command and status present
                    // and different, and a status that is a single token after trimming; command
                    // "Cyl.Ext" and status "S1" become "Cyl.Ext .. S1", each formatted as a
                    // reference.
                    if (string.Equals(sdf.LanguageVersion,
                            "ds2/v2") &&
                        !typeResolvesToProduct &&
                        api.TypeNameOpt == null &&
                        api.CommandRef != null &&
                        api.StatusExprOpt != null &&
                        api.CommandRef.Value != api.StatusExprOpt.Value &&
                        !api.StatusExprOpt.Value.Trim().Contains(" "))
                    {
                        // v2 single-expression observe shortcut: api Name = CommandRef .. StatusExpr;
                        var resetStr = api.IsReset ? "reset " : "";
                        sb.AppendLine($"        api {quote(api.Name)} = {resetStr}{refFormatter.Invoke(api.CommandRef.Value)} .. {refFormatter.Invoke(api.StatusExprOpt.Value)};");
                    }
                    else if (api.CommandRef == null && api.StatusExprOpt == null && !typeResolvesToProduct)
                    {
                        // Bool api
                        var typeStr = api.TypeNameOpt != null ? api.TypeNameOpt.Value : "bool";
                        // With neither command nor status, the API is a one-line typed declaration
                        // whose type falls back to bool.
                        sb.AppendLine($"        api {quote(api.Name)}: {typeStr};");
                    }
                    else
                    {
                        // The block form covers every remaining case and writes whichever of
                        // command, observe and product are present.
                        sb.AppendLine($"        api {quote(api.Name)} {{");
                        if (api.CommandRef is FSharpOption<string> c)
                        {
                            var resetStr = api.IsReset ? "reset " : "";
                            sb.AppendLine($"            command {resetStr}{refFormatter.Invoke(c.Value)};");
                        }
                        if (api.StatusExprOpt is FSharpOption<string> s)
                        {
                            // A status holding a space after trimming is taken as an expression
                            // and written as is; a single token is formatted as a reference.
                            var status = s.Value.Trim().Contains(" ") ? s.Value : refFormatter.Invoke(s.Value);
                            sb.AppendLine($"            observe {status};");
                        }
                        if (api.TypeNameOpt is FSharpOption<string> tn)
                            sb.AppendLine($"            product {quote(tn.Value)};");
                        sb.AppendLine("        }");
                    }
                }
            }

            // ZoneMutex blocks (v2).
            foreach (var zm in sys.ZoneMutexes)
            {
                // Zone mutex members are references, so they go through the system formatter like
                // links and mutexes.
                sb.AppendLine($"        zone_mutex {quote(zm.Name)} {{");
                sb.AppendLine($"            capacity = {zm.Capacity};");
                sb.AppendLine($"            members = [{String.Join(", ", zm.Members.Select(refFormatter.Invoke))}];");
                sb.AppendLine("        }");
            }

            // Work declarations (named works).
            foreach (var w in sys.Works)
                AppendWorkDecl(sdf, keywords, sb, refFormatter, "        ", w);

            // Mutex declarations.
            foreach (var m in sys.Mutexes)
                sb.AppendLine($"        {refFormatter.Invoke(m.Left)} <|> {refFormatter.Invoke(m.Right)};");

            // Causal links.
            foreach (var l in sys.Links)
                sb.AppendLine($"        {FormatEndpoint(refFormatter, l.Source)} {l.Op.Symbol} {FormatEndpoint(refFormatter, l.Target)};");

            // Embedded flows.
            foreach (var f in sys.Flows)
            {
                var flowHeader = f.IsOrigin ? "origin flow" : "flow";
                // TryFind returns null for a missing flow, which falls back to an empty work set
                // rather than failing.
                var flowWorks = MapModule.TryFind(f.Name, flowWorkNames);
                var workNames = flowWorks != null ? flowWorks.Value : SetModule.Empty<string>();
                // A separate formatter per flow makes references inside the flow resolve against
                // that flow's own works instead of the system's.
                var flowRefFormatter = CreateRefFormatter(keywords, sdf.Project.Systems, workNames, flowWorkNames);
                // "origin flow" is written when IsOrigin is set; the flow body then follows in a
                // fixed order of zone mutexes, works, mutexes, then links.
                sb.AppendLine($"        {flowHeader} {quote(f.Name)} {{");
                foreach (var zm in f.ZoneMutexes)
                {
                    sb.AppendLine($"            zone_mutex {quote(zm.Name)} {{");
                    sb.AppendLine($"                capacity = {zm.Capacity};");
                    sb.AppendLine($"                members = [{String.Join(", ", zm.Members.Select(flowRefFormatter.Invoke))}];");
                    sb.AppendLine("            }");
                }
                foreach (var w in f.Works)
                    AppendWorkDecl(sdf, keywords, sb, flowRefFormatter, "            ", w);
                foreach (var m in f.Mutexes)
                    sb.AppendLine($"            {flowRefFormatter.Invoke(m.Left)} <|> {flowRefFormatter.Invoke(m.Right)};");
                foreach (var l in f.Links)
                    sb.AppendLine($"            {FormatEndpoint(flowRefFormatter, l.Source)} {l.Op.Symbol} {FormatEndpoint(flowRefFormatter, l.Target)};");
                sb.AppendLine("        }");
            }

            sb.AppendLine("    }");
        }

        // Closes the project block opened before the products, after every system has been
        // written.
        sb.AppendLine("}");
        // Normalise CRLF to LF for cross-platform consistency
        return sb.ToString().Replace("\r\n", "\n");
    }
}
