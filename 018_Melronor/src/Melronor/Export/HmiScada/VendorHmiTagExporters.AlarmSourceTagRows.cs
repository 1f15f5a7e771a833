/*
 * Provides the equality, hashing and comparison members for two record types, plus small function
 * objects that stand in for lambdas in the exporter's list pipelines. VendorDescriptor is equal to
 * another descriptor and hashes the same exactly when its tagName, categoryName and variantName
 * strings match. AlarmSource holds one symbol's address, data type, group, two message strings,
 * two recovery-guide strings and an optional alarm entry. Its ordering, equality and hashing are
 * passed on to shared helpers in VendorHmiTagExporters. The address selector and the row builder
 * each capture one read-only name-to-address map, and the curried adapters hand over string
 * arguments one at a time.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada;

public static partial class VendorHmiTagExporters
{
    public sealed partial class VendorDescriptor : IEquatable<VendorDescriptor>, IStructuralEquatable
    {
        /// <summary>
        /// Hashes the three string fields in the order variantName, categoryName, tagName. For each
        /// field, the running value is shifted left by 6 and right by 2, the field's hash is added,
        /// and then a fixed constant is added. A null field adds 0. Arithmetic wraps on overflow.
        /// The fields and their hashes are the same ones Equals compares, so equal descriptors
        /// always get equal hashes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var num = 0;
                // On the first round num is still 0, so both shifts give 0 and num becomes the
                // constant plus variantName's hash. If variantName is null, num is just the
                // constant.
                var num2 = -1640531527;
                var str = variantName;
                int num3;
                if (str == null)
                {
                    num3 = 0;
                } else
                {
                    num3 = str.GetHashCode();
                }
                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                var num4 = -1640531527;
                str = categoryName;
                int num5;
                if (str == null)
                {
                    num5 = 0;
                } else
                {
                    num5 = str.GetHashCode();
                }
                // Feeding the previous num into the shifts makes the result depend on field order.
                // Swapping the categoryName and tagName values generally gives a different hash.
                num = num4 + (num5 + ((num << 6) + (num >> 2)));
                var num6 = -1640531527;
                str = tagName;
                int num7;
                if (str == null)
                {
                    num7 = 0;
                } else
                {
                    num7 = str.GetHashCode();
                }
                num = num6 + (num7 + ((num << 6) + (num >> 2)));
                return num;
            }
            // This path is reached only on a null receiver, which gives the same hash as a
            // descriptor with no contribution at all.
            return 0;
        }
        /// <summary>
        /// The parameterless override goes through the generic comparer overload, so both entry
        /// points return the same number for the same descriptor.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Compares tagName first, then categoryName, then variantName, and stops at the first
        /// mismatch. string.Equals is ordinal and case-sensitive, and two null fields count as
        /// equal.
        /// </summary>
        public bool Equals(VendorDescriptor obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(tagName, obj.tagName))
                    {
                        if (string.Equals(categoryName, obj.categoryName))
                        {
                            return string.Equals(variantName, obj.variantName);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            // This branch covers a null receiver: it reports equal only when the other side is
            // also null.
            return !(obj != null);
        }
        /// <summary>
        /// Any argument that is not a VendorDescriptor, including null, returns false without
        /// consulting the comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var x = this;
            if (obj is VendorDescriptor y)
            {
                return x.Equals(y, comp);
            }
            return false;
        }
        /// <summary>
        /// Same field order and string rules as the comparer overload, so both overloads agree on
        /// every pair.
        /// </summary>
        public bool Equals(VendorDescriptor obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(tagName, obj.tagName))
                    {
                        if (string.Equals(categoryName, obj.categoryName))
                        {
                            return string.Equals(variantName, obj.variantName);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }
        /// <summary>
        /// Type-tests the argument first, so a null or a foreign type gives false instead of
        /// throwing.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is VendorDescriptor x)
            {
                return Equals(x);
            }
            return false;
        }
    }

    /// <summary>
    /// Function object that projects a descriptor to its tagName, for use wherever a key selector
    /// is expected. A null descriptor throws NullReferenceException on Invoke.
    /// </summary>
    [Serializable]
    internal sealed class DescriptorTagNameSelector : FSharpFunc<VendorDescriptor, string>
    {
        [DebuggerNonUserCode]
        internal DescriptorTagNameSelector() { }
        public override string Invoke(VendorDescriptor v) { return v.tagName; }

        /// <summary>
        /// One shared instance is enough because the selector holds no state.
        /// </summary>
        internal static readonly DescriptorTagNameSelector Instance = new DescriptorTagNameSelector();
    }

    /// <summary>
    /// Predicate that keeps a symbol only when IsHmiTag is true and IsPhysicalOutput is false. For
    /// example, an HMI tag that is a physical output is rejected, and a non-HMI symbol is rejected
    /// without its output flag being read.
    /// </summary>
    [Serializable]
    internal sealed class HmiTagFilter : FSharpFunc<Melronor.Codegen.VendorGlobalSym, bool>
    {
        [DebuggerNonUserCode]
        internal HmiTagFilter() { }
        public override bool Invoke(Melronor.Codegen.VendorGlobalSym g)
        {
            if (g.IsHmiTag)
            {
                return !g.IsPhysicalOutput;
            }
            return false;
        }

        /// <summary>
        /// Stateless, so a single shared instance is reused by every caller.
        /// </summary>
        internal static readonly HmiTagFilter Instance = new HmiTagFilter();
    }

    /// <summary>
    /// Immutable record. Fields are set once in the constructor and exposed only through getters.
    /// Ordering, equality and hashing are passed on to VendorHmiTagExporters helpers, so changes to
    /// how records compare belong there.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AlarmSource : IEquatable<AlarmSource>, IStructuralEquatable, IComparable<AlarmSource>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string symbol;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string address;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string dataType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string group;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string messageKo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string messageEn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string recoveryGuideKo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string recoveryGuideEn;
        /// <summary>
        /// Option value that is absent when no alarm entry is attached to the symbol.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<AlarmEntry> entryOpt;

        /// <summary>
        /// The CompilationMapping indices 0 through 8 fix each property's position in the record.
        /// They match the constructor parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Symbol
        {
            [DebuggerNonUserCode]
            get { return symbol; }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Address
        {
            [DebuggerNonUserCode]
            get { return address; }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string DataType
        {
            [DebuggerNonUserCode]
            get { return dataType; }
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string Group
        {
            [DebuggerNonUserCode]
            get { return group; }
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string MessageKo
        {
            [DebuggerNonUserCode]
            get { return messageKo; }
        }
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string MessageEn
        {
            [DebuggerNonUserCode]
            get { return messageEn; }
        }
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string RecoveryGuideKo
        {
            [DebuggerNonUserCode]
            get { return recoveryGuideKo; }
        }
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string RecoveryGuideEn
        {
            [DebuggerNonUserCode]
            get { return recoveryGuideEn; }
        }
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpOption<AlarmEntry> EntryOpt
        {
            [DebuggerNonUserCode]
            get { return entryOpt; }
        }

        /// <summary>
        /// Tells the trimmer to keep every field and property of AlarmSource, so members read only
        /// through reflection are not removed.
        /// </summary>
        [DynamicDependency(
            DynamicallyAccessedMemberTypes.PublicFields
            | DynamicallyAccessedMemberTypes.NonPublicFields
            | DynamicallyAccessedMemberTypes.PublicProperties
            | DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(AlarmSource))]
        public AlarmSource(string symbol, string address, string dataType, string group, string messageKo, string messageEn, string recoveryGuideKo, string recoveryGuideEn, FSharpOption<AlarmEntry> entryOpt)
        {
            // Arguments are stored as given, with no validation. Null strings and a null option
            // are accepted.
            this.symbol = symbol;
            this.address = address;
            this.dataType = dataType;
            this.group = group;
            this.messageKo = messageKo;
            this.messageEn = messageEn;
            this.recoveryGuideKo = recoveryGuideKo;
            this.recoveryGuideEn = recoveryGuideEn;
            this.entryOpt = entryOpt;
        }

        /// <summary>
        /// Formats the record with the "%+A" structured format, which lists each field by name.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AlarmSource, string>>(
                new PrintfFormat<FSharpFunc<AlarmSource, string>, Unit, string, string, AlarmSource>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A non-null receiver always lets the shared comparison helper decide. The remaining
        /// branches only matter for a null receiver: it sorts before a non-null argument and equals
        /// a null one.
        /// </summary>
        public int CompareTo(AlarmSource obj)
        {
            if (this != null)
            {
                return VendorHmiTagExporters.CompareAlarmSources(this, obj, null);
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }
        public int CompareTo(object obj)
        {
            // A direct cast, so an argument of another type throws InvalidCastException. A null
            // argument becomes a null AlarmSource.
            return CompareTo((AlarmSource)obj);
        }
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast happens before the null checks, so a wrong type throws even when the
            // receiver would take the null branch.
            var other = (AlarmSource)obj;
            if (this != null)
            {
                // Both the untyped obj and the cast value are passed, together with the caller's
                // comparer.
                return VendorHmiTagExporters.CompareAlarmSourcesWith(comp, this, obj, other, null);
            }
            if (other != null)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// The caller's comparer is passed through to the shared hash helper, which keeps this
        /// consistent with the comparer-based Equals.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return VendorHmiTagExporters.HashAlarmSource(comp, this, null);
            }
            return 0;
        }
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// A null argument returns false here before the helper is called, so the helper only ever
        /// sees two non-null records.
        /// </summary>
        public bool Equals(AlarmSource obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return VendorHmiTagExporters.EqualAlarmSourcesWith(this, obj, comp, null);
                }
                return false;
            }
            return !(obj != null);
        }
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is AlarmSource other)
            {
                return Equals(other, comp);
            }
            return false;
        }
        /// <summary>
        /// Unlike the comparer overload, the argument is passed on without a null check, so
        /// handling a null obj is left to the shared helper.
        /// </summary>
        public bool Equals(AlarmSource obj)
        {
            if (this != null)
            {
                return VendorHmiTagExporters.EqualAlarmSources(this, obj, null);
            }
            return !(obj != null);
        }
        /// <summary>
        /// Non-AlarmSource arguments and null return false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is AlarmSource other)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Predicate over alarm entries, carrying the workId to look for. It matches only entries whose
    /// workId equals it and whose kind is exactly "FaultOnTimeOver". Both comparisons are ordinal
    /// and case-sensitive, so several entries can match the same workId.
    /// </summary>
    [Serializable]
    internal sealed class AlarmKeyMatcher : FSharpFunc<AlarmEntry, bool>
    {
        public string workId;
        [DebuggerNonUserCode]
        internal AlarmKeyMatcher(string workId) { this.workId = workId; }
        public override bool Invoke(AlarmEntry e)
        {
            // The workId test comes first, so kind is read only for entries of the captured
            // workId.
            if (string.Equals(e.workId, workId))
            {
                return string.Equals(e.kind, "FaultOnTimeOver");
            }
            return false;
        }
    }

    /// <summary>
    /// Last link of the curry chain: it applies the final string and returns the wrapped function's
    /// result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringAdapter : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> innerFunction;
        [DebuggerNonUserCode]
        internal StringToStringAdapter(FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
        public override string Invoke(string arg) { return innerFunction.Invoke(arg); }
    }

    /// <summary>
    /// Takes one string, applies the wrapped two-argument function, and wraps the remaining
    /// one-argument function in StringToStringAdapter.
    /// </summary>
    [Serializable]
    internal sealed class StringCurry2Adapter : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;
        [DebuggerNonUserCode]
        internal StringCurry2Adapter(FSharpFunc<string, FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
        /// <summary>
        /// The result equals calling innerFunction directly. Only the wrapper type differs, and
        /// each call allocates a new wrapper.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> next = innerFunction.Invoke(arg);
            return new StringToStringAdapter(next);
        }
    }

    [Serializable]
    internal sealed class StringCurry3Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction;
        [DebuggerNonUserCode]
        internal StringCurry3Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction) { this.innerFunction = innerFunction; }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> next = innerFunction.Invoke(arg);
            return new StringCurry2Adapter(next);
        }
    }

    [Serializable]
    internal sealed class StringCurry4Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunction;
        [DebuggerNonUserCode]
        internal StringCurry4Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunction) { this.innerFunction = innerFunction; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = innerFunction.Invoke(arg);
            return new StringCurry3Adapter(next);
        }
    }

    [Serializable]
    internal sealed class StringCurry5Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunction;
        [DebuggerNonUserCode]
        internal StringCurry5Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunction) { this.innerFunction = innerFunction; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = innerFunction.Invoke(arg);
            return new StringCurry4Adapter(next);
        }
    }

    [Serializable]
    internal sealed class StringCurry6Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> innerFunction;
        [DebuggerNonUserCode]
        internal StringCurry6Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> innerFunction) { this.innerFunction = innerFunction; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = innerFunction.Invoke(arg);
            return new StringCurry5Adapter(next);
        }
    }

    /// <summary>
    /// Entry point for a seven-string curried function. Each Invoke takes one argument and returns
    /// the adapter one level shorter, 7 to 6 to 5 and so on down to StringToStringAdapter. Applying
    /// seven strings in turn yields the same string as the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class StringCurry7Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> innerFunction;
        [DebuggerNonUserCode]
        internal StringCurry7Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> innerFunction) { this.innerFunction = innerFunction; }
        /// <summary>
        /// The argument reaches the inner function immediately, so any side effect of partial
        /// application happens at this step, not when the last string arrives.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next = innerFunction.Invoke(arg);
            return new StringCurry6Adapter(next);
        }
    }

    /// <summary>
    /// Maps a symbol to its address through LookupAddress, using the name-to-address map captured
    /// at construction. The map is read, never replaced.
    /// </summary>
    [Serializable]
    internal sealed class AddressLookupSelector : FSharpFunc<Melronor.Codegen.VendorGlobalSym, string>
    {
        public FSharpMap<string, string> addrByName;
        [DebuggerNonUserCode]
        internal AddressLookupSelector(FSharpMap<string, string> addrByName) { this.addrByName = addrByName; }
        public override string Invoke(Melronor.Codegen.VendorGlobalSym g)
        {
            return VendorHmiTagExporters.LookupAddress(addrByName, g);
        }
    }

    /// <summary>
    /// Builds one export row per symbol with the fixed strings "ls-xpbuilder" and
    /// "ls_xpbuilder_tags.csv", the symbol itself and its address. The address comes from the same
    /// LookupAddress call the selector uses, so both give the same result for the same map.
    /// </summary>
    [Serializable]
    internal sealed class HmiTagRowBuilder : FSharpFunc<Melronor.Codegen.VendorGlobalSym, HmiTagRow>
    {
        public FSharpMap<string, string> addrByName;
        [DebuggerNonUserCode]
        internal HmiTagRowBuilder(FSharpMap<string, string> addrByName) { this.addrByName = addrByName; }
        public override HmiTagRow Invoke(Melronor.Codegen.VendorGlobalSym g)
        {
            return VendorHmiTagExporters.row("ls-xpbuilder", "ls_xpbuilder_tags.csv", g, VendorHmiTagExporters.LookupAddress(addrByName, g));
        }
    }

    /// <summary>
    /// Last link of the second curry chain. It applies the final string and returns the inner
    /// result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringWrapper : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> innerFunction;
        [DebuggerNonUserCode]
        internal StringToStringWrapper(FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
        public override string Invoke(string arg) { return innerFunction.Invoke(arg); }
    }

    /// <summary>
    /// Applies one string and wraps the remaining one-argument function in StringToStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class PairStringCurryAdapter : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;
        [DebuggerNonUserCode]
        internal PairStringCurryAdapter(FSharpFunc<string, FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> next = innerFunction.Invoke(arg);
            return new StringToStringWrapper(next);
        }
    }

    /// <summary>
    /// Entry point for a three-string curried function. Invoke peels off one argument and returns
    /// PairStringCurryAdapter, which then leads to StringToStringWrapper. Three applications give
    /// the wrapped function's result.
    /// </summary>
    [Serializable]
    internal sealed class TripleStringCurryAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction;
        [DebuggerNonUserCode]
        internal TripleStringCurryAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction) { this.innerFunction = innerFunction; }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> next = innerFunction.Invoke(arg);
            return new PairStringCurryAdapter(next);
        }
    }
}
