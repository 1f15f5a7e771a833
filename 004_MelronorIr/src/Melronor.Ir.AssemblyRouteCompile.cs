/*
 * Validates production and assembly bindings against the compiled control project and the plant
 * model. Each check throws InvalidOperationException on the first rule it finds broken, with a
 * message prefixed SILS_EPRODUCTION or SILS_EASSEMBLY. Production checking first tests rules that
 * span the whole policy. It then checks each binding's logical admission Work, the route returned
 * by followRoute, and a two-lane staging-to-process conveyor layout with its photoeyes and product
 * pool. Assembly checking walks each component's prep path to its handoff, checks a
 * staging-to-infeed layout with sensors placed by length, and walks the assembly route depth-first
 * down to its terminal Work.
 */
using System;
using System.Linq;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace Melronor.Ir {
  public static partial class SilsIrCompiler {
    /// <summary>
    /// Returns normally only when every rule passes. Checks run in a fixed order, so the first
    /// broken rule decides the message. unitVar is never read.
    /// </summary>
    internal static void cae(FSharpList<PlantProgram> plants, string entryReference, FSharpOption<SilsLifecyclePolicy> lifecycle, FSharpList<SilsProductBinding> productBindings, IrWork entry, FSharpSet<string> active, FSharpMap<string, IrWork> byId, FSharpList<IrEdgeGroup> edges, ControlProjectIr ir, FSharpMap<string, SilsWorkPlan> workPlans, FSharpOption<SilsProductionPolicy> option, Unit unitVar) {
      FSharpOption<SilsProductionPolicy> optionVal = option;
      // F# represents None as null, so reading Value here throws when no production policy was
      // given; every later check assumes a policy exists.
      SilsProductionPolicy policy = optionVal.Value;
      string str;
      // A non-empty F# list has a non-null TailOrNull. This line therefore rejects another profile
      // name, a missing lifecycle, any legacy productBindings, and a binding list that is empty or
      // longer than 128. For example, 129 bindings fail, while 1 and 128 pass.
      if (!string.Equals(policy.bwj, "BOUNDED_PHYSICAL_ADMISSION_EXIT_1") || lifecycle == null || (productBindings.TailOrNull != null) || (policy.bwk.TailOrNull == null) || (policy.bwk.Length > 128)) {
        str = "SILS_EPRODUCTION" + ": " + "Bounded production requires its explicit profile, Call lifecycle, 1..128 bindings, and no legacy initial bindings";
        throw new InvalidOperationException(str);
      }
      FSharpList<SilsProductionBinding> bindings = policy.bwk;
      // Builds three projections of the bindings, one per selector, so each can be checked for
      // duplicates on its own. Two bindings give three string lists of two items each.
      FSharpList<FSharpList<string>> ingredientLists = FSharpList<FSharpList<string>>.Cons(ListModule.Map<SilsProductionBinding, string>(SilsIrCompiler.dx.ccn, bindings), FSharpList<FSharpList<string>>.Cons(ListModule.Map<SilsProductionBinding, string>(SilsIrCompiler.dy.cco, bindings), FSharpList<FSharpList<string>>.Cons(ListModule.Map<SilsProductionBinding, string>(SilsIrCompiler.dz.ccp, bindings), FSharpList<FSharpList<string>>.Empty)));
      // Iterating by TailOrNull visits every element: the last cell's tail is the empty list,
      // which is non-null, and only the empty list returns a null TailOrNull, which ends the loop.
      FSharpList<FSharpList<string>> xs7 = ingredientLists.TailOrNull;
      FSharpList<string> answers;
      while (xs7 != null) {
        answers = ingredientLists.HeadOrDefault;
        // A Distinct result shorter than the list means a value repeats in this projection; for
        // example, [a; b; a] gives 2 against 3.
        if (ListModule.Distinct<string>(answers).Length != answers.Length)
        {
          str = "SILS_EPRODUCTION" + ": " + "Unique binding, root and physical body required";
          throw new InvalidOperationException(str);
        }

        ingredientLists = xs7;
        xs7 = ingredientLists.TailOrNull;
      }

      // Every binding must map to the same six-value tuple under ea.ccq, so the distinct count
      // must be exactly 1. The list is known to be non-empty here, so a count of 0 cannot occur.
      if (ListModule.Distinct<Tuple<string, string, string, string, string, string>>(ListModule.Map<SilsProductionBinding, Tuple<string, string, string, string, string, string>>(SilsIrCompiler.ea.ccq, bindings)).Length != 1)
      {
        str = "SILS_EPRODUCTION" + ": " + "Initial profile supports one sequential logical path and one physical staging/process pair";
        throw new InvalidOperationException(str);
      }

      // Runs before any per-binding check, so an edge set matched by eb.ccr fails whatever the
      // bindings hold.
      if (ListModule.Exists<IrEdgeGroup>(SilsIrCompiler.eb.ccr, edges))
      {
        str = "SILS_EPRODUCTION" + ": " + "Fork, join, self transfer and assembly require another production profile";
        throw new InvalidOperationException(str);
      }

      FSharpList<SilsProductionBinding> xs13 = bindings;
      FSharpList<SilsProductionBinding> xs14 = xs13.TailOrNull;
      while (xs14 != null) {
        SilsProductionBinding binding = xs13.HeadOrDefault;
        // Tests nine string fields with ec.ccs in one list. The numeric bwb must be at least 1, so
        // 0 and negative values fail.
        if (ListModule.Exists<string>(SilsIrCompiler.ec.ccs, FSharpList<string>.Cons(binding.bvx, FSharpList<string>.Cons(binding.bvy, FSharpList<string>.Cons(binding.bvz, FSharpList<string>.Cons(binding.bwa, FSharpList<string>.Cons(binding.bwe, FSharpList<string>.Cons(binding.bwf, FSharpList<string>.Cons(binding.bwg, FSharpList<string>.Cons(binding.bwh, FSharpList<string>.Cons(binding.bwi, FSharpList<string>.Empty)))))))))) || (binding.bwb <= 0))
        {
          str = "SILS_EPRODUCTION" + ": " + "Explicit positive root and production identities required";
          throw new InvalidOperationException(str);
        }

        // The binding must match at least one product schema in the IR under the ee predicate.
        if (!(ListModule.Exists<IrProductSchema>(new SilsIrCompiler.ee(binding), ir.Products)))
        {
          str = "SILS_EPRODUCTION" + ": " + "Unknown logical product type";
          throw new InvalidOperationException(str);
        }

        // Short-circuit order means the byId and workPlans lookups below run only for Works in the
        // active set. Equal entry and terminal ids, such as W1 and W1, are rejected.
        if (!(active.Contains(binding.bwc)) || (!(active.Contains(binding.bwd))) || (string.Equals(binding.bwc, binding.bwd)))
        {
          str = "SILS_EPRODUCTION" + ": " + "Exact distinct Entry/Terminal Work IDs in selected Active scope required";
          throw new InvalidOperationException(str);
        }

        // The admission entry may be any other active Work, but it must not be the service entry
        // Work passed in as entry.
        if (string.Equals(binding.bwc, entry.Id))
        {
          str = "SILS_EPRODUCTION" + ": " + "Service entry and product admission entry must differ";
          throw new InvalidOperationException(str);
        }

        global::Melronor.Ir.IrWork entryWork = byId[binding.bwc];
        // Every condition must hold: not finished at start, no When, While or SkipWhen expression,
        // no interlocks, no plan inputs or outputs, and not the entry reference. If any one fails,
        // control falls to the else branch near the end of the loop body. workPlans is indexed by
        // the Work id, so a missing plan throws.
        if (!(entryWork.InitialFinished) && (entryWork.WhenExpr == null) && (entryWork.WhileExpr == null) && (entryWork.Interlocks.TailOrNull == null) && (entryWork.SkipWhenExpr == null) && (workPlans[entryWork.Id].Inputs.TailOrNull == null) && (workPlans[entryWork.Id].Outputs.TailOrNull == null) && (!(string.Equals(entryWork.Id, entryReference))))
        {
          // Any edge group that eg matches for this Work fails the binding, leaving the admission
          // as the only start writer.
          if (ListModule.Exists<IrEdgeGroup>(new SilsIrCompiler.eg(entryWork), edges))
          {
            str = "SILS_EPRODUCTION" + ": " + "Entry admission must be the only causal start writer";
            throw new InvalidOperationException(str);
          }

          // Membership in any mutex or zone mutex, as matched by eh or ei, fails the binding.
          if ((ListModule.Exists<IrMutex>(new SilsIrCompiler.eh(entryWork), ir.Mutexes)) || (ListModule.Exists<IrZoneMutex>(new SilsIrCompiler.ei(entryWork), ir.ZoneMutexes)))
          {
            str = "SILS_EPRODUCTION" + ": " + "Admission Entry cannot have unvalidated resource arbitration";
            throw new InvalidOperationException(str);
          }
          // The set followRoute returns, seeded with an empty set and the admission entry, is the
          // set tested by the Active-scope check below.
          FSharpSet<string> discovered = SilsIrCompiler.followRoute(edges, binding, SetModule.Empty<string>(), binding.bwc);
          if (ListModule.Exists<IrEdgeGroup>(new SilsIrCompiler.em(binding), edges))
          {
            str = "SILS_EPRODUCTION" + ": " + "Terminal root must be retired by the production contract";
            throw new InvalidOperationException(str);
          }

          // Every Work in the returned set is tested with en against the active set and the Work
          // map, not only the terminal Work.
          if (SetModule.Exists<string>(new SilsIrCompiler.en(active, byId), discovered))
          {
            str = "SILS_EPRODUCTION" + ": " + "Product route must stay in the Active scope with executed terminal evidence";
            throw new InvalidOperationException(str);
          }
          global::Melronor.Ir.PlantProgram inst;
          // Takes the first plant matched by eo; if none matches, the binding fails.
          FSharpOption<global::Melronor.Ir.PlantProgram> option2 = ListModule.TryFind<global::Melronor.Ir.PlantProgram>(new SilsIrCompiler.eo(binding), plants);
          if (option2 != null)
          {
            FSharpOption<global::Melronor.Ir.PlantProgram> optionInst = option2;
            inst = optionInst.Value;
          }
 else
          {
            str = "SILS_EPRODUCTION" + ": " + "Unknown physical instance";
            throw new InvalidOperationException(str);
          }

          FSharpList<PlantConveyor> lanes;
          FSharpOption<FSharpList<PlantConveyor>> option3;
          // A plant without Features yields an empty conveyor list, so both findConveyor calls
          // below then receive no lanes.
          FSharpOption<PlantFeatures> option4 = inst.Features;
          FSharpOption<FSharpList<PlantConveyor>> option5;
          if (option4 != null)
          {
            FSharpOption<PlantFeatures> optionFeatures = option4;
            PlantFeatures features = optionFeatures.Value;
            option5 = FSharpOption<FSharpList<PlantConveyor>>.Some(features.Conveyors);
          }
 else
          {
            option5 = null;
          }

          option3 = option5;
          FSharpList<PlantConveyor> ys = FSharpList<PlantConveyor>.Empty;
          FSharpList<PlantConveyor> answers2;
          if (option3 != null)
          {
            FSharpOption<FSharpList<PlantConveyor>> optionLanes = option3;
            answers2 = optionLanes.Value;
          }

 else
          {
            answers2 = ys;
          }

          lanes = answers2;
          global::Melronor.Ir.PlantConveyor stagingLane = SilsIrCompiler.findConveyor(lanes, binding.bwe);
          global::Melronor.Ir.PlantConveyor processLane = SilsIrCompiler.findConveyor(lanes, binding.bwf);
          FSharpOption<string> option6 = stagingLane.NextConveyor;
          string str2 = processLane.Id;
          FSharpOption<string> option7 = FSharpOption<string>.Some(str2);
          // Requires exactly two lanes in series: staging's NextConveyor must equal Some(process
          // id), the process lane must have no successor, and bwg must name the process lane. The
          // options are compared structurally, so a None successor on staging never matches.
          if (!(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(option6, option7)) || (processLane.NextConveyor != null) || (!(string.Equals(binding.bwg, processLane.Id))))
          {
            str = "SILS_EPRODUCTION" + ": " + "Initial scope is staging -> one process conveyor -> physical release";
            throw new InvalidOperationException(str);
          }

          // At least one product already on the staging lane must satisfy er for this binding.
          if (!(ListModule.Exists<PlantInitialProduct>(new SilsIrCompiler.er(binding), stagingLane.Products)))
          {
            str = "SILS_EPRODUCTION" + ": " + "Every declared product must start outside the production boundary in staging";
            throw new InvalidOperationException(str);
          }

          // Checks bwh and bwi in turn; the answers variable from the uniqueness loop is reused as
          // the list being walked.
          answers = FSharpList<string>.Cons(binding.bwh, FSharpList<string>.Cons(binding.bwi, FSharpList<string>.Empty));
          FSharpList<string> xs35 = answers.TailOrNull;
          string answers3;
          while (xs35 != null)
          {
            answers3 = answers.HeadOrDefault;
            if (!(ListModule.Exists<PlantPhotoeye>(new SilsIrCompiler.es(answers3), processLane.Photoeyes)))
            {
              str = "SILS_EPRODUCTION" + ": " + "Exact entry/exit photoeye ID on process conveyor required";
              throw new InvalidOperationException(str);
            }

            answers = xs35;
            xs35 = answers.TailOrNull;
          }

          // ListModule.Find throws KeyNotFoundException, rather than returning None, if et matches
          // no photoeye on the process lane.
          global::Melronor.Ir.PlantPhotoeye exitPhotoeye = ListModule.Find<global::Melronor.Ir.PlantPhotoeye>(new SilsIrCompiler.et(binding), processLane.Photoeyes);
          // The exit photoeye must sit at the process lane's length within 1e-9. For a length of
          // 3.0, a position of 2.9999999999 passes and 2.99 fails.
          if (Math.Abs(exitPhotoeye.Position - processLane.Length) > 1e-09)
          {
            str = "SILS_EPRODUCTION" + ": " + "Full-release qualification requires a declared end-of-process photoeye";
            throw new InvalidOperationException(str);
          }
          // Products on staging and on the process lane together form the physical pool; the lists
          // are appended before eu.cct maps each product to an id.
          answers = ListModule.Map<PlantInitialProduct, string>(SilsIrCompiler.eu.cct, Operators.op_Append<PlantInitialProduct>(stagingLane.Products, processLane.Products));
          FSharpSet<string> physicalIds = new FSharpSet<string>(answers);
          answers = ListModule.Map<SilsProductionBinding, string>(SilsIrCompiler.ev.ccu, bindings);
          FSharpSet<string> boundIds = new FSharpSet<string>(answers);
          // Set equality ignores order and duplicates. A pool of {P1, P2} against bound ids {P1,
          // P2} passes, while an unbound extra product or a bound id found on neither lane fails.
          // Bound ids come from every binding, so the whole policy is compared on each pass of the
          // loop.
          if (!(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpSet<string>>(physicalIds, boundIds)))
          {
            str = "SILS_EPRODUCTION" + ": " + "Complete finite physical pool must be bound; uncounted in-scope products are forbidden";
            throw new InvalidOperationException(str);
          }
        }
 else
        {
          // Reached when any condition of the admission-entry test above fails.
          str = "SILS_EPRODUCTION" + ": " + "Production Entry must be an unguarded token-free logical Work with no independent output/start writer";
          throw new InvalidOperationException(str);
        }

        xs13 = xs14;
        xs14 = xs13.TailOrNull;
      }
      return;
    }


    /// <summary>
    /// Walks transfer edges from current toward c.HandoffWorkId and returns seen plus every Work
    /// passed, the handoff included. Each step needs exactly one group selected by fq, with one
    /// source and one target. No group, several groups, or a group that forks or joins leads to the
    /// linear-path error. For example, the route A -&gt; B -&gt; H with handoff H returns {A, B,
    /// H}.
    /// </summary>
    internal static FSharpSet<string> caf(FSharpSet<string> active, FSharpMap<string, IrWork> byId, FSharpList<IrEdgeGroup> transferEdges, SilsAssemblyComponentBinding c, FSharpSet<string> seen, string current) {
      string str;
      string str2;
      while (true)
      {
        // Applies to every Work on the path, the start and the handoff included. Short-circuit
        // order keeps byId from being indexed for a Work outside the active set.
        if (!(active.Contains(current)) || byId[current].InitialFinished || (byId[current].SkipWhenExpr != null))
        {
          str = "Component prep route Work invalid: " + current;
          str2 = "SILS_EASSEMBLY" + ": " + str;
          throw new InvalidOperationException(str2);
        }
        // Reaching the handoff returns at once, so any edges leaving the handoff are never
        // examined.
        if (string.Equals(current, c.HandoffWorkId))
          return seen.Add(current);
        // A Work already in seen means the path has looped back on itself, as in A -> B -> A.
        if (SetModule.Contains<string>(current, seen))
        {
          str = "Cyclic component prep route: " + c.Id;
          str2 = "SILS_EASSEMBLY" + ": " + str;
          throw new InvalidOperationException(str2);
        }
        FSharpList<IrEdgeGroup> outTransfers = ListModule.Filter<IrEdgeGroup>(new SilsIrCompiler.fq(current), transferEdges);
        if (outTransfers.TailOrNull == null)
          break;
        FSharpList<IrEdgeGroup> xs35 = outTransfers;
        // A non-empty list whose tail is also non-empty holds two or more groups, which counts as
        // a branch.
        if (xs35.TailOrNull.TailOrNull != null)
          break;
        var group = xs35.HeadOrDefault;
        bool answers;
        if (group.Sources.Length == 1)
        {
          answers = (group.Targets.Length == 1);
        }
        else
        {
          answers = false;
        }

        if (!(answers))
          break;
        // Adds current before moving on, so the cycle test covers every Work already passed.
        seen = seen.Add(current);
        current = group.Targets.Head.Ref;
        continue;
      }

      str = "Component prep must follow a single linear path to handoff: " + c.Id;
      str2 = "SILS_EASSEMBLY" + ": " + str;
      throw new InvalidOperationException(str2);
    }


    /// <summary>
    /// Returns the first lane that fs matches for id; a missing lane throws with the component
    /// message.
    /// </summary>
    internal static global::Melronor.Ir.PlantConveyor cag(FSharpList<global::Melronor.Ir.PlantConveyor> lanes, string id) {
      FSharpOption<global::Melronor.Ir.PlantConveyor> option = ListModule.TryFind<global::Melronor.Ir.PlantConveyor>(new SilsIrCompiler.fs(id), lanes);
      if (option != null)
      {
        FSharpOption<global::Melronor.Ir.PlantConveyor> optionLane = option;
        return optionLane.Value;
      }
 else
      {
        string str = "Unknown component conveyor: " + id;
        string str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }
    }


    /// <summary>
    /// Validates one component binding and returns the prep Works that caf walked from the
    /// component entry to the handoff. The route walk runs before the plant lookups, so a bad route
    /// is reported before a bad conveyor or sensor.
    /// </summary>
    internal static FSharpSet<string> cah(FSharpList<global::Melronor.Ir.PlantProgram> plants, string entryReference, global::Melronor.Ir.IrWork entry, FSharpSet<string> active, FSharpMap<string, global::Melronor.Ir.IrWork> byId, FSharpList<IrEdgeGroup> edges, ControlProjectIr ir, FSharpList<IrEdgeGroup> transferEdges, SilsAssemblyComponentBinding c) {
      string str;
      // Tests twelve string fields with fl.cdi in one list; RootId must be at least 1.
      if (ListModule.Exists<string>(SilsIrCompiler.fl.cdi, FSharpList<string>.Cons(c.Id, FSharpList<string>.Cons(c.InstanceId, FSharpList<string>.Cons(c.PhysicalProductId, FSharpList<string>.Cons(c.ProductType, FSharpList<string>.Cons(c.Role, FSharpList<string>.Cons(c.LotId, FSharpList<string>.Cons(c.EntryWorkId, FSharpList<string>.Cons(c.HandoffWorkId, FSharpList<string>.Cons(c.StagingConveyorId, FSharpList<string>.Cons(c.InfeedConveyorId, FSharpList<string>.Cons(c.EntrySensorId, FSharpList<string>.Cons(c.HandoffSensorId, FSharpList<string>.Empty))))))))))))) || (c.RootId <= 0))
      {
        str = "SILS_EASSEMBLY" + ": " + "Explicit positive component root and identities required";
        throw new InvalidOperationException(str);
      }

      string str2;
      if (!(ListModule.Exists<global::Melronor.Ir.IrProductSchema>(new SilsIrCompiler.fm(c), ir.Products)))
      {
        str = "Unknown component productType: " + c.ProductType;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }

      // The handoff may be the same Work as the entry; in that case caf returns a set holding only
      // that Work.
      if (!(active.Contains(c.EntryWorkId)) || !(active.Contains(c.HandoffWorkId)) || string.Equals(c.EntryWorkId, entry.Id))
      {
        str = "Component Entry/Handoff Works must be in Active scope and distinct from service entry: " + c.Id;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }
      global::Melronor.Ir.IrWork uinitEntry = byId[c.EntryWorkId];
      // Four conditions are tested here: finished at start, a When expression, a SkipWhen
      // expression, and being the entry reference.
      if (uinitEntry.InitialFinished || (uinitEntry.WhenExpr != null) || (uinitEntry.SkipWhenExpr != null) || string.Equals(uinitEntry.Id, entryReference))
      {
        str = "Component Entry must be an unguarded token-free logical Work: " + c.EntryWorkId;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }

      // Any edge group that fo matches for the component entry fails the binding.
      if (ListModule.Exists<IrEdgeGroup>(new SilsIrCompiler.fo(uinitEntry), edges))
      {
        str = "Component Entry admission must be the only causal start writer: " + c.EntryWorkId;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }
      FSharpSet<string> seen = SilsIrCompiler.caf(active, byId, transferEdges, c, SetModule.Empty<string>(), c.EntryWorkId);
      global::Melronor.Ir.PlantProgram inst;
      FSharpOption<global::Melronor.Ir.PlantProgram> option = ListModule.TryFind<global::Melronor.Ir.PlantProgram>(new SilsIrCompiler.fr(c), plants);
      if (option != null)
      {
        FSharpOption<global::Melronor.Ir.PlantProgram> optionInst = option;
        inst = optionInst.Value;
      }
 else
      {
        str = "Unknown component Plant instance: " + c.InstanceId;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }

      FSharpList<global::Melronor.Ir.PlantConveyor> lanes;
      FSharpOption<FSharpList<global::Melronor.Ir.PlantConveyor>> option2;
      FSharpOption<PlantFeatures> option3 = inst.Features;
      FSharpOption<FSharpList<global::Melronor.Ir.PlantConveyor>> option4;
      if (option3 != null)
      {
        FSharpOption<PlantFeatures> optionFeatures = option3;
        PlantFeatures features = optionFeatures.Value;
        option4 = FSharpOption<FSharpList<global::Melronor.Ir.PlantConveyor>>.Some(features.Conveyors);
      }
 else
      {
        option4 = null;
      }

      option2 = option4;
      FSharpList<global::Melronor.Ir.PlantConveyor> ys = FSharpList<global::Melronor.Ir.PlantConveyor>.Empty;
      FSharpList<global::Melronor.Ir.PlantConveyor> answers;
      if (option2 != null)
      {
        FSharpOption<FSharpList<global::Melronor.Ir.PlantConveyor>> optionLanes = option2;
        answers = optionLanes.Value;
      }

 else
      {
        answers = ys;
      }

      lanes = answers;
      // Both lanes come from the same plant's conveyor list; cag throws if either id is absent.
      global::Melronor.Ir.PlantConveyor stagingLane = SilsIrCompiler.cag(lanes, c.StagingConveyorId);
      global::Melronor.Ir.PlantConveyor infeedLane = SilsIrCompiler.cag(lanes, c.InfeedConveyorId);
      if (string.Equals(stagingLane.Id, infeedLane.Id) || (!(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(stagingLane.NextConveyor, FSharpOption<string>.Some(infeedLane.Id)))) || (infeedLane.NextConveyor != null))
      {
        str = "Component transport must be staging -> infeed -> pick release: " + c.Id;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }
      // The body's Length found here sets the upper bound for the entry sensor position below.
      FSharpOption<global::Melronor.Ir.PlantInitialProduct> option5 = ListModule.TryFind<global::Melronor.Ir.PlantInitialProduct>(new SilsIrCompiler.ft(c), stagingLane.Products);
      global::Melronor.Ir.PlantInitialProduct body;
      if (option5 != null)
      {
        FSharpOption<global::Melronor.Ir.PlantInitialProduct> optionBody = option5;
        body = optionBody.Value;
      }
 else
      {
        str = "Component physical body must start in staging: " + c.PhysicalProductId;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }
      // Both sensors are searched for only among the infeed lane's photoeyes.
      FSharpOption<global::Melronor.Ir.PlantPhotoeye> option6 = ListModule.TryFind<global::Melronor.Ir.PlantPhotoeye>(new SilsIrCompiler.fu(c), infeedLane.Photoeyes);
      global::Melronor.Ir.PlantPhotoeye entrySensor;
      if (option6 != null)
      {
        FSharpOption<global::Melronor.Ir.PlantPhotoeye> optionEntry = option6;
        entrySensor = optionEntry.Value;
      }
 else
      {
        str = "Unknown component entrySensorId: " + c.EntrySensorId;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }

      option6 = ListModule.TryFind<global::Melronor.Ir.PlantPhotoeye>(new SilsIrCompiler.fv(c), infeedLane.Photoeyes);
      global::Melronor.Ir.PlantPhotoeye handoffSensor;
      if (option6 != null)
      {
        FSharpOption<global::Melronor.Ir.PlantPhotoeye> optionHandoff = option6;
        handoffSensor = optionHandoff.Value;
      }
 else
      {
        str = "Unknown component handoffSensorId: " + c.HandoffSensorId;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }

      // The entry sensor must lie strictly between 0 and the body length, and the handoff sensor
      // must sit at the infeed length within 1e-9. With a body length of 0.5, an entry sensor at
      // 0.3 passes, while 0 or 0.5 fails. An infeed of length 2.0 needs the handoff sensor at 2.0.
      if (!((entrySensor.Position > 0d) && (entrySensor.Position < body.Length) && (Math.Abs(handoffSensor.Position - infeedLane.Length) <= 1e-09)))
      {
        str = "Component entrySensorId must overlap transferred body and handoffSensorId must sit at infeed end: " + c.Id;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }

      return seen;
    }


    /// <summary>
    /// Depth-first walk that returns visited plus every Work reached on the way to
    /// a.TerminalWorkId. visiting holds the Works on the current path and is used to detect cycles.
    /// visited only accumulates the result and never skips a Work, so a Work reachable by two paths
    /// is walked once per path. Every branch must end at the terminal Work.
    /// </summary>
    internal static FSharpSet<string> cai(FSharpSet<string> active, FSharpMap<string, global::Melronor.Ir.IrWork> byId, FSharpList<IrEdgeGroup> transferEdges, FSharpSet<string> allPrepWorks, SilsAssemblyProductBinding a, FSharpSet<string> visiting, FSharpSet<string> visited, string current) {
      string str;
      string str2;
      // Only Works on the current path count. A Work reached earlier through a sibling branch is
      // not in visiting and passes this test.
      if (SetModule.Contains<string>(current, visiting))
      {
        str = "Cyclic assembly route at " + current;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }

      // Excludes the prep Works of all components, so an assembly route cannot share a Work with
      // any prep route. byId is indexed only after the active check passes.
      if (!(active.Contains(current)) || byId[current].InitialFinished || (byId[current].SkipWhenExpr != null) || SetModule.Contains<string>(current, allPrepWorks))
      {
        str = "Invalid Work in assembly route: " + current;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }
      FSharpList<IrEdgeGroup> outTransfers = ListModule.Filter<IrEdgeGroup>(new SilsIrCompiler.fq(current), transferEdges);
      // The terminal Work has already passed the validity test above, and it must have no outgoing
      // transfers.
      if (string.Equals(current, a.TerminalWorkId))
      {
        if (outTransfers.TailOrNull != null)
        {
          str = "Assembly TerminalWorkId cannot transfer root further: " + a.TerminalWorkId;
          str2 = "SILS_EASSEMBLY" + ": " + str;
          throw new InvalidOperationException(str2);
        }

        return visited.Add(current);
      }

      // Any non-terminal Work with no outgoing transfer group fails, so every branch has to reach
      // the terminal Work.
      if (outTransfers.TailOrNull == null)
      {
        str = "Dead-end Work before TerminalWorkId in assembly route: " + current;
        str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }
      // visiting2 is given to each child call, while visited2 is threaded through the calls so
      // that results from earlier branches carry into later ones.
      FSharpSet<string> visiting2 = visiting.Add(current);
      FSharpSet<string> visited2 = visited.Add(current);
      FSharpList<IrEdgeGroup> xs10 = outTransfers;
      FSharpList<IrEdgeGroup> xs28 = xs10.TailOrNull;
      // Visits each target of each selected group, so a group with two targets splits the walk
      // into two branches that must both reach the terminal Work.
      while (xs28 != null) {
        IrEdgeGroup group = xs10.HeadOrDefault;
        FSharpList<EndpointItem> xs29 = group.Targets;
        FSharpList<EndpointItem> xs30 = xs29.TailOrNull;
        while (xs30 != null) {
          EndpointItem transition = xs29.HeadOrDefault;
          visited2 = SilsIrCompiler.cai(active, byId, transferEdges, allPrepWorks, a, visiting2, visited2, transition.Ref);
          xs29 = xs30;
          xs30 = xs29.TailOrNull;
        }

        xs10 = xs28;
        xs28 = xs10.TailOrNull;
      }
      return visited2;
    }


    /// <summary>
    /// The same lookup as cag, but a missing lane throws with the assembly conveyor message.
    /// </summary>
    internal static global::Melronor.Ir.PlantConveyor caj(FSharpList<global::Melronor.Ir.PlantConveyor> lanes, string id) {
      FSharpOption<global::Melronor.Ir.PlantConveyor> option = ListModule.TryFind<global::Melronor.Ir.PlantConveyor>(new SilsIrCompiler.fs(id), lanes);
      if (option != null)
      {
        FSharpOption<global::Melronor.Ir.PlantConveyor> optionLane = option;
        return optionLane.Value;
      }
 else
      {
        string str = "Unknown assembly conveyor: " + id;
        string str2 = "SILS_EASSEMBLY" + ": " + str;
        throw new InvalidOperationException(str2);
      }
    }
  }
}
