/*
 * Plays a one-shot Animator state on the matching piece of a 3D drum kit when a drum note with a
 * known play ID is struck. Start caches each piece's Animator from the assigned GameObjects, and
 * PlayDrumDownAnimation switches on the ID to pick the animator and the state; releases do
 * nothing.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour, IAnimationInterface
{
    /// <summary>
    /// These strings must match the state names in the Animator controllers exactly, or the play
    /// call finds no state and nothing animates.
    /// </summary>
    private const string BassTomAnimatorStateName = "BassTomAnimation";
    private const string Bass_LeftTomAnimatorStateName = "LeftSmallTom_Animation";
    private const string Bass_RightTomAnimatorStateName = "RightSmallTom_Animation";
    private const string Hi_Hat_PEDALAnimatorStateName = "Hi_HatAnimation_PEDAL_HH";
    private const string Hi_Hat_handAnimatorStateName = "Hi_HatAnimation_Open_HH";
    private const string Hi_Hat_ClosehandAnimatorStateName = "Hi_HatAnimation_Close_HH";
    private const string Ride_AnimatorStateName = "Ride_Aniamtion";
    private const string Splash_AnimatorStateName = "Splash_Animation";
    private const string Snare_AnimatorStateName = "Snare_Animation";
    private const string FloorTom_AnimatorStateName = "FloorTom_Animation";

    [Tooltip("一个脚踏的低音大鼓")]
    public GameObject BassTom;
    private Animator BassTomAnimator;

    [Tooltip("大鼓上左侧小鼓")]
    public GameObject BassTom_lefttom;
    private Animator BassTom_lefttom_Animator;

    [Tooltip("大鼓上右侧小鼓")]
    public GameObject BassTom_Righttom;
    private Animator BassTom_Righttom_Animator;

    [Tooltip("一个带踏板的踩镲")]
    public GameObject Hi_Hat;
    private Animator Hi_HatAnimator;

    [Tooltip("Ride")]
    public GameObject Ride;
    private Animator RideAnimator;

    [Tooltip("Splash")]
    public GameObject Splash;
    private Animator SplashAnimator;

    [Tooltip("Snare")]
    public GameObject Snare;
    private Animator SnareAnimator;

    [Tooltip("FloorTom")]
    public GameObject FloorTom;
    private Animator FloorTomAnimator;

    /// <summary>
    /// Each assigned GameObject must carry an Animator; a missing one leaves its cached field null,
    /// and the matching play ID then throws when struck.
    /// </summary>
    void Start()
    {
        BassTomAnimator = BassTom.GetComponent<Animator>();
        BassTom_lefttom_Animator = BassTom_lefttom.GetComponent<Animator>();
        BassTom_Righttom_Animator = BassTom_Righttom.GetComponent<Animator>();
        Hi_HatAnimator = Hi_Hat.GetComponent<Animator>();
        RideAnimator = Ride.GetComponent<Animator>();
        SplashAnimator = Splash.GetComponent<Animator>();
        SnareAnimator = Snare.GetComponent<Animator>();
        FloorTomAnimator = FloorTom.GetComponent<Animator>();
    }
    /// <summary>
    /// PlayInFixedTime with layer 0 and time 0 restarts the state from its first frame, so repeated
    /// strikes retrigger the animation instead of waiting for it to end.
    /// </summary>
    public void PlayDrumDownAnimation(int playID)
    {
        switch (playID)
        {
            case DrumkitController.BASS_DRUM:
                {
                    BassTomAnimator.PlayInFixedTime(BassTomAnimatorStateName, 0, 0);
                    break;
                }
            case DrumkitController.SNARE_DRUM:
                {
                    SnareAnimator.PlayInFixedTime(Snare_AnimatorStateName, 0, 0);
                    break;
                }
            // IDs 42, 46 and 44 all drive the single hi-hat Animator with different states, so the
            // latest of them replaces whichever hi-hat state was playing.
            case DrumkitController.CLOSE_HH:
                {
                    Hi_HatAnimator.PlayInFixedTime(Hi_Hat_ClosehandAnimatorStateName, 0, 0);
                    break;
                }
            case DrumkitController.LOW_TOM:
                {
                    FloorTomAnimator.PlayInFixedTime(FloorTom_AnimatorStateName, 0, 0);
                    break;
                }
            case DrumkitController.OPEN_HH:
                {
                    Hi_HatAnimator.PlayInFixedTime(Hi_Hat_handAnimatorStateName, 0, 0);
                    break;
                }
            case DrumkitController.MID_TOM:
                {
                    BassTom_Righttom_Animator.PlayInFixedTime(Bass_RightTomAnimatorStateName, 0, 0);
                    break;
                }
            case DrumkitController.CRASH_SPLASH_CYMBAL:
                {
                    SplashAnimator.PlayInFixedTime(Splash_AnimatorStateName, 0, 0);
                    break;
                }
            case DrumkitController.HIGH_TOM:
                {
                    BassTom_lefttom_Animator.PlayInFixedTime(Bass_LeftTomAnimatorStateName, 0, 0);
                    break;
                }
            case DrumkitController.RIDE_CYMBAL:
                {
                    RideAnimator.PlayInFixedTime(Ride_AnimatorStateName, 0, 0);
                    break;
                }
            case DrumkitController.PEDAL_HH:
                {
                    Hi_HatAnimator.PlayInFixedTime(Hi_Hat_PEDALAnimatorStateName, 0, 0);
                    break;
                }
            // Unmapped IDs are only logged and leave every animator untouched.
            default:
                {
                    Debug.Log(playID + "播放动画 ID不存在");
                    return;
                }
        }
    }

    /// <summary>
    /// Kit animations run to completion on their own, so release events need no handling here.
    /// </summary>
    public void PlayDrumUpAnimation(int playID)
    {
    }
}
