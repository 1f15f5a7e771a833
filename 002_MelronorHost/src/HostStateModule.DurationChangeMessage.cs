/*
 * Checks whether a work declaration differs from its original only by an allowed duration change,
 * and formats duration changes as text. The predicate looks the key up in origWorkMap and takes
 * the expected duration from targetMap when an entry exists there, otherwise from the original.
 * The message function is a shared, stateless formatter over a four-part tuple.
 */
using System;
using System.Runtime;
using System.Text.Json;
using Melronor.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
    internal sealed partial class SameWorkDeclPredicate : OptimizedClosures.FSharpFunc<string, WorkDecl, bool>
    {
        public override bool Invoke(string fq, WorkDecl pw)
        {
            FSharpOption<WorkDecl> found = MapModule.TryFind(fq, origWorkMap);
            // A key missing from origWorkMap makes the predicate return false.
            if (found == null)
            {
                return false;
            }

            WorkDecl orig = found.Value;
            FSharpOption<int> target = MapModule.TryFind(fq, targetMap);
            // For example, an original of 500 with a target of 800 lets only a duration of 800
            // pass; with no target, only 500 passes.
            int expectedDuration = target != null ? target.Value : orig.DurationMs;

            // Action and IoSpecs use F# structural equality, so a change to either fails the check
            // even when the duration matches.
            return pw.DurationMs == expectedDuration
                && pw.Action.Equals(orig.Action, LanguagePrimitives.GenericEqualityComparer)
                && pw.IoSpecs.Equals(orig.IoSpecs, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    [Serializable]
    internal sealed class DurationChangeMessage : FSharpFunc<Tuple<string, string, int, int>, string>
    {
        /// <summary>
        /// Invoke reads only its argument, so one instance can serve every caller.
        /// </summary>
        internal static readonly DurationChangeMessage Instance = new DurationChangeMessage();

        internal DurationChangeMessage()
        {
        }

        public override string Invoke(Tuple<string, string, int, int> tupledArg)
        {
            // Item1 is ignored; (_, "build", 500, 800) gives "build: 500ms -> 800ms".
            string name = tupledArg.Item2;
            int oldMs = tupledArg.Item3;
            int newMs = tupledArg.Item4;
            return $"{name}: {oldMs}ms -> {newMs}ms";
        }
    }
}
