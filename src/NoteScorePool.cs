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
            retObj = Instantiate(NoteScorePrefab, parent);
            retObj.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        NoteScore noteScore = retObj.GetComponent<NoteScore>();
        noteScore._markedMissed = false;
        noteId = DrumkitController.convertDrumNote((byte)noteId);
        switch (noteId) {
            case 35:
                noteScore.SetImage(BassSprite);
                noteScore.SetTailImage(BassTailSprite);
                break;
            case 46:
                noteScore.SetImage(HHSprite);
                noteScore.SetTailImage(HHTailSprite);
                break;
            case 38:
                noteScore.SetImage(SnareSprite);
                noteScore.SetTailImage(SnareTailSprite);
                break;
            case 50:
            case 47:
            case 43:
                noteScore.SetImage(TomSprite);
                noteScore.SetTailImage(TomTailSprite);
                break;
            case 49:
                noteScore.SetImage(SplashSprite);
                noteScore.SetTailImage(SplashTailSprite);
                break;
            case 51:
                noteScore.SetImage(RideSprite);
                noteScore.SetTailImage(RideTailSprite);
                break;
            default:
                Debug.LogError("note score pool drum : " + noteId);
                break;
        }

        return retObj;
    }

    public void ReturnNoteScore(GameObject noteScore) {
        noteScore.transform.localPosition = new Vector3(3000, 0, 0);
        noteScore.SetActive(false);
        mNoteScoreCacheList.Add(noteScore);
    }
}
