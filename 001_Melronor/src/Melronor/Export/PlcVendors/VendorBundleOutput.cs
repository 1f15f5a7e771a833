/*
 * Bundles the export result for one PLC vendor: its descriptor, the list of generated files, an
 * address validation report and a JSON report, all set once by the constructor and read through
 * get-only properties. Equality and hashing are structural over all four fields. Equals checks
 * vendor, files, validation and report in that order and stops at the first difference. Members
 * that take an IEqualityComparer pass it down to every field. The parameterless Equals and
 * GetHashCode use F# generic equality and LanguagePrimitives.GenericEqualityComparer instead.
 * ToString prints the whole value with F# structured formatting.
 */
namespace Melronor.Export.PlcVendors
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using Microsoft.FSharp.Core;
#nullable enable
    [global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)2)]
    public sealed class VendorBundleOutput : global::System.IEquatable<VendorBundleOutput>, global::System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// The fields are internal and not readonly, so code in the same assembly can reassign
        /// them. The properties below only read them back.
        /// </summary>
        [DebuggerBrowsable((DebuggerBrowsableState)0)]
        internal global::Melronor.Export.PlcVendors.VendorDescriptor vendor;

        [DebuggerBrowsable((DebuggerBrowsableState)0)]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.GeneratedFile> files;

        [DebuggerBrowsable((DebuggerBrowsableState)0)]
        internal global::Melronor.Export.Abstractions.VendorAddressValidationReport validation;

        /// <summary>
        /// JsonObject is a mutable node, so edits made to the report after construction change
        /// later Equals and GetHashCode results for this instance.
        /// </summary>
        [DebuggerBrowsable((DebuggerBrowsableState)0)]
        internal global::System.Text.Json.Nodes.JsonObject report;

        /// <summary>
        /// The second CompilationMapping argument gives each property's position, 0 to 3, which
        /// matches the constructor's parameter order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 0)]
        public global::Melronor.Export.PlcVendors.VendorDescriptor Vendor
        {
            [DebuggerNonUserCode]
            get
            {
                return vendor;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 1)]
        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.GeneratedFile> Files
        {
            [DebuggerNonUserCode]
            get
            {
                return files;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 2)]
        public global::Melronor.Export.Abstractions.VendorAddressValidationReport Validation
        {
            [DebuggerNonUserCode]
            get
            {
                return validation;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 3)]
        public global::System.Text.Json.Nodes.JsonObject Report
        {
            [DebuggerNonUserCode]
            get
            {
                return report;
            }
        }

        /// <summary>
        /// DynamicDependency asks the trimmer to keep this type's public and non-public fields and
        /// properties, so reflection over them still finds them in a trimmed build.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties, typeof(global::Melronor.Export.PlcVendors.VendorBundleOutput))]
        public VendorBundleOutput(global::Melronor.Export.PlcVendors.VendorDescriptor vendor, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.GeneratedFile> files, global::Melronor.Export.Abstractions.VendorAddressValidationReport validation, global::System.Text.Json.Nodes.JsonObject report)
        {
            // Arguments are stored as given, with no null checks and no copying, so the caller's
            // list, report and JSON object are shared.
            this.vendor = vendor;
            this.files = files;
            this.validation = validation;
            this.report = report;
        }

        public override string ToString()
        {
            // The "%+A" format is applied through an F# printf function that takes this instance
            // and returns the formatted string.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.VendorBundleOutput, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.VendorBundleOutput, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcVendors.VendorBundleOutput>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Folds the four field hashes in reverse declaration order: report, validation, files,
        /// vendor. The same comparer is passed to each field.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // Each step adds the constant, the field hash, and the running hash shifted left
                // by 6 and right by 2. With hash starting at 0, the first step gives exactly
                // -1640531527 plus the report's hash.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, report) + ((hash << 6) + (hash >> 2)));
                // The running hash feeds every following step, so swapping two field hashes
                // usually gives a different result.
                hash = -1640531527 + (validation.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (files.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (vendor.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Uses the generic equality comparer, so the result lines up with the comparer-based
        /// Equals overloads called with that same comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares field by field with the supplied comparer and returns false on a null argument
        /// or at the first mismatch.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.VendorBundleOutput? obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null)
            {
                global::Melronor.Export.PlcVendors.VendorDescriptor vendor = this.vendor;
                global::Melronor.Export.PlcVendors.VendorDescriptor vendor2 = obj.vendor;
                if (vendor.Equals(vendor2, comp))
                {
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.GeneratedFile> files = this.files;
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.GeneratedFile> files2 = obj.files;
                    if (files.Equals(files2, comp))
                    {
                        global::Melronor.Export.Abstractions.VendorAddressValidationReport validation = this.validation;
                        global::Melronor.Export.Abstractions.VendorAddressValidationReport validation2 = obj.validation;
                        if (validation.Equals(validation2, comp))
                        {
                            // Report is compared through F# generic equality with the comparer,
                            // not through a method on JsonObject itself.
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, report, obj.report);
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
        /// A null argument, or one that is not a VendorBundleOutput, fails the cast and gives
        /// false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            global::Melronor.Export.PlcVendors.VendorBundleOutput vendorBundleOutput = obj as global::Melronor.Export.PlcVendors.VendorBundleOutput;
            if (vendorBundleOutput != null)
            {
                return Equals(vendorBundleOutput, comp);
            }
            return false;
        }

        /// <summary>
        /// Same field order as the comparer overload, but vendor and validation use their own
        /// Equals, and files and report use F# generic equality without an external comparer.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.VendorBundleOutput? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (vendor.Equals(obj.vendor))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(files, obj.files))
                        {
                            if (validation.Equals(obj.validation))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(report, obj.report);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Routes to the typed Equals after an as-cast, so a null argument or one of another type
        /// yields false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::Melronor.Export.PlcVendors.VendorBundleOutput vendorBundleOutput = obj as global::Melronor.Export.PlcVendors.VendorBundleOutput;
            if (vendorBundleOutput != null)
            {
                return Equals(vendorBundleOutput);
            }
            return false;
        }
    }
}
