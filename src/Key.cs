/*
 * A component for one playable key. In Start it adds a collider and an EventTrigger, so pointer
 * events reach its press and release handlers. A press asks KeyboardController to animate the key
 * and play its note. A release animates the key back and stops the note that was started. The
 * isPressed flag pairs each start with one stop. KeyboardController must be assigned and NoteID
 * set before any input arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Key : MonoBehaviour
{
    /// <summary>
    /// Note number this key plays. It is set from outside through NoteID.
    /// </summary>
    private int KeyNoteID;
    
    private Animator animator;
    [HideInInspector]
    public KeyboardController KeyboardController;

    /// <summary>
    /// Set once in Awake from the active scene name. It picks the collider type in Start and how
    /// the key shows being pressed: Animator triggers or sprite swaps.
    /// </summary>
    private bool isBeatpadMode;

    // 2d
    private SpriteRenderer spriteRenderer;
    public Sprite KeyDownSprite2D;
    public Sprite KeyUpSprite2D;

    /// <summary>
    /// Because of this flag, a pointer enter on a key that is already down starts nothing. An exit
    /// after an up stops nothing a second time.
    /// </summary>
    private bool isPressed;
    // The note a press started; an octave change while pressed must not change what is stopped.
    private int soundingNoteID;

    private void Awake()
    {
        isBeatpadMode = SceneManager.GetActiveScene().name == "BeatPad";
        isPressed = false;
    }

    void Start()
    {
        if (!isBeatpadMode)
        {
            animator = GetComponent<Animator>();

            // The collider is added at runtime so EventSystem raycasts can hit the key: 3D here,
            // 2D in beat-pad mode.
            this.gameObject.AddComponent<BoxCollider>();
        }
        else
        {
            spriteRenderer = GetComponent<SpriteRenderer>();

            this.gameObject.AddComponent<BoxCollider2D>();
        }

        EventTrigger trigger = this.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry pointerDown = new EventTrigger.Entry();
        pointerDown.callback.AddListener(OnDown);
        pointerDown.eventID = EventTriggerType.PointerDown;
        trigger.triggers.Add(pointerDown);

        EventTrigger.Entry pointerUp = new EventTrigger.Entry();
        pointerUp.callback.AddListener(OnUp);
        pointerUp.eventID = EventTriggerType.PointerUp;
        trigger.triggers.Add(pointerUp);

        //when contact on other button
        EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
        pointerEnter.callback.AddListener(OnMoveIn);
        pointerEnter.eventID = EventTriggerType.PointerEnter;
        trigger.triggers.Add(pointerEnter);

        EventTrigger.Entry pointerExit = new EventTrigger.Entry();
        pointerExit.callback.AddListener(OnMoveOut);
        pointerExit.eventID = EventTriggerType.PointerExit;
        trigger.triggers.Add(pointerExit);
    }

    private void OnDown(BaseEventData baseEventData)
    {
        Debug.Log("KeyBoardID___Down__" + KeyNoteID);
        if (!isPressed)
        {
            isPressed = true;
            this.KeyboardController.KeyDownAnimation(KeyNoteID);
            soundingNoteID = KeyNoteID;
            this.KeyboardController.PlaySound(KeyNoteID, 127);
        }
    }

    private void OnUp(BaseEventData baseEventData)
    {
        Debug.Log("KeyBoardID___Up___" + KeyNoteID);
        if (isPressed)
        {
            isPressed = false;
            this.KeyboardController.KeyUpAnimation(KeyNoteID);
            this.KeyboardController.StopSound(soundingNoteID);
        }
    }

    private void OnMoveIn(BaseEventData baseEventData)
    {
        PointerEventData pointerEventData = baseEventData as PointerEventData;
        Debug.Log("KeyBoardID___Move_In___" + KeyNoteID);
        // Entering only counts as a press while the pointer is moving, so sliding a held pointer
        // across keys plays each key in turn.
        if (!isPressed && pointerEventData.IsPointerMoving())
        {
            isPressed = true;
            this.KeyboardController.KeyDownAnimation(KeyNoteID);
            soundingNoteID = KeyNoteID;
            this.KeyboardController.PlaySound(KeyNoteID, 127);
        }
    }

    private void OnMoveOut(BaseEventData baseEventData)
    {
        Debug.Log("KeyBoardID___Move_Out__" + KeyNoteID);
        if (isPressed)
        {
            isPressed = false;
            this.KeyboardController.KeyUpAnimation(KeyNoteID);
            this.KeyboardController.StopSound(soundingNoteID);
        }
    }

    public void playKeyDownAnimation()
    {
        if (!isBeatpadMode)
        {
            // animator is only assigned in Start outside beat-pad mode and may be null, so the
            // trigger is skipped then.
            if (animator != null)
            {
                // The opposite trigger is reset first so it can't fire after this one when a press
                // and release come within the same few frames.
                animator.ResetTrigger("KeyUp");
                animator.SetTrigger("KeyDown");
            }
        }
        else
        {
            // spriteRenderer is assigned in Start, so in beat-pad mode this must not be called
            // before Start has run.
            spriteRenderer.sprite = KeyDownSprite2D;
        }
    }

    public void playKeyUpAnimation()
    {
        if (!isBeatpadMode)
        {
            if (animator != null)
            {
                animator.ResetTrigger("KeyDown");
                animator.SetTrigger("KeyUp");
            }
        }
        else
        {
            spriteRenderer.sprite = KeyUpSprite2D;
        }
    }

    public int NoteID
    {
        get
        {
            return KeyNoteID;
        }
        set
        {
            this.KeyNoteID = value;
        }
    }
}
