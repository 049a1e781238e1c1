/*
 * Orbits a camera around one of two targets, a drum kit or a keyboard, keeping it FollowDistance
 * away at the angles ElevationAngle and OrbitalAngle. EasyTouch pinch and swipe handlers run only
 * while the component is enabled, and they only change the distance, the elevation or the chosen
 * target. LateUpdate reads those fields each frame and moves and turns the camera. Smoothing
 * begins slow and switches to quicker values 2.7 seconds after Start.
 */
using System;
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class CameraFocusController : MonoBehaviour
{
    [HideInInspector]
    private Transform cameraTransform;

    /// <summary>
    /// Empty object created in Start when no drum kit target is assigned, so LateUpdate still has
    /// something to orbit.
    /// </summary>
    private Transform dummyTarget;
    /// <summary>
    /// Transform currently orbited; only Start, FocusDrumKit and FocusKeyboard change it after
    /// Awake.
    /// </summary>
    private Transform CameraTarget;

    public Transform DrumKitTarget;
    public Transform KeyboardTarget;

    /// <summary>
    /// Pinch and wheel input keep this between MinFollowDistance and MaxFollowDistance, but the
    /// focus methods set it directly.
    /// </summary>
    public float FollowDistance = 3.0f;
    public float MaxFollowDistance = 4f;
    public float MinFollowDistance = 1f;

    [Range(0, 45)]
    public float MinElevationAngle = 0;
    /// <summary>
    /// Pitch in degrees: at 30 and a distance of 3 the camera sits 1.5 above and about 2.6 behind
    /// the target.
    /// </summary>
    public float ElevationAngle = 30.0f;
    public float MaxElevationAngle = 40.0f;

    public float OrbitalAngle = 0f;

    //Camera Modes
    public enum CameraModes { Follow, Isometric, Free };
    [SerializeField]
    public CameraModes CameraMode = CameraModes.Isometric;

    //Modifiers
    public bool MovementSmoothing = true; // Enable/Disable movement smoothing
    public bool RotationSmoothing = false; // Enable/Disable rotation smoothing
    /// <summary>
    /// Multiplied by Time.fixedDeltaTime to give SmoothDamp's smooth time: at a 0.02 s timestep, 25
    /// gives 0.5 s and 12.5 gives 0.25 s.
    /// </summary>
    public float MovementSmoothingValue = 25f; // Amount of movement smoothing to use

    /// <summary>
    /// Multiplied by Time.fixedDeltaTime to give the Lerp factor for each frame: 2 gives 0.04 and
    /// 12 gives 0.24 at a 0.02 s timestep.
    /// </summary>
    public float RotationSmoothingValue = 5.0f; // Amount of rotation smoothing to use

    private bool previousSmoothing;

    public float MoveSensitivity = 2.0f;

    // private member variables:
    private Vector3 currentVelocity = Vector3.zero; // Current camera velocity (modified by SmoothDamp over time)
    private Vector3 desiredPosition; // Up-to-date calculation of where the camera should be

    // mouse handler
    private float mouseX = 0.0f, mouseY = 0.0f;

    private Vector3 moveVector;
    private float mouseWheel;

    private const string event_SmoothingValue = "Slider - Smoothing Value";
    private const string event_FollowDistance = "Slider - Camera Zoom";

    private void Awake()
    {
        // Stops touches from also being reported as mouse input on phones.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Input.simulateMouseWithTouches = false;
        }

        cameraTransform = transform;

        previousSmoothing = MovementSmoothing;

        CameraTarget = DrumKitTarget;
    }

    void OnEnable()
    {
        // Each subscription is removed in OnDisable, so the static events do not keep calling a
        // disabled or destroyed component.
        EasyTouch.On_Pinch += OnPinch;
        EasyTouch.On_Swipe += OnSwipe;
    }

    void OnDisable()
    {
        EasyTouch.On_Pinch -= OnPinch;
        EasyTouch.On_Swipe -= OnSwipe;
    }

    private void Start()
    {
        if (CameraTarget == null)
        {
            dummyTarget = new GameObject("Camera Target").transform;
            CameraTarget = dummyTarget;
        }

        MovementSmoothingValue = 25;
        RotationSmoothingValue = 2;
        // The method is found by name, so a rename of ResetSmoothTime must also change this
        // string.
        Invoke("ResetSmoothTime", 2.7f);
    }

    void ResetSmoothTime()
    {
        MovementSmoothingValue = 12.5f;
        RotationSmoothingValue = 12f;
    }

    /// <summary>
    /// Runs after all Update calls, so it sees targets already moved this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (CameraTarget != null)
        {
            // calculate the desired position
            if (CameraMode == CameraModes.Isometric)
            {
                // The offset (0,0,-FollowDistance) is turned by pitch and yaw in world space, so
                // how the target itself is turned does not matter.
                desiredPosition = CameraTarget.position +
                Quaternion.Euler(ElevationAngle, OrbitalAngle, 0) * new Vector3(0, 0, -FollowDistance);
            }
            else if (CameraMode == CameraModes.Follow)
            {
                // The same offset is turned again by the target's own rotation, so the camera
                // stays behind the target as it turns.
                desiredPosition = CameraTarget.position +
                CameraTarget.TransformDirection(Quaternion.Euler(ElevationAngle, OrbitalAngle, 0) * new Vector3(0, 0, -FollowDistance));
            }

            if (MovementSmoothing)
            { // set the position (smoothed)
                // SmoothDamp carries its velocity between frames in currentVelocity.
                cameraTransform.position = Vector3.SmoothDamp(cameraTransform.position, desiredPosition,
                    ref currentVelocity, MovementSmoothingValue * Time.fixedDeltaTime);
            }
            else
            { // set the position (direct)
                cameraTransform.position = desiredPosition;
            }

            if (RotationSmoothing)
            { // rotate the camera (smoothed)
                // Lerp clamps its factor to 1, so a value of 50 or more at a 0.02 s timestep snaps
                // straight to the goal rotation.
                cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation,
                    Quaternion.Euler(ElevationAngle, OrbitalAngle, 0), RotationSmoothingValue * Time.fixedDeltaTime);
            }
            else
            { // rotate the camera (direct)
                cameraTransform.LookAt(CameraTarget);
            }
        }
    }

    private void GetPlayerInput()
    {
        moveVector = Vector3.zero;
        
        mouseWheel = Input.GetAxis("Mouse ScrollWheel");
        // A dead zone of 0.01 ignores tiny wheel noise; a wheel value of 0.1 moves the camera 0.5
        // units closer.
        if (mouseWheel < -0.01f || mouseWheel > 0.01f)
        {
            FollowDistance -= mouseWheel * 5;
            FollowDistance = Mathf.Clamp(FollowDistance, MinFollowDistance, MaxFollowDistance);
        }
        
    }

    public void OnPinch(Gesture gesture)
    {
        // A deltaPinch of 50 brings the camera 0.1 units closer, and a negative value moves it
        // away.
        if (Mathf.Abs(gesture.deltaPinch) >= 1f)
        {
            Debug.Log("pinch: " + gesture.deltaPinch);
            FollowDistance -= gesture.deltaPinch / 500;
            FollowDistance = Mathf.Clamp(FollowDistance, MinFollowDistance, MaxFollowDistance);
        }
    }

    public void OnSwipe(Gesture gesture)
    {
        if (gesture.touchCount > 1)
            return;
        if (gesture.deltaPosition.magnitude >= 1f)
        {
            if (Mathf.Abs(gesture.deltaPosition.x) > Mathf.Abs(gesture.deltaPosition.y))
            {
                // A mostly horizontal swipe must pass 30 units in one event to switch focus:
                // rightward picks the drum kit, leftward the keyboard.
                if (Mathf.Abs(gesture.deltaPosition.x) > 30f)
                {
                    if (gesture.deltaPosition.x > 0)
                    {
                        FocusDrumKit();
                    }
                    else
                    {
                        FocusKeyboard();
                    }
                }
            }
            else
            {
                // An upward drag of 100 units lowers the pitch by 5 degrees.
                ElevationAngle -= gesture.deltaPosition.y * 0.05f;
                ElevationAngle = Mathf.Clamp(ElevationAngle, MinElevationAngle, MaxElevationAngle);
            }
        }
    }

    private void FocusDrumKit()
    {
        // If the drum kit is already focused, the user's zoom is kept. Otherwise the distance and
        // the lower zoom limit are reset.
        if (CameraTarget != DrumKitTarget)
        {
            FollowDistance = 2.5f;
            MinFollowDistance = 1.8f;
            CameraTarget = DrumKitTarget;
        }
    }

    private void FocusKeyboard()
    {
        if (CameraTarget != KeyboardTarget)
        {
            // The keyboard view sits closer and has its own lower limit, while MaxFollowDistance
            // stays shared.
            FollowDistance = 1.1f;
            MinFollowDistance = 0.6f;
            CameraTarget = KeyboardTarget;
        }
    }
}
