/*
 * Reuses note target objects. GetNoteScore takes a cached inactive object or instantiates the
 * prefab, clears its missed flag and picks head and tail sprites for the drum. ReturnNoteScore
 * parks an object off-screen, deactivates it and caches it again. Start must run before either
 * call, since it creates the cache.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoteScorePool : MonoBehaviour {
    public GameObject NoteScorePrefab;

    public Sprite BassSprite;
    public Sprite SnareSprite;
    public Sprite RideSprite;
    public Sprite SplashSprite;
    public Sprite HHSprite;
    public Sprite TomSprite;

    public Sprite BassTailSprite;
    public Sprite SnareTailSprite;
    public Sprite RideTailSprite;
    public Sprite SplashTailSprite;
    public Sprite HHTailSprite;
    public Sprite TomTailSprite;

    /// <summary>
    /// Inactive objects waiting for reuse; the one returned earliest is handed out first.
    /// </summary>
    List<GameObject> mNoteScoreCacheList;

    // Start is called before the first frame update
    void Start() {
        mNoteScoreCacheList = new List<GameObject>();
    }

    public GameObject GetNoteScore(int noteId, Transform parent) {
        GameObject retObj;
        if (mNoteScoreCacheList.Count > 0) {
            retObj = mNoteScoreCacheList[0];
            mNoteScoreCacheList.RemoveAt(0);
            retObj.SetActive(true);
        } else {
            // Only newly created objects get the given parent; a reused object keeps the parent it
            // was created under, whatever is passed.
            retObj = Instantiate(NoteScorePrefab, parent);
            retObj.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        NoteScore noteScore = retObj.GetComponent<NoteScore>();
        // Cleared so that a reused object can be flagged as missed again.
        noteScore._markedMissed = false;
        noteId = DrumkitController.convertDrumNote((byte)noteId);
        switch (noteId) {
            case DrumkitController.BASS_DRUM:
                noteScore.SetImage(BassSprite);
                noteScore.SetTailImage(BassTailSprite);
                break;
            case DrumkitController.OPEN_HH:
                noteScore.SetImage(HHSprite);
                noteScore.SetTailImage(HHTailSprite);
                break;
            case DrumkitController.SNARE_DRUM:
                noteScore.SetImage(SnareSprite);
                noteScore.SetTailImage(SnareTailSprite);
                break;
            case DrumkitController.HIGH_TOM:
            case DrumkitController.MID_TOM:
            case DrumkitController.LOW_TOM:
                noteScore.SetImage(TomSprite);
                noteScore.SetTailImage(TomTailSprite);
                break;
            case DrumkitController.CRASH_SPLASH_CYMBAL:
                noteScore.SetImage(SplashSprite);
                noteScore.SetTailImage(SplashTailSprite);
                break;
            case DrumkitController.RIDE_CYMBAL:
                noteScore.SetImage(RideSprite);
                noteScore.SetTailImage(RideTailSprite);
                break;
            // An id outside these cases logs an error and leaves the sprites as they were, so a
            // reused object keeps its previous images.
            default:
                Debug.LogError("note score pool drum : " + noteId);
                break;
        }

        return retObj;
    }

    public void ReturnNoteScore(GameObject noteScore) {
        // Moved to x 3000 before deactivation, well to the right of the visible lane, until it is
        // repositioned.
        noteScore.transform.localPosition = new Vector3(3000, 0, 0);
        noteScore.SetActive(false);
        mNoteScoreCacheList.Add(noteScore);
    }
}
