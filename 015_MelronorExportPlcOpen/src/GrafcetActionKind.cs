/*
 * Defines an immutable F# union of five action kinds. Each kind is a nested subclass that carries
 * its own fields and a fixed Tag from 0 to 4. Values are built only through the static New*
 * factories, because every constructor is internal. Equality, hashing and ordering all check Tag
 * first and then the case's fields in a set order. Strings are compared ordinally, while
 * GrafcetTerm fields and the optional time limit go through the supplied comparer. F# %A
 * formatting and per-case debug views give readable output in ToString and in the debugger.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

/// what type of action
[Serializable]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public abstract class GrafcetActionKind : IEquatable<GrafcetActionKind>, IStructuralEquatable, IComparable<GrafcetActionKind>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Only the nested case classes call this, each passing its own fixed tag, so Tag always
    /// matches the runtime subclass.
    /// </summary>
    internal GrafcetActionKind(int tag)
    {
        Tag = tag;
    }

    /// <summary>
    /// Tag is the case number that every comparison, hash and equality method tests first, before
    /// casting to a subclass.
    /// </summary>
    public int Tag { get; }

    /// <summary>
    /// Each Is* property is a plain tag test and needs no type check.
    /// </summary>
    public bool IsContinuousAction => Tag == 0;
    public bool IsStoredOnActivation => Tag == 1;
    public bool IsStoredOnDeactivation => Tag == 2;
    public bool IsStoredOnEvent => Tag == 3;
    public bool IsForcingOrderAction => Tag == 4;

    /// <summary>
    /// The time limit is an F# option, so a missing limit is passed as None rather than as a
    /// sentinel number.
    /// </summary>
    public static GrafcetActionKind NewContinuousAction(GrafcetTerm _assignationCondition, FSharpOption<int> _timeLimitMsOpt)
    {
        return new ContinuousAction(_assignationCondition, _timeLimitMsOpt);
    }

    public static GrafcetActionKind NewStoredOnActivation(string _targetVar, string _valueText)
    {
        return new StoredOnActivation(_targetVar, _valueText);
    }

    public static GrafcetActionKind NewStoredOnDeactivation(string _targetVar, string _valueText)
    {
        return new StoredOnDeactivation(_targetVar, _valueText);
    }

    public static GrafcetActionKind NewStoredOnEvent(GrafcetTerm _eventTerm, string _targetVar, string _valueText)
    {
        return new StoredOnEvent(_eventTerm, _targetVar, _valueText);
    }

    public static GrafcetActionKind NewForcingOrderAction(string _targetChartId, string _situationSpec)
    {
        return new ForcingOrderAction(_targetChartId, _situationSpec);
    }

    /// <summary>
    /// Used by DebuggerDisplay; "%+0.8A" prints the case name and its fields in F# structured
    /// format.
    /// </summary>
    internal object __DebugDisplay()
    {
        return ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<GrafcetActionKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// "%+A" gives the same F# structured text without the display width settings used by the
    /// debugger string.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<GrafcetActionKind, string>, Unit, string, string, GrafcetActionKind>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Goes through the comparer overload with the F# generic comparer, so nested GrafcetTerm and
    /// option fields get structural ordering.
    /// </summary>
    public int CompareTo(GrafcetActionKind obj)
    {
        return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is some other type, and a null obj goes on to
    /// the null check below.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((GrafcetActionKind)obj);
    }

    /// <summary>
    /// Orders first by case and then field by field, returning the first nonzero result.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (GrafcetActionKind)obj;
        // A null argument sorts before any instance.
        if (other == null)
        {
            return 1;
        }
        // Different cases are ordered by tag alone. For example, StoredOnActivation (1) against
        // ForcingOrderAction (4) returns -3.
        if (Tag != other.Tag)
        {
            return Tag - other.Tag;
        }

        int result;
        // Because the tags are equal here, casting other to the same subclass as this succeeds.
        if (this is ContinuousAction continuous)
        {
            var otherContinuous = (ContinuousAction)other;
            result = continuous.assignationCondition.CompareTo((object)otherContinuous.assignationCondition, comp);
            if (result != 0)
            {
                return result;
            }
            // A None limit is ordered through the comparer against Some values.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, continuous.timeLimitMsOpt, otherContinuous.timeLimitMsOpt);
        }
        if (this is StoredOnActivation activation)
        {
            var otherActivation = (StoredOnActivation)other;
            // Ordinal comparison works on the raw character codes, so "Z" sorts before "a". A null
            // string sorts before any non-null one.
            result = string.CompareOrdinal(activation.targetVar, otherActivation.targetVar);
            if (result != 0)
            {
                return result;
            }
            return string.CompareOrdinal(activation.valueText, otherActivation.valueText);
        }
        if (this is StoredOnDeactivation deactivation)
        {
            var otherDeactivation = (StoredOnDeactivation)other;
            result = string.CompareOrdinal(deactivation.targetVar, otherDeactivation.targetVar);
            if (result != 0)
            {
                return result;
            }
            return string.CompareOrdinal(deactivation.valueText, otherDeactivation.valueText);
        }
        if (this is StoredOnEvent onEvent)
        {
            var otherEvent = (StoredOnEvent)other;
            result = onEvent.eventTerm.CompareTo((object)otherEvent.eventTerm, comp);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(onEvent.targetVar, otherEvent.targetVar);
            if (result != 0)
            {
                return result;
            }
            return string.CompareOrdinal(onEvent.valueText, otherEvent.valueText);
        }

        // Tag 4 is the only case left. A new case added without its own branch above would make
        // this cast throw.
        var forcing = (ForcingOrderAction)this;
        var otherForcing = (ForcingOrderAction)other;
        result = string.CompareOrdinal(forcing.targetChartId, otherForcing.targetChartId);
        if (result != 0)
        {
            return result;
        }
        return string.CompareOrdinal(forcing.situationSpec, otherForcing.situationSpec);
    }

    /// <summary>
    /// Mixes one field hash into the running value with wrapping int arithmetic. For example,
    /// starting from accumulator 1 it adds 64 (1&lt;&lt;6 plus 1&gt;&gt;2) and the field hash to
    /// -1640531527.
    /// </summary>
    private static int CombineHash(int accumulator, int hash)
    {
        return -1640531527 + (hash + ((accumulator << 6) + (accumulator >> 2)));
    }

    /// <summary>
    /// Null fields hash to 0, so instances with null strings can still be hashed and stay
    /// consistent with string.Equals on null.
    /// </summary>
    private static int StringHash(string text)
    {
        return text == null ? 0 : text.GetHashCode();
    }

    /// <summary>
    /// Seeds the hash with the tag so that different cases with equal fields still tend to differ.
    /// Fields are mixed in reverse of their declaration order, which is harmless as long as Equals
    /// compares the same fields.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int hash;
        if (this is ContinuousAction continuous)
        {
            hash = 0;
            // Option hashing goes through the comparer, so None and Some values hash structurally.
            hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, continuous.timeLimitMsOpt));
            hash = CombineHash(hash, continuous.assignationCondition.GetHashCode(comp));
            return hash;
        }
        if (this is StoredOnActivation activation)
        {
            hash = 1;
            hash = CombineHash(hash, StringHash(activation.valueText));
            hash = CombineHash(hash, StringHash(activation.targetVar));
            return hash;
        }
        if (this is StoredOnDeactivation deactivation)
        {
            hash = 2;
            hash = CombineHash(hash, StringHash(deactivation.valueText));
            hash = CombineHash(hash, StringHash(deactivation.targetVar));
            return hash;
        }
        if (this is StoredOnEvent onEvent)
        {
            hash = 3;
            hash = CombineHash(hash, StringHash(onEvent.valueText));
            hash = CombineHash(hash, StringHash(onEvent.targetVar));
            hash = CombineHash(hash, onEvent.eventTerm.GetHashCode(comp));
            return hash;
        }

        var forcing = (ForcingOrderAction)this;
        hash = 4;
        hash = CombineHash(hash, StringHash(forcing.situationSpec));
        hash = CombineHash(hash, StringHash(forcing.targetChartId));
        return hash;
    }

    /// <summary>
    /// Sealed so that no case class can override it and break the pairing with Equals(object).
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// This overload differs from Equals(GrafcetActionKind) only in passing comp to the GrafcetTerm
    /// and option comparisons. The string fields are compared ordinally in both.
    /// </summary>
    public bool Equals(GrafcetActionKind obj, IEqualityComparer comp)
    {
        // Different tags mean different cases, so the fields are never compared across cases.
        if (obj == null || Tag != obj.Tag)
        {
            return false;
        }

        if (this is ContinuousAction continuous)
        {
            var otherContinuous = (ContinuousAction)obj;
            return continuous.assignationCondition.Equals(otherContinuous.assignationCondition, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, continuous.timeLimitMsOpt, otherContinuous.timeLimitMsOpt);
        }
        if (this is StoredOnActivation activation)
        {
            var otherActivation = (StoredOnActivation)obj;
            return string.Equals(activation.targetVar, otherActivation.targetVar)
                && string.Equals(activation.valueText, otherActivation.valueText);
        }
        if (this is StoredOnDeactivation deactivation)
        {
            var otherDeactivation = (StoredOnDeactivation)obj;
            return string.Equals(deactivation.targetVar, otherDeactivation.targetVar)
                && string.Equals(deactivation.valueText, otherDeactivation.valueText);
        }
        if (this is StoredOnEvent onEvent)
        {
            var otherEvent = (StoredOnEvent)obj;
            return onEvent.eventTerm.Equals(otherEvent.eventTerm, comp)
                && string.Equals(onEvent.targetVar, otherEvent.targetVar)
                && string.Equals(onEvent.valueText, otherEvent.valueText);
        }

        // As in CompareTo, falling through means the tag is 4.
        var forcing = (ForcingOrderAction)this;
        var otherForcing = (ForcingOrderAction)obj;
        return string.Equals(forcing.targetChartId, otherForcing.targetChartId)
            && string.Equals(forcing.situationSpec, otherForcing.situationSpec);
    }

    /// <summary>
    /// Any obj that is not a GrafcetActionKind, including null, is unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        var other = obj as GrafcetActionKind;
        if (other != null)
        {
            return Equals(other, comp);
        }
        return false;
    }

    /// <summary>
    /// Uses GrafcetTerm's own Equals and F# ER equality for the option. This is the path taken by
    /// Equals(object) and by generic collections.
    /// </summary>
    public bool Equals(GrafcetActionKind obj)
    {
        if (obj == null || Tag != obj.Tag)
        {
            return false;
        }

        if (this is ContinuousAction continuous)
        {
            var otherContinuous = (ContinuousAction)obj;
            return continuous.assignationCondition.Equals(otherContinuous.assignationCondition)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(continuous.timeLimitMsOpt, otherContinuous.timeLimitMsOpt);
        }
        if (this is StoredOnActivation activation)
        {
            var otherActivation = (StoredOnActivation)obj;
            return string.Equals(activation.targetVar, otherActivation.targetVar)
                && string.Equals(activation.valueText, otherActivation.valueText);
        }
        if (this is StoredOnDeactivation deactivation)
        {
            var otherDeactivation = (StoredOnDeactivation)obj;
            return string.Equals(deactivation.targetVar, otherDeactivation.targetVar)
                && string.Equals(deactivation.valueText, otherDeactivation.valueText);
        }
        if (this is StoredOnEvent onEvent)
        {
            var otherEvent = (StoredOnEvent)obj;
            return onEvent.eventTerm.Equals(otherEvent.eventTerm)
                && string.Equals(onEvent.targetVar, otherEvent.targetVar)
                && string.Equals(onEvent.valueText, otherEvent.valueText);
        }

        var forcing = (ForcingOrderAction)this;
        var otherForcing = (ForcingOrderAction)obj;
        return string.Equals(forcing.targetChartId, otherForcing.targetChartId)
            && string.Equals(forcing.situationSpec, otherForcing.situationSpec);
    }

    /// <summary>
    /// Sealed, like GetHashCode, so that equality and hashing stay defined only here for every
    /// case.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        var other = obj as GrafcetActionKind;
        if (other != null)
        {
            return Equals(other);
        }
        return false;
    }

    /// <summary>
    /// The proxy below replaces the default field view in the debugger, and DebuggerDisplay shows
    /// the F# formatted text.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(ContinuousActionDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ContinuousAction : GrafcetActionKind
    {
        public GrafcetTerm assignationCondition { get; }
        public FSharpOption<int> timeLimitMsOpt { get; }

        /// <summary>
        /// Tag 0 ties this class to the IsContinuousAction property and to the first branch of each
        /// comparison method.
        /// </summary>
        internal ContinuousAction(GrafcetTerm _assignationCondition, FSharpOption<int> _timeLimitMsOpt) : base(0)
        {
            assignationCondition = _assignationCondition;
            timeLimitMsOpt = _timeLimitMsOpt;
        }
    }

    [Serializable]
    [DebuggerTypeProxy(typeof(StoredOnActivationDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class StoredOnActivation : GrafcetActionKind
    {
        public string targetVar { get; }
        public string valueText { get; }

        /// <summary>
        /// Tags 1 to 4 in the following constructors follow the same order as the Is* properties.
        /// </summary>
        internal StoredOnActivation(string _targetVar, string _valueText) : base(1)
        {
            targetVar = _targetVar;
            valueText = _valueText;
        }
    }

    [Serializable]
    [DebuggerTypeProxy(typeof(StoredOnDeactivationDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class StoredOnDeactivation : GrafcetActionKind
    {
        public string targetVar { get; }
        public string valueText { get; }

        internal StoredOnDeactivation(string _targetVar, string _valueText) : base(2)
        {
            targetVar = _targetVar;
            valueText = _valueText;
        }
    }

    [Serializable]
    [DebuggerTypeProxy(typeof(StoredOnEventDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class StoredOnEvent : GrafcetActionKind
    {
        public GrafcetTerm eventTerm { get; }
        public string targetVar { get; }
        public string valueText { get; }

        internal StoredOnEvent(GrafcetTerm _eventTerm, string _targetVar, string _valueText) : base(3)
        {
            eventTerm = _eventTerm;
            targetVar = _targetVar;
            valueText = _valueText;
        }
    }

    [Serializable]
    [DebuggerTypeProxy(typeof(ForcingOrderActionDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ForcingOrderAction : GrafcetActionKind
    {
        public string targetChartId { get; }
        public string situationSpec { get; }

        internal ForcingOrderAction(string _targetChartId, string _situationSpec) : base(4)
        {
            targetChartId = _targetChartId;
            situationSpec = _situationSpec;
        }
    }

    /// <summary>
    /// Each debug view exposes one case's properties to the debugger and hides the wrapped object
    /// itself.
    /// </summary>
    internal class ContinuousActionDebugView
    {
        /// <summary>
        /// Never-browsable, so the debugger lists only the forwarded properties and not this field
        /// a second time.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ContinuousAction _obj;

        public ContinuousActionDebugView(ContinuousAction obj)
        {
            _obj = obj;
        }

        public GrafcetTerm assignationCondition => _obj.assignationCondition;
        public FSharpOption<int> timeLimitMsOpt => _obj.timeLimitMsOpt;
    }

    internal class StoredOnActivationDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal StoredOnActivation _obj;

        public StoredOnActivationDebugView(StoredOnActivation obj)
        {
            _obj = obj;
        }

        public string targetVar => _obj.targetVar;
        public string valueText => _obj.valueText;
    }

    internal class StoredOnDeactivationDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal StoredOnDeactivation _obj;

        public StoredOnDeactivationDebugView(StoredOnDeactivation obj)
        {
            _obj = obj;
        }

        public string targetVar => _obj.targetVar;
        public string valueText => _obj.valueText;
    }

    internal class StoredOnEventDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal StoredOnEvent _obj;

        public StoredOnEventDebugView(StoredOnEvent obj)
        {
            _obj = obj;
        }

        public GrafcetTerm eventTerm => _obj.eventTerm;
        public string targetVar => _obj.targetVar;
        public string valueText => _obj.valueText;
    }

    /// <summary>
    /// This is the last proxy, for tag 4, with the same shape as the four before it.
    /// </summary>
    internal class ForcingOrderActionDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ForcingOrderAction _obj;

        public ForcingOrderActionDebugView(ForcingOrderAction obj)
        {
            _obj = obj;
        }

        public string targetChartId => _obj.targetChartId;
        public string situationSpec => _obj.situationSpec;
    }
}
