/*
 * Checks the "intake" and "intakeSheet" values of a JSON request payload and shapes the intake
 * part of a response object. ValidateIntakeRequest returns the first rejection as a JSON object,
 * or none when the request passes. shapeGuideOnly handles payloads that have no source text, and
 * shapeSourceAnswer handles payloads that do. Because their guards are opposite, at most one of
 * them acts on a given payload. Both read the same lazily built rules and change the passed result
 * object in place. The small function classes pair and filter indexed JSON nodes, and CapSet is an
 * immutable record of eight integer fields with structural equality, ordering and hashing.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>Reads the payload's source string; none when it is absent, not a string, or blank.</summary>
    internal static FSharpOption<string> sourceText(JsonObject payload) =>
        payload.ContainsKey("source")
            ? stringOf(payload["source"]) is FSharpOption<string> x && !string.IsNullOrWhiteSpace(x.Value)
                ? FSharpOption<string>.Some(x.Value) : null
            : null;

    /// <summary>
    /// Returns Some(rejection) for the first failing check and null (F# None) when every check
    /// passes. The checks run in a fixed order: the kind list, then the sheet, then the source
    /// header. For example, a payload with a readable intakeSheet and a source that isV1Source
    /// accepts passes the first two checks and is rejected by the third.
    /// </summary>
    internal static FSharpOption<JsonObject> ValidateIntakeRequest(JsonObject payload, Unit unitVar)
    {
        // Forcing the lazy value once lets both readers below use the same rule set.
        var rules = HostIntake.rules.Value;
        // An absent "intake" key counts as Ok(None), so only a value that is present but
        // unreadable can reject. The Error object from readKinds becomes the rejection unchanged.
        var k = present(payload, "intake")
            ? readKinds(rules, payload["intake"]) is FSharpResult<FSharpList<string>, JsonObject> bound_ && bound_.Tag == FSharpResult<FSharpList<string>, JsonObject>.Tags.Ok
                ? FSharpResult<FSharpOption<FSharpList<string>>, JsonObject>.NewOk(FSharpOption<FSharpList<string>>.Some(bound_.ResultValue))
                : FSharpResult<FSharpOption<FSharpList<string>>, JsonObject>.NewError((JsonObject)bound_.ErrorValue)
            : FSharpResult<FSharpOption<FSharpList<string>>, JsonObject>.NewOk(null);
        // Returning here means the sheet is never read when the kind list already failed.
        if (k.Tag == FSharpResult<FSharpOption<FSharpList<string>>, JsonObject>.Tags.Error) {
            return FSharpOption<JsonObject>.Some(k.ErrorValue);
        }
        // Uses the same pattern for the sheet: an absent key is Ok(None) and a read error is
        // passed through as the rejection.
        var j = present(payload, "intakeSheet")
            ? readSheet(rules, payload["intakeSheet"]) is FSharpResult<SheetInput, JsonObject> bound_1 && bound_1.Tag == FSharpResult<SheetInput, JsonObject>.Tags.Ok
                ? FSharpResult<FSharpOption<SheetInput>, JsonObject>.NewOk(FSharpOption<SheetInput>.Some(bound_1.ResultValue))
                : FSharpResult<FSharpOption<SheetInput>, JsonObject>.NewError((JsonObject)bound_1.ErrorValue)
            : FSharpResult<FSharpOption<SheetInput>, JsonObject>.NewOk(null);
        if (j.Tag == FSharpResult<FSharpOption<SheetInput>, JsonObject>.Tags.Error) {
            return FSharpOption<JsonObject>.Some(j.ErrorValue);
        }
        // Null here means the payload has no intakeSheet key, because read errors have already
        // returned.
        var sheetOpt = j.ResultValue;
        // The header rule only applies when a non-blank source and a readable sheet are both
        // present. A payload with a kind list alone and a source accepted by isV1Source is not
        // rejected by this check.
        if (sourceText(payload) is FSharpOption<string> sv_ && sheetOpt is not null
            && isV1Source(sv_.Value)) {
            return FSharpOption<JsonObject>.Some(
                rejection("HOST-E422_INTAKE_REQUIRES_DS2_V2",
                          "intakeSheet audits ds2 v2 sources only."
                          + " Write the source with the 'ds2 v2;' header (AI-IMAGE-KIT §3).",
                          "source", null, "Write the source with the 'ds2 v2;' header."));
        }
        // Null is F# None and means the request is acceptable.
        return null;
    }

    /// <summary>
    /// Returns null without reading the rules when the payload is none or has neither intake key.
    /// For example, a payload holding only "source" yields null.
    /// </summary>
    public static FSharpOption<JsonObject> probeRejection(FSharpOption<JsonObject> payloadOpt) =>
        payloadOpt is not null && (present(payloadOpt.Value, "intake") || present(payloadOpt.Value, "intakeSheet"))
            ? ValidateIntakeRequest(payloadOpt.Value, null) : null;

    /// <summary>Replaces quickCard with an omitted marker that recalls the probe, drops the examples
    /// and, unless includeGuide is true, strips the guide's content keys.</summary>
    internal static void omitQuickCard(JsonObject payload, string profile, JsonObject result)
    {
        // Overwrites any existing quickCard with a marker. The marker names the probe call
        // together with the profile argument that would request it again.
        result["quickCard"] = new JsonObject {
            ["omitted"] = true,
            ["recall"] = new JsonObject {
                ["name"] = "melronor.ai.probe",
                ["arguments"] = new JsonObject { ["guidanceProfile"] = profile }
            }
        };
        // Remove simply returns false when "examples" is absent, so the result is discarded.
        _ = result.Remove("examples");
        // The guide keeps its content only when includeGuide is present and kindOf reports the
        // JSON literal true. Any other value, such as a string, still strips it. A guide that is
        // not a JSON object is left alone.
        if (!(present(payload, "includeGuide") && kindOf(payload["includeGuide"]) == System.Text.Json.JsonValueKind.True)
            && result["guide"] is JsonObject guide_) {
            // Only these three keys are removed; any other guide keys stay.
            foreach (var key in new[]{"content", "contentProfile", "omittedSections"}) {
                _ = guide_.Remove(key);
            }
        }
    }

    /// <summary>Spec assembly with no source text: writes the intake echo and nextCalls.</summary>
    public static void shapeGuideOnly(FSharpOption<JsonObject> payloadOpt, string profile, JsonObject result,
                                      Lazy<JsonObject> syntaxTemplates)
    {
        // Acts only when an intake key is present and sourceText finds no usable source. This is
        // the exact inverse of the source condition in shapeSourceAnswer.
        if (payloadOpt is null || !(present(payloadOpt.Value, "intake") || present(payloadOpt.Value, "intakeSheet"))
            || sourceText(payloadOpt.Value) is not null) {
            return;
        }
        var payload = payloadOpt.Value;
        var rules = HostIntake.rules.Value;
        // Unlike the validation path, a value that fails to read becomes None here rather than an
        // error, so respond may get None for both inputs.
        var kinds = present(payload, "intake") && readKinds(rules, payload["intake"]) is FSharpResult<FSharpList<string>, JsonObject> bound_
                    && bound_.Tag == FSharpResult<FSharpList<string>, JsonObject>.Tags.Ok
            ? FSharpOption<FSharpList<string>>.Some(bound_.ResultValue) : (FSharpOption<FSharpList<string>>)null;
        var sheet = present(payload, "intakeSheet") && readSheet(rules, payload["intakeSheet"]) is FSharpResult<SheetInput, JsonObject> bound_1
                    && bound_1.Tag == FSharpResult<SheetInput, JsonObject>.Tags.Ok
            ? FSharpOption<SheetInput>.Some(bound_1.ResultValue) : (FSharpOption<SheetInput>)null;
        // The outcome supplies the nextCalls and intake values written below.
        var outcome = respond(rules, profile, kinds, sheet, syntaxTemplates);
        // The quickCard, examples and guide are trimmed before the intake answer is written, so
        // all edits land on the same result object.
        omitQuickCard(payload, profile, result);
        result["nextCalls"] = outcome.nextCallList;
        result["intake"] = outcome.intakeJson;
    }

    /// <summary>
    /// Chooses one answer. A readable sheet takes precedence, then a readable kind list. When
    /// neither can be read, the result is not changed. Read failures are skipped in the same way as
    /// in shapeGuideOnly.
    /// </summary>
    internal static void ApplyIntakeResponse(string profile, JsonObject result, FSharpOption<AuditInput> auditInput,
                                             NoRoundCause cause, Lazy<JsonObject> syntaxTemplates, JsonObject payload, Unit unitVar)
    {
        var rules = HostIntake.rules.Value;
        var kinds = present(payload, "intake") && readKinds(rules, payload["intake"]) is FSharpResult<FSharpList<string>, JsonObject> bound_
                    && bound_.Tag == FSharpResult<FSharpList<string>, JsonObject>.Tags.Ok
            ? FSharpOption<FSharpList<string>>.Some(bound_.ResultValue) : (FSharpOption<FSharpList<string>>)null;
        var sheet = present(payload, "intakeSheet") && readSheet(rules, payload["intakeSheet"]) is FSharpResult<SheetInput, JsonObject> bound_1
                    && bound_1.Tag == FSharpResult<SheetInput, JsonObject>.Tags.Ok
            ? FSharpOption<SheetInput>.Some(bound_1.ResultValue) : (FSharpOption<SheetInput>)null;
        // Holds the intake JSON and the next-calls array; it stays null when there is nothing to
        // write.
        FSharpOption<Tuple<JsonObject, JsonArray>> answer;
        if (sheet is not null) {
            // The sheet path is the only one that receives the result, the audit input and the
            // no-round cause.
            var outcome = respondSource(rules, profile, kinds, sheet.Value, payload, result, auditInput, cause);
            // New guidance entries go to the front of an existing fixGuidance array and keep their
            // own order. For example, an existing [a, b] with guidance [x, y] becomes [x, y, a,
            // b]. If result has no fixGuidance array, the entries are dropped.
            if (result["fixGuidance"] is JsonArray fixGuidance) {
                var index = 0;
                foreach (var entry in outcome.guidanceList) {
                    fixGuidance.Insert(index, entry);
                    index++;
                }
            }
            answer = FSharpOption<Tuple<JsonObject, JsonArray>>.Some(new Tuple<JsonObject, JsonArray>(outcome.intake2, outcome.nextCalls2));
        } else if (kinds is not null) {
            var outcome = respondKitWithSource(rules, profile, kinds.Value, payload, syntaxTemplates);
            answer = FSharpOption<Tuple<JsonObject, JsonArray>>.Some(new Tuple<JsonObject, JsonArray>(outcome.intakeJson, outcome.nextCallList));
        } else {
            answer = null;
        }
        // WriteIntakeAnswer is reached only with Some, so it never sees a missing answer.
        if (answer is not null) {
            WriteIntakeAnswer(profile, result, payload, answer, null);
        }
    }

    /// <summary>Spec assembly on the source path: the sheet takes precedence over the kind list;
    /// a value that fails to read is skipped.</summary>
    public static void shapeSourceAnswer(FSharpOption<JsonObject> payloadOpt, string profile, JsonObject result,
                                         FSharpOption<AuditInput> auditInput, NoRoundCause cause, Lazy<JsonObject> syntaxTemplates)
    {
        // Requires an intake key and a non-blank source string. The check on sourceText is the
        // reverse of the one in shapeGuideOnly.
        if (payloadOpt is null || !(present(payloadOpt.Value, "intake") || present(payloadOpt.Value, "intakeSheet"))
            || sourceText(payloadOpt.Value) is null) {
            return;
        }
        var payload = payloadOpt.Value;
        ApplyIntakeResponse(profile, result, auditInput, cause, syntaxTemplates, payload, null);
    }

    /// <summary>
    /// Wraps stringOf as an F# function value. It holds no state, so the single shared Instance can
    /// be reused.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NodeStringReader: FSharpFunc<JsonNode, FSharpOption<string>>
    {
        internal static readonly NodeStringReader Instance = new NodeStringReader();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NodeStringReader() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override FSharpOption<string> Invoke(JsonNode node)
        {
            return HostIntake.stringOf(node);
        }
    }

    /// <summary>
    /// Maps an (index, node) pair to Some(index, object) when the node is a JsonObject. Arrays,
    /// plain values and null nodes give None. The index is kept, so positions still refer to the
    /// source array.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedObjectFilter: FSharpFunc<Tuple<int, JsonNode>, FSharpOption<Tuple<int, JsonObject>>>
    {
        internal static readonly IndexedObjectFilter Instance = new IndexedObjectFilter();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexedObjectFilter() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override FSharpOption<Tuple<int, JsonObject>> Invoke(Tuple<int, JsonNode> tupledArg)
        {
            int index = tupledArg.Item1;
            JsonNode node = tupledArg.Item2;
            return node is JsonObject element
                ? FSharpOption<Tuple<int, JsonObject>>.Some(new Tuple<int, JsonObject>(index, element))
                : null;
        }
    }

    /// <summary>
    /// A two-argument function that pairs an index with a node, which is the input shape
    /// IndexedObjectFilter expects.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexNodeTupler: OptimizedClosures.FSharpFunc<int, JsonNode, Tuple<int, JsonNode>>
    {
        internal static readonly IndexNodeTupler Instance = new IndexNodeTupler();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexNodeTupler() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override Tuple<int, JsonNode> Invoke(int index, JsonNode node)
        {
            return new Tuple<int, JsonNode>(index, node);
        }
    }

    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class CapSet: IEquatable<CapSet>, global::System.Collections.IStructuralEquatable, global::System.IComparable<CapSet>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The eight fields are set only by the constructor and exposed through read-only
        /// properties, from Kit through SyntaxKeys, so an instance never changes after
        /// construction.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int capOne;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int capTwo;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int capThree;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int capFour;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int capFive;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int capSix;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int assumed2;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int capEight;

        /// <summary>
        /// The Field index from 0 to 7 records each property's position, which matches the
        /// constructor's parameter order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public int Kit
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return capOne;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public int Intake
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return capTwo;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public int Findings
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return capThree;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int FixGuidance
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return capFour;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public int ReadBack
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return capFive;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public int Unused
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return capSix;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public int Assumed
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return assumed2;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public int SyntaxKeys
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return capEight;
            }
        }

        /// <summary>
        /// DynamicDependency tells the trimmer to keep the fields and properties, which
        /// reflection-based formatting such as ToString's %+A reads.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CapSet))]
        public CapSet(int kit, int intake, int findings, int fixGuidance, int readBack, int unused, int assumed, int syntaxKeys)
        {
            capOne = kit;
            capTwo = intake;
            capThree = findings;
            capFour = fixGuidance;
            capFive = readBack;
            capSix = unused;
            assumed2 = assumed;
            capEight = syntaxKeys;
        }

        public override string ToString()
        {
            // %+A prints the record with its field names and values.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<CapSet, string>, global::Microsoft.FSharp.Core.Unit, string, string, CapSet>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object that is not a CapSet. A null argument
        /// casts to null and sorts below this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((CapSet)obj);
        }

        public int CompareTo(CapSet obj)
        {
            if (this == null)
            {
                if (obj == null)
                {
                    return 0;
                }
                return -1;
            }
            if (obj == null)
            {
                return 1;
            }
            // Null is handled first, so the comparison helper only ever receives two instances.
            return HostIntake.CompareCapSetsGroupB(this, obj, null);
        }

        /// <summary>
        /// Uses the same null ordering as the typed overload: null sorts before any instance and
        /// two nulls compare equal.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            CapSet obj2 = (CapSet)obj;
            if (this == null)
            {
                if ((object)obj2 == null)
                {
                    return 0;
                }
                return -1;
            }
            if ((object)obj2 == null)
            {
                return 1;
            }
            return HostIntake.CompareCapSetsGroupBInline(this, obj2, null);
        }

        /// <summary>
        /// Returns false for null or for any object that is not a CapSet.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            CapSet cap = this;
            CapSet cap2 = obj as CapSet;
            if (cap2 != null)
            {
                return cap.Equals(cap2, comp);
            }
            return false;
        }

        /// <summary>
        /// Compares the fields in declaration order and stops at the first mismatch. Two records
        /// are equal only when all eight fields match.
        /// </summary>
        public bool Equals(CapSet obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            if (capOne == obj.capOne)
            {
                if (capTwo == obj.capTwo)
                {
                    if (capThree == obj.capThree)
                    {
                        if (capFour == obj.capFour)
                        {
                            if (capFive == obj.capFive)
                            {
                                if (capSix == obj.capSix)
                                {
                                    if (assumed2 == obj.assumed2)
                                    {
                                        return capEight == obj.capEight;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Folds the fields from last (capEight) to first. Each step adds a fixed constant, the
        /// field and a shifted mix of the running value, and overflow wraps in the default
        /// unchecked context. For example, the first step gives -1640531527 + capEight, because num
        /// starts at 0. Equal fields always give equal hashes, which keeps the hash consistent with
        /// Equals.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            int num = 0;
            num = -1640531527 + (capEight + ((num << 6) + (num >> 2)));
            num = -1640531527 + (assumed2 + ((num << 6) + (num >> 2)));
            num = -1640531527 + (capSix + ((num << 6) + (num >> 2)));
            num = -1640531527 + (capFive + ((num << 6) + (num >> 2)));
            num = -1640531527 + (capFour + ((num << 6) + (num >> 2)));
            num = -1640531527 + (capThree + ((num << 6) + (num >> 2)));
            num = -1640531527 + (capTwo + ((num << 6) + (num >> 2)));
            return -1640531527 + (capOne + ((num << 6) + (num >> 2)));
        }

        /// <summary>
        /// Passes the generic equality comparer, so the parameterless hash and the comparer
        /// overload return the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            global::System.Collections.IEqualityComparer genericEqualityComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer;
            return GetHashCode(genericEqualityComparer);
        }
    }
}
