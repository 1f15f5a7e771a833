/*
 * Holds the span record and the vendor-specific half of address validation for user FB programs.
 * validateForVendor first runs the convention-level validateProgram. It then adds vendor findings:
 * melsecZoneFindings for the exact key "gxw3", projected collision findings for five recognised
 * keys, identifier findings and duplicate-name findings. All of these are sorted into one report
 * whose status is recomputed. Each small function class exposes one shared Instance: one projects
 * explicitly bound hardware globals into (name, address, isOutput, dataType) tuples, and others
 * filter address groups or turn a group into a direction-conflict, output-duplicate or
 * shared-input finding. The curry wrappers re-wrap printf functions so a message is filled one
 * argument at a time.
 */
namespace Melronor.Export.Abstractions {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using Melronor.Codegen;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;
  
  public static partial class VendorAddressValidation
  {
    /// <summary>
    /// Immutable record of a bit range: area, symbol and address text, start bit, length in bits
    /// and an optional alignment note. Equality checks all six fields in declaration order and
    /// stops at the first mismatch. Ordering compares area ordinally and then symbol, and passes
    /// ties on to the CompareSpansOrdered or CompareSpansWithComparer helpers.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class Span : IEquatable<Span>, IStructuralEquatable, IComparable<Span>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string area;
  
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string symbol;
  
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string address;
  
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal long startBit;
  
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal long lengthBits;
  
      /// <summary>
      /// None when there is no note; it is compared through F# generic equality, so two None values
      /// count as equal.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> alignmentNote;
      /// <summary>
      /// The Field index in each mapping attribute gives the record field's position, 0 for Area
      /// through 5 for AlignmentNote, matching the constructor's argument order.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal string Area
      {
        [DebuggerNonUserCode]
        get
        {
          return area;
        }
      }
  
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal string Symbol
      {
        [DebuggerNonUserCode]
        get
        {
          return symbol;
        }
      }
  
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal string Address
      {
        [DebuggerNonUserCode]
        get
        {
          return address;
        }
      }
  
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      internal long StartBit
      {
        [DebuggerNonUserCode]
        get
        {
          return startBit;
        }
      }
  
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      internal long LengthBits
      {
        [DebuggerNonUserCode]
        get
        {
          return lengthBits;
        }
      }
  
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      internal FSharpOption<string> AlignmentNote
      {
        [DebuggerNonUserCode]
        get
        {
          return alignmentNote;
        }
      }
  
      /// <summary>
      /// Stores the arguments without checks, so null strings and zero or negative bit values are
      /// kept as given. The DynamicDependency attribute keeps every field and property of Span
      /// reachable by reflection, which the %A printing in ToString uses.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Span))]
      internal Span(string area, string symbol, string address, long startBit, long lengthBits, FSharpOption<string> alignmentNote)
      {
        this.area = area;
        this.symbol = symbol;
        this.address = address;
        this.startBit = startBit;
        this.lengthBits = lengthBits;
        this.alignmentNote = alignmentNote;
      }
  
      public override string ToString()
      {
        // %+A prints the record with F# structured formatting, including field names and the
        // option value.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Span, string>>(new PrintfFormat<FSharpFunc<Span, string>, Unit, string, string, Span>("%+A")).Invoke(this);
      }
  
      /// <summary>
      /// Area decides first by ordinal comparison: area "I" against "Q" returns a negative value at
      /// once. Equal areas fall through to symbol. A negative symbol result is returned directly,
      /// while zero or positive goes with num to CompareSpansOrdered.
      /// </summary>
      public int CompareTo(Span obj)
      {
        if (this == null)
        {
          if ((object)obj == null)
          {
            return 0;
          }
          return -1;
        }
        // A null argument orders before any span, so a non-null span compares as greater and
        // returns 1.
        if ((object)obj == null)
        {
          return 1;
        }
        int num = string.CompareOrdinal(area, obj.area);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        num = string.CompareOrdinal(symbol, obj.symbol);
        if (num < 0)
        {
          return num;
        }
        return CompareSpansOrdered(this, obj, num, null);
      }
  
      /// <summary>
      /// Casts without a type test, so a non-Span argument throws InvalidCastException instead of
      /// returning a value.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((Span)obj);
      }
  
      /// <summary>
      /// Same area-first ordering as the typed overload. However, any tie on area goes to
      /// CompareSpansWithComparer together with comp, without the separate symbol step done there.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        Span span = (Span)obj;
        if (this == null)
        {
          if ((object)(Span)obj == null)
          {
            return 0;
          }
          return -1;
        }
        if ((object)(Span)obj == null)
        {
          return 1;
        }
        int num = string.CompareOrdinal(area, span.area);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        return CompareSpansWithComparer(comp, this, span, null);
      }
  
      /// <summary>
      /// A null instance hashes to 0; otherwise HashSpan computes the hash using the supplied
      /// comparer.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this == null)
        {
          return 0;
        }
        else
        {
          return HashSpan(comp, this, null);
        }
      }
  
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
  
      /// <summary>
      /// Checks area, symbol, address, start bit and length in that order, using ordinal string
      /// equality and ==, and returns false at the first mismatch. Only the alignment note goes
      /// through comp. Two nulls are equal; null against a span is not.
      /// </summary>
      internal bool Equals(Span obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(area, obj.area))
            {
              if (string.Equals(symbol, obj.symbol))
              {
                if (string.Equals(address, obj.address))
                {
                  if (startBit == obj.startBit)
                  {
                    if (lengthBits == obj.lengthBits)
                    {
                      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, alignmentNote, obj.alignmentNote);
                    }
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }
  
      /// <summary>
      /// Any non-Span object, null included, gives false before the typed overload is reached.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (!(obj is Span other))
        {
          return false;
        }
        return Equals(other, comp);
      }
  
      /// <summary>
      /// Same field order as the comparer overload, but the note is compared with F#
      /// equivalence-relation equality instead of a supplied comparer.
      /// </summary>
      public bool Equals(Span obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(area, obj.area))
            {
              if (string.Equals(symbol, obj.symbol))
              {
                if (string.Equals(address, obj.address))
                {
                  if (startBit == obj.startBit)
                  {
                    if (lengthBits == obj.lengthBits)
                    {
                      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(alignmentNote, obj.alignmentNote);
                    }
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }
  
      public sealed override bool Equals(object obj)
      {
        if (!(obj is Span other))
        {
          return false;
        }
        return Equals(other);
      }
    }
  
    /// <summary>
    /// Normalises the key by trimming and lower-casing, with null becoming empty, so " TwinCAT " is
    /// accepted as "twincat". Keys other than codesys, sysmac, twincat, gxw3 and l5x, empty
    /// included, return an empty list without reading the overlaps or the program.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static FSharpList<VendorAddressFinding> vendorProjectedCollisionFindings(string vendorKey, FSharpList<VendorAddressFinding> existingWordOverlaps, VendorUserFbProgram prog)
    {
      string text = vendorKey?.Trim().ToLowerInvariant() ?? "";
      if (
        !string.Equals(text, "codesys") &&
        !string.Equals(text, "sysmac") &&
        !string.Equals(text, "twincat") &&
        !string.Equals(text, "gxw3") &&
        !string.Equals(text, "l5x"))
      {
        return FSharpList<VendorAddressFinding>.Empty;
      }
      // The normalised key, not the raw one, is passed on with the existing overlaps to
      // CollectAddressFindings.
      return CollectAddressFindings(existingWordOverlaps, prog, text, null);
    }
  
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static VendorAddressValidationReport validateForVendor(string vendorKey, string convention, VendorUserFbProgram prog)
    {
      // The base report from the naming convention. Its findings feed collision detection and are
      // placed ahead of the vendor findings before sorting.
      VendorAddressValidationReport vendorAddressValidationReport = validateProgram(convention, prog);
      // Unlike the collision step, this compares the raw key exactly. "GXW3" or " gxw3" therefore
      // adds no zone findings, yet still passes the collision check after normalisation.
      FSharpList<VendorAddressFinding> zoneFindings = string.Equals(vendorKey, "gxw3") ? melsecZoneFindings(prog) : FSharpList<VendorAddressFinding>.Empty;
      FSharpList<VendorAddressFinding> collisionFindings = vendorProjectedCollisionFindings(vendorKey, vendorAddressValidationReport.reportFindings, prog);
      // Vendor findings are joined in this order: zone, collision, identifier, then duplicate-name
      // findings over prog.Globals mapped through GlobalSymNameSelector2.
      FSharpList<VendorAddressFinding> vendorFindings = Operators.op_Append(zoneFindings, Operators.op_Append(collisionFindings, Operators.op_Append(identifierFindings(vendorKey, prog), duplicateNameFindings(ListModule.Map(GlobalSymNameSelector2.Instance, prog.Globals)))));
      // ListModule.SortBy is a stable sort, so findings with equal rank keep the order in which
      // they were appended: base findings first, then the vendor list above.
      FSharpList<VendorAddressFinding> allFindings = ListModule.SortBy(FindingRankTupleSelector.Instance, Operators.op_Append(vendorAddressValidationReport.reportFindings, vendorFindings));
      // statusOf recomputes the status over the merged list. The convention and the physical
      // input, output and logical-unbound entries are copied unchanged from the base report.
      return new VendorAddressValidationReport(statusOf(allFindings), vendorAddressValidationReport.reportConvention, vendorAddressValidationReport.reportPhysicalInputs, vendorAddressValidationReport.reportPhysicalOutputs, vendorAddressValidationReport.reportLogicalUnbound, allFindings);
    }
  
    /// <summary>
    /// Keeps only globals whose binding has Tag 1, the ExplicitHardware case, and returns each as
    /// Some (name, raw address, isOutput, data type). Every other binding kind yields None.
    /// </summary>
    [Serializable]
    internal sealed class ExplicitHardwareProjection : FSharpFunc<VendorGlobalSym, FSharpOption<Tuple<string, string, bool, string>>>
    {
      [DebuggerNonUserCode]
      internal ExplicitHardwareProjection()
      {
      }
  
      public override FSharpOption<Tuple<string, string, bool, string>> Invoke(VendorGlobalSym g)
      {
        VendorAddressBinding binding = g.Binding;
        if (binding.Tag == 1)
        {
          VendorAddressBinding.ExplicitHardware explicitHardware = (VendorAddressBinding.ExplicitHardware)binding;
          string rawAddr = explicitHardware.rawAddr;
          bool isOutput = explicitHardware.isOutput;
          string dataType = explicitHardware.dataType;
          return FSharpOption<Tuple<string, string, bool, string>>.Some(new Tuple<string, string, bool, string>(g.Name, rawAddr, isOutput, dataType));
        }
        // null is how FSharpOption represents None.
        return null;
      }
  
      internal static readonly ExplicitHardwareProjection Instance = new ExplicitHardwareProjection();
    }
  
    /// <summary>
    /// Returns the symbol name, the first item of a projected binding tuple.
    /// </summary>
    [Serializable]
    internal sealed class SelectName : FSharpFunc<Tuple<string, string, bool, string>, string>
    {
      [DebuggerNonUserCode]
      internal SelectName()
      {
      }
  
      public override string Invoke(Tuple<string, string, bool, string> tupledArg)
      {
        return tupledArg.Item1;
      }
  
      internal static readonly SelectName Instance = new SelectName();
    }
  
    /// <summary>
    /// Returns the isOutput flag, the third item, which DuplicateFindingFactory uses to split a
    /// group into writers and readers.
    /// </summary>
    [Serializable]
    internal sealed class SelectIsOutput : FSharpFunc<Tuple<string, string, bool, string>, bool>
    {
      [DebuggerNonUserCode]
      internal SelectIsOutput()
      {
      }
  
      public override bool Invoke(Tuple<string, string, bool, string> tupledArg)
      {
        return tupledArg.Item3;
      }
  
      internal static readonly SelectIsOutput Instance = new SelectIsOutput();
    }
  
    /// <summary>
    /// Forwards each call to the wrapped one-string function unchanged; StringCurry returns one of
    /// these around every partially applied format.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFunc : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
  
      [DebuggerNonUserCode]
      internal BoundStringFunc(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
  
      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }
  
    /// <summary>
    /// Curried wrapper for a two-string format: applying the first string returns a BoundStringFunc
    /// waiting for the second. DuplicateFindingFactory uses InvokeFast to apply the address and
    /// then the joined names.
    /// </summary>
    [Serializable]
    internal sealed class StringCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
  
      [DebuggerNonUserCode]
      internal StringCurry(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
  
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = Inner.Invoke(arg);
        return new BoundStringFunc(next);
      }
    }
  
    /// <summary>
    /// Last link of the StringIntCurry chain; it supplies the joined names to the output-duplicate
    /// format.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFuncTwo : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
  
      [DebuggerNonUserCode]
      internal BoundStringFuncTwo(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
  
      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }
  
    /// <summary>
    /// Middle link of the StringIntCurry chain: it takes the binding count for %d and returns a
    /// BoundStringFuncTwo for the final %s.
    /// </summary>
    [Serializable]
    internal sealed class IntCurry : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;
  
      [DebuggerNonUserCode]
      internal IntCurry(FSharpFunc<int, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
  
      public override FSharpFunc<string, string> Invoke(int arg)
      {
        FSharpFunc<string, string> next = Inner.Invoke(arg);
        return new BoundStringFuncTwo(next);
      }
    }
  
    /// <summary>
    /// Applies the address to the three-argument output-duplicate format. The chain continues
    /// through IntCurry for the count and BoundStringFuncTwo for the names, matching the %s, %d, %s
    /// placeholders.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;
  
      [DebuggerNonUserCode]
      internal StringIntCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
  
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
        return new IntCurry(next);
      }
    }
  
    /// <summary>
    /// Final link for the shared-input format; it supplies the joined names.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFuncThree : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
  
      [DebuggerNonUserCode]
      internal BoundStringFuncThree(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
  
      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }
  
    /// <summary>
    /// Takes the reader count for %d and returns a BoundStringFuncThree for the names.
    /// </summary>
    [Serializable]
    internal sealed class BoundIntFunc : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;
  
      [DebuggerNonUserCode]
      internal BoundIntFunc(FSharpFunc<int, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
  
      public override FSharpFunc<string, string> Invoke(int arg)
      {
        FSharpFunc<string, string> next = Inner.Invoke(arg);
        return new BoundStringFuncThree(next);
      }
    }
  
    /// <summary>
    /// First link for the shared-input format: it takes the address and returns a BoundIntFunc,
    /// mirroring StringIntCurry.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFunc : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;
  
      [DebuggerNonUserCode]
      internal StringIntFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
  
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
        return new BoundIntFunc(next);
      }
    }
  
    /// <summary>
    /// Builds one finding from an (address, bindings) group. The severity depends on how many
    /// bindings are outputs. In every case the address is the location and the joined names are the
    /// symbols.
    /// </summary>
    [Serializable]
    internal sealed class DuplicateFindingFactory : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string, bool, string>>>, VendorAddressFinding>
    {
      [DebuggerNonUserCode]
      internal DuplicateFindingFactory()
      {
      }
  
      public override VendorAddressFinding Invoke(Tuple<string, FSharpList<Tuple<string, string, bool, string>>> tupledArg)
      {
        string address = tupledArg.Item1;
        FSharpList<Tuple<string, string, bool, string>> bindings = tupledArg.Item2;
        // Names are made distinct and sorted before joining, so bindings from symbols B, A, B give
        // "A, B". The counts below still use all three bindings.
        FSharpList<string> names = ListModule.Sort(ListModule.Distinct(ListModule.Map(SelectName.Instance, bindings)));
        string text = StringModule.Concat(", ", (IEnumerable<string>)names);
        FSharpList<Tuple<string, string, bool, string>> outputs = ListModule.Filter(SelectIsOutput.Instance, bindings);
        // Some but not all bindings write. With two outputs and one input, 2 > 0 and 2 < 3, so the
        // address is reported as a direction conflict.
        if (outputs.Length > 0 && outputs.Length < bindings.Length)
        {
          string code = "PHYSICAL_DIRECTION_CONFLICT";
          string severity = "ERROR";
          string symbols = text;
          string location = address;
          FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Address %s is declared as both input and output by %s."));
          // InvokeFast applies the address and then the names through the StringCurry chain,
          // filling the two %s slots in order.
          return new VendorAddressFinding(code, severity, symbols, location, FSharpFunc<string, string>.InvokeFast<string>(new StringCurry(format), address, text));
        }
        // Reached only when no inputs remain, so every binding writes. A lone output binding would
        // also land here and report 1 writer; groups that pass DuplicateNameFilter have at least
        // two bindings.
        if (outputs.Length > 0)
        {
          string code2 = "PHYSICAL_OUTPUT_DUPLICATE";
          string severity2 = "ERROR";
          string symbols2 = text;
          string location2 = address;
          FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> format2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("Physical output %s has %d writers (%s); one output channel must have one writer."));
          // The count is bindings.Length, not the number of distinct names, so one symbol bound
          // twice counts as two writers.
          return new VendorAddressFinding(code2, severity2, symbols2, location2, FSharpFunc<string, int>.InvokeFast<string, string>(new StringIntCurry(format2), address, bindings.Length, text));
        }
        // No outputs at all: every binding reads, which is reported as INFO rather than an error.
        // An empty list also reaches here, with a count of 0.
        string code3 = "PHYSICAL_INPUT_SHARED";
        string severity3 = "INFO";
        string symbols3 = text;
        string location3 = address;
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> format3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("Physical input %s is read by %d symbols (%s)."));
        return new VendorAddressFinding(code3, severity3, symbols3, location3, FSharpFunc<string, int>.InvokeFast<string, string>(new StringIntFunc(format3), address, bindings.Length, text));
      }
  
      internal static readonly DuplicateFindingFactory Instance = new DuplicateFindingFactory();
    }
  
    /// <summary>
    /// Returns the group's first item, the same string DuplicateFindingFactory treats as the
    /// address.
    /// </summary>
    [Serializable]
    internal sealed class BindingNameKey : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string, bool, string>>>, string>
    {
      [DebuggerNonUserCode]
      internal BindingNameKey()
      {
      }
  
      public override string Invoke(Tuple<string, FSharpList<Tuple<string, string, bool, string>>> tupledArg)
      {
        return tupledArg.Item1;
      }
  
      internal static readonly BindingNameKey Instance = new BindingNameKey();
    }
  
    [Serializable]
    internal sealed class DuplicateNameFilter : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string, bool, string>>>, bool>
    {
      [DebuggerNonUserCode]
      internal DuplicateNameFilter()
      {
      }
  
      /// <summary>
      /// Keeps a group only when its address is not the empty string and it has at least two
      /// bindings. A null address is not equal to "" and so is kept when the count allows.
      /// </summary>
      public override bool Invoke(Tuple<string, FSharpList<Tuple<string, string, bool, string>>> tupledArg)
      {
        string address = tupledArg.Item1;
        FSharpList<Tuple<string, string, bool, string>> bindings = tupledArg.Item2;
        if (!string.Equals(address, ""))
        {
          return bindings.Length > 1;
        }
        return false;
      }
  
      internal static readonly DuplicateNameFilter Instance = new DuplicateNameFilter();
    }
  }
}
