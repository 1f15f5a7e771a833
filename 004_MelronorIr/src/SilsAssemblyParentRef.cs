/*
 * Holds an immutable pair of strings, a role and a component binding id, with F# record semantics,
 * so instances are equal, hashed and ordered by their contents rather than by reference. Every
 * comparison and equality path checks the role first and then the id, using ordinal string rules.
 * The typed Equals and CompareTo hold the logic. The object and comparer overloads cast their
 * argument and follow the same steps, so sorting, dictionaries and structural comparison agree on
 * which values match.
 */
namespace Melronor.Ir
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Text.Json.Serialization;
    using global::Microsoft.FSharp.Core;

    /// <summary>
    /// Marked as an F# record and serializable. The public surface is read-only: the properties
    /// have no setters, and the backing fields are internal.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyParentRef : global::System.IEquatable<global::Melronor.Ir.SilsAssemblyParentRef>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Ir.SilsAssemblyParentRef>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// DynamicDependency keeps every field and property of this type through trimming, so
        /// reflection-based readers still find them. Both arguments are stored as given, and null
        /// is accepted because the comparisons below handle null strings.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.SilsAssemblyParentRef))]
        public SilsAssemblyParentRef(string role, string componentBindingId)
        {
            this.bwl = role;
            this.bwm = componentBindingId;
        }

        /// <summary>
        /// Record field 0. Ordering and equality look at it before ComponentBindingId, which
        /// decides only when the roles tie.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Role => bwl;

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string ComponentBindingId => bwm;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwl;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwm;

        /// <summary>
        /// The %+A format prints the record's field names alongside their values.
        /// </summary>
        public override string ToString()
            => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsAssemblyParentRef, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsAssemblyParentRef, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.SilsAssemblyParentRef>("%+A")).Invoke(this);

        /// <summary>
        /// Returns the raw CompareOrdinal result rather than -1 or 1, so callers should test only
        /// its sign. A null argument is treated as smaller than any instance.
        /// </summary>
        public int CompareTo(global::Melronor.Ir.SilsAssemblyParentRef obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    // Ordinal comparison uses UTF-16 code units, so case matters and uppercase
                    // sorts first. For example, "Body" against "axle" is negative because 'B' (66)
                    // is below 'a' (97). A null string sorts before any non-null string, and two
                    // nulls tie.
                    num = string.CompareOrdinal(bwl, obj.bwl);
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
                        return string.CompareOrdinal(bwm, obj.bwm);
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
        /// When obj is another type, the cast throws InvalidCastException. A null obj casts to null
        /// and yields 1.
        /// </summary>
        public int CompareTo(object obj)
            => CompareTo((global::Melronor.Ir.SilsAssemblyParentRef)obj);

        /// <summary>
        /// Uses the same field order and ordinal rules as the typed overload, so both return the
        /// same sign for any pair.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Ir.SilsAssemblyParentRef silsAssemblyParentRef = (global::Melronor.Ir.SilsAssemblyParentRef)obj;

            if (this != null)
            {
                if ((global::Melronor.Ir.SilsAssemblyParentRef)obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(bwl, silsAssemblyParentRef.bwl);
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
                        return string.CompareOrdinal(bwm, silsAssemblyParentRef.bwm);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if ((global::Melronor.Ir.SilsAssemblyParentRef)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Folds the fields in reverse order, id first and role last. Each step computes
        /// -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)), and a null field
        /// contributes 0.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Starting from num = 0, this step reduces to the constant plus the id's hash.
                // With a null id, num is exactly -1640531527 before it is mixed with the role's
                // hash.
                num = -1640531527 + (((bwm == null) ? 0 : bwm.GetHashCode()) + ((num << 6) + (num >> 2)));
                return -1640531527 + (((bwl == null) ? 0 : bwl.GetHashCode()) + ((num << 6) + (num >> 2)));
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// String hashes vary between processes in .NET, so this value is only meaningful within
        /// one run.
        /// </summary>
        public override int GetHashCode()
            => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Two values are equal only when both fields match under string.Equals, which is ordinal
        /// and case-sensitive. A null argument gives false, and equal values always compare as 0.
        /// </summary>
        public bool Equals(global::Melronor.Ir.SilsAssemblyParentRef obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(bwl, obj.bwl))
                    {
                        return string.Equals(bwm, obj.bwm);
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
        /// false instead of throwing, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Ir.SilsAssemblyParentRef silsAssemblyParentRef = this;
            global::Melronor.Ir.SilsAssemblyParentRef silsAssemblyParentRef2 = obj as global::Melronor.Ir.SilsAssemblyParentRef;
            if (silsAssemblyParentRef2 != null)
            {
                return silsAssemblyParentRef.Equals(silsAssemblyParentRef2, comp);
            }
            return false;
        }

        public bool Equals(global::Melronor.Ir.SilsAssemblyParentRef obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(bwl, obj.bwl))
                    {
                        return string.Equals(bwm, obj.bwm);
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

        public override bool Equals(object obj)
        {
            global::Melronor.Ir.SilsAssemblyParentRef silsAssemblyParentRef = obj as global::Melronor.Ir.SilsAssemblyParentRef;

            if (silsAssemblyParentRef != null)
            {
                return Equals(silsAssemblyParentRef);
            }
            return false;
        }
    }
}
