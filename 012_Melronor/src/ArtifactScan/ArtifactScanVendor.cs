/*
 * Turns declared type names and initial-value text into ScalarValue instances, and checks or
 * converts finished values against a declared type. normType folds many type spellings into six
 * canonical names (BOOL, INT, DINT, REAL, LREAL, STRING), and the other methods compare against
 * those names. Parsing runs parseOptionalInitScalar → parseInitScalar → parseInitScalarResult →
 * parseTypedLiteral → ParseBareValue → ResolveQualifiedValue → ParseTypedScalarBody. Each step
 * handles some literal forms and passes the rest on, and an enum-name map is threaded through for
 * symbolic values. A failed match comes back as None (a null option) until parseInitScalarResult
 * turns it into error text and parseInitScalar turns that into an exception. coerceToType,
 * scalarMatchesDeclType and isFiniteScalar work on finished values, and isAllowedExternalInputName
 * accepts or rejects names by fixed names and prefixes.
 */
using System;
using System.Globalization;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.ArtifactScan {
  public static partial class ArtifactScanVendor
  {
    /// <summary>
    /// Trims and upper-cases the name, then maps it to a canonical name, so " udint " gives "DINT"
    /// and "STRING[20]" gives "STRING". TIME and T fold into DINT. Any other name comes back
    /// upper-cased, so "MyType" gives "MYTYPE", which isSupportedScalarDeclType rejects and
    /// defaultScalar treats as an integer.
    /// </summary>
    internal static string normType(string dt)
    {
      string u = dt.Trim().ToUpperInvariant();
      if (string.Equals(u, "BIT") || string.Equals(u, "BOOL")) return "BOOL";
      if (string.Equals(u, "SINT") || string.Equals(u, "USINT") || string.Equals(u, "BYTE") || string.Equals(u, "INT") || string.Equals(u, "UINT") || string.Equals(u, "WORD")) return "INT";
      if (string.Equals(u, "DINT") || string.Equals(u, "UDINT") || string.Equals(u, "DWORD") || string.Equals(u, "TIME") || string.Equals(u, "T")) return "DINT";
      if (string.Equals(u, "REAL")) return "REAL";
      if (string.Equals(u, "LREAL")) return "LREAL";
      if (string.Equals(u, "STRING") || string.Equals(u, "WSTRING") || u.StartsWith("STRING[", StringComparison.Ordinal) || u.StartsWith("STRING(", StringComparison.Ordinal) || u.StartsWith("WSTRING[", StringComparison.Ordinal) || u.StartsWith("WSTRING(", StringComparison.Ordinal)) return "STRING";
      return u;
    }

    /// <summary>
    /// Gives the zero value used when no initial value is present: false, 0.0, the empty string, or
    /// integer 0 for INT, DINT and any name that normType leaves unrecognized.
    /// </summary>
    internal static ScalarValue defaultScalar(string dt)
    {
      string n = normType(dt);
      if (string.Equals(n, "BOOL")) return ScalarValue.NewBooleanValue(false);
      if (string.Equals(n, "REAL")) return ScalarValue.NewRealValue(0.0f);
      if (string.Equals(n, "LREAL")) return ScalarValue.NewLRealValue(0.0);
      if (string.Equals(n, "STRING")) return ScalarValue.NewStringValue("");
      return ScalarValue.NewIntegerValue(0);
    }

    /// <summary>
    /// Splits a literal at the separator index idx. A known type name on the left returns the right
    /// side plus that type, so DWORD#16#FF gives "255" and DWORD; "16#" and "2#" radix forms are
    /// converted to decimal text tagged DINT.
    /// Otherwise the original text comes back with no type, so a failed radix parse does not raise
    /// an error.
    /// </summary>
    internal static Tuple<string, FSharpOption<string>> SplitRadixPrefix(string t, int idx, Microsoft.FSharp.Core.Unit unitVar)
    {
      string left = t.Substring(0, idx).Trim();
      string right = t.Substring(idx + 1).Trim();
      string u = left.ToUpperInvariant();
      if (string.Equals(u, "BOOL") || string.Equals(u, "INT") || string.Equals(u, "UINT") || string.Equals(u, "DINT") || string.Equals(u, "UDINT") || string.Equals(u, "WORD") || string.Equals(u, "DWORD") || string.Equals(u, "REAL") || string.Equals(u, "LREAL") || string.Equals(u, "T") || string.Equals(u, "TIME")) return new Tuple<string, FSharpOption<string>>(stripTypePrefix(right).Item1, Microsoft.FSharp.Core.FSharpOption<string>.Some(u));
      if (string.Equals(u, "16")) {
        long result;
        // Hex text, with underscores removed, is parsed into a long so that eight-digit values
        // fit. The unchecked cast then wraps anything above int range, so 16#FFFFFFFF yields -1
        // tagged DINT. A hex parse that fails, including one with a sign, falls through to the
        // final return.
        bool ok = long.TryParse(right.Replace("_", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
        if (ok) {
          int i = unchecked((int)result);
          return new Tuple<string, FSharpOption<string>>(i.ToString(CultureInfo.InvariantCulture), Microsoft.FSharp.Core.FSharpOption<string>.Some("DINT"));
        }
      } else if (string.Equals(u, "2")) {
        try
        {
          // Base-2 conversion throws on any non-binary digit or on more than 32 digits, and the
          // catch then returns the literal unchanged. A 32-digit value that starts with 1 comes
          // back negative.
          int ib = Convert.ToInt32(right.Replace("_", ""), 2);
          return new Tuple<string, FSharpOption<string>>(ib.ToString(CultureInfo.InvariantCulture), Microsoft.FSharp.Core.FSharpOption<string>.Some("DINT"));
        }
        catch(Exception)
        {
          return new Tuple<string, FSharpOption<string>>(t, null);
        }
      }
      // A left side that is neither a listed type name nor 16 or 2, for example 8, lands here with
      // the text untouched and no type.
      return new Tuple<string, FSharpOption<string>>(t, null);
    }

    /// <summary>
    /// True only for the six canonical names after normalization, so any other name is rejected,
    /// whatever its case or spacing.
    /// </summary>
    internal static bool isSupportedScalarDeclType(string dt)
    {
      string n = normType(dt);
      return string.Equals(n, "BOOL") || string.Equals(n, "INT") || string.Equals(n, "DINT") || string.Equals(n, "REAL") || string.Equals(n, "LREAL") || string.Equals(n, "STRING");
    }

    /// <summary>
    /// Parses the text that follows any type prefix. The mode comes from the prefix when there is
    /// one, else from the hint, else it is the empty string, so with prefix REAL and hint DINT the
    /// body "1.5" parses as REAL. Underscores are removed first, so "1_000" reads as 1000. Every
    /// failure returns None.
    /// </summary>
    internal static FSharpOption<ScalarValue> ParseTypedScalarBody(FSharpOption<string> hintNormOpt, FSharpOption<string> pfxOpt, string body, Microsoft.FSharp.Core.Unit unitVar)
    {
      string b = body.Replace("_", "");
      string m;
      if (pfxOpt == null) {
        if (hintNormOpt == null) m = ""; else m = hintNormOpt.Value;
      } else {
        m = normType(pfxOpt.Value);
      }
      // A mode of STRING or an unrecognized name reaches the default case and yields None, so
      // unquoted text never becomes a string value here.
      switch (m)
      {
        case "BOOL":
        {
          // Only 1, 0, TRUE and FALSE in any case are accepted, so "2" or "yes" gives None.
          if (string.Equals(b, "1") || b.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
          if (string.Equals(b, "0") || b.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false));
          return null;
        }
        case "LREAL":
        {
          double d = 0.0;
          bool ok = double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
          // The IsFinite check turns away text that parses to infinity or NaN, such as 1e400.
          if (ok && double.IsFinite(d)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue(d));
          return null;
        }
        case "REAL":
        {
          float f = 0.0f;
          bool ok = float.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
          // Single precision overflows sooner, so a value such as 1e40 already becomes infinity
          // and is rejected here.
          if (ok && float.IsFinite(f)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue(f));
          return null;
        }
        case "INT":
        {
          // A trailing "ms" is dropped and the rest is read as an integer, so "500ms" gives 500.
          // Other time units are not stripped and fail the plain parse.
          if (b.EndsWith("ms", StringComparison.OrdinalIgnoreCase)) {
            string numee = b.Substring(0, (b.Length - 2));
            int result;
            // NumberStyles.Integer allows a leading sign and surrounding spaces but no decimal
            // point, so "1.5" gives None.
            bool ok = int.TryParse(numee, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            if (ok) return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(result));
            return null;
          }
          int result2;
          bool ok2 = int.TryParse(b, NumberStyles.Integer, CultureInfo.InvariantCulture, out result2);
          if (ok2) return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(result2));
          return null;
        }
        case "DINT":
        {
          // Uses the same rules as INT, and both produce the same integer value case.
          if (b.EndsWith("ms", StringComparison.OrdinalIgnoreCase)) {
            string numee = b.Substring(0, (b.Length - 2));
            int result;
            bool ok = int.TryParse(numee, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            if (ok) return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(result));
            return null;
          }
          int result2;
          bool ok2 = int.TryParse(b, NumberStyles.Integer, CultureInfo.InvariantCulture, out result2);
          if (ok2) return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(result2));
          return null;
        }
        case "":
        {
          // With neither prefix nor hint, a dot or an exponent letter selects single-precision
          // REAL, so "3.0" becomes REAL 3 while "3" becomes integer 3. LREAL is never chosen this
          // way.
          if (b.Contains(".") || b.Contains("e") || b.Contains("E")) {
            float f = 0.0f;
            bool ok = float.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
            if (ok && float.IsFinite(f)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue(f));
            return null;
          }
          int result;
          bool ok2 = int.TryParse(b, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
          if (ok2) return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(result));
          return null;
        }
        default: return null;
      }
    }

    /// <summary>
    /// Tries enum rvelteria on the part after the last dot, so "Color.Red" looks up "Red". A
    /// leading or trailing dot skips the lookup. Failing that, the literal is parsed as a typed
    /// value, with the prefix type checked against the hint.
    /// </summary>
    internal static FSharpOption<ScalarValue> ResolveQualifiedValue(FSharpMap<string,int> enumMap, string trimmed, FSharpOption<string> hintNormOpt, bool allowEnum, Microsoft.FSharp.Core.Unit unitVar)
    {
      int lastDot = trimmed.LastIndexOf('.');
      FSharpOption<int> fqn;
      // The enum lookup uses only the final segment, so "Color.Red" and "Other.Red" resolve alike.
      // The key must match the map exactly, including case.
      if (allowEnum && lastDot > 0 && (lastDot + 1) < trimmed.Length) fqn = MapModule.TryFind<string,int>((trimmed.Substring((lastDot + 1))), enumMap); else fqn = null;
      if (fqn != null) {
        int iv = fqn.Value;
        return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(iv));
      }
      Tuple<string,FSharpOption<string>> prefStr = ArtifactScanVendor.stripTypePrefix(trimmed);
      FSharpOption<string> pfxOpt = prefStr.Item2;
      string body = prefStr.Item1;
      bool pfxMatchesHint;
      // INT and DINT count as one family here, so a DINT prefix under an INT hint is accepted. A
      // prefix that differs from the hint in any other way, such as REAL under a BOOL hint, makes
      // the whole value None. When either side is absent the check passes.
      if (pfxOpt != null && hintNormOpt != null) { string pn = normType(pfxOpt.Value); pfxMatchesHint = string.Equals(pn, hintNormOpt.Value) || ((string.Equals(pn, "INT") || string.Equals(pn, "DINT")) && (string.Equals(hintNormOpt.Value, "INT") || string.Equals(hintNormOpt.Value, "DINT"))); }
      else { pfxMatchesHint = true; }
      if (!pfxMatchesHint) return null;
      // Passes the body without its prefix, and the prefix type wins over the hint when
      // ParseTypedScalarBody picks its mode.
      var pretyped = ArtifactScanVendor.ParseTypedScalarBody(hintNormOpt, pfxOpt, body, null);
      return pretyped;
    }

    internal static FSharpOption<ScalarValue> ParseBareValue(FSharpMap<string,int> enumMap, string trimmed, FSharpOption<string> hintNormOpt, Microsoft.FSharp.Core.Unit unitVar)
    {
      // FALSE is matched in any case, but only when there is no hint or the hint is BOOL, so
      // "false" for an INT variable gives None rather than 0. TRUE is handled earlier, in
      // parseTypedLiteral.
      if (trimmed.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) {
        bool okIfBool; if (hintNormOpt != null) okIfBool = string.Equals(hintNormOpt.Value, "BOOL"); else okIfBool = true;
        if (okIfBool) return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false));
        return null;
      }
      // Enum names are tried only when the hint is absent, INT, DINT or an unrecognized name.
      // Under a BOOL, REAL, LREAL or STRING hint, text that names an enum member is not turned
      // into a number.
      bool allowEnum; if (hintNormOpt != null && (string.Equals(hintNormOpt.Value, "BOOL") || string.Equals(hintNormOpt.Value, "REAL") || string.Equals(hintNormOpt.Value, "LREAL") || string.Equals(hintNormOpt.Value, "STRING"))) allowEnum = false; else allowEnum = true;
      FSharpOption<int> bare;
      // Looks up the whole trimmed text as an exact key, so "Red" gives its mapped integer.
      if (allowEnum) bare = MapModule.TryFind<string,int>(trimmed, enumMap); else bare = null;
      if (bare != null) {
        int bi = bare.Value;
        return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(bi));
      }
      return ArtifactScanVendor.ResolveQualifiedValue(enumMap, trimmed, hintNormOpt, allowEnum, null);
    }

    /// <summary>
    /// The hint is normalized once here, so every later step compares canonical names.
    /// </summary>
    internal static FSharpOption<ScalarValue> parseTypedLiteral(FSharpOption<string> dtHintOpt, FSharpMap<string,int> enumMap, string raw) { 
        FSharpOption<string> hint;
      if (dtHintOpt == null) { hint = null; } else { hint = FSharpOption<string>.Some(normType(dtHintOpt.Value)); }
      FSharpOption<string> hintNormOpt = hint;
      string trimmed = raw.Trim();
      // Empty or whitespace-only text yields None. parseOptionalInitScalar screens that case out
      // earlier so it can use the default instead.
      if (string.IsNullOrEmpty(trimmed)) {
        return null;
      } else if (trimmed.Length >= 2 && trimmed[0] == '\'' && trimmed[trimmed.Length - 1] == '\'') {
        // A quoted value is accepted only under a STRING hint or no hint, so a quoted value for an
        // INT gives None.
        bool okStr; if (hintNormOpt != null) okStr = string.Equals(hintNormOpt.Value, "STRING"); else okStr = true;
        if (okStr) return FSharpOption<ScalarValue>.Some(ScalarValue.NewStringValue(trimmed.Substring(1, trimmed.Length - 2)));
        return null;
      } else if (trimmed.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) {
        bool okBool; if (hintNormOpt != null) okBool = string.Equals(hintNormOpt.Value, "BOOL"); else okBool = true;
        if (okBool) return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
        return null;
      }
      var falseOrGo = ArtifactScanVendor.ParseBareValue(enumMap, trimmed, hintNormOpt, null);
      return falseOrGo;
    }

    /// <summary>
    /// Turns None into an Error carrying a message and wraps a parsed value in Ok.
    /// </summary>
    internal static FSharpResult<ScalarValue, string> parseInitScalarResult(string dt, FSharpMap<string,int> enumMap, string raw) { 
        FSharpOption<ScalarValue> parsedOpt = parseTypedLiteral(FSharpOption<string>.Some(dt), enumMap, raw);
      FSharpResult<ScalarValue,string> result;
      if (parsedOpt == null) {
        // The error text comes from this format, with raw and dt as its two arguments, passed
        // through InitErrorFormatter.
        FSharpFunc<string, FSharpFunc<string, string>> fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("VENDOR_INIT_VALUE_ERROR: Invalid initial value '%s' for type '%s'"));
        result = FSharpResult<ScalarValue,string>.NewError(FSharpFunc<string, string>.InvokeFast<string>(new InitErrorFormatter(fmt), raw, dt));
      } else {
        ScalarValue pv = parsedOpt.Value;
        result = FSharpResult<ScalarValue,string>.NewOk(pv);
      }
      return result; 
    }

    /// <summary>
    /// Throws InvalidOperationException with the error text when the value does not parse. Callers
    /// that want no exception use parseInitScalarResult.
    /// </summary>
    internal static ScalarValue parseInitScalar(string dt, FSharpMap<string,int> enumMap, string raw) { 
        FSharpResult<ScalarValue,string> r = ArtifactScanVendor.parseInitScalarResult(dt, enumMap, raw);
      // In FSharpResult, tag 0 is Ok and any other tag is Error.
      if (r.Tag != 0) {
        string e = r.ErrorValue;
        throw new InvalidOperationException(e);
      }
      ScalarValue v = r.ResultValue;
      return v; 
    }

    /// <summary>
    /// An absent, empty or whitespace value gives defaultScalar. Any other text must parse, or the
    /// exception from parseInitScalar propagates.
    /// </summary>
    internal static ScalarValue parseOptionalInitScalar(string dt, FSharpMap<string,int> enumMap, FSharpOption<string> rawOpt) { 
      ScalarValue result;
      if (rawOpt != null && !string.IsNullOrWhiteSpace(rawOpt.Value)) {
        result = ArtifactScanVendor.parseInitScalar(dt, enumMap, rawOpt.Value);
      } else {
        result = ArtifactScanVendor.defaultScalar(dt);
      }
      return result; 
    }

    /// <summary>
    /// Converts a finished value toward the target type for a few fixed pairs. The casts below show
    /// the tags: 0 boolean, 1 integer, 2 REAL, 3 LREAL. Every other pair, and a missing target,
    /// returns v unchanged, so a REAL value aimed at INT stays REAL and scalarMatchesDeclType can
    /// then reject it.
    /// </summary>
    internal static ScalarValue coerceToType(FSharpOption<string> targetDtOpt, ScalarValue v) { 
        FSharpOption<string> hint;
      if (targetDtOpt == null) { hint = null; } else { hint = FSharpOption<string>.Some(normType(targetDtOpt.Value)); }
      if (hint != null) {
        string s = hint.Value;
        if (string.Equals(s, "BOOL")) {
          if (v.Tag == 1) {
            int n = ((ScalarValue.IntegerValue)v).Item;
            // Any nonzero integer becomes true, so 5 gives true.
            return ScalarValue.NewBooleanValue(n != 0);
          }
        } else if (string.Equals(s, "REAL")) {
          switch (v.Tag) {
            case 1: {
              int n = ((ScalarValue.IntegerValue)v).Item;
              // Integers above 2^24 can round when cast to float, for example 16777217 becomes
              // 16777216.
              return ScalarValue.NewRealValue((float)n);
            }
            case 3: {
              double d = ((ScalarValue.LRealValue)v).Item;
              // Narrowing rounds to the nearest float, and a value beyond float range becomes
              // infinity, which isFiniteScalar reports as not finite.
              return ScalarValue.NewRealValue((float)d);
            }
          }
        } else if (string.Equals(s, "LREAL")) {
          switch (v.Tag) {
            case 1: {
              int n = ((ScalarValue.IntegerValue)v).Item;
              return ScalarValue.NewLRealValue((double)n);
            }
            case 2: {
              float f = ((ScalarValue.RealValue)v).Item;
              return ScalarValue.NewLRealValue((double)f);
            }
          }
        } else if (string.Equals(s, "INT")) {
          if (v.Tag == 0) {
            bool b = ((ScalarValue.BooleanValue)v).Item;
            // Gives true as 1 and false as 0, and the DINT branch below does the same.
            return ScalarValue.NewIntegerValue(b ? 1 : 0);
          }
        } else if (string.Equals(s, "DINT")) {
          if (v.Tag == 0) {
            bool b = ((ScalarValue.BooleanValue)v).Item;
            return ScalarValue.NewIntegerValue(b ? 1 : 0);
          }
        }
      }
      return v; 
    }

    /// <summary>
    /// INT and DINT both accept integer tag 1, with no range check. STRING pairs with tag 4, and
    /// unrecognized type names never match.
    /// </summary>
    internal static bool scalarMatchesDeclType(string dt, ScalarValue v) { 
        string n = ArtifactScanVendor.normType(dt);
      switch (n)
      {
        case "BOOL": {
          return v.Tag == 0;
        }
        case "INT":
        case "DINT": {
          return v.Tag == 1;
        }
        case "REAL": {
          return v.Tag == 2;
        }
        case "LREAL": {
          return v.Tag == 3;
        }
        case "STRING": {
          return v.Tag == 4;
        }
        default:
        {
          return false;
        }
      }
    }

    /// <summary>
    /// The checks are case-sensitive and ordinal, against a few exact names and a set of prefixes,
    /// so "IO_I_START" passes and "io_i_start" does not.
    /// </summary>
    internal static bool isAllowedExternalInputName(string k) { 
      if (string.Equals(k, "MODE_DRIVE_PERMITS_SNAP") || string.Equals(k, "SCAN_DT_MS") || string.Equals(k, "HMI_HEARTBEAT_IN") || string.Equals(k, "HMI_HB_IN") || k.StartsWith("IO_I_", StringComparison.Ordinal) || k.StartsWith("IO_IN_", StringComparison.Ordinal) || k.StartsWith("INPUT_", StringComparison.Ordinal) || k.StartsWith("IO_V_", StringComparison.Ordinal) || k.StartsWith("HMI_PB_", StringComparison.Ordinal) || k.StartsWith("HMI_LR_", StringComparison.Ordinal) || k.StartsWith("HMI_LATCH_RESUME_GEN_", StringComparison.Ordinal) || k.StartsWith("HMI_LG_", StringComparison.Ordinal) || k.StartsWith("HMI_JOG_REQ_", StringComparison.Ordinal) || k.StartsWith("HMI_WR_REQ_", StringComparison.Ordinal) || k.StartsWith("HMI_WR_VAL_", StringComparison.Ordinal) || k.StartsWith("HMI_REQ_", StringComparison.Ordinal) || k.StartsWith("HMI_VAL_", StringComparison.Ordinal) || k.StartsWith("CMD_START_", StringComparison.Ordinal)) return true;
      // A name with the API_ prefix passes only if it ends in _CMD_IN, so "API_PUMP_CMD_IN" is
      // allowed and "API_PUMP_STATUS" is not.
      if (k.StartsWith("API_", StringComparison.Ordinal)) return k.EndsWith("_CMD_IN", StringComparison.Ordinal);
      return false;
    }

    /// <summary>
    /// Only REAL and LREAL values can fail, on NaN or infinity. Integers, booleans and strings
    /// always count as finite.
    /// </summary>
    internal static bool isFiniteScalar(ScalarValue v) { 
        switch (v.Tag) {
        case 2: {
          float f = ((ScalarValue.RealValue)v).Item;
          return float.IsFinite(f);
        }
        case 3: {
          double d = ((ScalarValue.LRealValue)v).Item;
          return double.IsFinite(d);
        }
      }
      return true; 
    }
  }
}
