/*
 * Supplies small function objects, in F# function form, that HostStateModule uses to check
 * tool-call arguments held in JSON objects. Predicates filter key names against an allowed set or
 * the required-field rules, and selectors pull a key or part of a tuple out of a result. Two
 * validators map each JSON key/value pair to an optional error tuple: one checks JSON types
 * through HostState.strictCheckJsonArgType, the other checks string values against
 * HostMcpSpecs.enumValuesForArg. A null (None) result means the pair passed or was skipped. The
 * curried wrappers pass string arguments one at a time to an inner function and wrap each partial
 * result so that later arguments go through the same forwarding.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
    internal sealed partial class PackedKeySetAdder : OptimizedClosures.FSharpFunc<FSharpSet<string>, string, FSharpSet<string>>
    {
        /// <summary>
        /// Returns a new set containing k, leaving s unchanged because F# sets are immutable, so it
        /// can serve as a fold step; adding a key already present gives an equal set.
        /// </summary>
        public override FSharpSet<string> Invoke(FSharpSet<string> s, string k) { return s.Add(k); }
        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly HostStateModule.PackedKeySetAdder Instance = new HostStateModule.PackedKeySetAdder();
    }

    /// <summary>
    /// Captures the allowed set and answers true for keys outside it, so filtering a key list with
    /// it leaves only the disallowed keys; with {"a","b"}, "c" gives true and "a" gives false.
    /// </summary>
    internal sealed class NotAllowedPredicate(Microsoft.FSharp.Collections.FSharpSet<string> allowedSet) : FSharpFunc<string, bool>
    {
        public override bool Invoke(string k) { return !allowedSet.Contains(k); }
    }

    /// <summary>
    /// Projects a JSON object entry to its property name, dropping the node.
    /// </summary>
    internal sealed class KeyValueKeySelector : FSharpFunc<System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode>, string>
    {
        public override string Invoke(System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode> kv) { return kv.Key; }
        internal static readonly HostStateModule.KeyValueKeySelector Instance = new HostStateModule.KeyValueKeySelector();
    }

    /// <summary>
    /// Picks the first element of a string triple, such as the key from the (key, type, error)
    /// triples that TypedArgValidator yields.
    /// </summary>
    internal sealed class TupleFirstSelector : FSharpFunc<System.Tuple<string, string, string>, string>
    {
        public override string Invoke(System.Tuple<string, string, string> tupledArg) { return tupledArg.Item1; }
        internal static readonly HostStateModule.TupleFirstSelector Instance = new HostStateModule.TupleFirstSelector();
    }

    /// <summary>
    /// Calls Inner with the single string and returns its result unchanged.
    /// </summary>
    internal sealed class StringFunctionWrapper(FSharpFunc<string, string> Inner) : FSharpFunc<string, string>
    {
        public override string Invoke(string value) { return Inner.Invoke(value); }
    }

    internal sealed class CurriedStringFunctionWrapper2(FSharpFunc<string, FSharpFunc<string, string>> Inner) : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Applies Inner to the first string and wraps the partial function it returns, so the
        /// second string also passes through a forwarder; the final result equals Inner applied to
        /// both strings.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value) { FSharpFunc<string, string> next = Inner.Invoke(value); return new HostStateModule.StringFunctionWrapper(next); }
    }

    internal sealed class CurriedStringFunctionWrapper3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner) : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        /// <summary>
        /// Three-argument form: each Invoke takes one string and steps down to the next smaller
        /// wrapper until StringFunctionWrapper makes the last call.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value) { FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value); return new HostStateModule.CurriedStringFunctionWrapper2(next); }
    }

    internal sealed class IsPrintableAsciiChar : FSharpFunc<char, bool>
    {
        /// <summary>
        /// Accepts '!' through '~', the visible ASCII range, so space, control characters and
        /// non-ASCII fail; 'A' gives true and ' ' gives false.
        /// </summary>
        public override bool Invoke(char c) { return c >= '!' && c <= '~'; }
        internal static readonly HostStateModule.IsPrintableAsciiChar Instance = new HostStateModule.IsPrintableAsciiChar();
    }

    internal sealed class JsonKeyExistsPredicate(System.Text.Json.Nodes.JsonObject pEff) : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Delegates to HasNonBlankValue for key k in the captured pEff, so it reports whether
        /// HasNonBlankValue finds a value there, not merely whether the key exists.
        /// </summary>
        public override bool Invoke(string k) { return HostStateModule.HasNonBlankValue(pEff, k); }
    }

    internal sealed class ArgNotRejectedPredicate(string op, System.Text.Json.Nodes.JsonObject pEff, bool isLibraryDownloadOp, FSharpFunc<string, bool> hasNonEmptyStr) : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Negates HasRequiredField for the required name r, passing op, pEff, isLibraryDownloadOp
        /// and hasNonEmptyStr through unchanged; filtering required names with it keeps those
        /// HasRequiredField rejects.
        /// </summary>
        public override bool Invoke(string r) { return !HostStateModule.HasRequiredField(op, pEff, isLibraryDownloadOp, hasNonEmptyStr, r); }
    }

    internal sealed class StringFunctionForwarder(FSharpFunc<string, string> Inner) : FSharpFunc<string, string>
    {
        public override string Invoke(string value) { return Inner.Invoke(value); }
    }

    internal sealed class CurriedStringFunctionForwarder(FSharpFunc<string, FSharpFunc<string, string>> Inner) : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Applies Inner to the first string and wraps the resulting one-argument function in a
        /// StringFunctionForwarder for the second.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value) { FSharpFunc<string, string> next = Inner.Invoke(value); return new HostStateModule.StringFunctionForwarder(next); }
    }

    internal sealed class TupleToPairSelector : FSharpFunc<System.Tuple<string, string, string>, System.Tuple<string, string>>
    {
        /// <summary>
        /// Drops the third element, turning ("k", "string", "msg") into ("k", "string").
        /// </summary>
        public override System.Tuple<string, string> Invoke(System.Tuple<string, string, string> tupledArg) { return new System.Tuple<string, string>(tupledArg.Item1, tupledArg.Item2); }
        internal static readonly HostStateModule.TupleToPairSelector Instance = new HostStateModule.TupleToPairSelector();
    }

    /// <summary>
    /// Maps one argument entry to None when it is absent, exempt, untyped or well typed, and
    /// otherwise to Some (key, expected type name, error text).
    /// </summary>
    internal sealed class TypedArgValidator : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, string, string>>>
    {
        /// <summary>
        /// Supplies strictCheckJsonArgType; this field and the two below must be set before Invoke
        /// runs.
        /// </summary>
        public HostStateModule.HostState @this;
        /// <summary>
        /// Operation name, passed to the type check and used to decide the rtScans exemption.
        /// </summary>
        public string op;
        /// <summary>
        /// Expected type name for each argument key; keys missing from it are not type checked
        /// here.
        /// </summary>
        public FSharpMap<string, string> argTypeMap;

        public override FSharpOption<Tuple<string, string, string>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            // A JSON null value is skipped and never yields a type error.
            if (kv.Value == null)
            {
                return null;
            }
            // rtScans is exempt from type checking only for melronor.verify.run and
            // melronor.verify.status; for every other op it is checked against argTypeMap like any
            // other key.
            if (string.Equals(kv.Key, "rtScans") && (string.Equals(op, "melronor.verify.run") || string.Equals(op, "melronor.verify.status")))
            {
                return null;
            }
            // TryFind gives None for a key that has no declared type, which ends the check.
            FSharpOption<string> expectedType = MapModule.TryFind(kv.Key, argTypeMap);
            if (expectedType == null)
            {
                return null;
            }
            string typeName = expectedType.Value;
            FSharpResult<Unit, string> check = this.@this.strictCheckJsonArgType(op, kv.Key, typeName, kv.Value);
            // Only an Error result produces a report; any Ok result means the value matched
            // typeName.
            if (!check.IsError)
            {
                return null;
            }
            // The error text from the check becomes the third element, giving a triple such as
            // (key, typeName, message).
            return FSharpOption<Tuple<string, string, string>>.Some(new Tuple<string, string, string>(kv.Key, typeName, check.ErrorValue));
        }
    }

    internal sealed class OrdinalIgnoreCaseEquals(string normalized) : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Ordinal comparison that ignores case, so "Fast" matches an allowed "fast".
        /// </summary>
        public override bool Invoke(string av) { return string.Equals(av, normalized, StringComparison.OrdinalIgnoreCase); }
    }

    /// <summary>
    /// Maps one argument entry to None when it passes or is not enum constrained, and otherwise to
    /// Some (key, raw value, allowed values).
    /// </summary>
    internal sealed class EnumValueArgValidator(string op, Melronor.Host.HostMcpSpecs.ToolSpec spec) : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, string, FSharpList<string>>>>
    {
        public override FSharpOption<Tuple<string, string, FSharpList<string>>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            if (kv.Value == null)
            {
                return null;
            }
            // A key with no enum list for this op is not constrained by this check.
            FSharpOption<FSharpList<string>> allowed = HostMcpSpecs.enumValuesForArg(op, kv.Key);
            if (allowed == null)
            {
                return null;
            }
            FSharpList<string> allowedValues = allowed.Value;
            JsonValue jsonValue = kv.Value as JsonValue;
            // Only JSON string values are compared; numbers, booleans, arrays and objects are left
            // alone here.
            if (jsonValue == null || jsonValue.GetValueKind() != JsonValueKind.String)
            {
                return null;
            }
            string raw = jsonValue.GetValue<string>();
            string trimmed = raw.Trim();
            // A blank or whitespace-only value passes unless ListHasItem finds the key in
            // spec.RequiredArgsValue; a blank required value goes on to the comparison and fails
            // unless an allowed value matches it.
            if (string.IsNullOrEmpty(trimmed) && !HostStateModule.ListHasItem(kv.Key, kv.Key, spec.RequiredArgsValue))
            {
                return null;
            }
            // The trimmed value is normalized for this op and key before comparing, so a value
            // like " FAST " can match "fast" after trimming.
            string normalized = HostStateModule.NormalizeArgument(op, kv.Key, trimmed);
            if (ListModule.Exists(new HostStateModule.OrdinalIgnoreCaseEquals(normalized), allowedValues))
            {
                return null;
            }
            // Reports the raw untrimmed value, so the message shows exactly what the caller sent
            // rather than the normalized form.
            return FSharpOption<Tuple<string, string, FSharpList<string>>>.Some(new Tuple<string, string, FSharpList<string>>(kv.Key, raw, allowedValues));
        }
    }

    internal sealed class StringFunctionAdapter(FSharpFunc<string, string> Inner) : FSharpFunc<string, string>
    {
        public override string Invoke(string value) { return Inner.Invoke(value); }
    }

    internal sealed class CurriedStringFunctionAdapter3(FSharpFunc<string, FSharpFunc<string, string>> Inner) : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public override FSharpFunc<string, string> Invoke(string value) { FSharpFunc<string, string> next = Inner.Invoke(value); return new HostStateModule.StringFunctionAdapter(next); }
    }

    internal sealed class CurriedStringFunctionAdapter2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner) : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value) { FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value); return new HostStateModule.CurriedStringFunctionAdapter3(next); }
    }

    /// <summary>
    /// Four-argument chain: each Invoke takes one string and wraps the rest in
    /// CurriedStringFunctionAdapter2, then CurriedStringFunctionAdapter3, then
    /// StringFunctionAdapter, which makes the final call.
    /// </summary>
    internal sealed class CurriedStringFunctionAdapter4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner) : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value) { FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(value); return new HostStateModule.CurriedStringFunctionAdapter2(next); }
    }

    internal sealed class StringFunctionAdapter2(FSharpFunc<string, string> Inner) : FSharpFunc<string, string>
    {
        public override string Invoke(string value) { return Inner.Invoke(value); }
    }

    internal sealed class CurriedStringFunctionAdapter1(FSharpFunc<string, FSharpFunc<string, string>> Inner) : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public override FSharpFunc<string, string> Invoke(string value) { FSharpFunc<string, string> next = Inner.Invoke(value); return new HostStateModule.StringFunctionAdapter2(next); }
    }

    internal sealed class StringFunctionAdapter3(FSharpFunc<string, string> Inner) : FSharpFunc<string, string>
    {
        public override string Invoke(string value) { return Inner.Invoke(value); }
    }

    internal sealed class IntToStringCurriedFunction(FSharpFunc<int, FSharpFunc<string, string>> Inner) : FSharpFunc<int, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Takes an int first, then wraps the resulting string function in a StringFunctionAdapter3
        /// for the string argument.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int value) { FSharpFunc<string, string> next = Inner.Invoke(value); return new HostStateModule.StringFunctionAdapter3(next); }
    }

    internal sealed class StringFunctionAdapter4(FSharpFunc<string, string> Inner) : FSharpFunc<string, string>
    {
        public override string Invoke(string value) { return Inner.Invoke(value); }
    }

    internal sealed class CurriedStringFunctionAdapter5(FSharpFunc<string, FSharpFunc<string, string>> Inner) : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Two-argument chain whose second step forwards through StringFunctionAdapter4.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value) { FSharpFunc<string, string> next = Inner.Invoke(value); return new HostStateModule.StringFunctionAdapter4(next); }
    }

    /// <summary>
    /// Checks one JSON node that should hold a dot path, returning None when it is valid and Some
    /// with a description when it is not.
    /// </summary>
    internal sealed class NonStringJsonNodeVerifier : FSharpFunc<JsonNode, FSharpOption<string>>
    {
        /// <summary>
        /// Supplies isValidVerifyFieldDotPath; it must be set before Invoke runs.
        /// </summary>
        public HostStateModule.HostState @this;

        public override FSharpOption<string> Invoke(JsonNode n)
        {
            // Null and non-string nodes are reported with the fixed text "<non-string>" rather
            // than their content.
            if (n == null || n.GetValueKind() != JsonValueKind.String)
            {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("<non-string>");
            }
            string path = n.GetValue<string>();
            if (this.@this.isValidVerifyFieldDotPath(path))
            {
                return null;
            }
            // An invalid path is returned verbatim so the caller can show it.
            return Microsoft.FSharp.Core.FSharpOption<string>.Some(path);
        }
    }

    internal sealed class StringFunctionAdapter6(FSharpFunc<string, string> Inner) : FSharpFunc<string, string>
    {
        public override string Invoke(string value) { return Inner.Invoke(value); }
    }

    internal sealed class CurriedStringFunctionAdapter7(FSharpFunc<string, FSharpFunc<string, string>> Inner) : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public override FSharpFunc<string, string> Invoke(string value) { FSharpFunc<string, string> next = Inner.Invoke(value); return new HostStateModule.StringFunctionAdapter6(next); }
    }

    internal sealed class IsVisibleAsciiChar : FSharpFunc<char, bool>
    {
        /// <summary>
        /// Same '!' to '~' range as IsPrintableAsciiChar, so both accept exactly the same
        /// characters.
        /// </summary>
        public override bool Invoke(char c) { return c >= '!' && c <= '~'; }
        internal static readonly HostStateModule.IsVisibleAsciiChar Instance = new HostStateModule.IsVisibleAsciiChar();
    }

    internal sealed class StringFunctionAdapter8(FSharpFunc<string, string> Inner) : FSharpFunc<string, string>
    {
        public override string Invoke(string value) { return Inner.Invoke(value); }
    }

    internal sealed class CurriedStringFunctionAdapter9(FSharpFunc<string, FSharpFunc<string, string>> Inner) : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Two-argument chain whose second step forwards through StringFunctionAdapter8.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value) { FSharpFunc<string, string> next = Inner.Invoke(value); return new HostStateModule.StringFunctionAdapter8(next); }
    }

}
