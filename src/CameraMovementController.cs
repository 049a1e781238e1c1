/*
 * Flies a camera freely inside a box-shaped room. Gestures move a target point along the camera's
 * own axes: a pinch moves it forward or back, and a one-finger swipe moves it sideways or up and
 * down. A twist changes yaw and a two-finger swipe changes pitch. LateUpdate clamps the point
 * inside limits that Start takes from six wall transforms, then eases the camera's position and
 * rotation toward it.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class CameraMovementController : MonoBehaviour {

    private Transform cameraTransform;
    private Transform dummyTarget;
    /// <summary>
    /// A world point the camera glides to, not an object it looks at.
    /// </summary>
    private Vector3 CameraTarget;

    /// <summary>
    /// Pitch range for two-finger swipes: negative values look up, and 90 looks straight down.
    /// </summary>
    private float MaxElevationAngle =  90;
    private float MinElevationAngle = -70;

    private float ElevationAngle;
    private float OrbitalAngle;

    private float MovementSmoothingValue;
    private float RotationSmoothingValue;

    private Vector3 currentVelocity = Vector3.zero; // Current camera velocity (modified by SmoothDamp over time)
    private Vector3 desiredPosition; // Up-to-date calculation of where the camera should be

    public Transform floor;
    public Transform roof;
    public Transform RightWall;
    public Transform BackWall;
    public Transform LeftWall;
    public Transform FrontWall;

    /// <summary>
    /// Computed once in Start, so walls moved later do not change them.
    /// </summary>
    private float TopLimit;
    private float BottomLimit;
    private float FrontLimit;
    private float RightLimit;
    private float LeftLimit;
    private float BackLimit;

    /// <summary>
    /// Clamps each axis on its own: with RightLimit 3, a point at x 5 comes back with x 3, and y
    /// and z change only if they are out of range too.
    /// </summary>
    private Vector3 CheckPositionOutofRoom(Vector3 position) {
        float x = position.x;
        float y = position.y;
        float z = position.z;
        if (x < LeftLimit) {
            x = LeftLimit;
        }
        else if (x > RightLimit) {
            x = RightLimit;
        }
        if (y < BottomLimit) {
            y = BottomLimit;
        }
        else if (y > TopLimit) {
            y = TopLimit;
        }
        if (z < BackLimit) {
            z = BackLimit;
        }
        else if (z > FrontLimit) {
            z = FrontLimit;
        }
        return new Vector3(x, y, z);
    }

    private void Awake()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Input.simulateMouseWithTouches = false;
        }

        cameraTransform = transform;
    }

    void OnEnable()
    {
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

    void Start () {
        CameraTarget = new Vector3(0.264f, 2.06f, -2.54f);
        ElevationAngle = 26.8f;

        MovementSmoothingValue = 25;
        RotationSmoothingValue = 1.5f;
        // For the first 2.7 s the smooth time is 0.5 s at a 0.02 s timestep; after that it drops
        // to about 0.13 s.
        Invoke("ResetSmoothTime", 2.7f);

        // All six wall transforms must be assigned, since each is read here. The margins keep the
        // camera 0.5 units from most surfaces and 0.8 from the front wall.
        TopLimit = roof.position.y - 0.5f;
        BottomLimit = floor.position.y + 0.5f;
        FrontLimit = FrontWall.position.z - 0.8f;
        BackLimit = BackWall.position.z + 0.5f;
        LeftLimit = LeftWall.position.x + 0.5f;
        RightLimit = RightWall.position.x - 0.5f;
    }

    void ResetSmoothTime() {
        MovementSmoothingValue = 6.5f;
        RotationSmoothingValue = 11f;
    }

    private void LateUpdate() {
        // Writing the clamped value back stops gesture moves from piling up beyond a wall, where
        // they would have to be undone before the camera could move back.
        CameraTarget = CheckPositionOutofRoom(CameraTarget);
        desiredPosition = CameraTarget;
        cameraTransform.position = Vector3.SmoothDamp(cameraTransform.position, desiredPosition,
                    ref currentVelocity, MovementSmoothingValue * Time.fixedDeltaTime);

        // Rotation follows only the angles; the camera never turns to face CameraTarget.
        cameraTransform.rotation = Quaternion.Slerp(cameraTransform.rotation,
            Quaternion.Euler(ElevationAngle, OrbitalAngle, 0), RotationSmoothingValue * Time.fixedDeltaTime);
    }

    public void OnPinch(Gesture gesture) { //push in and out
        if (Mathf.Abs(gesture.deltaPinch) >= 1) {
            // A deltaPinch of 64 moves the target 0.2 units along the camera's forward axis; its
            // sign picks forward or back.
            float moveZ = gesture.deltaPinch / 320;
            Vector3 direction = transform.forward.normalized;
            CameraTarget = CameraTarget + new Vector3(direction.x * moveZ, direction.y * moveZ, direction.z * moveZ);
        }
    }

    public void OnSwipe(Gesture gesture) { //move left or right, move up or down
        if (gesture.touchCount > 1)
            return;
        if (gesture.deltaPosition.magnitude >= 1) {
            if (Mathf.Abs(gesture.deltaPosition.x) > Mathf.Abs(gesture.deltaPosition.y)) {
                float x = gesture.deltaPosition.x / 320;
                Vector3 direction = transform.right.normalized;
                // Subtracting moves the camera against the finger: a 160-unit drag to the right
                // shifts the target 0.5 units to the camera's left.
                CameraTarget = CameraTarget - new Vector3(direction.x * x, direction.y * x, direction.z * x);
            }
            else {
                float y = gesture.deltaPosition.y / 320;
                Vector3 direction = transform.up.normalized;
                CameraTarget = CameraTarget - new Vector3(direction.x * y, direction.y * y, direction.z * y);
            }
        }
    }

    public void OnTwist(Gesture gesture){
        //rotate left or right
        if (gesture.twistAngle > 0.01f || gesture.twistAngle < -0.01f) {
            // OrbitalAngle is neither clamped nor wrapped; Quaternion.Euler accepts any angle.
            OrbitalAngle += gesture.twistAngle * 0.6f;
        }
    }

    private void EasyTouch_On_Swipe2Fingers(Gesture gesture)
    {
        //rotate up or down
        if (gesture.deltaPosition.y > 0.01f || gesture.deltaPosition.y < -0.01f) {
            ElevationAngle -= gesture.deltaPosition.y * 0.06f;
            ElevationAngle = Mathf.Clamp(ElevationAngle, MinElevationAngle, MaxElevationAngle);
        }
    }
}
