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
            case 35:
                {
                    BassRender.color = getHexColor(0xD39BB9);
                    RunningCoroutineDic[35] = StartCoroutine(ResetColor(35, BassRender, 0x5A3E4D));
                    break;
                }
            // Ride
            case 51:
                {
                    // No fade starts here; the tile stays lit until the release of 51 fades it to
                    // the same base colour the kick tile uses.
                    RideRender.color = getHexColor(0xD39BB9);
                    break;
                }
            // Snare
            case 38:
                {
                    SnareRender.color = getHexColor(0x5FB7C9);
                    RunningCoroutineDic[38] = StartCoroutine(ResetColor(38, SnareRender, 0x2A565F));
                    break;
                }
            // Low Tom
            case 43:
                {
                    LowTomRender.color = getHexColor(0x5FB7C9);
                    break;
                }
            // Closed Hi-Hat
            case 42:
                {
                    ClosedHHRender.color = getHexColor(0xC26B74);
                    RunningCoroutineDic[42] = StartCoroutine(ResetColor(42, ClosedHHRender, 0x5A3135));
                    break;
                }
            // Open Hi-Hat
            case 46:
                {
                    OpenHHRender.color = getHexColor(0xC26B74);
                    break;
                }
            // Cowbell
            case 56:
                {
                    CowbellRender.color = getHexColor(0x80C794);
                    RunningCoroutineDic[56] = StartCoroutine(ResetColor(56, CowbellRender, 0x36563F));
                    break;
                }
            // Mid Tom
            case 47:
                {
                    MidTomRender.color = getHexColor(0x80C794);
                    break;
                }
            // Crash (Splash)
            case 49:
                {
                    CrashSplashRender.color = getHexColor(0xE09E8D);
                    break;
                }
            // Cabasa
            case 69:
                {
                    CabasaRender.color = getHexColor(0xE09E8D);
                    RunningCoroutineDic[69] = StartCoroutine(ResetColor(69, CabasaRender, 0x593E37));
                    break;
                }
            // High Tom
            case 50:
                {
                    HighTomRender.color = getHexColor(0xD0C38E);
                    break;
                }
            // Clap
            case 39:
                {
                    ClapRender.color = getHexColor(0xD0C38E);
                    RunningCoroutineDic[39] = StartCoroutine(ResetColor(39, ClapRender, 0x59533B));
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
            case 43:
                {
                    RunningCoroutineDic[43] = StartCoroutine(ResetColor(43, LowTomRender, 0x2A565F));
                    break;
                }
            // Open Hi-Hat
            case 46:
                {
                    RunningCoroutineDic[46] = StartCoroutine(ResetColor(46, OpenHHRender, 0x5A3135));
                    break;
                }
            // Mid Tom
            case 47:
                {
                    RunningCoroutineDic[47] = StartCoroutine(ResetColor(47, MidTomRender, 0x36563F));
                    break;
                }
            // Crash (Splash)
            case 49:
                {
                    RunningCoroutineDic[49] = StartCoroutine(ResetColor(49, CrashSplashRender, 0x593E37));
                    break;
                }
            // High Tom
            case 50:
                {
                    RunningCoroutineDic[50] = StartCoroutine(ResetColor(50, HighTomRender, 0x59533B));
                    break;
                }
            // Ride
            case 51:
                {
                    RunningCoroutineDic[51] = StartCoroutine(ResetColor(51, RideRender, 0x5A3E4D));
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
    /// Reads the int as 0xRRGGBB: the top byte, held in b, becomes the Color's red component and
    /// the low byte, held in r, its blue. Example: 0xD39BB9 gives 211/255 ≈ 0.83 red, 155/255 ≈
    /// 0.61 green and 185/255 ≈ 0.73 blue, with alpha at 1.
    /// </summary>
    public static Color getHexColor(int hex)
    {
        var b = (hex >> 16 & 0xFF) / 255f;
        var g = (hex >> 8 & 0xFF) / 255f;
        var r = (hex >> 0 & 0xFF) / 255f;
        return new Color(b, g, r);
    }
}
