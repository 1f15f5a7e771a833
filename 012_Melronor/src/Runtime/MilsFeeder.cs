/*
 * Defines three record types for a feed: a command that pairs a scan code with an interface name,
 * an automatic entry that names an interface over a scan range whose upper bound is optional, and
 * a plan that holds lists of interface entries, commands and automatic entries. Each record
 * orders, compares and hashes itself field by field, so it can be sorted, compared by value and
 * used as a key. Every hash starts at zero and folds in the field hashes through MilsFeedHash.Mix.
 * Plans compare and hash through FSharpList, which calls into each element's own CompareTo, Equals
 * and GetHashCode.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// Shared hash combiner, so that all three records fold their fields the same way.
    /// </summary>
    internal static class MilsFeedHash
    {
        /// <summary>
        /// Shifts the running hash left by 6 and right by 2, adds both shifts and the new value,
        /// then adds a fixed constant; for example Mix(0, 5) gives -1640531527 + 5 = -1640531522.
        /// </summary>
        internal static int Mix(int hash, int value)
        {
            // The right shift is arithmetic, so a negative running hash keeps its sign bit.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }
    }

    /// A scripted, raw command.
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class MilsFeedCommand : IEquatable<MilsFeedCommand>, IStructuralEquatable, IComparable<MilsFeedCommand>, IComparable, IStructuralComparable
    {
        internal int ScanCode;
        internal string ApiNameText;

        public MilsFeedCommand(int scan, string apiName)
        {
            ScanCode = scan;
            ApiNameText = apiName;
        }

        public int Scan => ScanCode;

        public string ApiName => ApiNameText;

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsFeedCommand, string>>(
                new PrintfFormat<FSharpFunc<MilsFeedCommand, string>, Unit, string, string, MilsFeedCommand>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by scan code first and uses the interface name only to break ties; for example
        /// (2, "Z") sorts before (3, "A").
        /// </summary>
        public int CompareTo(MilsFeedCommand obj)
        {
            // Any instance sorts after null, so null comes first in an ascending sort.
            if (obj == null)
            {
                return 1;
            }
            int result = ScanCode.CompareTo(obj.ScanCode);
            if (result != 0)
            {
                return result;
            }
            // Ordinal comparison goes by character codes, not culture rules; a null name sorts
            // before any non-null name.
            return string.CompareOrdinal(ApiNameText, obj.ApiNameText);
        }

        public int CompareTo(object obj)
        {
            // A null argument casts to null and returns 1; an object of another type throws
            // InvalidCastException.
            return CompareTo((MilsFeedCommand)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comparer is ignored, because both fields are an int and a string with fixed
            // ordering.
            return CompareTo((MilsFeedCommand)obj);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // A null name adds 0, so it hashes without throwing; the name is mixed in before the
            // scan code.
            hash = MilsFeedHash.Mix(hash, ApiNameText == null ? 0 : ApiNameText.GetHashCode());
            hash = MilsFeedHash.Mix(hash, ScanCode);
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(MilsFeedCommand obj, IEqualityComparer comp)
        {
            // The comparer is ignored, so structural equality here is the same as plain Equals.
            return Equals(obj);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            MilsFeedCommand other = obj as MilsFeedCommand;
            return other != null && Equals(other, comp);
        }

        public bool Equals(MilsFeedCommand obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The static string.Equals treats two null names as equal, which matches the hash
            // giving 0 for a null name.
            return ScanCode == obj.ScanCode && string.Equals(ApiNameText, obj.ApiNameText);
        }

        public override bool Equals(object obj)
        {
            MilsFeedCommand other = obj as MilsFeedCommand;
            return other != null && Equals(other);
        }
    }

    /// An automatic entry for an interface name over a range of scans.
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class MilsFeedAuto : IEquatable<MilsFeedAuto>, IStructuralEquatable, IComparable<MilsFeedAuto>, IComparable, IStructuralComparable
    {
        internal string ApiNameText;
        internal int FromScanCode;
        /// <summary>
        /// FSharpOption represents None as null, so this field is null when no upper scan is given.
        /// </summary>
        internal FSharpOption<int> ToScanCode;

        public MilsFeedAuto(string apiName, int fromScan, FSharpOption<int> toScan)
        {
            ApiNameText = apiName;
            FromScanCode = fromScan;
            ToScanCode = toScan;
        }

        public string ApiName => ApiNameText;

        public int FromScan => FromScanCode;

        public FSharpOption<int> ToScan => ToScanCode;

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsFeedAuto, string>>(
                new PrintfFormat<FSharpFunc<MilsFeedAuto, string>, Unit, string, string, MilsFeedAuto>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Shared by both CompareTo overloads, so that only the option field depends on the
        /// comparer that is passed in.
        /// </summary>
        private int CompareWith(MilsFeedAuto obj, IComparer comp)
        {
            if (obj == null)
            {
                return 1;
            }
            // Field order for sorting is name, then from-scan, then to-scan; for example ("A", 5,
            // None) and ("A", 5, Some 7) tie on the first two fields and are decided by the
            // to-scan.
            int result = string.CompareOrdinal(ApiNameText, obj.ApiNameText);
            if (result != 0)
            {
                return result;
            }
            result = FromScanCode.CompareTo(obj.FromScanCode);
            if (result != 0)
            {
                return result;
            }
            // F# generic comparison puts None before any Some, so in the example above the entry
            // with None sorts first.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ToScanCode, obj.ToScanCode);
        }

        public int CompareTo(MilsFeedAuto obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((MilsFeedAuto)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((MilsFeedAuto)obj, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Fields are mixed in the reverse of their comparison order; this does no harm,
            // because equal records still produce equal hashes.
            hash = MilsFeedHash.Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ToScanCode));
            hash = MilsFeedHash.Mix(hash, FromScanCode);
            hash = MilsFeedHash.Mix(hash, ApiNameText == null ? 0 : ApiNameText.GetHashCode());
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(MilsFeedAuto obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Uses the comparer that is passed in for the option, so this form of equality follows
            // the caller's structural rules.
            return string.Equals(ApiNameText, obj.ApiNameText)
                && FromScanCode == obj.FromScanCode
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ToScanCode, obj.ToScanCode);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            MilsFeedAuto other = obj as MilsFeedAuto;
            return other != null && Equals(other, comp);
        }

        public bool Equals(MilsFeedAuto obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Uses F# equivalence-relation equality for the option, so two Nones are equal and
            // Some values are compared by their contents.
            return string.Equals(ApiNameText, obj.ApiNameText)
                && FromScanCode == obj.FromScanCode
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ToScanCode, obj.ToScanCode);
        }

        public override bool Equals(object obj)
        {
            MilsFeedAuto other = obj as MilsFeedAuto;
            return other != null && Equals(other);
        }
    }

    /// The full feed plan.
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class MilsFeedPlan : IEquatable<MilsFeedPlan>, IStructuralEquatable, IComparable<MilsFeedPlan>, IComparable, IStructuralComparable
    {
        internal FSharpList<MilsFeedApi> ApiEntries;
        internal FSharpList<MilsFeedCommand> CommandList;
        internal FSharpList<MilsFeedAuto> AutoList;

        /// <summary>
        /// The three lists are used directly by the comparison, hash and equality members, so each
        /// one is expected to be non-null.
        /// </summary>
        public MilsFeedPlan(FSharpList<MilsFeedApi> apis, FSharpList<MilsFeedCommand> commands, FSharpList<MilsFeedAuto> auto)
        {
            ApiEntries = apis;
            CommandList = commands;
            AutoList = auto;
        }

        public FSharpList<MilsFeedApi> Apis => ApiEntries;

        public FSharpList<MilsFeedCommand> Commands => CommandList;

        public FSharpList<MilsFeedAuto> Auto => AutoList;

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsFeedPlan, string>>(
                new PrintfFormat<FSharpFunc<MilsFeedPlan, string>, Unit, string, string, MilsFeedPlan>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares lexicographically: interface entries first, then commands, then automatic
        /// entries; a later list matters only when all earlier ones are equal.
        /// </summary>
        private int CompareWith(MilsFeedPlan obj, IComparer comp)
        {
            if (obj == null)
            {
                return 1;
            }
            // The cast to object selects the structural CompareTo that takes a comparer, which
            // compares the lists element by element; a list that is a prefix of the other sorts
            // first.
            int result = ApiEntries.CompareTo((object)obj.ApiEntries, comp);
            if (result != 0)
            {
                return result;
            }
            result = CommandList.CompareTo((object)obj.CommandList, comp);
            if (result != 0)
            {
                return result;
            }
            return AutoList.CompareTo((object)obj.AutoList, comp);
        }

        public int CompareTo(MilsFeedPlan obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((MilsFeedPlan)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((MilsFeedPlan)obj, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // The lists are mixed in reverse declaration order, and each list's hash is built from
            // the hashes of its elements.
            hash = MilsFeedHash.Mix(hash, AutoList.GetHashCode(comp));
            hash = MilsFeedHash.Mix(hash, CommandList.GetHashCode(comp));
            hash = MilsFeedHash.Mix(hash, ApiEntries.GetHashCode(comp));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(MilsFeedPlan obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // The comparer is passed down to each element's Equals, and the comparison stops at
            // the first list that differs.
            return ApiEntries.Equals((object)obj.ApiEntries, comp)
                && CommandList.Equals((object)obj.CommandList, comp)
                && AutoList.Equals((object)obj.AutoList, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            MilsFeedPlan other = obj as MilsFeedPlan;
            return other != null && Equals(other, comp);
        }

        public bool Equals(MilsFeedPlan obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Applies F# generic equality to each list, which reaches each element's own Equals.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ApiEntries, obj.ApiEntries)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(CommandList, obj.CommandList)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(AutoList, obj.AutoList);
        }

        public override bool Equals(object obj)
        {
            MilsFeedPlan other = obj as MilsFeedPlan;
            return other != null && Equals(other);
        }
    }
}
