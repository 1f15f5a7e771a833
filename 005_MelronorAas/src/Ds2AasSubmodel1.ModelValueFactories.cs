/*
 * Defines a closed set of model value cases (strings, booleans, integers, references, typed
 * properties, ranges, property lists, nodes, node lists and reference lists), plus equality,
 * hashing and ordering for property lists and parsed nodes. Each ModelValue instance carries an
 * integer tag fixed at construction, and the Is* properties and the CompareTo switch both branch
 * on it. Ordering sorts by tag first and only then by payload. Node, list and property payloads
 * delegate to their own structural comparison, so comparing two MNode values walks into each
 * node's field list and, through its pairs, back into ModelValue.CompareTo. PropListVal and
 * ModelNode test their string fields before their lists for equality, and they fold the same
 * fields into their hash codes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// ModelValue type definition.
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        public abstract partial class ModelValue : IEquatable<ModelValue>, IStructuralEquatable, IComparable<ModelValue>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Case discriminator set once by the constructor; every Is* property, Tag and
            /// CompareTo read it, so it must match the numbers in Tags.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// Internal so that only types in this assembly can derive and choose a tag.
            /// </summary>
            internal ModelValue(int _tag)
            {
                this._tag = _tag;
            }

            public static ModelValue NewMString(string item)
            {
                return new MString(item);
            }

            public bool IsMString
            {
                get { return Tag == 0; }
            }

            public static ModelValue NewMBool(bool item)
            {
                return new MBool(item);
            }

            public bool IsMBool
            {
                get { return Tag == 1; }
            }

            /// <summary>
            /// The integer case is built as IntValue, and CompareTo casts tag-2 values to IntValue,
            /// so that type must carry tag 2 for both to agree.
            /// </summary>
            public static ModelValue NewMInt(int item)
            {
                return new IntValue(item);
            }

            public bool IsMInt
            {
                get { return Tag == 2; }
            }

            public static ModelValue NewMRef(string item)
            {
                return new MRef(item);
            }

            public bool IsMRef
            {
                get { return Tag == 3; }
            }

            public static ModelValue NewMTypedProp(TypedPropVal item)
            {
                return new MTypedProp(item);
            }

            public bool IsMTypedProp
            {
                get { return Tag == 4; }
            }

            public static ModelValue NewMRange(RangeVal item)
            {
                return new MRange(item);
            }

            public bool IsMRange
            {
                get { return Tag == 5; }
            }

            public static ModelValue NewMPropList(PropListVal item)
            {
                return new MPropList(item);
            }

            public bool IsMPropList
            {
                get { return Tag == 6; }
            }

            public static ModelValue NewMNode(ModelNode item)
            {
                return new MNode(item);
            }

            public bool IsMNode
            {
                get { return Tag == 7; }
            }

            public static ModelValue NewMNodeList(FSharpList<ModelNode> item)
            {
                return new MNodeList(item);
            }

            public bool IsMNodeList
            {
                get { return Tag == 8; }
            }

            public static ModelValue NewMRefList(FSharpList<string> item)
            {
                return new MRefList(item);
            }

            public bool IsMRefList
            {
                get { return Tag == 9; }
            }

            /// <summary>
            /// Read-only view of the discriminator, usable in a switch against the Tags constants.
            /// </summary>
            public int Tag
            {
                get { return _tag; }
            }

            /// <summary>
            /// Case numbers shared with the Is* properties and CompareTo; their order is also the
            /// cross-case sort order, so renumbering changes how mixed lists sort.
            /// </summary>
            public static class Tags
            {
                public const int MString = 0;
                public const int MBool = 1;
                public const int MInt = 2;
                public const int MRef = 3;
                public const int MTypedProp = 4;
                public const int MRange = 5;
                public const int MPropList = 6;
                public const int MNode = 7;
                public const int MNodeList = 8;
                public const int MRefList = 9;
            }

            /// <summary>
            /// Backs the DebuggerDisplay attribute, printing the value through F# structured
            /// formatting with the "%+0.8A" format.
            /// </summary>
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModelValue, string>>(
                    new PrintfFormat<FSharpFunc<ModelValue, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Uses F# "%+A" structured printing, which shows the case name together with its
            /// payload.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModelValue, string>>(
                    new PrintfFormat<FSharpFunc<ModelValue, string>, Unit, string, string, ModelValue>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Total order: null sorts below any value, then cases by tag, then payloads within the
            /// same case.
            /// </summary>
            public int CompareTo(ModelValue obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int thisTag = _tag;
                int objTag = obj._tag;
                // Different cases are ordered by tag alone, e.g. an MString (0) against an
                // MRefList (9) returns 0 - 9 = -9; only the sign is meaningful.
                if (thisTag != objTag)
                {
                    return thisTag - objTag;
                }
                // Generic F# comparer passed down so nested payloads compare structurally.
                IComparer comparer = LanguagePrimitives.GenericComparer;
                switch (Tag)
                {
                    // Maps false to 0 and true to 1, so false sorts before true and the result is
                    // -1, 0 or 1.
                    case 1:
                    {
                        bool left = ((MBool)this).item;
                        bool right = ((MBool)obj).item;
                        return (left ? 1 : 0) - (right ? 1 : 0);
                    }
                    case 2:
                    {
                        int left = ((IntValue)this).item;
                        int right = ((IntValue)obj).item;
                        // Gives -1, 0 or 1 without subtracting, because left - right can overflow;
                        // e.g. int.MinValue against 1 would wrap to a positive number.
                        return (left > right ? 1 : 0) - (left < right ? 1 : 0);
                    }
                    // Ordinal, culture-independent comparison; CompareOrdinal places a null
                    // reference before any non-null string.
                    case 3:
                        return string.CompareOrdinal(((MRef)this).item, ((MRef)obj).item);
                    // Structured payloads compare through their own IStructuralComparable
                    // implementation with the shared comparer.
                    case 4:
                        return ((MTypedProp)this).item.CompareTo((object)((MTypedProp)obj).item, comparer);
                    case 5:
                        return ((MRange)this).item.CompareTo((object)((MRange)obj).item, comparer);
                    case 6:
                        return ((MPropList)this).item.CompareTo((object)((MPropList)obj).item, comparer);
                    case 7:
                        return ((MNode)this).item.CompareTo((object)((MNode)obj).item, comparer);
                    case 8:
                        return ((MNodeList)this).item.CompareTo((object)((MNodeList)obj).item, comparer);
                    case 9:
                        return ((MRefList)this).item.CompareTo((object)((MRefList)obj).item, comparer);
                    // Tag 0, the MString case, falls through to this default branch.
                    default:
                        return string.CompareOrdinal(((MString)this).item, ((MString)obj).item);
                }
            }

            /// <summary>
            /// The cast lets a null argument reach the typed overload, which returns 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((ModelValue)obj);
            }
        }

        /// Structured property value.
        public sealed partial class PropListVal : IEquatable<PropListVal>, IStructuralEquatable
        {
            /// <summary>
            /// Folds the item list and both type names into one value, each step adding a fixed
            /// constant and shifted copies of the running hash; e.g. the first step starts from 0,
            /// so it yields that constant plus the list hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (ItemList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                string text = Ds2TypeName;
                // A null name contributes 0, so null and an empty name can still produce different
                // hashes.
                int textHash = text == null ? 0 : text.GetHashCode();
                hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
                text = ElementTypeName;
                textHash = text == null ? 0 : text.GetHashCode();
                hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Tests the cheap string fields before the list, and checks the list with the caller's
            /// comparer.
            /// </summary>
            public bool Equals(PropListVal obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                // Static string.Equals is ordinal and treats two nulls as equal, so null names on
                // both sides do not fail the check.
                if (!string.Equals(ElementTypeName, obj.ElementTypeName))
                {
                    return false;
                }
                if (!string.Equals(Ds2TypeName, obj.Ds2TypeName))
                {
                    return false;
                }
                return ItemList.Equals((object)obj.ItemList, comp);
            }

            /// <summary>
            /// Any object that is not a PropListVal, null included, is unequal.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                PropListVal other = obj as PropListVal;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Same order of checks, but the list goes through F# generic structural equality
            /// instead of a supplied comparer.
            /// </summary>
            public bool Equals(PropListVal obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (!string.Equals(ElementTypeName, obj.ElementTypeName))
                {
                    return false;
                }
                if (!string.Equals(Ds2TypeName, obj.Ds2TypeName))
                {
                    return false;
                }
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<TypedPropVal>>(ItemList, obj.ItemList);
            }

            /// <summary>
            /// Routes to the typed overload when the object is a PropListVal, and returns false
            /// otherwise.
            /// </summary>
            public override bool Equals(object obj)
            {
                PropListVal other = obj as PropListVal;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// A parsed DS.X node.
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class ModelNode : IEquatable<ModelNode>, IStructuralEquatable, IComparable<ModelNode>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Backing fields for Kind and Fields; the constructor sets them and only the
            /// comparison and hashing members below read them directly.
            /// </summary>
            internal string nodeKind;
            internal FSharpList<Tuple<string, ModelValue>> nodeFields;

            public string Kind
            {
                get { return nodeKind; }
            }

            public FSharpList<Tuple<string, ModelValue>> Fields
            {
                get { return nodeFields; }
            }

            /// <summary>
            /// Stores both arguments as given, with no copying or validation.
            /// </summary>
            public ModelNode(string kind, FSharpList<Tuple<string, ModelValue>> fields)
            {
                nodeKind = kind;
                nodeFields = fields;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModelNode, string>>(
                    new PrintfFormat<FSharpFunc<ModelNode, string>, Unit, string, string, ModelNode>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by kind ordinally first, then by the field list with the F# generic comparer;
            /// a null argument sorts below this node.
            /// </summary>
            public int CompareTo(ModelNode obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int result = string.CompareOrdinal(nodeKind, obj.nodeKind);
                if (result != 0)
                {
                    return result;
                }
                // List comparison goes element by element, comparing each (name, value) tuple by
                // name and then by ModelValue.CompareTo.
                return nodeFields.CompareTo((object)obj.nodeFields, LanguagePrimitives.GenericComparer);
            }

            public int CompareTo(object obj)
            {
                return CompareTo((ModelNode)obj);
            }

            /// <summary>
            /// Same ordering as the typed overload, but nested values use the supplied comparer; a
            /// null argument casts to null and returns 1.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                ModelNode other = (ModelNode)obj;
                if (other == null)
                {
                    return 1;
                }
                int result = string.CompareOrdinal(nodeKind, other.nodeKind);
                if (result != 0)
                {
                    return result;
                }
                return nodeFields.CompareTo((object)other.nodeFields, comp);
            }

            /// <summary>
            /// Uses the same mixing step as PropListVal, folding the field list first and the kind
            /// second; a null kind contributes 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (nodeFields.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                string kind = nodeKind;
                int kindHash = kind == null ? 0 : kind.GetHashCode();
                hash = -1640531527 + (kindHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares kinds ordinally before the field list, so nodes of different kinds are
            /// rejected without walking their fields.
            /// </summary>
            public bool Equals(ModelNode obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                if (!string.Equals(nodeKind, obj.nodeKind))
                {
                    return false;
                }
                return nodeFields.Equals((object)obj.nodeFields, comp);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                ModelNode other = obj as ModelNode;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Same kind check as above, followed by F# generic structural equality over the whole
            /// field list, which recurses into every nested ModelValue.
            /// </summary>
            public bool Equals(ModelNode obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (!string.Equals(nodeKind, obj.nodeKind))
                {
                    return false;
                }
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, ModelValue>>>(nodeFields, obj.nodeFields);
            }

            /// <summary>
            /// Non-ModelNode or null arguments return false; otherwise the typed Equals decides.
            /// </summary>
            public override bool Equals(object obj)
            {
                ModelNode other = obj as ModelNode;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }
    }
}
