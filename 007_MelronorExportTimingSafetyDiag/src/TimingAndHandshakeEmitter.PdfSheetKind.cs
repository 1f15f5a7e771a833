/*
 * Turns timing traces into JSON for a timing-diagram export and defines the kinds of sheet a PDF
 * of that export can hold. TraceJsonMapper copies a trace's name, role and event list into a JSON
 * object. TraceJsonMapper2 samples a trace at 81 evenly spaced times across its chart's window. It
 * builds a digit wave for the JSON and a dash/underscore wave that it appends as one text line to
 * a StringBuilder shared across calls. The small function classes derive from FSharpFunc so they
 * can be handed to F# collection functions, as WaveCharFunc and BitSymbolFunc are here.
 * TimingPdfSheetKind is a three-case F# union whose equality and hashing first compare the case
 * Tag and then the case's single list field.
 */
namespace Melronor.Export.TimingSafetyDiag {
  public static partial class TimingAndHandshakeEmitter {
    internal sealed partial class TraceJsonMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace, global::System.Text.Json.Nodes.JsonNode> {
      /// <summary>
      /// The mapper holds no fields, so this one shared instance can serve every call.
      /// </summary>
      internal static readonly global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TraceJsonMapper Instance = new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TraceJsonMapper();

      /// <summary>
      /// Builds a JSON object with "name", "role" and "events" from one Trace; name and role are
      /// copied as JSON strings from NameText and RoleText.
      /// </summary>
      public override global::System.Text.Json.Nodes.JsonNode Invoke(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace t) {
        global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> nameField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("name", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(t.NameText, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>)));
        global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> roleField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("role", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(t.RoleText, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>)));
        // Each (double, bool) pair of EventList goes through TimingPointJsonMapper via Seq.map,
        // which is lazy, so the mapping runs only when EngineeringCommon.array enumerates the
        // sequence; a trace with three events yields three mapped nodes in EventList order.
        global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> eventsField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("events", global::Melronor.Export.Abstractions.EngineeringCommon.array(global::Microsoft.FSharp.Collections.SeqModule.Map<global::System.Tuple<double, bool>, global::System.Text.Json.Nodes.JsonNode>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<double, bool>, global::System.Text.Json.Nodes.JsonNode>)global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPointJsonMapper.TimingPointJsonMapperInstance, (global::System.Collections.Generic.IEnumerable<global::System.Tuple<double, bool>>)t.EventList)));
        // The fields are consed into an F# list in the order name, role, events, ending in Empty,
        // and that list is what CreateJsonObject receives.
        return global::Melronor.Export.Abstractions.EngineeringCommon.CreateJsonObject(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(nameField, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(roleField, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(eventsField, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty))));
      }
    }

    /// <summary>
    /// Two-argument function that returns the larger of two doubles; deriving from the optimized
    /// two-argument closure lets F# code call it with both arguments at once instead of through a
    /// curried chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EdgeMaxFold : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<double, double, double> {
      /// <summary>
      /// Stateless, so a single shared instance is enough.
      /// </summary>
      internal static readonly global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.EdgeMaxFold Instance = new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.EdgeMaxFold();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeMaxFold() {
      }

      /// <summary>
      /// Math.Max(3.5, 2.0) gives 3.5; if either argument is NaN, Math.Max returns NaN, so one NaN
      /// input makes the result NaN.
      /// </summary>
      public override double Invoke(double e1, double e2) {
        return global::System.Math.Max(e1, e2);
      }
    }

    /// <summary>
    /// Maps a Trace to a double computed only from the length of its name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TraceEndTimeMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace, double> {
      /// <summary>
      /// Stateless singleton, like the other mapper instances here.
      /// </summary>
      internal static readonly global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TraceEndTimeMapper Instance = new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TraceEndTimeMapper();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TraceEndTimeMapper() {
      }

      /// <summary>
      /// A name "CLK" gives 3 * 7.2 = 21.6 and an empty name gives 0; a null NameText throws on
      /// .Length.
      /// </summary>
      public override double Invoke(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace t) {
        return t.NameText.Length * 7.2;
      }
    }

    /// <summary>
    /// Chooses the character for each sample of the digit wave; a sample equal to the one before it
    /// prints '.', otherwise it prints '1' for true and '0' for false.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WaveCharFunc : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, bool, char> {
      /// <summary>
      /// The full sample list, captured so Invoke can look at the previous sample; it must be the
      /// same list the indexed map walks, or index i - 1 would point into different data.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpList<bool> bits;

      /// <summary>
      /// Only stores the list; every character decision happens in Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WaveCharFunc(global::Microsoft.FSharp.Collections.FSharpList<bool> bits) {
        this.bits = bits;
      }

      /// <summary>
      /// Samples true, true, false, false, true give "1.0.1": index 0 prints its digit, index 1
      /// repeats true, index 2 changes to false, index 3 repeats it, index 4 changes back.
      /// </summary>
      public override char Invoke(int i, bool v) {
        // The i > 0 test comes first, so the first sample always prints a digit and bits[-1] is
        // never read.
        return i > 0 && v == this.bits[i - 1] ? '.' : v ? '1' : '0';
      }
    }

    /// <summary>
    /// Symbol set for the plain-text panel: true prints '-' (high) and false prints '_' (low),
    /// matching the digit wave. For true, false, false the text is "-__".
    /// </summary>
    [global::System.Serializable]
    internal sealed class BitSymbolFunc : global::Microsoft.FSharp.Core.FSharpFunc<bool, char> {
      /// <summary>
      /// Stateless singleton shared by every TraceJsonMapper2 call.
      /// </summary>
      internal static readonly global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.BitSymbolFunc Instance = new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.BitSymbolFunc();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BitSymbolFunc() {
      }

      /// <summary>
      /// There is no repeat symbol here, so each sample gives exactly one character and the text
      /// wave has as many characters as there are samples.
      /// </summary>
      public override char Invoke(bool v) {
        return v ? '-' : '_';
      }
    }

    /// <summary>
    /// Maps one Trace to a {"name", "wave"} JSON object and, as a side effect, writes one
    /// plain-text line for that trace into a shared buffer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TraceJsonMapper2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace, global::System.Text.Json.Nodes.JsonNode> {
      /// <summary>
      /// Source of WindowDurationMs, which sets the time span the 81 samples cover.
      /// </summary>
      public global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Chart PanelChart;

      /// <summary>
      /// Shared output buffer; each Invoke appends one line and nothing here clears it, so lines
      /// pile up in the order traces are mapped and the caller reads the buffer afterwards.
      /// </summary>
      public global::System.Text.StringBuilder AsciiOutput;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TraceJsonMapper2(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Chart chart, global::System.Text.StringBuilder ascii) {
        this.PanelChart = chart;
        this.AsciiOutput = ascii;
      }

      /// <summary>
      /// Samples the trace, renders the two waves from the same samples, appends the text line,
      /// then returns the JSON object.
      /// </summary>
      public override global::System.Text.Json.Nodes.JsonNode Invoke(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace t) {
        global::Microsoft.FSharp.Collections.FSharpList<bool> samples;
        // ListCollector appends in order, so the finished list keeps sample 0 first.
        global::Microsoft.FSharp.Core.CompilerServices.ListCollector<bool> collector = default(global::Microsoft.FSharp.Core.CompilerServices.ListCollector<bool>);
        // The time index is an int kept apart from the ulong loop counter so that it can enter the
        // time arithmetic directly.
        int index = 0;
        // 81 iterations cover index 0 to 80, so both the window start and its end are sampled.
        for (ulong step = 0UL; step < 81UL; step = step + 1UL) {
          // With an 800 ms window, index 1 samples at 10 ms, index 40 at 400 ms and index 80 at
          // 800 ms; valueAt gives the trace's bool level at that time.
          collector.Add(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.valueAt(t, index * this.PanelChart.WindowDurationMs / 80));
          index = index + 1;
        }
        // Close finishes the list; the collector is not touched after this.
        samples = collector.Close();
        // The cast is valid because the two-argument closure type derives from the curried
        // FSharpFunc<int, FSharpFunc<bool, char>> that MapIndexed expects; the result has 81
        // characters.
        string wave = new string(global::Microsoft.FSharp.Collections.ArrayModule.OfList<char>(global::Microsoft.FSharp.Collections.ListModule.MapIndexed<bool, char>((global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, char>>)new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.WaveCharFunc(samples), samples)));
        // The text wave, also 81 characters, one '-' or '_' per sample.
        string asciiWave = new string(global::Microsoft.FSharp.Collections.ArrayModule.OfList<char>(global::Microsoft.FSharp.Collections.ListModule.Map<bool, char>((global::Microsoft.FSharp.Core.FSharpFunc<bool, char>)global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.BitSymbolFunc.Instance, samples)));
        // Writes "name | wave" followed by '\n' whatever the platform's newline is, e.g. "CLK |
        // -__…" continuing to 81 symbols.
        this.AsciiOutput.Append(t.NameText).Append(" | ").Append(asciiWave).Append('\n');
        // The JSON carries the digit wave with its '.' repeats, not the dash/underscore text that
        // went to the buffer.
        return global::Melronor.Export.Abstractions.EngineeringCommon.CreateJsonObject(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("name", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(t.NameText, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("wave", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(wave, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty)));
      }
    }

    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal abstract partial class TimingPdfSheetKind : global::System.IEquatable<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind>, global::System.Collections.IStructuralEquatable {
      /// <summary>
      /// Tells trimming to keep the union's fields, properties and nested case types, which the %A
      /// printing used by ToString reads through reflection.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TimingPdfSheetKind() {
      }

      /// <summary>
      /// Builds case 0, the overview sheet, around its list of four-part entries; the UnionCase
      /// index matches the value Tag returns for it.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal static global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind NewPdfOverviewSheet(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, int>> _tocEntries) {
        // The list is stored as given; an empty list is accepted.
        return new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet(_tocEntries);
      }

      /// <summary>
      /// True only when the instance is the PdfOverviewSheet case class.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal bool IsPdfOverviewSheet {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          // A type test, so it holds for the case class and anything derived from it.
          return this is global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet;
        }
      }

      /// <summary>
      /// Builds case 1, the waveform sheet, from a list of panels, each a Chart paired with the
      /// traces drawn on it.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal static global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind NewPdfWaveformSheet(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Chart, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>>> _panels) {
        // The panel list is stored as given; an empty list is accepted.
        return new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet(_panels);
      }

      /// <summary>
      /// True only for the PdfWaveformSheet case class.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal bool IsPdfWaveformSheet {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this is global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet;
        }
      }

      /// <summary>
      /// Builds case 2, the passive summary sheet, from its list of four-part items.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal static global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind NewPdfPassiveSummarySheet(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, int, string>> _passiveItems) {
        // The item list is stored as given; an empty list is accepted.
        return new global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet(_passiveItems);
      }

      /// <summary>
      /// True only for the PdfPassiveSummarySheet case class.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal bool IsPdfPassiveSummarySheet {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return this is global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal int Tag {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          // Passive summary is tested first and waveform second; anything that is neither falls
          // through to 0, so only the three nested case classes give meaningful tags.
          if (this is global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet) {
            return 2;
          } else if (this is global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet) {
            return 1;
          } else {
            return 0;
          }
        }
      }

      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal object __DebugDisplay() {
        // Debugger text uses "%+0.8A", a different format string from the one ToString uses.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString() {
        // "%+A" prints the case name together with its field contents.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Mixes the case's list hash, taken with the supplied comparer, with a value derived from
      /// the tag, so equal lists in different cases usually hash differently.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        // Falls back to 0 when this is null.
        if (this != null) {
          int hash;
          switch (this.Tag) {
            case 1:
              {
                global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet sheet = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet)this;
                hash = 1;
                // With tag 1, (1 << 6) + (1 >> 2) = 64, so the result is -1640531527 + listHash +
                // 64.
                hash = -1640531527 + (((global::System.Collections.IStructuralEquatable)sheet._panels).GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
              }
            case 2:
              {
                global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet sheet = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet)this;
                hash = 2;
                // With tag 2, (2 << 6) + (2 >> 2) = 128 + 0 = 128 is added to the list hash.
                hash = -1640531527 + (((global::System.Collections.IStructuralEquatable)sheet._passiveItems).GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
              }
            default:
              {
                global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet sheet = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet)this;
                hash = 0;
                // With tag 0 both shifts give 0, so the overview hash is -1640531527 + listHash.
                hash = -1640531527 + (((global::System.Collections.IStructuralEquatable)sheet._tocEntries).GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
              }
          }
        }
        // Reached only when the null check fails.
        return 0;
      }

      /// <summary>
      /// The parameterless hash delegates to the comparer overload, passing F#'s generic equality
      /// comparer.
      /// </summary>
      public sealed override int GetHashCode() {
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Comparer-based equality: null equals only null, the tags must match, and then the case's
      /// list is compared through IStructuralEquatable with the caller's comparer.
      /// </summary>
      internal bool Equals(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind obj, global::System.Collections.IEqualityComparer comp) {
        if (this == null) {
          return obj == null;
        } else {
          if (obj != null) {
            // Different cases are never equal even when their lists match, e.g. an overview and a
            // waveform sheet that both hold empty lists.
            if (this.Tag == obj.Tag) {
              switch (this.Tag) {
                case 0:
                  {
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet self = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet)this;
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet other = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet)obj;
                    return ((global::System.Collections.IStructuralEquatable)self._tocEntries).Equals((object)other._tocEntries, comp);
                  }
                case 1:
                  {
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet self = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet)this;
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet other = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet)obj;
                    return ((global::System.Collections.IStructuralEquatable)self._panels).Equals((object)other._panels, comp);
                  }
                default:
                  {
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet self = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet)this;
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet other = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet)obj;
                    return ((global::System.Collections.IStructuralEquatable)self._passiveItems).Equals((object)other._passiveItems, comp);
                  }
              }
            } else
              return false;
          } else
            return false;
        }
      }

      /// <summary>
      /// Objects that are not a TimingPdfSheetKind become null through the as-cast and so compare
      /// unequal to a non-null instance.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        return this.Equals(obj as global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind, comp);
      }

      /// <summary>
      /// Same null, tag and case checks as the comparer overload, but the lists are compared with
      /// F# generic equality in its ER mode rather than with a supplied comparer.
      /// </summary>
      public bool Equals(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind obj) {
        if (this == null) {
          return obj == null;
        } else {
          if (obj != null) {
            if (this.Tag == obj.Tag) {
              switch (this.Tag) {
                case 0:
                  {
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet self = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet)this;
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet other = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheet)obj;
                    // Two overview sheets are equal when their entry lists match element by
                    // element.
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, int>>>(self._tocEntries, other._tocEntries);
                  }
                case 1:
                  {
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet self = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet)this;
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet other = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheet)obj;
                    // Two waveform sheets are equal when their panel lists match pairwise, Chart
                    // and trace list alike.
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Chart, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>>>>(self._panels, other._panels);
                  }
                default:
                  {
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet self = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet)this;
                    global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet other = (global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheet)obj;
                    // Two passive summary sheets are equal when their item lists match element by
                    // element.
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, int, string>>>(self._passiveItems, other._passiveItems);
                  }
              }
            } else
              return false;
          } else
            return false;
        }
      }

      /// <summary>
      /// Routes object equality to the typed overload; anything that is not a TimingPdfSheetKind
      /// compares as unequal.
      /// </summary>
      public sealed override bool Equals(object obj) {
        return this.Equals(obj as global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind);
      }

      /// <summary>
      /// Case 0: a sheet that carries only its list of four-part entries.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfOverviewSheetProxy))]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class PdfOverviewSheet : global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind {
        /// <summary>
        /// Backing field for case 0, read by equality, hashing and the tocEntries property.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, int>> _tocEntries;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PdfOverviewSheet(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, int>> _tocEntries)
          : base() {
          // Stored without copying or checking, so the sheet shares the caller's immutable list.
          this._tocEntries = _tocEntries;
        }

        /// <summary>
        /// Field index 0 of union case 0; returns the stored list unchanged.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, int>> tocEntries {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return this._tocEntries;
          }
        }
      }

      /// <summary>
      /// Case 1: a sheet made of chart panels, each pairing a Chart with the traces that belong to
      /// it.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfWaveformSheetProxy))]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class PdfWaveformSheet : global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind {
        /// <summary>
        /// Backing field for case 1, compared pairwise by equality and hashed as a whole.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Chart, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>>> _panels;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PdfWaveformSheet(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Chart, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>>> _panels)
          : base() {
          // Stored as given; the panel order is kept.
          this._panels = _panels;
        }

        /// <summary>
        /// Field index 0 of union case 1; returns the stored panel list.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Chart, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.Trace>>> panels {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return this._panels;
          }
        }
      }

      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind.PdfPassiveSummarySheetProxy))]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal partial class PdfPassiveSummarySheet : global::Melronor.Export.TimingSafetyDiag.TimingAndHandshakeEmitter.TimingPdfSheetKind {
        /// <summary>
        /// Backing field for case 2, holding its four-part items, read by equality and hashing
        /// through the casts above.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, int, string>> _passiveItems;
      }
    }
  }
}
