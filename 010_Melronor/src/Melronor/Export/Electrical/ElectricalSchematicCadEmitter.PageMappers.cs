/*
 * Function objects that turn each category of schematic pages into (kind, title, primitives)
 * triples, build numbered drawing labels, and turn each triple into a SchematicSheet. Each page
 * mapper takes a page position and that page's primitive list. It pairs them with a fixed kind tag
 * and a title from a title helper, which also gets the language and the length of the page list
 * the mapper captured. SheetBuilder then takes each triple with its position and hands it, with
 * the drawing base, to sheetOf. The Curry and Forwarder classes split curried formatting functions
 * into single-argument steps, so the arguments can be applied one at a time.
 */
namespace Melronor.Export.Electrical
{
  using System;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.IO.Compression;
  using System.Security.Cryptography;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  public static partial class ElectricalSchematicCadEmitter
  {
    internal sealed partial class EnglishAddressConflictsProgress : FSharpFunc<int, FSharpFunc<int, string>>
    {
      /// <summary>
      /// Curried two-int formatter; supplying the first int yields a function that still waits for
      /// the second.
      /// </summary>
      public FSharpFunc<int, FSharpFunc<int, string>> clo1;

      internal EnglishAddressConflictsProgress(FSharpFunc<int, FSharpFunc<int, string>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// Returns the partially applied function wrapped in IntForwarder, so no string is produced
      /// until the second int is supplied.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int value)
      {
        FSharpFunc<int, string> applied = clo1.Invoke(value);
        return new ElectricalSchematicCadEmitter.IntForwarder(applied);
      }
    }

    /// <summary>
    /// Tags a rack page as "RACK_NETWORK" and titles it from its position and the number of rack
    /// pages.
    /// </summary>
    internal sealed class RackNetworkMapper : OptimizedClosures.FSharpFunc<int, FSharpList<SchematicPrimitive>, Tuple<string, string, FSharpList<SchematicPrimitive>>>
    {
      public string lang;
      /// <summary>
      /// Only Length is read, as the page total for RackLayoutTitle; the page itself arrives as p,
      /// so the total reflects this list even if a different list is mapped.
      /// </summary>
      public FSharpList<FSharpList<SchematicPrimitive>> racks;

      [DebuggerNonUserCode]
      internal RackNetworkMapper(string lang, FSharpList<FSharpList<SchematicPrimitive>> racks)
      {
        this.lang = lang;
        this.racks = racks;
      }

      /// <summary>
      /// For example, with three entries in racks and i = 1 the title is RackLayoutTitle(lang, 1,
      /// 3); p is passed through untouched as the third item.
      /// </summary>
      public override Tuple<string, string, FSharpList<SchematicPrimitive>> Invoke(int i, FSharpList<SchematicPrimitive> p) => new Tuple<string, string, FSharpList<SchematicPrimitive>>("RACK_NETWORK", ElectricalSchematicCadEmitter.RackLayoutTitle(lang, i, racks.Length), p);
    }

    /// <summary>
    /// Same pattern as RackNetworkMapper for I/O module summary pages, tagged "MODULE_SUMMARY".
    /// </summary>
    internal sealed class ModuleSummaryMapper : OptimizedClosures.FSharpFunc<int, FSharpList<SchematicPrimitive>, Tuple<string, string, FSharpList<SchematicPrimitive>>>
    {
      public string lang;
      public FSharpList<FSharpList<SchematicPrimitive>> summaries;

      [DebuggerNonUserCode]
      internal ModuleSummaryMapper(string lang, FSharpList<FSharpList<SchematicPrimitive>> summaries)
      {
        this.lang = lang;
        this.summaries = summaries;
      }

      /// <summary>
      /// The total given to IoModuleSummaryTitle is summaries.Length, not derived from p.
      /// </summary>
      public override Tuple<string, string, FSharpList<SchematicPrimitive>> Invoke(int i, FSharpList<SchematicPrimitive> p) => new Tuple<string, string, FSharpList<SchematicPrimitive>>("MODULE_SUMMARY", ElectricalSchematicCadEmitter.IoModuleSummaryTitle(lang, i, summaries.Length), p);
    }

    /// <summary>
    /// Same pattern for pages of unbound logical ports, tagged "LOGICAL_PORTS".
    /// </summary>
    internal sealed class LogicalPortsMapper : OptimizedClosures.FSharpFunc<int, FSharpList<SchematicPrimitive>, Tuple<string, string, FSharpList<SchematicPrimitive>>>
    {
      public string lang;
      public FSharpList<FSharpList<SchematicPrimitive>> logicalPages;

      [DebuggerNonUserCode]
      internal LogicalPortsMapper(string lang, FSharpList<FSharpList<SchematicPrimitive>> logicalPages)
      {
        this.lang = lang;
        this.logicalPages = logicalPages;
      }

      public override Tuple<string, string, FSharpList<SchematicPrimitive>> Invoke(int i, FSharpList<SchematicPrimitive> p) => new Tuple<string, string, FSharpList<SchematicPrimitive>>("LOGICAL_PORTS", ElectricalSchematicCadEmitter.UnboundLogicalPortsTitle(lang, i, logicalPages.Length), p);
    }

    /// <summary>
    /// Same pattern for address conflict pages, tagged "ADDRESS_CONFLICTS"; the total comes from
    /// conflictPages.Length.
    /// </summary>
    internal sealed class AddressConflictsMapper : OptimizedClosures.FSharpFunc<int, FSharpList<SchematicPrimitive>, Tuple<string, string, FSharpList<SchematicPrimitive>>>
    {
      public string lang;
      public FSharpList<FSharpList<SchematicPrimitive>> conflictPages;

      [DebuggerNonUserCode]
      internal AddressConflictsMapper(string lang, FSharpList<FSharpList<SchematicPrimitive>> conflictPages)
      {
        this.lang = lang;
        this.conflictPages = conflictPages;
      }

      public override Tuple<string, string, FSharpList<SchematicPrimitive>> Invoke(int i, FSharpList<SchematicPrimitive> p) => new Tuple<string, string, FSharpList<SchematicPrimitive>>("ADDRESS_CONFLICTS", ElectricalSchematicCadEmitter.AddressConflictsTitle(lang, i, conflictPages.Length), p);
    }

    /// <summary>
    /// Unlike the other mappers, this receives a ready-made title inside its input triple and needs
    /// no language or page count; it only replaces the leading int with the "SLOT_WIRING" tag.
    /// </summary>
    internal sealed class SlotWiringMapper : FSharpFunc<Tuple<int, string, FSharpList<SchematicPrimitive>>, Tuple<string, string, FSharpList<SchematicPrimitive>>>
    {
      [DebuggerNonUserCode]
      internal SlotWiringMapper()
      {
      }

      public override Tuple<string, string, FSharpList<SchematicPrimitive>> Invoke(Tuple<int, string, FSharpList<SchematicPrimitive>> tupledArg)
      {
        int index = tupledArg.Item1;
        string title = tupledArg.Item2;
        FSharpList<SchematicPrimitive> primitives = tupledArg.Item3;
        return new Tuple<string, string, FSharpList<SchematicPrimitive>>("SLOT_WIRING", title, primitives);
      }

      /// <summary>
      /// Captures nothing, so one shared instance serves every call.
      /// </summary>
      internal static readonly SlotWiringMapper Instance = new ElectricalSchematicCadEmitter.SlotWiringMapper();
    }

    /// <summary>
    /// Single-int step of a formatter; Invoke forwards to the wrapped function unchanged.
    /// </summary>
    internal sealed class IntStringForwarder3 : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunction;

      [DebuggerNonUserCode]
      internal IntStringForwarder3(FSharpFunc<int, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(int value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Applies the string argument to the wrapped curried formatter and wraps what remains in
    /// IntStringForwarder3, keeping the int step separate.
    /// </summary>
    internal sealed class StringIntCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;

      [DebuggerNonUserCode]
      internal StringIntCurry(FSharpFunc<string, FSharpFunc<int, string>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> applied = InnerFunction.Invoke(value);
        return new ElectricalSchematicCadEmitter.IntStringForwarder3(applied);
      }
    }

    /// <summary>
    /// Turns a position and a pair of strings into a triple whose first item is a numbered drawing
    /// label built from effectiveDrawingBase.
    /// </summary>
    internal sealed class DrawingLabelFormatter : OptimizedClosures.FSharpFunc<int, Tuple<string, string>, Tuple<string, string, string>>
    {
      public string effectiveDrawingBase;

      [DebuggerNonUserCode]
      internal DrawingLabelFormatter(string effectiveDrawingBase)
      {
        this.effectiveDrawingBase = effectiveDrawingBase;
      }

      public override Tuple<string, string, string> Invoke(int idx, Tuple<string, string> tupledArg)
      {
        string first = tupledArg.Item1;
        string second = tupledArg.Item2;
        // The "%s-%02d" format takes the string, then the int zero-padded to at least two digits;
        // it is rebuilt on every call.
        FSharpFunc<string, FSharpFunc<int, string>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s-%02d"));
        // idx + 1 numbers labels from one when positions start at zero. For example, base "E" with
        // idx 0 gives "E-01", idx 11 gives "E-12", and idx 99 gives "E-100", since %02d sets only
        // a minimum width. The two input strings follow unchanged.
        return new Tuple<string, string, string>(FSharpFunc<string, int>.InvokeFast<string>(new ElectricalSchematicCadEmitter.StringIntCurry(formatter), effectiveDrawingBase, idx + 1), first, second);
      }
    }

    /// <summary>
    /// Same pattern for sheet directory pages, tagged "SHEET_INDEX"; the page total for
    /// SheetDirectoryTitle is contPages.Length.
    /// </summary>
    internal sealed class SheetIndexMapper : OptimizedClosures.FSharpFunc<int, FSharpList<SchematicPrimitive>, Tuple<string, string, FSharpList<SchematicPrimitive>>>
    {
      public string lang;
      public FSharpList<FSharpList<SchematicPrimitive>> contPages;

      [DebuggerNonUserCode]
      internal SheetIndexMapper(string lang, FSharpList<FSharpList<SchematicPrimitive>> contPages)
      {
        this.lang = lang;
        this.contPages = contPages;
      }

      public override Tuple<string, string, FSharpList<SchematicPrimitive>> Invoke(int i, FSharpList<SchematicPrimitive> p) => new Tuple<string, string, FSharpList<SchematicPrimitive>>("SHEET_INDEX", ElectricalSchematicCadEmitter.SheetDirectoryTitle(lang, i, contPages.Length), p);
    }

    /// <summary>
    /// Final step: turns each (kind, title, primitives) triple and its position into a
    /// SchematicSheet, with every sheet sharing the captured drawing base.
    /// </summary>
    internal sealed class SheetBuilder : OptimizedClosures.FSharpFunc<int, Tuple<string, string, FSharpList<SchematicPrimitive>>, SchematicSheet>
    {
      public string effectiveDrawingBase;

      [DebuggerNonUserCode]
      internal SheetBuilder(string effectiveDrawingBase)
      {
        this.effectiveDrawingBase = effectiveDrawingBase;
      }

      public override SchematicSheet Invoke(int index, Tuple<string, string, FSharpList<SchematicPrimitive>> tupledArg)
      {
        string kind = tupledArg.Item1;
        string title = tupledArg.Item2;
        FSharpList<SchematicPrimitive> primitives = tupledArg.Item3;
        // The position is handed to sheetOf as given, so sheet numbering depends on the order in
        // which the triples are supplied.
        return ElectricalSchematicCadEmitter.sheetOf(effectiveDrawingBase, index, kind, title, primitives);
      }
    }

    /// <summary>
    /// Single-string step of a formatter; Invoke forwards to the wrapped function unchanged.
    /// </summary>
    internal sealed class StringForwarder3 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunction;

      [DebuggerNonUserCode]
      internal StringForwarder3(FSharpFunc<string, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(string value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Applies the int argument and wraps the remaining string step in StringForwarder3, so an
    /// int-then-string formatter can be applied one argument at a time.
    /// </summary>
    internal sealed class IntStringCurry3 : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> InnerFunction;

      [DebuggerNonUserCode]
      internal IntStringCurry3(FSharpFunc<int, FSharpFunc<string, string>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(int value)
      {
        FSharpFunc<string, string> applied = InnerFunction.Invoke(value);
        return new ElectricalSchematicCadEmitter.StringForwarder3(applied);
      }
    }

    /// <summary>
    /// Second step of an int-int formatter; Invoke forwards the second int to the wrapped function.
    /// </summary>
    internal sealed class IntForwarder : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunction;

      [DebuggerNonUserCode]
      internal IntForwarder(FSharpFunc<int, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(int value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Applies the first int and wraps the remaining step in IntForwarder; same shape as
    /// EnglishAddressConflictsProgress, without the named field.
    /// </summary>
    internal sealed class IntIntCurry : FSharpFunc<int, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

      [DebuggerNonUserCode]
      internal IntIntCurry(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(int value)
      {
        FSharpFunc<int, string> applied = InnerFunction.Invoke(value);
        return new ElectricalSchematicCadEmitter.IntForwarder(applied);
      }
    }
  }
}
