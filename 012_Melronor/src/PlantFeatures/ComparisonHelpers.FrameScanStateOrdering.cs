/*
 * Gives part trace events (R1), part trace frames (R2) and scan states (R3) structural equality,
 * ordering and hashing. Each helper compares fields one after another and stops at the first
 * difference, so the order of the checks is the sort order. Long chains are split into stages that
 * either return a nonzero result or call the next stage. Some stages take an int n, the result the
 * calling stage had so far, and return it at once when it is positive. The plain variants use F#
 * GenericComparer or ER equality, while the With variants pass a caller's IComparer or
 * IEqualityComparer down into nested values. All are static and share no state.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using R0 = Melronor.Runtime;
using R1 = Melronor.Runtime.PartTraceEvent;
using R2 = Melronor.Runtime.PartTraceFrame;
using R3 = Melronor.Runtime.ScanState;

namespace PlantFeatures
{
  internal static partial class ComparisonHelpers
  {
    // ===== Utility =====
    internal static bool EventListsEqual(R1 @this, R1 obj, Unit unitVar)
    {
      // Ten int-list fields of two events are compared with F# ER equality, short-circuiting on
      // the first mismatch. The result is true only when every list matches element for element,
      // with the same length and order. Callers in this file pass null for the unit argument,
      // which is how F# represents unit.
      if ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.sourceExecIdsValue, obj.sourceExecIdsValue) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.sourceRootsValue, obj.sourceRootsValue) : false) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.retainedRootsValue, obj.retainedRootsValue) : false)
        {
          if ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.mergedSubRootsValue, obj.mergedSubRootsValue) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.droppedRootsValue, obj.droppedRootsValue) : false) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.droppedDescendantRootsValue, obj.droppedDescendantRootsValue) : false)
          {
            if ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.exitedRootsValue, obj.exitedRootsValue) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.batchExitedRootsValue, obj.batchExitedRootsValue) : false) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.exitedDescendantRootsValue, obj.exitedDescendantRootsValue) : false)
            {
              // The first nine lists are equal by now, so scrappedRoots alone decides the result.
              return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.scrappedRootsValue, obj.scrappedRootsValue);
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
  }
      
    /// <summary>
    /// Scalar identity fields are checked before any list. These are eventId and scan, then edgeId
    /// and edgeIndex, then operation, kind and rootId. A mismatch there returns false without
    /// walking the lists.
    /// </summary>
    internal static bool PartTraceEventsEqual(R1 @this, R1 obj, Unit unitVar)
    {
      // Static string.Equals compares ordinally and allows nulls. Two null ids count as equal, and
      // a null id never equals a non-null one.
      if (string.Equals(@this.eventIdValue, obj.eventIdValue) ? @this.scanValue == obj.scanValue : false)
        {
          if (string.Equals(@this.edgeIdValue, obj.edgeIdValue) ? @this.edgeIndexValue == obj.edgeIndexValue : false)
            {
              if ((string.Equals(@this.operationValue, obj.operationValue) ? string.Equals(@this.kindValue, obj.kindValue) : false) ? @this.rootIdValue == obj.rootIdValue : false)
                {
                  // The work-id lists are compared as whole string lists, so order matters:
                  // ["a";"b"] does not equal ["b";"a"].
                  if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.fromWorkIdsValue, obj.fromWorkIdsValue) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.toWorkIdsValue, obj.toWorkIdsValue) : false)
                    {
                      // Only events that match on every scalar and work-id field reach the ten
                      // root-list checks in EventListsEqual.
                      return EventListsEqual(@this, obj, null);
                    }
                  else
                  {
                    return false;
                  }
                }
              else
                {
                  return false;
                }
            }
          else
            {
              return false;
            }
        }
      else
        {
          return false;
        }
    }
  
    /// <summary>
    /// This is the tail stage of CompareFrames. It orders two frames by events, then droppedRoots,
    /// then exitedRoots, then scrappedRoots, using F# GenericComparer, and returns the first
    /// nonzero result.
    /// </summary>
    internal static int CompareFrameEventLists(R2 @this, R2 obj, Unit unitVar)
    {
      int num;
      IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      FSharpList<R1> fsharpList = @this.eventsValue;
      FSharpList<R1> fsharpList2 = obj.eventsValue;
      // F# lists compare element by element, and a list that is a prefix of the other is smaller.
      // For example, [1;5] against [1;2;9] is positive because 5 > 2 at the second element, and
      // [1;2] against [1;2;3] is negative.
      num = fsharpList.CompareTo(fsharpList2, genericComparer);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      FSharpList<int> fsharpList3 = @this.droppedRootsValue;
      FSharpList<int> fsharpList4 = obj.droppedRootsValue;
      // This is reached only when the event lists compare equal.
      num = fsharpList3.CompareTo(fsharpList4, genericComparer);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      fsharpList3 = @this.exitedRootsValue;
      fsharpList4 = obj.exitedRootsValue;
      int num2 = fsharpList3.CompareTo(fsharpList4, genericComparer);
      if (num2 < 0)
      {
        return num2;
      }
      if (num2 > 0)
      {
        return num2;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      fsharpList3 = @this.scrappedRootsValue;
      fsharpList4 = obj.scrappedRootsValue;
      // If all four lists match, this returns 0 and the frames are equal under this ordering.
      return fsharpList3.CompareTo(fsharpList4, genericComparer);
    }

    /// <summary>
    /// Orders two frames by exitScope, then physicalBindingVerified, then tokenStates, then
    /// assemblyLineage, then the lists in CompareFrameEventLists. Other frame fields, such as
    /// scope, eventIdScope and schemaVersion, are not read here.
    /// </summary>
    internal static int CompareFrames(R2 @this, R2 obj, Unit unitVar)
    {
      int num;
      IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      // Ordinal comparison goes by character code, not culture. A null exitScope sorts before any
      // non-null one.
      num = string.CompareOrdinal(@this.exitScopeValue, obj.exitScopeValue);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int num2;
      bool flag = @this.physicalBindingVerifiedValue;
      bool flag2 = obj.physicalBindingVerifiedValue;
      // The flags become 0 or 1 and are subtracted, so false sorts before true. For example, false
      // against true gives 0 − 1 = −1, and the result can only be −1, 0 or 1.
      num2 = ((flag ? 1 : 0) - (flag2 ? 1 : 0));
      if (num2 < 0)
      {
        return num2;
      }
      if (num2 > 0)
      {
        return num2;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int num3;
      FSharpList<R0.PartTraceTokenState> fsharpList = @this.tokenStatesValue;
      FSharpList<R0.PartTraceTokenState> fsharpList2 = obj.tokenStatesValue;
      // Token states are compared as whole lists using their own generic comparison.
      num3 = fsharpList.CompareTo(fsharpList2, genericComparer);
      if (num3 < 0)
      {
        return num3;
      }
      if (num3 > 0)
      {
        return num3;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int num4;
      FSharpList<R0.PartTraceAssembly> fsharpList3 = @this.assemblyLineageValue;
      FSharpList<R0.PartTraceAssembly> fsharpList4 = obj.assemblyLineageValue;
      num4 = fsharpList3.CompareTo(fsharpList4, genericComparer);
      if (num4 < 0)
      {
        return num4;
      }
      if (num4 > 0)
      {
        return num4;
      }
      // The frames match on every field so far, so the event and root lists decide.
      return CompareFrameEventLists(@this,obj, null);
    }
  
    /// <summary>
    /// Works like CompareFrameEventLists but uses the supplied comparer for nested elements. The
    /// parameter n is the result from CompareFramesWith, which is never negative on this path. A
    /// positive n is returned unchanged, and 0 lets the list comparisons run.
    /// </summary>
    internal static int CompareFrameEventListsWith(IComparer comp, R2 @this, R2 objTemp, int n, Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int num;
      FSharpList<R1> fsharpList = @this.eventsValue;
      FSharpList<R1> fsharpList2 = objTemp.eventsValue;
      // Passing comp here lets a caller's comparer reach inside each event and root list.
      num = fsharpList.CompareTo(fsharpList2, comp);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      int num2;
      FSharpList<int> fsharpList3 = @this.droppedRootsValue;
      FSharpList<int> fsharpList4 = objTemp.droppedRootsValue;
      num2 = fsharpList3.CompareTo(fsharpList4, comp);
      if (num2 < 0)
      {
        return num2;
      }
      if (num2 > 0)
      {
        return num2;
      }
      fsharpList3 = @this.exitedRootsValue;
      fsharpList4 = objTemp.exitedRootsValue;
      int num3 = fsharpList3.CompareTo(fsharpList4, comp);
      if (num3 < 0)
      {
        return num3;
      }
      if (num3 > 0)
      {
        return num3;
      }
      fsharpList3 = @this.scrappedRootsValue;
      fsharpList4 = objTemp.scrappedRootsValue;
      return fsharpList3.CompareTo(fsharpList4, comp);
    }

    /// <summary>
    /// Mirrors CompareFrames with the caller's comparer. A positive n is returned before any field
    /// is read. The checks are exitScope, the flag and the two lists, and then the event and root
    /// lists run through CompareFrameEventListsWith.
    /// </summary>
    internal static int CompareFramesWith(IComparer comp, R2 @this, R2 objTemp, int n, Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      // exitScope is a string, so it is compared ordinally rather than through comp.
      int num = string.CompareOrdinal(@this.exitScopeValue, objTemp.exitScopeValue);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      int num2;
      bool flag = @this.physicalBindingVerifiedValue;
      bool flag2 = objTemp.physicalBindingVerifiedValue;
      // Same 0/1 subtraction as in CompareFrames: false sorts first and the result stays within −1
      // to 1.
      num2 = ((flag ? 1 : 0) - (flag2 ? 1 : 0));
      if (num2 < 0)
      {
        return num2;
      }
      if (num2 > 0)
      {
        return num2;
      }
      int num3;
      FSharpList<R0.PartTraceTokenState> fsharpList = @this.tokenStatesValue;
      FSharpList<R0.PartTraceTokenState> fsharpList2 = objTemp.tokenStatesValue;
      num3 = fsharpList.CompareTo(fsharpList2, comp);
      if (num3 < 0)
      {
        return num3;
      }
      if (num3 > 0)
      {
        return num3;
      }
      int num4;
      FSharpList<R0.PartTraceAssembly> fsharpList3 = @this.assemblyLineageValue;
      FSharpList<R0.PartTraceAssembly> fsharpList4 = objTemp.assemblyLineageValue;
      num4 = fsharpList3.CompareTo(fsharpList4, comp);
      if (num4 < 0)
      {
        return num4;
      }
      // num4 is 0 or positive here, because negatives returned just above. A positive num4 comes
      // straight back from CompareFrameEventListsWith.
      return CompareFrameEventListsWith(comp, @this, objTemp, num4, null);
    }
    
    /// <summary>
    /// Folds the hash codes of eleven frame fields into one int. It starts from 0 and at each step
    /// adds a constant, the field's hash, and the running value shifted left by 6 and right by 2.
    /// The fields are taken in a fixed order, from scrappedRoots up to schemaVersion, so changing
    /// the order changes every hash.
    /// </summary>
    internal static int GetFrameHashCode(IEqualityComparer comp, R2 @this, Unit unitVar)
    {
      int num = 0;
      // With num at 0 the shift terms are 0, so after this line num is −1640531527 plus the
      // scrappedRoots hash. For example, a list hash of 10 gives −1640531517, which then feeds the
      // shifts on the next line.
      num = -1640531527 + (@this.scrappedRootsValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.exitedRootsValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.droppedRootsValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      // List fields are hashed through comp, so nested elements use the caller's equality
      // comparer.
      num = -1640531527 + (@this.eventsValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.assemblyLineageValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.tokenStatesValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      // The flag adds 1 when true and 0 when false.
      num = -1640531527 + ((@this.physicalBindingVerifiedValue ? 1 : 0) + ((num << 6) + (num >> 2)));
      // A null string adds 0 instead of throwing. Non-null strings use their default GetHashCode,
      // not comp.
      num = -1640531527 + ((@this.exitScopeValue != null ? @this.exitScopeValue.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.eventIdScopeValue != null ? @this.eventIdScopeValue.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.scopeValue != null ? @this.scopeValue.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.schemaVersionValue != null ? @this.schemaVersionValue.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      return num;
    }
  
    /// <summary>
    /// Compares two frames with the supplied comparer. The order is physicalBindingVerified, then
    /// tokenStates, assemblyLineage, events, droppedRoots, exitedRoots and scrappedRoots. The
    /// string fields exitScope, scope, eventIdScope and schemaVersion are not compared here.
    /// </summary>
    internal static bool FrameEqualsWith(R2 @this, R2 obj, IEqualityComparer comp, Unit unitVar)
    {
      // The cheap flag check runs first, so frames that differ there never walk their lists.
      if (@this.physicalBindingVerifiedValue == obj.physicalBindingVerifiedValue)
        {
          FSharpList<R0.PartTraceTokenState> fsharpList = @this.tokenStatesValue;
          FSharpList<R0.PartTraceTokenState> fsharpList2 = obj.tokenStatesValue;
          if (fsharpList.Equals(fsharpList2, comp))
            {
              FSharpList<R0.PartTraceAssembly> fsharpList3 = @this.assemblyLineageValue;
              FSharpList<R0.PartTraceAssembly> fsharpList4 = obj.assemblyLineageValue;
              if (fsharpList3.Equals(fsharpList4, comp))
                {
                  FSharpList<R1> fsharpList5 = @this.eventsValue;
                  FSharpList<R1> fsharpList6 = obj.eventsValue;
                  // Each event list is compared element by element with comp. Lists of different
                  // lengths are unequal.
                  if (fsharpList5.Equals(fsharpList6, comp))
                    {
                      FSharpList<int> fsharpList7 = @this.droppedRootsValue;
                      FSharpList<int> fsharpList8 = obj.droppedRootsValue;
                      if (fsharpList7.Equals(fsharpList8, comp))
                        {
                          fsharpList7 = @this.exitedRootsValue;
                          fsharpList8 = obj.exitedRootsValue;
                          if (fsharpList7.Equals(fsharpList8, comp))
                            {
                              fsharpList7 = @this.scrappedRootsValue;
                              fsharpList8 = obj.scrappedRootsValue;
                              return fsharpList7.Equals(fsharpList8, comp);
                            }
                          else
                            {
                              return false;
                            }
                        }
                      else
                        {
                          return false;
                        }
                    }
                  else
                    {
                      return false;
                    }
                }
              else
                {
                  return false;
                }
            }
          else
            {
              return false;
            }
        }
      else
        {
          return false;
        }
    }
      
    /// <summary>
    /// Full equality for two frames. It compares the three scope strings, the flag, tokenStates and
    /// assemblyLineage, then the event and root lists. It uses string equality and F# ER equality,
    /// with no comparer passed in.
    /// </summary>
    internal static bool FramesEqual(R2 @this, R2 obj, Unit unitVar)
    {
      // The string checks are ordinal and allow nulls, and they run before any list is touched.
      if (string.Equals(@this.scopeValue, obj.scopeValue) ? string.Equals(@this.eventIdScopeValue, obj.eventIdScopeValue) : false)
        {
          if (String.Equals(@this.exitScopeValue, obj.exitScopeValue) ? @this.physicalBindingVerifiedValue == obj.physicalBindingVerifiedValue : false)
            {
              // ER equality treats floating-point NaN as equal to itself wherever one appears
              // inside these structures, so equality stays reflexive.
              if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<R0.PartTraceTokenState>>(@this.tokenStatesValue, obj.tokenStatesValue) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<R0.PartTraceAssembly>>(@this.assemblyLineageValue, obj.assemblyLineageValue) : false)
                {
                  if ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<R1>>(@this.eventsValue, obj.eventsValue) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.droppedRootsValue, obj.droppedRootsValue) : false) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.exitedRootsValue, obj.exitedRootsValue) : false)
                    {
                      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(@this.scrappedRootsValue, obj.scrappedRootsValue);
                    }
                  else
                    {
                      return false;
                    }
                }
              else
                {
                  return false;
                }
            }
          else
            {
              return false;
            }
        }
      else
        {
          return false;
        }
    }

    /// <summary>
    /// Final stage of the scan-state ordering. It compares workTokenOwned, workWriteMask,
    /// forkWrites and heteroViolations as F# maps using GenericComparer. It then compares
    /// originBootStage and returns 0 only when all of these match.
    /// </summary>
    internal static int CompareScanStateMaps(R3 @this, R3 obj, Unit unitVar)
    {
      int i = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, FSharpSet<string>>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.workTokenOwned, obj.workTokenOwned);
      if (i < 0)
      {
        return i;
      }
      if (i > 0)
      {
        return i;
      }
      int j = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, FSharpSet<string>>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.workWriteMask, obj.workWriteMask);
      if (j < 0)
      {
        return j;
      }
      if (j > 0)
      {
        return j;
      }
      // forkWrites is keyed by a four-part tuple, so keys order by their first tuple item, then
      // the second, and so on.
      int k = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<Tuple<int, string, int, int>, Melronor.Ir.ForkBranchWrite>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.forkWrites, obj.forkWrites);
      if (k < 0)
      {
        return k;
      }
      if (k > 0)
      {
        return k;
      }
      int l = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, Tuple<string, string>>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.heteroViolations, obj.heteroViolations);
      if (l < 0)
      {
        return l;
      }
      if (l > 0)
      {
        return l;
      }
      // originBootStage is compared with < and >, which gives exactly −1, 0 or 1.
      int num = @this.originBootStage;
      int num2 = obj.originBootStage;
      if (num < num2)
      {
        return -1;
      }
      if (num > num2)
      {
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Middle stage of the scan-state ordering. A positive n from CompareScanStateWork is returned
    /// unchanged. Otherwise it compares traceExitedRoots, traceScrappedRoots, tokenFields and
    /// workTokenFields, then hands off to CompareScanStateMaps.
    /// </summary>
    internal static int CompareScanStateSets(R3 @this, R3 obj, int n, Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      // F# sets compare by their sorted elements.
      int i = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<int>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.traceExitedRoots, obj.traceExitedRoots);
      if (i < 0)
      {
        return i;
      }
      if (i > 0)
      {
        return i;
      }
      int j = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<int>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.traceScrappedRoots, obj.traceScrappedRoots);
      if (j < 0)
      {
        return j;
      }
      if (j > 0)
      {
        return j;
      }
      int k = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, Melronor.Ir.ScalarValue>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.tokenFields, obj.tokenFields);
      if (k < 0)
      {
        return k;
      }
      if (k > 0)
      {
        return k;
      }
      // workTokenFields holds a map inside a map, so the inner maps are compared for each outer
      // key in turn.
      int l = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.workTokenFields, obj.workTokenFields);
      if (l < 0)
      {
        return l;
      }
      if (l > 0)
      {
        return l;
      }
      // Reached only when every field in this stage is equal.
      return CompareScanStateMaps(@this, obj, null);
    }

    /// <summary>
    /// Second stage of the scan-state ordering. It compares works, edgeConsumed, mergedSubRoots,
    /// batchSubRoots and traceDroppedRoots.
    /// </summary>
    internal static int CompareScanStateWork(R3 @this, R3 obj, Unit unitVar)
    {
      int i = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, Melronor.Runtime.WorkRuntimeState>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.works, obj.works);
      if (i < 0)
      {
        return i;
      }
      if (i > 0)
      {
        return i;
      }
      int j = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.edgeConsumed, obj.edgeConsumed);
      if (j < 0)
      {
        return j;
      }
      if (j > 0)
      {
        return j;
      }
      int k = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.mergedSubRoots, obj.mergedSubRoots);
      if (k < 0)
      {
        return k;
      }
      if (k > 0)
      {
        return k;
      }
      int l = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.batchSubRoots, obj.batchSubRoots);
      if (l < 0)
      {
        return l;
      }
      if (l > 0)
      {
        return l;
      }
      // The traceDroppedRoots result is returned here only when negative. A zero or positive value
      // goes on to CompareScanStateSets, which returns a positive value at once and continues on
      // 0.
      int m = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<int>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.traceDroppedRoots, obj.traceDroppedRoots);
      if (m < 0)
      {
        return m;
      }
      return CompareScanStateSets(@this, obj, m, null);
    }
    
    /// <summary>
    /// Entry point for ordering two scan states without a caller comparer. It checks the counters
    /// eligClock, timeMs, exitCount and nextTokenId, then moves through CompareScanStateWork,
    /// CompareScanStateSets and CompareScanStateMaps.
    /// </summary>
    internal static int CompareScanStateCounters(R3 @this, R3 obj, Unit unitVar)
    {
      int num;
      IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int n = @this.eligClock;
      int num2 = obj.eligClock;
      // Using < and > instead of subtracting avoids int overflow. For example, int.MinValue − 1
      // would wrap to a positive value and reverse the order.
      if (n < num2)
      {
        return -1;
      }
      if (n > num2)
      {
        return 1;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      n = @this.timeMs;
      num2 = obj.timeMs;
      if (n < num2)
      {
        return -1;
      }
      if (n > num2)
      {
        return 1;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      n = @this.exitCount;
      num2 = obj.exitCount;
      if (n < num2)
      {
        return -1;
      }
      if (n > num2)
      {
        return 1;
      }
      genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      n = @this.nextTokenId;
      num2 = obj.nextTokenId;
      if (n < num2)
      {
        return -1;
      }
      if (n > num2)
      {
        return 1;
      }
      // All four counters are equal, so the nested collections decide.
      return CompareScanStateWork(@this, obj, null);
    }
  
    /// <summary>
    /// Mirrors CompareScanStateMaps but passes comp into each map comparison, so keys and values
    /// use the caller's comparer.
    /// </summary>
    internal static int CompareScanStateMapsWith(IComparer comp, R3 @this, R3 objTemp, Unit unitVar)
    {
      int num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, FSharpSet<string>>>(comp, @this.workTokenOwned, objTemp.workTokenOwned);
      if (num < 0)
        {
          return num;
        }
      else if (num > 0)
        {
          return num;
        }
      int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, FSharpSet<string>>>(comp, @this.workWriteMask, objTemp.workWriteMask);
      if (num2 < 0)
        {
          return num2;
        }
      else if (num2 > 0)
        {
          return num2;
        }
      int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<Tuple<int,string,int,int>, Melronor.Ir.ForkBranchWrite>>(comp, @this.forkWrites, objTemp.forkWrites);
      if (num3 < 0)
        {
          return num3;
        }
      else if (num3 > 0)
        {
          return num3;
        }
      int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, Tuple<string,string>>>(comp, @this.heteroViolations, objTemp.heteroViolations);
      if (num4 < 0)
        {
          return num4;
        }
      else if (num4 > 0)
        {
          return num4;
        }
      // originBootStage is a plain int, so it is compared directly rather than through comp.
      int num5 = @this.originBootStage;
      int num6 = objTemp.originBootStage;
      if (num5 < num6)
        {
          return -1;
        }
      else if (num5 > num6)
        {
          return 1;
        }
      else
        {
          return 0;
        }
    }

    /// <summary>
    /// Mirrors CompareScanStateSets with the caller's comparer. A positive n from
    /// CompareScanStateWorkWith is returned before any field is read.
    /// </summary>
    internal static int CompareScanStateSetsWith(IComparer comp, R3 @this, R3 objTemp, int n, Unit unitVar)
    {
      if (n > 0)
        {
          return n;
        }
      else
        {
          // Sets compare through comp, so element order follows the caller's comparer.
          int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<int>>(comp, @this.traceExitedRoots, objTemp.traceExitedRoots);
          if (num2 < 0)
            {
              return num2;
            }
          else if (num2 > 0)
            {
              return num2;
            }
            else
            {
              int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<int>>(comp, @this.traceScrappedRoots, objTemp.traceScrappedRoots);
              if (num3 < 0)
                {
                  return num3;
                }
              else if (num3 > 0)
                {
                  return num3;
                }
                else
                {
                  int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, Melronor.Ir.ScalarValue>>(comp, @this.tokenFields, objTemp.tokenFields);
                  if (num4 < 0)
                    {
                      return num4;
                    }
                  else if (num4 > 0)
                    {
                      return num4;
                    }
                    else
                    {
                      int num5 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>>(comp, @this.workTokenFields, objTemp.workTokenFields);
                      if (num5 < 0)
                        {
                          return num5;
                        }
                      else if (num5 > 0)
                        {
                          return num5;
                        }
                        else
                        {
                          // Every set and field map matches, so the four maps and originBootStage
                          // decide.
                          return CompareScanStateMapsWith(comp, @this, objTemp, null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors CompareScanStateWork with the caller's comparer. It compares works, the three
    /// int-keyed list maps and traceDroppedRoots.
    /// </summary>
    internal static int CompareScanStateWorkWith(IComparer comp, R3 @this, R3 objTemp, Unit unitVar)
    {
      int num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, Melronor.Runtime.WorkRuntimeState>>(comp, @this.works, objTemp.works);
      if (num < 0)
        {
          return num;
        }
      else if (num > 0)
        {
          return num;
        }
      int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(comp, @this.edgeConsumed, objTemp.edgeConsumed);
      if (num2 < 0)
        {
          return num2;
        }
      else if (num2 > 0)
        {
          return num2;
        }
      int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(comp, @this.mergedSubRoots, objTemp.mergedSubRoots);
      if (num3 < 0)
        {
          return num3;
        }
      else if (num3 > 0)
        {
          return num3;
        }
      int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(comp, @this.batchSubRoots, objTemp.batchSubRoots);
      if (num4 < 0)
        {
          return num4;
        }
      else if (num4 > 0)
        {
          return num4;
        }
      // A negative result returns here. A zero or positive result goes on to
      // CompareScanStateSetsWith, which returns a positive one unchanged.
      int num5 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<int>>(comp, @this.traceDroppedRoots, objTemp.traceDroppedRoots);
      if (num5 < 0)
        {
          return num5;
        }
      else
        {
          return CompareScanStateSetsWith(comp, @this, objTemp,num5, null);
        }
    }

    /// <summary>
    /// Entry point for ordering scan states with a caller's comparer. The four int counters are
    /// compared directly, and comp is used only from CompareScanStateWorkWith onward.
    /// </summary>
    internal static int CompareScanStateCountersWith(IComparer comp, R3 @this, R3 objTemp, Unit unitVar)
    {
      int num;
      int num2 = @this.eligClock;
      int num3 = objTemp.eligClock;
      // Each counter is first reduced to −1, 0 or 1 and then tested. A tie falls through to the
      // next counter.
      if (num2 < num3)
        {
          num = -1;
        }
      else if (num2 > num3)
        {
          num = 1;
        }
      else
        {
          num = 0;
        }
      if (num < 0)
        {
          return num;
        }
      else if (num > 0)
        {
          return num;
        }
      int num4 = @this.timeMs;
      int num5 = objTemp.timeMs;
      int num6;
      if (num4 < num5)
        {
          num6 = -1;
        }
      else if (num4 > num5)
        {
          num6 = 1;
        }
      else
        {
          num6 = 0;
        }
      if (num6 < 0)
        {
          return num6;
        }
      else if (num6 > 0)
        {
          return num6;
        }
      int num7 = @this.exitCount;
      int num8 = objTemp.exitCount;
      int num9;
      if (num7 < num8)
        {
          num9 = -1;
        }
      else if (num7 > num8)
        {
          num9 = 1;
        }
      else
        {
          num9 = 0;
        }
      if (num9 < 0)
        {
          return num9;
        }
      else if (num9 > 0)
        {
          return num9;
        }
      // nextTokenId is the last counter checked before the collection stages.
      int num10 = @this.nextTokenId;
      int num11 = objTemp.nextTokenId;
      int num12;
      if (num10 < num11)
        {
          num12 = -1;
        }
      else if (num10 > num11)
        {
          num12 = 1;
        }
      else
        {
          num12 = 0;
        }
      if (num12 < 0)
        {
          return num12;
        }
      else if (num12 > 0)
        {
          return num12;
        }
      // All counters tie, so the chain of With stages decides, ending at originBootStage.
      return CompareScanStateWorkWith(comp, @this, objTemp, null);
    }
  }
}
