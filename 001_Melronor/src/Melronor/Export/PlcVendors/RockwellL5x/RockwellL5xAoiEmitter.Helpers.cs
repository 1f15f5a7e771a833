using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;

namespace Melronor.Export.PlcVendors.RockwellL5x;

// Logix naming, RLL mnemonics and I/O point placement used by renderBundle and renderRllRoutine.
public static partial class RockwellL5xAoiEmitter
{
    /// <summary>Appends one rung with the next number of the shared counter.</summary>
    internal static void add(List<RllRungRecord> rungs, FSharpRef<int> counter, FSharpOption<string> comment, string text)
    {
        rungs.Add(new RllRungRecord(counter.contents, comment, text));
        counter.contents = counter.contents + 1;
    }

    /// <summary>AOI name: the vendor slug of the block name, at most 40 characters.</summary>
    internal static string toAoiName(string fbName)
    {
        string slug = VendorUserFbIr.cleanVendorSlug(fbName);
        if (string.IsNullOrEmpty(slug)) return fbName;
        return slug.Length > 40 ? slug.Substring(0, 40).TrimEnd('_') : slug;
    }

    internal static string logixDataType(string dt)
    {
        switch (dt.Trim().ToUpperInvariant())
        {
            case "BOOL": return "BOOL";
            case "INT":
            case "DINT": return "DINT";
            case "REAL": return "REAL";
            case "STRING": return "STRING";
            default: return dt.Trim().ToUpperInvariant();
        }
    }

    /// <summary>Radix attribute of a Logix atomic type (with its leading space); none for other types.</summary>
    internal static string logixRadixAttr(string logixDt)
    {
        switch (logixDt)
        {
            case "BOOL":
            case "SINT":
            case "INT":
            case "DINT":
            case "LINT": return " Radix=\"Decimal\"";
            case "REAL":
            case "LREAL": return " Radix=\"Float\"";
            default: return "";
        }
    }

    /// <summary>Decorated data value: BOOL as 1/0, numbers as written, empty as zero.</summary>
    internal static string logixDecoratedValue(string logixDt, string initVal)
    {
        string v = initVal == null ? "" : initVal.Trim();
        if (string.Equals(logixDt, "BOOL"))
            return string.Equals(v, "TRUE", StringComparison.OrdinalIgnoreCase) || v == "1" ? "1" : "0";
        if (v.Length == 0)
            return string.Equals(logixDt, "REAL") ? "0.0" : "0";
        return v;
    }

    /// <summary>One contact: XIC for a normally open, XIO for a negated contact; TRUE/FALSE go through the always-on tag.</summary>
    internal static string renderAtomMnemonic(string alwaysOnSym, bool negated, string sym)
    {
        if (string.Equals(sym, "TRUE")) return negated ? $"XIO({alwaysOnSym})" : $"XIC({alwaysOnSym})";
        if (string.Equals(sym, "FALSE")) return negated ? $"XIC({alwaysOnSym})" : $"XIO({alwaysOnSym})";
        return negated ? $"XIO({sym})" : $"XIC({sym})";
    }

    /// <summary>RLL mnemonic text of a contact tree: AND in series, OR as a branch "[a ,b ]".</summary>
    internal static string renderBoolTreeMnemonic(string alwaysOnSym, VendorBoolTree tree)
    {
        switch (tree.Tag)
        {
            case VendorBoolTree.Tags.VBAtom:
                {
                    var atom = (VendorBoolTree.VBAtom)tree;
                    return renderAtomMnemonic(alwaysOnSym, !atom.isNo, atom.sym);
                }
            case VendorBoolTree.Tags.VBTrue:
                return $"XIC({alwaysOnSym})";
            case VendorBoolTree.Tags.VBFalse:
                return $"XIO({alwaysOnSym})";
            case VendorBoolTree.Tags.VBAnd:
                {
                    var items = ((VendorBoolTree.VBAnd)tree).Item;
                    if (items.IsEmpty) return $"XIC({alwaysOnSym})";
                    return string.Concat(ListModule.Map(new BoolTreeAtomRenderer(alwaysOnSym), items));
                }
            default:
                {
                    var items = ((VendorBoolTree.VBOr)tree).Item;
                    if (items.IsEmpty) return $"XIO({alwaysOnSym})";
                    if (items.Tail.IsEmpty) return renderBoolTreeMnemonic(alwaysOnSym, items.Head);
                    return "[" + string.Join(" ,", ListModule.Map(new BoolTreeAtomRenderer(alwaysOnSym), items)) + " ]";
                }
        }
    }

    internal sealed partial class BoolTreeAtomRenderer
    {
        internal BoolTreeAtomRenderer(string alwaysOnSym)
        {
            this.alwaysOnSym = alwaysOnSym;
        }

        public override string Invoke(VendorBoolTree t) => renderBoolTreeMnemonic(alwaysOnSym, t);
    }

    /// <summary>Source operand of MOV/compare/arithmetic: BOOL literals through the always tags, empty as 0.</summary>
    internal static string fmtRllValueOperand(string alwaysOnSym, string alwaysOffSym, string dt, string value)
    {
        if (string.Equals(value, "TRUE")) return alwaysOnSym;
        if (string.Equals(value, "FALSE")) return alwaysOffSym;
        if (string.IsNullOrWhiteSpace(value)) return string.Equals(logixDataType(dt), "REAL") ? "0.0" : "0";
        return value;
    }

    internal static string rllCmpMnemonic(VendorSysOp2 op)
    {
        switch (op.Tag)
        {
            case 0: return "EQU";
            case 1: return "NEQ";
            case 2: return "LES";
            case 3: return "LEQ";
            case 4: return "GRT";
            default: return "GEQ";
        }
    }

    internal static string rllArithMnemonic(VendorSysOp2 op)
    {
        switch (op.Tag)
        {
            case 6: return "ADD";
            case 7: return "SUB";
            case 8: return "MUL";
            case 9: return "DIV";
            default: return "MOD";
        }
    }

    /// <summary>AOI input argument: the bound value, else the pin's initial value.</summary>
    internal static string aoi_argument_for_carrier(string alwaysOnSym, string alwaysOffSym, FSharpMap<string, string> inMap, VendorPinDecl pin)
    {
        FSharpOption<string> bound = MapModule.TryFind(pin.Name, inMap);
        string value = bound != null ? bound.Value : pin.InitValue;
        return fmtRllValueOperand(alwaysOnSym, alwaysOffSym, pin.DataType, value);
    }

    /// <summary>AOI output argument: the bound tag, else the controller sink tag of the pin's type.</summary>
    internal static string aoi_out_binding_argument(FSharpMap<string, FSharpOption<string>> outMap, VendorPinDecl pin)
    {
        FSharpOption<FSharpOption<string>> bound = MapModule.TryFind(pin.Name, outMap);
        if (bound != null && bound.Value != null && !string.IsNullOrWhiteSpace(bound.Value.Value))
            return bound.Value.Value;
        string dt = logixDataType(pin.DataType);
        return string.Equals(dt, "BOOL") ? "DUMMY_BOOL_SINK" : string.Equals(dt, "REAL") ? "DUMMY_REAL_SINK" : "DUMMY_DINT_SINK";
    }

    /// <summary>
    /// LogixIO address of each hardware global, in declaration order: BOOL inputs on DI_Slot1
    /// (1756-IB32, 32 points) then slots 5, 7, ...; BOOL outputs on DO_Slot3 (1756-OB32) then 6,
    /// 8, ...; analog inputs on AI_Slot2 (1756-IF16, 16 channels) then 203, 205, ...; analog
    /// outputs on AO_Slot4 (1756-OF8, 8 channels) then 204, 206, ... (the module list of renderBundle).
    /// </summary>
    internal static FSharpMap<string, string> buildLogixIoPointMap(FSharpList<VendorGlobalSym> globals)
    {
        int di = 0, dout = 0, ai = 0, ao = 0;
        var map = MapModule.Empty<string, string>();
        foreach (var g in globals)
        {
            bool isOutput;
            var b = g.Binding;
            if (b.IsExplicitHardware) isOutput = ((VendorAddressBinding.ExplicitHardware)b).isOutput;
            else if (b.IsAutoTemplateIo) isOutput = ((VendorAddressBinding.AutoTemplateIo)b).isOutput;
            else continue;
            string addr;
            if (string.Equals(logixDataType(g.DataType), "BOOL"))
            {
                if (isOutput) { int n = dout / 32; addr = $"Local:{(n == 0 ? 3 : 4 + 2 * n)}:O.Data.{dout % 32}"; dout++; }
                else { int n = di / 32; addr = $"Local:{(n == 0 ? 1 : 3 + 2 * n)}:I.Data.{di % 32}"; di++; }
            }
            else
            {
                if (isOutput) { int n = ao / 8; addr = $"Local:{(n == 0 ? 4 : 202 + 2 * n)}:O.Ch{ao % 8}Data"; ao++; }
                else { int n = ai / 16; addr = $"Local:{(n == 0 ? 2 : 201 + 2 * n)}:I.Ch{ai % 16}Data"; ai++; }
            }
            map = map.Add(g.Name, addr);
        }
        return map;
    }

    /// <summary>Keys a block spec by its own name, as VUserFbCall names it.</summary>
    [Serializable]
    internal sealed class UserFbKeyMapper : FSharpFunc<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>
    {
        public override Tuple<string, VendorUserFbSpec> Invoke(VendorUserFbSpec fb) => new Tuple<string, VendorUserFbSpec>(fb.Name, fb);

        internal static readonly UserFbKeyMapper Instance = new UserFbKeyMapper();
    }

    /// <summary>The RLL rungs of one AOI body, keyed by its AOI name; the body uses the AOI's local always tags.</summary>
    [Serializable]
    internal sealed class UserFbRungsMapper : FSharpFunc<VendorUserFbSpec, Tuple<string, FSharpList<RllRungRecord>>>
    {
        internal readonly FSharpMap<string, VendorUserFbSpec> fbByName;

        internal UserFbRungsMapper(FSharpMap<string, VendorUserFbSpec> fbByName)
        {
            this.fbByName = fbByName;
        }

        public override Tuple<string, FSharpList<RllRungRecord>> Invoke(VendorUserFbSpec fb) =>
            new Tuple<string, FSharpList<RllRungRecord>>(
                toAoiName(fb.Name),
                renderRllRoutine(fbByName, "LOCAL_ALWAYS_ON", "LOCAL_ALWAYS_OFF", FSharpList<Tuple<FSharpOption<string>, string>>.Empty, fb.Stmts));
    }

    /// <summary>Slot number of a LogixIO address beyond the four base slots ("Local:5:I.Data.0" -> 5).</summary>
    [Serializable]
    internal sealed class IoSlotParser : FSharpFunc<string, FSharpOption<int>>
    {
        public override FSharpOption<int> Invoke(string addr)
        {
            var parts = addr.Split(':');
            if (parts.Length >= 3 && parts[0] == "Local" && int.TryParse(parts[1], out int slot) && slot > 4)
                return FSharpOption<int>.Some(slot);
            return null;
        }

        internal static readonly IoSlotParser Instance = new IoSlotParser();
    }

    /// <summary>The LogixIO address of a global for the companion render config.</summary>
    [Serializable]
    internal sealed class IoAddressLookup : FSharpFunc<VendorGlobalSym, FSharpOption<string>>
    {
        internal readonly FSharpMap<string, string> ioMap;

        internal IoAddressLookup(FSharpMap<string, string> ioMap)
        {
            this.ioMap = ioMap;
        }

        public override FSharpOption<string> Invoke(VendorGlobalSym g) => MapModule.TryFind(g.Name, ioMap);
    }

    /// <summary>Global with its channel comment, as the L5X tag descriptions carry it.</summary>
    [Serializable]
    internal sealed class GlobalSymCopier : FSharpFunc<VendorGlobalSym, VendorGlobalSym>
    {
        public override VendorGlobalSym Invoke(VendorGlobalSym g) =>
            new VendorGlobalSym(g.Name, g.DataType, g.Binding, g.InitValue,
                FSharpFunc<VendorAddressBinding, string>.InvokeFast(AddressCollisionValidator.formatChannelComment, g.Binding, g.Comment),
                g.IsHmiTag, g.HmiAccess, g.HmiCategory, g.IsPhysicalOutput);

        internal static readonly GlobalSymCopier Instance = new GlobalSymCopier();
    }

    [Serializable]
    internal sealed class UserFbCopier : FSharpFunc<VendorUserFbSpec, VendorUserFbSpec>
    {
        public override VendorUserFbSpec Invoke(VendorUserFbSpec fb) =>
            new VendorUserFbSpec(fb.Name, fb.BlockNumber, fb.Comment, fb.Inputs, fb.Outputs, fb.Internals, fb.Stmts, fb.LogicRungCount, fb.StBodyLines);

        internal static readonly UserFbCopier Instance = new UserFbCopier();
    }

    [Serializable]
    internal sealed class FbInstanceCopier : FSharpFunc<VendorFbInstance, VendorFbInstance>
    {
        public override VendorFbInstance Invoke(VendorFbInstance fi) => new VendorFbInstance(fi.InstanceName, fi.FbName, fi.Comment);

        internal static readonly FbInstanceCopier Instance = new FbInstanceCopier();
    }

    [Serializable]
    internal sealed class NetStmtCopier : FSharpFunc<VendorNetStmt, VendorNetStmt>
    {
        public override VendorNetStmt Invoke(VendorNetStmt s) => s;

        internal static readonly NetStmtCopier Instance = new NetStmtCopier();
    }

    internal sealed partial class CurryFiveHolder
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        internal CurryFiveHolder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
        {
            this.Inner = inner;
        }
    }

    /// <summary>Last stages of the six-string CSV row curry: forwards to the bound function.</summary>
    [Serializable]
    internal sealed class CurryFourBindB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal CurryFourBindB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) => Inner.Invoke(arg);
    }
}
