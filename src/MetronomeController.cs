/*
 * Keeps a metronome tempo between 50 and 250 BPM, stores it in PlayerPrefs under "BPMValue", and
 * blinks the metronome button once per beat while the metronome is enabled. Start makes the tempo
 * label open a slider panel and the panel background close it. Slider moves and UpdateBpm both
 * feed _bpm, and every tempo change resets timer so the next beat starts from zero. Update
 * drives the blink from timer. Closing the panel passes the tempo to the recorder when it is
 * recording.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MetronomeController : MonoBehaviour
{

    private bool metro_light_on = true;
    private bool metro_enable = true;

    public GameObject BPMPanel;
    [Tooltip("BPM图片")]
    public Sprite[] BPM_Sprites;
    public RecordDrumTuneAsMIDI mRecorder;

    private Text Text_Metronome;
    private Button BPMPanel_BG;
    private Button Button_Metronome;

    private int _bpm;
    private float timer = 0;

    void Start()
    {
        Text_Metronome = this.transform.Find("bpm").GetComponent<Text>();
        Text_Metronome.gameObject.GetComponent<Button>().onClick.AddListener(Open_BPMPanel);
        BPMPanel.transform.Find("BPMBG/Slider").GetComponent<Slider>().onValueChanged.AddListener(OnSliderValueChange);
        BPMPanel_BG = BPMPanel.GetComponent<Button>();
        BPMPanel_BG.onClick.AddListener(Close_BPMPanel);
        Button_Metronome = GetComponent<Button>();
        Button_Metronome.onClick.AddListener(OnMetronome);
        InitBpmValue();
    }

    private void InitBpmValue()
    {
        var slider = BPMPanel.transform.Find("BPMBG/Slider");
        if (slider != null)
        {
            var mSlider = slider.gameObject.GetComponent<Slider>();
            _bpm = PlayerPrefs.HasKey("BPMValue") ? PlayerPrefs.GetInt("BPMValue") : 120;
            // Maps the tempo to the slider's 0..1 range, the inverse of OnSliderValueChange: 120
            // BPM gives 70/200 = 0.35. Assigning Slider.value raises onValueChanged when the value
            // differs, which refreshes _bpm and the label.
            mSlider.value = (_bpm - 50) / 200f;
            timer = 0;
        }
    }

    private void OnMetronome()
    {
        metro_enable = !metro_enable;
        if (!metro_enable)
        {
            // Only the disabled state sets a sprite here. After re-enabling, the sprite stays
            // until SetMetronomebreathing next switches the light.
            Button_Metronome.image.sprite = BPM_Sprites[2];

        }
    }

    private void Open_BPMPanel()
    {
        BPMPanel.SetActive(true);
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            HedgehogTeam.EasyTouch.EasyTouch.SetUICompatibily(true);
        }
    }

    private void Close_BPMPanel()
    {
        BPMPanel.SetActive(false);
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            HedgehogTeam.EasyTouch.EasyTouch.SetUICompatibily(false);
        }
        // The tempo from PlayerPrefabs_Utils.GetBPMValue reaches the recorder only when the panel
        // closes during a recording. Slider moves while the panel is open are passed on once, not
        // per change.
        if (mRecorder != null && mRecorder.isStartRecording())
        {
            var bpm = PlayerPrefabs_Utils.GetBPMValue();
            mRecorder.OnTempoChange(bpm);
            Debug.Log("Update bpm recording: " + bpm);
        }
    }

    void Update()
    {
        if (metro_enable)
            SetMetronomebreathing();
    }

    public void UpdateBpm(int bpm)
    {
        _bpm = bpm;
        PlayerPrefs.SetInt("BPMValue", bpm);
        Text_Metronome.text = _bpm.ToString() + " bpm";
        Debug.Log("update bpm by midi" + _bpm);
        timer = 0;
        // Re-reads the value just saved and moves the slider, which can rerun OnSliderValueChange
        // and recompute _bpm from the slider position.
        InitBpmValue();
    }

    void OnSliderValueChange(float value)
    {
        // Inverse of the InitBpmValue mapping, rounded to the nearest integer: slider 0.35 gives
        // 70 + 0.5 = 70.5, truncated to 70, so 120 BPM. Slider 0 gives 50 and slider 1 gives 250.
        _bpm = 50 + (int)(value * 200 + 0.5f);
        PlayerPrefs.SetInt("BPMValue", _bpm);
        Text_Metronome.text = _bpm.ToString() + " bpm";
        Debug.Log("_value" + _bpm);
        timer = 0;
    }

    private void SetMetronomebreathing()
    {
        timer += Time.deltaTime;
        // The light is on for the first 0.15 s of each beat and off for the rest. metro_light_on
        // makes each sprite swap happen once per change instead of every frame.
        if (!metro_light_on && timer < 0.15f)
        {
            Button_Metronome.image.sprite = BPM_Sprites[0];
            metro_light_on = true;
        }
        else if (metro_light_on && timer > 0.15f)
        {
            Button_Metronome.image.sprite = BPM_Sprites[1];
            metro_light_on = false;
        }
        // Subtracting the period instead of zeroing timer keeps the leftover time, so beats do not
        // drift with frame length. At 120 BPM the period is 0.5 s, and a frame that ends at 0.52 s
        // leaves timer at 0.02.
        if (timer >= (60f / _bpm))
        {//节拍器
            timer -= (60f / _bpm);
        }

    }
}
