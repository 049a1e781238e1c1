/*
 * Fits the keyboard and beat pad layout to the screen's aspect ratio once at startup, and resets
 * the instrument toggles before a song loads. Start divides width by height: above 2 it widens the
 * keyboards and beat pads and shrinks the switchers and icons, below 1.5 it narrows the keyboards
 * and beat pads, and in between it leaves the scene as built. Both layout methods multiply
 * anchored positions and scroll bounds in place, so running either one twice compounds the
 * scaling.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BeatpadController : MonoBehaviour, Item.IItemLoadListener
{
    public GameObject TopKeyboard;
    public GameObject BottomKeyboard;
    public GameObject TopBeatPad;
    public GameObject BottomBeatPad;
    public RectTransform TopSwitcher;
    public RectTransform BottomSwitcher;
    public UnityEngine.UI.Toggle KeyboardToggle1;
    public UnityEngine.UI.Toggle KeyboardToggle2;
    public UnityEngine.UI.Toggle DrumToggle1;
    public UnityEngine.UI.Toggle DrumToggle2;
    public KeyboardScrollController TopKeyboardScrollController;
    public KeyboardScrollController BottomKeyboardScrollController;
    public GameObject[] SmallIcons;

    void Start()
    {
        // The float cast keeps this from being integer division: 2436x1125 gives about 2.17 and
        // takes the first branch, 2048x1536 gives 1.33 and takes the second, and 1920x1080 gives
        // 1.78 and changes nothing.
        float resolutionRatio = (float)Screen.width / Screen.height;

        Debug.Log("screen resolution ratio : " + resolutionRatio);

        if (resolutionRatio > 2f)
        {
            LayoutiPhoneXScreen();
        }
        else if (resolutionRatio < 1.5f)
        {
            LayoutiPadScreen();
        }
    }

    public void OnBeforeLoadSong(Item item)
    {
        // Implements the item-load hook by putting keyboard toggle 1 and drum toggle 2 on and
        // their partners off before each song.
        KeyboardToggle1.isOn = true;
        DrumToggle1.isOn = false;
        DrumToggle2.isOn = true;
        KeyboardToggle2.isOn = false;
    }

    public void LayoutiPhoneXScreen()
    {
        // Scales are set outright, so these lines give the same result on repeat calls, unlike the
        // multiplied positions and bounds below.
        TopKeyboard.transform.localScale = new Vector3(1.15f, 0.96f, 1f);
        BottomKeyboard.transform.localScale = new Vector3(1.15f, 0.96f, 1f);
        TopBeatPad.transform.localScale = new Vector3(1.15f, 1f, 1f);
        BottomBeatPad.transform.localScale = new Vector3(1.15f, 1f, 1f);

        TopSwitcher.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        BottomSwitcher.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

        // The current position is scaled rather than replaced, so a y of 100 becomes 78.8, and a
        // second call would make it about 62.1.
        TopSwitcher.anchoredPosition = new Vector2(TopSwitcher.anchoredPosition.x * 0.965f, TopSwitcher.anchoredPosition.y * 0.788f);
        BottomSwitcher.anchoredPosition = new Vector2(BottomSwitcher.anchoredPosition.x * 0.965f, BottomSwitcher.anchoredPosition.y * 0.805f);

        // Scroll bounds get the same 1.15 factor as the keyboard width.
        TopKeyboardScrollController.left = TopKeyboardScrollController.left * 1.15f;
        BottomKeyboardScrollController.left = BottomKeyboardScrollController.left * 1.15f;
        TopKeyboardScrollController.right = TopKeyboardScrollController.right * 1.15f;
        BottomKeyboardScrollController.right = BottomKeyboardScrollController.right * 1.15f;

        foreach(GameObject g in SmallIcons)
        {
            g.transform.localScale = new Vector3(0.783f, 0.9f, 1f);
        }
    }

    public void LayoutiPadScreen()
    {
        // Only width changes here, with height kept at 1.
        TopKeyboard.transform.localScale = new Vector3(0.75f, 1f, 1f);
        BottomKeyboard.transform.localScale = new Vector3(0.75f, 1f, 1f);
        TopBeatPad.transform.localScale = new Vector3(0.75f, 1f, 1f);
        BottomBeatPad.transform.localScale = new Vector3(0.75f, 1f, 1f);

        foreach(GameObject g in SmallIcons)
        {
            g.transform.localScale = new Vector3(1.2f, 0.9f, 1f);
        }

        // Scroll bounds shrink by the same 0.75 factor as the keyboards.
        TopKeyboardScrollController.left = TopKeyboardScrollController.left * 0.75f;
        BottomKeyboardScrollController.left = BottomKeyboardScrollController.left * 0.75f;
        TopKeyboardScrollController.right = TopKeyboardScrollController.right * 0.75f;
        BottomKeyboardScrollController.right = BottomKeyboardScrollController.right * 0.75f;

        // Only y moves, by a different factor per switcher, so a y of -100 becomes -135.2 for the
        // top switcher and -130.8 for the bottom one.
        TopSwitcher.anchoredPosition = new Vector2(TopSwitcher.anchoredPosition.x, TopSwitcher.anchoredPosition.y * 1.352f);
        BottomSwitcher.anchoredPosition = new Vector2(BottomSwitcher.anchoredPosition.x, BottomSwitcher.anchoredPosition.y * 1.308f);
    }
}
