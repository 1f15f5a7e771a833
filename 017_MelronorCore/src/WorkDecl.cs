/*
 * Holds one declaration of a unit of work as an F# record: identity, ordering, dimensions, timing,
 * action and sensing policies, optional guard expressions, interlocks, token operations, call and
 * I/O specs, a capability requirement, a candidate pool and a minted ID bundle. The constructor
 * copies all twenty-one arguments into fields that nothing else in this file writes, and each
 * public property just returns its field. Comparison, equality and hashing all visit the same
 * fields. CompareTo and Equals walk them in declaration order and stop at the first difference,
 * while GetHashCode folds them in reverse order. The overloads that take an IComparer or
 * IEqualityComparer pass it down into nested lists, options and policies, whereas the plain
 * overloads use F#'s generic comparer or ER equality.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace Melronor.Core {
  /// <summary>
  /// Serializable admits the type to .NET serialization, and the RecordType mapping lets F# code
  /// and reflection treat it as a record whose fields are the properties tagged with Field indices
  /// below.
  /// </summary>
  [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class WorkDecl : IEquatable<WorkDecl>, IStructuralEquatable, IComparable<WorkDecl>, IComparable, IStructuralComparable {
    /// <summary>
    /// Hiding each backing field from the debugger leaves only the matching public property
    /// visible, so every value shows once when inspecting an instance.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _uid;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _name;

    /// <summary>
    /// Third sort key after Uid and Name, so two declarations with equal Uid and Name order by this
    /// number.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int _declarationOrder;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<DimensionDecl> _dimensions;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool _initialFinished;

    /// <summary>
    /// DurationMs and DurationRaw are stored side by side, and both take part in comparison,
    /// equality and hashing. Two records with the same milliseconds but differently written raw
    /// text are therefore unequal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int _durationMs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _durationRaw;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ActionPolicy _action;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SensingPolicy _sensing;

    /// <summary>
    /// None when no expression is given. Absent and present options are ordered and hashed through
    /// F#'s generic comparison and hashing rather than plain string methods.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> _whenExpr;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> _skipWhenExpr;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> _whileExpr;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<InterlockDecl> _interlocks;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<TokenAssignOp> _tokenOps;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> _calls;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> _ioSpecs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> _callSpecs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CallBindingDecl> _callBindings;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> _requiredCapability;

    /// <summary>
    /// Last list compared and first list hashed, just after the ID bundle in hash order.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> _candidatePool;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Minted4IdBundle _mintedIds;

    /// <summary>
    /// The Field index gives this value's position in the record, from 0 for Uid to 20 for
    /// MintedIds. It matches the constructor's parameter order and the order in which CompareTo and
    /// Equals visit fields.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Uid {
      [DebuggerNonUserCode]
      get => _uid;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Name {
      [DebuggerNonUserCode]
      get => _name;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int DeclarationOrder {
      [DebuggerNonUserCode]
      get => _declarationOrder;
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpList<DimensionDecl> Dimensions {
      [DebuggerNonUserCode]
      get => _dimensions;
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public bool InitialFinished {
      [DebuggerNonUserCode]
      get => _initialFinished;
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public int DurationMs {
      [DebuggerNonUserCode]
      get => _durationMs;
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string DurationRaw {
      [DebuggerNonUserCode]
      get => _durationRaw;
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public ActionPolicy Action {
      [DebuggerNonUserCode]
      get => _action;
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public SensingPolicy Sensing {
      [DebuggerNonUserCode]
      get => _sensing;
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FSharpOption<string> WhenExpr {
      [DebuggerNonUserCode]
      get => _whenExpr;
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FSharpOption<string> SkipWhenExpr {
      [DebuggerNonUserCode]
      get => _skipWhenExpr;
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public FSharpOption<string> WhileExpr {
      [DebuggerNonUserCode]
      get => _whileExpr;
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public FSharpList<InterlockDecl> Interlocks {
      [DebuggerNonUserCode]
      get => _interlocks;
    }

    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public FSharpList<TokenAssignOp> TokenOps {
      [DebuggerNonUserCode]
      get => _tokenOps;
    }

    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public FSharpList<string> Calls {
      [DebuggerNonUserCode]
      get => _calls;
    }

    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public FSharpList<string> IoSpecs {
      [DebuggerNonUserCode]
      get => _ioSpecs;
    }

    [CompilationMapping(SourceConstructFlags.Field, 16)]
    public FSharpList<string> CallSpecs {
      [DebuggerNonUserCode]
      get => _callSpecs;
    }

    [CompilationMapping(SourceConstructFlags.Field, 17)]
    public FSharpList<CallBindingDecl> CallBindings {
      [DebuggerNonUserCode]
      get => _callBindings;
    }

    [CompilationMapping(SourceConstructFlags.Field, 18)]
    public FSharpOption<string> RequiredCapability {
      [DebuggerNonUserCode]
      get => _requiredCapability;
    }

    [CompilationMapping(SourceConstructFlags.Field, 19)]
    public FSharpList<string> CandidatePool {
      [DebuggerNonUserCode]
      get => _candidatePool;
    }

    [CompilationMapping(SourceConstructFlags.Field, 20)]
    public Minted4IdBundle MintedIds {
      [DebuggerNonUserCode]
      get => _mintedIds;
    }

    /// <summary>
    /// DynamicDependency keeps all fields and properties of WorkDecl from being trimmed away, so
    /// reflection-based formatting such as ToString's %A printer can still see them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkDecl))]
    public WorkDecl(string uid, string name, int declarationOrder, FSharpList<DimensionDecl> dimensions, bool initialFinished, int durationMs, string durationRaw, ActionPolicy action, SensingPolicy sensing, FSharpOption<string> whenExpr, FSharpOption<string> skipWhenExpr, FSharpOption<string> whileExpr, FSharpList<InterlockDecl> interlocks, FSharpList<TokenAssignOp> tokenOps, FSharpList<string> calls, FSharpList<string> ioSpecs, FSharpList<string> callSpecs, FSharpList<CallBindingDecl> callBindings, FSharpOption<string> requiredCapability, FSharpList<string> candidatePool, Minted4IdBundle mintedIds) {
      // Arguments are stored exactly as given, with no validation. A null list argument makes
      // CompareTo, Equals and GetHashCode throw NullReferenceException, because they call instance
      // methods on every list field.
      _uid = uid;
      _name = name;
      _declarationOrder = declarationOrder;
      _dimensions = dimensions;
      _initialFinished = initialFinished;
      _durationMs = durationMs;
      _durationRaw = durationRaw;
      _action = action;
      _sensing = sensing;
      _whenExpr = whenExpr;
      _skipWhenExpr = skipWhenExpr;
      _whileExpr = whileExpr;
      _interlocks = interlocks;
      _tokenOps = tokenOps;
      _calls = calls;
      _ioSpecs = ioSpecs;
      _callSpecs = callSpecs;
      _callBindings = callBindings;
      _requiredCapability = requiredCapability;
      _candidatePool = candidatePool;
      _mintedIds = mintedIds;
    }

    public override string ToString() {
      // Formats the record field by field with F#'s structured %A printer and returns the text
      // instead of writing it anywhere.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkDecl, string>>(new PrintfFormat<FSharpFunc<WorkDecl, string>, Unit, string, string, WorkDecl>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders two declarations lexicographically over all fields in declaration order and returns
    /// the first nonzero field result. Nested values use F#'s GenericComparer. Callers should test
    /// only the sign, since some branches return raw ordinal differences rather than -1 or 1.
    /// </summary>
    public int CompareTo(WorkDecl obj) {
      if (this != null) {
        if (obj != null) {
          int result;
          IComparer comp = LanguagePrimitives.GenericComparer;
          // Ordinal comparison works on UTF-16 code units and ignores culture. A null Uid sorts
          // before any non-null one, and two nulls compare equal.
          int num = string.CompareOrdinal(_uid, obj._uid);
          if (num < 0) {
            return num;
          }
          if (num > 0) {
            return num;
          }
          comp = LanguagePrimitives.GenericComparer;
          int num2 = string.CompareOrdinal(_name, obj._name);
          if (num2 < 0) {
            return num2;
          }
          if (num2 > 0) {
            return num2;
          }
          comp = LanguagePrimitives.GenericComparer;
          // The two-flag difference yields -1, 0 or 1 without subtracting the values. For 3 versus
          // 7 it gives 0 - 1 = -1. A plain subtraction such as int.MinValue - 1 would overflow.
          int num3 = (_declarationOrder > obj._declarationOrder ? 1 : 0) - (_declarationOrder < obj._declarationOrder ? 1 : 0);
          if (num3 < 0) {
            return num3;
          }
          if (num3 > 0) {
            return num3;
          }
          comp = LanguagePrimitives.GenericComparer;
          // Lists compare element by element with the comparer. When one list is a prefix of the
          // other, the shorter list sorts first.
          if ((result = _dimensions.CompareTo(obj._dimensions, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          comp = LanguagePrimitives.GenericComparer;
          bool flag = _initialFinished;
          bool flag2 = obj._initialFinished;
          // True counts as 1 and false as 0, so an instance with InitialFinished set sorts after
          // an otherwise equal one without it.
          int num4 = (flag ? 1 : 0) - (flag2 ? 1 : 0);
          if (num4 < 0) {
            return num4;
          }
          if (num4 > 0) {
            return num4;
          }
          comp = LanguagePrimitives.GenericComparer;
          // Same sign idea as for DeclarationOrder. A DurationMs of 1500 against 2000 gives 0 - 1
          // = -1, so the shorter duration sorts first before DurationRaw is even looked at.
          int num5 = (_durationMs > obj._durationMs ? 1 : 0) - (_durationMs < obj._durationMs ? 1 : 0);
          if (num5 < 0) {
            return num5;
          }
          if (num5 > 0) {
            return num5;
          }
          comp = LanguagePrimitives.GenericComparer;
          int num6 = string.CompareOrdinal(_durationRaw, obj._durationRaw);
          if (num6 < 0) {
            return num6;
          }
          if (num6 > 0) {
            return num6;
          }
          comp = LanguagePrimitives.GenericComparer;
          // Policies supply their own structural CompareTo, which receives the same generic
          // comparer so their nested values are ordered consistently.
          if ((result = _action.CompareTo(obj._action, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          comp = LanguagePrimitives.GenericComparer;
          if ((result = _sensing.CompareTo(obj._sensing, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          // Options go through F#'s generic comparison, which also handles None on either side
          // without a separate null check.
          int num7 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, _whenExpr, obj._whenExpr);
          if (num7 < 0) {
            return num7;
          }
          if (num7 > 0) {
            return num7;
          }
          int num8 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, _skipWhenExpr, obj._skipWhenExpr);
          if (num8 < 0) {
            return num8;
          }
          if (num8 > 0) {
            return num8;
          }
          int num9 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, _whileExpr, obj._whileExpr);
          if (num9 < 0) {
            return num9;
          }
          if (num9 > 0) {
            return num9;
          }
          comp = LanguagePrimitives.GenericComparer;
          if ((result = _interlocks.CompareTo(obj._interlocks, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          comp = LanguagePrimitives.GenericComparer;
          if ((result = _tokenOps.CompareTo(obj._tokenOps, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          comp = LanguagePrimitives.GenericComparer;
          if ((result = _calls.CompareTo(obj._calls, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          comp = LanguagePrimitives.GenericComparer;
          if ((result = _ioSpecs.CompareTo(obj._ioSpecs, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          comp = LanguagePrimitives.GenericComparer;
          if ((result = _callSpecs.CompareTo(obj._callSpecs, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          comp = LanguagePrimitives.GenericComparer;
          if ((result = _callBindings.CompareTo(obj._callBindings, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          int num10 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, _requiredCapability, obj._requiredCapability);
          if (num10 < 0) {
            return num10;
          }
          if (num10 > 0) {
            return num10;
          }
          comp = LanguagePrimitives.GenericComparer;
          if ((result = _candidatePool.CompareTo(obj._candidatePool, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          comp = LanguagePrimitives.GenericComparer;
          // The ID bundle is the final tie-breaker. It is compared through its own CompareTo
          // without a comparer, so a zero here means every field matched.
          return _mintedIds.CompareTo(obj._mintedIds);
        }
        // A non-null instance sorts after a null one.
        return 1;
      }
      // Reached only when this is null, where two nulls count as equal and null sorts first.
      if (obj == null) {
        return 0;
      }
      return -1;
    }

    /// <summary>
    /// The cast throws InvalidCastException for anything that is not a WorkDecl. A null argument
    /// passes the cast and yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return CompareTo((WorkDecl)obj);
    }

    /// <summary>
    /// Visits fields in the same order as the typed CompareTo, but hands the caller's comparer to
    /// lists, policies and options. That lets structural comparison with a custom comparer reach
    /// nested values.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      WorkDecl obj2 = (WorkDecl)obj;
      if (this != null) {
        if ((WorkDecl)obj != null) {
          int result;
          // Strings, ints and bools still use ordinal and sign-based comparison here. The supplied
          // comparer has no effect on them.
          int num = string.CompareOrdinal(_uid, obj2._uid);
          if (num < 0) {
            return num;
          }
          if (num > 0) {
            return num;
          }
          int num2 = string.CompareOrdinal(_name, obj2._name);
          if (num2 < 0) {
            return num2;
          }
          if (num2 > 0) {
            return num2;
          }
          int num3 = (_declarationOrder > obj2._declarationOrder ? 1 : 0) - (_declarationOrder < obj2._declarationOrder ? 1 : 0);
          if (num3 < 0) {
            return num3;
          }
          if (num3 > 0) {
            return num3;
          }
          if ((result = _dimensions.CompareTo(obj2._dimensions, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          bool flag = _initialFinished;
          bool flag2 = obj2._initialFinished;
          int num4 = (flag ? 1 : 0) - (flag2 ? 1 : 0);
          if (num4 < 0) {
            return num4;
          }
          if (num4 > 0) {
            return num4;
          }
          int num5 = (_durationMs > obj2._durationMs ? 1 : 0) - (_durationMs < obj2._durationMs ? 1 : 0);
          if (num5 < 0) {
            return num5;
          }
          if (num5 > 0) {
            return num5;
          }
          int num6 = string.CompareOrdinal(_durationRaw, obj2._durationRaw);
          if (num6 < 0) {
            return num6;
          }
          if (num6 > 0) {
            return num6;
          }
          if ((result = _action.CompareTo(obj2._action, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          if ((result = _sensing.CompareTo(obj2._sensing, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          // Optional guard expressions are compared with the caller's comparer, unlike the typed
          // overload, which always uses GenericComparer.
          int num7 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, _whenExpr, obj2._whenExpr);
          if (num7 < 0) {
            return num7;
          }
          if (num7 > 0) {
            return num7;
          }
          int num8 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, _skipWhenExpr, obj2._skipWhenExpr);
          if (num8 < 0) {
            return num8;
          }
          if (num8 > 0) {
            return num8;
          }
          int num9 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, _whileExpr, obj2._whileExpr);
          if (num9 < 0) {
            return num9;
          }
          if (num9 > 0) {
            return num9;
          }
          if ((result = _interlocks.CompareTo(obj2._interlocks, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          if ((result = _tokenOps.CompareTo(obj2._tokenOps, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          if ((result = _calls.CompareTo(obj2._calls, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          if ((result = _ioSpecs.CompareTo(obj2._ioSpecs, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          if ((result = _callSpecs.CompareTo(obj2._callSpecs, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          if ((result = _callBindings.CompareTo(obj2._callBindings, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          int num10 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, _requiredCapability, obj2._requiredCapability);
          if (num10 < 0) {
            return num10;
          }
          if (num10 > 0) {
            return num10;
          }
          if ((result = _candidatePool.CompareTo(obj2._candidatePool, comp)) < 0) {
            return result;
          }
          if (result > 0) {
            return result;
          }
          // The ID bundle ignores the supplied comparer and uses its own CompareTo, as in the
          // typed overload.
          return _mintedIds.CompareTo(obj2._mintedIds);
        }
        return 1;
      }
      // A null argument against a non-null instance returns 1 above. Here both sides are null and
      // compare equal, or only the argument is non-null and sorts after this.
      if ((WorkDecl)obj != null) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Folds every field into one int, starting from 0 and walking the fields from MintedIds back
    /// to Uid. Each step adds a constant to the field's hash plus the running value shifted left 6
    /// and right 2. Because each step mixes in the previous total, swapping two fields' values
    /// usually changes the result.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        int num = 0;
        // With num starting at 0, both shifts give 0, so after this first step num is just the
        // constant plus the ID bundle's hash.
        num = -1640531527 + (_mintedIds.GetHashCode() + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_candidatePool.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        // Optional values hash through F#'s generic hashing with the supplied comparer, which also
        // covers None.
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, _requiredCapability) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_callBindings.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_callSpecs.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_ioSpecs.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_calls.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_tokenOps.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_interlocks.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, _whileExpr) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, _skipWhenExpr) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, _whenExpr) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_sensing.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_action.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        string obj = _durationRaw;
        // A null string contributes 0 instead of throwing, so a null DurationRaw still hashes.
        num = -1640531527 + (((obj != null) ? obj.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        // Int fields feed their value straight in. A DurationMs of 1500 adds 1500 before the
        // constant.
        num = -1640531527 + (_durationMs + ((num << 6) + (num >> 2)));
        // Booleans contribute 1 for true and 0 for false.
        num = -1640531527 + ((_initialFinished ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_dimensions.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_declarationOrder + ((num << 6) + (num >> 2)));
        obj = _name;
        num = -1640531527 + (((obj != null) ? obj.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        obj = _uid;
        // Uid is mixed in last, so it has the least shifting applied to it in the final value.
        num = -1640531527 + (((obj != null) ? obj.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        return num;
      }
      // Only a null receiver reaches this line, so it hashes as 0.
      return 0;
    }

    public sealed override int GetHashCode() {
      // Uses F#'s generic equality comparer. Because the hash covers every field that Equals
      // checks, equal instances hash alike and can serve as dictionary or set keys.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the fields in declaration order and returns false at the first mismatch. Strings and
    /// primitives are compared directly, while lists, options and policies use the supplied
    /// comparer. The ID bundle uses its own Equals without the comparer.
    /// </summary>
    public bool Equals(WorkDecl obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null) {
          // string.Equals compares ordinally and treats two nulls as equal.
          if (string.Equals(_uid, obj._uid)) {
            if (string.Equals(_name, obj._name)) {
              if (_declarationOrder == obj._declarationOrder) {
                // List equality checks length and each element in turn with the comparer, so equal
                // elements in a different order do not match.
                if (_dimensions.Equals((object)obj._dimensions, comp)) {
                  if (_initialFinished == obj._initialFinished) {
                    if (_durationMs == obj._durationMs) {
                      if (string.Equals(_durationRaw, obj._durationRaw)) {
                        if (_action.Equals(obj._action, comp)) {
                          if (_sensing.Equals(obj._sensing, comp)) {
                            if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, _whenExpr, obj._whenExpr)) {
                              if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, _skipWhenExpr, obj._skipWhenExpr)) {
                                if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, _whileExpr, obj._whileExpr)) {
                                  if (_interlocks.Equals((object)obj._interlocks, comp)) {
                                    if (_tokenOps.Equals((object)obj._tokenOps, comp)) {
                                      if (_calls.Equals((object)obj._calls, comp)) {
                                        if (_ioSpecs.Equals((object)obj._ioSpecs, comp)) {
                                          if (_callSpecs.Equals((object)obj._callSpecs, comp)) {
                                            if (_callBindings.Equals((object)obj._callBindings, comp)) {
                                              if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, _requiredCapability, obj._requiredCapability)) {
                                                if (_candidatePool.Equals((object)obj._candidatePool, comp)) {
                                                  return _mintedIds.Equals(obj._mintedIds);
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
      // Reached only for a null receiver, where only a null argument counts as equal.
      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp) {
      // A null argument or a value of another type gives false rather than an exception.
      if (obj is WorkDecl workDecl) {
        return this.Equals(workDecl, comp);
      }
      return false;
    }

    /// <summary>
    /// Same field order and short-circuiting as the comparer overload. Lists and options go through
    /// F#'s ER-semantics equality, under which a floating NaN nested in a value equals itself and
    /// equality stays reflexive.
    /// </summary>
    public bool Equals(WorkDecl obj) {
      if (this != null) {
        if (obj != null) {
          if (string.Equals(_uid, obj._uid)) {
            if (string.Equals(_name, obj._name)) {
              if (_declarationOrder == obj._declarationOrder) {
                // Both Dimensions lists must have the same length and pairwise equal elements for
                // the check to continue.
                if (HashCompare.GenericEqualityERIntrinsic(_dimensions, obj._dimensions)) {
                  if (_initialFinished == obj._initialFinished) {
                    if (_durationMs == obj._durationMs) {
                      if (string.Equals(_durationRaw, obj._durationRaw)) {
                        // Policies use their own typed Equals here, not the comparer-taking one.
                        if (_action.Equals(obj._action)) {
                          if (_sensing.Equals(obj._sensing)) {
                            if (HashCompare.GenericEqualityERIntrinsic(_whenExpr, obj._whenExpr)) {
                              if (HashCompare.GenericEqualityERIntrinsic(_skipWhenExpr, obj._skipWhenExpr)) {
                                if (HashCompare.GenericEqualityERIntrinsic(_whileExpr, obj._whileExpr)) {
                                  if (HashCompare.GenericEqualityERIntrinsic(_interlocks, obj._interlocks)) {
                                    if (HashCompare.GenericEqualityERIntrinsic(_tokenOps, obj._tokenOps)) {
                                      if (HashCompare.GenericEqualityERIntrinsic(_calls, obj._calls)) {
                                        if (HashCompare.GenericEqualityERIntrinsic(_ioSpecs, obj._ioSpecs)) {
                                          if (HashCompare.GenericEqualityERIntrinsic(_callSpecs, obj._callSpecs)) {
                                            if (HashCompare.GenericEqualityERIntrinsic(_callBindings, obj._callBindings)) {
                                              if (HashCompare.GenericEqualityERIntrinsic(_requiredCapability, obj._requiredCapability)) {
                                                if (HashCompare.GenericEqualityERIntrinsic(_candidatePool, obj._candidatePool)) {
                                                  // All twenty preceding fields matched, so the ID
                                                  // bundle alone decides the result.
                                                  return _mintedIds.Equals(obj._mintedIds);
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
      // A null receiver is equal only to a null argument.
      return obj == null;
    }

    public sealed override bool Equals(object obj) {
      // Non-WorkDecl values and null are unequal to any instance, which keeps this override
      // consistent with GetHashCode for hashed collections.
      if (obj is WorkDecl workDecl) {
        return Equals(workDecl);
      }
      return false;
    }
  }
}
