using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Mapper
{
    /// <summary>
    /// A group of API words that mean the same thing (e.g. "닫힘", "CLOSE", "CLP"), with the
    /// group's horizontal opposite (antonymName), its vertical opposite (exclusiveName) and the
    /// words a member of the group must not be folded into (antonymNames).
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SynonymGroup : IEquatable<SynonymGroup>, IStructuralEquatable
    {
        internal readonly string groupName;
        internal readonly FSharpList<string> keywords;
        internal readonly string antonymName;
        internal readonly string exclusiveName;
        internal readonly FSharpList<string> antonymNames;

        public SynonymGroup(string name, FSharpList<string> keywords, string antonym, string exclusive, FSharpList<string> antonyms)
        {
            groupName = name;
            this.keywords = keywords;
            antonymName = antonym;
            exclusiveName = exclusive;
            antonymNames = antonyms;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Name => groupName;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public FSharpList<string> Keywords => keywords;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Antonym => antonymName;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string Exclusive => exclusiveName;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public FSharpList<string> Antonyms => antonymNames;

        public override string ToString() => $"{{ Name = \"{groupName}\"; Antonym = \"{antonymName}\"; Exclusive = \"{exclusiveName}\" }}";

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (antonymNames?.GetHashCode(comp) ?? 0) + ((num << 6) + (num >> 2));
            num = -1640531527 + (exclusiveName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2));
            num = -1640531527 + (antonymName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2));
            num = -1640531527 + (keywords?.GetHashCode(comp) ?? 0) + ((num << 6) + (num >> 2));
            return -1640531527 + (groupName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(SynonymGroup obj) =>
            obj != null && string.Equals(groupName, obj.groupName) && string.Equals(antonymName, obj.antonymName) && string.Equals(exclusiveName, obj.exclusiveName)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(keywords, obj.keywords)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(antonymNames, obj.antonymNames);

        public bool Equals(object obj, IEqualityComparer comp) => obj is SynonymGroup o && Equals(o);

        public override bool Equals(object obj) => obj is SynonymGroup o && Equals(o);
    }
}
