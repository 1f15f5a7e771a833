/*
 * Builds an immutable source map that links runtime IR works, calls and output channels back to
 * lines and rung ids of the authored source text, and turns a detected divergence into a JSON
 * record that carries that location. `build` runs the authoring analyzer on the source and matches
 * each IR work to an authoring work. It records start lines and line ranges, chooses a rung id per
 * work and per call, and keeps only the output channel bindings, all inside one
 * `XilsSourceMapData`. The resolve functions only read that record. `resolveWork`,
 * `resolveWorkId`, `resolveCall` and `resolveOutputChannel` each return a
 * `DivergenceSourceLocation`, and when a part is missing they add a reason code to it.
 * `buildFirstDivergenceFromLocation` then flattens the location into the receipt JSON and derives
 * a MAPPED, PARTIAL or UNMAPPABLE status from which parts are present. The small `FSharpFunc`
 * subclasses at the end are the predicates and selectors passed to the list, array and map
 * functions.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime {

  [CompilationMapping(SourceConstructFlags.Module)]
  internal static partial class XilsDivergenceSourceMap {

    /// <summary>
    /// Location record for one divergence, with four optional parts: element uid, instruction
    /// (rung) id, 1-based source line, and a reason code for why the mapping is absent or
    /// incomplete. Equality, hashing and ordering are structural over all four parts.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class DivergenceSourceLocation : IEquatable<DivergenceSourceLocation>, IStructuralEquatable, IComparable<DivergenceSourceLocation>, IComparable, IStructuralComparable {
      /// <summary>
      /// Backing fields for the four parts. A null `FSharpOption` means None, which is why the code
      /// in this file tests options with `!= null` rather than reading `.Value`.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> ElementUid;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> InstructionId;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<int> SourceLine;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> UnmappableReason;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal FSharpOption<string> ElementUidOpt { [DebuggerNonUserCode] get { return ElementUid; } }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal FSharpOption<string> InstructionIdOpt { [DebuggerNonUserCode] get { return InstructionId; } }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal FSharpOption<int> SourceLineOpt { [DebuggerNonUserCode] get { return SourceLine; } }
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      internal FSharpOption<string> UnmappableReasonOpt { [DebuggerNonUserCode] get { return UnmappableReason; } }
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DivergenceSourceLocation))]
      internal DivergenceSourceLocation(FSharpOption<string> elementUidOpt, FSharpOption<string> instructionIdOpt, FSharpOption<int> sourceLineOpt, FSharpOption<string> unmappableReasonOpt) {
        ElementUid = elementUidOpt;
        InstructionId = instructionIdOpt;
        SourceLine = sourceLineOpt;
        UnmappableReason = unmappableReasonOpt;
      }
      public override string ToString() {
        // Uses F# `%+A` structured formatting, which prints every part with its field name; the
        // output is meant for reading, not for parsing.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DivergenceSourceLocation, string>>(new PrintfFormat<FSharpFunc<DivergenceSourceLocation, string>, Unit, string, string, DivergenceSourceLocation>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Lexicographic order over `ElementUid`, `InstructionId`, `SourceLine` and then
      /// `UnmappableReason`, where the first nonzero result decides. Under F# generic comparison a
      /// None part sorts before any Some part, so a location with no uid sorts ahead of every
      /// location that has one.
      /// </summary>
      public int CompareTo(DivergenceSourceLocation obj) {
        if (this == null) {
          if ((object)obj == null) {
              return 0;
            } else {
            return -1;
            }
          } else {
          // A null argument sorts before this instance, so the method returns 1.
          if ((object)obj == null) {
              return 1;
            } else {
            // This overload always uses `LanguagePrimitives.GenericComparer`; only the `IComparer`
            // overload below passes a caller-supplied comparer down to the parts.
            int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, ElementUid, obj.ElementUid);
            if (c < 0) {
                return c;
              } else if (c > 0) {
                return c;
              } else {
              int a = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, InstructionId, obj.InstructionId);
              if (a < 0) {
                  return a;
                } else if (a > 0) {
                  return a;
                } else {
                int b = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, SourceLine, obj.SourceLine);
                if (b < 0) {
                    return b;
                  } else if (b > 0) {
                    return b;
                  } else {
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, UnmappableReason, obj.UnmappableReason);
                  }
                }
              }
            }
          }
        }
      public int CompareTo(object obj) {
        // The cast throws `InvalidCastException` when `obj` is not a `DivergenceSourceLocation`; a
        // null `obj` passes the cast and sorts first.
        return this.CompareTo((DivergenceSourceLocation)obj);
      }
      /// <summary>
      /// Same part-by-part order as the typed `CompareTo`, but each part is compared with the given
      /// comparer, so structural sorts inside collections stay consistent with the comparer they
      /// were given.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        DivergenceSourceLocation divergenceSourceLocation = (DivergenceSourceLocation)obj;
        if (this == null) {
          if ((object)(DivergenceSourceLocation)obj == null) {
              return 0;
            } else {
            return -1;
            }
          } else if ((object)(DivergenceSourceLocation)obj == null) {
            return 1;
          } else {
          int a = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, ElementUid, divergenceSourceLocation.ElementUid);
          if (a < 0) {
              return a;
            } else if (a > 0) {
              return a;
            } else {
            int b = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, InstructionId, divergenceSourceLocation.InstructionId);
            if (b < 0) {
                return b;
              } else if (b > 0) {
                return b;
              } else {
              int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, SourceLine, divergenceSourceLocation.SourceLine);
              if (c < 0) {
                  return c;
                } else if (c > 0) {
                  return c;
                } else {
                  return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, UnmappableReason, divergenceSourceLocation.UnmappableReason);
                }
              }
            }
          }
        }
      public int GetHashCode(IEqualityComparer comp) {
        if (this == null) {
          return 0;
          } else {
          int a = 0;
          // The hash folds the parts in reverse record order, starting at zero. Each step adds the
          // constant, the part's hash and `(a << 6) + (a >> 2)` of the running value, and the sum
          // wraps on overflow. For example, the first step gives a = constant +
          // hash(`UnmappableReason`), because the shifted terms of 0 are 0.
          a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, UnmappableReason) + ((a << 6) + (a >> 2))));
          a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, SourceLine) + ((a << 6) + (a >> 2))));
          a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, InstructionId) + ((a << 6) + (a >> 2))));
          a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, ElementUid) + ((a << 6) + (a >> 2))));
          return a;
        }
      }
      public sealed override int GetHashCode() {
        // Uses the F# generic equality comparer, so two locations that the parameterless `Equals`
        // calls equal also get equal hashes for these string and int parts.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Compares the parts in record order with the given comparer and returns false at the first
      /// unequal part; later parts are not examined.
      /// </summary>
      internal bool Equals(DivergenceSourceLocation obj, IEqualityComparer comp) {
        if (this == null) {
          return (object)obj == null;
          } else if ((object)obj == null) {
          return false;
          } else if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, ElementUid, obj.ElementUid)) {
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, InstructionId, obj.InstructionId)) {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, SourceLine, obj.SourceLine)) {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, UnmappableReason, obj.UnmappableReason);
            } else {
              return false;
            }
            } else {
            return false;
          }
          } else {
          return false;
        }
      }
      public bool Equals(object obj, IEqualityComparer comp) {
        // Any object that is not a `DivergenceSourceLocation`, null included, is unequal.
        if (obj is DivergenceSourceLocation x) {
          return this.Equals(x, comp);
        }
        return false;
      }
      /// <summary>
      /// Equivalence-relation equality of each part in record order; for string and int options
      /// this matches the comparer-based overload.
      /// </summary>
      public bool Equals(DivergenceSourceLocation obj) {
        if (this == null) {
          return (object)obj == null;
          } else if ((object)obj == null) {
          return false;
          } else if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(ElementUid, obj.ElementUid)) {
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(InstructionId, obj.InstructionId)) {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(SourceLine, obj.SourceLine)) {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(UnmappableReason, obj.UnmappableReason);
            } else {
              return false;
            }
            } else {
            return false;
          }
          } else {
          return false;
        }
      }
      public sealed override bool Equals(object obj) {
        if (obj is DivergenceSourceLocation x) {
          return this.Equals(x);
        }
        return false;
      }
    }

    /// <summary>
    /// Lookup tables produced once by `build` and read by every resolve function. The map keys are
    /// IR work ids, except for the call maps, which are keyed by IR call id. All collections are
    /// immutable F# maps and lists, apart from the source line array.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class XilsSourceMapData : IEquatable<XilsSourceMapData>, IStructuralEquatable, IComparable<XilsSourceMapData>, IComparable, IStructuralComparable {
      /// <summary>
      /// IR work id to the work's `Uid` exactly as the IR holds it. Every IR work gets an entry,
      /// including works whose uid is blank.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpMap<string, string> WorkUidMap;
      /// <summary>
      /// IR work id to the authored start line. Only works that matched an authoring work with a
      /// start line above 0 get an entry.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpMap<string, int> WorkLineMap;
      /// <summary>
      /// IR work id to an authored (start, end) line pair, where end is raised to at least start;
      /// it has the same keys as `WorkLineMap`.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpMap<string, Tuple<int, int>> WorkRangeMap;
      /// <summary>
      /// IR work id to the rung id that `pickPreferredRung` chose among the rungs that work owns.
      /// Works that own no such rung have no entry.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpMap<string, string> WorkRungMap;
      /// <summary>
      /// IR call id to the start line of the authoring call that matched it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpMap<string, int> CallLineMap;
      /// <summary>
      /// IR call id to a rung id. This is either a rung that carries the call's tag or, failing
      /// that, the caller work's rung.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpMap<string, string> CallRungMap;
      /// <summary>
      /// Only the output-direction channels of the IO plan; `resolveOutputChannel` searches this
      /// list in order.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<Melronor.Ir.IoChannelBindingV2> ChannelBindingList;
      /// <summary>
      /// The rung list passed to `build`, kept unchanged so that channel resolution can filter it
      /// again later.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> RungList;
      /// <summary>
      /// The source text split on '\n'. Element i-1 holds the 1-based line i, and the array always
      /// has at least one element.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string[] SourceLineArray;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal FSharpMap<string, string> WorkUidById { [DebuggerNonUserCode] get { return WorkUidMap; } }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal FSharpMap<string, int> WorkLineById { [DebuggerNonUserCode] get { return WorkLineMap; } }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal FSharpMap<string, Tuple<int, int>> WorkRangeById { [DebuggerNonUserCode] get { return WorkRangeMap; } }
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      internal FSharpMap<string, string> WorkRungById { [DebuggerNonUserCode] get { return WorkRungMap; } }
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      internal FSharpMap<string, int> CallLineById { [DebuggerNonUserCode] get { return CallLineMap; } }
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      internal FSharpMap<string, string> CallRungById { [DebuggerNonUserCode] get { return CallRungMap; } }
      [CompilationMapping(SourceConstructFlags.Field, 6)]
      internal FSharpList<Melronor.Ir.IoChannelBindingV2> ChannelBindings { [DebuggerNonUserCode] get { return ChannelBindingList; } }
      [CompilationMapping(SourceConstructFlags.Field, 7)]
      internal FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> Rungs { [DebuggerNonUserCode] get { return RungList; } }
      [CompilationMapping(SourceConstructFlags.Field, 8)]
      internal string[] SourceLines { [DebuggerNonUserCode] get { return SourceLineArray; } }
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XilsSourceMapData))]
      internal XilsSourceMapData(FSharpMap<string, string> workUidById, FSharpMap<string, int> workLineById, FSharpMap<string, Tuple<int, int>> workRangeById, FSharpMap<string, string> workRungById, FSharpMap<string, int> callLineById, FSharpMap<string, string> callRungById, FSharpList<Melronor.Ir.IoChannelBindingV2> channelBindings, FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string[] sourceLines) {
        WorkUidMap = workUidById;
        WorkLineMap = workLineById;
        WorkRangeMap = workRangeById;
        WorkRungMap = workRungById;
        CallLineMap = callLineById;
        CallRungMap = callRungById;
        ChannelBindingList = channelBindings;
        RungList = rungs;
        SourceLineArray = sourceLines;
      }
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XilsSourceMapData, string>>(new PrintfFormat<FSharpFunc<XilsSourceMapData, string>, Unit, string, string, XilsSourceMapData>("%+A")).Invoke(this);
      }
      /// <summary>
      /// A null argument gets no special case here and is handed on to `CompareData`.
      /// </summary>
      public int CompareTo(XilsSourceMapData obj) {
        if (this == null) {
          if ((object)obj == null) {
              return 0;
            } else {
            return -1;
            }
          } else {
          // The part-by-part work is shared with the `IComparer` overload through `CompareData`,
          // with the generic comparer passed in.
          return XilsDivergenceSourceMap.CompareData(LanguagePrimitives.GenericComparer, this, obj);
        }
      }
      public int CompareTo(object obj) {
        return this.CompareTo((XilsSourceMapData)obj);
      }
      public int CompareTo(object obj, IComparer comp) {
        XilsSourceMapData xilsSourceMapData = (XilsSourceMapData)obj;
        if (this == null) {
          if ((object)(XilsSourceMapData)obj == null) {
              return 0;
            } else {
            return -1;
            }
          } else {
          return XilsDivergenceSourceMap.CompareData(comp, this, xilsSourceMapData);
        }
      }
      public int GetHashCode(IEqualityComparer comp) {
        if (this == null) {
          return 0;
          } else {
          // The unit argument is passed as null; `HashData` does not read it.
          return XilsDivergenceSourceMap.HashData(comp, this, null);
        }
      }
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Checks `WorkUidMap` before calling `EqualsData`, which starts again from `WorkUidMap`, so
      /// that first map is compared twice when it matches.
      /// </summary>
      internal bool Equals(XilsSourceMapData obj, IEqualityComparer comp) {
        if (this == null) {
          return (object)obj == null;
          } else if ((object)obj == null) {
          return false;
          } else if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, WorkUidMap, obj.WorkUidMap)) {
          return XilsDivergenceSourceMap.EqualsData(comp, this, obj);
          } else {
          return false;
        }
      }
      public bool Equals(object obj, IEqualityComparer comp) {
        if (obj is XilsSourceMapData x) {
          return this.Equals(x, comp);
        }
        return false;
      }
      public bool Equals(XilsSourceMapData obj) {
        if (this == null) {
          return (object)obj == null;
          } else {
          // Uses the equivalence-relation comparer for all nine parts, so the whole source line
          // array and rung list are compared element by element.
          return (object)obj != null && XilsDivergenceSourceMap.EqualsData(LanguagePrimitives.GenericEqualityERComparer, this, obj);
        }
      }
      public sealed override bool Equals(object obj) {
        if (obj is XilsSourceMapData x) {
          return this.Equals(x);
        }
        return false;
      }
    }

    /// <summary>
    /// Same fold pattern as the location hash, over all nine fields in reverse order. It includes
    /// the whole source line array and rung list, so it costs time in proportion to their size.
    /// </summary>
    /// <summary>
    /// Field-by-field order in record order; the first difference decides.
    /// </summary>
    internal static int CompareData(IComparer comp, XilsSourceMapData @this, XilsSourceMapData obj) {
      // Comparing maps and lists structurally walks their contents. A difference in a late part,
      // such as the source lines, is found only after every earlier map and list has been compared
      // in full.
      int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.WorkUidMap, obj.WorkUidMap);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.WorkLineMap, obj.WorkLineMap);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, Tuple<int, int>>>(comp, @this.WorkRangeMap, obj.WorkRangeMap);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.WorkRungMap, obj.WorkRungMap);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.CallLineMap, obj.CallLineMap);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.CallRungMap, obj.CallRungMap);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpList<Melronor.Ir.IoChannelBindingV2>>(comp, @this.ChannelBindingList, obj.ChannelBindingList);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec>>(comp, @this.RungList, obj.RungList);
      if (c != 0) return c;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, @this.SourceLineArray, obj.SourceLineArray);
    }

    /// <summary>
    /// Conjunction in record order. It stops at the first unequal part, and under F# generic
    /// equality the string array counts as equal when its elements are equal.
    /// </summary>
    internal static bool EqualsData(IEqualityComparer comp, XilsSourceMapData @this, XilsSourceMapData obj) {
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.WorkUidMap, obj.WorkUidMap)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.WorkLineMap, obj.WorkLineMap)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, Tuple<int, int>>>(comp, @this.WorkRangeMap, obj.WorkRangeMap)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.WorkRungMap, obj.WorkRungMap)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.CallLineMap, obj.CallLineMap)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.CallRungMap, obj.CallRungMap)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<Melronor.Ir.IoChannelBindingV2>>(comp, @this.ChannelBindingList, obj.ChannelBindingList)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec>>(comp, @this.RungList, obj.RungList)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, @this.SourceLineArray, obj.SourceLineArray);
    }

    /// <summary>
    /// Follows the same fold as the location hash, and `unitVar` is never read. Each call walks
    /// every map, both lists and the full source line array.
    /// </summary>
    internal static int HashData(IEqualityComparer comp, XilsSourceMapData @this, Unit unitVar) {
      int a = 0;
      a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, @this.SourceLineArray) + ((a << 6) + (a >> 2))));
      // Both lists are hashed through their own `GetHashCode(comp)`, so the comparer is still
      // applied to each element.
      a = (-1640531527 + (@this.RungList.GetHashCode(comp) + ((a << 6) + (a >> 2))));
      a = (-1640531527 + (@this.ChannelBindingList.GetHashCode(comp) + ((a << 6) + (a >> 2))));
      a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.CallRungMap) + ((a << 6) + (a >> 2))));
      a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.CallLineMap) + ((a << 6) + (a >> 2))));
      a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.WorkRungMap) + ((a << 6) + (a >> 2))));
      a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, Tuple<int, int>>>(comp, @this.WorkRangeMap) + ((a << 6) + (a >> 2))));
      a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.WorkLineMap) + ((a << 6) + (a >> 2))));
      a = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.WorkUidMap) + ((a << 6) + (a >> 2))));
      return a;
    }

    /// <summary>
    /// Maps a rung stage name to a priority with exact, case-sensitive matching. For example, "B3"
    /// gives 0, "B4" gives 1 and "B0" gives 6, while "b3", null and any unknown stage all give 7
    /// and so rank last.
    /// </summary>
    internal static int stageRank(string stage) {
      if (string.Equals(stage, "B3")) {
          return 0;
        } else if (string.Equals(stage, "B4")) {
        return 1;
        } else if (string.Equals(stage, "B2")) {
        return 2;
        } else if (string.Equals(stage, "B5")) {
        return 3;
        } else if (string.Equals(stage, "B1")) {
        return 4;
        } else if (string.Equals(stage, "B6")) {
        return 5;
        } else if (string.Equals(stage, "B0")) {
        return 6;
      } else {
        return 7;
      }
    }

    /// <summary>
    /// Finds the authoring work for one IR work in three steps: an exact id lookup, then a match on
    /// system, flow and source name, then a name-only match. The last step is accepted only when
    /// exactly one authoring work has that name.
    /// </summary>
    internal static FSharpOption<Melronor.Core.AuthoringWork> FindAuthoringWork(Melronor.Core.AuthoringWork[] authWorks, FSharpMap<string, Melronor.Core.AuthoringWork> authWorkById, Melronor.Ir.IrWork w) {
      // First step: the authoring id equals the IR work id.
      FSharpOption<Melronor.Core.AuthoringWork> fSharpOption = MapModule.TryFind<string, Melronor.Core.AuthoringWork>(w.Id, authWorkById);
      if (fSharpOption != null) {
        FSharpOption<Melronor.Core.AuthoringWork> fSharpOption2 = fSharpOption;
        return FSharpOption<Melronor.Core.AuthoringWork>.Some(fSharpOption2.Value);
      }
      // Second step: `TryFind` returns the first matching authoring work in array order, so among
      // duplicates the earlier one wins.
      FSharpOption<Melronor.Core.AuthoringWork> fSharpOption3 = ArrayModule.TryFind<Melronor.Core.AuthoringWork>(new WorkSourceMatcher(w), authWorks);
      if (fSharpOption3 != null) {
        return fSharpOption3;
      }
      Melronor.Core.AuthoringWork[] array = ArrayModule.Filter<Melronor.Core.AuthoringWork>(new WorkNameMatcher(w), authWorks);
      // Third step: when two or more authoring works share the name, no match is claimed. For
      // example, two works named the same give a filtered array of length 2 and the result None.
      if (array.Length == 1) {
        return FSharpOption<Melronor.Core.AuthoringWork>.Some(array[0]);
      }
      return null;
    }

    [CompilationArgumentCounts(new int[] {1, 1, 1, 1})]
    internal static XilsSourceMapData build(string ds2Source, Melronor.Ir.ControlProjectIr ir, FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, Melronor.Ir.IoBindingPlanV2 ioPlan) {
      string text;
      // A null source is treated as empty text.
      if (ds2Source == null) {
          text = "";
          } else {
          // Converting CRLF to LF makes line numbers count only '\n' characters. A lone '\r' stays
          // inside its line.
          text = ds2Source.Replace("\r\n", "\n");
      }
      string text2 = text;
      // Splitting an empty string yields one empty element, so `SourceLines` never has length 0
      // and always has one element more than the number of '\n' characters.
      string[] array = text2.Split('\n');
      FSharpOption<Melronor.Core.AuthoringResult> fSharpOption;
      // Whitespace-only text skips analysis entirely and leaves the authoring result as None.
      if (string.IsNullOrWhiteSpace(text2)) {
          fSharpOption = null;
          } else {
          FSharpOption<Melronor.Core.AuthoringResult> fSharpOption2;
          // Any exception from the analyzer turns into None. The build then goes on with an empty
          // authoring work array, so no work or call gets a source line.
          try {
              fSharpOption2 = FSharpOption<Melronor.Core.AuthoringResult>.Some(Melronor.Core.AuthoringEngine.analyze(text2));
            } catch (Exception em) {
              // A non-Exception throw is unwrapped here, but the exception itself is discarded.
              object obj = em is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)em).WrappedException : em;
              _ = (Exception)obj;
              fSharpOption2 = null;
          }
          fSharpOption = fSharpOption2;
      }
      FSharpOption<Melronor.Core.AuthoringResult> fSharpOption3 = fSharpOption;
      FSharpOption<Melronor.Core.AuthoringWork[]> fSharpOption4;
      if (fSharpOption3 == null) {
          fSharpOption4 = null;
          } else {
          FSharpOption<Melronor.Core.AuthoringResult> fSharpOption5 = fSharpOption3;
          Melronor.Core.AuthoringResult value = fSharpOption5.Value;
          fSharpOption4 = FSharpOption<Melronor.Core.AuthoringWork[]>.Some(value.works);
      }
      FSharpOption<Melronor.Core.AuthoringWork[]> fSharpOption6 = fSharpOption4;
      Melronor.Core.AuthoringWork[] array2;
      FSharpOption<Melronor.Core.AuthoringWork[]> fSharpOption7 = fSharpOption6;
      if (fSharpOption7 == null) {
        array2 = Array.Empty<Melronor.Core.AuthoringWork>();
      } else {
        array2 = fSharpOption7.Value;
      }
      Melronor.Core.AuthoringWork[] arr = array2;
      // This throws only when the analysis result holds a null `works` array. The empty-array path
      // above never reaches it.
      if (arr == null) {
        throw new ArgumentNullException("array");
      }
      // Builds (authoring id, authoring work) pairs for the id lookup in `FindAuthoringWork`.
      // `Map.ofArray` keeps the last work for a repeated id.
      Tuple<string, Melronor.Core.AuthoringWork>[] array3 = new Tuple<string, Melronor.Core.AuthoringWork>[arr.Length];
      for (int i = 0; i < array3.Length; i++) {
        array3[i] = new Tuple<string, Melronor.Core.AuthoringWork>(arr[i].id, arr[i]);
      }
      FSharpMap<string, Melronor.Core.AuthoringWork> authWorkById = MapModule.OfArray<string, Melronor.Core.AuthoringWork>(array3);
      // Every IR work is paired with its own `Uid`; when two IR works share an Id, the later one's
      // uid wins.
      FSharpMap<string, string> workUidById = MapModule.OfList<string, string>(ListModule.Map<Melronor.Ir.IrWork, Tuple<string, string>>(WorkUidPairing.Instance, ir.Works));
      // These three maps start empty and grow through `Add`, which returns a new map and replaces
      // any value already stored under the same key.
      FSharpMap<string, int> workLineById = MapModule.Empty<string, int>();
      FSharpMap<string, Tuple<int, int>> workRangeById = MapModule.Empty<string, Tuple<int, int>>();
      FSharpMap<string, int> callLineById = MapModule.Empty<string, int>();
      FSharpList<Melronor.Ir.IrWork> fSharpList = ir.Works;
      FSharpList<Melronor.Ir.IrWork> tailOrNull = fSharpList.TailOrNull;
      // Walks `ir.Works` as a cons list. `TailOrNull` is null only on the empty list, so each pass
      // handles `HeadOrDefault` and then steps to the tail.
      while (tailOrNull != null) {
        Melronor.Ir.IrWork headOrDefault = fSharpList.HeadOrDefault;
        FSharpOption<Melronor.Core.AuthoringWork> fSharpOption8 = FindAuthoringWork(arr, authWorkById, headOrDefault);
        if (fSharpOption8 != null) {
          FSharpOption<Melronor.Core.AuthoringWork> fSharpOption9 = fSharpOption8;
          Melronor.Core.AuthoringWork value = fSharpOption9.Value;
          // An authoring work without a positive start line contributes nothing at all. This
          // includes its calls, which are matched only inside this branch.
          if (value.sourceRange.startLine > 0) {
            Melronor.Core.AuthoringWork value2 = fSharpOption9.Value;
            string id = headOrDefault.Id;
            int startLine = value2.sourceRange.startLine;
            workLineById = workLineById.Add(id, startLine);
            int startLine2 = value2.sourceRange.startLine;
            int endLine = value2.sourceRange.endLine;
            int item;
            // The end line is raised to at least the start line. For example, start 12 with end 0
            // stores (12, 12), and start 12 with end 20 stores (12, 20).
            if (startLine2 < endLine) {
                item = endLine;
                } else {
                item = startLine2;
            }
            startLine = item;
            id = headOrDefault.Id;
            startLine2 = value2.sourceRange.startLine;
            Tuple<int, int> value3 = new Tuple<int, int>(startLine2, startLine);
            workRangeById = workRangeById.Add(id, value3);
            FSharpList<Melronor.Ir.IrCallSpec> fSharpList2 = headOrDefault.CallBindings;
            // For each call binding of the IR work, the code looks for the authoring call first by
            // order, then by target. Both matchers require a positive start line.
            for (FSharpList<Melronor.Ir.IrCallSpec> tailOrNull2 = fSharpList2.TailOrNull; tailOrNull2 != null; tailOrNull2 = fSharpList2.TailOrNull) {
              Melronor.Ir.IrCallSpec headOrDefault2 = fSharpList2.HeadOrDefault;
              FSharpOption<Melronor.Core.AuthoringCall> fSharpOption10 = ArrayModule.TryFind<Melronor.Core.AuthoringCall>(new CallOrderMatcher(headOrDefault2), value2.calls);
              FSharpOption<Melronor.Core.AuthoringCall> fSharpOption11 = fSharpOption10 != null ? fSharpOption10 : ArrayModule.TryFind<Melronor.Core.AuthoringCall>(new CallTargetMatcher(headOrDefault2), value2.calls);
              FSharpOption<Melronor.Core.AuthoringCall> fSharpOption12 = fSharpOption11;
              if (fSharpOption12 != null) {
                FSharpOption<Melronor.Core.AuthoringCall> fSharpOption13 = fSharpOption12;
                Melronor.Core.AuthoringCall value4 = fSharpOption13.Value;
                string callId = headOrDefault2.CallId;
                int startLine3 = value4.sourceRange.startLine;
                // A call with no authoring match gets no entry here, and `resolveCall` later falls
                // back to the caller work's line.
                callLineById = callLineById.Add(callId, startLine3);
              }
              fSharpList2 = tailOrNull2;
            }
          }
        }
        fSharpList = tailOrNull;
        tailOrNull = fSharpList.TailOrNull;
      }
      // Keeps only the works for which `pickPreferredRung` returns a rung among the rungs they
      // own.
      FSharpMap<string, string> workRungById = MapModule.OfList<string, string>(ListModule.Choose<Melronor.Ir.IrWork, Tuple<string, string>>(new WorkRungSelector(rungs), ir.Works));
      // This must run after `workRungById` is built, because `CallRungSelector` falls back to the
      // caller work's rung when no rung carries the call's tag.
      FSharpMap<string, string> callRungById = MapModule.OfList<string, string>(ListModule.Collect<Melronor.Ir.IrWork, Tuple<string, string>>(new WorkCallRungCollector(rungs, workRungById), ir.Works));
      // Non-output channels are dropped here, so `resolveOutputChannel` can only ever match an
      // output binding.
      FSharpList<Melronor.Ir.IoChannelBindingV2> channelBindings = ListModule.Filter<Melronor.Ir.IoChannelBindingV2>(OutputChannelFilter.Instance, ioPlan.Channels);
      // Stores the split lines of the normalized text, not the raw `ds2Source`, so line indexes
      // agree with the line numbers recorded above.
      return new XilsSourceMapData(workUidById, workLineById, workRangeById, workRungById, callLineById, callRungById, channelBindings, rungs, array);
    }

    /// <summary>
    /// resolveWork for a work known only by its id: uid, rung and line all come from the maps.
    /// </summary>
    internal static DivergenceSourceLocation resolveWorkId(XilsSourceMapData sm, string workId) {
      // Each lookup is independent, so a partial location still carries whichever parts were
      // found.
      FSharpOption<string> uid = MapModule.TryFind<string, string>(workId, sm.WorkUidMap);
      FSharpOption<string> rung = MapModule.TryFind<string, string>(workId, sm.WorkRungMap);
      FSharpOption<int> line = MapModule.TryFind<string, int>(workId, sm.WorkLineMap);
      // The reason is set when any of the three parts is missing. For example, a work "W1" with a
      // uid and a rung but no line yields the uid, the rung, None for the line, and
      // "WORK_SOURCE_MAP_INCOMPLETE:W1". A uid found here may still be blank, because `WorkUidMap`
      // stores raw uids.
      FSharpOption<string> reason = uid != null && rung != null && line != null ? null : FSharpOption<string>.Some("WORK_SOURCE_MAP_INCOMPLETE:" + workId);
      return new DivergenceSourceLocation(uid, rung, line, reason);
    }

    [CompilationArgumentCounts(new int[] {1, 1})]
    internal static DivergenceSourceLocation resolveWork(XilsSourceMapData sm, Melronor.Ir.IrWork work) {
      FSharpOption<string> item;
      // A nonblank uid on the IR work itself wins; otherwise the map entry, which may also be
      // blank, is used.
      if (string.IsNullOrWhiteSpace(work.Uid)) {
          item = MapModule.TryFind<string, string>(work.Id, sm.WorkUidMap);
          } else {
          item = FSharpOption<string>.Some(work.Uid);
      }
      FSharpOption<string> fSharpOption = item;
      FSharpOption<string> fSharpOption2 = MapModule.TryFind<string, string>(work.Id, sm.WorkRungMap);
      FSharpOption<int> fSharpOption3 = MapModule.TryFind<string, int>(work.Id, sm.WorkLineMap);
      FSharpOption<string> elementUidOpt = fSharpOption;
      FSharpOption<string> instructionIdOpt = fSharpOption2;
      FSharpOption<int> sourceLineOpt = fSharpOption3;
      FSharpOption<string> unmappableReasonOpt;
      // The location counts as complete only when uid, rung and line are all present; otherwise
      // the reason names the work id.
      if (fSharpOption != null && fSharpOption2 != null && fSharpOption3 != null) {
          unmappableReasonOpt = null;
          } else {
          unmappableReasonOpt = FSharpOption<string>.Some(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("WORK_SOURCE_MAP_INCOMPLETE:%s")).Invoke(work.Id));
      }
      return new DivergenceSourceLocation(elementUidOpt, instructionIdOpt, sourceLineOpt, unmappableReasonOpt);
    }

    [CompilationArgumentCounts(new int[] {1, 1, 1})]
    internal static DivergenceSourceLocation resolveCall(XilsSourceMapData sm, string callerWorkId, string callId) {
      // The element uid comes from the caller work, since calls have no uid of their own in the
      // map.
      FSharpOption<string> fSharpOption = MapModule.TryFind<string, string>(callerWorkId, sm.WorkUidMap);
      FSharpOption<string> fSharpOption2 = MapModule.TryFind<string, string>(callId, sm.CallRungMap);
      // Rung lookup prefers the call's own rung and otherwise falls back to the caller work's
      // rung.
      FSharpOption<string> item = fSharpOption2 != null ? fSharpOption2 : MapModule.TryFind<string, string>(callerWorkId, sm.WorkRungMap);
      FSharpOption<string> fSharpOption3 = item;
      FSharpOption<int> fSharpOption4 = MapModule.TryFind<string, int>(callId, sm.CallLineMap);
      // Line lookup works the same way. For example, a call with no authored line resolves to the
      // caller work's start line, which makes the location look complete even though it points at
      // the work rather than the call.
      FSharpOption<int> item2 = fSharpOption4 != null ? fSharpOption4 : MapModule.TryFind<string, int>(callerWorkId, sm.WorkLineMap);
      FSharpOption<int> fSharpOption5 = item2;
      FSharpOption<string> elementUidOpt = fSharpOption;
      FSharpOption<string> instructionIdOpt = fSharpOption3;
      FSharpOption<int> sourceLineOpt = fSharpOption5;
      FSharpOption<string> unmappableReasonOpt;
      if (fSharpOption != null && fSharpOption3 != null && fSharpOption5 != null) {
          unmappableReasonOpt = null;
          } else {
          // The incomplete reason names the call id, not the caller work id.
          unmappableReasonOpt = FSharpOption<string>.Some(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("CALL_SOURCE_MAP_INCOMPLETE:%s")).Invoke(callId));
      }
      return new DivergenceSourceLocation(elementUidOpt, instructionIdOpt, sourceLineOpt, unmappableReasonOpt);
    }

    [CompilationArgumentCounts(new int[] {1, 1, 1})]
    internal static FSharpOption<int> findOutputLineInRange(XilsSourceMapData sm, string workId, Melronor.Ir.IoChannelBindingV2 ch) {
      // Without a recorded range, the work's start line is used; that lookup is also absent when
      // the work never matched an authoring work.
      FSharpOption<Tuple<int, int>> fSharpOption = MapModule.TryFind<string, Tuple<int, int>>(workId, sm.WorkRangeMap);
      if (fSharpOption == null) {
          return MapModule.TryFind<string, int>(workId, sm.WorkLineMap);
      }
      FSharpOption<Tuple<int, int>> fSharpOption2 = fSharpOption;
      int item = fSharpOption2.Value.Item1;
      int num = fSharpOption2.Value.Item2;
      ListCollector<string> needleCollector = default;
      // Collects search needles in this order: the PLC address, the plant channel, and the last
      // dot-separated segment of the logical path. Blank values are skipped.
      FSharpOption<string> plcAddressOpt = ch.PlcAddressOpt;
      if (plcAddressOpt != null && !string.IsNullOrWhiteSpace(plcAddressOpt.Value)) {
        needleCollector.Add(plcAddressOpt.Value);
      }
      FSharpOption<string> plantChannel = ch.PlantChannel;
      if (plantChannel != null && !string.IsNullOrWhiteSpace(plantChannel.Value)) {
        needleCollector.Add(plantChannel.Value);
      }
      if (!string.IsNullOrWhiteSpace(ch.LogicalPath)) {
        string[] pathParts = ch.LogicalPath.Split('.');
        // For example, a logical path "Cell.Conveyor.MotorOn" contributes "MotorOn", and a path
        // without dots contributes the whole path.
        needleCollector.Add(pathParts[pathParts.Length - 1]);
      }
      // When no needle was collected, `Exists` below is always false, so the scan finds nothing
      // and the work's start line is returned.
      FSharpList<string> fSharpList = ListModule.Distinct<string>(needleCollector.Close());
      int num2;
      string[] sourceLines = sm.SourceLineArray;
      int num3 = sourceLines.Length;
      int arg10_ = num;
      // The upper bound is the smaller of the range end and the line count, so an authored range
      // that runs past the text cannot index out of bounds.
      if (num3 < arg10_) {
          num2 = num3;
          } else {
          num2 = arg10_;
      }
      int arg10__ = num2;
      int arg10_2 = 1;
      // The lower bound is at least 1, so a start line of 0 or below still scans from the first
      // line.
      if (arg10_2 < item) {
          arg10_2 = item;
      }
      int arg10__2 = arg10_2;
      FSharpOption<int> fSharpOption3 = null;
      int i = arg10__2;
      int num4 = arg10__;
      // An empty window, where the lower bound exceeds the upper, skips the scan entirely.
      if (num4 >= i) {
        do {
          // Only the first hit is kept; the loop keeps running to the bound but never replaces a
          // match it already found.
          if (fSharpOption3 == null) {
            string text = sourceLines[i - 1];
            if ((text.Contains("output", StringComparison.Ordinal)) && ListModule.Exists<string>(new TextContainsMatcher(text), fSharpList)) {
              fSharpOption3 = FSharpOption<int>.Some(i);
            }
          }
          i++;
        } while (i != num4 + 1);
      }
      FSharpOption<int> fSharpOption4 = fSharpOption3;
      if (fSharpOption4 != null) {
        return fSharpOption4;
      }
      // When no line in the range matches, the result falls back to the work's start line.
      return MapModule.TryFind<string, int>(workId, sm.WorkLineMap);
    }

    /// <summary>
    /// Expects `matchedBindingOpt` to be Some, since `.Value` is read at once;
    /// `resolveOutputChannel` calls it only after a match. The writer list decides between three
    /// cases: no writers, one distinct writer work, and several distinct writer works.
    /// </summary>
    internal static DivergenceSourceLocation ResolveMatchedChannel(XilsSourceMapData sm, FSharpOption<Melronor.Ir.IoChannelBindingV2> matchedBindingOpt, Unit unitVar) {
      FSharpOption<Melronor.Ir.IoChannelBindingV2> fSharpOption = matchedBindingOpt;
      Melronor.Ir.IoChannelBindingV2 value = fSharpOption.Value;
      // The channel's rung is chosen among B5 rungs whose target equals the channel's PLC symbol,
      // whether or not those rungs have an owner work.
      FSharpOption<string> fSharpOption2 = pickPreferredRung(ListModule.Filter<Melronor.Codegen.TypedPlcIr.PlcRungSpec>(new ChannelRungMatcher(value), sm.RungList));
      // Writer work ids are deduplicated, so two writer entries for the same work count as one
      // writer.
      FSharpList<string> fSharpList = ListModule.Distinct<string>(ListModule.Map<Melronor.Ir.IoChannelWriterSpecV2, string>(WriterWorkIdSelector.Instance, value.Writers));
      // With no declared writers, the owner is inferred from owned B5 rungs that target this
      // symbol, deduplicated by work id.
      if (value.Writers.TailOrNull == null) {
        FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> seq = ListModule.Filter<Melronor.Codegen.TypedPlcIr.PlcRungSpec>(new ChannelOwnedRungFilter(value), sm.RungList);
        FSharpList<Melronor.Ir.IrWork> fSharpList2 = ListModule.DistinctBy<Melronor.Ir.IrWork, string>(WorkIdSelector.Instance, ListModule.Choose<Melronor.Codegen.TypedPlcIr.PlcRungSpec, Melronor.Ir.IrWork>(RungOwnerSelector.Instance, seq));
        FSharpList<Melronor.Ir.IrWork> tailOrNull = fSharpList2.TailOrNull;
        // This condition holds only when the distinct-owner list has exactly one element.
        if (tailOrNull != null && tailOrNull.TailOrNull == null) {
          Melronor.Ir.IrWork headOrDefault = fSharpList2.HeadOrDefault;
          // On this inferred-owner path no reason is set. The mapping status is later derived
          // purely from which parts are present.
          return new DivergenceSourceLocation(FSharpOption<string>.Some(headOrDefault.Uid), fSharpOption2, findOutputLineInRange(sm, headOrDefault.Id, value), null);
        }
        // Zero owners or several distinct owners give a location that has only the channel's rung
        // and a reason naming the PLC symbol.
        return new DivergenceSourceLocation(null, fSharpOption2, null, FSharpOption<string>.Some("OUTPUT_CHANNEL_HAS_NO_DECLARED_WRITER:" + value.PlcSymbol));
      }
      // With exactly one distinct writer work, the first writer entry supplies the work id and
      // uid.
      if (fSharpList.Length == 1) {
        Melronor.Ir.IoChannelWriterSpecV2 head = value.Writers.Head;
        FSharpOption<string> item = string.IsNullOrWhiteSpace(head.WriterWorkUid) ? MapModule.TryFind<string, string>(head.WriterWorkId, sm.WorkUidMap) : FSharpOption<string>.Some(head.WriterWorkUid);
        FSharpOption<string> fSharpOption3 = item;
        // The rung prefers the channel's own B5 rung and otherwise falls back to the writer work's
        // rung.
        FSharpOption<string> item2 = fSharpOption2 != null ? fSharpOption2 : MapModule.TryFind<string, string>(head.WriterWorkId, sm.WorkRungMap);
        FSharpOption<string> fSharpOption4 = item2;
        FSharpOption<int> fSharpOption5 = findOutputLineInRange(sm, head.WriterWorkId, value);
        // The reason is set when any of uid, rung or line is missing, and it names the writer work
        // id.
        return new DivergenceSourceLocation(fSharpOption3, fSharpOption4, fSharpOption5, (fSharpOption3 != null && fSharpOption4 != null && fSharpOption5 != null) ?
            null :
            FSharpOption<string>.Some("OUTPUT_WRITER_SOURCE_MAP_INCOMPLETE:" + head.WriterWorkId));
      }
      FSharpOption<string> fSharpOption6 = fSharpOption2;
      // Several distinct writer works make the element ambiguous, so only the rung is kept. The
      // reason includes the symbol and the writer count; for example, symbol "MotorOut" with 2
      // writers gives "MULTIPLE_WRITERS_ON_OUTPUT_CHANNEL:MotorOut(2)".
      FSharpFunc<string, FSharpFunc<int, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("MULTIPLE_WRITERS_ON_OUTPUT_CHANNEL:%s(%d)"));
      return new DivergenceSourceLocation(null, fSharpOption6, null, FSharpOption<string>.Some(FSharpFunc<string, int>.InvokeFast<string>(new CurriedFormatClosure(fSharpFunc), value.PlcSymbol, fSharpList.Length)));
    }

    [CompilationArgumentCounts(new int[] {1, 1})]
    internal static DivergenceSourceLocation resolveOutputChannel(XilsSourceMapData sm, FSharpList<string> channelKeys) {
      // Blank keys are dropped before matching, so a blank key can never match a channel whose
      // fields are empty.
      FSharpSet<string> keySet = new FSharpSet<string>(ListModule.Filter<string>(NonBlankKeyFilter.Instance, channelKeys));
      // Takes the first output binding in list order where any of the symbol, logical path, plant
      // channel or PLC address is in the key set.
      FSharpOption<Melronor.Ir.IoChannelBindingV2> fSharpOption = ListModule.TryFind<Melronor.Ir.IoChannelBindingV2>(new ChannelKeyMatcher(keySet), sm.ChannelBindingList);
      if (fSharpOption == null) {
        // The reason uses the first key of the original list, even a blank one, or "" when the
        // list is empty.
        return new DivergenceSourceLocation((FSharpOption<string>)null, (FSharpOption<string>)null, (FSharpOption<int>)null, FSharpOption<string>.Some("OUTPUT_CHANNEL_NOT_IN_IO_PLAN:" + (ListModule.TryHead(channelKeys) != null ? ListModule.TryHead(channelKeys).Value : "")));
      }
      return ResolveMatchedChannel(sm, fSharpOption, null);
    }

    /// <summary>
    /// First divergence for a fault that has no source location: the reason code is the
    /// unmappable reason, so the record is marked UNMAPPABLE.
    /// </summary>
    [CompilationArgumentCounts(new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1})]
    internal static System.Text.Json.Nodes.JsonObject buildUnmappableFirstDivergence(string reasonCode, string failureCategory, long scanSeq, long logicalTimeNs, string channelOrSlot, string expectedValue, string observedValue, System.Text.Json.Nodes.JsonObject previousInputs, System.Text.Json.Nodes.JsonObject previousOutputs, FSharpList<string> activeDisturbances) {
      // All three parts are None, so the status is always UNMAPPABLE. `reasonCode` becomes
      // `unmappableReason` unless it is blank, in which case the generic reason built from
      // `failureCategory` is used.
      return buildFirstDivergenceFromLocation(new DivergenceSourceLocation(null, null, null, FSharpOption<string>.Some(reasonCode)), failureCategory, scanSeq, logicalTimeNs, channelOrSlot, expectedValue, observedValue, previousInputs, previousOutputs, activeDisturbances);
    }

    [CompilationArgumentCounts(new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1})]
    internal static System.Text.Json.Nodes.JsonObject buildFirstDivergenceFromLocation(DivergenceSourceLocation loc, string failureCategory, long scanSeq, long logicalTimeNs, string channelOrSlot, string expectedValue, string observedValue, System.Text.Json.Nodes.JsonObject previousInputs, System.Text.Json.Nodes.JsonObject previousOutputs, FSharpList<string> activeDisturbances) {
      // Absent parts are first passed to the receipt builder as "" and 0, and the keys are then
      // rewritten below, so those defaults never survive in `elementUid`, `instructionId` or
      // `sourceLine`.
      long num = scanSeq;
      long num2 = logicalTimeNs;
      FSharpOption<string> fSharpOption = loc.ElementUid;
      string text;
      if (fSharpOption == null) {
          text = "";
          } else {
          FSharpOption<string> fSharpOption2 = fSharpOption;
          text = fSharpOption2.Value;
      }
      string text2 = text;
      string elementUid = channelOrSlot;
      fSharpOption = loc.InstructionId;
      string text3;
      if (fSharpOption == null) {
          text3 = "";
          } else {
          FSharpOption<string> fSharpOption3 = fSharpOption;
          text3 = fSharpOption3.Value;
      }
      string text4 = text3;
      FSharpOption<int> fSharpOption4 = loc.SourceLine;
      int item;
      if (fSharpOption4 == null) {
          item = 0;
          } else {
          FSharpOption<int> fSharpOption5 = fSharpOption4;
          item = fSharpOption5.Value;
      }
      int item2 = item;
      // `channelOrSlot` is passed as the builder's fourth argument.
      System.Text.Json.Nodes.JsonObject jsonObject = Melronor.ArtifactScan.XilsReceiptContract.buildFirstDivergence(num, num2, text2, elementUid, text4, item2, expectedValue, observedValue, previousInputs, previousOutputs, activeDisturbances);
      fSharpOption = loc.ElementUid;
      FSharpOption<string> fSharpOption6;
      string text5;
      // A blank uid is written as JSON null, just like an absent one.
      if (fSharpOption != null && (fSharpOption6 = fSharpOption) != null && (text5 = fSharpOption6.Value) != null && !string.IsNullOrWhiteSpace(text5)) {
        fSharpOption6 = fSharpOption;
        text5 = fSharpOption6.Value;
        jsonObject["elementUid"] = System.Text.Json.JsonSerializer.SerializeToNode(text5, (System.Text.Json.JsonSerializerOptions)null);
        } else {
        jsonObject["elementUid"] = null;
      }
      fSharpOption = loc.InstructionId;
      if (fSharpOption != null && (fSharpOption6 = fSharpOption) != null && (text5 = fSharpOption6.Value) != null && !string.IsNullOrWhiteSpace(text5)) {
        fSharpOption6 = fSharpOption;
        text5 = fSharpOption6.Value;
        jsonObject["instructionId"] = System.Text.Json.JsonSerializer.SerializeToNode(text5, (System.Text.Json.JsonSerializerOptions)null);
        } else {
        jsonObject["instructionId"] = null;
      }
      fSharpOption4 = loc.SourceLine;
      FSharpOption<int> fSharpOption7;
      int value;
      // A line of 0 or below is written as JSON null, so a 0 from the builder default is never
      // reported as a source line.
      if (fSharpOption4 != null && (fSharpOption7 = fSharpOption4) != null && fSharpOption7.Value > 0) {
        fSharpOption7 = fSharpOption4;
        value = fSharpOption7.Value;
        jsonObject["sourceLine"] = System.Text.Json.JsonSerializer.SerializeToNode(value, (System.Text.Json.JsonSerializerOptions)null);
        } else {
        jsonObject["sourceLine"] = null;
      }
      bool condition;
      // MAPPED needs uid and instruction to be present and the line to be above 0. Presence is
      // tested here, not blankness, so a Some holding a blank uid still counts.
      if (loc.ElementUid != null && loc.InstructionId != null) {
        fSharpOption4 = loc.SourceLine;
        if (fSharpOption4 != null && (fSharpOption7 = fSharpOption4) != null && fSharpOption7.Value > 0) {
          condition = true;
          } else {
          condition = false;
          }
        } else {
        condition = false;
      }
      bool condition2;
      if (loc.ElementUid != null || loc.InstructionId != null) {
        condition2 = true;
        } else {
        fSharpOption4 = loc.SourceLine;
        if (fSharpOption4 != null && (fSharpOption7 = fSharpOption4) != null && fSharpOption7.Value > 0) {
          condition2 = true;
          } else {
          condition2 = false;
        }
      }
      jsonObject["mappingStatus"] = System.Text.Json.JsonSerializer.SerializeToNode(condition ? "MAPPED" : (condition2 ? "PARTIAL" : "UNMAPPABLE"), (System.Text.Json.JsonSerializerOptions)null);
      fSharpOption = loc.UnmappableReason;
      // A stored nonblank reason is always written, even on a MAPPED record. Without one, a
      // non-mapped record gets a generic reason with the category, and a mapped record leaves the
      // key as the builder produced it.
      if (fSharpOption == null || (fSharpOption6 = fSharpOption) == null || (text5 = fSharpOption6.Value) == null || string.IsNullOrWhiteSpace(text5)) {
          if (!condition) {
              jsonObject["unmappableReason"] = System.Text.Json.JsonSerializer.SerializeToNode("UNMAPPABLE_OR_INCOMPLETE_SOURCE_LOCATION:" + failureCategory, (System.Text.Json.JsonSerializerOptions)null);
            }
          } else {
          fSharpOption6 = fSharpOption;
          text5 = fSharpOption6.Value;
          jsonObject["unmappableReason"] = System.Text.Json.JsonSerializer.SerializeToNode(text5, (System.Text.Json.JsonSerializerOptions)null);
      }
      // The category key is added only when nonblank; otherwise it is left as the builder produced
      // it.
      if (!string.IsNullOrWhiteSpace(failureCategory)) {
        jsonObject["divergenceCategory"] = System.Text.Json.JsonSerializer.SerializeToNode(failureCategory, (System.Text.Json.JsonSerializerOptions)null);
      }
      return jsonObject;
    }

    [Serializable]
    internal sealed class RungRankKey : FSharpFunc<Melronor.Codegen.TypedPlcIr.PlcRungSpec, Tuple<int, int>> {
      [DebuggerNonUserCode]
      internal RungRankKey() {}
      public override Tuple<int, int> Invoke(Melronor.Codegen.TypedPlcIr.PlcRungSpec r) {
        return new Tuple<int, int>(XilsDivergenceSourceMap.stageRank(r.Stage), r.Index);
      }
      internal static readonly RungRankKey Instance = new RungRankKey();
    }

    [Serializable]
    internal sealed class WorkSourceMatcher : FSharpFunc<Melronor.Core.AuthoringWork, bool> {
      public Melronor.Ir.IrWork Work;
      [DebuggerNonUserCode]
      internal WorkSourceMatcher(Melronor.Ir.IrWork w) {
        this.Work = w;
      }
      public override bool Invoke(Melronor.Core.AuthoringWork aw) {
        // The flow name is compared as is, while the system and source names first pass through
        // `hol`. All three must be equal for a match.
        if (string.Equals(aw.systemName, XilsDivergenceSourceMap.hol(Work.SystemName)) && string.Equals(aw.flowName, Work.FlowName)) {
          return string.Equals(aw.name, XilsDivergenceSourceMap.hol(Work.SourceName));
          }
        return false;
      }
    }

    [Serializable]
    internal sealed class WorkNameMatcher : FSharpFunc<Melronor.Core.AuthoringWork, bool> {
      public Melronor.Ir.IrWork Work;
      [DebuggerNonUserCode]
      internal WorkNameMatcher(Melronor.Ir.IrWork w) {
        this.Work = w;
      }
      public override bool Invoke(Melronor.Core.AuthoringWork aw) {
        // Name-only match used by the third step of `FindAuthoringWork`; whether the match is
        // unique is checked by the caller.
        return string.Equals(aw.name, XilsDivergenceSourceMap.hol(Work.SourceName));
      }
    }

    [Serializable]
    internal sealed class WorkUidPairing : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, string>> {
      [DebuggerNonUserCode]
      internal WorkUidPairing() {}
      public override Tuple<string, string> Invoke(Melronor.Ir.IrWork w) {
        // Produces the (Id, Uid) pairs that fill `WorkUidMap`.
        return new Tuple<string, string>(w.Id, w.Uid);
      }
      internal static readonly WorkUidPairing Instance = new WorkUidPairing();
    }

    [Serializable]
    internal sealed class CallOrderMatcher : FSharpFunc<Melronor.Core.AuthoringCall, bool> {
      public Melronor.Ir.IrCallSpec CallSpec;
      [DebuggerNonUserCode]
      internal CallOrderMatcher(Melronor.Ir.IrCallSpec cb) {
        this.CallSpec = cb;
      }
      public override bool Invoke(Melronor.Core.AuthoringCall c) {
        // An authoring call matches when its order equals the IR call index and it has a positive
        // start line.
        if (c.order == CallSpec.CallIndex) {
          return c.sourceRange.startLine > 0;
          }
        return false;
      }
    }

    [Serializable]
    internal sealed class CallTargetMatcher : FSharpFunc<Melronor.Core.AuthoringCall, bool> {
      public Melronor.Ir.IrCallSpec CallSpec;
      [DebuggerNonUserCode]
      internal CallTargetMatcher(Melronor.Ir.IrCallSpec cb) {
        this.CallSpec = cb;
      }
      public override bool Invoke(Melronor.Core.AuthoringCall c) {
        // Fallback match: a positive start line is required first, then either the resolved target
        // work id or the raw target text must equal the IR call's.
        if (c.sourceRange.startLine > 0) {
          if (string.Equals(c.workId, CallSpec.TargetWorkId)) {
            return true;
            }
          return string.Equals(c.target, CallSpec.RawTargetRef);
          }
        return false;
      }
    }

    [Serializable]
    internal sealed class RungOwnerMatcher : FSharpFunc<Melronor.Codegen.TypedPlcIr.PlcRungSpec, bool> {
      public Melronor.Ir.IrWork Work;
      [DebuggerNonUserCode]
      internal RungOwnerMatcher(Melronor.Ir.IrWork w) {
        this.Work = w;
      }
      public override bool Invoke(Melronor.Codegen.TypedPlcIr.PlcRungSpec r) {
        // Rungs without an owner work never match; owners are compared by work id.
        FSharpOption<Melronor.Ir.IrWork> ownerWorkOpt = r.OwnerWorkOpt;
        if (ownerWorkOpt != null) {
          FSharpOption<Melronor.Ir.IrWork> fSharpOption = ownerWorkOpt;
          Melronor.Ir.IrWork value = fSharpOption.Value;
          return string.Equals(value.Id, Work.Id);
          }
        return false;
      }
    }

    [Serializable]
    internal sealed class WorkRungSelector : FSharpFunc<Melronor.Ir.IrWork, FSharpOption<Tuple<string, string>>> {
      public FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs;
      [DebuggerNonUserCode]
      internal WorkRungSelector(FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs) {
        this.rungs = rungs;
      }
      public override FSharpOption<Tuple<string, string>> Invoke(Melronor.Ir.IrWork w) {
        // Filters the rungs owned by this work and asks `pickPreferredRung` for one id. The work
        // is omitted from `WorkRungMap` when nothing is chosen.
        FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> seq = ListModule.Filter<Melronor.Codegen.TypedPlcIr.PlcRungSpec>(new RungOwnerMatcher(w), rungs);
        FSharpOption<string> fSharpOption = XilsDivergenceSourceMap.pickPreferredRung(seq);
        if (fSharpOption != null) {
          FSharpOption<string> fSharpOption2 = fSharpOption;
          string value = fSharpOption2.Value;
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(w.Id, value));
          }
        return null;
      }
    }

    [Serializable]
    internal sealed class CallRungMatcher : FSharpFunc<Melronor.Codegen.TypedPlcIr.PlcRungSpec, bool> {
      public Melronor.Ir.IrCallSpec CallSpec;
      public string callTag;
      [DebuggerNonUserCode]
      internal CallRungMatcher(Melronor.Ir.IrCallSpec cb, string callTag) {
        this.CallSpec = cb;
        this.callTag = callTag;
      }
      /// <summary>
      /// Only B2, B3 and B6 rungs owned by the caller work are candidates. Within those, a rung
      /// matches on the call tag in its target, so only rungs carrying this call's index match.
      /// </summary>
      public override bool Invoke(Melronor.Codegen.TypedPlcIr.PlcRungSpec r) {
        bool condition;
        if (string.Equals(r.Stage, "B2") || string.Equals(r.Stage, "B3") || string.Equals(r.Stage, "B6")) {
          FSharpOption<Melronor.Ir.IrWork> ownerWorkOpt = r.OwnerWorkOpt;
          if (ownerWorkOpt != null) {
            FSharpOption<Melronor.Ir.IrWork> fSharpOption = ownerWorkOpt;
            Melronor.Ir.IrWork value = fSharpOption.Value;
            condition = string.Equals(value.Id, CallSpec.CallerWorkId);
            } else {
            condition = false;
          }
          } else {
          condition = false;
        }
        if (condition) {
          // The tag has underscores on both sides, so "_3_" matches a target like "X_3_Y" but not
          // "X_13_Y".
          return r.Target.Contains(callTag, StringComparison.Ordinal);
          }
        return false;
      }
    }

    [Serializable]
    internal sealed class CallRungSelector : FSharpFunc<Melronor.Ir.IrCallSpec, FSharpOption<Tuple<string, string>>> {
      public FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs;
      public FSharpMap<string, string> workRungById;
      [DebuggerNonUserCode]
      internal CallRungSelector(FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, FSharpMap<string, string> workRungById) {
        this.rungs = rungs;
        this.workRungById = workRungById;
      }
      public override FSharpOption<Tuple<string, string>> Invoke(Melronor.Ir.IrCallSpec cb) {
        // For example, call index 3 gives the tag "_3_".
        string callTag = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("_%d_")).Invoke(cb.CallIndex);
        FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> seq = ListModule.Filter<Melronor.Codegen.TypedPlcIr.PlcRungSpec>(new CallRungMatcher(cb, callTag), rungs);
        FSharpOption<string> fSharpOption = XilsDivergenceSourceMap.pickPreferredRung(seq);
        // When no rung carries the tag, the caller work's rung from the already built
        // `workRungById` is used. The call is omitted only if that lookup is also absent.
        FSharpOption<string> fSharpOption2 = fSharpOption != null ? fSharpOption : MapModule.TryFind<string, string>(cb.CallerWorkId, workRungById);
        FSharpOption<string> fSharpOption3 = fSharpOption2;
        if (fSharpOption3 != null) {
          FSharpOption<string> fSharpOption4 = fSharpOption3;
          string value = fSharpOption4.Value;
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(cb.CallId, value));
          }
        return null;
      }
    }

    [Serializable]
    internal sealed class WorkCallRungCollector : FSharpFunc<Melronor.Ir.IrWork, FSharpList<Tuple<string, string>>> {
      public FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs;
      public FSharpMap<string, string> workRungById;
      [DebuggerNonUserCode]
      internal WorkCallRungCollector(FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, FSharpMap<string, string> workRungById) {
        this.rungs = rungs;
        this.workRungById = workRungById;
      }
      public override FSharpList<Tuple<string, string>> Invoke(Melronor.Ir.IrWork w) {
        // Gathers (call id, rung id) pairs for every call binding of one work; `build`
        // concatenates these across all works.
        return ListModule.Choose<Melronor.Ir.IrCallSpec, Tuple<string, string>>(new CallRungSelector(rungs, workRungById), w.CallBindings);
      }
    }

    [Serializable]
    internal sealed class OutputChannelFilter : FSharpFunc<Melronor.Ir.IoChannelBindingV2, bool> {
      [DebuggerNonUserCode]
      internal OutputChannelFilter() {}
      public override bool Invoke(Melronor.Ir.IoChannelBindingV2 c) {
        // Keeps a channel only when its direction equals `IoDirOutput` under F# generic equality.
        Melronor.Ir.IoDirectionV2 direction = c.Direction;
        Melronor.Ir.IoDirectionV2 fSharpUnion = Melronor.Ir.IoDirectionV2.IoDirOutput;
        return direction.Equals(fSharpUnion, LanguagePrimitives.GenericEqualityComparer);
      }
      internal static readonly OutputChannelFilter Instance = new OutputChannelFilter();
    }

    [Serializable]
    internal sealed class TextContainsMatcher : FSharpFunc<string, bool> {
      public string text;
      [DebuggerNonUserCode]
      internal TextContainsMatcher(string text) {
        this.text = text;
      }
      public override bool Invoke(string nd) {
        // Ordinal, case-sensitive containment of a needle in one source line.
        return this.text.Contains(nd, StringComparison.Ordinal);
      }
    }

    [Serializable]
    internal sealed class NonBlankKeyFilter : FSharpFunc<string, bool> {
      [DebuggerNonUserCode]
      internal NonBlankKeyFilter() {}
      public override bool Invoke(string k) {
        // Null, empty and whitespace-only keys are rejected.
        return !string.IsNullOrWhiteSpace(k);
      }
      internal static readonly NonBlankKeyFilter Instance = new NonBlankKeyFilter();
    }

    [Serializable]
    internal sealed class ChannelKeyMatcher : FSharpFunc<Melronor.Ir.IoChannelBindingV2, bool> {
      public FSharpSet<string> keySet;
      [DebuggerNonUserCode]
      internal ChannelKeyMatcher(FSharpSet<string> keySet) {
        this.keySet = keySet;
      }
      public override bool Invoke(Melronor.Ir.IoChannelBindingV2 ch) {
        bool condition;
        // Tests the PLC symbol, then the logical path, then the plant channel, then the PLC
        // address; the first hit returns true.
        if (!keySet.Contains(ch.PlcSymbol) && !keySet.Contains(ch.LogicalPath)) {
          FSharpOption<string> plantChannel = ch.PlantChannel;
          if (plantChannel != null) {
            FSharpOption<string> fSharpOption = plantChannel;
            condition = keySet.Contains(fSharpOption.Value);
            } else {
            condition = false;
          }
          if (!condition) {
            FSharpOption<string> plcAddressOpt = ch.PlcAddressOpt;
            if (plcAddressOpt != null) {
              FSharpOption<string> fSharpOption2 = plcAddressOpt;
              return keySet.Contains(fSharpOption2.Value);
              }
            return false;
          }
        }
        return true;
      }
    }

    [Serializable]
    internal sealed class ChannelRungMatcher : FSharpFunc<Melronor.Codegen.TypedPlcIr.PlcRungSpec, bool> {
      public Melronor.Ir.IoChannelBindingV2 ch;
      [DebuggerNonUserCode]
      internal ChannelRungMatcher(Melronor.Ir.IoChannelBindingV2 ch) {
        this.ch = ch;
      }
      public override bool Invoke(Melronor.Codegen.TypedPlcIr.PlcRungSpec r) {
        // Any B5 rung whose target equals the channel's PLC symbol matches, owned or not.
        if (string.Equals(r.Stage, "B5")) {
          return string.Equals(r.Target, ch.PlcSymbol);
          }
        return false;
      }
    }

    [Serializable]
    internal sealed class WriterWorkIdSelector : FSharpFunc<Melronor.Ir.IoChannelWriterSpecV2, string> {
      [DebuggerNonUserCode]
      internal WriterWorkIdSelector() {}
      public override string Invoke(Melronor.Ir.IoChannelWriterSpecV2 wr) {
        return wr.WriterWorkId;
      }
      internal static readonly WriterWorkIdSelector Instance = new WriterWorkIdSelector();
    }

    [Serializable]
    internal sealed class ChannelOwnedRungFilter : FSharpFunc<Melronor.Codegen.TypedPlcIr.PlcRungSpec, bool> {
      public Melronor.Ir.IoChannelBindingV2 ch;
      [DebuggerNonUserCode]
      internal ChannelOwnedRungFilter(Melronor.Ir.IoChannelBindingV2 ch) {
        this.ch = ch;
      }
      public override bool Invoke(Melronor.Codegen.TypedPlcIr.PlcRungSpec r) {
        // Like `ChannelRungMatcher`, but the rung must also have an owner work, since the owner is
        // what gets resolved.
        if (string.Equals(r.Stage, "B5") && string.Equals(r.Target, ch.PlcSymbol)) {
          return r.OwnerWorkOpt != null;
          }
        return false;
      }
    }

    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<Melronor.Ir.IrWork, string> {
      [DebuggerNonUserCode]
      internal WorkIdSelector() {}
      public override string Invoke(Melronor.Ir.IrWork w) {
        // Key used by `DistinctBy`, so owner works are deduplicated by id rather than by
        // reference.
        return w.Id;
      }
      internal static readonly WorkIdSelector Instance = new WorkIdSelector();
    }

    [Serializable]
    internal sealed class RungOwnerSelector : FSharpFunc<Melronor.Codegen.TypedPlcIr.PlcRungSpec, FSharpOption<Melronor.Ir.IrWork>> {
      [DebuggerNonUserCode]
      internal RungOwnerSelector() {}
      public override FSharpOption<Melronor.Ir.IrWork> Invoke(Melronor.Codegen.TypedPlcIr.PlcRungSpec r) {
        // Returns the owner option as is, so `Choose` drops rungs without an owner.
        return r.OwnerWorkOpt;
      }
      internal static readonly RungOwnerSelector Instance = new RungOwnerSelector();
    }

    [Serializable]
    internal sealed class FormatClosure : FSharpFunc<int, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Function;
      [DebuggerNonUserCode]
      internal FormatClosure(FSharpFunc<int, string> clo2) {
        this.Function = clo2;
      }
      public override string Invoke(int arg20) {
        return this.Function.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class CurriedFormatClosure : FSharpFunc<string, FSharpFunc<int, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Function;
      [DebuggerNonUserCode]
      internal CurriedFormatClosure(FSharpFunc<string, FSharpFunc<int, string>> clo1) {
        this.Function = clo1;
      }
      public override FSharpFunc<int, string> Invoke(string arg10) {
        // Applying the string returns the next stage, which is wrapped so that the int can be
        // supplied afterwards.
        FSharpFunc<int, string> clo = this.Function.Invoke(arg10);
        return new FormatClosure(clo);
      }
    }
  }
}
