/*
 * Defines ToolSpec, an immutable F# record of tool metadata: a name, an effect kind, a
 * description, required argument names, allowed-argument string triples, an optional alias and
 * three boolean hints. ToolSpec gets structural equality, hashing and ordering by handing off to
 * HostMcpSpecs helpers. The rest of the file is small function objects that the HostMcpSpecs code
 * passes to list, map and set operations. They check that JSON property names are unique, build
 * ToolSpec values from tuples or a family name, filter or key specs by name, test export targets,
 * and forward curried calls.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostMcpSpecs
{
    /// <summary>Tool metadata.</summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [global::System.Serializable]
    public sealed class ToolSpec : global::System.IEquatable<global::Melronor.Host.HostMcpSpecs.ToolSpec>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Host.HostMcpSpecs.ToolSpec>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Backing store for Name. The name is the one field every equality, predicate and keying
      /// closure below reads directly.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string NameValue;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string EffectValue;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string DescriptionValue;

      /// <summary>
      /// Required argument names as an immutable F# list. Recovery tools built in this file put
      /// "operation" and "requestId" here.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<string> RequiredArgsValue;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>> AllowedArgsValue;

      /// <summary>
      /// FSharpOption holds the alias. A null reference is the option's None value, which is what
      /// the recovery factory passes.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> AliasOfValue;

      /// <summary>
      /// The three hint flags are stored exactly as the constructor receives them, and no rule here
      /// ties them to Effect.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool ReadOnlyHintValue;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool DestructiveHintValue;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IdempotentHintValue;

      /// <summary>
      /// Stores each argument as given, with no checks, so a null name or null lists reach the
      /// record unchanged. The DynamicDependency attribute keeps ToolSpec's fields and properties
      /// when the assembly is trimmed.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.ToolSpec))]
      public ToolSpec(string name, string effect, string description, global::Microsoft.FSharp.Collections.FSharpList<string> requiredArgs, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>> allowedArgs, global::Microsoft.FSharp.Core.FSharpOption<string> aliasOf, bool readOnlyHint, bool destructiveHint, bool idempotentHint)
      {
        this.NameValue = name;
        this.EffectValue = effect;
        this.DescriptionValue = description;
        this.RequiredArgsValue = requiredArgs;
        this.AllowedArgsValue = allowedArgs;
        this.AliasOfValue = aliasOf;
        this.ReadOnlyHintValue = readOnlyHint;
        this.DestructiveHintValue = destructiveHint;
        this.IdempotentHintValue = idempotentHint;
      }

      /// <summary>
      /// The number in each CompilationMapping Field attribute records the record's field order,
      /// from 0 for Name to 8 for IdempotentHint. It matches the constructor's parameter order, and
      /// F# reflection and %A printing read fields in that order.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string Name
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.NameValue; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public string Effect
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.EffectValue; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public string Description
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.DescriptionValue; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public global::Microsoft.FSharp.Collections.FSharpList<string> RequiredArgs
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.RequiredArgsValue; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>> AllowedArgs
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.AllowedArgsValue; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> AliasOf
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.AliasOfValue; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      public bool ReadOnlyHint
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.ReadOnlyHintValue; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      public bool DestructiveHint
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.DestructiveHintValue; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      public bool IdempotentHint
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get{ return this.IdempotentHintValue; }
      }

      /// <summary>
      /// The "%+A" format prints the whole record with F# structured formatting, listing each field
      /// by name.
      /// </summary>
      public override string ToString()
      {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Host.HostMcpSpecs.ToolSpec>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Null sorts before any ToolSpec, and two nulls compare as 0. When both values are present,
      /// HostMcpSpecs.CompareToolSpec decides the order, with null as its last argument.
      /// </summary>
      public int CompareTo(global::Melronor.Host.HostMcpSpecs.ToolSpec obj)
      {
        if(this == null)
          {
            return obj == null ? 0 : -1;
          }
        else
          {
            if(obj == null)
              {
                return 1;
              }
            else
              {
                return global::Melronor.Host.HostMcpSpecs.CompareToolSpec(this, obj, null);
              }
          }
      }

      /// <summary>
      /// This is a hard cast, so an argument of any other type throws InvalidCastException. A null
      /// argument casts to null and, for a non-null receiver, compares as greater (1).
      /// </summary>
      public int CompareTo(object obj)
      {
        var obj2 = (global::Melronor.Host.HostMcpSpecs.ToolSpec)obj;
        return this.CompareTo(obj2);
      }

      /// <summary>
      /// The comparer is passed on so that nested values compare under the caller's rules. The
      /// helper gets both the raw object and its cast form. As in the overload above, a
      /// non-ToolSpec argument fails at the cast.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        var that = (global::Melronor.Host.HostMcpSpecs.ToolSpec)obj;
        if(this == null)
          {
            var obj2 = (global::Melronor.Host.HostMcpSpecs.ToolSpec)obj;
            return obj2 == null ? 0 : -1;
          }
        else
          {
            return global::Melronor.Host.HostMcpSpecs.CompareToolSpecWith(comp, this, obj, that, null);
          }
      }

      /// <summary>
      /// The supplied comparer is handed to HashToolSpecWith, so the hash follows whatever equality
      /// that comparer uses.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        return this == null ? 0 : global::Melronor.Host.HostMcpSpecs.HashToolSpecWith(comp, this, null);
      }

      /// <summary>
      /// Hashes with F#'s generic equality comparer, the same one used for structural equality on
      /// F# records.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Names are compared first with String.Equals, which is ordinal and case-sensitive.
      /// "melronor.start" and "Melronor.Start" therefore return false at once, and the remaining
      /// fields are never examined. Only when names match does EqualsToolSpecWith decide equality
      /// using comp.
      /// </summary>
      public bool Equals(global::Melronor.Host.HostMcpSpecs.ToolSpec obj, global::System.Collections.IEqualityComparer comp)
      {
        if(this == null)
          {
            return obj == null;
          }
        else
          {
            if(obj == null)
              {
                return false;
              }
            else
              {
                if(System.String.Equals(this.NameValue, obj.NameValue))
                  {
                    return global::Melronor.Host.HostMcpSpecs.EqualsToolSpecWith(this, obj, comp, null);
                  }
                else
                  {
                    return false;
                  }
              }
          }
      }

      /// <summary>
      /// The "as" cast turns null or any other type into null, so this returns false instead of
      /// throwing. The CompareTo overloads throw in the same case.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        var a = (obj as global::Melronor.Host.HostMcpSpecs.ToolSpec);
        return a != null && this.Equals(a, comp);
      }

      /// <summary>
      /// Unlike the comparer overload, this one has no name check of its own and leaves everything
      /// to EqualsToolSpec.
      /// </summary>
      public bool Equals(global::Melronor.Host.HostMcpSpecs.ToolSpec obj)
      {
        return this == null ? obj == null : global::Melronor.Host.HostMcpSpecs.EqualsToolSpec(this, obj, null);
      }

      /// <summary>
      /// Same null and wrong-type behaviour as the comparer overload: both give false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        var a = (obj as global::Melronor.Host.HostMcpSpecs.ToolSpec);
        return a != null && this.Equals(a);
      }
    }

    public abstract partial class McpBatchParseResult : global::System.IEquatable<global::Melronor.Host.HostMcpSpecs.McpBatchParseResult>, global::System.Collections.IStructuralEquatable
    {
      /// <summary>
      /// Exposes the JsonObject carried by a TopLevelProtocolError value through one Item property.
      /// Its mapping attribute points at field 0 of union case 3.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class ProtocolErrorView
      {
        /// <summary>
        /// The wrapped case value. Item reads its item field on every access and keeps no copy.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Melronor.Host.HostMcpSpecs.McpBatchParseResult.TopLevelProtocolError _obj;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public ProtocolErrorView(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult.TopLevelProtocolError obj)
        {
          this._obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::System.Text.Json.Nodes.JsonObject Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get{ return this._obj.item; }
        }
      }
    }

/// <summary>
/// Checks a JSON object's properties one at a time against a shared set of names already seen. The
/// set keeps growing across calls, so one instance must cover exactly one object. A set reused
/// across objects would report names from an earlier object as duplicates.
/// </summary>
[global::System.Serializable]
      internal sealed class UniquePropertyCheck : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.JsonProperty, bool>
      {
        public global::System.Collections.Generic.HashSet<string> names;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal UniquePropertyCheck(global::System.Collections.Generic.HashSet<string> names)
        {
          this.names = names;
        }

        public override bool Invoke(global::System.Text.Json.JsonProperty property)
        {
          // HashSet.Add returns false when the name is already present under the set's comparer.
          // For an object {"a":1,"a":2}, the first "a" is added and its value 1 is checked, and
          // the second "a" fails Add and the result is false. Only first occurrences are checked
          // recursively.
          if(this.names.Add(property.Name))
            {
              return global::Melronor.Host.HostMcpSpecs.uniqueJsonProperties(property.Value);
            }
          else
            {
              return false;
            }
        }
      }

    /// <summary>
    /// A stateless singleton that hands each JSON element it is given to uniqueJsonProperties, so
    /// every element gets the same recursive uniqueness check.
    /// </summary>
    [global::System.Serializable]
      internal sealed class UniqueElementCheck : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.JsonElement, bool>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.UniqueElementCheck Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal UniqueElementCheck()
          {
          }

        static UniqueElementCheck ()
          {
            global::Melronor.Host.HostMcpSpecs.UniqueElementCheck.Instance = new global::Melronor.Host.HostMcpSpecs.UniqueElementCheck();
          }

        public override bool Invoke(global::System.Text.Json.JsonElement element)
        {
          return global::Melronor.Host.HostMcpSpecs.uniqueJsonProperties(element);
        }
      }

    /// <summary>
    /// Builds a ToolSpec from a triple whose alias is derived rather than supplied. The first item
    /// is used twice: once as getToolSpec's first argument, and once as the input to
    /// canonicalAliasOf for the fourth argument.
    /// </summary>
    [global::System.Serializable]
      internal sealed class ToolSpecFromTuple : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, string>, global::Melronor.Host.HostMcpSpecs.ToolSpec>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.ToolSpecFromTuple Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ToolSpecFromTuple()
          {
          }

        static ToolSpecFromTuple ()
          {
            global::Melronor.Host.HostMcpSpecs.ToolSpecFromTuple.Instance = new global::Melronor.Host.HostMcpSpecs.ToolSpecFromTuple();
          }

        public override global::Melronor.Host.HostMcpSpecs.ToolSpec Invoke(global::System.Tuple<string, string, string> tupledArg)
        {
          string item = tupledArg.Item1;
          string item2 = tupledArg.Item2;
          string item3 = tupledArg.Item3;
          return global::Melronor.Host.HostMcpSpecs.getToolSpec(item, item2, item3, global::Melronor.Host.HostMcpSpecs.canonicalAliasOf(item));
        }
      }

    /// <summary>
    /// The variant that takes the alias as a fourth tuple item and passes it on unchanged, with no
    /// canonicalAliasOf lookup.
    /// </summary>
    [global::System.Serializable]
      internal sealed class ToolSpecFromOptionTuple : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, string, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::Melronor.Host.HostMcpSpecs.ToolSpec>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.ToolSpecFromOptionTuple Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ToolSpecFromOptionTuple()
          {
          }

        static ToolSpecFromOptionTuple ()
          {
            global::Melronor.Host.HostMcpSpecs.ToolSpecFromOptionTuple.Instance = new global::Melronor.Host.HostMcpSpecs.ToolSpecFromOptionTuple();
          }

        public override global::Melronor.Host.HostMcpSpecs.ToolSpec Invoke(global::System.Tuple<string, string, string, global::Microsoft.FSharp.Core.FSharpOption<string>> tupledArg)
        {
          string item = tupledArg.Item1;
          string item2 = tupledArg.Item2;
          string item3 = tupledArg.Item3;
          global::Microsoft.FSharp.Core.FSharpOption<string> item4 = tupledArg.Item4;
          return global::Melronor.Host.HostMcpSpecs.getToolSpec(item, item2, item3, item4);
        }
      }

    /// <summary>
    /// A stateless predicate on a spec's name, kept as a singleton so the same instance is reused
    /// for every call.
    /// </summary>
    [global::System.Serializable]
      internal sealed class IsStartTool : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, bool>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.IsStartTool Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IsStartTool()
          {
          }

        static IsStartTool ()
          {
            global::Melronor.Host.HostMcpSpecs.IsStartTool.Instance = new global::Melronor.Host.HostMcpSpecs.IsStartTool();
          }

        public override bool Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec spec)
        {
          // An exact, case-sensitive match on the full name. "Melronor.Start" would not match.
          return string.Equals(spec.NameValue, "melronor.start");
        }
      }

    /// <summary>
    /// Turns a family name into a full recovery ToolSpec. Name, effect, description and flags all
    /// come from that one string.
    /// </summary>
    [global::System.Serializable]
      internal sealed class EvdazaRecoveryToolFactory : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.EvdazaRecoveryToolFactory Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EvdazaRecoveryToolFactory()
          {
          }

        static EvdazaRecoveryToolFactory ()
          {
            global::Melronor.Host.HostMcpSpecs.EvdazaRecoveryToolFactory.Instance = new global::Melronor.Host.HostMcpSpecs.EvdazaRecoveryToolFactory();
          }

        public override global::Melronor.Host.HostMcpSpecs.ToolSpec Invoke(string family)
        {
          // One flag sets both the effect string and readOnlyHint, so the two always agree. The
          // literal list holds just "capabilities" and "source". The other settings this factory
          // applies are spelled out in the comment below.
          bool isQuery = global::Melronor.Host.HostMcpSpecs.ListContainsFamily<string>(family, family, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("capabilities", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("source", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
          // For example, family "source" yields "melronor.evdaza.source": a query that is read-only.
          // Family "edit" yields a mutation with readOnly false. Every recovery tool is marked
          // non-destructive and idempotent, requires "operation" and "requestId", declares no
          // allowed-argument triples, and has no alias.
          return new global::Melronor.Host.HostMcpSpecs.ToolSpec("melronor.evdaza." + family, (!isQuery) ? "mutation" : "query", "Local EVDAZA recovery authoring (preview): " + family + ". Call melronor.evdaza.capabilities inspect for supported operations and limits. HTTP data access requires verified owner credentials. Does not activate a model or control physical equipment.", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("operation", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("requestId", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>>.Empty, null, isQuery, false, true);
        }
      }

    /// <summary>
    /// Pairs a spec with its own name as the key, the shape a name-keyed map or lookup is built
    /// from.
    /// </summary>
    [global::System.Serializable]
      internal sealed class SpecByNamePair : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.SpecByNamePair Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SpecByNamePair()
          {
          }

        static SpecByNamePair ()
          {
            global::Melronor.Host.HostMcpSpecs.SpecByNamePair.Instance = new global::Melronor.Host.HostMcpSpecs.SpecByNamePair();
          }

        public override global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec> Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec s)
        {
          return new global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>(s.NameValue, s);
        }
      }

    [global::System.Serializable]
      internal sealed class PublicToolPicker : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostMcpSpecs.ToolSpec>>
      {
        /// <summary>
        /// The name-to-spec map this picker closes over. It is fixed when the closure is built, so
        /// later maps are not seen.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Host.HostMcpSpecs.ToolSpec> specByName;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PublicToolPicker(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Host.HostMcpSpecs.ToolSpec> specByName)
        {
          this.specByName = specByName;
        }

        /// <summary>
        /// Map.TryFind returns None for a missing name instead of throwing. F# maps compare string
        /// keys ordinally, so the lookup is case-sensitive.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostMcpSpecs.ToolSpec> Invoke(string toolName)
        {
          return global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>(toolName, this.specByName);
        }
      }

    /// <summary>
    /// Keeps a spec unless it is a recovery tool (by HostEvdazaContracts.isRecoveryTool) or is
    /// named exactly "melronor.project.reset". For example, "melronor.evdaza.edit" is dropped if
    /// isRecoveryTool accepts it, and "melronor.project.reset" is always dropped.
    /// </summary>
    [global::System.Serializable]
      internal sealed class IsNotRecoveryOrReset : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, bool>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.IsNotRecoveryOrReset Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IsNotRecoveryOrReset()
          {
          }

        static IsNotRecoveryOrReset ()
          {
            global::Melronor.Host.HostMcpSpecs.IsNotRecoveryOrReset.Instance = new global::Melronor.Host.HostMcpSpecs.IsNotRecoveryOrReset();
          }

        public override bool Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec s)
        {
          if(!global::Melronor.Host.HostEvdazaContracts.isRecoveryTool(s.NameValue))
            {
              // The reset name is checked only after the recovery check has let the spec through.
              // Either match is enough to return false.
              return !string.Equals(s.NameValue, "melronor.project.reset");
            }
          else
            {
              return false;
            }
        }
      }

    /// <summary>
    /// Same name-keyed pairing as SpecByNamePair, kept as its own singleton.
    /// </summary>
    [global::System.Serializable]
      internal sealed class NamedSpecPair : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.NamedSpecPair Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NamedSpecPair()
          {
          }

        static NamedSpecPair ()
          {
            global::Melronor.Host.HostMcpSpecs.NamedSpecPair.Instance = new global::Melronor.Host.HostMcpSpecs.NamedSpecPair();
          }

        public override global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec> Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec s)
        {
          return new global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>(s.NameValue, s);
        }
      }

    [global::System.Serializable]
      internal sealed partial class SpecLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostMcpSpecs.ToolSpec>>
      {
        /// <summary>
        /// Map captured for lookups. It behaves like PublicToolPicker's: None for an unknown name,
        /// and exact-case matching.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Host.HostMcpSpecs.ToolSpec> specByName;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SpecLookup(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Host.HostMcpSpecs.ToolSpec> specByName)
          {
            this.specByName = specByName;
          }

        public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostMcpSpecs.ToolSpec> Invoke(string toolName)
        {
          return global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>(toolName, this.specByName);
        }
      }

    /// <summary>
    /// A third name-keyed pairing, identical in result to the two above.
    /// </summary>
    [global::System.Serializable]
      internal sealed class NamedSpecTuple : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.NamedSpecTuple Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NamedSpecTuple()
          {
          }

        static NamedSpecTuple ()
          {
            global::Melronor.Host.HostMcpSpecs.NamedSpecTuple.Instance = new global::Melronor.Host.HostMcpSpecs.NamedSpecTuple();
          }

        public override global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec> Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec s)
        {
          return new global::System.Tuple<string, global::Melronor.Host.HostMcpSpecs.ToolSpec>(s.NameValue, s);
        }
      }

    /// <summary>
    /// Projects a spec to its name, for callers that need names only, such as set building or
    /// listing.
    /// </summary>
    [global::System.Serializable]
      internal sealed class ToolSpecName : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, string>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.ToolSpecName Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ToolSpecName()
          {
          }

        static ToolSpecName ()
          {
            global::Melronor.Host.HostMcpSpecs.ToolSpecName.Instance = new global::Melronor.Host.HostMcpSpecs.ToolSpecName();
          }

        public override string Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec s)
        {
          return s.NameValue;
        }
      }

    /// <summary>
    /// Accepts a JSON node only if its normalized text is a known export target. Null nodes are
    /// rejected.
    /// </summary>
    [global::System.Serializable]
      internal sealed class IsPublicExportTarget : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, bool>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.IsPublicExportTarget Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IsPublicExportTarget()
          {
          }

        static IsPublicExportTarget ()
          {
            global::Melronor.Host.HostMcpSpecs.IsPublicExportTarget.Instance = new global::Melronor.Host.HostMcpSpecs.IsPublicExportTarget();
          }

        public override bool Invoke(global::System.Text.Json.Nodes.JsonNode node)
        {
          // A missing node counts as "not a target" rather than raising an error.
          if(node == null)
            {
              return false;
            }
          else
            {
              // Trim and invariant lowercasing make matching ignore surrounding spaces and case: "
              // Foo " becomes "foo" before both lookups. GetValue<string> throws when the node
              // does not hold a JSON string, so only string nodes reach the lookups.
              string text = node.GetValue<string>().Trim().ToLowerInvariant();
              // The local public-source set is checked first, and the engineering export registry
              // is asked only when that set has no match.
              if(global::Melronor.Host.HostMcpSpecs.publicSourceExportTargets.Contains(text))
                {
                  return true;
                }
              else
                {
                  return global::Melronor.Export.Registry.EngineeringExports.isTarget(text);
                }
            }
        }
      }

    /// <summary>
    /// A two-argument closure that takes the seen-name set first and then the name, and passes both
    /// straight to IsOwnerGatedTool in that order.
    /// </summary>
    [global::System.Serializable]
      internal sealed class SeenNameCheck : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpSet<string>, string, bool>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.SeenNameCheck Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SeenNameCheck()
          {
          }

        static SeenNameCheck ()
          {
            global::Melronor.Host.HostMcpSpecs.SeenNameCheck.Instance = new global::Melronor.Host.HostMcpSpecs.SeenNameCheck();
          }

        public override bool Invoke(global::Microsoft.FSharp.Collections.FSharpSet<string> seen, string name)
        {
          return global::Melronor.Host.HostMcpSpecs.IsOwnerGatedTool(seen, name);
        }
      }

    /// <summary>
    /// Keeps the first string of a triple and drops the other two, for example to read the first
    /// position of each AllowedArgs entry.
    /// </summary>
    [global::System.Serializable]
      internal sealed class FirstItemSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, string>, string>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.FirstItemSelector Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal FirstItemSelector()
          {
          }

        static FirstItemSelector ()
          {
            global::Melronor.Host.HostMcpSpecs.FirstItemSelector.Instance = new global::Melronor.Host.HostMcpSpecs.FirstItemSelector();
          }

        public override string Invoke(global::System.Tuple<string, string, string> tupledArg)
        {
          string item = tupledArg.Item1;
          return item;
        }
      }

    /// <summary>
    /// Membership test against a captured set of canonical names, using ordinal, case-sensitive set
    /// comparison.
    /// </summary>
    [global::System.Serializable]
      internal sealed class IsCanonicalTool : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, bool>
      {
        public global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalNames;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IsCanonicalTool(global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalNames)
        {
          this.canonicalNames = canonicalNames;
        }

        public override bool Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec spec)
        {
          return this.canonicalNames.Contains(spec.NameValue);
        }
      }

    /// <summary>
    /// The exact negation of IsCanonicalTool. Given the same set, each spec satisfies exactly one
    /// of the two, so together they split a list into two disjoint parts.
    /// </summary>
    [global::System.Serializable]
      internal sealed class IsNonCanonicalTool : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, bool>
      {
        public global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalNames;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IsNonCanonicalTool(global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalNames)
        {
          this.canonicalNames = canonicalNames;
        }

        public override bool Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec spec)
        {
          return !this.canonicalNames.Contains(spec.NameValue);
        }
      }

    /// <summary>
    /// A stateless formatter singleton that turns a spec into display text. The name is inserted
    /// verbatim, with no escaping.
    /// </summary>
    [global::System.Serializable]
      internal sealed class BacktickedToolName : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostMcpSpecs.ToolSpec, string>
      {
        internal static readonly global::Melronor.Host.HostMcpSpecs.BacktickedToolName Instance;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BacktickedToolName()
          {
          }

        static BacktickedToolName ()
          {
            global::Melronor.Host.HostMcpSpecs.BacktickedToolName.Instance = new global::Melronor.Host.HostMcpSpecs.BacktickedToolName();
          }

        public override string Invoke(global::Melronor.Host.HostMcpSpecs.ToolSpec spec)
        {
          // Wraps the name for Markdown code spans, for example "`melronor.start`". A name that
          // contains a backtick would break the span.
          return "`" + spec.NameValue + "`";
        }
      }

/// <summary>
/// Last stage of the curried chain below. It forwards the string to the wrapped function and
/// returns that result unchanged.
/// </summary>
[global::System.Serializable]
      internal sealed class ComposedStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerStringFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ComposedStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4)
        {
          this.InnerStringFunc = clo4;
        }

        /// <summary>
        /// For any input, the result is exactly InnerStringFunc's result, since nothing is added
        /// before or after the call.
        /// </summary>
        public override string Invoke(string arg40)
        {
          return this.InnerStringFunc.Invoke(arg40);
        }
      }

    /// <summary>
    /// Applies one int to the wrapped function and wraps the resulting string function in
    /// ComposedStringFunc.
    /// </summary>
    [global::System.Serializable]
      internal sealed class CurriedIntStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerIntStringFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedIntStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3)
        {
          this.InnerIntStringFunc = clo3;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg30)
        {
          global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.InnerIntStringFunc.Invoke(arg30);
          return new global::Melronor.Host.HostMcpSpecs.ComposedStringFunc(tupledArg);
        }
      }

    /// <summary>
    /// Applies the middle int and wraps what is left in CurriedIntStringFunc, so the remaining
    /// arguments can still be given one at a time.
    /// </summary>
    [global::System.Serializable]
      internal sealed class CurriedIntIntStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerIntIntStringFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedIntIntStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2)
        {
          this.InnerIntIntStringFunc = clo2;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(int arg20)
        {
          global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> tupledArg = this.InnerIntIntStringFunc.Invoke(arg20);
          return new global::Melronor.Host.HostMcpSpecs.CurriedIntStringFunc(tupledArg);
        }
      }

    /// <summary>
    /// Outermost wrapper of a function taking three ints and then a string. Each Invoke supplies
    /// one argument and returns the next wrapper. So f.Invoke(1).Invoke(2).Invoke(3).Invoke("x")
    /// gives the same string as the wrapped function applied to 1, 2, 3 and "x".
    /// </summary>
    [global::System.Serializable]
      internal sealed class CurriedIntIntIntStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> InnerCurriedFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedIntIntIntStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1)
        {
          this.InnerCurriedFunc = clo1;
        }

        /// <summary>
        /// The first int goes to the wrapped function at once. Because the partial result is kept
        /// inside the next wrapper, one partly applied value can be reused with different later
        /// arguments.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(int arg10)
        {
          global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> tupledArg = this.InnerCurriedFunc.Invoke(arg10);
          return new global::Melronor.Host.HostMcpSpecs.CurriedIntIntStringFunc(tupledArg);
        }
      }
    }
}
