/*
 * Checks a parsed ds2/v2 project and appends error Diagnostics to a caller-owned list.
 * checkInputCollectionLiterals re-tokenizes each input spec and also parses it, so it can flag
 * collection inputs whose members are not literals. checkSystemHeaderModifiers flags modifiers on
 * system headers, then hands off to reportMissingActiveDeclaration or
 * checkActiveSystemDeclarations, depending on whether any 'active' declaration spans exist.
 * checkProjectActiveSystems runs the same active-system rules against the document model through
 * addDiag. inferTypeFromEncoding maps an encoding string to one of four scalar type names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {
    public static partial class CoreEngine {
        internal static void checkInputCollectionLiterals(List<Diagnostic> diags, FSharpTypeFunc uniqueOrigin, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, FSharpOption<IoAddressOwner> owner, string path, FSharpList<string> specs) {
            // Input specs are numbered after filtering, so index counts only input specs. That
            // numbering is what InputSyntaxOriginMatches receives when locating the source token.
            FSharpFunc<string, bool> isLiteralMember = TextCheck.Instance;
            FSharpList<string> inputSpecs = ListModule.Filter<string>(IsInputSpec.Instance, specs);
            foreach (Tuple<int, string> indexed in ListModule.Indexed<string>(inputSpecs)) {
                string spec = indexed.Item2;
                int index = indexed.Item1;
                // Tokenizer diagnostics go to a throwaway list, so a malformed spec is not
                // reported twice here.
                Tok[] toks = tokenizeInternal(spec, true, new List<Diagnostic>());
                // Scanning starts at token 2, because tokens 0 and 1 come before it and token 1 is
                // read as the type name. An 'at' token followed by a STR-kind token is skipped as
                // a pair. For example, with tokens [x, int32, at, "...", in], pos moves to 4,
                // which is where 'in' is expected.
                int pos = 2;
                if ((pos + 1) < toks.Length && string.Equals(toks[pos].dup, "at") && string.Equals(toks[pos + 1].duo, "STR")) {
                    pos = pos + 2;
                }
                bool isCollectionInput = false;
                if (toks.Length > 1) {
                    string typeName = toks[1].dup;
                    FSharpList<string> scalarTypes = FSharpList<string>.Cons("bool", FSharpList<string>.Cons("int32", FSharpList<string>.Cons("float32", FSharpList<string>.Cons("string", FSharpList<string>.Empty))));
                    // A spec counts as a collection input only when don passes for the type name
                    // against the four scalar names and the token at pos is 'in'. If pos is past
                    // the end, the spec is not a collection input.
                    if (don<string>(typeName, typeName, scalarTypes) && pos < toks.Length) {
                        isCollectionInput = string.Equals(toks[pos].dup, "in");
                    }
                }
                bool hasLiteralValues = false;
                // When tryParseInput fails or yields another condition kind, hasLiteralValues
                // stays false. A collection input then reports an error.
                FSharpOption<AstInputSpec> parsed = StructuredIoSpec.tryParseInput(spec);
                if (parsed != null) {
                    AstInputCondition condition = parsed.Value.Condition;
                    if (condition is AstInputCondition.InputRange range) {
                        // A range counts only if both bounds pass dom.
                        hasLiteralValues = dom(range._lo) && dom(range._hi);
                    } else if (condition is AstInputCondition.InputSet inputSet) {
                        FSharpList<string> items = inputSet._items;
                        // TailOrNull is null only for the empty F# list. An empty set therefore
                        // never counts as literal, even though ForAll over it would be true.
                        hasLiteralValues = items.TailOrNull != null && ListModule.ForAll<string>(isLiteralMember, items);
                    }
                }
                if (isCollectionInput && !hasLiteralValues) {
                    FSharpOption<Tok> originTok = null;
                    FSharpOption<SdfSourceContext> ctx = ctxOpt.contents;
                    // The source position is looked up only when both the shared context and an
                    // owner are present. dod picks the origin from the filtered candidates.
                    if (ctx != null && owner != null) {
                        FSharpList<IoAddressOrigin> origins = ListModule.Filter<IoAddressOrigin>(new InputSyntaxOriginMatches(index, owner.Value), ctx.Value.IoAddressOrigins);
                        FSharpOption<IoAddressOrigin> origin = dod<IoAddressOrigin>(origins);
                        if (origin != null) {
                            originTok = FSharpOption<Tok>.Some(origin.Value.Token);
                        }
                    }
                    // When no origin token is found, the diagnostic falls back to position
                    // 1:1–1:1.
                    int line = 1;
                    int col = 1;
                    int endLine = 1;
                    int endCol = 1;
                    if (originTok != null) {
                        Tok tok = originTok.Value;
                        // The token's duq, dur, dus and dut fields supply the start line, start
                        // column, end line and end column.
                        line = tok.duq;
                        col = tok.dur;
                        endLine = tok.dus;
                        endCol = tok.dut;
                    }
                    diags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", path, line, col, endLine, endCol, "Input collection requires literal values after compile-time array binding; an unresolved reference or runtime expression cannot be omitted.", "Use literal collection members or a declared array coordinate; runtime expressions are not collection literals."));
                }
            }
        }

        internal static void reportAtPathLeaf(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string code, string sev, string path, string msg, string hint) {
            // Only the last dot-separated segment is passed on as the leaf, so "P.Sys.Flow"
            // becomes "Flow". A path without dots is used whole.
            string leaf = ArrayModule.Last<string>(path.Split('.'));
            addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, code, null, sev, path, leaf, msg, hint);
        }

        /// <summary>
        /// The diagnostic is anchored at the project's opening-brace token when one exists, and at
        /// 1:1 otherwise.
        /// </summary>
        internal static void reportMissingActiveDeclaration(List<Diagnostic> diags, string pName, string[] rawLines, SdfSourceContext ctx, Unit unitVar) {
            int line = 1;
            int col = 1;
            int endLine = 1;
            int endCol = 1;
            FSharpOption<Tok> projectTok = ctx.ProjectOpenBraceToken;
            if (projectTok != null) {
                Tok tok = projectTok.Value;
                line = tok.duq;
                col = tok.dur;
                endLine = tok.dus;
                endCol = tok.dut;
            }
            // Every system name that bxy chooses from the header spans becomes a candidate for the
            // suggested declaration.
            FSharpList<string> activeCandidates = ListModule.Choose<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>, string>(bxy.Instance, ctx.SystemHeaderSpans);
            string repair = "";
            // A repair sentence is added only when there is a brace token and at least one
            // candidate. It rewrites the token text with the declaration appended, so "{" with
            // candidates A and B becomes "{ active A, B;".
            if (projectTok != null && activeCandidates.TailOrNull != null) {
                Tok tok = projectTok.Value;
                string rawLine = sourceLineAt(rawLines, tok.duq);
                Tuple<string, string> repaired = repairForToken(rawLine, tok.dur, tok.dup, tok.dup + " active " + string.Join(", ", activeCandidates) + ";");
                string after = repaired.Item2;
                string before = repaired.Item1;
                repair = " " + repairSentence(tok.duq, before, after);
            }
            diags.Add(new Diagnostic("DS2-E027", "DS2-E115", "error", pName, line, col, endLine, endCol, "Project '" + pName + "' in ds2/v2 requires an explicit 'active <SystemName>;' declaration inside 'project { ... }'." + repair, defaultFixHintFor("DS2-E027")));
        }

        internal static void checkActiveSystemDeclarations(List<Diagnostic> diags, string pName, bool hasRecoverySyntaxError, FSharpSet<string> allSystemNames, SdfSourceContext ctx, Unit unitVar) {
            FSharpList<string> declaredNames = ListModule.Map<SystemDecl, string>(SystemDeclName.Instance, ctx.DeclaredProject.Systems);
            FSharpSet<string> localSystemNames = new FSharpSet<string>(declaredNames);
            // Ordinal comparison makes the duplicate check case-sensitive. The first occurrence is
            // accepted and each later occurrence is reported at its own token.
            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (Tuple<Tok, FSharpList<Tuple<string, Tok>>> activeDecl in ctx.ActiveSystemsDeclSpans) {
                foreach (Tuple<string, Tok> entry in activeDecl.Item2) {
                    string name = entry.Item1;
                    Tok tok = entry.Item2;
                    if (!seen.Add(name)) {
                        diags.Add(new Diagnostic("DS2-E003", "DS2-E003", "error", pName, tok.duq, tok.dur, tok.dus, tok.dut, "Duplicate active system '" + name + "' in project '" + pName + "'", defaultFixHintFor("DS2-E003")));
                    } else if (!SetModule.Contains<string>(name, localSystemNames) && !SetModule.Contains<string>(Regex.Replace(name, "\\[[^\\]]*\\]", ""), allSystemNames)) {
                        // When the document already has a recovery syntax error, names containing
                        // an invalid placeholder are not reported again.
                        if (!hasRecoverySyntaxError || !containsInvalidPlaceholder(name)) {
                            diags.Add(new Diagnostic("DS2-E005", "DS2-E201", "error", pName, tok.duq, tok.dur, tok.dus, tok.dut, "Undefined system '" + name + "' in project 'active' declaration", defaultFixHintFor("DS2-E005")));
                        }
                    }
                }
            }
        }

        internal static void checkSystemHeaderModifiers(List<Diagnostic> diags, string pName, bool hasRecoverySyntaxError, string[] rawLines, FSharpSet<string> allSystemNames, FSharpOption<SdfSourceContext> matchValue, Unit unitVar) {
            // matchValue must be Some. A None is null here, so .Value would throw.
            SdfSourceContext ctx = matchValue.Value;
            foreach (Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok> systemHeader in ctx.SystemHeaderSpans) {
                string systemName = systemHeader.Item1;
                // Item3 is preferred, and Item4 is used only when Item3 is absent. At most one
                // modifier is reported per header.
                FSharpOption<Tok> modifierTok = systemHeader.Item3 != null ? systemHeader.Item3 : systemHeader.Item4;
                if (modifierTok != null) {
                    Tok tok = modifierTok.Value;
                    string rawLine = sourceLineAt(rawLines, tok.duq);
                    // dur is treated as a 1-based column, so rawLine[dur - 2] is the character
                    // just before the token. If it is a space, the space is removed too. For
                    // example, with a token at column 8 and a space at index 6, " passive" is
                    // removed from column 7.
                    bool precededBySpace = (tok.dur >= 2 && (tok.dur - 2) < rawLine.Length) && rawLine[tok.dur - 2] == ' ';
                    string removed;
                    int removeCol;
                    if (precededBySpace) {
                        removed = " " + tok.dup;
                        removeCol = tok.dur - 1;
                    } else {
                        removed = tok.dup;
                        removeCol = tok.dur;
                    }
                    Tuple<string, string> repaired = repairForToken(rawLine, removeCol, removed, "");
                    string after = repaired.Item2;
                    string before = repaired.Item1;
                    string repair;
                    // The repair sentence is shown only when a non-empty original line actually
                    // changes.
                    if (!string.Equals(before, "") && !string.Equals(before, after)) {
                        repair = " " + repairSentence(tok.duq, before, after);
                    } else {
                        repair = "";
                    }
                    string msg;
                    // 'passive' gets its own message because unmarked systems are already passive.
                    // Any other modifier is directed to the project's 'active' list instead.
                    if (string.Equals(tok.dup, "passive")) {
                        msg = "System header modifier 'passive' on '" + systemName + "' is prohibited in ds2/v2; remove 'passive' and write 'system " + systemName + " { ... }' (unmarked systems are Passive by default in ds2/v2)." + repair;
                    } else {
                        msg = "System header modifier '" + tok.dup + "' on '" + systemName + "' is prohibited in ds2/v2; declare target controller systems via 'active " + systemName + ";' inside 'project " + pName + " { ... }'." + repair;
                    }
                    diags.Add(new Diagnostic("DS2-E027", "DS2-E115", "error", pName + "." + systemName, tok.duq, tok.dur, tok.dus, tok.dut, msg, defaultFixHintFor("DS2-E027")));
                }
            }
            // Modifier errors are recorded first, so a document can get both those errors and the
            // missing-declaration error. When 'active' spans exist, they are checked instead.
            if (ctx.ActiveSystemsDeclSpans.TailOrNull == null) {
                reportMissingActiveDeclaration(diags, pName, rawLines, ctx, null);
                return;
            }
            checkActiveSystemDeclarations(diags, pName, hasRecoverySyntaxError, allSystemNames, ctx, null);
        }

        internal static void checkProjectActiveSystems(SdfDocument sdf, List<Diagnostic> diags, string pName, bool hasRecoverySyntaxError, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpSet<string> allSystemNames, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, Unit unitVar) {
            // An empty ActiveSystems list produces a single error, and the per-name checks are
            // skipped.
            if (sdf.Project.ActiveSystems.TailOrNull == null) {
                addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E027", FSharpOption<string>.Some("DS2-E115"), "error", pName, pName, "Project '" + pName + "' in ds2/v2 requires an explicit 'active <SystemName>;' declaration inside 'project { ... }'", defaultFixHintFor("DS2-E027"));
                return;
            }
            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            // This variant reports through addDiag with the system name as the leaf. Unlike the
            // span-based check, it compares only the bracket-stripped name against allSystemNames.
            foreach (string name in sdf.Project.ActiveSystems) {
                if (!seen.Add(name)) {
                    addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E003", FSharpOption<string>.Some("DS2-E003"), "error", pName, name, "Duplicate active system '" + name + "' in project '" + pName + "'", defaultFixHintFor("DS2-E003"));
                } else if (!SetModule.Contains<string>(Regex.Replace(name, "\\[[^\\]]*\\]", ""), allSystemNames)) {
                    if (!hasRecoverySyntaxError || !containsInvalidPlaceholder(name)) {
                        addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E005", FSharpOption<string>.Some("DS2-E201"), "error", pName, name, "Undefined system '" + name + "' in project 'active' declaration", defaultFixHintFor("DS2-E005"));
                    }
                }
            }
        }

        /// <summary>
        /// Plain type prefixes are tested first, so "bool" and anything starting with it, such as
        /// "boolean", give "bool".
        /// </summary>
        internal static string inferTypeFromEncoding(string enc) {
            string a = enc.Trim();
            if (a.StartsWith("bool")) {
                return "bool";
            }
            if (a.StartsWith("int32")) {
                return "int32";
            }
            if (a.StartsWith("float32")) {
                return "float32";
            }
            if (a.StartsWith("string")) {
                return "string";
            }
            // A "=" prefix introduces a literal whose type is read from its form. "= true" gives
            // bool, "= \"x\"" gives string, "= 3.5" gives float32, and "= 42" or any other
            // remainder gives int32.
            if (a.StartsWith("=")) {
                string b = a.Substring(1).Trim();
                if (string.Equals(b, "true") || string.Equals(b, "false")) {
                    return "bool";
                }
                if (b.StartsWith("\"")) {
                    return "string";
                }
                if (b.Contains(".")) {
                    return "float32";
                }
                return "int32";
            }
            // Any encoding that matches none of the forms above falls back to "bool".
            return "bool";
        }
    }
}
