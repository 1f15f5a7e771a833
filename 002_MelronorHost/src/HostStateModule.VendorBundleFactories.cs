/*
 * Provides the function objects used by the host state module: adapters that split curried string
 * functions into one-argument stages, a formatter, selectors that pull the message from an export
 * diagnostic, deferred bundle builders for each PLC vendor export, and predicates over (string,
 * string, string) triples. Each class derives from FSharpFunc and does its work in Invoke, so F#
 * list and printf helpers can call it like any other function value. All vendor builders except
 * the LS XGI one read a shared Lazy<VendorUserFbProgram>, so the vendor program is computed on the
 * first Value access and reused by every later builder. The triple predicates look only at the
 * second element, matching it against an allowed-key set, one exact name, or a list of explicitly
 * listed items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors.BeckhoffTwincat;
using Melronor.Export.PlcVendors.CodesysV3;
using Melronor.Export.PlcVendors.LsXgi;
using Melronor.Export.PlcVendors.MitsubishiGxw3;
using Melronor.Export.PlcVendors.OmronSysmac;
using Melronor.Export.PlcVendors.RockwellL5x;
using Melronor.Export.PlcVendors.SiemensTia;
using Melronor.Ir;

namespace Melronor.Host;

public static partial class HostStateModule
{
    /// <summary>
    /// Takes the first string of a two-argument curried function, applies the wrapped function to
    /// it, and returns the partial result wrapped in StringFuncRelay2, which receives the second
    /// string; LabelWithItemsFormatter uses it to apply its two-slot format.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// The two-argument curried function being split; hidden from the debugger's variable view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerPartialFn;

        [DebuggerNonUserCode]
        internal CurriedStringAdapter(FSharpFunc<string, FSharpFunc<string, string>> clo1) =>
            this.InnerPartialFn = clo1;

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = InnerPartialFn.Invoke(arg10);
            return new StringFuncRelay2(a);
        }
    }

    /// <summary>
    /// Turns a (label, items) pair into "label (item1, item2, ...)". For example ("Pump", ["in";
    /// "out"]) becomes "Pump (in, out)", and an empty item list gives "Pump ()" because joining
    /// nothing yields an empty string.
    /// </summary>
    [Serializable]
    internal sealed class LabelWithItemsFormatter : FSharpFunc<Tuple<string, FSharpList<string>>, string>
    {
        [DebuggerNonUserCode]
        internal LabelWithItemsFormatter()
        {
        }

        public override string Invoke(Tuple<string, FSharpList<string>> tupledArg)
        {
            string a = tupledArg.Item1;
            FSharpList<string> b = tupledArg.Item2;
            // Builds a curried printf function for the "%s (%s)" format; a new one is built on
            // every call, so nothing is shared between calls.
            FSharpFunc<string, FSharpFunc<string, string>> c = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
            // InvokeFast supplies both arguments in one call: the label fills the first slot and
            // the items, joined with ", ", fill the second.
            return FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new CurriedStringAdapter(c), a, StringModule.Concat(", ", (IEnumerable<string>)b));
        }

        /// <summary>
        /// The formatter holds no state, so a single shared instance serves every caller.
        /// </summary>
        internal static readonly LabelWithItemsFormatter SharedInstance = new HostStateModule.LabelWithItemsFormatter();
    }

    /// <summary>
    /// Passes a single string straight to the wrapped function and returns its result unchanged; it
    /// is the second stage produced by CurriedStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder3 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerStringFn;

        [DebuggerNonUserCode]
        internal StringFuncForwarder3(FSharpFunc<string, string> clo2) =>
            this.InnerStringFn = clo2;

        public override string Invoke(string arg20) =>
            InnerStringFn.Invoke(arg20);
    }

    /// <summary>
    /// Same two-stage split as CurriedStringAdapter, but the partial result is wrapped in
    /// StringFuncForwarder3.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerCurriedFn;

        [DebuggerNonUserCode]
        internal CurriedStringWrapper(FSharpFunc<string, FSharpFunc<string, string>> clo1) =>
            this.InnerCurriedFn = clo1;

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = InnerCurriedFn.Invoke(arg10);
            return new StringFuncForwarder3(a);
        }
    }

    /// <summary>
    /// Projects an export diagnostic to its message text, for mapping a diagnostic list to strings;
    /// it holds no state, so the shared instance below is used instead of new objects.
    /// </summary>
    [Serializable]
    internal sealed class DiagnosticMessageSelector2 : FSharpFunc<ExportDiagnostic, string>
    {
        [DebuggerNonUserCode]
        internal DiagnosticMessageSelector2()
        {
        }

        public override string Invoke(ExportDiagnostic d) =>
            d.Message;

        internal static readonly DiagnosticMessageSelector2 SharedMessageSelector = new HostStateModule.DiagnosticMessageSelector2();
    }

    /// <summary>
    /// Defers building the LS XGI user function block bundle until Invoke is called. Unlike the
    /// other vendor builders, it works from the SDF document and the IR directly rather than the
    /// shared vendor program, and nothing is cached, so every Invoke runs generate again.
    /// </summary>
    [Serializable]
    internal sealed class LsXgiBundleFactory : FSharpFunc<Unit, XgiUserFbBundle>
    {
        public SdfDocument sdf;
        public ControlProjectIr ir;

        [DebuggerNonUserCode]
        internal LsXgiBundleFactory(SdfDocument sdf, ControlProjectIr ir)
        {
            this.sdf = sdf;
            this.ir = ir;
        }

        public override XgiUserFbBundle Invoke(Unit unitVar) =>
            XgiUserFbEmitter.generate(sdf, ir);
    }

    /// <summary>
    /// Defers the Siemens TIA bundle render. Reading vendorProg.Value computes the shared vendor
    /// program on first access and reuses it after that; this renderer receives only the project
    /// name, not the scan period.
    /// </summary>
    [Serializable]
    internal sealed class SiemensTiaBundleFactory : FSharpFunc<Unit, TiaUserFbBundle>
    {
        public ControlProjectIr ir;
        public Lazy<VendorUserFbProgram> vendorProg;

        [DebuggerNonUserCode]
        internal SiemensTiaBundleFactory(ControlProjectIr ir, Lazy<VendorUserFbProgram> vendorProg)
        {
            this.ir = ir;
            this.vendorProg = vendorProg;
        }

        /// <summary>
        /// The unit argument is ignored; it only delays the work until the caller asks for the
        /// bundle.
        /// </summary>
        public override TiaUserFbBundle Invoke(Unit unitVar) =>
            TiaUserFbEmitter.renderBundle(vendorProg.Value, ir.ProjectName);
    }

    /// <summary>
    /// Defers the Mitsubishi GX Works3 bundle render, passing the shared vendor program together
    /// with the IR's scan period in milliseconds and its project name.
    /// </summary>
    [Serializable]
    internal sealed class MitsubishiGxw3BundleFactory : FSharpFunc<Unit, Gxw3UserFbBundle>
    {
        public ControlProjectIr ir;
        public Lazy<VendorUserFbProgram> vendorProg;

        [DebuggerNonUserCode]
        internal MitsubishiGxw3BundleFactory(ControlProjectIr ir, Lazy<VendorUserFbProgram> vendorProg)
        {
            this.ir = ir;
            this.vendorProg = vendorProg;
        }

        public override Gxw3UserFbBundle Invoke(Unit unitVar) =>
            MitsubishiGxw3Emitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName);
    }

    /// <summary>
    /// Defers the Rockwell L5X add-on instruction bundle render with the same three inputs as the
    /// Mitsubishi builder: shared vendor program, scan period, and project name.
    /// </summary>
    [Serializable]
    internal sealed class RockwellL5xBundleFactory : FSharpFunc<Unit, RockwellL5xAoiBundle>
    {
        public ControlProjectIr ir;
        public Lazy<VendorUserFbProgram> vendorProg;

        [DebuggerNonUserCode]
        internal RockwellL5xBundleFactory(ControlProjectIr ir, Lazy<VendorUserFbProgram> vendorProg)
        {
            this.ir = ir;
            this.vendorProg = vendorProg;
        }

        public override RockwellL5xAoiBundle Invoke(Unit unitVar) =>
            RockwellL5xAoiEmitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName);
    }

    /// <summary>
    /// Defers the Omron Sysmac bundle render from the shared vendor program, scan period, and
    /// project name.
    /// </summary>
    [Serializable]
    internal sealed class OmronSysmacBundleFactory : FSharpFunc<Unit, OmronSysmacBundle>
    {
        public ControlProjectIr ir;
        public Lazy<VendorUserFbProgram> vendorProg;

        [DebuggerNonUserCode]
        internal OmronSysmacBundleFactory(ControlProjectIr ir, Lazy<VendorUserFbProgram> vendorProg)
        {
            this.ir = ir;
            this.vendorProg = vendorProg;
        }

        public override OmronSysmacBundle Invoke(Unit unitVar) =>
            OmronSysmacEmitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName);
    }

    /// <summary>
    /// Defers the CODESYS V3 user function block bundle render from the shared vendor program, scan
    /// period, and project name.
    /// </summary>
    [Serializable]
    internal sealed class CodesysBundleFactory : FSharpFunc<Unit, CodesysUserFbBundle>
    {
        public ControlProjectIr ir;
        public Lazy<VendorUserFbProgram> vendorProg;

        [DebuggerNonUserCode]
        internal CodesysBundleFactory(ControlProjectIr ir, Lazy<VendorUserFbProgram> vendorProg)
        {
            this.ir = ir;
            this.vendorProg = vendorProg;
        }

        public override CodesysUserFbBundle Invoke(Unit unitVar) =>
            CodesysUserFbEmitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName);
    }

    /// <summary>
    /// Defers the Beckhoff TwinCAT bundle render from the shared vendor program, scan period, and
    /// project name.
    /// </summary>
    [Serializable]
    internal sealed class BeckhoffTwincatBundleFactory : FSharpFunc<Unit, BeckhoffTwincatBundle>
    {
        public ControlProjectIr ir;
        public Lazy<VendorUserFbProgram> vendorProg;

        [DebuggerNonUserCode]
        internal BeckhoffTwincatBundleFactory(ControlProjectIr ir, Lazy<VendorUserFbProgram> vendorProg)
        {
            this.ir = ir;
            this.vendorProg = vendorProg;
        }

        public override BeckhoffTwincatBundle Invoke(Unit unitVar) =>
            BeckhoffTwincatEmitter.renderBundle(vendorProg.Value, ir.ScanPeriodMs, ir.ProjectName);
    }

    /// <summary>
    /// Final stage for CurriedStringAdapter and CurriedStringRelay: forwards the second string to
    /// the partially applied function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncRelay2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerRelayFn;

        [DebuggerNonUserCode]
        internal StringFuncRelay2(FSharpFunc<string, string> clo2) =>
            this.InnerRelayFn = clo2;

        public override string Invoke(string arg20) =>
            InnerRelayFn.Invoke(arg20);
    }

    /// <summary>
    /// Two-stage split that, like CurriedStringAdapter, hands the partial result to
    /// StringFuncRelay2.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringRelay : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerRelayCurried;

        [DebuggerNonUserCode]
        internal CurriedStringRelay(FSharpFunc<string, FSharpFunc<string, string>> clo1) =>
            this.InnerRelayCurried = clo1;

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = InnerRelayCurried.Invoke(arg10);
            return new StringFuncRelay2(a);
        }
    }

    /// <summary>
    /// Last stage of the five-argument chain: it applies the fifth string and returns the wrapped
    /// function's result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncTail : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerTailFn;

        [DebuggerNonUserCode]
        internal StringFuncTail(FSharpFunc<string, string> clo5) =>
            this.InnerTailFn = clo5;

        public override string Invoke(string arg50) =>
            InnerTailFn.Invoke(arg50);
    }

    /// <summary>
    /// Fourth stage of the five-argument chain: it applies the fourth string and wraps the
    /// remaining one-argument function in StringFuncTail.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerStageFn;

        [DebuggerNonUserCode]
        internal CurriedStringStage(FSharpFunc<string, FSharpFunc<string, string>> clo4) =>
            this.InnerStageFn = clo4;

        public override FSharpFunc<string, string> Invoke(string arg40)
        {
            FSharpFunc<string, string> a = InnerStageFn.Invoke(arg40);
            return new StringFuncTail(a);
        }
    }

    /// <summary>
    /// Third stage: it applies the third string and passes the two-argument remainder to
    /// CurriedStringStage.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringTriStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerStageCurried;

        [DebuggerNonUserCode]
        internal CurriedStringTriStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo3) =>
            this.InnerStageCurried = clo3;

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
        {
            FSharpFunc<string, FSharpFunc<string, string>> a = InnerStageCurried.Invoke(arg30);
            return new CurriedStringStage(a);
        }
    }

    /// <summary>
    /// Second stage: it applies the second string and passes the three-argument remainder to
    /// CurriedStringTriStage.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringQuadStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerTriFn;

        [DebuggerNonUserCode]
        internal CurriedStringQuadStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo2) =>
            this.InnerTriFn = clo2;

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> a = InnerTriFn.Invoke(arg20);
            return new CurriedStringTriStage(a);
        }
    }

    /// <summary>
    /// Entry point for a five-argument curried string function. Each stage applies one argument and
    /// wraps what is left, so calls run QuintStage, QuadStage, TriStage, Stage, Tail; after all
    /// five strings the result is exactly what the wrapped function returns.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringQuintStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerQuadFn;

        [DebuggerNonUserCode]
        internal CurriedStringQuintStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo1) =>
            this.InnerQuadFn = clo1;

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> a = InnerQuadFn.Invoke(arg10);
            return new CurriedStringQuadStage(a);
        }
    }

    /// <summary>
    /// Another stateless projection from an export diagnostic to its message, with its own shared
    /// instance; it behaves the same as DiagnosticMessageSelector2.
    /// </summary>
    [Serializable]
    internal sealed class DiagnosticTextSelector2 : FSharpFunc<ExportDiagnostic, string>
    {
        [DebuggerNonUserCode]
        internal DiagnosticTextSelector2()
        {
        }

        public override string Invoke(ExportDiagnostic d) =>
            d.Message;

        internal static readonly DiagnosticTextSelector2 SharedTextSelector = new HostStateModule.DiagnosticTextSelector2();
    }

    /// <summary>
    /// Decides whether a (string, string, string) entry is kept by comparing its second element
    /// with a set of allowed keys. If the second element is null, ToLowerInvariant throws
    /// NullReferenceException.
    /// </summary>
    [Serializable]
    internal sealed class SubmodelFileFilter : FSharpFunc<Tuple<string, string, string>, bool>
    {
        /// <summary>
        /// Keys to accept; only the incoming name is lowercased, so the keys must already be stored
        /// in lowercase to match.
        /// </summary>
        public FSharpSet<string> AllowedKeys;

        [DebuggerNonUserCode]
        internal SubmodelFileFilter(FSharpSet<string> tf) =>
            this.AllowedKeys = tf;

        public override bool Invoke(Tuple<string, string, string> tupledArg)
        {
            string a = tupledArg.Item1;
            string b = tupledArg.Item2;
            string c = tupledArg.Item3;

            // First check: the lowercased name is itself an allowed key, so "Foo.JSON" matches a
            // stored "foo.json".
            if (AllowedKeys.Contains(b.ToLowerInvariant()))
            {
                return true;
            }
            else if (string.Equals(b, "aas_submodel_v1.json"))
            {
                return AllowedKeys.Contains("melronor-aas/1.0");
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// True when the triple's second element equals the stored name, using ordinal, case-sensitive
    /// comparison; the first and third elements are ignored.
    /// </summary>
    [Serializable]
    internal sealed class NameMatchFilter : FSharpFunc<Tuple<string, string, string>, bool>
    {
        public string ExpectedName;

        [DebuggerNonUserCode]
        internal NameMatchFilter(string nm) =>
            this.ExpectedName = nm;

        public override bool Invoke(Tuple<string, string, string> tupledArg)
        {
            string a = tupledArg.Item1;
            string b = tupledArg.Item2;
            string c = tupledArg.Item3;
            return string.Equals(b, ExpectedName);
        }
    }

    /// <summary>
    /// Keeps an entry only when none of the explicitly listed items has the same second element, so
    /// an empty explicit list lets every entry through.
    /// </summary>
    [Serializable]
    internal sealed class UnlistedStructuredItemFilter : FSharpFunc<Tuple<string, string, string>, bool>
    {
        public FSharpList<Tuple<string, string, string>> explicitAasxStructuredItems;

        [DebuggerNonUserCode]
        internal UnlistedStructuredItemFilter(FSharpList<Tuple<string, string, string>> explicitAasxStructuredItems) =>
            this.explicitAasxStructuredItems = explicitAasxStructuredItems;

        public override bool Invoke(Tuple<string, string, string> tupledArg)
        {
            string a = tupledArg.Item1;
            string b = tupledArg.Item2;
            string c = tupledArg.Item3;

            // A new NameMatchFilter is created for each entry checked, and ListModule.Exists stops
            // at the first match.
            return !ListModule.Exists<Tuple<string, string, string>>(
                (FSharpFunc<Tuple<string, string, string>, bool>)new NameMatchFilter(b),
                explicitAasxStructuredItems);
        }
    }

    [Serializable]
    internal sealed class SmtGovernedNameFilter : FSharpFunc<string, bool>
    {
        public HostState @this;

        public override bool Invoke(string rawName) =>
            @this.isSmtGovernedArtifactName(rawName);
    }

    [Serializable]
    internal sealed class SmtGovernedNameCheck : FSharpFunc<string, bool>
    {
        public HostState @this;

        public override bool Invoke(string rawName) =>
            @this.isSmtGovernedArtifactName(rawName);
    }

    /// <summary>
    /// Second stage for CurriedStringProxy: forwards the remaining string and returns the result
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncProxy : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerProxyFn;

        [DebuggerNonUserCode]
        internal StringFuncProxy(FSharpFunc<string, string> clo2) =>
            this.InnerProxyFn = clo2;

        public override string Invoke(string arg20) =>
            InnerProxyFn.Invoke(arg20);
    }

    /// <summary>
    /// Two-stage split of a curried string function whose partial result is wrapped in
    /// StringFuncProxy.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringProxy : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerProxyCurried;

        [DebuggerNonUserCode]
        internal CurriedStringProxy(FSharpFunc<string, FSharpFunc<string, string>> clo1) =>
            this.InnerProxyCurried = clo1;

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = InnerProxyCurried.Invoke(arg10);
            return new StringFuncProxy(a);
        }
    }

    /// <summary>
    /// Second stage for IndexedStringFactory: forwards an integer argument to the partially applied
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringFunc : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerIndexFn;

        [DebuggerNonUserCode]
        internal IndexedStringFunc(FSharpFunc<int, string> clo2) =>
            this.InnerIndexFn = clo2;

        public override string Invoke(int arg20) =>
            InnerIndexFn.Invoke(arg20);
    }

    /// <summary>
    /// Splits a function that takes a string and then an int; the string is applied here and the
    /// int goes to IndexedStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringFactory : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> InnerIndexCurried;

        [DebuggerNonUserCode]
        internal IndexedStringFactory(FSharpFunc<string, FSharpFunc<int, string>> clo1) =>
            this.InnerIndexCurried = clo1;

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> a = InnerIndexCurried.Invoke(arg10);
            return new IndexedStringFunc(a);
        }
    }

    /// <summary>
    /// Second stage for CurriedStringDelegate: forwards the remaining string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncDelegate : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerDelegateFn;

        [DebuggerNonUserCode]
        internal StringFuncDelegate(FSharpFunc<string, string> clo2) =>
            this.InnerDelegateFn = clo2;

        public override string Invoke(string arg20) =>
            InnerDelegateFn.Invoke(arg20);
    }

    /// <summary>
    /// Two-stage split whose partial result is wrapped in StringFuncDelegate; otherwise it behaves
    /// like the other two-argument splitters in this class.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringDelegate : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerDelegateCurried;

        [DebuggerNonUserCode]
        internal CurriedStringDelegate(FSharpFunc<string, FSharpFunc<string, string>> clo1) =>
            this.InnerDelegateCurried = clo1;

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = InnerDelegateCurried.Invoke(arg10);
            return new StringFuncDelegate(a);
        }
    }
}
