/*
 * Four immutable records hold a minted identifier bundle and parsed declaration pieces, each set
 * once in the constructor and read through get-only properties. Each record orders its instances
 * by comparing its fields one by one in declaration order, and the first difference decides.
 * Strings compare ordinally, by UTF-16 code unit, so sort order does not depend on culture. In
 * each type, the non-generic CompareTo casts and hands off to the typed overload.
 */
using System;

namespace Melronor.Core
{
    /// <summary>
    /// Four-ID bundle minted from the ID formulas.
    /// </summary>
    [Serializable]
    public sealed record Minted4IdBundle : IComparable<Minted4IdBundle>, IComparable
    {
        /// <summary>
        /// Arguments are stored without validation, so null values are accepted;
        /// string.CompareOrdinal ranks a null string before any non-null one.
        /// </summary>
        public Minted4IdBundle(string qualifiedName, string assetId, string logicId, string sceneNodeId, string telemetryTopic, string opcNodeId, string plcSymbol)
        {
            QualifiedName = qualifiedName;
            AssetId = assetId;
            LogicId = logicId;
            SceneNodeId = sceneNodeId;
            TelemetryTopic = telemetryTopic;
            OpcNodeId = opcNodeId;
            PlcSymbol = plcSymbol;
        }

        public string QualifiedName { get; }
        public string AssetId { get; }
        public string LogicId { get; }
        public string SceneNodeId { get; }
        public string TelemetryTopic { get; }
        public string OpcNodeId { get; }
        public string PlcSymbol { get; }

        /// <summary>
        /// Fields are compared in constructor order, QualifiedName through PlcSymbol, so later
        /// fields only break ties. Bundles whose QualifiedName values differ are ordered by that
        /// alone, whatever their other IDs.
        /// </summary>
        public int CompareTo(Minted4IdBundle other)
        {
            if (other is null)
            {
                // A positive result ranks this instance after null, so null entries sort first.
                return 1;
            }
            // Ordinal comparison ranks "Zeta" before "alpha", because 'Z' (90) is a lower code
            // unit than 'a' (97).
            int result = string.CompareOrdinal(QualifiedName, other.QualifiedName);
            if (result != 0) return result;
            result = string.CompareOrdinal(AssetId, other.AssetId);
            if (result != 0) return result;
            result = string.CompareOrdinal(LogicId, other.LogicId);
            if (result != 0) return result;
            result = string.CompareOrdinal(SceneNodeId, other.SceneNodeId);
            if (result != 0) return result;
            result = string.CompareOrdinal(TelemetryTopic, other.TelemetryTopic);
            if (result != 0) return result;
            result = string.CompareOrdinal(OpcNodeId, other.OpcNodeId);
            if (result != 0) return result;
            return string.CompareOrdinal(PlcSymbol, other.PlcSymbol);
        }

        public int CompareTo(object obj)
        {
            // A null obj casts to null and reaches the null branch, returning 1. An object of
            // another type makes the cast throw InvalidCastException.
            return CompareTo((Minted4IdBundle)obj);
        }
    }

    /// <summary>
    /// A single `reg [N:0] name = N'bX;` declaration.
    /// </summary>
    [Serializable]
    public sealed record DimensionDecl : IComparable<DimensionDecl>, IComparable
    {
        public DimensionDecl(string varName, int size)
        {
            VarName = varName;
            Size = size;
        }

        public string VarName { get; }
        public int Size { get; }

        /// <summary>
        /// Name decides first and Size only breaks ties. For example, ("x", 4) sorts before ("x",
        /// 8), while ("a", 8) sorts before ("b", 1).
        /// </summary>
        public int CompareTo(DimensionDecl other)
        {
            if (other is null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(VarName, other.VarName);
            if (result != 0) return result;
            return Size.CompareTo(other.Size);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for other types, while null returns 1.
            return CompareTo((DimensionDecl)obj);
        }
    }

    /// <summary>
    /// A single non-blocking assignment `field <= expr;` (token body grammar only).
    /// </summary>
    [Serializable]
    public sealed record TokenAssignOp : IComparable<TokenAssignOp>, IComparable
    {
        public TokenAssignOp(string @field, string exprText)
        {
            Field = @field;
            ExprText = exprText;
        }

        public string Field { get; }
        public string ExprText { get; }

        /// <summary>
        /// Assignments are ordered by target Field, then by the raw expression text, compared
        /// ordinally rather than by meaning.
        /// </summary>
        public int CompareTo(TokenAssignOp other)
        {
            if (other is null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(Field, other.Field);
            if (result != 0) return result;
            return string.CompareOrdinal(ExprText, other.ExprText);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((TokenAssignOp)obj);
        }
    }

    /// <summary>
    /// A single product type field declaration (`name : Type`).
    /// </summary>
    [Serializable]
    public sealed record ProductField : IComparable<ProductField>, IComparable
    {
        public ProductField(string name, string typeName)
        {
            Name = name;
            TypeName = typeName;
        }

        public string Name { get; }
        public string TypeName { get; }

        /// <summary>
        /// Fields are ordered by Name, with TypeName breaking ties, so two declarations of one name
        /// with different types still get a fixed order.
        /// </summary>
        public int CompareTo(ProductField other)
        {
            if (other is null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(Name, other.Name);
            if (result != 0) return result;
            return string.CompareOrdinal(TypeName, other.TypeName);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((ProductField)obj);
        }
    }
}
