/*
 * Defines the storage contract that the repository engine works against, plus small F# function
 * objects that the engine passes to list filters and deferred calls. Backend methods return F#
 * results whose failure case is a tuple of an int and two strings, so callers branch on Ok or
 * Error instead of catching exceptions. The predicate objects take either a document paired with
 * an optional string or a single reference id. They read fields through jStr, extractDisplayName
 * and extractShellSubmodelRefs. DeferredRepoOperation stores every argument of
 * executeOperationCore so that the call runs only when it is invoked with unit.
 */
namespace Melronor.Aas;

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

public static partial class AasRepoEngine
{
    /// <summary>
    /// Try methods wrap an option inside Ok, which keeps "not found" apart from a failed call.
    /// Upserts take an allowCreate flag and an optional ifMatch string. Deletes and upserts of
    /// shells and submodels accept that same optional precondition string.
    /// </summary>
    internal interface IAasPart2Backend
    {
        FSharpResult<JsonObject, Tuple<int, string, string>> Describe();
        FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> ListShells();
        FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> TryGetShell(string shellId);
        FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> UpsertShell(JsonObject shell, bool allowCreate, FSharpOption<string> ifMatch);
        FSharpResult<bool, Tuple<int, string, string>> DeleteShell(string shellId, FSharpOption<string> ifMatch);
        FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> ListSubmodels();
        FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> TryGetSubmodel(string submodelId);
        FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> UpsertSubmodel(JsonObject submodel, bool allowCreate, FSharpOption<string> ifMatch);
        FSharpResult<bool, Tuple<int, string, string>> DeleteSubmodel(string submodelId, FSharpOption<string> ifMatch);
        FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>> TryGetConceptDescription(string conceptId);
        FSharpResult<Unit, Tuple<int, string, string>> UpsertConceptDescription(JsonObject cd);
        /// <summary>
        /// Each attachment is a tuple of three strings and the raw bytes. The whole list is tied to
        /// one submodel id.
        /// </summary>
        FSharpResult<Unit, Tuple<int, string, string>> SyncAttachments(string submodelId, FSharpList<Tuple<string, string, string, byte[]>> attachments);
        /// <summary>
        /// Has no error channel, unlike the other members, so a read problem and an absent
        /// attachment both surface as None.
        /// </summary>
        FSharpOption<byte[]> TryReadAttachment(string submodelId, string path);
    }


    /// <summary>
    /// Predicate over (shell, optional string) pairs. It is true for a shell other than shId that
    /// still references smId, which lets a caller find other shells sharing a submodel. The
    /// optional string is read but ignored.
    /// </summary>
    internal sealed class ShellIdConflictCheck : FSharpFunc<Tuple<JsonObject, FSharpOption<string>>, bool> 
    {
        public string shId;

        public string smId;

        [DebuggerNonUserCode]
        internal ShellIdConflictCheck(string shId, string smId)
        {
            this.shId = shId;
            this.smId = smId;
        }

        public override bool Invoke(Tuple<JsonObject, FSharpOption<string>> tupledArg)
        {
            JsonObject j = tupledArg.Item1;
            FSharpOption<string> _arg = tupledArg.Item2;
            string sid = AasRepoEngine.jStr(j, "id");
            // string.Equals with no comparison argument is ordinal, so a shell whose id differs
            // from shId only by case counts as a different shell and is checked.
            if (!string.Equals(sid, shId))
            {
                FSharpList<string> shellRefs = AasRepoEngine.extractShellSubmodelRefs(j);
                string smId = this.smId;
                return AasRepoEngine.ListContainsString<string>(this.smId, smId, shellRefs);
            }
            return false;
        }
    }


    /// <summary>
    /// Matches a shell against a loose user token through several id and name forms. Any single hit
    /// returns true, in the order shown below.
    /// </summary>
    internal sealed class ShellIdMatcher2 : FSharpFunc<Tuple<JsonObject, FSharpOption<string>>, bool> 
    {
        public string Token;

        [DebuggerNonUserCode]
        internal ShellIdMatcher2(string Token)
        {
            this.Token = Token;
        }

        public override bool Invoke(Tuple<JsonObject, FSharpOption<string>> tupledArg)
        {
            JsonObject j = tupledArg.Item1;
            FSharpOption<string> _arg = tupledArg.Item2;
            string sid = AasRepoEngine.jStr(j, "id");
            string sn = AasRepoEngine.jStr(j, "idShort");
            FSharpOption<string> displayNameOpt = AasRepoEngine.extractDisplayName(j);
            string dn;
            // A missing display name becomes the empty string, so the comparison below needs no
            // null check.
            if (displayNameOpt != null)
            {
                dn = displayNameOpt.Value;
            }
            else
            {
                dn = "";
            }
            // Example with Token "Press": id "urn:x:system:Press:1" hits the ":system:Press:"
            // containment test, and idShort "aas_system_press" hits the prefixed idShort test
            // regardless of case. The id tests are ordinal and so case-sensitive, while the
            // idShort and display name tests ignore case.
            if (sid.Equals(Token, StringComparison.Ordinal) || sn.Equals(Token, StringComparison.OrdinalIgnoreCase) || sn.Equals("AAS_System_" + Token, StringComparison.OrdinalIgnoreCase) || sn.Equals("System_" + Token, StringComparison.OrdinalIgnoreCase) || dn.Equals(Token, StringComparison.OrdinalIgnoreCase) || sid.Contains(":system:" + Token + ":", StringComparison.Ordinal) || sid.EndsWith(":system:" + Token, StringComparison.Ordinal))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }


    internal sealed class SubmodelIdShortMatcher : FSharpFunc<string, bool> 
    {
        public string targetSmKey;

        public FSharpMap<string, JsonObject> smMap;

        [DebuggerNonUserCode]
        internal SubmodelIdShortMatcher(string targetSmKey, FSharpMap<string, JsonObject> smMap)
        {
            this.targetSmKey = targetSmKey;
            this.smMap = smMap;
        }

        /// <summary>
        /// Decides whether reference id rid points at the submodel named targetSmKey. It prefers
        /// the idShort of the loaded submodel and falls back to the id text only when rid is not in
        /// smMap.
        /// </summary>
        public override bool Invoke(string rid)
        {
            FSharpOption<JsonObject> _arg = MapModule.TryFind<string, JsonObject>(rid, smMap);
            if (_arg != null)
            {
                JsonObject sm = _arg.Value;
            
                return AasRepoEngine.jStr(sm, "idShort").Equals(targetSmKey, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                // Fallback example: rid "urn:sm:Nameplate" is absent from the map and the key is
                // "nameplate", so the case-insensitive suffix ":nameplate" matches and the result
                // is true.
                return rid.EndsWith(":" + targetSmKey, StringComparison.OrdinalIgnoreCase);
            }
        }
    }


    internal sealed class SecondArgFunc : FSharpFunc<string, string> 
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> SecondArgFunc2;

        [DebuggerNonUserCode]
        internal SecondArgFunc(FSharpFunc<string, string> SecondArgFunc2)
        {
            this.SecondArgFunc2 = SecondArgFunc2;
        }

        public override string Invoke(string arg20)
        {
            return SecondArgFunc2.Invoke(arg20);
        }
    }


    /// <summary>
    /// Curried two-string function wrapper. Invoke(a).Invoke(b) gives the same result as
    /// FirstArgFunc.Invoke(a).Invoke(b), because the partial result is wrapped in SecondArgFunc,
    /// which just forwards the second argument.
    /// </summary>
    internal sealed class CurriedStringFunc2 : FSharpFunc<string, FSharpFunc<string, string>> 
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> FirstArgFunc;

        [DebuggerNonUserCode]
        internal CurriedStringFunc2(FSharpFunc<string, FSharpFunc<string, string>> FirstArgFunc)
        {
            this.FirstArgFunc = FirstArgFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> closure2 = this.FirstArgFunc.Invoke(arg10);
            return new AasRepoEngine.SecondArgFunc(closure2);
        }
    }


    internal sealed class SubmodelIdFilter2 : FSharpFunc<string, bool> 
    {
        public string smIdToRemove;

        [DebuggerNonUserCode]
        internal SubmodelIdFilter2(string smIdToRemove)
        {
            this.smIdToRemove = smIdToRemove;
        }

        public override bool Invoke(string r)
        {
            // True means keep, so filtering a reference list with this drops every exact,
            // case-sensitive occurrence of smIdToRemove and leaves the rest in order.
            return !r.Equals(smIdToRemove, StringComparison.Ordinal);
        }
    }


    /// <summary>
    /// Same shape as ShellIdConflictCheck but uses ContainsRemovalId. The shell identified by shId
    /// is never reported, so only other shells that still reference smIdToRemove count.
    /// </summary>
    internal sealed class ShellHasSubmodelMatcher : FSharpFunc<Tuple<JsonObject, FSharpOption<string>>, bool> 
    {
        public string shId;

        public string smIdToRemove;

        [DebuggerNonUserCode]
        internal ShellHasSubmodelMatcher(string shId, string smIdToRemove)
        {
            this.shId = shId;
            this.smIdToRemove = smIdToRemove;
        }

        public override bool Invoke(Tuple<JsonObject, FSharpOption<string>> tupledArg)
        {
            JsonObject j = tupledArg.Item1;
            FSharpOption<string> _arg = tupledArg.Item2;
            string sid = AasRepoEngine.jStr(j, "id");
            if (!string.Equals(sid, shId))
            {
                FSharpList<string> shellRefs = AasRepoEngine.extractShellSubmodelRefs(j);
                string smIdToRemove = this.smIdToRemove;
                return AasRepoEngine.ContainsRemovalId<string>(this.smIdToRemove, smIdToRemove, shellRefs);
            }
            return false;
        }
    }


    internal sealed class DeferredRepoOperation : FSharpFunc<Unit, FSharpResult<JsonObject, Tuple<int, string, string>>> 
    {
        public TriPlaneAasRepository builtinRepo;

        public AasRepoConnectionConfig cfg;

        public string op;

        public string rawSource;

        public JsonObject args;

        [DebuggerNonUserCode]
        internal DeferredRepoOperation(TriPlaneAasRepository builtinRepo, AasRepoConnectionConfig cfg, string op, string rawSource, JsonObject args)
        {
            this.builtinRepo = builtinRepo;
            this.cfg = cfg;
            this.op = op;
            this.rawSource = rawSource;
            this.args = args;
        }

        /// <summary>
        /// Each call to Invoke runs executeOperationCore again with the captured values. Nothing is
        /// cached, and the captured JsonObject is shared with whoever built this object.
        /// </summary>
        public override FSharpResult<JsonObject, Tuple<int, string, string>> Invoke(Unit unitVar0)
        {
            return AasRepoEngine.executeOperationCore(this.builtinRepo, this.cfg, this.op, this.rawSource, this.args);
        }
    }
}
