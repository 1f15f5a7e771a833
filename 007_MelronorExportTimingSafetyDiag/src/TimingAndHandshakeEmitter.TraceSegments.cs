/*
 * Turns parts of a project IR into trace segments for a timing and handshake diagnostic, and
 * defines the records that hold the resulting charts. CallSegmentMapper and WorkCallSegments give
 * one segment per call binding of a work. EdgeGroupSegmentMapper, with its endpoint filter and
 * resolver, gives one segment per edge group, and MutexPairSegmentMapper one per mutex pair. Each
 * segment carries an event key, a role tag, a detail string and the ordered list of works it
 * charts. These mappers share one injected resolve function from an id string to an IrWork.
 * WorkLookup separately searches ir.Works by Id or QualifiedId, and Trace and Chart are immutable
 * records with structural equality.
 */
using System;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class TimingAndHandshakeEmitter
{
    /// <summary>
    /// Maps one call spec of a fixed calling work to a segment with role tag "CALL_DEVICE_HS". The
    /// charted series holds the caller and the resolved target work.
    /// </summary>
    [Serializable]
    internal sealed class CallSegmentMapper : FSharpFunc<IrCallSpec, Segment>
    {
        /// <summary>
        /// Id-to-work function supplied by the caller and shared with the other mappers; how an
        /// unknown id is treated is up to that function.
        /// </summary>
        public FSharpFunc<string, IrWork> resolve;

        /// <summary>
        /// The calling work, fixed per instance so every call spec mapped by this object is
        /// attributed to the same caller.
        /// </summary>
        public IrWork Work;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CallSegmentMapper(FSharpFunc<string, IrWork> resolve, IrWork work)
        {
            this.resolve = resolve;
            Work = work;
        }

        public override Segment Invoke(IrCallSpec c)
        {
            // The target is looked up by the call's TargetWorkId. RawTargetRef is used only for
            // the detail text below, so the two may differ.
            IrWork irWork = resolve.Invoke(c.TargetWorkId);
            // Event key built from the call id, e.g. CallId "C7" gives "CALL:C7"; segments of
            // other kinds use the "STEP:" and "MUTEX:" prefixes instead.
            string event_ = "CALL:" + c.CallId;
            string role = "CALL_DEVICE_HS";
            // Detail text reads caller then raw target, e.g. QualifiedId "A.B" and RawTargetRef
            // "dev1" give "A.B -> dev1".
            string detail = Work.QualifiedId + " -> " + c.RawTargetRef;
            // Series order is fixed: caller first, target second. Anything that reads the series
            // by position depends on this order.
            FSharpList<IrWork> series = FSharpList<IrWork>.Cons(Work, FSharpList<IrWork>.Cons(irWork, FSharpList<IrWork>.Empty));
            // Only call segments attach their IrCallSpec, as Some(c). The edge-group and mutex
            // mappers pass null in that position.
            return new Segment(event_, role, detail, series, FSharpOption<IrCallSpec>.Some(c), null, "Command and completion feedback resolved through the Call's bound target; four-phase engineering scenario.");
        }
    }

    /// <summary>
    /// Expands one work into its call segments, one per entry of CallBindings in the same order; a
    /// work with no bindings yields an empty list.
    /// </summary>
    [Serializable]
    internal sealed class WorkCallSegments : FSharpFunc<IrWork, FSharpList<Segment>>
    {
        public FSharpFunc<string, IrWork> resolve;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkCallSegments(FSharpFunc<string, IrWork> resolve)
        {
            this.resolve = resolve;
        }

        public override FSharpList<Segment> Invoke(IrWork w)
        {
            // A fresh CallSegmentMapper is built per work so that it captures w as the caller for
            // all of that work's bindings.
            return ListModule.Map<IrCallSpec, Segment>(new CallSegmentMapper(resolve, w), w.CallBindings);
        }
    }

    /// <summary>
    /// Resolves an endpoint to its work by passing the endpoint's Ref to the shared resolve
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class EndpointWorkResolver : FSharpFunc<EndpointItem, IrWork>
    {
        public FSharpFunc<string, IrWork> resolve;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EndpointWorkResolver(FSharpFunc<string, IrWork> resolve)
        {
            this.resolve = resolve;
        }

        public override IrWork Invoke(EndpointItem p)
        {
            return resolve.Invoke(p.Ref);
        }
    }

    /// <summary>
    /// Predicate that keeps every endpoint whose role is not ExitRole.
    /// </summary>
    [Serializable]
    internal sealed class NotExitRoleFilter : FSharpFunc<EndpointItem, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NotExitRoleFilter()
        {
        }

        public override bool Invoke(EndpointItem p)
        {
            EndpointRole role = p.Role;
            EndpointRole other = EndpointRole.ExitRole;
            // Roles are compared with F# generic equality, so any role value other than ExitRole
            // passes the filter.
            return !role.Equals(other, LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The filter holds no state, so one shared instance is reused for every call.
        /// </summary>
        internal static readonly NotExitRoleFilter Instance = new NotExitRoleFilter();
    }

    /// <summary>
    /// Maps one edge group to a segment with role tag "STEP_HANDOVER_HS". The series lists the
    /// works of its source and target endpoints, with exit-role endpoints excluded.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupSegmentMapper : FSharpFunc<IrEdgeGroup, Segment>
    {
        public FSharpFunc<string, IrWork> resolve;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EdgeGroupSegmentMapper(FSharpFunc<string, IrWork> resolve)
        {
            this.resolve = resolve;
        }

        public override Segment Invoke(IrEdgeGroup e)
        {
            // Sources come before targets, exit-role endpoints are dropped, and the rest are
            // resolved in order. For example, sources [a] and targets [b, x(exit)] give [work a,
            // work b]. A work that is both a source and a target appears twice.
            FSharpList<IrWork> item = ListModule.Map<EndpointItem, IrWork>(new EndpointWorkResolver(resolve), ListModule.Filter<EndpointItem>(NotExitRoleFilter.Instance, Operators.op_Append(e.Sources, e.Targets)));
            // Event key from the group uid, e.g. Uid "E3" gives "STEP:E3".
            string item2 = "STEP:" + e.Uid;
            string item3 = "STEP_HANDOVER_HS";
            // Detail is the group scope, a space, then the operator's Symbol.
            string item4 = e.Scope + " " + e.Op.Symbol;
            // No call spec is attached for edge-group segments.
            return new Segment(item2, item3, item4, item, null, null, "All source completions precede target activation; scan commit separation is shown.");
        }
    }

    /// <summary>
    /// Predicate that is true for every edge group whose operator is not CausalOp.ExplicitReset.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EdgeGroupFilter()
        {
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            CausalOp op = e.Op;
            CausalOp other = CausalOp.ExplicitReset;
            return !op.Equals(other, LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The filter holds no state, so a single instance is shared.
        /// </summary>
        internal static readonly EdgeGroupFilter Instance = new EdgeGroupFilter();
    }

    /// <summary>
    /// Maps one mutex pair to a segment with role tag "MUTEX_PAIR_HS" that charts the two works
    /// named by Left and Right.
    /// </summary>
    [Serializable]
    internal sealed class MutexPairSegmentMapper : FSharpFunc<IrMutex, Segment>
    {
        public FSharpFunc<string, IrWork> resolve;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal MutexPairSegmentMapper(FSharpFunc<string, IrWork> resolve)
        {
            this.resolve = resolve;
        }

        public override Segment Invoke(IrMutex m)
        {
            // The key keeps side order, e.g. Left "P" and Right "Q" give "MUTEX:P:Q", so the pair
            // (Q, P) would produce a different key.
            string event_ = "MUTEX:" + m.Left + ":" + m.Right;
            string role = "MUTEX_PAIR_HS";
            string detail = m.Left + " <|> " + m.Right;
            // Both sides go through resolve using the raw Left and Right strings, left first, so
            // the series order matches the key and detail order.
            FSharpList<IrWork> series = FSharpList<IrWork>.Cons(resolve.Invoke(m.Left), FSharpList<IrWork>.Cons(resolve.Invoke(m.Right), FSharpList<IrWork>.Empty));
            return new Segment(event_, role, detail, series, null, null, "Opposing command exclusion scenario; no simultaneous output permission.");
        }
    }

    /// <summary>
    /// Projects a work to its short Id, not its QualifiedId.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkIdSelector()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        /// <summary>
        /// The selector holds no state, so one shared instance is used.
        /// </summary>
        internal static readonly WorkIdSelector Instance = new WorkIdSelector();
    }

    /// <summary>
    /// Predicate that matches a work when the stored id equals either its Id or its QualifiedId.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        /// <summary>
        /// The id being searched for, captured per lookup.
        /// </summary>
        public string id;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkIdMatcher(string id)
        {
            this.id = id;
        }

        public override bool Invoke(IrWork w)
        {
            // Id is tested first, and QualifiedId is checked only when Id differs. Both
            // comparisons are ordinal and case-sensitive.
            if (!string.Equals(w.Id, id))
            {
                return string.Equals(w.QualifiedId, id);
            }

            return true;
        }
    }

    /// <summary>
    /// Option-returning lookup of a work by id over the IR's Works list; it yields None when no
    /// work matches.
    /// </summary>
    [Serializable]
    internal sealed class WorkLookup : FSharpFunc<string, FSharpOption<IrWork>>
    {
        public ControlProjectIr ir;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkLookup(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        public override FSharpOption<IrWork> Invoke(string id)
        {
            // TryFind returns the first match in list order. If one work's Id equals another
            // work's QualifiedId, the one earlier in ir.Works wins.
            return ListModule.TryFind<IrWork>(new WorkIdMatcher(id), ir.Works);
        }
    }

    /// <summary>
    /// Immutable record for one charted signal: a name, a role and a list of (double, bool) event
    /// pairs. It supports structural equality, hashing and ordering.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class Trace : global::System.IEquatable<Trace>, global::System.Collections.IStructuralEquatable, global::System.IComparable<Trace>, IComparable, global::System.Collections.IStructuralComparable
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string NameText;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string RoleText;

        /// <summary>
        /// Event pairs, kept in the order given and compared element by element as an F# list.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<double, bool>> EventList;

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        internal string Name
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return NameText;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        internal string Role
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return RoleText;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        internal FSharpList<Tuple<double, bool>> Events
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return EventList;
            }
        }

        /// <summary>
        /// DynamicDependency keeps this record's fields and properties when trimming, because the
        /// %+A printing in ToString finds them by reflection.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Trace))]
        internal Trace(string name, string role, FSharpList<Tuple<double, bool>> events)
        {
            NameText = name;
            RoleText = role;
            EventList = events;
        }

        /// <summary>
        /// Prints the record with F#'s %+A structured format, which includes field names.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Trace, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<Trace, string>, global::Microsoft.FSharp.Core.Unit, string, string, Trace>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordering is lexicographic: Name ordinally, then Role ordinally, then Events
        /// structurally. For example, names "A" and "B" give a negative result whatever the roles,
        /// and a non-null trace sorts after null.
        /// </summary>
        public int CompareTo(Trace obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    global::System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    int num = string.CompareOrdinal(NameText, obj.NameText);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = string.CompareOrdinal(RoleText, obj.RoleText);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    genericComparer = LanguagePrimitives.GenericComparer;
                    // Events are compared only when name and role are equal, using F#'s generic
                    // comparer over each list element.
                    return ((global::System.Collections.IStructuralComparable)EventList).CompareTo(obj.EventList, genericComparer);
                }

                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Non-generic entry point that casts its argument, so passing an object that is not a
        /// Trace throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((Trace)obj);
        }

        /// <summary>
        /// Same order as the typed CompareTo, except that the event lists are compared with the
        /// comparer the caller passes in.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            Trace trace = (Trace)obj;
            if (this != null)
            {
                if (trace != null)
                {
                    int num = string.CompareOrdinal(NameText, trace.NameText);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    int num2 = string.CompareOrdinal(RoleText, trace.RoleText);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    return ((global::System.Collections.IStructuralComparable)EventList).CompareTo(trace.EventList, comp);
                }

                return 1;
            }

            if (trace != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Hashes Events, then Role, then Name, which is the reverse of field order. Each step
        /// computes num = C + (h + (num &lt;&lt; 6) + (num &gt;&gt; 2)), and a null string
        /// contributes 0. Equal traces therefore hash equally.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (((global::System.Collections.IStructuralEquatable)EventList).GetHashCode(comp) + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                string text = RoleText;
                int num3;
                if (text != null)
                {
                    num3 = text.GetHashCode();
                }
                else
                {
                    num3 = 0;
                }

                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                int num4 = -1640531527;
                text = NameText;
                int num5;
                if (text != null)
                {
                    num5 = text.GetHashCode();
                }
                else
                {
                    num5 = 0;
                }

                num = num4 + (num5 + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equality under a supplied comparer: ordinal name and role first, then the event lists
        /// through that comparer. Any mismatch returns false at once.
        /// </summary>
        internal bool Equals(Trace obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(NameText, obj.NameText))
                    {
                        if (string.Equals(RoleText, obj.RoleText))
                        {
                            return ((global::System.Collections.IStructuralEquatable)EventList).Equals(obj.EventList, comp);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj != null);
        }

        /// <summary>
        /// Returns false when obj is null or not a Trace, before any field is compared.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            Trace trace = this;
            Trace trace2 = obj as Trace;
            if (trace2 != null)
            {
                return trace.Equals(trace2, comp);
            }

            return false;
        }

        /// <summary>
        /// Default equality. The event lists use F# ER equality, under which NaN equals NaN, so a
        /// trace holding NaN values still equals itself.
        /// </summary>
        public bool Equals(Trace obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(NameText, obj.NameText))
                    {
                        if (string.Equals(RoleText, obj.RoleText))
                        {
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<double, bool>>>(EventList, obj.EventList);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj != null);
        }

        /// <summary>
        /// Object overload: anything that is not a Trace, including null, is unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Trace trace = obj as Trace;
            if (trace != null)
            {
                return Equals(trace);
            }

            return false;
        }
    }

    /// <summary>
    /// Immutable record for one chart: its segment, its traces, a window length in milliseconds,
    /// fault and diagnosis texts, and a JSON limits object. It supports structural equality and
    /// hashing but no ordering.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class Chart : global::System.IEquatable<Chart>, global::System.Collections.IStructuralEquatable
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Segment SegmentData;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Trace> TraceList;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double WindowDurationMs;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string FaultText;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string DiagnosisText;

        /// <summary>
        /// Limits are compared and hashed through F# generic equality and hashing on the JsonObject
        /// instance itself.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::System.Text.Json.Nodes.JsonObject LimitsJson;

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        internal Segment Segment
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return SegmentData;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        internal FSharpList<Trace> Traces
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return TraceList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        internal double WindowMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return WindowDurationMs;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        internal string Fault
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return FaultText;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        internal string Diagnosis
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return DiagnosisText;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        internal global::System.Text.Json.Nodes.JsonObject Limits
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return LimitsJson;
            }
        }

        /// <summary>
        /// Same trimming guard as Trace, so the reflection-based %+A printing keeps working.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Chart))]
        internal Chart(Segment segment, FSharpList<Trace> traces, double windowMs, string fault, string diagnosis, global::System.Text.Json.Nodes.JsonObject limits)
        {
            SegmentData = segment;
            TraceList = traces;
            WindowDurationMs = windowMs;
            FaultText = fault;
            DiagnosisText = diagnosis;
            LimitsJson = limits;
        }

        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Chart, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<Chart, string>, global::Microsoft.FSharp.Core.Unit, string, string, Chart>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Hash order runs from the last field to the first: Limits, Diagnosis, Fault, WindowMs,
        /// Traces, Segment. It uses the same mixing step as Trace, and null strings count as 0.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Text.Json.Nodes.JsonObject>(comp, LimitsJson) + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                string text = DiagnosisText;
                int num3;
                if (text != null)
                {
                    num3 = text.GetHashCode();
                }
                else
                {
                    num3 = 0;
                }

                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                int num4 = -1640531527;
                text = FaultText;
                int num5;
                if (text != null)
                {
                    num5 = text.GetHashCode();
                }
                else
                {
                    num5 = 0;
                }

                num = num4 + (num5 + ((num << 6) + (num >> 2)));
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, WindowDurationMs) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((global::System.Collections.IStructuralEquatable)TraceList).GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((global::System.Collections.IStructuralEquatable)SegmentData).GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Fields are checked in declaration order with the supplied comparer, and the first
        /// mismatch returns false.
        /// </summary>
        internal bool Equals(Chart obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    Segment segment = SegmentData;
                    Segment segment2 = obj.SegmentData;
                    if (segment.Equals(segment2, comp))
                    {
                        FSharpList<Trace> fSharpList = TraceList;
                        FSharpList<Trace> fSharpList2 = obj.TraceList;
                        if (((global::System.Collections.IStructuralEquatable)fSharpList).Equals(fSharpList2, comp))
                        {
                            // Plain == on the window, so on this path two NaN windows are unequal.
                            // The typed Equals below treats them as equal.
                            if (WindowDurationMs == obj.WindowDurationMs)
                            {
                                if (string.Equals(FaultText, obj.FaultText))
                                {
                                    if (string.Equals(DiagnosisText, obj.DiagnosisText))
                                    {
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Text.Json.Nodes.JsonObject>(comp, LimitsJson, obj.LimitsJson);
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

            return !(obj != null);
        }

        /// <summary>
        /// Returns false for null or any object that is not a Chart.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            Chart chart = this;
            Chart chart2 = obj as Chart;
            if (chart2 != null)
            {
                return chart.Equals(chart2, comp);
            }

            return false;
        }

        public bool Equals(Chart obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (SegmentData.Equals(obj.SegmentData))
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Trace>>(TraceList, obj.TraceList))
                        {
                            double num = WindowDurationMs;
                            double num2 = obj.WindowDurationMs;
                            // The check num != num is true only for NaN, so two NaN windows count
                            // as equal. For example, 5.0 against 5.0 passes, and NaN against NaN
                            // also passes.
                            bool flag = num == num2 || (num != num && num2 != num2);
                            if (flag)
                            {
                                if (string.Equals(FaultText, obj.FaultText))
                                {
                                    if (string.Equals(DiagnosisText, obj.DiagnosisText))
                                    {
                                        // Limits are compared last, with F# ER generic equality.
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Text.Json.Nodes.JsonObject>(LimitsJson, obj.LimitsJson);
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

            return !(obj != null);
        }

        /// <summary>
        /// Object overload: anything that is not a Chart is unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Chart chart = obj as Chart;
            if (chart != null)
            {
                return Equals(chart);
            }

            return false;
        }
    }

    /// <summary>
    /// Int-to-string function object that forwards each call to its wrapped function unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosure : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntToStringClosure(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Curried string-then-int formatter. Applying a string yields the inner function's result,
    /// wrapped in an IntToStringClosure.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntClosureFactory : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringToIntClosureFactory(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string text)
        {
            // The string is applied at once. Only the int step is deferred to the returned
            // wrapper.
            FSharpFunc<int, string> impl = Inner.Invoke(text);
            return new IntToStringClosure(impl);
        }
    }
}
