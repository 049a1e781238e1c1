/*
 * Runs the drum-scoring view during score-mode playback. As a MidiPlayer listener it spawns a
 * pooled target for each playable drum note the sequencer populates. Every frame it slides targets
 * and measure lines right to left by their time relative to the current playback time, so each
 * reaches the target column at x 300 when its note is due. As a drum touch callback it matches
 * each hit against targets within 150 ms and adds a point and an explosion on a match; targets
 * that pass the column unhit flash the missed marker once. Starting playback resets the score and
 * the tempo list, and while stopped every visible object is returned to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSynthesis.Midi;
using UnityEngine;
using UnityEngine.UI;

public class ScoresController : MonoBehaviour, MidiPlayer.MidiPlayerCallBack, DrumController.IDrumTouchCallback {
    public enum NOTE_SHOT_TYPE {
        EMPTY,
        CLICKED,
        MISSED
    }

    /// <summary>
    /// Length in ms of the look-ahead shown on screen; CalculatePositionByTime maps this span onto
    /// the lane from x 1920 down to x 300.
    /// </summary>
    public const int TimeLength = 3000; // 在屏幕上跑过三秒的意思就是对midi序列右边3秒的信息进行着色

    /// <summary>
    /// A hit counts only when the note time lies strictly within this many ms on either side of the
    /// current time.
    /// </summary>
    public const int TimeBallTouchDelta = 150; // 点击范围的（误差）毫秒数

    public const int DelayBeforeEndGame = 1000; // 播完midi等待显示结束界面的时间

    private const float MeasureLineY = 0;

    public Slider mProgressBar;

    public MidiPlayer mMidiPlayer;

    public NoteScorePool mNoteScorePool;

    private BaseGameObjectPool mMeasureLinesPool;

    public GameObject MeasureLinePrefab;

    public DrumkitController mDrumkitController;

    private bool _Playing;

    /// <summary>
    /// Tempo messages for the current run, null until the first start.
    /// </summary>
    private List<MidiMessage> mBpms;

    /// <summary>
    /// Targets in the order they were populated; OnDrumTouched scans them in this order.
    /// </summary>
    private List<GameObject> mVisibleNoteScoresList;

    private List<GameObject> mVisibleMeasures;

    [HideInInspector]
    public int mScores; // 当前分数

    public Text mScoreText; // 当前分数

    public Image TargetRect;
    Coroutine mTargetRectFlashCoroutine;
    public Image MissedRect;
    Coroutine mMissedRectFlashCoroutine;

    /// <summary>
    /// Lane endpoints in local x: targets are due at mTargetPos and enter at mStartPos, 1620 units
    /// apart across TimeLength ms.
    /// </summary>
    const float mTargetPos = 300f;
    const float mStartPos = 1920f;

    /// <summary>
    /// Free explosion objects ready for reuse; an object comes back here 0.3 s after it is shown.
    /// </summary>
    private List<GameObject> mActiveBallExplotions;
    public GameObject BallExplotionPrefab;

    [HideInInspector]
    public Item mCurrentSong;

    /// <summary>
    /// Populate time seen on the previous frame; together with the current one it bounds the
    /// interval tested for a new measure line.
    /// </summary>
    int mLastPopulateTime;

    // Start is called before the first frame update
    void Start() {
        mVisibleNoteScoresList = new List<GameObject>();
        mMeasureLinesPool = new BaseGameObjectPool();
        mActiveBallExplotions = new List<GameObject>();
        mVisibleMeasures = new List<GameObject>();


        // Seeds the free list with the assigned explosion object itself, so the first explosion
        // reuses it instead of instantiating.
        mActiveBallExplotions.Add(BallExplotionPrefab);

        _Playing = false;
        mBpms = null;
        // Registration and pool setup happen here, so this must run before playback starts for
        // notes to be tracked.
        mMidiPlayer.AddMidiPlayerCallBack(this);
        mDrumkitController.SetDrumTouchCallback(this);

        mScoreText.text = "0";

        mMeasureLinesPool.Init("measures",
            this.gameObject.transform);
        mMeasureLinesPool.prefab = MeasureLinePrefab;
    }

    public void OnMidiStart() {
        // Raises the frame rate to 60 while playing; OnMidiStop lowers it to 30.
        Application.targetFrameRate = 60;
        mProgressBar.value = 0;
        Debug.Log("call back start");
        _Playing = true;
        // Tempo list is read once per start; GetTempos supplies a 120 bpm entry when the file has
        // none.
        mBpms = mMidiPlayer.GetTempos();
        mScores = 0;
        mScoreText.text = "0";

        // Seeds the previous populate time; when it is 0, the first frame draws a measure line
        // right away.
        mLastPopulateTime = mMidiPlayer.GetPopulateTime();
    }

    public void OnMidiStop(bool manualStop) {
        Application.targetFrameRate = 30;
        _Playing = false;
    }

    public void OnSecondsUpdate(int currentTimeMills) {
    }

    /// <summary>
    /// Progress is the populate time over the total time, so 30000 of 120000 ms gives 0.25; a total
    /// of 0 keeps the bar at 0.
    /// </summary>
    public void OnPopulateSecondsUpdate(int timeInMs) {
        float progressValue = 0;
        if (mMidiPlayer.GetTotoalTime() != 0) {
            progressValue = (float)timeInMs /
                            mMidiPlayer.GetTotoalTime();
        }

        mProgressBar.value = progressValue;
    }

    /// <summary>
    /// Only note-ons on the drum channel that FiltPlayableDrumNotes accepts become targets, which
    /// are the same notes MidiPlayer leaves unsounded in score mode.
    /// </summary>
    public void OnPopulateNotes(List<MidiMessage> midiMessageList) {
        foreach (MidiMessage midiMessage in midiMessageList) {
            if (midiMessage.channel == DrumkitController.DRUMKIT_CHANNEL && midiMessage.isNoteOn()
                                         && FiltPlayableDrumNotes(
                                             midiMessage.data1)) {
                GameObject noteScore =
                    mNoteScorePool.GetNoteScore(midiMessage.data1,
                        this.transform);

                // The target keeps the message itself; its delta is read as the note's time in ms
                // for positioning and matching.
                noteScore.GetComponent<NoteScore>()._midMessage = midiMessage;
                mVisibleNoteScoresList.Add(noteScore);
            }
        }
    }

    public void SetLoopSpeed(float speed) {
        mMidiPlayer.SetSpeed(speed);
    }

    private void Update() {
        if (_Playing) {
            int currentTimeMills = mMidiPlayer.GetCurrentTime();
            int currentPopulateTimeMills = mMidiPlayer.GetPopulateTime();

            // A measure line is spawned when a bar boundary or tempo change falls between last
            // frame's and this frame's populate times.
            bool isNewMeasure = CheckIfCreateNewMeasure(
                mLastPopulateTime,
                currentPopulateTimeMills,
                mBpms);

            mLastPopulateTime = currentPopulateTimeMills;

            if (isNewMeasure) {
                GameObject retMeasure =
                    mMeasureLinesPool.Get(new Vector3(2400, MeasureLineY, 0));
                retMeasure.transform.localScale = new Vector3(1, 1, 1);
                retMeasure.GetComponent<MeasureLine>().time =
                    currentPopulateTimeMills;
                mVisibleMeasures.Add(retMeasure);
            }

            List<GameObject> removeMeasureList = new List<GameObject>();
            foreach (GameObject measureObj in mVisibleMeasures) {
                MeasureLine measure = measureObj.GetComponent<MeasureLine>();
                float currentX =
                    CalculatePositionByTime(currentTimeMills, measure.time);
                measure.transform.localPosition =
                    new Vector2(currentX, MeasureLineY);

                // Lines are returned to the pool once they pass x 0. They are collected in a
                // separate list first, because the visible list cannot change while it is
                // enumerated.
                if (currentX < 0) {
                    removeMeasureList.Add(measureObj);
                }
            }

            foreach (GameObject removeMeasureObj in removeMeasureList) {
                mVisibleMeasures.Remove(removeMeasureObj);
                mMeasureLinesPool.Retrun(removeMeasureObj);
            }

            removeMeasureList.Clear();

            List<GameObject> removeScoreList = new List<GameObject>();
            foreach (GameObject noteScoreObj in mVisibleNoteScoresList) {
                MidiMessage midiMessage
                    = noteScoreObj.GetComponent<NoteScore>()._midMessage;
                // Reads the world x left by the previous frame's placement; a target already past
                // -100 is collected for return without being moved again.
                if (!IsMidiMessageOutOfScreen(
                    noteScoreObj.gameObject.transform.position.x)) {
                    float newX = CalculatePositionByTime(currentTimeMills,
                        midiMessage.delta);
                    float newY = CalculatePositionY(midiMessage);

                    // midiMessage in front of currenttimepointer(static) and disappear
                    noteScoreObj.transform.localPosition =
                        new Vector3(newX, newY, 0);
                    // Left of x 0 means the note is about 556 ms overdue (300 / 1620 × 3000).
                    // OnNoteBallMissed flags it once, and the target keeps moving until it leaves
                    // the screen.
                    if (newX < 0) {
                        OnNoteBallMissed(noteScoreObj);
                    }
                }
                else {
                    // out of range, remove
                    removeScoreList.Add(noteScoreObj);
                }
            }

            foreach (GameObject removeScore in removeScoreList) {
                mVisibleNoteScoresList.Remove(removeScore);
                mNoteScorePool.ReturnNoteScore(removeScore);
            }

            removeScoreList.Clear();
        }
        else {
            // While not playing this runs every frame; it returns every visible line and target to
            // its pool and does little once the lists are empty.
            CleanNoteScores();
        }
    }

    void CleanNoteScores() {
        if (mVisibleMeasures.Count > 0) {
            foreach (GameObject visibleMeasure in mVisibleMeasures) {
                mMeasureLinesPool.Retrun(visibleMeasure);
            }

            mVisibleMeasures.Clear();
        }

        if (mVisibleNoteScoresList.Count > 0) {
            foreach (GameObject visibleNoteScore in mVisibleNoteScoresList) {
                mNoteScorePool.ReturnNoteScore(visibleNoteScore);
            }

            mVisibleNoteScoresList.Clear();
        }
    }

    /// <summary>
    /// Decides whether a bar boundary lies in [startTime, endTime]; a startTime of 0 always yields
    /// a line. Tempo entries are scanned newest first: any change inside the interval yields true,
    /// and the first one at or before startTime sets the tempo, or 120 if none does. With 4 beats
    /// per bar, msPerMeasure is 240000 / bpm, which is 2000 at 120 bpm. So startTime 3950 and
    /// endTime 4010 give a next boundary of 4000, inside the interval. A null or empty tempo list
    /// yields false.
    /// </summary>
    bool CheckIfCreateNewMeasure(int startTime, int endTime,
        List<MidiMessage> bpms) {
        if (startTime == 0) {
            return true;
        }

        if (mBpms != null && mBpms.Count > 0) {
            MidiMessage curBpmMidMessage = null;
            for (int j = mBpms.Count - 1; j >= 0; --j) {
                int delta = mBpms[j].delta;

                if (delta >= startTime && delta <= endTime) {
                    return true;
                }

                if (delta <= startTime) {
                    curBpmMidMessage = mBpms[j];
                    break;
                }
            }

            int data2 = 120;
            if (curBpmMidMessage != null) {
                data2 = curBpmMidMessage.data2;
            }

            float bpm = data2;


            int msPerMeasure = (int)(240000f / bpm);

            int nextMeasureStart = (startTime / msPerMeasure + 1)
                                   * msPerMeasure;

            return nextMeasureStart <= endTime;
        }

        return false;
    }

    /// <summary>
    /// Lists bar-boundary times from the bar after currentTime up to, but excluding, currentTime +
    /// timeLength, using the tempo at or before currentTime (120 when none). At 120 bpm,
    /// currentTime 4500 with timeLength 3000 gives only 6000; a currentTime under one bar starts
    /// from 0.
    /// </summary>
    List<int> CalulateMeasureLines(int currentTime, int timeLength,
        List<MidiMessage> bpms) {
        int finishTime = currentTime + timeLength;

        List<int> measureLines = new List<int>();

        if (mBpms != null && mBpms.Count > 0) {
            MidiMessage curBpmMidMessage = null;
            for (int j = mBpms.Count - 1; j >= 0; --j) {
                if (mBpms[j].delta <= currentTime) {
                    curBpmMidMessage = mBpms[j];
                    break;
                }
            }

            int data2 = 120;
            if (curBpmMidMessage != null) {
                data2 = curBpmMidMessage.data2;
            }

            float bpm = data2;


            int msPerMeasure = (int)(240000f / bpm);

            int times = currentTime / msPerMeasure;

            int i = times <= 0 ? times : times + 1;
            while (i * msPerMeasure < finishTime) {
                measureLines.Add(msPerMeasure * i);

                ++i;
            }
        }

        return measureLines;
    }

    bool IsMidiMessageOutOfScreen(float x) {
        return x < -100;
    }

    /// <summary>
    /// Linear map from time to x: 300 + (time − currentTime) / 3000 × 1620. A note 1500 ms ahead
    /// sits at 1110, a due note at 300, and a note 3000 ms ahead at 1920.
    /// </summary>
    float CalculatePositionByTime(int currentTime, int time) {
        float targetPos = mTargetPos;
        float screenLength = mStartPos - targetPos;

        return targetPos +
               (time - currentTime) / (float)TimeLength * screenLength;
    }

    /// <summary>
    /// Row height per drum kind; the hi-hat variants share one row, and any other note lands at
    /// -50.
    /// </summary>
    float CalculatePositionY(MidiMessage midiMessage) {
        int noteDrumId = DrumkitController.convertDrumNote(midiMessage.data1);
        switch (noteDrumId) {
            case DrumkitController.BASS_DRUM:
                return -52.5f;
            case DrumkitController.OPEN_HH:
            case DrumkitController.PEDAL_HH:
            case DrumkitController.CLOSE_HH:
                return 90;
            case DrumkitController.SNARE_DRUM:
                return 18.5f;
            case DrumkitController.HIGH_TOM:
                return 52.5f;
            case DrumkitController.MID_TOM:
                return 34.5f;
            case DrumkitController.CRASH_SPLASH_CYMBAL:
                return 105.5f;
            case DrumkitController.LOW_TOM:
                return -17.5f;
            case DrumkitController.RIDE_CYMBAL:
                return 70f;
        }

        return -50;
    }

    /// <summary>
    /// True for the eight drum kinds that get on-screen targets. MidiPlayer skips sounding these in
    /// score mode, and OnPopulateNotes spawns targets only for them; pedal and closed hi-hat notes
    /// return false.
    /// </summary>
    public static bool FiltPlayableDrumNotes(byte note) {
        int realNote = DrumkitController.convertDrumNote(note);
        switch (realNote) {
            case DrumkitController.BASS_DRUM:
            case DrumkitController.SNARE_DRUM:
            case DrumkitController.LOW_TOM:
            case DrumkitController.OPEN_HH:
            case DrumkitController.MID_TOM:
            case DrumkitController.CRASH_SPLASH_CYMBAL:
            case DrumkitController.HIGH_TOM:
            case DrumkitController.RIDE_CYMBAL:
                return true;
        }

        return false;
    }

    #region Button Callback

    public void PauseSong() {
        mMidiPlayer.Pause();
    }

    public void ResumeSong() {
        mMidiPlayer.Resume();
    }

    public void StopSong() {
        mMidiPlayer.Stop();
    }

    /// <summary>
    /// Visible objects are cleared first so targets from the interrupted pass do not linger into
    /// the restarted one.
    /// </summary>
    public void RestartSong() {
        CleanNoteScores();

        mMidiPlayer.Restart(true);
    }

    public int GetTotalDrumNoteNum() {
        return mMidiPlayer.GetTotalDrumNoteNum();
    }

    public void SetCurrentSong(Item item) {
        mCurrentSong = item;
    }

    public Item GetCurrentSong() {
        return mCurrentSong;
    }

    #endregion

    #region Note Touch CallBack

    // 鼓点击事件回调
    public void OnDrumTouched(int drumId) {
        // Scores at most one target per touch: the first target in list order with a matching drum
        // inside the window wins. The scan stops at the first target more than 150 ms ahead, which
        // assumes the list is in time order. Removal waits until after the loop because the list
        // cannot change while it is enumerated.
        int currentTime = mMidiPlayer.GetCurrentTime();
        bool checkBingo = false;
        List<GameObject> clickedNoteList = new List<GameObject>();

        foreach (GameObject noteObj in mVisibleNoteScoresList) {
            NoteScore noteScore = noteObj.GetComponent<NoteScore>();
            byte midDrumId = noteScore._midMessage.data1;
            int midTime = noteScore._midMessage.delta;

            if (IsClickedDrum(drumId, currentTime, midDrumId, midTime)) {
                checkBingo = true;

                OnNoteBallClicked(drumId, noteObj);
                clickedNoteList.Add(noteObj);

                break;
            }
            else {
                if (midTime > currentTime + TimeBallTouchDelta) {
                    break;
                }
            }
        }

        if (!checkBingo) {
            OnNoNoteBallClicked();
        }
        else {
            foreach (GameObject clickObj in clickedNoteList) {
                mVisibleNoteScoresList.Remove(clickObj);
                mNoteScorePool.ReturnNoteScore(clickObj);
            }
        }
    }

    /// <summary>
    /// Any tom hit matches any tom note; other drums must match the converted note id exactly. The
    /// window is open at both ends, so at current time 5000 notes from 4851 to 5149 count.
    /// </summary>
    bool IsClickedDrum(int drumId, int currentTime, byte midiDrumId,int midiTime) {
        int noteDrumId = DrumkitController.convertDrumNote(midiDrumId);

        bool checkNoteId = false;
        if (IsTomDrumId(noteDrumId) && IsTomDrumId(drumId)) {
            checkNoteId = true;
        }
        else {
            checkNoteId = drumId == noteDrumId;
        }

        return checkNoteId
               // 在点击作用范围内
               && (midiTime < currentTime + TimeBallTouchDelta
                   && midiTime > currentTime - TimeBallTouchDelta);
    }

    bool IsTomDrumId(int drumID) {
        return drumID == DrumkitController.HIGH_TOM || drumID == DrumkitController.MID_TOM || drumID == DrumkitController.LOW_TOM;
    }


    // 球被点击事件回调
    public void OnNoteBallClicked(int drumId, GameObject noteObj) {
        Debug.Log("Bingo Drum ~~~~~~~~");
        mScores += 1;
        mScoreText.text = mScores.ToString();

        // Stopping the running flash first makes it restart from the beginning, instead of two
        // coroutines writing the colour at once.
        if (mTargetRectFlashCoroutine != null) {
            StopCoroutine(mTargetRectFlashCoroutine);
        }

        mTargetRectFlashCoroutine =
            StartCoroutine(TargetRectFlashCoroutine(NOTE_SHOT_TYPE.CLICKED));


        Vector3 position = noteObj.gameObject.transform.position;

        // Colour comes from the touched drum id, not the note's; all toms share one colour, so the
        // result is the same for any tom match.
        Color noteColor = GetBallColorByNoteID(drumId);

        ShowBallExplodeAnimation(noteColor, position);
    }

    public void OnNoNoteBallClicked() {
        if (mTargetRectFlashCoroutine != null) {
            StopCoroutine(mTargetRectFlashCoroutine);
        }

        mTargetRectFlashCoroutine =
            StartCoroutine(TargetRectFlashCoroutine(NOTE_SHOT_TYPE.EMPTY));
    }

    public void OnNoteBallMissed(GameObject noteObj) {
        NoteScore noteScore = noteObj.GetComponent<NoteScore>();

        // The flag limits the missed flash to once per target, even though Update calls this every
        // frame while the target is left of x 0.
        if (noteScore._markedMissed == false) {
            if (mMissedRectFlashCoroutine != null) {
                StopCoroutine(mMissedRectFlashCoroutine);
            }

            mMissedRectFlashCoroutine =
                StartCoroutine(MissedRectFlashCoroutine());

            noteScore._markedMissed = true;
        }
    }

    #endregion

    #region Flashing

    /// <summary>
    /// Fades the missed marker's alpha up to 0.75 and back to 0 at 3 units per second, about a
    /// quarter second each way.
    /// </summary>
    public IEnumerator MissedRectFlashCoroutine() {
        float alpha = 0;
        while (alpha < 0.75f) {
            alpha += Time.deltaTime * 3;
            Color c = MissedRect.color;
            c.a = alpha;
            MissedRect.color = c;
            yield return null;
        }

        while (alpha > 0) {
            alpha -= Time.deltaTime * 3;
            Color c = MissedRect.color;
            c.a = alpha;
            MissedRect.color = c;
            yield return null;
        }
    }

    /// <summary>
    /// Pulses the target marker in a fixed blue from alpha 0.3 to 0.5 over about 1/7 s, then back
    /// over about 1/6 s.
    /// </summary>
    public IEnumerator TargetRectFlashCoroutine(NOTE_SHOT_TYPE type) {
        Color targetColor = new Color(
            90.0f / byte.MaxValue,
            152.0f / byte.MaxValue,
            241.0f / byte.MaxValue);
        targetColor.a = 0.5f;

        Color origColor = targetColor;
        origColor.a = 0.3f;

        float duration = 0;
        while (duration < 1) {
            duration += Time.deltaTime * 7f;
            TargetRect.color
                = Color.Lerp(origColor, targetColor, duration);

            yield return null;
        }

        duration = 0;
        while (duration < 1) {
            duration += Time.deltaTime * 6f;
            TargetRect.color
                = Color.Lerp(targetColor, origColor, duration);

            yield return null;
        }
    }

    /// <summary>
    /// Takes a free explosion object or instantiates one, then colours and places it, retriggers
    /// its animation and frees it again after 0.3 s. The object is not deactivated here, only
    /// reused.
    /// </summary>
    void ShowBallExplodeAnimation(Color color, Vector3 position) {
        GameObject ballExplodeObj = null;
        if (mActiveBallExplotions.Count > 0) {
            ballExplodeObj = mActiveBallExplotions[0];
            mActiveBallExplotions.Remove(ballExplodeObj);
        }
        else {
            ballExplodeObj = Instantiate(BallExplotionPrefab, this.transform);
            Debug.Log("Create New Explode GameObject");
        }

        ballExplodeObj.GetComponent<Image>().color = color;
        ballExplodeObj.transform.position = position;
        Animator animator = ballExplodeObj.GetComponent<Animator>();
        // Resetting before setting makes a reused object replay the explode animation even if a
        // previous trigger is still pending.
        animator.ResetTrigger("explode");
        animator.SetTrigger("explode");

        StartCoroutine(ReturnExplodeObj(ballExplodeObj));
    }

    IEnumerator ReturnExplodeObj(GameObject ballExplodeObj) {
        yield return new WaitForSeconds(0.3f);
        
        mActiveBallExplotions.Add(ballExplodeObj);
    }

    Color GetBallColorByNoteID(int noteId) {
        int noteDrumId = DrumkitController.convertDrumNote((byte)noteId);
        switch (noteDrumId) {
            // bass yellow
            //HiHat green
            //snare pink
            //tom orange
            //Splash purple
            //ride light_green
            case DrumkitController.BASS_DRUM:
                return new Color(0.75f, 0.71f, 0.1f);
            case DrumkitController.OPEN_HH:
                return new Color(0.1f, 0.5f, 0.3f);
            case DrumkitController.SNARE_DRUM:
                return new Color(0.87f, 0.62f, 0.58f);
            case DrumkitController.HIGH_TOM:
            case DrumkitController.MID_TOM:
            case DrumkitController.LOW_TOM:
                return new Color(0.78f, 0.45f, 0.09f);
            case DrumkitController.CRASH_SPLASH_CYMBAL:
                return new Color(0.75f, 0.46f, 0.79f);
            case DrumkitController.RIDE_CYMBAL:
                return new Color(0.11f, 0.71f, 0.33f);
        }

        // A drum id outside the cases above logs an error and falls back to white.
        Debug.LogError("note score pool drum : " + noteId);
        return Color.white;
    }

    #endregion

    /// <summary>
    /// Releases the measure-line pool when the controller is destroyed.
    /// </summary>
    void OnDestroy() {
        mMeasureLinesPool.Destroy();
    }
}
