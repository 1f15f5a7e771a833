/*
 * Classifies instruction-list mnemonics and operand strings, and turns contact instructions into
 * CoilCondition terms. A load mnemonic goes through contactFromLoad, and an AND/OR mnemonic
 * through contactFromAndOr, which first folds the constant relays and then hands off to
 * ContactFromAndOrOperator. destOperand decides which operand a function instruction writes, with
 * help from isShiftRotateDest. The nested fold classes wrap each bit in an And with the
 * accumulator. The get…Test accessors read the fields of a CoilRung. No mutable state is shared:
 * every nested class keeps one stateless static instance.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Adapter {

[global::Microsoft.FSharp.Core.RequireQualifiedAccessAttribute()]
public static partial class MelsecIlToIrRung {
  internal static bool isShiftRotateDest(string opU) {
    // Removes one trailing 'P' first; the length guard leaves a lone "P" as it is.
    string a = opU.Length > 1 && opU[opU.Length - 1] == 'P' ? opU.Substring(0, opU.Length - 1) : opU;
    // Only after that is a leading 'D' removed, so "DROLP" becomes "DROL" and then "ROL".
    string f = a.Length > 1 && a[0] == 'D' ? a.Substring(1) : a;
    // For these mnemonics the first operand is the one written, and destOperand relies on that in
    // its two-operand case.
    if ((f == "SFL" || f == "SFR" || f == "ROL") || (f == "ROR" || f == "RCL" || f == "RCR")) {
      return true;
    } else {
      return f == "BSET" || f == "BRST";
    }
  }
  internal static bool isConstantAddr(string addr) {
    // A bare "K" or "H" is rejected, so there is always at least one character after the prefix.
    if (addr.Length < 2) {
      return false;
    } else {
      string a;
      if (addr[0] == 'K') {
        // e is addr.Length - 1, so the Substring takes everything after the prefix; for "K10", e =
        // 2 and the result is "10".
        int c = addr.Length; int d = 0 + c - 1; int e = d - 1 + 1; string f; if (e <= 0) { f = string.Empty; } else { f = addr.Substring(1, e); } a = f;
        // Every character after 'K' must be a digit: "K10" is true, while "K-5" is false because
        // '-' fails the test.
        return Microsoft.FSharp.Collections.SeqModule.ForAll<char>(MelsecIlToIrRung.DigitPredicate.DigitInstance, a);
      } else {
        if (addr[0] == 'H') {
          int g = addr.Length;
          int h = 0 + g - 1;
          int i = h - 1 + 1;
          string j;
          if (i <= 0) { j = string.Empty; } else { j = addr.Substring(1, i); }
          a = j;
          // Both cases are accepted after 'H', so "H1f" and "H1F" are both constants.
          return Microsoft.FSharp.Collections.SeqModule.ForAll<char>(MelsecIlToIrRung.HexDigitPredicate.HexDigitInstance, a);
        } else {
          return false;
        }
      }
    }
  }
  /// <summary>
  /// Walks the list by its tails to count the operands: none gives "", one gives that operand, two
  /// gives the second unless the mnemonic writes its first, and three or more gives the last (for
  /// "+ D0 D1 D2" that is "D2").
  /// </summary>
  internal static string destOperand(string opU, FSharpList<string> ops) {
    FSharpList<string> a = ops;
    if (a.TailOrNull != null) {
      FSharpList<string> b = a.TailOrNull;
      if (b.TailOrNull == null) {
        return a.HeadOrDefault;
      } else {
        FSharpList<string> c = b.TailOrNull;
        if (c.TailOrNull == null) {
          // The "ZRST" comparison is exact, while isShiftRotateDest also accepts the D and P
          // forms; for "SFL D0 K4" the result is "D0".
          if (string.Equals(opU, "ZRST") || string.Equals(opU, "ZRSTP") || MelsecIlToIrRung.isShiftRotateDest(opU)) {
            return a.HeadOrDefault;
          } else {
            return b.HeadOrDefault;
          }
        } else {
          // Exactly three operands for these block or encode mnemonics gives the second one: "BMOV
          // D0 D100 K10" yields "D100".
          if (c.TailOrNull.TailOrNull == null && (string.Equals(opU, "BMOV") || string.Equals(opU, "BMOVP") || (string.Equals(opU, "FMOV") || string.Equals(opU, "FMOVP") || string.Equals(opU, "DECO") || string.Equals(opU, "DECOP") || string.Equals(opU, "ENCO")) || string.Equals(opU, "ENCOP"))) {
            return b.HeadOrDefault;
          } else {
            // Indexing an F# list walks it from the head, so this is linear in the operand count.
            return ops[ops.Length - 1];
          }
        }
      }
    } else {
      return "";
    }
  }
  internal static string StripAddressPrefix(string addr, Microsoft.FSharp.Core.Unit unitVar) {
    // addr must not be empty, because addr[0] is read before any length check.
    if (addr[0] == '@') {
      // Drops the '@', so "@D100" becomes "D100".
      int a = addr.Length; int b = 0 + a - 1; int c = b - 1 + 1; if (c <= 0) { return string.Empty; } else { return addr.Substring(1, c); }
    } else {
      // Handles only a single-digit count after 'K' followed by an uppercase letter; "K12M0" does
      // not match and is returned unchanged.
      if (((addr[0] == 'K' && addr.Length >= 3) && char.IsDigit(addr[1])) && char.IsUpper(addr[2])) {
        // For "K4M0", d = 4 and f = 2, so Substring(2, 2) returns "M0".
        int d = addr.Length; int e = 0 + d - 1; int f = e - 2 + 1; if (f <= 0) { return string.Empty; } else { return addr.Substring(2, f); }
      } else {
        return addr;
      }
    }
  }
  internal static bool isContactLoad(string opU) {
    // The match is exact and case-sensitive, so the caller must pass an uppercased mnemonic.
    return (((((((string.Equals(opU, "LD") || string.Equals(opU, "LDI")) || string.Equals(opU, "LDP")) || string.Equals(opU, "LDF")) || string.Equals(opU, "LDPI")) || string.Equals(opU, "LDFI"))));
  }
  internal static bool isContactAnd(string opU) {
    return (((((((string.Equals(opU, "AND") || string.Equals(opU, "ANI")) || string.Equals(opU, "ANDP")) || string.Equals(opU, "ANDF")) || string.Equals(opU, "ANDPI")) || string.Equals(opU, "ANDFI"))));
  }
  internal static bool isContactOr(string opU) {
    return (((((((string.Equals(opU, "OR") || string.Equals(opU, "ORI")) || string.Equals(opU, "ORP")) || string.Equals(opU, "ORF")) || string.Equals(opU, "ORPI")) || string.Equals(opU, "ORFI"))));
  }
  /// <summary>
  /// Operands that the code treats as always on; contacts on them are folded to constants.
  /// </summary>
  internal static bool isAlwaysTrueRelay(string operand) {
    if (string.Equals(operand, "SM400")) {
      return true;
    } else {
      return string.Equals(operand, "M8000");
    }
  }
  /// <summary>
  /// Operands treated as always off, the mirror of isAlwaysTrueRelay.
  /// </summary>
  internal static bool isAlwaysFalseRelay(string operand) {
    if (!(string.Equals(operand, "SM401"))) {
      return string.Equals(operand, "M8001");
    } else {
      return true;
    }
  }
  internal static CoilCondition contactFromLoad(string opU, string operand) {
    // Constants are checked before the mnemonic, and only LDI inverts them, so "LDP SM400" gives
    // AlwaysTrue and "LDI SM400" gives AlwaysFalse.
    if (MelsecIlToIrRung.isAlwaysTrueRelay(operand)) {
      return string.Equals(opU, "LDI") ? CoilCondition.AlwaysFalse : CoilCondition.AlwaysTrue;
    } else {
      if (MelsecIlToIrRung.isAlwaysFalseRelay(operand)) {
        return string.Equals(opU, "LDI") ? CoilCondition.AlwaysTrue : CoilCondition.AlwaysFalse;
      } else {
        // Each load form maps to one condition shape; an inverted edge becomes Not around Rising
        // or Falling.
        if (string.Equals(opU, "LD")) {
          return CoilCondition.NewVar(operand);
        } else {
          if (string.Equals(opU, "LDI")) {
            return CoilCondition.NewNegVar(operand);
          } else {
            if (string.Equals(opU, "LDP")) {
              return CoilCondition.NewRising(operand);
            } else {
              if (string.Equals(opU, "LDF")) {
                return CoilCondition.NewFalling(operand);
              } else {
                if (string.Equals(opU, "LDPI")) {
                  return CoilCondition.NewNot(CoilCondition.NewRising(operand));
                } else {
                  if (string.Equals(opU, "LDFI")) {
                    return CoilCondition.NewNot(CoilCondition.NewFalling(operand));
                  } else {
                    // Any mnemonic outside the six load forms falls back to a plain Var.
                    return CoilCondition.NewVar(operand);
                  }
                }
              }
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Each AND mnemonic shares its branch with its OR twin, because only the condition shape is
  /// built here and the caller decides how to combine it.
  /// </summary>
  internal static CoilCondition ContactFromAndOrOperator(string opU, string operand, Unit unitVar) {
    if (string.Equals(opU, "AND") || string.Equals(opU, "OR")) {
      return CoilCondition.NewVar(operand);
    } else {
      if (string.Equals(opU, "ANI") || string.Equals(opU, "ORI")) {
        return CoilCondition.NewNegVar(operand);
      } else {
        if (string.Equals(opU, "ANDP") || string.Equals(opU, "ORP")) {
          return CoilCondition.NewRising(operand);
        } else {
          if (string.Equals(opU, "ANDF") || string.Equals(opU, "ORF")) {
            return CoilCondition.NewFalling(operand);
          } else {
            if (string.Equals(opU, "ANDPI") || string.Equals(opU, "ORPI")) {
              return CoilCondition.NewNot(CoilCondition.NewRising(operand));
            } else {
              if (string.Equals(opU, "ANDFI") || string.Equals(opU, "ORFI")) {
                return CoilCondition.NewNot(CoilCondition.NewFalling(operand));
              } else {
                // Unknown mnemonics become a plain Var, as in contactFromLoad.
                return CoilCondition.NewVar(operand);
              }
            }
          }
        }
      }
    }
  }
  internal static CoilCondition contactFromAndOr(string opU, string operand, bool isAnd) {
    // Constant relays are folded first, and only ANI and ORI invert them; "ANDF M8001" therefore
    // gives AlwaysFalse.
    if (MelsecIlToIrRung.isAlwaysTrueRelay(operand)) {
      return string.Equals(opU, "ANI") || string.Equals(opU, "ORI") ? CoilCondition.AlwaysFalse : CoilCondition.AlwaysTrue;
    } else {
      if (MelsecIlToIrRung.isAlwaysFalseRelay(operand)) {
        return string.Equals(opU, "ANI") || string.Equals(opU, "ORI") ? CoilCondition.AlwaysTrue : CoilCondition.AlwaysFalse;
      } else {
        // The Unit argument is passed as null, which is the F# representation of ().
        return MelsecIlToIrRung.ContactFromAndOrOperator(opU, operand, null);
      }
    }
  }
  internal static bool IsDotQualifiedJump(string s) {
    // The dot must sit at index 1 or 2, so the prefix has one or two characters: ".X" and "ABC.D"
    // are both rejected.
    int num = s.IndexOf('.');
    if (!((num > 0 && num <= 2))) {
      return false;
    } else {
      // The prefix is compared after uppercasing, so "gp.READ" matches "GP".
      string a = s.Substring(0, num).ToUpperInvariant();
      return (((string.Equals(a, "G") || string.Equals(a, "GP")) || string.Equals(a, "Z")) || string.Equals(a, "ZP") || string.Equals(a, "J")) || string.Equals(a, "JP");
    }
  }
  internal static bool isFunctionMnemonic(string op) {
    // a is op without a trailing 'P' in either case: "MOVP" becomes "MOV", and a lone "P" is kept.
    string a = op.Length > 1 && op.EndsWith("P", StringComparison.OrdinalIgnoreCase) ? op.Substring(0, op.Length - 1) : op;
    // Both the raw and the stripped forms are uppercased before the table lookup, so "movp" is
    // found when "MOV" is in InstructionNames.
    if (Patterns.SyntaxTables.InstructionNames.Contains(op.ToUpperInvariant()) || Patterns.SyntaxTables.InstructionNames.Contains(a.ToUpperInvariant()) || MelsecIlToIrRung.IsDotQualifiedJump(op)
        || string.Equals(op, "+") || string.Equals(op, "-") || string.Equals(op, "*") || string.Equals(op, "/")
        || string.Equals(op, "=") || string.Equals(op, "<>") || string.Equals(op, "<") || string.Equals(op, ">")
        || string.Equals(op, "<=") || string.Equals(op, ">=")) {
      return true;
    } else {
      // The symbol with a P suffix is also accepted here, for example "+P", whose stripped form is
      // "+".
      return (string.Equals(a, "+") || string.Equals(a, "-") || string.Equals(a, "*")) || string.Equals(a, "/");
    }
  }
  /// <summary>
  /// Returns None (null) for any rung that is not a CoilRung.
  /// </summary>
  public static FSharpOption<CoilCondition> getRungCondTest(Rung rung) {
    {
      if (rung is Rung.CoilRung a) {
        return FSharpOption<CoilCondition>.Some(a._cond);
      } else {
        return null;
      }
    }
  }
  /// <summary>
  /// Non-coil rungs give "" rather than null.
  /// </summary>
  public static string getRungBitTest(Rung rung) {
    {
      if (rung is Rung.CoilRung a) {
        return a._bit;
      } else {
        return "";
      }
    }
  }
  /// <summary>
  /// The comment is an option: when it is None (null) or the rung is not a CoilRung, the result
  /// falls through to "".
  /// </summary>
  public static string getRungCommentTest(Rung rung) {
    {
      if (rung is Rung.CoilRung a) {
        if (!object.ReferenceEquals(a._comment, null)) {
          return a._comment.Value;
        }
      }
      return "";
    }
  }
  /// <summary>
  /// Stateless predicate passed to SeqModule.ForAll; the single static instance is reused on every
  /// call.
  /// </summary>
  [Serializable]
  internal sealed class DigitPredicate : FSharpFunc<char, bool> {
    internal DigitPredicate() {
    }
    public override bool Invoke(char c) {
      return char.IsDigit(c);
    }
    internal static readonly MelsecIlToIrRung.DigitPredicate DigitInstance = new MelsecIlToIrRung.DigitPredicate();
  }
  /// <summary>
  /// Accepts the ASCII letters A–F in either case, plus whatever char.IsDigit accepts.
  /// </summary>
  [Serializable]
  internal sealed class HexDigitPredicate : FSharpFunc<char, bool> {
    internal HexDigitPredicate() {
    }
    public override bool Invoke(char c) {
      return char.IsDigit(c) || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
    }
    internal static readonly MelsecIlToIrRung.HexDigitPredicate HexDigitInstance = new MelsecIlToIrRung.HexDigitPredicate();
  }
  /// <summary>
  /// Fold step that takes the accumulator and an (index, bit) pair and returns And[Var bit, acc].
  /// Folding bits b1 and then b2 from a seed s yields And[Var b2, And[Var b1, s]], with the newest
  /// bit outermost.
  /// </summary>
  [Serializable]
  internal sealed class FirstAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal FirstAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.FirstAndFold FirstAndFoldInstance = new MelsecIlToIrRung.FirstAndFold();
  }
  /// <summary>
  /// Same step as FirstAndFold; the result depends only on the bit and the accumulator.
  /// </summary>
  [Serializable]
  internal sealed class SecondAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal SecondAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.SecondAndFold SecondAndFoldInstance = new MelsecIlToIrRung.SecondAndFold();
  }
  /// <summary>
  /// Same And-wrapping step, kept as its own singleton.
  /// </summary>
  [Serializable]
  internal sealed class ThirdAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal ThirdAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.ThirdAndFold ThirdAndFoldInstance = new MelsecIlToIrRung.ThirdAndFold();
  }
  /// <summary>
  /// Same And-wrapping step as the folds above.
  /// </summary>
  [Serializable]
  internal sealed class FourthAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal FourthAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.FourthAndFold FourthAndFoldInstance = new MelsecIlToIrRung.FourthAndFold();
  }
  /// <summary>
  /// Same step: the bit becomes a Var placed before the accumulator in a new And.
  /// </summary>
  [Serializable]
  internal sealed class FifthAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal FifthAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.FifthAndFold FifthAndFoldInstance = new MelsecIlToIrRung.FifthAndFold();
  }
  /// <summary>
  /// Same And-wrapping step as FirstAndFold.
  /// </summary>
  [Serializable]
  internal sealed class SixthAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal SixthAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.SixthAndFold SixthAndFoldInstance = new MelsecIlToIrRung.SixthAndFold();
  }
  /// <summary>
  /// Same And-wrapping step as FirstAndFold.
  /// </summary>
  [Serializable]
  internal sealed class SeventhAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal SeventhAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.SeventhAndFold SeventhAndFoldInstance = new MelsecIlToIrRung.SeventhAndFold();
  }
  /// <summary>
  /// Same And-wrapping step as FirstAndFold.
  /// </summary>
  [Serializable]
  internal sealed class EighthAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal EighthAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.EighthAndFold EighthAndFoldInstance = new MelsecIlToIrRung.EighthAndFold();
  }
  /// <summary>
  /// Same And-wrapping step as FirstAndFold.
  /// </summary>
  [Serializable]
  internal sealed class NinthAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal NinthAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.NinthAndFold NinthAndFoldInstance = new MelsecIlToIrRung.NinthAndFold();
  }
  /// <summary>
  /// Same digit test as DigitPredicate, exposed through its own static instance.
  /// </summary>
  [Serializable]
  internal sealed class DigitCharPredicate : FSharpFunc<char, bool> {
    internal DigitCharPredicate() {
    }
    public override bool Invoke(char c) {
      return char.IsDigit(c);
    }
    internal static readonly MelsecIlToIrRung.DigitCharPredicate DigitCharPredicateInstance = new MelsecIlToIrRung.DigitCharPredicate();
  }
  /// <summary>
  /// The last fold step; like the others, it nests each new bit outside what has been built so far.
  /// </summary>
  [Serializable]
  internal sealed class TenthAndFold : OptimizedClosures.FSharpFunc<CoilCondition, Tuple<int, string>, CoilCondition> {
    internal TenthAndFold() {
    }
    public override CoilCondition Invoke(CoilCondition acc, Tuple<int, string> tupledArg) {
      int idx = tupledArg.Item1;
      string bit = tupledArg.Item2;
      return CoilCondition.NewAnd(new CoilCondition[] {CoilCondition.NewVar(bit), acc});
    }
    internal static readonly MelsecIlToIrRung.TenthAndFold TenthAndFoldInstance = new MelsecIlToIrRung.TenthAndFold();
  }
}
}
