/*
 * Drives the main menu scene. Start registers remote-config defaults and runs the Firebase
 * dependency check once per process. It also creates the ad controller if missing, wires the mode
 * buttons, counts visits to show rating and subscribe prompts, resets audio settings, and restores
 * the picker position. Each mode button shows the loading prompt, logs an analytics event when
 * Firebase is ready, resets the ad timer and loads a scene asynchronously. The AR button first
 * walks the AR subsystem's availability states, polling them in a coroutine. Update turns the back
 * key into closing the top dialog or asking to exit.
 */
using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using Lean.Localization;
using Picker;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using XDrum.Language;

public class MainMenuController : MonoBehaviour
{
    public Button Garage3DBtn;
    public Button BeatPadBtn;
    public Button StageModeBtn;
    public Button ScoreMode;
    public Button ARModeBtn;
    public Image TipsDot;
    public GameObject AdmobPrefb;
    public GameObject SubscribePanelPrefab;
    public GameObject LoadingPrompt;
    public Sprite AndroidARSprite;
    public Sprite IOSARSprite;
    public Sprite[] DotSprites;
    public PickerScrollRect pickerScrollRect;

    private FirebaseApp app;
    /// <summary>
    /// Static, so it survives later loads of this scene and the dependency check runs only until
    /// one succeeds. Analytics logging and the remote ad_delta read are gated on it.
    /// </summary>
    public static bool firebaseReady;
    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 30;
		
        // Defaults are registered before any fetch, so GetValue returns these values until fetched
        // ones are activated.
        InitializeRemoteConfig();
		
        if (firebaseReady == false)
        {
            // This continuation may run off Unity's main thread. It only sets fields, logs and
            // starts the remote-config fetch.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task=> {
                var dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    //Create and hold a reference to your FirebaseApp,
                    //where app is a Firebase.FirebaseApp property of your application class
                    app = FirebaseApp.DefaultInstance;
                    firebaseReady = true;
                    // The fetch starts only after dependencies are confirmed available.
                    FetchDataAsync();
                }
                else
                {
                    Debug.LogError(System.String.Format(
                        "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                }
            });
        }
		
        // The lookup is by name, so the instance is renamed to match. Later visits then find it
        // and don't create a second controller.
        if (!GameObject.Find("AdmobController"))
        {
            GameObject ad = Instantiate(AdmobPrefb, Vector3.zero, Quaternion.identity);
            ad.name = "AdmobController";
        }
        Garage3DBtn.onClick.AddListener(StartGarageScene);
        BeatPadBtn.onClick.AddListener(StartBeatPadScene);
        ARModeBtn.onClick.AddListener(StartARModeScene);
        StageModeBtn.onClick.AddListener(StartStageModeScene);
        ScoreMode.onClick.AddListener(StartScoreModeScene);
        CheckDeltaAndShowInterstitialAd();
        // The counter rises each time this scene starts, not only on app launch. Example: on
        // visits 11 and 22 the rating dialog may show; a non-VIP sees the subscribe panel on
        // visits 5, 10 and 15. Visit 55 triggers both.
        int launchTimes = PlayerPrefs.GetInt("LaunchTimes", 0) + 1;
        PlayerPrefs.SetInt("LaunchTimes", launchTimes);
        if(launchTimes % 11 == 0)
        {
            ShowCommentDialog();
        }
        if(!VipController.IsVip() && launchTimes % 5 == 0)
        {
            ShowSubscribePanel();
        }


        // Each entry to the menu sets the effect flags off and the volume prefs to fixed values,
        // overriding changes made in other scenes.
        PlayerPrefabs_Utils.SetEchoOPEN(false);
        PlayerPrefabs_Utils.SetReverbOPEN(false);
        PlayerPrefabs_Utils.SetDistortionOPEN(false);


        PlayerPrefs.SetInt("volume_drum", 127);
        PlayerPrefs.SetInt("volume_top_key", 120);
        PlayerPrefs.SetInt("volume_bottom_key", 115);
        SoundFactory.FreeAllSoundPlayer();

        requestPermission();

        ARModeBtn.GetComponent<Image>().sprite = AndroidARSprite;

        // Defaults to 1 when unset. ExitApp writes 1 back, and OnHomeMenuItemHighlight stores the
        // highlighted index.
        int defaultMenuItem = PlayerPrefs.GetInt("defaultMenuItem", 1);
        Debug.Log("picker item: " + defaultMenuItem);
        // Layout is updated before scrolling so item positions are computed when the picker jumps
        // to the saved index.
        pickerScrollRect.UpdateLayout();
        pickerScrollRect.ScrollToItemAtIndex(defaultMenuItem, true);

        // These are static events, so the handlers are removed in OnDestroy; otherwise the
        // destroyed menu would stay subscribed.
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    void OnDestroy()
    {
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("Received Registration Token: " + token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.Log("Received a new message from: " + e.Message.From);
    }

    void Update()
    {
        // One back press closes one layer, in order: the subscribe panel, then an alert dialog,
        // and only then the exit confirmation.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Transform subscribepanel = GameObject.Find("Canvas").transform.Find("SubscribePanel");
            if (subscribepanel != null && subscribepanel.gameObject.activeInHierarchy)
            {
                subscribepanel.gameObject.GetComponent<SubscribePanelController>().OnBackBtnClick();
                return;
            }

            if (GameObject.Find("Canvas/AlertDialog") != null)
            {
                GameObject alert = GameObject.Find("Canvas/AlertDialog");
                alert.SetActive(false);
                Destroy(alert);
                return;
            }

            string msg = LeanLocalization.GetTranslationText("exit_now");
            if (string.IsNullOrEmpty(msg))
            {
                msg = "Exit X Drum now?";
            }
            string confirmString = LeanLocalization.GetTranslationText("exit");
            if (string.IsNullOrEmpty(confirmString))
            {
                confirmString = "Exit";
            }
            // The two-button dialog replaces any dialog already open and calls ExitApp only on
            // confirm.
            ShowAlertDialog(msg, confirmString, () => ExitApp());
        }
    }

    private void ExitApp()
    {
        GameObject iap = GameObject.Find("IAP Listener");
        if (iap != null)
        {
            iap.SetActive(false);
            Destroy(iap);
        }
        GameObject googleAd = GameObject.Find("AdmobController");
        if(googleAd != null)
        {
            Destroy(googleAd);
        }
        PlayerPrefs.SetInt("defaultMenuItem", 1);
        SQLiteSingleton.Release();
        if (ARSubsystemManager.systemState != ARSystemState.None)
        {
            AndroidJavaUti.KillApp();
        }
        else
        {
            Application.Quit();
        }
    }

    void InitializeRemoteConfig()
    {
        System.Collections.Generic.Dictionary<string, object> defaults =
          new System.Collections.Generic.Dictionary<string, object>();

        defaults.Add("ad_on", false);
        defaults.Add("ad_delta", 8);
        defaults.Add("ad_delta_iOS", 8);
        defaults.Add("show_songs", true);
        defaults.Add("show_premium", true);
        defaults.Add("songs_list_cn", SongsConfig.SongList);
        defaults.Add("songs_list_en", SongsConfig.SongList);
        defaults.Add("show_ad_in_score", true);

        FirebaseRemoteConfig.SetDefaults(defaults);
    }

    public Task FetchDataAsync()
    {
        Debug.Log("Fetching data...");
        // The one-hour TimeSpan is the cache expiration passed to FetchAsync. FetchComplete runs
        // as the continuation whatever the outcome.
        return FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(1)).ContinueWith(FetchComplete);
    }

    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
                bool adOn = FirebaseRemoteConfig.GetValue("ad_on").BooleanValue;
                int delta = (int)FirebaseRemoteConfig.GetValue("ad_delta").LongValue;
                int deltaIOS = (int)FirebaseRemoteConfig.GetValue("ad_delta_iOS").LongValue;
                bool showSongs = FirebaseRemoteConfig.GetValue("show_songs").BooleanValue;
                bool showPremium = FirebaseRemoteConfig.GetValue("show_premium").BooleanValue;
                bool show_ad_in_score = FirebaseRemoteConfig.GetValue("show_ad_in_score").BooleanValue;
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).", info.FetchTime));
                Debug.Log("open_ad: " + adOn);
                Debug.Log("ad_delta: " + delta);
                Debug.Log("adDeltaIOS: " + deltaIOS);
                Debug.Log("showSongs: " + showSongs);
                Debug.Log("showPremium: " + showPremium);
                Debug.Log("show_ad_in_score: " + show_ad_in_score);
                break;
            case LastFetchStatus.Failure:
                // Failure reasons other than Error and Throttled are not logged.
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }

    void RecordLaunchSceneTime()
    {
        GameObject googleAd = GameObject.Find("AdmobController");
        if(googleAd != null)
        {
            googleAd.GetComponent<GoogleMobileAdsScript>().ResetStartTime();
        }
    }

    bool CheckDeltaAndShowInterstitialAd()
    {
        if (!VipController.IsVip())
        {
            GameObject googleAd = GameObject.Find("AdmobController");
            if (googleAd != null)
            {
                GoogleMobileAdsScript script = googleAd.GetComponent<GoogleMobileAdsScript>();
                float delta = 10f;
                if (firebaseReady)
                {
                    delta = (int)FirebaseRemoteConfig.GetValue("ad_delta").LongValue;
                }
                return script.CheckTimeAndShow(delta);
            }
        }
        return false;
    }

    void StartGarageScene()
    {
        ShowLoadingPrompt();
        if(firebaseReady)
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventViewItem, FirebaseAnalytics.ParameterGroupId, "Garage3D");
        }
        // The ad timer restarts on each mode launch, so the next interval counts from this scene
        // change.
        RecordLaunchSceneTime();
        StartCoroutine(LoadAsyncScene("Garage3D"));
    }

    void StartBeatPadScene()
    {
        ShowLoadingPrompt();
        if (firebaseReady)
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventViewItem, FirebaseAnalytics.ParameterGroupId, "BeatPad");
        }
        RecordLaunchSceneTime();
        StartCoroutine(LoadAsyncScene("BeatPad"));
    }

    void StartStageModeScene()
    {
        ShowLoadingPrompt();
        if (firebaseReady)
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventViewItem, FirebaseAnalytics.ParameterGroupId, "Stage");
        }
        RecordLaunchSceneTime();
        StartCoroutine(LoadAsyncScene("StageScene"));
    }

    void StartScoreModeScene()
    {
        ShowLoadingPrompt();
        if (firebaseReady)
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventViewItem, FirebaseAnalytics.ParameterGroupId, "Score");
        }
        RecordLaunchSceneTime();
        StartCoroutine(LoadAsyncScene("ScoreScene"));
    }

    void StartARModeScene()
    {
        if (ARSubsystemManager.systemState == ARSystemState.None)
        {
            ShowLoadingPrompt();
            // Subsystems are created before the availability check, and the polling coroutine
            // reads the state that check updates.
            ARSubsystemManager.CreateSubsystems();
            StartCoroutine(ARSubsystemManager.CheckAvailability());
            StartCoroutine(VerifyARAvailabilityResult());
        }
        else if (ARSubsystemManager.systemState == ARSystemState.CheckingAvailability)
        {
            Debug.Log("Checking now. Do Nothing");
        }
        else if (ARSubsystemManager.systemState == ARSystemState.Unsupported)
        {
            string msg = LeanLocalization.GetTranslationText("AR_not_support");
            if (string.IsNullOrEmpty(msg))
            {
                msg = "Sorry! Your device does not support AR.";
            }
            ShowAlertDialog(msg);
        }
        else if (ARSubsystemManager.systemState == ARSystemState.Ready)
        {
            ShowLoadingPrompt();
            if (firebaseReady)
            {
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventViewItem, FirebaseAnalytics.ParameterGroupId, "ARMode");
            }
            RecordLaunchSceneTime();
            StartCoroutine(LoadAsyncScene("ARMode"));
        }
        else if (ARSubsystemManager.systemState == ARSystemState.NeedsInstall)
        {
            string msg = LeanLocalization.GetTranslationText("AR_lib_upgrade");
            if (string.IsNullOrEmpty(msg))
            {
                msg = "Please update AR libaray...";
            }
            ShowAlertDialog(msg);
            DismissLoadingPrompt();
            ARSubsystemManager.Install();
        }
        else if (ARSubsystemManager.systemState == ARSystemState.Installing)
        {
            string msg = "AR libaray is installing...";
            ShowAlertDialog(msg);
            DismissLoadingPrompt();
        }
    }

    IEnumerator VerifyARAvailabilityResult()
    {
        while (true)
        {
            if (ARSubsystemManager.systemState == ARSystemState.CheckingAvailability ||
                ARSubsystemManager.systemState == ARSystemState.None)
            {
                Debug.Log("AR Initializing...!");
            }
            else if (ARSubsystemManager.systemState == ARSystemState.Unsupported)
            {
                string msg = LeanLocalization.GetTranslationText("AR_not_support");
                if (string.IsNullOrEmpty(msg))
                {
                    msg = "Sorry! Your device does not support AR.";
                }
                ShowAlertDialog(msg);
                DismissLoadingPrompt();
                break;
            }
            else if (ARSubsystemManager.systemState > ARSystemState.CheckingAvailability)
            {
                Debug.Log("AR supported");
                if (ARSubsystemManager.systemState == ARSystemState.NeedsInstall)
                {
                    string msg = LeanLocalization.GetTranslationText("AR_lib_upgrade");
                    if (string.IsNullOrEmpty(msg))
                    {
                        msg = "Please update AR libaray...";
                    }
                    ShowAlertDialog(msg);
                    DismissLoadingPrompt();
                    ARSubsystemManager.Install();
                    break;
                }
                else if (ARSubsystemManager.systemState == ARSystemState.Installing)
                {
                    string msg = "AR libaray is installing...";
                    ShowAlertDialog(msg);
                    DismissLoadingPrompt();
                    break;
                }
                else
                {
                    if (firebaseReady)
                    {
                        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventViewItem, FirebaseAnalytics.ParameterGroupId, "ARMode");
                    }
                    RecordLaunchSceneTime();
                    StartCoroutine(LoadAsyncScene("ARMode"));
                    break;
                }
            }
            yield return null;
        }
        yield return null;
    }

    public void ShowSubscribePanel()
    {
        GameObject canvas = GameObject.Find("Canvas");
        GameObject panel = Instantiate(SubscribePanelPrefab, canvas.transform);
        panel.SetActive(true);
        panel.name = "SubscribePanel";
        panel.GetComponent<Animator>().SetBool("Show", true);
    }

    void ShowAlertDialog(string msg)
    {
        GameObject alertDialog = GameObject.Find("Canvas/AlertDialog");
        if (alertDialog == null)
        {
            GameObject prefab = (GameObject)Resources.Load("AlertDialog");
            GameObject canvas = GameObject.Find("Canvas");
            alertDialog = Instantiate(prefab, canvas.transform);
            alertDialog.SetActive(true);
            alertDialog.name = "AlertDialog";
        }

        alertDialog.transform.Find("background/Message").GetComponent<Text>().text = msg;
        // The confirm listener closes and destroys the dialog it was added to.
        alertDialog.transform.Find("background/ConfirmBtn").GetComponent<Button>().onClick.AddListener(() => {
            alertDialog.SetActive(false);
            Destroy(alertDialog);
        });
    }

    void ShowAlertDialog(string msg, string confirmString, UnityAction confirmMethod)
    {
        GameObject alertDialog = GameObject.Find("Canvas/AlertDialog");
        if (alertDialog != null)
        {
            Destroy(alertDialog);
        }
        GameObject prefab = (GameObject)Resources.Load("AlertDialog");
        GameObject canvas = GameObject.Find("Canvas");
        alertDialog = Instantiate(prefab, canvas.transform);
        alertDialog.SetActive(true);
        alertDialog.name = "AlertDialog";

        alertDialog.transform.Find("background/Message").GetComponent<Text>().text = msg;
        alertDialog.transform.Find("background/ConfirmBtn").gameObject.SetActive(false);
        GameObject btn2 = alertDialog.transform.Find("background/Confirm2Btn").gameObject;
        btn2.SetActive(true);
        GameObject cancelBtn = alertDialog.transform.Find("background/CancelBtn").gameObject;
        cancelBtn.SetActive(true);
        alertDialog.transform.Find("background/Confirm2Btn/Text").gameObject.GetComponent<Text>().text = confirmString;
        btn2.GetComponent<Button>().onClick.AddListener(() =>
        {
            // confirmMethod may be null. When given, it runs before the dialog is destroyed.
            if(confirmMethod != null)
            {
                confirmMethod.Invoke();
            }
            alertDialog.SetActive(false);
            Destroy(alertDialog);
        });
        cancelBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            alertDialog.SetActive(false);
            Destroy(alertDialog);
        });
    }

    void ShowLoadingPrompt()
    {
        LoadingPrompt.SetActive(true);
    }

    void DismissLoadingPrompt()
    {
        LoadingPrompt.SetActive(false);
    }

    void requestPermission()
    {
        // Asks only when read access to external storage is not already granted. The answer is not
        // awaited here.
        if (!Permission.HasUserAuthorizedPermission(Permission.ExternalStorageRead))
        {
            Permission.RequestUserPermission(Permission.ExternalStorageRead);
        }
    }

    IEnumerator LoadAsyncScene(string sceneName)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    void ShowCommentDialog()
    {
        // Shown only while the "rated" pref is 0. The dialog prefab comes from Resources under
        // Canvas.
        if(PlayerPrefs.GetInt("rated", 0) == 0)
        {
            GameObject canvas = GameObject.Find("Canvas");
            GameObject panel = Instantiate((GameObject)Resources.Load("CommentDialog"), canvas.transform);
            panel.SetActive(true);
        }
    }

    public void OnHomeMenuItemHighlight(GameObject item)
    {
        PickerItem pickerItem = item.GetComponent<PickerItem>();
        if (pickerItem != null)
        {
            int index = pickerItem.index;
            TipsDot.sprite = DotSprites[index];
            PlayerPrefs.SetInt("defaultMenuItem", index);
        }
    }
}
