/*
 * Rewrites a scoped variable's scalar field from an initial value text of the form value
 * {attributes}. The value part is parsed again together with the declared type, and variables that
 * are writable or have an address get UnmeasuredValue as their default. Names, declaration and the
 * parsed field's other metadata are carried into a new variable record.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class ApplyFieldMetadata : global::Microsoft.FSharp.Core.FSharpFunc<IrScopedVariable, IrScopedVariable>
    {
      internal static readonly ApplyFieldMetadata Instance = new ApplyFieldMetadata();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ApplyFieldMetadata()
      {
      }

      public override IrScopedVariable Invoke(IrScopedVariable v)
      {
        string defaultArg = Operators.DefaultArg<string>(v.Declaration.InitialValueOpt, "");
        // Here the brace block is required: "5 {writable true}" splits into value 5 and attrs
        // writable true, while plain "5" or an empty initial value does not match.
        Match val = Regex.Match(defaultArg, "^\\s*(?<value>[^{]*?)\\{(?<attrs>[^}]*)\\}\\s*$", RegexOptions.Singleline);
        if (!val.Success)
        {
          // Without an attribute block the variable is returned as it is, keeping its existing
          // field and default.
          return v;
        }
        IrScalarField val2 = TypedInput.fieldMetadata(v.Declaration.Name, v.Declaration.TypeName + " = " + val.Groups["value"].Value.Trim());
        // writable true is looked for only inside the attribute block, not in the value part.
        bool flag = Regex.IsMatch(val.Groups["attrs"].Value, "\\bwritable\\s+true\\b");
        string systemName = v.SystemName;
        string qualifiedName = v.QualifiedName;
        VariableDecl declaration = v.Declaration;
        string name = val2.Name;
        global::Microsoft.FSharp.Core.FSharpOption<ScalarKind> kind = val2.Kind;
        global::Microsoft.FSharp.Core.FSharpOption<ScalarValue> defaultValue;
        // With no writable attribute and no address, the parsed default is kept. Otherwise the
        // default becomes UnmeasuredValue: type INT with "5 {writable true}" takes its kind from
        // parsing INT = 5 but gets UnmeasuredValue as its default.
        if (!flag && v.Declaration.AddressOpt == null)
        {
          defaultValue = val2.DefaultValue;
        }
        else
        {
          global::Microsoft.FSharp.Core.FSharpOption<ScalarValue> val3 = new global::Microsoft.FSharp.Core.FSharpOption<ScalarValue>(ScalarValue.UnmeasuredValue);
          defaultValue = val3;
        }
        return new IrScopedVariable(systemName, qualifiedName, declaration, new IrScalarField(name, kind, defaultValue, val2.ExcludedFromMatch, val2.RawName, val2.RawTypeName, val2.Errors));
      }
    }
  }
}
