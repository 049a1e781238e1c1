/*
 * What a DrumController calls on the kit it belongs to when its drum is pressed or released:
 * sound and stop the drum's note and play its down and up animations.
 */
public interface DrumkitControllerCallback
{
    void PlaySound(int DrumNoteID, int velocity = 127);

    void StopSound(int DrumNoteID);

    void PlayDrumDownAnimation(int DrumNoteID, bool showStickAnima = true);

    void PlayDrumUpAnimation(int DrumNoteID);
}
