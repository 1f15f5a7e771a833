using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Mapper
{
    /// <summary>
    /// A group of API words that mean the same thing (e.g. "닫힘", "CLOSE", "CLP"), with the
    /// group's horizontal opposite (opposite), its vertical opposite (verticalOpposite) and the
    /// words a member of the group must not be folded into (excludes).
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SynonymGroup : IEquatable<SynonymGroup>, IStructuralEquatable, IComparable<SynonymGroup>, IComparable, IStructuralComparable
    {
        internal readonly string canonical;
        internal readonly FSharpList<string> aliases;
        internal readonly string opposite;
        internal readonly string verticalOpposite;
        internal readonly FSharpList<string> excludes;

        public SynonymGroup(string name, FSharpList<string> keywords, string antonym, string exclusive, FSharpList<string> antonyms)
        {
            canonical = name;
            aliases = keywords;
            opposite = antonym;
            verticalOpposite = exclusive;
            excludes = antonyms;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Name => canonical;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public FSharpList<string> Keywords => aliases;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Antonym => opposite;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string Exclusive => verticalOpposite;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public FSharpList<string> Antonyms => excludes;

        public override string ToString() => $"{{ Name = \"{canonical}\"; Antonym = \"{opposite}\"; Exclusive = \"{verticalOpposite}\" }}";

        public int CompareTo(SynonymGroup obj) => obj == null ? 1 : global::Patterns.MapperDefaults.CompareSynonymGroups(this, obj, null);

        public int CompareTo(object obj) => CompareTo((SynonymGroup)obj);

        public int CompareTo(object obj, IComparer comp) => obj == null ? 1 : global::Patterns.MapperDefaults.CompareSynonymGroupsWithComparer(comp, this, (SynonymGroup)obj, null);

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (excludes?.GetHashCode(comp) ?? 0) + ((num << 6) + (num >> 2));
            num = -1640531527 + (verticalOpposite?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2));
            num = -1640531527 + (opposite?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2));
            num = -1640531527 + (aliases?.GetHashCode(comp) ?? 0) + ((num << 6) + (num >> 2));
            return -1640531527 + (canonical?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(SynonymGroup obj) =>
            obj != null && string.Equals(canonical, obj.canonical) && string.Equals(opposite, obj.opposite) && string.Equals(verticalOpposite, obj.verticalOpposite)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(aliases, obj.aliases)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(excludes, obj.excludes);

        public bool Equals(object obj, IEqualityComparer comp) => obj is SynonymGroup o && Equals(o);

        public override bool Equals(object obj) => obj is SynonymGroup o && Equals(o);
    }
}
