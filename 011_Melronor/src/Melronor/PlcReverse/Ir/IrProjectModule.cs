/*
 * Hands out the shared empty IrProject and looks up a global variable by name in a project's
 * global list.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Runtime.CompilerServices;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Ir;

[CompilationMapping(SourceConstructFlags.Module)]
public static class IrProjectModule
{
    [CompilationMapping(SourceConstructFlags.Value)]
    public static IrProject empty
    {
        get
        {
            return Patterns.ProjectDefaults.EmptyProject;
        }
    }

    /// <summary>
    /// Walks globalList from its head and stops at the first variable whose name matches ordinally
    /// and case-sensitively, so with duplicate names the earliest wins. Returns None when no name
    /// matches.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpOption<Variable> tryFindGlobal(string name, IrProject proj)
    {
        FSharpOption<Variable> result = null;
        FSharpList<Variable> vars = proj.globalList;
        while (!vars.IsEmpty && result == null)
        {
            if (string.Equals(vars.Head.name, name))
            {
                result = FSharpOption<Variable>.Some(vars.Head);
            }
            vars = vars.Tail;
        }
        return result;
    }
}
