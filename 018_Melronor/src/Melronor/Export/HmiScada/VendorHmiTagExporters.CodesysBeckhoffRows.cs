/*
 * Builds the per-symbol HMI export data for two PLC targets: a GVL_MELRONOR symbol path under
 * Application or PLC1, an HmiTagRow from the shared row helper, a JSON tag object for the PLC1
 * target, and a JSON alarm object numbered from its index. Each of these classes is a function
 * object whose Invoke takes a VendorGlobalSym, or an index and an AlarmSource, and keeps no state,
 * so one static instance per class is reused. The remaining classes wrap curried string functions:
 * each Invoke takes one string and returns the next wrapper around the partial result, so callers
 * apply the strings in order until a plain string comes back.
 */
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Ir;
namespace Melronor.Export.HmiScada;
public static partial class VendorHmiTagExporters {

    /// <summary>
    /// Wraps a function that takes eight strings one at a time and then yields a string. Invoke
    /// adds no behavior of its own, so the function it returns still expects seven more strings
    /// before producing the result.
    /// </summary>
    [System.Serializable]
    internal sealed class SevenArgCurryHead : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>
    {
        /// <summary>
        /// The wrapped function, set once by the constructor and read on every Invoke; a null here
        /// only surfaces as a NullReferenceException on the first Invoke. The attribute hides it
        /// from debugger variable windows, so inspect it through the value Invoke returns.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SevenArgCurryHead(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// The string goes to Inner unchanged, so for strings a through h, this.Invoke(a) is
        /// Inner.Invoke(a), and the caller must then apply b through h in turn to reach the final
        /// string.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> next = this.Inner.Invoke(value);
            // Accepts the second of the eight strings; the partial result takes the rest.
            return next;
        }
    }

    /// <summary>
    /// Turns a symbol into its Application-qualified path. It has no fields, so the shared Default
    /// instance gives the same output for the same symbol on every call.
    /// </summary>
    [System.Serializable]
    internal sealed class GvlPrefixedNameFunc : Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.VendorGlobalSym, string>
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GvlPrefixedNameFunc() : base()
        {
        }

        public override string Invoke(Melronor.Codegen.VendorGlobalSym g)
        {
            // The symbol path is built by plain interpolation, so a name that is empty or contains
            // dots goes into the path unchecked, e.g. a name Pump1 gives
            // Application.GVL_MELRONOR.Pump1.
            return $"Application.GVL_MELRONOR.{g.Name}";
        }

        /// <summary>
        /// One shared instance is enough because Invoke depends only on its argument.
        /// </summary>
        internal static readonly VendorHmiTagExporters.GvlPrefixedNameFunc Default = new VendorHmiTagExporters.GvlPrefixedNameFunc();
    }

    /// <summary>
    /// Builds the export row for the codesys-webvisu target by handing row the vendor key, the CSV
    /// file name, the symbol itself and its Application-qualified path; which columns come from the
    /// symbol and which from the path is decided inside row.
    /// </summary>
    [System.Serializable]
    internal sealed class CodesysWebvisuRowFunc : Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.VendorGlobalSym, HmiTagRow>
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CodesysWebvisuRowFunc() : base()
        {
        }

        public override HmiTagRow Invoke(Melronor.Codegen.VendorGlobalSym g)
        {
            // The row carries the vendor key and file name used for this export; the symbol string
            // here must stay in step with GvlPrefixedNameFunc, which builds the same
            // Application.GVL_MELRONOR prefix on its own.
            return VendorHmiTagExporters.row("codesys-webvisu", "codesys_webvisu_hmi_tags.csv", g,
                $"Application.GVL_MELRONOR.{g.Name}");
        }

        /// <summary>
        /// Stateless, so one instance serves every symbol.
        /// </summary>
        internal static readonly VendorHmiTagExporters.CodesysWebvisuRowFunc Default = new VendorHmiTagExporters.CodesysWebvisuRowFunc();
    }

    /// <summary>
    /// Last link of the chain that AlarmCsvRowWriter starts: it holds the one-string function left
    /// after five strings have been applied, and its Invoke returns the final string.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPassAdapterOne : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringPassAdapterOne(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applying the sixth string here ends the chain; the returned string is whatever the
        /// original six-string function yields for the six strings given so far.
        /// </summary>
        public override string Invoke(string value)
        {
            return this.Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Holds a function of two strings. Applying one string yields a one-string function that is
    /// then wrapped in StringPassAdapterOne, so the final result equals calling Inner with both
    /// strings directly.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryFive : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryFive(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// A new StringPassAdapterOne is allocated per call, so the same StringCurryFive can be
        /// applied to different strings without the partial results affecting each other.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringPassAdapterOne(next);
        }
    }

    /// <summary>
    /// Holds a function of three strings; Invoke applies one and passes the two-string remainder on
    /// to a new StringCurryFive.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryFour : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryFour(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// For strings x, y, z: Invoke(x) gives StringCurryFive(Inner(x)), then Invoke(y) on that
        /// gives StringPassAdapterOne(Inner(x)(y)), and Invoke(z) returns Inner(x)(y)(z).
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringCurryFive(next);
        }
    }

    /// <summary>
    /// Holds a function of four strings; Invoke applies one and passes the three-string remainder
    /// on to a new StringCurryFour.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryThree : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryThree(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringCurryFour(next);
        }
    }

    /// <summary>
    /// Holds a function of five strings; Invoke applies one and passes the four-string remainder on
    /// to a new StringCurryThree.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryTwo : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryTwo(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> inner)
        {
            this.Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringCurryThree(next);
        }
    }

    /// <summary>
    /// Head of a chain that takes six strings one per Invoke, passing through StringCurryTwo,
    /// StringCurryThree, StringCurryFour, StringCurryFive and StringPassAdapterOne. Each link
    /// applies one string to its Inner and wraps the partial result in the next link, so the
    /// outcome is the same as applying the six strings to Inner directly.
    /// </summary>
    [System.Serializable]
    internal sealed class AlarmCsvRowWriter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>
    {
        /// <summary>
        /// The six-string function the chain ends up calling; none of the chain's classes reassign
        /// Inner after construction, so a partly applied chain can be kept and applied again.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal AlarmCsvRowWriter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Trace for strings s1 to s6: Invoke(s1) returns StringCurryTwo(Inner(s1)), and each later
        /// Invoke wraps the next partial result one link deeper, until
        /// StringPassAdapterOne.Invoke(s6) returns Inner(s1)(s2)(s3)(s4)(s5)(s6). Every step
        /// allocates one new wrapper.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringCurryTwo(next);
        }
    }

    /// <summary>
    /// Last link of the Alt chain that StringCurryOneAlt starts; like StringPassAdapterOne, it
    /// returns the wrapped function's result for the sixth string unchanged.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPassAdapterTwo : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringPassAdapterTwo(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// The returned string is the final result of the six-string function for all strings
        /// applied so far.
        /// </summary>
        public override string Invoke(string value)
        {
            return this.Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Holds a function of two strings; Invoke applies one and wraps the remainder in a new
    /// StringPassAdapterTwo, ending the Alt chain.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryFiveAlt : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryFiveAlt(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringPassAdapterTwo(next);
        }
    }

    /// <summary>
    /// Holds a function of three strings; Invoke applies one and passes the remainder on to a new
    /// StringCurryFiveAlt.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryFourAlt : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryFourAlt(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringCurryFiveAlt(next);
        }
    }

    /// <summary>
    /// Holds a function of four strings; Invoke applies one and passes the remainder on to a new
    /// StringCurryFourAlt.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryThreeAlt : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryThreeAlt(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringCurryFourAlt(next);
        }
    }

    /// <summary>
    /// Holds a function of five strings; Invoke applies one and passes the remainder on to a new
    /// StringCurryThreeAlt.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryTwoAlt : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryTwoAlt(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> inner)
        {
            this.Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringCurryThreeAlt(next);
        }
    }

    /// <summary>
    /// Head of the Alt chain: the same one-string-per-Invoke pattern as AlarmCsvRowWriter, but
    /// through StringCurryTwoAlt, ThreeAlt, FourAlt, FiveAlt and StringPassAdapterTwo. The two
    /// chains share no classes, so editing one link changes only its own chain.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurryOneAlt : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurryOneAlt(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Invoke(s1) returns StringCurryTwoAlt(Inner(s1)); after five more calls
        /// StringPassAdapterTwo returns Inner(s1) through Inner(...)(s6).
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Invoke(string value)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> next = this.Inner.Invoke(value);
            return new VendorHmiTagExporters.StringCurryTwoAlt(next);
        }
    }

    /// <summary>
    /// Turns a symbol into its PLC1-qualified path; it keeps no state, so the shared Default
    /// instance is reused.
    /// </summary>
    [System.Serializable]
    internal sealed class GvlPrefixedNameFuncPlc1 : Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.VendorGlobalSym, string>
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GvlPrefixedNameFuncPlc1() : base()
        {
        }

        public override string Invoke(Melronor.Codegen.VendorGlobalSym g)
        {
            // This target uses the PLC1 prefix instead of Application, e.g. a name Pump1 gives
            // PLC1.GVL_MELRONOR.Pump1.
            return $"PLC1.GVL_MELRONOR.{g.Name}";
        }

        internal static readonly VendorHmiTagExporters.GvlPrefixedNameFuncPlc1 Default = new VendorHmiTagExporters.GvlPrefixedNameFuncPlc1();
    }

    /// <summary>
    /// Builds the export row for the beckhoff-tchmi target from the vendor key, the CSV file name,
    /// the symbol and its PLC1-qualified path, which row combines into the HmiTagRow.
    /// </summary>
    [System.Serializable]
    internal sealed class BeckhoffTchmiRowFunc : Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.VendorGlobalSym, HmiTagRow>
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BeckhoffTchmiRowFunc() : base()
        {
        }

        public override HmiTagRow Invoke(Melronor.Codegen.VendorGlobalSym g)
        {
            // The symbol must match GvlPrefixedNameFuncPlc1 and the symbol field in
            // JsonTagProjector, which all repeat the PLC1.GVL_MELRONOR prefix separately.
            return VendorHmiTagExporters.row("beckhoff-tchmi", "beckhoff_tchmi_tags.csv", g,
                $"PLC1.GVL_MELRONOR.{g.Name}");
        }

        /// <summary>
        /// Stateless, so one instance serves every symbol.
        /// </summary>
        internal static readonly VendorHmiTagExporters.BeckhoffTchmiRowFunc Default = new VendorHmiTagExporters.BeckhoffTchmiRowFunc();
    }

    /// <summary>
    /// Projects one symbol into a JSON tag object for the PLC1 target, with a TCHMI_-prefixed name,
    /// the PLC1-qualified symbol path, the fixed domain ADS, adsPort 851, the data type mapped by
    /// twincatDataType, an access mode, and the category and comment copied as text.
    /// </summary>
    [System.Serializable]
    internal sealed class JsonTagProjector : Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.VendorGlobalSym, JsonObject>
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal JsonTagProjector() : base()
        {
        }

        /// <summary>
        /// accessMode is ReadWrite only when HmiAccess equals "RW" under ordinal, case-sensitive
        /// comparison; "rw", "R", an empty string or null all give ReadOnly. For a symbol named
        /// Pump1, name is TCHMI_Pump1 and symbol is PLC1.GVL_MELRONOR.Pump1.
        /// </summary>
        public override JsonObject Invoke(Melronor.Codegen.VendorGlobalSym g) =>
            HmiScadaCommon.jsonObject(Microsoft.FSharp.Collections.ListModule.OfArray(new[] {
                new System.Tuple<string, JsonNode>("name", HmiScadaCommon.textNode($"TCHMI_{g.Name}")),   // reuse TcHmi alias for parity
                new System.Tuple<string, JsonNode>("symbol",   HmiScadaCommon.textNode($"PLC1.GVL_MELRONOR.{g.Name}")),
                new System.Tuple<string, JsonNode>("domain",   HmiScadaCommon.textNode("ADS")),
                new System.Tuple<string, JsonNode>("adsPort",  (JsonNode)JsonValue.Create(851)),
                new System.Tuple<string, JsonNode>("dataType", HmiScadaCommon.textNode(VendorHmiTagExporters.twincatDataType(g.DataType))),
                new System.Tuple<string, JsonNode>("accessMode", HmiScadaCommon.textNode(string.Equals(g.HmiAccess, "RW") ? "ReadWrite" : "ReadOnly")),
                new System.Tuple<string, JsonNode>("category", HmiScadaCommon.textNode(g.HmiCategory)),
                new System.Tuple<string, JsonNode>("comment",  HmiScadaCommon.textNode(g.Comment)) }));

        /// <summary>
        /// Stateless, so one shared instance projects every symbol.
        /// </summary>
        internal static readonly VendorHmiTagExporters.JsonTagProjector Default = new VendorHmiTagExporters.JsonTagProjector();
    }

    [System.Serializable]
    internal sealed partial class AlarmJsonBuilder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, VendorHmiTagExporters.AlarmSource, JsonObject>
    {
        /// <summary>
        /// The two-argument function base lets callers pass the index and the alarm in one Invoke
        /// call instead of applying them one at a time. The alarm's address, group, messages and
        /// recovery guides are copied into the object as text without checks.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal AlarmJsonBuilder() : base()
        {
        }

        /// <summary>
        /// One TcHMI alarm per source, numbered from ALM_001 like the other vendors' alarm files;
        /// the symbol is the PLC1-qualified ADS path.
        /// </summary>
        public override JsonObject Invoke(int index, VendorHmiTagExporters.AlarmSource alarm) =>
            HmiScadaCommon.jsonObject(Microsoft.FSharp.Collections.ListModule.OfArray(new[] {
                new System.Tuple<string, JsonNode>("id", HmiScadaCommon.textNode($"ALM_{index + 1:D3}")),
                new System.Tuple<string, JsonNode>("symbol", HmiScadaCommon.textNode(alarm.address)),
                new System.Tuple<string, JsonNode>("group", HmiScadaCommon.textNode(alarm.group)),
                new System.Tuple<string, JsonNode>("messageKo", HmiScadaCommon.textNode(alarm.messageKo)),
                new System.Tuple<string, JsonNode>("messageEn", HmiScadaCommon.textNode(alarm.messageEn)),
                new System.Tuple<string, JsonNode>("recoveryGuideKo", HmiScadaCommon.textNode(alarm.recoveryGuideKo)),
                new System.Tuple<string, JsonNode>("recoveryGuideEn", HmiScadaCommon.textNode(alarm.recoveryGuideEn)) }));

        /// <summary>
        /// Shared instance; the id is formatted with at least three digits, so index 0 gives
        /// ALM_001, index 41 gives ALM_042, and index 999 gives ALM_1000 rather than being cut to
        /// three digits.
        /// </summary>
        internal static readonly VendorHmiTagExporters.AlarmJsonBuilder Instance = new VendorHmiTagExporters.AlarmJsonBuilder();
    }
}
