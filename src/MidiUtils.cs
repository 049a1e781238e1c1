/*
 * Time helpers for recording MIDI: tempo from BPM, the wall clock in milliseconds, and the tick
 * reached a number of milliseconds after a start tick under a list of tempo changes.
 */
using System;
using System.Collections.Generic;
using NAudio.Midi;

public class MidiUtils
{
    private const double DEFAULT_MPQN = 500000;    //120 BPM

    // Microseconds per quarter note.
    public static double bpmToMpqn(int bpm)
    {
        return 60000000.0 / bpm;
    }

    public static long CurrentTimeMillis()
    {
        return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
    }

    /// <summary>
    /// tempos are in time order and each applies from its own tick; before the first, and with
    /// none, the tempo is 120 BPM.
    /// </summary>
    public static double MsToTicks(List<TempoEvent> tempos, long startTick, long ms, int ppqn)
    {
        double mpqn = DEFAULT_MPQN;
        double tick = startTick;
        double usLeft = ms * 1000.0;
        foreach (TempoEvent tempo in tempos)
        {
            if (tempo.AbsoluteTime > tick)
            {
                double usToChange = (tempo.AbsoluteTime - tick) * mpqn / ppqn;
                if (usToChange >= usLeft)
                {
                    break;
                }
                usLeft -= usToChange;
                tick = tempo.AbsoluteTime;
            }
            mpqn = tempo.MicrosecondsPerQuarterNote;
        }
        return tick + usLeft * ppqn / mpqn;
    }
}
