/*
 * Hands out the sound players of the one sound engine: the top keyboard on channel 0, the bottom
 * keyboard on channel 1 and the drums on channel 9, each with the program chosen in the tunes
 * panel. A cached player is returned while its program is unchanged; otherwise a new player loads
 * the program on the same channel, so an older player of that channel sounds the new instrument
 * too. A new player starts at the volume saved for its channel.
 */
using NAudio.Midi;
using SoundPlugin;
using UnityEngine;

public static class SoundFactory
{
    private const int KEYBOARD_BANK = 0;
    private const int DOWNLOADED_KEYBOARD_BANK = 1;
    private const int DRUM_BANK = 128;

    private static SoundEnginePlugin mSoundEngine;
    private static SoundPlayer mTopKeyboardPlayer;
    private static SoundPlayer mBottomKeyboardPlayer;
    private static SoundPlayer mDrumPlayer;

    public static SoundPlayer GetTopKeyboardPlayer()
    {
        int program = PlayerPrefs.GetInt("TopKeyboardProgram", 39);
        mTopKeyboardPlayer = GetPlayer(mTopKeyboardPlayer, KeyboardController.TOP_KEYBOARD_CHANNEL,
            GetKeyboardBank(program), program, PlayerPrefs.GetInt("volume_top_key", 120));
        return mTopKeyboardPlayer;
    }

    public static SoundPlayer GetBottomKeyboardPlayer()
    {
        int program = PlayerPrefs.GetInt("BottomKeyboardProgram", 8);
        mBottomKeyboardPlayer = GetPlayer(mBottomKeyboardPlayer, KeyboardController.BOTTOM_KEYBOARD_CHANNEL,
            GetKeyboardBank(program), program, PlayerPrefs.GetInt("volume_bottom_key", 115));
        return mBottomKeyboardPlayer;
    }

    public static SoundPlayer GetDrumPlayer()
    {
        return GetDrumPlayer(PlayerPrefs.GetInt("DrumProgram", 4));
    }

    public static SoundPlayer GetDrumPlayer(int programId)
    {
        mDrumPlayer = GetPlayer(mDrumPlayer, DrumkitController.DRUMKIT_CHANNEL, DRUM_BANK, programId,
            PlayerPrefs.GetInt("volume_drum", 127));
        return mDrumPlayer;
    }

    public static void FreeAllSoundPlayer()
    {
        if (mSoundEngine != null)
        {
            mSoundEngine.AllNotesOff();
        }
        mTopKeyboardPlayer = null;
        mBottomKeyboardPlayer = null;
        mDrumPlayer = null;
    }

    // The built-in instruments (39 and 8) are in bank 0, the downloaded soundbanks in bank 1.
    private static int GetKeyboardBank(int program)
    {
        return (program == 39 || program == 8) ? KEYBOARD_BANK : DOWNLOADED_KEYBOARD_BANK;
    }

    private static SoundPlayer GetPlayer(SoundPlayer player, int channel, int bank, int program, int volume)
    {
        if (player != null && player.getProgramId() == program && player.getBank() == bank)
        {
            return player;
        }
        if (mSoundEngine == null)
        {
            mSoundEngine = new SoundEnginePlugin();
        }
        player = new SoundPlayer(mSoundEngine, channel, bank, program);
        player.ControlChange((int)MidiController.MainVolume, volume);
        return player;
    }
}
