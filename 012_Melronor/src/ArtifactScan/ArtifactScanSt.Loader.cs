using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanSt
{
  /// <summary>
  /// Stage markers: "(* [BARRIER B2] ... *)" in generated programs and "(* B2 / network 3 / ... *)"
  /// in network listings. The stage is the Bn name; its offset is where the comment starts.
  /// </summary>
  internal static readonly Regex stageMarkerRx = new Regex(@"\(\*\s*(?:\[BARRIER\s+)?(B[0-9]+)\b", RegexOptions.CultureInvariant);

  internal static StType parseStTypeName(StToken tok, string varName)
  {
    string t = tok.Text.ToUpperInvariant();
    if (string.Equals(t, "BOOL")) return StType.TyBool;
    if (string.Equals(t, "INT")) return StType.TyInt;
    if (string.Equals(t, "DINT")) return StType.TyDint;
    if (string.Equals(t, "REAL")) return StType.TyReal;
    if (string.Equals(t, "LREAL")) return StType.TyLReal;
    if (string.Equals(t, "STRING")) return StType.TyString;
    return failLoad<StType>(string.Format(CultureInfo.InvariantCulture, "Unsupported ST type '{0}' for {1} at line {2}", tok.Text, varName, tok.Line));
  }

  /// <summary>
  /// Loads one PROGRAM: its VAR / VAR_INPUT / VAR_OUTPUT sections (optionally CONSTANT) and its
  /// body, emitted to instructions. Item2 gives each instruction the 1-based ordinal of the
  /// top-level statement (network) it came from.
  /// </summary>
  internal static Tuple<StProgram, int[]> loadStProgram(string source)
  {
    StToken[] tokens = lexSt(source);
    FSharpRef<int> pos = new FSharpRef<int>(0);
    ExpectWord(tokens, pos, "PROGRAM");
    StToken nameTok = NextToken(tokens, pos, null);
    if (!nameTok.Kind.Equals(StTokenKind.TokWord))
      failLoad<Unit>(string.Format(CultureInfo.InvariantCulture, "Expected program name, got '{0}' at line {1}", nameTok.Text, nameTok.Line));
    List<StVarDecl> vars = new List<StVarDecl>();
    Dictionary<string, StVarDecl> varsByName = new Dictionary<string, StVarDecl>(StringComparer.Ordinal);
    while (true)
    {
      string section = tokens[pos.contents].Text.ToUpperInvariant();
      string direction = string.Equals(section, "VAR_INPUT") ? "input" : string.Equals(section, "VAR_OUTPUT") ? "output" : string.Equals(section, "VAR") ? "local" : null;
      if (direction == null) break;
      NextToken(tokens, pos, null);
      bool isConstant = false;
      if (string.Equals(tokens[pos.contents].Text.ToUpperInvariant(), "CONSTANT"))
      {
        NextToken(tokens, pos, null);
        isConstant = true;
      }
      while (!string.Equals(tokens[pos.contents].Text.ToUpperInvariant(), "END_VAR"))
      {
        StToken v = NextToken(tokens, pos, null);
        if (!v.Kind.Equals(StTokenKind.TokWord))
          failLoad<Unit>(string.Format(CultureInfo.InvariantCulture, "Expected variable name or END_VAR, got '{0}' at line {1}", v.Text, v.Line));
        validateIecIdent("variable", v.Text);
        if (varsByName.ContainsKey(v.Text))
          failLoad<Unit>(string.Format(CultureInfo.InvariantCulture, "Duplicate ST variable '{0}' at line {1}", v.Text, v.Line));
        ExpectWord(tokens, pos, ":");
        StType ty = parseStTypeName(NextToken(tokens, pos, null), v.Text);
        ScalarValue init;
        if (string.Equals(tokens[pos.contents].Text, ":="))
        {
          NextToken(tokens, pos, null);
          init = ParseScalarInitializer(tokens, pos, ty, v.Text);
        }
        else
        {
          init = DefaultScalarValue(ty);
        }
        ExpectWord(tokens, pos, ";");
        StVarDecl decl = new StVarDecl(v.Text, ty, direction, init, isConstant);
        vars.Add(decl);
        varsByName[v.Text] = decl;
      }
      ExpectWord(tokens, pos, "END_VAR");
    }
    FSharpList<Statement> body = ParseStatements(tokens, varsByName, pos, FSharpList<string>.Cons("END_PROGRAM", FSharpList<string>.Empty));
    ExpectWord(tokens, pos, "END_PROGRAM");
    StToken tail = tokens[pos.contents];
    if (!tail.Kind.Equals(StTokenKind.TokEof))
      failLoad<Unit>(string.Format(CultureInfo.InvariantCulture, "Unexpected '{0}' after END_PROGRAM at line {1}", tail.Text, tail.Line));

    List<int> offsets = new List<int> { 0 };
    for (int i = 0; i < source.Length; i++)
    {
      if (source[i] == '\n') offsets.Add(i + 1);
    }
    int[] lineOffsets = offsets.ToArray();
    List<Tuple<int, string>> stageList = new List<Tuple<int, string>>();
    foreach (Match m in stageMarkerRx.Matches(source))
    {
      stageList.Add(new Tuple<int, string>(m.Index, m.Groups[1].Value));
    }
    FSharpList<Tuple<int, string>> stages = SeqModule.ToList(stageList);

    List<StInstruction> instructions = new List<StInstruction>();
    List<int> netOrdinals = new List<int>();
    FSharpRef<int> branchOrd = new FSharpRef<int>(0);
    int net = 0;
    for (FSharpList<Statement> rest = body; !rest.IsEmpty; rest = rest.TailOrNull)
    {
      net++;
      EmitStatements(vars, varsByName, stages, lineOffsets, instructions, branchOrd, null, FSharpList<Statement>.Cons(rest.HeadOrDefault, FSharpList<Statement>.Empty));
      while (netOrdinals.Count < instructions.Count) netOrdinals.Add(net);
    }
    StProgram program = new StProgram(nameTok.Text, SeqModule.ToList(vars), SeqModule.ToList(instructions));
    return new Tuple<StProgram, int[]>(program, netOrdinals.ToArray());
  }
}
