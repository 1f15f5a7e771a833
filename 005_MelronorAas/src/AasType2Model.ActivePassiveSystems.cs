/*
 * Defines the F# function objects used to turn a control project's systems into Asset
 * Administration Shell groups. Each system arrives as a triple of name, kind and optional
 * declaration. The code first decides which systems are Active, then gives each non-Active system
 * an owning Active and groups owned systems under their owner. It then gathers IO bindings for
 * each group and gives every system a shell id. Returning null from an F# option-typed Invoke
 * means None. Classes that capture no state expose a shared Instance, and the two-argument ones
 * derive from OptimizedClosures so they can be called with an index or key plus a value.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas {
  public static partial class AasType2Model {

    // Keeps a system's name when it counts as Active: explicit Active list on ds2/v2, Active kind
    // elsewhere, or the first system when the project declares no Active at all.
    internal sealed partial class ActiveNameSelector
        : OptimizedClosures.FSharpFunc<int, Tuple<string, SystemKind, FSharpOption<SystemDecl>>, FSharpOption<string>> {
      /// <summary>
      /// Returns Some name for an Active system and None otherwise, so a choose-style pass over an
      /// indexed list keeps only the Active names. The rule is the same as in NameActiveFlagPairer,
      /// but the ds2/v2 branch checks membership through ContainsSysNameKey instead of
      /// ContainsSysNameEntry.
      /// </summary>
      public override FSharpOption<string> Invoke(int idx, Tuple<string, SystemKind, FSharpOption<SystemDecl>> entry) {
        string sysName = entry.Item1;
        SystemKind kind = entry.Item2;
        bool isActive;
        // With an explicit Active declaration, ds2/v2 projects are judged by membership in
        // ir.ActiveSystems. Every other language version is judged by the declared SystemKind.
        if (hasExplicitActive) {
          if (string.Equals(langVer, "ds2/v2")) {
            isActive = ContainsSysNameKey<string>(sysName, sysName, ir.ActiveSystems);
          } else {
            isActive = kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
          }
        } else {
          // With no explicit Active, only the entry at index 0 counts. For systems [A; B; C] that
          // gives A alone, so the position of systems in the list matters.
          isActive = idx == 0;
        }
        if (isActive) {
          return FSharpOption<string>.Some(sysName);
        }
        // Null is how None is represented for FSharpOption.
        return null;
      }
    }

    // Pairs each system name with its Active flag (same rule as ActiveNameSelector).
    internal sealed class NameActiveFlagPairer
        : OptimizedClosures.FSharpFunc<int, Tuple<string, SystemKind, FSharpOption<SystemDecl>>, Tuple<string, bool>> {
      public ControlProjectIr ir;
      public string langVer;
      public bool hasExplicitActive;

      internal NameActiveFlagPairer(ControlProjectIr ir, string langVer, bool hasExplicitActive) {
        this.ir = ir;
        this.langVer = langVer;
        this.hasExplicitActive = hasExplicitActive;
      }

      /// <summary>
      /// Keeps every system and attaches its flag instead of filtering. This lets later code build
      /// a name-to-flag map and still apply ActiveNameOptionFilter afterwards.
      /// </summary>
      public override Tuple<string, bool> Invoke(int idx, Tuple<string, SystemKind, FSharpOption<SystemDecl>> entry) {
        string sysName = entry.Item1;
        SystemKind kind = entry.Item2;
        bool isActive;
        if (hasExplicitActive) {
          if (string.Equals(langVer, "ds2/v2")) {
            isActive = ContainsSysNameEntry<string>(sysName, sysName, ir.ActiveSystems);
          } else {
            isActive = kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
          }
        } else {
          isActive = idx == 0;
        }
        // The index is dropped here, so the flag is the only trace of the first-system fallback.
        return Tuple.Create(sysName, isActive);
      }
    }

    /// <summary>
    /// Turns a (name, isActive) pair into Some name only when the flag is true. Applied after
    /// NameActiveFlagPairer, it gives the same names as ActiveNameSelector.
    /// </summary>
    internal sealed class ActiveNameOptionFilter : FSharpFunc<Tuple<string, bool>, FSharpOption<string>> {
      internal ActiveNameOptionFilter() {
      }

      public override FSharpOption<string> Invoke(Tuple<string, bool> pair) {
        if (pair.Item2) {
          return FSharpOption<string>.Some(pair.Item1);
        }
        return null;
      }

      internal static readonly ActiveNameOptionFilter Instance = new ActiveNameOptionFilter();
    }

    /// <summary>
    /// Projects a call spec onto the name of the system it targets.
    /// </summary>
    internal sealed class TargetSystemNameSelector : FSharpFunc<IrCallSpec, string> {
      internal TargetSystemNameSelector() {
      }

      public override string Invoke(IrCallSpec cb) {
        return cb.TargetSystemName;
      }

      internal static readonly TargetSystemNameSelector Instance = new TargetSystemNameSelector();
    }

    // Text before the first '.', when there is a non-empty one.
    internal sealed class PrefixBeforeDot : FSharpFunc<string, FSharpOption<string>> {
      internal PrefixBeforeDot() {
      }

      /// <summary>
      /// The input must be non-null, because IndexOf is called on it directly.
      /// </summary>
      public override FSharpOption<string> Invoke(string raw) {
        int dot = raw.IndexOf('.');
        // Requiring dot > 0 rejects both a missing dot (-1) and a leading dot (0). "Line1.Motor"
        // gives Some "Line1", while "Line1" and ".Motor" both give None.
        if (dot > 0) {
          return FSharpOption<string>.Some(raw.Substring(0, dot));
        }
        return null;
      }

      internal static readonly PrefixBeforeDot Instance = new PrefixBeforeDot();
    }

    /// <summary>
    /// A predicate that keeps only names found in the captured set.
    /// </summary>
    internal sealed class ActiveSysNameFilter : FSharpFunc<string, bool> {
      public HashSet<string> reachingActives;

      internal ActiveSysNameFilter(HashSet<string> reachingActives) {
        this.reachingActives = reachingActives;
      }

      public override bool Invoke(string item) {
        return reachingActives.Contains(item);
      }
    }

    // Non-Active system -> (name, (owning Active, decl)). The owner is the Active reaching it through
    // callers; with a single Active in the project, the primary Active is used instead.
    internal sealed class ReachingPrimaryResolver
        : FSharpFunc<Tuple<string, SystemKind, FSharpOption<SystemDecl>>, FSharpOption<Tuple<string, Tuple<string, FSharpOption<SystemDecl>>>>> {
      public FSharpOption<string> primaryActiveSysNameOpt;
      public FSharpMap<string, bool> isActiveBySysName;
      public FSharpList<string> activeSysNames;
      public Dictionary<string, List<string>> reverseCallers;

      internal ReachingPrimaryResolver(
          FSharpOption<string> primaryActiveSysNameOpt,
          FSharpMap<string, bool> isActiveBySysName,
          FSharpList<string> activeSysNames,
          Dictionary<string, List<string>> reverseCallers) {
        this.primaryActiveSysNameOpt = primaryActiveSysNameOpt;
        this.isActiveBySysName = isActiveBySysName;
        this.activeSysNames = activeSysNames;
        this.reverseCallers = reverseCallers;
      }

      public override FSharpOption<Tuple<string, Tuple<string, FSharpOption<SystemDecl>>>> Invoke(
          Tuple<string, SystemKind, FSharpOption<SystemDecl>> entry) {
        string sysName = entry.Item1;
        FSharpOption<SystemDecl> declOpt = entry.Item3;
        // A name missing from the map is treated like a non-Active name, and only a stored true
        // causes the entry to be skipped.
        FSharpOption<bool> activeFlag = MapModule.TryFind(sysName, isActiveBySysName);
        if (activeFlag != null && activeFlag.Value) {
          return null;
        }
        // Looks for an Active upstream of this system through the reverse caller map. When one is
        // found, it becomes the owner even if other Actives exist.
        FSharpOption<string> upstream = FindActiveUpstreamSysName(isActiveBySysName, activeSysNames, reverseCallers, sysName);
        FSharpOption<string> owner;
        if (upstream != null) {
          owner = FSharpOption<string>.Some(upstream.Value);
        } else if (activeSysNames.Length == 1) {
          owner = primaryActiveSysNameOpt;
        } else {
          owner = null;
        }
        if (owner == null) {
          return null;
        }
        // The result is shaped as (system, (owner, decl)) so that the owner can be pulled out for
        // grouping and removed again afterwards.
        return FSharpOption<Tuple<string, Tuple<string, FSharpOption<SystemDecl>>>>.Some(
          Tuple.Create(sysName, Tuple.Create(owner.Value, declOpt)));
      }
    }

    internal sealed class SystemDeclPairSelector
        : FSharpFunc<Tuple<string, Tuple<string, FSharpOption<SystemDecl>>>, Tuple<string, FSharpOption<SystemDecl>>> {
      internal SystemDeclPairSelector() {
      }

      public override Tuple<string, FSharpOption<SystemDecl>> Invoke(Tuple<string, Tuple<string, FSharpOption<SystemDecl>>> entry) {
        // Drops the owner and keeps the owned system's (name, decl).
        return Tuple.Create(entry.Item1, entry.Item2.Item2);
      }

      internal static readonly SystemDeclPairSelector Instance = new SystemDeclPairSelector();
    }

    internal sealed class PassiveDeclListMapper
        : FSharpFunc<Tuple<string, FSharpList<Tuple<string, Tuple<string, FSharpOption<SystemDecl>>>>>, Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>>> {
      internal PassiveDeclListMapper() {
      }

      public override Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>> Invoke(
          Tuple<string, FSharpList<Tuple<string, Tuple<string, FSharpOption<SystemDecl>>>>> group) {
        // Rewrites each (owner, entries) group to hold only (name, decl) pairs. ListModule.Map
        // keeps the entry order unchanged.
        return Tuple.Create(group.Item1, ListModule.Map(SystemDeclPairSelector.Instance, group.Item2));
      }

      internal static readonly PassiveDeclListMapper Instance = new PassiveDeclListMapper();
    }

    internal sealed class PassiveSystemNameSelector
        : FSharpFunc<Tuple<string, Tuple<string, FSharpOption<SystemDecl>>>, string> {
      internal PassiveSystemNameSelector() {
      }

      public override string Invoke(Tuple<string, Tuple<string, FSharpOption<SystemDecl>>> entry) {
        // Returns the owning Active's name, not the name of the passive system itself.
        return entry.Item2.Item1;
      }

      internal static readonly PassiveSystemNameSelector Instance = new PassiveSystemNameSelector();
    }

    // Active system -> (name, itself followed by the Passive systems it owns).
    internal sealed class PassiveOwnersByActive
        : FSharpFunc<Tuple<string, SystemKind, FSharpOption<SystemDecl>>, FSharpOption<Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>>>> {
      public FSharpMap<string, bool> isActiveBySysName;
      public FSharpMap<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>> passiveByActive;

      internal PassiveOwnersByActive(
          FSharpMap<string, bool> isActiveBySysName,
          FSharpMap<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>> passiveByActive) {
        this.isActiveBySysName = isActiveBySysName;
        this.passiveByActive = passiveByActive;
      }

      public override FSharpOption<Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>>> Invoke(
          Tuple<string, SystemKind, FSharpOption<SystemDecl>> entry) {
        string sysName = entry.Item1;
        FSharpOption<SystemDecl> declOpt = entry.Item3;
        // Only systems flagged true produce a group, and every other system yields None.
        FSharpOption<bool> activeFlag = MapModule.TryFind(sysName, isActiveBySysName);
        if (activeFlag != null && activeFlag.Value) {
          FSharpOption<FSharpList<Tuple<string, FSharpOption<SystemDecl>>>> found = MapModule.TryFind(sysName, passiveByActive);
          FSharpList<Tuple<string, FSharpOption<SystemDecl>>> passives =
            found != null ? found.Value : FSharpList<Tuple<string, FSharpOption<SystemDecl>>>.Empty;
          return FSharpOption<Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>>>.Some(
            Tuple.Create(sysName, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>.Cons(Tuple.Create(sysName, declOpt), passives)));
        }
        return null;
      }
    }

    internal sealed class EffectiveBindingsLookup
        : FSharpFunc<Tuple<string, FSharpOption<SystemDecl>>, FSharpList<IoBindingEntry>> {
      public FSharpMap<string, FSharpList<IoBindingEntry>> effBindingsMap;

      internal EffectiveBindingsLookup(FSharpMap<string, FSharpList<IoBindingEntry>> effBindingsMap) {
        this.effBindingsMap = effBindingsMap;
      }

      /// <summary>
      /// A system with no entry in the effective bindings map contributes an empty list, so a later
      /// Collect skips it without failing.
      /// </summary>
      public override FSharpList<IoBindingEntry> Invoke(Tuple<string, FSharpOption<SystemDecl>> entry) {
        FSharpOption<FSharpList<IoBindingEntry>> found = MapModule.TryFind(entry.Item1, effBindingsMap);
        if (found == null) {
          return FSharpList<IoBindingEntry>.Empty;
        }
        return found.Value;
      }
    }

    internal sealed class OwnedBindingsCollector
        : OptimizedClosures.FSharpFunc<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>, FSharpList<IoBindingEntry>> {
      public FSharpMap<string, FSharpList<IoBindingEntry>> effBindingsMap;

      internal OwnedBindingsCollector(FSharpMap<string, FSharpList<IoBindingEntry>> effBindingsMap) {
        this.effBindingsMap = effBindingsMap;
      }

      public override FSharpList<IoBindingEntry> Invoke(string activeSysName, FSharpList<Tuple<string, FSharpOption<SystemDecl>>> ownedList) {
        // Joins the effective bindings of every system in the owned list, including the Active at
        // its head, in list order. The Active's name is not used in the lookup.
        return ListModule.Collect(new EffectiveBindingsLookup(effBindingsMap), ownedList);
      }
    }

    internal sealed class PhysicalIoPredicate2 : FSharpFunc<Tuple<string, FSharpOption<SystemDecl>>, bool> {
      public IrSystemIndex irIdx;

      internal PhysicalIoPredicate2(IrSystemIndex irIdx) {
        this.irIdx = irIdx;
      }

      public override bool Invoke(Tuple<string, FSharpOption<SystemDecl>> entry) {
        // Delegates to hasPhysicalIoForSystemIndexed with the system's name and optional
        // declaration.
        return hasPhysicalIoForSystemIndexed(irIdx, entry.Item1, entry.Item2);
      }
    }

    // An Active has owned bindings when its own map entry is non-empty or any owned system has physical IO.
    internal sealed class HasOwnedBindingsPredicate
        : OptimizedClosures.FSharpFunc<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>, bool> {
      public IrSystemIndex irIdx;
      public FSharpMap<string, FSharpList<IoBindingEntry>> activeOwnedBindingsMap;

      internal HasOwnedBindingsPredicate(IrSystemIndex irIdx, FSharpMap<string, FSharpList<IoBindingEntry>> activeOwnedBindingsMap) {
        this.irIdx = irIdx;
        this.activeOwnedBindingsMap = activeOwnedBindingsMap;
      }

      public override bool Invoke(string asn, FSharpList<Tuple<string, FSharpOption<SystemDecl>>> ownedList) {
        // A missing map entry counts the same as an empty one.
        FSharpOption<FSharpList<IoBindingEntry>> found = MapModule.TryFind(asn, activeOwnedBindingsMap);
        FSharpList<IoBindingEntry> bindings = found != null ? found.Value : FSharpList<IoBindingEntry>.Empty;
        if (!bindings.IsEmpty) {
          return true;
        }
        // Reached only when there are no collected bindings. It is true if any owned system, the
        // Active itself included, reports physical IO, and Exists stops at the first match.
        return ListModule.Exists(new PhysicalIoPredicate2(irIdx), ownedList);
      }
    }

    // System -> (name, shell id). The primary Active reuses the workspace shell id unless the
    // bootstrap nameplate is included.
    internal sealed class SystemShellIdentity
        : FSharpFunc<Tuple<string, SystemKind, FSharpOption<SystemDecl>>, Tuple<string, string>> {
      public ControlProjectIr ir;
      public bool includeBootstrapNameplate;
      public string primaryShellId;
      public FSharpOption<string> primaryActiveSysNameOpt;

      internal SystemShellIdentity(ControlProjectIr ir, bool includeBootstrapNameplate, string primaryShellId, FSharpOption<string> primaryActiveSysNameOpt) {
        this.ir = ir;
        this.includeBootstrapNameplate = includeBootstrapNameplate;
        this.primaryShellId = primaryShellId;
        this.primaryActiveSysNameOpt = primaryActiveSysNameOpt;
      }

      public override Tuple<string, string> Invoke(Tuple<string, SystemKind, FSharpOption<SystemDecl>> entry) {
        string sysName = entry.Item1;
        // The uid comes from the project uid and the system name together, so the same name in
        // another project gives a different id.
        string stableUid = computeStableSystemUid(ir.ProjectUid, sysName);
        string urnSegment = makeUrnSegment("System", sysName);
        string shellId;
        // The workspace shell id is reused only when the bootstrap nameplate is excluded and this
        // system is the primary Active. If primaryActiveSysNameOpt is None, every system takes the
        // URN branch.
        if (!includeBootstrapNameplate &&
            primaryActiveSysNameOpt != null &&
            string.Equals(primaryActiveSysNameOpt.Value, sysName)) {
          shellId = primaryShellId;
        } else {
          // Example: system "Line1" gives "urn:melronor:aas:shell:system:" followed by the URN
          // segment built by makeUrnSegment("System", "Line1"), a colon, and the stable uid.
          shellId = $"urn:melronor:aas:shell:system:{urnSegment}:{stableUid}";
        }
        return Tuple.Create(sysName, shellId);
      }
    }
  }
}
