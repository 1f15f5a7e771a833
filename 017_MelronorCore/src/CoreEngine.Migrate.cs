using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

// migrateDs2SourceTo: called by the AAS packager (005 AasxPackageEngine.25) and the host (002
// HostLibrary.16) and held by no file; written from those calls, migrationIdentity
// (CoreEngine.MigrationIdentity.cs) and the migration closures of CoreEngine.MigrationRewrites.cs.
public static partial class CoreEngine
{
    /// <summary>
    /// Migrates a DS2 source to the target language version ("ds2/v1" or "ds2/v2") and returns the
    /// report with the migrated source and the migrated document. A source already at the target
    /// goes through migrationIdentity. v1 to v2: the controller systems move into the project's
    /// 'active' list (MIG-R01) and legacy reset links become explicit/token resets (MIG-R04). A
    /// source that does not compile throws Ds2StaticValidationException, as the strict parse does.
    /// </summary>
    public static Tuple<MigrationReport, SdfDocument> migrateDs2SourceTo(string targetLanguageVersion, FSharpList<GuardEdgeBinding> edgeBindings, string rawSource)
    {
        if (!string.Equals(targetLanguageVersion, "ds2/v1") && !string.Equals(targetLanguageVersion, "ds2/v2"))
        {
            throw new ArgumentException("Unsupported DS2 migration target: " + targetLanguageVersion, nameof(targetLanguageVersion));
        }
        string migrationInput = (rawSource ?? "").Replace("\r\n", "\n");
        SdfDocument doc = parseStrictWithLocatedDiagnostics(migrationInput).Item1;
        if (string.Equals(doc.LanguageVersion, targetLanguageVersion) || !string.Equals(targetLanguageVersion, "ds2/v2"))
        {
            return migrationIdentity(migrationInput);
        }
        ProjectDecl project = doc.Project;
        FSharpList<string> active = project.ActiveSystems.IsEmpty
            ? ListModule.OfSeq(project.Systems.Where(s => s.Kind.IsActiveSystem).Select(s => s.Name))
            : project.ActiveSystems;
        FSharpList<SystemDecl> declared = ListModule.OfSeq(project.Systems.Select(s => declaredRelations(doc, s)));
        int resetCount = declared.Sum(s => s.Links.Count(l => l.Op.Tag == 3) + s.Flows.Sum(f => f.Links.Count(l => l.Op.Tag == 3)));
        FSharpList<SystemDecl> systems = ListModule.Map(new RewriteSystemLinks(NormalizeResetLink.Instance), declared);
        var migratedDoc = new SdfDocument("ds2/v2", doc.SchemaVersion, "ds2/v2", new ProjectDecl(project.Uid, project.Name, active, project.Products, systems), doc.Minted4IdRegistry);
        string migrated = new RenderDs2Text(migratedDoc).Invoke(null);
        SdfDocument reparsed = new ParseMigrationInput(resetCount, migrated).Invoke(null);
        var hits = new System.Collections.Generic.List<MigrationRuleHit>();
        if (!active.IsEmpty)
        {
            hits.Add(new MigrationRuleHit("MIG-R01", "header", "Controller systems declared in the project's 'active' list.", active.Length));
        }
        if (resetCount > 0)
        {
            hits.Add(new MigrationRuleHit("MIG-R04", "link", "Legacy reset links rewritten as explicit or token resets.", resetCount));
        }
        var report = new MigrationReport("MELRONOR-MIGRATE-1", "ds2 v1;", "ds2 v2;", "DS2-SPEC-V1.1", "DS2-SPEC-V2.0", project.Name, project.Uid,
            ListModule.OfSeq(hits), migrated, string.Equals(sdfToDs2Text(reparsed), migrated), doc.Minted4IdRegistry.Length, "UID_PRESERVED_100PCT");
        return Tuple.Create(report, reparsed);
    }
}
