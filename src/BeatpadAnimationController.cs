/*
 * Lights beat-pad tiles when drum notes are struck and fades each back to its dim base colour over
 * about a fifth of a second. Kick, snare, closed hi-hat, cowbell, cabasa and clap start their fade
 * right after the flash, while ride, toms, open hi-hat and crash stay lit until their release
 * starts it. RunningCoroutineDic holds the active fade for each play ID, so a new strike can stop
 * the old fade before the old fade overwrites the new flash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeatpadAnimationController : MonoBehaviour, IAnimationInterface
{
    [SerializeField]
    public SpriteRenderer BassRender;

    [SerializeField]
    public SpriteRenderer SnareRender;

    [SerializeField]
    public SpriteRenderer HighTomRender;

    [SerializeField]
    public SpriteRenderer MidTomRender;

    [SerializeField]
    public SpriteRenderer LowTomRender;

    [SerializeField]
    public SpriteRenderer OpenHHRender;

    [SerializeField]
    public SpriteRenderer ClosedHHRender;

    [SerializeField]
    public SpriteRenderer CowbellRender;

    [SerializeField]
    public SpriteRenderer ClapRender;

    [SerializeField]
    public SpriteRenderer CabasaRender;

    [SerializeField]
    public SpriteRenderer CrashSplashRender;

    [SerializeField]
    public SpriteRenderer RideRender;

    /// <summary>
    /// Created in Start, so no play call may arrive before Start has run.
    /// </summary>
    private Dictionary<int, Coroutine> RunningCoroutineDic;
    void Start()
    {
        RunningCoroutineDic = new Dictionary<int, Coroutine>();
    }
    public void PlayDrumDownAnimation(int playID)
    {
        // Unity cannot start coroutines on an inactive object, so strikes are ignored while the
        // pad is hidden.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        // Stopping this ID's running fade before recolouring keeps it from dragging the tile away
        // from the new flash colour.
        checkRunningCoroutine(playID);
        switch (playID)
        {
            // Kick Drum
            case DrumkitController.BASS_DRUM:
                {
                    BassRender.color = getHexColor(0xD39BB9);
                    RunningCoroutineDic[DrumkitController.BASS_DRUM] = StartCoroutine(ResetColor(DrumkitController.BASS_DRUM, BassRender, 0x5A3E4D));
                    break;
                }
            // Ride
            case DrumkitController.RIDE_CYMBAL:
                {
                    // No fade starts here; the tile stays lit until the release of 51 fades it to
                    // the same base colour the kick tile uses.
                    RideRender.color = getHexColor(0xD39BB9);
                    break;
                }
            // Snare
            case DrumkitController.SNARE_DRUM:
                {
                    SnareRender.color = getHexColor(0x5FB7C9);
                    RunningCoroutineDic[DrumkitController.SNARE_DRUM] = StartCoroutine(ResetColor(DrumkitController.SNARE_DRUM, SnareRender, 0x2A565F));
                    break;
                }
            // Low Tom
            case DrumkitController.LOW_TOM:
                {
                    LowTomRender.color = getHexColor(0x5FB7C9);
                    break;
                }
            // Closed Hi-Hat
            case DrumkitController.CLOSE_HH:
                {
                    ClosedHHRender.color = getHexColor(0xC26B74);
                    RunningCoroutineDic[DrumkitController.CLOSE_HH] = StartCoroutine(ResetColor(DrumkitController.CLOSE_HH, ClosedHHRender, 0x5A3135));
                    break;
                }
            // Open Hi-Hat
            case DrumkitController.OPEN_HH:
                {
                    OpenHHRender.color = getHexColor(0xC26B74);
                    break;
                }
            // Cowbell
            case DrumkitController.COWBELL:
                {
                    CowbellRender.color = getHexColor(0x80C794);
                    RunningCoroutineDic[DrumkitController.COWBELL] = StartCoroutine(ResetColor(DrumkitController.COWBELL, CowbellRender, 0x36563F));
                    break;
                }
            // Mid Tom
            case DrumkitController.MID_TOM:
                {
                    MidTomRender.color = getHexColor(0x80C794);
                    break;
                }
            // Crash (Splash)
            case DrumkitController.CRASH_SPLASH_CYMBAL:
                {
                    CrashSplashRender.color = getHexColor(0xE09E8D);
                    break;
                }
            // Cabasa
            case DrumkitController.CABASA:
                {
                    CabasaRender.color = getHexColor(0xE09E8D);
                    RunningCoroutineDic[DrumkitController.CABASA] = StartCoroutine(ResetColor(DrumkitController.CABASA, CabasaRender, 0x593E37));
                    break;
                }
            // High Tom
            case DrumkitController.HIGH_TOM:
                {
                    HighTomRender.color = getHexColor(0xD0C38E);
                    break;
                }
            // Clap
            case DrumkitController.CLAP:
                {
                    ClapRender.color = getHexColor(0xD0C38E);
                    RunningCoroutineDic[DrumkitController.CLAP] = StartCoroutine(ResetColor(DrumkitController.CLAP, ClapRender, 0x59533B));
                    break;
                }
            default:
                {
                    Debug.Log(playID + "播放动画 ID不存在 for beatpad down");
                    return;
                }
        }
    }

    private void checkRunningCoroutine(int playID)
    {
        if (RunningCoroutineDic.ContainsKey(playID))
        {
            StopCoroutine(RunningCoroutineDic[playID]);
        }
    }

    /// <summary>
    /// Only IDs whose strike leaves the tile lit are handled; self-fading IDs such as kick or snare
    /// reach the default branch and are just logged.
    /// </summary>
    public void PlayDrumUpAnimation(int playID)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        switch (playID)
        {
            // Low Tom
            case DrumkitController.LOW_TOM:
                {
                    RunningCoroutineDic[DrumkitController.LOW_TOM] = StartCoroutine(ResetColor(DrumkitController.LOW_TOM, LowTomRender, 0x2A565F));
                    break;
                }
            // Open Hi-Hat
            case DrumkitController.OPEN_HH:
                {
                    RunningCoroutineDic[DrumkitController.OPEN_HH] = StartCoroutine(ResetColor(DrumkitController.OPEN_HH, OpenHHRender, 0x5A3135));
                    break;
                }
            // Mid Tom
            case DrumkitController.MID_TOM:
                {
                    RunningCoroutineDic[DrumkitController.MID_TOM] = StartCoroutine(ResetColor(DrumkitController.MID_TOM, MidTomRender, 0x36563F));
                    break;
                }
            // Crash (Splash)
            case DrumkitController.CRASH_SPLASH_CYMBAL:
                {
                    RunningCoroutineDic[DrumkitController.CRASH_SPLASH_CYMBAL] = StartCoroutine(ResetColor(DrumkitController.CRASH_SPLASH_CYMBAL, CrashSplashRender, 0x593E37));
                    break;
                }
            // High Tom
            case DrumkitController.HIGH_TOM:
                {
                    RunningCoroutineDic[DrumkitController.HIGH_TOM] = StartCoroutine(ResetColor(DrumkitController.HIGH_TOM, HighTomRender, 0x59533B));
                    break;
                }
            // Ride
            case DrumkitController.RIDE_CYMBAL:
                {
                    RunningCoroutineDic[DrumkitController.RIDE_CYMBAL] = StartCoroutine(ResetColor(DrumkitController.RIDE_CYMBAL, RideRender, 0x5A3E4D));
                    break;
                }
            default:
                {
                    Debug.Log(playID + "播放动画 ID不存在 For beatpad up");
                    return;
                }
        }
    }

    /// <summary>
    /// srcColor is read when the fade starts, so it fades from the flash colour just set. fadeTime
    /// grows by five times the frame time, so at 60 fps each step adds about 0.083 and reaches 1
    /// after about 12 frames, roughly 0.2 s.
    /// </summary>
    private IEnumerator ResetColor(int playID, SpriteRenderer render, int color)
    {
        var fadeTime = 0f;
        var srcColor = render.color;
        var targetColor = getHexColor(color);
        while (fadeTime < 1)
        {
            // Yielding before the first step keeps the full flash colour on screen for at least
            // one frame.
            yield return null;
            fadeTime += Time.deltaTime * 5;
            render.color = Color.Lerp(srcColor, targetColor, fadeTime);
        }
        // This sets the exact base colour even though the last step may overshoot 1, and the entry
        // is dropped only after the fade has finished.
        render.color = targetColor;
        RunningCoroutineDic.Remove(playID);
    }

    /// <summary>
    /// Reads the int as 0xRRGGBB: the top byte becomes the Color's red component and the low
    /// byte its blue. Example: 0xD39BB9 gives 211/255 ≈ 0.83 red, 155/255 ≈
    /// 0.61 green and 185/255 ≈ 0.73 blue, with alpha at 1.
    /// </summary>
    public static Color getHexColor(int hex)
    {
        var r = (hex >> 16 & 0xFF) / 255f;
        var g = (hex >> 8 & 0xFF) / 255f;
        var b = (hex >> 0 & 0xFF) / 255f;
        return new Color(r, g, b);
    }
}
