/*
 * Holds the helper types behind VendorUserFbIr: a six-field record, SymRefEntry, with ordinal
 * ordering and field-by-field equality, and a set of small curried function objects over strings.
 * Each curried wrapper takes one string, applies its inner F# function to it, and wraps the
 * partial result in the next stage class. A two- or three-argument printf formatter can therefore
 * be fed one string at a time until a leaf stage returns the finished text. PinBindingFormatter
 * drives one such two-stage chain to render a pin assignment, and BoolAtomFactory turns a (bool,
 * string) pair into a VendorBoolTree atom.
 */
#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class SymRefEntry : IEquatable<SymRefEntry>, IStructuralEquatable, IComparable<SymRefEntry>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Backing fields for the six record fields, hidden from the debugger. The constructor fills
      /// them from its parameters in order, and each is exposed through the property whose
      /// CompilationMapping index matches its position; for example, SymbolName backs QualifiedName
      /// at index 0.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string SymbolName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string ReferenceName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string Path;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string Scope2;
      /// <summary>
      /// Kind is the only field that is not a string, and Equals compares it through the supplied
      /// IEqualityComparer instead of string.Equals.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ScalarKind Kind;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string Value;

      /// <summary>
      /// The CompilationMapping indices 0 to 5 fix the record's field order, which is the order %+A
      /// prints in and the order Equals checks.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal string QualifiedName => SymbolName;

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal string Scope => ReferenceName;

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal string Name => Path;

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      internal string Category => Scope2;

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      internal ScalarKind OriginalKind => Kind;

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      internal string PlcSnapSymbol => Value;

      /// <summary>
      /// Keeps the public and non-public fields and properties of SymRefEntry from being trimmed
      /// away, which the reflection-based %+A printing in ToString relies on.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(
        System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(SymRefEntry))]
      internal SymRefEntry(string qualifiedName, string scope, string name, string category, ScalarKind originalKind, string plcSnapSymbol)
      {
        // No argument is checked, so each value, null included, is stored as given.
        this.SymbolName = qualifiedName;
        this.ReferenceName = scope;
        this.Path = name;
        this.Scope2 = category;
        this.Kind = originalKind;
        this.Value = plcSnapSymbol;
      }

      /// <summary>
      /// F#'s %+A prints the record structurally with its field names, so the output lists all six
      /// fields and not just the type name.
      /// </summary>
      public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SymRefEntry, string>>(new PrintfFormat<FSharpFunc<SymRefEntry, string>, Unit, string, string, SymRefEntry>("%+A")).Invoke(this);

      /// <summary>
      /// Orders first by QualifiedName, and only a tie there is passed on to CompareRefEntries. A
      /// null obj sorts before any entry, so comparing a non-null entry to null returns 1.
      /// </summary>
      public int CompareTo(SymRefEntry? obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Ordinal comparison goes by character code and ignores culture, so "Zeta" sorts
            // before "alpha" because 'Z' (90) is below 'a' (97).
            int num = string.CompareOrdinal(QualifiedName, obj.QualifiedName);
            return num < 0
              ? num
              : num > 0
                ? num
                : CompareRefEntries(this, obj, null!);
          }
          else
          {
            return 1;
          }
        }
        else
        {
          return obj == null ? 0 : -1;
        }
      }

      /// <summary>
      /// The cast throws InvalidCastException for a non-null obj of another type, while a null obj
      /// is handled as in the typed overload.
      /// </summary>
      public int CompareTo(object? obj)
      {
        return CompareTo((SymRefEntry?)obj);
      }

      /// <summary>
      /// Uses the same ordering as CompareTo(SymRefEntry), but ties on QualifiedName go to
      /// CompareRefEntriesWith, with the caller's comparer passed on. The cast throws for a
      /// non-null obj of another type.
      /// </summary>
      public int CompareTo(object? obj, IComparer comp)
      {
        SymRefEntry? tobj = (SymRefEntry?)obj;
        if (this != null)
        {
          if ((SymRefEntry?)obj != null)
          {
            int num = string.CompareOrdinal(QualifiedName, tobj!.QualifiedName);
            return num < 0
              ? num
              : num > 0
                ? num
                : CompareRefEntriesWith(comp, this, tobj, null!);
          }
          else
          {
            return 1;
          }
        }
        else
        {
          return (SymRefEntry?)obj == null ? 0 : -1;
        }
      }

      /// <summary>
      /// The hash comes from GetRefEntryHash with whichever comparer the caller supplies.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        return this == null
          ? 0
          : GetRefEntryHash(comp, this, null!);
      }

      /// <summary>
      /// Uses LanguagePrimitives.GenericEqualityComparer, the comparer F# structural equality uses
      /// by default.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Two entries are equal only when all six fields match. The string fields use the static
      /// ordinal string.Equals, which counts two nulls as equal, and only OriginalKind goes through
      /// comp.
      /// </summary>
      internal bool Equals(SymRefEntry? obj, IEqualityComparer comp)
      {
        return this == null
          ? obj == null
          : obj != null && string.Equals(QualifiedName, obj.QualifiedName) && string.Equals(Scope, obj.Scope) && string.Equals(Name, obj.Name) && string.Equals(Category, obj.Category) && OriginalKind.Equals((object)obj.OriginalKind, comp) && string.Equals(PlcSnapSymbol, obj.PlcSnapSymbol);
      }

      /// <summary>
      /// Returns false for null or for any object that is not a SymRefEntry, before any field is
      /// compared.
      /// </summary>
      public bool Equals(object? obj, IEqualityComparer comp)
      {
        return obj is SymRefEntry objB && Equals(objB, comp);
      }
    }

    internal sealed partial class CompareOpFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      /// <summary>
      /// Applies First to the first string and wraps the resulting two-argument function in
      /// StringThirdBinder, whose type takes the next string.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> func = this.First.Invoke(arg10);
        return new StringThirdBinder(func);
      }
    }

    /// <summary>
    /// Final stage of the ArithOpFormatter chain: it holds a function already given its first two
    /// strings and returns the text once it gets the third.
    /// </summary>
    [Serializable]
    internal sealed class StringOpStage : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal StringOpStage(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg30)
      {
        return this.innerFunc.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage: applying the second string to innerFunc gives a one-argument function, which
    /// is wrapped in StringOpStage so that the third call also goes through a wrapper.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringOpStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal CurriedStringOpStage(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> func = this.innerFunc.Invoke(arg20);
        return new StringOpStage(func);
      }
    }

    /// <summary>
    /// Entry stage of a three-string chain, ArithOpFormatter then CurriedStringOpStage then
    /// StringOpStage. For f = ArithOpFormatter(g), f.Invoke(a).Invoke(b).Invoke(c) returns
    /// g.Invoke(a).Invoke(b).Invoke(c), with each partial result boxed in the next wrapper.
    /// </summary>
    [Serializable]
    internal sealed class ArithOpFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;
      [DebuggerNonUserCode]
      internal ArithOpFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> func = this.innerFunc.Invoke(arg10);
        return new CurriedStringOpStage(func);
      }
    }

    /// <summary>
    /// Last stage of the two-string chain started by CurriedStringStageOuter; it forwards the
    /// second string to the already-applied function.
    /// </summary>
    [Serializable]
    internal sealed class StringStageWrap : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal StringStageWrap(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.innerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry stage of a two-string chain: Invoke(a) returns StringStageWrap over
    /// innerFunc.Invoke(a), and that wrapper's Invoke(b) produces the text.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStageOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal CurriedStringStageOuter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> func = this.innerFunc.Invoke(arg10);
        return new StringStageWrap(func);
      }
    }

    /// <summary>
    /// Leaf of the CurriedStringRoot chain; the third string completes the formatting.
    /// </summary>
    [Serializable]
    internal sealed class StringStageLeaf : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal StringStageLeaf(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg30)
      {
        return this.innerFunc.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the CurriedStringRoot chain, which wraps the function after its second
    /// argument in StringStageLeaf.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal CurriedStringStage(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> func = this.innerFunc.Invoke(arg20);
        return new StringStageLeaf(func);
      }
    }

    /// <summary>
    /// Entry stage of a three-string chain, CurriedStringRoot then CurriedStringStage then
    /// StringStageLeaf; each call consumes one string in order.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringRoot : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;
      [DebuggerNonUserCode]
      internal CurriedStringRoot(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> func = this.innerFunc.Invoke(arg10);
        return new CurriedStringStage(func);
      }
    }

    /// <summary>
    /// Leaf of the CurriedStringLeaf chain, which returns the finished string once the second
    /// argument arrives.
    /// </summary>
    [Serializable]
    internal sealed class StringLeafWrap : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal StringLeafWrap(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.innerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// CurriedStringLeaf is a plain one-argument function, so the InvokeFast call in
    /// PinBindingFormatter applies it as Invoke(pinName) and then Invoke on the formatted value
    /// through StringLeafWrap.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringLeaf : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal CurriedStringLeaf(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> func = this.innerFunc.Invoke(arg10);
        return new StringLeafWrap(func);
      }
    }

    /// <summary>
    /// Renders one pin of a VendorPinDecl as a "name := value" line, taking the value from a name
    /// lookup when one exists.
    /// </summary>
    [Serializable]
    internal sealed class PinBindingFormatter : FSharpFunc<VendorPinDecl, string>
    {
      /// <summary>
      /// Applied to the chosen value through formatSymbol before it is printed.
      /// </summary>
      public FSharpFunc<string, string> fmtSym;
      /// <summary>
      /// Maps pin names to values that take precedence over each pin's own init value.
      /// </summary>
      public FSharpMap<string, string> inLookup;
      [DebuggerNonUserCode]
      internal PinBindingFormatter(FSharpFunc<string, string> fmtSym, FSharpMap<string, string> inLookup)
      {
        this.fmtSym = fmtSym;
        this.inLookup = inLookup;
      }

      /// <summary>
      /// With inLookup holding EN mapped to x, pin EN gets x even if its init value differs, while
      /// a pin whose name is not a key keeps pinInitValue.
      /// </summary>
      public override string Invoke(VendorPinDecl p)
      {
        string value;
        FSharpOption<string> fSharpOption = MapModule.TryFind(p.pinName, inLookup);
        string initValue = p.pinInitValue;
        // TryFind gives null (None) for a missing key, which is the case this null check catches.
        string chosen = (object)fSharpOption == null ? initValue : fSharpOption.Value;
        value = chosen;
        // The "%s := %s" format yields a curried two-string function; it is built again on every
        // call.
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s := %s"));
        // The pin name goes in unformatted as the left-hand side, and only the right-hand side
        // goes through fmtSym. For example, pin "EN" mapped to "x" yields "EN := " followed by
        // formatSymbol(fmtSym, "x").
        return FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringLeaf(fSharpFunc), p.pinName, formatSymbol(fmtSym, value));
      }
    }

    /// <summary>
    /// Leaf of the CallStatementFormatter chain; the second string completes the text.
    /// </summary>
    [Serializable]
    internal sealed class StringLeafTail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal StringLeafTail(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.innerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry stage of a two-string chain: Invoke(a) wraps innerFunc.Invoke(a) in StringLeafTail,
    /// whose Invoke(b) returns the result.
    /// </summary>
    [Serializable]
    internal sealed class CallStatementFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal CallStatementFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> func = this.innerFunc.Invoke(arg10);
        return new StringLeafTail(func);
      }
    }

    /// <summary>
    /// Leaf of the CurriedStringHead chain, taking the third and last string.
    /// </summary>
    [Serializable]
    internal sealed class StringTailWrap : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal StringTailWrap(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg30)
      {
        return this.innerFunc.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the CurriedStringHead chain, which wraps the function after its second
    /// argument in StringTailWrap.
    /// </summary>
    [Serializable]
    internal sealed class CurriedTailStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal CurriedTailStage(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> func = this.innerFunc.Invoke(arg20);
        return new StringTailWrap(func);
      }
    }

    /// <summary>
    /// Entry stage of a three-string chain, CurriedStringHead then CurriedTailStage then
    /// StringTailWrap, with one string consumed per call.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringHead : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;
      [DebuggerNonUserCode]
      internal CurriedStringHead(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> func = this.innerFunc.Invoke(arg10);
        return new CurriedTailStage(func);
      }
    }

    /// <summary>
    /// Adapts a tupled (bool, string) argument to the two-argument VendorBoolTree.NewVBAtom, so a
    /// mapping over pairs can build atoms directly.
    /// </summary>
    [Serializable]
    internal sealed class BoolAtomFactory : FSharpFunc<Tuple<bool, string>, VendorBoolTree>
    {
      /// <summary>
      /// One shared instance is enough because the factory has no fields.
      /// </summary>
      internal static readonly BoolAtomFactory Instance = new BoolAtomFactory();
      [DebuggerNonUserCode]
      internal BoolAtomFactory()
      {
      }

      /// <summary>
      /// Item1 and Item2 go to NewVBAtom in that order, so (true, "x") becomes NewVBAtom(true,
      /// "x").
      /// </summary>
      public override VendorBoolTree Invoke(Tuple<bool, string> tupledArg)
      {
        bool item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        return VendorBoolTree.NewVBAtom(item, item2);
      }
    }

    /// <summary>
    /// Leaf of the AssignmentLineFormatter chain; the second string finishes the line.
    /// </summary>
    [Serializable]
    internal sealed class StringHeadWrap : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal StringHeadWrap(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.innerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry stage of a two-string chain: Invoke(a) wraps innerFunc.Invoke(a) in StringHeadWrap,
    /// whose Invoke(b) returns the formatted line.
    /// </summary>
    [Serializable]
    internal sealed class AssignmentLineFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal AssignmentLineFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> func = this.innerFunc.Invoke(arg10);
        return new StringHeadWrap(func);
      }
    }

    /// <summary>
    /// Leaf of the CurriedHeadLeaf chain, which forwards the second string to the already-applied
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class StringHeadLeaf : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal StringHeadLeaf(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.innerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry stage of a two-string chain: Invoke(a) returns StringHeadLeaf over
    /// innerFunc.Invoke(a), and Invoke(b) on that gives the text.
    /// </summary>
    [Serializable]
    internal sealed class CurriedHeadLeaf : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal CurriedHeadLeaf(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> func = this.innerFunc.Invoke(arg10);
        return new StringHeadLeaf(func);
      }
    }
  }
}
