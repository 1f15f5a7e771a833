/*
 * Holds one immutable parent-witness record: a role and binding, the physical product with its
 * type, lot and root number, and the handoff step's work, execution, sensor and scan values. The
 * constructor stores the ten values and the properties return them. Comparison, equality and
 * hashing check at most the first one or two fields inline and pass the rest to
 * PlantFeatures.AssemblyComparers helpers, which settle the result. Instances are the elements of
 * SilsAssemblyGenealogy.Parents, so that record's equality, hash and ordering depend on these
 * methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// F# record type with ten fields; all values are set once in the constructor and exposed only
    /// through getters.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyParentWitness : IEquatable<SilsAssemblyParentWitness>, IStructuralEquatable, IComparable<SilsAssemblyParentWitness>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Role of this parent within the assembly; it is the first key in both comparison
        /// overloads and in the comparer-taking Equals.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string RoleBacking;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Role
        {
            [DebuggerNonUserCode]
            get
            {
                return RoleBacking;
            }
        }
        /// <summary>
        /// Binding identifier of the component; the generic CompareTo uses it as the second ordinal
        /// key when the Roles are equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ComponentBindingIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string ComponentBindingId
        {
            [DebuggerNonUserCode]
            get
            {
                return ComponentBindingIdBacking;
            }
        }
        /// <summary>
        /// Identifier of the physical product that was consumed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string PhysicalProductIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string PhysicalProductId
        {
            [DebuggerNonUserCode]
            get
            {
                return PhysicalProductIdBacking;
            }
        }
        /// <summary>
        /// Product type of the parent item.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ProductTypeBacking;
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string ProductType
        {
            [DebuggerNonUserCode]
            get
            {
                return ProductTypeBacking;
            }
        }
        /// <summary>
        /// Lot of the parent item; this can differ from the lot on the genealogy that contains the
        /// witness.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string LotIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string LotId
        {
            [DebuggerNonUserCode]
            get
            {
                return LotIdBacking;
            }
        }
        /// <summary>
        /// Root number of the parent item.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int RootIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int RootId
        {
            [DebuggerNonUserCode]
            get
            {
                return RootIdBacking;
            }
        }
        /// <summary>
        /// Work identifier of the step that handed the parent over.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string HandoffWorkIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string HandoffWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return HandoffWorkIdBacking;
            }
        }
        /// <summary>
        /// Execution number of the handoff step.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int HandoffExecIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int HandoffExecId
        {
            [DebuggerNonUserCode]
            get
            {
                return HandoffExecIdBacking;
            }
        }
        /// <summary>
        /// Sensor identifier recorded at handoff.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string HandoffSensorIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string HandoffSensorId
        {
            [DebuggerNonUserCode]
            get
            {
                return HandoffSensorIdBacking;
            }
        }
        /// <summary>
        /// Scan value at which the handoff sensor saw the item, held as 64 bits.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long HandoffEyeSeenAtScanBacking;
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public long HandoffEyeSeenAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return HandoffEyeSeenAtScanBacking;
            }
        }
        /// <summary>
        /// Assigns the ten arguments in order with no checks; argument order matters because
        /// several are strings and a swap would still compile.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyParentWitness))]
        public SilsAssemblyParentWitness(string role, string componentBindingId, string physicalProductId, string productType, string lotId, int rootId, string handoffWorkId, int handoffExecId, string handoffSensorId, long handoffEyeSeenAtScan)
        {
            this.RoleBacking = role;
            this.ComponentBindingIdBacking = componentBindingId;
            this.PhysicalProductIdBacking = physicalProductId;
            this.ProductTypeBacking = productType;
            this.LotIdBacking = lotId;
            this.RootIdBacking = rootId;
            this.HandoffWorkIdBacking = handoffWorkId;
            this.HandoffExecIdBacking = handoffExecId;
            this.HandoffSensorIdBacking = handoffSensorId;
            this.HandoffEyeSeenAtScanBacking = handoffEyeSeenAtScan;
        }

        /// <summary>
        /// Uses F# %+A structured output listing each field and value, meant for diagnostics.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyParentWitness, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyParentWitness, string>, Unit, string, string, SilsAssemblyParentWitness>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Generic ordering: Role, compared ordinally, is the first key and any non-zero result is
        /// final. On a Role tie, ComponentBindingId is compared; a negative result returns at once,
        /// and zero or positive goes to CompareParentWitnessPrefix with that value.
        /// </summary>
        public int CompareTo(SilsAssemblyParentWitness obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int res;
                    // Ordinal comparison puts null before any string; for example a null Role
                    // sorts before "primary".
                    res = string.CompareOrdinal(this.RoleBacking, obj.RoleBacking);
                    if (res < 0)
                    {
                        return res;
                    }
                    else
                    {
                        if (res > 0)
                        {
                            return res;
                        }
                        else
                        {
                            // Reached only when the Roles are equal, so the ComponentBindingId
                            // result decides the second step.
                            int num = string.CompareOrdinal(this.ComponentBindingIdBacking, obj.ComponentBindingIdBacking);
                            if (num < 0)
                            {
                                return num;
                            }
                            else
                            {
                                return PlantFeatures.AssemblyComparers.CompareParentWitnessPrefix(this, obj, num, null);
                            }
                        }
                    }
                }
                else
                {
                    // A non-null witness sorts after null.
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Throws InvalidCastException for a non-witness argument; null compares as less than this
        /// instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyParentWitness)obj);
        }

        /// <summary>
        /// Structural overload: checks only Role inline and passes any zero or positive result to
        /// CompareParentWitnessesByName, a different helper from the generic overload, so ordering
        /// changes must be made in both places.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyParentWitness obj2 = (SilsAssemblyParentWitness)obj;
            if (this != null)
            {
                if ((SilsAssemblyParentWitness)obj != null)
                {
                    // Same first key as the generic overload, so both overloads agree whenever
                    // this Role sorts first.
                    int num = string.CompareOrdinal(this.RoleBacking, obj2.RoleBacking);
                    if (num < 0)
                    {
                        return num;
                    }
                    else
                    {
                        return PlantFeatures.AssemblyComparers.CompareParentWitnessesByName(this, obj2, num, null);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((SilsAssemblyParentWitness)obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// The helper receives null rather than comp, so the hash does not depend on the comparer
        /// passed in; a null instance hashes to 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return PlantFeatures.AssemblyComparers.GetParentWitnessHash(this, null);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Routes the plain hash through the structural overload so both return the same value.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks Role first with ordinal equality, where two nulls count as equal, and returns
        /// false straight away on a mismatch; only when the Roles match is ParentWitnessEquals
        /// asked about the remaining fields.
        /// </summary>
        public bool Equals(SilsAssemblyParentWitness obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.RoleBacking, obj.RoleBacking))
                    {
                        return PlantFeatures.AssemblyComparers.ParentWitnessEquals(this, obj, null);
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
                // Two nulls are equal; null against an instance is not.
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyParentWitness _this = this;
            // The as-cast returns null for null or another type, which gives false without
            // throwing.
            SilsAssemblyParentWitness obj2 = obj as SilsAssemblyParentWitness;
            if (obj2 != null)
            {
                return _this.Equals(obj2, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the comparer overload, this one does no Role pre-check and leaves the whole
        /// comparison to ExtendedParentWitnessEquals.
        /// </summary>
        public bool Equals(SilsAssemblyParentWitness obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return PlantFeatures.AssemblyComparers.ExtendedParentWitnessEquals(this, obj, null);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Non-witness arguments and null are unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            SilsAssemblyParentWitness obj2 = obj as SilsAssemblyParentWitness;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            else
            {
                return false;
            }
        }
    }
}
