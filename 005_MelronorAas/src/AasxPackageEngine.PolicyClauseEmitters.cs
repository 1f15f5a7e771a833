/*
 * Builds a shared list of body-part lines and a lazily evaluated sequence of (string, bool, string
 * list, string list) tuples through a chain of F# closures. The links run in order: while clause,
 * interlock declarations, action policy, sensing policy, IO lines, then InterlockTupleFactory.
 * Each link is handed the same state, including the one bodyParts list. Every link shown here adds
 * its text to bodyParts as a side effect and yields an empty sequence of its own, so any tuples
 * come from InterlockDeclEmitter, BodyPartCollector or InterlockTupleFactory. Each later link is
 * wrapped in Seq.delay, so its Add calls run only when enumeration reaches it; this fixes the
 * order of lines in bodyParts. IndexedCallNamer and CallTargetResolver are a separate step: one
 * pairs an index with a tuple's first item, the other turns a "#n" reference into the name stored
 * for n.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    /// <summary>
    /// Last link of the chain. It concatenates whatever BodyPartCollector yields for each entry of
    /// cIoLines, in list order, and then defers to InterlockTupleFactory.
    /// </summary>
    [Serializable]
    internal sealed class IoLinesSequenceFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>>
    {
      /// <summary>
      /// targetApi, reuseComp and predsRaw are not read by any link in this file; each link only
      /// forwards them until they reach InterlockTupleFactory.
      /// </summary>
      public string targetApi;
      public bool reuseComp;
      public global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw;
      public global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines;
      /// <summary>
      /// bodyParts is the one List object passed to every link, so lines added by earlier links are
      /// already present here and are visible to the caller that created the list.
      /// </summary>
      public global::System.Collections.Generic.List<string> bodyParts;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IoLinesSequenceFactory(
        string targetApi,
        bool reuseComp,
        global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw,
        global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines,
        global::System.Collections.Generic.List<string> bodyParts
      )
      {
        this.targetApi = targetApi;
        this.reuseComp = reuseComp;
        this.predsRaw = predsRaw;
        this.cIoLines = cIoLines;
        this.bodyParts = bodyParts;
      }

      /// <summary>
      /// This runs when the Seq.delay in SensingPolicyEmitter is forced, that is, once enumeration
      /// has passed the sensing part.
      /// </summary>
      public override global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> Invoke(
        global::Microsoft.FSharp.Core.Unit unitVar)
      {
        // An empty cIoLines contributes no elements. InterlockTupleFactory is constructed only
        // after every IO line has gone through BodyPartCollector, because Seq.delay defers it
        // until the collected part is exhausted.
        return global::Microsoft.FSharp.Collections.SeqModule.Append<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(global::Microsoft.FSharp.Collections.SeqModule.Collect<string, global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>, global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(new global::Melronor.Aas.AasxPackageEngine.BodyPartCollector(bodyParts), (global::System.Collections.Generic.IEnumerable<string>)cIoLines), global::Microsoft.FSharp.Collections.SeqModule.Delay<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>((FSharpFunc<Microsoft.FSharp.Core.Unit, IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>>)new global::Melronor.Aas.AasxPackageEngine.InterlockTupleFactory(targetApi, reuseComp, predsRaw, bodyParts)));
      }
    }

    /// <summary>
    /// Sensing link: it writes at most one "sensing ..." line for cSnsOpt and then defers to
    /// IoLinesSequenceFactory, so sensing text always precedes the IO-line text.
    /// </summary>
    [Serializable]
    internal sealed class SensingPolicyEmitter : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>>
    {
      public string targetApi;
      public bool reuseComp;
      public global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw;
      /// <summary>
      /// F# represents None as null, which is why the null checks below stand for "no sensing
      /// policy".
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> cSnsOpt;
      public global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines;
      public global::System.Collections.Generic.List<string> bodyParts;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SensingPolicyEmitter(
        string targetApi,
        bool reuseComp,
        global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw,
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> cSnsOpt,
        global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines,
        global::System.Collections.Generic.List<string> bodyParts
      )
      {
        this.targetApi = targetApi;
        this.reuseComp = reuseComp;
        this.predsRaw = predsRaw;
        this.cSnsOpt = cSnsOpt;
        this.cIoLines = cIoLines;
        this.bodyParts = bodyParts;
      }

      public override global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> Invoke(
        global::Microsoft.FSharp.Core.Unit unitVar)
      {
        global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> e;
        // With no sensing policy nothing is added and the chain simply continues.
        if (cSnsOpt != null)
        {
          FSharpOption<Melronor.Core.SensingPolicy> a = cSnsOpt;
          // Tag selects the union case, as the cast in each branch shows: 0 is normal, 1 is pulse,
          // 2 is latch and 3 is virtual.
          switch (a.Value.Tag)
          {
            case 1:
            {
              int c = ((Melronor.Core.SensingPolicy.SensingPulse)a.Value).durationMs;
              // For example, a pulse of 250 gives "sensing pulse 250ms;". InvariantCulture keeps
              // the number free of culture-specific formatting, as in every string.Create below.
              bodyParts.Add(string.Create(CultureInfo.InvariantCulture, $"sensing pulse {c}ms;"));
              e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
              break;
            }
            case 2:
            {
              int c = ((Melronor.Core.SensingPolicy.SensingLatch)a.Value).durationMs;
              bodyParts.Add(string.Create(CultureInfo.InvariantCulture, $"sensing latch {c}ms;"));
              e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
              break;
            }
            // The virtual case always adds a line: a duration of 40 gives "sensing virtual 40ms;",
            // and no duration gives the bare "sensing virtual;".
            case 3:
            {
              Melronor.Core.SensingPolicy.SensingVirtual d = (Melronor.Core.SensingPolicy.SensingVirtual)a.Value;
              if (d.durationMsOpt != null)
              {
                int c = d.durationMsOpt.Value;
                bodyParts.Add(string.Create(CultureInfo.InvariantCulture, $"sensing virtual {c}ms;"));
                e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
              }
              else
              {
                bodyParts.Add("sensing virtual;");
                e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
              }
              break;
            }
            // Any tag other than 1 to 3 lands here and is treated as normal sensing.
            case 0:
            default:
            {
              Melronor.Core.SensingPolicy.SensingNormal b = (Melronor.Core.SensingPolicy.SensingNormal)a.Value;
              // Normal sensing writes a line only when a duration is set, for example "sensing
              // normal 500ms;". Without a duration it adds nothing, unlike the virtual case.
              if (b.durationMsOpt != null)
              {
                int c = b.durationMsOpt.Value;
                bodyParts.Add(string.Create(CultureInfo.InvariantCulture, $"sensing normal {c}ms;"));
                e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
              }
              else
              {
                e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
              }
              break;
            }
          }
        }
        else
        {
          e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
        }
        // The sensing line, if any, is already in bodyParts when this returns. Delay keeps the
        // IO-lines link from running until enumeration gets past the empty e.
        return global::Microsoft.FSharp.Collections.SeqModule.Append<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(e, global::Microsoft.FSharp.Collections.SeqModule.Delay<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>((FSharpFunc<Microsoft.FSharp.Core.Unit, IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>>)new global::Melronor.Aas.AasxPackageEngine.IoLinesSequenceFactory(targetApi, reuseComp, predsRaw, cIoLines, bodyParts)));
      }
    }

    /// <summary>
    /// Action link: it adds at most one "action ..." line for cActOpt and then defers to
    /// SensingPolicyEmitter, so action text always precedes sensing text in bodyParts.
    /// </summary>
    [Serializable]
    internal sealed class ActionPolicyEmitter : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>>
    {
      public string targetApi;
      public bool reuseComp;
      public global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw;
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy> cActOpt;
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> cSnsOpt;
      public global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines;
      public global::System.Collections.Generic.List<string> bodyParts;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ActionPolicyEmitter(
        string targetApi,
        bool reuseComp,
        global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw,
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy> cActOpt,
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> cSnsOpt,
        global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines,
        global::System.Collections.Generic.List<string> bodyParts
      )
      {
        this.targetApi = targetApi;
        this.reuseComp = reuseComp;
        this.predsRaw = predsRaw;
        this.cActOpt = cActOpt;
        this.cSnsOpt = cSnsOpt;
        this.cIoLines = cIoLines;
        this.bodyParts = bodyParts;
      }

      public override global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> Invoke(
        global::Microsoft.FSharp.Core.Unit unitVar)
      {
        global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> e;
        // A None action policy adds nothing and passes straight on to the sensing link.
        if (cActOpt != null)
        {
          FSharpOption<Melronor.Core.ActionPolicy> a = cActOpt;
          Melronor.Core.ActionPolicy b = a.Value;
          // The cases are told apart by type tests rather than by Tag: pulse is checked first,
          // then latch, and anything else is cast as normal.
          if (!(b is Melronor.Core.ActionPolicy.ActionPulse))
          {
            if (b is Melronor.Core.ActionPolicy.ActionLatch)
            {
              // The latch case writes no duration in its text.
              bodyParts.Add("action latch;");
              e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
            }
            else
            {
              // A duration of 100 yields "action normal 100ms;"; with no duration this case adds
              // nothing.
              Melronor.Core.ActionPolicy.ActionNormal c = (Melronor.Core.ActionPolicy.ActionNormal)a.Value;
              if (c.durationMsOpt != null)
              {
                int d = c.durationMsOpt.Value;
                bodyParts.Add(string.Create(CultureInfo.InvariantCulture, $"action normal {d}ms;"));
                e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
              }
              else
              {
                e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
              }
            }
          }
          else
          {
            // For example, a pulse of 20 gives "action pulse 20ms;".
            int d = ((Melronor.Core.ActionPolicy.ActionPulse)a.Value).durationMs;
            bodyParts.Add(string.Create(CultureInfo.InvariantCulture, $"action pulse {d}ms;"));
            e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
          }
        }
        else
        {
          e = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
        }
        // cSnsOpt and cIoLines are passed on, but cActOpt is not, because it is needed only here.
        return global::Microsoft.FSharp.Collections.SeqModule.Append<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(e, global::Microsoft.FSharp.Collections.SeqModule.Delay<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>((FSharpFunc<Microsoft.FSharp.Core.Unit, IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>>)new global::Melronor.Aas.AasxPackageEngine.SensingPolicyEmitter(targetApi, reuseComp, predsRaw, cSnsOpt, cIoLines, bodyParts)));
      }
    }

    /// <summary>
    /// Interlock link: it runs InterlockDeclEmitter, built with langVer and bodyParts, over each
    /// declaration in cIlks in list order, and then defers to ActionPolicyEmitter.
    /// </summary>
    [Serializable]
    internal sealed class InterlockEmitter : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>>
    {
      public string langVer;
      public string targetApi;
      public bool reuseComp;
      public global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw;
      /// <summary>
      /// When cIlks is empty, the Collect contributes nothing and the chain moves straight on to
      /// the action policy.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.InterlockDecl> cIlks;
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy> cActOpt;
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> cSnsOpt;
      public global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines;
      public global::System.Collections.Generic.List<string> bodyParts;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal InterlockEmitter(
        string langVer,
        string targetApi,
        bool reuseComp,
        global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw,
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.InterlockDecl> cIlks,
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy> cActOpt,
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> cSnsOpt,
        global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines,
        global::System.Collections.Generic.List<string> bodyParts
      )
      {
        this.langVer = langVer;
        this.targetApi = targetApi;
        this.reuseComp = reuseComp;
        this.predsRaw = predsRaw;
        this.cIlks = cIlks;
        this.cActOpt = cActOpt;
        this.cSnsOpt = cSnsOpt;
        this.cIoLines = cIoLines;
        this.bodyParts = bodyParts;
      }

      public override global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> Invoke(
        global::Microsoft.FSharp.Core.Unit unitVar)
      {
        // langVer and cIlks stop here; neither is handed to the later links.
        return global::Microsoft.FSharp.Collections.SeqModule.Append<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(global::Microsoft.FSharp.Collections.SeqModule.Collect<global::Melronor.Core.InterlockDecl, global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>, global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(new global::Melronor.Aas.AasxPackageEngine.InterlockDeclEmitter(langVer, bodyParts), (global::System.Collections.Generic.IEnumerable<global::Melronor.Core.InterlockDecl>)cIlks), global::Microsoft.FSharp.Collections.SeqModule.Delay<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>((FSharpFunc<Microsoft.FSharp.Core.Unit, IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>>)new global::Melronor.Aas.AasxPackageEngine.ActionPolicyEmitter(targetApi, reuseComp, predsRaw, cActOpt, cSnsOpt, cIoLines, bodyParts)));
      }
    }

    /// <summary>
    /// First link of the chain: it adds the optional while clause and then defers to
    /// InterlockEmitter. A while line, when present, is therefore the first line this chain writes
    /// to bodyParts.
    /// </summary>
    [Serializable]
    internal sealed class WhileClauseEmitter : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>>
    {
      public string langVer;
      public string targetApi;
      public bool reuseComp;
      public global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw;
      /// <summary>
      /// cWhile holds the raw condition text. It goes through CoreEngine.expressionForExecution
      /// with langVer before being written.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpOption<string> cWhile;
      public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.InterlockDecl> cIlks;
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy> cActOpt;
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> cSnsOpt;
      public global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines;
      public global::System.Collections.Generic.List<string> bodyParts;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WhileClauseEmitter(
        string langVer,
        string targetApi,
        bool reuseComp,
        global::Microsoft.FSharp.Collections.FSharpList<string> predsRaw,
        global::Microsoft.FSharp.Core.FSharpOption<string> cWhile,
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.InterlockDecl> cIlks,
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy> cActOpt,
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> cSnsOpt,
        global::Microsoft.FSharp.Collections.FSharpList<string> cIoLines,
        global::System.Collections.Generic.List<string> bodyParts
      )
      {
        this.langVer = langVer;
        this.targetApi = targetApi;
        this.reuseComp = reuseComp;
        this.predsRaw = predsRaw;
        this.cWhile = cWhile;
        this.cIlks = cIlks;
        this.cActOpt = cActOpt;
        this.cSnsOpt = cSnsOpt;
        this.cIoLines = cIoLines;
        this.bodyParts = bodyParts;
      }

      public override global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> Invoke(
        global::Microsoft.FSharp.Core.Unit unitVar)
      {
        global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> c;
        // A None condition adds nothing, and the chain starts directly with the interlocks.
        if (cWhile != null)
        {
          FSharpOption<string> a = cWhile;
          string b = a.Value;
          // The line is "while ", then the result of expressionForExecution for the condition,
          // then a closing ";".
          bodyParts.Add($"while {Melronor.Core.CoreEngine.expressionForExecution(langVer, b)};");
          c = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
        }
        else
        {
          c = SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
        }
        // Enumerating the returned sequence a second time re-runs the delayed later links, and
        // they add their parts to bodyParts again. The while line is added when Invoke runs, not
        // during enumeration, so it is not repeated.
        return global::Microsoft.FSharp.Collections.SeqModule.Append<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(c, global::Microsoft.FSharp.Collections.SeqModule.Delay<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>((FSharpFunc<Microsoft.FSharp.Core.Unit, IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>>)new global::Melronor.Aas.AasxPackageEngine.InterlockEmitter(langVer, targetApi, reuseComp, predsRaw, cIlks, cActOpt, cSnsOpt, cIoLines, bodyParts)));
      }
    }

    /// <summary>
    /// Maps an index and a tuple to the pair (index, first tuple item) and ignores the other three
    /// items. For example, index 2 with a tuple whose first item is s gives (2, s).
    /// </summary>
    [Serializable]
    internal sealed class IndexedCallNamer : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>, global::System.Tuple<int, string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IndexedCallNamer()
      {
      }

      public override global::System.Tuple<int, string> Invoke(
        int idx,
        global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>> tupledArg)
      {
        string a = tupledArg.Item1;
        return new Tuple<int, string>(item1: idx, item2: a);
      }

      /// <summary>
      /// The class holds no state, so a single shared instance serves every use.
      /// </summary>
      internal static readonly global::Melronor.Aas.AasxPackageEngine.IndexedCallNamer Instance = new global::Melronor.Aas.AasxPackageEngine.IndexedCallNamer();
    }

    /// <summary>
    /// Resolves a call reference. "#n" is looked up by its integer n in callTargetByIdx; any other
    /// text is returned unchanged, wrapped in Some.
    /// </summary>
    [Serializable]
    internal sealed class CallTargetResolver : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      public FSharpMap<int, string> callTargetByIdx;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallTargetResolver(FSharpMap<int, string> callTargetByIdx) => this.callTargetByIdx = callTargetByIdx;

      /// <summary>
      /// pr must not be null, because StartsWith is called on it directly.
      /// </summary>
      public override FSharpOption<string> Invoke(string pr)
      {
        if (pr.StartsWith("#", StringComparison.Ordinal))
        {
          int a;
          // NumberStyles.Integer accepts surrounding whitespace and a leading sign, so "# 3" and
          // "#-1" also parse. A bare "#", a non-numeric suffix such as "#x", or an index missing
          // from the map all give None (null).
          return int.TryParse(pr.Substring(1), NumberStyles.Integer, (IFormatProvider)CultureInfo.InvariantCulture, out a) ? MapModule.TryFind<int, string>(a, callTargetByIdx) : (FSharpOption<string>)null;
        }
        // Text without a leading "#" is taken as a target name as it stands; for example, "abc"
        // gives Some "abc".
        return FSharpOption<string>.Some(pr);
      }
    }

    [Serializable]
    internal sealed partial class CallTargetRewriter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>, global::System.Tuple<string, bool, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>
    {
      /// <summary>
      /// The index-to-name map, of the same type CallTargetResolver looks up "#n" references in.
      /// </summary>
      public FSharpMap<int, string> callTargetByIdx;
    }
}
