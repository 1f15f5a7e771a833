using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

/// <summary>
/// The record comparers' tails: once the leading fields tie, the remaining fields are compared in
/// declaration order with F# generic comparison. The "With" forms take the caller's comparer and
/// the leading result n, which is returned as is when positive.
/// </summary>
public static partial class ArtifactScanVendor
{
  internal static int compareFields(IComparer comp, object[] a, object[] b)
  {
    for (int i = 0; i < a.Length; i++)
    {
      int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, a[i], b[i]);
      if (c != 0) return c;
    }
    return 0;
  }

  internal static int kgi(VUserFbDef self, VUserFbDef obj, Unit unitVar) => kgj(LanguagePrimitives.GenericComparer, self, obj, 0, null);

  internal static int kgj(IComparer comp, VUserFbDef self, VUserFbDef obj, int n, Unit unitVar) =>
    n > 0 ? n : compareFields(comp, new object[] { self.Outputs, self.Locals, self.SubFbInstances, self.Body }, new object[] { obj.Outputs, obj.Locals, obj.SubFbInstances, obj.Body });

  internal static int khq(XgiParsedRung self, XgiParsedRung obj, Unit unitVar) =>
    obj == null ? 1 : compareFields(LanguagePrimitives.GenericComparer, new object[] { self.Elements, self.TermLookup, self.Coils, self.Boxes }, new object[] { obj.Elements, obj.TermLookup, obj.Coils, obj.Boxes });

  internal static int khr(IComparer comp, XgiParsedRung self, object obj, XgiParsedRung other, Unit unitVar) =>
    other == null ? 1 : compareFields(comp, new object[] { self.Elements, self.TermLookup, self.Coils, self.Boxes }, new object[] { other.Elements, other.TermLookup, other.Coils, other.Boxes });

  internal static int khs(XgiUserFbDef self, XgiUserFbDef obj, Unit unitVar) => kht(LanguagePrimitives.GenericComparer, self, obj, 0, null);

  internal static int kht(IComparer comp, XgiUserFbDef self, XgiUserFbDef obj, int n, Unit unitVar) =>
    n > 0 ? n : compareFields(comp, new object[] { self.InPins, self.OutPins, self.Internals, self.Rungs }, new object[] { obj.InPins, obj.OutPins, obj.Internals, obj.Rungs });

  internal static int khz(TiaBlockDef self, TiaBlockDef obj, Unit unitVar) => kia(LanguagePrimitives.GenericComparer, self, obj, 0, null);

  internal static int kia(IComparer comp, TiaBlockDef self, TiaBlockDef obj, int n, Unit unitVar) =>
    n > 0 ? n : compareFields(comp, new object[] { self.Outputs, self.Statics, self.SubInstances, self.Units }, new object[] { obj.Outputs, obj.Statics, obj.SubInstances, obj.Units });

  internal static int compareRllAoiDefRest(RllAoiDef self, RllAoiDef obj, Unit unitVar) => compareRllAoiDefRestWith(LanguagePrimitives.GenericComparer, self, obj, 0, null);

  internal static int compareRllAoiDefRestWith(IComparer comp, RllAoiDef self, RllAoiDef obj, int n, Unit unitVar) =>
    n > 0 ? n : compareFields(comp, new object[] { self.InParams, self.OutParams, self.LocalTags, self.Rungs }, new object[] { obj.InParams, obj.OutParams, obj.LocalTags, obj.Rungs });

  internal static int CompareWithDefault(ParsedVendorStBundle self, ParsedVendorStBundle obj, Unit unitVar) => CompareWithComparer(LanguagePrimitives.GenericComparer, self, obj, null);

  internal static int CompareWithComparer(IComparer comp, ParsedVendorStBundle self, ParsedVendorStBundle obj, Unit unitVar) =>
    compareFields(comp, new object[] { self.FbDefs, self.MainInstances, self.MainStmts, self.ExternalInputs, self.ProgramInputs }, new object[] { obj.FbDefs, obj.MainInstances, obj.MainStmts, obj.ExternalInputs, obj.ProgramInputs });

  internal static int CompareVerificationResultStructural(LockstepVerificationResult self, LockstepVerificationResult obj, Unit unitVar) => CompareVerificationResultWithComparer(LanguagePrimitives.GenericComparer, self, obj, null);

  internal static int CompareVerificationResultWithComparer(IComparer comp, LockstepVerificationResult self, LockstepVerificationResult obj, Unit unitVar) =>
    compareFields(comp, new object[] { self.Passed, self.UsesModelStep, self.ComparedRunners, self.DivergenceOpt, self.FinalPrimaryState }, new object[] { obj.Passed, obj.UsesModelStep, obj.ComparedRunners, obj.DivergenceOpt, obj.FinalPrimaryState });
}
