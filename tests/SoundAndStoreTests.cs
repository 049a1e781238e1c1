/*
 * Tests that sound players get the right channel, program, bank and saved volume, that an unpaid
 * store locks some songs and keyboard programs until the paid state is set, and that
 * millisecond-to-tick conversion follows a tempo change. Player checks read log lines from the
 * inherited Sounds list.
 */
using System.Collections.Generic;
using System.Reflection;
using NAudio.Midi;
using UnityEngine;
using Xunit;

/// <summary>SoundFactory's players, the subscription locks and the recorder's tick clock.</summary>
public class SoundAndStoreTests : DeviceTest
{
    [Fact]
    public void PlayersTakeTheirChannelProgramBankAndSavedVolume()
    {
        PlayerPrefs.SetInt("TopKeyboardProgram", 48);
        PlayerPrefs.SetInt("volume_top_key", 90);
        var top = SoundFactory.GetTopKeyboardPlayer();
        Assert.Equal(48, top.getProgramId());
        Assert.Equal(1, top.getBank());
        Assert.Contains("SoundEngine: LoadMidiPlayer channel 0 bank 1 program 48", Sounds);
        Assert.Contains("SoundEngine: ControlChange channel 0 controller 7 value 90", Sounds);
        Assert.Same(top, SoundFactory.GetTopKeyboardPlayer());

        PlayerPrefs.SetInt("TopKeyboardProgram", 39);
        // Changing the saved program makes the getter build a new player, yet the earlier
        // reference also reports program 39 and bank 0.
        Assert.NotSame(top, SoundFactory.GetTopKeyboardPlayer());
        Assert.Equal(39, top.getProgramId());
        Assert.Equal(0, top.getBank());

        var bottom = SoundFactory.GetBottomKeyboardPlayer();
        // No program or volume is set here for the bottom keyboard, so program 8 and volume 115
        // are its expected values.
        Assert.Equal(8, bottom.getProgramId());
        Assert.Contains("SoundEngine: ControlChange channel 1 controller 7 value 115", Sounds);

        Assert.Equal(4, SoundFactory.GetDrumPlayer().getProgramId());
        Assert.Equal(128, SoundFactory.GetDrumPlayer(2).getBank());
        Assert.Contains("SoundEngine: LoadMidiPlayer channel 9 bank 128 program 2", Sounds);
    }

    [Fact]
    public void UnpaidStoreLocksVipSongsAndDownloadedInstruments()
    {
        Assert.False(VipController.IsVip());
        Assert.True(VipController.IsMidiLocked(Item.FILE_SONG, "Loops/Songs/x.mid", true));
        Assert.False(VipController.IsMidiLocked(Item.FILE_SONG, "Loops/Songs/x.mid", false));
        // Of these programs, only 48 is locked for a non-VIP user.
        Assert.False(VipController.IsKeyboardTuneLock(39));
        Assert.False(VipController.IsKeyboardTuneLock(8));
        Assert.True(VipController.IsKeyboardTuneLock(48));
        // The finally block restores the unpaid state, so later tests start locked again.
        try
        {
            SetPaid(true);
            Assert.False(VipController.IsMidiLocked(Item.FILE_SONG, "Loops/Songs/x.mid", true));
            Assert.False(VipController.IsKeyboardTuneLock(48));
        }
        finally
        {
            SetPaid(false);
        }
    }

    [Fact]
    public void MsToTicksFollowsATempoChange()
    {
        var tempos = new List<TempoEvent> { new TempoEvent(500000, 0), new TempoEvent(250000, 96) };
        // At 500000 µs per quarter with 96 ticks per quarter, 500 ms is 96 ticks. From tick 96 the
        // tempo doubles, so the next 250 ms add 96 more, giving 192.
        Assert.Equal(96, MidiUtils.MsToTicks(tempos, 0, 500, 96), 3);
        Assert.Equal(192, MidiUtils.MsToTicks(tempos, 0, 750, 96), 3);
        // With no tempo events, 1000 ms also gives 192 ticks, the same rate as 500000 µs per
        // quarter.
        Assert.Equal(192, MidiUtils.MsToTicks(new List<TempoEvent>(), 0, 1000, 96), 3);
    }
}
