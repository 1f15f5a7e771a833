/*
 * Validates optional Control IR request fields, builds JSON replies, defines hashing and equality
 * for retained session entries, and looks up cached prepared PLC programs. The argument readers
 * return the fallback when a field is absent. Any present but invalid field goes through fail,
 * which throws InvalidOperationException with a "CODE: message" text. Service keeps sessions and
 * programs in string-keyed dictionaries. resolveProgram finds a program by a SHA-256 key built
 * from the period and the source, then checks the stored source hash, period and index hash before
 * returning it. The two predicates flag entries whose last read time is older than a threshold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using static Melronor.Runtime.ControlMonitorRuntime;
using static Melronor.Runtime.SilsRuntime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serialization;
using PlcProgram = Melronor.Codegen.PlcProgram;

namespace Melronor.Host;

public static partial class HostControlIr
{
    /// <summary>
    /// The SILS packaged runtime owns one managed PLC program per machine
    /// state.
    /// </summary>
    internal static ConditionalWeakTable<Machine, JsonObject> silsPrograms =>
        SilsProgramStore.SilsPrograms;

    /// <summary>
    /// Fields are added in list order through the indexer, so a repeated name keeps only its last
    /// value; an empty list gives an empty object.
    /// </summary>
    internal static JsonObject record(
        FSharpList<Tuple<string, System.Text.Json.Nodes.JsonNode>> fields)
    {
        var result = new JsonObject();
        foreach (var field in fields)
            result[field.Item1] = field.Item2;
        return result;
    }

    /// <summary>
    /// The generic return type lets callers write it as the return expression of a method of any
    /// type, although it always throws.
    /// </summary>
    [DoesNotReturn]
    internal static T fail<T>(string code, string message)
    {
        throw new InvalidOperationException(code + ": " + message);
    }

    /// <summary>
    /// An explicit JSON null also fails, because the node is then null and not a JsonValue;
    /// numbers, objects and arrays fail too. An empty string is accepted, but a 2049-character
    /// string is rejected.
    /// </summary>
    internal static string text(JsonObject args, string name, string fallback)
    {
        if (!args.TryGetPropertyValue(name, out var node))
            return fallback;
        if (node is not JsonValue value)
            return fail<string>("CONTROL_IR_REQUEST", name + " must be a string");
        if (value.TryGetValue<string>(out var text) && text is not null && text.Length <= 2048)
            return text;
        return fail<string>("CONTROL_IR_REQUEST", name + " must be a bounded string");
    }

    /// <summary>
    /// The range is 1 to maximum, both ends included. With maximum 100, the values 1 and 100 pass,
    /// while 0, -5 and 101 fail. A fractional value such as 1.5, or a quoted "5", also fails
    /// TryGetValue&lt;int&gt; and reports the range message.
    /// </summary>
    internal static int number(
        JsonObject args, string name, int fallback, int maximum)
    {
        if (!args.TryGetPropertyValue(name, out var node))
            return fallback;
        if (node is not JsonValue value)
            return fail<int>("CONTROL_IR_REQUEST", name + " must be an integer");
        if (value.TryGetValue<int>(out var result) && result >= 1 && result <= maximum)
            return result;
        return fail<int>(
            "CONTROL_IR_REQUEST",
            name + " is outside the supported integer range");
    }

    /// <summary>
    /// Only JSON true or false is accepted; a string "true" or the number 1 fails.
    /// </summary>
    internal static bool flag(
        JsonObject args, string name, bool fallback)
    {
        if (!args.TryGetPropertyValue(name, out var node))
            return fallback;
        if (node is not JsonValue value)
            return fail<bool>(
                "CONTROL_IR_REQUEST",
                name + " must be boolean");
        if (value.TryGetValue<bool>(out var result))
            return result;
        return fail<bool>(
            "CONTROL_IR_REQUEST",
            name + " must be boolean");
    }

    /// <summary>
    /// Folds six Entry fields in a fixed order, so swapping two fields changes the result. The
    /// strings use string.GetHashCode, which ignores comp and is randomized per process on .NET, so
    /// the result is not stable across runs. Null strings contribute 0.
    /// </summary>
    internal static int ComputeEntryHash(IEqualityComparer comp, Entry entry)
    {
        // Additions and shifts wrap silently on overflow, since the code is unchecked. For
        // example, Mix(0, v) is -1640531527 + v.
        static int Mix(int hash, int value) =>
            -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        int hash = 0;
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entry.lastReadTime));
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entry.definitionJson));
        hash = Mix(hash, entry.irHashText?.GetHashCode() ?? 0);
        hash = Mix(hash, entry.planHashText?.GetHashCode() ?? 0);
        hash = Mix(hash, entry.sourceHashText?.GetHashCode() ?? 0);
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entry.monitorSession));
        return hash;
    }

    internal static class ProgramCompiler
    {
        /// <summary>
        /// Compiles the machine's current source on every call; nothing is cached here.
        /// </summary>
        internal static JsonObject Invoke(Machine target) =>
            PlcProgram.compile(target.Program.Source, 10);
    }

    /// <summary>
    /// One retained Control IR session bound to its hashes and its
    /// definition.
    /// </summary>
    internal sealed class Entry : IEquatable<Entry>, IStructuralEquatable
    {
        internal Session monitorSession;
        internal string sourceHashText;
        internal string planHashText;
        internal string irHashText;
        internal JsonObject definitionJson;
        /// <summary>
        /// This is the only field with a setter. It is part of both Equals and GetHashCode, so
        /// setting LastRead changes an entry's equality and hash.
        /// </summary>
        internal DateTimeOffset lastReadTime;

        internal Session Session => monitorSession;
        internal string SourceHash => sourceHashText;
        internal string PlanHash => planHashText;
        internal string IrHash => irHashText;
        internal JsonObject Definition => definitionJson;
        internal DateTimeOffset LastRead
        {
            get => lastReadTime;
            set => lastReadTime = value;
        }

        /// <summary>
        /// Stores every argument by reference without checks; the definition object is not copied.
        /// </summary>
        internal Entry(
            Session session,
            string sourceHash,
            string planHash,
            string irHash,
            JsonObject definition,
            DateTimeOffset lastRead)
        {
            monitorSession = session;
            sourceHashText = sourceHash;
            planHashText = planHash;
            irHashText = irHash;
            definitionJson = definition;
            lastReadTime = lastRead;
        }

        public int GetHashCode(IEqualityComparer comp) => ComputeEntryHash(comp, this);

        public override int GetHashCode() =>
            GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// The strings are compared ordinally by string.Equals. The session, definition and time go
        /// through the supplied comparer, and two null hash strings count as equal.
        /// </summary>
        internal bool Equals(Entry? obj, IEqualityComparer comp)
        {
            if (obj is null)
                return false;
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, monitorSession, obj.monitorSession)
                && string.Equals(sourceHashText, obj.sourceHashText)
                && string.Equals(planHashText, obj.planHashText)
                && string.Equals(irHashText, obj.irHashText)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, definitionJson, obj.definitionJson)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, lastReadTime, obj.lastReadTime);
        }

        public bool Equals(object? obj, IEqualityComparer comp) =>
            obj is Entry other && Equals(other, comp);

        /// <summary>
        /// Same field-by-field test as the comparer overload, but it uses F# ER equality instead of
        /// a caller comparer.
        /// </summary>
        public bool Equals(Entry? obj)
        {
            if (obj is null)
                return false;
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(monitorSession, obj.monitorSession)
                && string.Equals(sourceHashText, obj.sourceHashText)
                && string.Equals(planHashText, obj.planHashText)
                && string.Equals(irHashText, obj.irHashText)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(definitionJson, obj.definitionJson)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(lastReadTime, obj.lastReadTime);
        }

        public override bool Equals(object? obj) =>
            obj is Entry other && Equals(other);
    }

    /// <summary>
    /// A prepared program bound to its source hash and period.
    /// </summary>
    internal sealed class ProgramEntry
    {
        internal PlcProgram.PreparedProgram preparedProgram;
        internal string sourceHashText;
        internal int periodValue;
        internal DateTimeOffset lastReadTime;

        internal PlcProgram.PreparedProgram Prepared => preparedProgram;
        internal string SourceHash => sourceHashText;
        internal int Period => periodValue;
        internal DateTimeOffset LastRead
        {
            get => lastReadTime;
            set => lastReadTime = value;
        }

        internal ProgramEntry(
            PlcProgram.PreparedProgram prepared,
            string sourceHash,
            int period,
            DateTimeOffset lastRead)
        {
            preparedProgram = prepared;
            sourceHashText = sourceHash;
            periodValue = period;
            lastReadTime = lastRead;
        }
    }

    public partial class Service : IDisposable
    {
        internal object gate;
        internal Dictionary<string, Entry> sessions;
        internal Dictionary<string, ProgramEntry> programs;
        internal long programByteBudget;
        internal JsonSerializerOptions pageJsonOptions;
        internal bool disposed;

        /// <summary>
        /// The result has status "OK", runId, frame and, only when the built frame held a "frames"
        /// array, a top-level frames array. A missing frames value, or one that is not an array, is
        /// dropped from the frame and not copied.
        /// </summary>
        internal JsonObject reply(Entry entry, JsonObject value)
        {
            var result = frame(entry, value);
            // The deep copy has no parent, so it can be attached to response after the original is
            // removed from the frame.
            var frames = result["frames"] is JsonArray existing
                ? (JsonNode?)existing.DeepClone()
                : null;
            result.Remove("frames");
            var response = record(FSharpList<Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(
                Tuple.Create("status", JsonSerializer.SerializeToNode("OK")!),
                FSharpList<Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(
                    Tuple.Create("runId", JsonSerializer.SerializeToNode(entry.Session.RunId)!),
                    FSharpList<Tuple<string, System.Text.Json.Nodes.JsonNode>>.Cons(
                        Tuple.Create("frame", (JsonNode)result),
                        FSharpList<Tuple<string, System.Text.Json.Nodes.JsonNode>>.Empty))));
            if (frames is not null)
                response["frames"] = frames;
            return response;
        }

        /// <summary>
        /// Versioned cache key hashed from the period and the complete
        /// source.
        /// </summary>
        internal string programKey<T>(string source, T period)
        {
            string text = period is IFormattable formattable
                ? formattable.ToString(null, CultureInfo.InvariantCulture)
                    ?? "" : period?.ToString() ?? "";
            string material = "PLC_PROGRAM_CACHE/1\n" + text + "\n" + source;
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(material)))
                .ToLowerInvariant();
        }

        internal ProgramEntry resolveProgram(string source, int period, string indexHash)
        {
            // Only exactly 64 characters from 0-9 and a-f pass. An uppercase digest or one of 63
            // characters is rejected before any lookup.
            if (indexHash.Length != 64 || indexHash.Any(c => !((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f'))))
                return fail<ProgramEntry>("CONTROL_IR_REQUEST", "indexHash must be a lowercase SHA256 value");
            ProgramEntry? cached = null;
            // A key hit alone is not enough. The cached source hash must equal the plain SHA-256
            // of the source, without the key prefix, and the period and the prepared index's
            // "indexHash" must also match, all compared ordinally. The entry's LastRead is not
            // updated here.
            if (programs.TryGetValue(programKey(source, period), out cached)
                && string.Equals(cached!.SourceHash, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant(), StringComparison.Ordinal)
                && cached.Period == period
                && string.Equals(((JsonNode)cached.Prepared.Index)["indexHash"]!.GetValue<string>(), indexHash, StringComparison.Ordinal))
            {
                return cached;
            }
            // A missing key and a failed check are reported the same way, so the caller is told to
            // refresh in both cases.
            return fail<ProgramEntry>(
                "PLC_PROGRAM_INDEX_EXPIRED",
                "The matching source-bound program index is unavailable. Refresh the index.");
        }
    }

    internal sealed class StaleEntryPredicate : FSharpFunc<KeyValuePair<string, Entry>, bool>
    {
        public DateTimeOffset threshold;

        internal StaleEntryPredicate(DateTimeOffset threshold)
        {
            this.threshold = threshold;
        }

        /// <summary>
        /// The comparison is strict: an entry last read exactly at the threshold is kept. With a
        /// threshold of 12:00, a read at 11:59 returns true.
        /// </summary>
        public override bool Invoke(KeyValuePair<string, Entry> pair) =>
            pair.Value.lastReadTime < threshold;
    }

    internal sealed class StaleProgramPredicate : FSharpFunc<KeyValuePair<string, ProgramEntry>, bool>
    {
        public DateTimeOffset threshold;

        internal StaleProgramPredicate(DateTimeOffset threshold)
        {
            this.threshold = threshold;
        }

        /// <summary>
        /// Same strict test as StaleEntryPredicate, applied to prepared programs.
        /// </summary>
        public override bool Invoke(KeyValuePair<string, ProgramEntry> pair) =>
            pair.Value.lastReadTime < threshold;
    }
}
