/*
 * Parses, compiles and evaluates the SILS layer over a control project IR, and bridges plant-side
 * values and ports to the scalar values and kinds used by typed guards. parseIo splits an I/O
 * statement into direction, port type, channel and body. inputTest turns that body into a guard
 * over one "sample" binding, and test later evaluates the guard against a map of plant values.
 * addExecutionGuard compiles execution guards into a list keyed by work id, newline and source
 * text. guard and interlocksOk rebuild that same key to look up program.Guards, so both sides must
 * keep the format guardKey produces. Failures throw InvalidOperationException with text "CODE:
 * detail", where the code is a prefix such as SILS_EBINDING.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    public static partial class SilsIrCompiler
    {
        public const string Version =
            "melronor-sils-compiler/4";

        /// <summary>
        /// Never returns: joins code and message as "code: message" and throws. The generic return
        /// type lets a call stand wherever a value of any type is expected.
        /// </summary>
        internal static T fail<T>(
            string code,
            string message)
        {
            var data = code + ": " + message;

            throw new InvalidOperationException(data);
        }

        /// <summary>
        /// Unwraps an F# result. On error it throws with the error code, a colon and the reference
        /// and expression joined by a space. For example, code C, reference "W1" and expression "x
        /// &gt; 1" give "C: W1 x &gt; 1".
        /// </summary>
        internal static T require<T>(
            FSharpResult<T, TypedInputError> result)
        {
            if (result.IsOk)
            {
                return result.ResultValue;
            }

            var error = result.ErrorValue;
            var info = error.Code;

            var location =
                error.Reference + " " + error.Expression;

            var text =
                info + ": " + location;

            throw new InvalidOperationException(text);
        }

        /// <summary>
        /// Fingerprints text by hashing its UTF-8 bytes with SHA-256 and turning them into
        /// lowercase hex. The result is "sha256:" followed by 64 hex digits, and equal input always
        /// gives equal output.
        /// </summary>
        public static string hash(string text)
        {
            return "sha256:" + Convert.ToHexString(
                SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        /// <summary>
        /// Builds a JSON object from key/node pairs in list order. A key that appears twice keeps
        /// the node from its later pair, because the indexer overwrites.
        /// </summary>
        internal static JsonObject record(
            FSharpList<
                Tuple<string, JsonNode>> items)
        {
            var obj = new JsonObject();

            foreach (var item in items)
            {
                obj[item.Item1] = item.Item2;
            }

            return obj;
        }

        /// <summary>
        /// Upcasts each element to JsonNode so the list can feed the JsonArray constructor. Order
        /// is kept, and an empty list gives an empty array.
        /// </summary>
        internal static JsonNode array<T>(
            FSharpList<T> items)
            where T : JsonNode
        {
            var mapped =
                ListModule.Map(
                    FuncConvert.FromFunc(
                        (T node) => (JsonNode)node),
                    items);

            return new JsonArray(
                ListModule.ToArray(mapped));
        }

        /// <summary>
        /// Only bool and int32 are tested explicitly, so float32 and any other port type map to the
        /// real kind.
        /// </summary>
        internal static ScalarKind portKind(
            PlantPortType type)
        {
            if (type.IsPlantBoolType)
            {
                return ScalarKind.BooleanKind;
            }

            if (type.IsPlantInt32Type)
            {
                return ScalarKind.IntegerKind;
            }

            return ScalarKind.RealKind;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Bool" or " int32" is rejected with
        /// SILS_ECAPABILITY just like an unknown type.
        /// </summary>
        internal static PlantPortType parseKind(
            string text)
        {
            if (string.Equals(text, "bool"))
            {
                return PlantPortType.PlantBoolType;
            }

            if (string.Equals(text, "int32"))
            {
                return PlantPortType.PlantInt32Type;
            }

            if (string.Equals(text, "float32"))
            {
                return PlantPortType.PlantFloat32Type;
            }

            var initial =
                "Unsupported Plant scalar type: " + text;

            var message =
                "SILS_ECAPABILITY" + ": " + initial;

            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// Bool and int32 are matched by case. Any other value is cast to the float32 case, and the
        /// cast throws InvalidCastException if the value is not that case.
        /// </summary>
        public static ScalarValue scalar(
            PlantValue value)
        {
            if (value is PlantValue.PlantBool boolean)
            {
                return ScalarValue.NewBooleanValue(
                    boolean.Item);
            }

            if (value is PlantValue.PlantInt32 integer)
            {
                return ScalarValue.NewIntegerValue(
                    integer.Item);
            }

            var real = (PlantValue.PlantFloat32)value;

            return ScalarValue.NewRealValue(
                real.Item);
        }

        /// <summary>
        /// Converts back only when the scalar's case agrees with the declared port type, with no
        /// widening. IntegerValue 1 for a float32 port fails, and so does a real that is NaN or
        /// infinite. Every mismatch throws SILS_EINPUT_TYPE.
        /// </summary>
        public static PlantValue plantValue(
            PlantPortType kind,
            ScalarValue value)
        {
            if (kind.IsPlantBoolType &&
                value is ScalarValue.BooleanValue flag)
            {
                return PlantValue.NewPlantBool(
                    flag.Item);
            }

            if (kind.IsPlantInt32Type &&
                value is ScalarValue.IntegerValue integer)
            {
                return PlantValue.NewPlantInt32(
                    integer.Item);
            }

            if (kind.IsPlantFloat32Type &&
                value is ScalarValue.RealValue real &&
                float.IsFinite(real.Item))
            {
                return PlantValue.NewPlantFloat32(
                    real.Item);
            }

            var text =
                "Scalar does not match its declared Plant port";

            var message =
                "SILS_EINPUT_TYPE" + ": " + text;

            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// "input|output TYPE at "channel" body": the direction, the scalar type, the JSON-quoted
        /// channel and the rest of the statement.
        /// </summary>
        internal static readonly Regex ioRegex =
            new Regex("^\\s*(input|output)\\s+(bool|int32|float32)\\s+at\\s+(\"(?:[^\"\\\\]|\\\\.)*\")\\s*(.*)$", RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Gives access to the shared compiled ioRegex, so callers don't build a new Regex per
        /// statement.
        /// </summary>
        internal static Regex ioPattern =>
            ioRegex;

        /// <summary>The single binding an input test compiles against: "sample", typed as the port.</summary>
        internal static ScalarBinding sampleBinding(PlantPortType kind) =>
            kind.Tag switch
            {
                0 => new ScalarBinding("sample", "", "sample", "input", ScalarKind.BooleanKind, "bool"),
                1 => new ScalarBinding("sample", "", "sample", "input", ScalarKind.IntegerKind, "int32"),
                _ => new ScalarBinding("sample", "", "sample", "input", ScalarKind.RealKind, "float32"),
            };

        /// <summary>
        /// Splits one I/O statement into (direction, port type, channel, body). For `input bool at
        /// "X1" == true;` it returns ("input", PlantBoolType, "X1", "== true").
        /// </summary>
        internal static Tuple<
            string,
            PlantPortType,
            string,
            string> parseIo(
            string source)
        {
            var match = ioPattern.Match(source);

            if (!match.Success)
            {
                var outer =
                    "SILS_EUNSUPPORTED_IO" + ": " + source;

                throw new InvalidOperationException(outer);
            }

            // The regex only admits bool, int32 or float32, so parseKind cannot reject this group
            // here.
            var type =
                parseKind(match.Groups[2].Value);

            // The captured group still has its quotes and escapes, so it is decoded as a JSON
            // string. An escape JSON does not accept, such as \q, makes the deserializer throw.
            var channel = JsonSerializer.Deserialize<string>(
                match.Groups[3].Value)!;

            // A channel that decodes to empty or whitespace-only text is rejected, so every test
            // names a real map key.
            if (string.IsNullOrWhiteSpace(channel))
            {
                var initial =
                    "SILS_EBINDING" + ": " + "Empty channel";

                throw new InvalidOperationException(initial);
            }

            // TrimEnd removes every trailing semicolon, and the outer Trim calls drop spaces on
            // both sides of them. "== 3 ;;" becomes "== 3".
            var body = match.Groups[4].Value
                .Trim()
                .TrimEnd(';')
                .Trim();

            return Tuple.Create(
                match.Groups[1].Value,
                type,
                channel,
                body);
        }

        /// <summary>
        /// Rewrites the statement body as guard source over "sample" and compiles it. Both patterns
        /// are matched first, but the branches are chosen in this order: empty body on a bool port,
        /// closed range, comparison, otherwise SILS_EUNSUPPORTED_IO.
        /// </summary>
        internal static SilsInputTest inputTest(
            PlantPortType kind,
            string channel,
            string tail)
        {
            // The lazy bounds split at the first comma inside the brackets, so "in [0, 10]" gives
            // the bounds "0" and "10".
            var range = Regex.Match(
                tail,
                @"^in\s*\[\s*(.+?)\s*,\s*(.+?)\s*\]$",
                RegexOptions.Singleline);

            // Two-character operators are listed before "=", "<" and ">", so "<= 5" is read as
            // "<=" with operand "5", not "<" with operand "= 5".
            var compare = Regex.Match(
                tail,
                @"^(==|!=|<>|<=|>=|=|<|>)\s*(.+)$",
                RegexOptions.Singleline);

            string source;

            // A bare `input bool at "X"` tests for true. For int32 or float32 an empty body
            // matches neither pattern and throws.
            if (string.IsNullOrWhiteSpace(tail) &&
                kind.Equals(PlantPortType.PlantBoolType))
            {
                source = "sample == true";
            }
            else if (range.Success)
            {
                // The bounds are wrapped in parentheses so an expression bound keeps its own
                // grouping against the "and". "in [a+1, 10]" gives "sample >= (a+1) and sample <=
                // (10)".
                source =
                    "sample >= (" +
                    range.Groups[1].Value +
                    ") and sample <= (" +
                    range.Groups[2].Value +
                    ")";
            }
            else if (compare.Success)
            {
                var raw =
                    compare.Groups[1].Value;

                string op;

                // "=" and "<>" are normalized to "==" and "!=". "<> 3" becomes "sample != 3". All
                // other operators pass through unchanged.
                if (string.Equals(raw, "="))
                {
                    op = "==";
                }
                else if (string.Equals(raw, "<>"))
                {
                    op = "!=";
                }
                else
                {
                    op = raw;
                }

                source =
                    "sample " +
                    op +
                    " " +
                    compare.Groups[2].Value;
            }
            else
            {
                var message =
                    "SILS_EUNSUPPORTED_IO" + ": " +
                    "Input requires a typed comparison or closed range";

                throw new InvalidOperationException(message);
            }

            // The guard sees exactly one binding, "sample", typed after the port. Any other name
            // in the body makes compileGuard fail, and require throws.
            var bindings =
                FSharpList<ScalarBinding>.Cons(
                    sampleBinding(kind),
                    FSharpList<ScalarBinding>.Empty);

            var compiled =
                TypedInput.compileGuard(
                    "",
                    bindings,
                    source);

            return new SilsInputTest(
                channel,
                kind,
                require(compiled));
        }

        /// <summary>
        /// Linear search of an F# list for an exact, case-sensitive match. The empty list node has
        /// a null tail, which ends the loop with false.
        /// </summary>
        internal static bool containsMode<T>(
            string mode,
            T e,
            FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull == null)
                {
                    return false;
                }

                var node = xs1;
                var xs = node.TailOrNull;
                var x = node.HeadOrDefault;

                if (string.Equals(mode, x))
                {
                    return true;
                }

                xs1 = xs;
                continue;
            }
        }

        /// <summary>
        /// Reads the single "contact" spec from a list of spec lines. With none the result is "no",
        /// and with two or more it throws SILS_EBINDING.
        /// </summary>
        internal static string contact(
            FSharpList<string> specs)
        {
            var active = ListModule.Filter(
                FuncConvert.FromFunc(
                    (string x) => x.Trim().StartsWith("contact")),
                specs);

            if (active.TailOrNull == null)
            {
                return "no";
            }

            var l1 = active;

            if (l1.TailOrNull.TailOrNull != null)
            {
                var message =
                    "SILS_EBINDING" + ": " +
                    "Duplicate contact policy";

                throw new InvalidOperationException(message);
            }

            // Substring(8) skips the seven letters of "contact" plus the separator after them.
            // "contact nc;" becomes "nc".
            var value =
                l1.HeadOrDefault
                    .Trim()
                    .TrimEnd(';')
                    .Substring(8)
                    .Trim();

            // Only no, nc, rise and fall are accepted, and the check is case-sensitive. Anything
            // else throws SILS_ECAPABILITY.
            var allowed =
                FSharpList<string>.Cons(
                    "no",
                    FSharpList<string>.Cons(
                        "nc",
                        FSharpList<string>.Cons(
                            "rise",
                            FSharpList<string>.Cons(
                                "fall",
                                FSharpList<string>.Empty))));

            if (!containsMode(value, value, allowed))
            {
                var initial =
                    "SILS_ECAPABILITY" + ": " +
                    "Unsupported contact";

                throw new InvalidOperationException(initial);
            }

            return value;
        }

        /// <summary>
        /// Evaluates a compiled input test against current plant values. A missing channel throws
        /// SILS_INPUTS_REQUIRED with the channel name.
        /// </summary>
        public static bool test(
            FSharpMap<string, PlantValue> values,
            SilsInputTest input)
        {
            if (MapModule.TryFind(
                input.Channel,
                values) is not { } found)
            {
                var channel =
                    input.Channel;

                var initial =
                    "SILS_INPUTS_REQUIRED" + ": " + channel;

                throw new InvalidOperationException(initial);
            }

            var value = found.Value;
            // The round trip through plantValue checks that the value's case matches the test's
            // declared type and, for float32, that it is finite, before anything is evaluated.
            var converted =
                plantValue(input.ValueType, scalar(value));

            // The environment holds only "sample", the same single binding the predicate was
            // compiled against in inputTest.
            var bindings =
                MapModule.OfList(
                    FSharpList<Tuple<string, ScalarValue>>.Cons(
                        new Tuple<string, ScalarValue>(
                            "sample",
                            scalar(converted)),
                        FSharpList<Tuple<string, ScalarValue>>.Empty));

            return require(
                TypedInput.evaluateGuard(
                    bindings,
                    input.Predicate));
        }

        /// <summary>
        /// Resolves a Work reference to the Id of exactly one IR work. The reference is first
        /// normalized through the qualified-reference parser, or else by trimming and dropping
        /// trailing semicolons.
        /// </summary>
        internal static string resolveWork(
            ControlProjectIr ir,
            string systemName,
            string reference)
        {
            string id;

            var parsed =
                Melronor.Core.GuardExpressions
                    .tryParseQualifiedReference(reference);

            if (parsed is { } qualified)
            {
                id =
                    Melronor.Core.GuardExpressions
                        .referenceText(
                            qualified.Value);
            }
            else
            {
                id =
                    reference
                        .Trim()
                        .TrimEnd(';')
                        .Trim();
            }

            // With project P and system S, the reference "W" also matches a work whose QualifiedId
            // is "P.S.W".
            var qualifiedId =
                ir.ProjectName +
                "." +
                systemName +
                "." +
                id;

            var first =
                ListModule.Filter(
                    FuncConvert.FromFunc(
                        (IrWork w) =>
                            string.Equals(w.Id, id) ||
                            string.Equals(w.QualifiedId, qualifiedId)),
                    ir.Works);

            // The match succeeds only for a one-element list. Both no match and several matches
            // throw the same SILS_EIDENTITY "Ambiguous Work" error.
            if (first.TailOrNull != null &&
                first.TailOrNull.TailOrNull == null)
            {
                return first.HeadOrDefault.Id;
            }

            var outer =
                "Ambiguous Work: " + reference;

            var message =
                "SILS_EIDENTITY" + ": " + outer;

            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// The newline keeps the work id and the guard source apart inside one key.
        /// addExecutionGuard and guard build the same text inline, so all three must stay in step.
        /// </summary>
        internal static string guardKey(
            string workId,
            string source)
        {
            return workId + "\n" + source;
        }

        /// <summary>
        /// An absent expression yields the caller's fallback. Otherwise the precompiled expression
        /// stored under the work id and source is evaluated with the IR language version and the
        /// given environment.
        /// </summary>
        public static bool guard(
            SilsProgram program,
            FSharpMap<string, ScalarValue> environment,
            IrWork work,
            bool fallback,
            FSharpOption<string> expression)
        {
            if (expression is not { } some)
            {
                return fallback;
            }

            var source = some.Value;

            return require(
                TypedInput.evaluateExecutionGuard(
                    program.Ir.LanguageVersion,
                    environment,
                    program.Guards[
                        work.Id + "\n" + source]));
        }

        /// <summary>
        /// True only when every effective interlock of the work evaluates to true, and an empty
        /// interlock list gives true. Each interlock expression is looked up under the Id of the
        /// work paired with it, so the compile pass must have registered it under that same work.
        /// </summary>
        public static bool interlocksOk(
            SilsProgram program,
            FSharpMap<string, ScalarValue> environment,
            IrWork work)
        {
            return ListModule.ForAll(
                FuncConvert.FromFunc(
                    (Tuple<IrWork, IrInterlockSpec> item) =>
                        guard(
                            program,
                            environment,
                            item.Item1,
                            false,
                            FSharpOption<string>.Some(item.Item2.Expr))),
                IrSafetyInterlock
                    .effectiveWorkInterlocks(
                        program.Ir,
                        work));
        }

        /// <summary>
        /// Same exact, case-sensitive list search as containsMode.
        /// </summary>
        internal static bool containsValue<T>(
            string value,
            T e,
            FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull == null)
                {
                    return false;
                }

                var node = xs1;
                var xs = node.TailOrNull;
                var x = node.HeadOrDefault;

                if (string.Equals(value, x))
                {
                    return true;
                }

                xs1 = xs;
                continue;
            }
        }

        /// <summary>
        /// Compiles one execution guard in the work's input scope and appends it under the key work
        /// id, newline, source. Nothing is added for a missing expression. A compile error throws
        /// through require, and repeated keys are appended again rather than merged.
        /// </summary>
        internal static void addExecutionGuard(
            ControlProjectIr ir,
            FSharpList<ScalarBinding> bindings,
            List<Tuple<
                string,
                ScalarExpression>> guards,
            IrWork w,
            FSharpOption<string> expression)
        {
            if (expression is not { } some)
            {
                return;
            }

            var guard = some.Value;

            guards.Add(
                new Tuple<
                    string,
                    ScalarExpression>(
                    w.Id + "\n" + guard,
                    require(
                        TypedInput.compileExecutionGuard(
                            ir.LanguageVersion,
                            IrInputBindings.workScope(w),
                            bindings,
                            guard))));
        }

        /// <summary>
        /// Passes only when the channel is a declared input port whose value type equals the
        /// test's. A missing channel and a type difference both throw the same SILS_EBINDING
        /// mismatch.
        /// </summary>
        internal static void checkInputPort(
            FSharpMap<string, PlantPort> inputs,
            SilsInputTest i)
        {
            if (MapModule.TryFind(
                    i.Channel,
                    inputs) is { } found &&
                found.Value.ValueType.Equals(i.ValueType))
            {
                return;
            }

            var outer =
                "Input type/direction/port mismatch: " +
                i.Channel;

            var message =
                "SILS_EBINDING" + ": " + outer;

            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// Depth-first search from current toward the binding's terminal work. It follows the
        /// targets of every edge group selected by the du predicate built from current.
        /// </summary>
        internal static bool reachesConveyor(
            FSharpList<IrEdgeGroup> edges,
            SilsProductBinding b,
            FSharpSet<string> seen,
            string current)
        {
            // The terminal check runs before the seen check, so the terminal counts as reached
            // even if it is already in the set.
            if (string.Equals(current, b.TerminalWorkId))
            {
                return true;
            }

            if (SetModule.Contains(current, seen))
            {
                return false;
            }

            // The seen set grows per path rather than globally. A cycle ends its branch with
            // false, but a work reachable along several paths may be explored once for each of
            // them.
            return ListModule.Exists(
                FuncConvert.FromFunc(
                    (Melronor.Core.EndpointItem endpoint) =>
                        reachesConveyor(edges, b, seen.Add(current), endpoint.Ref)),
                ListModule.Collect<IrEdgeGroup, Melronor.Core.EndpointItem>(
                    FuncConvert.FromFunc(
                        (IrEdgeGroup g) => g.Targets),
                    ListModule.Filter(
                        FuncConvert.FromFunc(
                            (IrEdgeGroup g) =>
                                ListModule.Exists(
                                    new du(current),
                                    g.Sources)),
                        edges)));
        }

        /// <summary>
        /// Same exact, case-sensitive list search as containsMode.
        /// </summary>
        internal static bool containsEntry<T>(
            string value,
            T e,
            FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull == null)
                {
                    return false;
                }

                var node = xs1;
                var xs = node.TailOrNull;
                var x = node.HeadOrDefault;

                if (string.Equals(value, x))
                {
                    return true;
                }

                xs1 = xs;
                continue;
            }
        }

        /// <summary>
        /// Walks a strict one-to-one chain from current to the binding's terminal work and returns
        /// every work visited, terminal included. For A to B to C with terminal C, starting with an
        /// empty set, the result is {A, B, C}.
        /// </summary>
        internal static FSharpSet<string> followRoute(
            FSharpList<IrEdgeGroup> edges,
            SilsProductionBinding b,
            FSharpSet<string> seen,
            string current)
        {
            while (true)
            {
                if (string.Equals(
                    current,
                    b.TerminalWorkId))
                {
                    return seen.Add(current);
                }

                // Revisiting a work, or starting from one already in the supplied set, throws
                // "Cyclic product route" instead of looping.
                if (SetModule.Contains(
                    current,
                    seen))
                {
                    var message1 =
                        "SILS_EPRODUCTION" + ": " +
                        "Cyclic product route";

                    throw new InvalidOperationException(message1);
                }

                var matches = ListModule.Filter(
                    FuncConvert.FromFunc(
                        (IrEdgeGroup g) =>
                            ListModule.Exists(
                                new du(current),
                                g.Sources)),
                    edges);

                // Zero or several edge groups leaving the current work mean no single declared
                // path, so the loop exits to the error below.
                if (matches.TailOrNull == null ||
                    matches.TailOrNull.TailOrNull != null)
                {
                    break;
                }

                var group = matches.HeadOrDefault;

                // The chosen group must join exactly one source to one target, which also makes
                // the Head call below safe.
                if (group.Targets.Length != 1 ||
                    group.Sources.Length != 1)
                {
                    break;
                }

                var target = matches.HeadOrDefault.Targets.Head;

                seen = seen.Add(current);
                current = target.Ref;
                continue;
            }

            var message2 =
                "SILS_EPRODUCTION" + ": " +
                "One declared one-to-one transfer path " +
                "from Entry to Terminal required";

            throw new InvalidOperationException(message2);
        }

        /// <summary>
        /// Returns the first lane in list order whose Id matches exactly. When none matches it
        /// throws SILS_EPRODUCTION "Unknown conveyor".
        /// </summary>
        internal static PlantConveyor findConveyor(
            FSharpList<PlantConveyor> lanes,
            string id)
        {
            if (ListModule.TryFind(
                FuncConvert.FromFunc(
                    (PlantConveyor l) =>
                        string.Equals(l.Id, id)),
                lanes) is not { } some)
            {
                var message =
                    "SILS_EPRODUCTION" + ": " +
                    "Unknown conveyor";

                throw new InvalidOperationException(message);
            }

            return some.Value;
        }
    }
}
