/*
 * Typed PlayerPrefs for the metronome's tempo and the drum kit's sound effects. Each effect has an
 * on/off switch, saved as 1 or 0 and off by default, and three parameters whose defaults are
 * DirectSound's own for the same effect.
 */
using UnityEngine;

/// <summary>
/// Each getter returns its default only while the key has never been written. Setters call
/// PlayerPrefs.Set without PlayerPrefs.Save, so a value reaches disk only when Unity saves the
/// preferences itself, as it does on quit. Nothing here clamps a value, so callers must keep
/// parameters within the effect's range.
/// </summary>
public static class PlayerPrefabs_Utils
{
    /// <summary>
    /// These strings are the stored names. Renaming one strands the values saved under the old
    /// name, and the getter then reads back its default.
    /// </summary>
    private const string KEY_BPM_VALUE = "BPMValue";

    /// <summary>
    /// The on/off switches are stored as ints because PlayerPrefs has no bool type.
    /// </summary>
    private const string KEY_DISTORTION_OPEN = "DistortionOPEN";
    private const string KEY_DISTORTION_INTENSITY_EDGE = "DistortionIntensityEdge";
    private const string KEY_DISTORTION_POST_EQ_BANDWIDTH = "DistortionPostEQBandwidth";
    private const string KEY_DISTORTION_PRE_LOWPASS_CUTOFF = "DistortionPreLowpassCutoff";

    private const string KEY_REVERB_OPEN = "ReverbOPEN";
    private const string KEY_REVERB_MIX = "ReverbMix";
    private const string KEY_REVERB_TIME = "ReverbTime";
    private const string KEY_REVERB_HIGH_FREQ_RT_RATIO = "ReverbHighFreqRTRatio";

    private const string KEY_ECHO_OPEN = "EchoOPEN";
    private const string KEY_ECHO_WET_DRY_MIX = "EchoWetDryMix";
    private const string KEY_ECHO_FEEDBACK = "EchoFeedback";
    private const string KEY_ECHO_DELAY = "EchoDelay";

    // The tempo MetronomeController saves.
    public static int GetBPMValue()
    {
        // Any stored int comes back unchanged, including 0 or a negative number. Only a missing
        // key gives 120.
        return PlayerPrefs.GetInt(KEY_BPM_VALUE, 120);
    }

    #region 失真
    public static bool GetDistortionOPEN()
    {
        // Only a stored 1 reads as on. For example, a stored 2 reads as off, and a missing key
        // reads as off.
        return PlayerPrefs.GetInt(KEY_DISTORTION_OPEN, 0) == 1;
    }

    public static void SetDistortionOPEN(bool isOpen)
    {
        // Writes 1 or 0, the only values the matching getter's == 1 test tells apart.
        PlayerPrefs.SetInt(KEY_DISTORTION_OPEN, isOpen ? 1 : 0);
    }

    public static float GetDistortionIntensityEdge()
    {
        // DirectSound's distortion defaults: edge 15 percent, post-EQ bandwidth 2400 Hz and
        // pre-lowpass cutoff 8000 Hz.
        return PlayerPrefs.GetFloat(KEY_DISTORTION_INTENSITY_EDGE, 15f);
    }

    public static void SetDistortionIntensityEdge(float fEdge)
    {
        PlayerPrefs.SetFloat(KEY_DISTORTION_INTENSITY_EDGE, fEdge);
    }

    public static float GetDistortionPostEQBandwidth()
    {
        return PlayerPrefs.GetFloat(KEY_DISTORTION_POST_EQ_BANDWIDTH, 2400f);
    }

    public static void SetDistortionPostEQBandwidth(float fPostEQBandwidth)
    {
        PlayerPrefs.SetFloat(KEY_DISTORTION_POST_EQ_BANDWIDTH, fPostEQBandwidth);
    }

    public static float GetDistortionPreLowpassCutoff()
    {
        return PlayerPrefs.GetFloat(KEY_DISTORTION_PRE_LOWPASS_CUTOFF, 8000f);
    }

    public static void SetDistortionPreLowpassCutoff(float fPreLowpassCutoff)
    {
        PlayerPrefs.SetFloat(KEY_DISTORTION_PRE_LOWPASS_CUTOFF, fPreLowpassCutoff);
    }
    #endregion 失真

    #region 混响
    public static bool GetReverbOPEN()
    {
        return PlayerPrefs.GetInt(KEY_REVERB_OPEN, 0) == 1;
    }

    public static void SetReverbOPEN(bool isOpen)
    {
        PlayerPrefs.SetInt(KEY_REVERB_OPEN, isOpen ? 1 : 0);
    }

    public static float GetReverbMix()
    {
        // DirectSound's waves reverb gives mix in dB, where 0 is full reverb and lower values are
        // quieter. Reverb time is in milliseconds with a default of 1000.
        return PlayerPrefs.GetFloat(KEY_REVERB_MIX, 0f);
    }

    public static void SetReverbMix(float fReverbMix)
    {
        PlayerPrefs.SetFloat(KEY_REVERB_MIX, fReverbMix);
    }

    public static float GetReverbTime()
    {
        return PlayerPrefs.GetFloat(KEY_REVERB_TIME, 1000f);
    }

    public static void SetReverbTime(float fReverbTime)
    {
        PlayerPrefs.SetFloat(KEY_REVERB_TIME, fReverbTime);
    }

    public static float GetReverbHighFreqRTRatio()
    {
        // 0.001 is both DirectSound's default and the lowest high-frequency ratio it accepts.
        return PlayerPrefs.GetFloat(KEY_REVERB_HIGH_FREQ_RT_RATIO, 0.001f);
    }

    public static void SetReverbHighFreqRTRatio(float fHighFreqRTRatio)
    {
        PlayerPrefs.SetFloat(KEY_REVERB_HIGH_FREQ_RT_RATIO, fHighFreqRTRatio);
    }
    #endregion 混响

    #region 回声
    public static bool GetEchoOPEN()
    {
        return PlayerPrefs.GetInt(KEY_ECHO_OPEN, 0) == 1;
    }

    public static void SetEchoOPEN(bool isOpen)
    {
        PlayerPrefs.SetInt(KEY_ECHO_OPEN, isOpen ? 1 : 0);
    }

    public static float GetEchoWetDryMix()
    {
        // DirectSound's echo defaults: wet/dry mix 50 percent, feedback 50 percent and delay 500
        // ms.
        return PlayerPrefs.GetFloat(KEY_ECHO_WET_DRY_MIX, 50f);
    }

    public static void SetEchoWetDryMix(float fWetDryMix)
    {
        PlayerPrefs.SetFloat(KEY_ECHO_WET_DRY_MIX, fWetDryMix);
    }

    public static float GetEchoFeedback()
    {
        return PlayerPrefs.GetFloat(KEY_ECHO_FEEDBACK, 50f);
    }

    public static void SetEchoFeedback(float fFeedback)
    {
        PlayerPrefs.SetFloat(KEY_ECHO_FEEDBACK, fFeedback);
    }

    public static float GetEchoDelay()
    {
        return PlayerPrefs.GetFloat(KEY_ECHO_DELAY, 500f);
    }

    public static void SetEchoDelay(float fDelay)
    {
        PlayerPrefs.SetFloat(KEY_ECHO_DELAY, fDelay);
    }
    #endregion 回声
}
