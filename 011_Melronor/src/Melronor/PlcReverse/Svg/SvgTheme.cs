/*
 * Holds fourteen string values that are set once through the constructor and read through matching
 * getters in the same order. Ordering, hashing and part of equality are handed to helpers in
 * SvgMetricsThemeComparers. Equals first checks the leading values inline with ordinal string
 * comparison and then defers to those helpers. Light and Dark are two built-in presets that build
 * a fresh instance on every read.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse;
using Patterns;

namespace Melronor.PlcReverse.Svg;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SvgTheme : IEquatable<SvgTheme>, IStructuralEquatable, IComparable<SvgTheme>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string backgroundColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string wireColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string railColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string contactColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string contactNcColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string coilColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string labelTextColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string varLabelColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string fbBorderColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string fbFillColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string fbTextColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string commentBackColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string commentForeColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string commentLabelBackColor;

    /// <summary>
    /// The Field index matches the constructor parameter position, from 0 for background through 13
    /// for commentLabelBack. When adding a value, keep the properties, parameters and assignments
    /// in the same order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Background
    {
        [DebuggerNonUserCode]
        get
        {
            return this.backgroundColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Wire
    {
        [DebuggerNonUserCode]
        get
        {
            return this.wireColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Rail
    {
        [DebuggerNonUserCode]
        get
        {
            return this.railColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Contact
    {
        [DebuggerNonUserCode]
        get
        {
            return this.contactColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string ContactNc
    {
        [DebuggerNonUserCode]
        get
        {
            return this.contactNcColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string Coil
    {
        [DebuggerNonUserCode]
        get
        {
            return this.coilColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string LabelText
    {
        [DebuggerNonUserCode]
        get
        {
            return this.labelTextColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string VarLabel
    {
        [DebuggerNonUserCode]
        get
        {
            return this.varLabelColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string FbBorder
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fbBorderColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string FbFill
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fbFillColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public string FbText
    {
        [DebuggerNonUserCode]
        get
        {
            return this.fbTextColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string CommentBack
    {
        [DebuggerNonUserCode]
        get
        {
            return this.commentBackColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public string CommentFore
    {
        [DebuggerNonUserCode]
        get
        {
            return this.commentForeColor;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public string CommentLabelBack
    {
        [DebuggerNonUserCode]
        get
        {
            return this.commentLabelBackColor;
        }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SvgTheme))]
    public SvgTheme(string background, string wire, string rail, string contact, string contactNc, string coil, string labelText, string varLabel, string fbBorder, string fbFill, string fbText, string commentBack, string commentFore, string commentLabelBack)
    {
        this.backgroundColor = background;
        this.wireColor = wire;
        this.railColor = rail;
        this.contactColor = contact;
        this.contactNcColor = contactNc;
        this.coilColor = coil;
        this.labelTextColor = labelText;
        this.varLabelColor = varLabel;
        this.fbBorderColor = fbBorder;
        this.fbFillColor = fbFill;
        this.fbTextColor = fbText;
        this.commentBackColor = commentBack;
        this.commentForeColor = commentFore;
        this.commentLabelBackColor = commentLabelBack;
    }

    /// <summary>
    /// Prints the record with F# printf "%+A" formatting, which lists the fields by name.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SvgTheme, string>, Unit, string, string, SvgTheme>("%+A")).Invoke(this);

    /// <summary>
    /// A null argument returns 1, so null sorts before any theme. Otherwise the ordering comes
    /// entirely from CompareThemeHead5.
    /// </summary>
    public int CompareTo(SvgTheme obj)
    {
        return ((obj != null) ? SvgMetricsThemeComparers.CompareThemeHead5(this, obj, null) : (((object)this != null) ? 1 : 0));
    }

    /// <summary>
    /// Casts and forwards, so an argument of another type throws InvalidCastException. A null
    /// argument reaches the null branch of the typed overload.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo((SvgTheme)obj);
    }

    /// <summary>
    /// The supplied comparer is not passed on; CompareThemeHead5Plain receives null in its place.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        SvgTheme obj2 = (SvgTheme)obj;
        return ((((object)obj2 != null) ? SvgMetricsThemeComparers.CompareThemeHead5Plain(this, obj2, null) : (((object)this != null) ? 1 : 0)));
    }

    /// <summary>
    /// The comparer argument is ignored and HashTheme receives null. If the Equals overloads change
    /// which values they compare, HashTheme has to stay in step so that equal themes still hash
    /// alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int result = 0;
        SvgTheme theme = this;
        if (((object)theme) != null)
        {
            result = SvgMetricsThemeComparers.HashTheme(theme, null);
        }

        return result;
    }

    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Compares background, wire, rail, contact and contactNc with string.Equals, which is ordinal
    /// and case-sensitive, so "#1F2937" and "#1f2937" count as different. The &amp;&amp; chain
    /// stops at the first mismatch, so ThemeEqualsTail4 runs only when all five match. The comparer
    /// is not forwarded.
    /// </summary>
    public bool Equals(SvgTheme obj, IEqualityComparer comp)
    {
        return ((obj != null) && ((this == null) || (string.Equals(this.backgroundColor, obj.backgroundColor) && (string.Equals(this.wireColor, obj.wireColor) && (string.Equals(this.railColor, obj.railColor) && (string.Equals(this.contactColor, obj.contactColor) && (string.Equals(this.contactNcColor, obj.contactNcColor) && SvgMetricsThemeComparers.ThemeEqualsTail4(this, obj, null)))))))) || ((obj == null) && (this == null));
    }

    /// <summary>
    /// Uses 'as', so a null argument or one of another type returns false rather than throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        SvgTheme value = obj as SvgTheme;
        return ((value != null) && this.Equals(value, comp));
    }

    /// <summary>
    /// Expression-bodied, so each read constructs a new object and two reads are distinct
    /// references. Compare themes with Equals rather than by reference. The arguments follow
    /// constructor order, starting with background.
    /// </summary>
    public static SvgTheme Light => new SvgTheme("#FFFFFF", "#1F2937", "#374151", "#1F2937", "#D97706", "#1F2937", "#6B7280", "#111827", "#374151", "#F3F4F6", "#111827", "#E8F5E9", "#1B2631", "#C8E6C9");

    /// <summary>
    /// Uses the same parameter order as Light, one value per slot, and also builds a new instance
    /// on each read.
    /// </summary>
    public static SvgTheme Dark => new SvgTheme("#0E1118", "#E6EDF3", "#94A3B8", "#E6EDF3", "#F59E0B", "#E6EDF3", "#94A3B8", "#CBD5E1", "#94A3B8", "#1E293B", "#E6EDF3", "#1E3A2F", "#A7F3D0", "#14532D");

    /// <summary>
    /// Checks four leading values inline, one fewer than the comparer overload, and then defers to
    /// ThemeEqualsAll. Keep its result consistent with that overload and with GetHashCode so hashed
    /// collections and structural comparisons behave alike.
    /// </summary>
    public bool Equals(SvgTheme obj)
    {
        return ((obj != null) && ((this == null) || (string.Equals(this.backgroundColor, obj.backgroundColor) && (string.Equals(this.wireColor, obj.wireColor) && (string.Equals(this.railColor, obj.railColor) && (string.Equals(this.contactColor, obj.contactColor) && SvgMetricsThemeComparers.ThemeEqualsAll(this, obj, null))))))) || ((obj == null) && (this == null));
    }

    /// <summary>
    /// Uses the same 'as' pattern, so only a non-null SvgTheme reaches the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        SvgTheme value = obj as SvgTheme;
        return ((value != null) && this.Equals(value));
    }
}
