/*
 * Shifts both keyboards together: the plus button raises and the minus button lowers the octave on
 * the top and bottom KeyboardController, so the two always move in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class OctaveController : MonoBehaviour
{
    public KeyboardController mTopKeyboards;
    public KeyboardController mBottomKeyboards;
    public Button mPlusBtn;
    public Button mMinusBtn;

    // Use this for initialization
    void Start()
    {
        mPlusBtn.onClick.AddListener(() =>
            {
                mTopKeyboards.PlusOctave();
                mBottomKeyboards.PlusOctave();
            });

        mMinusBtn.onClick.AddListener(() =>
            {
                mTopKeyboards.MinusOctave();
                mBottomKeyboards.MinusOctave();
            });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
