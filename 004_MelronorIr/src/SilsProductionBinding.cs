/*
 * Holds one production binding as an immutable twelve-value record (eleven strings and an integer
 * root id) with F# record semantics. Equality, ordering and hashing each cover the full field set,
 * so two bindings match only when every field matches. Comparison and equality test Id, InstanceId
 * and PhysicalProductId inline. Only when those three tie do they pass the remaining nine fields
 * to private helpers that keep the constructor's order. The object and comparer overloads cast
 * their argument and then run the same steps, so each entry point gives consistent answers.
 */
namespace Melronor.Ir
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Text.Json.Serialization;
    using global::Microsoft.FSharp.Core;

    /// <summary>
    /// An F# record that is serializable and read-only through its public properties. The backing
    /// fields are internal, so outside this assembly only the constructor sets them.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductionBinding : global::System.IEquatable<global::Melronor.Ir.SilsProductionBinding>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Ir.SilsProductionBinding>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// DynamicDependency preserves all fields and properties under trimming. Arguments are
        /// stored unchanged and in parameter order. That order is also the priority order used by
        /// CompareTo, so reordering parameters or fields changes how bindings sort.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.SilsProductionBinding))]
        public SilsProductionBinding(string id, string instanceId, string physicalProductId, string productType, int rootId, string entryWorkId, string terminalWorkId, string stagingConveyorId, string entryConveyorId, string exitConveyorId, string entrySensorId, string exitSensorId)
        {
            this.bvx = id;
            this.bvy = instanceId;
            this.bvz = physicalProductId;
            this.bwa = productType;
            this.bwb = rootId;
            this.bwc = entryWorkId;
            this.bwd = terminalWorkId;
            this.bwe = stagingConveyorId;
            this.bwf = entryConveyorId;
            this.bwg = exitConveyorId;
            this.bwh = entrySensorId;
            this.bwi = exitSensorId;
        }

        /// <summary>
        /// Record field 0 and the most significant sort key. Two bindings whose ids differ are
        /// never equal, whatever their other fields hold.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Id => bvx;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string InstanceId => bvy;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string PhysicalProductId => bvz;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string ProductType => bwa;

        /// <summary>
        /// The only non-string field. It is compared numerically and added to the hash as its own
        /// value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public int RootId => bwb;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string EntryWorkId => bwc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public string TerminalWorkId => bwd;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public string StagingConveyorId => bwe;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public string EntryConveyorId => bwf;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public string ExitConveyorId => bwg;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public string EntrySensorId => bwh;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
        public string ExitSensorId => bwi;

        /// <summary>
        /// The backing fields are read directly by the comparison, equality and hash methods rather
        /// than through the properties.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bvx;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bvy;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bvz;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwa;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int bwb;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwc;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwd;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwe;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwf;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwg;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwh;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwi;

        /// <summary>
        /// The %+A format prints all twelve field names with their values, which makes this output
        /// long.
        /// </summary>
        public override string ToString()
            => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsProductionBinding, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsProductionBinding, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.SilsProductionBinding>("%+A")).Invoke(this);

        /// <summary>
        /// Compares lexicographically across all twelve fields in constructor order and stops at
        /// the first difference. The raw CompareOrdinal value is returned, so only its sign is
        /// meaningful. A null argument sorts below any instance.
        /// </summary>
        public int CompareTo(global::Melronor.Ir.SilsProductionBinding obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    // Ordinal comparison works on code units and is case-sensitive. For example,
                    // "P-10" sorts before "P-9" because '1' (49) is below '9' (57), which is not
                    // numeric order. A null string sorts before any non-null string.
                    num = string.CompareOrdinal(bvx, obj.bvx);
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        int num2 = string.CompareOrdinal(bvy, obj.bvy);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        else if (num2 > 0)
                        {
                            return num2;
                        }
                        else
                        {
                            int num3 = string.CompareOrdinal(bvz, obj.bvz);
                            if (num3 < 0)
                            {
                                return num3;
                            }
                            else if (num3 > 0)
                            {
                                return num3;
                            }
                            else
                            {
                                // This point is reached only when the first three fields are
                                // ordinally equal, so the helper decides using ProductType onward.
                                return CompareRemainingFields(obj);
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-binding argument. A null argument casts
        /// to null and returns 1.
        /// </summary>
        public int CompareTo(object obj)
            => CompareTo((global::Melronor.Ir.SilsProductionBinding)obj);

        /// <summary>
        /// Walks the same field sequence as the typed overload, so sorting through
        /// IStructuralComparable, for example inside an F# list of bindings, agrees with direct
        /// CompareTo calls.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Ir.SilsProductionBinding silsProductionBinding = (global::Melronor.Ir.SilsProductionBinding)obj;

            if (this != null)
            {
                if ((global::Melronor.Ir.SilsProductionBinding)obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(bvx, silsProductionBinding.bvx);
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        int num2;
                        num2 = string.CompareOrdinal(bvy, silsProductionBinding.bvy);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        else if (num2 > 0)
                        {
                            return num2;
                        }
                        else
                        {
                            int num3;
                            num3 = string.CompareOrdinal(bvz, silsProductionBinding.bvz);
                            if (num3 < 0)
                            {
                                return num3;
                            }
                            else if (num3 > 0)
                            {
                                return num3;
                            }
                            else
                            {
                                // Passes the cast local, which the preceding null check has
                                // already confirmed is not null.
                                return CompareRemainingFields(silsProductionBinding);
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if ((global::Melronor.Ir.SilsProductionBinding)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Expects a non-null obj, which both callers check before calling. Compares ProductType,
        /// RootId and then the seven work, conveyor and sensor ids, returning the first nonzero
        /// result.
        /// </summary>
        private int CompareRemainingFields(global::Melronor.Ir.SilsProductionBinding obj)
        {
            int num = string.CompareOrdinal(bwa, obj.bwa);
            if (num != 0)
            {
                return num;
            }
            // Uses a three-way test rather than subtraction, so extreme values keep the correct
            // sign. For example, int.MinValue against 1 gives -1, whereas int.MinValue - 1 would
            // wrap to a positive number.
            num = (bwb < obj.bwb) ? -1 : ((bwb > obj.bwb) ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            // The remaining fields are all strings and use the same ordinal rules as the leading
            // three fields.
            num = string.CompareOrdinal(bwc, obj.bwc);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(bwd, obj.bwd);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(bwe, obj.bwe);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(bwf, obj.bwf);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(bwg, obj.bwg);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(bwh, obj.bwh);
            if (num != 0)
            {
                return num;
            }
            // ExitSensorId is the final tiebreaker. A zero result here means all twelve fields are
            // equal, which matches what Equals reports.
            return string.CompareOrdinal(bwi, obj.bwi);
        }

        /// <summary>
        /// Mixes the fields in reverse order, ExitSensorId first and Id last. Each step computes
        /// -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)), and a null string
        /// contributes 0. Because Id enters last, it has the least shifting applied before the
        /// result is returned.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Starting from num = 0, this first step leaves the constant plus ExitSensorId's
                // hash. If ExitSensorId is null, num is exactly -1640531527.
                num = -1640531527 + (((bwi == null) ? 0 : bwi.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bwh == null) ? 0 : bwh.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bwg == null) ? 0 : bwg.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bwf == null) ? 0 : bwf.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bwe == null) ? 0 : bwe.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bwd == null) ? 0 : bwd.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bwc == null) ? 0 : bwc.GetHashCode()) + ((num << 6) + (num >> 2)));
                // RootId is added without hashing. A RootId of 5 contributes 5 at this step, and
                // the later shifts then spread that value.
                num = -1640531527 + (bwb + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bwa == null) ? 0 : bwa.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bvz == null) ? 0 : bvz.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((bvy == null) ? 0 : bvy.GetHashCode()) + ((num << 6) + (num >> 2)));
                return -1640531527 + (((bvx == null) ? 0 : bvx.GetHashCode()) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        /// <summary>
        /// String hashes differ between .NET processes, so this value should not be stored or
        /// compared across runs.
        /// </summary>
        public override int GetHashCode()
            => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Checks fields in the same order as CompareTo and returns false at the first mismatch. A
        /// null argument gives false.
        /// </summary>
        public bool Equals(global::Melronor.Ir.SilsProductionBinding obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(bvx, obj.bvx))
                    {
                        if (string.Equals(bvy, obj.bvy))
                        {
                            if (string.Equals(bvz, obj.bvz))
                            {
                                // Reached only after the first three fields match, so the helper
                                // checks the remaining nine fields.
                                return RemainingFieldsEqual(obj);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// An argument that is null or of another type becomes null through the as-cast and returns
        /// false instead of throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Ir.SilsProductionBinding silsProductionBinding = this;
            global::Melronor.Ir.SilsProductionBinding silsProductionBinding2 = obj as global::Melronor.Ir.SilsProductionBinding;
            if (silsProductionBinding2 != null)
            {
                return silsProductionBinding.Equals(silsProductionBinding2, comp);
            }
            return false;
        }

        public bool Equals(global::Melronor.Ir.SilsProductionBinding obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(bvx, obj.bvx))
                    {
                        if (string.Equals(bvy, obj.bvy))
                        {
                            // The && short-circuits, so the nine-field helper runs only when
                            // PhysicalProductId also matches.
                            return string.Equals(bvz, obj.bvz) && RemainingFieldsEqual(obj);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Expects a non-null obj, which the callers check first. Strings are compared with
        /// ordinal, case-sensitive string.Equals, RootId with ==, and the chain stops at the first
        /// mismatch.
        /// </summary>
        private bool RemainingFieldsEqual(global::Melronor.Ir.SilsProductionBinding obj)
        {
            return string.Equals(bwa, obj.bwa)
                && bwb == obj.bwb
                && string.Equals(bwc, obj.bwc)
                && string.Equals(bwd, obj.bwd)
                && string.Equals(bwe, obj.bwe)
                && string.Equals(bwf, obj.bwf)
                && string.Equals(bwg, obj.bwg)
                && string.Equals(bwh, obj.bwh)
                && string.Equals(bwi, obj.bwi);
        }

        /// <summary>
        /// Delegates to the typed Equals after an as-cast, keeping object equality consistent with
        /// GetHashCode for use as dictionary keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            global::Melronor.Ir.SilsProductionBinding silsProductionBinding = obj as global::Melronor.Ir.SilsProductionBinding;

            if (silsProductionBinding != null)
            {
                return Equals(silsProductionBinding);
            }
            return false;
        }
    }
}
