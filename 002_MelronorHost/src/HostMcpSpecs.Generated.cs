/*
 * Maps a tool's argument names to the fixed sets of values they accept and to the JSON Schema used
 * for the items of array arguments, and exposes the base guide text and stream held by
 * ToolCatalog. enumValuesForArg first resolves the operation name through canonicalAliasOf, then
 * tests the argument name against a chain of literals, with each branch returning for the tools it
 * names and null for the rest. arrayItemsSchemaForArg builds a new schema object on each call from
 * the argument name. All name matching uses the static string.Equals, which is ordinal and
 * case-sensitive, so names that differ only in case never match.
 */
using System.Text.Json.Nodes;

namespace Melronor.Host
{
    public static partial class HostMcpSpecs
    {
        /// <summary>
        /// Returns Some list of allowed values, or null (F# None) when the argument has no fixed
        /// value set for that tool. The first branch whose argName test passes decides the answer,
        /// so a new argument name must get its own branch. Adding a tool to an existing argument
        /// means extending that branch's tool checks. The list order is the order written in each
        /// Cons chain.
        /// </summary>
        public static Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>> enumValuesForArg(string opName, string argName)
        {
            string arg;
            // The resolved name is what every tool check below compares against. Callers can
            // therefore pass an alias and still get the list kept under its canonical name.
            Microsoft.FSharp.Core.FSharpOption<string> alias = canonicalAliasOf(opName);
            // An F# option of None is represented as null at runtime, so this test is how None is
            // detected from C#. When no alias exists, opName itself is matched. If opName is null,
            // every later tool comparison is false.
            if (alias == null)
            {
                arg = opName;
            }
            else
            {
                arg = alias.Value;
            }

            // verbosity is checked before any tool name, so every tool, including unknown ones,
            // gets these four values.
            if (string.Equals(argName, "verbosity"))
            {
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("summary", Microsoft.FSharp.Collections.FSharpList<string>.Cons("standard", Microsoft.FSharp.Collections.FSharpList<string>.Cons("diagnostic", Microsoft.FSharp.Collections.FSharpList<string>.Cons("full", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
            }

            if (string.Equals(argName, "languageVersion"))
            {
                // languageVersion is constrained for these three tools only. Every other tool
                // falls to the null below, which leaves the argument unconstrained.
                if (string.Equals(arg, "melronor.start") || string.Equals(arg, "melronor.ai.probe") || string.Equals(arg, "melronor.examples.list"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v2", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v1", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                }

                return null;
            }

            if (string.Equals(argName, "guidanceProfile"))
            {
                // This and the three argument checks below apply to melronor.ai.probe alone; for every
                // other tool they return null.
                if (!string.Equals(arg, "melronor.ai.probe"))
                {
                    return null;
                }

                // Reached only when arg is melronor.ai.probe, so guidanceProfile on any other tool
                // returns null from the guard above.
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("compact", Microsoft.FSharp.Collections.FSharpList<string>.Cons("standard", Microsoft.FSharp.Collections.FSharpList<string>.Cons("reasoning", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
            }

            if (string.Equals(argName, "modelTier"))
            {
                if (!string.Equals(arg, "melronor.ai.probe"))
                {
                    return null;
                }

                // Tiers are offered only to melronor.ai.probe, by the same guard pattern as
                // guidanceProfile.
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("fast_lite", Microsoft.FSharp.Collections.FSharpList<string>.Cons("standard", Microsoft.FSharp.Collections.FSharpList<string>.Cons("flagship", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
            }

            if (string.Equals(argName, "guideLanguage"))
            {
                if (!string.Equals(arg, "melronor.ai.probe"))
                {
                    return null;
                }

                // guideLanguage offers the same two values as languageVersion, but only for
                // melronor.ai.probe. The order is v2 first, the same as in the languageVersion
                // list.
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v2", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v1", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            }

            // This branch never returns null. Every tool, known or not, gets some list for view
            // and resultView, with the default at the end of the branch.
            if (string.Equals(argName, "view") || string.Equals(argName, "resultView"))
            {
                // Checked first, so melronor.ai.probe gets summary/full for both view and
                // resultView. The tests below never see that tool.
                if (string.Equals(arg, "melronor.ai.probe"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("summary", Microsoft.FSharp.Collections.FSharpList<string>.Cons("full", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                }

                // kinematics is offered for view only. For example, resultView on
                // melronor.library.get fails this test, is not in the docs list below, and so
                // receives summary/delta/full.
                if (string.Equals(argName, "view") && (string.Equals(arg, "melronor.library.get") || string.Equals(arg, "lib3d.assets.get")))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("summary", Microsoft.FSharp.Collections.FSharpList<string>.Cons("kinematics", Microsoft.FSharp.Collections.FSharpList<string>.Cons("full", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
                }

                // Both the short names and the dotted names of the docs tools are listed, since
                // the alias lookup may leave either form in arg. These tools get summary/full
                // without delta.
                if (string.Equals(arg, "docs_read") || string.Equals(arg, "melronor.docs.read") || string.Equals(arg, "docs_search") || string.Equals(arg, "melronor.docs.search") || string.Equals(arg, "melronor.format") || string.Equals(arg, "melronor.lint") || string.Equals(arg, "melronor.validate") || string.Equals(arg, "melronor.model.validate"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("summary", Microsoft.FSharp.Collections.FSharpList<string>.Cons("full", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                }

                // Fallback for every other tool, including names this method does not know.
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("summary", Microsoft.FSharp.Collections.FSharpList<string>.Cons("delta", Microsoft.FSharp.Collections.FSharpList<string>.Cons("full", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
            }

            if (string.Equals(argName, "answer"))
            {
                if (!string.Equals(arg, "melronor.ai.probe"))
                {
                    return null;
                }

                // Like the other melronor.ai.probe-only arguments, answer returns null for every
                // other tool through the guard above.
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("full", Microsoft.FSharp.Collections.FSharpList<string>.Cons("minimal", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            }

            // format has three separate value sets depending on the tool. Any other tool gets
            // null, so its format argument is not constrained here.
            if (string.Equals(argName, "format"))
            {
                if (string.Equals(arg, "melronor.library.download") || string.Equals(arg, "lib3d.assets.download_info"))
                {
                    // Shared by both download tools. Each entry is a distinct literal, so ds2,
                    // ds2-v2 and ds2v2 are three separate accepted values.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("glb", Microsoft.FSharp.Collections.FSharpList<string>.Cons("archive", Microsoft.FSharp.Collections.FSharpList<string>.Cons("zip", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2-v2", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2v2", Microsoft.FSharp.Collections.FSharpList<string>.Cons("aasx", Microsoft.FSharp.Collections.FSharpList<string>.Cons("source", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mjs", Microsoft.FSharp.Collections.FSharpList<string>.Cons("metadata", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))));
                }

                if (string.Equals(arg, "melronor.scene.from_drawing"))
                {
                    // melronor.scene.from_drawing is not in the download test above, so it reaches
                    // this list, which starts with auto.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("auto", Microsoft.FSharp.Collections.FSharpList<string>.Cons("dxf", Microsoft.FSharp.Collections.FSharpList<string>.Cons("svg", Microsoft.FSharp.Collections.FSharpList<string>.Cons("json", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
                }

                if (string.Equals(arg, "melronor.plc.analyze") || string.Equals(arg, "melronor.plc.convert"))
                {
                    // The same two values are written again under vendorHint for the same two
                    // tools. Editing one list does not change the other.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("auto", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls-xgwx", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                }

                return null;
            }

            if (string.Equals(argName, "targetLanguageVersion"))
            {
                if (string.Equals(arg, "melronor.project.migrate") || string.Equals(arg, "melronor.migrate"))
                {
                    // Both migrate tool names share this list. Here ds2/v1 comes before ds2/v2,
                    // the reverse of the languageVersion order.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v1", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v2", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                }

                return null;
            }

            if (string.Equals(argName, "action"))
            {
                // action carries three unrelated value sets keyed by tool. The first matching tool
                // test returns, and any unlisted tool gets null.
                if (string.Equals(arg, "melronor.scene.catalog"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("search", Microsoft.FSharp.Collections.FSharpList<string>.Cons("list", Microsoft.FSharp.Collections.FSharpList<string>.Cons("manifest", Microsoft.FSharp.Collections.FSharpList<string>.Cons("resolve", Microsoft.FSharp.Collections.FSharpList<string>.Cons("providers", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))));
                }

                if (string.Equals(arg, "melronor.scene.layout"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("get", Microsoft.FSharp.Collections.FSharpList<string>.Cons("propose", Microsoft.FSharp.Collections.FSharpList<string>.Cons("apply", Microsoft.FSharp.Collections.FSharpList<string>.Cons("undo", Microsoft.FSharp.Collections.FSharpList<string>.Cons("redo", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))));
                }

                // The same three production tool names are tested again under executionMode, so
                // adding a production tool means updating both places.
                if (string.Equals(arg, "melronor.production.manage") || string.Equals(arg, "melronor.production.status") || string.Equals(arg, "melronor.evdaza.production"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("status", Microsoft.FSharp.Collections.FSharpList<string>.Cons("evaluate", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ingest", Microsoft.FSharp.Collections.FSharpList<string>.Cons("export_csv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("reset", Microsoft.FSharp.Collections.FSharpList<string>.Cons("correct", Microsoft.FSharp.Collections.FSharpList<string>.Cons("record_repair", Microsoft.FSharp.Collections.FSharpList<string>.Cons("replay", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))));
                }

                return null;
            }

            if (string.Equals(argName, "validationProfile"))
            {
                if (!string.Equals(arg, "melronor.scene.layout"))
                {
                    return null;
                }

                // Only melronor.scene.layout accepts validationProfile, and the guard above
                // returns null for the rest.
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("display-only/v1", Microsoft.FSharp.Collections.FSharpList<string>.Cons("manufacturing-layout/v1", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            }

            if (string.Equals(argName, "command"))
            {
                // Four tools share one six-value command set. Other tools return null.
                if (string.Equals(arg, "melronor.sim.step") || string.Equals(arg, "melronor.run.create") || string.Equals(arg, "melronor.run.command") || string.Equals(arg, "melronor.plan.invoke"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("step", Microsoft.FSharp.Collections.FSharpList<string>.Cons("reset", Microsoft.FSharp.Collections.FSharpList<string>.Cons("run", Microsoft.FSharp.Collections.FSharpList<string>.Cons("pause", Microsoft.FSharp.Collections.FSharpList<string>.Cons("start", Microsoft.FSharp.Collections.FSharpList<string>.Cons("stop", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))));
                }

                return null;
            }

            if (string.Equals(argName, "executionMode"))
            {
                if (string.Equals(arg, "melronor.production.manage") || string.Equals(arg, "melronor.production.status") || string.Equals(arg, "melronor.evdaza.production"))
                {
                    // Accepted execution modes for the production tools listed above. Any other
                    // tool gets null.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("SILS_MODEL_PLANT", Microsoft.FSharp.Collections.FSharpList<string>.Cons("DS_SILS", Microsoft.FSharp.Collections.FSharpList<string>.Cons("PLC_SILS", Microsoft.FSharp.Collections.FSharpList<string>.Cons("MILS_MODEL", Microsoft.FSharp.Collections.FSharpList<string>.Cons("PLC_REAL", Microsoft.FSharp.Collections.FSharpList<string>.Cons("DS_REAL", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))));
                }

                return null;
            }

            if (string.Equals(argName, "category"))
            {
                // category has two value sets: one for both forms of the docs search tool name,
                // and one for melronor.examples.list.
                if (string.Equals(arg, "docs_search") || string.Equals(arg, "melronor.docs.search"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("getting-started", Microsoft.FSharp.Collections.FSharpList<string>.Cons("guides", Microsoft.FSharp.Collections.FSharpList<string>.Cons("reference", Microsoft.FSharp.Collections.FSharpList<string>.Cons("explanation", Microsoft.FSharp.Collections.FSharpList<string>.Cons("verification", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))));
                }

                if (string.Equals(arg, "melronor.examples.list"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("fixture", Microsoft.FSharp.Collections.FSharpList<string>.Cons("st-expression", Microsoft.FSharp.Collections.FSharpList<string>.Cons("legacy", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
                }

                return null;
            }

            // lang and language are treated as the same argument and return identical lists for
            // each tool.
            if (string.Equals(argName, "lang") || string.Equals(argName, "language"))
            {
                if (string.Equals(arg, "melronor.examples.list") || string.Equals(arg, "melronor.examples.get") || string.Equals(arg, "melronor.scene.build_show_demo") || string.Equals(arg, "melronor.artifact.export"))
                {
                    // Four tools get four languages, while the two scene-import tools below get
                    // only ko and en.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("ko", Microsoft.FSharp.Collections.FSharpList<string>.Cons("en", Microsoft.FSharp.Collections.FSharpList<string>.Cons("de", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ja", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
                }

                if (string.Equals(arg, "melronor.scene.from_photo") || string.Equals(arg, "melronor.scene.from_drawing"))
                {
                    // melronor.scene.from_drawing also has lists under format, aspectPreset, mode
                    // and unit, so that tool spans several branches.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("ko", Microsoft.FSharp.Collections.FSharpList<string>.Cons("en", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                }

                return null;
            }

            if (string.Equals(argName, "aspectPreset"))
            {
                if (string.Equals(arg, "melronor.examples.get") || string.Equals(arg, "melronor.scene.build_show_demo") || string.Equals(arg, "melronor.scene.from_photo") || string.Equals(arg, "melronor.scene.from_drawing"))
                {
                    // Three aspect presets shared by the four tools tested above. Other tools
                    // return null.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("landscape-16x9", Microsoft.FSharp.Collections.FSharpList<string>.Cons("shorts-9x16", Microsoft.FSharp.Collections.FSharpList<string>.Cons("square-1x1", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
                }

                return null;
            }

            if (string.Equals(argName, "mode"))
            {
                if (string.Equals(arg, "melronor.scene.from_photo") || string.Equals(arg, "melronor.scene.from_drawing"))
                {
                    // The two scene-import tools accept build or guide. Any other tool gets null.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("build", Microsoft.FSharp.Collections.FSharpList<string>.Cons("guide", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                }

                return null;
            }

            if (string.Equals(argName, "unit"))
            {
                if (!string.Equals(arg, "melronor.scene.from_drawing"))
                {
                    return null;
                }

                // unit is constrained only for melronor.scene.from_drawing, and auto is listed
                // first.
                return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("auto", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mm", Microsoft.FSharp.Collections.FSharpList<string>.Cons("cm", Microsoft.FSharp.Collections.FSharpList<string>.Cons("m", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
            }

            if (string.Equals(argName, "vendorHint"))
            {
                if (string.Equals(arg, "melronor.plc.analyze") || string.Equals(arg, "melronor.plc.convert"))
                {
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("auto", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls-xgwx", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                }

                return null;
            }

            if (string.Equals(argName, "extractionMode"))
            {
                if (string.Equals(arg, "melronor.plc.analyze") || string.Equals(arg, "melronor.plc.convert"))
                {
                    // Extraction levels for the two plc tools. Any other tool gets null.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("minimal", Microsoft.FSharp.Collections.FSharpList<string>.Cons("standard", Microsoft.FSharp.Collections.FSharpList<string>.Cons("full", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
                }

                return null;
            }

            if (string.Equals(argName, "kind"))
            {
                if (string.Equals(arg, "melronor.artifact.get") || string.Equals(arg, "melronor.artifact.publish_link"))
                {
                    // The fourteen artifact kinds shared by melronor.artifact.get and
                    // melronor.artifact.publish_link.
                    return Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("sdf", Microsoft.FSharp.Collections.FSharpList<string>.Cons("plc", Microsoft.FSharp.Collections.FSharpList<string>.Cons("xgi", Microsoft.FSharp.Collections.FSharpList<string>.Cons("tia", Microsoft.FSharp.Collections.FSharpList<string>.Cons("gxw3", Microsoft.FSharp.Collections.FSharpList<string>.Cons("l5x", Microsoft.FSharp.Collections.FSharpList<string>.Cons("sysmac", Microsoft.FSharp.Collections.FSharpList<string>.Cons("codesys", Microsoft.FSharp.Collections.FSharpList<string>.Cons("twincat", Microsoft.FSharp.Collections.FSharpList<string>.Cons("hmi", Microsoft.FSharp.Collections.FSharpList<string>.Cons("scene3d", Microsoft.FSharp.Collections.FSharpList<string>.Cons("aas", Microsoft.FSharp.Collections.FSharpList<string>.Cons("docs", Microsoft.FSharp.Collections.FSharpList<string>.Cons("grafcet", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))))))));
                }

                return null;
            }

            // Reached for any argName not tested above, including null, since string.Equals with a
            // null argument returns false rather than throwing.
            return null;
        }

        /// <summary>
        /// Returns the schema for a single element of an array argument, chosen by argName alone
        /// through a fixed chain of name tests. A name matching none of them gets a string item
        /// schema.
        /// </summary>
        public static JsonObject arrayItemsSchemaForArg(string _opName, string argName)
        {
            // A new object is built on every call. A JsonNode can belong to only one parent, so
            // attaching one shared instance to two parent schemas would throw.
            JsonObject obj = new JsonObject();
            // snapScans items are plain integers.
            if (string.Equals(argName, "snapScans"))
            {
                obj["type"] = JsonValue.Create("integer");
            }
            else if (string.Equals(argName, "intervals"))
            {
                // intervals is an array of arrays. Each element is itself an array whose items are
                // integers, so the items schema nests a second items object.
                obj["type"] = JsonValue.Create("array");
                obj["items"] = new JsonObject
                {
                    ["type"] = JsonValue.Create("integer")
                };
            }
            else if (string.Equals(argName, "textEdits") || string.Equals(argName, "tags") || string.Equals(argName, "faultInjections")
                || string.Equals(argName, "silsPlants") || string.Equals(argName, "silsProductBindings") || string.Equals(argName, "repairSessions")
                || string.Equals(argName, "corrections") || string.Equals(argName, "frames") || string.Equals(argName, "operations")
                || string.Equals(argName, "works") || string.Equals(argName, "source_works") || string.Equals(argName, "product_flow")
                || string.Equals(argName, "flows") || string.Equals(argName, "shared_resource_locks") || string.Equals(argName, "files")
                || string.Equals(argName, "detections") || string.Equals(argName, "stations") || string.Equals(argName, "safetyZones")
                || string.Equals(argName, "mcChart") || string.Equals(argName, "edges") || string.Equals(argName, "customAssets"))
            {
                // These arguments take objects with no declared properties, so this schema sets no
                // constraint on an element's fields beyond its being an object.
                obj["type"] = JsonValue.Create("object");
            }
            else if (string.Equals(argName, "guardEdgeBindings"))
            {
                // guardEdgeBindings is the only object item here with declared properties: three
                // string fields. None is listed as required, so elements may omit any of them.
                obj["type"] = JsonValue.Create("object");
                obj["properties"] = new JsonObject
                {
                    ["scopePath"] = new JsonObject
                    {
                        ["type"] = JsonValue.Create("string")
                    },
                    ["expression"] = new JsonObject
                    {
                        ["type"] = JsonValue.Create("string")
                    },
                    ["pulseReference"] = new JsonObject
                    {
                        ["type"] = JsonValue.Create("string")
                    }
                };
            }
            else
            {
                // Default for every other name, including null, so an array argument not listed
                // above is described as an array of strings.
                obj["type"] = JsonValue.Create("string");
            }

            return obj;
        }

        /// <summary>
        /// An expression-bodied property, so ToolCatalog.Template is read again on every access,
        /// and nothing is cached in this class.
        /// </summary>
        internal static string baseMcpGuideMarkdown => global::Serialization.ToolCatalog.Template;

        /// <summary>
        /// Also evaluated on each access by forwarding to ToolCatalog.Resource. The stream's
        /// lifetime and position are whatever that member gives.
        /// </summary>
        internal static System.IO.Stream BaseMcpGuideStream => global::Serialization.ToolCatalog.Resource;
    }
}
