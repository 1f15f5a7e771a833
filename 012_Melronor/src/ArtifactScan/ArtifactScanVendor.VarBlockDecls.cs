/*
 * Turns the lines of a variable-declaration block into (name, initial value, optional type,
 * optional trailing field) tuples, resolves declared type names and scalar constants to
 * StaticVType, and gives ParsedVendorStBundle value-style equality and hashing. Parse failures
 * throw InvalidOperationException with a VENDOR_ST_ prefix, not a result value. The equality and
 * hash helpers read the same seven bundle fields, so bundles that compare equal also hash equal.
 */
namespace Melronor.ArtifactScan;

using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class ArtifactScanVendor
{
  [CompilationArgumentCounts(new[] { 1, 1 })]
  internal static FSharpList<System.Tuple<string, string, FSharpOption<string>, FSharpOption<string>>> parseVarBlockDecls(FSharpMap<string, int> enumMap, string blockText)
  {
    // Matches are collected in input order, and that order carries into the returned F# list.
    var list = new System.Collections.Generic.List<System.Tuple<string, string, Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>>>();
    var lines = blockText.Split('\n');
    for (int i = 0; i < lines.Length; i++)
    {
      string raw = lines[i];
      // Trim also drops a trailing '\r' left by splitting CRLF text on '\n', so Windows line
      // endings reach the regex clean.
      string line = raw.Trim();
      if (string.IsNullOrEmpty(line)) continue;
      // A line that both starts with '{' and ends with '}' is skipped whole and never reaches the
      // regex, so it cannot raise the parse error.
      if (line.StartsWith("{", StringComparison.Ordinal) && line.EndsWith("}", StringComparison.Ordinal)) continue;
      Match m = varDeclLineRegex.Match(line);
      if (m.Success)
      {
        // The regex has two alternative name captures; group 1 wins when it matched, otherwise
        // group 2 is used.
        string name = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
        Microsoft.FSharp.Core.FSharpOption<string> dt1;
        if (m.Groups[3].Success) dt1 = Microsoft.FSharp.Core.FSharpOption<string>.Some(m.Groups[3].Value.Trim());
        else dt1 = null;
        Microsoft.FSharp.Core.FSharpOption<string> typ = dt1;
        // Initial value uses the same two-alternative pattern: group 4 if it matched, else group
        // 5.
        string init = m.Groups[4].Success ? m.Groups[4].Value : m.Groups[5].Value;
        Microsoft.FSharp.Core.FSharpOption<string> dt2;
        if (m.Groups[6].Success) dt2 = Microsoft.FSharp.Core.FSharpOption<string>.Some(m.Groups[6].Value.Trim());
        else dt2 = null;
        Microsoft.FSharp.Core.FSharpOption<string> wave = dt2;
        // Tuple order is name, initial value, type, then the group-6 field, so the type is third
        // even though it is parsed before the initial value.
        list.Add(new System.Tuple<string, string, Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>>(name, init, typ, wave));
      }
      else
      {
        // Any non-empty line the regex rejects aborts the whole block, so one bad declaration
        // discards every tuple already collected.
        throw new System.InvalidOperationException(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("VENDOR_ST_PARSE_ERROR: Unsupported or invalid variable declaration '%s'")).Invoke(line));
      }
    }
    return Microsoft.FSharp.Collections.SeqModule.ToList<System.Tuple<string, string, Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>>>(list);
  }

  /// <summary>
  /// Folds seven fields into one hash, starting from zero: each step adds the field hash and the
  /// shifted old value (num &lt;&lt; 6, num &gt;&gt; 2) to a fixed constant. With an OutputNames
  /// hash of 5, the first step gives -1640531527 + 5 = -1640531522. Field order changes the result,
  /// and arithmetic wraps on overflow.
  /// </summary>
  internal static int HashWithComparer(IEqualityComparer comp, ParsedVendorStBundle @this, Unit unitVar)
  {
    int num = 0;
    int num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.OutputNames);
    num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
    int num3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.InputNames);
    num = -1640531527 + (num3 + ((num << 6) + (num >> 2)));
    int hashCode = @this.Statements.GetHashCode(comp);
    num = -1640531527 + (hashCode + ((num << 6) + (num >> 2)));
    int hashCode2 = @this.Links.GetHashCode(comp);
    num = -1640531527 + (hashCode2 + ((num << 6) + (num >> 2)));
    int num4 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.UserFbDefinitions);
    num = -1640531527 + (num4 + ((num << 6) + (num >> 2)));
    int hashCode3 = @this.InitialValues.GetHashCode(comp);
    num = -1640531527 + (hashCode3 + ((num << 6) + (num >> 2)));
    // ProgramName2 is hashed with string.GetHashCode instead of the comparer, and a null name
    // counts as 0.
    int num5 = -1640531527;
    string text = @this.ProgramName2;
    int num6;
    if (text == null)
    {
      num6 = 0;
    }
    else
    {
      num6 = text.GetHashCode();
    }
    int num7 = num5 + (num6 + ((num << 6) + (num >> 2)));
    num = num7;
    return num7;
  }

  /// <summary>
  /// Checks the same fields as HashWithComparer, in reverse order, and returns false at the first
  /// mismatch; a field added to one method needs adding to the other to keep equal bundles hashing
  /// equal.
  /// </summary>
  internal static bool EqualsWithComparer(ParsedVendorStBundle @this, ParsedVendorStBundle obj, IEqualityComparer comp, Unit unitVar)
  {
    if (obj != null)
    {
      string text = obj.ProgramName2;
      // string.Equals is ordinal and treats two null names as equal.
      if (string.Equals(@this.ProgramName2, text))
      {
        FSharpList<System.Tuple<string, string, Melronor.Ir.ScalarValue>> fSharpList = obj.InitialValues;
        FSharpList<System.Tuple<string, string, Melronor.Ir.ScalarValue>> fSharpList2 = @this.InitialValues;
        if (fSharpList2.Equals(fSharpList, comp))
        {
          FSharpMap<string, VUserFbDef> fSharpMap = obj.UserFbDefinitions;
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.UserFbDefinitions, fSharpMap))
          {
            FSharpList<System.Tuple<string, string>> fSharpList3 = obj.Links;
            FSharpList<System.Tuple<string, string>> fSharpList4 = @this.Links;
            if (fSharpList4.Equals(fSharpList3, comp))
            {
              FSharpList<StructuredTextStatement> fSharpList5 = obj.Statements;
              FSharpList<StructuredTextStatement> fSharpList6 = @this.Statements;
              if (fSharpList6.Equals(fSharpList5, comp))
              {
                FSharpSet<string> fSharpSet = obj.InputNames;
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.InputNames, fSharpSet))
                {
                  FSharpSet<string> fSharpSet2 = obj.OutputNames;
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.OutputNames, fSharpSet2);
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return false;
    }
    return false;
  }

  [CompilationArgumentCounts(new[] { 1, 1 })]
  internal static StaticVType toStaticVType(HashSet<string> enumTypeNames, string dt)
  {
    // The five built-in names are matched against the normalized text, and INT and DINT both map
    // to StInt.
    string norm = normType(dt);
    if (string.Equals(norm, "BOOL"))
    {
      return StaticVType.StBool;
    }
    if (string.Equals(norm, "INT") || string.Equals(norm, "DINT"))
    {
      return StaticVType.StInt;
    }
    if (string.Equals(norm, "REAL"))
    {
      return StaticVType.StReal;
    }
    if (string.Equals(norm, "LREAL"))
    {
      return StaticVType.StLReal;
    }
    if (string.Equals(norm, "STRING"))
    {
      return StaticVType.StString;
    }
    // The enum check uses the raw dt, not the normalized form; any name starting with E_, in any
    // case, counts as an enum even when absent from the set. Enums resolve to StInt.
    if (enumTypeNames.Contains(dt) || dt.StartsWith("E_", StringComparison.OrdinalIgnoreCase))
    {
      return StaticVType.StInt;
    }
    // The message shows the normalized name, which may differ from the text the caller passed.
    throw new System.InvalidOperationException(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("VENDOR_ST_PARSE_ERROR: Unsupported type '%s'")).Invoke(norm));
  }

  /// <summary>
  /// Maps the scalar union tag straight to a type kind; tags 0 to 4 are accepted, in the same order
  /// as the built-in names in toStaticVType.
  /// </summary>
  internal static StaticVType scalarToStaticVType(Melronor.Ir.ScalarValue sv)
  {
    int tag = sv.Tag;
    if (tag == 0)
    {
      return StaticVType.StBool;
    }
    if (tag == 1)
    {
      return StaticVType.StInt;
    }
    if (tag == 2)
    {
      return StaticVType.StReal;
    }
    if (tag == 3)
    {
      return StaticVType.StLReal;
    }
    if (tag == 4)
    {
      return StaticVType.StString;
    }
    // Tags 5 and 6, and any tag past them, throw the same mismatch error, printing the value with
    // %A.
    if (tag == 5 || tag == 6)
    {
      throw new System.InvalidOperationException(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.ScalarValue, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.ScalarValue, string>, Microsoft.FSharp.Core.Unit, string, string, Melronor.Ir.ScalarValue>("VENDOR_ST_TYPE_MISMATCH: '%A' is not a valid ST scalar constant")).Invoke(sv));
    }
    throw new System.InvalidOperationException(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.ScalarValue, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.ScalarValue, string>, Microsoft.FSharp.Core.Unit, string, string, Melronor.Ir.ScalarValue>("VENDOR_ST_TYPE_MISMATCH: '%A' is not a valid ST scalar constant")).Invoke(sv));
  }
}
