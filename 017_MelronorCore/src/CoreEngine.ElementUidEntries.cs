/*
 * Walks a fully resolved document and builds a flat, ordered list of element entries. Each entry
 * carries a kind, a dot-joined qualified name, an element UID and an arbitration UID. Project,
 * system and flow UIDs come from their declared Uid checked by ensureValidUid128; every other
 * element UID is computed from kind and qualified name by computeUid. Each arbitration UID is
 * computeUid over a signature string of the element's shape. The helpers dts, dtt and dtv pick or
 * rewrite UID strings, and dtu wraps rewrite tables into a WorkDecl function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {
    // ── v2.2 element-UID engine ────────────────────────────────────
    // Enumerates every addressable element of a fully-resolved SD document
    // in canonical depth-first order and returns one entry per element,
    // carrying its UID and its arbitration UID.
    //
    // Enumeration order:
    //   project → its products; per product → its fields (in order);
    //   per system (document order) → the system itself, then the system's
    //   own substructure in a fixed sub-order: variables → observes → APIs →
    //   kernel work → flows.
        public static partial class CoreEngine {
            /// <summary>
            /// Entries go into one mutable List, so the order of the appends below is the order of
            /// the returned list. Qualified names join parent and child with "%s.%s", e.g. project
            /// "P" and product "Q" give "P.Q".
            /// </summary>
            public static FSharpList<ElementUidEntry> collectElementEntries(SdfDocument sdf) {
                ProjectDecl project = sdf.Project;
                List<ElementUidEntry> entries = new List<ElementUidEntry>();
                // The project's own UID must already be declared; its arbitration signature is
                // just "project:" plus the name.
                string projectUid = ensureValidUid128("project", project.Name, project.Uid);
                entries.Add(new ElementUidEntry("project", project.Name, projectUid, computeUid("arbitration", ("project:" + project.Name))));
                // F# lists are walked head by head through TailOrNull until IsEmpty, which keeps
                // declaration order.
                for (FSharpList<ProductDecl> _enum = project.Products; !_enum.IsEmpty; _enum = _enum.TailOrNull) {
                    ProductDecl product = _enum.HeadOrDefault;
                    string productQualified = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>,Unit,string,string,System.Tuple<string, string>>("%s.%s")), project.Name, product.Name);
                    // The arbitration signature uses the project name and field count, not the
                    // product name. Two products in one project with equal field counts therefore
                    // get the same arbitration UID.
                    entries.Add(new ElementUidEntry("product", productQualified, computeUid("product", productQualified), computeUid("arbitration", FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>,Unit,string,string,System.Tuple<string, int>>("product:%s|fields=%d")), project.Name, product.Fields.Length))));
                    for (FSharpList<ProductField> _enum2 = product.Fields; !_enum2.IsEmpty; _enum2 = _enum2.TailOrNull) {
                        ProductField field = _enum2.HeadOrDefault;
                        // An ordinal "exclude " prefix (8 chars) is cut before trimming, e.g.
                        // "exclude  Red " becomes "Red" and yields "P.Q.Red". A field "Red" in the
                        // same product yields the same qualified name and UID.
                        string valueToken = (field.Name.StartsWith("exclude ", StringComparison.Ordinal) ? field.Name.Substring(8).Trim() : field.Name.Trim());
                        string tokenQualified = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>,Unit,string,string,System.Tuple<string, string>>("%s.%s")), productQualified, valueToken);
                        // The field signature holds the product's qualified name and the field
                        // type, not the token. Fields of one type in one product therefore share
                        // an arbitration UID.
                        entries.Add(new ElementUidEntry("token_field", tokenQualified, computeUid("token_field", tokenQualified), computeUid("arbitration", FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>,Unit,string,string,System.Tuple<string, string>>("token_field:%s|type=%s")), productQualified, field.TypeName))));
                    }
                }
                for (FSharpList<SystemDecl> _enum3 = project.Systems; !_enum3.IsEmpty; _enum3 = _enum3.TailOrNull) {
                    SystemDecl system = _enum3.HeadOrDefault;
                    string systemQualified = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>,Unit,string,string,System.Tuple<string, string>>("%s.%s")), project.Name, system.Name);
                    // Dimensions are joined with "x", so [3;4] gives "3x4" and an empty list gives
                    // "". Example signature: "system:P|kind=active|dims=3x4", which uses the
                    // project name rather than the system name.
                    entries.Add(new ElementUidEntry("system", systemQualified, ensureValidUid128("system", systemQualified, system.Uid), computeUid("arbitration", FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,Unit,string,string,System.Tuple<string, string, string>>("system:%s|kind=%s|dims=%s")), project.Name, (system.Kind.IsActiveSystem ? "active" : "passive"), string.Join("x", ListModule.Map(FSharpFunc<int, string>.FromConverter((dim) => {
                        return dim.ToString();
                    }), system.Dimensions))))));
                    for (FSharpList<VariableDecl> _enum4 = system.Variables; !_enum4.IsEmpty; _enum4 = _enum4.TailOrNull) {
                        VariableDecl variable = _enum4.HeadOrDefault;
                        string variableQualified = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>,Unit,string,string,System.Tuple<string, string>>("%s.%s")), systemQualified, variable.Name);
                        // A missing address option becomes "" through DefaultArg, leaving "addr="
                        // empty in the signature.
                        entries.Add(new ElementUidEntry("variable", variableQualified, computeUid("variable", variableQualified), computeUid("arbitration", FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,Unit,string,string,System.Tuple<string, string, string>>("variable:%s|type=%s|addr=%s")), systemQualified, variable.TypeName, Operators.DefaultArg(variable.AddressOpt, "")))));
                    }
                    for (FSharpList<ObserveDecl> _enum5 = system.Observes; !_enum5.IsEmpty; _enum5 = _enum5.TailOrNull) {
                        ObserveDecl observe = _enum5.HeadOrDefault;
                        string observeQualified = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>,Unit,string,string,System.Tuple<string, string>>("%s.%s")), systemQualified, observe.Name);
                        entries.Add(new ElementUidEntry("observe", observeQualified, computeUid("observe", observeQualified), computeUid("arbitration", FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,Unit,string,string,System.Tuple<string, string, string>>("observe:%s|type=%s|addr=%s")), systemQualified, observe.TypeName, Operators.DefaultArg(observe.AddressOpt, "")))));
                    }
                    for (FSharpList<ApiDecl> _enum6 = system.Apis; !_enum6.IsEmpty; _enum6 = _enum6.TailOrNull) {
                        ApiDecl api = _enum6.HeadOrDefault;
                        string apiQualified = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>,Unit,string,string,System.Tuple<string, string>>("%s.%s")), systemQualified, api.Name);
                        // F# None is null at runtime, so ?? falls back to ShortcutRef when
                        // CommandRef is None. DefaultArg then yields "" when both are None.
                        entries.Add(new ElementUidEntry("api", apiQualified, computeUid("api", apiQualified), computeUid("arbitration", FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,Unit,string,string,System.Tuple<string, string, string>>("api:%s|cmd=%s|obs=%s")), systemQualified, Operators.DefaultArg(api.CommandRef ?? api.ShortcutRef, ""), Operators.DefaultArg(api.StatusExprOpt, "")))));
                    }
                    // For an F# list, TailOrNull is null only on the empty list, so the declared
                    // Works are used when UnrolledWorks is empty. dtp receives the same entries
                    // list between the API and flow loops.
                    dtp(entries, systemQualified, system.UnrolledWorks.TailOrNull == null ? system.Works : system.UnrolledWorks);
                    for (FSharpList<FlowDecl> _enum7 = system.Flows; !_enum7.IsEmpty; _enum7 = _enum7.TailOrNull) {
                        FlowDecl flow = _enum7.HeadOrDefault;
                        string flowQualified = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>,Unit,string,string,System.Tuple<string, string>>("%s.%s")), systemQualified, flow.Name);
                        // %b prints "true" or "false", e.g. "flow:P.S.F|origin=true|links=2".
                        entries.Add(new ElementUidEntry("flow", flowQualified, ensureValidUid128("flow", flowQualified, flow.Uid), computeUid("arbitration", FSharpFunc<string, bool>.InvokeFast<int, string>(PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<bool, FSharpFunc<int, string>>>,Unit,string,string,System.Tuple<string, bool, int>>("flow:%s|origin=%b|links=%d")), systemQualified, flow.IsOrigin, flow.Links.Length))));
                        // The same unrolled-or-declared choice is made for each flow's works,
                        // scoped under the flow's qualified name and handed over right after that
                        // flow's entry.
                        dtp(entries, flowQualified, flow.UnrolledWorks.TailOrNull == null ? flow.Works : flow.UnrolledWorks);
                    }
                }
                // The List is copied into an F# list in the same order.
                return SeqModule.ToList<ElementUidEntry>(entries);
            }
            /// <summary>
            /// Returns the rebound UID only when the (kind, qname) key exists and maps to a
            /// non-empty string. A missing key, null or "" falls back to currentUid.
            /// </summary>
            internal static string dts(Dictionary<Tuple<string, string>, string> reboundUidByCurKey, string kind, string qname, string currentUid) {
                string entityUid;
                if (reboundUidByCurKey.TryGetValue(new Tuple<string, string>(kind, qname), out entityUid) && !string.IsNullOrEmpty(entityUid)) {
                    return entityUid;
                }
                return currentUid;
            }
            /// <summary>
            /// With a Uid of at least 16 chars, the 12 chars from index 4 are the old short hash.
            /// If s ends with ':' or '_' followed by that hash, only the hash is replaced by sh and
            /// the separator is kept. Example: s "ref:0123456789ab" with that old hash and sh
            /// "ffffffffffff" gives "ref:ffffffffffff". A shorter or empty Uid leaves s unchanged.
            /// </summary>
            internal static string dtt(WorkDecl w, string sh, string s) {
                if (!string.IsNullOrEmpty(w.Uid) && w.Uid.Length >= 16) {
                    // Safe to slice because the guard above ensures indexes 4 to 15 exist.
                    string oldSh = w.Uid.Substring(4, 12);
                    if (s.EndsWith(("" + ":" + oldSh), StringComparison.Ordinal)) {
                        return s.Substring(0, s.Length - oldSh.Length) + sh;
                    }
                    if (s.EndsWith(("" + "_" + oldSh), StringComparison.Ordinal)) {
                        return s.Substring(0, s.Length - oldSh.Length) + sh;
                    }
                    return s;
                }
                return s;
            }
            /// <summary>
            /// Returns a ccc built from the two dictionaries and the scope name, typed as an F#
            /// WorkDecl-to-WorkDecl function, so it fits where ListModule.Map expects one.
            /// </summary>
            internal static FSharpFunc<WorkDecl, WorkDecl> dtu(Dictionary<Tuple<string, string>, string> reboundUidByCurKey, Dictionary<string, string> workUidRewrite, string scopeQn) {
                return new ccc(reboundUidByCurKey, workUidRewrite, scopeQn);
            }
            /// <summary>
            /// Option form of the same suffix swap. Both options must be Some (non-null), otherwise
            /// s is returned as is. Unlike dtt, the old hash can be any length: Some "aa", Some
            /// "bb" and "x_aa" give "x_bb".
            /// </summary>
            internal static string dtv(FSharpOption<string> sh, FSharpOption<string> oldSh, string s) {
                if (oldSh != null) {
                    FSharpOption<string> oldShS = oldSh;
                    if (sh != null) {
                        FSharpOption<string> shS = sh;
                        string oU = oldShS.Value;
                        string sU = shS.Value;
                        if (s.EndsWith(("" + ":" + oU), StringComparison.Ordinal)) {
                            return s.Substring(0, s.Length - oU.Length) + sU;
                        }
                        if (s.EndsWith(("" + "_" + oU), StringComparison.Ordinal)) {
                            return s.Substring(0, s.Length - oU.Length) + sU;
                        }
                        return s;
                    }
                }
                return s;
            }
        }
}
