using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.ArtifactScan;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors;
using Melronor.Ir;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;
using CompiledSilsRtBundle = Melronor.Runtime.DsRtSilsRuntime.CompiledSilsRtBundle;

namespace Melronor.Export.Registry;

/// <summary>
/// The vendor SILS helpers: the symbol maps between the compiled plan and a vendor artifact, the
/// runner that speaks the compiled plan's names over a vendor runner, and the closures the maps
/// are built with.
/// </summary>
public static partial class StudioArtifactExport
{
    /// <summary>
    /// Address text as the collision checks compare it (trimmed, upper-case).
    /// </summary>
    internal static string hv(string rawAddress) => PlcProgram.NormalizeAddress(rawAddress);

    /// <summary>
    /// The bare channel stem of an input symbol: the IO_I_, IO_IN_ or INPUT_ prefix is removed,
    /// as the vendor lowering does when it names the IO_V_ valid bits.
    /// </summary>
    internal static string hy(string symbol)
    {
        if (symbol.StartsWith("IO_I_", StringComparison.Ordinal))
            return symbol.Substring(5);
        if (symbol.StartsWith("IO_IN_", StringComparison.Ordinal) || symbol.StartsWith("INPUT_", StringComparison.Ordinal))
            return symbol.Substring(6);
        return symbol;
    }

    /// <summary>
    /// Pairs the two lists by position up to the shorter one's length.
    /// </summary>
    internal static FSharpList<Tuple<a, b>> hz<a, b>(FSharpList<a> xs, FSharpList<b> ys)
    {
        int n = Math.Min(xs.Length, ys.Length);
        return ListModule.Zip(ListModule.Truncate(n, xs), ListModule.Truncate(n, ys));
    }

    /// <summary>
    /// The first map followed by the second: each key of the first maps to the second map's value
    /// for its value; a value the second map does not hold is kept.
    /// </summary>
    internal static FSharpMap<string, string> composeSymbolMaps(FSharpMap<string, string> first, FSharpMap<string, string> second)
    {
        FSharpMap<string, string> result = MapModule.Empty<string, string>();
        foreach (var entry in first)
        {
            FSharpOption<string> mapped = MapModule.TryFind(entry.Value, second);
            result = result.Add(entry.Key, mapped != null ? mapped.Value : entry.Value);
        }
        return result;
    }

    internal static IArtifactScanRunner buildLdrWithRev(FSharpRef<FSharpMap<string, string>> ldrMod, FSharpRef<FSharpMap<string, string>> revMod, IArtifactScanRunner runner) =>
        wrapMappedRunner(ldrMod.contents, revMod.contents, runner);

    internal static string vendorFileText(GeneratedFile file) => utf8NoBom.GetString(file.Bytes);

    internal static byte[] joinVendorBytes(FSharpList<GeneratedFile> files)
    {
        var buffer = new System.IO.MemoryStream();
        foreach (GeneratedFile file in files)
            buffer.Write(file.Bytes, 0, file.Bytes.Length);
        return buffer.ToArray();
    }

    /// <summary>
    /// Renames the keys of a state map; a key the map does not hold keeps its name.
    /// </summary>
    internal static FSharpMap<string, ScalarValue> renameState(FSharpMap<string, string> names, FSharpMap<string, ScalarValue> state)
    {
        FSharpMap<string, ScalarValue> result = MapModule.Empty<string, ScalarValue>();
        foreach (var entry in state)
        {
            FSharpOption<string> renamed = MapModule.TryFind(entry.Key, names);
            result = result.Add(renamed != null ? renamed.Value : entry.Key, entry.Value);
        }
        return result;
    }

    /// <summary>
    /// A vendor runner seen under the compiled plan's names: inputs are renamed to the vendor's
    /// names on the way in (toInner), state is renamed back on the way out (fromInner).
    /// </summary>
    [Serializable]
    internal sealed class MappedArtifactScanRunner : IArtifactScanRunner
    {
        public FSharpMap<string, string> toInner;
        public FSharpMap<string, string> fromInner;
        public IArtifactScanRunner inner;

        internal MappedArtifactScanRunner(FSharpMap<string, string> toInner, FSharpMap<string, string> fromInner, IArtifactScanRunner inner)
        {
            this.toInner = toInner;
            this.fromInner = fromInner;
            this.inner = inner;
        }

        public string ProgramName => inner.ProgramName;

        public string BackendKind => inner.BackendKind;

        public int UsesModelStep => inner.UsesModelStep;

        public FSharpMap<string, ScalarValue> ReadState() => renameState(fromInner, inner.ReadState());

        public void SetInputs(FSharpMap<string, ScalarValue> inputs) => inner.SetInputs(renameState(toInner, inputs));

        public PreparedArtifactScan PrepareScan()
        {
            PreparedArtifactScan scan = inner.PrepareScan();
            return new PreparedArtifactScan(scan.ScanIndex, renameState(fromInner, scan.CandidateState), scan.Trace);
        }

        public FSharpMap<string, ScalarValue> CommitPreparedScan(PreparedArtifactScan scan) =>
            renameState(fromInner, inner.CommitPreparedScan(new PreparedArtifactScan(scan.ScanIndex, renameState(toInner, scan.CandidateState), scan.Trace)));
    }

    [Serializable]
    internal sealed class RoleOwnerVarMatcher : FSharpFunc<PlcVarSpec, bool>
    {
        public string role;
        public string wid;

        internal RoleOwnerVarMatcher(string role, string wid)
        {
            this.role = role;
            this.wid = wid;
        }

        public override bool Invoke(PlcVarSpec v) =>
            string.Equals(v.Role, role, StringComparison.Ordinal) && string.Equals(v.OwnerWorkId, wid, StringComparison.Ordinal);
    }

    /// <summary>
    /// A call's variable: the call's role, owned by the calling work and declared for the call id.
    /// </summary>
    [Serializable]
    internal sealed class CallVarMatcher : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork w;
        public IrCallSpec cb;
        public string role;

        internal CallVarMatcher(IrWork w, IrCallSpec cb, string role)
        {
            this.w = w;
            this.cb = cb;
            this.role = role;
        }

        public override bool Invoke(PlcVarSpec v) =>
            string.Equals(v.Role, role, StringComparison.Ordinal)
            && string.Equals(v.OwnerWorkId, w.Id, StringComparison.Ordinal)
            && string.Equals(v.SourceName, cb.CallId, StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class CommandInputMatcher : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork work;

        internal CommandInputMatcher(IrWork work)
        {
            this.work = work;
        }

        public override bool Invoke(PlcVarSpec v) =>
            string.Equals(v.Role, "COMMAND_INPUT", StringComparison.Ordinal) && string.Equals(v.OwnerWorkId, work.Id, StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class InputVarMatcher : FSharpFunc<PlcVarSpec, bool>
    {
        public IrScopedVariable variable;

        internal InputVarMatcher(IrScopedVariable variable)
        {
            this.variable = variable;
        }

        public override bool Invoke(PlcVarSpec v) => string.Equals(v.SourceName, variable.QualifiedName, StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class IsWorkStateGoing : FSharpFunc<VendorGlobalSym, bool>
    {
        internal static readonly IsWorkStateGoing WorkStateGoingInstance = new IsWorkStateGoing();

        public override bool Invoke(VendorGlobalSym g) =>
            string.Equals(g.HmiCategory, "WORK_STATE", StringComparison.Ordinal) && g.Name.EndsWith("_GOING", StringComparison.Ordinal);
    }

    /// <summary>
    /// The work's state stem: the GOING global's name without its "_GOING" suffix.
    /// </summary>
    [Serializable]
    internal sealed class TrimmedGlobalName : FSharpFunc<VendorGlobalSym, string>
    {
        internal static readonly TrimmedGlobalName TrimmedGlobalNameInstance = new TrimmedGlobalName();

        public override string Invoke(VendorGlobalSym g) => g.Name.Substring(0, g.Name.Length - "_GOING".Length);
    }

    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdSelector WorkIdSelectorInstance = new WorkIdSelector();

        public override string Invoke(IrWork w) => w.Id;
    }

    [Serializable]
    internal sealed class GlobalNameSelector : FSharpFunc<VendorGlobalSym, string>
    {
        internal static readonly GlobalNameSelector GlobalNameSelectorInstance = new GlobalNameSelector();

        public override string Invoke(VendorGlobalSym g) => g.Name;
    }

    /// <summary>
    /// A user FB call as (instance name, output pin -> bound variable); other statements and
    /// unbound outputs give nothing.
    /// </summary>
    [Serializable]
    internal sealed class FbCallOutputMap : FSharpFunc<VendorNetStmt, FSharpOption<Tuple<string, FSharpMap<string, string>>>>
    {
        internal static readonly FbCallOutputMap FbCallOutputMapInstance = new FbCallOutputMap();

        public override FSharpOption<Tuple<string, FSharpMap<string, string>>> Invoke(VendorNetStmt stmt)
        {
            if (stmt is VendorNetStmt.VUserFbCall call)
            {
                FSharpMap<string, string> outs = MapModule.Empty<string, string>();
                foreach (Tuple<string, FSharpOption<string>> binding in call.outBindings)
                {
                    if (binding.Item2 != null)
                        outs = outs.Add(binding.Item1, binding.Item2.Value);
                }
                return FSharpOption<Tuple<string, FSharpMap<string, string>>>.Some(Tuple.Create(call.instName, outs));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class IsVarCategory : FSharpFunc<VendorGlobalSym, bool>
    {
        internal static readonly IsVarCategory VarCategoryInstance = new IsVarCategory();

        public override bool Invoke(VendorGlobalSym g) => string.Equals(g.HmiCategory, "VAR", StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class IsInputChannel : FSharpFunc<IoChannelBindingV2, bool>
    {
        internal static readonly IsInputChannel InputChannelInstance = new IsInputChannel();

        public override bool Invoke(IoChannelBindingV2 ch) => ch.Direction.IsIoDirInput;
    }

    [Serializable]
    internal sealed class IsOutputChannel : FSharpFunc<IoChannelBindingV2, bool>
    {
        internal static readonly IsOutputChannel OutputChannelInstance = new IsOutputChannel();

        public override bool Invoke(IoChannelBindingV2 ch) => ch.Direction.IsIoDirOutput;
    }

    [Serializable]
    internal sealed class IsPhysInCategory : FSharpFunc<VendorGlobalSym, bool>
    {
        internal static readonly IsPhysInCategory PhysInCategoryInstance = new IsPhysInCategory();

        public override bool Invoke(VendorGlobalSym g) => string.Equals(g.HmiCategory, "PHYS_IN", StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class IsPhysInValidCategory : FSharpFunc<VendorGlobalSym, bool>
    {
        internal static readonly IsPhysInValidCategory PhysInValidCategoryInstance = new IsPhysInValidCategory();

        public override bool Invoke(VendorGlobalSym g) => string.Equals(g.HmiCategory, "PHYS_IN_VALID", StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class IsPhysOutCategory : FSharpFunc<VendorGlobalSym, bool>
    {
        internal static readonly IsPhysOutCategory PhysOutCategoryInstance = new IsPhysOutCategory();

        public override bool Invoke(VendorGlobalSym g) => g.IsPhysicalOutput;
    }

    /// <summary>
    /// An IO_V_ valid bit as (channel stem, valid-bit name).
    /// </summary>
    [Serializable]
    internal sealed class IoVarNamePair : FSharpFunc<VendorGlobalSym, FSharpOption<Tuple<string, string>>>
    {
        internal static readonly IoVarNamePair IoVarNamePairInstance = new IoVarNamePair();

        public override FSharpOption<Tuple<string, string>> Invoke(VendorGlobalSym g) =>
            g.Name.StartsWith("IO_V_", StringComparison.Ordinal)
                ? FSharpOption<Tuple<string, string>>.Some(Tuple.Create(g.Name.Substring(5), g.Name))
                : null;
    }

    /// <summary>
    /// (compiled name, vendor name) keyed on the compiled name.
    /// </summary>
    [Serializable]
    internal sealed class AddNameValueEntry : OptimizedClosures.FSharpFunc<FSharpMap<string, string>, Tuple<string, string>, FSharpMap<string, string>>
    {
        internal static readonly AddNameValueEntry AddNameValueEntryInstance = new AddNameValueEntry();

        public override FSharpMap<string, string> Invoke(FSharpMap<string, string> map, Tuple<string, string> pair) => map.Add(pair.Item1, pair.Item2);
    }

    /// <summary>
    /// (compiled name, vendor name) keyed on the vendor name.
    /// </summary>
    [Serializable]
    internal sealed class AddValueNameEntry : OptimizedClosures.FSharpFunc<FSharpMap<string, string>, Tuple<string, string>, FSharpMap<string, string>>
    {
        internal static readonly AddValueNameEntry AddValueNameEntryInstance = new AddValueNameEntry();

        public override FSharpMap<string, string> Invoke(FSharpMap<string, string> map, Tuple<string, string> pair) => map.Add(pair.Item2, pair.Item1);
    }

    [Serializable]
    internal sealed class GeneratedFileNameMatcher : FSharpFunc<GeneratedFile, bool>
    {
        public string relPath;

        internal GeneratedFileNameMatcher(string relPath)
        {
            this.relPath = relPath;
        }

        public override bool Invoke(GeneratedFile file) => string.Equals(file.RelativePath, relPath, StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class VendorKeyMatcher : FSharpFunc<VendorDescriptor, bool>
    {
        public string key;

        internal VendorKeyMatcher(string key)
        {
            this.key = key;
        }

        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.KeyName, key, StringComparison.Ordinal);
    }

    /// <summary>
    /// A network entry of the PLC compile result as (index, (ST start line, ST end line)); an
    /// entry without those fields gives nothing.
    /// </summary>
    [Serializable]
    internal sealed class SourceLineRangeParser : FSharpFunc<JsonNode, FSharpOption<Tuple<int, Tuple<int, int>>>>
    {
        internal static readonly SourceLineRangeParser SourceLineRangeParserInstance = new SourceLineRangeParser();

        public override FSharpOption<Tuple<int, Tuple<int, int>>> Invoke(JsonNode n) =>
            n != null && n["index"] != null && n["stStartLine"] != null && n["stEndLine"] != null
                ? FSharpOption<Tuple<int, Tuple<int, int>>>.Some(Tuple.Create(n["index"].GetValue<int>(), Tuple.Create(n["stStartLine"].GetValue<int>(), n["stEndLine"].GetValue<int>())))
                : null;
    }
}
