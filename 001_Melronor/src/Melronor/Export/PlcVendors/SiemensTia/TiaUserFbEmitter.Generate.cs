using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia;

public static partial class TiaUserFbEmitter
{
    /// <summary>
    /// The TIA user-FB bundle of a document: the vendor program lowered from the document and its
    /// IR, rendered under the project name.
    /// </summary>
    public static TiaUserFbBundle generate(SdfDocument sdf, ControlProjectIr ir) =>
        renderBundle(VendorUserFbIr.lower(FSharpOption<SdfDocument>.Some(sdf), ir), ir.ProjectName);
}
