/*
 * Side panel with four tabs (loops, recordings, songs and device storage), each of which shows its
 * own page and hides the other three. Start lays out the tab buttons from the Firebase Remote
 * Config flag show_songs and the active scene. Each On* handler also swaps the icons and label
 * colours and records the open page in currentPanel. OnBackBtnClick plays the hide animation and
 * deactivates the panel once it finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AudioSynthesis.Midi;
using UnityEngine.Android;
using Firebase.RemoteConfig;

public class LoopsPanel : MonoBehaviour
{

    public LoopsPage loopsPage;
    public RecordPage recordPage;
    public GameObject songsPage;
    public StoragePage storagePage;

    /// <summary>
    /// It is null until a tab handler runs, so the first call always switches.
    /// </summary>
    private GameObject currentPanel;

    public Button LoopButton;
    public Button RecordButton;
    public Button SongsButton;
    public Button StorageButton;
    public Image LoopIcon;
    public Image RecordIcon;
    public Image SongsIcon;
    public Image StorageIcon;
    public Sprite LoopsNormalSprite;
    public Sprite LoopsFocusSprite;
    public Sprite RecordNormalSprite;
    public Sprite RecordFocusSprite;
    public Sprite SongsNormalSprite;
    public Sprite SongsFocusSprite;
    public Sprite StorageFocusSprite;
    public Sprite StorageNormalSprite;
    public Color FocusColor;
    public Color NormalColor;

    void Start()
    {
        // Without songs, loops, record and storage sit at y 210, 0 and -210. In ScoreScene the
        // record button is hidden while the other two keep their places.
        if (!FirebaseRemoteConfig.GetValue("show_songs").BooleanValue)
        {
            SongsButton.gameObject.SetActive(false);
            Vector3 loopPosition = LoopButton.gameObject.transform.localPosition;
            LoopButton.gameObject.transform.localPosition = new Vector3(loopPosition.x, 210, loopPosition.z);
            Vector3 recordPosition = RecordButton.gameObject.transform.localPosition;
            RecordButton.gameObject.transform.localPosition = new Vector3(recordPosition.x, 0, recordPosition.z);
            Vector3 storageposition = StorageButton.gameObject.transform.localPosition;
            StorageButton.gameObject.transform.localPosition = new Vector3(storageposition.x, -210, storageposition.z);
            StorageButton.gameObject.SetActive(true);
            if (SceneManager.GetActiveScene().name.Equals("ScoreScene"))
            {
                RecordButton.gameObject.SetActive(false);
            }
        }
        else
        {
            // With songs, songs sits at y 270 and storage at -270. In ScoreScene the record button
            // is hidden and loops moves to 0; otherwise loops and record sit at 90 and -90,
            // keeping even 180-unit steps.
            SongsButton.gameObject.SetActive(true);
            Vector3 songPosition = SongsButton.gameObject.transform.localPosition;
            SongsButton.gameObject.transform.localPosition = new Vector3(songPosition.x, 270, songPosition.z);
            if (SceneManager.GetActiveScene().name.Equals("ScoreScene"))
            {
                Vector3 loopPosition = LoopButton.gameObject.transform.localPosition;
                LoopButton.gameObject.transform.localPosition = new Vector3(loopPosition.x, 0, loopPosition.z);
                RecordButton.gameObject.SetActive(false);
            }
            else
            {
                Vector3 loopPosition = LoopButton.gameObject.transform.localPosition;
                LoopButton.gameObject.transform.localPosition = new Vector3(loopPosition.x, 90, loopPosition.z);
                Vector3 recordPosition = RecordButton.gameObject.transform.localPosition;
                RecordButton.gameObject.transform.localPosition = new Vector3(recordPosition.x, -90, recordPosition.z);
            }
            Vector3 storageposition = StorageButton.gameObject.transform.localPosition;
            StorageButton.gameObject.transform.localPosition = new Vector3(storageposition.x, -270, storageposition.z);
            StorageButton.gameObject.SetActive(true);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }

    public void OnSongs()
    {
        // Reselecting the open tab returns before any page or icon changes.
        if (currentPanel == songsPage.gameObject)
        {
            return;
        }

        loopsPage.gameObject.SetActive(false);
        recordPage.gameObject.SetActive(false);
        storagePage.gameObject.SetActive(false);
        songsPage.gameObject.SetActive(true);
        LoopIcon.sprite = LoopsNormalSprite;
        RecordIcon.sprite = RecordNormalSprite;
        SongsIcon.sprite = SongsFocusSprite;
        StorageIcon.sprite = StorageNormalSprite;

        LoopButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        RecordButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        SongsButton.transform.Find("Text").GetComponent<Text>().color = FocusColor;
        StorageButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;

        currentPanel = songsPage.gameObject;
    }

    public void OnLoops()
    {
        if (currentPanel == loopsPage.gameObject)
        {
            return;
        }

        loopsPage.gameObject.SetActive(true);
        recordPage.gameObject.SetActive(false);
        songsPage.gameObject.SetActive(false);
        storagePage.gameObject.SetActive(false);
        LoopIcon.sprite = LoopsFocusSprite;
        RecordIcon.sprite = RecordNormalSprite;
        SongsIcon.sprite = SongsNormalSprite;
        StorageIcon.sprite = StorageNormalSprite;
        LoopButton.transform.Find("Text").GetComponent<Text>().color = FocusColor;
        RecordButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        SongsButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        StorageButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        currentPanel = loopsPage.gameObject;
    }

    public void OnRecord()
    {
        if (currentPanel == recordPage.gameObject)
        {
            return;
        }

        loopsPage.gameObject.SetActive(false);
        recordPage.gameObject.SetActive(true);
        songsPage.gameObject.SetActive(false);
        storagePage.gameObject.SetActive(false);

        LoopIcon.sprite = LoopsNormalSprite;
        RecordIcon.sprite = RecordFocusSprite;
        SongsIcon.sprite = SongsNormalSprite;
        StorageIcon.sprite = StorageNormalSprite;
        LoopButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        RecordButton.transform.Find("Text").GetComponent<Text>().color = FocusColor;
        SongsButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        StorageButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        currentPanel = recordPage.gameObject;
    }

    public void OnStorage()
    {
        // The first tap without READ_EXTERNAL_STORAGE only requests it and returns, so the user
        // must tap again after granting.
        if(!Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE")){
            Permission.RequestUserPermission("android.permission.READ_EXTERNAL_STORAGE");
            return;
        }


        if (currentPanel == storagePage.gameObject)
        {
            return;
        }

        loopsPage.gameObject.SetActive(false);
        recordPage.gameObject.SetActive(false);
        songsPage.gameObject.SetActive(false);
        storagePage.gameObject.SetActive(true);

        LoopIcon.sprite = LoopsNormalSprite;
        RecordIcon.sprite = RecordNormalSprite;
        SongsIcon.sprite = SongsNormalSprite;
        StorageIcon.sprite = StorageFocusSprite;
        LoopButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        RecordButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        SongsButton.transform.Find("Text").GetComponent<Text>().color = NormalColor;
        StorageButton.transform.Find("Text").GetComponent<Text>().color = FocusColor;
        currentPanel = storagePage.gameObject;
    }

    public void OnBackBtnClick()
    {
        // The Animator's Show flag drives the hide animation. The panel is deactivated 0.45 s
        // later by OnHideAnimationEnd, since deactivating sooner would cut the animation off.
        GetComponent<Animator>().SetBool("Show", false);
        Invoke("OnHideAnimationEnd", 0.45f);
        // In the BeatPad scene, EasyTouch's UI compatibility is switched off as the panel closes.
        if(SceneManager.GetActiveScene().name.Equals("BeatPad")){
            HedgehogTeam.EasyTouch.EasyTouch.SetUICompatibily(false);
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently stops the delayed hide.
    /// </summary>
    public void OnHideAnimationEnd()
    {
        gameObject.SetActive(false);
    }

}
