/*
 * Animates one drumstick that jumps to a preset pose over the struck drum and plays a hit
 * animation. Awake loads per-note position and rotation tables for the left or right hand, chosen
 * by HandType. Play, called from DrumkitController.PlayDrumDownAnimation, activates the stick,
 * places it from those tables and starts or rewinds the named animation. Update then clears
 * isPlaing once a hit is 60% through or the animator is back in the DrumSticknormal state, and it
 * hides the stick when that state is reached. DrumkitController reads isPlaing to choose which
 * hand takes the next hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrumStickController : MonoBehaviour {

    private const int LEFT_HAND = 0;
    private const int RIGHT_HAND = 1;

    /// <summary>
    /// 0 selects the left-hand tables; any other value selects the right-hand ones.
    /// </summary>
    public int HandType;

    /// <summary>
    /// True from Play until Update sees the stroke 60% done or finished; DrumkitController reads it
    /// to pick the free stick.
    /// </summary>
    [HideInInspector]
    public bool isPlaing;
    /// <summary>
    /// Keyed by drum note constant. Only the nine notes added in Awake have entries, so Play with
    /// any other note throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, Vector3> StickPositions = new Dictionary<int, Vector3>();
    Dictionary<int, Vector3> StickRotations = new Dictionary<int, Vector3>();
    Animator animator;
    float _AniamtorClipLengh; //动画长度
    private void Awake()
    {
        animator = transform.GetComponent<Animator>();

        // Length in seconds of the second clip of the controller; Play uses it to turn a
        // normalized time into a fixed time.
        _AniamtorClipLengh = animator.runtimeAnimatorController.animationClips[1].length;
        if (HandType == LEFT_HAND)
        {
            StickPositions.Add(DrumkitController.RIDE_CYMBAL, new Vector3(0.55f, 1.694f, -1.357f));
            StickPositions.Add(DrumkitController.CLOSE_HH,    new Vector3(-0.383f, 1.346f, -1.718f));
            StickPositions.Add(DrumkitController.OPEN_HH,     new Vector3(-0.438f, 1.399f, -2.013f));
            StickPositions.Add(DrumkitController.SNARE_DRUM,  new Vector3(-0.26f, 0.85f, -1.6f));
            StickPositions.Add(DrumkitController.HIGH_TOM,    new Vector3(-0.12f, 1.305f, -1f));
            StickPositions.Add(DrumkitController.LOW_TOM,     new Vector3(0.65f, 0.882f, -1.35f));
            StickPositions.Add(DrumkitController.MID_TOM,     new Vector3(0.532f, 1.305f, -1f));
            StickPositions.Add(DrumkitController.CRASH_SPLASH_CYMBAL, new Vector3(-0.35f, 1.604f, -1.341f));
            StickPositions.Add(DrumkitController.SIDE_STICK, new Vector3(-0.037f, 0.73f, -1.061f));

            StickRotations.Add(DrumkitController.RIDE_CYMBAL, new Vector3(90, 40, 0));
            StickRotations.Add(DrumkitController.CLOSE_HH,    new Vector3(90, 327.2267f, 0));
            StickRotations.Add(DrumkitController.OPEN_HH,     new Vector3(90, 0, 32.783f));
            StickRotations.Add(DrumkitController.SNARE_DRUM,  new Vector3(90, -11f, 0));
            StickRotations.Add(DrumkitController.HIGH_TOM,    new Vector3(90, 0, 8.073f));
            StickRotations.Add(DrumkitController.LOW_TOM, new Vector3(90, 50f, -15.215f));
            StickRotations.Add(DrumkitController.MID_TOM, new Vector3(90, 0, -15.216f));
            StickRotations.Add(DrumkitController.CRASH_SPLASH_CYMBAL, new Vector3(75.56063f, 219.8161f, 242.4374f));
            StickRotations.Add(DrumkitController.SIDE_STICK, new Vector3(59.592f, 61.5f, 180));



        } 
        else
        {
            StickPositions.Add(DrumkitController.RIDE_CYMBAL, new Vector3(0.78f, 1.694f, -1.42f));
            StickPositions.Add(DrumkitController.CLOSE_HH, new Vector3(-0.15f, 1.346f, -1.42f));
            StickPositions.Add(DrumkitController.OPEN_HH, new Vector3(-0.37f, 1.39f, -1.66f));
            StickPositions.Add(DrumkitController.SNARE_DRUM, new Vector3(0.04f, 0.85f, -1.39f));
            StickPositions.Add(DrumkitController.HIGH_TOM, new Vector3(0.072f, 1.305f, -1.025f));
            StickPositions.Add(DrumkitController.LOW_TOM, new Vector3(0.715f, 0.882f, -1.464f));
            StickPositions.Add(DrumkitController.MID_TOM, new Vector3(0.578f, 1.305f, -1.048f));
            StickPositions.Add(DrumkitController.CRASH_SPLASH_CYMBAL, new Vector3(-0.125f, 1.604f, -1.197f));
            StickPositions.Add(DrumkitController.SIDE_STICK, new Vector3(-0.037f, 0.73f, -1.061f));

            StickRotations.Add(DrumkitController.RIDE_CYMBAL, new Vector3(90, 25, 0));
            StickRotations.Add(DrumkitController.CLOSE_HH, new Vector3(90, -66f, 0));
            StickRotations.Add(DrumkitController.OPEN_HH, new Vector3(90, -74, 0));
            StickRotations.Add(DrumkitController.SNARE_DRUM, new Vector3(90, -65.4f, 0));
            StickRotations.Add(DrumkitController.HIGH_TOM, new Vector3(90, -22.43f, 8));
            StickRotations.Add(DrumkitController.LOW_TOM, new Vector3(90, 28, -15.215f));
            StickRotations.Add(DrumkitController.MID_TOM, new Vector3(90, -6f, -15.215f));
            StickRotations.Add(DrumkitController.CRASH_SPLASH_CYMBAL, new Vector3(75.56f, 184.6f, 242.43f));
            StickRotations.Add(DrumkitController.SIDE_STICK, new Vector3(59.592f, 61.5f, 180));

        }

    }

    void Update()
    {
        // Once 60% of a hit state has played, isPlaing is cleared, so the kit may give the next
        // hit to this stick again instead of to the other hand.
        if(isPlaing)
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("DrumSticknormal") 
                && animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.6f)
            {
                isPlaing = false;
            }
            else if(animator.GetCurrentAnimatorStateInfo(0).IsName("DrumSticknormal") )
            {
                isPlaing = false;
            }
        }
        if(this.gameObject.activeSelf)
        {
            // Being back in DrumSticknormal means the stroke is over. The stick stays hidden until
            // the next Play re-activates it.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("DrumSticknormal"))
            {
                isPlaing = false;
                this.gameObject.SetActive(false);
            }
        }
    }

    public void Play(int drumNoteId, string animName)
    {
        isPlaing = true;
        this.gameObject.SetActive(true);
        // The pose is set before the animation starts. The tables hold world position and Euler
        // angles, not local ones.
        this.transform.position = StickPositions[drumNoteId];
        this.transform.eulerAngles = StickRotations[drumNoteId];
        // If the same animation is already running, it restarts at a fixed time instead of from
        // zero. Past halfway it mirrors the progress, so t = 0.8 with a 0.5 s clip gives (1 - 0.8)
        // * 0.5 = 0.1 s. Otherwise it resumes at the same point, so t = 0.3 gives 0.15 s.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName(animName))
        {
            var currentAnimaTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            float time;
            if (currentAnimaTime > 0.5f)
            {
                time = (1f - currentAnimaTime) * _AniamtorClipLengh;
                animator.PlayInFixedTime(animName, 0, time);

            }
            else {
                time = currentAnimaTime * _AniamtorClipLengh;
                animator.PlayInFixedTime(animName, 0, time);
            }
        }
        else
        {
            // Any other state, including DrumSticknormal, starts the named animation from its
            // beginning.
            animator.PlayInFixedTime(animName, 0, 0f);
        }
    }
}
