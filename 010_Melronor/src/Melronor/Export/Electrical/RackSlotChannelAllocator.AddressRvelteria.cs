/*
 * Records how one Wiring HMI reference took part in channel addressing, as four cases that each
 * carry their own data: an exact chassis slot, a relative group pin, a provisional estimate or a
 * hard conflict. Each case is a sealed subclass with a fixed integer tag, and callers build values
 * through the New* factories. Equality, hashing and ordering check the tag first and pass only
 * same-case pairs to the field-level helpers. The file also holds chains of FSharpFunc wrappers
 * that take a curried string formatter one argument at a time, wrapping each partial result in the
 * next stage.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

#nullable enable

namespace Melronor.Export.Electrical;

public static partial class RackSlotChannelAllocator
{
    /// <summary>
    /// Classifies how a Wiring HMI reference contributed to channel addressing.
    /// </summary>
    internal abstract partial class AddressRvelteria : IEquatable<AddressRvelteria>, IStructuralEquatable, IComparable<AddressRvelteria>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case discriminator set by each subclass constructor: 0 ExactChassisSlot, 1
        /// RelativeGroupPin, 2 ProvisionalUnconfirmed, 3 HardConflictUnplaced. Every equality and
        /// comparison reads it before any field.
        /// </summary>
        internal readonly int _tag;

        /// <summary>
        /// Only the nested subclasses call this and pass a tag, so each instance carries one of the
        /// four values 0 to 3.
        /// </summary>
        internal AddressRvelteria(int tag)
        {
            _tag = tag;
        }

        /// <summary>
        /// Read-only view of the tag, so callers can branch on the case without type tests.
        /// </summary>
        public int Tag => _tag;

        /// <summary>
        /// No range checks are made, so slot and pin are stored exactly as given.
        /// </summary>
        internal static AddressRvelteria NewExactChassisSlot(int slot, int pin) => new ExactChassisSlot(slot, pin);

        internal static AddressRvelteria NewRelativeGroupPin(int groupIndex, int pin) => new RelativeGroupPin(groupIndex, pin);

        internal static AddressRvelteria NewProvisionalUnconfirmed(string subcode, string severity, string message) => new ProvisionalUnconfirmed(subcode, severity, message);

        /// <summary>
        /// An FSharpOption None here means the conflict carries no slot hint.
        /// </summary>
        internal static AddressRvelteria NewHardConflictUnplaced(string subcode, string message, FSharpOption<int> slotHintOpt) => new HardConflictUnplaced(subcode, message, slotHintOpt);

        /// <summary>
        /// A null argument returns 1, so null sorts before every instance. Tag subtraction is
        /// bounded by the 0 to 3 range, so it cannot overflow. For example, tag 1 against tag 3
        /// gives -2, which places RelativeGroupPin before HardConflictUnplaced.
        /// </summary>
        public int CompareTo(AddressRvelteria? obj)
        {
            if (obj == null)
                return 1;
            // Different cases order by tag; the same case compares its fields.
            return _tag != obj._tag ? _tag - obj._tag : CompareRvelterias(this, obj, null);
        }

        /// <summary>
        /// The direct cast throws InvalidCastException for an argument that is not an
        /// AddressRvelteria, instead of returning a result.
        /// </summary>
        public int CompareTo(object? obj) => CompareTo((AddressRvelteria?)obj);

        /// <summary>
        /// Uses the same tag-first ordering as CompareTo(AddressRvelteria), but passes the caller's
        /// IComparer on to the same-case field comparison.
        /// </summary>
        public int CompareTo(object? obj, IComparer comp)
        {
            var other = (AddressRvelteria?)obj;
            if (other == null)
                return 1;
            return _tag != other._tag ? _tag - other._tag : CompareRvelteriasWith(comp, this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Hashing goes through the structural comparer so that two rvelterias that are equal
            // under the same comparer produce the same hash.
            return ComputeRvelteriaHash(comp, this, null);
        }

        public sealed override int GetHashCode()
        {
            // Uses the F# generic equality comparer, so the parameterless hash agrees with the
            // comparer-based overload and with Equals(AddressRvelteria).
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// A tag mismatch returns false right away, so RvelteriasEqualWithComparer only ever
        /// receives two values of the same case.
        /// </summary>
        internal bool Equals(AddressRvelteria? obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            if (_tag != obj._tag)
            {
                return false;
            }

            return RvelteriasEqualWithComparer(this, obj, comp, null);
        }

        /// <summary>
        /// Unlike CompareTo(object), an argument of another type, or null, gives false rather than
        /// an exception.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            if (obj is AddressRvelteria other)
            {
                return Equals(other, comp);
            }

            return false;
        }

        /// <summary>
        /// Equality without a supplied comparer. It uses the same tag gate as the comparer overload
        /// and hands same-case pairs to RvelteriasEqualDefault.
        /// </summary>
        public bool Equals(AddressRvelteria? obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (_tag != obj._tag)
            {
                return false;
            }

            return RvelteriasEqualDefault(this, obj, null);
        }

        /// <summary>
        /// Sealed so that no case can override it and drift from Equals(AddressRvelteria) and the
        /// sealed GetHashCode.
        /// </summary>
        public sealed override bool Equals(object? obj)
        {
            if (obj is AddressRvelteria other)
            {
                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Physical chassis/slot that directly parses as IOMap refName (e.g. "2.4", "8.1.3").
        /// </summary>
        internal sealed class ExactChassisSlot : AddressRvelteria
        {
            internal int slot { get; }

            internal int pin { get; }

            /// <summary>
            /// Tag 0, so this case sorts first among different cases.
            /// </summary>
            internal ExactChassisSlot(int slot, int pin) : base(0)
            {
                this.slot = slot;
                this.pin = pin;
            }
        }

        /// <summary>
        /// Refname is a relative pin-group reference (e.g. "DODC1" with numeric base.pin); group number does not
        /// consume a slot when rack has no physical chassis declaration — diagnosed separately.
        /// </summary>
        internal sealed class RelativeGroupPin : AddressRvelteria
        {
            internal int groupIndex { get; }

            internal int pin { get; }

            /// <summary>
            /// Tag 1, so this case sorts after ExactChassisSlot and before the two diagnostic
            /// cases.
            /// </summary>
            internal RelativeGroupPin(int groupIndex, int pin) : base(1)
            {
                this.groupIndex = groupIndex;
                this.pin = pin;
            }
        }

        /// <summary>
        /// Unsupported or unmodeled refName segments accepted as explicit estimate assumptions.
        /// </summary>
        internal sealed class ProvisionalUnconfirmed : AddressRvelteria
        {
            internal string subcode { get; }

            internal string severity { get; }

            internal string message { get; }

            /// <summary>
            /// Tag 2. The three strings are stored without null checks, since the nullable
            /// annotations are not enforced at run time.
            /// </summary>
            internal ProvisionalUnconfirmed(string subcode, string severity, string message) : base(2)
            {
                this.subcode = subcode;
                this.severity = severity;
                this.message = message;
            }
        }

        /// <summary>
        /// Parsable IOMap slot/group value that conflicts with an explicit chassis declaration.
        /// </summary>
        internal sealed class HardConflictUnplaced : AddressRvelteria
        {
            internal string subcode { get; }

            internal string message { get; }

            internal FSharpOption<int> slotHintOpt { get; }

            /// <summary>
            /// Tag 3, so hard conflicts sort after every other case.
            /// </summary>
            internal HardConflictUnplaced(string subcode, string message, FSharpOption<int> slotHintOpt) : base(3)
            {
                this.subcode = subcode;
                this.message = message;
                this.slotHintOpt = slotHintOpt;
            }
        }
    }

    [Serializable]
    internal sealed class PartialClosureStage5 : FSharpFunc<int, string>
    {
        /// <summary>
        /// This is the last stage of the chain. Invoke applies the final int and returns the string
        /// produced by the wrapped function unchanged.
        /// </summary>
        public FSharpFunc<int, string> Target3;

        internal PartialClosureStage5(FSharpFunc<int, string> target)
        {
            Target3 = target;
        }

        public override string Invoke(int value)
        {
            return Target3.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class PartialClosureStage4 : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Target4;

        internal PartialClosureStage4(FSharpFunc<string, FSharpFunc<int, string>> target)
        {
            Target4 = target;
        }

        public override FSharpFunc<int, string> Invoke(string value)
        {
            // Applying the string gives the remaining int-to-string function, which is wrapped so
            // the caller receives a PartialClosureStage5.
            FSharpFunc<int, string> next = Target4.Invoke(value);
            return new PartialClosureStage5(next);
        }
    }

    [Serializable]
    internal sealed class PartialClosureStage3 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Target5;

        internal PartialClosureStage3(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> target)
        {
            Target5 = target;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int value)
        {
            // Each stage applies exactly one argument and wraps what comes back, so the five
            // arguments can be supplied in separate calls.
            FSharpFunc<string, FSharpFunc<int, string>> next = Target5.Invoke(value);
            return new PartialClosureStage4(next);
        }
    }

    [Serializable]
    internal sealed class PartialClosureStage2 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> Target6;

        internal PartialClosureStage2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> target)
        {
            Target6 = target;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string value)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> next = Target6.Invoke(value);
            // The string is applied here and the rest of the function is handed to
            // PartialClosureStage3.
            return new PartialClosureStage3(next);
        }
    }

    [Serializable]
    internal sealed class PartialClosureStage1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>
    {
        /// <summary>
        /// This is the entry stage for a curried function of string, string, int, string, int to
        /// string. Trace: Invoke("a") gives Stage2, then Invoke("b") gives Stage3, Invoke(2) gives
        /// Stage4, Invoke("c") gives Stage5, and Invoke(7) returns the string.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> Target7;

        internal PartialClosureStage1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> target)
        {
            Target7 = target;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> next = Target7.Invoke(value);
            return new PartialClosureStage2(next);
        }
    }

    [Serializable]
    internal sealed class PartialStringClosure : FSharpFunc<string, string>
    {
        /// <summary>
        /// Final stage for the two-string chain. It forwards the second string and returns the
        /// result untouched.
        /// </summary>
        public FSharpFunc<string, string> Target8;

        internal PartialStringClosure(FSharpFunc<string, string> target)
        {
            Target8 = target;
        }

        public override string Invoke(string value)
        {
            return Target8.Invoke(value);
        }
    }

    [Serializable]
    internal sealed partial class GenericVendorFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// The wrapped two-argument string function. Invoke supplies its first argument and leaves
        /// the second for PartialStringClosure.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, string>> Target9;

        internal GenericVendorFormatter(FSharpFunc<string, FSharpFunc<string, string>> target)
        {
            Target9 = target;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            // For example, Invoke("x") followed by Invoke("y") on the result gives the same string
            // as Target9.Invoke("x").Invoke("y").
            return new PartialStringClosure(Target9.Invoke(value));
        }
    }
}
