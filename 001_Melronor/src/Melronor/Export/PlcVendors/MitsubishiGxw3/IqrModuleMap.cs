/*
 * Holds an immutable F# record with four name strings (Base, PowerSupply, Cpu, Network), a list of
 * IqrIoModule entries, two string lists named RegisterOnly and LogicalUnbound, and a JsonObject.
 * It supports equality and hashing but not ordering. GetHashCode and the comparer-taking Equals
 * hand their work to AddressValidation.RowComparers, while the IEquatable Equals compares all
 * eight fields inline. The Json member is a mutable System.Text.Json node held by reference, so
 * the record stays fixed only as long as that node does.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcVendors.MitsubishiGxw3
{
    /// <summary>
    /// Declares only IEquatable and IStructuralEquatable, so instances cannot be sorted through
    /// IComparable the way IqrIoModule instances can.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class IqrModuleMap : global::System.IEquatable<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap>, global::System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Base name, the first field checked by the inline Equals; the three name strings that
        /// follow are checked right after it, in order.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string baseName;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string powerSupplyName;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string cpuName;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string networkName;
        /// <summary>
        /// I/O module list. Each element is compared through IqrIoModule's own equality, and the
        /// list order matters.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule> ioModuleList;
        /// <summary>
        /// RegisterOnly and LogicalUnbound (next field) are independent string lists. Nothing here
        /// checks them for overlap with each other or with module labels.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<string> registerOnlyList;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<string> logicalUnboundList;
        /// <summary>
        /// The JSON object is stored by reference. JsonObject is mutable, so edits made through
        /// Json after construction change what this record holds and can change the result of the
        /// inline Equals.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.Text.Json.Nodes.JsonObject jsonDocument;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Base
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.baseName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string PowerSupply
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.powerSupplyName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string Cpu
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.cpuName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string Network
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.networkName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule> IoModules
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ioModuleList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public global::Microsoft.FSharp.Collections.FSharpList<string> RegisterOnly
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.registerOnlyList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public global::Microsoft.FSharp.Collections.FSharpList<string> LogicalUnbound
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.logicalUnboundList;
            }
        }

        /// <summary>
        /// Returns the same JsonObject that was passed in, not a copy.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public global::System.Text.Json.Nodes.JsonObject Json
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.jsonDocument;
            }
        }

        /// <summary>
        /// DynamicDependency keeps the fields and properties of this type for the reflection-based
        /// formatting in ToString.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap))]
        public IqrModuleMap(string @base, string powerSupply, string cpu, string network, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule> ioModules, global::Microsoft.FSharp.Collections.FSharpList<string> registerOnly, global::Microsoft.FSharp.Collections.FSharpList<string> logicalUnbound, global::System.Text.Json.Nodes.JsonObject json)
        {
            // Stores all eight arguments without checks; the lists and the JSON node are kept as
            // the same references the caller passed.
            this.baseName = @base;
            this.powerSupplyName = powerSupply;
            this.cpuName = cpu;
            this.networkName = network;
            this.ioModuleList = ioModules;
            this.registerOnlyList = registerOnly;
            this.logicalUnboundList = logicalUnbound;
            this.jsonDocument = json;
        }

        /// <summary>
        /// The "%+A" format prints every field, including the whole module list and the JSON node,
        /// so the output grows with the map.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Does no hashing of its own. After the null check it returns whatever
        /// RowComparers.GetModuleMapHash gives for the comparer and this record, with null as the
        /// last argument.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return global::AddressValidation.RowComparers.GetModuleMapHash(comp, this, null);
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so the parameterless hash also goes through
        /// GetModuleMapHash.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// After the null checks, hands the whole comparison to RowComparers.ModuleMapEquals. A
        /// null argument gives false before the helper is called.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return global::AddressValidation.RowComparers.ModuleMapEquals(this, obj, comp, null);
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Any argument that is not an IqrModuleMap, including null, gives false rather than an
        /// exception.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            var a = this;
            global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap b = obj as global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap;
            if (b != null)
            {
                return a.Equals(b, comp);
            }
            return false;
        }

        /// <summary>
        /// Checks the fields in declaration order and stops at the first mismatch. The four strings
        /// compare ordinally through String.Equals, then the module list and both string lists
        /// through F# ER equality, then the JSON node. This route does not call RowComparers, so a
        /// change to either equality route has to be matched in the other to keep them in step.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::System.String.Equals(this.baseName, obj.baseName))
                    {
                        if (global::System.String.Equals(this.powerSupplyName, obj.powerSupplyName))
                        {
                            if (global::System.String.Equals(this.cpuName, obj.cpuName))
                            {
                                if (global::System.String.Equals(this.networkName, obj.networkName))
                                {
                                    // Module lists compare element by element with IqrIoModule's
                                    // Equals, so order counts: [A; B] and [B; A] are not equal
                                    // even with the same modules.
                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule>>(this.ioModuleList, obj.ioModuleList))
                                    {
                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(this.registerOnlyList, obj.registerOnlyList))
                                        {
                                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(this.logicalUnboundList, obj.logicalUnboundList))
                                            {
                                                // The JsonObject goes through F# generic equality,
                                                // which for a type that is neither an array nor
                                                // structurally equatable falls back to the object's
                                                // own Equals method.
                                                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Text.Json.Nodes.JsonObject>(this.jsonDocument, obj.jsonDocument);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Sends Object.Equals through the inline typed Equals, not through ModuleMapEquals; null
        /// or another type gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap a = obj as global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrModuleMap;
            if (a != null)
            {
                return this.Equals(a);
            }
            return false;
        }
    }
}
