/*
 * Removes a Submodel reference from a chosen shell inside an AASX package, and turns joint JSON
 * into scaled joint data, ds2 v2 source text and motion-binding entries. The public entry point
 * removeSubmodelFromSystemInAasx checks the requested id, reads the zip entries and parses the
 * environment JSON, then FindTargetShell picks a shell and passes the work to
 * RemoveSubmodelFromShell. Failures are returned as an FSharpResult whose error holds a (code,
 * message) tuple, not thrown. For joints, ParseJointSpec produces scaled tuples that
 * BuildEquipmentLibrarySource and MigrateOrGenerateDs2Source use to emit source text, and
 * AddMotionBindings appends binding objects. No static state is shared; the JSON nodes passed in
 * are changed in place.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Core;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    /// <summary>
    /// Deletes, in place, every entry of the shell's "submodels" array whose first key value equals
    /// smIdToRemove. The shell must have a "submodels" array.
    /// </summary>
    internal static void RemoveSubmodelsByKeyValue(global::System.Text.Json.Nodes.JsonObject targetSh, string smIdToRemove, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        global::System.Text.Json.Nodes.JsonArray smListNode = targetSh["submodels"].AsArray();
        int index;
        // The loop runs from the last index down to 0. RemoveAt then only shifts entries already
        // visited, so no entry is skipped. For [A, B, A] with id A, index 2 goes, then index 0
        // goes, leaving [B].
        int count = smListNode.Count - 1;
        index = 0;
        if (index <= count)
        {
            do
            {
                global::System.Text.Json.Nodes.JsonNode checkNull = smListNode[count];
                // Null array slots, and references without a usable "keys" array or first-key
                // "value", are left in place.
                if (checkNull != null)
                {
                    global::System.Text.Json.Nodes.JsonObject sNode = smListNode[count].AsObject();
                    if (sNode.ContainsKey("keys") && sNode["keys"] != null)
                    {
                        global::System.Text.Json.Nodes.JsonArray keysArr = sNode["keys"].AsArray();
                        if (keysArr.Count > 0 && keysArr[0] != null && keysArr[0]["value"] != null)
                        {
                            // Only the first key is compared, with an ordinal match, so case and
                            // any later keys make no difference.
                            if (keysArr[0]["value"].GetValue<string>().Equals(smIdToRemove, StringComparison.Ordinal))
                            {
                                smListNode.RemoveAt(count);
                            }
                        }
                    }
                }
                count += -1;
            }
            while (count != index - 1);
        }
    }

    /// <summary>
    /// Picks the shell that the target id refers to and hands the package data to
    /// RemoveSubmodelFromShell. If no shell matches, it returns an AAS-E404 error instead.
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpResult<byte[], global::System.Tuple<string, string>> FindTargetShell(string targetSystemOrShellId, string targetSmKey, global::Microsoft.FSharp.Collections.FSharpMap<string, byte[]> files, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> matchValue, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> envOptionNode = matchValue;
        // matchValue must be Some. removeSubmodelFromSystemInAasx returns an error before calling
        // here when the environment could not be parsed.
        global::System.Text.Json.Nodes.JsonObject envObj = envOptionNode.Value;
        // A missing or null "assetAdministrationShells" or "submodels" becomes a new empty array.
        // With no shells the loop does not run, and the result is the not-found error.
        global::System.Text.Json.Nodes.JsonArray shellsNode = (!envObj.ContainsKey("assetAdministrationShells") || envObj["assetAdministrationShells"] == null) ? new global::System.Text.Json.Nodes.JsonArray() : envObj["assetAdministrationShells"].AsArray();
        global::System.Text.Json.Nodes.JsonArray submodelsNode = (!envObj.ContainsKey("submodels") || envObj["submodels"] == null) ? new global::System.Text.Json.Nodes.JsonArray() : envObj["submodels"].AsArray();
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> targetShell = null;
        int index;
        int count = shellsNode.Count - 1;
        index = 0;
        if (index <= count)
        {
            do
            {
                // Once a shell has matched, later shells are not tested, so the first matching
                // shell in array order wins.
                if (targetShell == null)
                {
                    global::System.Text.Json.Nodes.JsonNode checkNull2 = shellsNode[index];
                    if (checkNull2 != null)
                    {
                        global::System.Text.Json.Nodes.JsonObject sh = shellsNode[index].AsObject();
                        // The last argument tells matchesTargetSystemOrShell whether this shell is
                        // the first in the array.
                        if (matchesTargetSystemOrShell(targetSystemOrShellId, sh, index == 0))
                        {
                            targetShell = global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>.Some(sh);
                        }
                    }
                }
                index += 1;
            }
            while (index != count + 1);
        }
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> shOpt = targetShell;
        if (shOpt == null)
        {
            // The message embeds the requested shell id through the %s placeholder.
            return global::Microsoft.FSharp.Core.FSharpResult<byte[], global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("AAS-E404_SHELL_NOT_FOUND", global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("대상 System AAS('%s')를 패키지에서 찾을 수 없습니다.")).Invoke(targetSystemOrShellId)));
        }
        // The environment object and both arrays are passed on, so the removal works on the same
        // parsed JSON.
        return RemoveSubmodelFromShell(targetSmKey, files, envObj, shellsNode, submodelsNode, shOpt, null);
    }

    /// <summary>Removes a Submodel, given by its id or idShort, from the target system shell of an AASX package.</summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static global::Microsoft.FSharp.Core.FSharpResult<byte[], global::System.Tuple<string, string>> removeSubmodelFromSystemInAasx(byte[] baseAasxBytes, string targetSystemOrShellId, string submodelIdOrIdShort)
    {
        // Leading and trailing whitespace is removed, and null is treated as an empty string.
        // Blank input is then rejected with AAS-E400 before the zip is read.
        string smIdInput = ((submodelIdOrIdShort == null) ? "" : submodelIdOrIdShort.Trim());
        if (string.IsNullOrWhiteSpace(smIdInput))
        {
            return global::Microsoft.FSharp.Core.FSharpResult<byte[], global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("AAS-E400_MISSING_SUBMODEL_ID", "삭제할 Submodel 식별자(submodelId 또는 idShort)가 필요합니다."));
        }
        global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Collections.FSharpMap<string, byte[]>, global::System.Tuple<string, string>> filesRes = readBoundedZipEntries(baseAasxBytes);
        // Tag 0 is the Ok case of FSharpResult. Any other tag forwards the reader's own error
        // tuple unchanged.
        if (!( filesRes.Tag == 0))
        {
            return global::Microsoft.FSharp.Core.FSharpResult<byte[], global::System.Tuple<string, string>>.NewError(filesRes.ErrorValue);
        }
        global::Microsoft.FSharp.Collections.FSharpMap<string, byte[]> files = filesRes.ResultValue;
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> envOpt = tryParsePrimaryEnvironmentJsonFromFiles(files);
        // A null option means None: no environment could be parsed from the entries that were
        // read.
        if (envOpt == null)
        {
            return global::Microsoft.FSharp.Core.FSharpResult<byte[], global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", "AASX 패키지 내 IDTA Environment(data.json 또는 data.xml)를 읽을 수 없습니다."));
        }
        // The submodel id goes on trimmed, while the shell id is passed exactly as received.
        return FindTargetShell(targetSystemOrShellId, smIdInput, files, envOpt, null);
    }

    /// <summary>
    /// Builds a PascalCase identifier from a raw joint name. The name is split on '-', '_', space
    /// and '.', and each piece loses every character that is not an ASCII letter or digit. Each
    /// piece then gets an upper-case first letter, and the pieces are joined. For example,
    /// "left_arm-2" gives "Left", "Arm", "2" and becomes "LeftArm2".
    /// </summary>
    internal static string ToJointIdentifier(string raw, int fallbackIdx)
    {
        string v = ((raw == null) ? "" : raw);
        string[] parts = v.Split(new char[]
        {
             '-',
             '_',
             ' ',
             '.'
        }, StringSplitOptions.RemoveEmptyEntries);
        string[] tokens = new string[parts.Length];
        for (int i = 0; i < tokens.Length; i++)
        {
            string cleaned = Regex.Replace(parts[i], "[^A-Za-z0-9]", "");
            // A piece made only of symbols, such as "#", becomes an empty token and adds nothing
            // to the join.
            tokens[i] = string.IsNullOrWhiteSpace(cleaned)
                ? ""
                : string.Concat(char.ToUpperInvariant(cleaned[0]).ToString(), (cleaned.Length > 1) ? cleaned.Substring(1) : "");
        }
        string id = string.Join("", tokens);
        // When nothing is left, for example raw "__" or null with fallbackIdx 5, the result is
        // "Joint5".
        if (string.IsNullOrWhiteSpace(id))
        {
            return global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<int, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<int, string>, global::Microsoft.FSharp.Core.Unit, string, string, int>("Joint%d")).Invoke(fallbackIdx);
        }
        // A result that starts with a digit gets a "J" prefix. For example, "3d axis" becomes
        // "3dAxis" and then "J3dAxis".
        if (char.IsDigit(id[0]))
        {
            return "J" + id;
        }
        return id;
    }

    /// <summary>
    /// Returns defVal when the key is missing or null, or when GetValue&lt;double&gt; throws. That
    /// happens, for example, for a string "1.5" or a nested object.
    /// </summary>
    internal static double GetDoubleOrDefault(global::System.Text.Json.Nodes.JsonObject jo, string key, double defVal)
    {
        try
        {
            return (!jo.ContainsKey(key) || jo[key] == null) ? defVal : jo[key].GetValue<double>();
        }
        catch (global::System.Exception)
        {
        }
        return defVal;
    }

    internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, double, double, double, global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>>> ParseJointSpec(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::System.Text.Json.Nodes.JsonObject>> bindingsById, global::System.Text.Json.Nodes.JsonObject jo, string jid, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        // A missing or null "kind" counts as "prismatic". A given kind is trimmed but keeps its
        // case.
        string kind = (!jo.ContainsKey("kind") || jo["kind"] == null) ? "prismatic" : jo["kind"].GetValue<string>().Trim();
        // Without an explicit unit, kind "revolute" (any case) gets "rad" and every other kind
        // gets "m".
        string unit = (!jo.ContainsKey("unit") || jo["unit"] == null) ? ((!kind.Equals("revolute", StringComparison.OrdinalIgnoreCase)) ? "m" : "rad") : jo["unit"].GetValue<string>().Trim();
        // "rad" scales by 180/π and "m" by 1000, and any other unit by 1. For example, a revolute
        // joint with max 1.5708 and no unit gives a scaled max of about 90.0. A prismatic joint
        // with no limits gives 0 to 1000.
        double scaleFactor = ((!unit.Equals("rad", StringComparison.OrdinalIgnoreCase)) ? ((!unit.Equals("m", StringComparison.OrdinalIgnoreCase)) ? 1.0 : 1000.0) : (180.0 / Math.PI));
        double min = GetDoubleOrDefault(jo, "min", 0.0);
        double max = GetDoubleOrDefault(jo, "max", 1.0);
        // The initial value defaults to the unscaled min, and all three values are scaled
        // afterwards by the same factor.
        double init = GetDoubleOrDefault(jo, "initial", min);
        // A binding accepted by NonScaleEntryPredicate is looked up first. Only if none exists is
        // JointIdMatcher tried. In each case the first matching list element wins.
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, global::System.Text.Json.Nodes.JsonObject>> matchOpt = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::System.Tuple<string, string, global::System.Text.Json.Nodes.JsonObject>>(new NonScaleEntryPredicate(jid), bindingsById);
        if (matchOpt == null)
        {
            matchOpt = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::System.Tuple<string, string, global::System.Text.Json.Nodes.JsonObject>>(new JointIdMatcher(jid), bindingsById);
        }
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> matchedBindingJo;
        if (matchOpt == null)
        {
            matchedBindingJo = null;
        }
        else
        {
            global::System.Tuple<string, string, global::System.Text.Json.Nodes.JsonObject> bVal = matchOpt.Value;
            matchedBindingJo = global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>.Some(bVal.Item3);
        }
        // This always returns Some. The tuple holds jid, kind, unit, the scaled min, max and
        // initial values, and the original JSON. Its eighth slot is a nested one-item tuple
        // holding the optional binding object, because System.Tuple puts items after the seventh
        // into a rest tuple.
        return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, double, double, double, global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>>>.Some(new global::System.Tuple<string, string, string, double, double, double, global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>>(jid, kind, unit, min * scaleFactor, max * scaleFactor, init * scaleFactor, jo, new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>(matchedBindingJo)));
    }

    /// <summary>
    /// Generates fallback ds2 v2 source for one system. It contains a Sequence flow with one 250 ms
    /// work per name, a chain line and an api Start that points at the first work. Lines end with
    /// "\n" on every platform.
    /// </summary>
    internal static string BuildEquipmentLibrarySource(string label, string cleanId, string sysIdent, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, double, double, double, global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>>> parsedJointSpecs, global::Microsoft.FSharp.Core.Unit unitVar0)
    {
        // A non-empty spec list is mapped with its indexes through LimitNameGenerator, flattened,
        // and cleared of duplicates, keeping first-occurrence order. An empty list uses Actuate,
        // HoldPose and ReturnHome, so Head below always has a value in that case.
        global::Microsoft.FSharp.Collections.FSharpList<string> workNames = (parsedJointSpecs.TailOrNull != null) ? global::Microsoft.FSharp.Collections.ListModule.Distinct(global::Microsoft.FSharp.Collections.ListModule.Concat(global::Microsoft.FSharp.Collections.ListModule.MapIndexed<global::System.Tuple<string, string, string, double, double, double, global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>>, global::Microsoft.FSharp.Collections.FSharpList<string>>(LimitNameGenerator.Instance, parsedJointSpecs))) : global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("Actuate", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("HoldPose", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ReturnHome", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
        StringBuilder sb = new StringBuilder();
        sb.Append("ds2 v2;\n\n");
        // A blank label falls back to cleanId.
        sb.AppendFormat("// 3D Equipment Library Asset: {0} ({1})\n", cleanId, string.IsNullOrWhiteSpace(label) ? cleanId : label);
        // The doubled braces are format escapes that emit a literal "{". For sysIdent "Gripper"
        // this writes "project Gripper_Project {".
        sb.AppendFormat("project {0}_Project {{\n", sysIdent);
        sb.AppendFormat("  active {0};\n\n", sysIdent);
        sb.AppendFormat("  system {0} {{\n", sysIdent);
        sb.Append("    flow Sequence {\n");
        foreach (string workName in workNames)
        {
            sb.AppendFormat("      work {0} {{ duration 250ms; }}\n", workName);
        }
        // The chain line, such as "Actuate > HoldPose > ReturnHome;", is only written when there
        // are at least two works.
        if (workNames.Length >= 2)
        {
            sb.AppendFormat("      {0};\n", string.Join(" > ", workNames));
        }
        sb.Append("    }\n");
        sb.AppendFormat("    api Start = Sequence.{0};\n", workNames.Head);
        sb.Append("  }\n");
        sb.Append("}\n");
        return sb.ToString();
    }

    /// <summary>
    /// Returns ds2 v2 source and a flag that is true when the generated fallback was used instead
    /// of the supplied raw text. raw must not be null.
    /// </summary>
    internal static global::System.Tuple<string, bool> MigrateOrGenerateDs2Source(string label, string cleanId, string sysIdent, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, double, double, double, global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>>> parsedJointSpecs, string raw, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        string trimmedRaw = raw.TrimStart();
        string ds2SourceCode;
        // Text that already starts with "ds2 v2" (any case, after leading whitespace) is only
        // changed to LF line endings.
        if (trimmedRaw.StartsWith("ds2 v2", StringComparison.OrdinalIgnoreCase))
        {
            ds2SourceCode = normalizeLf(raw);
        }
        else
        {
            try
            {
                // Older text is migrated to "ds2/v2" with no guard-edge bindings. If the report
                // holds no migrated source, only the header is rewritten.
                global::System.Tuple<global::Melronor.Core.MigrationReport, global::Melronor.Core.SdfDocument> migration = global::Melronor.Core.CoreEngine.migrateDs2SourceTo("ds2/v2", global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.GuardEdgeBinding>.Empty, raw);
                global::Melronor.Core.MigrationReport report = migration.Item1;
                ds2SourceCode = !string.IsNullOrWhiteSpace(report.MigratedSource)
                    ? normalizeLf(report.MigratedSource)
                    : Regex.Replace(normalizeLf(raw), "^\\s*ds2\\s+v1\\s*;", "ds2 v2;", RegexOptions.IgnoreCase);
            }
            catch (global::System.Exception)
            {
                // If the migration throws, the same header rewrite is used, so analysis still runs
                // on something.
                ds2SourceCode = Regex.Replace(normalizeLf(raw), "^\\s*ds2\\s+v1\\s*;", "ds2 v2;", RegexOptions.IgnoreCase);
            }
        }
        try
        {
            global::System.Tuple<global::Melronor.Core.SdfDocument, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic>> analysisPack = global::Melronor.Core.CoreEngine.parseAndAnalyzeDs2(ds2SourceCode);
            global::Melronor.Core.SdfDocument doc = analysisPack.Item1;
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic> diagnostics = analysisPack.Item2;
            // The source is fatal if any diagnostic is accepted by ErrorDiagnosticPredicate.
            bool isFatal = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Core.Diagnostic>(ErrorDiagnosticPredicate.Instance, diagnostics);
            // This checks the original raw text, not the migrated result, so a source that was
            // migrated still counts as v1 here.
            bool isSourceV1 = raw.TrimStart().StartsWith("ds2 v1", StringComparison.OrdinalIgnoreCase);
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.SystemDecl> systems = doc.Project.Systems;
            bool hasUnknownSystem;
            // An empty system list, or any system accepted by ReferenceSystemPredicate, always
            // forces the fallback. PreviewSystemPredicate is only applied when the source was v1
            // or declares more than one system.
            if (systems.TailOrNull == null || global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Core.SystemDecl>(ReferenceSystemPredicate.Instance, systems))
            {
                hasUnknownSystem = true;
            }
            else if (isSourceV1 || systems.Length > 1)
            {
                hasUnknownSystem = global::Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Core.SystemDecl>(PreviewSystemPredicate.Instance, systems);
            }
            else
            {
                hasUnknownSystem = false;
            }
            // The fallback is also chosen when the final text still does not begin with "ds2 v2".
            // That can happen when the header rewrite found no v1 header to replace.
            bool useFallback = (isFatal || hasUnknownSystem || !ds2SourceCode.TrimStart().StartsWith("ds2 v2", StringComparison.OrdinalIgnoreCase));
            return new global::System.Tuple<string, bool>(useFallback ? BuildEquipmentLibrarySource(label, cleanId, sysIdent, parsedJointSpecs, null) : ds2SourceCode, useFallback);
        }
        catch (global::System.Exception)
        {
            // Any exception from parsing or from reading the analysed document yields the
            // generated source, with the flag set to true.
            return new global::System.Tuple<string, bool>(BuildEquipmentLibrarySource(label, cleanId, sysIdent, parsedJointSpecs, null), true);
        }
    }

    /// <summary>
    /// Appends exactly three WorkPhaseLerp binding objects for one joint, for its Minimum, Maximum
    /// and Initial values in that order. All three target the same joint id.
    /// </summary>
    internal static void AddMotionBindings(global::System.Text.Json.Nodes.JsonArray motionBindingsArr, global::Microsoft.FSharp.Core.FSharpFunc<string, string> claimJointId, int idx, string jid, double minScaled, double maxScaled, double initScaled, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        string cleanWorkJoint = ToPascalIdentifier(jid, idx + 1);
        // claimJointId is called once per call. Its argument always starts with "Joint_": jid
        // "Lift" becomes "Joint_Lift", while "joint_lift" is passed as it is.
        string canonicalJointId = (!jid.StartsWith("Joint_", StringComparison.OrdinalIgnoreCase)) ? claimJointId.Invoke("Joint_" + jid) : claimJointId.Invoke(jid);
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double>> limits = global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double>>.Cons(new global::System.Tuple<string, double>("Minimum", minScaled), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double>>.Cons(new global::System.Tuple<string, double>("Maximum", maxScaled), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double>>.Cons(new global::System.Tuple<string, double>("Initial", initScaled), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double>>.Empty)));
        foreach (global::System.Tuple<string, double> matched in limits)
        {
            double val = matched.Item2;
            string sem = matched.Item1;
            global::System.Text.Json.Nodes.JsonObject item_0 = new global::System.Text.Json.Nodes.JsonObject();
            item_0["bindingMode"] = JsonValue.Create("WorkPhaseLerp");
            item_0["sourceKind"] = JsonValue.Create("Work");
            // The reference has the form "Sequence.<cleanWorkJoint>_Minimum". The "Sequence"
            // prefix matches the flow name written by BuildEquipmentLibrarySource.
            item_0["sourceRef"] = JsonValue.Create(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("Sequence.%s_%s")).Invoke(cleanWorkJoint).Invoke(sem));
            item_0["targetJoint"] = JsonValue.Create(canonicalJointId);
            item_0["activeTargetValue"] = JsonValue.Create(val);
            // Each of the three entries uses the scaled initial value as its safe hold value,
            // whichever limit it drives.
            item_0["safeHoldValue"] = JsonValue.Create(initScaled);
            item_0["durationSource"] = JsonValue.Create("Duration");
            item_0["interpolation"] = JsonValue.Create("SmoothStep");
            motionBindingsArr.Add(item_0);
        }
    }
}
