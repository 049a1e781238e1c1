/*
 * Holds the volume sliders for the top keyboard, bottom keyboard and drums, plus a keyboard lock
 * toggle, and stores each value in PlayerPrefs. Volumes are stored as 0..127 integers and shown as
 * slider fractions. Moving a slider saves the integer and forwards it as a byte to its controller.
 * The panel opens from this object's button and closes when its own background button is clicked.
 * UpdateVolumeValue lets other code set a channel's volume, which runs the same slider handlers
 * when the slider moves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsPanelController : MonoBehaviour
{

    public Button SettingsPanel;
    public Toggle KeyboardLockToggle;
    public Slider TopKeyboardSlider;
    public Slider BottomKeyboardSlider;
    public Slider DrumSlider;
    public KeyboardController TopKeyboardController;
    public KeyboardController BottomKeyboardController;
    public DrumkitController mDrumkitController;

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(ShowSettingsPanel);

        SettingsPanel.onClick.AddListener(DismissSettingsPanel);

        // Defaults apply when nothing is stored: drum 127, top 120, bottom 115. A stored 127
        // becomes slider 1.0.
        int drumVolume = PlayerPrefs.GetInt("volume_drum", 127);
        DrumSlider.value = drumVolume / 127.0f;

        int topVolume = PlayerPrefs.GetInt("volume_top_key", 120);
        TopKeyboardSlider.value = topVolume / 127.0f;

        int bottomVolume = PlayerPrefs.GetInt("volume_bottom_key", 115);
        BottomKeyboardSlider.value = bottomVolume / 127.0f;

        if (KeyboardLockToggle != null)
        {
            // The toggle is set before its listener is attached, so loading the saved state does
            // not rewrite it.
            KeyboardLockToggle.isOn = (PlayerPrefs.GetInt("KeyboardLock", 0) == 1);
            KeyboardLockToggle.onValueChanged.AddListener(OnKeyboardLock);
        }

        // Listeners are added after the initial values are set, so loading saved volumes neither
        // rewrites PlayerPrefs nor calls the controllers.
        TopKeyboardSlider.onValueChanged.AddListener(OnTopKeyVolumeChange);
        BottomKeyboardSlider.onValueChanged.AddListener(OnBottomKeyVolumeChange);
        DrumSlider.onValueChanged.AddListener(OnDrumVolumeChange);
    }

    private void ShowSettingsPanel()
    {
        SettingsPanel.gameObject.SetActive(true);
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            HedgehogTeam.EasyTouch.EasyTouch.SetUICompatibily(true);
        }
    }

    private void DismissSettingsPanel()
    {
        SettingsPanel.gameObject.SetActive(false);
        if (SceneManager.GetActiveScene().name.Equals("BeatPad"))
        {
            HedgehogTeam.EasyTouch.EasyTouch.SetUICompatibily(false);
        }
    }

    void OnKeyboardLock(bool isOn)
    {
        if (isOn)
        {
            Debug.Log("lock keyboard");
            PlayerPrefs.SetInt("KeyboardLock", 1);
        }
        else
        {
            Debug.Log("unlock keyboard");
            PlayerPrefs.SetInt("KeyboardLock", 0);
        }
    }

    void OnTopKeyVolumeChange(float progress)
    {
        // Truncates rather than rounds: progress 0.5 gives 63.5, saved as 63. A full slider gives
        // 127, which fits in a byte.
        int volume = (int)(progress * 127);

        Debug.Log("top keyboard volume: " + volume);

        PlayerPrefs.SetInt("volume_top_key", volume);

        TopKeyboardController.OnVolumeChange((byte)volume);
    }

    void OnBottomKeyVolumeChange(float progress)
    {
        int volume = (int)(progress * 127);
        Debug.Log("bottom keyboard volume: " + volume);

        PlayerPrefs.SetInt("volume_bottom_key", volume);

        // The value is saved even when the bottom keyboard's sounds are not loaded; only the live
        // update is skipped.
        if (BottomKeyboardController.IsSoundLoaded())
        {
            BottomKeyboardController.OnVolumeChange((byte)volume);
        }
    }

    void OnDrumVolumeChange(float progress)
    {
        int volume = (int)(progress * 127);

        Debug.Log("top drum volume: " + volume);

        PlayerPrefs.SetInt("volume_drum", volume);

        // When the drum kit is inactive in the hierarchy, only the PlayerPrefs value changes.
        if (mDrumkitController.gameObject.activeInHierarchy)
        {
            mDrumkitController.OnVolumeChange((byte)volume);
        }
    }

    /// <summary>
    /// Channels 0, 1 and 9 map to the top keyboard, bottom keyboard and drums; other channels are
    /// ignored. Moving a slider raises its change handler, which saves a truncated value again and
    /// updates the controller.
    /// </summary>
    public void UpdateVolumeValue(int channel, int value)
    {
        switch (channel)
        {
            case KeyboardController.TOP_KEYBOARD_CHANNEL:
                PlayerPrefs.SetInt("volume_top_key", value);
                TopKeyboardSlider.value = value / 127.0f;
                break;
            case KeyboardController.BOTTOM_KEYBOARD_CHANNEL:
                PlayerPrefs.SetInt("volume_bottom_key", value);
                BottomKeyboardSlider.value = value / 127.0f;
                break;
            case DrumkitController.DRUMKIT_CHANNEL:
                PlayerPrefs.SetInt("volume_drum", value);
                DrumSlider.value = value / 127.0f;
                break;
            default:
                break;
        }
    }
}
