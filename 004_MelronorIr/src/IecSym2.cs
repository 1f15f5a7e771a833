/*
 * Turns arbitrary raw identities into ASCII IEC 61131-3 symbol names that avoid reserved words and
 * are unique within a caller-owned set. mintUniqueSymbol first tries the raw identity itself,
 * optionally prefixed, when isCleanAsciiIdent accepts it. Otherwise cvr builds a name from a
 * toAsciiSlug slug plus a six-hex SHA-256 tag and appends _1, _2 and so on while that name is
 * still taken. Each returned name is added to the used set, which is the only shared state. Names
 * minted earlier keep their spelling and later collisions get the hash or a counter, so results
 * depend on call order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;

namespace Melronor.Ir {
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class IecSym2 {
    /// <summary>
    /// IEC 61131-3 keywords, elementary type names and standard function/block names, matched
    /// case-insensitively, so a minted symbol never collides with the language.
    /// </summary>
    internal static class ReservedWordsHolder {
      /// <summary>
      /// The OrdinalIgnoreCase comparer makes spellings such as "int" or "End_If" count as reserved
      /// too.
      /// </summary>
      internal static readonly global::System.Collections.Generic.HashSet<string> Words = new global::System.Collections.Generic.HashSet<string>(new[] {
        "ACTION", "END_ACTION", "ARRAY", "OF", "AT", "CASE", "END_CASE", "CONFIGURATION", "END_CONFIGURATION", "CONSTANT",
        "DO", "ELSE", "ELSIF", "EN", "ENO", "EXIT", "FALSE", "TRUE", "FOR", "END_FOR", "TO", "BY", "FROM",
        "FUNCTION", "END_FUNCTION", "FUNCTION_BLOCK", "END_FUNCTION_BLOCK", "IF", "THEN", "END_IF", "INITIAL_STEP", "STEP", "END_STEP",
        "PROGRAM", "END_PROGRAM", "READ_ONLY", "READ_WRITE", "REPEAT", "UNTIL", "END_REPEAT", "RESOURCE", "END_RESOURCE", "RETAIN", "NON_RETAIN",
        "RETURN", "STRUCT", "END_STRUCT", "TASK", "TRANSITION", "END_TRANSITION", "TYPE", "END_TYPE", "VAR", "VAR_INPUT", "VAR_OUTPUT",
        "VAR_IN_OUT", "VAR_TEMP", "VAR_EXTERNAL", "VAR_ACCESS", "VAR_CONFIG", "VAR_GLOBAL", "END_VAR", "WHILE", "END_WHILE", "WITH",
        "AND", "OR", "XOR", "NOT", "MOD", "R_EDGE", "F_EDGE", "R_TRIG", "F_TRIG", "TON", "TOF", "TP", "CTU", "CTD", "CTUD", "SR", "RS",
        "BOOL", "SINT", "INT", "DINT", "LINT", "USINT", "UINT", "UDINT", "ULINT", "REAL", "LREAL", "TIME", "LTIME", "DATE", "TIME_OF_DAY", "TOD",
        "DATE_AND_TIME", "DT", "STRING", "WSTRING", "CHAR", "WCHAR", "BYTE", "WORD", "DWORD", "LWORD", "ANY", "POINTER", "REF", "REF_TO", "THIS", "SUPER",
        "ABS", "SQRT", "LN", "LOG", "EXP", "EXPT", "SIN", "COS", "TAN", "ASIN", "ACOS", "ATAN", "SEL", "MAX", "MIN", "LIMIT", "MUX",
        "ADD", "SUB", "MUL", "DIV", "MOVE", "SHL", "SHR", "ROL", "ROR", "GT", "GE", "EQ", "LE", "LT", "NE", "LEN", "LEFT", "RIGHT", "MID",
        "CONCAT", "INSERT", "DELETE", "REPLACE", "FIND", "JMP", "LD", "ST", "CAL", "RET"
      }, global::System.StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the same static set on every call, so every lookup in this module shares one
    /// instance.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Collections.Generic.HashSet<string> reservedWords {
      get {
        return global::Melronor.Ir.IecSym2.ReservedWordsHolder.Words;
      }
    }

    /// <summary>
    /// Accepts only a name of 1 to 40 characters that starts with an ASCII letter, continues with
    /// letters, digits or underscores, has no double underscore, does not end in one, and is not
    /// reserved in any letter case.
    /// </summary>
    public static bool isCleanAsciiIdent(string s) {
      return (
        (!string.IsNullOrEmpty(s)) && (
          (s.Length <= 40) && (
            (global::System.Text.RegularExpressions.Regex.IsMatch(s, "^[A-Za-z][A-Za-z0-9_]*$")) && (
              (!s.Contains("__", global::System.StringComparison.Ordinal))
              && (!s.EndsWith("_", global::System.StringComparison.Ordinal))
            )
          )
        )
      ) && (
          (!global::Melronor.Ir.IecSym2.reservedWords.Contains(s))
      );
    }

    /// <summary>
    /// Keeps ASCII letters and digits and replaces each run of other characters with one
    /// underscore, so "12 kW-Pump" becomes "12_kW_Pump" and then "N12_kW_Pump". The added "N" can
    /// make the result one character longer than maxLen.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    public static string toAsciiSlug(string raw, int maxLen) {
      StringBuilder sb = new StringBuilder(raw.Length);
      // Starting as true stops leading separators from emitting an underscore, and it also merges
      // runs of several separators into one.
      bool lastUs = true;
      int i_mut = 0;
      while (i_mut < raw.Length) {
        char ch = raw[i_mut];
        bool inAD = ('A' <= ch) && (ch <= 'Z') || 'a' <= ch && ch <= 'z';
        bool isDigit = '0' <= ch && ch <= '9';
        bool isAsciiKeep;
        if (inAD) {
          isAsciiKeep = true;
        }
        else {
          isAsciiKeep = isDigit;
        }
        if (isAsciiKeep) {
          sb.Append(ch);
          lastUs = false;
        }
        else {
          if (!(lastUs)) {
            sb.Append('_');
            lastUs = true;
          }
        }
        i_mut = i_mut + 1;
      }
      // Removes any underscore left at the end of the text by a trailing separator.
      string tr = sb.ToString().Trim('_');
      string abbrev;
      if (tr.Length > maxLen) {
        // A cut can end right after a separator, so trailing underscores are trimmed again and the
        // result may be shorter than maxLen.
        abbrev = tr.Substring(0, maxLen).TrimEnd('_');
      }
      else {
        abbrev = tr;
      }

      if (string.IsNullOrEmpty(abbrev)) {
        return "";
      }
      else {
        // An identifier cannot start with a digit, so a leading digit gets the "N" prefix.
        return (
          (System.Char.IsDigit(abbrev[0])) ? (
            "N" + abbrev
          ) : (
              abbrev
            )
        );
      }
    }

    /// <summary>
    /// Builds the fallback name: [prefix_]slug_HASH6, or [prefix_]UHASH6 when the slug is empty.
    /// HASH6 is the first six hex digits of the SHA-256 of the raw identity, so equal identities
    /// get the same tag.
    /// </summary>
    internal static string cvr(global::System.Collections.Generic.HashSet<string> used, string rawIdentity, string pfx, global::Microsoft.FSharp.Core.Unit unitVar) {
      string bd = System.Convert.ToHexString(global::System.Security.Cryptography.SHA256.HashData(global::System.Text.Encoding.UTF8.GetBytes(rawIdentity)))
        .ToLowerInvariant().Substring(0, 6).ToUpperInvariant();
      int used_mut;
      if (string.IsNullOrEmpty(pfx)) {
        used_mut = 0;
      }
      else {
        used_mut = pfx.Length + 1;
      }
      int pl = used_mut;
      int b_mut;
      // The 7 reserves room for "_" plus six hex digits. For prefix "FB", pl is 3 and the slug
      // budget is 38-3-7 = 28. A budget never drops below 6, even for long prefixes, because the
      // final cut to 38 handles the overflow.
      int bv = (38 - pl) - 7;
      int objArg;
      if (6 < bv) {
        objArg = bv;
      }
      else {
        objArg = 6;
      }

      b_mut = objArg;
      string ch = global::Melronor.Ir.IecSym2.toAsciiSlug(rawIdentity, b_mut);
      string b0;
      // An identity with no ASCII letters or digits still gets a valid name that starts with the
      // letter U.
      if (string.Equals(ch, "")) {
        b0 = ("U" + bd);
      }
      else {
        b0 = ((ch + "_") + bd);
      }

      string b1;
      if (string.IsNullOrEmpty(pfx)) {
        b1 = b0;
      }
      else {
        b1 = ((pfx + "_") + b0);
      }

      // Joining the prefix can create double underscores, so runs are collapsed before the length
      // cut.
      string o = global::System.Text.RegularExpressions.Regex.Replace(b1, "_+", "_").Trim('_');
      string b2;
      // The cut may remove part of the hash tag when the prefix is long. Uniqueness then rests on
      // the counter loop below.
      if (o.Length > 38) {
        b2 = o.Substring(0, 38).TrimEnd('_');
      }
      else {
        b2 = o;
      }

      string candidate = b2;
      // A reserved candidate is never added to the set and goes straight to the numbered variants.
      bool matchValue = global::Melronor.Ir.IecSym2.reservedWords.Contains(candidate) ? false : used.Add(candidate);
      if (matchValue) {
        return candidate;
      }
      else {
        used_mut = 1;
        string baseName = candidate;
        string toRet = "";
        // Tries baseName_1, baseName_2 and so on until one is new to the set. If "A_1" is taken,
        // the loop returns "A_2".
        while (string.Equals(toRet, "")) {
          string h1 = string.Format(global::System.Globalization.CultureInfo.InvariantCulture, "{0}_{1}", baseName, used_mut);
          if (used.Add(h1)) {
            toRet = h1;
          }

          used_mut = used_mut + 1;
        }

        return toRet;
      }
    }

    /// <summary>
    /// Returns the direct name when allowed and free; otherwise it returns the hashed name from
    /// cvr, which uses the trimmed prefix. In both cases the result is added to used.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static string mintUniqueSymbol(global::System.Collections.Generic.HashSet<string> used, string prefix, string rawIdentity, bool preferDirectWhenClean) {
      // Trimming the prefix keeps the joined name from containing double or leading underscores.
      string h = prefix.Trim('_');
      string directName;
      if ((preferDirectWhenClean) && global::Melronor.Ir.IecSym2.isCleanAsciiIdent(rawIdentity)) {
        if (string.IsNullOrEmpty(h)) {
          directName = rawIdentity;
        }
        else {
          directName = (h + "_" + rawIdentity);
        }
      }
      else {
        directName = "";
      }

      string direct = directName;
      bool matchValue_clo2;
      if (!string.Equals(direct, "")) {
        // This limit is tighter than the 40 characters isCleanAsciiIdent allows, so a clean 39- or
        // 40-character identity still takes the hashed path.
        if (direct.Length <= 38) {
          if (direct.Contains("__")) {
            matchValue_clo2 = false;
          }
          else {
            matchValue_clo2 = !reservedWords.Contains(direct);
          }
        }
        else {
          matchValue_clo2 = false;
        }
      }
      else {
        matchValue_clo2 = false;
      }

      bool matchValue_clo3;
      if (matchValue_clo2) {
        // The name is added only after all checks pass, and a name already in the set falls
        // through to cvr.
        matchValue_clo3 = used.Add(direct);
      }
      else {
        matchValue_clo3 = false;
      }

      if (matchValue_clo3) {
        return direct;
      }
      else {
        return global::Melronor.Ir.IecSym2.cvr(used, rawIdentity, h, null);
      }
    }
  }
}
