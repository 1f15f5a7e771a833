/*
 * Holds one immutable call record of fifteen fields and gives it value semantics, so equality,
 * hashing and ordering look at every field instead of at reference identity. The constructor
 * stores its arguments, read-only properties expose them, and ToString prints them with F#
 * structured formatting. Ordering walks the fields in declaration order and stops at the first
 * difference, so id decides first and predecessorCallIds decides last. Hashing folds the same
 * fields in reverse order. The overloads that take a comparer pass it down to the array and range
 * fields, while strings and scalars are always handled the same way.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Core {
  /// <summary>
  /// The F# record mapping, together with the numbered CompilationMapping on each property, gives
  /// reflection-based F# tooling the fields in the same order that the constructor and the
  /// comparison chain use.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class AuthoringCall : IEquatable<AuthoringCall>, IComparable<AuthoringCall>, IComparable, IStructuralEquatable, IStructuralComparable {
    /// <summary>
    /// Each backing field is hidden from the debugger, so watch windows show only the matching
    /// public property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _id;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _target;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _label;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _workId;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _apiName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool _reuseCompleted;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int _order;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int _group;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _relation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _when;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _while;
    /// <summary>
    /// Compared, equated and hashed structurally through F# generic helpers, so two distinct arrays
    /// with equal contents make equal records.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal AuthoringInterlock[] _interlocks;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal AuthoringRange _sourceRange;
    /// <summary>
    /// The property returns this same array, so writing into it later changes this instance's
    /// equality, ordering and hash code. That can lose an entry already placed in a hash set or
    /// sorted collection.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int[] _predecessorCallIndices;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string[] _predecessorCallIds;
    /// <summary>
    /// Keeps public and non-public fields and properties of this type from being removed by the
    /// .NET trimmer, so reflection-based printing and serialization still find them.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringCall))]
    public AuthoringCall(string id, string target, string label, string workId, string apiName, bool reuseCompleted, int order, int group, string relation, string @when, string @while, AuthoringInterlock[] interlocks, AuthoringRange sourceRange, int[] predecessorCallIndices, string[] predecessorCallIds) {
      // Every argument is stored exactly as given, with no validation; null strings are allowed
      // and are handled by the null-aware string calls in comparison, equality and hashing.
      this._id = id;
      this._target = target;
      this._label = label;
      this._workId = workId;
      this._apiName = apiName;
      this._reuseCompleted = reuseCompleted;
      this._order = order;
      this._group = group;
      this._relation = relation;
      this._when = @when;
      this._while = @while;
      // Arrays are kept by reference, not copied, so the caller and this record share them.
      this._interlocks = interlocks;
      this._sourceRange = sourceRange;
      this._predecessorCallIndices = predecessorCallIndices;
      this._predecessorCallIds = predecessorCallIds;
    }
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string id {
      [DebuggerNonUserCode]
      get { return this._id; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string target {
      [DebuggerNonUserCode]
      get { return this._target; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string label {
      [DebuggerNonUserCode]
      get { return this._label; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string workId {
      [DebuggerNonUserCode]
      get { return this._workId; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string apiName {
      [DebuggerNonUserCode]
      get { return this._apiName; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public bool reuseCompleted {
      [DebuggerNonUserCode]
      get { return this._reuseCompleted; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public int order {
      [DebuggerNonUserCode]
      get { return this._order; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public int group {
      [DebuggerNonUserCode]
      get { return this._group; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string relation {
      [DebuggerNonUserCode]
      get { return this._relation; }
    }
    /// <summary>
    /// The @ prefix lets the keyword be used as a member name. C# callers can write x.when, but
    /// they must write x.@while for the next property, because while is a reserved word.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string @when {
      [DebuggerNonUserCode]
      get { return this._when; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public string @while {
      [DebuggerNonUserCode]
      get { return this._while; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public AuthoringInterlock[] interlocks {
      [DebuggerNonUserCode]
      get { return this._interlocks; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public AuthoringRange sourceRange {
      [DebuggerNonUserCode]
      get { return this._sourceRange; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public int[] predecessorCallIndices {
      [DebuggerNonUserCode]
      get { return this._predecessorCallIndices; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public string[] predecessorCallIds {
      [DebuggerNonUserCode]
      get { return this._predecessorCallIds; }
    }
    /// <summary>
    /// Formats the whole record with the F# "%+A" structured printer, so the text lists the field
    /// values instead of only the type name.
    /// </summary>
    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AuthoringCall, string>>(new PrintfFormat<FSharpFunc<AuthoringCall, string>, Unit, string, string, AuthoringCall>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Orders two records field by field in declaration order and returns as soon as one field
    /// differs. A null argument sorts before any instance.
    /// </summary>
    public int CompareTo(AuthoringCall obj) {
      if (this == null) {
        return obj == null ? 0 : -1;
      }
      else if (obj == null) {
        // A non-null instance always sorts after null, which keeps null first in a sorted
        // sequence.
        return 1;
      }
      else {
        int idCmp;
        // Ordinal comparison goes by UTF-16 code units, without culture or case folding, and puts
        // null before any string. For example, "B" sorts before "a" because 66 is less than 97.
        idCmp = string.CompareOrdinal(this._id, obj._id);
        // The value from CompareOrdinal is returned with its magnitude intact rather than turned
        // into -1 or 1, so callers must test only its sign.
        if (idCmp < 0) {
          return idCmp;
        }
        else if (0 < idCmp) {
          return idCmp;
        }
        else {
          int targetCmp;
          targetCmp = string.CompareOrdinal(this._target, obj._target);
          if (targetCmp < 0) {
            return targetCmp;
          }
          else if (0 < targetCmp) {
            return targetCmp;
          }
          else {
            int labelCmp;
            labelCmp = string.CompareOrdinal(this._label, obj._label);
            if (labelCmp < 0) {
              return labelCmp;
            }
            else if (0 < labelCmp) {
              return labelCmp;
            }
            else {
              int workIdCmp;
              workIdCmp = string.CompareOrdinal(this._workId, obj._workId);
              if (workIdCmp < 0) {
                return workIdCmp;
              }
              else if (0 < workIdCmp) {
                return workIdCmp;
              }
              else {
                int apiNameCmp;
                apiNameCmp = string.CompareOrdinal(this._apiName, obj._apiName);
                if (apiNameCmp < 0) {
                  return apiNameCmp;
                }
                else if (0 < apiNameCmp) {
                  return apiNameCmp;
                }
                else {
                  int reuseCmp;
                  // Maps false to 0 and true to 1, so false sorts first. For example, false
                  // against true gives 0 - 1 = -1.
                  reuseCmp = (this._reuseCompleted ? 1 : 0) - (obj._reuseCompleted ? 1 : 0);
                  if (reuseCmp < 0) {
                    return reuseCmp;
                  }
                  else if (0 < reuseCmp) {
                    return reuseCmp;
                  }
                  else {
                    int orderCmp;
                    // Two boolean tests give -1, 0 or 1 without subtracting the ints. Plain order
                    // - other.order would overflow for int.MinValue against 1 and come out
                    // positive, whereas here it gives 0 - 1 = -1.
                    orderCmp = (this._order > obj._order ? 1 : 0) - (this._order < obj._order ? 1 : 0);
                    if (orderCmp < 0) {
                      return orderCmp;
                    }
                    else if (0 < orderCmp) {
                      return orderCmp;
                    }
                    else {
                      int groupCmp;
                      // Same overflow-free sign test as for order, applied to group.
                      groupCmp = (this._group > obj._group ? 1 : 0) - (this._group < obj._group ? 1 : 0);
                      if (groupCmp < 0) {
                        return groupCmp;
                      }
                      else if (0 < groupCmp) {
                        return groupCmp;
                      }
                      else {
                        int relationCmp;
                        relationCmp = string.CompareOrdinal(this._relation, obj._relation);
                        if (relationCmp < 0) {
                          return relationCmp;
                        }
                        else if (0 < relationCmp) {
                          return relationCmp;
                        }
                        else {
                          int whenCmp;
                          whenCmp = string.CompareOrdinal(this._when, obj._when);
                          if (whenCmp < 0) {
                            return whenCmp;
                          }
                          else if (0 < whenCmp) {
                            return whenCmp;
                          }
                          else {
                            int whileCmp;
                            whileCmp = string.CompareOrdinal(this._while, obj._while);
                            if (whileCmp < 0) {
                              return whileCmp;
                            }
                            else if (0 < whileCmp) {
                              return whileCmp;
                            }
                            else {
                              int interlocksCmp;
                              // Arrays are compared by content through the F# generic comparer,
                              // never by reference.
                              interlocksCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<AuthoringInterlock[]>(LanguagePrimitives.GenericComparer, this._interlocks, obj._interlocks);
                              if (interlocksCmp < 0) {
                                return interlocksCmp;
                              }
                              else if (0 < interlocksCmp) {
                                return interlocksCmp;
                              }
                              else {
                                // The range field receives the same generic comparer, so its own
                                // nested fields follow the same rules as the arrays here.
                                var comparer = LanguagePrimitives.GenericComparer;
                                int rangeCmp;
                                rangeCmp = this._sourceRange.CompareTo(obj._sourceRange, comparer);
                                if (rangeCmp < 0) {
                                  return rangeCmp;
                                }
                                else if (0 < rangeCmp) {
                                  return rangeCmp;
                                }
                                else {
                                  int indicesCmp;
                                  // The index list breaks ties only after every scalar, string and
                                  // range field has come out equal.
                                  indicesCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<int[]>(LanguagePrimitives.GenericComparer, this._predecessorCallIndices, obj._predecessorCallIndices);
                                  if (indicesCmp < 0) {
                                    return indicesCmp;
                                  }
                                  else if (0 < indicesCmp) {
                                    return indicesCmp;
                                  }
                                  else {
                                    // This is the last field, so its result is returned directly,
                                    // and 0 here means every field matched.
                                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, this._predecessorCallIds, obj._predecessorCallIds);
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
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
    /// Casts directly, so an argument of another type throws InvalidCastException. A null argument
    /// casts to null and sorts this instance after it, returning 1.
    /// </summary>
    public int CompareTo(object obj) {
      return CompareTo((AuthoringCall)obj);
    }
    /// <summary>
    /// Same chain as the typed CompareTo, except that the caller's comparer is used for the
    /// interlocks, range and both predecessor arrays. Strings stay ordinal and the bool and ints
    /// stay numeric whatever comparer is passed.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      // Throws InvalidCastException for a non-null argument of another type before any field is
      // read.
      var other = (AuthoringCall)obj;
      if (this == null) {
        return obj == null ? 0 : -1;
      }
      else {
        // Null sorts before any instance, as in the typed overload.
        if (other == null) {
          return 1;
        }
        else {
          int idCmp;
          idCmp = string.CompareOrdinal(this._id, other._id);
          if (idCmp < 0) {
            return idCmp;
          }
          else if (0 < idCmp) {
            return idCmp;
          }
          else {
            int targetCmp;
            targetCmp = string.CompareOrdinal(this._target, other._target);
            if (targetCmp < 0) {
              return targetCmp;
            }
            else if (0 < targetCmp) {
              return targetCmp;
            }
            else {
              int labelCmp;
              labelCmp = string.CompareOrdinal(this._label, other._label);
              if (labelCmp < 0) {
                return labelCmp;
              }
              else if (0 < labelCmp) {
                return labelCmp;
              }
              else {
                int workIdCmp;
                workIdCmp = string.CompareOrdinal(this._workId, other._workId);
                if (workIdCmp < 0) {
                  return workIdCmp;
                }
                else if (0 < workIdCmp) {
                  return workIdCmp;
                }
                else {
                  int apiNameCmp;
                  apiNameCmp = string.CompareOrdinal(this._apiName, other._apiName);
                  if (apiNameCmp < 0) {
                    return apiNameCmp;
                  }
                  else if (0 < apiNameCmp) {
                    return apiNameCmp;
                  }
                  else {
                    int reuseCmp;
                    reuseCmp = (this._reuseCompleted ? 1 : 0) - (other._reuseCompleted ? 1 : 0);
                    if (reuseCmp < 0) {
                      return reuseCmp;
                    }
                    else if (0 < reuseCmp) {
                      return reuseCmp;
                    }
                    else {
                      int orderCmp;
                      orderCmp = (this._order > other._order ? 1 : 0) - (this._order < other._order ? 1 : 0);
                      if (orderCmp < 0) {
                        return orderCmp;
                      }
                      else if (0 < orderCmp) {
                        return orderCmp;
                      }
                      else {
                        int groupCmp;
                        groupCmp = (this._group > other._group ? 1 : 0) - (this._group < other._group ? 1 : 0);
                        if (groupCmp < 0) {
                          return groupCmp;
                        }
                        else if (0 < groupCmp) {
                          return groupCmp;
                        }
                        else {
                          int relationCmp;
                          relationCmp = string.CompareOrdinal(this._relation, other._relation);
                          if (relationCmp < 0) {
                            return relationCmp;
                          }
                          else if (0 < relationCmp) {
                            return relationCmp;
                          }
                          else {
                            int whenCmp;
                            whenCmp = string.CompareOrdinal(this._when, other._when);
                            if (whenCmp < 0) {
                              return whenCmp;
                            }
                            else if (0 < whenCmp) {
                              return whenCmp;
                            }
                            else {
                              int whileCmp;
                              whileCmp = string.CompareOrdinal(this._while, other._while);
                              if (whileCmp < 0) {
                                return whileCmp;
                              }
                              else if (0 < whileCmp) {
                                return whileCmp;
                              }
                              else {
                                int interlocksCmp;
                                interlocksCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<AuthoringInterlock[]>(comp, this._interlocks, other._interlocks);
                                if (interlocksCmp < 0) {
                                  return interlocksCmp;
                                }
                                else if (0 < interlocksCmp) {
                                  return interlocksCmp;
                                }
                                else {
                                  int rangeCmp;
                                  rangeCmp = this._sourceRange.CompareTo(other._sourceRange, comp);
                                  if (rangeCmp < 0) {
                                    return rangeCmp;
                                  }
                                  else if (0 < rangeCmp) {
                                    return rangeCmp;
                                  }
                                  else {
                                    int indicesCmp;
                                    indicesCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<int[]>(comp, this._predecessorCallIndices, other._predecessorCallIndices);
                                    if (indicesCmp < 0) {
                                      return indicesCmp;
                                    }
                                    else if (0 < indicesCmp) {
                                      return indicesCmp;
                                    }
                                    else {
                                      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this._predecessorCallIds, other._predecessorCallIds);
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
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
    /// Delegates to the comparer overload with F#'s generic equality comparer, so Equals(object)
    /// and GetHashCode give matching results for equal records.
    /// </summary>
    public sealed override int GetHashCode() {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Folds every field into one int, starting from 0 and going from predecessorCallIds back to
    /// id. Each step adds a fixed constant, the field's hash, and the running value shifted left 6
    /// plus shifted right 2.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this == null) {
        return 0;
      }
      else {
        int num;
        // Because the fold starts at 0, the first step gives the constant plus the
        // predecessorCallIds hash. Later, if num is 4, the shift part is (4 << 6) + (4 >> 2) = 256
        // + 1 = 257.
        num = 0;
        // Additions wrap silently on overflow, because C# arithmetic is unchecked by default, so
        // large sums simply wrap around.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, this._predecessorCallIds) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<int[]>(comp, this._predecessorCallIndices) + ((num << 6) + (num >> 2)));
        // The range hashes itself with the same comparer, which keeps its hash consistent with the
        // Equals overload that takes that comparer.
        num = -1640531527 + (this._sourceRange.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<AuthoringInterlock[]>(comp, this._interlocks) + ((num << 6) + (num >> 2)));
        // Strings use their own GetHashCode rather than the comparer, and a null string adds 0. On
        // .NET Core, string hashes are randomized per process, so the result is not stable across
        // runs.
        num = -1640531527 + ((this._while == null ? 0 : this._while.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((this._when == null ? 0 : this._when.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((this._relation == null ? 0 : this._relation.GetHashCode()) + ((num << 6) + (num >> 2)));
        // Ints are added as they are, so both negative and positive values take part.
        num = -1640531527 + (this._group + ((num << 6) + (num >> 2)));
        num = -1640531527 + (this._order + ((num << 6) + (num >> 2)));
        // The bool adds 0 or 1, matching the ordering's mapping of false and true.
        num = -1640531527 + ((this._reuseCompleted ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((this._apiName == null ? 0 : this._apiName.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((this._workId == null ? 0 : this._workId.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((this._label == null ? 0 : this._label.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((this._target == null ? 0 : this._target.GetHashCode()) + ((num << 6) + (num >> 2)));
        // id is folded last, so it goes through no further shifting before the value is returned.
        num = -1640531527 + ((this._id == null ? 0 : this._id.GetHashCode()) + ((num << 6) + (num >> 2)));
        return num;
      }
    }
    /// <summary>
    /// Checks field equality in declaration order and stops at the first mismatch. The comparer is
    /// used only for the arrays and the range.
    /// </summary>
    public bool Equals(AuthoringCall obj, IEqualityComparer comp) {
      if (this == null) {
        // Reached only when this is null. Two nulls count as equal.
        return obj == null;
      }
      else {
        // Static string.Equals is ordinal and null-aware, so two null strings match, while a null
        // and an empty string do not.
        return obj != null && string.Equals(this._id, obj._id) && (string.Equals(this._target, obj._target) && (string.Equals(this._label, obj._label) && (string.Equals(this._workId, obj._workId) && (string.Equals(this._apiName, obj._apiName) && (this._reuseCompleted == obj._reuseCompleted && (this._order == obj._order && (this._group == obj._group && (string.Equals(this._relation, obj._relation) && (string.Equals(this._when, obj._when) && (string.Equals(this._while, obj._while) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<AuthoringInterlock[]>(comp, this._interlocks, obj._interlocks) && (this._sourceRange.Equals(obj._sourceRange, comp) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<int[]>(comp, this._predecessorCallIndices, obj._predecessorCallIndices) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this._predecessorCallIds, obj._predecessorCallIds))))))))))))));
      }
    }
    /// <summary>
    /// Returns false for null or for any object that is not an AuthoringCall, so a mismatched type
    /// never throws here.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      var other = obj as AuthoringCall;
      if (other != null) {
        return Equals(other, comp);
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Same field-by-field test as the comparer overload, but the arrays go through F#'s
    /// equivalence-relation equality and the range through its own parameterless Equals.
    /// </summary>
    public bool Equals(AuthoringCall obj) {
      if (this == null) {
        return obj == null;
      }
      else {
        // The && chain stops at the first false, so cheap string and scalar tests run before the
        // array comparisons.
        return obj != null && string.Equals(this._id, obj._id) && (string.Equals(this._target, obj._target) && (string.Equals(this._label, obj._label) && (string.Equals(this._workId, obj._workId) && (string.Equals(this._apiName, obj._apiName) && (this._reuseCompleted == obj._reuseCompleted && (this._order == obj._order && (this._group == obj._group && (string.Equals(this._relation, obj._relation) && (string.Equals(this._when, obj._when) && (string.Equals(this._while, obj._while) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<AuthoringInterlock[]>(this._interlocks, obj._interlocks) && (this._sourceRange.Equals(obj._sourceRange) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int[]>(this._predecessorCallIndices, obj._predecessorCallIndices) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this._predecessorCallIds, obj._predecessorCallIds))))))))))))));
      }
    }
    /// <summary>
    /// Uses a safe cast with as, so null or a foreign type gives false. Any other argument goes to
    /// the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj) {
      var other = obj as AuthoringCall;
      if (other != null) {
        return Equals(other);
      }
      else {
        return false;
      }
    }
  }
}
