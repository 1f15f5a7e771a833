/*
 * Models an action policy as a closed set of three cases: normal and latch carry an optional
 * millisecond duration, and pulse carries a required one. Each case is built through a static New
 * factory. Tag numbers the cases 0, 1 and 2, and every equality, ordering and hashing member
 * compares Tag first and the case's duration only when tags match. As a result, policies of
 * different cases are never equal and sort as normal, then pulse, then latch. PolicyName and
 * DurationMs give a flat view of whichever case is present, and nested proxy classes expose each
 * duration to the debugger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

/// <summary>Defines execution modes for runtime control decisions including normal, pulse, and latch</summary>
[Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class ActionPolicy : IEquatable<ActionPolicy>, IStructuralEquatable, IComparable<ActionPolicy>, IComparable, IStructuralComparable {
  /// <summary>Gets the policy name as a string</summary>
  public string PolicyName
    => this switch { ActionPulse => "pulse", ActionLatch => "latch", _ => "normal" };

  /// <summary>Gets the duration in milliseconds, defaulting to 0 when no duration is set</summary>
  public int DurationMs => this switch {
    ActionNormal normalAction => normalAction.durationMsOpt?.Value ?? 0,
    ActionPulse pulseAction => pulseAction.durationMs,
    ActionLatch latchAction => latchAction.durationMsOpt?.Value ?? 0
  };

  /// <summary>
  /// Internal, so only types in this assembly, here the three nested cases, can derive. The
  /// DynamicDependency tells the trimmer to keep the fields, properties and nested types that the
  /// formatting and debugger views reach.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ActionPolicy))]
  [DebuggerNonUserCode]
  internal ActionPolicy() { }

  /// <summary>
  /// The option is stored as given. None is a null reference at runtime, which is why DurationMs
  /// reads it with ?. and falls back to 0.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
  public static ActionPolicy NewActionNormal(FSharpOption<int> _durationMsOpt) => new ActionNormal(_durationMsOpt);

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsActionNormal => this is ActionNormal;

  /// <summary>
  /// The pulse duration is a plain int stored unchecked, so zero and negative values pass through
  /// unchanged.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
  public static ActionPolicy NewActionPulse(int _durationMs) => new ActionPulse(_durationMs);

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsActionPulse => this is ActionPulse;

  [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
  public static ActionPolicy NewActionLatch(FSharpOption<int> _durationMsOpt) => new ActionLatch(_durationMsOpt);

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsActionLatch => this is ActionLatch;

  /// <summary>
  /// Tag is derived by type test rather than stored. Its values match the UnionCase indices on the
  /// factories and drive ordering, equality and hashing, so renumbering them reorders every sorted
  /// collection of policies.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Tag
    => this is ActionLatch ? 2 : this is ActionPulse ? 1 : 0;

  /// <summary>
  /// Used by the DebuggerDisplay attributes to render the case name and its field through F# %A
  /// structured formatting.
  /// </summary>
  [SpecialName]
  internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ActionPolicy, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

  public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ActionPolicy, string>, Unit, string, string, ActionPolicy>("%+A")).Invoke(this);

  /// <summary>
  /// Orders by case first and by duration within a case. For example, NewActionPulse(100) against
  /// NewActionLatch(None) returns 1 - 2 = -1 without looking at either duration.
  /// </summary>
  public int CompareTo(ActionPolicy? obj) {
    if (this != null) {
      // A non-null policy always compares greater than a null argument.
      if (obj != null) {
        var num = this.Tag;
        var num2 = obj.Tag;
        if (num == num2) {
          switch (this) {
            default:
              // The default branch serves the normal case, because equal tags that are neither
              // pulse nor latch leave only ActionNormal. F# option comparison puts None before any
              // Some, and Some values compare by their ints.
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, ((ActionNormal)this)._durationMsOpt, ((ActionNormal)obj)._durationMsOpt);
            case ActionPulse actionPulse:
              // Pulse durations compare as ints, so 100 against 250 gives a negative result.
              return LanguagePrimitives.GenericComparer.Compare(((ActionPulse)actionPulse)._durationMs, ((ActionPulse)obj)._durationMs);
            case ActionLatch actionLatch:
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, ((ActionLatch)this)._durationMsOpt, ((ActionLatch)obj)._durationMsOpt);
          }
        }
        // Tags lie in 0..2, so this difference stays between -2 and 2.
        return num - num2;
      }
      return 1;
    }
    if (obj != null) {
      return -1;
    }
    return 0;
  }

  /// <summary>
  /// An argument that is not an ActionPolicy makes the cast throw InvalidCastException, while null
  /// passes the cast and this policy compares greater.
  /// </summary>
  public int CompareTo(object? obj) {
    return CompareTo((ActionPolicy?)obj);
  }

  /// <summary>
  /// Gives the same ordering as CompareTo(ActionPolicy), except that option durations go through
  /// the supplied comparer; the pulse branch ignores comp and uses int.CompareTo.
  /// </summary>
  public int CompareTo(object? obj, IComparer comp) {
    var d = (ActionPolicy?)obj;
    if (this != null) {
      if (d != null) {
        var num = this.Tag;
        var num2 = d.Tag;
        if (num == num2) {
          switch (this) {
            default:
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ((ActionNormal)this)._durationMsOpt, ((ActionNormal)d)._durationMsOpt);
            case ActionPulse actionPulse:
              return actionPulse._durationMs.CompareTo(((ActionPulse)d)._durationMs);
            case ActionLatch actionLatch:
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ((ActionLatch)this)._durationMsOpt, ((ActionLatch)d)._durationMsOpt);
          }
        }
        return num - num2;
      }
      return 1;
    }
    if (d != null) {
      return -1;
    }
    return 0;
  }

  /// <summary>Gets the structural hash code as a signed integer</summary>
  /// <returns>The structural hash code as a 32-bit signed integer</returns>
  public int GetHashCode(IEqualityComparer comp) {
    // Seeds num with the case's tag, mixes it as (num << 6) + (num >> 2), then adds the duration's
    // hash and the constant -1640531527. For example, NewActionPulse(500) gives 1 → 64 + 0 = 64,
    // then 500 + 64 - 1640531527 = -1640530963.
    if (this != null) {
      var num = 0;
      switch (this) {
        case ActionNormal actionNormal:
          num = 0;
          // With tag 0 the mix term is 0, so a normal policy's hash is the option's hash plus the
          // constant.
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ((ActionNormal)actionNormal)._durationMsOpt) + ((num << 6) + (num >> 2)));
          return num;
        case ActionPulse actionPulse:
          num = 1;
          num = -1640531527 + (((ActionPulse)actionPulse)._durationMs + ((num << 6) + (num >> 2)));
          return num;
        case ActionLatch actionLatch:
          num = 2;
          // Tag 2 mixes to 128, so a latch and a normal policy with the same duration always hash
          // 128 apart.
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ((ActionLatch)actionLatch)._durationMsOpt) + ((num << 6) + (num >> 2)));
          return num;
        default:
          return 0;
      }
    }
    return 0;
  }

  /// <summary>
  /// Sealed, so all three cases share this hash, which matches the sealed Equals override: equal
  /// tag and equal duration give equal hashes.
  /// </summary>
  public sealed override int GetHashCode() {
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Equality with a caller-supplied comparer. Different tags are never equal, and a null argument
  /// is unequal to any policy.
  /// </summary>
  public bool Equals(ActionPolicy? obj, IEqualityComparer comp) {
    if (this != null) {
      if (obj != null) {
        var num = this.Tag;
        var num2 = obj.Tag;
        if (num == num2) {
          switch (this) {
            default:
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ((ActionNormal)this)._durationMsOpt, ((ActionNormal)obj)._durationMsOpt);
            case ActionPulse actionPulse:
              // comp.Equals receives the two ints boxed, so the supplied comparer decides pulse
              // equality.
              return comp.Equals(((ActionPulse)actionPulse)._durationMs, ((ActionPulse)obj)._durationMs);
            case ActionLatch actionLatch:
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ((ActionLatch)this)._durationMsOpt, ((ActionLatch)obj)._durationMsOpt);
          }
        }
        return false;
      }
      return false;
    }
    return obj == null;
  }

  /// <summary>
  /// Null and non-policy objects are reported unequal rather than throwing.
  /// </summary>
  public bool Equals(object? obj, IEqualityComparer comp) {
    if (obj is ActionPolicy ActionPolicy) {
      return Equals(ActionPolicy, comp);
    }
    return false;
  }

  /// <summary>
  /// Backs IEquatable&lt;ActionPolicy&gt;. Ints compare with == and options with F# structural
  /// equality, so two distinct Some 5 instances are equal.
  /// </summary>
  public bool Equals(ActionPolicy? obj) {
    if (this != null) {
      if (obj != null) {
        var num = this.Tag;
        var num2 = obj.Tag;
        if (num == num2) {
          switch (this) {
            default:
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(((ActionNormal)this)._durationMsOpt, ((ActionNormal)obj)._durationMsOpt);
            case ActionPulse actionPulse:
              return ((ActionPulse)actionPulse)._durationMs == ((ActionPulse)obj)._durationMs;
            case ActionLatch actionLatch:
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(((ActionLatch)this)._durationMsOpt, ((ActionLatch)obj)._durationMsOpt);
          }
        }
        return false;
      }
      return false;
    }
    return obj == null;
  }

  public sealed override bool Equals(object? obj) {
    if (obj is ActionPolicy ActionPolicy) {
      return Equals(ActionPolicy);
    }
    return false;
  }

  /// <summary>
  /// Normal case. Its duration is readonly after construction, which keeps Equals and GetHashCode
  /// stable for use as dictionary or set keys.
  /// </summary>
  [Serializable, SpecialName, DebuggerTypeProxy(typeof(ActionNormalDebugTypeProxy))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class ActionNormal : ActionPolicy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<int> _durationMsOpt;

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ActionPolicy))]
    [DebuggerNonUserCode]
    internal ActionNormal(FSharpOption<int> _durationMsOpt) {
      this._durationMsOpt = _durationMsOpt;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    [DebuggerNonUserCode]
    public FSharpOption<int> durationMsOpt { [DebuggerNonUserCode]get => this._durationMsOpt; }
  }

  /// <summary>
  /// Pulse case, whose duration is mandatory and is exposed through durationMs.
  /// </summary>
  [Serializable, SpecialName, DebuggerTypeProxy(typeof(ActionPulseDebugTypeProxy))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class ActionPulse : ActionPolicy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _durationMs;

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ActionPolicy))]
    [DebuggerNonUserCode]
    internal ActionPulse(int _durationMs) {
      this._durationMs = _durationMs;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    [DebuggerNonUserCode]
    public int durationMs { [DebuggerNonUserCode]get => this._durationMs; }
  }

  /// <summary>
  /// Latch case, with the same optional duration layout as ActionNormal but a distinct tag of 2.
  /// </summary>
  [Serializable, SpecialName, DebuggerTypeProxy(typeof(ActionLatchDebugTypeProxy))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class ActionLatch : ActionPolicy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<int> _durationMsOpt;

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ActionPolicy))]
    [DebuggerNonUserCode]
    internal ActionLatch(FSharpOption<int> _durationMsOpt) {
      this._durationMsOpt = _durationMsOpt;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    [DebuggerNonUserCode]
    public FSharpOption<int> durationMsOpt { [DebuggerNonUserCode]get => this._durationMsOpt; }
  }

  /// <summary>
  /// Debugger view named by DebuggerTypeProxy on ActionNormal. It shows durationMsOpt while the
  /// backing field stays hidden.
  /// </summary>
  [SpecialName]
  internal class ActionNormalDebugTypeProxy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ActionPolicy.ActionNormal _obj;

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ActionPolicy))]
    [DebuggerNonUserCode]
    public ActionNormalDebugTypeProxy(ActionPolicy.ActionNormal obj) {
      _obj = obj;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    [DebuggerNonUserCode]
    public FSharpOption<int> durationMsOpt { [DebuggerNonUserCode] get => this._obj._durationMsOpt; }
  }

  /// <summary>
  /// Debugger view for ActionPulse that surfaces the int duration through durationMs.
  /// </summary>
  [SpecialName]
  internal class ActionPulseDebugTypeProxy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ActionPolicy.ActionPulse _obj;

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ActionPolicy))]
    [DebuggerNonUserCode]
    public ActionPulseDebugTypeProxy(ActionPolicy.ActionPulse obj) {
      _obj = obj;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    [DebuggerNonUserCode]
    public int durationMs { [DebuggerNonUserCode] get => this._obj._durationMs; }
  }

  /// <summary>
  /// Debugger view for ActionLatch that surfaces its optional duration.
  /// </summary>
  [SpecialName]
  internal class ActionLatchDebugTypeProxy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ActionPolicy.ActionLatch _obj;

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ActionPolicy))]
    [DebuggerNonUserCode]
    public ActionLatchDebugTypeProxy(ActionPolicy.ActionLatch obj) {
      _obj = obj;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    [DebuggerNonUserCode]
    public FSharpOption<int> durationMsOpt { [DebuggerNonUserCode] get => this._obj._durationMsOpt; }
  }
}
