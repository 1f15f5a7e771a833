/*
 * Turns the reset edges, mutexes, zone mutexes and interlocks of one work item into text labels,
 * using small function objects derived from FSharpFunc. Filters capture an IrWork and keep only
 * the edge groups or mutexes that involve its Id. Selectors then map the kept items to string
 * lists. Formatters build text through F# printf-style curried functions. Each layer of adapters
 * wraps the next partial application, so arguments can be supplied one at a time. Function objects
 * with no state are shared through a static Instance, while those that capture a work or group are
 * built per use.
 */
namespace Melronor.Export.CadTwinMedia
{
    using System;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Melronor.Core;
    using Melronor.Ir;
    using Melronor.Codegen;
    
    public static partial class AssemblySopEmitter
    {
        /// <summary>
        /// Labels an endpoint as its Ref followed by " |&gt;": for example, a Ref of "A" gives "A
        /// |&gt;". It holds no state, so one shared Instance is enough.
        /// </summary>
        [Serializable]
        internal sealed class EndpointRefLabeler
            : FSharpFunc<EndpointItem, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EndpointRefLabeler()
            {
            }
            
            public override string Invoke(EndpointItem s)
            {
                return s.Ref + " |>";
            }
            
            /// <summary>
            /// Shared by every EdgeSourceSelector call, because the labeling never depends on the
            /// group being mapped.
            /// </summary>
            internal static readonly EndpointRefLabeler Instance = new EndpointRefLabeler();
        }
        /// <summary>
        /// Maps an edge group to one label per source endpoint, kept in source order. Sources with
        /// Refs "A" and "B" give ["A |&gt;"; "B |&gt;"], and empty Sources give an empty list.
        /// </summary>
        [Serializable]
        internal sealed class EdgeSourceSelector
            : FSharpFunc<IrEdgeGroup, FSharpList<string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EdgeSourceSelector()
            {
            }
            
            /// <summary>
            /// The shared EndpointRefLabeler can be reused here because source labels carry no
            /// group-specific prefix, unlike target labels in EdgeSecondarySelector.
            /// </summary>
            public override FSharpList<string> Invoke(IrEdgeGroup e)
            {
                return ListModule.Map<EndpointItem, string>(EndpointRefLabeler.Instance, e.Sources);
            }
            
            internal static readonly EdgeSourceSelector Instance = new EdgeSourceSelector();
        }
        /// <summary>
        /// Predicate that keeps only ExplicitReset edge groups whose Targets include the captured
        /// work, so it selects resets aimed at that work.
        /// </summary>
        [Serializable]
        internal sealed class EdgeSourceFilter
            : FSharpFunc<IrEdgeGroup, bool>
        {
            /// <summary>
            /// The work whose Id is looked up. The constructor stores it without a null check, and
            /// Invoke dereferences it whenever the op matches, so a null Work throws
            /// NullReferenceException then.
            /// </summary>
            public IrWork Work;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EdgeSourceFilter(IrWork w)
            {
                this.Work = w;
            }
            
            public override bool Invoke(IrEdgeGroup e)
            {
                // Ops are compared with F# generic structural equality rather than by reference,
                // so any CausalOp value equal to ExplicitReset matches.
                CausalOp op = e.Op;
                CausalOp explicitReset = CausalOp.ExplicitReset;
                if (op.Equals(explicitReset, LanguagePrimitives.GenericEqualityComparer))
                {
                    // Targets are consulted only after the op test passes. Any other op returns
                    // false at once, whatever the endpoints contain.
                    return contains(e.Targets, Work.Id);
                }
                return false;
            }
        }
        /// <summary>
        /// Captures one edge group so that each of its targets is prefixed with that group's
        /// operator symbol. If Op.Symbol is "S" and a target's Ref is "T", the label is "S T".
        /// </summary>
        [Serializable]
        internal sealed class EdgeTargetLabeler
            : FSharpFunc<EndpointItem, string>
        {
            /// <summary>
            /// Set once by the constructor. Every label made by this instance reads Group.Op.Symbol
            /// from it, so an instance must not be reused across groups.
            /// </summary>
            public IrEdgeGroup Group;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EdgeTargetLabeler(IrEdgeGroup e)
            {
                this.Group = e;
            }
            
            public override string Invoke(EndpointItem t)
            {
                return Group.Op.Symbol + " " + t.Ref;
            }
        }
        /// <summary>
        /// Maps an edge group to one label per target endpoint. A fresh EdgeTargetLabeler is built
        /// for each group because the prefix depends on that group's Op, so no single shared
        /// labeler would do.
        /// </summary>
        [Serializable]
        internal sealed class EdgeSecondarySelector
            : FSharpFunc<IrEdgeGroup, FSharpList<string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EdgeSecondarySelector()
            {
            }
            
            public override FSharpList<string> Invoke(IrEdgeGroup e)
            {
                // Target order is kept, and a group with no Targets yields an empty list.
                return ListModule.Map<EndpointItem, string>(new EdgeTargetLabeler(e), e.Targets);
            }
            
            internal static readonly EdgeSecondarySelector Instance = new EdgeSecondarySelector();
        }
        /// <summary>
        /// Predicate that keeps PureReset or TokenReset edge groups whose Sources contain the
        /// captured work. It mirrors EdgeSourceFilter, but tests different ops and looks at sources
        /// rather than targets.
        /// </summary>
        [Serializable]
        internal sealed class EdgeSecondaryFilter
            : FSharpFunc<IrEdgeGroup, bool>
        {
            /// <summary>
            /// Set once by the constructor and read only when one of the two ops matches. A null
            /// Work throws only in that case.
            /// </summary>
            public IrWork Work;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EdgeSecondaryFilter(IrWork w)
            {
                this.Work = w;
            }
            
            public override bool Invoke(IrEdgeGroup e)
            {
                // PureReset is tested first. On a match, control skips straight to the Sources
                // check.
                CausalOp op = e.Op;
                CausalOp resetOp = CausalOp.PureReset;
                if (!op.Equals(resetOp, LanguagePrimitives.GenericEqualityComparer))
                {
                    // The same locals are reused for the second comparison. Only an op equal to
                    // neither PureReset nor TokenReset returns false.
                    op = e.Op;
                    resetOp = CausalOp.TokenReset;
                    if (!op.Equals(resetOp, LanguagePrimitives.GenericEqualityComparer))
                    {
                        return false;
                    }
                }
                // Reached for either matching op, so both reset kinds share this one membership
                // test against Sources.
                return contains(e.Sources, Work.Id);
            }
        }
        /// <summary>
        /// Gives the other side of a pairwise mutex relative to the captured work. The result holds
        /// zero or one id, so the results for many mutexes can be appended without a special case.
        /// </summary>
        [Serializable]
        internal sealed class MutexPartnerSelector
            : FSharpFunc<IrMutex, FSharpList<string>>
        {
            public IrWork Work;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal MutexPartnerSelector(IrWork w)
            {
                this.Work = w;
            }
            
            /// <summary>
            /// For a mutex with Left "A" and Right "B" and a work Id of "B", the first test fails,
            /// the second matches, and the result is ["A"].
            /// </summary>
            public override FSharpList<string> Invoke(IrMutex m)
            {
                // string.Equals here is ordinal and case-sensitive and treats two nulls as equal.
                // Left is tested first, so a mutex whose sides both equal the work Id returns
                // Right, which is the work's own id.
                if (string.Equals(m.Left, Work.Id))
                {
                    return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
                }
                if (string.Equals(m.Right, Work.Id))
                {
                    return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
                }
                // A mutex that does not mention the work contributes nothing.
                return FSharpList<string>.Empty;
            }
        }
        /// <summary>
        /// Final stage of a string-then-int formatter. It forwards the int unchanged to the
        /// function that the string stage produced.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapter
            : FSharpFunc<int, string>
        {
            /// <summary>
            /// Hidden from debugger variable windows. Invoke reads it on every call, so it must be
            /// set by the constructor before use.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToStringAdapter(FSharpFunc<int, string> clo2)
            {
                this.Inner = clo2;
            }
            
            public override string Invoke(int arg20)
            {
                return Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// First stage of a two-argument formatter. It applies Outer to the string, then wraps the
        /// int-taking result in IntToStringAdapter, so the string and the int can be supplied
        /// separately.
        /// </summary>
        [Serializable]
        internal sealed class StringIntStringPartial
            : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringIntStringPartial(FSharpFunc<string, FSharpFunc<int, string>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> clo2 = Outer.Invoke(arg10);
                return new IntToStringAdapter(clo2);
            }
        }
        /// <summary>
        /// Renders a zone mutex as its name followed by its capacity. For example, Name "Z1" and
        /// Capacity 3 give "Z1(cap 3)". It holds no state, so it is shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class ZoneMutexFormatter
            : FSharpFunc<IrZoneMutex, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ZoneMutexFormatter()
            {
            }
            
            public override string Invoke(IrZoneMutex z)
            {
                // The format is built on each call. "%s(cap %d)" fixes the argument order as one
                // string, then one int, which is why the curried type is string to int to string.
                FSharpFunc<string, FSharpFunc<int, string>> fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s(cap %d)"));
                // InvokeFast supplies both arguments through the StringIntStringPartial chain.
                // Name fills %s and Capacity fills %d.
                return FSharpFunc<string, int>.InvokeFast<string>(new StringIntStringPartial(fmt), z.Name, z.Capacity);
            }
            
            internal static readonly ZoneMutexFormatter Instance = new ZoneMutexFormatter();
        }
        /// <summary>
        /// Predicate that keeps zone mutexes for which ContainsStringAlt, given the captured work's
        /// Id and the zone's Members, returns true.
        /// </summary>
        [Serializable]
        internal sealed class ZoneMutexFilter
            : FSharpFunc<IrZoneMutex, bool>
        {
            public IrWork Work;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ZoneMutexFilter(IrWork w)
            {
                this.Work = w;
            }
            
            public override bool Invoke(IrZoneMutex z)
            {
                string workId = Work.Id;
                FSharpList<string> members = z.Members;
                // The work Id is passed as both of the first two arguments, and the member list is
                // passed last.
                return ContainsStringAlt<string>(workId, workId, members);
            }
        }
        /// <summary>
        /// Projects an interlock spec to its Expr string, unchanged. It is stateless and shared
        /// through Instance.
        /// </summary>
        [Serializable]
        internal sealed class InterlockExprSelector
            : FSharpFunc<IrInterlockSpec, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal InterlockExprSelector()
            {
            }
            
            public override string Invoke(IrInterlockSpec i)
            {
                return i.Expr;
            }
            
            internal static readonly InterlockExprSelector Instance = new InterlockExprSelector();
        }
        /// <summary>
        /// Final stage of a two-string formatter. It forwards the second string to the function
        /// produced by the first.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringAdapter
            : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringToStringAdapter(FSharpFunc<string, string> clo2)
            {
                this.Inner = clo2;
            }
            
            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// First stage of a curried string-to-string-to-string function. After it receives the
        /// first string, it wraps the resulting stage in StringToStringAdapter, so the two strings
        /// can be applied one at a time.
        /// </summary>
        [Serializable]
        internal sealed class ActuatorFormatter
            : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ActuatorFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                // Outer is applied at once, so any work it does for the first argument happens
                // here rather than when the second string arrives.
                FSharpFunc<string, string> clo2 = Outer.Invoke(arg10);
                return new StringToStringAdapter(clo2);
            }
        }
        /// <summary>
        /// Same forwarding as IntToStringAdapter, but a distinct type, used only as the int stage
        /// returned by StringIntStringPartialAlt.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapterAlt
            : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToStringAdapterAlt(FSharpFunc<int, string> clo2)
            {
                this.Inner = clo2;
            }
            
            public override string Invoke(int arg20)
            {
                return Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// Two-argument string-then-int stage, the same in shape as StringIntStringPartial. It
        /// hands the int stage to IntToStringAdapterAlt.
        /// </summary>
        [Serializable]
        internal sealed class StringIntStringPartialAlt
            : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringIntStringPartialAlt(FSharpFunc<string, FSharpFunc<int, string>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> clo2 = Outer.Invoke(arg10);
                return new IntToStringAdapterAlt(clo2);
            }
        }
        /// <summary>
        /// Last stage of the three-argument chain behind SensorOnTextFormatter. It forwards the
        /// final string to the function built from the first two arguments.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringAdapterAlt
            : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringToStringAdapterAlt(FSharpFunc<string, string> clo3)
            {
                this.Inner = clo3;
            }
            
            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }
        /// <summary>
        /// Middle stage of a string, int, string chain. It applies Inner to the int and wraps the
        /// string-taking result in StringToStringAdapterAlt.
        /// </summary>
        [Serializable]
        internal sealed class IntStringStringPartial
            : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntStringStringPartial(FSharpFunc<int, FSharpFunc<string, string>> clo2)
            {
                this.Inner = clo2;
            }
            
            public override FSharpFunc<string, string> Invoke(int arg20)
            {
                FSharpFunc<string, string> clo3 = Inner.Invoke(arg20);
                return new StringToStringAdapterAlt(clo3);
            }
        }
        /// <summary>
        /// First stage of a three-argument formatter taking a string, an int and a string. Applying
        /// "s", 2 and "t" calls Outer with "s", then its result with 2, then that result with "t".
        /// Along the way, the chain passes through IntStringStringPartial and
        /// StringToStringAdapterAlt.
        /// </summary>
        [Serializable]
        internal sealed class SensorOnTextFormatter
            : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SensorOnTextFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<int, FSharpFunc<string, string>> clo2 = Outer.Invoke(arg10);
                return new IntStringStringPartial(clo2);
            }
        }
        /// <summary>
        /// Int stage of the two-argument chain started by EnUnboundSensorFormatter. It forwards the
        /// int unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapterBis
            : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToStringAdapterBis(FSharpFunc<int, string> clo2)
            {
                this.Inner = clo2;
            }
            
            public override string Invoke(int arg20)
            {
                return Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// String-then-int formatter stage. It applies Outer to the string and returns
        /// IntToStringAdapterBis, which receives the int.
        /// </summary>
        [Serializable]
        internal sealed class EnUnboundSensorFormatter
            : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EnUnboundSensorFormatter(FSharpFunc<string, FSharpFunc<int, string>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> clo2 = Outer.Invoke(arg10);
                return new IntToStringAdapterBis(clo2);
            }
        }
        /// <summary>
        /// Final string stage of the EnOnSensorFormatter chain. It forwards the last string
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringAdapterBis
            : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringToStringAdapterBis(FSharpFunc<string, string> clo3)
            {
                this.Inner = clo3;
            }
            
            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }
        /// <summary>
        /// Middle stage of the EnOnSensorFormatter chain. It applies Inner to the int and wraps the
        /// result in StringToStringAdapterBis.
        /// </summary>
        [Serializable]
        internal sealed class IntStringStringPartialBis
            : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntStringStringPartialBis(FSharpFunc<int, FSharpFunc<string, string>> clo2)
            {
                this.Inner = clo2;
            }
            
            public override FSharpFunc<string, string> Invoke(int arg20)
            {
                FSharpFunc<string, string> clo3 = Inner.Invoke(arg20);
                return new StringToStringAdapterBis(clo3);
            }
        }
        /// <summary>
        /// First stage of a string, int, string formatter built the same way as
        /// SensorOnTextFormatter, but with its own Bis adapter types for the later stages.
        /// </summary>
        [Serializable]
        internal sealed class EnOnSensorFormatter
            : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EnOnSensorFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<int, FSharpFunc<string, string>> clo2 = Outer.Invoke(arg10);
                return new IntStringStringPartialBis(clo2);
            }
        }
        /// <summary>
        /// Int stage of the two-argument chain started by DeUnboundSensorFormatter. It forwards the
        /// int unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapterTer
            : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToStringAdapterTer(FSharpFunc<int, string> clo2)
            {
                this.Inner = clo2;
            }
            
            public override string Invoke(int arg20)
            {
                return Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// String-then-int formatter stage. It applies Outer to the string and returns
        /// IntToStringAdapterTer, which receives the int.
        /// </summary>
        [Serializable]
        internal sealed class DeUnboundSensorFormatter
            : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DeUnboundSensorFormatter(FSharpFunc<string, FSharpFunc<int, string>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> clo2 = Outer.Invoke(arg10);
                return new IntToStringAdapterTer(clo2);
            }
        }
        /// <summary>
        /// Final string stage of the DeOnSensorFormatter chain. It forwards the last string
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringAdapterTer
            : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringToStringAdapterTer(FSharpFunc<string, string> clo3)
            {
                this.Inner = clo3;
            }
            
            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }
        /// <summary>
        /// Middle stage of the DeOnSensorFormatter chain. It applies Inner to the int and wraps the
        /// result in StringToStringAdapterTer.
        /// </summary>
        [Serializable]
        internal sealed class IntStringStringPartialTer
            : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntStringStringPartialTer(FSharpFunc<int, FSharpFunc<string, string>> clo2)
            {
                this.Inner = clo2;
            }
            
            public override FSharpFunc<string, string> Invoke(int arg20)
            {
                FSharpFunc<string, string> clo3 = Inner.Invoke(arg20);
                return new StringToStringAdapterTer(clo3);
            }
        }
        /// <summary>
        /// First stage of a string, int, string formatter with the same shape as
        /// EnOnSensorFormatter, but with its own Ter adapter types for the later stages.
        /// </summary>
        [Serializable]
        internal sealed class DeOnSensorFormatter
            : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DeOnSensorFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<int, FSharpFunc<string, string>> clo2 = Outer.Invoke(arg10);
                return new IntStringStringPartialTer(clo2);
            }
        }
        /// <summary>
        /// Int stage of the two-argument chain started by JaUnboundSensorFormatter. It forwards the
        /// int unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapterQuater
            : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToStringAdapterQuater(FSharpFunc<int, string> clo2)
            {
                this.Inner = clo2;
            }
            
            public override string Invoke(int arg20)
            {
                return Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// String-then-int formatter stage. It applies Outer to the string and returns
        /// IntToStringAdapterQuater, which receives the int.
        /// </summary>
        [Serializable]
        internal sealed class JaUnboundSensorFormatter
            : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal JaUnboundSensorFormatter(FSharpFunc<string, FSharpFunc<int, string>> clo1)
            {
                this.Outer = clo1;
            }
            
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> clo2 = Outer.Invoke(arg10);
                return new IntToStringAdapterQuater(clo2);
            }
        }
        /// <summary>
        /// Final string stage, with the same forwarding as the other StringToStringAdapter
        /// variants. Its Inner is set once by the constructor.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringAdapterQuater
            : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringToStringAdapterQuater(FSharpFunc<string, string> clo3)
            {
                this.Inner = clo3;
            }
            
            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }
        [Serializable]
        internal sealed partial class IntStringStringPartialQuater
            : FSharpFunc<int, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Holds the int-taking stage of a string, int, string chain. It is hidden from
            /// debugger windows and set once by the constructor, like the Inner field of the Bis
            /// and Ter middle stages.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntStringStringPartialQuater(FSharpFunc<int, FSharpFunc<string, string>> clo2)
            {
                this.Inner = clo2;
            }
        }
    }
}
