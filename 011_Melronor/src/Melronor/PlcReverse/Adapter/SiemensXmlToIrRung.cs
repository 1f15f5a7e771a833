/*
 * Turns one ladder network from a TIA XML export (FlgNet) into IR rungs. It builds lookup tables
 * of parts, access operands and wires, then traces back from the "in" pin of every coil to a
 * boolean CoilCondition. WireEndpoint holds one end of a wire, chosen by the XML element name.
 * NetGraph bundles the tables that condFromPin and condFromPart walk as they call each other,
 * passing an immutable visited set of (uid, pin) keys and adding warnings to the graph's shared
 * list. flgNetToRungs drives one network and convertProjectFromFolderWithWarnings starts from an
 * export folder. The public methods ending in Test build small graphs or folders by hand and
 * return values that show these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

// ReSharper disable RedundantUsingDirective

namespace Melronor.PlcReverse.Adapter;

/// <summary>
/// TIA XML(FlgNet) → Rung 변환기
/// </summary>
public static partial class SiemensXmlToIrRung
{
    // ── 1. W2-A regex: 입력 핀 이름 패턴 ─────────────────────
    internal static Regex rxInPin
    {
        // Each read returns OperatorTables.IndexedNamePattern. inPinConditions and
        // collectInPinsTest use it to pick out a part's numbered input pins, whose numbers
        // pinNumber then parses from the third character on.
        get => OperatorTables.IndexedNamePattern;
    }

    // ── 2. comparisonSymMap ──────────────────────────────────────────────
    internal static FSharpMap<string, string> comparisonSymMap
    {
        // Maps comparison part kinds to the operator text placed between the two operands.
        // condFromPart looks up Eq, Ne, Lt, Gt, Le and Ge here, and MapModule.Find throws
        // KeyNotFoundException if one of those keys is absent.
        get => OperatorTables.OperatorSymbols;
    }

    // ── 3. W2-A WireEndpoint DU ──────────────────────────────────────────
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    internal class WireEndpoint : IEquatable<WireEndpoint>, IComparable<WireEndpoint>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// One end of a wire, held as a tagged union: tag 0 is the power rail, 1 an open
        /// connection, 2 an access by uid, 3 a pin of a part by uid and pin name, and 4 any other
        /// element, which keeps its local name. Cases 0 and 1 carry no data and are shared
        /// singletons, while 2 to 4 are subclasses. This tag is all that the Is testers, the
        /// switches in equality, ordering and hashing, and ComputeEndpointHash read to tell the
        /// cases apart.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Shared instance for every power-rail endpoint, so parseEndpoint returns this one object
        /// instead of allocating a new one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly WireEndpoint _unique_EpPowerrail = new WireEndpoint(0);

        /// <summary>
        /// Shared instance for every open-connection endpoint. Like the power rail it carries no
        /// fields, so equality for it rests on the tag alone.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly WireEndpoint _unique_EpOpen = new WireEndpoint(1);

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Adapter.SiemensXmlToIrRung.WireEndpoint))]
        [DebuggerNonUserCode]internal WireEndpoint(int _tag)
        {
            // The tag fixes the case: the subclasses pass 2, 3 or 4 and the singletons 0 or 1. A
            // new case would need an unused number here and a branch in every switch on Tag in
            // this file.
            this._tag = _tag;
        }

        // EpPowerrail default instance
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal static WireEndpoint EpPowerrail
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get => _unique_EpPowerrail;
        }

        // EpPowerrail tester
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsEpPowerrail
        {
            [DebuggerNonUserCode]
            get => Tag == 0;
        }

        // EpOpen default instance
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal static WireEndpoint EpOpen
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get => _unique_EpOpen;
        }

        // EpOpen tester
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsEpOpen
        {
            [DebuggerNonUserCode]
            get => Tag == 1;
        }

        // EpAccess constructor
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        internal static WireEndpoint NewEpAccess(string _uid)
        {
            // Wraps the uid of an IdentCon element. tryPickAccess later resolves it to a variable
            // name through NetGraph.accessNames.
            return new EpAccess(_uid);
        }

        // EpAccess tester
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsEpAccess
        {
            [DebuggerNonUserCode]
            get => Tag == 2;
        }

        /// <summary>
        /// Access case, tag 2. Its uid is the key into NetGraph.accessNames, so two accesses with
        /// the same uid are equal, sort together and hash alike.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(global::Melronor.PlcReverse.Adapter.SiemensXmlToIrRung.WireEndpoint.EpAccessDebugView))]
        internal class EpAccess : WireEndpoint
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _uid;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Adapter.SiemensXmlToIrRung.WireEndpoint))]
            [DebuggerNonUserCode]internal EpAccess(string _uid) : base(2)
            {
                this._uid = _uid;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            internal string uid
            {
                [DebuggerNonUserCode]
                get => _uid;
            }
        }

        // EpPartPin constructor
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        internal static WireEndpoint NewEpPartPin(string _uid, string _pin)
        {
            // Builds the part-pin case from a NameCon element's UId and Name attributes. The pair
            // has the same (uid, pin) shape as the keys of NetGraph.pinWiresByPin.
            return new EpPartPin(_uid, _pin);
        }

        // EpPartPin tester
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsEpPartPin
        {
            [DebuggerNonUserCode]
            get => Tag == 3;
        }

        /// <summary>
        /// Part-pin case, tag 3. It is ordered by uid first and pin name second, and it is equal
        /// only when both strings match exactly.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(global::Melronor.PlcReverse.Adapter.SiemensXmlToIrRung.WireEndpoint.EpPartPinDebugView))]
        internal class EpPartPin : WireEndpoint
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _uid;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _pin;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Adapter.SiemensXmlToIrRung.WireEndpoint))]
            [DebuggerNonUserCode]internal EpPartPin(string _uid, string _pin) : base(3)
            {
                this._uid = _uid;
                this._pin = _pin;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            internal string uid
            {
                [DebuggerNonUserCode]
                get => _uid;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            internal string pin
            {
                [DebuggerNonUserCode]
                get => _pin;
            }
        }

        // EpUnknown constructor
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        internal static WireEndpoint NewEpUnknown(string _tag)
        {
            // Keeps the unrecognised element's local name so that different unknown kinds stay
            // apart and can be printed.
            return new EpUnknown(_tag);
        }

        // EpUnknown tester
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsEpUnknown
        {
            [DebuggerNonUserCode]
            get => Tag == 4;
        }

        /// <summary>
        /// Catch-all case, tag 4, for any wire element other than Powerrail, OpenCon, IdentCon and
        /// NameCon.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(global::Melronor.PlcReverse.Adapter.SiemensXmlToIrRung.WireEndpoint.EpUnknownDebugView))]
        internal class EpUnknown : WireEndpoint
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _tag;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Adapter.SiemensXmlToIrRung.WireEndpoint))]
            [DebuggerNonUserCode]internal EpUnknown(string _tag) : base(4)
            {
                this._tag = _tag;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            internal string tag
            {
                [DebuggerNonUserCode]
                get => _tag;
            }
        }

        /// <summary>
        /// Debugger proxy that shows an access endpoint's uid as a plain property.
        /// </summary>
        [SpecialName]
        internal class EpAccessDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal EpAccess _obj;

            [DebuggerNonUserCode]
            public EpAccessDebugView(EpAccess obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string uid
            {
                [DebuggerNonUserCode]
                get => _obj._uid;
            }
        }

        /// <summary>
        /// Debugger proxy that shows both the uid and the pin of a part-pin endpoint.
        /// </summary>
        [SpecialName]
        internal class EpPartPinDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal EpPartPin _obj;

            [DebuggerNonUserCode]
            public EpPartPinDebugView(EpPartPin obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public string uid
            {
                [DebuggerNonUserCode]
                get => _obj._uid;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public string pin
            {
                [DebuggerNonUserCode]
                get => _obj._pin;
            }
        }

        /// <summary>
        /// Debugger proxy that shows the element name kept by an unknown endpoint.
        /// </summary>
        [SpecialName]
        internal class EpUnknownDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal EpUnknown _obj;

            [DebuggerNonUserCode]
            public EpUnknownDebugView(EpUnknown obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public string tag
            {
                [DebuggerNonUserCode]
                get => _obj._tag;
            }
        }

        /// <summary>
        /// Every switch in this type and in ComputeEndpointHash reads this property. Subclasses set
        /// the value through the base constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal int Tag
        {
            [DebuggerNonUserCode]
            get => _tag;
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Debugger display text, built with F# structural printing of the case and its fields.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WireEndpoint, string>>(
                new PrintfFormat<FSharpFunc<WireEndpoint, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Prints the case name and its fields with F# %A formatting, for example inside
            // warning text or while debugging.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WireEndpoint, string>>(
                new PrintfFormat<FSharpFunc<WireEndpoint, string>, Unit, string, string, WireEndpoint>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag first, then by the string fields in ordinal order. Example: EpAccess("z")
        /// against EpPartPin("a","x") gives 2 - 3 = -1, so every access sorts before every part pin
        /// whatever its uid. Two part pins with the same uid fall through to comparing pins. A null
        /// endpoint sorts before any non-null one, and two nulls are equal.
        /// </summary>
        public int CompareTo(WireEndpoint obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;

                    if (tag == tag2)
                    {
                        // With equal tags, only the cases that carry data need a field comparison.
                        // Tags 0 and 1 land in the default branch and compare equal.
                        switch (Tag)
                        {
                            case 2:
                                {
                                    var ea = (EpAccess)this;
                                    var eaObj = (EpAccess)obj;
                                    IComparer gc = LanguagePrimitives.GenericComparer;
                                    return string.CompareOrdinal(ea._uid, eaObj._uid);
                                }
                            case 3:
                                {
                                    var ea = (EpPartPin)this;
                                    var eaObj = (EpPartPin)obj;
                                    IComparer gc = LanguagePrimitives.GenericComparer;
                                    // The uid decides the order unless the uids are equal, in
                                    // which case the pin breaks the tie.
                                    int num = string.CompareOrdinal(ea._uid, eaObj._uid);

                                    if (num < 0)
                                    {
                                        return num;
                                    }
                                    else if (num > 0)
                                    {
                                        return num;
                                    }

                                    gc = LanguagePrimitives.GenericComparer;
                                    return string.CompareOrdinal(ea._pin, eaObj._pin);
                                }
                            case 4:
                                {
                                    var ea = (EpUnknown)this;
                                    var eaObj = (EpUnknown)obj;
                                    IComparer gc = LanguagePrimitives.GenericComparer;
                                    return string.CompareOrdinal(ea._tag, eaObj._tag);
                                }
                            default:
                                return 0;
                        }
                    }
                    else
                    {
                        // Tags run from 0 to 4, so the difference cannot overflow and its sign
                        // gives the order.
                        return tag - tag2;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }
        }

        public int CompareTo(object obj)
        {
            // Casts directly, so an argument that is not a WireEndpoint throws
            // InvalidCastException, while null goes through as a null endpoint.
            return CompareTo((WireEndpoint)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // Structural comparison entry point. It follows the same tag-then-ordinal rules as
            // CompareTo(WireEndpoint) and does not consult comp.
            var ea = (WireEndpoint)obj;
            if (this != null)
            {
                if ((WireEndpoint)obj != null)
                {
                    int tag = _tag;
                    int tag2 = ea._tag;

                    if (tag == tag2)
                    {
                        switch (Tag)
                        {
                            case 2:
                                {
                                    var a = (EpAccess)this;
                                    var ea2 = (EpAccess)ea;
                                    return string.CompareOrdinal(a._uid, ea2._uid);
                                }
                            case 3:
                                {
                                    var a = (EpPartPin)this;
                                    var ea2 = (EpPartPin)ea;
                                    int num = string.CompareOrdinal(a._uid, ea2._uid);

                                    if (num < 0)
                                    {
                                        return num;
                                    }
                                    else if (num > 0)
                                    {
                                        return num;
                                    }

                                    return string.CompareOrdinal(a._pin, ea2._pin);
                                }
                            case 4:
                                {
                                    var a = (EpUnknown)this;
                                    var ea2 = (EpUnknown)ea;
                                    return string.CompareOrdinal(a._tag, ea2._tag);
                                }
                            default:
                                return 0;
                        }
                    }
                    else
                    {
                        return tag - tag2;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((WireEndpoint)obj != null)
                {
                    return -1;
                }

                return 0;
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // The hash comes from ComputeEndpointHash whatever comparer is passed, which keeps
                // it in line with Equals because both look only at the tag and the exact strings.
                return ComputeEndpointHash(this, null);
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Routes ordinary hashing through the structural overload so that dictionaries and
            // sets of endpoints agree with structural equality.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two endpoints are equal when their tags match and their string fields match exactly. The
        /// comparer argument is not used, so this agrees with Equals(WireEndpoint).
        /// </summary>
        internal bool Equals(WireEndpoint obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;

                    if (tag == tag2)
                    {
                        switch (Tag)
                        {
                            case 2:
                                {
                                    var ea = (EpAccess)this;
                                    var eaObj = (EpAccess)obj;
                                    return string.Equals(ea._uid, eaObj._uid);
                                }
                            case 3:
                                {
                                    var ea = (EpPartPin)this;
                                    var eaObj = (EpPartPin)obj;

                                    if (string.Equals(ea._uid, eaObj._uid))
                                    {
                                        return string.Equals(ea._pin, eaObj._pin);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            case 4:
                                {
                                    var ea = (EpUnknown)this;
                                    var eaObj = (EpUnknown)obj;
                                    return string.Equals(ea._tag, eaObj._tag);
                                }
                            default:
                                return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Null equals only null.
                return obj == null;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            WireEndpoint a = this;

            // An object that is not an endpoint is never equal.
            if (obj is WireEndpoint b)
            {
                return a.Equals(b, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Value equality: two separately built EpPartPin("A","out") values are equal. The
        /// singleton cases are equal to any endpoint with the same tag.
        /// </summary>
        public bool Equals(WireEndpoint obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;

                    if (tag == tag2)
                    {
                        switch (Tag)
                        {
                            case 2:
                                {
                                    var ea = (EpAccess)this;
                                    var eaObj = (EpAccess)obj;
                                    return string.Equals(ea._uid, eaObj._uid);
                                }
                            case 3:
                                {
                                    var ea = (EpPartPin)this;
                                    var eaObj = (EpPartPin)obj;

                                    if (string.Equals(ea._uid, eaObj._uid))
                                    {
                                        return string.Equals(ea._pin, eaObj._pin);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            case 4:
                                {
                                    var ea = (EpUnknown)this;
                                    var eaObj = (EpUnknown)obj;
                                    return string.Equals(ea._tag, eaObj._tag);
                                }
                            default:
                                return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        public sealed override bool Equals(object obj)
        {
            // Forwards to the typed overload. An object of any other type gives false rather than
            // throwing.
            if (obj is WireEndpoint eaObj)
            {
                return Equals(eaObj);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Hashes each case by starting from its tag and then folding in each string as acc = C + (h +
    /// (acc &lt;&lt; 6) + (acc &gt;&gt; 2)), where C is a fixed constant. Part pins fold in the pin
    /// first and then the uid. Cases 0 and 1 hash to the tag itself, so every power-rail endpoint
    /// hashes to 0 and every open endpoint to 1.
    /// </summary>
    internal static int ComputeEndpointHash(WireEndpoint @this, Unit unitVar)
    {
        int acc = 0;

        switch (@this.Tag)
        {
            case 2:
                {
                    var x = (WireEndpoint.EpAccess)@this;
                    acc = 2;
                    acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashIntrinsic(x._uid) + (acc << 6) + (acc >> 2));
                    return acc;
                }
            case 3:
                {
                    var x = (WireEndpoint.EpPartPin)@this;
                    acc = 3;
                    acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashIntrinsic(x._pin) + (acc << 6) + (acc >> 2));
                    acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashIntrinsic(x._uid) + (acc << 6) + (acc >> 2));
                    return acc;
                }
            case 4:
                {
                    var x = (WireEndpoint.EpUnknown)@this;
                    acc = 4;
                    acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashIntrinsic(x._tag) + (acc << 6) + (acc >> 2));
                    return acc;
                }
            default:
                return @this._tag;
        }
    }

    // ── 4. parseEndpoint 헬퍼 ──────────────────────────────────────────────
    internal static WireEndpoint parseEndpoint(XElement el)
    {
        // Picks the case from the element's local name only, so an XML namespace on the element
        // does not change the result. Attribute values are read through attrValue.
        string a = el.Name.LocalName;

        switch (a)
        {
            case "Powerrail":
                return WireEndpoint.EpPowerrail;

            case "OpenCon":
                return WireEndpoint.EpOpen;

            case "IdentCon":
                // An IdentCon keeps just its UId, which is later resolved against the access
                // table.
                return WireEndpoint.NewEpAccess(attrValue(el, "UId"));

            case "NameCon":
                return WireEndpoint.NewEpPartPin(attrValue(el, "UId"), attrValue(el, "Name"));

            // Any other element name becomes EpUnknown carrying that name, so unexpected XML stays
            // visible instead of being dropped.
            default:
                return WireEndpoint.NewEpUnknown(a);
        }
    }

    // ── 6. W2-A 보강: Access 엔드포인트 추적 헬퍼 ────────────────────────
    [CompilationArgumentCounts(new[] { 1, 1 })]
    internal static string tryPickAccess(Dictionary<string, string> accesses,
        FSharpList<FSharpList<WireEndpoint>> wires)
    {
        // Walks the wires in order, and each wire's endpoints in order, and returns the variable
        // name of the first EpAccess whose uid is in accesses. Example: wires [[PartPin(A,out);
        // Access(acc1)]] with acc1 mapped to "X" gives "X". Accesses whose uid is missing from the
        // dictionary are skipped silently.
        bool found = false;
        var accused = "";
        var outerLoopState = wires;

        while (true)
        {
            var wire = outerLoopState;

            // An empty F# list has a null TailOrNull, so the outer loop stops at the end of the
            // list or as soon as a name has been found.
            if (found || wire.TailOrNull == null)
            {
                break;
            }
            else
            {
                var innerLoopState = wire.Head;

                while (true)
                {
                    var ep = innerLoopState;

                    // Same end test for the endpoints of one wire. The found flag also ends this
                    // loop, so later endpoints are not examined once a name is picked.
                    if (found || ep.TailOrNull == null)
                    {
                        break;
                    }
                    else
                    {
                        if (ep.Head is WireEndpoint.EpAccess ea)
                        {
                            var uid = ea._uid;
                            var varName = "";

                            // On a miss TryGetValue sets varName to null, but accused is only
                            // overwritten on a hit.
                            if (accesses.TryGetValue(uid, out varName))
                            {
                                accused = varName;
                                found = true;
                            }
                        }

                        innerLoopState = ep.Tail;
                    }
                }
            }

            outerLoopState = wire.Tail;
        }

        if (found)
        {
            return accused;
        }
        else
        {
            // "?" is the placeholder name used throughout the tracing when an operand pin has no
            // access that can be resolved.
            return "?";
        }
    }

    // ── 7. NetGraph 레코드 ──────────────────────────────────────────────
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    internal sealed class NetGraph : IEquatable<NetGraph>, IStructuralEquatable
    {
        /// <summary>
        /// Lookup tables for one network. The tracing code here reads them and only appends to
        /// warningList. partsByUid maps a part uid to (kind, negated flag, optional string);
        /// condFromPart reads only the kind and the flag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Dictionary<string, Tuple<string, bool, FSharpOption<string>>> partsByUid;

        /// <summary>
        /// Maps an access uid to its variable name. tryPickAccess looks names up here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Dictionary<string, string> accessNames;

        /// <summary>
        /// Maps (part uid, pin name) to the wires on that pin, each wire being a list of endpoints.
        /// A pin with no entry resolves to "?" in pinAccessName.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Dictionary<Tuple<string, string>, FSharpList<FSharpList<WireEndpoint>>> pinWiresByPin;

        /// <summary>
        /// Maps a part uid to all of its pin names. inPinConditions filters these down to numbered
        /// inputs, and a uid with no entry yields no inputs at all.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Dictionary<string, string[]> pinsByUid;

        /// <summary>
        /// (coil uid, kind) pairs. flgNetToRungs makes one rung per pair, in this array's order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tuple<string, string>[] coilEndpoints;

        /// <summary>
        /// Shared and appended to during tracing. flgNetToRungs copies its contents to the caller's
        /// list once every coil has been traced.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal List<string> warningList;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Adapter.SiemensXmlToIrRung.NetGraph))]
        internal NetGraph(Dictionary<string, Tuple<string, bool, FSharpOption<string>>> parts, Dictionary<string, string> accesses, Dictionary<Tuple<string, string>, FSharpList<FSharpList<WireEndpoint>>> pinWires, Dictionary<string, string[]> uidToPins, Tuple<string, string>[] coils, List<string> warnings)
        {
            // Stores the given collections as they are, so the graph and its caller share the same
            // objects, including the warning list.
            partsByUid = parts;
            accessNames = accesses;
            pinWiresByPin = pinWires;
            pinsByUid = uidToPins;
            coilEndpoints = coils;
            warningList = warnings;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal Dictionary<string, Tuple<string, bool, FSharpOption<string>>> Parts
        {
            [DebuggerNonUserCode]
            get => partsByUid;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal Dictionary<string, string> Accesses
        {
            [DebuggerNonUserCode]
            get => accessNames;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal Dictionary<Tuple<string, string>, FSharpList<FSharpList<WireEndpoint>>> PinWires
        {
            [DebuggerNonUserCode]
            get => pinWiresByPin;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal Dictionary<string, string[]> UidToPins
        {
            [DebuggerNonUserCode]
            get => pinsByUid;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal Tuple<string, string>[] Coils
        {
            [DebuggerNonUserCode]
            get => coilEndpoints;
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal List<string> Warnings
        {
            [DebuggerNonUserCode]
            get => warningList;
        }

        public override string ToString()
        {
            // Structural text of all six tables, which can be large for a real network.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NetGraph, string>>(
                new PrintfFormat<FSharpFunc<NetGraph, string>, Unit, string, string, NetGraph>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Combines the field hashes in reverse field order, warnings first, using the same
                // shift-and-add step as ComputeEndpointHash.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, warningList) + (num << 6) + (num >> 2));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, coilEndpoints) + (num << 6) + (num >> 2));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, pinsByUid) + (num << 6) + (num >> 2));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, pinWiresByPin) + (num << 6) + (num >> 2));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, accessNames) + (num << 6) + (num >> 2));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, partsByUid) + (num << 6) + (num >> 2));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        internal bool Equals(NetGraph obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Compares field by field in declaration order and stops at the first
                    // mismatch.
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, partsByUid, obj.partsByUid))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, accessNames, obj.accessNames))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, pinWiresByPin, obj.pinWiresByPin))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, pinsByUid, obj.pinsByUid))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, coilEndpoints, obj.coilEndpoints))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, warningList, obj.warningList);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is NetGraph eaObj)
            {
                return Equals(eaObj, comp);
            }

            return false;
        }

        public bool Equals(NetGraph obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Same field chain as the comparer overload, using F# generic equality without
                    // a supplied comparer.
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(partsByUid, obj.partsByUid))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(accessNames, obj.accessNames))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(pinWiresByPin, obj.pinWiresByPin))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(pinsByUid, obj.pinsByUid))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(coilEndpoints, obj.coilEndpoints))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(warningList, obj.warningList);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        public sealed override bool Equals(object obj)
        {
            if (obj is NetGraph eaObj)
            {
                return Equals(eaObj);
            }

            return false;
        }
    }

    // ── 9. condFromPin + condFromPart ──────────────────────────────
    [CompilationArgumentCounts(new[] { 1, 1, 1, 1 })]
    internal static CoilCondition condFromPin(NetGraph g, FSharpSet<Tuple<string, string>> visited, string uid, string pin)
    {
        // Gives the condition that drives input pin (uid, pin). Two guards come first. A key
        // already in visited means a loop; more than 200 keys in visited stops runaway depth. Both
        // add a warning and return AlwaysTrue, so a rung is still produced. Otherwise
        // TraceWireCondition traces the key. visited is an immutable FSharpSet, so nothing done
        // below can change the caller's set.
        var key = new Tuple<string, string>(uid, pin);
        // The size of visited stands for the depth. A set of 201 keys gives depth 201, which trips
        // the limit below.
        int depth = visited.Count;

        // This runs before the depth limit, so a revisit beyond depth 200 is reported as a loop
        // rather than as a depth overflow.
        if (SetModule.Contains(key, visited))
        {
            g.warningList.Add($"[SiemensXmlToIrRung] 순환 와이어 감지: uid={uid} pin={pin} (visited={depth})");
            return CoilCondition.AlwaysTrue;
        }

        // 200 is a fixed cap: a set with 200 keys still passes, and 201 fails.
        if (depth > 200)
        {
            g.warningList.Add(string.Concat("[SiemensXmlToIrRung] max-depth 초과 (depth>200): uid=", uid, " pin=", pin));
            return CoilCondition.AlwaysTrue;
        }

        return TraceWireCondition(g, visited, key, null);
    }

    private static int pinNumber(string pin)
    {
        // Parses the number after a two-character prefix: "in2" gives 2 and "in10" gives 10. It
        // throws FormatException if the rest is not an integer, or is empty, and throws
        // ArgumentOutOfRangeException for names shorter than two characters. Both callers pass
        // only names that matched rxInPin.
        return int.Parse(pin.AsSpan(2), NumberStyles.Integer, null);
    }

    private static string pinAccessName(NetGraph g, string uid, string pin)
    {
        // Finds the variable wired to a part pin, such as a contact's operand. A pin with no
        // wires, or whose wires hold no known access, gives "?".
        FSharpList<FSharpList<WireEndpoint>> wires = null;

        if (g.pinWiresByPin.TryGetValue(new Tuple<string, string>(uid, pin), out wires))
        {
            return tryPickAccess(g.accessNames, wires);
        }

        return "?";
    }

    private static CoilCondition[] inPinConditions(NetGraph g, FSharpSet<Tuple<string, string>> visited, string uid)
    {
        // Returns the conditions on a part's numbered input pins, ordered by pin number, with each
        // pin traced using the same visited set. A part missing from pinsByUid gives an empty
        // array, which the O case turns into AlwaysFalse and the A case into AlwaysTrue.
        string[] pins = null;

        if (!g.pinsByUid.TryGetValue(uid, out pins))
        {
            return Array.Empty<CoilCondition>();
        }

        string[] inPins = Array.FindAll(pins, p => rxInPin.IsMatch(p));
        // Numeric order: sorting the strings would put in10 before in2.
        ArrayModule.SortInPlaceWith(FuncConvert.FromFunc<string, string, int>((a, b) => pinNumber(a).CompareTo(pinNumber(b))), inPins);
        return Array.ConvertAll(inPins, p => condFromPin(g, visited, uid, p));
    }

    private static CoilCondition andWithUpstream(CoilCondition upstream, CoilCondition self)
    {
        // Drops an upstream that is AlwaysTrue, so the result is Var x rather than And[AlwaysTrue,
        // Var x]. Any other upstream is kept in front of the part's own term.
        if (CoilCondition.AlwaysTrue.Equals(upstream, LanguagePrimitives.GenericEqualityComparer))
        {
            return self;
        }

        return CoilCondition.NewAnd(new[] { upstream, self });
    }

    [CompilationArgumentCounts(new[] { 1, 1, 1, 1 })]
    internal static CoilCondition condFromPart(NetGraph g, FSharpSet<Tuple<string, string>> visited, string uid, string outPin)
    {
        // Builds the condition at a part's output from its kind, recursing into its input pins
        // through condFromPin. Series elements AND their own term onto the condition on "in", O
        // and A combine the numbered inputs, Not inverts "in", coils pass "in" through, and
        // comparisons give raw text. An unknown uid, or an unlisted kind reached through a pin
        // other than Q, eno or out, gives AlwaysTrue. outPin is used only in that last case.
        Tuple<string, bool, FSharpOption<string>> part = null;

        if (!g.partsByUid.TryGetValue(uid, out part))
        {
            return CoilCondition.AlwaysTrue;
        }

        // Item1 is the kind and Item2 the negation flag. Item3 is not read here.
        bool negated = part.Item2;
        string kind = part.Item1;

        switch (kind)
        {
            case "Contact":
                {
                    string operand = pinAccessName(g, uid, "operand");
                    // A negated contact yields NegVar. The operand name can be "?" when no access
                    // resolves.
                    CoilCondition self = negated ? CoilCondition.NewNegVar(operand) : CoilCondition.NewVar(operand);
                    return andWithUpstream(condFromPin(g, visited, uid, "in"), self);
                }

            case "PBox":
                {
                    // Rising-edge term on the operand, ANDed onto whatever feeds "in".
                    CoilCondition self = CoilCondition.NewRising(pinAccessName(g, uid, "operand"));
                    return andWithUpstream(condFromPin(g, visited, uid, "in"), self);
                }

            case "NBox":
                {
                    // Falling-edge term on the operand, combined the same way as the rising edge.
                    CoilCondition self = CoilCondition.NewFalling(pinAccessName(g, uid, "operand"));
                    return andWithUpstream(condFromPin(g, visited, uid, "in"), self);
                }

            case "O":
                {
                    // Each numbered input is a parallel branch.
                    CoilCondition[] branches = inPinConditions(g, visited, uid);

                    if (branches.Length == 0)
                    {
                        // An OR with no inputs can never be true.
                        return CoilCondition.AlwaysFalse;
                    }

                    if (branches.Length == 1)
                    {
                        // A single branch needs no Or wrapper.
                        return branches[0];
                    }

                    // If any branch has case tag 2, the whole OR collapses to AlwaysTrue.
                    // Otherwise all branches are kept, in pin order.
                    if (Array.Exists(branches, c => c.Tag == 2))
                    {
                        return CoilCondition.AlwaysTrue;
                    }

                    return CoilCondition.NewOr(branches);
                }

            case "A":
                {
                    CoilCondition[] terms = inPinConditions(g, visited, uid);

                    if (terms.Length == 0)
                    {
                        // An AND with no inputs is true, which mirrors the empty OR above.
                        return CoilCondition.AlwaysTrue;
                    }

                    if (terms.Length == 1)
                    {
                        return terms[0];
                    }

                    // Keeps the terms in pin-number order, as inPinConditions returned them.
                    return CoilCondition.NewAnd(terms);
                }

            case "Not":
                // Inverts whatever feeds "in" as a whole, so Not over an And keeps that And inside
                // it.
                return CoilCondition.NewNot(condFromPin(g, visited, uid, "in"));

            case "Coil":
            case "SCoil":
            case "RCoil":
                // A coil reached as an upstream part passes its input through, so a coil placed
                // mid-network does not cut the trace.
                return condFromPin(g, visited, uid, "in");

            case "Eq":
            case "Ne":
            case "Lt":
            case "Gt":
            case "Le":
            case "Ge":
                {
                    // kind here is one of Eq, Ne, Lt, Gt, Le or Ge, each of which must be a key of
                    // comparisonSymMap.
                    string sym = MapModule.Find(kind, comparisonSymMap);
                    string left = pinAccessName(g, uid, "in1");
                    string right = pinAccessName(g, uid, "in2");
                    // Example: in1 wired to access X and in2 to access Y give the text "X s Y",
                    // where s is the mapped symbol. An operand that does not resolve shows as "?".
                    string text = $"{left} {sym} {right}";
                    // The condition on the "pre" pin is ANDed in front of the comparison unless it
                    // traced to AlwaysTrue.
                    CoilCondition pre = condFromPin(g, visited, uid, "pre");
                    CoilCondition raw = CoilCondition.NewRaw(text);

                    if (CoilCondition.AlwaysTrue.Equals(pre, LanguagePrimitives.GenericEqualityComparer))
                    {
                        return raw;
                    }

                    return CoilCondition.NewAnd(new[] { pre, raw });
                }

            default:
                // Other boxes count as pass-through only when reached through a Q, eno or out pin,
                // compared case-insensitively. The trace then continues from their "in" pin.
                if (outPin.Equals("Q", StringComparison.OrdinalIgnoreCase)
                    || outPin.Equals("eno", StringComparison.OrdinalIgnoreCase)
                    || outPin.Equals("out", StringComparison.OrdinalIgnoreCase))
                {
                    return condFromPin(g, visited, uid, "in");
                }

                // Reached through any other pin, an unlisted box adds no restriction.
                return CoilCondition.AlwaysTrue;
        }
    }

    // ── 10. flgNetToRungs ──────────────────────────────────────────────
    [CompilationArgumentCounts(new[] { 1, 1 })]
    internal static Rung[] flgNetToRungs(XElement flgNet, List<string> warnings)
    {
        // Builds the graph once for the network, then makes one coil rung per coil endpoint, in
        // coilEndpoints order.
        NetGraph g = buildGraph(flgNet);
        Tuple<string, string>[] coils = g.coilEndpoints;
        var rungs = new Rung[coils.Length];

        for (int i = 0; i < rungs.Length; i++)
        {
            string uid = coils[i].Item1;
            string kind = coils[i].Item2;
            // Each coil starts with an empty visited set, so loop detection and the depth count
            // apply to each coil separately.
            CoilCondition cond = condFromPin(g, SetModule.Empty<Tuple<string, string>>(), uid, "in");
            // The coil's own operand pin gives the assigned variable, or "?" when it does not
            // resolve.
            string target = pinAccessName(g, uid, "operand");

            // Set, reset and edge coils get a text marker. Every other kind gets null, which F#
            // reads as None.
            FSharpOption<string> marker = kind switch
            {
                "SCoil" => FSharpOption<string>.Some("[SET]"),
                "RCoil" => FSharpOption<string>.Some("[RST]"),
                "PBox" => FSharpOption<string>.Some("[P]"),
                "NBox" => FSharpOption<string>.Some("[N]"),
                _ => null
            };

            rungs[i] = Rung.NewCoilRung(target, cond, marker);
        }

        // Warnings are appended only after every coil is traced, so an exception partway through
        // leaves the caller's list untouched.
        warnings.AddRange(g.warningList);
        return rungs;
    }

    // ── 11. extractTextLines ──────────────────────────────────────────────
    internal static string[] extractTextLines(XElement netSource)
    {
        var lines = new List<string>(64);
        var sb = new StringBuilder(256);
        // CollectTextLines fills lines and may leave text in sb.
        CollectTextLines(lines, sb, netSource);

        // That leftover text becomes a last line only if it is nonempty once trailing whitespace
        // is removed, so text ending in a line break adds no blank entry.
        string last = sb.ToString().TrimEnd();

        if (!string.Equals(last, ""))
        {
            lines.Add(last);
        }

        sb.Clear();
        return lines.ToArray();
    }

    // ── 12. convertProjectFromFolder ──────────────────────────────────────────
    [CompilationArgumentCounts(new[] { 1, 1 })]
    public static Tuple<string, FSharpList<Rung>>[] convertProjectFromFolderWithWarnings(string folder, List<string> warnings)
    {
        // The blocks are looked for in a subfolder named exactly "Program blocks" under the given
        // folder.
        string programBlocks = Path.Combine(folder, "Program blocks");

        // A missing subfolder is not an exception: it adds one warning naming the folder and
        // returns an empty array.
        if (!Directory.Exists(programBlocks))
        {
            warnings.Add("[SiemensXmlToIrRung] Program blocks 폴더 없음: " + folder);
            return Array.Empty<Tuple<string, FSharpList<Rung>>>();
        }

        // The per-block work and its warnings are handed to ConvertProgramBlocks, which shares the
        // caller's warning list.
        return ConvertProgramBlocks(warnings, programBlocks, null);
    }

    // ── 13. collectInPinsTest ──────────────────────────────────────────────
    [CompilationArgumentCounts(new[] { 1, 1, 1 })]
    public static string[] collectInPinsTest(string[] uids, string[] pins, string targetUid)
    {
        // Mirrors inPinConditions on plain arrays. uids and pins are parallel, so pins[i] belongs
        // to uids[i] and pins needs at least uids.Length entries. It keeps the pins of targetUid
        // that match rxInPin and sorts them by number. Example: uids [X, X, Y], pins [in10, in2,
        // in1] and target X give [in2, in10] if both names match rxInPin.
        var matched = new List<string>(uids.Length);

        for (int i = 0; i < uids.Length; i++)
        {
            if (string.Equals(uids[i], targetUid) && rxInPin.IsMatch(pins[i]))
            {
                matched.Add(pins[i]);
            }
        }

        string[] result = matched.ToArray();
        // Sorted by parsed number rather than by text, like inPinConditions.
        ArrayModule.SortInPlaceBy(FuncConvert.FromFunc<string, int>(pinNumber), result);
        return result;
    }

    private static FSharpList<FSharpList<WireEndpoint>> singleWire(params WireEndpoint[] endpoints)
    {
        // Wraps the endpoints as one wire inside a one-element wire list, the shape that
        // pinWiresByPin values take.
        return FSharpList<FSharpList<WireEndpoint>>.Cons(ListModule.OfArray(endpoints), FSharpList<FSharpList<WireEndpoint>>.Empty);
    }

    // ── 14. diamondWiringCondTest ──────────────────────────────────────────────
    public static bool diamondWiringCondTest()
    {
        // Builds a diamond: the rail feeds A, A feeds both B and C, and one wire carries B.out and
        // C.out onto D.in, with access names E, F and G. A is reached along two paths, which is
        // not a loop. pinsByUid and coils are empty, and D itself is not a part.
        var parts = new Dictionary<string, Tuple<string, bool, FSharpOption<string>>>(3);
        parts["A"] = new Tuple<string, bool, FSharpOption<string>>("Contact", false, FSharpOption<string>.Some("accE"));
        parts["B"] = new Tuple<string, bool, FSharpOption<string>>("Contact", false, FSharpOption<string>.Some("accF"));
        parts["C"] = new Tuple<string, bool, FSharpOption<string>>("Contact", false, FSharpOption<string>.Some("accG"));

        var accesses = new Dictionary<string, string>(3);
        accesses["accE"] = "E";
        accesses["accF"] = "F";
        accesses["accG"] = "G";

        var pinWires = new Dictionary<Tuple<string, string>, FSharpList<FSharpList<WireEndpoint>>>(7);
        // One wire holding both B.out and C.out, so D.in has two sources on a single wire.
        pinWires[new Tuple<string, string>("D", "in")] = singleWire(WireEndpoint.NewEpPartPin("B", "out"), WireEndpoint.NewEpPartPin("C", "out"));
        pinWires[new Tuple<string, string>("B", "in")] = singleWire(WireEndpoint.NewEpPartPin("A", "out"));
        pinWires[new Tuple<string, string>("B", "operand")] = singleWire(WireEndpoint.NewEpAccess("accF"));
        pinWires[new Tuple<string, string>("C", "in")] = singleWire(WireEndpoint.NewEpPartPin("A", "out"));
        pinWires[new Tuple<string, string>("C", "operand")] = singleWire(WireEndpoint.NewEpAccess("accG"));
        // A sits on the power rail, and its operand resolves through accE to E.
        pinWires[new Tuple<string, string>("A", "in")] = singleWire(WireEndpoint.EpPowerrail);
        pinWires[new Tuple<string, string>("A", "operand")] = singleWire(WireEndpoint.NewEpAccess("accE"));

        var g = new NetGraph(parts, accesses, pinWires, new Dictionary<string, string[]>(), Array.Empty<Tuple<string, string>>(), new List<string>(4));
        CoilCondition cond = condFromPin(g, SetModule.Empty<Tuple<string, string>>(), "D", "in");
        // True when tracing D.in gives something other than AlwaysTrue, the value the loop and
        // depth guards in condFromPin fall back to.
        return !cond.Equals(CoilCondition.AlwaysTrue, LanguagePrimitives.GenericEqualityComparer);
    }

    // ── 15. parseEndpointTest ──────────────────────────────────────────────
    [CompilationArgumentCounts(new[] { 1, 1, 1 })]
    public static string parseEndpointTest(string lname, string uid, string pinName)
    {
        // Builds a bare element named lname and passes it to parseEndpoint. An empty uid or
        // pinName leaves that attribute off. The result is flattened to text, so ("Foo","","")
        // gives "EpUnknown:Foo" and ("Powerrail","","") gives "EpPowerrail".
        var el = new XElement(XName.Get(lname));

        if (!string.Equals(uid, ""))
        {
            el.Add(new XAttribute(XName.Get("UId"), uid));
        }

        if (!string.Equals(pinName, ""))
        {
            el.Add(new XAttribute(XName.Get("Name"), pinName));
        }

        WireEndpoint ep = parseEndpoint(el);

        switch (ep)
        {
            case WireEndpoint.EpAccess access:
                return string.Concat("EpAccess:", access._uid);

            case WireEndpoint.EpPartPin partPin:
                return string.Concat("EpPartPin:", partPin._uid, ":", partPin._pin);

            case WireEndpoint.EpUnknown unknown:
                return string.Concat("EpUnknown:", unknown._tag);

            default:
                // Only the two singleton cases get here, because the three cases with data match
                // above.
                return ep.IsEpOpen ? "EpOpen" : "EpPowerrail";
        }
    }

    // ── 16. circularWireWarningTest ──────────────────────────────────────────────
    public static string[] circularWireWarningTest()
    {
        // Builds part A with its "in" wired to its own "out" and its "out" wired back to "in", and
        // with no accesses. It then traces A.in and returns the warnings the graph collected
        // during that trace.
        var parts = new Dictionary<string, Tuple<string, bool, FSharpOption<string>>>(1);
        parts["A"] = new Tuple<string, bool, FSharpOption<string>>("Contact", false, FSharpOption<string>.None);

        var pinWires = new Dictionary<Tuple<string, string>, FSharpList<FSharpList<WireEndpoint>>>(2);
        pinWires[new Tuple<string, string>("A", "in")] = singleWire(WireEndpoint.NewEpPartPin("A", "out"));
        pinWires[new Tuple<string, string>("A", "out")] = singleWire(WireEndpoint.NewEpPartPin("A", "in"));

        var g = new NetGraph(parts, new Dictionary<string, string>(0), pinWires, new Dictionary<string, string[]>(0), Array.Empty<Tuple<string, string>>(), new List<string>(4));
        // The returned condition is ignored. Only the warnings the shared list picked up are
        // returned.
        condFromPin(g, SetModule.Empty<Tuple<string, string>>(), "A", "in");
        return g.warningList.ToArray();
    }

    // ── 17. maxDepthWarningTest ──────────────────────────
    public static string[] maxDepthWarningTest()
    {
        // An empty graph is enough, because the depth guard returns before any table lookup.
        var g = new NetGraph(
            new Dictionary<string, Tuple<string, bool, FSharpOption<string>>>(0),
            new Dictionary<string, string>(0),
            new Dictionary<Tuple<string, string>, FSharpList<FSharpList<WireEndpoint>>>(0),
            new Dictionary<string, string[]>(0),
            Array.Empty<Tuple<string, string>>(),
            new List<string>(4));

        // The 201 filler keys U0 to U200 make visited.Count 201 while ("A","in") stays absent.
        // condFromPin therefore passes the loop check, reports the depth limit and returns before
        // tracing, so the list holds exactly that one warning.
        var visited = new FSharpSet<Tuple<string, string>>(
            Enumerable.Range(0, 201).Select(i => new Tuple<string, string>($"U{i}", "in")));

        condFromPin(g, visited, "A", "in");
        return g.warningList.ToArray();
    }

    // ── 18. convertProjectFromFolderEmptyFolderTest ──────────────────────────
    public static Tuple<string[], int> convertProjectFromFolderEmptyFolderTest()
    {
        // A fresh, uniquely named temp folder with no "Program blocks" subfolder, so the
        // conversion takes its missing-folder path: one warning and zero results.
        string folder = Path.Combine(Path.GetTempPath(), $"si_empty_{Guid.NewGuid():N}");
        Directory.CreateDirectory(folder);

        try
        {
            var warnings = new List<string>(4);
            Tuple<string, FSharpList<Rung>>[] result = convertProjectFromFolderWithWarnings(folder, warnings);
            return new Tuple<string[], int>(warnings.ToArray(), result.Length);
        }
        finally
        {
            // Failures during cleanup are swallowed so they cannot replace the value being
            // returned.
            try
            {
                Directory.Delete(folder, true);
            }
            catch (Exception)
            {
                // 임시 폴더 정리 실패는 무시
            }
        }
    }
}
