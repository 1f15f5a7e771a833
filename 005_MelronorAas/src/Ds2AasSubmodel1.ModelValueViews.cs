/*
 * Declares three more cases of the ModelValue union (MNode, MNodeList and MRefList, tagged 7, 8
 * and 9) and a debugger proxy class for each case tagged 0 through 9. Each proxy has one Item
 * property that reads the case's internal field, so the debugger shows a single clean value. Next
 * come small FSharpFunc subclasses that match a (path, value) pair against a stored key, returning
 * an option or a bool. Also here are one-argument wrappers and curried adapters: an adapter
 * applies its Outer function to the first string, then wraps the function that comes back.
 * FieldReplacer contributes only its key and value fields in this part of its partial declaration.
 */
#pragma warning disable 0064
#pragma warning disable 162
#pragma warning disable 164
#pragma warning disable 219
#pragma warning disable 3370
#pragma warning disable 3390
namespace Melronor.Aas {
  using System;
  using System.Collections;
  using System.Collections.Concurrent;
  using System.Numerics;
  using System.Runtime.CompilerServices;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  public static partial class Ds2AasSubmodel1 {

    public abstract partial class ModelValue : IEquatable<ModelValue>, IComparable<ModelValue>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, IComparable {
      /// <summary>
      /// The debugger shows an MNode through NodeView and renders its summary from
      /// __DebugDisplay(); the nq specifier drops the surrounding quotes from that string.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(ModelValue.NodeView))]
      [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
      public class MNode : ModelValue {
        /// <summary>
        /// Hidden from the debugger so the field does not show up twice next to the proxy's Item
        /// property; NodeView and this case's Item getter both read it directly.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelNode item;
        /// <summary>
        /// DynamicDependency keeps ModelValue's public and non-public fields and properties from
        /// being trimmed, since the debugger proxy and __DebugDisplay reach them without a static
        /// reference. The constructor is internal, so outside code cannot build this case directly,
        /// and it stores the node without any null check.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        internal MNode(ModelNode item) : base(7) {
          this.item = item;
        }
        /// <summary>
        /// CompilationMapping (Field, 7, 0) marks Item as field 0 of union case 7, which is how F#
        /// tooling and reflection map this property back to the case's only field.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 0)]
        public ModelNode Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this.item;
          }
        }
      }

      /// <summary>
      /// Union case 8 holds an FSharpList&lt;ModelNode&gt; shown in the debugger through
      /// NodeListView. An empty list is stored as the FSharpList empty value; the constructor
      /// stores whatever it is given without checks.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(ModelValue.NodeListView))]
      [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
      public class MNodeList : ModelValue {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<ModelNode> item;
        /// <summary>
        /// Tag 8 is passed to the base and repeated in the CompilationMapping attribute of Item and
        /// NodeListView; all three must agree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        internal MNodeList(FSharpList<ModelNode> item) : base(8) {
          this.item = item;
        }
        /// <summary>
        /// Item returns the stored list itself; F# lists are immutable, so callers cannot change
        /// the case's contents through it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 0)]
        public FSharpList<ModelNode> Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this.item;
          }
        }
      }

      /// <summary>
      /// Union case 9 holds a list of strings shown in the debugger through RefListView, tagged
      /// consistently as 9 in the constructor, the Item mapping and the proxy.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(ModelValue.RefListView))]
      [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
      public class MRefList : ModelValue {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> item;
        /// <summary>
        /// Like the other cases, construction is internal and stores the list as given; nothing
        /// here removes duplicate or empty strings from it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        internal MRefList(FSharpList<string> item) : base(9) {
          this.item = item;
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 0)]
        public FSharpList<string> Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this.item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for the MString case; the debugger constructs it with the case instance and
      /// shows its Item property in place of the raw fields.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class StringView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MString _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public StringView(ModelValue.MString obj) : base() {
          this._obj = obj;
        }
        /// <summary>
        /// Mapping (Field, 0, 0) says this mirrors field 0 of union case 0, matching the MString
        /// case it wraps.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        public string Item {
          // Reads the case's internal item field rather than a property, so this proxy depends on
          // MString keeping a field of that name and type.
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for the MBool case (tag 1); Item exposes the wrapped bool.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class BoolView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MBool _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public BoolView(ModelValue.MBool obj) : base() {
          this._obj = obj;
        }
        /// <summary>
        /// Reads MBool's internal item field directly; a null _obj would throw here, but the
        /// debugger always constructs the proxy with the instance it displays.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        public bool Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for the IntValue case (tag 1 in the mapping sequence is followed here by
      /// tag 2); Item returns the wrapped int.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class IntView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.IntValue _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public IntView(ModelValue.IntValue obj) : base() {
          this._obj = obj;
        }
        /// <summary>
        /// Mapping (Field, 2, 0) ties this property to field 0 of case 2.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
        public int Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for the MRef case (tag 3); Item exposes the single string that case stores.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class RefView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MRef _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public RefView(ModelValue.MRef obj) : base() {
          this._obj = obj;
        }
        /// <summary>
        /// Reads MRef's internal string field; the value is returned as is, including null or
        /// empty.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
        public string Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for the MTypedProp case (tag 4); Item hands back the TypedPropVal so the
      /// debugger can expand it further.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class TypedPropView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MTypedProp _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public TypedPropView(ModelValue.MTypedProp obj) : base() {
          this._obj = obj;
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
        public TypedPropVal Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for the MRange case (tag 5); Item returns the stored RangeVal.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class RangeView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MRange _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public RangeView(ModelValue.MRange obj) : base() {
          this._obj = obj;
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
        public RangeVal Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for the MPropList case (tag 6); Item returns the stored PropListVal.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class PropListView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MPropList _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public PropListView(ModelValue.MPropList obj) : base() {
          this._obj = obj;
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
        public PropListVal Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Proxy named in MNode's DebuggerTypeProxy attribute; Item shows the wrapped ModelNode so
      /// the debugger can expand into the node.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class NodeView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MNode _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public NodeView(ModelValue.MNode obj) : base() {
          this._obj = obj;
        }
        /// <summary>
        /// Mapping (Field, 7, 0) must match the tag passed in MNode's constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 0)]
        public ModelNode Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Proxy named in MNodeList's DebuggerTypeProxy attribute; Item returns the node list so the
      /// debugger lists its elements.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class NodeListView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MNodeList _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public NodeListView(ModelValue.MNodeList obj) : base() {
          this._obj = obj;
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 0)]
        public FSharpList<ModelNode> Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// Proxy named in MRefList's DebuggerTypeProxy attribute; Item returns the string list held
      /// by case 9.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class RefListView {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly ModelValue.MRefList _obj;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
        public RefListView(ModelValue.MRefList obj) : base() {
          this._obj = obj;
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 0)]
        public FSharpList<string> Item {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          get {
            return this._obj.item;
          }
        }
      }

    }

    /// <summary>
    /// A function value that turns a (path, value) pair into an option: Some(value) when the path
    /// equals the stored key, otherwise None. It is suited to picking a field's value out of a
    /// sequence of pairs.
    /// </summary>
    [Serializable]
    internal sealed class FieldKeyMatcher : FSharpFunc<Tuple<string, ModelValue>, FSharpOption<ModelValue>> {
      /// <summary>
      /// The path to match; it is compared on each call, so a change to this public field alters
      /// the result of later calls.
      /// </summary>
      public string key;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FieldKeyMatcher(string key) : base() {
        this.key = key;
      }
      /// <summary>
      /// Unpacks the tuple into path and value before comparing; only the path takes part in the
      /// match, and the value is passed through unchanged.
      /// </summary>
      public override FSharpOption<ModelValue> Invoke(Tuple<string, ModelValue> tupledArg) {
        string path = tupledArg.Item1;
        ModelValue x = tupledArg.Item2;
        // The static string.Equals compares ordinally and case-sensitively, and treats two nulls
        // as equal. So "Name" matches only "Name", not "name", and a null key matches a null path.
        // The null returned on a mismatch is how FSharp.Core represents None for FSharpOption.
        if (string.Equals(path, this.key)) {
          return FSharpOption<ModelValue>.Some(x);
        }
        else 
          return null;
      }
    }

    /// <summary>
    /// Wraps an FSharpFunc&lt;string, string&gt; and forwards each call to it unchanged;
    /// MissingStringFieldThrower returns one of these after applying its first argument.
    /// </summary>
    [Serializable]
    internal sealed class StringPartial : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPartial(FSharpFunc<string, string> inner) : base() {
        this.Inner = inner;
      }
      /// <summary>
      /// Returns whatever Inner returns, and any exception Inner throws reaches the caller
      /// unchanged.
      /// </summary>
      public override string Invoke(string input) {
        return this.Inner.Invoke(input);
      }
    }

    /// <summary>
    /// Adapter for a curried two-string function: Invoke applies Outer to the first string and
    /// wraps the resulting function in a StringPartial, which later receives the second string.
    /// </summary>
    [Serializable]
    internal sealed class MissingStringFieldThrower : FSharpFunc<string, FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MissingStringFieldThrower(FSharpFunc<string, FSharpFunc<string, string>> outer) : base() {
        this.Outer = outer;
      }
      /// <summary>
      /// Outer runs as soon as the first argument arrives, so any work or exception in that step
      /// happens here, before the second string is supplied. For example, Invoke("a") calls
      /// Outer("a") once, and the returned wrapper then computes the final string for Invoke("b").
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string first) {
        FSharpFunc<string, string> r2 = this.Outer.Invoke(first);
        return new Ds2AasSubmodel1.StringPartial(r2);
      }
    }

    /// <summary>
    /// One-argument wrapper that forwards a string to Inner and returns its bool;
    /// BoolPartialCurried produces it.
    /// </summary>
    [Serializable]
    internal sealed class BoolPartial : FSharpFunc<string, bool> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, bool> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolPartial(FSharpFunc<string, bool> inner) : base() {
        this.Inner = inner;
      }
      /// <summary>
      /// Passes the input straight through, so null input reaches Inner as null.
      /// </summary>
      public override bool Invoke(string input) {
        return this.Inner.Invoke(input);
      }
    }

    /// <summary>
    /// Curried adapter for bool results: Invoke applies Outer to the first string and wraps the
    /// returned function in a BoolPartial.
    /// </summary>
    [Serializable]
    internal sealed class BoolPartialCurried : FSharpFunc<string, FSharpFunc<string, bool>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, bool>> Outer;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolPartialCurried(FSharpFunc<string, FSharpFunc<string, bool>> outer) : base() {
        this.Outer = outer;
      }
      /// <summary>
      /// Outer is evaluated once per first argument; calling the returned BoolPartial several times
      /// reuses that same inner function.
      /// </summary>
      public override FSharpFunc<string, bool> Invoke(string first) {
        FSharpFunc<string, bool> r2 = this.Outer.Invoke(first);
        return new Ds2AasSubmodel1.BoolPartial(r2);
      }
    }

    /// <summary>
    /// One-argument wrapper that forwards a string to Inner and returns its int; IntPartialCurried
    /// produces it.
    /// </summary>
    [Serializable]
    internal sealed class IntPartial : FSharpFunc<string, int> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, int> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntPartial(FSharpFunc<string, int> inner) : base() {
        this.Inner = inner;
      }
      /// <summary>
      /// The int comes straight from Inner; no range check or conversion happens here.
      /// </summary>
      public override int Invoke(string input) {
        return this.Inner.Invoke(input);
      }
    }

    /// <summary>
    /// Curried adapter for int results: Invoke applies Outer to the first string and wraps the
    /// returned function in an IntPartial.
    /// </summary>
    [Serializable]
    internal sealed class IntPartialCurried : FSharpFunc<string, FSharpFunc<string, int>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, int>> Outer;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntPartialCurried(FSharpFunc<string, FSharpFunc<string, int>> outer) : base() {
        this.Outer = outer;
      }
      /// <summary>
      /// Same two-step order as the other curried adapters: Outer runs with the first string now,
      /// and the second string is applied only when the wrapper is invoked.
      /// </summary>
      public override FSharpFunc<string, int> Invoke(string first) {
        FSharpFunc<string, int> r2 = this.Outer.Invoke(first);
        return new Ds2AasSubmodel1.IntPartial(r2);
      }
    }

    /// <summary>
    /// One-argument string-to-string wrapper produced by MissingRefFieldThrower; it behaves like
    /// StringPartial and forwards each call to Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringWrapper : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringWrapper(FSharpFunc<string, string> inner) : base() {
        this.Inner = inner;
      }
      public override string Invoke(string input) {
        return this.Inner.Invoke(input);
      }
    }

    /// <summary>
    /// Curried adapter for string results: Invoke applies Outer to the first string and wraps the
    /// resulting function in a StringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class MissingRefFieldThrower : FSharpFunc<string, FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MissingRefFieldThrower(FSharpFunc<string, FSharpFunc<string, string>> outer) : base() {
        this.Outer = outer;
      }
      /// <summary>
      /// Any exception raised by Outer for the first string surfaces from this call, not from the
      /// later call with the second string.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string first) {
        FSharpFunc<string, string> r2 = this.Outer.Invoke(first);
        return new Ds2AasSubmodel1.StringWrapper(r2);
      }
    }

    /// <summary>
    /// One-argument wrapper that forwards a string to Inner and returns the ModelNode it produces;
    /// MissingNodeFieldThrower produces it.
    /// </summary>
    [Serializable]
    internal sealed class NodeLookup : FSharpFunc<string, ModelNode> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, ModelNode> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NodeLookup(FSharpFunc<string, ModelNode> inner) : base() {
        this.Inner = inner;
      }
      /// <summary>
      /// The node comes straight from Inner, so a null result is returned as null.
      /// </summary>
      public override ModelNode Invoke(string input) {
        return this.Inner.Invoke(input);
      }
    }

    /// <summary>
    /// Curried adapter for ModelNode results: Invoke applies Outer to the first string and wraps
    /// the returned function in a NodeLookup.
    /// </summary>
    [Serializable]
    internal sealed class MissingNodeFieldThrower : FSharpFunc<string, FSharpFunc<string, ModelNode>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, ModelNode>> Outer;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MissingNodeFieldThrower(FSharpFunc<string, FSharpFunc<string, ModelNode>> outer) : base() {
        this.Outer = outer;
      }
      /// <summary>
      /// As with the other adapters, one Invoke call yields a fresh wrapper object around whatever
      /// function Outer returned for that first string.
      /// </summary>
      public override FSharpFunc<string, ModelNode> Invoke(string first) {
        FSharpFunc<string, ModelNode> r2 = this.Outer.Invoke(first);
        return new Ds2AasSubmodel1.NodeLookup(r2);
      }
    }

    /// <summary>
    /// Predicate over (path, value) pairs that returns true when the path equals the stored key,
    /// using the same ordinal, null-tolerant comparison as FieldKeyMatcher; it suits existence
    /// checks over a field list.
    /// </summary>
    [Serializable]
    internal sealed class FieldExistsPredicate : FSharpFunc<Tuple<string, ModelValue>, bool> {
      public string key;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FieldExistsPredicate(string key) : base() {
        this.key = key;
      }
      /// <summary>
      /// The value half of the pair is read but never used; only the path decides the result, so
      /// pairs with equal paths and different values all give true.
      /// </summary>
      public override bool Invoke(Tuple<string, ModelValue> tupledArg) {
        string path = tupledArg.Item1;
        ModelValue value = tupledArg.Item2;
        return string.Equals(path, this.key);
      }
    }

    [Serializable]
    internal sealed partial class FieldReplacer : FSharpFunc<Tuple<string, ModelValue>, Tuple<string, ModelValue>> {
      /// <summary>
      /// FieldReplacer's key selects the path to act on and value holds the ModelValue that goes
      /// with it; both are public, mutable fields set before the function is invoked.
      /// </summary>
      public string key;
      public ModelValue value;
    }
  }
}
#pragma warning restore 1591
