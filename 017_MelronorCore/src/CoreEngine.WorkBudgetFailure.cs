/*
 * Gives WorkBudgetFailure value-based equality, hashing and ordering over its five values, and
 * defines small function objects that adapt curried functions for the engine. Comparison and
 * equality look at SystemIndex, FlowIndex, WorkIndex, ApiIndex and then Diagnostic, and stop at
 * the first difference. Hashing folds the same five values in the reverse order. The overloads
 * that take a comparer pass it down to the fields and to Diagnostic, while the parameterless ones
 * use F# generic equality defaults. The function objects either call expandedInstanceCount or
 * workInstanceCounter with a captured reference cell holding an optional failure, or take one
 * argument at a time and wrap the rest, so a final sequence argument can be given as an F# list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    internal sealed partial class WorkBudgetFailure : global::System.IEquatable<global::Melronor.Core.CoreEngine.WorkBudgetFailure>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Core.CoreEngine.WorkBudgetFailure>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Orders two failures by SystemIndex, then FlowIndex, WorkIndex, ApiIndex and finally
        /// Diagnostic, returning the first nonzero result. The comparer is used for the three
        /// middle indices, while SystemIndex is compared directly as an int. The argument is cast
        /// before any check, so a non-null object of another type throws InvalidCastException
        /// instead of being ordered.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Core.CoreEngine.WorkBudgetFailure a = (global::Melronor.Core.CoreEngine.WorkBudgetFailure)obj;
            if (this != null)
            {
                if ((global::Melronor.Core.CoreEngine.WorkBudgetFailure)obj != null)
                {
                    int b;
                    int c = SystemIndex;
                    int d = a.SystemIndex;
                    // Gives -1, 0 or 1 without subtracting, so even a very large gap between the
                    // indices yields only the sign. For example, SystemIndex 3 against 5 gives 0 -
                    // 1 = -1, and the method returns -1 straight away.
                    b = ((c > d) ? 1 : 0) - ((c < d) ? 1 : 0);
                    if (b < 0)
                    {
                        return b;
                    }

                    if (b > 0)
                    {
                        return b;
                    }

                    // Reached only when the SystemIndex values are equal, and reuses c for the
                    // FlowIndex result under the caller's comparer.
                    c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, FlowIndex, a.FlowIndex);
                    if (c < 0)
                    {
                        return c;
                    }

                    if (c > 0)
                    {
                        return c;
                    }

                    // A tie on FlowIndex falls through to WorkIndex, again decided by the caller's
                    // comparer.
                    d = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, WorkIndex, a.WorkIndex);
                    if (d < 0)
                    {
                        return d;
                    }

                    if (d > 0)
                    {
                        return d;
                    }

                    // ApiIndex is the last index consulted; only a full tie on all four indices
                    // reaches Diagnostic.
                    int e = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ApiIndex, a.ApiIndex);
                    if (e < 0)
                    {
                        return e;
                    }

                    if (e > 0)
                    {
                        return e;
                    }

                    // Diagnostic breaks the final tie through its own comparer-aware CompareTo, so
                    // its ordering rules decide between failures whose indices all match.
                    global::Melronor.Core.Diagnostic f = Diagnostic;
                    global::Melronor.Core.Diagnostic h = a.Diagnostic;
                    return f.CompareTo(h, comp);
                }

                // A non-null instance sorts after a null argument.
                return 1;
            }

            if ((global::Melronor.Core.CoreEngine.WorkBudgetFailure)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds the five values into one int, starting from zero, taking Diagnostic first and
        /// SystemIndex last. Each step adds a fixed constant, the field hash and two shifted copies
        /// of the running value, so swapping any two steps changes the result. Equality and hashing
        /// read the same five values, which lets equal instances under one comparer hash alike.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int a = 0;
                // Because a starts at zero, the shift terms are zero here, so this step is just
                // the constant plus the Diagnostic hash. In later steps a running value of 8 would
                // add 8 << 6 = 512 and 8 >> 2 = 2, so 514 in total, before the next field hash.
                a = -1640531527 + (Diagnostic.GetHashCode(comp) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ApiIndex) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, WorkIndex) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, FlowIndex) + ((a << 6) + (a >> 2)));
                // SystemIndex is an int and is added as its own hash, without going through the
                // comparer.
                a = -1640531527 + (SystemIndex + ((a << 6) + (a >> 2)));
                return a;
            }

            return 0;
        }

        /// <summary>
        /// Passes F#'s generic equality comparer, so the plain hash matches the comparer-based hash
        /// computed with that default.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equality that takes a comparer. SystemIndex is compared with ==, the other three indices
        /// go through the comparer, and Diagnostic comes last through its own comparer-aware
        /// Equals. The &amp;&amp; chain stops at the first mismatch, so Diagnostic is compared only
        /// when all four indices agree.
        /// </summary>
        internal bool Equals(global::Melronor.Core.CoreEngine.WorkBudgetFailure obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The order of checks matches CompareTo, which keeps Equals and a zero
                    // CompareTo in step on the index fields.
                    if (SystemIndex == obj.SystemIndex && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, FlowIndex, obj.FlowIndex) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, WorkIndex, obj.WorkIndex) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ApiIndex, obj.ApiIndex))
                    {
                        global::Melronor.Core.Diagnostic a = Diagnostic;
                        global::Melronor.Core.Diagnostic b = obj.Diagnostic;
                        return a.Equals(b, comp);
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// IStructuralEquatable entry point: a null argument, or one of another type, makes the
        /// as-cast yield null and the result false before any field is read.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Core.CoreEngine.WorkBudgetFailure b = this;
            global::Melronor.Core.CoreEngine.WorkBudgetFailure a = obj as global::Melronor.Core.CoreEngine.WorkBudgetFailure;
            if (a != null)
            {
                return b.Equals(a, comp);
            }

            return false;
        }

        /// <summary>
        /// Typed equality without a caller comparer. The indices use F# generic equality in its
        /// equivalence-relation form, and Diagnostic uses its own Equals, checked in the same order
        /// as the comparer overload.
        /// </summary>
        public bool Equals(global::Melronor.Core.CoreEngine.WorkBudgetFailure obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // SystemIndex is compared first because it is a plain int and costs nothing. A
                    // mismatch there skips the generic calls entirely.
                    if (SystemIndex == obj.SystemIndex && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(FlowIndex, obj.FlowIndex) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(WorkIndex, obj.WorkIndex) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ApiIndex, obj.ApiIndex))
                    {
                        return Diagnostic.Equals(obj.Diagnostic);
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Overrides Object.Equals together with the sealed GetHashCode above. Any argument that is
        /// not a WorkBudgetFailure, null included, is unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::Melronor.Core.CoreEngine.WorkBudgetFailure a = obj as global::Melronor.Core.CoreEngine.WorkBudgetFailure;
            if (a != null)
            {
                return Equals(a);
            }

            return false;
        }
    }

    /// <summary>
    /// Four-argument function object that carries a shared failure cell and one system index. Each
    /// call passes its flow index, work index, path and integer sequence to expandedInstanceCount.
    /// Deriving from the optimized closure base lets a caller supply all four arguments in one call
    /// rather than one at a time.
    /// </summary>
    [global::System.Serializable]
    internal sealed class hs : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpOption<int>, string, global::System.Collections.Generic.IEnumerable<int>, int>
    {
        /// <summary>
        /// Reference cell holding an optional WorkBudgetFailure. It is the very cell object the
        /// creator passed in, so a write through it by any holder is seen by all the others.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.CoreEngine.WorkBudgetFailure>> failure;

        /// <summary>
        /// System index fixed at construction and passed unchanged on every call.
        /// </summary>
        public int systemIndex;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal hs(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.CoreEngine.WorkBudgetFailure>> failure, int systemIndex)
            : base()
        {
            this.failure = failure;
            this.systemIndex = systemIndex;
        }

        public override int Invoke(global::Microsoft.FSharp.Core.FSharpOption<int> flowIndex, global::Microsoft.FSharp.Core.FSharpOption<int> workIndex, string path, global::System.Collections.Generic.IEnumerable<int> sizes)
        {
            // Returns whatever count expandedInstanceCount gives for these arguments; no checking
            // or adjustment happens here.
            return global::Melronor.Core.CoreEngine.expandedInstanceCount(failure, systemIndex, flowIndex, workIndex, path, sizes);
        }
    }

    /// <summary>
    /// Second step of a curried string-to-string-to-string function. It holds the function already
    /// applied to the first string and applies it to the second.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ht : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ht(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
            : base()
        {
            this.clo2 = clo2;
        }

        /// <summary>
        /// Forwards the string unchanged to the held function and returns its result.
        /// </summary>
        public override string Invoke(string arg20)
        {
            return clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// First step of the same curried shape. Applying the first string to clo1 gives a partly
    /// applied function, which is wrapped in ht so the second string can be supplied later.
    /// </summary>
    [global::System.Serializable]
    internal sealed class hu : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal hu(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
            : base()
        {
            this.clo1 = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> a = clo1.Invoke(arg10);
            // Each call builds a new ht, so two partial applications with different first strings
            // never share state here.
            return new global::Melronor.Core.CoreEngine.ht(a);
        }
    }

    /// <summary>
    /// Second step paired with hx, with the same forwarding behaviour as ht.
    /// </summary>
    [global::System.Serializable]
    internal sealed class hw : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal hw(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
            : base()
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// First step paired with hw: it applies clo1 to the first string and wraps the result in hw.
    /// </summary>
    [global::System.Serializable]
    internal sealed class hx : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal hx(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
            : base()
        {
            this.clo1 = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> a = clo1.Invoke(arg10);
            return new global::Melronor.Core.CoreEngine.hw(a);
        }
    }

    /// <summary>
    /// Last step of the chain that begins at ic. It takes an F# list and hands it to clo4, which
    /// expects a sequence of ints; the list type implements that interface.
    /// </summary>
    [global::System.Serializable]
    internal sealed class hy : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int> clo4;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal hy(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int> clo4)
            : base()
        {
            this.clo4 = clo4;
        }

        public override int Invoke(global::Microsoft.FSharp.Collections.FSharpList<int> arg40)
        {
            return clo4.Invoke(arg40);
        }
    }

    /// <summary>
    /// Fourth step: it applies the string argument to clo3, then wraps the returned sequence-taking
    /// function in hy so the last argument can be a list.
    /// </summary>
    [global::System.Serializable]
    internal sealed class hz : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>> clo3;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal hz(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>> clo3)
            : base()
        {
            this.clo3 = clo3;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int> Invoke(string arg30)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int> a = clo3.Invoke(arg30);
            return new global::Melronor.Core.CoreEngine.hy(a);
        }
    }

    /// <summary>
    /// Third step: it applies the second optional index to clo2 and wraps what remains in hz.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ia : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>> clo2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ia(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>> clo2)
            : base()
        {
            this.clo2 = clo2;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>> Invoke(global::Microsoft.FSharp.Core.FSharpOption<int> arg20)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>> a = clo2.Invoke(arg20);
            return new global::Melronor.Core.CoreEngine.hz(a);
        }
    }

    /// <summary>
    /// Second step: it applies the first optional index to clo1 and wraps what remains in ia.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ib : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>>> clo1;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ib(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>>> clo1)
            : base()
        {
            this.clo1 = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>> Invoke(global::Microsoft.FSharp.Core.FSharpOption<int> arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>> a = clo1.Invoke(arg10);
            return new global::Melronor.Core.CoreEngine.ia(a);
        }
    }

    /// <summary>
    /// Entry of a five-step curried chain. Given a system index, it asks workInstanceCounter for a
    /// function over two optional indices, a string and an integer sequence, and wraps it in ib.
    /// The remaining arguments then pass through ib, ia, hz and hy in turn, the last taking an F#
    /// list. For example, applying 2, two options, a path and the list [3; 4] reaches
    /// workInstanceCounter's function with 2 bound first and [3; 4] passed as its sequence
    /// argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ic : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>>>>
    {
        /// <summary>
        /// Failure cell handed to workInstanceCounter each time a system index is applied, shared
        /// by every function this object produces.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.CoreEngine.WorkBudgetFailure>> failure;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ic(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.CoreEngine.WorkBudgetFailure>> failure)
            : base()
        {
            this.failure = failure;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>>> Invoke(int arg00)
        {
            // workInstanceCounter is called once per applied system index; every result it returns
            // here is tied to the same captured cell.
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>>> result = global::Melronor.Core.CoreEngine.workInstanceCounter(failure, arg00);
            return new global::Melronor.Core.CoreEngine.ib(result);
        }
    }

    /// <summary>
    /// Second step of a curried string-to-string-to-string function that forwards its string to the
    /// held function, as ht does.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ie : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ie(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
            : base()
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// First step paired with ie: it applies clo1 to the first string and wraps the partial result
    /// in ie.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ig : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ig(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
            : base()
        {
            this.clo1 = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> a = clo1.Invoke(arg10);
            return new global::Melronor.Core.CoreEngine.ie(a);
        }
    }

    /// <summary>
    /// Last step of the chain that begins at il: it passes the F# list to clo4 as an integer
    /// sequence.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ih : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int> clo4;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ih(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int> clo4)
            : base()
        {
            this.clo4 = clo4;
        }

        public override int Invoke(global::Microsoft.FSharp.Collections.FSharpList<int> arg40)
        {
            return clo4.Invoke(arg40);
        }
    }

    /// <summary>
    /// Fourth step of the il chain: it applies the string and wraps the sequence-taking rest in ih.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ii : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>> clo3;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ii(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>> clo3)
            : base()
        {
            this.clo3 = clo3;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int> Invoke(string arg30)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int> a = clo3.Invoke(arg30);
            return new global::Melronor.Core.CoreEngine.ih(a);
        }
    }

    /// <summary>
    /// Third step of the il chain: it applies the second optional index and wraps the rest in ii.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ij : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>> clo2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ij(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>> clo2)
            : base()
        {
            this.clo2 = clo2;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>> Invoke(global::Microsoft.FSharp.Core.FSharpOption<int> arg20)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>> a = clo2.Invoke(arg20);
            return new global::Melronor.Core.CoreEngine.ii(a);
        }
    }

    /// <summary>
    /// Second step of the il chain: it applies the first optional index and wraps the rest in ij.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ik : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>>> clo1;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ik(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>>> clo1)
            : base()
        {
            this.clo1 = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>> Invoke(global::Microsoft.FSharp.Core.FSharpOption<int> arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>> a = clo1.Invoke(arg10);
            return new global::Melronor.Core.CoreEngine.ij(a);
        }
    }

    /// <summary>
    /// Entry of a second five-step chain with the same shape as ic. It calls workInstanceCounter
    /// with its captured failure cell and the applied system index, then passes the later arguments
    /// through ik, ij, ii and ih.
    /// </summary>
    [global::System.Serializable]
    internal sealed class il : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>>>>
    {
        /// <summary>
        /// Failure cell given to workInstanceCounter on each application; all functions built from
        /// this object share it.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.CoreEngine.WorkBudgetFailure>> failure;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal il(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.CoreEngine.WorkBudgetFailure>> failure)
            : base()
        {
            this.failure = failure;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<int>, int>>>> Invoke(int arg00)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<int>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<int>, int>>>> result = global::Melronor.Core.CoreEngine.workInstanceCounter(failure, arg00);
            // Wrapping in ik makes the next argument, an optional index, flow into the rest of
            // this chain rather than the ic one.
            return new global::Melronor.Core.CoreEngine.ik(result);
        }
    }

    /// <summary>
    /// Stateless function object that maps a DimensionDecl to its Size.
    /// </summary>
    [global::System.Serializable]
    internal sealed class im : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.DimensionDecl, int>
    {
        /// <summary>
        /// Single shared instance: the class holds no fields, so one object can serve every caller.
        /// </summary>
        internal static readonly global::Melronor.Core.CoreEngine.im dyx = new global::Melronor.Core.CoreEngine.im();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal im()
            : base()
        {
        }

        public override int Invoke(global::Melronor.Core.DimensionDecl dimension)
        {
            // Returns Size as stored, without any range check or default.
            return dimension.Size;
        }
    }

    /// <summary>
    /// Second step of a curried string-to-string-to-string function that forwards its string to the
    /// held function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class io : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal io(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
            : base()
        {
            this.clo2 = clo2;
        }

        /// <summary>
        /// Applies clo2 to the argument and returns its result unchanged.
        /// </summary>
        public override string Invoke(string arg20)
        {
            return clo2.Invoke(arg20);
        }
    }
}
