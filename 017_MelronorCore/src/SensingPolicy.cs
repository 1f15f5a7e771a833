/*
 * Defines a four-case sum type for a sensing policy: the normal and virtual cases carry an
 * optional duration in milliseconds, while the pulse and latch cases carry a required one. Each
 * case is a nested subclass whose constructor stamps a fixed integer into the shared _tag field.
 * Every equality, ordering and hashing method switches on that tag and then casts to the matching
 * subclass to reach its payload, so the tag and the runtime type must always agree. Code outside
 * the assembly can build values only through the static New... factories, because the case
 * constructors are internal. PolicyName and DurationMs flatten any case to a name and a plain
 * integer, and nested proxy classes give the debugger a view of each payload.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Core {
  /// <summary>
  /// Abstract base of the union. Equality, hashing and ordering are structural, looking at the case
  /// first and the payload second. Outside code cannot add cases, because the only base constructor
  /// is internal.
  /// </summary>
  [System.Serializable()]
  [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  public abstract class SensingPolicy : IEquatable<SensingPolicy>, 
                                        System.Collections.IStructuralEquatable, 
                                        IComparable<SensingPolicy>, 
                                        IComparable, 
                                        System.Collections.IStructuralComparable {
    /// <summary>
    /// Case numbers stored in _tag. Their numeric order is also the cross-case order used by
    /// CompareTo, and each one seeds GetHashCode, so renumbering them changes both sort results and
    /// hash values.
    /// </summary>
    internal static class Tags {
      public const int SensingNormal = 0;
      public const int SensingPulse = 1;
      public const int SensingLatch = 2;
      public const int SensingVirtual = 3;
    }

    /// <summary>
    /// Set once by the case constructor and exposed through Tag. It decides which subclass cast is
    /// valid in every switch below.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Only the four nested cases call this and pass a tag. Nothing checks that the value is one of
    /// the Tags constants.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
    [System.Diagnostics.DebuggerNonUserCode()]
    internal SensingPolicy(int _tag) {
      this._tag = _tag;
    }

    /// <summary>
    /// Factory for the normal case. A null option is F#'s None, meaning no duration, which
    /// DurationMs later reports as 0.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    public static SensingPolicy NewSensingNormal(FSharpOption<int> _durationMsOpt) {
      return new SensingPolicy.SensingNormal(_durationMsOpt);
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsSensingNormal {
      [System.Diagnostics.DebuggerNonUserCode()]
      get { return this.Tag == SensingPolicy.Tags.SensingNormal; }
    }

    /// <summary>
    /// Factory for the pulse case with a required duration. There is no range check, so zero or
    /// negative values are stored as given.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    public static SensingPolicy NewSensingPulse(int _durationMs) {
      return new SensingPolicy.SensingPulse(_durationMs);
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsSensingPulse {
      [System.Diagnostics.DebuggerNonUserCode()]
      get { return this.Tag == SensingPolicy.Tags.SensingPulse; }
    }

    /// <summary>
    /// Factory for the latch case, shaped like pulse but tagged 2. A pulse and a latch with the
    /// same duration are never equal, because Equals compares tags before payloads.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
    public static SensingPolicy NewSensingLatch(int _durationMs) {
      return new SensingPolicy.SensingLatch(_durationMs);
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsSensingLatch {
      [System.Diagnostics.DebuggerNonUserCode()]
      get { return this.Tag == SensingPolicy.Tags.SensingLatch; }
    }

    /// <summary>
    /// Factory for the virtual case. Like normal, its duration is optional and may be None.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
    public static SensingPolicy NewSensingVirtual(FSharpOption<int> _durationMsOpt) {
      return new SensingPolicy.SensingVirtual(_durationMsOpt);
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsSensingVirtual {
      [System.Diagnostics.DebuggerNonUserCode()]
      get { return this.Tag == SensingPolicy.Tags.SensingVirtual; }
    }

    /// <summary>
    /// Exposes the case number, so callers can switch on it instead of testing the IsSensing...
    /// properties one by one.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag {
      [System.Diagnostics.DebuggerNonUserCode()]
      get { return _tag; }
    }

    /// <summary>
    /// Backs the DebuggerDisplay attributes with F# structured formatting of the whole value, in
    /// the same style as ToString.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerNonUserCode()]
    internal object __DebugDisplay() {
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SensingPolicy, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<SensingPolicy, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Uses F# "%A" structured printing, so the text shows the case name and its payload rather
    /// than the type name.
    /// </summary>
    public override string ToString() {
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SensingPolicy, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<SensingPolicy, string>, Unit, string, string, SensingPolicy>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by case first, then by payload. For different cases it returns the tag difference: a
    /// pulse (1) against a virtual (3) gives 1 - 3 = -2, so every pulse sorts before every virtual
    /// whatever their durations. For the same case it compares durations, and for the option cases
    /// F# generic comparison puts None before any Some value. A null argument returns 1, so null
    /// sorts first.
    /// </summary>
    public int CompareTo(SensingPolicy obj) {
      return this == null ? (obj == null ? 0 : -1) : (obj == null ? 1 : 
        this._tag == obj._tag ? (this.Tag switch {
          SensingPolicy.Tags.SensingPulse => ((SensingPolicy.SensingPulse) this)._durationMs.CompareTo(((SensingPolicy.SensingPulse) obj)._durationMs),
          SensingPolicy.Tags.SensingLatch => ((SensingPolicy.SensingLatch) this)._durationMs.CompareTo(((SensingPolicy.SensingLatch) obj)._durationMs),
          SensingPolicy.Tags.SensingVirtual => Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, ((SensingPolicy.SensingVirtual) this)._durationMsOpt, ((SensingPolicy.SensingVirtual) obj)._durationMsOpt),
          _ => Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, ((SensingPolicy.SensingNormal) this)._durationMsOpt, ((SensingPolicy.SensingNormal) obj)._durationMsOpt)
        }) : this._tag - obj._tag
      );
    }

    /// <summary>
    /// Non-generic IComparable entry point. A null argument reaches the typed overload as null,
    /// while an object of another type makes the cast throw InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((SensingPolicy) obj);
    }

    /// <summary>
    /// Same ordering as the typed CompareTo, except that the supplied comparer is used for the
    /// optional durations of normal and virtual. Pulse and latch still compare their ints directly
    /// and ignore comp.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      // The cast runs before any check, so an argument of a foreign type throws here instead of
      // producing a result.
      SensingPolicy sensingPolicy = (SensingPolicy) obj;
      return this == null ? (sensingPolicy == null ? 0 : -1) : (sensingPolicy == null ? 1 : 
        this._tag == sensingPolicy._tag ? (this.Tag switch {
          SensingPolicy.Tags.SensingPulse => ((SensingPolicy.SensingPulse) this)._durationMs.CompareTo(((SensingPolicy.SensingPulse) sensingPolicy)._durationMs),
          SensingPolicy.Tags.SensingLatch => ((SensingPolicy.SensingLatch) this)._durationMs.CompareTo(((SensingPolicy.SensingLatch) sensingPolicy)._durationMs),
          SensingPolicy.Tags.SensingVirtual => Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, ((SensingPolicy.SensingVirtual) this)._durationMsOpt, ((SensingPolicy.SensingVirtual) sensingPolicy)._durationMsOpt),
          _ => Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, ((SensingPolicy.SensingNormal) this)._durationMsOpt, ((SensingPolicy.SensingNormal) sensingPolicy)._durationMsOpt)
        }) : this._tag - sensingPolicy._tag
      );
    }

    /// <summary>
    /// Mixes the case tag with the payload so that values equal under Equals hash alike. For a
    /// pulse of 100 ms: num = 1, (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64, and the result is
    /// -1640531527 + 100 + 64 = -1640531363. A latch of 100 ms starts from num = 2, adds 128 and
    /// gives -1640531299, so equal durations in different cases still hash apart. Int addition
    /// wraps on overflow unless checked arithmetic is enabled.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      if (this != null) {
        // Seeded per case below with the tag value before the payload is folded in.
        int num = 0;
        switch (this.Tag) {
          case SensingPolicy.Tags.SensingPulse:
            SensingPolicy.SensingPulse sensingPulse = (SensingPolicy.SensingPulse) this;
            num = 1;
            num = -1640531527 + sensingPulse._durationMs + ((num << 6) + (num >> 2));
            break;
          case SensingPolicy.Tags.SensingLatch:
            SensingPolicy.SensingLatch sensingLatch = (SensingPolicy.SensingLatch) this;
            num = 2;
            num = -1640531527 + sensingLatch._durationMs + ((num << 6) + (num >> 2));
            break;
          case SensingPolicy.Tags.SensingVirtual:
            SensingPolicy.SensingVirtual sensingVirtual = (SensingPolicy.SensingVirtual) this;
            num = 3;
            // The optional duration is hashed through comp, so a structural comparer passed by the
            // caller shapes the result.
            num = -1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, sensingVirtual._durationMsOpt) + ((num << 6) + (num >> 2));
            break;
          // Covers tag 0. Any tag other than 1, 2 or 3 would also be cast to SensingNormal here.
          default:
            SensingPolicy.SensingNormal sensingNormal = (SensingPolicy.SensingNormal) this;
            num = 0;
            // num is 0 for the normal case, so the shift term adds nothing and only the constant
            // plus the option's hash remain.
            num = -1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, sensingNormal._durationMsOpt) + ((num << 6) + (num >> 2));
            break;
        }
        return num;
      } else 
        return 0;
    }

    /// <summary>
    /// Sealed so that case subclasses cannot diverge from the structural hash. Uses F#'s default
    /// generic equality comparer for the option payloads.
    /// </summary>
    public sealed override int GetHashCode() {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Structural equality with a caller-supplied comparer for the option payloads. Different tags
    /// are unequal without looking at the payload, and a null argument gives false.
    /// </summary>
    public bool Equals(SensingPolicy obj, System.Collections.IEqualityComparer comp) {
      return this == null ? obj == null : (obj == null ? false : 
        this._tag == obj._tag ? (this.Tag switch {
          SensingPolicy.Tags.SensingPulse => ((SensingPolicy.SensingPulse) this)._durationMs == ((SensingPolicy.SensingPulse) obj)._durationMs,
          SensingPolicy.Tags.SensingLatch => ((SensingPolicy.SensingLatch) this)._durationMs == ((SensingPolicy.SensingLatch) obj)._durationMs,
          SensingPolicy.Tags.SensingVirtual => Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, ((SensingPolicy.SensingVirtual) this)._durationMsOpt, ((SensingPolicy.SensingVirtual) obj)._durationMsOpt),
          _ => Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, ((SensingPolicy.SensingNormal) this)._durationMsOpt, ((SensingPolicy.SensingNormal) obj)._durationMsOpt)
        }) : false
      );
    }

    /// <summary>
    /// The as test returns false for null and for objects of other types instead of throwing.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      return obj as SensingPolicy != null && this.Equals((SensingPolicy)obj, comp);
    }

    /// <summary>
    /// Maps the tag to a lowercase name. Any tag other than 0, 1 or 2 yields "virtual".
    /// </summary>
    public string PolicyName {
      get { return this.Tag == SensingPolicy.Tags.SensingNormal ? "normal" : (this.Tag == SensingPolicy.Tags.SensingPulse ? "pulse" : (this.Tag == SensingPolicy.Tags.SensingLatch ? "latch" : "virtual")); }
    }
    /// <summary>
    /// Flattens the duration to a plain int, reading a null option in the normal and virtual cases
    /// as 0. As a result, a normal policy with None and one with Some 0 both report 0, even though
    /// Equals tells them apart.
    /// </summary>
    public int DurationMs {
      get {
        return this.Tag == SensingPolicy.Tags.SensingNormal ? (((SensingPolicy.SensingNormal) this)._durationMsOpt == null ? 0 : ((SensingPolicy.SensingNormal) this)._durationMsOpt.Value) : (
          this.Tag == SensingPolicy.Tags.SensingPulse ? ((SensingPolicy.SensingPulse) this)._durationMs : (
            this.Tag == SensingPolicy.Tags.SensingLatch ? ((SensingPolicy.SensingLatch) this)._durationMs : (((SensingPolicy.SensingVirtual) this)._durationMsOpt == null ? 0 : ((SensingPolicy.SensingVirtual) this)._durationMsOpt.Value)));
      }
    }
    /// <summary>
    /// Same shape as the comparer overload, but option payloads are compared with F# ER equality
    /// and no external comparer. This is the IEquatable path that Equals(object) uses.
    /// </summary>
    public bool Equals(SensingPolicy obj) {
      return this == null ? obj == null : (obj == null ? false : 
        this._tag == obj._tag ? (this.Tag switch {
          SensingPolicy.Tags.SensingPulse => ((SensingPolicy.SensingPulse) this)._durationMs == ((SensingPolicy.SensingPulse) obj)._durationMs,
          SensingPolicy.Tags.SensingLatch => ((SensingPolicy.SensingLatch) this)._durationMs == ((SensingPolicy.SensingLatch) obj)._durationMs,
          SensingPolicy.Tags.SensingVirtual => Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(((SensingPolicy.SensingVirtual) this)._durationMsOpt, ((SensingPolicy.SensingVirtual) obj)._durationMsOpt),
          _ => Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(((SensingPolicy.SensingNormal) this)._durationMsOpt, ((SensingPolicy.SensingNormal) obj)._durationMsOpt)
        }) : false
      );
    }

    /// <summary>
    /// Sealed override that routes to the typed Equals, keeping it consistent with the sealed
    /// GetHashCode.
    /// </summary>
    public sealed override bool Equals(object obj) {
      return obj as SensingPolicy != null && this.Equals((SensingPolicy)obj);
    }

    /// <summary>
    /// Normal case: tag 0 with an optional duration.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerTypeProxy(typeof (SensingPolicy.SensingNormalProxy))]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [System.Serializable()]
    public class SensingNormal : 
      SensingPolicy {

      /// <summary>
      /// Passes tag 0 so that the base switches cast this instance to SensingNormal.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
      [System.Diagnostics.DebuggerNonUserCode()]
      internal SensingNormal(FSharpOption<int> _durationMsOpt) : base(0) {
        this._durationMsOpt = _durationMsOpt;
      }

      /// <summary>
      /// Read-only view of the payload. A null value means no duration was given.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode()]
      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
      public FSharpOption<int> durationMsOpt {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return this._durationMsOpt; }
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly FSharpOption<int> _durationMsOpt;
    }

    /// <summary>
    /// Pulse case: tag 1 with a mandatory duration.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerTypeProxy(typeof (SensingPolicy.SensingPulseProxy))]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [System.Serializable()]
    public class SensingPulse : 
      SensingPolicy {

      /// <summary>
      /// Tag 1 must match Tags.SensingPulse, or the casts in CompareTo, Equals and GetHashCode
      /// would fail for this instance.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
      [System.Diagnostics.DebuggerNonUserCode()]
      internal SensingPulse(int _durationMs) : base(1) {
        this._durationMs = _durationMs;
      }

      [System.Diagnostics.DebuggerNonUserCode()]
      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
      public int durationMs {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return this._durationMs; }
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _durationMs;
    }

    /// <summary>
    /// Latch case: tag 2. It is shaped like pulse but is never equal to it.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerTypeProxy(typeof (SensingPolicy.SensingLatchProxy))]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [System.Serializable()]
    public class SensingLatch : 
      SensingPolicy {

      /// <summary>
      /// Tag 2 ties this instance to the SensingLatch branch of every switch in the base class.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
      [System.Diagnostics.DebuggerNonUserCode()]
      internal SensingLatch(int _durationMs) : base(2) {
        this._durationMs = _durationMs;
      }

      [System.Diagnostics.DebuggerNonUserCode()]
      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
      public int durationMs {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return this._durationMs; }
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _durationMs;
    }

    /// <summary>
    /// Virtual case: tag 3 with an optional duration, like normal.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerTypeProxy(typeof (SensingPolicy.SensingVirtualProxy))]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [System.Serializable()]
    public class SensingVirtual : 
      SensingPolicy {

      /// <summary>
      /// Tag 3 selects the SensingVirtual branch in the base switches and the "virtual" result of
      /// PolicyName.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
      [System.Diagnostics.DebuggerNonUserCode()]
      internal SensingVirtual(FSharpOption<int> _durationMsOpt) : base(3) {
        this._durationMsOpt = _durationMsOpt;
      }

      /// <summary>
      /// Read-only view of the optional duration. DurationMs turns a null value here into 0.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode()]
      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
      public FSharpOption<int> durationMsOpt {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return this._durationMsOpt; }
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly FSharpOption<int> _durationMsOpt;
    }

    /// <summary>
    /// Debugger view for the normal case, attached through DebuggerTypeProxy on SensingNormal. It
    /// shows only the payload property.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal class SensingNormalProxy {
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
      [System.Diagnostics.DebuggerNonUserCode()]
      public SensingNormalProxy(SensingPolicy.SensingNormal obj) {
        this._obj = obj;
      }
      [System.Diagnostics.DebuggerNonUserCode()]
      public FSharpOption<int> durationMsOpt {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return this._obj._durationMsOpt; }
      }

      /// <summary>
      /// The wrapped case instance, hidden so that the debugger lists just the payload property
      /// above it.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal SensingPolicy.SensingNormal _obj;
    }

    /// <summary>
    /// Debugger view for the pulse case, exposing only its duration.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal class SensingPulseProxy {
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
      [System.Diagnostics.DebuggerNonUserCode()]
      public SensingPulseProxy(SensingPolicy.SensingPulse obj) {
        this._obj = obj;
      }
      [System.Diagnostics.DebuggerNonUserCode()]
      public int durationMs {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return this._obj._durationMs; }
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal SensingPolicy.SensingPulse _obj;
    }

    /// <summary>
    /// Debugger view for the latch case, exposing only its duration.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal class SensingLatchProxy {
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
      [System.Diagnostics.DebuggerNonUserCode()]
      public SensingLatchProxy(SensingPolicy.SensingLatch obj) {
        this._obj = obj;
      }
      [System.Diagnostics.DebuggerNonUserCode()]
      public int durationMs {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return this._obj._durationMs; }
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal SensingPolicy.SensingLatch _obj;
    }

    /// <summary>
    /// Debugger view for the virtual case, exposing the optional duration, which may be null.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal class SensingVirtualProxy {
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SensingPolicy))]
      [System.Diagnostics.DebuggerNonUserCode()]
      public SensingVirtualProxy(SensingPolicy.SensingVirtual obj) {
        this._obj = obj;
      }
      [System.Diagnostics.DebuggerNonUserCode()]
      public FSharpOption<int> durationMsOpt {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return this._obj._durationMsOpt; }
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal SensingPolicy.SensingVirtual _obj;
    }
  }
}
