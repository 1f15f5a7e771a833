/*
 * Groups a profile name with an F# list of production bindings as an immutable record. Equality,
 * ordering and hashing cover both the profile and the whole list. The profile is compared
 * ordinally first. On a tie, the list is compared element by element, and each element uses the
 * bindings' own field-by-field rules. The comparer-taking overloads pass their comparer down into
 * the list, while the plain overloads supply F#'s generic comparer or generic equality.
 */
namespace Melronor.Ir
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Text.Json.Serialization;
    using global::Microsoft.FSharp.Core;
    using global::Microsoft.FSharp.Collections;

    /// <summary>
    /// An F# record that is serializable and read-only through its public properties. The backing
    /// fields are internal.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductionPolicy : global::System.IEquatable<global::Melronor.Ir.SilsProductionPolicy>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Ir.SilsProductionPolicy>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The list is stored by reference without copying. Comparison, hashing and Equals with a
        /// comparer call instance methods on it, so a null list makes those calls throw
        /// NullReferenceException.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.SilsProductionPolicy))]
        public SilsProductionPolicy(string profile, FSharpList<global::Melronor.Ir.SilsProductionBinding> bindings)
        {
            this.bwj = profile;
            this.bwk = bindings;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Profile => bwj;

        /// <summary>
        /// Record field 1. It is consulted for ordering only when profiles are ordinally equal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public FSharpList<global::Melronor.Ir.SilsProductionBinding> Bindings => bwk;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bwj;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<global::Melronor.Ir.SilsProductionBinding> bwk;

        /// <summary>
        /// The %+A format prints the profile and every nested binding with field names.
        /// </summary>
        public override string ToString()
            => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsProductionPolicy, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsProductionPolicy, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.SilsProductionPolicy>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by profile using ordinal string rules, then by the bindings list. A null argument
        /// sorts below any instance, and only the sign of the result is meaningful.
        /// </summary>
        public int CompareTo(global::Melronor.Ir.SilsProductionPolicy obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    global::System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    num = string.CompareOrdinal(bwj, obj.bwj);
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
                        // F# list comparison is lexicographic. Corresponding elements are compared
                        // until one differs, and a list that is a prefix of the other sorts first,
                        // so [a] against [a; b] is negative.
                        return bwk.CompareTo((object)obj.bwk, genericComparer);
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
        /// The cast throws InvalidCastException for another type. A null argument returns 1.
        /// </summary>
        public int CompareTo(object obj)
            => CompareTo((global::Melronor.Ir.SilsProductionPolicy)obj);

        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Ir.SilsProductionPolicy silsProductionPolicy = (global::Melronor.Ir.SilsProductionPolicy)obj;
            if (this != null)
            {
                if ((global::Melronor.Ir.SilsProductionPolicy)obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(bwj, silsProductionPolicy.bwj);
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
                        // Passing comp down means a caller's comparer governs how the individual
                        // bindings are compared.
                        return bwk.CompareTo((object)silsProductionPolicy.bwk, comp);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if ((global::Melronor.Ir.SilsProductionPolicy)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Hashes the bindings list first with the supplied comparer, then mixes in the profile's
        /// string hash. A null profile contributes 0.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // The list's structural hash is built from the bindings' own hashes, so two
                // policies with equal lists hash alike within a process.
                num = -1640531527 + (bwk.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return -1640531527 + (((bwj == null) ? 0 : bwj.GetHashCode()) + ((num << 6) + (num >> 2)));
            }
            else
            {
                return 0;
            }
        }

        public override int GetHashCode()
            => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Requires the same profile under ordinal string.Equals and then list equality under comp,
        /// which checks element by element and lengths.
        /// </summary>
        public bool Equals(global::Melronor.Ir.SilsProductionPolicy obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(bwj, obj.bwj))
                    {
                        return bwk.Equals((object)obj.bwk, comp);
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

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Ir.SilsProductionPolicy silsProductionPolicy = this;
            global::Melronor.Ir.SilsProductionPolicy silsProductionPolicy2 = obj as global::Melronor.Ir.SilsProductionPolicy;
            if (silsProductionPolicy2 != null)
            {
                return silsProductionPolicy.Equals(silsProductionPolicy2, comp);
            }
            return false;
        }

        /// <summary>
        /// F# generic equality compares the two lists structurally, so separately built lists
        /// holding equal bindings in the same order count as equal.
        /// </summary>
        public bool Equals(global::Melronor.Ir.SilsProductionPolicy obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(bwj, obj.bwj))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(bwk, obj.bwk);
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
        /// An argument that is null or of another type yields false through the as-cast rather than
        /// throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            global::Melronor.Ir.SilsProductionPolicy silsProductionPolicy = obj as global::Melronor.Ir.SilsProductionPolicy;

            if (silsProductionPolicy != null)
            {
                return Equals(silsProductionPolicy);
            }
            return false;
        }
    }
}
