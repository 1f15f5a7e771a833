namespace Melronor.Export.PlcVendors
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// The plc-vendors export options after validation (see PlcVendorsExportProvider.readOptions):
    /// TIA version, XGI CPU model, XGI Ethernet IPv4 address, XGT server port, iQ-R CPU model and
    /// target profile. Comparison and hashing are the ones in AddressValidation.VendorCatalog.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PlcVendorOptions : IEquatable<PlcVendorOptions>, IStructuralEquatable, IComparable<PlcVendorOptions>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string tiaVersionText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string xgiCpuModelName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string xgiEthernetIpAddress;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly int xgiXgtPortNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string iqrCpuModelName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string targetProfileName;

        public PlcVendorOptions(string tiaVersionText, string xgiCpuModelName, string xgiEthernetIpAddress,
            int xgiXgtPortNumber, string iqrCpuModelName, string targetProfileName)
        {
            this.tiaVersionText = tiaVersionText;
            this.xgiCpuModelName = xgiCpuModelName;
            this.xgiEthernetIpAddress = xgiEthernetIpAddress;
            this.xgiXgtPortNumber = xgiXgtPortNumber;
            this.iqrCpuModelName = iqrCpuModelName;
            this.targetProfileName = targetProfileName;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public string TiaVersionText => tiaVersionText;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string XgiCpuModelName => xgiCpuModelName;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string XgiEthernetIpAddress => xgiEthernetIpAddress;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int XgiXgtPortNumber => xgiXgtPortNumber;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public string IqrCpuModelName => iqrCpuModelName;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string TargetProfileName => targetProfileName;

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlcVendorOptions, string>, Unit, string, string, PlcVendorOptions>("%+A")).Invoke(this);

        public int CompareTo(PlcVendorOptions obj) =>
            obj == null ? 1 : AddressValidation.VendorCatalog.CompareOptionsGeneric(this, obj, null);

        public int CompareTo(object obj) => CompareTo((PlcVendorOptions)obj);

        public int CompareTo(object obj, IComparer comp) =>
            obj == null ? 1 : AddressValidation.VendorCatalog.CompareOptions(this, (PlcVendorOptions)obj, null);

        public int GetHashCode(IEqualityComparer comp) => AddressValidation.VendorCatalog.HashOptions(this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(PlcVendorOptions obj) =>
            obj != null && string.Equals(tiaVersionText, obj.tiaVersionText) && string.Equals(xgiCpuModelName, obj.xgiCpuModelName)
            && string.Equals(xgiEthernetIpAddress, obj.xgiEthernetIpAddress) && xgiXgtPortNumber == obj.xgiXgtPortNumber
            && string.Equals(iqrCpuModelName, obj.iqrCpuModelName) && string.Equals(targetProfileName, obj.targetProfileName);

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as PlcVendorOptions);

        public override bool Equals(object obj) => Equals(obj as PlcVendorOptions);
    }
}
