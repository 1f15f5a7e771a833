using Microsoft.FSharp.Core;

namespace PlantFeatures;

/// <summary>
/// Field-chain ordering, hashing and equality of the operator records (request, ledger entry,
/// receipt, unit lamp), in record field order after the checks their CompareTo/Equals make inline.
/// </summary>
internal static partial class ApiRequestFilters
{
    internal static bool RequestEqualsWithBinding(Melronor.Runtime.OperatorRequest @this, Melronor.Runtime.OperatorRequest obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.apiField, obj.apiField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.lifetimeField, obj.lifetimeField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.sourceField, obj.sourceField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.requestedScanField, obj.requestedScanField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.StatusField, obj.StatusField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.CodeField, obj.CodeField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.NoteField, obj.NoteField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.AcceptedScanField, obj.AcceptedScanField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.DoneScanField, obj.DoneScanField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.CommandExecBeforeField, obj.CommandExecBeforeField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ObserveExecBeforeField, obj.ObserveExecBeforeField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ProductSeqField, obj.ProductSeqField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.HeldCodeField, obj.HeldCodeField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.TermsField, obj.TermsField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.WaitsForField, obj.WaitsForField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.FromQueueField, obj.FromQueueField);
    }

    internal static int GetRequestHash(System.Collections.IEqualityComparer comp, Melronor.Runtime.OperatorRequest @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.FromQueueField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.WaitsForField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.TermsField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.HeldCodeField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.ProductSeqField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.ObserveExecBeforeField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.CommandExecBeforeField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.DoneScanField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.AcceptedScanField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.NoteField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.CodeField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.StatusField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.requestedScanField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.sourceField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.lifetimeField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.apiField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.requestIdField);
        return h;
    }

    internal static bool RequestEqualsFast(Melronor.Runtime.OperatorRequest @this, Melronor.Runtime.OperatorRequest obj, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.AcceptedScanField, obj.AcceptedScanField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.DoneScanField, obj.DoneScanField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.CommandExecBeforeField, obj.CommandExecBeforeField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.ObserveExecBeforeField, obj.ObserveExecBeforeField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.ProductSeqField, obj.ProductSeqField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.HeldCodeField, obj.HeldCodeField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.TermsField, obj.TermsField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.WaitsForField, obj.WaitsForField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.FromQueueField, obj.FromQueueField);
    }

    internal static int CompareLedgerEntry(Melronor.Runtime.OperatorLedgerEntry @this, Melronor.Runtime.OperatorLedgerEntry obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.scanField, obj.scanField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.apiField, obj.apiField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.apiIdField, obj.apiIdField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.requestIdField, obj.requestIdField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.sourceField, obj.sourceField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.stateField, obj.stateField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.codeField, obj.codeField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.noteField, obj.noteField)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.termsField, obj.termsField);
    }

    internal static int CompareLedgerEntryWithOrder(System.Collections.IComparer comp, Melronor.Runtime.OperatorLedgerEntry @this, Melronor.Runtime.OperatorLedgerEntry obj, int n, Unit unitVar)
    {
        if (n != 0) return n;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.scanField, obj.scanField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.apiField, obj.apiField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.apiIdField, obj.apiIdField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.requestIdField, obj.requestIdField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.sourceField, obj.sourceField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.stateField, obj.stateField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.codeField, obj.codeField)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.noteField, obj.noteField)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.termsField, obj.termsField);
    }

    internal static int GetLedgerEntryHash(System.Collections.IEqualityComparer comp, Melronor.Runtime.OperatorLedgerEntry @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.termsField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.noteField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.codeField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.stateField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.sourceField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.requestIdField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.apiIdField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.apiField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.scanField);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.seqField);
        return h;
    }

    internal static bool LedgerEntryEqualsCore(Melronor.Runtime.OperatorLedgerEntry @this, Melronor.Runtime.OperatorLedgerEntry obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.scanField, obj.scanField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.apiField, obj.apiField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.apiIdField, obj.apiIdField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.requestIdField, obj.requestIdField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.sourceField, obj.sourceField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.stateField, obj.stateField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.codeField, obj.codeField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.noteField, obj.noteField)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.termsField, obj.termsField);
    }

    internal static bool LedgerEntryEqualsFast(Melronor.Runtime.OperatorLedgerEntry @this, Melronor.Runtime.OperatorLedgerEntry obj, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.seqField, obj.seqField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.scanField, obj.scanField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.apiField, obj.apiField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.apiIdField, obj.apiIdField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.requestIdField, obj.requestIdField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.sourceField, obj.sourceField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.stateField, obj.stateField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.codeField, obj.codeField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.noteField, obj.noteField)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.termsField, obj.termsField);
    }

    internal static int CompareReceipt(Melronor.Runtime.OperatorReceipt @this, Melronor.Runtime.OperatorReceipt obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.kind, obj.kind)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.status, obj.status)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.code, obj.code)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.note, obj.note)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.appliedScan, obj.appliedScan);
    }

    internal static int CompareReceiptOrdinal(Melronor.Runtime.OperatorReceipt @this, Melronor.Runtime.OperatorReceipt obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.kind, obj.kind)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.status, obj.status)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.code, obj.code)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.note, obj.note)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.appliedScan, obj.appliedScan);
    }

    internal static int GetReceiptHash(Melronor.Runtime.OperatorReceipt @this, Unit unitVar)
    {
        System.Collections.IEqualityComparer comp = LanguagePrimitives.GenericEqualityComparer;
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.appliedScan);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.note);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.code);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.status);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.kind);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.id);
        return h;
    }

    internal static int CompareUnitLamp(Melronor.Runtime.OperatorUnitLamp @this, Melronor.Runtime.OperatorUnitLamp obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.device, obj.device)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ret, obj.ret)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.adv, obj.adv)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.mid, obj.mid)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.going, obj.going)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.position, obj.position)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.api, obj.api)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.fault, obj.fault)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.outputs, obj.outputs);
    }

    internal static int CompareUnitLampObject(System.Collections.IComparer comp, Melronor.Runtime.OperatorUnitLamp @this, object objBoxed, Melronor.Runtime.OperatorUnitLamp obj, Unit unitVar)
    {
        if (obj == null) return 1;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.device, obj.device)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ret, obj.ret)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.adv, obj.adv)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.mid, obj.mid)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.going, obj.going)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.position, obj.position)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.api, obj.api)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.fault, obj.fault)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.outputs, obj.outputs);
    }

    internal static int GetUnitLampHash(System.Collections.IEqualityComparer comp, Melronor.Runtime.OperatorUnitLamp @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.outputs);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.fault);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.api);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.position);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.going);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.mid);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.adv);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.ret);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.device);
        return h;
    }

    internal static bool UnitLampEqualsCore(Melronor.Runtime.OperatorUnitLamp @this, Melronor.Runtime.OperatorUnitLamp obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.device, obj.device)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ret, obj.ret)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.adv, obj.adv)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.mid, obj.mid)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.going, obj.going)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.position, obj.position)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.api, obj.api)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.fault, obj.fault)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.outputs, obj.outputs);
    }

    internal static bool UnitLampEquals(Melronor.Runtime.OperatorUnitLamp @this, Melronor.Runtime.OperatorUnitLamp obj, Unit unitVar)
    {
        if (obj == null) return false;
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.device, obj.device)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.ret, obj.ret)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.adv, obj.adv)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.mid, obj.mid)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.going, obj.going)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.position, obj.position)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.api, obj.api)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.fault, obj.fault)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.outputs, obj.outputs);
    }
}
