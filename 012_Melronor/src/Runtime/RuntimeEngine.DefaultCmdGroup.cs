/*
 * Defines an immutable record that groups API rounds under one command work, with structural
 * equality, hashing and ordering, and a set of single-purpose function objects that act as map,
 * filter, key and comparer callbacks over works, API rounds and edge groups. Their input and
 * output types are built to fit each other. Work-to-Id pairs can build the worksById maps read by
 * the round filters. Edge-group pairs reduced to per-source target lists give the forward map read
 * by ApiDeadRewindMapper. Its (SystemName, ApiName) keyed output matches the lookup in
 * RoundSelfLoopingMapper, whose flagged rounds the flag comparer then orders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    /// <summary>
    /// Record of one command work's group. Comparison runs on the first three fields here and
    /// passes ties to RuntimeEngine.CompareGroupRest; hashing and comparer-based equality are
    /// likewise delegated to RuntimeEngine helpers.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    internal sealed class DefaultCmdGroup : IEquatable<DefaultCmdGroup>, IStructuralEquatable, IComparable<DefaultCmdGroup>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The constructor sets all eight backing fields, and each read-only property below returns
        /// one of them unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string commandWorkId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrApiRound> tokenlessApis;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrApiRound> productApis;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> observeWorkIds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool allSelfLooping;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool repeatDeclared;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool anyRepeatDeclared;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isProductOnly;

        /// <summary>
        /// The CompilationMapping index gives each property its position in the record, from 0 for
        /// CommandWorkId to 7 for IsProductOnly; F# reflection and printing use that order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal string CommandWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return commandWorkId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal FSharpList<IrApiRound> TokenlessApis
        {
            [DebuggerNonUserCode]
            get
            {
                return tokenlessApis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal FSharpList<IrApiRound> ProductApis
        {
            [DebuggerNonUserCode]
            get
            {
                return productApis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal FSharpList<string> ObserveWorkIds
        {
            [DebuggerNonUserCode]
            get
            {
                return observeWorkIds;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal bool AllSelfLooping
        {
            [DebuggerNonUserCode]
            get
            {
                return allSelfLooping;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal bool RepeatDeclared
        {
            [DebuggerNonUserCode]
            get
            {
                return repeatDeclared;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        internal bool AnyRepeatDeclared
        {
            [DebuggerNonUserCode]
            get
            {
                return anyRepeatDeclared;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        internal bool IsProductOnly
        {
            [DebuggerNonUserCode]
            get
            {
                return isProductOnly;
            }
        }

        /// <summary>
        /// Stores the arguments as given with no checks, so null strings or lists are kept and only
        /// show up later in comparison or printing.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DefaultCmdGroup))]
        internal DefaultCmdGroup(string commandWorkId, FSharpList<IrApiRound> tokenlessApis, FSharpList<IrApiRound> productApis, FSharpList<string> observeWorkIds, bool allSelfLooping, bool repeatDeclared, bool anyRepeatDeclared, bool isProductOnly)
        {
            this.commandWorkId = commandWorkId;
            this.tokenlessApis = tokenlessApis;
            this.productApis = productApis;
            this.observeWorkIds = observeWorkIds;
            this.allSelfLooping = allSelfLooping;
            this.repeatDeclared = repeatDeclared;
            this.anyRepeatDeclared = anyRepeatDeclared;
            this.isProductOnly = isProductOnly;
        }

        /// <summary>
        /// Uses the F# "%+A" format, which prints the record with its field names and the
        /// structured contents of its lists.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<DefaultCmdGroup, string>, Unit, string, string, DefaultCmdGroup>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by an ordinal comparison of commandWorkId, then tokenlessApis, then
        /// productApis, returning the first nonzero result; only when all three tie does
        /// RuntimeEngine.CompareGroupRest decide. A null argument sorts below a non-null instance.
        /// </summary>
        public int CompareTo(DefaultCmdGroup obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int value;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // Ordinal comparison works on UTF-16 code units, so "B" sorts before "a"
                    // because 66 is less than 97; the result may be any signed number, not just -1
                    // or 1.
                    value = string.CompareOrdinal(commandWorkId, obj.commandWorkId);
                    if (value < 0)
                    {
                        return value;
                    }
                    if (value > 0)
                    {
                        return value;
                    }
                        genericComparer = LanguagePrimitives.GenericComparer;
                    // List comparison goes element by element with the generic comparer. When one
                    // list is a prefix of the other, the shorter list sorts first.
                    int num = tokenlessApis.CompareTo(obj.tokenlessApis, genericComparer);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                        genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = productApis.CompareTo(obj.productApis, genericComparer);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    
                    // Ties on the first three fields are resolved by a RuntimeEngine helper that
                    // receives both groups and a null third argument.
                    return RuntimeEngine.CompareGroupRest(this, obj, null);
                }
                
                // A non-null group compares greater than a null one.
                return 1;
            }
            // Only reached when this is null: a null this is less than any non-null argument and
            // equal to a null one.
            if (obj != null)
            {
                return -1;
            }
            
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any object that is not a DefaultCmdGroup; null
        /// passes the cast and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((DefaultCmdGroup)obj);
        }

        /// <summary>
        /// Same field order as the typed CompareTo, but the caller's comparer is passed into the
        /// list comparisons and to CompareGroupRestWith, so a custom IComparer reaches nested
        /// elements.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast throws InvalidCastException when obj is another type; a null obj makes the
            // method return 1.
            DefaultCmdGroup defaultCmdGroup = (DefaultCmdGroup)obj;
            if (this != null)
            {
                if (defaultCmdGroup != null)
                {
                    int value = string.CompareOrdinal(commandWorkId, defaultCmdGroup.commandWorkId);
                    if (value < 0)
                    {
                        return value;
                    }
                    if (value > 0)
                    {
                        return value;
                    }
                    int num = tokenlessApis.CompareTo(defaultCmdGroup.tokenlessApis, comp);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = productApis.CompareTo(defaultCmdGroup.productApis, comp);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return RuntimeEngine.CompareGroupRestWith(comp, this, defaultCmdGroup, null);
                }
                
                return 1;
            }
            if (defaultCmdGroup != null)
            {
                return -1;
            }
            
            return 0;
        }

        /// <summary>
        /// The hash is computed entirely by RuntimeEngine.ComputeGroupHash with the given comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return RuntimeEngine.ComputeGroupHash(comp, this, null);
            }
            
            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer so that hashing matches the structural Equals
        /// overloads of this record.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Non-null pairs are judged by RuntimeEngine.GroupsEqual with the supplied comparer; a
        /// null argument gives false.
        /// </summary>
        internal bool Equals(DefaultCmdGroup obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return RuntimeEngine.GroupsEqual(this, obj, comp, null);
                }
                
                return false;
            }
            
            return obj == null;
        }

        /// <summary>
        /// Returns false for null or any object that is not a DefaultCmdGroup, without consulting
        /// the comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            DefaultCmdGroup defaultCmdGroup = this;
            if (obj is DefaultCmdGroup obj2)
            {
                return defaultCmdGroup.Equals(obj2, comp);
            }
            
            return false;
        }

        /// <summary>
        /// Compares all eight fields in declaration order and returns false at the first
        /// difference. For example, two groups that differ only in isProductOnly pass every earlier
        /// test and fail at the last one.
        /// </summary>
        public bool Equals(DefaultCmdGroup obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // string.Equals is ordinal and case-sensitive, and two null ids count as
                    // equal.
                    if (string.Equals(commandWorkId, obj.commandWorkId))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(tokenlessApis, obj.tokenlessApis))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(productApis, obj.productApis))
                            {
                                // The three lists are compared with F#'s structural equality, so
                                // two lists match only when they have equal length and equal
                                // elements in the same order.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(observeWorkIds, obj.observeWorkIds))
                                {
                                    if (allSelfLooping == obj.allSelfLooping)
                                    {
                                        if (repeatDeclared == obj.repeatDeclared)
                                        {
                                            if (anyRepeatDeclared == obj.anyRepeatDeclared)
                                            {
                                                return isProductOnly == obj.isProductOnly;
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
            
            return obj == null;
        }

        /// <summary>
        /// Any object that is not a DefaultCmdGroup, including null, is unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is DefaultCmdGroup obj2)
            {
                return Equals(obj2);
            }
            
            return false;
        }
    }

    /// <summary>
    /// Turns a work into an (Id, work) pair, the element shape used to build a map keyed by work
    /// Id; a single shared Instance is used because it holds no state.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdPairMapper : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal static readonly WorkIdPairMapper Instance = new WorkIdPairMapper();

        [DebuggerNonUserCode]
        internal WorkIdPairMapper()
        {
        }

        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }
    }

    /// <summary>
    /// Total ordering of API rounds by CommandWorkId, then SystemName, then ApiName, all ordinal,
    /// as a two-argument comparer suitable for sorting.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundOrdinalComparer : OptimizedClosures.FSharpFunc<IrApiRound, IrApiRound, int>
    {
        internal static readonly ApiRoundOrdinalComparer Instance = new ApiRoundOrdinalComparer();

        [DebuggerNonUserCode]
        internal ApiRoundOrdinalComparer()
        {
        }

        /// <summary>
        /// A later key is read only when every earlier key ties. For example, rounds ("w1","S","b")
        /// and ("w1","S","a") tie on the first two keys and are ordered by ApiName, "a" first.
        /// </summary>
        public override int Invoke(IrApiRound a, IrApiRound b)
        {
            int c;
            string commandWorkId = a.CommandWorkId;
            string commandWorkId2 = b.CommandWorkId;
            c = string.CompareOrdinal(commandWorkId, commandWorkId2);
            if (c != 0)
            {
                return c;
            }
            
            commandWorkId = a.SystemName;
            commandWorkId2 = b.SystemName;
            int num = string.CompareOrdinal(commandWorkId, commandWorkId2);
            if (num != 0)
            {
                return num;
            }
            
            commandWorkId = a.ApiName;
            commandWorkId2 = b.ApiName;
            return string.CompareOrdinal(commandWorkId, commandWorkId2);
        }
    }

    /// <summary>
    /// Keeps an API round only when both its command work and its observe work are keys of the
    /// captured worksById map.
    /// </summary>
    [Serializable]
    internal sealed class RoundWorkFilter : FSharpFunc<IrApiRound, bool>
    {
        public FSharpMap<string, IrWork> worksById;

        [DebuggerNonUserCode]
        internal RoundWorkFilter(FSharpMap<string, IrWork> worksById)
        {
            this.worksById = worksById;
        }

        /// <summary>
        /// The observe work is looked up only after the command work is found, so a round with a
        /// missing command work is rejected without a second lookup.
        /// </summary>
        public override bool Invoke(IrApiRound r)
        {
            if (worksById.ContainsKey(r.CommandWorkId))
            {
                return worksById.ContainsKey(r.ObserveWorkId);
            }
            
            return false;
        }
    }

    /// <summary>
    /// Projects an (a, b) string pair to b; ApiEdgeMapper uses it to reduce a list of pairs to its
    /// second items.
    /// </summary>
    [Serializable]
    internal sealed class SecondItemSelector : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly SecondItemSelector Instance = new SecondItemSelector();

        [DebuggerNonUserCode]
        internal SecondItemSelector()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }
    }

    /// <summary>
    /// Turns a (key, list of pairs) group into (key, list of each pair's second item), keeping list
    /// order. For example, ("A", [("A","C"); ("A","D")]) becomes ("A", ["C"; "D"]).
    /// </summary>
    [Serializable]
    internal sealed class ApiEdgeMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
        internal static readonly ApiEdgeMapper Instance = new ApiEdgeMapper();

        [DebuggerNonUserCode]
        internal ApiEdgeMapper()
        {
        }

        public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
        {
            string item = tupledArg.Item1;
            FSharpList<Tuple<string, string>> item2 = tupledArg.Item2;
            return new Tuple<string, FSharpList<string>>(item, ListModule.Map<Tuple<string, string>, string>(SecondItemSelector.Instance, item2));
        }
    }

    /// <summary>
    /// Projects an (a, b) string pair to a, the first item, which suits it as a grouping key over
    /// pairs.
    /// </summary>
    [Serializable]
    internal sealed class EdgeApiKey : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly EdgeApiKey Instance = new EdgeApiKey();

        [DebuggerNonUserCode]
        internal EdgeApiKey()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    [Serializable]
    internal sealed partial class EdgeGroupPairsSelector : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
    {
        internal static readonly EdgeGroupPairsSelector Instance = new EdgeGroupPairsSelector();

        [DebuggerNonUserCode]
        internal EdgeGroupPairsSelector()
        {
        }
        /// <summary>Every source of the group paired with every target that is not an exit.</summary>
        public override global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> Invoke(global::Melronor.Ir.IrEdgeGroup ed)
        {
            // Builds the pairs source by source, so the list is ordered by source and then by
            // target. For example, sources A and B with targets C and an exit target give (A,C),
            // (B,C). Empty sources, or targets that are all exits, give an empty list.
            var pairs = new global::System.Collections.Generic.List<global::System.Tuple<string, string>>();
            foreach (global::Melronor.Core.EndpointItem s in ed.Sources)
                foreach (global::Melronor.Core.EndpointItem t in ed.Targets)
                    if (!RuntimeEngine.IsExitFilter.Shared.Invoke(t)) pairs.Add(global::System.Tuple.Create(s.Ref, t.Ref));
            return global::Microsoft.FSharp.Collections.ListModule.OfSeq(pairs);
        }
    }

    /// <summary>
    /// Keeps an edge group only if it is neither an explicit reset nor a self cycle; the
    /// explicit-reset test is checked first.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupRewindFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        internal static readonly EdgeGroupRewindFilter Instance = new EdgeGroupRewindFilter();

        [DebuggerNonUserCode]
        internal EdgeGroupRewindFilter()
        {
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            if (e.IsExplicitReset)
            {
                return false;
            }
            
            return !e.IsSelfCycle;
        }
    }

    /// <summary>
    /// Two-argument predicate of key and work, the shape Map.filter expects. It ignores the key and
    /// delegates to RuntimeEngine.isStaticDeadRewindWork with the captured project.
    /// </summary>
    [Serializable]
    internal sealed class DeadRewindWorkPredicate : OptimizedClosures.FSharpFunc<string, IrWork, bool>
    {
        public ControlProjectIr projectIr;

        [DebuggerNonUserCode]
        internal DeadRewindWorkPredicate(ControlProjectIr projectIr)
        {
            this.projectIr = projectIr;
        }

        public override bool Invoke(string _arg1, IrWork w)
        {
            return RuntimeEngine.isStaticDeadRewindWork(projectIr, w);
        }
    }

    /// <summary>
    /// Maps each API round to ((SystemName, ApiName), reachable), where reachable comes from
    /// RuntimeEngine.HasPathBetweenWorks over the captured forward adjacency map and
    /// deadRewindWorks set.
    /// </summary>
    [Serializable]
    internal sealed class ApiDeadRewindMapper : FSharpFunc<IrApiRound, Tuple<Tuple<string, string>, bool>>
    {
        public FSharpMap<string, FSharpList<string>> forward;

        public FSharpSet<string> deadRewindWorks;

        [DebuggerNonUserCode]
        internal ApiDeadRewindMapper(FSharpMap<string, FSharpList<string>> forward, FSharpSet<string> deadRewindWorks)
        {
            this.forward = forward;
            this.deadRewindWorks = deadRewindWorks;
        }

        /// <summary>
        /// The path query is given the observe work Id before the command work Id, so the order of
        /// these two arguments is part of the result.
        /// </summary>
        public override Tuple<Tuple<string, string>, bool> Invoke(IrApiRound r)
        {
            return new Tuple<Tuple<string, string>, bool>(new Tuple<string, string>(r.SystemName, r.ApiName), RuntimeEngine.HasPathBetweenWorks(forward, deadRewindWorks, r.ObserveWorkId, r.CommandWorkId));
        }
    }

    /// <summary>
    /// Pairs a work's Id with the work, giving the (key, value) shape for a map keyed by work Id.
    /// </summary>
    [Serializable]
    internal sealed class CommandWorkMapper : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal static readonly CommandWorkMapper Instance = new CommandWorkMapper();

        [DebuggerNonUserCode]
        internal CommandWorkMapper()
        {
        }

        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }
    }

    /// <summary>
    /// Filter on works whose outcome depends on the captured project's LanguageVersion.
    /// </summary>
    [Serializable]
    internal sealed class ActiveSystemWorkFilter : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr projectIr;

        [DebuggerNonUserCode]
        internal ActiveSystemWorkFilter(ControlProjectIr projectIr)
        {
            this.projectIr = projectIr;
        }

        public override bool Invoke(IrWork w)
        {
            // Only when LanguageVersion equals "ds2/v2" exactly (ordinal, case-sensitive) are
            // works other than SystemKind.ActiveSystem dropped. Any other version, including null,
            // lets every work through.
            if (string.Equals(projectIr.LanguageVersion, "ds2/v2"))
            {
                SystemKind systemKind = w.SystemKind;
                SystemKind y = SystemKind.ActiveSystem;
                return systemKind.Equals(y, LanguagePrimitives.GenericEqualityComparer);
            }
            
            return true;
        }
    }

    /// <summary>
    /// Selects the string item, the middle element, of a resolved call-spec triple and drops the
    /// IrCallSpec and the int list.
    /// </summary>
    [Serializable]
    internal sealed class CallSpecNameSelector : FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, string>
    {
        internal static readonly CallSpecNameSelector Instance = new CallSpecNameSelector();

        [DebuggerNonUserCode]
        internal CallSpecNameSelector()
        {
        }

        public override string Invoke(Tuple<IrCallSpec, string, FSharpList<int>> tupledArg)
        {
            return tupledArg.Item2;
        }
    }

    /// <summary>
    /// For one work, resolves its call specs against the captured project and returns the string
    /// item of each in the order CodegenEngine.resolveCallSpecs gives them; a work with no call
    /// specs yields an empty list.
    /// </summary>
    [Serializable]
    internal sealed class CommandIdCollector : FSharpFunc<IrWork, FSharpList<string>>
    {
        public ControlProjectIr projectIr;

        [DebuggerNonUserCode]
        internal CommandIdCollector(ControlProjectIr projectIr)
        {
            this.projectIr = projectIr;
        }

        public override FSharpList<string> Invoke(IrWork w)
        {
            return ListModule.Map<Tuple<IrCallSpec, string, FSharpList<int>>, string>(CallSpecNameSelector.Instance, CodegenEngine.resolveCallSpecs(projectIr, w));
        }
    }

    /// <summary>
    /// Holds one (round, flag) pair and compares it against another pair given as argument, so a
    /// curried comparer needs one instance per left-hand pair.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundFlagComparer : FSharpFunc<Tuple<IrApiRound, bool>, int>
    {
        public IrApiRound round;

        public bool flag;

        [DebuggerNonUserCode]
        internal ApiRoundFlagComparer(IrApiRound round, bool flag)
        {
            this.round = round;
            this.flag = flag;
        }

        public override int Invoke(Tuple<IrApiRound, bool> tupledArg)
        {
            IrApiRound item = tupledArg.Item1;
            bool item2 = tupledArg.Item2;
            int num;
            // The flag is compared first and false sorts before true. For example, a captured flag
            // of false against an argument flag of true returns -1, and the reverse returns 1.
            if (flag == item2)
            {
                num = 0;
            }
            else if (!flag)
            {
                num = -1;
            }
            else
            {
                num = 1;
            }
            int num2 = num;
            if (num2 != 0)
            {
                return num2;
            }
            
            // With equal flags the order falls back to ordinal CommandWorkId, SystemName, ApiName,
            // the same keys ApiRoundOrdinalComparer uses, with the captured round on the left.
            int num3;
            string commandWorkId = round.CommandWorkId;
            string commandWorkId2 = item.CommandWorkId;
            num3 = string.CompareOrdinal(commandWorkId, commandWorkId2);
            if (num3 != 0)
            {
                return num3;
            }
            
            commandWorkId = round.SystemName;
            commandWorkId2 = item.SystemName;
            int num4 = string.CompareOrdinal(commandWorkId, commandWorkId2);
            if (num4 != 0)
            {
                return num4;
            }
            
            commandWorkId = round.ApiName;
            commandWorkId2 = item.ApiName;
            return string.CompareOrdinal(commandWorkId, commandWorkId2);
        }
    }

    /// <summary>
    /// Curried form of the flag comparer: applying it to the left pair returns a new
    /// ApiRoundFlagComparer that is then applied to the right pair.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundFlagComparerFactory : FSharpFunc<Tuple<IrApiRound, bool>, FSharpFunc<Tuple<IrApiRound, bool>, int>>
    {
        internal static readonly ApiRoundFlagComparerFactory Instance = new ApiRoundFlagComparerFactory();

        [DebuggerNonUserCode]
        internal ApiRoundFlagComparerFactory()
        {
        }

        public override FSharpFunc<Tuple<IrApiRound, bool>, int> Invoke(Tuple<IrApiRound, bool> tupledArg)
        {
            IrApiRound item = tupledArg.Item1;
            bool item2 = tupledArg.Item2;
            return new ApiRoundFlagComparer(item, item2);
        }
    }

    /// <summary>
    /// Attaches to each round the bool stored under its (SystemName, ApiName) key in the captured
    /// map.
    /// </summary>
    [Serializable]
    internal sealed class RoundSelfLoopingMapper : FSharpFunc<IrApiRound, Tuple<IrApiRound, bool>>
    {
        public FSharpMap<Tuple<string, string>, bool> selfLoopingByApi;

        [DebuggerNonUserCode]
        internal RoundSelfLoopingMapper(FSharpMap<Tuple<string, string>, bool> selfLoopingByApi)
        {
            this.selfLoopingByApi = selfLoopingByApi;
        }

        /// <summary>
        /// The F# map indexer throws KeyNotFoundException when the round's (SystemName, ApiName)
        /// pair is absent, so every round passed in must have an entry.
        /// </summary>
        public override Tuple<IrApiRound, bool> Invoke(IrApiRound r)
        {
            return new Tuple<IrApiRound, bool>(r, selfLoopingByApi[new Tuple<string, string>(r.SystemName, r.ApiName)]);
        }
    }

    /// <summary>
    /// Plain ordinal string comparison as a two-argument F# function, for sorting strings by code
    /// unit.
    /// </summary>
    [Serializable]
    internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
        internal static readonly OrdinalStringComparer Instance = new OrdinalStringComparer();

        [DebuggerNonUserCode]
        internal OrdinalStringComparer()
        {
        }

        public override int Invoke(string a, string b)
        {
            return string.CompareOrdinal(a, b);
        }
    }

    /// <summary>
    /// Keeps rounds whose command work is an active system that has not finished initially and is
    /// not among the captured called target Ids.
    /// </summary>
    [Serializable]
    internal sealed class CommandedRoundFilter : FSharpFunc<IrApiRound, bool>
    {
        public FSharpMap<string, IrWork> worksById;

        public FSharpSet<string> calledTargetIds;

        [DebuggerNonUserCode]
        internal CommandedRoundFilter(FSharpMap<string, IrWork> worksById, FSharpSet<string> calledTargetIds)
        {
            this.worksById = worksById;
            this.calledTargetIds = calledTargetIds;
        }

        /// <summary>
        /// The map indexer throws KeyNotFoundException if the round's CommandWorkId is not in
        /// worksById, so callers must pass only rounds whose command work is known.
        /// </summary>
        public override bool Invoke(IrApiRound r)
        {
            IrWork irWork = worksById[r.CommandWorkId];
            SystemKind systemKind = irWork.SystemKind;
            SystemKind y = SystemKind.ActiveSystem;
            // Both conditions must hold before the set is consulted; any other system kind, or a
            // work with InitialFinished set, rejects the round at once.
            if (systemKind.Equals(y, LanguagePrimitives.GenericEqualityComparer) && !irWork.InitialFinished)
            {
                return !SetModule.Contains(irWork.Id, calledTargetIds);
            }
            
            return false;
        }
    }

    /// <summary>
    /// Maps a (round, _, flag) triple to Some round when the third item is false, and to None
    /// otherwise; the middle bool is ignored. This suits a choose step that keeps unflagged rounds.
    /// </summary>
    [Serializable]
    internal sealed class FirstUnflaggedRoundOptionMapper : FSharpFunc<Tuple<IrApiRound, bool, bool>, FSharpOption<IrApiRound>>
    {
        internal static readonly FirstUnflaggedRoundOptionMapper Instance = new FirstUnflaggedRoundOptionMapper();

        [DebuggerNonUserCode]
        internal FirstUnflaggedRoundOptionMapper()
        {
        }

        public override FSharpOption<IrApiRound> Invoke(Tuple<IrApiRound, bool, bool> tupledArg)
        {
            IrApiRound item = tupledArg.Item1;
            bool item3 = tupledArg.Item3;
            if (!item3)
            {
                return FSharpOption<IrApiRound>.Some(item);
            }
            
            // In F#, null is the runtime form of None for an option, so callers see this as None.
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RoundIfFlaggedSelector : FSharpFunc<Tuple<IrApiRound, bool, bool>, FSharpOption<IrApiRound>>
    {
        /// <summary>
        /// Has no state to set; the constructor takes no arguments.
        /// </summary>
        [DebuggerNonUserCode]
        internal RoundIfFlaggedSelector()
        {
        }
    }
}
