using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    /// <summary>
    /// An interlock as the authoring view shows it: the guard expression text and its block reason
    /// ("" when none was written). Built by AuthoringEngine from 'interlock (...) "reason";' lines.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AuthoringInterlock : IEquatable<AuthoringInterlock>, IStructuralEquatable, IComparable<AuthoringInterlock>, IComparable, IStructuralComparable
    {
        internal string exprValue;

        internal string reasonValue;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string expr => exprValue;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string reason => reasonValue;

        public AuthoringInterlock(string expr, string reason)
        {
            exprValue = expr;
            reasonValue = reason;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AuthoringInterlock, string>, Unit, string, string, AuthoringInterlock>("%+A")).Invoke(this);
        }

        public int CompareTo(AuthoringInterlock obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int c = string.CompareOrdinal(exprValue, obj.exprValue);
            return c != 0 ? c : string.CompareOrdinal(reasonValue, obj.reasonValue);
        }

        public int CompareTo(object obj) => CompareTo((AuthoringInterlock)obj);

        public int CompareTo(object obj, IComparer comp) => CompareTo((AuthoringInterlock)obj);

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + ((reasonValue == null ? 0 : reasonValue.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((exprValue == null ? 0 : exprValue.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(AuthoringInterlock obj) => obj != null && string.Equals(exprValue, obj.exprValue) && string.Equals(reasonValue, obj.reasonValue);

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as AuthoringInterlock);

        public sealed override bool Equals(object obj) => Equals(obj as AuthoringInterlock);
    }
}
