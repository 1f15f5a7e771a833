/*
 * Extracts the canonical PLCopen TC6 XML text from a compiled export result and checks XML bytes
 * in two tiers: structural rules and a namespace-strict subset. verify runs well-formedness first,
 * then the four required sections and unique pou names, then the namespace-strict root and section
 * test. Only a failure in the first two tiers makes verify return Error. A subset mismatch still
 * returns Ok, but with structural provenance, a NOT_ACCEPTED verdict and the mismatch messages.
 * violationDiagnostic and verificationJson turn messages and verdicts into a diagnostic or a JSON
 * summary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcOpen;

/// <summary>Deterministic namespaced PLCopen TC6 XML (commissioned subset)
/// and its structure and schema-subset verification.</summary>
public static partial class PlcOpenTc6XmlEmitter
{
    /// <summary>
    /// verifySchemaSubset uses this value both to build the expected element names and in its error
    /// text.
    /// </summary>
    public static string tc6Namespace { get; } = "http://www.plcopen.org/xml/tc6_0201";
    public static FSharpOption<string> canonicalXml(JsonObject compiled)
    {
        // A compiled result that does not pass isCompiledOk yields None before the plcopen node is
        // read, so a failed compilation never produces XML.
        if (!PlcOpenStEmitter.isCompiledOk(compiled)) return FSharpOption<string>.None;
        // Both the plcopen object and its text node must be present; if either is missing the
        // result is None. The text is passed through PlcOpenStEmitter.normalizeLf before it is
        // returned.
        if (compiled["plcopen"] is JsonObject po
            && po["text"] is not null)
            return FSharpOption<string>.Some(PlcOpenStEmitter.normalizeLf(po["text"]!.GetValue<string>()));
        return FSharpOption<string>.None;
    }

    /// <summary>
    /// Both verification tiers require these four sections; the strict tier also requires each one
    /// to be a direct child of project in the TC6 namespace.
    /// </summary>
    public static FSharpList<string> requiredElements { get; } =
        ListModule.OfArray(new[]
        {
            "fileHeader", "contentHeader", "types", "instances"
        });

    /// <summary>
    /// Only Error results add anything, so a caller can run several checks in a row and gather
    /// every message instead of stopping at the first.
    /// </summary>
    internal static void collect(FSharpResult<Unit, FSharpList<string>> result, List<string> errors)
    {
        if (result.IsError) errors.AddRange(result.ErrorValue);
    }

    /// <summary>
    /// The required TC6 sections are present and POU names are unique; every failing check adds
    /// its messages.
    /// </summary>
    internal static FSharpResult<Unit, FSharpList<string>> checkStructure(byte[] xmlBytes, Unit unitVar)
    {
        var errors = new List<string>();
        // Both checks run even when the first fails, so one call can report missing sections and
        // duplicate pou names together.
        collect(XmlSchemaVerifier.requireElements(xmlBytes, requiredElements), errors);
        collect(XmlSchemaVerifier.checkUniqueAttributeValues(xmlBytes, FSharpOption<string>.Some("pou"), "name"), errors);
        return errors.Count == 0
            ? FSharpResult<Unit, FSharpList<string>>.NewOk(null)
            : FSharpResult<Unit, FSharpList<string>>.NewError(ListModule.OfSeq(errors));
    }

    /// <summary>Commissioned normal-form structure verdict exposed for
    /// the normative Structure family. The larger schema-subset verdict
    /// remains under the separately declared subset provenance.</summary>
    public static FSharpResult<Unit, FSharpList<string>> verifyStructure(byte[] xmlBytes)
    {
        // Malformed input stops here with a one-message list, so the element checks never run on
        // bytes that cannot be parsed.
        FSharpResult<Unit, string> wf = XmlSchemaVerifier.wellFormed(xmlBytes);
        if (wf.IsError)
            return FSharpResult<Unit, FSharpList<string>>.NewError(ListModule.Singleton(wf.ErrorValue));
        return checkStructure(xmlBytes, null);
    }

    /// <summary>
    /// The namespace-strict form of the structure checks: the root is a TC6 project and each
    /// required section is its child in the TC6 namespace.
    /// </summary>
    internal static FSharpResult<Unit, FSharpList<string>> verifySchemaSubset(byte[] xmlBytes)
    {
        FSharpResult<System.Xml.Linq.XDocument, string> loaded = XmlSchemaVerifier.loadDocument(xmlBytes);
        // A load failure is wrapped as a one-element list to match the list-of-messages error
        // shape.
        if (loaded.IsError) return FSharpResult<Unit, FSharpList<string>>.NewError(ListModule.Singleton(loaded.ErrorValue));
        System.Xml.Linq.XNamespace ns = tc6Namespace;
        System.Xml.Linq.XElement root = loaded.ResultValue.Root;
        var errors = new List<string>();
        if (root.Name != ns + "project")
            errors.Add($"Root element is {root.Name}, expected {{{tc6Namespace}}}project.");
        foreach (string name in requiredElements)
        {
            // Element looks only at direct children, so a section nested deeper or in another
            // namespace counts as missing. These checks still run when the root is wrong, so every
            // problem is listed.
            if (root.Element(ns + name) == null)
                errors.Add($"Required TC6 element {name} is missing under project.");
        }
        return errors.Count == 0
            ? FSharpResult<Unit, FSharpList<string>>.NewOk(null)
            : FSharpResult<Unit, FSharpList<string>>.NewError(ListModule.OfSeq(errors));
    }

    /// <summary>Read-only acceptance of the namespace-strict TC6 subset.
    /// Structure and schema-shape families carry distinct provenance.</summary>
    public static FSharpResult<Tc6Verification, FSharpList<string>> verify(byte[] xmlBytes)
    {
        // A structural failure is returned as Error unchanged, and the strict subset check is then
        // never run.
        FSharpResult<Unit, FSharpList<string>> structural = verifyStructure(xmlBytes);
        if (structural.IsError) return FSharpResult<Tc6Verification, FSharpList<string>>.NewError(structural.ErrorValue);

        FSharpResult<Unit, FSharpList<string>> subset = verifySchemaSubset(xmlBytes);
        // Full acceptance carries schema provenance, the ACCEPTED verdict and no messages.
        if (subset.IsOk)
            return FSharpResult<Tc6Verification, FSharpList<string>>.NewOk(new Tc6Verification(
                ExportProvenance.schema("TC6-XML-V201-STRICT-SUBSET-1"), "ACCEPTED", FSharpList<string>.Empty));
        // A subset mismatch is not an error: the result is Ok, with structural provenance and the
        // subset messages kept for reporting.
        FSharpList<string> messages = subset.ErrorValue;
        return FSharpResult<Tc6Verification, FSharpList<string>>.NewOk(new Tc6Verification(
            ExportProvenance.structural("TC6-STRUCT-1"),
            "NOT_ACCEPTED_SUBSET_MISMATCH",
            messages));
    }

    /// <summary>
    /// Record-style value with structural equality, hashing and ordering over provenance, verdict
    /// text and messages.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class Tc6Verification :
        IEquatable<Tc6Verification>, IStructuralEquatable,
        IComparable<Tc6Verification>, IComparable, IStructuralComparable
    {
        internal VerificationProvenance provenance;
        internal string xsdSubset;
        internal FSharpList<string> messages;

        public Tc6Verification(
            VerificationProvenance provenance,
            string xsdSubset,
            FSharpList<string> messages)
        {
            this.provenance = provenance;
            this.xsdSubset = xsdSubset;
            this.messages = messages;
        }

        public VerificationProvenance Provenance => provenance;
        public string XsdSubset => xsdSubset;
        public FSharpList<string> Messages => messages;

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<Tc6Verification, string>, Unit, string, string, Tc6Verification>("%+A"))
                .Invoke(this);

        public int CompareTo(Tc6Verification? obj) =>
            CompareTo((object?)obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object? obj) => CompareTo((Tc6Verification?)obj);

        /// <summary>
        /// A null other sorts first, so this instance returns 1. Otherwise ordering is by
        /// provenance, then by verdict string using ordinal comparison, then by messages.
        /// </summary>
        public int CompareTo(object? obj, IComparer comp)
        {
            var other = (Tc6Verification?)obj;
            if (other is null) return 1;
            int order = provenance.CompareTo((object)other.provenance, comp);
            if (order != 0) return order;
            order = string.CompareOrdinal(xsdSubset, other.xsdSubset);
            if (order != 0) return order;
            return messages.CompareTo((object)other.messages, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Mixes messages, then verdict text, then provenance into the running hash with the
            // same shift-and-add step; a null verdict string contributes 0.
            hash = -1640531527 + (messages.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((xsdSubset?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (provenance.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(Tc6Verification? obj, IEqualityComparer comp) =>
            obj is not null
            && provenance.Equals((object)obj.provenance, comp)
            && string.Equals(xsdSubset, obj.xsdSubset)
            && messages.Equals((object)obj.messages, comp);

        public bool Equals(object? obj, IEqualityComparer comp) =>
            obj is Tc6Verification other && Equals(other, comp);

        /// <summary>
        /// Provenance uses its own Equals, while messages use F# generic equality.
        /// </summary>
        public bool Equals(Tc6Verification? obj) =>
            obj is not null
            && provenance.Equals(obj.provenance)
            && string.Equals(xsdSubset, obj.xsdSubset)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(messages, obj.messages);

        public override bool Equals(object? obj) =>
            obj is Tc6Verification other && Equals(other);
    }

    public static ExportDiagnostic violationDiagnostic(
        string familyId, string target, FSharpList<string> messages)
    {
        // Only the first eight messages are joined, so ten messages produce eight entries
        // separated by " | ". An empty list gives an empty suffix.
        string joined = string.Join(" | ", ListModule.Truncate(8, messages));
        // The diagnostic code and the number 500 are fixed; only the family, target and message
        // text vary.
        return new ExportDiagnostic("EXPORT-E500_TC6_SCHEMA_VIOLATION", 500, familyId, target,
            $"TC6 structure violation in {target}: {joined}");
    }
    /// <summary>
    /// Passing false means this encoder writes no byte-order mark.
    /// </summary>
    internal static System.Text.UTF8Encoding utf8 { get; } = new System.Text.UTF8Encoding(false);

    /// <summary>
    /// The rule-set and subset ids are written as fixed strings whatever the verdict. The outcome
    /// itself is in xsdSubset, and messages are cut to the first sixteen.
    /// </summary>
    public static JsonObject verificationJson(Tc6Verification verification) =>
        EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
        {
            Tuple.Create("offlineValidation", (JsonNode)JsonValue.Create(ExportProvenance.offlineValidationText(verification.Provenance.OfflineValidation))!),
            Tuple.Create("structuralRuleSet", (JsonNode)JsonValue.Create("TC6-STRUCT-1")!),
            Tuple.Create("xsdSubset", (JsonNode)JsonValue.Create(verification.XsdSubset)!),
            Tuple.Create("xsdSubsetId", (JsonNode)JsonValue.Create("TC6-XML-V201-STRICT-SUBSET-1")!),
            Tuple.Create("messages", (JsonNode)EngineeringCommon.array(ListModule.Map(FuncConvert.FromFunc((string value) => (JsonNode)JsonValue.Create(value)!), ListModule.Truncate(16, verification.Messages)))),
            Tuple.Create("vendorIdeImport", (JsonNode)JsonValue.Create(ExportProvenance.vendorImportText(verification.Provenance.VendorIdeImport))!),
            Tuple.Create("physicalAcceptance", (JsonNode)JsonValue.Create(verification.Provenance.PhysicalAcceptance)!)
        }));
}
