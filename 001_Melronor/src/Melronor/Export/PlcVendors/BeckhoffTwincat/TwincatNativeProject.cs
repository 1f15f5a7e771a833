namespace Melronor.Export.PlcVendors.BeckhoffTwincat
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// The TwinCAT 3 native PLC objects built by TwincatNativeXmlEmitter.generate: the object
    /// files in their fixed order, the counts of linked inputs, linked outputs and logically
    /// unbound globals, and the digest over all files. Ordering after the file list is the one in
    /// AddressValidation.ProjectComparer.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TwincatNativeProject : IEquatable<TwincatNativeProject>, IStructuralEquatable, IComparable<TwincatNativeProject>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly FSharpList<TwincatNativeFile> files;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly int linkedInputCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly int linkedOutputCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly int logicalUnboundCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string sha256Digest;

        public TwincatNativeProject(FSharpList<TwincatNativeFile> files, int linkedInputCount, int linkedOutputCount, int logicalUnboundCount, string sha256Digest)
        {
            this.files = files;
            this.linkedInputCount = linkedInputCount;
            this.linkedOutputCount = linkedOutputCount;
            this.logicalUnboundCount = logicalUnboundCount;
            this.sha256Digest = sha256Digest;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public FSharpList<TwincatNativeFile> Files => files;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public int LinkedInputCount => linkedInputCount;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int LinkedOutputCount => linkedOutputCount;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int LogicalUnboundCount => logicalUnboundCount;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public string Sha256Digest => sha256Digest;

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TwincatNativeProject, string>, Unit, string, string, TwincatNativeProject>("%+A")).Invoke(this);

        public int CompareTo(TwincatNativeProject obj)
        {
            if (obj == null) return 1;
            int n = files.CompareTo(obj.files, LanguagePrimitives.GenericComparer);
            if (n < 0) return n;
            return AddressValidation.ProjectComparer.CompareProjects(this, obj, n, null);
        }

        public int CompareTo(object obj) => CompareTo((TwincatNativeProject)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (TwincatNativeProject)obj;
            if (other == null) return 1;
            int n = files.CompareTo(other.files, comp);
            if (n < 0) return n;
            return AddressValidation.ProjectComparer.CompareProjectsWithComparer(this, other, n, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (sha256Digest == null ? 0 : sha256Digest.GetHashCode()) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + logicalUnboundCount + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + linkedOutputCount + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + linkedInputCount + ((hash << 6) + (hash >> 2));
            return -1640531527 + files.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(TwincatNativeProject obj, IEqualityComparer comp) =>
            obj != null && files.Equals(obj.files, comp) && linkedInputCount == obj.linkedInputCount && linkedOutputCount == obj.linkedOutputCount
            && logicalUnboundCount == obj.logicalUnboundCount && string.Equals(sha256Digest, obj.sha256Digest);

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as TwincatNativeProject, comp);

        public bool Equals(TwincatNativeProject obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        public override bool Equals(object obj) => Equals(obj as TwincatNativeProject);
    }
}
