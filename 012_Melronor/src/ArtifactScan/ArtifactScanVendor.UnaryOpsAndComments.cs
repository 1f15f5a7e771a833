/*
 * Evaluates unary operators and type conversions on scalar values, and returns either a new value
 * or a fault instead of throwing. It also widens a mixed numeric operand pair to a common kind.
 * Alongside these sit structural helpers: a hash over token cases, an ordinal ordering of
 * expressions and a part-by-part equality for function-block definitions. The rest serves source
 * scanning, with character tests for identifiers and a pass that removes three comment forms while
 * keeping quoted text and line breaks in place. No method keeps shared state, so calls need no
 * particular order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan {
  public static partial class ArtifactScanVendor {
    /// <summary>
    /// Branches are tried top to bottom and the first whose operator name and value case both match
    /// wins. A known name on the wrong case, such as NOT on an integer, does not fail early; it
    /// falls through to the final type-mismatch fault.
    /// </summary>
    internal static FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault> applyUnaryOp(string op, Melronor.Ir.ScalarValue v) {
      // Trimming and upper-casing make matching ignore case and surrounding spaces, so " abs "
      // selects ABS; the fault message still shows op exactly as passed in.
      string text = op.Trim().ToUpperInvariant();
      if (string.Equals(text, "NOT") && v is Melronor.Ir.ScalarValue.BooleanValue)
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewBooleanValue(((Melronor.Ir.ScalarValue.BooleanValue)v).Item == false));
      if (string.Equals(text, "+") && v is Melronor.Ir.ScalarValue.IntegerValue)
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewIntegerValue(((Melronor.Ir.ScalarValue.IntegerValue)v).Item));
      if (string.Equals(text, "+") && v is Melronor.Ir.ScalarValue.RealValue)
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewRealValue(((Melronor.Ir.ScalarValue.RealValue)v).Item));
      if (string.Equals(text, "+") && v is Melronor.Ir.ScalarValue.LRealValue)
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewLRealValue(((Melronor.Ir.ScalarValue.LRealValue)v).Item));
      // -Int32.MinValue has no Int32 representation, so that one input is reported as an overflow
      // fault rather than wrapping back to itself.
      if (string.Equals(text, "-") && v is Melronor.Ir.ScalarValue.IntegerValue) {
        int item = ((Melronor.Ir.ScalarValue.IntegerValue)v).Item;
        if (item == -2147483648)
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewIntOverflowFault("Unary negation overflow on Int32.MinValue"));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewIntegerValue(-item));
      }
      // Negating a finite float always stays finite, so the check below only rejects inputs that
      // were already infinity or NaN.
      if (string.Equals(text, "-") && v is Melronor.Ir.ScalarValue.RealValue) {
        float item2 = ((Melronor.Ir.ScalarValue.RealValue)v).Item;
        float num = -item2;
        bool flag = float.IsFinite(num);
        if (flag)
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewRealValue(num));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL unary negation"));
      }
      if (string.Equals(text, "-") && v is Melronor.Ir.ScalarValue.LRealValue) {
        double item3 = ((Melronor.Ir.ScalarValue.LRealValue)v).Item;
        double num2 = -item3;
        bool flag2 = double.IsFinite(num2);
        if (flag2)
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewLRealValue(num2));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite LREAL unary negation"));
      }
      // Math.Abs throws on Int32.MinValue, hence the explicit test ahead of the call.
      if (string.Equals(text, "ABS") && v is Melronor.Ir.ScalarValue.IntegerValue) {
        int item4 = ((Melronor.Ir.ScalarValue.IntegerValue)v).Item;
        if (!(item4 == -2147483648))
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewIntegerValue(global::System.Math.Abs(item4)));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewIntOverflowFault("ABS overflow on Int32.MinValue"));
      }
      if (string.Equals(text, "ABS") && v is Melronor.Ir.ScalarValue.RealValue) {
        float item5 = ((Melronor.Ir.ScalarValue.RealValue)v).Item;
        float num3 = global::System.MathF.Abs(item5);
        bool flag3 = float.IsFinite(num3);
        if (flag3)
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewRealValue(num3));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL ABS"));
      }
      if (string.Equals(text, "ABS") && v is Melronor.Ir.ScalarValue.LRealValue) {
        double item6 = ((Melronor.Ir.ScalarValue.LRealValue)v).Item;
        double num4 = global::System.Math.Abs(item6);
        bool flag4 = double.IsFinite(num4);
        if (flag4)
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewLRealValue(num4));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite LREAL ABS"));
      }
      // Integers beyond 2^24 may not fit exactly in a float, for example 16777217 becomes
      // 16777216f, and no fault is raised for that.
      if ((string.Equals(text, "DINT_TO_REAL") || string.Equals(text, "INT_TO_REAL") || string.Equals(text, "TO_REAL")) && v is Melronor.Ir.ScalarValue.IntegerValue) {
        int item7 = ((Melronor.Ir.ScalarValue.IntegerValue)v).Item;
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewRealValue((float)item7));
      }
      if ((string.Equals(text, "DINT_TO_LREAL") || string.Equals(text, "INT_TO_LREAL")) && v is Melronor.Ir.ScalarValue.IntegerValue) {
        int item8 = ((Melronor.Ir.ScalarValue.IntegerValue)v).Item;
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewLRealValue((double)item8));
      }
      // Widening a finite float to double is exact, so only infinity or NaN inputs are rejected.
      if ((string.Equals(text, "REAL_TO_LREAL") || string.Equals(text, "TO_LREAL")) && v is Melronor.Ir.ScalarValue.RealValue) {
        float item9 = ((Melronor.Ir.ScalarValue.RealValue)v).Item;
        if (float.IsFinite(item9))
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewLRealValue((double)item9));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL_TO_LREAL"));
      }
      // Narrowing can overflow: an LREAL of 1e39 exceeds the float range, becomes infinity and
      // yields a fault.
      if (string.Equals(text, "LREAL_TO_REAL") && v is Melronor.Ir.ScalarValue.LRealValue) {
        double item10 = ((Melronor.Ir.ScalarValue.LRealValue)v).Item;
        float num5 = (float)item10;
        bool flag5 = float.IsFinite(num5);
        if (flag5)
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewRealValue(num5));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite LREAL_TO_REAL"));
      }
      // Non-finite and out-of-range inputs fault. In-range values go through MathF.Round, which by
      // default rounds halves to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
      if ((string.Equals(text, "REAL_TO_DINT") || string.Equals(text, "REAL_TO_INT") || string.Equals(text, "TO_DINT")) && v is Melronor.Ir.ScalarValue.RealValue) {
        float num6 = ((Melronor.Ir.ScalarValue.RealValue)v).Item;
        if (!float.IsFinite(num6) || num6 > int.MaxValue || num6 < int.MinValue)
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewIntOverflowFault("REAL_TO_DINT overflow"));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewIntegerValue((int)global::System.MathF.Round(num6)));
      }
      // Same bounds and rounding as the REAL case in double precision: 2.5 rounds to 2 and -1.7 to
      // -2.
      if ((string.Equals(text, "LREAL_TO_DINT") || string.Equals(text, "LREAL_TO_INT")) && v is Melronor.Ir.ScalarValue.LRealValue) {
        double num9 = ((Melronor.Ir.ScalarValue.LRealValue)v).Item;
        if (!double.IsFinite(num9) || num9 > int.MaxValue || num9 < int.MinValue)
          return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewIntOverflowFault("LREAL_TO_DINT overflow"));
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(Melronor.Ir.ScalarValue.NewIntegerValue((int)global::System.Math.Round(num9)));
      }
      // These names return the value untouched for every case, with no type or range check, so
      // they act as plain copies.
      if (string.Equals(text, "MOVE") || string.Equals(text, "MOV") || string.Equals(text, "INT_TO_DINT") || string.Equals(text, "DINT_TO_INT"))
        return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewOk(v);
      // Builds the type-mismatch text from the original op and the %A rendering of the value.
      FSharpFunc<string, FSharpFunc<Melronor.Ir.ScalarValue, string>> clo = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<Melronor.Ir.ScalarValue, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<Melronor.Ir.ScalarValue, string>>, Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, Melronor.Ir.ScalarValue>>("Unsupported unary op %s on %A"));
      return FSharpResult<Melronor.Ir.ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewTypeMismatchFault(clo.Invoke(op).Invoke(v)));
    }

    /// <summary>
    /// Widens the narrower side of a numeric pair so both share one kind, ranked integer, then
    /// REAL, then LREAL. For example (IntegerValue 3, RealValue 1.5f) becomes (RealValue 3f,
    /// RealValue 1.5f). Pairs of one kind, or with a non-numeric side, come back unchanged, and
    /// every return keeps the left and right positions.
    /// </summary>
    internal static global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue> promoteNumericPair(Melronor.Ir.ScalarValue lv, Melronor.Ir.ScalarValue rv) {
      if (lv is Melronor.Ir.ScalarValue.LRealValue) {
        if (rv is Melronor.Ir.ScalarValue.IntegerValue)
          return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(lv, Melronor.Ir.ScalarValue.NewLRealValue((double)((Melronor.Ir.ScalarValue.IntegerValue)rv).Item));
        if (rv is Melronor.Ir.ScalarValue.RealValue)
          return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(lv, Melronor.Ir.ScalarValue.NewLRealValue((double)((Melronor.Ir.ScalarValue.RealValue)rv).Item));
        return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(lv, rv);
      }
      // A REAL left side meets an LREAL right side by widening the left, not by narrowing the
      // right, so no precision is lost.
      if (lv is Melronor.Ir.ScalarValue.RealValue) {
        Melronor.Ir.ScalarValue.RealValue realValue = (Melronor.Ir.ScalarValue.RealValue)lv;
        if (rv is Melronor.Ir.ScalarValue.IntegerValue)
          return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(lv, Melronor.Ir.ScalarValue.NewRealValue((float)((Melronor.Ir.ScalarValue.IntegerValue)rv).Item));
        if (rv is Melronor.Ir.ScalarValue.LRealValue)
          return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(Melronor.Ir.ScalarValue.NewLRealValue((double)realValue.Item), rv);
        return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(lv, rv);
      }
      if (lv is Melronor.Ir.ScalarValue.IntegerValue) {
        Melronor.Ir.ScalarValue.IntegerValue integerValue = (Melronor.Ir.ScalarValue.IntegerValue)lv;
        if (rv is Melronor.Ir.ScalarValue.RealValue)
          return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(Melronor.Ir.ScalarValue.NewRealValue((float)integerValue.Item), rv);
        if (rv is Melronor.Ir.ScalarValue.LRealValue)
          return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(Melronor.Ir.ScalarValue.NewLRealValue((double)integerValue.Item), rv);
      }
      // Reached for integer pairs, for non-numeric left values and for an integer left beside a
      // non-numeric right.
      return new global::System.Tuple<Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>(lv, rv);
    }

    /// <summary>
    /// Only the four cases that carry text are hashed from it. The tag enters as (tag &lt;&lt; 6) +
    /// (tag &gt;&gt; 2), which is 0, 64, 128 and 706 for tags 0, 1, 2 and 11. That term is added to
    /// the text hash and a fixed constant, and a null text counts as 0. Every other case hashes to
    /// its bare tag, so all tokens of such a case share one hash.
    /// </summary>
    internal static int TokenHash(StToken2 @this, Microsoft.FSharp.Core.Unit unitVar) {
      int num = 0;
      string text;
      switch (@this.Tag) {
      case 0:
        num = 0;
        text = ((StToken2.TIdent)@this).Text2;
        return -1640531527 + ((text == null ? 0 : ((object)text).GetHashCode()) + ((num << 6) + (num >> 2)));
      case 1:
        num = 1;
        text = ((StToken2.TNumber)@this).Literal;
        return -1640531527 + ((text == null ? 0 : ((object)text).GetHashCode()) + ((num << 6) + (num >> 2)));
      case 2:
        num = 2;
        text = ((StToken2.TString)@this).Content;
        return -1640531527 + ((text == null ? 0 : ((object)text).GetHashCode()) + ((num << 6) + (num >> 2)));
      case 11:
        num = 11;
        text = ((StToken2.OperatorToken)@this).Symbol;
        return -1640531527 + ((text == null ? 0 : ((object)text).GetHashCode()) + ((num << 6) + (num >> 2)));
      default:
        return @this.tag;
      }
    }

    /// <summary>
    /// Orders two expressions of the same case lexicographically: names and operators by ordinal
    /// string comparison, then sub-expressions or constant values by generic comparison. obj is
    /// cast without a tag check, so callers must have matched both tags first. Tags 1 to 4 have
    /// their own branches and any other tag is read as a constant.
    /// </summary>
    internal static int CompareExpr(VStExpr @this, VStExpr obj, Microsoft.FSharp.Core.Unit unitVar) {
      int num;
      switch (@this.Tag) {
      case 1:
        num = global::System.String.CompareOrdinal(((VStExpr.EVar)@this).Name2, ((VStExpr.EVar)obj).Name2);
        break;
      case 2: {
        VStExpr.EMember eMember = (VStExpr.EMember)@this;
        VStExpr.EMember eMember2 = (VStExpr.EMember)obj;
        int num2;
        // The first non-zero result wins: base names decide, and only equal bases fall through to
        // member names, so base a with member z sorts before base b with member a.
        num = (num2 = global::System.String.CompareOrdinal(eMember._baseName, eMember2._baseName)) >= 0 ? num2 > 0 ? num2 : global::System.String.CompareOrdinal(eMember._memberName, eMember2._memberName) : num2;
        break;
      }
      case 3: {
        VStExpr.EUnary eUnary = (VStExpr.EUnary)@this;
        VStExpr.EUnary eUnary2 = (VStExpr.EUnary)obj;
        int num3;
        // Operator text decides first, and only equal operators go on to compare the operand
        // sub-expressions.
        num = (num3 = global::System.String.CompareOrdinal(eUnary.Op, eUnary2.Op)) >= 0 ? num3 > 0 ? num3 : eUnary._inner.CompareTo(eUnary2._inner, LanguagePrimitives.GenericComparer) : num3;
        break;
      }
      case 4: {
        VStExpr.EBinary eBinary = (VStExpr.EBinary)@this;
        VStExpr.EBinary eBinary2 = (VStExpr.EBinary)obj;
        int num3;
        // Compares the operator, then the left operand, then the right operand, each consulted
        // only when every earlier one compared equal.
        if ((num3 = global::System.String.CompareOrdinal(eBinary.Op, eBinary2.Op)) < 0 || num3 > 0)
          num = num3;
        else {
          int num4;
          num = (num4 = eBinary.Left2.CompareTo(eBinary2.Left2, LanguagePrimitives.GenericComparer)) >= 0 ? num4 > 0 ? num4 : eBinary.Right2.CompareTo(eBinary2.Right2, LanguagePrimitives.GenericComparer) : num4;
        }
        break;
      }
      default:
        num = ((VStExpr.EConst)@this).Value.CompareTo(((VStExpr.EConst)obj).Value, LanguagePrimitives.GenericComparer);
        break;
      }
      return num;
    }

    /// <summary>
    /// Stops at the first difference, checking name, inputs, outputs, locals, sub-instances and
    /// body in that order. The name uses ordinal string equality, and the other parts use their
    /// structural Equals with comp passed through.
    /// </summary>
    internal static bool FbDefEquals(VUserFbDef @this, VUserFbDef obj, global::System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
      if (obj == null)
        return false;
      if (!global::System.String.Equals(@this.Name, obj.Name))
        return false;
      if (!@this.Inputs.Equals(obj.Inputs, comp))
        return false;
      if (!@this.Outputs.Equals(obj.Outputs, comp))
        return false;
      if (!@this.Locals.Equals(obj.Locals, comp))
        return false;
      if (!@this.SubFbInstances.Equals(obj.SubFbInstances, comp))
        return false;
      return @this.Body.Equals(obj.Body, comp);
    }
    /// <summary>
    /// An identifier may open with any Unicode letter, an underscore or '#'. isIdentPart rejects
    /// '#', so it can appear only as the first character.
    /// </summary>
    internal static bool isIdentStart(char c) {
      if (char.IsLetter(c))
        return true;
      return c == '_' ? true : c == '#';
    }

    internal static bool isIdentPart(char c) {
      if (char.IsLetterOrDigit(c))
        return true;
      return c == '_';
    }

    /// <summary>
    /// Drops (* *) blocks, { } blocks and // line comments, and copies everything else character
    /// for character, including quoted text. Each block leaves one space plus the newlines it
    /// contained, so text after it keeps its line number: a(*x, newline, y*)b becomes a, newline,
    /// space, b. Blocks do not nest, because the first *) closes one, and an unclosed block or
    /// quote runs to the end of the input.
    /// </summary>
    internal static string stripBlockAndLineComments(string src) {
      global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder(src.Length);
      int length;
      int num = (length = src.Length);
      int num2 = 0;
      // A // comment is skipped up to but not including its newline, which the next pass copies
      // through like any other character.
      while (num2 < length)
        if (num2 + 1 < num && src[num2] == '(' && src[num2 + 1] == '*') {
          num2 = num2 + 2;
          bool flag = false;
          while (num2 < num && !flag)
            if (num2 + 1 < num && src[num2] == '*' && src[num2 + 1] == ')') {
              num2 = num2 + 2;
              flag = true;
            } else {
              if (src[num2] == '\n')
                _ = stringBuilder.Append('\n');
              num2 = num2 + 1;
            }
          // The single space keeps the tokens on either side from merging, so a(*c*)b yields "a b"
          // rather than "ab".
          _ = stringBuilder.Append(' ');
        } else if (num2 + 1 < num && src[num2] == '/' && src[num2 + 1] == '/')
          while (num2 < num && src[num2] != '\n')
            num2 = num2 + 1;
        else {
          char c;
          // Brace comments follow the same rules as (* *) blocks: contents are dropped, inner
          // newlines are kept and one space is left behind.
          if ((c = src[num2]) == '{') {
            num2 = num2 + 1;
            while (num2 < num && src[num2] != '}') {
              if (src[num2] == '\n')
                _ = stringBuilder.Append('\n');
              num2 = num2 + 1;
            }
            if (num2 < num && src[num2] == '}')
              num2 = num2 + 1;
            _ = stringBuilder.Append(' ');
          } else if (c == '\'') {
            // Quoted text is copied verbatim so comment markers inside it survive; a literal ends
            // at the next quote of the same kind, with no escape handling.
            _ = stringBuilder.Append(src[num2]);
            num2 = num2 + 1;
            while (num2 < num && src[num2] != '\'') {
              _ = stringBuilder.Append(src[num2]);
              num2 = num2 + 1;
            }
            if (num2 < num && src[num2] == '\'') {
              _ = stringBuilder.Append('\'');
              num2 = num2 + 1;
            }
          } else if (c == '"') {
            _ = stringBuilder.Append(src[num2]);
            num2 = num2 + 1;
            while (num2 < num && src[num2] != '"') {
              _ = stringBuilder.Append(src[num2]);
              num2 = num2 + 1;
            }
            if (num2 < num && src[num2] == '"') {
              _ = stringBuilder.Append('"');
              num2 = num2 + 1;
            }
          } else {
            _ = stringBuilder.Append(src[num2]);
            num2 = num2 + 1;
          }
        }
      return stringBuilder.ToString();
    }
  }
}
