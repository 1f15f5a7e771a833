/*
 * Defines two immutable record types whose equality, ordering and hashing all look at their field
 * values, not at object identity. StringInternTable keeps two F# maps, one from a literal to an
 * integer id and one from an id back to its literal, and IoBindingPlanV2 holds one of these
 * tables. IoBindingPlanV2 also carries schema strings, a hash string, target system ids, channel
 * bindings, an HMI plan and a map of work symbol prefixes. Comparison of either type checks the
 * fields one at a time in declaration order and returns the first nonzero result. Hashing folds
 * the field hashes through Combine in reverse order.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class StringInternTable : IEquatable<StringInternTable>, IStructuralEquatable, IComparable<StringInternTable>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The constructor does not check that this map and idToLiteral are inverses of each other,
        /// so callers must keep the two maps consistent.
        /// </summary>
        private readonly FSharpMap<string, int> literalToId;
        private readonly FSharpMap<int, string> idToLiteral;

        public StringInternTable(FSharpMap<string, int> literalToId, FSharpMap<int, string> idToLiteral)
        {
            this.literalToId = literalToId;
            this.idToLiteral = idToLiteral;
        }

        public FSharpMap<string, int> LiteralToId => literalToId;

        public FSharpMap<int, string> IdToLiteral => idToLiteral;

        /// <summary>
        /// The "%+A" format prints the record in F# structured layout, including field names and
        /// both maps.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StringInternTable, string>>(
                new PrintfFormat<FSharpFunc<StringInternTable, string>, Unit, string, string, StringInternTable>("%+A")).Invoke(this);

        /// <summary>
        /// Orders tables by literalToId first and uses idToLiteral only to break ties. A null other
        /// makes this instance sort after it.
        /// </summary>
        private int CompareWith(StringInternTable other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            int result = LanguagePrimitives.GenericComparisonWithComparer(comp, literalToId, other.literalToId);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.GenericComparisonWithComparer(comp, idToLiteral, other.idToLiteral);
        }

        public int CompareTo(StringInternTable obj) => CompareWith(obj, LanguagePrimitives.GenericComparer);

        /// <summary>
        /// Passing an object of another type throws InvalidCastException. Passing null casts to a
        /// null table and returns 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((StringInternTable)obj);

        public int CompareTo(object obj, IComparer comp) => CompareWith((StringInternTable)obj, comp);

        /// <summary>
        /// Mixes one field hash into the running value, for example Combine(0, 5) = -1640531527 + 5
        /// = -1640531522, and the next call shifts that result left by 6 and right by 2 before
        /// adding.
        /// </summary>
        private static int Combine(int acc, int hash) => -1640531527 + (hash + ((acc << 6) + (acc >> 2)));

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Hashes idToLiteral before literalToId, the reverse of the comparison order. Both
            // maps feed the hash, so tables that Equals treats as equal get equal hashes.
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, idToLiteral));
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, literalToId));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(StringInternTable obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return LanguagePrimitives.GenericEqualityWithComparer(comp, literalToId, obj.literalToId)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, idToLiteral, obj.idToLiteral);
        }

        /// <summary>
        /// An argument of any other type, or null, gives false here rather than an exception.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is StringInternTable other && Equals(other, comp);

        public bool Equals(StringInternTable obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The ER variant treats NaN as equal to itself. Either map differing makes the tables
            // unequal.
            return LanguagePrimitives.GenericEqualityER(literalToId, obj.literalToId)
                && LanguagePrimitives.GenericEqualityER(idToLiteral, obj.idToLiteral);
        }

        public override bool Equals(object obj) => obj is StringInternTable other && Equals(other);
    }

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class IoBindingPlanV2 : IEquatable<IoBindingPlanV2>, IStructuralEquatable, IComparable<IoBindingPlanV2>, IComparable, IStructuralComparable
    {
        private readonly string schema;
        private readonly string schemaVersion;
        private readonly string ioBindingSha256;
        private readonly FSharpList<string> targetSystemIds;
        /// <summary>
        /// The channel bindings are kept in the order given. List equality and comparison depend on
        /// that order, so a reordered list gives a different plan.
        /// </summary>
        private readonly FSharpList<IoChannelBindingV2> channels;
        private readonly StringInternTable stringTable;
        private readonly HmiInterfacePlan hmiPlan;
        /// <summary>
        /// Keys and values are both strings. Map comparison goes by sorted keys, so insertion order
        /// does not matter here.
        /// </summary>
        private readonly FSharpMap<string, string> workSymbolPrefixes;

        public IoBindingPlanV2(
            string schema,
            string schemaVersion,
            string ioBindingSha256,
            FSharpList<string> targetSystemIds,
            FSharpList<IoChannelBindingV2> channels,
            StringInternTable stringTable,
            HmiInterfacePlan hmiPlan,
            FSharpMap<string, string> workSymbolPrefixes)
        {
            this.schema = schema;
            this.schemaVersion = schemaVersion;
            this.ioBindingSha256 = ioBindingSha256;
            this.targetSystemIds = targetSystemIds;
            this.channels = channels;
            this.stringTable = stringTable;
            this.hmiPlan = hmiPlan;
            this.workSymbolPrefixes = workSymbolPrefixes;
        }

        public string Schema => schema;

        public string SchemaVersion => schemaVersion;

        public string IoBindingSha256 => ioBindingSha256;

        public FSharpList<string> TargetSystemIds => targetSystemIds;

        public FSharpList<IoChannelBindingV2> Channels => channels;

        public StringInternTable StringTable => stringTable;

        public HmiInterfacePlan HmiPlan => hmiPlan;

        public FSharpMap<string, string> WorkSymbolPrefixes => workSymbolPrefixes;

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoBindingPlanV2, string>>(
                new PrintfFormat<FSharpFunc<IoBindingPlanV2, string>, Unit, string, string, IoBindingPlanV2>("%+A")).Invoke(this);

        /// <summary>
        /// Orders plans lexicographically by field in declaration order: schema, version, hash,
        /// targets, channels, string table, HMI plan, then prefixes. The non-string fields of this
        /// instance are dereferenced directly, so they must not be null.
        /// </summary>
        private int CompareWith(IoBindingPlanV2 other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            // Ordinal comparison works on UTF-16 code units, ignores culture, and puts a null
            // string before any non-null one.
            int result = string.CompareOrdinal(schema, other.schema);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(schemaVersion, other.schemaVersion);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(ioBindingSha256, other.ioBindingSha256);
            if (result != 0)
            {
                return result;
            }
            result = targetSystemIds.CompareTo((object)other.targetSystemIds, comp);
            if (result != 0)
            {
                return result;
            }
            result = channels.CompareTo((object)other.channels, comp);
            if (result != 0)
            {
                return result;
            }
            // Delegates to StringInternTable's own ordering with the same comparer, so maps are
            // compared recursively.
            result = stringTable.CompareTo((object)other.stringTable, comp);
            if (result != 0)
            {
                return result;
            }
            result = hmiPlan.CompareTo((object)other.hmiPlan, comp);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.GenericComparisonWithComparer(comp, workSymbolPrefixes, other.workSymbolPrefixes);
        }

        public int CompareTo(IoBindingPlanV2 obj) => CompareWith(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((IoBindingPlanV2)obj);

        public int CompareTo(object obj, IComparer comp) => CompareWith((IoBindingPlanV2)obj, comp);

        private static int Combine(int acc, int hash) => -1640531527 + (hash + ((acc << 6) + (acc >> 2)));

        /// <summary>
        /// Maps null to 0 so that two plans holding a null string hash the same way, which matches
        /// string.Equals(null, null) returning true.
        /// </summary>
        private static int StringHash(string value) => value == null ? 0 : value.GetHashCode();

        /// <summary>
        /// Folds field hashes from workSymbolPrefixes back to schema. Since Combine is not
        /// symmetric, changing this order changes every hash value without changing equality.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, workSymbolPrefixes));
            hash = Combine(hash, hmiPlan.GetHashCode(comp));
            hash = Combine(hash, stringTable.GetHashCode(comp));
            hash = Combine(hash, channels.GetHashCode(comp));
            hash = Combine(hash, targetSystemIds.GetHashCode(comp));
            hash = Combine(hash, StringHash(ioBindingSha256));
            hash = Combine(hash, StringHash(schemaVersion));
            hash = Combine(hash, StringHash(schema));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(IoBindingPlanV2 obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // The string fields always compare ordinally through string.Equals whatever comp is.
            // The comparer only reaches the nested collections, the table and the HMI plan.
            return string.Equals(schema, obj.schema)
                && string.Equals(schemaVersion, obj.schemaVersion)
                && string.Equals(ioBindingSha256, obj.ioBindingSha256)
                && targetSystemIds.Equals((object)obj.targetSystemIds, comp)
                && channels.Equals((object)obj.channels, comp)
                && stringTable.Equals(obj.stringTable, comp)
                && hmiPlan.Equals(obj.hmiPlan, comp)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, workSymbolPrefixes, obj.workSymbolPrefixes);
        }

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is IoBindingPlanV2 other && Equals(other, comp);

        public bool Equals(IoBindingPlanV2 obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Checks the cheap string fields first and stops at the first mismatch, before walking
            // the lists and maps.
            return string.Equals(schema, obj.schema)
                && string.Equals(schemaVersion, obj.schemaVersion)
                && string.Equals(ioBindingSha256, obj.ioBindingSha256)
                && LanguagePrimitives.GenericEqualityER(targetSystemIds, obj.targetSystemIds)
                && LanguagePrimitives.GenericEqualityER(channels, obj.channels)
                && stringTable.Equals(obj.stringTable)
                && hmiPlan.Equals(obj.hmiPlan)
                && LanguagePrimitives.GenericEqualityER(workSymbolPrefixes, obj.workSymbolPrefixes);
        }

        /// <summary>
        /// Returns false for null or for a non-plan object, so mixed collections can call it
        /// safely.
        /// </summary>
        public override bool Equals(object obj) => obj is IoBindingPlanV2 other && Equals(other);
    }
}
