using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.LsXgi;

public static partial class XgiUserFbEmitter
{
    /// <summary>
    /// The XGI user-FB bundle of a document. XGI lowers the program itself with the
    /// human-readable LS symbol policy, as the plc-vendors provider does.
    /// </summary>
    public static XgiUserFbBundle generate(SdfDocument sdf, ControlProjectIr ir) =>
        renderBundle(VendorUserFbIr.lowerWithPolicy(VendorSymbolPolicy.LsXgiHumanReadable, FSharpOption<SdfDocument>.Some(sdf), ir), ir.ProjectName);
}
