/*
 * Small function objects that CoreEngine passes to F# list, map and option functions to filter and
 * project work declarations, mutex pairs, zone mutexes, systems, product fields and diagnostics.
 * Each object keeps the values it needs in public fields set once by its constructor, and the ones
 * with no state are shared through a static readonly instance. Name tests use ordinal
 * string.Equals, and the mutex tests also compare names after every bracketed segment such as
 * "[2]" is removed, so indexed instances of one work match each other. Work declarations travel as
 * (owner, work) pairs, where owner is None for a work declared directly on a system and Some flow
 * name for a work declared inside a flow; later steps select from these pairs or project them into
 * (owner, name, selectors) triples.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    internal sealed partial class bap : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        /// <summary>
        /// Applies only the first argument through clo1 and wraps the remaining three-argument
        /// function in bao, so each later argument can be supplied one at a time.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.clo1.Invoke(arg10);
            return new bao(next);
        }
    }

    /// <summary>
    /// Last step of the curried chain that starts at bas: it forwards the final string to the
    /// function it holds and returns that result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class baq : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo3;

        [DebuggerNonUserCode]
        internal baq(FSharpFunc<string, string> clo3)
        {
            this.clo3 = clo3;
        }
        public override string Invoke(string arg30)
        {
            return this.clo3.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle step of the chain: it applies the second string and wraps the remaining one-argument
    /// function in baq.
    /// </summary>
    [Serializable]
    internal sealed class bar : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;

        [DebuggerNonUserCode]
        internal bar(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
            this.clo2 = clo2;
        }
        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> next = this.clo2.Invoke(arg20);
            return new baq(next);
        }
    }

    /// <summary>
    /// Entry to a three-string curried function. Calling Invoke on bas, then bar, then baq applies
    /// arguments a, b and c in turn, giving the same result as clo1 a b c, while each partial
    /// application stays a separate object.
    /// </summary>
    [Serializable]
    internal sealed class bas : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

        [DebuggerNonUserCode]
        internal bas(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
            this.clo1 = clo1;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = this.clo1.Invoke(arg10);
            return new bar(next);
        }
    }

    /// <summary>
    /// Keeps only diagnostics whose code is exactly "DS2-E017" and whose Path equals wPath. Both
    /// tests are ordinal and case-sensitive, and a diagnostic with any other code is rejected
    /// before its path is read.
    /// </summary>
    [Serializable]
    internal sealed class bat : FSharpFunc<Diagnostic, bool>
    {
        public string wPath;

        [DebuggerNonUserCode]
        internal bat(string wPath)
        {
            this.wPath = wPath;
        }
        public override bool Invoke(Diagnostic d0)
        {
            if (string.Equals(d0.Code, "DS2-E017"))
            {
                return string.Equals(d0.Path, this.wPath);
            }
            return false;
        }
    }

    /// <summary>
    /// Applies the same test as bat (code "DS2-E017" and an equal path) as a separate object with
    /// its own captured wPath.
    /// </summary>
    [Serializable]
    internal sealed class bau : FSharpFunc<Diagnostic, bool>
    {
        public string wPath;

        [DebuggerNonUserCode]
        internal bau(string wPath)
        {
            this.wPath = wPath;
        }
        public override bool Invoke(Diagnostic d0)
        {
            if (string.Equals(d0.Code, "DS2-E017"))
            {
                return string.Equals(d0.Path, this.wPath);
            }
            return false;
        }
    }

    /// <summary>
    /// Selects product fields by exact, case-sensitive name; if several fields share a name, each
    /// of them matches.
    /// </summary>
    [Serializable]
    internal sealed class bav : FSharpFunc<ProductField, bool>
    {
        public string fieldName;

        [DebuggerNonUserCode]
        internal bav(string fieldName)
        {
            this.fieldName = fieldName;
        }
        public override bool Invoke(ProductField field)
        {
            return string.Equals(field.Name, this.fieldName);
        }
    }

    /// <summary>
    /// Projects a product declaration to its field list. The shared instance egy can be reused
    /// because the object keeps no state.
    /// </summary>
    [Serializable]
    internal sealed class baw : FSharpFunc<ProductDecl, FSharpList<ProductField>>
    {
        [DebuggerNonUserCode]
        internal baw()
        {
        }
        public override FSharpList<ProductField> Invoke(ProductDecl product)
        {
            return product.Fields;
        }

        internal static readonly baw egy = new baw();
    }

    [Serializable]
    internal sealed class bax : FSharpFunc<ProductField, bool>
    {
        [DebuggerNonUserCode]
        internal bax()
        {
        }
        /// <summary>
        /// The pattern is anchored at both ends with \A and \z, so the whole type name must be
        /// "bool", an equals sign with optional whitespace around it, then the lowercase literal
        /// true or false. For example "bool = true" and "bool=false" match, but "bool", "Bool=true"
        /// and "bool = true;" do not.
        /// </summary>
        public override bool Invoke(ProductField field)
        {
            return Regex.IsMatch(field.TypeName, "\\Abool\\s*=\\s*(?:true|false)\\z");
        }

        internal static readonly bax egz = new bax();
    }

    /// <summary>
    /// Matches a mutex pair that involves work w, on either side.
    /// </summary>
    [Serializable]
    internal sealed class bay : FSharpFunc<MutexPair, bool>
    {
        public WorkDecl w;

        [DebuggerNonUserCode]
        internal bay(WorkDecl w)
        {
            this.w = w;
        }
        public override bool Invoke(MutexPair m)
        {
            // The exact comparisons on Left and Right run first. The fallback then strips every
            // "[...]" segment from both names, so Left "Pump[2]" and w.Name "Pump[1]" both become
            // "Pump" and match.
            if (string.Equals(m.Left, this.w.Name) || string.Equals(m.Right, this.w.Name) || string.Equals(Regex.Replace(m.Left, "\\[[^\\]]*\\]", ""), Regex.Replace(this.w.Name, "\\[[^\\]]*\\]", "")))
            {
                return true;
            }
            // Same bracket-stripped comparison for the Right side. It is reached only when both
            // exact checks and the stripped Left check have failed.
            return string.Equals(Regex.Replace(m.Right, "\\[[^\\]]*\\]", ""), Regex.Replace(this.w.Name, "\\[[^\\]]*\\]", ""));
        }
    }

    [Serializable]
    internal sealed class baz : FSharpFunc<string, bool>
    {
        public WorkDecl w;

        [DebuggerNonUserCode]
        internal baz(WorkDecl w)
        {
            this.w = w;
        }
        /// <summary>
        /// Tests one zone mutex member name against w: first an exact match, then a match after
        /// every bracketed segment is removed, so "Valve[3]" matches a work named "Valve[0]" or
        /// "Valve".
        /// </summary>
        public override bool Invoke(string m)
        {
            if (string.Equals(m, this.w.Name))
            {
                return true;
            }
            return string.Equals(Regex.Replace(m, "\\[[^\\]]*\\]", ""), Regex.Replace(this.w.Name, "\\[[^\\]]*\\]", ""));
        }
    }

    [Serializable]
    internal sealed class bba : FSharpFunc<ZoneMutexDecl, bool>
    {
        public WorkDecl w;

        [DebuggerNonUserCode]
        internal bba(WorkDecl w)
        {
            this.w = w;
        }
        public override bool Invoke(ZoneMutexDecl zm)
        {
            // A zone mutex counts as involving w if any one of its members passes the baz test; an
            // empty member list gives false.
            return ListModule.Exists<string>(new baz(this.w), zm.Members);
        }
    }

    [Serializable]
    internal sealed class bbb : FSharpFunc<SystemDecl, bool>
    {
        public SystemDecl s;

        [DebuggerNonUserCode]
        internal bbb(SystemDecl s)
        {
            this.s = s;
        }
        /// <summary>
        /// Finds a system by exact name equal to the captured s.Name, so any system that shares the
        /// name matches, not just the object s itself.
        /// </summary>
        public override bool Invoke(SystemDecl system)
        {
            return string.Equals(system.Name, this.s.Name);
        }
    }

    [Serializable]
    internal sealed class bbc : FSharpFunc<SystemDecl, bool>
    {
        public SystemDecl s;

        [DebuggerNonUserCode]
        internal bbc(SystemDecl s)
        {
            this.s = s;
        }
        /// <summary>
        /// Same name test as bbb, held in a separate object with its own captured system.
        /// </summary>
        public override bool Invoke(SystemDecl system)
        {
            return string.Equals(system.Name, this.s.Name);
        }
    }

    [Serializable]
    internal sealed class bbd : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, WorkDecl>>
    {
        [DebuggerNonUserCode]
        internal bbd()
        {
        }
        /// <summary>
        /// Tags a work declared directly on a system with a None owner; null is how F# stores None.
        /// </summary>
        public override Tuple<FSharpOption<string>, WorkDecl> Invoke(WorkDecl work)
        {
            return new Tuple<FSharpOption<string>, WorkDecl>(null, work);
        }

        internal static readonly bbd eha = new bbd();
    }

    [Serializable]
    internal sealed class bbe : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, WorkDecl>>
    {
        public FlowDecl flow;

        [DebuggerNonUserCode]
        internal bbe(FlowDecl flow)
        {
            this.flow = flow;
        }
        /// <summary>
        /// Tags a work declared inside a flow with Some flow name, so later tests can tell it apart
        /// from a system-level work that has the same name.
        /// </summary>
        public override Tuple<FSharpOption<string>, WorkDecl> Invoke(WorkDecl work)
        {
            return new Tuple<FSharpOption<string>, WorkDecl>(FSharpOption<string>.Some(this.flow.Name), work);
        }
    }

    [Serializable]
    internal sealed class bbf : FSharpFunc<WorkInstanceOrigin, bool>
    {
        public SystemDecl s;

        [DebuggerNonUserCode]
        internal bbf(SystemDecl s)
        {
            this.s = s;
        }
        /// <summary>
        /// Keeps only work instance origins whose SystemName equals the captured system's name.
        /// </summary>
        public override bool Invoke(WorkInstanceOrigin origin)
        {
            return string.Equals(origin.SystemName, this.s.Name);
        }
    }

    [Serializable]
    internal sealed class bbg : FSharpFunc<WorkInstanceOrigin, FSharpList<int>>
    {
        [DebuggerNonUserCode]
        internal bbg()
        {
        }
        /// <summary>
        /// Projects an origin to its system coordinate list. This needs no state, so the shared
        /// instance ehb is used.
        /// </summary>
        public override FSharpList<int> Invoke(WorkInstanceOrigin origin)
        {
            return origin.SystemCoordinates;
        }

        internal static readonly bbg ehb = new bbg();
    }

    /// <summary>
    /// Last step of an int -&gt; int -&gt; string curried chain; it forwards the second integer to
    /// the function it holds.
    /// </summary>
    [Serializable]
    internal sealed class bbh : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> clo2;

        [DebuggerNonUserCode]
        internal bbh(FSharpFunc<int, string> clo2)
        {
            this.clo2 = clo2;
        }
        public override string Invoke(int arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    [Serializable]
    internal sealed class bbi : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> clo1;

        [DebuggerNonUserCode]
        internal bbi(FSharpFunc<int, FSharpFunc<int, string>> clo1)
        {
            this.clo1 = clo1;
        }
        /// <summary>
        /// Applies the first integer and wraps what remains in bbh, matching the string chain
        /// formed by bas and bar.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            FSharpFunc<int, string> next = this.clo1.Invoke(arg10);
            return new bbh(next);
        }
    }

    [Serializable]
    internal sealed class bbj : FSharpFunc<string, bool>
    {
        [DebuggerNonUserCode]
        internal bbj()
        {
        }
        public override bool Invoke(string origin)
        {
            // Only a string that both starts and ends with a double quote is split through
            // authoredReferenceParts; any unquoted string passes at once.
            if (origin.StartsWith("\"") && origin.EndsWith("\""))
            {
                int partCount = authoredReferenceParts(origin).Length;
                // A quoted string is rejected only when it splits into exactly one part; zero
                // parts or two or more parts pass.
                return !(partCount == 1);
            }
            return true;
        }

        internal static readonly bbj ehc = new bbj();
    }

    [Serializable]
    internal sealed class bbk : FSharpFunc<string, FSharpOption<int>>
    {
        public FSharpMap<string, int> bindings;

        [DebuggerNonUserCode]
        internal bbk(FSharpMap<string, int> bindings)
        {
            this.bindings = bindings;
        }
        /// <summary>
        /// Turns a coordinate token into an integer. A literal number wins over a binding with the
        /// same key, so "3" gives Some 3 even if "3" is bound. "n" with bindings {n: 4} gives Some
        /// 4, and an unbound, non-numeric token gives None.
        /// </summary>
        public override FSharpOption<int> Invoke(string value)
        {
            int parsed = 0;
            // int.TryParse uses the current culture and accepts leading or trailing whitespace and
            // a sign, so " -2" parses as -2.
            if (int.TryParse(value, out parsed))
            {
                return FSharpOption<int>.Some(parsed);
            }
            return MapModule.TryFind<string, int>(value, this.bindings);
        }
    }

    [Serializable]
    internal sealed class bbl : FSharpFunc<FSharpOption<int>, bool>
    {
        [DebuggerNonUserCode]
        internal bbl()
        {
        }
        /// <summary>
        /// Reports whether an option holds a value; None is stored as null, so a null check is
        /// enough.
        /// </summary>
        public override bool Invoke(FSharpOption<int> option)
        {
            return option != null;
        }

        internal static readonly bbl ehd = new bbl();
    }

    [Serializable]
    internal sealed class bbm : FSharpFunc<FSharpOption<int>, FSharpOption<int>>
    {
        [DebuggerNonUserCode]
        internal bbm()
        {
        }
        /// <summary>
        /// Identity on options; it returns the option it is given without unwrapping or changing
        /// it.
        /// </summary>
        public override FSharpOption<int> Invoke(FSharpOption<int> x)
        {
            return x;
        }

        internal static readonly bbm ehe = new bbm();
    }

    [Serializable]
    internal sealed class bbn : FSharpFunc<Tuple<FSharpOption<string>, WorkDecl>, Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>>>
    {
        public FSharpOption<FSharpList<string>> selectors;

        [DebuggerNonUserCode]
        internal bbn(FSharpOption<FSharpList<string>> selectors)
        {
            this.selectors = selectors;
        }
        /// <summary>
        /// Projects an (owner, work) pair to (owner, work name, selectors), with the same captured
        /// selectors option attached to every element.
        /// </summary>
        public override Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>> Invoke(Tuple<FSharpOption<string>, WorkDecl> tupledArg)
        {
            FSharpOption<string> owner = tupledArg.Item1;
            WorkDecl work = tupledArg.Item2;
            return new Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>>(owner, work.Name, this.selectors);
        }
    }

    [Serializable]
    internal sealed class bbo : FSharpFunc<Tuple<FSharpOption<string>, WorkDecl>, bool>
    {
        public FSharpOption<string> flowName;

        public string name;

        [DebuggerNonUserCode]
        internal bbo(FSharpOption<string> flowName, string name)
        {
            this.flowName = flowName;
            this.name = name;
        }
        /// <summary>
        /// Selects declarations with the given work name. When flowName is None, the owner is
        /// ignored; otherwise the owners must be structurally equal. For example, with flowName
        /// Some "F", the pair (Some "F", W) matches but (None, W) does not, and with flowName None
        /// both match.
        /// </summary>
        public override bool Invoke(Tuple<FSharpOption<string>, WorkDecl> tupledArg)
        {
            FSharpOption<string> owner = tupledArg.Item1;
            WorkDecl work = tupledArg.Item2;
            if (string.Equals(work.Name, this.name))
            {
                if (this.flowName == null)
                {
                    return true;
                }
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(owner, this.flowName);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class bbp : FSharpFunc<Tuple<FSharpOption<string>, WorkDecl>, Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>>>
    {
        public FSharpOption<FSharpList<string>> selectors;

        [DebuggerNonUserCode]
        internal bbp(FSharpOption<FSharpList<string>> selectors)
        {
            this.selectors = selectors;
        }
        /// <summary>
        /// Builds the same (owner, name, selectors) triple as bbn, using this object's own captured
        /// selectors.
        /// </summary>
        public override Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>> Invoke(Tuple<FSharpOption<string>, WorkDecl> tupledArg)
        {
            FSharpOption<string> owner = tupledArg.Item1;
            WorkDecl work = tupledArg.Item2;
            return new Tuple<FSharpOption<string>, string, FSharpOption<FSharpList<string>>>(owner, work.Name, this.selectors);
        }
    }

    [Serializable]
    internal sealed class bbq : FSharpFunc<Tuple<FSharpOption<string>, WorkDecl>, bool>
    {
        public string owner;

        public string name;

        [DebuggerNonUserCode]
        internal bbq(string owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }
        /// <summary>
        /// Unlike bbo, the owner must be Some owner, so a system-level declaration with a None
        /// owner never matches, even when its work name is equal.
        /// </summary>
        public override bool Invoke(Tuple<FSharpOption<string>, WorkDecl> tupledArg)
        {
            FSharpOption<string> workOwner = tupledArg.Item1;
            WorkDecl work = tupledArg.Item2;
            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(workOwner, FSharpOption<string>.Some(this.owner)))
            {
                return string.Equals(work.Name, this.name);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed partial class bbr : FSharpFunc<string, FSharpOption<string>>
    {
        /// <summary>
        /// System that declares the works being resolved.
        /// </summary>
        public SystemDecl s;

        /// <summary>
        /// Flow the reference is resolved within, or None at system level.
        /// </summary>
        public FSharpOption<string> flowName;

        public SdfSourceContext ctx;

        /// <summary>
        /// Every (owner, work) declaration in scope, tagged as bbd and bbe build them.
        /// </summary>
        public FSharpList<Tuple<FSharpOption<string>, WorkDecl>> declarations;

        /// <summary>
        /// Labels keyed by owner, work name and coordinate list, so a single work can carry a
        /// different label at each coordinate.
        /// </summary>
        public FSharpMap<Tuple<FSharpOption<string>, string, FSharpList<int>>, string> labels;

        /// <summary>
        /// Coordinates of the instance currently being handled, used together with the labels key.
        /// </summary>
        public FSharpList<int> currentCoords;

        [DebuggerNonUserCode]
        internal bbr(SystemDecl s, FSharpOption<string> flowName, SdfSourceContext ctx, FSharpList<Tuple<FSharpOption<string>, WorkDecl>> declarations, FSharpMap<Tuple<FSharpOption<string>, string, FSharpList<int>>, string> labels, FSharpList<int> currentCoords)
        {
            this.s = s;
            this.flowName = flowName;
            this.ctx = ctx;
            this.declarations = declarations;
            this.labels = labels;
            this.currentCoords = currentCoords;
        }
    }
}
