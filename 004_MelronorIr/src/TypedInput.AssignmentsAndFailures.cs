/*
 * Builds scalar field metadata from declaration text and applies token assignment patches to a
 * value map. A field declaration is split at its first '=' into a kind and a default expression.
 * The default is parsed, evaluated against an empty environment and validated against the field,
 * and each failure is recorded on the field rather than thrown. Assignment patches all go through
 * one shared routine that takes compile and evaluate functions, so the plain and
 * language-versioned entry points differ only in the pair they pass. consumeCompletion wraps the
 * plain path with a receipt map keyed by completion ID, so replaying an ID with the same patch
 * applies nothing and reusing it with a changed patch is refused.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

#nullable enable

namespace Melronor.Ir
{
    /// <summary>Deterministic typed input patch context.</summary>
    public static partial class TypedInput
    {
        /// <summary>
        /// Field metadata from a declaration's type text, which may carry its default after the
        /// first '=' ("int32 = 3").
        /// </summary>
        public static IrScalarField fieldMetadata(string rawName, string rawType)
        {
            // Only the first '=' splits the text; any later '=' stays in the default, so "text =
            // a=b" yields the default text "a=b".
            int splitIndex = rawType.IndexOf('=');
            // A null option is F#'s None, meaning no default; for example "int32 = 3" passes Some
            // "3".
            return fieldMetadataWithDefault(rawName, rawType, splitIndex < 0 ? null : FSharpOption<string>.Some(rawType.Substring(splitIndex + 1).Trim()));
        }

        internal static IrScalarField fieldMetadataWithDefault(string rawName, string rawType, FSharpOption<string> defaultText)
        {
            var errors = new ListCollector<TypedInputError>();
            // A name prefixed with "exclude " marks the field optional; Substring(8) drops exactly
            // that eight-character prefix before trimming.
            var optional = rawName.StartsWith("exclude ", StringComparison.Ordinal);
            var name = optional ? rawName.Substring(8).Trim() : rawName;
            var splitIndex = rawType.IndexOf('=');
            // The kind text is taken from rawType itself, before its first '=', whatever
            // defaultText holds; "= 3" gives an empty kind text.
            var kindText = (splitIndex < 0 ? rawType : rawType.Substring(0, splitIndex)).Trim();
            FSharpResult<ScalarValue, TypedInputError>? defaultResult = null;
            if (defaultText != null)
            {
                // The default is evaluated with an empty environment, so it cannot refer to other
                // fields. A parse or evaluation error is rebuilt with the default text as its last
                // field, so the error points at that text.
                var parsedDefault = parse(defaultText.Value);
                var evaluatedDefault = parsedDefault.IsOk ? evaluate(MapModule.Empty<string, ScalarValue>(), parsedDefault.ResultValue) : FSharpResult<ScalarValue, TypedInputError>.NewError(parsedDefault.ErrorValue);
                defaultResult = evaluatedDefault.IsOk ? evaluatedDefault : FSharpResult<ScalarValue, TypedInputError>.NewError(new TypedInputError(evaluatedDefault.ErrorValue.Code, evaluatedDefault.ErrorValue.Message, evaluatedDefault.ErrorValue.Reference, defaultText.Value));
            }
            var defaultValue = defaultResult.HasValue && defaultResult.Value.IsOk ? FSharpOption<ScalarValue>.Some(defaultResult.Value.ResultValue) : null;
            // An empty kind is inferred from the evaluated default; with no usable default,
            // inferredKind stays null and TYPED_INPUT_UNSUPPORTED_TYPE is added below. For
            // example, "= 3" takes its kind from the value 3.
            var inferredKind = string.Equals(kindText, "")
                ? (defaultValue == null ? null : kindOf(defaultValue.Value))
                : parseKind(kindText);
            // A failed default is recorded but not fatal: the field is still built, with
            // defaultValue left null.
            if (defaultResult.HasValue && defaultResult.Value.IsError) errors.Add(defaultResult.Value.ErrorValue);
            if (inferredKind == null) errors.Add(new TypedInputError("TYPED_INPUT_UNSUPPORTED_TYPE", "Unknown or uninferred scalar type", name, rawType));
            var metadataErrors = errors.Close();
            var parsed = new IrScalarField(name, inferredKind, defaultValue, optional, rawName, rawType, metadataErrors);
            // Without a default there is nothing left to validate, so this first build is final.
            if (defaultValue == null) return parsed;
            // The default is checked against the field just built, including its kind. On success
            // the validated value replaces the raw one; otherwise the raw default is kept and the
            // validation error is appended after the metadata errors.
            var defaultError = validateFieldValue(parsed, defaultValue.Value);
            return defaultError.IsOk ? new IrScalarField(name, inferredKind, FSharpOption<ScalarValue>.Some(defaultError.ResultValue), optional, rawName, rawType, metadataErrors) : new IrScalarField(name, inferredKind, defaultValue, optional, rawName, rawType, ListModule.Append(metadataErrors, FSharpList<TypedInputError>.Cons(defaultError.ErrorValue, FSharpList<TypedInputError>.Empty)));
        }

        /// <summary>
        /// Lists the names an expression refers to, with the left operand's names before the
        /// right's and duplicates kept. Unary nodes are handled by looping on their operand instead
        /// of recursing, binary nodes recurse on both sides, and any other node contributes
        /// nothing.
        /// </summary>
        internal static FSharpList<string> dry(ScalarExpression e)
        {
            while (true)
            {
                switch (e)
                {
                    case ScalarExpression.ScalarReference reference:
                        return FSharpList<string>.Cons(reference.item, FSharpList<string>.Empty);
                    case ScalarExpression.ScalarBoundReference reference:
                        return FSharpList<string>.Cons(reference.item1, FSharpList<string>.Empty);
                    case ScalarExpression.ScalarUnary unary:
                        e = unary.item2;
                        break;
                    case ScalarExpression.ScalarBinary binary:
                        return ListModule.Append(dry(binary.item2), dry(binary.item3));
                    default:
                        return FSharpList<string>.Empty;
                }
            }
        }
        /// <summary>
        /// The compile function is curried over scope, bindings and expression text, and the
        /// evaluate function over an environment and a compiled expression, so callers choose the
        /// language rules.
        /// </summary>
        internal static FSharpResult<TokenAssignmentPatch, TypedInputError> assignmentsWith(FSharpFunc<string, FSharpFunc<FSharpList<ScalarBinding>, FSharpFunc<string, FSharpResult<ScalarExpression, TypedInputError>>>> compileExpression, FSharpFunc<FSharpMap<string, ScalarValue>, FSharpFunc<ScalarExpression, FSharpResult<ScalarValue, TypedInputError>>> evaluateExpression, string scope, FSharpList<ScalarBinding> bindings, FSharpList<IrScalarField> fields, FSharpList<Melronor.Core.TokenAssignOp> operations, FSharpMap<string, ScalarValue> environment, FSharpMap<string, ScalarValue> values)
        {
            // Repeated fields are rejected instead of guessing before the ordered visible-field semantics are specified.
            if (ListModule.Exists(FuncConvert.FromFunc((Tuple<string, int> item) => item.Item2 > 1), ListModule.CountBy(FuncConvert.FromFunc((Melronor.Core.TokenAssignOp operation) => operation.Field), operations))) return FSharpResult<TokenAssignmentPatch, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_ASSIGNMENT_SEQUENCE_UNSUPPORTED", "Ordered repeated-field assignment semantics are not implemented by this bounded patch evaluator", "", ""));
            // Overlays values onto environment, so a name present in both takes its entry from
            // values; environment {a=0, b=2} with values {a=1} gives {a=1, b=2}.
            var boundEnvironment = MapModule.Fold(FuncConvert.FromFunc((FSharpMap<string, ScalarValue> acc, string name, ScalarValue value) => acc.Add(name, value)), environment, values);
            // Folds in operation order and stops at the first failure: once acc is an error it is
            // passed through unchanged, so later operations are neither compiled nor evaluated.
            var result = ListModule.Fold(FuncConvert.FromFunc((FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError> acc, Melronor.Core.TokenAssignOp operation) =>
            {
                if (acc.IsError) return acc;
                var compiled = compileExpression.Invoke(scope).Invoke(bindings).Invoke(operation.ExprText);
                if (compiled.IsError) return FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError>.NewError(compiled.ErrorValue);
                // Every operation is evaluated against the same boundEnvironment, not against acc,
                // so an expression does not see fields written by earlier operations in this list.
                var evaluated = evaluateExpression.Invoke(boundEnvironment).Invoke(compiled.ResultValue);
                // The accumulator holds only assigned fields; its keys are unique because repeated
                // fields were rejected above.
                return evaluated.IsOk ? FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError>.NewOk(acc.ResultValue.Add(operation.Field, evaluated.ResultValue)) : FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError>.NewError(evaluated.ErrorValue);
            }), FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError>.NewOk(MapModule.Empty<string, ScalarValue>()), operations);
            if (result.IsError) return FSharpResult<TokenAssignmentPatch, TypedInputError>.NewError(result.ErrorValue);
            var finalEnvironment = result.ResultValue;
            // The returned values are the input values with assigned fields overwritten, and the
            // write mask is exactly the set of assigned names. With values {a=1} and one operation
            // for c, the result holds a and c and the mask is {c}.
            return FSharpResult<TokenAssignmentPatch, TypedInputError>.NewOk(new TokenAssignmentPatch(MapModule.Fold(FuncConvert.FromFunc((FSharpMap<string, ScalarValue> acc, string name, ScalarValue value) => acc.Add(name, value)), values, finalEnvironment), new FSharpSet<string>(SeqModule.Map(FuncConvert.FromFunc((Tuple<string, ScalarValue> pair) => pair.Item1), MapModule.ToSeq(finalEnvironment)))));
        }
        /// <summary>Compiles and applies assignments in operation order.</summary>
        public static FSharpResult<TokenAssignmentPatch, TypedInputError> assignments(string scope, FSharpList<ScalarBinding> bindings, FSharpList<IrScalarField> fields, FSharpList<Melronor.Core.TokenAssignOp> operations, FSharpMap<string, ScalarValue> environment, FSharpMap<string, ScalarValue> values)
        {
            // Uses compile and evaluate as the compile and evaluate steps.
            return assignmentsWith(FuncConvert.FromFunc((string compileScope, FSharpList<ScalarBinding> compileBindings, string text) => compile(compileScope, compileBindings, text)), FuncConvert.FromFunc((FSharpMap<string, ScalarValue> evaluationEnvironment, ScalarExpression expression) => evaluate(evaluationEnvironment, expression)), scope, bindings, fields, operations, environment, values);
        }
        public static FSharpResult<TokenAssignmentPatch, TypedInputError> assignmentsExecution(string languageVersion, string scope, FSharpList<ScalarBinding> bindings, FSharpList<IrScalarField> fields, FSharpList<Melronor.Core.TokenAssignOp> operations, FSharpMap<string, ScalarValue> environment, FSharpMap<string, ScalarValue> values)
        {
            // Same patch behaviour, but languageVersion is captured in both closures, so
            // compileExecution and evaluateExecution run for that version.
            return assignmentsWith(FuncConvert.FromFunc((string compileScope, FSharpList<ScalarBinding> compileBindings, string text) => compileExecution(languageVersion, compileScope, compileBindings, text)), FuncConvert.FromFunc((FSharpMap<string, ScalarValue> selectedEnvironment, ScalarExpression expression) => evaluateExecution(languageVersion, selectedEnvironment, expression)), scope, bindings, fields, operations, environment, values);
        }

        /// <summary>Applies assignments once; a repeated completion ID must carry the same receipt.</summary>
        public static FSharpResult<AssignmentApplication, TypedInputError> consumeCompletion(string completionId, string scope, FSharpList<ScalarBinding> bindings, FSharpList<IrScalarField> fields, FSharpList<Melronor.Core.TokenAssignOp> operations, FSharpMap<string, ScalarValue> environment, FSharpMap<string, ScalarValue> values, FSharpMap<string, string> receipts)
        {
            // Blank or whitespace-only IDs are refused before any receipt lookup.
            if (string.IsNullOrWhiteSpace(completionId)) return FSharpResult<AssignmentApplication, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_COMPLETION_ID", "A run-scoped completion ID is required", "", ""));
            // The receipt fingerprint is JSON of the bindings, each field's name and raw type,
            // each operation's field and expression text, and the scope. Bindings are sorted
            // first, so their order does not matter, but field and operation order does.
            // Environment and values are not part of the fingerprint.
            var canonical = JsonSerializer.Serialize(new
            {
                Bindings = ListModule.Sort(ListModule.Map(FuncConvert.FromFunc((ScalarBinding binding) => Tuple.Create(binding.QualifiedName, binding.Scope, binding.Name, binding.Category, binding.Kind.ToString(), binding.DeclaredTypeName)), bindings)),
                Fields = ListModule.Map(FuncConvert.FromFunc((IrScalarField field) => Tuple.Create(field.Name, field.RawTypeName)), fields),
                Operations = ListModule.Map(FuncConvert.FromFunc((Melronor.Core.TokenAssignOp operation) => Tuple.Create(operation.Field, operation.ExprText)), operations),
                scope
            });
            var existing = MapModule.TryFind(completionId, receipts);
            // A known ID with a matching fingerprint returns the values and receipts unchanged,
            // with an empty write mask and false, so nothing is applied twice; a different
            // fingerprint gives TYPED_INPUT_RECEIPT_CONFLICT.
            if (existing != null) return existing.Value == canonical ? FSharpResult<AssignmentApplication, TypedInputError>.NewOk(new AssignmentApplication(values, SetModule.Empty<string>(), receipts, false)) : FSharpResult<AssignmentApplication, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_RECEIPT_CONFLICT", "Completion ID was reused with a different schema/assignment patch", completionId, ""));
            var applied = assignments(scope, bindings, fields, operations, environment, values);
            // A failed application records no receipt, so the same ID can be tried again.
            if (applied.IsError) return FSharpResult<AssignmentApplication, TypedInputError>.NewError(applied.ErrorValue);
            // The receipt map is immutable, so the caller must keep the returned map, which now
            // maps the ID to its fingerprint; true marks a fresh application.
            return FSharpResult<AssignmentApplication, TypedInputError>.NewOk(new AssignmentApplication(applied.ResultValue.Values, applied.ResultValue.WriteMask, receipts.Add(completionId, canonical), true));
        }

        /// <summary>
        /// Exception carrying a TypedInputError in Data0. Equality and hashing depend only on that
        /// payload, so two instances with equal errors are equal whatever their stack traces.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
        internal class InputFailure : Exception, IStructuralEquatable
        {
            internal InputFailure(TypedInputError data0) { Data0 = data0; }
            internal InputFailure() : base() { }
            protected InputFailure(SerializationInfo info, StreamingContext context) : base(info, context) { }
            internal TypedInputError Data0 { get; }
            /// <summary>
            /// The message is the %+A rendering of the whole exception, not the payload's own
            /// message.
            /// </summary>
            public override string Message => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<InputFailure, string>, Unit, string, string, InputFailure>("%+A")).Invoke(this);
            public int GetHashCode(IEqualityComparer comp) => -1640531527 + Data0.GetHashCode(comp);
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            internal bool Equals(Exception obj, IEqualityComparer comp) { return obj is InputFailure failure && Data0.Equals(failure.Data0, comp); }
            /// <summary>
            /// Non-exception objects compare unequal; exceptions of other types fail the
            /// InputFailure check in the typed overload.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) => obj is Exception ex ? Equals(ex, comp) : false;
            internal bool Equals(Exception obj) { return obj is InputFailure failure && Data0.Equals(failure.Data0); }
            public override bool Equals(object obj) => obj is Exception ex ? Equals(ex) : false;
        }

        internal partial class Lexeme
        {
            /// <summary>
            /// Case tag for the lexeme union: tags 0 to 3 are the string-carrying cases built by
            /// the New* factories, and tags 4 to 11 are the cases without a payload.
            /// </summary>
            internal readonly int _tag;
            /// <summary>
            /// Each case without a payload is one shared instance, so every Left lexeme is the same
            /// object and the tag alone tells the cases apart.
            /// </summary>
            internal static readonly Lexeme _unique_Left = new Lexeme(4);
            internal static readonly Lexeme _unique_Right = new Lexeme(5);
            internal static readonly Lexeme _unique_LeftBracket = new Lexeme(6);
            internal static readonly Lexeme _unique_RightBracket = new Lexeme(7);
            internal static readonly Lexeme _unique_LeftBrace = new Lexeme(8);
            internal static readonly Lexeme _unique_RightBrace = new Lexeme(9);
            internal static readonly Lexeme _unique_Comma = new Lexeme(10);
            internal static readonly Lexeme _unique_End = new Lexeme(11);

            internal Lexeme(int _tag) { this._tag = _tag; }
            /// <summary>
            /// String-carrying cases are subclass instances; the Is* properties test Tag, so they
            /// work the same for these as for the shared singletons.
            /// </summary>
            internal static Lexeme NewNumber(string item) { return new Number(item); }
            internal bool IsNumber => Tag == 0;
            internal static Lexeme NewText(string item) { return new Text(item); }
            internal bool IsText => Tag == 1;
            internal static Lexeme NewName(string item) { return new Name(item); }
            internal bool IsName => Tag == 2;
            internal static Lexeme NewOperator(string item) { return new Operator(item); }
            internal bool IsOperator => Tag == 3;
            internal static Lexeme Left => _unique_Left;
            internal bool IsLeft => Tag == 4;
            internal static Lexeme Right => _unique_Right;
            internal bool IsRight => Tag == 5;
        }
    }
}
