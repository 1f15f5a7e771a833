using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
  /// <summary>
  /// Drops the SCL local prefix '#', so "#Run" and "Run" name the same variable.
  /// </summary>
  internal static string normalizeSymbolName(string ident)
  {
    return ident.StartsWith("#", StringComparison.Ordinal) ? ident.Substring(1) : ident;
  }

  /// <summary>
  /// A qualifier that names the program's own storage rather than an FB instance: THIS/SELF, and
  /// the global data blocks of the generated TIA program, whose members are globals by plain name.
  /// </summary>
  internal static bool IsSelfQualifier(string q)
  {
    return q.Equals("THIS", StringComparison.OrdinalIgnoreCase) || q.Equals("SELF", StringComparison.OrdinalIgnoreCase)
      || string.Equals(q, "DB_DS2_STATE") || string.Equals(q, "DB_MELRONOR_HMI");
  }

  /// <summary>
  /// Vendor ST spells equality "=" / "&lt;&gt;", '&amp;' for AND and MOD as a word; the shared
  /// evaluator takes the lower-case ST operator names.
  /// </summary>
  internal static FSharpResult<ScalarValue, ArtifactScanFault> applyBinaryOp(string op, ScalarValue lv, ScalarValue rv)
  {
    string o = op.Trim().ToLowerInvariant();
    string mapped = o == "=" ? "==" : o == "<>" ? "!=" : o == "&" ? "and" : o == "mod" ? "%" : o;
    return ArtifactScanSt.evalBinaryOp(mapped, lv, rv);
  }

  /// <summary>Parses a whole statement list; tokens left over after it are an error.</summary>
  internal static FSharpList<StructuredTextStatement> parseStStatements(FSharpMap<string, int> enumMap, string cleanSrc)
  {
    StToken2[] toks = tokenizeStBody(cleanSrc);
    FSharpRef<int> pos = new FSharpRef<int>(0);
    FSharpList<StructuredTextStatement> stmts = ParseStatements(enumMap, toks, pos, SetModule.Empty<string>());
    if (pos.contents < toks.Length)
      throw new InvalidOperationException(string.Format("VENDOR_ST_PARSE_ERROR: Unexpected token at {0}", pos.contents));
    return stmts;
  }

  internal sealed class VendorStBlock
  {
    internal string Kind;
    internal string Name;
    internal readonly List<Tuple<string, string, string, FSharpOption<string>>> Decls = new List<Tuple<string, string, string, FSharpOption<string>>>();
    internal readonly List<string> AddressedInputs = new List<string>();
    internal readonly StringBuilder Body = new StringBuilder();
  }

  static readonly Regex vendorBlockHeader = new Regex("^(FUNCTION_BLOCK|PROGRAM|DATA_BLOCK|ORGANIZATION_BLOCK|FUNCTION|TYPE|CONFIGURATION)\\b\\s*(.*)$", RegexOptions.IgnoreCase);
  static readonly Regex vendorHeaderLine = new Regex("^(TITLE|VERSION|AUTHOR|FAMILY|NAME|NON_RETAIN|KNOW_HOW_PROTECT|\")", RegexOptions.IgnoreCase);
  static readonly Regex vendorEnumType = new Regex("(\"?[A-Za-z_][A-Za-z0-9_]*\"?)\\s*:\\s*\\(([^)]*)\\)", RegexOptions.Compiled);

  /// <summary>
  /// Reads a vendor ST/SCL source: TYPE enums, FUNCTION_BLOCKs (VAR_INPUT, VAR_OUTPUT, VAR, body),
  /// the PROGRAM (or, in SCL, the FB no other block instantiates), global variable lists and SCL
  /// DATA_BLOCKs. Globals are VAR_GLOBAL / VAR_EXTERNAL / data block members and the program's own
  /// scalars; FB-typed program variables are the main instances. Every declared type is checked
  /// and every body type-checked; any fault throws VENDOR_ST_*.
  /// </summary>
  internal static ParsedVendorStBundle parseVendorStOrScl(string src, FSharpMap<string, int> extraEnums)
  {
    string clean = stripBlockAndLineComments(src);
    List<VendorStBlock> blocks = new List<VendorStBlock>();
    FSharpMap<string, int> enumMap = extraEnums;
    HashSet<string> enumTypeNames = new HashSet<string>(StringComparer.Ordinal);
    VendorStBlock top = new VendorStBlock { Kind = "GLOBAL", Name = "" };
    VendorStBlock cur = null;
    string section = null;
    StringBuilder typeText = null;
    foreach (string raw in clean.Split('\n'))
    {
      string line = raw.Trim();
      if (line.Length == 0) continue;
      string upper = line.ToUpperInvariant();
      if (typeText != null)
      {
        if (upper.StartsWith("END_TYPE", StringComparison.Ordinal))
        {
          foreach (Match m in vendorEnumType.Matches(typeText.ToString()))
          {
            enumTypeNames.Add(m.Groups[1].Value.Trim('"'));
            int next = 0;
            foreach (string member in m.Groups[2].Value.Split(','))
            {
              string[] kv = member.Split(new[] { ":=" }, StringSplitOptions.None);
              if (kv[0].Trim().Length == 0) continue;
              if (kv.Length == 2 && int.TryParse(kv[1].Trim(), out int v)) next = v;
              enumMap = enumMap.Add(kv[0].Trim(), next);
              next++;
            }
          }
          typeText = null;
        }
        else typeText.Append(line).Append('\n');
        continue;
      }
      VendorStBlock owner = cur ?? top;
      if (section != null)
      {
        if (upper.StartsWith("END_VAR", StringComparison.Ordinal)) { section = null; continue; }
        Match d = varDeclLineRegex.Match(line);
        if (!d.Success) throw new InvalidOperationException("VENDOR_ST_PARSE_ERROR: Bad declaration '" + line + "'");
        string name = d.Groups[1].Success ? d.Groups[1].Value : d.Groups[2].Value;
        string dt = d.Groups[4].Success ? d.Groups[4].Value : d.Groups[5].Value;
        owner.Decls.Add(new Tuple<string, string, string, FSharpOption<string>>(section, name, dt, d.Groups[6].Success ? FSharpOption<string>.Some(d.Groups[6].Value.Trim()) : null));
        if (d.Groups[3].Success && d.Groups[3].Value.StartsWith("%I", StringComparison.OrdinalIgnoreCase)) owner.AddressedInputs.Add(name);
        continue;
      }
      if (upper.StartsWith("VAR", StringComparison.Ordinal) && (upper.Length == 3 || !char.IsLetterOrDigit(upper[3]) && upper[3] != '_' || upper.StartsWith("VAR_", StringComparison.Ordinal)))
      {
        string kw = upper.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)[0];
        section = kw == "VAR_TEMP" || kw == "VAR_IN_OUT" ? "VAR" : kw;
        continue;
      }
      if (cur == null)
      {
        Match h = vendorBlockHeader.Match(line);
        if (!h.Success) continue;
        string kind = h.Groups[1].Value.ToUpperInvariant();
        if (kind == "TYPE") { typeText = new StringBuilder(h.Groups[2].Value).Append('\n'); continue; }
        cur = new VendorStBlock { Kind = kind, Name = h.Groups[2].Value.Trim().Trim('"').Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries) is var parts && parts.Length > 0 ? parts[0] : "" };
        continue;
      }
      if (upper.StartsWith("END_" + cur.Kind, StringComparison.Ordinal))
      {
        blocks.Add(cur);
        cur = null;
        continue;
      }
      if (upper == "BEGIN") continue;
      if (cur.Kind == "FUNCTION_BLOCK" || cur.Kind == "PROGRAM")
      {
        if (cur.Body.Length == 0 && vendorHeaderLine.IsMatch(line) && !line.Contains(":=")) continue;
        cur.Body.Append(line).Append('\n');
      }
    }
    if (cur != null) throw new InvalidOperationException("VENDOR_ST_PARSE_ERROR: Missing END_" + cur.Kind + " for " + cur.Name);

    HashSet<string> fbNames = new HashSet<string>(StringComparer.Ordinal);
    foreach (VendorStBlock b in blocks) if (b.Kind == "FUNCTION_BLOCK") fbNames.Add(b.Name);
    VendorStBlock main = blocks.Find(b => b.Kind == "PROGRAM");
    if (main == null)
    {
      HashSet<string> used = new HashSet<string>(StringComparer.Ordinal);
      foreach (VendorStBlock b in blocks) foreach (Tuple<string, string, string, FSharpOption<string>> d in b.Decls) used.Add(d.Item3);
      main = blocks.FindLast(b => b.Kind == "FUNCTION_BLOCK" && !used.Contains(b.Name));
      if (main == null) throw new InvalidOperationException("VENDOR_ST_PARSE_ERROR: No PROGRAM found");
      fbNames.Remove(main.Name);
    }
    FSharpSet<string> fbTypes = SetModule.OfSeq(fbNames);
    ScalarValue initOf(Tuple<string, string, string, FSharpOption<string>> d)
    {
      ThrowIfUnsupportedDeclType(enumMap, enumTypeNames, fbTypes, d.Item3, d.Item2);
      return parseOptionalInitScalar(d.Item3, enumMap, d.Item4);
    }

    // FB definitions, in source order so a block may only instantiate blocks read before it.
    FSharpMap<string, VUserFbDef> fbDefs = MapModule.Empty<string, VUserFbDef>();
    List<Tuple<VendorStBlock, VUserFbDef>> fbList = new List<Tuple<VendorStBlock, VUserFbDef>>();
    foreach (VendorStBlock b in blocks)
    {
      if (b.Kind != "FUNCTION_BLOCK" || b == main) continue;
      List<Tuple<string, string, ScalarValue>> ins = new List<Tuple<string, string, ScalarValue>>(), outs = new List<Tuple<string, string, ScalarValue>>(), locs = new List<Tuple<string, string, ScalarValue>>();
      List<Tuple<string, string>> subs = new List<Tuple<string, string>>();
      foreach (Tuple<string, string, string, FSharpOption<string>> d in b.Decls)
      {
        if (fbNames.Contains(d.Item3)) { subs.Add(new Tuple<string, string>(d.Item2, d.Item3)); continue; }
        Tuple<string, string, ScalarValue> decl = new Tuple<string, string, ScalarValue>(d.Item2, d.Item3, initOf(d));
        (d.Item1 == "VAR_INPUT" ? ins : d.Item1 == "VAR_OUTPUT" ? outs : locs).Add(decl);
      }
      VUserFbDef def = new VUserFbDef(b.Name, SeqModule.ToList(ins), SeqModule.ToList(outs), SeqModule.ToList(locs), SeqModule.ToList(subs), parseStStatements(enumMap, b.Body.ToString()));
      fbDefs = fbDefs.Add(b.Name, def);
      fbList.Add(new Tuple<VendorStBlock, VUserFbDef>(b, def));
    }

    // Globals: global lists and data blocks first, then the program's own declarations.
    List<Tuple<string, string, ScalarValue>> globals = new List<Tuple<string, string, ScalarValue>>();
    HashSet<string> globalNames = new HashSet<string>(StringComparer.Ordinal);
    FSharpSet<string> externalInputs = SetModule.Empty<string>();
    FSharpSet<string> programInputs = SetModule.Empty<string>();
    List<Tuple<string, string>> mainInsts = new List<Tuple<string, string>>();
    List<VendorStBlock> globalSources = new List<VendorStBlock> { top };
    globalSources.AddRange(blocks.FindAll(b => b.Kind == "DATA_BLOCK" || b.Kind == "CONFIGURATION" || b.Kind == "FUNCTION_BLOCK" && b != main));
    globalSources.Add(main);
    foreach (VendorStBlock b in globalSources)
    {
      foreach (Tuple<string, string, string, FSharpOption<string>> d in b.Decls)
      {
        bool isOwn = b == main || b.Kind != "FUNCTION_BLOCK";
        if (!isOwn && d.Item1 != "VAR_GLOBAL") continue;
        if (b == main && fbNames.Contains(d.Item3)) { mainInsts.Add(new Tuple<string, string>(d.Item2, d.Item3)); continue; }
        if (b.Kind == "DATA_BLOCK" && fbNames.Contains(d.Item3)) continue;
        if (b == main && d.Item1 == "VAR_INPUT") programInputs = programInputs.Add(d.Item2);
        if (!globalNames.Add(d.Item2)) continue;
        globals.Add(new Tuple<string, string, ScalarValue>(d.Item2, d.Item3, initOf(d)));
      }
      foreach (string n in b.AddressedInputs) externalInputs = externalInputs.Add(n);
    }

    foreach (Tuple<VendorStBlock, VUserFbDef> fb in fbList)
    {
      FSharpMap<string, StaticVType> scope = MapModule.OfSeq(new FunctionBlockPinTypeSequence(enumTypeNames, MapModule.Empty<string, StaticVType>(), FSharpList<Tuple<string, string>>.Empty, fb.Item2.Name, fb.Item2, null, null, null, null, 0, null));
      FSharpMap<string, string> instTypes = MapModule.OfList(fb.Item2.SubFbInstances);
      FSharpSet<string> inputs = SetModule.OfList(ListModule.Map(FuncConvert.FromFunc<Tuple<string, string, ScalarValue>, string>(t => t.Item1), fb.Item2.Inputs));
      CheckStatements(fb.Item2.Name, enumTypeNames, fbDefs, scope, inputs, instTypes, fb.Item2.Body);
    }
    FSharpMap<string, StaticVType> mainScope = MapModule.Empty<string, StaticVType>();
    foreach (Tuple<string, string, ScalarValue> g in globals) mainScope = mainScope.Add(g.Item1, toStaticVType(enumTypeNames, g.Item2));
    FSharpMap<string, string> mainInstTypes = MapModule.Empty<string, string>();
    foreach (Tuple<string, string> i in mainInsts) mainInstTypes = mainInstTypes.Add(i.Item1, i.Item2);
    FSharpList<StructuredTextStatement> mainStmts = parseStStatements(enumMap, main.Body.ToString());
    CheckStatements(main.Name, enumTypeNames, fbDefs, mainScope, SetModule.Empty<string>(), mainInstTypes, mainStmts);
    return new ParsedVendorStBundle(main.Name, SeqModule.ToList(globals), fbDefs, SeqModule.ToList(mainInsts), mainStmts, externalInputs, programInputs);
  }
}

public static partial class ArtifactScanVendor
{
  /// <summary>
  /// Splits "TYPE#body" (or a radix form such as 16#FF) at its first '#'; text without a prefix
  /// comes back whole with no type.
  /// </summary>
  internal static Tuple<string, FSharpOption<string>> stripTypePrefix(string t)
  {
    int idx = t.IndexOf('#');
    return idx > 0 ? SplitRadixPrefix(t, idx, null) : new Tuple<string, FSharpOption<string>>(t, null);
  }
}
