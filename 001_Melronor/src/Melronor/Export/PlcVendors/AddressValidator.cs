/*
 * Defines two serializable records: one address-validation finding, and a report holding status,
 * convention, three counts and a list of findings. Each record has a total ordering and an
 * F#-style ToString. Comparison runs through the fields in declaration order, and the first
 * nonzero result decides. The report hands its findings list to F# generic comparison.
 */
using System;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Export.PlcVendors;
/// <summary>Finding from address validation.</summary>
[Serializable]
public sealed record AddressFinding(string Code, string Severity, string Symbol, string Address, string Message) : IComparable<AddressFinding>, IComparable
{
    public int CompareTo(AddressFinding? other)
    {
        // Any instance sorts after null, so 1 is returned.
        if (other is null) return 1;
        // Strings are compared ordinally by character code, so ordering never depends on culture.
        // For example, Code "E1" sorts before "W1" and the remaining fields are not examined.
        int c = string.CompareOrdinal(Code, other.Code);
        if (c != 0) return c;
        c = string.CompareOrdinal(Severity, other.Severity);
        if (c != 0) return c;
        c = string.CompareOrdinal(Symbol, other.Symbol);
        if (c != 0) return c;
        c = string.CompareOrdinal(Address, other.Address);
        if (c != 0) return c;
        return string.CompareOrdinal(Message, other.Message);
    }

    /// <summary>
    /// A non-null object of another type makes the cast throw InvalidCastException; null passes
    /// through and yields 1.
    /// </summary>
    public int CompareTo(object? obj) => CompareTo((AddressFinding?)obj);

    /// <summary>
    /// Prints the record with field names, matching how F# shows its own
    /// records.
    /// </summary>
    public override string ToString() =>
        $"{{ Code = \"{Code}\"; Severity = \"{Severity}\"; Symbol = \"{Symbol}\"; Address = \"{Address}\"; Message = \"{Message}\" }}";
}
/// <summary>Summary report.</summary>
[Serializable]
public sealed record AddressValidationReport(string Status, string Convention, int PhysicalInputs, int PhysicalOutputs, int LogicalUnbound, FSharpList<AddressFinding> Findings) : IComparable<AddressValidationReport>, IComparable
{
    public int CompareTo(AddressValidationReport? other)
    {
        if (other is null) return 1;
        int c = string.CompareOrdinal(Status, other.Status);
        if (c != 0) return c;
        c = string.CompareOrdinal(Convention, other.Convention);
        if (c != 0) return c;
        // The counts are compared numerically after the two ordinal string checks.
        c = PhysicalInputs.CompareTo(other.PhysicalInputs);
        if (c != 0) return c;
        c = PhysicalOutputs.CompareTo(other.PhysicalOutputs);
        if (c != 0) return c;
        c = LogicalUnbound.CompareTo(other.LogicalUnbound);
        if (c != 0) return c;
        // F# compares the lists element by element, and a list that is a prefix of the other sorts
        // first.
        return LanguagePrimitives.GenericComparison(Findings, other.Findings);
    }

    public int CompareTo(object? obj) => CompareTo((AddressValidationReport?)obj);

    public override string ToString() =>
        $"{{ Status = \"{Status}\"; Convention = \"{Convention}\"; PhysicalInputs = {PhysicalInputs}; PhysicalOutputs = {PhysicalOutputs}; LogicalUnbound = {LogicalUnbound}; Findings = " +
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FSharpList<AddressFinding>, string>>(
            new PrintfFormat<FSharpFunc<FSharpList<AddressFinding>, string>, Unit, string, string, FSharpList<AddressFinding>>("%A")).Invoke(Findings) + " }";
}
