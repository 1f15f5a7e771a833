using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Prints a document back as DS2 source in the grammar parseDs2ToSdf reads: the version
        /// header, the project with its active systems and products, and every system with its
        /// variables, observes, apis, works, flows, relations, mutexes and zone mutexes. Names are
        /// quoted where DS2 needs it (dsm), references and endpoints go through renderEndpoint, and
        /// guards are written in the document's profile (normalizeWorkGuard).
        /// </summary>
        public static string sdfToDs2Text(SdfDocument sdf)
        {
            bool isV2 = string.Equals(sdf.LanguageVersion, "ds2/v2");
            var sb = new StringBuilder();
            sb.Append(isV2 ? "ds2 v2;\n" : "ds2 v1;\n");
            ProjectDecl project = sdf.Project;
            sb.Append("project ").Append(dsm(sdf, project.Name)).Append(" {\n");
            if (isV2 && !project.ActiveSystems.IsEmpty)
                sb.Append("  active ").Append(string.Join(", ", project.ActiveSystems.Select(n => dsm(sdf, n)))).Append(";\n");
            foreach (ProductDecl product in project.Products)
            {
                sb.Append("  product ").Append(dsm(sdf, product.Name)).Append(" {\n");
                foreach (ProductField field in product.Fields)
                {
                    bool exclude = field.Name.StartsWith("exclude ", StringComparison.Ordinal);
                    string fieldName = exclude ? field.Name.Substring(8) : field.Name;
                    string typeText = field.TypeName ?? "";
                    sb.Append("    ").Append(exclude ? "exclude " : "").Append(dsm(sdf, fieldName));
                    sb.Append(typeText.StartsWith("=", StringComparison.Ordinal) ? " " + typeText : ": " + typeText).Append(";\n");
                }
                sb.Append("  }\n");
            }
            foreach (SystemDecl sys in project.Systems.Select(s => declaredRelations(sdf, s)))
            {
                bool active = sys.Kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
                sb.Append("  system ").Append(dsm(sdf, sys.Name));
                if (!sys.Dimensions.IsEmpty)
                    sb.Append("[").Append(string.Join(", ", sys.Dimensions.Select(d => d.ToString(CultureInfo.InvariantCulture)))).Append("]");
                if (!isV2)
                    sb.Append(active ? " active" : " passive");
                sb.Append(" {\n");
                foreach (VariableDecl v in sys.Variables)
                {
                    sb.Append("    variable ").Append(v.TypeName).Append(" ").Append(dsm(sdf, v.Name));
                    if (v.AddressOpt != null)
                        sb.Append(" at ").Append(encodeDs2StringLiteral(v.AddressOpt.Value));
                    if (v.InitialValueOpt != null)
                        sb.Append(" = ").Append(v.InitialValueOpt.Value);
                    sb.Append(";\n");
                }
                foreach (ObserveDecl o in sys.Observes)
                {
                    sb.Append("    observe ").Append(dsm(sdf, o.Name)).Append(": ").Append(o.TypeName);
                    if (o.AddressOpt != null)
                        sb.Append(" at ").Append(encodeDs2StringLiteral(o.AddressOpt.Value));
                    if (o.SourceExprOpt != null)
                        sb.Append(" = ").Append(o.SourceExprOpt.Value);
                    sb.Append(";\n");
                }
                FSharpFunc<string, string> sysRefs = referenceRenderer(sdf, sys, SetModule.OfSeq(sys.Works.Select(w => w.Name)));
                foreach (ApiDecl api in sys.Apis)
                {
                    sb.Append("    api ").Append(dsm(sdf, api.Name));
                    if (api.TypeNameOpt != null)
                        sb.Append(": ").Append(dsm(sdf, api.TypeNameOpt.Value));
                    if (api.ShortcutRef != null)
                    {
                        sb.Append(" = ").Append(api.IsReset ? "reset " : "").Append(sysRefs.Invoke(api.ShortcutRef.Value)).Append(";\n");
                    }
                    else
                    {
                        sb.Append(" {");
                        if (api.CommandRef != null)
                            sb.Append(" command = ").Append(sysRefs.Invoke(api.CommandRef.Value)).Append(";");
                        if (api.StatusExprOpt != null)
                            sb.Append(" observe = ").Append(api.StatusExprOpt.Value).Append(";");
                        sb.Append(" }\n");
                    }
                }
                appendScope(sb, sdf, sys, "    ", sys.Works, sys.Links, sys.Mutexes, sys.ZoneMutexes);
                foreach (FlowDecl flow in sys.Flows)
                {
                    sb.Append("    ").Append(flow.IsOrigin ? "origin " : "").Append("flow ").Append(dsm(sdf, flow.Name)).Append(" {\n");
                    appendScope(sb, sdf, sys, "      ", flow.Works, flow.Links, flow.Mutexes, flow.ZoneMutexes);
                    sb.Append("    }\n");
                }
                sb.Append("  }\n");
            }
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// An arrayed system with the relations, mutexes and zone mutexes of each scope as it was
        /// written (dta, dtb, dtc); the parse keeps them qualified onto every instance.
        /// </summary>
        internal static SystemDecl declaredRelations(SdfDocument sdf, SystemDecl sys)
        {
            if (sys.Dimensions.IsEmpty)
                return sys;
            var ctx = new FSharpRef<SdfSourceContext>(sdfContextTable.TryGetValue(sdf, out SdfSourceContext found) ? found : null);
            var root = Tuple.Create(sys.Name, (FSharpOption<string>)null);
            FlowDecl declaredFlow(FlowDecl f, Tuple<string, FSharpOption<string>> key) => new FlowDecl(f.Uid, f.Name, f.IsOrigin, f.Works, f.UnrolledWorks,
                dta(true, sys, ctx, key, f.Links), dtb(true, sys, ctx, key, f.Mutexes), dtc(true, sys, ctx, key, f.ZoneMutexes));
            return new SystemDecl(sys.Uid, sys.Name, sys.Kind, sys.Dimensions, sys.Variables, sys.Observes, sys.Apis, sys.Works, sys.UnrolledWorks, ListModule.OfSeq(sys.Flows.Select(f => declaredFlow(f, Tuple.Create(sys.Name, FSharpOption<string>.Some(f.Name))))),
                dta(true, sys, ctx, root, sys.Links), dtb(true, sys, ctx, root, sys.Mutexes), dtc(true, sys, ctx, root, sys.ZoneMutexes));
        }

        /// <summary>The works, relations, mutexes and zone mutexes of one system or flow scope.</summary>
        internal static void appendScope(StringBuilder sb, SdfDocument sdf, SystemDecl sys, string indent, FSharpList<WorkDecl> works, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes, FSharpList<ZoneMutexDecl> zoneMutexes)
        {
            FSharpSet<string> localNames = SetModule.OfSeq(works.Select(w => w.Name));
            FSharpFunc<string, string> refs = referenceRenderer(sdf, sys, localNames);
            foreach (WorkDecl w in works)
                appendWork(sb, sdf, indent, w);
            foreach (CausalLink link in links)
                sb.Append(indent).Append(renderEndpoint(sdf, sys, localNames, link.Source)).Append(' ').Append(link.Op.Symbol).Append(' ')
                  .Append(renderEndpoint(sdf, sys, localNames, link.Target)).Append(";\n");
            foreach (MutexPair pair in mutexes)
                sb.Append(indent).Append(refs.Invoke(pair.Left)).Append(" <|> ").Append(refs.Invoke(pair.Right)).Append(";\n");
            foreach (ZoneMutexDecl zone in zoneMutexes)
                sb.Append(indent).Append("zone_mutex ").Append(dsm(sdf, zone.Name)).Append(" { capacity = ")
                  .Append(zone.Capacity.ToString(CultureInfo.InvariantCulture)).Append("; members = [")
                  .Append(string.Join(", ", zone.Members.Select(m => refs.Invoke(m)))).Append("]; }\n");
        }

        /// <summary>
        /// One work: name, dimensions and 'finished', then its properties in the order the parser
        /// reads them, its I/O lines and its Call statements (kept as their normalized text).
        /// </summary>
        internal static void appendWork(StringBuilder sb, SdfDocument sdf, string indent, WorkDecl w)
        {
            sb.Append(indent).Append("work ").Append(dsm(sdf, w.Name));
            if (!w.Dimensions.IsEmpty)
                sb.Append("[").Append(string.Join(", ", w.Dimensions.Select(d => d.VarName + ": " + d.Size.ToString(CultureInfo.InvariantCulture)))).Append("]");
            if (w.InitialFinished)
                sb.Append(" finished");
            var body = new List<string>();
            if (!string.IsNullOrEmpty(w.DurationRaw))
                body.Add("duration " + w.DurationRaw + ";");
            else if (w.DurationMs > 0)
                body.Add("duration " + w.DurationMs.ToString(CultureInfo.InvariantCulture) + "ms;");
            string action = actionPolicyText(w.Action);
            if (action != null)
                body.Add("action " + action + ";");
            string sensing = sensingPolicyText(w.Sensing);
            if (sensing != null)
                body.Add("sensing " + sensing + ";");
            if (w.WhenExpr != null)
                body.Add("when " + normalizeWorkGuard(sdf, w, w.WhenExpr.Value) + ";");
            if (w.SkipWhenExpr != null)
                body.Add("skip when " + normalizeWorkGuard(sdf, w, w.SkipWhenExpr.Value) + ";");
            if (w.WhileExpr != null)
                body.Add("while " + normalizeWorkGuard(sdf, w, w.WhileExpr.Value) + ";");
            foreach (InterlockDecl il in w.Interlocks)
                body.Add("interlock " + normalizeWorkGuard(sdf, w, il.Expr) + (il.ReasonOpt == null ? "" : " " + encodeDs2StringLiteral(il.ReasonOpt.Value)) + ";");
            foreach (TokenAssignOp op in w.TokenOps)
                body.Add("token." + dsm(sdf, op.Field) + " = " + op.ExprText + ";");
            if (w.RequiredCapability != null)
                body.Add("RequiredCapability = " + w.RequiredCapability.Value + ";");
            if (!w.CandidatePool.IsEmpty)
                body.Add("CandidatePool = [" + string.Join(", ", w.CandidatePool) + "];");
            body.AddRange(w.IoSpecs);
            body.AddRange(w.CallSpecs);
            if (body.Count == 0)
            {
                sb.Append(";\n");
                return;
            }
            sb.Append(" {\n");
            foreach (string line in body)
                sb.Append(indent).Append("  ").Append(line).Append('\n');
            sb.Append(indent).Append("}\n");
        }

        /// <summary>'normal [d]', 'pulse [d]' or 'latch'; null for the default (normal, no duration).</summary>
        internal static string actionPolicyText(ActionPolicy action)
        {
            if (action is ActionPolicy.ActionPulse pulse)
                return pulse.durationMs < 0 ? "pulse" : "pulse " + pulse.durationMs.ToString(CultureInfo.InvariantCulture) + "ms";
            if (action is ActionPolicy.ActionLatch)
                return "latch";
            if (action is ActionPolicy.ActionNormal normal && normal.durationMsOpt != null)
                return "normal " + normal.durationMsOpt.Value.ToString(CultureInfo.InvariantCulture) + "ms";
            return null;
        }

        /// <summary>'normal [d]', 'virtual [d]' or 'latch d'; null for the default (normal, no duration).</summary>
        internal static string sensingPolicyText(SensingPolicy sensing)
        {
            if (sensing is SensingPolicy.SensingLatch latch)
                return "latch " + latch.durationMs.ToString(CultureInfo.InvariantCulture) + "ms";
            if (sensing is SensingPolicy.SensingVirtual virt)
                return virt.durationMsOpt == null ? "virtual" : "virtual " + virt.durationMsOpt.Value.ToString(CultureInfo.InvariantCulture) + "ms";
            if (sensing is SensingPolicy.SensingNormal normal && normal.durationMsOpt != null)
                return "normal " + normal.durationMsOpt.Value.ToString(CultureInfo.InvariantCulture) + "ms";
            return null;
        }
    }
}
