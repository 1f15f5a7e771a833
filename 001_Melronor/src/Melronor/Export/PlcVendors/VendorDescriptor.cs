namespace Melronor.Export.PlcVendors
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// One PLC vendor of the offline bundles: its key and aliases, display title, zip format name,
    /// zip file suffix, root folder, address convention and the file names it emits. Comparison,
    /// hashing and equality are the ones in AddressValidation.VendorCatalog.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class VendorDescriptor : IEquatable<VendorDescriptor>, IStructuralEquatable, IComparable<VendorDescriptor>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string keyName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly FSharpList<string> aliasList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string titleText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string zipFormatName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string zipSuffixText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string rootPath;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string conventionName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly FSharpList<string> fileNameList;

        public VendorDescriptor(string keyName, FSharpList<string> aliasList, string titleText, string zipFormatName,
            string zipSuffixText, string rootPath, string conventionName, FSharpList<string> fileNameList)
        {
            this.keyName = keyName;
            this.aliasList = aliasList;
            this.titleText = titleText;
            this.zipFormatName = zipFormatName;
            this.zipSuffixText = zipSuffixText;
            this.rootPath = rootPath;
            this.conventionName = conventionName;
            this.fileNameList = fileNameList;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public string KeyName => keyName;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public FSharpList<string> AliasList => aliasList;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string TitleText => titleText;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string ZipFormatName => zipFormatName;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public string ZipSuffixText => zipSuffixText;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string RootPath => rootPath;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public string ConventionName => conventionName;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public FSharpList<string> FileNameList => fileNameList;

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<VendorDescriptor, string>, Unit, string, string, VendorDescriptor>("%+A")).Invoke(this);

        public int CompareTo(VendorDescriptor obj) =>
            obj == null ? 1 : AddressValidation.VendorCatalog.CompareVendors(this, obj, null);

        public int CompareTo(object obj) => CompareTo((VendorDescriptor)obj);

        public int CompareTo(object obj, IComparer comp) =>
            obj == null ? 1 : AddressValidation.VendorCatalog.CompareVendorsWith(comp, this, (VendorDescriptor)obj, null);

        public int GetHashCode(IEqualityComparer comp) => AddressValidation.VendorCatalog.HashVendor(comp, this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(VendorDescriptor obj, IEqualityComparer comp) =>
            obj != null && AddressValidation.VendorCatalog.VendorsEqual(this, obj, comp, null);

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as VendorDescriptor, comp);

        public bool Equals(VendorDescriptor obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        public override bool Equals(object obj) => Equals(obj as VendorDescriptor);
    }
}
