/*
 * Defines the gap entry record and the helpers that compare, hash, filter and sort gap entries and
 * classified bits. A GapEntry holds five strings: bit, vendor, kind, usage and suggestion. Its
 * equality, hash and default ordering all work on those five fields through the static helpers, so
 * two entries with the same text act as the same key in sets, dictionaries and sorts. The nested
 * singleton function objects take the bit text from a classified bit, split entries on whether the
 * kind is "Unused", and order entries by kind rank or string-count pairs by count. The two tag
 * checks pick out tags where exactly one of symbol and address is blank.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Quality;

[RequireQualifiedAccess]
public static class GapReport
{
    internal static readonly JsonSerializerOptions jsonOpts;

    /// <summary>
    /// Same instance as jsonOpts after the static constructor runs. Changing a property on it also
    /// changes jsonOpts, but assigning a new instance here leaves jsonOpts unchanged.
    /// </summary>
    internal static JsonSerializerOptions JsonOptionsDraft { get; set; }

    /// <summary>
    /// Builds the options once, on first use of the class, before any serialization can read
    /// jsonOpts.
    /// </summary>
    static GapReport() {
        var options = new JsonSerializerOptions();
        JsonOptionsDraft         = options;
        JsonOptionsDraft.WriteIndented = true;
        JsonOptionsDraft.Encoder       = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        jsonOpts    = JsonOptionsDraft;
    }

    /// <summary>
    /// Orders two entries ordinally by bit, then vendor, kind, usage and suggestion, and returns
    /// the first nonzero result. Example: bit "A1" sorts before "a1", because 'A' (65) is below 'a'
    /// (97) and ordinal comparison ignores culture.
    /// </summary>
    internal static int CompareGapEntries(GapReport.GapEntry @this, GapReport.GapEntry obj, Microsoft.FSharp.Core.Unit unitVar) {
        int bitOrder = string.CompareOrdinal(@this.bitText, obj.bitText);
        if (bitOrder < 0) return bitOrder;
        if (bitOrder > 0) return bitOrder;
        int vendorOrder = string.CompareOrdinal(@this.vendorText, obj.vendorText);
        if (vendorOrder < 0) return vendorOrder;
        if (vendorOrder > 0) return vendorOrder;
        int kindOrder = string.CompareOrdinal(@this.kindText, obj.kindText);
        if (kindOrder < 0) return kindOrder;
        if (kindOrder > 0) return kindOrder;
        int usageOrder = string.CompareOrdinal(@this.usageText, obj.usageText);
        if (usageOrder < 0) return usageOrder;
        if (usageOrder > 0) return usageOrder;
        return string.CompareOrdinal(@this.suggestionText, obj.suggestionText);
    }

    /// <summary>
    /// Same field order and ordinal comparison as CompareGapEntries. The IComparer overload of
    /// CompareTo calls it and never passes its comparer on.
    /// </summary>
    internal static int CompareGapEntriesDirect(GapReport.GapEntry @this, GapReport.GapEntry objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        int bitOrder = string.CompareOrdinal(@this.bitText, objTemp.bitText);
        if (bitOrder < 0) return bitOrder;
        if (bitOrder > 0) return bitOrder;
        int vendorOrder = string.CompareOrdinal(@this.vendorText, objTemp.vendorText);
        if (vendorOrder < 0) return vendorOrder;
        if (vendorOrder > 0) return vendorOrder;
        int kindOrder = string.CompareOrdinal(@this.kindText, objTemp.kindText);
        if (kindOrder < 0) return kindOrder;
        if (kindOrder > 0) return kindOrder;
        int usageOrder = string.CompareOrdinal(@this.usageText, objTemp.usageText);
        if (usageOrder < 0) return usageOrder;
        if (usageOrder > 0) return usageOrder;
        return string.CompareOrdinal(@this.suggestionText, objTemp.suggestionText);
    }

    /// <summary>
    /// Folds the five field hashes in reverse field order: suggestion, usage, kind, vendor, then
    /// bit. A null field counts as 0. Each step adds the field hash to the running hash shifted
    /// left by 6 and right by 2, then adds a fixed constant. Because string.GetHashCode is
    /// randomized per process on .NET Core, results are not stable across runs and must not be
    /// stored.
    /// </summary>
    internal static int HashGapEntry(GapReport.GapEntry @this, Microsoft.FSharp.Core.Unit unitVar) {
        int hash = 0;
        string suggestion = @this.suggestionText;
        int suggestionHash;
        if (suggestion != null)
            suggestionHash = suggestion.GetHashCode();
        else
            suggestionHash = 0;
        hash = -1640531527 + (suggestionHash + ((hash << 6) + (hash >> 2)));
        string usage = @this.usageText;
        int usageHash;
        if (usage != null)
            usageHash = usage.GetHashCode();
        else
            usageHash = 0;
        hash = -1640531527 + (usageHash + ((hash << 6) + (hash >> 2)));
        string kind = @this.kindText;
        int kindHash;
        if (kind != null)
            kindHash = kind.GetHashCode();
        else
            kindHash = 0;
        hash = -1640531527 + (kindHash + ((hash << 6) + (hash >> 2)));
        string vendor = @this.vendorText;
        int vendorHash;
        if (vendor != null)
            vendorHash = vendor.GetHashCode();
        else
            vendorHash = 0;
        hash = -1640531527 + (vendorHash + ((hash << 6) + (hash >> 2)));
        string bit = @this.bitText;
        int bitHash;
        if (bit != null)
            bitHash = bit.GetHashCode();
        else
            bitHash = 0;
        hash = -1640531527 + (bitHash + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// True only when the symbol is blank or whitespace and the address is not, e.g. symbol "  "
    /// with address "I0.0". Both fields must be non-null, since Trim is called on each.
    /// </summary>
    internal static bool IsMissingFirstPart(NormalizedTag tag) {
        if (string.Equals(tag.originalSymbol.Trim(), ""))
            return !string.Equals(tag.address.Trim(), "");
        else
            return false;
    }

    /// <summary>
    /// Mirror of IsMissingFirstPart: true only when the address is blank and the symbol is not.
    /// When both are blank or both are filled, neither check fires.
    /// </summary>
    internal static bool IsMissingSecondPart(NormalizedTag tag) {
        if (string.Equals(tag.address.Trim(), ""))
            return !string.Equals(tag.originalSymbol.Trim(), "");
        else
            return false;
    }

    /// <summary>
    /// Immutable record; the five fields are set only by the constructor. Equals, GetHashCode and
    /// CompareTo all read the same five fields, so entries equal under Equals also compare as 0.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class GapEntry : IEquatable<GapReport.GapEntry>, IStructuralEquatable, IComparable<GapReport.GapEntry>, IComparable, IStructuralComparable {
        internal string bitText;

        internal string vendorText;

        internal string kindText;

        internal string usageText;

        internal string suggestionText;

        public string Bit {
            get {
                return this.bitText;
            }
        }

        public string Vendor {
            get {
                return this.vendorText;
            }
        }

        public string Kind {
            get {
                return this.kindText;
            }
        }

        public string Usage {
            get {
                return this.usageText;
            }
        }

        public string Suggestion {
            get {
                return this.suggestionText;
            }
        }

        public GapEntry(string bit, string vendor, string kind, string usage, string suggestion) {
            this.bitText = bit;
            this.vendorText = vendor;
            this.kindText = kind;
            this.usageText = usage;
            this.suggestionText = suggestion;
        }

        /// <summary>
        /// Prints the record in F# %+A structured form, field names included. Meant for debugging
        /// output, not for parsing.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GapReport.GapEntry, string>>(new PrintfFormat<FSharpFunc<GapReport.GapEntry, string>, Unit, string, string, GapReport.GapEntry>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument sorts after nothing: a non-null entry compared with null returns 1.
        /// </summary>
        public int CompareTo(GapReport.GapEntry obj) {
            if (this != null) {
                if (obj != null)
                    return GapReport.CompareGapEntries(this, obj, null);
                else
                    return 1;
            }
            else {
                if (obj != null)
                    return -1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Any non-null argument that is not a GapEntry fails the cast with InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) {
            return this.CompareTo((GapReport.GapEntry)obj);
        }

        /// <summary>
        /// The comparer argument is not used; ordering is always the fixed ordinal five-field
        /// order.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            GapReport.GapEntry other = (GapReport.GapEntry)obj;
            if (this != null) {
                if ((GapReport.GapEntry)obj != null)
                    return GapReport.CompareGapEntriesDirect(this, other, null);
                else
                    return 1;
            }
            else {
                if ((GapReport.GapEntry)obj != null)
                    return -1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// The comparer argument is ignored, so every hash comes from HashGapEntry.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null)
                return GapReport.HashGapEntry(this, null);
            else
                return 0;
        }

        public sealed override int GetHashCode() {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Field-by-field ordinal string equality in the order bit, vendor, kind, usage,
        /// suggestion. It stops at the first mismatch and ignores the comparer.
        /// </summary>
        public bool Equals(GapReport.GapEntry obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(this.bitText, obj.bitText)) {
                        if (string.Equals(this.vendorText, obj.vendorText)) {
                            if (string.Equals(this.kindText, obj.kindText)) {
                                if (string.Equals(this.usageText, obj.usageText))
                                    return string.Equals(this.suggestionText, obj.suggestionText);
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return obj is null;
        }

        /// <summary>
        /// Returns false for null or any non-GapEntry object, before the typed Equals is reached.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            GapReport.GapEntry xx = this;
            GapReport.GapEntry y = obj as GapReport.GapEntry;
            if (y != null)
                return xx.Equals(y, comp);
            else
                return false;
        }

        public bool Equals(GapReport.GapEntry obj) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(this.bitText, obj.bitText)) {
                        if (string.Equals(this.vendorText, obj.vendorText)) {
                            if (string.Equals(this.kindText, obj.kindText)) {
                                if (string.Equals(this.usageText, obj.usageText))
                                    return string.Equals(this.suggestionText, obj.suggestionText);
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return obj is null;
        }

        /// <summary>
        /// A null or differently typed argument gives false, which keeps Equals consistent with the
        /// typed overload.
        /// </summary>
        public sealed override bool Equals(object obj) {
            GapReport.GapEntry y = obj as GapReport.GapEntry;
            if (y != null)
                return this.Equals(y);
            else
                return false;
        }
    }

    /// <summary>
    /// Function object that maps a classified bit to its bit text; one shared instance serves every
    /// caller.
    /// </summary>
    [Serializable]
    internal sealed class ClassifiedBitSelector : FSharpFunc<Melronor.PlcReverse.Classifier.ClassifiedBit, string> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal ClassifiedBitSelector() {
        }

        public override string Invoke(Melronor.PlcReverse.Classifier.ClassifiedBit c) {
            return c.bitText;
        }

        internal static readonly GapReport.ClassifiedBitSelector Instance = new GapReport.ClassifiedBitSelector();
    }

    /// <summary>
    /// Orders entries by kind rank: any other kind 0, "Unnamed" 1, "NoAddress" 2, "Unused" 3. Ties
    /// fall back to bit text compared case-insensitively, and vendor, usage and suggestion are
    /// ignored. Example: ("Q2", "Unnamed") against ("A1", "Unused") gives 1 &lt; 3, so the Unnamed
    /// entry comes first despite its later bit.
    /// </summary>
    [Serializable]
    internal sealed class GapEntryKindComparer : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<GapReport.GapEntry, GapReport.GapEntry, int> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal GapEntryKindComparer() {
        }

        public override int Invoke(GapReport.GapEntry a, GapReport.GapEntry b) {
            string tempA = a.kindText;
            int tempResultA;
            if (string.Equals(tempA, "Unused"))
                tempResultA = 3;
            else if ((string.Equals(tempA, "NoAddress")))
                tempResultA = 2;
            else if ((string.Equals(tempA, "Unnamed")))
                tempResultA = 1;
            else
                tempResultA = 0;
            int tempKA = tempResultA;
            string tempB = b.kindText;
            int tempResultB;
            if (string.Equals(tempB, "Unused"))
                tempResultB = 3;
            else if ((string.Equals(tempB, "NoAddress")))
                tempResultB = 2;
            else if ((string.Equals(tempB, "Unnamed")))
                tempResultB = 1;
            else
                tempResultB = 0;
            int tempKB = tempResultB;
            // Yields -1, 0 or 1 without subtraction, so rank differences never overflow. Kind
            // names must match exactly, including case; a kind of "unused" ranks 0.
            int tempCompare = (tempKA > tempKB ? 1 : 0) - (tempKA < tempKB ? 1 : 0);
            if (tempCompare != 0)
                return tempCompare;
            else
                return string.Compare(a.bitText, b.bitText, StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly GapReport.GapEntryKindComparer Instance = new GapReport.GapEntryKindComparer();
    }

    /// <summary>
    /// Keeps every entry whose kind is not exactly "Unused", including null kinds. It is the exact
    /// complement of UnusedGapPredicate.
    /// </summary>
    [Serializable]
    internal sealed class UsedGapPredicate : FSharpFunc<GapReport.GapEntry, bool> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UsedGapPredicate() {
        }

        public override bool Invoke(GapReport.GapEntry e) {
            return !string.Equals(e.kindText, "Unused");
        }

        internal static readonly GapReport.UsedGapPredicate Instance = new GapReport.UsedGapPredicate();
    }

    /// <summary>
    /// Matches only the exact, case-sensitive kind "Unused".
    /// </summary>
    [Serializable]
    internal sealed class UnusedGapPredicate : FSharpFunc<GapReport.GapEntry, bool> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UnusedGapPredicate() {
        }

        public override bool Invoke(GapReport.GapEntry e) {
            return string.Equals(e.kindText, "Unused");
        }

        internal static readonly GapReport.UnusedGapPredicate Instance = new GapReport.UnusedGapPredicate();
    }

    /// <summary>
    /// Sorts pairs by Value, largest first, and leaves keys out of the comparison. Example:
    /// a=("X",7), b=("Y",3) gives 0 - 1 = -1, so a comes first. Equal counts return 0, so their
    /// order depends on the sort used.
    /// </summary>
    [Serializable]
    internal sealed class CountDescendingComparer : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<KeyValuePair<string, int>, KeyValuePair<string, int>, int> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal CountDescendingComparer() {
        }

        public override int Invoke(KeyValuePair<string, int> a, KeyValuePair<string, int> b) {
            return (b.Value > a.Value ? 1 : 0) - (b.Value < a.Value ? 1 : 0);
        }

        internal static readonly GapReport.CountDescendingComparer Instance = new GapReport.CountDescendingComparer();
    }

    /// <summary>
    /// Holds an int-to-string function and forwards each call to it unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PartiallyAppliedIntToString : FSharpFunc<int, string> {
        public FSharpFunc<int, string> InnerFunction;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal PartiallyAppliedIntToString(FSharpFunc<int, string> innerFunction) {
            this.InnerFunction = innerFunction;
        }

        public override string Invoke(int value) {
            return this.InnerFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Curried two-step string function: the string is applied first, and the returned int function
    /// is wrapped in PartiallyAppliedIntToString.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringIntFunction : FSharpFunc<string, FSharpFunc<int, string>> {
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFunction;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal CurriedStringIntFunction(FSharpFunc<string, FSharpFunc<int, string>> outerFunction) {
            this.OuterFunction = outerFunction;
        }

        public override FSharpFunc<int, string> Invoke(string text) {
            FSharpFunc<int, string> q = this.OuterFunction.Invoke(text);
            return new GapReport.PartiallyAppliedIntToString(q);
        }
    }
}
