/*
 * Checks channel declarations, collects writer registrations and validates scalar literals in
 * input conditions, reporting every problem through addDiag into the shared diags list.
 * channelKeyAndRegister checks a hardware address prefix against the declared direction. It then
 * keeps the first type, direction and path seen for each channel key in channelBindings and
 * reports later disagreements. registerSymbolicWriter and registerV2Writer append writer records,
 * grouped by channel, into dictionaries owned by the caller and never deduplicate them. The
 * literal helpers parse raw text with doz, check type and range, and compare values through the
 * tagged keys built by compareLiteralTaggedKey. msgIsDuplicate, declarationKeywords and ctxOpt are
 * threaded unchanged from each method into addDiag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Security.Cryptography;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core {
  public static partial class CoreEngine {
    /// <summary>
    /// Checks one channel declaration and records it in channelBindings under
    /// channelBindingKey(addrDomain, ch). The first declaration of a key wins; later ones with the
    /// same key are only compared against it and never replace it. A single call can add up to
    /// three DS2-E020 diagnostics: one for address space, one for direction and one for type.
    /// </summary>
    internal static void channelKeyAndRegister(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, Dictionary<string, Tuple<string, string, string>> channelBindings, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string addrDomain, string reportPath, string dir, string dataType, string ch) {
      string trimmed = ch.Trim();
      // The prefix test uses the trimmed text and ignores case, so " %i0.0" declared as output is
      // rejected; dir must equal "output" or "input" exactly, and any other value skips both
      // address-space checks.
      if (string.Equals(dir, "output") && trimmed.StartsWith("%I", StringComparison.OrdinalIgnoreCase)) {
        // In the format, %% prints one percent sign, so the message shows '%I*' and '%Q*'.
        addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E020", null, "error", reportPath, ch, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Output channel '%s' cannot bind to input hardware address space '%%I*'; use '%%Q*' or a symbolic output channel")).Invoke(ch), defaultFixHintFor("DS2-E020"));
      }
      else if (string.Equals(dir, "input") && trimmed.StartsWith("%Q", StringComparison.OrdinalIgnoreCase)) {
        addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E020", null, "error", reportPath, ch, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Input channel '%s' cannot bind to output hardware address space '%%Q*'; use '%%I*' or a symbolic input channel")).Invoke(ch), defaultFixHintFor("DS2-E020"));
      }
      else {
      }
      // The address-space check does not stop registration: a channel flagged above is still
      // compared with, or stored in, channelBindings.
      string key = channelBindingKey(addrDomain, ch);
      Tuple<string, string, string> tupledArg;
      // The stored tuple is (dataType, dir, reportPath) of the first declaration, as written in
      // the else branch below.
      if (channelBindings.TryGetValue(key, out tupledArg)) {
        string ty = tupledArg.Item1;
        string path = tupledArg.Item3;
        string d = tupledArg.Item2;
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> foo;
        // A direction conflict does not return, so a declaration that differs in both direction
        // and type gets both diagnostics.
        if (!string.Equals(d, dir)) {
          List<Diagnostic> diags_ = diags;
          FSharpRef<bool> msgIsDuplicate_ = msgIsDuplicate;
          FSharpSet<string> declarationKeywords_ = declarationKeywords;
          FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt_ = ctxOpt;
          string code = "DS2-E020";
          string sev = "error";
          string reportPath_ = reportPath;
          string tok = ch;
          // The four %s slots are filled in order with ch, the stored direction, the stored path
          // and the new direction, giving text such as "conflicting directions 'input' (first
          // path) and 'output'".
          foo = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string>("Channel '%s' is declared with conflicting directions '%s' (%s) and '%s'"));
          addDiag(diags_, msgIsDuplicate_, declarationKeywords_, ctxOpt_, code, null, sev, reportPath_, tok, FSharpFunc<string, string>.InvokeFast<string, string, string>(foo, ch, d, path, dir), defaultFixHintFor("DS2-E020"));
        }
        else {
        }

        // A type conflict ends the call; the stored entry stays the reference for later
        // declarations.
        if (!string.Equals(ty, dataType)) {
          List<Diagnostic> diags_0040 = diags;
          FSharpRef<bool> msgIsDuplicate_0040 = msgIsDuplicate;
          FSharpSet<string> declarationKeywords_0040 = declarationKeywords;
          FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt_0040 = ctxOpt;
          string code_0040 = "DS2-E020";
          string sev_0040 = "error";
          string reportPath_0040 = reportPath;
          string tok_0040 = ch;
          // Reuses foo with the slots ch, stored type, stored path and new type.
          foo = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string>("Channel '%s' is declared with conflicting scalar types '%s' (%s) and '%s'"));
          addDiag(diags_0040, msgIsDuplicate_0040, declarationKeywords_0040, ctxOpt_0040, code_0040, null, sev_0040, reportPath_0040, tok_0040, FSharpFunc<string, string>.InvokeFast<string, string, string>(foo, ch, ty, path, dataType), defaultFixHintFor("DS2-E020"));
          return;
        }

        // Matching redeclaration: nothing is reported and the stored entry is left unchanged.
        return ;
      }
      else {
        // First sighting of the key: its type, direction and report path become the reference for
        // every later declaration with that key.
        channelBindings[key] = new Tuple<string, string, string>(dataType, dir, reportPath);
        return ;
      }
    }

    /// <summary>
    /// Appends one writer record under the channel it writes. Keys starting with "%" are
    /// upper-cased so "%q0.1" and "%Q0.1" share a list, while symbolic names keep their case; the
    /// record's last item keeps ch as written. Repeated calls with identical arguments add repeated
    /// entries.
    /// </summary>
    internal static void registerSymbolicWriter(Dictionary<string, List<Tuple<string, FSharpOption<string>, string, string, string>>> symbolicWriters, string ch, string sn, FSharpOption<string> fn, string wn, string path) {
      string a = ch.StartsWith("%", StringComparison.Ordinal) ? ch.ToUpperInvariant() : ch;
      List<Tuple<string, FSharpOption<string>, string, string, string>> existing;
      List<Tuple<string, FSharpOption<string>, string, string, string>> list;
      if (symbolicWriters.TryGetValue(a, out existing)) {
        list = existing;
      }
      else {
        // The new list is stored in the dictionary before the add, so the add below lands in the
        // dictionary's list in both branches.
        List<Tuple<string, FSharpOption<string>, string, string, string>> created = new List<Tuple<string, FSharpOption<string>, string, string, string>>();
        symbolicWriters[a] = created;
        list = created;
      }

      list.Add(new Tuple<string, FSharpOption<string>, string, string, string>(sn, fn, wn, path, ch));
    }

    /// <summary>
    /// Groups writer records under the same channelBindingKey used by channelKeyAndRegister, so for
    /// equal addrDomain and ch the writer list and the channel binding share a key. Records keep
    /// call order and are not deduplicated.
    /// </summary>
    internal static void registerV2Writer(Dictionary<string, List<Tuple<string, string, FSharpOption<string>, string, string, FSharpOption<string>, string, Tuple<FSharpOption<int>, bool, string>>>> v2Writers, string addrDomain, string ch, string effSys, FSharpOption<string> effFlowOpt, string effWork, string callerSys, FSharpOption<string> callerFlowOpt, string callerWork, FSharpOption<int> callIdxOpt, bool isVarWriter, string reportPath) {
      string key = channelBindingKey(addrDomain, ch);
      List<Tuple<string, string, FSharpOption<string>, string, string, FSharpOption<string>, string, Tuple<FSharpOption<int>, bool, string>>> existing;
      List<Tuple<string, string, FSharpOption<string>, string, string, FSharpOption<string>, string, Tuple<FSharpOption<int>, bool, string>>> list;
      if (v2Writers.TryGetValue(key, out existing)) {
        list = existing;
      }
      else {
        List<Tuple<string, string, FSharpOption<string>, string, string, FSharpOption<string>, string, Tuple<FSharpOption<int>, bool, string>>> created = new List<Tuple<string, string, FSharpOption<string>, string, string, FSharpOption<string>, string, Tuple<FSharpOption<int>, bool, string>>>();
        v2Writers[key] = created;
        list = created;
      }

      // System.Tuple holds at most seven plain items, so the eighth slot is itself a tuple
      // carrying callIdxOpt, isVarWriter and reportPath, reached through the Rest property.
      list.Add(new Tuple<string, string, FSharpOption<string>, string, string, FSharpOption<string>, string, Tuple<FSharpOption<int>, bool, string>>(ch, effSys, effFlowOpt, effWork, callerSys, callerFlowOpt, callerWork, new Tuple<FSharpOption<int>, bool, string>(callIdxOpt, isVarWriter, reportPath)));
    }

    /// <summary>
    /// Builds a comparison key under which literals of equal value map to the same string: numbers
    /// get "N:", bool "B:" and anything else "S:" with normVal unchanged. int32 and float32 share
    /// "N:", so 1 and 1.0 compare equal. Trace: "-007.500" gives negative, parts "007" and "500",
    /// intPart "7", fracPart "5", key "N:-7.5".
    /// </summary>
    internal static string compareLiteralTaggedKey(string litTy, string normVal) {
      if (string.Equals(litTy, "int32") || string.Equals(litTy, "float32")) {
        bool negative = normVal.StartsWith("-", StringComparison.Ordinal);
        // Signs are removed before splitting so that zero trimming only sees digits.
        string[] parts = normVal.TrimStart('+', '-').Split('.');
        string intPart = parts[0].TrimStart('0');
        string fracPart = parts.Length == 2 ? parts[1].TrimEnd('0') : "";
        // Any form of zero, such as "-0", "+0.000" or "00", becomes "N:0" with no sign, so
        // negative and positive zero are equal.
        if (string.Equals(intPart, "") && string.Equals(fracPart, "")) {
          return "N:0";
        }

        // An integer part that was all zeros, as in "0.25", is put back as "0", giving "N:0.25".
        string intPart2 = string.Equals(intPart, "") ? "0" : intPart;
        string fracPart2 = string.Equals(fracPart, "") ? "" : ("." + fracPart);
        string num = intPart2 + fracPart2;
        return (("N:" + (negative ? "-" : "")) + num);
      }

      if (string.Equals(litTy, "bool")) {
        return ("B:" + normVal);
      }

      return ("S:" + normVal);
    }

    /// <summary>
    /// For each input whose condition is an InputSet, reports at most one DS2-E009 (follow-up
    /// DS2-E103). The diagnostic names the raw text of the first item whose key already appeared
    /// earlier in the same set. Items doz cannot parse are ignored.
    /// </summary>
    internal static void addDuplicateLiteralDiagIfNeeded(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string reportPath, FSharpList<AstInputSpec> inputs) {
      FSharpList<AstInputSpec> orig = inputs;
      FSharpList<AstInputSpec> tail = orig.TailOrNull;
      // F# list walk: the empty list has a null TailOrNull, so an empty inputs list runs no
      // iteration, and the loop stops after the last element.
      while (tail != null) {
        AstInputSpec inp = orig.HeadOrDefault;
        AstInputCondition c = inp.Condition;
        if (c is AstInputCondition.InputSet) {
          AstInputCondition.InputSet set = (AstInputCondition.InputSet)c;
          FSharpList<string> items = set._items;
          // Created fresh for each set, so equal literals in two different inputs are not
          // duplicates.
          HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
          FSharpOption<string> firstDup = null;
          FSharpList<string> slice = items;
          FSharpList<string> otl = slice.TailOrNull;
          while (otl != null) {
            string rawLit_ = slice.HeadOrDefault;
            // After the first duplicate the remaining items are still walked but no longer parsed
            // or compared.
            if (firstDup == null) {
              FSharpOption<Tuple<string, string>> litOpt = doz(rawLit_);
              if (litOpt == null) {
              }
              else {
                FSharpOption<Tuple<string, string>> some = litOpt;
                string norm = some.Value.Item2;
                string ty = some.Value.Item1;
                // Comparing tagged keys rather than raw text means two numeric literals such as
                // "1" and "1.0" count as duplicates, with the later one reported.
                string key = compareLiteralTaggedKey(ty, norm);
                if (seen.Add(key)) {
                }
                else {
                  firstDup = FSharpOption<string>.Some(rawLit_);
                }
              }
            }
            else {
            }

            slice = otl;
            otl = slice.TailOrNull;
          }

          FSharpOption<string> dup = firstDup;
          if (dup == null) {
          }
          else {
            FSharpOption<string> someDup = dup;
            string t = someDup.Value;
            addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E009", FSharpOption<string>.Some("DS2-E103"), "error", reportPath, t, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("Duplicate literal '%s' in input value set")).Invoke(t), "Remove duplicate values from the 'input ... in { ... }' set.");
          }
        }
        else {
        }

        orig = tail;
        tail = orig.TailOrNull;
      }

      return ;
    }

    /// <summary>
    /// Reports DS2-E013 (follow-up DS2-E114) when a system with more than one instance carries a
    /// non-blank address. The report happens at most once per base name and address across all
    /// calls sharing reportedUnparamArrayAddrs.
    /// </summary>
    internal static void addUnparameterizedFixedAddressArrayDiagIfNeeded(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, HashSet<string> reportedUnparamArrayAddrs, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, SystemDecl sys, string reportPath, FSharpOption<string> addrOpt) {
      // ndim is the product of all dimensions, not the number of axes: dimensions [2;3] give 6, an
      // empty list gives 1 and no report, and any zero dimension gives 0.
      int ndim = ListModule.Fold<int, int>(FuncConvert.FromFunc<int, int, int>((k, acc) => acc * k), 1, sys.Dimensions);
      if (ndim >= 2) {
        if (addrOpt != null) {
          FSharpOption<string> aDim = addrOpt;
          string addr = aDim.Value;
          if (!string.IsNullOrWhiteSpace(addr)) {
            addr = aDim.Value;
            // Bracketed segments are stripped from the name so every instance of one array shares
            // the key: "Pump[1]" and "Pump[2]" with "%Q0.1" both become "Pump", the U+001F
            // separator, then "%Q0.1". The separator keeps name and address from running together.
            string dedupKey = string.Concat(Regex.Replace(sys.Name, "\\[[^\\]]*\\]", ""), "\u001f", addr);
            // HashSet.Add returns false when the key is already present, which suppresses the
            // repeat report.
            if (reportedUnparamArrayAddrs.Add(dedupKey)) {
              List<Diagnostic> diags_ = diags;
              FSharpRef<bool> msgIsDuplicate_ = msgIsDuplicate;
              FSharpSet<string> declarationKeywords_ = declarationKeywords;
              FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt_ = ctxOpt;
              string code = "DS2-E013";
              FSharpOption<string> followUpDiagnosticCode = FSharpOption<string>.Some("DS2-E114");
              string sev = "error";
              string reportPath_ = reportPath;
              string tok = addr;
              FSharpFunc<string, FSharpFunc<string, string>> foo = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Arrayed system '%s' declares non-parameterized fixed hardware address '%s'; declare per-instance systems or omit fixed address in arrayed systems"));
              addDiag(diags_, msgIsDuplicate_, declarationKeywords_, ctxOpt_, code, followUpDiagnosticCode, sev, reportPath_, tok, FSharpFunc<string, string>.InvokeFast<string>(foo, sys.Name, addr), defaultFixHintFor("DS2-E013"));
              return ;
            }

            return ;
          }
        }

        return ;
      }
      else {
        return ;
      }
    }

    /// <summary>
    /// Checks a literal already parsed by doz against the input's declared type and its range;
    /// matchValue must be Some, since .Value is read unguarded. Returns Some(type, normalized text)
    /// on success, or None after adding a diagnostic.
    /// </summary>
    internal static FSharpOption<Tuple<string, string>> lookupScalarInputLiteralMatch(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, string path, AstInputSpec inp, bool allowIntForFloat, string rawLit, FSharpOption<Tuple<string, string>> matchValue, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, Unit unitVar) {
      FSharpOption<Tuple<string, string>> some = matchValue;
      string norm = some.Value.Item2;
      string ty = some.Value.Item1;
      // With allowIntForFloat, an int32 literal for a float32 input passes: floatAcceptsInt is
      // true and typeMismatch false. Every other type difference raises DS2-E020 with follow-up
      // DS2-E101.
      if (!string.Equals(ty, inp.DataType)) {
        bool floatAcceptsInt;
        if (allowIntForFloat) {
          floatAcceptsInt = string.Equals(inp.DataType, "float32");
        }
        else {
          floatAcceptsInt = false;
        }

        bool typeMismatch;
        if (floatAcceptsInt) {
          typeMismatch = !string.Equals(ty, "int32");
        }
        else {
          typeMismatch = true;
        }

        if (typeMismatch) {
          List<Diagnostic> diags_ = diags;
          FSharpRef<bool> msgIsDuplicate_ = msgIsDuplicate;
          FSharpSet<string> declarationKeywords_ = declarationKeywords;
          FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt_ = ctxOpt;
          string code = "DS2-E020";
          FSharpOption<string> followUpDiagnosticCode = FSharpOption<string>.Some("DS2-E101");
          string sev = "error";
          string reportPath_ = path;
          string tok = rawLit;
          FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> foo = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>("Input literal '%s' (%s) does not match declared channel type '%s'"));
          addDiag(diags_, msgIsDuplicate_, declarationKeywords_, ctxOpt_, code, followUpDiagnosticCode, sev, reportPath_, tok, FSharpFunc<string, string>.InvokeFast<string, string>(foo, rawLit, ty, inp.DataType), defaultFixHintFor("DS2-E020"));
          // Returning None here skips the range checks for a literal already reported.
          return null;
        }
        else {
        }
      }
      else {
      }

      // ty is the literal's own type, so an int32 literal accepted for a float32 input still gets
      // the int32 range check and is returned tagged "int32".
      if (string.Equals(ty, "int32")) {
        // Bounds are inclusive: "-2147483648" and "2147483647" pass, while "2147483648" is
        // reported.
        var outOfRange = compareNumericLiterals(norm, "-2147483648") < 0 ? true : compareNumericLiterals(norm, "2147483647") > 0;
        if (outOfRange) {
          addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E009", FSharpOption<string>.Some("DS2-E103"), "error", path, rawLit, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Input integer literal '%s' is outside the int32 range -2147483648..2147483647")).Invoke(rawLit), defaultFixHintFor("DS2-E009"));
          return null;
        }
        else {
        }
      }

      else if (string.Equals(ty, "float32") && !isFiniteFloat32Literal(norm)) {
        // Only float32 literals reach the finiteness check; bool and string literals fall through
        // to the Some result.
        addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E009", FSharpOption<string>.Some("DS2-E103"), "error", path, rawLit, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Input float32 literal '%s' is not finite")).Invoke(rawLit), defaultFixHintFor("DS2-E009"));
        return null;
      }

      else {
      }

      return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(ty, norm));
    }

    /// <summary>
    /// Parses rawLit with doz and passes any parse to lookupScalarInputLiteralMatch, returning its
    /// result unchanged. Text doz cannot parse always yields None. A diagnostic is added only when
    /// rejectNonLiteral and isV2Lang are both true and the input is not declared "string";
    /// otherwise None comes back silently.
    /// </summary>
    internal static FSharpOption<Tuple<string, string>> inputScalarLiteralMatchFromRaw(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, string path, AstInputSpec inp, bool isV2Lang, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, bool allowIntForFloat, bool rejectNonLiteral, string rawLit) {
      FSharpOption<Tuple<string, string>> matchValue = doz(rawLit);
      if (matchValue == null) {
      }
      else {
        return lookupScalarInputLiteralMatch(diags, msgIsDuplicate, declarationKeywords, path, inp, allowIntForFloat, rawLit, matchValue, ctxOpt, null);
      }

      if (rejectNonLiteral && isV2Lang && !string.Equals(inp.DataType, "string")) {
        List<Diagnostic> diags_ = diags;
        FSharpRef<bool> msgIsDuplicate_ = msgIsDuplicate;
        FSharpSet<string> declarationKeywords_ = declarationKeywords;
        FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt_ = ctxOpt;
        string code = "DS2-E020";
        FSharpOption<string> followUpDiagnosticCode = FSharpOption<string>.Some("DS2-E101");
        string sev = "error";
        string reportPath_ = path;
        string tok = rawLit;
        FSharpFunc<string, FSharpFunc<string, string>> foo = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Input condition '%s' requires a scalar literal of type '%s'"));
        addDiag(diags_, msgIsDuplicate_, declarationKeywords_, ctxOpt_, code, followUpDiagnosticCode, sev, reportPath_, tok, FSharpFunc<string, string>.InvokeFast<string>(foo, rawLit, inp.DataType), defaultFixHintFor("DS2-E020"));
      }
      else {
      }

      return null;
    }
  }
}
