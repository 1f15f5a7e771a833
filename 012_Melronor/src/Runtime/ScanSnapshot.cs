/*
 * Stores one scan's captured runtime state as a single value: the scan number and time, several
 * name-keyed maps of phases, outputs, token counts, elapsed times, exec ids, token fields,
 * committed values and pulse and tail flags, a set of completed works, an exit count, merged
 * sub-root lists, fired edge indices and a PartTraceFrame. The class follows the F# record
 * pattern. The constructor stores each of the sixteen values in an internal field, and each field
 * is exposed through a getter-only property whose CompilationMapping index gives its position.
 * Ordering and equality walk the fields in declaration order and stop at the first difference,
 * while hashing folds the same fields in reverse order. The overloads that take a comparer pass it
 * down to every nested map, set and PartTraceFrame; the overloads without one use F#'s generic
 * comparers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Melronor.Ir;
namespace Melronor.Runtime{
/// <summary>
/// With this attribute, serializers that honour it treat every field below as serialized state,
/// including the maps, sets and the PartTraceFrame.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ScanSnapshot : IEquatable<ScanSnapshot>, IStructuralEquatable, IComparable<ScanSnapshot>, IComparable, IStructuralComparable{
  /// <summary>
  /// Backing field for Scan, hidden from debugger views so that only the property shows. It is the
  /// first key in ordering and equality and the last value mixed into the hash.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int scanNumber;
  /// <summary>
  /// Index 0 is this field's position in the record; FSharp.Reflection expects the constructor
  /// parameters in this same index order, so reordering fields or parameters must keep the two in
  /// step.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public int Scan{
    [DebuggerNonUserCode]
    get{
      return this.scanNumber;
    }
  }
  /// <summary>
  /// Second ordering key: two snapshots with the same Scan are ordered by TimeMs before any map is
  /// examined.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int durationMs;
  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public int TimeMs{
    [DebuggerNonUserCode]
    get{
      return this.durationMs;
    }
  }
  /// <summary>
  /// String-to-string map, compared as a whole by F# structural comparison, which for maps goes
  /// through their entries in key order; the order in which keys were added has no effect.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, string> phaseMap;
  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public FSharpMap<string, string> Phases{
    [DebuggerNonUserCode]
    get{
      return this.phaseMap;
    }
  }
  /// <summary>
  /// Name-to-bool map. It is the second map compared, after Phases, when Scan and TimeMs tie.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, bool> outputFlags;
  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public FSharpMap<string, bool> Outputs{
    [DebuggerNonUserCode]
    get{
      return this.outputFlags;
    }
  }
  /// <summary>
  /// Name-to-int map of token counts. It is compared after Outputs and hashed just before it.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, int> tokenCounts;
  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public FSharpMap<string, int> Tokens{
    [DebuggerNonUserCode]
    get{
      return this.tokenCounts;
    }
  }
  /// <summary>
  /// Name-to-int map, compared after Tokens. Two snapshots that differ only here are ordered by
  /// this map's key/value sequence.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, int> elapsedByPhase;
  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public FSharpMap<string, int> ElapsedMs{
    [DebuggerNonUserCode]
    get{
      return this.elapsedByPhase;
    }
  }
  /// <summary>
  /// Name-to-int map, compared after ElapsedMs and before the completed-work set.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, int> execIdMap;
  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public FSharpMap<string, int> ExecIds{
    [DebuggerNonUserCode]
    get{
      return this.execIdMap;
    }
  }
  /// <summary>
  /// Set of names. F# sets compare and hash by their sorted elements, so adding the same names in a
  /// different order gives equal snapshots.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpSet<string> completedWorkSet;
  [CompilationMapping(SourceConstructFlags.Field, 7)]
  public FSharpSet<string> CompletedWorks{
    [DebuggerNonUserCode]
    get{
      return this.completedWorkSet;
    }
  }
  /// <summary>
  /// Map from name to Melronor.Ir.ScalarValue. Ordering, equality and hashing of snapshots
  /// therefore also depend on how ScalarValue compares, equates and hashes under the F# generic
  /// comparers.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, Melronor.Ir.ScalarValue> tokenFieldMap;
  [CompilationMapping(SourceConstructFlags.Field, 8)]
  public FSharpMap<string, Melronor.Ir.ScalarValue> TokenFields{
    [DebuggerNonUserCode]
    get{
      return this.tokenFieldMap;
    }
  }
  /// <summary>
  /// Name-to-double map. Comparer-based equality and ordering see doubles through whatever comparer
  /// is supplied, while Equals(ScanSnapshot) uses F# ER equality for it.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, double> qCommittedMap;
  [CompilationMapping(SourceConstructFlags.Field, 9)]
  public FSharpMap<string, double> QCommitted{
    [DebuggerNonUserCode]
    get{
      return this.qCommittedMap;
    }
  }
  /// <summary>
  /// Name-to-bool map, compared after QCommitted.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, bool> pulseExpiredMap;
  [CompilationMapping(SourceConstructFlags.Field, 10)]
  public FSharpMap<string, bool> PulseExpired{
    [DebuggerNonUserCode]
    get{
      return this.pulseExpiredMap;
    }
  }
  /// <summary>
  /// Name-to-bool map, compared after PulseExpired and before the integer ExitCount.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<string, bool> tailActiveMap;
  [CompilationMapping(SourceConstructFlags.Field, 11)]
  public FSharpMap<string, bool> TailActive{
    [DebuggerNonUserCode]
    get{
      return this.tailActiveMap;
    }
  }
  /// <summary>
  /// Integer compared and hashed by value. It is the only int key after the two leading ones.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int exitTotal;
  [CompilationMapping(SourceConstructFlags.Field, 12)]
  public int ExitCount{
    [DebuggerNonUserCode]
    get{
      return this.exitTotal;
    }
  }
  /// <summary>
  /// Map from int to int lists. F# lists compare element by element in order, so unlike the sets
  /// here, the order inside each list changes equality, ordering and the hash.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpMap<int, FSharpList<int>> mergedRootMap;
  [CompilationMapping(SourceConstructFlags.Field, 13)]
  public FSharpMap<int, FSharpList<int>> MergedSubRoots{
    [DebuggerNonUserCode]
    get{
      return this.mergedRootMap;
    }
  }
  /// <summary>
  /// Set of int indices, compared as a sorted set. It is the last tie-breaker before PartTrace.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpSet<int> firedEdgeSet;
  [CompilationMapping(SourceConstructFlags.Field, 14)]
  public FSharpSet<int> FiredEdgeIndices{
    [DebuggerNonUserCode]
    get{
      return this.firedEdgeSet;
    }
  }
  /// <summary>
  /// Final key in every walk. It is reached only when the fifteen other fields tie. It is used
  /// through CompareTo(object, IComparer), IStructuralEquatable and Equals, so it must be non-null
  /// whenever a comparison, hash or equality check gets this far.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal PartTraceFrame partTraceData;
  [CompilationMapping(SourceConstructFlags.Field, 15)]
  public PartTraceFrame PartTrace{
    [DebuggerNonUserCode]
    get{
      return this.partTraceData;
    }
  }
  /// <summary>
  /// When trimming keeps this constructor, it also keeps all fields and properties of ScanSnapshot,
  /// which reflection-based users such as %A printing and FSharp.Reflection need.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScanSnapshot))]
  public ScanSnapshot(int scan, int timeMs, FSharpMap<string, string> phases, FSharpMap<string, bool> outputs, FSharpMap<string, int> tokens, FSharpMap<string, int> elapsedMs, FSharpMap<string, int> execIds, FSharpSet<string> completedWorks, FSharpMap<string, Melronor.Ir.ScalarValue> tokenFields, FSharpMap<string, double> qCommitted, FSharpMap<string, bool> pulseExpired, FSharpMap<string, bool> tailActive, int exitCount, FSharpMap<int, FSharpList<int>> mergedSubRoots, FSharpSet<int> firedEdgeIndices, PartTraceFrame partTrace){
    this.scanNumber = scan;
    this.durationMs = timeMs;
    this.phaseMap = phases;
    this.outputFlags = outputs;
    this.tokenCounts = tokens;
    this.elapsedByPhase = elapsedMs;
    this.execIdMap = execIds;
    this.completedWorkSet = completedWorks;
    this.tokenFieldMap = tokenFields;
    this.qCommittedMap = qCommitted;
    this.pulseExpiredMap = pulseExpired;
    this.tailActiveMap = tailActive;
    this.exitTotal = exitCount;
    this.mergedRootMap = mergedSubRoots;
    this.firedEdgeSet = firedEdgeIndices;
    this.partTraceData = partTrace;
  }
  /// <summary>
  /// Formats the whole record with F#'s structured "%+A" printing, including every map, set and the
  /// trace, so the output grows with the size of the maps. A new format object is built on each
  /// call.
  /// </summary>
  public override string ToString(){
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScanSnapshot, string>>(new PrintfFormat<FSharpFunc<ScanSnapshot, string>, Unit, string, string, ScanSnapshot>("%+A")).Invoke(this);
  }
  /// <summary>
  /// Lexicographic ordering over the sixteen fields in declaration order, using
  /// LanguagePrimitives.GenericComparer for all nested values. The first non-zero field result is
  /// the answer, and a null argument sorts before any snapshot.
  /// </summary>
  public int CompareTo(ScanSnapshot obj){
    // The receiver is checked the same way as the argument. The else branch gives 0 when both are
    // null and -1 when only the receiver is null.
    ScanSnapshot self = this as ScanSnapshot;
    if (self != null){
      ScanSnapshot otherSnapshot = obj as ScanSnapshot;
      if (otherSnapshot != null){
        ScanSnapshot other = otherSnapshot;
        int otherScan = other.scanNumber;
        int thisScan = this.scanNumber;
        // Produces -1, 0 or 1 without subtracting, so extreme values cannot overflow. For example,
        // scans 3 and 7 give 0 - 1 = -1, while int.MinValue against 1 still gives -1.
        int scanCmp = (thisScan > otherScan ? 1 : 0) - (thisScan < otherScan ? 1 : 0);
        // A negative result returns at once; zero moves on to TimeMs; a positive result skips the
        // nested block.
        if (scanCmp < 0){
          return scanCmp;
        }
        else{
          // Only a zero scanCmp enters this block, and every path inside it returns. A positive
          // value such as 1 for scans 9 and 4 is returned by the matching return scanCmp below.
          if (scanCmp <= 0){
            int otherTime = other.durationMs;
            int thisTime = this.durationMs;
            int timeCmp = (thisTime > otherTime ? 1 : 0) - (thisTime < otherTime ? 1 : 0);
            if (timeCmp < 0){
              return timeCmp;
            }
            else{
              if (timeCmp <= 0){
                // Maps and sets go through F# generic comparison, which uses their own structural
                // ordering and passes the same GenericComparer into their keys and values.
                int phasesCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, this.phaseMap, other.phaseMap);
                if (phasesCmp < 0){
                  return phasesCmp;
                }
                else{
                  if (phasesCmp <= 0){
                    int outputsCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, bool>>(LanguagePrimitives.GenericComparer, this.outputFlags, other.outputFlags);
                    if (outputsCmp < 0){
                      return outputsCmp;
                    }
                    else{
                      if (outputsCmp <= 0){
                        int tokensCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(LanguagePrimitives.GenericComparer, this.tokenCounts, other.tokenCounts);
                        if (tokensCmp < 0){
                          return tokensCmp;
                        }
                        else{
                          if (tokensCmp <= 0){
                            int elapsedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(LanguagePrimitives.GenericComparer, this.elapsedByPhase, other.elapsedByPhase);
                            if (elapsedCmp < 0){
                              return elapsedCmp;
                            }
                            else{
                              if (elapsedCmp <= 0){
                                int execIdsCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(LanguagePrimitives.GenericComparer, this.execIdMap, other.execIdMap);
                                if (execIdsCmp < 0){
                                  return execIdsCmp;
                                }
                                else{
                                  if (execIdsCmp <= 0){
                                    // The completed-work sets are compared by sorted elements, so
                                    // equal contents in any insertion order give 0 and fall
                                    // through to TokenFields.
                                    int completedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, this.completedWorkSet, other.completedWorkSet);
                                    if (completedCmp < 0){
                                      return completedCmp;
                                    }
                                    else{
                                      if (completedCmp <= 0){
                                        // The comparison of each ScalarValue inside the map is
                                        // delegated to the generic comparer, so ordering here
                                        // depends on that type's comparison.
                                        int tokenFieldsCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, Melronor.Ir.ScalarValue>>(LanguagePrimitives.GenericComparer, this.tokenFieldMap, other.tokenFieldMap);
                                        if (tokenFieldsCmp < 0){
                                          return tokenFieldsCmp;
                                        }
                                        else{
                                          if (tokenFieldsCmp <= 0){
                                            // The double values inside the map are compared
                                            // through GenericComparer when the earlier fields tie.
                                            int qCommittedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, double>>(LanguagePrimitives.GenericComparer, this.qCommittedMap, other.qCommittedMap);
                                            if (qCommittedCmp < 0){
                                              return qCommittedCmp;
                                            }
                                            else{
                                              if (qCommittedCmp <= 0){
                                                int pulseCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, bool>>(LanguagePrimitives.GenericComparer, this.pulseExpiredMap, other.pulseExpiredMap);
                                                if (pulseCmp < 0){
                                                  return pulseCmp;
                                                }
                                                else{
                                                  if (pulseCmp <= 0){
                                                    int tailCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, bool>>(LanguagePrimitives.GenericComparer, this.tailActiveMap, other.tailActiveMap);
                                                    if (tailCmp < 0){
                                                      return tailCmp;
                                                    }
                                                    else{
                                                      if (tailCmp <= 0){
                                                        int exitCmp;
                                                        int otherExit = other.exitTotal;
                                                        int thisExit = this.exitTotal;
                                                        // Same sign trick as for Scan. For example, exit
                                                        // counts 2 and 2 give 0 and move on to
                                                        // MergedSubRoots.
                                                        exitCmp = (thisExit > otherExit ? 1 : 0) - (thisExit < otherExit ? 1 : 0);
                                                        if (exitCmp < 0){
                                                          return exitCmp;
                                                        }
                                                        else{
                                                          if (exitCmp <= 0){
                                                            // Lists inside the map are compared element by
                                                            // element, so [1; 2] sorts before [2] because 1 < 2
                                                            // at the first position.
                                                            int mergedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(LanguagePrimitives.GenericComparer, this.mergedRootMap, other.mergedRootMap);
                                                            if (mergedCmp < 0){
                                                              return mergedCmp;
                                                            }
                                                            else{
                                                              if (mergedCmp <= 0){
                                                                int firedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<int>>(LanguagePrimitives.GenericComparer, this.firedEdgeSet, other.firedEdgeSet);
                                                                if (firedCmp < 0){
                                                                  return firedCmp;
                                                                }
                                                                else{
                                                                  if (firedCmp <= 0){
                                                                    // The trace is the last tie-breaker, and its result
                                                                    // is returned unchanged. It receives the same
                                                                    // GenericComparer the maps used, so nested
                                                                    // comparison stays consistent.
                                                                    IComparer comparer = LanguagePrimitives.GenericComparer;
                                                                    PartTraceFrame thisTrace = this.partTraceData;
                                                                    PartTraceFrame otherTrace = other.partTraceData;
                                                                    return thisTrace.CompareTo((object)otherTrace, comparer);
                                                                  }
                                                                  // Reached only with a positive firedCmp, because
                                                                  // zero and negative results returned above. The same
                                                                  // holds for each return below, one per field, in
                                                                  // reverse order.
                                                                  return firedCmp;
                                                                }
                                                              }
                                                              return mergedCmp;
                                                            }
                                                          }
                                                          return exitCmp;
                                                        }
                                                      }
                                                      return tailCmp;
                                                    }
                                                  }
                                                  return pulseCmp;
                                                }
                                              }
                                              return qCommittedCmp;
                                            }
                                          }
                                          return tokenFieldsCmp;
                                        }
                                      }
                                      return completedCmp;
                                    }
                                  }
                                  return execIdsCmp;
                                }
                              }
                              return elapsedCmp;
                            }
                          }
                          return tokensCmp;
                        }
                      }
                      return outputsCmp;
                    }
                  }
                  return phasesCmp;
                }
              }
              return timeCmp;
            }
          }
          // Reached only when scanCmp is 1, meaning this scan number is greater.
          return scanCmp;
        }
      }
      // The argument was null or not a snapshot after the as-cast, so this snapshot sorts after
      // it.
      return 1;
    }
    else{
      // Receiver is null: it sorts before a real snapshot and ties with another null.
      ScanSnapshot otherSnapshot = obj as ScanSnapshot;
      if (otherSnapshot != null){
        return -1;
      }
      return 0;
    }
  }
  /// <summary>
  /// The cast runs before delegating, so a non-null object of another type throws
  /// InvalidCastException instead of returning a value. A null object becomes a null snapshot and
  /// gives 1.
  /// </summary>
  public int CompareTo(object obj){
    return this.CompareTo((ScanSnapshot)obj);
  }
  /// <summary>
  /// Same ordering as CompareTo(ScanSnapshot), but every nested comparison uses the supplied comp
  /// instead of GenericComparer, so a caller's comparer reaches the maps, sets and PartTrace.
  /// </summary>
  public int CompareTo(object obj, IComparer comp){
    // The hard cast throws on objects of another type. A null object passes and is handled by the
    // null checks below.
    ScanSnapshot other = (ScanSnapshot)obj;
    ScanSnapshot self = this as ScanSnapshot;
    if (self != null){
      if (other != null){
        int otherScan = other.scanNumber;
        int thisScan = this.scanNumber;
        // Sign comparison of the scan numbers, as in the other overload. The int fields do not use
        // comp at all.
        int scanCmp = (thisScan > otherScan ? 1 : 0) - (thisScan < otherScan ? 1 : 0);
        if (scanCmp < 0){
          return scanCmp;
        }
        else{
          if (scanCmp <= 0){
            int otherTime = other.durationMs;
            int thisTime = this.durationMs;
            int timeCmp = (thisTime > otherTime ? 1 : 0) - (thisTime < otherTime ? 1 : 0);
            if (timeCmp < 0){
              return timeCmp;
            }
            else{
              if (timeCmp <= 0){
                // comp is passed into each map and set comparison here and below, so a custom
                // comparer changes how their keys and values order.
                int phasesCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, this.phaseMap, other.phaseMap);
                if (phasesCmp < 0){
                  return phasesCmp;
                }
                else{
                  if (phasesCmp <= 0){
                    int outputsCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.outputFlags, other.outputFlags);
                    if (outputsCmp < 0){
                      return outputsCmp;
                    }
                    else{
                      if (outputsCmp <= 0){
                        int tokensCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.tokenCounts, other.tokenCounts);
                        if (tokensCmp < 0){
                          return tokensCmp;
                        }
                        else{
                          if (tokensCmp <= 0){
                            int elapsedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.elapsedByPhase, other.elapsedByPhase);
                            if (elapsedCmp < 0){
                              return elapsedCmp;
                            }
                            else{
                              if (elapsedCmp <= 0){
                                int execIdsCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.execIdMap, other.execIdMap);
                                if (execIdsCmp < 0){
                                  return execIdsCmp;
                                }
                                else{
                                  if (execIdsCmp <= 0){
                                    int completedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, this.completedWorkSet, other.completedWorkSet);
                                    if (completedCmp < 0){
                                      return completedCmp;
                                    }
                                    else{
                                      if (completedCmp <= 0){
                                        int tokenFieldsCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, Melronor.Ir.ScalarValue>>(comp, this.tokenFieldMap, other.tokenFieldMap);
                                        if (tokenFieldsCmp < 0){
                                          return tokenFieldsCmp;
                                        }
                                        else{
                                          if (tokenFieldsCmp <= 0){
                                            int qCommittedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, double>>(comp, this.qCommittedMap, other.qCommittedMap);
                                            if (qCommittedCmp < 0){
                                              return qCommittedCmp;
                                            }
                                            else{
                                              if (qCommittedCmp <= 0){
                                                int pulseCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.pulseExpiredMap, other.pulseExpiredMap);
                                                if (pulseCmp < 0){
                                                  return pulseCmp;
                                                }
                                                else{
                                                  if (pulseCmp <= 0){
                                                    int tailCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.tailActiveMap, other.tailActiveMap);
                                                    if (tailCmp < 0){
                                                      return tailCmp;
                                                    }
                                                    else{
                                                      if (tailCmp <= 0){
                                                        int exitCmp;
                                                        int otherExit = other.exitTotal;
                                                        int thisExit = this.exitTotal;
                                                        // ExitCount is compared by value with the sign
                                                        // trick, independent of comp.
                                                        exitCmp = (thisExit > otherExit ? 1 : 0) - (thisExit < otherExit ? 1 : 0);
                                                        if (exitCmp < 0){
                                                          return exitCmp;
                                                        }
                                                        else{
                                                          if (exitCmp <= 0){
                                                            // The merged sub-root lists are compared under comp,
                                                            // element by element within each list.
                                                            int mergedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(comp, this.mergedRootMap, other.mergedRootMap);
                                                            if (mergedCmp < 0){
                                                              return mergedCmp;
                                                            }
                                                            else{
                                                              if (mergedCmp <= 0){
                                                                // The fired-edge sets are compared under comp; a
                                                                // positive result skips ahead to return firedCmp.
                                                                int firedCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<int>>(comp, this.firedEdgeSet, other.firedEdgeSet);
                                                                if (firedCmp < 0){
                                                                  return firedCmp;
                                                                }
                                                                else{
                                                                  if (firedCmp <= 0){
                                                                    PartTraceFrame thisTrace = this.partTraceData;
                                                                    PartTraceFrame otherTrace = other.partTraceData;
                                                                    // The trace receives the caller's comparer, unlike
                                                                    // in the other overload, which always passes
                                                                    // GenericComparer.
                                                                    return thisTrace.CompareTo((object)otherTrace, comp);
                                                                  }
                                                                  return firedCmp;
                                                                }
                                                              }
                                                              return mergedCmp;
                                                            }
                                                          }
                                                          return exitCmp;
                                                        }
                                                      }
                                                      return tailCmp;
                                                    }
                                                  }
                                                  return pulseCmp;
                                                }
                                              }
                                              return qCommittedCmp;
                                            }
                                          }
                                          return tokenFieldsCmp;
                                        }
                                      }
                                      return completedCmp;
                                    }
                                  }
                                  return execIdsCmp;
                                }
                              }
                              return elapsedCmp;
                            }
                          }
                          return tokensCmp;
                        }
                      }
                      return outputsCmp;
                    }
                  }
                  return phasesCmp;
                }
              }
              return timeCmp;
            }
          }
          return scanCmp;
        }
      }
      // A null other sorts before this snapshot, matching the generic overload.
      return 1;
    }
    else{
      if (other != null){
        return -1;
      }
      return 0;
    }
  }
  /// <summary>
  /// Folds the sixteen field hashes in reverse declaration order, from PartTrace down to Scan, so
  /// Scan and TimeMs are mixed in last. It uses the same fields as Equals, so snapshots that are
  /// equal under comp hash alike as long as the nested types hash consistently with their own
  /// equality.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp){
    ScanSnapshot self = this as ScanSnapshot;
    if (self != null){
      // The fold starts from zero, so the first step's shifts contribute nothing.
      int hash = 0;
      PartTraceFrame trace = this.partTraceData;
      // The trace is hashed through IStructuralEquatable so that comp reaches its contents.
      int traceHash = ((IStructuralEquatable)trace).GetHashCode(comp);
      // Each step computes constant + fieldHash + (hash << 6) + (hash >> 2). For example, from
      // hash 0 and traceHash 5, the first step gives -1640531527 + 5 = -1640531522. The >> on int
      // is an arithmetic shift, so a negative hash keeps its sign: -8 >> 2 is -2.
      hash = -1640531527 + (traceHash + ((hash << 6) + (hash >> 2)));
      // The set hash is computed with comp over its elements, so equal sets built in any order
      // hash alike.
      int firedHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<int>>(comp, this.firedEdgeSet);
      hash = -1640531527 + (firedHash + ((hash << 6) + (hash >> 2)));
      // The list contents in the map contribute in order, matching how equality treats the lists.
      int mergedHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(comp, this.mergedRootMap);
      hash = -1640531527 + (mergedHash + ((hash << 6) + (hash >> 2)));
      // An int field hashes as its own value, for example an exit count of 3 contributes 3.
      int exitHash = this.exitTotal;
      hash = -1640531527 + (exitHash + ((hash << 6) + (hash >> 2)));
      int tailHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.tailActiveMap);
      hash = -1640531527 + (tailHash + ((hash << 6) + (hash >> 2)));
      int pulseHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.pulseExpiredMap);
      hash = -1640531527 + (pulseHash + ((hash << 6) + (hash >> 2)));
      int qCommittedHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, double>>(comp, this.qCommittedMap);
      hash = -1640531527 + (qCommittedHash + ((hash << 6) + (hash >> 2)));
      int tokenFieldsHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, Melronor.Ir.ScalarValue>>(comp, this.tokenFieldMap);
      hash = -1640531527 + (tokenFieldsHash + ((hash << 6) + (hash >> 2)));
      int completedHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, this.completedWorkSet);
      hash = -1640531527 + (completedHash + ((hash << 6) + (hash >> 2)));
      int execIdsHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.execIdMap);
      hash = -1640531527 + (execIdsHash + ((hash << 6) + (hash >> 2)));
      int elapsedHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.elapsedByPhase);
      hash = -1640531527 + (elapsedHash + ((hash << 6) + (hash >> 2)));
      int tokensHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.tokenCounts);
      hash = -1640531527 + (tokensHash + ((hash << 6) + (hash >> 2)));
      int outputsHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.outputFlags);
      hash = -1640531527 + (outputsHash + ((hash << 6) + (hash >> 2)));
      // The Phases map hashes under comp over its key/value pairs.
      int phasesHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, this.phaseMap);
      hash = -1640531527 + (phasesHash + ((hash << 6) + (hash >> 2)));
      int timeHash = this.durationMs;
      hash = -1640531527 + (timeHash + ((hash << 6) + (hash >> 2)));
      // Scan is folded in last, so it has the least mixing of any field.
      int scanHash = this.scanNumber;
      hash = -1640531527 + (scanHash + ((hash << 6) + (hash >> 2)));
      return hash;
    }
    else{
      // A null receiver hashes to 0.
      return 0;
    }
  }
  /// <summary>
  /// Uses F#'s GenericEqualityComparer for the nested values, which gives the hash that Dictionary
  /// and HashSet see.
  /// </summary>
  public override sealed int GetHashCode(){
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }
  /// <summary>
  /// Field-by-field equality under comp in declaration order. The int fields are compared directly
  /// by value, and the method returns false at the first mismatch, so Scan and TimeMs are checked
  /// before any map is traversed.
  /// </summary>
  public bool Equals(ScanSnapshot obj, IEqualityComparer comp){
    ScanSnapshot self = this as ScanSnapshot;
    if (self != null){
      ScanSnapshot otherSnapshot = obj as ScanSnapshot;
      if (otherSnapshot != null){
        ScanSnapshot other = otherSnapshot;
        // The scan numbers are compared first because they are cheap and most likely to differ
        // between snapshots.
        int thisScan = this.scanNumber;
        int otherScan = other.scanNumber;
        if (thisScan == otherScan){
          int thisTime = this.durationMs;
          int otherTime = other.durationMs;
          if (thisTime == otherTime){
            // Each map and set is compared under comp, which equates entries through the comparer
            // rather than by reference.
            bool phasesEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, this.phaseMap, other.phaseMap);
            if (phasesEqual){
              bool outputsEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.outputFlags, other.outputFlags);
              if (outputsEqual){
                bool tokensEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.tokenCounts, other.tokenCounts);
                if (tokensEqual){
                  bool elapsedEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.elapsedByPhase, other.elapsedByPhase);
                  if (elapsedEqual){
                    bool execIdsEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.execIdMap, other.execIdMap);
                    if (execIdsEqual){
                      // The completed-work sets are equal when they hold the same names,
                      // regardless of how they were built.
                      bool completedEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, this.completedWorkSet, other.completedWorkSet);
                      if (completedEqual){
                        bool tokenFieldsEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, Melronor.Ir.ScalarValue>>(comp, this.tokenFieldMap, other.tokenFieldMap);
                        if (tokenFieldsEqual){
                          // Whether doubles such as NaN count as equal here depends on the comp
                          // passed in.
                          bool qCommittedEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, double>>(comp, this.qCommittedMap, other.qCommittedMap);
                          if (qCommittedEqual){
                            bool pulseEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.pulseExpiredMap, other.pulseExpiredMap);
                            if (pulseEqual){
                              bool tailEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, bool>>(comp, this.tailActiveMap, other.tailActiveMap);
                              if (tailEqual){
                                int thisExit = this.exitTotal;
                                int otherExit = other.exitTotal;
                                // ExitCount is compared by value before the remaining collections
                                // and the trace.
                                if (thisExit == otherExit){
                                  bool mergedEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<int, FSharpList<int>>>(comp, this.mergedRootMap, other.mergedRootMap);
                                  if (mergedEqual){
                                    bool firedEqual = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<int>>(comp, this.firedEdgeSet, other.firedEdgeSet);
                                    if (firedEqual){
                                      PartTraceFrame thisTrace = this.partTraceData;
                                      PartTraceFrame otherTrace = other.partTraceData;
                                      // The trace is compared through IStructuralEquatable with
                                      // comp. It is reached only when all other fifteen fields
                                      // match.
                                      return ((IStructuralEquatable)thisTrace).Equals(otherTrace, comp);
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
    else{
      // Receiver null: equal only when the argument is also null.
      ScanSnapshot otherSnapshot = obj as ScanSnapshot;
      return !(otherSnapshot != null);
    }
  }
  /// <summary>
  /// Non-snapshot arguments become null and so compare unequal to a non-null receiver.
  /// </summary>
  public bool Equals(object obj, IEqualityComparer comp){
    ScanSnapshot self = this as ScanSnapshot;
    if (self != null){
      ScanSnapshot otherSnapshot;
      ScanSnapshot other = ((otherSnapshot = obj as ScanSnapshot) != null) ? otherSnapshot : null;
      return self.Equals(other, comp);
    }
    else{
      return false;
    }
  }
  /// <summary>
  /// Same field walk as the comparer overload, but nested values use F# ER equality, under which a
  /// NaN in QCommitted equals itself. This keeps Equals reflexive for snapshots used as dictionary
  /// keys.
  /// </summary>
  public bool Equals(ScanSnapshot obj){
    ScanSnapshot self = this as ScanSnapshot;
    if (self != null){
      ScanSnapshot otherSnapshot = obj as ScanSnapshot;
      if (otherSnapshot != null){
        ScanSnapshot other = otherSnapshot;
        int thisScan = this.scanNumber;
        int otherScan = other.scanNumber;
        if (thisScan == otherScan){
          int thisTime = this.durationMs;
          int otherTime = other.durationMs;
          if (thisTime == otherTime){
            // ER equality compares maps by their key/value pairs with no external comparer.
            bool phasesEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(this.phaseMap, other.phaseMap);
            if (phasesEqual){
              bool outputsEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, bool>>(this.outputFlags, other.outputFlags);
              if (outputsEqual){
                bool tokensEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(this.tokenCounts, other.tokenCounts);
                if (tokensEqual){
                  bool elapsedEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(this.elapsedByPhase, other.elapsedByPhase);
                  if (elapsedEqual){
                    bool execIdsEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(this.execIdMap, other.execIdMap);
                    if (execIdsEqual){
                      bool completedEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(this.completedWorkSet, other.completedWorkSet);
                      if (completedEqual){
                        bool tokenFieldsEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, Melronor.Ir.ScalarValue>>(this.tokenFieldMap, other.tokenFieldMap);
                        if (tokenFieldsEqual){
                          // Under ER semantics, a NaN value in one map matches a NaN value at the
                          // same key in the other.
                          bool qCommittedEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, double>>(this.qCommittedMap, other.qCommittedMap);
                          if (qCommittedEqual){
                            bool pulseEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, bool>>(this.pulseExpiredMap, other.pulseExpiredMap);
                            if (pulseEqual){
                              bool tailEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, bool>>(this.tailActiveMap, other.tailActiveMap);
                              if (tailEqual){
                                int thisExit = this.exitTotal;
                                int otherExit = other.exitTotal;
                                // ExitCount is compared by value; a difference returns false
                                // without touching the lists, sets or trace.
                                if (thisExit == otherExit){
                                  bool mergedEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<int, FSharpList<int>>>(this.mergedRootMap, other.mergedRootMap);
                                  if (mergedEqual){
                                    bool firedEqual = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<int>>(this.firedEdgeSet, other.firedEdgeSet);
                                    if (firedEqual){
                                      PartTraceFrame thisTrace = this.partTraceData;
                                      // Delegates to PartTraceFrame's own Equals, and only after
                                      // all fifteen other fields match.
                                      return thisTrace.Equals(other.partTraceData);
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
    else{
      // Receiver null: true only when the argument is null as well.
      ScanSnapshot otherSnapshot = obj as ScanSnapshot;
      return !(otherSnapshot != null);
    }
  }
  public override sealed bool Equals(object obj){
    ScanSnapshot otherSnapshot;
    // Any non-snapshot, including null, becomes null, so a non-null receiver returns false from
    // Equals(ScanSnapshot).
    ScanSnapshot other = ((otherSnapshot = obj as ScanSnapshot) != null) ? otherSnapshot : null;
    return this.Equals(other);
  }
}
}
