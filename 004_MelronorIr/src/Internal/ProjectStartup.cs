/*
 * Holds the shared static state for the Melronor.Ir code, along with structural comparison,
 * equality and hashing for ForkWriteTrack, GuardInputRecord and GuardEnvironment. The static
 * constructor sets up three regexes, two JSON option sets and four ConditionalWeakTable caches
 * keyed by ControlProjectIr, so each cached value is kept only while its project object is
 * reachable. Each comparison walks the fields in a fixed order and returns the first nonzero
 * result. The ...With variants use the comparer the caller passes in, while the others use F#'s
 * generic comparer or ER equality. Each hash folds the fields into an accumulator with the same
 * shift-and-add step, starting from zero.
 */
using System;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Encodings.Web;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;

namespace Melronor.Ir.Internal;

/// <summary>
/// Every member is static. The readonly fields are assigned once in the static constructor, while
/// JsonOptions and InitStep are plain static fields that other code can overwrite.
/// </summary>
static internal class ProjectStartup {
  /// <summary>
  /// Matches a whole string made of a literal followed by exactly one brace block. For example, "
  /// 5.0 {unit=m} " gives literal "5.0" and attrs "unit=m". The literal cannot contain '{' and the
  /// attrs cannot contain '}', so text with no brace block, or with text after the closing brace,
  /// does not match.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly Regex LiteralAttrsRegex;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly JsonSerializerOptions RelaxedJsonOptions;
  /// <summary>
  /// A fresh JsonSerializerOptions with default settings, so it keeps the default escaping encoder,
  /// unlike RelaxedJsonOptions.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static JsonSerializerOptions JsonOptions;
  /// <summary>
  /// Maps each ControlProjectIr instance, by reference, to an object and two lookup dictionaries,
  /// one keyed by string and one by long. An entry does not keep its project alive and is dropped
  /// after the project is collected.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly ConditionalWeakTable<Melronor.Ir.ControlProjectIr, Tuple<Object, Dictionary<string, int>, Dictionary<long, int>>> IndexCache;
  /// <summary>
  /// Holds one GuardEnvironment per ControlProjectIr instance. Because the key is the object
  /// reference, two equal but distinct project objects get separate entries.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly ConditionalWeakTable<Melronor.Ir.ControlProjectIr, Melronor.Ir.GuardEnvironment> GuardEnvironmentCache;
  /// <summary>
  /// Built by ClosedInitialGuard.rangeAttribute with the name "min". MaxRangeRegex below is built
  /// by the same helper with "max".
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly Regex MinRangeRegex;
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly Regex MaxRangeRegex;
  /// <summary>
  /// Per project, stores an optional four-part tuple (string, IrWork, IrWork, string) together with
  /// an F# list of ForkWriteTrack.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly ConditionalWeakTable<Melronor.Ir.ControlProjectIr, Tuple<FSharpOption<Tuple<string, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string>>, FSharpList<Melronor.Ir.ForkWriteTrack>>> ForkWriteCache;
  /// <summary>
  /// Per project, stores a mutable F# ref cell holding either None or an Exception, so callers can
  /// set or clear the stored failure in place without replacing the table entry.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly ConditionalWeakTable<Melronor.Ir.ControlProjectIr, FSharpRef<FSharpOption<Exception>>> FailureCache;
  /// <summary>
  /// The static constructor never assigns this, so it starts at 0.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static int InitStep;
  /// <summary>
  /// Orders ForkWriteTrack values by ForkEdgeIndex, then ForkSource, then Field, then BranchOf,
  /// then JoinEdgeIndices, stopping at the first field that differs. F#'s generic comparer handles
  /// BranchOf and the list.
  /// </summary>
  internal static int CompareForkWriteTrack(Melronor.Ir.ForkWriteTrack @this, Melronor.Ir.ForkWriteTrack obj, Unit unitVar) {
    int a;
    IComparer b = LanguagePrimitives.GenericComparer;
    int c = @this.ForkEdgeIndex;
    int d = obj.ForkEdgeIndex;
    // Gives -1, 0 or 1 without subtracting, so large indices cannot overflow. For example, 3 vs 5
    // gives 0 - 1 = -1, and 7 vs 2 gives 1 - 0 = 1.
    a = (c > d ? 1 : 0) - (c < d ? 1 : 0);
    if (a < 0) {
      return a;
    }
    if (a > 0) {
      return a;
    }
    b = LanguagePrimitives.GenericComparer;
    // Ordinal comparison works on raw UTF-16 code units, so "B" sorts before "a" whatever the
    // culture, and null sorts before any string.
    c = global::System.StringComparer.Ordinal.Compare(@this.ForkSource, obj.ForkSource);
    if (c < 0) {
      return c;
    }
    if (c > 0) {
      return c;
    }
    b = LanguagePrimitives.GenericComparer;
    d = global::System.StringComparer.Ordinal.Compare(@this.Field, obj.Field);
    if (d < 0) {
      return d;
    }
    if (d > 0) {
      return d;
    }
    // BranchOf goes through F# generic comparison, so its own structural comparison decides the
    // order here.
    int e = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BranchOf, obj.BranchOf);
    if (e < 0) {
      return e;
    }
    if (e > 0) {
      return e;
    }
    b = LanguagePrimitives.GenericComparer;
    FSharpList<int> f = @this.JoinEdgeIndices;
    FSharpList<int> g = obj.JoinEdgeIndices;
    // F# lists compare element by element, and a list that is a prefix of another sorts first. For
    // example, [1;2] < [1;3] and [1] < [1;0].
    return f.CompareTo((object)g, b);
  }
  /// <summary>
  /// Same field order as CompareForkWriteTrack, but BranchOf and JoinEdgeIndices are compared with
  /// the caller's comparer, so a custom IComparer affects only those two fields.
  /// </summary>
  internal static int CompareForkWriteTrackWith(IComparer comp, Melronor.Ir.ForkWriteTrack @this, Melronor.Ir.ForkWriteTrack objTemp, Unit unitVar) {
    int a;
    int b = @this.ForkEdgeIndex;
    int c = objTemp.ForkEdgeIndex;
    a = (b > c ? 1 : 0) - (b < c ? 1 : 0);
    if (a < 0) {
      return a;
    }
    if (a > 0) {
      return a;
    }
    b = global::System.StringComparer.Ordinal.Compare(@this.ForkSource, objTemp.ForkSource);
    if (b < 0) {
      return b;
    }
    if (b > 0) {
      return b;
    }
    c = global::System.StringComparer.Ordinal.Compare(@this.Field, objTemp.Field);
    if (c < 0) {
      return c;
    }
    if (c > 0) {
      return c;
    }
    // Passing comp here, not GenericComparer, is what lets this variant honour the caller's
    // comparison rules for BranchOf.
    int d = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BranchOf, objTemp.BranchOf);
    if (d < 0) {
      return d;
    }
    if (d > 0) {
      return d;
    }
    FSharpList<int> e = @this.JoinEdgeIndices;
    FSharpList<int> f = objTemp.JoinEdgeIndices;
    return e.CompareTo((object)f, comp);
  }
  /// <summary>
  /// Breaks ties on the later GuardInputRecord fields: GuardAssumed, GuardWritable,
  /// GuardReferenced, then GuardAliasTarget and finally GuardHint by ordinal comparison.
  /// </summary>
  internal static int CompareGuardInputFlags(Melronor.Ir.GuardInputRecord @this, Melronor.Ir.GuardInputRecord obj, Unit unitVar) {
    int a;
    IComparer b = LanguagePrimitives.GenericComparer;
    bool c = @this.GuardAssumed;
    bool d = obj.GuardAssumed;
    // Orders false before true. For example, true vs false gives 1, false vs true gives -1, and
    // equal values give 0 and fall through to the next flag.
    a = (int)((c == d ? 0 : (c ? 1 : -1)));
    if (a < 0) {
      return a;
    }
    if (a > 0) {
      return a;
    }
    b = LanguagePrimitives.GenericComparer;
    c = @this.GuardWritable;
    d = obj.GuardWritable;
    int e = (int)(c == d ? 0 : (c ? 1 : -1));
    if (e < 0) {
      return e;
    }
    if (e > 0) {
      return e;
    }
    b = LanguagePrimitives.GenericComparer;
    c = @this.GuardReferenced;
    d = obj.GuardReferenced;
    int f = (int)(c == d ? 0 : (c ? 1 : -1));
    if (f < 0) {
      return f;
    }
    if (f > 0) {
      return f;
    }
    // GuardAliasTarget uses F# generic comparison, so its own structural ordering applies.
    int g = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.GuardAliasTarget, obj.GuardAliasTarget);
    if (g < 0) {
      return g;
    }
    if (g > 0) {
      return g;
    }
    b = LanguagePrimitives.GenericComparer;
    // The last tie-breaker. Equal hints, including both null, make the whole comparison 0.
    return global::System.StringComparer.Ordinal.Compare(@this.GuardHint, obj.GuardHint);
  }
  /// <summary>
  /// Returns n unchanged when it is positive. When n is zero or negative, the result is decided by
  /// ordinal comparison of GuardCategory, GuardDeclaredType and GuardSource, then GuardValue, and
  /// then CompareGuardInputFlags for the remaining fields. For example, n = 1 returns 1 without
  /// reading either record.
  /// </summary>
  internal static int CompareGuardInputRecord(Melronor.Ir.GuardInputRecord @this, Melronor.Ir.GuardInputRecord obj, int n, Unit unitVar) {
    if (n > 0) {
      return n;
    }
    int a;
    IComparer b = LanguagePrimitives.GenericComparer;
    a = global::System.StringComparer.Ordinal.Compare(@this.GuardCategory, obj.GuardCategory);
    if (a < 0) {
      return a;
    }
    if (a > 0) {
      return a;
    }
    b = LanguagePrimitives.GenericComparer;
    int c = global::System.StringComparer.Ordinal.Compare(@this.GuardDeclaredType, obj.GuardDeclaredType);
    if (c < 0) {
      return c;
    }
    if (c > 0) {
      return c;
    }
    b = LanguagePrimitives.GenericComparer;
    int d = global::System.StringComparer.Ordinal.Compare(@this.GuardSource, obj.GuardSource);
    if (d < 0) {
      return d;
    }
    if (d > 0) {
      return d;
    }
    int e = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.GuardValue, obj.GuardValue);
    if (e < 0) {
      return e;
    }
    if (e > 0) {
      return e;
    }
    // Reached only when category, declared type, source and value all compare equal, so the flag
    // fields decide the order.
    return ProjectStartup.CompareGuardInputFlags(@this, obj, (Unit)null);
  }
  /// <summary>
  /// Mirrors CompareGuardInputFlags, but uses the caller's comparer for GuardAliasTarget. The
  /// boolean flags and the ordinal GuardHint comparison do not depend on comp.
  /// </summary>
  internal static int CompareGuardInputFlagsWith(IComparer comp, Melronor.Ir.GuardInputRecord @this, Melronor.Ir.GuardInputRecord objTemp, Unit unitVar) {
    int a;
    bool b = @this.GuardAssumed;
    bool c = objTemp.GuardAssumed;
    a = (int)((b == c ? 0 : (b ? 1 : -1)));
    if (a < 0) {
      return a;
    }
    if (a > 0) {
      return a;
    }
    b = @this.GuardWritable;
    c = objTemp.GuardWritable;
    int d = (int)(b == c ? 0 : (b ? 1 : -1));
    if (d < 0) {
      return d;
    }
    if (d > 0) {
      return d;
    }
    b = @this.GuardReferenced;
    c = objTemp.GuardReferenced;
    int e = (int)(b == c ? 0 : (b ? 1 : -1));
    if (e < 0) {
      return e;
    }
    if (e > 0) {
      return e;
    }
    int f = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.GuardAliasTarget, objTemp.GuardAliasTarget);
    if (f < 0) {
      return f;
    }
    if (f > 0) {
      return f;
    }
    return global::System.StringComparer.Ordinal.Compare(@this.GuardHint, objTemp.GuardHint);
  }
  /// <summary>
  /// Same short-circuit on a positive n and same field order as CompareGuardInputRecord, with comp
  /// used for GuardValue and passed on to CompareGuardInputFlagsWith.
  /// </summary>
  internal static int CompareGuardInputRecordWith(IComparer comp, Melronor.Ir.GuardInputRecord @this, Melronor.Ir.GuardInputRecord objTemp, int n, Unit unitVar) {
    if (n > 0) {
      return n;
    }
    int a = global::System.StringComparer.Ordinal.Compare(@this.GuardCategory, objTemp.GuardCategory);
    if (a < 0) {
      return a;
    }
    if (a > 0) {
      return a;
    }
    int b = global::System.StringComparer.Ordinal.Compare(@this.GuardDeclaredType, objTemp.GuardDeclaredType);
    if (b < 0) {
      return b;
    }
    if (b > 0) {
      return b;
    }
    int c = global::System.StringComparer.Ordinal.Compare(@this.GuardSource, objTemp.GuardSource);
    if (c < 0) {
      return c;
    }
    if (c > 0) {
      return c;
    }
    int d = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.GuardValue, objTemp.GuardValue);
    if (d < 0) {
      return d;
    }
    if (d > 0) {
      return d;
    }
    return ProjectStartup.CompareGuardInputFlagsWith(comp, @this, objTemp, (Unit)null);
  }
  /// <summary>
  /// Hashes a GuardInputRecord by folding eleven fields, starting with GuardHint and ending with
  /// GuardName. Each step is h = K + (field + (h &lt;&lt; 6) + (h &gt;&gt; 2)), with K the constant
  /// shown and h starting at 0.
  /// </summary>
  internal static int HashGuardInputRecord(IEqualityComparer comp, Melronor.Ir.GuardInputRecord @this, Unit unitVar) {
    int a = 0;
    int b = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardHint);
    // With a = 0 the shifts add nothing, so for a GuardHint hash of 5 this first step gives c =
    // -1640531527 + 5.
    int c = (int)(-1640531527 + (b + ((a << 6) + (a >> 2))));
    int d = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardAliasTarget);
    int e = (int)(-1640531527 + (d + ((c << 6) + (c >> 2))));
    // Booleans contribute 1 for true and 0 for false before being mixed in.
    int f = (int)((@this.GuardReferenced ? 1 : 0));
    int g = (int)(-1640531527 + (f + ((e << 6) + (e >> 2))));
    int h = (int)((@this.GuardWritable ? 1 : 0));
    int i = (int)(-1640531527 + (h + ((g << 6) + (g >> 2))));
    int j = (int)((@this.GuardAssumed ? 1 : 0));
    int k = (int)(-1640531527 + (j + ((i << 6) + (i >> 2))));
    int l = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardValue);
    int m = (int)(-1640531527 + (l + ((k << 6) + (k >> 2))));
    int n = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardSource);
    int o = (int)(-1640531527 + (n + ((m << 6) + (m >> 2))));
    int p = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardDeclaredType);
    int q = (int)(-1640531527 + (p + ((o << 6) + (o >> 2))));
    int r = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardCategory);
    int s = (int)(-1640531527 + (r + ((q << 6) + (q >> 2))));
    // GuardShortName and GuardName are folded in last, after GuardCategory, so the field order of
    // the fold sets the final value.
    int t = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardShortName);
    int u = (int)(-1640531527 + (t + ((s << 6) + (s >> 2))));
    int v = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardName);
    int w = (int)(-1640531527 + (v + ((u << 6) + (u >> 2))));
    return w;
  }
  /// <summary>
  /// Checks GuardCategory, GuardDeclaredType and GuardSource with string.Equals, GuardValue with
  /// comp, the three flags, GuardAliasTarget with comp, and finally GuardHint, in that order. It
  /// returns false at the first mismatch.
  /// </summary>
  internal static bool EqualsGuardInputRecordWith(Melronor.Ir.GuardInputRecord @this, Melronor.Ir.GuardInputRecord obj, IEqualityComparer comp, Unit unitVar) {
    // string.Equals is ordinal and case-sensitive, and two nulls count as equal.
    int b = string.Equals(@this.GuardCategory, obj.GuardCategory) ? 0 : 1;
    if (b == 0) {
      int c = string.Equals(@this.GuardDeclaredType, obj.GuardDeclaredType) ? 0 : 1;
      if (c == 0) {
        int d = string.Equals(@this.GuardSource, obj.GuardSource) ? 0 : 1;
        if (d == 0) {
          int e = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardValue, obj.GuardValue) ? 0 : 1;
          if (e == 0) {
            int f = @this.GuardAssumed == obj.GuardAssumed ? 0 : 1;
            if (f == 0) {
              int g = @this.GuardWritable == obj.GuardWritable ? 0 : 1;
              if (g == 0) {
                int h = @this.GuardReferenced == obj.GuardReferenced ? 0 : 1;
                if (h == 0) {
                  int i = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardAliasTarget, obj.GuardAliasTarget) ? 0 : 1;
                  if (i == 0) {
                    return string.Equals(@this.GuardHint, obj.GuardHint);
                  } else {
                    return false;
                  }
                } else {
                  return false;
                }
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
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
  /// <summary>
  /// Checks GuardShortName first, then the same fields as EqualsGuardInputRecordWith in the same
  /// order, all with F# ER equality, and returns false at the first difference.
  /// </summary>
  internal static bool EqualsGuardInputRecord(Melronor.Ir.GuardInputRecord @this, Melronor.Ir.GuardInputRecord obj, Unit unitVar) {
    // ER equality is F#'s equivalence-relation mode, in which a NaN float counts as equal to
    // itself, so any NaN inside these fields does not break reflexivity.
    int a = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardShortName, obj.GuardShortName) ? 0 : 1;
    if (a == 0) {
      int b = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardCategory, obj.GuardCategory) ? 0 : 1;
      if (b == 0) {
        int c = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardDeclaredType, obj.GuardDeclaredType) ? 0 : 1;
        if (c == 0) {
          int d = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardSource, obj.GuardSource) ? 0 : 1;
          if (d == 0) {
            int e = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardValue, obj.GuardValue) ? 0 : 1;
            if (e == 0) {
              int f = @this.GuardAssumed == obj.GuardAssumed ? 0 : 1;
              if (f == 0) {
                int g = @this.GuardWritable == obj.GuardWritable ? 0 : 1;
                if (g == 0) {
                  int h = @this.GuardReferenced == obj.GuardReferenced ? 0 : 1;
                  if (h == 0) {
                    int i = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardAliasTarget, obj.GuardAliasTarget) ? 0 : 1;
                    if (i == 0) {
                      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardHint, obj.GuardHint);
                    } else {
                      return false;
                    }
                  } else {
                    return false;
                  }
                } else {
                  return false;
                }
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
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
  /// <summary>
  /// Hashes a GuardEnvironment with the same shift-and-add fold, starting from 0. The fields go
  /// from GuardPrograms through GuardIr, each hashed with the caller's comparer.
  /// </summary>
  internal static int HashGuardEnvironment(IEqualityComparer comp, Melronor.Ir.GuardEnvironment @this, Unit unitVar) {
    int a = 0;
    int b = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardPrograms);
    int c = (int)(-1640531527 + (b + ((a << 6) + (a >> 2))));
    int d = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardHints);
    int e = (int)(-1640531527 + (d + ((c << 6) + (c >> 2))));
    int f = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardInputs);
    int g = (int)(-1640531527 + (f + ((e << 6) + (e >> 2))));
    int h = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardTokenInitial);
    int i = (int)(-1640531527 + (h + ((g << 6) + (g >> 2))));
    int j = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardNotApplicableTokenFields);
    int k = (int)(-1640531527 + (j + ((i << 6) + (i >> 2))));
    int l = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardDynamicTokenFields);
    int m = (int)(-1640531527 + (l + ((k << 6) + (k >> 2))));
    int n = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardWorkAliases);
    int o = (int)(-1640531527 + (n + ((m << 6) + (m >> 2))));
    int p = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardStatics);
    int q = (int)(-1640531527 + (p + ((o << 6) + (o >> 2))));
    int r = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardProductFields);
    int s = (int)(-1640531527 + (r + ((q << 6) + (q >> 2))));
    int t = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardBindings);
    int u = (int)(-1640531527 + (t + ((s << 6) + (s >> 2))));
    int v = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GuardIr);
    int w = (int)(-1640531527 + (v + ((u << 6) + (u >> 2))));
    return w;
  }
  /// <summary>
  /// Checks GuardStatics, GuardWorkAliases, the two token-field sets, GuardTokenInitial,
  /// GuardInputs, GuardHints and GuardPrograms in that order, using comp throughout. It returns
  /// false at the first mismatch.
  /// </summary>
  internal static bool EqualsGuardEnvironmentWith(Melronor.Ir.GuardEnvironment @this, Melronor.Ir.GuardEnvironment obj, IEqualityComparer comp, Unit unitVar) {
    int a = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardStatics, obj.GuardStatics) ? 0 : 1;
    if (a == 0) {
      int b = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardWorkAliases, obj.GuardWorkAliases) ? 0 : 1;
      if (b == 0) {
        int c = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardDynamicTokenFields, obj.GuardDynamicTokenFields) ? 0 : 1;
        if (c == 0) {
          int d = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardNotApplicableTokenFields, obj.GuardNotApplicableTokenFields) ? 0 : 1;
          if (d == 0) {
            int e = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardTokenInitial, obj.GuardTokenInitial) ? 0 : 1;
            if (e == 0) {
              FSharpList<Melronor.Ir.GuardInputRecord> f = @this.GuardInputs;
              FSharpList<Melronor.Ir.GuardInputRecord> g = obj.GuardInputs;
              // The F# list's own Equals compares the GuardInputRecord elements one by one with
              // comp, so lists of different lengths are unequal.
              int h = f.Equals((object)g, comp) ? 0 : 1;
              if (h == 0) {
                int i = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardHints, obj.GuardHints) ? 0 : 1;
                if (i == 0) {
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GuardPrograms, obj.GuardPrograms);
                } else {
                  return false;
                }
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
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
  /// <summary>
  /// Uses ER equality. It first checks GuardBindings and GuardProductFields, then the same fields
  /// as EqualsGuardEnvironmentWith in the same order, returning false at the first mismatch.
  /// </summary>
  internal static bool EqualsGuardEnvironment(Melronor.Ir.GuardEnvironment @this, Melronor.Ir.GuardEnvironment obj, Unit unitVar) {
    int b = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardBindings, obj.GuardBindings) ? 0 : 1;
    if (b == 0) {
      int c = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardProductFields, obj.GuardProductFields) ? 0 : 1;
      if (c == 0) {
        int d = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardStatics, obj.GuardStatics) ? 0 : 1;
        if (d == 0) {
          int e = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardWorkAliases, obj.GuardWorkAliases) ? 0 : 1;
          if (e == 0) {
            int f = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardDynamicTokenFields, obj.GuardDynamicTokenFields) ? 0 : 1;
            if (f == 0) {
              int g = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardNotApplicableTokenFields, obj.GuardNotApplicableTokenFields) ? 0 : 1;
              if (g == 0) {
                int h = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardTokenInitial, obj.GuardTokenInitial) ? 0 : 1;
                if (h == 0) {
                  int i = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardInputs, obj.GuardInputs) ? 0 : 1;
                  if (i == 0) {
                    int j = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardHints, obj.GuardHints) ? 0 : 1;
                    if (j == 0) {
                      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GuardPrograms, obj.GuardPrograms);
                    } else {
                      return false;
                    }
                  } else {
                    return false;
                  }
                } else {
                  return false;
                }
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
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
  /// <summary>
  /// Runs once, before the first use of any ProjectStartup member. The assignment order matters
  /// only for the JSON options, whose encoder must be set before the shared instance is published.
  /// </summary>
  static ProjectStartup() {
    // Singleline only changes how '.' matches, and this pattern has no '.', so the option does not
    // change what it matches.
    LiteralAttrsRegex = new Regex("^\\s*(?<literal>[^{]*?)\\s*\\{(?<attrs>[^}]*)\\}\\s*$", RegexOptions.Singleline);
    JsonOptions = new JsonSerializerOptions();
    // JsonSerializerOptions rejects property changes once it has been used for serialization, so
    // the encoder has to be set before anything serializes with cachedJson.
    Melronor.Ir.ClosedInitialGuard.cachedJson.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
    // RelaxedJsonOptions is the same instance as ClosedInitialGuard.cachedJson, not a copy, so changes to
    // either are seen by both.
    RelaxedJsonOptions = Melronor.Ir.ClosedInitialGuard.cachedJson;
    // The tables are created empty. Entries are added elsewhere, one per project instance.
    IndexCache = new ConditionalWeakTable<Melronor.Ir.ControlProjectIr, Tuple<Object, Dictionary<string, int>, Dictionary<long, int>>>();
    GuardEnvironmentCache = new ConditionalWeakTable<Melronor.Ir.ControlProjectIr, Melronor.Ir.GuardEnvironment>();
    // The range regexes come from ClosedInitialGuard.rangeAttribute, so any change to that helper
    // changes both patterns.
    MinRangeRegex = Melronor.Ir.ClosedInitialGuard.rangeAttribute("min");
    MaxRangeRegex = Melronor.Ir.ClosedInitialGuard.rangeAttribute("max");
    ForkWriteCache = new ConditionalWeakTable<Melronor.Ir.ControlProjectIr, Tuple<FSharpOption<Tuple<string, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string>>, FSharpList<Melronor.Ir.ForkWriteTrack>>>();
    // This table holds only a ref cell per project. Updating the cell's contents changes the
    // stored failure without touching the table.
    FailureCache = new ConditionalWeakTable<Melronor.Ir.ControlProjectIr, FSharpRef<FSharpOption<Exception>>>();
  }
}
