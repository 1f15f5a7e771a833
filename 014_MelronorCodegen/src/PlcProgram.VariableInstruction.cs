/*
 * Turns program source text and a scan period into a prepared ST observation artifact, and keeps
 * results in a shared concurrent cache. tryPrepareStObservationArtifact checks the input and
 * builds a key from the period and a SHA-256 of the source. On a miss, GetOrBuildArtifact compiles
 * the source and hashes a manifest. It stores the result, including a failed None, and trims the
 * cache to 32 entries in insertion order. Variable and Instruction are immutable records with
 * field-by-field equality, ordering and hashing. Statement is a two-case union of Assign and
 * Branch.
 */
namespace Melronor.Codegen;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

public static partial class PlcProgram
{
    /// <summary>
    /// Checks ten artifact fields in a fixed order and returns false at the first mismatch. Strings
    /// are compared ordinally with string.Equals. The span map uses F# structural equality, so two
    /// maps match when their keys and (int, int) tuples are equal by value, even if they are
    /// different instances.
    /// </summary>
    internal static bool ArtifactsEqual(PlcProgram.PreparedStObservationArtifact artifact, PlcProgram.PreparedStObservationArtifact obj, Unit unitVar)
    {
        if (artifact.sdfValue.Equals(obj.sdfValue))
            if (artifact.projectedIrValue.Equals(obj.projectedIrValue))
                if (artifact.bundleValue.Equals(obj.bundleValue))
                    if (artifact.originPostureValue.Equals(obj.originPostureValue))
                        if (string.Equals(artifact.stTextValue, obj.stTextValue))
                            if (string.Equals(artifact.stSha256Value, obj.stSha256Value))
                                if (string.Equals(artifact.sourceMapSha256Value, obj.sourceMapSha256Value))
                                    if (string.Equals(artifact.manifestSha256Value, obj.manifestSha256Value))
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<int, Tuple<int, int>>>(artifact.sourceSpansValue, obj.sourceSpansValue))
                                            return artifact.networkCountValue == obj.networkCountValue;
                                        else
                                            return false;
                                    else
                                        return false;
                                else
                                    return false;
                            else
                                return false;
                        else
                            return false;
                    else
                        return false;
                else
                    return false;
            else
                return false;
        else
            return false;
    }

    /// <summary>
    /// A live view of the shared store's dictionary, keyed by "period|sourceHash". A value may be
    /// None (null) when a build failed, so a hit does not mean an artifact exists.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)] internal static ConcurrentDictionary<string, FSharpOption<PlcProgram.PreparedStObservationArtifact>> obsArtifactCache { get => PlcExportCache.PlcCacheStore.ArtifactCache; }
    /// <summary>
    /// Holds cache keys in the order they were first added. The eviction loop in GetOrBuildArtifact
    /// dequeues from the front, so the oldest entry is removed first.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)] internal static ConcurrentQueue<string> obsArtifactOrder { get => PlcExportCache.PlcCacheStore.ArtifactOrder; }

    /// <summary>
    /// Runs on a cache miss: compiles, derives the origin posture and manifest hash, and wraps
    /// everything in Some. Any exception becomes None. The result is then offered to the cache.
    /// Only the caller whose TryAdd succeeds records the key and evicts. Every caller returns the
    /// value it built itself, even if another thread stored a different one first.
    /// </summary>
    internal static FSharpOption<PlcProgram.PreparedStObservationArtifact> GetOrBuildArtifact(int period, string normalizedSource, string cacheKey, Unit unitVar)
    {
        FSharpOption<PlcProgram.PreparedStObservationArtifact> result;
        FSharpOption<PlcProgram.PreparedStObservationArtifact> built;
        PlcProgram.SharedPlcCompilation compilation;
        TypedPlcIr.OriginPostureSummary originPostureSummary;
        string manifestSha256;
        try
        {
            // Every hash and text in the artifact comes from this one compilation object, so the
            // manifest and the artifact fields always describe the same compiled program.
            compilation = getOrComputeSharedCompilation(normalizedSource, period);
            originPostureSummary = TypedPlcIr.computeOriginPosture(compilation.projectedIr);
            string prefix = "sha256:";
            // Joins seven fields with "|": a format tag, the sha256-prefixed source hash, the
            // project name, the IO binding hash, the ST hash, the source map hash and the period.
            // The period is printed with invariant culture, so the text and its hash are the same
            // on every machine. For example, period 10 ends the text with "|10".
            string manifestText = StringModule.Concat(
                "|",
                ListModule.OfArray(
                        new[]
                        {
                            "melronor-st-observation-bundle/1",
                            (
                                "sha256:" + compilation.sourceHash2
                            ),
                            compilation.projectedIr.ProjectName,
                            compilation.bundle.IoPlan.IoBindingSha256,
                            compilation.stSha256,
                            compilation.sourceMapSha256,
                            period.ToString(null, CultureInfo.InvariantCulture)
                        }
                    )
            );
            // The manifest digest is "sha256:" followed by 64 lowercase hex characters of SHA-256
            // over the UTF-8 bytes, 71 characters in all. Changing any field above, or its order,
            // changes this value.
            manifestSha256 = string.Concat(
                prefix,
                Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(manifestText))).ToLowerInvariant()
            );
            // The network count stored in the artifact is the length of the compiled program's
            // instruction list.
            built = FSharpOption<PlcProgram.PreparedStObservationArtifact>.Some(
                new PlcProgram.PreparedStObservationArtifact(
                    compilation.sourceHash2,
                    period,
                    compilation.sdf2,
                    compilation.projectedIr,
                    compilation.bundle,
                    originPostureSummary,
                    compilation.stText,
                    compilation.stSha256,
                    compilation.sourceMapSha256,
                    manifestSha256,
                    compilation.spanMap,
                    compilation.program2.InstructionList.Length
                )
            );
        }
        catch (Exception)
        {
            // A failed build gives None (null). That None is still cached below, so later calls
            // with the same source and period get None back without compiling again.
            built = null;
        }
        result = built;
        // TryAdd fails when another caller stored this key first. In that case the existing entry
        // is kept, the queue is left alone, and this call still returns its own result.
        if (obsArtifactCache.TryAdd(cacheKey, result))
        {
            obsArtifactOrder.Enqueue(cacheKey);
            // Trims oldest-first until at most 32 entries remain. For example, adding the 33rd
            // distinct key gives a count of 33. The first queued key is dequeued and removed,
            // leaving 32.
            while (obsArtifactCache.Count > 32)
            {
                string evictedKey = null;
                if (obsArtifactOrder.TryDequeue(out evictedKey))
                {
                    // built is reused only as the out target for TryRemove. The return value was
                    // already copied into result, so overwriting built here does not change what
                    // is returned.
                    built = null;
                    obsArtifactCache.TryRemove(evictedKey, out built);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Public entry point that returns Some artifact or None. Bad input gives None without touching
    /// the cache. Valid input gives the cached value or a fresh build.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpOption<PlcProgram.PreparedStObservationArtifact> tryPrepareStObservationArtifact(string source, int period)
    {
        string normalized;
        // A null source becomes the empty string, so it is then rejected by the empty check below.
        if (source == null)
        {
            normalized = "";
        }
        else
        {
            normalized = source;
        }
        // Rejects empty source, periods outside 1 to 1000, and sources over 1,048,576 UTF-8 bytes.
        // The limit counts encoded bytes, not characters. For example, 600,000 two-byte characters
        // make 1,200,000 bytes and are rejected.
        if (string.Equals(normalized, "") || period < 1 || period > 1000 || Encoding.UTF8.GetByteCount(normalized) > 1048576)
        {
            return null;
        }
        // Lowercase hex SHA-256 of the UTF-8 source. Identical text always gives the same hash, so
        // identical requests share one cache entry.
        string sourceHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(normalized))).ToLowerInvariant();
        FSharpFunc<int, FSharpFunc<string, string>> keyFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(
            new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("%d|%s"));
        // The key is the period, a bar, then the source hash. For example, period 10 gives "10|"
        // followed by 64 hex characters. The same source at a different period gets a separate
        // entry.
        string cacheKey = FSharpFunc<int, string>.InvokeFast<string>(keyFormat, period, sourceHash);
        // A hit returns the stored value as is, which may be None from an earlier failed build.
        if (obsArtifactCache.TryGetValue(cacheKey, out var cached))
        {
            return cached;
        }
        // Two callers that miss at the same time can both build. The first to store its result in
        // GetOrBuildArtifact decides what later lookups see.
        return GetOrBuildArtifact(period, normalized, cacheKey, null);
    }

    /// <summary>
    /// Immutable record of a variable's name, data type, initial value, direction and optional
    /// address. Equality checks all five fields, and hashing uses the same fields, so equal
    /// variables hash alike. Ordering is delegated to CompareVariables.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Variable : IEquatable<PlcProgram.Variable>, IStructuralEquatable, IComparable<PlcProgram.Variable>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string variableName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string variableDataType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string initialValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string directionValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpOption<string> addressOption;

        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Name { [DebuggerNonUserCode] get => variableName; }

        [CompilationMapping(SourceConstructFlags.Field, 1)] public string DataType { [DebuggerNonUserCode] get => variableDataType; }

        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Initial { [DebuggerNonUserCode] get => initialValue; }

        [CompilationMapping(SourceConstructFlags.Field, 3)] public string Direction { [DebuggerNonUserCode] get => directionValue; }

        /// <summary>
        /// None is represented by null, so a variable without an address holds null here.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)] public FSharpOption<string> AddressOpt { [DebuggerNonUserCode] get => addressOption; }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcProgram.Variable))]
        public Variable(string name, string dataType, string initial, string direction, FSharpOption<string> addressOpt)
        {
            variableName = name;
            variableDataType = dataType;
            initialValue = initial;
            directionValue = direction;
            addressOption = addressOpt;
        }

        /// <summary>
        /// Formats the record with F#'s "%+A" structural printer, showing every field by name.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Variable, string>>(new PrintfFormat<FSharpFunc<Variable, string>, Unit, string, string, Variable>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null reference sorts before any instance, and two nulls compare equal. Field order
        /// between two instances comes from CompareVariables.
        /// </summary>
        public int CompareTo(Variable obj)
        {
            if (this != null)
                if (obj != null)
                    return PlcProgram.CompareVariables(this, obj, null);
                else
                    return 1;
            else
                if (obj != null)
                    return -1;
                else
                    return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is not a Variable, so mixed-type
        /// collections cannot be sorted with this overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((Variable)obj);
        }

        /// <summary>
        /// Same null rules as the typed CompareTo. The supplied comparer is passed on to
        /// CompareVariablesWithComparer for the field comparisons.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Variable other = (Variable)obj;
            if (this != null)
                if (other != null)
                    return PlcProgram.CompareVariablesWithComparer(comp, this, other, null);
                else
                    return 1;
            else
                if (other != null)
                    return -1;
                else
                    return 0;
        }

        /// <summary>
        /// Mixes the fields in reverse declaration order, starting from 0, with the step a =
        /// -1640531527 + (h + (a &lt;&lt; 6) + (a &gt;&gt; 2)). Null strings add 0. Only the
        /// address is hashed with comp; the strings use string.GetHashCode, which .NET randomizes
        /// per process, so this hash should not be stored across runs.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int a = 0;
                a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, addressOption) + ((a << 6) + (a >> 2)));
                a = -1640531527 + ((directionValue == null ? 0 : directionValue.GetHashCode()) + ((a << 6) + (a >> 2)));
                a = -1640531527 + ((initialValue == null ? 0 : initialValue.GetHashCode()) + ((a << 6) + (a >> 2)));
                a = -1640531527 + ((variableDataType == null ? 0 : variableDataType.GetHashCode()) + ((a << 6) + (a >> 2)));
                a = -1640531527 + ((variableName == null ? 0 : variableName.GetHashCode()) + ((a << 6) + (a >> 2)));
                return a;
            }
            else
                return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so the address option is hashed structurally.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The four strings are compared ordinally without comp; only the address option uses the
        /// supplied comparer. This matches how GetHashCode(comp) treats the fields, so equal values
        /// hash alike.
        /// </summary>
        public bool Equals(Variable obj, IEqualityComparer comp)
        {
            if (this != null)
                if (obj != null)
                    if (string.Equals(variableName, obj.variableName))
                        if (string.Equals(variableDataType, obj.variableDataType))
                            if (string.Equals(initialValue, obj.initialValue))
                                if (string.Equals(directionValue, obj.directionValue))
                                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, addressOption, obj.addressOption);
                                else
                                    return false;
                            else
                                return false;
                        else
                            return false;
                    else
                        return false;
                else
                    return false;
            else
                return !(obj != null);
        }

        /// <summary>
        /// Returns false for null or any non-Variable object instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Variable b = obj as Variable;
            if (b != null)
                return Equals(b, comp);
            else
                return false;
        }

        /// <summary>
        /// The address is compared with F#'s ER equality, so None equals None and Some values are
        /// compared by their string content.
        /// </summary>
        public bool Equals(Variable obj)
        {
            if (this != null)
                if (obj != null)
                    if (string.Equals(variableName, obj.variableName))
                        if (string.Equals(variableDataType, obj.variableDataType))
                            if (string.Equals(initialValue, obj.initialValue))
                                if (string.Equals(directionValue, obj.directionValue))
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(addressOption, obj.addressOption);
                                else
                                    return false;
                            else
                                return false;
                        else
                            return false;
                    else
                        return false;
                else
                    return false;
            else
                return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            Variable obj2 = obj as Variable;
            if (obj2 != null)
                return Equals(obj2);
            else
                return false;
        }
    }

    /// <summary>
    /// Immutable record of a compiled instruction: its index, stage, target, expression, optional
    /// guard, kind name and origin line. Equality checks all seven fields. Ordering puts index
    /// first, then stage, then whatever CompareInstructions decides.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Instruction : IEquatable<PlcProgram.Instruction>, IStructuralEquatable, IComparable<PlcProgram.Instruction>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int instructionIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string stageName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string targetName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal ScalarExpression expressionValue;
        /// <summary>
        /// An instruction without a guard holds null (None) here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpOption<ScalarExpression> guardValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string kindName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int originLineNumber;

        [CompilationMapping(SourceConstructFlags.Field, 0)] public int Index { [DebuggerNonUserCode] get => instructionIndex; }

        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Stage { [DebuggerNonUserCode] get => stageName; }

        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Target { [DebuggerNonUserCode] get => targetName; }

        [CompilationMapping(SourceConstructFlags.Field, 3)] public ScalarExpression Expression { [DebuggerNonUserCode] get => expressionValue; }

        [CompilationMapping(SourceConstructFlags.Field, 4)] public FSharpOption<ScalarExpression> Guard { [DebuggerNonUserCode] get => guardValue; }

        [CompilationMapping(SourceConstructFlags.Field, 5)] public string Kind { [DebuggerNonUserCode] get => kindName; }

        [CompilationMapping(SourceConstructFlags.Field, 6)] public int OriginLine { [DebuggerNonUserCode] get => originLineNumber; }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcProgram.Instruction))]
        public Instruction(int index, string stage, string target, ScalarExpression expression, FSharpOption<ScalarExpression> guard, string kind, int originLine)
        {
            instructionIndex = index;
            stageName = stage;
            targetName = target;
            expressionValue = expression;
            guardValue = guard;
            kindName = kind;
            originLineNumber = originLine;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Instruction, string>>(new PrintfFormat<FSharpFunc<Instruction, string>, Unit, string, string, Instruction>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Sorts by Index numerically, then by Stage ordinally. Ties on both fall through to
        /// CompareInstructions. Null references sort before instances.
        /// </summary>
        public int CompareTo(Instruction obj)
        {
            if (this != null)
                if (obj != null)
                {
                    int num;
                    int num2 = instructionIndex;
                    int num3 = obj.instructionIndex;
                    // Produces -1, 0 or 1 without subtracting, so extreme values cannot overflow.
                    // For example, 3 against 7 gives 0 - 1 = -1, and int.MinValue against 1 still
                    // gives -1.
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0)
                        return num;
                    else
                        if (num > 0)
                            return num;
                        else
                        {
                            // Ordinal comparison ignores culture, so the stage order is the same
                            // on every machine. A null stage sorts before any non-null stage.
                            num = string.CompareOrdinal(stageName, obj.stageName);
                            if (num < 0)
                                return num;
                            else
                                if (num > 0)
                                    return num;
                                else
                                    return PlcProgram.CompareInstructions(this, obj, null);
                        }
                }
                else
                    return 1;
            else
                if (obj != null)
                    return -1;
                else
                    return 0;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Instruction)obj);
        }

        /// <summary>
        /// Same ordering as the typed CompareTo. The cast throws for non-Instruction arguments, and
        /// the comparer is only used for the remaining fields.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Instruction a = (Instruction)obj;
            if (this != null)
                if (a != null)
                {
                    int num;
                    int num2 = instructionIndex;
                    int num3 = a.instructionIndex;
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0)
                        return num;
                    else
                        if (num > 0)
                            return num;
                        else
                        {
                            num = string.CompareOrdinal(stageName, a.stageName);
                            if (num < 0)
                                return num;
                            else
                                if (num > 0)
                                    return num;
                                else
                                    return PlcProgram.CompareInstructionsWithComparer(comp, this, a, null);
                        }
                }
                else
                    return 1;
            else
                if (a != null)
                    return -1;
                else
                    return 0;
        }

        /// <summary>
        /// Hashing is delegated to GetInstructionHashCode with the supplied comparer. Null gives 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
                return PlcProgram.GetInstructionHashCode(comp, this, null);
            else
                return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Short-circuits in field order. The expression and the guard use comp; the strings are
        /// compared ordinally and the integers with ==.
        /// </summary>
        public bool Equals(Instruction obj, IEqualityComparer comp)
        {
            if (this != null)
                if (obj != null)
                    if (instructionIndex == obj.instructionIndex)
                        if (string.Equals(stageName, obj.stageName))
                            if (string.Equals(targetName, obj.targetName))
                                if (expressionValue.Equals((object)obj.expressionValue, comp))
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, guardValue, obj.guardValue))
                                        if (string.Equals(kindName, obj.kindName))
                                            return originLineNumber == obj.originLineNumber;
                                        else
                                            return false;
                                    else
                                        return false;
                                else
                                    return false;
                            else
                                return false;
                        else
                            return false;
                    else
                        return false;
                else
                    return false;
            else
                return !(obj != null);
        }

        /// <summary>
        /// A non-Instruction or null argument gives false instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Instruction b = this;
            Instruction a = obj as Instruction;
            if (a != null)
                return b.Equals(a, comp);
            else
                return false;
        }

        /// <summary>
        /// The same field checks as the comparer overload, but the expression uses its own Equals
        /// and the guard uses F# ER equality.
        /// </summary>
        public bool Equals(Instruction obj)
        {
            if (this != null)
                if (obj != null)
                    if (instructionIndex == obj.instructionIndex)
                        if (string.Equals(stageName, obj.stageName))
                            if (string.Equals(targetName, obj.targetName))
                                if (expressionValue.Equals(obj.expressionValue))
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<ScalarExpression>>(guardValue, obj.guardValue))
                                        if (string.Equals(kindName, obj.kindName))
                                            return originLineNumber == obj.originLineNumber;
                                        else
                                            return false;
                                    else
                                        return false;
                                else
                                    return false;
                            else
                                return false;
                        else
                            return false;
                    else
                        return false;
                else
                    return false;
            else
                return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            Instruction obj2 = obj as Instruction;
            if (obj2 != null)
                return Equals(obj2);
            else
                return false;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal abstract partial class Statement : IEquatable<PlcProgram.Statement>, IStructuralEquatable, IComparable<PlcProgram.Statement>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Base of a two-case statement union. Instances are made only through NewAssign and
        /// NewBranch, and IsAssign, IsBranch and Tag tell the cases apart by their runtime type.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcProgram.Statement))]
        [DebuggerNonUserCode]
        internal Statement()
        {
        }

        /// <summary>
        /// Builds an Assign case from a target name, a scalar expression and an int.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        internal static PlcProgram.Statement NewAssign(string item1, ScalarExpression item2, int item3)
        {
            return new PlcProgram.Statement.Assign(item1, item2, item3);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsAssign { [DebuggerNonUserCode] get => this is PlcProgram.Statement.Assign; }

        /// <summary>
        /// Builds a Branch case from a list of condition and body pairs, a trailing statement list
        /// and an int. Bodies nest Statements, so branches can contain further branches.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        internal static PlcProgram.Statement NewBranch(FSharpList<Tuple<ScalarExpression, FSharpList<PlcProgram.Statement>>> item1, FSharpList<PlcProgram.Statement> item2, int item3)
        {
            return new PlcProgram.Statement.Branch(item1, item2, item3);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsBranch { [DebuggerNonUserCode] get => this is PlcProgram.Statement.Branch; }

        /// <summary>
        /// Returns 1 for Branch and 0 for anything else, so an Assign always has tag 0.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Tag { [DebuggerNonUserCode] get => (this is PlcProgram.Statement.Branch) ? 1 : 0; }
    }
}
