using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 004: the IR of a source with a variable, an observe and a product prints through "%+A"
    /// as the HILS session compile hashes it (DsRealControlRuntime.compileRealControlBundle,
    /// ir.ToString()), without recursing into its own ToString.
    /// </summary>
    public class IrPrintTests
    {
        const string Source =
            "ds2 v2;\nproject Typed {\n  active Cell;\n  product Part { weight: int32; }\n  system Cell {\n    variable Auto: bool = true;\n" +
            "    observe Done = Main.W2;\n    flow Main {\n      work W1 { duration 20ms; when variable.Auto; }\n      work W2 { duration 20ms; }\n      W1 > W2;\n    }\n  }\n}\n";

        [Fact]
        public void SourceWithVariableObserveAndProductCompilesForASession()
        {
            var r = DsRealControlRuntime.compileRealControlBundle(Source, 20, null, DsRealControlRuntime.RealControlMode.RealObserve, MapModule.Empty<string, string>());
            Assert.True(r.IsOk, r.IsError ? r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2 : "");
        }
    }
}
