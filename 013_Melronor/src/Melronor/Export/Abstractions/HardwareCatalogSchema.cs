/*
 * Models a hardware catalog and converts it to and from JSON: a closed set of module kinds, an
 * immutable module spec record, and a vendor catalog that holds an F# list of specs.
 * parseCatalogJson parses text with System.Text.Json, then parseVendor and parseModule walk each
 * vendor and module object. All of them share one error list, into which checkKeys, readString and
 * readInt append messages prefixed with the element's path. Because each step still returns a
 * default value after an error, one pass reports every problem in the document. validate then
 * checks the parsed values for blank names, duplicates and bad counts. toJson writes catalogs back
 * and leaves out a module's manufacturer when it equals its vendor's, which parseModule fills in
 * again on read. The small FSharpFunc subclasses at the end carry captured state into the F# list
 * and sequence functions used by these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class HardwareCatalogSchema
  {
    /// <summary>
    /// A union with nine cases and no case data: its only state is an integer tag from 0 to 8. Each
    /// case is a single shared instance held in the static fields below, so equality, hashing and
    /// ordering all reduce to comparing tags. Ordering follows declaration order: DI &lt; DO &lt;
    /// AI &lt; AO &lt; CPU &lt; PSU &lt; BASE &lt; NET &lt; SAFETY. kindText and kindOfText convert
    /// between cases and their upper-case names.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public sealed class HardwareModuleKind : global::System.IEquatable<HardwareCatalogSchema.HardwareModuleKind>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HardwareCatalogSchema.HardwareModuleKind>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Case number, fixed at construction. Tag, the Is* properties, kindText, isIoKind,
      /// CompareTo, Equals and GetHashCode all read this one value.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      /// <summary>
      /// One cached instance per case, built with its tag. The public case properties return these
      /// objects rather than new ones, so within normal use each case has exactly one instance.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_DI = new HardwareCatalogSchema.HardwareModuleKind(0);
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_DO = new HardwareCatalogSchema.HardwareModuleKind(1);
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_AI = new HardwareCatalogSchema.HardwareModuleKind(2);
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_AO = new HardwareCatalogSchema.HardwareModuleKind(3);
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_CPU = new HardwareCatalogSchema.HardwareModuleKind(4);
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_PSU = new HardwareCatalogSchema.HardwareModuleKind(5);
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_BASE = new HardwareCatalogSchema.HardwareModuleKind(6);
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_NET = new HardwareCatalogSchema.HardwareModuleKind(7);
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly HardwareCatalogSchema.HardwareModuleKind _unique_SAFETY = new HardwareCatalogSchema.HardwareModuleKind(8);

      /// <summary>
      /// Internal, so code outside the assembly can only obtain the nine shared instances. Any tag
      /// outside 0..8 would reach the default branches of kindText (which gives "DI") and isIoKind
      /// (which gives true).
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (HardwareCatalogSchema.HardwareModuleKind))]
      internal HardwareModuleKind(int _tag)
      {
        this._tag = _tag;
      }

      /// <summary>
      /// Each case property returns its cached instance. The number in its UnionCase mapping equals
      /// the tag that its Is* property tests and that kindText switches on.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind DI
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)] get => HardwareCatalogSchema.HardwareModuleKind._unique_DI;
      }

      /// <summary>
      /// Each Is* property compares Tag with that case's number, so exactly one of them is true for
      /// any instance made by the static fields.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsDI => this.Tag == 0;

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind DO
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)] get => HardwareCatalogSchema.HardwareModuleKind._unique_DO;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsDO => this.Tag == 1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind AI
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)] get => HardwareCatalogSchema.HardwareModuleKind._unique_AI;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsAI => this.Tag == 2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind AO
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)] get => HardwareCatalogSchema.HardwareModuleKind._unique_AO;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsAO => this.Tag == 3;

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind CPU
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)] get => HardwareCatalogSchema.HardwareModuleKind._unique_CPU;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsCPU => this.Tag == 4;

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind PSU
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)] get => HardwareCatalogSchema.HardwareModuleKind._unique_PSU;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsPSU => this.Tag == 5;

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind BASE
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)] get => HardwareCatalogSchema.HardwareModuleKind._unique_BASE;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsBASE => this.Tag == 6;

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind NET
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)] get => HardwareCatalogSchema.HardwareModuleKind._unique_NET;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsNET => this.Tag == 7;

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static HardwareCatalogSchema.HardwareModuleKind SAFETY
      {
        [global::System.Diagnostics.DebuggerNonUserCode] [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)] get => HardwareCatalogSchema.HardwareModuleKind._unique_SAFETY;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsSAFETY => this.Tag == 8;

      /// <summary>
      /// Public view of the tag. External code can switch on it the way kindText does, with values
      /// 0 to 8 in declaration order.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int Tag
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this._tag;
      }

      /// <summary>
      /// Text shown by the DebuggerDisplay attribute on the class, formatted through F# printf with
      /// "%+0.8A".
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Runtime.CompilerServices.SpecialName]
      internal object __DebugDisplay() => (object) global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, string>, Unit, string, string>) new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

      /// <summary>
      /// Formats through F# "%+A". For a union case without fields, this prints the bare case name,
      /// such as SAFETY.
      /// </summary>
      public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, string>, Unit, string, string>) new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, string>, Unit, string, string, HardwareCatalogSchema.HardwareModuleKind>("%+A")).Invoke(this);

      /// <summary>
      /// Returns the difference of the tags, so the result can be any signed value, not only -1, 0
      /// or 1. For example, BASE (6) compared with DI (0) gives 6, and DI compared with BASE gives
      /// -6. A null argument makes this instance compare greater and returns 1.
      /// </summary>
      public int CompareTo(HardwareCatalogSchema.HardwareModuleKind obj)
      {
        if (this == null) return obj != null ? -1 : 0;
        if (obj == null) return 1;
        int tag1 = this._tag;
        int tag2 = obj._tag;
        return tag1 == tag2 ? 0 : tag1 - tag2;
      }

      /// <summary>
      /// Casts before comparing. A non-HardwareModuleKind argument throws InvalidCastException,
      /// while null passes the cast and yields 1.
      /// </summary>
      public int CompareTo(object obj) => this.CompareTo((HardwareCatalogSchema.HardwareModuleKind) obj);

      /// <summary>
      /// The comparer is not used, because tags are plain ints. The result is the same tag
      /// difference as the typed overload, and the cast on the argument throws for any other type.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        HardwareCatalogSchema.HardwareModuleKind hardwareModuleKind = (HardwareCatalogSchema.HardwareModuleKind) obj;
        if (this == null) return (HardwareCatalogSchema.HardwareModuleKind) obj != null ? -1 : 0;
        if ((HardwareCatalogSchema.HardwareModuleKind) obj == null) return 1;
        int tag1 = this._tag;
        int tag2 = hardwareModuleKind._tag;
        return tag1 == tag2 ? 0 : tag1 - tag2;
      }

      /// <summary>
      /// The hash is the tag itself, so the nine cases hash to 0 through 8. Equal kinds always
      /// share a hash, because equality is also defined by the tag.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : this._tag;

      /// <summary>
      /// Delegates to the comparer overload, which ignores its comparer, so both hash overloads
      /// return the tag.
      /// </summary>
      public sealed override int GetHashCode() => this.GetHashCode((IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Two kinds are equal exactly when their tags match; the comparer is not used. Because each
      /// case is a shared instance, this agrees with reference equality for values taken from the
      /// public properties.
      /// </summary>
      public bool Equals(HardwareCatalogSchema.HardwareModuleKind obj, IEqualityComparer comp) => this != null ? obj != null && this._tag == obj._tag : obj == null;

      public bool Equals(object obj, IEqualityComparer comp) => obj is HardwareCatalogSchema.HardwareModuleKind hardwareModuleKind && this.Equals(hardwareModuleKind, comp);

      public bool Equals(HardwareCatalogSchema.HardwareModuleKind obj) => this != null ? obj != null && this._tag == obj._tag : obj == null;

      /// <summary>
      /// The as-cast turns an object of any other type into null, and null is unequal to a non-null
      /// receiver.
      /// </summary>
      public sealed override bool Equals(object obj) => this.Equals(obj as HardwareCatalogSchema.HardwareModuleKind);
    }

    /// <summary>
    /// Immutable record for one catalog module: part number, manufacturer, kind, channel count, two
    /// integer current fields, and description and order-number texts. Equality and hashing cover
    /// all eight fields. Ordering compares the fields in declaration order, comparing strings by
    /// ordinal.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class HardwareModuleSpec : global::System.IEquatable<HardwareCatalogSchema.HardwareModuleSpec>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HardwareCatalogSchema.HardwareModuleSpec>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Backing fields, set once by the constructor. Nothing in this file writes them afterwards,
      /// so a spec behaves as a value that the comparison, hashing and JSON code read directly.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string partNumber;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string manufacturer2;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal HardwareCatalogSchema.HardwareModuleKind kind2;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int channels;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int backplaneCurrentMa;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int external24vCurrentMa;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string description;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string orderNumber;

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string PartNumber
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.partNumber;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public string Manufacturer
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.manufacturer2;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public HardwareCatalogSchema.HardwareModuleKind Kind
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.kind2;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public int Channels
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.channels;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public int BackplaneCurrentMa
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.backplaneCurrentMa;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public int External24vCurrentMa
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.external24vCurrentMa;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      public string Description
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.description;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      public string OrderNumber
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.orderNumber;
      }

      /// <summary>
      /// Stores every argument as given, without checks. Blank strings, null strings and negative
      /// numbers are all accepted here; validate is where such values are reported for catalogs
      /// passed to it.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (HardwareCatalogSchema.HardwareModuleSpec))]
      public HardwareModuleSpec(string partNumber, string manufacturer, HardwareCatalogSchema.HardwareModuleKind kind, int channels, int backplaneCurrentMa, int external24vCurrentMa, string description, string orderNumber)
      {
        this.partNumber = partNumber;
        this.manufacturer2 = manufacturer;
        this.kind2 = kind;
        this.channels = channels;
        this.backplaneCurrentMa = backplaneCurrentMa;
        this.external24vCurrentMa = external24vCurrentMa;
        this.description = description;
        this.orderNumber = orderNumber;
      }

      /// <summary>
      /// Formats through F# "%+A", which prints the record with its field names; this is meant for
      /// logs and debugging, not for the catalog file format.
      /// </summary>
      public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleSpec, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleSpec, string>, Unit, string, string>) new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.HardwareModuleSpec, string>, Unit, string, string, HardwareCatalogSchema.HardwareModuleSpec>("%+A")).Invoke(this);

      /// <summary>
      /// Compares field by field and returns the first nonzero result: PartNumber, Manufacturer,
      /// Kind by tag, Channels, and then CompareModuleSpecsFrom for the current fields, Description
      /// and OrderNumber. For example, two specs that differ only in OrderNumber are ordered by an
      /// ordinal comparison of OrderNumber.
      /// </summary>
      public int CompareTo(HardwareCatalogSchema.HardwareModuleSpec obj)
      {
        if (this == null) return obj != null ? -1 : 0;
        if (obj == null) return 1;
        IComparer genericComparer1 = LanguagePrimitives.GenericComparer;
        // CompareOrdinal compares UTF-16 code units, so "a" sorts after "Z", and it can return any
        // magnitude, not only ±1. A null string sorts before any non-null string.
        int ordinal1 = string.CompareOrdinal(this.partNumber, obj.partNumber);
        if (ordinal1 < 0) return ordinal1;
        if (ordinal1 > 0) return ordinal1;
        IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
        int ordinal2 = string.CompareOrdinal(this.manufacturer2, obj.manufacturer2);
        if (ordinal2 < 0) return ordinal2;
        if (ordinal2 > 0) return ordinal2;
        IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
        int num1 = this.kind2.CompareTo((object) obj.kind2, genericComparer3);
        if (num1 < 0) return num1;
        if (num1 > 0) return num1;
        IComparer genericComparer4 = LanguagePrimitives.GenericComparer;
        // Gives -1, 0 or 1 for channels. A negative result is returned immediately. A 0 or 1 is
        // passed to CompareModuleSpecsFrom, which returns a positive value as it is and continues
        // to the later fields only on 0. For example, 16 channels against 8 gives 1, and 8 against
        // 16 gives -1.
        int num2 = this.channels > obj.channels ? 1 : (this.channels < obj.channels ? -1 : 0);
        return num2 < 0 ? num2 : HardwareCatalogSchema.CompareModuleSpecsFrom(this, obj, num2, (Unit) null);
      }

      /// <summary>
      /// Casts and then uses the typed comparison. An argument of another type throws
      /// InvalidCastException.
      /// </summary>
      public int CompareTo(object obj) => this.CompareTo((HardwareCatalogSchema.HardwareModuleSpec) obj);

      /// <summary>
      /// Uses the same field order as the typed overload, but finishes through CompareModuleSpecs,
      /// which compares Channels itself before the current fields. The comparer reaches only the
      /// Kind comparison, and that comparison ignores it.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        HardwareCatalogSchema.HardwareModuleSpec hardwareModuleSpec = (HardwareCatalogSchema.HardwareModuleSpec) obj;
        if (this == null) return (HardwareCatalogSchema.HardwareModuleSpec) obj != null ? -1 : 0;
        if ((HardwareCatalogSchema.HardwareModuleSpec) obj == null) return 1;
        int ordinal1 = string.CompareOrdinal(this.partNumber, hardwareModuleSpec.partNumber);
        if (ordinal1 < 0) return ordinal1;
        if (ordinal1 > 0) return ordinal1;
        int ordinal2 = string.CompareOrdinal(this.manufacturer2, hardwareModuleSpec.manufacturer2);
        if (ordinal2 < 0) return ordinal2;
        if (ordinal2 > 0) return ordinal2;
        int num1 = this.kind2.CompareTo((object) hardwareModuleSpec.kind2, comp);
        if (num1 < 0) return num1;
        return num1 > 0 ? num1 : HardwareCatalogSchema.CompareModuleSpecs(this, hardwareModuleSpec, (Unit) null);
      }

      /// <summary>
      /// Folds the fields from last (OrderNumber) to first (PartNumber). Each step adds the field's
      /// hash to the running value shifted left by 6 plus the running value shifted right by 2,
      /// then adds a fixed constant. Null strings contribute 0. String hashes come from
      /// string.GetHashCode rather than from comp, so they are case-sensitive and agree with the
      /// ordinal string.Equals used by Equals.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this == null) return 0;
        int num1 = 0;
        num1 = -1640531527 + ((this.orderNumber == null ? 0 : this.orderNumber.GetHashCode()) + ((num1 << 6) + (num1 >> 2)));
        num1 = -1640531527 + ((this.description == null ? 0 : this.description.GetHashCode()) + ((num1 << 6) + (num1 >> 2)));
        num1 = -1640531527 + (this.external24vCurrentMa + ((num1 << 6) + (num1 >> 2)));
        num1 = -1640531527 + (this.backplaneCurrentMa + ((num1 << 6) + (num1 >> 2)));
        num1 = -1640531527 + (this.channels + ((num1 << 6) + (num1 >> 2)));
        num1 = -1640531527 + (this.kind2.GetHashCode(comp) + ((num1 << 6) + (num1 >> 2)));
        num1 = -1640531527 + ((this.manufacturer2 == null ? 0 : this.manufacturer2.GetHashCode()) + ((num1 << 6) + (num1 >> 2)));
        return -1640531527 + ((this.partNumber == null ? 0 : this.partNumber.GetHashCode()) + ((num1 << 6) + (num1 >> 2)));
      }

      /// <summary>
      /// Hashes with F# generic equality. Only the Kind hash receives that comparer, and the Kind
      /// hash ignores it.
      /// </summary>
      public sealed override int GetHashCode() => this.GetHashCode((IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// All eight fields must match. Strings are compared with ordinal, case-sensitive
      /// string.Equals, so two nulls are equal. Kind is compared by tag and the integers must be
      /// exactly equal. Because GetHashCode hashes the same fields, equal specs always hash alike
      /// and can serve as dictionary keys.
      /// </summary>
      public bool Equals(HardwareCatalogSchema.HardwareModuleSpec obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj == null)
            return false;
          if (!string.Equals(this.partNumber, obj.partNumber) || !string.Equals(this.manufacturer2, obj.manufacturer2) || !this.kind2.Equals(obj.kind2, comp) || this.channels != obj.channels || this.backplaneCurrentMa != obj.backplaneCurrentMa || this.external24vCurrentMa != obj.external24vCurrentMa || !string.Equals(this.description, obj.description))
            return false;
          return string.Equals(this.orderNumber, obj.orderNumber);
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp) => obj is HardwareCatalogSchema.HardwareModuleSpec hardwareModuleSpec && this.Equals(hardwareModuleSpec, comp);

      /// <summary>
      /// Applies the same eight field checks without a comparer, stopping at the first field that
      /// differs.
      /// </summary>
      public bool Equals(HardwareCatalogSchema.HardwareModuleSpec obj)
      {
        if (this != null)
        {
          if (obj == null)
            return false;
          if (!string.Equals(this.partNumber, obj.partNumber) || !string.Equals(this.manufacturer2, obj.manufacturer2) || !this.kind2.Equals(obj.kind2) || this.channels != obj.channels || this.backplaneCurrentMa != obj.backplaneCurrentMa || this.external24vCurrentMa != obj.external24vCurrentMa || !string.Equals(this.description, obj.description))
            return false;
          return string.Equals(this.orderNumber, obj.orderNumber);
        }
        return obj == null;
      }

      /// <summary>
      /// An object of any other type becomes null through the as-cast and is reported unequal.
      /// </summary>
      public sealed override bool Equals(object obj) => this.Equals(obj as HardwareCatalogSchema.HardwareModuleSpec);
    }

    /// <summary>
    /// Immutable record of a vendor name, its default manufacturer, and the F# list of its module
    /// specs. It is structural: two catalogs are equal when both names match and the lists hold
    /// equal specs in the same order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class VendorCatalog : global::System.IEquatable<HardwareCatalogSchema.VendorCatalog>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HardwareCatalogSchema.VendorCatalog>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string vendor;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string manufacturer3;
      /// <summary>
      /// Keeps the order of the JSON array, minus any elements that did not parse as objects.
      /// tryFindModule returns the first match in this order, and toJson writes the specs back in
      /// the same order.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<HardwareCatalogSchema.HardwareModuleSpec> modules;

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string Vendor
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.vendor;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public string Manufacturer
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.manufacturer3;
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public FSharpList<HardwareCatalogSchema.HardwareModuleSpec> Modules
      {
        [global::System.Diagnostics.DebuggerNonUserCode] get => this.modules;
      }

      /// <summary>
      /// Performs no checks. CompareTo and GetHashCode call methods on modules, so modules must not
      /// be null; parseVendor always supplies a list, which is empty when the array is missing or
      /// of the wrong kind.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (HardwareCatalogSchema.VendorCatalog))]
      public VendorCatalog(string vendor, string manufacturer, FSharpList<HardwareCatalogSchema.HardwareModuleSpec> modules)
      {
        this.vendor = vendor;
        this.manufacturer3 = manufacturer;
        this.modules = modules;
      }

      /// <summary>
      /// Formats through F# "%+A", printing vendor, manufacturer and the module list with field
      /// names.
      /// </summary>
      public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.VendorCatalog, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.VendorCatalog, string>, Unit, string, string>) new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HardwareCatalogSchema.VendorCatalog, string>, Unit, string, string, HardwareCatalogSchema.VendorCatalog>("%+A")).Invoke(this);

      /// <summary>
      /// Orders by vendor, then manufacturer, both by ordinal, and then by FSharpList structural
      /// comparison. That comparison compares specs pair by pair using the HardwareModuleSpec
      /// ordering, and a list that is a prefix of the other sorts first.
      /// </summary>
      public int CompareTo(HardwareCatalogSchema.VendorCatalog obj)
      {
        if (this == null) return obj != null ? -1 : 0;
        if (obj == null) return 1;
        IComparer genericComparer1 = LanguagePrimitives.GenericComparer;
        int ordinal1 = string.CompareOrdinal(this.vendor, obj.vendor);
        if (ordinal1 < 0) return ordinal1;
        if (ordinal1 > 0) return ordinal1;
        IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
        int ordinal2 = string.CompareOrdinal(this.manufacturer3, obj.manufacturer3);
        if (ordinal2 < 0) return ordinal2;
        if (ordinal2 > 0) return ordinal2;
        IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
        return this.modules.CompareTo((object) obj.modules, genericComparer3);
      }

      public int CompareTo(object obj) => this.CompareTo((HardwareCatalogSchema.VendorCatalog) obj);

      /// <summary>
      /// Same order as the typed overload. The comparer is passed on to the list comparison and,
      /// through it, to each spec comparison.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        HardwareCatalogSchema.VendorCatalog vendorCatalog = (HardwareCatalogSchema.VendorCatalog) obj;
        if (this == null) return (HardwareCatalogSchema.VendorCatalog) obj != null ? -1 : 0;
        if ((HardwareCatalogSchema.VendorCatalog) obj == null) return 1;
        int ordinal1 = string.CompareOrdinal(this.vendor, vendorCatalog.vendor);
        if (ordinal1 < 0) return ordinal1;
        if (ordinal1 > 0) return ordinal1;
        int ordinal2 = string.CompareOrdinal(this.manufacturer3, vendorCatalog.manufacturer3);
        if (ordinal2 > 0) return ordinal2;
        return ordinal2 < 0 ? ordinal2 : this.modules.CompareTo((object) vendorCatalog.modules, comp);
      }

      /// <summary>
      /// Folds modules, then manufacturer, then vendor, using the same shift-and-add step as
      /// HardwareModuleSpec. The list hash comes from FSharpList's structural hash with comp, which
      /// hashes the specs, so equal catalogs hash alike.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this == null) return 0;
        int hashCode = 0;
        hashCode = -1640531527 + (this.modules.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
        hashCode = -1640531527 + ((this.manufacturer3 == null ? 0 : this.manufacturer3.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2)));
        return -1640531527 + ((this.vendor == null ? 0 : this.vendor.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2)));
      }

      public sealed override int GetHashCode() => this.GetHashCode((IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Requires both names to be equal under ordinal comparison and the lists to be equal through
      /// FSharpList structural equality with comp, which compares specs pair by pair in order.
      /// </summary>
      public bool Equals(HardwareCatalogSchema.VendorCatalog obj, IEqualityComparer comp) => this != null ? obj != null && string.Equals(this.vendor, obj.vendor) && string.Equals(this.manufacturer3, obj.manufacturer3) && this.modules.Equals((object) obj.modules, comp) : obj == null;

      public bool Equals(object obj, IEqualityComparer comp) => obj is HardwareCatalogSchema.VendorCatalog vendorCatalog && this.Equals(vendorCatalog, comp);

      /// <summary>
      /// GenericEqualityERIntrinsic compares the two lists element by element with F# generic
      /// equality, reaching HardwareModuleSpec equality for each pair. Lists of different lengths
      /// are unequal.
      /// </summary>
      public bool Equals(HardwareCatalogSchema.VendorCatalog obj) => this != null ? obj != null && string.Equals(this.vendor, obj.vendor) && string.Equals(this.manufacturer3, obj.manufacturer3) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HardwareCatalogSchema.HardwareModuleSpec>>(this.modules, obj.modules) : obj == null;

      public sealed override bool Equals(object obj) => this.Equals(obj as HardwareCatalogSchema.VendorCatalog);
    }

    /// <summary>
    /// Completes the typed HardwareModuleSpec.CompareTo. n is the Channels result the caller
    /// already computed, and a positive n is returned at once. On 0, it compares
    /// backplaneCurrentMa, then external24vCurrentMa, then description and orderNumber by ordinal,
    /// returning the first nonzero result. For example, with equal channels, backplaneCurrentMa 100
    /// against 50 gives 1.
    /// </summary>
    internal static int CompareModuleSpecsFrom(HardwareCatalogSchema.HardwareModuleSpec spec, HardwareCatalogSchema.HardwareModuleSpec other, int n, Unit unitVar)
    {
      if (n > 0) return n;
      int num1 = spec.backplaneCurrentMa > other.backplaneCurrentMa ? 1 : (spec.backplaneCurrentMa < other.backplaneCurrentMa ? -1 : 0);
      if (num1 < 0) return num1;
      if (num1 > 0) return num1;
      int num2 = spec.external24vCurrentMa > other.external24vCurrentMa ? 1 : (spec.external24vCurrentMa < other.external24vCurrentMa ? -1 : 0);
      if (num2 < 0) return num2;
      if (num2 > 0) return num2;
      int ordinal = string.CompareOrdinal(spec.description, other.description);
      if (ordinal < 0) return ordinal;
      if (ordinal > 0) return ordinal;
      return string.CompareOrdinal(spec.orderNumber, other.orderNumber);
    }

    /// <summary>
    /// Compares Channels, the two current fields, Description and OrderNumber in that order and
    /// returns the first nonzero result. The integer fields give -1, 0 or 1; the strings give
    /// CompareOrdinal's signed difference, and null sorts first.
    /// </summary>
    internal static int CompareModuleSpecs(HardwareCatalogSchema.HardwareModuleSpec spec, HardwareCatalogSchema.HardwareModuleSpec other, Unit unitVar)
    {
      int num1 = spec.channels > other.channels ? 1 : (spec.channels < other.channels ? -1 : 0);
      if (num1 < 0) return num1;
      if (num1 > 0) return num1;
      int num2 = spec.backplaneCurrentMa > other.backplaneCurrentMa ? 1 : (spec.backplaneCurrentMa < other.backplaneCurrentMa ? -1 : 0);
      if (num2 < 0) return num2;
      if (num2 > 0) return num2;
      int num3 = spec.external24vCurrentMa > other.external24vCurrentMa ? 1 : (spec.external24vCurrentMa < other.external24vCurrentMa ? -1 : 0);
      if (num3 < 0) return num3;
      if (num3 > 0) return num3;
      int ordinal = string.CompareOrdinal(spec.description, other.description);
      if (ordinal < 0) return ordinal;
      if (ordinal > 0) return ordinal;
      return string.CompareOrdinal(spec.orderNumber, other.orderNumber);
    }

    /// <summary>
    /// Comes from CatalogDefaults.ModuleKinds. kindOfText searches only this list, and parseModule
    /// lists its names in the unknown-kind message. A kind absent from it therefore cannot be
    /// parsed from text, and its order sets the order of the names in that message.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<HardwareCatalogSchema.HardwareModuleKind> allKinds
    {
      get => global::AddressParsing.CatalogDefaults.ModuleKinds;
    }

    /// <summary>
    /// Maps each tag to its upper-case name. toJson writes these names and kindOfText matches
    /// against them, so a kind written by toJson reads back as the same kind, provided that kind is
    /// in allKinds. A tag outside 0..8 gives "DI".
    /// </summary>
    public static string kindText(HardwareCatalogSchema.HardwareModuleKind kind)
    {
      switch (kind.Tag)
      {
        case 0:
          return "DI";
        case 1:
          return "DO";
        case 2:
          return "AI";
        case 3:
          return "AO";
        case 4:
          return "CPU";
        case 5:
          return "PSU";
        case 6:
          return "BASE";
        case 7:
          return "NET";
        case 8:
          return "SAFETY";
        default:
          return "DI";
      }
    }

    /// <summary>
    /// Null gives None, which is represented as a null FSharpOption. Otherwise the text is trimmed
    /// and upper-cased with the invariant culture, and the first kind in allKinds whose kindText
    /// equals it exactly is returned. For example, " ai " becomes "AI" and gives Some AI, while
    /// "analog" gives None.
    /// </summary>
    public static FSharpOption<HardwareCatalogSchema.HardwareModuleKind> kindOfText(string value)
    {
      if (value == null)
        return (FSharpOption<HardwareCatalogSchema.HardwareModuleKind>) null;
      string textual = value.Trim().ToUpperInvariant();
      return ListModule.TryFind<HardwareCatalogSchema.HardwareModuleKind>((FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, bool>) new HardwareCatalogSchema.KindTextMatcher(textual), HardwareCatalogSchema.allKinds);
    }

    /// <summary>
    /// True for DI, DO, AI and AO. validate requires these kinds to declare more than 0 channels,
    /// while the other kinds may have 0 channels but not a negative count.
    /// </summary>
    public static bool isIoKind(HardwareCatalogSchema.HardwareModuleKind kind)
    {
      switch (kind.Tag)
      {
        case 0:
        case 1:
        case 2:
        case 3:
          return true;
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
          return false;
        default:
          return true;
      }
    }

    /// <summary>
    /// Allowed property names for a vendor object, taken from CatalogDefaults.VendorKeys. checkKeys
    /// reports any other key. parseVendor reads vendor, manufacturer and modules, so these names
    /// must appear here, or a valid vendor object gets unknown-field errors.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpList<string> vendorKeys
    {
      get => global::AddressParsing.CatalogDefaults.VendorKeys;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpList<string> moduleKeys
    {
      get => global::AddressParsing.CatalogDefaults.ModuleFieldNames;
    }

    /// <summary>
    /// Names the JSON kind of a node, for use in error messages. A C# null, which is how JsonNode
    /// represents both a missing value and a JSON null literal, gives "null". Both true and false
    /// give "boolean", and any other kind also gives "null".
    /// </summary>
    internal static string describe(JsonNode? node)
    {
      if (node == null)
        return "null";
      switch (node.GetValueKind())
      {
        case JsonValueKind.Object:
          return "object";
        case JsonValueKind.Array:
          return "array";
        case JsonValueKind.String:
          return "string";
        case JsonValueKind.Number:
          return "number";
        case JsonValueKind.True:
        case JsonValueKind.False:
          return "boolean";
        default:
          return "null";
      }
    }

    /// <summary>
    /// Scans an F# list for a string equal to value under ordinal comparison and stops at the first
    /// match. The loop ends at the empty list, whose TailOrNull is null, so an empty list returns
    /// false.
    /// </summary>
    internal static bool ContainsValue<TEq>(string value, TEq _eq, FSharpList<string> xs1)
    {
      while (xs1.TailOrNull != null)
      {
        FSharpList<string> xs = xs1;
        FSharpList<string> tailOrNull = xs.TailOrNull;
        string headOrDefault = xs.HeadOrDefault;
        if (string.Equals(value, headOrDefault))
          return true;
        xs1 = tailOrNull;
      }
      return false;
    }

    /// <summary>
    /// A key that is absent or JSON null counts as missing: it adds an error only when required,
    /// and the fallback is returned either way. A present value of any other JSON kind is an error
    /// even for an optional key, and it also yields the fallback. The returned string is not
    /// trimmed.
    /// </summary>
    /// <summary>
    /// Adds one error for every property the schema does not know, in the object's own order, e.g.
    /// "[0].modules[1].colour is not a known field".
    /// </summary>
    internal static void checkKeys(List<string> errors, string path, JsonObject node, FSharpList<string> allowed)
    {
      // Iterates the properties in the object's own order, which for a parsed document is their
      // order in the JSON text, so unknown-field messages follow the document.
      foreach (KeyValuePair<string, JsonNode?> property in node)
      {
        // ListModule.Contains uses F# equality, which for strings is ordinal and case-sensitive. A
        // key such as "PartNumber" is therefore reported as unknown even though "partNumber" is
        // read.
        if (!ListModule.Contains<string>(property.Key, allowed))
          errors.Add($"{path}.{property.Key} is not a known field");
      }
    }

    internal static string readString(List<string> errors, string path, JsonObject node, string key, bool required, string fallback)
    {
      JsonNode? jsonNode;
      // TryGetPropertyValue succeeds with a null node for a JSON null literal. The extra null test
      // sends that case down the same path as a missing key.
      if (node.TryGetPropertyValue(key, out jsonNode) && jsonNode != null)
      {
        // GetValue<string> returns the decoded string content, with escapes resolved and no
        // surrounding quotes.
        if (jsonNode.GetValueKind() == JsonValueKind.String)
          return jsonNode.GetValue<string>();
        // A value of the wrong kind produces a message such as "[0].vendor must be a string;
        // received number". The fallback is returned, so the caller keeps reading the remaining
        // fields.
        errors.Add(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s must be a string; received %s")), path, key, HardwareCatalogSchema.describe(jsonNode)));
        return fallback;
      }
      // Only a required key reports its absence, as in "[0].modules[1].description is required".
      // An optional key such as orderNumber silently takes the fallback.
      if (required)
        errors.Add(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s is required")), path, key));
      return fallback;
    }

    /// <summary>
    /// Every integer field is required: an absent or null key adds "path.key is required" and
    /// returns 0. A returned 0 therefore does not show whether the value was valid; only the error
    /// list tells.
    /// </summary>
    internal static int readInt(List<string> errors, string path, JsonObject node, string key)
    {
      JsonNode? jsonNode;
      if (node.TryGetPropertyValue(key, out jsonNode) && jsonNode != null)
      {
        if (jsonNode.GetValueKind() == JsonValueKind.Number)
        {
          // Parses the number's JSON text again so that only plain integer literals within int
          // range are accepted. For example, 8 gives 8 and -5 gives -5, which validate rejects
          // later, while 8.5, 1e3 and 3000000000 fail TryParse under NumberStyles.Integer with the
          // invariant culture.
          string text = jsonNode.ToJsonString((JsonSerializerOptions) null);
          int result;
          if (int.TryParse(text, NumberStyles.Integer, (IFormatProvider) CultureInfo.InvariantCulture, out result))
            return result;
          // A number that is not a 32-bit integer gives a message quoting its raw text, for
          // example "[0].modules[2].channels must be a 32-bit integer; received 2.5", and the
          // result is 0.
          errors.Add(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s must be a 32-bit integer; received %s")), path, key, jsonNode.ToJsonString((JsonSerializerOptions) null)));
          return 0;
        }
        // A value that is not a number, such as the quoted "8", gives "must be an integer;
        // received string" through describe, and the result is 0.
        errors.Add(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s must be an integer; received %s")), path, key, HardwareCatalogSchema.describe(jsonNode)));
        return 0;
      }
      errors.Add(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s is required")), path, key));
      return 0;
    }

    /// <summary>
    /// Builds one spec from a module node. Whenever the node is an object, it returns Some even
    /// after adding errors, filling the failed fields with default values. Only a node that is not
    /// an object returns None.
    /// </summary>
    internal static FSharpOption<HardwareCatalogSchema.HardwareModuleSpec> parseModule(
      List<string> errors,
      string path,
      string vendorManufacturer,
      JsonNode? node)
    {
      if (node is JsonObject jsonObject)
      {
        // Unknown keys are reported before any field is read, so their messages come first for
        // this module.
        HardwareCatalogSchema.checkKeys(errors, path, jsonObject, HardwareCatalogSchema.moduleKeys);
        // The fields are read in a fixed order: partNumber, kind, and then, in argument order
        // inside the constructor call, manufacturer, channels, backplaneCurrentMa,
        // external24vCurrentMa, description and orderNumber. This sets the order of this module's
        // messages.
        string str1 = HardwareCatalogSchema.readString(errors, path, jsonObject, "partNumber", true, "");
        string str2 = HardwareCatalogSchema.readString(errors, path, jsonObject, "kind", true, "");
        // kindOfText trims and upper-cases, so " do " is accepted as DO. The empty default
        // returned for a missing or non-string kind matches no kind.
        FSharpOption<HardwareCatalogSchema.HardwareModuleKind> fsharpOption = HardwareCatalogSchema.kindOfText(str2);
        HardwareCatalogSchema.HardwareModuleKind hardwareModuleKind;
        if (fsharpOption != null)
        {
          hardwareModuleKind = fsharpOption.Value;
        }
        else
        {
          // Adds no message when the kind text is empty, so a missing kind that readString already
          // reported as required is not reported twice. Otherwise the message lists every name in
          // allKinds joined by ", ".
          if (!string.Equals(str2, ""))
            errors.Add(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.kind '%s' is not one of %s")), path, str2, StringModule.Concat(", ", (IEnumerable<string>) ListModule.Map<HardwareCatalogSchema.HardwareModuleKind, string>((FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, string>) HardwareCatalogSchema.KindTextFunction.Instance, HardwareCatalogSchema.allKinds))));
          hardwareModuleKind = HardwareCatalogSchema.HardwareModuleKind.DI;
        }
        // manufacturer is optional and defaults to the vendor's manufacturer: a module with no
        // manufacturer under a vendor whose manufacturer is "abc" gets "abc". toJson leaves the
        // property out again when the two are equal.
        return FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>.Some(new HardwareCatalogSchema.HardwareModuleSpec(str1, HardwareCatalogSchema.readString(errors, path, jsonObject, "manufacturer", false, vendorManufacturer), hardwareModuleKind, HardwareCatalogSchema.readInt(errors, path, jsonObject, "channels"), HardwareCatalogSchema.readInt(errors, path, jsonObject, "backplaneCurrentMa"), HardwareCatalogSchema.readInt(errors, path, jsonObject, "external24vCurrentMa"), HardwareCatalogSchema.readString(errors, path, jsonObject, "description", true, ""), HardwareCatalogSchema.readString(errors, path, jsonObject, "orderNumber", false, "")));
      }
      // A module that is not an object, such as a string, gives a message like "[1].modules[0]
      // must be an object; received string". It returns None, so the Choose step in parseVendor
      // drops it.
      errors.Add(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s must be an object; received %s")), path, HardwareCatalogSchema.describe(node)));
      return (FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>) null;
    }

    internal static FSharpOption<HardwareCatalogSchema.VendorCatalog> parseVendor(List<string> errors, int index, JsonNode? node)
    {
      // The path is the bare array index, for example "[2]". Every message for this vendor and its
      // modules begins with it.
      string path = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>((PrintfFormat<FSharpFunc<int, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("[%d]")).Invoke(index);
      if (node is JsonObject jsonObject)
      {
        // Unknown vendor keys are reported first, before the required fields are read.
        HardwareCatalogSchema.checkKeys(errors, path, jsonObject, HardwareCatalogSchema.vendorKeys);
        string str1 = HardwareCatalogSchema.readString(errors, path, jsonObject, "vendor", true, "");
        // The vendor's manufacturer is required, unlike a module's, and it is passed down as the
        // default manufacturer for every module of this vendor.
        string str2 = HardwareCatalogSchema.readString(errors, path, jsonObject, "manufacturer", true, "");
        FSharpList<HardwareCatalogSchema.HardwareModuleSpec> fsharpList;
        // The indexer returns null both for a missing key and for a JSON null literal, so both
        // take the "is required" branch below.
        JsonNode? local = ((JsonNode) jsonObject)["modules"];
        if (local is JsonArray jsonArray)
        {
          // Parses each element with its array index through ModuleParser. Choose with the
          // identity function keeps Some results and drops None, so objects that did not parse are
          // left out of the list while their errors stay in errors. ToList evaluates the whole
          // sequence right away.
          fsharpList = SeqModule.ToList<HardwareCatalogSchema.HardwareModuleSpec>((IEnumerable<HardwareCatalogSchema.HardwareModuleSpec>) SeqModule.Choose<FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>, HardwareCatalogSchema.HardwareModuleSpec>((FSharpFunc<FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>, FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>>) HardwareCatalogSchema.ModuleOptionIdentity.Instance, (IEnumerable<FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>>) SeqModule.MapIndexed<JsonNode, FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>>((FSharpFunc<int, FSharpFunc<JsonNode, FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>>>) new HardwareCatalogSchema.ModuleParser(errors, path, str2), (IEnumerable<JsonNode>) jsonArray)));
        }
        else if (local == null)
        {
          errors.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s.modules is required")).Invoke(path));
          // An empty list keeps the vendor record buildable. The recorded error still makes
          // parseCatalogJson return Error.
          fsharpList = FSharpList<HardwareCatalogSchema.HardwareModuleSpec>.Empty;
        }
        else
        {
          // Covers a modules value that is present but not an array, for example an object, which
          // gives "[0].modules must be an array; received object".
          errors.Add(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.modules must be an array; received %s")), path, HardwareCatalogSchema.describe(local)));
          fsharpList = FSharpList<HardwareCatalogSchema.HardwareModuleSpec>.Empty;
        }
        FSharpList<HardwareCatalogSchema.HardwareModuleSpec> modules = fsharpList;
        return FSharpOption<HardwareCatalogSchema.VendorCatalog>.Some(new HardwareCatalogSchema.VendorCatalog(str1, str2, modules));
      }
      // A vendor element that is not an object produces a message and None, so parseCatalogJson
      // leaves it out.
      errors.Add(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s must be an object; received %s")), path, HardwareCatalogSchema.describe(node)));
      return (FSharpOption<HardwareCatalogSchema.VendorCatalog>) null;
    }

    /// <summary>
    /// Reads the catalog text: a top-level array of vendor objects, each parsed by parseVendor at
    /// its array index. Text that is not JSON, a top level that is not an array, or any recorded
    /// error gives Error with every message in order; otherwise the vendors in array order.
    /// </summary>
    public static FSharpResult<FSharpList<HardwareCatalogSchema.VendorCatalog>, FSharpList<string>> parseCatalogJson(string json)
    {
      // One list collects the messages from every vendor and module in document order. Schema
      // problems are recorded here rather than thrown.
      List<string> errors = new List<string>();
      JsonNode? root;
      try
      {
        // Parses with default options, so comments and trailing commas are rejected as invalid
        // JSON. A null json argument throws ArgumentNullException, which is not caught here.
        root = JsonNode.Parse(json, (JsonNodeOptions?) null, default(JsonDocumentOptions));
      }
      catch (JsonException ex)
      {
        // Text that fails to parse gives a single message built from the exception text, and no
        // schema checks run.
        return FSharpResult<FSharpList<HardwareCatalogSchema.VendorCatalog>, FSharpList<string>>.NewError(FSharpList<string>.Cons("Catalog is not valid JSON: " + ex.Message, FSharpList<string>.Empty));
      }
      if (root is JsonArray jsonArray)
      {
        // ToList forces the lazy MapIndexed and Choose pipeline. Every VendorParser call, and so
        // every error, happens here, before errors.Count is read on the next line.
        FSharpList<HardwareCatalogSchema.VendorCatalog> catalogs = SeqModule.ToList<HardwareCatalogSchema.VendorCatalog>((IEnumerable<HardwareCatalogSchema.VendorCatalog>) SeqModule.Choose<FSharpOption<HardwareCatalogSchema.VendorCatalog>, HardwareCatalogSchema.VendorCatalog>((FSharpFunc<FSharpOption<HardwareCatalogSchema.VendorCatalog>, FSharpOption<HardwareCatalogSchema.VendorCatalog>>) HardwareCatalogSchema.VendorOptionIdentity.Instance, (IEnumerable<FSharpOption<HardwareCatalogSchema.VendorCatalog>>) SeqModule.MapIndexed<JsonNode, FSharpOption<HardwareCatalogSchema.VendorCatalog>>((FSharpFunc<int, FSharpFunc<JsonNode, FSharpOption<HardwareCatalogSchema.VendorCatalog>>>) new HardwareCatalogSchema.VendorParser(errors), (IEnumerable<JsonNode>) jsonArray)));
        // Any error at all discards the whole result, including vendors that parsed without
        // problems.
        return errors.Count != 0 ? FSharpResult<FSharpList<HardwareCatalogSchema.VendorCatalog>, FSharpList<string>>.NewError(SeqModule.ToList<string>((IEnumerable<string>) errors)) : FSharpResult<FSharpList<HardwareCatalogSchema.VendorCatalog>, FSharpList<string>>.NewOk(catalogs);
      }
      // For example, a top-level JSON null gives "received null", and an object gives "received
      // object".
      errors.Add("The catalog must be an array; received " + HardwareCatalogSchema.describe(root));
      return FSharpResult<FSharpList<HardwareCatalogSchema.VendorCatalog>, FSharpList<string>>.NewError(SeqModule.ToList<string>((IEnumerable<string>) errors));
    }

    /// <summary>
    /// Checks parsed catalogs for problems the JSON reader does not catch, and collects every
    /// message instead of stopping at the first. It reports blank or duplicate vendor names, blank
    /// manufacturers, blank or duplicate part numbers within a vendor, I/O kinds without channels,
    /// and negative channel or current values. It returns Ok () only when no message was added.
    /// </summary>
    public static FSharpResult<Unit, FSharpList<string>> validate(
      FSharpList<HardwareCatalogSchema.VendorCatalog> catalogs)
    {
      List<string> stringList = new List<string>();
      // Vendor names are compared after Trim and ignoring case, so "abc" and " ABC " are
      // duplicates. Blank names are never added to the set, so each blank vendor gives one "A
      // vendor name is empty" message and no duplicate message.
      HashSet<string> stringSet = new HashSet<string>((IEqualityComparer<string>) StringComparer.OrdinalIgnoreCase);
      FSharpList<HardwareCatalogSchema.VendorCatalog> source = catalogs;
      // Walks the F# list by hand. TailOrNull is null only on the empty list, and source moves to
      // the tail at the end of each pass.
      for (FSharpList<HardwareCatalogSchema.VendorCatalog> tailOrNull = source.TailOrNull; tailOrNull != null; tailOrNull = source.TailOrNull)
      {
        HardwareCatalogSchema.VendorCatalog headOrDefault = source.HeadOrDefault;
        // Label used in this vendor's messages; a blank vendor name is shown as "(unnamed
        // vendor)".
        string str1 = string.IsNullOrWhiteSpace(headOrDefault.vendor) ? "(unnamed vendor)" : headOrDefault.vendor;
        if (string.IsNullOrWhiteSpace(headOrDefault.vendor))
          stringList.Add("A vendor name is empty");
        else if (!stringSet.Add(headOrDefault.vendor.Trim()))
          stringList.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Duplicate vendor: %s")).Invoke(headOrDefault.vendor));
        if (string.IsNullOrWhiteSpace(headOrDefault.manufacturer3))
          stringList.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s: manufacturer is empty")).Invoke(str1));
        // The part-number set is created anew for each vendor, so the same part number under two
        // different vendors is allowed.
        HashSet<string> stringSet1 = new HashSet<string>((IEqualityComparer<string>) StringComparer.OrdinalIgnoreCase);
        FSharpList<HardwareCatalogSchema.HardwareModuleSpec> fsharpList = headOrDefault.modules;
        for (FSharpList<HardwareCatalogSchema.HardwareModuleSpec> tailOrNull1 = fsharpList.TailOrNull; tailOrNull1 != null; tailOrNull1 = fsharpList.TailOrNull)
        {
          HardwareCatalogSchema.HardwareModuleSpec headOrDefault1 = fsharpList.HeadOrDefault;
          // Builds the module label "vendor/part", for example "abc/DI-16", or "abc/(empty
          // partNumber)" when the part number is blank. The part-number messages use only the
          // vendor label.
          FSharpFunc<string, FSharpFunc<string, string>> opAdditionFunc = (FSharpFunc<string, FSharpFunc<string, string>>) PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s/%s"));
          string str2 = str1;
          string str3 = string.IsNullOrWhiteSpace(headOrDefault1.partNumber) ? "(empty partNumber)" : headOrDefault1.partNumber;
          string str4 = FSharpFunc<string, string>.InvokeFast<string>(opAdditionFunc, str2, str3);
          // A part number that is blank or only whitespace is reported and not added to the set.
          // Other part numbers are compared trimmed and ignoring case, so "p1" followed by " P1"
          // gives "abc: duplicate partNumber  P1", which quotes the untrimmed text.
          if (string.IsNullOrWhiteSpace(headOrDefault1.partNumber))
            stringList.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s: partNumber is empty")).Invoke(str1));
          else if (!stringSet1.Add(headOrDefault1.partNumber.Trim()))
            stringList.Add(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s: duplicate partNumber %s")), str1, headOrDefault1.partNumber));
          // parseModule fills a missing module manufacturer from the vendor, so this message comes
          // from a present but blank value, or from a blank vendor manufacturer that was
          // inherited.
          if (string.IsNullOrWhiteSpace(headOrDefault1.manufacturer2))
            stringList.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s: manufacturer is empty")).Invoke(str4));
          // The two channel checks exclude each other. For an I/O kind, a count of 0 or less gives
          // only the I/O message; for example, DI with -2 gives "abc/p: DI module must declare
          // more than 0 channels (received -2)". For any other kind, 0 passes and a negative count
          // such as CPU with -1 gives "channels must not be negative".
          if (HardwareCatalogSchema.isIoKind(headOrDefault1.kind2) && headOrDefault1.channels <= 0)
            stringList.Add(FSharpFunc<string, string>.InvokeFast<int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("%s: %s module must declare more than 0 channels (received %d)")), str4, HardwareCatalogSchema.kindText(headOrDefault1.kind2), headOrDefault1.channels));
          else if (headOrDefault1.channels < 0)
            stringList.Add(FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s: channels must not be negative (received %d)")), str4, headOrDefault1.channels));
          // Both current fields may be 0; only negative values are reported, each with its
          // received value.
          if (headOrDefault1.backplaneCurrentMa < 0)
            stringList.Add(FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s: backplaneCurrentMa must not be negative (received %d)")), str4, headOrDefault1.backplaneCurrentMa));
          if (headOrDefault1.external24vCurrentMa < 0)
            stringList.Add(FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s: external24vCurrentMa must not be negative (received %d)")), str4, headOrDefault1.external24vCurrentMa));
          // Moves to the next module; the outer loop advances to the next vendor in the same way.
          fsharpList = tailOrNull1;
        }
        source = tailOrNull;
      }
      // Messages come out in vendor order and, within each vendor, in module order, with each
      // module's checks in the fixed order above.
      return stringList.Count != 0 ? FSharpResult<Unit, FSharpList<string>>.NewError(SeqModule.ToList<string>((IEnumerable<string>) stringList)) : FSharpResult<Unit, FSharpList<string>>.NewOk((Unit) null);
    }

    /// <summary>
    /// Built-in catalog taken from CatalogDefaults.GenericVendorCatalog. Nothing in this file
    /// passes it through parseCatalogJson or validate.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static HardwareCatalogSchema.VendorCatalog builtInGeneric
    {
      get => global::AddressParsing.CatalogDefaults.GenericVendorCatalog;
    }

    /// <summary>
    /// Returns the first module in list order whose kind has the same tag, or None, represented as
    /// null. When several modules share a kind, the earliest one wins, so list order decides which
    /// spec is picked.
    /// </summary>
    public static FSharpOption<HardwareCatalogSchema.HardwareModuleSpec> tryFindModule(
      HardwareCatalogSchema.VendorCatalog catalog,
      HardwareCatalogSchema.HardwareModuleKind kind)
    {
      return ListModule.TryFind<HardwareCatalogSchema.HardwareModuleSpec>((FSharpFunc<HardwareCatalogSchema.HardwareModuleSpec, bool>) new HardwareCatalogSchema.ModuleKindMatcher(kind), catalog.modules);
    }

    /// <summary>
    /// Writes each vendor as an object built from the pairs vendor, manufacturer and modules, and
    /// each module through ModuleToJsonConverter. The property names match the ones parseVendor and
    /// parseModule read, and kinds are written as names that kindOfText accepts.
    /// </summary>
    public static JsonArray toJson(FSharpList<HardwareCatalogSchema.VendorCatalog> catalogs)
    {
      JsonArray jsonArray = new JsonArray((JsonNodeOptions?) new JsonNodeOptions?());
      FSharpList<HardwareCatalogSchema.VendorCatalog> source = catalogs;
      for (FSharpList<HardwareCatalogSchema.VendorCatalog> tailOrNull = source.TailOrNull; tailOrNull != null; tailOrNull = source.TailOrNull)
      {
        HardwareCatalogSchema.VendorCatalog headOrDefault = source.HeadOrDefault;
        // Captures the current vendor, so each module's manufacturer can be compared with the
        // vendor's manufacturer.
        FSharpFunc<HardwareCatalogSchema.HardwareModuleSpec, JsonNode> fsharpFunc = (FSharpFunc<HardwareCatalogSchema.HardwareModuleSpec, JsonNode>) new HardwareCatalogSchema.ModuleToJsonConverter(headOrDefault);
        JsonArray array = jsonArray;
        // The vendor's property pairs are vendor, manufacturer and modules, in that order; the
        // modules array is built by mapping the converter over the list in order.
        FSharpList<Tuple<string, JsonNode>> propertyValue = FSharpList<Tuple<string, JsonNode>>.Cons(
          new Tuple<string, JsonNode>("vendor", (JsonNode) JsonValue.Create(headOrDefault.vendor, (JsonNodeOptions?) new JsonNodeOptions?())),
          FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("manufacturer", (JsonNode) JsonValue.Create(headOrDefault.manufacturer3, (JsonNodeOptions?) new JsonNodeOptions?())),
            FSharpList<Tuple<string, JsonNode>>.Cons(
              new Tuple<string, JsonNode>("modules", (JsonNode) EngineeringCommon.array(ListModule.Map<HardwareCatalogSchema.HardwareModuleSpec, JsonNode>(fsharpFunc, headOrDefault.modules))),
              FSharpList<Tuple<string, JsonNode>>.Empty)));
        // One object per vendor, appended in list order, so the output array has the same order as
        // catalogs.
        array.Add((JsonNode) EngineeringCommon.CreateJsonObject(propertyValue));
        source = tailOrNull;
      }
      return jsonArray;
    }

    /// <summary>
    /// Predicate used by kindOfText. It is true when kindText of a kind equals the captured,
    /// already normalized text under ordinal comparison.
    /// </summary>
    [Serializable]
    internal sealed class KindTextMatcher : FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, bool>
    {
      public string normalized;

      internal KindTextMatcher(string normalized)
      {
        this.normalized = normalized;
      }

      public override bool Invoke(HardwareCatalogSchema.HardwareModuleKind kind) => string.Equals(HardwareCatalogSchema.kindText(kind), this.normalized);
    }

    [Serializable]
    internal sealed class KindTextFunction : FSharpFunc<HardwareCatalogSchema.HardwareModuleKind, string>
    {
      /// <summary>
      /// Shared stateless instance that maps allKinds to names for the unknown-kind message.
      /// </summary>
      internal static readonly HardwareCatalogSchema.KindTextFunction Instance = new HardwareCatalogSchema.KindTextFunction();

      internal KindTextFunction()
      {
      }

      public override string Invoke(HardwareCatalogSchema.HardwareModuleKind kind) => HardwareCatalogSchema.kindText(kind);
    }

    [Serializable]
    internal sealed class ModuleOptionIdentity : FSharpFunc<FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>, FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>>
    {
      /// <summary>
      /// Identity function for Choose: returning the option unchanged keeps Some values and drops
      /// None.
      /// </summary>
      internal static readonly HardwareCatalogSchema.ModuleOptionIdentity Instance = new HardwareCatalogSchema.ModuleOptionIdentity();

      internal ModuleOptionIdentity()
      {
      }

      public override FSharpOption<HardwareCatalogSchema.HardwareModuleSpec> Invoke(FSharpOption<HardwareCatalogSchema.HardwareModuleSpec> x) => x;
    }

    /// <summary>
    /// Carries the shared error list, the vendor path and the vendor manufacturer into MapIndexed.
    /// The index it receives is the element's position in the modules array, including elements
    /// that are later dropped.
    /// </summary>
    [Serializable]
    internal sealed class ModuleParser : OptimizedClosures.FSharpFunc<int, JsonNode, FSharpOption<HardwareCatalogSchema.HardwareModuleSpec>>
    {
      public List<string> errors;
      public string path;
      public string manufacturer;

      internal ModuleParser(List<string> errors, string path, string manufacturer)
      {
        this.errors = errors;
        this.path = path;
        this.manufacturer = manufacturer;
      }

      public override FSharpOption<HardwareCatalogSchema.HardwareModuleSpec> Invoke(int i, JsonNode item)
      {
        // For example, path "[0]" with i = 3 gives "[0].modules[3]", the prefix for all of that
        // module's messages.
        string modulePath = FSharpFunc<string, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s.modules[%d]")), this.path, i);
        return HardwareCatalogSchema.parseModule(this.errors, modulePath, this.manufacturer, item);
      }
    }

    /// <summary>
    /// Identity function for Choose over vendor options; it keeps Some values and drops None.
    /// </summary>
    [Serializable]
    internal sealed class VendorOptionIdentity : FSharpFunc<FSharpOption<HardwareCatalogSchema.VendorCatalog>, FSharpOption<HardwareCatalogSchema.VendorCatalog>>
    {
      internal static readonly HardwareCatalogSchema.VendorOptionIdentity Instance = new HardwareCatalogSchema.VendorOptionIdentity();

      internal VendorOptionIdentity()
      {
      }

      public override FSharpOption<HardwareCatalogSchema.VendorCatalog> Invoke(FSharpOption<HardwareCatalogSchema.VendorCatalog> x) => x;
    }

    /// <summary>
    /// Passes each element's position in the top-level array to parseVendor, so the "[n]" paths
    /// match the document.
    /// </summary>
    [Serializable]
    internal sealed class VendorParser : OptimizedClosures.FSharpFunc<int, JsonNode, FSharpOption<HardwareCatalogSchema.VendorCatalog>>
    {
      public List<string> errors;

      internal VendorParser(List<string> errors)
      {
        this.errors = errors;
      }

      public override FSharpOption<HardwareCatalogSchema.VendorCatalog> Invoke(int index, JsonNode node) => HardwareCatalogSchema.parseVendor(this.errors, index, node);
    }

    [Serializable]
    internal sealed class ModuleKindMatcher : FSharpFunc<HardwareCatalogSchema.HardwareModuleSpec, bool>
    {
      public HardwareCatalogSchema.HardwareModuleKind kind;

      internal ModuleKindMatcher(HardwareCatalogSchema.HardwareModuleKind kind)
      {
        this.kind = kind;
      }

      /// <summary>
      /// Matches by tag equality, since the comparer passed in is ignored by HardwareModuleKind
      /// equality.
      /// </summary>
      public override bool Invoke(HardwareCatalogSchema.HardwareModuleSpec item) => item.kind2.Equals(this.kind, (IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Maps one spec to a JSON object, using the captured vendor to decide whether the module's
    /// manufacturer must be written.
    /// </summary>
    [Serializable]
    internal sealed class ModuleToJsonConverter : FSharpFunc<HardwareCatalogSchema.HardwareModuleSpec, JsonNode>
    {
      public HardwareCatalogSchema.VendorCatalog catalog;

      internal ModuleToJsonConverter(HardwareCatalogSchema.VendorCatalog catalog)
      {
        this.catalog = catalog;
      }

      public override JsonNode Invoke(HardwareCatalogSchema.HardwareModuleSpec item)
      {
        FSharpList<Tuple<string, JsonNode>> head = FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("partNumber", (JsonNode) JsonValue.Create(item.partNumber, (JsonNodeOptions?) new JsonNodeOptions?())), FSharpList<Tuple<string, JsonNode>>.Empty);
        // Writes manufacturer only when it differs from the vendor's under ordinal, case-sensitive
        // comparison. For example, "abc" under a vendor manufacturer of "ABC" is still written.
        // When it is left out, parseModule restores it from the vendor on read.
        FSharpList<Tuple<string, JsonNode>> manufacturer = string.Equals(item.manufacturer2, this.catalog.manufacturer3)
          ? FSharpList<Tuple<string, JsonNode>>.Empty
          : FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("manufacturer", (JsonNode) JsonValue.Create(item.manufacturer2, (JsonNodeOptions?) new JsonNodeOptions?())), FSharpList<Tuple<string, JsonNode>>.Empty);
        // kind is written as its kindText name, the channel and current values as JSON integers,
        // and description and orderNumber as strings.
        FSharpList<Tuple<string, JsonNode>> rest = FSharpList<Tuple<string, JsonNode>>.Cons(
          new Tuple<string, JsonNode>("kind", (JsonNode) JsonValue.Create(HardwareCatalogSchema.kindText(item.kind2), (JsonNodeOptions?) new JsonNodeOptions?())),
          FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("channels", (JsonNode) JsonValue.Create(item.channels, (JsonNodeOptions?) new JsonNodeOptions?())),
            FSharpList<Tuple<string, JsonNode>>.Cons(
              new Tuple<string, JsonNode>("backplaneCurrentMa", (JsonNode) JsonValue.Create(item.backplaneCurrentMa, (JsonNodeOptions?) new JsonNodeOptions?())),
              FSharpList<Tuple<string, JsonNode>>.Cons(
                new Tuple<string, JsonNode>("external24vCurrentMa", (JsonNode) JsonValue.Create(item.external24vCurrentMa, (JsonNodeOptions?) new JsonNodeOptions?())),
                FSharpList<Tuple<string, JsonNode>>.Cons(
                  new Tuple<string, JsonNode>("description", (JsonNode) JsonValue.Create(item.description, (JsonNodeOptions?) new JsonNodeOptions?())),
                  FSharpList<Tuple<string, JsonNode>>.Cons(
                    new Tuple<string, JsonNode>("orderNumber", (JsonNode) JsonValue.Create(item.orderNumber, (JsonNodeOptions?) new JsonNodeOptions?())),
                    FSharpList<Tuple<string, JsonNode>>.Empty))))));
        // Joins the three parts, giving the property order partNumber, then manufacturer if
        // present, then kind, channels, backplaneCurrentMa, external24vCurrentMa, description and
        // orderNumber.
        return (JsonNode) EngineeringCommon.CreateJsonObject(ListModule.Append<Tuple<string, JsonNode>>(head, ListModule.Append<Tuple<string, JsonNode>>(manufacturer, rest)));
      }
    }
  }
}
