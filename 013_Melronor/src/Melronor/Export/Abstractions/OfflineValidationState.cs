/*
 * Models an offline validation outcome as a closed set of three cases: verified against a schema
 * id, verified against a rule-set id, or not applicable. Callers build values through the two
 * factory methods and the shared NotApplicable instance, then tell cases apart with the Is*
 * properties or the Tag number. Equality, ordering and hashing first compare case tags and then,
 * only for the two carrying cases, the stored string id. Nested proxy classes and DebuggerDisplay
 * attributes shape how values appear in a debugger, while ToString renders them as F# structured
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    /// <summary>
    /// The base class is abstract and its constructor internal, so the only cases are the three
    /// nested subclasses; every comparison method below relies on that fixed set when it maps a
    /// value to tag 0, 1 or 2.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class OfflineValidationState : IEquatable<OfflineValidationState>, IStructuralEquatable, IComparable<OfflineValidationState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Member kinds that trimming must keep on the union type itself, including nested case
        /// types, so reflection-based printing and serialization still find them.
        /// </summary>
        private const DynamicallyAccessedMemberTypes UnionMemberTypes =
            DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties;

        /// <summary>
        /// Narrower set kept for each case type: fields and properties only, since the cases have
        /// no nested types of their own.
        /// </summary>
        private const DynamicallyAccessedMemberTypes CaseMemberTypes =
            DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties;

        /// <summary>
        /// One shared instance serves every request for the NotApplicable case, because that case
        /// carries no data; equality still works by tag, not by reference.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly OfflineValidationState _unique_NotApplicable = new _NotApplicable();
        /// <summary>
        /// Internal so that code outside the assembly cannot add new cases that the tag logic would
        /// misclassify as tag 0.
        /// </summary>
        [DynamicDependency(UnionMemberTypes, typeof(OfflineValidationState))]
        [DebuggerNonUserCode]
        internal OfflineValidationState()
        {
        }

        /// <summary>
        /// Wraps the id as it is given; a null id is stored and later compares equal to another
        /// null id and sorts before any non-null id.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static OfflineValidationState NewSchemaVerified(string _schemaId)
        {
            return new SchemaVerified(_schemaId);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsSchemaVerified
        {
            [DebuggerNonUserCode]
            get
            {
                return this is SchemaVerified;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static OfflineValidationState NewStructuralVerified(string _ruleSetId)
        {
            return new StructuralVerified(_ruleSetId);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsStructuralVerified
        {
            [DebuggerNonUserCode]
            get
            {
                return this is StructuralVerified;
            }
        }

        /// <summary>
        /// Returns the same cached object on every call, so repeated reads do not allocate.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static OfflineValidationState NotApplicable
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_NotApplicable;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsNotApplicable
        {
            [DebuggerNonUserCode]
            get
            {
                return this is _NotApplicable;
            }
        }

        /// <summary>
        /// Case number used for ordering: SchemaVerified is 0, StructuralVerified is 1,
        /// NotApplicable is 2; anything that is neither of the latter two falls through to 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                if (this is _NotApplicable)
                {
                    return 2;
                }
                else if (this is StructuralVerified)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Feeds the debugger display through F# structured formatting, with a width and depth
            // setting that keeps large values short in watch windows.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<OfflineValidationState, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Uses the same F# structured formatting as the debugger display, so the text names
            // the case and its id.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<OfflineValidationState, string>, Unit, string, string, OfflineValidationState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by tag and, for equal tags, by an ordinal comparison of the stored id; for
        /// example SchemaVerified against NotApplicable gives 0 - 2 = -2, so schema-verified values
        /// sort first.
        /// </summary>
        public int CompareTo(OfflineValidationState obj)
        {
            // The null branches follow the usual rule that null sorts before any value: a non-null
            // value against null returns 1.
            if (this != null)
            {
                if (obj != null)
                {
                    int tag;
                    if (this is _NotApplicable)
                    {
                        tag = 2;
                    }
                    else if (this is StructuralVerified)
                    {
                        tag = 1;
                    }
                    else
                    {
                        tag = 0;
                    }
                    int otherTag;
                    if (obj is _NotApplicable)
                    {
                        otherTag = 2;
                    }
                    else if (obj is StructuralVerified)
                    {
                        otherTag = 1;
                    }
                    else
                    {
                        otherTag = 0;
                    }
                    // Equal tags mean both values are the same case, so the casts below cannot
                    // fail.
                    if (tag == otherTag)
                    {
                        if (this is SchemaVerified thisSchema)
                        {
                            SchemaVerified otherSchema = (SchemaVerified)obj;
                            return string.CompareOrdinal(thisSchema._schemaId, otherSchema._schemaId);
                        }

                        if (this is StructuralVerified thisStructural)
                        {
                            StructuralVerified otherStructural = (StructuralVerified)obj;
                            return string.CompareOrdinal(thisStructural._ruleSetId, otherStructural._ruleSetId);
                        }

                        // Only NotApplicable reaches here, and it has no data, so two such values
                        // are always equal in order.
                        return 0;
                    }

                    // The subtraction stays within -2 to 2, so it cannot overflow.
                    return tag - otherTag;
                }

                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is some other type, instead of returning a
        /// result.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((OfflineValidationState)obj);
        }

        /// <summary>
        /// Same ordering as the typed CompareTo; the comparer argument plays no part, because the
        /// ids are always compared ordinally.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            OfflineValidationState other = (OfflineValidationState)obj;
            if (this != null)
            {
                if (other != null)
                {
                    int tag;
                    if (this is _NotApplicable)
                    {
                        tag = 2;
                    }
                    else if (this is StructuralVerified)
                    {
                        tag = 1;
                    }
                    else
                    {
                        tag = 0;
                    }
                    int otherTag;
                    if (other is _NotApplicable)
                    {
                        otherTag = 2;
                    }
                    else if (other is StructuralVerified)
                    {
                        otherTag = 1;
                    }
                    else
                    {
                        otherTag = 0;
                    }
                    if (tag == otherTag)
                    {
                        if (this is SchemaVerified thisSchema)
                        {
                            SchemaVerified otherSchema = (SchemaVerified)other;
                            return string.CompareOrdinal(thisSchema._schemaId, otherSchema._schemaId);
                        }

                        if (this is StructuralVerified thisStructural)
                        {
                            StructuralVerified otherStructural = (StructuralVerified)other;
                            return string.CompareOrdinal(thisStructural._ruleSetId, otherStructural._ruleSetId);
                        }

                        return 0;
                    }

                    return tag - otherTag;
                }

                return 1;
            }

            if (other != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Mixes the case tag with the id's hash so that equal values, as defined by the Equals
        /// methods, yield equal hashes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                if (this is SchemaVerified schema)
                {
                    num = 0;
                    // With num starting at 0 the shift term is 0, so the hash is the constant plus
                    // the id's hash; a null id gives -1640531527.
                    num = -1640531527 + ((schema._schemaId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                    return num;
                }

                if (this is StructuralVerified structural)
                {
                    num = 1;
                    // Starting from tag 1, the shift term is (1 << 6) + (1 >> 2) = 64, so a null
                    // rule-set id gives -1640531527 + 64 = -1640531463, which differs from the
                    // schema case with a null id.
                    num = -1640531527 + ((structural._ruleSetId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                    return num;
                }

                // Only NotApplicable gets this far, so its hash is its tag, 2.
                int result;
                if (this is _NotApplicable)
                {
                    result = 2;
                }
                else if (this is StructuralVerified)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }

                return result;
            }

            return 0;
        }

        /// <summary>
        /// Sealed so that case subclasses cannot change hashing away from the rules the Equals
        /// overrides depend on.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Matches CompareTo: values are equal only when the tags match and, for the carrying
        /// cases, the ids are equal by ordinal string comparison, with two null ids counted as
        /// equal.
        /// </summary>
        public bool Equals(OfflineValidationState obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag;
                    if (this is _NotApplicable)
                    {
                        tag = 2;
                    }
                    else if (this is StructuralVerified)
                    {
                        tag = 1;
                    }
                    else
                    {
                        tag = 0;
                    }
                    int otherTag;
                    if (obj is _NotApplicable)
                    {
                        otherTag = 2;
                    }
                    else if (obj is StructuralVerified)
                    {
                        otherTag = 1;
                    }
                    else
                    {
                        otherTag = 0;
                    }
                    if (tag == otherTag)
                    {
                        if (this is SchemaVerified thisSchema)
                        {
                            SchemaVerified otherSchema = (SchemaVerified)obj;
                            return string.Equals(thisSchema._schemaId, otherSchema._schemaId);
                        }

                        if (this is StructuralVerified thisStructural)
                        {
                            StructuralVerified otherStructural = (StructuralVerified)obj;
                            return string.Equals(thisStructural._ruleSetId, otherStructural._ruleSetId);
                        }

                        return true;
                    }

                    return false;
                }

                return false;
            }

            // Reached only when this is null; it returns true only when both sides are null.
            return obj == null;
        }

        /// <summary>
        /// Objects of any other type, and null, return false rather than throwing, unlike
        /// CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is OfflineValidationState other)
            {
                return Equals(other, comp);
            }

            return false;
        }

        /// <summary>
        /// Same logic as the comparer overload, so both equality paths agree with each other and
        /// with GetHashCode.
        /// </summary>
        public bool Equals(OfflineValidationState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag;
                    if (this is _NotApplicable)
                    {
                        tag = 2;
                    }
                    else if (this is StructuralVerified)
                    {
                        tag = 1;
                    }
                    else
                    {
                        tag = 0;
                    }
                    int otherTag;
                    if (obj is _NotApplicable)
                    {
                        otherTag = 2;
                    }
                    else if (obj is StructuralVerified)
                    {
                        otherTag = 1;
                    }
                    else
                    {
                        otherTag = 0;
                    }
                    if (tag == otherTag)
                    {
                        if (this is SchemaVerified thisSchema)
                        {
                            SchemaVerified otherSchema = (SchemaVerified)obj;
                            return string.Equals(thisSchema._schemaId, otherSchema._schemaId);
                        }

                        if (this is StructuralVerified thisStructural)
                        {
                            StructuralVerified otherStructural = (StructuralVerified)obj;
                            return string.Equals(thisStructural._ruleSetId, otherStructural._ruleSetId);
                        }

                        return true;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Sealed, and it routes through the typed Equals, so dictionary and set lookups use the
        /// tag-then-id rule.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is OfflineValidationState other)
            {
                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Public so callers can pattern-match on it and read schemaId, but its constructor is
        /// internal, so new instances come only from NewSchemaVerified.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(SchemaVerifiedProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class SchemaVerified : OfflineValidationState
        {
            /// <summary>
            /// Read-only after construction, which keeps a value's hash stable while it is stored
            /// in a hash-based collection.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _schemaId;
            /// <summary>
            /// Keeps the union's members through trimming whenever this case type is kept.
            /// </summary>
            [DynamicDependency(CaseMemberTypes, typeof(OfflineValidationState))]
            [DebuggerNonUserCode]
            internal SchemaVerified(string _schemaId)
            {
                this._schemaId = _schemaId;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string schemaId
            {
                [DebuggerNonUserCode]
                get
                {
                    return _schemaId;
                }
            }
        }

        /// <summary>
        /// Public like SchemaVerified, with an internal constructor, so instances come only from
        /// NewStructuralVerified; ruleSetId exposes the stored id.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(StructuralVerifiedProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class StructuralVerified : OfflineValidationState
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _ruleSetId;
            [DynamicDependency(CaseMemberTypes, typeof(OfflineValidationState))]
            [DebuggerNonUserCode]
            internal StructuralVerified(string _ruleSetId)
            {
                this._ruleSetId = _ruleSetId;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string ruleSetId
            {
                [DebuggerNonUserCode]
                get
                {
                    return _ruleSetId;
                }
            }
        }

        /// <summary>
        /// Internal, so outside code sees this case only through the NotApplicable property and
        /// IsNotApplicable, never as a type to match on.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(NotApplicableProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class _NotApplicable : OfflineValidationState
        {
            [DynamicDependency(CaseMemberTypes, typeof(OfflineValidationState))]
            [DebuggerNonUserCode]
            internal _NotApplicable()
            {
            }
        }

        /// <summary>
        /// Debugger view for the schema case: it shows schemaId as a property instead of the hidden
        /// backing field.
        /// </summary>
        [SpecialName]
        internal class SchemaVerifiedProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal OfflineValidationState.SchemaVerified _obj;
            [DynamicDependency(CaseMemberTypes, typeof(OfflineValidationState))]
            [DebuggerNonUserCode]
            public SchemaVerifiedProxy(OfflineValidationState.SchemaVerified obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string schemaId
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._schemaId;
                }
            }
        }

        /// <summary>
        /// Debugger view for the rule-set case, exposing ruleSetId the same way.
        /// </summary>
        [SpecialName]
        internal class StructuralVerifiedProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal OfflineValidationState.StructuralVerified _obj;
            [DynamicDependency(CaseMemberTypes, typeof(OfflineValidationState))]
            [DebuggerNonUserCode]
            public StructuralVerifiedProxy(OfflineValidationState.StructuralVerified obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string ruleSetId
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._ruleSetId;
                }
            }
        }

        /// <summary>
        /// Debugger view for the empty case; it has no properties to show, because the case carries
        /// no data.
        /// </summary>
        [SpecialName]
        internal class NotApplicableProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal OfflineValidationState._NotApplicable _obj;
            [DynamicDependency(CaseMemberTypes, typeof(OfflineValidationState))]
            [DebuggerNonUserCode]
            public NotApplicableProxy(OfflineValidationState._NotApplicable obj)
            {
                _obj = obj;
            }
        }
    }
}
