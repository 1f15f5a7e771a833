using System;
using System.Collections;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Melronor.Ir
{
  /// <summary>
  /// Structural comparison, equality and hashing for the IR records whose CompareTo / Equals /
  /// GetHashCode hand the field walk to a helper. Each comparer walks the record's fields in
  /// declaration order and returns the first nonzero result; hashes mix the fields from the last
  /// to the first, as F# records do. Where a caller has already compared leading fields it passes
  /// its result (num), and only a tie goes on to the walk. A null right-hand record sorts first and
  /// is unequal.
  /// </summary>
  internal static class RecordFields
  {
    internal static object[] Of(ControlProjectIr r) => new object[] { r.Schema, r.SchemaVersion, r.LanguageVersion, r.ProjectName, r.ProjectUid, r.ActiveSystems, r.SystemRoles, r.ScanPeriodMs, r.Works, r.Edges, r.Mutexes, r.ZoneMutexes, r.Apis, r.ScopedApis, r.Products, r.Variables, r.Observes, r.TypedInputErrors, r.EntryWorkIds, r.OriginEntryWorkIds, r.OriginSinkWorkIds, r.ApiCommandWorkIds, r.ApiRounds, r.ProductApiRounds, r.IoBindingPlan, r.Barriers, r.Minted4IdRegistry, r.InputSnapshot, r.ProjectedEffectiveInterlocks };
    internal static object[] Of(PlantProductState r) => new object[] { r.Id, r.ConveyorId, r.Position, r.Velocity, r.Length, r.Mass };
    internal static object[] Of(PlantIkState r) => new object[] { r.PreviousRequest, r.Ready, r.Fault, r.Solution, r.Iterations, r.PositionError, r.RotationError };
    internal static object[] Of(HmiUnit r) => new object[] { r.Device, r.SlotKind, r.ReturnWork, r.ReturnApi, r.AdvanceWork, r.AdvanceApi, r.MidWork, r.MidApi, r.OriginWork, r.RearmWork, r.IsAnalog };
    internal static object[] Of(HmiPassiveApi r) => new object[] { r.ApiId, r.Name, r.OwnerSystem, r.Work, r.Exposure, r.UnitSide, r.ManualRow, r.ActiveCallers };
    internal static object[] Of(PlantFeatures r) => new object[] { r.Schema, r.Pneumatics, r.Conveyors, r.Chains, r.SyncGroups, r.FourBars };
    internal static object[] Of(PlantProgram r) => new object[] { r.Schema, r.CompilerVersion, r.ModelId, r.InstanceId, r.PeriodNs, r.Ports, r.Axes, r.Couplings, r.JointOrder, r.Sensors, r.Features, r.MaxEventsPerStep, r.ProfileCanonicalJson, r.InstanceCanonicalJson, r.ModelSha256, r.InstanceSha256, r.IrSha256 };
    internal static object[] Of(IrCallSpec r) => new object[] { r.CallId, r.CallIndex, r.CallerWorkId, r.RawTargetRef, r.TargetWorkId, r.TargetSystemName, r.TargetApiNameOpt, r.ObserveExprOpt, r.ObserveWorkIdOpt, r.ExecutionUnsupportedReasons, r.PredecessorCallIds, r.PredecessorCallIndices, r.ReuseCompleted, r.WhenExpr, r.WhileExpr, r.Interlocks, r.ActionOpt, r.SensingOpt, r.ContactOpt, r.IoSpecs, r.SensorInputAddressOpt, r.ActuatorOutputAddressOpt };
    internal static object[] Of(IrWork r) => new object[] { r.SourceName, r.Uid, r.Id, r.QualifiedId, r.DeclarationOrder, r.SystemName, r.SystemInstanceId, r.SystemKind, r.FlowName, r.IsOriginWork, r.InitialPhase, r.InitialFinished, r.DurationMs, r.SensingMs, r.ResolvedWatchdogMs, r.ActionPolicy, r.SensingPolicy, r.WhenExpr, r.SkipWhenExpr, r.WhileExpr, r.Interlocks, r.TokenOps, r.Calls, r.CallBindings, r.IoSpecs, r.MintedIds };
    internal static object[] Of(HmiApiBinding r) => new object[] { r.ApiId, r.Name, r.OwnerSystem, r.OwnerKind, r.Pattern, r.Role, r.CommandWork, r.ObserveWork, r.CommandQualifiedId, r.ObserveQualifiedId, r.Flow, r.Product, r.Calls, r.CallWorks, r.Device, r.DeviceApi, r.DeviceWork, r.JogMode, r.When, r.While, r.Interlocks, r.Declaration, r.ControlBar, r.OpPanelChip, r.ManualRow, r.InApiCommandWorkIds, r.Repeatable };
    internal static object[] Of(SilsSceneBinding r) => new object[] { r.InstanceId, r.AssetTypeId, r.ModulePath, r.SourceSha256, r.PackageSha256, r.DeliverySha256, r.PackageContentSha256, r.SdkSha256, r.Projection };

    internal static object[] Of(SilsObserve r) => new object[] { r.Name, r.Input, r.Invert, r.WorkId, r.Address };
    internal static object[] Of(SilsWorkPlan r) => new object[] { r.WorkId, r.Inputs, r.Outputs, r.Contact, r.OwnDurationMs };
    internal static object[] Of(SilsProgram r) => new object[] { r.Schema, r.CompilerVersion, r.Source, r.SourceHash, r.EntryWorkId, r.ActiveScope, r.Ir, r.WorkPlans, r.Calls, r.Observes, r.Guards, r.InputPorts, r.OutputPorts, r.Plants, r.BindingPlanSha256, r.ControlIrSha256, r.ManifestCanonicalJson, r.ManifestSha256, r.ExecutionOptions, r.SceneBindings, r.ProductBindings, r.CallLifecycle, r.Production, r.AssemblyProduction };

    internal static int Combine(int acc, int hash) => -1640531527 + (hash + ((acc << 6) + (acc >> 2)));

    internal static int Compare(IComparer comp, object[] left, object[] right)
    {
      if (right == null) return 1;
      for (int i = 0; i < left.Length; i++)
      {
        int c = HashCompare.GenericComparisonWithComparerIntrinsic(comp, left[i], right[i]);
        if (c != 0) return c;
      }
      return 0;
    }

    internal static int Hash(IEqualityComparer comp, object[] fields)
    {
      int hash = 0;
      for (int i = fields.Length - 1; i >= 0; i--)
        hash = Combine(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, fields[i]));
      return hash;
    }

    internal static bool Equal(IEqualityComparer comp, object[] left, object[] right)
    {
      if (right == null) return false;
      for (int i = 0; i < left.Length; i++)
        if (!HashCompare.GenericEqualityWithComparerIntrinsic(comp, left[i], right[i])) return false;
      return true;
    }

    /// <summary>Equality as F# "=" gives it: NaN equals NaN here (ER semantics).</summary>
    internal static bool EqualER(object[] left, object[] right)
    {
      if (right == null) return false;
      for (int i = 0; i < left.Length; i++)
        if (!HashCompare.GenericEqualityERIntrinsic(left[i], right[i])) return false;
      return true;
    }

    internal static object[] OfNullable<T>(T r, Func<T, object[]> of) where T : class => r == null ? null : of(r);
  }
  internal static class RecordSupport
  {
    internal static int CompareUnitRest(HmiUnit @this, HmiUnit obj, int num, Unit unitVar) => num > 0 ? num : RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int CompareUnitRestStructural(HmiUnit @this, HmiUnit obj, int num, Unit unitVar) => num > 0 ? num : RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int HashUnit(HmiUnit @this, Unit unitVar) => RecordFields.Hash(LanguagePrimitives.GenericEqualityComparer, RecordFields.Of(@this));
    internal static bool EqualsUnitRestStructural(HmiUnit @this, HmiUnit obj, Unit unitVar) => RecordFields.Equal(LanguagePrimitives.GenericEqualityComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static bool EqualsUnitRest(HmiUnit @this, HmiUnit obj, Unit unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int ComparePassiveApiRest(HmiPassiveApi @this, HmiPassiveApi obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int ComparePassiveApiRestStructural(IComparer comp, HmiPassiveApi @this, HmiPassiveApi obj, Unit unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int HashPassiveApi(IEqualityComparer comp, HmiPassiveApi @this, Unit unitVar) => RecordFields.Hash(comp, RecordFields.Of(@this));
    internal static bool EqualsPassiveApi(HmiPassiveApi @this, HmiPassiveApi obj, IEqualityComparer comp, Unit unitVar) => RecordFields.Equal(comp, RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
  }

  internal static class PlantRecordSupport
  {
    internal static int CompareFeaturesRest(PlantFeatures @this, PlantFeatures obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int CompareFeaturesRestWith(IComparer comp, PlantFeatures @this, PlantFeatures obj, int num, Unit unitVar) => num > 0 ? num : RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static bool EqualsFeaturesWith(PlantFeatures @this, PlantFeatures obj, IEqualityComparer comp, Unit unitVar) => RecordFields.Equal(comp, RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
    internal static int CompareProgram(PlantProgram @this, PlantProgram obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
    internal static int CompareProgramWith(IComparer comp, PlantProgram @this, object obj, PlantProgram other, Unit unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.OfNullable(other, RecordFields.Of));
    internal static int HashProgram(IEqualityComparer comp, PlantProgram @this, Unit unitVar) => RecordFields.Hash(comp, RecordFields.Of(@this));
    internal static bool EqualsProgramRestWith(PlantProgram @this, PlantProgram obj, IEqualityComparer comp, Unit unitVar) => RecordFields.Equal(comp, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static bool EqualsProgramRest(PlantProgram @this, PlantProgram obj, Unit unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.Of(obj));
  }

  internal static class IrCallSpecOps
  {
    internal static int CompareRemaining(IrCallSpec @this, IrCallSpec obj, int num, Unit unitVar) => num > 0 ? num : RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int CompareWithComparer(IComparer comp, IrCallSpec @this, IrCallSpec obj, Unit unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int HashWithComparer(IEqualityComparer comp, IrCallSpec @this, Unit unitVar) => RecordFields.Hash(comp, RecordFields.Of(@this));
    internal static bool EqualsRemainingWithComparer(IrCallSpec @this, IrCallSpec obj, IEqualityComparer comp, Unit unitVar) => RecordFields.Equal(comp, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static bool EqualsRemaining(IrCallSpec @this, IrCallSpec obj, Unit unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.Of(obj));
  }

  internal static class IrWorkStructural
  {
    internal static int CompareRemaining(IrWork @this, IrWork obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int CompareRemainingWith(IComparer comp, IrWork @this, IrWork obj, int num, Unit unitVar) => num > 0 ? num : RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int HashWith(IEqualityComparer comp, IrWork @this, Unit unitVar) => RecordFields.Hash(comp, RecordFields.Of(@this));
    internal static bool EqualsRemainingWith(IrWork @this, IrWork obj, IEqualityComparer comp, Unit unitVar) => RecordFields.Equal(comp, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static bool EqualsRemaining(IrWork @this, IrWork obj, Unit unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.Of(obj));
  }

  internal static class HmiApiBindingStructure
  {
    internal static int CompareRemaining(HmiApiBinding @this, HmiApiBinding obj, IComparer unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int CompareRemainingWith(IComparer comp, HmiApiBinding @this, object obj, HmiApiBinding other, IComparer unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.OfNullable(other, RecordFields.Of));
    internal static int HashWith(IEqualityComparer comp, HmiApiBinding @this, IEqualityComparer unitVar) => RecordFields.Hash(comp, RecordFields.Of(@this));
    internal static bool EqualsRemainingWith(HmiApiBinding @this, HmiApiBinding obj, IEqualityComparer comp, IEqualityComparer unitVar) => RecordFields.Equal(comp, RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
    internal static bool EqualsRemaining(HmiApiBinding @this, HmiApiBinding obj, IEqualityComparer unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
  }

  /// <summary>Per-case item walk for <see cref="ScalarValue"/>; callers have matched the case tags.</summary>
  internal static class ScalarValueStructural
  {
    internal static object[] Of(ScalarValue v) => v switch
    {
      ScalarValue.BooleanValue b => new object[] { b.Item },
      ScalarValue.IntegerValue i => new object[] { i.Item },
      ScalarValue.RealValue r => new object[] { r.Item },
      ScalarValue.LRealValue l => new object[] { l.Item },
      ScalarValue.StringValue s => new object[] { s.Item },
      _ => new object[0],
    };

    internal static int CompareSameCase(ScalarValue @this, ScalarValue obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, Of(@this), Of(obj));
    internal static int CompareSameCaseWith(IComparer comp, ScalarValue @this, ScalarValue obj, Unit unitVar) => RecordFields.Compare(comp, Of(@this), Of(obj));
    internal static int HashCode(IEqualityComparer comp, ScalarValue @this, Unit unitVar)
    {
      object[] items = Of(@this);
      return items.Length == 0 ? @this.Tag : RecordFields.Combine(@this.Tag, RecordFields.Hash(comp, items));
    }
    internal static bool EqualsSameCase(ScalarValue @this, ScalarValue obj, Unit unitVar) => RecordFields.EqualER(Of(@this), Of(obj));
  }

  /// <summary>Helpers of the records whose members name them under h (ControlProjectIr, the plant state records, SilsSceneBinding).</summary>
  internal static partial class h
  {
    internal static class awq
    {
      internal static int dvd(ControlProjectIr @this, ControlProjectIr obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
      internal static int dvk(IComparer comp, ControlProjectIr @this, object obj, ControlProjectIr other, Unit unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.OfNullable(other, RecordFields.Of));
      internal static int dvl(IEqualityComparer comp, ControlProjectIr @this, Unit unitVar) => RecordFields.Hash(comp, RecordFields.Of(@this));
      internal static bool dvp(ControlProjectIr @this, ControlProjectIr obj, IEqualityComparer comp, Unit unitVar) => RecordFields.Equal(comp, RecordFields.Of(@this), RecordFields.Of(obj));
      internal static bool dvs(ControlProjectIr @this, ControlProjectIr obj, Unit unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.Of(obj));
    }

    internal static class nn
    {
      internal static int col(PlantProductState @this, PlantProductState obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
      internal static int con(IComparer comp, PlantProductState @this, object obj, PlantProductState other, Unit unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.OfNullable(other, RecordFields.Of));
      internal static bool coo(PlantProductState @this, PlantProductState obj, Unit unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.Of(obj));
      internal static int coq(PlantIkState @this, PlantIkState obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
      internal static int cos(IComparer comp, PlantIkState @this, PlantIkState obj, Unit unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.Of(obj));
      internal static bool cot(PlantIkState @this, PlantIkState obj, Unit unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.Of(obj));
    }

    internal static class SceneBindingOperations
    {
      internal static int Compare(SilsSceneBinding @this, SilsSceneBinding obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
      internal static int CompareWith(IComparer comp, SilsSceneBinding @this, object obj, SilsSceneBinding other, Unit unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.OfNullable(other, RecordFields.Of));
      internal static int HashWith(IEqualityComparer comp, SilsSceneBinding @this, Unit unitVar) => RecordFields.Hash(comp, RecordFields.Of(@this));
      internal static bool EqualsWith(SilsSceneBinding @this, SilsSceneBinding obj, IEqualityComparer comp, Unit unitVar) => RecordFields.Equal(comp, RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
      internal static bool AreEqual(SilsSceneBinding @this, SilsSceneBinding obj, Unit unitVar) => RecordFields.EqualER(RecordFields.Of(@this), RecordFields.OfNullable(obj, RecordFields.Of));
    }
  }

  internal static class SilsProgramOrdering
  {
    internal static int CompareRemaining(SilsProgram @this, SilsProgram obj, Unit unitVar) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int CompareRemainingWith(IComparer comp, SilsProgram @this, SilsProgram obj, Unit unitVar) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.Of(obj));
  }

  public sealed partial class SilsObserve
  {
    internal static int Compare(SilsObserve @this, SilsObserve obj) => RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int Compare(IComparer comp, SilsObserve @this, SilsObserve obj) => RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.Of(obj));
  }

  public sealed partial class SilsWorkPlan
  {
    internal static int Compare(SilsWorkPlan @this, SilsWorkPlan obj, int num) => num > 0 ? num : RecordFields.Compare(LanguagePrimitives.GenericComparer, RecordFields.Of(@this), RecordFields.Of(obj));
    internal static int Compare(IComparer comp, SilsWorkPlan @this, SilsWorkPlan obj, int num) => num > 0 ? num : RecordFields.Compare(comp, RecordFields.Of(@this), RecordFields.Of(obj));
  }
}
