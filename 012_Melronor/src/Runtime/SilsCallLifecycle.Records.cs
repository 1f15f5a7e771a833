using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// Field-chain ordering and equality of the call-lifecycle records, in record field order after
/// the checks their CompareTo/Equals make inline.
/// </summary>
public static partial class SilsCallLifecycle
{
    internal static int CompareDeviceObservations(DeviceObservation @this, DeviceObservation obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ready, obj.ready)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.stopped, obj.stopped)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.safeOutputsApplied, obj.safeOutputsApplied)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.standaloneAckClearAllowed, obj.standaloneAckClearAllowed)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.releaseOnAck, obj.releaseOnAck);
    }

    internal static int CompareDeviceObservationsWith(DeviceObservation @this, DeviceObservation obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ready, obj.ready)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.stopped, obj.stopped)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.safeOutputsApplied, obj.safeOutputsApplied)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.standaloneAckClearAllowed, obj.standaloneAckClearAllowed)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.releaseOnAck, obj.releaseOnAck);
    }

    internal static int CompareBoundaryTail(Boundary @this, Boundary obj, int n, Unit unitVar)
    {
        if (n != 0) return n;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.RequestList, obj.RequestList)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.EligibleSet, obj.EligibleSet)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.CommandList, obj.CommandList)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ResultList, obj.ResultList);
    }

    internal static int CompareBoundaryTailWithComparer(System.Collections.IComparer comp, Boundary @this, Boundary obj, int n, Unit unitVar)
    {
        if (n != 0) return n;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.RequestList, obj.RequestList)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.EligibleSet, obj.EligibleSet)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.CommandList, obj.CommandList)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ResultList, obj.ResultList);
    }

    internal static int CompareStatesRest(State @this, State obj, int n, Unit unitVar)
    {
        if (n != 0) return n;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.commandLedger, obj.commandLedger)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.nextRequestSequence, obj.nextRequestSequence)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.nextResultSequence, obj.nextResultSequence)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.lastScan, obj.lastScan);
    }

    internal static int CompareStateRest(System.Collections.IComparer comp, State @this, State obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.admissionRejections, obj.admissionRejections)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.commandLedger, obj.commandLedger)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.nextRequestSequence, obj.nextRequestSequence)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.nextResultSequence, obj.nextResultSequence)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.lastScan, obj.lastScan);
    }

    internal static int CompareEntryRest(Entry @this, Entry obj, int n, Unit unitVar)
    {
        if (n != 0) return n;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.issuedScan, obj.issuedScan)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.completedAt, obj.completedAt)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.abortedAt, obj.abortedAt)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.resetAt, obj.resetAt)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.errorMessage, obj.errorMessage)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ackRequested, obj.ackRequested)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ackConfirmed, obj.ackConfirmed)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.cancelRequested, obj.cancelRequested)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.isReset, obj.isReset);
    }

    internal static int CompareEntryRestWithComparer(System.Collections.IComparer comp, Entry @this, Entry obj, int n, Unit unitVar)
    {
        if (n != 0) return n;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.issuedScan, obj.issuedScan)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.completedAt, obj.completedAt)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.abortedAt, obj.abortedAt)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.resetAt, obj.resetAt)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.errorMessage, obj.errorMessage)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ackRequested, obj.ackRequested)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ackConfirmed, obj.ackConfirmed)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.cancelRequested, obj.cancelRequested)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.isReset, obj.isReset);
    }

    internal static bool EqualsEntryRestWithComparer(Entry @this, Entry obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.issuedScan, obj.issuedScan)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.completedAt, obj.completedAt)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.abortedAt, obj.abortedAt)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.resetAt, obj.resetAt)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.errorMessage, obj.errorMessage)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ackRequested, obj.ackRequested)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ackConfirmed, obj.ackConfirmed)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.cancelRequested, obj.cancelRequested)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.isReset, obj.isReset);
    }

    internal static bool EqualsEntryRest(Entry @this, Entry obj, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.queuedAt, obj.queuedAt)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.issuedScan, obj.issuedScan)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.completedAt, obj.completedAt)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.abortedAt, obj.abortedAt)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.resetAt, obj.resetAt)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.errorMessage, obj.errorMessage)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.ackRequested, obj.ackRequested)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.ackConfirmed, obj.ackConfirmed)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.cancelRequested, obj.cancelRequested)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.isReset, obj.isReset);
    }
}
