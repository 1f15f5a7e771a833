/*
 * Holds five strings and a ScalarKind in one immutable record: a qualified name, a scope, a name,
 * a category, the kind, and a declared type name. The record gets structural ordering, equality
 * and hashing over all six fields. The constructor stores the arguments as given. Ordering and
 * equality visit the fields in declaration order and stop at the first difference. The strings are
 * compared ordinally, and the kind through its own structural members. Hashing folds the same six
 * fields in reverse order, so the declared type name goes in first and the qualified name last.
 */
namespace Melronor.Ir
{
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ScalarBinding : global::System.IEquatable<global::Melronor.Ir.ScalarBinding>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Ir.ScalarBinding>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The backing fields are hidden from the debugger so that only the properties show. Each
        /// field is readonly and is set only by the constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _qualifiedName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _scope;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _name;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _category;

        /// <summary>
        /// ScalarKind is compared, equated and hashed only through its own CompareTo(object,
        /// IComparer), Equals and GetHashCode(IEqualityComparer) members. The order of kinds is
        /// therefore whatever that type defines, not anything decided in this file.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Ir.ScalarKind _kind;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _declaredTypeName;

        /// <summary>
        /// The Field indexes 0 to 5 on these properties fix the record's field order, which F#
        /// reflection and the %+A printing follow.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string QualifiedName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _qualifiedName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Scope
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _scope;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string Name
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _name;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string Category
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _category;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public global::Melronor.Ir.ScalarKind Kind
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _kind;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string DeclaredTypeName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _declaredTypeName;
            }
        }

        /// <summary>
        /// DynamicDependency keeps the fields and properties when the app is trimmed, because
        /// ToString reflects over them. No argument is validated. Null strings are accepted, and
        /// every member copes with them: ordinal comparison puts null first, equality matches null
        /// only to null, and hashing uses 0.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.ScalarBinding))]
        public ScalarBinding(string qualifiedName, string scope, string name, string category, global::Melronor.Ir.ScalarKind kind, string declaredTypeName)
        {
            _qualifiedName = qualifiedName;
            _scope = scope;
            _name = name;
            _category = category;
            _kind = kind;
            _declaredTypeName = declaredTypeName;
        }

        /// <summary>
        /// Returns F#'s structured %+A text of the record, with field names, so all six values
        /// appear, the kind included.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarBinding, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.ScalarBinding>("%+A")).Invoke((global::Melronor.Ir.ScalarBinding)this);
        }

        /// <summary>
        /// Orders bindings lexicographically across the six fields. For example, if two bindings
        /// share the qualified name and have the scopes "a" and "b", num2 is negative, so the first
        /// binding sorts first, and the name, category, kind and declared type name are never
        /// looked at. A non-null instance sorts after null.
        /// </summary>
        public int CompareTo(global::Melronor.Ir.ScalarBinding obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    global::System.Collections.IComparer genericComparer;
                    int num;
                    // The qualified name outranks every other field. Two bindings with different
                    // qualified names are ordered by that name alone, even when all their other
                    // fields differ.
                    num = string.CompareOrdinal(_qualifiedName, obj._qualifiedName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(_scope, obj._scope);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    int num3 = string.CompareOrdinal(_name, obj._name);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    int num4 = string.CompareOrdinal(_category, obj._category);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    if (num4 > 0)
                    {
                        return num4;
                    }
                    // The default generic comparer is fetched only after all four leading strings
                    // have tied.
                    genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // The kind is compared through ScalarKind's own structural CompareTo with F#'s
                    // default comparer, so its position in the sort key comes from that type.
                    int num5 = _kind.CompareTo((object)obj._kind, genericComparer);
                    if (num5 < 0)
                    {
                        return num5;
                    }
                    if (num5 > 0)
                    {
                        return num5;
                    }
                    // The declared type name is the last tie-break. Its result is returned
                    // directly, so the method gives 0 only when all five strings are ordinally
                    // equal and the kinds compare as equal.
                    return string.CompareOrdinal(_declaredTypeName, obj._declaredTypeName);
                }
                return 1;
            }
            if ((object)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The direct cast throws InvalidCastException for any non-null argument that is not a
        /// ScalarBinding.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((global::Melronor.Ir.ScalarBinding)obj);
        }

        /// <summary>
        /// Gives the same six-field ordering as the typed CompareTo. The caller's comparer reaches
        /// only the kind; the five strings are still compared ordinally, whatever comparer is
        /// supplied.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Ir.ScalarBinding other = (global::Melronor.Ir.ScalarBinding)obj;
            if ((object)this != null)
            {
                if (!((object)((global::Melronor.Ir.ScalarBinding)obj) == null))
                {
                    int num = string.CompareOrdinal(_qualifiedName, other._qualifiedName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(_scope, other._scope);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    int num3 = string.CompareOrdinal(_name, other._name);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    int num4 = string.CompareOrdinal(_category, other._category);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    if (num4 > 0)
                    {
                        return num4;
                    }
                    int num5 = _kind.CompareTo((object)other._kind, comp);
                    if (num5 < 0)
                    {
                        return num5;
                    }
                    if (num5 > 0)
                    {
                        return num5;
                    }
                    return string.CompareOrdinal(_declaredTypeName, other._declaredTypeName);
                }
                return 1;
            }
            if (!((object)((global::Melronor.Ir.ScalarBinding)obj) == null))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Starts the accumulator at 0 and folds in the declared type name, the kind, the category,
        /// the name, the scope and then the qualified name. Each step adds a fixed constant, the
        /// field's hash, and the running value shifted left by 6 plus shifted right by 2. If the
        /// declared type name hashes to d, the first step leaves exactly the constant plus d. Each
        /// later step mixes in that running value, so swapping two field values usually changes the
        /// result.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                int num = 0;
                int num2 = -1640531527;
                object obj = _declaredTypeName;
                int hashCode;
                // A null string adds 0. The same rule is repeated for the category, name, scope
                // and qualified name below, which fits equality treating two nulls as equal.
                if (obj != null)
                {
                    hashCode = ((object)obj).GetHashCode();
                }
                else
                {
                    int num3 = 0;
                    hashCode = num3;
                }
                num = num2 + (hashCode + ((num << 6) + (num >> 2)));
                // Only the kind is hashed through the supplied comparer. The strings use their own
                // GetHashCode, which is randomized per process on modern .NET.
                num = -1640531527 + (_kind.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                int num4 = -1640531527;
                obj = _category;
                int hashCode2;
                if (obj != null)
                {
                    hashCode2 = ((object)obj).GetHashCode();
                }
                else
                {
                    int num5 = 0;
                    hashCode2 = num5;
                }
                num = num4 + (hashCode2 + ((num << 6) + (num >> 2)));
                int num6 = -1640531527;
                obj = _name;
                int hashCode3;
                if (obj != null)
                {
                    hashCode3 = ((object)obj).GetHashCode();
                }
                else
                {
                    int num7 = 0;
                    hashCode3 = num7;
                }
                num = num6 + (hashCode3 + ((num << 6) + (num >> 2)));
                int num8 = -1640531527;
                obj = _scope;
                int hashCode4;
                if (obj != null)
                {
                    hashCode4 = ((object)obj).GetHashCode();
                }
                else
                {
                    int num9 = 0;
                    hashCode4 = num9;
                }
                num = num8 + (hashCode4 + ((num << 6) + (num >> 2)));
                int num10 = -1640531527;
                obj = _qualifiedName;
                int hashCode5;
                if (obj != null)
                {
                    hashCode5 = ((object)obj).GetHashCode();
                }
                else
                {
                    int num11 = 0;
                    hashCode5 = num11;
                }
                num = num10 + (hashCode5 + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Hashes with F#'s default generic equality comparer, so the plain hash matches a
        /// structural hash taken with that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the five strings with ordinal string equality and hands the comparer only to
        /// the kind. The checks follow declaration order and stop at the first mismatch. A non-null
        /// instance never equals null.
        /// </summary>
        public bool Equals(global::Melronor.Ir.ScalarBinding obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if (!((object)obj == null))
                {
                    if (string.Equals(_qualifiedName, obj._qualifiedName))
                    {
                        if (string.Equals(_scope, obj._scope))
                        {
                            if (string.Equals(_name, obj._name))
                            {
                                if (string.Equals(_category, obj._category))
                                {
                                    if (_kind.Equals(obj._kind, comp))
                                    {
                                        return string.Equals(_declaredTypeName, obj._declaredTypeName);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            if (obj != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any argument that is not a ScalarBinding, null included, gives false rather than an
        /// exception.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is global::Melronor.Ir.ScalarBinding other)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Follows the same checks as the comparer overload, except that the kind is compared
        /// through its one-argument Equals with no comparer.
        /// </summary>
        public bool Equals(global::Melronor.Ir.ScalarBinding obj)
        {
            if ((object)this != null)
            {
                if (!((object)obj == null))
                {
                    if (string.Equals(_qualifiedName, obj._qualifiedName))
                    {
                        if (string.Equals(_scope, obj._scope))
                        {
                            if (string.Equals(_name, obj._name))
                            {
                                if (string.Equals(_category, obj._category))
                                {
                                    if (_kind.Equals(obj._kind))
                                    {
                                        return string.Equals(_declaredTypeName, obj._declaredTypeName);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            if (obj != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Object equality goes through the typed Equals, so it uses the same field rules as
        /// IEquatable.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is global::Melronor.Ir.ScalarBinding other)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
