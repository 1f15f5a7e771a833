/*
 * Predicates and curried forwarders over the declaration model, each an FSharpFunc subclass that
 * F# list functions such as ListModule.Exists call once per element. Each predicate stores a name
 * in a field when it is built and compares it with one declaration's Name using the static
 * string.Equals, which is ordinal and case-sensitive, so "Run" and "run" never match. FlowHasAlias
 * checks a flow's works through a new FlowWorkHasAlias, and FlowContainsWork does the same through
 * WorkHasName. The Apply chains take a curried string function and return one that takes the same
 * arguments one at a time, with one wrapper stage per argument.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        internal sealed partial class ObserveMatchesTarget : FSharpFunc<ObserveDecl, bool>
        {
            /// <summary>
            /// Tests whether an observe's source expression points at the target, in this order: an
            /// observe with no source is rejected, then the plain and qualified flow paths are
            /// accepted, and only when fOpt is null is the bare leaf accepted as well.
            /// </summary>
            public override bool Invoke(ObserveDecl o)
            {
                // SourceExprOpt is an F# option, and F# represents None as null, so the null test
                // below is the None check; calling .Value on None would throw instead of returning
                // false.
                FSharpOption<string> source = o.SourceExprOpt;
                if (source == null)
                {
                    return false;
                }
                // Trim removes only surrounding whitespace, so "  Run " compares as "Run", but
                // inner spaces stay, so "Main . Run" matches neither form below.
                string path = source.Value.Trim();
                // Accepts the bare flowPath or the same path qualified by the target's name.
                // Example: with target.Name "Main" and flowPath "Run", both "Run" and "Main.Run"
                // return true here, while "Other.Run" goes on to the next checks.
                if (string.Equals(path, flowPath) || string.Equals(path, string.Concat(target.Name, ".", flowPath)))
                {
                    return true;
                }
                // A path that failed both forms above can still match leaf, but only when fOpt is
                // null; otherwise it is rejected even if it equals leaf.
                if (fOpt == null)
                {
                    return string.Equals(path, leaf);
                }
                return false;
            }
        }

        /// <summary>
        /// Matches an observe whose Name equals the stored alias exactly; a null alias matches only
        /// a null Name, because the static string.Equals treats two nulls as equal.
        /// </summary>
        internal sealed class ObserveHasAlias : FSharpFunc<ObserveDecl, bool>
        {
            /// <summary>
            /// Set by the constructor and read on every call; the field is public, so code holding
            /// the instance can change what later calls match.
            /// </summary>
            public string aliasName;

            internal ObserveHasAlias(string aliasName)
            {
                this.aliasName = aliasName;
            }

            public override bool Invoke(ObserveDecl o)
            {
                return string.Equals(o.Name, aliasName);
            }
        }

        /// <summary>
        /// Matches a variable declaration whose Name equals the stored alias, using the same exact,
        /// case-sensitive comparison.
        /// </summary>
        internal sealed class VariableHasAlias : FSharpFunc<VariableDecl, bool>
        {
            public string aliasName;

            internal VariableHasAlias(string aliasName)
            {
                this.aliasName = aliasName;
            }

            public override bool Invoke(VariableDecl v)
            {
                return string.Equals(v.Name, aliasName);
            }
        }

        /// <summary>
        /// Matches an API declaration whose Name equals the stored alias exactly.
        /// </summary>
        internal sealed class ApiHasAlias : FSharpFunc<ApiDecl, bool>
        {
            public string aliasName;

            internal ApiHasAlias(string aliasName)
            {
                this.aliasName = aliasName;
            }

            public override bool Invoke(ApiDecl a)
            {
                return string.Equals(a.Name, aliasName);
            }
        }

        /// <summary>
        /// Matches a work declaration whose Name equals the stored alias exactly.
        /// </summary>
        internal sealed class WorkHasAlias : FSharpFunc<WorkDecl, bool>
        {
            public string aliasName;

            internal WorkHasAlias(string aliasName)
            {
                this.aliasName = aliasName;
            }

            public override bool Invoke(WorkDecl w)
            {
                return string.Equals(w.Name, aliasName);
            }
        }

        /// <summary>
        /// Does the same test as WorkHasAlias in a separate type; FlowHasAlias creates one of these
        /// for each flow whose works it searches.
        /// </summary>
        internal sealed class FlowWorkHasAlias : FSharpFunc<WorkDecl, bool>
        {
            public string aliasName;

            internal FlowWorkHasAlias(string aliasName)
            {
                this.aliasName = aliasName;
            }

            public override bool Invoke(WorkDecl w)
            {
                return string.Equals(w.Name, aliasName);
            }
        }

        /// <summary>
        /// Matches a flow either by its own name or by the name of any work it contains, so an
        /// alias used by a single work also selects the flow that holds it.
        /// </summary>
        internal sealed class FlowHasAlias : FSharpFunc<FlowDecl, bool>
        {
            public string aliasName;

            internal FlowHasAlias(string aliasName)
            {
                this.aliasName = aliasName;
            }

            public override bool Invoke(FlowDecl f)
            {
                // The flow's own name is checked first, so when it matches, the works list is
                // never walked.
                if (string.Equals(f.Name, aliasName))
                {
                    return true;
                }
                // A new FlowWorkHasAlias is built for each flow tested; Exists stops at the first
                // matching work and returns false for an empty Works list.
                return ListModule.Exists<WorkDecl>(new FlowWorkHasAlias(aliasName), f.Works);
            }
        }

        /// <summary>
        /// Matches a five-item system entry by its first item alone, compared with the stored
        /// system's Name; the kind and the three token items are ignored, so entries with the same
        /// name but different kinds all match.
        /// </summary>
        internal sealed class SystemEntryMatchesTarget : FSharpFunc<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>, bool>
        {
            /// <summary>
            /// Only Name is read, and it is read again on each call rather than copied at
            /// construction.
            /// </summary>
            public SystemDecl target;

            internal SystemEntryMatchesTarget(SystemDecl target)
            {
                this.target = target;
            }

            public override bool Invoke(Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok> entry)
            {
                return string.Equals(entry.Item1, target.Name);
            }
        }

        /// <summary>
        /// Last stage of the three-argument chain: applies the third argument to the function left
        /// after the first two and returns its string.
        /// </summary>
        internal sealed class ApplyThree3 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> rest;

            internal ApplyThree3(FSharpFunc<string, string> rest)
            {
                this.rest = rest;
            }

            public override string Invoke(string arg)
            {
                return rest.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage: applies the second argument at once and wraps the one-argument function
        /// that results in ApplyThree3.
        /// </summary>
        internal sealed class ApplyThree2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> rest;

            internal ApplyThree2(FSharpFunc<string, FSharpFunc<string, string>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = rest.Invoke(arg);
                return new ApplyThree3(next);
            }
        }

        /// <summary>
        /// Entry of the chain for a curried three-string function. Example: if rest joins its
        /// arguments, Invoke("a") returns an ApplyThree2, its Invoke("b") returns an ApplyThree3,
        /// and that Invoke("c") returns what rest gives for "a", "b", "c". Each argument reaches
        /// rest as soon as it arrives, so any work rest does on a partial application happens at
        /// that step.
        /// </summary>
        internal sealed class ApplyThree1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> rest;

            internal ApplyThree1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = rest.Invoke(arg);
                return new ApplyThree2(next);
            }
        }

        /// <summary>
        /// Matches a system declaration whose Name equals the stored name exactly.
        /// </summary>
        internal sealed class SystemHasName : FSharpFunc<SystemDecl, bool>
        {
            public string name;

            internal SystemHasName(string name)
            {
                this.name = name;
            }

            public override bool Invoke(SystemDecl s)
            {
                return string.Equals(s.Name, name);
            }
        }

        /// <summary>
        /// Tests whether any work in a flow passes WorkHasName for the stored name; unlike
        /// FlowHasAlias, the flow's own name is never compared, and a flow with no works never
        /// matches.
        /// </summary>
        internal sealed class FlowContainsWork : FSharpFunc<FlowDecl, bool>
        {
            public string workName;

            internal FlowContainsWork(string workName)
            {
                this.workName = workName;
            }

            public override bool Invoke(FlowDecl f)
            {
                // A new WorkHasName is built for each flow tested, and Exists stops at the first
                // work that passes.
                return ListModule.Exists<WorkDecl>(new WorkHasName(workName), f.Works);
            }
        }

        /// <summary>
        /// Matches a variable declaration whose Name equals the stored name exactly.
        /// </summary>
        internal sealed class VariableHasName : FSharpFunc<VariableDecl, bool>
        {
            public string name;

            internal VariableHasName(string name)
            {
                this.name = name;
            }

            public override bool Invoke(VariableDecl v)
            {
                return string.Equals(v.Name, name);
            }
        }

        /// <summary>
        /// Matches an observe declaration whose Name equals the stored name exactly.
        /// </summary>
        internal sealed class ObserveHasName : FSharpFunc<ObserveDecl, bool>
        {
            public string name;

            internal ObserveHasName(string name)
            {
                this.name = name;
            }

            public override bool Invoke(ObserveDecl o)
            {
                return string.Equals(o.Name, name);
            }
        }

        /// <summary>
        /// Matches a work declaration whose Name equals the stored name exactly.
        /// </summary>
        internal sealed class WorkNamed : FSharpFunc<WorkDecl, bool>
        {
            public string name;

            internal WorkNamed(string name)
            {
                this.name = name;
            }

            public override bool Invoke(WorkDecl w)
            {
                return string.Equals(w.Name, name);
            }
        }

        /// <summary>
        /// Matches a product declaration whose Name equals the stored name exactly.
        /// </summary>
        internal sealed class ProductHasName : FSharpFunc<ProductDecl, bool>
        {
            public string name;

            internal ProductHasName(string name)
            {
                this.name = name;
            }

            public override bool Invoke(ProductDecl p)
            {
                return string.Equals(p.Name, name);
            }
        }

        internal sealed class ProductFieldHasName : FSharpFunc<ProductField, bool>
        {
            /// <summary>
            /// The name every field is compared against; set by the constructor and public, like
            /// the other stored names here.
            /// </summary>
            public string fieldName;

            internal ProductFieldHasName(string fieldName)
            {
                this.fieldName = fieldName;
            }

            /// <summary>
            /// The field's name must equal fieldName exactly.
            /// </summary>
            public override bool Invoke(ProductField pf)
            {
                return string.Equals(pf.Name, fieldName);
            }
        }

        /// <summary>
        /// Last stage of a two-argument chain: applies the second argument and returns the
        /// resulting string.
        /// </summary>
        internal sealed class ApplyTwo2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> rest;

            internal ApplyTwo2(FSharpFunc<string, string> rest)
            {
                this.rest = rest;
            }

            public override string Invoke(string arg)
            {
                return rest.Invoke(arg);
            }
        }

        /// <summary>
        /// Entry of a chain for a curried two-string function: applies the first argument at once
        /// and wraps the one-argument function that results in ApplyTwo2. Example:
        /// Invoke("x").Invoke("y") returns what rest gives for "x" and "y".
        /// </summary>
        internal sealed class ApplyTwo1 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> rest;

            internal ApplyTwo1(FSharpFunc<string, FSharpFunc<string, string>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = rest.Invoke(arg);
                return new ApplyTwo2(next);
            }
        }

        /// <summary>
        /// Last stage of a second two-argument chain with the same behaviour as ApplyTwo2.
        /// </summary>
        internal sealed class ApplyTwoAlt2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> rest;

            internal ApplyTwoAlt2(FSharpFunc<string, string> rest)
            {
                this.rest = rest;
            }

            public override string Invoke(string arg)
            {
                return rest.Invoke(arg);
            }
        }

        /// <summary>
        /// Entry of a two-argument chain that behaves the same as ApplyTwo1 but ends in
        /// ApplyTwoAlt2 instead of ApplyTwo2.
        /// </summary>
        internal sealed class ApplyTwoAlt1 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> rest;

            internal ApplyTwoAlt1(FSharpFunc<string, FSharpFunc<string, string>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = rest.Invoke(arg);
                return new ApplyTwoAlt2(next);
            }
        }

        /// <summary>
        /// Last stage of the eight-argument chain: the eighth argument goes to the one-argument
        /// function left after seven applications, and its string is the chain's result.
        /// </summary>
        internal sealed class ApplyEight8 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> rest;

            internal ApplyEight8(FSharpFunc<string, string> rest)
            {
                this.rest = rest;
            }

            public override string Invoke(string arg)
            {
                return rest.Invoke(arg);
            }
        }

        /// <summary>
        /// Seventh stage: applies one argument and wraps the one-argument function that remains in
        /// ApplyEight8.
        /// </summary>
        internal sealed class ApplyEight7 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> rest;

            internal ApplyEight7(FSharpFunc<string, FSharpFunc<string, string>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = rest.Invoke(arg);
                return new ApplyEight8(next);
            }
        }

        /// <summary>
        /// Sixth stage: applies one argument and wraps the two-argument function that remains in
        /// ApplyEight7.
        /// </summary>
        internal sealed class ApplyEight6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> rest;

            internal ApplyEight6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = rest.Invoke(arg);
                return new ApplyEight7(next);
            }
        }

        /// <summary>
        /// Fifth stage: each stage removes one level of nesting from the function type, so the type
        /// shrinks by one FSharpFunc per argument.
        /// </summary>
        internal sealed class ApplyEight5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> rest;

            internal ApplyEight5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = rest.Invoke(arg);
                return new ApplyEight6(next);
            }
        }

        /// <summary>
        /// Fourth stage: applies one argument and wraps the four-argument function that remains in
        /// ApplyEight5.
        /// </summary>
        internal sealed class ApplyEight4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> rest;

            internal ApplyEight4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = rest.Invoke(arg);
                return new ApplyEight5(next);
            }
        }

        /// <summary>
        /// Third stage: applies one argument and wraps the five-argument function that remains in
        /// ApplyEight4.
        /// </summary>
        internal sealed class ApplyEight3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> rest;

            internal ApplyEight3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = rest.Invoke(arg);
                return new ApplyEight4(next);
            }
        }

        /// <summary>
        /// Second stage: applies one argument and wraps the six-argument function that remains in
        /// ApplyEight3.
        /// </summary>
        internal sealed class ApplyEight2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> rest;

            internal ApplyEight2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next = rest.Invoke(arg);
                return new ApplyEight3(next);
            }
        }

        /// <summary>
        /// Entry of the chain for a curried eight-string function: eight Invoke calls in a row pass
        /// the arguments to rest in order, each as soon as it arrives, and the eighth call returns
        /// the same string rest would for all eight. Calling fewer than eight times gives back a
        /// stage object, not a string.
        /// </summary>
        internal sealed class ApplyEight1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> rest;

            internal ApplyEight1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> rest)
            {
                this.rest = rest;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> next = rest.Invoke(arg);
                return new ApplyEight2(next);
            }
        }
    }
}
