/*
 * Scrolls the keyboard object sideways with single-finger EasyTouch swipes. Start turns two marker
 * transforms into screen heights, and only swipes that begin between them count. Each swipe frame
 * moves the object by the finger's world-space travel in x, clamped to a fixed range. A nonzero
 * "KeyboardLock" preference disables scrolling.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class KeyboardScrollController : MonoBehaviour {
    /// <summary>
    /// left is the largest allowed x and right the smallest, so x stays within [right, left].
    /// </summary>
    public float left = 8f;
    public float right = -17.08f;
    public Transform TopLine;
    public Transform BottomLine;
    private float top;
    private float bottom;
    // Start is called before the first frame update
    void Start() {
        // The band is measured once, from the positions the markers have at Start.
        top = Camera.main.WorldToScreenPoint(TopLine.transform.position).y;
        bottom = Camera.main.WorldToScreenPoint(BottomLine.transform.position).y;
    }


    public void OnSwipe(Gesture gesture) {
        if (gesture.touchCount > 1) {
            return;
        }
        if (PlayerPrefs.GetInt("KeyboardLock", 0) == 0)
        {
            if (gesture.startPosition.y > top || gesture.startPosition.y < bottom) {
                return;
            }
            // Both points use depth 10, so their difference turns this frame's screen delta into
            // world units; only x is applied.
            Vector3 nowPos = Camera.main.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, 10));   //主相機觸控開始時點的空間座標
            Vector3 moveBefore = Camera.main.ScreenToWorldPoint(new Vector3(gesture.position.x - gesture.deltaPosition.x, gesture.position.y - gesture.deltaPosition.y, 10));  //主相機移動前所在的空間座標
            Vector3 moveChange = nowPos - moveBefore; //使用者觸控在空間中的座標變化
            transform.position = transform.position + new Vector3(moveChange.x, 0f, 0f);
            if (transform.position.x > left) {
                Debug.Log("left pos: " + transform.position.x);
                transform.position = new Vector3(left, transform.position.y, transform.position.z);
            } else if (transform.position.x < right) {
                Debug.Log("right pos: " + transform.position.x);
                transform.position = new Vector3(right, transform.position.y, transform.position.z);
            }
        }
    }


}
