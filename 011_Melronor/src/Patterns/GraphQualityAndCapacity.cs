/*
 * Holds default quality thresholds, block-name and address patterns, a per-work capacity record,
 * and small graph helpers for a causal graph of stations, works, calls and arrows. estimate and
 * coverage each scan the graph's arrows for a ParGroup edge first; with none they return an empty
 * array or 0.0, and otherwise they hand the same arrow array on to the entry builder or the
 * capacity ratio. ArrowOrderComparer sorts arrows by falling confidence and then by stable text
 * and kind tie-breaks. stats counts calls across all stations and works, and counts arrows.
 * Read-only statics are set once in static constructors before first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Logic;


namespace Patterns {
  static class AddressQuality {
    /// <summary>
    /// Default thresholds, built in the static constructor from the three values 60, 50 and 50 in
    /// constructor argument order.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Melronor.PlcReverse.Quality.GraphQualityConfig DefaultQualityConfig;

    /// <summary>
    /// Immutable F# set of six block names; lookups use its ordered comparison, so matching is
    /// case-sensitive.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> SpecialBlockNames;

    /// <summary>
    /// Compiled and anchored at both ends, so the whole input string must match, not just a
    /// substring.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex ExtendedAddressRegex;

    /// <summary>
    /// Also compiled and anchored at both ends; the optional dotted suffix at the end accepts any
    /// run of word characters.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex StandardAddressRegex;

    /// <summary>
    /// Shared result with a false flag, a zero-length gate array and an empty map, reusable
    /// wherever no gates were evaluated.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Melronor.PlcReverse.Quality.QualityResult EmptyQualityResult;

    /// <summary>
    /// Not readonly, so unlike the fields above it can change after type initialization; it starts
    /// at zero.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int SequenceCounter;
    /// <summary>
    /// Orders two configs lexicographically by tooNoisyPct, then addressOnlyPct, then
    /// noEvidencePct, returning at the first field that differs. For example, (60,50,50) against
    /// (60,40,70) gives 1 from the second field, and the third is never read. The Unit argument is
    /// ignored.
    /// </summary>
    internal static int CompareQualityConfigs(Melronor.PlcReverse.Quality.GraphQualityConfig self, Melronor.PlcReverse.Quality.GraphQualityConfig obj, Unit unitVar) {
      int num = 0;
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      double num2 = self.tooNoisyPct;
      double num3 = obj.tooNoisyPct;
      if (num2 < num3) {
        num = -1;
      } else if (num2 > num3) {
        num = 1;
      } else if (num2 == num3) {
        num = 0;
      } else {
        // Reached only when none of <, > or == holds, which happens only when a NaN is involved;
        // the generic comparer then gives NaN a fixed place in the order.
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num2, num3);
      }
      if (num < 0) {
        return num;
      } else if (num > 0) {
        return num;
      } else {
        genericComparer = LanguagePrimitives.GenericComparer;
        num2 = self.addressOnlyPct;
        num3 = obj.addressOnlyPct;
        if (num2 < num3) {
          num = -1;
        } else if (num2 > num3) {
          num = 1;
        } else if (num2 == num3) {
          num = 0;
        } else {
          num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num2, num3);
        }
        int num4 = num;
        if (num4 < 0) {
          return num4;
        } else if (num4 > 0) {
          return num4;
        } else {
          genericComparer = LanguagePrimitives.GenericComparer;
          num2 = self.noEvidencePct;
          num3 = obj.noEvidencePct;
          if (num2 < num3) {
            return -1;
          } else if (num2 > num3) {
            return 1;
          } else if (num2 == num3) {
            return 0;
          } else {
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num2, num3);
          }
        }
      }
    }
    /// <summary>
    /// Same three-field lexicographic order as CompareQualityConfigs, except that the NaN fallback
    /// uses the caller's comparer instead of the default generic one.
    /// </summary>
    internal static int CompareQualityConfigsWith(IComparer comp, Melronor.PlcReverse.Quality.GraphQualityConfig self, Melronor.PlcReverse.Quality.GraphQualityConfig objTemp, Unit unitVar) {
      int num = 0;
      double num2 = self.tooNoisyPct;
      double num3 = objTemp.tooNoisyPct;
      if (num2 < num3) {
        num = -1;
      } else if (num2 > num3) {
        num = 1;
      } else if (num2 == num3) {
        num = 0;
      } else {
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3);
      }
      if (num < 0) {
        return num;
      } else if (num > 0) {
        return num;
      } else {
        num2 = self.addressOnlyPct;
        num3 = objTemp.addressOnlyPct;
        if (num2 < num3) {
          num = -1;
        } else if (num2 > num3) {
          num = 1;
        } else if (num2 == num3) {
          num = 0;
        } else {
          num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3);
        }
        int num4 = num;
        if (num4 < 0) {
          return num4;
        } else if (num4 > 0) {
          return num4;
        } else {
          num2 = self.noEvidencePct;
          num3 = objTemp.noEvidencePct;
          if (num2 < num3) {
            return -1;
          } else if (num2 > num3) {
            return 1;
          } else if (num2 == num3) {
            return 0;
          } else {
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3);
          }
        }
      }
    }
    /// <summary>
    /// Runs once before the first use of any static field here, so the config, name set, regexes
    /// and empty result are all ready before any read.
    /// </summary>
    static AddressQuality() {
      DefaultQualityConfig = new Melronor.PlcReverse.Quality.GraphQualityConfig(60.0, 50.0, 50.0);
      SpecialBlockNames = SetModule.OfArray<string>(new string[6] { "RungCausal", "Mutex", "ParGroup", "StartReset", "Reset", "CausalLogExtractor" });
      ExtendedAddressRegex = new Regex("^(U[0-9A-Fa-f]+\\\\G[0-9A-Fa-f]+(?:\\.[0-9A-Fa-f]{1,2})?|J[0-9A-Fa-f]+\\\\[A-Za-z]{1,2}[0-9A-Fa-f]+)$", RegexOptions.Compiled);
      StandardAddressRegex = new Regex("^(?:(?:CIO|H)\\d+(?:_\\d+)?|[WADTC]\\d+_\\d+|\\d+_\\d+)(?:\\.\\w+)?$", RegexOptions.Compiled);
      EmptyQualityResult = new Melronor.PlcReverse.Quality.QualityResult(false, new Melronor.PlcReverse.Quality.Gate[0], MapModule.Empty<string, double>());
    }
  }
}

namespace Melronor.PlcReverse.Graph {
  [RequireQualifiedAccess]
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class CapacityEstimator {
    /// <summary>
    /// Immutable pair of a work id and an integer capacity, with structural equality, hashing and
    /// ordering over both fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CapacityEntry: IEquatable<CapacityEntry>, IStructuralEquatable, IComparable<CapacityEntry>, IComparable, IStructuralComparable {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string workId;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int capacity;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string WorkId {
        [DebuggerNonUserCode]
        get {
          return this.workId;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public int Capacity {
        [DebuggerNonUserCode]
        get {
          return this.capacity;
        }
      }

      /// <summary>
      /// Stores both values as given; a null workId is allowed, and hashing treats it as 0.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CapacityEntry))]
      public CapacityEntry(string workId, int capacity) {
        this.workId = workId;
        this.capacity = capacity;
      }

      /// <summary>
      /// Uses F#'s structured %+A formatting, which prints both fields with their names.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CapacityEntry, string>>(new PrintfFormat<FSharpFunc<CapacityEntry, string>, Unit, string, string, CapacityEntry>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Ordinal string order on workId first, then capacity; a non-null entry sorts after null.
      /// For example, ("A",5) against ("B",1) gives a negative number because "A" is ordinally
      /// smaller, and capacity is never compared.
      /// </summary>
      public int CompareTo(CapacityEntry obj) {
        CapacityEntry x = this;
        if (x != null) {
          if (obj != null) {
            int num = 0;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            num = string.CompareOrdinal(this.workId, obj.workId);
            if (num < 0) {
              return num;
            } else if (num > 0) {
              return num;
            } else {
              genericComparer = LanguagePrimitives.GenericComparer;
              int num2 = this.capacity;
              int num3 = obj.capacity;
              // Gives -1, 0 or 1 without subtraction, so extreme values such as int.MinValue
              // against int.MaxValue cannot overflow into the wrong sign.
              return (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
            }
          } else {
            return 1;
          }
        } else if (obj != null) {
          return -1;
        } else {
          return 0;
        }
      }

      /// <summary>
      /// The cast throws InvalidCastException for a non-CapacityEntry argument; a null argument
      /// casts to null and so compares as greater.
      /// </summary>
      public int CompareTo(object obj) {
        CapacityEntry obj2 = (CapacityEntry)obj;
        return CompareTo(obj2);
      }

      /// <summary>
      /// Same ordering as CompareTo(CapacityEntry); the comparer argument is never used, since both
      /// fields are compared directly.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        CapacityEntry other = (CapacityEntry)obj;
        CapacityEntry x = this;
        if (x != null) {
          if ((CapacityEntry)obj != null) {
            int num = 0;
            string text = this.workId;
            CapacityEntry obj2 = other;
            num = string.CompareOrdinal(text, obj2.workId);
            if (num < 0) {
              return num;
            } else if (num > 0) {
              return num;
            } else {
              int num2 = this.capacity;
              CapacityEntry obj3 = other;
              int num3 = obj3.capacity;
              return (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
            }
          } else {
            return 1;
          }
        } else if ((CapacityEntry)obj != null) {
          return -1;
        } else {
          return 0;
        }
      }

      /// <summary>
      /// Folds capacity and then workId's hash into an accumulator with a shift-and-add mix, so
      /// equal entries always hash alike; the comparer argument is not used.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        CapacityEntry x = this;
        if (x != null) {
          int num = 0;
          num = -1640531527 + (this.capacity + ((num << 6) + (num >> 2)));
          int num2 = -1640531527;
          string text = this.workId;
          num = num2 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        } else {
          return 0;
        }
      }

      /// <summary>
      /// Delegates to the structural hash, keeping it consistent with Equals so entries work as
      /// dictionary and set keys.
      /// </summary>
      public override sealed int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Equal only when the workId strings match under ordinal equality and the capacities are
      /// identical; the comparer argument is not used.
      /// </summary>
      public Boolean Equals(CapacityEntry obj, IEqualityComparer comp) {
        CapacityEntry x = this;
        if (x != null) {
          if (obj != null) {
            CapacityEntry x2 = this;
            string text = x2.workId;
            string x3 = obj.workId;
            if (string.Equals(text, x3)) {
              CapacityEntry x4 = this;
              int num = x4.capacity;
              int num2 = obj.capacity;
              return num == num2;
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return !((CapacityEntry)obj != null);
        }
      }

      /// <summary>
      /// Returns false for null or any other type; otherwise it defers to the typed overload.
      /// </summary>
      public Boolean Equals(object obj, IEqualityComparer comp) {
        CapacityEntry x = this;
        CapacityEntry y = obj as CapacityEntry;
        if (y != null) {
          return x.Equals(y, comp);
        } else {
          return false;
        }
      }

      /// <summary>
      /// Same field-by-field test as the comparer overload, used by the non-generic Equals and by
      /// IEquatable callers.
      /// </summary>
      public Boolean Equals(CapacityEntry obj) {
        CapacityEntry x = this;
        if (x != null) {
          if (obj != null) {
            CapacityEntry x2 = this;
            string text = x2.workId;
            string x3 = obj.workId;
            if (string.Equals(text, x3)) {
              CapacityEntry x4 = this;
              int num = x4.capacity;
              int num2 = obj.capacity;
              return num == num2;
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return !((CapacityEntry)obj != null);
        }
      }

      /// <summary>
      /// A pattern test keeps Equals free of exceptions for null and foreign types, which simply
      /// give false.
      /// </summary>
      public override sealed Boolean Equals(object obj) {
        CapacityEntry y = obj as CapacityEntry;
        if (y != null) {
          return Equals(y);
        } else {
          return false;
        }
      }
    }

    /// <summary>
    /// Collects the distinct work ids that buildBitToWork maps from the source or target bit of any
    /// ParGroup edge, then divides the entry count by that count. For example, 6 entries and 4
    /// distinct ids give 1.5.
    /// </summary>
    internal static double ComputeCapacity(CausalGraph graph, CapacityEntry[] entries, Arrow[] edges, Unit unitVar) {
      Dictionary<string, string[]> dict = CapacityEstimator.buildBitToWork(graph);
      int num = 0;
      HashSet<string> hashSet;
      IEnumerator<Arrow> enumerator;
      // Sized to twice the edge count because each edge can add ids from both of its ends.
      hashSet = new HashSet<string>(edges.Length * 2);
      enumerator = ((IEnumerable<Arrow>)edges).GetEnumerator();
      try {
        string[] value;
        while (enumerator.MoveNext()) {
          Arrow e = enumerator.Current;
          // Only ParGroup edges add ids; edges of any other kind are skipped.
          if (e.KindCode.Equals(EdgeKind.ParGroup, LanguagePrimitives.GenericEqualityComparer)) {
            // Bits missing from the map add nothing, so an edge whose ends are both unmapped
            // leaves the set unchanged.
            if (dict.TryGetValue(e.SourceBit.bitText, out value)) {
              IEnumerator<string> enumerator2;
              enumerator2 = ((IEnumerable<string>)value).GetEnumerator();
              try {
                while (enumerator2.MoveNext()) {
                  string wid = enumerator2.Current;
                  hashSet.Add(wid);
                }
              } finally {
                if (enumerator2 != null) {
                  enumerator2.Dispose();
                }
              }
            }
            if (dict.TryGetValue(e.TargetBit.bitText, out value)) {
              IEnumerator<string> enumerator3;
              enumerator3 = ((IEnumerable<string>)value).GetEnumerator();
              try {
                while (enumerator3.MoveNext()) {
                  string wid2 = enumerator3.Current;
                  hashSet.Add(wid2);
                }
              } finally {
                if (enumerator3 != null) {
                  enumerator3.Dispose();
                }
              }
            }
          }
        }
      } finally {
        if (enumerator != null) {
          enumerator.Dispose();
        }
      }
      num = hashSet.Count;
      double m = entries.Length;
      double n;
      // The divisor is clamped to at least 1, so zero ids give the entry count itself rather than
      // a division by zero. For example, 6 entries and 0 ids give 6.0.
      if (1 < num) {
        n = (double)num;
      } else {
        n = 1.0;
      }
      return m / n;
    }

    /// <summary>
    /// Returns entries only for graphs that hold at least one ParGroup arrow, and an empty array
    /// otherwise. Throws ArgumentNullException, with parameter name "array", when the arrow array
    /// is null.
    /// </summary>
    public static CapacityEntry[] estimate(CausalGraph graph) {
      Arrow[] edges = graph.arrows;
      if (edges == null) {
        throw new ArgumentNullException("array");
      }
      bool exists = false;
      int i = 0;
      // Linear scan that stops at the first ParGroup arrow, so the cost is only as high as that
      // arrow's position.
      while (!exists && i < edges.Length) {
        Arrow edge = edges[i];
        exists = edge.KindCode.Equals(EdgeKind.ParGroup, LanguagePrimitives.GenericEqualityComparer);
        i = i + 1;
      }
      if (exists) {
        // Passes the already-read arrow array on, so the builder sees the same edges the check
        // just scanned.
        return CapacityEstimator.EstimateEntries(graph, edges, null);
      }
      return Array.Empty<CapacityEntry>();
    }

    /// <summary>
    /// Takes its two arguments separately, as the argument counts show. It yields 0.0 when no
    /// ParGroup arrow exists, and otherwise the ratio from ComputeCapacity. Null arrows throw as in
    /// estimate.
    /// </summary>
    [CompilationArgumentCounts(new int[] {1, 1})]
    public static double coverage(CausalGraph graph, CapacityEntry[] entries) {
      Arrow[] edges = graph.arrows;
      if (edges == null) {
        throw new ArgumentNullException("array");
      }
      bool exists = false;
      int i = 0;
      while (!exists && i < edges.Length) {
        Arrow edge = edges[i];
        exists = edge.KindCode.Equals(EdgeKind.ParGroup, LanguagePrimitives.GenericEqualityComparer);
        i = i + 1;
      }
      // The guard ensures the ratio is only computed when ParGroup edges exist, which keeps a
      // graph with none at 0.0 rather than at the raw entry count.
      if (exists) {
        return CapacityEstimator.ComputeCapacity(graph, entries, edges, null);
      }
      return 0.0;
    }
  }

  [RequireQualifiedAccess]
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class GraphReducer {
    /// <summary>
    /// True when the call's bit has the OUT address kind, compared with F# generic equality.
    /// </summary>
    internal static bool IsOutputCall(Call c) {
      return c.callBit.addressMode.Equals(Melronor.PlcReverse.Classifier.AddressKind.OUT, LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Maps union tags 1 to 4 onto themselves and every other tag onto 0, giving ArrowOrderComparer
    /// a plain integer for its last tie-break.
    /// </summary>
    internal static int EdgeKindIndex(EdgeKind k) {
      int result;
      switch (k.Tag) {
        case 1:
          result = 1;
          break;
        case 2:
          result = 2;
          break;
        case 3:
          result = 3;
          break;
        case 4:
          result = 4;
          break;
        default:
          result = 0;
          break;
      }
      return result;
    }

    /// <summary>
    /// Same OUT address-kind test as IsOutputCall.
    /// </summary>
    internal static bool IsOutputAddressCall(Call c) {
      return c.callBit.addressMode.Equals(Melronor.PlcReverse.Classifier.AddressKind.OUT, LanguagePrimitives.GenericEqualityComparer);
    }

    [Serializable]
    internal sealed class ArrowOrderComparer: OptimizedClosures.FSharpFunc<Arrow, Arrow, int> {
      internal static readonly ArrowOrderComparer Instance;

      [DebuggerNonUserCode]
      internal ArrowOrderComparer() {
      }

      /// <summary>
      /// Sorts by higher confidence first, then by ordinal source bit text, then target bit text,
      /// then edge-kind index. For example, confidence 0.9 comes before 0.5 whatever the bit texts,
      /// and two equal-confidence arrows from "A" fall back to comparing their targets.
      /// </summary>
      public override int Invoke(Arrow t1, Arrow t2) {
        // The operands are swapped on purpose, so the order is descending.
        int num = t2.ConfidenceLevel.CompareTo(t1.ConfidenceLevel);
        if (num == 0) {
          int num2 = string.CompareOrdinal(t1.SourceBit.bitText, t2.SourceBit.bitText);
          if (num2 == 0) {
            int num3 = string.CompareOrdinal(t1.TargetBit.bitText, t2.TargetBit.bitText);
            if (num3 == 0) {
              int num4 = GraphReducer.EdgeKindIndex(t1.KindCode);
              int num5 = GraphReducer.EdgeKindIndex(t2.KindCode);
              return num4.CompareTo(num5);
            } else {
              return num3;
            }
          } else {
            return num2;
          }
        } else {
          return num;
        }
      }

      static ArrowOrderComparer() {
        Instance = new ArrowOrderComparer();
      }
    }

    [Serializable]
    internal sealed class ModeFormatStage4A: FSharpFunc<ExtractionMode, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<ExtractionMode, string> Inner;

      [DebuggerNonUserCode]
      internal ModeFormatStage4A(FSharpFunc<ExtractionMode, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(ExtractionMode arg40) {
        return this.Inner.Invoke(arg40);
      }
    }

    [Serializable]
    internal sealed class ModeFormatStage3A: FSharpFunc<int, FSharpFunc<ExtractionMode, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<ExtractionMode, string>> Inner;

      [DebuggerNonUserCode]
      internal ModeFormatStage3A(FSharpFunc<int, FSharpFunc<ExtractionMode, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<ExtractionMode, string> Invoke(int arg30) {
        return new ModeFormatStage4A(this.Inner.Invoke(arg30));
      }
    }

    [Serializable]
    internal sealed class ModeFormatStage2A: FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>> Inner;

      [DebuggerNonUserCode]
      internal ModeFormatStage2A(FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<ExtractionMode, string>> Invoke(int arg20) {
        return new ModeFormatStage3A(this.Inner.Invoke(arg20));
      }
    }

    [Serializable]
    internal sealed class ModeFormatStage1A: FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>>> Inner;

      [DebuggerNonUserCode]
      internal ModeFormatStage1A(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>> Invoke(int arg10) {
        return new ModeFormatStage2A(this.Inner.Invoke(arg10));
      }
    }

    [Serializable]
    internal sealed class PairOrderComparer: FSharpFunc<Tuple<string, double>, int> {
      public string Label;
      public double Weight;

      [DebuggerNonUserCode]
      internal PairOrderComparer(string label, double weight) {
        this.Label = label;
        this.Weight = weight;
      }

      /// <summary>
      /// Compares the held weight against the argument's weight, then breaks ties by ordinal label.
      /// For example, held ("x",2.0) against ("y",1.0) gives 1, and held ("a",1.0) against
      /// ("b",1.0) gives a negative number.
      /// </summary>
      public override int Invoke(Tuple<string, double> tupledArg) {
        string text = tupledArg.Item1;
        double num = tupledArg.Item2;
        int num2 = this.Weight.CompareTo(num);
        if (num2 == 0) {
          return string.CompareOrdinal(this.Label, text);
        } else {
          return num2;
        }
      }
    }

    [Serializable]
    internal sealed class PairOrderComparerFactory: FSharpFunc<Tuple<string, double>, FSharpFunc<Tuple<string, double>, int>> {
      internal static readonly PairOrderComparerFactory Instance;

      [DebuggerNonUserCode]
      internal PairOrderComparerFactory() {
      }

      public override FSharpFunc<Tuple<string, double>, int> Invoke(Tuple<string, double> tupledArg) {
        string text = tupledArg.Item1;
        double num = tupledArg.Item2;
        return new PairOrderComparer(text, num);
      }

      static PairOrderComparerFactory() {
        Instance = new PairOrderComparerFactory();
      }
    }

    [Serializable]
    internal sealed class ModeFormatStage4B: FSharpFunc<ExtractionMode, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<ExtractionMode, string> Inner;

      [DebuggerNonUserCode]
      internal ModeFormatStage4B(FSharpFunc<ExtractionMode, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(ExtractionMode arg40) {
        return this.Inner.Invoke(arg40);
      }
    }

    [Serializable]
    internal sealed class ModeFormatStage3B: FSharpFunc<int, FSharpFunc<ExtractionMode, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<ExtractionMode, string>> Inner;

      [DebuggerNonUserCode]
      internal ModeFormatStage3B(FSharpFunc<int, FSharpFunc<ExtractionMode, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<ExtractionMode, string> Invoke(int arg30) {
        return new ModeFormatStage4B(this.Inner.Invoke(arg30));
      }
    }

    [Serializable]
    internal sealed class ModeFormatStage2B: FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>> Inner;

      [DebuggerNonUserCode]
      internal ModeFormatStage2B(FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<ExtractionMode, string>> Invoke(int arg20) {
        return new ModeFormatStage3B(this.Inner.Invoke(arg20));
      }
    }

    [Serializable]
    internal sealed class ModeFormatStage1B: FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>>> Inner;

      [DebuggerNonUserCode]
      internal ModeFormatStage1B(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<ExtractionMode, string>>> Invoke(int arg10) {
        return new ModeFormatStage2B(this.Inner.Invoke(arg10));
      }
    }
  }

  [RequireQualifiedAccess]
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class CausalGraphModule {
    /// <summary>
    /// Returns the total number of calls across every work of every station in the active system,
    /// paired with the arrow count. For example, two stations whose works hold 3, 2 and 4 calls
    /// give 9 calls. Null station, work or arrow arrays would throw.
    /// </summary>
    public static Tuple<int, int> stats(CausalGraph g) {
      int num = 0;
      Station[] stations = g.activeSystem.systemStations;
      int j = 0;
      while (true) {
        if (j < stations.Length) {
          Work[] works = stations[j].stationWorks;
          int k = 0;
          while (true) {
            if (k < works.Length) {
              Work work = works[k];
              // Adds each work's call count, so calls shared by several works are counted once per
              // work.
              num = num + work.workCalls.Length;
              k = k + 1;
              continue;
            }
            break;
          }
          j = j + 1;
          continue;
        }
        break;
      }
      // The arrow count is the array length, so it includes every edge kind.
      int num3 = g.arrows.Length;
      return new Tuple<int, int>(num, num3);
    }
  }
}
