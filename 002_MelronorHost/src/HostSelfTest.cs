/*
 * Checks scenario traces from the Melronor runtime and writes fixture files for the host
 * self-test. MapWorks and WorkNamesInOrder work on a ControlProjectIr's work list.
 * AssertIndependentAdmission takes a committed list of ScanSnapshot values and checks how two
 * requests competing for admission behave, using FindStartScans to find where each one started. It
 * fails with a labelled message at the first broken rule. WriteFixtureFile stores text under a
 * fixture root and returns the relative path, byte length and a SHA-256 digest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    [global::Microsoft.FSharp.Core.AutoOpen]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class HostSelfTest
    {
        /// <summary>
        /// Rebuilds the IR with every field passed through unchanged except Works, which is mapped
        /// element by element through IrWorkCopier.Instance. The constructor arguments are
        /// positional, so this list must follow the ControlProjectIr constructor's order exactly.
        /// </summary>
        internal static global::Melronor.Ir.ControlProjectIr MapWorks(global::Melronor.Ir.ControlProjectIr ir)
        {
            return new global::Melronor.Ir.ControlProjectIr(ir.Schema, ir.SchemaVersion, ir.LanguageVersion, ir.ProjectName, ir.ProjectUid, ir.ActiveSystems, ir.SystemRoles, ir.ScanPeriodMs, ListModule.Map<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork>(IrWorkCopier.Instance, ir.Works), ir.Edges, ir.Mutexes, ir.ZoneMutexes, ir.Apis, ir.ScopedApis, ir.Products, ir.Variables, ir.Observes, ir.TypedInputErrors, ir.EntryWorkIds, ir.OriginEntryWorkIds, ir.OriginSinkWorkIds, ir.ApiCommandWorkIds, ir.ApiRounds, ir.ProductApiRounds, ir.IoBindingPlan, ir.Barriers, ir.Minted4IdRegistry, ir.InputSnapshot, ir.ProjectedEffectiveInterlocks);
        }

        internal static FSharpList<string> WorkNamesInOrder(global::Melronor.Ir.ControlProjectIr ir)
        {
            // List.sortBy is stable, so works that share the same int key from
            // DeclarationOrderSelector keep their relative order before each is mapped to a string
            // by SourceNameSelector.
            return ListModule.Map<global::Melronor.Ir.IrWork, string>(SourceNameSelector.SourceNameSelectorInstance, ListModule.SortBy<global::Melronor.Ir.IrWork, int>(DeclarationOrderSelector.DeclarationOrderSelectorInstance, ir.Works));
        }

        /// <summary>
        /// The result is curried: it takes a string, then a sequence of strings, then a snapshot
        /// list, and yields unit. The label is captured at creation time.
        /// </summary>
        internal static FSharpFunc<string, FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<global::Melronor.Runtime.ScanSnapshot>, Unit>>> CreateScenarioChecker(string label)
        {
            return new LabelledTraceClosure(label);
        }

        internal static FSharpList<int> FindStartScans(FSharpList<global::Melronor.Runtime.ScanSnapshot> trace, string target)
        {
            // Each snapshot is mapped with its zero-based position in the trace, and only the Some
            // results are kept. The returned list therefore has one entry per matching snapshot,
            // in trace order.
            return ListModule.Choose<FSharpOption<int>, int>(IdentityOptionFunc.Identity, ListModule.MapIndexed<global::Melronor.Runtime.ScanSnapshot, FSharpOption<int>>(new FirstGoingFrameFinder(trace, target), trace));
        }

        internal static void AssertIndependentAdmission(string label, string source, string left, string right, FSharpList<global::Melronor.Runtime.ScanSnapshot> trace)
        {
            // The test needs exactly ten committed snapshots. failwithf raises an exception, so
            // none of the checks below run on a trace of the wrong length.
            if (trace.Length != 10)
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<int, Unit>>, Unit>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, Unit>>, Unit, string, Unit, Tuple<string, int>>("%s: Expected 10 committed snapshots, got %d")).Invoke(label).Invoke(trace.Length);
            }

            FSharpList<int> fSharpList = FindStartScans(trace, left);
            FSharpList<int> fSharpList2 = FindStartScans(trace, right);
            // Because this check fails first, the Head reads below only run when each list holds
            // exactly one start.
            if (fSharpList.Length != 1 || fSharpList2.Length != 1)
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<int>, FSharpFunc<string, FSharpFunc<FSharpList<int>, Unit>>>>>, Unit>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<int>, FSharpFunc<string, FSharpFunc<FSharpList<int>, Unit>>>>>, Unit, string, Unit, Tuple<string, string, FSharpList<int>, string, FSharpList<int>>>("%s: Both independent links must each start once: %s=%A, %s=%A")).Invoke(label).Invoke(left)
                    .Invoke(fSharpList)
                    .Invoke(right)
                    .Invoke(fSharpList2);
            }

            FSharpRef<string> fSharpRef = new FSharpRef<string>(null);
            string other;
            int num;
            // The request that started earlier is the winner, held in the ref for the matcher
            // below. num is the other request's start. On a tie, right counts as the winner.
            if (fSharpList.Head < fSharpList2.Head)
            {
                fSharpRef.contents = left;
                other = right;
                num = fSharpList2.Head;
            }
            else
            {
                fSharpRef.contents = right;
                other = left;
                num = fSharpList.Head;
            }

            int item = fSharpList.Head;
            int item2 = fSharpList2.Head;
            // For example, starts of 0 and 4 give a minimum of 0, so the check passes only if the
            // first snapshot shows the winner Going and the other request Ready.
            int num2 = ((item < item2) ? item : item2);
            if (num2 != 0 || !string.Equals(trace.Head.Phases[fSharpRef.contents], "Going", StringComparison.Ordinal) || !string.Equals(trace.Head.Phases[other], "Ready", StringComparison.Ordinal))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("%s: Exactly one independent request must win the initial admission")).Invoke(label);
            }

            // Finds the first snapshot that FinishPhaseByRefMatcher accepts for the winner. The
            // deferred start index must be strictly greater than that snapshot's Scan. So with
            // Finish at Scan 3, a deferred start at 3 fails and one at 4 passes.
            FSharpOption<global::Melronor.Runtime.ScanSnapshot> fSharpOption = ListModule.TryFind<global::Melronor.Runtime.ScanSnapshot>(new FinishPhaseByRefMatcher(fSharpRef), trace);
            if (fSharpOption == null || num <= fSharpOption.Value.Scan)
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("%s: Deferred admission must observe the winner's committed Finish in a later scan")).Invoke(label);
            }

            // This loop walks the F# list [left; right]. It stops once the tail becomes null,
            // which means every element has been visited. Each target needs at least one snapshot
            // accepted by FinishPhaseMatcher.
            FSharpList<string> fSharpList3 = FSharpList<string>.Cons(left, FSharpList<string>.Cons(right, FSharpList<string>.Empty));
            FSharpList<string> tailOrNull = fSharpList3.TailOrNull;
            while (tailOrNull != null)
            {
                string headOrDefault = fSharpList3.HeadOrDefault;
                if (ListModule.Exists<global::Melronor.Runtime.ScanSnapshot>(new FinishPhaseMatcher(headOrDefault), trace))
                {
                    fSharpList3 = tailOrNull;
                    tailOrNull = fSharpList3.TailOrNull;
                    continue;
                }

                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<string, Unit>>, Unit>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, Unit>>, Unit, string, Unit, Tuple<string, string>>("%s: Deferred independent target %s never completed")).Invoke(label).Invoke(headOrDefault);
                fSharpList3 = tailOrNull;
                tailOrNull = fSharpList3.TailOrNull;
            }

            FSharpList<global::Melronor.Runtime.ScanSnapshot> fSharpList4 = trace;
            FSharpList<global::Melronor.Runtime.ScanSnapshot> tailOrNull2 = fSharpList4.TailOrNull;
            while (tailOrNull2 != null)
            {
                global::Melronor.Runtime.ScanSnapshot value = fSharpList4.HeadOrDefault;
                // In every snapshot, the source must stay in Finish with its output off and zero
                // tokens. Any scan that shows otherwise fails with that scan's number.
                if (!string.Equals(value.Phases[source], "Finish", StringComparison.Ordinal) || value.Outputs[source] || value.Tokens[source] != 0)
                {
                    PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<int, Unit>>, Unit>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, Unit>>, Unit, string, Unit, Tuple<string, int>>("%s scan %d: Pure Start consumed or drove its tokenless finished source")).Invoke(label).Invoke(value.Scan);
                }

                // Both requests being Going in the same snapshot counts as an overlap.
                if (string.Equals(value.Phases[left], "Going", StringComparison.Ordinal) && string.Equals(value.Phases[right], "Going", StringComparison.Ordinal))
                {
                    PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<int, Unit>>, Unit>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, Unit>>, Unit, string, Unit, Tuple<string, int>>("%s scan %d: Mutually exclusive requests overlap")).Invoke(label).Invoke(value.Scan);
                }

                FSharpList<string> fSharpList5 = FSharpList<string>.Cons(left, FSharpList<string>.Cons(right, FSharpList<string>.Empty));
                FSharpList<string> tailOrNull3 = fSharpList5.TailOrNull;
                while (tailOrNull3 != null)
                {
                    string headOrDefault2 = fSharpList5.HeadOrDefault;
                    bool flag = value.Outputs[headOrDefault2];
                    bool flag2 = string.Equals(value.Phases[headOrDefault2], "Going", StringComparison.Ordinal);
                    // For each request, its output must be on exactly when its phase is Going, and
                    // its token count must be zero in every scan.
                    if (flag != flag2 || value.Tokens[headOrDefault2] != 0)
                    {
                        PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, Unit>>>, Unit>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, Unit>>>, Unit, string, Unit, Tuple<string, int, string>>("%s scan %d: Unexpected normal output or token for %s")).Invoke(label).Invoke(value.Scan)
                            .Invoke(headOrDefault2);
                    }

                    fSharpList5 = tailOrNull3;
                    tailOrNull3 = fSharpList5.TailOrNull;
                }

                fSharpList4 = tailOrNull2;
                tailOrNull2 = fSharpList4.TailOrNull;
            }
        }

        internal static Tuple<string, long, string> WriteFixtureFile(string fixtureLibRoot, string rel, string content)
        {
            // rel uses '/' as separator and is converted to the platform separator. The
            // unconverted rel is what gets returned.
            string text = Path.Combine(fixtureLibRoot, rel.Replace('/', Path.DirectorySeparatorChar));
            // Creates any missing parent directories. Nothing happens if they already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(text));
            // CRLF is folded to LF and the text is encoded as UTF-8 without a byte-order mark.
            // This makes the bytes, length and hash the same whatever line endings the input had.
            // For example, "a\r\nb" becomes 3 bytes.
            byte[] array = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false).GetBytes(content.Replace("\r\n", "\n"));
            File.WriteAllBytes(text, array);
            byte[] value = SHA256.HashData(array);
            // Convert.ToHexString gives uppercase hex, which is lowercased and prefixed with
            // "sha256:".
            string item = "sha256:" + Convert.ToHexString(value).ToLowerInvariant();
            // The length and digest describe the bytes actually written, not the original string.
            return new Tuple<string, long, string>(rel, array.LongLength, item);
        }
    }
}
