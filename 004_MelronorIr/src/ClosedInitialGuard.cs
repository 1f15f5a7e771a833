/*
 * Resolves an observe declaration's source expression to a single work in the project IR, and
 * decodes scoped variables' initial values into a kind, an optional value and a writable flag.
 * aliasTarget turns the expression into a reference text plus its dot segments and hands it to
 * resolveParsedTarget. That method tries direct work matches, then works reached through APIs
 * (uniqueApiWork), then product-qualified matches, and accepts a result only when exactly one work
 * remains. typeNameOf, exampleJson and snapshotHint map scalar kinds to display text and JSON
 * placeholders. The regex and JSON options come from shared state on Internal.ProjectStartup, and
 * the cachedJson setter writes back to that shared object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class ClosedInitialGuard
{
    /// <summary>
    /// Shared regex whose named groups "literal" and "attrs" are read by variableLiteral, so the
    /// pattern must keep both group names.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex attributeBlock => Internal.ProjectStartup.LiteralAttrsRegex;

    /// <summary>
    /// Returns the literal text as an option, paired with a writable flag, trying three sources in
    /// order: CoreEngine's attribute metadata, then the attribute-block regex, then the whole
    /// trimmed initial value with writable always false.
    /// </summary>
    internal static Tuple<FSharpOption<string>, bool> variableLiteral(IrScopedVariable variable)
    {
        // A missing initial value becomes "", so the later steps see a string and never null.
        string text = Operators.DefaultArg<string>(variable.Declaration.InitialValueOpt, "");
        // A metadata hit wins outright, and its flag is passed through unchanged, ahead of any
        // regex parsing.
        FSharpOption<Tuple<string, bool>> fSharpOption = CoreEngine.tryVariableAttributeMetadata(text);
        if (fSharpOption != null)
        {
            FSharpOption<Tuple<string, bool>> fSharpOption2 = fSharpOption;
            bool item = fSharpOption2.Value.Item2;
            string item2 = fSharpOption2.Value.Item1;
            return new Tuple<FSharpOption<string>, bool>(FSharpOption<string>.Some(item2), item);
        }

        Match match = ClosedInitialGuard.attributeBlock.Match(text);
        if (match.Success)
        {
            // An attribute block with an empty literal still yields a writable flag, but the
            // literal becomes None.
            string text2 = match.Groups["literal"].Value.Trim();
            // Writable is set only by the exact word sequence "writable true;" (whitespace
            // allowed) inside the attrs group, so "writable false;" or a missing semicolon leaves
            // it false.
            bool item3 = Regex.IsMatch(match.Groups["attrs"].Value, "\\bwritable\\s+true\\s*;");
            FSharpOption<string> item4;
            if (string.Equals(text2, ""))
            {
                item4 = null;
            }
            else
            {
                FSharpOption<string> some = FSharpOption<string>.Some(text2);
                item4 = some;
            }

            FSharpOption<string> item5 = item4;
            bool item6 = item3;
            return new Tuple<FSharpOption<string>, bool>(item5, item6);
        }

        FSharpOption<string> fSharpOption3;
        // Fallback for plain initial values: blank or whitespace-only text gives None, and
        // anything else is kept trimmed.
        if (string.IsNullOrWhiteSpace(text))
        {
            fSharpOption3 = null;
        }
        else
        {
            FSharpOption<string> some2 = FSharpOption<string>.Some(text.Trim());
            fSharpOption3 = some2;
        }

        FSharpOption<string> item7 = fSharpOption3;
        return new Tuple<FSharpOption<string>, bool>(item7, false);
    }

    /// <summary>
    /// Returns (kind, value, writable). With no literal it keeps the field's declared kind and
    /// gives no value, while still reporting the writable flag.
    /// </summary>
    internal static Tuple<FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool> decodeVariable(IrScopedVariable variable)
    {
        Tuple<FSharpOption<string>, bool> tuple = ClosedInitialGuard.variableLiteral(variable);
        bool item = tuple.Item2;
        FSharpOption<string> item2 = tuple.Item1;
        if (item2 == null)
        {
            return new Tuple<FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>(variable.Field.Kind, null, item);
        }

        FSharpOption<string> fSharpOption = item2;
        string value = fSharpOption.Value;
        // The literal is parsed by rebuilding a declaration line. For example, TypeName "int32"
        // with literal "5" becomes "int32 = 5", and fieldMetadata reads the kind and default value
        // from that text.
        IrScalarField irScalarField = TypedInput.fieldMetadata(variable.Declaration.Name, variable.Declaration.TypeName + " = " + value);
        FSharpOption<ScalarKind> item3;
        // Prefers the kind parsed from the literal and falls back to the field's own kind when
        // parsing found none.
        if (irScalarField.Kind != null)
        {
            item3 = irScalarField.Kind;
        }
        else
        {
            item3 = variable.Field.Kind;
        }

        FSharpOption<ScalarValue> item4;
        // A value is kept only when the literal parsed without errors.
        if (irScalarField.Errors.TailOrNull == null)
        {
            item4 = irScalarField.DefaultValue;
        }
        else
        {
            item4 = null;
        }

        return new Tuple<FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>(item3, item4, item);
    }

    /// <summary>
    /// Maps ScalarKind tags 0 to 4 to type names, and returns "?" when no kind is known.
    /// </summary>
    internal static string typeNameOf(FSharpOption<ScalarKind> _arg1)
    {
        if (_arg1 != null)
        {
            FSharpOption<ScalarKind> fSharpOption = _arg1;
            if (fSharpOption.Value.Tag == 0)
            {
                return "bool";
            }

            if (fSharpOption.Value.Tag == 1)
            {
                return "int32";
            }

            if (fSharpOption.Value.Tag == 2)
            {
                return "float32";
            }

            if (fSharpOption.Value.Tag == 3)
            {
                return "float64";
            }

            if (fSharpOption.Value.Tag == 4)
            {
                return "string";
            }

            return "bool";
        }

        return "?";
    }

    /// <summary>
    /// Gives a JSON placeholder value for a kind, such as 0 for int32 or 0.0 for either float
    /// width, and gives the JSON literal null when the kind is unknown.
    /// </summary>
    internal static string exampleJson(FSharpOption<ScalarKind> _arg1)
    {
        if (_arg1 != null)
        {
            FSharpOption<ScalarKind> fSharpOption = _arg1;
            if (fSharpOption.Value.Tag == 0)
            {
                return "true";
            }

            if (fSharpOption.Value.Tag == 1)
            {
                return "0";
            }

            if (fSharpOption.Value.Tag == 2 || fSharpOption.Value.Tag == 3)
            {
                return "0.0";
            }

            if (fSharpOption.Value.Tag == 4)
            {
                return "\"\"";
            }

            return "true";
        }

        return "null";
    }

    /// <summary>
    /// Serializer options used by snapshotHint to quote the name.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static JsonSerializerOptions readableJson => Internal.ProjectStartup.RelaxedJsonOptions;

    /// <summary>
    /// The setter replaces the options object on Internal.ProjectStartup itself, so a change is
    /// seen by every reader of that shared value, not only by this module.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static JsonSerializerOptions cachedJson { get => Internal.ProjectStartup.JsonOptions;
        set => Internal.ProjectStartup.JsonOptions = value;
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static string snapshotHint(string shortName, FSharpOption<ScalarKind> kind)
    {
        PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>> format = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("{%s: %s}");
        FSharpFunc<string, FSharpFunc<string, string>> fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(format);
        // The name is serialized as a JSON string, so quotes are added around it. For example,
        // shortName "speed" with an int32 kind gives {"speed": 0}.
        return fmt.Invoke(JsonSerializer.Serialize<string>(shortName, ClosedInitialGuard.readableJson)).Invoke(ClosedInitialGuard.exampleJson(kind));
    }

    /// <summary>
    /// In instance scope the observe's SystemName is compared with the work's instance id,
    /// otherwise with its system name; both use exact, case-sensitive equality.
    /// </summary>
    internal static bool scopeMatches(IrScopedObserve observe, bool isInstanceScope, IrWork work)
    {
        if (isInstanceScope)
        {
            return string.Equals(work.SystemInstanceId, observe.SystemName);
        }

        return string.Equals(work.SystemName, observe.SystemName);
    }

    /// <summary>
    /// Removes the "instanceId." prefix from the source name. For example, instance "m1" with
    /// source "m1.Pump" gives "Pump".
    /// </summary>
    internal static string localSourceName(IrWork work)
    {
        // The prefix is removed only when the instance id is non-blank and the source starts with
        // it plus a dot (ordinal comparison); otherwise the source name is returned unchanged.
        if (!string.IsNullOrWhiteSpace(work.SystemInstanceId) && work.SourceName.StartsWith(work.SystemInstanceId + ".", StringComparison.Ordinal))
        {
            return work.SourceName.Substring(work.SystemInstanceId.Length + 1);
        }

        return work.SourceName;
    }

    /// <summary>
    /// Decides whether a work is the referenced one by exact string checks first, then by segment
    /// shape. One segment must name a work in the "root" flow, and two segments are read as flow
    /// then source. Three or more segments, or an empty list, never match here.
    /// </summary>
    internal static bool workMatchesReference(FSharpList<string> segTexts, string reference, string qualified, string projectQualified, IrWork work, string localSrc, Unit unitVar)
    {
        // The flow-prefixed form is skipped for "root" works, so "root.X" is not accepted through
        // this path, though the plain local source name still is.
        if (string.Equals(work.QualifiedId, qualified) || string.Equals(work.QualifiedId, projectQualified) || string.Equals(work.Id, reference) || string.Equals(work.SourceName, reference) || string.Equals(localSrc, reference) || (!string.Equals(work.FlowName, "root") && string.Equals(work.FlowName + "." + localSrc, reference)))
        {
            return true;
        }

        if (segTexts.TailOrNull != null)
        {
            FSharpList<string> fSharpList = segTexts;
            // One segment: the list's tail is empty.
            if (fSharpList.TailOrNull.TailOrNull == null)
            {
                string name = fSharpList.HeadOrDefault;
                if (string.Equals(work.FlowName, "root"))
                {
                    return string.Equals(localSrc, name) || string.Equals(work.SourceName, name);
                }

                return false;
            }

            FSharpList<string> tailOrNull = fSharpList.TailOrNull;
            // Exactly two segments: the first must equal a non-root flow name, and the second is
            // checked against the local or full source name.
            if (tailOrNull.TailOrNull.TailOrNull == null)
            {
                string name2 = tailOrNull.HeadOrDefault;
                string product = fSharpList.HeadOrDefault;
                if (!string.Equals(work.FlowName, "root") && string.Equals(work.FlowName, product))
                {
                    return string.Equals(localSrc, name2) || string.Equals(work.SourceName, name2);
                }

                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Normalizes the optional reference text and accepts it when it equals the bare,
    /// system-qualified or project-qualified reference, or ends with "." plus the bare reference.
    /// None gives false.
    /// </summary>
    internal static bool referenceMatches(string reference, string qualified, string projectQualified, FSharpOption<string> rOpt)
    {
        if (rOpt != null)
        {
            FSharpOption<string> fSharpOption = rOpt;
            string value = fSharpOption.Value;
            FSharpOption<GuardExpressions.Reference> fSharpOption2 = GuardExpressions.tryParseQualifiedReference(value);
            string text;
            if (fSharpOption2 == null)
            {
                // When the text does not parse as a qualified reference, trailing semicolons and
                // all whitespace are removed. For example, " Line1.Start ; " becomes
                // "Line1.Start", which matches reference "Start" through the suffix test.
                text = Regex.Replace(value.Trim().TrimEnd(';').Trim(), "\\s+", "");
            }
            else
            {
                FSharpOption<GuardExpressions.Reference> fSharpOption3 = fSharpOption2;
                text = GuardExpressions.referenceText(fSharpOption3.Value);
            }

            string text2 = text;
            if (!string.Equals(text2, reference) && !string.Equals(text2, qualified) && !string.Equals(text2, projectQualified))
            {
                // The suffix test requires a dot before the reference, so "LineStart" does not
                // match "Start".
                return text2.EndsWith("." + reference, StringComparison.Ordinal);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Collects works reached through the project's API declarations and returns one only when
    /// exactly one distinct work remains. Zero or several results give None.
    /// </summary>
    internal static FSharpOption<IrWork> uniqueApiWork(ControlProjectIr ir, IrScopedObserve observe, string reference, bool isInstanceScope, string qualified, string projectQualified, Unit unitVar0)
    {
        xi key = xi.def;
        xk apiWorks = new xk(ir, observe, reference, isInstanceScope, qualified, projectQualified);
        FSharpList<Tuple<FSharpOption<string>, ApiDecl>> fSharpList;
        // Scoped API entries are used when there are any; otherwise every plain API is mapped into
        // the same (optional scope, declaration) pair shape.
        if (ir.ScopedApis.TailOrNull == null)
        {
            fSharpList = ListModule.Map<ApiDecl, Tuple<FSharpOption<string>, ApiDecl>>(xm.deh, ir.Apis);
        }
        else
        {
            fSharpList = ListModule.Map<Tuple<string, ApiDecl>, Tuple<FSharpOption<string>, ApiDecl>>(xl.deg, ir.ScopedApis);
        }

        FSharpList<Tuple<FSharpOption<string>, ApiDecl>> source = fSharpList;
        // Duplicates are removed before counting, so the same work reached through two APIs still
        // counts as a single candidate.
        FSharpList<IrWork> fSharpList2 = ListModule.DistinctBy<IrWork, string>(key, ListModule.Collect<Tuple<FSharpOption<string>, ApiDecl>, IrWork>(apiWorks, source));
        if (fSharpList2.TailOrNull != null)
        {
            FSharpList<IrWork> fSharpList3 = fSharpList2;
            if (fSharpList3.TailOrNull.TailOrNull == null)
            {
                IrWork value = fSharpList3.HeadOrDefault;
                return FSharpOption<IrWork>.Some(value);
            }
        }

        return null;
    }

    /// <summary>
    /// Works like workMatchesReference, but is checked against the part after the first segment
    /// (rest/restSegs) and also accepts a flow-prefixed full source name. One remaining segment
    /// must be a root work, and two must be flow then source.
    /// </summary>
    internal static bool workMatchesRest(string reference, string projectQualified, FSharpList<string> restSegs, string rest, IrWork work, string localSrc, Unit unitVar)
    {
        if (string.Equals(work.QualifiedId, projectQualified) || string.Equals(work.Id, reference) || string.Equals(work.FlowName + "." + work.SourceName, rest) || string.Equals(work.FlowName + "." + localSrc, rest) || string.Equals(work.SourceName, rest) || string.Equals(localSrc, rest))
        {
            return true;
        }

        if (restSegs.TailOrNull != null)
        {
            FSharpList<string> fSharpList = restSegs;
            if (fSharpList.TailOrNull.TailOrNull == null)
            {
                string name = fSharpList.HeadOrDefault;
                if (string.Equals(work.FlowName, "root"))
                {
                    return string.Equals(localSrc, name) || string.Equals(work.SourceName, name);
                }

                return false;
            }

            FSharpList<string> tailOrNull = fSharpList.TailOrNull;
            if (tailOrNull.TailOrNull.TailOrNull == null)
            {
                string name2 = tailOrNull.HeadOrDefault;
                string product = fSharpList.HeadOrDefault;
                if (!string.Equals(work.FlowName, "root") && string.Equals(work.FlowName, product))
                {
                    return string.Equals(localSrc, name2) || string.Equals(work.SourceName, name2);
                }

                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Rvelteria runs in three tiers, each requiring exactly one candidate: direct matches over
    /// works, then works reachable through declared APIs, then product-qualified matches on the
    /// remaining segments. Ambiguity in the first tier returns none without trying later tiers.
    /// </summary>
    internal static FSharpOption<IrWork> resolveParsedTarget(ControlProjectIr ir, IrScopedObserve observe, FSharpOption<Tuple<string, FSharpList<string>>> parsedTargetOpt, Unit unitVar)
    {
        // Reads .Value without a check, so callers must pass Some; aliasTarget calls this only
        // inside its non-None branch.
        FSharpOption<Tuple<string, FSharpList<string>>> fSharpOption = parsedTargetOpt;
        FSharpList<string> item = fSharpOption.Value.Item2;
        string item2 = fSharpOption.Value.Item1;
        // isInstanceScope is computed once here and passed unchanged to the first two tiers.
        bool isInstanceScope = ListModule.Exists<IrWork>(new xg(observe), ir.Works);
        // For example, project "P", system "S" and reference "Line.Start" give qualified
        // "P.S.Line.Start" and projectQualified "P.Line.Start".
        string qualified = ir.ProjectName + "." + observe.SystemName + "." + item2;
        string projectQualified = ir.ProjectName + "." + item2;
        FSharpList<IrWork> fSharpList = ListModule.Filter<IrWork>(new xh(observe, item, item2, isInstanceScope, qualified, projectQualified), ir.Works);
        if (fSharpList.TailOrNull != null)
        {
            if (fSharpList.TailOrNull.TailOrNull != null)
            {
                return null;
            }

            IrWork value = fSharpList.HeadOrDefault;
            return FSharpOption<IrWork>.Some(value);
        }

        FSharpOption<IrWork> fSharpOption2 = ClosedInitialGuard.uniqueApiWork(ir, observe, item2, isInstanceScope, qualified, projectQualified, null);
        if (fSharpOption2 != null)
        {
            FSharpOption<IrWork> fSharpOption3 = fSharpOption2;
            return FSharpOption<IrWork>.Some(fSharpOption3.Value);
        }

        // The third tier needs a head plus at least one more segment, so a single-segment
        // reference that failed the first two tiers ends here as None.
        if (item.Length < 2)
        {
            return null;
        }

        string head = item.Head;
        FSharpList<string> tail = item.Tail;
        // The remaining segments are joined back with dots. For example, ["Prod", "Line", "Start"]
        // gives head "Prod" and rest "Line.Start".
        string text = StringModule.Concat(".", tail);
        fSharpList = ListModule.Filter<IrWork>(new xn(item2, projectQualified, head, tail, text), ir.Works);
        if (fSharpList.TailOrNull != null)
        {
            if (fSharpList.TailOrNull.TailOrNull == null)
            {
                IrWork value2 = fSharpList.HeadOrDefault;
                return FSharpOption<IrWork>.Some(value2);
            }
        }

        return null;
    }

    /// <summary>
    /// Only a source-only observe (no address) with a non-blank expression that does not open with
    /// "{" is resolved; every other declaration gives None.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpOption<IrWork> aliasTarget(ControlProjectIr ir, IrScopedObserve observe)
    {
        FSharpOption<string> addressOpt = observe.Declaration.AddressOpt;
        FSharpOption<string> sourceExprOpt = observe.Declaration.SourceExprOpt;
        if (addressOpt == null && sourceExprOpt != null)
        {
            FSharpOption<string> fSharpOption = sourceExprOpt;
            string value = fSharpOption.Value;
            bool flag;
            if (string.IsNullOrWhiteSpace(value))
            {
                flag = false;
            }
            else
            {
                // Leading whitespace is ignored before the "{" test, so " {...}" is also excluded.
                flag = !value.TrimStart().StartsWith("{", StringComparison.Ordinal);
            }

            if (flag)
            {
                value = fSharpOption.Value;
                FSharpOption<Tuple<string, FSharpList<string>>> fSharpOption2;
                FSharpOption<GuardExpressions.Reference> fSharpOption3 = GuardExpressions.tryParseQualifiedReference(value);
                if (fSharpOption3 != null)
                {
                    FSharpOption<GuardExpressions.Reference> fSharpOption4 = fSharpOption3;
                    GuardExpressions.Reference value2 = fSharpOption4.Value;
                    // Variable-keyword references are rejected here, so they never reach work
                    // resolution.
                    if (GuardExpressions.isVariableKeywordReference(value2))
                    {
                        fSharpOption2 = null;
                    }
                    else
                    {
                        fSharpOption2 = FSharpOption<Tuple<string, FSharpList<string>>>.Some(new Tuple<string, FSharpList<string>>(GuardExpressions.referenceText(value2), ListModule.Map<GuardExpressions.Segment, string>(xf.dee, value2.Segments)));
                    }
                }
                else
                {
                    // Fallback when qualified parsing fails: trailing semicolons and all
                    // whitespace are removed. For example, "Line.Start;" becomes "Line.Start".
                    string text = Regex.Replace(value.Trim().TrimEnd(';').Trim(), "\\s+", "");
                    // Empty text, or text that begins "variable.", gives None, matching the
                    // keyword rejection in the parsed branch.
                    if (string.IsNullOrEmpty(text) || text.StartsWith("variable.", StringComparison.Ordinal))
                    {
                        fSharpOption2 = null;
                    }
                    else
                    {
                        string text2 = text;
                        // Splitting keeps empty entries, so "a..b" gives three segments with an
                        // empty middle one, which affects the segment-count checks later.
                        fSharpOption2 = FSharpOption<Tuple<string, FSharpList<string>>>.Some(new Tuple<string, FSharpList<string>>(text2, ArrayModule.ToList<string>(text2.Split('.', StringSplitOptions.None))));
                    }
                }

                FSharpOption<Tuple<string, FSharpList<string>>> fSharpOption5 = fSharpOption2;
                if (fSharpOption5 != null)
                {
                    FSharpOption<Tuple<string, FSharpList<string>>> parsedTargetOpt = fSharpOption5;
                    return ClosedInitialGuard.resolveParsedTarget(ir, observe, parsedTargetOpt, null);
                }

                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Linear scan that returns true at the first exact match; an empty list gives false.
    /// </summary>
    internal static bool containsName<T>(string value, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(value, xs1.HeadOrDefault))
            {
                return true;
            }

            xs1 = xs1.TailOrNull;
        }

        return false;
    }

    /// <summary>
    /// Picks the products that the project's APIs refer to by type name. When no API names an
    /// existing product, every product is returned rather than none.
    /// </summary>
    public static FSharpList<IrProductSchema> selectedProducts(ControlProjectIr ir)
    {
        // Only APIs whose type name is present are kept, then names without an existing product
        // are dropped and duplicates are removed.
        FSharpList<string> fSharpList = ListModule.Distinct<string>(ListModule.Filter<string>(FuncConvert.FromFunc<string, bool>(name => productExists(name, ir)), ListModule.Choose<ApiDecl, string>(FuncConvert.FromFunc<ApiDecl, FSharpOption<string>>(apiTypeName), ir.Apis)));
        if (fSharpList.TailOrNull == null)
        {
            return ir.Products;
        }

        // Products are kept when productIsBound holds for them against the name list, and their
        // original order in ir.Products is preserved.
        return ListModule.Filter<IrProductSchema>(FuncConvert.FromFunc<IrProductSchema, bool>(product => productIsBound(fSharpList, product)), ir.Products);
    }

    /// <summary>
    /// Adds a name once, in first-seen order. seen guards against duplicates, so the two
    /// collections must always be updated together through this method.
    /// </summary>
    internal static void addAuthored(HashSet<string> seen, List<string> authored, string name)
    {
        // Blank names are skipped before touching seen, so they are never recorded.
        if (!string.IsNullOrWhiteSpace(name) && seen.Add(name))
        {
            authored.Add(name);
        }
    }

    /// <summary>
    /// Records a kind hint for "token." references, keyed by the name without the prefix.
    /// </summary>
    internal static void addTokenHint(Dictionary<string, ScalarKind> astHints, string refName, ScalarKind k)
    {
        if (refName.StartsWith("token.", StringComparison.Ordinal))
        {
            // Removes the six-character "token." prefix. For example, "token.speed" becomes the
            // key "speed".
            string key = refName.Substring(6);
            // The first hint recorded for a key wins, and later kinds for the same token are
            // ignored.
            if (!astHints.ContainsKey(key))
            {
                astHints[key] = k;
            }
        }
    }
}
