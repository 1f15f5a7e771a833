using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
  /// <summary>
  /// A reference matches a work when it equals the component name exactly or ends with "." plus
  /// that name, so "app.Orders" matches component "Orders" but "appOrders" does not.
  /// </summary>
  internal static bool MatchesReference(string reference, WorkDecl w)
  {
    if (string.Equals(reference, w.Name))
      return true;

    return reference.EndsWith("." + w.Name, StringComparison.Ordinal);
  }

  internal static bool MatchesFlowWork(ApiDecl api, FSharpList<WorkDecl> works, FSharpOption<string> flowNameOpt)
  {
    // The command target takes precedence over the shortcut target.
    var value = api.CommandRef ?? api.ShortcutRef;
    if (value is null)
      return false;

    var text = value.Value.Trim();

    // When a flow name is given, the works list is ignored entirely.
    if (flowNameOpt is not null)
      // Flow post-filter: match entrypoint by the "<flow>." prefix.
      return text.StartsWith(flowNameOpt.Value + ".", StringComparison.Ordinal);

    // Non-flow post-filter: match entrypoint to a work component.
    return works.Any(w => MatchesReference(text, w));
  }
}
