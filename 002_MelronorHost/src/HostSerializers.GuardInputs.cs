/*
 * Builds the JSON report of the guard inputs of a control project IR. `effectiveGuardInput`
 * resolves where each guard input's value comes from: `work_input` guards are looked up in the
 * IR's input snapshot, and other guards keep their recorded source and value.
 * `serializeGuardInputs` walks the guard environment from `ClosedInitialGuard.environment` and
 * sorts each input into buckets: assumed initials, applied snapshot values, observe aliases, token
 * initials and unmeasured referenced inputs. It then adds `serializeSnapshotInputs` and a second
 * pass for overridden derived inputs. `serializeGuardInputsAndApplyOverride` wraps that report and
 * rewrites the evidence status when derived inputs were overridden.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Ir;


namespace Melronor.Host;

public static partial class HostSerializers
{
/// <summary>
/// Retourne 'true' si la valeur du filtre est Null ou si elle est vide
/// </summary>
internal static bool PassesWorkFilter(FSharpOption<FSharpSet<string>> workFilterOpt, string k)
{
    FSharpOption<FSharpSet<string>> workFilterOpt2 = workFilterOpt;
    if (workFilterOpt2 != null)
    {
        FSharpOption<FSharpSet<string>> fsharpOption = workFilterOpt2;
        FSharpSet<string> value = fsharpOption.Value;

        // A non-empty set admits only the keys it lists, so the set {"A"} with k "B" gives false;
        // a null option or an empty set lets every key pass.
        if (!value.IsEmpty)
        {
        value = fsharpOption.Value;

        return value.Contains(k);
        }
    }

    return true;
}

/// <summary>
/// Serialize the scalar value
/// </summary>
public static JsonNode scalarValueToJson(ScalarValue value)
{
    ScalarValue obj = value;
    if (obj is ScalarValue.BooleanValue) {
        ScalarValue.BooleanValue booleanValue = (ScalarValue.BooleanValue)obj;
        bool item = booleanValue.Item;
        return JsonValue.Create(item);
    }
    if (obj is ScalarValue.IntegerValue) {
        ScalarValue.IntegerValue integerValue = (ScalarValue.IntegerValue)obj;
        int item2 = integerValue.Item;
        int num = item2;
        return JsonValue.Create(num);
    }
    if (obj is ScalarValue.RealValue) {
        ScalarValue.RealValue realValue = (ScalarValue.RealValue)obj;
        float item3 = realValue.Item;
        // The single-precision value is widened to double before serialization, so 0.1f is written
        // as 0.10000000149011612.
        double num2 = item3;
        return JsonValue.Create(num2);
    }
    if (obj is ScalarValue.LRealValue) {
        ScalarValue.LRealValue lrealValue = (ScalarValue.LRealValue)obj;
        double item4 = lrealValue.Item;
        double num3 = item4;
        return JsonValue.Create(num3);
    }
    if (obj is ScalarValue.StringValue) {
        ScalarValue.StringValue stringValue = (ScalarValue.StringValue)obj;
        string item5 = stringValue.Item;
        string text = item5;
        return JsonValue.Create(text);
    }
    // Any case not matched above, other than the unmeasured case, serializes as the text
    // "NOT_APPLICABLE".
    if (obj.IsUnmeasuredValue) {
        string text2 = "UNMEASURED";
        return JsonValue.Create(text2);
    }
    string text3 = "NOT_APPLICABLE";
    return JsonValue.Create(text3);
}

internal static Tuple<string, FSharpOption<ScalarValue>> effectiveGuardInput(ControlProjectIr ir, GuardInputRecord input)
{
    // Work inputs ignore their recorded source and are looked up by their full GuardName in the
    // IR's InputSnapshot map.
    if (string.Equals(input.GuardCategory, "work_input")) {
        FSharpOption<ScalarValue> fsharpOption = MapModule.TryFind<string, ScalarValue>(input.GuardName, ir.InputSnapshot);
        if (fsharpOption != null) {
            FSharpOption<ScalarValue> fsharpOption2 = fsharpOption;
            ScalarValue value = fsharpOption2.Value;
            return new Tuple<string, FSharpOption<ScalarValue>>("INPUT_SNAPSHOT", FSharpOption<ScalarValue>.Some(value));
        }
        // A work input absent from the snapshot gets this reason with no value (a null F# option);
        // later code treats a reason starting with "UNMEASURED" as not measured.
        return new Tuple<string, FSharpOption<ScalarValue>>("UNMEASURED_PHYSICAL_INPUT", null);
    }
    // Every non-work guard keeps the source and value already stored on its record.
    return new Tuple<string, FSharpOption<ScalarValue>>(input.GuardSource, input.GuardValue);
}

internal static bool IsPhysicalInput(ControlProjectIr ir, GuardInputRecord input)
{
    // Work inputs and inputs matching a scoped variable count as physical without checking any
    // observes.
    if (string.Equals(input.GuardCategory, "work_input") || ListModule.Exists<IrScopedVariable>(new ScopedVariableGuardMatch(input), ir.Variables)) {
        return true;
    }
    // Otherwise the input is physical only if it matches an unaliased observe, searching the
    // declared observes followed by the instance observes.
    return ListModule.Exists<IrScopedObserve>(new UnaliasedObserveGuardMatch(ir, input), ListModule.Append<IrScopedObserve>(ir.Observes, IrInputBindings.instanceObserves(ir)));
}

/// <summary>
/// Serializes the snapshot inputs
/// </summary>
public static JsonArray serializeSnapshotInputs(ControlProjectIr ir)
{
    GuardEnvironment guardEnvironment = ClosedInitialGuard.environment(ir);
    JsonArray jsonArray = new JsonArray();

    FSharpList<GuardInputRecord> fsharpList = guardEnvironment.GuardInputs;
    FSharpList<GuardInputRecord> fsharpList2 = fsharpList.TailOrNull;
    // TailOrNull is null only on the empty list, so this loop visits each element once and stops
    // at the terminating empty node.
    while (fsharpList2 != null)
    {
        GuardInputRecord headOrDefault = fsharpList.HeadOrDefault;
        Tuple<string, FSharpOption<ScalarValue>> tuple = effectiveGuardInput(ir, headOrDefault);
        // Only inputs resolved from the snapshot with a present value are listed, so unmeasured
        // work inputs never appear here.
        if (string.Equals(tuple.Item1, "INPUT_SNAPSHOT") && tuple.Item2 != null)
        {
            ScalarValue value = tuple.Item2.Value;

            JsonObject jsonObject = new JsonObject();

            jsonObject["name"] = JsonValue.Create(headOrDefault.GuardName);

            jsonObject["shortName"] = JsonValue.Create(headOrDefault.GuardShortName);

            jsonObject["value"] = scalarValueToJson(value);

            jsonObject["declaredType"] = JsonValue.Create(headOrDefault.GuardDeclaredType);

            jsonObject["source"] = JsonValue.Create("INPUT_SNAPSHOT");

            jsonObject["physicalInput"] = JsonValue.Create(IsPhysicalInput(ir, headOrDefault));

            jsonObject["referencedByGuards"] = JsonValue.Create(headOrDefault.GuardReferenced);

            // Each entry is marked as a fixed assumed value, since the snapshot supplies one value
            // rather than a measurement.
            jsonObject["measurement"] = JsonValue.Create("ASSUMED_FIXED_VALUE_NOT_MEASURED");
            jsonArray.Add(jsonObject);
        }
        fsharpList = fsharpList2;
        fsharpList2 = fsharpList.TailOrNull;
    }
    return jsonArray;
}

/// <summary>
/// Serializes the guard inputs
/// </summary>
public static JsonObject serializeGuardInputs(ControlProjectIr ir)
{
    GuardEnvironment guardEnvironment = ClosedInitialGuard.environment(ir);

    JsonObject jsonObject = new JsonObject();

    // The schema and profile strings identify the format of this report to its consumers.
    jsonObject["schema"] = JsonValue.Create("melronor-guard-inputs/1");

    jsonObject["profile"] = JsonValue.Create("CLOSED_INITIAL_VALUES_PLUS_FIXED_INPUT_SNAPSHOT");

    // These five containers become, in order, assumedInputs, inputSnapshotApplied, observeAliases,
    // tokenFieldInitial and unmeasuredReferencedInputs.
    JsonArray jsonArray = new JsonArray();

    JsonObject jsonObject2 = new JsonObject();

    JsonObject jsonObject3 = new JsonObject();

    JsonObject jsonObject4 = new JsonObject();

    JsonArray jsonArray2 = new JsonArray();


    FSharpList<GuardInputRecord> fsharpList = guardEnvironment.GuardInputs;
    FSharpList<GuardInputRecord> fsharpList2 = fsharpList.TailOrNull;
    while (fsharpList2 != null)
    {
        GuardInputRecord headOrDefault = fsharpList.HeadOrDefault;
        Tuple<string, FSharpOption<ScalarValue>> tuple = effectiveGuardInput(ir, headOrDefault);
        bool unmeasured = false;
        if (string.Equals(tuple.Item1, "INPUT_SNAPSHOT"))
        {
            if (tuple.Item2 != null) {
                ScalarValue value = tuple.Item2.Value;
                // Applied snapshot values are keyed by short name, so when two inputs share a
                // short name the later one overwrites the earlier.
                jsonObject2[headOrDefault.GuardShortName] = scalarValueToJson(value);
            } else {
                string item = tuple.Item1;
                unmeasured = item.StartsWith("UNMEASURED", StringComparison.Ordinal) && headOrDefault.GuardReferenced;
            }
        }
        else if (string.Equals(tuple.Item1, "DECLARED_INITIAL"))
        {
            if (tuple.Item2 == null) {
                string item2 = tuple.Item1;
                unmeasured = item2.StartsWith("UNMEASURED", StringComparison.Ordinal) && headOrDefault.GuardReferenced;
            } else {
                FSharpOption<ScalarValue> item3 = tuple.Item2;
                // A declared initial value is listed as an assumed input only when the record is
                // flagged as assumed; the entry tells the caller to override it with an input
                // snapshot using the record's hint.
                if (!headOrDefault.GuardAssumed) {
                    string item4 = tuple.Item1;
                    unmeasured = item4.StartsWith("UNMEASURED", StringComparison.Ordinal) && headOrDefault.GuardReferenced;
                } else {
                    ScalarValue value2 = item3.Value;

                    JsonObject jsonObject5 = new JsonObject();

                    jsonObject5["name"] = JsonValue.Create(headOrDefault.GuardName);

                    jsonObject5["shortName"] = JsonValue.Create(headOrDefault.GuardShortName);

                    jsonObject5["value"] = scalarValueToJson(value2);

                    jsonObject5["declaredType"] = JsonValue.Create(headOrDefault.GuardDeclaredType);

                    jsonObject5["source"] = JsonValue.Create("DECLARED_INITIAL");

                    jsonObject5["writable"] = JsonValue.Create(true);

                    jsonObject5["referencedByGuards"] = JsonValue.Create(headOrDefault.GuardReferenced);

                    jsonObject5["overrideWith"] = JsonValue.Create("inputSnapshot " + headOrDefault.GuardHint);
                    jsonArray.Add(jsonObject5);
                }
            }
        }
        else if (!string.Equals(tuple.Item1, "OBSERVE_ALIAS_WORK_FINISH"))
        {
            string item5 = tuple.Item1;
            unmeasured = item5.StartsWith("UNMEASURED", StringComparison.Ordinal) && headOrDefault.GuardReferenced;
        }
        else
        {
            JsonObject jsonObject6 = jsonObject3;

            string guardShortName = headOrDefault.GuardShortName;
            // An alias whose target option is empty is recorded with an empty-string target.
            string text = Operators.DefaultArg<string>(headOrDefault.GuardAliasTarget, "");
            jsonObject6[guardShortName] = JsonValue.Create(text);
        }

        string type;
        if (unmeasured)
        {
            JsonObject jsonObject7 = new JsonObject();

            jsonObject7["name"] = JsonValue.Create(headOrDefault.GuardName);

            jsonObject7["shortName"] = JsonValue.Create(headOrDefault.GuardShortName);

            jsonObject7["declaredType"] = JsonValue.Create(headOrDefault.GuardDeclaredType);

            jsonObject7["reason"] = JsonValue.Create(tuple.Item1);

            // For work inputs, the example value is chosen from the lowercased declared type, so
            // "DINT" gives 1, "REAL" gives 1.0, "string" gives "value", and any other type gives
            // true.
            if (string.Equals(headOrDefault.GuardCategory, "work_input")) {
                JsonObject jsonObject8 = new JsonObject();

                type = headOrDefault.GuardDeclaredType.ToLowerInvariant();

                JsonValue jv;
                if (string.Equals(type, "int32") || string.Equals(type, "dint")) {
                    int value3 = 1;
                    jsonObject8[headOrDefault.GuardName] = JsonValue.Create(value3);
                } else if (string.Equals(type, "float32") || string.Equals(type, "lreal") || string.Equals(type, "real")) {
                    double value4 = 1.0;
                    jv = JsonValue.Create(value4);

                    jsonObject8[headOrDefault.GuardName] = jv;
                } else if (string.Equals(type, "string")) {
                    string value5 = "value";
                    jv = JsonValue.Create(value5);

                    jsonObject8[headOrDefault.GuardName] = jv;
                } else {
                    bool value6 = true;
                    jv = JsonValue.Create(value6);

                    jsonObject8[headOrDefault.GuardName] = jv;
                }

                jsonObject7["inputSnapshotExample"] = jsonObject8;
                jsonObject7["fixGuidance"] = JsonValue.Create($"Provide inputSnapshot: {{\"{headOrDefault.GuardName}\": true}} when calling melronor.verify.run to measure this Work sensor input.");
            } else if (!string.IsNullOrEmpty(headOrDefault.GuardHint)) {
                jsonObject7["inputSnapshotExample"] = JsonValue.Create(headOrDefault.GuardHint);
            } else {
                jsonObject7["inputSnapshotExample"] = null;
            }
            jsonArray2.Add(jsonObject7);
        }

        // Token inputs are recorded whatever branch ran above, and use the record's raw GuardValue
        // rather than the resolved one; a missing value is written as "UNMEASURED".
        if (string.Equals(headOrDefault.GuardCategory, "token")) {
            JsonObject jsonObject9 = jsonObject4;
            type = headOrDefault.GuardShortName;
            FSharpOption<ScalarValue> value2;
            JsonNode value;
            if ((value2 = headOrDefault.GuardValue) == null) {
                string value9 = "UNMEASURED";
                value = JsonValue.Create(value9);
            } else {
                FSharpOption<ScalarValue> fsharpOption = value2;
                ScalarValue value10 = fsharpOption.Value;

                value = scalarValueToJson(value10);
            }

            jsonObject9[type] = value;
        }
        fsharpList = fsharpList2;
        fsharpList2 = fsharpList.TailOrNull;
    }

    jsonObject["assumedInputs"] = jsonArray;

    jsonObject["inputSnapshotApplied"] = jsonObject2;

    // The snapshot-input list is built by a separate call that rebuilds the guard environment from
    // the IR.
    jsonObject["snapshotInputs"] = serializeSnapshotInputs(ir);


    JsonArray jsonArray3 = new JsonArray();

    // This second pass reads each record's own GuardSource, not effectiveGuardInput. It lists only
    // records sourced from the snapshot that have both an alias target and a value.
    fsharpList = guardEnvironment.GuardInputs;
    fsharpList2 = fsharpList.TailOrNull;
    while (fsharpList2 != null)
    {
        GuardInputRecord headOrDefault2 = fsharpList.HeadOrDefault;

        string guardSource = headOrDefault2.GuardSource;
        FSharpOption<string> guardAliasTarget = headOrDefault2.GuardAliasTarget;
        FSharpOption<ScalarValue> guardValue = headOrDefault2.GuardValue;
        if (string.Equals(guardSource, "INPUT_SNAPSHOT") && guardAliasTarget != null)
        {
            FSharpOption<string> fsharpOption2 = guardAliasTarget;
            if (guardValue != null)
            {
                FSharpOption<ScalarValue> fsharpOption = guardValue;
                ScalarValue value = fsharpOption.Value;

                string value2 = fsharpOption2.Value;

                JsonObject jsonObject10 = new JsonObject();

                jsonObject10["name"] = JsonValue.Create(headOrDefault2.GuardName);

                jsonObject10["shortName"] = JsonValue.Create(headOrDefault2.GuardShortName);

                jsonObject10["derivedFrom"] = JsonValue.Create(value2);

                jsonObject10["derivation"] = JsonValue.Create("OBSERVE_ALIAS_WORK_FINISH");

                jsonObject10["value"] = scalarValueToJson(value);
                jsonArray3.Add(jsonObject10);
            }
        }
        fsharpList = fsharpList2;
        fsharpList2 = fsharpList.TailOrNull;
    }
    jsonObject["overriddenDerivedInputs"] = jsonArray3;

    jsonObject["observeAliases"] = jsonObject3;

    jsonObject["tokenFieldInitial"] = jsonObject4;

    jsonObject["unmeasuredReferencedInputs"] = jsonArray2;

    // The scope statement records that one snapshot applies to every scan, with no inputs that
    // vary over time.
    jsonObject["snapshotScope"] = JsonValue.Create("FIXED_FOR_EVERY_SCAN_NO_TIME_VARYING_SCENARIO");
    return jsonObject;
}

public static Tuple<JsonObject, int, string> serializeGuardInputsAndApplyOverride(ControlProjectIr ir, string rawEvidenceStatus)
{
    JsonObject jsonObject = serializeGuardInputs(ir);
    int num;
    // The count is 0 when the node is missing or is not an array.
    JsonNode jsonNode = jsonObject["overriddenDerivedInputs"];
    int num2;
    if (jsonNode is JsonArray jsonArray) {
        JsonArray jsonArray2 = jsonArray;
        num2 = jsonArray2.Count;
    } else {
        num2 = 0;
    }
    num = num2;
    JsonObject jsonObject2 = jsonObject;
    int num3 = num;
    // Any status is replaced when at least one derived input was overridden, unless it is null or
    // starts with "VERIFIED_FAIL". With a count of 2, "VERIFIED_PASS" becomes
    // "NOT_RUN_DERIVED_INPUT_OVERRIDDEN", while "VERIFIED_FAIL_X" stays as it is; a count of 0
    // leaves the status unchanged.
    string item = ((num > 0 && rawEvidenceStatus != null && !rawEvidenceStatus.StartsWith("VERIFIED_FAIL", StringComparison.Ordinal)) ? "NOT_RUN_DERIVED_INPUT_OVERRIDDEN" : rawEvidenceStatus);
    // The tuple returns the report, the override count and the possibly rewritten status.
    return new Tuple<JsonObject, int, string>(jsonObject2, num3, item);
}
}
