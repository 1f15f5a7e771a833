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
    /// Literal values are compiled into callers. Changing a value only takes effect in code that is
    /// rebuilt against this module.
    /// </summary>
    [global::Microsoft.FSharp.Core.LiteralAttribute()]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public const
    string Schema = "melronor-control-inspection/1";
    [global::Microsoft.FSharp.Core.LiteralAttribute()]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public const
    string PlanSchema = "melronor-control-plan/1";
    [global::Microsoft.FSharp.Core.LiteralAttribute()]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public const
    string CompilerVersion = "melronor-control-inspection-compiler/1";

    /// <summary>
    /// Orders expression nodes by crn, then cro, then crp, then crq, then crr, and stops at the
    /// first field that differs. crm is never compared, so nodes that differ only in crm compare as
    /// 0. Sorted output that relies on this order shifts if fields are reordered here.
    /// </summary>
    internal static int compareExpressionNode(ControlInspection.ExpressionNode _this, ControlInspection.ExpressionNode obj,
      Microsoft.FSharp.Core.Unit unitVar)
      {
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        // Ordinal comparison is culture-independent, so the order stays the same on every machine
        // and locale. A null string sorts before any non-null string.
        num = string.CompareOrdinal(_this.crn, obj.crn);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num2 = string.CompareOrdinal(_this.cro, obj.cro);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        // For options, None sorts before Some, and Some values are compared by their contents.
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, _this.crp, obj.crp);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(LanguagePrimitives.GenericComparer, _this.crq, obj.crq);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        FSharpList<string> crr = _this.crr;
        FSharpList<string> crr2 = obj.crr;
        return crr.CompareTo(crr2, genericComparer);
      }

    /// <summary>
    /// Must list the same fields in the same order as compareExpressionNode. The only difference is
    /// that the caller's comparer is passed on for the option and list fields.
    /// </summary>
    internal static int compareExpressionNodeWith(IComparer comp, ControlInspection.ExpressionNode _this,
      ControlInspection.ExpressionNode objTemp, Unit unitVar)
      {
        int num = string.CompareOrdinal(_this.crn, objTemp.crn);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2 = string.CompareOrdinal(_this.cro, objTemp.cro);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, _this.crp, objTemp.crp);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.crq, objTemp.crq);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        FSharpList<string> crr = _this.crr;
        FSharpList<string> crr2 = objTemp.crr;
        return crr.CompareTo(crr2, comp);
      }

    /// <summary>
    /// Combines fields in reverse order, crr first and crm last, using the step h = -1640531527 +
    /// (field + (h &lt;&lt; 6) + (h &gt;&gt; 2)). This hash includes crm, which the comparisons
    /// leave out. Each step is unchecked int arithmetic, so overflow wraps around instead of
    /// throwing.
    /// </summary>
    internal static int hashExpressionNode(IEqualityComparer comp, ControlInspection.ExpressionNode _this, Unit unitVar)
      {
        int num = 0;
        num = -1640531527 + (_this.crr.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.crq) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, _this.crp) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string cro = _this.cro;
        int num3;
        // A null string hashes as 0, the same as F# treats null elsewhere in this combine.
        if (cro == null)
        {
          num3 = 0;
        }
        else
        {
          // string.GetHashCode is randomized per process in .NET, so these hashes must never be
          // stored or compared across runs.
          num3 = cro.GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        cro = _this.crn;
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
        cro = _this.crm;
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
        return num;
      }

    /// <summary>
    /// Orders state slots by crv, crw, crx, cry, then crz. crs, crt and cru take no part, so slots
    /// that differ only in those compare as 0 even though equalsStateSlotWith reports them unequal.
    /// </summary>
    internal static int compareStateSlot(ControlInspection.StateSlot _this, ControlInspection.StateSlot obj, Unit unitVar)
      {
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(_this.crv, obj.crv);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num2 = string.CompareOrdinal(_this.crw, obj.crw);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(LanguagePrimitives.GenericComparer, _this.crx, obj.crx);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num4 = string.CompareOrdinal(_this.cry, obj.cry);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        return string.CompareOrdinal(_this.crz, obj.crz);
      }

    /// <summary>
    /// Keep the field order identical to compareStateSlot. Only the option field crx uses the
    /// supplied comparer.
    /// </summary>
    internal static int compareStateSlotWith(IComparer comp, ControlInspection.StateSlot _this, ControlInspection.StateSlot objTemp, Unit unitVar)
      {
        int num = string.CompareOrdinal(_this.crv, objTemp.crv);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2 = string.CompareOrdinal(_this.crw, objTemp.crw);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.crx, objTemp.crx);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = string.CompareOrdinal(_this.cry, objTemp.cry);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        return string.CompareOrdinal(_this.crz, objTemp.crz);
      }

    /// <summary>
    /// Hashes every field from crz back to crs, so it agrees with equalsStateSlotWith, which also
    /// checks all eight. Slots that are equal always produce the same hash.
    /// </summary>
    internal static int hashStateSlot(IEqualityComparer comp, ControlInspection.StateSlot _this, Unit unitVar)
      {
        int num = 0;
        int num2 = -1640531527;
        string crz = _this.crz;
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
        crz = _this.cry;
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
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.crx) + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        crz = _this.crw;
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
        crz = _this.crv;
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
        crz = _this.cru;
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
        crz = _this.crt;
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
        crz = _this.crs;
        int num15;
        if (crz == null)
        {
          num15 = 0;
        }
        else
        {
          num15 = crz.GetHashCode();
        }
        return num14 + (num15 + ((num << 6) + (num >> 2)));
      }

    /// <summary>
    /// A null obj gives false. _this is dereferenced without a check, so it must not be null.
    /// Fields are checked crs through crz with short-circuiting, so the cheap string checks run
    /// before the option check.
    /// </summary>
    internal static bool equalsStateSlotWith(ControlInspection.StateSlot _this, ControlInspection.StateSlot obj, IEqualityComparer comp, Unit unitVar)
      {
        if (obj != null)
        {
          if (string.Equals(_this.crs, obj.crs))
          {
            if (string.Equals(_this.crt, obj.crt))
            {
              if (string.Equals(_this.cru, obj.cru))
              {
                if (string.Equals(_this.crv, obj.crv))
                {
                  if (string.Equals(_this.crw, obj.crw))
                  {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, _this.crx, obj.crx))
                    {
                      if (string.Equals(_this.cry, obj.cry))
                      {
                        return string.Equals(_this.crz, obj.crz);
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
    /// Second stage of operation ordering, reached only after csb through cse all tie. It compares
    /// the lists csf and csg, the option csh, the string csi, then the list csj.
    /// </summary>
    internal static int compareOperationDetails(ControlInspection.Operation _this, ControlInspection.Operation obj, Unit unitVar)
      {
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        FSharpList<string> csf = _this.csf;
        FSharpList<string> csf2 = obj.csf;
        // F# lists compare element by element. When one list is a prefix of the other, the shorter
        // one sorts first.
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
        csf = _this.csg;
        csf2 = obj.csg;
        int num2 = csf.CompareTo(csf2, genericComparer);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, _this.csh, obj.csh);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num4 = string.CompareOrdinal(_this.csi, obj.csi);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        csf = _this.csj;
        csf2 = obj.csj;
        return csf.CompareTo(csf2, genericComparer);
      }

    /// <summary>
    /// A positive n is returned as it stands, so the caller's earlier result takes priority. Zero
    /// or a negative n falls through to a full field comparison, which means a negative incoming
    /// result is discarded. csa is never compared.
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
        num = string.CompareOrdinal(_this.csb, obj.csb);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num2 = string.CompareOrdinal(_this.csc, obj.csc);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num3 = string.CompareOrdinal(_this.csd, obj.csd);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        genericComparer = LanguagePrimitives.GenericComparer;
        int num4 = string.CompareOrdinal(_this.cse, obj.cse);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        // Passing null for the unit argument is how F# represents unit in compiled code.
        return compareOperationDetails(_this, obj, null);
      }

    /// <summary>
    /// Must mirror compareOperationDetails field for field, with the supplied comparer used for the
    /// list and option fields.
    /// </summary>
    internal static int compareOperationDetailsWith(IComparer comp, ControlInspection.Operation _this, ControlInspection.Operation objTemp, Unit unitVar)
      {
        int num;
        FSharpList<string> csf = _this.csf;
        FSharpList<string> csf2 = objTemp.csf;
        num = csf.CompareTo(csf2, comp);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        csf = _this.csg;
        csf2 = objTemp.csg;
        int num2 = csf.CompareTo(csf2, comp);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, _this.csh, objTemp.csh);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = string.CompareOrdinal(_this.csi, objTemp.csi);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        csf = _this.csj;
        csf2 = objTemp.csj;
        return csf.CompareTo(csf2, comp);
      }

    /// <summary>
    /// Same short-circuit rule for n as compareOperation. A positive n wins, and any other n
    /// restarts the comparison at csb.
    /// </summary>
    internal static int compareOperationWith(IComparer comp, ControlInspection.Operation _this,
      ControlInspection.Operation objTemp, int n, Unit unitVar)
      {
        if (n > 0)
        {
          return n;
        }
        int num = string.CompareOrdinal(_this.csb, objTemp.csb);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2 = string.CompareOrdinal(_this.csc, objTemp.csc);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        int num3 = string.CompareOrdinal(_this.csd, objTemp.csd);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        int num4 = string.CompareOrdinal(_this.cse, objTemp.cse);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        return compareOperationDetailsWith(comp, _this, objTemp, null);
      }

    /// <summary>
    /// Hashes csj back through csa, so csa is hashed even though neither compare method uses it.
    /// Keeping it in the hash is required because equalsOperation checks csa.
    /// </summary>
    internal static int hashOperation(IEqualityComparer comp, ControlInspection.Operation _this, Unit unitVar)
      {
        int num = 0;
        num = -1640531527 + (_this.csj.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string csi = _this.csi;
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
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, _this.csh) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.csg.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.csf.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        csi = _this.cse;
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
        csi = _this.csd;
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
        csi = _this.csc;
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
        csi = _this.csb;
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
        csi = _this.csa;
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
    /// Checks csc through csj. csa and csb are left out, so two operations that differ only in
    /// those fields are reported equal while equalsOperation and hashOperation treat them as
    /// different. There is no null check on obj.
    /// </summary>
    internal static bool equalsOperationWith(ControlInspection.Operation _this, ControlInspection.Operation obj, IEqualityComparer comp, Unit unitVar)
      {
        if (string.Equals(_this.csc, obj.csc))
        {
          if (string.Equals(_this.csd, obj.csd))
          {
            if (string.Equals(_this.cse, obj.cse))
            {
              FSharpList<string> csg = _this.csf;
              FSharpList<string> csg2 = obj.csf;
              if (csg.Equals(csg2, comp))
              {
                csg = _this.csg;
                csg2 = obj.csg;
                if (csg.Equals(csg2, comp))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, _this.csh, obj.csh))
                  {
                    if (string.Equals(_this.csi, obj.csi))
                    {
                      csg = _this.csj;
                      csg2 = obj.csj;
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
    /// Checks every field from csa to csj. The list and option fields use F# structural equality
    /// through the ER intrinsic, where NaN inside an element equals itself.
    /// </summary>
    internal static bool equalsOperation(ControlInspection.Operation _this, ControlInspection.Operation obj, Unit unitVar)
      {
        if (string.Equals(_this.csa, obj.csa))
        {
          if (string.Equals(_this.csb, obj.csb))
          {
            if (string.Equals(_this.csc, obj.csc))
            {
              if (string.Equals(_this.csd, obj.csd))
              {
                if (string.Equals(_this.cse, obj.cse))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.csf, obj.csf))
                  {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.csg, obj.csg))
                    {
                      if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(_this.csh, obj.csh))
                      {
                        if (string.Equals(_this.csi, obj.csi))
                        {
                          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.csj, obj.csj);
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
    /// Tail of the transaction ordering: csq, csr, css, then cst. A positive n short-circuits the
    /// same way as compareOperation.
    /// </summary>
    internal static int compareTransactionDetails(ControlInspection.Transaction _this, ControlInspection.Transaction obj, int n,
      Unit unitVar)
      {
        if (n > 0)
        {
          return n;
        }
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(_this.csq, obj.csq);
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
        FSharpList<string> csr = _this.csr;
        FSharpList<string> csr2 = obj.csr;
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
        csr = _this.css;
        csr2 = obj.css;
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
        bool cst = _this.cst;
        bool cst2 = obj.cst;
        // false sorts before true. The subtraction yields only -1, 0 or 1.
        return (cst ? 1 : 0) - (cst2 ? 1 : 0);
      }

    /// <summary>
    /// Comparer-based tail that starts at csp, one field earlier than compareTransactionDetails.
    /// That function skips csp, so the two stages do not order by the same fields.
    /// </summary>
    internal static int compareTransactionDetailsWith(IComparer comp, ControlInspection.Transaction _this, ControlInspection.Transaction objTemp,
      Unit unitVar)
      {
        int num;
        FSharpList<string> csp = _this.csp;
        FSharpList<string> csp2 = objTemp.csp;
        num = csp.CompareTo(csp2, comp);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2 = string.CompareOrdinal(_this.csq, objTemp.csq);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        csp = _this.csr;
        csp2 = objTemp.csr;
        int num3 = csp.CompareTo(csp2, comp);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        csp = _this.css;
        csp2 = objTemp.css;
        int num4 = csp.CompareTo(csp2, comp);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        bool cst = _this.cst;
        bool cst2 = objTemp.cst;
        return (cst ? 1 : 0) - (cst2 ? 1 : 0);
      }

    /// <summary>
    /// Orders transactions by csl, csm, csn, cso, then hands the remaining fields to
    /// compareTransactionDetailsWith. csk is never compared.
    /// </summary>
    internal static int compareTransactionWith(IComparer comp, ControlInspection.Transaction _this,
      ControlInspection.Transaction objTemp, Unit unitVar)
      {
        int num = string.CompareOrdinal(_this.csl, objTemp.csl);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        int num2;
        FSharpList<string> csm = _this.csm;
        FSharpList<string> csm2 = objTemp.csm;
        num2 = csm.CompareTo(csm2, comp);
        if (num2 < 0)
        {
          return num2;
        }
        if (num2 > 0)
        {
          return num2;
        }
        csm = _this.csn;
        csm2 = objTemp.csn;
        int num3 = csm.CompareTo(csm2, comp);
        if (num3 < 0)
        {
          return num3;
        }
        if (num3 > 0)
        {
          return num3;
        }
        csm = _this.cso;
        csm2 = objTemp.cso;
        int num4 = csm.CompareTo(csm2, comp);
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        return compareTransactionDetailsWith(comp, _this, objTemp, null);
      }

    /// <summary>
    /// Hashes cst first and csk last. Every field is covered, so the hash agrees with
    /// equalsTransaction.
    /// </summary>
    internal static int hashTransaction(IEqualityComparer comp, ControlInspection.Transaction _this, Unit unitVar)
      {
        int num = 0;
        // A bool enters the hash as 0 or 1.
        num = -1640531527 + ((_this.cst ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.css.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.csr.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string csq = _this.csq;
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
        num = -1640531527 + (_this.csp.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.cso.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.csn.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_this.csm.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        csq = _this.csl;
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
        csq = _this.csk;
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
    /// Starts at csn and skips csk, csl and csm, so it is looser than equalsTransaction. There is
    /// no null check on obj.
    /// </summary>
    internal static bool equalsTransactionWith(ControlInspection.Transaction _this, ControlInspection.Transaction obj,
      IEqualityComparer comp, Unit unitVar)
      {
        FSharpList<string> csn = _this.csn;
        FSharpList<string> csn2 = obj.csn;
        if (csn.Equals(csn2, comp))
        {
          csn = _this.cso;
          csn2 = obj.cso;
          if (csn.Equals(csn2, comp))
          {
            csn = _this.csp;
            csn2 = obj.csp;
            if (csn.Equals(csn2, comp))
            {
              if (string.Equals(_this.csq, obj.csq))
              {
                csn = _this.csr;
                csn2 = obj.csr;
                if (csn.Equals(csn2, comp))
                {
                  csn = _this.css;
                  csn2 = obj.css;
                  if (csn.Equals(csn2, comp))
                  {
                    return _this.cst == obj.cst;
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
    /// Full structural equality over csk through cst. This check agrees with hashTransaction.
    /// </summary>
    internal static bool equalsTransaction(ControlInspection.Transaction _this, ControlInspection.Transaction obj, Unit unitVar)
      {
        if (string.Equals(_this.csk, obj.csk))
        {
          if (string.Equals(_this.csl, obj.csl))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.csm, obj.csm))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.csn, obj.csn))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.cso, obj.cso))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.csp, obj.csp))
                  {
                    if (string.Equals(_this.csq, obj.csq))
                    {
                      if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.csr, obj.csr))
                      {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.css, obj.css))
                        {
                          return _this.cst == obj.cst;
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
    /// Builds a stable short identifier from three values of one type. The values are serialized as
    /// a three-element JSON array, so the order category, owner, role matters and swapping two
    /// values gives a different identifier. The array form also keeps ("ab","c",x) apart from
    /// ("a","bc",x), which plain concatenation would merge.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {1, 1, 1})]
    internal static string identity<a>(a category, a owner, a role)
      {
        string str = "ci_";
        string json = JsonSerializer.Serialize(new a[] {category, owner, role}, (JsonSerializerOptions)null);
        // SHA-256 gives 32 bytes, which is 64 hex characters. Only the first 24 lowercase
        // characters (96 bits) are kept, so every result has the "ci_" prefix plus 24 characters,
        // 27 in all. Raising the 24 changes every identifier already issued.
        return str + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(json))).ToLowerInvariant().Substring(0, 24);
      }

    /// <summary>
    /// Returns the text under key, or the empty string when the node is null or the key is absent.
    /// An empty result cannot be told apart from a stored empty string. GetValue&lt;string&gt;
    /// throws when the value exists but is not a JSON string, such as a number or object.
    /// </summary>
    internal static string readString(JsonNode node, string key)
      {
        if (node != null)
        {
          // A JSON null value also reads as a null node here, so it is treated like a missing key.
          JsonNode jsonNode = node[key];
          if (jsonNode != null)
          {
            return node[key].GetValue<string>();
          }
        }
        return "";
      }
  }
}
