/*
 * Turns optional boolean samples into rising and falling edge flags, keeping the last known value
 * in a state the caller passes into the next step call.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static class BooleanPulseSampler
{
    public static BooleanPulseObservation step(
        FSharpOption<BooleanPulseState> previous,
        BooleanPulseSample sample)
    {
        if (string.IsNullOrWhiteSpace(sample.Epoch))
        {
            throw new ArgumentException(
                "An explicit input/run epoch is required",
                nameof(sample));
        }

        // A None previous state, which is null in C#, or a different epoch drops the history, so
        // the first sample of an epoch never reports an edge.
        var previousValue =
            previous is not null && string.Equals(previous.Value.Epoch, sample.Epoch, StringComparison.Ordinal)
                ? previous.Value.Previous
                : null;

        var activeValue = sample.Value;
        // An absent value also clears the stored value, so the sequence false, missing, true
        // reports no rising edge.
        if (activeValue is null)
        {
            return new BooleanPulseObservation(
                new BooleanPulseState(sample.Epoch, null),
                null,
                null,
                null);
        }

        var active = activeValue.Value;
        // Edges need a known prior value: false then true gives rising true and falling false.
        var rising = previousValue is { Value: false } && active;
        var falling = previousValue is { Value: true } && !active;

        return new BooleanPulseObservation(
            new BooleanPulseState(sample.Epoch, FSharpOption<bool>.Some(active)),
            FSharpOption<bool>.Some(active),
            FSharpOption<bool>.Some(rising),
            FSharpOption<bool>.Some(falling));
    }
}
