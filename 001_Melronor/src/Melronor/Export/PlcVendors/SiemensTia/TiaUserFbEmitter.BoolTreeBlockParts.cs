/*
 * Supplies the F# function objects through which the TIA user FB emitter builds network parts and
 * wires. The block emitters each receive four callbacks: allocUid for part ids, addAccess to
 * register a symbol or value with a data type, addPart to append part XML, and addWire to connect
 * a NetSource to a NetSink. Each emitter first obtains its driving source from a boolean tree or
 * an enable chain. It then registers its accesses, allocates the part uid, appends the part and
 * wires the source and accesses to the part's named pins. The remaining classes flatten AND/OR
 * trees, resolve FB pin declarations to access ids, or wrap curried string and int functions so
 * that each partial application returns a one-argument object.
 */
using System;
using System.Diagnostics;
using System.Text;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.PrintfModule;

namespace Melronor.Export.PlcVendors.SiemensTia;

public static partial class TiaUserFbEmitter
{

    internal sealed partial class BoolTreeRouter : OptimizedClosures.FSharpFunc<NetSource, VendorBoolTree, NetSource>
    {
        /// <summary>
        /// Captures the routine builder and the four netlist callbacks, so the router can be passed
        /// around as a plain two-argument function of source and tree.
        /// </summary>
        [DebuggerNonUserCode]
        internal BoolTreeRouter(FlgNetRoutineBuilder routineBuilder, FSharpFunc<Unit, int> allocUid, FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpFunc<string, Unit> addPart, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>> addWire)
        {
            this.RoutineBuilder = routineBuilder;
            this.allocUid = allocUid;
            this.addAccess = addAccess;
            this.addPart = addPart;
            this.addWire = addWire;
        }

        /// <summary>
        /// Wires tree t so that it is fed from inSrc, and returns the NetSource carrying the tree's
        /// result; callers connect that source to the next pin, the way BoolTreeCoilPopulator feeds
        /// a coil.
        /// </summary>
        public override NetSource Invoke(NetSource inSrc, VendorBoolTree t)
        {
            return TiaUserFbEmitter.WireBoolTreeToNet(RoutineBuilder, allocUid, addAccess, addPart, addWire, inSrc, t);
        }
    }

    /// <summary>
    /// Holds no state, so the single static Instance can be shared wherever a function from a tree
    /// to its AND-flattened child list is needed.
    /// </summary>
    [Serializable]
    internal sealed class AndChildFlattener : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>>
    {
        [DebuggerNonUserCode]
        internal AndChildFlattener()
        {
        }

        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t)
        {
            // The resulting list is whatever VendorUserFbIr.flattenAnd produces for t; this
            // wrapper adds no filtering or ordering of its own.
            return VendorUserFbIr.flattenAnd(t);
        }

        internal static readonly AndChildFlattener Instance = new AndChildFlattener();
    }

    /// <summary>
    /// The OR counterpart of AndChildFlattener: it is also stateless, shared through Instance, and
    /// delegates to flattenOr.
    /// </summary>
    [Serializable]
    internal sealed class OrChildFlattener : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>>
    {
        [DebuggerNonUserCode]
        internal OrChildFlattener()
        {
        }

        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t)
        {
            return VendorUserFbIr.flattenOr(t);
        }

        internal static readonly OrChildFlattener Instance = new OrChildFlattener();
    }

    /// <summary>
    /// Builds a single coil network from the captured tree and coil symbol once the four callbacks
    /// are supplied: the tree is wired from the power rail, a Coil part is added, and its in and
    /// operand pins are connected.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeCoilPopulator : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, int>, FSharpFunc<string, FSharpFunc<string, int>>, FSharpFunc<string, Unit>, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>>, Unit>
    {
        public FlgNetRoutineBuilder RoutineBuilder;

        public VendorBoolTree tree;

        public string coilSym;

        [DebuggerNonUserCode]
        internal BoolTreeCoilPopulator(FlgNetRoutineBuilder routineBuilder, VendorBoolTree tree, string coilSym)
        {
            this.RoutineBuilder = routineBuilder;
            this.tree = tree;
            this.coilSym = coilSym;
        }

        public override Unit Invoke(FSharpFunc<Unit, int> allocUid, FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpFunc<string, Unit> addPart, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>> addWire)
        {
            // Starting at PowerrailSrc makes the power rail the left end of the tree; the returned
            // source is the tree's combined result that drives the coil.
            NetSource inSrc = TiaUserFbEmitter.WireBoolTreeToNet(RoutineBuilder, allocUid, addAccess, addPart, addWire, NetSource.PowerrailSrc, tree);
            // The coil target is always registered as BOOL, whatever the tree contains; the
            // returned id is later wrapped in IdentSrc to reach the operand pin.
            int coilUid = FSharpFunc<string, string>.InvokeFast(addAccess, coilSym, "BOOL");
            // F# represents the unit value as null, so this call simply takes the next uid.
            int uid = allocUid.Invoke(null);
            // The fixed leading spaces keep the part line aligned inside the surrounding XML; %d
            // takes the uid, so uid 12 gives <Part Name="Coil" UId="12"/>, a self-closing element
            // because the coil has no template values.
            addPart.Invoke(PrintFormatToStringThen((PrintfFormat<FSharpFunc<int, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("                <Part Name=\"Coil\" UId=\"%d\"/>")).Invoke(uid));
            FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, inSrc, NetSink.NewPinSink(uid, "in"));
            // The result of the last addWire is unit and becomes the return value of Invoke.
            return FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, NetSource.NewIdentSrc(coilUid), NetSink.NewPinSink(uid, "operand"));
        }
    }

    /// <summary>
    /// Forwards its single string argument to InnerFn unchanged; it only gives the partially
    /// applied function from OuterStringCurry a concrete type.
    /// </summary>
    [Serializable]
    internal sealed class InnerStringApplier : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFn;

        [DebuggerNonUserCode]
        internal InnerStringApplier(FSharpFunc<string, string> innerFn)
        {
            this.InnerFn = innerFn;
        }

        public override string Invoke(string arg20)
        {
            return InnerFn.Invoke(arg20);
        }
    }

    /// <summary>
    /// Splits a curried two-string function into steps: applying the first string yields OuterFn's
    /// inner function wrapped in InnerStringApplier, so f.Invoke(a).Invoke(b) returns the same
    /// value as OuterFn applied to a and b.
    /// </summary>
    [Serializable]
    internal sealed class OuterStringCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFn;

        [DebuggerNonUserCode]
        internal OuterStringCurry(FSharpFunc<string, FSharpFunc<string, string>> outerFn)
        {
            this.OuterFn = outerFn;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> innerFn = OuterFn.Invoke(arg10);
            return new InnerStringApplier(innerFn);
        }
    }

    /// <summary>
    /// Emits a Move box: the enable chain drives en, eno is left open, the inVal access feeds in,
    /// and out1 writes to the outSym access.
    /// </summary>
    [Serializable]
    internal sealed class MoveBlockEmitter : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, int>, FSharpFunc<string, FSharpFunc<string, int>>, FSharpFunc<string, Unit>, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>>, Unit>
    {
        public FlgNetRoutineBuilder RoutineBuilder;

        public FSharpList<Tuple<bool, string>> enableContacts;

        public string inDt;

        public string inVal;

        public string outDt;

        public string outSym;

        [DebuggerNonUserCode]
        internal MoveBlockEmitter(FlgNetRoutineBuilder routineBuilder, FSharpList<Tuple<bool, string>> enableContacts, string inDt, string inVal, string outDt, string outSym)
        {
            this.RoutineBuilder = routineBuilder;
            this.enableContacts = enableContacts;
            this.inDt = inDt;
            this.inVal = inVal;
            this.outDt = outDt;
            this.outSym = outSym;
        }

        public override Unit Invoke(FSharpFunc<Unit, int> allocUid, FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpFunc<string, Unit> addPart, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>> addWire)
        {
            // Builds the contact chain from the (bool, string) pairs and returns the source that
            // gates the move; it is wired to the en pin below.
            NetSource inSrc = RoutineBuilder.emitEnableChain(allocUid, addAccess, addPart, addWire, enableContacts);
            // The input and output are registered with their own data types, inDt and outDt, so
            // the two sides of the move may carry different types.
            int inAccess = FSharpFunc<string, string>.InvokeFast(addAccess, inVal, inDt);
            int outAccess = FSharpFunc<string, string>.InvokeFast(addAccess, outSym, outDt);
            int uid = allocUid.Invoke(null);
            StringBuilder moveXml = new StringBuilder();
            // Unlike the coil, this part spans three lines, with newlines between them and none
            // after the closing tag; the Card template value is 1, and only out1 is wired as an
            // output below.
            _ = moveXml.Append(PrintFormatToStringThen((PrintfFormat<FSharpFunc<int, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("                <Part Name=\"Move\" UId=\"%d\">\n")).Invoke(uid));
            _ = moveXml.Append("                  <TemplateValue Name=\"Card\" Type=\"Cardinality\">1</TemplateValue>\n");
            _ = moveXml.Append("                </Part>");
            addPart.Invoke(((object)moveXml).ToString());
            FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, inSrc, NetSink.NewPinSink(uid, "en"));
            // Wiring eno to OpenSink records the enable-out pin as an explicit open connection
            // instead of leaving it without any wire.
            FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, NetSource.NewPinSrc(uid, "eno"), NetSink.OpenSink);
            FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, NetSource.NewIdentSrc(inAccess), NetSink.NewPinSink(uid, "in"));
            // Data flows from the input access into the in pin and from out1 into the output
            // access; the unit result of this last wire is returned.
            return FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, NetSource.NewPinSrc(uid, "out1"), NetSink.NewIdentSink(outAccess));
        }
    }

    /// <summary>
    /// Same forwarding pattern as InnerStringApplier: the second string argument is passed straight
    /// to InnerFn.
    /// </summary>
    [Serializable]
    internal sealed class AccessNameApplier : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFn;

        [DebuggerNonUserCode]
        internal AccessNameApplier(FSharpFunc<string, string> innerFn)
        {
            this.InnerFn = innerFn;
        }

        public override string Invoke(string arg20)
        {
            return InnerFn.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applying the first string returns OuterFn's partial result wrapped in AccessNameApplier, so
    /// the two-step call gives the same value as calling OuterFn directly.
    /// </summary>
    [Serializable]
    internal sealed class AccessNameCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFn;

        [DebuggerNonUserCode]
        internal AccessNameCurry(FSharpFunc<string, FSharpFunc<string, string>> outerFn)
        {
            this.OuterFn = outerFn;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> innerFn = OuterFn.Invoke(arg10);
            return new AccessNameApplier(innerFn);
        }
    }

    /// <summary>
    /// Forwards the int argument, typically a uid, to InnerFn to produce a string; it types the
    /// partial result returned by CompareOpPartFormatter.
    /// </summary>
    [Serializable]
    internal sealed class UidToStringApplier : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFn;

        [DebuggerNonUserCode]
        internal UidToStringApplier(FSharpFunc<int, string> innerFn)
        {
            this.InnerFn = innerFn;
        }

        public override string Invoke(int arg20)
        {
            return InnerFn.Invoke(arg20);
        }
    }

    /// <summary>
    /// Takes a string first and then an int; applying the string wraps OuterFn's partial result in
    /// UidToStringApplier.
    /// </summary>
    [Serializable]
    internal sealed class CompareOpPartFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFn;

        [DebuggerNonUserCode]
        internal CompareOpPartFormatter(FSharpFunc<string, FSharpFunc<int, string>> outerFn)
        {
            this.OuterFn = outerFn;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> innerFn = OuterFn.Invoke(arg10);
            return new UidToStringApplier(innerFn);
        }
    }

    /// <summary>
    /// Behaves the same as UidToStringApplier, but it is the type that MathOpPartFormatter returns.
    /// </summary>
    [Serializable]
    internal sealed class UidToStringApplierAlt : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFn;

        [DebuggerNonUserCode]
        internal UidToStringApplierAlt(FSharpFunc<int, string> innerFn)
        {
            this.InnerFn = innerFn;
        }

        public override string Invoke(int arg20)
        {
            return InnerFn.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curries a string-then-int formatter in the same way as CompareOpPartFormatter, wrapping the
    /// inner function in UidToStringApplierAlt.
    /// </summary>
    [Serializable]
    internal sealed class MathOpPartFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFn;

        [DebuggerNonUserCode]
        internal MathOpPartFormatter(FSharpFunc<string, FSharpFunc<int, string>> outerFn)
        {
            this.OuterFn = outerFn;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> innerFn = OuterFn.Invoke(arg10);
            return new UidToStringApplierAlt(innerFn);
        }
    }

    /// <summary>
    /// Emits either a comparison box or a math box, chosen by fnName; both are fed by the enable
    /// chain, two input accesses of type inDt and one output access of type outDt.
    /// </summary>
    [Serializable]
    internal sealed class CompareBlockEmitter : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, int>, FSharpFunc<string, FSharpFunc<string, int>>, FSharpFunc<string, Unit>, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>>, Unit>
    {
        public FlgNetRoutineBuilder RoutineBuilder;

        public FSharpList<Tuple<bool, string>> enableContacts;

        public string fnName;

        public string inDt;

        public string in1;

        public string in2;

        public string outDt;

        public string outSym;

        [DebuggerNonUserCode]
        internal CompareBlockEmitter(FlgNetRoutineBuilder routineBuilder, FSharpList<Tuple<bool, string>> enableContacts, string fnName, string inDt, string in1, string in2, string outDt, string outSym)
        {
            this.RoutineBuilder = routineBuilder;
            this.enableContacts = enableContacts;
            this.fnName = fnName;
            this.inDt = inDt;
            this.in1 = in1;
            this.in2 = in2;
            this.outDt = outDt;
            this.outSym = outSym;
        }

        public override Unit Invoke(FSharpFunc<Unit, int> allocUid, FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpFunc<string, Unit> addPart, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>> addWire)
        {
            NetSource inSrc = RoutineBuilder.emitEnableChain(allocUid, addAccess, addPart, addWire, enableContacts);
            // Both operands share inDt, while the result is registered with outDt; all three
            // accesses exist before either block helper runs.
            int inAccess = FSharpFunc<string, string>.InvokeFast(addAccess, in1, inDt);
            int inAccess2 = FSharpFunc<string, string>.InvokeFast(addAccess, in2, inDt);
            int outAccess = FSharpFunc<string, string>.InvokeFast(addAccess, outSym, outDt);
            // The TIA type name derived from inDt is passed to whichever block is emitted, so both
            // inputs are described by a single type.
            string tiaType = TiaUserFbEmitter.tiaTypeName(inDt);
            // Upper-casing with the invariant culture lets "ge" or "Ge" match as "GE". Any name
            // outside the six relational ones, for example "add" becoming "ADD", falls through to
            // EmitMathBlock.
            string text = fnName.ToUpperInvariant();
            if (string.Equals(text, "EQ") || string.Equals(text, "NE") || string.Equals(text, "LT")
                || string.Equals(text, "LE") || string.Equals(text, "GT") || string.Equals(text, "GE"))
            {
                // The trailing null is the unit argument, and returning null returns unit.
                TiaUserFbEmitter.EmitCompareBlock(allocUid, addPart, addWire, inSrc, inAccess, inAccess2, outAccess, tiaType, text, null);
                return null;
            }

            TiaUserFbEmitter.EmitMathBlock(allocUid, addPart, addWire, inSrc, inAccess, inAccess2, outAccess, tiaType, text, null);
            return null;
        }
    }

    /// <summary>
    /// For each FB input pin, the pin name is looked up in inMap; a mapped entry is used as the
    /// access, and otherwise the pin's InitValue is. For example, a pin "IN" mapped to "Start"
    /// registers "Start"; an unmapped pin registers its InitValue. Either is registered with the
    /// pin's DataType, and the pin is returned paired with the access id.
    /// </summary>
    [Serializable]
    internal sealed class PinInitResolver : FSharpFunc<VendorPinDecl, Tuple<VendorPinDecl, int>>
    {
        public FSharpFunc<string, FSharpFunc<string, int>> addAccess;

        public FSharpMap<string, string> inMap;

        [DebuggerNonUserCode]
        internal PinInitResolver(FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpMap<string, string> inMap)
        {
            this.addAccess = addAccess;
            this.inMap = inMap;
        }

        public override Tuple<VendorPinDecl, int> Invoke(VendorPinDecl p)
        {
            FSharpOption<string> mapped = MapModule.TryFind(p.Name, inMap);
            // F# None is represented as null, so the null check separates a found mapping from a
            // missing one.
            string access = mapped != null ? mapped.Value : p.InitValue;
            return new Tuple<VendorPinDecl, int>(p, FSharpFunc<string, string>.InvokeFast(addAccess, access, p.DataType));
        }
    }

    /// <summary>
    /// Because outMap values are themselves options, an absent key and a key mapped to None both
    /// give None, and that output pin gets no access.
    /// </summary>
    [Serializable]
    internal sealed class PinOutputResolver : FSharpFunc<VendorPinDecl, Tuple<VendorPinDecl, FSharpOption<int>>>
    {
        public FSharpFunc<string, FSharpFunc<string, int>> addAccess;

        public FSharpMap<string, FSharpOption<string>> outMap;

        [DebuggerNonUserCode]
        internal PinOutputResolver(FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpMap<string, FSharpOption<string>> outMap)
        {
            this.addAccess = addAccess;
            this.outMap = outMap;
        }

        public override Tuple<VendorPinDecl, FSharpOption<int>> Invoke(VendorPinDecl p)
        {
            // The ?. yields null when the key is missing; otherwise .Value gives the inner option,
            // which is itself null when the entry holds None.
            FSharpOption<string> symOpt = MapModule.TryFind(p.Name, outMap)?.Value;
            FSharpOption<int> outAccess;
            if (symOpt != null)
            {
                string sym = symOpt.Value;
                // Only a present symbol is registered, using the pin's DataType, and the resulting
                // access id is wrapped in Some.
                outAccess = FSharpOption<int>.Some(FSharpFunc<string, string>.InvokeFast(addAccess, sym, p.DataType));
            }
            else
            {
                outAccess = null;
            }

            return new Tuple<VendorPinDecl, FSharpOption<int>>(p, outAccess);
        }
    }

    /// <summary>
    /// Forwards the second string argument to InnerFn; it types the partial result returned by
    /// PinNameCurry.
    /// </summary>
    [Serializable]
    internal sealed class PinNameApplier : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFn;

        [DebuggerNonUserCode]
        internal PinNameApplier(FSharpFunc<string, string> innerFn)
        {
            this.InnerFn = innerFn;
        }

        public override string Invoke(string arg20)
        {
            return InnerFn.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applying the first string wraps OuterFn's partial result in PinNameApplier; the final value
    /// is the same as calling OuterFn with both strings.
    /// </summary>
    [Serializable]
    internal sealed class PinNameCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFn;

        [DebuggerNonUserCode]
        internal PinNameCurry(FSharpFunc<string, FSharpFunc<string, string>> outerFn)
        {
            this.OuterFn = outerFn;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> innerFn = OuterFn.Invoke(arg10);
            return new PinNameApplier(innerFn);
        }
    }

    /// <summary>
    /// Forwards its string argument to InnerFn unchanged; it is the partial-result type returned by
    /// SymbolNameCurry.
    /// </summary>
    [Serializable]
    internal sealed class SymbolNameApplier : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFn;

        [DebuggerNonUserCode]
        internal SymbolNameApplier(FSharpFunc<string, string> innerFn)
        {
            this.InnerFn = innerFn;
        }

        public override string Invoke(string arg20)
        {
            return InnerFn.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curries a two-string function in the same way as the other Curry classes, returning
    /// SymbolNameApplier after the first argument is applied.
    /// </summary>
    [Serializable]
    internal sealed class SymbolNameCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFn;

        [DebuggerNonUserCode]
        internal SymbolNameCurry(FSharpFunc<string, FSharpFunc<string, string>> outerFn)
        {
            this.OuterFn = outerFn;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> innerFn = OuterFn.Invoke(arg10);
            return new SymbolNameApplier(innerFn);
        }
    }
}
