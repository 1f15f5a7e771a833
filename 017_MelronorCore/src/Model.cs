using System;
using System.Collections.Generic;

namespace Melronor.Core
{
    /// <summary>
    /// Represents a name segment of a reference captured from a call.
    /// </summary>
    public sealed class CallReferenceSegment : IEquatable<CallReferenceSegment>, IComparable<CallReferenceSegment>, IComparable
    {
        /// <param name="name">The sanitized name segment.</param>
        /// <param name="quoted">Whether the segment was surrounded by quote characters.</param>
        /// <param name="rawText">The original source text for the segment.</param>
        /// <param name="span">The source span in the analyzed script.</param>
        public CallReferenceSegment(string name, bool quoted, string rawText, CallSourceSpan span)
        {
            Name = name;
            Quoted = quoted;
            RawText = rawText;
            Span = span;
        }

        public string Name { get; }

        public bool Quoted { get; }

        public string RawText { get; }

        public CallSourceSpan Span { get; }

        public int CompareTo(CallReferenceSegment other)
        {
            // Any instance sorts after null.
            if (other is null)
            {
                return 1;
            }

            // Ordinal comparison orders by UTF-16 code units, ignoring culture, so sort order is
            // the same on every machine. A null Name sorts before any non-null Name.
            int result = string.CompareOrdinal(Name, other.Name);
            if (result != 0)
            {
                return result;
            }

            // For segments with the same name, an unquoted segment (false) sorts before a quoted
            // one (true).
            result = Quoted.CompareTo(other.Quoted);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(RawText, other.RawText);
            if (result != 0)
            {
                return result;
            }

            // Span is the last tiebreaker, so two segments compare as 0 only when every field
            // matches. This keeps the ordering consistent with Equals.
            return Comparer<CallSourceSpan>.Default.Compare(Span, other.Span);
        }

        /// <summary>
        /// A non-null object of another type throws InvalidCastException here. A null object falls
        /// through to the typed overload and returns 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((CallReferenceSegment)obj);

        /// <summary>
        /// string.Equals is ordinal, matching the ordinal ordering in CompareTo, so equal instances
        /// always compare as 0.
        /// </summary>
        public bool Equals(CallReferenceSegment other) =>
            other is not null
            && string.Equals(Name, other.Name)
            && Quoted == other.Quoted
            && string.Equals(RawText, other.RawText)
            && Span.Equals(other.Span);

        public override bool Equals(object obj) => Equals(obj as CallReferenceSegment);

        /// <summary>
        /// Hashes the same fields that Equals compares, so equal segments hash alike in sets and
        /// dictionaries.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Name, Quoted, RawText, Span);
    }

    /// <summary>
    /// Represents a dynamic member access or indexer captured from a call argument.
    /// </summary>
    public sealed class CallMemberSource : IEquatable<CallMemberSource>, IComparable<CallMemberSource>, IComparable
    {
        /// <param name="kind">The accessed-member kind.</param>
        /// <param name="rawText">The original source text for the member expression.</param>
        /// <param name="valueText">The statically known value when available.</param>
        /// <param name="span">The source span covering the member expression.</param>
        /// <param name="valueSpan">The narrower source span containing the static value when available.</param>
        public CallMemberSource(string kind, string rawText, string valueText, CallSourceSpan span, CallSourceSpan valueSpan)
        {
            Kind = kind;
            RawText = rawText;
            ValueText = valueText;
            Span = span;
            ValueSpan = valueSpan;
        }

        public string Kind { get; }

        public string RawText { get; }

        public string ValueText { get; }

        public CallSourceSpan Span { get; }

        public CallSourceSpan ValueSpan { get; }

        public int CompareTo(CallMemberSource other)
        {
            // Any instance sorts after null.
            if (other is null)
            {
                return 1;
            }

            // The field order Kind, RawText, ValueText, Span, ValueSpan sets the sort precedence,
            // and Equals checks the same fields. A null ValueText sorts before any known value.
            int result = string.CompareOrdinal(Kind, other.Kind);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(RawText, other.RawText);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(ValueText, other.ValueText);
            if (result != 0)
            {
                return result;
            }

            result = Comparer<CallSourceSpan>.Default.Compare(Span, other.Span);
            if (result != 0)
            {
                return result;
            }

            // ValueSpan is the final tiebreaker, so ordering and equality cover the same five
            // fields.
            return Comparer<CallSourceSpan>.Default.Compare(ValueSpan, other.ValueSpan);
        }

        /// <summary>
        /// A non-null object of another type throws InvalidCastException here.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((CallMemberSource)obj);

        public bool Equals(CallMemberSource other) =>
            other is not null
            && string.Equals(Kind, other.Kind)
            && string.Equals(RawText, other.RawText)
            && string.Equals(ValueText, other.ValueText)
            && Span.Equals(other.Span)
            && ValueSpan.Equals(other.ValueSpan);

        public override bool Equals(object obj) => Equals(obj as CallMemberSource);

        /// <summary>
        /// Covers all five fields that Equals compares.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Kind, RawText, ValueText, Span, ValueSpan);
    }
}
