/*
 * Lets the user pick a sound program for the drum kit or for the top or bottom keyboard, using
 * three toggles that set mToggleIndex. A public static refreshState flag makes Update redraw the
 * picker items once: their sprites, lock badges from VipController, and an outline plus USING
 * label on the item that matches the program saved in PlayerPrefs. Picking an item maps its picker
 * index to a program id and stores it. Keyboard programs other than 39 and 8 go through a
 * soundbank check: if the file is not yet in persistentDataPath, it is downloaded once, with a
 * polled progress label. Each successful choice closes the panel through its hide animation.
 */
using Lean.Localization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

public class TunesPanel : MonoBehaviour
{

    /// <summary>
    /// Downloads are written to Temporary first and then copied into Soundbank, so a file only
    /// appears in Soundbank after a full write.
    /// </summary>
    private const string TEMPORARY_FOLDER = "/Temporary/";
    private const string PLUGIN_FOLDER = "/Soundbank/";
    /// <summary>
    /// Remote files use the -0- prefix and local copies use the -1- prefix; for example, program 48
    /// downloads instrument-0-48.sf2 and is saved as instrument-1-48.sf2.
    /// </summary>
    private const string INSTRUMENT_PREFIX_URL = "instrument-0-";
    private const string INSTRUMENT_PREFIX_SAVE = "instrument-1-";
    private const string INSTRUMENT_ENDING = ".sf2";
    /// <summary>
    /// DownloadAndLoadKeyboardPlugin picks the host by system language: Simplified Chinese uses the
    /// first one, and every other language uses the second.
    /// </summary>
    private const string URL_PLUGIN_CN = "http://media.soundcdn.example/xdrum/soundbank/";
    private const string URL_PLUGIN_EN = "http://mediaen.soundcdn.example/xdrum/soundbank/";

    public Image[] Tips;
    /// <summary>
    /// mTuneItems, DrumImages and KeyboardImages are indexed together, so each image array needs at
    /// least as many entries as there are items.
    /// </summary>
    public GameObject[] mTuneItems;
    public Sprite SelectPoint, UnselectPoint;
    public Sprite[] DrumImages, KeyboardImages;

    private GameObject loadingPanel;
    /// <summary>
    /// Shared with the running coroutine so that LoadingProgressTimer can read progress and
    /// OnDisable can dispose the request.
    /// </summary>
    private UnityWebRequest m_webRequest;

    [HideInInspector]
    public static bool refreshState = true;
    /// <summary>
    /// True from the start of the coroutine until it succeeds, fails or the panel is disabled. It
    /// blocks a second download and gates the progress timer.
    /// </summary>
    private bool isLoadingPlugin;
    /// <summary>
    /// 0 means drum, 1 top keyboard and 2 bottom keyboard; the value selects the PlayerPrefs key
    /// and the image set used.
    /// </summary>
    private int mToggleIndex;

    private void OnEnable()
    {
        refreshState = true;
    }

    // Hiding the panel stops a download coroutine; its loading view, timer and request go with it.
    private void OnDisable()
    {
        if (isLoadingPlugin)
        {
            isLoadingPlugin = false;
            CancelInvoke("LoadingProgressTimer");
            DismissLoadingView();
            m_webRequest.Dispose();
            m_webRequest = null;
        }
    }

    public void OnDrumToggleValueChanged(bool toggled)
    {
        // Acts only when a toggle turns on, so the toggle turning off in the same group leaves the
        // index alone.
        if (toggled)
        {
            mToggleIndex = 0;
            refreshState = true;

        }
    }

    public void OnTopKeyToggleValueChanged(bool toggled)
    {
        if (toggled)
        {
            mToggleIndex = 1;
            refreshState = true;
        }
    }

    public void OnBottomKeyToggleValueChanged(bool toggled)
    {
        if (toggled)
        {
            mToggleIndex = 2;
            refreshState = true;
        }
    }

    void Start()
    {
        int count = mTuneItems.Length;
        for (int i = 0; i < count; i++)
        {
            // Each picker item passes its own index to ChooseCurrentTune when clicked.
            mTuneItems[i].GetComponent<Picker.PickerItem>()
                .onItemClick.AddListener(ChooseCurrentTune);
        }
    }

    void Update()
    {
        if (refreshState)
        {
            refreshState = false;
            RefreshSelectState();
        }
    }

    /// <summary>
    /// Drum mode shows DrumImages with no locks and selects from DrumProgram (default 4, picker
    /// index 0). Keyboard modes show KeyboardImages with per-program locks and select from
    /// TopKeyboardProgram (default 39) or BottomKeyboardProgram (default 8), which map to picker
    /// indices 0 and 1.
    /// </summary>
    private void RefreshSelectState()
    {
        int selectTuneItemIndex = 0;

        if (mToggleIndex == 0)
        {
            int count = mTuneItems.Length;
            for (int i = 0; i < count; i++)
            {
                mTuneItems[i].GetComponent<Image>().sprite = DrumImages[i];
                GameObject itemLock = mTuneItems[i].transform.Find("Lock").GetComponent<Image>().gameObject;
                itemLock.SetActive(false);
            }
            selectTuneItemIndex = GetDrumPickerIndexByProgramId(PlayerPrefs
                .GetInt("DrumProgram", 4));
        }
        else if (mToggleIndex == 1)
        {
            int count = mTuneItems.Length;
            for (int i = 0; i < count; i++)
            {
                mTuneItems[i].GetComponent<Image>().sprite = KeyboardImages[i];
                Image itemLock = mTuneItems[i].transform.Find("Lock").GetComponent<Image>();
                bool isLock = VipController.IsKeyboardTuneLock(GetKeyboardProgramIdByPickerIndex(i));
                itemLock.gameObject.SetActive(isLock);
            }
            selectTuneItemIndex = GetKeyboardPickerIndexByProgramId(PlayerPrefs
                .GetInt("TopKeyboardProgram", 39));
        }
        else
        {
            int count = mTuneItems.Length;
            for (int i = 0; i < count; i++)
            {
                mTuneItems[i].GetComponent<Image>().sprite = KeyboardImages[i];
                Image itemLock = mTuneItems[i].transform.Find("Lock").GetComponent<Image>();
                bool isLock = VipController.IsKeyboardTuneLock(GetKeyboardProgramIdByPickerIndex(i));
                itemLock.gameObject.SetActive(isLock);
            }
            selectTuneItemIndex = GetKeyboardPickerIndexByProgramId(PlayerPrefs
                .GetInt("BottomKeyboardProgram", 8));
        }

        // A missing translation falls back to an English word, and both texts are upper-cased.
        string selectedText = LeanLocalization.GetTranslationText("menu_tune_select");
        string usingText = LeanLocalization.GetTranslationText("menu_tune_using");
        if (string.IsNullOrEmpty(usingText))
        {
            usingText = "USING";
        }
        if (string.IsNullOrEmpty(selectedText))
        {
            selectedText = "SELECT";
        }

        usingText = usingText.ToUpper();
        selectedText = selectedText.ToUpper();

        int childCount = mTuneItems.Length;
        Debug.Log("Children count: " + childCount + ", selected tune index is: "
            + selectTuneItemIndex);
        for (int i = 0; i < childCount; i++)
        {
            Component pickerItem = mTuneItems[i].GetComponent<Picker.PickerItem>();
            // Exactly one item gets the outline and the using label; an unknown saved program maps
            // to index 0, which marks the first item.
            pickerItem.gameObject.GetComponent<Outline>().enabled = (i == selectTuneItemIndex);
            var text = pickerItem.gameObject.GetComponentInChildren<Text>();
            text.text = (i == selectTuneItemIndex) ? usingText : selectedText;
        }
    }

    public void OnPickerSrollToItem(GameObject gameObject)
    {
        // Scroll callback from the picker; an index past the end of Tips leaves every dot
        // unselected.
        int index = gameObject.GetComponent<Picker.PickerItem>().index;
        SelectTips(index);
    }

    void SelectTips(int index)
    {
        var n = Tips.Length;
        for (int i = 0; i < n; i++)
        {
            Image image = Tips[i];
            if (i == index)
            {
                image.sprite = SelectPoint;
            }
            else
            {
                image.sprite = UnselectPoint;
            }
        }
    }

    public void ChooseCurrentTune(int index)
    {
        // A drum choice needs no download: the id is stored, SoundFactory is called after
        // PlayerPrefs holds it, and the panel closes.
        if (mToggleIndex == 0)
        {
            PlayerPrefs.SetInt("DrumProgram", GetDrumProgramIdByPickerIndex(index));
            RefreshSelectState();
            SoundFactory.GetDrumPlayer();
            OnBackBtnClick();
        }
        else
        {
            int programId = GetKeyboardProgramIdByPickerIndex(index);
            // Programs 39 and 8 are used without a soundbank file; every other keyboard program
            // goes through the lock check and download path.
            if (programId == 39 || programId == 8)
            {
                ChooseKeyboardTune(programId, mToggleIndex);
            }
            else
            {
                DownloadAndLoadKeyboardPlugin(programId, mToggleIndex);
            }
        }
    }

    public void OnBackBtnClick()
    {
        // Deactivation waits 0.45 s so the hide animation can play; OnDisable then cancels any
        // download still running.
        GetComponent<Animator>().SetBool("Show", false);
        Invoke("OnHideAnimationEnd", 0.45f);
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            EasyTouch.SetUICompatibily(false);
        }
    }

    public void OnHideAnimationEnd()
    {
        this.gameObject.SetActive(false);
    }

    //index: 0..7
    private static int GetDrumProgramIdByPickerIndex(int index)
    {
        // Inverse of GetDrumPickerIndexByProgramId; for example, picker 0 gives program 4, and
        // program 4 maps back to 0. Out-of-range indices give 4, the DrumProgram default.
        switch (index)
        {
            case 1:
                return 1;
            case 4:
                return 5;
            case 3:
                return 2;
            case 2:
                return 6;
            case 0:
                return 4;
            case 6:
                return 0;
            case 5:
                return 7;
            case 7:
                return 3;
            default:
                return 4;
        }
    }

    //Program Id: 0..7
    private static int GetDrumPickerIndexByProgramId(int programId)
    {
        // Unknown ids give index 0, which is where the default program 4 sits.
        switch (programId)
        {
            case 1:
                return 1;
            case 5:
                return 4;
            case 2:
                return 3;
            case 6:
                return 2;
            case 4:
                return 0;
            case 0:
                return 6;
            case 7:
                return 5;
            case 3:
                return 7;
            default:
                return 0;
        }
    }

    private static int GetKeyboardProgramIdByPickerIndex(int index)
    {
        // Indices 0 and 1 hold the built-in programs 39 and 8; any other index falls back to 39.
        switch (index)
        {
            case 0:
                return 39;
            case 1:
                return 8;
            case 2:
                return 0;
            case 3:
                return 48;
            case 4:
                return 9;
            case 5:
                return 81;
            case 6:
                return 38;
            case 7:
                return 10;
            default:
                return 39;
        }
    }

    private static int GetKeyboardPickerIndexByProgramId(int programId)
    {
        // Inverse of GetKeyboardProgramIdByPickerIndex; unknown ids give index 0.
        switch (programId)
        {
            case 39:
                return 0;
            case 8:
                return 1;
            case 0:
                return 2;
            case 48:
                return 3;
            case 9:
                return 4;
            case 81:
                return 5;
            case 38:
                return 6;
            case 10:
                return 7;
            default:
                return 0;
        }
    }

    private static int GetKeyboardBankByPickerIndex(int index)
    {
        // Picker indices 0 and 1, which are programs 39 and 8, get bank 0, and every other index
        // gets bank 1.
        return (index == 0 || index == 1) ? 0 : 1;
    }

    void DownloadAndLoadKeyboardPlugin(int programId, int topOrBottom)
    {
        // A locked tune opens the subscribe offer instead, even when its file is already on disk.
        if (VipController.IsKeyboardTuneLock(programId))
        {
            ShowSubscribePanel();
            return;
        }

        // Only one download runs at a time; a pick made while loading is ignored.
        if (isLoadingPlugin)
        {
            return;
        }

        string instrumentName = INSTRUMENT_PREFIX_URL + programId + INSTRUMENT_ENDING;
        string instrumentSaveName = INSTRUMENT_PREFIX_SAVE + programId + INSTRUMENT_ENDING;

        string pathToSaveTemporary = Application.persistentDataPath + TEMPORARY_FOLDER;
        string pathToSave = Application.persistentDataPath + PLUGIN_FOLDER;
        if (!Directory.Exists(pathToSaveTemporary))
        {
            Directory.CreateDirectory(pathToSaveTemporary);
        }
        if (!Directory.Exists(pathToSave))
        {
            Directory.CreateDirectory(pathToSave);
        }

        // A soundbank already saved is chosen directly, with no network access.
        if (File.Exists(pathToSave + instrumentSaveName))
        {
            ChooseKeyboardTune(programId, topOrBottom);
            return;
        }

        // This is only a reachability check; an actual request failure is reported by the
        // coroutine's error alert.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            ShowLoadingView();
            if (loadingPanel != null)
            {
                string translatedDownloading = LeanLocalization.GetTranslationText("Downloading");
                if (string.IsNullOrEmpty(translatedDownloading))
                {
                    translatedDownloading = "Download...";
                }
                loadingPanel.GetComponent<ProgressBarController>().SetText(translatedDownloading);
            }
            string webUrl;
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                webUrl = URL_PLUGIN_CN + instrumentName;
            }
            else
            {
                webUrl = URL_PLUGIN_EN + instrumentName;
            }
            Debug.Log("DownloadSongs: url: " + webUrl);

            // Polls progress every 0.2 s starting now; the coroutine and OnDisable both cancel it.
            InvokeRepeating("LoadingProgressTimer", 0, 0.2f);
            StartCoroutine(DownloadPluginCoroutine(webUrl, programId, topOrBottom));
        }
        else
        {
            string msg = LeanLocalization.GetTranslationText("NetWork_unavailable");
            if (string.IsNullOrEmpty(msg))
            {
                msg = "Sorry! Network is unavailable!";
            }
            ShowAlert(msg);
        }
    }

    public IEnumerator DownloadPluginCoroutine(string url, int programId, int topOrBottom)
    {
        isLoadingPlugin = true;
        m_webRequest = UnityWebRequest.Get(url);
        // The using block disposes the request when the coroutine finishes; m_webRequest is
        // cleared on each outcome.
        using (UnityWebRequest webRequest = m_webRequest)
        {
            // The whole request gets a 300-second timeout.
            webRequest.timeout = 300;
            yield return webRequest.SendWebRequest();
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                isLoadingPlugin = false;
                DismissLoadingView();
                CancelInvoke("LoadingProgressTimer");
                ShowAlert(webRequest.error);
                m_webRequest = null;
            }
            else
            {
                string instrumentSaveName = INSTRUMENT_PREFIX_SAVE + programId + INSTRUMENT_ENDING;
                string pathToSaveTemporary = Application.persistentDataPath + TEMPORARY_FOLDER
                    + instrumentSaveName;
                // The whole file is held in memory, written to Temporary, copied, and then the
                // temporary copy is deleted. File.Copy without overwrite throws if the Soundbank
                // file already exists.
                File.WriteAllBytes(pathToSaveTemporary, webRequest.downloadHandler.data);
                Debug.Log("下载完成");

                string pathToSave = Application.persistentDataPath + PLUGIN_FOLDER + instrumentSaveName;
                File.Copy(pathToSaveTemporary, pathToSave);
                File.Delete(pathToSaveTemporary);

                Debug.Log("DownloadPlugin path: " + pathToSave);

                CancelInvoke("LoadingProgressTimer");
                m_webRequest = null;
                DismissLoadingView();
                // The flag is cleared only after ChooseKeyboardTune has stored the id and started
                // the hide animation.
                ChooseKeyboardTune(programId, topOrBottom);
                isLoadingPlugin = false;
            }
        }
    }
    
    private void ChooseKeyboardTune(int program, int topOrBottom)
    {
        // A value of 1 writes TopKeyboardProgram and 2 writes BottomKeyboardProgram; any other
        // value stores nothing but still closes the panel.
        if (topOrBottom == 1)
        {
            PlayerPrefs.SetInt("TopKeyboardProgram", program);
            RefreshSelectState();
            SoundFactory.GetTopKeyboardPlayer();
        }
        else if (topOrBottom == 2)
        {
            PlayerPrefs.SetInt("BottomKeyboardProgram", program);
            RefreshSelectState();
            SoundFactory.GetBottomKeyboardPlayer();
        }
        OnBackBtnClick();
    }

    private void ShowLoadingView()
    {
        // Nothing is shown if the prefab or Canvas is missing; loadingPanel then stays null, so
        // progress updates are skipped.
        GameObject loadingPrefab = (GameObject)Resources.Load("Loading");
        GameObject canvas = GameObject.Find("Canvas");
        if (loadingPrefab != null && canvas != null)
        {
            loadingPanel = Instantiate(loadingPrefab, canvas.transform);
            loadingPanel.SetActive(true);
        }
    }

    private void DismissLoadingView()
    {
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(false);
            Destroy(loadingPanel);
            loadingPanel = null;
        }
    }

    private void ShowAlert(string msg)
    {
        // Routes through the MenuController found under Canvas; if there is none, the message is
        // dropped.
        GameObject canvas = GameObject.Find("Canvas").gameObject;
        var menuController = canvas.GetComponentInChildren<MenuController>();
        if (menuController != null)
        {
            menuController.ShowAlertDialog(msg);
        }
    }

    private void ShowSubscribePanel()
    {
        GameObject canvas = GameObject.Find("Canvas").gameObject;
        var menuController = canvas.GetComponentInChildren<MenuController>();
        if (menuController != null)
        {
            menuController.ShowSubscribePanel();
        }
    }

    private void showProgressLoad(string progress)
    {
        // Appends the progress text to the translated word; for example, 42% becomes the
        // Downloading text followed by 42%.
        if (loadingPanel != null)
        {
            string translatedDownloading = LeanLocalization.GetTranslationText("Downloading");
            if (string.IsNullOrEmpty(translatedDownloading))
            {
                translatedDownloading = "Download..." + progress;
            }
            else
            {
                translatedDownloading = translatedDownloading + progress;
            }
            loadingPanel.GetComponent<ProgressBarController>().SetText(translatedDownloading);
        }
    }

    private void LoadingProgressTimer()
    {
        if (isLoadingPlugin && m_webRequest != null)
        {
            // downloadProgress runs from 0 to 1, so 0.425 becomes (int)42.5 = 42 and shows 42%.
            float progress = m_webRequest.downloadProgress;
            int percent = (int)(progress * 100);
            showProgressLoad(percent + "%");
        }
    }
}
