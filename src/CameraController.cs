/*
 * Moves and turns a camera inside a box-shaped room in response to EasyTouch gestures. OnEnable
 * and OnDisable add and remove the four gesture handlers, and Start turns the six wall transforms
 * into position limits. A pinch moves the camera along its forward axis, a one-finger swipe pans
 * it sideways or vertically, a twist turns it about its vertical axis, and a two-finger swipe
 * changes its pitch within ±90°. Each handler that moves the camera then clamps its position to
 * the limits. CloseAnimation removes the Animator and places the camera at a fixed pose.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class CameraController : MonoBehaviour
{

    public Transform floor;
    public Transform roof;
    public Transform RightWall;
    public Transform BackWall;
    public Transform LeftWall;
    public Transform FrontWall;
    public GameObject LockButton;
    float TopLimit;
    float BottomLimit;
    float FrontLimit;
    float RightLimit;
    float LeftLimit;
    float BackLimit;
    /// <summary>
    /// Pitch is kept here rather than read back from eulerAngles, which Unity reports in 0–360, so
    /// that the ±90 clamp works on signed values.
    /// </summary>
    float currentAngle = 30.0f;

    void OnEnable()
    {
        // Removing these in OnDisable stops the static EasyTouch events from reaching a disabled
        // or destroyed camera.
        EasyTouch.On_Swipe2Fingers += EasyTouch_On_Swipe2Fingers;
        EasyTouch.On_Pinch += OnPinch;
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_Twist += OnTwist;
    }

    void OnDisable()
    {
        EasyTouch.On_Swipe2Fingers -= EasyTouch_On_Swipe2Fingers;
        EasyTouch.On_Pinch -= OnPinch;
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_Twist -= OnTwist;
    }

    void Start()
    {

        // Each limit sits 0.5 units inside its wall, so walls at x = -5 and 5 give limits of -4.5
        // and 4.5. This requires the roof above the floor and the front and right walls at higher
        // coordinates than the back and left walls.
        TopLimit = roof.position.y - 0.5f;
        BottomLimit = floor.position.y + 0.5f;
        FrontLimit = FrontWall.position.z - 0.5f;
        BackLimit = BackWall.position.z + 0.5f;
        LeftLimit = LeftWall.position.x + 0.5f;
        RightLimit = RightWall.position.x - 0.5f;

    }

    private void CheckCameraOutofRoom()
    {
        Vector3 t = gameObject.transform.position;
        float x = t.x, y = t.y, z = t.z;

        if (x < LeftLimit)
        {
            x = LeftLimit;
        }
        else if (x > RightLimit)
        {
            x = RightLimit;
        }

        if (y < BottomLimit)
        {
            y = BottomLimit;
        }
        else if (y > TopLimit)
        {
            y = TopLimit;
        }

        if (z < BackLimit)
        {
            z = BackLimit;
        }
        else if (z > FrontLimit)
        {
            z = FrontLimit;
        }

        gameObject.transform.position = new Vector3(x, y, z);
    }

    public void OnPinch(Gesture gesture)
    {
        Debug.Log("pinch: " + gesture.deltaPinch);

        float moveStep;
        // A pinch delta within [-2, 2] is ignored. Past that, each event moves the camera a fixed
        // 0.1 units whatever the pinch speed: forward for a positive delta, backward for a
        // negative one.
        if (gesture.deltaPinch > 2)
        {
            moveStep = 0.1f;
        }
        else if(gesture.deltaPinch < -2)
        {
            moveStep = -0.1f;
        }
        else
        {
            return;
        }

        Vector3 cameraForward = transform.forward.normalized;
        gameObject.transform.position += new Vector3(
            cameraForward.x * moveStep,
            cameraForward.y * moveStep,
            cameraForward.z * moveStep
        );
        CheckCameraOutofRoom();
    }

    public void OnSwipe(Gesture gesture)
    {
        // Swipes with more than one touch are ignored here, so pitch comes only from the
        // two-finger handler.
        if(gesture.touchCount > 1)
        {
            return;
        }

        // Only the dominant axis applies, and the camera moves against the finger. A delta of (3,
        // -1) moves it 0.1 along -right, and (0.2, 0.2), with magnitude 0.28, does nothing.
        if (gesture.deltaPosition.magnitude >= 0.5f)
        {
            if (Mathf.Abs(gesture.deltaPosition.x) > Mathf.Abs(gesture.deltaPosition.y))
            {
                float moveStep = gesture.deltaPosition.x > 0 ? -0.1f : 0.1f;

                Vector3 direction = gameObject.transform.right.normalized;
                gameObject.transform.position += new Vector3(direction.x * moveStep, direction.y * moveStep, direction.z * moveStep);
            }
            else
            {
                // The vertical step is 0.07 rather than 0.1, and an upward swipe moves the camera
                // down along its own up axis.
                float cameraVerticalMoveStep = gesture.deltaPosition.y > 0 ? -0.07f : 0.07f;
                Vector3 direction = gameObject.transform.up.normalized;
                gameObject.transform.position += new Vector3(direction.x * cameraVerticalMoveStep, direction.y * cameraVerticalMoveStep, direction.z * cameraVerticalMoveStep);
            }


            CheckCameraOutofRoom();
        }
    }

    public void OnTwist(Gesture gesture)
    {
        if (Mathf.Abs(gesture.twistAngle) < 0.5f)
        {
            return;
        }

        // Rotate works in local space by default, so the camera turns about its own y axis,
        // opposite to the twist sign.
        gameObject.transform.Rotate(new Vector3(0, -gesture.twistAngle, 0));
        CheckCameraOutofRoom();
    }

    private void EasyTouch_On_Swipe2Fingers(Gesture gesture)
    {
        // An upward swipe lowers the pitch, so a deltaPosition.y of 50 takes 30° to 25°. The yaw
        // and roll are kept when the angles are rebuilt.
        currentAngle -= gesture.deltaPosition.y * 0.1f;
        currentAngle = Mathf.Clamp(currentAngle, -90f, 90f);
        transform.eulerAngles = new Vector3(currentAngle, transform.eulerAngles.y, transform.eulerAngles.z);
        CheckCameraOutofRoom();
    }

    public void CloseAnimation()
    {
        // Removes the Animator, then sets a fixed position and a 60° field of view without
        // clamping them to the room limits, and shows LockButton.
        Destroy(gameObject.GetComponent<Animator>());
        transform.position = new Vector3(0, 1.6f, -3);
        gameObject.GetComponent<Camera>().fieldOfView = 60;
        LockButton.SetActive(true);
    }
}
