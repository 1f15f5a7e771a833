/*
 * Carries ten values describing a staged transaction (six strings, a validation object, two string
 * lists and an optional string) and gives them record semantics: structural equality, hashing and
 * a total ordering. Values come in only through the constructor and are read back through
 * getter-only properties. CompareTo checks the fields in declaration order, compares strings
 * ordinally and returns at the first difference. The Equals methods check the fields in the same
 * order, and GetHashCode combines them in reverse. The overloads that take a comparer pass it down
 * to the validation, list and option fields, while the others use FSharp.Core's generic comparer
 * or equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Runtime;
using Melronor.Codegen;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.Aas
{
    /// <summary>
    /// The CompilationMapping attribute marks this as an F# record type, so F# code sees it as a
    /// record with the ten fields below. Equality, hashing and ordering all work on field values,
    /// not references. Two instances built separately from equal values are therefore equal, hash
    /// alike and compare as 0.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AasStagingTransactionSummary : IEquatable<AasStagingTransactionSummary>, IStructuralEquatable, IComparable<AasStagingTransactionSummary>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// These backing fields are hidden from the debugger's variable view, so the properties
        /// appear there instead. The fields are internal and not readonly, so code in the same
        /// assembly can assign them. Equals, CompareTo and GetHashCode read the fields live, so
        /// changing one after an instance has gone into a hash set or sorted collection leaves it
        /// filed under stale values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string txId;
        /// <summary>
        /// This single identifier is held alongside the shellIds list. The two are compared, hashed
        /// and checked separately, and nothing in this type ties the single value to the list's
        /// contents.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string shellId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string stagingKind;
        /// <summary>
        /// This is compared as a raw ordinal string, so paths that differ only in letter case or
        /// separator character, such as "a/b" and "a\b", are unequal and sort apart.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string stagingPath;
        /// <summary>
        /// Status text is compared ordinally and case-sensitively, so "B" sorts before "a", because
        /// uppercase letters have lower code units. Values that differ only in case are unequal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string status;
        /// <summary>
        /// This is held as text, not as a date type, so CompareTo orders it character by character.
        /// For example, "10" sorts before "9" because '1' is below '9'. Chronological order follows
        /// only when every value is written in the same fixed-width form with the most significant
        /// part first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string createdAtUtc;
        /// <summary>
        /// This field is compared, hashed and tested for equality through its own CompareTo(object,
        /// IComparer), GetHashCode(IEqualityComparer) and Equals overloads. Its ordering and
        /// equality rules therefore come from that type, not from this one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal AasStagingValidation validation;
        /// <summary>
        /// F# lists are immutable and compare lexicographically, element by element. For example,
        /// ["a"] sorts before ["a"; "b"], and ["b"] sorts after ["a"; "z"]. An empty list is a
        /// valid value and sorts before any non-empty list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> shellIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> submodelIds;
        /// <summary>
        /// None and Some are distinct values. Under FSharp.Core generic comparison, None sorts
        /// before any Some, and None is not equal to Some holding an empty string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> aasxSha256Opt;
        /// <summary>
        /// The Field index gives each property's position in the record, from 0 through 9. It
        /// matches the constructor's parameter order and the order in which CompareTo and Equals
        /// test fields. A new field needs the next index and a place in each of those methods and
        /// in GetHashCode.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string TxId
        {
            [DebuggerNonUserCode]
            get
            {
                return this.txId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string ShellId
        {
            [DebuggerNonUserCode]
            get
            {
                return this.shellId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string StagingKind
        {
            [DebuggerNonUserCode]
            get
            {
                return this.stagingKind;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string StagingPath
        {
            [DebuggerNonUserCode]
            get
            {
                return this.stagingPath;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string Status
        {
            [DebuggerNonUserCode]
            get
            {
                return this.status;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string CreatedAtUtc
        {
            [DebuggerNonUserCode]
            get
            {
                return this.createdAtUtc;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public AasStagingValidation Validation
        {
            [DebuggerNonUserCode]
            get
            {
                return this.validation;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpList<string> ShellIds
        {
            [DebuggerNonUserCode]
            get
            {
                return this.shellIds;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpList<string> SubmodelIds
        {
            [DebuggerNonUserCode]
            get
            {
                return this.submodelIds;
            }
        }

        /// <summary>
        /// This returns the option itself, so callers must handle None before reading a value.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpOption<string> AasxSha256Opt
        {
            [DebuggerNonUserCode]
            get
            {
                return this.aasxSha256Opt;
            }
        }

        /// <summary>
        /// The constructor stores the ten arguments as given, with no null checks, and keeps the
        /// list and option references rather than copying them. F# lists are immutable, so sharing
        /// them is harmless. DynamicDependency tells the trimmer to keep every field and property
        /// of this type, which reflection-based printing such as the %+A in ToString depends on.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasStagingTransactionSummary))]
        public AasStagingTransactionSummary(string txId, string shellId, string stagingKind, string stagingPath, string status, string createdAtUtc, AasStagingValidation validation, FSharpList<string> shellIds, FSharpList<string> submodelIds, FSharpOption<string> aasxSha256Opt)
        {
            // Any of these may be null. A null string field later hashes to 0, and CompareOrdinal
            // sorts it before any non-null string.
            this.txId = txId;
            this.shellId = shellId;
            this.stagingKind = stagingKind;
            this.stagingPath = stagingPath;
            this.status = status;
            this.createdAtUtc = createdAtUtc;
            this.validation = validation;
            this.shellIds = shellIds;
            this.submodelIds = submodelIds;
            this.aasxSha256Opt = aasxSha256Opt;
        }

        /// <summary>
        /// This formats the instance with FSharp.Core's %+A structured printer, which lays out each
        /// field name and value. The layout is a display form, not a stable format to parse back.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AasStagingTransactionSummary, string>>(new PrintfFormat<FSharpFunc<AasStagingTransactionSummary, string>, Unit, string, string, AasStagingTransactionSummary>("%+A")).Invoke(this);
        }

        /// <summary>
        /// This orders two summaries by comparing the ten fields in declaration order and returning
        /// the first nonzero result. txId is the primary key and aasxSha256Opt is the last
        /// tiebreak. For example, txIds "A1" and "A2" give a negative result at the first step,
        /// without reading any other field. CompareOrdinal returns a difference rather than exactly
        /// -1 or 1, so callers should test only the sign.
        /// </summary>
        public int CompareTo(AasStagingTransactionSummary obj)
        {
            // The else branch sets the rule that null sorts before any instance and that two nulls
            // compare equal. A normal instance call has a non-null receiver and so never reaches
            // it.
            if (this != null)
            {
                // A null argument makes this instance the greater one, so the method returns 1.
                if (obj != null)
                {
                    int num;
                    int num2;
                    // The generic comparer is fetched here, but the string steps do not use it. It
                    // is first passed on at the validation step.
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // CompareOrdinal compares UTF-16 code units, ignores culture, treats null as
                    // less than any string and treats two nulls as equal, so a null field does not
                    // throw here.
                    num = string.CompareOrdinal(txId, obj.txId);
                    if (num < 0)
                    {
                        num2 = num;
                        return num2;
                    }
                    else
                    {
                        if (num > 0)
                        {
                            num2 = num;
                            return num2;
                        }
                        else
                        {
                            genericComparer = LanguagePrimitives.GenericComparer;
                            int num3 = string.CompareOrdinal(shellId, obj.shellId);
                            if (num3 < 0)
                            {
                                num2 = num3;
                                return num2;
                            }
                            else
                            {
                                if (num3 > 0)
                                {
                                    num2 = num3;
                                    return num2;
                                }
                                else
                                {
                                    genericComparer = LanguagePrimitives.GenericComparer;
                                    // Each tie step follows the same pattern: a negative or
                                    // positive result is returned at once, and zero moves on to
                                    // the next field. For example, with equal txIds and shellIds,
                                    // a stagingKind of "x" against "y" returns a negative result
                                    // here.
                                    int num4 = string.CompareOrdinal(stagingKind, obj.stagingKind);
                                    if (num4 < 0)
                                    {
                                        num2 = num4;
                                        return num2;
                                    }
                                    else
                                    {
                                        if (num4 > 0)
                                        {
                                            num2 = num4;
                                            return num2;
                                        }
                                        else
                                        {
                                            genericComparer = LanguagePrimitives.GenericComparer;
                                            int num5 = string.CompareOrdinal(stagingPath, obj.stagingPath);
                                            if (num5 < 0)
                                            {
                                                num2 = num5;
                                                return num2;
                                            }
                                            else
                                            {
                                                if (num5 > 0)
                                                {
                                                    num2 = num5;
                                                    return num2;
                                                }
                                                else
                                                {
                                                    genericComparer = LanguagePrimitives.GenericComparer;
                                                    // Status is the fifth key, so two summaries that
                                                    // share transaction, shell, kind and path are
                                                    // ordered by status text before creation time.
                                                    int num6 = string.CompareOrdinal(status, obj.status);
                                                    if (num6 < 0)
                                                    {
                                                        num2 = num6;
                                                        return num2;
                                                    }
                                                    else
                                                    {
                                                        if (num6 > 0)
                                                        {
                                                            num2 = num6;
                                                            return num2;
                                                        }
                                                        else
                                                        {
                                                            genericComparer = LanguagePrimitives.GenericComparer;
                                                            // Creation time is the sixth key and is compared as
                                                            // text, following the fixed-width note on the field.
                                                            int num7 = string.CompareOrdinal(createdAtUtc, obj.createdAtUtc);
                                                            if (num7 < 0)
                                                            {
                                                                num2 = num7;
                                                                return num2;
                                                            }
                                                            else
                                                            {
                                                                if (num7 > 0)
                                                                {
                                                                    num2 = num7;
                                                                    return num2;
                                                                }
                                                                else
                                                                {
                                                                    genericComparer = LanguagePrimitives.GenericComparer;
                                                                    AasStagingValidation aasStagingValidation = validation;
                                                                    AasStagingValidation aasStagingValidation2 = obj.validation;
                                                                    // The validation object's own comparer-taking
                                                                    // CompareTo decides this step, using FSharp.Core's
                                                                    // generic comparer.
                                                                    int num8 = aasStagingValidation.CompareTo((object)aasStagingValidation2, genericComparer);
                                                                    if (num8 < 0)
                                                                    {
                                                                        num2 = num8;
                                                                        return num2;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (num8 > 0)
                                                                        {
                                                                            num2 = num8;
                                                                            return num2;
                                                                        }
                                                                        else
                                                                        {
                                                                            genericComparer = LanguagePrimitives.GenericComparer;
                                                                            FSharpList<string> fSharpList = shellIds;
                                                                            FSharpList<string> fSharpList2 = obj.shellIds;
                                                                            // Lists compare element by element, with the first
                                                                            // difference deciding. A list that is a prefix of
                                                                            // the other sorts first.
                                                                            int num9 = fSharpList.CompareTo((object)fSharpList2, genericComparer);
                                                                            if (num9 < 0)
                                                                            {
                                                                                num2 = num9;
                                                                                return num2;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (num9 > 0)
                                                                                {
                                                                                    num2 = num9;
                                                                                    return num2;
                                                                                }
                                                                                else
                                                                                {
                                                                                    genericComparer = LanguagePrimitives.GenericComparer;
                                                                                    fSharpList = submodelIds;
                                                                                    fSharpList2 = obj.submodelIds;
                                                                                    // Submodel ids are compared only when every earlier
                                                                                    // field, including the shellIds list, is equal.
                                                                                    int num10 = fSharpList.CompareTo((object)fSharpList2, genericComparer);
                                                                                    if (num10 < 0)
                                                                                    {
                                                                                        num2 = num10;
                                                                                        return num2;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (num10 > 0)
                                                                                        {
                                                                                            num2 = num10;
                                                                                            return num2;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // The final tiebreak is on the optional hash: None
                                                                                            // sorts before Some, and two Some values compare
                                                                                            // their strings. Its result is returned as is, so
                                                                                            // zero here means the two instances are equal under
                                                                                            // this ordering.
                                                                                            num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, aasxSha256Opt, obj.aasxSha256Opt);
                                                                                            return num2;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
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
        /// This is the non-generic IComparable entry point. The cast throws InvalidCastException
        /// when obj is another type. A null obj casts to null, so the typed overload returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((AasStagingTransactionSummary)obj);
        }

        /// <summary>
        /// This is the IStructuralComparable form. It uses the same field order and ordinal string
        /// rule as the typed CompareTo, but the supplied comp replaces GenericComparer for the
        /// validation, list and option fields. Strings stay ordinal whatever comp does, so a
        /// case-insensitive comparer has no effect on the six string fields.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast comes first, so a non-matching type throws InvalidCastException before any
            // field is read. A null obj stays null for the check below.
            AasStagingTransactionSummary obj2 = (AasStagingTransactionSummary)obj;
            if (this != null)
            {
                // A null obj returns 1, the same as in the typed overload, so both entry points
                // agree on where null sorts.
                if ((AasStagingTransactionSummary)obj != null)
                {
                    int num;
                    int num2;
                    // The field-by-field steps here mirror the typed overload one to one. A change
                    // to the field order has to be made in both methods, or the two give different
                    // sort results.
                    num = string.CompareOrdinal(txId, obj2.txId);
                    if (num < 0)
                    {
                        num2 = num;
                        return num2;
                    }
                    else
                    {
                        if (num > 0)
                        {
                            num2 = num;
                            return num2;
                        }
                        else
                        {
                            int num3 = string.CompareOrdinal(shellId, obj2.shellId);
                            if (num3 < 0)
                            {
                                num2 = num3;
                                return num2;
                            }
                            else
                            {
                                if (num3 > 0)
                                {
                                    num2 = num3;
                                    return num2;
                                }
                                else
                                {
                                    int num4 = string.CompareOrdinal(stagingKind, obj2.stagingKind);
                                    if (num4 < 0)
                                    {
                                        num2 = num4;
                                        return num2;
                                    }
                                    else
                                    {
                                        if (num4 > 0)
                                        {
                                            num2 = num4;
                                            return num2;
                                        }
                                        else
                                        {
                                            int num5 = string.CompareOrdinal(stagingPath, obj2.stagingPath);
                                            if (num5 < 0)
                                            {
                                                num2 = num5;
                                                return num2;
                                            }
                                            else
                                            {
                                                if (num5 > 0)
                                                {
                                                    num2 = num5;
                                                    return num2;
                                                }
                                                else
                                                {
                                                    int num6 = string.CompareOrdinal(status, obj2.status);
                                                    if (num6 < 0)
                                                    {
                                                        num2 = num6;
                                                        return num2;
                                                    }
                                                    else
                                                    {
                                                        if (num6 > 0)
                                                        {
                                                            num2 = num6;
                                                            return num2;
                                                        }
                                                        else
                                                        {
                                                            int num7 = string.CompareOrdinal(createdAtUtc, obj2.createdAtUtc);
                                                            if (num7 < 0)
                                                            {
                                                                num2 = num7;
                                                                return num2;
                                                            }
                                                            else
                                                            {
                                                                if (num7 > 0)
                                                                {
                                                                    num2 = num7;
                                                                    return num2;
                                                                }
                                                                else
                                                                {
                                                                    int num8;
                                                                    AasStagingValidation aasStagingValidation = validation;
                                                                    AasStagingValidation aasStagingValidation2 = obj2.validation;
                                                                    // Here comp, not GenericComparer, is passed to the
                                                                    // validation comparison.
                                                                    num8 = aasStagingValidation.CompareTo((object)aasStagingValidation2, comp);
                                                                    if (num8 < 0)
                                                                    {
                                                                        num2 = num8;
                                                                        return num2;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (num8 > 0)
                                                                        {
                                                                            num2 = num8;
                                                                            return num2;
                                                                        }
                                                                        else
                                                                        {
                                                                            int num9;
                                                                            FSharpList<string> fSharpList = shellIds;
                                                                            FSharpList<string> fSharpList2 = obj2.shellIds;
                                                                            num9 = fSharpList.CompareTo((object)fSharpList2, comp);
                                                                            if (num9 < 0)
                                                                            {
                                                                                num2 = num9;
                                                                                return num2;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (num9 > 0)
                                                                                {
                                                                                    num2 = num9;
                                                                                    return num2;
                                                                                }
                                                                                else
                                                                                {
                                                                                    fSharpList = submodelIds;
                                                                                    fSharpList2 = obj2.submodelIds;
                                                                                    int num10 = fSharpList.CompareTo((object)fSharpList2, comp);
                                                                                    if (num10 < 0)
                                                                                    {
                                                                                        num2 = num10;
                                                                                        return num2;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (num10 > 0)
                                                                                        {
                                                                                            num2 = num10;
                                                                                            return num2;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // The option comparison uses comp as well, so the
                                                                                            // caller's comparer governs all four non-string
                                                                                            // fields.
                                                                                            num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, aasxSha256Opt, obj2.aasxSha256Opt);
                                                                                            return num2;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // This branch gives the same null-before-value ordering as the typed overload.
                if ((AasStagingTransactionSummary)obj != null)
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
        /// This combines the field hashes into one int, starting from aasxSha256Opt and ending with
        /// txId, the reverse of the comparison order. Each step computes num = -1640531527 + (h +
        /// (num &lt;&lt; 6) + (num &gt;&gt; 2)). C# int arithmetic is unchecked by default, so
        /// overflow wraps rather than throws. String fields use string.GetHashCode, which agrees
        /// with the ordinal string.Equals used in Equals.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // The seed is 0, so on the first step num << 6 and num >> 2 are both 0, and num
                // becomes -1640531527 plus the option's hash.
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, aasxSha256Opt) + (num << 6) + (num >> 2));
                // As a worked step, if num were 4 before this line, num << 6 is 256 and num >> 2
                // is 1, giving -1640531527 + h + 257. The right shift is arithmetic, so a negative
                // num keeps its sign bit.
                num = -1640531527 + (submodelIds.GetHashCode(comp) + (num << 6) + (num >> 2));
                num = -1640531527 + (shellIds.GetHashCode(comp) + (num << 6) + (num >> 2));
                num = -1640531527 + (validation.GetHashCode(comp) + (num << 6) + (num >> 2));
                int num2 = -1640531527;
                string text = createdAtUtc;
                int num3;
                // A null string adds 0 instead of throwing, so summaries with null text fields can
                // still be hashed.
                if (text == null)
                {
                    num3 = 0;
                }
                else
                {
                    // On .NET Core and later, string.GetHashCode can differ between processes.
                    // These hashes therefore suit in-memory tables only, not storage or keys
                    // shared across processes.
                    num3 = text.GetHashCode();
                }
                num = num2 + (num3 + (num << 6) + (num >> 2));
                int num4 = -1640531527;
                text = status;
                int num5;
                if (text == null)
                {
                    num5 = 0;
                }
                else
                {
                    num5 = text.GetHashCode();
                }
                num = num4 + (num5 + (num << 6) + (num >> 2));
                int num6 = -1640531527;
                text = stagingPath;
                int num7;
                if (text == null)
                {
                    num7 = 0;
                }
                else
                {
                    num7 = text.GetHashCode();
                }
                num = num6 + (num7 + (num << 6) + (num >> 2));
                int num8 = -1640531527;
                text = stagingKind;
                int num9;
                if (text == null)
                {
                    num9 = 0;
                }
                else
                {
                    num9 = text.GetHashCode();
                }
                num = num8 + (num9 + (num << 6) + (num >> 2));
                int num10 = -1640531527;
                text = shellId;
                int num11;
                if (text == null)
                {
                    num11 = 0;
                }
                else
                {
                    num11 = text.GetHashCode();
                }
                num = num10 + (num11 + (num << 6) + (num >> 2));
                int num12 = -1640531527;
                // txId is mixed in last, so it goes through the fewest later shift rounds.
                text = txId;
                int num13;
                if (text == null)
                {
                    num13 = 0;
                }
                else
                {
                    num13 = text.GetHashCode();
                }
                num = num12 + (num13 + (num << 6) + (num >> 2));
                return num;
            }
            // A null hashes to 0, in line with the rule that two nulls are equal.
            return 0;
        }

        /// <summary>
        /// This uses FSharp.Core's GenericEqualityComparer, so the plain hash agrees with the
        /// Equals(object) override that Dictionary and HashSet call.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// This is the IStructuralEquatable form. It returns true only when all ten fields match,
        /// testing them in the same order as CompareTo and stopping at the first mismatch. Strings
        /// use string.Equals, which is ordinal and case-sensitive and treats two nulls as equal.
        /// comp reaches only the validation, list and option fields.
        /// </summary>
        public bool Equals(AasStagingTransactionSummary obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Each failed test falls through to the return false directly below its block,
                    // so each closing return false belongs to one field.
                    if (string.Equals(txId, obj.txId))
                    {
                        if (string.Equals(shellId, obj.shellId))
                        {
                            if (string.Equals(stagingKind, obj.stagingKind))
                            {
                                if (string.Equals(stagingPath, obj.stagingPath))
                                {
                                    if (string.Equals(status, obj.status))
                                    {
                                        if (string.Equals(createdAtUtc, obj.createdAtUtc))
                                        {
                                            AasStagingValidation aasStagingValidation = validation;
                                            AasStagingValidation aasStagingValidation2 = obj.validation;
                                            // The validation type decides this step, using the
                                            // same comp.
                                            if (aasStagingValidation.Equals(aasStagingValidation2, comp))
                                            {
                                                FSharpList<string> fSharpList = shellIds;
                                                FSharpList<string> fSharpList2 = obj.shellIds;
                                                // Two lists are equal only with the same length and
                                                // pairwise equal elements in order. For example,
                                                // ["a"; "b"] and ["b"; "a"] differ.
                                                if (fSharpList.Equals((object)fSharpList2, comp))
                                                {
                                                    fSharpList = submodelIds;
                                                    fSharpList2 = obj.submodelIds;
                                                    if (fSharpList.Equals((object)fSharpList2, comp))
                                                    {
                                                        // For the last field, None equals only None, and two
                                                        // Some values are equal when their strings are
                                                        // equal.
                                                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, aasxSha256Opt, obj.aasxSha256Opt);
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

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                // A null argument is never equal to an instance.
                return false;
            }

            // This is reached only with a null receiver, where null equals null.
            return (object)obj == null;
        }

        /// <summary>
        /// This is the untyped entry point. The as-cast turns null or a different type into null,
        /// so both return false without throwing, unlike CompareTo(object), which throws on a wrong
        /// type.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            AasStagingTransactionSummary aasStagingTransactionSummary = obj as AasStagingTransactionSummary;
            if (aasStagingTransactionSummary != null)
            {
                return Equals(aasStagingTransactionSummary, comp);
            }

            return false;
        }

        /// <summary>
        /// This is the typed IEquatable form that generic collections use. It keeps the same field
        /// order and ordinal strings. The validation field uses its own Equals, and the lists and
        /// option use FSharp.Core's equivalence-relation equality, which differs from the comparer
        /// form only for floating-point NaN and not for string contents.
        /// </summary>
        public bool Equals(AasStagingTransactionSummary obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(txId, obj.txId))
                    {
                        if (string.Equals(shellId, obj.shellId))
                        {
                            if (string.Equals(stagingKind, obj.stagingKind))
                            {
                                if (string.Equals(stagingPath, obj.stagingPath))
                                {
                                    if (string.Equals(status, obj.status))
                                    {
                                        if (string.Equals(createdAtUtc, obj.createdAtUtc))
                                        {
                                            // This calls validation's own Equals(obj.validation)
                                            // rather than its comparer overload.
                                            if (validation.Equals(obj.validation))
                                            {
                                                // Lists are equal when they have the same length and
                                                // equal strings in the same order.
                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(shellIds, obj.shellIds))
                                                {
                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(submodelIds, obj.submodelIds))
                                                    {
                                                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasxSha256Opt, obj.aasxSha256Opt);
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

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return (object)obj == null;
        }

        /// <summary>
        /// This is the object override used by Dictionary, HashSet and object.Equals, and it pairs
        /// with the sealed GetHashCode above. The as-cast sends null or a different type to false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            AasStagingTransactionSummary aasStagingTransactionSummary = obj as AasStagingTransactionSummary;
            if (aasStagingTransactionSummary != null)
            {
                return Equals(aasStagingTransactionSummary);
            }

            return false;
        }
    }

}
