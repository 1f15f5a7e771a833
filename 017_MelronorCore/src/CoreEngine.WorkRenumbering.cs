/*
 * Builds new WorkDecl values from existing ones with a different third constructor argument, and
 * projects string triples to their third item or their first-and-third pair.
 */
using System;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Passes every field of uw unchanged except the third slot, which takes idx; with idx 3,
        /// the new declaration holds 3 there.
        /// </summary>
        public static WorkDecl renumberWork(int idx, WorkDecl uw)
        {
            return new WorkDecl(
                uw.Uid, uw.Name, idx, uw.Dimensions, uw.InitialFinished, uw.DurationMs, uw.DurationRaw, uw.Action, uw.Sensing, uw.WhenExpr,
                uw.SkipWhenExpr, uw.WhileExpr, uw.Interlocks, uw.TokenOps, uw.Calls, uw.IoSpecs, uw.CallSpecs, uw.CallBindings, uw.RequiredCapability, uw.CandidatePool, uw.MintedIds
            );
        }

        /// <summary>
        /// Takes the same arguments in the same order as renumberWork, so both give equal results
        /// for equal inputs.
        /// </summary>
        public static WorkDecl renumberWorkFromZero(int idx, WorkDecl uw)
        {
            return new WorkDecl(
                uw.Uid, uw.Name, idx, uw.Dimensions, uw.InitialFinished, uw.DurationMs, uw.DurationRaw, uw.Action, uw.Sensing, uw.WhenExpr,
                uw.SkipWhenExpr, uw.WhileExpr, uw.Interlocks, uw.TokenOps, uw.Calls, uw.IoSpecs, uw.CallSpecs, uw.CallBindings, uw.RequiredCapability, uw.CandidatePool, uw.MintedIds
            );
        }

        public static string pickThird(Tuple<string, string, string> triple)
        {
            return triple.Item3;
        }

        /// <summary>
        /// Drops Item2; a null triple throws NullReferenceException here and in pickThird.
        /// </summary>
        public static Tuple<string, string> pickFirstAndThird(Tuple<string, string, string> triple)
        {
            return new Tuple<string, string>(triple.Item1, triple.Item3);
        }
    }
}
