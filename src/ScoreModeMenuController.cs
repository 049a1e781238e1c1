/*
 * Runs the score-mode menu, where a chosen song plays under ScoresController. Button handlers,
 * song callbacks and app pauses only set mNextState and call into ScoresController. Update
 * compares mNextState with mMenuState and, once per change, shows the panels for idle, pause,
 * playing or complete. A speed slider sets the playback speed passed to ScoresController. For
 * non-VIP users, leaving the complete panel may show an interstitial ad when remote config allows
 * it.
 */
using System;
using Firebase.RemoteConfig;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class ScoreModeMenuController : MenuController, Item.IItemLoadListener
{
    /// <summary>
    /// Default playback speed. The slider holds speed minus 0.5, so 0.95 places it at 0.45.
    /// </summary>
    public const float InitialSpeed = 0.95f;

    private enum Menu_State
    {
        STATE_NONE,
        STATE_IDLE,
        STATE_PAUSE,
        STATE_PLAYING,
        STATE_COMPLETE
    };

    private float mSpeed = InitialSpeed;
    [HideInInspector]
    private Menu_State mNextState;
    [HideInInspector]
    private Menu_State mMenuState;

    public ScoresController mScoreController;
    public GameObject PausePanel;
    public GameObject IdelPanel;
    public GameObject ScorePanel;
    public GameObject SpeedPanel;
    public GameObject PopupBtnsList;
    public GameObject CompletePanel;
    public Button RestartBtn;
    public Button ResumeBtn;
    public Button SongbookBtn;
    public Button PauseBtn;
    public Button SpeedBtn;
    public Button CollapseBtn;
    public Button ClosePausePanelBtn;
    public Button CloseCompletePanelBtn;
    public Button CompletePanelRestartBtn;
    public Button CompletePanelLoopBtn;
    public Sprite CollapseSprite;
    public Sprite PopupSprite;
    public Text mSpeedText;
    public Slider mSpeedSlider;
    public Camera mMainCamera;
    public DrumController HighHatDrumController;

    protected override void Awake()
    {
        base.Awake();

        // The two states start out different, so the first Update applies the idle layout before
        // any button is pressed.
        mNextState = Menu_State.STATE_IDLE;
        mMenuState = Menu_State.STATE_NONE;
    }

    protected override void Start()
    {
        base.Start();

        if (RestartBtn != null)
        {
            RestartBtn.onClick.AddListener(RestartSong);
        }
        if (ResumeBtn != null)
        {
            ResumeBtn.onClick.AddListener(ResumeSong);
        }
        if (SongbookBtn != null)
        {
            SongbookBtn.onClick.AddListener(ShowSongBook);
        }
        if (PauseBtn != null)
        {
            PauseBtn.onClick.AddListener(PauseSong);
        }
        if (SpeedBtn != null)
        {
            SpeedBtn.onClick.AddListener(() =>
                {
                    SpeedPanel.SetActive(true);
                });
        }
        if (SpeedPanel != null)
        {
            SpeedPanel.GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    SpeedPanel.SetActive(false);
                }
            );
        }
        if (ClosePausePanelBtn != null)
        {
            ClosePausePanelBtn.onClick.AddListener(() =>
                {
                    // Closing the pause panel stops the song instead of resuming it, then returns
                    // to idle.
                    mScoreController.StopSong();
                    mNextState = Menu_State.STATE_IDLE;
                });
        }
        if (CollapseBtn != null)
        {
            CollapseBtn.onClick.AddListener(() =>
                {
                    // Toggles the popup button list from its current hierarchy state and swaps the
                    // collapse icon to match.
                    bool isShow = !PopupBtnsList.activeInHierarchy;
                    PopupBtnsList.SetActive(isShow);
                    CollapseBtn.image.sprite = isShow ? CollapseSprite : PopupSprite;
                });
        }
        if (CloseCompletePanelBtn != null)
        {
            CloseCompletePanelBtn.onClick.AddListener(() =>
                {
                    mNextState = Menu_State.STATE_IDLE;

                    // An ad is shown only when the user is not VIP, the show_ad_in_score remote
                    // config flag is true and an AdmobController object exists in the scene. In
                    // every other case the button simply returns to idle.
                    if (!VipController.IsVip())
                    {
                        bool showInScore = FirebaseRemoteConfig.GetValue("show_ad_in_score").BooleanValue;
                        
                        if (showInScore)
                        {
                            GameObject admobObj = GameObject.Find("AdmobController");
                            if (admobObj != null)
                            {
                                admobObj.GetComponent<GoogleMobileAdsScript>().ShowInterstitialAds();
                            }
                        }
                    }
                });
        }
        if (CompletePanelRestartBtn != null)
        {
            CompletePanelRestartBtn.onClick.AddListener(() =>
                {
                    RestartSong();
                });
        }
        if (CompletePanelLoopBtn != null)
        {
            CompletePanelLoopBtn.onClick.AddListener(() =>
                {
                    // Returns to the song book, which stops the song and requests idle, then
                    // applies the same ad conditions as closing the complete panel.
                    ShowSongBook();

                    if (!VipController.IsVip())
                    {
                        bool showInScore = FirebaseRemoteConfig.GetValue("show_ad_in_score").BooleanValue;
                        if (showInScore)
                        {
                            GameObject admobObj = GameObject.Find("AdmobController");
                            if (admobObj != null)
                            {
                                admobObj.GetComponent<GoogleMobileAdsScript>().ShowInterstitialAds();
                            }
                        }
                    }

                });
        }

        mSpeed = InitialSpeed;
        // Stores speed minus 0.5 in the slider, the inverse of OnSpeedChanged.
        mSpeedSlider.value = InitialSpeed - 0.5f;
        UpdateSpeedText(mSpeed);

        float ratio = Screen.width / (float)Screen.height;
        Debug.Log("screen resolution ratio : " + ratio);

        // Sets the camera view size by aspect ratio. A 2340x1080 screen (ratio 2.17) gets 9.6, a
        // 1024x768 screen (1.33) gets 12, and ratios from 1.5 to 2 keep the camera's own size.
        if (ratio > 2)
        {
            mMainCamera.orthographicSize = 9.6f;
        }
        else if (ratio < 1.5)
        {
            mMainCamera.orthographicSize = 12;
        }
    }

    /// <summary>
    /// Overridden with an empty body, so a call here does nothing.
    /// </summary>
    public override void ShowNewUserGuide()
    {
    }

    protected override void Update()
    {
        base.Update();

        // Panels change only on a state transition, not every frame. mMenuState is updated after
        // the switch, so a request made later is applied on a following frame.
        if (mNextState != mMenuState)
        {
            switch (mNextState)
            {
                case Menu_State.STATE_IDLE:
                {
                    PausePanel.SetActive(false);
                    CompletePanel.SetActive(false);
                    IdelPanel.SetActive(true);
                    ScorePanel.GetComponent<Animator>().SetBool("show", false);
                    PauseBtn.gameObject.SetActive(false);

                    // The hi-hat pad's note ID is 42 while idle and 46 while playing, switched
                    // here and in the playing case.
                    HighHatDrumController.DrumNoteID = DrumkitController.CLOSE_HH;
                }
                break;
                case Menu_State.STATE_PAUSE:
                {
                    PausePanel.SetActive(true);
                    IdelPanel.SetActive(false);
                    CompletePanel.SetActive(false);
                }
                break;
                case Menu_State.STATE_PLAYING:
                {
                    PausePanel.SetActive(false);
                    IdelPanel.SetActive(false);
                    ScorePanel.GetComponent<Animator>().SetBool("show", true);
                    PauseBtn.gameObject.SetActive(true);
                    CompletePanel.SetActive(false);

                    HighHatDrumController.DrumNoteID = DrumkitController.OPEN_HH;

                }
                break;
                case Menu_State.STATE_COMPLETE:
                {
                    // Results are copied into the panel before the panel is activated.
                    CompletePanelController panel = CompletePanel.GetComponent<CompletePanelController>();
                    panel.mFinalScore = mScoreController.mScores;
                    panel.mTotalScore = mScoreController.GetTotalDrumNoteNum();
                    panel.mCurrentSong = mScoreController.mCurrentSong;

                    PausePanel.SetActive(false);
                    IdelPanel.SetActive(false);
                    CompletePanel.SetActive(true);
                }
                break;
            }


            mMenuState = mNextState;

            Debug.Log("score mode menu switch to " + mMenuState);
        }
    }

    public void OnBeforeLoadSong(Item item)
    {
        Debug.Log("on score mode song item clicked");
        mScoreController.SetCurrentSong(item);
        // Requests playing and passes the current speed to ScoresController right after the song
        // is set.
        mNextState = Menu_State.STATE_PLAYING;
        mScoreController.SetLoopSpeed(mSpeed);
    }

    public override void OnMidiStart()
    {
        base.OnMidiStart();

        // A song with zero drum notes still starts, but the player sees a localized alert or its
        // English fallback.
        if (mScoreController.GetTotalDrumNoteNum() == 0)
        {
            var text = LeanLocalization.GetTranslationText("no_drum_alert");
            if (string.IsNullOrEmpty(text))
            {
                text = "Sorry! This song does not have a drum channel.";
            }
            ShowAlertDialog(text);
        }
    }

    public override void OnMidiStop(bool manualStop)
    {
        base.OnMidiStop(manualStop);

        // A manual stop returns to idle with no results. A song that runs to its end opens the
        // complete panel.
        mNextState = manualStop ? Menu_State.STATE_IDLE : Menu_State.STATE_COMPLETE;
    }

    void OnFullScreen()
    {
        GameUI.SetActive(false);
    }

    void OnDisableFullScreen()
    {
        GameUI.SetActive(true);
    }

    protected override void OnHelp()
    {
        base.OnHelp();
    }

    void RestartSong()
    {
        mNextState = Menu_State.STATE_PLAYING;
        mScoreController.RestartSong();
    }

    void ResumeSong()
    {
        mNextState = Menu_State.STATE_PLAYING;
        mScoreController.ResumeSong();
    }

    void PauseSong()
    {
        mNextState = Menu_State.STATE_PAUSE;
        mScoreController.PauseSong();
    }

    void ShowSongBook()
    {
        mNextState = Menu_State.STATE_IDLE;
        mScoreController.StopSong();
        OnLoops();
    }

    public void OnSpeedChanged(float value)
    {
        // The slider value is offset by 0.5, so slider 0.234 means speed 0.734.
        float newValue = value + 0.5f;

        UpdateSpeedText(newValue);

        // mSpeed is the rounded value that UpdateSpeedText has just written, so the order of these
        // calls matters: 0.734 reaches the controller as 0.73.
        mScoreController.SetLoopSpeed(mSpeed);
    }

    public void UpdateSpeedText(float speed)
    {
        // Rounds to two decimals and stores the result in mSpeed as a side effect, which
        // OnSpeedChanged relies on. The label then reads "x0.73".
        mSpeed = (float)Math.Round(speed, 2);
        mSpeedText.text = "x" + mSpeed;
    }

    void OnApplicationPause(bool pause)
    {
        // Checks the requested state rather than the applied one, so a play request made in the
        // same frame the app pauses is also paused.
        if (pause && mNextState == Menu_State.STATE_PLAYING)
        {
            PauseSong();
        }
    }
}
