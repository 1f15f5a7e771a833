/*
 * Supplies the F# function objects that the SILS compiler passes around when it keys scene
 * bindings and joints and writes them to JSON. @jf and @jh wrap curried string functions so that
 * each partial application hands back the next wrapper, with @jd and @jg performing the final
 * call. @ji, @jo, @jk and @jl pull out the keys of a binding, joint projection or plant joint, and
 * @jj tests a plant program against one captured binding. @jm and @jn turn projections and
 * bindings into JSON objects, and @jn reuses @jm's shared instance for each nested projection. The
 * stateless types each expose one static instance, so callers can share it instead of allocating a
 * new one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Operators = Microsoft.FSharp.Core.Operators;
using System.Text.Json;

namespace Melronor.Ir {
  public static partial class SilsIrCompiler {
    /// <summary>
    /// Wraps an already-applied int-to-string function so that the int passed to Invoke is
    /// forwarded to it unchanged.
    /// </summary>
    [Serializable]
    internal sealed class @jd : FSharpFunc<int, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> @clo3;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jd(FSharpFunc<int, string> @clo3) {
        this.@clo3 = @clo3;
      }
      /// <summary>
      /// Last stage of the curried chain: applies the int and returns the formatted text.
      /// </summary>
      public override string Invoke(int @arg30) {
        return this.@clo3.Invoke(@arg30);
      }
    }

    [Serializable]
    internal sealed partial class @je : FSharpFunc<string, FSharpFunc<int, string>> {
      /// <summary>
      /// The two-argument stage of the chain: it holds the function that is still waiting for a
      /// string and then an int.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> @clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @je(FSharpFunc<string, FSharpFunc<int, string>> @clo2) {
        this.@clo2 = @clo2;
      }
      public override FSharpFunc<int, string> Invoke(string @arg20) {
        FSharpFunc<int, string> @applied = this.@clo2.Invoke(@arg20);
        return new global::Melronor.Ir.SilsIrCompiler.@jd(@applied);
      }
    }

    [Serializable]
    internal sealed class @jf : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> @clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jf(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> @clo1) {
        this.@clo1 = @clo1;
      }
      public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string @arg10) {
        FSharpFunc<string, FSharpFunc<int, string>> @applied = this.@clo1.Invoke(@arg10);
        return new global::Melronor.Ir.SilsIrCompiler.@je(@applied);
      }
    }

    /// <summary>
    /// Final stage of the two-string chain: it forwards the second string to the function that
    /// already holds the first.
    /// </summary>
    [Serializable]
    internal sealed class @jg : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> @clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jg(FSharpFunc<string, string> @clo2) {
        this.@clo2 = @clo2;
      }
      /// <summary>
      /// The result is returned exactly as the wrapped function produced it.
      /// </summary>
      public override string Invoke(string @arg20) {
        string @jt = this.@clo2.Invoke(@arg20);
        return @jt;
      }
    }

    [Serializable]
    internal sealed class @jh : FSharpFunc<string, FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> @clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jh(FSharpFunc<string, FSharpFunc<string, string>> @clo1) {
        this.@clo1 = @clo1;
      }
      public override FSharpFunc<string, string> Invoke(string @arg10) {
        FSharpFunc<string, string> @applied = this.@clo1.Invoke(@arg10);
        return new global::Melronor.Ir.SilsIrCompiler.@jg(@applied);
      }
    }

    /// <summary>
    /// Key selector that maps a scene binding to its InstanceId.
    /// </summary>
    [Serializable]
    internal sealed class @ji : FSharpFunc<SilsSceneBinding, string> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @ji() {
      }
      public override string Invoke(SilsSceneBinding @b) {
        return @b.InstanceId;
      }
      /// <summary>
      /// The selector keeps no state, so this one shared instance serves every caller.
      /// </summary>
      internal static readonly global::Melronor.Ir.SilsIrCompiler.@ji @cfe = new global::Melronor.Ir.SilsIrCompiler.@ji();
    }

    /// <summary>
    /// Predicate that is true for a plant program whose InstanceId matches the captured binding. It
    /// is built once per binding, which is why the binding is kept in a field.
    /// </summary>
    [Serializable]
    internal sealed class @jj : FSharpFunc<PlantProgram, bool> {
      /// <summary>
      /// The binding fixed at construction; every call to Invoke compares against it.
      /// </summary>
      public SilsSceneBinding @binding;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jj(SilsSceneBinding @binding) {
        this.@binding = @binding;
      }
      /// <summary>
      /// The static string.Equals compares ordinally and case-sensitively, and two null ids count
      /// as equal, so "pump-1" matches "pump-1" but not "Pump-1".
      /// </summary>
      public override bool Invoke(PlantProgram @p) {
        return string.Equals(@p.InstanceId, @binding.InstanceId);
      }
    }

    /// <summary>
    /// Key selector that maps a joint projection to its AssetJointId, the id on the asset side
    /// rather than JointId.
    /// </summary>
    [Serializable]
    internal sealed class @jk : FSharpFunc<SilsJointProjection, string> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jk() {
      }
      public override string Invoke(SilsJointProjection @b) {
        return @b.AssetJointId;
      }
      internal static readonly global::Melronor.Ir.SilsIrCompiler.@jk @cff = new global::Melronor.Ir.SilsIrCompiler.@jk();
    }

    /// <summary>
    /// Maps a plant feature joint to an (Id, Unit) pair, so each joint id can be looked up together
    /// with its unit.
    /// </summary>
    [Serializable]
    internal sealed class @jl : FSharpFunc<PlantFeatureJoint, Tuple<string, PlantUnit>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jl() {
      }
      /// <summary>
      /// The tuple keeps Id first and Unit second; callers that take the pair apart depend on this
      /// order.
      /// </summary>
      public override Tuple<string, PlantUnit> Invoke(PlantFeatureJoint @a) {
        return new Tuple<string, PlantUnit>(@a.Id, @a.Unit);
      }
      internal static readonly global::Melronor.Ir.SilsIrCompiler.@jl @cfg = new global::Melronor.Ir.SilsIrCompiler.@jl();
    }

    [Serializable]
    internal sealed class @jm : FSharpFunc<SilsJointProjection, JsonObject> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jm() {
      }
      /// <summary>
      /// Keys in the fixed order jointId, assetJointId, unit, gain, offset; the unit is written as
      /// its text form and the numbers as JSON numbers.
      /// </summary>
      public override JsonObject Invoke(SilsJointProjection @p) {
        // The nested Cons calls build the key/value list from the front, so the key order written
        // here is the order handed to @record. Each value goes through JsonSerializer with null
        // options, meaning the default serializer settings.
        return global::Melronor.Ir.SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("jointId", JsonSerializer.SerializeToNode<string>(@p.JointId, (JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("assetJointId", JsonSerializer.SerializeToNode<string>(@p.AssetJointId, (JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("unit", JsonSerializer.SerializeToNode<string>(PlantIrCompiler.unitText(@p.Unit), (JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("gain", JsonSerializer.SerializeToNode<double>(@p.Gain, (JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("offset", JsonSerializer.SerializeToNode<double>(@p.Offset, (JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Empty))))));
      }
      internal static readonly global::Melronor.Ir.SilsIrCompiler.@jm @cfh = new global::Melronor.Ir.SilsIrCompiler.@jm();
    }

    /// <summary>
    /// Serializer for a whole scene binding, including its joint projections.
    /// </summary>
    [Serializable]
    internal sealed class @jn : FSharpFunc<SilsSceneBinding, JsonObject> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jn() {
      }
      public override JsonObject Invoke(SilsSceneBinding @b) {
        // Writes nine keys: instanceId, assetTypeId, modulePath, then five digest fields, then
        // projection. The projection list is mapped through the shared @jm.@cfh in list order
        // before it is passed to @array, so an empty list still produces a projection entry.
        return global::Melronor.Ir.SilsIrCompiler.@record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("instanceId", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(@b.InstanceId, (global::System.Text.Json.JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("assetTypeId", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(@b.AssetTypeId, (global::System.Text.Json.JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("modulePath", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(@b.ModulePath, (global::System.Text.Json.JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sourceSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(@b.SourceSha256, (global::System.Text.Json.JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("packageSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(@b.PackageSha256, (global::System.Text.Json.JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("deliverySha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(@b.DeliverySha256, (global::System.Text.Json.JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("packageContentSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(@b.PackageContentSha256, (global::System.Text.Json.JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sdkSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(@b.SdkSha256, (global::System.Text.Json.JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("projection", global::Melronor.Ir.SilsIrCompiler.@array<JsonObject>(Microsoft.FSharp.Collections.ListModule.Map<SilsJointProjection, JsonObject>(global::Melronor.Ir.SilsIrCompiler.@jm.@cfh, @b.Projection))), FSharpList<Tuple<string, JsonNode>>.Empty))))))))));
      }
      internal static readonly global::Melronor.Ir.SilsIrCompiler.@jn @cfi = new global::Melronor.Ir.SilsIrCompiler.@jn();
    }

    [Serializable]
    internal sealed class @jo : FSharpFunc<SilsSceneBinding, string> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal @jo() {
      }
      public override string Invoke(SilsSceneBinding @b) {
        return @b.InstanceId;
      }
      internal static readonly global::Melronor.Ir.SilsIrCompiler.@jo @cfj = new global::Melronor.Ir.SilsIrCompiler.@jo();
    }
  }
}
