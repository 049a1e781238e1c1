/*
 * Turns pointer presses on one drum piece into kit actions. OnDown first notifies an optional
 * touch listener, then asks the kit controller to play the note at full velocity and run the down
 * animation. OnUp stops the note and runs the up animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DrumController : MonoBehaviour
{

    /// <summary>
    /// DrumkitController.Start assigns this for each child drum it finds.
    /// </summary>
    public DrumkitControllerCallback drumkitController;

    private IDrumTouchCallback mDrumTouchCallback;

    public int DrumNoteID;

    private void Awake()
    {
    }

    public void SetDrumTouchCallback(IDrumTouchCallback callback)
    {
        this.mDrumTouchCallback = callback;
    }

    public void OnDown(BaseEventData baseEventData)
    {
        Debug.Log("drum down: " + DrumNoteID);
        if (this.mDrumTouchCallback != null)
        {
            this.mDrumTouchCallback.OnDrumTouched(DrumNoteID);
        }
        drumkitController.PlaySound(DrumNoteID, 127);
        drumkitController.PlayDrumDownAnimation(DrumNoteID);
    }

    public void OnUp(BaseEventData baseEventData)
    {
        Debug.Log("drum up: " + DrumNoteID);
        drumkitController.StopSound(DrumNoteID);
        drumkitController.PlayDrumUpAnimation(DrumNoteID);
    }

    public interface IDrumTouchCallback
    {
        void OnDrumTouched(int drumId);
    }
}
