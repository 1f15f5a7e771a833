/*
 * Defines two immutable records. QualityResult carries a pass flag, an array of failed gates and a
 * map of named double metrics. GraphQualityConfig carries three double percentages. Both records
 * give value equality, hashing and ordering over their fields, and a non-null instance sorts after
 * null. QualityResult compares and hashes its own fields, while GraphQualityConfig only handles
 * nulls itself and passes the field comparison to Patterns.AddressQuality. The plain Equals
 * overloads treat two NaN doubles as equal; the comparer-based overloads either leave that to the
 * supplied comparer or use ==, under which NaN never matches.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.PlcReverse.Quality {
  /// <summary>
  /// Field order decides comparison: the pass flag first, then the failed gates, then the metrics.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class QualityResult : IEquatable<QualityResult>, IStructuralEquatable, IComparable<QualityResult>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool passed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Gate[] failedGates;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, double> metrics;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public bool Passed {
      [DebuggerNonUserCode]
      get { return passed; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public Gate[] FailedGates {
      [DebuggerNonUserCode]
      get { return failedGates; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpMap<string, double> Metrics {
      [DebuggerNonUserCode]
      get { return metrics; }
    }
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(QualityResult))]
    public QualityResult(bool passed, Gate[] failedGates, FSharpMap<string, double> metrics) {
      this.passed = passed;
      this.failedGates = failedGates;
      this.metrics = metrics;
    }
    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<QualityResult, string>, Unit, string, string, QualityResult>("%+A")).Invoke(this);
    }
    public int CompareTo(QualityResult obj) {
      if (this != null) {
        if (obj != null) {
          bool bl = passed;
          bool bl2 = obj.passed;
          // Booleans map to 0 or 1, so false sorts before true: false against true gives 0 - 1 =
          // -1.
          int num = (bl ? 1 : 0) - (bl2 ? 1 : 0);
          if (num < 0) {
            return num;
          }
          if (num > 0) {
            return num;
          }
          int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, failedGates, obj.failedGates);
          if (num2 < 0) {
            return num2;
          }
          if (num2 > 0) {
            return num2;
          }
          // The metric maps are compared only when the pass flags and gate arrays are already
          // equal.
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, metrics, obj.metrics);
        }
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }
    public int CompareTo(object obj) {
      return CompareTo((QualityResult)obj);
    }
    public int CompareTo(object obj, IComparer comp) {
      QualityResult qualityResult = (QualityResult)obj;
      if (this != null) {
        if (qualityResult != null) {
          bool bl = passed;
          bool bl2 = qualityResult.passed;
          int num = (bl ? 1 : 0) - (bl2 ? 1 : 0);
          if (num < 0) {
            return num;
          }
          if (num > 0) {
            return num;
          }
          // Same field order as the typed overload, but the arrays and maps are compared with the
          // caller's comparer.
          int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, failedGates, qualityResult.failedGates);
          if (num2 < 0) {
            return num2;
          }
          if (num2 > 0) {
            return num2;
          }
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, metrics, qualityResult.metrics);
        }
        return 1;
      }
      if (qualityResult != null) {
        return -1;
      }
      return 0;
    }
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        int num = 0;
        // Folds in metrics first, then failed gates, then the pass flag as 0 or 1, using the same
        // mixing step each time. A result with a different pass flag alone therefore differs only
        // by 1 in the final step.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, metrics) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, failedGates) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((passed ? 1 : 0) + ((num << 6) + (num >> 2)));
        return num;
      }
      return 0;
    }
    public sealed override int GetHashCode() {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public bool Equals(QualityResult obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null) {
          if (passed == obj.passed) {
            // Whether two NaN metric values count as equal depends on the comparer passed in.
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, failedGates, obj.failedGates)) {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, metrics, obj.metrics);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }
    public bool Equals(object obj, IEqualityComparer comp) {
      // A null or differently typed argument gives false.
      QualityResult qualityResult = obj as QualityResult;
      if (qualityResult != null) {
        return Equals(qualityResult, comp);
      }
      return false;
    }
    public bool Equals(QualityResult obj) {
      if (this != null) {
        if (obj != null) {
          if (passed == obj.passed) {
            // This equality treats NaN as equal to NaN, so two results whose metrics both hold NaN
            // under the same key are equal here.
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(failedGates, obj.failedGates)) {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(metrics, obj.metrics);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }
    public sealed override bool Equals(object obj) {
      QualityResult qualityResult = obj as QualityResult;
      if (qualityResult != null) {
        return Equals(qualityResult);
      }
      return false;
    }
  }

  /// <summary>
  /// No range check is made on the three percentages. Any double, including negative values or NaN,
  /// is stored as given.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class GraphQualityConfig : IEquatable<GraphQualityConfig>, IStructuralEquatable, IComparable<GraphQualityConfig>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double tooNoisyPct;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double addressOnlyPct;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double noEvidencePct;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public double TooNoisyPct {
      [DebuggerNonUserCode]
      get { return tooNoisyPct; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public double AddressOnlyPct {
      [DebuggerNonUserCode]
      get { return addressOnlyPct; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double NoEvidencePct {
      [DebuggerNonUserCode]
      get { return noEvidencePct; }
    }
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GraphQualityConfig))]
    public GraphQualityConfig(double tooNoisyPct, double addressOnlyPct, double noEvidencePct) {
      this.tooNoisyPct = tooNoisyPct;
      this.addressOnlyPct = addressOnlyPct;
      this.noEvidencePct = noEvidencePct;
    }
    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GraphQualityConfig, string>, Unit, string, string, GraphQualityConfig>("%+A")).Invoke(this);
    }
    public int CompareTo(GraphQualityConfig obj) {
      if (this != null) {
        if (obj != null) {
          // Field ordering is delegated to Patterns.AddressQuality.CompareQualityConfigs with null
          // as the third argument. Only the null cases are decided here.
          return Patterns.AddressQuality.CompareQualityConfigs(this, obj, null);
        }
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }
    public int CompareTo(object obj) {
      return CompareTo((GraphQualityConfig)obj);
    }
    public int CompareTo(object obj, IComparer comp) {
      GraphQualityConfig graphQualityConfig = (GraphQualityConfig)obj;
      if (this != null) {
        if (graphQualityConfig != null) {
          // The comparer-based path passes the caller's comparer through to
          // Patterns.AddressQuality.CompareQualityConfigsWith.
          return Patterns.AddressQuality.CompareQualityConfigsWith(comp, this, graphQualityConfig, null);
        }
        return 1;
      }
      if (graphQualityConfig != null) {
        return -1;
      }
      return 0;
    }
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        int num = 0;
        // Folds noEvidencePct first, then addressOnlyPct, then tooNoisyPct, which is the reverse
        // of declaration order.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, noEvidencePct) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, addressOnlyPct) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, tooNoisyPct) + ((num << 6) + (num >> 2)));
        return num;
      }
      return 0;
    }
    public sealed override int GetHashCode() {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public bool Equals(GraphQualityConfig obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null) {
          // Uses plain == on the doubles, so a NaN field never matches and a config holding NaN is
          // not equal to itself through this overload. 0.0 and -0.0 do match.
          if (tooNoisyPct == obj.tooNoisyPct) {
            if (addressOnlyPct == obj.addressOnlyPct) {
              return noEvidencePct == obj.noEvidencePct;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }
    public bool Equals(object obj, IEqualityComparer comp) {
      GraphQualityConfig graphQualityConfig = this;
      GraphQualityConfig graphQualityConfig2 = obj as GraphQualityConfig;
      if (graphQualityConfig2 != null) {
        // A null or non-GraphQualityConfig argument gives false.
        return graphQualityConfig.Equals(graphQualityConfig2, comp);
      }
      return false;
    }
    public bool Equals(GraphQualityConfig obj) {
      if (this != null) {
        if (obj != null) {
          double num = tooNoisyPct;
          double num2 = obj.tooNoisyPct;
          bool num3;
          // A field matches if the values are equal, or if both are NaN, since num != num holds
          // only for NaN. For example, NaN against NaN gives true, NaN against 5.0 gives false,
          // and 0.0 against -0.0 gives true.
          if (num == num2) {
            num3 = true;
          } else if (num != num) {
            num3 = !(num2 == num2);
          } else {
            num3 = false;
          }
          if (num3) {
            num = addressOnlyPct;
            num2 = obj.addressOnlyPct;
            bool flag;
            if (num == num2) {
              flag = true;
            } else if (num != num) {
              flag = !(num2 == num2);
            } else {
              flag = false;
            }
            if (flag) {
              num = noEvidencePct;
              num2 = obj.noEvidencePct;
              // The same NaN-aware rule decides the last field, and its result is the overall
              // answer.
              if (num == num2) {
                return true;
              }
              if (num != num) {
                return !(num2 == num2);
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }
    public sealed override bool Equals(object obj) {
      // Any other type, or null, is never equal to a config.
      GraphQualityConfig graphQualityConfig = obj as GraphQualityConfig;
      if (graphQualityConfig != null) {
        return Equals(graphQualityConfig);
      }
      return false;
    }
  }
}
