/*
 * Wraps small filters, key selectors and mappers over project IR data as F# function objects, so
 * the F# list, set and map functions can be called with them from C#. Nested ones chain scans:
 * MultiSourceTransferGroup runs StaticTokenEndpointMatcher on each source, and that matcher runs
 * OriginWorkForEndpoint over Project.Works. OutputlessCallerWork works the same way through
 * WorkCallBindingMatcher and then CallSpecHasOutputs. Function objects without captured values
 * expose one static Instance to share. The rest are built for each use, with their fields set once
 * in the constructor. BoolTreeStatementEmitter alone carries mutable state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    internal sealed partial class BoolTreeStatementEmitter : OptimizedClosures.FSharpFunc<string, string, VendorBoolTree, string>
    {
        /// <summary>
        /// Stores references to the caller's collections and FSharpRef cells rather than copies,
        /// because these are reference types. Names, globals, externals, statements and index
        /// counters that any Invoke adds or advances therefore build up in state the caller shares.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal BoolTreeStatementEmitter(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx)
        {
            this.policy = policy;
            this.isXgiReadable = isXgiReadable;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.scratchIdx = scratchIdx;
        }

        /// <summary>
        /// Three-argument override from OptimizedClosures, so an F# caller that supplies the hint
        /// name, comment and tree together avoids partial application. The string result is
        /// whatever ResolveBoolTreeToSymbol returns.
        /// </summary>
        public override string Invoke(string hintName, string cmt, VendorBoolTree tree)
        {
            // The captured state goes first and the three call arguments last. Each call may
            // advance nextHmiBoolIdx, nextHmiWordIdx and scratchIdx, so calls made in a different
            // order can yield different symbols.
            return Melronor.Codegen.VendorUserFbIr.ResolveBoolTreeToSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, hintName, cmt, tree);
        }
    }

    [System.Serializable]
    internal sealed class WorkUidIdTupleMapper : FSharpFunc<IrWork, Tuple<string, string>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkUidIdTupleMapper()
        {
        }

        /// <summary>
        /// Projects a work to the pair (Uid, Id) in that order; a consumer keyed on the first item
        /// sees Uid.
        /// </summary>
        public override Tuple<string, string> Invoke(IrWork x)
        {
            return new Tuple<string, string>(x.Uid, x.Id);
        }

        /// <summary>
        /// The mapper holds no state, so this single instance serves every caller.
        /// </summary>
        internal static readonly Melronor.Codegen.VendorUserFbIr.WorkUidIdTupleMapper Instance = new VendorUserFbIr.WorkUidIdTupleMapper();
    }

    [System.Serializable]
    internal sealed class WorkUidIdPairMapper : FSharpFunc<IrWork, Tuple<string, string>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkUidIdPairMapper()
        {
        }

        /// <summary>
        /// Same projection as WorkUidIdTupleMapper: Uid first, Id second.
        /// </summary>
        public override Tuple<string, string> Invoke(IrWork x)
        {
            return new Tuple<string, string>(x.Uid, x.Id);
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.WorkUidIdPairMapper Instance = new VendorUserFbIr.WorkUidIdPairMapper();
    }

    [System.Serializable]
    internal sealed class ScalarFieldNameMatcher : FSharpFunc<IrScalarField, bool>
    {
        /// <summary>
        /// Field whose Name every candidate is compared against; only its name is read.
        /// </summary>
        public IrScalarField TargetField;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ScalarFieldNameMatcher(IrScalarField targetField)
        {
            this.TargetField = targetField;
        }

        /// <summary>
        /// The static string.Equals on two strings is ordinal and case-sensitive, and two null
        /// names count as equal.
        /// </summary>
        public override bool Invoke(IrScalarField sf)
        {
            return string.Equals(sf.Name, TargetField.Name);
        }
    }

    [System.Serializable]
    internal sealed class SchemaFieldNoDefault : FSharpFunc<IrProductSchema, bool>
    {
        public IrScalarField TargetField;

        [System.Diagnostics.DebuggerNonUserCode]
        internal SchemaFieldNoDefault(IrScalarField targetField)
        {
            this.TargetField = targetField;
        }

        /// <summary>
        /// Returns true when the schema has no field named like TargetField, or when the first such
        /// field has a null DefaultValue. It returns false only when a matching field carries a
        /// default. Example: with fields A (default set) and B (none), target B gives true, target
        /// A gives false, and target C gives true.
        /// </summary>
        public override bool Invoke(IrProductSchema sp)
        {
            // TryFind returns the first field in list order whose name matches, so later fields
            // with the same name are never examined.
            var fSharpOption = Microsoft.FSharp.Collections.ListModule.TryFind(new ScalarFieldNameMatcher(TargetField), sp.Fields);
            // An F# None option is represented as null, so the empty branch falls through to read
            // the found field.
            if ((object)fSharpOption != null)
            {
            }
            else
            {
                return true;
            }
            var fSharpOption2 = fSharpOption;
            var value = fSharpOption2.Value;
            return (object)value.DefaultValue == null;
        }
    }

    [System.Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkIdSelector()
        {
        }

        /// <summary>
        /// Key function returning the work's Id.
        /// </summary>
        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.WorkIdSelector Instance = new VendorUserFbIr.WorkIdSelector();
    }

    [System.Serializable]
    internal sealed class NonOriginWorkPredicate : FSharpFunc<IrWork, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal NonOriginWorkPredicate()
        {
        }

        public override bool Invoke(IrWork w)
        {
            // Keeps works whose IsOriginWork flag is false.
            return !w.IsOriginWork;
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.NonOriginWorkPredicate Instance = new VendorUserFbIr.NonOriginWorkPredicate();
    }

    [System.Serializable]
    internal sealed class ExitRolePredicate : FSharpFunc<EndpointItem, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal ExitRolePredicate()
        {
        }

        public override bool Invoke(EndpointItem t)
        {
            var role = t.Role;
            EndpointRole exitRole = EndpointRole.ExitRole;
            // Compares the role with ExitRole through F# structural equality rather than reference
            // equality.
            return role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.ExitRolePredicate Instance = new VendorUserFbIr.ExitRolePredicate();
    }

    [System.Serializable]
    internal sealed class PassiveNonOriginIdMatcher : FSharpFunc<IrWork, bool>
    {
        public EndpointItem Endpoint;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PassiveNonOriginIdMatcher(EndpointItem endpoint)
        {
            this.Endpoint = endpoint;
        }

        public override bool Invoke(IrWork sw)
        {
            // All three tests must hold: the work Id equals the endpoint's Ref, the work is not an
            // origin work, and its SystemKind is PassiveSystem. An Id match on an origin or active
            // work gives false.
            if (string.Equals(sw.Id, Endpoint.Ref) && !sw.IsOriginWork)
            {
                var systemKind = sw.SystemKind;
                SystemKind passiveSystem = SystemKind.PassiveSystem;
                return systemKind.Equals(passiveSystem, LanguagePrimitives.GenericEqualityComparer);
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class EndpointHasPassiveIdWork : FSharpFunc<EndpointItem, bool>
    {
        public ControlProjectIr Project;

        [System.Diagnostics.DebuggerNonUserCode]
        internal EndpointHasPassiveIdWork(ControlProjectIr project)
        {
            this.Project = project;
        }

        public override bool Invoke(EndpointItem s)
        {
            // Builds one matcher for this endpoint and scans every project work. The result is
            // false when Works is empty.
            return Microsoft.FSharp.Collections.ListModule.Exists(new PassiveNonOriginIdMatcher(s), Project.Works);
        }
    }

    [System.Serializable]
    internal sealed class PassiveNonOriginRefMatcher : FSharpFunc<IrWork, bool>
    {
        public EndpointItem Endpoint;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PassiveNonOriginRefMatcher(EndpointItem endpoint)
        {
            this.Endpoint = endpoint;
        }

        public override bool Invoke(IrWork tw)
        {
            // Same three-part test as PassiveNonOriginIdMatcher: Id equals Ref, not an origin
            // work, passive system kind.
            if (string.Equals(tw.Id, Endpoint.Ref) && !tw.IsOriginWork)
            {
                var systemKind = tw.SystemKind;
                SystemKind passiveSystem = SystemKind.PassiveSystem;
                return systemKind.Equals(passiveSystem, LanguagePrimitives.GenericEqualityComparer);
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class EndpointHasPassiveRefWork : FSharpFunc<EndpointItem, bool>
    {
        public ControlProjectIr Project;

        [System.Diagnostics.DebuggerNonUserCode]
        internal EndpointHasPassiveRefWork(ControlProjectIr project)
        {
            this.Project = project;
        }

        public override bool Invoke(EndpointItem t)
        {
            // True when at least one project work passes PassiveNonOriginRefMatcher for this
            // endpoint.
            return Microsoft.FSharp.Collections.ListModule.Exists(new PassiveNonOriginRefMatcher(t), Project.Works);
        }
    }

    [System.Serializable]
    internal sealed class NonOriginIdSetMembership : FSharpFunc<string, bool>
    {
        public FSharpSet<string> nonOriginSet;

        [System.Diagnostics.DebuggerNonUserCode]
        internal NonOriginIdSetMembership(FSharpSet<string> nonOriginSet)
        {
            this.nonOriginSet = nonOriginSet;
        }

        public override bool Invoke(string value)
        {
            // Membership test against an immutable F# set of ids, captured when the object is
            // built.
            return nonOriginSet.Contains(value);
        }
    }

    [System.Serializable]
    internal sealed class EndpointRefSelector : FSharpFunc<EndpointItem, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal EndpointRefSelector()
        {
        }

        public override string Invoke(EndpointItem s)
        {
            // Key function returning the endpoint's Ref.
            return s.Ref;
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.EndpointRefSelector Instance = new VendorUserFbIr.EndpointRefSelector();
    }

    [System.Serializable]
    internal sealed class NonExitRefOption : FSharpFunc<EndpointItem, FSharpOption<string>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal NonExitRefOption()
        {
        }

        /// <summary>
        /// Gives Some Ref for any endpoint whose role is not ExitRole and None (null) for exit
        /// endpoints, so one pass both filters and projects.
        /// </summary>
        public override FSharpOption<string> Invoke(EndpointItem t)
        {
            var role = t.Role;
            EndpointRole exitRole = EndpointRole.ExitRole;
            if (!role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer))
            {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some(t.Ref);
            }

            return null;
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.NonExitRefOption Instance = new VendorUserFbIr.NonExitRefOption();
    }

    [System.Serializable]
    internal sealed class SeedSetMembership : FSharpFunc<string, bool>
    {
        public HashSet<string> seeds;

        [System.Diagnostics.DebuggerNonUserCode]
        internal SeedSetMembership(HashSet<string> seeds)
        {
            this.seeds = seeds;
        }

        public override bool Invoke(string item)
        {
            // Checks membership in the captured HashSet. The set is held by reference, so items
            // added to it later by its owner are seen by later calls.
            return seeds.Contains(item);
        }
    }

    [System.Serializable]
    internal sealed class CallTargetWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public IrCallSpec CallSpec;

        [System.Diagnostics.DebuggerNonUserCode]
        internal CallTargetWorkMatcher(IrCallSpec callSpec)
        {
            this.CallSpec = callSpec;
        }

        /// <summary>
        /// Matches a work to the call's target in three ways. Given TargetWorkId "Clamp" and
        /// TargetSystemName "S1", a work whose Id or QualifiedId is "Clamp" matches. A work in
        /// system S1 whose SourceName is "Clamp" also matches. A work in S2 with SourceName "Clamp"
        /// does not match.
        /// </summary>
        public override bool Invoke(IrWork tw)
        {
            if (string.Equals(tw.Id, CallSpec.TargetWorkId) || string.Equals(tw.QualifiedId, CallSpec.TargetWorkId))
            {
                return true;
            }

            if (string.Equals(tw.SystemName, CallSpec.TargetSystemName))
            {
                return string.Equals(tw.SourceName, CallSpec.TargetWorkId);
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class OwnerWorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public string owid;

        [System.Diagnostics.DebuggerNonUserCode]
        internal OwnerWorkIdMatcher(string owid)
        {
            this.owid = owid;
        }

        /// <summary>
        /// Accepts a work when either its short Id or its QualifiedId equals owid.
        /// </summary>
        public override bool Invoke(IrWork ow)
        {
            if (string.Equals(ow.Id, owid))
            {
                return true;
            }

            return string.Equals(ow.QualifiedId, owid);
        }
    }

    [System.Serializable]
    internal sealed class ObserverWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public IrWork targetCmd;

        public string obsRef;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ObserverWorkMatcher(IrWork targetCmd, string obsRef)
        {
            this.targetCmd = targetCmd;
            this.obsRef = obsRef;
        }

        /// <summary>
        /// Matches by Id or QualifiedId first, then falls back to name forms inside the target
        /// command's system only. Example: with obsRef "F1.Sense" and target system S1, a work in
        /// S1 with FlowName F1 and SourceName Sense matches through the joined name. A work in S1
        /// whose SourceName is "F1.Sense" also matches. A work in another system matches only by Id
        /// or QualifiedId.
        /// </summary>
        public override bool Invoke(IrWork ow)
        {
            if (string.Equals(ow.Id, obsRef) || string.Equals(ow.QualifiedId, obsRef))
            {
                return true;
            }

            if (string.Equals(ow.SystemName, targetCmd.SystemName))
            {
                if (string.Equals(string.Concat(ow.FlowName, ".", ow.SourceName), obsRef))
                {
                    return true;
                }

                return string.Equals(ow.SourceName, obsRef);
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class NonOriginIdSetMembershipAlt : FSharpFunc<string, bool>
    {
        public FSharpSet<string> nonOriginSet;

        [System.Diagnostics.DebuggerNonUserCode]
        internal NonOriginIdSetMembershipAlt(FSharpSet<string> nonOriginSet)
        {
            this.nonOriginSet = nonOriginSet;
        }

        public override bool Invoke(string value)
        {
            // Same membership test as NonOriginIdSetMembership, against the captured F# set.
            return nonOriginSet.Contains(value);
        }
    }

    [System.Serializable]
    internal sealed class SeedHashSetMembership : FSharpFunc<string, bool>
    {
        public HashSet<string> seeds;

        [System.Diagnostics.DebuggerNonUserCode]
        internal SeedHashSetMembership(HashSet<string> seeds)
        {
            this.seeds = seeds;
        }

        public override bool Invoke(string item)
        {
            // Membership test against the captured HashSet, which is shared by reference with its
            // owner.
            return seeds.Contains(item);
        }
    }

    [System.Serializable]
    internal sealed class OriginWorkForEndpoint : FSharpFunc<IrWork, bool>
    {
        public EndpointItem Endpoint;

        [System.Diagnostics.DebuggerNonUserCode]
        internal OriginWorkForEndpoint(EndpointItem endpoint)
        {
            this.Endpoint = endpoint;
        }

        /// <summary>
        /// True only for the origin work whose Id equals the endpoint's Ref; a non-origin work with
        /// that Id gives false.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.Id, Endpoint.Ref))
            {
                return w.IsOriginWork;
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class StaticTokenEndpointMatcher : FSharpFunc<EndpointItem, bool>
    {
        public ControlProjectIr Project;

        public FSharpSet<string> staticTokenFlowWorkIds;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StaticTokenEndpointMatcher(ControlProjectIr project, FSharpSet<string> staticTokenFlowWorkIds)
        {
            this.Project = project;
            this.staticTokenFlowWorkIds = staticTokenFlowWorkIds;
        }

        /// <summary>
        /// A source counts when three tests hold. Its role is not DropRole, no origin work in
        /// Project.Works has an Id equal to its Ref, and that Ref is in staticTokenFlowWorkIds.
        /// Each call scans the full works list.
        /// </summary>
        public override bool Invoke(EndpointItem s)
        {
            var role = s.Role;
            EndpointRole dropRole = EndpointRole.DropRole;
            if (!role.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer))
            {
                if (!Microsoft.FSharp.Collections.ListModule.Exists(new OriginWorkForEndpoint(s), Project.Works))
                {
                    return Microsoft.FSharp.Collections.SetModule.Contains(s.Ref, staticTokenFlowWorkIds);
                }

                return false;
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class MultiSourceTransferGroup : FSharpFunc<IrEdgeGroup, bool>
    {
        public ControlProjectIr Project;

        public FSharpSet<string> staticTokenFlowWorkIds;

        [System.Diagnostics.DebuggerNonUserCode]
        internal MultiSourceTransferGroup(ControlProjectIr project, FSharpSet<string> staticTokenFlowWorkIds)
        {
            this.Project = project;
            this.staticTokenFlowWorkIds = staticTokenFlowWorkIds;
        }

        /// <summary>
        /// A group qualifies only if it is a transfer, is not an explicit reset and is not a self
        /// cycle. At least two of its sources must also pass StaticTokenEndpointMatcher. Example:
        /// sources A (drop role), B and C, with B and C in the static set and lacking origin works,
        /// gives a count of 2 and so true. If only B qualified, the result would be false.
        /// </summary>
        public override bool Invoke(IrEdgeGroup ed)
        {
            if (ed.IsTransfer && !ed.IsExplicitReset && !ed.IsSelfCycle)
            {
                // Filter builds the full list of qualifying sources before Length is read, so
                // every source is tested even after two have matched.
                return Microsoft.FSharp.Collections.ListModule.Filter(new StaticTokenEndpointMatcher(Project, staticTokenFlowWorkIds), ed.Sources).Length >= 2;
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class ScalarFieldNameSelector : FSharpFunc<IrScalarField, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal ScalarFieldNameSelector()
        {
        }

        public override string Invoke(IrScalarField f)
        {
            // Key function returning the scalar field's Name.
            return f.Name;
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.ScalarFieldNameSelector Instance = new VendorUserFbIr.ScalarFieldNameSelector();
    }

    [System.Serializable]
    internal sealed class WorkIdKeySelector : FSharpFunc<IrWork, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkIdKeySelector()
        {
        }

        public override string Invoke(IrWork w)
        {
            // Key function returning the work's Id.
            return w.Id;
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.WorkIdKeySelector Instance = new VendorUserFbIr.WorkIdKeySelector();
    }

    [System.Serializable]
    internal sealed class ActiveRawEntryMatcher : FSharpFunc<IrWork, bool>
    {
        public FSharpSet<string> rawEntrySet;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ActiveRawEntryMatcher(FSharpSet<string> rawEntrySet)
        {
            this.rawEntrySet = rawEntrySet;
        }

        /// <summary>
        /// True only for works of ActiveSystem kind whose Id is in rawEntrySet; passive works are
        /// rejected before the set is consulted.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            var systemKind = w.SystemKind;
            SystemKind activeSystem = SystemKind.ActiveSystem;
            if (systemKind.Equals(activeSystem, LanguagePrimitives.GenericEqualityComparer))
            {
                return Microsoft.FSharp.Collections.SetModule.Contains(w.Id, rawEntrySet);
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class WorkIdProjector : FSharpFunc<IrWork, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkIdProjector()
        {
        }

        public override string Invoke(IrWork w)
        {
            // Projection returning the work's Id.
            return w.Id;
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.WorkIdProjector Instance = new VendorUserFbIr.WorkIdProjector();
    }

    [System.Serializable]
    internal sealed class ProductCommandEntryMatcher : FSharpFunc<IrWork, bool>
    {
        public FSharpMap<string, string> productCommandWorks;

        public FSharpSet<string> entrySet;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ProductCommandEntryMatcher(FSharpMap<string, string> productCommandWorks, FSharpSet<string> entrySet)
        {
            this.productCommandWorks = productCommandWorks;
            this.entrySet = entrySet;
        }

        /// <summary>
        /// Requires a non-origin work whose Id is both in entrySet and a key of
        /// productCommandWorks. The map's value for that key is never read.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (!w.IsOriginWork && Microsoft.FSharp.Collections.SetModule.Contains(w.Id, entrySet))
            {
                return Microsoft.FSharp.Collections.MapModule.ContainsKey(w.Id, productCommandWorks);
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class CallLiftReachabilityMatcher : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr Project;

        public IrWork Work;

        public IrCallSpec CallSpec;

        [System.Diagnostics.DebuggerNonUserCode]
        internal CallLiftReachabilityMatcher(ControlProjectIr project, IrWork work, IrCallSpec callSpec)
        {
            this.Project = project;
            this.Work = work;
            this.CallSpec = callSpec;
        }

        /// <summary>
        /// Uses the same three-way target match as CallTargetWorkMatcher. On a match, the answer
        /// comes from canCallLiftToTargetWork, given the calling work's system name and the
        /// candidate's system name. A work that does not match gives false without that call.
        /// </summary>
        public override bool Invoke(IrWork tw)
        {
            if (string.Equals(tw.Id, CallSpec.TargetWorkId) || string.Equals(tw.QualifiedId, CallSpec.TargetWorkId) || (string.Equals(tw.SystemName, CallSpec.TargetSystemName) && string.Equals(tw.SourceName, CallSpec.TargetWorkId)))
            {
                return Melronor.Ir.IrCutRoles.canCallLiftToTargetWork(Project, Work.SystemName, tw.SystemName);
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class CallLiftReachabilityCheck : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr Project;

        public IrWork Work;

        public IrCallSpec CallSpec;

        [System.Diagnostics.DebuggerNonUserCode]
        internal CallLiftReachabilityCheck(ControlProjectIr project, IrWork work, IrCallSpec callSpec)
        {
            this.Project = project;
            this.Work = work;
            this.CallSpec = callSpec;
        }

        /// <summary>
        /// Same match and the same canCallLiftToTargetWork check as CallLiftReachabilityMatcher,
        /// with the caller's system taken from Work.
        /// </summary>
        public override bool Invoke(IrWork tw)
        {
            if (string.Equals(tw.Id, CallSpec.TargetWorkId) || string.Equals(tw.QualifiedId, CallSpec.TargetWorkId) || (string.Equals(tw.SystemName, CallSpec.TargetSystemName) && string.Equals(tw.SourceName, CallSpec.TargetWorkId)))
            {
                return Melronor.Ir.IrCutRoles.canCallLiftToTargetWork(Project, Work.SystemName, tw.SystemName);
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class CallSpecHasOutputs : FSharpFunc<IrCallSpec, bool>
    {
        public IrWork TargetWork;

        [System.Diagnostics.DebuggerNonUserCode]
        internal CallSpecHasOutputs(IrWork targetWork)
        {
            this.TargetWork = targetWork;
        }

        /// <summary>
        /// For a call binding that targets TargetWork by Id, by QualifiedId, or by system name plus
        /// SourceName, returns whether its parsed IoSpecs list at least one output. An empty F#
        /// list has a null tail, so a non-null TailOrNull means the list is non-empty.
        /// </summary>
        public override bool Invoke(IrCallSpec cb)
        {
            if (string.Equals(TargetWork.Id, cb.TargetWorkId) || string.Equals(TargetWork.QualifiedId, cb.TargetWorkId) || (string.Equals(TargetWork.SystemName, cb.TargetSystemName) && string.Equals(TargetWork.SourceName, cb.TargetWorkId)))
            {
                return (object)Melronor.Core.StructuredIoSpec.parseSpecs(cb.IoSpecs).Outputs.TailOrNull != null;
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class WorkCallBindingMatcher : FSharpFunc<IrWork, bool>
    {
        public IrWork TargetWork;

        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkCallBindingMatcher(IrWork targetWork)
        {
            this.TargetWork = targetWork;
        }

        public override bool Invoke(IrWork cw)
        {
            // True when any of the candidate work's call bindings targets TargetWork and declares
            // outputs; a work with no bindings gives false.
            return Microsoft.FSharp.Collections.ListModule.Exists(new CallSpecHasOutputs(TargetWork), cw.CallBindings);
        }
    }

    [System.Serializable]
    internal sealed class OutputlessCallerWork : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr Project;

        [System.Diagnostics.DebuggerNonUserCode]
        internal OutputlessCallerWork(ControlProjectIr project)
        {
            this.Project = project;
        }

        /// <summary>
        /// A work that declares outputs in its own IoSpecs passes at once. One without outputs
        /// passes only if some project work binds a call to it that does declare outputs. Example:
        /// W has no outputs and X binds a call to W with an output spec, so the result is true.
        /// Without X's binding it is false.
        /// </summary>
        public override bool Invoke(IrWork tw)
        {
            // True when the work's own parsed Outputs list is empty.
            var flag = (object)Melronor.Core.StructuredIoSpec.parseSpecs(tw.IoSpecs).Outputs.TailOrNull == null;
            if (flag)
            {
                return Microsoft.FSharp.Collections.ListModule.Exists(new WorkCallBindingMatcher(tw), Project.Works);
            }

            return true;
        }
    }

    [System.Serializable]
    internal sealed class WorkIdExtractor : FSharpFunc<IrWork, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkIdExtractor()
        {
        }

        public override string Invoke(IrWork x)
        {
            // Projection returning the work's Id.
            return x.Id;
        }

        internal static readonly Melronor.Codegen.VendorUserFbIr.WorkIdExtractor Instance = new VendorUserFbIr.WorkIdExtractor();
    }

    [System.Serializable]
    internal sealed class ActuatedMutexPartner : FSharpFunc<IrMutex, bool>
    {
        public FSharpSet<string> actuatedWorkIdSet;

        public IrWork Work;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ActuatedMutexPartner(FSharpSet<string> actuatedWorkIdSet, IrWork work)
        {
            this.actuatedWorkIdSet = actuatedWorkIdSet;
            this.Work = work;
        }

        /// <summary>
        /// Finds Work's partner in the mutex pair, then reports whether that partner is in
        /// actuatedWorkIdSet. Example: for Work A, the pair (A, B) with set {B} gives true. The
        /// pair (C, D) gives false because A is in neither slot.
        /// </summary>
        public override bool Invoke(IrMutex m)
        {
            FSharpOption<string> right;
            // Left is checked first, so in a pair where both sides equal Work.Id the partner taken
            // is Right.
            if (string.Equals(m.Left, Work.Id))
            {
                right = Microsoft.FSharp.Core.FSharpOption<string>.Some(m.Right);
            }
            else if (string.Equals(m.Right, Work.Id))
            {
                right = Microsoft.FSharp.Core.FSharpOption<string>.Some(m.Left);
            }
            else
            {
                right = null;
            }

            var fSharpOption = right;
            if ((object)fSharpOption != null)
            {
                var fSharpOption2 = fSharpOption;
                // A pair of Work with itself, such as (A, A), yields a partner equal to Work.Id
                // and returns false, so a work is never counted as its own actuated partner.
                if (!string.Equals(fSharpOption2.Value, Work.Id))
                {
                    var value = fSharpOption2.Value;
                    return actuatedWorkIdSet.Contains(value);
                }
            }

            return false;
        }
    }

    [System.Serializable]
    internal sealed class JogTagWorkMatcher : FSharpFunc<HmiJogTagBinding, bool>
    {
        public IrWork Work;

        [System.Diagnostics.DebuggerNonUserCode]
        internal JogTagWorkMatcher(IrWork work)
        {
            this.Work = work;
        }

        public override bool Invoke(HmiJogTagBinding jb)
        {
            // Selects the jog binding whose WorkId equals the captured work's Id.
            return string.Equals(jb.WorkId, Work.Id);
        }
    }

    [System.Serializable]
    internal sealed class CommandWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public IrApiRound Round;

        [System.Diagnostics.DebuggerNonUserCode]
        internal CommandWorkMatcher(IrApiRound round)
        {
            this.Round = round;
        }

        public override bool Invoke(IrWork w)
        {
            // Selects the work whose Id equals the round's CommandWorkId; QualifiedId is not
            // considered.
            return string.Equals(w.Id, Round.CommandWorkId);
        }
    }
}
