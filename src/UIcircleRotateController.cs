/*
 * Turns an effect knob by dragging and sends its rotation to FXPanel. Start finds the panel by
 * scene path and uses this knob's position among the panel's knobs as its ID. Each drag rotates
 * the knob, then passes the new rotation to the FXPanel handler chosen by that ID.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIcircleRotateController :MonoBehaviour,IDragHandler
{
    private GameObject _FXPanel;
    private FXPanel fXPanel;
    private int _ID;//什么效果器
	// Use this for initialization
	void Start () {
        _FXPanel = GameObject.Find("Canvas").transform.Find("Panel_Menu/GameUI/FXPanel").gameObject;
        fXPanel = _FXPanel.GetComponent<FXPanel>();
        //转圈按钮的脚本
        UIcircleRotateController[] RockButton=_FXPanel.GetComponentsInChildren<UIcircleRotateController>();
        // The ID follows hierarchy order, so reordering the knobs under the panel changes which
        // effect each one drives. A knob not found there keeps ID 0.
        for(int i=0;i<RockButton.Length;i++)
        {
            if(RockButton[i]==this)
            {
                _ID = i;
            }
        }
	}

    public void OnDrag(PointerEventData eventData)
    {
        SetDraggedRotation(eventData);
        UpdateText();
    }

    private void SetDraggedRotation(PointerEventData eventData)
    {
        // Both vectors point from the pointer to the knob's screen center, one shifted by this
        // event's delta. FromToRotation between them turns the knob about Z by the pointer's angle
        // around the center.
        Vector2 dragStartVector = RectTransformUtility.WorldToScreenPoint(eventData.pressEventCamera, transform.position) - eventData.position;
        Vector2 dragNowVector = dragStartVector - eventData.delta;
        transform.rotation *= Quaternion.FromToRotation(dragStartVector, dragNowVector);
    }

    private void UpdateText()
    {
        // IDs 0 to 5 map to six effect parameters. Any other ID rotates the knob without updating
        // FXPanel.
        switch(_ID)
        {
            case 0:
                fXPanel.OnDistortionEQBandWidthCircleChange(transform.rotation);
                break;
            case 1:
                fXPanel.OnDistortionLowPassCutOffChange(transform.rotation);
                break;
            case 2:
                fXPanel.OnReverbTimeValueChange(transform.rotation);
                break;
            case 3:
                fXPanel.OnReverbHighFreqRatioValueChange(transform.rotation);
                break;
            case 4:
                fXPanel.OnEchoDelayValueChange(transform.rotation);
                break;
            case 5:
                fXPanel.OnEchoFeedbackValueChange(transform.rotation);
                break;
        }
    }
}
