/*
 * Provides the ordering, hashing and equality rules for four record types (expression nodes, state
 * slots, operations and transactions), along with helpers that build short hashed ids and read
 * strings out of JSON. Each type gets a plain compare and a comparer-taking "With" compare that
 * check fields in the same order, plus a hash. Slots, operations and transactions also get an
 * equality check. Longer compares hand their tail fields to a details helper. Ids come from a
 * SHA-256 digest of a JSON array, so the same (kind, owner, role) triple always gives the same id.
 * addSlot ties the id helpers to slot creation by appending to a caller-owned list.
 */
namespace Melronor.Ir
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Microsoft.FSharp.Core;
  using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
  using Microsoft.FSharp.Collections;
  using System.Security.Cryptography;
  using System.Text;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class ControlInspection
  {
    /// <summary>
    /// Schema tag for inspection output. As a const, its text is copied into each caller at build
    /// time, so changing it means rebuilding those callers too.
    /// </summary>
    [global::Microsoft.FSharp.Core.LiteralAttribute()]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public const
    string Schema = "melronor-control-inspection/1";
    /// <summary>
    /// Schema tag for plans. Like the other literals here, it is inlined into callers.
    /// </summary>
    [global::Microsoft.FSharp.Core.LiteralAttribute()]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public const
    string PlanSchema = "melronor-control-plan/1";
    /// <summary>
    /// Fixed string naming this inspection compiler's format. It is inlined like the schema tags.
    /// </summary>
    [global::Microsoft.FSharp.Core.LiteralAttribute()]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public const
    string CompilerVersion = "melronor-control-inspection-compiler/1";

    /// <summary>
    /// Orders expression nodes by Op, DataType, Reference, Literal, then Children, and returns at
    /// the first field that differs. Id takes no part here, so two nodes that differ only in Id
    /// compare as 0. The unit argument carries nothing; callers in this class pass null for it.
    /// </summary>
    internal static int compareExpressionNode(ControlInspection.ExpressionNode _this, ControlInspection.ExpressionNode obj,
      Microsoft.FSharp.Core.Unit unitVar)
      {
        int num;
        // The comparer fetched here is used only for the Children list at the end. The later
        // reassignments fetch the same shared comparer again.
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        // Ordinal comparison goes by UTF-16 code units, with no culture rules. For example, "B"
        // sorts before "a" because 0x42 < 0x61, and a null string sorts before any non-null one.
        num = string.CompareOrdinal(_this.Op, obj.Op);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num2 = string.CompareOrdinal(_this.DataType, obj.DataType);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        // Option comparison puts None ahead of any Some, then compares the wrapped strings.
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, _this.Reference, obj.Reference);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        // Literal is an optional ScalarValue. None sorts first, and two Some values are compared
        // structurally through the generic comparer.
        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(LanguagePrimitives.GenericComparer, _this.Literal, obj.Literal);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        FSharpList<string> crr = _this.Children;
        FSharpList<string> crr2 = obj.Children;
        // Lists compare element by element, and a list that is a prefix of the other sorts first.
        // For example, ["a"] comes before ["a"; "b"], which comes before ["b"].
        return crr.CompareTo(crr2, genericComparer);
      }

    /// <summary>
    /// Same field order as compareExpressionNode, but the caller's comparer is passed into the
    /// option and list comparisons instead of the default generic comparer. The two stay consistent
    /// only if the field order stays identical in both.
    /// </summary>
    internal static int compareExpressionNodeWith(IComparer comp, ControlInspection.ExpressionNode _this,
      ControlInspection.ExpressionNode objTemp, Unit unitVar)
      {
        int num = string.CompareOrdinal(_this.Op, objTemp.Op);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2 = string.CompareOrdinal(_this.DataType, objTemp.DataType);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        // comp decides how the two optional references are ordered once both are Some.
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, _this.Reference, objTemp.Reference);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.Literal, objTemp.Literal);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        FSharpList<string> crr = _this.Children;
        FSharpList<string> crr2 = objTemp.Children;
        // The list comparison also defers to comp for each pair of child ids.
        return crr.CompareTo(crr2, comp);
      }

    /// <summary>
    /// Folds the fields into one int in reverse declaration order: Children, Literal, Reference,
    /// DataType, Op, then Id. Each step computes num = C + (h + (num &lt;&lt; 6) + (num &gt;&gt;
    /// 2)), where C is the same fixed constant every time. Int arithmetic here is unchecked, so
    /// overflow wraps instead of throwing. Id is part of the hash even though it is not part of the
    /// comparison.
    /// </summary>
    internal static int hashExpressionNode(IEqualityComparer comp, ControlInspection.ExpressionNode _this, Unit unitVar)
      {
        int num = 0;
        // With num starting at 0, the shifts add nothing on the first step, so num becomes C plus
        // the Children hash. Every later step also mixes in the shifted running value, so swapping
        // two fields changes the result.
        num = -1640531527 + (_this.Children.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.Literal) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, _this.Reference) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string cro = _this.DataType;
        int num3;
        // A null string contributes 0 instead of throwing. Non-null strings use
        // string.GetHashCode, which .NET randomizes per process, so these hashes must not be
        // persisted or compared across runs.
        if (cro == null)
        {
          num3 = 0;
        }
        else
        {
          num3 = cro.GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        cro = _this.Op;
        int num5;
        if (cro == null)
        {
          num5 = 0;
        }
        else
        {
          num5 = cro.GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        cro = _this.Id;
        int num7;
        if (cro == null)
        {
          num7 = 0;
        }
        else
        {
          num7 = cro.GetHashCode();
        }
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        // Id is mixed in last, so it has the least shifting applied to it.
        return num;
      }

    /// <summary>
    /// Orders state slots by crs, crt, cru, crv, crw, crx, cry, then crz, the same fields that
    /// equalsStateSlotWith checks, so only equal slots compare as 0.
    /// </summary>
    internal static int compareStateSlot(ControlInspection.StateSlot _this, ControlInspection.StateSlot obj, Unit unitVar)
      {
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(_this.Id, obj.Id);
        // Each key is consulted only while all earlier ones are equal, so this chain is a
        // lexicographic compare of Id, OwnerId, Name and Kind collapsed into one value.
        if (num == 0) num = string.CompareOrdinal(_this.OwnerId, obj.OwnerId);
        if (num == 0) num = string.CompareOrdinal(_this.Name, obj.Name);
        if (num == 0) num = string.CompareOrdinal(_this.Kind, obj.Kind);
        // A nonzero result from the four identity fields ends the comparison right away.
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num2 = string.CompareOrdinal(_this.DataType, obj.DataType);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        // Initial is optional. A slot with no initial value sorts before any slot that has one.
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(LanguagePrimitives.GenericComparer, _this.Initial, obj.Initial);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num4 = string.CompareOrdinal(_this.Writer, obj.Writer);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        // RetentionPolicy is the final tie-breaker, and its ordinal result is returned directly.
        return string.CompareOrdinal(_this.RetentionPolicy, obj.RetentionPolicy);
      }

    /// <summary>
    /// Mirrors compareStateSlot, but hands comp to the Initial comparison. The string fields always
    /// compare ordinally no matter what comp is.
    /// </summary>
    internal static int compareStateSlotWith(IComparer comp, ControlInspection.StateSlot _this, ControlInspection.StateSlot objTemp, Unit unitVar)
      {
        int num = string.CompareOrdinal(_this.Id, objTemp.Id);
        if (num == 0) num = string.CompareOrdinal(_this.OwnerId, objTemp.OwnerId);
        if (num == 0) num = string.CompareOrdinal(_this.Name, objTemp.Name);
        if (num == 0) num = string.CompareOrdinal(_this.Kind, objTemp.Kind);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2 = string.CompareOrdinal(_this.DataType, objTemp.DataType);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        // Only this optional field is affected by the supplied comparer.
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.Initial, objTemp.Initial);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = string.CompareOrdinal(_this.Writer, objTemp.Writer);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        return string.CompareOrdinal(_this.RetentionPolicy, objTemp.RetentionPolicy);
      }

    /// <summary>
    /// Same combining step as the expression-node hash, applied to RetentionPolicy, Writer,
    /// Initial, DataType, Kind, Name, OwnerId, then Id. These are the same eight fields the
    /// equality check uses, so slots that compare equal hash alike.
    /// </summary>
    internal static int hashStateSlot(IEqualityComparer comp, ControlInspection.StateSlot _this, Unit unitVar)
      {
        int num = 0;
        int num2 = -1640531527;
        string crz = _this.RetentionPolicy;
        int num3;
        if (crz == null)
        {
          num3 = 0;
        }
        else
        {
          num3 = crz.GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        crz = _this.Writer;
        int num5;
        if (crz == null)
        {
          num5 = 0;
        }
        else
        {
          num5 = crz.GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        // The optional initial value is hashed through comp, so it matches how equalsStateSlotWith
        // compares Initial.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.Initial) + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        crz = _this.DataType;
        int num7;
        if (crz == null)
        {
          num7 = 0;
        }
        else
        {
          num7 = crz.GetHashCode();
        }
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        int num8 = -1640531527;
        crz = _this.Kind;
        int num9;
        if (crz == null)
        {
          num9 = 0;
        }
        else
        {
          num9 = crz.GetHashCode();
        }
        num = num8 + (num9 + ((num << 6) + (num >> 2)));
        int num10 = -1640531527;
        crz = _this.Name;
        int num11;
        if (crz == null)
        {
          num11 = 0;
        }
        else
        {
          num11 = crz.GetHashCode();
        }
        num = num10 + (num11 + ((num << 6) + (num >> 2)));
        int num12 = -1640531527;
        crz = _this.OwnerId;
        int num13;
        if (crz == null)
        {
          num13 = 0;
        }
        else
        {
          num13 = crz.GetHashCode();
        }
        num = num12 + (num13 + ((num << 6) + (num >> 2)));
        int num14 = -1640531527;
        crz = _this.Id;
        int num15;
        if (crz == null)
        {
          num15 = 0;
        }
        else
        {
          num15 = crz.GetHashCode();
        }
        // The value after folding in Id is returned directly as the hash.
        return num14 + (num15 + ((num << 6) + (num >> 2)));
      }

    /// <summary>
    /// Returns false for a null obj, then checks each field in declaration order and stops at the
    /// first mismatch. Strings are matched with ordinal string.Equals, where two nulls count as
    /// equal.
    /// </summary>
    internal static bool equalsStateSlotWith(ControlInspection.StateSlot _this, ControlInspection.StateSlot obj, IEqualityComparer comp, Unit unitVar)
      {
        if (obj != null)
        {
          if (string.Equals(_this.Id, obj.Id))
          {
            if (string.Equals(_this.OwnerId, obj.OwnerId))
            {
              if (string.Equals(_this.Name, obj.Name))
              {
                if (string.Equals(_this.Kind, obj.Kind))
                {
                  if (string.Equals(_this.DataType, obj.DataType))
                  {
                    // Only the optional initial value goes through comp; all other fields are
                    // plain string matches.
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.Initial, obj.Initial))
                    {
                      if (string.Equals(_this.Writer, obj.Writer))
                      {
                        return string.Equals(_this.RetentionPolicy, obj.RetentionPolicy);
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
        return false;
      }

    /// <summary>
    /// Tail of the operation ordering: Reads, Writes, ExpressionId, RuntimeBinding, then DependsOn.
    /// It does not take an earlier result, and it always uses the default generic comparer.
    /// </summary>
    internal static int compareOperationDetails(ControlInspection.Operation _this, ControlInspection.Operation obj, Unit unitVar)
      {
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        FSharpList<string> csf = _this.Reads;
        FSharpList<string> csf2 = obj.Reads;
        num = csf.CompareTo(csf2, genericComparer);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        csf = _this.Writes;
        csf2 = obj.Writes;
        int num2 = csf.CompareTo(csf2, genericComparer);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, _this.ExpressionId, obj.ExpressionId);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num4 = string.CompareOrdinal(_this.RuntimeBinding, obj.RuntimeBinding);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        csf = _this.DependsOn;
        csf2 = obj.DependsOn;
        return csf.CompareTo(csf2, genericComparer);
      }

    /// <summary>
    /// n is an earlier comparison result. A positive n is returned as it stands, while zero or
    /// negative lets the comparison run. For example, n = 2 returns 2 at once, but n = -1 goes on
    /// to compare OwnerId. Id is never compared here.
    /// </summary>
    internal static int compareOperation(ControlInspection.Operation _this, ControlInspection.Operation obj, int n,
      Unit unitVar)
      {
        if (n > 0)
        {
          return n;
        }
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        // OwnerId, Key, StageId and Kind are compared ordinally in that order before the list and
        // option fields.
        num = string.CompareOrdinal(_this.OwnerId, obj.OwnerId);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num2 = string.CompareOrdinal(_this.Key, obj.Key);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num3 = string.CompareOrdinal(_this.StageId, obj.StageId);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num4 = string.CompareOrdinal(_this.Kind, obj.Kind);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        // Ties on the four leading strings are settled by the details helper, and null stands for
        // its unit argument.
        return compareOperationDetails(_this, obj, null);
      }

    /// <summary>
    /// Same field order as compareOperationDetails, with comp used for the list and option
    /// comparisons.
    /// </summary>
    internal static int compareOperationDetailsWith(IComparer comp, ControlInspection.Operation _this, ControlInspection.Operation objTemp, Unit unitVar)
      {
        int num;
        FSharpList<string> csf = _this.Reads;
        FSharpList<string> csf2 = objTemp.Reads;
        num = csf.CompareTo(csf2, comp);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        csf = _this.Writes;
        csf2 = objTemp.Writes;
        int num2 = csf.CompareTo(csf2, comp);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, _this.ExpressionId, objTemp.ExpressionId);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = string.CompareOrdinal(_this.RuntimeBinding, objTemp.RuntimeBinding);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        csf = _this.DependsOn;
        csf2 = objTemp.DependsOn;
        return csf.CompareTo(csf2, comp);
      }

    /// <summary>
    /// The comparer-taking twin of compareOperation. It has the same positive-n shortcut and the
    /// same four leading string fields, then passes comp on to the details helper.
    /// </summary>
    internal static int compareOperationWith(IComparer comp, ControlInspection.Operation _this,
      ControlInspection.Operation objTemp, int n, Unit unitVar)
      {
        if (n > 0)
        {
          return n;
        }
        int num = string.CompareOrdinal(_this.OwnerId, objTemp.OwnerId);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2 = string.CompareOrdinal(_this.Key, objTemp.Key);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = string.CompareOrdinal(_this.StageId, objTemp.StageId);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = string.CompareOrdinal(_this.Kind, objTemp.Kind);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        // comp travels on to the Reads, Writes, ExpressionId and DependsOn comparisons.
        return compareOperationDetailsWith(comp, _this, objTemp, null);
      }

    /// <summary>
    /// Hashes DependsOn, RuntimeBinding, ExpressionId, Writes, Reads, Kind, StageId, Key, OwnerId,
    /// then Id with the shared combining step. The string lists are hashed through comp.
    /// </summary>
    internal static int hashOperation(IEqualityComparer comp, ControlInspection.Operation _this, Unit unitVar)
      {
        int num = 0;
        num = -1640531527 + (_this.DependsOn.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string csi = _this.RuntimeBinding;
        int num3;
        if (csi == null)
        {
          num3 = 0;
        }
        else
        {
          num3 = csi.GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        // An absent ExpressionId goes through the generic hash like any other value, so None and
        // Some produce different inputs to the fold.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, _this.ExpressionId) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.Writes.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.Reads.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        csi = _this.Kind;
        int num5;
        if (csi == null)
        {
          num5 = 0;
        }
        else
        {
          num5 = csi.GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        csi = _this.StageId;
        int num7;
        if (csi == null)
        {
          num7 = 0;
        }
        else
        {
          num7 = csi.GetHashCode();
        }
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        int num8 = -1640531527;
        csi = _this.Key;
        int num9;
        if (csi == null)
        {
          num9 = 0;
        }
        else
        {
          num9 = csi.GetHashCode();
        }
        num = num8 + (num9 + ((num << 6) + (num >> 2)));
        int num10 = -1640531527;
        csi = _this.OwnerId;
        int num11;
        if (csi == null)
        {
          num11 = 0;
        }
        else
        {
          num11 = csi.GetHashCode();
        }
        num = num10 + (num11 + ((num << 6) + (num >> 2)));
        int num12 = -1640531527;
        csi = _this.Id;
        int num13;
        if (csi == null)
        {
          num13 = 0;
        }
        else
        {
          num13 = csi.GetHashCode();
        }
        return num12 + (num13 + ((num << 6) + (num >> 2)));
      }

    /// <summary>
    /// Checks Key, StageId, Kind, Reads, Writes, ExpressionId, RuntimeBinding and DependsOn,
    /// stopping at the first mismatch. Id and OwnerId take no part, so operations that differ only
    /// there count as equal under this check.
    /// </summary>
    internal static bool equalsOperationWith(ControlInspection.Operation _this, ControlInspection.Operation obj, IEqualityComparer comp, Unit unitVar)
      {
        if (string.Equals(_this.Key, obj.Key))
        {
          if (string.Equals(_this.StageId, obj.StageId))
          {
            if (string.Equals(_this.Kind, obj.Kind))
            {
              FSharpList<string> csg = _this.Reads;
              FSharpList<string> csg2 = obj.Reads;
              // String lists match only when they have the same length and each pair of elements
              // is equal under comp, in order.
              if (csg.Equals(csg2, comp))
              {
                csg = _this.Writes;
                csg2 = obj.Writes;
                if (csg.Equals(csg2, comp))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, _this.ExpressionId, obj.ExpressionId))
                  {
                    if (string.Equals(_this.RuntimeBinding, obj.RuntimeBinding))
                    {
                      csg = _this.DependsOn;
                      csg2 = obj.DependsOn;
                      return csg.Equals(csg2, comp);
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

    /// <summary>
    /// Checks every field, Id and OwnerId included, using the default structural equality for the
    /// lists and the option instead of a supplied comparer.
    /// </summary>
    internal static bool equalsOperation(ControlInspection.Operation _this, ControlInspection.Operation obj, Unit unitVar)
      {
        if (string.Equals(_this.Id, obj.Id))
        {
          if (string.Equals(_this.OwnerId, obj.OwnerId))
          {
            if (string.Equals(_this.Key, obj.Key))
            {
              if (string.Equals(_this.StageId, obj.StageId))
              {
                if (string.Equals(_this.Kind, obj.Kind))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.Reads, obj.Reads))
                  {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.Writes, obj.Writes))
                    {
                      if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(_this.ExpressionId, obj.ExpressionId))
                      {
                        if (string.Equals(_this.RuntimeBinding, obj.RuntimeBinding))
                        {
                          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.DependsOn, obj.DependsOn);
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
          return false;
        }
        return false;
      }

    /// <summary>
    /// Tail of the transaction ordering: csq, csr, css, then cst. A nonzero n, the earlier result,
    /// is returned as it stands.
    /// </summary>
    internal static int compareTransactionDetails(ControlInspection.Transaction _this, ControlInspection.Transaction obj, int n,
      Unit unitVar)
      {
        // Any earlier nonzero result, negative or positive, ends the comparison here. This differs
        // from compareOperation, which passes through only a positive n.
        if (n != 0)
        {
          return n;
        }
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(_this.Condition, obj.Condition);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num2;
        FSharpList<string> csr = _this.Effects;
        FSharpList<string> csr2 = obj.Effects;
        num2 = csr.CompareTo(csr2, genericComparer);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        csr = _this.OperationIds;
        csr2 = obj.OperationIds;
        int num3 = csr.CompareTo(csr2, genericComparer);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        bool cst = _this.Atomic;
        bool cst2 = obj.Atomic;
        // Booleans are mapped to 0 and 1 and subtracted. For example, true against false gives 1,
        // false against true gives -1, and equal flags give 0.
        return (cst ? 1 : 0) - (cst2 ? 1 : 0);
      }

    /// <summary>
    /// Continues the comparer-taking transaction ordering with TargetRoles first, then Condition,
    /// Effects, OperationIds and Atomic. Unlike compareTransactionDetails, it includes TargetRoles
    /// and takes no earlier result.
    /// </summary>
    internal static int compareTransactionDetailsWith(IComparer comp, ControlInspection.Transaction _this, ControlInspection.Transaction objTemp,
      Unit unitVar)
      {
        int num;
        FSharpList<string> csp = _this.TargetRoles;
        FSharpList<string> csp2 = objTemp.TargetRoles;
        num = csp.CompareTo(csp2, comp);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2 = string.CompareOrdinal(_this.Condition, objTemp.Condition);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        csp = _this.Effects;
        csp2 = objTemp.Effects;
        int num3 = csp.CompareTo(csp2, comp);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        csp = _this.OperationIds;
        csp2 = objTemp.OperationIds;
        int num4 = csp.CompareTo(csp2, comp);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        bool cst = _this.Atomic;
        bool cst2 = objTemp.Atomic;
        return (cst ? 1 : 0) - (cst2 ? 1 : 0);
      }

    /// <summary>
    /// Orders transactions by Kind, Sources, Targets and SourceRoles, then the details helper. Id
    /// is never compared, so the order depends only on content.
    /// </summary>
    internal static int compareTransactionWith(IComparer comp, ControlInspection.Transaction _this,
      ControlInspection.Transaction objTemp, Unit unitVar)
      {
        int num = string.CompareOrdinal(_this.Kind, objTemp.Kind);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2;
        FSharpList<string> csm = _this.Sources;
        FSharpList<string> csm2 = objTemp.Sources;
        num2 = csm.CompareTo(csm2, comp);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        csm = _this.Targets;
        csm2 = objTemp.Targets;
        int num3 = csm.CompareTo(csm2, comp);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        csm = _this.SourceRoles;
        csm2 = objTemp.SourceRoles;
        int num4 = csm.CompareTo(csm2, comp);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        // Once the first four fields tie, the rest of the ordering is decided by
        // compareTransactionDetailsWith using the same comparer.
        return compareTransactionDetailsWith(comp, _this, objTemp, null);
      }

    /// <summary>
    /// Folds Atomic, OperationIds, Effects, Condition, TargetRoles, SourceRoles, Targets, Sources,
    /// Kind, then Id, using the same combining step as the other hashes.
    /// </summary>
    internal static int hashTransaction(IEqualityComparer comp, ControlInspection.Transaction _this, Unit unitVar)
      {
        int num = 0;
        // Atomic counts as 1 or 0. With num starting at 0, a true flag gives -1640531527 + 1 =
        // -1640531526 as the starting value for the rest of the fold.
        num = -1640531527 + ((_this.Atomic ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.OperationIds.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.Effects.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string csq = _this.Condition;
        int num3;
        if (csq == null)
        {
          num3 = 0;
        }
        else
        {
          num3 = csq.GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.TargetRoles.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.SourceRoles.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.Targets.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.Sources.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        csq = _this.Kind;
        int num5;
        if (csq == null)
        {
          num5 = 0;
        }
        else
        {
          num5 = csq.GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        csq = _this.Id;
        int num7;
        if (csq == null)
        {
          num7 = 0;
        }
        else
        {
          num7 = csq.GetHashCode();
        }
        return num6 + (num7 + ((num << 6) + (num >> 2)));
      }

    /// <summary>
    /// Starts at Targets and then checks SourceRoles, TargetRoles, Condition, Effects, OperationIds
    /// and Atomic. Id, Kind and Sources take no part in this check.
    /// </summary>
    internal static bool equalsTransactionWith(ControlInspection.Transaction _this, ControlInspection.Transaction obj,
      IEqualityComparer comp, Unit unitVar)
      {
        FSharpList<string> csn = _this.Targets;
        FSharpList<string> csn2 = obj.Targets;
        if (csn.Equals(csn2, comp))
        {
          csn = _this.SourceRoles;
          csn2 = obj.SourceRoles;
          if (csn.Equals(csn2, comp))
          {
            csn = _this.TargetRoles;
            csn2 = obj.TargetRoles;
            if (csn.Equals(csn2, comp))
            {
              if (string.Equals(_this.Condition, obj.Condition))
              {
                csn = _this.Effects;
                csn2 = obj.Effects;
                if (csn.Equals(csn2, comp))
                {
                  csn = _this.OperationIds;
                  csn2 = obj.OperationIds;
                  if (csn.Equals(csn2, comp))
                  {
                    return _this.Atomic == obj.Atomic;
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

    /// <summary>
    /// Checks all nine fields, starting with Id and Kind, using the default structural equality for
    /// the string lists.
    /// </summary>
    internal static bool equalsTransaction(ControlInspection.Transaction _this, ControlInspection.Transaction obj, Unit unitVar)
      {
        if (string.Equals(_this.Id, obj.Id))
        {
          if (string.Equals(_this.Kind, obj.Kind))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.Sources, obj.Sources))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.Targets, obj.Targets))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.SourceRoles, obj.SourceRoles))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.TargetRoles, obj.TargetRoles))
                  {
                    if (string.Equals(_this.Condition, obj.Condition))
                    {
                      if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.Effects, obj.Effects))
                      {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.OperationIds, obj.OperationIds))
                        {
                          return _this.Atomic == obj.Atomic;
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
          return false;
        }
        return false;
      }

    /// <summary>
    /// Builds a "ci_" id from three values of one type. The values are serialized together as a
    /// JSON array, the UTF-8 bytes are hashed with SHA-256, and the first 24 lowercase hex
    /// characters are kept. The result is always 27 characters long.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {1, 1, 1})]
    internal static string identity<a>(a category, a owner, a role)
      {
        string str = "ci_";
        // Serializing as an array keeps the three parts separate, because JSON quoting and
        // escaping stop ("a,b", "c") and ("a", "b,c") from producing the same text. A null part is
        // written as JSON null.
        string json = JsonSerializer.Serialize(new a[] {category, owner, role}, (JsonSerializerOptions)null);
        // Convert.ToHexString emits uppercase, so the lowercasing keeps ids stable. The 24 hex
        // characters hold 96 bits of the digest.
        return str + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(json))).ToLowerInvariant().Substring(0, 24);
      }

    /// <summary>The ids of state slots, operations and expressions: identity of (kind, owner, name).</summary>
    internal static string slotId(string owner, string name) => identity("slot", owner, name);

    /// <summary>
    /// The leading "operation" kind keeps operation ids distinct from slot and expression ids that
    /// share an owner and role.
    /// </summary>
    internal static string operationId(string owner, string role) => identity("operation", owner, role);

    /// <summary>
    /// Uses the same scheme with kind "expression". The same owner and role always give the same
    /// id.
    /// </summary>
    internal static string expressionId(string owner, string role) => identity("expression", owner, role);

    /// <summary>
    /// Declares a state slot of an owner and returns its id.
    /// </summary>
    internal static string addSlot(System.Collections.Generic.List<StateSlot> slots, string owner, string name, string kind, string dataType, FSharpOption<ScalarValue> initial, string writer, string retentionPolicy)
      {
        // The id depends only on owner and name, so declaring the same name twice for one owner
        // yields the same id both times.
        string id = slotId(owner, name);
        // The list is not checked for an existing entry, so a repeated declaration appends a
        // second slot carrying the same id.
        slots.Add(new StateSlot(id, owner, name, kind, dataType, initial, writer, retentionPolicy));
        return id;
      }

    /// <summary>
    /// Returns the string stored under key, or an empty string when the node is null or has no
    /// value there.
    /// </summary>
    internal static string readString(JsonNode node, string key)
      {
        if (node != null)
        {
          // A key that holds JSON null also reads back as a null node, so it falls through to the
          // empty-string result.
          JsonNode jsonNode = node[key];
          if (jsonNode != null)
          {
            // GetValue<string> throws when the stored value is not a JSON string, such as a number
            // or boolean, so only missing values turn into "".
            return node[key].GetValue<string>();
          }
        }
        // Callers cannot tell an absent key from a stored empty string, because both produce "".
        return "";
      }
  }
}
