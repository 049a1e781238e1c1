/*
 * Runs the menu bar of a drum scene. Start wires each bar button and the save panel to handlers,
 * then opens the help overlay once per install through a PlayerPrefs flag. Recording toggles
 * through the drumkit's record controller, while a coroutine ticks an mm:ss label under the record
 * button; returning to the main menu or opening loops saves any running recording under a
 * timestamp name. As a MidiPlayer callback, the class reuses that button and label for playback,
 * and IsMidiPlayerPlaying makes the record button stop playback instead. Escape closes an open
 * subscribe, loops or tune panel, in that order, before leaving the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AudioSynthesis.Midi;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

public class MenuController : MonoBehaviour, MidiPlayer.MidiPlayerCallBack
{
    [Tooltip("暂停图片")]
    public Sprite suspendSprite;
    [Tooltip("结束图片")]
    public Sprite OverSprite;
    public GameObject SavePanel;
    public Button CancelButton;
    public Button SaveButton;

    //layout for the menu of the main 
    public GameObject GameUI;
    public Button Button_Return;
    public Button Button_Loops;
    public Button Button_Tune;
    public Button Button_Record;
    public Button Button_Effect;
    public Button Button_Help;

    private Button FXClosebutton;   //FX panel关闭按钮

    //auxiliar panels
    public GameObject LoopsPanel;
    public GameObject TunePanel;
    public GameObject FXPanel;
    public GameObject ActionButtons;
    public DrumkitController drumkitController;
    public GameObject SubscribePanelPrefab;
    public GameObject[] helpTexts;

    /// <summary>
    /// Holds the timestamp name built by OnRecord or AutoSaveRecord; OnSaveClick replaces it with
    /// typed text when the field is not empty.
    /// </summary>
    private string mRecordName;
    /// <summary>
    /// Set by OnMidiStart and cleared by OnMidiStop. While it is true, OnRecord stops the player
    /// instead of toggling recording, and OnSecondsUpdate keeps writing the label.
    /// </summary>
    [HideInInspector]
    public bool IsMidiPlayerPlaying;

    protected virtual void Awake()
    {
        // Caps rendering at 30 frames per second; a subclass that overrides Awake must call base
        // to keep this cap.
        Application.targetFrameRate = 30;
    }

    protected virtual void Start()
    {
        // Each listener is added only when its button is assigned, so a scene may leave any of
        // them out.
        if (Button_Return != null)
            Button_Return.onClick.AddListener(delegate { OnReturn(); });
        if (Button_Loops != null)
            Button_Loops.onClick.AddListener(OnLoops);
        if (Button_Tune != null)
            Button_Tune.onClick.AddListener(OnTune);
        if (Button_Record != null)
            Button_Record.onClick.AddListener(OnRecord);
        if (Button_Effect != null)
            Button_Effect.onClick.AddListener(OnEffect);
        if (Button_Help != null)
            Button_Help.onClick.AddListener(OnHelp);

        if (CancelButton != null)
            CancelButton.onClick.AddListener(OnCancelClick);
        if (SaveButton != null)
            SaveButton.onClick.AddListener(OnSaveClick);

        // The FX panel's own Button serves as its close control, so tapping the panel hides it.
        if (FXPanel != null)
            FXClosebutton = FXPanel.GetComponent<Button>();
        if (FXClosebutton != null)
            FXClosebutton.onClick.AddListener(OnCloseFXclick);

        ShowNewUserGuide();
    }

    public virtual void ShowNewUserGuide()
    {
        // The flag defaults to 0, so on first run it is set to 1 and help is shown; later starts
        // skip this. OnHelp toggles, so help only appears if the help texts start hidden.
        int userGuide = PlayerPrefs.GetInt("userGuide", 0);
        if (userGuide == 0)
        {
            PlayerPrefs.SetInt("userGuide", 1);
            OnHelp();
        }
    }

    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Finds the panel by the name that ShowSubscribePanel gives its instance, which needs
            // an object named Canvas in the scene.
            Transform parent = GameObject.Find("Canvas").transform;
            Transform subscribePanel = parent.Find("SubscribePanel");
            if (subscribePanel != null && subscribePanel.gameObject.activeInHierarchy)
            {
                subscribePanel.gameObject.GetComponent<SubscribePanelController>()
                    .OnBackBtnClick();
                // Returning here makes one Escape press close only the subscribe panel and not the
                // panel beneath it.
                return;
            }

            // Loops takes precedence over tune if both are active. With neither open, Escape
            // leaves the scene as the return button does, autosaving any recording.
            if (LoopsPanel.activeInHierarchy)
            {
                LoopsPanel.GetComponent<LoopsPanel>().OnBackBtnClick();
            }
            else if (TunePanel.activeInHierarchy)
            {
                TunePanel.GetComponent<TunesPanel>().OnBackBtnClick();
            }
            else
            {
                OnReturn();
            }
        }
    }

    public virtual void ShowSubscribePanel()
    {
        GameObject canvas = GameObject.Find("Canvas");
        // Each call creates a new instance; naming it SubscribePanel lets Update find it for
        // Escape handling.
        GameObject subscribePanel = Instantiate(SubscribePanelPrefab, canvas.transform);
        subscribePanel.SetActive(true);
        subscribePanel.name = "SubscribePanel";
        subscribePanel.GetComponent<Animator>().SetBool("Show", true);
    }

    void OnReturn()
    {
        // The recording is stopped and saved before SQLiteSingleton is released and the scene is
        // replaced.
        AutoSaveRecord();
        SQLiteSingleton.Release();
        SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
    }

    protected void OnLoops()
    {
        AutoSaveRecord();
        LoopsPanel.SetActive(true);
        LoopsPanel.GetComponent<Animator>().SetBool("Show", true);
        // In the BeatPad scene, EasyTouch UI compatibility stays on while a panel is open;
        // TunesPanel.OnBackBtnClick and OnCloseFXclick switch it off again.
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            EasyTouch.SetUICompatibily(true);
        }
    }

    /// <summary>
    /// Does nothing when no recording is running. Unlike OnRecord, it saves at once under the
    /// timestamp name and shows no save panel.
    /// </summary>
    void AutoSaveRecord()
    {
        if (drumkitController.recordController.isStartRecording())
        {
            drumkitController.recordController.stopRecord();
            DateTime now = DateTime.Now;
            // Builds year.MM.dd-HH.mm.ss with each field below 10 padded with a zero; for example,
            // month 3, day 7 at 14:05:09 gives .03.07-14.05.09 after the year.
            mRecordName = now.Year + "." +
                ((now.Month < 10)
                    ? "0" + now.Month
                    : "" + now.Month)
                + "." +
                ((now.Day < 10) ? "0" + now.Day : "" + now.Day)
                + "-" +
                ((now.Hour < 10) ? "0" + now.Hour : "" + now.Hour) +
                "." +
                ((now.Minute < 10) ? "0" + now.Minute
                : "" + now.Minute)
                + "." +
                ((now.Second < 10) ? "0" + now.Second : "" + now.Second);
            drumkitController.recordController.saveRecordFile(mRecordName);
            // Stopping by string matches the StartCoroutine("RecordTime") call in OnRecord; its
            // loop would also end after its next one-second wait, because recording has stopped.
            StopCoroutine("RecordTime");
            Button_Record.image.sprite = OverSprite;
            Button_Record.transform.Find("Time").gameObject.SetActive(false);
        }
    }

    void OnTune()
    {
        TunePanel.SetActive(true);
        TunePanel.GetComponent<Animator>().SetBool("Show", true);
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            EasyTouch.SetUICompatibily(true);
        }
    }

    void OnRecord()
    {
        // While a MIDI file plays, the record button acts as a stop button, and OnMidiStop resets
        // its sprite and label.
        if (IsMidiPlayerPlaying)
        {
            GameObject.Find("MidiPlayer").GetComponent<MidiPlayer>().Stop();
            return;
        }

        if (drumkitController.recordController.isStartRecording())
        {
            drumkitController.recordController.stopRecord(); //停止录制
            Button_Record.image.sprite = OverSprite;
            Button_Record.transform.Find("Time").gameObject.SetActive(false);
            StopCoroutine("RecordTime");
            // Nothing is saved here: the timestamp becomes the input placeholder, and OnSaveClick
            // or OnCancelClick decides what happens next.
            SavePanel.SetActive(true);
            DateTime now = DateTime.Now;
            mRecordName = now.Year + "." +
                 ((now.Month < 10)
                     ? "0" + (now.Month)
                     : "" + (now.Month))
                 + "." +
                 ((now.Day < 10) ? "0" + (now.Day) : "" + (now.Day))
                 + "-" +
                 ((now.Hour < 10) ? "0" + (now.Hour) : "" + (now.Hour)) +
                 "." +
                 ((now.Minute < 10) ? "0" + (now.Minute)
                 : "" + now.Minute)
                 + "." +
                 ((now.Second < 10) ? "0" + (now.Second) : "" + (now.Second));
            SavePanel.transform.Find("SaveBG/InputField/Placeholder").GetComponent<Text>().text =
                mRecordName;
            // Clearing the field means that saving without typing falls back to the timestamp name
            // in OnSaveClick.
            SavePanel.transform.Find("SaveBG/InputField").GetComponent<InputField>().text = "";

        }
        else
        {
            drumkitController.recordController.startRecord();
            Button_Record.image.sprite = suspendSprite;
            Button_Record.transform.Find("Time").gameObject.SetActive(true);
            StartCoroutine("RecordTime");//开始录制时间
        }
    }

    /// <summary>
    /// Counts whole seconds itself through one-second waits and formats them as mm:ss; for example,
    /// 75 ticks give minute 1 and second 15, shown as 01:15. Minutes have no upper limit.
    /// </summary>
    IEnumerator RecordTime()//录制时间
    {
        int RecordTimeText_secondtime = 0;
        int RecordTimeText_Minutetime = 0;
        GameObject _text =
            Button_Record.transform.Find("Time").gameObject;
        if (_text != null)
        {
            _text.SetActive(true);
            _text.GetComponent<Text>().text = "00:00";
            while (drumkitController.recordController.isStartRecording())
            {
                yield return new WaitForSeconds(1);
                RecordTimeText_secondtime += 1;
                if (RecordTimeText_secondtime > 59)
                {
                    RecordTimeText_secondtime = 0;
                    RecordTimeText_Minutetime += 1;
                }
                if (RecordTimeText_secondtime < 10 && RecordTimeText_Minutetime < 10)
                {
                    _text.GetComponent<Text>().text = "0" + RecordTimeText_Minutetime + ":0" + RecordTimeText_secondtime;
                }
                else if (RecordTimeText_secondtime < 10 && RecordTimeText_Minutetime >= 10)
                {
                    _text.GetComponent<Text>().text = "" + RecordTimeText_Minutetime + ":0" + RecordTimeText_secondtime;
                }
                else if (RecordTimeText_secondtime >= 10 && RecordTimeText_Minutetime < 10)
                {
                    _text.GetComponent<Text>().text = "0" + RecordTimeText_Minutetime + ":" + RecordTimeText_secondtime;
                }
                else
                {
                    _text.GetComponent<Text>().text = "" + RecordTimeText_Minutetime + ":" + RecordTimeText_secondtime;
                }
            }
        }
    }

    void OnCancelClick()
    {
        HideSaveRecordPanle();
    }

    void OnSaveClick()
    {
        // Reads the InputField's displayed Text child; an empty value means nothing was typed, so
        // the timestamp from OnRecord is kept.
        if (SavePanel.transform.Find("SaveBG/InputField/Text").GetComponent<Text>().text != "")
        {
            mRecordName = SavePanel.transform.Find("SaveBG/InputField/Text").GetComponent<Text>().text;
        }

        drumkitController.recordController.saveRecordFile(mRecordName);

        HideSaveRecordPanle();
    }

    void HideSaveRecordPanle()
    {
        SavePanel.transform.Find("SaveBG/InputField").GetComponent<InputField>().text = "";
        SavePanel.SetActive(false);
    }

    void OnEffect()
    {
        FXPanel.SetActive(true);
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            EasyTouch.SetUICompatibily(true);
        }
    }

    void OnCloseFXclick()
    {
        FXPanel.SetActive(false);
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            EasyTouch.SetUICompatibily(false);
        }
    }

    void OnAR()
    {
    }

    protected virtual void OnHelp()
    {
        // The first help text's visibility decides the new state for all of them, so helpTexts
        // must hold at least one item, and all items end up matching.
        bool show = !helpTexts[0].activeInHierarchy;
        foreach (var item in helpTexts)
        {
            item.SetActive(show);
        }
    }

    public virtual void OnMidiStart()
    {
        Debug.Log("show timer");
        // Lets OnRecord and OnSecondsUpdate treat the record button as a playback timer until
        // OnMidiStop clears the flag.
        IsMidiPlayerPlaying = true;
        if (Button_Record != null)
        {
            Button_Record.image.sprite = suspendSprite;
            GameObject _text = Button_Record.transform.Find("Time").gameObject;
            _text.SetActive(true);
            _text.GetComponent<Text>().text = "00:00";
        }
    }

    public virtual void OnSecondsUpdate(int currentTimeMills)
    {
        if (Button_Record != null)
        {
            if (drumkitController.recordController.isStartRecording() || IsMidiPlayerPlaying)
            {
                GameObject _text =
                    Button_Record.transform.Find("Time").gameObject;
                // Negative times are shown in red as whole seconds plus one rather than as mm:ss;
                // for example, -2500 ms gives (2 % 60) + 1 = 3.
                if (currentTimeMills < 0)
                {
                    currentTimeMills = Mathf.Abs(currentTimeMills);
                    int seconds = (currentTimeMills / 1000) % 60;

                    _text.GetComponent<Text>().text = "" + (seconds + 1);
                    _text.GetComponent<Text>().color = Color.red;

                }
                else
                {
                    // For example, 754000 ms is 754 s, giving 12 minutes and 34 seconds, shown as
                    // 12:34. The color returns to white after any negative phase.
                    int minutes = (currentTimeMills / 1000) / 60;
                    int seconds = (currentTimeMills / 1000) % 60;

                    if (minutes < 10 && seconds < 10)
                    {
                        _text.GetComponent<Text>().text = "0" + minutes + ":0" + seconds;
                    }
                    else if (seconds < 10 && minutes >= 10)
                    {
                        _text.GetComponent<Text>().text = "" + minutes + ":0" + seconds;
                    }
                    else if (seconds >= 10 && minutes < 10)
                    {
                        _text.GetComponent<Text>().text = "0" + minutes + ":" + seconds;
                    }
                    else
                    {
                        _text.GetComponent<Text>().text = "" + minutes + ":" + seconds;
                    }

                    _text.GetComponent<Text>().color = Color.white;
                }
            }
        }
    }

    public virtual void OnMidiStop(bool manualStop)
    {
        // Skips the visual reset when the button or its label is inactive; the playback flag is
        // cleared either way.
        if (Button_Record != null && Button_Record.gameObject != null
            && Button_Record.gameObject.activeInHierarchy)
        {
            Button_Record.image.sprite = OverSprite;
            var timeObj = Button_Record.transform.Find("Time");
            if (timeObj != null && timeObj.gameObject != null
                && timeObj.gameObject.activeInHierarchy)
            {
                timeObj.gameObject.SetActive(false);
            }
        }

        IsMidiPlayerPlaying = false;
    }

    /// <summary>
    /// Required by MidiPlayer.MidiPlayerCallBack; this controller takes no action on either
    /// callback.
    /// </summary>
    public void OnPopulateSecondsUpdate(int timeInMs)
    {
    }

    public void OnPopulateNotes(List<MidiMessage> midiMessageList)
    {
    }

    public void ShowAlertDialog(string msg)
    {
        // Reuses an existing Canvas/AlertDialog if one is present; otherwise it instantiates the
        // Resources prefab under Canvas and names it so that later lookups find it.
        GameObject alertDialog = (GameObject) Resources.Load("AlertDialog");

        GameObject alertDialogNode = GameObject.Find("Canvas/AlertDialog");
        if (alertDialogNode == null && alertDialog != null)
        {
            GameObject canvas = GameObject.Find("Canvas");
            alertDialogNode = Instantiate(alertDialog, canvas.transform);
            alertDialogNode.SetActive(true);
            alertDialogNode.name = "AlertDialog";
        }

        alertDialogNode.transform.Find("background/Message")
            .GetComponent<Text>().text = msg;

        // The confirm listener hides and destroys the dialog, so the next call with no dialog
        // present builds a fresh one.
        alertDialogNode.transform.Find("background/ConfirmBtn")
                   .GetComponent<Button>().onClick.AddListener(delegate ()
                   {
                       alertDialogNode.SetActive(false);
                       Destroy(alertDialogNode);
                   });
    }
}
