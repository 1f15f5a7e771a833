/*
 * Decides whether a named system counts as active for a project, using the project's explicit
 * active-system list when it has entries and otherwise the kind declared on the system with that
 * name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
}

[CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
[CompilationMapping(SourceConstructFlags.Module)]
public static class ProjectDeclModule
{
    [CompilationArgumentCounts(new[] { 1, 1 })]
    public static bool isActiveSystem(ProjectDecl proj, string sysName)
    {
        // We will "clean" the sysName by removing bracketed suffixes like SYS[0]
        var cleanSys = Regex.Replace(sysName, @"\[[^\]]*\]", "");

        // A non-empty ActiveSystems list decides alone, and every bracketed group is stripped from
        // both names, so "SYS[0]" matches "SYS" or "SYS[1]". An empty list falls back to an
        // exact-name lookup in Systems, which gives false when no system has that name.
        return proj.ActiveSystems.TailOrNull != null
            ? ListModule.Exists(FuncConvert.FromFunc((Func<string, bool>)(a => string.Equals(a, sysName) || string.Equals(Regex.Replace(a, @"\[[^\]]*\]", ""), cleanSys))), proj.ActiveSystems)
            : ListModule.TryFind(FuncConvert.FromFunc((Func<SystemDecl, bool>)(s => string.Equals(s.Name, sysName))), proj.Systems) is FSharpOption<SystemDecl> sOption
                ? sOption.Value.Kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer)
                : false;
    }
}
