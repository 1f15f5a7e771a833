/*
 * Bundles the inputs and outputs of one PLC compilation into a single immutable record with
 * structural equality and hashing over every field. The file also defines small function objects
 * that serve as closures: adapters that forward curried format functions, a predicate for error
 * diagnostics, a max selector, field selectors over IrWork, and mappers that turn an Instruction
 * into a label, a source-map pair or a ladder JSON node. InstructionRenderer,
 * InstructionSourceMapper and InstructionJsonObjectMapper each hold a span dictionary keyed by
 * instruction index. InstructionRenderer and InstructionSourceMapper index it directly, so each
 * instruction they receive must already have an entry.
 */
namespace Melronor.Codegen
{
    using System.Text.Json.Nodes;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using Microsoft.FSharp.Core.CompilerServices;
    using System.Runtime.CompilerServices;
    using System.Text.Json;
    using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

    public static partial class PlcProgram
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class PreparedProgram
        {
            /// <summary>
            /// Uses F# structured "%+A" formatting of the whole record rather than the default type
            /// name.
            /// </summary>
            public override string ToString()
            {
                return PrintFormatToString<FSharpFunc<PreparedProgram, string>>(
                    new PrintfFormat<FSharpFunc<PreparedProgram, string>, Unit, string, string, PreparedProgram>("%+A")).Invoke(this);
            }
        }

        /// <summary>
        /// Every field is set once in the constructor and exposed read-only. Equality and hashing
        /// cover all eleven fields, so two compilations are equal only when every artifact matches.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class SharedPlcCompilation : IEquatable<SharedPlcCompilation>, IStructuralEquatable
        {
            internal string sourceHash2;
            internal int scanPeriodMs;
            internal Melronor.Core.SdfDocument sdf2;
            internal Melronor.Ir.ControlProjectIr projectedIr;
            internal TypedPlcIr.LoweredPlcBundle bundle;
            internal PlcProgram.Program program2;
            internal string stText;
            /// <summary>
            /// Instruction index mapped to a (start, end) pair; it is the same dictionary object
            /// passed in, so changes made to it elsewhere also show up here and change equality and
            /// hash results.
            /// </summary>
            internal Dictionary<int, Tuple<int, int>> spans2;
            internal string stSha256;
            internal string sourceMapSha256;
            /// <summary>
            /// Immutable F# map with the same key and value shape as spans2; the constructor keeps
            /// it as a separate argument and does not check that the two agree.
            /// </summary>
            internal FSharpMap<int, Tuple<int, int>> spanMap;

            /// <summary>
            /// Stores each argument as given, with no validation and no copying.
            /// </summary>
            internal SharedPlcCompilation(string sourceHash, int scanPeriodMs, Melronor.Core.SdfDocument sdf, Melronor.Ir.ControlProjectIr projectedIr, TypedPlcIr.LoweredPlcBundle bundle, PlcProgram.Program program, string stText, Dictionary<int, Tuple<int, int>> spans, string stSha256, string sourceMapSha256, FSharpMap<int, Tuple<int, int>> spanMap)
            {
                this.sourceHash2 = sourceHash;
                this.scanPeriodMs = scanPeriodMs;
                this.sdf2 = sdf;
                this.projectedIr = projectedIr;
                this.bundle = bundle;
                this.program2 = program;
                this.stText = stText;
                this.spans2 = spans;
                this.stSha256 = stSha256;
                this.sourceMapSha256 = sourceMapSha256;
                this.spanMap = spanMap;
            }

            internal string SourceHash => sourceHash2;

            internal int ScanPeriodMs => scanPeriodMs;

            internal Melronor.Core.SdfDocument Sdf => sdf2;

            internal Melronor.Ir.ControlProjectIr ProjectedIr => projectedIr;

            internal TypedPlcIr.LoweredPlcBundle Bundle => bundle;

            internal PlcProgram.Program Program => program2;

            internal string StText => stText;

            internal Dictionary<int, Tuple<int, int>> Spans => spans2;

            internal string StSha256 => stSha256;

            internal string SourceMapSha256 => sourceMapSha256;

            internal FSharpMap<int, Tuple<int, int>> SpanMap => spanMap;

            public override string ToString()
            {
                return PrintFormatToString<FSharpFunc<SharedPlcCompilation, string>>(
                    new PrintfFormat<FSharpFunc<SharedPlcCompilation, string>, Unit, string, string, SharedPlcCompilation>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Mixes one value into a running hash. The arithmetic is unchecked, so overflow wraps
            /// instead of throwing, and hash &gt;&gt; 2 is an arithmetic shift that keeps the sign.
            /// Example: Combine(0, 5) = -1640531527 + (5 + (0 + 0)) = -1640531522.
            /// </summary>
            private static int Combine(int hash, int value)
            {
                return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            }

            /// <summary>
            /// Maps a null string to 0 so null text fields can still be hashed.
            /// </summary>
            private static int HashOf(string value)
            {
                return value == null ? 0 : value.GetHashCode();
            }

            /// <summary>
            /// Folds the fields in reverse declaration order, from spanMap to sourceHash2, starting
            /// from 0. Reordering these lines changes the hash values but not equality. The
            /// comparer reaches only the two span collections and the nested record types, while
            /// strings use their own GetHashCode.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, spanMap));
                hash = Combine(hash, HashOf(sourceMapSha256));
                hash = Combine(hash, HashOf(stSha256));
                hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, spans2));
                hash = Combine(hash, HashOf(stText));
                hash = Combine(hash, program2.GetHashCode(comp));
                hash = Combine(hash, bundle.GetHashCode(comp));
                hash = Combine(hash, projectedIr.GetHashCode(comp));
                hash = Combine(hash, sdf2.GetHashCode(comp));
                // The int is mixed in directly, with no separate hash step.
                hash = Combine(hash, scanPeriodMs);
                hash = Combine(hash, HashOf(sourceHash2));
                return hash;
            }

            /// <summary>
            /// Uses the generic equality comparer, so the result lines up with Equals(object),
            /// which also compares structurally.
            /// </summary>
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the fields in declaration order and stops at the first mismatch. The cheap
            /// string and int checks on sourceHash2 and scanPeriodMs run before the deeper
            /// structural comparisons. Strings use string.Equals, which is ordinal and treats two
            /// nulls as equal.
            /// </summary>
            internal bool Equals(SharedPlcCompilation obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(sourceHash2, obj.sourceHash2)
                    && scanPeriodMs == obj.scanPeriodMs
                    && sdf2.Equals((object)obj.sdf2, comp)
                    && projectedIr.Equals((object)obj.projectedIr, comp)
                    && bundle.Equals(obj.bundle, comp)
                    && program2.Equals(obj.program2, comp)
                    && string.Equals(stText, obj.stText)
                    && LanguagePrimitives.GenericEqualityWithComparer(comp, spans2, obj.spans2)
                    && string.Equals(stSha256, obj.stSha256)
                    && string.Equals(sourceMapSha256, obj.sourceMapSha256)
                    && LanguagePrimitives.GenericEqualityWithComparer(comp, spanMap, obj.spanMap);
            }

            /// <summary>
            /// Takes any object. Null or a value of another type fails the type test and yields
            /// false instead of throwing.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                SharedPlcCompilation other = obj as SharedPlcCompilation;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Same field order as the comparer overload, but uses the ER form of generic equality.
            /// That form differs from the comparer form only in how floating-point NaN compares,
            /// and these spans hold only ints, so both overloads give the same answer here.
            /// </summary>
            public bool Equals(SharedPlcCompilation obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(sourceHash2, obj.sourceHash2)
                    && scanPeriodMs == obj.scanPeriodMs
                    && sdf2.Equals(obj.sdf2)
                    && projectedIr.Equals(obj.projectedIr)
                    && bundle.Equals(obj.bundle)
                    && program2.Equals(obj.program2)
                    && string.Equals(stText, obj.stText)
                    && LanguagePrimitives.GenericEqualityER(spans2, obj.spans2)
                    && string.Equals(stSha256, obj.stSha256)
                    && string.Equals(sourceMapSha256, obj.sourceMapSha256)
                    && LanguagePrimitives.GenericEqualityER(spanMap, obj.spanMap);
            }

            /// <summary>
            /// Type-tests and then delegates to the typed Equals; null or a foreign type gives
            /// false.
            /// </summary>
            public override bool Equals(object obj)
            {
                SharedPlcCompilation other = obj as SharedPlcCompilation;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Forwards a string-to-string function unchanged. CacheKeyFormatter uses it as the last
        /// stage of its curried call chain.
        /// </summary>
        internal sealed class StringTransformAdapter : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> inner;

            internal StringTransformAdapter(FSharpFunc<string, string> inner)
            {
                this.inner = inner;
            }

            /// <summary>
            /// Returns exactly what the wrapped function returns for the same argument.
            /// </summary>
            public override string Invoke(string arg20)
            {
                return inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Applies the int argument to the wrapped curried function, then wraps the resulting
        /// string function in a StringTransformAdapter. The final string is the same as calling the
        /// inner function directly.
        /// </summary>
        internal sealed class CacheKeyFormatter : FSharpFunc<int, FSharpFunc<string, string>>
        {
            public FSharpFunc<int, FSharpFunc<string, string>> inner;

            internal CacheKeyFormatter(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                this.inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(int arg10)
            {
                FSharpFunc<string, string> next = inner.Invoke(arg10);
                return new StringTransformAdapter(next);
            }
        }

        /// <summary>
        /// Predicate for diagnostics with severity "error", exposed as a shared stateless
        /// singleton.
        /// </summary>
        internal sealed class ErrorDiagnosticFilter2 : FSharpFunc<Melronor.Core.Diagnostic, bool>
        {
            internal ErrorDiagnosticFilter2()
            {
            }

            public override bool Invoke(Melronor.Core.Diagnostic d)
            {
                // The match is exact and case-sensitive, so a severity of "Error", "ERROR" or null
                // yields false.
                return string.Equals(d.Severity, "error");
            }

            internal static readonly ErrorDiagnosticFilter2 Instance = new ErrorDiagnosticFilter2();
        }

        /// <summary>
        /// Last link of the three-int adapter chain; it forwards the third int to the wrapped
        /// function.
        /// </summary>
        internal sealed class IntToStringAdapter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> inner;

            internal IntToStringAdapter(FSharpFunc<int, string> inner)
            {
                this.inner = inner;
            }

            public override string Invoke(int arg30)
            {
                return inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link: applies the second int and wraps what comes back in an IntToStringAdapter.
        /// </summary>
        internal sealed class CurriedIntToStringAdapter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> inner;

            internal CurriedIntToStringAdapter(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int arg20)
            {
                FSharpFunc<int, string> next = inner.Invoke(arg20);
                return new IntToStringAdapter(next);
            }
        }

        /// <summary>
        /// Outer link: applies the first int and wraps the result in a CurriedIntToStringAdapter.
        /// This is the shape InstructionRenderer passes to InvokeFast.
        /// </summary>
        internal sealed class CurriedIntIntToStringAdapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner;

            internal CurriedIntIntToStringAdapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg10)
            {
                FSharpFunc<int, FSharpFunc<int, string>> next = inner.Invoke(arg10);
                return new CurriedIntToStringAdapter(next);
            }
        }

        /// <summary>
        /// Builds a short text label for an instruction from its index and source span.
        /// </summary>
        internal sealed class InstructionRenderer : FSharpFunc<Instruction, string>
        {
            public Dictionary<int, Tuple<int, int>> spans;

            internal InstructionRenderer(Dictionary<int, Tuple<int, int>> spans)
            {
                this.spans = spans;
            }

            public override string Invoke(Instruction op)
            {
                // The dictionary indexer throws KeyNotFoundException when the instruction index
                // has no span, so spans must cover every instruction rendered.
                Tuple<int, int> span = spans[op.instructionIndex];
                int start = span.Item1;
                int end = span.Item2;
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> format =
                    PrintFormatToString<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("net_%d:%d-%d"));
                // Supplies the index, start and end in that order to the "net_%d:%d-%d" format.
                // Example: index 3 with span (10, 14) renders as "net_3:10-14".
                return FSharpFunc<int, int>.InvokeFast<int, string>(new CurriedIntIntToStringAdapter(format), op.instructionIndex, start, end);
            }
        }

        /// <summary>
        /// Turns an instruction into a (index, span) pair, which fits building a source map keyed
        /// by instruction index.
        /// </summary>
        internal sealed class InstructionSourceMapper : FSharpFunc<Instruction, Tuple<int, Tuple<int, int>>>
        {
            public Dictionary<int, Tuple<int, int>> spans;

            internal InstructionSourceMapper(Dictionary<int, Tuple<int, int>> spans)
            {
                this.spans = spans;
            }

            public override Tuple<int, Tuple<int, int>> Invoke(Instruction op)
            {
                // Same lookup rule as the renderer: a missing index throws, not skipped.
                return new Tuple<int, Tuple<int, int>>(op.instructionIndex, spans[op.instructionIndex]);
            }
        }

        /// <summary>
        /// Two-argument closure that returns the larger int, suited to a fold or reduce.
        /// </summary>
        internal sealed class MaxIntSelector : OptimizedClosures.FSharpFunc<int, int, int>
        {
            internal MaxIntSelector()
            {
            }

            public override int Invoke(int e1, int e2)
            {
                // Returns e2 only when it is strictly greater, so ties keep e1. Example: Invoke(4,
                // 9) = 9 and Invoke(7, 7) = 7.
                if (e1 < e2)
                {
                    return e2;
                }
                return e1;
            }

            internal static readonly MaxIntSelector Instance = new MaxIntSelector();
        }

        /// <summary>
        /// Wraps measureViewOutputX as a per-instruction function. Paired with MaxIntSelector it
        /// can find the widest output across a sequence of instructions.
        /// </summary>
        internal sealed class ViewOutputXMeasurer : FSharpFunc<Instruction, int>
        {
            internal ViewOutputXMeasurer()
            {
            }

            public override int Invoke(Instruction op)
            {
                return PlcProgram.measureViewOutputX(op);
            }

            internal static readonly ViewOutputXMeasurer Instance = new ViewOutputXMeasurer();
        }

        /// <summary>
        /// Reads SystemInstanceId from an IrWork; stateless and shared through Instance.
        /// </summary>
        internal sealed class IrWorkSystemInstanceIdSelector : FSharpFunc<Melronor.Ir.IrWork, string>
        {
            internal IrWorkSystemInstanceIdSelector()
            {
            }

            public override string Invoke(Melronor.Ir.IrWork w)
            {
                return w.SystemInstanceId;
            }

            internal static readonly IrWorkSystemInstanceIdSelector Instance = new IrWorkSystemInstanceIdSelector();
        }

        /// <summary>
        /// Reads SystemName from an IrWork.
        /// </summary>
        internal sealed class IrWorkSystemNameSelector : FSharpFunc<Melronor.Ir.IrWork, string>
        {
            internal IrWorkSystemNameSelector()
            {
            }

            public override string Invoke(Melronor.Ir.IrWork w)
            {
                return w.SystemName;
            }

            internal static readonly IrWorkSystemNameSelector Instance = new IrWorkSystemNameSelector();
        }

        /// <summary>
        /// Returns FlowName, the same field FlowNameSelector2 returns, so the two selectors give
        /// identical results.
        /// </summary>
        internal sealed class FlowIdSelector : FSharpFunc<Melronor.Ir.IrWork, string>
        {
            internal FlowIdSelector()
            {
            }

            public override string Invoke(Melronor.Ir.IrWork w)
            {
                return w.FlowName;
            }

            internal static readonly FlowIdSelector Instance = new FlowIdSelector();
        }

        /// <summary>
        /// Also reads FlowName from an IrWork.
        /// </summary>
        internal sealed class FlowNameSelector2 : FSharpFunc<Melronor.Ir.IrWork, string>
        {
            internal FlowNameSelector2()
            {
            }

            public override string Invoke(Melronor.Ir.IrWork w)
            {
                return w.FlowName;
            }

            internal static readonly FlowNameSelector2 Instance = new FlowNameSelector2();
        }

        /// <summary>
        /// Reads the IrWork Id.
        /// </summary>
        internal sealed class IrWorkIdSelector : FSharpFunc<Melronor.Ir.IrWork, string>
        {
            internal IrWorkIdSelector()
            {
            }

            public override string Invoke(Melronor.Ir.IrWork w)
            {
                return w.Id;
            }

            internal static readonly IrWorkIdSelector Instance = new IrWorkIdSelector();
        }

        /// <summary>
        /// Reads SourceName from an IrWork.
        /// </summary>
        internal sealed class IrWorkSourceNameSelector : FSharpFunc<Melronor.Ir.IrWork, string>
        {
            internal IrWorkSourceNameSelector()
            {
            }

            public override string Invoke(Melronor.Ir.IrWork w)
            {
                return w.SourceName;
            }

            internal static readonly IrWorkSourceNameSelector Instance = new IrWorkSourceNameSelector();
        }

        /// <summary>
        /// Captures the span dictionary and an owner lookup. Each call hands both to
        /// ToLadderNodeJson together with the instruction.
        /// </summary>
        internal sealed class InstructionJsonObjectMapper : FSharpFunc<Instruction, JsonObject>
        {
            public Dictionary<int, Tuple<int, int>> spans;
            /// <summary>
            /// Maps an instruction to its owning IrWork, or to None when it has none.
            /// </summary>
            public FSharpFunc<Instruction, FSharpOption<Melronor.Ir.IrWork>> owner;

            internal InstructionJsonObjectMapper(Dictionary<int, Tuple<int, int>> spans, FSharpFunc<Instruction, FSharpOption<Melronor.Ir.IrWork>> owner)
            {
                this.spans = spans;
                this.owner = owner;
            }

            public override JsonObject Invoke(Instruction op)
            {
                return PlcProgram.ToLadderNodeJson(owner, spans, op);
            }
        }

        /// <summary>
        /// Wraps ToJsonNode for ints so a sequence of ints can be mapped to JSON nodes; stateless
        /// singleton.
        /// </summary>
        internal sealed class IntToJsonNodeMapper : FSharpFunc<int, JsonNode>
        {
            internal IntToJsonNodeMapper()
            {
            }

            public override JsonNode Invoke(int v)
            {
                return PlcProgram.ToJsonNode<int>(v);
            }

            internal static readonly IntToJsonNodeMapper Instance = new IntToJsonNodeMapper();
        }

        internal sealed partial class InstructionJsonMapper : FSharpFunc<Instruction, JsonObject>
        {
            /// <summary>
            /// Span dictionary keyed by instruction index.
            /// </summary>
            public Dictionary<int, Tuple<int, int>> spans;
            public FSharpFunc<Instruction, FSharpOption<Melronor.Ir.IrWork>> owner;
            /// <summary>
            /// Yields four strings of metadata for each instruction.
            /// </summary>
            public FSharpFunc<Instruction, Tuple<string, string, string, string>> rungMeta;
            /// <summary>
            /// JSON nodes keyed by string.
            /// </summary>
            public Dictionary<string, JsonNode> ranges;
        }
    }
}
