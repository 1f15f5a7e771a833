/*
 * Supplies the F# function objects used by the HMI tag exporters: a predicate that picks which
 * global symbols become HMI tags, mappers that turn a symbol into a tag address or a vendor tag
 * row, and several chains of curried wrappers. Each curried wrapper holds the function it was
 * built from. Its Invoke applies one argument to that function and wraps the partial result in the
 * next wrapper, so supplying arguments one at a time walks down the chain. The filter, the Siemens
 * row mapper and the alarm source mapper keep no state and expose one shared instance. The two
 * lookup mappers each capture a name-to-address map passed in at construction.
 */
namespace Melronor.Export.HmiScada;

using System;
using Melronor.Export.Abstractions;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class VendorHmiTagExporters
{
    /// <summary>
    /// First argument of a four-string curried function; after this call the remaining three
    /// strings go to a TripleStringCurryAdapter.
    /// </summary>
    [Serializable]
    internal sealed class CurryString3Stage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        /// <summary>
        /// The curried function still waiting for all four of its strings; it is set once in the
        /// constructor and never replaced here.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> CapturedFunction;

        internal CurryString3Stage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            // The captured function is invoked again on every call, so the same wrapper can be
            // partially applied many times without affecting earlier results.
            var next = CapturedFunction.Invoke(value);
            // Wrapping keeps the result inside this family of closure types instead of handing
            // back the raw partial function.
            return new TripleStringCurryAdapter(next);
        }
    }

    /// <summary>
    /// Handles five curried strings by peeling off one and handing the rest to CurryString3Stage.
    /// </summary>
    [Serializable]
    internal sealed class CurryString4Stage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> CapturedFunction;

        internal CurryString4Stage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        /// <summary>
        /// Each call allocates a fresh CurryString3Stage around the partial result; nothing is
        /// cached between calls.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new CurryString3Stage(next);
        }
    }

    /// <summary>
    /// Entry point of a curried chain taking an int and then five strings; the int is applied
    /// first, and the strings pass through CurryString4Stage, CurryString3Stage and
    /// TripleStringCurryAdapter in that order.
    /// </summary>
    [Serializable]
    internal sealed class AlarmCsvRowFormatter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> CapturedFunction;

        internal AlarmCsvRowFormatter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        /// <summary>
        /// Applying the int yields a five-string function, which is exactly the shape
        /// CurryString4Stage wraps.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(int value)
        {
            var next = CapturedFunction.Invoke(value);
            return new CurryString4Stage(next);
        }
    }

    /// <summary>
    /// Predicate over global symbols that decides which ones are exported as HMI tags.
    /// </summary>
    [Serializable]
    internal sealed class HmiGlobalFilters : FSharpFunc<VendorGlobalSym, bool>
    {
        internal HmiGlobalFilters()
        {
        }

        /// <summary>
        /// All three conditions must hold: the binding is not explicit hardware, the symbol is
        /// flagged as an HMI tag, and it is not a physical output. For example, a symbol with
        /// IsHmiTag true and a non-hardware binding passes, but the same symbol with
        /// IsPhysicalOutput true is rejected.
        /// </summary>
        public override bool Invoke(VendorGlobalSym g)
        {
            // Evaluation short-circuits left to right, so IsHmiTag and IsPhysicalOutput are only
            // read when the binding is not explicit hardware.
            if (!g.Binding.IsExplicitHardware && g.IsHmiTag && !g.IsPhysicalOutput)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The predicate holds no state, so callers can share this single instance instead of
        /// allocating one.
        /// </summary>
        internal static readonly HmiGlobalFilters SharedInstance = new HmiGlobalFilters();
    }

    /// <summary>
    /// Last stage of the MultilingualItemPrinter chain: it applies the final string and returns the
    /// finished text.
    /// </summary>
    [Serializable]
    internal sealed class StringTail1 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> CapturedFunction;

        internal StringTail1(FSharpFunc<string, string> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        /// <summary>
        /// A plain pass-through; the result is whatever the captured one-argument function returns.
        /// </summary>
        public override string Invoke(string value)
        {
            return CapturedFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string curried printer; the first string is applied here and the second through
    /// StringTail1.
    /// </summary>
    [Serializable]
    internal sealed class MultilingualItemPrinter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunction;

        internal MultilingualItemPrinter(FSharpFunc<string, FSharpFunc<string, string>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            // Only the first string is consumed at this point; the returned function still needs
            // the second one.
            var next = CapturedFunction.Invoke(value);
            return new StringTail1(next);
        }
    }

    /// <summary>
    /// Builds a Siemens WinCC row whose address is the symbol name inside the data block, for
    /// example a name Pump1Run gives DB_MELRONOR_HMI.Pump1Run.
    /// </summary>
    [Serializable]
    internal sealed class HmiTagRowMappers : FSharpFunc<VendorGlobalSym, HmiTagRow>
    {
        internal HmiTagRowMappers()
        {
        }

        public override HmiTagRow Invoke(VendorGlobalSym g)
        {
            // The target id and the file name passed to row label this row for the Siemens WinCC
            // output. The address prefix here matches the one AlarmSourceFilters produces, so the
            // two must change together.
            return row("siemens-wincc", "siemens_wincc_hmi_tags.xml", g, $"DB_MELRONOR_HMI.{g.Name}");
        }

        /// <summary>
        /// The mapper is stateless, so one shared instance is enough.
        /// </summary>
        internal static readonly HmiTagRowMappers SharedInstance = new HmiTagRowMappers();
    }

    /// <summary>
    /// Despite returning a string rather than a bool, this maps a symbol to its data-block address
    /// for use as an alarm source.
    /// </summary>
    [Serializable]
    internal sealed class AlarmSourceFilters : FSharpFunc<VendorGlobalSym, string>
    {
        internal AlarmSourceFilters()
        {
        }

        /// <summary>
        /// This builds the same address text as HmiTagRowMappers, so alarm sources and WinCC tag
        /// rows refer to the same member.
        /// </summary>
        public override string Invoke(VendorGlobalSym g)
        {
            return $"DB_MELRONOR_HMI.{g.Name}";
        }

        internal static readonly AlarmSourceFilters SharedInstance = new AlarmSourceFilters();
    }

    /// <summary>
    /// Final stage of the AlarmNamePrinter chain, forwarding the last string to the captured
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class StringTail2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> CapturedFunction;

        internal StringTail2(FSharpFunc<string, string> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override string Invoke(string value)
        {
            return CapturedFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Curried printer taking an int followed by one string; the int is applied first.
    /// </summary>
    [Serializable]
    internal sealed class AlarmNamePrinter : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> CapturedFunction;

        internal AlarmNamePrinter(FSharpFunc<int, FSharpFunc<string, string>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        /// <summary>
        /// The partial result after the int is a string-to-string function, wrapped in StringTail2
        /// for the last step.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringTail2(next);
        }
    }

    /// <summary>
    /// Resolves a symbol's tag address through LookupTagAddress using the map captured at
    /// construction.
    /// </summary>
    [Serializable]
    internal sealed class AddressLookupMapper : FSharpFunc<VendorGlobalSym, string>
    {
        /// <summary>
        /// Name-to-address map shared by every call of this instance; it is only read here, never
        /// changed.
        /// </summary>
        public FSharpMap<string, string> addrByName;

        internal AddressLookupMapper(FSharpMap<string, string> addrByName)
        {
            this.addrByName = addrByName;
        }

        /// <summary>
        /// The map and the symbol are passed to LookupTagAddress as they are, so every lookup rule
        /// lives in that method.
        /// </summary>
        public override string Invoke(VendorGlobalSym g)
        {
            return LookupTagAddress(addrByName, g);
        }
    }

    /// <summary>
    /// Last link of the six-string chain that begins at IntStage6; it applies the sixth string.
    /// </summary>
    [Serializable]
    internal sealed class StringTail6 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> CapturedFunction;

        internal StringTail6(FSharpFunc<string, string> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override string Invoke(string value)
        {
            return CapturedFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Takes the fifth of six strings and leaves the sixth for StringTail6.
    /// </summary>
    [Serializable]
    internal sealed class StringStage5 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunction;

        internal StringStage5(FSharpFunc<string, FSharpFunc<string, string>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringTail6(next);
        }
    }

    /// <summary>
    /// Takes the fourth of six strings and hands the remaining two to StringStage5.
    /// </summary>
    [Serializable]
    internal sealed class StringStage4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> CapturedFunction;

        internal StringStage4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringStage5(next);
        }
    }

    /// <summary>
    /// Takes the third of six strings and hands the remaining three to StringStage4.
    /// </summary>
    [Serializable]
    internal sealed class StringStage3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> CapturedFunction;

        internal StringStage3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringStage4(next);
        }
    }

    /// <summary>
    /// Takes the second of six strings and hands the remaining four to StringStage3.
    /// </summary>
    [Serializable]
    internal sealed class StringStage5Curried : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> CapturedFunction;

        internal StringStage5Curried(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringStage3(next);
        }
    }

    /// <summary>
    /// Despite its name, this chain head takes six strings and no int, in the order IntStage6,
    /// StringStage5Curried, StringStage3, StringStage4, StringStage5 and StringTail6. The digits in
    /// these names do not count the arguments still pending.
    /// </summary>
    [Serializable]
    internal sealed class IntStage6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> CapturedFunction;

        internal IntStage6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        /// <summary>
        /// Applying the first string leaves a five-string function, which StringStage5Curried
        /// accepts.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringStage5Curried(next);
        }
    }

    /// <summary>
    /// Builds a Mitsubishi GOT2000 row whose address comes from the captured map, unlike the
    /// Siemens mapper, which builds its address from the symbol name.
    /// </summary>
    [Serializable]
    internal sealed class HmiTagRowMapper : FSharpFunc<VendorGlobalSym, HmiTagRow>
    {
        public FSharpMap<string, string> addrByName;

        internal HmiTagRowMapper(FSharpMap<string, string> addrByName)
        {
            this.addrByName = addrByName;
        }

        /// <summary>
        /// The address is resolved through LookupTagAddress, the same route AddressLookupMapper
        /// uses, so both stay consistent for the same map.
        /// </summary>
        public override HmiTagRow Invoke(VendorGlobalSym g)
        {
            return row("mitsubishi-got2000", "mitsubishi_got2000_tags.csv", g, LookupTagAddress(addrByName, g));
        }
    }

    /// <summary>
    /// Final stage of the five-string chain that starts at StringStage2Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringTail6Alt : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> CapturedFunction;

        internal StringTail6Alt(FSharpFunc<string, string> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override string Invoke(string value)
        {
            return CapturedFunction.Invoke(value);
        }
    }

    /// <summary>
    /// Takes the fourth of five strings and leaves the fifth for StringTail6Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringStage5Alt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunction;

        internal StringStage5Alt(FSharpFunc<string, FSharpFunc<string, string>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringTail6Alt(next);
        }
    }

    /// <summary>
    /// Takes the third of five strings and hands the remaining two to StringStage5Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringStage4Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> CapturedFunction;

        internal StringStage4Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringStage5Alt(next);
        }
    }

    /// <summary>
    /// Takes the second of five strings and hands the remaining three to StringStage4Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringStage3Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> CapturedFunction;

        internal StringStage3Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringStage4Alt(next);
        }
    }

    /// <summary>
    /// Head of a five-string chain that runs through StringStage3Alt, StringStage4Alt,
    /// StringStage5Alt and StringTail6Alt in turn.
    /// </summary>
    [Serializable]
    internal sealed class StringStage2Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> CapturedFunction;

        internal StringStage2Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
        {
            var next = CapturedFunction.Invoke(value);
            return new StringStage3Alt(next);
        }
    }

    [Serializable]
    internal sealed partial class IntStage6Alt : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        /// <summary>
        /// Curried function taking an int and then five strings; once the int is applied, the
        /// remaining five-string shape is the one StringStage2Alt wraps.
        /// </summary>
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> CapturedFunction;

        /// <summary>
        /// Only stores the function; no argument is applied at construction.
        /// </summary>
        internal IntStage6Alt(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> capturedFunction)
        {
            CapturedFunction = capturedFunction;
        }
    }
}
