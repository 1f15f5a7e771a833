using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>
    /// One FMEA row of the safety report, enriched with its resolved owners and bound address
    /// (built by FmeaRowBuilder from report["fmeaRows"]).
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    internal sealed class EnrichedSafetyRow : IEquatable<EnrichedSafetyRow>, IStructuralEquatable, IComparable<EnrichedSafetyRow>, IComparable, IStructuralComparable
    {
        internal readonly int rowNumber;
        internal readonly string testId;
        internal readonly string kind;
        internal readonly string construct;
        internal readonly FSharpList<string> workIds;
        internal readonly string address;
        internal readonly string failureMode;
        internal readonly string mitigation;
        internal readonly string acceptance;
        internal readonly int severity;
        internal readonly int occurrence;
        internal readonly int detection;
        internal readonly int riskPriorityNumber;
        internal readonly string status;

        internal EnrichedSafetyRow(int rowNumber, string testId, string kind, string construct, FSharpList<string> workIds, string address, string failureMode, string mitigation, string acceptance, int severity, int occurrence, int detection, int riskPriorityNumber, string status)
        {
            this.rowNumber = rowNumber;
            this.testId = testId;
            this.kind = kind;
            this.construct = construct;
            this.workIds = workIds;
            this.address = address;
            this.failureMode = failureMode;
            this.mitigation = mitigation;
            this.acceptance = acceptance;
            this.severity = severity;
            this.occurrence = occurrence;
            this.detection = detection;
            this.riskPriorityNumber = riskPriorityNumber;
            this.status = status;
        }

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EnrichedSafetyRow, string>>(
                new PrintfFormat<FSharpFunc<EnrichedSafetyRow, string>, Unit, string, string, EnrichedSafetyRow>("%+A")).Invoke(this);

        public int CompareTo(EnrichedSafetyRow obj)
        {
            if (obj == null) return 1;
            int n = rowNumber.CompareTo(obj.rowNumber);
            if (n != 0) return n;
            n = string.CompareOrdinal(testId, obj.testId);
            if (n < 0) return n;
            return CompareRowRolesThenTags(this, obj, n, null);
        }

        public int CompareTo(object obj) => CompareTo((EnrichedSafetyRow)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (EnrichedSafetyRow)obj;
            if (other == null) return 1;
            int n = rowNumber.CompareTo(other.rowNumber);
            if (n < 0) return n;
            return CompareRowRolesAndTags(comp, this, other, n, null);
        }

        public int GetHashCode(IEqualityComparer comp) => GetRowHashCode(comp, this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        internal bool Equals(EnrichedSafetyRow obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            return rowNumber == obj.rowNumber && string.Equals(testId, obj.testId) && string.Equals(kind, obj.kind)
                && string.Equals(construct, obj.construct) && workIds.Equals(obj.workIds, comp) && RowEquals(this, obj, null);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is EnrichedSafetyRow other && Equals(other, comp);

        public bool Equals(EnrichedSafetyRow obj)
        {
            if (obj == null) return false;
            return rowNumber == obj.rowNumber && string.Equals(testId, obj.testId) && string.Equals(kind, obj.kind)
                && string.Equals(construct, obj.construct) && RowEqualsWithLists(this, obj, null);
        }

        public override bool Equals(object obj) => obj is EnrichedSafetyRow other && Equals(other);
    }
}
