/*
 * Defines small F# function objects and one record type that HostLibrary uses when it builds asset
 * messages, filters asset JSON and request fields, and upgrades ds2 source text. The formatter
 * classes come in chains: each level applies its Inner function to one string or int argument and
 * wraps the partial result in the next level down, so a caller supplies arguments one at a time.
 * The predicate and mapper classes either capture a value through their constructor or are
 * stateless and share one static Instance. Ds2Upgrader tries a series of increasingly simple
 * rewrites of a stored ds2 source. DynamicCacheEntry holds cached bytes with a hex string, MIME
 * type and asset list, and orders and hashes them field by field.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Aas;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host {
public static partial class HostLibrary {
  /// <summary>
  /// Innermost level of the three-argument chain that starts at ProcessAssetNoteFormatter; it
  /// receives the last string and returns the finished text.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringToStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    /// <summary>
    /// Function already holding the first two arguments; it is set once by the constructor and only
    /// read afterwards.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    /// <summary>
    /// The result is a plain string, so nothing is wrapped here; the argument goes straight to
    /// Inner and its output is returned unchanged.
    /// </summary>
    public override string Invoke(string arg30) {
      return this.Inner.Invoke(arg30);
    }
  }
  /// <summary>
  /// Middle level of the ProcessAssetNoteFormatter chain, taking the second of three string
  /// arguments.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringCurryClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringCurryClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20) {
      // Applying Inner to one argument yields a function that still needs the last string;
      // wrapping it in StringToStringClosure keeps the chain's type shape without changing what
      // any call returns.
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg30 = this.Inner.Invoke(arg20);
      return new global::Melronor.Host.HostLibrary.StringToStringClosure(arg30);
    }
  }
  /// <summary>
  /// Outermost level of a curried three-string formatter. For example, Invoke("a") gives a
  /// StringCurryClosure, its Invoke("b") gives a StringToStringClosure, and that object's
  /// Invoke("c") returns Inner("a")("b")("c"). Arguments must be supplied in this order, one per
  /// call.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ProcessAssetNoteFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ProcessAssetNoteFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
      this.Inner = inner;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10) {
      // Only the first argument is applied here; no text is produced until all three strings have
      // been supplied.
      global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> arg20 = this.Inner.Invoke(arg10);
      return new global::Melronor.Host.HostLibrary.StringCurryClosure(arg20);
    }
  }
  /// <summary>
  /// Final step of the two-string chain begun by StringCurryWrapper; it forwards the second string
  /// to the stored function.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringToStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string arg20) {
      return this.Inner.Invoke(arg20);
    }
  }
  [global::System.Serializable]
  internal sealed class StringCurryWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringCurryWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
      return new global::Melronor.Host.HostLibrary.StringToStringWrapper(arg20);
    }
  }
  /// <summary>
  /// Predicate over (key, JSON entry) pairs that tests whether an entry's label or category
  /// contains a captured search text.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AssetIdMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonObject>, bool> {
    /// <summary>
    /// Search text captured at construction. string.Contains is ordinal and case-sensitive, so a
    /// match needs the same casing as the values GetLowerStringField returns. An empty value
    /// matches every entry.
    /// </summary>
    public string idLower;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal AssetIdMatcher(string idLower) {
      this.idLower = idLower;
    }

    public override bool Invoke(global::System.Tuple<string, global::System.Text.Json.Nodes.JsonObject> tupledArg) {
      // The key half of the pair is ignored; only the JSON entry decides the match.
      string _arg3 = tupledArg.Item1;
      global::System.Text.Json.Nodes.JsonObject entry = tupledArg.Item2;
      string label = global::Melronor.Host.HostLibrary.GetLowerStringField(entry, "label");
      string category = global::Melronor.Host.HostLibrary.GetLowerStringField(entry, "category");
      // Either field is enough. For example, idLower "pump" with label "main pump a" returns true
      // even when the category has no match.
      return label.Contains(this.idLower) || category.Contains(this.idLower);
    }
  }
  /// <summary>
  /// Stateless mapper that turns a dictionary KeyValuePair into a Tuple of the same key and JSON
  /// object, the pair shape that AssetIdMatcher takes as input.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BundleEntryPairer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonObject>, global::System.Tuple<string, global::System.Text.Json.Nodes.JsonObject>> {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal BundleEntryPairer() {
    }

    public override global::System.Tuple<string, global::System.Text.Json.Nodes.JsonObject> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonObject> matchValue) {
      return new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonObject>(matchValue.Key, matchValue.Value);
    }

    /// <summary>
    /// The mapper has no state, so a single shared instance serves every call.
    /// </summary>
    internal static readonly global::Melronor.Host.HostLibrary.BundleEntryPairer Instance = new global::Melronor.Host.HostLibrary.BundleEntryPairer();
  }
  /// <summary>
  /// Final step of the two-string chain begun by ClosestMatchMessageFormatter; it passes the second
  /// string to the partially applied function.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringFuncWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string arg20) {
      return this.Inner.Invoke(arg20);
    }
  }
  [global::System.Serializable]
  internal sealed class ClosestMatchMessageFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ClosestMatchMessageFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
      return new global::Melronor.Host.HostLibrary.StringFuncWrapper2(arg20);
    }
  }
  /// <summary>
  /// Maps a JSON property to an optional string, treating a null property value as absent.
  /// </summary>
  [global::System.Serializable]
  internal sealed class NonNullJsonValueToString : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, global::Microsoft.FSharp.Core.FSharpOption<string>> {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal NonNullJsonValueToString() {
    }

    public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> value) {
      // A null node gives null, which is how F# represents None; any other node is read with
      // GetValue<string>, which throws when the node is not a string value.
      return value.Value is null ? null : global::Microsoft.FSharp.Core.FSharpOption<string>.Some(value.Value.GetValue<string>());
    }

    /// <summary>
    /// Shared stateless instance.
    /// </summary>
    internal static readonly global::Melronor.Host.HostLibrary.NonNullJsonValueToString Instance = new global::Melronor.Host.HostLibrary.NonNullJsonValueToString();
  }
  /// <summary>
  /// Final step of the two-string chain begun by StarterAssetMessageFormatter.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncWrapper3 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringFuncWrapper3(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string arg20) {
      return this.Inner.Invoke(arg20);
    }
  }
  [global::System.Serializable]
  internal sealed class StarterAssetMessageFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StarterAssetMessageFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
      return new global::Melronor.Host.HostLibrary.StringFuncWrapper3(arg20);
    }
  }
  /// <summary>
  /// Upgrades the captured ds2 source to v2 text by trying three sources of output in turn: package
  /// consolidation, core migration, and finally a header rewrite.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  [global::System.Runtime.CompilerServices.SpecialName]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
  internal sealed class Ds2Upgrader {
    /// <summary>
    /// Original ds2 source text; every step of Invoke reads it, and none of them changes it.
    /// </summary>
    public string rawDs2;

    public Ds2Upgrader(string rawDs2) {
      this.rawDs2 = rawDs2;
    }

    /// <summary>
    /// The argument is ignored, so the result depends only on rawDs2, and each call repeats the
    /// whole attempt.
    /// </summary>
    internal string Invoke(string _arg2) {
      // Consolidation runs first with no second input (None). A Some result whose first item is
      // not blank is returned as is, and the migration below is skipped.
      global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>> consolidatedOpt = global::Melronor.Aas.AasxPackageEngine.tryConsolidateLib3dPreviewDs2(this.rawDs2, (global::Microsoft.FSharp.Core.FSharpOption<string>)null);
      global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>> matchValue = consolidatedOpt;
      string matchValue_1;
      if (matchValue != null && !global::System.String.IsNullOrWhiteSpace(matchValue.Value.Item1)) {
        return matchValue.Value.Item1;
      }
      try {
        // Migration targets "ds2/v2" with an empty guard-binding list; only the report half of the
        // returned pair is used.
        global::System.Tuple<global::Melronor.Core.MigrationReport, global::Melronor.Core.SdfDocument> patternInput = global::Melronor.Core.CoreEngine.migrateDs2SourceTo("ds2/v2", global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.GuardEdgeBinding>.Empty, this.rawDs2);
        global::Melronor.Core.MigrationReport mig = patternInput.Item1;
        // A blank MigratedSource counts as no result and falls through to the header rewrite.
        if (!global::System.String.IsNullOrWhiteSpace(mig.MigratedSource)) {
          matchValue_1 = mig.MigratedSource;
        }
        else {
          // Rewrites only a leading "ds2 v1;" header, ignoring case and allowing whitespace around
          // the tokens. Without the Multiline option, ^ anchors at the start of the whole string.
          // For example, "  DS2  V1 ;\nbody" becomes "ds2 v2;\nbody", because the leading
          // whitespace is consumed too; text with no such header comes back unchanged.
          matchValue_1 = global::System.Text.RegularExpressions.Regex.Replace(this.rawDs2, "^\\s*ds2\\s+v1\\s*;", "ds2 v2;", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
      }
      catch (System.Exception ex) {
        // Any exception from migration falls back to the same header rewrite, so Invoke itself
        // does not pass migration errors on to the caller.
        matchValue_1 = System.Text.RegularExpressions.Regex.Replace(this.rawDs2, "^\\s*ds2\\s+v1\\s*;", "ds2 v2;", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
      }
      return matchValue_1;
    }
  }
  /// <summary>
  /// Final step of the string-then-int chain begun by StringToIntFuncFactory; it forwards the int
  /// to the stored function.
  /// </summary>
  [global::System.Serializable]
  internal sealed class IntToStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IntToStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(int arg20) {
      return this.Inner.Invoke(arg20);
    }
  }
  /// <summary>
  /// Curried formatter taking a string and then an int: Invoke("x") returns an IntToStringWrapper
  /// whose Invoke(3) yields Inner("x")(3).
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringToIntFuncFactory : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToIntFuncFactory(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
      this.Inner = inner;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10) {
      global::Microsoft.FSharp.Core.FSharpFunc<int, string> arg20 = this.Inner.Invoke(arg10);
      return new global::Melronor.Host.HostLibrary.IntToStringWrapper(arg20);
    }
  }
  /// <summary>
  /// Final step of the two-string chain begun by FormatStringClosure.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncWrapper4 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringFuncWrapper4(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string arg20) {
      return this.Inner.Invoke(arg20);
    }
  }
  [global::System.Serializable]
  internal sealed class FormatStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal FormatStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
      return new global::Melronor.Host.HostLibrary.StringFuncWrapper4(arg20);
    }
  }
  /// <summary>
  /// Keeps a request field only when it carries exactly one value and its key is in the captured
  /// allowed set.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AllowedSingleValueFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::Microsoft.Extensions.Primitives.StringValues>, bool> {
    public global::Microsoft.FSharp.Collections.FSharpSet<string> allowed;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal AllowedSingleValueFilter(global::Microsoft.FSharp.Collections.FSharpSet<string> allowed) {
      this.allowed = allowed;
    }

    public override bool Invoke(global::System.Collections.Generic.KeyValuePair<string, global::Microsoft.Extensions.Primitives.StringValues> field) {
      // Count is checked first. A key given twice (Count 2) or with no values (Count 0) is
      // rejected even when the key is allowed; FSharpSet lookup matches keys exactly.
      return field.Value.Count == 1 ? this.allowed.Contains(field.Key) : false;
    }
  }
  /// <summary>
  /// Same test as AllowedSingleValueFilter, held as a separate closure over its own allowed set.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AllowedSingleValueKeyFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::Microsoft.Extensions.Primitives.StringValues>, bool> {
    public global::Microsoft.FSharp.Collections.FSharpSet<string> allowed;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal AllowedSingleValueKeyFilter(global::Microsoft.FSharp.Collections.FSharpSet<string> allowed) {
      this.allowed = allowed;
    }

    public override bool Invoke(global::System.Collections.Generic.KeyValuePair<string, global::Microsoft.Extensions.Primitives.StringValues> field) {
      return field.Value.Count == 1 ? this.allowed.Contains(field.Key) : false;
    }
  }
  /// <summary>
  /// Exact negation of the allowed-single-value test, so for the same set each field passes exactly
  /// one of the two filters.
  /// </summary>
  [global::System.Serializable]
  internal sealed class DisallowedMultiValueFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::Microsoft.Extensions.Primitives.StringValues>, bool> {
    public global::Microsoft.FSharp.Collections.FSharpSet<string> allowed;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal DisallowedMultiValueFilter(global::Microsoft.FSharp.Collections.FSharpSet<string> allowed) {
      this.allowed = allowed;
    }

    public override bool Invoke(global::System.Collections.Generic.KeyValuePair<string, global::Microsoft.Extensions.Primitives.StringValues> field) {
      // True when the key is outside the set or the value count is not 1. For example, allowed
      // {"q"} with field q=[a,b] returns true because of the count.
      return !this.allowed.Contains(field.Key) || field.Value.Count != 1;
    }
  }
  /// <summary>
  /// Stateless predicate that rejects only the exact empty string.
  /// </summary>
  [global::System.Serializable]
  internal sealed class NonEmptyStringPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal NonEmptyStringPredicate() {
    }

    public override bool Invoke(string word) {
      // A null word is not equal to "", so it passes, as does a whitespace-only word such as " ".
      return !global::System.String.Equals(word, "");
    }

    internal static readonly global::Melronor.Host.HostLibrary.NonEmptyStringPredicate Instance = new global::Melronor.Host.HostLibrary.NonEmptyStringPredicate();
  }
  /// <summary>
  /// Two-argument function that reads a string field from a JSON node through GetJsonString. Its
  /// curried shape matches AssetMatchFilter.textOrEmpty.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AssetFieldSelector : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, string, string> {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal AssetFieldSelector() {
    }

    public override string Invoke(global::System.Text.Json.Nodes.JsonNode node, string key) {
      // Both arguments are passed straight through; what a missing key returns is decided by
      // GetJsonString.
      return global::Melronor.Host.HostLibrary.GetJsonString(node, key);
    }

    internal static readonly global::Melronor.Host.HostLibrary.AssetFieldSelector Instance = new global::Melronor.Host.HostLibrary.AssetFieldSelector();
  }
  /// <summary>
  /// Predicate that tests whether a captured text contains a given value as an ordinal,
  /// case-sensitive substring.
  /// </summary>
  [global::System.Serializable]
  internal sealed class TextContainsPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
    public string text;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TextContainsPredicate(string text) {
      this.text = text;
    }

    public override bool Invoke(string value) {
      // An empty value always returns true, since every string contains the empty string.
      return this.text.Contains(value);
    }
  }
  [global::System.Serializable]
  internal sealed partial class AssetMatchFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, bool> {
    /// <summary>
    /// Words captured for matching a JSON node; the array is stored by reference, so later changes
    /// to it are visible to this filter.
    /// </summary>
    public string[] words;

    /// <summary>
    /// Category captured alongside the words for testing a node.
    /// </summary>
    public string wantedCategory;

    /// <summary>
    /// Curried reader taking a node and then a key and returning a string, such as
    /// AssetFieldSelector.
    /// </summary>
    public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> textOrEmpty;

    /// <summary>
    /// Stores the three captured values and does no validation.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal AssetMatchFilter(string[] words, string wantedCategory, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> textOrEmpty) {
      this.words = words;
      this.wantedCategory = wantedCategory;
      this.textOrEmpty = textOrEmpty;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
  [global::System.Serializable]
  internal sealed partial class DynamicCacheEntry : global::System.IEquatable<global::Melronor.Host.HostLibrary.DynamicCacheEntry>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Host.HostLibrary.DynamicCacheEntry>, global::System.IComparable, global::System.Collections.IStructuralComparable {
    /// <summary>
    /// Raw cached bytes, exposed through the Bytes property; they are compared first when ordering
    /// and hashed last.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal byte[] Checksum;

    /// <summary>
    /// Holds the shaHex constructor argument and is read back through ShaHex.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string Path;

    /// <summary>
    /// Holds the MIME type, read back through Mime.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string MimeValue;

    /// <summary>
    /// Asset list read back through Deps; ordering compares it last and hashing folds it in first.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<global::Melronor.Host.HostLibrary.Asset> AssetDeps;

    /// <summary>
    /// Field 0 of the record; returns the byte array itself, so a caller who changes its contents
    /// changes this entry's ordering and hash.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    internal byte[] Bytes {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.Checksum;
      }
    }

    /// <summary>
    /// Field 1; reads the Path field, which the constructor fills from shaHex.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    internal string ShaHex {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.Path;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    internal string Mime {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.MimeValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    internal FSharpList<global::Melronor.Host.HostLibrary.Asset> Deps {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.AssetDeps;
      }
    }

    /// <summary>
    /// The DynamicDependency attribute keeps this type's fields and properties from being trimmed,
    /// so reflection-based code such as %+A formatting can still reach them.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostLibrary.DynamicCacheEntry))]
    internal DynamicCacheEntry(byte[] bytes, string shaHex, string mime, FSharpList<global::Melronor.Host.HostLibrary.Asset> deps) {
      this.Checksum = bytes;
      this.Path = shaHex;
      this.MimeValue = mime;
      this.AssetDeps = deps;
    }

    public override string ToString() {
      // Formats the entry with F# %+A structured printing, which lists each record field by name.
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostLibrary.DynamicCacheEntry, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostLibrary.DynamicCacheEntry, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Host.HostLibrary.DynamicCacheEntry>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders entries field by field: the byte arrays by F# generic comparison, then Path and
    /// MimeValue by ordinal string comparison, then the asset lists. The first nonzero result
    /// decides the order.
    /// </summary>
    public int CompareTo(global::Melronor.Host.HostLibrary.DynamicCacheEntry obj) {
      if (this != null) {
        if (obj != null) {
          global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          // Byte arrays are compared through the F# generic comparer rather than by reference, so
          // two separate arrays with equal contents give 0 here.
          int c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(genericComparer, this.Checksum, obj.Checksum);
          if (c != 0) {
            return c;
          }
          else {
            int c_1;
            genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // CompareOrdinal compares by character code, so "B" sorts before "a".
            c_1 = global::System.String.CompareOrdinal(this.Path, obj.Path);
            if (c_1 != 0) {
              return c_1;
            }
            else {
              int c_2;
              genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
              c_2 = global::System.String.CompareOrdinal(this.MimeValue, obj.MimeValue);
              if (c_2 != 0) {
                return c_2;
              }
              else {
                genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                FSharpList<global::Melronor.Host.HostLibrary.Asset> objDeps = this.AssetDeps;
                FSharpList<global::Melronor.Host.HostLibrary.Asset> objDeps_1 = obj.AssetDeps;
                // All three earlier fields are equal, so the asset lists decide, using the same
                // generic comparer.
                return objDeps.CompareTo(objDeps_1, genericComparer);
              }
            }
          }
        }
        else {
          // A null other entry sorts before this one.
          return 1;
        }
      }
      else if (obj != null) {
        return -1;
      }
      else {
        return 0;
      }
    }

    public int CompareTo(object obj) {
      // The cast throws InvalidCastException when obj is not a DynamicCacheEntry; a null obj casts
      // to null and then sorts first.
      return this.CompareTo((global::Melronor.Host.HostLibrary.DynamicCacheEntry)obj);
    }

    public int CompareTo(object obj, global::System.Collections.IComparer comp) {
      // The cast comes before the null check, so an argument of another type throws rather than
      // comparing as greater.
      global::Melronor.Host.HostLibrary.DynamicCacheEntry objTg = (global::Melronor.Host.HostLibrary.DynamicCacheEntry)obj;
      if (this != null) {
        if (obj != null) {
          // The caller's comparer is used for the bytes and asset list, but the strings still use
          // CompareOrdinal.
          int c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, this.Checksum, objTg.Checksum);
          if (c != 0) {
            return c;
          }
          else {
            int c_1;
            c_1 = global::System.String.CompareOrdinal(this.Path, objTg.Path);
            if (c_1 != 0) {
              return c_1;
            }
            else {
              int c_2;
              c_2 = global::System.String.CompareOrdinal(this.MimeValue, objTg.MimeValue);
              if (c_2 != 0) {
                return c_2;
              }
              else {
                FSharpList<global::Melronor.Host.HostLibrary.Asset> objDeps = this.AssetDeps;
                FSharpList<global::Melronor.Host.HostLibrary.Asset> objDeps_1 = objTg.AssetDeps;
                return objDeps.CompareTo(objDeps_1, comp);
              }
            }
          }
        }
        else {
          return 1;
        }
      }
      else if (obj != null) {
        return -1;
      }
      else {
        return 0;
      }
    }

    /// <summary>
    /// Folds the fields into one hash in the order AssetDeps, MimeValue, Path, Checksum. Each step
    /// sets h to the constant plus the field's hash plus (h &lt;&lt; 6) plus (h &gt;&gt; 2),
    /// starting from h = 0, so after the first step h equals the constant plus the asset list's
    /// hash.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
      if (this != null) {
        int numPtr = 0;
        numPtr = -1640531527 + (this.AssetDeps.GetHashCode(comp) + ((numPtr << 6) + (numPtr >> 2)));
        // A null string contributes 0. Strings use their own GetHashCode rather than comp, and
        // .NET string hashes can differ between runs, so the result should not be stored for later
        // processes.
        numPtr = -1640531527 + ((this.MimeValue == null ? 0 : this.MimeValue.GetHashCode()) + ((numPtr << 6) + (numPtr >> 2)));
        numPtr = -1640531527 + ((this.Path == null ? 0 : this.Path.GetHashCode()) + ((numPtr << 6) + (numPtr >> 2)));
        // The byte array is hashed by its contents through comp, so arrays that compare equal also
        // hash alike.
        numPtr = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, this.Checksum) + ((numPtr << 6) + (numPtr >> 2)));
        return numPtr;
      }
      else {
        return 0;
      }
    }
    
    public sealed override int GetHashCode() {
      // Uses the F# generic equality comparer, so the asset list and byte array hash by their
      // contents.
      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
  }
}
}
