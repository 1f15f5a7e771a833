/*
 * Function objects that turn assembly bindings into plant-resolved records, physical snapshots and
 * initial tracking items. ComponentBindingMapper and ProductBindingMapper find a binding's plant
 * among the captured plants, read its conveyors, and pick out the staging product and photoeyes.
 * They also walk the transfer edges to collect a set of ids, and pair each result with the binding
 * id. ComponentPhysicalMapper and ProductPhysicalMapper unpack those tuples for
 * CapturePhysicalProduct at one scan and device map. The factories seed the starting item states,
 * and the small matchers compare one string field against a captured value.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsAssemblyProduction
{
  /// <summary>
  /// Predicate for list searches: true when the photoeye's Id equals the captured id, using static
  /// string.Equals (ordinal, case-sensitive, and two nulls count as equal).
  /// </summary>
  internal sealed class PhotoeyeIdMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantPhotoeye, bool>
  {
    public string id;

    internal PhotoeyeIdMatcher(string id)
    {
      this.id = id;
    }

    public override bool Invoke(Melronor.Ir.PlantPhotoeye e)
    {
      return string.Equals(e.Id, this.id);
    }
  }

  /// <summary>
  /// Predicate over endpoint items: true when the item's Ref equals the captured string exactly.
  /// </summary>
  internal sealed class EndpointRefMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, bool>
  {
    public string cur;

    internal EndpointRefMatcher(string cur)
    {
      this.cur = cur;
    }

    public override bool Invoke(Melronor.Core.EndpointItem s)
    {
      return string.Equals(s.Ref, this.cur);
    }
  }

  /// <summary>
  /// True when at least one of the edge group's Sources has Ref equal to cur; a group whose Sources
  /// list is empty never matches.
  /// </summary>
  internal sealed class ConveyorEdgeMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
  {
    public string cur;

    internal ConveyorEdgeMatcher(string cur)
    {
      this.cur = cur;
    }

    public override bool Invoke(Melronor.Ir.IrEdgeGroup e)
    {
      return global::Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Core.EndpointItem>(new SilsAssemblyProduction.EndpointRefMatcher(this.cur), e.Sources);
    }
  }

  /// <summary>
  /// Resolves one component binding against the captured plant list and transfer edges into a
  /// (binding id, resolved parts) pair. The same instance is reused for every binding, so its two
  /// fields must not change between calls.
  /// </summary>
  internal sealed class ComponentBindingMapper : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyComponentBinding, global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyComponentBinding, Melronor.Ir.PlantProgram, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, global::System.Tuple<FSharpSet<string>>>>>
  {
    public FSharpList<Melronor.Ir.PlantProgram> plants;

    public FSharpList<Melronor.Ir.IrEdgeGroup> transferEdges;

    internal ComponentBindingMapper(FSharpList<Melronor.Ir.PlantProgram> plants, FSharpList<Melronor.Ir.IrEdgeGroup> transferEdges)
    {
      this.plants = plants;
      this.transferEdges = transferEdges;
    }

    /// <summary>
    /// Steps run in a fixed order: plant, then its conveyors, then staging and infeed conveyors,
    /// then the body on staging, the two photoeyes on infeed, and finally the traced id set. Each
    /// later lookup depends on the value found just before it.
    /// </summary>
    public override global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyComponentBinding, Melronor.Ir.PlantProgram, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, global::System.Tuple<FSharpSet<string>>>> Invoke(Melronor.Ir.SilsAssemblyComponentBinding c)
    {
      Melronor.Ir.PlantProgram plantProgram;
      // TryFind returns only the first plant the matcher accepts, so if two plants would match,
      // the later one is ignored.
      FSharpOption<Melronor.Ir.PlantProgram> plantProgram2 = ListModule.TryFind<Melronor.Ir.PlantProgram>(new SilsAssemblyProduction.InstanceIdMatcher(c), this.plants);
      // F# represents None as null, so a null option means no plant matched and the message names
      // the binding's InstanceId.
      if (plantProgram2 == null)
      {
        plantProgram = SilsAssemblyProduction.fail<Melronor.Ir.PlantProgram>("Unknown Plant " + c.InstanceId);
      }
      else
      {
        plantProgram = plantProgram2.Value;
      }
      Melronor.Ir.PlantProgram plant = plantProgram;
      FSharpList<Melronor.Ir.PlantConveyor> conveyors;
      FSharpOption<FSharpList<Melronor.Ir.PlantConveyor>> fSharpOption;
      // A plant with no Features yields an empty conveyor list rather than an error, so the
      // conveyor lookups below then run against nothing.
      FSharpOption<Melronor.Ir.PlantFeatures> features = plant.Features;
      if (features == null)
      {
        fSharpOption = null;
      }
      else
      {
        fSharpOption = FSharpOption<FSharpList<Melronor.Ir.PlantConveyor>>.Some(features.Value.Conveyors);
      }
      FSharpList<Melronor.Ir.PlantConveyor> value = FSharpList<Melronor.Ir.PlantConveyor>.Empty;
      if (fSharpOption == null)
      {
        conveyors = value;
      }
      else
      {
        conveyors = fSharpOption.Value;
      }
      FSharpList<Melronor.Ir.PlantConveyor> conveyors2 = conveyors;
      // Staging and infeed are resolved from the same plant's conveyor list, so both ids must
      // belong to the bound plant.
      Melronor.Ir.PlantConveyor staging = SilsAssemblyProduction.LookupConveyor(conveyors2, c.StagingConveyorId);
      Melronor.Ir.PlantConveyor infeed = SilsAssemblyProduction.LookupConveyor(conveyors2, c.InfeedConveyorId);
      Melronor.Ir.PlantInitialProduct stagingProduct;
      // The component body is searched only among the staging conveyor's Products, not on infeed
      // or elsewhere.
      FSharpOption<Melronor.Ir.PlantInitialProduct> fSharpOption2 = ListModule.TryFind<Melronor.Ir.PlantInitialProduct>(new SilsAssemblyProduction.PhysicalProductMatcher(c), staging.Products);
      if (fSharpOption2 == null)
      {
        stagingProduct = SilsAssemblyProduction.fail<Melronor.Ir.PlantInitialProduct>("Missing component body " + c.PhysicalProductId);
      }
      else
      {
        stagingProduct = fSharpOption2.Value;
      }
      Melronor.Ir.PlantInitialProduct stagingProduct2 = stagingProduct;
      // Both the entry and handoff photoeyes are looked up on the infeed conveyor.
      Melronor.Ir.PlantPhotoeye entry = SilsAssemblyProduction.LookupPhotoeye(infeed, c.EntrySensorId);
      Melronor.Ir.PlantPhotoeye handoff = SilsAssemblyProduction.LookupPhotoeye(infeed, c.HandoffSensorId);
      FSharpList<Melronor.Ir.IrEdgeGroup> transferEdges = this.transferEdges;
      // System.Tuple takes at most seven direct items, so the eighth, the traced id set, is
      // wrapped in a one-item Tuple as Rest. Read it as Item8 on the F# side or as Rest.Item1
      // here. The trace starts from c.EntryWorkId with an empty set.
      return new global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyComponentBinding, Melronor.Ir.PlantProgram, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, global::System.Tuple<FSharpSet<string>>>>(c.Id, new global::System.Tuple<Melronor.Ir.SilsAssemblyComponentBinding, Melronor.Ir.PlantProgram, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, global::System.Tuple<FSharpSet<string>>>(c, plant, staging, infeed, stagingProduct2, entry, handoff, new global::System.Tuple<FSharpSet<string>>(SilsAssemblyProduction.TraceTransferToHandoff(transferEdges, c, global::Microsoft.FSharp.Collections.SetModule.Empty<string>(), c.EntryWorkId))));
    }
  }

  /// <summary>
  /// Matches the plant whose InstanceId equals the product binding's InstanceId.
  /// </summary>
  internal sealed class ProductPlantMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantProgram, bool>
  {
    public Melronor.Ir.SilsAssemblyProductBinding binding;

    internal ProductPlantMatcher(Melronor.Ir.SilsAssemblyProductBinding binding)
    {
      this.binding = binding;
    }

    public override bool Invoke(Melronor.Ir.PlantProgram p)
    {
      return string.Equals(p.InstanceId, this.binding.InstanceId);
    }
  }

  /// <summary>
  /// Conveyor predicate: exact, ordinal comparison of the conveyor Id with the captured id.
  /// </summary>
  internal sealed class ConveyorIdMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantConveyor, bool>
  {
    public string id;

    internal ConveyorIdMatcher(string id)
    {
      this.id = id;
    }

    public override bool Invoke(Melronor.Ir.PlantConveyor l)
    {
      return string.Equals(l.Id, this.id);
    }
  }

  /// <summary>
  /// Matches the initial product whose Id equals the binding's PhysicalProductId, used to find the
  /// carrier on its staging conveyor.
  /// </summary>
  internal sealed class ProductBodyMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantInitialProduct, bool>
  {
    public Melronor.Ir.SilsAssemblyProductBinding binding;

    internal ProductBodyMatcher(Melronor.Ir.SilsAssemblyProductBinding binding)
    {
      this.binding = binding;
    }

    public override bool Invoke(Melronor.Ir.PlantInitialProduct b)
    {
      return string.Equals(b.Id, this.binding.PhysicalProductId);
    }
  }

  /// <summary>
  /// Same comparison as PhotoeyeIdMatcher: the photoeye's Id must equal the captured id exactly.
  /// </summary>
  internal sealed class PhotoeyeByIdMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantPhotoeye, bool>
  {
    public string id;

    internal PhotoeyeByIdMatcher(string id)
    {
      this.id = id;
    }

    public override bool Invoke(Melronor.Ir.PlantPhotoeye e)
    {
      return string.Equals(e.Id, this.id);
    }
  }

  /// <summary>
  /// Endpoint predicate comparing Ref with cur. It serves as the inner test of
  /// ConveyorEdgeMatcherB.
  /// </summary>
  internal sealed class EndpointSourceRefMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, bool>
  {
    public string cur;

    internal EndpointSourceRefMatcher(string cur)
    {
      this.cur = cur;
    }

    public override bool Invoke(Melronor.Core.EndpointItem s)
    {
      return string.Equals(s.Ref, this.cur);
    }
  }

  /// <summary>
  /// True when any source endpoint of the edge group has Ref equal to cur; empty Sources give
  /// false.
  /// </summary>
  internal sealed class ConveyorEdgeMatcherB : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
  {
    public string cur;

    internal ConveyorEdgeMatcherB(string cur)
    {
      this.cur = cur;
    }

    public override bool Invoke(Melronor.Ir.IrEdgeGroup e)
    {
      return global::Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Core.EndpointItem>(new SilsAssemblyProduction.EndpointSourceRefMatcher(this.cur), e.Sources);
    }
  }

  /// <summary>
  /// Resolves one product binding into a (binding id, resolved parts) pair. It uses three conveyors
  /// (carrier staging, entry, exit) from the bound plant, and the same captured plants and transfer
  /// edges serve every call.
  /// </summary>
  internal sealed class ProductBindingMapper : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyProductBinding, global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyProductBinding, Melronor.Ir.PlantProgram, FSharpList<string>, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, FSharpSet<string>>>>
  {
    public FSharpList<Melronor.Ir.PlantProgram> plants;

    public FSharpList<Melronor.Ir.IrEdgeGroup> transferEdges;

    internal ProductBindingMapper(FSharpList<Melronor.Ir.PlantProgram> plants, FSharpList<Melronor.Ir.IrEdgeGroup> transferEdges)
    {
      this.plants = plants;
      this.transferEdges = transferEdges;
    }

    public override global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyProductBinding, Melronor.Ir.PlantProgram, FSharpList<string>, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, FSharpSet<string>>> Invoke(Melronor.Ir.SilsAssemblyProductBinding a)
    {
      Melronor.Ir.PlantProgram plantProgram;
      // The first plant with a matching InstanceId wins, and a null option (None) sends the
      // unknown instance id to fail.
      FSharpOption<Melronor.Ir.PlantProgram> plantProgram2 = ListModule.TryFind<Melronor.Ir.PlantProgram>(new SilsAssemblyProduction.ProductPlantMatcher(a), this.plants);
      if (plantProgram2 == null)
      {
        plantProgram = SilsAssemblyProduction.fail<Melronor.Ir.PlantProgram>("Unknown Plant " + a.InstanceId);
      }
      else
      {
        plantProgram = plantProgram2.Value;
      }
      Melronor.Ir.PlantProgram plant = plantProgram;
      FSharpList<Melronor.Ir.PlantConveyor> conveyors;
      FSharpOption<FSharpList<Melronor.Ir.PlantConveyor>> fSharpOption;
      // Missing Features falls back to an empty conveyor list, the same as in the component
      // mapper.
      FSharpOption<Melronor.Ir.PlantFeatures> features = plant.Features;
      if (features == null)
      {
        fSharpOption = null;
      }
      else
      {
        fSharpOption = FSharpOption<FSharpList<Melronor.Ir.PlantConveyor>>.Some(features.Value.Conveyors);
      }
      FSharpList<Melronor.Ir.PlantConveyor> value = FSharpList<Melronor.Ir.PlantConveyor>.Empty;
      if (fSharpOption == null)
      {
        conveyors = value;
      }
      else
      {
        conveyors = fSharpOption.Value;
      }
      FSharpList<Melronor.Ir.PlantConveyor> conveyors2 = conveyors;
      // All three conveyor ids are resolved against the same plant's conveyors before the path is
      // built.
      Melronor.Ir.PlantConveyor staging = SilsAssemblyProduction.LookupConveyorById(conveyors2, a.CarrierStagingConveyorId);
      Melronor.Ir.PlantConveyor entry = SilsAssemblyProduction.LookupConveyorById(conveyors2, a.EntryConveyorId);
      Melronor.Ir.PlantConveyor exit = SilsAssemblyProduction.LookupConveyorById(conveyors2, a.ExitConveyorId);
      // The carrier staging id is always the head of the list, even when the path call returns
      // nothing. For example, if the path call returns [E, X], the stations are [S, E, X] for
      // staging id S.
      FSharpList<string> parentCarrierStations = FSharpList<string>.Cons(a.CarrierStagingConveyorId, SilsAssemblyProduction.ConveyorPathToExit(conveyors2, exit, entry));
      Melronor.Ir.PlantInitialProduct parentProduct;
      // The carrier is searched only in the staging conveyor's Products by PhysicalProductId.
      FSharpOption<Melronor.Ir.PlantInitialProduct> fSharpOption2 = ListModule.TryFind<Melronor.Ir.PlantInitialProduct>(new SilsAssemblyProduction.ProductBodyMatcher(a), staging.Products);
      if (fSharpOption2 == null)
      {
        parentProduct = SilsAssemblyProduction.fail<Melronor.Ir.PlantInitialProduct>("Missing assembly carrier " + a.PhysicalProductId);
      }
      else
      {
        parentProduct = fSharpOption2.Value;
      }
      Melronor.Ir.PlantInitialProduct parentProduct2 = parentProduct;
      // The marriage photoeye comes from the entry conveyor and the exit photoeye from the exit
      // conveyor, so the two lookups use different conveyors.
      Melronor.Ir.PlantPhotoeye marriage = SilsAssemblyProduction.LookupPhotoeyeById(entry, a.MarriageSensorId);
      Melronor.Ir.PlantPhotoeye exit2 = SilsAssemblyProduction.LookupPhotoeyeById(exit, a.ExitSensorId);
      FSharpList<Melronor.Ir.IrEdgeGroup> transferEdges = this.transferEdges;
      // Seven items fit in one System.Tuple, so no Rest wrapper is needed here, unlike the
      // component tuple. The work set is collected starting from a.MarriageWorkId with an empty
      // set.
      return new global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyProductBinding, Melronor.Ir.PlantProgram, FSharpList<string>, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, FSharpSet<string>>>(a.Id, new global::System.Tuple<Melronor.Ir.SilsAssemblyProductBinding, Melronor.Ir.PlantProgram, FSharpList<string>, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, FSharpSet<string>>(a, plant, parentCarrierStations, parentProduct2, marriage, exit2, SilsAssemblyProduction.CollectReachableWork(transferEdges, a, global::Microsoft.FSharp.Collections.SetModule.Empty<string>(), a.MarriageWorkId)));
    }
  }

  /// <summary>
  /// Projects a parent reference to its (Role, ComponentBindingId) pair. It holds no state, so the
  /// shared Instance serves every call.
  /// </summary>
  internal sealed class ParentRefPairMapper : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyParentRef, global::System.Tuple<string, string>>
  {
    internal ParentRefPairMapper()
    {
    }

    public override global::System.Tuple<string, string> Invoke(Melronor.Ir.SilsAssemblyParentRef p)
    {
      return new global::System.Tuple<string, string>(p.Role, p.ComponentBindingId);
    }
    internal static readonly SilsAssemblyProduction.ParentRefPairMapper Instance = new SilsAssemblyProduction.ParentRefPairMapper();
  }

  /// <summary>
  /// Builds a lookup key for a product binding from the set of its parent (role, component binding
  /// id) pairs, kept next to the binding itself.
  /// </summary>
  internal sealed class ProductPairKeyMapper : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyProductBinding, global::System.Tuple<FSharpSet<global::System.Tuple<string, string>>, Melronor.Ir.SilsAssemblyProductBinding>>
  {
    internal ProductPairKeyMapper()
    {
    }

    public override global::System.Tuple<FSharpSet<global::System.Tuple<string, string>>, Melronor.Ir.SilsAssemblyProductBinding> Invoke(Melronor.Ir.SilsAssemblyProductBinding a)
    {
      // One pair per entry in ParentComponents, kept in list order until the set below is built.
      FSharpList<global::System.Tuple<string, string>> list = global::Microsoft.FSharp.Collections.ListModule.Map<Melronor.Ir.SilsAssemblyParentRef, global::System.Tuple<string, string>>(SilsAssemblyProduction.ParentRefPairMapper.Instance, a.ParentComponents);
      // Turning the list into an FSharpSet drops duplicates and ignores order. For example, [(A,
      // c1), (B, c2)] and [(B, c2), (A, c1)] give equal keys, so two products that list the same
      // parents in a different order collide.
      return new global::System.Tuple<FSharpSet<global::System.Tuple<string, string>>, Melronor.Ir.SilsAssemblyProductBinding>(new FSharpSet<global::System.Tuple<string, string>>(list), a);
    }
    internal static readonly SilsAssemblyProduction.ProductPairKeyMapper Instance = new SilsAssemblyProduction.ProductPairKeyMapper();
  }

  /// <summary>
  /// Pairs one parent reference's ComponentBindingId with the product binding captured at
  /// construction, indexing from component back to product.
  /// </summary>
  internal sealed class ParentRefToBindingMapper : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyParentRef, global::System.Tuple<string, Melronor.Ir.SilsAssemblyProductBinding>>
  {
    public Melronor.Ir.SilsAssemblyProductBinding binding;

    internal ParentRefToBindingMapper(Melronor.Ir.SilsAssemblyProductBinding binding)
    {
      this.binding = binding;
    }

    public override global::System.Tuple<string, Melronor.Ir.SilsAssemblyProductBinding> Invoke(Melronor.Ir.SilsAssemblyParentRef p)
    {
      return new global::System.Tuple<string, Melronor.Ir.SilsAssemblyProductBinding>(p.ComponentBindingId, this.binding);
    }
  }

  /// <summary>
  /// Expands a product binding into one (component binding id, product binding) pair per parent
  /// reference. An empty ParentComponents gives an empty list, and a repeated component id gives
  /// repeated pairs.
  /// </summary>
  internal sealed class ParentBindingListMapper : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyProductBinding, FSharpList<global::System.Tuple<string, Melronor.Ir.SilsAssemblyProductBinding>>>
  {
    internal ParentBindingListMapper()
    {
    }

    public override FSharpList<global::System.Tuple<string, Melronor.Ir.SilsAssemblyProductBinding>> Invoke(Melronor.Ir.SilsAssemblyProductBinding a)
    {
      return global::Microsoft.FSharp.Collections.ListModule.Map<Melronor.Ir.SilsAssemblyParentRef, global::System.Tuple<string, Melronor.Ir.SilsAssemblyProductBinding>>(new SilsAssemblyProduction.ParentRefToBindingMapper(a), a.ParentComponents);
    }
    internal static readonly SilsAssemblyProduction.ParentBindingListMapper Instance = new SilsAssemblyProduction.ParentBindingListMapper();
  }

  /// <summary>
  /// Matches the port whose Id equals the captured photoeye's OutputPort, linking a sensor to the
  /// port it drives.
  /// </summary>
  internal sealed class PortMatcher : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantPort, bool>
  {
    public Melronor.Ir.PlantPhotoeye photoeye;

    internal PortMatcher(Melronor.Ir.PlantPhotoeye photoeye)
    {
      this.photoeye = photoeye;
    }

    public override bool Invoke(Melronor.Ir.PlantPort port)
    {
      return string.Equals(port.Id, this.photoeye.OutputPort);
    }
  }

  /// <summary>
  /// Converts a resolved component tuple into a (binding id, physical snapshot) pair by reading a
  /// fixed scan and a device snapshot map shared by all calls.
  /// </summary>
  internal sealed class ComponentPhysicalMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyComponentBinding, Melronor.Ir.PlantProgram, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, global::System.Tuple<FSharpSet<string>>>>, global::System.Tuple<string, SilsAssemblyPhysical>>
  {
    public long scan;

    public FSharpMap<string, Melronor.Ir.PlantSnapshot> devices;

    internal ComponentPhysicalMapper(long scan, FSharpMap<string, Melronor.Ir.PlantSnapshot> devices)
    {
      this.scan = scan;
      this.devices = devices;
    }

    public override global::System.Tuple<string, SilsAssemblyPhysical> Invoke(global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyComponentBinding, Melronor.Ir.PlantProgram, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, global::System.Tuple<FSharpSet<string>>>> tupledArg)
    {
      // Only some parts are used: plant (Item2), staging body (Item5), entry photoeye (Item6) and
      // handoff photoeye (Item7). Both conveyors and the traced set in Rest are not read.
      global::System.Tuple<Melronor.Ir.SilsAssemblyComponentBinding, Melronor.Ir.PlantProgram, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantConveyor, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, global::System.Tuple<FSharpSet<string>>> item2 = tupledArg.Item2;
      Melronor.Ir.PlantProgram item3 = item2.Item2;
      Melronor.Ir.PlantPhotoeye item4 = item2.Item7;
      Melronor.Ir.PlantPhotoeye item5 = item2.Item6;
      Melronor.Ir.SilsAssemblyComponentBinding item6 = item2.Item1;
      // Argument order matters: entry (Item6) is passed before handoff (Item7), matching the order
      // in which ComponentBindingMapper stored them.
      return SilsAssemblyProduction.CapturePhysicalProduct(this.scan, this.devices, item6.Id, item6.InstanceId, item6.PhysicalProductId, item3, item2.Item5, item5, item4);
    }
  }

  /// <summary>
  /// Converts a resolved product tuple into a (binding id, physical snapshot) pair with the same
  /// scan and device map, through the same CapturePhysicalProduct path as components.
  /// </summary>
  internal sealed class ProductPhysicalMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyProductBinding, Melronor.Ir.PlantProgram, FSharpList<string>, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, FSharpSet<string>>>, global::System.Tuple<string, SilsAssemblyPhysical>>
  {
    public long scan;

    public FSharpMap<string, Melronor.Ir.PlantSnapshot> devices;

    internal ProductPhysicalMapper(long scan, FSharpMap<string, Melronor.Ir.PlantSnapshot> devices)
    {
      this.scan = scan;
      this.devices = devices;
    }

    public override global::System.Tuple<string, SilsAssemblyPhysical> Invoke(global::System.Tuple<string, global::System.Tuple<Melronor.Ir.SilsAssemblyProductBinding, Melronor.Ir.PlantProgram, FSharpList<string>, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, FSharpSet<string>>> tupledArg)
    {
      // Reads plant (Item2), carrier (Item4), marriage photoeye (Item5) and exit photoeye (Item6).
      // The station list (Item3) and work set (Item7) are not passed.
      global::System.Tuple<Melronor.Ir.SilsAssemblyProductBinding, Melronor.Ir.PlantProgram, FSharpList<string>, Melronor.Ir.PlantInitialProduct, Melronor.Ir.PlantPhotoeye, Melronor.Ir.PlantPhotoeye, FSharpSet<string>> item2 = tupledArg.Item2;
      Melronor.Ir.PlantProgram item3 = item2.Item2;
      Melronor.Ir.PlantPhotoeye item4 = item2.Item5;
      Melronor.Ir.PlantPhotoeye item5 = item2.Item6;
      Melronor.Ir.PlantInitialProduct item6 = item2.Item4;
      Melronor.Ir.SilsAssemblyProductBinding item7 = item2.Item1;
      return SilsAssemblyProduction.CapturePhysicalProduct(this.scan, this.devices, item7.Id, item7.InstanceId, item7.PhysicalProductId, item3, item6, item4, item5);
    }
  }

  /// <summary>
  /// Seeds the starting state for every component: phase ComponentStaged, null for each middle
  /// argument, and an empty work-execution list, keyed by binding id.
  /// </summary>
  internal sealed class ComponentItemFactory : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyComponentBinding, global::System.Tuple<string, SilsAssemblyComponentItem>>
  {
    internal ComponentItemFactory()
    {
    }

    public override global::System.Tuple<string, SilsAssemblyComponentItem> Invoke(Melronor.Ir.SilsAssemblyComponentBinding c)
    {
      return new global::System.Tuple<string, SilsAssemblyComponentItem>(c.Id, new SilsAssemblyComponentItem(c, SilsAssemblyComponentPhase.ComponentStaged, null, null, null, null, null, null, null, null, null, null, null, null, FSharpList<SilsAssemblyWorkExecution>.Empty));
    }
    internal static readonly SilsAssemblyProduction.ComponentItemFactory Instance = new SilsAssemblyProduction.ComponentItemFactory();
  }

  /// <summary>
  /// Seeds the starting state for every product. The phase is AssemblyAwaitingMarriage with reason
  /// CARRIER_NOT_AT_MARRIAGE, and the hop history already holds one hop at the carrier staging
  /// conveyor with value 0.
  /// </summary>
  internal sealed class ProductItemFactory : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyProductBinding, global::System.Tuple<string, SilsAssemblyItem>>
  {
    internal ProductItemFactory()
    {
    }

    public override global::System.Tuple<string, SilsAssemblyItem> Invoke(Melronor.Ir.SilsAssemblyProductBinding a)
    {
      // The single initial hop means the history is never empty, and its first entry matches the
      // first station produced by ProductBindingMapper.
      return new global::System.Tuple<string, SilsAssemblyItem>(a.Id, new SilsAssemblyItem(a, SilsAssemblyPhase.AssemblyAwaitingMarriage, FSharpOption<string>.Some("CARRIER_NOT_AT_MARRIAGE"), null, null, null, null, null, null, null, null, null, FSharpList<SilsAssemblyConveyorHop>.Cons(new SilsAssemblyConveyorHop(a.CarrierStagingConveyorId, 0L), FSharpList<SilsAssemblyConveyorHop>.Empty), FSharpList<SilsAssemblyWorkExecution>.Empty));
    }
    internal static readonly SilsAssemblyProduction.ProductItemFactory Instance = new SilsAssemblyProduction.ProductItemFactory();
  }

  /// <summary>
  /// Stateless projection to the component binding's Id, shared through Instance.
  /// </summary>
  internal sealed class ComponentIdSelector : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsAssemblyComponentBinding, string>
  {
    internal ComponentIdSelector()
    {
    }

    public override string Invoke(Melronor.Ir.SilsAssemblyComponentBinding x)
    {
      return x.Id;
    }
    internal static readonly SilsAssemblyProduction.ComponentIdSelector Instance = new SilsAssemblyProduction.ComponentIdSelector();
  }
}
