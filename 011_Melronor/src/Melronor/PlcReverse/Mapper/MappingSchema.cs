/*
 * Defines three immutable record-style types for a mapping schema: MappingSet, which holds a name,
 * a list of device keywords and a list of ApiMapping entries, and SymmetryRule and
 * ExplicitMappingRule, which each hold three strings. Each type takes all its values in the
 * constructor and exposes them through read-only properties, so an instance never changes after it
 * is built. All three give value semantics: equality, hashing and ordering compare fields in
 * declaration order, and two instances with equal fields are interchangeable as keys or in sorted
 * collections. The string fields are always compared ordinally, while MappingSet hands its two
 * lists to F# structural comparison and equality.
 */
namespace Melronor.PlcReverse.Mapper
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using static Microsoft.FSharp.Core.LanguagePrimitives;
    using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

    /// <summary>
    /// A named group of device keywords and API mappings with structural equality and ordering. It
    /// is ordered by Name first, then DeviceKeywords, then Apis.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MappingSet : IEquatable<MappingSet>, IStructuralEquatable, IComparable<MappingSet>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are set once in the constructor and only read afterwards; the
        /// properties below return them directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string mappingName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> deviceKeywordList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<ApiMapping> apiMappingList;

        [CompilationMapping(SourceConstructFlags.Field, 0), DebuggerNonUserCode]
        public string Name { get { return this.mappingName; } }

        [CompilationMapping(SourceConstructFlags.Field, 1), DebuggerNonUserCode]
        public FSharpList<string> DeviceKeywords { get { return this.deviceKeywordList; } }

        [CompilationMapping(SourceConstructFlags.Field, 2), DebuggerNonUserCode]
        public FSharpList<ApiMapping> Apis { get { return this.apiMappingList; } }

        /// <summary>
        /// Stores the three arguments as given, without checks. Callers should pass non-null lists,
        /// because GetHashCode and the comparison methods call members on the list fields.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MappingSet))]
        public MappingSet(string name, FSharpList<string> deviceKeywords, FSharpList<ApiMapping> apis)
        {
            this.mappingName = name;
            this.deviceKeywordList = deviceKeywords;
            this.apiMappingList = apis;
        }

        public sealed override string ToString()
        {
            // Formats the record with the F# "%+A" pattern, which prints each field by name and
            // recurses into the lists.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MappingSet, string>, Unit, string, string, MappingSet>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders lexicographically: the name decides unless it ties, then the keyword list, then
        /// the API list. The first non-zero result is returned as is, so callers should test only
        /// its sign.
        /// </summary>
        public int CompareTo(MappingSet obj)
        {
            if (this == null)
                return (obj != null) ? -1 : 0;

            if ((object)obj != null)
            {
                int num;
                IComparer genericComparer = GenericComparer;
                // The ordinal compare works on UTF-16 code units, so "B" sorts before "a"; a null
                // name sorts before any non-null name, and two nulls compare equal. For example,
                // "Alpha" against "Beta" is negative and returns here without looking at either
                // list.
                num = string.CompareOrdinal(this.mappingName, obj.mappingName);
                if (num < 0)
                    return num;
                if (num > 0)
                    return num;
                genericComparer = GenericComparer;
                int num2;
                FSharpList<string> x = this.deviceKeywordList;
                FSharpList<string> y = obj.deviceKeywordList;
                // When both records share the same list instance the result is 0 without walking
                // it; otherwise the F# list compares element by element, and a shorter list that
                // is a prefix of a longer one sorts first.
                num2 = (x != y) ? x.CompareTo((object)y, genericComparer) : 0;
                if (num2 < 0)
                    return num2;
                if (num2 > 0)
                    return num2;
                genericComparer = GenericComparer;
                FSharpList<ApiMapping> x2 = this.apiMappingList;
                FSharpList<ApiMapping> y2 = obj.apiMappingList;
                return (x2 != y2) ? x2.CompareTo((object)y2, genericComparer) : 0;
            }
            // A non-null record sorts after a null argument.
            return 1;
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is some other type; a null obj passes
            // the cast and gets 1 from the typed overload.
            return this.CompareTo((MappingSet)obj);
        }

        /// <summary>
        /// Same field order as the typed CompareTo, but the two lists are compared with the
        /// supplied comparer instead of the default one. The name is still compared ordinally,
        /// whatever comp does.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast comes first, so an argument of the wrong type throws before any field is
            // read.
            MappingSet x = (MappingSet)obj;
            if (this != null)
            {
                if (!((object)((MappingSet)obj) != null))
                {
                    return 1;
                }
                int num;
                num = string.CompareOrdinal(this.mappingName, x.mappingName);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                int num2;
                FSharpList<string> first = this.deviceKeywordList;
                FSharpList<string> x2 = x.deviceKeywordList;
                num2 = ((first == x2) ? 0 : first.CompareTo((object)x2, comp));
                if (num2 < 0)
                {
                    return num2;
                }

                if (num2 > 0)
                {
                    return num2;
                }

                FSharpList<ApiMapping> first2 = this.apiMappingList;
                FSharpList<ApiMapping> x3 = x.apiMappingList;
                return (first2 == x3) ? 0 : first2.CompareTo((object)x3, comp);
            }

            if (!((object)((MappingSet)obj) != null))
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Combines the field hashes in reverse declaration order, APIs, then keywords, then name,
        /// so the name is mixed in last. Each step adds a fixed constant to the field hash plus a
        /// shifted copy of the running value, so the result depends on field order as well as field
        /// values.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // num starts at 0, so here the shift term (0 << 6) + (0 >> 2) is 0, and num
                // becomes the constant plus the API list hash alone. Later steps fold in the
                // previous num, and any overflow wraps silently because the arithmetic is
                // unchecked.
                num = -1640531527 + (this.apiMappingList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.deviceKeywordList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // The name uses string.GetHashCode, not comp, matching the ordinal string.Equals
                // used for equality; a null name contributes 0.
                return -1640531527 + ((((this.mappingName == null) ? 0 : this.mappingName.GetHashCode()) + ((num << 6) + (num >> 2))));
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Uses the F# generic equality comparer, so the lists hash their elements structurally
            // and equal records get equal hash codes.
            return this.GetHashCode(GenericEqualityComparer);
        }

        /// <summary>
        /// Checks fields in declaration order and stops at the first mismatch, so the API list is
        /// not walked when the names already differ.
        /// </summary>
        public bool Equals(MappingSet obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (!((object)((MappingSet)obj) != null))
                {
                    return false;
                }

                // string.Equals is ordinal and case-sensitive, and two null names count as equal.
                if (!string.Equals(this.mappingName, obj.mappingName))
                {
                    return false;
                }

                FSharpList<string> a = this.deviceKeywordList;
                FSharpList<string> z = obj.deviceKeywordList;
                // Two lists that are the same instance are equal at once; otherwise the list's
                // structural Equals compares elements with comp.
                if (a != z && !((IStructuralEquatable)a).Equals((object)z, comp))
                {
                    return false;
                }

                FSharpList<ApiMapping> a2 = this.apiMappingList;
                FSharpList<ApiMapping> z2 = obj.apiMappingList;
                return a2 == z2 || ((IStructuralEquatable)a2).Equals((object)z2, comp);
            }

            return (object)((MappingSet)obj) == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Any object that is not a MappingSet, null included, is unequal here, rather than
            // causing a cast exception as in CompareTo.
            MappingSet mappingSet = obj as MappingSet;
            if (mappingSet != null)
            {
                MappingSet y = mappingSet;
                return this.Equals(y, comp);
            }

            return false;
        }

        /// <summary>
        /// The plain IEquatable path. The lists go through GenericEqualityERIntrinsic, the F#
        /// equivalence-relation form of equality, under which a value is always equal to itself, so
        /// Equals stays consistent with GetHashCode for use as a dictionary key.
        /// </summary>
        public bool Equals(MappingSet obj)
        {
            if (this != null)
            {
                if ((object)((MappingSet)obj) != null)
                {
                    if (!string.Equals(this.mappingName, obj.mappingName))
                    {
                        return false;
                    }
                    if (!GenericEqualityERIntrinsic((FSharpList<string>)this.deviceKeywordList, (FSharpList<string>)obj.deviceKeywordList))
                    {
                        return false;
                    }

                    return GenericEqualityERIntrinsic((FSharpList<ApiMapping>)this.apiMappingList, (FSharpList<ApiMapping>)obj.apiMappingList);
                }

                return false;
            }

            return (object)((MappingSet)obj) == null;
        }

        /// <summary>
        /// Used by object.Equals callers and by non-generic collections; a different runtime type
        /// returns false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            MappingSet mappingSet = obj as MappingSet;
            if (mappingSet != null)
            {
                MappingSet y = mappingSet;
                return Equals(y);
            }

            return false;
        }
    }

    /// <summary>
    /// A rule of three strings: an output pattern, an input pattern and a description. Equality,
    /// hashing and ordering all treat the strings ordinally, in that field order.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SymmetryRule : IEquatable<SymmetryRule>, IStructuralEquatable, IComparable<SymmetryRule>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string outputPatternText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string inputPatternText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string descriptionText;

        [CompilationMapping(SourceConstructFlags.Field, 0), DebuggerNonUserCode]
        public string OutputPattern { get { return this.outputPatternText; } }

        [CompilationMapping(SourceConstructFlags.Field, 1), DebuggerNonUserCode]
        public string InputPattern { get { return this.inputPatternText; } }

        [CompilationMapping(SourceConstructFlags.Field, 2), DebuggerNonUserCode]
        public string Description { get { return this.descriptionText; } }

        /// <summary>
        /// Stores the strings as given; any of them may be null, and every comparison and hash
        /// method below accepts a null field.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SymmetryRule))]
        public SymmetryRule(string outputPattern, string inputPattern, string description)
        {
            this.outputPatternText = outputPattern;
            this.inputPatternText = inputPattern;
            this.descriptionText = description;
        }

        public sealed override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SymmetryRule, string>, Unit, string, string, SymmetryRule>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by OutputPattern, then InputPattern, then Description, each with CompareOrdinal.
        /// For example, rules with outputs "X1" and "X2" order by the fourth character alone, and
        /// their inputs are never read. Only the sign of the result is meaningful.
        /// </summary>
        public int CompareTo(SymmetryRule obj)
        {
            if (this == null)
                return (obj != null) ? -1 : 0;

            if ((object)obj != null)
            {
                int num;
                IComparer genericComparer = GenericComparer;
                // A null pattern sorts before any non-null one.
                num = string.CompareOrdinal(this.outputPatternText, obj.outputPatternText);
                if (num < 0)
                    return num;
                if (num > 0)
                    return num;
                genericComparer = GenericComparer;
                int num2 = string.CompareOrdinal(this.inputPatternText, obj.inputPatternText);
                if (num2 < 0)
                    return num2;
                if (num2 > 0)
                    return num2;
                genericComparer = GenericComparer;
                return string.CompareOrdinal(this.descriptionText, obj.descriptionText);
            }
            // A non-null rule sorts after null.
            return 1;
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((SymmetryRule)obj);
        }

        /// <summary>
        /// The supplied comparer is not consulted, because every field is a string compared
        /// ordinally; the result matches the typed CompareTo for the same pair.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SymmetryRule x = (SymmetryRule)obj;
            if (this != null)
            {
                if (!((object)((SymmetryRule)obj) != null))
                {
                    return 1;
                }
                int num;
                num = string.CompareOrdinal(this.outputPatternText, x.outputPatternText);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                int num2 = string.CompareOrdinal(this.inputPatternText, x.inputPatternText);
                if (num2 < 0)
                {
                    return num2;
                }

                if (num2 > 0)
                {
                    return num2;
                }

                return string.CompareOrdinal(this.descriptionText, x.descriptionText);
            }

            if (!((object)((SymmetryRule)obj) != null))
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Mixes description, then input, then output in that order, each null field contributing
        /// 0. Because the output pattern is folded in last, two rules whose strings are swapped
        /// between fields still hash differently.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (((this.descriptionText == null) ? 0 : this.descriptionText.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((this.inputPatternText == null) ? 0 : this.inputPatternText.GetHashCode()) + ((num << 6) + (num >> 2)));
                return -1640531527 + ((((this.outputPatternText == null) ? 0 : this.outputPatternText.GetHashCode()) + ((num << 6) + (num >> 2))));
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(GenericEqualityComparer);
        }

        /// <summary>
        /// The comparer is ignored for the same reason as in CompareTo: all three fields go through
        /// ordinal string.Equals.
        /// </summary>
        public bool Equals(SymmetryRule obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (!((object)((SymmetryRule)obj) != null))
                {
                    return false;
                }

                if (!string.Equals(this.outputPatternText, obj.outputPatternText))
                {
                    return false;
                }

                if (!string.Equals(this.inputPatternText, obj.inputPatternText))
                {
                    return false;
                }

                return string.Equals(this.descriptionText, obj.descriptionText);
            }

            return (object)((SymmetryRule)obj) == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SymmetryRule symmetryRule = obj as SymmetryRule;
            if (symmetryRule != null)
            {
                SymmetryRule y = symmetryRule;
                return this.Equals(y, comp);
            }

            return false;
        }

        /// <summary>
        /// Returns true only when all three strings match ordinally, with null equal to null; a
        /// null argument gives false.
        /// </summary>
        public bool Equals(SymmetryRule obj)
        {
            if (this != null)
            {
                if ((object)((SymmetryRule)obj) != null)
                {
                    if (!string.Equals(this.outputPatternText, obj.outputPatternText))
                    {
                        return false;
                    }
                    if (!string.Equals(this.inputPatternText, obj.inputPatternText))
                    {
                        return false;
                    }

                    return string.Equals(this.descriptionText, obj.descriptionText);
                }

                return false;
            }

            return (object)((SymmetryRule)obj) == null;
        }

        public sealed override bool Equals(object obj)
        {
            SymmetryRule symmetryRule = obj as SymmetryRule;
            if (symmetryRule != null)
            {
                SymmetryRule y = symmetryRule;
                return Equals(y);
            }

            return false;
        }
    }

    /// <summary>
    /// An explicit mapping from an output keyword to an input keyword with a description. It has
    /// the same shape and the same ordinal value semantics as SymmetryRule.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ExplicitMappingRule : IEquatable<ExplicitMappingRule>, IStructuralEquatable, IComparable<ExplicitMappingRule>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string outputKeywordText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string inputKeywordText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string ruleDescriptionText;

        [CompilationMapping(SourceConstructFlags.Field, 0), DebuggerNonUserCode]
        public string OutputKeyword { get { return this.outputKeywordText; } }

        [CompilationMapping(SourceConstructFlags.Field, 1), DebuggerNonUserCode]
        public string InputKeyword { get { return this.inputKeywordText; } }

        [CompilationMapping(SourceConstructFlags.Field, 2), DebuggerNonUserCode]
        public string Description { get { return this.ruleDescriptionText; } }

        /// <summary>
        /// Stores the three strings unchanged; nulls are allowed and handled by every member below.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExplicitMappingRule))]
        public ExplicitMappingRule(string outputKeyword, string inputKeyword, string description)
        {
            this.outputKeywordText = outputKeyword;
            this.inputKeywordText = inputKeyword;
            this.ruleDescriptionText = description;
        }

        public sealed override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ExplicitMappingRule, string>, Unit, string, string, ExplicitMappingRule>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordering is lexicographic over OutputKeyword, InputKeyword and Description. So two rules
        /// with the same output keyword are ordered by their input keyword, and the description
        /// only breaks a full tie.
        /// </summary>
        public int CompareTo(ExplicitMappingRule obj)
        {
            if (this == null)
                return (obj != null) ? -1 : 0;

            if ((object)obj != null)
            {
                int num;
                IComparer genericComparer = GenericComparer;
                num = string.CompareOrdinal(this.outputKeywordText, obj.outputKeywordText);
                if (num < 0)
                    return num;
                if (num > 0)
                    return num;
                genericComparer = GenericComparer;
                int num2 = string.CompareOrdinal(this.inputKeywordText, obj.inputKeywordText);
                if (num2 < 0)
                    return num2;
                if (num2 > 0)
                    return num2;
                genericComparer = GenericComparer;
                return string.CompareOrdinal(this.ruleDescriptionText, obj.ruleDescriptionText);
            }
            return 1;
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((ExplicitMappingRule)obj);
        }

        /// <summary>
        /// The cast throws for any other argument type, and a null argument gives 1. The comparer
        /// is unused because all fields are ordinal strings.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ExplicitMappingRule x = (ExplicitMappingRule)obj;
            if (this != null)
            {
                if (!((object)((ExplicitMappingRule)obj) != null))
                {
                    return 1;
                }
                int num;
                num = string.CompareOrdinal(this.outputKeywordText, x.outputKeywordText);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                int num2 = string.CompareOrdinal(this.inputKeywordText, x.inputKeywordText);
                if (num2 < 0)
                {
                    return num2;
                }

                if (num2 > 0)
                {
                    return num2;
                }

                return string.CompareOrdinal(this.ruleDescriptionText, x.ruleDescriptionText);
            }

            if (!((object)((ExplicitMappingRule)obj) != null))
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Same mixing scheme as the other two types, in reverse field order. Equal strings give
        /// equal hashes within one process, but string hash codes can differ between runs, so these
        /// values should not be persisted.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (((this.ruleDescriptionText == null) ? 0 : this.ruleDescriptionText.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((this.inputKeywordText == null) ? 0 : this.inputKeywordText.GetHashCode()) + ((num << 6) + (num >> 2)));
                return -1640531527 + ((((this.outputKeywordText == null) ? 0 : this.outputKeywordText.GetHashCode()) + ((num << 6) + (num >> 2))));
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the fields in declaration order and returns false at the first ordinal
        /// mismatch; comp plays no part.
        /// </summary>
        public bool Equals(ExplicitMappingRule obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (!((object)((ExplicitMappingRule)obj) != null))
                {
                    return false;
                }

                if (!string.Equals(this.outputKeywordText, obj.outputKeywordText))
                {
                    return false;
                }

                if (!string.Equals(this.inputKeywordText, obj.inputKeywordText))
                {
                    return false;
                }

                return string.Equals(this.ruleDescriptionText, obj.ruleDescriptionText);
            }

            return (object)((ExplicitMappingRule)obj) == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            ExplicitMappingRule explicitMappingRule = obj as ExplicitMappingRule;
            if (explicitMappingRule != null)
            {
                ExplicitMappingRule y = explicitMappingRule;
                return this.Equals(y, comp);
            }

            return false;
        }

        /// <summary>
        /// Rules whose keywords match but whose descriptions differ are not equal, because the
        /// description is part of both equality and ordering.
        /// </summary>
        public bool Equals(ExplicitMappingRule obj)
        {
            if (this != null)
            {
                if ((object)((ExplicitMappingRule)obj) != null)
                {
                    if (!string.Equals(this.outputKeywordText, obj.outputKeywordText))
                    {
                        return false;
                    }
                    if (!string.Equals(this.inputKeywordText, obj.inputKeywordText))
                    {
                        return false;
                    }

                    return string.Equals(this.ruleDescriptionText, obj.ruleDescriptionText);
                }

                return false;
            }

            return (object)((ExplicitMappingRule)obj) == null;
        }

        public sealed override bool Equals(object obj)
        {
            // Falls back to false for null or for any type other than ExplicitMappingRule, keeping
            // Equals symmetric with the typed overload.
            ExplicitMappingRule explicitMappingRule = obj as ExplicitMappingRule;
            if (explicitMappingRule != null)
            {
                ExplicitMappingRule y = explicitMappingRule;
                return Equals(y);
            }

            return false;
        }
    }
}
