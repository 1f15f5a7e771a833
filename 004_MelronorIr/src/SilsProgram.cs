/*
 * Holds one complete program description as an immutable F# record of twenty-four fields. These
 * are identity strings and digests, the control IR, work plans, calls, observes, guards, input and
 * output port maps, plants, execution options, scene and product bindings, and three optional
 * policies. The constructor stores each argument as given, and the read-only properties return
 * those same references. Equality and ordering walk the fields in their declared index order and
 * stop at the first field that differs. Strings are compared by ordinal rules, while collections
 * and nested records go through the F# generic comparers. Hashing folds the same fields in the
 * opposite order, ending with schema.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


#nullable enable
namespace Melronor.Ir {
  /// <summary>
  /// The RecordType mapping lets F# reflection and printing treat this class as a record whose
  /// fields are the properties marked with Field indices. The interface list lets an instance serve
  /// as a key in F# Set and Map and in sorted .NET collections. The overloads that take an
  /// IComparer or IEqualityComparer let an enclosing structural comparison pass its own comparer
  /// down into the nested fields.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class SilsProgram : IEquatable<SilsProgram>, IStructuralEquatable, IComparable<SilsProgram>, IComparable, global::System.Collections.IStructuralComparable {
    /// <summary>
    /// DebuggerBrowsable Never hides each backing field in the debugger, so only the matching
    /// property appears there. The fields are internal and not readonly, so the properties are the
    /// only public access to them.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string schema;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string compilerVersion;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string source;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string sourceHash;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string entryWorkId;

    /// <summary>
    /// An F# Set keeps its elements sorted. Two scopes built by inserting the same names in
    /// different orders therefore compare and hash as equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpSet<string> activeScope;

    /// <summary>
    /// This field is compared, equated and hashed by calling its own structural methods. It must
    /// not be null for GetHashCode, either CompareTo or either Equals to succeed.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal ControlProjectIr ir;

    /// <summary>
    /// An F# Map is ordered by key, so two work-plan maps with the same pairs are structurally
    /// equal whatever order they were built in.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpMap<string, SilsWorkPlan> workPlans;

    /// <summary>
    /// List order matters: two call lists holding the same plans in a different order are unequal
    /// and compare by their first differing position.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<SilsCallPlan> calls;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<SilsObserve> observes;

    /// <summary>
    /// Guards are keyed by name and compared like the other maps, through their sorted key/value
    /// pairs.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpMap<string, ScalarExpression> guards;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpMap<string, PlantPort> inputPorts;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpMap<string, PlantPort> outputPorts;

    /// <summary>
    /// Like calls and observes, this list is reached through instance calls in hashing, comparison
    /// and comparer-based equality, so it must be a list object, possibly empty, never null.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<PlantProgram> plants;

    /// <summary>
    /// The digest and manifest strings are only stored and compared here. Nothing in this type
    /// computes them or checks them against source or manifestCanonicalJson.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string bindingPlanSha256;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string controlIrSha256;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string manifestCanonicalJson;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string manifestSha256;

    /// <summary>
    /// Execution options are compared, equated and hashed through their own methods, so this field
    /// must not be null either.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal SilsExecutionOptions executionOptions;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<SilsSceneBinding> sceneBindings;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<SilsProductBinding> productBindings;

    /// <summary>
    /// Each of the three policies is an F# option. None is represented as null, and the generic
    /// equality and hashing helpers used for these fields accept that.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpOption<SilsLifecyclePolicy> callLifecycle;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpOption<SilsProductionPolicy> production;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpOption<SilsAssemblyPolicy> assemblyProduction;


    /// <summary>
    /// Field indices 0 to 23 fix the order F# reflection reports the record fields in. The same
    /// sequence is used for the constructor parameters and for the comparison and equality chains
    /// below. A field added or moved must be kept in step across the property index, the
    /// constructor, CompareTo, Equals and GetHashCode.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Schema {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.schema;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string CompilerVersion {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.compilerVersion;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string Source {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.source;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string SourceHash {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.sourceHash;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string EntryWorkId {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.entryWorkId;
      }
    }

    /// <summary>
    /// The set is returned by reference. Since F# sets are immutable, a caller cannot change this
    /// record's scope through it.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public FSharpSet<string> ActiveScope {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.activeScope;
      }
    }

    /// <summary>
    /// The IR is returned as stored, with no copy made.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public ControlProjectIr Ir {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.ir;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public FSharpMap<string, SilsWorkPlan> WorkPlans {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.workPlans;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public FSharpList<SilsCallPlan> Calls {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.calls;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public FSharpList<SilsObserve> Observes {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.observes;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public FSharpMap<string, ScalarExpression> Guards {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.guards;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
    public FSharpMap<string, PlantPort> InputPorts {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.inputPorts;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
    public FSharpMap<string, PlantPort> OutputPorts {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.outputPorts;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
    public FSharpList<PlantProgram> Plants {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.plants;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
    public string BindingPlanSha256 {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.bindingPlanSha256;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
    public string ControlIrSha256 {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.controlIrSha256;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
    public string ManifestCanonicalJson {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.manifestCanonicalJson;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
    public string ManifestSha256 {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.manifestSha256;
      }
    }

    /// <summary>
    /// Returns the same options instance the constructor received.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
    public SilsExecutionOptions ExecutionOptions {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.executionOptions;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
    public FSharpList<SilsSceneBinding> SceneBindings {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.sceneBindings;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
    public FSharpList<SilsProductBinding> ProductBindings {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.productBindings;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
    public FSharpOption<SilsLifecyclePolicy> CallLifecycle {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.callLifecycle;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
    public FSharpOption<SilsProductionPolicy> Production {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.production;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
    public FSharpOption<SilsAssemblyPolicy> AssemblyProduction {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.assemblyProduction;
      }
    }

    /// <summary>
    /// DynamicDependency keeps every public and non-public field and property of SilsProgram when
    /// the assembly is trimmed, because reflection-based code such as the %+A formatter in ToString
    /// reads them. The constructor checks nothing. Null strings are tolerated everywhere, but a
    /// null ir, calls, observes, plants, executionOptions, sceneBindings or productBindings makes
    /// GetHashCode throw NullReferenceException, because those fields are reached through instance
    /// calls.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
      global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
      | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
      | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
      | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(SilsProgram))]
    public SilsProgram(string schema, string compilerVersion, string source, string sourceHash, string entryWorkId, FSharpSet<string> activeScope, ControlProjectIr ir, FSharpMap<string, SilsWorkPlan> workPlans, FSharpList<SilsCallPlan> calls, FSharpList<SilsObserve> observes, FSharpMap<string, ScalarExpression> guards, FSharpMap<string, PlantPort> inputPorts, FSharpMap<string, PlantPort> outputPorts, FSharpList<PlantProgram> plants, string bindingPlanSha256, string controlIrSha256, string manifestCanonicalJson, string manifestSha256, SilsExecutionOptions executionOptions, FSharpList<SilsSceneBinding> sceneBindings, FSharpList<SilsProductBinding> productBindings, FSharpOption<SilsLifecyclePolicy> callLifecycle, FSharpOption<SilsProductionPolicy> production, FSharpOption<SilsAssemblyPolicy> assemblyProduction) {
      // Each argument is stored by reference in parameter order. The F# set, map and list
      // arguments are immutable, so sharing them with the caller cannot change this record later.
      this.schema = schema;
      this.compilerVersion = compilerVersion;
      this.source = source;
      this.sourceHash = sourceHash;
      this.entryWorkId = entryWorkId;
      this.activeScope = activeScope;
      this.ir = ir;
      this.workPlans = workPlans;
      this.calls = calls;
      this.observes = observes;
      this.guards = guards;
      this.inputPorts = inputPorts;
      this.outputPorts = outputPorts;
      this.plants = plants;
      this.bindingPlanSha256 = bindingPlanSha256;
      this.controlIrSha256 = controlIrSha256;
      this.manifestCanonicalJson = manifestCanonicalJson;
      this.manifestSha256 = manifestSha256;
      this.executionOptions = executionOptions;
      this.sceneBindings = sceneBindings;
      this.productBindings = productBindings;
      this.callLifecycle = callLifecycle;
      this.production = production;
      this.assemblyProduction = assemblyProduction;
    }

    /// <summary>
    /// F# structured formatting with the %+A specifier prints the record with its fields by name
    /// and nests the contents of lists, maps, sets and options. The text includes the full source
    /// and manifest JSON strings, so it can be long.
    /// </summary>
    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SilsProgram, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SilsProgram, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SilsProgram, string>, global::Microsoft.FSharp.Core.Unit, string, string, SilsProgram>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders two programs field by field, in index order, returning the first non-zero result
    /// unchanged. String results come from CompareOrdinal, which compares UTF-16 code units, so "B"
    /// sorts before "a" (66 against 97). It can return any negative or positive int, not just -1 or
    /// 1, so callers must test only the sign. A null string sorts before any non-null string.
    /// </summary>
    public int CompareTo(SilsProgram obj) {
      if (this != null) {
        if ((object)obj != null) {
          int schemaOrder;
          IComparer comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          // schema is the primary sort key. Two programs with different schema strings are ordered
          // by schema alone, and no other field is examined.
          schemaOrder = string.CompareOrdinal(schema, obj.schema);
          if (schemaOrder < 0) {
            return schemaOrder;
          }
          if (schemaOrder > 0) {
            return schemaOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int compilerVersionOrder = string.CompareOrdinal(compilerVersion, obj.compilerVersion);
          if (compilerVersionOrder < 0) {
            return compilerVersionOrder;
          }
          if (compilerVersionOrder > 0) {
            return compilerVersionOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          // source is compared before sourceHash, so two programs with identical source text but
          // different hashes are still ordered by the hash on the next step.
          int sourceOrder = string.CompareOrdinal(source, obj.source);
          if (sourceOrder < 0) {
            return sourceOrder;
          }
          if (sourceOrder > 0) {
            return sourceOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int sourceHashOrder = string.CompareOrdinal(sourceHash, obj.sourceHash);
          if (sourceHashOrder < 0) {
            return sourceHashOrder;
          }
          if (sourceHashOrder > 0) {
            return sourceHashOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int entryWorkIdOrder = string.CompareOrdinal(entryWorkId, obj.entryWorkId);
          if (entryWorkIdOrder < 0) {
            return entryWorkIdOrder;
          }
          if (entryWorkIdOrder > 0) {
            return entryWorkIdOrder;
          }
          // Sets compare as their sorted elements in sequence. For example, {"a"} against
          // {"a","b"} ties on "a" and then runs out first, so it sorts first and the result is
          // negative.
          int activeScopeOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, activeScope, obj.activeScope);
          if (activeScopeOrder < 0) {
            return activeScopeOrder;
          }
          if (activeScopeOrder > 0) {
            return activeScopeOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int irOrder;
          ControlProjectIr thisIr = ir;
          ControlProjectIr otherIr = obj.ir;
          // The IR supplies its own structural ordering, given the F# generic comparer so its
          // nested values follow the same rules. A null ir on this side throws here.
          irOrder = thisIr.CompareTo((object)otherIr, comparer);
          if (irOrder < 0) {
            return irOrder;
          }
          if (irOrder > 0) {
            return irOrder;
          }
          // Maps compare as their key/value pairs in key order, so the first key that differs, or
          // the first differing value under a shared key, decides.
          int workPlansOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, SilsWorkPlan>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, workPlans, obj.workPlans);
          if (workPlansOrder < 0) {
            return workPlansOrder;
          }
          if (workPlansOrder > 0) {
            return workPlansOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int callsOrder;
          FSharpList<SilsCallPlan> thisCalls = calls;
          FSharpList<SilsCallPlan> otherCalls = obj.calls;
          // Lists compare position by position. When one list is a prefix of the other, the
          // shorter one sorts first.
          callsOrder = thisCalls.CompareTo((object)otherCalls, comparer);
          if (callsOrder < 0) {
            return callsOrder;
          }
          if (callsOrder > 0) {
            return callsOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int observesOrder;
          FSharpList<SilsObserve> thisObserves = observes;
          FSharpList<SilsObserve> otherObserves = obj.observes;
          observesOrder = thisObserves.CompareTo((object)otherObserves, comparer);
          if (observesOrder < 0) {
            return observesOrder;
          }
          if (observesOrder > 0) {
            return observesOrder;
          }
          int guardsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, ScalarExpression>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, guards, obj.guards);
          if (guardsOrder < 0) {
            return guardsOrder;
          }
          if (guardsOrder > 0) {
            return guardsOrder;
          }
          int inputPortsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantPort>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, inputPorts, obj.inputPorts);
          if (inputPortsOrder < 0) {
            return inputPortsOrder;
          }
          if (inputPortsOrder > 0) {
            return inputPortsOrder;
          }
          int outputPortsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantPort>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, outputPorts, obj.outputPorts);
          if (outputPortsOrder < 0) {
            return outputPortsOrder;
          }
          if (outputPortsOrder > 0) {
            return outputPortsOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int plantsOrder;
          // Plants are compared as a list, each element through its own structural ordering, in
          // the order the constructor received them.
          FSharpList<PlantProgram> thisPlants = plants;
          FSharpList<PlantProgram> otherPlants = obj.plants;
          plantsOrder = thisPlants.CompareTo((object)otherPlants, comparer);
          if (plantsOrder < 0) {
            return plantsOrder;
          }
          if (plantsOrder > 0) {
            return plantsOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          // The four digest and manifest strings are compared as plain ordinal text, in index
          // order, after all structural fields up to plants have tied.
          int bindingPlanOrder = string.CompareOrdinal(bindingPlanSha256, obj.bindingPlanSha256);
          if (bindingPlanOrder < 0) {
            return bindingPlanOrder;
          }
          if (bindingPlanOrder > 0) {
            return bindingPlanOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int controlIrOrder = string.CompareOrdinal(controlIrSha256, obj.controlIrSha256);
          if (controlIrOrder < 0) {
            return controlIrOrder;
          }
          if (controlIrOrder > 0) {
            return controlIrOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int manifestJsonOrder = string.CompareOrdinal(manifestCanonicalJson, obj.manifestCanonicalJson);
          if (manifestJsonOrder < 0) {
            return manifestJsonOrder;
          }
          if (manifestJsonOrder > 0) {
            return manifestJsonOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int manifestShaOrder = string.CompareOrdinal(manifestSha256, obj.manifestSha256);
          if (manifestShaOrder < 0) {
            return manifestShaOrder;
          }
          if (manifestShaOrder > 0) {
            return manifestShaOrder;
          }
          comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int executionOptionsOrder;
          SilsExecutionOptions thisOptions = executionOptions;
          SilsExecutionOptions otherOptions = obj.executionOptions;
          // The options record orders itself. A null executionOptions on this side throws once
          // every earlier field has tied.
          executionOptionsOrder = thisOptions.CompareTo((object)otherOptions, comparer);
          if (executionOptionsOrder < 0) {
            return executionOptionsOrder;
          }
          if (executionOptionsOrder > 0) {
            return executionOptionsOrder;
          }
          // Once the nineteen fields from schema through executionOptions all tie,
          // SilsProgramOrdering.CompareRemaining gives the final result. It receives this
          // instance, the other one and a null third argument.
          return SilsProgramOrdering.CompareRemaining(this, obj, null);
        }
        else {
          // A null argument sorts before any existing program, so a non-null instance compared
          // with null gives 1.
          return 1;
        }
      }
      else {
        if ((object)obj != null) {
          return -1;
        }
        else {
          return 0;
        }
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is some other type. A null obj passes the cast
    /// and yields 1 through the typed overload.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((SilsProgram)obj);
    }

    /// <summary>
    /// Follows the same field order as the typed CompareTo, but every set, map, list and nested
    /// record comparison uses the caller's comparer. An enclosing structural comparison therefore
    /// reaches all the way down. Strings are still compared ordinally, whatever comp is.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp) {
      // The cast happens before any check, so a non-SilsProgram argument throws
      // InvalidCastException, while null is let through and ordered below this instance.
      SilsProgram other = (SilsProgram)obj;
      if (this != null) {
        if ((SilsProgram)obj != null) {
          int schemaOrder = string.CompareOrdinal(schema, other.schema);
          if (schemaOrder < 0) {
            return schemaOrder;
          }
          if (schemaOrder > 0) {
            return schemaOrder;
          }
          int compilerVersionOrder = string.CompareOrdinal(compilerVersion, other.compilerVersion);
          if (compilerVersionOrder < 0) {
            return compilerVersionOrder;
          }
          if (compilerVersionOrder > 0) {
            return compilerVersionOrder;
          }
          int sourceOrder = string.CompareOrdinal(source, other.source);
          if (sourceOrder < 0) {
            return sourceOrder;
          }
          if (sourceOrder > 0) {
            return sourceOrder;
          }
          int sourceHashOrder = string.CompareOrdinal(sourceHash, other.sourceHash);
          if (sourceHashOrder < 0) {
            return sourceHashOrder;
          }
          if (sourceHashOrder > 0) {
            return sourceHashOrder;
          }
          int entryWorkIdOrder = string.CompareOrdinal(entryWorkId, other.entryWorkId);
          if (entryWorkIdOrder < 0) {
            return entryWorkIdOrder;
          }
          if (entryWorkIdOrder > 0) {
            return entryWorkIdOrder;
          }
          // comp is passed straight into the generic set comparison instead of the default F#
          // comparer, which is what separates this overload from the typed CompareTo.
          int activeScopeOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, activeScope, other.activeScope);
          if (activeScopeOrder < 0) {
            return activeScopeOrder;
          }
          if (activeScopeOrder > 0) {
            return activeScopeOrder;
          }
          int irOrder;
          ControlProjectIr thisIr = ir;
          ControlProjectIr otherIr = other.ir;
          // The nested IR receives the caller's comparer, keeping custom comparison rules
          // consistent inside it.
          irOrder = thisIr.CompareTo((object)otherIr, comp);
          if (irOrder < 0) {
            return irOrder;
          }
          if (irOrder > 0) {
            return irOrder;
          }
          int workPlansOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, SilsWorkPlan>>(comp, workPlans, other.workPlans);
          if (workPlansOrder < 0) {
            return workPlansOrder;
          }
          if (workPlansOrder > 0) {
            return workPlansOrder;
          }
          int callsOrder;
          FSharpList<SilsCallPlan> thisCalls = calls;
          FSharpList<SilsCallPlan> otherCalls = other.calls;
          // The list delegates to its elements with the same comparer, so each SilsCallPlan is
          // ordered under comp.
          callsOrder = thisCalls.CompareTo((object)otherCalls, comp);
          if (callsOrder < 0) {
            return callsOrder;
          }
          if (callsOrder > 0) {
            return callsOrder;
          }
          int observesOrder;
          FSharpList<SilsObserve> thisObserves = observes;
          FSharpList<SilsObserve> otherObserves = other.observes;
          observesOrder = thisObserves.CompareTo((object)otherObserves, comp);
          if (observesOrder < 0) {
            return observesOrder;
          }
          if (observesOrder > 0) {
            return observesOrder;
          }
          int guardsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, ScalarExpression>>(comp, guards, other.guards);
          if (guardsOrder < 0) {
            return guardsOrder;
          }
          if (guardsOrder > 0) {
            return guardsOrder;
          }
          int inputPortsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantPort>>(comp, inputPorts, other.inputPorts);
          if (inputPortsOrder < 0) {
            return inputPortsOrder;
          }
          if (inputPortsOrder > 0) {
            return inputPortsOrder;
          }
          int outputPortsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantPort>>(comp, outputPorts, other.outputPorts);
          if (outputPortsOrder < 0) {
            return outputPortsOrder;
          }
          if (outputPortsOrder > 0) {
            return outputPortsOrder;
          }
          int plantsOrder;
          FSharpList<PlantProgram> thisPlants = plants;
          FSharpList<PlantProgram> otherPlants = other.plants;
          plantsOrder = thisPlants.CompareTo((object)otherPlants, comp);
          if (plantsOrder < 0) {
            return plantsOrder;
          }
          if (plantsOrder > 0) {
            return plantsOrder;
          }
          int bindingPlanOrder = string.CompareOrdinal(bindingPlanSha256, other.bindingPlanSha256);
          if (bindingPlanOrder < 0) {
            return bindingPlanOrder;
          }
          if (bindingPlanOrder > 0) {
            return bindingPlanOrder;
          }
          int controlIrOrder = string.CompareOrdinal(controlIrSha256, other.controlIrSha256);
          if (controlIrOrder < 0) {
            return controlIrOrder;
          }
          if (controlIrOrder > 0) {
            return controlIrOrder;
          }
          int manifestJsonOrder = string.CompareOrdinal(manifestCanonicalJson, other.manifestCanonicalJson);
          if (manifestJsonOrder < 0) {
            return manifestJsonOrder;
          }
          if (manifestJsonOrder > 0) {
            return manifestJsonOrder;
          }
          int manifestShaOrder = string.CompareOrdinal(manifestSha256, other.manifestSha256);
          if (manifestShaOrder < 0) {
            return manifestShaOrder;
          }
          if (manifestShaOrder > 0) {
            return manifestShaOrder;
          }
          int executionOptionsOrder;
          SilsExecutionOptions thisOptions = executionOptions;
          SilsExecutionOptions otherOptions = other.executionOptions;
          executionOptionsOrder = thisOptions.CompareTo((object)otherOptions, comp);
          if (executionOptionsOrder < 0) {
            return executionOptionsOrder;
          }
          if (executionOptionsOrder > 0) {
            return executionOptionsOrder;
          }
          // When all fields from schema through executionOptions tie, the remaining decision goes
          // to SilsProgramOrdering.CompareRemainingWith, with comp passed first so the caller's
          // comparer carries into that step too.
          return SilsProgramOrdering.CompareRemainingWith(comp, this, other, null);
        }
        else {
          // As in the typed overload, a null other program sorts below this one.
          return 1;
        }
      }
      else {
        if ((SilsProgram)obj != null) {
          return -1;
        }
        else {
          return 0;
        }
      }
    }

    /// <summary>
    /// Combines all twenty-four field hashes into one int, starting from the last field and working
    /// back to schema. Nested records and collections are hashed through comp. Strings use their
    /// own GetHashCode, which the caller's comparer does not affect. Equal programs under Equals
    /// give equal hashes here, because both treat strings ordinally and nested values structurally.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
      if (this != null) {
        // The seed is zero, so the first mixing step sees no earlier state.
        int hash = 0;
        // Each step computes constant + (fieldHash + (hash << 6) + (hash >> 2)). The shifts spread
        // earlier bits so field order matters. For example, with hash 0 the shifts add 0 and the
        // result is the constant plus the assemblyProduction hash. With hash 64 they add 4096 + 16
        // = 4112 before the next field's hash.
        hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SilsAssemblyPolicy>>(comp, assemblyProduction) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SilsProductionPolicy>>(comp, production) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SilsLifecyclePolicy>>(comp, callLifecycle) + ((hash << 6) + (hash >> 2)));
        // productBindings, sceneBindings and executionOptions are hashed by calling their own
        // methods, so none of them may be null.
        hash = -1640531527 + (productBindings.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (sceneBindings.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (executionOptions.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        // A null string contributes 0. Otherwise the string's own hash is used, which .NET
        // randomizes per process. The combined value therefore differs between runs and must not
        // be stored or compared across processes.
        hash = -1640531527 + (((object)(manifestSha256) == null ? 0 : ((object)(manifestSha256)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object)(manifestCanonicalJson) == null ? 0 : ((object)(manifestCanonicalJson)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object)(controlIrSha256) == null ? 0 : ((object)(controlIrSha256)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object)(bindingPlanSha256) == null ? 0 : ((object)(bindingPlanSha256)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        // The plants list is hashed element by element through comp, so its order affects the
        // result.
        hash = -1640531527 + (plants.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, PlantPort>>(comp, outputPorts) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, PlantPort>>(comp, inputPorts) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, ScalarExpression>>(comp, guards) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (observes.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (calls.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, SilsWorkPlan>>(comp, workPlans) + ((hash << 6) + (hash >> 2)));
        // The IR hashes itself with the caller's comparer, and a null ir throws here.
        hash = -1640531527 + (ir.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        // Because F# sets are sorted, the scope hash does not depend on the order names were
        // added.
        hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, activeScope) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object)(entryWorkId) == null ? 0 : ((object)(entryWorkId)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object)(sourceHash) == null ? 0 : ((object)(sourceHash)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object)(source) == null ? 0 : ((object)(source)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (((object)(compilerVersion) == null ? 0 : ((object)(compilerVersion)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        // schema is folded in last, so it goes through no further shifting before the value is
        // returned.
        hash = -1640531527 + (((object)(schema) == null ? 0 : ((object)(schema)).GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      else {
        return 0;
      }
    }

    /// <summary>
    /// The parameterless hash uses the F# generic equality comparer for nested fields. This is the
    /// value that Dictionary, HashSet and F# collections see.
    /// </summary>
    public sealed override int GetHashCode() {
      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Tests all twenty-four fields in index order, returning false at the first mismatch without
    /// looking at later fields. Strings use ordinal string.Equals, and every nested set, map, list,
    /// option and record is compared with the caller's comparer. Unlike CompareTo, the scene
    /// bindings, product bindings and all three policies are compared directly here.
    /// </summary>
    public bool Equals(SilsProgram obj, global::System.Collections.IEqualityComparer comp) {
      if (this != null) {
        if ((object)obj != null) {
          // string.Equals on two nulls is true and on one null is false, so null strings are
          // allowed in any string field.
          if (string.Equals(schema, obj.schema)) {
            if (string.Equals(compilerVersion, obj.compilerVersion)) {
              if (string.Equals(source, obj.source)) {
                if (string.Equals(sourceHash, obj.sourceHash)) {
                  if (string.Equals(entryWorkId, obj.entryWorkId)) {
                    // Set equality is checked through comp, so two scopes with the same names are
                    // equal whatever their insertion history.
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, activeScope, obj.activeScope)) {
                      ControlProjectIr thisIr = ir;
                      ControlProjectIr otherIr = obj.ir;
                      // The IR's own comparer-based Equals decides. A null ir on this side throws
                      // NullReferenceException.
                      if (thisIr.Equals(otherIr, comp)) {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, SilsWorkPlan>>(comp, workPlans, obj.workPlans)) {
                          FSharpList<SilsCallPlan> thisCalls = calls;
                          FSharpList<SilsCallPlan> otherCalls = obj.calls;
                          // Lists are equal only when they have the same length and equal elements
                          // position by position under comp.
                          if (thisCalls.Equals((object)otherCalls, comp)) {
                            FSharpList<SilsObserve> thisObserves = observes;
                            FSharpList<SilsObserve> otherObserves = obj.observes;
                            if (thisObserves.Equals((object)otherObserves, comp)) {
                              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, ScalarExpression>>(comp, guards, obj.guards)) {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, PlantPort>>(comp, inputPorts, obj.inputPorts)) {
                                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, PlantPort>>(comp, outputPorts, obj.outputPorts)) {
                                    FSharpList<PlantProgram> thisPlants = plants;
                                    FSharpList<PlantProgram> otherPlants = obj.plants;
                                    if (thisPlants.Equals((object)otherPlants, comp)) {
                                      if (string.Equals(bindingPlanSha256, obj.bindingPlanSha256)) {
                                        if (string.Equals(controlIrSha256, obj.controlIrSha256)) {
                                          if (string.Equals(manifestCanonicalJson, obj.manifestCanonicalJson)) {
                                            if (string.Equals(manifestSha256, obj.manifestSha256)) {
                                              SilsExecutionOptions thisOptions = executionOptions;
                                              SilsExecutionOptions otherOptions = obj.executionOptions;
                                              // The options record's comparer-based Equals is
                                              // called directly, so executionOptions must not be
                                              // null here.
                                              if (thisOptions.Equals(otherOptions, comp)) {
                                                FSharpList<SilsSceneBinding> thisSceneBindings = sceneBindings;
                                                FSharpList<SilsSceneBinding> otherSceneBindings = obj.sceneBindings;
                                                if (thisSceneBindings.Equals((object)otherSceneBindings, comp)) {
                                                  FSharpList<SilsProductBinding> thisProductBindings = productBindings;
                                                  FSharpList<SilsProductBinding> otherProductBindings = obj.productBindings;
                                                  if (thisProductBindings.Equals((object)otherProductBindings, comp)) {
                                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SilsLifecyclePolicy>>(comp, callLifecycle, obj.callLifecycle)) {
                                                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SilsProductionPolicy>>(comp, production, obj.production)) {
                                                        // This is the last of the twenty-four checks, so
                                                        // when it passes the whole program is equal. With F#
                                                        // options, None equals only None, and Some values
                                                        // are compared by content.
                                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SilsAssemblyPolicy>>(comp, assemblyProduction, obj.assemblyProduction);
                                                      }
                                                      else {
                                                        return false;
                                                      }
                                                    }
                                                    else {
                                                      return false;
                                                    }
                                                  }
                                                  else {
                                                    return false;
                                                  }
                                                }
                                                else {
                                                  return false;
                                                }
                                              }
                                              else {
                                                return false;
                                              }
                                            }
                                            else {
                                              return false;
                                            }
                                          }
                                          else {
                                            return false;
                                          }
                                        }
                                        else {
                                          return false;
                                        }
                                      }
                                      else {
                                        return false;
                                      }
                                    }
                                    else {
                                      return false;
                                    }
                                  }
                                  else {
                                    return false;
                                  }
                                }
                                else {
                                  return false;
                                }
                              }
                              else {
                                return false;
                              }
                            }
                            else {
                              return false;
                            }
                          }
                          else {
                            return false;
                          }
                        }
                        else {
                          return false;
                        }
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          // Any existing program is unequal to a null one.
          return false;
        }
      }
      else {
        return (object)obj == null;
      }
    }

    /// <summary>
    /// The as cast turns null or an object of another type into false without throwing, unlike
    /// CompareTo(object), which throws for the wrong type.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
      SilsProgram program = obj as SilsProgram;
      if (program != null) {
        return this.Equals(program, comp);
      }
      else {
        return false;
      }
    }

    /// <summary>
    /// Uses the F# equivalence-relation helpers for nested values. NaN counts as equal to NaN
    /// inside them, so a program always equals itself, which hashing-based collections rely on.
    /// </summary>
    public bool Equals(SilsProgram obj) {
      if (this != null) {
        if ((object)obj != null) {
          // String fields are checked first and ordinally, so differing identity or source text
          // ends the test before any collection is walked.
          if (string.Equals(schema, obj.schema)) {
            if (string.Equals(compilerVersion, obj.compilerVersion)) {
              if (string.Equals(source, obj.source)) {
                if (string.Equals(sourceHash, obj.sourceHash)) {
                  if (string.Equals(entryWorkId, obj.entryWorkId)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(activeScope, obj.activeScope)) {
                      // The IR's typed Equals is used here instead of the comparer overload. A
                      // null ir on this side throws.
                      if (ir.Equals(obj.ir)) {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, SilsWorkPlan>>(workPlans, obj.workPlans)) {
                          // Lists may be null here without throwing, because the generic helper
                          // handles null before calling into the list.
                          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SilsCallPlan>>(calls, obj.calls)) {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SilsObserve>>(observes, obj.observes)) {
                              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, ScalarExpression>>(guards, obj.guards)) {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, PlantPort>>(inputPorts, obj.inputPorts)) {
                                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, PlantPort>>(outputPorts, obj.outputPorts)) {
                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantProgram>>(plants, obj.plants)) {
                                      if (string.Equals(bindingPlanSha256, obj.bindingPlanSha256)) {
                                        if (string.Equals(controlIrSha256, obj.controlIrSha256)) {
                                          if (string.Equals(manifestCanonicalJson, obj.manifestCanonicalJson)) {
                                            if (string.Equals(manifestSha256, obj.manifestSha256)) {
                                              // executionOptions is reached through its own
                                              // Equals, so a null value on this side throws.
                                              if (executionOptions.Equals(obj.executionOptions)) {
                                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SilsSceneBinding>>(sceneBindings, obj.sceneBindings)) {
                                                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SilsProductBinding>>(productBindings, obj.productBindings)) {
                                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<SilsLifecyclePolicy>>(callLifecycle, obj.callLifecycle)) {
                                                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<SilsProductionPolicy>>(production, obj.production)) {
                                                        // When all earlier fields match, the result rests on
                                                        // the assembly-production option alone.
                                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<SilsAssemblyPolicy>>(assemblyProduction, obj.assemblyProduction);
                                                      }
                                                      else {
                                                        return false;
                                                      }
                                                    }
                                                    else {
                                                      return false;
                                                    }
                                                  }
                                                  else {
                                                    return false;
                                                  }
                                                }
                                                else {
                                                  return false;
                                                }
                                              }
                                              else {
                                                return false;
                                              }
                                            }
                                            else {
                                              return false;
                                            }
                                          }
                                          else {
                                            return false;
                                          }
                                        }
                                        else {
                                          return false;
                                        }
                                      }
                                      else {
                                        return false;
                                      }
                                    }
                                    else {
                                      return false;
                                    }
                                  }
                                  else {
                                    return false;
                                  }
                                }
                                else {
                                  return false;
                                }
                              }
                              else {
                                return false;
                              }
                            }
                            else {
                              return false;
                            }
                          }
                          else {
                            return false;
                          }
                        }
                        else {
                          return false;
                        }
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        // A null argument is never equal to an existing program.
        return (object)obj == null;
      }
    }

    /// <summary>
    /// Routes every object comparison through the typed Equals, so Dictionary and HashSet lookups
    /// follow the same equivalence-relation rules. A null or a different type gives false.
    /// </summary>
    public sealed override bool Equals(object obj) {
      SilsProgram program = obj as SilsProgram;
      if (program != null) {
        return this.Equals(program);
      }
      else {
        return false;
      }
    }
  }
}
#nullable disable
