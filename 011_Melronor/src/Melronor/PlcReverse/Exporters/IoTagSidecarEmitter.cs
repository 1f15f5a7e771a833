/*
 * Models I/O tags as immutable string records, sorts address strings into "BOOL", "WORD" or ""
 * under several address syntaxes, and turns a list of tag pairs into a deduplicated JSON string.
 * IoTag and IoTagPair test equality, hash and order field by field with ordinal string rules, and
 * hand their trailing fields to the module-level compare and hash helpers, which must be kept in
 * step with the field lists. toJson passes its pairs through dedupePairs, which sorts them with
 * PairOrdinalComparer and keeps one pair per call path and address, then flattens each pair into a
 * row and serializes the document with jsonOpts. escapeSeg, unescapeSeg and splitCallPath share
 * one scheme: a backslash quotes the next character, and an unquoted dot separates call-path
 * segments. The only mutable state is ActiveJsonOptions, which reads and writes a static held by
 * JsonOptionsHolder2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.Json;
using Melronor.PlcReverse;
using Melronor.PlcReverse.Exporters;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Exporters;

[CompilationMapping(SourceConstructFlags.Module)]
[RequireQualifiedAccess]
public static class IoTagSidecarEmitter
{
    /// <summary>
    /// Immutable tag of seven strings, set only by the constructor. Equality and hashing cover all
    /// seven fields. Ordering is ordinal, by Symbol, then Address, then the other five in
    /// declaration order. Any new field has to be added to Equals, both CompareTo paths and
    /// HashIoTagFields, or equal tags could hash or sort differently.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class IoTag : IEquatable<IoTag>, IStructuralEquatable, IComparable<IoTag>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are internal so that the module helpers (compare, hash, dedupe) can
        /// read them without going through the properties. Nothing outside the constructor assigns
        /// them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagSymbol;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagAddress;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagComment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagDataType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagDirection;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagDeviceAlias;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagApiName;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Symbol
        {
            [DebuggerNonUserCode]
            get
            {
                return tagSymbol;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Address
        {
            [DebuggerNonUserCode]
            get
            {
                return tagAddress;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Comment
        {
            [DebuggerNonUserCode]
            get
            {
                return tagComment;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string DataType
        {
            [DebuggerNonUserCode]
            get
            {
                return tagDataType;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string Direction
        {
            [DebuggerNonUserCode]
            get
            {
                return tagDirection;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string DeviceAlias
        {
            [DebuggerNonUserCode]
            get
            {
                return tagDeviceAlias;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string ApiName
        {
            [DebuggerNonUserCode]
            get
            {
                return tagApiName;
            }
        }

        /// <summary>
        /// Stores each argument as given, with no null or format checks, so any field may be null.
        /// Comparison puts null before every string, equality counts two nulls as equal, and
        /// hashing counts a null as 0.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IoTag))]
        public IoTag(string symbol, string address, string comment, string dataType, string direction, string deviceAlias, string apiName)
        {
            tagSymbol = symbol;
            tagAddress = address;
            tagComment = comment;
            tagDataType = dataType;
            tagDirection = direction;
            tagDeviceAlias = deviceAlias;
            tagApiName = apiName;
        }

        /// <summary>
        /// "%+A" is FSharp.Core structured formatting. It prints the record with its field names,
        /// which is useful for logs and debugging but is not a stable serialization format.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<IoTag, string>, Unit, string, string, IoTag>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares two tags ordinally; the first field that differs decides the result. Only the
        /// sign of the result matters, because the raw CompareOrdinal value is passed through. For
        /// example, Symbol "X1" against "X10" is negative, since a string that is a prefix of
        /// another sorts first.
        /// </summary>
        public int CompareTo(IoTag obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    // Symbol is compared first, so a sorted tag list groups by symbol. A tie on
                    // Symbol falls through to Address, and a tie there goes to CompareIoTagExtras
                    // for the remaining five fields.
                    int bySymbol = string.CompareOrdinal(tagSymbol, obj.tagSymbol);
                    if (bySymbol < 0)
                    {
                        return bySymbol;
                    }
                    if (bySymbol > 0)
                    {
                        return bySymbol;
                    }
                    int byAddress = string.CompareOrdinal(tagAddress, obj.tagAddress);
                    if (byAddress < 0)
                    {
                        return byAddress;
                    }
                    if (byAddress > 0)
                    {
                        return byAddress;
                    }
                    return IoTagSidecarEmitter.CompareIoTagExtras(this, obj, null);
                }
                // A non-null tag sorts after a null one, which keeps null entries at the front of
                // an ascending sort.
                return 1;
            }
            if ((object)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument that is not an IoTag. A null
        /// argument casts to null and returns 1 through the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((IoTag)obj);
        }

        /// <summary>
        /// Gives the same order as CompareTo(IoTag): Symbol and Address are checked here and the
        /// rest in CompareIoTagFields, all with ordinal string rules.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            IoTag other = (IoTag)obj;
            if ((object)this != null)
            {
                if ((IoTag)obj != null)
                {
                    int bySymbol = string.CompareOrdinal(tagSymbol, other.tagSymbol);
                    if (bySymbol < 0)
                    {
                        return bySymbol;
                    }
                    if (bySymbol > 0)
                    {
                        return bySymbol;
                    }
                    int byAddress = string.CompareOrdinal(tagAddress, other.tagAddress);
                    if (byAddress < 0)
                    {
                        return byAddress;
                    }
                    if (byAddress > 0)
                    {
                        return byAddress;
                    }
                    return IoTagSidecarEmitter.CompareIoTagFields(this, other, null);
                }
                return 1;
            }
            if ((IoTag)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Delegates to HashIoTagFields, which mixes the same seven fields that Equals tests. Tags
        /// that are equal therefore always get the same hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                return IoTagSidecarEmitter.HashIoTagFields(this, null);
            }
            return 0;
        }

        /// <summary>
        /// Routes through the FSharp.Core generic equality comparer overload, so both hash entry
        /// points return the same value for the same tag.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Case-sensitive ordinal equality, checked field by field and stopped at the first
        /// mismatch. A field that is null on both sides counts as a match.
        /// </summary>
        public bool Equals(IoTag obj, IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(tagSymbol, obj.tagSymbol))
                    {
                        if (string.Equals(tagAddress, obj.tagAddress))
                        {
                            if (string.Equals(tagComment, obj.tagComment))
                            {
                                if (string.Equals(tagDataType, obj.tagDataType))
                                {
                                    if (string.Equals(tagDirection, obj.tagDirection))
                                    {
                                        if (string.Equals(tagDeviceAlias, obj.tagDeviceAlias))
                                        {
                                            return string.Equals(tagApiName, obj.tagApiName);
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
        /// Any argument that is not an IoTag, null included, gives false before any field is
        /// compared.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            IoTag self = this;
            IoTag other = obj as IoTag;
            if (other != null)
            {
                return self.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses the same rule as the comparer overload. Both must stay in line with
        /// HashIoTagFields, because hashed collections depend on equal values having equal hashes.
        /// </summary>
        public bool Equals(IoTag obj)
        {
            if ((object)this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(tagSymbol, obj.tagSymbol))
                    {
                        if (string.Equals(tagAddress, obj.tagAddress))
                        {
                            if (string.Equals(tagComment, obj.tagComment))
                            {
                                if (string.Equals(tagDataType, obj.tagDataType))
                                {
                                    if (string.Equals(tagDirection, obj.tagDirection))
                                    {
                                        if (string.Equals(tagDeviceAlias, obj.tagDeviceAlias))
                                        {
                                            return string.Equals(tagApiName, obj.tagApiName);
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
        /// A non-IoTag or null argument returns false; everything else goes to the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            IoTag other = obj as IoTag;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// An IoTag with a CallPath in front. Ordering is ordinal by CallPath, Address and Symbol, then
    /// Comment, DataType, Direction, DeviceAlias and ApiName. Here Address comes before Symbol, the
    /// reverse of IoTag, so that pairs sort first by call path and address, the key dedupePairs
    /// groups on.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class IoTagPair : IEquatable<IoTagPair>, IStructuralEquatable, IComparable<IoTagPair>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Holds a call path in the escaped, dot-separated form that splitCallPath parses. A
        /// literal dot or backslash inside a segment has to be written with escapeSeg, or it will
        /// be read as a separator or an escape.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string pairCallPath;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string pairAddress;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string pairSymbol;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string pairComment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string pairDataType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string pairDirection;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string pairDeviceAlias;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string pairApiName;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string CallPath
        {
            [DebuggerNonUserCode]
            get
            {
                return pairCallPath;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Address
        {
            [DebuggerNonUserCode]
            get
            {
                return pairAddress;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Symbol
        {
            [DebuggerNonUserCode]
            get
            {
                return pairSymbol;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string Comment
        {
            [DebuggerNonUserCode]
            get
            {
                return pairComment;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string DataType
        {
            [DebuggerNonUserCode]
            get
            {
                return pairDataType;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string Direction
        {
            [DebuggerNonUserCode]
            get
            {
                return pairDirection;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string DeviceAlias
        {
            [DebuggerNonUserCode]
            get
            {
                return pairDeviceAlias;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string ApiName
        {
            [DebuggerNonUserCode]
            get
            {
                return pairApiName;
            }
        }

        /// <summary>
        /// Stores the eight arguments unchanged. dedupePairs later reads Symbol.Length, so callers
        /// whose pairs can share a call path and address must pass a non-null symbol.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IoTagPair))]
        public IoTagPair(string callPath, string address, string symbol, string comment, string dataType, string direction, string deviceAlias, string apiName)
        {
            pairCallPath = callPath;
            pairAddress = address;
            pairSymbol = symbol;
            pairComment = comment;
            pairDataType = dataType;
            pairDirection = direction;
            pairDeviceAlias = deviceAlias;
            pairApiName = apiName;
        }

        /// <summary>
        /// Prints the pair with field names through FSharp.Core's "%+A" structured formatter.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<IoTagPair, string>, Unit, string, string, IoTagPair>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The first two keys, CallPath then Address, are the same as PairOrdinalComparer. Inside
        /// one such group this typed comparison goes on to order by Symbol and then by
        /// ComparePairExtras.
        /// </summary>
        public int CompareTo(IoTagPair obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    int byCallPath = string.CompareOrdinal(pairCallPath, obj.pairCallPath);
                    if (byCallPath < 0)
                    {
                        return byCallPath;
                    }
                    if (byCallPath > 0)
                    {
                        return byCallPath;
                    }
                    int byAddress = string.CompareOrdinal(pairAddress, obj.pairAddress);
                    if (byAddress < 0)
                    {
                        return byAddress;
                    }
                    if (byAddress > 0)
                    {
                        return byAddress;
                    }
                    int bySymbol = string.CompareOrdinal(pairSymbol, obj.pairSymbol);
                    if (bySymbol < 0)
                    {
                        return bySymbol;
                    }
                    if (bySymbol > 0)
                    {
                        return bySymbol;
                    }
                    // Reached only when CallPath, Address and Symbol are all ordinally equal. The
                    // five remaining fields settle the order.
                    return IoTagSidecarEmitter.ComparePairExtras(this, obj, null);
                }
                // A non-null pair sorts after null, the same as IoTag.
                return 1;
            }
            if ((object)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws for a non-IoTagPair argument. A null argument returns 1 through the
        /// typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((IoTagPair)obj);
        }

        /// <summary>
        /// Same field order as the typed CompareTo. The last five fields are checked in
        /// ComparePairFields, which must stay identical to ComparePairExtras so that both entry
        /// points agree.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            IoTagPair other = (IoTagPair)obj;
            if ((object)this != null)
            {
                if ((IoTagPair)obj != null)
                {
                    int byCallPath = string.CompareOrdinal(pairCallPath, other.pairCallPath);
                    if (byCallPath < 0)
                    {
                        return byCallPath;
                    }
                    if (byCallPath > 0)
                    {
                        return byCallPath;
                    }
                    int byAddress = string.CompareOrdinal(pairAddress, other.pairAddress);
                    if (byAddress < 0)
                    {
                        return byAddress;
                    }
                    if (byAddress > 0)
                    {
                        return byAddress;
                    }
                    int bySymbol = string.CompareOrdinal(pairSymbol, other.pairSymbol);
                    if (bySymbol < 0)
                    {
                        return bySymbol;
                    }
                    if (bySymbol > 0)
                    {
                        return bySymbol;
                    }
                    return IoTagSidecarEmitter.ComparePairFields(this, other, null);
                }
                return 1;
            }
            if ((IoTagPair)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Delegates to HashPairFields, which covers all eight fields that Equals tests.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                return IoTagSidecarEmitter.HashPairFields(this, null);
            }
            return 0;
        }

        /// <summary>
        /// Routes through the FSharp.Core generic equality comparer overload, so both hash entry
        /// points give the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Ordinal, case-sensitive test over all eight fields, stopped at the first difference. Two
        /// null fields count as equal.
        /// </summary>
        public bool Equals(IoTagPair obj, IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(pairCallPath, obj.pairCallPath))
                    {
                        if (string.Equals(pairAddress, obj.pairAddress))
                        {
                            if (string.Equals(pairSymbol, obj.pairSymbol))
                            {
                                if (string.Equals(pairComment, obj.pairComment))
                                {
                                    if (string.Equals(pairDataType, obj.pairDataType))
                                    {
                                        if (string.Equals(pairDirection, obj.pairDirection))
                                        {
                                            if (string.Equals(pairDeviceAlias, obj.pairDeviceAlias))
                                            {
                                                return string.Equals(pairApiName, obj.pairApiName);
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
        /// A null or non-IoTagPair argument returns false without comparing any fields.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            IoTagPair self = this;
            IoTagPair other = obj as IoTagPair;
            if (other != null)
            {
                return self.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Must stay in line with HashPairFields and with both CompareTo paths: pairs that compare
        /// as 0 are exactly the pairs that are equal here.
        /// </summary>
        public bool Equals(IoTagPair obj)
        {
            if ((object)this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(pairCallPath, obj.pairCallPath))
                    {
                        if (string.Equals(pairAddress, obj.pairAddress))
                        {
                            if (string.Equals(pairSymbol, obj.pairSymbol))
                            {
                                if (string.Equals(pairComment, obj.pairComment))
                                {
                                    if (string.Equals(pairDataType, obj.pairDataType))
                                    {
                                        if (string.Equals(pairDirection, obj.pairDirection))
                                        {
                                            if (string.Equals(pairDeviceAlias, obj.pairDeviceAlias))
                                            {
                                                return string.Equals(pairApiName, obj.pairApiName);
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
        /// Anything that is not an IoTagPair returns false; otherwise the typed Equals decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            IoTagPair other = obj as IoTagPair;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Reads JsonOptionsHolder2.IndentedJsonOptions on every access rather than caching it. toJson
    /// serializes with these options, so any change made to them there shows up in later calls.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static JsonSerializerOptions jsonOpts
    {
        get
        {
            return JsonOptionsHolder2.IndentedJsonOptions;
        }
    }

    /// <summary>
    /// A pass-through to JsonOptionsHolder2.DefaultJsonOptions. Setting it replaces the value
    /// stored there for all code that reads that member. toJson does not read this property; it
    /// uses jsonOpts.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static JsonSerializerOptions ActiveJsonOptions
    {
        get
        {
            return JsonOptionsHolder2.DefaultJsonOptions;
        }
        set
        {
            JsonOptionsHolder2.DefaultJsonOptions = value;
        }
    }

    /// <summary>
    /// Tail of the IoTag order, used by CompareTo(IoTag) once Symbol and Address tie. It checks
    /// Comment, DataType, Direction, DeviceAlias and ApiName in that order and returns the first
    /// non-zero ordinal result unchanged, so callers should test only its sign.
    /// </summary>
    internal static int CompareIoTagExtras(IoTag @this, IoTag obj, Unit unitVar)
    {
        int byComment = string.CompareOrdinal(@this.tagComment, obj.tagComment);
        if (byComment < 0)
        {
            return byComment;
        }
        if (byComment > 0)
        {
            return byComment;
        }
        int byDataType = string.CompareOrdinal(@this.tagDataType, obj.tagDataType);
        if (byDataType < 0)
        {
            return byDataType;
        }
        if (byDataType > 0)
        {
            return byDataType;
        }
        int byDirection = string.CompareOrdinal(@this.tagDirection, obj.tagDirection);
        if (byDirection < 0)
        {
            return byDirection;
        }
        if (byDirection > 0)
        {
            return byDirection;
        }
        int byDeviceAlias = string.CompareOrdinal(@this.tagDeviceAlias, obj.tagDeviceAlias);
        if (byDeviceAlias < 0)
        {
            return byDeviceAlias;
        }
        if (byDeviceAlias > 0)
        {
            return byDeviceAlias;
        }
        return string.CompareOrdinal(@this.tagApiName, obj.tagApiName);
    }

    /// <summary>
    /// Same sequence as CompareIoTagExtras, used by the IComparer overload. The two have to be
    /// edited together, or the two CompareTo entry points would order tags differently.
    /// </summary>
    internal static int CompareIoTagFields(IoTag @this, IoTag objTemp, Unit unitVar)
    {
        int byComment = string.CompareOrdinal(@this.tagComment, objTemp.tagComment);
        if (byComment < 0)
        {
            return byComment;
        }
        if (byComment > 0)
        {
            return byComment;
        }
        int byDataType = string.CompareOrdinal(@this.tagDataType, objTemp.tagDataType);
        if (byDataType < 0)
        {
            return byDataType;
        }
        if (byDataType > 0)
        {
            return byDataType;
        }
        int byDirection = string.CompareOrdinal(@this.tagDirection, objTemp.tagDirection);
        if (byDirection < 0)
        {
            return byDirection;
        }
        if (byDirection > 0)
        {
            return byDirection;
        }
        int byDeviceAlias = string.CompareOrdinal(@this.tagDeviceAlias, objTemp.tagDeviceAlias);
        if (byDeviceAlias < 0)
        {
            return byDeviceAlias;
        }
        if (byDeviceAlias > 0)
        {
            return byDeviceAlias;
        }
        return string.CompareOrdinal(@this.tagApiName, objTemp.tagApiName);
    }

    /// <summary>
    /// Folds the seven fields into one int, from ApiName down to Symbol (the reverse of declaration
    /// order). Each step computes seed + fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2) in
    /// unchecked arithmetic that wraps on overflow. Because hash starts at 0, the first step gives
    /// seed + ApiName's hash, which is exactly the seed when ApiName is null. On .NET, string
    /// hashes differ from one process run to the next, so the result must not be stored or compared
    /// across runs.
    /// </summary>
    internal static int HashIoTagFields(IoTag @this, Unit unitVar)
    {
        int hash = 0;
        int seedApiName = -1640531527;
        string value = @this.tagApiName;
        int apiNameHash;
        // A null field contributes 0 instead of calling GetHashCode. This matches Equals, where
        // two null fields are equal.
        if (value == null)
        {
            apiNameHash = 0;
        }
        else
        {
            object boxed = value;
            apiNameHash = boxed.GetHashCode();
        }
        // The shift terms carry earlier fields into later steps, so the same strings in different
        // fields, such as swapping DeviceAlias and Direction, usually give different hashes.
        hash = seedApiName + (apiNameHash + (hash << 6) + (hash >> 2));
        int seedDeviceAlias = -1640531527;
        value = @this.tagDeviceAlias;
        int deviceAliasHash;
        if (value == null)
        {
            deviceAliasHash = 0;
        }
        else
        {
            object boxed = value;
            deviceAliasHash = boxed.GetHashCode();
        }
        hash = seedDeviceAlias + (deviceAliasHash + (hash << 6) + (hash >> 2));
        int seedDirection = -1640531527;
        value = @this.tagDirection;
        int directionHash;
        if (value == null)
        {
            directionHash = 0;
        }
        else
        {
            object boxed = value;
            directionHash = boxed.GetHashCode();
        }
        hash = seedDirection + (directionHash + (hash << 6) + (hash >> 2));
        int seedDataType = -1640531527;
        value = @this.tagDataType;
        int dataTypeHash;
        if (value == null)
        {
            dataTypeHash = 0;
        }
        else
        {
            object boxed = value;
            dataTypeHash = boxed.GetHashCode();
        }
        hash = seedDataType + (dataTypeHash + (hash << 6) + (hash >> 2));
        int seedComment = -1640531527;
        value = @this.tagComment;
        int commentHash;
        if (value == null)
        {
            commentHash = 0;
        }
        else
        {
            object boxed = value;
            commentHash = boxed.GetHashCode();
        }
        hash = seedComment + (commentHash + (hash << 6) + (hash >> 2));
        int seedAddress = -1640531527;
        value = @this.tagAddress;
        int addressHash;
        if (value == null)
        {
            addressHash = 0;
        }
        else
        {
            object boxed = value;
            addressHash = boxed.GetHashCode();
        }
        hash = seedAddress + (addressHash + (hash << 6) + (hash >> 2));
        int seedSymbol = -1640531527;
        value = @this.tagSymbol;
        int symbolHash;
        if (value == null)
        {
            symbolHash = 0;
        }
        else
        {
            object boxed = value;
            symbolHash = boxed.GetHashCode();
        }
        // Symbol is mixed in last. The returned value is the state after all seven steps.
        hash = seedSymbol + (symbolHash + (hash << 6) + (hash >> 2));
        return hash;
    }

    /// <summary>
    /// Tail of the IoTagPair order once CallPath, Address and Symbol tie: Comment, DataType,
    /// Direction, DeviceAlias, then ApiName. It returns the first non-zero ordinal result as is.
    /// </summary>
    internal static int ComparePairExtras(IoTagPair @this, IoTagPair obj, Unit unitVar)
    {
        int byComment = string.CompareOrdinal(@this.pairComment, obj.pairComment);
        if (byComment < 0)
        {
            return byComment;
        }
        if (byComment > 0)
        {
            return byComment;
        }
        int byDataType = string.CompareOrdinal(@this.pairDataType, obj.pairDataType);
        if (byDataType < 0)
        {
            return byDataType;
        }
        if (byDataType > 0)
        {
            return byDataType;
        }
        int byDirection = string.CompareOrdinal(@this.pairDirection, obj.pairDirection);
        if (byDirection < 0)
        {
            return byDirection;
        }
        if (byDirection > 0)
        {
            return byDirection;
        }
        int byDeviceAlias = string.CompareOrdinal(@this.pairDeviceAlias, obj.pairDeviceAlias);
        if (byDeviceAlias < 0)
        {
            return byDeviceAlias;
        }
        if (byDeviceAlias > 0)
        {
            return byDeviceAlias;
        }
        return string.CompareOrdinal(@this.pairApiName, obj.pairApiName);
    }

    /// <summary>
    /// Same sequence as ComparePairExtras, for the IComparer overload. Keep the two identical.
    /// </summary>
    internal static int ComparePairFields(IoTagPair @this, IoTagPair objTemp, Unit unitVar)
    {
        int byComment = string.CompareOrdinal(@this.pairComment, objTemp.pairComment);
        if (byComment < 0)
        {
            return byComment;
        }
        if (byComment > 0)
        {
            return byComment;
        }
        int byDataType = string.CompareOrdinal(@this.pairDataType, objTemp.pairDataType);
        if (byDataType < 0)
        {
            return byDataType;
        }
        if (byDataType > 0)
        {
            return byDataType;
        }
        int byDirection = string.CompareOrdinal(@this.pairDirection, objTemp.pairDirection);
        if (byDirection < 0)
        {
            return byDirection;
        }
        if (byDirection > 0)
        {
            return byDirection;
        }
        int byDeviceAlias = string.CompareOrdinal(@this.pairDeviceAlias, objTemp.pairDeviceAlias);
        if (byDeviceAlias < 0)
        {
            return byDeviceAlias;
        }
        if (byDeviceAlias > 0)
        {
            return byDeviceAlias;
        }
        return string.CompareOrdinal(@this.pairApiName, objTemp.pairApiName);
    }

    /// <summary>
    /// Same mixing step as HashIoTagFields, applied over the eight pair fields in reverse
    /// declaration order: ApiName, DeviceAlias, Direction, DataType, Comment, Symbol, Address,
    /// CallPath. The null-to-0 rule and the wrapping int arithmetic are the same.
    /// </summary>
    internal static int HashPairFields(IoTagPair @this, Unit unitVar)
    {
        int hash = 0;
        int seedApiName = -1640531527;
        string value = @this.pairApiName;
        int apiNameHash;
        if (value == null)
        {
            apiNameHash = 0;
        }
        else
        {
            object boxed = value;
            apiNameHash = boxed.GetHashCode();
        }
        hash = seedApiName + (apiNameHash + (hash << 6) + (hash >> 2));
        int seedDeviceAlias = -1640531527;
        value = @this.pairDeviceAlias;
        int deviceAliasHash;
        if (value == null)
        {
            deviceAliasHash = 0;
        }
        else
        {
            object boxed = value;
            deviceAliasHash = boxed.GetHashCode();
        }
        hash = seedDeviceAlias + (deviceAliasHash + (hash << 6) + (hash >> 2));
        int seedDirection = -1640531527;
        value = @this.pairDirection;
        int directionHash;
        if (value == null)
        {
            directionHash = 0;
        }
        else
        {
            object boxed = value;
            directionHash = boxed.GetHashCode();
        }
        hash = seedDirection + (directionHash + (hash << 6) + (hash >> 2));
        int seedDataType = -1640531527;
        value = @this.pairDataType;
        int dataTypeHash;
        if (value == null)
        {
            dataTypeHash = 0;
        }
        else
        {
            object boxed = value;
            dataTypeHash = boxed.GetHashCode();
        }
        hash = seedDataType + (dataTypeHash + (hash << 6) + (hash >> 2));
        int seedComment = -1640531527;
        value = @this.pairComment;
        int commentHash;
        if (value == null)
        {
            commentHash = 0;
        }
        else
        {
            object boxed = value;
            commentHash = boxed.GetHashCode();
        }
        hash = seedComment + (commentHash + (hash << 6) + (hash >> 2));
        int seedSymbol = -1640531527;
        value = @this.pairSymbol;
        int symbolHash;
        if (value == null)
        {
            symbolHash = 0;
        }
        else
        {
            object boxed = value;
            symbolHash = boxed.GetHashCode();
        }
        hash = seedSymbol + (symbolHash + (hash << 6) + (hash >> 2));
        int seedAddress = -1640531527;
        value = @this.pairAddress;
        int addressHash;
        if (value == null)
        {
            addressHash = 0;
        }
        else
        {
            object boxed = value;
            addressHash = boxed.GetHashCode();
        }
        hash = seedAddress + (addressHash + (hash << 6) + (hash >> 2));
        int seedCallPath = -1640531527;
        value = @this.pairCallPath;
        int callPathHash;
        if (value == null)
        {
            callPathHash = 0;
        }
        else
        {
            object boxed = value;
            callPathHash = boxed.GetHashCode();
        }
        // CallPath is mixed in last, so the final state depends on every field that came before
        // it.
        hash = seedCallPath + (callPathHash + (hash << 6) + (hash >> 2));
        return hash;
    }

    /// <summary>
    /// Escapes one call-path segment so it can be joined with dots and then split back by
    /// splitCallPath. A backslash becomes two backslashes and a dot becomes backslash-dot; for
    /// example "a.b\c" becomes "a\.b\\c". Null and empty strings are returned unchanged. A segment
    /// with neither character is returned as the same instance, with no copy made.
    /// </summary>
    public static string escapeSeg(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return s;
        }
        if (s.IndexOf('.') < 0 && s.IndexOf('\\') < 0)
        {
            return s;
        }
        // The capacity of Length + 8 leaves room for a few two-character escapes before the
        // builder has to grow.
        StringBuilder builder = new StringBuilder(s.Length + 8);
        int last;
        int i = 0;
        // last is at least 0 here, because empty input has already returned. The do/while runs
        // once for each index from 0 through last.
        last = s.Length - 1;
        if (last >= i)
        {
            do
            {
                char c = s[i];
                // The backslash is handled before the dot, and each character adds only its own
                // escape, so no character is escaped twice.
                if (c == '\\')
                {
                    builder.Append("\\\\");
                }
                else if (c == '.')
                {
                    builder.Append("\\.");
                }
                else
                {
                    builder.Append(c);
                }
                i++;
            }
            while (i != last + 1);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Reverses escapeSeg: each backslash is dropped and the character after it is kept literally.
    /// For example "a\.b\\c" becomes "a.b\c". Any escaped character is accepted, so "\x" becomes
    /// "x". A lone backslash at the very end has nothing after it and is kept. Null, empty, and
    /// strings without a backslash are returned as they are.
    /// </summary>
    public static string unescapeSeg(string s)
    {
        if (string.IsNullOrEmpty(s) || s.IndexOf('\\') < 0)
        {
            return s;
        }
        StringBuilder builder = new StringBuilder(s.Length);
        int i = 0;
        while (i < s.Length)
        {
            // The i + 1 < Length check keeps a trailing backslash from reading past the end; that
            // backslash falls to the else branch and is copied as is.
            if (s[i] == '\\' && i + 1 < s.Length)
            {
                builder.Append(s[i + 1]);
                i += 2;
            }
            else
            {
                builder.Append(s[i]);
                i++;
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Splits an escaped call path into unescaped segments in a single pass. An unquoted dot ends a
    /// segment, and a backslash copies the next character, so "Main.a\.b.Sub" gives ["Main", "a.b",
    /// "Sub"]. Null or empty input gives an empty array. Any other input gives at least one
    /// segment, and leading, trailing or doubled dots give empty segments: "a." gives ["a", ""].
    /// </summary>
    public static string[] splitCallPath(string callPath)
    {
        if (string.IsNullOrEmpty(callPath))
        {
            return Array.Empty<string>();
        }
        List<string> segments = new List<string>(5);
        StringBuilder current = new StringBuilder(callPath.Length);
        int i = 0;
        while (i < callPath.Length)
        {
            char c = callPath[i];
            // Escapes are checked before dots, so an escaped dot goes into the current segment and
            // does not split it. A backslash in the last position fails the bounds test and is
            // appended as a normal character.
            if (c == '\\' && i + 1 < callPath.Length)
            {
                current.Append(callPath[i + 1]);
                i += 2;
            }
            else if (c == '.')
            {
                segments.Add(current.ToString());
                current.Clear();
                i++;
            }
            else
            {
                current.Append(c);
                i++;
            }
        }
        // The last segment has no dot after it, so it is added after the loop. This is also why a
        // path with no dots comes back as one segment.
        segments.Add(current.ToString());
        return segments.ToArray();
    }

    /// <summary>
    /// Maps an address to "BOOL", "WORD" or "" by its leading device prefix. The table is searched
    /// in order and the first prefix the upper-cased address starts with wins, so longer prefixes
    /// must stay ahead of shorter ones with the same opening letters. "STN5" matches "STN" (WORD);
    /// with "ST" earlier in the table it would match "ST" (BOOL). addr must not be null.
    /// </summary>
    internal static string ClassifyDataTypeByPrefix(string addr, Unit unitVar)
    {
        string[] prefixes = new string[]
        {
            "STS", "STC", "STN", "LTS", "LTC", "LTN", "ZR", "SB", "SD", "SM",
            "SW", "LB", "LW", "LZ", "LV", "LT", "ST", "DX", "DY", "TS",
            "TC", "TN", "CS", "CC", "CN", "SN", "X", "Y", "M", "L",
            "B", "D", "R", "W", "T", "C", "S", "F", "V", "Z",
            "N"
        };
        string addrUp = addr.ToUpperInvariant();
        // TryFind returns the first table entry that satisfies PrefixMatcher, or null (None) when
        // none does. In that case the prefix is "", which is in neither list and so gives "".
        FSharpOption<string> match = ArrayModule.TryFind(new PrefixMatcher(addrUp), prefixes);
        string prefix;
        if (match == null)
        {
            prefix = "";
        }
        else
        {
            prefix = match.Value;
        }
        string result = prefix;
        // Prefixes in this list give "BOOL", for example "X1F" through "X" or "SM400" through
        // "SM".
        if (!string.Equals(result, "X") && !string.Equals(result, "Y") && !string.Equals(result, "M") && !string.Equals(result, "L") && !string.Equals(result, "B") && !string.Equals(result, "SB") && !string.Equals(result, "S") && !string.Equals(result, "F") && !string.Equals(result, "V") && !string.Equals(result, "T") && !string.Equals(result, "C") && !string.Equals(result, "ST") && !string.Equals(result, "SM") && !string.Equals(result, "LB") && !string.Equals(result, "DX") && !string.Equals(result, "DY") && !string.Equals(result, "LT") && !string.Equals(result, "LTS") && !string.Equals(result, "LTC") && !string.Equals(result, "TS") && !string.Equals(result, "TC") && !string.Equals(result, "CS") && !string.Equals(result, "CC") && !string.Equals(result, "STS") && !string.Equals(result, "STC"))
        {
            // Prefixes in this list give "WORD", for example "D100" through "D" or "ZR10" through
            // "ZR". Any prefix in neither list, such as "N", or no match at all, gives "".
            if (!string.Equals(result, "D") && !string.Equals(result, "W") && !string.Equals(result, "R") && !string.Equals(result, "ZR") && !string.Equals(result, "SD") && !string.Equals(result, "SW") && !string.Equals(result, "TN") && !string.Equals(result, "SN") && !string.Equals(result, "CN") && !string.Equals(result, "LTN") && !string.Equals(result, "STN") && !string.Equals(result, "LW") && !string.Equals(result, "LZ") && !string.Equals(result, "LV") && !string.Equals(result, "Z"))
            {
                return "";
            }
            return "WORD";
        }
        return "BOOL";
    }

    /// <summary>
    /// Tries the more specific address shapes before the prefix table. Any dot gives "BOOL"
    /// straight away. A backslash form then decides by its first letter and the letter after the
    /// backslash: "U3\G100" gives WORD, "J1\X10" gives BOOL and "J1\D5" gives WORD. Every other
    /// case, including "J1\Q", goes to ClassifyDataTypeByPrefix with the original addr; "J1\Q" then
    /// finds no prefix and returns "".
    /// </summary>
    internal static string ClassifyDataType(string addr, Unit unitVar)
    {
        if (addr.IndexOf('.') >= 0)
        {
            return "BOOL";
        }
        string upper = addr.ToUpperInvariant();
        int slash = upper.IndexOf('\\');
        string kind;
        // slash <= 0 covers both "no backslash" (-1) and a backslash in the first position. slash
        // + 1 >= Length covers a trailing backslash, so upper[slash + 1] below is always in range.
        if (slash <= 0 || slash + 1 >= upper.Length)
        {
            kind = "";
        }
        else if (upper[0] == 'U' && upper[slash + 1] == 'G')
        {
            kind = "WORD";
        }
        else if (upper[0] == 'J')
        {
            switch (upper[slash + 1])
            {
                case 'B':
                case 'S':
                case 'X':
                case 'Y':
                    kind = "BOOL";
                    break;
                case 'D':
                case 'W':
                    kind = "WORD";
                    break;
                default:
                    kind = "";
                    break;
            }
        }
        else
        {
            kind = "";
        }
        string result = kind;
        // "" marks "not decided", so only a result from one of the backslash forms returns early.
        if (!string.Equals(result, ""))
        {
            return result;
        }
        return ClassifyDataTypeByPrefix(addr, null);
    }

    /// <summary>
    /// Gives "BOOL" when the address ends in at least one digit with a '.' or '/' directly before
    /// those digits, and "" otherwise. "N7:0/3" and "F8:1.5" give BOOL. "B3/" has no trailing digit
    /// and gives "". "12" is all digits, with nothing before them, and gives "". An empty string
    /// also gives "".
    /// </summary>
    internal static string bitSuffixDataType(string addr)
    {
        int i = addr.Length - 1;
        while (true)
        {
            bool isDigit;
            // i stops on the last character that is not a digit, or at -1 when every character is
            // a digit.
            if (i >= 0)
            {
                isDigit = char.IsDigit(addr[i]);
            }
            else
            {
                isDigit = false;
            }
            if (!isDigit)
            {
                break;
            }
            i--;
        }
        // i >= 0 requires a character before the digits, and i < Length - 1 requires at least one
        // trailing digit. Both must hold before addr[i] is read as the separator.
        if (i >= 0 && i < addr.Length - 1)
        {
            bool isSeparator;
            if (addr[i] == '.')
            {
                isSeparator = true;
            }
            else
            {
                isSeparator = addr[i] == '/';
            }
            if (isSeparator)
            {
                return "BOOL";
            }
        }
        return "";
    }

    /// <summary>
    /// The bit-suffix check runs first, so a bit reference wins over the first letter: "N7:0/3"
    /// gives BOOL even though 'N' on its own gives WORD. After that, the first letter decides, in
    /// either case: B, I, O and S give BOOL; C, F, N and T give WORD; any other letter gives "".
    /// The length check is needed because addr[0] would throw on an empty string.
    /// </summary>
    public static string abAddressDataType(string addr)
    {
        if (addr.Length == 0)
        {
            return "";
        }
        string text = bitSuffixDataType(addr);
        if (!string.Equals(text, ""))
        {
            return text;
        }
        char c = addr[0];
        switch (c)
        {
            case 'B':
            case 'I':
            case 'O':
            case 'S':
            case 'b':
            case 'i':
            case 'o':
            case 's':
                return "BOOL";
            case 'C':
            case 'F':
            case 'N':
            case 'T':
            case 'c':
            case 'f':
            case 'n':
            case 't':
                return "WORD";
            default:
                return "";
        }
    }

    /// <summary>
    /// Here the first letter is checked before the bit suffix, the reverse of abAddressDataType.
    /// "D100.3" gives WORD, and only an unlisted first letter, such as in "Q1.2", goes on to
    /// bitSuffixDataType (BOOL for that example). Empty input returns "" before addr[0] is read.
    /// </summary>
    public static string xgkAddressDataType(string addr)
    {
        if (addr.Length == 0)
        {
            return "";
        }
        char c = addr[0];
        switch (c)
        {
            case 'D':
            case 'W':
            case 'd':
            case 'w':
                return "WORD";
            case 'F':
            case 'K':
            case 'L':
            case 'M':
            case 'P':
            case 'X':
            case 'Y':
            case 'f':
            case 'k':
            case 'l':
            case 'm':
            case 'p':
            case 'x':
            case 'y':
                return "BOOL";
            default:
                return bitSuffixDataType(addr);
        }
    }

    /// <summary>
    /// Keeps one pair for each (CallPath, Address), choosing the shortest Symbol and, on equal
    /// lengths, the ordinally smaller one. The result is in key order. Given (P, X0, "Start") and
    /// (P, X0, "Go"), "Go" is kept in either arrival order: if it comes first the longer "Start" is
    /// skipped, and if it comes second it replaces "Start". When two pairs have identical symbols,
    /// the one reached first stays.
    /// </summary>
    public static IoTagPair[] dedupePairs(IEnumerable<IoTagPair> pairs)
    {
        // The input is copied into a new array before sorting, so the caller's collection is not
        // reordered. A null argument throws from ToArray.
        IoTagPair[] sorted = Enumerable.ToArray(pairs);
        // Sorting on the same key that is tested below makes all pairs with one key lie next to
        // each other. That lets a single pass compare each pair only with the last one kept.
        ArrayModule.SortInPlaceWith(PairOrdinalComparer.SharedComparer, sorted);
        List<IoTagPair> result = new List<IoTagPair>(sorted.Length);
        IoTagPair previous = null;
        bool hasPrevious = false;
        for (int i = 0; i < sorted.Length; i++)
        {
            IoTagPair current = sorted[i];
            // Ordinal string.Equals matches the ordinal ordering of PairOrdinalComparer, so "the
            // same key" means the same thing in the sort and in this test.
            if (hasPrevious && string.Equals(previous.pairCallPath, current.pairCallPath) && string.Equals(previous.pairAddress, current.pairAddress))
            {
                // A pair that is longer, or the same length and not smaller, loses to the one
                // already kept and is skipped. Symbol must be non-null here, because its Length is
                // read.
                if (current.pairSymbol.Length > previous.pairSymbol.Length || (current.pairSymbol.Length == previous.pairSymbol.Length && string.CompareOrdinal(current.pairSymbol, previous.pairSymbol) >= 0))
                {
                    continue;
                }
                // The winner overwrites the last kept entry, so each key keeps exactly one slot in
                // the result. previous is updated so later pairs with the same key are measured
                // against the new winner.
                result[result.Count - 1] = current;
                previous = current;
            }
            else
            {
                result.Add(current);
                previous = current;
                hasPrevious = true;
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Builds the sidecar JSON: pairs are deduplicated, each surviving pair is flattened into a
    /// FlatPairRow, and a SidecarDocument holding mermaidRef, source, vendor and the rows is
    /// serialized with jsonOpts. An empty pairs sequence gives empty row arrays, not an error.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static string toJson(string mermaidRef, string source, string vendor, IEnumerable<IoTagPair> pairs)
    {
        IoTagPair[] unique = dedupePairs(pairs);
        FlatPairRow<string, string, string, string, string, string, string, string>[] rows = new FlatPairRow<string, string, string, string, string, string, string, string>[unique.Length];
        for (int i = 0; i < rows.Length; i++)
        {
            IoTagPair pair = unique[i];
            // The FlatPairRow arguments are listed alphabetically by field name (Address, ApiName,
            // CallPath, Comment, DataType, DeviceAlias, Direction, Symbol). Keep this order in
            // step with the row's parameter order, or values will end up under the wrong names.
            rows[i] = new FlatPairRow<string, string, string, string, string, string, string, string>(pair.pairAddress, pair.pairApiName, pair.pairCallPath, pair.pairComment, pair.pairDataType, pair.pairDeviceAlias, pair.pairDirection, pair.pairSymbol);
        }
        // The same rows array goes into two document arguments, so both places serialize the same
        // row contents.
        return JsonSerializer.Serialize(new SidecarDocument<string, string, FlatPairRow<string, string, string, string, string, string, string, string>[], FlatPairRow<string, string, string, string, string, string, string, string>[], string, int>(mermaidRef, source, rows, rows, vendor, 1), jsonOpts);
    }

    /// <summary>
    /// Function object that returns the key of a key/value pair. SharedSelector is the only
    /// instance created here, and since the class has no state it can be reused anywhere.
    /// </summary>
    [Serializable]
    internal sealed class PairKeySelector : FSharpFunc<KeyValuePair<string, string[]>, string>
    {
        internal static readonly PairKeySelector SharedSelector = new PairKeySelector();

        [DebuggerNonUserCode]
        internal PairKeySelector()
        {
        }

        public override string Invoke(KeyValuePair<string, string[]> kv)
        {
            return kv.Key;
        }
    }

    /// <summary>
    /// Predicate used by ClassifyDataTypeByPrefix, holding the already upper-cased address.
    /// StartsWith is ordinal and so case-sensitive, which only works because the caller upper-cases
    /// the address and every table prefix is upper case.
    /// </summary>
    [Serializable]
    internal sealed class PrefixMatcher : FSharpFunc<string, bool>
    {
        public string addrUp;

        [DebuggerNonUserCode]
        internal PrefixMatcher(string addrUp)
        {
            this.addrUp = addrUp;
        }

        public override bool Invoke(string p)
        {
            return addrUp.StartsWith(p, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Orders pairs ordinally by CallPath and then Address only. Pairs that differ only in other
    /// fields compare as 0, and that is what brings each key group together for dedupePairs.
    /// SharedComparer is the single instance it uses.
    /// </summary>
    [Serializable]
    internal sealed class PairOrdinalComparer : OptimizedClosures.FSharpFunc<IoTagPair, IoTagPair, int>
    {
        internal static readonly PairOrdinalComparer SharedComparer = new PairOrdinalComparer();

        [DebuggerNonUserCode]
        internal PairOrdinalComparer()
        {
        }

        public override int Invoke(IoTagPair a, IoTagPair b)
        {
            int byCallPath = string.CompareOrdinal(a.pairCallPath, b.pairCallPath);
            // Address is compared only when the call paths tie, so the sort is grouped by call
            // path first.
            if (byCallPath != 0)
            {
                return byCallPath;
            }
            return string.CompareOrdinal(a.pairAddress, b.pairAddress);
        }
    }
}
