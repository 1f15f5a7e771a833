/*
 * Gives the lifecycle receipt records nested in SilsCallLifecycle value equality, hashing and
 * ordering, and declares the state fields of the Entry record. ResultReceipt gets equality and
 * hashing over five fields. StartedReceipt holds a Binding. ResetReceipt and AbortReceipt each
 * hold a Binding plus Ready and OutputsCleared flags. For every receipt the typed Equals and
 * CompareTo do the real work: the object and IEqualityComparer/IComparer overloads cast and
 * delegate to them or repeat them, and the parameterless GetHashCode routes through the comparer
 * overload with GenericEqualityComparer. Equality checks fields in a fixed order and stops at the
 * first mismatch, while ordering compares Binding first and then the flags.
 */
namespace Melronor.Runtime;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

public static partial class SilsCallLifecycle {
    public sealed partial class ResultReceipt : System.IEquatable<ResultReceipt>, System.Collections.IStructuralEquatable, System.IComparable<ResultReceipt>, System.IComparable, System.Collections.IStructuralComparable {
        /// <summary>
        /// Folds five fields into one int, starting from 0, with the same step each time: num =
        /// constant + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)). The fields go in the order
        /// isFinal, output, kind, bindingOption, execId. Equal receipts hash alike because Equals
        /// compares exactly these five fields. The comparer reaches kind and bindingOption only;
        /// the two strings use string.GetHashCode, which on modern .NET is randomized per process.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this is ResultReceipt) {
                var obj = (ResultReceipt)this;
                int num = 0;
                // isFinal contributes 1 or 0, and with num still 0 the shifts add nothing, so
                // after this step num is -1640531526 for true or -1640531527 for false.
                num = -1640531527 + ((obj.isFinal ? 1 : 0) + ((num << 6) + (num >> 2)));
                string text = obj.output;
                int num3;
                // A null output contributes 0 to the fold; Equals still tells null apart from
                // other strings through string.Equals.
                if (text == null) {
                    num3 = 0;
                } else {
                    num3 = text.GetHashCode();
                }

                num = -1640531527 + (num3 + ((num << 6) + (num >> 2)));
                // kind is hashed through its own comparer-aware GetHashCode, so the supplied
                // comparer reaches any nested structure inside it.
                num = -1640531527 + (obj.kind.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // The FSharp.Core generic hash accepts None, which is null at runtime, without
                // dereferencing it, and hashes a Some Binding with the given comparer.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<SilsCallLifecycle.Binding>>(comp, obj.bindingOption) + ((num << 6) + (num >> 2)));
                // text and num3 are reused for the second string field, with the same null-as-0
                // rule.
                text = obj.execId;
                if (text == null) {
                    num3 = 0;
                } else {
                    num3 = text.GetHashCode();
                }

                num = -1640531527 + (num3 + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        /// <summary>
        /// Routing through GenericEqualityComparer makes dictionary lookups and the structural hash
        /// path give the same number for the same receipt.
        /// </summary>
        public override sealed int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks execId, then bindingOption, kind, output and isFinal, returning false at the
        /// first difference and true only when all five match. The strings use string.Equals, which
        /// is ordinal and treats two nulls as equal, so comp affects only bindingOption and kind.
        /// Example: two receipts that differ only in isFinal pass every check and return false at
        /// the last comparison.
        /// </summary>
        public bool Equals(ResultReceipt obj, IEqualityComparer comp) {
            if (this is ResultReceipt) {
                if (obj is ResultReceipt) {
                    var obj2 = (ResultReceipt)this;
                    var obj3 = (ResultReceipt)obj;
                    if (string.Equals(obj2.execId, obj3.execId)) {
                        // Two None values compare equal, and None against Some compares unequal,
                        // before any Binding is examined.
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<SilsCallLifecycle.Binding>>(comp, obj2.bindingOption, obj3.bindingOption)) {
                            var obj4 = obj2.kind;
                            var obj5 = obj3.kind;
                            if (obj4.Equals(obj5, comp)) {
                                if (string.Equals(obj2.output, obj3.output)) {
                                    return obj2.isFinal == obj3.isFinal;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj is ResultReceipt);
        }

        /// <summary>
        /// A null or non-receipt argument yields false; otherwise this delegates, so both equality
        /// paths share one field order.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            ResultReceipt receipt = this;
            if (obj is ResultReceipt) {
                ResultReceipt receipt2 = (ResultReceipt)obj;
                return receipt.Equals(receipt2, comp);
            }

            return false;
        }

        /// <summary>
        /// Follows the same chain as the comparer overload, but bindingOption uses
        /// GenericEqualityERIntrinsic and kind its plain Equals. F# equivalence-relation equality
        /// treats a floating-point NaN as equal to itself, which keeps Equals reflexive for keys.
        /// </summary>
        public bool Equals(ResultReceipt obj) {
            if (this is ResultReceipt) {
                if (obj is ResultReceipt) {
                    var obj2 = (ResultReceipt)this;
                    var obj3 = (ResultReceipt)obj;
                    if (string.Equals(obj2.execId, obj3.execId)) {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<SilsCallLifecycle.Binding>>(obj2.bindingOption, obj3.bindingOption)) {
                            var kind1 = obj2.kind;
                            var kind2 = obj3.kind;
                            if (kind1.Equals(kind2)) {
                                if (string.Equals(obj2.output, obj3.output)) {
                                    return obj2.isFinal == obj3.isFinal;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj is ResultReceipt);
        }

        /// <summary>
        /// The cast happens only after the type test, so null or another type gives false instead
        /// of an exception.
        /// </summary>
        public override sealed bool Equals(object obj) {
            if (obj is ResultReceipt) {
                return Equals((ResultReceipt)obj);
            }

            return false;
        }
    }

    /// <summary>
    /// Equality, hash and order here depend on Binding alone, so two started receipts for equal
    /// bindings are interchangeable as keys.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class StartedReceipt : System.IEquatable<StartedReceipt>, System.Collections.IStructuralEquatable, System.IComparable<StartedReceipt>, System.IComparable, System.Collections.IStructuralComparable {
        /// <summary>
        /// Hidden from debugger views so the watch window shows the Binding property once instead
        /// of also showing its backing field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsCallLifecycle.Binding binding5;
        /// <summary>
        /// Field index 0 tells FSharp.Core record reflection the field order, which the "%+A"
        /// formatting in ToString follows.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SilsCallLifecycle.Binding Binding { [DebuggerNonUserCode] get => binding5; }

        /// <summary>
        /// DynamicDependency keeps this type's fields and properties when the constructor survives
        /// trimming, since the reflection-based "%+A" formatter reads them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties, typeof(StartedReceipt))]
        public StartedReceipt(SilsCallLifecycle.Binding binding) {
            // The Binding is stored without a null check, while the equality, ordering and hash
            // members call methods on it, so they expect a non-null Binding.
            binding5 = binding;
        }

        public override string ToString() {
            // Uses the FSharp.Core "%+A" structured specifier to print the record with its field
            // names; the format object is built anew on each call.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<StartedReceipt, string>, Unit, string, string, StartedReceipt>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordering is exactly Binding.CompareTo under GenericComparer. A null argument gives 1, so
        /// every receipt sorts after null.
        /// </summary>
        public int CompareTo(StartedReceipt obj) {
            if (this is StartedReceipt) {
                if (obj is StartedReceipt) {
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    var binding = binding5;
                    var binding2 = obj.binding5;
                    return binding.CompareTo(binding2, genericComparer);
                }

                return 1;
            }

            if (!(obj is StartedReceipt)) {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument of another type, while null casts
        /// to null and takes the branch that returns 1.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((StartedReceipt)obj);
        }

        /// <summary>
        /// Passes the caller's comparer down to Binding, so a structural comparison of an enclosing
        /// value reaches it. The cast runs before the type test, so another type throws here rather
        /// than returning a value.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            StartedReceipt receipt = (StartedReceipt)obj;
            if (this is StartedReceipt) {
                if (obj is StartedReceipt) {
                    var binding = binding5;
                    var binding2 = receipt.binding5;
                    return binding.CompareTo(binding2, comp);
                }

                return 1;
            }

            if (!(obj is StartedReceipt)) {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// With one field the fold runs once from 0, so the result is -1640531527 plus the
        /// Binding's comparer-aware hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this is StartedReceipt) {
                var obj = (StartedReceipt)this;
                int num = 0;
                num = -1640531527 + (obj.binding5.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public override sealed int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The receipts are equal exactly when their Bindings are equal under comp; a null argument
        /// gives false.
        /// </summary>
        public bool Equals(StartedReceipt obj, IEqualityComparer comp) {
            if (this is StartedReceipt) {
                if (obj is StartedReceipt) {
                    var obj2 = (StartedReceipt)this;
                    var obj3 = (StartedReceipt)obj;
                    return obj2.binding5.Equals(obj3.binding5, comp);
                }

                return false;
            }

            return !(obj is StartedReceipt);
        }

        public bool Equals(object obj, IEqualityComparer comp) {
            StartedReceipt receipt = this;
            if (obj is StartedReceipt) {
                StartedReceipt receipt2 = (StartedReceipt)obj;
                return receipt.Equals(receipt2, comp);
            }

            return false;
        }

        /// <summary>
        /// The IEquatable path uses Binding's own Equals with no comparer.
        /// </summary>
        public bool Equals(StartedReceipt obj) {
            if (this is StartedReceipt) {
                if (obj is StartedReceipt) {
                    var obj2 = (StartedReceipt)this;
                    var obj3 = (StartedReceipt)obj;
                    return obj2.binding5.Equals(obj3.binding5);
                }

                return false;
            }

            return !(obj is StartedReceipt);
        }

        public override sealed bool Equals(object obj) {
            if (obj is StartedReceipt) {
                return Equals((StartedReceipt)obj);
            }

            return false;
        }
    }

    /// <summary>
    /// All three values, Binding, Ready and OutputsCleared, take part in equality, hash and order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ResetReceipt : System.IEquatable<ResetReceipt>, System.Collections.IStructuralEquatable, System.IComparable<ResetReceipt>, System.IComparable, System.Collections.IStructuralComparable {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsCallLifecycle.Binding binding4;
        /// <summary>
        /// ready backs Ready and is the second ordering key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool ready;
        /// <summary>
        /// outputsCleared backs OutputsCleared and is the last ordering key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool outputsCleared;
        /// <summary>
        /// Indices 0, 1 and 2 fix the field order that FSharp.Core reflection reports and that
        /// ToString prints.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SilsCallLifecycle.Binding Binding { [DebuggerNonUserCode] get => binding4; }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public bool Ready { [DebuggerNonUserCode] get => ready; }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool OutputsCleared { [DebuggerNonUserCode] get => outputsCleared; }

        [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties, typeof(ResetReceipt))]
        public ResetReceipt(SilsCallLifecycle.Binding binding, bool ready, bool outputsCleared) {
            binding4 = binding;
            this.ready = ready;
            this.outputsCleared = outputsCleared;
        }

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ResetReceipt, string>, Unit, string, string, ResetReceipt>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares lexicographically: Binding first, then ready, then outputsCleared, returning at
        /// the first nonzero step. Each flag maps to 1 or 0 and the two are subtracted, so false
        /// sorts before true. Example: with equal Bindings, Ready=false/OutputsCleared=true against
        /// Ready=true/OutputsCleared=false gives 0 - 1 = -1 at the ready step, and outputsCleared
        /// is never read.
        /// </summary>
        public int CompareTo(ResetReceipt obj) {
            if (this is ResetReceipt) {
                if (obj is ResetReceipt) {
                    int num = 0;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    var binding = binding4;
                    var binding2 = obj.binding4;
                    num = binding.CompareTo(binding2, genericComparer);
                    if (num < 0) {
                        return num;
                    }

                    if (num > 0) {
                        return num;
                    }

                    int num3;
                    var ready1 = ready;
                    var ready2 = obj.ready;
                    // The difference can only be -1, 0 or 1, so this subtraction cannot overflow.
                    num3 = (ready1 ? 1 : 0) - (ready2 ? 1 : 0);
                    if (num3 < 0) {
                        return num3;
                    }

                    if (num3 > 0) {
                        return num3;
                    }

                    // The ready1 and ready2 locals are reused for the outputsCleared pair; the
                    // result is returned directly because this is the last key.
                    ready1 = outputsCleared;
                    ready2 = obj.outputsCleared;
                    return (ready1 ? 1 : 0) - (ready2 ? 1 : 0);
                }

                return 1;
            }

            if (!(obj is ResetReceipt)) {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// An argument of another type throws InvalidCastException, and null reaches the typed
        /// overload, which returns 1.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((ResetReceipt)obj);
        }

        /// <summary>
        /// Same ordering as the typed overload, but the caller's comparer goes to Binding. The cast
        /// runs before the type test, so another type throws instead of returning.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            ResetReceipt receipt = (ResetReceipt)obj;
            if (this is ResetReceipt) {
                if (obj is ResetReceipt) {
                    int num = 0;
                    var binding = binding4;
                    var binding2 = receipt.binding4;
                    num = binding.CompareTo(binding2, comp);
                    if (num < 0) {
                        return num;
                    }

                    if (num > 0) {
                        return num;
                    }

                    int num3;
                    var ready1 = ready;
                    var ready2 = receipt.ready;
                    num3 = (ready1 ? 1 : 0) - (ready2 ? 1 : 0);
                    if (num3 < 0) {
                        return num3;
                    }

                    if (num3 > 0) {
                        return num3;
                    }

                    ready1 = outputsCleared;
                    ready2 = receipt.outputsCleared;
                    return (ready1 ? 1 : 0) - (ready2 ? 1 : 0);
                }

                return 1;
            }

            if (!(obj is ResetReceipt)) {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Folds in the reverse of the ordering keys: outputsCleared, ready, then Binding. First
        /// step: outputsCleared true gives num = -1640531527 + 1 = -1640531526, and false gives
        /// -1640531527.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this is ResetReceipt) {
                var obj = (ResetReceipt)this;
                int num = 0;
                num = -1640531527 + ((obj.outputsCleared ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((obj.ready ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (obj.binding4.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public override sealed int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Binding under comp first, then ready, then outputsCleared, each short-circuiting to
        /// false on a mismatch.
        /// </summary>
        public bool Equals(ResetReceipt obj, IEqualityComparer comp) {
            if (this is ResetReceipt) {
                if (obj is ResetReceipt) {
                    var obj2 = (ResetReceipt)this;
                    var obj3 = (ResetReceipt)obj;
                    if (obj2.binding4.Equals(obj3.binding4, comp)) {
                        if (obj2.ready == obj3.ready) {
                            return obj2.outputsCleared == obj3.outputsCleared;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj is ResetReceipt);
        }

        /// <summary>
        /// A null or non-ResetReceipt argument returns false before the typed comparison runs.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            ResetReceipt receipt = this;
            if (obj is ResetReceipt) {
                ResetReceipt receipt2 = (ResetReceipt)obj;
                return receipt.Equals(receipt2, comp);
            }

            return false;
        }

        /// <summary>
        /// The IEquatable path uses Binding's own Equals with no comparer; the flags are compared
        /// the same way.
        /// </summary>
        public bool Equals(ResetReceipt obj) {
            if (this is ResetReceipt) {
                if (obj is ResetReceipt) {
                    var obj2 = (ResetReceipt)this;
                    var obj3 = (ResetReceipt)obj;
                    if (obj2.binding4.Equals(obj3.binding4)) {
                        if (obj2.ready == obj3.ready) {
                            return obj2.outputsCleared == obj3.outputsCleared;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj is ResetReceipt);
        }

        /// <summary>
        /// An AbortReceipt with identical values is not equal here, because the type test rejects
        /// it.
        /// </summary>
        public override sealed bool Equals(object obj) {
            if (obj is ResetReceipt) {
                return Equals((ResetReceipt)obj);
            }

            return false;
        }
    }

    /// <summary>
    /// Same shape and rules as ResetReceipt, but a separate type. Equals(object) rejects the other
    /// type, so an abort receipt and a reset receipt with equal values never compare equal.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AbortReceipt : System.IEquatable<AbortReceipt>, System.Collections.IStructuralEquatable, System.IComparable<AbortReceipt>, System.IComparable, System.Collections.IStructuralComparable {
        /// <summary>
        /// binding2 backs Binding and is the first key for equality, hash and order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsCallLifecycle.Binding binding2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool ready;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool outputsCleared;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SilsCallLifecycle.Binding Binding { [DebuggerNonUserCode] get => binding2; }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public bool Ready { [DebuggerNonUserCode] get => ready; }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool OutputsCleared { [DebuggerNonUserCode] get => outputsCleared; }

        /// <summary>
        /// The values are stored without validation; DynamicDependency keeps the members for
        /// reflection-based printing after trimming.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties, typeof(AbortReceipt))]
        public AbortReceipt(SilsCallLifecycle.Binding binding, bool ready, bool outputsCleared) {
            binding2 = binding;
            this.ready = ready;
            this.outputsCleared = outputsCleared;
        }

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AbortReceipt, string>, Unit, string, string, AbortReceipt>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic: Binding under GenericComparer, then ready, then outputsCleared, with
        /// false sorting before true. Example: with equal Bindings and equal ready,
        /// OutputsCleared=true against false returns 1 - 0 = 1. A null argument gives 1.
        /// </summary>
        public int CompareTo(AbortReceipt obj) {
            if (this is AbortReceipt) {
                if (obj is AbortReceipt) {
                    int num = 0;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    var binding = binding2;
                    var otherBinding = obj.binding2;
                    num = binding.CompareTo(otherBinding, genericComparer);
                    if (num < 0) {
                        return num;
                    }

                    if (num > 0) {
                        return num;
                    }

                    int num3;
                    var ready1 = ready;
                    var ready2 = obj.ready;
                    num3 = (ready1 ? 1 : 0) - (ready2 ? 1 : 0);
                    if (num3 < 0) {
                        return num3;
                    }

                    if (num3 > 0) {
                        return num3;
                    }

                    ready1 = outputsCleared;
                    ready2 = obj.outputsCleared;
                    return (ready1 ? 1 : 0) - (ready2 ? 1 : 0);
                }

                return 1;
            }

            if (!(obj is AbortReceipt)) {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// An argument of another type throws InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((AbortReceipt)obj);
        }

        /// <summary>
        /// Passes the caller's comparer to Binding and compares the flags as in the typed overload;
        /// the up-front cast throws for another type.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            AbortReceipt receipt = (AbortReceipt)obj;
            if (this is AbortReceipt) {
                if (obj is AbortReceipt) {
                    int num = 0;
                    var binding = binding2;
                    var otherBinding = receipt.binding2;
                    num = binding.CompareTo(otherBinding, comp);
                    if (num < 0) {
                        return num;
                    }

                    if (num > 0) {
                        return num;
                    }

                    int num3;
                    var ready1 = ready;
                    var ready2 = receipt.ready;
                    num3 = (ready1 ? 1 : 0) - (ready2 ? 1 : 0);
                    if (num3 < 0) {
                        return num3;
                    }

                    if (num3 > 0) {
                        return num3;
                    }

                    ready1 = outputsCleared;
                    ready2 = receipt.outputsCleared;
                    return (ready1 ? 1 : 0) - (ready2 ? 1 : 0);
                }

                return 1;
            }

            if (!(obj is AbortReceipt)) {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Uses the same fold as ResetReceipt: outputsCleared, ready, then the Binding hash under
        /// comp. Equal receipts therefore hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this is AbortReceipt) {
                var obj = (AbortReceipt)this;
                int num = 0;
                num = -1640531527 + ((obj.outputsCleared ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((obj.ready ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (obj.binding2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public override sealed int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Binding under comp, then both flags; a null or mismatched argument gives false.
        /// </summary>
        public bool Equals(AbortReceipt obj, IEqualityComparer comp) {
            if (this is AbortReceipt) {
                if (obj is AbortReceipt) {
                    var obj2 = (AbortReceipt)this;
                    var obj3 = (AbortReceipt)obj;
                    if (obj2.binding2.Equals(obj3.binding2, comp)) {
                        if (obj2.ready == obj3.ready) {
                            return obj2.outputsCleared == obj3.outputsCleared;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj is AbortReceipt);
        }

        /// <summary>
        /// A null or non-AbortReceipt argument returns false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            AbortReceipt receipt = this;
            if (obj is AbortReceipt) {
                AbortReceipt receipt2 = (AbortReceipt)obj;
                return receipt.Equals(receipt2, comp);
            }

            return false;
        }

        /// <summary>
        /// The IEquatable path uses Binding's own Equals with no comparer.
        /// </summary>
        public bool Equals(AbortReceipt obj) {
            if (this is AbortReceipt) {
                if (obj is AbortReceipt) {
                    var obj2 = (AbortReceipt)this;
                    var obj3 = (AbortReceipt)obj;
                    if (obj2.binding2.Equals(obj3.binding2)) {
                        if (obj2.ready == obj3.ready) {
                            return obj2.outputsCleared == obj3.outputsCleared;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !(obj is AbortReceipt);
        }

        /// <summary>
        /// The type test comes before the cast, so null and other types give false.
        /// </summary>
        public override sealed bool Equals(object obj) {
            if (obj is AbortReceipt) {
                return Equals((AbortReceipt)obj);
            }

            return false;
        }
    }

    /// <summary>One request by compiled execution id's observable lifecycle.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class Entry : System.IEquatable<Entry>, System.Collections.IStructuralEquatable, System.IComparable<Entry>, System.IComparable, System.Collections.IStructuralComparable {
        /// <summary>
        /// callExecId4 backs CallExecId, record field 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callExecId4;
        /// <summary>
        /// request2 backs Request, record field 1.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsCallLifecycle.Request request2;
        /// <summary>
        /// phase backs Phase, record field 2.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsCallLifecycle.Phase phase;
        /// <summary>
        /// An optional Binding. None is null at runtime, so readers must test for None before using
        /// the value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<SilsCallLifecycle.Binding> binding3;
        /// <summary>
        /// queuedAt, issuedScan, completedAt, abortedAt and resetAt are each
        /// FSharpOption&lt;long&gt;, so absence is distinct from zero: None and Some 0L are
        /// different values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<long> queuedAt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<long> issuedScan;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<long> completedAt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<long> abortedAt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<long> resetAt;
        /// <summary>
        /// An optional message; None is a distinct value from Some of any string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<string> errorMessage;
        /// <summary>
        /// ackRequested, ackConfirmed, cancelRequested and isReset are plain bools that default to
        /// false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool ackRequested;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool ackConfirmed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool cancelRequested;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isReset;
        /// <summary>
        /// The property is get-only, but the backing fields are internal, so code in this assembly
        /// can still write them directly.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string CallExecId { [DebuggerNonUserCode] get => callExecId4; }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public SilsCallLifecycle.Request Request { [DebuggerNonUserCode] get => request2; }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public SilsCallLifecycle.Phase Phase { [DebuggerNonUserCode] get => phase; }
    }
}
